namespace data
{
	/** Column keys of the car master values read through AppData.GetData(carId, NUM). */
	public static class CarMSTData
	{
		public const int NUM = 2;
		public const int ADD_RATIO = 1;
	}
}
