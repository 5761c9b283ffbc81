using System;
using Xunit;

namespace tests
{
	/// <summary>The car jobs: design and build a car, the garage (sell, nitro, repair), analysis.</summary>
	public class JobsCarTest
	{
		// The first-boot talk (four pages), then the factory.
		// Garage bar -> the first car's page.
		static readonly string[] FirstCar = { "tap 24 385", "wait 10", "tap 100 130", "wait 3", "tap 100 130", "wait 10" };

		static int Cars(Play play) { return (int)play.AppData.garage_.Count; }

		// The figures of group 1's room that show its car.
		static int Figures(Play play)
		{
			dynamic cars = play.AppData.humans_[1];
			int n = 0;
			for (int i = 0; i < (int)cars.Size(); i++)
				if ((int)cars.ElementAt(i).belong_ == 0 && cars.ElementAt(i).car_ == play.AppData.groups_[0].car_) n++;
			return n;
		}

		// Garage -> develop a new car -> second model, second drive -> group 1 -> designer -> design.
		static string Develop(Play play)
		{
			// each step's first visit has the secretary's hint (events 209, 196, 197/271, 297)
			string row = "tap 100 " + (135 + 55 * Cars(play));   // the row under the garage's cars
			string screen = play.Run("tap 24 385", "wait 10", row, "wait 3", row, "wait 10") + play.CloseTalks(10);
			screen += play.Run("tap 75 250", "wait 5", "tap 75 250", "wait 10") + play.CloseTalks(10);
			screen += play.Run("tap 95 250", "wait 5", "tap 95 250", "wait 10") + play.CloseTalks(10);
			return screen + play.Run("tap 120 235", "wait 10") + play.CloseTalks(10);
		}

		[Fact]
		public void DesignAndBuildCar()
		{
			using (Play play = Play.Team())
			{
				long money = play.Money();
				string design = Develop(play);
				Assert.Contains("駆動方式の選択", design);
				string screen = play.Run("tap 120 280", "wait 200", "tap 120 200", "wait 20");
				Assert.Contains("車体設計中", screen);
				Assert.Equal(2, Cars(play));
				// The price paid is the one the drive choice showed.
				Assert.Contains(string.Format("{0:N0}円", money - play.Money()), design);
				Assert.True(play.Money() < money);
				Assert.Equal("スプリンター", (string)play.AppData.garage_[1].GetData().name_);
				// With a wind tunnel (226) and a test course (227) standing, the work asks for their steps at half time and at its end,
				// each step in its own words when asking and when the chosen member starts it.
				dynamic group = play.AppData.groups_[0];
				play.AppData.mapFactory_.Build(226, 17, 17, null, true);
				play.AppData.mapFactory_.Build(227, 21, 17, null, true);
				group.mecTime_ = group.mecMaxTime_ / 2 - 2;
				Assert.Contains("風洞実験を担当する", play.Run("wait 5") + play.CloseTalks(10));
				Assert.Matches(@"\(36,170\) 風洞実験で", play.CloseForms(10));
				group.mecTime_ = group.mecMaxTime_ - 3;
				Assert.Matches(@"\(36,170\) テスト走行で", play.Run("wait 2", "key ENTER", "wait 1", "key ENTER", "wait 10"));
				// The work ends once its step screens are closed: the result screen counts up to the car as built, a tap leaves it to the factory.
				group.mecTime_ = group.mecMaxTime_;
				for (int i = 0; i < 30 && play.AppData.GetSubForm(67) == null; i++) play.Run("key ENTER", "wait 20");
				Assert.Null(play.AppData.GetSubForm(104));
				screen = play.Run("wait 120");
				Assert.Contains("マシンの開発結果", screen);
				play.Run("tap 120 200", "wait 20");
				play.CloseForms(10);
				for (int k = 1; k <= 3; k++) Assert.Contains(") " + play.AppData.garage_[1].GetSpeck(k, false, true) + "\n", screen);
				dynamic forms = play.Forms;
				Assert.Equal(3, (int)forms.GetCurrentForm().GetId());
				Assert.Equal(0, (int)play.AppData.garage_[1].state_);
				Assert.Contains("スプリンター", play.Run("tap 24 385", "wait 10"));
				Assert.Equal(0, (int)play.AppData.groups_[0].mecWork_);
				// A finished development counts: the type's second one is not its first.
				play.Run("key BACK", "wait 10");
				Assert.DoesNotContain("初めての開発", Develop(play));
			}
		}

		[Fact]
		public void KitFromTheGarageBuildsItsCar()
		{
			using (Play play = Play.Team())
			{
				// The kit an analysis leaves (the first car boxed), in the garage's kits tab.
				dynamic store = play.Type("game.Store").GetMethod("GetInstance").Invoke(null, null);
				store.Add((dynamic)Activator.CreateInstance(play.Type("game.CarKit"), play.AppData.garage_[0]));
				play.Run("tap 24 385", "wait 10", "tap 120 84", "wait 3", "tap 120 84", "wait 10");
				string screen = play.Run("tap 100 130", "wait 3", "tap 100 130", "wait 10") + play.CloseTalks(10);
				Assert.Contains("駆動方式の選択", screen);
				play.Run("tap 95 250", "wait 5", "tap 95 250", "wait 10");
				play.CloseTalks(10);
				play.Run("tap 120 235", "wait 10");
				play.CloseTalks(10);
				Assert.Contains("車体設計中", play.Run("tap 120 280", "wait 200", "tap 120 200", "wait 20"));
				Assert.Equal(2, Cars(play));
				Assert.Equal("ルーキー号", (string)play.AppData.garage_[1].GetData().name_);
			}
		}

		[Fact]
		public void NoCarForARaceGuidesToCarMaking()
		{
			using (Play play = Play.Factory())
			{
				play.AppData.garage_.Clear();
				// ﾚｰｽ with no car: the secretary's talk (event 221) turns on the guide to car making (6).
				Assert.Contains("マシンがありません", play.Run("tap 30 410", "wait 10", "tap 30 40", "wait 10"));
				play.CloseTalks(10);
				Assert.True((bool)play.AppData.IsTouchGuideVisible(6));
				// Garage -> develop a new car: the guide is done.
				Assert.Contains("車種の選択", play.Run("tap 24 385", "wait 10", "tap 100 130", "wait 3", "tap 100 130", "wait 10") + play.CloseTalks(10));
				Assert.False((bool)play.AppData.IsTouchGuideVisible(6));
				// Back to the garage and in again: the secretary's later hint (event 119), over the screen that fired it.
				play.Run("key BACK", "wait 10");
				Assert.Contains("開発する車種を選びましょう", play.Run("tap 100 130", "wait 3", "tap 100 130", "wait 10"));
				Assert.Equal(0, (int)play.Forms.GetTopForm().type_);
			}
		}

		[Fact]
		public void DevelopWithTooLittleMoneyIsRefused()
		{
			using (Play play = Play.Factory())
			{
				play.AppData.save_.lngs[0] = 1000L;
				string screen = Develop(play);
				// The game's shortage dialog (the money missing), and no design starts.
				Assert.Contains("メッセージ", screen);
				Assert.Matches(@"\) 39\n", screen);
				Assert.DoesNotContain("駆動方式の選択", screen);
				Assert.Equal(1, Cars(play));
				Assert.Equal(1000L, play.Money());
			}
		}

		[Fact]
		public void SellCarAddsPriceAndRemovesCar()
		{
			string save;
			using (Play play = Play.Team())
			{
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
				save = play.save_;
			}
			using (Play play = new Play(save))
			{
				// Continued: group 1's room shows its car again, then the car is sold and its figure goes.
				play.Run("wait 5", "tap 100 125", "wait 40");
				Assert.Equal(1, Figures(play));
				long money = play.Money();
				play.Run(FirstCar);
				string screen = play.Run("tap 191 285", "wait 10");
				Assert.Contains("ルーキー号を13,333円で", screen);
				play.Run("tap 80 240", "wait 3", "tap 80 240", "wait 10");
				Assert.Equal(0, Cars(play));
				Assert.Contains("13,333円", screen);
				Assert.Equal(money + 13333L, play.Money());
				Assert.Equal(0, Figures(play));
			}
		}

		[Fact]
		public void RepairWithNothingToRepairShowsMessage()
		{
			using (Play play = Play.Team())
			{
				// Group 1's repair order with no damaged car: refused with the game's reason.
				string screen = play.Run("tap 40 385", "wait 10", "tap 170 225", "wait 10");
				Assert.Contains("修理可能な車がありません", screen);
				Assert.Equal(0, (int)play.AppData.groups_[0].mecWork_);
			}
		}

		[Fact]
		public void NitroChargeMovesStockToCar()
		{
			using (Play play = Play.Factory())
			{
				// Getting nitro (a stock of 50, as an analysis gives) opens the charge.
				play.AppData.AddNitro(50, false);
				play.Run(FirstCar);
				string screen = play.Run("tap 23 285", "wait 10");
				Assert.Contains("ナイトロの補充", screen);
				play.Run("tap 185 245", "wait 3", "tap 185 245", "wait 3", "tap 120 295", "wait 10");
				int add = 2 * ((int)play.AppData.garage_[0].GetNitroMax() / 10);
				Assert.True(add > 0);
				Assert.Equal(add, (int)play.AppData.garage_[0].nitro_);
				Assert.Equal(50 - add, (int)play.AppData.GetNitro());
			}
		}

		[Fact]
		public void AnalyseCarGivesResearchPoints()
		{
			using (Play play = Play.Team())
			{
				// The new game has analysis open; the car has raced (its analyse data: its whole durability, counted in 1/10000).
				play.AppData.garage_[0].analyzeData_ = 10000;
				int worth = 50 * ((int)play.AppData.garage_[0].GetData().rank_ + 1);
				worth += worth * (int)play.AppData.groups_[0].GetAnalysys(-1) / 100;
				play.Run(FirstCar);
				play.Run("tap 149 285", "wait 10");
				play.CloseTalks(10);
				play.Run("tap 120 244", "wait 10", "tap 200 410", "wait 10");
				play.CloseTalks(10);
				Assert.Equal(6, (int)play.AppData.groups_[0].mecWork_);
				// An hour passes.
				play.AppData.groups_[0].mecLastTime_ -= 3600000L;
				string screen = play.Run("wait 150");
				Assert.Contains("マシンの解析", screen);
				int points = (int)play.AppData.GetPoint();
				play.Run("tap 120 200", "wait 20");
				Assert.Equal(0, Cars(play));
				// The points the result counted up to are the points added.
				// A durability's worth is the model's 50 points a rank and the group's analysis bonus.
				Assert.Equal(points + worth, (int)play.AppData.GetPoint());
				Assert.Contains(") " + worth + "\n", screen);
				// The garage list left open under the analysis drops the car: its first row makes a new car.
				screen = play.Run("wait 2");
				Assert.Contains("新車を開発する", screen);
				Assert.DoesNotContain("ルーキー号", screen);
				play.Tap(screen, 11, 131072, 2);
				play.CloseTalks(10);
				dynamic forms = play.Forms;
				Assert.Equal(30, (int)forms.GetTopForm().type_);
			}
		}
	}
}
