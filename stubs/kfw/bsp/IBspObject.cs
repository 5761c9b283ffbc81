// Stand-in for the maker's framework: an object kept in a BspMap, by its bounding circle.
namespace kfw.bsp
{
	public interface IBspObject
	{
		void SetBspKey(BspKey key);
		BspKey GetBspKey();
		float GetBoundingCircleX();
		float GetBoundingCircleY();
		float GetHitRadius();
	}
}
