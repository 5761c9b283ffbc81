// Stand-in for the maker's framework: an application event (pause, stop, once a second...).
namespace kairo.unity
{
	public class AppEvent
	{
		public AppEventType Type { get; }

		public AppEvent(AppEventType type) { Type = type; }
	}
}
