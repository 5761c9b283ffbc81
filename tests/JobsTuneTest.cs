using System;
using System.IO;
using Xunit;

namespace tests
{
	/// <summary>J15 garage (repair, idle repair, paint) and J16 tune-ups, parts fitted and sold, as the player drives them.</summary>
	public class JobsTuneTest
	{
		// Garage bar -> the first car's page; on it the part slots (y 245) and the repair command (106,285).
		static readonly string[] FirstCar = { "tap 24 385", "wait 10", "tap 100 130", "wait 3", "tap 100 130", "wait 10" };

		// The garage list, once its bottom panel (paint, tune, lock) has opened.
		static void GarageList(Play play)
		{
			play.Run("tap 24 385", "wait 30");
		}

		static dynamic Car(Play play) { return play.AppData.garage_[0]; }
		static int Points(Play play) { return (int)play.AppData.GetPoint(); }

		[Fact]
		public void RepairDamagedCarForPointsShortOfPointsRefused()
		{
			using (Play play = Play.Factory())
			{
				Car(play).durability_ = 10;
				int cost = (int)Car(play).GetRepairPoint();
				Assert.Equal(180, cost);
				play.Run(FirstCar);
				// Too few research points: the game's shortage dialog (its medal offer), and nothing repaired.
				string screen = play.Run("tap 106 285", "wait 10");
				Assert.Contains("メッセージ", screen);
				Assert.Equal(10, (int)Car(play).durability_);
				play.AppData.AddPoint(500 - Points(play));
				play.Run("key BACK", "wait 10", "tap 106 285", "wait 10");
				screen = play.Run("tap 80 240", "wait 3", "tap 80 240", "wait 20");
				Assert.Equal(100, (int)Car(play).durability_);
				Assert.Equal(500 - cost, Points(play));
				Assert.Contains("ルーキー号の修理が完了しまし", screen);
			}
		}

		[Fact]
		public void GroupRepairOrderThenIdleRepairFinishes()
		{
			using (Play play = Play.Team())
			{
				Car(play).durability_ = 40;
				// Group 1's page -> 修理の指示 -> the repair list (修理するマシン) -> 修理する.
				play.Run("tap 40 385", "wait 10", "tap 170 225", "wait 30");
				string screen = play.Run("wait 5");
				Assert.Contains("修理するマシン", screen);
				Assert.Contains("修理する", screen);
				screen = play.Run("tap 120 275", "wait 20");
				Assert.Contains("ルーキー号の修理を指示しました", screen);
				dynamic g = play.AppData.groups_[0];
				Assert.Equal(3, (int)g.mecWork_);
				// The group page told the time left in the language's units.
				Assert.Matches(@"残り\d+(分|秒)", play.screen_.ToString());
				// Time passes: the group finishes the repair on its own.
				g.mecLastTime_ -= 3600000L;
				play.Run("wait 60");
				Assert.Equal(100, (int)Car(play).durability_);
				Assert.Equal(0, (int)g.mecWork_);
			}
		}

		[Fact]
		public void PaintCarFromGarageKeptInSave()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			int colour;
			using (Play play = Play.Factory(save))
			{
				colour = ((int)Car(play).color_ + 1) % 9;
				// Garage list, the car row, the panel's paint box, then a colour of the grid (3 x 3).
				GarageList(play);
				play.Run("tap 100 130", "wait 5", "tap 95 370", "wait 20");
				string tap = string.Format("tap {0} {1}", 60 + 56 * (colour % 3), 140 + 52 * (colour / 3));
				play.Run(tap, "wait 3", tap, "wait 20");
				Assert.Equal(colour, (int)Car(play).color_);
				play.Run("key BACK", "wait 10", "key BACK", "wait 20");
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
			}
			using (Play play = new Play(save))
			{
				play.Run("wait 5", "tap 100 125", "wait 40");
				Assert.Equal(colour, (int)Car(play).color_);
			}
		}

		[Fact]
		public void ResearchTuneKitThenTuneTwiceSecondShortOfPoints()
		{
			using (Play play = Play.Team())
			{
				play.AppData.AddPoint(500 - Points(play));
				// Lab: the tune-up kit research (200 points); an hour later the group has it.
				play.Run("tap 30 410", "wait 10", "tap 30 70", "wait 15", "tap 100 192", "wait 3", "tap 100 192", "wait 15");
				play.CloseTalks(10);
				play.Run("tap 120 240", "wait 20");
				play.CloseTalks(10);
				Assert.Equal(300, Points(play));
				play.AppData.groups_[0].mecLastTime_ -= 36000000L;
				play.Run("wait 150");
				Assert.True((bool)play.AppData.Check(0x2000));
				// A model the team has developed is tunable (as the end of its development, Group.CompleteWork, marks it).
				dynamic data = play.AppData.carData_[0];
				data.tunePossible_ = true;
				int speed = (int)data.GetSpeck(1, null, true, true);
				// Garage list -> the panel's tune box -> the model -> 最高速 -> the group starts.
				GarageList(play);
				string screen = play.Run("tap 120 370", "wait 20");
				Assert.Contains("車種の改良", screen);
				play.Run("tap 100 155", "wait 3", "tap 100 155", "wait 20", "tap 100 155", "wait 3", "tap 100 155", "wait 20");
				play.CloseTalks(10);
				play.Run("tap 120 240", "wait 20");
				play.CloseTalks(10);
				Assert.Equal(100, Points(play));
				Assert.Equal(4, (int)play.AppData.groups_[0].mecWork_);
				play.AppData.groups_[0].mecLastTime_ -= 360000000L;
				screen = play.Run("wait 150");
				Assert.Contains("最高速が向上しました!!", screen);
				play.Run("key ENTER", "wait 30");
				Assert.Equal(1, (int)data.tuneCount_[0]);
				Assert.True((int)data.GetSpeck(1, null, true, true) > speed);
				// The second tune-up (加速, 200 points) with 100 points: refused with the game's message.
				// This time through the lab's 車種の改良をする row (where the researched kit was).
				play.Run("tap 30 410", "wait 10", "tap 30 70", "wait 15", "tap 100 192", "wait 3", "tap 100 192", "wait 20",
					"tap 100 155", "wait 3", "tap 100 155", "wait 20");
				screen = play.Run("tap 100 171", "wait 3", "tap 100 171", "wait 20");
				Assert.Contains("メッセージ", screen);
				Assert.Equal(0, (int)data.tuneCount_[1]);
				Assert.Equal(100, Points(play));
			}
		}

		[Fact]
		public void FitTwoPartsThenSellOne()
		{
			using (Play play = Play.Factory())
			{
				dynamic store = play.Type("game.Store").GetMethod("GetInstance").Invoke(null, null);
				dynamic parts = play.AppData.partsData_;
				foreach (int id in new[] { 1, 3 })
					store.Add(Activator.CreateInstance(play.Type("game.Parts"), parts[id], null), true);
				long money = (long)play.AppData.save_.lngs[0];
				Assert.Equal(150, (int)Car(play).GetSpeck(1, true, true));
				play.Run(FirstCar);
				// Engine slot -> ターボエンジン (engine +20 -> top speed), then the tyre slot -> ハイグリップタイヤ.
				play.Run("tap 30 245", "wait 3", "tap 30 245", "wait 30", "tap 100 163", "wait 3", "tap 100 163", "wait 30");
				Assert.Equal(170, (int)Car(play).GetSpeck(1, true, true));
				play.Run("tap 57 245", "wait 3", "tap 57 245", "wait 30", "tap 100 163", "wait 3", "tap 100 163", "wait 30");
				Assert.Equal("ターボエンジン", (string)Car(play).parts_[0].GetData().name_);
				Assert.Equal("ハイグリップタイヤ", (string)Car(play).parts_[1].GetData().name_);
				// Garage list, parts tab, the fitted engine -> パーツ情報 -> sell (2,000円, after unfit and merge) -> はい: off the car, money in.
				play.Run("key BACK", "wait 10", "key BACK", "wait 10");
				GarageList(play);
				play.Run("tap 150 84", "wait 20", "tap 100 120", "wait 3", "tap 100 120", "wait 30");
				Assert.Contains("売却します", play.Run("tap 155 270", "wait 15"));
				play.Run("tap 80 240", "wait 3", "tap 80 240", "wait 20");
				Assert.Equal(money + 2000L, (long)play.AppData.save_.lngs[0]);
				Assert.Null(Car(play).parts_[0]);
				Assert.Equal(150, (int)Car(play).GetSpeck(1, true, true));
				Assert.Equal("ハイグリップタイヤ", (string)Car(play).parts_[1].GetData().name_);
				Assert.Equal(0, (int)store.stock_.Count);
			}
		}
	}
}
