/*
 * Draws one frame of the play screen and adds objects to the draw lists. Draw skips its own
 * drawing while a certain sub-form is showing, refreshes the view size, clamps the zoom, and then
 * calls _draw inside a try block. errFunc_ and errLine_ record how far drawing has got, and
 * errLine_ is logged when an exception escapes and printing is enabled. _draw first eases the four
 * resource counters toward their live values, then chooses a layout by state_: most states draw
 * the main view with panels or a black fade, while states 2 and 3 dim the view and paint the
 * championship chart in a 240-by-240 area. InsertGameObject puts an object into one or both draw
 * lists and splits a layered sprite into one entry per depth layer.
 */
using System;
using game;
using game.map;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using surface;
using main;

namespace form
{
    public partial class GameForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Types 6 and 5 look up a layered sprite set from the common or game resources. Such an
		/// object becomes one InsertGameObjectLayer call per depth entry, with depth offset by
		/// info.depth and the layer's start and length packed by BitUtil.Join in place of flag. In
		/// that path chip is ignored.
		/// </summary>
		public void InsertGameObject(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int flag = 0, MapChip chip = null)
		{
			kairo.unity.ui.Seb layeredSeb = null;
			if (type == 6)
			{
				layeredSeb = apdat_.resCom_.seb[seb];
			}
			if (type == 5)
			{
				layeredSeb = apdat_.resGame_.seb[seb];
			}
			if (layeredSeb != null)
			{
				DepthInfo[] depthInfo = layeredSeb.GetDepthInfo(frame, 500, 0);
				foreach (DepthInfo info in depthInfo)
				{
					this.InsertGameObjectLayer(zlistBits, type, id, depth + info.depth, seb, frame, x, y, BitUtil.Join((short)info.start, (short)info.length), null);
				}
			}
			else
			{
				// Bit 0 of zlistBits selects list 0 and bit 1 selects list 1, so a value of 3
				// inserts the same object twice. Higher bits are never checked.
				for (int zlist = 0; zlist < 2; zlist++)
				{
					if (BitUtil.Check(zlistBits, 1 << zlist))
					{
						int[] obj = apdat_.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, -1, -1, null);
						if (chip != null)
						{
							// Slot 11 of each inserted record packs chip x from bit 20 up, y from
							// bit 10 and layer in the low bits. For example, x 3, y 2 and layer 1
							// give 3<<20|2<<10|1 = 3147777. The fields stay apart only while y and
							// layer are below 1024.
							obj[11] = (chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer());
						}
					}
				}
			}
		}

		public override void Draw(kairo.unity.ui.Graphics g)
		{
			base.Draw(g);
			// Any open form with id 5 is cast to SubForm. If it is type 97 in a mode other than 0
			// or 99, this form draws nothing more this frame, though base.Draw has already run.
			for (int i = 0; i < this.formMan_.GetFormsNum(); i++)
			{
				kairo.unity.form.FormBase form = this.formMan_.GetForm(i);
				if (form.GetId() == 5)
				{
					SubForm subForm = (SubForm)form;
					if (subForm.type_ == 97 && subForm.mode_ != 0 && subForm.mode_ != 99)
					{
						return;
					}
				}
			}
			// The view size is recomputed every frame from the current game size, so touch areas
			// and fills below match the screen.
			GameForm.VIEW_W = this.view_.GetGameWidth() - GameForm.VIEW_X;
			GameForm.VIEW_H = this.view_.GetGameHeight() - GameForm.VIEW_Y;
			this.errFunc_ = 2;
			this.errLine_ = 0;
			// The upper limit allows 40 beyond GetScaleMax. SetScale runs only when clamping
			// changed the value; for example, scale 10 with a minimum of 20 becomes 20.
			int clampedScale = main.AppData.Clamp(this.scale_, this.GetScaleMin(), this.GetScaleMax() + 40);
			if (clampedScale != this.scale_)
			{
				this.SetScale(clampedScale);
			}
			try
			{
				this._draw(g);
			}
			catch (global::System.Exception ex)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					Log.Info("errLine=" + this.errLine_, null);
				}
				throw ex;
			}
			// The connecting indicator is drawn last, centred on the game area, so it covers
			// everything _draw painted.
			if (this.thState_ != 0)
			{
				this.apdat_.DrawConnecting(g, this.view_.GetGameWidth() / 2, this.view_.GetGameHeight() / 2);
			}
			// errFunc_ is reset only when drawing finishes normally.
			this.errFunc_ = -1;
		}

		public void _draw(kairo.unity.ui.Graphics g)
		{
			// When save slot 117 is 1, nothing is drawn and the counters below are not advanced.
			if (this.apdat_.save_.ints[117] == 1)
			{
				return;
			}
			this.errLine_ = 3;
			// Index 0 to 3 track points, fuel, nitro and grain. Any further index has a target of
			// 0.
			for (int i = 0; i < this.displayValue_.Length; i++)
			{
				int current = 0;
				int max = 0;
				if (i == 0)
				{
					current = this.apdat_.GetPoint();
					max = this.apdat_.GetPointMax();
				}
				else if (i == 1)
				{
					current = this.apdat_.GetFuel();
					max = this.apdat_.GetFuelMax();
				}
				else if (i == 2)
				{
					current = this.apdat_.GetNitro();
					max = this.apdat_.GetNitroMax();
				}
				else if (i == 3)
				{
					current = this.apdat_.GetGrain();
					max = this.apdat_.GetGrainMax();
				}
				if (current != this.displayValue_[i])
				{
					// Each counter eases from displayBegin_[i] toward the live value over 500 ms,
					// timed from displayTime_[i]. The easing runs only while the shown value
					// differs from the target.
					this.displayValue_[i] = (int)Graph.Easing((long)this.displayBegin_[i], (long)current, 500L, AppData.GetTimeMillis() - this.displayTime_[i], 80);
				}
			}
			if (this.state_ == 0 || this.state_ == 1 || this.state_ == 4 || this.state_ == 5 || this.state_ == 6 || this.state_ == 7 || this.state_ == 8 || this.state_ == 9 || this.state_ == 10 || this.state_ == 11)
			{
				// Drag touch area 17 exists only in states 1, 6, 7, 8, 9 and 10. On the first
				// touch it spans a 2000-square area from -1000, so a drag keeps tracking outside
				// the view. Otherwise it is limited to the view rectangle.
				if (this.state_ != 0 && this.state_ != 5 && this.state_ != 11 && this.state_ != 4)
				{
					if (this.view_.CheckFirstTouch(17))
					{
						GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
					}
					else
					{
						GameView.AddTouch(g, 17, GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H, 0, TouchOption.Drag(1, 1));
					}
				}
				this.DrawMain(g);
				if (this.state_ == 1)
				{
					// Effects are offset by the camera so they stay aligned with the scrolled,
					// scaled main view.
					this.apdat_.DrawEffect(g, GameForm.VIEW_X - this.camX_, GameForm.VIEW_Y - this.camY_, this.scale_);
				}
				if (this.state_ == 1 && !this.isSharing())
				{
					// The popup is closed while this form is inactive and not at the top menu,
					// before panels are drawn.
					if (!this.Active() && !this.apdat_.IsTopMenu() && this.popupPanel_.IsOpen())
					{
						this.popupPanel_.Close(false);
					}
					if (!this.apdat_.IsTopMenu())
					{
						// The shop is drawn before the popup, so the popup appears on top of it.
						this.shopPanel_.Draw(g);
					}
					if (!this.apdat_.IsTopMenu())
					{
						this.popupPanel_.Draw(g);
					}
				}
				if (this.state_ == 4)
				{
					// Mode 0 fades black in from alpha 0 to 255 across 9 values of movingFrame_,
					// and any other mode fades it out. The render mode is restored to 0 afterwards
					// so later drawing is opaque.
					int alpha = 0;
					if (this.movingMode_ == 0)
					{
						alpha = Graph.Easing(0, 255, 9, this.movingFrame_, 0);
					}
					else
					{
						alpha = Graph.Easing(255, 0, 9, this.movingFrame_, 0);
					}
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
					g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}
			else if (this.state_ == 2 || this.state_ == 3)
			{
				this.DrawMain(g);
				// The main view is dimmed with half-alpha black before the chart is drawn on top.
				int shadeAlpha = 128;
				g.SetRenderMode(1, shadeAlpha, 255 - shadeAlpha);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
				this.SetCenterOrigin(g, false);
				g.SetClip(0f, 0f, 240f, 240f);
				EntryData entryData;
				// State 2 shows the entry in save slot 23, or in slot 22 when slot 23 is -1. State
				// 3 always uses slot 24. The chosen value must be a valid index into entryData_.
				if (this.state_ == 2)
				{
					if (this.apdat_.save_.ints[23] != -1)
					{
						entryData = this.apdat_.entryData_[this.apdat_.save_.ints[23]];
					}
					else
					{
						entryData = this.apdat_.entryData_[this.apdat_.save_.ints[22]];
					}
				}
				else
				{
					entryData = this.apdat_.entryData_[this.apdat_.save_.ints[24]];
				}
				// The first circuit id of the selected row supplies the stage and chart frame used
				// below.
				CircuitData circuitData = this.apdat_.circuitData_[entryData.circuits_[this.selectCircuit_][0]];
				int stage = circuitData.stage_;
				int chartPos = circuitData.GetChartPos(entryData);
				int posX = 0;
				int posY = 23;
				this.apdat_.resChart_.DrawSeb(g, (float)posX, (float)posY, 0, chartPos, 0);
				this.apdat_.resChart_.DrawSeb(g, 0f, 0f, 1, 0, 0);
				string entryName = entryData.GetName(false, -1);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawString(entryName, 120f, 6f, 2);
				// Later checks override earlier ones: slot 16 equal to 2 beats IsWorld, and
				// IsWorld beats slot 16 equal to 1.
				int homeFrame = 150;
				if (this.apdat_.save_.ints[16] == 1)
				{
					homeFrame = 151;
				}
				if (entryData.IsWorld())
				{
					homeFrame = 152;
				}
				if (this.apdat_.save_.ints[16] == 2)
				{
					homeFrame = 153;
				}
				int[] sprite = this.apdat_.resChart_.seb[0].GetSprite(homeFrame, 1);
				int startX = posX + sprite[6];
				// The car animation starts 7 pixels below the home frame's sprite point, taken
				// from sprite offsets 6 and 7.
				int startY = posY + sprite[7] + 7;
				sprite = this.apdat_.resChart_.seb[0].GetSprite(chartPos, 1);
				// The clip is cleared so the state 3 animation can draw beyond the 240 area.
				g.ClearClip();
				if (this.state_ == 3)
				{
					// transportFrame_ drives a timeline. Frames 5 to 9 shrink a red box from 50 to
					// 6 around the destination. From frame 10 the destination blinks every 5
					// frames, and from frame 35 it stays lit with its icon. From frame 40 the car
					// is drawn.
					if (5 <= this.transportFrame_ && this.transportFrame_ < 10)
					{
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
						int rectSize = Graph.Easing(50, 6, 4, this.transportFrame_ - 5, 0);
						g.DrawRect((float)(posX + sprite[6] - rectSize / 2 + 2), (float)(posY + sprite[7] - rectSize / 2 + 2), (float)(rectSize - 1), (float)(rectSize - 1));
					}
					if (10 <= this.transportFrame_ && this.transportFrame_ < 35 || 35 <= this.transportFrame_)
					{
						if (this.transportFrame_ / 5 % 2 == 0 || 35 <= this.transportFrame_)
						{
							this.apdat_.resChart_.seb[0].DrawFrame(g, (float)posX, (float)posY, this.apdat_.resChart_.img, chartPos, 1);
						}
					}
					if (35 <= this.transportFrame_)
					{
						int iconX = posX + sprite[6] - 33;
						int iconY = posY + sprite[7] - 16;
						this.apdat_.DrawCircuitIcon(g, iconX, iconY, entryData, circuitData, true);
						this.apdat_.resChart_.DrawSeb(g, (float)(iconX + 2), (float)(iconY + 11), 4, 0, 0);
					}
					if (40 <= this.transportFrame_)
					{
						// The car eases over 20 frames counted from frame 45, so the elapsed value
						// is negative from frame 40 to 44. The sprite frame is traffic*2 plus 1
						// when moving right.
						int carX = Graph.Easing(startX, posX + sprite[6], 20, this.transportFrame_ - 40 - 5, 0);
						int carY = Graph.Easing(startY, posY + sprite[7] + 5, 20, this.transportFrame_ - 40 - 5, 0);
						int direction = 0;
						if (startX < posX + sprite[6])
						{
							direction = 1;
						}
						this.apdat_.resChart_.DrawSeb(g, (float)carX, (float)carY, 3, circuitData.GetTransportTraffic(entryData) * 2 + direction, 0);
					}
				}
				else
				{
					this.apdat_.resChart_.seb[0].DrawFrame(g, (float)posX, (float)posY, this.apdat_.resChart_.img, chartPos, 1);
					int iconX = posX + sprite[6] - 33;
					int iconY = posY + sprite[7] - 16;
					this.apdat_.DrawCircuitIcon(g, iconX, iconY, entryData, circuitData, true);
					this.apdat_.resChart_.DrawSeb(g, (float)(iconX + 2), (float)(iconY + 11), 4, 0, 0);
				}
				g.SetClip(0f, 0f, 240f, 240f);
				// Rows are 19 pixels apart starting at y 26, so row 2 sits at 64. Each row's touch
				// area 3 carries its index ORed into the low bits of a fixed tag.
				for (int j = 0; j < entryData.circuits_.Length; j++)
				{
					CircuitData rowCircuit = this.apdat_.circuitData_[entryData.circuits_[j][0]];
					if (this.selectCircuit_ == j)
					{
						this.apdat_.resChart_.DrawSeb(g, 181f, (float)(26 + 19 * j), 2, 0, 0);
					}
					this.apdat_.DrawCircuitIcon(g, 200, 26 + 19 * j + 3, entryData, rowCircuit, false);
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(23, 59, 199));
					g.DrawString("R" + (j + 1), 223f, (float)(26 + 19 * j + 3), 0);
					if (entryData.nextCircuit_ == j)
					{
						// The next-circuit marker advances every 4 loop ticks and wraps at sebs
						// 5's frame count.
						this.apdat_.resChart_.DrawSeb(g, 183f, (float)(26 + 19 * j), 5, this.loopCounter_ / 4 % this.apdat_.resChart_.seb[5].GetMaxFrame(), 0);
					}
					if (this.state_ == 2 && this.selectCircuit_ == j)
					{
						this.apdat_.resCom_.DrawSeb(g, 174f, (float)(26 + 19 * j + 9), 1, this.loopCounter_ % this.apdat_.resCom_.seb[1].GetMaxFrame(), 0);
					}
					sprite = this.apdat_.resChart_.seb[2].GetSprite(0, 0);
					GameView.AddTouch(g, 3, 181, 26 + 19 * j, sprite[4], sprite[5], 1179648 | j);
				}
				int mapX = 0;
				int mapY = 179;
				int mapW = 68;
				int mapH = 61;
				// The circuit image and map info are indexed by course and stage. A null map info
				// skips the preview, and a null image skips only the drawing.
				Image circuitImage = this.imgCircuits_[circuitData.course_][stage];
				int[] mapInfo = this.apdat_.mapInfo_[circuitData.course_][stage];
				if (mapInfo != null)
				{
					// The scale is the smaller of width fit and height fit, capped at 0.5. For
					// example, widths 256 and height 92 give 64/256=0.25 and 46/92=0.5, so 0.25 is
					// used. The map is then centred, shifted by mapViewX_ and mapViewY_, and drawn
					// 5 pixels higher.
					float mapScale = AppData.ClampMax((float)(mapW - 4) / (float)mapInfo[3], (float)(mapH - 15) / (float)mapInfo[4]);
					mapScale = AppData.ClampMax(mapScale, 0.5f);
					float drawX = (float)(mapX + mapW / 2) - (float)mapInfo[3] * mapScale / 2f + (float)this.mapViewX_;
					float drawY = (float)(mapY + mapH / 2) - (float)mapInfo[4] * mapScale / 2f + (float)this.mapViewY_;
					if (circuitImage != null)
					{
						g.DrawScaledImage(circuitImage, drawX, drawY - 5f, (float)mapInfo[3] * mapScale, (float)mapInfo[4] * mapScale, (float)mapInfo[1], (float)mapInfo[2], (float)mapInfo[3], (float)mapInfo[4]);
					}
				}
				// Weather and temperature follow the selected row in state 2, but the next circuit
				// in state 3.
				int circuitIndex = entryData.nextCircuit_;
				if (this.state_ == 2)
				{
					circuitIndex = this.selectCircuit_;
				}
				int temperature = entryData.GetTemperature(circuitIndex);
				int weather = entryData.GetWeather(circuitIndex);
				g.SetColor(30, 30, 30);
				// Level -1 is drawn blue and level 1 orange-red; any other level keeps dark grey.
				int temperaturesLevel = EntryData.GetTemperaturesLevel(temperature);
				if (temperaturesLevel == -1)
				{
					g.SetColor(0, 128, 255);
				}
				if (temperaturesLevel == 1)
				{
					g.SetColor(255, 64, 0);
				}
				g.DrawString(this.apdat_.GetTemperature("<0>℃", temperature), (float)(mapX + mapW - 2), (float)(mapY + mapH - 1), 68);
				int weatherIcon = EntryData.WEATHERICONS[weather];
				// A WEATHERICONS entry of -1 draws no icon.
				if (weatherIcon != -1)
				{
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
					this.apdat_.resCom_.DrawSebAnchor(g, (float)(mapX + 2), (float)(mapY + mapH - 1 - 1), 134, weatherIcon, 64, 0, 0);
					g.PopMatrix();
				}
				posX = 132;
				posY = 203;
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(23, 59, 199));
				// Entry types 1 and 7 label the round as selectCircuit_+1, with the last row given
				// its own label. Other types use a single venue label.
				if (entryData.type_ == 1 || entryData.type_ == 7)
				{
					if (this.selectCircuit_ == entryData.circuits_.Length - 1)
					{
						g.DrawString(MyFormBase.LT("最終戦", new object[0]), (float)(posX - 6), (float)(posY - 10), 4);
					}
					else
					{
						g.DrawString(MyFormBase.LT("第  <0>戦", (long)(this.selectCircuit_ + 1)), (float)(posX - 6), (float)(posY - 10), 4);
					}
					g.DrawString(circuitData.name_, (float)(posX + 6), (float)(posY - 10), 0);
				}
				else
				{
					g.DrawString(MyFormBase.LT("開催地", new object[0]), (float)(posX - 6), (float)(posY - 10), 4);
					g.DrawString(circuitData.name_, (float)(posX + 6), (float)(posY - 10), 0);
				}
				if (this.state_ == 3)
				{
					// In state 3, type 4 shows the license pass time. Other types show the prize
					// only once the car starts moving at frame 40.
					int prize = entryData.GetPrize(entryData.nextCircuit_, 0, null);
					if (entryData.type_ == 4)
					{
						g.DrawString(MyFormBase.LT("合格ﾀｲﾑ", new object[0]), (float)(posX - 6), (float)(posY + 10), 4);
						g.DrawString(this.apdat_.GetTimeString(entryData.GetLicense().passTime_), (float)(posX + 6), (float)(posY + 10), 0);
					}
					else if (40 <= this.transportFrame_)
					{
						g.DrawString(MyFormBase.LT("優勝賞金", new object[0]), (float)(posX - 6), (float)(posY + 10), 4);
						g.DrawString(MyFormBase.YEN((long)prize, null), (float)(posX + 6), (float)(posY + 10), 0);
					}
				}
				else
				{
					// Rows already raced, below nextCircuit_, show the result. A rank of -1 has
					// its own label, and other ranks are shown 1-based and padded to 2, so rank 0
					// prints as 1.
					if (this.selectCircuit_ < entryData.nextCircuit_)
					{
						g.DrawString(MyFormBase.LT("順位", new object[0]), (float)(posX - 6), (float)(posY + 10), 4);
						int raceRank = entryData.GetRaceRank(this.selectCircuit_, 0);
						if (raceRank == -1)
						{
							g.DrawString(MyFormBase.LT("ﾘﾀｲｱ", new object[0]), (float)(posX + 6), (float)(posY + 10), 0);
						}
						else
						{
							g.DrawString(MyFormBase.LT("<0>位", StringUtil.FormatString(java.lang.JString.ValueOf(raceRank + 1), 2)), (float)(posX + 6), (float)(posY + 10), 0);
						}
					}
					else
					{
						posY += 10;
						// Upcoming rows show the road icon, the road colour and the lap count from
						// circuit parameter 5.
						int road = entryData.GetRoad(this.selectCircuit_);
						int laps = entryData.GetCircuitParam(this.selectCircuit_)[5];
						g.DrawString(MyFormBase.LT("コース", new object[0]), (float)(posX - 6), (float)posY, 4);
						g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.78f, 0.78f, 0f, 0f));
						this.apdat_.resCom_.DrawSeb(g, (float)(posX + 6), (float)(posY + 1), 131, road, 0, 0, 0);
						g.PopMatrix();
						g.SetColor(ChipModel.ROADTYPECOLORS[road]);
						g.DrawString(MyFormBase.LT("<0> <1>周", AppData.ROADNAMES[road] + "\t" + laps), (float)(posX + 6 + 15), (float)posY, 0);
					}
				}
				// The clip and origin are reset so later drawing is neither confined nor shifted.
				g.ClearClip();
				g.SetOrigin(0, 0);
				if (this.state_ == 3)
				{
					GameView.AddTouch(4);
				}
			}
			// Checkpoint 33 marks that _draw reached its end.
			this.errLine_ = 33;
		}
	}
}
