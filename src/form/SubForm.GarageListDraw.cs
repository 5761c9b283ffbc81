/*
 * Draws the animated garage list window with one of three row layouts chosen by page_. Page 0
 * walks list1_, where each entry is an index into apdat_.garage_ or -1 for the new-car row. Page 1
 * walks CarKit packs from dataTable_[0], and higher pages walk Parts packs from dataTable_[page_ -
 * 1]. Rows start at scrollValue_, the row equal to select_ is highlighted, and every row registers
 * a touch area tagged 131072 | index. On page 2 the selected part's info and explanation are also
 * drawn below the list.
 */
namespace form
{
	using System.Collections.Generic;

	using game.ui;
	using game.paint;
	using game.map;

	using game;
	using kairo.unity.ui;
	using java.lang;
	using main;
	using data;

	using TouchOption = kairo.unity.surface.TouchOption;

	using kairo.unity.graph;
	using surface;

	// ガレージサブフォーム
	public partial class SubForm : MyFormBase, JRunnable
	{
		void TYPE_GARAGE_LIST_Draw(Graphics g)
		{
			// 一覧表示ページ
			List<DataPack> list = null;

			// パーツ類の場合はデータリストを持つ
			if (page_ > 0)
			{
				// Page 0 leaves list null, so every later use of list must sit behind a page_ > 0
				// branch.
				list = dataTable_[page_ - 1].List;
			}

			int windowW = 218;
			int windowH = 216;

			// The window height eases from a tenth of its full size (21) to 216 as frame_
			// advances, so the window grows open over the first frames.
			windowH = Graph.Easing(windowH / 10, windowH, 5, frame_, 80);

			// ウインドウ開く
			int[] wd = DrawWindow(g, windowW, windowH, LT("ガレージ"), 8, 24, 8, 4);
			if (frame_ < 5)
			{
				// Nothing inside the window is drawn until frame 5, so early frames show only the
				// opening frame.
				return;
			}
			// ウインドウ内情報表示
			int x = wd[9] + 10;
			int y = GetBoxHeaderY(wd[6]);

			// allValue bounds the row loops and the scroll bar. Page 0 counts list1_, and the
			// other pages count the data list.
			int allValue = page_ == 0 ? list1_.Length : list.Count;
			// Machine and kit rows are tall (about 52 px), so only 3 fit, while part rows are 20
			// px and 6 fit.
			int drawValue = page_ == 0 || page_ == 1 ? 3 : 6;

			y = GetBoxHeaderY(wd[6]);


			//
			//マシン一覧
			//

			g.PushImageClip(wd[3] - 1, wd[0] + 1, wd[4] + 2, wd[6] - wd[0] - 1);
			apdat_.resCom_.DrawSeb(g, wd[3] - 1, wd[0] + 1, 111, 0);
			g.PopImageClip();

			g.PushClip(wd[3], wd[0], wd[4], wd[6] - wd[0]);
			swipeBox_.Draw(g, wd[3] - 1, wd[0], wd[4] + 2, wd[6] - wd[0], null);
			g.PopClip();

			// スクロール
			DrawSwipeScroll(g, wd, swipeBox_);

			// The 131072 passed here is the same value the rows OR into their touch ids.
			DrawScroll(g, wd, allValue, drawValue, 0, 131072);

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));

			// ページ別表示処理
			x = wd[9] + 15;
			y = wd[6] + 9;

			// This outer font push is popped at the very end of the method, and the extra push
			// inside the machine branch has its own pop after that loop.
			g.PushFont(10);

			// マシン一覧
			if (page_ == 0 || page_ == 1)
			{
				g.PushFont(10);

				x = wd[9] + 5;
				y = wd[6] + 5;
				int c;
				int z = 0;
				// Rows are drawn from scrollValue_ onward, and the loop breaks once i reaches
				// allValue, so a short list leaves the remaining slots empty.
				for (int i = scrollValue_; i < scrollValue_ + drawValue; i++)
				{
					if (i >= allValue)
					{
						break;
					}

					c = Graphics.GetColorOfRGB(30, 30, 30);
					g.SetColor(30, 30, 30);
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						// The highlight spans from just left of x to wd[7] - 5 and is 52 px tall,
						// covering the whole two-line entry.
						g.FillRect(x - 1, y - 2, wd[7] - 5 - x + 2, 52);

						c = AppData.COLOR_SELECT_TEXT;

						g.SetColor(c);
					}
					// The touch id ORs the row index with 131072, so the handler can recover i
					// from the low bits.
					surface.GameView.AddTouch(g, 11, x - 1, y - 2, wd[7] - 5 - x + 1, TYPE_GETITEM, 131072 | i, TouchOption.Create(16));

					//
					//各マシン情報表示
					//キット表示最優先
					//
					int cx = wd[9] + TYPE_RESEARCH_GROUP;
					// cy sits 12 px above the row's bottom edge (y + 50) and anchors the kit or
					// car picture and its durability circle.
					int cy = y + 50 - 12;
					int cs = 12;
					if (page_ == 1)
					{
						//キット
						CarKit kit = list[i].Get<CarKit>();

						apdat_.DrawDuraCircle(g, cx - 30, cy - 3, kit.duraRatio_, 100, 0.34f);
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
						// The durability ratio is drawn at half scale, so these coordinates are in
						// the scaled space set by the matrix.
						apdat_.DrawNumImage(g, 104, string.Empty, kit.duraRatio_, ":", cx - 30 + 1, cy - 3 - 4, 0f, 2);
						g.PopMatrix();
						apdat_.DrawKit(g, cx, cy, kit, 0.5f);

						// 在庫表示
						if (list[i].opt_[0] > 1)
						{
							// A stock count is shown only when opt_[0] is above 1, so single kits
							// show no number.
							apdat_.DrawNumImage(g, 26, ":", list[i].opt_[0], string.Empty, cx + 16, cy - 5, 1.0f, 64);
						}

						long cost = apdat_.GetDevelopCarCost(list[i]);

						g.SetColor(30, 30, 30);
						// The cost turns red when CheckMoney rejects it, and the colour stays in
						// force for the DrawString below.
						if (!apdat_.CheckMoney(cost))
						{
							g.SetColor(255, 0, 0);
						}
						string costText = YEN(cost);

						//複数車はマークを出す
						int count = 0;
						// This counts entries of driveData_ whose state_ is 1. If there are two or
						// more, "～" is appended to the cost text.
						for (int ii = 0; ii < apdat_.driveData_.Length; ii++)
						{
							if (apdat_.driveData_[ii] != null && apdat_.driveData_[ii].state_ == 1)
							{
								count++;
							}
						}
						if (count > 1)
						{
							costText += LT("～");
						}



						g.PushFont(8);
						g.DrawString(costText, cx, y + 50 - 2, TYPE_DUMMY1);
						g.PopFont();

						int cy2 = y;
						g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
						apdat_.DrawSebLevel(g, x, cy2 + 2, kit.GetData().rare_);

						// 強化度
						apdat_.DrawLevel(g, x + 32, cy2 + 2, kit, kit.level_, 4);
						g.PopMatrix();

						g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f));
						apdat_.resCom_.DrawSeb(g, x + TYPE_TUNE_MACHINE, cy2 + 2, 34, kit.GetRank());
						g.PopMatrix();
						g.SetColor(c);
						g.DrawString(kit.name_, x + TYPE_TUNE_MACHINE + 16, cy2 + 2);

						if (kit.lock_)
						{
							apdat_.DrawLock(g, x + 4, cy2 + 15);
						}

						for (int k = 0; k < CarData.ROADSPECKS.Length; k++)
						{
							int type = CarData.ROADSPECKS[k];
							int iconSize = 12;
							int xdif = iconSize + 2;
							// The icons are right-aligned. With 3 ROADSPECKS entries, k = 0 lands
							// at wd[7] - 45 and k = 2 at wd[7] - 17, 14 px apart.
							int x2 = wd[7] - 5 - iconSize - (CarData.ROADSPECKS.Length - 1) * xdif + k * xdif;
							int gr = kit.GetCar().GetSpeck(type, true, true);
							// A grade of exactly 100 draws the icon inside a pushed render mode
							// and skips the rank badge. Every other grade gets a rank from
							// GetCompatiRank.
							if (gr == 100)
							{
								g.PushRenderMode(1, 0x40, 0xBF);
							}
							g.PushMatrix(Matrix.ScaleTemporary(iconSize / (float)14, iconSize / (float)14));
							apdat_.resCom_.DrawSeb(g, x2, cy2 + 2, TYPE_ANALYSIS_GROUP, k);
							g.PopMatrix();
							if (gr == 100)
							{
								g.PopRenderMode();
							}

							if (gr != 100)
							{
								int rk = apdat_.GetCompatiRank(gr);
								g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
								apdat_.resCom_.DrawSebAnchor(g, x2 + iconSize, cy2 + 2, TYPE_MACINE_MENU, rk, 4);
								g.PopMatrix();
							}

						}

						// The three gauges start one icon height plus 5 px below the name line and
						// are spaced 11 px apart.
						cy2 += cs + 5;
						// 速度・加速・コーナリング
						int[] speckType2 = new int[] { 1, 2, 3 };
						for (int j = 0; j < speckType2.Length; j++)
						{
							int type = speckType2[j];

							int cx2 = cy2 + j * 11;
							int gauge = kit.GetCar().GetSpeck2(type, true, true);
							int value = wd[9] + TYPE_GIFT + 25;
							int w = wd[7] - 5 - value;
							g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
							// The number is drawn under a 0.83 scale, while DrawCarGauge runs
							// unscaled at the same value and cx2.
							apdat_.DrawNumImage(g, 23, gauge, value - 5, cx2, 0, 4);
							g.PopMatrix();

							apdat_.DrawCarGauge(g, value, cx2, w, type, gauge);
						}
					}
					//新車リスト
					else if (list1_[i] == -1)
					{
						// The first group with a non-null driver supplies the portrait. If no
						// group has one, chara stays null and no portrait is drawn.
						cy += 2;
						Character chara = null;
						for (int j = 0; j < apdat_.groups_.Length; j++)
						{
							Group g2 = apdat_.groups_[j];
							chara = g2.GetDriver();
							if (chara != null)
							{
								break;
							}
						}
						// ドライバー絵表示
						if (chara != null)
						{
							// The frame 2 + loopCounter_ / 8 % 2 switches between frames 2 and 3
							// every 8 ticks.
							apdat_.DrawChara(g, cx - 12, cy - 7, 14, 2 + loopCounter_ / 8 % 2, chara, 0, -1);
						}

						apdat_.resGame_.DrawSeb(g, cx, cy, 20, 0);
						// Every frame of seb[21] is layered at the same spot on top of seb[20].
						for (int j = 0; j < apdat_.resGame_.seb[21].GetMaxFrame(); j++)
						{
							apdat_.resGame_.DrawSeb(g, cx, cy, 21, j);
						}

						g.SetColor(0, 0, 0);
						g.DrawString(LT("新車を開発する"), 140, y + 25, 34);


						//車数
						int cur = 0;
						int max = 0;
						for (int j = 0; j < apdat_.carData_.Length; j++)
						{
							CarData d = apdat_.carData_[j];
							if (d == null)
							{
							}
							else
							{
								// A car counts toward max unless it has flag 1024 set, is not
								// acquired and fails CheckSpecialLotteryTerm. Only acquired ones
								// add to cur. Null slots are skipped.
								if (!d.Check(1024) || d.acquired_ || d.CheckSpecialLotteryTerm())
								{
									if (d.acquired_)
									{
										cur++;
									}
									max++;
								}
							}
						}

						g.PushFont(8);
						g.SetColor(30, 30, 30);
						// The tab in cur + "\t" + max supplies both values to LT's placeholders
						// <0> and <1>.
						g.DrawString(LT("<0>/<1>台", cur + "\t" + max), wd[7] - 8, y + 50 - 2, TYPE_DEVELOPED_PARTS);
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(LT("獲得車種"), wd[7] - 8 - 34, y + 50 - 2, TYPE_DEVELOPED_PARTS);
						g.PopFont();

						if (apdat_.IsTouchGuideVisible(6))
						{
							apdat_.DrawTouchGuide(g, wd[9] + TYPE_SPONSOR_PAY, y + 25, 3);
						}
					}
					else // マシン
					{
						// カー情報

						// 車
						Car car = apdat_.garage_[list1_[i]];
						// The durability circle is measured against GetSpeck(0, true, true) as its
						// maximum.
						apdat_.DrawDuraCircle(g, cx, cy, car.durability_, car.GetSpeck(0, true, true), 1);
						apdat_.DrawCar(g, cx, cy, new PaintCar(car, 4, 0, 0, 0).SetLoop(loopCounter_));

						// エンジン未搭載以外
						if (car.state_ != 5)
						{
							// ニトロ
							g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
							cx = x + 1;
							cy = y + 50 - 10;
							// DrawNitroTank returns the x after the tank, so the KERS gauge, shown
							// only when apdat_.Check(1048576) holds, is placed right after it.
							cx = (int)apdat_.DrawNitroTank(g, cx, cy - 0.5f, car, 1, car.nitro_, 0, 5.5f);
							if (apdat_.Check(1048576))
							{
								apdat_.DrawCarKers(g, cx + 2, cy, car, car.kers_, 0, 0, 0.5f, 0);
							}
							g.PopMatrix();

							g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
							// 燃料
							apdat_.DrawNumFuel(g, car.GetFuelCost(true), x + TYPE_DUMMY5, y + 50 - 2, apdat_.itemData_[3], TYPE_DEVELOPED_PARTS);
							g.PopMatrix();
						}

						int cy2 = y;
						g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
						apdat_.DrawSebLevel(g, x, cy2 + 2, car.GetRare());

						// 強化度
						apdat_.DrawLevel(g, x + 32, cy2 + 2, car, car.level_, 4);
						g.PopMatrix();

						g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f));
						apdat_.resCom_.DrawSeb(g, x + TYPE_TUNE_MACHINE, cy2 + 2, 34, car.GetRank());
						g.PopMatrix();
						g.SetColor(c);
						g.DrawString(car.name_, x + TYPE_TUNE_MACHINE + 16, cy2 + 2);

						if (car.lock_)
						{
							apdat_.DrawLock(g, x, cy2 + 15);
						}


						// サポートマーク
						if (car.IsFameEntry())
						{
							g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
							apdat_.DrawIcon(g, x, cy2 + 15 + 10, apdat_.entryData_[11]);
							g.PopMatrix();
						}







						// This uses the same right-aligned icon layout and grade-100 dimming as
						// the kit rows, but reads the car's own GetSpeck.
						for (int k = 0; k < CarData.ROADSPECKS.Length; k++)
						{
							int type = CarData.ROADSPECKS[k];
							int iconSize = 12;
							int xdif = iconSize + 2;
							int x2 = wd[7] - 5 - iconSize - (CarData.ROADSPECKS.Length - 1) * xdif + k * xdif;
							int gr = car.GetSpeck(type, true, true);
							if (gr == 100)
							{
								g.PushRenderMode(1, 0x40, 0xBF);
							}
							g.PushMatrix(Matrix.ScaleTemporary(iconSize / (float)14, iconSize / (float)14));
							apdat_.resCom_.DrawSeb(g, x2, cy2 + 2, TYPE_ANALYSIS_GROUP, k);
							g.PopMatrix();
							if (gr == 100)
							{
								g.PopRenderMode();
							}

							if (gr != 100)
							{
								int rk = apdat_.GetCompatiRank(gr);
								g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
								apdat_.resCom_.DrawSebAnchor(g, x2 + iconSize, cy2 + 2, TYPE_MACINE_MENU, rk, 4);
								g.PopMatrix();
							}

						}



						cy2 += cs + 5;
						// 速度・加速・コーナリング
						int[] speckType2 = new int[] { 1, 2, 3 };
						for (int j = 0; j < speckType2.Length; j++)
						{
							int type = speckType2[j];

							int cx2 = cy2 + j * 11;
							int gauge = car.GetSpeck2(type, true, true);
							int value = wd[9] + TYPE_GIFT + 25;
							int w = wd[7] - 5 - value;
							g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f));
							apdat_.DrawNumImage(g, 23, gauge, value - 5, cx2, 0, 4);
							g.PopMatrix();

							apdat_.DrawCarGauge(g, value, cx2, w, type, gauge);
						}



						// 出場中アイコン
						if (car.state_ == 4)
						{
							apdat_.resGame_.DrawSebAnchor(g, x, y + 50 - 1, SubForm.TYPE_TUNE_PARTS, 4, SubForm.TYPE_SPONSOR_PAY);
						}
						// 修理中アイコン
						if (car.state_ == 6)
						{
							apdat_.resGame_.DrawSebAnchor(g, x, y + 50 - 1, SubForm.TYPE_TUNE_PARTS, 5, SubForm.TYPE_SPONSOR_PAY);
						}


						// The touch guide points at the car whose id_ equals
						// save_.ints[TYPE_GIFT], and only while guide 18 is visible.
						if (apdat_.IsTouchGuideVisible(18) && apdat_.save_.ints[SubForm.TYPE_GIFT] == car.id_)
						{
							apdat_.DrawTouchGuide(g, wd[9] + TYPE_SPONSOR_PAY, y + 25, 3);
						}

					}

					// A ruled line follows every row except the last of the visible slots. y
					// advances by TYPE_RACE_MACHINE, then by 4 past the line.
					if (z < drawValue - 1)
					{
						y += TYPE_RACE_MACHINE;
						g.SetColor(AppData.COLOR_RULED_LINE);
						g.DrawLine(wd[9] + 2, y, wd[7] - 3, y);
						y += 4;
					}
					z++;
				}

				g.PopFont();
			}
			else
			{
				for (int i = scrollValue_; i < scrollValue_ + drawValue; i++)
				{
					if (i >= allValue)
					{
						break;
					}

					bool dNew = false;

					int c = Graphics.GetColorOfRGB(30, 30, 30);
					g.SetColor(30, 30, 30);
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						// Part rows use a 16 px highlight and touch area that end 10 px before
						// wd[7].
						g.FillRect(x - 1, y - 2, wd[7] - 10 - x + 2, 16);

						c = AppData.COLOR_SELECT_TEXT;
						g.SetColor(c);
					}

					surface.GameView.AddTouch(g, 11, x - 1, y - 2, wd[7] - 10 - x + 1, 16, 131072 | i, TouchOption.Create(16));

					DataPack pack = list[i];

					Parts p2 = pack.Get<Parts>();

					//
					//共通
					//

					// 種類アイコン
					apdat_.DrawIcon(g, x, y - 2, p2, true, true, 50);

					int cx = x + 20;

					//名称
					main.GraphicsExtensions.DrawString(g, pack, cx, y + 1);

					if (p2.lock_)
					{
						// A locked part shows its lock in place of the part type name.
						apdat_.DrawLock(g, wd[7] - TYPE_TUNEUPD_MACHINE, y + 1, 2);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawText(p2.GetPartsType().name_, wd[7] - TYPE_TUNEUPD_MACHINE - 21, y + 1, 42, 2);
					}

					// 強化度
					if (p2.HasLevel())
					{
						apdat_.DrawSebLevel(g, wd[7] - 32, y, p2.GetRare(), 4);
						apdat_.DrawLevel(g, wd[7] - 10, y, p2, p2.level_, 4);
					}
					if (apdat_.CheckWorkEvolution(list[i]))
					{
						apdat_.DrawWorkEvolutionMark(g, wd[9] - 8, y - 3, pack);
					}


					// Drawing a row marks its data as read. The NEW badge still follows the
					// separate new_ flag.
					p2.GetData().read_ = true;
					dNew = p2.GetData().new_;
					Car car = p2.GetEquipCar();
					if (car != null)
					{
						// 装着車
						apdat_.DrawIcon(g, wd[9] - 6, y - 2, car, true);
					}

					// NEW
					if (dNew)
					{
						apdat_.DrawNew(g, x - 6, y - 2, 0, 0.67f);
					}
					// Part rows advance a fixed 20 px with no separator line.
					y += 20;
				}
			}



			// 詳細表示
			if (page_ == 2)
			{
				// The detail block sits at a fixed offset above wd[8], whatever the scroll
				// position.
				y = wd[8] - 19 - 20;

				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(wd[9] + 2, y, wd[7] - 3, y);
				y += 6;

				int th = 16;
				// This guard skips the details when select_ is at or past the list length.
				if (select_ < list.Count)
				{
					Parts parts = list[select_].Get<Parts>();
					DrawPartsInfo(g, wd[9] + 5, y, wd[10] - 10, parts, null, false, 10);
					g.SetColor(30, 30, 30);
					g.DrawText(parts.GetExplain(), wd[9], y + th, wd[10], 2);

				}


			}


			// This pops the font pushed before the page branches.
			g.PopFont();
		}
	}
}
