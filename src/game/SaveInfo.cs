namespace game
{
	// Slots of the save the game's own code names (save_.lngs / save_.strs).
	public static class SaveInfo
	{
		public const int IL_BK_MEC_COUNT_TIME = 25;
		public const int ISTR_NEED_APPLY_PURCHASES = 3;
	}
}
