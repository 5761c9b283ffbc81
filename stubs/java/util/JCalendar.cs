// Stand-in for the maker's Java layer: java.util.Calendar (Gregorian, in a time zone).
namespace java.util
{
	public class JCalendar
	{
		public const int YEAR = 1, MONTH = 2, DATE = 5, DAY_OF_WEEK = 7, HOUR_OF_DAY = 11, MINUTE = 12, SECOND = 13, MILLISECOND = 14;

		private readonly JTimeZone zone_;
		private System.DateTime local_;

		private JCalendar(JTimeZone zone)
		{
			zone_ = zone;
			SetTimeInMillis(java.lang.JSystem.CurrentTimeMillis());
		}

		public static JCalendar GetInstance() { return new JCalendar(JTimeZone.GetDefault()); }
		public static JCalendar GetInstance(JTimeZone zone) { return new JCalendar(zone ?? JTimeZone.GetDefault()); }

		public void SetTime(JDate date) { SetTimeInMillis(date.GetTime()); }
		public JDate GetTime() { return new JDate(GetTimeInMillis()); }

		public void SetTimeInMillis(long millis)
		{
			System.DateTime utc = System.DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime;
			local_ = System.DateTime.SpecifyKind(System.TimeZoneInfo.ConvertTimeFromUtc(utc, zone_.info_), System.DateTimeKind.Unspecified);
		}

		public long GetTimeInMillis()
		{
			System.DateTime utc = System.TimeZoneInfo.ConvertTimeToUtc(local_, zone_.info_);
			return new System.DateTimeOffset(utc, System.TimeSpan.Zero).ToUnixTimeMilliseconds();
		}

		public int Get(int field)
		{
			switch (field)
			{
				case YEAR: return local_.Year;
				case MONTH: return local_.Month - 1;
				case DATE: return local_.Day;
				case DAY_OF_WEEK: return (int)local_.DayOfWeek + 1;
				case HOUR_OF_DAY: return local_.Hour;
				case MINUTE: return local_.Minute;
				case SECOND: return local_.Second;
				case MILLISECOND: return local_.Millisecond;
			}
			// Fields that Java's Calendar supports, such as HOUR, AM_PM or DAY_OF_YEAR, throw
			// here.
			throw new System.ArgumentException("field " + field);
		}

		/** Sets one field; values out of range roll over into the larger fields as in Java's lenient calendar. */
		public void Set(int field, int value)
		{
			System.DateTime d = local_;
			switch (field)
			{
				case YEAR: d = d.AddYears(value - d.Year); break;
				// AddMonths and AddYears clamp the day, so setting MONTH to 1 on January 31 gives
				// February 28 or 29 here. Java's lenient calendar rolls that date on into March,
				// and it does the same for February 29 under a YEAR change.
				case MONTH: d = d.AddMonths(value - (d.Month - 1)); break;
				case DATE: d = d.AddDays(value - d.Day); break;
				case DAY_OF_WEEK: d = d.AddDays(value - ((int)d.DayOfWeek + 1)); break;
				case HOUR_OF_DAY: d = d.AddHours(value - d.Hour); break;
				case MINUTE: d = d.AddMinutes(value - d.Minute); break;
				case SECOND: d = d.AddSeconds(value - d.Second); break;
				case MILLISECOND: d = d.AddMilliseconds(value - d.Millisecond); break;
				default: throw new System.ArgumentException("field " + field);
			}
			local_ = d;
		}
	}
}
