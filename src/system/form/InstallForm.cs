// インストール特典: 作者の他アプリを入れるとメダル。この環境では何も出ない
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
			// The notice is added only when the list is empty; otherwise the window shows no
			// lines.
			if (kairo.unity.system.KairoBase.GetInstance().GetAppList(false, true).Count == 0)
				lines_.Add(LT("現在ご紹介できるアプリはありません"));
			return true;
		}
	}
}
