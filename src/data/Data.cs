namespace data
{
	/** A row of numeric values read by column key. */
	public class Data
	{
		public double[] values_;

		public Data(params double[] values)
		{
			values_ = values;
		}

		public double getDouble(int key)
		{
			return key >= 0 && key < values_.Length ? values_[key] : 0;
		}
	}
}
