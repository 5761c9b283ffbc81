/*
 * Draws the race screen for one frame over the image rendered into offScreen_. After copying that
 * image into the view rectangle, it layers weather, editor-only debug geometry, attention effects,
 * the start signal, popups, the minimap with markers, lap times, name tags, the attention counter,
 * the control panel, the window and the restart overlay. World positions reach the screen through
 * offsetX and offsetY or through GetScreenLocation. state_, signalMode_ and restartMode_ choose
 * most of the layers. Several frame counters advance here, so the call rate of _draw paces them.
 */
using java.lang;
using java.util;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using kairo.unity.form;
using data;
using game;
using game.map;

namespace form
{
	public partial class RaceForm : MyFormBase
	{


		/// <summary>
		/// Touch id of the view-wide region added while state_ is 2.
		/// </summary>
		public const int MODE_SCENE_CHANGE = 17;



		public const int MODE_RESULT_LICENSE = 22;


		/// <summary>
		/// Camera position in world units; _draw subtracts it from VIEW_X and VIEW_Y to place world
		/// geometry.
		/// </summary>
		public int camX_;

		public int camY_;



		/// <summary>
		/// Second index into apdat_.mapInfo_, after the circuit's course.
		/// </summary>
		public int stage_;

		/// <summary>
		/// Milliseconds the last DrawControlPanel call took, measured in _draw.
		/// </summary>
		public long controlPanelTime_;

		/// <summary>
		/// When true, popup messages are not drawn.
		/// </summary>
		public bool sceneMode_;

		/// <summary>
		/// Progress marker set at stages of _draw.
		/// </summary>
		public static int errLine_;




		/// <summary>
		/// Effects drawn above racers; entries with a negative Frame are skipped.
		/// </summary>
		public System.Collections.Generic.List<AttentionEffect> attentionEffects_;

		/// <summary>
		/// Cycles 0 to 5 and drives the attention icon frame; once nonzero, it keeps counting until
		/// it wraps to 0.
		/// </summary>
		public int attentionUpFrame_;

		/// <summary>
		/// Advances only when already above 0, running to 5 and wrapping to 0, so a hop must be
		/// started by setting it elsewhere.
		/// </summary>
		public int attentionHopFrame_;

		/// <summary>
		/// A nonzero value shows the restart overlay; mode 3 also steps frames from restartFrame_
		/// and fades to black.
		/// </summary>
		public int restartMode_;

		public int restartFrame_;

		public float restartX_;

		/// <summary>
		/// players_[focusIndex_] is the racer the HUD follows for laps, attention, map marker and
		/// debug views.
		/// </summary>
		public Human[] players_;

		private int focusIndex_;


		/// <summary>
		/// Slot of the editor-only marker bar.
		/// </summary>
		internal int select_;

		/// <summary>
		/// View scale in percent. Effect sizes are multiplied by it over 100, and screen heights
		/// become off-screen heights by multiplying by 100 over it.
		/// </summary>
		public int scale_;

		/// <summary>
		/// Screen rectangle of the race view, shared by all instances.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 0;
		public static int VIEW_W = 0;
		public static int VIEW_H = 0;

		/// <summary>
		/// Finer progress marker stepped through the HUD part of _draw.
		/// </summary>
		private static int exErrLine_;

		public void _draw(Graphics g)
		{
			// Adding these to a world x and z gives the screen position used by every debug line.
			int offsetX = RaceForm.VIEW_X - this.camX_;
			int offsetY = RaceForm.VIEW_Y - this.camY_;
			RaceForm.exErrLine_ = 0;
			// In state 2 the view takes drags as touch 17. After the first touch, the region grows
			// to 2000 by 2000 around the origin so the drag keeps being tracked outside the view.
			if (this.state_ == 2)
			{
				if (this.view_.CheckFirstTouch(MODE_SCENE_CHANGE))
				{
					surface.GameView.AddTouch(g, MODE_SCENE_CHANGE, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else
				{
					surface.GameView.AddTouch(g, MODE_SCENE_CHANGE, RaceForm.VIEW_X, RaceForm.VIEW_Y, RaceForm.VIEW_W, RaceForm.VIEW_H, 0, TouchOption.Drag(1, 1));
				}
			}
			this.SetCamera();
			bool showPopup = !this.sceneMode_;
			int infoBarHeight = 0;
			// With save value 9 at 0 in state 2, a black bar covers the bottom BOTTOM_INFO_BAR
			// pixels, and the copy below is shortened to leave it clear.
			if (this.apdat_.save_.ints[9] == 0 && this.state_ == 2)
			{
				infoBarHeight = BOTTOM_INFO_BAR;
			}
			if (0 < infoBarHeight)
			{
				g.SetColor(0, 0, 0);
				g.FillRect(0f, (float)(this.view_.GetGameHeight() - infoBarHeight), (float)this.view_.GetGameWidth(), (float)infoBarHeight);
			}
			// The source height is in off-screen pixels, so the bar is converted by 100 / scale_;
			// at scale_ 200, a 20-pixel bar removes 10 source rows.
			g.DrawScaledImage(this.offScreen_.Image, (float)RaceForm.VIEW_X, (float)RaceForm.VIEW_Y, (float)RaceForm.VIEW_W, (float)(RaceForm.VIEW_H - infoBarHeight), RaceForm.VIEW_X, RaceForm.VIEW_Y, this.GetGameWidth(), this.GetGameHeight() - infoBarHeight * 100 / this.scale_);
			// GL rendering runs from here to EndGLRender after the control panel; DrawWindow and
			// the restart overlay come after it ends.
			g.BeginGLRender(true);
			this.apdat_.DrawWeather(g, RaceForm.VIEW_X, RaceForm.VIEW_Y, RaceForm.VIEW_W, RaceForm.VIEW_H, this.entry_.GetWeather(-1), this.loopCounter_);
			// Editor-only course geometry: course lines closed by wrapping to the first point,
			// straight-node edges with 50-unit normals, wall segments, checkpoints with index and
			// 30-unit direction, and each racer's hit circle and course normal. The first course
			// line and the first wall group get a brighter colour.
			if (Config.SHOW_DEBUG && Config.UNITY_EDITOR)
			{
				for (int i = 0; i < this.apdat_.mapRace_.courseLines_.Length; i++)
				{
					if (i == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(0x40, 0xff, 0x40));
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0xc8, 0));
					}
					for (int j = 0; j < this.apdat_.mapRace_.courseLines_[i].Length; j++)
					{
						int[] point = this.apdat_.mapRace_.courseLines_[i][j];
						int[] nextPoint = this.apdat_.mapRace_.courseLines_[i][(j + 1) % this.apdat_.mapRace_.courseLines_[i].Length];
						g.DrawLine((float)(point[0] + offsetX), (float)(point[1] + offsetY), (float)(nextPoint[0] + offsetX), (float)(nextPoint[1] + offsetY), 1f);
					}
				}
				for (int k = 0; k < this.apdat_.mapRace_.course_.Length; k++)
				{
					if (this.apdat_.mapRace_.course_[k].GetNodeType() == 0)
					{
						StraightNode straightNode = (StraightNode)this.apdat_.mapRace_.course_[k];
						g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
						g.DrawLine((float)((int)straightNode.inside_[0].GetX() + offsetX), (float)((int)straightNode.inside_[0].GetZ() + offsetY), (float)((int)straightNode.inside_[1].GetX() + offsetX), (float)((int)straightNode.inside_[1].GetZ() + offsetY), 1f);
						g.SetColor(Graphics.GetColorOfRGB(0, 0x80, 0xff));
						g.DrawLine((float)((int)straightNode.outside_[0].GetX() + offsetX), (float)((int)straightNode.outside_[0].GetZ() + offsetY), (float)((int)straightNode.outside_[1].GetX() + offsetX), (float)((int)straightNode.outside_[1].GetZ() + offsetY), 1f);
						g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
						g.DrawLine((float)((int)straightNode.inside_[0].GetX() + offsetX), (float)((int)straightNode.inside_[0].GetZ() + offsetY), (float)((int)(straightNode.inside_[0].GetX() + straightNode.normal_.GetX() * 50f) + offsetX), (float)((int)(straightNode.inside_[0].GetZ() + straightNode.normal_.GetZ() * 50f) + offsetY), 1f);
						g.DrawLine((float)((int)straightNode.inside_[1].GetX() + offsetX), (float)((int)straightNode.inside_[1].GetZ() + offsetY), (float)((int)(straightNode.inside_[1].GetX() + straightNode.normal_.GetX() * 50f) + offsetX), (float)((int)(straightNode.inside_[1].GetZ() + straightNode.normal_.GetZ() * 50f) + offsetY), 1f);
					}
				}
				for (int l = 0; l < this.apdat_.mapRace_.wallObjects_.Length; l++)
				{
					if (l == 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(0x40, 0x40, 0xff));
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0xc8));
					}
					for (int m = 0; m < this.apdat_.mapRace_.wallObjects_[l].Length; m++)
					{
						Map.WallObject wallObject = this.apdat_.mapRace_.wallObjects_[l][m];
						g.DrawLine((float)((int)wallObject.p1_.x_ + offsetX), (float)((int)wallObject.p1_.z_ + offsetY), (float)((int)wallObject.p2_.x_ + offsetX), (float)((int)wallObject.p2_.z_ + offsetY), 1f);
					}
				}
				for (int n = 0; n < this.apdat_.mapRace_.checkPoints_.Length; n++)
				{
					CheckPoint checkPoint = this.apdat_.mapRace_.checkPoints_[n];
					g.PushFont(8);
					if (checkPoint.IsCorner())
					{
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
						g.DrawLine((float)((int)checkPoint.targetPos_.GetX() + offsetX), (float)((int)checkPoint.targetPos_.GetZ() + offsetY), (float)((int)(checkPoint.targetPos_.GetX() + checkPoint.targetVec_.GetX() * 30f) + offsetX), (float)((int)(checkPoint.targetPos_.GetZ() + checkPoint.targetVec_.GetZ() * 30f) + offsetY), 1f);
						g.SetColor(255, 0, 0);
						// Corner checkpoints are red with the label raised 10 pixels; the others
						// are blue.
						g.DrawString(string.Empty + n, (float)((int)checkPoint.targetPos_.GetX() + offsetX - 1), (float)((int)checkPoint.targetPos_.GetZ() + offsetY - 1 - 10), 0x44);
					}
					else
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0xff));
						g.DrawLine((float)((int)checkPoint.targetPos_.GetX() + offsetX), (float)((int)checkPoint.targetPos_.GetZ() + offsetY), (float)((int)(checkPoint.targetPos_.GetX() + checkPoint.targetVec_.GetX() * 30f) + offsetX), (float)((int)(checkPoint.targetPos_.GetZ() + checkPoint.targetVec_.GetZ() * 30f) + offsetY), 1f);
						g.SetColor(0, 0, 255);
						g.DrawString(string.Empty + n, (float)((int)checkPoint.targetPos_.GetX() + offsetX - 1), (float)((int)checkPoint.targetPos_.GetZ() + offsetY - 1), 0x44);
					}
					g.PopFont();
				}
				for (int humanIndex = 0; humanIndex < this.apdat_.humans_[1].Size(); humanIndex++)
				{
					Human human = (Human)this.apdat_.humans_[1].ElementAt(humanIndex);
					int circleX = (int)human.GetBoundingCircleX() + offsetX;
					int circleY = (int)human.GetBoundingCircleY() + offsetY;
					g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
					g.DrawArc((float)(circleX - (int)human.GetHitRadius()), (float)(circleY - (int)human.GetHitRadius()), (float)((int)(human.GetHitRadius() * 2f) - 1), (float)((int)(human.GetHitRadius() * 2f) - 1), 0f, 360f, 1f);
					if (human.debug_ && human.hitLine_ != null)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
						g.DrawLine((float)((int)human.hitLine_[0] + offsetX), (float)((int)human.hitLine_[1] + offsetY), (float)((int)human.hitLine_[2] + offsetX), (float)((int)human.hitLine_[3] + offsetY), 1f);
						g.DrawLine((float)((int)human.hitLine_[6] + offsetX), (float)((int)human.hitLine_[7] + offsetY), (float)((int)human.hitLine_[6] + (int)(human.hitLine_[4] * 20f) + offsetX), (float)((int)human.hitLine_[7] + (int)(human.hitLine_[5] * 20f) + offsetY), 1f);
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
					g.DrawLine((float)circleX, (float)circleY, (float)(circleX + (int)(human.courseNormal_.GetX() * 50f)), (float)(circleY + (int)(human.courseNormal_.GetZ() * 50f)), 1f);
				}
			}
			if (Config.SHOW_DEBUG && Config.UNITY_EDITOR)
			{
				Human focusHuman = this.players_[this.focusIndex_];
				// Adding the length before the modulo keeps the index positive: with checkPoint_ 0
				// and 5 checkpoints, the previous one is (0 - 1 + 5) % 5 = 4.
				CheckPoint prevCheckPoint = this.apdat_.mapRace_.checkPoints_[(focusHuman.checkPoint_ - 1 + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
				CheckPoint nextCheckPoint = this.apdat_.mapRace_.checkPoints_[(focusHuman.checkPoint_ + this.apdat_.mapRace_.checkPoints_.Length) % this.apdat_.mapRace_.checkPoints_.Length];
				// For a non-corner target, draws the previous checkpoint's direction line out to
				// the next one's dist_. It then draws a line from the focused racer to targetPos_
				// + targetVec_ * dot, found from where a line through the racer crosses it.
				if (!nextCheckPoint.IsCorner())
				{
					g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
					g.DrawLine((float)((int)prevCheckPoint.targetPos_.GetX() + offsetX), (float)((int)prevCheckPoint.targetPos_.GetZ() + offsetY), (float)((int)(prevCheckPoint.targetPos_.GetX() + prevCheckPoint.targetVec_.GetX() * nextCheckPoint.dist_) + offsetX), (float)((int)(prevCheckPoint.targetPos_.GetZ() + prevCheckPoint.targetVec_.GetZ() * nextCheckPoint.dist_) + offsetY), 1f);
					float perpX = -prevCheckPoint.targetVec_.GetZ() * 2f;
					float perpZ = prevCheckPoint.targetVec_.GetX() / 2f;
					Vector3D crossLine = KairoMath.GetCrossLine(prevCheckPoint.targetPos_.GetX(), prevCheckPoint.targetPos_.GetZ(), prevCheckPoint.targetPos_.GetX() + prevCheckPoint.targetVec_.GetX(), prevCheckPoint.targetPos_.GetZ() + prevCheckPoint.targetVec_.GetZ(), (float)focusHuman.x_, (float)focusHuman.y_, (float)focusHuman.x_ + perpX, (float)focusHuman.y_ + perpZ);
					float dot = KairoMath.DotProduct(prevCheckPoint.targetPos_.GetX(), prevCheckPoint.targetPos_.GetZ(), prevCheckPoint.targetPos_.GetX() + prevCheckPoint.targetVec_.GetX(), prevCheckPoint.targetPos_.GetZ() + prevCheckPoint.targetVec_.GetZ(), crossLine.GetX(), crossLine.GetZ());
					crossLine.SetX(prevCheckPoint.targetPos_.GetX() + prevCheckPoint.targetVec_.GetX() * dot);
					crossLine.SetZ(prevCheckPoint.targetPos_.GetZ() + prevCheckPoint.targetVec_.GetZ() * dot);
					g.DrawLine((float)((int)focusHuman.x_ + offsetX), (float)((int)focusHuman.y_ + offsetY), (float)((int)crossLine.GetX() + offsetX), (float)((int)crossLine.GetZ() + offsetY), 1f);
				}
				g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
				g.DrawLine((float)((int)((float)focusHuman.x_ - focusHuman.courseNormal_.GetX() * 30f) + offsetX), (float)((int)((float)focusHuman.y_ - focusHuman.courseNormal_.GetZ() * 30f) + offsetY), (float)((int)((float)focusHuman.x_ + focusHuman.courseNormal_.GetX() * 30f) + offsetX), (float)((int)((float)focusHuman.y_ + focusHuman.courseNormal_.GetZ() * 30f) + offsetY), 1f);
			}
			// Once the focused racer gains attention, the counter runs its full 0 to 5 cycle even
			// if the gain stops.
			if (this.players_[this.focusIndex_].attentionAdd_ > 0 || this.attentionUpFrame_ > 0)
			{
				this.attentionUpFrame_ = (this.attentionUpFrame_ + 1) % 6;
			}
			if (this.attentionHopFrame_ > 0)
			{
				this.attentionHopFrame_ = (this.attentionHopFrame_ + 1) % 6;
			}
			if (this.attentionEffects_.Count > 0)
			{
				// Each effect wobbles sideways by up to 4 pixels with its frame and sits H above
				// its world point; mode 1 uses X and Y as screen coordinates at full opacity.
				for (int effectIndex = 0; effectIndex < this.attentionEffects_.Count; effectIndex++)
				{
					AttentionEffect attentionEffect = this.attentionEffects_[effectIndex];
					float[] screenLocation = this.GetScreenLocation(attentionEffect.X + FastMath.Sin((float)(attentionEffect.Frame * 10)) * 4f, attentionEffect.Y - attentionEffect.H);
					float effectX = screenLocation[0];
					float effectY = screenLocation[1];
					if (attentionEffect.Mode == 1)
					{
						effectX = attentionEffect.X;
						effectY = attentionEffect.Y;
					}
					if (attentionEffect.Frame >= 0)
					{
						// Alpha eases from 255 to 0 over 10 frames starting at frame
						// MODE_RESULT_RIVAL, and the sprite advances one frame every 2 effect
						// frames.
						int alpha = Graph.Easing(0xff, 0, 10, attentionEffect.Frame - MODE_RESULT_RIVAL, 0);
						if (attentionEffect.Mode == 1)
						{
							alpha = 0xff;
						}
						int effectScale = AttentionEffect.SIZE_SCALE[attentionEffect.Size] * this.scale_ / 100;
						// The scale is pushed only when it differs from 100, and popped under the
						// same test.
						if (effectScale != 100)
						{
							g.PushMatrix(Matrix.ScaleTemporary((float)effectScale / 100f, (float)effectScale / 100f, 0f, 0f));
						}
						g.PushRenderMode(1, alpha, 0xff - alpha);
						this.apdat_.resCom_.DrawSebAnchor(g, effectX, effectY, 161, attentionEffect.Frame / 2 % this.apdat_.resCom_.seb[161].GetMaxFrame(), 0x42);
						g.PopRenderMode();
						if (effectScale != 100)
						{
							g.PopMatrix();
						}
					}
				}
			}
			// -1 hides the signal. In mode 1 the lamp frame is signalTime_ in whole seconds, so
			// 2500 gives 2, falling back to 0 from 4 on; other modes show frame 0. Mode 0 eases y
			// from 10 to MODE_RESULT_RIVAL over 5 frames, and mode 2 eases it to 0 over 10 frames
			// from signalFrame_ 10.
			if (this.signalMode_ != -1)
			{
				int signalX = this.view_.GetGameWidth() / 2;
				int signalY = MODE_RESULT_RIVAL;
				int signalFrame = 0;
				if (this.signalMode_ == 1)
				{
					signalFrame = this.signalTime_ / 1000;
				}
				else if (this.signalMode_ > 1)
				{
					signalFrame = 0;
				}
				if (signalFrame >= 4)
				{
					signalFrame = 0;
				}
				if (this.signalMode_ == 0)
				{
					signalY = Graph.Easing(10, MODE_RESULT_RIVAL, 5, this.signalFrame_, 50);
				}
				if (this.signalMode_ == 2)
				{
					signalY = Graph.Easing(MODE_RESULT_RIVAL, 0, 10, this.signalFrame_ - 10, -50);
				}
				this.apdat_.resRace_.DrawSeb(g, (float)signalX, (float)signalY, 1, signalFrame);
			}
			RaceForm.errLine_ = 31;
			RaceForm.errLine_ = 32;
			RaceForm.errLine_ = 33;
			RaceForm.exErrLine_ = 1;
			RaceForm.exErrLine_ = 2;
			// Popups are drawn only when this form is on top and not in scene mode, once normally
			// and once with the extra flag, above the bottom bar.
			if (this.apdat_.IsTopForm(this) && showPopup)
			{
				int popupY = this.view_.GetGameHeight() - BOTTOM_INFO_BAR;
				this.apdat_.DrawPopupMessage(g, popupY);
				this.apdat_.DrawPopupMessage(g, popupY, true);
			}
			RaceForm.exErrLine_ = 3;
			// The minimap and lap times show in every state but 0 and 3, and in state 3 only for
			// license races (entry type 4).
			if (this.state_ != 0 && this.state_ != 3 || (this.state_ == 3 && this.entry_.type_ == 4))
			{
				if (this.apdat_.mapImage_ != null)
				{
					RaceForm.exErrLine_ = 4;
					// mapInfo[0] acts as a per-1000 factor from world units, [1] and [2] as the
					// source origin, and [3] and [4] as the source size; the map is drawn at half
					// size in the top-right corner with a 5-pixel margin.
					int[] mapInfo = this.apdat_.mapInfo_[this.circuit_.course_][this.stage_];
					if (mapInfo != null)
					{
						int mapX = (int)((float)this.view_.GetGameWidth() - (float)mapInfo[3] / 2f - 5f);
						int mapY = RaceForm.VIEW_Y + 5;
						g.DrawScaledImage(this.apdat_.mapImage_, (float)mapX, (float)mapY, (float)mapInfo[3] / 2f, (float)mapInfo[4] / 2f, mapInfo[1], mapInfo[2], mapInfo[3], mapInfo[4]);
						int isometricX = this.apdat_.GetIsometricX(0, this.apdat_.mapRace_.GetHeightNum() - 1);
						for (int markerIndex = 0; markerIndex < this.apdat_.allHumans_.Size(); markerIndex++)
						{
							// Starting at 1 and wrapping draws racer 0 last, on top: with 4 racers
							// the order is 1, 2, 3, 0.
							int index = (1 + markerIndex) % this.apdat_.allHumans_.Size();
							Human mapHuman = (Human)this.apdat_.allHumans_.ElementAt(index);
							// World x is taken relative to the isometric x of the map's last row,
							// scaled by mapInfo[0] / 2 per 1000 units and shifted by half the
							// source origin, to match the half-size map.
							float markerX = (float)mapX + (float)(-(float)isometricX + mapHuman.x_) * ((float)mapInfo[0] / 2f) / 1000f - (float)mapInfo[1] / 2f;
							float markerY = (float)mapY + mapHuman.y_ * ((float)mapInfo[0] / 2f) / 1000f - (float)mapInfo[2] / 2f;
							// Marker 1 is for other teams, 2 for team 0 and 0 for the focused
							// player.
							int markerFrame = 1;
							if (mapHuman.team_ == 0)
							{
								markerFrame = 2;
								if (mapHuman == this.players_[this.focusIndex_])
								{
									markerFrame = 0;
								}
							}
							g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
							this.apdat_.resRace_.DrawSeb(g, markerX, markerY - 0.5f, 16, markerFrame);
							g.PopMatrix();
						}
					}
				}
				RaceForm.exErrLine_ = 5;
				int timeY = RaceForm.VIEW_Y + 1;
				// Lap times start below the minimap when it is shown.
				if (this.apdat_.mapImage_ != null && this.apdat_.mapInfo_[this.circuit_.course_][this.stage_] != null)
				{
					timeY += (int)((float)this.apdat_.mapInfo_[this.circuit_.course_][this.stage_][4] / 2f) + 5;
				}
				Human lapHuman = null;
				lapHuman = this.players_[this.focusIndex_];
				// License races show the pass time first, one 10-pixel row above the laps.
				if (this.entry_.type_ == 4)
				{
					LicenseData licenseData = this.entry_.GetLicense();
					this.DrawTime(g, timeY, licenseData.passTime_, 0x90);
					timeY += 10;
				}
				for (int lap = 0; lap < lapHuman.lapTime_.Length; lap++)
				{
					int lapY = timeY + lap * 10;
					long time = -1L;
					// Laps not yet reached pass -1; while state_ is 1, the current lap passes 0.
					if (lap <= lapHuman.thisLap_)
					{
						time = lapHuman.lapTime_[lap];
					}
					if (this.state_ == 1 && lap == lapHuman.thisLap_)
					{
						time = 0L;
					}
					this.DrawTime(g, lapY, time, 22);
				}
				RaceForm.exErrLine_ = 6;
				// Editor-only markers: fixed reference lines, the selection bar, and the focused
				// racer's triangle and circles, flagged route nodes, position, centre-line point,
				// target checkpoint and line and position text.
				if (Config.SHOW_DEBUG && Config.UNITY_EDITOR)
				{
					Human debugHuman = this.players_[this.focusIndex_];
					g.SetColor(255, 0, 0);
					g.FillRect((float)(offsetX - 210 - 1), (float)(offsetY + 1785 - 1), 3f, 3f);
					g.SetColor(0, 255, 255);
					g.DrawLine((float)(offsetX - 393), (float)(offsetY + 1993), (float)(offsetX - 110), (float)(offsetY + 1710), 1f);
					g.DrawLine((float)(offsetX - 411), (float)(offsetY + 1984), (float)(offsetX - 128), (float)(offsetY + 1701), 1f);
					g.SetColor(Graphics.GetColorOfRGB(0xff, 0x80, 0));
					// The first three bar slots are 20 pixels apart from x 0, and later ones 30
					// apart from x 80, so select_ 4 gives x 110.
					if (this.select_ < 3)
					{
						g.FillRect((float)(0 + this.select_ * 0x14), 34f, 18f, 2f);
					}
					else
					{
						g.FillRect((float)(80 + (this.select_ - 3) * 0x1e), 34f, 18f, 2f);
					}
					if (debugHuman.triangle_[0] != null)
					{
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0));
						g.DrawLine((float)((int)debugHuman.triangle_[0].GetX() + offsetX), (float)((int)debugHuman.triangle_[0].GetZ() + offsetY), (float)((int)debugHuman.triangle_[1].GetX() + offsetX), (float)((int)debugHuman.triangle_[1].GetZ() + offsetY), 1f);
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0));
						g.DrawLine((float)((int)debugHuman.triangle_[1].GetX() + offsetX), (float)((int)debugHuman.triangle_[1].GetZ() + offsetY), (float)((int)debugHuman.triangle_[2].GetX() + offsetX), (float)((int)debugHuman.triangle_[2].GetZ() + offsetY), 1f);
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0));
						g.DrawLine((float)((int)debugHuman.triangle_[2].GetX() + offsetX), (float)((int)debugHuman.triangle_[2].GetZ() + offsetY), (float)((int)debugHuman.triangle_[0].GetX() + offsetX), (float)((int)debugHuman.triangle_[0].GetZ() + offsetY), 1f);
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0));
						g.DrawArc((float)(AppData.RoundFloat(debugHuman.minCircle_[0] - debugHuman.minCircle_[2]) + offsetX), (float)(AppData.RoundFloat(debugHuman.minCircle_[1] - debugHuman.minCircle_[2]) + offsetY), (float)AppData.RoundFloat(debugHuman.minCircle_[2] * 2f), (float)AppData.RoundFloat(debugHuman.minCircle_[2] * 2f), 0f, 360f, 1f);
						g.SetColor(Graphics.GetColorOfRGB(0, 0xff, 0xff));
						g.DrawArc((float)(AppData.RoundFloat(debugHuman.maxCircle_[0] - debugHuman.maxCircle_[2]) + offsetX), (float)(AppData.RoundFloat(debugHuman.maxCircle_[1] - debugHuman.maxCircle_[2]) + offsetY), (float)AppData.RoundFloat(debugHuman.maxCircle_[2] * 2f), (float)AppData.RoundFloat(debugHuman.maxCircle_[2] * 2f), 0f, 360f, 1f);
						g.SetColor(Graphics.GetColorOfRGB(0xff, 0x80, 0));
						g.DrawArc((float)(AppData.RoundFloat(debugHuman.thisCircle_[0] - debugHuman.thisCircle_[2]) + offsetX), (float)(AppData.RoundFloat(debugHuman.thisCircle_[1] - debugHuman.thisCircle_[2]) + offsetY), (float)AppData.RoundFloat(debugHuman.thisCircle_[2] * 2f), (float)AppData.RoundFloat(debugHuman.thisCircle_[2] * 2f), 0f, 360f, 1f);
					}
					for (int routeIndex = 0; routeIndex < debugHuman.route_.Size(); routeIndex++)
					{
						Human.RaceRouteNode raceRouteNode = (Human.RaceRouteNode)debugHuman.route_.ElementAt(routeIndex);
						if (raceRouteNode.Check(1))
						{
							g.SetColor(Graphics.GetColorOfRGB(0xff, 0, 0xff));
							g.FillArc((float)((int)raceRouteNode.pos_[0] - 2 + offsetX), (float)((int)raceRouteNode.pos_[1] - 2 + offsetY), 5f, 5f, 0f, 360f);
						}
					}
					g.SetColor(Graphics.GetColorOfRGB(0, 60, 0xff));
					g.FillRect((float)((int)debugHuman.x_ + offsetX - 2), (float)((int)debugHuman.y_ + offsetY - 2), 5f, 5f);
					g.SetColor(Graphics.GetColorOfRGB(30, 0x80, 0xff));
					g.FillRect((float)((int)debugHuman.x_ + offsetX - 1), (float)((int)debugHuman.y_ + offsetY - 1), 3f, 3f);
					g.SetColor(Graphics.GetColorOfRGB(0x80, 0xff, 0xff));
					g.FillRect((float)((int)debugHuman.x_ + offsetX), (float)((int)debugHuman.y_ + offsetY), 1f, 1f);
					g.SetColor(255, 255, 0);
					g.FillRect((float)((int)debugHuman.centerLinePosition_[0] - 2 + offsetX), (float)((int)debugHuman.centerLinePosition_[1] - 2 + offsetY), 5f, 5f);
					debugHuman = this.players_[this.focusIndex_];
					g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0));
					CheckPoint targetCheckPoint = this.apdat_.mapRace_.checkPoints_[debugHuman.checkPoint_];
					g.FillRect((float)((int)targetCheckPoint.targetPos_.GetX() + offsetX - 2), (float)((int)targetCheckPoint.targetPos_.GetZ() + offsetY - 2), 5f, 5f);
					g.DrawLine((float)((int)targetCheckPoint.targetPos_.GetX() + offsetX - 2), (float)((int)targetCheckPoint.targetPos_.GetZ() + offsetY - 2), (float)((int)(targetCheckPoint.targetPos_.GetX() + targetCheckPoint.targetVec_.GetX() * 20f) + offsetX), (float)((int)(targetCheckPoint.targetPos_.GetZ() + targetCheckPoint.targetVec_.GetZ() * 20f) + offsetY), 1f);
					g.SetColor(Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
					g.DrawStringBold("line=" + (int)debugHuman.movingLine_, 5f, 40f, Graphics.GetColorOfRGB(0, 0, 0));
					g.DrawStringBold("pos=" + (int)debugHuman.attentionPosition_, 60f, 40f, Graphics.GetColorOfRGB(0, 0, 0));
				}
			}
			for (int tagIndex = 0; tagIndex < this.apdat_.allHumans_.Size(); tagIndex++)
			{
				Human taggedHuman = (Human)this.apdat_.allHumans_.ElementAt(tagIndex);
				string label = null;
				// Tags show the team name for teams of type 1, or in entry type 6 the driver name
				// of a racer whose dataRank_ is 0; other racers get no tag.
				if (taggedHuman.team_ != -1 && this.apdat_.teamData_[taggedHuman.team_].type_ == 1)
				{
					label = this.apdat_.teamData_[taggedHuman.team_].name_;
				}
				else if (this.entry_.type_ == 6 && taggedHuman.dataRank_ == 0)
				{
					label = taggedHuman.GetDriver().name_;
				}
				if (label != null)
				{
					float[] tagLocation = this.GetScreenLocation(taggedHuman.x_, taggedHuman.y_ - taggedHuman.GetH() - 31f);
					float tagX = tagLocation[0];
					float tagY = tagLocation[1];
					int fontSize = 6;
					g.PushFont(fontSize);
					int labelWidth = g.StringWidth(label) + 2;
					int[] sprite = this.apdat_.resRace_.seb[70].GetSprite(0, 0);
					// The bar is centred on tagX + 10, the same x the label text uses.
					float barX = tagX + 10f - (float)(labelWidth / 2);
					float remaining = (float)labelWidth;
					// Builds the bar from tiles drawn at half width: segment is in source pixels,
					// but only half of it is subtracted, so each pass covers segment / 2 screen
					// pixels. With labelWidth 30 and a 16-pixel tile, the passes draw 8, 8, 7, 3.5
					// and ever smaller pieces until under 0.1 remains, totalling about 30.
					while (remaining > 0.1f)
					{
						float segment = AppData.ClampMax(remaining, (float)sprite[4]);
						g.DrawScaledImage(this.apdat_.resRace_.img[sprite[1]], barX + (float)sprite[6], tagY + (float)sprite[7], segment / 2f, (float)sprite[5] / 2f, sprite[2], sprite[3], (int)segment, sprite[5]);
						remaining -= segment / 2f;
						barX += segment / 2f;
					}
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					this.apdat_.resRace_.DrawSeb(g, tagX, tagY, 70, 1);
					g.PopMatrix();
					g.SetColor(255, 255, 255);
					Util.DrawStringShadow(g, label, tagX + 10f, tagY, Graphics.GetColorOfRGB(30, 30, 30), 0x42);
					g.PopFont();
				}
			}
			// In states 1 to 3, the attention icon hops up to 3 pixels with attentionHopFrame_,
			// animates at half the rate of attentionUpFrame_, and shows the focused racer's
			// attention count beside it.
			if (this.state_ == 1 || this.state_ == 2 || this.state_ == 3)
			{
				Human attentionHuman = this.players_[this.focusIndex_];
				int iconX = 2;
				int iconBaseY = 2;
				float iconY = (float)iconBaseY - Util.Easing2(0f, 3f, 6f, (float)this.attentionHopFrame_, 80f);
				int iconFrame = this.attentionUpFrame_ / 2;
				if (iconFrame >= this.apdat_.resCom_.seb[161].GetMaxFrame())
				{
					iconFrame = 0;
				}
				this.apdat_.resCom_.DrawSeb(g, (float)iconX, iconY, 161, iconFrame);
				this.apdat_.DrawNumImage(g, 171, (long)attentionHuman.attention_, (float)(iconX + MODE_WAIT), iconY + 3f, 0, 0);
			}
			// Flushes batched GL drawing before the control panel, which is timed into
			// controlPanelTime_ and skipped in states 0, 3 and 4.
			g.FlushGLRender(false);
			if (this.state_ != 0 && this.state_ != 3 && this.state_ != 4)
			{
				long startTime = JSystem.CurrentTimeMillis();
				this.DrawControlPanel(g);
				this.controlPanelTime_ = JSystem.CurrentTimeMillis() - startTime;
			}
			g.EndGLRender(false);
			this.DrawWindow(g);
			// Sprite 72 shows a stage and sprite 71 blinks every 10 loop counts. Outside mode 3
			// the stage is 0; in mode 3 it steps at restartFrame_ 10, MODE_CELEMONY and MODE_WAIT.
			if (this.restartMode_ != 0)
			{
				int restartY = this.view_.GetGameHeight() / 2;
				int restartFrame = 0;
				if (this.restartMode_ == 3)
				{
					if (this.restartFrame_ < 10)
					{
						restartFrame = 0;
					}
					else if (this.restartFrame_ < MODE_CELEMONY)
					{
						restartFrame = 1;
					}
					else if (this.restartFrame_ < MODE_WAIT)
					{
						restartFrame = 2;
					}
					else
					{
						restartFrame = 3;
					}
				}
				this.apdat_.resRace_.DrawSeb(g, this.restartX_, (float)restartY, 72, restartFrame);
				this.apdat_.resRace_.DrawSeb(g, this.restartX_, (float)restartY, 71, this.loopCounter_ / 10 % 2);
			}
			// In mode 3, a black cover fades in over 5 frames from restartFrame_ 35, then the
			// render mode is set back to 0 for later drawing.
			if (this.restartMode_ == 3)
			{
				int fade = Graph.Easing(0, 0xff, 5, this.restartFrame_ - 35, 0);
				g.SetRenderMode(1, fade, 0xff - fade);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode(0, 0xff, 0);
			}
		}
	}
}
