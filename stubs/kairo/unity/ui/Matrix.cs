// Stand-in for the maker's framework: a 2D affine matrix (x' = a*x + c*y + tx, y' = b*x + d*y + ty).
namespace kairo.unity.ui
{
	public class Matrix
	{
		public float a = 1, b, c, d = 1, tx, ty;

		public Matrix() { }
		public Matrix(Matrix m) { if (m != null) { a = m.a; b = m.b; c = m.c; d = m.d; tx = m.tx; ty = m.ty; } }
		public Matrix(float a, float b, float c, float d, float tx, float ty) { this.a = a; this.b = b; this.c = c; this.d = d; this.tx = tx; this.ty = ty; }

		public bool IsIdentity() { return a == 1 && b == 0 && c == 0 && d == 1 && tx == 0 && ty == 0; }

		/** This matrix applied after m: (this * m)(p) = this(m(p)). */
		public Matrix Multiply(Matrix m)
		{
			return new Matrix(a * m.a + c * m.b, b * m.a + d * m.b, a * m.c + c * m.d, b * m.c + d * m.d,
				a * m.tx + c * m.ty + tx, b * m.tx + d * m.ty + ty);
		}

		public void MapPoints(ref float x, ref float y)
		{
			float nx = a * x + c * y + tx;
			y = b * x + d * y + ty;
			x = nx;
		}

		public void MapPoints(ref int x, ref int y)
		{
			float fx = x, fy = y;
			MapPoints(ref fx, ref fy);
			x = (int)System.Math.Round(fx);
			y = (int)System.Math.Round(fy);
		}

		public void PreRotate(float degrees, float px, float py)
		{
			Matrix r = RotateTemporary(degrees, px, py);
			Matrix m = Multiply(r);
			a = m.a; b = m.b; c = m.c; d = m.d; tx = m.tx; ty = m.ty;
		}

		/** Adds a translation applied after this matrix; returns this. */
		public Matrix PostTranslate(float x, float y) { tx += x; ty += y; return this; }

		public static Matrix Translate(float x, float y) { return new Matrix(1, 0, 0, 1, x, y); }
		public static Matrix TranslateTemporary(float x, float y) { return Translate(x, y); }

		/** Scales about the point (px, py). */
		public static Matrix Scale(float sx, float sy, float px = 0, float py = 0)
		{
			return new Matrix(sx, 0, 0, sy, px - sx * px, py - sy * py);
		}
		public static Matrix ScaleTemporary(float sx, float sy, float px = 0, float py = 0) { return Scale(sx, sy, px, py); }

		/** Rotates by degrees about the point (px, py). */
		public static Matrix Rotate(float degrees, float px = 0, float py = 0)
		{
			double r = degrees * System.Math.PI / 180.0;
			float cs = (float)System.Math.Cos(r), sn = (float)System.Math.Sin(r);
			return new Matrix(cs, sn, -sn, cs, px - cs * px + sn * py, py - sn * px - cs * py);
		}
		public static Matrix RotateTemporary(float degrees, float px = 0, float py = 0) { return Rotate(degrees, px, py); }
	}
}
