// Stand-in for the maker's framework: a 3D float vector.
namespace kairo.unity.m3d4.util3d
{
	public class Vector3D
	{
		public float x_, y_, z_;

		public Vector3D() { }
		public Vector3D(float x, float y, float z) { x_ = x; y_ = y; z_ = z; }
		public Vector3D(Vector3D v) { x_ = v.x_; y_ = v.y_; z_ = v.z_; }

		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }
		public void SetX(float x) { x_ = x; }
		public void SetZ(float z) { z_ = z; }
		public void Set(float x, float y, float z) { x_ = x; y_ = y; z_ = z; }
		public void Set(Vector3D v) { x_ = v.x_; y_ = v.y_; z_ = v.z_; }
		public void Add(Vector3D v) { x_ += v.x_; y_ += v.y_; z_ += v.z_; }
		public void Add(float x, float y, float z) { x_ += x; y_ += y; z_ += z; }
		public float Length() { return (float)System.Math.Sqrt(x_ * x_ + y_ * y_ + z_ * z_); }

		/** Makes the length 1; a zero vector stays zero. */
		public Vector3D Normalize()
		{
			float l = Length();
			if (l > 0) { x_ /= l; y_ /= l; z_ /= l; }
			return this;
		}

		public static Vector3D operator +(Vector3D a, Vector3D b) { return new Vector3D(a.x_ + b.x_, a.y_ + b.y_, a.z_ + b.z_); }
		public static Vector3D operator -(Vector3D a, Vector3D b) { return new Vector3D(a.x_ - b.x_, a.y_ - b.y_, a.z_ - b.z_); }
		public static Vector3D operator *(Vector3D a, float s) { return new Vector3D(a.x_ * s, a.y_ * s, a.z_ * s); }
		public static Vector3D operator *(float s, Vector3D a) { return a * s; }
		public override string ToString() { return "(" + x_ + "," + y_ + "," + z_ + ")"; }
	}
}
