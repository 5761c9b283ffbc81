// Stand-in for the maker's framework: a string held apart from plain fields; it keeps its value as given.
namespace kairo.unity.util
{
	public class SecureString
	{
		private readonly string value_;
		public SecureString(string value) { value_ = value; }
		public string Get() { return value_; }
		public static string ToString(SecureString s) { return s == null ? null : s.value_; }
		public static explicit operator string(SecureString s) { return ToString(s); }
		public override string ToString() { return value_; }
	}
}
