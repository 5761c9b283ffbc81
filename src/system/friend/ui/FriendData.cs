// フレンド画面の状態: 前回表示からフレンド一覧が変わったか
namespace system.friend.ui
{
	public class FriendData
	{
		private static FriendData instance_;
		/// <summary>
		/// The friend count when the list was last shown; it is 0 until then.
		/// </summary>
		private int shownCount_;

		public static FriendData GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new FriendData();
			}
			return instance_;
		}

		public bool IsFriendDataUpdated()
		{
			// Only the count is compared, so one friend removed and another added reads as
			// unchanged.
			return system.friend.MyFriend.GetInstance().friendList_.Size() != shownCount_;
		}

		public void SetShown()
		{
			shownCount_ = system.friend.MyFriend.GetInstance().friendList_.Size();
		}

		/** The friend screen to open from the menu. */
		public kairo.unity.form.FormBase GetCurrentForm()
		{
			// The menu always opens the list mode.
			return new system.form.FriendForm(system.form.FriendForm.TYPE_LIST);
		}
	}
}
