using Xunit;

namespace tests
{
	public class StartTest
	{
		[Fact]
		public void StartShowsTermsThenTitle()
		{
			using (Play play = new Play())
			{
				string screen = play.Run("wait 30");
				Assert.Contains("同意してスタート", screen);
				screen = play.Run("tap 118 222", "wait 5");
				Assert.Contains("はじめから", screen);
				Assert.Equal(1, (int)play.AppData.sysSave_.ints[23]);
			}
		}
	
		[Fact]
		public void NewGameMakesTeamAndOpensFactory()
		{
			using (Play play = new Play())
			{
				string screen = play.NewGame("Test Racing");
				Assert.Contains(((long)play.AppData.save_.lngs[0]).ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "円", screen);
				Assert.Equal("Test Racing", (string)play.AppData.save_.strs[0]);
				Assert.Equal(1, (int)play.AppData.garage_.Count);
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(play.save_, "game.sav")));
			}
		}
	}
}
