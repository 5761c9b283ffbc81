/*
 * Advances one car through a frame of the race and settles its contacts with walls, rival cars and
 * roadside chips. CollisionWall and _collisionWall slide the car along the nearest wall its step
 * crosses. CollisionCar, GetImpact, Rejected and Avoid trade velocity with the nearest overlapping
 * rival, nudge the car sideways and pick a new lane. Move then applies the velocity, breaks chips,
 * spawns terrain and drift effects, pops passed route nodes and counts lap time at the start line.
 * Velocity is split into vx_/vy_ and the extra exVX_/exVY_, and every step is scaled by mul.
 */

using kairo.unity;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using UnityEngine;

using data;
using game.map;
using kairo.unity.graph;
using kairo.unity.util;

using kairo.common.cfg;


namespace game
{
	/**
	 * 人間
	 */
	public partial class Human : kfw.bsp.IBspObject
	{
		public void CollisionWall(float mul)
		{
			// Reset the push-out distance that each _collisionWall pass adds to, because it later
			// becomes part of the new rapid_.
			_collisionWall_Length = 0f;

			int i = 0;
			// Runs up to three resolve passes, since sliding along one wall can carry the new
			// velocity into another. The loop stops at the first pass with no hit, so i ends as
			// the number of hits.
			for (; i < 3; ++i)
			{
				if (_collisionWall(mul))
				{
				}
				else
				{
					break;
				}
			}
			float a = x_ - oldX_;
			float b = y_ - oldY_;
			// irregularCount_ counts consecutive frames that hit a wall yet moved at most 1 unit
			// (squared distance ≤ 1). Example: a hit with a 0.5-unit move adds 1 and sets the wait
			// to 4, and then four free frames clear the count.
			if (i == 0 || (a * a + b * b > 1f))
			{
				irregularWait_--;
				if (irregularWait_ <= 0)
				{
					irregularCount_ = 0;
				}
			}
			else
			{
				irregularCount_++;
				irregularWait_ = 4;
			}
			if (i == 0)
			{
				return;
			}
			// Angle of the hit wall's direction, less a fixed 45, compared with the heading. It is
			// folded into 0..90 so either end order of the wall gives the same angle.
			float vector = KairoMath.VecToAngle(_collisionWall_HitWall.p1_.x_ - _collisionWall_HitWall.p2_.x_, -(_collisionWall_HitWall.p1_.z_ - _collisionWall_HitWall.p2_.z_)) - 45f;
			var vect = FastMath.Abs(KairoMath.GetDifferenceAngle(rotate_, vector));
			if (vect > 90f)
			{
				vect = 180f - vect;
			}
			// Contacts within 15 degrees of parallel keep their speed. Steeper ones set rapid_ to
			// the push-out plus the remaining velocity length. Example: rapid_ 8, push 1.5 and
			// remaining velocity 3 give 4.5, so DamageWall sees a loss of 3.5.
			if (FastMath.Abs(vect) > 15f)
			{
				float num4 = rapid_;
				rapid_ = _collisionWall_Length + FastMath.Sqrt(vx_ * vx_ + vy_ * vy_);
				DamageWall(num4, rapid_);
				if (acquireExpHitObjWait_ <= 0)
				{
					AddAcquireExpValue(AcquireExpType.HitObject);
				}
				if (num4 - rapid_ > GetBrake() && GetH() <= 1f)
				{
					apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0f);
				}
			}
			// i is 3 only when all three passes hit a wall, and then all velocity is cleared.
			if (i >= 3)
			{
				vx_ = 0f;
				vy_ = 0f;
				exVX_ = 0f;
				exVY_ = 0f;
			}
		}

		/// <summary>
		/// Does one pass: sweeps the mul-scaled total velocity from the current position and moves
		/// the car to the nearest crossing, 1 unit out along the wall normal. Velocity is
		/// recomputed from that wall. Returns true only on a hit.
		/// </summary>
		public bool _collisionWall(float mul)
		{
			float num = (vx_ + exVX_) * mul;
			float num2 = (vy_ + exVY_) * mul;
			float num3 = float.MaxValue;
			Map.WallObject wallObject = null;
			float num4 = x_;
			float num5 = y_;
			float num6 = num;
			float num7 = num2;
			// Builds the query box for the BSP lookup; a negative step shifts the origin so width
			// and height stay non-negative. Example: x 100 and dx -6 give a box starting at 94
			// with width 6.
			if (num6 < 0f)
			{
				num4 += num6;
				num6 *= -1f;
			}
			if (num7 < 0f)
			{
				num5 += num7;
				num7 *= -1f;
			}
			Map.WallObject[] xobjs;
			int count = apdat_.mapRace_.wallBspMap_.GetRange(num4, num5, num6, num7, out xobjs);
			for (int i = 0; i < count; ++i)

			{
				Map.WallObject wallObject2 = xobjs[i];
				// Only walls the step segment actually crosses count, and the crossing nearest the
				// start (by squared distance) is kept.
				if (KairoMath.CheckHitLinePlane(x_, y_, x_ + num, y_ + num2, wallObject2.p1_.x_, wallObject2.p1_.z_, wallObject2.p2_.x_, wallObject2.p2_.z_))
				{
					var vector3D = KairoMath.GetCrossLine(wallObject2.p1_, wallObject2.p2_, new Vector3D(x_, 0f, y_), new Vector3D(x_ + num, 0f, y_ + num2));
					float num8 = vector3D.GetX() - x_;
					float num9 = vector3D.GetZ() - y_;
					float num10 = num8 * num8 + num9 * num9;
					if (num10 < num3)
					{
						num3 = num10;
						wallObject = wallObject2;
						_collisionWall_hit.Set(vector3D);
					}
				}
			}
			if (wallObject == null)
			{
				return false;
			}
			// v is derived from the wall and the intended end point. The new velocity runs from
			// the pushed-out position to v, offset by the same normal distance.
			Vector3D v = KairoMath.GetCrossPlane(wallObject.p1_, wallObject.p2_, new Vector3D(x_ + num, 0f, y_ + num2));
			var vector3d = _collisionWall_hit;
			// Distance the car is pushed off the wall along its normal.
			float num11 = 1f;
			float num12 = vector3d.GetX() + wallObject.normal_.x_ * num11;
			float num13 = vector3d.GetZ() + wallObject.normal_.z_ * num11;
			float num14 = num12 - x_;
			float num15 = num13 - y_;
			_collisionWall_Length += FastMath.Sqrt(num14 * num14 + num15 * num15);
			x_ = num12;
			y_ = num13;
			// The extra velocity is dropped, so the remaining motion is carried only by vx_/vy_.
			exVX_ = (exVY_ = 0f);
			vx_ = v.GetX() + (wallObject.normal_.x_ * num11) - x_;
			vy_ = v.GetZ() + (wallObject.normal_.z_ * num11) - y_;
			// Records the wall endpoints, its normal and the hit point, each as an x,z pair.
			hitLine_ = new float[]
			{
				wallObject.p1_.x_,
				wallObject.p1_.z_,
				wallObject.p2_.x_,
				wallObject.p2_.z_,
				wallObject.normal_.x_,
				wallObject.normal_.z_,
				vector3d.GetX(),
				vector3d.GetZ()
			};
			_collisionWall_HitWall = wallObject;
			return true;
		}

		public void CollisionCar(float mul)
		{
			float num = vx_ * mul;
			float num2 = vy_ * mul;
			Human human = null;
			float num3 = float.MaxValue;
			float num4 = GetHitRadius();
			float num5 = GetBoundingCircleX();
			float num6 = GetBoundingCircleY();
			// A car being blown takes no car contact, and blown rivals are skipped below too.
			if (blow_ > 0)
			{
				return;
			}
			// Compares predicted centres after this mul step. Rivals are skipped if they are this
			// car, destroyed, in state 4 or on a different sky layer. The nearest overlapping one
			// is kept.
			for (int i = 0; i < apdat_.humans_[1].Size(); i++)
			{
				Human human2 = (Human)apdat_.humans_[1].ElementAt(i);
				if (!(human2 == this || human2.destroy_ || human2.state_ == 4 || IsSkyCollision() != human2.IsSkyCollision()))
				{
					if (human2.blow_ <= 0)
					{
						float general = human2.GetBoundingCircleX() - num5;
						float general2 = human2.GetBoundingCircleY() - num6;
						general = human2.GetBoundingCircleX() + human2.vx_ * mul - (num5 + num);
						general2 = human2.GetBoundingCircleY() + human2.vy_ * mul - (num6 + num2);
						float num7 = num4 + human2.GetHitRadius();
						float num8 = general * general + general2 * general2;
						if (num8 < num7 * num7 && num8 < num3)
						{
							human = human2;
							num3 = num8;
						}
					}
				}
			}
			if (human == null)
			{
				return;
			}
			// A second contact with the tackle target clears tackleCar_. Example: tackleCount_ 1
			// becomes 2 and the target is dropped.
			if (tackleCar_ == human)
			{
				int num9;
				if ((num9 = tackleCount_ + 1) >= 2)
				{
					tackleCar_ = null;
				}
				tackleCount_ = num9;
			}
			if (human.tackleCar_ == this)
			{
				int num9;
				if ((num9 = human.tackleCount_ + 1) >= 2)
				{
					human.tackleCar_ = null;
				}
				human.tackleCount_ = num9;
			}
			float num10 = num4 + human.GetHitRadius();
			// Progress gap along the course; isEqual means the cars are roughly side by side,
			// within the summed radii less 1.
			float num11 = human.movingPosition_ - movingPosition_;
			bool isEqual = -num10 + 1f < num11 && num11 < num10 - 1f;
			int impact = GetImpact(human);

            if (Config.PRINT)
            {
                if (team_ == 0 || human.team_ == 0)
                {
                    if (impact == -1)
                    {
                        Log.Info("衝撃:両方");
                    }
                    else if (impact == 0 && team_ == 0 || impact == 1 && human.team_ == 0)
                    {
                        Log.Info("衝撃:自分から");
                    }
                    else
                    {
                        Log.Info("衝撃:相手から");
                    }
                }
            }
			// Relative velocity, applied to each car scaled by its weight. A higher Tackle skill
			// (+100 for a tackle target or a rocket headbutt) gives the winner weight 0 and the
			// loser 2. A tie is settled by GetImpact, and -1 splits 1/1.
			num = human.vx_ - vx_;
			num2 = human.vy_ - vy_;
			float num14 = 1f;
			float num15 = 1f;
			if (team_ == 0)
			{
				int num16 = GetRoadType();
				if (num16 == 3 && speck_[BSMOKE_RATIO] < SCR_HEAP_UP)
				{
					num14 = 1f;
				}
				else
				{
					num14 = 0.5f;
				}
			}
			if (human.team_ == 0)
			{
				int num17 = human.GetRoadType();
				if (num17 == 3 && human.speck_[BSMOKE_RATIO] < SCR_HEAP_UP)
				{
					num15 = 1f;
				}
				else
				{
					num15 = 0.5f;
				}
			}
			int skillValue = GetSkillValue(SkillData.Script.Tackle);
			int skillValue2 = human.GetSkillValue(SkillData.Script.Tackle);
			if (tackleCar_ == human || IsRocketHeadButt())
			{
				skillValue += 100;
			}
			else if (human.tackleCar_ == this || human.IsRocketHeadButt())
			{
				skillValue2 += 100;
			}
			if (skillValue > skillValue2)
			{
				num14 = 0f;
				num15 = 2f;
			}
			else if (skillValue < skillValue2)
			{
				num14 = 2f;
				num15 = 0f;
			}
			else
			{
				num14 = 1f;
				num15 = 1f;
				if (impact == 0)
				{
					num14 = 0f;
					num15 = 2f;
				}
				else if (impact == 1)
				{
					num14 = 2f;
					num15 = 0f;
				}
			}
			// Example: self vx 2 and rival vx 6 give num 4. With weights 0/2 the car stays at 2
			// and the rival becomes 6 − 8 = −2. Both parts of the velocity get the same change.
			vx_ += num * 1f * num14;
			vy_ += num2 * 1f * num14;
			human.vx_ += -num * 1f * num15;
			human.vy_ += -num2 * 1f * num15;
			exVX_ += num * 1f * num14;
			exVY_ += num2 * 1f * num14;
			human.exVX_ += -num * 1f * num15;
			human.exVY_ += -num2 * 1f * num15;
			// Damage and experience apply only when either car is team 0. Both cars take the
			// length of the relative velocity.
			if (team_ == 0 || human.team_ == 0)
			{
				float num18 = num * num + num2 * num2;
				if (num18 > 0f)
				{
					num18 = FastMath.Sqrt(num18);
				}
				DamageCar(num18);
				human.DamageCar(num18);
				if (team_ == 0 && acquireExpHitCarWait_ <= 0)
				{
					AddAcquireExpValue(AcquireExpType.HitCar);
				}
				if (human.team_ == 0 && human.acquireExpHitCarWait_ <= 0)
				{
					human.AddAcquireExpValue(AcquireExpType.HitCar);
				}
			}
			if (passCar_ == human)
			{
				passCar_ = null;
			}
			if (human.passCar_ == this)
			{
				human.passCar_ = null;
			}
			if (tackleCar_ != human)
			{
				changeLine_ = -1;
			}
			if (human.tackleCar_ != this)
			{
				human.changeLine_ = -1;
			}
			// A tackler cuts its victim's rapid_ to 70%.
			if (tackleCar_ == human)
			{
				human.rapid_ *= 0.7f;
			}
			if (human.tackleCar_ == this)
			{
				rapid_ *= 0.7f;
			}
			// A rocket headbutt blows the rival only if the rival lies ahead along the
			// headbutter's velocity (dot > 0). The rival's rapid_ drops to 30% and a hit effect
			// appears at the midpoint.
			if (IsRocketHeadButt() && human.blow_ == 0 && KairoMath.DotProduct(x_, y_, x_ + vx_, y_ + vy_, human.x_, human.y_) > 0f)
			{
				human.blow_ = 1;
				human.blowScale_ = SCR_HEAP_UP;
				human.blowTime_ = 8;
				human.blowSpin_ = false;
				human.rapid_ *= 0.3f;
				PlaySe(75);
				apdat_.AddEffectHit(x_ + (human.x_ - x_) / 2f, y_ + (human.y_ - y_) / 2f, 10f, human.vx_ * 0.3f, human.vy_ * 0.3f);
			}
			if (human.IsRocketHeadButt() && blow_ == 0 && KairoMath.DotProduct(human.x_, human.y_, human.x_ + human.vx_, human.y_ + human.vy_, x_, y_) > 0f)
			{
				blow_ = 1;
				blowScale_ = SCR_HEAP_UP;
				blowTime_ = 8;
				blowSpin_ = false;
				rapid_ *= 0.3f;
				human.PlaySe(75);
				apdat_.AddEffectHit(x_ + (human.x_ - x_) / 2f, y_ + (human.y_ - y_) / 2f, 10f, vx_ * 0.3f, vy_ * 0.3f);
			}
			// When the first route node has flag 32 and a pending remake wait, the wait is
			// shortened to 1.
			if (route_.Size() > 0)
			{
				RaceRouteNode raceRouteNode = (RaceRouteNode)route_.FirstElement();
				if (raceRouteNode.Check(32) && raceRouteNode.remakeRouteWait_ > 0)
				{
					raceRouteNode.remakeRouteWait_ = 1;
				}
			}
			if (human.route_.Size() > 0)
			{
				RaceRouteNode raceRouteNode2 = (RaceRouteNode)human.route_.FirstElement();
				if (raceRouteNode2.Check(32) && raceRouteNode2.remakeRouteWait_ > 0)
				{
					raceRouteNode2.remakeRouteWait_ = 1;
				}
			}
			if (tackleCar_ == human || human.tackleCar_ == this)
			{
				PlaySe(50);
				Vibrator(50L);
			}
			bool flag = true;
			if (IsRocketHeadButt())
			{
				flag = false;
			}
			// flag2 true means this car tries Avoid first. Side by side, the car farther from lane
			// 50 keeps its line; otherwise the car behind (num11 < 0) moves. A tackler always
			// keeps its line, and its victim gets tackleSlowWait_ 60. If the first Avoid finds no
			// lane, the other car tries.
			if (flag)
			{
				bool flag2 = true;
				if (isEqual)
				{
					if (movingLine_ > 50f && movingLine_ > human.movingLine_)
					{
						flag2 = false;
					}
					if (50f > movingLine_ && human.movingLine_ > movingLine_)
					{
						flag2 = false;
					}
				}
				else if (num11 < 0f)
				{
					flag2 = false;
				}
				if (tackleCar_ == human)
				{
					flag2 = false;
					human.tackleSlowWait_ = 60;
				}
				if (human.tackleCar_ == this)
				{
					flag2 = true;
					tackleSlowWait_ = 60;
				}
				if (flag2)
				{
					bool flag3 = Avoid(human);
					if (!flag3)
					{
						flag3 = human.Avoid(this);
					}
				}
				else
				{
					bool flag4 = human.Avoid(this);
					if (!flag4)
					{
						flag4 = Avoid(human);
					}
				}
			}
		}

		/// <summary>
		/// Returns -1 if the cars already overlap or the result stays undecided, 0 if this car's
		/// motion causes contact, and 1 if the rival's does. It bisects the step fraction t
		/// SCR_HEAP_UP times, searching earlier when both cars overlap at t. Otherwise it moves
		/// only one car for the rest (1 − t) and checks which alone makes contact.
		/// </summary>
		private int GetImpact(Human hit)
		{
			Vector2 position = new Vector2(GetBoundingCircleX(), GetBoundingCircleY());
			Vector2 vector = new Vector2(vx_, vy_);
			float hitRadius = GetHitRadius();
			Vector2 position2 = new Vector2(hit.GetBoundingCircleX(), hit.GetBoundingCircleY());
			Vector2 vector2 = new Vector2(hit.vx_, hit.vy_);
			float hitRadius2 = hit.GetHitRadius();
			if (CheckHitCircle(position, hitRadius, position2, hitRadius2))
			{
				return -1;
			}
			float num = 0f;
			float num2 = 1f;
			float num3 = num + (num2 - num) / 2f;
			for (int i = 0; i < SCR_HEAP_UP; ++i)
			{
				Vector2 pos = position + (vector * num3);
				Vector2 pos2 = position2 + (vector2 * num3);
				float rad = 1f - num3;
				if (CheckHitCircle(pos, hitRadius, pos2, hitRadius2))
				{
					num2 = num3;
					num3 = num + (num2 - num) / 2f;
				}
				else
				{
					bool flag = CheckHitCircle(pos + (vector * rad), hitRadius, pos2, hitRadius2);
					bool flag2 = CheckHitCircle(pos, hitRadius, pos2 + (vector2 * rad), hitRadius2);
					if (flag != flag2)
					{
						if (flag)
						{
							return 0;
						}
						if (flag2)
						{
							return 1;
						}
					}
					num = num3;
					num3 = num + (num2 - num) / 2f;
				}
			}
			return -1;
		}

		/// <summary>
		/// Moves velocity between the cars through the extra components only. Example for impact 1
		/// with num2 0.5: vx 4 against hit.vx 0 gives exVX_ −2 and hit.exVX_ +2.
		/// </summary>
		private void CollisionCar(Human hit)
		{
			int impact = GetImpact(hit);
			if (impact == 0 || impact == -1)
			{
				Human human = this;
				Human human2 = hit;
				if (impact == 1)
				{
					human = hit;
					human2 = this;
				}
				float num = COMPETESLOW_REVISION;
				human.exVX_ += -human.vx_ * (1f - num) + human2.vx_ * (1f - num);
				human.exVY_ += -human.vy_ * (1f - num) + human2.vy_ * (1f - num);
				human2.exVX_ += human.vx_ * num;
				human2.exVY_ += human.vy_ * num;
				return;
			}
			if (impact == 1)
			{
				float num2 = 0.5f;
				exVX_ += -vx_ * (1f - num2) + hit.vx_ * (1f - num2);
				exVY_ += -vy_ * (1f - num2) + hit.vy_ * (1f - num2);
				hit.exVX_ += -hit.vx_ * num2 + vx_ * (1f - num2);
				hit.exVY_ += -hit.vy_ * num2 + vy_ * (1f - num2);
			}
		}

		/// <summary>
		/// Strict comparison, so circles that only touch do not hit.
		/// </summary>
		private bool CheckHitCircle(Vector2 pos1, float rad1, Vector2 pos2, float rad2)
		{
			float num = pos2.x - pos1.x;
			float num2 = pos2.y - pos1.y;
			float num3 = rad1 + rad2;
			return num * num + num2 * num2 < num3 * num3;
		}

		public void Rejected()
		{
			// Runs only for lanes strictly between 10 and 90, without aura and without a headbutt.
			if (movingLine_ <= 10f || 90f <= movingLine_)
			{
				return;
			}
			if (CheckAura())
			{
				return;
			}
			if (IsRocketHeadButt())
			{
				return;
			}
			float boundingCircleX = GetBoundingCircleX();
			float boundingCircleY = GetBoundingCircleY();
			float num = vx_ + exVX_;
			float num2 = vy_ + exVY_;
			float hitRadius = GetHitRadius();
			Human human = null;
			float num3 = float.MaxValue;
			for (int i = 0; i < apdat_.humans_[1].Size(); i++)
			{
				Human human2 = (Human)apdat_.humans_[1].ElementAt(i);
				// Tackle partners and headbutting rivals are skipped. Next-frame centres use the
				// full velocity including the extras, and each radius is padded by 2.
				if (!(human2 == this || human2.state_ == 4 || IsSkyCollision() != human2.IsSkyCollision() || human2 == tackleCar_ || human2.tackleCar_ == this))
				{
					if (!human2.IsRocketHeadButt())
					{
						float general = human2.GetBoundingCircleX() + human2.vx_ + human2.exVX_ - (boundingCircleX + num);
						float general2 = human2.GetBoundingCircleY() + human2.vy_ + human2.exVY_ - (boundingCircleY + num2);
						float num4 = hitRadius + 2f + (human2.GetHitRadius() + 2f);
						float num5 = general * general + general2 * general2;
						if (num5 < num3 && num5 < num4 * num4)
						{
							num3 = num5;
							human = human2;
						}
					}
				}
			}
			if (human != null)
			{
				// Pushes toward the lower lane side when this car is below the rival, else the
				// higher side; the direction is reversed below 15 and above 85.
				int num6 = 0;
				if (movingLine_ < human.movingLine_)
				{
					num6 = -1;
				}
				else
				{
					num6 = 1;
				}
				if (num6 == -1 && movingLine_ < 15f)
				{
					num6 = 1;
				}
				if (num6 == 1 && movingLine_ > 85f)
				{
					num6 = -1;
				}
				float num7 = hitRadius + 2f + (human.GetHitRadius() + 2f);
				num3 = FastMath.Sqrt(num3);
				// The overlap is capped at 3 and half of it is applied. Example: a padded sum of
				// 20 at distance 18 gives 2, so the push is 1 unit along courseNormal_.
				float num8 = main.AppData.ClampMax(num7 - num3, 3f);
				float num9 = courseNormal_.GetX() * num8 * num6 / 2f;
				float num10 = courseNormal_.GetZ() * num8 * num6 / 2f;
				// (nvy_, −nvx_) is perpendicular to (nvx_, nvy_). Adding the push's projection on
				// it again doubles that part of the push when the vector is unit length.
				float z = nvy_;
				float w = -nvx_;
				float num11 = 0f;
				num11 = KairoMath.DotProduct(z, w, num9, num10);
				num9 += z * num11;
				num10 += w * num11;
				vx_ += num9;
				vy_ += num10;
				exVX_ += num9;
				exVY_ += num10;
			}
		}

		/// <summary>
		/// Returns false for a tackle pair. It first tries the rival's lane plus lineWidth + 10 on
		/// the side away from this car, then the other side; a lane must lie in 14..86 and pass
		/// CheckLineChange. Example: rival 40, this 55 and width 12 try 18, then 62.
		/// </summary>
		public bool Avoid(Human target)
		{
			if (target == tackleCar_)
			{
				return false;
			}
			if (target.tackleCar_ == this)
			{
				return false;
			}
			float lineWidth = GetLineWidth(GetHitRadius() + target.GetHitRadius());
			float num = float.NaN;
			float num2 = lineWidth + 10f;
			int num3 = 1;
			if (movingLine_ > target.movingLine_)
			{
				num3 = -1;
			}
			int num4 = (int)(target.movingLine_ + num2 * num3);
			if (14 <= num4 && num4 <= 86 && CheckLineChange(num4))
			{
				num = num4;
			}
			else
			{
				num4 = (int)(target.movingLine_ + num2 * -num3);
				if (14 <= num4 && num4 <= 86 && CheckLineChange(num4))
				{
					num = num4;
				}
			}
			if (float.IsNaN(num))
			{
				return false;
			}
			ChangeLine((int)num, target);
			return true;
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <returns></returns>
		public bool Move(float mul)
		{
			// Only vx_/vy_ are integrated here; the extras act through the collision code.
			var sample = vx_ * mul;
			float num = vy_ * mul;
			x_ += sample;
			y_ += num;
			if (goal_)
			{
				goalFrame_++;
			}
			// For the first 19 frames after the goal, the camera follows part of each step, scaled
			// by Graph.Easing.
			if (goal_ && goalFrame_ < 20)
			{
				float num2 = sample;
				float num3 = num;
				goalCamX_ += num2 * (float)kairo.unity.graph.Graph.Easing(50, 0, 20, goalFrame_, 80) / 100f;
				goalCamY_ += num3 * (float)kairo.unity.graph.Graph.Easing(50, 0, 20, goalFrame_, 80) / 100f;
			}
			// Chips are scanned from the last one. The first flag-16 chip on the non-negative side
			// of its tire line is destroyed, exVX_/exVY_ are halved and a rapid_ above 2 drops to
			// 70%. The break limits this to one chip per frame.
			MapChip[] mapChips = apdat_.mapRace_.GetMapChips(x_, y_);
			if (mapChips != null)
			{
				for (int num4 = mapChips.Length - 1; num4 >= 0; num4--)
				{
					if (mapChips[num4].Check(16))
					{
						int[] isometric = apdat_.GetIsometric(mapChips[num4].GetXi(), mapChips[num4].GetYi());
						// The tire line row is chosen by the chip frame modulo the table length.
						int[] tIRE_COLLISION = main.AppData.TIRE_COLLISION[mapChips[num4].GetFrame() % main.AppData.TIRE_COLLISION.Length];
						int lineSide = KairoMath.GetLineSide((int)x_, (int)y_, isometric[0] + tIRE_COLLISION[0], isometric[1] + tIRE_COLLISION[1], isometric[0] + tIRE_COLLISION[2], isometric[1] + tIRE_COLLISION[3]);
						if (lineSide >= 0)
						{
							exVX_ /= 2f;
							exVY_ /= 2f;
							if (rapid_ > 2f)
							{
								rapid_ = rapid_ * 70f / 100f;
							}
							apdat_.mapRace_.Destruct(mapChips[num4], true, true);
							if (acquireExpHitObjWait_ <= 0)
							{
								AddAcquireExpValue(AcquireExpType.HitObject);
							}
							break;
						}
					}
				}
			}
			int num7 = GetGeology();
			int[] geologyParam = null;
			if (num7 != -1)
			{
				geologyParam = ChipModel.GEOLOGYPARAMS[num7];
			}
			// geoFrame_ counts consecutive splash frames and returns to 0 on any frame without a
			// splash.
			int num8 = geoFrame_;
			bool flag = (GetH() <= 1f && geologyParam != null);
			if (flag)
			{
				if (geologyParam[2] == 1)
				{
                    AddGeologySplash(num7);
				}
				else
				{
                    AddGeologySplash(num7);
				}
				geoFrame_++;
			}
			if (geoFrame_ == num8)
			{
				geoFrame_ = 0;
			}
			// Drift smoke is placed behind the car, offset 18 units (10 for directions 3 and 7)
			// against its 8-way direction. It needs no terrain params or param[2] 0, and
			// driftFrame_ parity picks the smoke variant.
			if (drift_)
			{
                if (geologyParam == null || geologyParam[2] == 0)
				{
					int num10 = GetDirect();
					int num11 = 18;
					if (num10 == 3 || num10 == 7)
					{
						num11 = 10;
					}
					int num12 = (int)(x_ - main.AppData.ROTATE8VECTOR[num10][0] * num11);
					int num13 = (int)(y_ - main.AppData.ROTATE8VECTOR[num10][1] * num11);
					if (GetH() <= 1f)
					{
						apdat_.AddEffectDriftSmoke(num12, num13, 0, vx_, vy_, 0f, GetDirect(), driftFrame_ % 2);
					}
					driftFrame_++;
				}
				else
				{
					driftFrame_ = 0;
				}
			}
			else
			{
				driftFrame_ = 0;
			}
			DamageFrame();
			bool flag2 = false;
			// Pops nodes repeatedly within one frame. A node is passed when it has flag 16 and the
			// heading is within 1 degree of targetRot_, unwrapped by 360 when the gap exceeds 180,
			// or when CheckNode accepts the position. Example: rotate 359 and target 0.5 become
			// 360.5, a gap of 1.5, so not passed.
			while (!flag2)
			{
				flag2 = true;
				if (route_.Size() > 0)
				{
					RaceRouteNode raceRouteNode = (RaceRouteNode)route_.FirstElement();
					bool flag3 = false;
					if (raceRouteNode.Check(16))
					{
						float targetRot_ = raceRouteNode.targetRot_;
						float num14 = java.lang.JMath.Abs(rotate_ - targetRot_);
						if (num14 > 180f)
						{
							if (rotate_ < targetRot_)
							{
								targetRot_ -= 360f;
							}
							else
							{
								targetRot_ += 360f;
							}
							num14 = java.lang.JMath.Abs(rotate_ - targetRot_);
						}
						if (num14 < 1f)
						{
							flag3 = true;
						}
					}
					if (!flag3)
					{
						flag3 = CheckNode(raceRouteNode, x_, y_);
					}
					if (flag3)
					{
						// On passing: flag 256 starts a drift, flag 4 advances the target section
						// with wraparound, and flag 8 awards cornering experience and resets the
						// cornering state.
						if (raceRouteNode.Check(256))
						{
							drift_ = true;
						}
						if (raceRouteNode.Check(4))
						{
							if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 0)
							{
								SetTargetSection((targetSection_ + 1) % apdat_.mapRace_.course_.Length);
							}
							else
							{
								SetTargetSection((targetSection_ + 1) % apdat_.mapRace_.course_.Length);
							}
						}
						if (raceRouteNode.Check(8))
						{
							AddAcquireExpValue(AcquireExpType.Cornering, new int[]
							{
								(int)raceRouteNode.cornerRadius_
							});
							corneringRevision_ = 0;
							startCornering_ = false;
							startStriaght_ = false;
						}
						route_.RemoveElementAt(0);
						flag2 = false;
					}
				}
			}
			// Time budget added to lap time for this frame. A crossing splits it between the
			// finishing lap and the next.
			int num15 = 50;
			if (!goal_)
			{
				// Only for type_ 1 in section 0. Old, new and start-line positions are taken in
				// top view, and courseDirection_ picks which axis and sign count as crossing.
				// num22 is the share of the step past the line.
				if (type_ == 1 && GetThisSection() == 0)
				{
					Vector3D startLinePoint_ = apdat_.mapRace_.startLinePoint_;
					int[] array = apdat_.TransormTopView((int)oldX_, (int)oldY_);
					int num16 = array[0];
					int num17 = array[1];
					array = apdat_.TransormTopView((int)x_, (int)y_);
					int num18 = array[0];
					int num19 = array[1];
					array = apdat_.TransormTopView((int)startLinePoint_.GetX(), (int)startLinePoint_.GetZ());
					int num20 = array[0];
					int num21 = array[1];
					bool flag4 = false;
					float num22 = 0f;
					if (apdat_.mapRace_.courseDirection_ == 3)
					{
						if (num18 - num20 <= 0)
						{
							if (num16 - num20 > 0)
							{
								flag4 = true;
								num22 = FastMath.Abs((float)(num20 - num18)) / FastMath.Abs((float)(num18 - num16));
							}
						}
					}
					if (apdat_.mapRace_.courseDirection_ == 1)
					{
						if (num18 - num20 >= 0)
						{
							if (num16 - num20 < 0)
							{
								flag4 = true;
								num22 = FastMath.Abs((float)(num20 - num18)) / FastMath.Abs((float)(num18 - num16));
							}
						}
					}
					if (apdat_.mapRace_.courseDirection_ == 0)
					{
						if (num19 - num21 <= 0)
						{
							if (num17 - num21 > 0)
							{
								flag4 = true;
								num22 = FastMath.Abs((float)(num21 - num19)) / FastMath.Abs((float)(num19 - num17));
							}
						}
					}
					if (apdat_.mapRace_.courseDirection_ == 2)
					{
						if (num19 - num21 >= 0)
						{
							if (num17 - num21 < 0)
							{
								flag4 = true;
								num22 = FastMath.Abs((float)(num21 - num19)) / FastMath.Abs((float)(num19 - num17));
							}
						}
					}
					if (flag4)
					{
						// The first crossing only arms startLine_ and records the distance. Later
						// crossings count only after more than 500 units of movement since that
						// record.
						if (startLine_)
						{
							if (500f < java.lang.JMath.Abs(lapTotalMovePosition_ - movingTotalPosition_))
							{
								if (!java.lang.JFloat.IsNaN(num22))
								{
									int num23 = main.AppData.ClampMax((int)((float)num15 * num22), num15);
									long[] array2 = lapTime_;
									int num24 = thisLap_;
									array2[num24] += (long)num23;
									num15 -= num23;
								}
								if (thisLap_ < lapTime_.Length)
								{
									thisLap_++;
								}
								showRankWait_ = STARTDASH_LENGTH;
								// Reaching the last lap sums all lap times into goalTime_ and
								// anchors the goal camera at the current position.
								if (thisLap_ == lapTime_.Length && goalTime_ == -1)
								{
									goalReserve_ = true;
									goalTime_ = 0;
                                    for (int i = 0; i < lapTime_.Length; i++)
									{
										goalTime_ += (int)lapTime_[i];
									}
									goalCamX_ = (goalX_ = x_);
									goalCamY_ = (goalY_ = y_);
								}
							}
						}
						else
						{
							lapTotalMovePosition_ = movingTotalPosition_;
							startLine_ = true;
						}
					}
				}
				if (measureTime_ && thisLap_ < lapTime_.Length)
				{
					long[] array3 = lapTime_;
					int num25 = thisLap_;
					array3[num25] += (long)num15;
				}
			}
			// The current lap and progress are refreshed every frame, and the method always
			// returns true.
			UpdateMovingPosition();
			return true;
		}
	}
}
