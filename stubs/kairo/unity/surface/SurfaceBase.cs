// Stand-in for the maker's framework: a drawing surface of the game's logical size.
namespace kairo.unity.surface
{
	public class SurfaceBase
	{
		public const int GAME_WIDTH = 240, GAME_HEIGHT = 400;

		public virtual int GetGameWidth() { return GAME_WIDTH; }
		public virtual int GetGameHeight() { return GAME_HEIGHT; }
	}
}
