using Xunit;

namespace tests
{
	/// <summary>J8 facility upgrade / finish-now / list / parking, J9 factory extension, J29 sponsors, as the player drives them.</summary>
	public class JobsFacilityTest
	{
		/// <summary>Main menu "建築", a tab (貯蔵 120, 施設 170), a cell, then the map cell (each twice); the site is finished.</summary>
		private static void Build(Play play, int tabX, int cellX, int cellY, int x, int y)
		{
			Build(play, tabX, new[] { "tap " + cellX + " " + cellY, "wait 3", "tap " + cellX + " " + cellY, "wait 10" }, x, y);
		}

		/// <summary>The tab's facility picked by the steps (taps on a cell, or keys: UP from the first goes round to the last row), placed at (x, y), its build time passed.</summary>
		private static void Build(Play play, int tabX, string[] pick, int x, int y)
		{
			play.Run("tap 30 410", "wait 5", "tap 30 15", "wait 5", "tap " + tabX + " 122", "wait 3", "tap " + tabX + " 122", "wait 5");
			play.Run(pick);
			play.CloseTalks(10);
			play.Run("tap " + x + " " + y, "wait 10", "tap " + x + " " + y, "wait 10", "key BACK", "wait 5");
			play.AppData.save_.lngs[3] += 31000L;
			play.Run("wait 10");
		}


		private static dynamic Site(Play play, int model) { return play.AppData.mapFactory_.modelBuildings_[model][0]; }

		// "はい" of a two-button dialog (a list row: two taps).
		private static readonly string[] Yes = { "tap 80 240", "wait 3", "tap 80 240", "wait 20" };
		// The tab's last facility (the list's bottom right).
		private static readonly string[] Last = { "key UP", "wait 3", "key RIGHT", "wait 3", "key ENTER", "wait 10" };

		[Fact]
		public void BeginnerCupUnlocksUpgradesThatFinishForMedalsAndByTime()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, 60, 150, 180, 151);                // 回収所 (upgrades 300, 600)
				Assert.DoesNotContain("[touch 33 ", play.Run("tap 180 151", "wait 20"));
				play.Run("key BACK", "wait 10");
				// The first Beginner Cup win runs its champion script: event 383 unlocks upgrades.
				play.AppData.AddDelayScript(play.AppData.entryData_[0].champScriptTrue_, "ビギナーカップ", null, 1);
				Assert.Contains("施設のアップグレードができる", play.Run("wait 30"));
				Assert.True((bool)play.AppData.Check(65536));
				play.Run("key ENTER", "wait 10", "key ENTER", "wait 10");
				long money = play.Money();
				string screen = play.Tap(play.Run("tap 180 151", "wait 20"), 33, 0, 1, 20);
				Assert.Contains("アップグレードしますか？", screen);
				play.Tap(screen, 2, 1310720, 1, 20);
				Assert.Equal(money - 300, play.Money());
				Assert.True((bool)Site(play, 202).isUpgrade_);
				Assert.Same(Site(play, 202), Site(play, 246).constructionSite_);   // it holds the one 大工小屋
				Assert.Equal(0, (int)play.AppData.GetIdleCarpenters());
				// Finish now: no medals, the game's own message; with medals it finishes at once.
				screen = play.Tap(play.Run("tap 180 151", "wait 20"), 33, 0, 1, 20);
				Assert.Contains("GPメダルが足りません", screen);
				play.Run("key BACK", "wait 10");
				play.AppData.AddMedal(10, 0);
				Assert.Contains("すぐ終わらせます", play.Tap(play.Run("wait 5"), 33, 0, 1, 20));
				play.Run(Yes);
				Assert.Equal(2, (int)Site(play, 202).level_);
				Assert.Null(Site(play, 246).constructionSite_);
				Assert.True((int)play.AppData.GetMedal() < 10);
				// The second upgrade runs out its time.
				play.Tap(play.Tap(play.Run("wait 5"), 33, 0, 1, 20), 2, 1310720, 1, 20);
				Assert.Equal(money - 300 - 600, play.Money());
				play.Run("key BACK", "wait 10");
				play.AppData.save_.lngs[3] += 121000L;
				play.Run("wait 20");
				Assert.Equal(3, (int)Site(play, 202).level_);
				// A level past the room level + 2 names the race to conquer first.
				Site(play, 202).model_.upgradeCosts_ = new[] { 300, 600, 900 };
				Assert.Contains("ビギナーカップ制覇が必要", play.Run("tap 180 151", "wait 20"));
				play.Run("key BACK", "wait 10");
				// Office menu "施設一覧" lists it at its level.
				screen = play.Run("tap 30 410", "wait 10", "tap 30 100", "wait 20", "tap 110 126", "wait 20");
				Assert.Contains("施設の一覧", screen);
				Assert.Contains("回収所", screen);
			}
		}

		[Fact]
		public void UpgradeWantsMoneyAndSpeedUpWantsMedals()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, 60, 150, 180, 151);
				play.AppData.On(65536);
				play.AppData.save_.lngs[0] = 100L;
				Assert.Contains("お金が足りません", play.Tap(play.Run("tap 180 151", "wait 20"), 33, 0, 1, 20));
				Assert.False((bool)Site(play, 202).isUpgrade_);
				play.Run("key BACK", "wait 10");
				// The speed-up popup under the window (it slides in by the clock): no medals, then 10.
				string screen = "";
				for (int i = 0; i < 30 && !screen.Contains("GPメダルが足りません"); i++)
					screen = play.Run("wait 100", "tap 120 372", "wait 5", "tap 120 372", "wait 20");
				Assert.Contains("GPメダルが足りません", screen);
				// Its default button opens the treasure shop; leaving the shop gives no speed-up.
				Assert.Contains("お宝ショップ", play.Run("key ENTER", "wait 20") + play.CloseTalks(10));
				Assert.DoesNotContain("スピードがアップ", play.Run("key BACK", "wait 20"));
				Assert.False((bool)Site(play, 202).speedUp_);
				play.AppData.AddMedal(10, 0);
				for (int i = 0; i < 30 && !screen.Contains("スピードアップします"); i++)
					screen = play.Run("wait 100", "tap 120 372", "wait 5", "tap 120 372", "wait 20");
				play.Run(Yes);
				Assert.True((bool)Site(play, 202).speedUp_);
				Assert.Equal(8, (int)play.AppData.GetMedal());
			}
		}

		[Fact]
		public void HenHouseLaysEggsOfItsGrain()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, Last, 180, 151);                    // 鶏舎 (60 s; an egg: 5 grain, 12 s each)
				play.AppData.save_.lngs[3] += 31000L;
				play.Run("wait 10");
				dynamic hen = Site(play, 249);
				Assert.False((bool)hen.IsConstructing());
				Assert.Contains("ニワトリが卵を産みます。", play.Run("tap 180 151", "wait 20"));  // its info and egg gauge
				play.Run("key BACK", "wait 10");
				play.AppData.save_.lngs[3] += 60000L;
				play.Run("wait 10");
				Assert.Equal(0, (int)hen.hen_.eggs_.Count);        // no grain: no egg
				Assert.Equal(500, (int)play.AppData.GetGrainMax());   // the factory's tank alone, not the training room
				play.AppData.AddGrain(8);
				play.AppData.save_.lngs[3] += 60000L;
				play.Run("wait 10");
				Assert.Equal(1, (int)hen.hen_.eggs_.Count);
				Assert.Equal(3, (int)play.AppData.GetGrain());
				// A tap drops the eggs, and they go to the store.
				play.Run("tap 180 151", "wait 100");
				Assert.Equal(0, (int)hen.hen_.eggs_.Count);
				Assert.Equal(1, (int)play.AppData.eggItemData_[0].GetStock());
			}
		}

		[Fact]
		public void ParkingLotShowsTheChosenCar()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 120, Last, 180, 151);                    // 駐車場
				string screen = play.Tap(play.Run("tap 180 151", "wait 20"), 2, 131072, 1, 20);
				Assert.Contains("展示車の選択", screen);
				play.Tap(screen, 2, 0, 1, 20);
				Assert.Same(play.AppData.garage_[0], Site(play, 254).car_);
			}
		}

		[Fact]
		public void TankAndGarageInfosShowTheirFigures()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 120, 140, 150, 180, 151);                // 燃料タンク (500 at level 1)
				Assert.Contains("500L", play.Run("tap 180 151", "wait 20"));
				play.Run("key BACK", "wait 10");
				Build(play, 120, 80, 266, 150, 106);                 // 車庫: its own lines, no effect box under them
				play.AppData.save_.lngs[3] += 31000L;                // 60 seconds in all
				string garage = play.Run("wait 10", "tap 150 106", "wait 20");
				garage = garage.Substring(garage.LastIndexOf("== frame"));
				Assert.Single(System.Text.RegularExpressions.Regex.Matches(garage, "収容台数"));
				Assert.DoesNotContain("ﾎﾞｰﾅｽ", garage);
			}
		}

		[Fact]
		public void CarShopExtensionGrowsTheLot()
		{
			using (Play play = Play.Factory())
			{
				int[] lot = (int[])((int[])play.AppData.mapFactory_.lot_).Clone();
				long money = play.Money();
				play.Run("tap 244 180", "wait 30", "tap 225 100", "wait 20");
				play.CloseTalks(10);
				for (int i = 0; i < 12; i++) play.Run("key DOWN", "wait 6");
				Assert.Contains("敷地拡張", play.Run("wait 1"));
				string screen = play.Run("key ENTER", "wait 80");
				Assert.Contains("ファクトリーの敷地が広がりま", screen);
				Assert.Equal(money - 20000L, play.Money());
				Assert.Equal(0, (int)play.AppData.store_.stock_.Count);           // used by its purchase: nothing in the store
				int[] now = (int[])play.AppData.mapFactory_.lot_;
				Assert.Equal(lot[1] - 2, now[1]);
				Assert.Equal(lot[3] + 2, now[3]);
				Assert.True((bool)play.AppData.mapFactory_.CheckLot(lot[0], lot[1] - 2));
				Assert.Contains("カーショップ", play.Run("key ENTER", "wait 20") + play.CloseTalks(10));   // back to the shop
				string shop = "";
				for (int i = 0; i < 15; i++) shop += play.Run("key DOWN", "wait 6");
				Assert.DoesNotContain("敷地拡張", shop);                          // the lot is full: it left the shop
				// Build mode over the new rows draws (the map's margin is there for the build outline).
				play.Run("key BACK", "wait 20");
				play.CloseTalks(10);
				play.Run("key BACK", "wait 20");
				string build = play.Run("tap 30 410", "wait 5", "tap 30 15", "wait 5", "tap 120 122", "wait 3", "tap 120 122", "wait 5",
					"tap 60 150", "wait 3", "tap 60 150", "wait 10");
				Assert.Contains("住所", build);
			}
		}

		/// <summary>Taps a tower, "スポンサーを探す" and the shown sponsor's command (its hint, event 116, read first); returns the contract screen.</summary>
		private static string Contract(Play play, int x, int y)
		{
			string screen = play.Tap(play.Run("tap " + x + " " + y, "wait 20"), 2, 0, 1, 20) + play.CloseTalks(10);
			Assert.Contains("ｽﾎﾟﾝｻｰ契約", screen);
			return screen;
		}

		[Fact]
		public void SponsorsSignLockPayAndCancel()
		{
			using (Play play = Play.Factory())
			{
				dynamic sponsors = play.AppData.sponsorData_;
				Build(play, 120, 157, 266, 180, 151);                // 広告塔 A
				play.Tap(Contract(play, 180, 151), 2, 0, 1, 20);           // みどり食品 (5,000)
				// the sponsor's greeting (event 132), spoken by its man
				Assert.Contains("みどり食品 部長", play.Run(Yes) + play.CloseTalks(10));
				Assert.Equal(2, (int)sponsors[0].state_);
				// Signed until the next pay day: the tower refuses a change.
				Assert.Contains("まで変更不可能", Contract(play, 180, 151));
				play.Run("key BACK", "wait 10", "key BACK", "wait 10");
				Build(play, 120, 157, 266, 150, 106);                // 広告塔 B: only ハヤテ自動車 (8,000) is left
				string screen = Contract(play, 150, 106);
				Assert.Contains("ハヤテ自動車", screen);
				Assert.DoesNotContain("みどり食品", screen);
				play.Tap(screen, 2, 0, 1, 20);
				play.Run(Yes);
				play.CloseTalks(10);
				Assert.Equal(2, (int)sponsors[1].state_);
				// A day on (the login bonus), then to the next pay day.
				play.AppData.save_.lngs[3] += 90000000L;
				play.Run("wait 80");
				dynamic forms = play.Forms;
				for (int i = 0; i < 5 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key ENTER", "wait 20");
				play.AppData.save_.lngs[3] += 432000000L;
				string screen2 = "";
				for (int i = 0; i < 6 && !screen2.Contains("ｽﾎﾟﾝｻｰ料の支払い"); i++)     // the day's news and the sponsors' talk (event 160) first
					screen2 = play.Run(i == 0 ? "wait 1" : "key BACK", "wait 60") + play.CloseTalks(10);
				Assert.Contains("ｽﾎﾟﾝｻｰ料の支払い", screen2);
				long money = play.Money();
				play.Run("key ENTER", "wait 20");
				Assert.Equal(money + 5000 + 8000, play.Money());
				Assert.Contains("支給品", play.Run("wait 20"));            // みどり食品's fuel, page 2
				for (int i = 0; i < 5 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key ENTER", "wait 20");
				// The lock is gone: tower A cancels its sponsor.
				screen = Contract(play, 180, 151);
				Assert.Contains("契約を解除する", screen);
				play.Tap(screen, 2, 0, 1, 20);
				play.Run(Yes);
				Assert.Equal(-1, (int)Site(play, 221).sponsor_);
				Assert.NotEqual(2, (int)sponsors[0].state_);
				Assert.Equal(2, (int)sponsors[1].state_);
			}
		}
	}
}
