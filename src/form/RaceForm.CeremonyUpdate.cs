/*
 * Partial RaceForm code for race presentation and the podium ceremony. Lap times are drawn
 * right-aligned from the game width. Sound volume and vibration depend on how far a car is from
 * the screen centre. Bullets and cows are added to lists that the rest of RaceForm reads.
 * InitCelemony loads the ceremony art and picks a weighted-random audience, and
 * ChampionshipCelemony sets up the championship podium and switches to state 4. _celemonyUpdate
 * runs every frame and steps the camera, fades, prize events and confetti through celemonyMode_
 * and celemonyProcess_.
 */
using System;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.io;
using main;

namespace form
{
	public partial class RaceForm : MyFormBase
	{
		
		/// <summary>
		/// Draws time as milliseconds, right-aligned against the game width, using digits from
		/// sebId: hundredths at the right, then seconds, then minutes only when there is at least
		/// one. Frame 10 of sebId is drawn between the fields.
		/// </summary>
		private void DrawTime (Graphics g, int y, long time, int sebId = 22)
		{
			int x = view_.GetGameWidth ();			
			apdat_.resCom_.DrawSeb (g, x - 1 - 16 - 5, y, sebId, 10);
			if (time < 0) {
				time = 0;
			}
			// Traced with time 83456: m = 456 / 10 = 45 hundredths, s = 83 % 60 = 23, and h = 1
			// whole minute, so the minute field is drawn at x-45 and its divider at x-44.
			int m = (int)(time % 1000 / 10);
			int s = (int)(time / 1000 % 60);
			int h = (int)(time / 60 / 1000);
			if (time != -1) {
				// The "0" prefix pads single digits, so 5 hundredths shows as 05.
				apdat_.DrawNumImage (g, sebId, m < 10 ? "0" : string.Empty, m, string.Empty, x - 1, y, 0, 4);
				if (h > 0) {
					apdat_.resCom_.DrawSeb (g, x - 1 - 32 - 11, y, sebId, 10);
				}
				apdat_.DrawNumImage (g, sebId, s < 10 ? "0" : string.Empty, s, string.Empty, x - 1 - 16 - 6, y, 0, 4);
				if (h > 0) {
					apdat_.DrawNumImage (g, sebId, string.Empty, h, string.Empty, x - 1 - 32 - 12, y, 0, 4);
				}
			}
		}
		
		public void SetRestartMode (int mode)
		{
			// The frame counter restarts on every call, so setting the same mode again restarts
			// its sequence; mode 1 also places restartX_ 30 pixels past the right edge of the game
			// area.
			restartMode_ = mode;
			restartFrame_ = 0;
			if (mode == 1) {
				restartX_ = view_.GetGameWidth () + 30;
			}
		}

		/// <summary>
		/// Converts a world point to screen space by adding the view origin minus the camera, then
		/// scaling by scale_ as a percentage; with VIEW_X 0, camX_ 20 and scale_ 200, x 50 maps to
		/// (50 - 20) * 2 = 60.
		/// </summary>
		public float[] GetScreenLocation (float x, float y)
		{
			// The same array is returned on every call, so a second call overwrites the first
			// result; callers must copy the values before calling again.
			float[] result = GetScreenLocation_Result;
			result [0] = (x + (VIEW_X - camX_)) * scale_ / 100;
			result [1] = (y + (VIEW_Y - camY_)) * scale_ / 100;
			return result;
		}
		
		/// <summary>
		/// Plays se at the volume from GetSoundVolume; se -1 skips the volume lookup and goes
		/// straight to apdat_.PlaySe.
		/// </summary>
		public void PlaySe (int se, game.Human car = null)
		{
			if (se == -1) {
				apdat_.PlaySe (se);
				return;
			}
			int volume = GetSoundVolume (car);
			if (volume <= 0) {
				return;
			}
			// The 0 to 100 volume is mapped to 0 to 255, so 60 becomes 153.
			apdat_.resSound_.sound [se].SetVolume (255 * volume / 100, false);
			apdat_.PlaySe (se);
		}
		
		/// <summary>
		/// Vibrates only when the computed volume is full and car is the one GetFocusCar returns,
		/// so distant cars never vibrate, and neither does anything in skip mode during states 1
		/// and 2.
		/// </summary>
		public void Vibrator (long ms, game.Human car = null)
		{
			int volume = GetSoundVolume (car);
			if (volume >= 100 && car == GetFocusCar ()) {
				AppData.Vibrator (ms);
			}
		}
		
		public int GetSoundVolume (game.Human car = null)
		{
			// The base volume is save slot ints[4] scaled by 100 / 5, so a setting of 3 gives 60
			// and a setting of 5 gives 100.
			int volume = apdat_.sysSave_.ints [4] * 100 / 5;
			if (state_ == 1 || state_ == 2) {
				if (skipMode_) {
					return 0;
				}
			}
			if (car == null) {
				return volume;
			} else {
				// Distance is measured from the world point at the middle of the screen, so
				// panning the camera changes loudness. Easing is called with volume as the first
				// value, 0 as the second, a span of 110, and the distance reduced by 10 as the
				// position.
				int x = camX_ + GetGameWidth () / 2;
				int y = camY_ + GetGameHeight () / 2;
				float xx = x - car.x_;
				float yy = y - car.y_;
				int dist = (int)FastMath.Sqrt (xx * xx + yy * yy);
				return Graph.Easing (volume, 0, 110, dist - 10, 0);
			}
		}
		
		public void SetSkipMode (bool skip)
		{
			// Entering skip mode empties every skipSmokes_ list; leaving it keeps them as they
			// are.
			skipMode_ = skip;
			if (skip) {
				for (int n = 0; n < skipSmokes_.Length; n++) {
					skipSmokes_ [n].Clear ();
				}
			}
		}
		
		public bool isSharing ()
		{
			// True while form 169 is among the open forms.
			return apdat_.IsContainsForm (169);
		}
		
		public void ShotBullet (int team, float x, float y, float h, int dir, float rapid)
		{
			Bullet bullet = new Bullet ();
			bullet.team_ = team;
			bullet.x_ = x;
			bullet.y_ = y;
			bullet.h_ = h;
			bullet.dir_ = dir;
			bullet.speed_ = rapid;
			// deg grows by 45 for each step of dir, starting at 45 for dir 0; rapid becomes the
			// bullet's speed.
			int deg = bullet.dir_ * 45 + 45;
			// The x part is doubled before normalising, which tilts the unit direction toward the
			// horizontal. If sine and cosine are both about 0.707, then (1.414, -0.707) divided by
			// its length 1.581 gives about (0.894, -0.447).
			float vX = FastMath.Sin (deg) * 2;
			float vY = -FastMath.Cos (deg) / 1.0f;
			float vL = FastMath.Sqrt (vX * vX + vY * vY);
			vX /= vL;
			vY /= vL;
			// The locus point starts 30 units behind the bullet along its direction; the height
			// has no slope, so locusH_ equals h_.
			bullet.locusX_ = bullet.x_ - vX * 30;
			bullet.locusY_ = bullet.y_ - vY * 30;
			bullet.locusH_ = bullet.h_;
			bulltes_.Add (bullet);
		}
		
		public void MakeCow (game.Human car = null)
		{
			// The target distance is movingPosition_ plus 120 plus ten times GetMaxRapid. It is
			// turned into a checkpoint index and an offset, and then into world x and z.
			float pos = car.movingPosition_ + 120 + car.GetMaxRapid () * 10;
			if (pos < 0) {
				pos = 0;
			}
			int cpIdx = 0;
			// Only even checkpoints are tested. With untilDist_ 0 and dist_ 400 at index 0, and
			// untilDist_ 600 and dist_ 300 at index 2, a pos of 650 fails index 0, matches index 2
			// and leaves pos 50. A pos that lands before a matching checkpoint's start is clamped
			// to 0. If nothing matches, cpIdx stays 0 and pos stays absolute.
			for (int n = 0; n < apdat_.mapRace_.checkPoints_.Length; n += 2) {
				game.map.CheckPoint cp = apdat_.mapRace_.checkPoints_ [n];
				if (pos < cp.untilDist_ + cp.dist_) {
					cpIdx = n;
					pos -= cp.untilDist_;
					if (pos < 0) {
						pos = 0;
					}
					break;
				}
			}
			Vector3D sti = null, std = null, str = null, stl = null;
			game.map.CheckPoint axCp;
			game.map.CheckPoint cp2, cp3;
			int omakeIdx = -1;
			// Walks forward one checkpoint at a time, subtracting each dist_ and wrapping the
			// index, so a pos longer than the rest of the course ends up on the next lap.
			while (true) {
				if (apdat_.mapRace_.checkPoints_ [cpIdx].dist_ < pos) {
					pos -= apdat_.mapRace_.checkPoints_ [cpIdx].dist_;
					cpIdx = (cpIdx + 1) % apdat_.mapRace_.checkPoints_.Length;
				} else {
					// The four crossing points are rebuilt only when the checkpoint changes. They
					// are where the previous checkpoint's arcVec2_ line and the next checkpoint's
					// arcVec1_ line cut the inside and outside edges of the straight.
					if (cpIdx != omakeIdx) {
						if (apdat_.mapRace_.course_ [cpIdx].GetNodeType () == 0) {
							game.map.StraightNode sn = apdat_.mapRace_.course_ [cpIdx] as game.map.StraightNode;
							axCp = apdat_.mapRace_.checkPoints_ [(cpIdx - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
							cp2 = apdat_.mapRace_.checkPoints_ [cpIdx];
							cp3 = apdat_.mapRace_.checkPoints_ [(cpIdx + 1) % apdat_.mapRace_.checkPoints_.Length];
							sti = KairoMath.GetCrossLine (axCp.arcPos_, axCp.arcPos_ + axCp.arcVec2_, sn.inside_ [0], sn.inside_ [1]);
							std = KairoMath.GetCrossLine (cp3.arcPos_, cp3.arcPos_ + cp3.arcVec1_, sn.inside_ [0], sn.inside_ [1]);
							str = KairoMath.GetCrossLine (axCp.arcPos_, axCp.arcPos_ + axCp.arcVec2_, sn.outside_ [0], sn.outside_ [1]);
							stl = KairoMath.GetCrossLine (cp3.arcPos_, cp3.arcPos_ + cp3.arcVec1_, sn.outside_ [0], sn.outside_ [1]);
						}
						omakeIdx = cpIdx;
					}
					float omakeX = 0, omakeZ = 0;
					float rapid = 1;
					axCp = apdat_.mapRace_.checkPoints_ [(cpIdx - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
					cp2 = apdat_.mapRace_.checkPoints_ [cpIdx];
					cp3 = apdat_.mapRace_.checkPoints_ [(cpIdx + 1) % apdat_.mapRace_.checkPoints_.Length];
					// sig is the sideways position as a percentage from the inside edge to the
					// outside edge, so 50 puts the cow midway; it is also stored as line_.
					int sig = 50;
					if (apdat_.mapRace_.course_ [cpIdx].GetNodeType () == 0) {
						game.map.StraightNode sn = apdat_.mapRace_.course_ [cpIdx] as game.map.StraightNode;
						// pointx is the share of the straight already covered. The inside and
						// outside edges are each interpolated by it, and the two results are
						// blended by sig.
						float pointx = Graph.Easing (0, 1, cp2.dist_, pos, 0);
						float pointll_x = sti.GetX () + (std.GetX () - sti.GetX ()) * pointx;
						float pointll_z = sti.GetZ () + (std.GetZ () - sti.GetZ ()) * pointx;
						float pointlr_x = str.GetX () + (stl.GetX () - str.GetX ()) * pointx;
						float pointlr_z = str.GetZ () + (stl.GetZ () - str.GetZ ()) * pointx;
						omakeX = pointll_x + (pointlr_x - pointll_x) * sig / 100;
						omakeZ = pointll_z + (pointlr_z - pointll_z) * sig / 100;
					} else {
						game.map.CornerNode jn = apdat_.mapRace_.course_ [cpIdx] as game.map.CornerNode;						
						// A corner takes its widths from the course_ nodes before and after it, so
						// both neighbours must be StraightNode.
						float w1 = (apdat_.mapRace_.course_ [(cpIdx - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length] as game.map.StraightNode).width_;
						float w2 = (apdat_.mapRace_.course_ [(cpIdx + 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length] as game.map.StraightNode).width_;
						float distIn = System.Math.Abs ((w1 * 2 + w2 * 2) * 3.14f * cp2.arcAngle_ / 360 / 2);
						rapid = distIn / cp2.dist_;
						// Both the turn angle and the radius follow pos through the corner.
						// arcVec1_ is rotated in the x-z plane around arcPos_ and scaled by sig
						// percent of a width that moves from w1 to w2.
						float arcDegAngle = Graph.Easing (0, cp2.arcAngle_, cp2.dist_, pos, 0);
						Matrix m1 = Matrix.RotateTemporary (arcDegAngle, 0, 0);
						float pointx = cp2.arcVec1_.GetX ();
						float pointy = cp2.arcVec1_.GetZ ();
						m1.MapPoints (ref pointx, ref pointy);
						float arcWidth = Graph.Easing (w1, w2, cp2.dist_, pos, 0) * sig / 100;
						omakeX = cp2.arcPos_.GetX () + pointx * arcWidth;
						omakeZ = cp2.arcPos_.GetZ () + pointy * arcWidth;
					}
					Cow cow = new Cow ();
					cow.x_ = omakeX;
					cow.y_ = omakeZ;
					// pos_ is the absolute course distance: the checkpoint's untilDist_ plus the
					// offset inside it.
					cow.pos_ = cp2.untilDist_ + pos;
					cow.line_ = sig;
					cows_.Add (cow);
					break;
				}
			}
		}

		public void InitCelemony ()
		{
			apdat_.PlaySe (-1);			
			int timeZone = entry_.GetTimeZone (-1);
			// Time zone 3 selects img1.inf and any other value selects img0.inf. The previous
			// ResourceManager instances are disposed before they are replaced.
			string imgName = "img" + (timeZone == 3 ? 1 : 0) + ".inf";
			if(apdat_.resCeremony_ != null) apdat_.resCeremony_.Dispose();
			apdat_.resCeremony_ = new ResourceManager (imgName);
			apdat_.resCeremony_.Load (RecordStore.ReadRecord (1, 8 + entry_.GetCeremony ()), 3);
			if(apdat_.resPrize_ != null) apdat_.resPrize_.Dispose();
			apdat_.resPrize_ = new ResourceManager (imgName);
			apdat_.resPrize_.Load (RecordStore.ReadRecord (1, 6), 3);
			celemonyCamX_ = 0;
			// celemonyCamY_ starts at -40 so that mode 0 in _celemonyUpdate can pan it to 0 at 2
			// per frame, which takes 20 frames.
			celemonyCamY_ = -40;
			celemonyFrame_ = 0;
			confettis_ = null;
			celemonyMode_ = 0;
			celemonyAudience_ = new System.Collections.Generic.List<int[]> ();			
			System.Collections.Generic.List<int[]> pool = new System.Collections.Generic.List<int[]> ();
			// Each pool entry is {sprite code, weight}. Frames of seb[1] use codes from 0 with
			// weight 100. Frames of seb[2] use codes from 100 with weight 200 and only join from
			// ceremony 2.
			for (int n = 0; n < apdat_.resCeremony_.seb [1].GetMaxFrame (); n++) {
				pool.Add (new int[] { n, 100 });
			}
			if (entry_.GetCeremony () >= 2) {
				for (int n = 0; n < apdat_.resCeremony_.seb [2].GetMaxFrame (); n++) {
					pool.Add (new int[] { 100 + n, 200 });
				}
			}
			// prizeRank is the index of the first winners_ row whose first value is 0. It stays 0
			// when no row matches, and for the championship.
			int prizeRank = 0;			
			if (championshipCelemony_) {
				prizeRank = 0;
			} else {			
				for (int n = 0; n < winners_.Length; n++) {
					if (winners_ [n] [0] == 0) {
						prizeRank = n;
						break;
					}
				}
			}			
			Util.Randomize (java.lang.JSystem.CurrentTimeMillis ());
			// Rank 0 takes the whole pool, rank 1 takes 75% and rank 2 takes 50%, so a pool of 20
			// gives 20, 15 or 10 audience members; every other rank also takes the whole pool.
			int sub = pool.Count;
			if (prizeRank == 1) {
				sub = pool.Count * 75 / 100;
			}
			if (prizeRank == 2) {
				sub = pool.Count * 50 / 100;
			}
			while (celemonyAudience_.Count < sub) {
				int idx = Util.RandomChoice (pool, delegate(int[] param) {
					return param [1];
				});
				// The weights of the chosen entry's list neighbours are halved, but never below 1,
				// which makes adjacent codes less likely to be picked. Indices shift after
				// RemoveAt, so the next pass sees new neighbours.
				if (0 <= idx - 1) {
					pool [idx - 1] [1] = AppData.ClampMin (pool [idx - 1] [1] / 2, 1);
				}
				if (idx + 1 < pool.Count) {
					pool [idx + 1] [1] = AppData.ClampMin (pool [idx + 1] [1] / 2, 1);
				}
				// The second value is a Util.Random(24) result, and the sort below orders the
				// audience by it from largest to smallest.
				celemonyAudience_.Add (new int[] { pool [idx] [0], Util.Random (24) });
				pool.RemoveAt (idx);
			}
			ArrayUtil.Sort (celemonyAudience_, delegate(int[] n1, int[] n2) {
				return n2 [1] - n1 [1];
			}, null);
			
			apdat_.PlayBgm (-1);
			apdat_.PlaySe (MODE_SIGNAL);
			
		}
		
		public void ChampionshipCelemony ()
		{
			// championCharas_ holds {character id, column, row} and championCars_ holds the cars.
			// Both are queued for resource loading before state 4 starts with celemonyMode_ 2.
			championshipCelemony_ = true;
			Vector prizeMembers = new Vector ();
			// With entry flag 128 and a player group, only that group's driver stands, at column 1
			// row 0. Otherwise every group driver stands. A single -1 placeholder is used when
			// there are none, and exactly two drivers are moved to columns 0 and 2.
			if (entry_.Check (128) && playerGroups_ != null && 0 < playerGroups_.Count) {
				prizeMembers.AddElement (new int[] { playerGroups_ [0].GetDriverId (), 1, 0 });
			} else { 
				for (int n = 0; n < apdat_.groups_.Length; n++) {
					game.Group group = apdat_.groups_ [n];
					if (group.driver_ != -1) {
						prizeMembers.AddElement (new int[] { group.driver_, 1, 0 });
					}
				}
				if (prizeMembers.Size () == 0) {
					prizeMembers.AddElement (new int[] { -1, 1, 0 });
				} else if (prizeMembers.Size () == 2) {
					((int[])prizeMembers.ElementAt (0)) [1] = 0;
					((int[])prizeMembers.ElementAt (1)) [1] = 2;
				}
			}			
			Vector mechanics = new Vector ();
			for (int n = 0; n < apdat_.groups_.Length; n++) {
				game.Group group = apdat_.groups_ [n];
				for (int i = 0; i < group.mechanic_.Size (); i++) {
					mechanics.AddElement (group.mechanic_.ElementAt (i));
				}
			}
			// Mechanics fill row 1 from the middle outward (columns 1, 2, 0, 3), then row 2 the
			// same way (3, 4, 2, 5, 1, 6, 0, 7). Mechanics beyond the twelfth are not placed.
			int[][] mechanicPos = {
				new int[] { 1, 1 },
				new int[] { 2, 1 },
				new int[] { 0, 1 },
				new int[] { 3, 1 },					
				new int[] { 3, 2 },
				new int[] { 4, 2 },
				new int[] { 2, 2 },
				new int[] { 5, 2 },
				new int[] { 1, 2 },
				new int[] { 6, 2 },
				new int[] { 0, 2 },
				new int[] { 7, 2 }
			};
			for (int n = 0; n < mechanics.Size () && n < mechanicPos.Length; n++) {
				int d = (mechanics.ElementAt (n) as JInteger).IntValue ();
				prizeMembers.AddElement (new int[] { d, mechanicPos [n] [0], mechanicPos [n] [1] });
			}
			championCharas_ = new int[prizeMembers.Size ()] [];
			for (int n = 0; n < prizeMembers.Size (); n++) {
				championCharas_ [n] = prizeMembers.ElementAt (n) as int[];
			}
			prizeMembers = new Vector ();
			if (players_ != null) {
				for (int n = 0; n < players_.Length; n++) {
					if (!players_ [n].destroy_) {
						prizeMembers.AddElement (players_ [n].car_);
					}
				}
			}
			// Without flag 128, garage cars are added until there are two distinct cars; surviving
			// player cars always come first.
			if (!entry_.Check (128)) {
				for (int n = 0; n < apdat_.garage_.Count && prizeMembers.Size () < 2; n++) {
					game.Car car = apdat_.garage_ [n];
					if (prizeMembers.IndexOf (car) == -1) {
						prizeMembers.AddElement (car);
					}
				}
			}
			championCars_ = new game.Car[prizeMembers.Size ()];
			for (int n = 0; n < championCars_.Length; n++) {
				championCars_ [n] = prizeMembers.ElementAt (n) as game.Car;
			}
			for (int n = 0; n < championCharas_.Length; n++) {
				// The -1 placeholder gets no Human, so no resource is requested for it.
				if (championCharas_ [n] [0] == -1) {
					continue;
				}
				game.Human h1 = new game.Human (0, championCharas_ [n] [0]);
				h1.team_ = 0;
				h1.color_ = apdat_.teamData_ [0].color_;
				apdat_.updateResourceHumans_.AddElement (h1);
			}
			for (int n = 0; n < championCars_.Length; n++) {
				game.Human h1 = new game.Human (1, championCars_ [n].base_);
				h1.team_ = 0;
				h1.color_ = championCars_ [n].color_;
				apdat_.updateResourceHumans_.AddElement (h1);
			}
			apdat_.UpdateResource (apdat_.updateResourceHumans_);
			ChangeState (4);
			celemonyMsgFrame_ = 0;
			mode_ = -1;
			celemonyFrame_ = 0;
			confettis_ = null;
			celemonyProcess_ = 0;
			celemonyMode_ = 2;
			celemonyCamX_ = 0;
			celemonyCamY_ = 0;
			// The cursor is moved near the control tower only if the camera is still at 0,0, with
			// an offset chosen by courseDirection_; any other direction leaves it unchanged.
			if (apdat_.mapRace_ != null && camX_ == 0 && camY_ == 0) {
				int[] pos = apdat_.GetCellCenter (apdat_.mapRace_.controlTower_ [0], apdat_.mapRace_.controlTower_ [1]);
				if (apdat_.mapRace_.courseDirection_ == 3) {
					SetCursor (pos [0] - 40, pos [1] - 10);
				} else if (apdat_.mapRace_.courseDirection_ == 1) {
					SetCursor (pos [0] - 80, pos [1] - 50);
				} else if (apdat_.mapRace_.courseDirection_ == 0) {
					SetCursor (pos [0] + 45, pos [1]);
				} else if (apdat_.mapRace_.courseDirection_ == 2) {
					SetCursor (pos [0] + 70, pos [1] - 50);
				}
			}
			// MODE_SIGNAL was started in InitCelemony and is stopped here before sound 10 plays.
			apdat_.resSound_.sound [MODE_SIGNAL].Stop ();
			apdat_.PlaySe (10);
			for (int i = 0; i < entry_.audiences_.Length; i++) {
				data.Character chara = apdat_.characters_ [entry_.audiences_ [i]];
				// Characters with flag 1024 get their fan reward only once, because setting
				// fansComplete_ makes later ceremonies skip them.
				if (chara.Check (1024) && !chara.fansComplete_) {
					chara.fans_ = 1;
					chara.fanGauge_ = 0;
					game.DataPack pack = chara.RandomGift ();
					if (pack != null) {
						apdat_.audienceGifts_.Add (new object[] { chara.id_, pack });
					}
					chara.fansComplete_ = true;
					if (chara.fanScript_.Length > 0) {
						apdat_.ExecuteScript (chara.fanScript_, true, entry_.GetName (false, -1), null, 0);
					}
				}
			}
		}

		/// <summary>
		/// Runs every frame and always returns true. Modes are handled first, then fades, then the
		/// current celemonyMode_ stage; confetti moves on every call that reaches the end.
		/// </summary>
		public bool _celemonyUpdate (int frameCount)
		{
			if (mode_ != -1) {
				// Mode 1 holds until modeFrame_ passes 5 and mode 16 advances at once; any other
				// mode goes straight to the confetti step.
				if (mode_ == 1) {
					modeFrame_++;
					if (modeFrame_ > 5) {
						NextMode ();
					}
					return true;
				} else if (mode_ == 16) {
					NextMode ();
					return true;
				}
			} else {
				// Ending pushes modes 16, 1 and MODE_SCENE_CHANGE onto a fresh stack, the same
				// exit that mode 1 uses when the player leaves.
				if (celemonyEnd_) {
					modeStack_ = new Vector ();
					modeStack_.AddElement (new JInteger (16));
					modeStack_.AddElement (new JInteger (1));
					modeStack_.AddElement (new JInteger (MODE_SCENE_CHANGE));
					NextMode ();
					return true;
				} else if (fadeType_ == 1) {
					fadeFrame_++;
					if (fadeFrame_ >= 10) {
						fadeType_ = 2;
						fadeFrame_ = 0;
						ChampionshipCelemony ();
					}
					return true;
				} else if (fadeType_ == 2) {
					fadeFrame_++;
					if (fadeFrame_ > 10) {
						fadeType_ = 0;
						fadeFrame_ = 0;
						apdat_.save_.ints [8] = entry_.GetPresident ();
						apdat_.ExecEvent (161, MyFormBase.LT (entry_.GetName (false, -1)) + "\t" + entry_.circuits_.Length + "\t" + teamInfo_ [0] [6], null);
					}
					return true;
				}
				if (celemonyMode_ == 0) {
					celemonyFrame_++;
					// After frame 10 the frame is held at 10 while the camera climbs, so the wait
					// for MODE_RESULT_RIVAL starts only once celemonyCamY_ reaches 0.
					if (celemonyFrame_ > 10 && celemonyCamY_ != 0) {
						celemonyCamY_ = AppData.ClampMax (celemonyCamY_ + 2, 0);
						celemonyFrame_ = 10;
					}
					if (celemonyFrame_ > MODE_RESULT_RIVAL) {
						celemonyMode_ = 1;
						celemonyFrame_ = 0;
					}
				} else if (celemonyMode_ == 1) {
					if (bestPlayer_ == 0 && celemonyFrame_ == 80) {
						Createconfettis ();
					}
					celemonyFrame_++;
					if (canvas_.CheckKeyPulse (1048576)) {
						bool championship = false;
						// For entry types 1 and 7, a key press on the final circuit, with record
						// temas_[0][0] equal to 0, starts the fade into the championship ceremony
						// instead of leaving.
						if (entry_.type_ == 1 || entry_.type_ == 7) {
							if (entry_.nextCircuit_ + 1 >= entry_.circuits_.Length && entry_.record_.temas_ [0] [0] == 0) {
								fadeType_ = 1;
								fadeFrame_ = 0;
								championship = true;
							}
						}		
						
						if (!championship) {
							modeStack_ = new Vector ();
							modeStack_.AddElement (new JInteger (16));
							modeStack_.AddElement (new JInteger (1));
							modeStack_.AddElement (new JInteger (MODE_SCENE_CHANGE));
							NextMode ();
						}
					}
				} else if (celemonyMode_ == 2) {
					celemonyFrame_++;
					if (celemonyFrame_ == MODE_WCHAMPCELEMONY && !entry_.Check (128)) {
						Createconfettis (2);
					}
					bool end = false;
					// celemonyProcess_ steps through the championship. Step 0 awards the prize on
					// a key press, and step 1 picks a path from flags 32 and 128 and save
					// ints[139]. Steps 2 and 3 set ints[139] and fire their events, step 5 pushes
					// SubForm 172 with the player's car and driver, and steps 4 and 6 finish.
					if (celemonyProcess_ == 0) {
						if (celemonyFrame_ > MODE_RESULT_RIVAL && canvas_.CheckKeyPulse (1048576)) {
							int prize = entry_.GetPrize (0);
							apdat_.save_.ints [8] = entry_.GetPresident ();
							apdat_.ExecEvent (162, MyFormBase.YEN (prize), new int[] { prize });
							// The prize is added to save lngs[2] after event 162 runs with the
							// formatted amount.
							apdat_.save_.lngs [2] += prize;
							celemonyProcess_ = 1;
						}
					} else if (celemonyProcess_ == 1) {
						if (entry_.Check (32) && apdat_.save_.ints [139] == 0) {
							apdat_.ExecEvent (470, null, null);
						} else if (entry_.Check (128)) {
							apdat_.save_.ints [8] = entry_.GetPresident ();
							apdat_.ExecEvent (490, playerCars_ [0].name_, null);
							celemonyProcess_ = 5;
						} else {
							end = true;
						}
					} else if (celemonyProcess_ == 2) {
						apdat_.save_.ints [139] = 2;
						apdat_.ExecEvent (471, null, null);
						celemonyProcess_ = 4;
					} else if (celemonyProcess_ == 3) {
						apdat_.save_.ints [139] = 0;
						apdat_.ExecEvent (472, null, null);
						celemonyProcess_ = 4;
					} else if (celemonyProcess_ == 4) {
						end = true;
					} else if (celemonyProcess_ == 5) {							
						SubForm form = new SubForm (172);						
						form.entry_ = entry_;
						form.car_ = playerCars_ [0];
						form.chara_ = playerGroups_ [0].GetDriver ();
						Push (form);
						celemonyProcess_ = 6;
					} else if (celemonyProcess_ == 6) {
						apdat_.save_.ints [8] = entry_.GetPresident ();
						apdat_.ExecEvent (491, null, null);
						celemonyEnd_ = true;
					}
					// Finishing runs event 473 and sets celemonyEnd_, so the next update leaves
					// through the mode stack.
					if (end) {
						apdat_.save_.ints [8] = entry_.GetPresident ();
						apdat_.ExecEvent (473, null, null);
						celemonyEnd_ = true;
					}
				}
			}
			if (confettis_ != null) {
				// Each confetti piece is {x, y, image index, phase}. Iterating backward lets
				// RemoveElementAt drop pieces without skipping the next one.
				for (int n = confettis_.Size () - 1; n >= 0; n--) {
					int[] conpet = confettis_.ElementAt (n) as int[];
					// Pieces fall 1 plus Util.Random(2) per update, minus 1 near the phase turns
					// (phase mod 30 below 4 or above 26), which slows them as they swing.
					conpet [1] += 1 + Util.Random (2);
					if (conpet [3] % 30 < 4 || 26 < conpet [3] % 30) {
						conpet [1]--;
					}
					// The phase wraps at 60. Which half of the cycle it is in sets the low bit of
					// the image index, so each piece flips between a pair of images. x moves right
					// between phase 10 and MODE_RESULT_RIVAL, and left between 30 and 50.
					conpet [3] = (conpet [3] + 1 + Util.Random (5)) % 60;
					if (conpet [3] < 30) {
						conpet [2] = conpet [2] / 2 * 2;
					}
					if (conpet [3] >= 30) {
						conpet [2] = conpet [2] / 2 * 2 + 1;
					}
					if (10 < conpet [3] && conpet [3] < MODE_RESULT_RIVAL) {
						conpet [0]++;
					}
					if (30 < conpet [3] && conpet [3] < 50) {
						conpet [0]--;
					}
					// Pieces below y 222 are removed.
					if (conpet [1] > 222) {
						confettis_.RemoveElementAt (n);
					}
				}
			}
			// Counting modulo int.MaxValue wraps frame_ back to 0 instead of overflowing.
			frame_ = (frame_ + 1) % int.MaxValue;
			return true;
		}
		
		public void Createconfettis ()
		{
			Createconfettis (1);
		}
		
		public void Createconfettis (int scale)
		{
			// Replaces any existing confetti with rows that start at y -14 and step upward to
			// -180. Scale 2 halves both the row step and the starting column spacing, giving a
			// denser shower.
			confettis_ = new Vector ();
			int confx = 0;
			int confa = 4;
			int confy = -6;
			if (scale == 2) {
				confa = 2;
				confy = -3;
			}
			// Each higher row shifts its start by 8 modulo 20 and widens its column step by 3, so
			// rows thin out as they go up; scale 1 gives 28 rows and scale 2 gives 56.
			for (int y = -14; y >= -180; y += confy) {
				for (int x = 10; x < view_.GetGameWidth(); x += confa) {
					// Each piece is moved by Util.Random(6) - 3 on both axes and gets a random
					// image index and phase.
					int x2 = x + confx + Util.Random (6) - 3;
					int y2 = y + Util.Random (6) - 3;
					confettis_.AddElement (new int[] { x2, y2, Util.Random (9), Util.Random (20) });
				}
				confx = (confx + 8) % 20;
				confa += 3;
			}
		}
		
	}
}
