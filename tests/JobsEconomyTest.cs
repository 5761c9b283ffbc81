using Xunit;

namespace tests
{
	/// <summary>Lab, technology, store, shops, lottery and the daily bonus, driven as a player.</summary>
	public class JobsEconomyTest
	{
		// The first-boot talk closed; then the shop panel's tab at the right edge opened.
		private static readonly string[] ShopPanel = { "tap 244 180", "wait 30" };

		// Key presses, each followed by a few frames: ("DOWN", 4, "ENTER", 1) presses DOWN four times, then ENTER.
		private static string[] Keys(params object[] presses)
		{
			System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
			for (int i = 0; i < presses.Length; i += 2)
			{
				for (int n = 0; n < (int)presses[i + 1]; n++) { lines.Add("key " + presses[i]); lines.Add("wait 10"); }
			}
			return lines.ToArray();
		}

		// Rows down in a shop, then buy; the shop's thanks (its talk) closed.
		private static string Buy(Play play, int downs)
		{
			return play.Run(Keys("DOWN", downs, "ENTER", 1)) + play.CloseTalks(10);
		}

		private static dynamic Top(Play play)
		{
			dynamic man = play.Forms;
			return man.GetTopForm();
		}

		[Fact]
		public void ShopsSellItemsAndABuildingIntoStoreAndBuildStockAndRefills()
		{
			using (Play play = Play.Factory())
			{
				long money = (long)play.AppData.save_.lngs[0];
				play.Run(ShopPanel);
				string screen = play.Run("tap 225 100", "wait 20") + play.CloseTalks(10);
				Assert.Contains("カーショップ", screen);
				Assert.Contains("店員 マリ", screen);                 // the shop's own clerk greets (event 277)
				// RIGHT turns to the next page (the drinks and tools) and LEFT back.
				screen = play.Run("key RIGHT", "wait 10");
				Assert.Contains("ドリンク", screen);
				Assert.DoesNotContain("持ち物の売却", screen);
				play.Run("key LEFT", "wait 10");
				// The drink (1,000) a row down, then the textbook (1,500).
				Buy(play, 1);
				Buy(play, 1);
				Assert.Equal(money - 2500L, (long)play.AppData.save_.lngs[0]);
				Assert.Equal(1, (int)play.AppData.itemData_[10].stock_);
				Assert.Equal(1, (int)play.AppData.itemData_[11].stock_);
				// Five rows down the advertising tower (8,000): a building for the build menu.
				Buy(play, 5);
				Assert.Equal(money - 10500L, (long)play.AppData.save_.lngs[0]);
				Assert.Equal(1, (int)play.AppData.chipModels_[221].stocks_.Count);
				// The store on the bottom bar (id 47 value 0) lists them.
				play.Run("key BACK", "wait 10");
				play.CloseTalks(10);
				screen = play.Run("tap 8 385", "wait 20");
				Assert.Contains("持ち物", screen);
				Assert.Contains("ドリンク", screen);
				Assert.Contains("教本", screen);
				Assert.Contains("x1", screen);
				Assert.DoesNotContain("x-1", screen);
				// The item shop refills: the full fuel tank's row is not offered; the nitro, 30% of the empty 500 L
				// tank, 150 L for 15 medals, none held; then with 20.
				play.Run("key BACK", "wait 10");
				play.Run(ShopPanel);
				screen = play.Run("tap 225 150", "wait 20") + play.CloseTalks(10);
				Assert.Contains("アイテムショップ", screen);
				Assert.DoesNotContain("燃料", screen);
				Assert.Contains("15枚不足", play.Run(Keys("DOWN", 1, "ENTER", 1)));
				play.Run("key BACK", "wait 10");
				play.AppData.AddMedal(20, 0);
				Buy(play, 0);
				Assert.Equal(5, (int)play.AppData.GetMedal());
				Assert.Equal(150, (int)play.AppData.GetNitro());
			}
		}

		[Fact]
		public void LotteryDrawsFreeItemLotAndRefusesPaidCarLotWithoutMedals()
		{
			string save;
			using (Play play = Play.Factory())
			{
				play.Run(ShopPanel);
				play.Run("tap 225 235", "wait 40");
				int before = (int)play.AppData.store_.GetStocks().Count;
				// Item lottery (free): choose the category, the lot, then a tap on the cut button.
				play.Run("tap 40 140", "wait 30", "tap 120 237", "wait 30", "tap 120 350", "wait 400");
				Assert.Equal(before + 1, (int)play.AppData.store_.GetStocks().Count);
				Assert.False((bool)play.AppData.lotData_[2].free_);
				// Car lottery costs 30 medals: none held.
				string screen = play.Run("key ENTER", "wait 40", "tap 120 140", "wait 30", "tap 120 237", "wait 30");
				Assert.Contains("GPメダルが足りません", screen);
				Assert.Equal(0, (int)play.AppData.GetMedal());
				save = play.save_;
			}
			// The free draw is spent for good: continued, the item lottery wants its 10 medals.
			using (Play play = new Play(save))
			{
				play.Run("wait 5", "tap 120 126", "wait 40");
				play.Run(ShopPanel);
				Assert.Contains("10枚不足", play.Run("tap 225 235", "wait 40", "tap 40 140", "wait 30", "tap 120 237", "wait 30"));
			}
		}

		[Fact]
		public void LabResearchesAndWantsResearchData()
		{
			using (Play play = Play.Factory())
			{
				string screen = play.Run("tap 30 410", "wait 10", "tap 30 70", "wait 20");
				Assert.Contains("基礎研究", screen);
				Assert.Contains("空力研究", screen);
				Assert.DoesNotContain("メダル100枚", screen);
				// The aero research costs 100 research data: none held, the shortage dialog (kind 1, 100) opens.
				play.Run("tap 100 174", "wait 3", "tap 100 174", "wait 20");
				dynamic top = Top(play);
				Assert.Equal(new[] { 1, 100 }, (int[])top.dialogExtension_);
				// The basic research is free: group 0 starts it (a new team has no staff: the free driver joins).
				play.AppData.groups_[0].Emproy(play.AppData.characters_[1]);
				// the research's hint (event 141) is read first, then the group is chosen
				Assert.Contains("基礎研究の研究を担当する", play.Run("tap 168 234", "wait 10", "tap 100 156", "wait 3", "tap 100 156", "wait 10"));
				Assert.Contains("研究するグループ", play.CloseTalks(10));
				play.Run("tap 120 240", "wait 10");
				play.CloseTalks(10);
				Assert.Equal(2, (int)play.AppData.itemData_[70].state_);
				Assert.Equal(2, (int)play.AppData.groups_[0].mecWork_);
				// A day later it is done: its script puts two textbooks in the store.
				play.AppData.save_.lngs[3] += 86400000L;
				play.Run("wait 60", "key ENTER", "wait 20", "key ENTER", "wait 20", "key ENTER", "wait 20");
				Assert.Equal(3, (int)play.AppData.itemData_[70].state_);
				Assert.Equal(2, (int)play.AppData.itemData_[11].stock_);
			}
		}

		[Fact]
		public void TechnologyLevelUpWantsGpMedals()
		{
			using (Play play = Play.Factory())
			{
				string screen = play.Run("tap 30 410", "wait 10", "tap 30 98", "wait 20", "tap 110 182", "wait 30");
				Assert.Contains("GT技術", screen);
				screen = play.Run("tap 100 150", "wait 3", "tap 100 150", "wait 20");
				Assert.Contains("を入荷", screen);
				screen = play.Run("tap 118 270", "wait 20");
				Assert.Contains("GPメダルが不足しています", screen);
				Assert.Equal(0, (int)play.AppData.technologyData_[0].level_);
			}
		}

		[Fact]
		public void NextDayGivesLoginBonus()
		{
			using (Play play = Play.Factory())
			{
				// The game's own clock offset moves on by a day: the next boot day.
				play.AppData.save_.lngs[3] += 86400000L;
				string screen = play.Run("wait 60", "key ENTER", "wait 40", "key ENTER", "wait 40", "key ENTER", "wait 20");
				Assert.Equal(2, (int)play.AppData.save_.ints[77]);
				Assert.Equal(10, (int)play.AppData.GetMedal());
			}
		}
	}
}
