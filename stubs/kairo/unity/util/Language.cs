// Stand-in for the maker's framework: the current language and its soft-label and text tables.
using System.Collections.Generic;

namespace kairo.unity.util
{
	public static class Language
	{
		private static string code_ = "ja-JP";
		private static readonly Dictionary<string, string> softLabels_ = new Dictionary<string, string>();
		private static readonly Dictionary<string, string> texts_ = new Dictionary<string, string>();

		public static string GetLanguageCode() { return code_; }
		public static bool Japanese() { return code_.StartsWith("ja"); }
		public static bool English() { return code_.StartsWith("en"); }
		public static bool IsUSA() { return code_ == "en-US"; }

		/** Rows of [label, text in the current language]. */
		public static void SetSoftLabelTable(string[][] table) { Fill(softLabels_, table); }
		/** Rows of [text as written in the code, text in the current language]. */
		public static void SetTextTable(string[][] table) { Fill(texts_, table); }

		private static void Fill(Dictionary<string, string> dict, string[][] table)
		{
			lock (dict)
			{
				dict.Clear();
				foreach (string[] row in table)
					if (row != null && row.Length >= 2 && row[0].Length > 0 && row[1].Length > 0)
						dict[row[0].Replace("<br>", "\n")] = row[1].Replace("<br>", "\n");
			}
		}

		private static string Find(Dictionary<string, string> dict, string key, bool keep)
		{
			if (key == null) return null;
			string t;
			lock (dict)
			{
				if (dict.TryGetValue(key, out t)) return t;
			}
			return keep ? key : null;
		}

		public static string TranslateSoftLabel(string label) { return Find(softLabels_, label, true); }

		/** The table's text for text; a text missing from the table comes back unchanged, or null when keep is false. */
		public static string TranslateText(string text, bool keep) { return Find(texts_, text, keep); }

		/** The translated text with args[i] in place of each placeholder <i>; string.Empty alone is no argument (the placeholders stay). */
		public static string LT(string text, params object[] args)
		{
			if (args != null && args.Length == 1 && string.Empty.Equals(args[0]))
			{
				return TranslateText(text, true);
			}
			return StringUtil.ReplaceArgs(TranslateText(text, true), args);
		}
	}
}
