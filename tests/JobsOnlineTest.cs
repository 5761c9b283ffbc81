using System.Text.RegularExpressions;
using Xunit;

namespace tests
{
	/// <summary>The jobs that go to the outside services: billing, ads, server (match races, ranking, friends, share).</summary>
	public class JobsOnlineTest
	{
		/// <summary>New team, the four talks of the first boot.</summary>
		private static Play Start()
		{
			Play play = new Play();
			play.NewGame();
			play.Run("key ENTER", "wait 5", "key ENTER", "wait 5", "key ENTER", "wait 5", "key ENTER", "wait 10");
			return play;
		}

		/// <summary>Taps the middle of the last touch area id/value the screen printed (twice for a list row).</summary>
		private static string Tap(Play play, string screen, int id, int value, int times = 1, int wait = 10)
		{
			MatchCollection m = Regex.Matches(screen, @"\[touch " + id + " " + value + @"\] (-?\d+),(-?\d+) (\d+)\*(\d+)");
			Assert.True(m.Count > 0, "no touch " + id + " " + value);
			GroupCollection g = m[m.Count - 1].Groups;
			string tap = "tap " + (int.Parse(g[1].Value) + int.Parse(g[3].Value) / 2) + " " + (int.Parse(g[2].Value) + int.Parse(g[4].Value) / 2);
			string s = "";
			for (int i = 0; i < times; i++) s += play.Run(tap, "wait " + (i + 1 < times ? 3 : wait));
			return s;
		}

		[Fact]
		public void BuyMedalsEndsUnpaidWithErrorScreen()
		{
			using (Play play = Start())
			{
				long medals = (long)play.AppData.GetMedal();
				// Shop panel tab, treasure shop, the 100-medal pack, the real-money talks, "買いに行く".
				string screen = play.Run("tap 247 183", "wait 40");
				screen = Tap(play, screen, 35, 2, 1, 20);
				screen = Tap(play, screen, 11, 131072, 2);
				Assert.Contains("アイテムの購入", screen);
				screen = Tap(play, screen, 3, 131073, 2);
				Assert.Contains("通信を許可し電波を確認して", screen);
				Assert.Equal(medals, (long)play.AppData.GetMedal());
				// 了解 closes the error; a retry from the buy screen fails the same way.
				screen = play.Run("key ENTER", "wait 5", "key ENTER", "wait 10");
				Assert.Contains("通信を許可し電波を確認して", screen);
				Assert.Equal(medals, (long)play.AppData.GetMedal());
			}
		}

		[Fact]
		public void ParadeTruckAdGivesMedals()
		{
			using (Play play = Start())
			{
				dynamic app = play.AppData;
				long medals = (long)app.GetMedal();
				// The truck comes after five races; here it is called at once.
				Assert.True((bool)app.frmGame_.AppearChindon());
				play.Run("wait 2");
				dynamic form = app.frmGame_;
				dynamic truck = app.humans_[4].ElementAt(0);
				// The camera is turned to it, as a drag would.
				form.camX_ = (int)truck.x_ - 120;
				form.camY_ = (int)truck.y_ - 180;
				int x = ((int)truck.x_ - (int)form.camX_) * (int)form.scale_ / 100;
				int y = ((int)truck.y_ - 15 - (int)form.camY_) * (int)form.scale_ / 100 + 30;
				string screen = play.Run("tap " + x + " " + y, "wait 10", "key ENTER", "wait 10");
				Assert.Contains("広告を見てメダルをGET!!", screen);
				screen = play.Run("key ENTER", "wait 30", "key ENTER", "wait 10", "key ENTER", "wait 10");
				Assert.True((bool)app.CheckAlreadyEvent(466) || (bool)app.CheckAlreadyEvent(467));
				Assert.True((long)app.GetMedal() > medals);
			}
		}

		/// <summary>Main menu (soft key 1), then a main-menu row and a sub-menu row.</summary>
		private static string Menu(Play play, int row, int subRow)
		{
			string screen = play.Run("tap 30 410", "wait 20");
			screen = Tap(play, screen, 8, 131072 + row, 1, 20);
			return subRow < 0 ? screen : Tap(play, screen, 9, 131072 + subRow, 1, 20);
		}

		[Fact]
		public void PlayPointsRegisterToNetRanking()
		{
			using (Play play = Start())
			{
				// A new team has no play points yet: the game refuses to register them.
				string screen = Menu(play, 3, 5);
				Assert.Contains("ﾌﾟﾚｲﾎﾟｲﾝﾄ", screen);
				screen = play.Run("key ENTER", "wait 10");
				Assert.Contains("0Pは登録できません。", screen);
				play.Run("key ENTER", "wait 5", "tap 210 410", "wait 10");
				// Three play periods later the points are positive and go to the server's ranking.
				play.AppData.save_.ints[53] = 3;
				screen = Menu(play, 3, 5);
				screen = play.Run("key ENTER", "wait 20");
				Assert.Contains("スコアを登録しました", screen);
				Assert.Equal((long)play.AppData.GetPlayPoint(), (long)play.AppData.sysSave_.lngs[0]);
				screen = play.Run("key ENTER", "wait 5", "key RIGHT", "wait 3", "key ENTER", "wait 20");
				Assert.Contains("Test Racing", screen);
				Assert.DoesNotContain("登録されたスコアはありません", screen);
			}
		}

		[Fact]
		public void ShareGivesMedalsOncePerDay()
		{
			using (Play play = Start())
			{
				long medals = (long)play.AppData.GetMedal();
				// The share button of the main menu: the first tap explains, the next shares.
				string menu = play.Run("tap 30 410", "wait 20");
				Tap(play, menu, 58, 0, 1, 20);
				string screen = Tap(play, menu, 58, 0, 1, 30);
				Assert.Contains("シェアしてくれてありがとう!", screen);
				Assert.Contains("メダル5枚をどうぞ!", play.Run("key ENTER", "wait 10"));
				play.Run("key ENTER", "wait 10");
				Assert.Equal(medals + 5, (long)play.AppData.GetMedal());
				// A second share the same day gives nothing.
				screen = play.Run("tap 30 410", "wait 20");
				screen = Tap(play, screen, 58, 0, 1, 30);
				Assert.DoesNotContain("シェアしてくれてありがとう!", screen);
				Assert.Equal(medals + 5, (long)play.AppData.GetMedal());
			}
		}

		[Fact]
		public void FriendsShowOwnIdAndNoFriends()
		{
			using (Play play = Start())
			{
				string screen = Menu(play, 4, 3);
				Assert.Contains("フレンドID 100,000,001", screen);
				Assert.Contains("フレンドはいません", screen);
			}
		}
	}
}
