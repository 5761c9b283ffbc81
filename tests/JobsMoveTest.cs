using Xunit;

namespace tests
{
	/// <summary>The move to the next factory (RoomLevelUp) at team rank 4, from the rank-up screen.</summary>
	public class JobsMoveTest
	{
		[Fact]
		public void RankFourMovesTheFactoryAndKeepsTheBuildings()
		{
			string screen;
			long money;
			string save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
			using (Play play = Play.Factory(save))
			{
				// Build menu, tab 貯蔵, a tree placed on the lot.
				play.Run("tap 30 410", "wait 5", "tap 30 15", "wait 5", "tap 120 122", "wait 3", "tap 120 122", "wait 5",
					"tap 60 150", "wait 3", "tap 60 150", "wait 10");
				play.CloseTalks(10);
				play.Run("tap 150 106", "wait 10", "tap 150 106", "wait 10", "key BACK", "wait 5", "key BACK", "wait 5");
				// Tab 施設, 回収所 placed (a site the carpenter builds).
				play.Run("tap 30 410", "wait 5", "tap 30 15", "wait 5", "tap 170 122", "wait 3", "tap 170 122", "wait 5",
					"tap 60 150", "wait 3", "tap 60 150", "wait 10", "tap 180 151", "wait 10", "tap 180 151", "wait 10", "key BACK", "wait 5");
				Assert.Equal(1, (int)play.AppData.mapFactory_.modelBuildings_[202].Count);
				int trees = play.Chips(8), buildings = (int)play.AppData.mapFactory_.buildings_.Size();
				Assert.Equal(1, trees);
				// Three rank-ups (1 -> 4): three rank-up screens; the first one confirmed moves the team.
				play.AppData.AddRankPoint(100);
				play.AppData.AddRankPoint(200);
				play.AppData.AddRankPoint(300);
				Assert.Equal(0, (int)play.AppData.save_.ints[40]);
				screen = play.Run("wait 30", "key ENTER", "wait 20", "key ENTER", "wait 20");
				Assert.Contains("お引", screen);
				Assert.Equal(1, (int)play.AppData.save_.ints[40]);
				Assert.Equal(2, (int)play.AppData.groups_.Length);
				Assert.Equal(10, (int)play.AppData.GetCarMax());
				Assert.Equal(trees, play.Chips(8));
				Assert.Equal(1, (int)play.AppData.mapFactory_.modelBuildings_[202].Count);
				Assert.Equal(buildings, (int)play.AppData.mapFactory_.buildings_.Size());
				// the team history records each rank reached (1 -> 2, 3, 4)
				dynamic ranks = play.AppData.history_.records_[0];
				Assert.Equal(3, (int)ranks.Count);
				Assert.Equal(4, (int)ranks[2].args_[0]);
				dynamic moves = play.AppData.history_.records_[1];
				Assert.Equal(1, (int)moves.Count);
				Assert.Equal(1, (int)moves[0].args_[0]);
				// The talk, the gift and the other rank-up screens close; rank 5 does not move again.
				for (int i = 0; i < 6; i++) screen += play.Run("key ENTER", "wait 25");
				play.AppData.AddRankPoint(400);
				// the rank-up screen (121) shows the old rank and the new one
				Assert.Equal(4, (int)play.AppData.GetSubForm(121).value1_);
				Assert.Equal(5, (int)play.AppData.GetSubForm(121).value2_);
				screen += play.Run("wait 30", "key ENTER", "wait 20", "key ENTER", "wait 20");
				Assert.Contains("ﾁｰﾑのﾗﾝｸが上がりました!!", screen);
				Assert.Equal(5, (int)play.AppData.save_.ints[53]);
				Assert.Equal(1, (int)play.AppData.save_.ints[40]);
				// the rank-up talks (events 412, 413) close too
				dynamic forms = play.Forms;
				for (int i = 0; i < 10 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key ENTER", "wait 20");
				// System menu, save.
				money = play.Money();
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
			}
			using (Play play = new Play(save))
			{
				// つづきから: the moved factory comes back.
				screen = play.Run("wait 5", "tap 100 125", "wait 40");
				Assert.Contains(money.ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "円", screen);
				Assert.Equal(5, (int)play.AppData.save_.ints[53]);
				Assert.Equal(1, (int)play.AppData.save_.ints[40]);
				Assert.Equal(2, (int)play.AppData.groups_.Length);
				Assert.Equal(1, (int)play.AppData.mapFactory_.modelBuildings_[202].Count);
				Assert.Equal(1, (int)play.AppData.history_.records_[1].Count);
			}
		}
	}
}
