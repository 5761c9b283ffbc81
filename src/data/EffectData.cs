namespace data
{
	/** Slots of an effect record (AppData.AddEffect3D) and effect kinds. */
	public static class EffectData
	{
		public const int ID = 0;
		public const int X = 1;
		public const int Y = 2;
		public const int H = 3;
		public const int WAIT = 4;
		public const int DESTRUCT_SMOKE = 6;
	}
}
