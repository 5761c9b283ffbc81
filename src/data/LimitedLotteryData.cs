/*
 * A limited-time lottery. Row: id, name, ratio, start day, last day (YYYYMMDD or MMDD, -1 none), contents
 * ("car,weight;..."), banners ("type,contents,chara,scale,x,y;..."), balloon text, text, flag.
 */
namespace data
{
	public class LimitedLotteryData : BaseData
	{
		public class Banner
		{
			public int type_;
			public int contents_;
			public int chara_ = -1;
			public int scale_ = 100;
			public int x_;
			public int y_;
		}

		public string name_;
		public int ratio_;
		public int startDay_;
		public int lastDay_;
		public int[][] contents_;
		public Banner[] banner_;
		public string fukidashi_;
		public string text_;

		public bool shown_;
		public bool new_;
		public long startDate_ = -1;
		public long lastDate_ = -1;

		public LimitedLotteryData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			ratio_ = t.Int(100);
			startDay_ = t.Int(-1);
			lastDay_ = t.Int(-1);
			contents_ = t.Ints2();
			int[][] b = t.Ints2();
			fukidashi_ = t.Str();
			text_ = t.Str();
			flag_ = t.Long();
			banner_ = new Banner[b.Length];
			for (int i = 0; i < b.Length; i++)
			{
				int[] v = new int[6];
				Ser.Over(v, b[i]);
				banner_[i] = new Banner { type_ = v[0], contents_ = v[1], chara_ = b[i].Length > 2 ? v[2] : -1,
					scale_ = b[i].Length > 3 ? v[3] : 100, x_ = v[4], y_ = v[5] };
			}
		}

		public override void NewGame()
		{
			shown_ = new_ = false;
			startDate_ = lastDate_ = -1;
		}

		/** Drawable when at least one prize of it is still to be had. */
		public bool IsEnable()
		{
			main.AppData ap = main.AppData.GetInstance();
			foreach (int[] c in contents_)
			{
				if (c.Length > 0 && c[0] < ap.carData_.Length && ap.carData_[c[0]] != null)
				{
					return true;
				}
			}
			return false;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteBoolean(os, shown_);
			kairo.unity.util.StreamUtil.WriteBoolean(os, new_);
			kairo.unity.util.StreamUtil.WriteLong(os, startDate_);
			kairo.unity.util.StreamUtil.WriteLong(os, lastDate_);
		}

		public override void Deserialize(java.io.InputStream s)
		{
			shown_ = kairo.unity.util.StreamUtil.ReadBoolean(s);
			new_ = kairo.unity.util.StreamUtil.ReadBoolean(s);
			startDate_ = kairo.unity.util.StreamUtil.ReadLong(s);
			lastDate_ = kairo.unity.util.StreamUtil.ReadLong(s);
		}
	}
}
