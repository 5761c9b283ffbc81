// Stand-in for the maker's framework: the save recorder. The game save (its slots plus the numbered blocks the
// pack hooks make) and the system save are files in HostBridge.saveDir_; loading hands each block back to an unpack method.
using System.Collections.Generic;
using System.IO;

namespace kairo.unity.ui
{
	public class SaveRecorder
	{
		/** One save record: numbered slots of ints, longs, strings and byte arrays. */
		public class SaveData
		{
			public int[] ints;
			public long[] lngs;
			public string[] strs;
			public byte[][] bins;

			public SaveData() : this(0, 0, 0, 0) { }
			public SaveData(int nInts, int nLngs, int nStrs, int nBins)
			{
				ints = new int[nInts];
				lngs = new long[nLngs];
				strs = new string[nStrs];
				bins = new byte[nBins][];
				for (int i = 0; i < nStrs; i++) strs[i] = string.Empty;
				for (int i = 0; i < nBins; i++) bins[i] = new byte[0];
			}
		}

		public delegate byte[] PackMethod(int id);
		public delegate void UnpackMethod(int id, byte[] data);
		public delegate void PreSaveMethod();
		public delegate void PostSaveMethod();
		public delegate void PrePackMethod();
		public delegate void PostPackMethod();

		public const int SAVE_BLOCKS = 64;
		public const string GAME_FILE = "game.sav", SYSTEM_FILE = "system.sav";
		private const int MAGIC = 0x4B534156;

		/** The system save (settings, terms, carry-over); it outlives the game saves. */
		public SaveData sysSave_ = new SaveData(64, 16, 16, 8);

		private bool auto_;
		private SaveData game_;
		private PackMethod pack_;
		private PreSaveMethod preSave_;
		private PostSaveMethod postSave_;
		private PrePackMethod prePack_;
		private PostPackMethod postPack_;
		private bool log_;
		private bool inOnSave_;

		public virtual void OnSaveGame(bool auto) { SaveGame(); }

		private static string PathOf(string name)
		{
			Directory.CreateDirectory(HostBridge.saveDir_);
			return Path.Combine(HostBridge.saveDir_, name);
		}

		/** Saves the game: the slots of save, then every block pack makes, between the hooks; the hooks are kept for SaveGame(). */
		public bool SaveGame(bool auto, SaveData save, PackMethod pack, PreSaveMethod preSave, PostSaveMethod postSave,
			PrePackMethod prePack, PostPackMethod postPack, bool log = false)
		{
			auto_ = auto;
			game_ = save;
			pack_ = pack;
			preSave_ = preSave;
			postSave_ = postSave;
			prePack_ = prePack;
			postPack_ = postPack;
			log_ = log;
			return SaveGame();
		}

		/** Saves again with the record and hooks of the last SaveGame (the first time, through OnSaveGame). */
		public bool SaveGame()
		{
			if (game_ == null)
			{
				if (inOnSave_) return false;
				inOnSave_ = true;
				try { OnSaveGame(false); } finally { inOnSave_ = false; }
				return game_ != null;
			}
			if (preSave_ != null) preSave_();
			List<KeyValuePair<int, byte[]>> blocks = new List<KeyValuePair<int, byte[]>>();
			if (pack_ != null)
			{
				if (prePack_ != null) prePack_();
				for (int id = 0; id < SAVE_BLOCKS; id++)
				{
					byte[] b = pack_(id);
					if (b != null && b.Length > 0) blocks.Add(new KeyValuePair<int, byte[]>(id, b));
				}
				if (postPack_ != null) postPack_();
			}
			bool ok = WriteFile(GAME_FILE, game_, blocks);
			if (log_) Log("game saved (" + blocks.Count + " blocks" + (auto_ ? ", auto" : "") + ")");
			if (postSave_ != null) postSave_();
			return ok;
		}

		/** Loads the game save into save (its slots) and passes each stored block to unpack. False when there is none. */
		public bool LoadGame(SaveData save, UnpackMethod unpack)
		{
			List<KeyValuePair<int, byte[]>> blocks;
			if (!ReadFile(GAME_FILE, save, out blocks)) return false;
			game_ = save;
			if (unpack != null)
			{
				foreach (KeyValuePair<int, byte[]> b in blocks) unpack(b.Key, b.Value);
			}
			return true;
		}

		public bool ExistGame() { return File.Exists(PathOf(GAME_FILE)); }

		/** Erases the game save (the system save stays). */
		public void EraseGame()
		{
			string p = PathOf(GAME_FILE);
			if (File.Exists(p)) File.Delete(p);
			game_ = null;
		}

		public bool SaveSystem() { return WriteFile(SYSTEM_FILE, sysSave_, null); }

		/** Loads the system save; without one the system save keeps its fresh values. */
		public bool LoadSystem()
		{
			List<KeyValuePair<int, byte[]>> blocks;
			return ReadFile(SYSTEM_FILE, sysSave_, out blocks);
		}

		private static void Log(string s) { System.Console.Error.WriteLine(s); }

		private bool WriteFile(string name, SaveData data, List<KeyValuePair<int, byte[]>> blocks)
		{
			string path = PathOf(name);
			string tmp = path + ".tmp";
			using (BinaryWriter w = new BinaryWriter(File.Create(tmp)))
			{
				w.Write(MAGIC);
				w.Write(data.ints.Length);
				foreach (int v in data.ints) w.Write(v);
				w.Write(data.lngs.Length);
				foreach (long v in data.lngs) w.Write(v);
				w.Write(data.strs.Length);
				foreach (string v in data.strs) w.Write(v ?? string.Empty);
				w.Write(data.bins.Length);
				foreach (byte[] v in data.bins) { byte[] b = v ?? new byte[0]; w.Write(b.Length); w.Write(b); }
				w.Write(blocks == null ? 0 : blocks.Count);
				if (blocks != null)
				{
					foreach (KeyValuePair<int, byte[]> b in blocks) { w.Write(b.Key); w.Write(b.Value.Length); w.Write(b.Value); }
				}
			}
			File.Copy(tmp, path, true);
			File.Delete(tmp);
			return true;
		}

		/** Reads a record into data; arrays keep at least their current length. */
		private bool ReadFile(string name, SaveData data, out List<KeyValuePair<int, byte[]>> blocks)
		{
			blocks = new List<KeyValuePair<int, byte[]>>();
			string path = PathOf(name);
			if (!File.Exists(path)) return false;
			try
			{
				using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
				{
					if (r.ReadInt32() != MAGIC) return false;
					int n = r.ReadInt32();
					int[] ints = new int[System.Math.Max(n, data.ints.Length)];
					for (int i = 0; i < n; i++) ints[i] = r.ReadInt32();
					n = r.ReadInt32();
					long[] lngs = new long[System.Math.Max(n, data.lngs.Length)];
					for (int i = 0; i < n; i++) lngs[i] = r.ReadInt64();
					n = r.ReadInt32();
					string[] strs = new string[System.Math.Max(n, data.strs.Length)];
					for (int i = 0; i < strs.Length; i++) strs[i] = i < n ? r.ReadString() : string.Empty;
					n = r.ReadInt32();
					byte[][] bins = new byte[System.Math.Max(n, data.bins.Length)][];
					for (int i = 0; i < bins.Length; i++) bins[i] = i < n ? r.ReadBytes(r.ReadInt32()) : new byte[0];
					n = r.ReadInt32();
					for (int i = 0; i < n; i++)
					{
						int id = r.ReadInt32();
						blocks.Add(new KeyValuePair<int, byte[]>(id, r.ReadBytes(r.ReadInt32())));
					}
					data.ints = ints; data.lngs = lngs; data.strs = strs; data.bins = bins;
				}
				return true;
			}
			catch (IOException e)
			{
				Log("save file " + name + " unreadable: " + e.Message);
				return false;
			}
		}
	}
}
