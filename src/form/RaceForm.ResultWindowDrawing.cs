/*
 * Draws the result window that RaceForm shows in states 0 and 3, and handles the form's state
 * changes and teardown. DrawWindow takes a title, a column header and a row source from mode_ and
 * state_, lays out rows 16 pixels apart, and queues sprite effects that are drawn after all rows.
 * It then adds the blinking cursor, the retry button and a fade. ChangeState resets per-state
 * counters and compares the new state with state_ before assigning it. SetStateSoftLabel and
 * Resume map the state to soft-key labels. Finish disposes the race resources held in apdat_ and
 * nulls each reference.
 */
using java.util;
using java.lang;
using kairo.unity.ui;
using game;
using data;

namespace form
{
	public partial class RaceForm : MyFormBase
	{
		public const int BOTTOM_INFO_BAR = 34;
		public const int MODE_SIGNAL = 13;
		public const int MODE_CELEMONY = 14;
		public const int MODE_WCHAMPCELEMONY = 15;
		public const int MODE_WAIT = 18;
		public const int MODE_RESULT_RIVAL = 20;
		public const int MODE_RESULT_FAME = 23;

		public int state_;
		int frame_;

		public EntryData entry_;
		public CircuitData circuit_;

		public int mode_;
		public int modeFrame_;

		public int[][] teamInfo_;
		public Vector prelimRacers_;
		public Vector resultRacers_;
		public Vector resultTeams_;

		public int signalMode_;
		public int signalFrame_;
		public int signalTime_;

		public int carInfoFrame_;

		public game.map.AudienceManager audienceMan_;

		/// <summary>
		/// Per-row gains shown as +n in the fan mode, indexed by row slot; the cursor appears only
		/// once no entry is positive.
		/// </summary>
		int[] publicity_;

		Vector expList_;
		/// <summary>
		/// Per-row level-up counts for the experience mode; a positive entry replaces that row's +n
		/// text with a level-up burst.
		/// </summary>
		int[] lvupList_;
		int[] experience_;
		/// <summary>
		/// Per-row frame counters for the level-up burst, advanced on every draw while the row has
		/// a level-up.
		/// </summary>
		int[] levelupFrame_;

		data.Character expAnalyzer_;
		int expAnalyzeFrame_;
		int expAnalyzeMode_;

		Vector audiences_;
		System.Collections.Generic.List<DataPack>[] audienceGifts_;
		/// <summary>
		/// Per-row counters; slot 0 counts draws since the row's latest gift was shown, so the gift
		/// sound and burst fire only while it is 0.
		/// </summary>
		int[][] audienceParam_;

		/// <summary>
		/// Number of row slots the window is sized for; DrawWindow pads the row list to at least
		/// this many stripes and derives the full window height from it.
		/// </summary>
		int windowSize_;
		bool showRetryButton_ = true;
		/// <summary>
		/// 0 means no retry transition, and only then are touch region 4 and the cursor handled. 1
		/// animates the retry button with retryFrame_. 2 holds the button at frame 99 and fades the
		/// screen to black.
		/// </summary>
		int retryMode_;
		int retryFrame_;


		kairo.unity.graphics.Offscreen offScreen_;
		/// <summary>
		/// -1 means nothing to restore; any other value is written back to save_.ints[24] by
		/// Finish.
		/// </summary>
		int backupOpenRace_ = -1;


		public bool championshipCelemony_;

		//ソフトキーに表示する文字
		static readonly int[][] softLabels_ = {
			new int[] {1, 0},
			null,
			new int[] {8, 7},
			new int[] {8, 24},
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			new int[] {8, 24},
			new int[] {1, 24},
			null,
			new int[] {3, 24},
			null,
			null,
			null,
			null
		};

		//同時に描写するレイヤー
		public static readonly int[] MODEFLAG = {
			0,
			0,
			0,
			1,
			0,
			0,
			1,
			1,
			1,
			1,
			1,
			1,
			0,
			1,
			0,
			1,
			1,
			1,
			0,
			// 19リトライ, 20〜23ライバル・対戦・ライセンス・名声の結果(モードは23まで)
			0, 1, 1, 1, 1
		};

		//ウインドウを描写
		public void DrawWindow(Graphics g)
		{
			// Only states 0 and 3 draw anything; state 3 switches the title and rows to the final
			// race result.
			if (state_ == 0 || state_ == 3)
			{
				//レース表示
				SetCenterOrigin(g, 240, 240);
				
				// MODEFLAG needs an entry for every mode_ value, or this lookup throws.
				if (MODEFLAG[mode_] == 1)
				{
					g.SetRenderMode(1, 165, 90);
					
					// mf drives the opening animation and flag gates headers and rows. Mode 3
					// starts opening after 10 frames and shows content from frame 33. Every other
					// mode uses mf 100, which makes the requested height far exceed wx, so the
					// window opens fully at once.
					int mf = 0;
					bool flag = false;

					if (mode_ == 3)
					{
						if (modeFrame_ > 10)
							mf = modeFrame_ - 10;
						
						if (modeFrame_ >= 33)
							flag = true;
					}
					else
					{
						mf = 100;
						flag = true;
					}

					// Full height shrinks 16 pixels per slot below 10: windowSize_ 10 gives 216
					// and 8 gives 184. oy then centres the window in 240, e.g. (240-184)/2 = 28.
					int wx = 216;
					wx -= ((10 - windowSize_) * 16);

					int ox = 10;
					int oy = 12;
					int ww = 220;
					// Requested height grows 10 pixels per mf step and goes through ClampMax with
					// wx as the limit; at mode 3 frame 20, mf is 10 and the request is 130.
					int wy = main.AppData.ClampMax(30 + mf * 10, wx);
					oy = ((240 - wx) / 2);


					// cx and cy are the first row's origin, 40 pixels below the window top, and ex
					// is the row width. fy is the revealed content height, which reduces to mf*10
					// - 24 once oy cancels out.
					int cx = ox + 8;
					int cy = oy + 40;
					int ex = ww - 16;
					int sy = oy + wy - cy - 8;
					int fy = oy + (24 + mf * 10) - cy - 8;

					// Three one-pixel outlines and a fill, each inset one pixel further; each
					// guard skips a rectangle whose height would be negative while the window is
					// still very short.
					g.SetColor(Graphics.GetColorOfRGB(108, 108, 108));
					if (wy - 1 >= 0)
						g.DrawRect(ox, oy, ww - 1, wy - 1);

					g.SetColor(Graphics.GetColorOfRGB(0, 204, 204));
					if (wy - 2 - 1 >= 0)
						g.DrawRect(ox+1, oy+1, ww - 2 - 1, wy - 2 - 1);

					g.SetColor(Graphics.GetColorOfRGB(0, 153, 204));
					if(wy - 4 - 1 >= 0)
						g.DrawRect(ox+2, oy+2, ww - 4 - 1, wy - 4 - 1);

					g.SetColor(Graphics.GetColorOfRGB(51, 102, 153));
					if(wy - 6 > 0)
						g.FillRect(ox+3, oy+3, ww - 6, wy - 6);

					g.SetRenderMode(0, 255, 0);

					apdat_.resRace_.DrawSeb(g, 120, oy + 4, MODE_SIGNAL);

					// The title and column headers depend on the mode: 8 and 9 show team points,
					// 10 fans, 11 experience, and any other mode the race or qualifying result.
					if (mode_ == 8 || mode_ == 9)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(LT("<0> 年間ﾎﾟｲﾝﾄ順位", entry_.GetName(false, -1)), 120,
							oy + 24 - MODE_WCHAMPCELEMONY, 2);

						if (flag)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
							g.DrawStringBold(LT("ﾁｰﾑ名"), cx + 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51));

							g.DrawStringBold(LT("獲得ﾎﾟｲﾝﾄ"), cx + ex - 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51), 4);
						}
					}
					else if (mode_ == 10)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(LT("ファンの獲得"), 120, oy + 24 - MODE_WCHAMPCELEMONY, 2);

						if (flag)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
							g.DrawStringBold(LT("名前"), cx + 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51));

							g.DrawStringBold(LT("人気"), cx + ex - 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51), 4);
						}
					}
					else if(mode_ == 11)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(LT("経験値の取得"), 120, oy + 24 - MODE_WCHAMPCELEMONY, 2);

						if(flag)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
							g.DrawStringBold(LT("名前"), cx + 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51));

							g.DrawStringBold(LT("経験値"), cx + ex - 10, cy - 9, 
								Graphics.GetColorOfRGB(0, 51, 51), 4);
						}
					}
					else
					{
						Font font = g.GetFont(null);
						var cir = "";

						// Multi-circuit entries get a round number prefix; nextCircuit_ is
						// zero-based, so a value of 1 prints R2.
						if (entry_.circuits_.Length > 1)
						{
							cir = "R" + (entry_.nextCircuit_ + 1) + " ";
						}

						var s = entry_.GetName(false, -1);
						if (entry_.type_ == 1
							|| entry_.type_ == 7)
						{
							s = circuit_.name_;
						}

						// Title choice: the final result in state 3, the bare entry name for entry
						// type 4, otherwise qualifying.
						if (state_ == 3)
						{
							cir += LT("<0> 決勝ﾚｰｽ結果", circuit_.name_);
						}
						else if (entry_.type_ == 4)
						{
							cir += LT("<0>", entry_.GetName(false, -1));
						}
						else
						{
							cir += LT("<0> 公式予選", circuit_.name_); //予選リザルト
						}

						if (En()) g.PushFont(10);
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
						g.DrawString(cir, 127, oy + 24 - MODE_WCHAMPCELEMONY + (En()?1:0), 2);
							
						// The circuit icon sits 20 pixels left of the title, which is centred at
						// 127, using the width that font measures.
						apdat_.DrawCircuitIcon(g, 127 - 
							font.StringWidth(cir) / 2 - MODE_RESULT_RIVAL, oy + 24 - MODE_WCHAMPCELEMONY, entry_, circuit_, false);

						if (En()) g.PopFont();

						if (flag)
						{ 
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
							g.DrawStringBold(LT("出場者"), cx + 10, cy - 9,
								Graphics.GetColorOfRGB(0, 51, 51));

							// Entry type 4 gets no value column; mode 7 labels the column as prize
							// money instead of time.
							if (entry_.type_ != 4) { 
								if (mode_ == 7)
								{
									g.DrawStringBold(LT("賞金"), cx + ex - 10, cy - 9,
										Graphics.GetColorOfRGB(0, 51, 51), 4);
								}
								else
								{
									g.DrawStringBold(LT("ﾀｲﾑ"), cx + ex - 10, cy - 9, 
										Graphics.GetColorOfRGB(0, 51, 51), 4);
								}
							}
						}
					}

					// The row source follows the same mode split as the title, with prelimRacers_
					// as the default.
					var list = prelimRacers_;
					if (mode_ == 10)
					{
						list = audiences_;
					}
					else if (mode_ == 11)
					{
						list = expList_;
					}
					else if (mode_ == 8 || mode_ == 9)
					{
						list = resultTeams_;
					}
					else if (state_ == 3)
					{
						list = resultRacers_;
					}

					// size is the larger of windowSize_ and the list length, so short lists still
					// fill the window with empty stripes.
					var size = windowSize_;
					if (size < list.Size())
						size = list.Size();

					var drawCeremony = false;

					System.Collections.Generic.List<int[]> drawGift = null;

					for (var i = 0; i < size; i++)
					{
						// deltaY is how far the revealed height reaches past row i's bottom edge,
						// i.e. fy - 21 - i*16; the stripe appears only once it is non-negative.
						var yy = cy + 7 + i * 16;
						var deltaY = cy + fy - (yy - 2 + 16);
						if (deltaY >= 0)
						{
							g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
							g.SetRenderMode(1, 128, 128);

							// barLen comes from Graph.Easing over the range 0 to ex-9, with
							// deltaY+40 as the position, so stripe length follows how far the
							// window has opened past the row.
							var barLen = kairo.unity.graph.Graph.Easing(0, ex - 2 - 7, 80, deltaY + 40, 0);

							if (barLen > 0)
							{
								// Even rows grow from the left edge and odd rows from the right
								// edge.
								if (i % 2 == 0)
								{
									g.FillRect(cx + 1 + 7, yy + 1, barLen, 14);
								}
								else
								{
									g.FillRect(cx + 1 + 7 + (ex - 2 - 7) - barLen, yy + 1, barLen, 14);
								}
							}

							g.SetRenderMode(0, 255, 0);
						}

						var sx2 = cx + ex - 10;

						// In fan mode the last slot also carries the audience total, whether or
						// not a list entry occupies it.
						if (mode_ == 10 && i == size - 1)
						{
							g.SetColor(Graphics.GetColorOfRGB(0, 60, 100));
							g.DrawString(MyFormBase.LT("観客動員数"), cx + 30, yy + 2);

							g.DrawString(MyFormBase.LT("<0>人", main.AppData.CommaSeparate(audienceMan_.audienceTotal_)),
								sx2, yy + 2, 4);
						}

						// Slots past the end of the list, or drawn before flag is set, keep only
						// their stripe.
						if (i >= list.Size() || !flag)
						{
							continue;
						}

						if(mode_ == 10)
						{
							// Fan entries are boxed integers. Values below 1000 index characters_;
							// 1000 and above index sponsorData_ after %1000, so 1003 selects
							// sponsor 3.
							var index = ((java.lang.JInteger)list.ElementAt(i)).IntValue();

							apdat_.resRace_.DrawSeb(g, 26, yy, 11, i % 2);

							if (index < 1000)
							{
								var resi = apdat_.characters_[index];

								g.PushClip(0, yy, view_.GetGameWidth(), 15);

								apdat_.DrawResident(g, cx + MODE_WAIT, yy + MODE_CELEMONY, 1, 0, resi);

								g.PopClip();

								yy += 1;

								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawText(resi.name_, cx + 30, yy, 48);

								var resx = sx2 - 56;
								// Gauge fill is per mille of the maximum, so fanGauge_ 30 of 120
								// gives 250. A resident without flag 128 but with fans shows a
								// full gauge and sprite 53.
								var frame = resi.fanGauge_ * 1000 / resi.GetFanGaugeMax();

								var resx2 = sx2;

								if (resi.Check(128L))
								{
									apdat_.DrawFans(g, resx - 2, yy + 1, resi, resi.fans_);
								}
								else if (resi.fans_ > 0)
								{
									frame = 1000;
									apdat_.resCom_.DrawSeb(g, resx2, yy + 13, 53);
								}
								// Only the most recent gift is drawn; an opt_[1] of 1 selects
								// image 2.
								if (audienceGifts_[i].Count > 0)
								{
									var gift = audienceGifts_[i][audienceGifts_[i].Count-1];
									var giftImgNo = 0;
									if (1 < gift.opt_.Length && gift.opt_[1] == 1)
									{
										giftImgNo = 2;
									}
									apdat_.resCom_.DrawSeb(g, resx2, yy + 10, 117, giftImgNo);

									// The sound and burst are queued only while the counter is 0,
									// and the counter then advances on every draw, so each gift
									// triggers them once.
									if (audienceParam_[i][0] == 0)
									{
										if (drawGift == null)
										{
											drawGift = new System.Collections.Generic.List<int[]>();
										}
										// Each queued effect holds kind, x, y, sprite and frame;
										// all are drawn after the row loop, so they overlap later
										// rows.
										drawGift.Add(new int[]{0, resx2, yy + 6, 83, audienceParam_[i][0]});
										PlaySe(7, null);
									}

									audienceParam_[i][0]++;
								}

								apdat_.resGame_.DrawSeb(g, resx, yy + 1, 121);
								apdat_.DrawSeb(g, resx, yy + 1, apdat_.resGame_.seb[121],
									apdat_.resGame_.img, 1, frame, 1000);
							}
							else
							{
								index %= 1000;

								var mo = apdat_.sponsorData_[index];

								g.PushMatrix(Matrix.ScaleTemporary(0.87f, 0.87f, 0, 0));
								apdat_.resCom_.DrawSebAnchor(g, cx + MODE_WAIT, yy, 8, mo.icon_, 2);
								g.PopMatrix();

								yy += 1;

								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawText(mo.name_, cx + 30, yy, 105);

								// The sponsor gauge shows satisfaction per mille of its maximum,
								// and sprite 48 is added once satisfaction reaches the maximum.
								apdat_.resCom_.DrawSeb(g, sx2 - 56, yy + 1, 66);
								apdat_.DrawSeb(g, sx2 - 56, yy + 1, apdat_.resCom_.seb[66], 
									apdat_.resCom_.img, 1, mo.satisfaction_ * 1000 / mo.GetSatisfactionMax(), 1000);

								if (mo.satisfaction_ >= mo.GetSatisfactionMax())
								{
									apdat_.resCom_.DrawSeb(g, sx2 - 56, yy + 1, 48);
								}
							}

							if (publicity_[i] > 0)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
								g.DrawString("+" + publicity_[i], sx2 - 23, yy);
							}
						}
						else if(mode_ == 11)
						{
							// Experience entries are int arrays whose slot 1 indexes characters_.
							var lvpair = (int[])list.ElementAt(i);
							var chara = apdat_.characters_[lvpair[1]];

							apdat_.resRace_.DrawSeb(g, 26, yy, 11, i % 2);

							g.PushClip(0, yy, view_.GetGameWidth(), 15);
							apdat_.DrawChara(g, cx + MODE_WAIT, yy + MODE_CELEMONY, 
								0, 2, chara, 0, -1);
							g.PopClip();

							yy++;
							g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
							g.DrawText(chara.name_, cx + 30, yy, 65);

							// The gauge shows exp_ against GetNextExp, with the level icon and
							// number drawn to its left.
							var lvNumbers = chara.GetNextExp();
							var drawx = sx2 - 56;

							apdat_.resCom_.DrawSebAnchor(g, drawx - 5 - 16 - 1, yy + 1, 50, 0, 4);
							apdat_.DrawNumImage(g, 80, chara.level_, drawx - 5, yy + 1,
								0, 4);

							apdat_.DrawSebGauge(g, drawx, yy + 2, 32, 65, chara.exp_,
								lvNumbers, 0, 3);

							if (lvupList_[i] > 0)
							{
								// The burst is queued only while levelupFrame_ is below sprite
								// 83's frame count, so it plays once.
								if (levelupFrame_[i] < apdat_.resCom_.seb[83].GetMaxFrame())
								{
									if (drawGift == null)
									{
										drawGift = new System.Collections.Generic.List<int[]>();
									}
									drawGift.Add(new int[] { 0, drawx - 10, yy + 6, 83, levelupFrame_[i] });
								}

								levelupFrame_[i]++;
							}
							else if (experience_[i] > 0)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
								g.DrawString("+" + experience_[i], sx2 - 23, yy);
							}
						}
						else
						{
							// Result rows are int arrays. Slot 0 is the team and 1 the character;
							// slot 2 is the character for team rows, with -1 meaning none. Mode 8
							// shows slot 4 and a +n from slot 3. Elsewhere slot 4 equal to 1 marks
							// a running racer, and slots 3 and 5 are times. Slot 6 is shown in
							// mode 9 and slot 8 as prize money in mode 7.
							int[] resultRacer = (int[])list.ElementAt(i);

							var isTeamResult = mode_ == 8 || mode_ == 9;

							TeamData team;

							if (isTeamResult)
							{
								team = apdat_.teamData_[resultRacer[0]];
							}
							else
							{
								team = apdat_.teamData_[resultRacer[0]];
							}

							// Team id 0 gets stripe style 2 and a blue name; other rows alternate
							// styles 0 and 1.
							var typeEntry = i % 2;
							if (team.id_ == 0)
							{
								typeEntry = 2;
							}
							apdat_.resRace_.DrawSeb(g, 26, yy, 11, typeEntry);

							// Rank badges are drawn for team rows and for racers whose slot 4 is
							// 0, so a racer still running has none.
							if(isTeamResult || resultRacer[4] == 0)
							{
								apdat_.resRace_.DrawSeb(g, 25, yy + 7,
									7, team.id_ == 0?0:1);

								apdat_.resRace_.DrawSeb(g, 25, yy + 7, 8, i);
							}

							g.PushClip(0, yy, view_.GetGameWidth(), 15);
							if (isTeamResult)
							{
								if (resultRacer[2] != -1)
								{
									apdat_.DrawChara(g, cx + 28, yy + MODE_CELEMONY, 
										0, 2, apdat_.characters_[resultRacer[2]], 0, -1);
								}
							}
							else
							{
								apdat_.DrawChara(g, cx + 28, yy + MODE_CELEMONY,
									0, 2, apdat_.characters_[resultRacer[1]], 0, -1);
							}

							g.PopClip();

							g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));

							if(team.id_ == 0)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
							}

							yy += 1;

							var teamName = team.GetName();
							// When GetTeamInfo gives more than 1 in slot 1 for the team, the
							// driver's name replaces the team name.
							if (!isTeamResult && GetTeamInfo(team.id_)[1] > 1)
							{
								teamName = apdat_.characters_[resultRacer[1]].name_;
							}

							g.DrawString(teamName, cx + 40, yy);

							if (mode_ == 6)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawString(apdat_.GetTimeString(resultRacer[5]), sx2, yy, 4);
								// The record mark goes on the first team id 0 row whose positive
								// time beats a set best time, where -1 means none; drawCeremony
								// stops a second mark.
								if (team.id_ == 0 && circuit_.bestTime_ != -1 && 
									!drawCeremony && resultRacer[5] > 0 && 
									circuit_.bestTime_ > resultRacer[5])
								{
									apdat_.resCom_.DrawSeb(g, sx2 + 1, yy + 2, 64);
									drawCeremony = true;
								}
							}
							else if (mode_ == 7)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawString(YEN(resultRacer[8]), sx2, yy, 4);
							}
							else if (mode_ == 8)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawString(JString.ValueOf(resultRacer[4]), sx2 - MODE_RESULT_RIVAL, yy, 4);
								if (resultRacer[3] > 0)
								{ 
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
									g.DrawString("+" + resultRacer[3], sx2 - MODE_WAIT, yy);
								}
							}
							else if (mode_ == 9)
							{
								g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
								g.DrawString(JString.ValueOf(resultRacer[6]), sx2 - MODE_RESULT_RIVAL, yy, 4);
							}
							else
							{
								if (resultRacer[4] == 1)
								{
									g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
									g.DrawString(LT("走行中"), cx + ex - 5, yy, 4);
								}
								else
								{
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
									if (entry_.type_ != 4)
									{
										g.DrawString(apdat_.GetTimeString(resultRacer[state_ == 3 ? 5 : 3]),
											sx2, yy, 4);
									}
								}
							}
						}
					}

					if (drawGift != null)
					{
						foreach (var g3 in drawGift)
						{
							if (g3[0] == 0)
							{
								apdat_.resCom_.DrawSeb(g, g3[1], g3[2], g3[3], g3[4]);
							}
						}
					}

					// The cursor appears when the mode's content has settled. That is at once in
					// modes 5 and 7, and after 10 frames in mode 6. Mode 10 waits until no
					// publicity_ entry is positive, and mode 11 until no experience_ entry is.
					// Mode 9 needs 100 frames and a row for every team in teamInfo_.
					var judgeCursorDraw = false;
					if (mode_ == 5 || (mode_ == 6 && modeFrame_ > 10)
						|| mode_ == 7)
						judgeCursorDraw = true;

					if (mode_ == 10)
					{
						var allDrawOver = true;
						for (var i = 0; i < publicity_.Length; i++)
						{
							if (publicity_[i] > 0)
								allDrawOver = false;
						}

						if (allDrawOver)
							judgeCursorDraw = true;
					}

					if (mode_ == 11)
					{
						if (lvupList_ != null)
						{
							var unDrawOver = true;
							for (var i = 0; i < experience_.Length; i++)
							{
								if (experience_[i] > 0)
									unDrawOver = false;
							}

							if (unDrawOver)
								judgeCursorDraw = true;
						}
					}

					if (mode_ == 9 && modeFrame_ >= 100 && 
						resultTeams_.Size() >= teamInfo_.Length)
					{
						judgeCursorDraw = true;
					}

					// Touch region 4 is registered on every frame without a retry transition; the
					// cursor blinks on for 8 frames and off for 8.
					if (retryMode_ == 0)
					{
						if (judgeCursorDraw)
						{
							if (frame_ / 8 % 2 == 0)
							{
								apdat_.resRace_.DrawSeb(g, ox + ww - 15, oy + wy - 6, MODE_CELEMONY, 2);
							}
						}

						surface.GameView.AddTouch(4);
					}

					// The analysis overlay darkens the window with half-alpha black and animates
					// expAnalyzer_: images 1 and 2 alternate every 4 frames until frame 28, then
					// image 0 is shown.
					if(mode_ == 11 && expAnalyzeMode_ == 1)
					{
						g.SetColor(0, 0, 0, 128);
						g.FillRect(ox, oy, ww, wy);

						var baseX = ox + ww / 2;
						var baseY = oy + wy / 2;

						var baseBX = baseX;
						var baseBY = baseY;

						apdat_.resRace_.DrawSebAnchor(g, baseX, baseY, 62, 0, BOTTOM_INFO_BAR);
						baseX -= 18;
						baseY += 29;

						var imgNo = 0;

						if(expAnalyzeFrame_ < 28)
						{
							imgNo = 1 + (expAnalyzeFrame_ / 4 % 2);
						}
						else
						{
							imgNo = 0;
						}

						apdat_.DrawChara(g, baseX, baseY, 38, imgNo, 
							expAnalyzer_, 0, -1);

						// From frame 32 the counter restarts at 0. The burst then plays to its
						// last frame, and the balloon bobs 1 pixel every 4 frames for 16 frames
						// and disappears at 30. The cursor blinks every 8 frames.
						imgNo = expAnalyzeFrame_ - 32;
						if(imgNo >= 0)
						{
							if (imgNo < apdat_.resCom_.seb[83].GetMaxFrame())
							{
								apdat_.resCom_.DrawSeb(g, baseX, baseY - 16, 83, imgNo);
							}

							var offY = baseY - 30;
							if (imgNo < 16)
								offY -= imgNo / 4 % 2;

							if(imgNo < 30)
							{ 
								var balloon = new Balloon(LT("分析完了"), -15972869);

								balloon.Draw(g, baseX, offY);
							}

							g.PushFont(8);
							g.SetColor(0xff, 0xff, 0);
							main.Util.DrawStringShadow(g, LT("", 3L),
								baseBX - 39, baseBY + 30, Graphics.GetColorOfRGB(30, 30, 30), 64);

							g.PopFont();

							if(imgNo / 8 % 2 == 0)
							{ 
								apdat_.resRace_.DrawSeb(g, baseBX + 34, baseBY + 27,
									MODE_CELEMONY, 2);
							}
						}
					}
				}

				g.SetOrigin(0, 0);

				// && binds tighter than ||, so the button shows during any retry transition or in
				// modes 7 to 11, if showRetryButton_ allows it. Frame -1 is the idle look,
				// retryMode_ 1 follows retryFrame_ and 2 holds frame 99.
				if (retryMode_ != 0 || mode_ >= 7 
					&& mode_ <= 11)
				{
					if (showRetryButton_)
					{
						var setFrame = -1;
						if (retryMode_ == 1)
						{
							setFrame = retryFrame_;
						}
						else if (retryMode_ == 2)
						{
							setFrame = 99;
						}

						g.PushOrigin(0, 0, false);
						DrawRetryButton(g,
							view_.GetGameWidth() / 2,
							view_.GetGameHeight() - 25,
							setFrame);
						g.PopOrigin();
					}
				}

				if (retryMode_ == 2)
				{
					// During retryMode_ 2 a full-screen black layer is eased in over 5 frames of
					// retryFrame_.
					var n = kairo.unity.graph.Graph.Easing(0, 255, 5, retryFrame_, 0);
					g.SetRenderMode(1, n, 255 - n);
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
					g.SetRenderMode(0, 255, 0);
				}
			}

		}

		public override bool Resume()
		{
			// Reapplies the soft-key labels for the current state before the base resume.
			SetStateSoftLabel(state_);
			return base.Resume();
		}

		public override bool Finish()
		{
			base.Finish();

			// Every loaded sound not listed in AppData.BGM gets its volume set to the saved
			// setting times 51, e.g. 3 gives 153.
			for (int i = 0; i < apdat_.resSound_.sound.Length; i++)
			{
				if (apdat_.resSound_.sound[i] != null)
				{
					if (main.Util.Search(main.AppData.BGM, i, 0, -1) == -1)
					{
						apdat_.resSound_.sound[i].SetVolume(
							apdat_.sysSave_.ints[4] * 51, false);
					}
				}
			}

			// Each release disposes the object when present and nulls the reference either way.
			if (apdat_.mapRace_ != null)
				apdat_.mapRace_.Dispose();
			apdat_.mapRace_ = null;

			for (int i = 0; i < apdat_.resChip_[1].Length; i++)
			{
				if (apdat_.resChip_[1][i] != null)
				{
					apdat_.resChip_[1][i].Dispose();
				}
				apdat_.resChip_[1][i] = null;
			}

			if (apdat_.resChip_[2][0] != null)
			{
				apdat_.resChip_[2][0].Dispose();
			}
			apdat_.resChip_[2][0] = null;

			if (apdat_.mapImage_ != null)
			{
				apdat_.mapImage_.Dispose();
			}
			apdat_.mapImage_ = null;


			if (apdat_.mapRace_ != null)
				apdat_.mapRace_.Dispose();
			apdat_.mapRace_ = null;

			if (apdat_.resCeremony_ != null)
				apdat_.resCeremony_.Dispose();
			apdat_.resCeremony_ = null;

			if (apdat_.resPrize_ != null)
				apdat_.resPrize_.Dispose();
			apdat_.resPrize_ = null;

			if (apdat_.resRace_ != null)
				apdat_.resRace_.Dispose();
			apdat_.resRace_ = null;


			for (int i = 0; i < apdat_.imgCarLamp_.Length; i++)
			{
				if (apdat_.imgCarLamp_[i] != null)
				{
					apdat_.imgCarLamp_[i].Dispose();
				}
				apdat_.imgCarLamp_[i] = null;
			}

			for (int i = 0; i < apdat_.imgBreakeLamp_.Length; i++)
			{
				if (apdat_.imgBreakeLamp_[i] != null)
				{
					apdat_.imgBreakeLamp_[i].Dispose();
				}
				apdat_.imgBreakeLamp_[i] = null;
			}



			apdat_.RemoveAllHumans(false);

			// -1 means no value was saved; any other value is restored to save_.ints[24].
			if (backupOpenRace_ != -1)
			{
				apdat_.save_.ints[24] = backupOpenRace_;
			}

			championshipCelemony_ = false;

			// Every garage entry's drive bonuses are zeroed when the form finishes.
			for (int i = 0; i < apdat_.garage_.Count; i++)
			{
				var g = apdat_.garage_[i];
				for (int j = 0; j < g.driveBonus_.Length; j++)
				{
					g.driveBonus_[j] = 0;
				}
			}

			for (int i = 0; i < apdat_.resSound_.sound.Length; i++)
			{
				if (apdat_.resSound_.sound[i] == null)
					continue;

				// Sounds not listed in AppData.BGM are stopped; BGM entries are left playing.
				if (main.Util.Search(main.AppData.BGM, i, 0, -1) == -1)
				{
					apdat_.resSound_.sound[i].Stop();
				}
			}

			foreach (var cir in apdat_.circuitData_)
			{
				if (cir != null)
				{
					cir.DisposeChart();
				}
			}
			

			if (offScreen_ != null)
				offScreen_.Dispose();
			offScreen_ = null;

			return true;
		}

		public void ChangeState(int state)
		{
			SetStateSoftLabel(state);

			// frame_ restarts at 0 on every state change, including a change to the same state.
			frame_ = 0;



			// Entering state 1 resets the signal and car-info counters and computes each racer's
			// gridDashRatio_.
			if (state == 1)
			{
				signalTime_ = 0;
				signalMode_ = 0;
				signalFrame_ = 0;
				carInfoFrame_ = 0;

				// emptyCount is the NPC entry count plus one, used as the easing span over
				// dataRank_.
				var emptyCount = apdat_.mapRace_.GetNPCEntries() + 1;

				Human[] humanTable = new Human[apdat_.allHumans_.Size() * 2];

				for (int i = 0; i < apdat_.allHumans_.Size(); i++)
				{
					var h = (Human)apdat_.allHumans_.ElementAt(i);
					// Slot grid_ + grid_/2 leaves an empty slot after every two grid positions:
					// grids 0, 1, 2, 3, 4 land in slots 0, 1, 3, 4, 6, so the table is sized at
					// twice the racer count.
					humanTable[h.grid_ + h.grid_ / 2] = h;

					if (h.dataRank_ != -1)
					{
						// Racers with dataRank_ -1 keep their ratio; the rest get a value eased
						// from 100 toward 0 across emptyCount by rank.
						h.gridDashRatio_ = kairo.unity.graph.Graph.Easing(
							100f, 0f, emptyCount, h.dataRank_, 0f);
					}
				}

				// defaultAfter is half of how far the eased value falls below 100 at rank 1.
				var defaultAfter = (100f - kairo.unity.graph.Graph.Easing(100f, 0f, emptyCount, 1f, 0f)) / 2f;

				// A racer whose previous slot is filled is the second of a pair and loses
				// defaultAfter; the first of each pair follows an empty slot and is left
				// unchanged.
				for (int i = 1; i < humanTable.Length; i++)
				{
					if (humanTable[i] == null || humanTable[i].dataRank_ == -1)
						continue;

					if (humanTable[i - 1] != null)
					{
						humanTable[i].gridDashRatio_ -= defaultAfter;
					}
				}
			}

			// Ceremony setup runs only when entering state 4 from another state, because state_
			// still holds the old state here. Rotation checks are off during InitCelemony, and
			// finally turns them back on even if it throws.
			if(state == 4 && state_ != 4)
			{
				var orientation = app_.GetOrientation();
				app_.SetRotateCheck(false);

				try
				{
					InitCelemony();
				}
				finally
				{
					app_.SetRotateCheck(true);
				}
			}

			ResetOffscreen();
			dialog_ = null;
			// state_ is assigned last, after the offscreen reset and the dialog clear.
			state_ = state;
		}

		public void SetStateSoftLabel(int state)
		{
			// The state indexes softLabels_ directly. A null row leaves the current labels;
			// otherwise its two entries index AppData.softLabels_ for the two keys.
			var info = softLabels_[state];
			if(info != null)
			{
				var voff = info[0];
				var adopt = info[1];

				base.SetSoftLabel(main.AppData.softLabels_[voff],
					main.AppData.softLabels_[adopt], null, null);
			}
		}

		public Seb GetChipSeb(ChipModel model)
		{
			// The thousands of the sprite id select the chip bank and the remainder selects the
			// sprite; in bank 1, remainders 0 to 2 also pick a sub-bank. So 1002 reads
			// resChip_[1][2].seb[2], 1005 reads resChip_[1][0].seb[5], and 2010 reads
			// resChip_[2][0].seb[10].
			var i1 = model.GetSebId(1) / 1000;
			var i2 = 0;
			if (i1 == 1)
			{
				if (model.GetSebId(1) % 1000 < 3)
					i2 = model.GetSebId(1) % 1000;
			}

			var resc = apdat_.resChip_[i1][i2];

			return resc.seb[model.GetSebId(1) % 1000];
		}

		public ResourceManager GetChipResource(ChipModel model)
		{
			// Uses the same bank selection as GetChipSeb but returns the bank instead of a sprite.
			var i1 = model.GetSebId(1) / 1000;
			var i2 = 0;
			if (i1 == 1)
			{
				if (model.GetSebId(1) % 1000 < 3)
					i2 = model.GetSebId(1) % 1000;
			}

			return apdat_.resChip_[i1][i2];
		}

		public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame)
		{
			// The shorter overloads default flag and depthOffset to 0.
			DrawLayout(mc, zlist, x, y, seb, frame, 0, 0);
		}

		public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame, int flag)
		{
			DrawLayout(mc, zlist, x, y, seb, frame, flag, 0);
		}

		public void DrawLayout(game.map.MapChip mc, int zlist, int x, int y, int seb, int frame, int flag, int depthOffset)
		{
			// A null chip draws nothing.
			if (mc == null)
				return;

			var sprites = apdat_.resRace_.seb[seb].GetSprites(frame);
			for (var i = 0; i < sprites.Length; i += 2)
			{
				if (sprites[i][1] != -9) continue;
			}

			
		}

		game.map.MapChip GetCursorChip()
		{
			return null;
		}
	}
}
