// Stand-in for the maker's framework: numbered record stores. Record n of store s is the file "rs<s>_<n>.rec" in
// HostBridge.saveDir_ (written records), or else in the "records" folder of HostBridge.resDir_ (shipped data).
using System.IO;

namespace kairo.unity.io
{
	public class RecordStore
	{
		private readonly int store_;

		private RecordStore(int store) { store_ = store; }

		public static RecordStore OpenRecordStore(int store) { return new RecordStore(store); }

		private static string FileName(int store, int record) { return "rs" + store + "_" + record + ".rec"; }

		private static string SavePath(int store, int record)
		{
			return Path.Combine(HostBridge.saveDir_, FileName(store, record));
		}

		/** The bytes of a record, or null when there is none. */
		public static byte[] ReadRecord(int store, int record)
		{
			string p = SavePath(store, record);
			if (File.Exists(p)) return File.ReadAllBytes(p);
			p = Path.Combine(HostBridge.resDir_, "records", FileName(store, record));
			return File.Exists(p) ? File.ReadAllBytes(p) : null;
		}

		public byte[] GetRecord(int record) { return ReadRecord(store_, record); }

		/** Removes every written record of this store. */
		public void RemoveAllRecord()
		{
			if (!Directory.Exists(HostBridge.saveDir_)) return;
			foreach (string f in Directory.GetFiles(HostBridge.saveDir_, "rs" + store_ + "_*.rec")) File.Delete(f);
		}

		public void CloseRecordStore() { }
	}
}
