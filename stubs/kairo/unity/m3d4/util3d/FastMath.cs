// Stand-in for the maker's framework: float math with angles in degrees.
namespace kairo.unity.m3d4.util3d
{
	public static class FastMath
	{
		private const float DEG = (float)(System.Math.PI / 180.0);

		public static float Sin(float degrees) { return (float)System.Math.Sin(degrees * DEG); }
		public static float Cos(float degrees) { return (float)System.Math.Cos(degrees * DEG); }
		public static float Sqrt(float v) { return (float)System.Math.Sqrt(v); }
		public static float Abs(float v) { return System.Math.Abs(v); }
		public static int Abs(int v) { return System.Math.Abs(v); }
		/** The float's bit pattern as an int (negative for negative numbers). */
		public static int FloatToInnerInt(float v) { return System.BitConverter.SingleToInt32Bits(v); }
	}
}
