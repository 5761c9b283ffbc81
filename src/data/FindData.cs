/*
 * Base for the records that scripts find (cars, parts, items): state_ 0 until found, the find and
 * appear-term scripts, and BaseData's find and term overrides over them.
 */
using main;

namespace data
{
	public class FindData : BaseData
	{
		public string name_;
		public int[][] findScript_;
		public int[][] termScript_;
		public int state_;
		public bool new_;
		public bool isAppearTerm_;

		public override int GetTiming()
		{
			return 2;
		}

		public override bool CheckNotFind()
		{
			return state_ == 0;
		}

		public override bool CheckTerm()
		{
			return CheckAppearTerm();
		}

		public bool CheckAppearTerm()
		{
			return termScript_.Length > 0 && AppData.GetInstance().CheckTermScript(termScript_);
		}

		/// <summary>Marks it found (new the first time), then runs OnFind and the find script.</summary>
		public void Find(bool popup)
		{
			if (state_ == 0)
			{
				state_ = 1;
				new_ = true;
			}
			isAppearTerm_ = false;
			OnFind(popup);
			AppData.GetInstance().ExecuteScript(findScript_, popup, name_, null, 0);
		}

		protected virtual void OnFind(bool popup)
		{
		}
	}
}
