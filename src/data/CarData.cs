/*
 * A car model. Row: id, name, body style, rank, rare, value class (0..10), sprite set, tire, lamp, waist,
 * altitude, boost type, feature, sort, balloon height, nose, kit scale (%),
 * lottery ratio, evolution items, specks (28 values, see SPECKNAMES), tune max, explain, find script,
 * appear-term script, flag, boost offsets (x,y per direction; those past the list take a mirrored one).
 */
using java.io;
using game;
using main;

namespace data
{
	public class CarData : FindData
	{
		public static readonly string[] SPECKNAMES = {
			"耐久", "最高速", "加速", "旋回", "重量感", "燃費", "ブレーキ", "燃料", "ニトロ", "ブースト",
			"ダート", "ウェット", "スノー", "サージ", "安定", "ガード", "スリップ", "スタート", "ダウンフォース", "タンク",
			"冷却", "空力", "ターマック", "ダート", "スノー", "サンド", "重量", "予備" };
		/// <summary>
		/// The same array object as SPECKNAMES, not a copy.
		/// </summary>
		public static readonly string[] SPECKNAMES2 = SPECKNAMES;
		/** per speck: min, max, -, -, flags (4 = shown as %, 256 = lower is better, 1024 = parts replace) */
		public static readonly int[][] SPECKPARAMS = MakeParams();
		/// <summary>
		/// These are index lists into specks_ and SPECKNAMES.
		/// </summary>
		public static readonly int[] MAINSPECKS = { 1, 2, 3, 0 };
		public static readonly int[] DESIGNSPECKS = { 1, 2, 3, 0, 7 };
		public static readonly int[] EVOL_SPECKS = { 0, 1, 2, 3 };
		public static readonly int[] ROADSPECKS = { 10, 11, 12 };
		/// <summary>
		/// Position i here matches tuneCount_[i]: tuneCount_[0] counts the tunes of speck 1, and
		/// tuneCount_[3] counts those of speck 0.
		/// </summary>
		public static readonly int[] TUNESTATUS = { 1, 2, 3, 0 };

		/// <summary>
		/// Fetched by the first constructor call and then shared by every car. NewGame, GetSeb,
		/// GetBodyStyle and the other lookups read it.
		/// </summary>
		private static AppData apdat_;

		public int bodyStyle_;
		public int rank_;
		public int rare_;
		public int value_;
		public int sebId_;
		public int tire_;
		public int lamp_;
		public int waisted_;
		public int altitude_;
		public int boostType_;
		public int feature_;
		public int sort_;
		public int fukiHeight_;
		public int nose_;
		public int kitScale_;
		public int lotRatio_;
		public int[] evolItemIds_;
		public int[] specks_;
		public int tuneMax_;
		public string explain_;
		/// <summary>
		/// Eight x,y pairs, one per direction, repeating the same four directions twice.
		/// </summary>
		public int[][] slipstreamOffset_ = { new int[] { 0, 8 }, new int[] { -8, 0 }, new int[] { 0, -8 }, new int[] { 8, 0 },
			new int[] { 0, 8 }, new int[] { -8, 0 }, new int[] { 0, -8 }, new int[] { 8, 0 } };
		public int[][] boostOffset_ = new int[0][];
		public bool isLottery_;

		// 状態
		public bool read_;
		public bool acquired_;
		public bool shopNew_;
		public bool shopSale_;
		public bool tuneNew_;
		public bool tunePossible_;
		public int tuneBonus_;
		public int devcnt_;
		public long acquireDate_;
		public ItemData[] evolItems_;
		public int[] tuneCount_;
		public int[] highRecord_;
		public CarRecord fameRecord_;

		private static int[][] MakeParams()
		{
			// Gives 28 entries of min 0 and max 999. Specks 10 to 12 and 14 to 27 get the percent
			// flag 4. Entry 7's flag word is then set to 1024 alone.
			int[][] p = new int[28][];
			for (int i = 0; i < p.Length; i++)
			{
				p[i] = new int[] { 0, 999, 0, 0, (i >= 10 && i <= 12) || i >= 14 ? 4 : 0 };
			}
			p[7][4] = 1024;
			return p;
		}

		public CarData(string row)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			bodyStyle_ = t.Int();
			rank_ = t.Int();
			rare_ = t.Int();
			value_ = t.Int();
			sebId_ = t.Int();
			tire_ = t.Int(-1);
			lamp_ = t.Int(-1);
			waisted_ = t.Int();
			altitude_ = t.Int();
			boostType_ = t.Int();
			feature_ = t.Int(-1);
			sort_ = t.Int();
			fukiHeight_ = t.Int();
			nose_ = t.Int();
			kitScale_ = t.Int(100);
			lotRatio_ = t.Int(100);
			evolItemIds_ = t.Ints();
			// specks_ is allocated here and only written into, so it always has 28 entries, one
			// per SPECKNAMES name, however many values the row holds.
			specks_ = new int[28];
			Ser.Over(specks_, t.Ints());
			tuneMax_ = t.Int(5);
			explain_ = t.Str();
			findScript_ = t.Ints2();
			termScript_ = t.Ints2();
			flag_ = t.Long();
			boostOffset_ = t.Ints2();
			// Flag bit 32 marks a lottery car.
			isLottery_ = Check(32L);
			// Empty state arrays let GetSpeck, GetTuneRatio and Serialize work before NewGame has
			// run.
			tuneCount_ = new int[TUNESTATUS.Length];
			highRecord_ = new int[0];
			evolItems_ = new ItemData[0];
		}

		public override void NewGame()
		{
			// Flag bit 1 makes the car start in state 1; flag bit 128 starts it on sale.
			state_ = Check(1L) ? 1 : 0;
			new_ = read_ = acquired_ = shopNew_ = tuneNew_ = tunePossible_ = false;
			shopSale_ = Check(128L);
			isAppearTerm_ = termScript_.Length > 0;
			tuneBonus_ = 0;
			tuneCount_ = new int[TUNESTATUS.Length];
			// One record slot per circuit, or none if circuit data is not loaded yet.
			highRecord_ = new int[apdat_.circuitData_ == null ? 0 : apdat_.circuitData_.Length];
			fameRecord_ = null;
			devcnt_ = 0;
			acquireDate_ = 0;
			// Resolves each evolution item id through itemData_; an id outside that array throws.
			evolItems_ = System.Array.ConvertAll(evolItemIds_, i => apdat_.itemData_[i]);
		}

		public void UpdateAcquireDate(int grade)
		{
			acquired_ = true;
			acquireDate_ = AppData.GetTimeMillis();
		}

		public kairo.unity.ui.Seb GetSeb()
		{
			return apdat_.resVehicle_.seb[sebId_];
		}

		public bool CheckSpecialLotteryTerm()
		{
			// Needs flag bit 1024 and a state other than 0.
			return Check(1024L) && state_ != 0;
		}

		protected override void OnFind(bool popup)
		{
			// Once the car is on sale it stays on sale, and shopNew_ follows it.
			shopSale_ = shopSale_ || Check(128L);
			shopNew_ = shopSale_;
		}

		public string GetName(int grade)
		{
			// Grade 2 gives "name+2"; grade 0 or below gives the bare name.
			return grade <= 0 ? name_ : name_ + "+" + grade;
		}

		public string GetExplain()
		{
			return explain_;
		}

		public BodyStyleData GetBodyStyle()
		{
			return apdat_.bodyStyleData_[bodyStyle_];
		}

		public int GetRank()
		{
			return rank_;
		}

		public int GetValue(int grade)
		{
			// Example: value_ 9 with grade 3 gives 12, clamped to 10.
			return AppData.Clamp(value_ + grade, 0, 10);
		}

		public int GetSpeck(int speck, Car car, bool tune, bool level)
		{
			// Each tune adds 5% of the base value, using integer division. Example: base 200 with
			// tuneCount_[0] = 3 for speck 1 gives 200 + 600/20 = 230. Specks not in TUNESTATUS are
			// returned untouched.
			int v = specks_[speck];
			if (tune && tuneCount_ != null)
			{
				for (int i = 0; i < TUNESTATUS.Length; i++)
				{
					if (TUNESTATUS[i] == speck)
					{
						v += v * tuneCount_[i] / 20; // チューン1回につき5%
					}
				}
			}
			return v;
		}

		public static string GetSpeckUnit(int speck)
		{
			// The percent flag wins over the other units; speck 1 gives km/h, speck 7 gives L, and
			// the rest get no unit.
			return BitUtilCheck(speck, 4) ? "%" : speck == 1 ? "km/h" : speck == 7 ? "L" : string.Empty;
		}

		public static string GetSpeckText(int speck, long value, bool unit, bool sign)
		{
			// Adds "+" only to positive values of percent-flagged specks.
			return (sign && value > 0 && BitUtilCheck(speck, 4) ? "+" : "") + value + (unit ? GetSpeckUnit(speck) : string.Empty);
		}

		private static bool BitUtilCheck(int speck, int bit)
		{
			// A speck outside the table reads as having no flags.
			return speck >= 0 && speck < SPECKPARAMS.Length && (SPECKPARAMS[speck][4] & bit) != 0;
		}

		public int GetTuneMax()
		{
			return tuneMax_;
		}

		public int GetTuneRatio()
		{
			int sum = 0;
			foreach (int c in tuneCount_)
			{
				sum += c;
			}
			// Gives the share of all possible tunes done, in percent. With tuneMax_ 5 and counts
			// 2, 3, 0, 5, the sum is 10 out of 20, so the result is 50. Max(1, …) keeps a zero
			// tuneMax_ from dividing by zero.
			return sum * 100 / System.Math.Max(1, tuneMax_ * tuneCount_.Length);
		}

		public int GetTuneProgressMax(int tune)
		{
			// Example: rank 2 with one tune done gives 1000 × 3 × 2 = 6000.
			return 1000 * (rank_ + 1) * (tuneCount_[tune] + 1);
		}

		public int GetTuneResearch(int tune)
		{
			return 100 * (rank_ + 1) * (tuneCount_[tune] + 1);
		}

		public int GetResearchFromAnalyze(int analyze)
		{
			// Example: rank 1 with analyze 10000 gives 2 × 50 × 10000 / 10000 = 100.
			return (rank_ + 1) * 50 * analyze / 10000;
		}

		public int GetComposeExp(int grade)
		{
			return 50 * (rare_ + 1) * (grade + 1);
		}

		public int GetNextExp(int level)
		{
			return 100 * level * (rare_ + 1);
		}

		// 車種の特性 (feature_ のスキル) の値
		public int GetSkillValue(SkillData.Script script)
		{
			// A feature_ outside the skill table, or a skill with a different script, yields 0.
			SkillData skill = feature_ < 0 || feature_ >= apdat_.skillData_.Length ? null : apdat_.skillData_[feature_];
			if (skill == null || skill.script_ != script)
			{
				return 0;
			}
			return skill.GetValue(1);
		}

		/** The body sheet of the car (colour, grade and damage variants share the placeholder sheet). */
		public kairo.unity.ui.Image GetImage(int color, int grade, bool damaged)
		{
			// Picks the sheet by sebId_ alone, so colour, grade and damage give the same image.
			return apdat_.resVehicle_ == null ? null : apdat_.resVehicle_.img[sebId_];
		}

		public override void Serialize(OutputStream os)
		{
			// Eleven ints in a fixed order, followed by the tune counts, the high records and the
			// fame record; Deserialize reads them back in exactly this order.
			Ser.Ints(os, new int[] { state_, new_ ? 1 : 0, read_ ? 1 : 0, acquired_ ? 1 : 0, shopNew_ ? 1 : 0, shopSale_ ? 1 : 0,
				tuneNew_ ? 1 : 0, tunePossible_ ? 1 : 0, isAppearTerm_ ? 1 : 0, tuneBonus_, devcnt_ });
			Ser.Ints(os, tuneCount_);
			Ser.Ints(os, highRecord_);
			CarRecord.Write(os, fameRecord_);
		}

		public override void Deserialize(InputStream s)
		{
			int[] v = Ser.Ints(s);
			int i = 0;
			state_ = v[i++]; new_ = v[i++] != 0; read_ = v[i++] != 0; acquired_ = v[i++] != 0; shopNew_ = v[i++] != 0;
			shopSale_ = v[i++] != 0; tuneNew_ = v[i++] != 0; tunePossible_ = v[i++] != 0; isAppearTerm_ = v[i++] != 0; tuneBonus_ = v[i++]; devcnt_ = v[i++];
			// Writes into the arrays already in place, so their lengths come from the constructor
			// or NewGame, not from the save.
			Ser.Over(tuneCount_, Ser.Ints(s));
			Ser.Over(highRecord_, Ser.Ints(s));
			fameRecord_ = CarRecord.Read(s);
		}
	}
}
