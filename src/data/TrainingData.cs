/*
 * A training menu. Row: id, name, icon, cost, stamina, effects ("gain,effect;..." one per trained status,
 * see TRAINING_TO_STATUS), animation, sprite (-1: driver with car), offset "x,y", find script, flag.
 */
using main;

namespace data
{
	public class TrainingData : BaseData
	{
		/** effect row -> character status */
		public static readonly int[] TRAINING_TO_STATUS = { 0, 1, 2, 3, 4, 5 };

		private static AppData apdat_;

		public string name_;
		public int icon_;
		public int cost_;
		public int stamina_;
		public int[][] effect_;
		public int animation_;
		public int seb_;
		public int[] offset_;
		public int[][] findScript_;

		public int state_;
		public bool new_;

		public TrainingData(string row)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			icon_ = t.Int();
			cost_ = t.Int();
			stamina_ = t.Int();
			effect_ = t.Ints2();
			animation_ = t.Int();
			seb_ = t.Int(-1);
			offset_ = t.Ints();
			findScript_ = t.Ints2();
			flag_ = t.Long();
			// x, y, yの持ち上げ: 訓練画面は3つ読む
			if (offset_.Length < 3)
			{
				System.Array.Resize(ref offset_, 3);
			}
		}

		public override void NewGame()
		{
			state_ = Check(1L) ? 1 : 0;
			new_ = false;
		}

		public override bool CheckNotFind()
		{
			return state_ == 0;
		}

		public override bool CheckTerm()
		{
			if (findScript_.Length > 0 && apdat_.CheckTermScript(findScript_))
			{
				state_ = 1;
				new_ = true;
				return true;
			}
			return false;
		}

		/** Cost for chara: grows with the character's level. */
		public int GetCost(Character chara)
		{
			return chara == null ? cost_ : cost_ + cost_ * chara.level_ / 20;
		}

		public int GetSeb()
		{
			return seb_;
		}

		public int[] GetOffset()
		{
			return offset_;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			Ser.Ints(os, new int[] { state_, new_ ? 1 : 0 });
		}

		public override void Deserialize(java.io.InputStream s)
		{
			int[] v = Ser.Ints(s);
			state_ = v[0]; new_ = v[1] != 0;
		}
	}
}
