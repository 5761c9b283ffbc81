// Stand-in for the maker's framework: a laid-out text block (wrapping at the box width, markup tags removed, scrolling).
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace kairo.unity.ui
{
	public class TextLayout
	{
		private static readonly Regex TAGS = new Regex("</?[a-zA-Z]+(=[^>]*)?>");
		private static readonly Regex POSITION_TAGS = new Regex("</?(pos|p|x|y)(=[^>]*)?>");

		private readonly bool wrap_, scroll_;
		private string text_ = string.Empty;
		private float width_ = 240, height_ = 400;
		private int color_ = Graphics.GetColorOfRGB(0, 0, 0);
		private int lineSpace_, fontSize_ = Font.DEFAULT_SIZE, anchor_, speed_;
		private List<string> lines_ = new List<string>();

		public TextLayout() : this(true, false) { }
		public TextLayout(bool wrap, bool scroll) { wrap_ = wrap; scroll_ = scroll; }

		public static string RemoveTags(string s) { return s == null ? string.Empty : TAGS.Replace(s, string.Empty); }
		public static string RemovePositionTag(string s) { return s == null ? string.Empty : POSITION_TAGS.Replace(s, string.Empty); }

		/** Draws text in the box (x, y, w, h); lineSpace adds to the line height. Returns the height used. */
		public static int Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace = 0, int anchor = 0)
		{
			TextLayout t = new TextLayout();
			t.SetSize(w, h);
			t.SetColor(color);
			t.SetLineSpace(lineSpace);
			t.SetAnchor(anchor);
			t.SetText(text);
			t.Flush();
			t.Draw(g, x, y, 0);
			return t.GetHeight();
		}

		public void SetText(string text) { text_ = text ?? string.Empty; Flush(); }
		public string GetText() { return text_; }
		public void SetSize(float w, float h) { width_ = w; height_ = h; Flush(); }
		public void SetColor(int color) { color_ = color; }
		public void SetLineSpace(int space) { lineSpace_ = space; }
		public void SetFontSize(int size) { if (size > 0) fontSize_ = size; }
		public void SetAnchor(int anchor) { anchor_ = anchor; }
		public void SetSpeed(int speed) { speed_ = speed; }

		/** Lays the text out in lines. */
		public void Flush()
		{
			lines_ = new List<string>();
			Font f = new Font(fontSize_);
			foreach (string para in RemoveTags(text_).Replace("\r", "").Split('\n'))
			{
				string line = string.Empty;
				float w = 0;
				foreach (char c in para)
				{
					float cw = Font.IsHalfWidth(c) ? fontSize_ / 2f : fontSize_;
					if (wrap_ && width_ > 0 && w + cw > width_ && line.Length > 0) { lines_.Add(line); line = string.Empty; w = 0; }
					line += c;
					w += cw;
				}
				lines_.Add(line);
			}
		}

		public int GetLineHeight() { return fontSize_ + lineSpace_; }
		public int GetLineStep() { return GetLineHeight(); }
		public int GetHeight() { return lines_.Count * GetLineHeight(); }
		public int GetRenderingHeight() { return (int)height_; }
		public void Frame() { }
		public bool IsEnd() { return true; }

		public void Draw(Graphics g, float x, float y, int scroll = 0)
		{
			if (g == null) return;
			g.PushFont(fontSize_);
			int total = GetHeight();
			float top = y;
			if ((anchor_ & Graphics.VCENTER) != 0) top = y + (height_ - total) / 2;
			else if ((anchor_ & Graphics.BOTTOM) != 0) top = y + height_ - total;
			int hAnchor = anchor_ & (Graphics.HCENTER | Graphics.RIGHT);
			float lx = hAnchor == Graphics.HCENTER ? x + width_ / 2 : hAnchor == Graphics.RIGHT ? x + width_ : x;
			for (int i = 0; i < lines_.Count; i++)
			{
				float ly = top + i * GetLineHeight() - scroll;
				if (scroll_ || scroll != 0)
				{
					if (ly < y - 1 || ly + fontSize_ > y + height_ + 1) continue;
				}
				g.DrawString(lines_[i], lx, ly, hAnchor);
			}
			g.PopFont();
		}
	}
}
