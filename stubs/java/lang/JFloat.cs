// Stand-in for the maker's Java layer: java.lang.Float.
namespace java.lang
{
	public static class JFloat
	{
		public static bool IsNaN(float v) { return float.IsNaN(v); }
		public static bool IsInfinite(float v) { return float.IsInfinity(v); }
	}
}
