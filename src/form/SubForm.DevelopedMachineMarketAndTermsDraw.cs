/*
 * Draws five SubForm screens: a machine development result, the medal purchase and usage history,
 * a terms-of-use consent prompt, a delivered-item report, and a billing item purchase
 * confirmation. Each routine reads form state such as page_, select_, frame_, scrollValue_ and the
 * list and value fields, which it expects to be filled before drawing. It paints through Graphics
 * and registers tap areas with GameView.AddTouch. Several animations key off frame_, and
 * TYPE_DEVELOPED_MACHINE_Draw advances list2_ counters itself on every draw.
 */
using kairo;
using main;
using data;
using form;
using game;
using game.paint;
using surface;
using system;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.surface;
using java.lang;
using System.IO;
using System.Collections.Generic;
using system.billing;
using system.coin;
using system.coin.ui;
using system.billing.ui;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		
		/// <summary>
		/// Shows group arg1_'s car and team above a table that compares design values (list5_) with
		/// results (list1_) for three spec rows. select_ is the number of rows already revealed,
		/// and all rows count as revealed once select_ reaches list1_.Length.
		/// </summary>
		private void TYPE_DEVELOPED_MACHINE_Draw(Graphics g)
		{
			// If another form sits on top, it returns at once, so nothing is drawn and no touch is
			// registered this frame.
			if(!apdat_.IsTopForm(this))
			{
				return;
			}
			Group group = apdat_.groups_[arg1_];
			Car car = group.car_;
			CarData data = car.GetData();

			string caption = LT("マシンの開発結果");

			int captionY = 190;
			
			int[] rect = DrawWindow(g, 203, captionY, caption, 8, 8, 8, 4);
			
			int evtIdx = eventIds_[page_];
			resEvents_[evtIdx].seb[0].DrawFrame(g, rect[9] + 4, rect[6] + 4, resEvents_[evtIdx].img, 0, -1);
			int lower = rect[6] + 4 + TYPE_COMPOSE_MATERIAL;
			int frame = 0;
			if(select_ >= list1_.Length && list3_[0] > list3_[1])
			{
				frame = frame_;
			}
			resEvents_[evtIdx].DrawSeb(g, 120, lower - TYPE_ENTRY_GRANDPRIX, 1);
			apdat_.DrawCar(g, 120, lower - TYPE_ENTRY_GRANDPRIX + 24, new PaintCar(car, 4, 0, 0, 0), 0, -1);
			// A group with no members gets two animated sprites at x 60 and 180 instead of
			// characters, with frame_ wrapped by the sprite's frame count so the loop repeats.
			if(group.GetMemberNum() == 0)
			{
				int seb = 2;
				// Pose 4 replaces pose 2 only after every row is revealed and list3_[0] is below
				// list3_[1]; the same test picks pose 4 over 3 for members below.
				if(select_ >= list1_.Length && list3_[0] < list3_[1])
				{
					seb = 4;
				}
				resEvents_[evtIdx].DrawSeb(g, 60, lower - 1, seb, frame_ % resEvents_[evtIdx].seb[seb].GetMaxFrame());
				resEvents_[evtIdx].DrawSeb(g, 180, lower - 1, seb, frame_ % resEvents_[evtIdx].seb[seb].GetMaxFrame());
			}
			else
			{
				int loopCnt = group.GetMemberNum();
				int rectIdx = 0;
				// Without a driver, mechanics fill the offset slots from index 1. With a driver,
				// the driver takes slot 0 and is raised 5 px, and mechanic i-1 follows. Example:
				// driver plus two mechanics gives slots 0,1,2; no driver and two mechanics gives
				// slots 1,2.
				if(group.driver_ == -1)
				{
					rectIdx = 1;
				}
				// These are per-slot x offsets added to TYPE_PARTS_INFO, so rectIdx plus the
				// member count must stay within these seven entries.
				int[] offset = {23, -47, TYPE_TUNEUP_GROUP, -62, TYPE_ENTRY_MENU, -77, TYPE_COMPOSE_CAR_SELECT};
				for(int i = 0; i < loopCnt; i++)
				{
					int figure = -1;
					int y = lower - 1;
					if(group.driver_ == -1)
					{
						figure = ((JInteger)group.mechanic_.ElementAt(i)).IntValue();
					}
					else
					{
						if(i == 0)
						{
							figure = group.driver_;
							y -= 5;
						}
						else
						{
							figure = ((JInteger)group.mechanic_.ElementAt(i - 1)).IntValue();
						}
					}
					int rectNum = rectIdx + i;
					int seb = 3;
					if(select_ >= list1_.Length && list3_[0] < list3_[1])
					{
						seb = 4;
					}
					// frame_ is shifted by the pose's BODY_PARAMS value minus 4 before
					// GetBodyFrame maps it to a body frame.
					frame = frame_ + AppData.BODY_PARAMS[seb][1] - 4;
					apdat_.DrawChara(g, TYPE_PARTS_INFO + offset[rectNum], y, seb, apdat_.GetBodyFrame(seb, frame), apdat_.characters_[figure], 0, -1);
				}
			}
			int y2 = lower + 6;
			y2--;
			int[] xv = {1, 2, 3};
			// Pass i == -1 draws the header row without the first cell. Passes 0 to 2 draw spec
			// rows, with xv[i] picking the SPECKNAMES entry and the design value. Each pass moves
			// y2 down 3 then 13, so rows sit 16 px apart, matching the cell height.
			for(int i = -1; i < xv.Length; i++)
			{
				g.SetColor(Graphics.GetColorOfRGB(TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT));
				if(i != -1)
				{
					g.DrawRect(32, y2, 36, 16);
				}
				g.DrawRect(68, y2, 37, 16);
				g.DrawRect(105, y2, 103, 16);
				y2 += 3;
				if(i == -1)
				{
					g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
					g.PushFont(10);
					g.DrawString(LT("設計"), 88, y2, 2);
					g.PopFont();
					g.DrawString(LT("開発結果"), 158, y2, 2);
				}
				else
				{
					int x = xv[i];
					g.PushFont(11);
					g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
					g.DrawString(CarData.SPECKNAMES[x], 120 - 68, y2, 2);
					g.PopFont();
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(list5_[x], 120 - 20, y2, 4);
					int t = TYPE_EVOLUTION_WINDOW;
					apdat_.DrawNumImage(g, 23, list1_[i], t, y2 + 1, 0, 4);
					// A record marker appears only when a previous high record exists and this
					// result exceeds it.
					if(data.highRecord_[i] > 0 && data.highRecord_[i] < list1_[i])
					{
						apdat_.resCom_.DrawSeb(g, 201, y2 + 2, 64);
					}
					// Differences appear only for rows below select_. list2_[i] counts draws since
					// the row appeared and drives the eased arrow offset, added for gains and
					// subtracted for losses. Example: result 52 against design 50 gives d = 2,
					// drawn as blue "+2"; 47 against 50 gives red "-3"; equal values draw no text.
					if(i < select_)
					{
						int d = list1_[i] - list5_[x];
						if(d == 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						}
						else if(d > 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
						}
						if(d > 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
							g.DrawString("+" + d, t + 5, y2);
							apdat_.resCom_.DrawSeb(g, t + TYPE_TUNE_PARTS + 5, y2 - 1 + Graph.Easing(3, 0, 5, list2_[i], TYPE_COMPOSE_EXECUTE), TYPE_RACE_MACHINE, 0);
						}
						else if(d < 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
							g.DrawString(JString.ValueOf(d), t + 5, y2);
							apdat_.resCom_.DrawSeb(g, t + TYPE_TUNE_PARTS, y2 - 1 - Graph.Easing(3, 0, 5, list2_[i], TYPE_COMPOSE_EXECUTE), TYPE_RACE_MACHINE, 1);
						}
						list2_[i]++;
					}
				}
				y2 += 13;
			}
			// The continue marker shows only once every row has been revealed.
			if(select_ >= list1_.Length)
			{
				apdat_.resCom_.seb[4].Draw(g, 203, rect[8] + 3, apdat_.resCom_.img, -1);
			}
			GameView.AddTouch(4);
		}
		
		/// <summary>
		/// Page 0 lists purchased coin sets from ary1_ with a total; page 1 lists MyCoin's log
		/// records. Up to seven rows are drawn from scrollValue_, the select_ row is highlighted,
		/// and the footer shows details for page 0 or balances for page 1.
		/// </summary>
		private void TYPE_MARKET_RIREKI_Draw(Graphics g)
		{
			string caption = (page_ == 0 ? LT("メダルの購入履歴") : LT("メダルの増減状況"));
			int[] rect = DrawWindow(g, 218, 197, KairoText.LT(caption), 9, 24, 21, 4, page_, 2, 0, 0);
			int offsetLeft = rect[9] + 10;
			int footerY = GetBoxHeaderY(rect[6]);
			g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
			List<CoinLogRecord> logrec = MyCoin.GetInstance().GetLog();
			int loopCnt = 0;
			if(page_ == 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(LT("合計"), rect[9] + 10, footerY);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				if(Jp())
				{
					// In Japanese, value1_ and value2_ fill the template as tab-separated
					// arguments; otherwise only value1_ is printed as a number.
					g.DrawString(LT("<0>枚", value1_ + "\t" + value2_), rect[9] + TYPE_TRAINING, footerY);
				}
				else
				{
					g.DrawString((long)value1_, rect[9] + TYPE_TRAINING, footerY);
				}
				g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(KairoText.LT("購入日"), rect[7] - 10, footerY, 4);
				loopCnt = ary1_.Size();
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(LT("直近のﾒﾀﾞﾙの取得・使用履歴"), 120, footerY, 2);
				loopCnt = logrec.Count;
			}
			DrawScroll(g, rect, loopCnt, 7, 0, 131072);
			
			MyBilling billinger = MyBilling.GetInstance();
			MyCoin coiner = MyCoin.GetInstance();
			// This copy of today's calendar decides below whether a log entry shows a time or a
			// date.
			int[] nowCal = Util.ArrayCopy(apdat_.GetCalendar((int[])null, false));
			footerY = rect[6] + 9;
			// The loop stops at loopCnt, so short lists draw fewer than seven rows. Each row takes
			// 18 px.
			for(int i = scrollValue_; i < scrollValue_ + 7; i++)
			{
				if(i >= loopCnt)
				{
					break;
				}
				if(select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(offsetLeft - 1, footerY - 1, rect[7] - 10 - offsetLeft + 2, 14);
				}
				// Each row's touch value is the same base passed to DrawScroll, OR-ed with the
				// absolute list index i rather than the on-screen position.
				surface.GameView.AddTouch(g, 11, offsetLeft - 1, footerY - 1, rect[7] - 10 - offsetLeft + 2, 14, 131072 | i);
				if(page_ == 0)
				{
					CoinSet cset = (CoinSet)ary1_.ElementAt(i);
					BillingItem bit = billinger.GetItem((int)cset.ItemId);
					ItemData idat = apdat_.SearchProductItem(bit.productId_);
					// Expired or empty sets are greyed, but the selected row's text colour takes
					// precedence.
					int colorValue = (!cset.Expiration && (int)cset.Num > 0 ? Graphics.GetColorOfRGB(30, 30, 30) : Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT));
					colorValue = (select_ == i ? AppData.COLOR_SELECT_TEXT : colorValue);
					g.SetColor(colorValue);
					// For category 3 items, the name is split on "|" and the provision value is
					// placed between the parts, so the name must contain a "|". Example: "A|B"
					// with value 100 draws "A 100B".
					if(idat.category_ == 3)
					{
						g.PushMatrix(Matrix.Scale(0.8f, 0.8f, 0, 0));
						apdat_.resCom_.DrawSeb(g, rect[3] + 20, footerY - 1, TYPE_WAIRO_GIFT);
						g.PopMatrix();
						string[] sa = StringUtil.Split(bit.GetName(), "|");
						int tx = (rect[3] + 20 + 16);
						int sax = g.StringWidth(sa[0]);
						g.DrawString(LF(",+40,") ,sa[0] + " " + bit.GetProvisionValue() + sa[1] ,tx, footerY, 1);
						int[] cal = apdat_.GetCalendar(cset.PurchaseTime, false);
						// The date is drawn as year/MM/DD, with month and day zero-padded to two
						// digits.
						g.DrawString(cal[0] + "/" + Format(cal[1], 2, '0') + "/" + Format(cal[2], 2, '0'), rect[7] - 10, footerY, 4);
					}
					else
					{
						apdat_.DrawIcon(g, rect[3] + 20 - 2, footerY - 2, idat, false);
						g.DrawString(idat.name_, rect[3] + 20 + 16, footerY, 1);
						int[] cal = apdat_.GetCalendar(cset.PurchaseTime, false);
						g.DrawString(cal[0] + "/" + Format(cal[1], 2, '0') + "/" + Format(cal[2], 2, '0'), rect[7] - 10, footerY, 4);
					}
				}
				else
				{
					// The index is reversed so i = 0 shows the last record in the log. Example:
					// with 10 records, i = 0 reads index 9.
					CoinLogRecord cset = logrec[(logrec.Count - 1) - i];
					int colorValue = Graphics.GetColorOfRGB(30, 30, 30);
					colorValue = (select_ == i ? AppData.COLOR_SELECT_TEXT : colorValue);
					// Decreases are drawn in red, overriding even the selection text colour.
					if((int)cset.Before > (int)cset.After)
					{
						colorValue = Graphics.GetColorOfRGB(255, 0, 0);
					}
					g.SetColor(colorValue);
					int[] cal = apdat_.GetCalendar(cset.Time, false);
					// Entries from today show hour:minute from cal[4] and cal[5]; older ones show
					// month/day.
					if(nowCal[0] == cal[0] && nowCal[1] == cal[1] && nowCal[2] == cal[2])
					{
						g.DrawString(Format(cal[4], 2) + ":" + Format(cal[5], 2, '0'), offsetLeft, footerY);
					}
					else
					{
						g.DrawString(Format(cal[1], 2) + "/" + Format(cal[2], 2, '0'), offsetLeft, footerY);
					}
					g.DrawText(MyCoin.LOGTYPENAMES[(int)cset.Type], offsetLeft + TYPE_TRAINING, footerY, 65, 0);
					int ofs = (rect[7] - TYPE_COMPOSE_EXECUTE);
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
					apdat_.resCom_.DrawSeb(g, ofs - 4, footerY - 2, TYPE_WAIRO_GIFT, 1);
					g.PopMatrix();
					g.DrawText(LT("<0>⇒<1>", cset.Before + "\t" + cset.After), ofs + 14, footerY, 57, 0);
				}
				if(select_ == i)
				{
					apdat_.resCom_.seb[1].Draw(g, offsetLeft - 10, footerY + 6, apdat_.resCom_.img, -1);
				}
				footerY += 18;
			}
			footerY = GetBoxFooterY(rect[8]);
			if(page_ == 0)
			{
				if(ary1_.Size() == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
					g.DrawString(LT("メダルの購入履歴はありません"), 120, footerY, 2);
				}
				else
				{
					// Footer details come from the selected set, so select_ must be a valid index
					// whenever ary1_ is non-empty.
					CoinSet cset = (CoinSet)ary1_.ElementAt(select_);
					BillingItem bit = billinger.GetItem((int)cset.ItemId);
					// Status priority is expired first, then remaining count, and otherwise used
					// up.
					if(cset.Expiration)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LT("期限切れ"), offsetLeft, footerY);
					}
					else if((int)cset.Num > 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LT("残り <0>枚", (long)(int)cset.Num), offsetLeft, footerY);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LT("使用済み"), offsetLeft, footerY);
					}
					// The validity period is shown only while days remain and coins are left.
					if((long)cset.RemainDays > 0 && (int)cset.Num > 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString(LT("有効期間 <0>日", "" + cset.RemainDays), rect[7] - 10, footerY, 4);
					}
				}
			}
			else
			{
				// Page 1's footer shows the paid and free coin balances side by side.
				int numPaid = coiner.GetPayCoin();
				g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(LF(",-20") ,LT("有料"), rect[9] + 15, footerY);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(LF(",+5") ,LT("",(long)numPaid), 120 - 15, footerY, 4);
				
				int numFree = coiner.GetFreeCoin();
				g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(LF(",-5") ,LT("無料"), 120 + 15, footerY);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(LF(",+20") ,LT("",(long)numFree), rect[7] - 15, footerY, 4);
			}
		}
		
		/// <summary>
		/// Draws the terms consent panel sliding down and fading in over frame_. It registers two
		/// buttons with distinct touch values, 131172 and 131173.
		/// </summary>
		private void TYPE_KIYAKU_Draw(Graphics g)
		{
			// The caption eases over 10 frames, and alpha a sets the blend used for the whole
			// panel.
			int captionY = 33 + Graph.Easing(10, 0, 10, frame_, 0);
			int a = Graph.Easing(10, 255, 10, frame_, TYPE_COMPOSE_EXECUTE);
			g.SetRenderMode(1, a, 255 - a);
			int[] rect = FillCaption4(g, 6, captionY, 228, TYPE_OWNER_SKILL, 
			                          Graphics.GetColorOfRGB(TYPE_CAR_COLOR_SELECT, TYPE_CAR_COLOR_SELECT, 209),
				                      Graphics.GetColorOfRGB(TYPE_CAR_COLOR_SELECT, TYPE_CAR_COLOR_SELECT, 209), 
				                      Graphics.GetColorOfRGB(TYPE_FRIENDAUB_GET, TYPE_FRIENDAUB_GET, 252), 
				                      Graphics.GetColorOfRGB(TYPE_FRIENDAUB_GET, TYPE_FRIENDAUB_GET, 252));
			g.SetColor(255, 255, 255);
			g.DrawString(LT("ゲームの前に…"), rect[0] + rect[2] / 2, rect[1] + 15, 2);
			g.DrawString(LT("利用規約を読んで同意してね。"), rect[0] + rect[2] / 2, rect[1] + TYPE_TUNE_PARTS, 2);

			int[] rect2 = FillCaption(g, rect[0] + (rect[2] - TYPE_TECH_UPGRADE) / 2, rect[1] + TYPE_MEMBER_MENU, TYPE_TECH_UPGRADE, 22, Graphics.GetColorOfRGB(TYPE_SCRAP, TYPE_SCRAP, 212));
			AppData.FillGradientRect(g, rect2[0] + 1, rect2[1] + 1, rect2[2] - 2, rect2[3] - 2, Graphics.GetColorOfRGB(199, 199, 248), Graphics.GetColorOfRGB(TYPE_OWNER_INFO, TYPE_OWNER_INFO, 241), 0);
			TextLayout.Draw(g, LT("確認する"), rect2[0], rect2[1], rect2[2], rect2[3], Graphics.GetColorOfRGB(255, 255, 255), 0, 34);
			GameView.AddTouch(g, TYPE_GETITEM, rect2[0], rect2[1], rect2[2], rect2[3], 131172, TouchOption.Create(2048).Margin(0, 0, 0, 0));

			rect2 = FillCaption(g, rect[0] + rect[2] / 2 - TYPE_GETITEM, rect[1] + TYPE_MEMBER_MENU + 31, 105, TYPE_GROUPINFO, Graphics.GetColorOfRGB(TYPE_MEC_TRAINING_SELECT, TYPE_MEC_TRAINING_SELECT, TYPE_MEC_TRAINING_SELECT));
			AppData.FillGradientRect(g, rect2[0] + 1, rect2[1] + 1, rect2[2] - 2, rect2[3] - 2, Graphics.GetColorOfRGB(TYPE_LT_004, 206, 255), Graphics.GetColorOfRGB(TYPE_ITEM_SHOP, TYPE_FRIENDAUB_GET, 255), 0);
			g.SetColor(255, 255, 255);
			g.DrawStringBold(LT("同意してスタート"), rect2[0] + rect2[2] / 2, rect2[1] + rect2[3] / 2, Graphics.GetColorOfRGB(1, TYPE_MACINE_MENU, TYPE_MEC_TRAINING_PLAN), 34);
			GameView.AddTouch(g, TYPE_GETITEM, rect2[0], rect2[1], rect2[2], rect2[3], 131173, TouchOption.Create(2048).Margin(0, 0, 0, 0));
			// Restores the normal render mode so later drawing is not blended.
			g.SetRenderMode(0, 255, 0);
		}
		
		/// <summary>
		/// Plays a frame_-timed delivery report. The owner animates after 20 frames, and a sparkle
		/// runs on frames 4 to 19. The item name slides in during the first 10 frames, the message
		/// unrolls from frame 25, and the continue marker appears from frame 50, or 64 for a pack
		/// with a gift.
		/// </summary>
		private void TYPE_RECEIVED_MARKET_Draw(Graphics g)
		{
			string caption = KairoText.LT("報告");
			int lineHeight = 4;
			int[] rect = DrawWindow(g, 214, TYPE_LVUP_SKILL, caption, 6, 4, 7, lineHeight);
			
			apdat_.resBilling_.DrawSeb(g, rect[9] + 4, rect[6] + 6, 5, 0);
			int wait = 20;
			int offset_x = rect[9] + TYPE_DEVCAR_GROUP;
			int offset_y = rect[6] + TYPE_TUNEUPD_MACHINE;
			int sebOfs = 0;
			// Before the wait ends, sebOfs stays 0, so the animation holds its first frame.
			if(frame_ >= wait)
			{
				sebOfs = frame_;
			}
			
			if(apdat_.owner_ != null)
			{
				apdat_.DrawOwner(g, offset_x, offset_y, 28, apdat_.GetBodyFrame(28, sebOfs), apdat_.owner_);
			}
			else
			{
				int maxFrame = apdat_.resBilling_.seb[6].GetMaxFrame();
				apdat_.resBilling_.seb[6].DrawFrame(g, offset_x, offset_y, apdat_.resBilling_.img, sebOfs % maxFrame, -1);
			}
			
			offset_x = rect[9] + 14 + 10;
			offset_y = rect[6] + 15;
			// Icon source priority is data_, then the applied task's product (a medal for category
			// 3), and otherwise a medal.
			if(data_ != null)
			{
				apdat_.DrawIcon(g, offset_x, offset_y, data_, 0);
			}
			else if(applyTask_ != null && applyTask_.item_ != null)
			{
				ItemData bonusIdat = apdat_.SearchProductItem(applyTask_.item_.productId_);
				if(bonusIdat.category_ == 3)
				{
					apdat_.DrawMedal(g, offset_x, offset_y, 0.5f);
				}
				else
				{
					apdat_.DrawIcon(g, offset_x, offset_y, bonusIdat, false);
				}
			}
			else
			{
				apdat_.DrawMedal(g, offset_x, offset_y, 0.5f);
			}
			
			apdat_.resBilling_.DrawSeb(g, offset_x + 20, offset_y + 3, 8);
			if(frame_ >= 4 && frame_ < 20)
			{
				// Frames 4 to 19 map to sparkle frames 0 to 3 by integer division.
				sebOfs = (frame_ - 4) / 4;
				apdat_.resBilling_.DrawSeb(g, offset_x + 8, offset_y + 8, 9, sebOfs);
				// The sound plays only on the draw where frame_ equals 4.
				if(frame_ == 4)
				{
					apdat_.PlaySe(16);
				}
			}
			
			int ofsTmp = 0;
			offset_y = rect[6] + TYPE_LEVELUP - 25;
			g.SetColor(0, TYPE_MATCHRACE_RESULT, 255);
			if(frame_ < 10)
			{
				// During the first 10 frames ofsTmp eases from -80 toward 0, sliding the name in
				// from the left inside the clip starting at x 117.
				ofsTmp = Graph.Easing(-80, 0, 10, frame_, -80);
			}
			g.SetClip(117, offset_y, 100, 16);
			if(type_ == TYPE_RECEIVED_MARKET)
			{
				if(data_ != null)
				{
					string str = data_.GetName();
					// A quantity suffix is added only for counts above 1, and type 4 items use
					// their own number text.
					if(data_.opt_[0] > 1)
					{
						if(data_.type_ == 4)
						{
							str = str + data_.Get<ItemData>().GetNumText(data_.opt_[0]);
						}
						else
						{
							str = str + LT("<0>個", data_.opt_[0]);
						}
					}
					g.DrawString(str, TYPE_CHINDON + ofsTmp, offset_y, 2);
				}
				else
				{
					// As in the history list, a "|" in the task name marks where the provision
					// value is inserted.
					string[] artySantFeedback = StringUtil.Split(SecureString.ToString(applyTask_.name_), "|");
					if(artySantFeedback.Length == 1)
					{
						g.DrawString(artySantFeedback[0], TYPE_CHINDON + ofsTmp, offset_y, 2);
					}
					else
					{
						g.DrawString(KairoText.LT(artySantFeedback[0])+applyTask_.provisionValueI_.ToString()+KairoText.LT(artySantFeedback[1]), TYPE_CHINDON + ofsTmp, offset_y, 2);
					}
				}
			}
			else
			{
				g.DrawString(apdat_.itemData_[2].name_ + value1_ + KairoText.LT("枚"), TYPE_CHINDON + ofsTmp, offset_y, 2);
			}
			g.ClearClip();
			
			int textHeight = 30;
			int zure = 0;
			if(frame_ >= 25)
			{
				string str = KairoText.LT("アイテムが無事に\n届きました");
				if(applyTask_ != null && applyTask_.item_!=null)
				{					
					string provisionType = SecureString.ToString(applyTask_.provisionType_);
					int coinNum = applyTask_.provisionValueI_.Get();
					// Bonus deliveries report coinNum plus 400. Example: 100 shows 500.
					if(provisionType.Equals("bonus")) {
						str = KairoText.LT("メダル<0>枚が\n無事に届きました", (coinNum + 100 * 4));
					}
					// A pack with a gift lists the medals and the first gift item, with the gift's
					// icon substituted for "@". It also enlarges the text box and delays the
					// continue marker by 14 frames.
					if(provisionType.Equals("pack")) {
						ItemData idat = apdat_.SearchProductItem(applyTask_.item_.productId_);
						DataPack[] gift = idat.GetBillingGift();
						if(gift.Length == 0) {
							str = KairoText.LT("メダル<0>枚が\n無事に届きました", coinNum);
						}
						else {
							DataPack medalGift = gift[0];
							string itemname = medalGift.GetName();
							if(medalGift.num_ > 1) {
								itemname += medalGift.Get<ItemData>().GetNumText(medalGift.num_);
							}
							str = KairoText.LT(LT("<pic=medal>メダル<0>枚\n<pic=icon,@><1>\n無事に届きました").Replace("@", "" + medalGift.Get<ItemData>().GetIcon()), coinNum+"\t"+itemname);
							textHeight = TYPE_TALENT_MENU;
							zure = 14;
						}
					}
				}
				// In mode_ 1, a push-notification message replaces whatever text was chosen above.
				if(type_ == TYPE_RECEIVED_MARKET && mode_ == 1)
				{
					str = KairoText.LT("ﾌﾟｯｼｭ通知により\nﾎﾞｰﾅｽが届きました");
				}
				// The text is centred by the extra height beyond 30, so the default box is not
				// shifted.
				offset_y = rect[6] + TYPE_LEVELUP - (textHeight - 30) / 2;
				// The clip grows one pixel per frame after frame 25, capped at the space left on
				// screen, which unrolls the text downward.
				int hg = frame_ - 25;
				if(hg > view_.GetGameHeight() - offset_y)
				{
					hg = view_.GetGameHeight() - offset_y;
				}
				g.SetClip(0, offset_y, view_.GetGameWidth(), hg);
				TextLayout.Draw(g, str, rect[9] + 102 - 4, offset_y, 100, textHeight, Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR), 4, 1); 
				g.ClearClip();
			}
			
			if(frame_ >= 50 + zure)
			{
				apdat_.resCom_.seb[4].Draw(g, rect[1] - 17, rect[2] - 14, apdat_.resCom_.img, -1);
			}
			GameView.AddTouch(2);
		}
		
		/// <summary>
		/// Shows the purchase confirmation. A top command at select_ 0 uses touch value 131072,
		/// followed by the item panel, and a bottom command at select_ 1 uses 131073.
		/// </summary>
		private void TYPE_BUY_BILLING_ITEM_Draw(Graphics g)
		{
			int[] rect = DrawWindow(g, 222, 191, KairoText.LT("アイテムの購入"), 9, 21, 25, 4);
			g.SetColor(Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR));
			int py = rect[0] + 5;
			int[] cm = DrawCommand(g, KairoText.LT("利用規約を読む(必読)"), TYPE_PARTS_INFO, py, 2, select_ == 0, 10, select_ == 0);
			surface.GameView.AddTouch(g, 3, cm[0], cm[1], cm[2], cm[3], 131072, TouchOption.Create(256).Arg(new int[]{cm[0], cm[1], cm[2], cm[3]}).Margin(20, 20, 20, 20));
			
			py = rect[6] + 4 + 8;
			int px = 23;
			int width = 193;
			int height = TYPE_SCRAP;
			// Non-Japanese layouts widen the box by 4 px and shift it 2 px left.
			if(!MyFormBase.Jp()) {
				px = 21;
				width = 197;
				height = TYPE_SCRAP;
			}
			g.SetColor(Graphics.GetColorOfRGB(19, TYPE_RECONTRACT, TYPE_MATCHRACE_REVANGE));
			g.DrawRect(px, py, width - 1, height - 1);
			AppData.FillGradientRect(g, px + 1, py + 1, width - 2, height - 2, Graphics.GetColorOfRGB(12, TYPE_LT_001, 255), Graphics.GetColorOfRGB(TYPE_EVOLUTION_WINDOW, 228, 255), 0);
			// The clip cuts off the character sprites at the bottom edge of the gradient box.
			g.SetClip(0, 0, view_.GetGameWidth(), py + 1 + height - 2);
			if(apdat_.owner_ != null)
			{
				apdat_.DrawOwner(g, rect[9] + TYPE_DEVELOPED_PARTS, rect[6] + 64 + 10, 27, apdat_.GetBodyFrame(27, 0), apdat_.owner_);
			}
			apdat_.resBilling_.DrawSeb(g, rect[9] + TYPE_BUILD_INFO, rect[6] + 64 + 10, 3);
			apdat_.resBilling_.DrawSeb(g, rect[3] + TYPE_MATCHRACE_RESULT, rect[6] + 64 + 9, 0, 1);
			g.ClearClip();
			
			px = rect[9] + TYPE_TUNE_PARTS;
			FillRect2(g, px, TYPE_GARBAGE, TYPE_RACE_READY_RETRY, 21, Graphics.GetColorOfRGB(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL), Graphics.GetColorOfRGB(236, 241, 249));
			string type = billingItem_.GetProvisionType();
			// For medals, the number image is followed by the third "|" segment of the name, moved
			// right 9 px per digit. Example: value 1200 has four digits and so adds 36 px.
			if(type.Equals("medal"))
			{
				apdat_.DrawMedal(g, px + 4, py + 6 + 9, 0.5f);
				string[] names = StringUtil.Split(billingItem_.GetName(), "|");
				apdat_.DrawNumImage(g, 24, billingItem_.GetProvisionValue(), px + 4 + 18 + 3, py + 3 + 6 + 9 + 1, 0, 1);
				g.SetColor(Graphics.GetColorOfRGB(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL));
				g.DrawString(LF("10,,+2"), names[2], px + 4 + 18 + 9 * StringEx.Length(JString.ValueOf(billingItem_.GetProvisionValue())) + (MyFormBase.Jp() ? 3 : 5), py + 3 + 6 + 9, 1);
			}
			else
			{
				g.SetColor(Graphics.GetColorOfRGB(TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL, TYPE_COMPOSE_MATERIAL));
				g.DrawString(LF("10,+70,+3"), billingItem_.GetName(), px + 4, py + 3 + 6 + 9, 1);
			}
			g.SetColor(Graphics.GetColorOfRGB(248, 248, 251));
			// The price is drawn only when the item has a non-empty price string.
			if(StringEx.Length(billingItem_.GetPrice()) > 0)
			{
				g.DrawStringBold(billingItem_.GetPrice(), rect[9] + TYPE_BUY_BILLING_ITEM, py + 3 + 6 + 9, Graphics.GetColorOfRGB(29, TYPE_RECONTRACT, TYPE_LVUP_RACE), 4);
			}
			
			py = rect[6] + TYPE_OFFERLIST + 8;
			px = 23;
			height = TYPE_DEVCAR_GROUP;
			FillRect3(g, px, py, width, height, Graphics.GetColorOfRGB(7, TYPE_MEMBER, TYPE_COMPENSATION), Graphics.GetColorOfRGB(206, 217, TYPE_FRIENDAUB_GET), Graphics.GetColorOfRGB(TYPE_MEC_TRAINING_RESULT, TYPE_EVOLUTION_WINDOW, TYPE_ASSIGN_CHANGE));
			string s = KairoText.LT("規約に同意してﾏｰｹｯﾄへ移動");
			g.SetColor(Graphics.GetColorOfRGB(255, 251, 240));
			py += 8;
			g.DrawString(LF("10,,+1"), s, 120, py + 14, 2);
			
			g.SetColor(Graphics.GetColorOfRGB(TYPE_SALE_CAR, TYPE_SALE_CAR, TYPE_SALE_CAR));
			py = GetBoxFooterY(rect[8]);
			// When skipUpdateBillingSales_ is set, the bottom label drops the terms-agreement
			// wording.
			cm = DrawCommand(g, skipUpdateBillingSales_ ? KairoText.LT("買いに行く") : KairoText.LT("規約に同意して買いに行く"), TYPE_PARTS_INFO, py + 2, 2, select_ == 1, 10, select_ == 1);
			surface.GameView.AddTouch(g, 3, cm[0], cm[1], cm[2], cm[3], 131073, TouchOption.Create(256).Arg(new int[]{cm[0], cm[1], cm[2], cm[3]}).Margin(20, 20, 20, 20));
		}
	}
}
