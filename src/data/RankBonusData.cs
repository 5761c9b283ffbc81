/*
 * What a technology level puts on sale. Row: id, technology levels (one per technology, -1 any),
 * sales ("kind,id;..." kind 0 item, 1 car, 2 parts), pass-term script, flag. sales_ rows hold
 * {packed element} once NewGame has packed them.
 */
using game;
using main;

namespace data
{
	public class RankBonusData : BaseData
	{
		public int[] technology_;
		public int[][] saleIds_;
		public int[][] sales_;
		public int[][] termScript_;
		public int state_;

		public RankBonusData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			technology_ = t.Ints();
			saleIds_ = t.Ints2();
			termScript_ = t.Ints2();
			flag_ = t.Long();
		}

		public override void NewGame()
		{
			AppData ap = AppData.GetInstance();
			state_ = 1;
			sales_ = new int[saleIds_.Length][];
			for (int i = 0; i < saleIds_.Length; i++)
			{
				int[] s = saleIds_[i];
				DataPack p = s[0] == 1 ? new DataPack(ap.carData_[s[1]]) : s[0] == 2 ? new DataPack(ap.partsData_[s[1]]) : new DataPack(ap.itemData_[s[1]]);
				sales_[i] = new int[] { ap.PackElements(p) };
			}
		}

		public bool CheckPass()
		{
			return termScript_.Length == 0 || AppData.GetInstance().CheckTermScript(termScript_);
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
