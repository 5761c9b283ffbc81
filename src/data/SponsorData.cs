/*
 * A sponsor. Row: id, name, post, business, icon, tv icon, character, office level, base pay, fee up,
 * satisfaction max, hope, benefit type, benefit contents, benefit value, rewards ("item,num;..."),
 * bonus script, explain, find script, flag.
 */
using java.io;
using main;

namespace data
{
	public class SponsorData : BaseData
	{
		public const int DEFAULT = 0;
		public const int PAIDIN = 2;
		public const int BENEFIT_TYPE_0 = 0;
		public const int BENEFIT_TYPE_1 = 1;
		public const int BENEFIT_CONTENT_CHIRD = 0;
		public const int BENEFIT_CONTENT_AUDIENCE = 1;
		public static readonly int[] SPONSOR_DAY = { 2, 5 };
		public static readonly string[] BUSINESS_CATEGORY = { "食品", "自動車", "石油", "通信", "金融", "玩具" };

		private static AppData apdat_;

		public string name_;
		public string post_;
		public int business_;
		public int icon_;
		public int tvIcon_;
		public int character_;
		public int officeLevel_;
		public int basePay_;
		public int feeUp_;
		public int satisfactionMax_;
		public int hope_;
		public int benefitType_;
		public int benefitContents_;
		public int benefitValue_;
		public int[][] rewards_;
		public int[][] bonusScript_;
		public string explain_;
		public int[][] findScript_;

		public int state_;
		public bool new_;
		public bool cancelLock_;
		public int satisfaction_;
		public int attention_;
		public int rewardsGet_;

		public SponsorData(string row)
		{
			// apdat_ is static, so the first sponsor built fetches AppData and every later one
			// reuses it; GetPublicity and GetBenefitExplain read it.
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			post_ = t.Str();
			business_ = t.Int();
			icon_ = t.Int();
			tvIcon_ = t.Int();
			character_ = t.Int();
			officeLevel_ = t.Int();
			basePay_ = t.Int();
			feeUp_ = t.Int();
			satisfactionMax_ = t.Int(100);
			hope_ = t.Int(10);
			// A benefitType_ below 0 means no benefit, and GetBenefitExplain then returns an empty
			// string.
			benefitType_ = t.Int(-1);
			benefitContents_ = t.Int();
			benefitValue_ = t.Int();
			rewards_ = t.Ints2();
			bonusScript_ = t.Ints2();
			explain_ = t.Str();
			findScript_ = t.Ints2();
			flag_ = t.Long();
		}

		public override void NewGame()
		{
			// Sponsors with flag bit 1 start in state 1; the others start in DEFAULT, which
			// CheckEnable treats as unavailable.
			state_ = Check(1L) ? 1 : DEFAULT;
			new_ = cancelLock_ = false;
			satisfaction_ = attention_ = rewardsGet_ = 0;
		}

		public void ChangeState(int state)
		{
			// Only a move out of DEFAULT into state 1 raises new_.
			if (state_ == DEFAULT && state == 1)
			{
				new_ = true;
			}
			// A request for DEFAULT clears satisfaction, attention and rewards and stores state 1,
			// so this method never stores DEFAULT itself.
			if (state == DEFAULT)
			{
				state = 1;
				satisfaction_ = attention_ = rewardsGet_ = 0;
			}
			state_ = state;
		}

		public bool CheckEnable()
		{
			return state_ != DEFAULT || Check(1L);
		}

		public int GetBasePay()
		{
			// Each reward taken adds feeUp_: basePay_ 1000, feeUp_ 200 and rewardsGet_ 3 give
			// 1600.
			return basePay_ + feeUp_ * rewardsGet_;
		}

		public int GetBonusPay()
		{
			// The product comes before the divisions, and Max(1, …) avoids division by zero: base
			// 1600, satisfaction_ 50 and maximum 250 give 1600*50/250/2 = 160.
			return GetBasePay() * satisfaction_ / System.Math.Max(1, GetSatisfactionMax()) / 2;
		}

		public int GetTotalPay()
		{
			return GetBasePay() + GetBonusPay();
		}

		public int GetSatisfactionMax()
		{
			// Each reward adds half of satisfactionMax_: 100 with rewardsGet_ 3 gives 100 + 300/2
			// = 250.
			return satisfactionMax_ + satisfactionMax_ * rewardsGet_ / 2;
		}

		public int GetHope()
		{
			return hope_;
		}

		/** The advertising tower that carries this sponsor (one linked to the gate first), or null. */
		public game.map.Building GetPublicity()
		{
			game.map.Building publicity = null;
			foreach (game.map.Building b in apdat_.mapFactory_.modelBuildings_[game.map.Building.ADVERTISING_PILLAR])
			{
				// The first matching pillar is kept until a matching one with linkedGate_ set
				// replaces it; with several linked ones the last wins.
				if (b.sponsor_ == id_ && (publicity == null || b.linkedGate_))
				{
					publicity = b;
				}
			}
			return publicity;
		}

		public string GetBenefitExplain()
		{
			if (benefitType_ == 2 && benefitContents_ < apdat_.itemData_.Length)
			{
				// The tab splits the text into two arguments: the item name for <0> and
				// benefitValue_ for <1>.
				return kairo.unity.util.Language.LT("<0>を<1>個まで補充", apdat_.itemData_[benefitContents_].name_ + "\t" + benefitValue_);
			}
			if (benefitType_ < 0)
			{
				return string.Empty;
			}
			return kairo.unity.util.Language.LT("特典 +<0>%", "" + benefitValue_);
		}

		public override void Serialize(OutputStream os)
		{
			// Deserialize reads these six values back by position, so both methods must change
			// together.
			Ser.Ints(os, new int[] { state_, new_ ? 1 : 0, cancelLock_ ? 1 : 0, satisfaction_, attention_, rewardsGet_ });
		}

		public override void Deserialize(InputStream s)
		{
			int[] v = Ser.Ints(s);
			state_ = v[0]; new_ = v[1] != 0; cancelLock_ = v[2] != 0; satisfaction_ = v[3]; attention_ = v[4]; rewardsGet_ = v[5];
		}
	}
}
