namespace game
{
public partial class Human
{
	public const int ST_MED_WAIT = 6;
	public const int ST_MED_ASSIST_WAIT = 7;
	public const int ST_BIG_MACHINE = 8;
	public const int HUMAN_TYPE_BASE = 6;
	public const int HUMAN_TYPE_ENGINE_MACHINE = 1;
	public const int HUMAN_INDEX_ENGINE_MACHINE_OFFSET = 1000;
	public const int NORTH = 0;
	public const int NORTH_EAST = 1;
	public const int SOUTH = 2;
	public const int CAR_L = 5;

	public static class TEAM
	{
		public const int HOME = 0;
	}
}
}
