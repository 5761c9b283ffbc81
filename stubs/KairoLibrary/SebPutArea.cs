// Stand-in for the maker's framework: which part of a sprite a touch area covers.
namespace KairoLibrary
{
	public static class SebPutArea
	{
		public const int TOUCH_ALL = 0;
		public const int TOUCH_LEFT = 1;
		public const int TOUCH_RIGHT = 2;
	}
}
