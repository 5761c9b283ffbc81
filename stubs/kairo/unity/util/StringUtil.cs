// Stand-in for the maker's framework: string splitting, argument placeholders and text files in archives.
using System.Collections.Generic;

namespace kairo.unity.util
{
	public static class StringUtil
	{
		public static string[] Split(string src, string separator) { return Split(src, separator, false, false, false); }

		/** Splits at every separator, keeping empty fields unless removeEmpty; trim trims each field. */
		public static string[] Split(string src, string separator, bool trim, bool removeEmpty, bool reserved)
		{
			if (src == null) return new string[0];
			var parts = new List<string>(src.Split(separator));
			var result = new List<string>();
			foreach (string p in parts)
			{
				string t = trim ? p.Trim() : p;
				if (removeEmpty && t.Length == 0) continue;
				result.Add(t);
			}
			return result.ToArray();
		}

		/** Puts arg in place of the placeholder <0>. */
		public static string Replace(string text, string arg) { return ReplaceArgs(text, arg); }

		public static string Replace(string text, string from, string to)
		{
			return text == null ? null : text.Replace(from, to ?? "");
		}

		/**
		 * Puts the arguments in place of the placeholders <0>, <1>...; the arguments are taken in order,
		 * each string argument split at tabs ("a\tb" fills <0> and <1>).
		 */
		public static string ReplaceArgs(string text, params object[] args)
		{
			if (text == null || args == null) return text;
			var parts = new List<string>();
			foreach (object a in args)
			{
				if (a is string s) parts.AddRange(s.Split('\t'));
				else parts.Add(java.lang.JString.ValueOf(a));
			}
			for (int i = 0; i < parts.Count; i++) text = text.Replace("<" + i + ">", parts[i]);
			return text;
		}

		/** Pads s on the left with fill up to length characters. */
		public static string FormatString(string s, int length, char fill) { return (s ?? "").PadLeft(length, fill); }
		public static string FormatString(string s, int length) { return FormatString(s, length, ' '); }

		/** The lines of a UTF-8 text file in the archive, without empty lines; null when the file is missing. */
		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			byte[] data = jar == null ? null : jar.GetData(name);
			if (data == null) return null;
			string text = new System.Text.UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
			var lines = new List<string>();
			foreach (string line in text.Split('\n'))
			{
				string l = line.TrimEnd('\r');
				if (l.Length > 0) lines.Add(l);
			}
			return lines.ToArray();
		}
	}
}
