/*
 * Declares enum constants for three lab variants' model ids, used in casts and comparisons.
 */
namespace game
{
	// コードで名前を使う建物のチップモデルid
	public enum ID
	{
		LAB = 204,
		NEOLAB = 1204,
		HRDLAB = 2204,
	}
}
