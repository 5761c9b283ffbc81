/*
 * Draws one frame of the list window shared by the car, item, treasure and pawn shops. It picks a
 * title from type_ and places the window, with its top moved when arg1_ is set. It measures the
 * widest price across the whole page, then draws only the rows from scrollValue_ to scrollValue_ +
 * scrollMax_. Each row registers a touch area, draws an icon and name, and shows one price or
 * status at the right edge. After the rows it draws details for select_, and in the treasure shop
 * two header buttons. Outside the pawn shop, drawing also sets read_ on each visible entry.
 */
using System;
using System.Collections.Generic;
using game.map;
using game.ui;
using game;
using data;
using main;
using java.lang;
using java.util;
using kairo.common;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using system.billing;
using system.billing.ui;
using system.form;
using Object = java.lang.Object;
using StringBuilder = java.lang.StringBuilder;
using kairo.unity;
using kairo.common.cfg;
using kairo.unity.io;
using system;
namespace form {
	public partial class SubForm : MyFormBase, JRunnable {

		private void TYPE_CAR_SHOP_Draw (Graphics g) {
			String title = "";
			if (type_ == TYPE_CAR_SHOP) {
				title = LT ("カーショップ");
			}
			if (type_ == TYPE_ITEM_SHOP) {
				title = LT ("アイテムショップ");
			}
			if (type_ == TYPE_TREASURE_SHOP) {
				title = LT ("お宝ショップ");
			}
			if (type_ == TYPE_PAWN_SHOP) {
				title = LT ("買取");
			}
			int topRow = 217;
			// Moves topRow by 20 per row of difference between scrollMax_ and page 0's entry
			// count, so the window fits the list. For example, scrollMax_ 8 and 5 entries give 217
			// - 60 = 157; a longer page 0 makes the term negative and increases topRow.
			if (arg1_ != 0) {
				topRow -= (scrollMax_ - dataTable_ [0].List.Count) * 20;
			}
			// The title style is set to 1 only for the DrawWindow call and reset to 0 right after,
			// so later windows keep the default style.
			if (type_ == TYPE_TREASURE_SHOP) {
				apdat_.SetWindowTitle (1);
			}
			int[] winRect = DrawWindow (g, 218, topRow, title, 8, 32, 21, 4);
			if (type_ == TYPE_TREASURE_SHOP) {
				apdat_.SetWindowTitle (0);
			}
			List<DataPack> list = dataTable_ [page_].List;
			// In the pawn shop entries are never marked read, so drawing the sell list leaves
			// their NEW state untouched.
			bool readFlag = type_ != TYPE_PAWN_SHOP;
			int x = winRect [9] + 10;
			int y = GetBoxHeaderY (winRect [6]);

			// The background is clipped one pixel wider than the box on each side and one pixel
			// below its top edge; the treasure shop uses variant 1 of the same image.
			g.PushImageClip (winRect [3] - 1, winRect [0] + 1, winRect [4] + 2, winRect [6] - winRect [0] - 1);
			apdat_.resCom_.DrawSeb (g, winRect [3] - 1, winRect [0] + 1, 111, type_ == TYPE_TREASURE_SHOP ? 1 : 0);
			g.PopImageClip ();

			g.PushClip (winRect [3] - 1, winRect [0] + 1, winRect [4] + 2, winRect [6] - winRect [0] - 1);
			this.swipeBox_.Draw (g, winRect [3], winRect [0], winRect [4], winRect [6] - winRect [0], null);
			g.PopClip ();

			DrawSwipeScroll (g, winRect, this.swipeBox_);

			DrawScroll (g, winRect, list.Count, scrollMax_, 0, 131072);

			// Digits are counted over the whole list, not just the visible rows, so the currency
			// icon stays in the same column while scrolling. Prices 900 and 12000 give digit 5,
			// which places the money icon at winRect[7] - 10 - 40 - 14.
			int digit = 1;
			for (int i = 0; i < list.Count; i++) {
				DataPack d = list [i];
				int m, f;
				GetPrice (d, out m, out f);
				if (f > 0 && digit < Util.GetNumFigures (f)) {
					digit = Util.GetNumFigures (f);
				}
				if (m > 0 && digit < Util.GetNumFigures (m)) {
					digit = Util.GetNumFigures (m);
				}
			}

			y = winRect [6] + 8;
			// At most scrollMax_ rows are drawn, stopping early at the end of the list; each row
			// is 20 pixels tall.
			for (int i = this.scrollValue_; i < this.scrollValue_ + scrollMax_; i++) {
				if (i >= list.Count) {
					break;
				}
				DataPack data = list [i];
				bool bSelect = this.select_ == i;
				// The highlight runs from x + 20 to winRect[7] - 10, leaving the icon column
				// unhighlighted.
				int rx = winRect [7] - 10;
				int rx2 = winRect [7] - 10;
				int textColor = bSelect ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB (30, 30, 30);
				if (bSelect) {
					rx = x + 20;
					g.SetColor (AppData.COLOR_SELECT_BG);
					g.FillRect (rx - 1, y - 1, rx2 - rx + 2, 14);
				}

				// チケットのアイテムがなかったら、選べないようにする
				bool bItem = true;
				// Besides ticket items with a productId_ when Config.PTW is off, a type 6 entry
				// holding 0 (the sell-belongings row) also gets a null touch option.
				if (data.type_ == 4) {
					ItemData item = data.Get<ItemData> ();
					if (item.productId_ != -1 && !Config.PTW) {
						bItem = false;
					}
				}
				if (data.type_ == 6) {
					if (data.Get<int> () == 0) {
						bItem = false;
					}
				}

				// The row index is ORed into the touch id so the handler can tell which row was
				// hit.
				surface.GameView.AddTouch (g, 11, x + 20 - 1, y - 1, rx2 - (x + 20) + 2, 14, 131072 | i, bItem ? TouchOption.Create (16) : null);
				long p = 0;
				int m = 0;
				int f = 0;
				bool bNew = false;
				p = GetPrice (data, out f, out m);
			
				BillingItem itemData = null;
			
				g.PushFont (10);
				p = GetPrice (data, out f, out m);
			
				bool bLock = false;
				// 売却ボタンの処理
				if (data.type_ == 6 && data.Get<int> () == 0) {
					apdat_.resGame_.DrawSeb (g, x - 4, y - 1, 80);
					g.SetColor (textColor);
					g.DrawString (LT ("持ち物の売却"), x + 20, y);
					// LT fills <0> and <1> from the tab-separated argument, giving the current and
					// maximum store counts.
					g.DrawString (LT ("<0>/<1>個", apdat_.store_.GetTotal () + "\t" + apdat_.store_.GetMax ()), winRect [7] - 10, y, 4);
				// 利用規約のボタン処理
				} else if (data.type_ == 6 && data.Get<int> () == 1) {
					apdat_.resCom_.DrawSeb (g, x, y - 1, 8, TYPE_SPONSOR_PAY);
					g.SetColor (textColor);
					g.DrawString (LT ("利用規約を読む"), x + 20, y);

					// アイテムのボタン処理
				} else if (data.type_ == 4) {
					ItemData item = data.Get<ItemData> ();
					if (item.productId_ != -1) {
						itemData = MyBilling.GetInstance ().GetItem (item.productId_);
					}
					// Clips to a 20-pixel band around the row so the scaled and offset icons below
					// cannot draw into neighbouring rows.
					g.PushClip (0, y - 6, this.view_.GetGameWidth (), 20);
					// Fuel, nitro and grain items draw their icon at 0.75 scale and repeat it by
					// data_[0][0]: below 50 once, below 100 twice side by side, otherwise three
					// times in a triangle; nitro uses tighter spacing.
					if (item.category_ == 6 || item.category_ == 7 || item.category_ == 15) {
						float ax = 3.5f;
						float deltaY = 1.5f;
						if (item.category_ == 7) {
							ax = 2.5f;
							deltaY = 1.0f;
						}
						g.PushMatrix (Matrix.ScaleTemporary (0.75f, 0.75f, 0, 0));
						if (item.data_ [0] [0] < 50) {
							apdat_.DrawIcon (g, x + 2, y, item, false);
						} else if (item.data_ [0] [0] < 100) {
							apdat_.DrawIcon (g, x + 2 - ax, y, item, false);
							apdat_.DrawIcon (g, x + 2 + ax, y, item, false);
						} else {
							apdat_.DrawIcon (g, x + 2 - ax, y - deltaY, item, false);
							apdat_.DrawIcon (g, x + 2 + ax, y - deltaY, item, false);
							apdat_.DrawIcon (g, x + 2, y + deltaY, item, false);
						}
						g.PopMatrix ();
					} else {
						apdat_.DrawIcon (g, x, y - 2, item, false);
					}
					g.SetColor (textColor);

					if (item.category_ == 3) {
						String text = LT ("メダル");
						g.DrawString (text, x + 20, y + 1);
						// The medal count starts after the label plus five widths of image 92; in
						// Japanese that image is also drawn just after the number.
						int cx = x + 20 + g.StringWidth (text) + apdat_.resCom_.seb [92].GetBoundingRect () [2] * 5;
						FormUtil.DrawNumMedal (g, cx, y, itemData.GetProvisionValue (), 4);

						if (Language.Japanese ()) {
							apdat_.resCom_.DrawSeb (g, cx + 1, y, 92, 10);
						}
					} else if (item.category_ == 5) {
						// For point and money items, m becomes the medal cost of the amount stored
						// in execsScript_[0][2], which later selects the medal price display.
						m = apdat_.GetMedalOfPoint (item.execsScript_ [0] [2]);
						g.DrawString (item.name_, x + 20, y + 1);
						apdat_.DrawNumImage (g, TYPE_EVOLUTION_SELECT, item.execsScript_ [0] [2], x + TYPE_MATCHRACE_REVANGE, y, 0, 4);
					} else if (item.category_ == 4) {
						m = apdat_.GetMedalOfMoney (item.execsScript_ [0] [2]);
						g.DrawString (item.name_, x + 20, y + 1);
						g.DrawString (YEN (item.execsScript_ [0] [2]), x + TYPE_MATCHRACE_REVANGE, y + 1, 4);
					} else if (item.category_ == 6) {
						// The refill is data_[0][0] percent of the maximum, passed through
						// ClampMax with the room left below the maximum. The medal cost is
						// computed from that amount.
						int num = AppData.ClampMax ((item.data_ [0] [0] * apdat_.GetFuelMax ()) / 100, apdat_.GetFuelMax () - apdat_.GetFuel ());
						g.DrawString (item.name_, x + 20, y + 1);
						m = apdat_.GetMedalOfFuel (num);
					} else if (item.category_ == 7) {
						int num = AppData.ClampMax ((item.data_ [0] [0] * apdat_.GetNitroMax ()) / 100, apdat_.GetNitroMax () - apdat_.GetNitro ());
						g.DrawString (item.name_, x + 20, y + 1);
						m = apdat_.GetMedalOfNitro (num);
					} else if (item.category_ == 15) {
						int num = AppData.ClampMax ((item.data_ [0] [0] * apdat_.GetGrainMax ()) / 100, apdat_.GetGrainMax () - apdat_.GetGrain ());
						g.DrawString (item.name_, x + 20, y + 1);
						m = apdat_.GetMedalOfGrain (num);
					} else {
						g.DrawString (item.name_, x + 20, y + 1);

						// The count is hidden when a dated sale has none left, when flag bit 12 is
						// set, or when num_ is negative.
						bool hideNum = (item.saleStartDate_ != -1 && item.saleNum_ <= 0) || item.Check (1 << 12);
						if (!hideNum && data.num_ >= 0) {
							g.SetColor (textColor);
							g.DrawString (item.GetNumText (data.num_), x + TYPE_MATCHRACE_REVANGE, y + 1, 4);
						}
					}
					// Reading the entry clears nothing here: bNew is taken from shopNew_ after
					// read_ is set, so the NEW badge still shows on this frame.
					if (readFlag) {
						item.read_ = true;
						bNew = item.shopNew_;
					}
					g.PopClip ();
				// カスタムパーツ
				} else if (data.type_ == 1) {
					Parts parts = data.Get<Parts> ();
					bLock = parts.lock_;
					if (this.type_ == TYPE_PAWN_SHOP) {
						apdat_.DrawIcon (g, x, y - 2, parts, true, true, 50);
					} else {
						apdat_.DrawIcon (g, x, y - 2, parts, true, false, 50);
					}
					g.SetColor (textColor);
					g.DrawString (new DataPack (parts), x + 20, y + 1, 0);
				
					if (readFlag) {
						parts.read_ = true;
						bNew = parts.new_;
					}
				// CarKit
				} else if (data.type_ == 9) {
					CarKit ck = data.Get<CarKit> ();
					Car car = ck.GetCar ();
					CarData cd = car.GetData ();
					bLock = ck.lock_;
					// アイコン表示処理
					if (this.type_ == TYPE_PAWN_SHOP) {
						apdat_.DrawIcon (g, x, y - 2, ck, true);
					} else {
						apdat_.DrawIcon (g, x, y - 2, ck, false);
					}
					g.SetColor (textColor);
					g.DrawString (ck.GetName (true), x + 20, y + 1);
					if (readFlag) {
						cd.read_ = true;
						bNew = cd.shopNew_;
					}
				}
			
			
				// パーツの所持数を表示
				if (this.type_ != TYPE_PAWN_SHOP && data.type_ == 1) {
					Parts parts = data.Get<Parts> ();
					int stock = 0;
					for (int j = 0; j < apdat_.store_.stock_.Count; j++) {
						if (apdat_.store_.stock_ [j].type_ == 1) {
							Parts currtParts = apdat_.store_.stock_ [j].Get<Parts> ();
							if (parts.modelId_ == currtParts.modelId_ && parts.grade_ == currtParts.grade_) {
								stock++;
							}
						}
					}
				
					g.SetColor (textColor);
					g.DrawString (LT ("<0>個", Format (stock, 2)), x + TYPE_MATCHRACE_REVANGE, y + 1, 4);
					g.SetColor (TYPE_OFFER, 100, 200);
					g.DrawString (LT ("所持"), x + TYPE_MATCHRACE_REVANGE - 22, y + 1, 4);
				}
			
				// Only one status is shown at the right edge, in this order: billing state or sold
				// out, then the lock mark, then money f, medals m, and finally the yen price p.
				if (itemData != null) {
					// Any nonzero billing state counts as unavailable, as does a matching product
					// item whose saleNum_ is 0; an empty store price shows dots instead.
					bool isBuy = itemData.GetState () != 0;
					// 売り切れだったら買えないようにする
					ItemData buyItemData = apdat_.SearchProductItem ((String)itemData.productId_);
					if (buyItemData != null && buyItemData.saleNum_ == 0) {
						isBuy = true;
					}
					if (isBuy) {
						g.SetColor (255, 0, 0);
						g.DrawString (KairoText.LT ("売り切れ"), winRect [7] - 10, y + 1, 4);
					} else {
						g.SetColor (255, 255, 255);
						if (StringEx.Length (itemData.GetPrice ()) > 0) {
							g.DrawStringBold (itemData.GetPrice (), winRect [7] - 10, y + 1, Graphics.GetColorOfRGB (0x1d, 0x49, 0x9c), 4);
						} else {
							g.DrawStringBold ("･･･", winRect [7] - 10, y + 1, Graphics.GetColorOfRGB (0x1d, 0x49, 0x9c), 4);
						}
					}
				} else if (bLock) {
					apdat_.DrawLock (g, winRect [7] - 10, y + 1, 4);
				} else if (f > 0) {
					// お金を表示
					g.PushMatrix (Matrix.ScaleTemporary (0.84f, 0.84f, 0, 0));
					apdat_.resCom_.DrawSebAnchor (g, winRect [7] - 10 - digit * 8 - 14, y + 6, TYPE_RESEARCH_GROUP, 34);
					g.PopMatrix ();
					// The money figure changes colour when f exceeds the saved value ints[21].
					int col = f > apdat_.save_.ints [21] ? TYPE_DUMMY6 : TYPE_EVOLUTION_SELECT;
					apdat_.DrawNumImage (g, col, f, winRect [7] - 10, y, 0, 4);
				} else if (m > 0) {
					// メダルを表示
					g.PushMatrix (Matrix.ScaleTemporary (0.84f, 0.84f, 0, 0));
					apdat_.resCom_.DrawSebAnchor (g, winRect [7] - 10 - digit * 8 - 10, y + 6, TYPE_WAIRO_GIFT, 34);
					g.PopMatrix ();
					apdat_.DrawNumImage (g, TYPE_CAR_SHOP, m, winRect [7] - 10, y, 0, 4);
				} else if (p > 0) {
					g.SetColor (textColor);
					// The yen price turns red when CheckMoney fails, except in the pawn shop where
					// the player is the seller.
					if (type_ != TYPE_PAWN_SHOP && !apdat_.CheckMoney (p)) {
						g.SetColor (255, 0, 0);
					}
					g.DrawText (YEN (p), winRect [7] - 10 - 48, y + 1, 48, 4);
				}
			

				g.PopFont ();

				// The evolution mark and NEW badge are drawn after the row's font is popped, on
				// top of the row contents.
				if (apdat_.CheckWorkEvolution (data)) {
					apdat_.DrawWorkEvolutionMark (g, winRect [9] - 8, y + 14, data, 64);
				}
			
				if (bNew) {
					apdat_.DrawNew (g, x - 6, y - 2, 0, 0.67f);
				}

				y += 20;
			}

			y = winRect [8] - 19;
			// The treasure shop gets no ruled line above the details area.
			if (this.type_ == TYPE_CAR_SHOP || this.type_ == TYPE_ITEM_SHOP || this.type_ == TYPE_PAWN_SHOP) {
				g.SetColor (AppData.COLOR_RULED_LINE);
				g.DrawLine (winRect [9] + 2, y, winRect [7] - 3, y, 1.0f);
			}
			y += 4;
			// 選択しているものの情報を表示
			if (0 <= select_ && select_ < list.Count) {
				if (list [select_].type_ == 4) {
					ItemData item = list [select_].Get<ItemData> ();
					DrawItemInfo (g, winRect [9] + 5, y, winRect [10] - 10, item);
					g.SetColor (TYPE_OFFER, 100, 200);
					g.DrawText (TextLayout.RemovePositionTag (item.GetExplain ()), winRect [3] + 5, GetBoxFooterY (winRect [8]), winRect [4] - 10, 2);
				} else if (list [select_].type_ == 1) {
					Parts parts = list [select_].Get<Parts> ();
					DrawPartsInfo (g, winRect [9] + 5, y, winRect [10] - 10, parts, null, false, 10);
					g.SetColor (TYPE_OFFER, 100, 200);
					g.DrawText (parts.GetExplain (), winRect [3] + 5, GetBoxFooterY (winRect [8]), winRect [4] - 10, 2);
				} else if (list [select_].type_ == 9) {
					CarKit carKit = list [select_].Get<CarKit> ();
					DrawCarKitInfo (g, winRect [9] + 5, y, winRect [10] - 10, carKit, 5);
					g.SetColor (TYPE_OFFER, 100, 200);
					g.DrawString2 (LT ("キットを使って新車を作れます"), 120, GetBoxFooterY (winRect [8]), 2);
				}
			}


			// The two buttons split the header row: purchase history takes half the width, and
			// support takes the rest up to winRect[1]. The px step of width - 1 makes their
			// borders overlap by one pixel. Each button has a fixed touch id and key binding.
			if (type_ == TYPE_TREASURE_SHOP) {
				int width = winRect [4] / 2;
				int px = winRect [3];
				int ty = 24;
				y = winRect [2] + 3;
				int sty = y + 6 + 1;
				g.PushFont (10);
				apdat_.DrawRirekiBox (g, px, y, width);
				g.SetColor (0, 0, 0);
				g.DrawString (LT ("<pic=medal>メダルの購入履歴"), px + width / 2, sty, 2);
				surface.GameView.AddTouch (g, 2, px + 3, y + 3, width - 6, ty - 6, 1310720, TouchOption.Create (256).Keys (67108864));
				px += width - 1;
				width = winRect [1] - px;
				apdat_.DrawRirekiBox (g, px, y, width);
				g.SetColor (TYPE_OFFER, TYPE_OFFER, 0);
				g.DrawString (LT ("届かない場合はコチラ"), px + width / 2, sty, 2);
				surface.GameView.AddTouch (g, 2, px + 3, y + 3, width - 6, ty - 6, 1310721, TouchOption.Create (256).Keys (134217728));
				g.PopFont ();

				// While thState_ is nonzero, a connecting overlay is drawn over the window.
				if (thState_ != 0) {
					apdat_.DrawConnecting (g, TYPE_PARTS_INFO, TYPE_PARTS_INFO);
				}
			}
		}
	}
}
