/* A special feature a part may carry (0 boost, 1 nitro, 2 experience). Row: id, name, value (%), explain. */
namespace data
{
	public class PartsFeatureData : BaseData
	{
		public string name_;
		public int value_;
		public string explain_;

		public PartsFeatureData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			value_ = t.Int();
			explain_ = t.Str();
		}
	}
}
