namespace game
{
public partial class Human
{
	public const int ST_MED_WAIT = 6;
	public const int ST_MED_ASSIST_WAIT = 7;
	public const int ST_BIG_MACHINE = 8;
	public const int HUMAN_TYPE_BASE = 0;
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

	/// <summary>A race step: the experience gained (AcquireExp) goes to the race's total and the balloon, shown 60 frames.</summary>
	public void UpdateAcquireExp()
	{
		if (acquireExpFrame_ <= 0)
		{
			return;
		}
		acquireExp_ += acquireExpAdd_;
		acquireExpTotal_ += acquireExpAdd_;
		acquireExpAdd_ = 0;
		acquireExpFrame_ = acquireExpFrame_ >= 60 ? 0 : acquireExpFrame_ + 1;
	}
}
}
