// Stand-in for the maker's framework: a sprite's rectangle {x, y, width, height}, readable as int[] or short[].
namespace kairo.unity.ui
{
	public class SebRect
	{
		private readonly int[] v_;

		public SebRect(int x, int y, int w, int h) { v_ = new int[] { x, y, w, h }; }

		public int this[int i] { get { return v_[i]; } set { v_[i] = value; } }
		public int Length { get { return v_.Length; } }

		public static implicit operator int[](SebRect r) { return r == null ? null : (int[])r.v_.Clone(); }
		public static implicit operator short[](SebRect r)
		{
			return r == null ? null : new short[] { (short)r.v_[0], (short)r.v_[1], (short)r.v_[2], (short)r.v_[3] };
		}
	}
}
