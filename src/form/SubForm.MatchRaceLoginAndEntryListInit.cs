/*
 * Prepares each SubForm screen type before its first update: each *_Init method fills the shared
 * list and scratch fields (list1_, qlist1_, ary1_, tabs_, the value fields, select_ and page_)
 * that the matching update and draw code then read. Several screens set up a result animation by
 * allocating six ResourceManager slots, naming one event in eventIds_ and then calling
 * SetEvent(0), always in that order. Most list screens build their rows from AppData collections
 * and order them with in-place bubble sorts. Because these sorts only swap adjacent out-of-order
 * pairs, rows with equal keys keep their earlier order. Some methods also fire one-time events,
 * queue tasks, save or start background jobs.
 */
using System;
using System.Collections.Generic;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using system.coin.ui;
using game;
using game.map;
using game.multiplay;
using game.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Shows event 2 and, when no list was handed in, makes a one-row list from data_ so the
		/// evolution window has an item to show; touch guide 22 is cleared after the window is
		/// reset.
		/// </summary>
		void TYPE_EVOLUTION_WINDOW_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);

			if (ary1_ == null) {
				ary1_ = new java.util.Vector();
				ary1_.Add(data_);
			}

			ResetEvolutionWindow();

			apdat_.ClearTouchGuide(22);
		}
		/// <summary>
		/// Uses the same single-event result setup as the other result screens, with event 2.
		/// </summary>
		void TYPE_USE_TOOL_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
		}
		/// <summary>
		/// Lists the buildings whose Check passes for the TYPE_MATCHRACE_RESULT value, ordered by
		/// model sort key and then by name.
		/// </summary>
		void TYPE_BUILD_LIST_Init()
		{
			this.ary1_ = new java.util.Vector();
			// intAry is a parallel key list; every swap below is applied to both lists so each key
			// stays with its building.
			var intAry = new List<int>();
			for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++) {
				var building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
				if (!building.Check(SubForm.TYPE_MATCHRACE_RESULT)) {
					continue;
				}
				this.ary1_.Add(building);
				// The key is sort_ times 10000, so buildings with sort_ 3 and 1 get keys 30000 and
				// 10000, and the sort_ 1 building comes first.
				intAry.Add(building.model_.sort_ * 10000);
			}
			// Bubble sort from the end towards j; equal keys fall back to comparing the names with
			// CompareTo, ascending.
			for (int j = 0; j < ary1_.Size() - 1; j++) {
				for (int k = ary1_.Size() - 1; k > j; k--) {
					var building2 = (Building)ary1_.ElementAt(k - 1);
					var building3 = (Building)ary1_.ElementAt(k);
					if (intAry[k - 1] > intAry[k] || (intAry[k - 1] == intAry[k] && building2.GetName().CompareTo(building3.GetName()) > 0)) {
						Util.ArrayChange(intAry, k - 1, k);
						Util.ArrayChange(ary1_, k - 1, k);
					}
				}
			}
		}
		void TYPE_OFFER_Init()
		{
			apdat_.ClearTouchGuide(17);
		}
		/// <summary>
		/// Offers nine colours, indices 0 to 8, with the car's current colour preselected.
		/// </summary>
		void TYPE_CAR_COLOR_SELECT_Init()
		{
			list1_ = new int[9];
			for (int i = 0; i < list1_.Length; i++) {
				list1_[i] = i;
			}
			select_ = car_.color_;
		}
		/// <summary>
		/// Builds a preview for tuning stat arg3_ on car arg2_, showing how each spec would change
		/// with one more tune of that stat.
		/// </summary>
		void TYPE_TUNEUPD_MACHINE_Init()
		{
			var carData = apdat_.carData_[arg2_];
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			// 28 rows of three ints: [0] spec index, [1] current value, [2] value after one extra
			// tune.
			qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[] { 28, 3 });
			for (int i = 0; i < 28; i++) {
				qlist1_[i][0] = i;
				qlist1_[i][1] = carData.GetSpeck(i, null, true, true);
			}

			int num = data.CarData.TUNESTATUS[arg3_];
			// The tune count is raised only long enough to read the boosted specs and is lowered
			// again below, so the car's stored count is the same when this returns.
			carData.tuneCount_[arg3_]++;
			int[] array = new int[28];
			for (int j = 0; j < 28; j++) {
				array[j] = carData.GetSpeck(j, null, true, true) - qlist1_[j][1];
			}
			for (int k = 0; k < 28; k++) {
				qlist1_[k][2] = carData.GetSpeck(k, null, true, true);
			}
			carData.tuneCount_[arg3_]--;

			// Keeps only the rows for the four specs named in TUNESTATUS[0] to TUNESTATUS[3], in
			// that order, so qlist1_ ends with four rows.
			var vector = new java.util.Vector();
			for (int l = 0; l < 4; l++) {
				vector.AddElement(qlist1_[data.CarData.TUNESTATUS[l]]);
			}
			qlist1_ = new int[vector.Size()][];
			for (int m = 0; m < qlist1_.Length; m++) {
				qlist1_[m] = (int[])vector.ElementAt(m);
			}
		}
		/// <summary>
		/// Flattens every match log bucket into one list, orders it and prepares empty ranking
		/// tables that the ranking page fills after a request.
		/// </summary>
		void TYPE_MATCHRACE_LOG_Init()
		{
			var list = new List<BattleLog>();
			for (int i = 0; i < apdat_.matchLog_.Length; i++) {
				for (int j = 0; j < apdat_.matchLog_[i].Count; j++) {
					list.Add(apdat_.matchLog_[i][j]);
				}
			}
			// First pass puts the newest timestamp first.
			for (int k = 0; k < list.Count - 1; k++) {
				for (int l = list.Count - 1; l > k; l--) {
					if (list[l - 1].timestamp_ < list[l].timestamp_) {
						BattleLog battleLog = list[l];
						list[l] = list[l - 1];
						list[l - 1] = battleLog;
					}
				}
			}
			// Second pass moves undecided logs ahead of decided ones; adjacent swaps keep the
			// newest-first order inside each group.
			for (int m = 0; m < list.Count - 1; m++) {
				for (int n = list.Count - 1; n > m; n--) {
					if (list[n - 1].decision_ && !list[n].decision_) {
						BattleLog battleLog2 = list[n];
						list[n] = list[n - 1];
						list[n - 1] = battleLog2;
					}
				}
			}
			this.ary1_ = new java.util.Vector();
			for (int num = 0; num < list.Count; num++) {
				this.ary1_.Add(list[num]);
			}
			// Two ranking tables, each starting empty so the ranking page can test Length before
			// data arrives; requestMatchRanking_ makes the update loop start the fetch.
			this.matchRanking_ = new MatchRankingRecord[2][];
			this.matchRankingNew_ = new MatchRankingRecord[2][];
			for (int num2 = 0; num2 < this.matchRanking_.Length; num2++) {
				this.matchRanking_[num2] = new MatchRankingRecord[0];
				this.matchRankingNew_[num2] = new MatchRankingRecord[0];
			}
			this.requestMatchRanking_ = true;
		}
		void TYPE_MATCHRACE_RESULT_Init()
		{
			resEvents_ = new ResourceManager[6];
			// Result event 4 is used when the entry's time zone reads 3, event 3 otherwise,
			// including when there is no entry.
			if (entry_ != null && entry_.GetTimeZone(-1) == 3) {
				eventIds_ = new int[] {
					4
				};
			} else {
				eventIds_ = new int[] {
					3
				};
			}
			SetEvent(0);
			// Only the match-race result type reads the battle log; other types sharing this init
			// keep whatever value1_ and value2_ already hold.
			if (type_ == TYPE_MATCHRACE_RESULT) {
				this.value1_ = this.battleLog_.result_;
				// A revenge match shows the revenge score, any other match the player's own score.
				this.value2_ = ((!this.battleLog_.isRevenge_) ? this.battleLog_.myScore_ : this.battleLog_.revengeScore_);
			}
			// Result 1 plays jingle 5, any other result jingle 6.
			if (this.value1_ == 1) {
				this.jingle_ = 5;
				return;
			}
			this.jingle_ = 6;
		}
		void TYPE_MATCHRACE_ENTRY_Init()
		{
			// Background job 3 is started with the selection reset to the first row.
			select_ = 0;
			ThreadStart(3, null);
		}
		/// <summary>
		/// Assembles the login news text from up to three sections (announcements, limited-time
		/// offers, open entries), closes the form when nothing is left, and then picks one featured
		/// DataPack by weighted random choice.
		/// </summary>
		void TYPE_LOGIN_NEWS_Init()
		{
			// These four reads require list1_ to hold at least four values when the form opens.
			int i = list1_[0];
			int j = list1_[1];
			int k = list1_[2];
			int l = list1_[3];
			this.text_ = string.Empty;
			// The calendar bonus is reset each time the news form is set up.
			apdat_.calendarBonus_ = 0;
			var list = new List<data.EntryData>();
			foreach (var entryData in apdat_.entryData_)
			{
				if (entryData == null) {
					continue;
                }
				// Entries with a registration start are listed while their registration period is
				// open.
				if (entryData.entryStart_ != -1 && entryData.CheckEntryPeriod()) {
					list.Add(entryData);
				}
			}
			foreach (data.EntryData entryData2 in apdat_.entryData_) {
				if (entryData2 == null) {
					continue;
                }
				// Entries of type 3 and 5 are listed as well while GetRemainingTime is 1000 or
				// more.
				if (entryData2.type_ != 3 && entryData2.type_ != 5) {
					continue;
                }
				if (entryData2.GetRemainingTime() < 1000L) {
					continue;
				}
				list.Add(entryData2);
			}
			var list2 = new List<string>();
			// The announcement depends on a saved flag read through the TYPE_USE_CHARA_TOOL index.
			if (apdat_.save_.ints[SubForm.TYPE_USE_CHARA_TOOL] == 1) {
				list2.Add("ﾁﾝﾄﾞﾝ屋の通信障害が復旧完了\n話しかけてﾎﾞｰﾅｽを受け取ってね");
			}
			if (list2.Count > 0) {
				this.text_ += MyFormBase.LT("\n<co=60,100,200>〜 最新情報 〜</co>");
				for (int m = 0; m < list2.Count; m++) {
					this.text_ = this.text_ + "\n" + list2[m] + "\n";
				}
			}
			var list3 = new List<string>();
			// Limited lotteries are included only while AppData check 1024 passes, and only those
			// marked shown_.
			if (this.apdat_.Check(1024)) {
				foreach (var limitedLotteryData in this.apdat_.limitedLotData_) {
					if (limitedLotteryData != null && limitedLotteryData.shown_) {
						var calendar = this.apdat_.GetCalendar(limitedLotteryData.lastDate_, false);
						// The tab-separated argument supplies the name and calendar fields 1 and 2
						// of the last date for the <0>, <1> and <2> placeholders.
						list3.Add("<pic=icon,188>" + MyFormBase.LT("<0> <1>/<2>まで", limitedLotteryData.name_ + "\t" + calendar[1] + "\t" + calendar[2]));
					}
				}
			}
			foreach (var itemData in this.apdat_.itemData_) {
				if (itemData == null) {
                    continue;
                }
				// Shop items need a sale start date, the shop flag, an open sales period and stock
				// left.
				if (itemData.saleStartDate_ != -1L && itemData.shopSale_) {
					if (itemData.CheckSalesPeriod() && 0 < itemData.saleNum_) {
						var calendar2 = apdat_.GetCalendar(itemData.saleLastDate_, false);
						list3.Add(string.Concat(new object[]
						{
							"<pic=icon,",
							itemData.GetIcon(),
							">",
							MyFormBase.LT("<0> <1>/<2>まで", string.Concat(new object[]
							{
								itemData.name_,
								"\t",
								calendar2[1],
								"\t",
								calendar2[2]
							}))
						}));
					}
				}
			}
			data.ItemData itemData2;
			if (0 < list3.Count) {
				this.text_ += MyFormBase.LT("\n<co=60,100,200>〜 今だけ登場！ 〜</co>");
				for (int n = 0; n < list3.Count; n++) {
					this.text_ = this.text_ + "\n" + list3[n];
				}
				this.text_ += "\n";
			}
			if (0 < list.Count) {
				this.text_ += MyFormBase.LT("\n<co=60,100,200>〜 ｴﾝﾄﾘｰ受付中 〜</co>");
				foreach (data.EntryData entryData3 in list)
				{
					string text = string.Empty;
					var circuitData = entryData3.GetCircuit(-1);
					// Icon order of precedence: the TYPE_ENTRY_MENU value by default, replaced by
					// the first prize item's icon, replaced again by the entry's own icon_ when it
					// is not -1.
					int icon = TYPE_ENTRY_MENU;
					var dataPack = entryData3.GetPrizeItem(0);
					if (dataPack != null) {
						itemData2 = dataPack.Get<data.ItemData>();
						icon = itemData2.GetIcon();
					}
					if (entryData3.icon_ != -1) {
						icon = entryData3.icon_;
					}
					text = "<pic=icon," + icon + ">";
					// Entries with a registration start show their last registration date; the
					// others show remaining time and the first prize in yen.
					if (entryData3.entryStart_ != -1) {
						var calendar3 = apdat_.GetCalendar(entryData3.entryLastDate_, false);
						this.text_ += MyFormBase.LT(string.Concat(new string[]
						{
							"\n",
							text,
                            "<0> <1>/<2>まで"
						}), entryData3.GetName(false, -1) + "\t" + calendar3[1] + "\t" + calendar3[2]);
					} else {
						this.text_ += MyFormBase.LT("\n" + text + "<0> / <1>", entryData3.GetName(false, -1) + "\t" + AppData.GetTimeTextUnit(entryData3.GetRemainingTime(), true, 1, false, ' ') + "\t" + MyFormBase.YEN((long)entryData3.GetPrize(0)));
					}
				}
			}
			// No section produced any text, so the form closes at once.
			if (this.text_.Length <= 0) {
				this.Pop();
				return;
			}
			// Position tags are stripped and leading newlines trimmed; if nothing remains the form
			// closes as well.
			this.text_ = text_.Replace("<po=m>", string.Empty);
			this.text_ = text_.Replace("</po>", string.Empty);
			this.text_ = this.text_.TrimStart(new char[]{'\n'});
			if (this.text_.Length == 0) {
				this.Pop();
				return;
			}
			this.text_ += MyFormBase.LT("\n・・・・・・・・・・");
			var coinManager = CoinManager.GetInstance();
			// flag becomes true when any coin set carries an item id other than -1; it lowers the
			// weight of shop-sale items below.
			bool flag = false;
			using (List<CoinSet>.Enumerator enumerator4 = coinManager.GetCoinList().GetEnumerator())
			{
				while (enumerator4.MoveNext()) {
					CoinSet coinSet = enumerator4.Current;
					if ((int)coinSet.ItemId != -1) {
						flag = true;
						break;
					}
				}
			}
			// Candidates for the featured banner, each weighted through option slot 0: new
			// lotteries 1000000, other shown lotteries 100, sale items 100 (30 when flag is set).
			var list4 = new List<DataPack>();
			if (this.apdat_.Check(1024)) {
				foreach (var limitedLotteryData2 in this.apdat_.limitedLotData_) {
					if (limitedLotteryData2 != null && limitedLotteryData2.shown_) {
						if (limitedLotteryData2.new_) {
							list4.Add(new DataPack(limitedLotteryData2).SetOption(1000000));
						} else {
							list4.Add(new DataPack(limitedLotteryData2).SetOption(100));
						}
					}
				}
			}
			foreach (var itemData3 in this.apdat_.itemData_) {
				if (itemData3 == null) {
					continue;
				}
                int opt = 0;
				if (itemData3.saleStartDate_ != -1L && itemData3.shopSale_ && 0 < itemData3.saleNum_) {
					opt = 100;
                    if (flag) {
						opt = 30;
					}
					list4.Add(new DataPack(itemData3).SetOption(opt));
				}
				// Item 103 is weighted 9 until the purchases of items 103, 104 and 105 add up to
				// 3; purchases of 1, 1 and 1 sum to 3 and drop its weight to 0.
				if (itemData3.id_ == 103) {
					opt = 9;
					int num = apdat_.itemData_[103].buyNum_ + apdat_.itemData_[104].buyNum_ + apdat_.itemData_[105].buyNum_;
					if (3 <= num) {
						opt = 0;
					}
					list4.Add(new DataPack(itemData3).SetOption(opt));
				}
			}
			// Weighted pick: weights 100, 30 and 9 give running sums 100, 130 and 139; a draw of
			// 115 first falls below 130, so the second pack becomes data_.
			if (0 < list4.Count) {
				// dataList_ keeps all candidates so the update loop can page through them,
				// starting from the pick.
				this.dataList_ = list4;
				int num2 = 0;
				foreach (DataPack dataPack2 in list4)
				{
					num2 += dataPack2.opt_[0];
				}
				int num3 = Util.Random(num2);
				num2 = 0;
				foreach (DataPack dataPack3 in list4)
				{
					num2 += dataPack3.opt_[0];
					if (num3 < num2)
					{
						this.data_ = dataPack3;
						break;
					}
				}
			}
		}
		/// <summary>
		/// Builds the login bonus from the saved counter at index TYPE_COMPOSE_CAR_SELECT: from 2
		/// upward it grants 10 of item 2 and the counter, capped at 10, of item 1.
		/// </summary>
		void TYPE_LOGIN_BONUS_Init()
		{
			frame2_ = 0;
			frame3_ = 0;
			ary2_ = new java.util.Vector();
			int num = 0;
			int num2 = 0;
			if (2 <= apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT])
			{
				num = 10;
				// 1 + (counter - 1) equals the counter, so a counter of 4 gives 4 and a counter of
				// 15 is capped to 10.
				num2 = AppData.ClampMax(1 + (apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT] - 1) * 1, 10);
			}
			if (num > 0)
			{
				// Option slot 0 starts at 0 for the count-up animation, and slot 1 holds the
				// amount to grant.
				ary2_.Add(new DataPack(apdat_.itemData_[2]).SetOption(0, num));
			}
			if (num2 > 0)
			{
				ary2_.Add(new DataPack(apdat_.itemData_[1]).SetOption(0, num2));
			}
			// value1_ ends as the largest amount unless it already held more.
			for (int i = 0; i < ary2_.Size(); i++)
			{
				DataPack dataPack = (DataPack)ary2_.ElementAt(i);
				if (dataPack.opt_[1] > value1_)
				{
					value1_ = dataPack.opt_[1];
				}
			}
			value2_ = 0;
			value3_ = 0;
			value4_ = 0;
			// Event 344 fires once, the first time a bonus is granted.
			if (2 <= apdat_.save_.ints[SubForm.TYPE_COMPOSE_CAR_SELECT] && !apdat_.CheckAlreadyEvent(344))
			{
				apdat_.ExecEvent(344, null, null);
			}
		}

		/// <summary>
		/// Lists licenses in state 1, with new_ ones moved ahead; otherwise the order of
		/// licenseData_ is kept.
		/// </summary>
		void TYPE_LICENSE_Init()
		{
			var vector = new java.util.Vector();
			foreach (var licenseData in apdat_.licenseData_)
			{
				if (null != licenseData  && 1 == licenseData.state_) {
					vector.Add(new java.lang.JInteger(licenseData.id_));
				}
			}
			list1_ = apdat_.IntegerVectorToIntAry(vector);
			for (int i = 0; i < list1_.Length - 1; i++) {
				for (int j = list1_.Length - 1; j > i; j--) {
					if (!apdat_.licenseData_[list1_[j - 1]].new_ && apdat_.licenseData_[list1_[j]].new_) {
						Util.ArrayChange(list1_, j - 1, j);
					}
				}
			}
		}

		/// <summary>
		/// Builds one list of rows per tab in qlist1_ and, outside the level-up list, a fuel total
		/// per row in qlist2_; rows are entry indices plus the sentinels -1 and -2.
		/// </summary>
		void TYPE_ENTRY_LIST_Init()
		{
			bool flag = apdat_.save_.ints[23] != -1 || apdat_.GetGrandPrixEntries().Length > 0;
			// The level-up race list has a single tab holding list1_ itself, sorted by descending
			// sort_; pairs that involve a -1 row are not swapped.
			if (type_ == TYPE_LVUP_RACE_LIST) {
				tabs_ = new int[1];
				qlist1_ = new int[tabs_.Length][];
				qlist1_[0] = list1_;
				for (int i = 0; i < qlist1_[0].Length - 1; i++) {
					for (int j = qlist1_[0].Length - 1; j > i; j--) {
						if (-1 != qlist1_[0][j - 1] && -1 != qlist1_[0][j]) {
							if (apdat_.entryData_[qlist1_[0][j - 1]].sort_ < apdat_.entryData_[qlist1_[0][j]].sort_) {
								// qlist1_[0] and list1_ are the same array, so swapping in list1_
								// reorders the tab.
								Util.ArrayChange(list1_, j - 1, j);
							}
						}
					}
				}
			} else {
				// Tab ids: 0 normal races first, then 1 grand prix or 3 current program when check
				// 1 passes (chosen by whether save slot 23 is -1), and 2 match races when check
				// 4096 or 33554432 passes.
				var list = new List<int>();
				list.Add(0);
                if (this.apdat_.Check(1)) {
                    if (this.apdat_.save_.ints[23] == -1) {
                        list.Add(1);
                    } else {
                        list.Add(3);
                    }
                }
				if (apdat_.Check(4096) || apdat_.Check(33554432)) {
					list.Add(2);
				}
				this.tabs_ = list.ToArray();
				this.qlist1_ = new int[this.tabs_.Length][];
				for (int k = 0; k < this.tabs_.Length; k++) {
					int num = this.tabs_[k];
					// Tab 3 lists -1 followed by one index per team of the entry stored in save
					// slot 23.
					if (num == 3) {
                        data.EntryData entryData = this.apdat_.entryData_[this.apdat_.save_.ints[23]];
						record.EntryRecord entryRecord = entryData.record_;
						var list2 = new List<int>();
						list2.Add(-1);
						for (int l = 0; l < entryRecord.temas_.Length; l++) {
							list2.Add(l);
						}
						this.qlist1_[k] = list2.ToArray();
					} else {
						if (num == 0) {
							this.qlist1_[k] = this.apdat_.GetNormalEntries();
						}
						if (num == 1) {
							this.qlist1_[k] = this.apdat_.GetGrandPrixEntries();
						}
						if (num == 2) {
							this.qlist1_[k] = this.apdat_.GetMatchEntries();
						}
						// Opening with arg1_ 1 starts on the match-race tab.
						if (this.arg1_ == 1 && num == 2) {
							this.page_ = k;
						}
						// Descending sort_ per tab, skipping any pair that contains a -1 row.
						for (int m = 0; m < this.qlist1_[k].Length - 1; m++) {
							for (int n = this.qlist1_[k].Length - 1; n > m; n--) {
								if (-1 != this.qlist1_[k][n - 1] && -1 != this.qlist1_[k][n])
								{
									if (this.apdat_.entryData_[this.qlist1_[k][n - 1]].sort_ < this.apdat_.entryData_[this.qlist1_[k][n]].sort_) {
										Util.ArrayChange(this.qlist1_[k], n - 1, n);
									}
								}
							}
						}
						// Special entries go in front of the sorted normal list, and when any
						// license is in state 1 a -2 row goes on top: sorted [5, 2] with specials
						// [9] becomes [9, 5, 2], then [-2, 9, 5, 2].
						if (num == 0) {
							int[] specialEntries = this.apdat_.GetSpecialEntries();
							if (0 < specialEntries.Length) {
								int[] array = new int[this.qlist1_[k].Length + specialEntries.Length];
                                Array.Copy(specialEntries, 0, array, 0, specialEntries.Length);
                                Array.Copy(this.qlist1_[k], 0, array, specialEntries.Length, this.qlist1_[k].Length);
								this.qlist1_[k] = array;
							}
							int num2 = 0;
							foreach (var licenseData in this.apdat_.licenseData_) {
								if (licenseData != null && licenseData.state_ == 1) {
									num2++;
								}
							}
							if (0 < num2) {
								int[] array2 = new int[this.qlist1_[k].Length + 1];
								Array.Copy(this.qlist1_[k], 0, array2, 1, this.qlist1_[k].Length);
								this.qlist1_[k] = array2;
								this.qlist1_[k][0] = -2;
							}
						}
					}
				}
				// qlist2_[tab][row] sums GetFuelCost over the auto-entry racers that have a car;
				// the cost is only looked up for non-negative rows, so a -2 row totals 0.
				this.qlist2_ = new int[this.qlist1_.Length][];
				for (int num3 = 0; num3 < this.qlist2_.Length; num3++) {
					this.qlist2_[num3] = new int[this.qlist1_[num3].Length];
					int num4 = this.tabs_[num3];
					data.EntryData entryData3;
					if (num4 != 3) {
						for (int num5 = 0; num5 < this.qlist2_[num3].Length; num5++) {
							int num6 = this.qlist1_[num3][num5];
							int[][] array4 = null;
							if (num6 == -2) {
								foreach (data.LicenseData licenseData2 in this.apdat_.licenseData_) {
									if (licenseData2 != null && licenseData2.state_ == 1) {
										array4 = this.GetAutoEntryRacers(this.apdat_.entryData_[licenseData2.entry_]);
									}
								}
							}
							if (num6 >= 0) {
								data.EntryData entryData2 = this.apdat_.entryData_[num6];
								array4 = this.GetAutoEntryRacers(entryData2);
							}
							if (array4 != null) {
								for (int num7 = 0; num7 < array4.Length; num7++) {
									if (array4[num7][1] != -1)
									{
										Car car = this.apdat_.SearchGarage(array4[num7][1]);
										int num8 = 0;
										if (-1 < num6)
										{
											num8 = this.apdat_.entryData_[num6].GetFuelCost(0, car);
										}
										this.qlist2_[num3][num5] += num8;
									}
								}
							}
						}
						// Type 6 entries have their winning percentage refreshed; a high of 0 is
						// first set to the current value, so the first calculation fires nothing.
						int num9 = -1;
						string text = null;
						for (int num10 = 0; num10 < this.qlist2_[num3].Length; num10++) {
							int num11 = this.qlist1_[num3][num10];
							if (0 <= num11) {
								entryData3 = this.apdat_.entryData_[num11];
								if (entryData3.type_ == 6) {
									entryData3.winningPercent_ = this.apdat_.GetWinningPercentage(entryData3, null, null);
									if (entryData3.highWinningPercent_ == 0) {
										entryData3.highWinningPercent_ = entryData3.winningPercent_;
									}
									// Crossing 50 selects event 438 and crossing 90 event 439,
									// named after the first racer's character; only one event
									// fires, for the last crossing found, so a high of 40 rising
									// to 95 picks 439.
									if (entryData3.highWinningPercent_ < 50 && 50 <= entryData3.winningPercent_) {
										num9 = 438;
										text = this.apdat_.characters_[entryData3.racers_[0][2]].name_;
									}
									if (entryData3.highWinningPercent_ < 90 && 90 <= entryData3.winningPercent_) {
										num9 = 439;
										text = this.apdat_.characters_[entryData3.racers_[0][2]].name_;
									}
									entryData3.highWinningPercent_ = entryData3.winningPercent_;
								}
							}
						}
						if (num9 != -1) {
							this.apdat_.ExecEvent(num9, text, null);
						}
					}
				}
				// Event 207 runs once, the first time a non-level-up entry list is set up.
				if (!apdat_.CheckAlreadyEvent(207)) {
					apdat_.ExecEvent(207, null, null);
				}
			}
		}
		/// <summary>
		/// list1_ holds the ids of the staff from GetStaffs(-1); value3_ stores the fuel maximum
		/// that the update hands out as a gift or as fuel.
		/// </summary>
		void TYPE_RANKUP_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			jingle_ = 5;
			var staffs = apdat_.GetStaffs(-1);
			var vector = new java.util.Vector();
			for (int i = 0; i < staffs.Count; i++) {
				var data = staffs[i];
				vector.AddElement(new java.lang.JInteger(data.id_));
			}
			list1_ = Util.IntegerVectorToIntAry(vector);
			value3_ = apdat_.GetFuelMax();
		}
		/// <summary>
		/// When no list was supplied, the list is parts_ followed by store stock of DataPack type
		/// 1, limited to parts of parts_'s type when a car is set.
		/// </summary>
		void TYPE_PARTS_INFO_Init()
		{
			if (ary1_ == null) {
				ary1_ = new java.util.Vector();
				if (parts_ != null) {
					ary1_.Add(parts_);
				}
				var store = Store.GetInstance();
				foreach (DataPack dataPack in store.stock_) {
					if (dataPack.type_ != 1) {
						continue;
					}
					var parts = dataPack.Get<Parts>();
					if (car_ != null && parts_.GetData().type_ != parts.GetData().type_) {
						continue;
					}
					ary1_.Add(parts);
				}
			}
			// page_ points at parts_ in the list; if it appears more than once the last match is
			// used.
			for (int j = 0; j < ary1_.Size(); j++) {
				var parts2 = (Parts)ary1_.ElementAt(j);
				if (parts2 == parts_) {
					page_ = j;
				}
			}
			// list1_ keeps a copy of parts_'s performances as they were when the window opened.
			if (parts_ != null) {
				list1_ = Util.ArrayCopy(parts_.GetPerformances(null));
			}
			// Command ids for the swipe box: 7 when the shown part is equipped, 2 and 9 behind
			// their checks, and 8 last.
			var list = new List<int>();
			if (0 < ary1_.Size() && ((Parts)ary1_.ElementAt(page_)).GetEquipCar() != null) {
				list.Add(7);
			}
			if (apdat_.Check(16777216)) {
				list.Add(2);
			}
			if (apdat_.Check(262144)) {
				list.Add(9);
			}
			list.Add(8);
			commands_ = list.ToArray();
			swipeBox_ = new SwipeBox();
			swipeBox_.Init(SubForm.TYPE_TRAINING, SubForm.TYPE_TRAINING, commands_.Length, 2, true);
			swipeBox_.scrollEnable_ = false;
		}
		/// <summary>
		/// Queues the skill level-up for chara_ and skill_ as a reserve task and saves;
		/// TYPE_LVUP_SKILL_Update processes the queue when the player confirms.
		/// </summary>
		void TYPE_LVUP_SKILL_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			list5_ = new int[10];
			var reserveTask = new ReserveTask(ReserveTask.Type.SkillLvup, null);
			reserveTask.AddData(new DataPack[] {
				new DataPack(chara_),
				new DataPack(skill_)
			});
			apdat_.PushReserveTask(reserveTask);
			apdat_.AutoSave();
		}
		/// <summary>
		/// Lists each skill whose level for chara_ is 0 or higher, ordered by sort_ with type 1
		/// skills shifted 1000 lower, so a type 1 skill of sort 50 gets key -950 and precedes a
		/// type 0 skill of sort 10.
		/// </summary>
		void TYPE_LVUP_SKILL_SELECT_Init()
		{
			var vector = new java.util.Vector();
			foreach (data.SkillData skillData in apdat_.skillData_)
			{
				if (skillData == null) {
					continue;
				}
				if (0 <= chara_.skillLevels_[skillData.id_]) {
					vector.Add(new java.lang.JInteger(skillData.id_));
				}
			}
			list1_ = Util.IntegerVectorToIntAry(vector);
			int[] array = new int[list1_.Length];
			for (int i = 0; i < list1_.Length; i++) {
				var skillData2 = apdat_.skillData_[list1_[i]];
				int num = skillData2.sort_;
				if (skillData2.type_ == 1) {
					num -= 1000;
				}
				array[i] = num;
			}
			for (int j = 0; j < list1_.Length - 1; j++) {
				for (int k = list1_.Length - 1; k > j; k--) {
					if (array[k - 1] > array[k]) {
						Util.ArrayChange(list1_, k - 1, k);
						Util.ArrayChange(array, k - 1, k);
					}
				}
			}
		}
		/// <summary>
		/// Merges qlist1_ rows of [character id, gained exp] into one row per character, so rows
		/// [3, 40] and [3, 25] become one row with 65.
		/// </summary>
		void TYPE_MEC_TRAINING_RESULT_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			var list = new List<int[]>();
			for (int i = 0; i < qlist1_.Length; i++) {
				int num = qlist1_[i][0];
				int num2 = qlist1_[i][1];
				int[] array = null;
				for (int j = 0; j < list.Count; j++) {
					if (list[j][0] == num) {
						array = list[j];
					}
				}
				if (array == null) {
					// Each merged row has ten slots; [0] is the id and [1] the exp total, while
					// [2] and [3] start at 0 for the level count and flag the update writes.
					array = new int[10];
					array[0] = num;
					list.Add(array);
				}
				array[1] += num2;
			}
			qlist1_ = list.ToArray();
		}
		/// <summary>
		/// For each group, appends a header value of -100 minus the group id (group 2 gives -102)
		/// followed by the group's mechanic ids, so negative values in list1_ mark headers.
		/// </summary>
		void TYPE_MEC_TRAINING_MEMBER_Init(List<int> intAry)
		{
			foreach (var group in apdat_.groups_) {
				if (group == null) {
					continue;
				}
				intAry.Add(-100 - group.id_);
				for (int j = 0; j < group.mechanic_.Size(); j++) {
					int num = ((java.lang.JInteger)group.mechanic_.ElementAt(j)).IntValue();
					intAry.Add(num);
				}
			}
			list1_ = intAry.ToArray();
			// One slot per training position of building_, with -1 meaning empty.
			list2_ = new int[building_.GetMecTrainings()];
			Util.ArrayInit(list2_, -1);
			tabs_ = new int[] {
				4,
				1,
				5
			};
			// Tab 6 is added once when any listed mechanic has more than one skill slot.
			for (int k = 0; k < list1_.Length; k++) {
				if (0 <= list1_[k] && 1 < apdat_.characters_[list1_[k]].GetSkillSlots().Length) {
					tabs_ = Util.ArrayExpand(tabs_, tabs_.Length + 1);
					tabs_[tabs_.Length - 1] = 6;
					break;
				}
			}
			ary3_ = new java.util.Vector();
			select_ = 1;
		}
		void TYPE_MEC_TRAINING_PLAN_Init()
		{
			// Starts from the first training plan with five empty slots marked -1.
			training_ = apdat_.trainingData_[0];
			list1_ = new int[5];
			Util.ArrayInit(list1_, -1);
		}
		void TYPE_LEVELUP_Init()
		{
			page_ = -1;
			NextLevelUp();
		}
		/// <summary>
		/// Collects audience gifts into [key, DataPack] rows.
		/// </summary>
		void TYPE_PRESENT_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			ary1_ = new java.util.Vector();
			for (int i = 0; i < apdat_.audienceGifts_.Count; i++) {
				int num = (int)apdat_.audienceGifts_[i][0];
				var dataPack = (DataPack)apdat_.audienceGifts_[i][1];
				for (int j = 0; j < ary1_.Size(); j++) {
					var array = (object[])ary1_.ElementAt(j);
					DataPack dataPack2 = (DataPack)array[1];
					// A type 4 gift of the same item and key is merged into the earlier row by
					// adding its option slot 0 count, so counts 3 and 2 end as one row of 5; the
					// earlier gift's pack is the one changed.
					if ((int)array[0] == num && dataPack.type_ == 4 && dataPack.Get<data.ItemData>() == dataPack2.Get<data.ItemData>()) {
						dataPack2.opt_[0] += dataPack.opt_[0];
						dataPack = null;
						break;
					}
				}
				if (dataPack != null) {
					ary1_.AddElement(new object[] {
						num,
						dataPack
					});
				}
			}
            // Frame marks read by the update: list1_[1], 15 frames after TYPE_TRAINING, plays the
            // sound, and list1_[2], 10 frames later, plays the jingle.
            int num2 = SubForm.TYPE_TRAINING;
            int num3 = num2 + 15;
            int num4 = num3 + 10;
			list1_ = new int[] {
				num2,
				num3,
				num4
			};
		}

		void TYPE_TECHNOLOGY_LVUP_Init()
		{
			resEvents_ = new ResourceManager[6];
			eventIds_ = new int[] {
				2
			};
			SetEvent(0);
			frame_ = -5;
		}
		/// <summary>
		/// Lists technologies in state 1 with new_ ones first.
		/// </summary>
		void TYPE_TECHNOLOGY_Init()
		{
			var list = new List<int>();
			for (int i = 0; i < apdat_.technologyData_.Length; i++) {
				if (apdat_.technologyData_[i].state_ == 1) {
					list.Add(i);
				}
			}
			list1_ = list.ToArray();
			for (int j = 0; j < list1_.Length - 1; j++) {
				for (int k = list1_.Length - 1; k > j; k--) {
					if (!apdat_.technologyData_[list1_[k - 1]].new_ && apdat_.technologyData_[list1_[k]].new_) {
						Util.ArrayChange(list1_, k - 1, k);
					}
				}
			}
			// When no building was given, the first model-204 building whose lab task type is -1
			// is used; if none matches, building_ stays null.
			if (building_ == null) {
				foreach (var building in apdat_.mapFactory_.modelBuildings_[204]) {
					if (building.laboTask_.type_ == -1) {
						building_ = building;
						break;
					}
				}
			}
		}
		/// <summary>
		/// list1_ holds the lowest and highest nitro the car can end with when moving nitro to or
		/// from the shared pool.
		/// </summary>
		void TYPE_NITRO_CHARGE_Init()
		{
			value1_ = car_.nitro_;
			int num = apdat_.GetNitroMax() - apdat_.GetNitro();
			// With a pool of 70 out of 100, car nitro 50 and a car maximum of 80, the pool has
			// room for 30, so the minimum is 20 and the maximum is min(50 + 70, 80) = 80.
			int num2 = AppData.ClampMin(car_.nitro_ - num, 0);
			num = apdat_.GetNitro();
			int num3 = AppData.ClampMax(car_.nitro_ + num, car_.GetNitroMax());
			list1_ = new int[] {
				num2,
				num3
			};
		}
	}
}
