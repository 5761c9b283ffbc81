// Stand-in for the maker's framework: a speech balloon; its text is drawn centred above the given point.
using kairo.unity.graphics;

namespace kairo.unity.ui
{
	/// <summary>
	/// Only the text and the optional render callback reach the graphics in this stub, and the tail
	/// only lifts the text by 6; the framework's speech balloon also draws its own body and tail.
	/// </summary>
	public class Balloon
	{
		public delegate void BalloonRender(Graphics g, float y, RectangleF left, RectangleF right);

		public float Scale { get; set; } = 1f;
		public Seb Seb { get; set; }
		public int TextColor { get; set; }
		private readonly string text_;
		private readonly int color_;
		private int spaceLeft_, spaceTop_, spaceRight_, spaceBottom_;
		private BalloonRender render_;
		private bool tail_ = true;

		public Balloon(string text, int color = 0)
		{
			text_ = TextLayout.RemoveTags(text);
			color_ = color;
			TextColor = Graphics.GetColorOfRGB(255, 255, 255);
		}

		public void SetSpace(int left, int top, int right, int bottom, BalloonRender render = null)
		{
			spaceLeft_ = left; spaceTop_ = top; spaceRight_ = right; spaceBottom_ = bottom;
			render_ = render;
		}

		/** Reserves room for a sprite frame on the left and one on the right. */
		public void SetSpace(Seb left, int leftFrame, Seb right, int rightFrame, int top, int bottom, BalloonRender render)
		{
			SetSpace(left == null ? 0 : left.GetBoundingRect(leftFrame)[2], top, right == null ? 0 : right.GetBoundingRect(rightFrame)[2], bottom, render);
		}

		public void SetTail(bool tail) { tail_ = tail; }

		public void Draw(Graphics g, float x, float y)
		{
			if (g == null) return;
			g.PushMatrix(Matrix.Scale(Scale, Scale, x, y));
			float tw = g.StringWidthF(text_);
			float w = tw + spaceLeft_ + spaceRight_ + 8;
			float h = g.GetFont().GetHeight() * (text_.Split('\n').Length) + spaceTop_ + spaceBottom_ + 6;
			float bottom = y - (tail_ ? 6 : 0);
			float left = x - w / 2;
			float top = bottom - h;
			g.DrawString(text_, left + 4 + spaceLeft_, top + 3 + spaceTop_, 0);
			if (render_ != null)
			{
				render_(g, top + 3, new RectangleF(left, top, left + 4 + spaceLeft_, bottom), new RectangleF(left + w - 4 - spaceRight_, top, left + w, bottom));
			}
			g.PopMatrix();
		}
	}
}
