// Stand-in for the maker's framework: an image is a blank placeholder (loaded images have a fixed size).
namespace kairo.unity.ui
{
	public class Image
	{
		public enum Format { ARGB = 0, RGB5551 = 1, RGB565Mask = 2, RGB8888 = 3, RGBA8888 = 4 }
		public enum Filter { Point = 0, BILINEAR = 1, ALL = 2 }

		public const int PLACEHOLDER_SIZE = 256;
		private int width_, height_;
		private Graphics graphics_;
		private int transparentColor_;
		private bool transparent_;

		public Image(int width, int height) { width_ = width; height_ = height; }

		public static Image CreateImage(int width, int height, Format format = Format.ARGB, Filter filter = Filter.ALL)
		{
			return new Image(width, height);
		}

		public static Image Load(byte[] data, Format format = (Format)(-1), Filter filter = (Filter)(-1))
		{
			return data == null ? null : new Image(PLACEHOLDER_SIZE, PLACEHOLDER_SIZE);
		}

		public void LoadOptimize(byte[] data, object option) { }

		/** The name of the option file that goes with an image file: "car01.png" -> "car01.opt". */
		public static string GetOptionFile(string name)
		{
			if (name == null) return null;
			int dot = name.LastIndexOf('.');
			return (dot >= 0 ? name.Substring(0, dot) : name) + ".opt";
		}

		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }
		public Graphics GetGraphics() { return graphics_ ?? (graphics_ = new Graphics(width_, height_, false)); }
		public void SetTransparentColor(int color) { transparentColor_ = color; }
		public void SetTransparentEnabled(bool enable) { transparent_ = enable; }
		public void Dispose() { graphics_ = null; }
	}
}
