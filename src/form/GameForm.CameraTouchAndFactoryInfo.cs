/*
 * Turns touches on the game screen into camera panning, cursor movement, taps on map objects and
 * pinch zoom, and draws the three-button bar at the bottom of the view. OnTouchCamera branches on
 * the event type, and all branches share fields such as touchDragCamera_, touchBuildDrag_,
 * buildLock_, selectTouchObject_ and the touchCameraPoint_ delta list, so the Down case must run
 * first to reset them. DrawFactoryInfo registers touch areas with id 47 while drawing, and
 * OnTouchFactoryInfo reads those areas on Up. GameScreenLayout sizes the offscreen map image and
 * StaticRender fills it.
 */
using System;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.graphics;
using game;
using game.ui;
using main;
using java.util;
using java.lang;

namespace form
{
	// GameForm.
	public partial class GameForm : MyFormBase, JRunnable
	{
		public void OnTouchCamera(int type, int v, TouchEvent e) {
			TouchComponent arg = e.component;
			int[] pos = null;
			// Converts the screen point to world coordinates, with scale_ as a percentage; for
			// example, scale_ 200 and e.x 50 give camX_ + 25, with integer division truncating.
			int tx = camX_ + e.x * 100 / scale_;
			int ty = camY_ + (e.y - VIEW_Y) * 100 / scale_;
			float dx = e.dx * 100 / scale_;
			float dy = e.dy * 100 / scale_;
			switch (type) {
			case (int)TouchEvent.Type.Down:
				// Clears the recorded drag deltas so that Up can tell a tap (empty list) from a
				// drag.
				touchCameraPoint_.RemoveAllElements();

				touchCameraSpeed_.Set(0f, 0f, 0f);
				touchDragCamera_ = true;
				touchBuildDrag_ = false;

				cursorHideWait_	= 40;

				buildDownX_	= e.x;
				buildDownY_	= e.y;
				isBuildTrack_ = false;
				// buildLock_ holds until the finger moves at least 4 pixels on either axis from
				// buildDownX_/buildDownY_.
				buildLock_ = true;
				touchBuildDragFrame_ = 0;

				if (state_ == (int)State.MAIN) {
					// Save slots ints[4] and ints[5] hold the cursor in world coordinates;
					// touchCursorRevision_ makes the first real drag recentre the cursor.
					apdat_.save_.ints[4] = tx;
					apdat_.save_.ints[5] = ty;
					touchCursorRevision_ = true;
					object ob = GetTouchObject(tx, ty);
					// selectTouchFrame_ restarts only when a different object is touched, so
					// touching the same object again keeps its count.
					if (selectTouchObject_ != ob) {
						selectTouchObject_ = ob;
						selectTouchFrame_ = 0;
					}
					// When no object is hit but a humans_[4] entry is, an effect of type 2 is
					// added for every human in that list, not only the one touched.
					if (selectTouchObject_ == null && CheckTouchChindon(tx, ty)) {
						foreach (Human human in apdat_.humans_[4]) {
							surface.TouchEffect eff = view_.AddEffect(2, 0, 0, -1, null);
							eff.arg_ = human;
						}
					}
				} else if (state_ == (int)State.POINT || state_ == (int)State.SELL ||
						   state_ == (int)State.AREA || state_ == (int)State.SIMOKIRI) {
					touchBuildDrag_ = false;

					int[] mappos = apdat_.mapFactory_.GetCellLocation(tx, ty);
					int mx = mappos[0];
					int my = mappos[1];

					mappos = GetBuildRoadLastLocation();
					// A cursor drag starts only on the cell from GetBuildRoadLastLocation or where
					// CheckTouchCell accepts the point; camera panning is then off for this
					// gesture.
					if (mx == mappos[0] && my == mappos[1] || CheckTouchCell(mappos[0], mappos[1], tx, ty)) {
						touchBuildDrag_ = true;
						touchDragCamera_ = false;
						if (state_ == (int)State.AREA && buildRoadStartX_ == -1) {
							// The zero delta makes the list non-empty, so Up skips its tap
							// handling for this gesture.
							int[] amy = new int[2];
							touchCameraPoint_.AddElement(amy);

							canvas_.KeyClick(1048576);
						}
					}
				}
				break;
			case (int)TouchEvent.Type.Drag:
				// Dead zone: moves under 4 pixels on both axes are ignored until one exceeds it,
				// after which buildLock_ stays false and small moves pass.
				if (buildLock_ && JMath.Abs(buildDownX_ - e.x) < 4 && JMath.Abs(buildDownY_ - e.y) < 4) {
					break;
				}
				buildLock_ = false;
				selectTouchObject_ = null;
				selectTouchFrame_ = 0;

				if (touchDragCamera_) {
					if (touchCursorRevision_) {
						SetCursor(
							(int)(
								  camX_
								+ GetGameWidth() / 2),
							(int)(
								  camY_
								+ GetGameHeight() / 2));
						touchCursorRevision_ = false;
					}

					// 625 is 25 squared, so touchSkip_ is set by any single delta longer than 25
					// world units.
					if (dx * dx + dy * dy > 625) {
						touchSkip_ = true;
					}
					cursorHideWait_ = 0;

					// Both branches subtract the delta, so the cursor or the camera moves against
					// the finger and the map appears to follow it.
					if (state_ == (int)State.POINT || state_ == (int)State.SELL ||
						state_ == (int)State.AREA || state_ == (int)State.SIMOKIRI) {
						SetCursor(
							apdat_.save_.ints[4] - (int)dx,
							apdat_.save_.ints[5] - (int)dy);
					} else {
						SetCameraPosition(
							  camX_
							- (int)dx,
							  camY_
							- (int)dy);
					}
				}
				// touchBuildDrag_ and touchDragCamera_ are exclusive here, so a cursor drag places
				// the cursor directly under the finger's world point.
				if (touchBuildDrag_) {
					apdat_.save_.ints[4] = tx;
					apdat_.save_.ints[5] = ty;
					touchCursorRevision_ = true;
				}
				if (state_ == (int)State.POINT || state_ == (int)State.SELL ||
					state_ == (int)State.AREA || state_ == (int)State.SIMOKIRI) {
					cursorHideWait_				= 40;
				}

				pos = null;
				// Keeps at most five deltas, newest first; when the list is full, the oldest array
				// is reused and moved to the front, so after six drags it holds drags 6 down to 2.
				if (touchCameraPoint_.Size() < 5) {
					pos = new int[] {(int)dx,(int)dy};
				} else {
					pos = (int[])touchCameraPoint_.LastElement();
					pos[0] = (int)dx;
					pos[1] = (int)dy;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(pos, 0);
				break;
			case (int)TouchEvent.Type.Up:
				// Acts only when no drag passed the dead zone and no dummy delta was added on
				// Down.
				if (touchCameraPoint_.Size() == 0) {
					if (state_ == (int)State.MAIN) {
						if (selectTouchObject_ != null) {
							if (selectTouchObject_ is game.map.MapChip) {
								game.map.MapChipF chip = (game.map.MapChipF)selectTouchObject_;
								game.map.Building building = chip.GetBuilding();

								// A crop that is ready takes priority; next comes hen_ handling,
								// and only then does SubForm 84 open for the chip.
								if (building != null && building.CheckCrop()) {
									building.Crop();
									apdat_.AutoSave();
								} else {
									bool henTouched = false;
									if (building != null && building.hen_ != null) {
										// A touch counts for hen_ when it has eggs or is in Spawn;
										// with eggs, Spawn restarts through frame_ 0 or
										// ChangeState, and Spawn without eggs just consumes the
										// tap.
										if (building.hen_.eggs_.Count > 0 ||
											building.hen_.state_ == game.map.Building.HenParam.State.Spawn) {
											if (building.hen_.eggs_.Count > 0) {
												if (building.hen_.state_ == game.map.Building.HenParam.State.Spawn) {
													building.hen_.frame_ = 0;
												} else {
													building.hen_.ChangeState(game.map.Building.HenParam.State.Spawn);
												}
											}
											henTouched = true;
										}
									}
									if (!henTouched) {
										SubForm subform = new SubForm(84);
										subform.mapchip_ = chip;
										subform.building_ = building;
										Push(subform);
									}
								}
							} else if (selectTouchObject_ is game.GameObject) {
								game.GameObject gameObject = (game.GameObject)selectTouchObject_;
								gameObject.Talk();
							}
							selectTouchObject_ = null;
						} else if (CheckTouchChindon(tx, ty)) {
							Push(SubForm.CreateChindon());
						}
					}

					// Reached for a tap that began on the cursor cell and had no pinch, since a
					// pinch clears touchBuildDrag_.
					if (touchBuildDrag_) {
						canvas_.KeyClick(1048576);

						game.map.MapChip mapChip = GetCursorChip();
						bool bReplace = false;
						// SIMOKIRI places only when the build is possible and the target cell
						// differs from replaceFromX_/replaceFromY_.
						if (state_ == (int)State.SIMOKIRI
								&& buildNo_ != -1 && replaceFromX_ != -1 
								&& mapChip != null
								&& IsBuildPossible(buildNo_, mapChip.GetXi(), mapChip.GetYi())) {
							if (mapChip.GetXi() != replaceFromX_ || mapChip.GetYi() != replaceFromY_) {
								bReplace = true;
							}
						}

						if ((state_ == (int)State.POINT
										&& mapChip != null
										&& IsBuildPossible(buildNo_, mapChip.GetXi(), mapChip.GetYi()))
								|| (state_ == (int)State.SIMOKIRI && bReplace)) {
							int[] pos2 = GetCurCellLocation();
							// Effect 3 carries the cursor cell, buildNo_ and buildFrame_ in its
							// arg_ array.
							surface.TouchEffect Screw = view_.AddEffect(3, 0, 0, -1, null);
							Screw.arg_ = new int[] { pos2[0], pos2[1], buildNo_, buildFrame_ };
						}

					} else if (state_ == (int)State.POINT || state_ == (int)State.SELL ||
							   state_ == (int)State.AREA || state_ == (int)State.SIMOKIRI) {
						// For a tap away from the cursor cell, the cursor slots are reset to the
						// view centre, and the first entry of the tapped cell is passed to
						// StartCatch2.
						int csx	= camX_ + e.x * 100 / scale_; 
						int csy	= camY_ + (e.y - VIEW_Y) * 100 / scale_; 

						int[] cpos = apdat_.mapFactory_.GetCellLocation(csx, csy);
						apdat_.save_.ints[4]  = camX_ + GetGameWidth()  / 2;
						apdat_.save_.ints[5]  = camY_ + GetGameHeight() / 2;

						StartCatch2(apdat_.mapFactory_.mapchips_[cpos[1]][cpos[0]][0]);
					}
				}
				break;
			case (int)TouchEvent.Type.Cancel:
				// Only camera drags with recorded deltas get a speed; it is the difference from
				// the newest stored delta, with y placed in the third component.
				if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
					int[] pos2 = (int[])touchCameraPoint_.FirstElement();
					touchCameraSpeed_.Set((float)((int)dx - pos2[0]), 0.0f, (float)((int)dy - pos2[1]));
					touchCameraDecimal_.Set(0f, 0f, 0f);
				}
				touchDragCamera_ = false;
				selectTouchObject_ = null;
				break;
			case (int)TouchEvent.Type.Leave:
				selectTouchObject_ = null;
				break;
			case (int)TouchEvent.Type.MultPinchScale:

				touchBuildDrag_ = false;

				// pinchScaleValue_ may run up to 40 past GetScaleMax(); values above 100 lose 40
				// but stay at least 100, so 130 gives scale 100 and 150 gives 110, which makes a
				// sticky band at 100.
				pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + (int)e.pinch, GetScaleMin(), GetScaleMax() + 40);

				int last = pinchScaleValue_;
				if (last > 100) {
					last = AppData.ClampMin(last - 40, 100);
				}

				SetScale(last);

				touchDragCamera_ = false;
				break;
			}
		}

		/// <summary>
		/// The hit box spans human.x_ ± 15 and human.y_ - 35 to human.y_ + 5, with edges inclusive.
		/// </summary>
		public bool CheckTouchChindon(int x, int y) {
			foreach (Human human in apdat_.humans_[4]) {
				int hx = (int)(human.x_ - 15);
				int hy = (int)(human.y_ - 35);
				int hw = 30;
				int hh = 40;
				if (hx <= x && hy <= y && x <= hx + hw && y <= hy + hh) {
					return true;
				}
			}
			return false;
		}

		public void DrawFactoryInfo(Graphics g, bool active) {
			bool bView = apdat_.IsContainsMenu();

			if (bView) {
				// pullFactoryInfoFrame_ stays in 0..3 and moves one step per draw.
				pullFactoryInfoFrame_ = AppData.ClampMax(pullFactoryInfoFrame_ + 1, 3);
			} else {
				pullFactoryInfoFrame_ = AppData.ClampMin(pullFactoryInfoFrame_ - 1, 0);
			}

			int iFactoryTop		= VIEW_Y + VIEW_H - GetFactoryInfoHeight();
			int iFactoryBtnX	= 0;
			int iFactoryBtnY	= iFactoryTop;
			int iFactoryBtnH	= view_.GetGameHeight() - iFactoryBtnY;

			int iTouchImageImageID = -1;
			// The last touched button wins, and -1 means none, so the background is drawn with
			// frame 0 (1 + -1).
			for (int i = 0; i < 3; ++i) {
				if (active && view_.CheckTouch(47, i)) {
					iTouchImageImageID = i;
				}
			}

			apdat_.resGame_.DrawSeb(g, iFactoryBtnX, iFactoryBtnY,	73, 1 + iTouchImageImageID);

			for (int i = 0; i < 3; ++i) {
				int iFactoryImageID = i;
				bool isSelect = iTouchImageImageID == i;
				if (isSelect) {
					// A pressed button uses frame i + 3, and its counts move down one pixel.
					iFactoryImageID += 3;
				}
				apdat_.resGame_.DrawSeb(g, iFactoryBtnX, iFactoryBtnY, 72, iFactoryImageID);

				// The same width also advances iFactoryBtnX at the end of the loop, so the buttons
				// are laid out left to right.
				int width = apdat_.resGame_.seb[72].GetBoundingRect(iFactoryImageID)[2];

				float x = iFactoryBtnX + width - 8;
				float y = iFactoryBtnY + 6;
				float size = 7;

				if (isSelect) {
					y += 1;
				}

				int ofst = 2;
				bool bNew = false;

				if (i == 0) {
					Store store = Store.GetInstance();

					// The shop badge shows if any stock item is type 4 with storeNew_ or type 1
					// with new_; the loop stops at the first one.
					for (int j = 0; j < store.stock_.Count && !bNew; ++j) {
						DataPack dp = (DataPack)store.stock_[j];
						if (dp.type_ == 4) {
							if (dp.Get<data.ItemData>().storeNew_) {
								bNew = true;
							}
						}
						if (dp.type_ == 1) {
							if (dp.Get<Parts>().new_) {
								bNew = true;
							}
						}
					}

					// A three-digit maximum uses a smaller gap and starts 3 pixels further right.
					if (store_.GetMax() >= 100) {
						ofst = 1;
						x = iFactoryBtnX + width - 5;
					}

					// Counts are drawn right to left: the maximum, then separator frame 10, then
					// the total, which uses 96 when it exceeds the maximum; for a two-digit
					// maximum, x moves left by 2 × 7 × 0.64 + 2 = 10.96.
					g.PushMatrix(Matrix.ScaleTemporary(0.64f, 0.64f, 0f, 0f));
					apdat_.DrawNumImage(g, 95, (long)store_.GetMax(),
										x, y + 3,
										0, 4);
					x -= Util.GetNumFigures(store_.GetMax()) * size * 0.64f + ofst;

					apdat_.resCom_.DrawSebAnchor(g, x, y + 3, 95,
												 10, 
												 4);
					g.PopMatrix();
					x -= size * 0.64f + ofst;

					apdat_.DrawNumImage(g, (store_.GetTotal() <= store_.GetMax()) ? 95 : 96, (long)store_.GetTotal(),
										x, y - 0.5f,
										0, 4);

				} else if (i == 1) {
					if (apdat_.GetCarMax() >= 100) {
						ofst = 1;
						x = iFactoryBtnX + width - 5;
					}

					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					apdat_.resGame_.DrawSebAnchor(g, iFactoryBtnX + 22, y + 12,	DLGID_BUILD, 1, 66);
					g.PopMatrix();

					g.PushMatrix(Matrix.ScaleTemporary(0.64f, 0.64f, 0f, 0f));
					apdat_.DrawNumImage(g, 95, (long)(apdat_.GetCarMax()),
										x, y + 3,
										0, 4);
					x -= Util.GetNumFigures(apdat_.GetCarMax()) * size * 0.64f + ofst;

					apdat_.resCom_.DrawSebAnchor(g, x, y + 3,	95, 10, 4);
					g.PopMatrix();
					x -= size * 0.64f + ofst;

					apdat_.DrawNumImage(g, (apdat_.GetCarTotal() <= apdat_.GetCarMax()) ? 95 : 96, (long)apdat_.GetCarTotal(),
										x, y - 0.5f,
										0, 4);

					if (apdat_.Check(8192)) {
						for(int j = 0; j < apdat_.carData_.Length; ++j) {
							if (apdat_.carData_[j] != null) {
								if (apdat_.carData_[j].tunePossible_ && apdat_.carData_[j].tuneNew_) {
									bNew = true;
									break;
								}
							}
						}
					}

				} else {
					// Shows the first driver_ found across groups, or else the first mechanic.
					int driver = -1;
					int mechanic = -1;
					foreach (Group group in apdat_.groups_) {
						if (driver == -1 && group.driver_ != -1) {
							driver = group.driver_;
						}
						for (int j = 0; j < group.mechanic_.Size(); ++j) {
							int m = ((JInteger)group.mechanic_.ElementAt(j)).IntValue();
							if (mechanic == -1 && m != -1) {
								mechanic = m;
							}
						}
					}
					if (driver == -1) {
						driver = mechanic;
					}
					if (driver != -1) {
						apdat_.DrawChara(g, x + size - 15 - 3, y + 12, 0, 2, apdat_.characters_[driver], 0, -1);
					}
					for (int j = 0; j < apdat_.characters_.Length; ++j) {
						if (apdat_.characters_[j] != null) {
							if (apdat_.characters_[j].CheckOfferList() && apdat_.characters_[j].new_) {
								bNew = true;
								break;
							}
						}
					}
				}

				// The indicator sits at fixed x positions 31, 110 and 189 and animates once every
				// 5 draw_ ticks.
				if (active && pullFactoryInfoFrame_ > 0) {
					int cx = 31;
					int cy = iFactoryBtnY + 17;
					if (i == 1) {
						cx = 110;
					} else if (i == 2) {
						cx = 189;
					}
					apdat_.resGame_.DrawSeb(g, cx, cy, 112, (draw_ / 5) % apdat_.resGame_.seb[112].GetMaxFrame());
				}

				if (active && bNew) {
					apdat_.resCom_.DrawSeb(g, iFactoryBtnX + 6, y - 6,	16);
				}

				// The touch area reaches 10 pixels above the button top.
				surface.GameView.AddTouch(g, 47, iFactoryBtnX, iFactoryBtnY - 10, width, iFactoryBtnH + 10, i);

				if (active && !popupPanel_.IsOpen() && !shopPanel_.IsOpen()
					&& PopupPanel.IsShowTouchGuide(i)) {
					// The guide highlight alpha eases from 0 to 64 over each 30-frame loop.
					int a = Util.Easing2(0, 64, 30 * 1, loopCounter_ % (30), 0);
					g.PushBlendMode(1, 255, 255, 255, 255);
					g.PushRenderMode(1, a, 255 - a);
					apdat_.resGame_.DrawSeb(g, iFactoryBtnX, iFactoryBtnY, 72, iFactoryImageID);
					g.PopRenderMode();
					g.PopBlendMode();
					apdat_.resCom_.DrawSeb(g,
								 iFactoryBtnX + width/2, iFactoryBtnY + 5 + frame_ / 10 % 2,
								 113, 2);
				}

				iFactoryBtnX += width;
			}
		}

		/// <summary>
		/// Returns false when the event is consumed, either by an open popup or by opening a
		/// SubForm; true lets the caller keep processing it.
		/// </summary>
		public bool OnTouchFactoryInfo(TouchEvent e) {
			if (popupPanel_.IsOpen()) {
				if (!popupPanel_.OnTouchEvent(e)) {
					return false;
				}
			}

			if (e.component.id == 47 && e.type == (int)TouchEvent.Type.Up) {
				if (e.component.value == 0) {
					SubForm subform = new SubForm(86);
					formMan_.Push(subform);
					return false;
				}
				if (e.component.value == 1) {
					SubForm subform = new SubForm(98);
					formMan_.Push(subform);
					return false;
				}
				if (e.component.value == 2) {
					SubForm subform = new SubForm(42);
					formMan_.Push(subform);
					return false;
				}
			}
			return true;
		}

		public bool OnTouchShopPanel(TouchEvent e) {
			if (!shopPanel_.OnTouchEvent(e)) {
				return false;
			}
			return true;
		}

		public override int GetHashCode() {	return base.GetHashCode(); }

		/// <summary>
		/// Mode 0 makes an image at 100/60 of the view plus one, so a width of 600 gives 1001;
		/// other modes use the view size plus one, and modes other than 0 and 1 use RGB5551.
		/// </summary>
		public void GameScreenLayout(
			out int width,
			out int height, 
			out Image.Format format, 
			out Image.Filter filterMode) {
			if (DebugForm.offscreenMode_ == 0) {
				width = view_.GetGameWidth() * 100 / 60 + 1;
				height = view_.GetGameHeight() * 100 / 60 + 1;
				format = Image.Format.RGB8888;
				filterMode = Image.Filter.BILINEAR;
			} else if (DebugForm.offscreenMode_ == 1) {
				width = view_.GetGameWidth() + 1;
				height = view_.GetGameHeight() + 1;
				format = Image.Format.RGB8888;
				filterMode = Image.Filter.BILINEAR;
			} else {
				width = view_.GetGameWidth() + 1;
				height = view_.GetGameHeight() + 1;
				format = Image.Format.RGB5551;
				filterMode = Image.Filter.BILINEAR;
			}
		}

		/// <summary>
		/// Rebuilds the z-sort list from the map factory alone, draws it, clears resetOffscreen_
		/// and records the object count in log_[1]; it always returns true.
		/// </summary>
		public bool StaticRender(Graphics g, Offscreen offscreen) {
			apdat_.ClearZSortObjects();

			MakeZObjects(apdat_.mapFactory_, null, 0, null);

			apdat_.DrawZSortObjects(g, 1, -1);
			
			resetOffscreen_ = false;
			log_[1] = apdat_.gameObjectSize_[1];

			return true;
		}
	}
}
