// Stand-in for the maker's HTTP client: there is no network, so every request fails with an error text.
namespace kairo.unity.io
{
	public static class Http
	{
		private static string errorText_;

		/** Never sends anything; returns null and sets the error text. */
		public static byte[] Connect(string url, byte[] data, bool post)
		{
			errorText_ = "offline";
			return null;
		}

		public static string GetErrorText() { return errorText_; }
		public static void Interrupt() { }
	}
}
