/*
 * Advances the race screen by one frame. It first clears the per-frame script arguments and ticks
 * the shared effects: floating attention particles, the start-signal countdown, casket boxes,
 * player focus switching and the cursor. It then runs one branch of a single else-if chain, chosen
 * by `retryMode_` or else by `mode_`, for the current phase of the opening, race and result
 * sequence. Most phases count `modeFrame_` and hand over to the next phase through `NextMode()`.
 * Several result phases treat a pressed Enter as a fast-forward, repeating their step in a
 * do-while loop within one call. `apdat_.save_.ints[4]` and `[5]` serve throughout as the cursor's
 * current x and y.
 */
using System;
using System.Collections.Generic;

using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity;
using main;
using data;
using game;
using game.map;
using cfg;

using int2 = java.lang.JInteger;
using num = System.Single;

namespace form
{
	public partial class RaceForm : MyFormBase
	{
		/// <summary>
		/// A positive `frameCount` makes the method return false at once unless this form is the
		/// top form; key handling for focus switching runs only when `frameCount` is 0. Other exits
		/// return true or the result of `Push`.
		/// </summary>
		private bool _update(int frameCount)
		{
			// `errLine_` is set to the checkpoint values 1 to 5, in order, before the top-form
			// check.
			errLine_ = 1;
			// The script arguments are reset to their "none" values each frame, so an event fired
			// later in this frame does not see values set by an earlier one.
			apdat_.scriptArgCharacter_ = -1;
			apdat_.scriptArgMapChip_ = null;
			apdat_.scriptArgVisitMoney_ = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;

			// While `state_` is 2, the race BGM is requested on every update.
			if (state_ == 2)
			{
				apdat_.PlayBgm(bgm_);
			}

			errLine_ = 2;

			//  [フレーム]
			errLine_ = 3;
			// The modulo keeps `frame_` non-negative. At `int.MaxValue - 1`, adding 1 gives
			// `int.MaxValue`, which becomes 0.
			frame_ = (frame_ + 1) % int.MaxValue;

			errLine_ = 4;

			errLine_ = 5;
			// Only the first update (`frameCount` 0) runs when another form covers this one.
			if (frameCount > 0 && formMan_.GetTopForm() != this)
			{
				return false;
			}

			// システムバー
			if (frameCount == 0 && state_ == 2 || state_ == 1)
			{
				ProBottomBar();
			}

			// エフェクト
			apdat_.UpdateEffect();
			apdat_.UpdateEffect3D();

			// 注目度
			Human player = GetFocusCar();
			// The list is walked backwards, so `RemoveAt(i)` never skips the element that follows.
			for (int i = attentionEffects_.Count - 1; i >= 0; i--)
			{
				AttentionEffect pred = attentionEffects_[i];
				// Effects for any car other than the focused one skip the animation: their points
				// go straight into `attention_` and the effect is dropped.
				if (pred.Car != player)
				{
					pred.Car.attention_ += pred.Points;
					attentionEffects_.RemoveAt(i);
					continue;
				}
				// The screen position wobbles sideways by up to 4 through `Sin(Frame * 10)` and is
				// raised by the height `H`.
				num[] loc = GetScreenLocation(pred.X + FastMath.Sin(pred.Frame * 10) * 4, pred.Y - pred.H);
				num locX = loc[0];
				num locY = loc[1];
				// In mode 1, `X` and `Y` already hold screen coordinates from the Bezier step
				// below, so they are used directly.
				if (pred.Mode == 1)
				{
					locX = pred.X;
					locY = pred.Y;
				}

				// エフェクト
				if (pred.Frame >= 0 && pred.Mode == 0)
				{
					pred.X += pred.Vx;
					pred.Y += pred.Vy;
					pred.H += pred.Vh;
					pred.Vh--;
					if (pred.H <= 0 && pred.Vh < 0)
					{
						pred.Vh = -pred.Vh / 2;
					}
				}

				// フレーム
				pred.Frame++;

				// スナイプ
				if (pred.Mode == 0)
				{
					// On this frame the particle starts flying along a curve from its current
					// screen position to the fixed point (7, 11). The control point ends up as the
					// fixed (120, 140), and the flight takes `5 + distance / MODE_RESULT_RIVAL`
					// frames.
					if (pred.Frame == MODE_WCHAMPCELEMONY)
					{
						pred.Mode = 1;
						pred.X1 = locX;
						pred.Y1 = locY;
						pred.X3 = 7;
						pred.Y3 = 11;
						num dx1 = pred.X3 - pred.X1;
						num dy1 = pred.Y3 - pred.Y1;
						num dd1 = FastMath.Sqrt(dx1 * dx1 + dy1 * dy1);
						num cx1 = dx1 / dd1;
						num cy1 = dy1 / dd1;
						num bx1 = cy1;
						num by1 = cx1;
						// Chooses at random which side of the straight line the offset control
						// point falls on.
						if (Util.Random(2) == 0)
						{
							bx1 = -bx1;
							by1 = -by1;
						}
						num ct1 = (10 + Util.Random(30)) / 100.0f;
						pred.X2 = (pred.X1 + (pred.X3 - pred.X1) / 2) + bx1 * dd1 * ct1;
						pred.Y2 = (pred.Y1 + (pred.Y3 - pred.Y1) / 2) + by1 * dd1 * ct1;
						pred.X2 = 120;
						pred.Y2 = 140;
						pred.BLength = 5 + ((int)dd1) / MODE_RESULT_RIVAL;
					}
					// This check sits inside the mode 0 block, so an effect still in mode 0 at
					// frame 30 is dropped without adding any points.
					if (pred.Frame >= 30)
					{
						attentionEffects_.RemoveAt(i);
						continue;
					}
				}
				if (pred.Mode == 1)
				{
					// `weight` eases from 0 toward 4096 as `BFrame` advances through `BLength`,
					// and it drives the position along the quadratic Bezier.
					int weight = Graph.Easing(0, 4096, pred.BLength, pred.BFrame, 0);
					num[] pos = Graph.BezierF(pred.X1, pred.Y1, pred.X2, pred.Y2, pred.X3, pred.Y3, weight, null);
					pred.X = pos[0];
					pred.Y = pos[1];
					pred.BFrame++;
					// When the flight is over, the points are applied through `AddAttention`. The
					// up and hop animations are started only if they are not already running.
					if (pred.BFrame > pred.BLength)
					{
						attentionEffects_.RemoveAt(i);
						pred.Car.AddAttention(pred.Points);
						if (attentionUpFrame_ == 0)
						{
							attentionUpFrame_ = 1;
						}
						if (attentionHopFrame_ == 0)
						{
							attentionHopFrame_ = 1;
						}
						PlaySe(7);
					}
				}
			}

			// シグナル
			if (signalMode_ != -1)
			{
				if (signalMode_ == 0)
				{
					if (++signalFrame_ >= 5)
					{
						signalMode_ = 1;
						signalFrame_ = 0;
						signalTime_ = 0;
					}
				}
				if (signalMode_ == 1)
				{
					// `signalTime_` grows by 40 per frame. `i1` and `i2` are the whole thousands
					// before and after the step, so a change between them marks crossing 1000,
					// 2000 or 3000.
					int i1 = signalTime_ / 1000;
					signalTime_ += 40;
					int i2 = signalTime_ / 1000;
					// `signalTime_` reaches 960 on the 24th countdown frame. The `skip` flag lets
					// at most one of events 404, 272 and 380 fire per pass, in that order, and
					// event 456 only if none of them fired.
					if (signalTime_ == (960))
					{
						bool skip = false;
						if (!apdat_.CheckAlreadyEvent(404) && !skip)
						{
							apdat_.ExecEvent(404, null, null);
							skip = true;
						}
						if (1 < players_.Length && !apdat_.CheckAlreadyEvent(272) && !skip)
						{
							apdat_.ExecEvent(272, null, null);
							skip = true;
						}
						if (!apdat_.CheckAlreadyEvent(380) && !skip)
						{
							foreach (Human player1 in players_)
							{
								if (player1 != null && player1.car_.nitro_ > 0)
								{
									// The event argument is always the first player's car name,
									// whichever player has nitro.
									apdat_.ExecEvent(380, players_[0].car_.name_, null);
									skip = true;
									break;
								}
							}
						}
						if (MyConfig.RACESKIP_ENABLE && !apdat_.CheckAlreadyEvent(456) && !skip && entry_.highRank_ == 0)
						{
							apdat_.ExecEvent(456, entry_.GetName(false, -1));
						}
					}
					// `i2` reaches 4 when `signalTime_` hits 4000, which is 100 frames into the
					// countdown. Then the race state starts, every human in `humans_[1]` begins
					// timing, and the game auto-saves.
					if (i2 == 4)
					{
						signalMode_ = 2;
						signalFrame_ = 0;
						ChangeState(2);
						for (int i = 0; i < apdat_.humans_[1].Size(); i++)
						{
							Human human = (Human)apdat_.humans_[1].ElementAt(i);
							human.measureTime_ = true;
						}
						PlaySe(12);
						apdat_.AutoSave();
					}
					else if (i1 != i2)
					{
						PlaySe(11);
					}
				}
				if (signalMode_ == 2)
				{
					// After the start, state 2 lasts `MODE_RESULT_RIVAL` frames before the signal
					// goes idle.
					if (++signalFrame_ >= MODE_RESULT_RIVAL)
					{
						signalMode_ = -1;
					}
				}
			}

			// 箱上昇
			for (int i = 0; i < caskets_.Count; i++)
			{
				CasketBox casket = caskets_[i];
				casket.Update();
			}

			// フォーカス切り替え
			if (state_ == 2 || state_ == 1)
			{
				// `f0` keeps the focus from before the key check, so a change can be detected.
				int f0 = focusIndex_;
				if (frameCount == 0)
				{
					if (barState_ == 2)
					{
						if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_LEFT))
						{
							// Adding `Length` before the modulo wraps left from index 0 to the
							// last player. With 3 players, 0 becomes 2.
							focusIndex_ = (focusIndex_ - 1 + players_.Length) % players_.Length;
						}
						else if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_RIGHT))
						{
							focusIndex_ = (focusIndex_ + 1) % players_.Length;
						}
					}
					// When focus changes, a player who has already finished gets their goal camera
					// reset to the start line. The cursor jumps to the new camera position, and
					// with more than one player the bar restarts with its slide direction toggled.
					if (f0 != focusIndex_)
					{
						if (players_[focusIndex_].goal_)
						{
							players_[focusIndex_].goalCamX_ = apdat_.mapRace_.startLinePoint_.GetX();
							players_[focusIndex_].goalCamY_ = apdat_.mapRace_.startLinePoint_.GetZ();
						}
						int[] pos1 = GetCameraPos();
						SetCursor(pos1[0], pos1[1]);
						focusGoal_ = false;
						focusGoalWait_ = 0;
						if (1 < players_.Length)
						{
							barState_ = 0;
							barMoveDir_ = (barMoveDir_ == 1) ? 0 : 1;
						}
					}
				}

				carInfoFrame_ = AppData.ClampMax(carInfoFrame_ + 1, int.MaxValue);
			}

			// カーソル
			if (state_ == 2 || state_ == 3)
			{
				RaceUpdate();
			}
			else if (state_ == 1)
			{
				// In state 1 the cursor eases from the recorded catch start toward the focused car
				// over `MODE_RESULT_RIVAL` frames. The catch start is recorded by mode 12.
				Human focusCar = null;
				focusCar = players_[focusIndex_];
				catchFrame_++;
				apdat_.save_.ints[4] = Graph.Easing(catchStartX_, (int)focusCar.x_, MODE_RESULT_RIVAL, catchFrame_, 80);
				apdat_.save_.ints[5] = Graph.Easing(catchStartY_, (int)focusCar.y_, MODE_RESULT_RIVAL, catchFrame_, 80);
				SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			}

			// パーツ破損時・「はい」
			if (retryMode_ != 0)
			{
				retryFrame_++;
				if (retryMode_ == 1)
				{
					// The wait grows with the retry cost. A cost of 10 gives 16 frames and a cost
					// of 30 gives 20. SE 7 plays 5 frames before the wait ends and the retry is
					// applied 5 frames after it.
					int waitTime = 16 + (((apdat_.GetRetryCost() / 10) - 1) * 2);
					if (retryFrame_ == waitTime - 5)
					{
						PlaySe(7);
					}
					if (retryFrame_ == waitTime + 5)
					{
						// The retry restores the state, refills every player's durability, spends
						// the medals and shows dialog 132. `showRetryButton_` is cleared so the
						// offer is not shown again.
						restore();
						for (int i = 0; i < players_.Length; i++)
						{
							players_[i].car_.durability_ = players_[i].car_.GetSpeck(0, true, true);
						}
						apdat_.SubMedal(apdat_.GetRetryCost(), MODE_SCENE_CHANGE, 4);
						apdat_.AutoSave();
						apdat_.ExecEvent(356);
						dialog_ = new SubForm(132);
						dialog_.entry_ = entry_;
						dialog_.circuit_ = circuit_;
						dialog_.team_ = apdat_.teamData_[entry_.racers_[0][0]];
						Push(dialog_);
						showRetryButton_ = false;
					}
					if (retryFrame_ >= waitTime + 5 + 10)
					{
						retryMode_ = 2;
						retryFrame_ = 0;
					}
				}
				else if (retryMode_ == 2)
				{
					// Five frames into `retryMode_` 2 the whole form is re-initialised with
					// `isRetry_` set, and this update ends at once.
					if (retryFrame_ >= 5)
					{
						isRetry_ = true;
						Init();
						return true;
					}
				}
			}

			// レースシーン
			else if (mode_ == 2)
			{
				modeFrame_++;
				// The cursor steps toward `camParam_[1]` by at most 2 per axis per frame. An
				// offset of (-7, 3) moves it by (-2, 2).
				int cx = camParam_[1][0] - apdat_.save_.ints[4];
				int cy = camParam_[1][1] - apdat_.save_.ints[5];
				if (cx == 0 && cy == 0)
				{
					if (++modeFrame_ >= 5)
					{
						NextMode();
					}
				}
				else
				{
					int mx = 0;
					int my = 0;
					if (cx < 0)
					{
						mx = AppData.ClampMin(-2, cx);
					}
					else if (cx > 0)
					{
						mx = AppData.ClampMax(2, cx);
					}
					if (cy < 0)
					{
						my = AppData.ClampMin(-2, cy);
					}
					else if (cy > 0)
					{
						my = AppData.ClampMax(2, cy);
					}
					SetCursor(apdat_.save_.ints[4] + mx, apdat_.save_.ints[5] + my);
				}
			}

			// オープニング（お客さん）
			else if (mode_ == 0)
			{
				modeFrame_++;
				if (modeFrame_ > 5)
				{
					NextMode();
				}
			}

			// オープニング（敵車チーム）
			else if (mode_ == 1)
			{
				modeFrame_++;
				if (modeFrame_ > 5)
				{
					NextMode();
				}
			}

			else if (mode_ == 16)
			{
				NextMode();
			}

			// 練習走行リザルト（＊最後の時間測定で一位だったら勝ち）
			else if (mode_ == MODE_RESULT_MATCH)
			{
				modeFrame_++;
				if (modeFrame_ == 5)
				{
					// Only own-team racers (team index 0) count toward `winTeamTime`. Column 6 is
					// compared as a time where lower is better, and `int.MaxValue` stands for "no
					// racer".
					int winTeamTime = int.MaxValue;
					for (int i = 0; i < racerInfo_.Length; i++)
					{
						if (racerInfo_[i][0] == 0 && racerInfo_[i][6] < winTeamTime)
						{
							winTeamTime = racerInfo_[i][6];
						}
					}
					int rivalTime = int.MaxValue;
					foreach (int[] rac in racerInfo_)
					{
						if (apdat_.teamData_[rac[0]].type_ == 1 && rac[6] < rivalTime)
						{
							rivalTime = rac[6];
						}
					}
					// The result is 1 only when the own team's best time is strictly lower, so a
					// tie or having no type 1 team loses.
					apdat_.save_.ints[81] = winTeamTime < rivalTime ? 1 : 0;
					apdat_.ProcessMatchRaceResult(entry_);
				}
				if (modeFrame_ > 5)
				{
					NextMode();
				}
			}

			// ライバルリザルト
			else if (mode_ == MODE_RESULT_RIVAL)
			{
				// The rival result uses the same comparison, except that rival teams are picked
				// with `Check(2L)` and the outcome goes to dialog 150 instead of the save data.
				modeFrame_++;
				if (modeFrame_ == 5)
				{
					int winTeamTime = int.MaxValue;
					for (int i = 0; i < racerInfo_.Length; i++)
					{
						if (racerInfo_[i][0] == 0 && racerInfo_[i][6] < winTeamTime)
						{
							winTeamTime = racerInfo_[i][6];
						}
					}
					int rivalTime = int.MaxValue;
					foreach (int[] rac in racerInfo_)
					{
						if (apdat_.teamData_[rac[0]].Check(2L) && rac[6] < rivalTime)
						{
							rivalTime = rac[6];
						}
					}
					SubForm dialog = new SubForm(150);
					dialog.entry_ = entry_;
					dialog.chara_ = apdat_.characters_[entry_.racers_[0][2]];
					dialog.value1_ = winTeamTime < rivalTime ? 1 : 0;
					Push(dialog);
				}
				if (modeFrame_ > 5)
				{
					NextMode();
				}
			}

			// 停められる
			else if (mode_ == 3)
			{
				// This is the fast-forward pattern used by several phases. An Enter pulse repeats
				// the frame step inside this one call until the phase ends. Here the phase ends
				// after `25 + windowSize_ * 2` frames.
				bool enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				do
				{
					modeFrame_++;
					if (modeFrame_ >= 25 + (windowSize_ * 2))
					{
						enter = false;
						NextMode();
					}
				} while (enter);
			}

			// 出走待ち
			else if (mode_ == MODE_WAIT)
			{
				modeFrame_++;
				if (modeFrame_ >= 40)
				{
					NextMode();
				}
			}

			// 予選
			else if (mode_ == 4)
			{
				// A non-null `dialog_` here means the qualifying dialog pushed at frame 9 has
				// returned. Its result becomes the last racer's time in column 3.
				if (dialog_ != null)
				{
					int[] rac = (int[])prelimRacers_.LastElement();
					rac[3] = dialog_.result_;
					dialog_ = null;
				}
				bool enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				do
				{
					modeFrame_++;
					// Racers are revealed in `racerInfo_` order, one every 20 frames. The newest
					// racer is flagged in column 4 until frame 10.
					if (modeFrame_ == 1)
					{
						int[] rac = racerInfo_[prelimRacers_.Size()];
						rac[4] = 1;
						prelimRacers_.AddElement(rac);
					}
					// For an own-team racer the update stops to push dialog 64, passing the
					// current leader's column 3 value once another racer is listed. The next
					// update continues at frame 10.
					if (modeFrame_ == 9)
					{
						int[] rac = (int[])prelimRacers_.LastElement();
						if (rac[0] == 0)
						{
							Human human = (Human)apdat_.allHumans_.ElementAt(rac[2]);
							dialog_ = new SubForm(64);
							dialog_.entry_ = entry_;
							dialog_.circuit_ = circuit_;
							dialog_.human_ = human;
							dialog_.arg3_ = -1;
							if (prelimRacers_.Size() > 1)
							{
								rac = (int[])prelimRacers_.FirstElement();
								dialog_.arg3_ = rac[3];
							}
							enter = false;
							return Push(dialog_);
						}
					}
					if (modeFrame_ == 10)
					{
						int[] rac = (int[])prelimRacers_.LastElement();
						rac[4] = 0;
					}
					// Bubble sort by column 3 in ascending order, so the lowest value is listed
					// first. Once every racer is listed the phase ends, and otherwise frame 20
					// loops back for the next racer.
					if (modeFrame_ == 10)
					{
						for (int i = 0; i < prelimRacers_.Size() - 1; i++)
						{
							for (int j = prelimRacers_.Size() - 1; j > i; j--)
							{
								int[] racers1 = (int[])prelimRacers_.ElementAt(j - 1);
								int[] racers2 = (int[])prelimRacers_.ElementAt(j);
								if (racers1[3] > racers2[3])
								{
									prelimRacers_.SetElementAt(racers2, j - 1);
									prelimRacers_.SetElementAt(racers1, j);
								}
							}
						}
						if (prelimRacers_.Size() == racerInfo_.Length)
						{
							enter = false;
							NextMode();
						}
					}
					if (modeFrame_ == 20 && prelimRacers_.Size() < racerInfo_.Length)
					{
						modeFrame_ = 0;
					}
				} while (enter);
			}

			// 機材回収
			else if (mode_ == 5)
			{
				modeFrame_++;
				// Either Enter or soft label 1 ends the equipment phase.
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(1))
				{
					NextMode();
				}
			}

			// 迎えに行く
			else if (mode_ == 12)
			{
				// The cursor moves toward `camParam_[2]` by at most 2 per axis. On arrival its
				// position is stored as the start point for the state 1 easing.
				int gx = camParam_[2][0] - apdat_.save_.ints[4];
				int gy = camParam_[2][1] - apdat_.save_.ints[5];
				if (gx == 0 && gy == 0)
				{
					catchStartX_ = apdat_.save_.ints[4];
					catchStartY_ = apdat_.save_.ints[5];
					catchFrame_ = 0;
					NextMode();
				}
				else
				{
					int mx = 0;
					int my = 0;
					if (gx < 0)
					{
						mx = AppData.ClampMin(-2, gx);
					}
					else if (gx > 0)
					{
						mx = AppData.ClampMax(2, gx);
					}
					if (gy < 0)
					{
						my = AppData.ClampMin(-2, gy);
					}
					else if (gy > 0)
					{
						my = AppData.ClampMax(2, gy);
					}
					SetCursor(apdat_.save_.ints[4] + mx, apdat_.save_.ints[5] + my);
				}
				for (int i = 0; i < apdat_.humans_[1].Size(); i++)
				{
					Human human = (Human)apdat_.humans_[1].ElementAt(i);
					int[] grid1 = apdat_.mapRace_.grids_[human.grid_];
					int[] center1 = apdat_.GetCellCenter(grid1[0], grid1[1]);
					num dx1 = center1[0] - human.x_;
					num dy1 = center1[1] - human.y_;
					num adx1 = java.lang.JMath.Abs(dx1);
					num ady1 = java.lang.JMath.Abs(dy1);
					// Each human is steered toward the centre of its grid cell. The speed is a
					// fifth of the gap, clamped to 1..2.5 horizontally and 0.5..1.25 vertically,
					// and never more than the gap itself. For example, a gap of 20 gives 2.5 and a
					// gap of 0.6 gives 0.6. On an axis with no gap, the previous velocity is kept.
					num ax1 = AppData.ClampMax(AppData.Clamp(adx1 / 5, 1, 2.5f), adx1);
					num ay1 = AppData.ClampMax(AppData.Clamp(ady1 / 5, 0.5f, 1.25f), ady1);
					if (dx1 < 0)
					{
						human.vx_ = -ax1;
					}
					else if (dx1 > 0)
					{
						human.vx_ = ax1;
					}
					if (dy1 < 0)
					{
						human.vy_ = -ay1;
					}
					else if (dy1 > 0)
					{
						human.vy_ = ay1;
					}
					human.Move(1);
					human.Update(0);
					human.RecordPosition();
				}
			}

			// 宣伝効果
			else if (mode_ == 10)
			{
				bool zero = true;
				for (int i = 0; i < publicity_.Length; i++)
				{
					if (publicity_[i] > 0)
					{
						zero = false;
					}
				}
				bool enter = false;
				if (!zero)
				{
					enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				}
				do
				{
					modeFrame_++;
					if (modeFrame_ >= 10)
					{
						for (int i = 0; i < publicity_.Length; i++)
						{
							// Publicity is paid out 1 per step, 2 above 50, or 3 above 100, and
							// never more than what remains.
							int diff = 1;
							if (publicity_[i] > 100)
							{
								diff = 3;
							}
							else if (publicity_[i] > 50)
							{
								diff = 2;
							}
							// IDs below 1000 refer to characters. Larger IDs refer to the sponsor
							// at `id % 1000`.
							int id = ((int2)audiences_.ElementAt(i)).IntValue();
							if (id < 1000)
							{
								Character character = apdat_.characters_[id];
								diff = AppData.ClampMax(diff, publicity_[i]);
								publicity_[i] -= diff;
								character.fanGauge_ += diff;
								// An overflowing fan gauge wraps with the modulo, raises the
								// character's fans and may award a gift. When the character fails
								// `Check(128L)` and has fans, the rest of this audience's
								// publicity and the gauge are cleared.
								while (character.fanGauge_ > character.GetFanGaugeMax())
								{
									character.fanGauge_ %= character.GetFanGaugeMax();
									character.FanUp();
									DataPack gift = character.RandomGift();
									if (gift != null)
									{
										audienceGifts_[i].Add(gift);
										apdat_.audienceGifts_.Add(new object[] { character.id_, gift });
										PlaySe(7);
									}
									character.totalGift_++;
									if (!character.fansComplete_ && character.fans_ >= character.GetFansMax())
									{
										character.fansComplete_ = true;
										if (character.fanScript_.Length > 0)
										{
											apdat_.ExecuteScript(character.fanScript_, true, entry_.GetName(), null);
										}
									}
									if (!character.Check(128L) && character.fans_ > 0)
									{
										publicity_[i] = 0;
										character.fanGauge_ = 0;
									}
								}
							}
							else
							{
								id %= 1000;
								SponsorData sponsor = apdat_.sponsorData_[id];
								// A sponsor whose satisfaction is at its maximum absorbs 10 per
								// step. Event 241 fires only once and stops any fast-forward.
								if (sponsor.satisfaction_ >= sponsor.GetSatisfactionMax())
								{
									diff = 10;
								}
								diff = AppData.ClampMax(diff, publicity_[i]);
								publicity_[i] -= diff;
								sponsor.attention_ += diff;
								sponsor.satisfaction_ += diff;
								if (sponsor.satisfaction_ >= sponsor.GetSatisfactionMax() && !apdat_.CheckAlreadyEvent(241))
								{
									apdat_.ExecEvent(241, LT(sponsor.name_));
									enter = false;
								}
							}
						}
					}
					zero = true;
					for (int i = 0; i < publicity_.Length; i++)
					{
						if (publicity_[i] > 0)
						{
							zero = false;
						}
					}
					if (zero)
					{
						enter = false;
					}
					// The phase ends only on a separate Enter pulse once all publicity has been
					// paid out.
					if (zero && canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
					{
						NextMode();
					}
				} while (enter);
			}

			// 経験値
			else if (mode_ == 11)
			{
				// A pending `dialog_` ends the experience phase at once.
				if (dialog_ != null)
				{
					dialog_ = null;
					NextMode();
					return true;
				}
				bool zero = true;
				for (int i = 0; i < experience_.Length; i++)
				{
					if (experience_[i] > 0)
					{
						zero = false;
					}
				}
				if (expAnalyzeMode_ == 1)
				{
					expAnalyzeFrame_++;
					if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
					{
						// During the analyzer display, the first Enter jumps to frame 32. A later
						// Enter closes it and fires event 368 once.
						if (expAnalyzeFrame_ < 32)
						{
							expAnalyzeFrame_ = 32;
						}
						else
						{
							expAnalyzeMode_ = 0;
							if (!apdat_.CheckAlreadyEvent(368))
							{
								apdat_.ExecEvent(368, expAnalyzer_.omit_ + "\t" + apdat_.skillData_[115].name_);
							}
						}
					}
				}
				else
				{
					bool enter = false;
					if (!zero)
					{
						enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
					}
					do
					{
						modeFrame_++;
						if (modeFrame_ >= 10)
						{
							for (int i = 0; i < experience_.Length; i++)
							{
								if (experience_[i] <= 0)
								{
									continue;
								}
								int diff = 1;
								// Experience is paid out at a twentieth of what remains, but at
								// least 1. For example, 250 gives 12 per step.
								diff = AppData.ClampMin(experience_[i] / 20, 1);
								int[] info = (int[])expList_.ElementAt(i);
								if (info[0] == 0)
								{
									Character character = apdat_.characters_[info[1]];
									int nextExp = character.GetNextExp();
									// A `GetNextExp` of -1 is treated as the maximum level. All
									// remaining experience is drained at once and nothing is
									// added.
									if (nextExp == -1)
									{
										diff = experience_[i];
									}
									diff = AppData.ClampMax(diff, experience_[i]);
									experience_[i] -= diff;
									if (nextExp != -1)
									{
										character.exp_ += diff;
										// Leftover experience carries across levels, and each
										// level-up is counted per slot in `lvupList_`.
										while (nextExp <= character.exp_)
										{
											character.exp_ -= nextExp;
											character.level_++;
											nextExp = character.GetNextExp();
											PlaySe(7);
											lvupList_[i]++;
											if (nextExp == -1)
											{
												character.exp_ = 0;
												break;
											}
										}
									}
								}
							}
						}
						zero = true;
						for (int i = 0; i < experience_.Length; i++)
						{
							if (experience_[i] > 0)
							{
								zero = false;
							}
						}
						// When all experience is paid out, the level-ups are gathered as pairs of
						// character and count for dialog 41. The counters are zeroed so the dialog
						// is pushed only once, and with no level-ups an Enter ends the phase.
						if (zero)
						{
							enter = false;
							List<int[]> finalLvups = null;
							for (int i = 0; i < lvupList_.Length; i++)
							{
								if (lvupList_[i] <= 0)
								{
									continue;
								}
								if (finalLvups == null)
								{
									finalLvups = new List<int[]>();
								}
								int[] info = (int[])expList_.ElementAt(i);
								finalLvups.Add(new int[] { info[1], lvupList_[i] });
								lvupList_[i] = 0;
							}
							if (finalLvups != null)
							{
								if (finalLvups.Count > 0)
								{
									SubForm dialog = new SubForm(41);
									dialog.ary1_ = new Vector();
									foreach (int[] ary in finalLvups)
									{
										dialog.ary1_.Add(ary);
									}
									Push(dialog);
								}
							}
							else if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
							{
								NextMode();
							}
						}
					} while (enter);
				}
			}

			// 賞金受け取り
			else if (mode_ == 7)
			{
				// On Enter, each own-team racer's column 8 amount is reported, added as money,
				// added to the character's prize total and added to `save_.lngs[2]`.
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				{
					for (int i = 0; i < racerInfo_.Length; i++)
					{
						if (racerInfo_[i][0] == 0)
						{
							apdat_.AddReport(0, 0, racerInfo_[i][8]);
							apdat_.AddMoney(racerInfo_[i][8], true);
							apdat_.characters_[racerInfo_[i][1]].prizeTotal_ += racerInfo_[i][8];
							apdat_.save_.lngs[2] += racerInfo_[i][8];
						}
					}
					NextMode();
				}
			}

			// 賞金
			else if (mode_ == 6)
			{
				// Here `zero` acts as the fast-forward flag. Racers are revealed one every 10
				// frames, and an Enter before the reveal ends shows them all within this call.
				bool zero = false;
				if (modeFrame_ < 10)
				{
					zero = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				}
				do
				{
					modeFrame_++;
					if (modeFrame_ == 1)
					{
						int[] rac = racerInfo_[resultRacers_.Size()];
						resultRacers_.AddElement(rac);
					}
					if (modeFrame_ == 10 && resultRacers_.Size() < racerInfo_.Length)
					{
						modeFrame_ = 0;
					}
					if (modeFrame_ > 10)
					{
						zero = false;
						if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
						{
							NextMode();
						}
					}
				} while (zero);
			}

			// 免許取得
			else if (mode_ == MODE_RESULT_LICENSE)
			{
				LicenseData license = entry_.GetLicense();
				bool pass = false;
				Human passCar = null;
				// A player passes the licence with a positive goal time at or under `passTime_`.
				// When several players pass, the last one in `players_` is recorded.
				for (int i = 0; i < players_.Length; i++)
				{
					int time = players_[i].goalTime_;
					if (0 < time && time <= license.passTime_)
					{
						passCar = players_[i];
						pass = true;
					}
				}
				if (pass)
				{
					apdat_.history_.License(license, passCar.car_, passCar.driver_);
					SubForm dialog = new SubForm(148);
					dialog.license_ = license;
					Push(dialog);
				}
				else
				{
					apdat_.ExecEvent(359, entry_.GetName() + "\t" + license.name_);
				}
				NextMode();
			}

			// 順位
			else if (mode_ == 8)
			{
				bool zero = true;
				for (int i = 0; i < resultTeams_.Size(); i++)
				{
					int[] team1 = (int[])resultTeams_.ElementAt(i);
					if (team1[3] > 0)
					{
						zero = false;
					}
				}
				bool enter = false;
				if (!zero)
				{
					enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				}
				do
				{
					modeFrame_++;
					// From frame 10, each team moves one unit from column 3 to column 4 per frame.
					// Resetting to frame 9 keeps this ticking every frame, and once nothing is
					// left the frame climbs to 20 and the phase ends.
					if (!zero && modeFrame_ >= 10)
					{
						for (int i = 0; i < resultTeams_.Size(); i++)
						{
							int[] team1 = (int[])resultTeams_.ElementAt(i);
							if (team1[3] <= 0)
							{
								continue;
							}
							team1[4]++;
							team1[3]--;
						}
						modeFrame_ = 9;
					}
					if (modeFrame_ >= 20)
					{
						NextMode();
						enter = false;
					}
					if (enter)
					{
						zero = true;
						for (int i = 0; i < resultTeams_.Size(); i++)
						{
							int[] team1 = (int[])resultTeams_.ElementAt(i);
							if (team1[3] > 0)
							{
								zero = false;
							}
						}
					}
				} while (enter);
			}

			// 順位
			else if (mode_ == 9)
			{
				bool enter = false;
				if (resultTeams_.Size() < teamInfo_.Length)
				{
					enter = canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER);
				}
				do
				{
					modeFrame_++;
					if (modeFrame_ < 100)
					{
						// The first frames remove any listed teams one per frame. Frame 5 then
						// bubble-sorts `teamInfo_` in ascending order of column 7 and jumps to
						// frame 100.
						if (modeFrame_ == 1 && resultTeams_.Size() > 0)
						{
							resultTeams_.RemoveElementAt(resultTeams_.Size() - 1);
							modeFrame_ = 0;
						}
						if (modeFrame_ == 5)
						{
							for (int i = 0; i < teamInfo_.Length - 1; i++)
							{
								for (int j = teamInfo_.Length - 1; j > i; j--)
								{
									if (teamInfo_[j - 1][7] > teamInfo_[j][7])
									{
										int[] t = teamInfo_[j];
										teamInfo_[j] = teamInfo_[j - 1];
										teamInfo_[j - 1] = t;
									}
								}
							}
							modeFrame_ = 100;
						}
					}
					else
					{
						// From frame 100, one team is listed every frame, in sorted order.
						if (modeFrame_ == 101 && resultTeams_.Size() < teamInfo_.Length)
						{
							int[] team1 = teamInfo_[resultTeams_.Size()];
							resultTeams_.AddElement(team1);
							modeFrame_ = 100;
						}
						if (resultTeams_.Size() >= teamInfo_.Length)
						{
							enter = false;
							if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
							{
								// The first Enter on the final circuit of a type 1 or 7 entry,
								// when the own team is not first in `record_.temas_`, fires event
								// 165 with the rank. `gpResultComment_` makes the next Enter
								// advance.
								if (!gpResultComment_)
								{
									int my = -1;
									for (int i = 0; i < entry_.record_.temas_.Length; i++)
									{
										if (entry_.record_.temas_[i][0] == 0)
										{
											my = i;
											break;
										}
									}
									if ((entry_.type_ == 1 || entry_.type_ == 7) && entry_.nextCircuit_ == entry_.circuits_.Length - 1 && my != 0)
									{
										apdat_.ExecEvent(165, LT(entry_.GetName()) + "\t" + (my + 1));
									}
									else
									{
										NextMode();
									}
									gpResultComment_ = true;
								}
								else
								{
									NextMode();
								}
							}
						}
					}
				} while (enter);
			}

			// やり直し
			else if (mode_ == MODE_RETRY)
			{
				dialog_ = new SubForm(20);
				dialog_.entry_ = entry_;
				Push(dialog_);
				NextMode();
			}
			if (controlTower_.Size() > 0)
			{
				// Only the head of the queue ages. With its counter starting at 0, the
				// post-increment removes it on the 14th frame.
				int[] t = (int[])controlTower_.FirstElement();
				if (t[0]++ > 12)
				{
					controlTower_.RemoveElementAt(0);
				}
			}
			if (state_ == 2)
			{
				// In state 2 the soft labels are set on every update from the per-state table.
				SetSoftLabel(AppData.softLabels_[softLabels_[state_][0]], AppData.softLabels_[softLabels_[state_][1]]);
			}
			return true;
		}
	}
}
