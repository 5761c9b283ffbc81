/*
 * Sets up one race from the save data. It picks the entry, circuit and stage, then gathers the
 * player groups and cars, the audience and the sponsors. On a fresh race, as opposed to a retry,
 * it reloads the race resources, the off-screen image and the map, and chooses the rival cars. It
 * then creates one Human per racer, players first, and records each in racerInfo_. From these rows
 * it derives the preliminary ranks, the grid order, the team tally, fuel use, the start camera and
 * the lamp images. It finishes with either the championship ceremony or the race's billboard and
 * caskets.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using KairoLibrary;
using UnityEngine;
using main;
using data;
using @record;
using game;
using game.map;
using Character = data.Character;

namespace form {
	public partial class RaceForm : MyFormBase {
				/// <summary>
				/// Init calls this inside a try; on an exception it sets error_ and logs initErr,
				/// so each initErr assignment below marks how far setup got.
				/// </summary>
				private void init() {
					int[] ints = this.apdat_.save_.ints;
					// save ints[24] selects the entry; the circuit and stage both come from that
					// entry.
					this.entry_ = this.apdat_.entryData_[this.apdat_.save_.ints[24]];
					this.circuit_ = this.entry_.GetCircuit(-1);
					this.stage_ = this.entry_.GetStage();
					// For type 6 entries, the first racer's team takes the color and driver id of
					// the first racer's character (racers_[0][0] is the team, racers_[0][2] the
					// character).
					if( this.entry_.type_ == 6 ) {
						TeamData team = this.apdat_.teamData_[this.entry_.racers_[0][0]];
						Character character = this.apdat_.characters_[this.entry_.racers_[0][2]];
						team.color_ = character.GetColor();
						team.driver_ = character.id_;
					}

					this.playerGroups_ = new List<Group>();
					this.playerCars_ = new List<Car>();
					// Save ints 25/26 and 27/28 hold the group and garage car of up to two player
					// slots, with -1 for an empty slot; groups and cars are added independently.
					if( ints[25] != -1 ) {
						this.playerGroups_.Add(this.apdat_.groups_[ints[25]]);
					}

					if( ints[26] != -1 ) {
						this.playerCars_.Add(this.apdat_.SearchGarage(ints[26]));
					}

					if( ints[27] != -1 ) {
						this.playerGroups_.Add(this.apdat_.groups_[ints[27]]);
					}

					if( ints[28] != -1 ) {
						this.playerCars_.Add(this.apdat_.SearchGarage(ints[28]));
					}

					this.audiences_ = new Vector();
					// A character in state 0 has Find() called first; it is then left out only
					// when flag 128 is unset and it has fans, so fanless or flagged characters are
					// kept.
					for( int i = 0; i < this.entry_.audiences_.Length; i++ ) {
						Character character2 = this.apdat_.characters_[this.entry_.audiences_[i]];
						if( character2.state_ == 0 ) {
							character2.Find();
						}

						if( !character2.Check(128L) && character2.fans_ > 0 ) {
							continue;
						}

						this.audiences_.Add(new JInteger(this.entry_.audiences_[i]));
					}

					SponsorData[] contractSponsors = this.apdat_.GetContractSponsors();
					// Contract sponsors go into the same vector as the character ids, stored as
					// their id plus 1000.
					foreach( SponsorData sponsorData in contractSponsors ) {
						this.audiences_.Add(new JInteger(sponsorData.id_ + 1000));
					}

					if( !this.championshipCelemony_ ) {
						this.apdat_.save_.ints[84] = 1;
					}

					this.apdat_.save_.ints[127] = 0;
					this.apdat_.RemoveDelayEvent(388);
					this.backup();
					// Race resources are reloaded only on a fresh race; a retry keeps the ones
					// already loaded, and the old set is disposed before it is replaced.
					if( !this.isRetry_ ) {
						if( this.apdat_.resRace_ != null ) {
							this.apdat_.resRace_.Dispose();
						}

						this.apdat_.resRace_ = new ResourceManager(null, null, null, null, null, null, null);
						this.apdat_.resRace_.Load(RecordStore.ReadRecord(1, MODE_RESULT_EXP), 3);
					}

					this.initErr = 1;
					this.scale_ = 100;
					this.PlaySe(-1, null);
					this.barState_ = 2;
					this.barMoveDir_ = 1;
					// barMaxWidth is read from the loaded race sprites, so it must come after the
					// resources above exist.
					this.barMaxWidth = this.apdat_.resRace_.seb[3].GetSprite(0, 0)[4];
					this.celemonyCamX_ = 0;
					this.celemonyCamY_ = 0;
					this.pinchScaleValue_ = 100;
					this.offScreenWidth_ = 0;
					this.offScreenHeight_ = 0;
					this.useJet_ = (this.useJet2_ = false);
					this.dforceEvent_ = 0;
					this.caskets_ = new List<CasketBox>();
					this.focusIndex_ = 0;
					this.bulltes_ = new List<Bullet>();
					this.skipMode_ = false;
					// skipModeInfo_ has MODE_RESULT_RIVAL rows of 3 ints, and skipSmokes_ gets one
					// empty list per row.
					this.skipModeInfo_ = ArrayUtil.MakeArray<int[][]>(new int[] { MODE_RESULT_RIVAL, 3 });
					this.skipSmokes_ = new List<int[]>[MODE_RESULT_RIVAL];
					for( int j = 0; j < this.skipSmokes_.Length; j++ ) {
						this.skipSmokes_[j] = new List<int[]>();
					}

					this.gpResultComment_ = false;
					// The clock-based seed is saved in lngs[1] and seeds Util, so every
					// Util.Random call below (car picks, bonuses, analysis points, grid keys)
					// follows it.
					this.randomSeed_ = JSystem.CurrentTimeMillis();
					this.apdat_.save_.lngs[1] = this.randomSeed_;
					Util.Randomize(this.randomSeed_);
					this.canvas_.DecideKeyState();
					// The off-screen renderer is created only on a fresh race; a retry reuses it.
					if( !this.isRetry_ ) {
						this.offScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.RenderGameScreen), new Offscreen.RenderMethod(this.StaticRender), new Offscreen.GetLayoutMethod(this.GameScreenLayout), 0);
					}

					this.initErr = 1;
					this.signalMode_ = -1;
					this.mode_ = 0;
					this.modeFrame_ = 0;
					this.prelimRacers_ = new Vector();
					this.resultRacers_ = new Vector();
					this.resultTeams_ = new Vector();
					this.controlTower_ = new Vector();
					this.frame_ = 0;
					this.loopCounter_ = 0;
					this.mode_ = 0;
					this.modeFrame_ = 0;
					this.celemonyFrame_ = 0;
					this.rapFrame_ = 0;
					this.celemonyEnd_ = false;
					this.lvupList_ = null;
					this.levelupWait_ = 0;
					this.fadeFrame_ = 0;
					this.fadeType_ = 0;
					this.focusGoal_ = false;
					this.focusGoalWait_ = 0;
					this.showRetryButton_ = false;
					this.retryMode_ = 0;
					this.retryFrame_ = 0;
					this.attentionEffects_ = new List<AttentionEffect>();
					this.apdat_.objects_.Clear();
					// BGM 3 is the default; entry types 1 and 7 use 4, and 62 once nextCircuit_
					// reaches the last circuit index, e.g. 5 circuits and nextCircuit_ 4.
					this.bgm_ = 3;
					if( this.entry_.type_ == 1 || this.entry_.type_ == 7 ) {
						this.bgm_ = 4;
						if( this.entry_.nextCircuit_ >= this.entry_.circuits_.Length - 1 ) {
							this.bgm_ = 62;
						}
					}

					// The chart, the map file (circuit file name plus ".mab"), stage, direction
					// and time zone are set up only on a fresh race. Time zones 2 and 3 or weather
					// 1 set alwaysLamp_, which later decides whether headlamp images are loaded.
					if( !this.isRetry_ ) {
						if( this.apdat_.mapImage_ != null ) {
							this.apdat_.mapImage_.Dispose();
						}

						this.apdat_.mapImage_ = this.circuit_.GetChart(false);
						this.apdat_.mapRace_ = this.apdat_.LoadMap(this.circuit_.GetFileName() + ".mab", true, this.entry_);
						this.apdat_.mapRace_.Setup(this.entry_.GetStage(), this.entry_.IsReverse());
						this.apdat_.mapRace_.SetTimeZone(this.entry_.GetTimeZone(-1));
						if( this.apdat_.mapRace_.timezone_ == 2 || this.apdat_.mapRace_.timezone_ == 3 || this.apdat_.mapRace_.weather_ == 1 ) {
							this.apdat_.mapRace_.alwaysLamp_ = true;
						}

						this.apdat_.LoadMapResource(this.apdat_.mapRace_);
					}

					this.audienceMan_ = AudienceManager.GetInstance();
					this.audienceMan_.Create(this.apdat_.mapRace_);
					this.initErr = 9;
					// Runs after the map exists and sizes the off-screen image to the current
					// view.
					this.InitOffscreen();
					this.initErr = MODE_RESULT_SPONSOR;
					this.menu_ = new SubForm(5, 5, 25);
					this.menu_.entry_ = this.entry_;
					this.ChangeState(0);
					// The mode queue is filled in this order (2, 3, 4, 5, MODE_GRID_READY,
					// MODE_SIGNAL) before NextMode is called.
					this.modeStack_ = new Vector();
					this.modeStack_.AddElement(new JInteger(2));
					this.modeStack_.AddElement(new JInteger(3));
					this.modeStack_.AddElement(new JInteger(4));
					this.modeStack_.AddElement(new JInteger(5));
					this.modeStack_.AddElement(new JInteger(MODE_GRID_READY));
					this.modeStack_.AddElement(new JInteger(MODE_SIGNAL));
					this.NextMode();
					this.script_ = new Vector();
					// Old humans are removed before any racer is created, since racer indexes are
					// later looked up in allHumans_.
					this.apdat_.RemoveAllHumans(true);
					// Every speck ratio is reset to 100, then overwritten by the circuit's ratios
					// except for type 2 entries.
					Util.ArrayInit(this.apdat_.mapRace_.speckRatio_, 100);
					if( this.entry_.type_ != 2 ) {
						Array.Copy(this.circuit_.speckRatio_, this.apdat_.mapRace_.speckRatio_, this.circuit_.speckRatio_.Length);
					}

					// This counter rises only on a fresh race, so retries are not counted.
					if( !this.isRetry_ ) {
						this.apdat_.save_.ints[50]++;
					}

					// num counts the player slots that have a group; it sizes players_ and is the
					// number of leading player rows in racerInfo_.
					int num = 0;
					if( this.apdat_.save_.ints[25] != -1 ) {
						num++;
					}

					if( this.apdat_.save_.ints[27] != -1 ) {
						num++;
					}

					this.initErr = MODE_RESULT_EXP;
					this.players_ = new Human[num];
					List<Human> list = new List<Human>();
					Car car = null;
					this.apdat_.mapRace_.racers_ = new List<Human>();
					int[][] racers = this.entry_.GetRacers();
					// Rival cars are chosen only on a fresh race; a retry keeps the same
					// defaultCars_.
					if( !this.isRetry_ ) {
						this.defaultCars_ = new CarData[racers.Length];
						if( racers.Length > 0 ) {
							// num2 averages racers[0][3..5]. Below 100, num3 stays 0, so only cars
							// whose value is 0 or less qualify; above 100, num3 is eased from the
							// excess.
							int num2 = (racers[0][3] + racers[0][4] + racers[0][5]) / 3;
							int num3 = 0;
							if( num2 >= 100 ) {
								num3 = Graph.Easing(1, MODE_RESULT_SPONSOR, 500, num2 - 100, 0);
							}

							List<int[]> list2 = new List<int[]>();
							using( var enumerator = ((IEnumerable<CarData>)this.apdat_.carData_).GetEnumerator() ) {
								while( enumerator.MoveNext() ) {
									CarData carData = enumerator.Current;
									if( carData != null && carData.Check(128L) ) {
										int num4 = this.entry_.GetRoad(-1);
										int speck = carData.GetSpeck(MODE_RESULT_LICENSE + num4, null, false, true);
										int value = carData.GetValue(0);
										if( value <= num3 ) {
											// num5 rates how curvy the stage is. Example: curves 2
											// and 1 at distance 10000 give (2+3)*16000/10000 = 8.
											// Since 8 is at most 50, num5 becomes 92 and the score
											// is speck1*142/100 + speck2 + speck3*100/226.
											// Straighter stages favour speck 1; curvier ones
											// favour speck 3.
											int num5 = (int)((this.circuit_.stageCurves_[0] + this.circuit_.stageCurves_[1] * 3) * 16000L / (10000L + (this.circuit_.stageDistance_ - 10000L) / 3L));
											int num6 = 0;
											if( num5 > 50 ) {
												num6 = carData.GetSpeck(3, null, false, true) * (50 + num5) / 100 + carData.GetSpeck(2, null, false, true) + carData.GetSpeck(1, null, false, true) * 100 / (100 + (num5 - 50) * 3);
											} else {
												num5 = 100 - num5;
												num6 = carData.GetSpeck(1, null, false, true) * (50 + num5) / 100 + carData.GetSpeck(2, null, false, true) + carData.GetSpeck(3, null, false, true) * 100 / (100 + (num5 - 50) * 3);
											}

											// The score is scaled by an easing of the car's value
											// against the cap num3.
											num6 = num6 * Graph.Easing(50, 100, num3, value, 0) / 100;
											// A road speck below 80 cuts the score to a tenth
											// (MODE_RESULT_SPONSOR); otherwise the score is scaled
											// by the speck as a percentage.
											if( speck < 80 ) {
												num6 /= MODE_RESULT_SPONSOR;
											} else {
												num6 = num6 * speck / 100;
											}

											list2.Add(new int[] {
											carData.id_,
											num6
										});
										}
									}
								}
							}

							List<int[]> list3 = list2;
							ArrayUtil.CompareMethod<int[]> compMethod;
							// The comparer delegate is created once and kept in carScoreComparer_
							// for later calls.
							if( carScoreComparer_ == null ) {
								compMethod = (carScoreComparer_ = new ArrayUtil.CompareMethod<int[]>(CompareCarScore));
							} else {
								compMethod = carScoreComparer_;
							}

							// CompareCarScore returns b - a, so list2 ends up highest score first.
							ArrayUtil.Sort<int[]>(list3, compMethod, null);
							int num7 = -1;
							int num8 = -1;
							// The first rival gets a random index among the top MODE_RESULT_RIVAL
							// percent (at least one entry, at most all of them), remembered in
							// num8. The second moves 1 or 2 places down. Each later rival moves 0
							// or 1 place down, or takes one of the last two entries near the end.
							// Every pick is kept between num8 + 1 and the last index, so once the
							// end is reached several rivals can share the same car data.
							for( int k = 0; k < this.defaultCars_.Length; k++ ) {
								if( k == 0 ) {
									int num9 = AppData.ClampMin(list2.Count * MODE_RESULT_RIVAL / 100, 1);
									num9 = AppData.ClampMax(num9, list2.Count);
									num7 = (num8 = Util.Random(num9));
									this.defaultCars_[k] = this.apdat_.carData_[list2[num7][0]];
								} else {
									if( k == 1 ) {
										num7 = AppData.ClampMax(num7 + 1 + Util.Random(2), list2.Count - 1);
									} else {
										int num10 = num7;
										if( list2.Count - num7 <= 2 ) {
											num7 = list2.Count - 2 + Util.Random(2);
										} else {
											num7 = AppData.ClampMax(num7 + Util.Random(2), list2.Count - 1);
										}

										// A rival that did not move gets a chance of (Count - 8) *
										// 10 percent, capped at 50, to step one place down; e.g.
										// 20 cars give 50.
										if( num10 == num7 && Util.Random(100) < AppData.ClampMax((list2.Count - 8) * MODE_RESULT_SPONSOR, 50) ) {
											num7 = AppData.ClampMax(num7 + 1, list2.Count - 1);
										}
									}

									num7 = AppData.ClampMin(num7, num8 + 1);
									this.defaultCars_[k] = this.apdat_.carData_[list2[num7][0]];
								}
							}
						}
					}

					// racerInfo_ rows hold 9 ints per racer, players first, then the entry racers.
					// array2 holds 28 drive-bonus ints per racer, which are later copied into the
					// car.
					this.racerInfo_ = JTool.MakeArray<int[][]>(new int[] {
					racers.Length + num,
					9
				});
					int[][] array2 = ArrayUtil.MakeArray<int[][]>(new int[] {
					this.racerInfo_.Length,
					28
				});
					int[] array3 = null;
					for( int l = 0; l < this.racerInfo_.Length; l++ ) {
						TeamData teamData = null;
						Car car2 = null;
						Character character = null;
						Group group = null;
						int num11 = -1;
						// Player slot 0 uses save ints 25/26 and slot 1 uses 27/28; both are team
						// 0 with the group's driver.
						if( l < num ) {
							if( l == 0 ) {
								group = this.apdat_.groups_[this.apdat_.save_.ints[25]];
								car2 = this.apdat_.SearchGarage(this.apdat_.save_.ints[26]);
							} else {
								group = this.apdat_.groups_[this.apdat_.save_.ints[27]];
								car2 = this.apdat_.SearchGarage(this.apdat_.save_.ints[28]);
							}

							teamData = this.apdat_.teamData_[0];
							character = group.GetDriver();
							// When the group's car is not the chosen garage car and the group has
							// no work car, the car is moved to this group. Its current group
							// releases it, after ResetWork if that group's mecWork_ is 3. If the
							// owning group's mecWork_ is 1, nothing is moved.
							if( group.car_ == null || group.car_ != car2 ) {
								if( !group.CheckWorkCar() ) {
									bool flag2 = true;
									int carGroup = this.apdat_.GetCarGroup(car2);
									if( carGroup != -1 ) {
										Group group2 = this.apdat_.groups_[carGroup];
										if( group2.mecWork_ == 1 ) {
											flag2 = false;
										}

										if( flag2 ) {
											if( group2.mecWork_ == 3 ) {
												group2.ResetWork(false);
											}

											group2.SetCar(null);
										}
									}

									if( flag2 ) {
										if( group.mecWork_ == 3 ) {
											group.ResetWork(false);
										}

										group.SetCar(car2);
									}
								}
							}

							character.entryCount_++;
						} else {
							// num12 indexes the entry's racers and becomes the human's dataRank_;
							// players keep -1.
							int num12 = l - num;
							num11 = num12;
							int[] array4 = racers[num12];
							// For a type 2 entry, the first racer uses the online team's car and
							// driver. Its three drive bonuses are eased within the setup ranges at
							// random points between the two tension bounds. Its racers row takes
							// the car's specks 1 to 3, and every later row's [3..5] is set to -1.
							if( num12 == 0 && this.entry_.type_ == 2 ) {
								teamData = this.apdat_.teamData_[array4[0]];
								car2 = teamData.onlineTeam_.car_;
								character = teamData.onlineTeam_.driver_;
								int setupBonus = this.apdat_.GetSetupBonus(car2, character, this.entry_.GetWeather(-1), this.entry_.GetTemperature(-1), this.entry_.GetTimeZone(-1));
								int[][] setupStatusRange = this.apdat_.GetSetupStatusRange(car2, character, setupBonus, 0);
								int[] setupStatusTension = this.apdat_.GetSetupStatusTension(character.tension_);
								int num13 = setupStatusTension[0];
								int num14 = setupStatusTension[1];
								array2[l][1] = Graph.Easing(setupStatusRange[0][0], setupStatusRange[0][1], 100, num13 + Util.Random(num14 - num13), 0);
								array2[l][2] = Graph.Easing(setupStatusRange[1][0], setupStatusRange[1][1], 100, num13 + Util.Random(num14 - num13), 0);
								array2[l][3] = Graph.Easing(setupStatusRange[2][0], setupStatusRange[2][1], 100, num13 + Util.Random(num14 - num13), 0);
								array4[3] = car2.speck_[1];
								array4[4] = car2.speck_[2];
								array4[5] = car2.speck_[3];
								for( int m = num12 + 1; m < racers.Length; m++ ) {
									racers[m][3] = -1;
									racers[m][4] = -1;
									racers[m][5] = -1;
								}

								this.entry_.SetAutoData(false);
							} else {
								teamData = this.apdat_.teamData_[array4[0]];
								character = this.apdat_.characters_[array4[2]];
								car2 = this.entry_.MakeCar(num12, this.defaultCars_[num12]);
								if( this.entry_.type_ == 2 ) {
									car2.ChangeState(8);
								}

								// Each later rival copies specks MODE_WAIT and MODE_RESULT_MATCH
								// from the first rival's car. For type 2 it also copies that car's
								// parts as new Parts, and that car's bonuses, each reduced by
								// value / MODE_RESULT_RIVAL * num12, so the second rival loses one
								// step and the third two.
								if( num12 != 0 && car != null ) {
									car2.speck_[MODE_WAIT] = car.speck_[MODE_WAIT];
									car2.speck_[MODE_RESULT_MATCH] = car.speck_[MODE_RESULT_MATCH];
									if( this.entry_.type_ == 2 ) {
										for( int n = 0; n < car.parts_.Length && n < car2.parts_.Length; n++ ) {
											car2.parts_[n] = null;
											if( car.parts_[n] != null ) {
												car2.parts_[n] = new Parts(car.parts_[n]);
											}
										}

										if( array3 != null ) {
											Array.Copy(array3, array2[l], array3.Length);
											int[] array5 = array2[l];
											for( int num15 = 0; num15 < array5.Length; num15++ ) {
												array5[num15] -= array5[num15] / MODE_RESULT_RIVAL * num12;
											}
										}
									}
								}
							}

							// The first entry racer's car and bonus row serve as the reference for
							// the rivals after it.
							if( num12 == 0 ) {
								car = car2;
								array3 = array2[l];
							}
						}

						Human human = this.apdat_.CreateHuman(1, car2.base_);
						human.team_ = teamData.id_;
						human.driver_ = character;
						human.group_ = group;
						human.color_ = car2.color_;
						human.dir_ = -1;
						human.dataRank_ = num11;
						human.SetCar(car2, this.entry_);
						human.h_ = human.GetCarData().altitude_;
						// lapTime_ gets one slot per circuits_[nextCircuit_][5], the same value
						// used as num18 below.
						human.lapTime_ = new long[this.entry_.circuits_[this.entry_.nextCircuit_][5]];
						human.thisLap_ = 0;
						human.startLine_ = false;
						human.corneringRevision_ = 0;
						human.startStriaght_ = true;
						human.learningRevision_ = 1f;
						// Only team 0 racers get a learning factor eased from 0.95 to 1 by their
						// driver's learning of this circuit; everyone else stays at 1.
						if( human.team_ == 0 ) {
							human.learningRevision_ = Graph.Easing(0.95f, 1f, 2f, (float)human.GetDriver().circuitLearning_[this.circuit_.id_], 0f);
						}

						human.ChangeState(1);
						// Team 0 humans fill players_[0], then players_[1], in creation order.
						if( teamData.id_ == 0 ) {
							if( this.players_[0] == null ) {
								this.players_[0] = human;
							} else {
								this.players_[1] = human;
							}

							list.Add(human);
							human.analysisPoints_ = new Vector();
							// The number of analysis points comes from group status 4 times speck
							// MODE_RESULT_EXP. Example: a value of 120 gives num17 2, plus 1, plus
							// 1 more when num18 is at least 2, so 4. The span is totalDistance *
							// num18 / 4, and 3 points are placed at (i - 1) spans plus 70 +
							// Util.Random(60) percent of a span.
							int num16 = human.group_.GetStatus(4, -1, null, false) * human.speck_[MODE_RESULT_EXP] / 100;
							int num17;
							if( num16 < 50 ) {
								num17 = 1;
							} else if( num16 < 100 ) {
								num17 = 1 + Util.Random(2);
							} else if( num16 < 150 ) {
								num17 = 2;
							} else if( num16 < 200 ) {
								num17 = 2 + Util.Random(2);
							} else {
								num17 = 3;
							}

							num17++;
							int num18 = this.entry_.circuits_[this.entry_.nextCircuit_][5];
							if( num18 >= 2 ) {
								num17++;
							}

							long num19 = (long)(this.apdat_.mapRace_.totalDistance_ * num18 / num17);
							for( int num20 = 1; num20 < num17; num20++ ) {
								long value2 = (long)(num20 - 1) * num19 + (long)((70 + Util.Random(60)) * num19 / 100);
								human.analysisPoints_.AddElement(new JLong(value2));
							}
						}

						// The entry's first racer (dataRank_ 0) becomes the map's topRacer_.
						if( num11 == 0 ) {
							this.apdat_.mapRace_.topRacer_ = human;
						}

						this.apdat_.mapRace_.racers_.Add(human);
						int[] array6 = this.racerInfo_[l];
						array6[0] = teamData.id_;
						array6[1] = character.id_;
						array6[2] = this.apdat_.allHumans_.Size() - 1;
					}

					// mapRace_.racers_ and racerInfo_ still share one order here, since the grid
					// sort comes later. Each car gets its drive bonus row, and [3] holds the
					// circuit's preliminary value for it.
					for( int num21 = 0; num21 < array2.Length; num21++ ) {
						Human human2 = this.apdat_.mapRace_.racers_[num21];
						Array.Copy(array2[num21], human2.car_.driveBonus_, array2[num21].Length);
						int[] array7 = this.racerInfo_[num21];
						int num22 = array7[0];
						if( num22 == 0 ) {
							array7[3] = this.circuit_.GetPreliminary(this.entry_, num22, human2.car_, true, human2);
						} else {
							array7[3] = this.circuit_.GetPreliminary(this.entry_, num22, human2.car_, true, human2);
						}
					}

					for( int num23 = 0; num23 < array2.Length; num23++ ) {
						Human human3 = this.apdat_.mapRace_.racers_[num23];
						Array.Copy(array2[num23], human3.car_.driveBonus_, array2[num23].Length);
						int[] array8 = this.racerInfo_[num23];
						int num26 = array8[0];
						if( num26 == 0 ) {
							array8[3] = this.circuit_.GetPreliminary(this.entry_, num26, human3.car_, true, human3);
						} else {
							array8[3] = this.circuit_.GetPreliminary(this.entry_, num26, human3.car_, true, human3);
						}
					}

					// Each racer gets one two-int exp counter per racer. Only non-player teams
					// reset corner speed and target section 1.
					foreach( Human human4 in this.apdat_.mapRace_.racers_ ) {
						human4.acquireExpCount_ = new int[this.apdat_.mapRace_.racers_.Count][];
						for( int num27 = 0; num27 < human4.acquireExpCount_.Length; num27++ ) {
							human4.acquireExpCount_[num27] = new int[2];
						}

						if( human4.team_ != 0 ) {
							human4.ResetCornerSpeed();
							human4.SetTargetSection(1);
						}
					}

					// Fuel need is summed over the player humans. fuelSpeckRatio_ is eased from 50
					// to 100 using the full need, and only then is the charge capped to the fuel
					// on hand. Example: need 200 with 150 held subtracts 150 and saves 150 in
					// ints[65].
					int num28 = 0;
					foreach( Human human5 in list ) {
						num28 += this.entry_.GetFuelCost(this.entry_.nextCircuit_, human5.car_);
					}

					int num29 = Graph.Easing(50, 100, num28, this.apdat_.GetFuel(), 80);
					foreach( Human human6 in list ) {
						human6.fuelSpeckRatio_ = num29;
					}

					num28 = AppData.ClampMax(num28, this.apdat_.GetFuel());
					this.apdat_.SubFuel(num28);
					this.apdat_.save_.ints[65] = num28;
					this.initErr = MODE_GRID_READY;
					int[] array9 = new int[this.racerInfo_.Length];
					RaceRecord raceRecord = null;
					// Types 1 and 7 take the previous circuit's record, or the last circuit of
					// oldRecord_ for the first round; other types take oldRecord_'s first race.
					if( this.entry_.type_ == 1 || this.entry_.type_ == 7 ) {
						if( this.entry_.nextCircuit_ <= 0 ) {
							if( this.entry_.oldRecord_ != null ) {
								raceRecord = this.entry_.oldRecord_.GetRaceRecord(this.entry_.circuits_.Length - 1);
							}
						} else {
							raceRecord = this.entry_.record_.GetRaceRecord(this.entry_.nextCircuit_ - 1);
						}
					} else if( this.entry_.oldRecord_ != null ) {
						raceRecord = this.entry_.oldRecord_.GetRaceRecord(0);
					}

					// Without a record, every grid key is random.
					if( raceRecord == null ) {
						for( int num30 = 0; num30 < array9.Length; num30++ ) {
							array9[num30] = Util.Random(MODE_RESULT_RIVAL);
						}
					} else {
						// The key is MODE_RESULT_RIVAL minus the racer's index in the record,
						// matched by character id first and by team otherwise. The earlier a racer
						// appears in the record, the larger its key; a racer found by neither gets
						// -1, the largest key.
						for( int num31 = 0; num31 < this.racerInfo_.Length; num31++ ) {
							int[] array10 = this.racerInfo_[num31];
							int num32 = -1;
							int num33 = -1;
							for( int num34 = 0; num34 < raceRecord.racers_.Length; num34++ ) {
								if( num32 == -1 && raceRecord.racers_[num34][1] == array10[1] ) {
									num32 = num34;
								}

								if( num33 == -1 && raceRecord.racers_[num34][0] == array10[0] ) {
									num33 = num34;
								}
							}

							if( num32 == -1 ) {
								num32 = num33;
							}

							array9[num31] = MODE_RESULT_RIVAL - num32;
						}
					}

					this.initErr = MODE_SIGNAL;
					// This bubble sort orders the keys ascending and carries the racerInfo_ rows
					// with them. It swaps only on a strict greater-than, so ties keep their order.
					// After it, the rows no longer follow mapRace_.racers_, and only [2] links
					// them.
					for( int num35 = 0; num35 < array9.Length - 1; num35++ ) {
						for( int num36 = array9.Length - 1; num36 > num35; num36-- ) {
							if( array9[num36 - 1] > array9[num36] ) {
								int num37 = array9[num36];
								array9[num36] = array9[num36 - 1];
								array9[num36 - 1] = num37;
								int[] array11 = this.racerInfo_[num36];
								this.racerInfo_[num36] = this.racerInfo_[num36 - 1];
								this.racerInfo_[num36 - 1] = array11;
							}
						}
					}

					this.initErr = MODE_CELEMONY;
					// Row indexes are sorted by preliminary value [3], ascending and stable, and
					// the position is written to [6] and to the Human's rank_. Example: values 90,
					// 80, 85 give row 1 rank 0, row 2 rank 1 and row 0 rank 2.
					int[] array12 = new int[this.racerInfo_.Length];
					for( int num38 = 0; num38 < array12.Length; num38++ ) {
						array12[num38] = num38;
					}

					for( int num39 = 0; num39 < array12.Length - 1; num39++ ) {
						for( int num40 = array12.Length - 1; num40 > num39; num40-- ) {
							if( this.racerInfo_[array12[num40 - 1]][3] > this.racerInfo_[array12[num40]][3] ) {
								int num41 = array12[num40];
								array12[num40] = array12[num40 - 1];
								array12[num40 - 1] = num41;
							}
						}
					}

					for( int num42 = 0; num42 < array12.Length; num42++ ) {
						this.racerInfo_[array12[num42]][6] = num42;
						Human human7 = (Human)this.apdat_.allHumans_.ElementAt(this.racerInfo_[array12[num42]][2]);
						human7.rank_ = num42;
					}

					// Each audience entry gets a gift list and a row of MODE_RESULT_SPONSOR ints.
					this.audienceGifts_ = new List<DataPack>[this.audiences_.Size()];
					for( int num43 = 0; num43 < this.audienceGifts_.Length; num43++ ) {
						this.audienceGifts_[num43] = new List<DataPack>();
					}

					this.audienceParam_ = JTool.MakeArray<int[][]>(new int[] {
					this.audiences_.Size(),
					MODE_RESULT_SPONSOR
				});
					this.initErr = MODE_WCHAMPCELEMONY;
					// Racers are counted per team in first-appearance order over the sorted rows;
					// e.g. teams 3, 0, 3 give {3, 2} and {0, 1}, stored as teamInfo_[t][0] and
					// [1].
					Vector vector = new Vector();
					for( int num44 = 0; num44 < this.racerInfo_.Length; num44++ ) {
						int num45 = -1;
						for( int num46 = 0; num46 < vector.Size(); num46++ ) {
							int[] array13 = (int[])vector.ElementAt(num46);
							if( this.racerInfo_[num44][0] == array13[0] ) {
								num45 = num46;
								break;
							}
						}

						if( num45 != -1 ) {
							int[] array14 = (int[])vector.ElementAt(num45);
							array14[1]++;
						} else {
							vector.AddElement(new int[] {
							this.racerInfo_[num44][0],
							1
						});
						}
					}

					this.teamInfo_ = JTool.MakeArray<int[][]>(new int[] {
					vector.Size(),
					8
				});
					for( int num47 = 0; num47 < this.teamInfo_.Length; num47++ ) {
						int[] array15 = (int[])vector.ElementAt(num47);
						int[] array16 = this.teamInfo_[num47];
						array16[0] = array15[0];
						array16[1] = array15[1];
					}

					if( Config.DEBUG ) {
						for( int num48 = 0; num48 < this.players_.Length; num48++ ) {
							this.players_[num48].debug_ = true;
						}
					}

					this.initErr = MODE_FIN;
					// Save ints 29/30 and 31/32 get the driver and car ids of player slots 0 and
					// 1, or -1 when a slot is absent.
					this.apdat_.save_.ints[29] = (this.apdat_.save_.ints[31] = -1);
					this.apdat_.save_.ints[30] = (this.apdat_.save_.ints[32] = -1);
					for( int num49 = 0; num49 < this.players_.Length; num49++ ) {
						if( num49 == 0 ) {
							this.apdat_.save_.ints[29] = this.players_[num49].driver_.id_;
							this.apdat_.save_.ints[30] = this.players_[num49].car_.id_;
						} else {
							this.apdat_.save_.ints[31] = this.players_[num49].driver_.id_;
							this.apdat_.save_.ints[32] = this.players_[num49].car_.id_;
						}
					}

					this.camVX_ = 0;
					this.camVY_ = 0;
					// Three camera points are placed near the control tower's cell center by
					// course direction, each 80 from the one before it. Example for direction 3:
					// [2] is the center offset by (-40, -10), [1] is 80 lower in y, and [0] is 80
					// higher in x. The cursor starts at [0].
					int[] cellCenter = this.apdat_.GetCellCenter(this.apdat_.mapRace_.controlTower_[0], this.apdat_.mapRace_.controlTower_[1]);
					if( this.apdat_.mapRace_.courseDirection_ == 3 ) {
						this.camParam_[2] = new int[] {
						cellCenter[0] - 40,
						cellCenter[1] - MODE_RESULT_SPONSOR
					};
						this.camParam_[1] = new int[] {
						this.camParam_[2][0],
						this.camParam_[2][1] - 80
					};
						this.camParam_[0] = new int[] {
						this.camParam_[1][0] + 80,
						this.camParam_[1][1]
					};
					} else if( this.apdat_.mapRace_.courseDirection_ == 1 ) {
						this.camParam_[2] = new int[] {
						cellCenter[0] - 80,
						cellCenter[1] - 50
					};
						this.camParam_[1] = new int[] {
						this.camParam_[2][0] + 80,
						this.camParam_[2][1]
					};
						this.camParam_[0] = new int[] {
						this.camParam_[1][0],
						this.camParam_[1][1] - 80
					};
					} else if( this.apdat_.mapRace_.courseDirection_ == 0 ) {
						this.camParam_[2] = new int[] {
						cellCenter[0] + 45,
						cellCenter[1]
					};
						this.camParam_[1] = new int[] {
						this.camParam_[2][0],
						this.camParam_[2][1] - 80
					};
						this.camParam_[0] = new int[] {
						this.camParam_[1][0] - 80,
						this.camParam_[1][1]
					};
					} else if( this.apdat_.mapRace_.courseDirection_ == 2 ) {
						this.camParam_[2] = new int[] {
						cellCenter[0] + 70,
						cellCenter[1] - 50
					};
						this.camParam_[1] = new int[] {
						this.camParam_[2][0] - 80,
						this.camParam_[2][1]
					};
						this.camParam_[0] = new int[] {
						this.camParam_[1][0],
						this.camParam_[1][1] - 80
					};
					}

					this.SetCursor(this.camParam_[0][0], this.camParam_[0][1]);
					this.initErr = MODE_SCENE_CHANGE;
					// Lamp images are loaded into caches on apdat_ keyed by the car data's lamp_,
					// only when not loaded yet. The names are "car", the two-digit lamp number,
					// then ".png" or "b.png", e.g. lamp 7 gives "car07.png" and "car07b.png". An
					// option file is applied when one exists.
					JarInflater jarInflater = new JarInflater(RecordStore.ReadRecord(1, 27));
					for( int num50 = 0; num50 < this.apdat_.allHumans_.Size(); num50++ ) {
						Human human8 = (Human)this.apdat_.allHumans_.ElementAt(num50);
						int lamp_ = human8.car_.GetData().lamp_;
						if( lamp_ != -1 ) {
							// Headlamp images are only looked at when alwaysLamp_ is set, and the
							// Human's lamp_ is set only if that image is available.
							if( this.apdat_.mapRace_.alwaysLamp_ ) {
								if( this.apdat_.imgCarLamp_[lamp_] == null ) {
									string text = "car" + StringUtil.FormatString(string.Empty + lamp_, 2, '0') + ".png";
									if( jarInflater.Exist(text) ) {
										byte[] data = jarInflater.GetData(text);
										this.apdat_.imgCarLamp_[lamp_] = Image.Load(data, (Image.Format)(-1), (Image.Filter)(-1));
										if( this.apdat_.imgCarLamp_[lamp_] != null && jarInflater.Exist(Image.GetOptionFile(text)) ) {
											this.apdat_.imgCarLamp_[lamp_].LoadOptimize(jarInflater.GetData(Image.GetOptionFile(text)), null);
										}
									}
								}

								if( this.apdat_.imgCarLamp_[lamp_] != null ) {
									human8.lamp_ = true;
								}
							}

							if( this.apdat_.imgBreakeLamp_[lamp_] == null ) {
								string text2 = "car" + StringUtil.FormatString(string.Empty + lamp_, 2, '0') + "b.png";
								if( !jarInflater.Exist(text2) ) {
									// This continue only skips to the next human, as the brake
									// lamp is the last step for each one.
									continue;
								}

								byte[] data2 = jarInflater.GetData(text2);
								this.apdat_.imgBreakeLamp_[lamp_] = Image.Load(data2, (Image.Format)(-1), (Image.Filter)(-1));
								if( this.apdat_.imgBreakeLamp_[lamp_] != null && jarInflater.Exist(Image.GetOptionFile(text2)) ) {
									this.apdat_.imgBreakeLamp_[lamp_].LoadOptimize(jarInflater.GetData(Image.GetOptionFile(text2)), null);
								}
							}
						}
					}

					jarInflater.Close();
					this.showAllRankWait_ = 100;
					SoundPlayer instance = SoundPlayer.GetInstance();
					instance.StopAll();
					// calcRankBuf_ gets one three-long row per car, the size the race step
					// expects; it reallocates the buffer when the count differs.
					this.calcRankBuf_ = JTool.MakeArray<long[][]>(new int[] {
					this.apdat_.humans_[1].Size(),
					3
				});
					this.apdat_.save_.ints[35] = 0;
					Vector vector2 = new Vector();
					this.initErr = MODE_WAIT;
					for( int num51 = 0; num51 < vector2.Size(); num51++ ) {
						int[] array17 = (int[])vector2.ElementAt(num51);
						for( int num52 = vector2.Size() - 1; num52 >= num51 + 1; num52-- ) {
							int[] array18 = (int[])vector2.ElementAt(num52);
							if( array17[0] == array18[0] && array17[1] == array18[1] ) {
								vector2.RemoveElementAt(num52);
							}
						}
					}

					// The window size is the largest of the racer count, the audience count plus
					// one, and vector2's size.
					this.windowSize_ = this.racerInfo_.Length;
					if( this.windowSize_ < this.audiences_.Size() + 1 ) {
						this.windowSize_ = this.audiences_.Size() + 1;
					}

					if( this.windowSize_ < vector2.Size() ) {
						this.windowSize_ = vector2.Size();
					}

					if( this.championshipCelemony_ ) {
						// This value is read before ChampionshipCelemony runs; it is sent with the
						// entry name and circuit count, tab-separated, to event 161.
						int num53 = this.entry_.record_.temas_[0][1];
						this.ChampionshipCelemony();
						this.apdat_.save_.ints[8] = this.entry_.GetPresident();
						this.apdat_.ExecEvent(161, LT(this.entry_.GetName(false, -1)) + "\t" + this.entry_.circuits_.Length + "\t" + num53, null);
					} else {
						this.electricBuillboard_ = null;
						// The scan finds the first cell whose top chip has model MODE_RESULT_RIVAL
						// or MODE_RETRY at frame 6, and stops once one is found. It keeps the
						// chip's draw position and cell, and [6] is 1 for the MODE_RETRY model, 0
						// for the other.
						for( int num54 = 0; num54 < this.apdat_.mapRace_.mapchips_.Length && this.electricBuillboard_ == null; num54++ ) {
							for( int num55 = 0; num55 < this.apdat_.mapRace_.mapchips_[num54].Length && this.electricBuillboard_ == null; num55++ ) {
								if( this.apdat_.mapRace_.mapchips_[num54][num55] != null ) {
									if( this.apdat_.mapRace_.mapchips_[num54][num55].Length != 0 ) {
										MapChip mapChip = this.apdat_.mapRace_.mapchips_[num54][num55][0];
										if( mapChip.GetModelId() == MODE_RESULT_RIVAL || mapChip.GetModelId() == MODE_RETRY ) {
											if( mapChip.GetFrame() == 6 ) {
												this.electricBuillboard_ = new int[8];
												this.electricBuillboard_[0] = mapChip.GetDrawX();
												this.electricBuillboard_[1] = mapChip.GetDrawY();
												this.electricBuillboard_[2] = mapChip.GetXi();
												this.electricBuillboard_[3] = mapChip.GetYi();
												this.electricBuillboard_[6] = ((mapChip.GetModelId() != MODE_RESULT_RIVAL) ? 1 : 0);
											}
										}
									}
								}
							}
						}

						this.rankCars_ = new Human[this.racerInfo_.Length];
						this.MakeCasket(this.entry_.caskets_);
						this.SetFrameRate(true);
					}
				}
	}
}
