namespace form
{
	/// <summary>The factory screen's placing states (GameForm.state_): main view, place, road/area, demolish, move.</summary>
	public enum State
	{
		MAIN = 1,
		POINT = 6,
		AREA = 7,
		SELL = 8,
		SIMOKIRI = 9,
	}
}
