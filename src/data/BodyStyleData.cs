/* A body style (GT, sports, racing, rally). Row: id, name, icon, masterly skill, short name, level limit. */
namespace data
{
	public class BodyStyleData : LevelData
	{
		public string omit_;
		public int masterly_;

		public BodyStyleData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			icon_ = t.Int();
			masterly_ = t.Int();
			omit_ = t.Str(name_);
			levelLimit_ = t.Int(50);
		}
	}
}
