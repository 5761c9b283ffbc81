// Stand-in for the maker's framework: the list of cross-promotion entries (none on this machine).
using System.Collections.Generic;

namespace kairo.unity.system.lineup.ui
{
	public class LineupManager
	{
		private static readonly LineupManager instance_ = new LineupManager();
		private readonly List<LineupData> lineups_ = new List<LineupData>();

		public static LineupManager GetInstance() { return instance_; }
		public List<LineupData> GetLineups() { return lineups_; }
	}
}
