// Stand-in for the platform's share sheet: the share is logged and reported done at once.
namespace kairo.unity
{
	public static class SNSShareUtil
	{
		public static void ShareScreenshot(string text, string imagePath, System.Action onShared)
		{
			kairo.unity.util.Log.Info("[share] " + text);
			if (onShared != null) onShared();
		}
	}
}
