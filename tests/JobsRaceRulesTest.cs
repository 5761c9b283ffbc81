using Xunit;

namespace tests
{
	/// <summary>Rules the race results rest on.</summary>
	public class JobsRaceRulesTest
	{
		[Fact]
		public void FansPageListsEveryAudienceOfTheRace()
		{
			using (Play play = Play.Team())
			{
				// main menu, "ﾚｰｽ", the beginner cup, depart; then on through the result pages
				play.Run("tap 30 410", "wait 10", "tap 30 40", "wait 10", "tap 100 231", "wait 3", "tap 100 231", "wait 10", "tap 120 303", "wait 10");
				string screen = play.Run("tap 120 269", "wait 5", "tap 120 269", "wait 200");
				for (int i = 0; i < 40 && !screen.Contains("ファンの獲得"); i++) screen += play.Run("key ENTER", "wait 60");
				screen += play.Run("wait 30");
				string fans = screen.Substring(screen.IndexOf("ファンの獲得"));
				// the beginner cup's audiences (entryData.txt): the boy and the girl fans, the cameraman, the reporter, the old gentleman
				Assert.Equal(new[] { 18, 19, 20, 21, 31 }, (int[])play.AppData.entryData_[0].audiences_);
				Assert.Contains("ファンの\n(48,184) 少年", fans);
				Assert.Contains("老紳士", fans);
				foreach (int id in play.AppData.entryData_[0].audiences_)
				{
					string name = play.AppData.characters_[id].name_;
					// each row draws the audience's face, then its name (wrapped after four letters)
					Assert.Contains(name.Length > 4 ? name.Substring(0, 4) : name, fans);
				}
			}
		}

		[Fact]
		public void EstimationOfACourseThatSuitsTheCarBadlySaysItIsHard()
		{
			using (Play play = Play.Team())
			{
				dynamic app = play.AppData;
				dynamic entry = app.entryData_[0];
				dynamic car = app.garage_[0];
				// the estimation talks with the road value set, until the line looked for comes (twenty at most)
				System.Func<int, string, string> estimate = (road, line) =>
				{
					car.speck_[22 + (int)entry.GetRoad(-1)] = road;
					string talks = "";
					for (int i = 0; i < 20 && !talks.Contains(line); i++)
					{
						app.ExecRaceEstimationEvent(entry, entry.GetCircuit(-1), car, app.groups_[0]);
						talks += play.Run("wait 2") + play.CloseTalks(5);
					}
					return talks;
				};
				// a road value under 70 (the race-ready's red balloon, rank 0): the driver finds the course hard, or speaks the plain line
				string screen = estimate(0, "苦手");
				Assert.Contains("このコースは苦手かも", screen);
				Assert.DoesNotContain("相性はばっちり", screen);
				// 70 to 99 (rank 1, the red balloon too): a poor fit of its own words
				screen = estimate(85, "あまり合わない");
				Assert.Contains("このコースはあまり合わないな", screen);
				Assert.DoesNotContain("苦手", screen);
			}
		}

		[Fact]
		public void TheRallyCarFitsTheDesertBetterThanTheFormulaCarAndTheEntryNamesTheRoad()
		{
			using (Play play = Play.Team())
			{
				dynamic app = play.AppData;
				// the desert run (circuit 4) on a sunny day is mostly sand: the rally car (4) fits it better than the formula car (3)
				int speck = 22 + (int)app.circuitData_[4].GetRoad(0);
				Assert.True(app.GetCompatiRank(app.carData_[4].GetSpeck(speck, null, true, false)) > app.GetCompatiRank(app.carData_[3].GetSpeck(speck, null, true, false)));
				// the beginner cup's entry page names its road
				play.EntryList();
				string screen = play.Run("tap 100 231", "wait 3", "tap 100 231", "wait 10");
				Assert.Contains("ターマック", screen);
				Assert.DoesNotContain("吸気", screen);
			}
		}
	}
}
