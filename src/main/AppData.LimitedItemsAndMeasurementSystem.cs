/*
 * Gathers several AppData duties: a plausibility check that flags implausibly high car or driver
 * stats, loading-screen hint selection and drawing, grand prix promotion, a play-point score built
 * from eight weighted categories, and the opening and closing of limited items, entries and
 * lotteries. The limited-time updaters share GetTimePeriod and IsEveryYear. These turn day codes
 * of year*10000+month*100+day, where year 0 means every year, into start and last timestamps, and
 * roll them forward once a period ends. The measurement helpers change values and unit strings
 * only when Language.IsUSA() is true. The string overloads parse a number, convert it through the
 * float overloads and format it back.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using system;
using system.friend;
using system.friend.ui;
using system.billing;

using java.util;
using java.lang;

using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.math;
using kairo.unity.surface;

using data;

using game;
using game.map;
using game.friend;

namespace main {
public partial class AppData : SaveRecorder {

	/// <summary>
	/// Flags the player as a cheater when the best car's average of specs 1 to 3, or the best
	/// assigned driver's average of six statuses, exceeds 600 plus 100 for each whole 3,600,000 of
	/// save_.lngs[7]. For example, lngs[7] = 7,200,000 gives a cap of 800, so an average of 801
	/// trips the flag. It returns early when already flagged, with no save, or when lngs[7] is
	/// negative or ints[149] is 0. Any exception inside is swallowed.
	/// </summary>
	public void CheckStatus() {
		// チートを確認
		KairoService			instance	= KairoService.GetInstance();
		if (instance.IsCheater()) {
			return;
		}
		if (save_ == null) {
			return;
		}
		if (save_.lngs[7] < 0L || save_.ints[149] == 0) {
			return;
		}
		try {
			// Despite their names, carId and charId hold the highest car average and the highest
			// driver average, not ids.
			int carId = 0;
			int charId = 0;
			foreach (Car car in garage_) {
				// Integer division truncates the average, so specs of 700, 700 and 701 give 700.
				int speck = (car.GetSpeck(1, true, true) + car.GetSpeck(2, true, true) + car.GetSpeck(3, true, true)) / 3;
				if (carId < speck) {
					carId = speck;
				}
			}
			foreach (game.Group group in groups_) {
				// Groups with no driver (driver_ -1) are skipped, so GetDriver is only called on
				// assigned groups.
				if (group.driver_ == -1) {
					continue;
				}
				Character driver = group.GetDriver();
				int status = 0;
				for (int i = 0; i < 6; i++) {
					status += driver.GetStatus(i);
				}
				status /= 6;
				if (charId < status) {
					charId = status;
				}
			}
			// The long division truncates before the cast, so the cap only rises in whole steps of
			// 100.
			int max = 600 + (int)(save_.lngs[7] / 3600000) * 100;
			if (max < carId) {
				instance.SetCheater(true);
			}
			max = 600 + (int)(save_.lngs[7] / 3600000) * 100;
			if (max < charId) {
				instance.SetCheater(true);
			}
		} catch {}
	}

	public static int GetPlatform() {
		return Config.APPLI_TYPE;
	}

	/// <summary>
	/// Builds a bar of the given width from frames 0, 1 and 2 of seb 145: a left cap at x, a middle
	/// strip repeated over width - 20 from x + 10, and a right cap at x + width - 10.
	/// </summary>
	public void DrawRirekiBox(Graphics g, int x, int y, int width) {
		resGame_.DrawSeb(g, x, y, 145, 0);
		DrawSebRepeat(g, resGame_, x + 10, y, 145, 1, width - 20);
		resGame_.DrawSeb(g, x + width - 10, y, 145, 2);
	}

	/// <summary>
	/// Copies every friend in state 3 into history_, passing the matching GameFriend's owner_ when
	/// GameFriendManager has that id and null otherwise. friendId_ must parse as an int, or
	/// int.Parse throws.
	/// </summary>
	public void UpdateFriendHistory() {
		// 履歴にも反映
		GameFriendManager	gfriend	= GameFriendManager.GetInstance();
		MyFriend			friend	= MyFriend.GetInstance();
		int					i;
		for (i = 0; i < friend.friendList_.Size(); i++) {
			Friend				f	= (Friend)friend.friendList_.ElementAt(i);
			if ((int)f.state_ == 3) {
				GameFriend		gf	= gfriend.Get(int.Parse((string)f.friendId_));
				if (gf != null) {
					history_.Friend(int.Parse((string)f.friendId_), (string)f.name_, gf.owner_);
				} else {
					history_.Friend(int.Parse((string)f.friendId_), (string)f.name_, null);
				}
			}
		}
	}

	/// <summary>
	/// A new hint is picked only when deltaTime is 0 or none is held yet; then the screen is
	/// painted black, the hint panel is drawn if any, and the animated Loading label follows. Only
	/// deltaTime 0 increments the load counter save_.ints[140], which force_ is compared against.
	/// Errors during selection are swallowed and leave loadingHint_ null.
	/// </summary>
	public void DrawLoadingScreen(Graphics g, long deltaTime) {
		if (deltaTime == 0 || loadingHint_ == null) {
			if (save_ != null) {
				try {
					// ヒント呼び出し
					loadingHint_	= null;
					if (deltaTime == 0) {
						save_.ints[140]++;
					}
					int[] percent	= new int[hintData_.Length];
					int   maxPercent = 0;
					foreach (HintData hint in hintData_) {
						if (hint == null) {
							continue;
						}
						// スクリプトで有効判定
						if (hint.state_ == 0 && hint.termScript_.Length > 0 && CheckTermScript(hint.termScript_)) {
							hint.ChangeState(1);
						}
						if (hint.state_ == 0) {
							continue;
						}
						// 出現率を計算
						int perc	= 0;
						// Tiers: 100000 for an unseen hint whose force_ equals the load count,
						// 10000 for an unseen hint passing Check(1), and otherwise ratio_ raised
						// 10% per skipped load. For example, ratio_ 50 with notCount_ 3 gives
						// (100+30)*50/100 = 65.
						if (hint.count_ == 0 && hint.force_ == save_.ints[140]) {
							// 未出現のイベントが発生している
							perc = 100000;
						} else if (hint.count_ == 0 && hint.Check(1)) {
							// 未出現のイベントが発生している
							perc = 10000;
						} else {
							// 出現率を計算
							perc = (100 + hint.notCount_ * 10) * hint.ratio_ / 100;
							// An unseen hint with a force_ set waits at weight 0 until its forced
							// load count arrives.
							if (hint.count_ == 0 && hint.force_ != -1) {
								perc = 0;
							}
						}
						// The weights are indexed by id_, so each id_ must be below
						// hintData_.Length.
						percent[hint.id_] = perc;
						if (maxPercent < perc) {
							maxPercent = perc;
						}
					}
					// When a forced or event tier (10000 or more) exists, every lower weight is
					// zeroed so only the top tier can be drawn; hints tied at the top all stay
					// eligible.
					if  (maxPercent >= 10000) {
						for (int i=0; i<percent.Length; i++) {
							if (percent[i] < maxPercent) {
								percent[i] = 0;
							}						
						}
					}
					// An idx of -1 leaves loadingHint_ null, so no hint panel is drawn this time.
					int idx		= Util.RandomChoice(percent);
					if (idx != -1) {
						loadingHint_ = hintData_[idx];
						// The chosen hint's skip streak resets while every other enabled hint's
						// streak grows, which raises their next weights.
						loadingHint_.count_++;
						loadingHint_.notCount_ = 0;
						foreach (HintData hint in hintData_) {
							if (hint == null || hint.state_ == 0) {
								continue;
							}
							if (hint != loadingHint_) {
								hint.notCount_++;
							}
						}
					}
				} catch {
				}
			}
		}
		int[]			clip	= g.GetClip();
		SurfaceBase		surface	= kairo.unity.surface.SurfaceManagerBase.CurrentSurface;
		// 真っ黒で塗りつぶす
		g.SetColor(0,0,0);
		g.FillRect(0,0,surface.GetGameWidth(),surface.GetGameHeight());
		if (loadingHint_ != null) {
			// ヒント
			int		width	= 220;
			int		height	= 107;
			// Centres the 220 by 107 panel on the game surface, using the same three-part seb
			// layout as DrawRirekiBox.
			int		x		= surface.GetGameWidth()  / 2 - width  / 2;
			int		y		= surface.GetGameHeight() / 2 - height / 2;
			resCom_.DrawSeb(g, x, y, 185, 0);
			DrawSebRepeat(g, resCom_, x + 10, y, 185, 1, width - 20);
			resCom_.DrawSeb(g, x + width - 10, y, 185, 2);
			Font.PushLocalizeSetting(false);
			int rowHeight	= g.GetFont(null).GetHeight();
			int top			= y + 19;
			int space		= 16;
			g.PushFont(14);
			g.SetColor(255,241,   0);
			g.DrawString(Language.LT("ヒント", ""),	x + width / 2,	top, 2);
			g.PopFont();
			top	+= 26;
			g.SetColor(238,238,238);
			kairo.unity.ui.TextLayout.Draw(g, loadingHint_.text_, x + 5, top, width - 10, rowHeight+space+rowHeight, Graphics.GetColorOfRGB(255,255,255), space, 2);
			Font.PopLocalizeSetting();
		}
		// ロード中文字
		if ((!Language.Japanese()) && (Language.GetLanguageCode() != null) && (Language.GetLanguageCode() != "en-US") && (!Language.GetLanguageCode().StartsWith("*"))) {
			return;
		}
		g.PushFont(8);
		// The frame advances every 50 units of deltaTime, and the seb frame advances every two of
		// those, wrapping at GetMaxFrame.
		int frame	= (int)(deltaTime / 50);
		string msg		= "Loading";
		int width2		= g.StringWidth(msg);
		resCom_.DrawSeb(g, surface.GetGameWidth() -  4 - width2 / 2, surface.GetGameHeight() - 4 - 10, 182, (frame / 2) % resCom_.seb[182].GetMaxFrame());
		g.SetColor(255,255,255);
		g.DrawString(msg, surface.GetGameWidth() - 4 - width2, surface.GetGameHeight() - 4, 64);
		g.PopFont();
	}

	/// <summary>
	/// Looks at each main entry in state 4 whose levelupCount_ is below its cap (3 for id 0, 2
	/// otherwise). It requires every GP in promoGpTerms_ to be in state 4 with at least nextRank
	/// levelups. For example, entry 3 at levelupCount_ 1 needs every prerequisite at 2 or more.
	/// Entry 0 then starts the Super, Ultra or Oni GP event for levelupCount_ 0, 1 or 2, and only
	/// once because of CheckAlreadyEvent. Other entries level up directly.
	/// </summary>
	public void UpdatePromoGrandprix() {
		foreach (EntryData entry in mainGrandprix_) {
			if (entry.state_ != 4) {
				continue;
			}
			if (entry.levelupCount_ >= (entry.id_ == 0 ? 3 : 2)) {
				continue;
			}
			int nextRank = entry.levelupCount_;
			if (entry.id_ != 0) {
				nextRank++;
			}
			bool ok = true;
			for (int i = 0; i < entry.promoGpTerms_.Length; i++) {
				EntryData gp = entryData_[entry.promoGpTerms_[i]];
				if (gp.levelupCount_ >= nextRank && gp.state_ == 4) {
					continue;
				}
				ok = false;
			}
			if (ok) {
				if (entry.id_ == 0) {
					// Super GP
					int eventId = EVENT_START_SUPER_GP;
					if (entry.levelupCount_ == 1) {
						// Ultra GP
						eventId = EVENT_START_ULTRA_GP;
					}
					if (entry.levelupCount_ == 2) {
						// 鬼GP
						eventId = EVENT_START_ONI_GP;
					}
					if (!CheckAlreadyEvent(eventId)) {
						ExecEvent(eventId, null, null);
					}
				} else {
					entry.LevelUp(true);
				}
			}
		}
	}

	/// <summary>
	/// Sums the points column, reusing one cached 8 by 2 buffer so repeated calls make no new
	/// array.
	/// </summary>
	public long GetPlayPoint() {
		if (getPlayPointDetails_tmp == null) {
			getPlayPointDetails_tmp = JTool.MakeArray<long[][]>(8, 2);
		}
		long[][]	details = GetPlayPointDetails(getPlayPointDetails_tmp);
		long		res		= 0;
		for (int i = 0; i < details.Length; ++i) {
			res			   += details[i][1];
		}
		return res;
	}

	/// <summary>
	/// Passes null so a fresh array is returned, which the caller can keep apart from
	/// GetPlayPoint's shared buffer.
	/// </summary>
	public long[][] GetPlayPointDetails() {
		return GetPlayPointDetails(null);
	}
	
	/// <summary>
	/// Fills each row with [count, points] after zeroing the buffer, so reused buffers start from
	/// zero. Rows: play period, play time, cars owned, parts owned, tune steps, fans,
	/// championships, and cars with a fame record.
	/// </summary>
	private long[][] GetPlayPointDetails(long[][] details) {
		if (details == null) {
			details = JTool.MakeArray<long[][]>(8, 2);
		}
		Util.ArrayInit(details, 0);
		for (int i = 0; i < details.Length; ++i) {
			long	val	= 0;
			long	res	= 0;
			if (i == 0) {
				// ゲームプレイ期間
				val		= save_.ints[53];
				// A value of 1 scores 0; each further unit adds 150.
				res		= (val - 1) * 150;
			} else
			if (i == 1) {
				// ゲーム内プレイ時間
				val		= save_.lngs[0];
				// Past 1000 the excess is halved, and each pass raises the threshold by 1000. For
				// example, 5000 becomes 3000 with the threshold at 2000, then 2500 with the
				// threshold at 3000, where it stops.
				res		= ClampMin(val / 1000, 0);
				long mx	= 1000;
				while (res > mx) {
					res = mx + (res - mx) / 2;
					mx += 1000;
				}
			} else
			if (i == 2) {
				// ゲーム内所持車種数
				for (int ii=0; ii<carData_.Length; ii++) {
					if (carData_[ii] != null && carData_[ii].acquired_) {
						val++;
					}
				}
				res		= val * 500;
			} else
			if (i == 3) {
				// ゲーム内所持パーツ数
				for (int ii=0; ii<partsData_.Length; ii++) {
					if (partsData_[ii] != null && partsData_[ii].acquired_) {
						val++;
					}
				}
				res		= val * 150;
			} else
			if (i == 4) {
				// ゲーム内改造数
				for (int ii=0; ii<carData_.Length; ii++) {
					// Only cars with tunePossible_ contribute; their tuneCount_ entries are
					// summed.
					if (carData_[ii] != null && carData_[ii].tunePossible_) {
						for (int j=0; j<carData_[ii].tuneCount_.Length; j++) {
							val += carData_[ii].tuneCount_[j];
						}
					}
				}
				res		= val * 15;
			} else
			if (i == 5) {
				// ゲーム内ファン数
				foreach (Character charData in characters_) {
					if (charData != null && charData.Check(128)) {
						// Fans count only for characters passing Check(128), and each is capped at
						// GetFansMax.
						val += ClampMax(charData.fans_, charData.GetFansMax());
					}
				}
				res		= val * 3;
			} else
			if (i == 6) {
				// ゲーム内チャンピオン回数
				foreach (EntryData entry in mainGrandprix_) {
					if (entry != null) {
						int c	= entry.levelupCount_;
						// An entry in state 4 counts one more than its levelupCount_.
						if (entry.state_ == 4) {
							c++;
						}
						val += c;
					}
				}
				res		= val * 2000;
			} else
			if (i == 7) {
				// ゲーム内殿堂記録のある車種数
				for (int ii=0; ii<carData_.Length; ii++) {
					if (carData_[ii] != null && carData_[ii].fameRecord_ != null) {
						val++;
					}
				}
				res = val * 1000;
			}
			details[i][0] = val;
			details[i][1] = res;
		}
		return details;
	}

	#region New Inventory UI

	/// <summary>
	/// Uses the default gradient colours for colorType; colorType must index the colour arrays.
	/// </summary>
	public static void DrawInfoBar(Graphics g, int x, int y, int w, int h, int colorType) {
		DrawGradationBox(g, x, y, w, h, colorType, DEF_GRADATION_START_COLORS[colorType], DEF_GRADATION_END_COLORS[colorType]);
	}
	
	/// <summary>
	/// Fills the area inset by 2 from topColor to bottomColor, then draws an outer border in the
	/// type's border colour and a light inner border one pixel in. ClampMin keeps the sizes at 0 or
	/// more for boxes under 4 pixels.
	/// </summary>
	public static void DrawGradationBox(Graphics g, int x, int y, int w, int h, int colorType, int[] topColor, int[] bottomColor) {
		// fill
		int	ww	= ClampMin(w - 4,0);
		int hh	= ClampMin(h - 4,0);
		FillRect(g, x+2, y+2, ww, hh, topColor, bottomColor, 2);
		// 枠線
		ww		= ClampMin(w - 1,0);
		hh		= ClampMin(h - 1,0);
		g.SetColor(DEF_INFO_BAR_BORDER_COLORS[colorType]);
		g.DrawRect(x, y, ww, hh);
		ww		= ClampMin(w - 1 - 2,0);
		hh		= ClampMin(h - 1 - 2,0);
		g.SetColor(223,245,255);
		g.DrawRect(x+1, y+1, ww, hh);
	}
	
	#endregion
	
	#region Limited Time Selling Items

	// 期間限定アイテムのオープンクローズ
	public void UpdateLimitedItems() {
		// Items with saleStartDate_ -1 have no sale period. After the last date passes, an item on
		// sale is pulled with saleNum_ 0, and a yearly item gets its next dates, which can reopen
		// it in the same pass. Any item within its period and not on sale starts with saleNum_ 1.
		foreach (ItemData item in itemData_) {
			if (item == null || item.saleStartDate_ == -1) {
				continue;
			}
			if (item.saleLastDate_ < GetTimeMillis()) {
				// 以降の販売終了判定
				if (item.shopSale_) {
					item.shopSale_ = false;
					item.saleNum_ = 0;
				}
				// 翌年に移行
				if (IsEveryYear(item.saleStart_, item.saleLast_)) {
					GetTimePeriod(item.saleStart_, item.saleLast_, out item.saleStartDate_, out item.saleLastDate_);
				}
			}
			if (item.CheckSalesPeriod()) {
				if (!item.shopSale_) {
					item.StartShopSale(false);
					item.saleNum_ = 1;
				}
			}
		}
	}

	#endregion
	
	#region Limited Time Entry

	// 期間限定エントリーのエントリー
	public void UpdateLimitedEntry() {
		// The expiry step is skipped while the entry's id is held in save_.ints[22] or [23], so
		// such an entry keeps its state and dates.
		foreach (EntryData entry in entryData_) {
			if (entry == null || entry.entryStartDate_ == -1) {
				continue;
			}
			if (entry.entryLastDate_ < GetTimeMillis()) {
				if (save_.ints[23] != entry.id_ && save_.ints[22] != entry.id_) {
					// 以降の参戦登録終了判定
					if (entry.state_ != 0) {
						entry.ChangeState(0);
					}
					// 翌年に移行
					if (IsEveryYear(entry.entryStart_, entry.entryLast_)) {
						GetTimePeriod(entry.entryStart_, entry.entryLast_, out entry.entryStartDate_, out entry.entryLastDate_);
					}
				}
			}
			// Entering the period from state 0 resets levelups, high rank, champion count, weather
			// and prize flags, and copies prizeItemFirst_ into prizes_ before Find(true).
			if (entry.CheckEntryPeriod()) {
				if (entry.state_ == 0) {
					entry.levelupCount_ = 0;
					entry.highRank_ = -1;
					entry.rankPointDown_ = false;
					entry.championCount_ = 0;
					entry.ResetWeather();
					entry.prizes_ = Util.ArrayCopy(entry.prizeItemFirst_);
					entry.acquireParticPrize_ = false;
					entry.acquireWinningPrize_ = false;
					entry.Find(true);
				}
			}
		}
	}

	#endregion

	#region Limited Time Lottery
	
	/// <summary>
	/// Disabled lotteries are hidden. Expired ones lose shown_, new_ and both dates, so a new
	/// window is computed in the same pass. A hidden lottery whose window holds the current time,
	/// with start included and last excluded, is shown and marked new.
	/// </summary>
	public void UpdateLimitedLottery() {
		long nowDate = GetTimeMillis();
		int[] c = Util.ArrayCopy(GetCalendar(nowDate, false));
		foreach (LimitedLotteryData lottery in limitedLotData_) {
			if (lottery == null) {
				continue;
			}
			// 抽選不能なら非表示にする
			if (!lottery.IsEnable()) {
				lottery.shown_ = false;
				continue;
			}
			// 期限切れなら登場しなくする
			if (lottery.lastDate_ != -1 && lottery.lastDate_ < nowDate) {
				lottery.shown_ = false;
				lottery.new_ = false;
				lottery.startDate_ = -1;
				lottery.lastDate_ = -1;
			}
			// 登場する時間帯になっているか判定
			if (lottery.startDate_ == -1) {
				if (lottery.startDay_ != -1) {
					long last, start;
					// とりあえず終了時刻を設定
					int year = lottery.lastDay_ / 10000;
					int mon = lottery.lastDay_ % 10000 / 100;
					int day = lottery.lastDay_ % 100;
					if (year == 0) {
						year = c[0];
						last = GetCalendarTime(year, mon, day, 0, 0, 0, 0, false) + 24 * 3600 * 1000 - 1;
						if (last < nowDate) {
							year++;
						}
					}
					last = GetCalendarTime(year, mon, day, 0, 0, 0, 0, false) + 24 * 3600 * 1000 - 1;
					// 開始時刻を設定
					year = lottery.startDay_ / 10000;
					mon = lottery.startDay_ % 10000 / 100;
					day = lottery.startDay_ % 100;
					if (year == 0) {
						year = c[0];
						// Picks the latest year whose start day still falls before last. With
						// startDay 1220 and last in January of the following year, the start is
						// December 20 of the current year, because December 20 of the next year is
						// not before last.
						while (GetCalendarTime(year + 1, mon, day, 0, 0, 0, 0, false) < last) {
							year++;
						}
					}
					start = GetCalendarTime(year, mon, day, 0, 0, 0, 0, false);
					lottery.startDate_ = start;
					lottery.lastDate_ = last;
				}
			}
			if (!lottery.shown_) {
				if (lottery.startDate_ != -1 && lottery.startDate_ <= nowDate && nowDate < lottery.lastDate_) {
					lottery.shown_ = true;
					lottery.new_ = true;
				}
			}
		}
	}

	#endregion

	#region billing

	// 商品コードをもとにアイテム情報を取得
	public ItemData SearchProductItem(string productId) {
		// Compares each item's billing product string with productId; items with productId_ -1 are
		// skipped, and the first match is returned, or null if none matches.
		MyBilling	b = MyBilling.GetInstance();
		foreach (ItemData item in itemData_) {
			if (item == null || item.productId_ == -1) {
				continue;
			}
			if ((string)b.GetItem(item.productId_).productId_ == productId) {
				return item;
			}
		}
		return null;
	}

	#endregion
	
	public static void Vibrator(long ms) {
		// Vibration is off when sysSave_.ints[18] is 0.
		if (GetInstance().sysSave_.ints[18] == 0) {
			return;
		}
		Canvas.Vibrator(ms);
	}

	/// <summary>
	/// Lists garage cars not in state 1, then removes cars already held by other type-254
	/// buildings. The car in the given parking stays in the list, so it can be chosen again.
	/// </summary>
	public List<Car> GetParkingCarList(Building parking = null) {
		List<Car>	list	= new List<Car>();
		for (int i = 0; i < garage_.Count; i++) {
			Car		c		= garage_[i];
			if (c.state_ != 1) {
				list.Add(c);
			}
		}
		foreach (Building park in mapFactory_.modelBuildings_[254]) {
			if (parking != park && park.car_ != null) {
				list.Remove(park.car_);
			}
		}
		return list;
	}

	public void DrawShareButton(Graphics g, int x, int y) {
		Seb		seb		= resCom_.seb[187];
		int[]	bounds	= seb.GetBoundingRect();
		resCom_.DrawSeb(g, x, y, 187);
		int		tx		= x + 48;
		g.SetColor(0,0,0);
		g.DrawStringBold(Language.LT("シェア", ""),   tx, y + 6, Graphics.GetColorOfRGB(255,255,255), 2);
		int		num		= GetShareMedals();
		// Centres num medals at a spacing of 5 under the label; for example, 5 medals start 10
		// left of tx - 3.
		float	left	= tx - 3 - (num - 1) * 5.0f / 2.0f;
		for (int i = 0; i < num; i++) {
			DrawMedal(g, left + i * 5.0f, y + 21, 0.23f);
		}
		surface.GameView.AddTouch(g, 58, x, y, bounds[2], bounds[3], 0, TouchOption.Create(FLAG_LICENSE));
	}

	/// <summary>
	/// Compares the calendar day of save_.lngs[24] with today's as year*10000+month*100+day; an
	/// earlier day gives 5 medals, and the same day or later gives 0.
	/// </summary>
	public int GetShareMedals() {
		int[]		calO	= GetCalendar(save_.lngs[24], false);
		int			share	= calO[0] * 10000 + calO[1] * 100 + calO[2];
		int[]		calN	= GetCalendar(null, false);
		int			now		= calN[0] * 10000 + calN[1] * 100 + calN[2];
		if (share < now) {
			return 5;
		}
		return 0;
	}

	/// <summary>
	/// startDay -1 yields -1 for both outputs. Times are based on GetTimeMillis(), and last is the
	/// final millisecond of lastDay (midnight plus 86,400,000 - 1). For yearly codes, the end moves
	/// to next year once this year's end has passed.
	/// </summary>
	public void GetTimePeriod(int startDay, int lastDay, out long startDate, out long lastDate) {
		if (startDay == -1) {
			startDate	= -1;
			lastDate	= -1;
			return;
		}
		long ms			= JSystem.CurrentTimeMillis();
		long n			= GetTimeMillis();
		int[] c			= Util.ArrayCopy(GetCalendar(n, false));
		long last, start;
		// とりあえず終了時刻を設定
		int year		= lastDay / 10000;
		int mon			= lastDay % 10000 / 100;
		int day			= lastDay % 100;
		if (year == 0) {
			year		= c[0];
			last		= GetCalendarTime(year, mon, day, 0, 0, 0, 0, false) + 24 * 3600 * 1000 - 1;
			if (last < n) {
				year++;
			}
		}
		last			= GetCalendarTime(year, mon, day, 0, 0, 0, 0, false) + 24 * 3600 * 1000 - 1;
		// 開始時刻を設定
		year			= startDay / 10000;
		mon				= startDay % 10000 / 100;
		day				= startDay % 100;
		if (year == 0) {
			year		= c[0];
			// Starts from the current year and climbs while the next year's start is still before
			// last, giving the latest start that precedes last.
			while (GetCalendarTime(year + 1, mon, day, 0, 0, 0, 0, false) < last) {
				year++;
			}
		}
		start			= GetCalendarTime(year, mon, day, 0, 0, 0, 0, false);
		startDate		= start;
		lastDate		= last;
	}

	public bool IsEveryYear(int startDay, int lastDay) {
		// Only startDay's year part decides; year 0 means the period repeats each year.
		return startDay / 10000 == 0;
	}
	
	/// <summary>
	/// Raises the levelHigh_ of each body style and parts type to the highest level seen on garage
	/// cars, on their fitted parts, and in store stock (type 9 car kits, type 1 parts); a record is
	/// never lowered.
	/// </summary>
	public void UpdateLevelHigh() {
		// 使った車種
		foreach (Car car in garage_) {
			if (car == null) {
				continue;
			}
			BodyStyleData	data	= car.GetBodyStyle();
			if (data.levelHigh_ < car.level_) {
				data.levelHigh_ = car.level_;
			}
			foreach (Parts parts in car.parts_) {
				if (parts == null) {
					continue;
				}
				PartsTypeData	data2	= parts.GetPartsType();
				if (data2.levelHigh_ < parts.level_) {
					data2.levelHigh_ = parts.level_;
				}
			}
		}
		foreach (DataPack pack in store_.stock_) {
			if (pack == null) {
				continue;
			}
			if (pack.type_ == 9) {
				CarKit			kit		= pack.Get<CarKit>();
				BodyStyleData	data	= kit.GetBodyStyle();
				if (data.levelHigh_ < kit.level_) {
					data.levelHigh_ = kit.level_;
				}
			}
			if (pack.type_ == 1) {
				Parts			parts	= pack.Get<Parts>();
				PartsTypeData	data	= parts.GetPartsType();
				if (data.levelHigh_ < parts.level_) {
					data.levelHigh_ = parts.level_;
				}
			}
		}
	}
	
	public string GetTemperature(string s, int temperature) {
		if (Language.LT(s, "").Contains("F")) {
			// If the localized template contains 'F', Celsius becomes Fahrenheit by C*1.8+32,
			// truncated; for example, 20 becomes 68.
			temperature = (int)(temperature * 1.8f + 32);
		}
		return Language.LT(s, "" + temperature);
	}

	public static long ChangeMeasurementSystem(long value, string unit) {
		// Adds 0.0001 before truncating so a float result like 2.99995 gives 3. This overload
		// discards the rewritten unit.
		return (long) (ChangeMeasurementSystemF(value, ref unit) + 0.0001f);
	}

	public static long ChangeMeasurementSystem(long value, ref string unit) {
		return (long) (ChangeMeasurementSystemF(value, ref unit) + 0.0001f);
	}

	public static float ChangeMeasurementSystemF(long value, string unit) {
		return ChangeMeasurementSystemF(value, ref unit);
	}

	public static float ChangeMeasurementSystemF(long value, ref string unit) {
		return ChangeMeasurementSystemF((float) value, ref unit);
	}

	public static float ChangeMeasurementSystemF(float value, string unit) {
		return ChangeMeasurementSystemF(value, ref unit);
	}

	public static float ChangeMeasurementSystemF(float value, ref string unit) {
		ChangeMeasurementSystemF(ref value, ref unit);
		return value;
	}

	/// <summary>
	/// Returns false, changing nothing, outside the USA locale. The table is tried in order. A unit
	/// ending in From, with an optional dot and a word boundary so 'kg' skips the 'g' row, becomes
	/// To and value is scaled by Mul. A unit ending in To only scales value. The first match wins,
	/// so 'ml' always becomes 'oz.'.
	/// </summary>
	public static bool ChangeMeasurementSystemF(ref float value, ref string unit) {
		if (!Language.IsUSA()) {
			return false;
		}
		foreach (MeasurementSystem ms in GetMeasurementSystem()) {
			// 名称単独
			if (Regex.IsMatch(unit, @"\b" + ms.From + @"\.?$")) {
				unit = unit.Substring(0, unit.Length - ms.From.Length) + ms.To;
				value = value * ms.Mul;
				return true;
			}
			// 単位単独
			if (Regex.IsMatch(unit, @"\b" + ms.To + @"\.?$")) {
				value = value * ms.Mul;
				return true;
			}
		}
		return false;
	}

	// 内地単位を米国単位に変換した文字列を返す
	public static string ChangeMeasurementSystem(string text, string unit = null) {
		string			to;
		ChangeMeasurementSystem(text, out to, unit);
		return to;
	}

	// 内地単位を米国単位に変換した文字列を返す
	public static bool ChangeMeasurementSystem(string text, out string to, string unit = null) {
		to = text;
		if (!Language.IsUSA()) {
			return false;
		}
		if (unit == null) {
			Match	match	= Regex.Match(text, @"([0-9,.]+)(\s*)(g|kg|ml|l|km|oz|lb|gal|mi)(\.?)$", RegexOptions.IgnoreCase);
			if (match.Success) {
				float	from	= float.Parse(match.Groups[1].Value.Replace(",", ""));
				unit			= match.Groups[3].Value;
				if (!ChangeMeasurementSystemF(ref from, ref unit)) {
					return false;
				}
				from		   += 0.0001f;
				string	repl	= "";
				if (unit.StartsWith("oz", StringComparison.CurrentCultureIgnoreCase)) {
					repl		= GetMeasurementSystemString(from, 1);
				} else {
					repl		= GetMeasurementSystemString(from, 0);
				}
				to = text.Substring(0, match.Groups[1].Index)
					+ repl
					+ match.Groups[2].Value + unit + match.Groups[4].Value;
				return true;
			}
			match = Regex.Match(text, @"\b(g|kg|ml|l|km|oz|lb|gal|mi)(\.?)$", RegexOptions.IgnoreCase);
			if (match.Success) {
				unit = match.Groups[1].Value;
				// Called with 0 only for the unit renaming.
				ChangeMeasurementSystem(0, ref unit);
				to = text.Substring(0, match.Groups[1].Index)
					+ unit + match.Groups[2].Value;
				return true;
			}
			return false;
		}
		Match	match2	= Regex.Match(text, @"([0-9,.]+)", RegexOptions.IgnoreCase);
		if (!match2.Success) {
			return false;
		}
		float	from2	= float.Parse(match2.Groups[1].Value.Replace(",", ""));
		if (!ChangeMeasurementSystemF(ref from2, ref unit)) {
			return false;
		}
		from2		   += 0.0001f;
		string	repl2	= "";
		if (unit.StartsWith("oz", StringComparison.CurrentCultureIgnoreCase)) {
			repl2		= GetMeasurementSystemString(from2, 1);
		} else {
			repl2		= GetMeasurementSystemString(from2, 0);
		}
		to = text.Substring(0, match2.Groups[1].Index)
			+ repl2
			+ text.Substring(match2.Groups[1].Index + match2.Groups[1].Length);
		return true;
	}

	/// <summary>
	/// Prints decimalFig decimals. While both the integer part and the fraction are zero, it widens
	/// the fraction by up to three digits so small values still show. For example, 0.0401 at one
	/// decimal gives f 0, then f 4 at two digits, printed as '0.' plus 4 formatted to two digits.
	/// </summary>
	private static string GetMeasurementSystemString(float v, int decimalFig = 0) {
		string	ret	= "";
		int		i	= (int) v;
		int		mul	= KairoMath.Pow(10, decimalFig);
		int		dig	= decimalFig;
		for (int ii = 0; ii < 3; ++ii) {
			int	f	= 0;
			if (mul > 1) {
				f		= ((int) (v * mul)) % mul;
			}
			if (i > 0 || f > 0) {
				if (dig > 0) {
					return CommaSeparate(i) + "." + Format(f, dig, '0');
				}
				return CommaSeparate(i);
			}
			++dig;
			mul *= 10;
		}
		// それでもゼロだった場合はゼロを返す
		if (decimalFig > 0) {
			mul = KairoMath.Pow(10, decimalFig);
			return CommaSeparate(i) + "." + Format((int) (v * mul) % mul, decimalFig, '0');
		}
		return CommaSeparate(i);
	}

	protected class MeasurementSystem {
		public string	From;
		public string	To;
		public float	Mul;
		public MeasurementSystem(string from, string to, float mul) {
			From	= from;
			To		= to;
			Mul		= mul;
		}
	}
	private static List<MeasurementSystem> GetMeasurementSystem() {
		// The table is built once; its row order sets match priority in ChangeMeasurementSystemF.
		if (neasurementSystemTable_ == null) {
			neasurementSystemTable_ = new List<MeasurementSystem>();
			// 容量・重量
			neasurementSystemTable_.Add(new MeasurementSystem("g" , "oz.",  0.035274f));
			neasurementSystemTable_.Add(new MeasurementSystem("kg", "lb.",  2.202643f));
			neasurementSystemTable_.Add(new MeasurementSystem("ml", "oz.",  0.033818f));
			neasurementSystemTable_.Add(new MeasurementSystem("ml", "fl oz.",  0.033818f));
			neasurementSystemTable_.Add(new MeasurementSystem("ml", "MPG",  0.033818f));
			neasurementSystemTable_.Add(new MeasurementSystem("l" , "gal",  0.26455f));
			neasurementSystemTable_.Add(new MeasurementSystem("km", "mi",   0.625f));
		}
		return neasurementSystemTable_;
	}
	/// <summary>
	/// Orders characters by ascending recruitEnv_.
	/// </summary>
	private static long CompareRecruitEnv(Character x, Character y) {
		return x.recruitEnv_ - y.recruitEnv_;
	}
	
	private static long CompareRecruitEnvAlt(Character x, Character y) {
		return x.recruitEnv_ - y.recruitEnv_;
	}
	/// <summary>
	/// Orders delayed events by ascending wait_.
	/// </summary>
	private static long CompareDelayEventWait(DelayEvent evt1, DelayEvent evt2) {
		return evt1.wait_ - evt2.wait_;
	}
	
	/// <summary>
	/// Reverses the difference so larger ints sort first.
	/// </summary>
	private static long CompareDescending(int x, int y) {
		return y - x;
	}
	
	private static long CompareDescendingAlt(int x, int y) {
		return y - x;
	}
}
}
