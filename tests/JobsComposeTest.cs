using System;
using System.Linq;
using Xunit;

namespace tests
{
	/// <summary>Merging cars (compose), evolving a car, the hall of fame.</summary>
	public class JobsComposeTest
	{
		// Garage bar -> the first car -> compose: the material list.
		static readonly string[] Compose = { "tap 24 385", "wait 10", "tap 100 130", "wait 3", "tap 100 130", "wait 10", "tap 65 285", "wait 20" };

		// A new team with that many cars of the first model (the others as a shop or a design would give them).
		static Play Start(int cars)
		{
			Play play = Play.Factory();
			for (int i = 1; i < cars; i++)
				play.AppData.AddDataPack((dynamic)Activator.CreateInstance(play.Type("game.DataPack"), Activator.CreateInstance(play.Type("game.Car"), -1, 0, 0, -1)));
			return play;
		}


		static int Cars(Play play) { return (int)play.AppData.garage_.Count; }

		// The first material's add button, start, yes, and the result counted in; then the tap that closes it.
		static string Merge(Play play, int row = 0)
		{
			return play.Run("tap 170 " + (177 + 23 * row), "wait 10", "tap 120 306", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 130", "tap 120 200", "wait 10");
		}

		[Fact]
		public void MergeFittedPart()
		{
			using (Play play = Start(1))
			{
				// Two engines: one fitted to the car, one in the store.
				dynamic app = play.AppData;
				Type pt = play.Type("game.Parts");
				dynamic store = play.Type("game.Store").GetMethod("GetInstance").Invoke(null, null);
				dynamic fitted = Activator.CreateInstance(pt, app.partsData_[0], null);
				store.Add(fitted, true);
				store.Add((dynamic)Activator.CreateInstance(pt, app.partsData_[0], null), true);
				app.garage_[0].SetEquip(0, fitted);
				long money = play.Money();
				play.Run(Compose);
				play.CloseTalks(10);
				// The part's tab, the spare engine as material.
				string screen = play.Run("tap 137 94", "wait 20") + play.CloseTalks(10);
				Assert.Contains("(33,121) ノーマルエンジン", screen);
				screen = Merge(play);
				Assert.Contains("230円", screen);
				Assert.Equal(money - 230, play.Money());
				// A great success (1 in 8) doubles the 60 to 120: a level up, 20 over.
				Assert.Equal((int)fitted.level_ == 1 ? 60 : 20, (int)fitted.exp_);
				Assert.Same(fitted, app.garage_[0].parts_[0]);
				Assert.Equal(0, (int)store.stock_.Count);
			}
		}

		[Fact]
		public void MergeCarsTwice()
		{
			using (Play play = Start(3))
			{
				long money = play.Money();
				string screen = play.Run(Compose) + play.CloseTalks(10);
				Assert.Contains("合成素材を選びましょう", screen);
				screen = Merge(play);
				Assert.Contains("300円", screen);
				Assert.Contains("素材を消費して、", screen);
				Assert.Equal(2, Cars(play));
				Assert.Equal(money - 300, play.Money());
				// 100 experience: level 2 (a critical merge, one in eight, doubles it).
				int level = (int)play.AppData.garage_[0].level_;
				Assert.True(level >= 2);
				money = play.Money();
				// The used car's row stays (none left of it): the second car is the next row.
				screen = Merge(play, 1);
				// The cost grows with the car's level: 300 + 10g + 5g² (g = level - 1), rounded.
				long cost = level == 2 ? 320 : 340;
				Assert.Contains(string.Format("{0:N0}円", cost), screen);
				Assert.Equal(1, Cars(play));
				Assert.Equal(money - cost, play.Money());
				Assert.Equal(level, (int)play.AppData.garage_[0].level_);
				Assert.Equal(100, (int)play.AppData.garage_[0].exp_);
			}
		}

		[Fact]
		public void MergeWithTooLittleMoneyIsRefused()
		{
			using (Play play = Start(2))
			{
				play.AppData.save_.lngs[0] = 299L;
				play.Run(Compose);
				play.CloseTalks(10);
				string screen = play.Run("tap 170 177", "wait 10", "tap 120 306", "wait 10");
				Assert.Contains("300円", screen);
				// The game's shortage dialog with the money missing (1).
				Assert.Contains("メッセージ", screen);
				Assert.Matches(@"\) 1\n", screen);
				Assert.DoesNotContain("素材を消費して、", screen);
				Assert.Equal(2, Cars(play));
				Assert.Equal(299L, play.Money());
				Assert.Equal(1, (int)play.AppData.garage_[0].level_);
			}
		}

		// Evolution unlocked, the research points, the free driver; then the garage list; its popup slides in by the clock
		// (waited out), then its Evolution box (the middle one, tapped below the swipe strip that covers it) -> the first
		// car -> its window.
		static string EvolveWindow(Play play, int points)
		{
			play.AppData.On(0x40000);
			play.AppData.AddResearch(points - (int)play.AppData.GetPoint());
			play.AddFreeDriver();
			string screen = "";
			for (int i = 0; i < 5 && !screen.Contains("進化選択"); i++)
			{
				if (i > 0) play.Run("key BACK", "wait 5", "key BACK", "wait 5", "key BACK", "wait 5");
				play.Run("tap 24 385", "wait 20");
				screen = play.Run("tap 120 398", "wait 30");
			}
			return play.Run("tap 100 143", "wait 3", "tap 100 143", "wait 30");
		}

		[Fact]
		public void EvolveCar()
		{
			using (Play play = Start(2))
			{
				dynamic app = play.AppData;
				string screen = EvolveWindow(play, 12000);
				Assert.Contains("マシンの進化", screen);
				Assert.Contains("ルーキー号+1", screen);
				Assert.Contains("10000", screen);
				// Next -> group 1 -> start -> yes: the material car goes, the points are paid, the group works.
				screen = play.Run("tap 120 290", "wait 30", "tap 120 242", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 20");
				Assert.Contains("※ルーキー号は消費されます", screen);
				Assert.Equal(7, (int)app.groups_[0].mecWork_);
				Assert.Equal(1, Cars(play));
				Assert.Equal(2000, (int)app.GetPoint());
				// Some hours pass: the evolved car.
				app.groups_[0].mecLastTime_ -= 36000000L;
				screen = play.Run("wait 200");
				Assert.Contains("進化完了", screen);
				play.Run("tap 120 200", "wait 20");
				Assert.Equal(0, (int)app.groups_[0].mecWork_);
				Assert.Equal(1, (int)app.garage_[0].grade_);
				Assert.Equal("ルーキー号+1", (string)app.garage_[0].name_);
			}
		}

		[Fact]
		public void EvolveWithTooFewPointsIsRefused()
		{
			using (Play play = Start(2))
			{
				dynamic app = play.AppData;
				EvolveWindow(play, 9999);
				string screen = play.Run("tap 120 290", "wait 20");
				// The game's shortage dialog with the points missing (the window's 10000 less 9999).
				Assert.Contains("メッセージ", screen);
				Assert.Matches(@"\) 1\n", screen);
				Assert.DoesNotContain("進化するグループ", screen);
				Assert.Equal(2, Cars(play));
				Assert.Equal(9999, (int)app.GetPoint());
			}
		}

		[Fact]
		public void FirstGrandPrixWinOpensEvolutionAndFame()
		{
			using (Play play = Start(1))
			{
				dynamic app = play.AppData;
				Assert.False((bool)app.Check(0x40000));
				// The champion script of the first GP, queued as the race result queues it.
				app.AddDelayScript(app.entryData_[7].champScriptTrue_, "ジャパンGP", null, 1);
				play.Run("wait 30");
				Assert.True((bool)app.Check(0x40000));
				Assert.Equal(1, (int)app.entryData_[23].state_);
			}
		}

		// Race list's grand prix tab -> the fame event's window.
		static readonly string[] FameWindow = { "tap 118 149", "wait 10", "tap 100 180", "wait 3", "tap 100 180", "wait 30" };

		[Fact]
		public void FameEventWinPutsTheCarInTheHall()
		{
			using (Play play = Start(2))
			{
				dynamic app = play.AppData;
				play.AddFreeDriver();
				app.ExecEvent(369);
				// Race list -> grand prix tab -> the fame event.
				play.EntryList();
				string screen = play.Run(FameWindow.Take(2).ToArray());
				Assert.Contains("殿堂入りイベント", screen);
				screen = play.Run(FameWindow.Skip(2).ToArray());
				// No car in the hall yet, of the one model the team has; the hall of fame list.
				Assert.Contains("殿堂(0/1台)", screen);
				screen = play.Run("tap 174 284", "wait 30");
				Assert.Contains("殿堂入りした車", screen);
				Assert.Contains("ルーキー号", screen.Substring(screen.IndexOf("殿堂入りした車")));
				// Enter: the car to run, decided; the event is the team's running grand prix.
				screen = play.Run("key BACK", "wait 20", "tap 65 284", "wait 30");
				Assert.Contains("出場するマシン", screen);
				play.Run("tap 24 120", "wait 5", "tap 57 285", "wait 30");
				dynamic car = app.garage_[1];
				Assert.Equal(23, (int)app.save_.ints[23]);
				// The entry saved; continued, the event keeps the chosen car, and the final is raced with it.
				app.ContinueGame();
				car = app.garage_[1];
				Assert.Same(car, app.entryData_[23].fameCar_);
				play.Run("key ENTER", "wait 20");
				// A car far above the field; the event's countdown runs out and it is raced and won.
				for (int i = 0; i < car.speck_.Length; i++) car.speck_[i] *= 20;
				app.save_.lngs[3] += 600000L;
				play.Run("wait 10");
				screen = play.RunToFactory("tap 120 269", "wait 5", "tap 120 269", "wait 200");
				// The driver speaks the race estimation before the final.
				Assert.Matches(@"(相性|苦手|いい走り)[^\n]*\n\(\d+,246\) 赤井 ショウ", screen);
				Assert.Contains("ルーキー号が登録されました!!", screen);
				Assert.Equal(1, (int)app.entryData_[23].championCount_);
				play.CloseTalk(10);
				// The hall and the first win's record stay over a save and a continue.
				app.SaveGame();
				app.ContinueGame();
				Assert.Equal((int)app.groups_[0].driver_, (int)app.carData_[0].fameRecord_.driver_);
				Assert.Equal((int)app.groups_[0].driver_, (int)app.entryData_[23].winningRecord_.driver_);
				// The podium brought the prize race: its news is closed. The list is longer now (the licence row): its grand prix tab sits higher.
				play.Run("wait 100");
				play.CloseForms(10);
				play.EntryList();
				screen = play.Run(FameWindow.Select(l => l == "tap 118 149" ? "tap 118 130" : l).ToArray());
				Assert.Contains("殿堂(1/1台)", screen);
				screen = play.Run("tap 174 284", "wait 30");
				Assert.Matches(@"ルーキー号\n\(\d+,\d+\) \d+年", screen);
				// The model is in the hall: entering it again is refused with the game's own note.
				screen = play.Run("key BACK", "wait 20", "tap 65 284", "wait 30", "tap 57 285", "wait 30");
				Assert.Contains("この車種は殿堂入り済みです", screen);
			}
		}
	}
}
