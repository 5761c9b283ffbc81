// Stand-in for the maker's framework: a recorded batch of drawing calls (draws nothing).
namespace kairo.unity.graphics
{
	public class MeshRecord
	{
		public int count_;

		public static MeshRecord Combine(MeshRecord a, MeshRecord b)
		{
			if (a == null) return b;
			if (b == null) return a;
			MeshRecord r = new MeshRecord();
			r.count_ = a.count_ + b.count_;
			return r;
		}
	}
}
