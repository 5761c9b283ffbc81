// This player's friend list, kept by the local game server (it has no other players, so it stays empty).
namespace system.friend
{
	public class MyFriend
	{
		private static MyFriend instance_;
		/** system.friend.ui.Friend entries. */
		public java.util.Vector friendList_ = new java.util.Vector();

		public static MyFriend GetInstance()
		{
			if (instance_ == null) instance_ = new MyFriend();
			return instance_;
		}

		/** Fetches the friend list from the server. */
		public java.util.Vector CgiGetFriendList()
		{
			return friendList_;
		}
	}
}
