// Stand-in for the maker's framework: an int held apart from plain fields; it keeps its value as given.
namespace kairo.unity.util
{
	public class SecureInt
	{
		private readonly int value_;
		public SecureInt(int value) { value_ = value; }
		public int Get() { return value_; }
		public override string ToString() { return value_.ToString(); }
	}
}
