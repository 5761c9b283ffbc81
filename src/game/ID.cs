namespace game
{
	// Chip model ids of the buildings the code names.
	public enum ID
	{
		LAB = 204,
		NEOLAB = 1204,
		HRDLAB = 2204,
	}
}
