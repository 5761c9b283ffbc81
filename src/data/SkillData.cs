/* A skill. Row: id, name, type, icon, script, values per level, level-up costs (points), explain, flag. */
namespace data
{
	public class SkillData : BaseData
	{
		public enum Script
		{
			None = 0, DrvSpeed, DrvAccel, DrvCurve, Experience, Training, Build, Design, Experimenter, TestDriver,
			ResearchPoint, SyntheticBonus, GTCar, SportsCar, RacingCar, RallyCar, Audience, CrapTraveling, Guard,
			SlipStream, StartDash, SubBoost, TakeOff, LowSpeedTorque, StreamlinedShape, Tackle, RocketStart,
			Wind, BarrierRace
		}

		public string name_;
		public int type_;
		public int icon_;
		public Script script_;
		public int[] values_;
		public int[] costs_;
		public string explain_;
		public bool debug_;
		public int sort_;

		public SkillData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			type_ = t.Int();
			icon_ = t.Int();
			script_ = (Script)t.Int();
			values_ = t.Ints();
			costs_ = t.Ints();
			explain_ = t.Str();
			flag_ = t.Long();
			debug_ = Check(1L << 20);
			sort_ = type_ * 1000 + id_;
		}

		public int GetValue(int level)
		{
			if (level <= 0 || values_.Length == 0)
			{
				return 0;
			}
			return values_[System.Math.Min(level, values_.Length) - 1];
		}

		/** Points needed to raise chara's skill to level, -1 past the last level. */
		public int GetLevelupData(Character chara, int level)
		{
			return level <= 0 || level > costs_.Length ? -1 : costs_[level - 1];
		}

		public static int AddValue(Script script, int value, int add)
		{
			return value + add;
		}
	}
}
