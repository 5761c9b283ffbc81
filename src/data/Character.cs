/*
 * A staff member, driver or other person. Row: id, name, omit (short name), organization, gender,
 * body parts, head, cap height, head height, cap cut, talk face, colour, first level, potential, status
 * (6 values), skills ("skill,level;..."), contract cost, audience hope, recruit environment, employ comment,
 * layoff comment, employ script, layoff script, fan script, offer-term script, flag.
 */
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using game;
using main;

namespace data
{
	/// <summary>
	/// A character's row data comes from the constructor. Its per-save state is reset by NewGame,
	/// and Serialize and Deserialize save and restore it.
	/// </summary>
	public class Character : BaseData
	{
		/// <summary>
		/// Leaving None for any other state through ChangeState also marks the character as new.
		/// </summary>
		public static class State
		{
			public const int None = 0;
			public const int Offer = 1;
			public const int InTeam = 2;
		}
		public const int NONE = State.None;
		public const int OFFER = State.Offer;
		/// <summary>
		/// Flag bits of flag_, tested through Check.
		/// </summary>
		public const long PLAYABLE = 16L;
		public const long DRIVER = CharacterData.Flag.Driver;
		public const long FREELANCE = 32L;
		public const int CONTRACT_DAYS = 30;
		public static readonly string[] GENDERNAMES = { "男性", "女性" };
		public static readonly string[] STATUSNAME = { "体力", "技術", "度胸", "集中", "持久", "知力" };
		public static readonly string[][] STATUSEXPLAIN = {
			new string[] { "エネルギーの最大値が増えます" }, new string[] { "コーナーが速くなります" },
			new string[] { "接近戦に強くなります" }, new string[] { "ミスが減ります" },
			new string[] { "長いレースで疲れにくくなります" }, new string[] { "研究や開発が速くなります" } };
		public static readonly int[] MAIN_STATUS = { 0, 1, 2, 3, 4, 5 };
		public static readonly string[] TENSIONNAMES = { "最悪", "不調", "普通", "好調", "絶好調" };
		/// <summary>
		/// Indexed by tension_ 0 to 4; the starting tension 2 maps to 0.
		/// </summary>
		public static readonly int[] TENSIONVALUES = { -20, -10, 0, 10, 20 };
		/** Per aura level: training gain %, training effect %, reward %, -, gauge, race boost %. */
		public static readonly int[][] AURAPARAM = {
			new int[] { 110, 110, 110, 0, 100, 105 }, new int[] { 120, 120, 120, 0, 120, 110 },
			new int[] { 130, 130, 130, 0, 140, 115 }, new int[] { 140, 140, 140, 0, 160, 120 },
			new int[] { 150, 150, 150, 0, 200, 130 } };

		/// <summary>
		/// Fetched by the first row constructor or NewGame, then shared by every character;
		/// GetGroup, RandomGift and the skill lookups read it.
		/// </summary>
		private static AppData apdat_;

		public string name_;
		public string omit_;
		public string organization_;
		public int gender_;
		public int[] body_;
		public int head_;
		public int capHeight_;
		public int headHeight_;
		public bool capCut_;
		public int talk_;
		public int color_;
		public int firstLevel_;
		public int potential_;
		public int[] baseStatus_;
		public int[][] skills_;
		public int contractCost_;
		public int audienceHope_;
		public int recruitEnv_;
		public string employComment_;
		public string layoffComment_;
		public int[][] employScript_;
		public int[][] layoffScript_;
		public int[][] fanScript_;
		public int[][] offerScript_;

		// 状態
		public int type_;
		public int state_;
		public bool new_;
		public TeamData team_;
		public bool isOffer_;
		public long offerTime_;
		public int level_;
		public int exp_;
		public int[] status_;
		public int[] trainingStatus_;
		public int[] skillLevels_;
		public int energy_;
		public long energyHealTime_;
		public int tension_;
		public int contract_;
		public int fans_;
		public int fanGauge_;
		public bool fansComplete_;
		public int totalGift_;
		public int prizeTotal_;
		public int entryCount_;
		public int entryWin_;
		public int[] circuitLearning_;
		/// <summary>
		/// -1 means no aura at that slot; the same holds for the three fields below and for
		/// reservePutSKillId_.
		/// </summary>
		public int auraLevel_ = -1;
		public int delayAuraLevel_ = -1;
		public int useAuraType_ = -1;
		public int useAuraLevel_ = -1;
		public long[] lastPutSkillTime_;
		public int reservePutSKillId_ = -1;
		public int reservePutSkillDelay_;
		public bool decideLevel_;

		public Character()
		{
			// Gives every field an empty string or empty array so methods and Serialize never meet
			// null. status_ has six entries, one per STATUSNAME.
			name_ = omit_ = organization_ = employComment_ = layoffComment_ = string.Empty;
			body_ = baseStatus_ = new int[0];
			skills_ = employScript_ = layoffScript_ = fanScript_ = offerScript_ = new int[0][];
			talk_ = -1;
			status_ = new int[6];
			trainingStatus_ = new int[6];
			skillLevels_ = new int[0];
			circuitLearning_ = new int[0];
			lastPutSkillTime_ = new long[0];
		}

		public Character(string row) : this()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			omit_ = t.Str(name_);
			organization_ = t.Str();
			gender_ = t.Int();
			body_ = t.Ints();
			head_ = t.Int();
			capHeight_ = t.Int();
			headHeight_ = t.Int();
			capCut_ = t.Bool();
			talk_ = t.Int(-1);
			color_ = t.Int();
			firstLevel_ = t.Int(1);
			potential_ = t.Int();
			baseStatus_ = t.Ints();
			skills_ = t.Ints2();
			contractCost_ = t.Int();
			audienceHope_ = t.Int();
			recruitEnv_ = t.Int();
			employComment_ = t.Str();
			layoffComment_ = t.Str();
			employScript_ = t.Ints2();
			layoffScript_ = t.Ints2();
			fanScript_ = t.Ints2();
			offerScript_ = t.Ints2();
			flag_ = t.Long();
			// Statuses start from the row's base values, and the level starts at firstLevel_.
			Ser.Over(status_, baseStatus_);
			level_ = firstLevel_;
		}

		public override void NewGame()
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			type_ = 0;
			// Flag bit 1 makes the character start as an offer.
			state_ = Check(1L) ? State.Offer : State.None;
			new_ = false;
			team_ = null;
			// ライバルチームのドライバーはそのチームの人
			foreach (TeamData t in apdat_.teamData_ ?? new TeamData[0])
			{
				if (t != null && t.id_ != 0 && t.driver_ == id_ && team_ == null)
				{
					team_ = t;
				}
			}
			isOffer_ = false;
			offerTime_ = 0;
			level_ = firstLevel_;
			exp_ = 0;
			status_ = new int[6];
			Ser.Over(status_, baseStatus_);
			trainingStatus_ = new int[6];
			// One slot per skill in the table, all -1 for "not owned" until the row's skills fill
			// theirs.
			skillLevels_ = new int[apdat_.skillData_ == null ? 0 : apdat_.skillData_.Length];
			// 持っていないスキルは -1
			Util.ArrayInit(skillLevels_, -1);
			// Each row skill is a pair of skill id and level. Example: "3,2" sets skillLevels_[3]
			// to 2. Pairs with no level or with an id past the table are skipped.
			foreach (int[] s in skills_)
			{
				if (s.Length > 1 && s[0] < skillLevels_.Length)
				{
					skillLevels_[s[0]] = s[1];
				}
			}
			// Set after status_ and level_ are reset, because GetEnergyMax reads both.
			energy_ = GetEnergyMax();
			tension_ = 2;
			contract_ = CONTRACT_DAYS;
			fans_ = fanGauge_ = totalGift_ = prizeTotal_ = entryCount_ = entryWin_ = 0;
			fansComplete_ = decideLevel_ = false;
			circuitLearning_ = new int[apdat_.circuitData_ == null ? 0 : apdat_.circuitData_.Length];
			auraLevel_ = delayAuraLevel_ = useAuraType_ = useAuraLevel_ = reservePutSKillId_ = -1;
			// One zero time per skill, so every skill may trigger at once.
			lastPutSkillTime_ = new long[skillLevels_.Length];
		}

		public void ChangeState(int state)
		{
			// new_ is raised only when leaving None, never when moving between Offer and InTeam.
			if (state_ == State.None && state != State.None)
			{
				new_ = true;
			}
			state_ = state;
		}

		public void Find()
		{
			if (state_ == State.None)
			{
				ChangeState(State.Offer);
			}
		}

		public int GetTeamId()
		{
			return team_ == null ? -1 : team_.id_;
		}

		public int GetGroup()
		{
			// Returns the index of the first group that has this character as driver or as a
			// mechanic (stored as JInteger ids), or -1 if there is none.
			for (int i = 0; i < apdat_.groups_.Length; i++)
			{
				Group g = apdat_.groups_[i];
				if (g == null)
				{
					continue;
				}
				if (g.driver_ == id_)
				{
					return i;
				}
				for (int j = 0; j < g.mechanic_.Size(); j++)
				{
					if (((java.lang.JInteger)g.mechanic_.ElementAt(j)).IntValue() == id_)
					{
						return i;
					}
				}
			}
			return -1;
		}

		public int GetColor()
		{
			return color_;
		}

		public int GetStatus(int index)
		{
			return status_[index];
		}

		/** Overall driving strength: the mean of the first four statuses plus the level. */
		public int GetDrivePower()
		{
			// Example: statuses 40, 50, 30 and 20 at level 5 give 140/4 + 5 = 40.
			return (GetStatus(0) + GetStatus(1) + GetStatus(2) + GetStatus(3)) / 4 + level_;
		}

		public int GetEnergyMax()
		{
			// Example: status 0 of 60 at level 10 gives 100 + 30 + 20 = 150.
			return 100 + (status_ == null ? 0 : status_[0] / 2) + level_ * 2;
		}

		/** Milliseconds to heal one point of energy. */
		public long GetEnergyHealTime()
		{
			return 60000L;
		}

		/** Heals the energy gained since energyHealTime_ and moves the mark on. */
		public void UpdateEnergy()
		{
			long now = AppData.GetTimeMillis();
			// The first call, or a call with full energy, only moves the mark to now, so time
			// spent at full energy is not banked.
			if (energyHealTime_ == 0 || energy_ >= GetEnergyMax())
			{
				energyHealTime_ = now;
			}
			else
			{
				// Only whole minutes count, and the mark moves by those minutes alone, so the
				// remainder carries over. Example: 150 seconds since the mark gives +2 energy,
				// moves the mark by 120 seconds and keeps 30 seconds pending.
				long n = (now - energyHealTime_) / GetEnergyHealTime();
				energy_ += (int)System.Math.Min(n, GetEnergyMax());
				energyHealTime_ += n * GetEnergyHealTime();
			}
			energy_ = AppData.Clamp(energy_, 0, GetEnergyMax());
		}

		public string GetOrganization()
		{
			return organization_.Length > 0 ? organization_ : name_;
		}

		public void TensionUp(int n)
		{
			tension_ = AppData.Clamp(tension_ + n, 0, 4);
		}

		public int GetNextExp()
		{
			// Example: level 3 needs 100 + 9 × 20 = 280.
			return 100 + level_ * level_ * 20;
		}

		public int GetExpInt(int exp)
		{
			// Example: 200 exp with potential_ 80 and status 5 of 50 gives 200 × 85 / 100 = 170.
			return exp * (potential_ + GetStatus(5) / 10) / 100;
		}

		public void LevelUp()
		{
			// The level stops at 99, but the statuses and energy below still change on every call.
			level_ = AppData.ClampMax(level_ + 1, 99);
			for (int i = 0; i < status_.Length; i++)
			{
				status_[i] += 1 + Util.Random(2 + potential_ / 10);
			}
			// A level-up refills energy to the new, higher maximum.
			energy_ = GetEnergyMax();
		}

		public int GetContractCost()
		{
			// Grows by a tenth of the base cost per level gained. Example: cost 1000, first level
			// 1, now level 5 gives 1000 + 400 = 1400.
			return contractCost_ + contractCost_ * (level_ - firstLevel_) / 10;
		}

		public int GetReContractCost()
		{
			return AppData.ClampMin(GetContractCost() / 2, 0);
		}

		public int GetFanGaugeMax()
		{
			return 100 + fans_ / 10;
		}

		public int GetFansMax()
		{
			return 10000 + level_ * 500;
		}

		public void FanUp()
		{
			fans_ = AppData.ClampMax(fans_ + 1 + Util.Random(1 + level_ / 5), int.MaxValue);
		}

		public float GetHope()
		{
			// Example: 250 fans add 2.5 to the row's audience hope.
			return audienceHope_ + fans_ / 100f;
		}

		public DataPack RandomGift()
		{
			// Draws uniformly among items flagged as gifts and returns null if no item has that
			// flag.
			List<ItemData> list = new List<ItemData>();
			foreach (ItemData item in apdat_.itemData_)
			{
				if (item != null && item.Check(ItemData.FLG_GIFT))
				{
					list.Add(item);
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			return new DataPack(list[Util.Random(list.Count)]).SetNum(1).SetOption(1);
		}

		public void AddRaceRecord(int entry, int circuit, int rank)
		{
			// Only a rank of 0 affects anything: angle 60 always raises the tension by one.
			if (rank == 0)
			{
				AddTensionR(60);
			}
		}

		/** angle 0..359 as a random draw: low angles lift the tension, high ones drop it. */
		public void AddTensionR(int angle)
		{
			// Angles 0 to 119 raise the tension, 120 to 299 leave it alone, and 300 and up lower
			// it, always within 0 to 4.
			if (angle < 120)
			{
				tension_ = AppData.ClampMax(tension_ + 1, 4);
			}
			else if (angle >= 300)
			{
				tension_ = AppData.ClampMin(tension_ - 1, 0);
			}
		}

		public void AddTensionRevise(int grade)
		{
			// Grade 2 or more raises the tension, grade 1 keeps it, and 0 or below lowers it.
			tension_ = AppData.Clamp(tension_ + (grade >= 2 ? 1 : grade <= 0 ? -1 : 0), 0, 4);
		}

		public int[] GetSkillSlots()
		{
			List<int> list = new List<int>();
			for (int i = 0; i < skillLevels_.Length; i++)
			{
				// Level 0 counts as not owned, just like -1.
				if (skillLevels_[i] > 0)
				{
					list.Add(i);
				}
			}
			return list.ToArray();
		}

		public int GetSkillValue(SkillData skill, bool withOwner = false)
		{
			// Unowned skills and skills past the table give 0.
			if (skill == null || skill.id_ >= skillLevels_.Length || skillLevels_[skill.id_] <= 0)
			{
				return 0;
			}
			return skill.GetValue(skillLevels_[skill.id_]);
		}

		/** The driver's mastery of the car's body style. */
		public int GetSkillValue(CarData car, bool withOwner = false)
		{
			// The body style's masterly_ is a skill id; an id outside the table gives 0.
			int s = car.GetBodyStyle().masterly_;
			return s < 0 || s >= apdat_.skillData_.Length ? 0 : GetSkillValue(apdat_.skillData_[s], withOwner);
		}

		public int GetSkillValue(SkillData.Script script, bool withOwner = false)
		{
			// Starts at 100 and folds in each owned skill with this script through
			// SkillData.AddValue. The 100 is taken off at the end, so with no such skills the
			// result is 0. withOwner adds AppData's own value for the script.
			int val = 100;
			foreach (SkillData s in apdat_.skillData_)
			{
				if (s != null && s.script_ == script && s.id_ < skillLevels_.Length && skillLevels_[s.id_] > 0)
				{
					val = SkillData.AddValue(script, val, s.GetValue(skillLevels_[s.id_]));
				}
			}
			if (withOwner)
			{
				val += apdat_.GetSkillValue(script);
			}
			return val - 100;
		}

		/** Whether skill may trigger again: at least 30 seconds since it last did. */
		public bool CheckPutInterval(SkillData skill)
		{
			// Skills beyond the recorded table may always trigger.
			if (lastPutSkillTime_ == null || skill.id_ >= lastPutSkillTime_.Length)
			{
				return true;
			}
			return AppData.GetTimeMillis() - lastPutSkillTime_[skill.id_] >= 30000L;
		}

		/** Raises the aura one level (at random when random is set), delayed or at once. */
		public void PutAura(bool random, int level)
		{
			// With random set, the raise goes ahead only when Util.Random(100) is below 30.
			if (random && Util.Random(100) >= 30)
			{
				return;
			}
			// A level of 0 or more is set directly. Otherwise the aura rises by one, capped at 4,
			// so -1 becomes 0.
			auraLevel_ = level >= 0 ? level : AppData.ClampMax(auraLevel_ + 1, 4);
		}

		public void PutAura(int level, bool delay, int ratio)
		{
			if (Util.Random(100) >= ratio)
			{
				return;
			}
			// Same choice of level as above; delay parks it in delayAuraLevel_ instead of applying
			// it.
			int next = level >= 0 ? level : AppData.ClampMax(auraLevel_ + 1, 4);
			if (delay)
			{
				delayAuraLevel_ = next;
			}
			else
			{
				auraLevel_ = next;
			}
		}

		public void UseAura(int type)
		{
			// Spending the aura remembers its level and type and clears the current aura.
			useAuraType_ = type;
			useAuraLevel_ = auraLevel_;
			auraLevel_ = -1;
		}

		public bool CheckOfferPass()
		{
			// A character already in the team never passes; an empty offer script passes without a
			// check.
			return state_ != State.InTeam && (offerScript_.Length == 0 || apdat_.CheckTermScript(offerScript_));
		}

		public bool CheckOffer()
		{
			return isOffer_ && team_ == null;
		}

		public bool CheckOfferList()
		{
			return isOffer_ && team_ == null && state_ != State.None;
		}

		public void AddOfferList()
		{
			isOffer_ = true;
			new_ = true;
			offerTime_ = AppData.GetTimeMillis();
		}

		public void SerializeUpload(OutputStream os)
		{
			// Writes id, level, statuses, skill levels and tension, in that order.
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteInt(os, level_);
			Ser.Ints(os, status_);
			Ser.Ints(os, skillLevels_);
			StreamUtil.WriteInt(os, tension_);
		}

		public override void Serialize(OutputStream os)
		{
			// Twenty-two ints. The team is stored as its id, or -1 for none, and Deserialize must
			// read the fields in this order.
			int[] v = { type_, state_, new_ ? 1 : 0, GetTeamId(), isOffer_ ? 1 : 0, level_, exp_, energy_, tension_, contract_,
				fans_, fanGauge_, fansComplete_ ? 1 : 0, totalGift_, prizeTotal_, entryCount_, entryWin_, auraLevel_,
				delayAuraLevel_, useAuraType_, useAuraLevel_, decideLevel_ ? 1 : 0 };
			Ser.Ints(os, v);
			StreamUtil.WriteLong(os, offerTime_);
			StreamUtil.WriteLong(os, energyHealTime_);
			Ser.Ints(os, status_);
			Ser.Ints(os, trainingStatus_);
			Ser.Ints(os, skillLevels_);
			Ser.Ints(os, circuitLearning_);
		}

		public override void Deserialize(InputStream s)
		{
			int[] v = Ser.Ints(s);
			int i = 0;
			type_ = v[i++]; state_ = v[i++]; new_ = v[i++] != 0;
			int team = v[i++];
			// The stored team value is used as an index into teamData_; a negative or out-of-range
			// value gives no team.
			team_ = team < 0 || apdat_.teamData_ == null || team >= apdat_.teamData_.Length ? null : apdat_.teamData_[team];
			isOffer_ = v[i++] != 0; level_ = v[i++]; exp_ = v[i++]; energy_ = v[i++]; tension_ = v[i++]; contract_ = v[i++];
			fans_ = v[i++]; fanGauge_ = v[i++]; fansComplete_ = v[i++] != 0; totalGift_ = v[i++]; prizeTotal_ = v[i++];
			entryCount_ = v[i++]; entryWin_ = v[i++]; auraLevel_ = v[i++]; delayAuraLevel_ = v[i++]; useAuraType_ = v[i++];
			useAuraLevel_ = v[i++]; decideLevel_ = v[i++] != 0;
			offerTime_ = StreamUtil.ReadLong(s);
			energyHealTime_ = StreamUtil.ReadLong(s);
			// These write into the arrays already in place, which NewGame sizes from the skill and
			// circuit tables.
			Ser.Over(status_, Ser.Ints(s));
			Ser.Over(trainingStatus_, Ser.Ints(s));
			Ser.Over(skillLevels_, Ser.Ints(s));
			Ser.Over(circuitLearning_, Ser.Ints(s));
		}
	}
}
