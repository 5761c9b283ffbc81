// Stand-in for the maker's framework: a sprite sheet placeholder; every frame is one blank sprite, 16x16 unless its
// set's record gives its size (ResourceManager.Load).
namespace kairo.unity.ui
{
	public class Seb
	{
		public const int FRAMES = 4, SIZE = 16;
		private static float[] clip_;
		private readonly ResourceManager manager_;
		private readonly int id_;
		private int frame_;
		public int width_ = SIZE, height_ = SIZE;

		public Seb(ResourceManager manager, int id) { manager_ = manager; id_ = id; }

		public static void SetClip(float x, float y, float w, float h) { clip_ = new float[] { x, y, w, h }; }
		public static void ClearClip() { clip_ = null; }

		public ResourceManager GetManager() { return manager_; }
		public int GetMaxFrame() { return FRAMES; }

		/** Advances the animation by one frame. */
		public void Frame() { frame_ = (frame_ + 1) % FRAMES; }

		/** frame -1 draws the current animation frame. */
		public void Draw(Graphics g, float x, float y, Image[] img, int frame = -1) { }
		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame = 0, int flip = -1) { }

		/** {x, y, width, height} of a frame. */
		public SebRect GetBoundingRect(int frame = 0) { return new SebRect(0, 0, width_, height_); }

		/** One sprite: {layer, image, srcX, srcY, width, height, offsetX, offsetY, flip, depth, alpha, option}. */
		public int[] GetSprite(int frame, int index = 0)
		{
			return new int[] { index, 0, 0, 0, width_, height_, 0, 0, 0, 0, 0, 0 };
		}

		public int[][] GetSprites(int frame) { return new int[][] { GetSprite(frame, 0) }; }

		public DepthInfo[] GetDepthInfo(int frame, int depthUnit, int baseDepth)
		{
			return new DepthInfo[] { new DepthInfo(baseDepth, 0, 1) };
		}
	}
}
