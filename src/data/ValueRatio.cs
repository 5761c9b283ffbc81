namespace data
{
	/** Draw weights of the lottery value classes 0..10: higher classes are rarer. */
	public static class ValueRatio
	{
		public enum Type { Car, Parts, Item }

		private static readonly int[] RATIO = { 400, 300, 200, 120, 80, 50, 30, 15, 8, 4, 2 };

		public static int GetRatio(Type type, int value, bool premium)
		{
			if (value < 0 || value >= RATIO.Length)
			{
				return 0;
			}
			int r = RATIO[value];
			return premium && value >= 3 ? r * 2 : r;
		}
	}
}
