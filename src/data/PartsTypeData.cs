/* A kind of part. Row: id, name, icon, offset, level limit. */
namespace data
{
	public class PartsTypeData : LevelData
	{
		/** part type -> skill script that boosts it */
		public static readonly SkillData.Script[] PARTS_SCRIPT = {
			SkillData.Script.DrvSpeed, SkillData.Script.DrvAccel, SkillData.Script.DrvCurve, SkillData.Script.SubBoost,
			SkillData.Script.Guard, SkillData.Script.StartDash, SkillData.Script.SlipStream, SkillData.Script.None };

		public int offset_;

		public PartsTypeData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			icon_ = t.Int();
			offset_ = t.Int();
			levelLimit_ = t.Int(30);
		}
	}
}
