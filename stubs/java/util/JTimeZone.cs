// Stand-in for the maker's Java layer: java.util.TimeZone.
namespace java.util
{
	public class JTimeZone
	{
		internal readonly System.TimeZoneInfo info_;
		private JTimeZone(System.TimeZoneInfo info) { info_ = info; }

		/** An unknown or empty id gives the local zone. */
		public static JTimeZone GetTimeZone(string id)
		{
			System.TimeZoneInfo tz = System.TimeZoneInfo.Local;
			if (!string.IsNullOrEmpty(id))
			{
				try { tz = System.TimeZoneInfo.FindSystemTimeZoneById(id); }
				catch (System.Exception) { }
			}
			return new JTimeZone(tz);
		}

		public static JTimeZone GetDefault() { return new JTimeZone(System.TimeZoneInfo.Local); }
	}
}
