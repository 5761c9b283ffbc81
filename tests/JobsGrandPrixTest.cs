using Xunit;

namespace tests
{
	/// <summary>J23-J25 for a grand prix: entered from the GP tab, its round starts when the countdown runs out.</summary>
	public class JobsGrandPrixTest
	{
		[Fact]
		public void EnteredGrandPrixRunsItsRoundsByTheCountdownToTheSeasonEnd()
		{
			using (Play play = Play.Team())
			{
				dynamic app = play.AppData;
				// main menu -> race list -> GP tab -> Japan GP -> enter -> yes; then the news closes
				play.EntryList();
				play.Run("tap 118 149", "wait 10");
				Assert.Contains("ｸﾞﾗﾝﾌﾟﾘに参加する", play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10"));
				Assert.Contains("ｴﾝﾄﾘｰします", play.Run("tap 120 282", "wait 10"));
				play.Run("tap 72 238", "wait 30", "key ENTER", "wait 20", "tap 120 269", "wait 20");
				Assert.Equal(7, (int)app.save_.ints[23]);
				Assert.Equal(-1, (int)app.save_.ints[24]);
				dynamic gp = app.entryData_[7];
				// the race list's programme tab shows the GP's chart; RIGHT, as DOWN, goes to the next round
				play.EntryList();
				Assert.Contains("第  1戦", play.Run("key RIGHT", "wait 10", "key ENTER", "wait 20"));
				Assert.Contains("第  2戦", play.Run("key RIGHT", "wait 10"));
				Assert.Contains("最終戦", play.Run("key DOWN", "wait 10"));
				play.Run("tap 210 410", "wait 20");
				for (int round = 0; round < 3; round++)
				{
					// the car comes back fit from the repair (its own job, J15)
					dynamic car = app.garage_[0];
					car.ChangeState((int)play.Type("game.Car").GetField("OWN").GetValue(null));
					car.durability_ = car.GetSpeck(0, true, true);
					// the round's countdown runs out: its race-ready screen comes up by itself
					app.save_.lngs[3] += 600000L;
					Assert.Contains(round == 2 ? "ファイナルレースに出発" : "出発する", play.Run("wait 10"));
					Assert.Equal(7, (int)app.save_.ints[24]);
					play.RunToFactory("tap 120 269", "wait 5", "tap 120 269", "wait 200");
					play.CloseTalk(10);
					Assert.Equal(-1, (int)app.save_.ints[24]);
					Assert.Equal(round < 2 ? round + 1 : 0, (int)gp.nextCircuit_);
				}
				// the final settled the season: the entry is over and its place recorded
				Assert.Equal(-1, (int)app.save_.ints[23]);
				Assert.NotEqual(-1, (int)gp.highRank_);
			}
		}
	}
}
