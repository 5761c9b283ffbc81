/*
 * Draws three screen types of the sub-form: a head-selection overlay over the previous form, a
 * window for changing a car's parts, and an animated compose-execute window. All three read state
 * held on the form: selection, focus, scroll and mode fields, the car and part being edited, frame
 * counters, and the lists list1_, ary1_ and qlist1_. The head overlay delegates row layout to
 * swipeBox_. The compose screen draws the objects in objMan_ by their type and state. Each Push
 * call on the Graphics object is paired with a matching Pop in the same method, so the drawing
 * state is left as it was found.
 */
using System;
using java.lang;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using game;
using game.paint;
using game.ui;
using data;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		void TYPE_HEAD_SELECT_Draw(Graphics g)
		{
			g.PushOrigin(0, 0, false);
			// Touch registration is switched off while the previous form is drawn as a backdrop,
			// so its touch areas are not registered for this frame. It is switched back on before
			// this overlay adds its own touch areas.
			view_.SetTouchRegistEnable(false);
			int formIndex = formMan_.GetFormIndex(this);
			// The form just below this one in formMan_ is cast to SubForm, so a different form
			// type there would make the cast throw. forceDraw_ is set only around this one Draw
			// call and is cleared right after it.
			SubForm subForm = (SubForm)formMan_.GetForm(formIndex - 1);
			subForm.forceDraw_ = true;
			subForm.Draw(g);
			subForm.forceDraw_ = false;
			view_.SetTouchRegistEnable(true);
				
			// A black fill at alpha 128 over the whole game area dims the backdrop form.
			g.SetColor(0, 0, 0, 128);
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				
			int height = swipeBox_.ItemHeight + 100;
			// Centres the swipe box at two thirds of the game height. For example, a height of 480
			// gives 320 minus half the box height.
			int y = (int)(view_.GetGameHeight() / 1.5f) - height / 2;
			swipeBox_.Draw(g, 0, y, view_.GetGameWidth(), height, delegate(Graphics g2, int x1, int y1, int width1, int height1, SwipeBox.SwipeItem item)
			       {
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
				apdat_.resTitle_.DrawSeb(g, x1, y1, 15);
				g.PopMatrix();
				// Item numbers are shown one-based, so index 0 is drawn as 1.
				apdat_.DrawNumImage(g, 142, item.Index + 1, x1 + 39, y1 + 6, 0, 2);
				// owner_.head_ is set to each row's head before DrawOwner, so every row renders
				// the owner wearing that head. After the loop it keeps the head of the last row
				// drawn.
				owner_.head_ = list1_[item.index_];
				apdat_.DrawOwner(g, x1 + width1 / 2 - 2, y1 + height1, 27, apdat_.GetBodyFrame(27, loopCounter_), owner_);
			});
				
			int scrollValue = swipeBox_.GetScrollValue();
			int scrollLargeChange = swipeBox_.GetScrollLargeChange();
			int scrollMaximum = swipeBox_.GetScrollMaximum();
			int alpha = 0;
			// The bar's alpha comes from value1_ through Graph.Easing between 255 and 0. While
			// value1_ is zero or negative, alpha stays 0 and the bar is not drawn.
			if (value1_ > 0)
			{
				alpha = Graph.Easing(255, 0, 20, value1_ - 20, 0);
			}
			// The bar appears only when the content is longer than one visible page and the alpha
			// is not zero.
			if (scrollMaximum > scrollLargeChange && alpha != 0)
			{
				g.PushRenderMode(1, alpha, 255 - alpha);
				int barX = 0;
				int barY = y + height / 2 + 35;
				int gameWidth = view_.GetGameWidth();
				apdat_.DrawSebRepeat(g, apdat_.resCom_, barX, barY, 141, 0, gameWidth);
				// The thumb width is proportional to the visible fraction. For example, a large
				// change of 3 with a maximum of 12 on a 240-wide screen gives a thumb 60 wide.
				int thumbWidth = scrollLargeChange * gameWidth / scrollMaximum;
				// The thumb's x position is eased from 0 to gameWidth minus thumbWidth as
				// scrollValue runs across scrollMaximum.
				int thumbX = Graph.Easing(0, gameWidth - thumbWidth, scrollMaximum, scrollValue, 0);
				apdat_.DrawSebRepeat(g, apdat_.resCom_, thumbX, barY, 141, 1, thumbWidth);
				g.PopRenderMode();
			}
			g.PopOrigin();
		}

		void TYPE_EQUIP_PARTS_Draw(Graphics g)
		{
			// The returned rect is used here by index: [9] as the left edge, [7] as the right
			// edge, [10] as the width, and [6] and [8] as the top and bottom anchors of the
			// content.
			int[] rect = DrawWindow(g, 218, 206, MyFormBase.LT("パーツの変更"), 8, 44, 21, 4);
			int left = rect[9] + 10;
			int y = GetBoxHeaderY(rect[6]);
			int specY;
			DataPack selected = null;
			// selected stays null when select_ is outside ary1_. The comparison, the equipment
			// text and the info panel then show nothing for a candidate.
			if (0 <= select_ && select_ < ary1_.Size())
			{
				selected = (DataPack)ary1_.ElementAt(select_);
			}
			int carX = rect[9] + 24 + 10;
			int centerY = rect[6] - 14;
			int direction = 4;
			apdat_.DrawDuraCircle(g, carX, centerY, car_.durability_, car_.GetSpeck(0, true, true));
			apdat_.DrawCar(g, carX, centerY, new PaintCar(car_, direction, 0, 0, 0).SetLoop(loopCounter_), 0, -1);
			g.PushFont(8);
			// Six slots are laid out as two columns of three rows, with i / 3 as the column and i
			// % 3 as the row. The -1 leaves slot 4 empty, and i = 5 puts speck 7 in column 1, row
			// 2.
			int[] specks = new int[]
			{ 1, 2, 3, 0, -1, 7 };
			for (int i = 0; i < specks.Length; i++)
			{
				int speckIndex = specks[i];
				if (speckIndex != -1)
				{
					specY = rect[6] - 35 + i % 3 * 12;
					int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 80, rect[7] - 10, 10, i / 3, 2, true);
					// The value edge of the left column moves right by 5. In the right column the
					// label edge moves right by 5 instead.
					if (i / 3 == 0)
					{
						area[1] += 5;
					}
					else
					{
						area[0] += 5;
					}
					int newValue;
					int durability = car_.durability_;
					int diffColor = Graphics.GetColorOfRGB(30, 30, 30);
					int currentValue = car_.GetSpeck2(speckIndex, true, true);
					// With focus on the list, the candidate part is swapped into
					// car_.parts_[arg1_] only long enough to read the new stat. It is then swapped
					// back to parts_, which must be the part currently equipped in that slot, or
					// the car would keep the candidate.
					if (focus_ == 1)
					{
						Parts candidate = (selected == null) ? null : selected.Get<Parts>();
						int[] equipDurability = car_.GetEquipDurability(arg1_, candidate);
						durability = equipDurability[0];
						car_.parts_[arg1_] = candidate;
						newValue = car_.GetSpeck2(speckIndex, true, true);
						car_.parts_[arg1_] = parts_;
						// For speck 7 the colour sense is reversed: a rise is drawn red and a fall
						// blue. For the other specks a rise is blue and a fall red.
						if (speckIndex == 7)
						{
							if (currentValue < newValue)
							{
								diffColor = Graphics.GetColorOfRGB(255, 0, 0);
							}
							if (currentValue > newValue)
							{
								diffColor = Graphics.GetColorOfRGB(60, 60, 255);
							}
						}
						else
						{
							if (currentValue < newValue)
							{
								diffColor = Graphics.GetColorOfRGB(0, 0, 255);
							}
							if (currentValue > newValue)
							{
								diffColor = Graphics.GetColorOfRGB(255, 60, 60);
							}
						}
					}
					else
					{
						newValue = car_.GetSpeck2(speckIndex, true, true);
					}
					// Speck 0 is drawn as durability over the stat value. When focused, the
					// durability comes from GetEquipDurability for the candidate.
					if (speckIndex == 0)
					{
						g.SetColor(60, 100, 200);
						g.DrawText(MyFormBase.LT("耐久"), area[0], specY, 22, 0);
						g.SetColor(diffColor);
						g.SetColor(30, 30, 30);
						g.DrawString(durability + "/" + newValue, area[1], specY, 4);
					}
					else if (speckIndex == 7)
					{
						g.SetColor(diffColor);
						g.DrawString(data.CarData.GetSpeckText(speckIndex, newValue, false, true), area[1], specY, 4);
					}
					else
					{
						g.SetColor(60, 100, 200);
						g.DrawString(data.CarData.SPECKNAMES2[speckIndex], area[0], specY);
						g.SetColor(30, 30, 30);
						g.DrawString(data.CarData.GetSpeckText(speckIndex, newValue, false, true), area[1] - 16 - 1, specY, 4);
						// The change is printed only when it is not zero. Positive values get an
						// explicit "+", and negative ones carry the minus sign from the integer's
						// text.
						int diff = newValue - currentValue;
						if (diff != 0)
						{
							g.SetColor(diffColor);
							string text = diff + "";
							if (diff > 0)
							{
								text = "+" + diff;
							}
							g.DrawString(text, area[1] - 16, specY);
						}
					}
				}
			}
			g.PopFont();
			// The scroll bar is sized for five visible rows. The flag 131072 also appears in the
			// row touch values below.
			DrawScroll(g, rect, ary1_.Size(), 5, 0, 131072);
			y = rect[6] + 9;
			g.PushFont(10);
			// Five rows are drawn starting at scrollValue_, and indices past the end of ary1_ are
			// skipped. Each row advances y by 20.
			for (int j = 0; j < 5; j++)
			{
				int index = scrollValue_ + j;
				if (index < ary1_.Size())
				{
					DataPack pack = (DataPack)ary1_.ElementAt(index);
					Parts itemParts = (pack == null) ? null : pack.Get<Parts>();
					if (itemParts != null)
					{
						apdat_.DrawIcon(g, rect[9] + 10, y - 3, itemParts, true, true, 50);
					}
					int textX = rect[9] + 30;
					// Only the row holding the currently equipped part gets the selected
					// background.
					if (!(parts_ == null) && parts_ == itemParts)
					{
						g.SetColor(main.AppData.COLOR_SELECTED);
						g.FillRect(textX - 1, y - 2, rect[7] - 10 - textX + 2, 14);
					}
					int textColor = (select_ == index) ? main.AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
					// Rows whose pack has opt_[0] equal to 0 are drawn in grey, which overrides
					// the selection text colour.
					if (pack != null && pack.opt_ != null)
					{
						int available = pack.opt_[0];
						if (available == 0)
						{
							textColor = Graphics.GetColorOfRGB(128, 128, 128);
						}
					}
					if (select_ == index && focus_ == 1)
					{
						int bgX = textX;
						// A row with no Parts is the "remove part" entry. Its focus background
						// starts at the window's left margin instead of the text column.
						if (itemParts == null)
						{
							bgX = left;
						}
						g.SetColor(main.AppData.COLOR_SELECT_BG);
						g.FillRect(bgX - 1, y - 2, rect[7] - 10 - bgX + 2, 14);
					}
					if (itemParts == null)
					{
						g.SetColor(textColor);
						g.DrawString(MyFormBase.LT("[パーツを外す]"), rect[9] + rect[10] / 2, y, 2);
					}
					else
					{
						PartsData partsData = itemParts.GetData();
						// In mode_ 0 a row shows the name, part type and fuel cost. In any other
						// mode the name is clipped to 60 px and followed by performance cells.
						if (mode_ == 0)
						{
							g.SetColor(textColor);
							GraphicsExtensions.DrawString(g, pack, textX, y, 0);
							g.SetColor(60, 100, 200);
							g.DrawText(itemParts.GetPartsType().name_, rect[7] - 70 - 21, y, 42, 2);
							g.SetColor(textColor);
							g.DrawString(apdat_.GetFuelText(itemParts.GetFuelCost(-1)), rect[7] - 10, y, 4);
						}
						else
						{
							g.PushClip((float)textX, (float)(y - 2), 60f, 14f);
							g.SetColor(textColor);
							GraphicsExtensions.DrawString(g, pack, textX, y, 0);
							g.PopClip();
							int cellWidth = 45;
							int cellX = rect[7] - 10 - cellWidth;
							// The first cell starts one 45-wide cell in from the right margin and
							// is shifted left by 50 per extra cell, as counted by ClampMax. The
							// loop stops at the first cell that DrawPartsPerfomanceInfo reports as
							// not drawn.
							cellX -= (cellWidth + 5) * main.AppData.ClampMax(partsData.displayPerformances_.Length - 1, 1);
							for (int k = 0; k < partsData.displayPerformances_.Length; k++)
							{
								bool drawn = DrawPartsPerfomanceInfo(g, cellX, y, cellWidth, partsData.displayPerformances_[k], itemParts, null, 10);
								if (!drawn)
								{
									break;
								}
								cellX += cellWidth + 5;
							}
						}
						if (apdat_.CheckWorkEvolution(pack))
						{
							apdat_.DrawWorkEvolutionMark(g, rect[9] - 8, y - 3, pack, 0);
						}
					}
					// The touch value combines the row index with the 131072 flag, so a handler
					// can recover the ary1_ index from the low bits.
					surface.GameView.AddTouch(g, 11, textX - 1, y - 2, rect[7] - 10 - textX + 2, 14, 131072 | index, TouchOption.Create(16).ExtendValues(1441793));
					y += 20;
				}
			}
			y = rect[8] - 19;
			g.SetColor(main.AppData.COLOR_RULED_LINE);
			g.DrawLine(rect[9] + 2, y, rect[7] - 3, y);
			y += 4;
			if (selected != null)
			{
				Parts info = selected.Get<Parts>();
				DrawPartsInfo(g, rect[9] + 5, y, rect[10] - 10, info, null, false, 10);
			}
			g.PopFont();
			y = GetBoxFooterY(rect[8]);
			if (selected != null && focus_ == 1)
			{
				// Packs of type_ 1 take their text from Parts.GetExplain. Other types read
				// explain_ from PartsData.
				string explain = (selected.type_ != 1) ? selected.Get<PartsData>().explain_ : selected.Get<Parts>().GetExplain();
				g.SetColor(60, 100, 200);
				g.DrawString(explain, 120, y, 2);
			}
			else
			{
				g.SetColor(60, 100, 200);
				g.DrawString(MyFormBase.LT("装着するパーツを選んでください"), 120, y, 2);
			}
		}
	
	void TYPE_COMPOSE_EXECUTE_Draw(Graphics g)
	{
			// The window height depends on the target: with parts_ set it is 216 - 42 = 174, and
			// otherwise (a car) it is 216 - 20 = 196.
			int height = 216;
			if (parts_ != null)
			{
				height -= 42;
			}
			else
			{
				height -= 20;
			}
			int[] rect = DrawWindow(g, 206, height, MyFormBase.LT("合成実行"), 8, 8, 21, 4);
			int y = GetBoxHeaderY(rect[6]);
			int boxX = rect[9] + 10;
			int boxY = rect[6] + 5;
			int boxWidth = rect[10] - 20 - 1;
			int boxHeight = 95;
			int stageY = boxY + 5;
			// baseY sits on the stage sprite, using the height of its bounding rect, and is the
			// vertical origin for every object below.
			int baseY = stageY + resEvents_[2].seb[1].GetBoundingRect()[3] - 14;
			if (value2_ == 1)
			{
				baseY -= 10;
			}
			// In mode_ 0 the scene slides down 10 px into place over 10 frames, while the black
			// cover drawn after the objects fades out.
			if (mode_ == 0)
			{
				baseY += Graph.Easing(-10, 0, 10, frame_, 0);
			}
			resEvents_[2].DrawSebAnchor(g, boxX + boxWidth / 2, boxY, 0, 2, 2);
			resEvents_[2].DrawSebAnchor(g, boxX + boxWidth / 2, stageY, 1, 0, 2);
			// Objects are z-sorted before the loop so they are drawn in sorted order. Killed
			// objects are skipped.
			objMan_.ZSort();
			foreach (MyObject o in objMan_.list_)
			{
				if (!o.kill)
				{
					if (o.seb != null)
					{
						// Sprite objects with a negative frame or count are not drawn yet.
						if (o.seb != null && o.frame >= 0 && o.count >= 0)
						{
							o.seb.DrawFrame(g, (int)o.x, (int)o.y - (int)o.h + baseY, o.seb.GetManager().img, o.frame);
						}
					}
					else
					{
						if (o.type == 0)
						{
							DataPack pack = o.data;
							int shake = 0;
							bool blended = false;
							// A type 0 object in state 1 shakes by 1, 2, 2 and 1 px for counts 0
							// to 3, with a white flash. The blend pushed here is popped only when
							// blended is set.
							if (o.state == 1 && o.count < 10)
							{
								if (o.count == 0 || o.count == 3)
								{
									shake = 1;
								}
								if (o.count == 1 || o.count == 2)
								{
									shake = 2;
								}
								int flash = Graph.Easing(255, 0, 5, o.count, -80);
								g.PushBlendMode(1, 255, 255, 255, flash);
								blended = true;
							}
							// A pack of type_ 3 is drawn as a car. Anything else is drawn as a
							// part with a shadow on the baseline.
							if (pack.type_ == 3)
							{
								apdat_.DrawCar(g, (int)o.x, (int)o.y + baseY - (int)o.h, new PaintCar(pack.Get<Car>(), 1, 0, 0, shake), 0, -1);
							}
							else
							{
								apdat_.DrawPartsShadow(g, (int)o.x, (int)o.y + baseY, pack.Get<Parts>(), 100, true, -1);
								apdat_.DrawParts(g, (int)o.x, (int)o.y + baseY - (int)o.h + shake, pack.Get<Parts>(), 100, apdat_.GetDrawParts(false, false, true, true, true), true, false);
							}
							if (blended)
							{
								g.PopBlendMode();
							}
						}
						else
						{
							if (o.type == 1)
							{
								DataPack item = o.data;
								int iconX = 120;
								int iconY = baseY - 16;
								float scale = 1f;
								float distance = 0f;
								int alpha = 0;
								// In state 1 the icon moves out from 30 to 50 px and fades in. In
								// state 2 it moves back toward the centre and shrinks to 0.3.
								// Adding 1000 to alpha selects blend mode instead of render mode,
								// so 1128 gives blendType 1 with alpha 128. After count - 2 passes
								// 5, alpha is 0 and the icon is hidden.
								if (o.state == 1)
								{
									distance = Graph.Easing(30, 50, 4, o.count, 80);
									alpha = Graph.Easing(0, 255, 4, o.count, 80);
								}
								else
								{
									if (o.state == 2)
									{
										distance = Graph.Easing(50, 0, 5, o.count - 2, -80);
										alpha = 1000 + Graph.Easing(0, 255, 5, o.count, 80);
										scale = Graph.Easing(scale, 0.3f, 5f, o.count - 2, -80);
										if (o.count - 2 > 5)
										{
											alpha = 0;
										}
									}
								}
								if (alpha > 0)
								{
									// The icon orbits the point (120, baseY - 16). Sin drives x
									// and Cos is subtracted from y, so angle 0 places it straight
									// above the centre.
									iconX = (int)(iconX + FastMath.Sin(o.angle) * distance);
									iconY = (int)(iconY - FastMath.Cos(o.angle) * distance);
									int blendType = alpha / 1000;
									alpha %= 1000;
									if (blendType == 0)
									{
										g.PushRenderMode(1, alpha, 255 - alpha);
									}
									else
									{
										if (blendType == 1)
										{
											g.PushBlendMode(1, 255, 255, 255, alpha);
										}
									}
									Matrix m = Matrix.Scale(scale * 0.67f, scale * 0.67f, 0f, 0f);
									g.PushMatrix(m);
									apdat_.resGame_.DrawSeb(g, iconX, iconY, 39);
									g.PopMatrix();
									g.PushMatrix(Matrix.Scale(scale, scale, 0f, 0f));
									g.PushMatrix(Matrix.Translate(-8f, -8f));
									if (item.type_ == 3)
									{
										apdat_.DrawIcon(g, iconX, iconY, item.Get<Car>(), false);
									}
									else if (item.type_ == 9)
									{
										apdat_.DrawIcon(g, iconX, iconY, item.Get<CarKit>(), false);
									}
									else if (item.type_ == 1)
									{
										apdat_.DrawIcon(g, iconX, iconY, item.Get<Parts>(), false, false, 50);
									}
									else if (item.type_ == 4)
									{
										apdat_.DrawIcon(g, iconX, iconY, item.Get<ItemData>(), false);
									}
									g.PopMatrix();
									g.PopMatrix();
									// Sprite 39 is drawn again over the icon at a fixed 64/191
									// render mode, then the render mode is reset.
									g.SetRenderMode(1, 64, 191);
									g.PushMatrix(m);
									apdat_.resGame_.DrawSeb(g, iconX, iconY, 39);
									g.PopMatrix();
									g.SetRenderMode();
									if (blendType == 0)
									{
										g.PopRenderMode();
									}
									else
									{
										if (blendType == 1)
										{
											g.PopBlendMode();
										}
									}
								}
							}
							else
							{
								if (o.type == 2)
								{
									int gap = 2;
									// The label width is sprite 79's width, plus the gap, plus one
									// digit width times the digit count of list1_[0]. The label is
									// centred on x = 120.
									int labelWidth = apdat_.resCom_.seb[79].GetBoundingRect()[2] + gap + apdat_.resCom_.seb[21].GetBoundingRect()[2] * Util.GetNumFigures(list1_[0]);
									int labelX = 120 - labelWidth / 2;
									int labelY = Graph.Easing(baseY - 30, baseY - 55, 5, o.count, 80);
									apdat_.resCom_.DrawSeb(g, labelX, labelY + 1, 79, 0);
									labelX += apdat_.resCom_.seb[79].GetBoundingRect()[2] + gap;
									apdat_.DrawNumImage(g, 173, list1_[0], labelX, labelY, 0, 0);
									// When value1_ is 1, an extra sprite appears from count 4. It
									// first flashes out while zooming from 2 down, then from count
									// 5 pulses on a 20-count cycle. The zoom is forced to 1 at
									// count 6.
									if (value1_ == 1)
									{
										int count = o.count - 4;
										if (count >= 0)
										{
											int flashAlpha = Graph.Easing(255, 0, 5, count, -80);
											if (count >= 5)
											{
												flashAlpha = Util.Easing2(0, 128, 20, (count - 5) % 20, 0);
											}
											g.PushBlendMode(1, 255, 255, 255, flashAlpha);
											float zoom = Graph.Easing(2f, 0.95f, 5f, count, 80);
											if (count == 6)
											{
												zoom = 1f;
											}
											g.PushMatrix(Matrix.Scale(zoom, zoom, 0f, 0f));
											apdat_.resGame_.DrawSebAnchor(g, 120, baseY - 41, 40, 0, 2);
											g.PopMatrix();
											g.PopBlendMode();
										}
									}
								}
								else
								{
									if (o.type == 3)
									{
										// The level, experience and rarity come from car_ when it
										// is set and from parts_ otherwise, so one of the two must
										// be non-null.
										int level;
										if (car_ != null)
										{
											level = car_.level_;
										}
										else
										{
											level = parts_.level_;
										}
										int exp;
										if (car_ != null)
										{
											exp = car_.exp_;
										}
										else
										{
											exp = parts_.exp_;
										}
										int nextExp;
										if (car_ != null)
										{
											nextExp = car_.GetNextExp();
										}
										else
										{
											nextExp = parts_.GetNextExp();
										}
										int rare;
										if (car_ != null)
										{
											rare = car_.GetRare();
										}
										else
										{
											rare = parts_.GetRare();
										}
										int levelY = boxY + boxHeight - 3;
										apdat_.DrawSebLevel(g, boxX + 1, levelY, rare, 64);
										apdat_.DrawLevel(g, boxX + 18, levelY, car_, null, parts_, level, false, 65);
										int gaugeX = boxX + 60;
										apdat_.resCom_.DrawSebAnchor(g, gaugeX - 1, levelY, 79, 0, 68);
										apdat_.DrawSebGauge(g, gaugeX, levelY - 9, boxX + boxWidth - 1 - gaugeX, 65, exp, nextExp, 0, 3);
									}
									else
									{
										if (o.type == 4)
										{
											// The type 4 sprite starts fading at count 15 and
											// rises 1 px per count.
											int fade = Graph.Easing(255, 0, 5, o.count - 15, 0);
											g.SetRenderMode(1, fade, 255 - fade);
											g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0f, 0f));
											apdat_.resCom_.DrawSeb(g, 120f, baseY - 16 - o.count, 56);
											g.PopMatrix();
											g.SetRenderMode();
										}
									}
								}
							}
						}
					}
				}
			}
			if (mode_ == 0)
			{
				int fade = Graph.Easing(255, 0, 10, frame_, 0);
				g.SetColor(0, 0, 0, fade);
				g.FillRect(boxX, boxY, boxWidth, boxHeight);
			}
			y = boxY + boxHeight + 8;
			// A car lists its MAINSPECKS in two columns, 21 px per row. A nonzero
			// qlist1_[speck][1] gain is shown in blue and slides in as qlist1_[speck][2] advances.
			if (car_ != null)
			{
				int k = 0;
				while (k < CarData.MAINSPECKS.Length)
				{
					int speck = CarData.MAINSPECKS[k];
					int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 10, rect[7] - 10, 10, k % 2, 2, true);
					int rowY = y + k / 2 * 21;
					g.SetColor(30, 30, 30);
					apdat_.DrawNumImage(g, 24, car_.GetSpeck(speck, true, true), area[1] - 30, rowY + 1, 0, 4);
					if (qlist1_[speck][1] != 0)
					{
						g.SetColor(0, 0, 255);
						g.DrawString("+" + qlist1_[speck][1], area[1] - 30 + 2 + Graph.Easing(-5, 0, 3, qlist1_[speck][2], 80), rowY);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(CarData.SPECKNAMES[speck], area[0], rowY);
					k++;
				}
			}
			else
			{
				PartsData partsData = parts_.GetData();
				for (int i = 0; i < partsData.displayPerformances_.Length; i++)
				{
					int performance = partsData.performance_[partsData.displayPerformances_[i]][0];
					int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 10, rect[7] - 10, 10, i % 2, 2, true);
					int rowY = y;
					// Performances 12 to 15 are drawn by DrawPartsPerfomanceInfo in the first
					// column's area, and the loop ends there.
					if (performance == 12 || performance == 13 || performance == 15 || performance == 14)
					{
						DrawPartsPerfomanceInfo(g, area[0], rowY, area[1] - area[0], partsData.displayPerformances_[i], parts_, null, 10);
						break;
					}
					g.SetColor(30, 30, 30);
					if (parts_.GetPerformance(performance) >= 0)
					{
						apdat_.DrawNumImage(g, 24, parts_.GetPerformance(performance), area[1] - 30, rowY + 1, 0, 4);
					}
					else
					{
						// Negative performance values are drawn as their absolute value with a ";"
						// glyph prefix from image set 25.
						apdat_.DrawNumImage(g, 25, ";", (long)System.Math.Abs(parts_.GetPerformance(performance)), string.Empty, area[1] - 30, rowY + 1, 0, 4);
					}
					if (qlist1_[performance][1] != 0)
					{
						g.SetColor(0, 0, 255);
						g.DrawString("+" + qlist1_[performance][1], area[1] - 30 + 2 + Graph.Easing(-5, 0, 3, qlist1_[performance][2], 80), rowY);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(PartsData.PERNAMES[performance], area[0], rowY);
				}
			}
			y = GetBoxFooterY(rect[8]);
			// In mode_ 5 text_ slides up 2 px per frame from 14 px below into a 12 px clip. From
			// frame 8 the continue sprite and a touch area appear and switch1_ is set.
			if (mode_ == 5)
			{
				g.PushClip(0f, (float)y, 240f, 12f);
				g.SetColor(30, 30, 30);
				g.DrawString2(text_, 120, y + main.AppData.ClampMin(14 - frame_ * 2, 0), 2);
				g.PopClip();
				if (frame_ >= 8)
				{
					apdat_.resCom_.seb[4].Frame();
					apdat_.resCom_.seb[4].Draw(g, rect[7] - 5, rect[2] - 5, apdat_.resCom_.img, -1);
					surface.GameView.AddTouch(2);
					switch1_ = true;
				}
			}
		}
	}
}
