// Stand-in for the maker's Java layer: java.lang.String.valueOf.
using System.Globalization;

namespace java.lang
{
	public static class JString
	{
		public static string ValueOf(object o)
		{
			if (o == null) return "null";
			if (o is bool b) return b ? "true" : "false";
			if (o is char[] cs) return new string(cs);
			if (o is float f) return ValueOf(f);
			if (o is double d) return ValueOf(d);
			return System.Convert.ToString(o, CultureInfo.InvariantCulture);
		}
		public static string ValueOf(int v) { return v.ToString(CultureInfo.InvariantCulture); }
		public static string ValueOf(long v) { return v.ToString(CultureInfo.InvariantCulture); }
		public static string ValueOf(char v) { return v.ToString(); }
		public static string ValueOf(bool v) { return v ? "true" : "false"; }
		public static string ValueOf(float v) { return Real(v.ToString(CultureInfo.InvariantCulture)); }
		public static string ValueOf(double v) { return Real(v.ToString(CultureInfo.InvariantCulture)); }

		/// <summary>
		/// From 10^7 upward or below 10^-3 the text differs from Java, which writes such values
		/// like "1.0E7"; .NET never gives that form.
		/// </summary>
		private static string Real(string s)
		{
			return s.IndexOf('.') < 0 && s.IndexOf('E') < 0 && s.IndexOf('N') < 0 && s.IndexOf('I') < 0 ? s + ".0" : s;
		}
	}
}
