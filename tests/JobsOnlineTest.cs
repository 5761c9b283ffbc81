using Xunit;

namespace tests
{
	/// <summary>The jobs that go to the outside services: billing, ads, server (match races, ranking, friends, share).</summary>
	public class JobsOnlineTest
	{
		[Fact]
		public void BuyMedalsEndsUnpaidWithErrorScreen()
		{
			using (Play play = Play.Factory())
			{
				long medals = (long)play.AppData.GetMedal();
				// Shop panel tab, treasure shop, the 100-medal pack, the real-money talks, "買いに行く".
				string screen = play.Run("tap 247 183", "wait 40");
				screen = play.Tap(screen, 35, 2, 1, 20) + play.CloseTalks(10);
				play.Tap(screen, 11, 131072, 2);
				// The three real-money talks are read first, in the order pushed, then the buy screen.
				foreach (string talk in new[] { "お目が高い", "現実のお金", "保護者の方" })
				{
					dynamic top = play.Forms.GetTopForm();
					Assert.Equal(0, (int)top.type_);
					// the shop's own clerk speaks (talk 291's speaker)
					Assert.Equal(8, (int)top.humanCharaIndex_);
					Assert.Contains(talk, (string)top.textAry_[0]);
					screen = play.Run("key ENTER", "wait 10");
				}
				Assert.Contains("アイテムの購入", screen);
				screen = play.Tap(screen, 3, 131073, 2);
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
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				long medals = (long)app.GetMedal();
				// The truck comes after five races; here it is called at once.
				Assert.True((bool)app.frmGame_.AppearChindon());
				play.Run("wait 2");
				dynamic form = app.frmGame_;
				dynamic truck = app.humans_[4].ElementAt(0);
				// The camera is turned to it, as a drag would; the truck drives on, so a missed tap is tried again.
				int forms = (int)form.formMan_.GetFormsNum();
				string screen = "";
				for (int i = 0; i < 3 && (int)form.formMan_.GetFormsNum() == forms; i++)
				{
					form.camX_ = (int)truck.x_ - 120;
					form.camY_ = (int)truck.y_ - 180;
					int x = ((int)truck.x_ - (int)form.camX_) * (int)form.scale_ / 100;
					int y = ((int)truck.y_ - 15 - (int)form.camY_) * (int)form.scale_ / 100 + 30;
					screen += play.Run("tap " + x + " " + y, "wait 10");
				}
				screen += play.Run("key ENTER", "wait 10");
				Assert.Contains("広告を見てメダルをGET!!", screen);
				screen = play.Run("key ENTER", "wait 30", "key ENTER", "wait 10", "key ENTER", "wait 10");
				// the ad's thanks: 466, or 467 when a draw ends the truck's ads
				Assert.True((bool)app.CheckAlreadyEvent(466) || (bool)app.CheckAlreadyEvent(467));
				Assert.True((long)app.GetMedal() > medals);
			}
		}

		/// <summary>Main menu (soft key 1), then a main-menu row and a sub-menu row.</summary>
		private static string Menu(Play play, int row, int subRow)
		{
			string screen = play.Run("tap 30 410", "wait 20");
			screen = play.Tap(screen, 8, 131072 + row, 1, 20);
			return subRow < 0 ? screen : play.Tap(screen, 9, 131072 + subRow, 1, 20);
		}

		[Fact]
		public void PlayPointsRegisterToNetRanking()
		{
			using (Play play = Play.Factory())
			{
				// With no money and no car type a new team (rank 1) has no play points: the game refuses to register them.
				foreach (dynamic c in play.AppData.carData_) if (c != null) c.acquired_ = false;
				play.AppData.save_.lngs[0] = 0L;
				string screen = Menu(play, 3, 5);
				Assert.Contains("ﾌﾟﾚｲﾎﾟｲﾝﾄ", screen);
				screen = play.Run("key ENTER", "wait 10");
				Assert.Contains("0Pは登録できません。", screen);
				play.Run("key ENTER", "wait 5", "tap 210 410", "wait 10");
				// Two rank-ups later the rank row counts rank 3 (300 points) and the points go to the server's ranking.
				play.AppData.AddRankPoint(100);
				play.AppData.AddRankPoint(200);
				dynamic forms = play.Forms;
				for (int i = 0; i < 10 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key ENTER", "wait 20");
				screen = Menu(play, 3, 5);
				Assert.Contains("(8,116) ﾗﾝｸ", screen);
				Assert.Contains("(139,116) 3", screen);
				Assert.Contains("(193,116) 300pt", screen);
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
			using (Play play = Play.Factory())
			{
				long medals = (long)play.AppData.GetMedal();
				// The share button of the main menu: the first tap explains, the next shares.
				string menu = play.Run("tap 30 410", "wait 20");
				Assert.Contains("スクリーンショットを", play.Tap(menu, 58, 0, 1, 20));
				play.CloseTalks(10);
				string screen = play.Tap(menu, 58, 0, 1, 30);
				Assert.Contains("シェアしてくれてありがとう!", screen);
				Assert.Contains("メダル5枚をどうぞ!", play.Run("key ENTER", "wait 10"));
				play.Run("key ENTER", "wait 10");
				Assert.Equal(medals + 5, (long)play.AppData.GetMedal());
				// A second share the same day gives nothing.
				screen = play.Run("tap 30 410", "wait 20");
				screen = play.Tap(screen, 58, 0, 1, 30);
				Assert.DoesNotContain("シェアしてくれてありがとう!", screen);
				Assert.Equal(medals + 5, (long)play.AppData.GetMedal());
			}
		}

		/// <summary>The free driver in group 1, then the entry list's match tab (the first search is free); returns its screen.</summary>
		private static string MatchTab(Play play)
		{
			play.AddFreeDriver();
			play.EntryList();
			return play.Run("tap 180 149", "wait 20");
		}

		/// <summary>From the race-ready screen: the car made that many times faster (4: fast enough to win), departed, raced and pressed on to the factory.</summary>
		private static string WinRace(Play play, int speed = 4)
		{
			for (int i = 1; i < 4; i++) play.AppData.garage_[0].speck_[i] *= speed;
			play.Run("tap 120 269", "wait 5");
			play.CloseTalks(5);
			string screen = play.Run("tap 120 269", "wait 200");
			dynamic forms = play.Forms;
			for (int i = 0; i < 60 && (int)forms.GetCurrentForm().GetId() != 3; i++) screen += play.Run("key ENTER", "wait 60");
			return screen;
		}

		[Fact]
		public void RivalRaceWinClosesItsResultAndEndsTheRival()
		{
			using (Play play = Play.Factory())
			{
				// The rival entry (first row of the match tab), won with a fast car; the result screen 150 closes on enter.
				MatchTab(play);
				play.Run("tap 120 163", "wait 3", "tap 120 163", "wait 30", "key ENTER", "wait 20");
				string screen = WinRace(play);
				dynamic forms = play.Forms;
				Assert.Contains("勝利しました!!", screen);
				Assert.Equal(4, (int)play.AppData.entryData_[15].state_);
				for (int i = 0; i < forms.GetFormsNum(); i++) Assert.NotEqual(150, (int)(forms.GetForm(i).GetId() == 5 ? forms.GetForm(i).type_ : -1));
			}
		}

		[Fact]
		public void NewMatchSearchCostsMoney()
		{
			using (Play play = Play.Factory())
			{
				MatchTab(play);
				long money = (long)play.AppData.save_.lngs[0];
				// The last row searches again for 500.
				string screen = play.Run("key DOWN", "wait 3", "key DOWN", "wait 3", "key DOWN", "wait 3", "key DOWN", "wait 3", "key ENTER", "wait 20");
				Assert.Equal(money - 500, (long)play.AppData.save_.lngs[0]);
				Assert.Equal(3, (int)play.AppData.frmGame_.formMan_.GetTopForm().matchRaceTeams_.Count);
				play.AppData.save_.lngs[0] = 100L;
				screen = play.Run("key DOWN", "wait 3", "key DOWN", "wait 3", "key DOWN", "wait 3", "key DOWN", "wait 3", "key ENTER", "wait 20");
				// The shortage dialog (item 0, 500) instead of a search.
				Assert.Contains("メッセージ", screen);
				Assert.Equal(500, (int)play.AppData.frmGame_.formMan_.GetTopForm().dialogExtension_[1]);
				Assert.Equal(100L, (long)play.AppData.save_.lngs[0]);
			}
		}

		/// <summary>The other player: on a new machine-local server folder, its team registers its play points.
		/// Its friend id; the server folder and its save folder.</summary>
		private static int RegisterRival(out string server, out string save)
		{
			server = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-server-" + System.Guid.NewGuid());
			using (Play play = Play.Factory(null, server, "Rival Team"))
			{
				Menu(play, 3, 5);
				Assert.Contains("スコアを登録しました", play.Run("key ENTER", "wait 20"));
				save = play.save_;
				return (int)((dynamic)play.Type("system.KairoService").GetMethod("GetInstance").Invoke(null, null)).GetFriendIdInt();
			}
		}

		[Fact]
		public void FriendIsAnotherPlayerOnTheLocalServer()
		{
			string server, otherSave;
			int other = RegisterRival(out server, out otherSave);
			int gender, career;
			using (Play play = Play.Factory(null, server))
			{
				gender = (int)play.AppData.owner_.gender_;
				career = (int)play.AppData.owner_.career_;
				string screen = Menu(play, 4, 3);
				Assert.Contains("フレンドID 100,000,002", screen);
				Assert.Contains("フレンドはいません", screen);
				// An id no player has is refused with the game's message; the other player's id is added.
				Assert.Contains("フレンドIDが見つかりません", play.Run("text 100000099", "key ENTER", "wait 10"));
				play.Run("key ENTER", "wait 10");
				screen = play.Run("text " + other, "key ENTER", "wait 10");
				Assert.Contains("Rival Team (" + other + ")", screen);
				Assert.DoesNotContain("フレンドはいません", screen);
				Assert.Equal("Rival Team", (string)((dynamic)play.Type("game.friend.GameFriendManager").GetMethod("GetInstance").Invoke(null, null)).Get(other).name_);
			}
			// The friendship is both ways: on its next start the other player gets the new friend's orb, and the server
			// answers for this team (which never raced nor registered) with its name, rank and owner.
			using (Play play = new Play(otherSave, server))
			{
				Assert.Contains("オーブの獲得", play.Run("wait 5", "tap 100 125", "wait 60"));
				Assert.Equal(1, (int)((dynamic)play.Type("system.friend.MyFriend").GetMethod("GetInstance").Invoke(null, null)).CgiGetFriendList().Size());
				dynamic friend = ((dynamic)play.Type("game.friend.GameFriendManager").GetMethod("GetInstance").Invoke(null, null)).Get(100000002);
				Assert.Equal("Test Racing", (string)friend.name_);
				Assert.Equal(1, (int)friend.rank_);
				Assert.Equal(gender, (int)friend.owner_.gender_);
				Assert.Equal(career, (int)friend.owner_.career_);
			}
		}
		[Fact]
		public void MatchSearchFindsAPlayerWhoSeesTheAttackAfterASync()
		{
			string server, otherSave;
			RegisterRival(out server, out otherSave);
			int me;
			using (Play play = Play.Factory(null, server))
			{
				me = (int)((dynamic)play.Type("system.KairoService").GetMethod("GetInstance").Invoke(null, null)).GetFriendIdInt();
				// The match tab's first search: the other player comes first after the rival (money 1000 + 0 points).
				Assert.Contains("(134,206) 1,000円", MatchTab(play));
				// Its entry form, the race-ready screen; won with a fast car.
				string screen = play.Run("tap 120 203", "wait 3", "tap 120 203", "wait 30");
				Assert.Contains("ﾏｯﾁﾚｰｽ ｴﾝﾄﾘｰ", screen);
				Assert.Contains("Rival Team", screen);
				Assert.Contains("出場者の登録", play.Run("key ENTER", "wait 20"));
				screen = WinRace(play);
				Assert.Contains("勝利しました", screen);
				int points = (int)play.AppData.save_.ints[82];
				Assert.True(points > 0);
				Assert.Equal(1, (int)play.AppData.matchLog_[1].Count);
				Assert.Equal(points, (int)play.AppData.matchLog_[1][0].myScore_);
				// Back in the factory the sync thread sends the result.
				play.CloseTalk(10);
				// the league's first prize, grain (event 447), brings the top bar's grain gauge
				Assert.Contains("(90,30) 100/500", play.Run("wait 5"));
				Assert.False((bool)play.AppData.IsSendMatch());
				play.Run("wait 80");                        // the news of a race found after the first one
				play.CloseForms(10);
				// The league bar opens the match log, then its ranking page.
				screen = play.Run("wait 30", "tap 25 37", "wait 40");
				Assert.Contains("+" + points + "pt", screen);
				screen = play.Run("key RIGHT", "wait 20");
				Assert.Contains("Test Racing", screen);
				Assert.Contains(points + "pt", screen);
			}
			// The attacked player continues its game: the first sync fetches the attack as a defence log.
			using (Play play = new Play(otherSave, server))
			{
				play.Run("wait 5", "tap 120 126", "wait 40");
				Assert.Equal(1, (int)play.AppData.matchLog_[0].Count);
				Assert.Equal(me, (int)play.AppData.matchLog_[0][0].vsFriendid_);
			}
		}
	
		[Fact]
		public void MatchLostListsTheLoserBehindTheWinnersTime()
		{
			string server, otherSave;
			RegisterRival(out server, out otherSave);
			using (Play play = Play.Factory(null, server))
			{
				MatchTab(play);
				play.Run("tap 120 203", "wait 3", "tap 120 203", "wait 30", "key ENTER", "wait 20");
				// The car as it is: the other player wins; under 対戦結果 the list keeps the final's times (not the qualifying's), the loser behind.
				string screen = WinRace(play, 1);
				Assert.Contains("敗北しました", screen);
				System.Func<string, System.TimeSpan> time = row => System.TimeSpan.ParseExact(screen.Substring(screen.LastIndexOf(row) + row.Length, 7), @"m\:ss\.ff", null);
				Assert.True(time("(170,220) ") > time("(170,204) "));
			}
		}

		[Fact]
		public void NewFriendGivesAnOrbForTheOrbBonus()
		{
			string server, otherSave;
			int other = RegisterRival(out server, out otherSave);
			using (Play play = Play.Factory(null, server))
			{
				dynamic app = play.AppData;
				// Office menu, orb bonus (its talk first): with no orb the hole can't be filled.
				Menu(play, 3, 4);
				string screen = play.Run("key ENTER", "wait 10", "key ENTER", "wait 10", "key ENTER", "wait 10");
				Assert.Contains("オーブAがありません", screen);
				play.Run("tap 210 410", "wait 10");
				// A new friend (added as on the friend screen): in the factory its orb (10 points of one kind) is shown and kept.
				((dynamic)play.Type("system.friend.MyFriend").GetMethod("GetInstance").Invoke(null, null)).CgiAddFriend(other);
				Assert.Contains("オーブを1個", play.Run("wait 40"));
				int kind = 0;
				while ((int)app.save_.ints[101 + kind] != 10) kind++;
				// Closing the gain screen the first time (event 417) marks the orb bonus menu (guide 23); opening it clears the mark.
				Assert.Contains("オーブはオーブボーナスに", play.Run("tap 120 350", "wait 10"));
				play.CloseTalks(10);
				Assert.True((bool)app.IsTouchGuideVisible(23));
				// The orb goes into a hole of its kind: the speed bonus goes up.
				Menu(play, 3, 4);
				Assert.False((bool)app.IsTouchGuideVisible(23));
				int hole = System.Array.IndexOf((int[])app.aubBonusData_[0].aubs_, kind);
				app.frmGame_.formMan_.GetTopForm().selects_[1] = hole;
				screen = play.Run("key ENTER", "wait 10");
				Assert.True((bool)app.aubBonusData_[0].setup_[hole]);
				Assert.Equal(0, (int)app.save_.ints[101 + kind]);
				Assert.DoesNotContain("最高速</co> + 0.0%", screen);
			}
		}
}
}
