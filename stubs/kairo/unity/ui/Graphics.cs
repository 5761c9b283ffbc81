// Stand-in for the maker's framework renderer: records every drawn string with its screen position in
// kairo.unity.HostBridge.drawn_ as "(x,y) text" and draws nothing else; keeps the state callers read back.
using System.Collections.Generic;
using kairo.unity.graphics;

namespace kairo.unity.ui
{
	/// <summary>
	/// Only strings leave any trace in this stub. Each line is mapped through the matrix and the
	/// origin, and it is kept in the host's list only when its centre lies on the screen and inside
	/// the clip. The framework renderer instead draws text, figures and images in their colours.
	/// </summary>
	public class Graphics
	{
		public const int LEFT = 1, HCENTER = 2, RIGHT = 4, TOP = 16, VCENTER = 32, BOTTOM = 64;
		public const int BLEND_NORMAL = 0, BLEND_ADD = 1, BLEND_SCREEN = 2;
		public enum BlendMode { NORMAL = 0, ADD = 1, SCREEN = 2 }

		private static float outlineWidth_ = 1f;

		private readonly bool record_;
		private readonly int width_, height_;
		private int color_ = unchecked((int)0xFF000000);
		private int originX_, originY_;
		private Matrix matrix_ = new Matrix();
		private int flip_;
		private float cameraDepth_;
		private bool clipEnable_ = true;
		private float[] clip_;
		private readonly Stack<Font> fonts_ = new Stack<Font>();
		private readonly Stack<Matrix> matrices_ = new Stack<Matrix>();
		private readonly Stack<float[]> clips_ = new Stack<float[]>();
		private readonly Stack<float[]> imageClips_ = new Stack<float[]>();
		private readonly Stack<int[]> origins_ = new Stack<int[]>();
		private readonly Stack<int[]> renderModes_ = new Stack<int[]>();
		private readonly Stack<int[]> blendModes_ = new Stack<int[]>();
		private int[] renderMode_ = { 0, 255, 0 };
		private MeshRecord mesh_;
		private MeshManager meshManager_ = new MeshManager();

		/** record: whether strings go to the host (the screen does, images don't). */
		public Graphics(int width, int height, bool record)
		{
			width_ = width;
			height_ = height;
			record_ = record;
			fonts_.Push(new Font());
			clip_ = new float[] { 0, 0, width, height };
		}

		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }

		/** Back to the state of a new frame. */
		public void Reset()
		{
			originX_ = originY_ = 0;
			matrix_ = new Matrix();
			matrices_.Clear(); clips_.Clear(); imageClips_.Clear(); origins_.Clear(); renderModes_.Clear(); blendModes_.Clear();
			while (fonts_.Count > 1) fonts_.Pop();
			renderMode_ = new int[] { 0, 255, 0 };
			clip_ = new float[] { 0, 0, width_, height_ };
			clipEnable_ = true;
			color_ = unchecked((int)0xFF000000);
		}

		public void Dispose(bool all = true) { }

		#region colour
		public static int GetColorOfRGB(int r, int g, int b)
		{
			return unchecked((int)0xFF000000) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}
		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 255) << 24) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}
		public void SetColor(int argb) { color_ = argb; }
		public void SetColor(int r, int g, int b) { color_ = GetColorOfRGB(r, g, b); }
		public void SetColor(int r, int g, int b, int a) { color_ = GetColorOfRGB(r, g, b, a); }
		public int GetColor() { return color_; }
		public void SetPictoColorEnabled(bool enable) { }
		public static float GetOutlineWidth() { return outlineWidth_; }
		public static void SetOutlineWidth(float width) { outlineWidth_ = width; }
		#endregion

		#region fonts and text
		public void PushFont(int size) { fonts_.Push(new Font(size)); }
		public void PushFont(Font font) { fonts_.Push(font ?? new Font()); }
		public void PopFont() { if (fonts_.Count > 1) fonts_.Pop(); }
		public Font GetFont(Font font = null) { return fonts_.Peek(); }
		public int StringWidth(string s) { return fonts_.Peek().StringWidth(s); }
		public float StringWidthF(string s) { return fonts_.Peek().StringWidthF(s); }

		public static int[] GetAnchorPosition(int x, int y, int w, int h, int anchor)
		{
			float[] p = GetAnchorPositionF(x, y, w, h, anchor);
			return new int[] { (int)p[0], (int)p[1] };
		}

		public static float[] GetAnchorPositionF(float x, float y, float w, float h, int anchor)
		{
			if ((anchor & HCENTER) != 0) x -= w / 2;
			else if ((anchor & RIGHT) != 0) x -= w;
			if ((anchor & VCENTER) != 0) y -= h / 2;
			else if ((anchor & BOTTOM) != 0) y -= h;
			return new float[] { x, y };
		}

		/** Records one string as plain text: its anchor-resolved top-left corner, on the screen. */
		private void Record(string s, float x, float y, int anchor)
		{
			if (!record_ || string.IsNullOrEmpty(s)) return;
			s = PlainText(s);
			string[] lines = s.Replace("\r", "").Split('\n');
			Font f = fonts_.Peek();
			float h = f.GetHeight() * lines.Length;
			float[] p = GetAnchorPositionF(x, y, f.StringWidthF(s), h, anchor);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (line.Trim().Length == 0) continue;
				float lx = p[0], ly = p[1] + i * f.GetHeight();
				if ((anchor & HCENTER) != 0) lx = x - f.StringWidthF(line) / 2;
				else if ((anchor & RIGHT) != 0) lx = x - f.StringWidthF(line);
				float sx = lx, sy = ly, ex = lx + f.StringWidthF(line), ey = ly + f.GetHeight();
				ToScreen(ref sx, ref sy);
				ToScreen(ref ex, ref ey);
				if (!IsVisible(System.Math.Min(sx, ex), System.Math.Min(sy, ey), System.Math.Max(sx, ex), System.Math.Max(sy, ey))) continue;
				HostBridge.drawn_.Add("(" + (int)System.Math.Round(sx) + "," + (int)System.Math.Round(sy) + ") " + line);
			}
		}

		/** Whether the screen rectangle (x1, y1)-(x2, y2) shows: its centre inside the screen and the clip. */
		private bool IsVisible(float x1, float y1, float x2, float y2)
		{
			float cx = (x1 + x2) / 2, cy = (y1 + y2) / 2;
			if (cx < 0 || cy < 0 || cx >= width_ || cy >= height_) return false;
			if (!clipEnable_) return true;
			return cx >= clip_[0] && cy >= clip_[1] && cx < clip_[0] + clip_[2] && cy < clip_[1] + clip_[3];
		}

		public void DrawString(string s, float x, float y, int anchor = 0) { Record(s, x, y, anchor); }
		/// <summary>
		/// The colour argument is ignored here and the string is only recorded, and the bold and
		/// text-box forms are handled the same way; the framework draws them in the given colour.
		/// </summary>
		public void DrawString(string s, float x, float y, int color, int anchor) { Record(s, x, y, anchor); }
		public void DrawString(long value, float x, float y, int anchor = 0) { Record(value.ToString(), x, y, anchor); }
		/** layout: "size,dx,dy" for languages other than Japanese (each part optional, signed when relative). */
		public void DrawString(string layout, string s, float x, float y, int anchor = 0)
		{
			int size = 0;
			if (!string.IsNullOrEmpty(layout) && !kairo.unity.util.Language.Japanese())
			{
				string[] p = layout.Split(',');
				float v;
				if (p.Length > 0 && int.TryParse(p[0], out size) && size > 0) PushFont(size); else size = 0;
				if (p.Length > 1 && float.TryParse(p[1], out v)) x += v;
				if (p.Length > 2 && float.TryParse(p[2], out v)) y += v;
			}
			Record(s, x, y, anchor);
			if (size > 0) PopFont();
		}
		public void DrawString2(string s, float x, float y, int anchor = 0) { Record(s, x, y, anchor); }
		public void DrawStringBold(string s, float x, float y, int color, int anchor = 0) { Record(s, x, y, anchor); }
		public void DrawStringBold(string s, float x, float y) { Record(s, x, y, 0); }

		/** Text in a box width wide; a long text wraps at the box width. */
		public void DrawText(string s, float x, float y, float width, int anchor = 0)
		{
			if (string.IsNullOrEmpty(s)) return;
			Record(Wrap(PlainText(s), width), x, y, anchor);
		}

		/** The text a reader sees: a line break for <br>, the colour, position and picture tags dropped. */
		private static string PlainText(string s)
		{
			s = s.Replace("<br>", "\n");
			return System.Text.RegularExpressions.Regex.Replace(s, "</?(co|po|pic)(=[^>]*)?>", "");
		}
		public void DrawText(string s, float x, float y, float width, float height, int anchor) { DrawText(s, x, y, width, anchor); }
		public void DrawTextBold(string s, float x, float y, float width, int color, int anchor = 0) { DrawText(s, x, y, width, anchor); }

		private string Wrap(string s, float width)
		{
			Font f = fonts_.Peek();
			if (width <= 0 || f.StringWidthF(s) <= width) return s;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			float w = 0;
			foreach (char c in s)
			{
				if (c == '\n') { sb.Append(c); w = 0; continue; }
				float cw = Font.IsHalfWidth(c) ? f.GetSize() / 2f : f.GetSize();
				if (w + cw > width && w > 0) { sb.Append('\n'); w = 0; }
				sb.Append(c);
				w += cw;
			}
			return sb.ToString();
		}
		#endregion

		#region figures and images (nothing drawn)
		/// <summary>
		/// Figures, images and meshes are not drawn in this stub, so these calls only return or
		/// store a value, where the framework renderer draws them.
		/// </summary>
		public void FillRect(float x, float y, float w, float h) { }
		public void FillRectPoint(float x1, float y1, float x2, float y2) { }
		public void DrawRect(float x, float y, float w, float h) { }
		public void DrawRect2(float x, float y, float w, float h) { }
		public void DrawLine(float x1, float y1, float x2, float y2, float width = 1f) { }
		public void DrawArc(float x, float y, float w, float h, float start, float arc, float width = 1f) { }
		public void FillArc(float x, float y, float w, float h, float start, float arc) { }
		public void DrawImage(Image img, float x, float y) { }
		public void DrawImage(Image img, float x, float y, float sx, float sy, float w, float h) { }
		public void DrawScaledImage(Image img, float dx, float dy, float dw, float dh, float sx, float sy, float sw, float sh) { }
		public void DrawImageArc(Image img, float x, float y, float sx, float sy, float w, float h, float start, float rate) { }
		public void DrawPolygons(Image img, float[] vertices, float[] texCoords, int[] colors, int[] indices, object option = null) { }
		public void SetFlipMode(int flip) { flip_ = flip; }
		public void SetCameraDepth(float depth) { cameraDepth_ = depth; }
		public void BeginGLRender(bool clear) { }
		public void EndGLRender(bool flush) { }
		public void FlushGLRender(bool all) { }
		public void BeginMeshRecord() { mesh_ = new MeshRecord(); }
		public MeshRecord EndMeshRecord() { MeshRecord m = mesh_; mesh_ = null; return m; }
		public MeshManager GetMeshManager() { return meshManager_; }
		public float GetScale() { return 1f; }
		#endregion

		#region render and blend modes
		/// <summary>
		/// Render and blend modes are only stacked in this stub and change nothing that is
		/// recorded; the framework applies them to what it draws.
		/// </summary>
		public void SetRenderMode(int op = 0, int src = 255, int dst = 0) { renderMode_ = new int[] { op, src, dst }; }
		public void PushRenderMode(int op, int src, int dst) { renderModes_.Push(renderMode_); SetRenderMode(op, src, dst); }
		public void PopRenderMode() { if (renderModes_.Count > 0) renderMode_ = renderModes_.Pop(); }
		public int GetRenderModeOperator() { return renderMode_[0]; }
		public int GetRenderModeSrcRatio() { return renderMode_[1]; }
		public void PushBlendMode(int mode, int r, int g, int b, int a) { blendModes_.Push(new int[] { mode, r, g, b, a }); }
		public void PushBlendMode(BlendMode mode, int r, int g, int b, int a) { PushBlendMode((int)mode, r, g, b, a); }
		public void PushBlendMode(int mode, int a) { PushBlendMode(mode, 255, 255, 255, a); }
		public void PopBlendMode() { if (blendModes_.Count > 0) blendModes_.Pop(); }
		#endregion

		#region origin and matrix
		public void SetOrigin(int x, int y) { originX_ = x; originY_ = y; }
		public void PushOrigin(int x, int y, bool add = false)
		{
			origins_.Push(new int[] { originX_, originY_ });
			if (add) { originX_ += x; originY_ += y; } else { originX_ = x; originY_ = y; }
		}
		public void PopOrigin() { if (origins_.Count > 0) { int[] o = origins_.Pop(); originX_ = o[0]; originY_ = o[1]; } }
		public int GetOriginX() { return originX_; }
		public int GetOriginY() { return originY_; }

		public void PushMatrix() { matrices_.Push(matrix_); }
		public void PushMatrix(Matrix m) { matrices_.Push(matrix_); matrix_ = matrix_.Multiply(m ?? new Matrix()); }
		public void PopMatrix() { if (matrices_.Count > 0) matrix_ = matrices_.Pop(); }
		public void SetMatrix(Matrix m) { matrix_ = new Matrix(m); }
		public Matrix GetLocalMatrix(Matrix m = null) { return new Matrix(matrix_); }
		public bool CheckLocalMatrix() { return !matrix_.IsIdentity(); }

		/** Moves the local origin to (x, y) (x and y become 0) until EndLocalCoordination. */
		public void BeginLocalCoordination(ref float x, ref float y)
		{
			PushMatrix(Matrix.Translate(x, y));
			x = 0; y = 0;
		}
		public void BeginLocalCoordination(ref int x, ref int y)
		{
			PushMatrix(Matrix.Translate(x, y));
			x = 0; y = 0;
		}
		public void EndLocalCoordination() { PopMatrix(); }

		/** Local point to screen point. */
		public void ToScreen(ref float x, ref float y)
		{
			matrix_.MapPoints(ref x, ref y);
			x += originX_;
			y += originY_;
		}
		#endregion

		#region clips
		private float[] ScreenRect(float x, float y, float w, float h)
		{
			float x1 = x, y1 = y, x2 = x + w, y2 = y + h;
			ToScreen(ref x1, ref y1);
			ToScreen(ref x2, ref y2);
			return new float[] { System.Math.Min(x1, x2), System.Math.Min(y1, y2), System.Math.Abs(x2 - x1), System.Math.Abs(y2 - y1) };
		}
		public void SetClipEnable(bool enable) { clipEnable_ = enable; }
		public void SetClip(float x, float y, float w, float h) { clip_ = ScreenRect(x, y, w, h); }
		public void ClipRect(float x, float y, float w, float h, bool intersect = true)
		{
			float[] r = ScreenRect(x, y, w, h);
			if (intersect)
			{
				float l = System.Math.Max(r[0], clip_[0]), t = System.Math.Max(r[1], clip_[1]);
				float rr = System.Math.Min(r[0] + r[2], clip_[0] + clip_[2]), b = System.Math.Min(r[1] + r[3], clip_[1] + clip_[3]);
				r = new float[] { l, t, System.Math.Max(0, rr - l), System.Math.Max(0, b - t) };
			}
			clip_ = r;
		}
		public void ClearClip() { clip_ = new float[] { 0, 0, width_, height_ }; }
		public void PushClip() { clips_.Push(clip_); }
		public void PushClip(float x, float y, float w, float h) { clips_.Push(clip_); ClipRect(x, y, w, h, true); }
		public void PopClip() { if (clips_.Count > 0) clip_ = clips_.Pop(); else ClearClip(); }
		public int[] GetClip()
		{
			return new int[] { (int)clip_[0] - originX_, (int)clip_[1] - originY_, (int)clip_[2], (int)clip_[3] };
		}
		/// <summary>
		/// SetImageClip is ignored and image clips are only stacked, because no image is drawn
		/// here.
		/// </summary>
		public void SetImageClip(float x, float y, float w, float h) { }
		public void ClearImageClip() { imageClips_.Clear(); }
		public void PushImageClip(float x, float y, float w, float h) { imageClips_.Push(new float[] { x, y, w, h }); }
		public void PopImageClip() { if (imageClips_.Count > 0) imageClips_.Pop(); }
		public void SetFigureClipBegin(bool clear) { }
		public void SetFigureClipEnd() { }
		public void SetFigureClipMode(bool mode) { }
		public void ClearFigureClip() { }
		#endregion
	}
}
