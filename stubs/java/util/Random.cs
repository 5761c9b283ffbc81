// Stand-in for the maker's Java layer: java.util.Random.
namespace java.util
{
	public class Random
	{
		private readonly System.Random rnd_;
		public Random() { rnd_ = new System.Random(); }
		/// <summary>
		/// A seed gives other numbers than Java's Random does, and only its low 32 bits count.
		/// </summary>
		public Random(long seed) { rnd_ = new System.Random((int)seed); }
		public int NextInt() { return rnd_.Next(int.MinValue, int.MaxValue); }
		public int NextInt(int n) { return rnd_.Next(n); }
	}
}
