/*
 * Draws two `SubForm` screens. The first is the grand-prix entry page: a course image with an
 * overlaid swipe box, a name and star rating, a lazily built scrolling description, and either
 * entry buttons or hall-of-fame counters. The second is the garage car view, shared by six form
 * types. It draws grade, name and rank, then a spec page chosen by `scrollValue_`, a parts strip,
 * and a command area that depends on the car's state and the form type. Both read the car or entry
 * picked by `list1_[page_]`, and both register their touch regions through `GameView.AddTouch` as
 * they draw. Window geometry comes from the array returned by `DrawWindow`, whose indexes 6 to 10
 * give the box edges used throughout.
 */
using data;
using game;
using game.paint;
using surface;
using java.lang;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.util;

namespace form {
	public partial class SubForm : MyFormBase, JRunnable {

		//グランプリエントリー
		void TYPE_ENTRY_GRANDPRIX_Draw(Graphics g) {

			// The entry shown is the one indexed by `list1_[page_]`, and `entryData` is
			// dereferenced below without a null test.
			EntryData entryData = apdat_.entryData_[list1_[page_]];

			string qualification = entryData == null ? null : entryData.GetQualification();

			int[] A = DrawWindow(g, 228, 186, LT("ｸﾞﾗﾝﾌﾟﾘ ｴﾝﾄﾘｰ"), 4, 6, 21, 0, page_, list1_.Length, 0, 0);

			// The description layout is built while `textLay_` is null, so it keeps the text of
			// the entry it was first built for; this method does not rebuild it when `page_`
			// changes. The qualification text, if any, is appended after a `<br>` break.
			if (textLay_ == null) {
				textLay_ = new TextLayout(true, true);
				textLay_.SetSize(A[10] - 6, 36);
				textLay_.SetFontSize(kairo.unity.util.Language.Japanese() ? 9 : 11);
				textLay_.SetLineSpace(3);
				textLay_.SetAnchor(34);
				textLay_.SetSpeed(1500);
				string text = entryData.explain_;
				if (qualification != null) {
					text += "<br>" + qualification;
				}
				textLay_.SetText(text);
			}

			int rY = GetBoxHeaderY(A[6]);
			rY = GetBoxHeaderY(A[6]);
			// draw window decorate
			rY = A[6] + 14;
			int frameX = A[9] + 2, frameY = A[6] + 2, frameWidth = A[10] - 5, frameHeight = 91;
			g.SetColor(204, 204, 204);
			// Two nested filled rectangles, one pixel apart, form a light and a dark border around
			// the image frame.
			g.FillRect(frameX-2, frameY-2, frameWidth+4, frameHeight+4);
			g.SetColor(153, 153, 153);
			g.FillRect(frameX-1, frameY-1, frameWidth+2, frameHeight+2);

			g.PushClip(frameX, frameY, frameWidth, frameHeight);
			int[] area = apdat_.resChart_.seb[6].GetSprite(entryData.IsWorld() ? 1 : 0, 0);
			int imgWidth = frameWidth;
			// The image is scaled to the frame width and keeps its aspect ratio, then centred
			// vertically so any overflow is cut by the clip. For example, a 200×100 source in a
			// 220-wide frame becomes 220×110. A 96-alpha black fill then darkens it under the
			// course swipe box.
			int imgHeight = area[5] * frameWidth / area[4];
			g.DrawScaledImage(apdat_.resChart_.img[area[1]], frameX + frameWidth / 2 - imgWidth / 2, frameY + frameHeight / 2 - imgHeight / 2, imgWidth, imgHeight, area[2], area[3], area[4], area[5]);
			g.SetColor(0, 0, 0, 96);
			g.FillRect(frameX, frameY, frameWidth, frameHeight);

			// race course
			swipeBox_.Draw(g, frameX, frameY + 24, frameWidth, frameHeight-24, GrandprixRender);

			g.PopClip();

			g.SetColor(255, 255, 160);
			main.Util.DrawStringShadow(g, LT("『<0>』", entryData.GetName(false, -1)), 120, A[6] + 5, Graphics.GetColorOfRGB(30, 30, 30), 2);

			// rank
			int starNum = main.AppData.ClampMin((entryData.level_ + 1) / 2, 5);
			int starMargin = 8;
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
			for (int i = 0; i < starNum; i++) {
				int x = 120 - starNum * starMargin / 2 + i * starMargin;
				int y = A[6] + 17;
				int num = 0;
				// Stars wholly below `level_` get frame 2, the star at an odd boundary gets frame
				// 1, and the rest get 0. For example, at level 5 the frames are 2, 2 and 1. The
				// row is centred on x 120 at 8 pixels apart (108, 116 and 124 for three stars),
				// inside a half-scale matrix.
				if (i * 2 == entryData.level_ - 1) {
					num = 1;
				} else if (i * 2 < entryData.level_ - 1) {
					num = 2;
				} 
				apdat_.resGame_.DrawSebAnchor(g, x, y, 22, 0, 2);
				apdat_.resGame_.DrawSebAnchor(g, x, y, 22, num, 2);
			}
			g.PopMatrix();
			
			// explain
			rY = frameY + frameHeight + 5;
			apdat_.DrawBox(g, A[9], rY, A[7], A[8]);
			textLay_.Draw(g, A[9] + 3, rY + 5);
			// `Frame()` advances the text layout, scrolling it at the speed set when it was built.
			textLay_.Frame();
			if (entryData.new_) {
				apdat_.resCom_.DrawSeb(g, A[9], A[6] - 1, 16);

				// Each draw of a new entry increments its counter in `list2_`.
				list2_[entryData.id_] += 1;
			}

			rY = GetBoxFooterY(A[8]);

			// Entries flagged 128 show two buttons instead of the join command. The second shows
			// hall-of-fame cars out of acquired cars. `qualifiedNum` counts garage cars that can
			// enter and whose car type has no fame record yet.
			if (entryData.Check(128L)) {
				int qualifiedNum = 0;
				int registNum = 0, carNum = 0;
				foreach (data.CarData cval in apdat_.carData_) {
					if (cval == null) continue;
					if (!cval.acquired_) continue;
					if (cval.fameRecord_ != null) registNum++;
					carNum++;
				}
				foreach (Car cval in apdat_.garage_) {
					if (cval == null) continue;
					if (!cval.CanEntry(null)) continue;
					if (cval.GetData().fameRecord_ == null) {
						qualifiedNum++;
					}
				}
				for (int i = 0; i < 2; i++) {
					int[] b = apdat_.GetEvenlyDivisionArea(A[3] + 5, A[1] - 5, 0, i, 2, true);
					string text = string.Empty;
					if (i == 0) {
						text = LT("", qualifiedNum);
					} else if (i == 1) {
						text = LT("殿堂(<0>/<1>台)", registNum + "\t" + carNum);
					}
					g.SetColor(0, 0, 0);
					int[] c = DrawCommand(g, text, b[2], rY, 2, select_ == i, 5, select_ == i);
					// Both buttons share touch id 131072 combined with the button index, and
					// `select_` marks the highlighted one.
					GameView.AddTouch(g, 2, c[0], c[1], c[2], c[3], 131072 | i);
				}
			} else {
				g.SetColor(0, 0, 0);
				int[] b = DrawCommand(g, LT("ｸﾞﾗﾝﾌﾟﾘに参加する"), TYPE_PARTS_INFO, rY, 2, true, 10, true);
				GameView.AddTouch(g, 2, b[0], b[1], b[2], b[3]);
			}

		}

		// ガレージ内の車選択
		void TYPE_GARAGE_Draw(Graphics g) {
						
			// draw background
			string title = string.Empty;
			if (type_ == TYPE_GARAGE) {
				title = LT("ガレージ");
			} else if (type_ == TYPE_RACE_MACHINE) {
				title = LT("出場するマシン");
			} else if (type_ == TYPE_REPAIR_CAR) {
				title = LT("修理するマシン");
			} else if (type_ == TYPE_MODELCAR_INFO) {
				title = LT("車種情報");
			} else if (type_ == TYPE_PARKING_SELECT) {
				title = LT("展示車の選択");
			} else if (type_ == TYPE_FAME_CAR_SELECT) {
				title = LT("出場するマシン");
			}

			// The model-car info view shows a sample car, and its window and frame are
			// `TYPE_TUNE_PARTS` shorter.
			bool sampleItemInfo = type_ == TYPE_MODELCAR_INFO;

			int windowHeight = 214;
			int frameHeight = TYPE_MACINE_MENU;
			int pageNum = 4;
			if (sampleItemInfo) {
				windowHeight -= TYPE_TUNE_PARTS;
				frameHeight -= TYPE_TUNE_PARTS;
			}

			int[] area = DrawWindow(g, 230, windowHeight, title, 8, 24, frameHeight, pageNum, page_, list1_.Length, 0, 0);

			int rY = GetBoxHeaderY(area[6]);
			Car car = null;

			if (type_ == TYPE_MODELCAR_INFO) {
				// A sample car is cached in `car_` and rebuilt only when its base model differs
				// from the one selected by `page_`; other types show the garage car directly.
				if (car_ == null || car_.base_ != list1_[page_]) {
					car_ = new Car(0, -1, list1_[page_], -1);
					car_.sample_ = true;
				}
				car = car_;
			} else {
				car = apdat_.garage_[list1_[page_]];
			}

			rY = GetBoxHeaderY(area[6]);

			// grade
			apdat_.DrawGrade(g, area[9] - 5, rY + 1, car.GetData(), car.grade_, 0);

			if (car.lock_) {
				apdat_.DrawLock(g, area[9] + 5 - 12, rY + 1 + 12, 0);
			}
			if (car.IsFameEntry()) {
				g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
				apdat_.DrawIcon(g, area[9] + 5 - 12, rY + 1 + 12 + 10, apdat_.entryData_[11]);
				g.PopMatrix();
			}

			// body style
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(car.GetBodyStyle().name_, area[9] + 5, rY);

			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));

			if (car != null) {
				int width = TYPE_DUMMY2;
				int x = TYPE_PARTS_INFO - width / 2;
				if (sampleItemInfo) {
					CarData carData = car.GetData();
					g.DrawText(carData.name_, x, rY, width, 2);
	
					apdat_.resGame_.DrawSebAnchor(g, area[7] - 18, rY + 2, TYPE_DUMMY2, 4);
					// rank
					apdat_.resCom_.DrawSebAnchor(g, area[7] - 5, rY, 34, carData.GetRank(), 4);
				} else {
					// The car name is a selectable field with touch id 0, and it is followed by
					// rarity, level and rank anchored to the right edge.
					int[] b = DrawSelect(g, car.name_, x, rY, width, 2, true, false);
					GameView.AddTouch(g, 3, b[0], b[1], b[2], b[3], 0, TouchOption.Create(2048).Keys(67108864));
					apdat_.DrawSebLevel(g, area[7] - 15 - 20, rY + 1, car.GetRare(), 4);
					apdat_.DrawLevel(g, area[7] - 15, rY + 1, car, -1, 4);
					apdat_.resCom_.DrawSebAnchor(g, area[7], rY + 1, 34, car.GetRank(), 4);
				}
			}

			int scrollValue = scrollValue_;
			// A null car forces the first spec page.
			if (car == null) scrollValue = 0;
			if (scrollValue == 0 || scrollValue == 1) {
				rY = area[6] + 14;
				g.PushFont(10);
				int ty = area[6] + 9;
				int speckX = area[9] + TYPE_COMPOSE_CAR_SELECT;
				int speckX2 = ty;
				int speckX3 = speckX + 55;
				int speckX4 = speckX3 + 5;

				if (scrollValue == 0) {
					int[] specks = {
						1,
						2,
						3,
						18,
						19
					};
					// The first page lists five specs, each with its label, a number at 0.83
					// scale, and a gauge, on rows 15 pixels apart.
					for (int i = 0; i < specks.Length; i++) {
						int speck = specks[i];
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(data.CarData.SPECKNAMES[speck], speckX, speckX2);
						if (car != null) {
							int value = car.GetSpeck(speck, true, true);
							int width = speckX4;
							int x = area[7] - 10 - width;
							g.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0f, 0f));
							apdat_.DrawNumImage(g, 23, value, speckX3, speckX2 + 1, 0, 4);
							g.PopMatrix();
							apdat_.DrawCarGauge(g, width, speckX2, x, speck, value, 0);
						}
						speckX2 += 15;
					}

					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("ｸﾞﾘｯﾌﾟ"), speckX, speckX2);

					for (int i = 0; i < data.CarData.ROADSPECKS.Length; i++) {
						int speckType = data.CarData.ROADSPECKS[i];
						int iconSize = 14;
						int iconMargin = iconSize + 2;
						// Grip icons are right-aligned so the last one ends 10 pixels inside
						// `area[7]`, each placed 16 pixels after the previous one.
						int iconX = area[7] - 10 - iconSize - (data.CarData.ROADSPECKS.Length - 1) * iconMargin + i * iconMargin;
						int compati2 = 100;
						if (car != null) {
							compati2 = car.GetSpeck(speckType, true, true);
						}
						// A compatibility of exactly 100 is drawn dimmed through a render mode and
						// gets no rank badge; any other value gets a half-scale rank badge from
						// `GetCompatiRank`.
						int num = compati2 == 100 ? 2 : apdat_.GetCompatiRank(compati2);
						if (compati2 == 100) g.PushRenderMode(1, 64, 191);
						g.PushMatrix(Matrix.ScaleTemporary(iconSize / 14f, iconSize / 14f, 0f, 0f));
						apdat_.resCom_.DrawSeb(g, iconX, speckX2 - 1, 131, i);
						g.PopMatrix();
						if (compati2 == 100) g.PopRenderMode();
						if (car != null && compati2 != 100) {
							g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
							apdat_.resCom_.DrawSebAnchor(g, (iconX + iconSize), speckX2 - 1, 43, num, 4);
							g.PopMatrix();
						}
					}

				} else if (scrollValue == 1) {
					int[] specks = {
						22,
						23,
						24,
						25,
						-4,
						-3,
						-5,
						-2,
						-1,
						6,
						7,
						26,
					};
					for (int i = 0; i < specks.Length; i++) {
						int speck = specks[i];
						if (speck == -9) continue;
						// The twelve entries form two columns of six. Entries 0 to 5 put their
						// values right-aligned at `speckX3`−9, and entries 6 to 11 start at
						// `speckX4`−3 with values at `area[7]`−10. For example, i=7 is column 1,
						// row 1, at `ty`+15.
						int trueSpeckLine = i / 6;
						int indent = i % 6;
						int x = speckX;
						int x2 = area[7] - 10;
						if (trueSpeckLine == 0) {
							x2 = speckX3 - 9;
						} else {
							x = speckX4 - 3;
						}
						speckX2 = ty + indent * 15;
						// construct text
						string text = string.Empty;
						// Negative ids are pseudo specs with fixed labels, and non-negative ids
						// index `SPECKNAMES2`.
						if (speck == -1) {
							text = LT("特性");
						} else if (speck == - 2) {
							text = LT("ｽﾀｲﾙ");
						} else if (speck == - 3) {
							text = LT("改良");
						} else if (speck == -4) {
							text = "KERS";
						} else if (speck == -5) {
							text = LT("ｸﾞﾚｰﾄﾞ");
						} else {
							text = data.CarData.SPECKNAMES2[speck];
						}
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						if (Jp()) {
							g.DrawString(text, x, speckX2);
						} else {
							g.DrawText(text, x, speckX2, 24, 0);
						}

						if (car == null) continue;

						g.SetColor(30, 30, 30);
						text = string.Empty;
						if (speck == -1) {
							text = car.GetFeature().name_;
						} else if (speck == - 2) {
							text = car.GetBodyStyle().name_;
						} else if (speck == -3) {
							CarData carData = car.GetData();
							text = carData.GetTuneRatio() + "%";
						} else if (speck == -4) {
							// The KERS charge is an integer percentage of capacity, truncated: for
							// example, 37 of 80 gives 46%.
							text = car.kers_ * 100 / car.GetKersCapacity() + "%";
						} else if (speck == -5) {
							apdat_.DrawGrade(g, x2, speckX2 - 1, car.GetData(), car.grade_, 4);
							continue;
						} else {
							int speckValue = car.GetSpeck2(speck, true, true);
							string unit = data.CarData.GetSpeckUnit(speck);
							// Specs whose parameter column 4 has bit 4 set are coloured blue above
							// 100 and red below 100.
							if (BitUtil.Check(data.CarData.SPECKPARAMS[speck][4], 4)) {
								if (speckValue > 100) g.SetColor(0, 0, 255);
								if (speckValue < 100) g.SetColor(255, 0, 0);
							}
							// A spec with a unit draws the converted unit at `x2`−10 and its value
							// right-aligned 4 pixels left of it.
							if (unit.Length > 0) {
								g.DrawString(main.AppData.ChangeMeasurementSystem(unit, null), x2 - 10, speckX2);
								g.DrawString(data.CarData.GetSpeckText(speck, speckValue, false, false), x2 - 10 - 4, speckX2, 4);
								continue;
							}
							text = data.CarData.GetSpeckText(speck, speckValue, false, true);
						}
						g.DrawString(text, x2, speckX2, 4);
					}
				}

				speckX2 = ty + 60;
				if (scrollValue == 0) {
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawText(LT("耐久"), area[9] + 7, speckX2, 24, 0);
					if (car != null) {
						int durability = car.durability_;
						// State 5, the state labelled 廃車 below, shows durability as zero.
						if (car.state_ == 5) durability = 0;
						g.SetColor(30, 30, 30);
						if (sampleItemInfo) {
							g.DrawString(car.GetSpeck(0, true, true), speckX - 10, speckX2, 4);
						} else {
							g.DrawString(durability + "/" + Format(car.GetSpeck(0, true, true), 2), speckX - 10, speckX2, 4);
						}
					}
					speckX2 += 15;

					// entry cost
					if (type_ == TYPE_RACE_MACHINE) {
						data.ItemData fuel = apdat_.itemData_[3];
						g.PushMatrix(Matrix.ScaleTemporary(0.86f, 0.86f, 0f, 0f));
						apdat_.DrawIcon(g, area[9] + 7, speckX2 - 2, fuel, false);
						g.PopMatrix();
						int cost = entry_.GetFuelCost(arg1_, car);
						apdat_.DrawNumFuel(g, cost, speckX - 10, speckX2, fuel, 4);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(LT("ﾎﾟﾃﾝｼｬﾙ"), area[9] + 7, speckX2);
						// The potential score mixes specs 1, 2 and 3, with spec 3 boosted by spec
						// 18 percent and halved. For example, 60, 80, 40 and 50% give
						// (60+80+(40+20)/2)/3 = 170/3 = 56.
						int compati = (car.speck_[1] + car.speck_[2] + (car.speck_[3] + car.speck_[3] * car.speck_[18] / 100) / 2) / 3;
						g.SetColor(30, 30, 30);
						g.DrawString(compati, speckX - 10, speckX2, 4);
					}
				} else {
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("ﾅｲﾄﾛ"), area[9] + 7, speckX2);
					if (car != null) {
						g.SetColor(30, 30, 30);
						if (sampleItemInfo) {
							g.DrawString(Comma(car.GetNitroMax()), speckX - 10, speckX2, 4);
						} else {
							g.DrawString(car.nitro_ * 100 / car.GetNitroMax() + "%", speckX - 10, speckX2, 4);
						}
					}
					speckX2 += 15;
					// repair time
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("修理"), area[9] + 7, speckX2);
					if (car != null) {
						int shortage = car.GetSpeck(0, true, true) - car.durability_;
						long repairTime = long.MaxValue;
						if (shortage > 0) {
							// The repair time is the smallest estimate across all groups. If a
							// group is already working on or repairing this car, its time is used
							// and the search stops. A full car keeps `long.MaxValue` and shows
							// dashes.
							for (int i = 0; i < apdat_.groups_.Length; i++) {
								Group group = apdat_.groups_[i];
								long time = group.GetRepairTime(car, shortage);
								if (repairTime > time) repairTime = time;
								if (group.car_ == car || group.repair_ == car) {
									repairTime = time;
									break;
								}
							}
						}
						if (repairTime == long.MaxValue || sampleItemInfo) {
							g.SetColor(128, 128, 128);
							g.DrawString("------", speckX - 10, speckX2, 4);
						} else {
							g.SetColor(30, 30, 30);
							g.DrawString(main.AppData.GetTimeTextUnit(repairTime, true, 1, false, ' '), speckX - 10, speckX2, 4);
						}
					}
				}

				// draw parts
				if (car != null) {
					int divId = -1;
					if (car.id_ == apdat_.save_.ints[30]) {
						divId = apdat_.save_.ints[29];
					} else if (car.id_ == apdat_.save_.ints[32]) {
						divId = apdat_.save_.ints[31];
					}
					if (divId != -1) {
						if (apdat_.characters_[divId].GetTeamId() != 0) {
							divId = -1;
						}
					}
					// The car sits centred between the left box edge and the spec column. A
					// durability circle is drawn behind it unless it is a sample or is being
					// developed.
					int carX = area[9] + (speckX - area[9]) / 2 - 3;
					int carY = rY + TYPE_ENTRY_RACE + 6 - 20 + 14;
					int dir = 4;
					if (!sampleItemInfo && !car.IsDevelop()) {
						apdat_.DrawDuraCircle(g, carX, carY, car.state_ == 5 ? 0 : car.durability_, car.GetSpeck(0, true, true), 1f);
					}
					apdat_.DrawCar(g, carX, carY , new PaintCar(car, dir, 0, 0, 0).SetLoop(loopCounter_), 0, -1);

					// KERS
					if (!sampleItemInfo) {
						int kersX = area[9] + 6;
						DrawNitroButton(g, kersX + 1, area[6] + 5 + 1, car);
						
						// A scrapped car shows a red framed label right-aligned above the specs;
						// otherwise the KERS gauge appears when app flag 1048576 is set.
						if (car.state_ == 5) {
							g.PushFont(8);
							string text = LT("廃車");
							int y = ty;
							int w = g.StringWidth(text);
							int x = speckX - 10 - w;
							g.SetColor(255, 0, 0);
							g.DrawRect2(x-1.5f, y-1.5f, w+3, 11);
							g.SetColor(255, 0, 0);
							g.DrawString(text, x, y);
							g.PopFont();

						} else if (apdat_.Check(1048576)) {
							apdat_.DrawCarKers(g, speckX - 20, area[6] + 7, car, car.kers_, 0f, 0, 0.5f, 0);
						}
					}

					if (type_ == TYPE_RACE_MACHINE) {	// entry
						// The entry estimate is drawn while touch 1 is held or nothing is being
						// touched.
						if (view_.CheckTouch(1) || !view_.IsTouch()) {
							DrawEntryEstimate(g, carX, carY - 25, entry_, team_, group_, car, true, true);
						}
					}
				}

				// These give the size of the parts strip. Eight slots of `partsSize` are spaced
				// `partsSize`+1 apart, and `frameH` is the strip's total width, used to centre it.
				// For a scale of 50, the size is 16, the spacing 17, and the width 16+7×17 = 135.
				int partsNum = 8, partsScale = TYPE_DUMMY5, partsSize = 32 * partsScale / 100;
				int frameW = partsSize + 1, frameH = partsSize + frameW * (partsNum - 1);
				int heightItemNum = partsSize;
				int partsX = area[9] + area[10] / 2 - frameH / 2 - 1;
				int partsY = area[8] - 6 - heightItemNum;
				if (car != null) {
					int[] equipCategory = car.GetEquipCategory();
					int eCnt = 0;
					for (int i = 0; i < partsNum; i++) {
						int iX = partsX + i * frameW;
						int iY = partsY;

						// Slots past the car's part limit show a locked frame. Slots within the
						// limit are dimmed through blend mode 3 when the car is scrapped or being
						// developed.
						bool frameFlag            = i < car.GetPartsMax();
						bool parsFlag             = frameFlag && (car.state_ != 5 && !car.IsDevelop());

						if (frameFlag) {
							if (parsFlag == false) { g.PushBlendMode(3, 0); }
							apdat_.DrawIcon(g, iX, iY, car.parts_[i], true, false, partsScale);
							if (car.parts_[i] != null && car.parts_[i].HasLevel()) {
								float levelScale = partsScale / 50f;
								g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
								apdat_.DrawSebIconLevel(g, iX, iY + 16f * levelScale - 6f - 1f, car.parts_[i].GetRare(), 0);
								apdat_.DrawNumImage(g, 82, car.parts_[i].level_, iX + 7, iY + 16f * levelScale - 6f, 0, 0);
								g.PopMatrix();
							}
							if (parsFlag == false) { g.PopBlendMode(); }
						} else {
							g.PushMatrix(Matrix.ScaleTemporary(partsScale / 100f, partsScale / 100f, 0f, 0f));
							apdat_.resCom_.DrawSeb(g, iX, iY, 69, 2);
							g.PopMatrix();
						}

						if (!frameFlag) continue;
						// An empty slot with an equip category shows a category hint, where
						// categories 1, 2, 0 and 4 map to sprite frames 0, 2, 1 and 4.
						if (equipCategory[i] != -1 && car.parts_[i] == null) {
							int type = -1;
							if (equipCategory[i] == 1) {
								type = 0;
							} else if (equipCategory[i] == 2) {
								type = 2;
							} else if (equipCategory[i] == 0) {
								type = 1;
							} else if (equipCategory[i] == 4) {
								type = 4;
							}
							apdat_.resGame_.DrawSeb(g, iX, iY, 87, type);
						}
						if (sampleItemInfo) continue;
						// Empty slots that can change get a marker that bobs one pixel every 20
						// ticks. Only the first such slot gets the touch guide, which `eCnt`
						// tracks.
						if (car.parts_[i] == null && parsFlag) {
							bool fillFrame = car.IsPartsChangePossible(i);
							if (fillFrame) {
								apdat_.resGame_.DrawSeb(g, iX+1, iY + 21 + loopCounter_ / 20 % 2, 88);
								if (eCnt == 0 && apdat_.IsTouchGuideVisible(16)) {
									apdat_.DrawTouchGuide(g, iX + partsSize / 2, iY + 5, 2);
								}
								eCnt ++;
							}
						}
						// Touchable slots register id 1376256 combined with the slot index.
						if (parsFlag || (car.parts_[i] != null)) {
							GameView.AddTouch(g, 3, iX, iY, partsSize, partsSize, 1376256 | i, TouchOption.Create(2048).Keys(33554432));
						}
					}
				}

				if (type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT) {
					// For entry selection, an unqualified car flashes a red balloon, shown for 20
					// frames and hidden for 20. Fame entries whose car type already has a record
					// get a different message.
					if (!entry_.CheckQualification(car) && frame_ / 20 % 2 == 0) {
						string text = string.Empty;
						if (entry_.Check(128L) && car.GetData().fameRecord_ != null) {
							text = LT("この車種は殿堂入り済みです");
						} else {
							text = "出場資格を満たしていません";
						}
						Balloon balloon = new Balloon(text, Graphics.GetColorOfRGB(255, 0, 0));
						balloon.SetTail(false);
						balloon.Draw(g, 120, area[6] + 16);
					}
				}

				g.PopFont();

			} else {	// scrollValue_ == 2

				// Page 2 shows the car type's name, body style, explanation and feature skill,
				// next to a car sprite.
				int propertyY = area[6] + 9 + 3;

				CarData carData = car.GetData();
				int offsetX = area[9] + 7;
				int width = area[7] - 3 - offsetX;

				g.PushFont(10);

				int interval = 12;
				rY = propertyY;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LT("車種      : <0>", carData.name_), offsetX, rY);
				rY += interval;
				g.DrawString(LT("ﾎﾞﾃﾞｨｽﾀｲﾙ : <0>", carData.GetBodyStyle().name_), offsetX, rY);
				rY += interval * 2 - 5;
				TextLayout.Draw(g, carData.GetExplain(), offsetX, rY, width, area[8] - rY, Graphics.GetColorOfRGB(60, 100, 200), 3, 17);

				PaintCar paintCar = new PaintCar(car, 4, 0, 0, 0);
				PaintChara paintChara = new PaintChara();
				// The first group with a driver provides the character painted in the car; if
				// there is none, an empty `PaintChara` is used.
				foreach (Group group in apdat_.groups_) {
					int divIndex = group.GetDriverId();
					if (divIndex != -1) {
						paintChara = new PaintChara(apdat_.characters_[divIndex], -1, -1, 0, -1);
						break;
					}
				}
				int carX = area[9] + TYPE_EVOLUTION_WINDOW;
				apdat_.DrawCar(g, carX, propertyY + 20, paintCar.SetLoop(loopCounter_), paintChara, 0, -1);

				SkillData skillData = apdat_.skillData_[car.GetData().feature_];
				rY = rY + interval * 5 - 3;
				g.DrawString(LT("特性 : <0>", skillData.name_), offsetX, rY);
				rY += interval;
				TextLayout.Draw(g, TextLayout.RemovePositionTag(skillData.explain_), offsetX, rY, width, area[8] - rY, Graphics.GetColorOfRGB(60, 100, 200), 3, 17);

				g.PopFont();

			}

			if (type_ == TYPE_GARAGE || type_ == TYPE_MODELCAR_INFO) {
				if (car != null) {
					// Scroll arrows for switching spec pages appear only on the garage and
					// model-info screens.
					DrawScroll(g, area, 3, 1, 0, scrollValue_, 131072);
				}
			}

				
			// draw command
			rY = GetBoxFooterY(area[8]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
	
			if (car.IsDevelop()) {
				int groupId = apdat_.GetCarGroup(car);
				// A car under development shows its group's mechanic progress as a percentage.
				int rate = apdat_.groups_[groupId].mecTime_ * 100 / apdat_.groups_[groupId].mecMaxTime_;
				g.DrawString(LT("", rate), TYPE_PARTS_INFO, rY + 10, 2);
			} else if (type_ == TYPE_PARKING_SELECT) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				int[] A = DrawCommand(g, LT("展示する"), TYPE_PARTS_INFO, rY + 10, 2, true, 10, true);
				GameView.AddTouch(g, 2, A[0], A[1], A[2], A[3]);
			} else if (car.state_ == 4 || car.state_ == 6) {
				Group group = apdat_.groups_[apdat_.GetWorkCarGroup(car)];
				long timeMax = 0;
				int medal = group.GetMecWorkSkipMedal();

				if (car.state_ == 4) {
					timeMax = car.GetAnalysisProgressMax();
				} else if (car.state_ == 6) {
					timeMax = car.GetEvolutionTime();
				}

				// Analysis (state 4) and evolution (state 6) show progress as a percentage of each
				// one's maximum time. Two buttons follow, finishing early for medals or
				// cancelling, sharing touch id 917504 combined with the index and highlighted by
				// `value3_`.
				int rate = (int)(group.mecProgress_ * 100f / timeMax);
				apdat_.DrawChara(g, 125, rY + TYPE_TUNE_PARTS, 14, 4 + loopCounter_ / 8 % 2, apdat_.characters_[group.GetMainTalkChara()], 0, -1);

				if (car.state_ == 4) {
					Balloon balloon = new Balloon(LT("", rate), -15972869);
					balloon.Draw(g, TYPE_PARTS_INFO, rY + 12);
				} else if (car.state_ == 6) {
					Balloon balloon = new Balloon(LT("", rate), -15972869);
					balloon.Draw(g, TYPE_PARTS_INFO, rY + 12);
				}
				
				rY += 20;
				for (int i = 0; i < 2; i++) {
					int[] b = apdat_.GetEvenlyDivisionArea(area[9] + 10, area[7] - 10, 10, i, 2, true);
					if (i == 0) {
						int[] A = DrawCommandMedal(g, b[2], rY, medal, LT("で完了"), 1, 2, i == value3_);
						GameView.AddTouch(g, 2, A[0], A[1], A[2], A[3], 917504 | i);
					} else {
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						int[] A = DrawCommand(g, LT("中止する"), b[0] + (b[1] - b[0]) / 2, rY, 2, i == value3_, 5, i == value3_);
						GameView.AddTouch(g, 2, A[0], A[1], A[2], A[3], 917504 | i);
					}
				}

			} else if (type_ == TYPE_GARAGE) {
				rY = area[8];
				// Garage, race-machine and fame-select screens draw their commands through the
				// swipe box below the window box.
				swipeBox_.Draw(g, area[3], rY, area[4], area[2] - rY - 1, GarageCommandRender);
			} else if (type_ == TYPE_RACE_MACHINE || type_ == TYPE_FAME_CAR_SELECT) {
				rY = area[8];
				swipeBox_.Draw(g, area[3], rY, area[4], area[2] - rY - 1, GarageCommandRender);
			} else if (type_ == TYPE_REPAIR_CAR) {
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				int[] A = DrawCommand(g, LT("修理する"), TYPE_PARTS_INFO, rY, 2, true, 10, true);
				GameView.AddTouch(g, 2, A[0], A[1], A[2], A[3]);
			}		
			
		}
	}
}
