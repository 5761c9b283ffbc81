using Xunit;

namespace tests
{
	/// <summary>J13 mechanic offers and training, J21 technology with grand prix medals, J37 news, presents and gifts.</summary>
	public class JobsProgressTest
	{
		/// <summary>Bottom bar "groups", then, once the popup has slid in, its Employ icon.</summary>
		private static string Employ(Play play)
		{
			return play.Run("tap 40 385", "wait 20", "tap 105 372", "wait 10") + play.CloseTalks(10);
		}

		/// <summary>Opens the offer of the first listed row naming who (a row: select, decide) and taps "雇用する".</summary>
		private static string Offer(Play play, string who)
		{
			int y = -1;
			foreach (string line in Employ(play).Split('\n'))
				if (y < 0 && line.Contains(who)) y = int.Parse(line.Substring(line.IndexOf(',') + 1, line.IndexOf(')') - line.IndexOf(',') - 1)) + 4;
			Assert.True(y > 0, who + " is not offered");
			return play.Run("tap 100 " + y, "wait 3", "tap 100 " + y, "wait 10", "tap 110 290", "wait 20") + play.CloseTalks(10);
		}

		/// <summary>ENTER (or the key) until the factory is the top form again.</summary>
		private static void Settle(Play play, string key = "ENTER")
		{
			dynamic forms = play.Forms;
			for (int i = 0; i < 10 && (int)forms.GetTopForm().GetId() != 3; i++) play.Run("key " + key, "wait 20");
		}


		// A race's result runs event 163 (RaceForm.NextModeAndGoal): now and then a mechanic applies, and fans' presents come.
		private static void RaceResult(Play play) { play.AppData.ExecEvent(163, "4\t0", null); }

		[Fact]
		public void MechanicsApplyAfterRacesAndTrainInTheTrainingRoom()
		{
			string save;
			int id;
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				for (int i = 0; i < 2; i++)
				{
					RaceResult(play);
					long money = play.Money();
					Offer(play, "整備士");
					Settle(play, "BACK");
					Assert.Equal(i + 1, (int)app.groups_[0].mechanic_.Size());
					int m = (int)app.groups_[0].mechanic_.ElementAt(i).IntValue();
					Assert.Equal(money - (int)app.characters_[m].GetContractCost(), play.Money());
				}
				// The training room's registration (soft keys クリア, 戻る): starting with no mechanic registered is refused.
				string screen = play.Run("key BACK", "wait 10", "tap 205 300", "wait 10", "key ENTER", "wait 10");
				Assert.Contains("教育するﾒｶﾆｯｸの登録", screen);
				Assert.Contains(") 戻る", screen.Substring(screen.LastIndexOf("== frame")));
				Assert.Contains(") クリア", screen.Substring(screen.LastIndexOf("== frame")));
				Assert.Contains("メカニックをタッチして", play.Run("tap 120 298", "wait 10"));
				play.Run("key ENTER", "wait 10");
				long before = play.Money();
				play.Run("tap 100 152", "wait 3", "tap 100 152", "wait 10", "tap 120 298", "wait 10");
				dynamic room = app.mapFactory_.modelBuildings_[208][0];
				Assert.Equal(before - (int)room.GetTrainingCost(), play.Money());
				id = (int)((int[])room.laboTask_.workTask_.ElementAt(0))[8];
				// Saved and continued: the paid training goes on.
				play.Run("key BACK", "wait 10", "key BACK", "wait 10");
				Assert.Contains("セーブしました", play.Run("tap 30 410", "wait 10", "tap 30 125", "wait 10", "tap 100 125", "wait 30"));
				save = play.save_;
			}
			using (Play play = new Play(save))
			{
				play.Run("wait 5", "tap 100 125", "wait 40");
				dynamic app = play.AppData;
				dynamic room = app.mapFactory_.modelBuildings_[208][0];
				Assert.Equal(1, (int)room.laboTask_.type_);
				dynamic trainee = app.characters_[id];
				int exp = 0;
				for (int l = 1; l < (int)trainee.level_; l++) exp += 100 + l * l * 20;
				exp += (int)trainee.exp_;
				// The time to the training's end passes (the test's clock starts again at the same time): the result
				// screen gives the room's training amount as experience.
				long now = (long)play.Type("main.AppData").GetMethod("GetTimeMillis").Invoke(null, null);
				app.save_.lngs[3] += (long)room.laboTask_.startTime_ + (long)room.laboTask_.totalTime_ - now + 1000L;
				Assert.Contains("教育の完了", play.Run("wait 90"));
				Settle(play);
				int after = (int)trainee.exp_;
				for (int l = 1; l < (int)trainee.level_; l++) after += 100 + l * l * 20;
				Assert.Equal(exp + (int)room.GetValue(false), after);
				Assert.Equal(-1, (int)room.laboTask_.type_);
			}
		}

		[Fact]
		public void GrandPrixMedalsLevelATechnology()
		{
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				// Winning the Japan GP's final: RaceResult (GameForm.RaceResult) runs event 446 with its prizes.
				dynamic gp = app.entryData_[7];
				int medals = (int)gp.GetPrizeItem(0).opt_[0];
				app.ExecEvent(446, "ジャパンGP", new int[] { (int)app.PackElements(gp.GetPrizeItem(0)), medals, (int)app.PackElements(gp.GetPrizeItem(1)), 1 });
				string screen = play.Run("wait 5");
				for (int i = 0; i < 6 && screen.Contains("会話ウィンドウ"); i++) screen = play.Run("key ENTER", "wait 5");
				Assert.Equal(medals, (int)app.itemData_[200].GetStock());
				Assert.Equal(1, (int)gp.GetPrizeItem(1).data_.GetStock());
				screen = play.Run("wait 10", "tap 30 410", "wait 10", "tap 30 98", "wait 20", "tap 110 182", "wait 30");
				Assert.Contains("GT技術", screen);
				play.Run("tap 100 150", "wait 3", "tap 100 150", "wait 20", "tap 118 270", "wait 20");
				int cost = (int)app.technologyData_[0].levelCost_[0];
				Assert.Equal(medals - cost, (int)app.itemData_[200].GetStock());
				// The lab's work time passes: the level-up screen.
				app.save_.lngs[3] += (long)app.mapFactory_.modelBuildings_[204][0].laboTask_.GetRemainingTime() + 1000L;
				screen = play.Run("wait 120");
				Assert.True(screen.Contains("進化しました"), screen);
				Settle(play);
				Assert.Equal(1, (int)app.technologyData_[0].level_);
				// A second technology: the medals are spent.
				play.Run("tap 30 410", "wait 10", "tap 30 98", "wait 20", "tap 110 182", "wait 30");
				screen = play.Run("tap 100 172", "wait 3", "tap 100 172", "wait 20", "tap 118 270", "wait 20");
				Assert.Contains("GPメダルが不足しています", screen);
				Assert.Equal(0, (int)app.technologyData_[1].level_);
			}
		}

		[Fact]
		public void NewDayShowsNoticesAndGrandPrixEntryTheNewspaper()
		{
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				int points = (int)app.GetPoint();
				app.save_.lngs[3] += 86400000L;
				// The prize race appears for three days: the news gives its time left; the rally, not appearing, is not listed.
				app.entryData_[6].appearBeginTime_ = (long)play.Type("main.AppData").GetMethod("GetTimeMillis").Invoke(null, null);
				app.entryData_[6].appearTimeLength_ = 3 * 86400000L;
				string screen = play.Run("wait 60");
				Assert.Contains("お知らせ", screen);
				Assert.DoesNotContain("LimitedLotteryData", screen);
				Assert.Contains("賞品レース / 3日", screen);
				Assert.DoesNotContain("チェックポイントラリー", screen);
				screen = play.Run("key ENTER", "wait 40");
				Assert.Contains("ログインボーナス", screen);
				play.Run("key ENTER", "wait 40", "key ENTER", "wait 40");
				Assert.Equal(10, (int)app.GetMedal());
				Assert.Equal(points + 2, (int)app.GetPoint());
				// The grand prix tab of the entry list, the Japan GP, "ｸﾞﾗﾝﾌﾟﾘに参加する", yes.
				app.groups_[0].Emproy(app.characters_[1]);
				play.EntryList();
				play.Run("tap 118 149", "wait 10", "tap 100 175", "wait 3", "tap 100 175", "wait 10");
				screen = play.Run("tap 120 282", "wait 10", "key ENTER", "wait 20");
				Assert.Contains("ﾃﾞｲﾘｰｸﾞﾗﾝﾌﾟﾘ", screen);
				Assert.Contains("ジャパンGPが開幕!", screen);
				play.Run("key ENTER", "wait 10");
				Assert.Equal(1, (int)app.save_.ints[126]);
			}
		}

		[Fact]
		public void FansPresentsComeByTheTransporterIntoMoneyAndStore()
		{
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				object money = System.Activator.CreateInstance(play.Type("game.DataPack"), new object[] { (object)app.itemData_[0] });
				((dynamic)money).SetOption(500);
				dynamic gift = app.characters_[19].RandomGift();
				app.audienceGifts_.Add(new object[] { 18, money });
				app.audienceGifts_.Add(new object[] { 19, gift });
				// the same gift again from the same fan: one row x2, two into the store
				app.audienceGifts_.Add(new object[] { 19, ((dynamic)System.Activator.CreateInstance(play.Type("game.DataPack"), new object[] { gift.data_ })).SetOption(1) });
				dynamic form = app.frmGame_;
				Assert.Null(form.GetRoomObject(8));
				RaceResult(play);
				play.Run("wait 5");
				int[] r = form.GetRoomObject(8).GetTouchRect();
				form.camX_ = r[0] - 120;
				form.camY_ = r[1] - 180;
				play.Run("wait 2");
				long before = play.Money();
				int stock = (int)gift.data_.GetStock();
				string screen = play.Run("tap " + (r[0] + 16 - (int)form.camX_) * (int)form.scale_ / 100 + " " + ((r[1] + 16 - (int)form.camY_) * (int)form.scale_ / 100 + 30), "wait 90");
				Assert.Contains("送り主", screen);
				Assert.Contains("資金 x500", screen);
				Settle(play);
				Assert.Equal(before + 500, play.Money());
				Assert.Equal(stock + 2, (int)gift.data_.GetStock());
				Assert.Equal(0, (int)app.audienceGifts_.Count);
				// the transporter goes with the gifts
				Assert.Null(form.GetRoomObject(8));
			}
		}

		[Fact]
		public void TooLittleMoneyIsBoughtWithMedalsOnlyWhenThereAreEnough()
		{
			using (Play play = Play.Factory())
			{
				dynamic app = play.AppData;
				RaceResult(play);
				app.save_.lngs[0] = 5000L;
				Offer(play, "整備士");
				// "yes" to buying the shortfall: no medals.
				string refused = play.Run("key ENTER", "wait 30");
				Assert.True(refused.Contains("GPメダルが足りません"), refused);
				Assert.Equal(5000L, play.Money());
				for (int i = 0; i < 6 && !play.Run("key BACK", "wait 10").Contains("メニュー"); i++) { }
				app.AddMedal(100, 0);
				Offer(play, "整備士");
				string screen = play.Run("key ENTER", "wait 30");
				Assert.Contains("ワイロ商会", screen);
				play.Run("key ENTER", "wait 20");
				Assert.True((int)app.GetMedal() < 100);
				Assert.True(play.Money() > 5000L);
				// Now the offer can be taken.
				play.Run("key ENTER", "wait 20");
				Settle(play, "BACK");
				Assert.Equal(1, (int)app.groups_[0].mechanic_.Size());
			}
		}
	}
}
