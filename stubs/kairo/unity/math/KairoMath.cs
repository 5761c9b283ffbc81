// Stand-in for the maker's framework: 2D geometry (Vector3D forms work in the x-z plane), angles in degrees.
using kairo.unity.m3d4.util3d;

namespace kairo.unity.math
{
	public static class KairoMath
	{
		/** Dot product of (x1,y1) and (x2,y2). */
		public static float DotProduct(float x1, float y1, float x2, float y2) { return x1 * x2 + y1 * y2; }

		/** Dot product of A->B and A->C. */
		public static float DotProduct(float ax, float ay, float bx, float by, float cx, float cy)
		{
			return (bx - ax) * (cx - ax) + (by - ay) * (cy - ay);
		}

		public static int DotProduct(int x1, int y1, int x2, int y2) { return x1 * x2 + y1 * y2; }

		public static int DotProduct(int ax, int ay, int bx, int by, int cx, int cy)
		{
			return (bx - ax) * (cx - ax) + (by - ay) * (cy - ay);
		}

		/** Sign of the cross product of A->B and A->P: 1 on one side, -1 on the other, 0 on the line. */
		public static int GetLineSide(float px, float py, float ax, float ay, float bx, float by)
		{
			float c = (bx - ax) * (py - ay) - (by - ay) * (px - ax);
			return c > 0 ? 1 : c < 0 ? -1 : 0;
		}

		/** Crossing point of the lines A-B and C-D as (x, 0, y); A when they are parallel. */
		public static Vector3D GetCrossLine(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy)
		{
			float rx = bx - ax, ry = by - ay, sx = dx - cx, sy = dy - cy;
			float den = rx * sy - ry * sx;
			if (den == 0) return new Vector3D(ax, 0, ay);
			float t = ((cx - ax) * sy - (cy - ay) * sx) / den;
			return new Vector3D(ax + rx * t, 0, ay + ry * t);
		}

		public static Vector3D GetCrossLine(Vector3D a, Vector3D b, Vector3D c, Vector3D d)
		{
			return GetCrossLine(a.x_, a.z_, b.x_, b.z_, c.x_, c.z_, d.x_, d.z_);
		}

		/** Whether the segments A-B and C-D cross. */
		public static bool CheckHitLinePlane(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy)
		{
			int s1 = GetLineSide(cx, cy, ax, ay, bx, by), s2 = GetLineSide(dx, dy, ax, ay, bx, by);
			int s3 = GetLineSide(ax, ay, cx, cy, dx, dy), s4 = GetLineSide(bx, by, cx, cy, dx, dy);
			return s1 * s2 <= 0 && s3 * s4 <= 0 && !(s1 == 0 && s2 == 0 && s3 == 0 && s4 == 0);
		}

		public static bool CheckHitLinePlane(Vector3D a, Vector3D b, Vector3D c, Vector3D d)
		{
			return CheckHitLinePlane(a.x_, a.z_, b.x_, b.z_, c.x_, c.z_, d.x_, d.z_);
		}

		/** The foot of the perpendicular from P on the line A-B. */
		public static Vector3D GetCrossPlane(Vector3D a, Vector3D b, Vector3D p)
		{
			float vx = b.x_ - a.x_, vz = b.z_ - a.z_;
			float l = vx * vx + vz * vz;
			float t = l == 0 ? 0 : ((p.x_ - a.x_) * vx + (p.z_ - a.z_) * vz) / l;
			return new Vector3D(a.x_ + vx * t, p.y_, a.z_ + vz * t);
		}

		/** A normal of the direction (x1,y1)->(x2,y2), not normalized. */
		public static float[] GetNormalVector2D(float x1, float y1, float x2, float y2)
		{
			return new float[] { -(y2 - y1), x2 - x1 };
		}

		/** The compass angle of (x, y): 0 along +y, 90 along +x, 0..360 (the inverse of (Sin(a), Cos(a))). */
		public static float VecToAngle(float x, float y)
		{
			float a = (float)(System.Math.Atan2(x, y) * 180.0 / System.Math.PI);
			return a < 0 ? a + 360f : a;
		}

		/** The angle turning (x1,y1) to (x2,y2), 0..360. */
		public static float VecToAngle(float x1, float y1, float x2, float y2)
		{
			float a = VecToAngle(x2, y2) - VecToAngle(x1, y1);
			return a < 0 ? a + 360f : a;
		}

		/** to - from folded into -180..180. */
		public static float GetDifferenceAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		public static bool CheckHitPointRect(float px, float py, float x, float y, float w, float h)
		{
			return px >= x && px < x + w && py >= y && py < y + h;
		}

		public static bool CheckHitRect(float x1, float y1, float w1, float h1, float x2, float y2, float w2, float h2)
		{
			return x1 < x2 + w2 && x2 < x1 + w1 && y1 < y2 + h2 && y2 < y1 + h1;
		}

		public static float Cbrt(float v) { return (float)System.Math.Cbrt(v); }

		public static int Pow(int b, int e)
		{
			int r = 1;
			for (int i = 0; i < e; i++) r *= b;
			return r;
		}
	}
}
