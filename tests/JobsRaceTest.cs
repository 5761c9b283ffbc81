using System.Linq;
using Xunit;

namespace tests
{
	/// <summary>J23-J27: entering a race, the race, its results, team info and licences, as the player drives them.</summary>
	public class JobsRaceTest
	{
		// the entry list's rows; the race-ready screen's depart button
		private static readonly string[] BeginnerCup = { "tap 100 231", "wait 3", "tap 100 231", "wait 10", "tap 120 303", "wait 10" };
		// 出発する departs (the first car fits the beginner cup's tarmac: no advice on its road, event 444, comes first).
		private static readonly string[] Depart = { "tap 120 269", "wait 5", "tap 120 269", "wait 200" };

		[Fact]
		public void RaceFromEntryListRunsToResultsAndBackToFactory()
		{
			using (Play play = Play.Team())
			{
				play.EntryList();
				dynamic driver = play.AppData.characters_[1];
				int level = (int)driver.level_, exp = (int)driver.exp_;
				long money = (long)play.AppData.save_.lngs[0];
				string ready = play.Run(BeginnerCup);
				Assert.Contains("出場者の登録", ready);
				Assert.Contains("赤井 ショウ", ready);
				string screen = play.RunToFactory(Depart);
				Assert.Contains("公式予選", screen);
				Assert.Contains("決勝ﾚｰｽ結果", screen);
				Assert.Contains("経験値の取得", screen);
				// 3rd: the secretary's talk names the player's team
				Assert.Contains("ビギナーカップではTest Racin", screen);
				// an ordinary race grants no licence (only a licence course's race does)
				Assert.DoesNotContain("ライセンスを取得しました", screen);
				// the place's prize is paid (money, the team's prize total, the driver's), the participation prize (fuel 10) given
				long prize = (long)play.AppData.save_.lngs[2];
				Assert.True(prize > 0);
				Assert.Equal(money + prize, (long)play.AppData.save_.lngs[0]);
				Assert.Equal(prize, (long)driver.prizeTotal_);
				Assert.Equal(495, (int)play.AppData.GetFuel());
				// the driver gets the experience the race added up (105, no level up)
				Assert.Equal(level, (int)driver.level_);
				Assert.Equal(exp + 105, (int)driver.exp_);
				Assert.Equal(1, (int)play.AppData.characters_[1].entryCount_);
				Assert.Equal(1, (int)play.AppData.save_.ints[50]);
				Assert.Equal(-1, (int)play.AppData.save_.ints[24]);
				// with no paid training yet, the talk after the result (event 330) points at the driver (guide 11)
				Assert.True((bool)play.AppData.IsTouchGuideVisible(11));
			}
		}

		[Fact]
		public void TouchAloneTakesTheRaceOnAfterTheSetup()
		{
			using (Play play = Play.Team())
			{
				play.EntryList();
				play.Run(BeginnerCup);
				string screen = play.Run(Depart);
				// taps on the screen; once the set-up window has closed the race waits on its 決定 soft key
				bool decided = false;
				for (int i = 0; i < 15 && !screen.Contains("セーブ"); i++)
				{
					string tap = play.Run("tap 120 200", "wait 60");
					screen += tap;
					if (tap.Substring(tap.LastIndexOf("== frame")).Contains("(18,404) 決定"))
					{
						decided = true;
						screen += play.Run("tap 30 410", "wait 60");
					}
				}
				Assert.True(decided);
				// the race is run: its soft keys are the race menu and save
				Assert.Contains("(192,404) セーブ", screen);
			}
		}

		[Fact]
		public void NitroButtonInTheRaceGivesTheFirstNitroAndBoosts()
		{
			using (Play play = Play.Team())
			{
				play.EntryList();
				play.Run(BeginnerCup);
				play.Run(Depart);
				// on through the setup and the start until the control panel's buttons take taps
				string screen = "";
				for (int i = 0; i < 15 && !screen.Contains("[touch 30 0]"); i++) screen = play.Run("key ENTER", "wait 30");
				// the nitro button with an empty tank: the secretary's hint (event 455) and a first fill
				Assert.Contains("ニトロがありません", play.Tap(screen, 30, 0, 1, 5));
				Assert.True((int)play.AppData.garage_[0].nitro_ > 0);
				// with that nitro the button boosts the car, and the race is drawn through the boost
				play.CloseTalks(5);
				play.Tap(screen, 30, 0, 1, 30);
				Assert.Equal(0, (int)play.AppData.garage_[0].nitro_);
				Assert.DoesNotContain("sedd=", (string)play.AppData.sysSave_.strs[4]);
			}
		}

		[Fact]
		public void RetireFromRaceMenuEndsTheRaceAsRetired()
		{
			using (Play play = Play.Team())
			{
				play.EntryList();
				long money = play.Money();
				play.Run(BeginnerCup);
				play.Run(Depart);
				for (int i = 0; i < 5; i++) play.Run("key ENTER", "wait 60");
				play.Run("wait 100");
				play.CloseTalks(10);                        // the start's hint (event 404)
				string menu = play.Run("wait 100", "tap 30 410", "wait 10");
				Assert.Contains("リタイア", menu);
				Assert.Contains("レースを棄権します", play.Run("tap 40 95", "wait 10"));
				string screen = play.Run("tap 80 240", "wait 3", "tap 80 240", "wait 150");
				screen += play.CloseTalks(30);              // 棄権しました (event 138)
				// last place, so the results offer a retry: it needs medals
				screen += play.Run("key ENTER", "wait 60");
				Assert.Contains("やり直す？", screen);
				Assert.Contains("GPメダルが足りません", play.Run("tap 120 375", "wait 10"));
				Assert.Equal(0, (int)play.AppData.GetMedal());
				Assert.Equal(485, (int)play.AppData.GetFuel());
				// back from the medal shop, on through the results
				screen += play.RunToFactory("key BACK", "wait 10");
				Assert.Contains("ﾘﾀｲｱ", screen);
				// a retired team takes part all the same: its participation prize (fuel 10), but no place's prize
				Assert.Equal(495, (int)play.AppData.GetFuel());
				Assert.Equal(0L, (long)play.AppData.save_.lngs[2]);
				Assert.Equal(money, play.Money());
			}
		}

		[Fact]
		public void WreckedCarStopsAndTheSecretarySaysItBroke()
		{
			using (Play play = Play.Team())
			{
				play.EntryList();
				play.Run(BeginnerCup);
				play.Run(Depart);
				for (int i = 0; i < 5; i++) play.Run("key ENTER", "wait 60");
				play.Run("wait 100");
				play.CloseTalks(10);
				play.Run("wait 100");
				dynamic human = play.AppData.frmRace_.players_[0];
				human.car_.durability_ = 1;
				human.damage_ = 1000f;                      // the last of its durability goes
				string screen = play.Run("wait 30") + play.CloseTalks(30);
				Assert.True((bool)human.destroy_);
				Assert.Contains("ビギナーカップでマシンが故障", screen);
				Assert.DoesNotContain("に向けて出発", screen);
			}
		}

		[Fact]
		public void DepartureNeedsADriverAndFuel()
		{
			using (Play play = Play.Team())
			{
				dynamic driver = play.AppData.characters_[1];
				play.AppData.groups_[0].Layoff(driver);
				play.EntryList();
				play.Run(BeginnerCup);
				string screen = play.Run("tap 120 269", "wait 5", "tap 120 269", "wait 10");
				Assert.Contains("出場するレーサーが", screen);
				// a tap on its one button (了解) closes the message
				Assert.DoesNotContain("出場するレーサーが", play.Run("tap 120 240", "wait 5"));
				play.Run("key BACK", "wait 5", "key BACK", "wait 5", "key BACK", "wait 5");
				play.AppData.groups_[0].Emproy(driver);
				play.AppData.SetFactoryTankTotal(206, 0);
				play.EntryList();
				play.Run(BeginnerCup);
				screen = play.Run(Depart);
				Assert.DoesNotContain("公式予選", screen);
				Assert.Equal(0, (int)play.AppData.GetFuel());
				Assert.Equal(0, (int)play.AppData.save_.ints[50]);
			}
		}

		[Fact]
		public void CollectButtonTakesTheCollectorsNitroIntoTanksThatRaiseTheMaximum()
		{
			using (Play play = Play.Team())
			{
				// a fuel tank (500 at level 1) beside the factory's own 500; fuel and nitro collectors, filled in their produce time (50, 30)
				play.AppData.mapFactory_.Build(206, 17, 17, null, true);
				Assert.Equal(1000, (int)play.AppData.GetFuelMax());
				play.AppData.mapFactory_.Build(216, 25, 17, null, true);
				play.AppData.mapFactory_.Build(217, 21, 17, null, true);
				play.AppData.save_.lngs[3] += 60000L;
				play.Run("wait 5");
				int fuel = (int)play.AppData.GetFuel();
				int nitro = (int)play.AppData.GetNitro();
				play.EntryList();
				Assert.Contains("燃料+50 ﾅｲﾄﾛ+30", play.Tap(play.Run(BeginnerCup), 55));
				Assert.Equal(fuel + 50, (int)play.AppData.GetFuel());
				Assert.Equal(nitro + 30, (int)play.AppData.GetNitro());
				Assert.Equal(0, (int)play.AppData.mapFactory_.modelBuildings_[217][0].stock_);
			}
		}

		[Fact]
		public void FansTheAudienceGainsCountInThePlayPoints()
		{
			using (Play play = Play.Team())
			{
				for (int i = 0; i < 2; i++)
				{
					play.EntryList();
					play.Run(BeginnerCup);
					play.RunToFactory(Depart);
					play.Run("wait 80");                    // the news of a race found after the first one
					play.CloseForms(10);
				}
				// the audience's fan gauges fill race after race into fans; the play points' ﾌｧﾝ row counts them
				int fans = 0;
				foreach (int id in play.AppData.entryData_[0].audiences_)
				{
					fans += (int)play.AppData.characters_[id].fans_;
				}
				Assert.True(fans > 0);
				Assert.Equal(fans, (long)play.AppData.GetPlayPointDetails()[5][0]);
			}
		}

		[Fact]
		public void LicenceCourseChargesTheFeeAndGrantsTheLicence()
		{
			using (Play play = Play.Team())
			{
				long money = (long)play.AppData.save_.lngs[0];
				play.EntryList();
				string screen = play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10");
				Assert.Contains("C級ライセンス", screen);
				Assert.Contains("5,000円", screen);
				screen = play.RunToFactory("tap 120 264", "wait 10", "tap 120 269", "wait 5", "tap 120 269", "wait 200");
				Assert.Contains("C級ライセンスを取得しました", screen);
				Assert.Equal(money - 5000L, (long)play.AppData.save_.lngs[0]);
			}
		}

		[Fact]
		public void NextRunGoesOnFromTheClockOfTheLastOne()
		{
			string save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
			long stopped;
			using (Play play = Play.Factory(save))
			{
				play.AppData.groups_[0].Emproy(play.AppData.characters_[1]);
				play.EntryList();
				play.Run(BeginnerCup);
				play.RunToFactory(Depart);
				// the podium's news (the prize race) closed; system menu, save
				play.Run("wait 100");
				play.CloseForms(10);
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
				stopped = (long)play.Type("kairo.unity.HostBridge").GetField("time_").GetValue(null);
			}
			using (Play play = new Play(save))
			{
				// つづきから: the clock goes on from where the last run stopped (the car's repair runs forward)
				play.Run("wait 5", "tap 100 125", "wait 40");
				Assert.True((long)play.Type("main.AppData").GetMethod("GetTimeMillis").Invoke(null, null) > stopped);
				dynamic car = play.AppData.garage_[0];
				int max = (int)car.GetSpeck(0, true, true);
				Assert.InRange((int)car.durability_, 0, max);
				// a device clock put back an hour keeps the car's durability within its bounds
				play.Type("kairo.unity.HostBridge").GetField("time_").SetValue(null, stopped - 3600000L);
				play.Run("wait 40");
				Assert.InRange((int)car.durability_, 0, max);
			}
		}

		[Fact]
		public void TeamInfoShowsTheTeamAndItsRecord()
		{
			// A new team has nobody yet (the factory offers it a driver).
			using (Play play = Play.Factory())
			{
				string screen = play.Run("tap 30 410", "wait 10", "tap 30 100", "wait 10", "tap 110 155", "wait 10");
				Assert.Contains("ﾁｰﾑ情報", screen);
				Assert.Contains("Test Racing", screen);
				Assert.Contains("0戦0勝", screen);
				play.Run("key BACK", "wait 10");
				dynamic forms = play.Forms;
				Assert.Equal(1, (int)forms.GetFormsNum());
			}
		}

		[Fact]
		public void SpecialRacesAppearForTheirTimeAndAreRaced()
		{
			string save = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid());
			using (Play play = Play.Team(save))
			{
				// A car far above the field wins the beginner cup: its podium (event 227) and win (265) meet the special races' terms.
				dynamic car = play.AppData.garage_[0];
				for (int i = 0; i < car.speck_.Length; i++) car.speck_[i] *= 20;
				play.EntryList();
				play.Run(BeginnerCup);
				string screen = play.RunToFactory(Depart) + play.Run("wait 300");
				Assert.Contains("新しいレース 賞品レース が登場しました", screen);
				Assert.Contains("新しいレース チェックポイントラリー が登場しました", screen);
				play.CloseForms(10);
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
			}
			using (Play play = new Play(save))
			{
				// つづきから: the race list puts them first, with the time left of their three days.
				play.Run("wait 5", "tap 100 125", "wait 40");
				play.CloseForms(10);
				string screen = play.EntryList();
				Assert.Contains("(47,170) チェックポイン", screen);
				Assert.Contains("(139,172) 71:5", screen);
				Assert.Contains("(47,189) 賞品レース", screen);
				// The rally is entered and won: its prize (tool set), a level up and a special prize for the next race.
				Assert.Contains("残り時間", play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10"));
				dynamic app = play.AppData;
				dynamic rally = app.entryData_[13];
				int prize = (int)rally.prizes_[0][0];
				play.RunToFactory(new[] { "tap 120 303", "wait 10" }.Concat(Depart).ToArray());
				Assert.Equal(1, (int)rally.championCount_);
				Assert.Equal(1, (int)rally.level_);
				Assert.Equal(1, (int)app.itemData_[14].GetStock());
				Assert.NotEqual(prize, (int)rally.prizes_[0][0]);
				// The new level's prize is not got yet: the next win pays it into the store.
				dynamic special = rally.GetPrizeItem(0).data_;
				int stock = (int)special.GetStock() + (int)rally.prizes_[0][1];
				play.CloseForms(10);
				play.EntryList();
				play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10");
				play.RunToFactory(new[] { "tap 120 303", "wait 10" }.Concat(Depart).ToArray());
				Assert.Equal(2, (int)rally.championCount_);
				Assert.Equal(stock, (int)special.GetStock());
				// A day on, the news lists both; three days on, the news and the race list no longer have them.
				app.save_.lngs[3] += 86400000L;
				screen = play.Run("wait 60");
				Assert.Contains("チェックポイントラリー / 2日", screen);
				Assert.Contains("賞品レース / 2日", screen);
				play.CloseForms(10);
				app.save_.lngs[3] += 2 * 86400000L;
				screen = play.Run("wait 60") + play.CloseForms(10);
				Assert.Contains("お知らせ", screen);
				screen += play.EntryList();
				Assert.Contains("レースの一覧", screen);
				Assert.DoesNotContain("賞品レース", screen);
				Assert.DoesNotContain("チェックポイン", screen);
			}
		}
	}
}
