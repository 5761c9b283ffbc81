// Stand-in for the maker's framework: the wall clock in milliseconds.
namespace kairo.unity.util
{
	public static class ClockTime
	{
		public static long GetTime() { return java.lang.JSystem.CurrentTimeMillis(); }
	}
}
