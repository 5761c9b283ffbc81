/*
 * Builds and draws the race view. SetCamera and MoveCursor keep the map cursor in
 * apdat_.save_.ints[4] and [5], which Draw and the z-list builders read along with camX_, camY_,
 * VIEW_W and VIEW_H. MakeZObjects first fills the depth-sorted lists with map chips, then adds the
 * signboard, humans and their bubbles, cows, bullets and 3D effects. Depth is mostly screen y
 * times 500 plus small offsets, so objects further down the screen sort after those above them.
 * Draw refreshes the view size and picks the fast-forward overview, the ceremony or the normal
 * draw. It then lays a black fade on top and restores VIEW_H.
 */
using main;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.io;
using kairo.unity.math;
using kairo.unity.ui;
using kairo.unity.util;


using java.util;
using kairo.common.cfg;
using surface;
using game;
using game.map;
using cfg;
using data;
using game.paint;

namespace form {
public partial class RaceForm : MyFormBase {
	
	/// <summary>
	/// Puts the cursor either back at its saved position or on the camera target. States 0, 2, 3
	/// and 4 return early. State 1 and any other state go on to the mode checks, where modes 2 and
	/// 12 re-apply the saved position. Modes not listed leave the cursor as it is.
	/// </summary>
	private void SetCamera() {
		bool focusing = false;
		if (state_ == 0 || state_ == 4) {
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			return;
		}
		if (state_ == 2 || state_ == 3) {
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			return;
		}
		if (state_ == 1) {
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
		}

		if (mode_ == 2) {
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
		} else if (mode_ == 0) {
			focusing = true;
		} else if (mode_ == 1) {
			focusing = true;
		} else if (mode_ == 16) {
			focusing = true;
		} else if (mode_ == 3) {
			focusing = true;
		} else if (mode_ == MODE_WAIT) {
			focusing = true;
		} else if (mode_ == 4) {
			focusing = true;
		} else if (mode_ == 5) {
			focusing = true;
		} else if (mode_ == 12) {
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
		} else if (mode_ == 10) {
			focusing = true;
		} else if (mode_ == 11) {
			focusing = true;
		} else if (mode_ == 7) {
			focusing = true;
		} else if (mode_ == 6) {
			focusing = true;
		} else if (mode_ == 8) {
			focusing = true;
		} else if (mode_ == 9) {
			focusing = true;
		}
		
		// Only the modes that set focusing follow the point from GetCameraPos.
		if (focusing) {
			int[] camPos = GetCameraPos();
			SetCursor(camPos[0], camPos[1]);
		}
	}
	
	/// <summary>
	/// Moves the cursor from the arrow keys, speeding up the longer a key is held. cursorPressCnt_
	/// counts frames with input: up to 3 frames gives 3 straight and 4 diagonal, up to 20 gives 6
	/// and 8, and longer gives 12 and 10.
	/// </summary>
	public bool MoveCursor() {
		int vx = 0;
		int vy = 0;
		
		int inputTime;
		int inputSpeed;
		if (cursorPressCnt_ <= 3) {
			inputTime = 3;
			inputSpeed = 4;
		} else if (cursorPressCnt_ <= 20) {
			inputTime = 6;
			inputSpeed = 8;
		} else {
			inputTime = 12;
			inputSpeed = 10;
		}
		
		bool up = canvas_.CheckKeyState(Canvas.KEY_AROW_UP);
		bool down = canvas_.CheckKeyState(Canvas.KEY_AROW_DOWN);
		bool left = canvas_.CheckKeyState(Canvas.KEY_AROW_LEFT);
		bool right = canvas_.CheckKeyState(Canvas.KEY_AROW_RIGHT);
		// Diagonals move half as far in y as in x, to follow the 2:1 isometric grid. For example,
		// right+up at speed 8 moves by (8, -4).
		if (right && up) {
			vx = inputSpeed / 1;
			vy = -inputSpeed / 2;
		} else if (right && down) {
			vx = inputSpeed / 1;
			vy = inputSpeed / 2;
		} else if (left && up) {
			vx = -inputSpeed / 1;
			vy = -inputSpeed / 2;
		} else if (left && down) {
			vx = -inputSpeed / 1;
			vy = inputSpeed / 2;
		} else if (up) {
			vy = -inputTime;
		} else if (down) {
			vy = inputTime;
		} else if (right) {
			vx = inputTime;
		} else if (left) {
			vx = -inputTime;
		}
		
		int oldX = apdat_.save_.ints[4], oldY = apdat_.save_.ints[5];

		// The press count rises whenever a key is held, even if SetCursor leaves the position
		// unchanged.
		if (vx == 0 && vy == 0) {
			cursorPressCnt_ = 0;
		} else {
			cursorPressCnt_++;
			SetCursor(apdat_.save_.ints[4] + vx, apdat_.save_.ints[5] + vy);
		}

		// Moved is measured after SetCursor, so a move SetCursor refuses counts as no move. Each
		// real move shows the cursor for 40 more frames; otherwise the wait counts down to 0.
		bool moved = (oldX != apdat_.save_.ints[4] || oldY != apdat_.save_.ints[5]);
		if (moved) {
			cursorHideWait_ = 40;
		} else {
			cursorHideWait_ = AppData.ClampMin(cursorHideWait_ - 1, 0);
		}

		return moved;
	}
	
	public void MakeZObjects(int[] frontClips) {
		MakeZObjects(apdat_.mapRace_, frontClips);
	}
	/// <summary>
	/// Fills the z-lists for one map. Chips go in first, and a null frontClips stops after them.
	/// </summary>
	public void MakeZObjects(game.map.Map map, int[] frontClips) {
		bool nightTime = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
		bool nightMono = apdat_.save_.ints[9] == 1;
		bool shadow = !sceneMode_;
		
		
		MakeZMapChips(map, frontClips);
		
		errLine_ = 13;
		
		if (frontClips == null) {
			return;	// 次はチップの部分だけ
		}
		
		
	// ==== 看板 ====
		
		MapChip signBoard = map.modelTable_[19][0];
		// FLAGMAN_POS for the signboard frame holds the start frame at [0] and the x,y offsets at
		// [1] and [2]. With drawY 100, the depth is 115*500+10 = 57510.
		int signBoardFrame = signBoard.GetFrame() ;
		int signX = signBoard.GetDrawX() + ChipModel.FLAGMAN_POS[signBoardFrame][1];
		int signY = signBoard.GetDrawY() + ChipModel.FLAGMAN_POS[signBoardFrame][2];

		int depth = (signBoard.GetDrawY() + 15) * 500 + 10;
		int startFrame = ChipModel.FLAGMAN_POS[signBoardFrame][0];
		// The first control tower panel moves the frame on by min(1 + panel[0]/3, 4). For example,
		// panel[0]=7 adds 3, and panel[0]=12 would add 5 but is capped at 4.
		if (controlTower_.Size() > 0) {
			int[] panel = (int[])controlTower_.FirstElement();
			startFrame += AppData.ClampMax(1 + panel[0] / 3, 4);
		}

		Seb seb = apdat_.resRace_.seb[9];
		int[] r = apdat_.GetBRectSeb(seb, signX, signY, startFrame);
		int zflags = GetZListBitsFront(frontClips, r);
		if (zflags != 0) {
			InsertGameObject(zflags, 4, 0, depth, 9, startFrame, signX, signY, 0, signBoard);
		}
		
	// ==== 人間 ====
		for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
			Human human = (Human)apdat_.allHumans_.ElementAt(i);
			if (!human.draw_) {
				continue;
			}
			int[] r2 = null;
			r2 = human.GetBoundingRect();
			if (r2 == null) {
				continue;
			}
			
			// Same inclusive overlap test as GetZListBitsFront, written inline.
			if (frontClips[0] <= r2[0] + r2[2] && frontClips[1] <= r2[1] + r2[3] && frontClips[0] + frontClips[2] >= r2[0] && frontClips[1] + frontClips[3] >= r2[1]) {
				int keyColor = 0;
				int keyRed = 0;
				if (apdat_.IsTimeEffectEnable() && apdat_.CheckNightTime()) {
					keyRed = 1;
				}

				for (int paintNum = 0; paintNum < human.paintNum_; paintNum++) {
					int[] data = human.paintInfo_[paintNum];
					// Paint entries with id -1 get this human's index written back into
					// paintInfo_. The change persists, so later frames see the filled id.
					if (data[1] == -1) {
						data[1] = i;
					}
					int[] obj = apdat_.InsertGameObject(keyColor, data[0], data[1], data[2], data[3], data[4], data[5], data[6], keyRed, data[8], data[9], null);
					obj[11] = data[11];
				}
			}

			// 吹き出し
			if (human.GetFukidashi() != -1 && human.fukidashiDelay_ <= 0) {
				int cx = human.headCenterX_;
				int cy = human.headTopY_ - 2 + human.GetPopHeadOffset() - human.car_.GetData().fukiHeight_;
				int dy = apdat_.GetFukidashiY(cy, human.GetFukidashi(), human.fukidashiTime_);
				if (human.GetFukidashi() == 6) {
					apdat_.InsertGameObject(0, 11, i, human.paintInfo_[0][2] + 30000, 30, human.fukidashiTime_, cx, cy, 0, -1, -1, null);
				} else if (human.GetFukidashi() == 36 || human.GetFukidashi() == 37 || human.GetFukidashi() == 38) {
					apdat_.InsertGameObject(0, 13, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, cx, cy, 0, -1, -1, null);
				} else if (human.GetFukidashi() == 45) {
					apdat_.InsertGameObject(0, 32, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, cx, cy, 0, -1, -1, null);
				} else if (human.GetFukidashi() == 46) {
					apdat_.InsertGameObject(0, 33, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, cx, cy, 0, -1, -1, null);
				} else {
					apdat_.InsertGameObject(0, 0, -1, human.paintInfo_[0][2] + 15000, 30, human.GetFukidashi(), cx, dy - 25, 0, human.fukidashiTime_, -1, null);
				}
			}

			// The experience marker shows only for team 0 humans whose cattleMutilation_ is 0.
			if (human.acquireExpFrame_ > 0 && human.team_ == 0 && human.cattleMutilation_ == 0) {
				int expX = human.headCenterX_;
				int expY = (int)(human.y_ - human.GetH()) + 2;
				apdat_.InsertGameObject(0, 35, i, human.paintInfo_[0][2] + 4000, 30, human.fukidashiTime_, expX, expY, 0, -1, -1, null);
			}
			
			// The rank badge shows while showRankWait_ counts down, one step per call. It sits 35
			// above the head top, 19 higher again when a bubble is showing, and higher still by
			// the car's fukiHeight_.
			if (human.showRankWait_ > 0 && human.state_ != 4) {
				int rankX = human.headCenterX_;
				int rankY = human.headTopY_ - 40 + 5;
				if (human.GetFukidashi() != -1 && human.fukidashiDelay_ <= 0) {
					rankY -= 19;
				}
				rankY -= human.car_.GetData().fukiHeight_;
				apdat_.InsertGameObject(0, 26, -1, human.paintInfo_[0][2] + 20000, human.team_ == 0 ? 0 : 1, human.rank_, rankX, rankY, 0, -1, -1, null);
				human.showRankWait_--;
			}
		}
		
		// Caskets add their own draw entries.
		for (int i = 0; i < caskets_.Count; i++) {
			caskets_[i].Draw();
		}
		
		for (int i = 0; i < cows_.Count; i++) {
			Cow cow = cows_[i];
			apdat_.InsertGameObject(0, 4, -1, (int)cow.y_ * 500, 76, 0, (int)cow.x_, (int)cow.y_, 0, -1, -1, null);
		}
		
		for (int i = 0; i < players_.Length; i++) {
			Cow cow = players_[i].cow_;
			if (cow != null) {
				// The carried cow's frame cycles 1 to 4 every two steps of cattleMutilation_. For
				// example, 5 gives 1 + 2 % 4 = 3.
				int frame = 1 + players_[i].cattleMutilation_ / 2 % 4;
				apdat_.InsertGameObject(0, 4, -1, (int)(players_[i].y_ + cow.y_ - 2) * 500, 76, frame, (int)(players_[i].x_ + cow.x_), (int)(players_[i].y_ + cow.y_ - cow.h_), 0, -1, -1, null);
			}
		}
		
		// Each bullet adds two objects. Type 43 is placed at y. Type 42 is placed at y - h, but
		// sorts at (y + 20)*500, which is 10000 away from the first.
		for (int i = 0; i < bulltes_.Count; i++) {
			Bullet b = bulltes_[i];
			int dir = b.dir_;
			
			apdat_.InsertGameObject(0, 43, -1, (int)b.y_ * 500, dir, b.frame_, (int)b.x_, (int)b.y_, 0, -1, -1, null);
			apdat_.InsertGameObject(0, 42, -1, (int)(b.y_ + 20) * 500, dir, b.frame_, (int)b.x_, (int)(b.y_ - b.h_), 0, -1, -1, null);
		}
		
		apdat_.DrawEffect3D(0, 0, frontClips);
	}

	/// <summary>
	/// With clip rects, only chips that the BSP range query returns for the camera view are placed,
	/// plus the billboard, ripples and audience bubbles. With null, the whole map is scanned and
	/// only chips with flag 32768 go in.
	/// </summary>
	public void MakeZMapChips(game.map.Map map, int[] frontClips) {
		bool nightTime = apdat_.CheckNightTime() && apdat_.IsTimeEffectEnable();
		bool nightMono = apdat_.save_.ints[9] == 1;
		
		if (frontClips != null) {
			// ZListに入れるマップチップの範囲
			{
				MapChip[] chips;
				int num = map.bspMap_.GetRange(camX_, camY_, VIEW_W, VIEW_H, out chips);
				for (int i = 0; i < num; i++) {
					MapChip chip = chips[i];
					
					// スプライトは違うメソッドで
					if (chip.Check(32768)) {
						// 水飛沫との当たり判定
						if (zawamekiInside_ != 1) {
							if (chip.Check(536870912)) {
								int frame = chip.GetFrame();
								if ((10 < frame && frame <= 20) || (30 < frame && frame <= 40)) {
									Seb seb = GetChipSeb(chip.GetModel());
									int[] rect = apdat_.GetBRectSeb(seb, chip.GetDrawX(), chip.GetDrawY(), frame);
									if (KairoMath.CheckHitRect(rect[0], rect[1], rect[2], rect[3], camX_, camY_, VIEW_W, VIEW_H)) {
										zawamekiInside_ = 1;
									}
								}
							}
						}
					} else {
						MakeZMapChip(chip, frontClips);
					}
				}
			}

			// 看板
			if (electricBuillboard_ != null) {
				// x, y, eft_frame, time, norma_state, seven_frame, season
				int sx = electricBuillboard_[0];
				int sy = electricBuillboard_[1];
				
				int depth = (sy + 15) * 500 + 250;
				int subFrame = -1;
				if (electricBuillboard_[4] == 0) {	// 54; プレレース
					if (signalMode_ == 1) {
						// 00F, 15F, 30F, 45F
						int countDown = signalTime_ / 1000;	// 単位をFに
						if (countDown == 1) subFrame = 0;
						else if (countDown == 2) subFrame = 1;
						else if (countDown == 3) subFrame = 2;
					} else if (signalMode_ == 2) {
						subFrame = 3;
					}
				} else if (electricBuillboard_[4] == 1) {	// 「ノルマ」
					subFrame = 4;
				} else if (electricBuillboard_[4] == 2) {	// なのはな7（フレーム点滅）
					subFrame = 4;
					// Hidden 3 frames out of every 6, which makes it blink.
					if (electricBuillboard_[5] / 3 % 2 == 1) {
						subFrame = -1;
					}
				}
				
				// Each season has five frames, so season 2 with subFrame 1 draws frame 11.
				if (subFrame != -1) {
					// 表示
					apdat_.InsertGameObject(0, 4, 0, depth, 57, electricBuillboard_[6] * 5 + subFrame, sx, sy, 0, -1, -1, null);
				}
			}
			
			// 波紋
			int cx = camX_;
			int cy = camY_;
			// Cell bounds come from the corners of the view mapped to cells, widened by one and
			// clamped to the ripple map. The cell range then covers the diamond that the screen
			// rectangle makes in isometric cells.
			int minX = AppData.Clamp(map.GetCellLocation(cx, cy)[0] - 1, 0, map.rippleMap_[0].Length - 1);
			int minY = AppData.Clamp(map.GetCellLocation(cx+VIEW_W, cy)[1] - 1, 0, map.rippleMap_.Length - 1);
			int maxX = AppData.Clamp(map.GetCellLocation(cx+VIEW_W, cy+VIEW_H)[0] + 1, 0, map.rippleMap_[0].Length - 1);
			int maxY = AppData.Clamp(map.GetCellLocation(cx, cy+VIEW_H)[1] + 1, 0, map.rippleMap_.Length - 1);
			for (int k = minY; k <= maxY; k++) {
				for (int j = minX; j <= maxX; j++) {
					if (map.rippleMap_[k][j] != null) {
						int[] ripple = map.rippleMap_[k][j];
						// A negative ripple[2] keeps the ripple hidden, but it still counts up.
						// The ripple appears once the count reaches 0 and is reset when count/2
						// passes the seb's last frame.
						if (0 <= ripple[2]) {
							int[] iso = apdat_.GetIsometric(j, k);
							int dx = iso[0] + ripple[0];
							int dy = iso[1] + ripple[1];
							
							// The -5000 makes the ripple sort before objects on the same screen
							// row.
							int depth = dy * 500 - 5000;
							int[] objectInfo = apdat_.InsertGameObject(0, 4, 0, depth, ripple[4], ripple[2] / 2, dx, dy, 0, -1, -1, null);
							MapChip chip = map.mapchips_[k][j][0];
							// Packs the chip's xi, yi and layer into one int. For example, xi 3,
							// yi 5 and layer 1 give 3<<20 | 5<<10 | 1 = 3150849.
							objectInfo[11] = chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer();
						}
						ripple[2]++;
						if (ripple[2] / 2 >= apdat_.resRace_.seb[ripple[4]].GetMaxFrame()) {
							map.ResetRipple(j, k);
						}
					}

					AudienceChip chip2 = audienceMan_.map_[k][j];
					if (chip2 != null && chip2.Spots != null) {
						for (int m = 0; m < chip2.Spots.Length; m++) {
							AudienceSpot spot = chip2.Spots[m];
							if (spot.fukiId_ != -1) {
								int depth = (spot.y_ + spot.h_ + 5) * 500;
								// The bubble sorts 5 rows below the spot's base. Its y bobs
								// between -5 and 5 as eased by fukiFrame_.
								apdat_.InsertGameObject(0, 37, -1, depth, 30, spot.fukiId_, spot.x_, spot.y_ - spot.h_ - 15 - Graph.Easing(-5, 5, 10, spot.fukiFrame_, 80), 0, 67, -1, null);
							}
						}
					}
				}
			}
		} else {
			for (int i = 0; i < map.mapchips_.Length; i++) {
				for (int j = 0; j < map.mapchips_[i].Length; j++) {
					foreach (MapChip chip in map.mapchips_[i][j]) {
						if (chip == null || chip.IsEmptyChip()) {
							continue;
						}
						if (chip.Check(32768)) {
							MakeZMapChip(chip, null);
						}
						// The scan of a cell's chip stack stops at the first chip that fails
						// CheckSpace. Null and empty chips are skipped without stopping it.
						if (!chip.CheckSpace()) {
							break;
						}
					}
				}
			}
		}
	}
	
	
	// 各処理
	private void MakeZMapChip(MapChip chip, int[] frontClips) {
		int x = chip.GetDrawX();
		int y = chip.GetDrawY();
		int offsetZ = y * 500 - chip.GetLayer() * 500 / 4;
		int id = 0;
		ChipModel model = chip.GetModel();
		int xi = chip.GetXi();
		int yi = chip.GetYi();
		if (model == null) {
			return;
		}
	
		Seb seb = null;
		int[] r = null;
		int flags = 0;
		int startFrame = chip.GetFrame();

		bool isBombBebidden = model.Check(2L);
		// This shift changes only the drawn y. offsetZ is already fixed, so the sort order stays
		// the same.
		if (chip.Check(67108864) && apdat_.mapRace_.onMapTime_[yi][xi] > 0) {
			y += apdat_.mapRace_.onMapTime_[yi][xi] / 2;
		}
		
		seb = GetChipSeb(model);
		if (frontClips != null) {
			r = apdat_.GetBRectSeb(seb, x, y, startFrame);
			flags = GetZListBitsFront(frontClips, r);
			if (flags == 0) {
				return;
			}
		} else {
			// With no clip rect, the chip goes into list 0 without a visibility test.
			flags = 1;
		}
		
		// 1つ目のデータからペイントを入れる
		int maxDepth = int.MinValue;
		for (int k = 0; k < model.depthLayers_[startFrame].Length; k++) {
			int depth = offsetZ + model.depthLayers_[startFrame][k][1];
			// Chips whose model passes Check(2L) sort 50000 earlier in every layer.
			if (isBombBebidden) {
				depth -= 50000;
			}
			if (depth > maxDepth) {
				maxDepth = depth;
			}
			InsertGameObjectLayer(flags, 3, model.id_ * 10000, depth, chip.GetSebId(), startFrame, x, y, id, model.depthLayers_[startFrame][k][0], chip);
		}
		// The night overlay sorts one step after the chip's deepest layer. If the frame has no
		// layers, maxDepth stays int.MinValue and the overlay gets int.MinValue+1.
		if (model.sebNight_ != -1 && entry_.IsNight()) {
			InsertGameObject(1, 3, model.id_ * 10000, maxDepth + 1, model.sebNight_, startFrame, x, y, null);
		}
	}
	
	/// <summary>
	/// Returns 1 when the two x,y,w,h rects overlap, edges included, and 0 otherwise. For example,
	/// clip (0,0,100,100) and rect (100,50,10,10) touch at x=100 and return 1.
	/// </summary>
	public int GetZListBitsFront(int[] frontClips, int[] rect) {
		int flags = 0;
		if (frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1]) {
			flags = 1;
		}
		return flags;
	}
	
	public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer, MapChip chip = null) {
		InsertGameObjectLayer(zlistBits, type, id, depth, seb, frame, x, y, 0, layer, chip);
	}
	
	/// <summary>
	/// Bit 0 of zlistBits selects list 0 and bit 1 selects list 1, so one call can insert into
	/// both. When a chip is given, each entry's slot 11 holds its packed xi, yi and layer.
	/// </summary>
	public void InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer, MapChip chip = null) {
		for (int i = 0; i < 2; i++) {
			if (BitUtil.Check(zlistBits, 1 << i)) {
				int[] info = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, layer, -1, null);
				if (chip != null) {
					info[11] = chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer();
				}
			}
		}
	}
	
	public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, MapChip chip = null) {
		InsertGameObject(zlistBits, type, id, depth, seb, frame, x, y, 0, chip);
	}
	/// <summary>
	/// Same as InsertGameObjectLayer but with no layer, passing -1 instead.
	/// </summary>
	public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, MapChip chip = null) {
		for (int i = 0; i < 2; i++) {
			if (BitUtil.Check(zlistBits, 1 << i)) {
				int[] info = apdat_.InsertGameObject(i, type, id, depth, seb, frame, x, y, flag, -1, -1, null);
				if (chip != null) {
					info[11] = chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer();
				}
			}
		}
	}
	
	public override void Draw(kairo.unity.ui.Graphics g) {
		this.drawTime_ = java.lang.JSystem.CurrentTimeMillis();

		base.Draw (g);
		errFunc_ = 2;
		errLine_ = 0;

		long t = java.lang.JSystem.CurrentTimeMillis();
		try {
			int BOTTOM_INFO_BAR = 0;

			// The view size is recomputed every frame from the game view. VIEW_H is restored at
			// the end of Draw.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y - BOTTOM_INFO_BAR;

			// The overview draws the last off-screen image dimmed by a half-alpha black rectangle,
			// with a band showing each racer's progress.
			if (skipMode_ && (state_ == 1 || state_ == 2 || state_ == 3)) {
				g.DrawScaledImage(offScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H - BOTTOM_INFO_BAR, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight() - BOTTOM_INFO_BAR * 100 / scale_);
				g.SetColor(0, 0, 0, 128);
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

				int graphX = 0;
				int graphW = view_.GetGameWidth();
				
				int graphH = 240;
				int graphY = view_.GetGameHeight() / 2 - graphH / 2;
				
				apdat_.mapRace_.DrawViewFactorBegin(g, graphX - 5, graphY, graphW + 10, graphH, loopCounter_ * -10, graphX + 10, graphY + 12);

				int centerY = graphY + graphH / 2 - 13;
				int mcH = 135;
				int mcHdiv = apdat_.mapRace_.racers_.Count;
				// Racers share 135 pixels of height. Five racers get 27 each, which places rows at
				// centerY-54 + 27*i.
				int eachMcH = mcH / mcHdiv;
				for (int i = 0; i < apdat_.mapRace_.racers_.Count; i++) {
					Human human = (Human)apdat_.mapRace_.racers_[i];
					float px = Graph.Easing(view_.GetGameWidth(), 19, apdat_.mapRace_.GetTotalLapsDistance(), human.movingTotalPosition_, 0);
					float py = centerY - (apdat_.mapRace_.racers_.Count - 1) * eachMcH / 2 + i * eachMcH;

					int driverFrame = -1;
					// After a goal, a destroy, or in state 3, skipModeInfo_[i][0] counts frames.
					// The driver uses frame 5 for the first 10 of every 20.
					if (human.goal_ || human.destroy_ || state_ == 3) {
						skipModeInfo_[i][0]++;
						int lap = skipModeInfo_[i][0];
						if ((lap % 20) < 10) driverFrame = 5;
					}
					
					if (human.destroy_) {
						apdat_.resCom_.DrawSeb(g, px, py, 55, 0);
						
						// The wreck animation of seb 54 plays at half speed and stops after its
						// last frame.
						int lap = skipModeInfo_[i][0] / 2;
						if (lap < apdat_.resCom_.seb[54].GetMaxFrame()) {
							apdat_.resCom_.DrawSeb(g, px, py -12, 54, lap);
						}
					} else {
						apdat_.DrawCar(g, px - human.car_.GetData().nose_, py, new PaintCar(human.car_, 5, 0, 0, 0), new PaintChara(human.GetDriver(), driverFrame, -1, 0, -1), 0, -1);
					}
					
					float hokiCorrection = px - human.car_.GetData().nose_;
					// The gauge x moves to the middle of the first car sprite whose [1] is 30: [6]
					// plus half of [4].
					foreach (int[] sprite in human.car_.GetSeb().GetSprites(5)) {
						if (sprite[1] == 30) {
							hokiCorrection += sprite[6] + sprite[4] / 2;
							break;
						}
					}
					
					if (human.goal_ || state_ == 3) {
						if (skipModeInfo_[i][0] < 20) {
							apdat_.resRace_.DrawSeb(g, px + 5, py - 35, 7, human.team_ == 0 ? 0 : 1);
							apdat_.resRace_.DrawSeb(g, px + 5, py - 35, 8, human.rank_);
						}
					}
					if (human.team_ == 0 && !human.destroy_) {
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
						apdat_.DrawDuraGauge(g, hokiCorrection - 7, py - 30, 28, human.car_.durability_, human.car_.GetSpeck(0, true, true));
						g.PopMatrix();
					}
					
					if (human.team_ == 0 && !human.destroy_) {
						// At 25% durability or less, smoke starts every wait frames. The wait > 0
						// check skips the modulo when no wait is set.
						int percent = human.car_.durability_ * 100 / human.car_.GetSpeck(0, true, true);
						int wait = 0;
						if (percent <= 25) {
							wait = Graph.Easing(1, 20, 20, percent-5, 0);
						}
						if (wait > 0 && skipModeInfo_[i][1] % wait == 0) {
							// Each puff starts at a random offset from -6 to 5 on each axis. It is
							// then pushed 6 units one way or the other along ROTATE8VECTOR[5].
							int ex = Util.Random(12) - 6;
							int ey = Util.Random(12) - 6;
							int sx = (int)(AppData.ROTATE8VECTOR[5][0] * 6);
							int sy = (int)(AppData.ROTATE8VECTOR[5][1] * 6);
							if (Util.Random(2) == 0) {
								ex += sx;
								ey += sy;
							} else {
								ex -= sx;
								ey -= sy;
							}
							skipSmokes_[i].Add( new int[]{ex, ey, 0} );
						}
						System.Collections.Generic.List<int[]> list = skipSmokes_[i];
						for (int j = 0; j < list.Count; j++) {
							int[] v = list[j];
							int frame = v[2] / 2;
							// Puffs rise 2 per frame and use age/2 as their frame. The j-- after
							// RemoveAt keeps the next puff from being skipped.
							if (frame >= apdat_.resCom_.seb[47].GetMaxFrame()) {
								list.RemoveAt(j);
								j--;
							} else {
								v[1] -= 2;
								v[2]++;
								apdat_.resCom_.DrawSeb(g, px + v[0], py + v[1], 47, frame);
							}
						}
						skipModeInfo_[i][1]++;
					}
				}

				apdat_.mapRace_.DrawViewFactorEnd(g);
				DrawWindow(g);
				if (state_ == 1 || state_ == 2) {
					GameView.AddTouch(2);
				}
			} else if (state_ == 4) {
				// The ceremony draws inside a GL render block.
				g.BeginGLRender(true);
				_celemonyDraw(g);
				g.EndGLRender(false);
			} else {
				_draw(g);
			}
		} catch (System.Exception e) {
			if (Config.PRINT) {
				Log.Info("errLine=" + errLine_ + " ex=" + exErrLine_, null);
			}
			// Logs the random seed and the entry values to the error log, then rethrows.
			apdat_.AddErrorLog("sedd=" + randomSeed_ + "\nentry1=" + apdat_.save_.ints[25] + "," + apdat_.save_.ints[26] + "\nentry2=" + apdat_.save_.ints[27] + "," + apdat_.save_.ints[28] + "\n");
			throw e;
		}

		g.SetOrigin(0, 0);
		// Modes 0 and 2 fade in from black over 5 frames, and mode 1 fades out to black. The
		// render mode is reset afterwards so later drawing isn't blended.
		if (mode_ == 0 || mode_ == 2) {
			int alpha = Graph.Easing(255, 0, 5, modeFrame_, 0);
			g.SetRenderMode(1, alpha, 255 - alpha);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetRenderMode(0, 255, 0);
		} else if (mode_ == 1) {
			int alpha = Graph.Easing(0, 255, 5, modeFrame_, 0);
			g.SetRenderMode(1, alpha, 255 - alpha);
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			g.SetRenderMode(0, 255, 0);
		}

		drawTime_ = java.lang.JSystem.CurrentTimeMillis() - drawTime_;
		
		VIEW_H = MyConfig.GAMESCREEN_HEIGHT - VIEW_Y - BOTTOM_INFO_BAR;
		
		errFunc_ = -1;
	}
}
}
