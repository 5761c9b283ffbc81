/*
 * Joins path segments with slashes and sends them as one page view, with a property id, to the
 * library tracker; TrackPageView always uses the class's own fixed id.
 */
using kairo.unity.analytics;

namespace   analytics{

	/**  
 * Analytticsを送信する.  
 */  
	public class AnalyticsTracker
	{
		private const string PROPERTY_ID = "YOUR_PROPERTY_ID";

		public AnalyticsTracker ()
		{
		}
		
		//------------
		// Analytics
		//------------
		public static void TrackPageView(bool packageName, params string[] p){
			TrackPageViewId(packageName, PROPERTY_ID, p);
		}
		
		public static void TrackPageViewId(bool packageName, string id, params string[] p){
			string str = string.Empty;
			// Segments ("race", "result") become "race/result", and no segments give an empty
			// path.
			for(int i=0; i<p.Length; i++){
				if( i != 0 ) str+=("/");
				str+=(p[i]);
			}

			kairo.unity.analytics.AnalyticsTracker.TrackPageView(packageName, id, str);
		}
		
		public static void DispatchPageView(){
		}
	}

}
