/*
 * A map chip model: one row of chipModels.txt. Columns (tab-separated):
 * id, name, flag (hex), type, category, width, height, frames, buildCost, removalCost, buildTime (seconds),
 * height (px), geology, sebId, sebNight, values per level (comma list), upgrade costs per level (comma list),
 * environment per level (comma list), crop item (-1 none), effUnit, effOmit, initial stock, explanation, effect name,
 * produce time (seconds), stock item (-1 none).
 */
using System.Collections.Generic;
using java.io;
using java.lang;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace data
{
	/// <summary>
	/// Builds a map chip model from one tab-separated row. The first fifteen columns are required
	/// and the rest are optional in order. Its per-save state is state_, new_ and the stock queue,
	/// which Serialize and Deserialize keep.
	/// </summary>
	public class ChipModel : BaseData
	{
		/// <summary>
		/// One produced unit waiting in the queue; PopStock hands units out oldest first.
		/// </summary>
		public class Stock
		{
			public int Level;
			public long Date;
			public string Name;

			public Stock(int level, long date, string name)
			{
				Level = level;
				Date = date;
				Name = name;
			}
		}

		public const long FLAG_FLOOR = 2L;
		public const long FLAG_FACILITY = 8192L;

		// クレーンのコマ: コマ, 時間, 1=フックが下りる
		public static readonly int[][] CRANE_ANIMATION = { new int[] { 0, 10, 0 }, new int[] { 1, 10, 0 }, new int[] { 2, 10, 1 } };
		public static readonly int[][] FLAGMAN_POS = { new int[] { 0, 10, -20 }, new int[] { 1, -10, -20 }, new int[] { 2, 10, -20 }, new int[] { 3, -10, -20 } };
		// 地質ごと: 路面種別(車スペック22+種別, 0=舗装), 走行音(66草 67砂利 0なし),
		// 水しぶき(1), 走行ダメージ%, 衝撃。7=水 10=濡れた舗装
		public static readonly int[][] GEOLOGYPARAMS = {
			new int[] { 0, 0, 0, 100, 0 }, new int[] { 1, 66, 0, 120, 1 }, new int[] { 1, 67, 1, 150, 2 }, new int[] { 2, 67, 1, 150, 2 },
			new int[] { 2, 66, 1, 130, 1 }, new int[] { 2, 0, 1, 110, 1 }, new int[] { 2, 66, 1, 140, 2 }, new int[] { 2, 0, 1, 100, 1 },
			new int[] { 0, 67, 0, 120, 1 }, new int[] { 1, 67, 1, 150, 2 }, new int[] { 3, 0, 1, 100, 0 },
		};
		public static readonly int[][] PARKING_OFFSET = { new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 }, new int[] { 0, 0 } };
		public static readonly int[][] POWERUPLABO_EFFECT = { new int[] { 10, -40 }, new int[] { -10, -40 } };
		public static readonly int[][] TVICON_POS = { new int[] { 8, -50, 0 }, new int[] { -8, -50, 0 } };  // x, y, 看板の最初のコマ
		public static readonly int[] ROADTYPECOLORS = { 0x808080, 0xc08040, 0x40a040, 0xe0e0ff, 0x4060ff };

		/// <summary>
		/// Every entry of depthLayers_ points to this one array, so changing it through any frame
		/// changes all of them.
		/// </summary>
		private static readonly int[][] ONE_LAYER = { new int[] { 0, 0 } };

		public string name_;
		public int type_;
		public int category_;
		public int sizeWidth_ = 1;
		public int sizeHeight_ = 1;
		public int frames_ = 1;
		public int buildCost_;
		public int removalCost_;
		public long buildTime_;
		public int height_;
		public int geology_ = -1;
		public int sebId_;
		public int sebNight_ = -1;
		public int[] values_ = new int[] { 0 };
		public int[] upgradeCosts_ = new int[0];
		public int[] environments_ = new int[] { 0 };
		public int cropItem_ = -1;
		public string effUnit_ = string.Empty;
		public string effOmit_ = string.Empty;
		public int initStock_;
		public string explain_ = string.Empty;
		public string effName_ = string.Empty;
		public long productTime_ = 60000L;
		public int stockItem_ = -1;
		public int productType_;
		public int appliId_ = -1;
		public int environment_;
		public CarRecord winningRecord_;
		public int[][][] depthLayers_;
		public int[][] solidLayers_ = new int[0][];
		public int[][] rotate_;
		public int[] productAnimation_ = new int[0];
		public int[] terrainTable_;
		public int frame_;
		public int edit_;
		public int sort_;
		public int state_;
		public bool new_;
		public List<Stock> stocks_ = new List<Stock>();

		public ChipModel(string row)
		{
			// Fields are read by position, so a row with fewer than fifteen columns throws at the
			// index.
			string[] a = StringUtil.Split(row, "\t");
			int i = 0;
			id_ = JInteger.ParseInt(a[i++]);
			name_ = a[i++];
			// The flag column is hex: "80" gives 128.
			flag_ = System.Convert.ToInt64(a[i++], 16);
			type_ = JInteger.ParseInt(a[i++]);
			category_ = JInteger.ParseInt(a[i++]);
			sizeWidth_ = JInteger.ParseInt(a[i++]);
			sizeHeight_ = JInteger.ParseInt(a[i++]);
			frames_ = JInteger.ParseInt(a[i++]);
			buildCost_ = JInteger.ParseInt(a[i++]);
			removalCost_ = JInteger.ParseInt(a[i++]);
			// Seconds become milliseconds: 30 gives 30000.
			buildTime_ = JInteger.ParseInt(a[i++]) * 1000L;
			height_ = JInteger.ParseInt(a[i++]);
			geology_ = JInteger.ParseInt(a[i++]);
			sebId_ = JInteger.ParseInt(a[i++]);
			sebNight_ = JInteger.ParseInt(a[i++]);
			// Each optional column is read only if the row reaches it. A short row keeps the field
			// defaults, such as values_ {0}, environments_ {0}, cropItem_ -1 and productTime_
			// 60000.
			if (i < a.Length)
			{
				values_ = Ints(a[i++]);
			}
			if (i < a.Length)
			{
				upgradeCosts_ = Ints(a[i++]);
			}
			if (i < a.Length)
			{
				environments_ = Ints(a[i++]);
			}
			if (i < a.Length)
			{
				cropItem_ = JInteger.ParseInt(a[i++]);
			}
			if (i < a.Length)
			{
				effUnit_ = Text(a[i++]);
			}
			if (i < a.Length)
			{
				effOmit_ = Text(a[i++]);
			}
			if (i < a.Length)
			{
				initStock_ = JInteger.ParseInt(a[i++]);
			}
			if (i < a.Length)
			{
				explain_ = Text(a[i++]);
			}
			if (i < a.Length)
			{
				effName_ = Text(a[i++]);
			}
			if (i < a.Length)
			{
				productTime_ = JInteger.ParseInt(a[i++]) * 1000L;
			}
			if (i < a.Length)
			{
				stockItem_ = JInteger.ParseInt(a[i++]);
			}
			// 研究所・倉庫・車庫は情報に独自の行を描くので効果枠なし
			environment_ = id_ == 204 || id_ == 214 || id_ == 215 ? -1 : environments_.Length > 0 ? environments_[0] : 0;
			// Type 1 marks a chip that has a crop item.
			productType_ = cropItem_ < 0 ? 0 : 1;
			// モデルのコマの上に描くアニメ・作業・観客のコマの分も確保
			depthLayers_ = new int[frames_ + 48][][];
			for (int f = 0; f < depthLayers_.Length; f++)
			{
				depthLayers_[f] = ONE_LAYER;
			}
			// Each frame gets its frame index paired with f % 2. Example: three frames give {0,0},
			// {1,1}, {0,2}.
			rotate_ = new int[frames_][];
			for (int f = 0; f < frames_; f++)
			{
				rotate_[f] = new int[] { f % 2, f };
			}
			// Sort order defaults to the id.
			sort_ = id_;
		}

		private static string Text(string s)
		{
			// "-" marks an empty text column.
			return s == "-" ? string.Empty : s;
		}

		private static int[] Ints(string s)
		{
			// Example: "10, 20,30" gives {10, 20, 30}; an empty column or "-" gives an empty
			// array.
			if (s == null || s.Length == 0 || s == "-")
			{
				return new int[0];
			}
			string[] p = s.Split(',');
			int[] r = new int[p.Length];
			for (int k = 0; k < p.Length; k++)
			{
				r[k] = int.Parse(p[k].Trim());
			}
			return r;
		}

		public override void NewGame()
		{
			new_ = false;
			// Starts in state 1 only with a non-negative category and flag bit 128.
			state_ = category_ >= 0 && Check(128L) ? 1 : 0;
			stocks_.Clear();
			// Fills the queue with initStock_ units at level 1 with date 0.
			for (int k = 0; k < initStock_; k++)
			{
				PushStock(1, 0L, string.Empty);
			}
		}

		public override void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			// A count followed by each stock's level, date and name; Deserialize reads the same
			// order, and a null name is written as empty.
			StreamUtil.WriteInt(os, stocks_.Count);
			foreach (Stock s in stocks_) {
				StreamUtil.WriteInt(os, s.Level);
				StreamUtil.WriteLong(os, s.Date);
				StreamUtil.WriteString(os, s.Name ?? string.Empty);
			}
		}

		public override void Deserialize(InputStream stream)
		{
			state_ = StreamUtil.ReadInt(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			int n = StreamUtil.ReadInt(stream);
			stocks_.Clear();
			for (int k = 0; k < n; k++) {
				int lv = StreamUtil.ReadInt(stream);
				long date = StreamUtil.ReadLong(stream);
				stocks_.Add(new Stock(lv, date, StreamUtil.ReadString(stream)));
			}
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public bool CheckRotate()
		{
			// Rotation needs at least two frames and flag bit 128.
			return frames_ >= 2 && Check(128L);
		}

		public int GetWidthNum()
		{
			return sizeWidth_;
		}

		public int GetHeightNum()
		{
			return sizeHeight_;
		}

		public long GetBuildTime()
		{
			return buildTime_;
		}

		public bool IsProduct()
		{
			return cropItem_ != -1 || Check(16777216L);
		}

		public bool HasLevel()
		{
			return upgradeCosts_.Length > 0;
		}

		public int GetStockNum()
		{
			return stocks_.Count;
		}

		public void PushStock(int level, long date, string name)
		{
			stocks_.Add(new Stock(level, date, name));
		}

		/// <summary>
		/// Takes from the front, so units come out in the order they were pushed; an empty queue
		/// gives null.
		/// </summary>
		public Stock PopStock()
		{
			if (stocks_.Count == 0)
			{
				return null;
			}
			Stock s = stocks_[0];
			stocks_.RemoveAt(0);
			return s;
		}

		public int GetSebId(int kind)
		{
			// Kind 1 is the base sheet, and any other kind adds kind × 1000. Example: sebId_ 5
			// with kind 2 gives 2005, and kind 0 gives 5.
			return kind == 1 ? sebId_ : sebId_ + kind * 1000;
		}

		public int GetSebId()
		{
			return sebId_;
		}

		public int GetBuildSebId()
		{
			// Grows with the footprint and stops at 63. Example: 1×1 gives 60, 1×2 gives 61, and
			// 2×2 or larger gives 63.
			return 60 + System.Math.Min(sizeWidth_ * sizeHeight_ - 1, 3);
		}

		public int GetCropSebId()
		{
			return 96;
		}

		public ItemData GetCropItem()
		{
			return cropItem_ < 0 ? null : AppData.GetInstance().itemData_[cropItem_];
		}

		public int GetFacilEnvironment(int level)
		{
			// Levels are 1-based and clamped into the table. Example: with {5, 8, 12}, level 0 or
			// 1 gives 5 and level 5 gives 12; GetValue and GetUpgradeCost below work the same way.
			return environments_.Length == 0 ? 0 : environments_[AppData.Clamp(level - 1, 0, environments_.Length - 1)];
		}

		public int GetValue(int level)
		{
			return values_.Length == 0 ? 0 : values_[AppData.Clamp(level - 1, 0, values_.Length - 1)];
		}

		public int GetUpgradeCost(int level)
		{
			return upgradeCosts_.Length == 0 ? 0 : upgradeCosts_[AppData.Clamp(level - 1, 0, upgradeCosts_.Length - 1)];
		}

		public int GetMaxLevel()
		{
			// One level beyond each upgrade cost: two costs give a maximum level of 3.
			return upgradeCosts_.Length + 1;
		}

		public int GetLevelMax()
		{
			return GetMaxLevel();
		}

		public long GetProductTime(int level)
		{
			// Production speeds up with level, and level 0 counts as 1. Example: 60000 at level 3
			// gives 20000.
			return productTime_ / System.Math.Max(1, level);
		}

		public ItemData GetStockItem()
		{
			return stockItem_ < 0 ? null : AppData.GetInstance().itemData_[stockItem_];
		}

		public CarRecord GetWinningRecord()
		{
			// カーレースエントリーはエントリー9の記録
			if (id_ == 241)
			{
				// Chip 241 reads entry 9's record instead of its own.
				return AppData.GetInstance().entryData_[9].winningRecord_;
			}
			return winningRecord_;
		}

		public int GetMecTrainings()
		{
			return System.Math.Max(1, GetMaxLevel());
		}

		public int GetRotateDirect(int frame)
		{
			return frame % 2;
		}

		public int GetAttentionLevel(int frame)
		{
			// Example: frame 7 gives 3, since frame % 10 is capped at 3.
			return AppData.Clamp(frame % 10, 0, 3);
		}

		public Seb GetSeb()
		{
			ResourceManager r = GetResource();
			if (r == null || r.seb == null || r.seb.Length == 0)
			{
				return null;
			}
			// % 1000 strips the kind offset that GetSebId(kind) adds, and the clamp keeps the
			// index inside the sheet table; with no resources the result is null.
			return r.seb[AppData.Clamp(sebId_ % 1000, 0, r.seb.Length - 1)];
		}

		public ResourceManager GetResource()
		{
			return AppData.GetInstance().resGame_;
		}

		/// <summary>The cells around the footprint (one-cell margin) from which the facility is entered.</summary>
		public bool[][] GetWayMap(int frame)
		{
			// Makes a grid one cell larger than the footprint on every side. Cells are true on the
			// border except at the four corners, because exactly one of edgeX or edgeY must hold.
			// Example: a 1×1 chip gives a 3×3 grid whose four edge-middle cells are true.
			bool[][] way = new bool[sizeHeight_ + 2][];
			for (int y = 0; y < way.Length; y++) {
				way[y] = new bool[sizeWidth_ + 2];
				for (int x = 0; x < way[y].Length; x++) {
					bool edgeY = y == 0 || y == way.Length - 1, edgeX = x == 0 || x == way[y].Length - 1;
					way[y][x] = edgeX != edgeY;
				}
			}
			return way;
		}
	}
}
