/* A drive train (FR, FF, MR, 4WD ...). Row: id, name, engine, drive, explain, price, flag; state_ 1 once available. */
namespace data
{
	public class DriveData : BaseData
	{
		public string name_;
		public string engine_;
		public string drive_;
		public string explain_;
		public int price_;
		public int state_;

		public DriveData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			engine_ = t.Str();
			drive_ = t.Str();
			explain_ = t.Str();
			price_ = t.Int();
			flag_ = t.Long();
		}

		public override void NewGame()
		{
			state_ = Check(1L) ? 1 : 0;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, state_);
		}

		public override void Deserialize(java.io.InputStream s)
		{
			state_ = kairo.unity.util.StreamUtil.ReadInt(s);
		}
	}
}
