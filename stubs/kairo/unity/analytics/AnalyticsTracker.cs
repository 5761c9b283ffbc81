// Stand-in for the analytics SDK: each page view is written to the log.
namespace kairo.unity.analytics
{
	public static class AnalyticsTracker
	{
		public static void TrackPageView(bool packageName, string propertyId, string path)
		{
			kairo.unity.util.Log.Info("[analytics] page view: " + path);
		}
	}
}
