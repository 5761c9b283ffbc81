// フレンド画面: 自分のフレンドid付きのフレンド一覧(サーバー上の他プレイヤーのidで追加)と
// フレンドボーナス(フレンドのランクからメダル)
using kairo.unity.ui;

namespace system.form
{
	/// <summary>
	/// One form with two modes chosen by type_: the friend list with adding, or a one-shot dialog
	/// that grants the pending friend bonus.
	/// </summary>
	public class FriendForm : InfoForm
	{
		public const int TYPE_LIST = 0;
		public const int TYPE_PLAY_BONUS1 = 1;
		public const int RESFRIEND_SEB_FOUNDATION = 0;
		/** The friend screens' art (blank placeholders on this machine). */
		public static ResourceManager resFriend_ = new ResourceManager("friend.inf", null, null, null, null, null, null);

		private readonly int type_;
		private int bonus_;

		public FriendForm(int type)
		{
			type_ = type;
		}

		public override bool Init()
		{
			base.Init();
			if (type_ == TYPE_PLAY_BONUS1)
			{
				title_ = LT("フレンドボーナス");
				// Save slot 104 holds the pending bonus; OnClose grants it and clears the slot.
				bonus_ = apdat_.save_.ints[104];
				lines_.Add(LT("フレンドのランクアップで"));
				lines_.Add(LT("メダル<0>枚をもらいました", bonus_));
				button_ = LT("受け取る");
				return true;
			}
			title_ = LT("フレンド");
			button_ = LT("フレンド追加");
			ShowList();
			return true;
		}

		/** This player's id, then each friend with the rank and league point the server has for it. */
		private void ShowList()
		{
			lines_.Clear();
			// The player's own id comes first, shown with Comma grouping; the add input strips
			// commas so a copied id still parses.
			lines_.Add(LT("フレンドID <0>", Comma(KairoService.GetInstance().GetFriendIdInt())));
			java.util.Vector list = system.friend.MyFriend.GetInstance().CgiGetFriendList();
			// Both lists are fetched again on each call, before the rank lookups below.
			game.friend.GameFriendManager.GetInstance().RefreshFriend(true);
			for (int i = 0; i < list.Size(); i++)
			{
				system.friend.ui.Friend f = (system.friend.ui.Friend)list.ElementAt(i);
				game.friend.GameFriend gf = game.friend.GameFriendManager.GetInstance().Get(int.Parse(f.friendId_.Get()));
				// A friend with no GameFriend record shows only its name and id.
				lines_.Add((string)f.name_ + " (" + f.friendId_.Get() + ")" + (gf == null ? "" : LT(" ランク<0> <1>pt", gf.rank_ + "\t" + gf.leaguePoint_)));
			}
			if (list.Size() == 0)
			{
				lines_.Add(LT("フレンドはいません"));
			}
			// Records the list size, so FriendData.IsFriendDataUpdated stays false until the count
			// changes.
			system.friend.ui.FriendData.GetInstance().SetShown();
		}

		/** The list's button asks for another player's friend id; back closes. */
		public override bool Update()
		{
			// The bonus dialog and inactive states fall through to InfoForm, whose close path runs
			// OnClose.
			if (type_ != TYPE_LIST || !Active())
			{
				return base.Update();
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			if (!canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
			{
				return true;
			}
			string text = new kfw.panel.MainPanel(LT("フレンドID"), string.Empty, 9, 1).Show(canvas_).Replace(",", "").Trim();
			int id;
			// Text that isn't a number, or an id the server refuses, shows a message and leaves
			// the list as it was.
			if (!int.TryParse(text, out id) || !system.friend.MyFriend.GetInstance().CgiAddFriend(id))
			{
				return Push(LT("フレンドIDが見つかりません"));
			}
			ShowList();
			return true;
		}

		protected override void OnClose()
		{
			if (type_ != TYPE_PLAY_BONUS1 || bonus_ <= 0)
			{
				return;
			}
			apdat_.AddMedal(bonus_, 1);
			// Zeroing the slot before AutoSave keeps the bonus from being granted twice.
			apdat_.save_.ints[104] = 0;
			apdat_.save_.strs[1] = string.Empty;
			apdat_.AutoSave();
		}
	}
}
