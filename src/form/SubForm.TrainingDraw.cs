/*
 * Draws the training and level-up screen for one driver, choosing what to show from mode_ (0 picks
 * a training from a scrolling list, 1 plays the training animation, 2 shows the outcome) and from
 * type_ (training or level-up). TYPE_TRAINING_Draw reads shared state (select_, list1_, frame_,
 * value2_, value3_, trainingBigBonus_, trainingCheer_, list2_) that other code must set before
 * each mode is drawn. It picks a body sprite and frame for the driver with the help of
 * GetTainingMaxFrame and GetTrainingEndInfo, then draws the list or progress text, the outcome
 * message and the six-stat grid. In mode 2 it also animates each stat change.
 */
using System;

using UnityEngine;

using kairo;
using kairo.unity;
using kairo.unity.surface;
using kairo.unity.graph;
using kairo.unity.util;
using kairo.unity.ui;

using game;
using game.paint;

using data;

using surface;

using main;

namespace form
{
public partial class SubForm : MyFormBase, java.lang.JRunnable
{
	/// <summary>
	/// Runs every frame and derives all animation timing from frame_ (ticks since the current mode
	/// began) and loopCounter_. It draws through g and registers touch areas, and it changes no
	/// persistent state.
	/// </summary>
	private void TYPE_TRAINING_Draw(kairo.unity.ui.Graphics g)
	{
		int[] dimension;
		if (type_ == TYPE_TRAINING) {
			dimension = DrawWindow(g, 218, TYPE_ASSIGN_CHANGE, MyFormBase.LT("訓練"), 8, 24, TYPE_TUNE_MACHINE, TYPE_DEVELOPED_PARTS, page_, list3_.Length, 0, 0);
		} else {
			dimension = DrawWindow(g, 218, TYPE_ASSIGN_CHANGE, MyFormBase.LT("レベルアップ"), 8, 24, TYPE_TUNE_MACHINE, 4);
		}
		int y = GetBoxHeaderY(dimension[6]);
		int x2 = dimension[7] - 10;
		int x3 = dimension[9] + 55;
		TrainingData gimage = null;
		// Outside mode 0 the graphic follows training_, not the list cursor. In mode 0 the bound
		// check keeps select_ from indexing past list1_.
		if (mode_ != 0) {
			gimage = training_;
		} else if (select_ < list1_.Length) {
			gimage = apdat_.trainingData_[list1_[select_]];
		}
		g.SetColor(60, 100, 200);
		if (mode_ == 0) {
			int w = x3 - 37;
			int ay = y - 10;
			apdat_.resGame_.DrawSeb(g, (float)w, (float)ay, 100);
			if (chara_.energy_ < chara_.GetEnergyMax()) {
				// Seconds left until the next energy point: heal interval minus time elapsed since
				// energyHealTime_, in milliseconds, divided by 1000. For example, a 300000 ms
				// interval with 125000 ms elapsed gives 175, drawn as "55" with a minutes part of
				// 2.
				long time = (chara_.GetEnergyHealTime() - (AppData.GetTimeMillis() - chara_.energyHealTime_)) / 1000;
				apdat_.DrawNumImage(g, TYPE_MATCHRACE_RESULT, MyFormBase.Format(time % 60, 2, '0'), (float)(w + 25), (float)(ay + 3), 0, 4);
				// The minutes digit and its separator are drawn only when at least one full minute
				// remains, so short waits show seconds alone.
				if (time / 60 > 0) {
					apdat_.resCom_.DrawSebAnchor(g, (float)(w + 14), (float)(ay + 3), TYPE_MATCHRACE_RESULT, 10, 4);
					apdat_.DrawNumImage(g, TYPE_MATCHRACE_RESULT, time / 60, (float)(w + 9), (float)(ay + 3), 0, 4);
				}
			} else {
				apdat_.resGame_.DrawSeb(g, (float)(w + 6), (float)(ay + 3), 101);
			}
			int right = x3 + TYPE_GIFT;
			int x4 = x3 - 3;
			int width1 = right - x3 + 5;
			int y1 = y - 3;
			int height = apdat_.resGame_.seb[TYPE_MATCHRACE_LOG].GetBoundingRect()[3];
			// Three-slice bar: a left cap, a middle piece repeated across width1 - 10, and a right
			// cap at the far end. Touch highlighting fills the same rectangle.
			apdat_.resGame_.DrawSeb(g, (float)x4, (float)y1, TYPE_MATCHRACE_LOG, 0);
			apdat_.DrawSebRepeat(g, apdat_.resGame_, (float)(x4 + 5), (float)y1, TYPE_MATCHRACE_LOG, 1, (float)(width1 - 10));
			apdat_.resGame_.DrawSeb(g, (float)(x4 + width1 - 5), (float)y1, TYPE_MATCHRACE_LOG, 2);
			g.DrawString(MyFormBase.LT("気力"), (float)x3, (float)y);
			int x5 = x3 + 50;
			g.SetColor(30, 30, 30);
			g.DrawString((long)chara_.energy_, (float)x5, (float)y, 4);
			if (gimage != null) {
				x5 += 4;
				g.SetColor(255, 0, 0);
				g.DrawString("-" + gimage.stamina_, (float)x5, (float)y);
			}
			// The energy refill button and its touch area, id 1310720, exist only while energy is
			// below max. At full energy nothing can be tapped here.
			if (chara_.energy_ < chara_.GetEnergyMax()) {
				apdat_.resCom_.DrawSebAnchor(g, (float)right, (float)(y + 6), TYPE_CHINDON, 1, TYPE_TUNE_MACHINE_LIST);
				if (view_.CheckTouch(3, 1310720)) {
					g.SetColor(255, 255, 255, TYPE_MATCHRACE_RESULT);
					g.FillRect((float)x4, (float)y1, (float)width1, (float)height);
				}
				GameView.AddTouch(g, 3, x4, y1, width1, height, 1310720, TouchOption.Create().Keys(33554432));
			}
			g.SetColor(30, 30, 30);
			g.DrawString(MyFormBase.LT("費用"), (float)x2, (float)y, 4);
		} else {
			g.DrawString(chara_.name_, 120, (float)y, 2);
		}
		y = dimension[6] + 10;
		int x1 = dimension[9] + 10 + 24;
		bool flag1 = false;
		// flag1 marks trainings with animation_ 4, which draw the driver inside a car instead of
		// standing.
		if (mode_ != 0 && type_ == TYPE_TRAINING) {
			if (apdat_.trainingData_[list1_[select_]].animation_ == 4) {
				flag1 = true;
			}
		}
		int num1 = 1;
		int frame = apdat_.GetBodyFrame(1, loopCounter_);
		if (mode_ == 1) {
			TrainingData trainingData1 = null;
			if (type_ == TYPE_TRAINING) {
				trainingData1 = apdat_.trainingData_[list1_[select_]];
			}
			int num2 = 0;
			if (trainingData1 != null) {
				num2 = trainingData1.animation_;
				if (trainingData1.GetSeb() != -1) {
					num1 = trainingData1.GetSeb();
				}
			}
			// num3 is the ticks per sprite frame from BODY_PARAMS, and num4 is the usable frame
			// count, so frame advances once every num3 ticks starting at frame 1.
			int num3 = AppData.BODY_PARAMS[num1][1];
			bool flag2 = true;
			int num4 = GetTainingMaxFrame(num1, ref flag2);
			if (flag2) {
				frame = (1 + frame_ / num3) % num4;
			} else {
				// Non-looping sprites stop on their last usable frame instead of wrapping to frame
				// 0.
				frame = 1 + frame_ / num3;
				if (num4 - 1 < frame) {
					frame = num4 - 1;
				}
			}
			// num5 is one full cycle in ticks, rounded down to the largest whole number of cycles
			// within 40 ticks (or kept when between 41 and 50). For example, a 12-tick cycle gives
			// 36. From that tick on the pose resets to frame 0.
			int num5 = num4 * num3;
			if (num5 > 40) {
				num5 = 50 / num5 * num5;
			} else {
				num5 = 40 / num5 * num5;
			}
			if (num5 <= frame_) {
				frame = 0;
			}
		}
		if (mode_ == 2) {
			TrainingData trainingData2 = null;
			if (type_ == TYPE_TRAINING) {
				trainingData2 = apdat_.trainingData_[list1_[select_]];
			}
			int type = 0;
			// Outcome type: 0 is a normal result, 1 a big bonus or any level-up, 2 a failure (no
			// gain on a training that costs money). The failure test comes later, so it overrides
			// the bonus.
			if (trainingBigBonus_ || type_ == TYPE_LEVELUP) {
				type = 1;
			}
			if (trainingData2 != null && value2_ <= 0 && trainingData2.cost_ >= 0) {
				type = 2;
			}
			int[] trainingEndInfo = GetTrainingEndInfo(trainingData2, type);
			if (trainingEndInfo != null) {
				num1 = trainingEndInfo[0];
				int num2 = trainingEndInfo[1];
				int num3 = trainingEndInfo[2];
				// An end pose toggles between its two frames every 12 ticks. When both entries are
				// equal it holds still.
				frame = frame_ / 12 % 2 == 0 ? num2 : num3;
			} else {
				// Fallback poses keyed on animation_ 0–3, used when GetTrainingEndInfo gives no
				// sprite-specific end frames.
				int num2 = 0;
				if (trainingData2 != null) {
					num2 = trainingData2.animation_;
				}
				if (num2 == 0) {
					num1 = 18;
				} else if (num2 == 1) {
					num1 = TYPE_DEVCAR_GROUP;
				} else if (num2 == 2) {
					num1 = 21;
				} else if (num2 == 3) {
					num1 = 20;
				}
				frame = 0;
				if (trainingBigBonus_ || type_ == TYPE_LEVELUP) {
					num1 = 3;
					if (num2 == 0) {
						num1 = TYPE_EMPROY_GROUP;
					} else if (num2 == 1) {
						num1 = TYPE_DEVCAR_GROUP;
					} else if (num2 == 2) {
						num1 = 50;
					} else if (num2 == 3) {
						num1 = TYPE_TALENT_MENU;
					}
					// Adding 1 before the % 2 flips the phase relative to the failure branch
					// below, so bonus and failure poses alternate out of step.
					frame = (1 + apdat_.GetBodyFrame(num1, frame_ - 4)) % 2;
				}
				if (trainingData2 != null && value2_ <= 0 && trainingData2.cost_ >= 0) {
					num1 = 4;
					if (num2 == 0) {
						num1 = TYPE_EVOLUTION_GROUP;
					} else if (num2 == 1) {
						num1 = TYPE_TUNEUP_GROUP;
					} else if (num2 == 2) {
						num1 = TYPE_RACE_MACHINE;
					} else if (num2 == 3) {
						num1 = TYPE_RESEARCH_GROUP;
					}
					frame = (0 + apdat_.GetBodyFrame(num1, frame_ - 4)) % 2;
				}
			}
		}
		int x6 = x1;
		int y2 = y + 64 + 5;
		int num6 = 0;
		if (mode_ != 0 && type_ == TYPE_TRAINING) {
			TrainingData trainingData3 = apdat_.trainingData_[list1_[select_]];
			if (trainingData3.animation_ == 12) {
				num6 = 1;
			}
		}
		// Backdrop sprite 11 uses variant 1 only for trainings with animation_ 12, matching the
		// extra effect drawn over the driver later.
		apdat_.resGame_.DrawSeb(g, (float)(dimension[9] + 10), (float)y, 11, num6);
		// The companion's pose mirrors the driver's: 10 when num1 is 3 (bonus) and 4 when num1 is
		// 4 (failure), each derived from frame_ - 4 like the driver's. The driver then shifts 7 px
		// left to make room.
		if (trainingCheer_ != null) {
			TrainingData trainingData3 = apdat_.trainingData_[list1_[select_]];
			int anim = TYPE_GROUPINFO;
			int i1 = apdat_.GetBodyFrame(anim, frame_);
			if (num1 == 3) {
				anim = 10;
				i1 = (1 + apdat_.GetBodyFrame(anim, frame_ - 4)) % 2;
			}
			if (num1 == 4) {
				anim = 4;
				i1 = (0 + apdat_.GetBodyFrame(anim, frame_ - 4)) % 2;
			}
			apdat_.DrawChara(g, dimension[9] + TYPE_MACINE_MENU, y2 - 5, anim, i1, trainingCheer_, 0, -1);
			x6 -= 7;
		}
		if (type_ == TYPE_TRAINING && mode_ != 0) {
			TrainingData trainingData3 = apdat_.trainingData_[list1_[select_]];
			int[] baseOffset = trainingData3.GetOffset();
			x6 += baseOffset[0];
			// Per-training offset: [0] moves the driver horizontally, and [1] minus [2] gives the
			// net vertical shift.
			y2 = y2 + baseOffset[1] - baseOffset[2];
		}
		if (type_ == TYPE_TRAINING) {
			int y3 = y + 64 + 5 - 37;
			int num7 = chara_.energy_;
			if (mode_ == 1 || mode_ == 2) {
				TrainingData trainingData4 = apdat_.trainingData_[list1_[select_]];
				if (mode_ == 1) {
					// The gauge eases over 30 ticks from current energy down to energy minus
					// stamina_, and mode 2 shows the end value directly. Both compute the drop
					// from energy_ themselves, so energy_ is read as the amount before the
					// training.
					num7 = Graph.Easing(chara_.energy_, chara_.energy_ - trainingData4.stamina_, 30, frame_, 0);
				} else {
					num7 = chara_.energy_ - trainingData4.stamina_;
				}
			}
			apdat_.DrawEnergyGauge(g, x1, y3, num7, chara_.GetEnergyMax(), 0.5f);
		}
		// The car path is skipped on failure (num1 4), so a failed car training shows the standing
		// failure pose instead.
		if (flag1 && num1 != 4) {
			int animFrame = 1;
			// The car animates in stages: frame 1 until tick 31, frame 2 until 36, then 3, and
			// always 3 once the result is shown.
			if (frame_ >= 36) {
				animFrame = 3;
			} else if (frame_ >= 31) {
				animFrame = 2;
			}
			if (mode_ == 2) {
				animFrame = 3;
			}
			int bodyType = 0;
			if (chara_.useAuraType_ != 0) {
				bodyType = 8;
			}
			// num1 is reused here as the in-car driver pose, 5 for the bonus pose on its second
			// frame and 2 otherwise.
			if (num1 == 3 && frame == 1) {
				num1 = 5;
			} else {
				num1 = 2;
			}
			apdat_.DrawCar(g, x6, y2, new PaintCar(apdat_.carData_[0], animFrame, -1, -1, false, 0, 0, 0, 0).SetLoop(loopCounter_), new PaintChara(chara_, num1, -1, bodyType, -1), 0, -1);
		} else {
			TrainingData trainingData3 = null;
			if (type_ == TYPE_TRAINING && mode_ != 0) {
				trainingData3 = apdat_.trainingData_[list1_[select_]];
			}
			int bodyType = 0;
			if (chara_.useAuraType_ != 0) {
				bodyType = 8;
			}
			apdat_.DrawChara(g, x6, y2, num1, frame, chara_, bodyType, -1);
		}
		if (mode_ == 1) {
			// The mode 1 DrawFukidashi appears only for the first 30 ticks and never while an aura
			// body is used.
			if (chara_.useAuraType_ == 0 && frame_ < 30) {
				apdat_.DrawFukidashi(g, x6, y2 - 35, 22, frame_, 1);
			}
		}
		if (mode_ == 2) {
			if (trainingBigBonus_) {
				apdat_.DrawFukidashi(g, x6, y2 - 35, 0, frame_, 1);
			}
		}
		if (mode_ != 0 && type_ == TYPE_TRAINING) {
			TrainingData trainingData5 = apdat_.trainingData_[list1_[select_]];
			if (trainingData5.animation_ == 12) {
				apdat_.resGame_.DrawSeb(g, (float)x6, (float)y2, TYPE_TECH_UPGRADE, loopCounter_ / 4 % 6);
			}
		}
		x1 = dimension[9] + TYPE_SPONSOR_PAY;
		if (mode_ == 0 && type_ == TYPE_TRAINING) {
			y += 1;
			// Five 16 px rows are visible starting at scrollValue_. Each row's touch id ORs its
			// index into 131072, so the handler can recover which row was tapped.
			DrawScroll(g, dimension, list1_.Length, 5, 0, 131072);
			int y5 = y;
			g.PushFont(10);
			for (int idx = scrollValue_; idx < scrollValue_ + 5; idx++) {
				if (idx >= list1_.Length) {
					break;
				}
				TrainingData data1 = null;
				if (list1_[idx] != -1) {
					data1 = apdat_.trainingData_[list1_[idx]];
				}
				if (select_ == idx) {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, TYPE_FRIENDAUB_EDIT, 0));
					g.FillRect((float)(x1 - 1), (float)(y - 2), (float)(dimension[7] - 10 - x1 + 1), 16);
				}
				GameView.AddTouch(g, 11, x1 - 1, y - 2, dimension[7] - 10 - x1 + 1, 16, 131072 | idx, data1 != null ? TouchOption.Create(16) : null);
				if (data1 != null) {
					// A row is greyed when the driver can't pay its cost or lacks the energy, and
					// reward trainings (negative cost) are also greyed when chara_.Check(8) holds.
					bool isNg = !apdat_.CheckMoney(data1.GetCost(chara_)) || chara_.energy_ < data1.stamina_;
					if (data1.cost_ < 0 && chara_.Check(8)) {
						isNg = true;
					}
					g.SetColor(30, 30, 30);
					if (isNg) {
						g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
					}
					g.DrawText(data1.name_, (float)x1, (float)(y + 1), 70, 0);
					if (data1.cost_ < 0) {
						if (!isNg) g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
						// Negative costs are earnings, so they are negated and shown with "+", in
						// blue unless the row is greyed.
						g.DrawString("+" + MyFormBase.YEN((long)(-data1.GetCost(chara_))), (float)(dimension[7] - 10), (float)(y + 1), 4);
					} else {
						g.DrawString(MyFormBase.YEN((long)data1.GetCost(chara_)), (float)(dimension[7] - 10), (float)(y + 1), 4);
					}
				}
				if (select_ == idx) {
					apdat_.resCom_.seb[0].Draw(g, (float)(dimension[7] - 5), (float)(y + 6), apdat_.resCom_.img, -1);
				}
				y += 16;
			}
			g.PopFont();
			// A second pass draws the "new" badges after the font is popped, so every badge sits
			// on top of all row highlights.
			y = y5;
			for (int idx = scrollValue_; idx < scrollValue_ + 5; idx++) {
				if (idx >= list1_.Length) {
					break;
				}
				if (list1_[idx] != -1) {
					TrainingData data1 = apdat_.trainingData_[list1_[idx]];
					if (data1.new_) {
						apdat_.DrawNew(g, x1 - 6, y - 4, 0, 0.67f);
					}
				}
				y += 16;
			}
		} else if (mode_ == 1) {
			int x8 = x1 + (dimension[7] - 10 - x1) / 2;
			string text = string.Empty;
			if (type_ == TYPE_TRAINING) {
				text = MyFormBase.LT("<0>中", apdat_.trainingData_[list1_[select_]].name_);
			} else {
				text = MyFormBase.LT("レベルアップ中");
			}
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(text, (float)x8, (float)(y + 20), 2);
			if (frame_ < 40) {
				// The progress gauge fills over 30 ticks and disappears from tick 40 on.
				apdat_.DrawSebGauge(g, x8 - 40, y + 50, TYPE_COMPOSE_EXECUTE, TYPE_FRIEND_GIFT, frame_, 30, 0, 3);
			}
			GameView.AddTouch(4);
		} else if (mode_ == 2) {
			int x8 = x1 + (dimension[7] - 10 - x1) / 2;
			if (type_ == TYPE_TRAINING) {
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(MyFormBase.LT("<0>中", apdat_.trainingData_[list1_[select_]].name_), (float)x8, (float)(y + 20), 2);
			} else if (type_ == TYPE_LEVELUP) {
				// Level-up text runs in two stages: the in-progress and done lines until tick 40,
				// nothing from 40 to 51, then the new level and energy note from tick 52.
				if (frame_ < 40) {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("レベルアップ中"), (float)x8, (float)(y + 20), 2);
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(MyFormBase.LT("完了"), (float)x8, (float)(y + 50), 2);
				} else if (frame_ >= 52) {
					y += 20;
					y += 6;
					int[] item = (int[])ary1_.ElementAt(page_);
					g.SetColor(30, 30, 30);
					// item[1] of the page's ary1_ entry is added to level_ for the shown level, so
					// level_ itself still holds the old value here.
					g.DrawString(MyFormBase.LT("Lv.<0>にｱｯﾌﾟ!!", (long)(chara_.level_ + item[1])), (float)x8, (float)y, 2);
					if (chara_.energy_ < chara_.GetEnergyMax()) {
						g.DrawString(MyFormBase.LT("気力も回復しました"), (float)x8, (float)(y + 16 + 2), 2);
					}
				}
				apdat_.resCom_.DrawSeb(g, (float)x6, (float)(y2 - 30 - Graph.Easing(0, 20, 10, frame_, 50)), TYPE_MEMBERLIST);
			}
			GameView.AddTouch(4);
		}
		if (type_ == TYPE_TRAINING) {
			// The outcome line appears from tick 43 of mode 1 and stays through mode 2. In mode 1
			// it rises into a 12 px clipped strip as frame_ passes 46, so it is hidden until it
			// slides into view.
			if (mode_ == 2 || (mode_ == 1 && frame_ >= 43)) {
				TrainingData trainingData3 = apdat_.trainingData_[list1_[select_]];
				int ay = y + 50;
				if (mode_ == 1) {
					int animFrame = frame_ - 46;
					ay = ay + 12 - AppData.ClampMax(animFrame, 12);
				}
				g.SetClip(0, y + 50, 240, 12);
				int x8 = x1 + (dimension[7] - 10 - x1) / 2;
				// Outcome priority: a reward amount (from value3_) first, then big success, then
				// failure, and otherwise plain completion.
				if (trainingData3.cost_ < 0) {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("報酬 <0>", MyFormBase.YEN((long)value3_)), (float)x8, (float)ay, 2);
				} else if (trainingBigBonus_) {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
					g.DrawString(MyFormBase.LT("大成功!!"), (float)x8, (float)ay, 2);
				} else if (value2_ <= 0 && trainingData3.cost_ >= 0) {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("失敗…"), (float)x8, (float)ay, 2);
				} else {
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawString(MyFormBase.LT("完了"), (float)x8, (float)ay, 2);
				}
				g.ClearClip();
			}
		}
		y = dimension[2] - 32 - 1;
		int[] upStatus = null;
		if (mode_ == 0 && type_ == TYPE_TRAINING) {
			// Gain previews are computed only for a real list entry. Entries of -1 in list1_ have
			// no training data.
			if (select_ < list1_.Length && list1_[select_] != -1) {
				TrainingData trainingData3 = apdat_.trainingData_[list1_[select_]];
				upStatus = apdat_.GetTrainingUpStatusTest(trainingData3, chara_);
			}
		}
		// Six stats fill two rows of three, each 16 px tall, and TRAINING_TO_STATUS maps the grid
		// slot to the status index.
		for (int i = 0; i < 6; i++) {
			int statusIdx = TrainingData.TRAINING_TO_STATUS[i];
			int[] area = apdat_.GetEvenlyDivisionArea(dimension[9] + 2, dimension[7], 10, i % 3, 3, true);
			int y4 = y + (i / 3) * 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
			kairo.unity.ui.Font font = g.GetFont((kairo.unity.ui.Font)null);
			int size = font.GetSize();
			int num8 = 0;
			int num9 = 0;
			// English text uses a 10 pt font, moves the label down 2 px and moves the number 4 px
			// right to fit.
			if (MyFormBase.En()) {
				num9 = 4;
				num8 = 2;
				g.PushFont(10);
			}
			g.DrawText(Character.STATUSNAME[statusIdx], (float)area[0], (float)(y4 + num8), 28, 0);
			if (MyFormBase.En()) {
				g.PopFont();
			}
			if (mode_ == 0 && type_ == TYPE_TRAINING) {
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				apdat_.DrawNumImage(g, TYPE_OFFER, (long)chara_.GetStatus(statusIdx), (float)(area[1] - 10 + num9), (float)(y4 + 2), 0, 4);
				if (upStatus != null) {
					int param = upStatus[statusIdx];
					if (param != 0) {
						// The arrow count grows with the size of the change: 1–3 gives one arrow,
						// 4–6 two, 7–9 three, and 10 or more four.
						int abs = Math.Abs(param);
						int num11 = 0;
						if (abs >= 1) {
							num11++;
						}
						if (abs >= 4) {
							num11++;
						}
						if (abs >= 7) {
							num11++;
						}
						if (abs >= 10) {
							num11++;
						}
						if (num11 > 0) {
							g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0, 0));
							// The arrows form a grid at 0.67 scale with num13 columns and num12
							// rows. For example, 3 arrows use 2×2 and take the slots at (0,0),
							// (6,0) and (0,6) before the -2.5 vertical shift.
							int num12 = num11 <= 2 ? 1 : 2;
							int num13 = num11 == 1 ? 1 : 2;
							for (int num14 = 0; num14 < num11; num14++) {
								float x9 = area[1] - 8 + num9;
								float y5 = y4 + 2.5f;
								if (num13 == 2) {
									x9 += 6 * (num14 % 2);
								}
								if (num12 == 2) {
									y5 += -2.5f + 6 * (num14 / 2);
								}
								apdat_.resCom_.DrawSeb(g, x9, y5, 181, param > 0 ? 1 : 0);
							}
							g.PopMatrix();
						}
					}
				}
			} else if (mode_ == 2) {
				int num15 = list2_[statusIdx];
				if (num15 != 0) {
					// The raw gain in list2_ is applied briefly to status_ to measure the change
					// in GetStatus, then the old value is restored. The shown delta is therefore
					// the effective change, and status_ stays unmodified.
					int old = chara_.status_[statusIdx];
					int num16 = chara_.GetStatus(statusIdx);
					chara_.status_[statusIdx] += num15;
					num15 = chara_.GetStatus(statusIdx) - num16;
					chara_.status_[statusIdx] = old;
				}
				int num17 = frame_ - 13;
				if (num17 >= 0) {
					// The delta blinks: it shows for ticks 0–9 and 21–39, counted from frame_ 13.
					if (num17 < 10 || (20 < num17 && num17 < 40)) {
						if (num15 < 0) {
							g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
							g.DrawString(java.lang.JString.ValueOf(num15), (float)(area[1] - 10), (float)y4, 4);
						} else if (num15 > 0) {
							g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
							g.DrawString("+" + num15, (float)(area[1] - 10), (float)y4, 4);
						}
					}
					// Unchanged stats reappear after tick 39. Changed stats return after tick 44
					// as the new value, drawn in a sign-specific digit style, sliding up 12 px
					// into a clipped row over 12 ticks.
					if (num15 == 0) {
						if (39 < num17) {
							apdat_.DrawNumImage(g, TYPE_OFFER, (long)(chara_.GetStatus(statusIdx) + num15), (float)(area[1] - 10 + num9), (float)(y4 + 2), 0, 4);
						}
					} else if (44 < num17) {
						g.ClipRect(0, y4, 240, 12, true);
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
						int num18 = TYPE_OFFER;
						if (num15 > 0) {
							num18 = TYPE_ENTRY_MENU;
						} else if (num15 < 0) {
							num18 = 25;
						}
						apdat_.DrawNumImage(g, num18, (long)(chara_.GetStatus(statusIdx) + num15), (float)(area[1] - 10 + num9), (float)(y4 + 2 + Graph.Easing(12, 0, 12, num17 - 44, 0)), 0, 4);
						g.PopClip();
					}
				}
			}
		}
		y += 16;
		if (mode_ == 2) {
			// After tick 69 a prompt icon blinks, visible for 12 ticks out of every 24.
			if (69 < frame_) {
				int num19 = frame_ - 56;
				if (num19 / 12 % 2 == 0) {
					apdat_.resCom_.DrawSeb(g, (float)(dimension[1] - 12), (float)(dimension[2] - 8), 5, 2);
				}
			}
		}
	}

	/// <summary>
	/// Returns the usable frame count of a body sprite. For certain sprites it drops the last 3
	/// frames, which GetTrainingEndInfo uses as end poses. The method only ever sets loop to false,
	/// so callers must initialise it. Sprites with no matching branch return their full count.
	/// </summary>
	private int GetTainingMaxFrame(int seb, ref bool loop)
	{
		int num = apdat_.resBody_.seb[seb].GetMaxFrame();
		if (seb == 18) {
		} else if (seb == 19) {
		} else if (seb == 21) {
		} else if (seb == 20) {
		} else if (seb == TYPE_ANALYSIS) {
			num -= 3;
		} else if (seb == 64) {
		} else if (seb == TYPE_SPONSOR_PAY) {
			num -= 3;
		} else if (seb == TYPE_DUMMY1) {
			loop = false;
		} else if (seb == TYPE_DEVELOPED_PARTS) {
			num -= 3;
		} else if (seb == TYPE_RECONTRACT) {
		} else if (seb == TYPE_DUMMY2) {
			num -= 3;
		} else if (seb == TYPE_DEVELOPED_MACHINE) {
			num -= 3;
		} else if (seb == TYPE_TUNEUPD_PARTS) {
		} else if (seb == TYPE_TUNEUPD_MACHINE) {
		} else if (seb == TYPE_LEVELUP_MACHINE_PARTS) {
			num -= 3;
		}
		return num;
	}

	/// <summary>
	/// Returns {sprite, frameA, frameB} for a training's end pose, where the caller alternates
	/// frameA and frameB. It returns null for trainings with animation_ 0–3 or no sprite, and the
	/// caller then uses its fallback poses.
	/// </summary>
	private int[] GetTrainingEndInfo(TrainingData training, int type)
	{
		if (training == null) {
			return null;
		}
		int num = 0;
		if (training != null) {
			num = training.animation_;
		}
		if (num == 0) {
			return null;
		}
		if (num == 1) {
			return null;
		}
		if (num == 2) {
			return null;
		}
		if (num == 3) {
			return null;
		}
		int seb = training.GetSeb();
		if (seb < 0) {
			return null;
		}
		int num2 = apdat_.resBody_.seb[seb].GetMaxFrame();
		bool loop = false;
		// An unchanged count means the sprite keeps no trailing end frames, so shared end poses
		// are used. The exceptions are TYPE_TUNEUPD_MACHINE, which gets null, and
		// TYPE_DEVELOPED_PARTS, which gets its own frames 10–12.
		if (GetTainingMaxFrame(seb, ref loop) == num2) {
			if (seb == TYPE_TUNEUPD_MACHINE) {
				return null;
			}
			if (seb == TYPE_DEVELOPED_PARTS) {
				if (type == 0) {
					return new int[]{TYPE_DEVELOPED_PARTS, 10, 10};
				}
				if (type == 1) {
					return new int[]{TYPE_DEVELOPED_PARTS, 10, 11};
				}
				if (type == 2) {
					return new int[]{TYPE_DEVELOPED_PARTS, 10, 12};
				}
			}
			if (type == 0) {
				return new int[]{18, 0, 0};
			}
			if (type == 1) {
				return new int[]{TYPE_EMPROY_GROUP, 0, 1};
			}
			if (type == 2) {
				return new int[]{TYPE_EVOLUTION_GROUP, 0, 1};
			}
		}
		// For trimmed sprites the last three frames are the end poses. With 12 frames the last
		// index is 11, so normal holds 9, bonus alternates 9 and 10, and failure alternates 9 and
		// 11.
		num2--;
		if (type == 0) {
			return new int[]{seb, num2 - 2, num2 - 2};
		}
		if (type == 1) {
			return new int[]{seb, num2 - 2, num2 - 1};
		}
		if (type == 2) {
			return new int[]{seb, num2 - 2, num2};
		}
		return null;
	}
}
}
