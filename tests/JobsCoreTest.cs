using System;
using System.IO;
using Xunit;

namespace tests
{
	/// <summary>J2 carry-over: cars and parts flagged in the system save's take tables reach the next new team.</summary>
	public class JobsCoreTest
	{
		[Fact]
		public void CarriedOverCarBecomesTheFirstCarOfTheNextNewTeam()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			using (Play play = new Play(save))
			{
				play.Run("wait 5", "tap 118 222", "wait 5");
				dynamic app = play.AppData;
				app.takeCars_[3][0] = 1;
				app.takeCars_[5][0] = 1;
				app.takeParts_[2][0] = 1;
				app.SaveTakeData();
			}
			using (Play play = new Play(save))
			{
				// the take tables come back from the system save; with a car to carry over the owner page comes first
				Assert.Equal(1, (int)play.AppData.takeCars_[5][0]);
				Assert.Equal(1, (int)play.AppData.takeParts_[2][0]);
				string owner = play.Run("wait 5", "tap 120 128", "wait 5");
				Assert.Contains("ﾁｰﾑｵｰﾅｰの登録", owner);
				Assert.DoesNotContain("ﾚｰｼﾝｸﾞﾁｰﾑの登録", owner);
				// back to the team page; "next" with no name opens the name panel first (the game's own check)
				Assert.Contains("ﾚｰｼﾝｸﾞﾁｰﾑの登録", play.Run("tap 210 410", "wait 5"));
				play.Run("text Carry Racing", "tap 120 274", "wait 3", "tap 120 274", "wait 5", "tap 120 301", "wait 30");
				dynamic app = play.AppData;
				Assert.Equal("Carry Racing", (string)app.save_.strs[0]);
				Assert.Equal(1, (int)app.garage_.Count);
				Assert.Equal(3, (int)app.garage_[0].base_);
			}
		}
	}
}
