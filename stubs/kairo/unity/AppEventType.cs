// Stand-in for the maker's framework: the kinds of application events.
namespace kairo.unity
{
	public enum AppEventType
	{
		SOFT_STOP = 1,
		BACKGROUND_STOP = 2,
		HOME_STOP = 3,
		TASK_KILL = 4,
		JUST_SECOND = 5,
		RESUME = 6,
	}
}
