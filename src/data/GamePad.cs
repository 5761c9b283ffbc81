namespace data
{
	/** Game pad state; the port is touch only, so the mode is always 0 (no pad). */
	public class GamePad
	{
		private static GamePad instance_;
		private int mode_;

		public static GamePad GetInstance()
		{
			return instance_ ?? (instance_ = new GamePad());
		}

		public int GetMode()
		{
			return mode_;
		}
	}
}
