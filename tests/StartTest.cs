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
	}
}
