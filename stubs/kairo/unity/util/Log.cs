// Stand-in for the maker's framework: the debug log, written to the standard error stream.
namespace kairo.unity.util
{
	public static class Log
	{
		public static void Info(object message) { Info(message, null); }

		public static void Info(object message, object detail)
		{
			lock (typeof(Log))
			{
				System.Console.Error.WriteLine("[log] " + message + (detail != null ? " " + detail : ""));
			}
		}
	}
}
