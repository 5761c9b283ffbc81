using data;

namespace game.map
{
	/// <summary>
	/// The audience of one cell of a race map chip flagged as audience (0x10000000). A stand (a model wider
	/// or taller than one cell) gives one chip per cell; the cells other than the anchor are children.
	/// </summary>
	public class AudienceChip
	{
		/// <summary>Attention of the stand spots by stand level (rows) for parent spots 0-1 and child spots 2-3.</summary>
		public static readonly int[][] STAND_SPOTS = {
			new int[] { 0, 0, 0, 0 }, new int[] { 1, 0, 0, 1 }, new int[] { 1, 1, 1, 1 }, new int[] { 2, 1, 1, 2 },
			new int[] { 2, 2, 2, 2 }, new int[] { 3, 2, 2, 3 }, new int[] { 3, 3, 3, 3 }, new int[] { 4, 3, 3, 4 },
			new int[] { 4, 4, 4, 4 }, new int[] { 5, 4, 4, 5 }, new int[] { 5, 5, 5, 5 },
		};

		private MapChip chip_;
		public int Xi, Yi;
		public int Level;
		public int LevelMin;
		public int LevelMax;
		public int Priority;
		public int SightLine = -1;
		public bool IsStand;
		public bool IsChild;
		public AudienceChip Child;
		public AudienceSpot[] Spots;

		public AudienceChip(MapChip chip, int xi, int yi, int attentionLevel)
		{
			chip_ = chip;
			Xi = xi;
			Yi = yi;
			ChipModel model = chip.GetModel();
			IsStand = model.GetWidthNum() * model.GetHeightNum() > 1;
			IsChild = xi != chip.GetXi() || yi != chip.GetYi();
			LevelMin = IsStand ? 1 : attentionLevel > 0 ? 1 : 0;
			LevelMax = IsStand ? 5 : attentionLevel;
			Priority = 1 + attentionLevel;
			SightLine = chip.GetFrame() % 10 < 4 && model.Check(4096L) ? chip.GetFrame() % 4 : -1;
			Spots = new AudienceSpot[2];
			int x = (xi - yi) * 30 + 30, y = (xi + yi) * 15 + 15;
			Spots[0] = new AudienceSpot(this, x - 10, y - 4, model.height_ / 2);
			Spots[1] = new AudienceSpot(this, x + 10, y + 4, model.height_ / 2);
		}

		public MapChip GetChip()
		{
			return chip_;
		}

		public ChipModel GetModel()
		{
			return chip_.GetModel();
		}
	}
}
