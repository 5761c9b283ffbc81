// Stand-in for the maker's framework: a float rectangle by its edges.
namespace kairo.unity.graphics
{
	public class RectangleF
	{
		public float left, top, right, bottom;

		public RectangleF() { }
		public RectangleF(float left, float top, float right, float bottom)
		{
			this.left = left; this.top = top; this.right = right; this.bottom = bottom;
		}

		public float Width() { return right - left; }
		public float Height() { return bottom - top; }
	}
}
