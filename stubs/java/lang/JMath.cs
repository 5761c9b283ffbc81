// Stand-in for the maker's Java layer: java.lang.Math.
namespace java.lang
{
	public static class JMath
	{
		public static int Abs(int v) { return v < 0 ? -v : v; }
		public static long Abs(long v) { return v < 0 ? -v : v; }
		public static float Abs(float v) { return System.Math.Abs(v); }
		public static double Abs(double v) { return System.Math.Abs(v); }
	}
}
