// ゲームサーバーのローカルの代役: プレイヤーの記録・対戦ログ・フレンドはサーバーフォルダ(HostBridge.ServerDir、
// それを指すセーブフォルダで共有)、サービスフラグはセーブフォルダに置く。通信なし
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using game.multiplay;
using java.io;
using kairo.unity;
using kairo.unity.system;
using kairo.unity.util;

namespace system
{
	/// <summary>
	/// A single lock_ guards the lazy instance and every request. Each request re-reads the shared
	/// records file before acting, and every change is written back through Save.
	/// </summary>
	public class KairoService
	{
		/** The version of this build; the local server reports it as the latest. */
		public const int APP_VERSION = 1;
		private const string FILE = "server.dat";
		private const string RECORDS = "records.dat";

		private static KairoService instance_;
		private static readonly object lock_ = new object();

		/// <summary>
		/// Player records keyed by friend id, each a map from field name to value text.
		/// </summary>
		private readonly Dictionary<int, Dictionary<string, string>> records_ = new Dictionary<int, Dictionary<string, string>>();
		/** Each attack with its attacker's friend id. */
		private readonly List<KeyValuePair<int, BattleLog>> arenaLogs_ = new List<KeyValuePair<int, BattleLog>>();
		/** Each player's friends, both ways. */
		private readonly Dictionary<int, List<int>> friends_ = new Dictionary<int, List<int>>();
		/// <summary>
		/// Service flag bits; Check needs every bit of its argument to be set, so Check(0) is
		/// always true.
		/// </summary>
		private int flags_;
		private bool cheater_;
		private int latestVersion_;

		public static KairoService GetInstance()
		{
			lock (lock_)
			{
				if (instance_ == null)
				{
					instance_ = new KairoService();
					// Load runs once, inside the lock, before the instance is returned.
					instance_.Load();
				}
				return instance_;
			}
		}

		private sealed class Connection : IDisposable
		{
			public void Dispose()
			{
			}
		}

		/** Opens a connection for a series of requests; the local server needs none. */
		public IDisposable ReadyConnection()
		{
			return new Connection();
		}

		public int GetFriendIdInt()
		{
			return KairoBase.GetInstance().GetFriendIdInt();
		}

		// ---- サービスフラグ(サーバーがこのプレイヤーの分を持つ)

		public bool Check(int flag)
		{
			// With several bits, all of them must be on: flags_ 0b101 passes Check(0b100) but
			// fails Check(0b110).
			return (flags_ & flag) == flag;
		}

		public void On(int flag)
		{
			flags_ |= flag;
		}

		public void Off(int flag)
		{
			flags_ &= ~flag;
		}

		public bool IsCheater()
		{
			return cheater_;
		}

		public void SetCheater(bool cheater)
		{
			cheater_ = cheater;
			// Only the cheater flag saves at once; On and Off change flags_ in memory until the
			// next Save.
			Save();
		}

		// ---- ゲーム自身のセーブに入れるブロック

		public byte[] WriteGame()
		{
			// The layout must match ReadGame and Load: the flag int, then the cheater boolean.
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, flags_);
			StreamUtil.WriteBoolean(os, cheater_);
			return os.ToByteArray();
		}

		public void ReadGame(byte[] data)
		{
			// Data under 5 bytes is ignored and leaves the current values as they are.
			if (data == null || data.Length < 5)
			{
				return;
			}
			ByteArrayInputStream s = new ByteArrayInputStream(data);
			// Saved values are merged with OR, so reading a game can set flags and the cheater
			// mark but never clears them.
			flags_ |= StreamUtil.ReadInt(s);
			cheater_ |= StreamUtil.ReadBoolean(s);
		}

		// ---- バージョン

		public void ConnectVersion()
		{
			latestVersion_ = APP_VERSION;
		}

		public int GetLatestVersion()
		{
			return latestVersion_;
		}

		// ---- プレイヤーの記録

		/**
		 * Answers each record with the player's values (Exist() is false for an unknown player). A field
		 * added with an expression is updated first: "v0+20" / "money / 2" (the field itself, an operator
		 * and a number) or a plain value. Only this player's own record is made when missing.
		 */
		public GameDataRecord[] ConnectGameData(GameDataRecord[] records)
		{
			lock (lock_)
			{
				// Reloading first picks up changes written to the shared file since the last
				// request.
				LoadRecords();
				bool changed = false;
				foreach (GameDataRecord r in records)
				{
					// Using |= rather than || makes every record get answered even after one has
					// changed.
					changed |= Answer(r);
				}
				if (changed)
				{
					Save();
				}
				return records;
			}
		}

		public GameDataRecord ConnectGameData(GameDataRecord record)
		{
			return ConnectGameData(new GameDataRecord[] { record })[0];
		}

		private bool Answer(GameDataRecord r)
		{
			Dictionary<string, string> rec;
			bool changed = false;
			records_.TryGetValue(r.GetFriendId(), out rec);
			foreach (KeyValuePair<string, string> f in r.GetFields())
			{
				// A field with a null value is only asked for, not written; it is still answered
				// in the second loop.
				if (f.Value == null)
				{
					continue;
				}
				if (rec == null)
				{
					if (r.GetFriendId() != GetFriendIdInt())
					{
						// Another player with no record is never created: updating stops, and that
						// record gets null values.
						break;
					}
					records_[r.GetFriendId()] = rec = new Dictionary<string, string>();
				}
				string old;
				rec.TryGetValue(f.Key, out old);
				// Evaluate applies the expression to the stored text, and an absent field counts
				// as 0.
				rec[f.Key] = Evaluate(f.Key, old, f.Value);
				changed = true;
			}
			if (rec == null)
			{
				r.SetValues(null);
				return changed;
			}
			var values = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> f in r.GetFields())
			{
				string v;
				// Requested fields the record lacks get Missing's defaults instead of being left
				// out.
				values[f.Key] = rec.TryGetValue(f.Key, out v) ? v : Missing(f.Key);
			}
			r.SetValues(values);
			return changed;
		}

		/** A field the player has not sent: the name and rank of a player with no record (an empty name, the start rank), else 0. */
		private static string Missing(string field)
		{
			if (field == "t_user.name")
			{
				return string.Empty;
			}
			if (field == "rank")
			{
				return main.AppData.RANK_START.ToString();
			}
			return "0";
		}

		private static string Evaluate(string field, string old, string expression)
		{
			// The expression must name this same field: for field money, old "30" and "money / 2"
			// give "15". "v0+20" sent for another field matches nothing and is stored as the
			// literal text.
			Match m = Regex.Match(expression, @"^\s*" + Regex.Escape(field) + @"\s*([-+*/])\s*(-?\d+)\s*$");
			if (!m.Success)
			{
				return expression;
			}
			long a;
			// Stored text that is not a number counts as 0.
			long.TryParse(old, out a);
			long b = long.Parse(m.Groups[2].Value);
			switch (m.Groups[1].Value)
			{
				case "+": a += b; break;
				case "-": a -= b; break;
				case "*": a *= b; break;
				// Dividing by zero keeps the old value; integer division truncates, so 7 / 2 gives
				// 3.
				default: a = b == 0 ? a : a / b; break;
			}
			return a.ToString();
		}

		/** The players with a value in field, highest first, at most count of them. */
		public GameDataRecord[] ConnectRanking(string field, int count, string fields)
		{
			lock (lock_)
			{
				LoadRecords();
				var ids = new List<int>();
				foreach (KeyValuePair<int, Dictionary<string, string>> kv in records_)
					if (kv.Value.ContainsKey(field))
					{
						ids.Add(kv.Key);
					}
				// Values are compared as numbers, highest first; text that is not a number ranks
				// as 0.
				ids.Sort((x, y) => Value(y, field).CompareTo(Value(x, field)));
				if (ids.Count > count)
				{
					// Keeps only the first count after sorting, so these are the top entries.
					ids.RemoveRange(count, ids.Count - count);
				}
				var result = new GameDataRecord[ids.Count];
				for (int i = 0; i < ids.Count; i++)
				{
					// The ranked field is placed before the requested fields so the answer
					// includes it.
					result[i] = new GameDataRecord(ids[i], 0, field + "," + fields, false);
					Answer(result[i]);
				}
				return result;
			}
		}

		/** Other players on the server with a registered team (a name), in random order, at most count of them. */
		public GameDataRecord[] ConnectMatchSearch(int count, string fields)
		{
			lock (lock_)
			{
				LoadRecords();
				var ids = new List<int>();
				foreach (KeyValuePair<int, Dictionary<string, string>> kv in records_)
					if (kv.Key != GetFriendIdInt() && kv.Value.ContainsKey("t_user.name"))
					{
						// Inserting each id at a random position up to the current length shuffles
						// the list while it is being built.
						ids.Insert(main.Util.Random(ids.Count + 1), kv.Key);
					}
				if (ids.Count > count)
				{
					ids.RemoveRange(count, ids.Count - count);
				}
				var result = new GameDataRecord[ids.Count];
				for (int i = 0; i < ids.Count; i++)
				{
					result[i] = new GameDataRecord(ids[i], 0, fields, false);
					Answer(result[i]);
				}
				return result;
			}
		}

		private long Value(int id, string field)
		{
			long v;
			// The indexer cannot miss: every id passed here was filtered to records that have the
			// field.
			long.TryParse(records_[id][field], out v);
			return v;
		}

		// ---- 対戦ログ

		public void ConnectArenaLogInsert(BattleLog log)
		{
			lock (lock_)
			{
				LoadRecords();
				int me = GetFriendIdInt();
				// An earlier log from this player with the same key and opponent is replaced
				// rather than kept twice.
				arenaLogs_.RemoveAll(kv => kv.Key == me && kv.Value.key_ == log.key_ && kv.Value.vsFriendid_ == log.vsFriendid_);
				// The stored log is a serialize-and-read copy, so later changes to the caller's
				// object do not reach the stored one.
				arenaLogs_.Add(new KeyValuePair<int, BattleLog>(me, Copy(log)));
				Save();
			}
		}

		/** The attacks made on this player after since, oldest first, as Defence logs. */
		public BattleLog[] ConnectArenaLogList(long since)
		{
			lock (lock_)
			{
				LoadRecords();
				var list = new List<BattleLog>();
				int me = GetFriendIdInt();
				foreach (KeyValuePair<int, BattleLog> kv in arenaLogs_)
					if (kv.Value.vsFriendid_ == me && kv.Value.timestamp_ > since)
					{
						// The key is the attacker, passed on so the defence log can name who
						// attacked.
						list.Add(kv.Value.ToDefence(kv.Key));
					}
				list.Sort((x, y) => x.timestamp_.CompareTo(y.timestamp_));
				return list.ToArray();
			}
		}

		private static BattleLog Copy(BattleLog log)
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			log.Serialize(os);
			BattleLog c = new BattleLog();
			c.Deserialize(new ByteArrayInputStream(os.ToByteArray()));
			return c;
		}

		// ---- フレンド

		/** Makes this player and another player on the server friends (both ways); false for an unknown id or this player's own. */
		public bool ConnectFriendAdd(int friendId)
		{
			lock (lock_)
			{
				LoadRecords();
				int me = GetFriendIdInt();
				// A friend must already have a record on the server; adding oneself is refused.
				if (friendId == me || !records_.ContainsKey(friendId))
				{
					return false;
				}
				AddFriend(me, friendId);
				AddFriend(friendId, me);
				Save();
				return true;
			}
		}

		/** The friend ids of this player. */
		public int[] ConnectFriendList()
		{
			lock (lock_)
			{
				LoadRecords();
				List<int> list;
				return friends_.TryGetValue(GetFriendIdInt(), out list) ? list.ToArray() : new int[0];
			}
		}

		private void AddFriend(int id, int friendId)
		{
			List<int> list;
			if (!friends_.TryGetValue(id, out list))
			{
				friends_[id] = list = new List<int>();
			}
			if (!list.Contains(friendId))
			{
				list.Add(friendId);
			}
		}

		// ---- ファイル

		public void Save()
		{
			lock (lock_)
			{
				ByteArrayOutputStream os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, flags_);
				StreamUtil.WriteBoolean(os, cheater_);
				// Save writes two files: the flags and cheater mark go to the save folder, while
				// records, logs and friends go to the shared server folder.
				Directory.CreateDirectory(HostBridge.saveDir_);
				File.WriteAllBytes(Path.Combine(HostBridge.saveDir_, FILE), os.ToByteArray());
				os = new ByteArrayOutputStream();
				StreamUtil.WriteInt(os, records_.Count);
				foreach (KeyValuePair<int, Dictionary<string, string>> kv in records_)
				{
					StreamUtil.WriteInt(os, kv.Key);
					StreamUtil.WriteInt(os, kv.Value.Count);
					foreach (KeyValuePair<string, string> f in kv.Value)
					{
						StreamUtil.WriteString(os, f.Key);
						StreamUtil.WriteString(os, f.Value);
					}
				}
				StreamUtil.WriteInt(os, arenaLogs_.Count);
				foreach (KeyValuePair<int, BattleLog> kv in arenaLogs_)
				{
					StreamUtil.WriteInt(os, kv.Key);
					kv.Value.Serialize(os);
				}
				StreamUtil.WriteInt(os, friends_.Count);
				foreach (KeyValuePair<int, List<int>> kv in friends_)
				{
					StreamUtil.WriteInt(os, kv.Key);
					// Friend lists are written as arrays of 4-byte ints, the same size LoadRecords
					// reads.
					StreamUtil.WriteArray(os, kv.Value.ToArray(), 4);
				}
				Directory.CreateDirectory(HostBridge.ServerDir);
				File.WriteAllBytes(Path.Combine(HostBridge.ServerDir, RECORDS), os.ToByteArray());
			}
		}

		private void Load()
		{
			string path = Path.Combine(HostBridge.saveDir_, FILE);
			if (File.Exists(path))
			{
				ByteArrayInputStream s = new ByteArrayInputStream(File.ReadAllBytes(path));
				flags_ = StreamUtil.ReadInt(s);
				cheater_ = StreamUtil.ReadBoolean(s);
			}
			LoadRecords();
		}

		/** Reads the server's records again: other players on this machine may have changed them. */
		private void LoadRecords()
		{
			string path = Path.Combine(HostBridge.ServerDir, RECORDS);
			if (!File.Exists(path))
			{
				// With no shared file yet, whatever is in memory stays as it is.
				return;
			}
			ByteArrayInputStream s = new ByteArrayInputStream(File.ReadAllBytes(path));
			// All three collections are cleared and rebuilt from the file, so changes made in
			// memory but never saved are lost.
			records_.Clear();
			arenaLogs_.Clear();
			friends_.Clear();
			for (int n = StreamUtil.ReadInt(s); n > 0; n--)
			{
				int id = StreamUtil.ReadInt(s);
				var rec = new Dictionary<string, string>();
				for (int m = StreamUtil.ReadInt(s); m > 0; m--)
				{
					// The key is read before the value here, the same order Save writes them.
					rec[StreamUtil.ReadString(s)] = StreamUtil.ReadString(s);
				}
				records_[id] = rec;
			}
			for (int n = StreamUtil.ReadInt(s); n > 0; n--)
			{
				int attacker = StreamUtil.ReadInt(s);
				BattleLog l = new BattleLog();
				l.Deserialize(s);
				arenaLogs_.Add(new KeyValuePair<int, BattleLog>(attacker, l));
			}
			for (int n = StreamUtil.ReadInt(s); n > 0; n--)
			{
				int id = StreamUtil.ReadInt(s);
				// A null array read back becomes an empty friend list.
				friends_[id] = new List<int>(StreamUtil.ReadArray<int>(s, 4) ?? new int[0]);
			}
		}
	}
}
