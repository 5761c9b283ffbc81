using Xunit;

namespace tests
{
	/// <summary>J23-J27: entering a race, the race, its results, team info and licences, as the player drives them.</summary>
	public class JobsRaceTest
	{
		// main menu: soft key 1, then "ﾚｰｽ"; the entry list's rows; the race-ready screen's depart button
		private static readonly string[] ToEntryList = { "tap 30 410", "wait 10", "tap 30 40", "wait 10" };
		private static readonly string[] BeginnerCup = { "tap 100 231", "wait 3", "tap 100 231", "wait 10", "tap 120 303", "wait 10" };
		// The first 出発する shows the advice on the new car's road (event 444, two pages), the second departs.
		private static readonly string[] Depart = { "tap 120 269", "wait 5", "key ENTER", "wait 5", "key ENTER", "wait 5", "tap 120 269", "wait 200" };

		[Fact]
		public void RaceFromEntryListRunsToResultsAndBackToFactory()
		{
			using (Play play = Play.Team())
			{
				play.Run(ToEntryList);
				string ready = play.Run(BeginnerCup);
				Assert.Contains("出場者の登録", ready);
				Assert.Contains("赤井 ショウ", ready);
				string screen = play.RunToFactory(Depart);
				Assert.Contains("公式予選", screen);
				Assert.Contains("決勝ﾚｰｽ結果", screen);
				Assert.Contains("経験値の取得", screen);
				// an ordinary race grants no licence (only a licence course's race does)
				Assert.DoesNotContain("ライセンスを取得しました", screen);
				Assert.Equal(485, (int)play.AppData.GetFuel());
				Assert.Equal(1, (int)play.AppData.characters_[1].entryCount_);
				Assert.Equal(1, (int)play.AppData.save_.ints[50]);
				Assert.Equal(-1, (int)play.AppData.save_.ints[24]);
			}
		}

		[Fact]
		public void RetireFromRaceMenuEndsTheRaceAsRetired()
		{
			using (Play play = Play.Team())
			{
				play.Run(ToEntryList);
				play.Run(BeginnerCup);
				play.Run(Depart);
				for (int i = 0; i < 5; i++) play.Run("key ENTER", "wait 60");
				string menu = play.Run("wait 100", "tap 30 410", "wait 10");
				Assert.Contains("リタイア", menu);
				Assert.Contains("レースを棄権します", play.Run("tap 40 95", "wait 10"));
				string screen = play.RunToFactory("tap 80 240", "wait 3", "tap 80 240", "wait 150");
				Assert.Contains("ﾘﾀｲｱ", screen);
				Assert.Equal(485, (int)play.AppData.GetFuel());
			}
		}

		[Fact]
		public void RetryAfterALossNeedsMedals()
		{
			using (Play play = Play.Team())
			{
				play.Run(ToEntryList);
				play.Run(BeginnerCup);
				play.Run(Depart);
				// retire: last place, so the results offer a retry
				for (int i = 0; i < 5; i++) play.Run("key ENTER", "wait 60");
				play.Run("wait 100", "tap 30 410", "wait 10", "tap 40 95", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 150");
				string screen = play.Run("key ENTER", "wait 60");
				Assert.Contains("やり直す？", screen);
				Assert.Contains("GPメダルが足りません", play.Run("tap 120 375", "wait 10"));
				Assert.Equal(0, (int)play.AppData.GetMedal());
				Assert.Equal(485, (int)play.AppData.GetFuel());
			}
		}

		[Fact]
		public void DepartureNeedsADriverAndFuel()
		{
			using (Play play = Play.Team())
			{
				dynamic driver = play.AppData.characters_[1];
				play.AppData.groups_[0].Layoff(driver);
				play.Run(ToEntryList);
				play.Run(BeginnerCup);
				string screen = play.Run("tap 120 269", "wait 5", "tap 120 269", "wait 10");
				Assert.Contains("出場するレーサーが", screen);
				play.Run("key ENTER", "wait 5", "key BACK", "wait 5", "key BACK", "wait 5", "key BACK", "wait 5");
				play.AppData.groups_[0].Emproy(driver);
				play.AppData.SetFactoryTankTotal(206, 0);
				play.Run(ToEntryList);
				play.Run(BeginnerCup);
				screen = play.Run(Depart);
				Assert.DoesNotContain("公式予選", screen);
				Assert.Equal(0, (int)play.AppData.GetFuel());
				Assert.Equal(0, (int)play.AppData.save_.ints[50]);
			}
		}

		[Fact]
		public void LicenceCourseChargesTheFeeAndGrantsTheLicence()
		{
			using (Play play = Play.Team())
			{
				play.Run(ToEntryList);
				string screen = play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 10");
				Assert.Contains("C級ライセンス", screen);
				Assert.Contains("5,000円", screen);
				screen = play.RunToFactory("tap 120 264", "wait 10", "tap 120 269", "wait 5", "tap 120 269", "wait 200");
				Assert.Contains("C級ライセンスを取得しました", screen);
				Assert.Equal(95000L, (long)play.AppData.save_.lngs[0]);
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
				dynamic forms = play.Type("form.FormManager").GetMethod("GetInstance").Invoke(null, null);
				Assert.Equal(1, (int)forms.GetFormsNum());
			}
		}
	}
}
