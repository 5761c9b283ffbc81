/*
 * Runs a racer's nitro boost and the state around it. NitroBoost switches the boost on or off, and
 * NitroUpdate, called once per update, drains the tank while the boost is on. Once it is off,
 * NitroUpdate eases nitroPower_ down over a residual span, then restores the route offsets and
 * rebuilds the route. The same update spawns exhaust effects and burst shots, turns the boost
 * effect's rotation, and raises or lowers h_. GetDirect folds rotation, drift and spin into one of
 * eight directions, which the effect, sprite and splash code reads. The remaining methods sum
 * skill and part bonuses, bank fractional energy gains, scale race experience, keep a 60-slot ring
 * of positions for stuck detection, and copy state from another racer.
 */
using System;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using kairo.unity.util;
using UnityEngine;
using java.util;
using main;
using data;

namespace game
{
public partial class Human : kfw.bsp.IBspObject
{
	/// <summary>
	/// One step of a planned route. flag_ combines the FLAG_ constants below, each a distinct power
	/// of two, so several can be set at once and tested one at a time with Check.
	/// </summary>
	public class RaceRouteNode
	{
		public float[] pos_      = new float[2];
		public float[] vec_      = new float[2];
		public float speed_;
		public int   flag_;
		public int   cornerSection_ = -1;
		public float cornerRadius_;
		public float cornerSteering_;
		public float circleRadius_; 
		public float[] circleCenter_;
		public int   circleDirect_;
		public float targetRot_;
        public int remakeRouteWait_;
        public float[] posture_;
        public float line_;
		public const int FLAG_MOVE     = 1;
		public const int FLAG_SPEED    = 2;
		public const int FLAG_SECTION  = 4;
		public const int FLAG_CIRCLE   = 8;
		public const int FLAG_ROTATE   = 16;
		public const int FLAG_CURVE    = 32;
		public const int FLAG_LINEMOVE = 64;
		public const int FLAG_BRAKE    = 128;
		public const int FLAG_DRIFT    = 256;
		public RaceRouteNode()
		{
		}
		public bool Check(int bit)
		{
			return BitUtil.Check(flag_, bit);
		}
	}
	private void NitroUpdate()
	{
		if (nitroSwitch_)
		{
			// nitroBuffer_ collects fractional consumption, and only the whole units crossed this
			// update leave the tank. For example, a buffer of 2.7 plus a consume rate of 0.5 gives
			// 3.2, so num = 3 - 2 = 1 unit.
			int oldBuffer = (int)nitroBuffer_;
			nitroBuffer_ += nitroConsume_;
			int num = (int)nitroBuffer_ - oldBuffer;
			if (num > 0)
			{
				// The cap keeps a single boost from drawing more than one tank, and car_.nitro_
				// never drops below zero. An empty tank or a full tank's draw switches the boost
				// off, which starts the residual fade. The return skips the rest of this update,
				// including the h_ change.
				num = AppData.ClampMax(num, car_.GetNitroTankCapacity() - oldBuffer);
				car_.nitro_ = AppData.ClampMin(car_.nitro_ - num, 0);
				if (car_.nitro_ <= 0 || nitroBuffer_ >= (float)car_.GetNitroTankCapacity())
				{
					NitroBoost(false);
					return;
				}
			}
			// Wrapping at int.MaxValue keeps the counter non-negative, so the modulo tests stay
			// valid.
			nitroFrame_ = (nitroFrame_ + 1) % 2147483647;
			nitroPower_ = 100;
			// On updates 1, 6, 11 and so on, an exhaust effect is placed 7 units behind the car
			// plus its per-direction NITROBOOST offset. It moves at the car's velocity plus 12
			// units against the facing vector.
			if (nitroSwitch_ && nitroFrame_ % 5 == 1)
			{
				int direct = GetDirect();
				int num3 = 7;
				int[] array = Car.NITROBOOST[direct];
				int nx = (int)(x_ + (float)array[0] - AppData.ROTATE8VECTOR[direct][0] * (float)num3);
				int ny = (int)(y_ + (float)array[1] - AppData.ROTATE8VECTOR[direct][1] * (float)num3);
				float brakeAngX = vx_ + AppData.ROTATE8VECTOR[direct][0] * -12f;
				float brakeAngY = vy_ + AppData.ROTATE8VECTOR[direct][1] * -12f;
				apdat_.AddEffectNitroBoost(nx, ny, (int)this.GetH(), brakeAngX, brakeAngY, 0f, this.GetDirect());
			}
			// Only the car whose data id is 35 fires a burst while boosting. burstSize
			// eases from 1 to 2 with the fill level captured at ignition, and only every fifth
			// ignition update yields a shotIndex.
			if (this.car_.GetData().id_ == 35)
			{
				int burstSize = Graph.Easing(1, 2, 100, this.nitroIgnitionPower_, 0);
				int num5 = 5;
				int shotIndex = -1;
				if (this.nitroIgnitionFrame_ % num5 == 0)
				{
					shotIndex = this.nitroIgnitionFrame_ / num5;
				}
				// On other updates shotIndex stays -1. C# keeps the sign in -1 % burstSize, so it never
				// matches a non-negative index and no shot is fired.
				if (shotIndex < burstSize)
				{
					// num7 is the previous speed. The dot product projects that velocity, rescaled
					// to rapid_, onto the normalised direction vector (x doubled before
					// normalising), so the bullet inherits the forward speed plus 10.
					float num7 = FastMath.Sqrt(this.oldVX_ * this.oldVX_ + this.oldVY_ * this.oldVY_);
					int num8 = this.GetDirect() * 45 + 45;
					float num9 = FastMath.Sin((float)num8) * 2f;
					float num10 = -FastMath.Cos((float)num8) / 1f;
					float num11 = FastMath.Sqrt(num9 * num9 + num10 * num10);
					num9 /= num11;
					num10 /= num11;
					float num12 = KairoMath.DotProduct(num9, num10, this.oldVX_ / num7 * this.rapid_, this.oldVY_ / num7 * this.rapid_);
					int num13 = BSMOKE_RATIO;
					int num14 = SCR_CONSTRUCTION;
					int num15 = 0;
					int num16 = 0;
					int num17 = 0;
					// Sprite entries whose second value is -11 are counted in order. The one whose
					// count equals shotIndex modulo burstSize fires from its offsets (values 6 and 7),
					// pushed out along the direction vector.
					foreach (int[] current in this.car_.GetSeb().GetSprites(this.GetDirect()))
					{
						if (current[1] == -11)
						{
							if (shotIndex % burstSize == num17)
							{
								if (burstSize / 2 > 0 && shotIndex % (burstSize / 2) == 1)
								{
									num14 = 7;
								}
								num15 = current[6];
								num16 = current[7] + num14;
								apdat_.frmRace_.ShotBullet(this.team_, this.x_ + (float)num15 + num9 * (float)num13, this.y_ + (float)num16 + num10 * (float)num13, num14, this.GetDirect(), num12 + 10f);
								// shots_ is reallocated and refilled with -1 whenever the burst
								// size changes, before the firing slot is set to 0.
								if (this.shots_ == null || this.shots_.Length != burstSize)
								{
									this.shots_ = new int[burstSize];
									Util.ArrayInit(this.shots_, -1);
								}
								this.shots_[num17] = 0;
								this.PlaySe(75);
								// The last shot index clears shooting_, which lets GetDirect use a
								// drift angle again.
								if (shotIndex == burstSize - 1)
								{
									this.shooting_ = false;
								}
								break;
							}
							else
							{
								num17++;
							}
						}
					}
				}
			}
			// Counts every boosting update. NitroBoost(false) divides it by 6 to size the residual
			// fade.
			this.nitroIgnitionFrame_++;
		}
		else if (nitroPower_ > 0)
		{
			// After switch-off, power eases from 100 toward 0 over nitroResidualLength_ updates.
			// At zero, the offsets raised by NitroBoost return to their base values and the
			// straight route is rebuilt.
			nitroFrame_ = (nitroFrame_ + 1) % 2147483647;
			nitroPower_ = Graph.Easing(100, 0, nitroResidualLength_, nitroResidualFrame_, 0);
			nitroResidualFrame_++;
			if (nitroPower_ <= 0)
			{
				targetSectionInLine_ = targetSectionInLineBase_;
				targetSectionOutLine_ = targetSectionOutLineBase_;
				RemakeRouteInStraight();
			}
		}
		else
		{
			// Idle: all boost state resets, and -1 marks that no direction has been recorded for
			// the effect rotation.
			nitroFrame_ = 0;
			nitroPower_ = 0;
			nitroBoostRotate_ = 0f;
			nitroBoostDir_ = -1;
		}
		if (tackleSlowWait_ > 0)
		{
			tackleSlowWait_--;
		}
		// While power remains, nitroBoostRotate_ follows the angle opposite the facing vector,
		// with y negated before VecToAngle. On a direction change it takes the previous
		// direction's angle. While the direction holds, a quarter of the circular gap closes each
		// update, so a 40 degree gap becomes 30, then 22.5.
		if (nitroPower_ > 0)
		{
			int direct2 = GetDirect();
			if (nitroBoostDir_ != direct2)
			{
				if (nitroBoostDir_ == -1)
				{
					nitroBoostDir_ = direct2;
				}
				int num18 = (int)KairoMath.VecToAngle(AppData.ROTATE8VECTOR[nitroBoostDir_][0], -AppData.ROTATE8VECTOR[nitroBoostDir_][1]);
				num18 -= 180;
				nitroBoostRotate_ = (float)num18;
			}
			else
			{
				int num19 = (int)KairoMath.VecToAngle(AppData.ROTATE8VECTOR[nitroBoostDir_][0], -AppData.ROTATE8VECTOR[nitroBoostDir_][1]);
				num19 -= 180;
				float circularDifference = Util.GetCircularDifference(nitroBoostRotate_, (float)num19, 360f);
				nitroBoostRotate_ = (float)num19 - circularDifference;
				nitroBoostRotate_ += circularDifference / 4f;
			}
			nitroBoostDir_ = direct2;
		}
		// With the TakeOff skill, h_ rises without nitro toward BSMOKE_RATIO by a tenth of the
		// gap, capped at 0.5 per update. That happens at speed 10 or more when at 1 or below, or 8
		// or more when above 1. The lower threshold once airborne keeps the car from dropping
		// right after lift-off. Otherwise h_ sinks by a twentieth, at most 0.25.
		if (GetSkillValue(SkillData.Script.TakeOff) > 0)
		{
			if ((float)rapid_ >= 10f && h_ <= 1f)
			{
				int height = BSMOKE_RATIO;
				if ((float)height > h_)
				{
					h_ += AppData.ClampMax(((float)height - h_) / 10f, 0.5f);
                }
            }
            else if ((float)rapid_ >= 8f && h_ > 1f)
            {
                int height = BSMOKE_RATIO;
                if ((float)height > h_)
                {
					h_ += AppData.ClampMax(((float)height - h_) / 10f, 0.5f);
				}
			}
			else if (h_ > 0f)
			{
				h_ += AppData.ClampMin((0f - h_) / 20f, -0.25f);
			}
		}
		else
		{
			// Without the skill, only cars with boostType_ 0 lift, and only while the switch is
			// on. h_ moves a fifth of the gap per update, capped at 2: a gap of 15 gives +2, a gap
			// of 5 gives +1.
			if (car_.GetData().boostType_ == 0)
			{
				if (nitroSwitch_)
				{
					int num21 = BSMOKE_RATIO;
					if ((float)num21 > h_)
					{
						h_ += AppData.ClampMax(((float)num21 - h_) / 5f, 2f);
					}
				}
				else if (h_ > 0f)
				{
					h_ += AppData.ClampMin((0f - h_) / 5f, -2f);
				}
			}
		}
	}
	public void NitroBoost(bool on)
	{
		if (on)
		{
			// An empty tank or a boost already running makes the call do nothing, so a repeated
			// press cannot reset the buffer.
			if (car_.nitro_ <= 0 || nitroSwitch_)
			{
				return;
			}
			// A full tank lasts 45 updates, lengthened by speck_[19] percent. For example,
			// capacity 90 with speck_[19] of 20 gives 54 updates at about 1.67 units each.
			float num = 45f;
			num += num * (float)speck_[19] / 100f;
			nitroSwitch_ = true;
			nitroBuffer_ = 0f;
			nitroConsume_ = (float)car_.GetNitroTankCapacity() / num;
			nitroFrame_ = 0;
			nitroPower_ = 100;
			nitroIgnitionFrame_ = 0;
			// Fill level from 0 to 100 at ignition. NitroUpdate uses it to size the burst.
			nitroIgnitionPower_ = Graph.Easing(0, 100, car_.GetNitroTankCapacity(), car_.nitro_, 0);
			nitroResidualLength_ = 0;
			nitroResidualFrame_ = 0;
			if (this.car_.GetData().id_ == 35)
			{
				this.shooting_ = true;
			}
			// Moves each route offset two thirds of the base's distance from 50, with integer
			// truncation; a base of 20 adds 20. The end of the fade restores the base values.
			targetSectionInLine_ += (50 - targetSectionInLineBase_) * 100 / 150;
			targetSectionOutLine_ += (50 - targetSectionOutLineBase_) * 100 / 150;
			// On a corner section the racer starts drifting at once and the corner route is
			// rebuilt; on other sections the straight route is rebuilt.
			if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1)
			{
				drift_ = true;
				RemakeRouteInCorner();
			}
			else
			{
				RemakeRouteInStraight();
			}
			// Immediate kick: the speed floor is 11, or the maximum speed if that is lower, scaled
			// by how full the tank is. Speed is only ever raised here, never lowered.
			float b = AppData.ClampMax(11f, this.GetMaxRapid());
			b = Graph.Easing(0f, (float)b, (float)car_.GetNitroTankCapacity(), (float)car_.nitro_, 0f);
			if (rapid_ < b)
			{
				rapid_ = b;
			}
			PlaySe(57);
			Vibrator(100L);
			if (this.car_.GetData().id_ == 53)
			{
				apdat_.frmRace_.MakeCow(this);
			}
		}
		else
		{
			if (!nitroSwitch_)
			{
				return;
			}
			nitroSwitch_ = false;
			// The residual fade lasts a sixth of the boosting updates, so 54 updates give 9.
			nitroResidualLength_ = nitroIgnitionFrame_ / 6;
			nitroResidualFrame_ = 0;
			if (team_ == 0)
			{
				apdat_.AutoSave();
			}
		}
	}
	public void UseUserBrake(bool on)
	{
		userBrake_ = on;
		if (on)
		{
			apdat_.AddEffectSmoke((int)x_, (int)y_, 0, vx_, vy_, 0f);
			checkBrake_ = true;
		}
	}
	public void UseKers(bool on)
	{
		useKers_ = on;
	}
	public int GetNitroSteering()
	{
		return 500;
	}
	public int GetAuraAccell()
	{
		int num = 1000;
		// The SubBoost percentage scales the base with integer math, so a value of 20 turns 1000
		// into 1200. The other aura and nitro getters follow the same pattern.
		num += num * car_.GetSkillValue(SkillData.Script.SubBoost) / 100;
		return num;
	}
	public int GetAuraSpeed()
	{
		int num = 150;
		num += num * car_.GetSkillValue(SkillData.Script.SubBoost) / 100;
		return num;
	}
	public int GetAuraTime()
	{
		// A useAuraLevel_ of -1 means no aura level and gives 0 before AURAPARAM is indexed.
		if (driver_.useAuraLevel_ == -1)
		{
			return 0;
		}
		int num = Character.AURAPARAM[driver_.useAuraLevel_][5];
		num += num * speck_[19] / 100;
		return num;
	}
	public float GetNitroAccell()
	{
		float num = 4f;
		num += num * (float)car_.GetSkillValue(SkillData.Script.SubBoost) / 100f;
		return num;
	}
	public float GetNitroSpeed()
	{
		float num = 2.5f;
		num += num * (float)car_.GetSkillValue(SkillData.Script.SubBoost) / 100f;
		return num;
	}
	public int GetDirect()
	{
		// NaN means no angle override, in which case dir_ is used unchanged.
		float num = float.NaN;
		if (drift_ && GetH() <= 1f)
		{
			// While drifting on the ground in a corner, the angle is rotate_ plus or minus 40
			// following the sign of the corner's rotate_. It is stored in driftRotate_ so that it
			// carries on outside the corner.
			if (apdat_.mapRace_.course_[GetThisSection()].GetNodeType() == 1)
			{
				game.map.CornerNode cornerNode = (game.map.CornerNode)apdat_.mapRace_.course_[GetThisSection()];
				int num2 = 0;
				if (cornerNode.rotate_ > 0)
				{
					num2 = 40;
				}
				else
				{
					num2 = -40;
				}
				driftRotate_ = (float)((int)rotate_ + num2);
				num = driftRotate_;
			}
			else
			{
				num = driftRotate_;
			}
		}
		// Burst fire cancels the drift angle, though driftDelay_ below can still set one.
		if (shooting_)
		{
			num = float.NaN;
		}
		if (driftDelay_ > 0)
		{
			// In the last two updates of driftDelay_, driftRotate_ moves a tenth of the way toward
			// rotate_. It snaps straight to rotate_ when the two are 90 degrees or more apart.
			if (driftDelay_ < 3)
			{
				if (Math.Abs(rotate_ - driftRotate_) >= 90f)
				{
					driftRotate_ = rotate_;
				}
				driftRotate_ += (rotate_ - driftRotate_) / 10f;
			}
			num = driftRotate_;
		}
		int num3 = dir_;
		if (!float.IsNaN(num))
		{
			// Normalises the angle to [0, 360) and rounds it to the nearest 45-degree sector. For
			// example, 337 + 22 = 359 gives 7, while 338 + 22 = 360 gives 8 % 8 = 0.
			while (num < 0f)
				num += 360f;
            num %= 360f;
			num3 = (int)(num + 22f) / 45 % 8;
		}
		if (blow_ > 0 && blowSpin_)
		{
			num3 = (num3 + blow_) % 8;
		}
		return num3;
	}
	public int GetSkillValue(SkillData skill)
	{
		data.Character character = GetDriver();
		if (character == null)
		{
			return 0;
		}
		return character.GetSkillValue(skill, false);
	}
	/// <summary>
	/// Starts at 100 and lets SkillData.AddValue fold in the driver's value and then the car's. It
	/// returns the excess over 100, so with neither present the result is 0.
	/// </summary>
	public int GetSkillValue(SkillData.Script script)
	{
		if (script == SkillData.Script.None)
		{
			return 0;
		}
		data.Character character = GetDriver();
		int num = 100;
		if (character != null)
		{
			num = SkillData.AddValue(script, num, character.GetSkillValue(script, true));
		}
		if (car_ != null)
		{
			num = SkillData.AddValue(script, num, car_.GetSkillValue(script));
		}
		return num - 100;
	}
	public int GetSkillValue(PartsData parts)
	{
		return GetSkillValue(PartsTypeData.PARTS_SCRIPT[(int)parts.type_]);
	}
	public bool IsSkyCollision()
	{
		return GetH() >= 20f;
	}
	public void AddGeologySplash(int geology)
	{
		if (rapid_ < 1f)
		{
			return;
		}
		// Higher speed shortens the splash period num, from 8 below speed 3 down to 2 above 12. A
		// second splash falls at phase num2 = (num - 1) / 2, at least 1, so a period of 8 splashes
		// at geoFrame_ 0, 3, 8, 11 and so on.
		int num = 8;
		if ((float)rapid_ > 12f)
		{
			num = 2;
		}
		else
		{
			if ((float)rapid_ > 9f)
			{
				num = 3;
			}
			else
			{
				if ((float)rapid_ > 6f)
				{
					num = 4;
				}
				else
				{
					if ((float)rapid_ > 3f)
					{
						num = 6;
					}
				}
			}
		}
		int num2 = AppData.ClampMin((num - 1) / 2, 1);
		if (rapid_ > 1f)
		{
			if (geoFrame_ == 0 || geoFrame_ % num == 0 || geoFrame_ % num == num2)
			{
				float num3 = -AppData.ROTATE8VECTOR[dir_][0];
				float num4 = -AppData.ROTATE8VECTOR[dir_][1];
				float num5 = AppData.ROTATE8VECTOR[(dir_ + 2) % AppData.ROTATE8VECTOR.Length][0];
				float num6 = AppData.ROTATE8VECTOR[(dir_ + 2) % AppData.ROTATE8VECTOR.Length][1];
				int num7 = 0;
				if (geoFrame_ % num == num2)
				{
					num7 = 1;
				}
				float num8 = x_;
				float num9 = y_;
                float num10 = 13f;
                float num11 = 6f;
				// The two phases alternate 6 units to either side along the direction two steps
				// round, and 13 units behind the car.
				num8 += (float)(num7 * 2 - 1) * num5 * num11;
				num9 += (float)(num7 * 2 - 1) * num6 * num11;
				AddGeologySplash(geology, num8 + num3 * num10, num9 + num4 * num10);
			}
		}
	}
	public void AddGeologySplash(int geology, float x, float y)
	{
		// Codes with no matching branch produce no effect; 6 and 10 share the water effect with
		// different variants, and 1 and 2 share the earth effect.
		if (geology == 6)
		{
			apdat_.AddEffectSplashWater((int)x, (int)y, 0);
		}
		else
		{
			if (geology == 10)
			{
				apdat_.AddEffectSplashWater((int)x, (int)y, 3);
			}
			else
			{
				if (geology == 7)
				{
					apdat_.AddEffectSplashMagam((int)x, (int)y);
				}
				else
				{
					if (geology == 1 || geology == 2)
					{
						apdat_.AddEffectSplashEarth((int)x, (int)y);
					}
					else
					{
						if (geology == 3)
						{
							apdat_.AddEffectSplashSand((int)x, (int)y);
						}
						else
						{
							if (geology == 5)
							{
								apdat_.AddEffectSplashIce((int)x, (int)y);
							}
							else
							{
								if (geology == 4)
								{
									apdat_.AddEffectSplashSnow((int)x, (int)y);
								}
								else
								{
									if (geology == 8)
									{
										apdat_.AddEffectSplashRanch((int)x, (int)y);
									}
									else
									{
										if (geology == 9)
										{
											apdat_.AddEffectSplashSandGrain((int)x, (int)y);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	public void SetBrakeLamp()
	{
		brakeLamp_ = true;
		brakeLampFrame_ = 0;
	}
	private float AdjustLineMoveSpeed(float speed)
	{
		// Checked in order: aura, then tackle, then dart each speed up line changes. Otherwise
		// slower cars cross lines more slowly: below 4 a quarter, below 6 a third, below 8 half,
		// and 8 or more unchanged.
		if (CheckAura())
		{
			speed *= 4f;
		}
		else
		{
			if (tackleCar_ != null)
			{
				speed *= 4f;
			}
			else
			{
				if (CheckDart(true))
				{
					speed *= 2f;
				}
				else
				{
					if ((float)rapid_ < 4f)
					{
						speed /= 4f;
					}
					else
					{
						if ((float)rapid_ < 6f)
						{
							speed /= 3f;
						}
						else
						{
							if ((float)rapid_ < 8f)
							{
								speed /= 2f;
							}
						}
					}
				}
			}
		}
		return speed;
	}
	public game.map.Building GetConstructionSite()
	{
		// Uses the first script entry whose value 0 is 13, with values 2 and 1 as the first two
		// mapchips_ indices.
		for (int i = 0; i < script_.Size(); i++)
		{
			int[] array = (int[])script_.ElementAt(i);
			if (array[0] == 13)
			{
				return (((game.map.MapChipF)apdat_.mapFactory_.mapchips_[array[2]][array[1]][0]).GetBuilding());
			}
		}
		return null;
	}
	public void AddKers(float v)
	{
		// Whole units move to car_.kers_, capped at capacity, and the fraction stays in
		// kersBuffer_. For example, 0.6 + 0.6 = 1.2 adds 1 and keeps 0.2.
		kersBuffer_ += v;
		int num = (int)kersBuffer_;
		if (num > 0)
		{
			car_.kers_ = AppData.ClampMax(car_.kers_ + num, car_.GetKersCapacity());
			kersBuffer_ -= (float)num;
		}
	}
	public void SubKers(float v)
	{
		// Mirror of AddKers: a buffer of -1.3 takes 1 from kers_, never going below 0, and keeps
		// -0.3.
		kersBuffer_ -= v;
		int num = (int)kersBuffer_;
		if (num < 0)
		{
			car_.kers_ = AppData.ClampMin(car_.kers_ + num, 0);
			kersBuffer_ -= (float)num;
		}
	}
	public int GetPopHeadOffset()
	{
		if (type_ == 4)
		{
			return -24;
		}
		if (type_ != 0)
		{
			if (this.car_ != null)
			{
				return -this.car_.GetData().fukiHeight_;
			}
			return 0;
		}
		else
		{
			data.Character character = GetCharacter();
			if (character != null && character.energy_ < character.GetEnergyMax())
			{
				return -4;
			}
			return 0;
		}
	}
	public void AddAttention(int up)
	{
		this.attentionAdd_ += up;
		// Starts the display only if it is not already running, so further additions join the
		// current one.
		if (this.attentionFrame_ <= 0)
		{
			this.attentionFrame_ = 1;
		}
	}
	public void AddAcquireExpValue(AcquireExpType type, params int[] args)
	{
		// Experience is only counted for the team-0 racer while it is still racing.
		if (team_ != 0 || goal_ || destroy_)
		{
			return;
		}
		bool flag = true;
		int num = 0;
		if (type == AcquireExpType.Cornering)
		{
			// The award chance falls from 100 as args[0] rises past 100. Up to three times in a
			// row, a 1-in-3 roll defers the payout; the value is still added below.
			int num2 = args[0];
			int num3 = Graph.Easing(100, 0, 150, num2 - 100, 30);
			if (Util.Random(100) < num3)
			{
				num = 4 + Util.Random(3);
			}
			if (acquireCornerFailed_ < 3 && Util.Random(3) == 0)
			{
				flag = false;
				acquireCornerFailed_++;
			}
			else
			{
				acquireCornerFailed_ = 0;
			}
		}
		else
		{
			if (type == AcquireExpType.Overtake)
			{
				// Base falls from SCR_HEAP_UP to 5 with the overtaken racer's rank, and is halved
				// for each earlier pass of that same racer. A repeat pass can defer the payout.
				int num4 = args[0];
				Human human = apdat_.mapRace_.racers_[num4];
				num = Graph.Easing(SCR_HEAP_UP, 5, apdat_.mapRace_.racers_.Count - 2, human.rank_, 0);
				for (int i = 0; i < acquireExpCount_[num4][0]; i++)
				{
					num = num * 100 / 200;
				}
				acquireExpCount_[num4][0]++;
				if (Util.Random(3) == 0)
				{
					if (acquireExpCount_[num4][0] > 1)
					{
						flag = false;
					}
				}
			}
			else
			{
				if (type == AcquireExpType.HitCar)
				{
					// 500 loses 25% per earlier hit and is then divided by 100, so successive hits
					// give 5, 3 (375), 2 (281) and so on.
					num = 500;
					for (int j = 0; j < acquireExpHitCarCount_; j++)
					{
						num = num * 75 / 100;
					}
					acquireExpHitCarCount_++;
					acquireExpHitCarWait_ = 200;
					num /= 100;
				}
				else
				{
					if (type == AcquireExpType.HitObject)
					{
						num = 500;
						for (int k = 0; k < acquireExpHitObjCount_; k++)
						{
							num = num * 75 / 100;
						}
						acquireExpHitObjCount_++;
						acquireExpHitObjWait_ = 200;
						num /= 100;
					}
					else
					{
						if (type == AcquireExpType.LastSpurt)
						{
							int rankExpRatio = EntryData.GetRankExpRatio(rank_);
							num = rankExpRatio / 2;
						}
					}
				}
			}
		}
		if (type != AcquireExpType.LastSpurt)
		{
			// Each lap in the race beyond the first cuts the award by another 25%; with 3 laps, 5
			// becomes 3 and then 2.
			for (int l = 1; l < apdat_.mapRace_.laps_; l++)
			{
				num = num * 75 / 100;
			}
		}
		acquireExpValue_ += num;
		if (!flag)
		{
			return;
		}
		// The whole running total is converted and the part already paid is subtracted, so the
		// diminishing scale applies to the total rather than to each event.
		num = GetAcquireExpFromValue(acquireExpValue_, null) - acquireExpLast_;
		if (num > 0)
		{
			acquireExpAdd_ += num;
			acquireExpLast_ += num;
			if (acquireExpFrame_ <= 0)
			{
				acquireExp_ = 0;
				acquireExpFrame_ = 1;
			}
			PlaySe(68);
		}
	}
	public int GetAcquireExpFromValue(int ratio, data.Character mechanic = null)
	{
		EntryData entryData = apdat_.entryData_[apdat_.save_.ints[24]];
		// Ratio above 100 counts half, and above 200 half again: 400 becomes 250, then 225.
		if (ratio > 100)
		{
			ratio = 100 + (ratio - 100) / 2;
		}
		if (ratio > 200)
		{
			ratio = 200 + (ratio - 200) / 2;
		}
		data.Character character = (mechanic != null) ? mechanic : driver_;
		int num = entryData.GetExperience();
		int num2 = num + character.GetExpInt(num);
		if (mechanic != null)
		{
			// The mechanic stands in as driver_ only while GetSkillValue runs, so the mechanic's
			// skills count alongside the car's. The driver is then put back.
			data.Character character2 = driver_;
			driver_ = mechanic;
			num2 += num2 * GetSkillValue(SkillData.Script.Experience) / 100;
			driver_ = character2;
		}
		else
		{
			num2 += num2 * GetSkillValue(SkillData.Script.Experience) / 100;
		}
		for (int i = 0; i < this.car_.parts_.Length; i++)
		{
			Parts parts = this.car_.parts_[i];
			// Each part with feature 2 compounds its percentage on top of the running total.
			if (parts != null && parts.feature_ == 2)
			{
				num2 += num2 * apdat_.partsFeatureData_[2].value_ / 100;
			}
		}
		if (mechanic != null)
		{
			num2 /= 2;
		}
		return num2 * ratio / 100;
	}
	public void SetBspKey(kfw.bsp.BspKey key)
	{
		this.bspKey_ = key;
	}
	public kfw.bsp.BspKey GetBspKey()
	{
		return this.bspKey_;
	}
	public float GetTotalLapsDistance()
	{
		return apdat_.mapRace_.GetTotalLapsDistance();
	}
	public void ChangeCorneringRevision(int cornering)
	{
		if (corneringRevision_ == cornering)
		{
			return;
		}
		corneringRevision_ = cornering;
    }
	public int GetAeroLevel()
	{
		if (car_ != null)
		{
			data.CarData carData = car_.GetData();
			if (carData.id_ == 60)
			{
				return 1;
			}
		}
		// Apart from the car with data id 60, level 1 needs a positive speck_[18], a height below
		// 1 and a speed of 12 or more.
		if (speck_[18] <= 0 || GetH() >= 1f)
		{
			return 0;
		}
		if ((float)rapid_ < 12f)
		{
			return 0;
		}
		return 1;
	}
	private void PlaySe(int se)
	{
		apdat_.frmRace_.PlaySe(se, this);
	}
	private void Vibrator(long ms)
	{
		apdat_.frmRace_.Vibrator(ms, this);
	}
	public enum AcquireExpType
	{
		Overtake,
		Cornering,
		HitCar,
		HitObject,
		LastSpurt
	}
	public Human GetChindonTrack()
	{
		// Only racers with a non-zero chindonNumber_ search; the result is the first entry in
		// humans_[4] whose number is 0.
		if (chindonNumber_ == 0)
		{
			return null;
		}
		for (int i = 0; i < apdat_.humans_[4].Size(); i++)
		{
			Human human = (Human)apdat_.humans_[4].ElementAt(i);
			if (human.chindonNumber_ == 0)
			{
				return human;
			}
		}
		return null;
	}
	public void Copy(Human src)
	{
		type_ = src.type_;
		characterIndex_ = src.characterIndex_;
		x_ = src.x_;
		y_ = src.y_;
		dir_ = src.dir_;
		state_ = src.state_;
		// Each script array is cloned, so later edits to either racer's script never reach the
		// other.
		script_ = new Vector();
		for (int i = 0; i < src.script_.Size(); i++)
		{
			int[] array = (int[])src.script_.ElementAt(i);
			int[] array2 = new int[array.Length];
			Array.Copy(array, array2, array.Length);
			script_.Add(array2);
		}
		chindonNumber_ = src.chindonNumber_;
		chindonFootPrint_ = src.chindonFootPrint_;
		trackOffset_ = src.trackOffset_;
		chindonReadCnt_ = src.chindonReadCnt_;
		chindonPlayCnt_ = src.chindonPlayCnt_;
		chindonTalkCnt_ = src.chindonTalkCnt_;
		chindonCmEnd_ = src.chindonCmEnd_;
		chindonEnter_ = src.chindonEnter_;
	}
	public void AddCheckPosition()
	{
		if (positionCheckList_ == null)
		{
			// Ring of the last 60 positions. positionCheckIndex_ is the next slot to write, and
			// positionCheckListNum_ stops growing at 60.
			positionCheckList_ = java.util.JTool.MakeArray<float[][]>(new int[]
			{
				60,
				2
			});
			positionCheckIndex_ = 0;
			positionCheckListNum_ = 0;
		}
		positionCheckList_[positionCheckIndex_][0] = x_;
		positionCheckList_[positionCheckIndex_][1] = y_;
		if (positionCheckListNum_ < positionCheckList_.Length)
		{
			positionCheckListNum_++;
		}
		positionCheckIndex_ = (positionCheckIndex_ + 1) % positionCheckList_.Length;
	}
	public void ResetCheckPosition()
	{
		// Keeps the arrays and only forgets the recorded count.
		positionCheckIndex_ = 0;
		positionCheckListNum_ = 0;
	}
	public bool CheckIrregularPosition()
	{
		if (positionCheckList_ == null)
		{
			return false;
		}
		if (0 >= positionCheckListNum_)
		{
			return false;
		}
		// Judged only once the ring is full and the racer is neither at the goal nor destroyed.
		if (positionCheckListNum_ < positionCheckList_.Length)
		{
			return false;
		}
		if (goal_)
		{
			return false;
		}
		if (destroy_)
		{
			return false;
		}
		// Any recorded position more than 10 units from the current one (squared distance 100)
		// means the racer is moving, so the check is false.
		for (int i = positionCheckListNum_; i >= 1; i--)
		{
			int num = (positionCheckIndex_ - i + positionCheckList_.Length) % positionCheckList_.Length;
			float num2 = x_ - positionCheckList_[num][0];
			float num3 = y_ - positionCheckList_[num][1];
			if (num2 * num2 + num3 * num3 > 100f)
			{
				return false;
			}
		}
		float num4 = float.NaN;
		// Starting from the oldest sample and stepping by SCR_HEAP_UP, the result is irregular if
		// any later sample lies farther from the current position than the oldest one.
		for (int j = positionCheckListNum_; j >= 1; j -= SCR_HEAP_UP)
		{
			int num5 = (positionCheckIndex_ - j + positionCheckList_.Length) % positionCheckList_.Length;
			float num6 = x_ - positionCheckList_[num5][0];
			float num7 = y_ - positionCheckList_[num5][1];
			float num8 = num6 * num6 + num7 * num7;
			if (float.IsNaN(num4))
			{
				num4 = num8;
			}
			else
			{
				if (num4 < num8)
				{
					return true;
				}
			}
		}
		return false;
	}
	public bool IsRocketHeadButt()
	{
		if (car_ == null)
		{
			return false;
		}
		data.CarData carData = car_.GetData();
		// True for cars with feature 78, or for the car with data id 51 while its nitro is active.
		return carData.feature_ == 78 || (carData.id_ == 51 && CheckNitro());
	}
	public float GetH()
	{
		// Combined height: hover h_ plus jump_. IsSkyCollision and the ground checks read this
		// value.
		return h_ + (float)jump_;
	}
	public bool IsTransform()
	{
		if (car_ == null)
		{
			return false;
		}
		data.CarData carData = car_.GetData();
		// Requires the car data's 8192 flag and active nitro.
		return carData.Check(8192L) && CheckNitro();
	}
}
}
