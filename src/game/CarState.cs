/*
 * Gives Car.state_ value 5 a name; Car calls the same value ST_BROKEN.
 */
namespace game
{
	// コードで名前を使う車の状態(Car.state_)
	public static class CarState
	{
		public const int INIT = 5;
	}
}
