// Stand-in for the maker's framework: an offscreen layer. When its Image is drawn, the render method runs (its strings
// are recorded for the host at screen positions); RenderStatics runs the statics method.
using kairo.unity.ui;

namespace kairo.unity.graphics
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private readonly RenderMethod render_, statics_;
		private readonly GetLayoutMethod layout_;
		private Image image_;
		private Graphics graphics_;
		private bool empty_ = true;
		private readonly float[] staticsTransform_ = new float[5], dynamicsTransform_ = new float[5];

		private Offscreen(RenderMethod render, RenderMethod statics, GetLayoutMethod layout)
		{
			render_ = render;
			statics_ = statics;
			layout_ = layout;
		}

		public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod statics, GetLayoutMethod layout, int mode)
		{
			return new Offscreen(render, statics, layout);
		}

		/** Renders once into image, with a graphics that records nothing. */
		public static void Render(Image image, RenderMethod render)
		{
			if (image == null || render == null) return;
			Offscreen o = new Offscreen(render, null, null);
			o.image_ = image;
			o.graphics_ = image.GetGraphics();
			render(o.graphics_, o);
			o.empty_ = false;
		}

		public bool IsEmpty { get { return empty_; } }

		/** The layer's image, rendered now. */
		public Image Image
		{
			get
			{
				Prepare();
				graphics_.Reset();
				if (render_ != null && render_(graphics_, this)) empty_ = false;
				return image_;
			}
		}

		private void Prepare()
		{
			if (image_ != null) return;
			int w = surface.SurfaceBase.GAME_WIDTH, h = surface.SurfaceBase.GAME_HEIGHT;
			if (layout_ != null)
			{
				Image.Format f;
				Image.Filter fl;
				layout_(out w, out h, out f, out fl);
			}
			image_ = Image.CreateImage(w, h);
			graphics_ = new Graphics(surface.SurfaceBase.GAME_WIDTH, surface.SurfaceBase.GAME_HEIGHT, true);
		}

		public void Clear(int r, int g, int b, int a) { }

		public void RenderStatics()
		{
			Prepare();
			if (statics_ != null) statics_(graphics_, this);
		}

		public void SetStaticsTransform(float x, float y, float angle, float sx, float sy) { Set(staticsTransform_, x, y, angle, sx, sy); }
		public void SetDynamicsTransform(float x, float y, float angle, float sx, float sy) { Set(dynamicsTransform_, x, y, angle, sx, sy); }
		private static void Set(float[] t, float x, float y, float angle, float sx, float sy) { t[0] = x; t[1] = y; t[2] = angle; t[3] = sx; t[4] = sy; }

		public void Dispose()
		{
			if (image_ != null) image_.Dispose();
			image_ = null;
			graphics_ = null;
			empty_ = true;
		}
	}
}
