// Stand-in for the maker's Java layer: java.lang.Integer.
namespace java.lang
{
	public class JInteger
	{
		private readonly int value_;
		public JInteger(int value) { value_ = value; }
		public int IntValue() { return value_; }
		/// <summary>
		/// Surrounding whitespace is accepted here, while Java's parseInt throws on it.
		/// </summary>
		public static int ParseInt(string s) { return int.Parse(s.Trim(), System.Globalization.CultureInfo.InvariantCulture); }
		public override bool Equals(object o) { return o is JInteger i && i.value_ == value_; }
		public override int GetHashCode() { return value_; }
		public override string ToString() { return value_.ToString(); }
	}
}
