/* A stock rival for the match race league when no other player is found. Row: id, name, league point, car, driver, flag. */
namespace data
{
	public class OnlineTeamData : BaseData
	{
		public string name_;
		public int leaguePoint_;
		public int car_;
		public int driver_;

		public OnlineTeamData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			leaguePoint_ = t.Int();
			car_ = t.Int();
			driver_ = t.Int();
			flag_ = t.Long();
		}
	}
}
