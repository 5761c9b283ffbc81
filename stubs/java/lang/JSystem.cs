// Stand-in for the maker's Java layer: java.lang.System.
namespace java.lang
{
	public static class JSystem
	{
		/// <summary>
		/// This reads the host's frame clock, not the wall clock that Java returns.
		/// </summary>
		public static long CurrentTimeMillis() { return kairo.unity.HostBridge.time_; }
		public static void Arraycopy(object src, int srcPos, object dst, int dstPos, int length)
		{
			System.Array.Copy((System.Array)src, srcPos, (System.Array)dst, dstPos, length);
		}
		public static void Gc() { System.GC.Collect(); }
	}
}
