// Stand-in for the maker's framework: a font of a fixed glyph width (half the size for half-width characters).
using System.Collections.Generic;

namespace kairo.unity.ui
{
	/// <summary>
	/// Widths in this stub come from one fixed glyph size, and half of it for half-width
	/// characters; the framework measures the real glyphs of the font.
	/// </summary>
	public class Font
	{
		public const int DEFAULT_SIZE = 12;
		private static readonly Stack<bool> localize_ = new Stack<bool>();
		private int size_;

		public Font(int size = DEFAULT_SIZE) { size_ = size > 0 ? size : DEFAULT_SIZE; }

		public int GetSize() { return size_; }
		public int GetHeight() { return size_; }
		public void SetSize(int size, bool keep = false) { if (size > 0) size_ = size; }

		public static bool IsHalfWidth(char c)
		{
			return c < 0x2000 || (c >= 0xFF61 && c <= 0xFF9F);
		}

		public float StringWidthF(string s)
		{
			if (string.IsNullOrEmpty(s)) return 0;
			float w = 0, max = 0;
			foreach (char c in s)
			{
				if (c == '\n') { max = System.Math.Max(max, w); w = 0; continue; }
				w += IsHalfWidth(c) ? size_ / 2f : size_;
			}
			return System.Math.Max(max, w);
		}

		public int StringWidth(string s) { return (int)StringWidthF(s); }

		public static void PushLocalizeSetting(bool enable) { localize_.Push(enable); }
		public static void PopLocalizeSetting() { if (localize_.Count > 0) localize_.Pop(); }
	}
}
