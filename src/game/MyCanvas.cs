/* The game's canvas: the framework canvas with the game's key names. */
namespace game
{
	public class MyCanvas : kairo.unity.ui.Canvas
	{
		public const int KEY_C = KEY_ENTER;
		public const int KEY_UP = KEY_AROW_UP;
		public const int KEY_DOWN = KEY_AROW_DOWN;
		public const int KEY_LT = KEY_AROW_LEFT;
		public const int KEY_RT = KEY_AROW_RIGHT;
	}
}
