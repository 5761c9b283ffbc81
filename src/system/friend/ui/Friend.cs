// フレンド一覧の1件
using kairo.unity.util;

namespace system.friend.ui
{
	/// <summary>
	/// The id and name are held as SecureString; MyFriend gives every entry STATE_FRIEND.
	/// </summary>
	public class Friend
	{
		public const int STATE_FRIEND = 3;
		public SecureString friendId_;
		public SecureString name_;
		/** 3 = friends. */
		public int state_;

		public Friend(string friendId, string name, int state)
		{
			friendId_ = new SecureString(friendId);
			name_ = new SecureString(name);
			state_ = state;
		}
	}
}
