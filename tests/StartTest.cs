using Xunit;

namespace tests
{
	public class StartTest
	{
		[Fact]
		public void StartRunsFrames()
		{
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-start-" + System.Guid.NewGuid());
			host.Player player = new host.Player(dir);
			for (int i = 0; i < 30; i++)
			{
				player.Frame();
			}
			Assert.Equal(30, player.frame_);
		}
	}
}
