// Stand-in for the maker's Java layer: java.lang.Object.
namespace java.lang
{
	public class Object { }
}
