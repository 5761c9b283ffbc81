namespace game
{
	// Car states the code names (Car.state_).
	public static class CarState
	{
		public const int INIT = 5;
	}
}
