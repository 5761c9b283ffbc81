// Stand-in for the maker's native plugin.
namespace kairo.unity.native
{
	public static class KairoPlugin
	{
		/** Whether the device should draw less; the host draws nothing, so it is not weak. */
		public static bool IsWeakDrawDevice() { return false; }
	}
}
