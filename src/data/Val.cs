namespace data
{
	/** save_ slots and event ids the factory and race code refer to by name. */
	public static class Val
	{
		// save_.ints
		public const int ROOM_LEVEL = 40;
		public const int GOLD_POINT = 41;
		public const int EVENT_CARECE = 8;
		public const int SPONSOR_BENEFIT_00 = 43;
		public const int SPONSOR_BENEFIT_10 = 44;
		public const int SPONSOR_BENEFIT_11 = 45;
		public const int SPONSOR_BENEFIT_12 = 46;
		public const int SPONSOR_BENEFIT_13 = 47;
		// save_.lngs
		public const int OFFER_TIME = 9;
		// レース評価イベント
		public const int CARECE_04 = 335;
		public const int CARECE_05 = 336;
		public const int CARECE_06 = 337;
		public const int CARECE_07 = 338;
		public const int CARECE_08 = 339;
		public const int CARECE_09 = 340;
		public const int CARECE_10 = 341;
	}
}
