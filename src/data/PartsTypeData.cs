/* A kind of part. Row: id, name, icon, offset, level limit. */
namespace data
{
	public class PartsTypeData : BaseData
	{
		/** part type -> skill script that boosts it */
		public static readonly SkillData.Script[] PARTS_SCRIPT = {
			SkillData.Script.DrvSpeed, SkillData.Script.DrvAccel, SkillData.Script.DrvCurve, SkillData.Script.SubBoost,
			SkillData.Script.Guard, SkillData.Script.StartDash, SkillData.Script.SlipStream, SkillData.Script.None };

		public string name_;
		public int icon_;
		public int offset_;
		public int levelLimit_;
		public int levelHigh_;

		public PartsTypeData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			icon_ = t.Int();
			offset_ = t.Int();
			levelLimit_ = t.Int(30);
		}

		public override void NewGame()
		{
			levelHigh_ = 0;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, levelHigh_);
		}

		public override void Deserialize(java.io.InputStream s)
		{
			levelHigh_ = kairo.unity.util.StreamUtil.ReadInt(s);
		}
	}
}
