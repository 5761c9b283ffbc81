// Stand-in for the maker's Java layer: java.lang.Long.
namespace java.lang
{
	public class JLong
	{
		private readonly long value_;
		public JLong(long value) { value_ = value; }
		public long LongValue() { return value_; }
		public override bool Equals(object o) { return o is JLong l && l.value_ == value_; }
		public override int GetHashCode() { return value_.GetHashCode(); }
		public override string ToString() { return value_.ToString(); }
	}
}
