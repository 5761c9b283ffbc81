using kairo.unity.ui;

namespace form
{
	public static class FormUtil
	{
		/// <summary>Draws a medal count at (x, y) with the given anchor (the medal mark is the caller's).</summary>
		public static void DrawNumMedal(Graphics g, float x, float y, long value, int anchor)
		{
			g.DrawString(MyFormBase.Comma(value), x, y, anchor);
		}
	}
}
