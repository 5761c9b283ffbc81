/*
 * Draws every queued object of one z-sorted layer whose type bit is set in a caller-supplied mask.
 * Each queued object is an int array: slot 0 holds the type code that picks a switch branch, slots
 * 5 and 6 hold the screen position, slot 2 holds the depth, and the other slots hold per-type
 * arguments. Before each branch the loop may push a render or blend mode taken from slot 9, and a
 * light-map tint for the map cell packed into slot 11. It pops those after the branch, so no state
 * carries over to the next object. The branches read shared AppData state: the humans list, the
 * race or factory map, the resource managers, the save ints and the current selection.
 */
using System;
using java.util;
using form;
using game;
using game.map;
using game.paint;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using Math = System.Math;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Reads rows 0 to gameObjectSize_[zlist]-1 of gameObjects_[zlist]. typeBits is a mask
		/// indexed by type code. For example, (1&lt;&lt;1)|(1&lt;&lt;3) draws only type 1 and type
		/// 3 entries.
		/// </summary>
		public void DrawZSortObjects(Graphics g, int zlist, int typeBits)
		{
			Human human = null;
			Character character = null;
			// This is true unless the graphics state is exactly operator 0 with source ratio
			// EVENT_FIRST_RACE_CHAMP. Entries flagged in bit 1 of slot 7 are drawn only in that
			// mode and skipped in every other.
			bool flag = !(g.GetRenderModeOperator() == 0 && g.GetRenderModeSrcRatio() == EVENT_FIRST_RACE_CHAMP);
			// When save int 9 is 1, map chips that have a chip model draw a single default frame
			// instead of one frame per solid layer (see the type 3 branch).
			bool flag2 = save_.ints[9] == 1;
			int num = gameObjectSize_[zlist];
			int[][] array = gameObjects_[zlist];
			MeshManager meshManager = g.GetMeshManager();
			for (int i = 0; i < num; i++) {
				int[] array2 = array[i];
				int num2 = array2[0];
				// Skips entries whose type code has no bit in typeBits.
				if (!BitUtil.Check(typeBits, 1 << num2)) {
					continue;
				}
				bool flag3 = BitUtil.Check(array2[7], 1);
				if (flag3 && flag) {
					continue;
				}
				int num3 = -1;
				// Slot 9 packs mode*1000+value, and -1 means no extra mode. For example, 2128
				// gives mode 2 and value 128, which pushes render mode (1, 128,
				// EVENT_FIRST_RACE_CHAMP). Mode 3 pushes onto the blend stack instead of the
				// render stack, which is why the cleanup after the switch checks for 3.
				if (array2[9] != -1) {
					num3 = array2[9] / 1000;
					int num4 = array2[9] % 1000;
					if (num3 == 0) {
						g.PushRenderMode(1, num4, EVENT_FIRST_RACE_CHAMP - num4);
					}
					if (num3 == 1) {
						g.PushRenderMode(0, num4, 0);
					}
					if (num3 == 2) {
						g.PushRenderMode(1, num4, EVENT_FIRST_RACE_CHAMP);
					}
					if (num3 == 3) {
						g.PushBlendMode(1, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, num4);
					}
				}
				// The depth is set per entry, before any drawing for it, so each branch draws at
				// its own sort depth.
				meshManager.SetDepth(array2[2], false);
				bool flag4 = false;
				MapChip mapChip = null;
				// Slot 11 packs three 10-bit indices: bits 20-29, bits 10-19 and bits 0-9. For
				// example, (3<<20)|(7<<10)|2 reads mapchips_[7][3][2] and lightMap_[7][3]. The
				// race map is used whenever one is loaded, otherwise the factory map.
				if (array2[11] != -1) {
					int num5 = (array2[11] >> 20) & 1023;
					int num6 = (array2[11] >> 10) & 1023;
					int num7 = array2[11] & 1023;
					UnityEngine.Color color;
					if (mapRace_ != null) {
						try {
							mapChip = mapRace_.mapchips_[num6][num5][num7];
							color = mapRace_.lightMap_[num6][num5];
						}
						catch {
							throw;
						}
					}
					else {
						mapChip = mapFactory_.mapchips_[num6][num5][num7];
						color = mapFactory_.lightMap_[num6][num5];
					}
					// Every type except map chips (3) is tinted with the cell's light colour,
					// scaled from 0-1 floats to 0-255. flag4 remembers the push so it is popped
					// once after the branch.
					if (num2 != 3) {
						g.PushBlendMode(2, (int)(color.r * 255f), (int)(color.g * 255f), (int)(color.b * 255f), EVENT_FIRST_RACE_CHAMP);
						flag4 = true;
					}
				}
				switch (num2) {
				case 0:
					// Types 0 and 37 draw the same balloon, at full scale and at 0.67 scale.
					DrawFukidashi(g, array2[5], array2[6], array2[4], array2[8], 1f);
					break;
				case 37:
					DrawFukidashi(g, array2[5], array2[6], array2[4], array2[8], 0.67f);
					break;
				case 11:
					human = (Human)allHumans_.ElementAt(array2[1]);
					// Slot 4 acts as a frame counter. Below 20 only a small marker is drawn,
					// frames 20-24 draw nothing, and from 25 a second easing step lifts the full
					// window and number further.
					int num8 = array2[6] - 25 + Graph.Easing(3, 0, 4, array2[4], 0);
					if (array2[4] < 20) {
						resCom_.DrawSeb(g, array2[5], num8 - 2, 53);
					}
					else if (array2[4] >= 25) {
						num8 += Graph.Easing(3, 0, 4, array2[4] - 25, 0);
						DrawFukidashiWindow(g, array2[5], num8, 30);
						resCom_.DrawSeb(g, array2[5] - 17, num8 - 16, 45);
						int num9 = array2[5] + 5;
						// Two-digit and longer numbers are shifted 4 pixels left so the wider
						// figure stays inside the window.
						if (human.fukidashiArg_ >= 10) {
							num9 -= 4;
						}
						DrawNumImage(g, 44, human.fukidashiArg_, num9, num8 - 15 + 1, 2, 0);
						resCom_.DrawSeb(g, array2[5] + 5, num8 - 22, 52);
					}
					break;
				case 12:
					break;
				case 13:
					human = (Human)allHumans_.ElementAt(array2[1]);
					int num10 = array2[6] - 25 + Graph.Easing(3, 0, 4, array2[4], 0);
					if (array2[4] < 20) {
						resCom_.DrawSeb(g, array2[5], num10 - 2, 53);
					}
					else if (array2[4] >= 25) {
						num10 += Graph.Easing(3, 0, 4, array2[4] - 25, 0);
						// Fukidashi codes 36, 37 and 38 pick SPECKNAMES2 entries 1, 2 and 3. Any
						// other code leaves the label empty.
						string text = string.Empty;
						if (human.GetFukidashi() == 36) {
							text = CarData.SPECKNAMES2[1];
						}
						else if (human.GetFukidashi() == 37) {
							text = CarData.SPECKNAMES2[2];
						}
						else if (human.GetFukidashi() == 38) {
							text = CarData.SPECKNAMES2[3];
						}
						// Space is reserved for one more glyph than the number has digits, plus
						// one pixel. For example, 250 reserves 4 widths of sprite 24, plus 1.
						int num11 = resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(human.fukidashiArg_) + 1) + 1;
						// The argument is copied to a local so the draw callback uses the value
						// read here.
						int arg = human.fukidashiArg_;
						Balloon balloon = new Balloon(text, -15972869);
						balloon.SetSpace(0, num11, 0, 0, delegate(Graphics gra, float fy, RectangleF left, RectangleF right)
						{
							DrawNumImage(gra, 24, ";", arg, string.Empty, right.left + 1f, fy - 0.5f, 0f, 0);
						});
						balloon.Draw(g, array2[5], num10);
					}
					break;
				case 21:
					human = (Human)allHumans_.ElementAt(array2[1]);
					int num12 = array2[6] - 25 + Graph.Easing(3, 0, 4, array2[4], 0);
					if (array2[4] < 20) {
						resCom_.DrawSeb(g, array2[5], num12 - 2, 53);
					}
					else if (array2[4] >= 25) {
						num12 += Graph.Easing(3, 0, 4, array2[4] - 25, 0);
						// Same layout as type 13, with a fixed localized label and a right-hand
						// space sized from this human's argument.
						int arg2 = human.fukidashiArg_;
						int num13 = resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(arg2) + 1) + 1;
						Balloon balloon2 = new Balloon(Language.LT("経験", string.Empty), -15972869);
						balloon2.SetSpace(0, num13, 0, 0, delegate(Graphics gra, float fy, RectangleF left, RectangleF right)
						{
							DrawNumImage(gra, 24, ";", arg2, string.Empty, right.left + 1f, fy - 0.5f, 0f, 0);
						});
						balloon2.Draw(g, array2[5], num12);
					}
					break;
				case 1:
					// Human type 1 draws as a car, and types 0, 2 and 4 draw as a character using
					// its flag and head direction. Any other human type draws nothing.
					human = (Human)allHumans_.ElementAt(array2[1]);
					if (human.type_ == 1) {
						DrawCar(g, array2[5], array2[6], human, -1, 0);
						break;
					}
					if (human.type_ == 0 || human.type_ == 2 || human.type_ == 4) {
						Character character2 = characters_[human.characterIndex_];
						int num14 = human.flag_;
						DrawChara(g, array2[5], array2[6], array2[3], array2[4], character2, num14, human.headDir_);
						break;
					}
					break;
				case 31:
					resBody_.DrawSeb(g, array2[5], array2[6], array2[3], array2[4]);
					break;
				case 2:
					human = (Human)allHumans_.ElementAt(array2[1]);
					DrawCar(g, array2[5], array2[6], human, -1, 0);
					break;
				case 3:
				{
					// Slot 3 packs resource group*1000+sprite index. Group 1 with sprite index 0-2
					// uses the sub-manager of that same index, and everything else uses
					// sub-manager 0. For example, 1002 gives resChip_[1][2], sprite 2, and 1005
					// gives resChip_[1][0], sprite 5.
					int num15 = array2[3] / 1000;
					int num16 = 0;
					if (num15 == 1 && array2[3] % 1000 < 3) {
						num16 = array2[3] % 1000;
					}
					ResourceManager resourceManager = resChip_[num15][num16];
					Seb seb = resourceManager.seb[array2[3] % 1000];
					bool flag5 = false;
					// Chips carrying FLAG_RACELVUP, plus flag 256 on a race map or 16 on a factory
					// map, have their draws recorded into a mesh. The record must be closed by the
					// EndMeshRecord below, whose result is combined into the chip's stored mesh.
					if (mapChip != null && mapChip.Check(FLAG_RACELVUP)) {
						if (mapRace_ != null) {
							flag5 = mapChip.Check(256);
						}
						else {
							flag5 = mapChip.Check(16);
						}
					}
					if (flag5) {
						g.BeginMeshRecord();
					}
					// Slot 1 of -1 means no chip model. Slot 8 of -1 draws the default frame.
					// Otherwise, the two shorts split from slot 8 are taken as count then start
					// frame.
					if (array2[1] == -1) {
						if (array2[8] == -1) {
							DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], -1);
						}
						else {
							short[] array3 = BitUtil.Split(array2[8]);
							for (int num17 = 0; num17 < array3[0]; num17++) {
								DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], array3[1] + num17);
							}
						}
					}
					else {
						// The chip model index is slot 1 divided by 10000, so 30012 selects model
						// 3.
						int num18 = array2[1] / 10000;
						ChipModel chipModel = chipModels_[num18];
						if (array2[8] == -1) {
							// A default frame is drawn when save int 9 forces it or the model has
							// no solid layers. Otherwise one draw is made per solid layer, in
							// array order.
							if (flag2) {
								DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], -1);
							}
							else if (chipModel.solidLayers_.Length == 0) {
								DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], -1);
							}
							else {
								for (int num19 = 0; num19 < chipModel.solidLayers_.Length; num19++) {
									DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], chipModel.solidLayers_[num19]);
								}
							}
						}
						else {
							short[] array4 = BitUtil.Split(array2[8]);
							for (int num20 = 0; num20 < array4[0]; num20++) {
								DrawMapChip(g, array2[5], array2[6], mapChip, seb, resourceManager.img, array2[4], array4[1] + num20);
							}
						}
					}
					if (flag5) {
						mapChip.mesh_ = MeshRecord.Combine(mapChip.mesh_, g.EndMeshRecord());
					}
					break;
				}
				case 7:
				{
					// Resource selection is the same as for type 3, but there is no chip model,
					// light-map skip or mesh recording.
					int num21 = array2[3] / 1000;
					int num21_ = 0;
					if (num21 == 1 && array2[3] % 1000 < 3) {
						num21_ = array2[3] % 1000;
					}
					ResourceManager resourceManager2 = resChip_[num21][num21_];
					Seb seb2 = resourceManager2.seb[array2[3] % 1000];
					if (array2[8] == -1) {
						DrawMapChip(g, array2[5], array2[6], mapChip, seb2, resourceManager2.img, array2[4], -1);
					}
					else {
						short[] array5 = BitUtil.Split(array2[8]);
						for (int num22 = 0; num22 < array5[0]; num22++) {
							DrawMapChip(g, array2[5], array2[6], mapChip, seb2, resourceManager2.img, array2[4], array5[1] + num22);
						}
					}
					break;
				}
				case 4:
					if (array2[8] == -1) {
						// In the split branches of types 4, 5 and 6 the shorts are read the other
						// way round from type 3: element 0 is the start frame and element 1 the
						// count.
						resRace_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resRace_.img, array2[4], array2[8]);
					}
					else {
						short[] array6 = BitUtil.Split(array2[8]);
						for (int num23 = 0; num23 < array6[1]; num23++) {
							resRace_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resRace_.img, array2[4], array6[0] + num23);
						}
					}
					break;
				case 5:
					if (array2[8] == -1) {
						resGame_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resGame_.img, array2[4], array2[8]);
					}
					else {
						short[] array7 = BitUtil.Split(array2[8]);
						for (int num24 = 0; num24 < array7[1]; num24++) {
							resGame_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resGame_.img, array2[4], array7[0] + num24);
						}
					}
					break;
				case 6:
					if (array2[8] == -1) {
						resCom_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resCom_.img, array2[4], array2[8]);
					}
					else {
						short[] array8 = BitUtil.Split(array2[8]);
						for (int num25 = 0; num25 < array8[1]; num25++) {
							resCom_.seb[array2[3]].DrawFrame(g, array2[5], array2[6], resCom_.img, array2[4], array8[0] + num25);
						}
					}
					break;
				case 8:
					break;
				case 9:
					break;
				case 10:
					resGame_.DrawSeb(g, array2[5], array2[6], 120, 0);
					DrawSeb(g, array2[5], array2[6], resGame_.seb[array2[3]], resGame_.img, array2[4], array2[1], 1000);
					break;
				case 14:
					DrawOwner(g, array2[5], array2[6], array2[3], array2[4], owner_);
					break;
				case 15:
				{
					short[] array9 = BitUtil.Split(array2[1]);
					// Slot 1 is split into two shorts. Element 1 is the first map index and
					// element 0 the second, and layer 0 of that factory cell must be a MapChipF.
					DrawTankGauge(g, array2[5], array2[6], ((MapChipF)(object)mapFactory_.mapchips_[array9[1]][array9[0]][0]).GetBuilding());
					break;
				}
				case 16:
					resGame_.DrawSeb(g, array2[5], array2[6], 68, array2[4]);
					// Extra text appears only while the store holds more than its maximum. If a
					// type 4 object is selected, a highlighted redraw and a prompt are shown;
					// otherwise the time left until collection is shown.
					if (store_.GetTotal() > store_.GetMax()) {
						int num27 = array2[6] - 20;
						GameObject selectObject = frmGame_.GetSelectObject();
						if (selectObject != null && selectObject.type_ == 4) {
							g.PushRenderMode(1, 128, 128);
							g.PushBlendMode(1, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
							resGame_.DrawSeb(g, array2[5], array2[6], 68, array2[4]);
							g.PopBlendMode();
							g.PopRenderMode();
							// The label bobs 1 pixel: loopCounter_ 0-3 gives 0, 4-7 gives 1, 8-11
							// gives 0, and so on.
							num27 -= form.FormManager.GetInstance().loopCounter_ / 4 % 2;
							g.PushFont(6);
							string text2 = Language.LT("中を見る", string.Empty);
							int num28 = g.StringWidth(text2);
							DrawFukidashiWindow(g, array2[5], num27, num28 - 5);
							g.SetColor(172, 172, 172);
							// Each text is drawn twice, first offset in a dark or light shade as a
							// shadow, then in its main colour on top.
							g.DrawString(text2, array2[5], num27 - 12 + 1, 2);
							g.SetColor(12, 69, CHIP_DANCE_KAIRO);
							g.DrawString(text2, array2[5], num27 - 12, 2);
							g.PopFont();
						}
						else {
							string timeTextUnit = GetTimeTextUnit(store_.GetCollectTime(), true, 2, true, ' ');
							g.PushFont(6);
							int num29 = g.StringWidth(timeTextUnit);
							DrawFukidashiWindow(g, array2[5], num27, num29 - 5);
							g.SetColor(0, 0, 0);
							g.DrawString(timeTextUnit, array2[5], num27 - 10 + 0.5f, 2);
							g.SetColor(EVENT_FIRST_RACE_CHAMP, 60, 60);
							g.DrawString(timeTextUnit, array2[5], num27 - 10, 2);
							g.PopFont();
							string text3 = Language.LT("破棄まで", string.Empty);
							g.PushFont(4);
							g.SetColor(0, 0, 0);
							g.DrawString(text3, array2[5], num27 - 10 - 5.5f, 2);
							g.PopFont();
						}
					}
					break;
				case 17:
				{
					short[] array10 = BitUtil.Split(array2[1]);
					Building building = ((MapChipF)(object)mapFactory_.mapchips_[array10[1]][array10[0]][0]).GetBuilding();
					// Progress and total come from construction, or else from an upgrade. A total
					// of 0, meaning no building or neither state, skips the timer entirely.
					long num30 = 0L;
					long num31 = 0L;
					if (building != null) {
						if (building.isConstruct_) {
							num30 = building.progressConstructTime_;
							num31 = building.model_.GetBuildTime();
						}
						else if (building.isUpgrade_) {
							num30 = building.progressUpgradeTime_;
							num31 = building.GetUpgradeTime(-1);
						}
					}
					if (num31 != 0L) {
						DrawBuildTime(g, array2[5], array2[6], num30, num31, 1, 38);
					}
					break;
				}
				case 18:
				{
					Human human2 = (Human)allHumans_.ElementAt(array2[1]);
					DrawDuraCircle(g, array2[5], array2[6], array2[4], array2[3], 1f);
					break;
				}
				case 19:
				{
					// The chip from slot 11 must be a MapChipF with a building. A timer is drawn
					// right of the entry, and a 14x14 clipped icon box sits 35 pixels left of the
					// timer.
					Building building2 = ((MapChipF)mapChip).GetBuilding();
					int num32 = array2[5] + 30 + 5;
					int num33 = array2[6] - 30;
					DrawBuildTime(g, num32, num33, building2.laboTask_.passageTime_, building2.laboTask_.totalTime_, 0, 38);
					int num34 = num32 - 35;
					int num35 = num33 - 7;
					int num36 = 14;
					int num37 = 14;
					g.PushImageClip(num34, num35, num36, num37);
					// Worker tasks show the character whose index is slot 8 of the first queued
					// task. Research tasks show the technology icon.
					if (building2.laboTask_.type_ == 1 && building2.laboTask_.workTask_.Size() > 0) {
						int[] array11 = (int[])building2.laboTask_.workTask_.ElementAt(0);
						Character character3 = characters_[array11[8]];
						DrawChara(g, num34 + num36 / 2, num35 + num37, 0, 2, character3, 0, -1);
					}
					else if (building2.laboTask_.type_ == 0) {
						TechnologyData technologyData = building2.laboTask_.target_.Get<TechnologyData>();
						int[] sprite = resCom_.seb[8].GetSprite(technologyData.icon_, 0);
						// The icon source is trimmed to a square: 1 pixel off the top and its
						// height reduced by 2, with the width set equal to that height and
						// centred. For example, a 20x18 sprite gives a 16x16 crop starting 2
						// pixels in.
						int num38 = sprite[3] + 1;
						int num39 = sprite[5] - 2;
						int num40 = num39;
						int num41 = sprite[2] + (sprite[4] - num40) / 2;
						g.DrawScaledImage(resCom_.img[sprite[1]], num34, num35, num36, num37, num41, num38, num40, num39);
					}
					g.PopImageClip();
					break;
				}
				case 20:
					resGame_.DrawSeb(g, array2[5], array2[6], 92, array2[4]);
					GameObject selectObject2 = frmGame_.GetSelectObject();
					// Selecting a type 8 object redraws sprite 92 with an extra render and blend
					// mode as a highlight. Both are popped immediately.
					if (selectObject2 != null && selectObject2.type_ == 8) {
						g.PushRenderMode(1, 128, 128);
						g.PushBlendMode(1, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
						resGame_.DrawSeb(g, array2[5], array2[6], 92, array2[4]);
						g.PopBlendMode();
						g.PopRenderMode();
					}
					break;
				case 23:
				{
					short[] array12 = BitUtil.Split(array2[3]);
					human = (Human)allHumans_.ElementAt(array2[1]);
					float num42 = 1f;
					// While nitro is on, the flame scale follows the ignition frame: frames up to
					// 1 give 1.8, frame 2 gives 2.0, frame 3 gives 1.4, and later frames keep 1.
					// Otherwise it is nitroPower_/100, so 75 gives 0.75.
					if (human.nitroSwitch_) {
						if (human.nitroIgnitionFrame_ <= 1) {
							num42 = 1.8f;
						}
						else if (human.nitroIgnitionFrame_ == 2) {
							num42 = 2f;
						}
						else if (human.nitroIgnitionFrame_ == 3) {
							num42 = 1.4f;
						}
					}
					else {
						num42 = (float)human.nitroPower_ / 100f;
					}
					DrawNitroBoost(g, array2[5], array2[6], array2[4], array12[0], array12[1], num42);
					break;
				}
				case 24:
					// The sprite is turned by slot 3 plus 180 degrees. The matrix is popped right
					// after so later entries are unrotated.
					g.PushMatrix(Matrix.RotateTemporary(array2[3] + 180, 0f, 0f));
					resRace_.DrawSeb(g, array2[5], array2[6], 39, array2[4]);
					g.PopMatrix();
					break;
				case 26:
					resRace_.DrawSeb(g, array2[5], array2[6], 7, array2[3]);
					resRace_.DrawSeb(g, array2[5], array2[6], 8, array2[4]);
					break;
				case 27:
				{
					// Slot 3 holds seconds and is converted to milliseconds. The text is drawn in
					// a 44-wide box centred on x, with a black copy offset half a pixel beneath
					// it.
					string timeTextUnit2 = GetTimeTextUnit(array2[3] * 1000L, true, 3, true, ' ');
					g.PushFont(6);
					g.SetColor(0, 0, 0);
					g.DrawText(timeTextUnit2, array2[5] + 0.5f - 22f, array2[6] + 0.5f, 44f, 2);
					g.SetColor(EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP, EVENT_FIRST_RACE_CHAMP);
					g.DrawText(timeTextUnit2, array2[5] - 22, array2[6], 44f, 2);
					g.PopFont();
					break;
				}
				case 28:
					// Slot 3 ranges pick the icon kind. Below 10000, the item index is
					// (slot3%10000)/10, so 1234 gives item 123. Below MOVING_COST1 a fixed sprite
					// is drawn. Below 30000, slot3%10000 is a group index whose data type selects
					// the icon.
					if (array2[3] < 10000) {
						ItemData itemData = itemData_[array2[3] % 10000 / 10];
						DrawIcon(g, array2[5], array2[6], itemData, false);
					}
					else if (array2[3] < MOVING_COST1) {
						CarData carData = carData_[array2[3] % 10000 / 10];
						resCom_.DrawSeb(g, array2[5] + 1, array2[6] + 1, 8, 20);
					}
					else if (array2[3] < 30000) {
						Group group = groups_[array2[3] % 10000];
						DataPack mecData_ = group.mecData_;
						if (mecData_.type_ == 1) {
							PartsTypeData partsType = mecData_.Get<Parts>().GetPartsType();
							resCom_.DrawSeb(g, array2[5], array2[6] + partsType.offset_ + 2, 8, mecData_.Get<Parts>().GetData().GetTypeIcon());
						}
						if (mecData_.type_ == 9) {
							resCom_.DrawSeb(g, array2[5] + 1, array2[6] + 3, 8, 64);
						}
					}
					break;
				case 29:
					DrawTouchGuide(g, array2[5], array2[6], array2[4]);
					break;
				case 30:
				{
					resGame_.DrawSeb(g, array2[5], array2[6], 29, array2[4]);
					long num43 = -1L;
					// Save int 23 is the current entry index. The next circuit moves one further
					// when save int 17 is set and save int 24 matches the entry id. The remaining
					// time is the circuit's interval minus time since the last race, floored at 0.
					// For example, an interval of 60000 with 45000 elapsed leaves 15000.
					if (save_.ints[23] != -1) {
						EntryData entryData = entryData_[save_.ints[23]];
						int num44 = entryData.nextCircuit_;
						if (save_.ints[17] != -1 && entryData.id_ == save_.ints[24]) {
							num44++;
						}
						if (num44 < entryData.circuits_.Length) {
							num43 = ClampMin(entryData.circuits_[num44][4] - (GetTimeMillis() - entryData.lastRaceTime_), 0L);
						}
					}
					// The value stays -1 when there is no entry or no circuit left, and then no
					// countdown is drawn.
					if (num43 >= 0L) {
						int num45 = array2[5] - 24;
						int num46 = array2[6] - 53 + array2[4];
						int num47 = 42;
						g.PushFont(8);
						string text4 = Language.LT("レースまで", string.Empty);
						if (save_.ints[23] != -1) {
							EntryData entryData2 = entryData_[save_.ints[23]];
							// The label changes when the next circuit is the entry's last one.
							if (entryData2.nextCircuit_ == entryData2.circuits_.Length - 1) {
								text4 = LT("最終戦まで");
							}
						}
						g.SetColor(252, 72, 10);
						Util.DrawTextShadow(g, text4, num45, num46 + 3, num47, Graphics.GetColorOfRGB(245, 222, 214), 2);
						Util.DrawTextShadow(g, GetTimeTextUnit(num43, true, 1, false, ' '), num45, num46 + 13, 34f, Graphics.GetColorOfRGB(245, 222, 214), 4);
						g.PopFont();
					}
					break;
				}
				case 32:
					human = (Human)allHumans_.ElementAt(array2[1]);
					// The easing offset is added twice with the same frame, and there is no frame
					// threshold here, unlike types 11, 13 and 21.
					int num48 = array2[6] - 25 + Graph.Easing(3, 0, 4, array2[4], 0);
					num48 += Graph.Easing(3, 0, 4, array2[4], 0);
					string text5 = skillData_[human.fukidashiArg_].name_;
					Balloon balloon3 = new Balloon(text5, -15972869);
					balloon3.Draw(g, array2[5], num48);
					break;
				case 33:
					human = (Human)allHumans_.ElementAt(array2[1]);
					int num49 = array2[6] - 25 + Graph.Easing(3, 0, 4, array2[4], 0);
					num49 += Graph.Easing(3, 0, 4, array2[4], 0);
					string text6 = itemData_[human.fukidashiArg_].name_;
					// The item id is captured so the balloon callback draws this human's item
					// icon, scaled to 0.83, left of the label.
					int itemId = human.fukidashiArg_;
					Balloon balloon4 = new Balloon(text6, -15972869);
					balloon4.SetSpace(15, 20, 0, 0, delegate(Graphics bg, float by, RectangleF bleft, RectangleF bright)
					{
						bg.PushMatrix(Matrix.ScaleTemporary(0.83f, 0.83f, 0f, 0f));
						DrawIcon(bg, bleft.left - 7f, by - 6f, itemData_[itemId], false);
						bg.PopMatrix();
						resCom_.DrawSebAnchor(bg, bright.right, by + 1f, 52, 0, 4);
					});
					balloon4.Draw(g, array2[5], num49);
					break;
				case 34:
				{
					human = (Human)allHumans_.ElementAt(array2[1]);
					Character character4 = human.GetCharacter();
					DrawEnergyGauge(g, array2[5], array2[6], character4.energy_, character4.GetEnergyMax(), 0.5f);
					break;
				}
				case 35:
				{
					human = (Human)allHumans_.ElementAt(array2[1]);
					// The first easing uses the raw frame, and the second uses the frame minus 25.
					int num50 = array2[6] + Graph.Easing(3, 0, 4, array2[4], 0);
					num50 += Graph.Easing(3, 0, 4, array2[4] - 25, 0);
					int num51;
					Balloon balloon5;
					{
						int arg3 = human.acquireExp_;
						// The left space fits sprite 79, plus one more glyph than the experience
						// value has digits, plus 1 pixel.
						num51 = resCom_.seb[79].GetBoundingRect()[2] + resCom_.seb[24].GetBoundingRect()[2] * (Util.GetNumFigures(arg3) + 1) + 1;
						int jump = 0;
						// Acquisition frames 1, 2, 3 and 4 lift the number by 1, 2, 2 and 1
						// pixels, and any other frame by 0, making a short hop.
						if (human.acquireExpFrame_ == 1) {
							jump = 1;
						}
						if (human.acquireExpFrame_ == 2) {
							jump = 2;
						}
						if (human.acquireExpFrame_ == 3) {
							jump = 2;
						}
						if (human.acquireExpFrame_ == 4) {
							jump = 1;
						}
						balloon5 = new Balloon(string.Empty, -15972869);
						balloon5.Seb = null;
						balloon5.SetSpace(num51, 0, 0, 0, delegate(Graphics gra, float fy, RectangleF left, RectangleF right)
						{
							resCom_.DrawSeb(gra, left.left, fy - 0.5f, 79);
							DrawNumImage(gra, 172, ":", arg3, string.Empty, left.left + resCom_.seb[79].GetBoundingRect()[2] + 1f, fy - 1f - jump, 0f, 0);
						});
					}
					balloon5.Draw(g, array2[5], num50);
					break;
				}
				case 36:
				{
					human = (Human)allHumans_.ElementAt(array2[1]);
					int attention = human.attention_;
					Balloon balloon6 = new Balloon(string.Empty, -15972869);
					balloon6.Seb = null;
					balloon6.SetSpace(47, 0, 0, 0, delegate(Graphics gra, float fy, RectangleF left, RectangleF right)
					{
						AppData appData = GetInstance();
						int num54 = (int)left.left;
						appData.resRace_.DrawSeb(gra, num54, (int)fy, 73, 0);
						// Attention is rescaled for a per-mille argument: 45 gives 450 of 1000.
						appData.DrawSeb(gra, num54, (int)fy, resRace_.seb[73], resRace_.img, 1, attention * 1000 / 100, 1000);
					});
					balloon6.Draw(g, array2[5], array2[6]);
					break;
				}
				case 38:
				{
					int num52 = 0;
					// Slot 3 of 0 shows a shortage balloon. A count of 5 or more raises the icon
					// row by 2 pixels and adds marker sprite 148.
					if (array2[3] >= 5) {
						num52 = -2;
					}
					float num53 = array2[5] - 13;
					float top = array2[6] - 25 + num52;
					if (array2[3] == 0) {
						ItemData itemData2 = itemData_[5];
						Balloon balloon7 = new Balloon(Language.LT("不足", string.Empty), Graphics.GetColorOfRGB(EVENT_FIRST_RACE_CHAMP, 0, 0));
						balloon7.SetSpace(16, 0, 0, 0, delegate(Graphics gra, float fy, RectangleF left, RectangleF right)
						{
							gra.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
							resGame_.DrawSeb(gra, left.left - 3f, fy - 5f, 144);
							gra.PopMatrix();
						});
						balloon7.Draw(g, array2[5], array2[6]);
					}
					else {
						resGame_.DrawSeb(g, array2[5], array2[6], 143, 0);
						DrawIcon(g, num53, top, itemData_[510], false);
						DrawNumImage(g, 24, array2[3], num53 + 15f, top + 5f, 0, 0);
						if (array2[3] >= 5) {
							resCom_.DrawSebAnchor(g, array2[5], array2[6] - 12, 148, 2);
						}
					}
					break;
				}
				case 39:
				{
					short[] array13 = BitUtil.Split(array2[3]);
					int num55 = array2[5];
					int num56 = array2[6];
					Building building3 = ((MapChipF)(object)mapFactory_.mapchips_[array13[1]][array13[0]][0]).GetBuilding();
					if (building3 != null) {
						int num57 = array2[4];
						int num58 = array2[8];
						// The position is converted in place by ref. EndLocalCoordination is
						// reached only on this same building path, which keeps the pair matched.
						g.BeginLocalCoordination(ref num55, ref num56);
						int fukidashiY = GetFukidashiY(num56, num57, num58);
						int arg4 = building3.drawFukidashiArg_;
						// The width is 9 plus 8 per digit plus 10, so -120 gives 43. Negative
						// values use sprite 25 instead of 24 and are drawn as their absolute
						// value.
						int num59 = 9 + Util.GetNumFigures(Math.Abs(arg4)) * 8 + 10;
						Balloon balloon8 = new Balloon(building3.model_.effOmit_, -15972869);
						balloon8.SetSpace(0, num59, 0, 0, delegate(Graphics bg, float by, RectangleF bleft, RectangleF bright)
						{
							int num61 = ((arg4 >= 0) ? 24 : 25);
							resCom_.DrawSebAnchor(bg, bright.right, bright.top - 1f, num61, 13, 4);
							DrawNumImage(bg, num61, ";", Math.Abs(arg4), string.Empty, bright.right - 10f, bright.top - 1f, 0f, 4);
						});
						balloon8.Draw(g, num55, fukidashiY);
						g.EndLocalCoordination();
					}
					break;
				}
				case 40:
				{
					int num60 = array2[5];
					int num61 = array2[6];
					// Only a model with a winning record draws anything. The car is shown with
					// character 10 painted in.
					CarRecord winningRecord = chipModels_[array2[3]].GetWinningRecord();
					if (winningRecord != null) {
						CarData data = winningRecord.GetData();
						int num62 = array2[4];
						PaintCar paintCar = new PaintCar(data, num62, winningRecord.color_, winningRecord.grade_, false, 0, 0, 0, 0);
						CarData data2 = winningRecord.GetData();
						int num63 = array2[4];
						int color = winningRecord.color_;
						DrawCar(g, num60, num61, new PaintCar(data2, num63, color, winningRecord.grade_, false, 0, 0, 0, 0), new PaintChara(characters_[10], 5, -1, 0, -1), 1, -1);
					}
					break;
				}
				case 41:
				{
					// Slot 1 is looked up in the garage, and a missing car skips the entry.
					Car car = SearchGarage(array2[1]);
					if (car == null) {
						break;
					}
					int num64 = array2[5];
					int num65 = array2[6];
					DrawCar(g, num64, num65, new PaintCar(car, array2[3], 0, 0, 0), 0, -1);
					break;
				}
				case 42:
				{
					int num66 = array2[5];
					int num67 = array2[6];
					// The angle comes from the ROTATE8VECTOR row for slot 3, with y negated, minus
					// 180 degrees, and is then rotated a further 90 degrees. Type 42 alternates
					// frames 0 and 1 by slot 4; type 43 always uses frame 2.
					int num68 = (int)KairoMath.VecToAngle(ROTATE8VECTOR[array2[3]][0], -ROTATE8VECTOR[array2[3]][1]) - 180;
					g.PushMatrix(Matrix.RotateTemporary(90 + num68, 0f, 0f));
					resRace_.DrawSeb(g, num66, num67, 81, array2[4] % 2);
					g.PopMatrix();
					break;
				}
				case 43:
				{
					int num69 = array2[5];
					int num70 = array2[6];
					int num71 = (int)KairoMath.VecToAngle(ROTATE8VECTOR[array2[3]][0], -ROTATE8VECTOR[array2[3]][1]) - 180;
					g.PushMatrix(Matrix.RotateTemporary(90 + num71, 0f, 0f));
					resRace_.DrawSeb(g, num69, num70, 81, 2);
					g.PopMatrix();
					break;
				}
				}
				// These pops undo this entry's pushes: the slot 9 mode from its stack, then the
				// light tint. This leaves the graphics state for the next entry as it was before
				// this one.
				if (num3 != -1) {
					if (num3 == 3) {
						g.PopBlendMode();
					}
					else {
						g.PopRenderMode();
					}
				}
				if (flag4) {
					g.PopBlendMode();
				}
			}
		}
	}
}
