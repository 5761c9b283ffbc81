/*
 * Draws two sub-form windows: a group panel shared by several modes, and a car-creation window
 * that compares a sample car with an existing one. Both read form state set elsewhere (type_,
 * page_, value1_, value3_, scrollValue_, mode_, list1_, dataTable_, apdat_). Each first calls
 * DrawWindow and places all content relative to the bounds array it returns. Touch regions are
 * registered with GameView.AddTouch, tagged with constants and, for rows, the item index. Every
 * font, clip, matrix and localize push is popped later in the same method, so the pairs must stay
 * balanced when branches change.
 */
using System;
using System.Collections.Generic;
using data;
using game;
using game.map;
using game.paint;
using game.ui;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.surface;
using surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Picks the group, title, page index (num3) and page count (num2) from type_. Group info
		/// indexes groups_ by value1_ and appends the driver's name. Type 50 maps page_ through
		/// list1_, so only listed groups are paged. Every other type indexes groups_ directly by
		/// page_. In that last branch a type not named there leaves text null.
		/// </summary>
		private void TYPE_GROUPINFO_Draw(Graphics g)
		{
			Group group = null;
			string text = null;
			int num = 4;
			int num2;
			int num3;
			if (type_ == TYPE_GROUPINFO)
			{
				num2 = apdat_.groups_.Length;
				num3 = value1_;
				group = apdat_.groups_[value1_];
				text = group.GetName();
				// A driver_ of -1 means the group has no driver; this check is repeated wherever
				// characters_ is indexed by driver_.
				if (group.driver_ != -1)
				{
					text = text + " - " + apdat_.characters_[group.driver_].name_;
				}
			}
			else if (type_ == 50)
			{
				num2 = list1_.Length;
				num3 = page_;
				group = apdat_.groups_[list1_[page_]];
				text = LT("出場するグループ ");
			}
			else
			{
				group = apdat_.groups_[page_];
				num2 = apdat_.groups_.Length;
				num3 = page_;
				if (type_ == TYPE_RESEARCH_GROUP)
				{
					text = LT("研究するグループ");
				}
				else if (type_ == TYPE_DEVCAR_GROUP)
				{
					text = LT("開発するグループ");
				}
				else if (type_ == TYPE_TUNEUP_GROUP)
				{
					text = LT("改良するグループ");
				}
				else if (type_ == TYPE_EMPROY_GROUP)
				{
					text = LT("配属するグループ");
				}
				else if (type_ == TYPE_EVOLUTION_GROUP)
				{
					text = LT("進化するグループ");
				}
				else if (type_ == TYPE_ANALYSIS_GROUP)
				{
					text = LT("解析するグループ");
				}
			}
			// Base window height is 186, and 18 less for the develop-car picker and type 50,
			// giving 168.
			var num4 = 186;
			if (type_ == TYPE_DEVCAR_GROUP)
			{
				num4 -= 18;
			}
			if (type_ == 50)
			{
				num4 -= 18;
			}
			var num5 = TYPE_TUNE_MACHINE;
			if (type_ == TYPE_GROUPINFO && scrollValue_ == 1)
			{
				num5 = 8;
			}
			if (type_ == TYPE_GROUPINFO)
			{
				// For group info the height also depends on frame_, with num4/10 and num4 as the
				// endpoints (18 and 186 here).
				num4 = Graph.Easing(num4 / 10, num4, 5, frame_, TYPE_COMPOSE_EXECUTE);
			}
			var array = DrawWindow(g, 218, num4, text, 8, 8, num5, num, num3, num2, 0, 0);
			// During the first five frames of group info, only the window is drawn and all
			// contents are skipped.
			if (type_ == TYPE_GROUPINFO
				&& frame_ < 5)
			{
				return;
			}
			if (type_ == TYPE_GROUPINFO)
			{
				DrawScroll(g, array, 2, 1, 0, 131072);
			}
			var num6 = array[9] + 10;
			var num7 = GetBoxHeaderY(array[6]);
			num7 = GetBoxHeaderY(array[6]);
			// From here array[9] and array[7] act as the left and right content edges, array[6] as
			// the top and array[8] as the bottom; num7 is the running y.
			num7 = array[6] + 7;
			// Mechanic pose defaults to body param 8. A busy group uses param 14, whose frame
			// alternates 4 and 5 every BODY_PARAMS[14][1] ticks. mecWork_ 2, the research state in
			// the texts below, uses param 17 and overrides the busy pose.
			int param = 8;
			int num8 = apdat_.GetBodyFrame(8, loopCounter_);
			if (group.CheckWorkOccupy())
			{
				param = 14;
				num8 = 4 + loopCounter_ / AppData.BODY_PARAMS[param][1] % 2;
			}
			if (group.mecWork_ == 2)
			{
				param = 17;
				num8 = apdat_.GetBodyFrame(param, loopCounter_);
			}

			// One slot per possible mechanic plus slot 0 for the driver.
			var num9 = apdat_.GetMechanicMax() + 1;
			for (var i = 0; i < num9; i++)
			{
				// Slots are 27 px apart and centred on x 120; with num9 = 3 they sit at 93, 120
				// and 147.
				var num10 = 120 - (num9 - 1) * 27 / 2 + i * 27;
				var num11 = num7 + 30;
				apdat_.resGame_.DrawSeb(g, num10 + 4, num11, 19, (i == 0) ? 1 : 0);
				if (i == 0)
				{
					var driverId = group.driver_;
					if (driverId != -1)
					{
						apdat_.DrawChara(g, num10, num11, 1, apdat_.GetBodyFrame(1, loopCounter_), apdat_.characters_[driverId], 8, -1);
						if (type_ == 50)
						{
							DrawEntryEstimate(g, num10, num11 - 25, entry_, team_, group, car_, true, false);
						}
					}
				}
				else if (i - 1 < group.mechanic_.Size())
				{
					// mechanic_ holds boxed JInteger character ids, unboxed before indexing
					// characters_.
					var num12 = ((java.lang.JInteger)group.mechanic_.ElementAt(i - 1)).IntValue();
					apdat_.DrawChara(g, num10, num11, param, num8, apdat_.characters_[num12], 8, -1);
				}
				// Every slot, filled or empty, gets a touch area, with the slot index ORed into
				// the id so the handler can tell slots apart.
				GameView.AddTouch(g, 3, num10 - 15, num11 - 35, 30, TYPE_TRAINING, 1769472 | i, TouchOption.Create(2050).Keys(33554432));
			}
			num7 += 33;
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			g.DrawLine(array[9] + 2, num7, array[7] - 3, num7, 1f);
			num7 += 6;
			// Type 46 skips the record, prize and renewal block; every value in it comes from the
			// driver and stays blank without one.
			if (type_ != 46)
			{
				// When En() is true a size-10 font is pushed here and popped at the end of the
				// block.
				if (En())
				{
					g.PushFont(10);
				}
				Character character = null;
				if (group.driver_ != -1)
				{
					character = apdat_.characters_[group.driver_];
				}
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LT("成績"), array[9] + 10, num7);
				if (character != null)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// The entry count and win count are joined by a tab to fill the two
					// placeholders of the localized string.
					g.DrawText(LT("<0>戦<1>勝", character.entryCount_ + "\t" + character.entryWin_), 55f, num7, 60f, 4);
				}
				num7 += 18;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				// Once prizeTotal_ reaches 1000000 the prize label starts at array[9]+4 instead of
				// +10.
				if (character != null
					&& character.prizeTotal_ >= 1000000)
				{
					g.DrawString(LT("賞金 ").Trim(), array[9] + 4, num7);
				}
				else
				{
					g.DrawString(LT("賞金 ").Trim(), array[9] + 10, num7);
				}
				if (character != null)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					g.DrawText(YEN((long)character.prizeTotal_), 50f, num7, 65f, 4);
				}
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LT("更新"), 125f, num7);
				if (character != null)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					// The renewal cost is right-aligned in a 55 px box ending 10 px inside the
					// right edge.
					g.DrawText(YEN((long)character.GetReContractCost()), (array[7] - 10 - 55), num7, 55f, 4);
				}
				if (En())
				{
					g.PopFont();
				}
			}
			if (type_ == TYPE_GROUPINFO)
			{
				num7 = array[8] - 20 - 20;
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				// A null work text draws nothing.
				string text2 = group.GetMecWorkText();
				if (text2 != null)
				{
					g.DrawString2(text2, 120f, num7, 2);
				}
				num7 = array[8] - TYPE_TUNE_MACHINE_LIST - 2;
			}
			// Task-picker modes show a status line, checked in order: a red notice when the group
			// has no members, an estimated time when it is idle, or a red description of its
			// current work.
			if (type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_DEVCAR_GROUP || type_ == TYPE_TUNEUP_GROUP || type_ == 49 || type_ == 131)
			{
				if (En())
				{
					g.PushFont(10);
				}
				num7 = array[8] - 20 - 20;
				if (group.GetMemberNum() == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.DrawString(LT("メンバーがいません"), 120f, num7, 2);
				}
				else if (!group.CheckWorkOccupy())
				{
					if (type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_TUNEUP_GROUP || type_ == 131 || type_ == 49)
					{
						string text3 = string.Empty;
						if (type_ == TYPE_RESEARCH_GROUP)
						{
							// Each estimate passes the target's maximum progress, so the time
							// covers the whole job.
							text3 = AppData.GetTimeText(group.GetResearchTime(itemData_, itemData_.GetResearchProgressMax()));
						}
						else if (type_ == TYPE_TUNEUP_GROUP)
						{
							text3 = AppData.GetTimeText(group.GetTuneTime(carData_, arg1_, carData_.GetTuneProgressMax(arg1_)));
						}
						else if (type_ == 131)
						{
							text3 = AppData.GetTimeText(group.GetAnalysisTime(car_, car_.GetAnalysisProgressMax()));
						}
						else if (type_ == 49)
						{
							text3 = AppData.GetTimeText(group.GetEvolutionTime(data_, apdat_.GetEvolutionTime(data_)));
						}
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						g.DrawString2(LT("", text3), 120f, num7, 2);
					}
					else if (type_ == TYPE_DEVCAR_GROUP)
					{
						var carData = carData_;
						var num13 = 0;
						if (kit_ != null)
						{
							num13 = kit_.grade_;
						}
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						// The pronoun is singular only when the group has exactly one member.
						g.DrawString(LT("<0>の技術力で開発するなら、", (group.GetMemberNum() == 1) ? LT("私") : LT("私達")), 120f, num7 - 18, 2);
						g.DrawString(group.GetDevelopComment(carData.GetRank(), false, kit_), 120f, num7, 2);
					}
				}
				else
				{
					// Work codes 1, 2, 4, 5, 6 and 7 have texts; any other code draws an empty
					// string.
					var text4 = string.Empty;
					if (group.mecWork_ == 1)
					{
						text4 = LT("マシンを開発しています");
					}
					else if (group.mecWork_ == 2)
					{
						text4 = LT("研究しています");
					}
					else if (group.mecWork_ == 5)
					{
						text4 = LT("パーツを改良しています");
					}
					else if (group.mecWork_ == 4)
					{
						text4 = LT("車種を改良しています");
					}
					else if (group.mecWork_ == 6)
					{
						text4 = LT("解析しています");
					}
					else if (group.mecWork_ == 7)
					{
						text4 = LT("進化しています");
					}
					g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
					g.DrawString(text4, 120f, num7, 2);
				}
				if (En())
				{
					g.PopFont();
				}
			}
			// The command row sits 20 px above the window bottom for every type.
			num7 = array[8] - 20;
			if (type_ == TYPE_GROUPINFO)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				if (group.driver_ == -1)
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				// While the current work can be skipped, the row shows a medal-cost completion
				// command and a cancel command in place of train and repair.
				if (group.CanMecWorkSkip())
				{
					var mecWorkSkipMedal = group.GetMecWorkSkipMedal();
					for (var i = 0; i < 2; i++)
					{
						// The span between the edges is split into two areas with a 10 px gap. The
						// medal command uses element 2; plain commands centre between elements 0
						// and 1.
						var array2 = apdat_.GetEvenlyDivisionArea((int)(array[9] + 10), array[7] - 10, 10, i, 2, true);
						if (i == 0)
						{
							// A command is highlighted when its index equals value3_.
							var array3 = DrawCommandMedal(g, array2[2], num7, mecWorkSkipMedal, LT("で完了"), 1, 2, i == value3_);
							GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3], 917504 | i);
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							var array4 = DrawCommand(g, LT("中止する"), array2[0] + (array2[1] - array2[0]) / 2, num7, 2, i == value3_, 5, i == value3_);
							GameView.AddTouch(g, 2, array4[0], array4[1], array4[2], array4[3], 917504 | i);
						}
					}
				}
				else
				{
					var array5 = new[]
					{
						LT("訓練する"),
						LT("修理の指示")
					};
					for (int j = 0; j < array5.Length; j++)
					{
						var array6 = apdat_.GetEvenlyDivisionArea((int)(array[9] + 10), array[7] - 10, 10, j, array5.Length, true);
						var flag = true;
						// Both commands are disabled with no members. Repair is also disabled when
						// no cars need repair or the group is busy. Disabled commands are drawn
						// grey but still receive touch areas.
						if (group.GetMemberNum() == 0 || (j == 0 && group.GetMemberNum() <= 0) || (j == 1 && (apdat_.GetRepairCars() == 0 || group.CheckWorkOccupy())))
						{
							flag = false;
						}
						if (flag)
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							var array7 = DrawCommand(g, array5[j], array6[0] + (array6[1] - array6[0]) / 2, num7, 2, j == value3_, 5, j == value3_);
							GameView.AddTouch(g, 2, array7[0], array7[1], array7[2], array7[3], 917504 | j);
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
							var array8 = DrawCommand(g, array5[j], array6[0] + (array6[1] - array6[0]) / 2, num7, 2, j == value3_, 5, j == value3_, Graphics.GetColorOfRGB(128, 128, 128));
							GameView.AddTouch(g, 2, array8[0], array8[1], array8[2], array8[3], 917504 | j);
						}
						if (j == 0)
						{
							var flag2 = false;
							// A new marker goes left of the training label, using its string
							// width, if any training entry is in state 1 and flagged new.
							foreach (TrainingData trainingData in apdat_.trainingData_)
							{
								if (trainingData != null && trainingData.state_ == 1 && trainingData.new_)
								{
									flag2 = true;
								}
							}
							if (flag2)
							{
								apdat_.DrawNew(g, array6[0] + (array6[1] - array6[0]) / 2 - g.StringWidth(array5[j]) / 2 - 5, num7 - 4, 0, 0.67f);
							}
						}
					}
				}
			}
			else if (type_ == 50)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				var array9 = DrawCommand(g, LT("設定する"), 120, num7, 2, true, 10, true);
				// This touch area carries no index, since there is only one command.
				GameView.AddTouch(g, 2, array9[0], array9[1], array9[2], array9[3]);
			}
			else if (type_ == TYPE_EMPROY_GROUP)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				var array10 = DrawCommand(g, LT("配属する"), 120, num7, 2, true, 10, true);
				GameView.AddTouch(g, 2, array10[0], array10[1], array10[2], array10[3]);
			}
			else
			{
				var text5 = string.Empty;
				if (type_ == TYPE_RESEARCH_GROUP)
				{
					text5 = LT("研究を開始する");
				}
				else if (type_ == TYPE_DEVCAR_GROUP)
				{
					text5 = LT("このグループに任せる");
				}
				else if (type_ == TYPE_TUNEUP_GROUP)
				{
					text5 = LT("改良を開始する");
				}
				else if (type_ == 131)
				{
					text5 = LT("分解して解析する");
				}
				else if (type_ == 49)
				{
					text5 = LT("進化を開始する");
				}
				// The start command is greyed when the group is empty or busy, yet stays
				// touchable.
				if (group.GetMemberNum() > 0
					&& !group.CheckWorkOccupy())
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
				}
				var array11 = DrawCommand(g, text5, 120, num7, 2, true, 10, true);
				GameView.AddTouch(g, 2, array11[0], array11[1], array11[2], array11[3]);
			}
			// Below the footer is a strip of five stat cells.
			num7 = GetBoxFooterY(array[8]);
			int num14;
			var num15 = 0;
			g.PushFont(8);
			for (var i = 0; i < 5; i++)
			{
				// num15 is the current cell's left edge. It starts at the first area's left and
				// then moves to each area's right edge, so the cells abut with no gap.
				var array12 = apdat_.GetEvenlyDivisionArea((int)(array[9] + 3), array[7] - 3, 0, i, 5, true);
				var num16 = num7 + 1;
				if (i == 0)
				{
					num15 = array12[0];
				}
				string text6 = null;
				var num17 = 0;
				var num18 = 0;
				var b2 = false;
				var flag3 = false;
				// num18 restarts at 0 each pass and is post-incremented by each test, so only the
				// i-th block matches. The block order sets the cell order: drive, charm,
				// development, analysis and repair speed.
				if (i == num18++)
				{
					text6 = LT("運転");
					num17 = 0;
					// b2 gives the first two cells an orange header instead of blue.
					b2 = true;
					var driverId2 = group.GetDriverId();
					if (driverId2 != -1)
					{
						num17 = apdat_.characters_[driverId2].GetDrivePower();
					}
					// flag3 marks the stat relevant to the current mode; it selects the image set
					// (57 rather than 60) passed to DrawNumImage.
					if (type_ == 50)
					{
						flag3 = true;
					}
				}
				if (i == num18++)
				{
					text6 = LT("魅力");
					num17 = group.GetCharm(-1);
					b2 = true;
					if (type_ == 50)
					{
						flag3 = true;
					}
				}
				if (i == num18++)
				{
					text6 = LT("開発力");
					num17 = group.GetDevelopmentPower(null, -1);
					if (type_ == 46)
					{
						flag3 = true;
					}
				}
				if (i == num18++)
				{
					text6 = LT("解析力");
					num17 = group.GetAnalysys(-1);
				}
				if (i == num18++)
				{
					text6 = LT("修理速度");
					num17 = group.GetRepairSpeed(-1);
					if (type_ == TYPE_RESEARCH_GROUP)
					{
						flag3 = true;
					}
				}
				num14 = array12[1] - num15;
				int num19 = 8;
				int num20 = 12;
				var num21 = num15;
				g.SetColor(255, 255, 255);
				// Each cell is a white body 8+12+5 = 25 px tall with a 10 px header band, both
				// outlined one pixel outside.
				g.FillRect(num15, num16 - 1, num14, num19 + num20 + 5);
				if (b2)
				{
					g.SetColor(200, 100, 60);
				}
				else
				{
					g.SetColor(60, 100, 200);
				}
				g.FillRect(num15, num16 - 1, num14, num19 + 2);
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawRect2(num15 - 1, num16 - 2, num14 + 2, num19 + num20 + 5 + 2);
				g.DrawRect2(num15 - 1, num16 - 2, num14 + 2, num19 + 4);
				g.SetColor(255, 255, 255);
				g.DrawString(text6, num21 + num14 / 2, num16, 2);
				int num22 = flag3 ? 57 : 60;
				// The number is centred in the 12 px area under the header: num16 + 8 + 3 + 6 +
				// 0.5.
				apdat_.DrawNumImage(g, num22, num17, num21 + num14 / 2, num16 + num19 + 3 + num20 / 2f + 0.5f, 0, 34);
				num15 = array12[1];
			}
			g.PopFont();
		}

		/// <summary>
		/// Builds a sample car from the chosen car or kit (list1_[0] in table 0) and compares it
		/// with cars_[list1_[0]]. In mode 1 the chosen drive (list1_[1] in table 1) is also
		/// applied. scrollValue_ 0 shows the spec page; any other value shows the description page.
		/// The swipe list of choices fills the bottom.
		/// </summary>
		private void TYPE_CREATE_CAR_Draw(Graphics g)
		{
			var carKit = dataTable_[0].List[list1_[0]].Get<CarKit>();
			var carData = dataTable_[0].List[list1_[0]].Get<CarData>();
			var driveData = dataTable_[1].List[list1_[1]].Get<DriveData>();
			var carDatum = cars_[list1_[0]];
			// Drive data is applied only in mode 1, so mode 0 compares the body alone.
			var sampleCar = apdat_.MakeSampleCar(carData, carKit, (mode_ == 1) ? driveData : null);
			var text = (carKit != null) ? carKit.GetName(false) : carData.GetName(0);
			string arg = string.Empty;
			var num = -1;
			if (mode_ == 0)
			{
				arg = LT("車種の選択");
			}
			else if (mode_ == 1)
			{
				arg = LT("駆動方式の選択");
				num = driveData.id_;
			}
			var num2 = dataTable_[mode_].List.Count;
			var array = DrawWindow(g, 218, 186, arg, 8, 8, 8, 4);
			var num3 = array[9] + 10;
			var num4 = GetBoxHeaderY(array[6]);
			var num5 = 50;
			DrawScroll(g, array, 2, 1, 0, -1);
			num4 = array[6] + 8;
			g.PushFont(10);
			var num6 = num3 + num5 + 10 - 5;
			var num7 = num4;
			num6 = num3 + num5;
			var num8 = num4;
			int num9;
			// num10 is the y of the divider 74 px below the header row; the description area also
			// ends there.
			var num10 = num4 + 56 + 18;
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			// The vertical separator and header underline belong only to the spec page.
			if (scrollValue_ == 0)
			{
				var num11 = array[6] + 21;
				g.DrawLine(num3 + num5, num11, num3 + num5, num10 - 1, 1f);
				g.DrawLine(array[9] + 2, num11, array[7] - 3, num11, 1f);
			}
			g.DrawLine(array[9] + 2, num10, array[7] - 3, num10, 1f);
			var num12 = num8 + 18;
			if (scrollValue_ == 0)
			{
				var array2 = new[]
				{
					0,
					1,
					2,
					3
				};
				// Four basic specs in 14 px rows. A sample value above the existing car's is blue
				// with sprite 24, a lower one red with sprite 25, and an equal one dark with no
				// sprite.
				for (var i = 0; i < array2.Length; i++)
				{
					num7 = num12 + i * 14;
					var num13 = array2[i];
					if (num13 != -1)
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(CarData.SPECKNAMES[num13], array[9] + 10, num7);
						var speck = carDatum.GetSpeck(num13, true, true);
						var speck2 = sampleCar.GetSpeck(num13, true, true);
						g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
						if (speck < speck2)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 200));
						}
						else if (speck > speck2)
						{
							g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
						}
						g.DrawString(java.lang.JString.ValueOf(speck2), num6 - 4, num7, 4);
						if (speck < speck2)
						{
							apdat_.resCom_.DrawSeb(g, num6 - 3, num7, 24, 11);
						}
						else if (speck > speck2)
						{
							apdat_.resCom_.DrawSeb(g, num6 - 3, num7, 25, 11);
						}
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(carData.GetBodyStyle().name_, array[9] + 10, num7);
					}
				}
				var num14 = 0;
				var num15 = 0;
				var num16 = 0;
				// Eight secondary entries fill two columns of four: j/4 picks the column and j%4
				// the row. j = 5 gives column 1, row 1, index 23. The -1 entry is the feature
				// slot.
				var array3 = new[]
				{
					6,
					7,
					26,
					-1,
					22,
					23,
					24,
					25
				};
				for (var j = 0; j < array3.Length; j++)
				{
					var num17 = j / 4;
					var num18 = j % 4;
					var array4 = apdat_.GetEvenlyDivisionArea(num6 + 8, array[7] - 8, 8, num17, 2, true);
					if (num17 == 0)
					{
						// Column 0's right edge and column 1's left edge each move 8 px outward.
						array4[1] += 8;
					}
					else
					{
						array4[0] += 8;
					}
					if (num17 == 1)
					{
						num14 = array4[0];
					}
					num7 = num12 + num18 * 14;
					num9 = array3[j];
					if (num9 == -1)
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(LT("特性"), array4[0], num7);
						g.SetColor(30, 30, 30);
						g.DrawString(apdat_.skillData_[carData.feature_].name_, array4[1], num7, 4);
						// The feature value's position is kept for the explanation bubble drawn
						// when value1_ is 1.
						num15 = array4[1] - 10;
						num16 = num7;
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
						g.DrawString(CarData.SPECKNAMES2[num9], array4[0], num7);
						var speck3 = carDatum.GetSpeck2(num9, true, true);
						var speck4 = sampleCar.GetSpeck2(num9, true, true);
						// In mode 1 secondary specs show only the up or down sprite, no values.
						if (mode_ == 1)
						{
							if (speck3 < speck4)
							{
								apdat_.resCom_.DrawSeb(g, array4[1] - 15, num7, 24, 11);
							}
							else if (speck3 > speck4)
							{
								apdat_.resCom_.DrawSeb(g, array4[1] - 15, num7, 25, 11);
							}
						}
						else
						{
							g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
							if (speck3 < speck4)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
							}
							else if (speck3 > speck4)
							{
								g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
							}
							if (num17 == 0)
							{
								var num19 = array4[0] + 20;
								var unit = CarData.GetSpeckUnit(num9);
								// The value is converted by ChangeMeasurementSystem, which may
								// also replace the unit through ref.
								speck4 = (int)AppData.ChangeMeasurementSystem(speck4, ref unit);
								var value = speck4.ToString();
								// Index 26 and entries whose SPECKPARAMS flags carry bit 256 use
								// Util.GetDecimalInt with different arguments. Bit 2048 uses
								// Comma. The value is right-aligned 14 px inside the edge, with
								// the unit after it.
								if (num9 == 26)
								{
									value = Util.GetDecimalInt(speck4, 2, 0);
								}
								else if (BitUtil.Check(CarData.SPECKPARAMS[num9][4], 256))
								{
									value = Util.GetDecimalInt(speck4, 2, 2);
								}
								else if (BitUtil.Check(CarData.SPECKPARAMS[num9][4], 2048))
								{
									value = Comma(speck4);
								}
								g.DrawString(value, array4[1] - 10 - 4, num7, 4);
								g.DrawString(unit, array4[1] - 10, num7);
							}
							else
							{
								g.DrawString(CarData.GetSpeckText(num9, speck4, true, true), array4[1], num7, 4);
							}
						}
					}
				}
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(carData.GetBodyStyle().name_, array[9] + 10, num8);
				g.SetColor(30, 30, 30);
				g.DrawString(text, num6 + 26, num8);
				var num20 = num6 + 26 - 10;
				var num21 = num8 + 8;
				// The car is drawn at half scale. BeginLocalCoordination adjusts num20 and num21
				// by ref for the scaled space. The matrix and coordinate pushes are undone in
				// reverse order.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				g.BeginLocalCoordination(ref num20, ref num21);
				apdat_.DrawCar(g, num20, num21, (carKit == null) ? new PaintCar(carData, 3, -1, -1, false, 0, 0, 0, 0) : new PaintCar(carKit, 3, 0, 0, 0, 0), 0, -1);
				g.EndLocalCoordination();
				g.PopMatrix();
				g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(LT("製造難度"), array[7] - 10 - 15, num8, 4);
				apdat_.resCom_.DrawSebAnchor(g, array[7] - 10, num8 - 1, 34, carData.GetRank(), 4);
				if (value1_ == 1)
				{
					var skillData = apdat_.skillData_[carData.feature_];
					var num22 = num15;
					var num23 = g.StringWidth(skillData.explain_);
					// The bubble is centred on the feature value but clamped so it ends at least
					// 30 px before the game width.
					var x = AppData.ClampMax(num22 - num23 / 2, view_.GetGameWidth() - 30 - num23);
					var num24 = num16 - 2;
					apdat_.DrawFukidashiWindow2(g, x, num24, num23, true, num22, skillData.explain_, false);
				}
			}
			else
			{
				num8 = array[6] + 8;
				num4 = num8;
				// Turns the localize setting off for the description page; it is restored by
				// PopLocalizeSetting below.
				Font.PushLocalizeSetting(false);
				var x2 = array[9] + 8;
				var num25 = num8 + 27;
				var num26 = array[7] - 3 - x2;
				var height = num10 - 2 - num25;
				g.PushFont(8);
				if (mode_ == 0)
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("", text), array[9] + 8, num8 + 1);
					g.DrawString(LT("ﾎﾞﾃﾞｨｽﾀｲﾙ : <0>", carData.GetBodyStyle().name_), array[9] + 8, num8 + 1 + 11);
					TextLayout.Draw(g, carData.GetExplain(), x2, num25, num26, height, Graphics.GetColorOfRGB(60, 100, 200), 3, 17);
					PaintCar paintCar;
					if (carKit != null)
					{
						paintCar = new PaintCar(carData, 4, carKit.color_, carKit.grade_, false, 0, 0, 0, 0);
					}
					else
					{
						paintCar = new PaintCar(carData, 4, -1, -1, false, 0, 0, 0, 0);
					}
					PaintChara chara = new PaintChara();
					// The first group with a driver supplies the character drawn with the car;
					// with none, an empty PaintChara is used.
					foreach (var group in apdat_.groups_)
					{
						var driverId = group.GetDriverId();
						if (driverId != -1)
						{
							chara = new PaintChara(apdat_.characters_[driverId], -1, -1, 0, -1);
							break;
						}
					}
					var num27 = array[9] + 130;
					// A kit moves the car 32 px right.
					if (carKit != null)
					{
						num27 += 32;
					}
					apdat_.DrawCar(g, num27, num8 + 18, paintCar.SetLoop(loopCounter_), chara, 0, -1);
				}
				else
				{
					g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
					g.DrawString(LT("ｴﾝｼﾞﾝ  : <0>", driveData.engine_), array[9] + 8, num8 + 1);
					g.DrawString(LT("ﾄﾞﾗｲﾌﾞ : <0>", driveData.drive_), array[9] + 8, num8 + 1 + 11);
					TextLayout.Draw(g, driveData.explain_, x2, num25, num26, height, Graphics.GetColorOfRGB(60, 100, 200), 3, 17);
				}
				g.PopFont();
				Font.PopLocalizeSetting();
				num4 += 56;
			}
			num4 += 15;
			// Pops the size-10 font pushed before both pages; the size-8 font of the description
			// page was already popped.
			g.PopFont();
			// The swipe list is one item plus 12 px tall, anchored to the window bottom and
			// clipped to the window's inner width and height; CreateCarRender draws each entry.
			var num28 = swipeBox_.ItemHeight + 12;
			g.PushClip(array[9] + 2, array[6], array[10] - 5, array[11]);
			swipeBox_.Draw(g, array[9] + 2, array[8] - num28, array[10] - 5, num28, CreateCarRender);
			g.PopClip();
		}
	}
}
