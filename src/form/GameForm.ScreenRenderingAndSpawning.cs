/*
 * Renders the game map each frame and drives the life on it. RenderGameScreen clears the
 * offscreen, updates visible humans from a spatial range query, fills the Z-sort list with map
 * objects, placement-permission tiles, effect ranges and corner cursor markers, then draws them
 * together with the build preview, road plan and cursor. MoveCursor turns key state, edge touches
 * or leftover touch momentum into cursor or camera motion, and its result feeds cursorHideWait_,
 * which rendering reads. Appear and the Appear* methods randomly spawn cars, passers-by, workers
 * and a three-member parade through CreateHuman, which also registers each character as a
 * touchable GameObject. GetTouchObject resolves a touch first to a crop or hen building, then to a
 * touchable object, then to a map chip.
 */
using System;
using kairo;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.m3d4;
using kairo.unity.io;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using java.io;
using java.util;
using java.lang;
using main;
using game;
using game.map;
using kairo.unity.graphics;
using form;
using data;

namespace form
{
	public partial class GameForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// ゲームの描画
		/// </summary>
		/// <param name="g"></param>
		/// <param name="offscreen"></param>
		/// <returns></returns>
		public bool RenderGameScreen(kairo.unity.ui.Graphics g, Offscreen offscreen) {
			
			bool debug = apdat_.save_.ints[9] == 1;
			// Save flag 119 suppresses rendering entirely, and the caller is told nothing was
			// drawn.
			if (apdat_.save_.ints[119] == 1) {
				
				return false;
			}
			
			if (!offscreen.IsEmpty && !apdat_.IsTopForm(this)) {
				return false;
			}
			
			// Cursor overlays are drawn in every state except 11, which turns them off here.
			bool isCursorAlpha = true;//常時表示
			if (state_ == 11) {
				isCursorAlpha = false;
			}
			
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			
			// The zoom is kept within GetScaleMin() to GetScaleMax() + 40, and SetScale is called
			// only when the value actually had to move.
			int limitScale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + 40);
			if (limitScale != scale_) {
				SetScale(limitScale);
			}
			// While another form is on top, or in state 2, one more frame is drawn and the
			// deactiveRenderGameScreen_ latch is set, so later frames return false until the form
			// is top again and outside state 2.
			if (!offscreen.IsEmpty && (!apdat_.IsTopForm(this) || state_ == 2)) {
				if (deactiveRenderGameScreen_) {
					return false;
				} else {
					deactiveRenderGameScreen_ = true;
				}
			} else {
				deactiveRenderGameScreen_ = false;
			}
			
			
			offscreen.Clear(0, 0, 0, 0);
			
			// VIEW_W and VIEW_H are widened to the full game size for this frame, and the finally
			// block puts back the values computed above.
			int viewW = VIEW_W;
			int viewH = VIEW_H;
			try {
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				Human[] humans;
				// Only humans inside the camera rectangle come back from the BSP query, so only
				// those are marked for drawing and get their paint info updated. Every human still
				// gets its head anchor refreshed from its last draw position.
				int humanSize = bspHuman_.GetRange(camX_, camY_, VIEW_W, VIEW_H, out humans);
				try {
					for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
						Human t = (Human)apdat_.allHumans_.ElementAt(i);
						t.headCenterX_ = t.drawX_;
						t.headTopY_ = t.drawY_ - t.GetHeight();
					}
					for (int i = 0; i < humanSize; i++) {
						humans[i].draw_ = true;
						humans[i].UpdatePaintInfo(0, 0);
					}
				} catch (System.Exception ex) {
					if (Config.PRINT) {
						Log.Info(ex);
					}	
				}
				
				// Both transforms shift map coordinates by the view origin minus the camera. For
				// example, with VIEW_X 0 and camX_ 120, a map x of 150 lands at screen x 30.
				int viewCamX = VIEW_X - camX_;
				int viewCamY = VIEW_Y - camY_;
				offscreen.SetStaticsTransform(viewCamX , viewCamY , 0, 1, 1);
				offscreen.SetDynamicsTransform(viewCamX , viewCamY , 0, 1, 1);
				
				
				
				// Depth is measured at 500 units per map pixel row, the same scale the Z-sort
				// depths below use, such as (drawY + 16) * 500 for effect tiles.
				g.SetCameraDepth(camY_ * 500);
				if (resetOffscreen_) {
					offscreen.RenderStatics();
				}
				
				// The Z-sort list is rebuilt from scratch every frame, so anything inserted below
				// lives for one frame only.
				apdat_.ClearZSortObjects();
				
				
				MakeZObjects(apdat_.mapFactory_, humans, humanSize, new int[] { camX_, camY_, VIEW_W, VIEW_H });
				
				
				
				// save_.ints[4] and [5] hold the cursor in map pixels and are converted here to a
				// cell. cursorPass is true when that cell fails CheckLot, which later switches the
				// cursor sprite to frame 1.
				int[] cursor = apdat_.mapFactory_.GetCellLocation(apdat_.save_.ints[4], apdat_.save_.ints[5]);
				bool cursorPass = !apdat_.mapFactory_.CheckLot(cursor[0], cursor[1]);
				
				if (selectTouchObject_ != null) {
					selectTouchFrame_ ++;
				}
				
				
				MapChipF selectCursorChip = GetCursorChip();
				
				ChipModel selectModel = null;
				if (selectCursorChip != null) {
					selectModel = selectCursorChip.GetModel();
					
				}
				
				// The cursor needs a chip under it, except in the construction states 6–9, where
				// it is always allowed, and in states 10 and 11, where it is always off.
				bool canCursor = selectCursorChip != null;
				if (state_ == 6 ||
				    state_ == 7 ||
				    state_ == 8 ||
				    state_ == 9) {//工事モードでは調査しない
					canCursor = true;
				}
				if (state_ == 10 || state_ == 11) {//カーソルを調査しない
					canCursor = false;
				}
				
				if (canCursor) {
					if (state_ == 1 || state_ == 10) {
						
						if (selectModel != null && !selectModel.Check(16384L)) {
							canCursor = false;
						}
					} else if (state_ == 6 || state_ == 7) {
						// Both counters cycle 0–19. In state 6 the corner markers show while
						// constructBlinkWait_ is 10–19 and the model preview while it is 0–9, so
						// the two alternate every 10 frames.
						constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					} else if (state_ == 8) {
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					} else if (state_ == 9) {
						constructBlinkWait_ = (constructBlinkWait_ + 1) % 20;
						buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
					}
				}
				
				errLine_ = 16;
				
				errLine_ = 17;
				if (state_ == 6 || state_ == 8 || state_ == 9 || state_ == 7) {
					
					
					
					
					// Because && binds tighter than ||, this runs in state 6, or in state 9 once
					// replaceFromX_ is set. Every cell with a nonzero permission gets a tile, type
					// 0 for permission 1 and 3 otherwise.
					if (state_ == 6 || state_ == 9 && replaceFromX_ != -1) {
						for (int i = 0; i < buildPermissions_.Length; i++) {
							for (int j = 0; j < buildPermissions_[i].Length; j++) {
								if (buildPermissions_[i][j] == 0) {
									continue;
								}
								
								MapChipF chip = (MapChipF)apdat_.mapFactory_.mapchips_[i][j][0];
								int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[51], chip.GetDrawX() - camX_, chip.GetDrawY() - camY_, 2);
								// Tiles are skipped when their bounds, with a 20-pixel margin,
								// fall entirely outside the view.
								if (VIEW_X <= rect[0] + rect[2] + 20 && VIEW_Y <= rect[1] + rect[3] + 20 && VIEW_X + VIEW_W >= rect[0] - 20 && VIEW_Y + VIEW_H >= rect[1] - 20) {
									int sebIndex = 51;
									int type = buildPermissions_[i][j] == 1 ? 0 : 3;
									int depth = chip.GetDepth(0);
									// Each tile is queued four times: base and overlay (type + 1,
									// depth + 12500), each once opaque and once more at +50000
									// depth with alpha 128.
									int depth2 = depth + 12500;
									
									
									int cDrawY = chip.GetDrawY();
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth, sebIndex, type, chip.GetDrawX(), cDrawY, 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth + 50000, sebIndex, type, chip.GetDrawX(), cDrawY, 0, -1, 128, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth2, sebIndex, type + 1, chip.GetDrawX(), cDrawY, 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, i * 100 + j, depth2 + 50000, sebIndex, type + 1, chip.GetDrawX(), cDrawY, 0, -1, 128, null);
								}
							}
						}
					}
				}
				
				
				
				// Because && binds tighter than ||, state 6 alone enters this block. In state 9 it
				// also needs a chosen model with flag 1048576 and a chip under the cursor.
				if (state_ == 6 || state_ == 9 && buildNo_ != -1 && apdat_.chipModels_[buildNo_].Check(1048576L) && selectCursorChip != null) {
					int width = 2;
					int[] rect = Building.GetAroundRect(apdat_.chipModels_[buildNo_], selectCursorChip.GetXi(), selectCursorChip.GetYi(), buildFrame_, width);
					for (int i = 0; i < rect[3]; i++) {
						for (int j = 0; j < rect[2]; j++) {
							// Only a border ring of the rectangle is drawn. For a 10x10 rect with
							// width 2, the interior 2–7 in both axes is skipped, so rows and
							// columns 0, 1, 8 and 9 remain.
							if (width / 2 < i && i < rect[3] - width && width / 2 < j && j < rect[2] - width) {
								continue;
							}
							
							// The rectangle is centred on the cursor cell. For a width of 10 and
							// cursor x 20, j = 0 maps to x 15.
							int x = selectCursorChip.GetXi() + j - rect[2] / 2;
							int y = selectCursorChip.GetYi() + i - rect[3] / 2;
							
							// lot_ is read as x, y, width, height, and cells outside that
							// rectangle, or not set in lotMap_, get no effect tile.
							if (y < apdat_.mapFactory_.lot_[1] || apdat_.mapFactory_.lot_[1] + apdat_.mapFactory_.lot_[3] - 1 < y || x < apdat_.mapFactory_.lot_[0] || apdat_.mapFactory_.lot_[0] + apdat_.mapFactory_.lot_[2] - 1 < x) {
								continue;
							}
							if (!apdat_.mapFactory_.lotMap_[y][x]) {
								continue;
							}
							MapChip chip = apdat_.mapFactory_.mapchips_[y][x][0];
							
							// The tile type is the effect strength at this offset inside the
							// rectangle, and it selects the frame of sprite 53.
							int type = Building.GetEnvironmentEffectPower(j, i, rect[2], rect[3]);
							apdat_.InsertGameObject(0, 5, chip.GetYi() * 100 + chip.GetXi(), (chip.GetDrawY() + 15 + 1) * 500, 53, type, chip.GetDrawX(), chip.GetDrawY(), 0, -1, -1, null);
						}
					}
				}
				
				
				
				
				
				
				
				if (canCursor) {
					if ((cursorHideWait_ > 0 && isCursorAlpha) || (state_ == 8 || state_ == 6 || state_ == 7 || state_ == 9)) {
						if (selectCursorChip != null) {
							
							
							// State 6 shows these markers only in the second half of the blink
							// cycle. Every other state shows them continuously.
							if (state_ != 6 || constructBlinkWait_ >= 10) {
								
								MapChipF chip = (MapChipF)apdat_.mapFactory_.mapchips_[cursor[1]][cursor[0]][0];
								
								// State 8 shows a single marker on the cursor cell, raised by the
								// chip height and queued opaque and again with alpha.
								if (state_ == 8) {
									apdat_.InsertGameObject(0, 5, chip.GetYi() * 100 + chip.GetXi(), selectCursorChip.GetDepth(0) + 8000, 54, 0, chip.GetDrawX(), chip.GetDrawY() - chip.GetHeight(), 0, -1, -1, null);
									apdat_.InsertGameObject(0, 5, chip.GetYi() * 100 + chip.GetXi(), selectCursorChip.GetDepth(0) + 57500, 54, 0, chip.GetDrawX(), chip.GetDrawY() - chip.GetHeight(), 0, -1, 128, null);//alpha
									
								} else {
									
									// The cursor chip is replaced by its parent, whose indices are
									// the largest corner of a multi-cell building, so the corners
									// are found by subtracting width - 1 and height - 1.
									chip = (MapChipF)chip.GetParent();
									ChipModel model = chip.GetModel();
									int width = model.GetWidthNum();
									int height = model.GetHeightNum();
									int f1 = this.selectTouchFrame_;
									int f2 = this.selectTouchFrame_;
									// Outside state 1 the markers use fixed values instead of
									// following selectTouchFrame_.
									if (state_ != 1) {
										f1 = 1;
										f2 = 10;
									}
									// d picks the corner: 0 is the minimum x and y, 1 is minimum
									// y, 2 is the parent itself and 3 is minimum x. Each marker is
									// pushed out along DIRECT1[d] by an eased offset.
									for (int d = 0; d < 4; d++) {
										int xx = chip.GetXi();
										int yy = chip.GetYi();
										MapChip mapchip = chip;
										if (d == 0) {
											mapchip = apdat_.mapFactory_.mapchips_[yy - height + 1][xx - width + 1][0];
										}
										if (d == 1) {
											mapchip = apdat_.mapFactory_.mapchips_[yy - height + 1][xx][0];
										}
										if (d == 3) {
											mapchip = apdat_.mapFactory_.mapchips_[yy][xx - width + 1][0];
										}
										int drawX = mapchip.GetDrawX();
										int drawY = mapchip.GetDrawY() - mapchip.GetHeight();
										
										//飛ばす
										drawX += (AppData.DIRECT1[d][0] * Graph.Easing(6, 0, 2, f2 - 1, 0));
										drawY += (AppData.DIRECT1[d][1] * Graph.Easing(6, 0, 2, f2 - 1, 0));
										// Depth adds 100, 120 or 125 times 500 to the cursor depth
										// by corner, and the alpha copy sits 100 rows deeper
										// still.
										int depth = 0;
										if (d == 0) {
											depth = 0;
										} else if (d == 2) {
											depth = 25;
										} else {
											depth = 20;
										}
										depth = depth + 100;
										
										apdat_.InsertGameObject(0, 5, chip.GetYi() * 100 + chip.GetXi(), selectCursorChip.GetDepth(0) + (depth) * 500, 52, f1, drawX, drawY, 0, BitUtil.Join((short)d, (short)1), -1, null);
										apdat_.InsertGameObject(0, 5, chip.GetYi() * 100 + chip.GetXi(), selectCursorChip.GetDepth(0) + (depth + 100) * 500, 52, f1, drawX, drawY, 0, BitUtil.Join((short)d, (short)1), 128, null);//alpha
									}
									
								}
								
							}
						}
					}
				}
				
				errLine_ = 19;
				
				this.log_[0] = this.apdat_.gameObjectSize_[0];
				
				// Z-sorted objects are drawn in two passes: first with a mask built from -1 and 1
				// by BitUtil.Off, then with mask 1 after the preview. The masked set is drawn only
				// in states 1 and 6–9.
				apdat_.DrawZSortObjects(g, 0, BitUtil.Off(-1, 1));
				MeshManager gm = g.GetMeshManager();
				gm.SetDepthLayer(1);
				
				if (state_ == 6 || state_ == 7 || state_ == 8 && buildRoadStartX_ != -1) {
					// ef runs 0–19, offset 14 frames from buildTouchFrame_, and grows the pulse
					// from scale 1.1 at ef 0 to 1.48 at ef 19 while the alpha eases from 128.
					int ef = (buildTouchFrame_ + 14) % 20;
					int sebNo = 52;
					int sebFrame = 1;
					if (state_ == 8) {
						sebNo = 54;
						sebFrame = 1;
						// The chosen frame is kept below the sprite's frame count.
						if (sebFrame >= apdat_.resGame_.seb[sebNo].GetMaxFrame()) {
							sebFrame = apdat_.resGame_.seb[sebNo].GetMaxFrame() - 1;
						}
					}
					float scale = (float)(1.1f + ef * 0.02f);
					int alpha = Graph.Easing(128, 0, 20, ef, 0);
					g.SetRenderMode(1, alpha);
					MapChip mapchip = apdat_.mapFactory_.mapchips_[cursor[1]][cursor[0]][0];
					
					// In road drawing the pulse follows the last planned road cell rather than the
					// cursor.
					if (state_ == 7 || state_ == 8 && buildRoadStartX_ != -1) {
						mapchip = GetBuildRoadLast();
					}
					int[] iso = apdat_.GetIsometric(cursor[0], cursor[1]);
					g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 30, 15));
					apdat_.resGame_.DrawSeb(g, mapchip.GetDrawX() , mapchip.GetDrawY() , sebNo, sebFrame);
					g.PopMatrix();
					g.SetRenderMode();
				} 
				if (canCursor && buildNo_ != -1) {
					if (state_ == 6 || state_ == 9 && buildNo_ != -1) {
						// The preview is drawn only in the first half of the blink cycle.
						if (constructBlinkWait_ < 10 && selectCursorChip != null) {
							if (state_ == 9) {
								// A replacement preview borrows the existing building. Its frame_
								// is set to buildFrame_ plus its offset from the base frame, then
								// restored. For example, frame_ 7, base 5 and buildFrame_ 2 draw
								// frame 4.
								Building building = ((MapChipF)apdat_.mapFactory_.mapchips_[replaceFromY_][replaceFromX_][0]).GetBuilding();
								int oldFrame = building.frame_;
								building.frame_ = buildFrame_ + (building.frame_ - building.GetBaseFrame());
								apdat_.DrawChipModel(g, building, selectCursorChip.GetDrawX(), selectCursorChip.GetDrawY(), false);
								building.frame_ = oldFrame;
							} else {
								ChipModel model = apdat_.chipModels_[buildNo_];
								apdat_.DrawChipModel(g, model, selectCursorChip.GetDrawX(), selectCursorChip.GetDrawY(), false, buildFrame_, false);
							}
						}
					} 
					
				}
				
				
				if (state_ == 1 || state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9) {
					apdat_.DrawZSortObjects(g, 0, 1);
				}
				
				if (state_ == 6) {
					
					// Cell-to-pixel isometric conversion: cell (2, 1) gives x = 60 - 30 = 30 and y
					// = 15 + 30 = 45.
					int xx = cursor[0] * 30 - cursor[1] * 30;
					int yy = cursor[1] * 15 + cursor[0] * 15;
					int toX = xx;
					int toY = yy;
					
					data.ChipModel model = apdat_.chipModels_[buildNo_];
					int nowStock = model.GetStockNum();
					
					//工事数
					if (model.Check(64L)) {
						apdat_.DrawNumImage(g, 26, ":", nowStock, string.Empty, (int)(toX + 60 + 11), (int)(toY - 14), 2, 4);
					}
				}
				
				
				
				
				errLine_ = 24;
				
				if (canCursor && cursorHideWait_ > 0 && focus_ == null && isCursorAlpha) {//カーソルモデルの描画
					int cursorX = cursor[0] ;
					int cursorY = cursor[1] ;
					if (apdat_.mapFactory_.CheckSpace(cursorX, cursorY)) {
						MapChipF chip = (MapChipF)apdat_.mapFactory_.mapchips_[cursorY][cursorX][0];
						
						Building building = selectCursorChip.GetBuilding();
						selectModel = chip.GetModel();
						
						ChipModel drawModel = selectModel;
						
						int drawX = selectCursorChip.GetDrawX();
						int drawY = selectCursorChip.GetDrawY();
						int frame = 0;
						Seb seb = null;
						kairo.unity.ui.ResourceManager res = null;
						
						
						if (selectCursorChip.IsConstructing()) {
							selectModel = apdat_.chipModels_[213];
							res = selectModel.GetResource();
							seb = selectModel.GetSeb();
							frame = selectCursorChip.GetBuildFrame();
						} else if (selectModel != null) {
							res = selectModel.GetResource();
							seb = selectModel.GetSeb();
							frame = selectCursorChip.GetFrame();
						}
						
					}
				}
				
				errLine_ = 25;
				//道路工場描画け
				if (state_ == 7 || state_ == 8 && buildRoadStartX_ != -1) {
					
					
					Vector buildRoadList = GetBuildRoadList();
					
					// Each planned road cell is drawn with sprite 53 frame 4 only when its bounds,
					// shifted to view space, overlap the view.
					for (int i = 0; i < buildRoadList.Size(); i++) {
						int[] roadPos = (int[])buildRoadList.ElementAt(i);
						MapChip chip = apdat_.mapFactory_.mapchips_[roadPos[1]][roadPos[0]][0];
						int drawX = chip.GetDrawX();
						int drawY = chip.GetDrawY() - chip.GetHeight();
						int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[53], drawX, drawY, 4);
						if (KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, viewCamX + rect[0], viewCamY + rect[1], rect[2], rect[3])) {
							apdat_.resGame_.seb[53].DrawFrame(g, drawX, drawY, apdat_.resGame_.img, 4, -1);
						}
					}
				}
				
				errLine_ = 31;
				
				// A marker icon sits 32 pixels above the focused object's top, unless the camera
				// is tracking it.
				if (apdat_.IsTopForm(this) && !trackingFocus_ && isCursorAlpha && focus_ != null) {
					kairo.unity.ui.ResourceManager icon = apdat_.resCom_;
					icon.DrawSeb(g, (int)focus_.x_, (int)(focus_.y_ - 32 - focus_.GetH()), 14);
				}
				
				
				
				//カーソルの描画
				if (apdat_.IsTopForm(this) && cursorHideWait_ > 0 && !trackingFocus_ && isCursorAlpha) {//カーソルの描画
					int cursorX = cursor[0] ;
					int cursorY = cursor[1] ;
					int frame = 0;
					// In states 6–8 the cursor shows frame 1 over a cell that failed CheckLot, and
					// in state 6 it falls back to frame 0 while buildEffectWait_ runs.
					if (state_ == 6 || state_ == 7 || state_ == 8) {
						if (cursorPass) {
							frame = 1;
						}
					}
					if (state_ == 6 && buildEffectWait_ > 0) {
						frame = 0;
					}
					
					if (state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9) {
						apdat_.resCom_.DrawSeb(g, apdat_.save_.ints[4], apdat_.save_.ints[5], 13,frame);
					}
				}
				
				
				
				
				
			} finally {
				VIEW_W = viewW;
				VIEW_H = viewH;
			}
			
			return true;
		}
		
		
	
		public Seb GetChipSeb(MapChip mc) {
			return (mc.GetSeb());
		}
		
		public kairo.unity.ui.ResourceManager GetChipResource(MapChip mc) {
			return (mc.GetResource());
		}
		
		public bool MoveCursor() {
			return (MoveCursor(true));
		}
		
		/// <summary>
		/// Returns whether the cursor cell position changed. When key is false, keys are ignored
		/// and only edge touches and momentum apply.
		/// </summary>
		public bool MoveCursor(bool key) {
			int dx = 0;
			int dy = 0;
			int speed;
			int speed2;
			
			// Speed ramps with how long input has been held: 3/4 for up to 3 calls, 6/8 up to 20,
			// then 12/10. The second value of each pair is used for diagonals.
			if (cursorPressCnt_ <= 3) {
				speed = 3;
				speed2 = 4;
			} else if (cursorPressCnt_ <= 20) {
				speed = 6;
				speed2 = 8;
			} else {
				speed = 12;
				speed2 = 10;
			}
			bool left = key && canvas_.CheckKeyState(Canvas.KEY_AROW_UP);
			bool right = key && canvas_.CheckKeyState(Canvas.KEY_AROW_DOWN);
			
			
			bool up = key && canvas_.CheckKeyState(Canvas.KEY_AROW_LEFT);
			bool down = key && canvas_.CheckKeyState(Canvas.KEY_AROW_RIGHT);
			bool fisrtEdge = false;
			// With no key held in states 6–9, touching within 24 pixels of a screen edge acts as a
			// direction. The top edge maps to left, the right edge to down, the bottom edge (22
			// pixels above the game height) to right, and the left edge to up.
			if (!left && !right && !up && !down) {
				if (state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9) {
					
					if (view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_) {
						int x = view_.lastTouchX;
						int y = view_.lastTouchY;
						int w = view_.GetGameWidth();
						int h = view_.GetGameHeight() - 22;
						if (y < VIEW_Y + 24) {	
							left = true;
						}
						if (x > VIEW_X + w - 24) {
							down = true;
						}
						if (y > VIEW_Y + h - 24) {
							right = true;
						}
						if (x < VIEW_X + 24) {
							up = true;
						}
						
						fisrtEdge = left || down || right || up;
						
					}
					
				}
			}
			
			// Directions are rotated for the isometric grid. Single keys move one axis (left/right
			// along y, up/down along x), while two keys move x by speed2 and y by half of it. For
			// example, speed2 8 with down+left gives dx 8, dy -4.
			if (down && left) {
				dx = speed2 / 1 * 1;
				dy = (int)(-speed2 / 2f);
			} else if (down && right) {
				dx = speed2 / 1 * 1;
				dy = (int)(speed2 / 2f);
			} else if (up && left) {
				dx = -speed2 / 1 * 1;
				dy = (int)(-speed2 / 2f);
			} else if (up && right) {
				dx = -speed2 / 1 * 1;
				dy = (int)(speed2 / 2f);
			} else if (left) {
				dy = -speed;
			} else if (right) {
				dy = speed;
			} else if (down) {
				dx = speed ;
			} else if (up) {
				dx = -speed ;
			}
			int oldCursorXi = apdat_.save_.ints[4];
			int oldCursorYi = apdat_.save_.ints[5];
			
			// With no input, the remaining touch momentum is spent. Speed adds to a fractional
			// accumulator, and only its integer part moves the cursor or camera. For example,
			// speed 3 decays to 2, 1.33, 0.89, 0.59 and is then zeroed under 0.5.
			if (dx == 0 && dy == 0) {
				
				cursorPressCnt_ = 0;
				
				if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0) {
					
					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / 1.5f, touchCameraSpeed_.GetY() / 1.5f, touchCameraSpeed_.GetZ() / 1.5f);
					if (JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f) {
						touchCameraSpeed_.SetX(0);
					}
					if (JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f) {
						touchCameraSpeed_.SetZ(0);
					}
					dx = (int)touchCameraDecimal_.GetX();
					dy = (int)touchCameraDecimal_.GetZ();
					touchCameraDecimal_.Add(-dx, 0, -dy);
					
					if (state_ == 6 || state_ == 7 || state_ == 8 || state_ == 9) {
						this.SetCursor(apdat_.save_.ints[4] + dx, apdat_.save_.ints[5] + dy);
					} else {
						SetCameraPosition(camX_ + dx, camY_ + dy);
					}
					// When momentum runs out the cursor is shown again for 40 frames. While still
					// gliding in states 1 and 10 it is hidden.
					if (touchCameraSpeed_.GetX() == 0 && touchCameraSpeed_.GetZ() == 0) {
						cursorHideWait_ = 40;
					} else if (state_ == 1 || state_ == 10) {
						cursorHideWait_ = 0;
					}
					return (true);
				}
			} else {
				
				cursorPressCnt_++;
				// An edge touch moves the cursor and the camera together. Both are clamped to the
				// map's view area: the cursor stops 6 pixels short of the far edges and the camera
				// stays one screen short.
				if (fisrtEdge) {
					Map map = apdat_.mapFactory_;
					int maxX = map.viewX_ + map.viewW_;
					int maxY = map.viewY_ + map.viewH_;
					apdat_.save_.ints[4] = AppData.Clamp(apdat_.save_.ints[4] + dx, map.viewX_, maxX - 6);
					apdat_.save_.ints[5] = AppData.Clamp(apdat_.save_.ints[5] + dy, map.viewY_, maxY - 6);
					
					
					
					camX_ = AppData.Clamp(camX_ + dx, map.viewX_, maxX - GetGameWidth());
					camY_ = AppData.ClampMin(camY_ + dy, map.viewY_);
					camY_ = AppData.ClampMax(camY_, maxY - GetGameHeight());
				} else {					
					
					// After touch scrolling, the cursor is first re-centred on the screen so key
					// movement starts from what is visible.
					if (touchCursorRevision_) {
						apdat_.save_.ints[4] = camX_ + GetGameWidth() / 2;
						apdat_.save_.ints[5] = camY_ + GetGameHeight() / 2;
						
					
					
						touchCursorRevision_ = false;
					}
					
					SetCursor(apdat_.save_.ints[4] + dx, apdat_.save_.ints[5] + dy);
				}
				// Any direct input cancels leftover touch momentum.
				touchCameraSpeed_.Set(0, 0, 0);
			}
			
			bool ut = oldCursorXi != apdat_.save_.ints[4] || oldCursorYi != apdat_.save_.ints[5];
			
			// A moved cursor stays visible for 40 calls, and an idle one counts down to 0, which
			// hides it.
			if (ut) {
				cursorHideWait_ = 40;
			} else {
				cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
			}
			return (ut);
		}
		
		
		public void Appear() {
			// appearTime_ totals milliseconds spent spawning and is reset to appearTimeCount_ once
			// per second.
			if (JSystem.CurrentTimeMillis() - appearTimeBegin_ >= 1000 * 1) {
				appearTimeBegin_ = JSystem.CurrentTimeMillis();
				appearTime_ = appearTimeCount_;
			}
			long start = JSystem.CurrentTimeMillis();
			// Each call independently spawns a car with chance 1/40, a passer with 1/60 and a
			// worker with 1/80.
			if (Util.Random(40) == 0) {
				AppearCar();
			}
			if (Util.Random(60) == 0) {
				AppearPasser();
			}
			if (Util.Random(80) == 0) {
				AppearWorker();
			}
			
			appearTime_ += (JSystem.CurrentTimeMillis() - start);
		}
		
		/// <summary>
		/// The car copies the character and colour of a random template car, starts at the first
		/// cell of a random traffic lane, visits every later cell in order, and is then removed.
		/// </summary>
		public void AppearCar() {
			int routeIndex = Util.Random(apdat_.mapFactory_.trafficLanes_.Length);
			int[][] route = apdat_.mapFactory_.trafficLanes_[routeIndex];
			Human src = passerCars_[Util.Random(passerCars_.Count)];
			Human car = CreateHuman(1, src.characterIndex_);
			car.belong_ = -1;
			car.color_ = src.color_;
			int[] pos = apdat_.GetCellCenter(route[0][0], route[0][1]);
			car.x_ = pos[0];
			car.y_ = pos[1];
			car.driver_ = apdat_.characters_[apdat_.passers_[Util.Random(apdat_.passers_.Length)]];
			for (int i = 1; i < route.Length; i++) {
				pos = apdat_.GetCellCenter(route[i][0], route[i][1]);
				car.AddCommandMove(pos);
			}	
			car.AddCommandRemove();
		}
		
		public void AppearPasser() {
			int chara = apdat_.passers_[Util.Random(apdat_.passers_.Length)];
			MapChip from = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			MapChip to = null;
			for (;;) {
				// A new destination is drawn from the same chip table until its squared cell
				// distance from the start exceeds 3. Offset (1, 1) is rejected and (2, 0) is
				// accepted.
				to = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
				int x = from.GetXi() - to.GetXi();
				int y = from.GetYi() - to.GetYi();
				if (x * x + y * y > 3) {
					break;
				}
			}
			
			Human passer = CreateHuman(0, chara);
			passer.x_ = from.GetCenter()[0];
			passer.y_ = from.GetCenter()[1];
			
			// A start on a map border sets the facing. The y checks come last, so a corner takes
			// its y-edge direction.
			if (from.GetXi() == 0) {
				passer.dir_ = 1;
			}
			if (from.GetXi() == apdat_.mapFactory_.GetWidthNum() - 1) {
				passer.dir_ = 3;
			}
			if (from.GetYi() == 0) {
				passer.dir_ = 2;
			}
			if (from.GetYi() == apdat_.mapFactory_.GetHeightNum() - 1) {
				passer.dir_ = 0;
			}
			// The start is nudged along the next direction in DIRECT4 by 4 pixels in x and 2 in y.
			passer.x_ += AppData.DIRECT4[(passer.dir_ + 1) % 4][0] * 2 * 2;
			passer.y_ += AppData.DIRECT4[(passer.dir_ + 1) % 4][1] * 2 * 1 ;
			
			passer.AddCommandMoveRoute(to.GetCenter()[0], to.GetCenter()[1]);
			passer.AddCommandRemove();
		}
		
		public void AppearWorker() {
			System.Collections.Generic.List<int> ps = new System.Collections.Generic.List<int>();
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				if (apdat_.characters_[i] != null && apdat_.characters_[i].Check(64L)) {
					ps.Add(i);
				}
			}
			
			// The worker is a random character with flag 64.
			int workerIndex = ps[Util.Random(ps.Count)];
			
			
			System.Collections.Generic.List<Building> buildings = apdat_.mapFactory_.GetLinkedBuildings(null);
			
			
			
			// At least two linked buildings are needed, so that one can be the source and another
			// the target.
			if (buildings.Count <= 1) {
				return;
			}
			System.Collections.Generic.List<Building> ownerBuilding = new System.Collections.Generic.List<Building>();
			foreach (Building building in buildings) {
				if (building != null && !building.model_.Check(16777216L)) {
					ownerBuilding.Add(building);
				}
			}
			Building targetBuilding = null;
			if (ownerBuilding.Count > 0) {
				targetBuilding = ownerBuilding[Util.Random(ownerBuilding.Count)];
				// The target is taken out of the list, so the source picked below is always a
				// different building.
				buildings.Remove(targetBuilding);
			}
			
			MapChip fromTarget = buildings[Util.Random(buildings.Count)].mapchip_;
			MapChip toTarget = null;
			if (targetBuilding != null) {
				// The target point is the building's last chip row and column.
				toTarget = targetBuilding.mapchips_[targetBuilding.mapchips_.Length - 1][targetBuilding.mapchips_[0].Length - 1];
			}
			// In one case out of eight, or when no building lacks flag 16777216, the target is a
			// random chip from table 51 instead. In another case out of eight, the source is.
			int randAction = Util.Random(8);
			if (randAction == 0 || targetBuilding == null) {
				toTarget = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			} else if (randAction == 1) {
				fromTarget = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			}
			
			
			// The route map is built toward the target, and the walk ends at the lowest chip
			// reachable from the source, entered through a neighbouring node when one exists.
			RouteMap rm = apdat_.mapFactory_.GetRouteMapDFS(false, toTarget.GetXi(), toTarget.GetYi());
			MapChipF destination = (MapChipF)apdat_.GetLowestMapChip(rm, fromTarget.GetXi(), fromTarget.GetYi());
			
			RouteNode near = null;
			if (destination != null) {
				near = apdat_.GetNearNeighborNode(rm, destination.GetXi(), destination.GetYi(), -1);
			}
			
			
			
			Human worker = CreateHuman(0, workerIndex);
			
			worker.x_ = toTarget.GetCenter()[0];
			worker.y_ = toTarget.GetCenter()[1];
			// Visit state -5 applies unless the source has flag 16777216. In that case it is 0,
			// and the source building gets a cool time of 400–799.
			int visitState = -5;
			
			if (fromTarget.Check(16777216)) {
				visitState = 0;
			}
			
			if (fromTarget.Check(16777216)) {
				((MapChipF)fromTarget).GetBuilding().coolTime_ = 400 + Util.Random(400);
			}
			
			
			if (near != null) {
				
				MapChipF pos = (MapChipF)apdat_.mapFactory_.mapchips_[(int)near.y_][(int)near.x_][0];
				worker.AddCommandMoveRoute(pos.GetCenter()[0], pos.GetCenter()[1]);
				worker.AddCommandVisitReady(destination.GetXi(), destination.GetYi());
				worker.AddCommandMoveRoute(destination.GetCenter()[0], destination.GetCenter()[1], 0, visitState);
				worker.AddCommandVisit();
				
			} else {
				worker.AddCommandMoveRoute(fromTarget.GetCenter()[0], fromTarget.GetCenter()[1], 0, visitState);
				worker.AddCommandVisit();
			}
			
		}
		
		/// <summary>
		/// Returns false when a parade (human type 4) already exists, so only one parade is active
		/// at a time.
		/// </summary>
		public bool AppearChindon() {//おまけ
			if (apdat_.humans_[4].Size() > 0) {
				return (false);
			}
			Map map = apdat_.mapFactory_;
			// The leader starts two rows below the lot's last row, in the lot's first column.
			MapChip city = apdat_.mapFactory_.mapchips_[map.lot_[1] + map.lot_[3] + 1][map.lot_[0]][0];
			
			Human chindon = CreateHuman(4, 26);
			chindon.x_ = city.GetCenter()[0];
			chindon.y_ = city.GetCenter()[1];
			chindon.dir_ = 1;
			chindon.x_ += AppData.DIRECT4[(chindon.dir_ + 1) % 4][0] * 2 * 2;
			chindon.y_ += AppData.DIRECT4[(chindon.dir_ + 1) % 4][1] * 2 * 1;
			
			// Two followers, characters 27 and 28, start 10 and 20 pixels left and 5 and 10 up
			// from the leader. trackOffset_ is 7 per member, and each carries its position number.
			for (int i = 1; i < 3; i++) {
				Human chindon1 = CreateHuman(4, 26 + i);
				
				chindon1.x_ = chindon.x_ - i * 10;
				chindon1.y_ = chindon.y_ - i * 5;
				chindon1.dir_ = chindon.dir_;
				chindon1.trackOffset_ = i * 7;
				chindon1.chindonNumber_ = i;
			}
			
			
			
			// The leader walks to the first building of model 334, then to the cell in the factory
			// chip's top row at that building's column.
			MapChip building334 = apdat_.mapFactory_.modelBuildings_[334][0].mapchip_;
			chindon.AddCommandMoveRoute(building334.GetCenter()[0], building334.GetCenter()[1]);
			
			
			city = apdat_.mapFactory_.mapchips_[map.GetFactoryChip().mapchips_[0][0].GetYi()][building334.GetXi()][0];
			chindon.AddCommandMoveRoute(city.GetCenter()[0], city.GetCenter()[1]);
			return (true);
		}
		
		
		
		/// <summary>
		/// タッチ座標からタッチされた対象を取得する
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public object GetTouchObject(int x, int y) {
			
			//屋台の卵はスケールに依存なく判定する
			//スケールに関係なく判定すると拡大しても最初から押せてしまうので判定範囲を絞る
			float toScale = 100f / scale_;
			// Crops, and model 249 buildings with eggs or a hen in Spawn, are tested first. Their
			// 30x38 box is widened by 1000 / scale_ on every side, so a scale of 100 gives 50x58
			// and zooming in shrinks the margin.
			Building selectEgg = null;
			int diffX = Int32.MaxValue;
			for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); i++) {
				Building building = (Building)apdat_.mapFactory_.buildings_.ElementAt(i);
				if (building.CheckCrop() || building.model_.id_ == 249 && building.hen_ != null && (building.hen_.eggs_.Count > 0 || building.hen_.state_ == Building.HenParam.State.Spawn)) {
					float w = 30;
					float h = 38;
					float x1 = building.mapchip_.GetDrawX() + 30 - w / 2;
					float y1 = building.mapchip_.GetDrawY()  - h;
					
					float ext = 1000 / scale_;
					
					if (KairoMath.CheckHitPointRect(x, y, x1 - ext, y1 - ext, w + ext * 2, h + ext * 2)) {
						//最近物を探す
						int currentDiff =(int)((x1 - x) * (x1 - x) + (y1 - y) * (y1 - y));
						if (currentDiff < diffX) {
							diffX = currentDiff;
							selectEgg = building;
						}
					}
				}
			}
			
			if (selectEgg != null) {
				return (selectEgg.mapchip_);
			}
			
			
			GameObject user = null;
			int nudrawX = Int32.MaxValue;
			// For touchable objects, the rectangle whose horizontal centre is closest to the touch
			// wins.
			foreach (GameObject go in gameObjects_) {
				if (!go.IsTouchEnable()) continue;
				int[] rect = go.GetTouchRect();
				if (rect[0] <= x && rect[1] <= y && x <= rect[0] + rect[2] && y <= rect[1] + rect[3]) {
					int currentX = Math.Abs(rect[0] + rect[2] / 2 - x );
					if (currentX < nudrawX) {
						
						user = go;
						nudrawX = currentX;
					}
					
				}
			}
			if (user != null) {
				return (user);
			}
			
			// The fallback is the map chip at the point, returned only if it has flag 16384,
			// otherwise null.
			MapChip selectChip = apdat_.mapFactory_.GetMapChip(x , y, true);
			if (selectChip != null && !selectChip.Check(16384)) {
				selectChip = null;
			}
			return (selectChip);
		}
		
		/// <summary>
		/// Every created human is wrapped in a type 7 GameObject and added to gameObjects_, which
		/// is what makes it found by GetTouchObject.
		/// </summary>
		public Human CreateHuman(int type, int charaIndex) {
			Human human = apdat_.CreateHuman(type, charaIndex);
			
			GameObject go = new GameObject();
			go.Init(7, new DataPack(human), 0, 0, 0, 0, 0, 0, null);
			gameObjects_.Add(go);
			return human;
		}
	}
}
