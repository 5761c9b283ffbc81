// このプレイヤーのフレンド一覧(ローカルのゲームサーバーが持つ): 自分が追加した他プレイヤー
namespace system.friend
{
	public class MyFriend
	{
		private static MyFriend instance_;
		/** system.friend.ui.Friend entries. */
		public java.util.Vector friendList_ = new java.util.Vector();

		public static MyFriend GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyFriend();
			}
			return instance_;
		}

		/** Fetches the friend list (ids and team names) from the server. */
		public java.util.Vector CgiGetFriendList()
		{
			KairoService service = KairoService.GetInstance();
			java.util.Vector list = new java.util.Vector();
			foreach (int id in service.ConnectFriendList())
			{
				kairo.unity.system.GameDataRecord r = service.ConnectGameData(new kairo.unity.system.GameDataRecord(id, 0, "t_user.name", false));
				list.Add(new system.friend.ui.Friend(id.ToString(), r.Exist() ? r.GetString("t_user.name") : string.Empty, system.friend.ui.Friend.STATE_FRIEND));
			}
			friendList_ = list;
			return friendList_;
		}

		/** Asks the server to make the player with friendId a friend; false when no such other player is on it. */
		public bool CgiAddFriend(int friendId)
		{
			if (!KairoService.GetInstance().ConnectFriendAdd(friendId))
			{
				return false;
			}
			// 相手に見えるよう自分のチーム名・ランク・オーナーを送る
			KairoService.GetInstance().ConnectGameData(game.ServerData.Team(main.AppData.GetInstance().save_.ints[main.AppData.SLOT_RANK]));
			CgiGetFriendList();
			return true;
		}
	}
}
