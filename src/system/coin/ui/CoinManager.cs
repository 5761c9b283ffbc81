// この端末のメダル置き場: 束と記録をセーブフォルダに持つ
using System.Collections.Generic;
using System.IO;
using java.io;
using kairo.unity;
using kairo.unity.util;

namespace system.coin.ui
{
	/// <summary>
	/// Singleton holding the free count, the lots and the log in memory; callers change them and
	/// then call Save, which rewrites all of it.
	/// </summary>
	public class CoinManager
	{
		private const string FILE = "coin.dat";
		private const int LOG_MAX = 50;
		private static CoinManager instance_;

		private readonly List<CoinSet> coins_ = new List<CoinSet>();
		private readonly List<CoinLogRecord> log_ = new List<CoinLogRecord>();
		public int free_;

		public static CoinManager GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new CoinManager();
				// Load runs once, on first access; with no file the store starts at zero with
				// empty lists.
				instance_.Load();
			}
			return instance_;
		}

		public List<CoinSet> GetCoinList()
		{
			return coins_;
		}

		public List<CoinLogRecord> GetLog()
		{
			return log_;
		}

		public void AddLog(int type, int before, int after, long time)
		{
			log_.Add(new CoinLogRecord { Type = type, Before = before, After = after, Time = time });
			// Keeps the newest 50 by dropping from the front: the 51st record pushes out the
			// oldest.
			while (log_.Count > LOG_MAX)
			{
				log_.RemoveAt(0);
			}
		}

		public void Save()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			// Layout: free count, lot count, each lot's fields, log count, each record; Load must
			// read them in this same order.
			StreamUtil.WriteInt(os, free_);
			StreamUtil.WriteInt(os, coins_.Count);
			foreach (CoinSet c in coins_)
			{
				StreamUtil.WriteInt(os, c.ItemId);
				StreamUtil.WriteInt(os, c.Num);
				StreamUtil.WriteLong(os, c.PurchaseTime);
				StreamUtil.WriteInt(os, c.RemainDays);
				StreamUtil.WriteBoolean(os, c.Expiration);
			}
			StreamUtil.WriteInt(os, log_.Count);
			foreach (CoinLogRecord l in log_)
			{
				StreamUtil.WriteInt(os, l.Type);
				StreamUtil.WriteInt(os, l.Before);
				StreamUtil.WriteInt(os, l.After);
				StreamUtil.WriteLong(os, l.Time);
			}
			// The save folder may not exist yet; the file is replaced whole on each save.
			Directory.CreateDirectory(HostBridge.saveDir_);
			System.IO.File.WriteAllBytes(Path.Combine(HostBridge.saveDir_, FILE), os.ToByteArray());
		}

		private void Load()
		{
			string path = Path.Combine(HostBridge.saveDir_, FILE);
			if (!System.IO.File.Exists(path))
			{
				return;
			}
			// Load appends to the lists, which are empty because it runs only on a fresh instance.
			ByteArrayInputStream s = new ByteArrayInputStream(System.IO.File.ReadAllBytes(path));
			free_ = StreamUtil.ReadInt(s);
			for (int n = StreamUtil.ReadInt(s); n > 0; n--)
				coins_.Add(new CoinSet { ItemId = StreamUtil.ReadInt(s), Num = StreamUtil.ReadInt(s), PurchaseTime = StreamUtil.ReadLong(s), RemainDays = StreamUtil.ReadInt(s), Expiration = StreamUtil.ReadBoolean(s) });
			for (int n = StreamUtil.ReadInt(s); n > 0; n--)
				log_.Add(new CoinLogRecord { Type = StreamUtil.ReadInt(s), Before = StreamUtil.ReadInt(s), After = StreamUtil.ReadInt(s), Time = StreamUtil.ReadLong(s) });
		}
	}
}
