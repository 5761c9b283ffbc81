namespace data
{
	/** Sprite banks of resCom_ referred to by name. */
	public static class ResourceCommon
	{
		public const int SEB_ARROW1 = 190;
		public const int SEB_CLOCK = 191;
		public const int SEB_KYAKUSHOKU1 = 192;
	}
}
