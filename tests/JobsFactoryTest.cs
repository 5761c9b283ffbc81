using System;
using Xunit;

namespace tests
{
	/// <summary>The factory jobs: build, facility info, staff hire / fire / training.</summary>
	public class JobsFactoryTest
	{
		// Main menu "建築", then a tab of the build list (環境 70, 貯蔵 120, 施設 170) and a cell (twice: select, decide).
		private static readonly string[] BuildMenu = { "tap 30 410", "wait 5", "tap 30 15", "wait 5" };

		private static string Build(Play play, int tabX, int cellX, int cellY)
		{
			play.Run(BuildMenu);
			return play.Run("tap " + tabX + " 122", "wait 3", "tap " + tabX + " 122", "wait 5",
				"tap " + cellX + " " + cellY, "wait 3", "tap " + cellX + " " + cellY, "wait 10") + play.CloseTalks(10);
		}

		/// <summary>A tap moves the build cursor to a cell, a second tap on it decides.</summary>
		private static string Place(Play play, int x, int y)
		{
			return play.Run("tap " + x + " " + y, "wait 10", "tap " + x + " " + y, "wait 10");
		}

		/// <summary>Bottom bar "groups" (group 1), then, once the popup has slid in, its icon at x (Employ 105, Layoff 165).</summary>
		private static string Popup(Play play, int x)
		{
			return play.Run("tap 40 385", "wait 20", "tap " + x + " 372", "wait 10");
		}

		private static int Driver(Play play) { return (int)play.AppData.groups_[0].driver_; }


		private static int Count(Play play, int model) { return (int)play.AppData.mapFactory_.modelBuildings_[model].Count; }

		/// <summary>Group 1, popup Layoff (the member list), the first member, "解雇する"; returns the screen of that tap.</summary>
		private static string AskFire(Play play)
		{
			Popup(play, 165);
			play.Run("tap 100 145", "wait 3", "tap 100 145", "wait 10");
			return play.Run("tap 110 290", "wait 10");
		}

		/// <summary>AskFire, then yes.</summary>
		private static string Fire(Play play)
		{
			string screen = AskFire(play);
			play.Run("tap 80 240", "wait 3", "tap 80 240", "wait 10");
			play.CloseTalks(10);
			play.Run("key BACK", "wait 10");
			return screen;
		}

		/// <summary>BACK until the factory is the top form again, its talks closed.</summary>
		private static void Back(Play play)
		{
			dynamic forms = play.Forms;
			for (int i = 0; i < 6 && (int)forms.GetTopForm().GetId() != 3; i++)
			{
				play.CloseTalks(10);
				play.Run("key BACK", "wait 10");
			}
			play.CloseTalks(10);
		}

		/// <summary>Group 1, popup Employ, the offer at row y (the first driver), "雇用する"; returns the id of who joined the team.</summary>
		private static int Hire(Play play, int y = 165)
		{
			dynamic chars = play.AppData.characters_;
			bool[] was = new bool[chars.Length];
			for (int i = 0; i < chars.Length; i++) was[i] = chars[i] != null && chars[i].team_ != null;
			Popup(play, 105);
			play.CloseTalks(10);
			play.Run("tap 100 " + y, "wait 3", "tap 100 " + y, "wait 10", "tap 110 290", "wait 10");
			play.CloseTalks(10);
			Back(play);
			for (int i = 0; i < chars.Length; i++)
				if (chars[i] != null && chars[i].team_ != null && !was[i]) return i;
			return -1;
		}

		[Fact]
		public void BuildTreesFacilityAndDemolish()
		{
			using (Play play = Play.Factory())
			{
				long money = play.Money();
				Build(play, 120, 60, 150);                  // tree, 50
				Place(play, 150, 106);
				Place(play, 60, 91);
				string screen = play.Run("tap 60 91", "wait 10");   // the same cell again
				Assert.Contains("施設と重なっています", screen);
				play.Run("key BACK", "wait 5", "key BACK", "wait 5");
				Assert.Equal(2, play.Chips(8));
				Build(play, 170, 60, 150);                  // 回収所, 500, built by the carpenter
				Place(play, 180, 151);
				play.Run("key BACK", "wait 5");
				Assert.Equal(1, Count(play, 202));
				Assert.True((bool)play.AppData.mapFactory_.modelBuildings_[202][0].IsConstructing());
				screen = Build(play, 170, 150, 150);        // a second site: no free carpenter
				Assert.Contains("全ての大工小屋が作業中です", screen);
				play.Run("key BACK", "wait 5", "key BACK", "wait 5");
				// A tap on 撤去 moves the selection there as a key does: 詳細 leaves the soft keys.
				play.Run(BuildMenu);
				Assert.Contains("詳細", play.Run("tap 70 122", "wait 3", "tap 70 122", "wait 5"));
				Assert.DoesNotContain("詳細", play.Run("tap 150 150", "wait 3"));
				play.Run("tap 150 150", "wait 10");         // demolish (removal 10)
				Place(play, 150, 106);
				Place(play, 180, 151);                      // the site too (removal 100): its carpenter is free
				play.Run("key BACK", "wait 5");
				Assert.Equal(1, play.Chips(8));
				Assert.Equal(0, Count(play, 202));
				Assert.Equal(1, (int)play.AppData.GetIdleCarpenters());
				Assert.Equal(money - 50 - 50 - 500 - 10 - 100, play.Money());
			}
		}

		[Fact]
		public void FacilityInfoWantsMedalsThenSiteFinishes()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, 60, 150);
				Place(play, 180, 151);
				play.Run("key BACK", "wait 5");
				string screen = play.Run("tap 180 151", "wait 10");
				Assert.Contains("回収所 完成まで", screen);
				screen = play.Run("tap 60 280", "wait 10");        // いますぐ完了 without medals
				Assert.Contains("GPメダルが足りません", screen);
				play.Run("key BACK", "wait 5", "key BACK", "wait 5");
				play.AppData.save_.lngs[3] += 31000L;               // the build time passes
				screen = play.Run("wait 10", "tap 180 151", "wait 10");
				Assert.Contains("部品を回収してお金にします。", screen);
				Assert.False((bool)play.AppData.mapFactory_.modelBuildings_[202][0].IsConstructing());
				Assert.Equal(1, (int)play.AppData.GetIdleCarpenters());
			}
		}

		[Fact]
		public void FuelCollectorFillsWithTimeAndATapTakesItIntoTheTank()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, 157, 212);                 // 燃料回収箱, 300 (10 s; 50L in its produce time, 60 s)
				Assert.Contains("燃料回収箱ができました", Place(play, 180, 151) + play.CloseTalks(10));
				play.Run("key BACK", "wait 5");
				play.AppData.save_.lngs[3] += 11000L;
				play.Run("wait 10");
				dynamic box = play.AppData.mapFactory_.modelBuildings_[216][0];
				Assert.False((bool)box.IsConstructing());
				string info = play.Run("tap 180 151", "wait 10");   // its info, ten frames
				Assert.Contains("燃料を集めて貯めます。", info);
				Assert.Equal(0, (int)box.stock_);
				string empty = play.Tap(info, 2);                   // 回収する with nothing in it
				Assert.Contains("回収できる量が溜まってません", empty);
				Assert.DoesNotContain("タンクが満杯です", empty);
				play.Run("key BACK", "wait 5");
				play.AppData.save_.lngs[3] += 30000L;
				play.Run("wait 5");
				int stock = (int)box.stock_;
				Assert.InRange(stock, 25, 26);                      // half of 50 (ten frames of the tap on top)
				Assert.Contains("タンクが満杯です", play.Run("tap 180 151", "wait 10"));   // the tank is full
				long money = play.Money();
				play.AppData.SubFuel(100);                  // room in the full tank
				int fuel = (int)play.AppData.GetFuel();
				play.Run("tap 180 151", "wait 10");         // ready: the tap takes it into the fuel tank
				Assert.Equal(fuel + stock, (int)play.AppData.GetFuel());
				Assert.Equal(money, play.Money());
			}
		}

		[Fact]
		public void MoveFacilityThenPickAnother()
		{
			using (Play play = Play.Factory())
			{
				Build(play, 170, 60, 150);                  // 回収所
				Place(play, 180, 151);
				play.Run("key BACK", "wait 5");
				dynamic site = play.AppData.mapFactory_.modelBuildings_[202][0];
				string screen = play.Run("tap 180 151", "wait 10");   // its info, under construction
				Assert.Contains("(18,404) 移動", screen);             // soft key 1
				play.Run("tap 30 410", "wait 10");
				Place(play, 150, 106);
				// The moved site keeps its carpenter and is finished.
				Assert.Same(site, play.AppData.mapFactory_.modelBuildings_[246][0].constructionSite_);
				play.AppData.save_.lngs[3] += 31000L;
				play.Run("wait 10");
				Assert.False((bool)site.IsConstructing());
				int[] first = { (int)site.mapchip_.GetXi(), (int)site.mapchip_.GetYi() };
				Assert.Contains("どこに移動しますか？", play.Run("tap 150 106", "wait 10"));   // a tap on it picks it again
				Assert.Equal(1, (int)play.AppData.frmGame_.buildPermissions_[first[1]][first[0]]);   // its own cells stay open to it
				Place(play, 180, 151);
				Assert.NotEqual(first, new[] { (int)site.mapchip_.GetXi(), (int)site.mapchip_.GetYi() });
				Assert.Same(site, play.AppData.mapFactory_.modelBuildings_[202][0]);
			}
		}

		[Fact]
		public void HireDriverThenApplicantsComeWithTheHours()
		{
			using (Play play = Play.Factory())
			{
				if (Driver(play) != -1) Fire(play);         // no driver: the game offers one
				long start = play.Money();
				int id = Hire(play);
				Assert.True(id >= 0);
				long cost = (long)play.AppData.characters_[id].GetContractCost();
				Assert.Equal(id, (int)play.AppData.groups_[0].driver_);
				Assert.Equal(start - cost, play.Money());
				Assert.False((bool)play.AppData.characters_[id].CheckOfferList());
				// The offers withdrawn: none, until the hours pass and new people apply.
				foreach (dynamic c in play.AppData.characters_)
					if (c != null) c.isOffer_ = false;
				Assert.Contains("応募が一件もありません", Popup(play, 105));
				Back(play);
				play.AppData.save_.lngs[3] += 2 * 3600000L;
				play.Run("wait 30");
				Assert.DoesNotContain("応募が一件もありません", Popup(play, 105));
			}
		}

		[Fact]
		public void RoomRebuildKeepsOneFigurePerMemberAndItsBalloon()
		{
			using (Play play = Play.Team())
			{
				dynamic app = play.AppData;
				int id = Driver(play);
				dynamic figure = app.SearchHuman(id);
				figure.fukidashiNo_ = 5;
				figure.fukidashiTimeMax_ = 100;
				app.ResetRoomObjects(0);
				int figures = 0;
				foreach (dynamic h in app.humans_[0])
					if ((int)h.characterIndex_ == id) figures++;
				Assert.Equal(1, figures);
				Assert.Equal(5, (int)app.SearchHuman(id).fukidashiNo_);
			}
		}

		[Fact]
		public void FireDriverFromGroupPopup()
		{
			using (Play play = Play.Factory())
			{
				if (Driver(play) == -1) Hire(play);
				int id = Driver(play);
				Assert.True(id >= 0);
				// The only member of a group at work (a car development) can't be fired.
				dynamic group = play.AppData.groups_[0];
				group.mecWork_ = 1;
				group.mecMaxTime_ = 100000;
				string busy = AskFire(play);
				Assert.DoesNotContain("解雇しますか", busy);
				Assert.Contains("作業中です", busy);            // the busy talk (event 264)
				Back(play);
				Assert.Equal(id, Driver(play));
				group.ResetWork(true);
				Assert.Contains("解雇しますか", Fire(play));
				Assert.Equal(-1, (int)play.AppData.groups_[0].driver_);
				Assert.Null(play.AppData.characters_[id].team_);
			}
		}

		[Fact]
		public void ContractRunsOutAndIsRenewed()
		{
			using (Play play = Play.Factory())
			{
				if (Driver(play) == -1) Hire(play);
				dynamic driver = play.AppData.characters_[Driver(play)];
				Assert.Equal(30, (int)driver.contract_);
				// A day: one day less; the day's notices close.
				play.AppData.save_.lngs[3] += 86400000L;
				play.Run("wait 60");
				Assert.Equal(29, (int)driver.contract_);
				dynamic forms = play.Forms;
				for (int i = 0; i < 10 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key ENTER", "wait 40");
				// The last day runs out: after the notices, the renewal.
				driver.contract_ = 1;
				play.AppData.save_.lngs[3] += 86400000L;
				string screen = play.Run("wait 60");
				for (int i = 0; i < 10 && !screen.Contains("契約更新"); i++) screen = play.Run("key ENTER", "wait 40");
				Assert.Contains("契約更新", screen);
				// 再契約する, yes: the fee is paid and a new contract runs.
				long money = play.Money() - (int)driver.GetReContractCost();
				play.Run("tap 60 290", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 20");
				Assert.Equal(30, (int)driver.contract_);
				Assert.Equal((int)driver.id_, Driver(play));
				Assert.Equal(money, play.Money());
			}
		}

		[Fact]
		public void TrainDriverNeedsAMember()
		{
			using (Play play = Play.Factory())
			{
				if (Driver(play) != -1) Fire(play);
				string screen = play.Run("tap 40 385", "wait 5", "tap 70 222", "wait 10");
				Assert.Contains("訓練可能なメンバーがいません", screen);
				play.Run("key BACK", "wait 5", "key BACK", "wait 10");
				Hire(play);
				play.AppData.ExecEvent(330, null, null);   // a race result before any paid training: guide 11 on the driver
				play.CloseTalks(10);
				Assert.True((bool)play.AppData.IsTouchGuideVisible(11));
				long money = play.Money();
				dynamic driver = play.AppData.characters_[Driver(play)];
				int[] before = (int[])driver.status_.Clone();
				play.Run("tap 40 385", "wait 5", "tap 70 222", "wait 10");
				play.CloseTalks(10);
				screen = play.Run("tap 120 175", "wait 3", "tap 120 175", "wait 30");
				Assert.Contains("ランニング中", screen);
				Assert.True(play.Money() < money);          // the training's fee
				Assert.False((bool)play.AppData.IsTouchGuideVisible(11));
				play.Run("wait 60", "key ENTER", "wait 80", "key ENTER", "wait 10", "key BACK", "wait 10", "key BACK", "wait 10");
				// The training's gains land in the status.
				int gained = 0;
				for (int i = 0; i < before.Length; i++)
				{
					gained += (int)driver.trainingStatus_[i];
					Assert.Equal(before[i] + (int)driver.trainingStatus_[i], (int)driver.status_[i]);
				}
				Assert.True(gained > 0);
				// A level-up in top condition adds the level's gains it shows, and nothing of the condition.
				driver.tension_ = 4;
				driver.level_ += 1;
				before = (int[])driver.status_.Clone();
				dynamic levelUp = Activator.CreateInstance(play.Type("form.SubForm"), 41);
				dynamic rows = Activator.CreateInstance(play.Type("java.util.Vector"));
				rows.AddElement(new int[] { (int)driver.id_, 1 });
				levelUp.ary1_ = rows;
				dynamic forms = play.Forms;
				forms.Push(levelUp);
				play.Run("wait 10");
				int[] gains = (int[])levelUp.list2_;
				for (int i = 0; i < 4 && ReferenceEquals(forms.GetTopForm(), levelUp); i++) play.Run("key ENTER", "wait 80");
				for (int i = 0; i < before.Length; i++) Assert.Equal(before[i] + gains[i], (int)driver.status_[i]);
				Assert.True(gains[0] > 0);
				// The training skill (トレーニング, 25% at level 5) adds to each gain the screen foresees: 耐久走's 4 becomes 5.
				dynamic endurance = play.AppData.trainingData_[4];
				int[] plain = (int[])play.AppData.GetTrainingUpStatusTest(endurance, driver);
				driver.skillLevels_[5] = 5;
				int[] boosted = (int[])play.AppData.GetTrainingUpStatusTest(endurance, driver);
				for (int i = 0; i < plain.Length; i++) Assert.Equal(plain[i] + plain[i] * 25 / 100, boosted[i]);
				Assert.Equal(5, boosted[4]);
			}
		}

		[Fact]
		public void TrainingWithTooLittleEnergyIsRefused()
		{
			using (Play play = Play.Team())
			{
				play.AppData.characters_[1].energy_ = 0;
				long money = play.Money();
				play.Run("tap 40 385", "wait 5", "tap 70 222", "wait 10");
				play.CloseTalks(10);                        // the training's hint (event 361)
				string screen = play.Run("tap 120 175", "wait 3", "tap 120 175", "wait 30");
				Assert.Contains("体力が足りません", screen);        // the driver says so (event 140)
				Assert.DoesNotContain("ランニング中", screen);
				Assert.Equal(money, play.Money());
			}
		}

		[Fact]
		public void MechanicTrainingWantsAMechanicAndTakesTheShownTime()
		{
			using (Play play = Play.Factory())
			{
				string screen = play.Run("tap 205 300", "wait 10");  // the training room (208)
				Assert.Contains("トレーニング室", screen);
				screen = play.Run("key ENTER", "wait 10");
				Assert.Contains("メカニックがいません", screen);
				Back(play);
				Hire(play, 233);                            // the first offered mechanic
				play.Run("tap 205 300", "wait 10", "key ENTER", "wait 10");
				Assert.Contains("10分", play.Run("tap 100 150", "wait 3", "tap 100 150", "wait 30"));
				play.Run("tap 120 298", "wait 10");         // スタート
				Assert.Equal(10 * 60000L, (long)play.AppData.mapFactory_.modelBuildings_[208][0].laboTask_.totalTime_);
			}
		}
	}
}
