using java.io;

namespace record
{
	/** Result of one race: racers_ rows {team, character, time} in finishing order, teams_ rows {team, points, best place}. */
	public class RaceRecord
	{
		public int[][] racers_ = new int[0][];
		public int[][] teams_ = new int[0][];

		public int[] GetTeamRecord(int team)
		{
			foreach (int[] t in teams_)
			{
				if (t[0] == team)
				{
					return t;
				}
			}
			return null;
		}

		public void Serialize(OutputStream os)
		{
			data.Ser.Ints2(os, racers_);
			data.Ser.Ints2(os, teams_);
		}

		public void Deserialize(InputStream s)
		{
			racers_ = data.Ser.Ints2(s);
			teams_ = data.Ser.Ints2(s);
		}
	}
}
