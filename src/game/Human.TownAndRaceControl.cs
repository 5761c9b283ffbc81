/*
 * Moves one town or race character for a single frame and leaves its result in its speed, heading
 * and velocity fields. Town characters (no race map) do not move here directly. Instead, when
 * their command queue is empty, they queue commands: shoppers queue a walk and a visit, and troupe
 * leaders queue moves between free lot cells while followers trail the leader in formation. Race
 * cars (type 1) work out their speed limit and acceleration in a fixed order: durability,
 * slipstream, turbo parts, start dash, braking for the next speed-limited route nodes, gear
 * stepping, and then steering toward the current route node. Overtaking, tackling and line-return
 * decisions go through ChangeLine, which the shared tail then turns into sideways velocity, before
 * decaying any external push in exVX_ and exVY_.
 */
using System;
using System.Collections.Generic;

using main;
using data;
using game.map;
using form;

using java.util;
using java.lang;

using kairo.unity.graph;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.util;
using kfw.bsp;

namespace game
{
	public partial class Human : IBspObject
	{
		/// <summary>
		/// mul scales every per-frame change in this method, including braking, acceleration, arc
		/// advance, rotation and push decay. With mul 2 a frame applies roughly twice the change of
		/// mul 1.
		/// </summary>
		public void Control(int index, float mul)
        {
            // A non-empty command queue makes the whole method return, including the velocity
            // bookkeeping at the end. New town commands are queued only after the previous batch
            // has drained, so a character never gets two batches stacked.
            if (script_.Size() > 0)
            {
                return;
            }

            // No race map means town mode. The type 0 and type 4 checks below are separate ifs,
            // not an else chain.
            if (apdat_.mapRace_ == null)
            {
                if (type_ == 0)
                {
					// Only characters whose character data has flag 64 set go shopping. Others of
					// type 0 queue nothing and just fall through to the shared tail.
					if (GetCharacter().Check(64L))
					{
						List<Building> buildings = apdat_.mapFactory_.GetLinkedBuildings(this);
						MapChip chip = null;
						if (buildings.Count > 0)
						{
							// A random linked building is the first choice. When Util.Random(8)
							// comes back as 1, that choice is discarded, so now and then the
							// shopper ignores its links and goes to the fallback table instead.
							Building building = buildings[Util.Random(buildings.Count)];
							chip = building.mapchip_;
							int rand = Util.Random(8);
							if (rand == 1)
							{
								chip = null;
							}
						}
						if (chip == null)
						{
							// Fallback target: a random chip from modelTable_[51]. This table is
							// also used by the troupe exit and the troupe removal path, so it must
							// never be empty while characters are active.
							chip = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
						}


						// rutien keisan

						int[] cellLocation = apdat_.mapFactory_.GetCellLocation((int)x_, (int)y_);
						// The route map is built outward from the character's current cell. It is
						// then used to find the lowest map chip beside the target and the route
						// node nearest to that chip.
						RouteMap rmap = apdat_.mapFactory_.GetRouteMapDFS(false, cellLocation[0], cellLocation[1]);

						MapChipF lowest = apdat_.GetLowestMapChip(rmap, chip.GetXi(), chip.GetYi());

						// routeNode stays null when no lowest chip is found or no neighbor node
						// exists; the direct walk in the else branch then handles it.
						RouteNode routeNode = null;
						if (lowest != null)
						{
							routeNode = apdat_.GetNearNeighborNode(rmap, lowest.GetXi(), lowest.GetYi(), -1);
						}


						// addDitect is passed as the last argument of the final move. It is -5 by
						// default and 0 for chips with flag 16777216, so those chips are
						// approached with no offset.
						int addDitect = -5;
						if (chip.Check(16777216))
						{
							addDitect = 0;
						}

						if (routeNode != null)
						{
							// mapchips_ is indexed row first ([y][x][0]), so the route node's y_
							// picks the row.
							MapChipF routeNodeChip = (MapChipF)apdat_.mapFactory_.mapchips_[(int)routeNode.y_][(int)routeNode.x_][0];
							// The four commands are queued in walking order: reach the route node,
							// mark the visit as ready at the lowest chip, step onto that chip,
							// then visit. Reordering them would start the visit before the
							// character arrives.
							AddCommandMoveRoute(routeNodeChip.GetCenter()[0], routeNodeChip.GetCenter()[1]);
							AddCommandVisitReady(lowest.GetXi(), lowest.GetYi());
							AddCommandMoveRoute(lowest.GetCenter()[0], lowest.GetCenter()[1], 0, addDitect);
							AddCommandVisit();
						}
						else
						{
							// Without a route node the character walks straight to the target
							// chip's center and visits it, with no ready step.
							AddCommandMoveRoute(chip.GetCenter()[0], chip.GetCenter()[1], 0, addDitect);
							AddCommandVisit();
						}
					}
				}

				if (type_ == 4)
				{
					// chindonNumber_ 0 is the troupe leader, which plans moves; any other number
					// is a follower that copies the leader.
					if (chindonNumber_ == 0)
					{
						bool end = false;
						if (chindonCmEnd_)
						{
							end = true;
						}
						// The limit 2 + Util.Random(3) is re-rolled every time the leader plans. A
						// play count of exactly 2 or 3 may therefore end the round on one call but
						// not on another.
						if (chindonPlayCnt_ >= 2 + Util.Random(3))
						{
							end = true;
						}

						if (!end)
						{
							// The lot rectangle comes from lot_ (x, y, width). Its height runs
							// down to two cells above the factory chip's first row, so the factory
							// area is never searched.
							int lotX = apdat_.mapFactory_.lot_[0];
							int lotY = apdat_.mapFactory_.lot_[1];
							int lotW = apdat_.mapFactory_.lot_[2];
							int lotH = apdat_.mapFactory_.GetFactoryChip().mapchips_[0][0].GetYi() - 2 - lotY;

							int[] cellLocation = apdat_.mapFactory_.GetCellLocation((int)x_, (int)y_);

							List<MapChip> list = new List<MapChip>();
							for (int yy = 0; yy < lotH; yy++)
							{
								for (int xx = 0; xx < lotW; xx++)
								{
									int cx = lotX + xx;
									int cy = lotY + yy;

									// The leader's own cell is skipped, which forces a real move
									// to another cell each round.
									if (cx == cellLocation[0] && cy == cellLocation[1])
									{
										continue;
									}

									MapChip chip = apdat_.mapFactory_.mapchips_[cy][cx][0];
									// Only chips with flag 4 are candidates. If none remain in the
									// lot, the round ends and the troupe leaves.
									if (chip.Check(4))
									{
										list.Add(chip);
									}
								}
							}
							if (list.Count == 0)
							{
								end = true;
							}
							else
							{
								// The index parameter is reused here as the random pick. The value
								// passed in by the caller is overwritten at this point.
								index = Util.Random(list.Count);
								MapChip chip = list[index];

								AddCommandMoveRoute(chip.GetCenter()[0], chip.GetCenter()[1]);
								// After arriving, the leader plays at that cell for 600 via
								// AddCommandChindon.
								AddCommandChindon(chip.GetXi(), chip.GetYi(), 600);
							}
						}

						if (end)
						{
							// Exit path: walk to a random fallback chip and remove the leader.
							// Followers notice the missing track later and remove themselves.
							MapChip chip = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
							AddCommandMoveRoute(chip.GetCenter()[0], chip.GetCenter()[1]);
							AddCommandRemove();
						}
					}
					else
					{
						// Followers steer off the leader returned by GetChindonTrack, not off
						// their own commands.
						Human track = GetChindonTrack();
						if (track != null)
						{
							if (track.vx_ == 0 && track.vy_ == 0)
							{
								// offset1 is two steps round DIRECT4 from the leader's direction.
								// offset2 is one step either way: follower 1 goes one way, every
								// other number the other. Adding DIRECT4.Length keeps the index
								// non-negative when dir_ is 0.
								int[] offset1 = AppData.DIRECT4[(track.dir_ + 2) % AppData.DIRECT4.Length];
								int[] offset2 = null;
								if (chindonNumber_ == 1)
								{
									offset2 = AppData.DIRECT4[(track.dir_ + 1 + AppData.DIRECT4.Length) % AppData.DIRECT4.Length];
								}
								else
								{
									offset2 = AppData.DIRECT4[(track.dir_ - 1 + AppData.DIRECT4.Length) % AppData.DIRECT4.Length];
								}

								// The formation slot is measured from the leader's position.
								// Because offset2 is mirrored, followers 1 and 2 stand on opposite
								// sides of the leader's rear.
								float mx = track.x_ + offset1[0] * SCR_STUDY + offset2[0] * 6;
								float my = track.y_ + offset1[1] * 8 + offset2[1] * 4;

								// The follower takes the leader's facing only when Move returns
								// true, which happens on the frame it reaches the slot.
								bool b = Move(mx, my, GetMoveSpeed());
								if (b)
								{
									dir_ = track.dir_;
								}
							}
							else
							{
								// While the leader walks, the follower replays the leader's
								// footprint list at trackOffset_. When that index is beyond the
								// list, the follower does not move this frame.
								if (trackOffset_ < track.chindonFootPrint_.Count)
								{
									Move(track.chindonFootPrint_[trackOffset_][0], track.chindonFootPrint_[trackOffset_][1], GetMoveSpeed());
								}
							}
						}
						else
						{
							// Without a leader the follower removes itself and returns, skipping
							// the velocity bookkeeping at the end.
							AddCommandRemove();
							return;
						}
					}
				}
            }
			else if (type_ == 1)
            {
                // While blow_ is positive the car is left entirely alone. The return also skips
                // the line-change and push-decay tail, so exVX_ and exVY_ keep their values.
                if (blow_ > 0)
                {
                    return;
                }

                // maxRapid and accel are local working copies. Every limit below lowers or raises
                // them before they are applied to rapid_ near the end.
                float maxRapid = GetMaxRapid();
                float accel = GetAccel();

                bool bAdjustMode = false;

                // A manual brake removes all acceleration. The actual speed loss is applied later,
                // in the brake block.
                if (userBrake_)
                {
                    accel = 0;
                }

                // changeLineWait_ is counted down every frame with no floor. Later code only tests
                // whether it is <= 0.
                changeLineWait_--;

                // errLine_ is a shared static field set to a different number at each stage, so
                // the last stage reached can be read elsewhere.
                RaceForm.errLine_ = 1000;

                // Team 0 cars lose top speed when their durability is low, unless aura or
                // adrenergic boost is active.
                if (team_ == 0)
                {
                    if (!CheckAura() && !CheckAdrenerigicBoost())
                    {
                        // per is durability as a percentage of the spec value. Example: durability
                        // 30 of a spec of 120 gives 25. When that is below BSMOKE_RATIO, the limit
                        // is eased from min(7, maxRapid) toward maxRapid along a span of 30.
                        // bAdjustMode then blocks the slipstream bonus.
                        int per = car_.durability_ * 100 / car_.GetSpeck(0, true, true);
                        if (per < BSMOKE_RATIO)
                        {
                            float wk = AppData.ClampMax(7, maxRapid);
                            maxRapid = Graph.Easing(wk, maxRapid, 30, per, -80);
                            bAdjustMode = true;
                        }
                    }
                }

                RaceForm.errLine_ = 1001;

                RaceForm.errLine_ = 1002;

                // More than 20 frames after the goal, the top speed is capped at 8.
                if (goal_ && goalFrame_ > 20)
                {
                    if (maxRapid > 8)
                    {
                        maxRapid = 8;
                    }
                }

                // courseDirect is an index into ROTATE8VECTOR. It is the rotate_ of a straight or
                // the inAngle_ of a corner, and serves as the fallback heading when no usable
                // route target exists.
                int section = GetThisSection();

                int courseDirect;

                if (apdat_.mapRace_.course_[section].GetNodeType() == 0)
                {
                    StraightNode node = apdat_.mapRace_.course_[section] as StraightNode;
                    courseDirect = node.rotate_;
                }
                else
                {
                    CornerNode node = apdat_.mapRace_.course_[section] as CornerNode;
                    courseDirect = node.inAngle_;
                }

                RaceForm.errLine_ = 1003;

                RaceRouteNode route0 = null;
                RaceRouteNode route1 = null;
                RaceRouteNode route2 = null;
                // Each of route0, route1 and route2 takes the first node in route_ carrying its
                // flag: 2, 1 and 128. One node can fill several of them.
                for (int i = 0; i < route_.Size(); i++)
                {
                    RaceRouteNode node = route_.ElementAt(i) as RaceRouteNode;
                    if (route1 == null)
                    {
                        if (node.Check(1))
                        {
                            route1 = node;
                        }
                    }
                    if (route0 == null)
                    {
                        if (node.Check(2))
                        {
                            route0 = node;
                        }
                    }
                    if (route2 == null)
                    {
                        if (node.Check(128))
                        {
                            route2 = node;
                        }
                    }
                }
                // For a corner node, route0's speed is recomputed every frame from the current
                // steering. It takes the lower of the radius-based speed and the corner's own
                // maximum, then applies AdjustLeaveSpeed.
                if (route0 != null)
                {
                    if (route0.cornerSection_ != -1)
                    {
                        route0.cornerSteering_ = GetSteering();

                        route0.speed_ = AppData.ClampMax(CalcSpeed(route0.cornerRadius_, route0.cornerSteering_), GetCornerNodeMaxSpeed(route0.cornerSection_));

                        route0.speed_ = AdjustLeaveSpeed(route0.speed_);
                    }
                }
                // route2 uses the corner maximum without the radius formula, so its limit does not
                // depend on steering.
                if (route2!= null)
                {
                    if (route2.cornerSection_ != -1)
                    {
                        route2.cornerSteering_ = GetSteering();
                        route2.speed_ = GetCornerNodeMaxSpeed(route2.cornerSection_);
                        route2.speed_ = AdjustLeaveSpeed(route2.speed_);
                    }
                }

                bool remakeRoute = false;
                if (route1 != null)
                {
                    // The remake countdown fires once, on the frame it reaches 0. The route is
                    // actually rebuilt at the end of the race branch, after steering has used the
                    // old nodes.
                    if (route1.remakeRouteWait_ > 0)
                    {

                        route1.remakeRouteWait_--;

                        if (route1.remakeRouteWait_ == 0)
                        {
                            remakeRoute = true;
                        }
                    }
                }

                RaceForm.errLine_ = 1004;
                if (route1 != null)
                {
                    // Early corner exit on S-bends. This applies while route1 has flag 8, the car
                    // is in a corner section, the straight after it is shorter than 400, and that
                    // corner and the next one turn opposite ways by the sign of rotate_.
                    if (route1.Check(8))
                    {
                        if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1)
                        {



                            // The previous section is taken modulo the course length, so section 0
                            // wraps to the last node.
                            StraightNode beforeNode = apdat_.mapRace_.course_[(GetThisSection() - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length] as StraightNode;
                            CornerNode nextCornerNode = apdat_.mapRace_.course_[GetThisSection()] as CornerNode;
                            StraightNode nextStraightNode = apdat_.mapRace_.course_[targetSection_] as StraightNode;
                            CornerNode nextCorner2Node = apdat_.mapRace_.course_[(targetSection_ + 1) % apdat_.mapRace_.course_.Length] as CornerNode;



                            RaceForm.errLine_ = 1005;

                            if (nextStraightNode.length_ < 400)
                            {

                                if ((nextCorner2Node.rotate_ < 0 && nextCornerNode.rotate_ >= 0) ||
                                    (nextCornerNode.rotate_ < 0 && nextCorner2Node.rotate_ >= 0))
                                {
                                    Vector3D vdinner = nextCornerNode.innerPoint_;
                                    Vector3D vdNormal = nextStraightNode.normal_;
                                    // On a reversed corner the test line moves to the outer point
                                    // and uses the previous straight's normal instead of the next
                                    // one's.
                                    if (nextCornerNode.CheckReverse())
                                    {
                                        vdinner = nextCornerNode.outerPoint_;
                                        vdNormal = beforeNode.normal_;
                                    }


                                    RaceForm.errLine_ = 1006;

                                    float bx = vdinner.GetX();
                                    float bz = vdinner.GetZ();
                                    // The sign of this dot product between (car − point) and the
                                    // normal tells which side of the line through the reference
                                    // point the car is on. Zero or more means the car has crossed
                                    // it.
                                    float angle = KairoMath.DotProduct(bx, bz, x_, y_, bx + vdNormal.GetX(), bz + vdNormal.GetZ());
                                    if (angle >= 0)
                                    {
                                        // Crossing switches route1 from flag 8 (arc steering) to
                                        // flag 16, which holds a fixed heading of the straight's
                                        // rotate_ × 45. It also clears the circle so the arc code
                                        // is not used again. The cornering experience is awarded
                                        // here, once per switch.
                                        route1.flag_ = BitUtil.Off(route1.flag_, 8);
                                        route1.flag_ |= 16;
                                        route1.targetRot_ = nextStraightNode.rotate_ * 45;
                                        route1.circleCenter_ = null;
                                        triangle_[0] = null;
                                        AddAcquireExpValue(AcquireExpType.Cornering, (int)route1.cornerRadius_);
                                        corneringRevision_ = 0;
                                        startCornering_ = false;
                                        startStriaght_ = false;
                                    }



                                    RaceForm.errLine_ = 1007;


                                }
                            }
                        }
                    }
                }

                RaceForm.errLine_ = 1008;

                // team12 marks cars of a non-zero team whose team type is 0. They slipstream only
                // under the extra rules below.
                bool team12 = team_ != 0 && apdat_.teamData_[team_].type_ == 0;

                bool isSlipstream = false;

                // tmpval is the Wind skill value. It both widens the slipstream bonus and, for
                // team12 cars, lifts the early-race ban.
                int tmpval = GetSkillValue(apdat_.skillData_[(int)SkillData.Script.Wind]);

                if (team_ == 0 || apdat_.teamData_[team_].type_ == 1 || team12)
                {
                    // The loop stops at the first car that offers slipstream, so only one source
                    // counts per frame.
                    for (int i = 0; i < apdat_.humans_[1].Size(); i++)
                    {
                        Human human = apdat_.humans_[1].ElementAt(i) as Human;

                        if (human == this)
                        {
                            continue;
                        }
                        if (human.destroy_)
                        {
                            continue;
                        }

                        // Cars whose IsSkyCollision results differ never affect each other, here
                        // and in the collision search below.
                        if (IsSkyCollision() != human.IsSkyCollision())
                        {
                            continue;
                        }




                        if (team12)
                        {
                            // HE_player is set when any team 0 car is ranked exactly one place
                            // ahead of this car's rank number.
                            bool HE_player = false;
                            for (int j = 0; j < apdat_.humans_[1].Size(); j++)
                            {
                                Human h_o = apdat_.humans_[1].ElementAt(j) as Human;
                                if (h_o.team_ == 0)
                                {
                                    if (h_o.rank_ == rank_ - 1)
                                    {
                                        HE_player = true;
                                    }
                                }
                            }

                            if (dataRank_ != 0)
                            {
                                if (tmpval <= 0)
                                {
                                    int startDashRatio = 80;
                                    if (dataRank_ == 1 || HE_player)
                                    {
                                        startDashRatio = STARTDASH_LENGTH;
                                    }
                                    // Early-race ban for team12 cars with a non-zero dataRank_ and
                                    // no Wind skill. Until movingTotalPosition_ passes
                                    // startDashRatio percent of the total lap distance, no
                                    // slipstream is taken, unless lastSpurt_ is set. Example:
                                    // ratio 80 on a 10000 total means no slipstream before 8000.
                                    if (!lastSpurt_ && movingTotalPosition_ < apdat_.mapRace_.GetTotalLapsDistance() * startDashRatio / 100f)
                                    {
                                        continue;
                                    }
                                }
                            }


                            if (human.dataRank_ == -1)
                            {
                                // Against a car with dataRank_ -1, slipstream is refused when that
                                // car's rank number is at least two below this one's. Otherwise it
                                // is refused behind any car with a lower dataRank_.
                                if (human.rank_ + 2 <= rank_)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (dataRank_ > human.dataRank_)
                                {
                                    continue;
                                }
                            }
                        }



                        float dl = JMath.Abs(movingLine_ - human.movingLine_);


                        // The two cars must be less than 20 line units apart sideways.
                        if (dl >= 20)
                        {
                            continue;
                        }

                        float hx = GetDistDifference(human);

                        // The wake length grows with the leading car's speed. At rapid 8 it is 25
                        // × 4 = 100. At rapid 10 it is 150, which is halved above 140 to 145.
                        // Speeds of 4 or less give 0, so slow cars never give slipstream.
                        float MAXD = 25 * AppData.Clamp(human.rapid_ - 4, 0, 9);
                        if (MAXD > 140)
                        {
                            MAXD = 140 + (MAXD - 140) / 2;
                        }
                        if (MAXD > 200)
                        {
                            MAXD = 200;
                        }

                        float dmin = 10;



                        // The leader must be at least 10 ahead and inside the wake length.
                        if (dmin <= hx && hx < MAXD)
                        {
                            isSlipstream = true;
                            break;
                        }
                    }
                }




                RaceForm.errLine_ = 1009;


                float slipMax = 60;
                if (isSlipstream)
                {
                    // exSlipstream_ builds by 1 per frame up to slipMax + 40 = 100 and falls by 2
                    // per frame. From 100 it takes 20 frames to drop back to slipMax after the
                    // wake is lost.
                    exSlipstream_ = AppData.ClampMax(exSlipstream_ + 1, slipMax + 40);
                }
                else
                {
                    exSlipstream_ = AppData.ClampMin(exSlipstream_ - 2, 0);
                }

                // slipstream
                if (exSlipstream_ > 0 && !bAdjustMode)
                {
                    float ss = 1;
                    // The bonus ceiling ss is 1 plus the Wind skill percent: Wind 50 gives 1.5.
                    // Both acceleration and top speed are eased toward it over slipMax using
                    // exSlipstream_.
                    ss += ss * tmpval / 100;

                    accel += Graph.Easing(0, ss, slipMax, exSlipstream_);

                    maxRapid += Graph.Easing(0, ss, slipMax, exSlipstream_);

                    // isWind_ is set here but not cleared anywhere in this method.
                    if (GetSkillValue(apdat_.skillData_[(int)SkillData.Script.Wind]) > 0)
                    {
                        isWind_ = true;
                    }
                }


                

                if (route0 != null)
                {
                    // The corner speed of route0 caps the top speed after all the bonuses, so
                    // slipstream cannot carry a car into a corner too fast.
                    if (maxRapid > route0.speed_)
                    {
                        maxRapid = route0.speed_;
                    }
                }

                bool turboEffect = false;

                // Turbo parts add acceleration when the car is moving below its limit. Only the
                // SCR_HEAP_UP and SCR_HEAL indices can pass the test at 599, so any index between
                // them adds nothing.
                for (int i = SCR_HEAP_UP; i <= SCR_HEAL; i++)
                {
                    if (partsPerformances_[i] <= 0)
                    {
                        continue;
                    }
                    if (rapid_ == 0 || rapid_ >= maxRapid)
                    {
                        continue;
                    }

                    int startRatio = 0;
                    int fin0Ratio = 0;
                    int fin1Ratio = 0;
                    int perform0 = 0;
                    int perform1 = 0;

                    // The SCR_HEAP_UP profile works from 70% to 100% of wwMax. The other profile
                    // works from 0 to 80% and starts from the SCR_HEAL part's performance value.
                    if (i == SCR_HEAP_UP)
                    {
                        startRatio = 70;
                        fin0Ratio = 50;
                        fin1Ratio = 100;
                        perform0 = partsPerformances_[SCR_HEAP_UP];
                        perform1 = 0;
                    }
                    else
                    {
                        startRatio = 0;
                        fin0Ratio = partsPerformances_[SCR_HEAL];
                        fin1Ratio = 80;
                        perform0 = 50;
                        perform1 = -50;
                    }

                    // wwMax is the base top speed capped at STEERING_ANGLE_MAX, and it sets the
                    // speed window for both profiles.
                    float wwMax = baseMaxRapid_;
                    if (wwMax > STEERING_ANGLE_MAX)
                    {
                        wwMax = STEERING_ANGLE_MAX;
                    }

                    float startVal = wwMax * startRatio / 100;
                    float finVal = wwMax * fin1Ratio / 100;

                    if (finVal != startVal)
                    {
                        if ((i == SCR_HEAP_UP && startVal <= rapid_) || (i == SCR_HEAL && rapid_ <= finVal))
                        {
                            // w is the car's position inside the window as a percentage from 0 to
                            // 100. Example: wwMax 10 on the SCR_HEAP_UP profile gives the window 7
                            // to 10, and rapid_ 8.5 gives w = 50.
                            float w = AppData.Clamp((rapid_ - startVal) * 100 / (finVal - startVal), 0, 100);

                            float wwww = Graph.Easing(fin0Ratio, perform0, 100, w, perform1);

                            accel += 1 * wwww / 100;

                            // turboRatio_ follows w when the bonus curve rises and 100 − w when it
                            // falls.
                            if (fin0Ratio < perform0)
                            {
                                turboRatio_ = (int)w;
                            }
                            else
                            {
                                turboRatio_ = 100 - (int)w;
                            }

                            // The modulo keeps the turbo frame counter from running past
                            // int.MaxValue. It is reset to 0 on any frame without turbo.
                            turboFrame_ = (turboFrame_ + 1) % int.MaxValue;

                            turboEffect = true;
                        }
                    }
                }

                // Start dash covers the first STARTDASH_LENGTH frames of the race. accel is scaled
                // by startDashVal as a percentage, eased from the spec value toward 100.
                if (startDashFrame_ < STARTDASH_LENGTH)
                {
                    int ave = speck_[17];
                    // Spec values above 100 count double past 100: 120 becomes 140.
                    if (ave > 100)
                    {
                        ave = 100 + (ave - 100) * 2;
                    }
                    int startDashVal = Graph.Easing(ave, 100, STARTDASH_LENGTH, startDashFrame_, -80);

                    if (GetSkillValue(SkillData.Script.RocketStart) > 0)
                    {
                        rocketFrame_ = (rocketFrame_ + 1) % int.MaxValue;

                        rocketRatio_ = Graph.Easing(100, 0, STARTDASH_LENGTH, startDashFrame_, -80);

                        // Rocket start stacks on top of the dash. With rocketRatio_ 100 and
                        // startDashVal 140, the value becomes 280 and then 5280, so accel is
                        // scaled by 52.8 before the damping loop below.
                        startDashVal += startDashVal * rocketRatio_ / 100;
                        startDashVal += 5000 * rocketRatio_ / 100;

                    }

                    if (startDashFrame_ == 0)
                    {
                        // On the very first dash frame, a car with the BarrierRace skill calls
                        // SetFukidashi with that skill's id.
                        if (GetSkillValue(apdat_.skillData_[(int)SkillData.Script.BarrierRace]) > 0)
                        {
                            SetFukidashi(45, 20, 0, (int)SkillData.Script.BarrierRace);
                        }
                    }

                    accel = accel * startDashVal / 100;


                    // startDashFrame_ only grows, so once it reaches STARTDASH_LENGTH the dash is
                    // over for the rest of the race.
                    startDashFrame_++;
                }
                else
                {
                    rocketFrame_ = 0;
                    rocketRatio_ = 0;
                }

                // AURA
                if (CheckAura())
                {
                    // auraFrame_ counts aura frames. Past GetAuraTime the aura type is cleared on
                    // the driver data and the game autosaves, so the spent aura is stored.
                    auraFrame_++;

                    int frms = GetAuraTime();

                    if (auraFrame_ > frms)
                    {
                        driver_.useAuraType_ = -1;

                        apdat_.AutoSave();
                    }
                }

                RaceForm.errLine_ = 1010;


                if (route1 != null)
                {
                    if (route1.Check(64))
                    {
						// A route node with flag 64 requests its own line, but only while no line
						// change is in progress. On reversed layouts the line is mirrored with 100
						// − line, since lines run 0–100 across the road.
						if (changeLine_ == -1)
                        {
                            int changeLine = (int)route1.line_;
                            if (CheckLineReverse())
                            {
                                changeLine = 100 - changeLine;
                            }
                            ChangeLine(changeLine);
                        }
                    }
                }

                RaceForm.errLine_ = 1011;
                // Cars hugging an edge (line below 10 or above 90) are pulled to 15 or 85. This
                // happens only when CheckDart(true) holds or the car is in the first two or last
                // two sections.
                if (changeLine_ == -1)
                {
                    int changeLine = -1;
                    if (movingLine_ < 10)
                    {
                        changeLine = 15;
                    }
                    else if (90 < movingLine_)
                    {
                        changeLine = 85;
                    }
                    if (changeLine != -1)
                    {
                        if (CheckDart(true) || section == 0 || section == 1 || section == apdat_.mapRace_.course_.Length - 1 || section == apdat_.mapRace_.course_.Length - 2)
                        {
                            ChangeLine(changeLine);
                        }
                    }
                }



                // maxRapid0 is the current speed with a floor of 1. Tackling uses it later to pick
                // targets at least this fast.
                float maxRapid0 = rapid_;
                if (maxRapid0 < 1)
                {
                    maxRapid0 = 1;
                }
                float revole = GetGearRevise();
                RaceForm.errLine_ = 1012;
                // accelAfter is the gear-adjusted acceleration. The loop below damps it, and chMax
                // sets how much it may keep: 1 normally, 3 with the SCR_HEAL part, 15 with aura or
                // adrenergic boost.
                float accelAfter = revole *accel;
                int chMax = 1;

                if (partsPerformances_[SCR_HEAL] > 0)
                {
                    chMax = 3;
                }

                if (CheckAura() || CheckAdrenerigicBoost())
                {
                    chMax = 15;
                }

                // Each pass halves the excess over chMax × 0.05 and raises the threshold. Example
                // with chMax 1 and accelAfter 0.2: 0.05 + 0.075 = 0.125, then 0.1 + 0.0125 =
                // 0.1125, then it stops under 0.15.
                while (true)
                {
                    float maxrm = chMax * 5.0f / 100;
                    if (accelAfter > maxrm)
                    {
                        accelAfter = maxrm + (accelAfter - maxrm) / 2;
                    }
                    else
                    {
                        break;
                    }

                    chMax++;
                }

                // revole is rewritten so that revole × accel equals the damped value. When accel
                // is 0, revole keeps the raw gear factor.
                if (accel > 0)
                {
                    revole = accelAfter / accel;
                }

                if (route1 != null)
                {
                    // Flag 16 on route1 (a fixed exit heading) stops all acceleration.
                    if (route1.Check(16))
                    {
                        revole = 0;
                    }
                }


                // 手動ブレーキ
                if (userBrake_)
                {
                    // ブレーキ中はアクセルを離している状態
                    float brake = GetBrake();

                    // The manual brake removes GetBrake() × mul per frame and never goes below
                    // zero.
                    rapid_ = AppData.ClampMin(rapid_ - brake * mul, 0);

                    breakFrame_++;
                    // smokelen is the smoke interval from an easing on the current speed. Smoke
                    // appears on braking frames that are multiples of it.
                    int smokelen = Graph.Easing(SCR_HEAP_UP, 3, SCR_HEAP_UP, (int)rapid_);

                    if (breakFrame_ % smokelen == 0)
                    {
                        apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0);
                    }
                    checkBrake_ = true;
                }
                else
                {
                    breakFrame_ = 0;
                }


                // tmpkersbrake records the KERS counter so the code can tell whether this frame's
                // braking added to it.
                int tmpkersbrake = kersBrake_;

                if (route2 != null)
                {
                    // route2 pre-braking compares the speed predicted after this frame's
                    // acceleration with route2's limit.
                    if (rapid_ + revole * accel > route2.speed_)
                    {
                        if (rapid_ > 0)
                        {
                            float brake = GetBrake() * 0.75f;
                            float limitRapid = route2.speed_;
                            float dx = route2.pos_[0] - x_;
                            float dy = route2.pos_[1] - y_;
                            // d is the number of frames needed to reach route2 at the current
                            // speed. d × brake is the speed that can be shed in that time at three
                            // quarters braking.
                            float d = FastMath.Sqrt(dx * dx + dy * dy) / rapid_;

                            // Braking starts only when waiting longer would be too late. Example:
                            // 300 away at speed 10 gives d 30; with a braking value of 0.2 × 0.75
                            // = 0.15 that sheds 4.5. A predicted 12 against a limit of 6 is 6 too
                            // fast, which exceeds 4.5, so the car brakes now.
                            if (d * brake < rapid_ + revole * accel - limitRapid)
                            {
                                revole = 0;

                                if (limitRapid < rapid_)
                                {
                                    // Within 10 frames of the node, full braking replaces the
                                    // three-quarter rate.
                                    if (d < 10)
                                    {
                                        brake = GetBrake();
                                    }

                                    // ClampMin stops the braking at the limit, so the car never
                                    // drops below route2's speed here.
                                    rapid_ = AppData.ClampMin(rapid_ - brake * mul, limitRapid);

                                    // With KERS and no aura or nitro, and GetH() below 1, braking
                                    // grows kersBrake_ and makes smoke on every fifth count.
                                    if (!CheckAura() && !CheckNitro() && CheckKers() && GetH() < 1)
                                    {
                                        if (kersBrake_ % 5 == 0)
                                        {
                                            apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0);
                                        }
                                        kersBrake_++;
                                        checkBrake_ = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // If nothing added to kersBrake_ this frame, it resets. It therefore counts only
                // consecutive KERS braking frames.
                if (kersBrake_ == tmpkersbrake)
                {
                    kersBrake_ = 0;
                }


                RaceForm.errLine_ = 1013;








                // Corner approach: in a corner section, the car looks ahead to the corner two
                // sections on, past the straight at targetSection_, and brakes for that corner's
                // maximum speed.
                if (apdat_.mapRace_.course_[section].GetNodeType() == 1)
                {
                    int ix0 = (section + 2) % apdat_.mapRace_.course_.Length;
                    CornerNode nextCornerNode = apdat_.mapRace_.course_[ix0] as CornerNode;
                    StraightNode nextStraightNode = apdat_.mapRace_.course_[targetSection_] as StraightNode;

                    // The braking reference point is that corner's best-line circle center, pushed
                    // along the straight's normal by the circle radius.
                    float bx = nextCornerNode.bestCircleX_ + nextStraightNode.normal_.GetX() * nextCornerNode.bestCircleRad_;
                    float bz = nextCornerNode.bestCircleY_ + nextStraightNode.normal_.GetZ() * nextCornerNode.bestCircleRad_;

                    float limitRapid = GetCornerNodeMaxSpeed(ix0);

                    if (rapid_ + revole * accel > limitRapid)
                    {
                        float brake = GetBrake() * 0.75f;
                        float dx = bx - x_;
                        float dy = bz - y_;
                        float tmp = rapid_ + revole * accel;
                        if (tmp > 0)
                        {
                            // Unlike the route2 test, the frame count here divides by the
                            // predicted speed rather than the current one. The tmp > 0 check
                            // guards that division.
                            float d = FastMath.Sqrt(dx * dx + dy * dy) / tmp;

                            if (d * brake < rapid_ + revole * accel - limitRapid)
                            {
                                revole = 0;

                                if (limitRapid < rapid_)
                                {
                                    if (d < 10)
                                    {
                                        brake = GetBrake();
                                    }

                                    rapid_ = AppData.ClampMin(rapid_ - brake * mul, limitRapid);
                                }
                            }
                        }
                    }
                }

                RaceForm.errLine_ = 1014;









                if (route0 != null)
                {
                    if (rapid_ > route0.speed_)
                    {
                        if (rapid_ > 0)
                        {
                            // route0 uses a 1.2× braking rate, the hardest of the three.
                            float brake = GetBrake() * 1.2f;
                            float limitRapid = route0.speed_;
                            // Once route0 is the active arc (flag 8), the car brakes at once with
                            // no look-ahead and no acceleration.
                            if (route0.Check(8))
                            {
                                rapid_ = AppData.ClampMin(rapid_ - brake * mul, limitRapid);
                                revole = 0;
                            }
                            else
                            {
                                float dx = route0.pos_[0] - x_;
                                float dy = route0.pos_[1] - y_;
                                float d = FastMath.Sqrt(dx * dx + dy * dy) / rapid_;

                                // Otherwise the same distance test as for route2 is used, but
                                // against the current speed alone.
                                if (d * brake < rapid_ - route0.speed_)
                                {
                                    float brake0 = rapid_;
                                    rapid_ = AppData.ClampMin(rapid_ - brake * mul, limitRapid);
                                    revole = 0;
                                    // Smoke and the brake flag appear only when this frame shed
                                    // more than one normal GetBrake(), which needs mul above about
                                    // 0.83, and GetH() is at most 1.
                                    if (brake0 - rapid_ > GetBrake())
                                    {
                                        if (GetH() <= 1)
                                        {
                                            apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0);

                                            checkBrake_ = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }



                RaceForm.errLine_ = 1015;




                if (route0 != null)
                {
                    if (route0.Check(8))
                    {




                        // Even below route0's speed, acceleration stays off while the car is
                        // faster than the active arc's speed.
                        float cornerSpeed = route0.speed_;
                        if (cornerSpeed < rapid_)
                        {
                            revole = 0;
                        }
                    }
                }



                // 次に前にあたる車をサーチ
                bool last = apdat_.allHumans_.IndexOf(this) == apdat_.allHumans_.Size() - 1;
                // The search finds the nearest car ahead in the same lane band. colHuman stays
                // null and distMin stays int.MaxValue when there is none.
                Human colHuman = null;
                float distMin = int.MaxValue;
                for (int i = 0; i < apdat_.humans_[1].Size(); i++)
                {
                    Human human = apdat_.humans_[1].ElementAt(i) as Human;

                    if (human == this)
                    {
                        continue;
                    }
                    if (human.destroy_)
                    {
                        continue;
                    }

                    if (IsSkyCollision() != human.IsSkyCollision())
                    {
                        continue;
                    }

                    // Only cars whose line gap fits within the line width covering both hit radii
                    // can block this car.
                    float lineWidth = GetLineWidth(GetHitRadius() + human.GetHitRadius());
                    float diff = JMath.Abs(movingLine_ - human.movingLine_);
                    if (lineWidth < diff)
                    {
                        continue;
                    }
                    float rr = GetDistDifference(human);
                    // A car counts only if its distance difference is above the combined radii
                    // minus 10. Cars behind or already alongside are ignored.
                    if (rr <= GetHitRadius() + human.GetHitRadius() - 10)
                    {
                        continue;
                    }

                    // 自分より前の確定

                    if (colHuman == null)
                    {
                        colHuman = human;
                        distMin = rr;
                    }
                    else
                    {
                        if (rr < distMin)
                        {
                            colHuman = human;
                            distMin = rr;
                        }
                    }
                }

                RaceForm.errLine_ = 1016;

                // passCar_ is the car being overtaken. It is kept only while the pass is still
                // possible.
                if (passCar_ != null)
                {
                    float fDist;

                    float fx0 = 0;
                    {
                        // The collision result is reused when the pass target is also the nearest
                        // car ahead; otherwise the gap is measured again.
                        if (colHuman == passCar_)
                        {
                            fx0 = distMin;
                        }
                        else
                        {
                            fx0 = GetDistDifference(passCar_);
                        }
                    }

                    fDist = fx0;


                    // Fully past the target, by its combined radius behind, the pass ends.
                    // Clearing changeLine_ stops the car swinging back while still turning, as the
                    // existing note says.
                    if (fDist <= -(GetHitRadius() + passCar_.GetHitRadius()))
                    {
                        passCar_ = null;
                        // エーグーアがカーブ曲がりながら、
                        // そのまま戻ってしまうのを防ぐ
                        changeLine_ = -1;
                    }
                    else
                    {
                        // More than 200 ahead, the target is too far to keep chasing.
                        if (fDist > 200)
                        {
                            passCar_ = null;
                        }
                    }

                    if (passCar_ != null)
                    {
                        // Once within the car's own hit radius, a speed advantage below 0.2 is not
                        // enough, so the pass is dropped.
                        if (fDist <= GetHitRadius())
                        {
                            float ss = rapid_ - passCar_.rapid_;
                            if (ss < 0.2f)
                            {
                                passCar_ = null;
                            }
                        }
                    }
                }

                RaceForm.errLine_ = 1017;

                if (colHuman != null)
                {
                    // The car being tackled is left out of the pass and line-dodge logic.
                    if (colHuman != tackleCar_)
                    {
                        Human hc = colHuman;

                        float spdif = rapid_ - hc.rapid_;
                        // dist is the clear gap between the two bodies, floored at 0.
                        float dist = AppData.ClampMin(distMin - (GetHitRadius() + hc.GetHitRadius()), 0);

                        if (passCar_ != null && passCar_ != hc)
                        {
                            // A nearer blocker inside the combined radii of the current pass
                            // target cancels that pass in favour of the blocker.
                            if (dist < GetHitRadius() + passCar_.GetHitRadius())
                            {
                                passCar_ = null;
                            }
                        }

                        RaceForm.errLine_ = 1018;

                        // Dodging is only considered when closing at 0.2 or more. tv is the number
                        // of frames until contact.
                        if (spdif >= 0.2f)
                        {
                            if (spdif != 0)
                            {
                                float tv = dist / spdif;
                                if (tv >= 2)
                                {
                                    // A dodge is tried when contact is 2 to 20 frames away, or
                                    // when the gap is under 20 and contact is at least 2 frames
                                    // away.
                                    if (tv < 20 || dist < 20)
                                    {
                                        float lineWidth = GetLineWidth(GetHitRadius() + hc.GetHitRadius());
                                        float newLine = float.NaN;

                                        // The target line is lineWidth + 10 from the blocker's
                                        // line. Example: this car at 60, blocker at 50, addLine 20
                                        // gives rr −1 and a target of 30.
                                        float addLine = lineWidth + 10;

                                        int rr = 1;
                                        if (movingLine_ > hc.movingLine_)
                                        {
                                            rr = -1;
                                        }
                                        int targetLine = (int)(hc.movingLine_ + addLine * rr);

                                        // Targets outside SCR_CHINDON to 86 switch to the
                                        // blocker's other side. A target that is in range but
                                        // refused by CheckLineChange is not retried on the other
                                        // side.
                                        if (SCR_CHINDON <= targetLine && targetLine <= 86)
                                        {
                                            if (CheckLineChange(targetLine))
                                            {
                                                newLine = targetLine;
                                            }
                                        }
                                        else
                                        {
                                            targetLine = (int)(hc.movingLine_ + addLine * -rr);

                                            if (SCR_CHINDON <= targetLine && targetLine <= 86)
                                            {
                                                if (CheckLineChange(targetLine))
                                                {
                                                    newLine = targetLine;
                                                }
                                            }
                                        }

                                        if (!JFloat.IsNaN(newLine))
                                        {
                                            // The blocker is passed to ChangeLine as its second
                                            // argument, and NaN means no dodge was chosen.
                                            ChangeLine(AppData.RoundFloat(newLine), hc, null);
                                        }
                                    }
                                }
                            }
                        }



                        RaceForm.errLine_ = 1019;




                        if (passCar_ == null)
                        {
                            // A new pass target is picked when the gap lies between 10 and t2 +
                            // 40, where t2 = min(5 + 3 × speed, 30). At speed 4, t2 is 17, so the
                            // window is 10 to 57.
                            float t2 = 5 + rapid_ * 3;
                            t2 = AppData.ClampMax(t2, 30);
                            if (t2 + 40 >= dist)
                            {
                                if (dist >= 10)
                                {
                                    if (0 < spdif)
                                    {
                                        passCar_ = hc;
                                    }
                                }
                            }
                        }
                    }
                }





                RaceForm.errLine_ = 1020;
                // Line return runs only when nothing else steers the line: no pass, no tackle, no
                // change in progress, and both wait counters at or below 0.
                if (passCar_ == null)
                {
                    if (tackleCar_ == null)
                    {
                        if (changeLine_ == -1)
                        {
                            if (changeLineWait_ <= 0)
                            {
                                if (tackleFinWait_ <= 0)
                                {
                                    int section2 = GetThisSection();
                                    CourseNode section2Node = apdat_.mapRace_.course_[section2];
                                    // It happens only on straights, where the car heads back to
                                    // the entry line of its target section, mirrored on reversed
                                    // layouts.
                                    if (section2Node.GetNodeType() == 0)
                                    {
                                        int targetLine = targetSectionInLine_;
                                        if (CheckLineReverse())
                                        {
                                            targetLine = 100 - targetLine;
                                        }

                                        float diff = JMath.Abs(movingLine_ - targetLine);
                                        // Gaps under 5 are left alone.
                                        if (diff >= 5)
                                        {
                                            int rr = movingLine_ < targetLine ? 1 : -1;
                                            // The step is the gap capped at STARTDASH_LENGTH. If
                                            // ChangeLine refuses it, half and then a quarter are
                                            // tried. With a gap of 12 and a higher cap, the steps
                                            // are 12, 6 and 3.
                                            int l2 = AppData.ClampMax(STARTDASH_LENGTH, (int)diff);
                                            bool sccess = ChangeLine((int)movingLine_ + l2 * rr);
                                            if (!sccess)
                                            {
                                                sccess = ChangeLine((int)movingLine_ + (l2 / 2) * rr);
                                            }
                                            if (!sccess)
                                            {
                                                sccess = ChangeLine((int)movingLine_ + (l2 / 4) * rr);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                RaceForm.errLine_ = 1021;






                // nitroCar_
                float nitroVal = -1000;
                // Nitro avoidance on straights: find the nearest car behind with nitro on and
                // boost type 1 or 2, then move away from its line.
                Human nitroHuman = null;
                if (!apdat_.mapRace_.checkPoints_[checkPoint_].IsCorner())
                {
                    for (int i = 0; i < apdat_.humans_[1].Size(); i++)
                    {
                        Human op = apdat_.humans_[1].ElementAt(i) as Human;

                        if (op == this)
                        {
                            continue;
                        }
                        if (apdat_.mapRace_.checkPoints_[op.checkPoint_].IsCorner())
                        {
                            continue;
                        }

                        if (op.nitroSwitch_)
                        {
                            if (op.car_.GetData().boostType_ == 1 || op.car_.GetData().boostType_ == 2)
                            {
                                float line = op.movingLine_;


                                float dist = GetDistDifference(op);

                                // Only cars 10 to 300 behind count, and the largest (least
                                // negative) difference wins.
                                if (dist >= -10)
                                {
                                    continue;
                                }
                                if (dist <= -300)
                                {
                                    continue;
                                }
                                if (dist > nitroVal)
                                {
                                    nitroVal = dist;
                                    nitroHuman = op;
                                }
                            }
                        }
                        // Once a nitro car has been found, ChangeLine is called from inside the
                        // loop for it.
                        if (nitroHuman != null)
                        {
                            int changeLine = 0;
                            // If the nitro car is on a side (line ≤ 30 or ≥ 70), the car moves to
                            // the other side. If it is central, the car moves to its own nearer
                            // side.
                            if (nitroHuman.movingLine_ <= 30)
                            {
                                changeLine = 85;
                            }
                            else if (nitroHuman.movingLine_ >= 70)
                            {
                                changeLine = 15;
                            }
                            else if (movingLine_ < 50)
                            {
                                changeLine = 15;
                            }
                            else
                            {
                                changeLine = 85;
                            }
                            ChangeLine(changeLine);
                        }
                    }
                }

                // A tackle needs the Tackle skill, no current tackle, an expired tackleWait_, a
                // straight checkpoint and no line change in progress.
                if (tackleCar_ == null)
                {
                    if (tackleWait_ <= 0)
                    {
                        if (GetSkillValue(apdat_.skillData_[(int)SkillData.Script.Tackle]) > 0)
                        {
                            float tackleDist = -1000;
                            Human tackleTarget = null;
                            if (!apdat_.mapRace_.checkPoints_[checkPoint_].IsCorner())
                            {
                                if (changeLine_ == -1)
                                {
                                    float dist = movingPosition_ - apdat_.mapRace_.checkPoints_[checkPoint_].untilDist_;
                                    float len = apdat_.mapRace_.checkPoints_[checkPoint_].dist_;
                                    // dist here is the distance into the current checkpoint
                                    // segment. Tackles are only tried more than 50 from either
                                    // end.
                                    if (50 < dist && dist < len - 50)
                                    {

                                        int ratio = GetSkillValue(apdat_.skillData_[(int)SkillData.Script.Tackle]);

                                        // The skill chance shrinks with each tackle already made,
                                        // as tacklePutCount_ eases the factor from 100 toward 30
                                        // over four tackles.
                                        ratio = ratio * Graph.Easing(100, 30, 4, tacklePutCount_) / 100;


                                        // A failed roll sets tackleWait_ to 60, so the next try
                                        // waits until that counter is brought back to 0.
                                        if (Util.Random(100) < ratio)
                                        {
                                            for (int i = 0; i < apdat_.humans_[1].Size(); i++)
                                            {
                                                Human op = apdat_.humans_[1].ElementAt(i) as Human;

                                                if (op == this)
                                                {
                                                    continue;
                                                }
                                                if (apdat_.mapRace_.checkPoints_[op.checkPoint_].IsCorner())
                                                {
                                                    continue;
                                                }
                                                // Only rivals on another team, not at a corner, and
                                                // at least as fast as this car can be tackled.
                                                if (op.team_ == team_)
                                                {
                                                    continue;
                                                }

                                                // 同じくらい、若しくは速いキャラ以外はスルー
                                                if (op.rapid_ < maxRapid0)
                                                {
                                                    continue;
                                                }

                                                float targetLine = op.movingLine_;

                                                float ff = System.Math.Abs(targetLine - movingLine_);
                                                if (ff > 50)
                                                {
                                                    continue;
                                                }

                                                dist = GetDistDifference(op);
                                                // ll adds a quarter of the line gap to the distance
                                                // difference. Example: 5 behind with a 20-line gap
                                                // gives ll = −5 + 5 = 0, which is within ±10.
                                                float ll = dist + ff / 4;
                                                if (ll < -10 || 10 < ll)
                                                {
                                                    continue;
                                                }



                                                if (dist > tackleDist)
                                                {
                                                    tackleDist = dist;
                                                    tackleTarget = op;
                                                }
                                            }
                                            if (tackleTarget != null)
                                            {
                                                float hhLine = tackleTarget.movingLine_;
                                                // Moving onto the rival's line with the rival as
                                                // ChangeLine's third argument starts the tackle. The
                                                // count is raised so the next chance is lower.
                                                ChangeLine((int)hhLine, null, tackleTarget);
                                                SetFukidashi(45, 20, 0, (int)SkillData.Script.Tackle);
                                                tacklePutCount_++;
                                            }
                                        }
                                        else
                                        {
                                            tackleWait_ = 60;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // No acceleration this frame (revole at or below 0) also means no turbo effect,
                // and the turbo frame counter restarts.
                if (revole <= 0)
                {
                    turboEffect = false;
                }

                if (!turboEffect)
                {
                    turboFrame_ = 0;
                }

                accel *= revole;

                if (rapid_ < maxRapid)
                {
                    float accelMul = accel * mul;

                    // Pulling away from standstill puts smoke 8 units behind the car, drifting
                    // backward, when GetH() is at most 1.
                    if (rapid_ == 0 && accelMul > 0)
                    {
                        if (GetH() <= 1)
                        {
                            apdat_.AddEffectSmoke((int)(x_ - AppData.ROTATE8VECTOR[GetDirect()][0] * 8), (int)(y_ - AppData.ROTATE8VECTOR[GetDirect()][1] * 8), 2, -AppData.ROTATE8VECTOR[GetDirect()][0] * 2, -AppData.ROTATE8VECTOR[GetDirect()][1] * 2, 0);
                            checkBrake_ = true;
                        }
                    }

                    // gg is a local copy of the gear. The loop spends the frame's acceleration
                    // gear by gear without storing a new gear.
                    int gg = GetGear();

                    // Each pass adds only up to the current gear's change speed. The rest moves to
                    // the next gear, scaled by the ratio of the two gears' GetGearRevise values,
                    // and the total is capped at maxRapid.
                    while (accelMul > 0)
                    {
                        float gcrapid = GetGearChangeRapid(gg);
                        accel = accelMul;
                        if (!float.IsNaN(gcrapid))
                        {
                            accel = AppData.ClampMax(accel, gcrapid - rapid_);
                        }

                        if (accel > 0)
                        {
                            rapid_ = AppData.ClampMax(rapid_ + accel, maxRapid);
                            accelMul -= accel;
                        }

                        if (accelMul > 0)
                        {

                            accelMul = accelMul / GetGearRevise(gg) * GetGearRevise(gg + 1);
                            gg++;
                        }
                    }
                }
                else if (rapid_ > maxRapid)
                {
                    // Above the limit, the car loses a tenth of the excess per frame. Example: 12
                    // against a limit of 10 loses 0.2 at mul 1.
                    float accelMul = (maxRapid - rapid_) / 10 * mul;

                    float beforeRapid = rapid_;

                    if (-accelMul > GetBrake())
                    {
                        if (GetH() <= 1)
                        {
                            apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0);
                            checkBrake_ = true;
                        }
                    }

                    rapid_ += accelMul;
                }

                RaceForm.errLine_ = 1022;









                // 向きを変える
                Vector3D to = new Vector3D();

                // Any exception while building the target direction falls back to the course
                // direction in the catch block.
                try
                {
                    // Without a route node, or when it carries flag 64, the car points straight
                    // along the course direction.
                    if (route1 == null || route1.Check(64))
                    {
                        to.Set(AppData.ROTATE8VECTOR[courseDirect][0], 0, AppData.ROTATE8VECTOR[courseDirect][1]);
                    }
                    else
                    {
                        if (route1.Check(8))
                        {
                            // Arc steering (flag 8): offsets from the circle center are scaled
                            // down by 10 before squaring and scaled back after the square root.
                            float x2 = x_ - route1.circleCenter_[0];
                            float z2 = y_ - route1.circleCenter_[1];

                            float radian2 = x2 / 10 * (x2 / 10) + z2 / 10 * (z2 / 10);


                            if (radian2 > 0)
                            {
                                float nowRad = FastMath.Sqrt(radian2) * 10;

                                float ad = JMath.Abs(nowRad - route1.circleRadius_);

                                // Drifting 4 or more from the circle radius asks for a route
                                // rebuild at the end of this frame.
                                if (ad >= 4)
                                {
                                    remakeRoute = true;
                                }

                                // The radius is clamped so the aim point never falls outside the
                                // circle.
                                if (nowRad > route1.circleRadius_)
                                {
                                    nowRad = route1.circleRadius_;
                                }

                                // The angle is in degrees. It is turned into arc length, advanced
                                // by this frame's travel in circleDirect_'s direction, then turned
                                // back into an angle. The aim point is where the car should be
                                // after this frame on the circle.
                                float angle = KairoMath.VecToAngle(x2 / 10, -z2 / 10);

                                float nx = route1.circleCenter_[0] + AppData.RoundFloat(FastMath.Sin(angle) * nowRad);
                                float nz = route1.circleCenter_[1] + AppData.RoundFloat(-FastMath.Cos(angle) * nowRad);

                                float radSize2 = 2 * 3.14159265f * nowRad;

                                float rx2 = angle * radSize2 / 360;

                                float fff = rapid_ * mul * route1.circleDirect_;

                                rx2 += fff;

                                if (!float.IsNaN(radSize2))
                                {
                                    angle = rx2 * 360 / radSize2;


                                    nx = route1.circleCenter_[0] + AppData.RoundFloat(FastMath.Sin(angle) * nowRad);
                                    nz = route1.circleCenter_[1] + AppData.RoundFloat(-FastMath.Cos(angle) * nowRad);

                                    to.Set(nx - x_, 0, nz - y_);
                                }
                            }
                        }
                        else
                        {
                            // On other nodes the car aims straight at the node position.
                            to.Set(route1.pos_[0] - x_, 0, route1.pos_[1] - y_);
                        }

                        to.Normalize();
                    }
                }
                catch (System.Exception)
                {
                    // The fallback heading also covers errors such as a null circle center in the
                    // arc code.
                    to.Set(AppData.ROTATE8VECTOR[courseDirect][0], 0, AppData.ROTATE8VECTOR[courseDirect][1]);
                }

                RaceForm.errLine_ = 1023;

                float rs = GetSteeringAngle();

                float toRot = 0;

                if (route1 != null)
                {
                    // Flag 16 keeps the fixed exit heading set at the S-bend exit. Otherwise the
                    // target direction is turned into rotate_'s scale, which is offset by 45
                    // degrees from VecToAngle.
                    if (route1.Check(16))
                    {
                        toRot = route1.targetRot_;
                    }
                    else
                    {
                        toRot = (360 + (KairoMath.VecToAngle(to.GetX(), -to.GetZ()) - 45)) % 360;
                    }
                }
                else
                {
                    toRot = (360 + (KairoMath.VecToAngle(to.GetX(), -to.GetZ()) - 45)) % 360;
                }

                if (route1 != null)
                {
                    if (route1.Check(8))
                    {
                        // On an arc the steering rate gets 2 extra so the car can follow the
                        // circle.
                        rs += 2;
                    }
                }

                // Turning takes the short way round. Example: rotate_ 350 and target 10 give a gap
                // of 340, so the target becomes 370 and the gap 20.
                float s0 = JMath.Abs(rotate_ - toRot);
                if (s0 > 180)
                {
                    if (rotate_ < toRot)
                    {
                        toRot -= 360;
                    }
                    else
                    {
                        toRot += 360;
                    }
                    s0 = JMath.Abs(rotate_ - toRot);
                }
                // The turn per frame is capped at the steering rate, then scaled by mul.
                if (s0 > rs)
                {
                    s0 = rs;
                }



                if (rotate_ < toRot)
                {
                    rotate_ += s0 * mul;
                }
                else
                {
                    rotate_ -= s0 * mul;
                }
                // Negative angles are lifted by whole turns before the modulo. Example: −400
                // becomes 320.
                if (rotate_ < 0)
                {
                    rotate_ += ((int)rotate_ / -360 + 1) * 360;
                }
                rotate_ %= 360;

                RaceForm.errLine_ = 1024;





                // nvx_ and nvy_ form the unit forward vector, using the same 45-degree offset.
                // Velocity is this vector times the speed.
                nvx_ = FastMath.Sin(rotate_ + 45);
                nvy_ = -FastMath.Cos(rotate_ + 45);

                RaceForm.errLine_ = 1025;

                vx_ = nvx_ * rapid_;
                vy_ = nvy_ * rapid_;

                // The rebuild comes last, so this frame's steering used the old route.
                if (remakeRoute)
                {
                    RemakeRouteInCorner();
                }

                // ライン変更
            }

            // frameVecX_ and frameVecY_ keep the forward velocity before the sideways line move
            // and the external push are added.
            frameVecX_ = vx_;
            frameVecY_ = vy_;

            RaceForm.errLine_ = 1026;
            // A line change adds sideways velocity. Bigger gaps move faster: a gap of 25 gives 1.5
            // before AdjustLineMoveSpeed.
            if (changeLine_ != -1)
            {
                if (apdat_.mapRace_ != null)
                {
                    float rVal0 = 0;
                    float lineGap = JMath.Abs(movingLine_ - changeLine_);
                    if (lineGap > 30)
                    {
                        rVal0 = 2f;
                    }
                    else if (lineGap > 20)
                    {
                        rVal0 = 1.5f;
                    }
                    else if (lineGap > 10)
                    {
                        rVal0 = 1f;
                    }
                    else
                    {
                        rVal0 = 0.5f;
                    }


                    rVal0 = AdjustLineMoveSpeed(rVal0);


                    Vector3D cn = courseNormal_;
                    // (nx, nz) is the car's sideways axis. Projecting the course normal, signed
                    // toward the target line, onto it gives the sideways speed.
                    float nx = nvy_;
                    float nz = -nvx_;
                    float angle = 0;

                    if (movingLine_ < changeLine_)
                    {
                        angle = KairoMath.DotProduct(nx, nz, cn.GetX() * rVal0, cn.GetZ() * rVal0);
                    }
                    else
                    {
                        if (changeLine_ < movingLine_)
                        {
                            angle = KairoMath.DotProduct(nx, nz, -cn.GetX() * rVal0, -cn.GetZ() * rVal0);
                        }
                    }

                    vx_ += nx * angle;
                    vy_ += nz * angle;
                }
            }



            RaceForm.errLine_ = 1027;
            // The external push is added in town mode too, but it only decays when a race map
            // exists.
            vx_ += exVX_;
            vy_ += exVY_;

            if (apdat_.mapRace_ != null)
            {
                // The push loses 25% per frame scaled by mul, or 10% on road type 3, so it lasts
                // longer there.
                float aa = 0.25f;

                int roadType = GetRoadType();
                if (roadType == 3)
                {
                    aa = 0.1f;
                }

                exVX_ += -exVX_ * aa * mul;
                exVY_ += -exVY_ * aa * mul;
                // A push weaker than about 0.1 in length is set to zero so it does not linger as
                // tiny drift.
                if (exVX_ * exVX_ + exVY_ * exVY_ < 0.010000001f)
                {
                    exVX_ = exVY_ = 0;
                }
            }
            return;
		}
    }
}
