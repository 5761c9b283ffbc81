// Stand-in for the maker's Java layer: java.lang.String methods with Java semantics.
namespace java.lang
{
	public static class StringEx
	{
		public static int Length(string s) { return s == null ? 0 : s.Length; }
		public static char CharAt(string s, int index) { return s[index]; }
		public static string SubstringJ(string s, int begin) { return s.Substring(begin); }
		public static string SubstringJ(string s, int begin, int end) { return s.Substring(begin, end - begin); }
	}
}
