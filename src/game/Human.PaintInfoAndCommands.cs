/*
 * Builds per-frame draw records for a person or vehicle and manages its queue of scripted
 * commands. UpdatePaintInfo fills paintInfo_ row 0 with the base sprite, then copies that row into
 * later rows for overlays such as boosts, explosions, lights and work icons, and stores the row
 * count in paintNum_. GetBoundingRect reads row 0 afterwards, so it needs UpdatePaintInfo to have
 * run first. The AddCommand helpers queue int arrays whose element 0 is the opcode. GetFirstScript
 * and GetFirstScriptId read the head of that queue, which UpdatePaintInfo also uses to pick
 * animations.
 */
using kairo.unity.ui;

using kairo.unity.graph;
using kairo.unity.math;

using kairo.unity.m3d4.util3d;

using kairo.unity.util;

namespace game
{
	using kfw.bsp;
	using game.map;
	using main;
	public partial class Human : IBspObject
	{
		/// <summary>
		/// Returns the signed gap along a looped course, wrapped into half a lap either way. For
		/// example, with totalDistance_ 1000, t1 900 and t2 100, d is -800, which is below -500, so
		/// 1000 is added and the result is 200: the other car is 200 ahead.
		/// </summary>
		public float GetDistDifference(Human car)
		{
			float t1 = movingPosition_;
			float t2 = car.movingPosition_;
			float d = t2 - t1;
			if(d > apdat_.mapRace_.totalDistance_ / 2)
			{
				d -= apdat_.mapRace_.totalDistance_;
			}
			if(d < - apdat_.mapRace_.totalDistance_ / 2)
			{
				d += apdat_.mapRace_.totalDistance_;
			}
			return d;
		}
		
		/// <summary>
		/// Returns null when there are no paint rows. Otherwise it measures row 0: vehicles (row
		/// type 2) use their car data's sprite and GetDirect(), and other row types pick the
		/// resource set from the type code.
		/// </summary>
		public int[] GetBoundingRect()
		{
			if (paintNum_ <= 0)
			{
				return null;
			}
			
			ResourceManager res = null;
			int resType = paintInfo_[0][0];
			int[] r = null;
			if (resType == 2)
			{
				data.CarData cd = GetCarData();
				res = GetResource();
				return apdat_.GetBRectSeb(res.seb[cd.sebId_], paintInfo_[0][5], paintInfo_[0][6], GetDirect());
			}
			else if (resType == 6)
			{
				res = apdat_.resCom_;
			}
			else if (resType == 4)
			{
				res = apdat_.resRace_;
			}
			else
			{
				res = apdat_.resBody_;
			}
			r = apdat_.GetBRectSeb(res.seb[paintInfo_[0][3]], paintInfo_[0][5], paintInfo_[0][6], paintInfo_[0][4]);
			return r;
		}
		
		/// <summary>
		/// Type 1 humans draw from the vehicle resources; every other type draws from the body
		/// resources.
		/// </summary>
		public ResourceManager GetResource()
		{
			if (type_ == 1)
			{
				return apdat_.resVehicle_;
			}
			else
			{
				return apdat_.resBody_;
			}
		}

		/// <summary>
		/// Rebuilds paintInfo_ for the current frame. Rows copied from row 0 capture its values at
		/// the moment of copying, so the order of the steps below decides what each overlay
		/// inherits.
		/// </summary>
		public void UpdatePaintInfo(int offsetX, int offsetY)
		{
			int id;
			
			// Type 2 with an empty queue or a construction script at its head paints nothing at
			// all.
			if (type_ == 2)
			{
				id = GetFirstScriptId();
				if (id == -1 || id == SCR_CONSTRUCTION)
				{
					paintNum_ = 0;
					return;
				}
			}
			// Row 0 is always the base sprite, so painting starts with one row.
			int paintNum = 1;
			
			paintCalcOffsetX_ = offsetX;
			paintCalcOffsetY_ = offsetY;
			int px = drawX_;
			int py = drawY_;
			// Screen y lifted by the object's height; it serves as both the draw y and the map
			// lookup point.
			int height = py - GetHeight();
			//0: type　1: belongId　2: depth 3: sebId 4: frame 5: x 6: y
			int[] buf;
			int[] buf2;
			buf = paintInfo_[0];
			buf2 = paintInfo_[0];
			buf2[1] = -1;
			buf2[5] = px + offsetX;
			buf2[6] = height + offsetY;
			buf2[0] = 1;
			// Depth is screen row times 500, so the ±500 offsets used for overlays shift sorting
			// by the equivalent of one row.
			buf2[2] = (height + offsetY + (int) GetH()) * 500;
			buf2[3] = 1;
			buf2[4] = frame_;
			buf2[8] = - 1;
			buf2[9] = 255;
			// A car in state 3 is drawn 4 pixels higher.
			if (car_ != null && car_.state_ == 3)
			{
				buf2[6] -= 4;
			}
			
			if (apdat_.mapRace_ != null)
			{
				// Packs the map chip coordinates at this point: xi is shifted left by 20 and yi by
				// SCR_HEAP_UP. The race map is used when one is loaded, and the factory map
				// otherwise.
				var m = apdat_.mapRace_.GetMapChip(px, height, false);
				buf2[SCR_HEAL] = (m.GetXi() << 20) | (m.GetYi() << SCR_HEAP_UP);
			}
			else
			{
				var m = apdat_.mapFactory_.GetMapChip(px, height, false);
				buf2[SCR_HEAL] = (m.GetXi() << 20) | (m.GetYi() << SCR_HEAP_UP);
			}

			if (type_ == 1)
			{
				var carData = GetCarData();
				var group = belong_ == -1 ? null : apdat_.groups_[belong_];
				// On the factory map, while the owning group has unfinished mechanic work of kind
				// 1, the car is hidden unless it is in state 3.
				if (apdat_.mapRace_ == null && group != null && group.mecWork_ == 1 && group.mecMaxTime_ > group.mecTime_ && car_.state_ != 3)
				{
					paintNum_ = 0;
					return;
				}
				if(state_ == 4)
				{
					paintNum_ = 0;
					return;
				}
				// When destroyed, the explosion rows replace the car. Counting restarts at 0, so
				// row 0 itself is overwritten.
				if(this.destroy_)
				{
					//爆発
					paintNum = 0;
					// For example, destroyFrame_ 10 gives f = 5. Row 0 becomes common sprite 55
					// frame 0, and then, if 5 is below sprite 54's frame count, row 1 becomes
					// sprite 54 frame 5, 100 deeper and 12 pixels up. If neither test passes,
					// paintNum stays 0 and nothing is drawn.
					int f = destroyFrame_ / 2;
					if(f >= 4)
					{
						paintInfo_[paintNum][0] = 6;paintInfo_[paintNum][3] = 55;paintInfo_[paintNum][4] = 0
						;paintInfo_[paintNum][11] = buf2[11];paintNum ++;
					}
					if(f < apdat_.resCom_.seb[54].GetMaxFrame())
					{
						if(paintNum > 0)
						{
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
						}
						paintInfo_[paintNum][0] = 6;paintInfo_[paintNum][3] = 54;paintInfo_[paintNum][4] = destroyFrame_ / 2
						;paintInfo_[paintNum][2] += 100;paintInfo_[paintNum][6] -= 12;paintInfo_[paintNum][11] = buf2[11];paintNum ++;
					}
				}
				else
				{
					buf2[0] = 2;
					
					// Car id 53 draws race sprite 77 behind the car, 500 depth units back. Its
					// frame follows nitroPower_ through easing, or steps one frame every two ticks
					// during the first 20 nitro frames.
					if (car_ != null && car_.GetData().id_ == 53)
					{
						if (CheckNitro() || cattleMutilation_ > 0)
						{
							bool flag = true;
							int fr = Graph.Easing(0, apdat_.resRace_.seb[77].GetMaxFrame() - 1, 100, nitroPower_, 0);
							if (nitroFrame_ < 20)
							{
								fr = AppData.ClampMax(nitroFrame_ / 2, apdat_.resRace_.seb[77].GetMaxFrame() - 1);
							}
							// While cattleMutilation_ runs, sprite 77 eases back from its last
							// frame. An eased value of -1 suppresses it. From tick 35 on, common
							// sprite 83 plays once in front of the car.
							if (cattleMutilation_ > 0)
							{
								fr = Graph.Easing(apdat_.resRace_.seb[77].GetMaxFrame() - 1, -1, 5, cattleMutilation_ - 35, 0);
								if (fr == -1)
								{
									flag = false;
								}
								if (cattleMutilation_ >= 35)
								{
									if (cattleMutilation_ - 35 < apdat_.resCom_.seb[83].GetMaxFrame())
									{
										java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
										paintInfo_[paintNum][0] = 6;
										paintInfo_[paintNum][2] = buf2[2] + 500;
										paintInfo_[paintNum][3] = 83;
										paintInfo_[paintNum][4] = cattleMutilation_ - 35;
										paintInfo_[paintNum][6] -= (int)GetH();
										paintNum++;
									}
								}
							}
							if (flag)
							{
								java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
								paintInfo_[paintNum][0] = 4;
								paintInfo_[paintNum][2] = buf2[2] - 500;
								paintInfo_[paintNum][3] = 77;
								paintInfo_[paintNum][4] = fr;
								paintInfo_[paintNum][6] -= (int)GetH();
								paintNum++;
							}
						}
					}
					// A single boost overlay row is shared by turbo, aura, adrenergic boost, nitro
					// and rocket. It sorts just behind the car for directions 2 to 4 and just in
					// front otherwise.
					if(turboFrame_ > 0 || CheckAura() || CheckAdrenerigicBoost() || nitroPower_ > 0 || rocketFrame_ > 0)
					{
						java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
						paintInfo_[paintNum][0] = 4;
						if(2 <= GetDirect() && GetDirect() <= 4)
						{
							paintInfo_[paintNum][2] = buf2[2] - 2;
						}
						else
						{
							paintInfo_[paintNum][2] = buf2[2] + 3;
						}
						if (nitroPower_ > 0)
						{
							// Nitro uses row type 23. Field 3 packs two shorts: the facing angle
							// (the direction vector's angle minus 180) and the extra rotation
							// nitroBoostRotate_ adds to it. Position and depth come from the car's
							// boost offset.
							int gd = GetDirect();
							var offset = apdat_.GetBoostPosition(car_.GetData(), gd);
							int angle = (int)(KairoMath.VecToAngle(AppData.ROTATE8VECTOR[gd][0], -AppData.ROTATE8VECTOR[gd][1])) - 180;
							paintInfo_[paintNum][0] = 23;
							paintInfo_[paintNum][3] = BitUtil.Join((short)angle, (short)(nitroBoostRotate_ - angle));
							paintInfo_[paintNum][4] = nitroFrame_ % 2;
							paintInfo_[paintNum][5] += offset[0];
							paintInfo_[paintNum][6] += (offset[1] - (int) GetH());
							paintInfo_[paintNum][2] += (offset[2] * 500);
							paintInfo_[paintNum][11] = -1;
						}
						else
						{
							paintInfo_[paintNum][3] = (nitroPower_ > 0 ? 22 : SCR_HEAP_UP);
							// Frame is direction times 4 plus a phase from 0 to 3.
							paintInfo_[paintNum][4] = GetDirect() * 4;
							paintInfo_[paintNum][5] = buf2[5];
							paintInfo_[paintNum][6] = buf2[6] - (int) GetH();
							paintInfo_[paintNum][11] = -1;
							if(CheckAura() || CheckAdrenerigicBoost())
							{
								// Later assignments win, so escapeBoost_ takes priority over
								// adrenergicBoost_, which takes priority over auraFrame_. A tmp of
								// 1 or less adds 0 and a tmp of 2 adds 1. Higher values alternate
								// 2 and 3; for example, tmp 5 adds 3.
								int tmp = auraFrame_ - 1;
								if(adrenergicBoost_ > 0)
								{
									tmp = adrenergicBoost_ - 1;
								}
								if(escapeBoost_ > 0)
								{
									tmp = escapeBoost_ - 1;
								}
								if(tmp <= 1)
								{
									paintInfo_[paintNum][4] += 0;
								}
								else if(tmp <= 2)
								{
									paintInfo_[paintNum][4] += 1;
								}
								else
								{
									paintInfo_[paintNum][4] += 2 + tmp % 2;
								}
							}
							else
							{
								// Turbo and rocket ramp up the same way. Below their ratio
								// thresholds (30 and 10), the later frames alternate between
								// phases 0 and 3 instead of 2 and 3.
								int tmp = turboFrame_ > 0 ? turboFrame_ : rocketFrame_;
								if(tmp - 1 <= 1)     paintInfo_[paintNum][4] += 0;
								else if(tmp - 1 <= 2) paintInfo_[paintNum][4] += 1;
								else if(turboFrame_ > 0)
								{
									if(turboRatio_ < 30) paintInfo_[paintNum][4] += 0 + (tmp - 1) % 2 * 3;
									else paintInfo_[paintNum][4] += 2 + (tmp - 1) % 2;
								}
								else
								{
									if(rocketRatio_ < 10) paintInfo_[paintNum][4] += 0 + (tmp - 1) % 2 * 3;
									else paintInfo_[paintNum][4] += 2 + (tmp - 1) % 2;
								}
							}
						}
						paintNum ++;
					}
					if(aubFrame_ > 0)
					{
						// Sprite 42 plays one frame every two ticks while it has frames. For
						// example, aubFrame_ 10 gives b = 4. From b = 3 on, sprite 43 also loops
						// at b - 3 modulo its frame count, and its field 9 eases from 255 toward 0
						// over the last SCR_HEAP_UP ticks of aubFrameLength_.
						int b = (aubFrame_ - 2) / 2;
						if(0 <= b && b < apdat_.resRace_.seb[42].GetMaxFrame())
						{
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
							paintInfo_[paintNum][0] = 4;
							paintInfo_[paintNum][2] = buf2[2] + 500;
							paintInfo_[paintNum][3] = 42;
							paintInfo_[paintNum][4] = b;
							paintInfo_[paintNum][6] -= (12 + (int) GetH());
							paintNum ++;
						}
						if(3 <= b)
						{
							b = (b - 3);
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
							paintInfo_[paintNum][0] = 4;
							paintInfo_[paintNum][2] = buf2[2] + 500 - 10;
							paintInfo_[paintNum][3] = 43;
							paintInfo_[paintNum][4] = b % apdat_.resRace_.seb[43].GetMaxFrame();
							paintInfo_[paintNum][6] -= (15 + (int) GetH());
							paintInfo_[paintNum][9] = Graph.Easing(255, 0, SCR_HEAP_UP, aubFrame_ - (aubFrameLength_ - SCR_HEAP_UP), 0);
							paintNum ++;
						}
					}
					// Only airborne cars with the TakeOff skill get this row. It uses the first
					// depth entry plus 250 and alternates between two frames per direction on even
					// and odd application frames.
					if(GetSkillValue(data.SkillData.Script.TakeOff) > 0 && GetH() >= 1.0f)
					{
						DepthInfo[] d = apdat_.resRace_.seb[44].GetDepthInfo(GetDirect() * 2, 500, 0);
						java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
						paintInfo_[paintNum][0] = 4;
						paintInfo_[paintNum][2] = buf2[2] + d[0].depth + 250;
						paintInfo_[paintNum][3] = 44;
						paintInfo_[paintNum][4] = GetDirect() * 2 + IApplication.GetCurrentApp().GetTotalFrames() % 2;
						paintInfo_[paintNum][6] -= (int) GetH();
						paintNum ++;
					}
					//Addition of searchlight
					if(lamp_ && carData.Check(64))
					{
						// One row per depth-info entry of sprite 58. Field 8 packs each entry's
						// start and length, so each piece sorts at its own depth.
						int i = GetDirect();
						float[] v = AppData.ROTATE8VECTOR[i];
						DepthInfo[] baseDI = apdat_.resRace_.seb[58].GetDepthInfo(i, 500, 0);
						for(int j = 0; j < baseDI.Length; j ++)
						{
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
							paintInfo_[paintNum][0] = 4;
							paintInfo_[paintNum][2] = buf2[2] + baseDI[j].depth;
							paintInfo_[paintNum][3] = 58;
							paintInfo_[paintNum][4] = i;
							paintInfo_[paintNum][6] -= (int) GetH();
							paintInfo_[paintNum][11] = -1;
							paintInfo_[paintNum][8] = BitUtil.Join((short)baseDI[j].start, (short)baseDI[j].length);
							paintNum ++;
						}
					}
					// Precedence groups this as (nitroSwitch_ and boost type 1 or 2) or car id 54.
					// Id 54 always draws sprite 78, cycling 7 frames per direction on the form
					// loop counter. The others draw sprite 60 or 59, cycling 8 frames on
					// nitroFrame_.
					if(nitroSwitch_ && (carData.boostType_ == 1 || carData.boostType_ == 2) || carData.id_ == 54)
					{
						int i = GetDirect();
						int frame = i *  8          + (int)(nitroFrame_                                 / 1 % 8);
						if (carData.id_ == 54)
						{
							frame = i *  7 + (int)(form.FormManager.GetInstance().loopCounter_ / 1 % 7);
						}
						java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
						paintInfo_[paintNum][0] = 4;
						paintInfo_[paintNum][2] = buf2[2] + 1000;
						if(carData.boostType_ == 1)
						{
							paintInfo_[paintNum][3] = 60;
						}
						if(carData.boostType_ == 2)
						{
							paintInfo_[paintNum][3] = 59;
						}
						if (carData.id_ == 54)
						{
							paintInfo_[paintNum][3] = 78;
						}
						paintInfo_[paintNum][4] = frame;
						paintInfo_[paintNum][6] -= (int) GetH();
						paintInfo_[paintNum][11] = -1;
						paintInfo_[paintNum][8] = -1;
						paintNum ++;
					}
					//slipstream
					if(windFrame_ > 0 || windEndFrame_ >= 0)
					{
						int i = GetDirect();
						bool inv = false;
						// Only five offset entries exist, so directions past index 4 are mirrored,
						// with x negated. For example, direction 5 gives di 6, which becomes 2
						// with inv set.
						int di = (i + 1) % 8;
						if (di >= 5)
						{
							di = 8 - di;
							inv = true;
						}
						int x = carData.slipstreamOffset_[di][0];
						int y = carData.slipstreamOffset_[di][1];
						if(inv) x = - x;
						int ratio = 0;
						// Field 9 eases from 0 to 128 while windFrame_ runs and back toward 0
						// during windEndFrame_. At 0 no wind rows are added.
						if(windFrame_ > 0)
						{
							ratio = Graph.Easing(0,  128,  5, windFrame_,     0);
						}else{
							ratio = Graph.Easing(128,  0, 10, windEndFrame_, 0);
						}
						if(ratio > 0) for(int j = 0; j < 2; j ++)
							{
								// Two streaks run 4 phases apart in an 8-phase cycle, and only
								// phases 0 to 4 have frames. Depending on the phase, either one or
								// two rows are drawn.
								int frame = (j * 4 + (windLoopFrame_ - 1) / 1) % 8;
								if(frame >= 5) continue;
								java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
								paintInfo_[paintNum][0] = 4;
								paintInfo_[paintNum][2] = buf2[2] + 1000;
								paintInfo_[paintNum][3] =  63;
								paintInfo_[paintNum][4] =  i * 5 + frame;
								paintInfo_[paintNum][5] += x;
								paintInfo_[paintNum][6] += y - (int) GetH();
								paintInfo_[paintNum][11] = -1;
								paintInfo_[paintNum][9] = ratio;
								paintNum ++;
							}
					}
					// Common sprite 83 plays once, starting at acquireCasketFrame_ 1, drawn 1500
					// depth units in front and 12 pixels above the car.
					if(acquireCasketFrame_ > 0)
					{
						int n = acquireCasketFrame_ - 1;
						if(n < apdat_.resCom_.seb[83].GetMaxFrame())
						{
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
							paintInfo_[paintNum][0] = 6;
							paintInfo_[paintNum][2] = buf2[2] + 1500;
							paintInfo_[paintNum][3] = 83;
							paintInfo_[paintNum][4] = acquireCasketFrame_ - 1;
							paintInfo_[paintNum][6] -= ((int) GetH() + 12);
							paintNum ++;
						}
					}
				}
			}
			else if(type_ == 0 || type_ == 4)
			{
				var character = GetCharacter();

				var script = GetFirstScript();

				// Characters with these flags use walking sprites. The base is 30 or 56 when the
				// last velocity was zero and 34 or 60 when moving, and dir_ is added to it. Later
				// checks (overwriteSeb_, state 3, work) override this choice.
				if(character.Check(32)  || character.Check(64))
				{
					if(oldVX_ * oldVX_ + oldVY_ * oldVY_ <= 0)
					{
						buf2[3] = 30 + dir_;
					}else{
						buf2[3] = 34 + dir_;
					}
				}
				if(character.Check(2048))
				{
					if(oldVX_ * oldVX_ + oldVY_ * oldVY_ <= 0)
					{
						buf2[3] = 56 + dir_;
					}else{
						buf2[3] = 60 + dir_;
					}
				}
				if(overwriteSeb_ != - 1)
				{
					buf2[3] = overwriteSeb_;
				}
				
				var group = apdat_.groups_[belong_];
				
				if(state_ == 3 && character.Check(8))
				{
					buf2[3] = 8;
				}
				if(state_ == 2)
				{
					// Because mecWork_ 2 is already in this list, sprite 17 applies only when
					// mecFrame_ is negative.
					if((group.mecWork_ == 1 || group.mecWork_ == 5 || group.mecWork_ == 4 || group.mecWork_ == 2 || group.mecWork_ == 6 || group.mecWork_ == 7) && group.mecFrame_ >= 0)
					{
						buf2[3] = 15;
						buf2[4] = group.mecFrame_;
					}
					else if(group.mecWork_ == 2)
					{
						buf2[3] = 17;
					}
					else
					{
						buf2[3] = 14;
					}
					// Reads as mecWork_ 4, or mecWork_ 7 with a mecData_ type other than 3. The
					// row 28 overlay is copied before row 0's frame is converted below, so it
					// keeps the raw counter. Field 3 encodes 10000 + mecCar_ * 10 or 20000 + group
					// id.
					if(group.mecWork_ == 4 || group.mecWork_ == 7 && group.mecData_.type_ != 3)
					{
						java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
						paintInfo_[paintNum][0] = 28;
						if (group.mecWork_ == 4)
						{
							paintInfo_[paintNum][3] = 10000 + group.mecCar_ * 10;
						}
						if (group.mecWork_ == 7)
						{
							paintInfo_[paintNum][3] = 20000 + group.id_;
						}
						paintInfo_[paintNum][1] = belong_;
						paintInfo_[paintNum][5] -= 8;
						paintInfo_[paintNum][6] -= 16;
						if(dir_ == 0 || dir_ == 3)
						{
							paintInfo_[paintNum][6] -= 2;
						}
						// For flagged characters, only directions 3 and 1 get the sideways shift.
						// Direction 3 sorts just behind, and the others jump 10000 in front.
						if (character.Check(8))
						{
							if (dir_ == 3)
							{
								paintInfo_[paintNum][5] += AppData.DIRECT4[dir_][0] * 11;
								paintInfo_[paintNum][2] -= 1;
							}
							else if(dir_ == 1)
							{
								paintInfo_[paintNum][5] += AppData.DIRECT4[dir_][0] * 11;
								paintInfo_[paintNum][2] += 10000;
							}
						}
						else
						{
							paintInfo_[paintNum][5] += AppData.DIRECT4[dir_][0] * 11;
							paintInfo_[paintNum][2] += 10000;
						}
						paintNum ++;
					}
				}
				// Converts the tick counter in field 4 into a sprite frame, where
				// BODY_PARAMS[seb][1] is the number of ticks per frame. For example, counter 10,
				// with 3 ticks per frame and 4 frames, gives frame 3. Sprite 14 instead uses two
				// frames per direction.
				if(buf[3] == 14)
				{
					buf[4] = dir_ * 2 + buf[4] / AppData.BODY_PARAMS[buf[3]][1] % 2;
				}else{
					buf[4] = buf[4] / AppData.BODY_PARAMS[buf[3]][1] % apdat_.resBody_.seb[buf[3]].GetMaxFrame();
				}
				if(script != null)
				{
					// A heap-up script swaps the body to sprite 15, alternating frames every
					// SCR_HEAP_UP ticks of script[1].
					if(script[0] == SCR_HEAP_UP)
					{
						buf[3] = 15;
						buf[4] = script[1] / SCR_HEAP_UP % 2;
					}
					if(script != null && script[0] == SCR_HEAL)
					{
						// Cumulative thresholds on script[1] select frames: c = 0 for the first
						// SCR_HEAP_UP ticks, 1 for the next 2, and 2 for the next 10. Then come
						// 4-tick steps of 3,2,3,2,3,2, followed by 4 and 5.
						int max = 0;
						int c = -1;
						if(script[1] < (max += SCR_HEAP_UP))
						{
							c = 0;
						}else if(script[1] < (max += 2)){
							c = 1;
						}else if(script[1] < (max += 10))
						{
							c = 2;
						}else if(script[1] < (max += 4))
						{
							c = 3;
						}else if(script[1] < (max += 4))
						{
							c = 2;
						}else if(script[1] < (max += 4))
						{
							c = 3;
						}else if(script[1] < (max += 4))
						{
							c = 2;
						}else if(script[1] < (max += 4))
						{
							c = 3;
						}else if(script[1] < (max += 4))
						{
							c = 2;
						}else if(script[1] < (max += 4))
						{
							c = 4;
						}else if(script[1] < (max += 4))
						{
							c = 5;
						}
						if(c != - 1)
						{
							buf[3] = 40;
							buf[4] = c;
						}else{
							// Past the last threshold, the body keeps its earlier frame. A type 31
							// row then cycles sprite 40 frames 6 to 9 every 4 ticks, with field 9
							// eased from 255 toward 0 by script[3].
							java.lang.JSystem.Arraycopy(paintInfo_[0], 0, paintInfo_[paintNum], 0, paintInfo_[0].Length);
							paintInfo_[paintNum][0] = 31;
							paintInfo_[paintNum][3] = 40;
							paintInfo_[paintNum][4] = 6 + (script[1] - max) / 4 % 4;
							paintInfo_[paintNum][2] += 500;
							paintInfo_[paintNum][9] = Graph.Easing(255, 0, SCR_HEAP_UP, script[3], 0);
							paintNum ++;
						}
					}
					if(script[0] == SCR_STUDY)
					{
						buf[3] = 41;
						buf[4] = script[1] / AppData.BODY_PARAMS[buf[3]][1] % apdat_.resBody_.seb[buf[3]].GetMaxFrame();
					}
				}
				// Finds the first sprite part whose field 1 is 0 or 1 and takes its centre and
				// top.
				int[][] ha = apdat_.resBody_.seb[paintInfo_[0][3]].GetSprites(paintInfo_[0][4]);
				for (int i = 0; i < ha.Length; i ++)
				{
					int[] sprite = ha[i];
					if (sprite[1] == 0 || sprite[1] == 1)
					{
						int x = sprite[6] + sprite[4] / 2;
						int y = sprite[7] + sprite[5] / 2;
						// The cached head offsets change only when the new value differs by more
						// than 1 pixel, so one-pixel jitter between frames is ignored.
						if (System.Math.Abs(headCenterU_ - x) > 1)
						{
							headCenterU_ = x;
						}
						if (System.Math.Abs(headTopV_ - y) > 1)
						{
							headTopV_ = y;
						}
						// Subtracting the offsets gives world-space head coordinates. The top is
						// raised 6 pixels plus the current height.
						headCenterX_  = paintInfo_[0][5] - offsetX + headCenterU_;
						headTopY_ = paintInfo_[0][6] - offsetY + headTopV_ - 6 - (int) GetH();
						break;
					}
				}
			}
			else if(type_ == 2)
			{
				data.Character character = GetCharacter();
				Building building = GetConstructionSite();
				// Type 2 uses sprite 109, or sprite 110 when a construction site exists. Frames
				// step every 4 ticks, or every 3 on a site, over 4 of the 5 frames per direction.
				// Standing still shows the first frame of the direction.
				paintInfo_[0][0] = 5;
				paintInfo_[0][3] = 109;
				if (building != null)
				{
					paintInfo_[0][3] = 110;
				}
				int n = dir_ * 5 + paintInfo_[0][4] / 4 % 4;
				if (building != null)
				{
					n = dir_ * 5 + paintInfo_[0][4] / 3 % 4;
				}
				if(oldVX_ * oldVX_ + oldVY_ * oldVY_ <= 0)
				{
					n = dir_ * 5;
				}
				paintInfo_[0][4] = n;
			}
			// Published last, so the early returns above leave paintNum_ at 0.
			paintNum_ = paintNum;
		}

		public bool Visible()
		{
			// Only state 1 is hidden.
			if(state_ == 1)
			{
				return false;
			}
			return true;
		}

		public void ChangeState(int state)
		{
			// Entering any state restarts its animation counter and clears the head direction.
			frame_ = 0;
			headDir_ = - 1;
			state_ = state;
		}

		public void ClearScript()
		{
			script_.RemoveAllElements();
			// An index of -1 means append mode. Otherwise insertion mode stays on but restarts at
			// the front of the now empty queue.
			if(insertScriptIndex_ != - 1)
			{
				insertScriptIndex_ = 0;
			}
		}

		/// <summary>
		/// Opcode 0 is a move to x, y at speed rapid, where 0 uses the default speed in Move.
		/// </summary>
		public void AddCommandMove(int x, int y)
		{
			AddCommand(new int[]{0, x, y, 0});
		}

		public void AddCommandMove(int x, int y, int rapid)
		{
			AddCommand(new int[]{0, x, y, rapid});
		}

		public void AddCommandMove(int[] pos, int rapid)
		{
			AddCommand(new int[]{0, pos[0], pos[1], rapid});
		}

		public void AddCommandMove(int[] pos)
		{
			AddCommand(new int[]{0, pos[0], pos[1], 0});
		}

		public void AddCommandMoveStep(int x, int y, int rapid, bool side)
		{
			// Opcode 1 adds a side flag in element 4: 1, 0, or -1 when no side is given.
			AddCommand(new int[]{1, x, y, rapid, side ? 1 : 0});
		}

		public void AddCommandMoveStep(int x, int y, int rapid)
		{
			AddCommand(new int[]{1, x, y, rapid, - 1});
		}

		public void AddCommandMoveStep(int[] pos, bool side)
		{
			AddCommand(new int[]{1, pos[0], pos[1], 0, side ? 1 : 0});
		}

		public void AddCommandMoveStep(int[] pos)
		{
			AddCommand(new int[]{1, pos[0], pos[1], 0, - 1});
		}

		/// <summary>
		/// Opcode 2 carries an offset in element 4.
		/// </summary>
		public void AddCommandMoveRoute(int x, int y, int rapid, int offset)
		{
			AddCommand(new int[]{2, x, y, rapid, offset});
		}

		public void AddCommandMoveRoute(int[] pos, int rapid, int offset)
		{
			AddCommand(new int[]{2, pos[0], pos[1], rapid, offset});
		}

		public void AddCommandMoveRoute(int[] pos)
		{
			AddCommand(new int[]{2, pos[0], pos[1], 0, 0});
		}

		public void AddCommandMoveRoute(int x, int y)
		{
			AddCommand(new int[]{2, x, y, 0, 0});
		}

		/// <summary>
		/// The remaining opcodes are: 5 remove, 3 rotate, 4 state with an init flag, 6 wait, 7
		/// fukidashi with time and delay, 8 visit, and 9 visit-ready.
		/// </summary>
		public void AddCommandRemove()
		{
			AddCommand(new int[]{5});
		}

		public void AddCommandRotate(int dir)
		{
			AddCommand(new int[]{3, dir, 0});
		}

		public void AddCommandState(int state)
		{
			AddCommand(new int[]{4, state, 1});
		}

		public void AddCommandState(int state, bool init)
		{
			AddCommand(new int[]{4, state, init ? 1 : 0});
		}

		public void AddCommandWait(int wait, bool stopAnimation)
		{
			AddCommand(new int[]{6, wait, stopAnimation ? 1 : 0});
		}

		public void AddCommandWait(int wait)
		{
			// By default, waiting also stops the animation.
			AddCommandWait(wait, true);
		}

		public void AddCommandFukidashi(int fukidashiNo, int time)
		{
			AddCommand(new int[]{7, fukidashiNo, time, 0});
		}

		public void AddCommandFukidashi(int fukidashiNo, int time,int delay)
		{
			AddCommand(new int[]{7, fukidashiNo, time, delay});
		}

		public void AddCommandVisit()
		{
			AddCommand(new int[]{8, 0, 0});
		}

		public void AddCommandVisitReady(int xi, int yi)
		{
			AddCommand(new int[]{9, xi, yi});
		}

		public void AddCommandHeapUp()
		{
			AddCommand(new int[]{SCR_HEAP_UP, 0});
		}

		public void AddCommandHeal()
		{
			AddCommand(new int[]{SCR_HEAL, 0, 0, 0, 0});
		}


		public void AddCommandStudy()
		{
			AddCommand(new int[]{SCR_STUDY, 0, 0, 0});
		}

		public void AddCommandConstruction(Building b)
		{
			// Stores the building's map chip coordinates, not the building object.
			AddCommand(new int[]{SCR_CONSTRUCTION, b.mapchip_.GetXi(), b.mapchip_.GetYi(), 0});
		}

		public void AddCommandChindon(int xi, int yi, int max = 600)
		{
			// Element 2 holds max, 600 by default, ahead of the target chip coordinates.
			AddCommand(new int[]{SCR_CHINDON, 0, max, xi, yi});
		}

		/// <summary>
		/// In insertion mode each new command goes at the insertion index, which then advances, so
		/// consecutive calls keep their order. For example, with index 0, adding A then B gives [A,
		/// B, old...].
		/// </summary>
		public void AddCommand(int[] script)
		{
			if (insertScriptIndex_ == - 1)
			{
				script_.AddElement(script);
			}
			else
			{
				script_.InsertElementAt(script, insertScriptIndex_);
				insertScriptIndex_ ++;
			}
		}

		/// <summary>
		/// Returns true when the target is reached. A rapid value in [0, 0.1) means the default
		/// move speed. Negative rapid teleports and resets the position history.
		/// </summary>
		public bool Move(float x, float y, float rapid)
		{
			if (0 <= rapid && rapid < 0.1f)
			{
				rapid = GetMoveSpeed();
			}
			float dx = x - x_;
			float dy = y - y_;
			if (rapid < 0)
			{
				x_ = x;
				y_ = y;
				positionListNum_ = 0;
				RecordPosition();
				odx_ = 0;
				ody_ = 0;
				ovx_ = 0;
				ovy_ = 0;
				return true;
			}
			float distSq = dx * dx + dy * dy;
			// Within half a unit the move counts as arrived. The o-prefixed values are cleared,
			// but vx_/vy_ keep their last values.
			if (distSq < 0.25f)
			{
				odx_ = 0;
				ody_ = 0;
				ovx_ = 0;
				ovy_ = 0;
				return true;
			}
			float dist = FastMath.Sqrt(distSq);
			// The step is clamped to the remaining distance so it does not overshoot. It still
			// returns false, so arrival is reported on the next call.
			if (dist < rapid && FastMath.FloatToInnerInt(distSq) >= 0)
			{
				rapid = dist;
			}
			vx_ = dx * rapid / dist;
			vy_ = dy * rapid / dist;
			ovx_ = vx_;
			ovy_ = vy_;
			odx_ = dx;
			ody_ = dy;
			return false;
		}

		/// <summary>
		/// Maps a delta onto skewed axes u = dx + 2dy and v = dy - dx/2, then picks from 0 to 3 by
		/// the larger magnitude, with ties giving 0. For example, dx 10 and dy 0 give u 10 and v
		/// -5, so the result is 1.
		/// </summary>
		public int GetDirect(int x1, int y1, int x2, int y2)
		{
			int dx = x2 - x1;
			int dy = y2 - y1;
			int u = dx + dy * 30 / 15;
			int v = dy - dx * 15 / 30;
			float absU = u >= 0 ? u : - u;
			float absV = v >= 0 ? v : - v;
			if (absU > absV)
			{
				return u < 0 ? 3 : 1;
			}
			if (absU < absV)
			{
				return v < 0 ? 0 : 2;
			}
			return 0;
		}

		public void AddMoveCommand(int x1, int y1, int x2, int y2, int rapid, bool side)
		{
			// Routes through the cross point and skips any leg of zero length, so zero, one or two
			// moves are queued.
			int[] cross = apdat_.GetCrossPoint(x1, y1, x2, y2, side);
			if (cross[0] != x1 || cross[1] != y1)
			{
				AddCommandMove(cross[0], cross[1], rapid);
			}
			if (cross[0] != x2 || cross[1] != y2)
			{
				AddCommandMove(x2, y2, rapid);
			}
		}

		/// <summary>
		/// The head of the queue is the command currently running, or null when the queue is empty.
		/// </summary>
		public int[] GetFirstScript()
		{
			if (script_.Size() == 0)
			{
				return null;
			}
			return (int[]) script_.FirstElement();
		}

		public int GetFirstScriptId()
		{
			int[] script = GetFirstScript();
			if (script == null)
			{
				return - 1;
			}
			return script[0];
		}

		/// <summary>
		/// Returns the index of the first queued command with opcode id, or -1 if there is none.
		/// </summary>
		public int SearchScript(int id)
		{
			for (int i = 0; i < script_.Size(); i ++)
			{
				if (((int[]) script_.ElementAt(i))[0] == id)
				{
					return i;
				}
			}
			return - 1;
		}
	}
}
