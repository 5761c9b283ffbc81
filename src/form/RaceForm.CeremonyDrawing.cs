/*
 * Draws the podium ceremony each frame and supplies the offscreen size and render callbacks for
 * the race view. _celemonyDraw puts the race view or black behind a 240 by 270 scene that scrolls
 * with celemonyCamY_. In that scene it draws championCharas_ and championCars_ in celemonyMode_ 2,
 * or winners_ revealed over time otherwise, then queens, confetti, audience, titles and the fade
 * set by fadeType_. Drawing also advances winnersFrame_ and the audience counters, so it moves the
 * animation as well. StaticRender and RenderGameScreen rebuild the z-sort list through
 * MakeZObjects and draw it.
 */
namespace form {
	using data;
	using game;
	using game.paint;
	using java.lang;
	using java.util;
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.graphics;
	using kairo.unity.ui;
	using kairo.unity.util;
	using surface;

	public partial class RaceForm : MyFormBase {
		/// <summary>
		/// The clip pushed after the sky fill stays active for the whole scene and is popped near
		/// the end, after which the origin goes back to 0,0 so the fade covers the full game area.
		/// </summary>
		public void _celemonyDraw(Graphics g) {
			int i;
			int j;
			int alpha;
			// With a race map, the race is redrawn and covered with black at alpha 128, using 127
			// as the second blend factor.
			if (this.apdat_.mapRace_ != null) {
				this._draw(g);
				alpha = 128;
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
			// Without a map, the whole view is cleared to black, using GetWidth and GetHeight
			// instead of the game size.
			if (this.apdat_.mapRace_ == null) {
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetWidth(), (float)this.view_.GetHeight());
			}
			this.SetCenterOrigin(g, 240, 270);
			g.SetColor(Graphics.GetColorOfRGB(68, 203, 255));
			g.FillRect(0f, 0f, 240f, 270f);
			g.PushClip(0f, 0f, 240f, 270f);
			// The background moves at half the camera speed: celemonyCamY_ -40 draws it at y -20,
			// and 0 draws it at -40.
			this.apdat_.resPrize_.DrawSeb(g, 0f, (float)(-40 - celemonyCamY_ / 2), 2);

			// Frame 4 of seb[0] describes a board, with indices 6 and 7 as its offset and 4 and 5
			// as its size; the board is drawn only when index 1 is negative.
			int[] sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 4);
			if (sprite[1] < 0) {
				int boardX = 0 + sprite[6];
				int boardY = 247 - celemonyCamY_ + sprite[7];
				g.SetColor(Graphics.GetColorOfRGB(38, 40, 55));
				g.FillRect((float)boardX, (float)boardY, (float)sprite[4], (float)sprite[5]);
				g.PushClip((float)(boardX + 1), (float)(boardY + 1), (float)(sprite[4] - 2), (float)(sprite[5] - 1));
				// The board interior is tiled in 24-pixel steps with prize frame 3, using
				// circuit_.check_ as the frame, and the inner clip trims tiles that cross the
				// edge.
				for (j = boardX + 1; j < boardX + sprite[4] - 2; j += 24) {
					for (i = boardY + 1; i < boardY + sprite[5] - 1; i += 24) {
						this.apdat_.resPrize_.DrawSeb(g, (float)j, (float)i, 3, this.circuit_.check_);
					}
				}
				g.PopClip();
			}
			this.apdat_.resCeremony_.DrawSeb(g, 0f, (float)(247 - celemonyCamY_), 0);

			// 表彰台
			int revealIndex = main.AppData.ClampMin(3 - (celemonyFrame_ + MODE_RESULT_RIVAL) / 34, 0);
			int bestX = 0;
			int bestY = 0;
			// Championship members appear only after celemonyFrame_ passes MODE_RESULT_RIVAL.
			if (celemonyMode_ == 2) {
				if (celemonyFrame_ > MODE_RESULT_RIVAL) {
					int trophyCount = 0;
					for (int charaIndex = 0; charaIndex < this.championCharas_.Length; charaIndex++) {
						int[] chara = this.championCharas_[charaIndex];

						// 人物
						int charaX = 0;
						int charaY = 0;
						// chara[2] is the row and chara[1] the column; in row 0, column 0 shifts 7
						// left and column 2 shifts 7 right, so two drivers stand 14 apart.
						if (chara[2] == 0) {
							sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 0);
							charaX = sprite[6];
							charaY = sprite[7];
							if (chara[1] == 0) {
								charaX -= 7;
							}
							if (chara[1] == 2) {
								charaX += 7;
							}
						}
						// Row 1 takes columns 0 and 1 from sprite 1 and columns 2 and 3 from
						// sprite 2, with even columns shifted 7 left and odd ones 7 right.
						if (chara[2] == 1) {
							if (chara[1] <= 1) {
								sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 1);
							} else {
								sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 2);
							}
							charaX = sprite[6];
							charaY = sprite[7];
							if (chara[1] % 2 == 0) {
								charaX -= 7;
							} else {
								charaX += 7;
							}
						}
						// Row 2 spaces columns 14 apart around sprite 0, from 49 left for column 0
						// to 49 right for column 7, at the height of sprite 3.
						if (chara[2] == 2) {
							sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 0);
							charaX = sprite[6] - 56 + 7 + chara[1] * 14;
							sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 3);
							charaY = sprite[7];
						}

						int frame = this.celemonyFrame_ - MODE_RESULT_RIVAL;
						// The -1 placeholder is drawn as prize frame 6, switching image every 12
						// frames.
						if (chara[0] == -1) {
							this.apdat_.resPrize_.DrawSeb(g, (float)(charaX + 0 + 1), (float)(charaY + 247 - this.celemonyCamY_ + 2), 6, frame / 12 % 2);
						} else {
							this.apdat_.DrawChara(g, charaX + 0 + 1, charaY + 247 - celemonyCamY_ + 2, 3, this.apdat_.GetBodyFrame(3, frame), this.apdat_.characters_[chara[0]], 0, -1);
						}
						// Row 0 holds trophies at (-7,-7), or at (-8,-17) on the second animation
						// phase; the second holder has x mirrored, so two drivers hold them on
						// opposite sides.
						if (chara[2] == 0) {
							frame = frame / 12 % 2;
							int trophyDx = -7;
							int trophyDy = -7;
							if (frame == 1) {
								trophyDx = -8;
								trophyDy = -17;
							}
							if (trophyCount == 1) {
								trophyDx *= -1;
							}
							int trophyX = charaX + 0 + 1 + trophyDx;
							int trophyY = charaY + 247 - celemonyCamY_ + 2 + trophyDy;
							this.apdat_.resCom_.DrawSeb(g, (float)trophyX, (float)trophyY, 40, this.entry_.GetTrophy() * 3);
							trophyCount++;
						}
					}
				}
			} else {
				// Each winners_ row stands on sprite i; until it is revealed in mode 1 it uses
				// motion 3 frame 0 with no trophy.
				for (i = 0; i < this.winners_.Length; i++) {
					sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, i);
					int morfMotion = 3;
					int morfFrame = 0;
					int trophyMode = -1;
					if (celemonyMode_ == 1 && i >= revealIndex) {
						if (i == revealIndex) {
							morfMotion = 3;
							// The place just revealed counts winnersFrame_ up to 35 (first place
							// keeps counting) and shows a raised trophy only while counting, with
							// the pose switching every 10 frames.
							if (i == 0 || winnersFrame_[i] < 35) {
								winnersFrame_[i] = (winnersFrame_[i] + 1) % 2147483647;
								trophyMode = 0;
							}
							morfFrame = (winnersFrame_[i] / 10 + 1) % 2;
						} else {
							if (i == 2) {
								morfMotion = 23;
							} else {
								morfMotion = 24;
							}
							winnersFrame_[i] = (winnersFrame_[i] + 1) % 2147483647;
							trophyMode = 1;
							morfFrame = this.apdat_.GetBodyFrame(morfMotion, winnersFrame_[i]);
						}
					}
					int posX = sprite[6] + 0 + 1;
					int posY = sprite[7] + 247 - celemonyCamY_ + 2;
					this.apdat_.DrawChara(g, posX, posY, morfMotion, morfFrame, this.apdat_.characters_[this.winners_[i][1]], 0, -1);
					if (trophyMode != -1) {
						int trophyX = posX;
						int trophyY = posY;
						if (trophyMode == 0) {
							if (morfFrame == 0) {
								trophyX -= 7;
								trophyY -= 7;
							} else if (morfFrame == 1) {
								trophyX -= 8;
								trophyY -= 17;
							}
						} else {
							trophyX -= 7;
						}
						// The trophy frame is the place index plus three times GetTrophy for
						// nextCircuit_.
						this.apdat_.resCom_.DrawSeb(g, (float)trophyX, (float)trophyY, 40, i + this.entry_.GetTrophy(this.entry_.nextCircuit_) * 3);
					}
					// bestX and bestY record bestPlayer_'s podium spot, which the mode 1 banner
					// uses later.
					if (this.bestPlayer_ == i) {
						bestX = sprite[6] + 0;
						bestY = sprite[7] + 247 - celemonyCamY_;
					}
				}
			}
			//お立ち台
			sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 3);
			int cy = sprite[7] + 247 - celemonyCamY_;
			//クイーン
			int queenCount = this.entry_.GetCeremony();
			if (this.entry_.type_ == 1 || this.entry_.type_ == 7) {
				queenCount++;
			}
			int queenFrame = 0;
			if (this.celemonyMode_ == 1 && this.celemonyFrame_ > 1) {
				queenFrame = 1;
			}
			if (this.celemonyMode_ == 2 && this.celemonyFrame_ > MODE_RESULT_RIVAL) {
				queenFrame = 1;
			}
			if (queenCount >= 2) {
				this.DrawRacqueen(g, 30, cy, 0, queenFrame, 1, this.loopCounter_);
			}
			if (queenCount >= 0) {
				this.DrawRacqueen(g, 45, cy, 1, queenFrame, 1, this.loopCounter_);
			}
			if (queenCount >= 3) {
				this.DrawRacqueen(g, 60, cy, 2, queenFrame, 1, this.loopCounter_);
			}
			if (queenCount >= 1) {
				this.DrawRacqueen(g, 210, cy, this.entry_.GetCeremony(), 2, 0, this.loopCounter_);
			}
			//社長
			int idx = 0;
			if (this.celemonyMode_ == 2) {
				idx = this.entry_.GetPresident();
			}
			this.apdat_.DrawResident(g, (float)195, (float)cy, 0, this.loopCounter_ % this.apdat_.resResident_.seb[0].GetMaxFrame(), this.apdat_.characters_[idx].talk_);
			//マシン
			if (this.celemonyMode_ == 2 && this.celemonyFrame_ > MODE_RESULT_RIVAL) {
				// The first championship car is drawn at x 70 with value 1; every later car is
				// drawn at x 170 with value 5.
				for (int carIndex = 0; carIndex < this.championCars_.Length; carIndex++) {
					Car car = this.championCars_[carIndex];
					sprite = this.apdat_.resCeremony_.seb[0].GetSprite(0, 3);
					int carY = sprite[7] + 247 - celemonyCamY_ + 2;
					if (carIndex == 0) {
						this.apdat_.DrawCar(g, 70f, (float)(carY + 1), new PaintCar(car, 1, 0, 0, 0), 0, -1);
					} else {
						this.apdat_.DrawCar(g, 170f, (float)(carY + 1), new PaintCar(car, 5, 0, 0, 0), 0, -1);
					}
				}
			}
			if (this.confettis_ != null) {
				for (int confettiIndex = 0; confettiIndex < this.confettis_.Size(); confettiIndex++) {
					int[] confetti = (int[])this.confettis_.ElementAt(confettiIndex);
					this.apdat_.resPrize_.DrawSeb(g, (float)confetti[0], (float)confetti[1], 5, confetti[2]);
				}
			}
			// audienceOffset is 10, except within 20 of camera 0, where it is half the distance:
			// camera -10 gives 5 and camera 0 gives 0.
			int audienceOffset = 10;
			if (JMath.Abs(celemonyCamY_) < 20) {
				audienceOffset = main.AppData.ClampMin(JMath.Abs(celemonyCamY_) / 2, 0);
			}
			//観客
			for (j = 0; j < celemonyAudience_.Count; j++) {
				// Codes below 100 come from seb 1 and are drawn 4 pixels lower; codes of 100 and
				// above come from seb 2. The second value, divided by 12 mod 2, bobs each member
				// by a pixel.
				int audienceType = celemonyAudience_[j][0];
				if (audienceType < 100) {
					this.apdat_.resCeremony_.DrawSeb(g, 0f, (float)(247 - celemonyCamY_ + 4 + audienceOffset + celemonyAudience_[j][1] / 12 % 2), 1, celemonyAudience_[j][0] % 100);
				} else {
					this.apdat_.resCeremony_.DrawSeb(g, 0f, (float)(247 - celemonyCamY_ + audienceOffset + celemonyAudience_[j][1] / 12 % 2), 2, celemonyAudience_[j][0] % 100);
				}
				// The counter advances only when Util.Random(100) is below 80, so members bob out
				// of step.
				if (main.Util.Random(100) < 80) {
					celemonyAudience_[j][1]++;
				}
			}
			if (celemonyMode_ == 2) {
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				string name = this.entry_.GetName(false, -1);
				g.DrawStringBold(name + LT(" 表彰式"), 120f, 23f, Graphics.GetColorOfRGB(0, 0, 0), 2);
			} else {
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				string text = string.Empty;
				// For types 1 and 7 the title names the final race when nextCircuit_ is the last
				// index; otherwise it joins race number nextCircuit_ + 1 and the circuit name with
				// a tab.
				if (this.entry_.type_ == 1 || this.entry_.type_ == 7) {
					if (this.entry_.nextCircuit_ == this.entry_.circuits_.Length - 1) {
						text = LT("最終戦 <0>", this.circuit_.name_);
					} else {
						text = LT("第 <0>戦 <1>", (this.entry_.nextCircuit_ + 1) + "\t" + this.circuit_.name_);
					}
				} else {
					text = this.entry_.GetName(false, -1);
				}
				g.DrawStringBold(text + LT(" 表彰式"), 120f, 23f, Graphics.GetColorOfRGB(0, 0, 0), 2);
			}
			if (this.celemonyMode_ == 2) {
				
				// From frame 20 the mode 2 banner is drawn at 0.8 scale, flashing at alpha 255,
				// 200 and 100 for its first three frames.
				if (this.celemonyFrame_ >= 20) {
					int elapsed = this.celemonyFrame_ - 20;
					alpha = 0;
					if (elapsed == 0) {
						alpha = 255;
					} else if (elapsed == 1) {
						alpha = 200;
					} else if (elapsed == 2) {
						alpha = 100;
					}
					if (alpha > 0) {
						g.SetRenderMode(1, alpha, 255);
					}
					g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
					this.apdat_.resPrize_.DrawSeb(g, 120f, 80f, 1, 3);
					this.apdat_.resPrize_.DrawSeb(g, 120f, 80f, 1, 0);
					g.PopMatrix();
					if (alpha > 0) {
						g.SetRenderMode(0, 255, 0);
					}
				}
				// The sound plays on the one frame where celemonyFrame_ equals MODE_RESULT_RIVAL.
				if (this.celemonyFrame_ == MODE_RESULT_RIVAL) {
					this.apdat_.PlaySe(MODE_CELEMONY);
				}
			} else if (this.celemonyMode_ == 1 && this.celemonyFrame_ >= 100) {
				int elapsed = this.celemonyFrame_ - 100;
				alpha = 0;
				if (elapsed == 10) {
					alpha = 255;
				} else if (elapsed == 11) {
					alpha = 200;
				} else if (elapsed == 12) {
					alpha = 100;
				}
				if (alpha > 0) {
					g.SetRenderMode(1, alpha, 255);
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
				this.apdat_.resPrize_.DrawSeb(g, (float)bestX, (float)(bestY - 60 - Graph.Easing(20, 0, 10, elapsed, 50)), 1, this.bestPlayer_);
				g.PopMatrix();
				if (alpha > 0) {
					g.SetRenderMode(0, 255, 0);
				}
			}
			this.apdat_.resPrize_.DrawSebAnchor(g, 0f, 270f, 7, 0, 64);
			this.apdat_.resPrize_.DrawSeb(g, 0f, 0f, 7, 1);
			if (this.celemonyMode_ == 2) {
				cy = 253;
				if (this.celemonyFrame_ > 20) {
					g.SetPictoColorEnabled(true);
					g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					g.DrawStringBold(LT("総合優勝 <0>!!", this.apdat_.teamData_[0].GetName()), 120f, (float)cy, Graphics.GetColorOfRGB(0, 128, 255), 2);
					g.SetPictoColorEnabled(false);
				}
			} else if (this.celemonyMode_ == 1) {
				// scroll caps at 102 and rank is 3 - scroll / 34: frame 0 gives rank 3 (no text),
				// frame 14 gives 2, frame 48 gives 1, and frame 82 and later give 0.
				int scroll = this.celemonyFrame_ + 20;
				if (scroll >= 102) {
					scroll = 102;
				}
				int rank = 3 - scroll / 34;
				int prevRank = rank - 1;
				string rankText = string.Empty;
				string prevRankText = string.Empty;
				int[] rankWinner = null;
				int[] prevWinner = null;
				string[] rankNames = new string[]
				{
										LT("優勝"),
										LT("準優勝"),
										LT("3位")
				};
				if (rank != 3 && rank < this.winners_.Length) {
					rankWinner = this.winners_[rank];
				}
				if (prevRank != -1 && prevRank < this.winners_.Length) {
					prevWinner = this.winners_[prevRank];
				}
				if (rankWinner != null) {
					// Teams whose GetTeamInfo value [1] is above 1 show the character's name;
					// other teams show the team name.
					if (this.GetTeamInfo(rankWinner[0])[1] > 1) {
						rankText = rankNames[rank] + " " + this.apdat_.characters_[rankWinner[1]].name_;
					} else {
						rankText = rankNames[rank] + " " + this.apdat_.teamData_[rankWinner[0]].GetName();
					}
				}
				if (prevWinner != null) {
					if (this.GetTeamInfo(prevWinner[0])[1] > 1) {
						prevRankText = rankNames[prevRank] + " " + this.apdat_.characters_[prevWinner[1]].name_;
					} else {
						prevRankText = rankNames[prevRank] + " " + this.apdat_.teamData_[prevWinner[0]].GetName();
					}
				}
				cy = 253;
				g.PushClip(0f, (float)(cy - 1), 240f, 14f);
				// During the last frames of each 34-frame step, cy rises by up to 13 pixels, so
				// inside the 14-pixel clip the next rank's line slides up into view from below.
				cy -= main.AppData.ClampMin(scroll % 34 - 20, 0);
				g.SetPictoColorEnabled(true);
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				// Team 0 lines are drawn in blue, others in black.
				if (rankWinner != null && rankWinner[0] == 0) {
					g.DrawStringBold(rankText, 120f, (float)cy, Graphics.GetColorOfRGB(0, 0, 255), 2);
				} else {
					g.DrawStringBold(rankText, 120f, (float)cy, Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				if (prevWinner != null && prevWinner[0] == 0) {
					g.DrawStringBold(prevRankText, 120f, (float)(cy + 14), Graphics.GetColorOfRGB(0, 0, 255), 2);
				} else {
					g.DrawStringBold(prevRankText, 120f, (float)(cy + 14), Graphics.GetColorOfRGB(0, 0, 0), 2);
				}
				g.SetPictoColorEnabled(false);
				g.PopClip();
			}
			g.PopClip();
			g.SetOrigin(0, 0);
			// fadeType_ 1 eases to black over fadeFrame_ and fadeType_ 2 eases back;
			// _celemonyUpdate moves fadeFrame_ and calls ChampionshipCelemony between the two.
			if (this.fadeType_ == 1) {
				alpha = Graph.Easing(0, 255, 5, this.fadeFrame_, 0);
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
			if (this.fadeType_ == 2) {
				alpha = Graph.Easing(255, 0, 5, this.fadeFrame_, 0);
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
				g.SetRenderMode(0, 255, 0);
			}
			g.SetOrigin(0, 0);
			GameView.AddTouch(4);
		}

		/// <summary>
		/// Mode 0 divides the game size by GetScaleMin as a percentage and adds 1, so width 240 at
		/// scale 200 gives 121; other modes use game size plus 1, and only the last uses RGBA8888.
		/// </summary>
		public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			if (DebugForm.offscreenMode_ == 0) {
				width = this.view_.GetGameWidth() * 100 / this.GetScaleMin() + 1;
				height = this.view_.GetGameHeight() * 100 / this.GetScaleMin() + 1;
				format = Image.Format.RGB565Mask;
				filterMode = Image.Filter.Point;
			} else if (DebugForm.offscreenMode_ == 1) {
				width = this.view_.GetGameWidth() + 1;
				height = this.view_.GetGameHeight() + 1;
				format = Image.Format.RGB565Mask;
				filterMode = Image.Filter.Point;
			} else {
				width = this.view_.GetGameWidth() + 1;
				height = this.view_.GetGameHeight() + 1;
				format = Image.Format.RGBA8888;
				filterMode = Image.Filter.Point;
			}
		}

		/// <summary>
		/// The z-sort list is rebuilt with a null view rectangle, and resetOffscreen_ is cleared.
		/// </summary>
		public bool StaticRender(Graphics g, Offscreen offscreen) {
			this.resetOffscreen_ = false;
			this.apdat_.ClearZSortObjects();
			this.MakeZObjects(null);
			this.apdat_.DrawZSortObjects(g, 0, -1);
			return true;
		}

		public bool RenderGameScreen(Graphics g, Offscreen offscreen) {
			// Rendering is skipped in skip mode, and when the offscreen already has content while
			// this form is not on top.
			if (!offscreen.IsEmpty && !this.apdat_.IsTopForm(this)) {
				return false;
			}
			if (this.skipMode_) {
				return false;
			}
			int offsetX = 0;
			int offsetY = 0;
			try {
				// Each human's draw_ is cleared and its head point reset from drawX_, drawY_; only
				// visible humans are marked and get UpdatePaintInfo, and exceptions are logged
				// only when Config.PRINT is set.
				for (int i = 0; i < this.apdat_.allHumans_.Size(); i++) {
					Human human = (Human)this.apdat_.allHumans_.ElementAt(i);
					human.draw_ = false;
					human.headCenterX_ = human.drawX_;
					human.headTopY_ = human.drawY_ - human.GetHeight();
					if (human.Visible()) {
						human.draw_ = true;
						human.UpdatePaintInfo(offsetX, offsetY);
					}
				}
			} catch (System.Exception ex) {
				if (Config.PRINT) {
					Log.Info(ex);
				}
			}
			// The offscreen is rebuilt whenever the game size differs from the stored offscreen
			// size.
			if (this.view_.GetGameWidth() != this.offScreenWidth_ || this.view_.GetGameHeight() != this.offScreenHeight_) {
				this.InitOffscreen();
			}
			// VIEW_W and VIEW_H hold the game size only while MakeZObjects runs, and the finally
			// block restores them even if it throws.
			int savedWidth = VIEW_W;
			int savedHeight = VIEW_H;
			try {
				VIEW_W = this.GetGameWidth();
				VIEW_H = this.GetGameHeight();
				int siX = VIEW_X - this.camX_;
				int siY = VIEW_Y - this.camY_;
				offscreen.SetStaticsTransform(siX, siY, 0, 1f, 1f);
				offscreen.SetDynamicsTransform(siX, siY, 0, 1f, 1f);
				g.SetCameraDepth(this.camY_ * 500);
				// Statics are re-rendered only while resetOffscreen_ is set, which StaticRender
				// clears.
				if (this.resetOffscreen_) {
					offscreen.RenderStatics();
				}
				this.apdat_.ClearZSortObjects();
				this.MakeZObjects(new int[]
				{
										this.camX_,
										this.camY_,
										VIEW_W,
										VIEW_H
				});
				this.apdat_.DrawZSortObjects(g, 0, -1);
			} finally {
				VIEW_W = savedWidth;
				VIEW_H = savedHeight;
			}
			return true;
		}

		/// <summary>
		/// MakeCow fills x_, pos_, line_ and y_, with y_ holding the world z.
		/// </summary>
		public class Cow {
			public float x_;
			public float y_;
			public float h_;
			public float line_;
			public float pos_;
			public int frame_;
		}

		/// <summary>
		/// ShotBullet fills these, with the locus point starting 30 units behind the bullet.
		/// </summary>
		public class Bullet {
			public int team_;
			public float x_;
			public float y_;
			public float h_;
			public int dir_;
			public float speed_;
			public int frame_;
			public float locusX_;
			public float locusY_;
			public float locusH_;
			public int mode_;
		}

		sealed partial class InitState {
			internal int initErr;
			internal RaceForm form;

			static ArrayUtil.CompareMethod<int[]> compareCache;
		}

		/// <summary>
		/// Orders larger values first: for x 3 and y 7 it returns 4.
		/// </summary>
		static long CompareDescending(int x, int y) {
			return y - x;
		}

		/// <summary>
		/// Uses the second element of an entry as its key.
		/// </summary>
		static long SecondElement(int[] v) {
			return v[1];
		}

		/// <summary>
		/// Orders entries by their first element, smallest first.
		/// </summary>
		static long CompareFirstElement(int[] x, int[] y) {
			return x[0] - y[0];
		}
	}
}
