/*
 * Drives computer-controlled cars: it rebuilds the car's route while it is in a corner, tracks its
 * checkpoint, lane and course distance, decides whether a lane change is allowed, and works out
 * its top speed. UpdateMovingPosition reads x_, y_ and targetSection_ against the race map. It
 * writes movingLine_, movingPosition_ and movingTotalPosition_, which CheckLineChange,
 * GetRankDiffRevision and GetMaxRapid then read. RemakeRouteInCorner replaces route_ with at most
 * one RaceRouteNode. It also stores the geometry it used in triangle_, minCircle_, maxCircle_ and
 * thisCircle_. GetMaxRapid turns specs, skills and the revision factors into a speed through the
 * static GetMaxRapid curve.
 */
namespace game
{
	using System;

	using kairo;
	using kairo.unity;

	using kairo.unity.graph;
	using kairo.unity.m3d4.util3d;
	using kairo.unity.math;

	using kfw;
	using kfw.bsp;

	using main;

	using data;

	using map;

	using java.lang;
	using java.util;

	public partial class Human : IBspObject
	{
		/// <summary>
		/// Plans a single route node through the current corner, using the entry straight, the
		/// corner node and the exit straight. Every path leaves at most one node in route_. When no
		/// corner circle can be built, it falls back to a flag 37 node aimed near the corner's
		/// inner point.
		/// </summary>
		public void RemakeRouteInCorner()
		{
			// Graph.Easing is given 5 and 2 as endpoints and rapid_-10 as input, so the replan
			// wait depends on current speed. Only the fallback nodes carry this value.
			int remakeRouteWait = Graph.Easing(5, 2, SCR_HEAP_UP, (int)(this.rapid_ - 10), 0);

			map.Map mg = apdat_.mapRace_;
			// Only corner sections (node type 1) are handled. The cast to CornerNode below relies
			// on this check.
			if(mg.course_[GetThisSection()].GetNodeType() != 1)
			{
				return;
			}
			// The old route is cleared before anything else, so every return below leaves either
			// this empty list or exactly one new node.
			this.route_.RemoveAllElements();

			RaceRouteNode trn = null;
			// The previous section wraps around the course; for example, section 0 on a 12-node
			// course gives index 11. Both neighbours are cast to StraightNode.
			StraightNode vin = (StraightNode)mg.course_[(GetThisSection() - 1 + mg.course_.Length) % mg.course_.Length];
			CornerNode cnr = (CornerNode)mg.course_[GetThisSection()];
			// GetThisSection is targetSection_-1, so targetSection_ is the straight after this
			// corner.
			StraightNode vo = (StraightNode)mg.course_[this.targetSection_];

			Vector3D[] vinPosi = vin.inside_;
			Vector3D[] voPosi = vo.inside_;
			Vector3D cnrIP = cnr.innerPoint_;
			Vector3D cnrOP = cnr.outerPoint_;
			Vector3D voNormal = vo.normal_;

			// For a reversed corner, the outside edges are used and the inner and outer points are
			// swapped. side becomes -1 so the normal offsets below flip to the other edge.
			int side = 1;
			if(cnr.CheckReverse())
			{
				vinPosi = vin.outside_;
				voPosi = vo.outside_;
				cnrIP = cnr.outerPoint_;
				cnrOP = cnr.innerPoint_;
				voNormal = vin.normal_;
				side = -1;
			}

			// cnrTargetPoint is a percent along the line from cnrIP to cnrOP, used by the fallback
			// nodes. It is 15 by default and 0 for corners with |rotate_| of 2 or more. It becomes
			// -10, beyond the inner point, when the car is within 70 units of it; the squared
			// distance is compared with 4900 to avoid a square root.
			int cnrTargetPoint = 15;

			if(FastMath.Abs(cnr.rotate_) >= 2)
			{
				cnrTargetPoint = 0;

				float dx = cnrIP.GetX()-this.x_;
				float dy = cnrIP.GetZ()-this.y_;

				float dist = dx*dx+dy*dy;
				if(dist < 70*70)
				{
					cnrTargetPoint = -10;
				}
			}



			try
			{
				// (mx, my) is the car's heading vector, taken from rotate_ offset by 45.
				float mx = FastMath.Sin(this.rotate_+45);
				float my = -FastMath.Cos(this.rotate_+45);

				// v0 shifts the entry edge inward by 10 percent of its width. v1 shifts the exit
				// edge by targetSectionOutLine_ percent.
				Vector3D v0 = new Vector3D(vin.normal_.GetX()*side*vin.width_*10/100, 0, vin.normal_.GetZ()*side*vin.width_*10/100);
				Vector3D v1 = new Vector3D(vo.normal_.GetX()*side*vo.width_*this.targetSectionOutLine_/100, 0, vo.normal_.GetZ()*side*vo.width_*this.targetSectionOutLine_/100);

				Vector3D tmp = new Vector3D(this.x_, 0, this.y_);
				Vector3D tmp2 = new Vector3D(voPosi[1].GetX()+v1.GetX(), 0, voPosi[1].GetZ()+v1.GetZ());
				// crossVertex is where a 1000-unit heading line from the car meets the shifted
				// exit edge, extended 1000 units back against the exit straight's direction.
				Vector3D crossVertex = KairoMath.GetCrossLine(new Vector3D(tmp.GetX(), 0, tmp.GetZ()),
						                new Vector3D(tmp.GetX()+mx*1000, 0, tmp.GetZ()+my*1000),
						                new Vector3D(tmp2.GetX(), 0, tmp2.GetZ()),
						                new Vector3D(voPosi[0].GetX()+v1.GetX()-AppData.ROTATE8VECTOR[vo.rotate_][0]*1000, 0, voPosi[0].GetZ()+v1.GetZ()-AppData.ROTATE8VECTOR[vo.rotate_][1]*1000));

				bool isBreak = false;
				// If the crossing fails this sign test against the heading, or the car-to-crossing
				// segment hits the shifted entry edge, no corner triangle is built.
				if(KairoMath.DotProduct(this.x_, this.y_, this.x_+mx, this.y_+my, crossVertex.GetX(), crossVertex.GetZ()) < 0)
				{
					isBreak = true;
				}
				if(!isBreak)
				{
					isBreak = KairoMath.CheckHitLinePlane(new Vector3D(tmp.GetX(), 0, tmp.GetZ()), crossVertex,
							       new Vector3D(vinPosi[0].GetX()+v0.GetX(), 0, vinPosi[0].GetZ()+v0.GetZ()),
							       new Vector3D(vinPosi[1].GetX()+v0.GetX(), 0, vinPosi[1].GetZ()+v0.GetZ()));
				}

				if (isBreak)
				{
					// Fallback node: it aims cnrTargetPoint percent from cnrIP toward cnrOP along
					// the corner's clip vector. triangle_[0] set to null marks that no triangle
					// was stored.
					trn = new RaceRouteNode();

					float vx = cnrOP.GetX()-cnrIP.GetX();
					float vy = cnrOP.GetZ()-cnrIP.GetZ();

					trn.pos_ = new float[2];
					trn.pos_[0] = cnrIP.GetX()+cnrTargetPoint*vx/100;
					trn.pos_[1] = cnrIP.GetZ()+cnrTargetPoint*vy/100;
					trn.vec_ = new float[2]{cnr.clipVec_.GetX(), cnr.clipVec_.GetZ()};
					trn.flag_ = 37;
					trn.remakeRouteWait_ = remakeRouteWait;

					this.triangle_[0] = null;

					this.route_.AddElement(trn);
					return;
				}
				else
				{
					// d is the distance from the car to the crossing. tmp2 is moved the same
					// distance along the exit line, so the triangle car–crossing–tmp2 has two
					// equal legs. For example, a car 30 units away puts tmp2 30 units past the
					// crossing.
					float vx = crossVertex.GetX() - tmp.GetX();
					float vy = crossVertex.GetZ() - tmp.GetZ();
					float d = FastMath.Sqrt(vx*vx+vy*vy);

					Vector3D nextCornerCenter = new Vector3D();
					nextCornerCenter.Set(tmp2.GetX() - crossVertex.GetX(), 0, tmp2.GetZ() - crossVertex.GetZ());
					nextCornerCenter.Normalize();

					tmp2.Set(crossVertex.GetX()+nextCornerCenter.GetX()*d, 0, crossVertex.GetZ()+nextCornerCenter.GetZ()*d);

					float[] inscribedCircle = AppData.GetInscribedCircle(tmp.GetX(),
							                                                     tmp.GetZ(),
							                                                     crossVertex.GetX(),
							                                                     crossVertex.GetZ(),
							                                                     tmp2.GetX(),
							                                                     tmp2.GetZ());

					// An inscribed radius under 1 means the triangle is degenerate. The node then
					// points along the corner's outAngle_ vector, one vector length behind the
					// car.
					if(inscribedCircle[2] < 1)
					{
						trn = new RaceRouteNode();
						trn.vec_ = AppData.ROTATE8VECTOR[cnr.outAngle_];
						trn.pos_ = new float[]{
							this.x_-trn.vec_[0],
							this.y_-trn.vec_[1]
						};
						trn.flag_ = 4;
						this.route_.AddElement(trn);
						return;
					}

					float[] escribedCircle = AppData.GetEscribedCircle(tmp.GetX(),
							                                                   tmp.GetZ(),
							                                                   crossVertex.GetX(),
							                                                   crossVertex.GetZ(),
							                                                   tmp2.GetX(),
							                                                   tmp2.GetZ(), 2);

					
					// Index 2 of each circle is its radius (indices 0 and 1 are the centre).
					// Copies of both circles and the triangle are kept in fields.
					JSystem.Arraycopy(inscribedCircle, 0, this.minCircle_, 0, 3);
					JSystem.Arraycopy(escribedCircle, 0, this.maxCircle_, 0, 3);
					this.triangle_[0] = tmp;
					this.triangle_[1] = crossVertex;
					this.triangle_[2] = tmp2;

					// The chosen circle blends from the escribed circle (at 0) to the inscribed
					// circle (at 100) by targetSectionClipLine_. For example, at 25 with radii 80
					// and 20: 80 + (20-80)*25/100 = 65.
					float centerX = escribedCircle[0] + (inscribedCircle[0]-escribedCircle[0])
						* this.targetSectionClipLine_/100;
					float centerZ = escribedCircle[1] + (inscribedCircle[1]-escribedCircle[1])
						* this.targetSectionClipLine_/100;
					float radius = escribedCircle[2] + (inscribedCircle[2]-escribedCircle[2])
						* this.targetSectionClipLine_/100;

					// An infinite escribed radius makes the blend unusable, so the fallback node
					// is emitted instead.
					if(JFloat.IsInfinite(escribedCircle[2]))
					{
						this.route_.RemoveAllElements();

						vx = cnrOP.GetX() - cnrIP.GetX();
						vy = cnrOP.GetZ() - cnrIP.GetZ();

						trn = new RaceRouteNode();
						trn.pos_ = new float[2];
						trn.pos_[0] = cnrIP.GetX()+cnrTargetPoint*vx/100;
						trn.pos_[1] = cnrIP.GetZ()+cnrTargetPoint*vy/100;
						trn.vec_ = new float[2]{cnr.clipVec_.GetX(), cnr.clipVec_.GetZ()};
						trn.flag_ = 37;
						trn.remakeRouteWait_ = remakeRouteWait;

						this.triangle_[0] = null;

						this.route_.AddElement(trn);
						return;
					}

					// If the blended centre fails the sign test against the heading, the blend is
					// reweighted by how far each centre is from the heading line. For example,
					// with distances 3 (inscribed) and 1 (escribed), twr = 100-3*100/4 = 25.
					float cross = KairoMath.DotProduct(this.x_, this.y_, this.x_+mx, this.y_+my, centerX, centerZ);

					if(cross < 0)
					{
						float cross1 = KairoMath.DotProduct(this.x_, this.y_, this.x_+mx, this.y_+my, inscribedCircle[0], inscribedCircle[1]);
						float cross2 = KairoMath.DotProduct(this.x_, this.y_, this.x_+mx, this.y_+my, escribedCircle[0], escribedCircle[1]);

						if(cross1 < 0)
						{
							cross1 *= -1;
						}

						if(cross2 < 0)
						{
							cross2 *= -1;
						}

						float sum = cross2+cross1;

						float twr = 100-cross1*100/sum;
						centerX = escribedCircle[0] + (inscribedCircle[0]-escribedCircle[0]) * twr/100;
						centerZ = escribedCircle[1] + (inscribedCircle[1]-escribedCircle[1]) * twr/100;
						radius = escribedCircle[2] + (inscribedCircle[2]-escribedCircle[2]) * twr/100;
						cross = KairoMath.DotProduct(this.x_, this.y_, this.x_+mx, this.y_+my, centerX, centerZ);
					}

					// The corner speed comes from the circle radius and the current steering,
					// capped by this corner node's maximum speed.
					float steering = this.GetSteering();
					float ret = CalcSpeed(radius, steering);

					ret = AppData.ClampMax(ret, this.GetCornerNodeMaxSpeed(this.GetThisSection()));

					this.thisCircle_[0] = centerX;
					this.thisCircle_[1] = centerZ;
					this.thisCircle_[2] = radius;

					// The node is added to route_ first and filled in afterwards. Later fields
					// still apply because the list holds the same instance.
					trn = new RaceRouteNode();
					this.route_.AddElement(trn);

					trn.pos_ = new float[2];
					trn.vec_ = AppData.ROTATE8VECTOR[cnr.outAngle_];
					trn.flag_ = 15;
					trn.speed_ = ret;
					trn.cornerSection_ = this.GetThisSection();
					trn.cornerRadius_ = radius;
					trn.cornerSteering_ = this.GetSteering();

					// The circle centre is projected onto the exit direction from crossVertex to
					// place the target point. For gentle corners (|rotate_| at most 1) the
					// distance is halved, so the target sits closer to the crossing.
					cross = KairoMath.DotProduct(crossVertex.GetX(),
							                            crossVertex.GetZ(),
							                            crossVertex.GetX()+AppData.ROTATE8VECTOR[vo.rotate_][0],
							                            crossVertex.GetZ()+AppData.ROTATE8VECTOR[vo.rotate_][1],
							                            centerX,
							                            centerZ);

					if(FastMath.Abs(cnr.rotate_) <= 1)
					{
						cross /= 2;
					}

					trn.pos_[0] = crossVertex.GetX()+AppData.ROTATE8VECTOR[vo.rotate_][0]*cross;
					trn.pos_[1] = crossVertex.GetZ()+AppData.ROTATE8VECTOR[vo.rotate_][1]*cross;

					trn.circleRadius_ = radius;
					trn.circleCenter_ = new float[]{centerX, centerZ};

					// circleDirect_ is 1 for a zero or positive corner rotate_, otherwise -1.
					trn.circleDirect_ = cnr.rotate_>=0?1:-1;

					// The car's position relative to the inner point along voNormal decides the
					// last step. A non-negative result turns the node into flag 21, which aims at
					// the exit straight's angle (vo.rotate_*45) and has no circle centre.
					cross = KairoMath.DotProduct(cnrIP.GetX(),
							                            cnrIP.GetZ(),
							                            this.x_,
							                            this.y_,
							                            cnrIP.GetX()+voNormal.GetX(),
							                            cnrIP.GetZ()+voNormal.GetZ());

					if(cross >= 0)
					{
						trn.flag_ = 21;
						trn.targetRot_ = vo.rotate_*45;
						trn.circleCenter_ = null;
						this.triangle_[0] = null;
						return;
					}
				}
			} catch(global::System.Exception e)
			{
				// Any exception in the planning above ends here. The route is reset and the same
				// flag 37 fallback node is emitted, using the corner points set before the try.
				this.route_.RemoveAllElements();

				float testx = cnrOP.GetX() - cnrIP.GetX();
				float testy = cnrOP.GetZ() - cnrIP.GetZ();

				trn = new RaceRouteNode();
				trn.pos_ = new float[2];
				trn.pos_[0] = cnrIP.GetX()+cnrTargetPoint*testx/100;
				trn.pos_[1] = cnrIP.GetZ()+cnrTargetPoint*testy/100;
				trn.vec_ = new float[2]{cnr.clipVec_.GetX(), cnr.clipVec_.GetZ()};
				trn.flag_ = 37;
				trn.remakeRouteWait_ = remakeRouteWait;

				this.triangle_[0] = null;

				this.route_.AddElement(trn);
			}
		}

		public void Corner(StraightNode var_in, CornerNode corner, StraightNode var_out)
		{
		}

		/// <summary>
		/// Wraps the section index below zero; for example, targetSection_ 0 on a 20-node course
		/// gives 19.
		/// </summary>
		public int GetThisSection()
		{
			return (this.targetSection_-1+apdat_.mapRace_.course_.Length)%apdat_.mapRace_.course_.Length;
		}

		/// <summary>
		/// Tells whether a map chip under the car carries flag. It returns false with no race map,
		/// while GetH() is positive, or with no chips. Road chips (flag 524288) on which the car is
		/// on the negative side of the collision line make the whole call false.
		/// </summary>
		public bool CheckOnMapchip(int flag, bool ignoreRoad = false)
		{
			if(apdat_.mapRace_ == null)
			{
				return false;
			}

			if(this.GetH()>0)
			{
				return false;
			}

			MapChip[] mcs = apdat_.mapRace_.GetMapChips(x_, y_);
			if(mcs == null)
			{
				return false;
			}
			bool ret = false;
			// With ignoreRoad false, the first matching chip returns true. With ignoreRoad true,
			// every chip is checked, so a later road chip can still return false after a match.
			for(int i=0;i<mcs.Length;++i)
			{
				MapChip mc = mcs[i];
				if(mc == null)
				{
					continue;
				}

				if(mc.Check(524288))
				{
					int[] iso = apdat_.GetIsometric(mc.GetXi(), mc.GetYi());
					// The frame is taken modulo the table length, so any frame maps to a row; a
					// null row returns false.
					int[] cl = AppData.ROAD_COLLISION[mc.GetFrame()%AppData.ROAD_COLLISION.Length];
					if(cl == null)
					{
						return false;
					}

					int side = KairoMath.GetLineSide((int)this.x_, (int)this.y_,
									    iso[0]+cl[0],
									    iso[1]+cl[1],
									    iso[0]+cl[2],
									    iso[1]+cl[3]);

					if(side < 0)
					{
						return false;
					}
				}
				else if(mc.GetModel().terrainTable_ != null)
				{
					int[] iso = apdat_.GetIsometric(mc.GetXi(), mc.GetYi());
					int[] cl = AppData.TERRAIN_COLLISION[mc.GetModel().terrainTable_[mc.GetFrame()]];
					if(cl != null)
					{
						int side = KairoMath.GetLineSide((int)this.x_, (int)this.y_,
										    iso[0]+cl[0],
										    iso[1]+cl[1],
										    iso[0]+cl[2],
										    iso[1]+cl[3]);

						// On terrain chips, a car on the positive side of the terrain line skips
						// this chip's flag test.
						if(side > 0)
						{
							continue;
						}
					}
				}

				if(mc.Check(flag))
				{
					ret = true;
					if(!ignoreRoad)
					{
						return ret;
					}
				}
			}
			if(ignoreRoad)
			{
				return ret;
			}
			return false;
		}

		/// <summary>
		/// Called per update after the car moves. It advances the checkpoint, then derives the lane
		/// percent, centre-line point, course distance and normal, and finally settles any pending
		/// lane change.
		/// </summary>
		public void UpdateMovingPosition()
		{
			if(apdat_.mapRace_ == null)
			{
				return;
			}

			float prevMovingLine = this.movingLine_;

			// Loops until it reaches a checkpoint whose target line the car is still behind.
			// Corner checkpoints followed by one with dist_ <= 0, and checkpoints whose section is
			// more than 4 behind targetSection_, are skipped. Every wrap to index 0 adds one to
			// checkPointLoop_.
			while(true)
			{
				CheckPoint vt = apdat_.mapRace_.checkPoints_[this.checkPoint_];
				if(vt.IsCorner() && apdat_.mapRace_.checkPoints_[(this.checkPoint_+1)%apdat_.mapRace_.checkPoints_.Length].dist_ <= 0)
				{
					this.checkPoint_ = (this.checkPoint_+1)%apdat_.mapRace_.checkPoints_.Length;
					if(this.checkPoint_ == 0)
					{
						this.checkPointLoop_ ++;
					}
					continue;
				}

				int diff = Util.GetCircularDifference(this.targetSection_, apdat_.mapRace_.checkPoints_[this.checkPoint_].section_, apdat_.mapRace_.course_.Length);

				if(diff < -4)
				{
					this.checkPoint_ = (this.checkPoint_+1)%apdat_.mapRace_.checkPoints_.Length;
					if(this.checkPoint_ == 0)
					{
						this.checkPointLoop_ ++;
					}
				}
				else
				{
					float crossCheck = KairoMath.DotProduct(vt.targetPos_.GetX(),
							                                  vt.targetPos_.GetZ(),
							                                  vt.targetPos_.GetX()+vt.targetVec_.GetX(),
							                                  vt.targetPos_.GetZ()+vt.targetVec_.GetZ(),
							                                  this.x_,
							                                  this.y_);

					if(crossCheck < 0)
					{
						break;
					}

					this.checkPoint_ = (this.checkPoint_+1)%apdat_.mapRace_.checkPoints_.Length;
					if(this.checkPoint_ == 0)
					{
						this.checkPointLoop_ ++;
					}
				}
			}

			// Lane is always measured against a straight. Inside a corner, the car's side of a
			// line through the inner point, perpendicular to inner→outer, picks the next or the
			// previous straight.
			int thisSection = this.GetThisSection();

			StraightNode var = null;

			if(apdat_.mapRace_.course_[thisSection].GetNodeType() == 0)
			{
				var = (StraightNode)apdat_.mapRace_.course_[thisSection];
			}
			else
			{
				CornerNode cnr = (CornerNode)apdat_.mapRace_.course_[thisSection];

				Vector3D cnrIP = cnr.innerPoint_;
				Vector3D cnrOP = cnr.outerPoint_;
				if(cnr.CheckReverse())
				{
					cnrIP = cnr.outerPoint_;
					cnrOP = cnr.innerPoint_;
				}

				float testx = cnrIP.GetX();
				float testy = cnrIP.GetZ();
				float testix = -(cnrOP.GetZ()-testy);
				float testiy = cnrOP.GetX()-testx;

				if(cnr.rotate_ < 0)
				{
					testix *= -1;
					testiy *= -1;
				}

				float cro = KairoMath.DotProduct(testx, testy, testx+testix, testy+testiy, this.x_, this.y_);

				if(cro >= 0)
				{
					var = (StraightNode)apdat_.mapRace_.course_[(thisSection+1)%apdat_.mapRace_.course_.Length];
				}
				else
				{
					var = (StraightNode)apdat_.mapRace_.course_[(thisSection-1+apdat_.mapRace_.course_.Length)%apdat_.mapRace_.course_.Length];
				}
			}

			Vector3D var_out = var.outside_[0];
			float cross = KairoMath.DotProduct(var_out.GetX(), var_out.GetZ(), var_out.GetX()-var.normal_.GetX(), var_out.GetZ()-var.normal_.GetZ(), this.x_, this.y_);

			// movingLine_ is a percent across the straight: 100 at the outside_[0] edge, falling
			// as the car moves along -normal_. For example, with width 40 and an offset of 10 it
			// is 75. It can go outside 0–100 when the car is off the road.
			this.movingLine_ = 100 - cross*100/var.width_;

			Vector3D tmp = var.outside_[1]-var.outside_[0];
			tmp.Normalize();

			float angleOrg = KairoMath.DotProduct(var_out.GetX(), var_out.GetZ(), var_out.GetX()+tmp.GetX(), var_out.GetZ()+tmp.GetZ(), this.x_, this.y_);

			// The car is projected onto the outside edge, then moved half the width inward to find
			// the centre-line point.
			this.centerLinePosition_[0] = var_out.GetX()+tmp.GetX()*angleOrg-var.normal_.GetX()*var.width_/2;
			this.centerLinePosition_[1] = var_out.GetZ()+tmp.GetZ()*angleOrg-var.normal_.GetZ()*var.width_/2;

			CheckPoint pren = (CheckPoint)apdat_.mapRace_.checkPoints_[(this.checkPoint_-1+apdat_.mapRace_.checkPoints_.Length)%apdat_.mapRace_.checkPoints_.Length];
			CheckPoint pre = (CheckPoint)apdat_.mapRace_.checkPoints_[this.checkPoint_];
			// Both positions start at the current checkpoint's untilDist_, then add progress
			// within it, clamped to 0..dist_.
			this.movingPosition_ = pre.untilDist_;
			this.attentionPosition_ = pre.untilDist_;
			if(pre.IsCorner())
			{
				Vector3D pre2car = new Vector3D(this.x_-pre.arcPos_.GetX(), 0, this.y_-pre.arcPos_.GetZ());
				pre2car.Normalize();

				// The car's angle around arcPos_ from arcVec1_ is wrapped into -180..180 and
				// turned positive for negative arcs. For example, 45 of 90 degrees with dist_ 60
				// adds 30, and ccr=50 averages the two arc normals.
				float angle = KairoMath.VecToAngle(pre.arcVec1_.GetX(), pre.arcVec1_.GetZ(), pre2car.GetX(), pre2car.GetZ());
				if(angle > 180)
				{
					angle-=360;
				}

				float all = pre.arcAngle_;
				if(all < 0)
				{
					all *= -1;
					angle *= -1;
				}

				this.movingPosition_ += AppData.Clamp(angle*pre.dist_/all, 0, pre.dist_);
				this.attentionPosition_ = this.movingPosition_;

				float ccr = AppData.Clamp(angle*100/all, 0, 100);

				this.courseNormal_.Set((pre.arcNormal1_.GetX()*(100-ccr) + pre.arcNormal2_.GetX()*ccr),
						                      0,
						                      (pre.arcNormal1_.GetZ()*(100-ccr) + pre.arcNormal2_.GetZ()*ccr));
				this.courseNormal_.Normalize();
			}
			else
			{

				Vector3D prepos = pren.targetPos_;
				Vector3D presign = pren.targetVec_;
				float abx = -presign.GetZ()*2;
				float aby = presign.GetX()/2;

				// Both the moving and attention positions project the car onto the previous
				// checkpoint's line, along slightly different probe directions. Each result is
				// clamped to the segment length.
				Vector3D calc = KairoMath.GetCrossLine(
						prepos.GetX(), prepos.GetZ(), prepos.GetX()+presign.GetX(), prepos.GetZ()+presign.GetZ(), 
						x_, y_, x_+abx, y_+aby);

				float h = KairoMath.DotProduct(
						prepos.GetX(), prepos.GetZ(), prepos.GetX()+presign.GetX(), prepos.GetZ()+presign.GetZ(), 
						calc.GetX(), calc.GetZ());
				this.movingPosition_ += AppData.Clamp(h, 0, pre.dist_);

				abx = -presign.GetZ()*1;
				aby = presign.GetX()/2;

				calc = KairoMath.GetCrossLine(
						prepos.GetX(), prepos.GetZ(), prepos.GetX()+presign.GetX(), prepos.GetZ()+presign.GetZ(), 
						x_, y_, x_+abx, y_+aby);

				h = KairoMath.DotProduct(
						prepos.GetX(), prepos.GetZ(), prepos.GetX()+presign.GetX(), prepos.GetZ()+presign.GetZ(), 
						calc.GetX(), calc.GetZ());
				this.attentionPosition_ += AppData.Clamp(h, 0, pre.dist_);

				this.courseNormal_.Set(var.normal_);
			}

			// For example, totalDistance_ 5000, loop 2, position 1200 and startLineDist_ 300 give
			// 10900.
			this.movingTotalPosition_ = apdat_.mapRace_.totalDistance_*this.checkPointLoop_ + this.movingPosition_ - apdat_.mapRace_.startLineDist_;

			// A pending lane change ends once movingLine_ passes the target, within a margin of 4,
			// from where it was before this update, or after 60 updates. Ending it also drops any
			// tackle target and sets tackleFinWait_ to 20.
			if(this.changeLine_ != -1)
			{
				if((prevMovingLine <= this.changeLine_ && this.changeLine_ <= this.movingLine_+4) ||
				   (this.changeLine_ >= prevMovingLine && this.movingLine_-4 >= this.changeLine_))
				{
					this.changeLine_ = -1;
				}
				if(this.changeLine_ != -1)
				{
					if((++ this.changeLineTime_)>=60)
					{
						this.changeLine_ = -1;
					}
				}
				if(this.changeLine_ == -1)
				{
					this.changeLineTime_ = 0;
					if(this.tackleCar_ != null)
					{
						this.tackleCar_ = null;
						this.tackleFinWait_ = 20;
					}
				}
			}
		}

		public bool ChangeLine(int line)
		{
			return ChangeLine(line, null);
		}

		/// <summary>
		/// tackleCar_ and tackleWait_ are set before the check and stay set even when the change is
		/// refused. Because tackleCar_ is already set, CheckLineChange accepts any tackle request.
		/// A line of -1 skips the check and cancels the change.
		/// </summary>
		public bool ChangeLine(int line, Human pass, Human tackle = null)
		{
			this.tackleCar_ = tackle;
			if(this.tackleCar_ != null)
			{
				this.tackleWait_ = 20;
			}
			if(line != -1 && !CheckLineChange(line))
			{
				return false;
			}

			this.changeLine_ = line;
			this.changeLineTime_ = 0;
			this.passCar_ = pass;
			return true;
		}

		/// <summary>
		/// Near either edge (below 10 or above 90), CheckDart(true) allows the move at once.
		/// Otherwise, cars in humans_[1] whose lane lies between the current lane and the target
		/// block the move. The window extends past the target by GetLineWidth(...)+SCR_HEAP_UP. For
		/// example, going from lane 40 to 70 checks lanes 40 through 100+SCR_HEAP_UP.
		/// </summary>
		public bool CheckLineChange(int line)
		{
			if(this.movingLine_<10 || 90 < this.movingLine_)
			{
				if(CheckDart(true))
				{
					return true;
				}
			}

			if(this.tackleCar_ != null)
			{
				return true;
			}

			int width = GetLineWidth(GetHitRadius()+5)+SCR_HEAP_UP;

			float min, max;

			if(line<this.movingLine_)
			{
				min = line-width;
				max = this.movingLine_;
			}
			else
			{
				min = this.movingLine_;
				max = line+width;
			}

			for(int n=0;n<apdat_.humans_[1].Size();++n)
			{
				Human opp = (Human)apdat_.humans_[1].ElementAt(n);
				if(opp == this || opp.destroy_)
				{
					continue;
				}

				float dlnx = opp.movingLine_ - this.movingLine_;

				if(opp.movingLine_ < min || max < opp.movingLine_)
				{
					continue;
				}

				float d = JMath.Abs(dlnx);

				float spBalance = this.rapid_ - opp.rapid_;
				// The squared speed gap, divided by AdjustLineMoveSpeed, widens or narrows the
				// blocking distance by five times its value.
				spBalance = spBalance*spBalance/AdjustLineMoveSpeed(spBalance);

				int ignoreDist = BSMOKE_RATIO;
				if(CheckDart(true))
				{
					ignoreDist = 0;
				}

				float dist = GetDistDifference(opp);
				if(dist < 0)
				{
					int standardDist = 20;
					// Cars within 20 lane points are skipped; only cars further across are tested
					// against the hit radii, on whichever side along the course they are.
					if(d <= standardDist)
					{
						continue;
					}
					if(-(GetHitRadius()+opp.GetHitRadius())-ignoreDist+(spBalance*5) <= dist)
					{
						return false;
					}
				}
				else
				{
					int standardDist = 20;
					if(d <= standardDist)
					{
						continue;
					}
					if(dist <= GetHitRadius()+opp.GetHitRadius()+ignoreDist-(spBalance*5))
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Returns 30 for any pixel value.
		/// </summary>
		public int GetLineWidth(float pixel)
		{
			return 30;
		}

		/// <summary>
		/// Speed factor from rank for non-team-0 cars. It compares this car with the best-ranked
		/// type 1 car of team 0. A positive diff means this car ranks ahead (has a lower rank_
		/// number). dif is the entry's difficulty only when levelupCount_ is 0 and difficulty_ is
		/// positive; otherwise it is 100.
		/// </summary>
		public float GetRankDiffRevision()
		{
			if(this.team_ == 0)
			{
				return 1;
			}

			EntryData ser = apdat_.mapRace_.entry_;
			bool runMan = apdat_.mapRace_.entry_.type_ == 2;

			Human runMen = null;
			for(int i=0;i<apdat_.allHumans_.Size();++i)
			{
				Human hu = (Human)apdat_.allHumans_.ElementAt(i);
				if(hu.type_ == 1 && hu.team_ == 0)
				{
					if(runMen == null || hu.rank_ < runMen.rank_)
					{
						runMen = hu;
					}
				}
			}
			int runRank = runMen.rank_;
			float dif = 100;
			if(ser.levelupCount_ == 0 && ser.difficulty_ > 0)
			{
				dif = ser.difficulty_;
			}
			float distance = this.movingTotalPosition_-runMen.movingTotalPosition_;
				
			int diff = runRank-this.rank_;
			float rankDiffRevision = 1;
			if(diff>0)
			{
				if(runMan)
				{
					if(this.dataRank_ == 0 && runRank == 1)
					{
						rankDiffRevision = Graph.Easing(1, COMPETESLOW_REVISION, 50, System.Math.Abs(distance)-50, 0);
					}
				}
				else
				{
					// For example, diff 2 at dif 100 starts at 1.1 and is eased toward 1 over 150
					// units of gap beyond an offset of 180.
					rankDiffRevision += (diff-1)*0.1f*dif/100;

					int offset = 80+((diff-1)*100);
					int len = 150;

					rankDiffRevision = Graph.Easing(rankDiffRevision, 1, len, System.Math.Abs(distance)-offset, 0);
				}
			}
			else if(diff < 0)
			{
				if(this.dataRank_ == 0)
				{
					rankDiffRevision = Graph.Easing(1.1f, 1.2f, 100, System.Math.Abs(distance)-100, 0);
				}
				else
				{
					// For example, diff -3 gives 1+(-2)*0.05 = 0.9.
					rankDiffRevision = 1+(diff+1)*0.05f;
				}
			}

			return rankDiffRevision;
		}

		/// <summary>
		/// Start factor, eased from sr down to 1 by Graph.Easing as startFrames_ grows, over a
		/// length of the total lap distance divided by 30. Team 0 and type 2 entries always get 1.
		/// </summary>
		public float GetStartRevision()
		{
			if(this.team_ == 0 || apdat_.mapRace_.entry_.type_ == 2)
			{
				return 1;
			}

			EntryData ser = apdat_.mapRace_.entry_;
			float dif = 100;
			if(ser.levelupCount_ == 0 && ser.difficulty_ > 0)
			{
				dif = ser.difficulty_;
			}
			int frames = (int)GetTotalLapsDistance()/30;
			float sr = 1 + this.gridDashRatio_*2/100*dif/100;
			float rev = Graph.Easing(sr, 1, frames, this.startFrames_, 0);

			return rev;
		}

		public float AdjustLeaveSpeed(float speed)
		{
			return speed;
		}

		public float GetCompeteSlowRevision()
		{
			if(this.competeSlow_ > 0)
			{
				return COMPETESLOW_REVISION;
			}
			return 1;
		}

		/// <summary>
		/// The base bonus eases from 0 to sideBySidePower_ as sideBySideBonus_ runs over 100. Any
		/// surplus in aroundSideBySideBonus_ is added, divided by a factor eased from 5 to 1 over
		/// STARTDASH_LENGTH frames.
		/// </summary>
		public float GetSideBySideBonus()
		{
			float ret = Graph.Easing(
					0, 
					this.sideBySidePower_, 
					100, 
					this.sideBySideBonus_, 
					0);

			if(this.aroundSideBySideBonus_ > ret)
			{
				return ret + (this.aroundSideBySideBonus_-ret)/Graph.Easing(5, 1, Human.STARTDASH_LENGTH, this.aroundSideBySideFrame_, 0);
			}

			return ret;
		}

		public float GetMaxRapid()
		{
			return this.GetMaxRapid(true);
		}

		/// <summary>
		/// Works in integer spec units first, so each percent step truncates. It then converts
		/// through the static curve and applies float factors. Revisions of 0.1 or less are
		/// skipped, and others count only half; for example, 1.2 becomes 1.1.
		/// </summary>
		public float GetMaxRapid(bool road)
		{
			int driveSpeed = this.speck_[1]+this.car_.driveBonus_[1];
			if(this.team_ != 0)
			{
				driveSpeed = driveSpeed*apdat_.mapRace_.speckRatio_[0]/100;
			}
			driveSpeed = driveSpeed*this.speck_[21]/100;
			int skillLimit = 100+this.GetSkillValue(apdat_.skillData_[121]);
			if(this.CheckAura())
			{
				driveSpeed += GetAuraSpeed()*skillLimit/100;
			}
			if(this.CheckKers())
			{
				driveSpeed += 30+driveSpeed*5/100;
			}
			if(this.GetSkillValue(SkillData.Script.CrapTraveling) > 0)
			{
				driveSpeed += driveSpeed*Graph.Easing(GetSkillValue(SkillData.Script.CrapTraveling), 0, this.car_.GetSpeck(0, true, true), this.car_.durability_, 0)/100;
			}
			if(this.adrenergicBoost_ > 0)
			{
				driveSpeed += driveSpeed*this.GetSkillValue(apdat_.skillData_[124])/100;	
			}
			if(this.escapeBoost_ > 0)
			{
				driveSpeed += driveSpeed*this.GetSkillValue(apdat_.skillData_[129])/100;
			}
			if(this.lastSpurt_ && this.GetSkillValue(apdat_.skillData_[131]) > 0)
			{
				driveSpeed += driveSpeed*this.GetSkillValue(apdat_.skillData_[131])/100;
			}
			// Skill 123 gives a penalty that eases from -value/2 to 0 over the first half of the
			// race distance, then a bonus from 0 to value over the second half.
			if(this.GetSkillValue(apdat_.skillData_[123]) > 0)
			{
				float value = this.GetSkillValue(apdat_.skillData_[123]);
				float calc = 0;
				if(this.movingTotalPosition_ < this.GetTotalLapsDistance()/2)
				{
					calc = Graph.Easing(-value/2, 0, this.GetTotalLapsDistance()/2, this.movingTotalPosition_, 0);
				}
				else
				{
					calc = Graph.Easing(0, value, this.GetTotalLapsDistance()/2, this.movingTotalPosition_-this.GetTotalLapsDistance()/2, 0);
				}
				driveSpeed += (int)(driveSpeed*calc/100);
			}
			if(this.startRevision_ > 0.1f)
			{
				driveSpeed = (int)(driveSpeed * (1+(this.startRevision_-1)/2));
			}
			float ret = Human.GetMaxRapid(driveSpeed);

			ret += GetSideBySideBonus();

			if(this.rankDiffRevision_ > 0.1f)
			{
				ret *= (1+(this.rankDiffRevision_-1)/2);
			}

			if(this.betweenRevision_ > 0.1f)
			{
				ret *= (1+(this.betweenRevision_-1)/2);
			}

			if(CheckNitro())
			{
				ret += GetNitroSpeed()*skillLimit/100f;
			}

			ret *= GetCompeteSlowRevision();
			ret = ret*fuelSpeckRatio_/100;
			return ret;
		}

		/// <summary>
		/// Piecewise curve that halves the slope above 100, 300 and 600 scaled units. For example,
		/// 100 gives 70*4=280, then 190, then 140, and returns 6+3+2.8 = 11.8. Any input of 30 or
		/// less returns 9.
		/// </summary>
		public static float GetMaxRapid(int speed)
		{
			speed = AppData.ClampMin(speed-30, 0)*4;
			if(speed > 100)
			{
				speed = 100+(speed-100)/2;
			}
			if(speed > 300)
			{
				speed = 300+(speed-300)/2;
			}
			if(speed > 600)
			{
				speed = 600+(speed-600)/2;
			}
			speed = AppData.ClampMin(speed-50, 0);
			float add = 3+speed/50f;
			return 6+add;
		}
	}
}
