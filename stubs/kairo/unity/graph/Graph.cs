// Stand-in for the maker's framework: easing between two values over frames, and Bezier points.
namespace kairo.unity.graph
{
	public static class Graph
	{
		/** Progress 0..1 of frame in length, shaped by curve (-100..100): 0 linear, > 0 slows at the end, < 0 starts slowly. */
		private static double Rate(double length, double frame, double curve)
		{
			if (length <= 0 || frame >= length) return 1;
			if (frame <= 0) return 0;
			double t = frame / length;
			double p = 1 + System.Math.Abs(curve) / 40.0;
			return curve > 0 ? 1 - System.Math.Pow(1 - t, p) : curve < 0 ? System.Math.Pow(t, p) : t;
		}

		public static int Easing(int from, int to, int length, int frame) { return Easing(from, to, length, frame, 0); }
		public static int Easing(int from, int to, int length, int frame, int curve)
		{
			return from + (int)System.Math.Round((to - from) * Rate(length, frame, curve));
		}

		public static long Easing(long from, long to, long length, long frame, long curve)
		{
			return from + (long)System.Math.Round((to - from) * Rate(length, frame, curve));
		}

		public static float Easing(float from, float to, float length, float frame) { return Easing(from, to, length, frame, 0f); }
		public static float Easing(float from, float to, float length, float frame, float curve)
		{
			return from + (float)((to - from) * Rate(length, frame, curve));
		}

		/** Point at t (0..4096) on the quadratic Bezier curve P0, P1 (control), P2; put in result when given. */
		public static int[] Bezier(int x0, int y0, int x1, int y1, int x2, int y2, int t, int[] result = null)
		{
			float[] f = BezierF(x0, y0, x1, y1, x2, y2, t, null);
			if (result == null) result = new int[2];
			result[0] = (int)System.Math.Round(f[0]);
			result[1] = (int)System.Math.Round(f[1]);
			return result;
		}

		public static float[] BezierF(float x0, float y0, float x1, float y1, float x2, float y2, int t, float[] result = null)
		{
			float u = t / 4096f, v = 1 - u;
			if (result == null) result = new float[2];
			result[0] = v * v * x0 + 2 * v * u * x1 + u * u * x2;
			result[1] = v * v * y0 + 2 * v * u * y1 + u * u * y2;
			return result;
		}
	}
}
