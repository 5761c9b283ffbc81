/* A body style (GT, sports, racing, rally). Row: id, name, icon, masterly skill, short name, level limit. */
namespace data
{
	public class BodyStyleData : BaseData
	{
		public string name_;
		public int icon_;
		public string omit_;
		public int masterly_;
		public int levelLimit_;
		public int levelHigh_;

		public BodyStyleData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			icon_ = t.Int();
			masterly_ = t.Int();
			omit_ = t.Str(name_);
			levelLimit_ = t.Int(50);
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
