/*
 * A lottery kind. Row: id, category (0 car, 1 parts, 2 item), coin (medals), num (prizes per draw),
 * ratios (weights of the car, parts and item prizes), free (1 free), ticket item (-1 none), explain, flag (2 = shown apart).
 */
namespace data
{
	public class LotData : BaseData
	{
		public int category_;
		public int coin_;
		public int num_;
		public int[] ratios_;
		public bool free_;
		public int ticket_;
		private bool freeRow_;
		public string explain_;

		public LotData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			category_ = t.Int();
			coin_ = t.Int();
			num_ = t.Int(1);
			ratios_ = t.Ints();
			free_ = freeRow_ = t.Bool();
			ticket_ = t.Int(-1);
			explain_ = t.Str();
			flag_ = t.Long();
			if (ratios_.Length == 0)
			{
				ratios_ = new int[] { 0 };
			}
		}

		public override void NewGame()
		{
			free_ = freeRow_;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteBoolean(os, free_);
		}

		public override void Deserialize(java.io.InputStream s)
		{
			free_ = kairo.unity.util.StreamUtil.ReadBoolean(s);
		}

		public ItemData GetFreeTicket()
		{
			return ticket_ < 0 ? null : main.AppData.GetInstance().itemData_[ticket_];
		}

		public int GetFreeTicketsNum()
		{
			ItemData t = GetFreeTicket();
			return t == null ? 0 : t.GetStock();
		}
	}
}
