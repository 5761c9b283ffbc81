// Stand-in for the maker's framework: a set of images and sprite sheets (blank placeholders), loaded by name or from bytes.
namespace kairo.unity.ui
{
	public class ResourceManager
	{
		public const int SLOTS = 512;
		public Image[] img = new Image[SLOTS];
		public Seb[] seb = new Seb[SLOTS];
		private readonly string[] names_;
		private int recordNameBits_;
		private string[][] fileLists_ = new string[4][];
		private bool loaded_;

		public ResourceManager(params string[] names)
		{
			names_ = names ?? new string[0];
			Fill();
		}

		private void Fill()
		{
			for (int i = 0; i < SLOTS; i++)
			{
				if (img[i] == null) img[i] = new Image(Image.PLACEHOLDER_SIZE, Image.PLACEHOLDER_SIZE);
				if (seb[i] == null) seb[i] = new Seb(this, i);
			}
			loaded_ = true;
		}

		public string GetName(int index) { return index < names_.Length ? names_[index] : null; }

		/** Loads the images and sprite sheets from an archive's bytes (placeholders): a line "sprite width height" sizes a sprite. */
		public void Load(byte[] data, int mode = 0)
		{
			Fill();
			if (data == null) return;
			foreach (string line in System.Text.Encoding.UTF8.GetString(data).Split('\n'))
			{
				string[] f = line.Split(new[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
				if (f.Length < 3) continue;
				Seb s = seb[int.Parse(f[0])];
				s.width_ = int.Parse(f[1]);
				s.height_ = int.Parse(f[2]);
			}
		}
		public void LoadReady(object archive) { loaded_ = false; }
		public void SetLoadFileList(int index, string[] files) { if (index >= 0 && index < fileLists_.Length) fileLists_[index] = files; }
		public void LoadStart(object archive, int mode = 0) { Fill(); }
		public void SetRecordNameBits(int bits) { recordNameBits_ = bits; }

		public void Dispose()
		{
			for (int i = 0; i < SLOTS; i++) { if (img[i] != null) img[i].Dispose(); }
		}

		public void DrawSeb(Graphics g, float x, float y, int sebId, int frame = -1, int flip = 0, int option1 = 0, int option2 = 0)
		{
			if (g == null || sebId < 0 || sebId >= SLOTS) return;
			seb[sebId].DrawFrame(g, x, y, img, frame, flip);
		}

		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int anchor)
		{
			DrawSebAnchor(g, x, y, sebId, 0, anchor);
		}
		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int frame, int anchor)
		{
			if (sebId < 0 || sebId >= SLOTS) return;
			int[] r = seb[sebId].GetBoundingRect(frame);
			float[] p = Graphics.GetAnchorPositionF(x, y, r[2], r[3], anchor);
			DrawSeb(g, p[0] - r[0], p[1] - r[1], sebId, frame);
		}
		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int frame, int flip, int anchor)
		{
			DrawSebAnchor(g, x, y, sebId, frame, anchor);
		}
		public void DrawSebAnchor(Graphics g, float x, float y, int sebId, int frame, int anchor, int offsetX, int offsetY)
		{
			DrawSebAnchor(g, x + offsetX, y + offsetY, sebId, frame, anchor);
		}
	}
}
