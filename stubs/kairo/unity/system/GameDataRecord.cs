// Stand-in for the maker's framework: one request/answer about a player's record on the game server.
using System.Collections.Generic;

namespace kairo.unity.system
{
	public class GameDataRecord
	{
		private readonly int friendId_;
		private readonly int gameId_;
		private readonly bool write_;
		/** Fields asked for, in order; a field with an expression is also updated ("v0+20", "money / 2", or a plain value). */
		private readonly List<KeyValuePair<string, string>> fields_ = new List<KeyValuePair<string, string>>();
		private Dictionary<string, string> values_;

		public GameDataRecord(int friendId, int gameId, bool write)
		{
			friendId_ = friendId;
			gameId_ = gameId;
			write_ = write;
		}

		/** fields: names separated by commas. */
		public GameDataRecord(int friendId, int gameId, string fields, bool write) : this(friendId, gameId, write)
		{
			foreach (string f in fields.Split(','))
				if (f.Trim().Length > 0) Add(f.Trim());
		}

		public void Add(string field) { Add(field, null); }

		public void Add(string field, string expression)
		{
			fields_.RemoveAll(kv => kv.Key == field);
			fields_.Add(new KeyValuePair<string, string>(field, expression));
		}

		public int GetFriendId() { return friendId_; }
		public int GetGameId() { return gameId_; }
		public IList<KeyValuePair<string, string>> GetFields() { return fields_; }

		/** Called by the service with the record's values, or null when the player has no record. */
		public void SetValues(Dictionary<string, string> values) { values_ = values; }

		public bool Exist() { return values_ != null; }

		public string GetString(string field)
		{
			string v;
			return values_ != null && values_.TryGetValue(field, out v) ? v : null;
		}

		public long GetValue(string field)
		{
			long v;
			return long.TryParse(GetString(field), out v) ? v : 0L;
		}

		public int GetInteger(string field) { return (int)GetValue(field); }
	}
}
