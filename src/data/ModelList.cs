namespace data
{
	/** ChipModel.type_ values referred to by name. */
	public static class ModelList
	{
		public const int T_FOLIAGE = 1;
	}
}
