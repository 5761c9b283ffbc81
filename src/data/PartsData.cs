/*
 * A part model. Row: id, name, type, rare, value class, image, icon x, icon y, icon scale, image x, image y,
 * shadow image, shadow scale x, shadow scale y, sort,
 * shadow clip, evolution items, performances ("perf,value;..."), fuel cost, explain,
 * find script, appear-term script, flag.
 */
using java.io;
using main;

namespace data
{
	public class PartsData : FindData
	{
		public static readonly string[] PERNAMES = { "耐久", "重量", "エンジン", "トルク", "スラスト", "グリップ", "ブースト", "ニトロ", "空力", "冷却", "ターボ", "過給" };
		/** per performance: min, max, car speck (-1 none), -, 1 = also for AI teams, 1 = good when higher */
		public static readonly int[][] PERPARAMS = {
			new int[] { 0, 999, 0, 0, 1, 1 }, new int[] { 0, 999, 26, 0, 1, 0 }, new int[] { 0, 999, 1, 0, 1, 1 },
			new int[] { 0, 999, 2, 0, 1, 1 }, new int[] { 0, 999, 3, 0, 1, 1 }, new int[] { 0, 999, 14, 0, 0, 1 },
			new int[] { 0, 999, 9, 0, 0, 1 }, new int[] { 0, 999, 8, 0, 0, 1 },
			// 8〜11は車スペックなし。レースは10と11をターボとして読む(Human.Control)
			new int[] { 0, 999, -1, 0, 0, 1 }, new int[] { 0, 999, -1, 0, 0, 1 }, new int[] { 0, 999, -1, 0, 0, 1 },
			new int[] { 0, 999, -1, 0, 0, 1 } };

		private static AppData apdat_;

		public int type_;
		public int rare_;
		public int value_;
		public int image_;
		public int iconX_;
		public int iconY_;
		public int iconScale_;
		public int imageX_;
		public int imageY_;
		public int shadowImage_;
		public int shadowSX_;
		public int shadowSY_;
		public int sort_;
		public bool shadowClip_;
		public int[] evolItemIds_;
		public ItemData[] evolItems_;
		public int[][] performance_;
		public int[] displayPerformances_;
		public int fuelCost_;
		public string explain_;
		public bool isLottery_;

		public bool read_;
		public bool acquired_;
		public long acquireDate_;

		public PartsData(string row)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			type_ = t.Int();
			rare_ = t.Int();
			value_ = t.Int();
			image_ = t.Int();
			iconX_ = t.Int();
			iconY_ = t.Int();
			iconScale_ = t.Int(100);
			imageX_ = t.Int();
			imageY_ = t.Int();
			shadowImage_ = t.Int(-1);
			shadowSX_ = t.Int(100);
			shadowSY_ = t.Int(100);
			sort_ = t.Int();
			shadowClip_ = t.Bool();
			evolItemIds_ = t.Ints();
			performance_ = t.Ints2();
			fuelCost_ = t.Int();
			explain_ = t.Str();
			findScript_ = t.Ints2();
			termScript_ = t.Ints2();
			flag_ = t.Long();
			isLottery_ = Check(32L);
			evolItems_ = new ItemData[0];
			displayPerformances_ = new int[performance_.Length];
			for (int i = 0; i < performance_.Length; i++)
			{
				displayPerformances_[i] = i; // performance_の添字(SF.31がperformance_[displayPerformances_[i]]を読む)
			}
		}

		public override void NewGame()
		{
			state_ = Check(1L) ? 1 : 0;
			new_ = read_ = acquired_ = false;
			acquireDate_ = 0;
			evolItems_ = System.Array.ConvertAll(evolItemIds_, i => apdat_.itemData_[i]);
			isAppearTerm_ = termScript_.Length > 0;
		}

		public string GetName(int grade, int level)
		{
			string n = grade <= 0 ? name_ : name_ + "+" + grade;
			return level <= 0 ? n : n + " Lv." + level;
		}

		public void UpdateAcquireDate(int grade)
		{
			acquired_ = true;
			acquireDate_ = AppData.GetTimeMillis();
		}

		public static int GetPerformanceParam(int perf, int col)
		{
			return PERPARAMS[perf][col];
		}

		public PartsTypeData GetPartsType()
		{
			return apdat_.partsTypeData_[type_];
		}

		public int GetRank(int grade = 0)
		{
			return rare_ + grade;
		}

		public int GetTypeIcon()
		{
			return GetPartsType().icon_;
		}

		public int GetPerformance(int perf)
		{
			foreach (int[] p in performance_)
			{
				if (p[0] == perf)
				{
					return p[1];
				}
			}
			return 0;
		}

		public string GetPerformanceText(int perf)
		{
			int v = GetPerformance(perf);
			return (v > 0 ? "+" : "") + v;
		}

		public int GetFuelCost(int level)
		{
			return fuelCost_ + fuelCost_ * (level - 1) / 10;
		}

		public int GetValue(int grade)
		{
			return AppData.Clamp(value_ + grade, 0, 10);
		}

		public override void Serialize(OutputStream os)
		{
			Ser.Ints(os, new int[] { state_, new_ ? 1 : 0, isAppearTerm_ ? 1 : 0, read_ ? 1 : 0, acquired_ ? 1 : 0 });
		}

		public override void Deserialize(InputStream s)
		{
			int[] v = Ser.Ints(s);
			state_ = v[0]; new_ = v[1] != 0; isAppearTerm_ = v[2] != 0; read_ = v[3] != 0; acquired_ = v[4] != 0;
		}
	}
}
