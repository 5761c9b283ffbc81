// The install bonus: medals for installing the maker's other apps; none are offered on this machine.
namespace system.form
{
	public class InstallForm : InfoForm
	{
		public InstallForm(int type)
		{
		}

		public override bool Init()
		{
			base.Init();
			title_ = LT("インストールボーナス");
			if (kairo.unity.system.KairoBase.GetInstance().GetAppList(false, true).Count == 0)
				lines_.Add(LT("現在ご紹介できるアプリはありません"));
			return true;
		}
	}
}
