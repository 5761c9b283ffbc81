// Stand-in for the maker's framework: which surface is shown now.
namespace kairo.unity.surface
{
	public static class SurfaceManagerBase
	{
		public static SurfaceBase CurrentSurface;
	}
}
