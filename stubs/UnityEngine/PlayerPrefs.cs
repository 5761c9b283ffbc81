// Stand-in for the engine: player preferences kept in a file in the save folder.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> ints_;

		private static string FilePath()
		{
			return Path.Combine(kairo.unity.HostBridge.saveDir_, "playerprefs.txt");
		}

		private static Dictionary<string, int> Ints()
		{
			if (ints_ == null)
			{
				ints_ = new Dictionary<string, int>();
				if (File.Exists(FilePath()))
				{
					foreach (string line in File.ReadAllLines(FilePath()))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) ints_[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
					}
				}
			}
			return ints_;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Ints().TryGetValue(key, out int v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			// Values stay in memory until Save writes the file; Unity also saves preferences
			// itself when the application quits.
			Ints()[key] = value;
		}

		public static void Save()
		{
			Directory.CreateDirectory(kairo.unity.HostBridge.saveDir_);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in Ints()) lines.Add(kv.Key + "\t" + kv.Value);
			File.WriteAllLines(FilePath(), lines);
		}
	}
}
