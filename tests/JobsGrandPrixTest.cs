using Xunit;

namespace tests
{
	/// <summary>J23-J25 for a grand prix: entered from the GP tab, its round starts when the countdown runs out.</summary>
	public class JobsGrandPrixTest
	{
		[Fact]
		public void EnteredGrandPrixStartsItsRoundWhenTheCountdownEnds()
		{
			using (Play play = new Play())
			{
				play.NewGame("Test Racing");
				for (int i = 0; i < 10 && play.Run("key ENTER", "wait 3").Contains("会話ウィンドウ"); i++) { }
				play.Run("wait 20");
				play.AppData.groups_[0].Emproy(play.AppData.characters_[1]);
				// main menu -> race list -> GP tab -> Japan GP -> enter -> yes; then the news closes
				play.Run("tap 30 410", "wait 10", "tap 30 40", "wait 10", "tap 118 149", "wait 10");
				Assert.Contains("ｸﾞﾗﾝﾌﾟﾘに参加する", play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10"));
				Assert.Contains("ｴﾝﾄﾘｰします", play.Run("tap 120 282", "wait 10"));
				play.Run("tap 72 238", "wait 30", "key ENTER", "wait 20", "tap 120 269", "wait 20");
				Assert.Equal(7, (int)play.AppData.save_.ints[23]);
				Assert.Equal(-1, (int)play.AppData.save_.ints[24]);
				// ten minutes pass: the first round's race-ready screen comes up by itself
				play.AppData.save_.lngs[3] += 600000L;
				string ready = play.Run("wait 10");
				Assert.Equal(7, (int)play.AppData.save_.ints[24]);
			}
		}
	}
}
