/*
 * Draws promotional fliers for limited lotteries and sale items, draws simple grid tables, and
 * holds the per-screen initialisers of SubForm. DrawFlier picks a layout from the pack's type_,
 * draws art and shadowed text, and registers touch regions. When the flier sits in a list of
 * several, it also adds animated paging arrows. DrawTable draws a grid of bordered, optionally
 * filled cells. The TYPE_*_Init methods fill shared SubForm fields such as list1_, list2_, ary1_,
 * value1_, value2_, page_, text_ and the event resources, which the class keeps as screen state;
 * several of them set resEvents_ and eventIds_ before calling SetEvent(0).
 */
using System;
using java.lang;
using java.util;
using kairo.common;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.surface;

namespace form
{	
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws one flier at vertical position y and registers its touch regions. Type 17 packs
		/// draw a lottery banner and type 4 packs draw a sale item; any other type draws only the
		/// paging arrows. dataList is optional and only decides whether those arrows appear.
		/// </summary>
		private void DrawFlier(Graphics g, int y, game.DataPack data, int frame, System.Collections.Generic.List<game.DataPack> dataList = null)
		{
			if (data == null)
			{
				return;
			}
			// An item with no stock left returns before anything is drawn, so it gets no touch
			// area and no arrows either.
			if (data.type_ == 4 && data.Get<data.ItemData>().saleNum_ <= 0)
			{
				return;
			}
			
			// The outline width is set on Graphics, not on g, so it is saved here and restored at
			// the end; no return sits between the two.
			float outlineWidth = Graphics.GetOutlineWidth();
			Graphics.SetOutlineWidth(0.5f);
			
			// The flier is centred on TYPE_PARTS_INFO: with width 224, flierX is TYPE_PARTS_INFO -
			// 112. The art and text anchors are offsets from that corner.
			int width = 224;
			int flierHeight = TYPE_BUILD_INFO;
			int flierX = TYPE_PARTS_INFO - width / 2;
			int flierY = y;
			int artX = flierX + TYPE_RESEARCH_GROUP;
			int artY = flierY + flierHeight - 15;
			int flierLeft = flierX + TYPE_BUILD;
			int flierDescY = flierY + 18;
			int fontSize = 20;

			if (data.type_ == 17)
			{
				data.LimitedLotteryData dat = data.Get<data.LimitedLotteryData>();
				apdat_.resGame_.DrawSeb(g, (float)flierX, (float)flierY, TYPE_SPONSOR_REWARDS, 0);
				string carNames = string.Empty;
				int baseX = artX;
				int baseY = artY - TYPE_MEMBER_MENU;
				// Each banner entry is drawn by kind: type 0 draws a car and adds its name to
				// carNames, type 2 draws a speech balloon with the lottery's text, and any other
				// type is skipped.
				for (int i = 0; i < dat.banner_.Length; i++)
				{
					data.LimitedLotteryData.Banner ban = dat.banner_[i];
					if (ban.type_ == 0)
					{
						data.CarData cd = apdat_.carData_[(int)ban.contents_];
						game.paint.PaintChara chara = new game.paint.PaintChara();
						// A banner chara_ of -1 keeps the default PaintChara, so the car is drawn
						// without a specific character.
						if (ban.chara_ != -1)
						{
							chara = new game.paint.PaintChara(apdat_.characters_[ban.chara_], 5, -1, 0, -1);
						}
						// scale_ is a percentage applied on top of a 1.5 base: scale_ 100 gives
						// 1.5, scale_ 50 gives 0.75.
						float scale = 1.5f * ban.scale_ / 100f;
						int carX = baseX + ban.x_;
						int carY = artY + ban.y_;
						// The scale matrix is pushed before the local coordinate frame and popped
						// after it, so the two nest correctly. BeginLocalCoordination takes carX
						// and carY by ref, and DrawCar and DrawNew use whatever values it leaves
						// there.
						g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
						g.BeginLocalCoordination(ref carX, ref carY);
						apdat_.DrawCar(g, (float)carX, (float)carY, new game.paint.PaintCar(cd, 4, -1, -1, false, 0, 0, 0, 0), chara, 0, -1);
						// Cars not yet acquired get a badge 5 pixels left of the car position.
						if (!cd.acquired_)
						{
							apdat_.DrawNew(g, carX - 5, carY, 2, 0.67f);
						}
						g.EndLocalCoordination();
						g.PopMatrix();
						// Names are joined with tabs, the same separator used below to fill <0>,
						// <1> and <2> in LT templates, so every car name is passed as a separate
						// argument.
						if (carNames.Length > 0)
						{
							carNames += "\t";
						}
						carNames += cd.GetName(0);
					}
					else if (ban.type_ == 2)
					{
                        new Balloon(dat.fukidashi_, -15972869)
						{
							Scale = ban.scale_ / 100f
						}.Draw(g, (float)(baseX + ban.x_), (float)(baseY + ban.y_));
					}
				}
				// The built-in template is used only when the lottery's own text_ is empty.
				string baseText = MyFormBase.LT("あの<0>が<br>期間限定で登場!!");
				if (dat.text_.Length > 0)
				{
					baseText = dat.text_;
				}
				string[] texts = kairo.unity.util.StringUtil.Split(baseText, "<br>");
				// With no <br>, the text goes through TextLayout twice: first black and 1 pixel
				// lower as a shadow, then red on top.
				if (texts.Length == 1)
				{
					string text = MyFormBase.LT(texts[0], carNames);
					g.PushFont(16);
					int fontSize2 = fontSize - 16;
					int width2 = TYPE_LOGIN_BONUS;
					int height = TYPE_TALENT_MENU;
					kairo.unity.ui.TextLayout.Draw(g, text, (float)(flierLeft + 2), (float)(flierDescY - 5 + 1), (float)width2, (float)height, Graphics.GetColorOfRGB(0, 0, 0), fontSize2, 32);
					kairo.unity.ui.TextLayout.Draw(g, text, (float)(flierLeft + 2), (float)(flierDescY - 5), (float)width2, (float)height, Graphics.GetColorOfRGB(230, 0, 18), fontSize2, 32);
					g.PopFont();
				}
				else
				{
					string text2 = MyFormBase.LT(texts[0], carNames);
					// This branch always has at least two parts, so text3 is set; any parts after
					// the second are not drawn.
					string text3 = (1 >= texts.Length) ? null : MyFormBase.LT(texts[1], carNames);
					g.PushFont(16);
					// Each line is drawn first in black, offset 2 pixels, then in bold red at the
					// true position with white as the bold colour. The second line sits fontSize
					// (20) pixels below the first.
					g.SetColor(0, 0, 0);
					if (text2 != null)
					{
						g.DrawString(text2, (float)(flierLeft + 2), (float)(flierDescY + 2));
					}
					if (text3 != null)
					{
						g.DrawString(text3, (float)(flierLeft + 2), (float)(flierDescY + fontSize + 2));
					}
					g.SetColor(230, 0, 18);
					if (text2 != null)
					{
						g.DrawStringBold(text2, (float)flierLeft, (float)flierDescY, Graphics.GetColorOfRGB(255, 255, 255));
					}
					if (text3 != null)
					{
                        g.DrawStringBold(text3, (float)flierLeft, (float)(flierDescY + fontSize), Graphics.GetColorOfRGB(255, 255, 255));
					}
					g.PopFont();
				}
				// The first three entries of the calendar array fill year, month and day of the
				// template, joined with tabs.
				int[] cal = apdat_.GetCalendar(dat.lastDate_, false);
				g.PushFont(9);
				g.SetColor(0, 0, 0);
				g.DrawStringBold(MyFormBase.LT("抽選期間:<0>年<1>月<2>日まで", string.Concat(new object[]
				{
					cal[0],
					"\t",
					cal[1],
					"\t",
					cal[2]
				})), (float)(flierLeft + 5), (float)(flierY + flierHeight - 20), Graphics.GetColorOfRGB(255, 255, 255));
				g.PopFont();
				// The whole flier area becomes a TYPE_SCRAP touch target that carries the lottery
				// id.
				surface.GameView.AddTouch(g, TYPE_SCRAP, flierX, flierY, width, flierHeight, dat.id_, TouchOption.Create(2048));
			}
			else
			{
				if (data.type_ == 4)
				{
					data.ItemData item = data.Get<data.ItemData>();
					apdat_.resGame_.DrawSeb(g, (float)flierX, (float)flierY, TYPE_SPONSOR_REWARDS, 1);
					// Item 103 has its own layout: three chip models as art, and text moved 17
					// right and 4 down with 22-pixel line spacing.
					if (item.id_ == 103)
					{
						int bx = artX + 12;
						int by = artY - 26;
						apdat_.DrawChipModel(g, apdat_.chipModels_[252], bx - 22, by - 8, true, 0, true);
						apdat_.DrawChipModel(g, apdat_.chipModels_[253], bx + 22, by - 8, true, 0, true);
						apdat_.DrawChipModel(g, apdat_.chipModels_[251], bx, by + 6, true, 0, true);
						flierLeft += 17;
						flierDescY += 4;
						fontSize += 2;
						string text4 = MyFormBase.LT("情熱のﾀﾞﾝｽ人形");
						string text5 = "NOW ON SALE!!";
						g.PushFont(16);
						g.SetColor(0, 0, 0);
						g.DrawString(text4, (float)(flierLeft + 2), (float)(flierDescY + 2));
						g.DrawString(text5, (float)(flierLeft + 2), (float)(flierDescY + fontSize + 2));
						g.SetColor(230, 0, 18);
						g.DrawStringBold(text4, (float)flierLeft, (float)flierDescY, Graphics.GetColorOfRGB(250, 245, TYPE_OWNER_INFO));
						g.DrawStringBold(text5, (float)flierLeft, (float)(flierDescY + fontSize), Graphics.GetColorOfRGB(250, 245, TYPE_OWNER_INFO));
						g.PopFont();
						g.PushFont(8);
						g.SetColor(0, 0, 0);
						g.DrawStringBold(MyFormBase.LT("※買うとカイロ社が立派になる"), (float)(flierX + width - 8), (float)(flierY + flierHeight - 5), Graphics.GetColorOfRGB(255, 255, 255), TYPE_DEVELOPED_PARTS);
						g.PopFont();
					}
					else
					{
						apdat_.resGame_.DrawSeb(g, (float)(flierX + 22), (float)(flierY + 17), TYPE_RIVALRACE_ENTRY);
						apdat_.resGame_.DrawSeb(g, (float)(flierX + 102), (float)(flierY + 10), TYPE_RIVALRACE_RESULT);
						// Japanese builds draw a pre-made title image at half scale. Other
						// languages draw the translated title as text centred in a 100-pixel box,
						// with a shadow pass first.
						if (MyFormBase.Jp())
						{
							g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
							apdat_.resGame_.DrawSeb(g, (float)(flierX + TYPE_TRAINING), (float)(flierY + 19), TYPE_LICENSE_ACQUIRE);
							g.PopMatrix();
						}
						else
						{
							g.PushFont(18);
							int titleX = flierX + TYPE_GROUPINFO;
							int titleY = flierY - 2;
							string text6 = MyFormBase.LT("限定１個！");
							g.SetColor(TYPE_MATCH_GIFT, TYPE_MATCH_GIFT, TYPE_MATCH_GIFT);
							g.DrawText(text6, (float)(titleX - 50), (float)(titleY + 2), 100f, 2);
							g.SetColor(255, 255, TYPE_RIVALRACE_RESULT);
							g.DrawTextBold(text6, (float)(titleX - 50), (float)titleY, 100f, Graphics.GetColorOfRGB(TYPE_BUILD_INFO, 8, 8), 2);
							g.PopFont();
						}
						game.DataPack[] gifts = item.GetBillingGift();
						int[] cal2 = apdat_.GetCalendar(item.saleLastDate_, false);
						g.PushFont(9);
						g.SetColor(255, 255, 255);
						g.DrawString(item.name_, (float)(flierX + 110), (float)(flierY + 14));
						g.DrawString(MyFormBase.LT("<0>年<1>月<2>日まで", string.Concat(new object[]
						{
							cal2[0],
							"\t",
							cal2[1],
							"\t",
							cal2[2]
						})), (float)(flierX + 210), (float)(flierY + 24), 4);
						g.PopFont();
						system.billing.ui.BillingItem bitem = system.billing.MyBilling.GetInstance().GetItem(item.productId_);
						// rate is the billing item's provision value, plus 400 when its provision
						// type is "bonus": a value of 1000 with type bonus shows 1400. String ==
						// in C# compares contents.
						int rate = bitem.GetProvisionValue();
						if (bitem.GetProvisionType() == "bonus")
						{
							rate += 400;
						}
						// Without billing gifts, the flier shows the rate, then a medal and a
						// large discount caption lower down.
						if (gifts.Length == 0)
						{
							string text7 = MyFormBase.LT(string.Empty, (long)rate);
							string text8 = MyFormBase.LT("８割引!!");
							flierLeft = flierX + width - TYPE_ENTRY_MENU;
							flierDescY = flierY + TYPE_TRAINING;
							g.PushFont(14);
							g.SetColor(TYPE_LICENSE_ACQUIRE, TYPE_RIVALRACE_ENTRY, TYPE_OWNER_INFO);
							g.DrawString(text7, (float)(flierLeft + 2), (float)(flierDescY + 2), 2);
							g.SetColor(0, 0, 0);
							g.DrawStringBold(text7, (float)flierLeft, (float)flierDescY, Graphics.GetColorOfRGB(245, 245, 245), 2);
							g.PopFont();
							flierDescY = flierY + TYPE_SALE_CAR;
							apdat_.DrawMedal(g, flierLeft - TYPE_DUMMY5, flierDescY - 5, 0.9f);
							g.PushFont(22);
							g.SetColor(0, 0, 0);
							g.DrawString(text8, (float)(flierLeft + 2), (float)(flierDescY + 2), 2);
							g.SetColor(230, 0, 18);
							g.DrawStringBold(text8, (float)flierLeft, (float)flierDescY, Graphics.GetColorOfRGB(250, 245, TYPE_OWNER_INFO), 2);
							g.PopFont();
						}
						else
						{
							string text9 = MyFormBase.LT(string.Empty, (long)rate);
							// With gifts, the rate is followed by one 16-pixel row per item gift,
							// each with its icon at flierLeft and its text starting 20 pixels to
							// the right.
							flierLeft = flierX + width - TYPE_ENTRY_MENU - TYPE_SALE_CAR;
							flierDescY = flierY + TYPE_TRAINING + 2;
							int baseX2 = flierLeft + 20;
							// Text may run until 15 pixels before the game view's right edge.
							int width_ = view_.GetGameWidth() - 15 - baseX2;
							apdat_.DrawMedal(g, flierLeft, flierDescY - 1, 0.5f);
							g.PushFont(14);
							g.SetColor(TYPE_LICENSE_ACQUIRE, TYPE_RIVALRACE_ENTRY, TYPE_OWNER_INFO);
							g.DrawText(text9, (float)(baseX2 + 2), (float)(flierDescY + 2), (float)width_, 0);
							g.SetColor(0, 0, 0);
							g.DrawTextBold(text9, (float)baseX2, (float)flierDescY, (float)width_, Graphics.GetColorOfRGB(245, 245, 245), 0);
							g.PopFont();
							flierDescY = flierY + TYPE_SALE_CAR + 4;
							for (int i2 = 0; i2 < gifts.Length; i2++)
							{
								game.DataPack gift = gifts[i2];
								// Only item gifts (type 4) are listed; other gift types are
								// skipped without taking up a row.
								if (gift.type_ == 4)
								{
									data.ItemData itemD = gift.Get<data.ItemData>();
									apdat_.DrawIcon(g, (float)flierLeft, (float)(flierDescY - 1), itemD, false);
									string text10 = itemD.name_;
									// A count is appended only for quantities above one.
									if (gift.num_ > 1)
									{
										text10 = text10 + string.Empty + itemD.GetNumText(gift.num_);
									}
									g.PushFont(14);
									g.SetColor(TYPE_LICENSE_ACQUIRE, TYPE_RIVALRACE_ENTRY, TYPE_OWNER_INFO);
									g.DrawText(text10, (float)(baseX2 + 2), (float)(flierDescY + 2), (float)width_, 0);
									g.SetColor(0, 0, 0);
									g.DrawTextBold(text10, (float)baseX2, (float)flierDescY, (float)width_, Graphics.GetColorOfRGB(245, 245, 245), 0);
									g.PopFont();
									flierDescY += 16;
								}
							}
						}
					}
					// Both item layouts register the same TYPE_MEMBER touch area, carrying the
					// item id.
					surface.GameView.AddTouch(g, TYPE_MEMBER, flierX, flierY, width, flierHeight, item.id_, TouchOption.Create(2048));
				}
			}
			if (dataList != null)
			{
				int index = dataList.IndexOf(data);
				// Arrows appear only when this pack is in the list and the list has more than one
				// entry, so a single flier has no paging.
				if (index != -1 && dataList.Count > 1)
				{
					// loopCounter_ % 20 / 5 steps through 0 to 3, moving both arrows outward by up
					// to 3 pixels. For example, a counter of 37 gives 17 / 5 = 3. Touch ids 0x18
					// and 0x19 mark the arrows at the left and right edges.
					surface.GameView.AddTouch(g, 0x18, flierX - 10 + 10 - loopCounter_ % 20 / 5, flierY + TYPE_TRAINING, apdat_.resCom_.seb[5], 3, 26);
					surface.GameView.AddTouch(g, 0x19, flierX + 10 + width - 14 + loopCounter_ % 20 / 5, flierY + TYPE_TRAINING, apdat_.resCom_.seb[5], 1, 27);
				}
			}
			Graphics.SetOutlineWidth(outlineWidth);
		}
		
		/// <summary>
		/// Cells are 18 pixels high. Each later row is drawn 1 pixel higher and each later column 1
		/// pixel further left, so neighbouring borders overlap into single lines: row 2 starts at y
		/// + 34, not y + 36. widths and columnColors need at least column entries.
		/// </summary>
		private void DrawTable(Graphics g, int x, int y, int row, int column, int[] widths, int[] columnColors, int lineColor)
		{
			int height = 18;
			int baseX = 0;
			for (int i = 0; i < column; i++)
			{
				for (int j = 0; j < row; j++)
				{
					g.SetColor(lineColor);
					g.DrawRect2((float)(x + baseX - i), (float)(y + j * height - j), (float)widths[i], (float)height);
					// A column colour of -1 leaves its cells unfilled. Otherwise the fill is inset
					// 1 pixel inside the border.
					if (columnColors[i] != -1)
					{
						g.SetColor(columnColors[i]);
						g.FillRect((float)(x + baseX + 1 - i), (float)(y + j * height + 1 - j), (float)(widths[i] - 2), (float)(height - 2));
					}
				}
				baseX += widths[i];
			}
		}
		
		/// <summary>
		/// Same grid, drawn with the default border colour.
		/// </summary>
		private void DrawTable(Graphics g, int x, int y, int row, int column, int[] widths, int[] columnColors)
		{
			this.DrawTable(g, x, y, row, column, widths, columnColors, Graphics.GetColorOfRGB(250, 220, TYPE_EVOLUTION_WINDOW));
		}
		
		/// <summary>
		/// Counts characters per group from the parallel arrays list1_ (character index) and list2_
		/// (group index, -1 meaning none). Slot 0 counts characters passing Check(4L) and slot 1
		/// counts the rest. The buffer is allocated once, with one row per group, and returned on
		/// every call, so a later call overwrites results a caller still holds.
		/// </summary>
		private int[][] GetGroupAssignInfo()
		{
			if (this.GetGroupAssignInfo_tmp == null)
			{
				this.GetGroupAssignInfo_tmp = new int[apdat_.groups_.Length][];
				for (int j = 0; j < this.GetGroupAssignInfo_tmp.Length; j++)
				{
					this.GetGroupAssignInfo_tmp[j] = new int[2];
				}
			}
			// The buffer goes through ArrayInit with 0 before each count; the increments below add
			// to what it leaves.
			main.Util.ArrayInit(this.GetGroupAssignInfo_tmp, 0);
			int[][] result = this.GetGroupAssignInfo_tmp;
			for (int i = 0; i < this.list2_.Length; i++)
			{
				if (this.list2_[i] != -1)
				{
					int group = this.list2_[i];
					data.Character character = apdat_.characters_[this.list1_[i]];
					if (character.Check(4L))
					{
						result[group][0]++;
					}
					else
					{
						result[group][1]++;
					}
				}
			}
			return result;
		}
		
		private void TYPE_CHINDON_Init()
		{
			// The screen runs through the three delegates: InitChindon, ProChindon and
			// DrawChindon.
			this.process_ = new SubForm.Process(new SubForm.Process.Init(this.InitChindon), new SubForm.Process.Update(this.ProChindon), new SubForm.Process.Draw(this.DrawChindon));
		}
		
		private void TYPE_MARKET_RIREKI_Init()
		{
			system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
			system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
			System.Collections.Generic.List<system.coin.ui.CoinSet> coinList = coin.GetCoinList();
			this.ary1_ = new java.util.Vector();
			// Only coin sets tied to a billing item (ItemId other than -1) are kept. value1_ adds
			// their coin counts and value2_ adds their items' provision values. Neither field is
			// reset here, so both add to whatever they held before.
			for (int i = 0; i < coinList.Count; i++)
			{
				system.coin.ui.CoinSet coinSet = coinList[i];
				if ((int)coinSet.ItemId != -1)
				{
					system.billing.ui.BillingItem item = billing.GetItem((int)coinSet.ItemId);
					this.value1_ += (int)coinSet.Num;
					this.value2_ += item.GetProvisionValue();
					this.ary1_.Add(coinList[i]);
				}
			}
		}
		
		private static void TYPE_BUY_BILLING_ITEM_Init()
		{
			system.KairoService service = system.KairoService.GetInstance();
			system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
		}
		
		private void TYPE_BILLING_ERR_Init()
		{
			string text;
			// APPLI_TYPE 0 shows three separate notices joined by newlines; other app types show a
			// single message.
			if (kairo.common.cfg.Config.APPLI_TYPE == 0)
			{
				text = MyFormBase.LT("通信を許可し電波を確認して再起動してください。") + "\n" + MyFormBase.LT("おまかせロック等をご利用の方は解除をご確認ください。") + "\n" + MyFormBase.LT("ｷｯｽﾞiﾓｰﾄﾞﾌｨﾙﾀ設定中は一部機能がご利用頂けません。");
			}
			else
			{
				text = system.KairoText.LT("通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。");
			}
			// The layout is 166 by 124, and Flush is called after the text and style are set.
			this.textLay_ = new kairo.unity.ui.TextLayout();
			this.textLay_.SetSize(166f, 124f);
			this.textLay_.SetLineSpace(6);
			this.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			this.textLay_.SetText(text);
			this.textLay_.Flush();
		}
		
		private bool TYPE_MARKET_NOTES_Init()
		{
			// Builds the terms page address from a test or live base chosen by DEBUG. Platform 3
			// and all other platforms use different folders, non-Japanese languages add an English
			// subfolder, and the app's PID goes into the file name.
			string text = kairo.common.cfg.Config.DEBUG ? "http://test.gamesite.example/" : "http://gamesite.example/";
			if (main.AppData.GetPlatform() == 3)
			{
				if (kairo.unity.util.Language.Japanese())
				{
					text = text + "iphone/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
				}
				else
				{
					text = text + "iphone/en/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
				}
			}
			else
			{
				if (kairo.unity.util.Language.Japanese())
				{
					text = text + "android/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
				}
				else
				{
					text = text + "android/en/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
				}
			}
			
			// If the browser cannot open, an error dialog is pushed; the method returns base.Pop()
			// either way.
			if (!kairo.unity.ui.Canvas.OpenBrowser(text))
			{
				base.Push(MakeDialog(system.KairoText.LT("通信に失敗しました")));
			}
			return base.Pop();
		}
		
		private void TYPE_BOX_OPEN_Init()
		{
			apdat_.PlayJingle(5, 20);
		}
		
		private void TYPE_NEW_ENTRY_Init()
		{
			// GetCircuit(-1) supplies the circuit, and its chart becomes the only image.
			this.circuit_ = this.entry_.GetCircuit(-1);
			this.imgCircuits_ = new kairo.unity.ui.Image[1][];
			this.imgCircuits_[0] = new kairo.unity.ui.Image[]
			{
				this.circuit_.GetChart(false)
			};
			// Six resource slots are made, but only one event id (2) is listed, and SetEvent(0) is
			// called only once both are set.
			this.resEvents_ = new kairo.unity.ui.ResourceManager[6];
			this.eventIds_ = new int[]
			{
				2
			};
			this.SetEvent(0);
			this.jingle_ = 5;
			// The default car and driver are written straight into car_ and chara_ through out
			// parameters.
			this.GetDefaultCarDriver(out this.car_, out this.chara_);
		}
		
		private void TYPE_FRIENDAUB_EDIT_Init()
		{
			apdat_.ClearTouchGuide(0x17);
			java.util.Vector vector = new java.util.Vector();
			// list1_ holds the indexes of the non-null bonus entries, in ascending order.
			for (int i = 0; i < apdat_.aubBonusData_.Length; i++)
			{
				if (apdat_.aubBonusData_[i] != null)
				{
					vector.Add(new java.lang.JInteger(i));
				}
			}
			this.list1_ = main.Util.IntegerVectorToIntAry(vector);
			this.list2_ = new int[apdat_.aubItemData_.Length];
			// list2_ copies one saved value per aub item, read from save_.ints starting at index
			// 101.
			for (int j = 0; j < this.list2_.Length; j++)
			{
				this.list2_[j] = apdat_.save_.ints[101 + j];
			}
			// flist1_ is indexed by bonus index rather than list position, so null bonus entries
			// leave a 0 in their slot.
			this.flist1_ = new float[apdat_.aubBonusData_.Length];
			for (int k = 0; k < apdat_.aubBonusData_.Length; k++)
			{
				if (apdat_.aubBonusData_[k] != null)
				{
					this.flist1_[k] = apdat_.aubBonusData_[k].GetValue();
				}
			}
			this.selects_ = new int[]
			{
				0,
				0
			};
			this.ary1_ = new java.util.Vector();
			// Event 418 runs only the first time this screen opens.
			if (!apdat_.CheckAlreadyEvent(418))
			{
				apdat_.ExecEvent(418, null, null);
			}
		}
		
		private void TYPE_FRIENDAUB_GET_Init()
		{
			this.resEvents_ = new kairo.unity.ui.ResourceManager[6];
			this.eventIds_ = new int[]
			{
				2
			};
			this.SetEvent(0);
			this.jingle_ = 5;
		}
		
		private void TYPE_LICENSE_ACQUIRE_Init()
		{
			// License flag 2 selects img0.inf and otherwise img1.inf is used. Both read record 1,
			// 28, and either one replaces apdat_.resSociety_.
			if (this.license_.Check(2L))
			{
				apdat_.resSociety_ = new kairo.unity.ui.ResourceManager("img0.inf", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null);
				apdat_.resSociety_.SetRecordNameBits(0);
				apdat_.resSociety_.Load(kairo.unity.io.RecordStore.ReadRecord(1, 28), 3);
			}
			else
			{
				apdat_.resSociety_ = new kairo.unity.ui.ResourceManager("img1.inf", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null);
				apdat_.resSociety_.SetRecordNameBits(0);
				apdat_.resSociety_.Load(kairo.unity.io.RecordStore.ReadRecord(1, 28), 3);
			}
			apdat_.PlayJingle(5, 20);
		}
		
		private void TYPE_USE_CHARA_TOOL_Init()
		{
			java.util.Vector vector = new java.util.Vector();
			foreach (data.ItemData itemData in apdat_.useItemData_)
			{
				// An item qualifies if it is in stock and its useType_ is 0, or its useType_ is 2
				// and the character passes Check(4L).
				if (itemData != null && (itemData.useType_ == 0 || (itemData.useType_ == 2 && this.chara_.Check(4L))) && itemData.GetStock() > 0)
				{
					vector.Add(new java.lang.JInteger(itemData.id_));
				}
			}
			this.list1_ = main.Util.IntegerVectorToIntAry(vector);
			// page_ must index an entry of list1_, so at least page_ + 1 items must qualify.
			this.itemData_ = apdat_.itemData_[this.list1_[this.page_]];
		}
		
		private void TYPE_TECH_UPGRADE_Init()
		{
			java.util.Vector vector = new java.util.Vector();
			foreach (data.TechnologyData technologyData in apdat_.technologyData_)
			{
				// Only technologies below their level limit are listed. page_ is set to the
				// position of technology_, matched by reference. If technology_ is not in the
				// list, page_ keeps its earlier value.
				if (technologyData != null && technologyData.level_ < technologyData.GetLevelLimit(null))
				{
					vector.Add(new java.lang.JInteger(technologyData.id_));
					if ((object)this.technology_ == (object)technologyData)
					{
						this.page_ = vector.Size() - 1;
					}
				}
			}
			this.list1_ = main.Util.IntegerVectorToIntAry(vector);
		}
		
		private void TYPE_BUILD_UPGRADE_Init()
		{
			// Lists what the building's next level unlocks, with each entry holding {0, DataPack,
			// message}. Model 204 lists technologies, 208 items researchable at that gym level,
			// and 221 sponsors at that office level.
			int nextLevel = this.building_.level_ + 1;
			this.ary1_ = new java.util.Vector();
			if (this.building_.model_.id_ == 204)
			{
				foreach (data.TechnologyData technologyData in apdat_.technologyData_)
				{
					// laboLevels_ is indexed by building level; -1 or an index beyond the array
					// means nothing unlocks at that level.
					if (technologyData != null && nextLevel < technologyData.laboLevels_.Length && technologyData.laboLevels_[nextLevel] != -1)
					{
						// Both messages receive the name and level joined by a tab; the state_ 0
						// template shows only the name.
						if (technologyData.state_ == 0)
						{
							this.ary1_.Add(new object[]
							{
								0,
								new game.DataPack(technologyData),
								MyFormBase.LT("<co=60,100,200><0></co>のﾃｸﾉﾛｼﾞｰが進化可能", technologyData.name_ + "\t" + technologyData.laboLevels_[nextLevel])
							});
						}
						else
						{
							this.ary1_.Add(new object[]
							{
								0,
								new game.DataPack(technologyData),
								MyFormBase.LT("<co=60,100,200><0></co>を<co=60,100,200>Lv.<1></co>へ進化可能", technologyData.name_ + "\t" + technologyData.laboLevels_[nextLevel])
							});
						}
					}
				}
			}
			if (this.building_.model_.id_ == 208)
			{
				foreach (data.ItemData itemData in apdat_.itemData_)
				{
					if (itemData != null && itemData.state_ == 0 && itemData.gymLevel_ == nextLevel)
					{
						this.ary1_.Add(new object[]
						{
							0,
							new game.DataPack(itemData),
							MyFormBase.LT("<co=60,100,200><0></co>が研究可能", itemData.name_)
						});
					}
				}
			}
			if (this.building_.model_.id_ == 221)
			{
				foreach (data.SponsorData sponsorData in apdat_.sponsorData_)
				{
					if (sponsorData != null && sponsorData.officeLevel_ == nextLevel)
					{
						this.ary1_.Add(new object[]
						{
							0,
							new game.DataPack(sponsorData),
							MyFormBase.LT("<co=60,100,200><0></co>と契約可能", sponsorData.name_)
						});
					}
				}
			}
		}
		
		private void TYPE_OWNER_SKILL_Init()
		{
			this.resEvents_ = new kairo.unity.ui.ResourceManager[6];
			this.eventIds_ = new int[]
			{
				2
			};
			this.SetEvent(0);
			System.Collections.Generic.List<int> flagged = new System.Collections.Generic.List<int>();
			for (int i = 0; i < apdat_.characters_.Length; i++)
			{
				if (apdat_.characters_[i] != null && apdat_.characters_[i].Check(8L))
				{
					flagged.Add(i);
				}
			}
			// Drivers are added first, then mechanics in group order, so this order decides which
			// slot each character gets.
			System.Collections.Generic.List<int> members = new System.Collections.Generic.List<int>();
			foreach (game.Group group in apdat_.groups_)
			{
				if (group.driver_ != -1)
				{
					members.Add(group.driver_);
				}
			}
			foreach (game.Group group2 in apdat_.groups_)
			{
				for (int j = 0; j < group2.mechanic_.Size(); j++)
				{
					members.Add(((java.lang.JInteger)group2.mechanic_.ElementAt(j)).IntValue());
				}
			}
			// Twenty-eight slots, each a horizontal offset and a row. Offsets alternate left and
			// right of centre and spread outward within rows 0 to 3.
			int[][] offsets = new int[][]
			{
				new int[]
				{
					-1,
					0
				},
				new int[]
				{
					1,
					0
				},
				new int[]
				{
					-2,
					0
				},
				new int[]
				{
					2,
					0
				},
				new int[]
				{
					-3,
					0
				},
				new int[]
				{
					3,
					0
				},
				new int[]
				{
					-1,
					1
				},
				new int[]
				{
					1,
					1
				},
				new int[]
				{
					-2,
					1
				},
				new int[]
				{
					2,
					1
				},
				new int[]
				{
					-3,
					1
				},
				new int[]
				{
					3,
					1
				},
				new int[]
				{
					-4,
					1
				},
				new int[]
				{
					4,
					1
				},
				new int[]
				{
					-1,
					2
				},
				new int[]
				{
					1,
					2
				},
				new int[]
				{
					-2,
					2
				},
				new int[]
				{
					2,
					2
				},
				new int[]
				{
					-3,
					2
				},
				new int[]
				{
					3,
					2
				},
				new int[]
				{
					-1,
					3
				},
				new int[]
				{
					1,
					3
				},
				new int[]
				{
					-2,
					3
				},
				new int[]
				{
					2,
					3
				},
				new int[]
				{
					-3,
					3
				},
				new int[]
				{
					3,
					3
				},
				new int[]
				{
					-4,
					3
				},
				new int[]
				{
					4,
					3
				}
			};
			// Each row holds the character index, the slot offset and row, and Random(100) in
			// entry 3. One slot is used per member, so at most 28 members can be placed.
			this.qlist1_ = new int[members.Count][];
			for (int k = 0; k < members.Count; k++)
			{
				this.qlist1_[k] = new int[10];
				this.qlist1_[k][0] = members[k];
				this.qlist1_[k][1] = offsets[k][0];
				this.qlist1_[k][2] = offsets[k][1];
				this.qlist1_[k][3] = main.Util.Random(100);
			}
			this.value1_ = apdat_.owner_.GetSkillLevel();
		}
		
		private void TYPE_OWNER_INFO_Init()
		{
			this.owner_ = apdat_.owner_;
			apdat_.owner_.UpdateSkillGague();
			System.Collections.Generic.List<game.Owner> owners = new System.Collections.Generic.List<game.Owner>();
			system.friend.MyFriend myFriend = system.friend.MyFriend.GetInstance();
			game.friend.GameFriendManager friendManager = game.friend.GameFriendManager.GetInstance();
			for (int i = 0; i < myFriend.friendList_.Size(); i++)
			{
				system.friend.ui.Friend friend = (system.friend.ui.Friend)myFriend.friendList_.ElementAt(i);
				// The friend id string is parsed as an int to look up the game friend. Friends
				// with no game record are left out.
				game.friend.GameFriend gameFriend = friendManager.Get(int.Parse(friend.friendId_.Get()));
				if (gameFriend != null)
				{
					owners.Add(gameFriend.owner_);
				}
			}
			int row = 0;
			int spacingX = 18;
			int spacingY = 10;
			int columns = 10;
			System.Collections.Generic.List<int[]> positions = new System.Collections.Generic.List<int[]>();
			// 48 positions are laid out in rows alternating 10 and 9 columns (10+9+10+9+10), so
			// the loop ends after exactly five rows.
			int remaining = columns * 3 + (columns - 1) * 2;
			while (remaining > 0)
			{
				int count = columns - row % 2;
				for (int j = 0; j < count; j++)
				{
					// Rows are centred on x = 0: a 10-wide row starts at -18*9/2 = -81 and a
					// 9-wide row at -72, stepping 18 pixels. Each row is 10 pixels higher than the
					// last.
					int px = -spacingX * (count - 1) / 2 + j * spacingX;
					int py = -row * spacingY;
					// The sort key is squared distance from the point (0, -10), with vertical
					// distance weighted by TYPE_TRAINING.
					int distY = py + spacingY;
					positions.Add(new int[]
					{
						px,
						py,
						px * px + distY * distY * TYPE_TRAINING
					});
					remaining--;
				}
				row++;
			}
			if (this.qc == null)
			{
				this.qc = new kairo.unity.util.ArrayUtil.CompareMethod<int[]>(qp);
			}
			kairo.unity.util.ArrayUtil.Sort<int[]>(positions, this.qc, null);
			System.Collections.Generic.List<object[]> entries = new System.Collections.Generic.List<object[]>();
			// Friend owners take sorted positions in list order. Owners beyond 48 are dropped, and
			// each entry gets Random(100).
			for (int k = 0; k < owners.Count && k < positions.Count; k++)
			{
				entries.Add(new object[]
				{
					owners[k],
					positions[k][0],
					positions[k][1],
					main.Util.Random(100)
				});
			}
			if (this.qd == null)
			{
				this.qd = new kairo.unity.util.ArrayUtil.CompareMethod<object[]>(qq);
			}
			kairo.unity.util.ArrayUtil.Sort<object[]>(entries, this.qd, null);
			this.ary1_ = new java.util.Vector();
			for (int l = 0; l < entries.Count; l++)
			{
				this.ary1_.Add(entries[l]);
			}
		}
		
		private void TYPE_DIALOG_Init()
		{
			if (this.dialogExtension_ != null)
			{
				// dialogExtension_ holds {kind, amount}, and kind 2 computes nothing. Kinds 0, 1,
				// 3, 4 and 5 first subtract what is already held (save_.lngs[0], points, fuel,
				// nitro or grain), leaving the shortfall.
				int kind = this.dialogExtension_[0];
				int amount = this.dialogExtension_[1];
				if (kind != 2)
				{
					int medals = 0;
					if (kind == 0)
					{
						amount -= (int)apdat_.save_.lngs[0];
					}
					if (kind == 1)
					{
						amount -= apdat_.GetPoint();
					}
					if (kind == 3)
					{
						amount -= apdat_.GetFuel();
					}
					if (kind == 4)
					{
						amount -= apdat_.GetNitro();
					}
					if (kind == 5)
					{
						amount -= apdat_.GetGrain();
					}
					medals = apdat_.GetMedalOfItem(kind, amount);
					// Raises amount as far as it can go while the medal cost stays the same. Kind
					// 0 probes in steps of 100 then 50; other kinds use steps of 100, 10 and 1.
					// For example, with kind 1, a shortfall of 230 and a cost that changes at 400,
					// the value reaches 330, then 390, then 399.
					int step = 100;
					while (true)
					{
						int next = amount + step;
						int item = apdat_.GetMedalOfItem(kind, next);
						if (item == medals)
						{
							amount = next;
						}
						else if (kind == 0)
						{
							if (step == 100)
							{
								step = 50;
							}
							else
							{
								step /= 10;
								if (step <= 10)
								{
									break;
								}
							}
						}
						else
						{
							step /= 10;
							if (step <= 0)
							{
								break;
							}
						}
					}
					// value1_ receives the raised amount and value2_ the medal cost of the
					// original shortfall.
					this.value1_ = amount;
					this.value2_ = medals;
				}
			}
		}
		
		private void TYPE_EVOLUTION_Init()
		{
			this.resEvents_ = new kairo.unity.ui.ResourceManager[6];
			this.eventIds_ = new int[]
			{
				2
			};
			this.SetEvent(0);
			// groupId stays -1 when no group_ is set.
			int groupId = -1;
			if (this.group_ != null)
			{
				groupId = this.group_.id_;
			}
			java.util.Vector vector = new java.util.Vector();
			for (int i = 0; i < apdat_.groups_.Length; i++)
			{
				game.Group group = apdat_.groups_[i];
				if (group.driver_ != -1)
				{
					vector.AddElement(new java.lang.JInteger(group.driver_));
				}
				for (int j = 0; j < group.mechanic_.Size(); j++)
				{
					vector.AddElement(group.mechanic_.ElementAt(j));
				}
			}
			this.list1_ = apdat_.IntegerVectorToIntAry(vector);
			// A bubble sort orders drivers and mechanics by GetStatus(3), highest first. Members
			// of group_ get 100000 added, so they come before everyone else.
			for (int k = 0; k < this.list1_.Length - 1; k++)
			{
				for (int l = this.list1_.Length - 1; l > k; l--)
				{
					data.Character character = apdat_.characters_[this.list1_[l - 1]];
					data.Character character2 = apdat_.characters_[this.list1_[l]];
					int score = character.GetStatus(3);
					if (groupId == character.GetGroup())
					{
						score += 100000;
					}
					int score2 = character2.GetStatus(3);
					if (groupId == character2.GetGroup())
					{
						score2 += 100000;
					}
					if (score < score2)
					{
						int swap = this.list1_[l];
						this.list1_[l] = this.list1_[l - 1];
						this.list1_[l - 1] = swap;
					}
				}
			}
			// The name and grade come from the pack's car (type 3), kit (type 9) or part (type 1);
			// only a car also gets ChangeState(0).
			if (this.data_.type_ == 3)
			{
				this.text_ = this.data_.Get<game.Car>().name_;
				this.value1_ = this.data_.Get<game.Car>().grade_;
				this.data_.Get<game.Car>().ChangeState(0);
			}
			if (this.data_.type_ == 9)
			{
				this.text_ = this.data_.Get<game.CarKit>().GetName(true);
				this.value1_ = this.data_.Get<game.CarKit>().grade_;
			}
			if (this.data_.type_ == 1)
			{
				this.text_ = this.data_.Get<game.Parts>().GetName();
				this.value1_ = this.data_.Get<game.Parts>().grade_;
			}
		}
	}
}
