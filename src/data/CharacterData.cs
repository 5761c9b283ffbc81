namespace data
{
	/** Flag bits of Character rows (Character.flag_). */
	public class CharacterData
	{
		public static class Flag
		{
			public const long Driver = 4L;
			public const long Mechanic = 8L;
		}
	}
}
