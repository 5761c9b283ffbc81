// Stand-in for the maker's framework: the player's account with the maker's service, kept on this machine (no network).
using System.Collections.Generic;
using System.IO;
using kairo.unity.system.appli;

namespace kairo.unity.system
{
	public class KairoBase
	{
		private static KairoBase instance_;
		private int friendId_;

		public static KairoBase GetInstance()
		{
			lock (typeof(KairoBase))
			{
				if (instance_ == null) instance_ = new KairoBase();
				return instance_;
			}
		}

		/** The first id the local server gives; each new player on it gets the next one. */
		public const int FIRST_FRIEND_ID = 100000001;

		/** The friend id is given once by the local server (the last id given is kept in its folder) and kept in the save folder. */
		private KairoBase()
		{
			string path = Path.Combine(HostBridge.saveDir_, "account.txt");
			try
			{
				if (File.Exists(path) && int.TryParse(File.ReadAllText(path).Trim(), out friendId_) && friendId_ > 0) return;
				string ids = Path.Combine(HostBridge.ServerDir, "accounts.txt");
				int last;
				if (!File.Exists(ids) || !int.TryParse(File.ReadAllText(ids).Trim(), out last) || last < FIRST_FRIEND_ID) last = FIRST_FRIEND_ID - 1;
				friendId_ = last + 1;
				Directory.CreateDirectory(HostBridge.ServerDir);
				File.WriteAllText(ids, friendId_.ToString());
				Directory.CreateDirectory(HostBridge.saveDir_);
				File.WriteAllText(path, friendId_.ToString());
			}
			catch (IOException) { }
		}

		public int GetFriendIdInt() { return friendId_; }
		public string GetFriendId() { return friendId_.ToString(); }

		/** The maker's other apps for cross-promotion: none on this machine. */
		public List<GameAppli> GetAppList(bool installed, bool notInstalled) { return new List<GameAppli>(); }

		/** Runs the queued service requests; the local service answers at once, so nothing is queued. */
		public static void ExecuteAsyncConnects() { }
	}
}
