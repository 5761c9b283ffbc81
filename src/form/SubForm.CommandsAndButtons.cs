/*
 * Draws the swipe-list tiles for parts, garage-car and grand-prix pages, decides whether each tile
 * command is usable, and runs a falling-confetti effect, a level-up replay, race-entry
 * confirmation and group-work skip or cancel dialogs. Each tile renderer maps item.Index through
 * commands_ and asks the matching GetCommandInfo overload for a number. Zero dims the tile; a
 * positive value can also be shown as a count or cost. ary1_ and page_ are shared: depending on
 * the screen, ary1_ holds Parts, confetti particles or level-up entries, and page_ indexes it or
 * list1_. Both DrawButton overloads return one shared static array, so callers must copy it before
 * drawing the next button.
 */
using System;
using System.Collections.Generic;
using java.util;
using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using UnityEngine;
using main;
using data;
using game;
using game.ui;
using game.map;
using game.factory;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		//-Methods-
		public void PartsCommandRender(kairo.unity.ui.Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			// This mode expects ary1_ to hold Parts objects, with page_ selecting the one shown.
			Parts parts = (Parts)ary1_.ElementAt(page_);
			int cmd = commands_[item.Index];
			bool tguide;
			// A result of 0 means the command is unavailable. tguide reports whether a touch-guide
			// hint should be drawn over the tile.
			int num = GetCommandInfo(parts, cmd, out tguide);
			bool active = num > 0;
			// Inactive tiles are drawn under blend mode 3. The PopBlendMode below must run exactly
			// once for each push made here.
			if (!active)
			{
				g.PushBlendMode(3, 0);
			}
			apdat_.resGame_.DrawSeb(g, x, y, TYPE_BUILD_INFO, cmd);
			int num2 = 14;
			int num3 = 15;
			// The sell/purchase command (8) also prints the part's purchase price in yellow with a
			// dark shadow under the icon.
			bool flag = cmd == 8 && active;
			if (flag)
			{
				apdat_.resGame_.DrawSeb(g, x + num2, y + num3, TYPE_UPGRADE_FINISH, cmd);
				long purchasePrice = parts.GetPurchasePrice();
				g.PushFont(7);
				g.SetColor(255, 255, 128);
				Util.DrawStringShadow(g, YEN(purchasePrice), x + 18, y + 26, kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 2);
				g.PopFont();
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, x + num2, y + num3, TYPE_UPGRADE_FINISH, cmd);
			}
			if (!active)
			{
				g.PopBlendMode();
			}
			// The clip is cleared so the touch guide can extend past the tile's clip rectangle;
			// PushClip/PopClip restores the clip afterwards.
			if (active)
			{
				g.PushClip();
				g.ClearClip();
				bool flag2 = tguide;
				if (flag2)
				{
					apdat_.DrawTouchGuide(g, x + width / 2, y + 7, 2);
				}
				g.PopClip();
			}
		}


		public void GarageCommandRender(kairo.unity.ui.Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			// list1_ maps the current page to a garage index.
			Car car = apdat_.garage_[list1_[page_]];
			int cmd = commands_[item.Index];
			bool tguide;
			int num = GetCommandInfo(car, cmd, out tguide);
			bool active = num > 0;
			if (!active)
			{
				g.PushBlendMode(3, 0);
			}
			apdat_.resGame_.DrawSeb(g, x, y, TYPE_BUILD_INFO, cmd);
			int num2 = 14;
			int num3 = 15;
			// Command 4 places its icon 2 px further left than the default offset of 14.
			bool flag = cmd == 4;
			if (flag)
			{
				num2 = 12;
			}
			bool flag2 = cmd == 3 && active;
			if (flag2)
			{
				// Graph.Easing turns num into a copy count. The loop then stacks that many icons 3
				// px apart, ending at x+num2. For example, a count of 3 draws at offsets -6, -3
				// and 0.
				int num4 = kairo.unity.graph.Graph.Easing(1, 3, 100, num, 0);
				for (int i = 0; i < num4; i++)
				{
					apdat_.resGame_.DrawSeb(g, x + num2 + ((i - num4) + 1) * 3, y + num3, TYPE_UPGRADE_FINISH, cmd);
				}
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f).PostTranslate(x + 24, y + height - 8));
				apdat_.DrawNumImage(g, TYPE_MATCHRACE_ENTRY, string.Empty, num, ";", 0f, 0f, 0f, TYPE_DUMMY1);
				g.PopMatrix();
			}
			else
			{
				// Command 8 shows the car's sale price in the same style as the parts tile.
				bool flag3 = cmd == 8 && active;
				if (flag3)
				{
					apdat_.resGame_.DrawSeb(g, x + num2, y + num3, TYPE_UPGRADE_FINISH, cmd);
					int salePrice = car.GetSalePrice();
					g.PushFont(7);
					g.SetColor(255, 255, 128);
					Util.DrawStringShadow(g, YEN(salePrice), x + 18, y + 26, kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 2);
					g.PopFont();
				}
				else
				{
					apdat_.resGame_.DrawSeb(g, x + num2, y + num3, TYPE_UPGRADE_FINISH, cmd);
				}
			}
			// For the repair command, a car in state 5 shows a coin icon and the GetRepairCoin
			// value. Any other state shows a point icon and the GetRepairPoint value, matching how
			// GetCommandInfo picks num.
			bool flag4 = cmd == 1 && active;
			if (flag4)
			{
				if (car.state_ == 5)
				{
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.25f, 0.25f, 0f, 0f).PostTranslate(x + 10, y + height - 15));
					apdat_.resCom_.DrawSebAnchor(g, 0f, 0f, TYPE_WAIRO_GIFT, 1, TYPE_DUMMY1);
					g.PopMatrix();
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f).PostTranslate(x + 10, y + height - 8));
					apdat_.DrawNumImage(g, TYPE_CAR_SHOP, num, 0f, 0f, 0, TYPE_DUMMY1);
					g.PopMatrix();
				}
				else
				{
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f).PostTranslate(x + 10, y + height - 15));
					apdat_.resCom_.DrawSebAnchor(g, 0f, 0f, TYPE_RESEARCH_GROUP, 1, TYPE_DUMMY1);
					g.PopMatrix();
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f).PostTranslate(x + 10, y + height - 8));
					apdat_.DrawNumImage(g, TYPE_EVOLUTION_SELECT, num, 0f, 0f, 0, TYPE_DUMMY1);
					g.PopMatrix();
				}
			}
			bool flag5 = !active;
			if (flag5)
			{
				g.PopBlendMode();
			}
			bool flag6 = active;
			if (flag6)
			{
				g.PushClip();
				g.ClearClip();
				bool flag7 = tguide;
				if (flag7)
				{
					apdat_.DrawTouchGuide(g, x + width / 2, y + 7, 2);
				}
				g.PopClip();
			}
		}
		
		
		/// <summary>
		/// Each swipe item is one round of the entry. item.Index selects circuits_[Index], whose
		/// first element is the circuit id.
		/// </summary>
		public void GrandprixRender(kairo.unity.ui.Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			EntryData entryData = apdat_.entryData_[list1_[page_]];
			CircuitData circuitData = apdat_.circuitData_[entryData.circuits_[item.Index][0]];
			kairo.unity.ui.Image chart = circuitData.GetChart(false);
			int[] array = apdat_.mapInfo_[circuitData.course_][circuitData.stage_];
			// ClampMax takes the smaller of the two ratios, so the chart fits a width×width
			// square. For example, a 200×100 map in a 50 px tile scales by 0.25 to 50×25 and is
			// centred at (x, y+23).
			float num = AppData.ClampMax((float)width / array[3], (float)width / array[4]);
			int num2 = (int)(array[3] * num);
			int num3 = (int)(array[4] * num);
			int num4 = x + width / 2 - num2 / 2;
			int num5 = y + width / 2 - num3 / 2 + 10;
			// mapInfo_ entries 1..4 give the source rectangle of the map inside the chart image.
			g.DrawScaledImage(chart, num4, num5, num2, num3, array[1], array[2], array[3], array[4]);
			g.PushFont(8);
			int num6 = y + height - 19;
			g.PushMatrix(kairo.unity.ui.Matrix.TranslateTemporary(x + width / 2 - 10 - 2, y + 1));
			g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.7f, 0.7f, 0f, 0f));
			apdat_.DrawCircuitIcon(g, 0, 0, entryData, circuitData, false);
			g.PopMatrix();
			g.PopMatrix();
			g.SetColor(255, 255, 255);
			// Round labels are one-based: R1 for index 0.
			g.DrawString("R" + (item.Index + 1), x + width / 2 + 2 - 2, y + 1);
			g.SetColor(255, 255, 255);
			g.DrawText(circuitData.place_, x - 4, num6, width + 8, 2);
			num6 += 10;
			// Road-type names start at index 22 of SPECKNAMES. The same road index picks the bold
			// text colour from ROADTYPECOLORS.
			string text = CarData.SPECKNAMES[22 + entryData.GetRoad(item.Index)];
			g.SetColor(255, 255, 255);
			g.DrawStringBold(text, x + width / 2, num6, ChipModel.ROADTYPECOLORS[entryData.GetRoad(item.Index)], 2);
			g.PopFont();
		}


		/// <summary>
		/// The checks run in order and each one short-circuits to 0: a car under development, a
		/// state-5 car for any command except 1 and 8, a locked or fame-entry car for command 8,
		/// and a fame-entry car for command 3. Only after these does the per-command value get
		/// computed.
		/// </summary>
		public int GetCommandInfo(Car car, int cmd, out bool tguide)
		{
			tguide = false;
			bool flag = car.IsDevelop();
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				bool flag2 = car.state_ == 5 && cmd != 1 && cmd != 8;
				if (flag2)
				{
					result = 0;
				}
				else
				{
					bool flag3 = (car.lock_ || car.IsFameEntry()) && cmd == 8;
					if (flag3)
					{
						result = 0;
					}
					else
					{
						bool flag4 = car.IsFameEntry() && cmd == 3;
						if (flag4)
						{
							result = 0;
						}
						else
						{
							bool flag5 = cmd == 0;
							if (flag5)
							{
								// Command 0 is 1 or 0 depending on whether apdat_ has flag 524288
								// set.
								result = ((!apdat_.Check(524288)) ? 0 : 1);
							}
							else
							{
								bool flag6 = cmd == 2;
								if (flag6)
								{
									Store instance = Store.GetInstance();
									List<Car> cars = apdat_.GetCars();
									// Counts candidates: one fewer than the number of cars, plus
									// the number of kits, plus stock items of type 4 that pass
									// Check(4).
									int num = cars.Count - 1 + instance.kits_.Count;
									foreach (DataPack current in instance.stock_)
									{
										bool flag7 = current.type_ == 4 && current.Get<ItemData>().Check(4L);
										if (flag7)
										{
											num++;
										}
									}
									// With no such candidates, the command is still reported as 1
									// if any installed part can be composed and the stock holds
									// any type-1 pack. This early return never sets tguide.
									bool flag8 = num == 0;
									if (flag8)
									{
										for (int i = 0; i < car.parts_.Length; i++)
										{
											Parts parts = car.parts_[i];
											bool flag9 = parts == null || !parts.IsCompose();
											if (!flag9)
											{
												foreach (DataPack current2 in instance.stock_)
												{
													bool flag10 = current2.type_ == 1;
													if (flag10)
													{
														return 1;
													}
												}
											}
										}
									}
									// Touch-guide step 15 is shown only when there is something to
									// choose.
									bool flag11 = num > 0 && apdat_.IsTouchGuide(15);
									if (flag11)
									{
										tguide = true;
									}
									result = num;
								}
								else
								{
									bool flag12 = cmd == 1;
									if (flag12)
									{
										// State 5 reports a coin cost and other states a point
										// cost. Either value also serves as the active flag, so a
										// zero cost disables repair.
										result = ((car.state_ != 5) ? car.GetRepairPoint() : car.GetRepairCoin());
									}
									else
									{
										bool flag13 = cmd == 3;
										if (flag13)
										{
											// Analysis (command 3) is gated by flag 131072.
											bool flag14 = !apdat_.Check(131072);
											if (flag14)
											{
												result = 0;
											}
											else
											{
												int analyzeValue = car.GetAnalyzeValue();
												// The analysis guide (step 18) is shown only for the
												// car whose id is stored in save slot 90.
												bool flag15 = analyzeValue > 0 && apdat_.IsTouchGuide(18) && car.id_ == apdat_.save_.ints[90];
												if (flag15)
												{
													tguide = true;
												}
												result = analyzeValue;
											}
										}
										else
										{
											bool flag16 = cmd == 5;
											if (flag16)
											{
												// Command 5 depends on whether the current entry
												// accepts this car.
												result = ((!entry_.CheckQualification(car)) ? 0 : 1);
											}
											else
											{
												// Every other command is always available.
												result = 1;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Mirrors the car version for a single part. Command 2 counts type-1 packs plus type-4
		/// items passing Check(4), and forces the count to 0 when the part cannot be composed.
		/// </summary>
		public int GetCommandInfo(Parts parts, int cmd, out bool tguide)
		{
			tguide = false;
			bool flag = cmd == 2;
			int result;
			if (flag)
			{
				Store instance = Store.GetInstance();
				int num = 0;
				foreach (DataPack current in instance.stock_)
				{
					bool flag2 = current.type_ == 1;
					if (flag2)
					{
						num++;
					}
					else
					{
						bool flag3 = current.type_ == 4 && current.Get<ItemData>().Check(4L);
						if (flag3)
						{
							num++;
						}
					}
				}
				bool flag4 = !parts.IsCompose();
				if (flag4)
				{
					num = 0;
				}
				// Touch-guide step 24 is shown only when at least one material exists.
				bool flag5 = num > 0 && apdat_.IsTouchGuide(24);
				if (flag5)
				{
					tguide = true;
				}
				result = num;
			}
			else
			{
				bool flag6 = cmd == 9;
				if (flag6)
				{
					// Command 9 reports the number of evolution targets, or 0 while
					// CheckWorkEvolution(parts) is true.
					bool flag7 = !apdat_.CheckWorkEvolution(parts);
					if (flag7)
					{
						result = parts.GetEvolutionParts().Count;
					}
					else
					{
						result = 0;
					}
				}
				else
				{
					// Command 6 is disabled when parts_ is the part currently shown.
					bool flag8 = cmd == 6 && parts_ == (Parts)ary1_.ElementAt(page_);
					if (flag8)
					{
						result = 0;
					}
					else
					{
						result = ((cmd != 7) ? 1 : 1);
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Maps the form type to a development phase: TYPE_DESIGNER_SELECT or 100 gives 0, 101/102
		/// gives 1, 103/104 gives 2, and anything else gives -1.
		/// </summary>
		int GetDevCarPhase()
		{
			int result;
			if (type_ != TYPE_DESIGNER_SELECT && type_ != 100)
			{
				if (type_ != 101 && type_ != 102)
				{
					result = ((type_ != 103 && type_ != 104) ? -1 : 2);
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		
		public string GetPhaseText(int id)
		{
			string name = car_.GetData().name_;
			string name2 = car_.GetDrive().name_;
			int devCarPhase = GetDevCarPhase();
			// A phase past the end of the row falls back to its last entry. For example, phase 2
			// on a row of length 2 uses index 1.
			devCarPhase = AppData.ClampMax(devCarPhase, PHASE_STR[id].Length - 1);
			// An empty string for the phase falls back to the row's first entry.
			bool flag = PHASE_STR[id][devCarPhase].Length > 0;
			string result;
			if (flag)
			{
				// The template receives the car data name and the drive name as tab-separated
				// arguments.
				result = LT(PHASE_STR[id][devCarPhase], name + "\t" + name2);
			}
			else
			{
				result = LT(PHASE_STR[id][0], name + "\t" + name2);
			}
			return result;
		}
		
		
		/// <summary>
		/// Drains every pending work task before finishing. Type 0 (technology) also fires event
		/// 311 with the tech name and the level it reaches; types 0 and 1 stop the task, and other
		/// types are left running.
		/// </summary>
		public void LaboTaskFinish(Building building)
		{
			LaboTask laboTask = building.laboTask_;
			while (laboTask.workTask_.Size() > 0)
			{
				laboTask.EndWorkTask();
			}
			bool flag = laboTask.type_ == 0;
			if (flag)
			{
				TechnologyData technologyData = laboTask.target_.Get<TechnologyData>();
				// level_ + 1 is passed as the level shown in the event text.
				apdat_.ExecEvent(311, technologyData.name_ + "\t" + (technologyData.level_ + 1), new int[]
				{
						technologyData.id_
				});
				laboTask.Stop();
			}
			else
			{
				bool flag2 = laboTask.type_ == 1;
				if (flag2)
				{
					laboTask.Stop();
				}
			}
		}

		/// <summary>
		/// Appends particles to ary1_ without clearing it. Rows run from y=-14 up to y=-146 in
		/// steps of 6, giving 23 rows. Each row starts x at 10 plus an offset that cycles by 8
		/// modulo 20, and its spacing grows by 3 per row, from 4 to 70.
		/// </summary>
		void CreateConfetti()
		{
			bool flag = ary1_ == null;
			if (flag)
			{
				ary1_ = new Vector();
			}
			int num = 0;
			int num2 = 4;
			int num3 = -6;
			int num4 = -14;
			while (num4 >= -150)
			{
				int i = 10;
				while (i < view_.GetGameWidth())
				{
					int num5 = i + num;
					num5 += Util.Random(6) - 3;
					int num6 = num4 + Util.Random(6) - 3;
					// Each particle is {x, y, sprite frame, phase} with ±3 jitter on its position.
					ary1_.AddElement(new int[]
					{
						num5,
						num6,
						Util.Random(9),
						Util.Random(20)
					});
					i += num2;
				}
				num = (num + 8) % 20;
				num2 += 3;
				num4 += num3;
			}
		}

		/// <summary>
		/// Walks backwards so RemoveElementAt does not skip the next particle. Each particle falls
		/// 1 plus Util.Random(2) px per step, one px less when its phase is near 0 or 30 modulo 30.
		/// </summary>
		void UpdateConfetti()
		{
			bool flag = ary1_ != null;
			if (flag)
			{
				for (int i = ary1_.Size() - 1; i >= 0; i--)
				{
					int[] array = (int[])ary1_.ElementAt(i);
					array[1] += 1 + Util.Random(2);
					bool flag2 = array[3] % 30 < 4 || 26 < array[3] % 30;
					if (flag2)
					{
						array[1]--;
					}
					// The phase cycles through 0..59. The first half uses the even frame of a pair
					// and the second half the odd frame, so a particle flips while falling. For
					// example, frame 7 becomes 6 and then 7 again.
					array[3] = (array[3] + 1 + Util.Random(5)) % 60;
					bool flag3 = array[3] < 30;
					if (flag3)
					{
						array[2] = array[2] / 2 * 2;
					}
					bool flag4 = array[3] >= 30;
					if (flag4)
					{
						array[2] = array[2] / 2 * 2 + 1;
					}
					// The particle drifts right for phases 11–19 and left for phases 31–49, giving
					// a sway.
					bool flag5 = 10 < array[3] && array[3] < 20;
					if (flag5)
					{
						array[0]++;
					}
					bool flag6 = 30 < array[3] && array[3] < 50;
					if (flag6)
					{
						array[0]--;
					}
					// A particle is discarded once it falls below y=152.
					bool flag7 = array[1] > 152;
					if (flag7)
					{
						ary1_.RemoveElementAt(i);
					}
				}
			}
		}

		public void DrawConffetti(kairo.unity.ui.Graphics g, int x, int y, int width, int height)
		{
			bool flag = ary1_ == null;
			if (!flag)
			{
				g.BeginGLRender(true);
				g.PushClip(x, y, width, height);
				for (int i = 0; i < ary1_.Size(); i++)
				{
					int[] array = (int[])ary1_.ElementAt(i);
					// Draws from sprite set 83, shifted left by 20 px relative to the stored x.
					apdat_.resGame_.DrawSeb(g, x + array[0] - 20, y + array[1], 83, array[2]);
				}
				g.PopClip();
				g.EndGLRender(false);
			}
		}

		
		/// <summary>
		/// Advances through ary1_ entries of {character index, levels gained}. It returns false
		/// when none remain; page_ has still been incremented by then.
		/// </summary>
		bool NextLevelUp()
		{
			page_++;
			bool flag = page_ >= ary1_.Size();
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				int[] array = (int[])ary1_.ElementAt(page_);
				chara_ = apdat_.characters_[array[0]];
				// The character already holds its final level, so the gained levels are
				// subtracted, the status is snapshotted, and LevelUp is replayed to measure the
				// per-status gain. For example, {3, 2} at level 10 snapshots at level 8 and levels
				// up twice.
				chara_.level_ -= array[1];
				int level_ = chara_.level_;
				int energy_ = chara_.energy_;
				int[] array2 = new int[6];
				for (int i = 0; i < array2.Length; i++)
				{
					array2[i] = chara_.GetStatus(i);
				}
				for (int j = 0; j < array[1]; j++)
				{
					chara_.LevelUp();
				}
				list2_ = new int[6];
				for (int k = 0; k < list2_.Length; k++)
				{
					list2_[k] = chara_.GetStatus(k) - array2[k];
				}
				// value2_ counts how many of the six statuses changed.
				value2_ = 0;
				for (int l = 0; l < list2_.Length; l++)
				{
					bool flag2 = list2_[l] != 0;
					if (flag2)
					{
						value2_++;
					}
				}
				// Restores the lowered level, energy and snapshotted status, so the character
				// stays in its pre-level-up state after this call.
				chara_.level_ = level_;
				chara_.energy_ = energy_;
				for (int m = 0; m < chara_.status_.Length; m++)
				{
					chara_.status_[m] = array2[m];
				}
				mode_ = 1;
				frame_ = 0;
				result = true;
			}
			return result;
		}
		
		
		/// <summary>
		/// Uses the next circuit only for form types 20 and 132; otherwise index -1 is passed. Sums
		/// fuel cost over qlist1_ rows that have both a group and a car, skipping cars the garage
		/// lookup does not find.
		/// </summary>
		int GetEntryFuelCost()
		{
			int index = -1;
			bool flag = type_ == 20 || type_ == 132;
			if (flag)
			{
				index = entry_.nextCircuit_;
			}
			int num = 0;
			for (int i = 0; i < qlist1_.Length; i++)
			{
				bool flag2 = qlist1_[i][0] != -1 && qlist1_[i][1] != -1;
				if (flag2)
				{
					Car car = apdat_.SearchGarage(qlist1_[i][1]);
					bool flag3 = car != null;
					if (flag3)
					{
						num += entry_.GetFuelCost(index, car);
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Without force, a type-2 entry starts thread step 5 instead. Form types 20 and 111 start
		/// step 7 when server data still needs sending. Both paths return false.
		/// </summary>
		bool DecideRaceEntry(bool force = false)
		{
			bool flag = !force && entry_.type_ == 2;
			bool result;
			if (flag)
			{
				ThreadStart(5, null);
				result = false;
			}
			else
			{
				ServerData instance = ServerData.GetInstance();
				bool flag2 = !force;
				if (flag2)
				{
					bool flag3 = type_ == 20 || type_ == 111;
					if (flag3)
					{
						bool flag4 = instance.IsSendRequired();
						if (flag4)
						{
							ThreadStart(7, null);
							return false;
						}
					}
				}
				Car car = null;
				Car car2 = null;
				Group group = null;
				Group group2 = null;
				// The first usable row fills car/group and later rows overwrite car2/group2. A row
				// whose garage lookup returns null leaves the first slot open for the next row.
				for (int i = 0; i < qlist1_.Length; i++)
				{
					int num2 = qlist1_[i][0];
					int num3 = qlist1_[i][1];
					bool flag5 = num3 == -1 || num2 == -1;
					if (!flag5)
					{
						bool flag6 = car == null;
						if (flag6)
						{
							car = apdat_.SearchGarage(num3);
							group = apdat_.groups_[num2];
						}
						else
						{
							car2 = apdat_.SearchGarage(num3);
							group2 = apdat_.groups_[num2];
						}
					}
				}
				// Save slots 25–28 hold group1, car1, group2 and car2 ids, reset to -1 before
				// being filled.
				apdat_.save_.ints[25] = (apdat_.save_.ints[27] = -1);
				apdat_.save_.ints[26] = (apdat_.save_.ints[28] = -1);
				bool flag7 = group != null;
				if (flag7)
				{
					apdat_.save_.ints[25] = group.id_;
				}
				bool flag8 = car != null;
				if (flag8)
				{
					apdat_.save_.ints[26] = car.id_;
				}
				bool flag9 = group2 != null;
				if (flag9)
				{
					apdat_.save_.ints[27] = group2.id_;
				}
				bool flag10 = car2 != null;
				if (flag10)
				{
					apdat_.save_.ints[28] = car2.id_;
				}
				List<object[]> list = new List<object[]>();
				bool flag11 = car != null && group != null;
				if (flag11)
				{
					list.Add(new object[]
					{
						car,
						group
					});
				}
				bool flag12 = car2 != null && group2 != null;
				if (flag12)
				{
					list.Add(new object[]
					{
						car2,
						group2
					});
				}
				// For form type 20, one complete car/group pair is chosen at random for the race
				// estimation event.
				bool flag13 = type_ == 20 && list.Count > 0;
				if (flag13)
				{
					int index = Util.Random(list.Count);
					apdat_.ExecRaceEstimationEvent(entry_, circuit_, (Car)list[index][0], (Group)list[index][1]);
				}
				result_ = 1;
				result = true;
			}
			return result;
		}

		
		/// <summary>
		/// Lays out six statuses in two rows of three columns, 16 px apart. Each status gets 1, 2
		/// or 3 arrows for an effect magnitude up to 100, over 100 or over 150. Sprite 24 is used
		/// when the effect is positive and 25 when it is negative, and zero draws none. For
		/// example, 120 draws 2 arrows at base-27 and base-18.
		/// </summary>
		void DrawTrainingStatus(kairo.unity.ui.Graphics g, int[] wnd, TrainingData training)
		{
			int num = wnd[2] - 32 - 1;
			for (int i = 0; i < 6; i++)
			{
				int num2 = TrainingData.TRAINING_TO_STATUS[i];
				int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(wnd[9] + 2, wnd[7], 5, i % 3, 3, true);
				int num3 = num + i / 3 * 16;
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.DrawString(Character.STATUSNAME[num2], evenlyDivisionArea[0], num3);
				bool flag = training != null;
				if (flag)
				{
					int num4 = training.effect_[i][0];
					int num5 = 1;
					bool flag2 = Math.Abs(num4) > 150;
					if (flag2)
					{
						num5 = 3;
					}
					else
					{
						bool flag3 = Math.Abs(num4) > 100;
						if (flag3)
						{
							num5 = 2;
						}
					}
					for (int j = 0; j < num5; j++)
					{
						int num6 = evenlyDivisionArea[1] - 10 - 8 - num5 / 2 * 9 + j * 9;
						bool flag4 = num4 > 0;
						if (flag4)
						{
							apdat_.resCom_.DrawSebAnchor(g, num6, num3 + 1, 24, 11, 2);
						}
						else
						{
							bool flag5 = num4 < 0;
							if (flag5)
							{
								apdat_.resCom_.DrawSebAnchor(g, num6, num3 + 1, 25, 11, 2);
							}
						}
					}
				}
			}
		}
		
		
		/// <summary>
		/// The box width is 15 for the medal icon, plus the digit count times the width of a digit
		/// from sprite set 92, plus 2, plus the text width, with margin added on each side. The
		/// command background is anchored at height 12 and its result is returned.
		/// </summary>
		int[] DrawCommandMedal(kairo.unity.ui.Graphics g, int x, int y, int medal, string text, int margin = 10, int anchor = 0, bool active = false)
		{
			int num = 15;
			int num2 = Util.GetNumFigures(medal) * apdat_.resCom_.seb[92].GetBoundingRect()[2] + 2;
			int num3 = num + num2 + g.StringWidth(text);
			int[] anchorPosition = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, num3 + margin * 2, 12, anchor);
			x = anchorPosition[0];
			y = anchorPosition[1];
			int[] result = DrawCommand(g, string.Empty, x - margin, y, num3 + margin * 2, 2, active, false);
			g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.88f, 0.88f, 0f, 0f));
			apdat_.DrawMedal(g, x, y - 1, 0.5f);
			g.PopMatrix();
			x += num;
			apdat_.DrawNumImage(g, TYPE_CAR_SHOP, medal, x, y, 0, 0);
			x += num2;
			g.SetColor(0, 0, 0);
			g.DrawString(text, x, y);
			return result;
		}
		
		
		/// <summary>
		/// Digits use sprite set 139, or 63 when CheckPoint fails for the amount. Otherwise the
		/// layout is the same as DrawCommandMedal with a 19 px icon.
		/// </summary>
		int[] DrawCommandPoint(kairo.unity.ui.Graphics g, int x, int y, int point, string text, int margin = 10, int anchor = 0, bool active = false)
		{
			int num = 139;
			bool flag = !apdat_.CheckPoint(point);
			if (flag)
			{
				num = 63;
			}
			int num2 = 19;
			int num3 = Util.GetNumFigures(point) * apdat_.resCom_.seb[num].GetBoundingRect()[2] + 2;
			int num4 = num2 + num3 + g.StringWidth(text);
			int[] anchorPosition = kairo.unity.ui.Graphics.GetAnchorPosition(x, y, num4 + margin * 2, 12, anchor);
			x = anchorPosition[0];
			y = anchorPosition[1];
			int[] result = DrawCommand(g, string.Empty, x - margin, y, num4 + margin * 2, 2, active, false);
			g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.88f, 0.88f, 0f, 0f));
			apdat_.resCom_.DrawSeb(g, x, y - 1, TYPE_RESEARCH_GROUP);
			g.PopMatrix();
			x += num2;
			apdat_.DrawNumImage(g, num, point, x, y + 0.5f, 0, 0);
			x += num3;
			g.SetColor(0, 0, 0);
			g.DrawString(text, x, y);
			return result;
		}
		
		
		/// <summary>
		/// Adds up the power cost of every power-up lab that is not toggled, constructing or
		/// upgrading. Null slots are skipped.
		/// </summary>
		int GetAllPowerLaboCost()
		{
			int num = 0;
			for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++)
			{
				Building building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
				bool flag = building != null;
				if (flag)
				{
					bool flag2 = building.IsPowerUpLabo() && !building.isToggle_ && !building.IsConstructing() && !building.isUpgrade_;
					if (flag2)
					{
						num += building.GetPowerUpLaboCost();
					}
				}
			}
			return num;
		}


		/// <summary>
		/// scale is a percentage: 150 on a 100×40 sprite gives a 150×60 button with a 30-pt font.
		/// The +0.1f keeps float products such as 29.999 from truncating one unit short. Frame 0
		/// draws the label in grey.
		/// </summary>
		public static int[] DrawButton(kairo.unity.ui.Graphics g, string text, int x, int y, kairo.unity.ui.Seb seb, int frame, int scale = 100, bool focus = false, int anchor = 17)
		{
			int[] boundingRect = seb.GetBoundingRect();
			float num = (float)scale / 100f;
			float[] anchorPositionF = kairo.unity.ui.Graphics.GetAnchorPositionF((float)x, (float)y, (float)boundingRect[2] * num, (float)boundingRect[3] * num, anchor);
			g.PushMatrix(kairo.unity.ui.Matrix.Scale(num, num, 0f, 0f));
			seb.DrawFrame(g, anchorPositionF[0], anchorPositionF[1], seb.GetManager().img, frame, -1);
			g.PopMatrix();
			g.PushFont((int)(20f * num + 0.1f));
			g.SetColor(0, 0, 0);
			bool flag = frame == 0;
			if (flag)
			{
				g.SetColor(128, 128, 128);
			}
			g.DrawString(text, anchorPositionF[0] + (float)boundingRect[2] * num / 2f, anchorPositionF[1] + (float)boundingRect[3] * num / 2f - 0.5f, 34);
			g.PopFont();
			bool flag2 = focus;
			// Focus redraws the same frame over the button under render mode 1 (128, 255) and
			// blend mode 1 as a highlight.
			if (flag2)
			{
				g.PushRenderMode(1, 128, 255);
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushMatrix(kairo.unity.ui.Matrix.Scale(num, num, 0f, 0f));
				seb.DrawFrame(g, anchorPositionF[0], anchorPositionF[1], seb.GetManager().img, frame, -1);
				g.PopMatrix();
				g.PopBlendMode();
				g.PopRenderMode();
			}
			// The result is written into the shared static DrawButton_Result, so the next
			// DrawButton call overwrites what this one returned.
			SubForm.DrawButton_Result[0] = (int)anchorPositionF[0];
			SubForm.DrawButton_Result[1] = (int)anchorPositionF[1];
			SubForm.DrawButton_Result[2] = (int)((float)boundingRect[2] * num + 0.1f);
			SubForm.DrawButton_Result[3] = (int)((float)boundingRect[3] * num + 0.1f);
			return SubForm.DrawButton_Result;
		}

		/// <summary>
		/// Same as the text overload, except the label is drawn by the callback, which receives the
		/// anchored top-left and scaled size. The focus overlay uses render mode 1 with (128, 128).
		/// </summary>
		public static int[] DrawButton(kairo.unity.ui.Graphics g, SubForm.ButtonRender render, int x, int y, kairo.unity.ui.Seb seb, int frame, int scale = 100, bool focus = false, int anchor = 17)
		{
			int[] boundingRect = seb.GetBoundingRect();
			int num = boundingRect[2];
			int num2 = boundingRect[3];
			float num3 = (float)scale / 100f;
			float[] anchorPositionF = kairo.unity.ui.Graphics.GetAnchorPositionF((float)x, (float)y, (float)num * num3, (float)num2 * num3, anchor);
			float num4 = anchorPositionF[0];
			float num5 = anchorPositionF[1];
			g.PushMatrix(kairo.unity.ui.Matrix.Scale(num3, num3, 0f, 0f));
			seb.DrawFrame(g, num4, num5, seb.GetManager().img, frame, -1);
			g.PopMatrix();
			g.PushFont((int)(20f * num3 + 0.1f));
			g.SetColor(0, 0, 0);
			bool flag = frame == 0;
			if (flag)
			{
				g.SetColor(128, 128, 128);
			}
			render(g, (int)num4, (int)num5, (int)((float)num * num3), (int)((float)num2 * num3));
			g.PopFont();
			bool flag2 = focus;
			if (flag2)
			{
				g.PushRenderMode(1, 128, 128);
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushMatrix(kairo.unity.ui.Matrix.Scale(num3, num3, 0f, 0f));
				seb.DrawFrame(g, num4, num5, seb.GetManager().img, frame, -1);
				g.PopMatrix();
				g.PopBlendMode();
				g.PopRenderMode();
			}
			SubForm.DrawButton_Result[0] = (int)num4;
			SubForm.DrawButton_Result[1] = (int)num5;
			SubForm.DrawButton_Result[2] = (int)((float)num * num3 + 0.1f);
			SubForm.DrawButton_Result[3] = (int)((float)num2 * num3 + 0.1f);
			return SubForm.DrawButton_Result;
		}
		
		/// <summary>
		/// The medal cost comes from the remaining time of the group's work: 2 is research, 4 is
		/// tuning, 6 is analysis and 7 is evolution, each measured as progress max minus
		/// mecProgress_. Other work kinds cost 0. With too few medals a shortage message is pushed;
		/// otherwise confirmation dialog 104 is shown.
		/// </summary>
		public bool GroupWorkSelectSkip(Group group)
		{
			int skipTimeMedal = 0;
			int mecWork = group.mecWork_;
			if (mecWork != 2)
			{
				if (mecWork != 4)
				{
					if (mecWork != 6)
					{
						if (mecWork == 7)
						{
							DataPack mecData = group.mecData_;
							skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetEvolutionTime(mecData, (long)(apdat_.GetEvolutionTime(mecData) - group.mecProgress_)));
						}
					}
					else
					{
						Car car = group.car_;
						skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - group.mecProgress_)));
					}
				}
				else
				{
					CarData carData_ = apdat_.carData_[group.mecCar_];
					skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetTuneTime(carData_, group.mecCarTune_, (long)(carData_.GetTuneProgressMax(group.mecCarTune_) - group.mecProgress_)));
				}
			}
			else
			{
				ItemData itemData = apdat_.itemData_[group.mecResearchItem_];
				skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetResearchTime(itemData, (long)(itemData.GetResearchProgressMax() - group.mecProgress_)));
			}
			bool flag = !apdat_.CheckMedal(skipTimeMedal);
			bool result;
			if (flag)
			{
				result = Push(LT("GPメダルが不足しています"), 2, skipTimeMedal);
			}
			else
			{
				dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT(SubForm.BUTTONSTR_HAI_IIE));
				dialog_.dialogId_ = 104;
				result = base.Push(dialog_);
			}
			return result;
		}
		
		/// <summary>
		/// Recomputes the same cost as GroupWorkSelectSkip, so both must stay in step. The local
		/// type_ (10–13 per work kind, 14 otherwise) is the usage category passed to SubMedal.
		/// </summary>
		public void GroupWorkDecideSkip(Group group)
		{
			int type_ = 14;
			int skipTimeMedal = 0;
			int mecWork = group.mecWork_;
			if (mecWork != 2)
			{
				if (mecWork != 4)
				{
					if (mecWork != 6)
					{
						if (mecWork == 7)
						{
							DataPack mecData = group.mecData_;
							skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetEvolutionTime(mecData, (long)(apdat_.GetEvolutionTime(mecData) - group.mecProgress_)));
							type_ = 13;
						}
					}
					else
					{
						Car car = group.car_;
						skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - group.mecProgress_)));
						type_ = 12;
					}
				}
				else
				{
					CarData carData_ = apdat_.carData_[group.mecCar_];
					skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetTuneTime(carData_, group.mecCarTune_, (long)(carData_.GetTuneProgressMax(group.mecCarTune_) - group.mecProgress_)));
					type_ = 11;
				}
			}
			else
			{
				ItemData itemData = apdat_.itemData_[group.mecResearchItem_];
				skipTimeMedal = TimeManager.GetSkipTimeMedal(group.GetResearchTime(itemData, (long)(itemData.GetResearchProgressMax() - group.mecProgress_)));
				type_ = 10;
			}
			apdat_.SubMedal(skipTimeMedal, type_, 4, new int[0]);
			group.CompleteWork();
		}
		
		/// <summary>
		/// Pushes confirmation dialog 109 with a message per work kind; other kinds show an empty
		/// message.
		/// </summary>
		public bool GroupWorkSelectCancel(Group group)
		{
			string str = string.Empty;
			int mecWork = group.mecWork_;
			if (mecWork != 2)
			{
				if (mecWork != 4)
				{
					if (mecWork != 6)
					{
						if (mecWork == 7)
						{
							str = LT("進化を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
						}
					}
					else
					{
						str = LT("マシンの解析を中止します");
					}
				}
				else
				{
					str = LT("車種の改良を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
				}
			}
			else
			{
				str = LT("研究を中止して、\n使った<pic=pt>研究ﾃﾞｰﾀを戻します");
			}
			dialog_ = MakeDialog(str, LT(SubForm.BUTTONSTR_HAI_IIE), 1);
			dialog_.dialogId_ = 109;
			return base.Push(dialog_);
		}

		public void GroupWorkDecideCancel(Group group)
		{
			group.CancelWork();
		}
		
		/// <summary>
		/// Removes one entry and decrements every remaining value greater than or equal to it,
		/// keeping indices contiguous. For example, [4,1,7,2] at index 0 becomes [1,6,2].
		/// </summary>
		public int[] RemoveGarageList(int[] list, int index)
		{
			int num = list[index];
			list = Util.ArrayRemove(list, index);
			for (int i = 0; i < list.Length; i++)
			{
				bool flag = num <= list[i];
				if (flag)
				{
					list[i]--;
				}
			}
			return list;
		}
	}
}
