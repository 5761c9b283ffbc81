// Stand-in for the maker's Java layer: java.util.Date (milliseconds since 1970 UTC).
namespace java.util
{
	public class JDate
	{
		private readonly long time_;
		public JDate() { time_ = java.lang.JSystem.CurrentTimeMillis(); }
		public JDate(long time) { time_ = time; }
		public long GetTime() { return time_; }
	}
}
