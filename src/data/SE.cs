namespace data
{
	/** Sound effects played by name (index into resSound_.sound). */
	public enum SE
	{
		GARAGE = 14
	}
}
