/*
 * A licence. Row: id, name, icon, cost, test entry, staff character, president character, pass time (ms), achievement-term script,
 * script run on passing, flag. state_: 0 locked, 1 test open, 2 passed.
 */
using main;

namespace data
{
	public class LicenseData : BaseData
	{
		private static AppData apdat_;

		public string name_;
		public int icon_;
		public int cost_;
		public int entry_;
		public int charaStaff_;
		public int charaPresident_;
		public int passTime_;
		public int[][] termScript_;
		public int[][] script_;

		public int state_;
		public bool new_;

		public LicenseData(string row)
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
			entry_ = t.Int();
			charaStaff_ = t.Int(-1);
			charaPresident_ = t.Int();
			passTime_ = t.Int();
			termScript_ = t.Ints2();
			script_ = t.Ints2();
			flag_ = t.Long();
		}

		public override void NewGame()
		{
			state_ = Check(1L) ? 1 : 0;
			new_ = false;
		}

		public int GetLevel()
		{
			return id_;
		}

		public void ChangeState(int state)
		{
			if (state_ != state && state == 1)
			{
				new_ = true;
			}
			state_ = state;
		}

		public bool CheckAchievementTerm()
		{
			return termScript_.Length == 0 || apdat_.CheckTermScript(termScript_);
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
