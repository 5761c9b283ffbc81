// Stand-in for the maker's framework: where an object sits in a BspMap (its map, cells and insertion order).
namespace kfw.bsp
{
	public class BspKey
	{
		internal object map_;
		internal long order_;
		internal float x_, y_, w_, h_;
		internal int cx0_, cy0_, cx1_, cy1_;
	}
}
