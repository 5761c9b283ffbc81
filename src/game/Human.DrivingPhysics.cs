/*
 * Computes one racer's driving values each frame: acceleration and steering built from the car's
 * spec values, skills and temporary boosts, then passed through the static GetAccel and
 * GetSteering curves and scaled by the grip of the surface under the car. Grip comes from
 * GetGeology, which walks the map chips at a point and resolves road or terrain geology for
 * GetRoadType and GetRoadRatio. Wall hits, car hits and every running frame feed Damage and
 * AddAnalyzeData, which grow damage_ and turn durability loss into analysis and research points.
 * Smooth prunes a path point list in place, and the gear, corner-speed and direction helpers read
 * the shared rapid_, x_, y_ and race data in apdat_.
 */
using kairo.unity.graph;
using kairo.unity.math;
using System;
using kfw.bsp;
using game.map;
using java.lang;
using main;
using form;
using kairo.unity;
using java.util;
using data;
using UnityEngine;

namespace game
{
    public partial class Human : IBspObject
    {
        /// <summary>
        /// Builds an integer spec value from speck_[2] plus the car's drive bonus and stacks every
        /// modifier onto it. The static overload then turns it into a float using road grip. Nitro
        /// and the revision multipliers are applied after that conversion. Percentage boosts apply
        /// one after another, so they compound: a spec of 200 with two 10% boosts becomes 220, then
        /// 242.
        /// </summary>
        public float GetAccel()
        {
            int speck = speck_[2] + car_.driveBonus_[2];
            if (team_ != 0)
            {
                // Racers with a nonzero team_ get their spec scaled by the map's speckRatio_[1]
                // percentage.
                speck = speck * apdat_.mapRace_.speckRatio_[1] / 100;
            }
            if (tackleSlowWait_ > 0)
            {
                speck = speck * Graph.Easing(100, 50, 20, tackleSlowWait_) / 100;
            }
            // ratio is a percentage of 100 plus the skill value. It scales both the aura bonus
            // here and the nitro bonus added after the conversion.
            int ratio = 100 + this.GetSkillValue(apdat_.skillData_[121]);
            if (this.CheckAura())
            {
                speck += this.GetAuraAccell() * ratio / 100;
            }
            if (this.CheckKers())
            {
                // The KERS bonus comes from Graph.Easing between speckMax and speckMin, with
                // rapid_ as the position over a span of 12. The amount depends on the current
                // speed.
                int speckMax = 500 + speck * SCR_HEAP_UP / 100;
                int speckMin = 50 + speck * 5 / 100;
                speck += (int)Graph.Easing((float)speckMax, (float)speckMin, 12f, rapid_);
            }
            if (this.GetSkillValue(SkillData.Script.CrapTraveling) > 0)
            {
                // The CrapTraveling percentage comes from Graph.Easing between the skill value and
                // 0. The car's max durability, GetSpeck(0), is the span and the current
                // durability_ is the position.
                speck += speck * Graph.Easing(this.GetSkillValue(SkillData.Script.CrapTraveling), 0, car_.GetSpeck(0, true, true), (int)car_.durability_) / 100;
            }
            if (adrenergicBoost_ > 0)
            {
                speck += speck * this.GetSkillValue(apdat_.skillData_[124]) / 100;
            }
            if (escapeBoost_ > 0)
            {
                speck += speck * this.GetSkillValue(apdat_.skillData_[129]) / 100;
            }
            // The last-spurt bonus applies only while lastSpurt_ is set and the skill value is
            // positive.
            if (lastSpurt_ && this.GetSkillValue(apdat_.skillData_[131]) > 0)
            {
                speck += speck * this.GetSkillValue(apdat_.skillData_[131]) / 100;
            }
            // The two speed-band skills apply only to cars whose mob_ flag is false. The loop runs
            // the same code for LowSpeedTorque on its first pass and StreamlinedShape on its
            // second.
            if (!car_.mob_)
            {
                for (int i = 0; i < 2; i++)
                {
                    SkillData.Script script = (i == 0) ? SkillData.Script.LowSpeedTorque : SkillData.Script.StreamlinedShape;
                    if (this.GetSkillValue(script) > 0)
                    {
                        // Speeds are scaled by 100 into integers, and the max speed is split into
                        // quarters. With a max rapid of 20, rapidMax is 2000 and range is 500.
                        int rapidNow = (int)(rapid_ * 100f);
                        int rapidMax = (int)(this.GetMaxRapid() * 100f);
                        int range = rapidMax / 4;
                        int ref_ = this.GetSkillValue(script);
                        int sp = 0;
                        if (script == SkillData.Script.LowSpeedTorque)
                        {
                            // LowSpeedTorque eases from 0 up to the skill value over the first
                            // quarter of the speed range. Above that quarter it eases back to 0
                            // across the next two quarters; in the example that is between 500 and
                            // 1500.
                            if (rapidNow < range * 1)
                            {
                                sp = Graph.Easing(0, ref_, range * 1, rapidNow, 80);
                            }
                            else
                            {
                                sp = Graph.Easing(ref_, 0, range * 3 - range * 1, rapidNow - range * 1, 0);
                            }
                        }
                        else if (script == SkillData.Script.StreamlinedShape)
                        {
                            // StreamlinedShape eases up across the second and third quarters, 500
                            // to 1500 in the example. It then eases back to 0 over the last
                            // quarter.
                            if (rapidNow < range * 3)
                            {
                                sp = Graph.Easing(0, ref_, range * 3 - range * 1, rapidNow - range * 1, 0);
                            }
                            else
                            {
                                sp = Graph.Easing(ref_, 0, range * 4 - range * 3, rapidNow - range * 3, -80);
                            }
                        }
                        speck += speck * sp / 100;
                    }
                }
            }
            // The revision multipliers here and below take effect only above 0.1. Values of 0.1 or
            // less leave the spec untouched.
            if (startRevision_ > 0.1f)
            {
                speck = (int)((float)speck * startRevision_);
            }
            // While airborne (GetH() of 1 or more), the spec is raised by 20%.
            if (this.GetH() >= 1f)
            {
                speck = speck * 120 / 100;
            }
            float accel = GetAccel(speck, this.GetRoadRatio());
            if (this.CheckNitro())
            {
                accel += (float)(this.GetNitroAccell() * ratio) / 100f;
            }
            if (rankDiffRevision_ > 0.1f)
            {
                accel *= rankDiffRevision_;
            }
            if (betweenRevision_ > 0.1f)
            {
                accel *= betweenRevision_;
            }
            if (learningRevision_ > 0.1f)
            {
                accel *= learningRevision_;
            }
            // The compete-slow factor and the side-by-side bonus are applied unconditionally and
            // last. The bonus is added as a fifth of its value.
            accel *= this.GetCompeteSlowRevision();
            accel += this.GetSideBySideBonus() / 5f;
            return accel;
        }

        /// <summary>
        /// Turns an integer spec into an acceleration float. The spec is first reduced by 30 and
        /// multiplied by 4, and each part above 100, 300 and 600 is halved so high values give
        /// diminishing returns. Example: a spec of 130 gives 400, which becomes 100 + 150 = 250. It
        /// then loses 50 to become 200, and with a grip ratio of 100 gives 200 / 100 × 100 / 100 =
        /// 2.0. The result is 0.2 + 2.0 = 2.2. Specs of 30 or less yield the floor of 0.2.
        /// </summary>
        public static float GetAccel(int accel, float ratio)
        {
            accel = AppData.ClampMin(accel - 30, 0) * 4;
            if (accel > 100)
            {
                accel = 100 + (accel - 100) / 2;
            }
            if (accel > 300)
            {
                accel = 300 + (accel - 300) / 2;
            }
            if (accel > 600)
            {
                accel = 600 + (accel - 600) / 2;
            }
            // Grip below 1 is raised to 1, so the result never drops under the 0.2 base.
            ratio = AppData.ClampMin(ratio, 1f);
            accel = AppData.ClampMin(accel - 50, 0);
            float accelf = (float)accel;
            accelf = accelf / 100f * ratio / 100f;
            return 0.2f + accelf;
        }

        public float GetSteering()
        {
            // Collects the current state flags. Aura or either adrenaline-type boost counts as
            // aura, and nitro or an active drift_ counts as nitro. Then it delegates to the
            // parameterised overload.
            return this.GetSteering(this.CheckAura() || this.CheckAdrenerigicBoost(), this.CheckNitro() || drift_, this.GetH() >= 1f, corneringRevision_, this.GetAeroLevel(), this.GetRoadType());
        }

        /// <summary>
        /// Computes steering for a given set of conditions rather than only the live state. The
        /// cornering value picks how the racer's position adds spec, and aero acts only as an
        /// on/off switch.
        /// </summary>
        public float GetSteering(bool aura, bool nitro, bool fly, int cornering, int aero, int roadType)
        {
            int speck = speck_[3] + car_.driveBonus_[3];
            if (team_ != 0)
            {
                speck = speck * apdat_.mapRace_.speckRatio_[2] / 100;
            }
            // Cornering mode 4 adds 50 plus 100 per entry between this racer's dataRank_ and the
            // last slot. With 8 entries and dataRank_ 2, that is 50 + 5 × 100 = 550.
            if (cornering == 4)
            {
                speck += 50 + (apdat_.mapRace_.entry_.entries_ - dataRank_ - 1) * 100;
            }
            // Modes 1 to 3 scale the bonus from the current top racer's steering spec. A top spec
            // of 300 gives 5 + 10 = 15 per slot, doubled in mode 2 and tripled in mode 3, then
            // multiplied by the entries remaining after dataRank_.
            if (apdat_.mapRace_.topRacer_ != null
                && (cornering == 1 || cornering == 2 || cornering == 3))
            {
                Human top = apdat_.mapRace_.topRacer_;
                int topSpeck = top.speck_[3];
                if (top.car_ != null && top.car_.driveBonus_ != null)
                {
                    topSpeck += top.car_.driveBonus_[3];
                }
                int cornerSpeck = 5 + topSpeck / 30;
                if (cornering == 2)
                {
                    cornerSpeck *= 2;
                }
                if (cornering == 3)
                {
                    cornerSpeck *= 3;
                }
                speck += (apdat_.mapRace_.entry_.entries_ - dataRank_ - 1) * cornerSpeck;
            }
            if (aura)
            {
                speck += 500;
            }
            if (nitro)
            {
                speck += this.GetNitroSteering();
            }
            // A positive aero value is replaced by this racer's speck_[18] on the ground and by 0
            // in the air. No aero bonus ever applies while flying.
            if (aero > 0)
            {
                if (fly)
                {
                    aero = 0;
                }
                else
                {
                    aero = speck_[18];
                }
            }
            // Flying forces road type -1, which GetRoadRatio maps to the neutral grip of 100.
            if (fly)
            {
                roadType = -1;
            }
            float steering = GetSteering(speck, aero, this.GetRoadRatio(roadType));
            if (learningRevision_ > 0.1f)
            {
                steering *= learningRevision_;
            }
            return steering;
        }

        /// <summary>
        /// Turns a steering spec into a float using the same shape as GetAccel, but with the
        /// halving at 150 and 500. Example: a curve of 100 gives 280, which becomes 150 + 65 = 215.
        /// At grip 100 that gives (2 + 215 / 30) × 1 ≈ 9.17, and adding 0.5 gives ≈ 9.67.
        /// </summary>
        public static float GetSteering(int curve, int aero, float ratio)
        {
            curve = AppData.ClampMin(curve - 30, 0) * 4;
            if (curve > 150)
            {
                curve = 150 + (curve - 150) / 2;
            }
            if (curve > 500)
            {
                curve = 500 + (curve - 500) / 2;
            }
            ratio = AppData.ClampMin(ratio, 1f);
            float steeringf = (float)curve;
            steeringf = (2f + steeringf / 30f) * ratio / 100f;
            steeringf = 0.5f + steeringf;
            // The aero value is compressed step by step, with each check applied to the already
            // compressed number. An aero of 120 becomes 50 + 35 = 85 and stops there. The steering
            // then grows by that percentage, so 9.67 becomes about 17.9.
            if (aero > 0)
            {
                if (aero > 50)
                {
                    aero = 50 + (aero - 50) / 2;
                }
                if (aero > 100)
                {
                    aero = 100 + (aero - 100) / 2;
                }
                if (aero > 150)
                {
                    aero = 150 + (aero - 150) / 2;
                }
                if (aero > 200)
                {
                    aero = 200 + (aero - 200) / 2;
                }
                steeringf += steeringf * (float)aero / 100f;
            }
            return steeringf;
        }

        public float GetRoadRatio()
        {
            return this.GetRoadRatio(x_, y_, this.GetH());
        }

        public float GetRoadRatio(float x, float y, float h)
        {
            return this.GetRoadRatio(GetRoadType(x, y, h));
        }

        /// <summary>
        /// Grip is the car's spec for this road type, read from index 22 + roadType. It is raised
        /// to at least 50, and the part above 100 is halved, so 140 becomes 120. Road type -1
        /// (airborne) returns 100 without reading the car.
        /// </summary>
        public float GetRoadRatio(int roadType)
        {
            if (roadType == -1)
            {
                return 100f;
            }
            int speck = car_.GetSpeck(22 + roadType, true, true);
            if (speck < 50)
            {
                speck = 50;
            }
            if (speck > 100)
            {
                speck = 100 + (speck - 100) / 2;
            }
            speck = AppData.ClampMin(speck, 1);
            return (float)speck;
        }

        public int GetRoadType()
        {
            return GetRoadType(x_, y_, this.GetH());
        }

        /// <summary>
        /// Returns -1 while airborne and 0 where no geology is found at the point. Otherwise it
        /// returns the first GEOLOGYPARAMS column for the geology found.
        /// </summary>
        public static int GetRoadType(float x, float y, float h)
        {
            if (h >= 1f)
            {
                return -1;
            }
            int geology = GetGeology(x, y, h, false);
            if (geology == -1)
            {
                return 0;
            }
            return ChipModel.GEOLOGYPARAMS[geology][0];
        }

        /// <summary>
        /// When ignoreRoad is set, a geology equal to the one under the center-line point is
        /// reported as -1. Only ground that differs from the course line then counts.
        /// </summary>
        public int GetGeology(bool ignoreRoad = false)
        {
            int geology = GetGeology(x_, y_, this.GetH(), ignoreRoad);
            if (ignoreRoad)
            {
                int geologyCenterLine = GetGeology(centerLinePosition_[0], centerLinePosition_[1], this.GetH(), true);
                if (geologyCenterLine != -1 && geologyCenterLine == geology)
                {
                    geology = -1;
                }
            }
            return geology;
        }

        /// <summary>
        /// Scans the map chips at the point in order and returns the first geology that applies, or
        /// -1. It also returns -1 when airborne or when no race map is loaded.
        /// </summary>
        public static int GetGeology(float x, float y, float h, bool ignoreRoad = false)
        {
            if (h >= 1f || apdat_.mapRace_ == null)
            {
                return -1;
            }
            MapChip[] mapChipls = apdat_.mapRace_.GetMapChips(x, y);
            if (mapChipls == null)
            {
                return -1;
            }
            for (int j = 0; j < mapChipls.Length; j++)
            {
                MapChip mapChip = mapChipls[j];
                ChipModel chipModel = mapChip.GetModel();
                int geology = chipModel.geology_;
                // Chips flagged with 524288 take their geology from the map's road table instead
                // of the chip. With ignoreRoad, the first such chip ends the search with -1.
                if (chipModel.Check(524288L))
                {
                    if (ignoreRoad)
                    {
                        return -1;
                    }
                    int roadType = apdat_.mapRace_.GetRoad(chipModel.GetSebId(1) % 1000);
                    if (Map.ROAD_GEOLOGY[roadType] == -1)
                    {
                        continue;
                    }
                    // The chip frame selects a collision line in ROAD_COLLISION, offset by the
                    // chip's isometric position. The road geology applies only when the point lies
                    // on the negative side of that line; otherwise the next chip is tried. With no
                    // line, the whole chip counts.
                    int[] ic = apdat_.GetIsometric(mapChip.GetXi(), mapChip.GetYi());
                    int[] coll = AppData.ROAD_COLLISION[mapChip.GetFrame() % AppData.ROAD_COLLISION.Length];
                    if (coll == null)
                    {
                        geology = Map.ROAD_GEOLOGY[roadType];
                    }
                    else
                    {
                        int side = KairoMath.GetLineSide((float)((int)x), (float)((int)y), (float)(ic[0] + coll[0]), (float)(ic[1] + coll[1]), (float)(ic[0] + coll[2]), (float)(ic[1] + coll[3]));
                        if (side < 0)
                        {
                            geology = Map.ROAD_GEOLOGY[roadType];
                        }
                        else
                        {
                            continue;
                        }
                    }
                    // When the road geology is 0 and the entry's weather is 1, a different geology
                    // index replaces it.
                    if (geology == 0 && apdat_.mapRace_.entry_ != null && apdat_.mapRace_.entry_.GetWeather(-1) == 1)
                    {
                        geology = (int)SCR_HEAP_UP;
                    }
                }
                else
                {
                    // For other chips with a terrain table, points on the positive side of the
                    // frame's terrain collision line skip the chip. Chips whose own geology is -1
                    // are skipped too.
                    if (chipModel.terrainTable_ != null)
                    {
                        int[] ic2 = apdat_.GetIsometric(mapChip.GetXi(), mapChip.GetYi());
                        int[] coll2 = AppData.TERRAIN_COLLISION[chipModel.terrainTable_[mapChip.GetFrame()]];
                        if (coll2 != null)
                        {
                            int side2 = KairoMath.GetLineSide((float)((int)x), (float)((int)y), (float)(ic2[0] + coll2[0]), (float)(ic2[1] + coll2[1]), (float)(ic2[0] + coll2[2]), (float)(ic2[1] + coll2[3]));
                            if (side2 > 0)
                            {
                                continue;
                            }
                        }
                    }
                    if (chipModel.geology_ == -1)
                    {
                        continue;
                    }
                }
                return geology;
            }
            return -1;
        }

        /// <summary>
        /// True when the car stands on geology with a nonzero road type and the center-line point
        /// has no geology or type 0. The center line is looked up at ground height 0.
        /// </summary>
        public bool CheckDart(bool ignoreRoad = false)
        {
            int geology = this.GetGeology(ignoreRoad);
            if (geology != -1 && ChipModel.GEOLOGYPARAMS[geology][0] != 0)
            {
                geology = GetGeology(centerLinePosition_[0], centerLinePosition_[1], 0f, ignoreRoad);
                if (geology == -1 || ChipModel.GEOLOGYPARAMS[geology][0] == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public float GetSteeringAngle()
        {
            return this.GetSteeringAngle(rapid_);
        }

        /// <summary>
        /// Speed is raised to at least 1 before the angle is computed, so very low speeds use the
        /// angle at speed 1.
        /// </summary>
        public float GetSteeringAngle(float rapid)
        {
            if (rapid < 1f)
            {
                rapid = 1f;
            }
            float steering = this.GetSteering();
            return GetSteeringAngle(steering, rapid);
        }

        /// <summary>
        /// The angle falls with the square of speed and is capped at STEERING_ANGLE_MAX. With
        /// steering 9.67 and speed 5, the angle is 9.67 × STEERING_ANGLE_MAX / 25, and anything
        /// above the cap is clamped. A zero speed returns the cap.
        /// </summary>
        public static float GetSteeringAngle(float stairing, float rapid)
        {
            float steering = stairing;
            float rapid2 = rapid * rapid;
            if (rapid2 <= 0f)
            {
                return STEERING_ANGLE_MAX;
            }
            float angle = steering * STEERING_ANGLE_MAX / rapid2;
            return AppData.ClampMax(angle, STEERING_ANGLE_MAX);
        }

        public float GetBrake()
        {
            // Braking starts at 0.2 per 100 points of the speck_ value at index SCR_CHINDON. It is
            // then scaled by the grip for the course's road type, not the ground under the car: a
            // spec of 100 and grip of 120 give 0.24.
            float brake = 0.2f * (float)speck_[SCR_CHINDON] / 100f;
            if (apdat_.mapRace_ != null)
            {
                int roadTypeGoal = apdat_.mapRace_.entry_.GetRoad(-1);
                float ratioGoal = this.GetRoadRatio(roadTypeGoal);
                brake = brake * ratioGoal / 100f;
            }
            return brake;
        }

        public void ResetCurve()
        {
            changeLine_ = -1;
        }

        /// <summary>
        /// Radius is 57 × speed divided by the steering angle at that speed. Below the angle cap
        /// this equals 57 × speed³ / (steering × STEERING_ANGLE_MAX).
        /// </summary>
        public static float CalcRadius(float speed, float stairing)
        {
            float reslut = 57f * speed / GetSteeringAngle(stairing, speed);
            return reslut;
        }

        /// <summary>
        /// This inverts CalcRadius for the uncapped case: speed³ = radius × steering ×
        /// STEERING_ANGLE_MAX / 57. A value of 0 or NaN, from an infinite or NaN radius, returns a
        /// fixed 100.
        /// </summary>
        public static float CalcSpeed(float radius, float stairing)
        {
            float value = 57f / radius;
            if (value == 0f || java.lang.JFloat.IsNaN(value))
            {
                return 100f;
            }
            float speed = KairoMath.Cbrt(STEERING_ANGLE_MAX * stairing / value);
            return speed;
        }

        /// <summary>
        /// Takes the turn direction from the target section when it is a corner (node type 1),
        /// otherwise from the section before it. That earlier index wraps to the last node when
        /// targetSection_ is 0, and the code expects that node to be a CornerNode. A negative
        /// rotate_ reverses the line, and a reversed course flips the answer.
        /// </summary>
        public bool CheckLineReverse()
        {
            bool lineReverse = false;
            if (apdat_.mapRace_.course_[targetSection_].GetNodeType() == 1)
            {
                CornerNode cornerNode = apdat_.mapRace_.course_[targetSection_] as CornerNode;
                if (cornerNode.rotate_ < 0)
                {
                    lineReverse = true;
                }
            }
            else
            {
                CornerNode cornerNode2 = apdat_.mapRace_.course_[(targetSection_ - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length] as CornerNode;
                if (cornerNode2.rotate_ < 0)
                {
                    lineReverse = true;
                }
            }
            if (apdat_.mapRace_.CheckReverseCourse())
            {
                lineReverse = !lineReverse;
            }
            return lineReverse;
        }

        public int GetKPH()
        {
            // Display speed is rapid_ × 9.8, so a rapid_ of 10 shows 98.
            return (int)(rapid_ * 9.8f);
        }

        public int GetMaxKPH()
        {
            return (int)(baseMaxRapid_ * 9.8f);
        }

        /// <summary>
        /// Puts the racer into the wrecked state. It stops all motion, records the rank at the
        /// moment of destruction and pins the goal and camera goal to the current position. A
        /// type-2 aura is cleared and four tire effects are spawned around the car. Event 258 fires
        /// only the first time, and the game is autosaved.
        /// </summary>
        public void Destroy()
        {
            destroy_ = true;
            destroyFrame_ = 0;
            rapid_ = 0f;
            exVX_ = 0f;
            exVY_ = 0f;
            vx_ = 0f;
            vy_ = 0f;
            frame_ = 0;
            changeLine_ = -1;
            destroyRank_ = rank_;
            goalX_ = (goalCamX_ = x_);
            goalY_ = (goalCamY_ = y_);
            goalFrame_ = 100;
            if (driver_.useAuraType_ == 2)
            {
                driver_.useAuraType_ = -1;
            }
            car_.ChangeState(5);
            apdat_.AddEffectTire((int)x_ - 6, (int)y_, 30 + (int)this.GetH(), 0, -9f, 0f, 27f);
            apdat_.AddEffectTire((int)x_ + 22, (int)y_, 23 + (int)this.GetH(), 1, 13f, 0f, 18f);
            apdat_.AddEffectTire((int)x_ - 23, (int)y_, 13 + (int)this.GetH(), 2, -9f, 0f, 8f);
            apdat_.AddEffectTire((int)x_ + 5, (int)y_, 13 + (int)this.GetH(), 3, 20f, 0f, -16f);
            if (!apdat_.CheckAlreadyEvent(258))
            {
                apdat_.ExecEvent(258, MyFormBase.LT(apdat_.entryData_[apdat_.save_.ints[24]].GetName(false, -1)), null);
            }
            apdat_.AutoSave();
        }

        /// <summary>
        /// Wall damage is the drop in squared speed. Going from 6 to 4 gives 36 − 16 = 20, scaled
        /// to 20 / 5 × 1000 = 4000. Half of that goes to Damage and the full amount goes to
        /// analysis with shock 3. Team racers, finished racers and wrecked cars take none.
        /// </summary>
        public void DamageWall(float oldRapid, float newRapid)
        {
            if (team_ != 0 || goal_ || goalReserve_ || destroy_)
            {
                return;
            }
            float oldDamage = oldRapid * oldRapid;
            float newDamage = newRapid * newRapid;
            float damage = oldDamage - newDamage;
            if (damage > 0f)
            {
                int damageInt = (int)(damage / 5f * 1000f);
                this.Damage(damageInt / 2);
                this.AddAnalyzeData(damageInt, 3);
                // The hit sound plays only when hitSeFrame_ is 0 and the squared-speed drop
                // exceeds 10. Setting hitSeFrame_ to 1 blocks repeats until it returns to 0.
                if (hitSeFrame_ == 0 && damage > 10f)
                {
                    hitSeFrame_ = 1;
                    this.PlaySe(50);
                }
            }
        }

        public void DamageCar(float speedDiff)
        {
            if (team_ != 0 || goal_ || goalReserve_ || destroy_)
            {
                return;
            }
            if (speedDiff > 0f)
            {
                // A speed difference of 0.5 gives 0.5 × 0.4 × 1000 = 200 analysis units, and
                // Damage receives half of that, 100.
                int damageInt = (int)(speedDiff * 0.4f * 1000f);
                this.Damage(damageInt / 2);
                this.AddAnalyzeData(damageInt, 1);
                if (hitSeFrame_ == 0 && speedDiff > 0.1f)
                {
                    hitSeFrame_ = 1;
                    this.PlaySe(50);
                }
            }
        }

        /// <summary>
        /// Per-frame wear while moving. The base is the larger of rapid² / 2 and rapid × 5, so the
        /// linear term wins below speed 10. Below speed 6 the base is halved; it is then doubled
        /// and scaled by the surface's running-status percentage. At speed 8 on a 100% surface:
        /// max(32, 40) = 40, doubled to 80, so Damage gets 40. Off any geology, the surface counts
        /// as 100% with shock 0.
        /// </summary>
        public void DamageFrame()
        {
            if (team_ != 0 || goal_ || goalReserve_ || destroy_ || rapid_ <= 0f)
            {
                return;
            }
            int geology = this.GetGeology(false);
            int runningStatus = 100;
            int shock = 0;
            if (geology != -1)
            {
                runningStatus = ChipModel.GEOLOGYPARAMS[geology][3];
                shock = ChipModel.GEOLOGYPARAMS[geology][4];
            }
            float damage = rapid_ * rapid_ / 2f;
            if (damage < rapid_ * 5f)
            {
                damage = rapid_ * 5f;
            }
            if (rapid_ < 6f)
            {
                damage /= 2f;
            }
            damage *= 2f;
            damage = damage * runningStatus / 100f;
            int damageInt = (int)damage;
            this.Damage(damageInt / 2);
            this.AddAnalyzeData(damageInt, shock);
        }

        /// <summary>
        /// Adds to the accumulated damage_. The input is halved in a safety race, divided by 6 and
        /// scaled by 100 / speck_[15]. An input of 2000 with a spec of 100 adds about 333.
        /// </summary>
        public void Damage(float damage)
        {
            if (apdat_.frmRace_.safetyRace_)
            {
                damage /= 2f;
            }
            damage /= 6f;
            damage_ += damage * 100f / speck_[15];
        }

        /// <summary>
        /// The damage argument is in thousandths of durability, so 4000 means 4 points. Points are
        /// earned only when the projected durability falls below the last level already counted in
        /// oldAnalyzeDurability_, so the same durability is never counted twice.
        /// </summary>
        public void AddAnalyzeData(int damage, int shock)
        {
            if (damage > 0)
            {
                int damageAfter = AppData.ClampMin(car_.durability_ - damage / 1000, 0);
                if (damageAfter < oldAnalyzeDurability_)
                {
                    int analyzePoint = oldAnalyzeDurability_ - damageAfter;
                    // The durability drop is normalised to the car's max durability (GetSpeck(0))
                    // in units of 1/10000.
                    analyzePoint = analyzePoint * 10000 / car_.GetSpeck(0, true, true);
                    int endurance = driver_.GetStatus(4);
                    int steep = 50;
                    int necCorr = 0;
                    // The driver's status 4 is spent in bands that start 50 wide and widen by
                    // BSMOKE_RATIO each step. Each band adds an eased amount of up to 100
                    // percentage points to the bonus.
                    while (endurance > 0)
                    {
                        necCorr += Graph.Easing(0, 100, steep, endurance);
                        endurance -= steep;
                        steep += BSMOKE_RATIO;
                    }
                    analyzePoint += analyzePoint * necCorr / 100;
                    // Graph.Easing between 200 and 100, using max durability as the span and the
                    // remaining durability as the position, gives the durability percentage for
                    // the points.
                    int durabilityCorr = Graph.Easing(200, 100, car_.GetSpeck(0, true, true), damageAfter);
                    analyzePoint = analyzePoint * durabilityCorr / 100;
                    analyzePoint = analyzePoint * speck_[SCR_HEAL] / 100;
                    // When both save slots hold values other than -1, points are cut to 75%.
                    if (apdat_.save_.ints[BSMOKE_RATIO] != -1 && apdat_.save_.ints[27] != -1)
                    {
                        analyzePoint = analyzePoint * 75 / 100;
                    }
                    // The points are multiplied by 350 / 100 and divided by 3. The result is added
                    // to analyze_ at three times its value and to the car's analyzeData_ at
                    // double.
                    analyzePoint = analyzePoint * 350 / 100;
                    analyzePoint /= 3;
                    analyze_ += analyzePoint * 300 / 100;
                    car_.analyzeData_ += analyzePoint * 2;
                    oldAnalyzeDurability_ = damageAfter;
                }
            }
            int researchMulti = GetSkillValue(SkillData.Script.ResearchPoint);
            // Only a shock value of exactly 100 turns the accumulated analyze_ into research, and
            // only with the ResearchPoint skill. The wall and car hits pass shocks of 3 and 1, so
            // only a surface with shock 100 can trigger it. This check runs even when no damage
            // was taken. A conversion adds a Util.Random(2) bonus, shows a balloon, updates save
            // slot 35 and resets analyze_.
            if (shock == 100 && researchMulti > 0)
            {
                CarData data = car_.GetData();
                int resarech = data.GetResearchFromAnalyze(analyze_) * researchMulti / 100;
                if (resarech > 0)
                {
                    resarech += Util.Random(2);
                    this.SetFukidashi(6, 60, 0, resarech);
                    apdat_.save_.ints[35] += resarech;
                    analyze_ = 0;
                    apdat_.AddResearch(resarech);
                }
            }
        }

        /// <summary>
        /// Counts gears upward while rapid_ is at or above each gear's change speed in GEARTABLE
        /// column 1. The NaN returned past the table's end stops the count.
        /// </summary>
        public int GetGear()
        {
            int gearNum = 1;
            for (; ; )
            {
                float rapidChange = GetGearChangeRapid(gearNum);
                if (JFloat.IsNaN(rapidChange) || rapid_ < rapidChange)
                {
                    break;
                }
                gearNum++;
            }
            return gearNum;
        }

        public static float GetGearChangeRapid(int gear)
        {
            if (gear - 1 < GEARTABLE.Length)
            {
                return GEARTABLE[gear - 1][1];
            }
            return float.NaN;
        }

        public float GetGearRevise()
        {
            return GEARTABLE[this.GetGear() - 1][0];
        }

        public static float GetGearRevise(int gear)
        {
            return GEARTABLE[gear - 1][0];
        }

        public bool CheckAura()
        {
            return driver_ != null && driver_.useAuraType_ == 3;
        }

        public bool CheckAdrenerigicBoost()
        {
            return escapeBoost_ > 0 || adrenergicBoost_ > 0;
        }

        public bool CheckNitro()
        {
            return nitroPower_ > 0;
        }

        public bool CheckKers()
        {
            return useKers_;
        }

        public bool CheckDrift()
        {
            return driftSection_ != -1;
        }

        /// <summary>
        /// The aura counts only while more than 5 frames of it remain. Either adrenaline-type boost
        /// with a counter from 1 to 9 also counts as aura.
        /// </summary>
        public float GetCornerNodeMaxSpeed(int course)
        {
            bool aura = this.CheckAura() && auraFrame_ < this.GetAuraTime() - 5;
            if (!aura)
            {
                if (adrenergicBoost_ > 0 && adrenergicBoost_ < 10)
                {
                    aura = true;
                }
                if (escapeBoost_ > 0 && escapeBoost_ < 10)
                {
                    aura = true;
                }
            }
            return this.GetCornerNodeMaxSpeed(course, aura, this.CheckNitro() || this.CheckDrift(), this.GetH() >= 1f, corneringRevision_, this.GetAeroLevel());
        }

        public float GetCornerNodeMaxSpeed(int course, bool aura, bool nitro, bool fly, int cornering, int aero)
        {
            // Reads a precomputed table indexed by the three flags, the cornering value, the aero
            // value and the course node. cornering and aero must be valid indices for
            // cornerNodeMaxSpeed_. While competeSlow_ is positive, the result is scaled by
            // COMPETESLOW_REVISION.
            float speed = this.GetCornerNodeMaxSpeedList(aura, nitro, fly, cornering, aero)[course];
            if (competeSlow_ > 0)
            {
                speed *= COMPETESLOW_REVISION;
            }
            return speed;
        }

        public float[] GetCornerNodeMaxSpeedList(bool aura, bool nitro, bool fly, int cornering, int aero)
        {
            return cornerNodeMaxSpeed_[aura ? 1 : 0][nitro ? 1 : 0][fly ? 1 : 0][cornering][aero];
        }

        /// <summary>
        /// The base hit radius is 12.4, reduced to 10 in sections 0 and 1 or with skill 125. Aura
        /// halves whatever applies, giving 6.2 or 5.
        /// </summary>
        public float GetHitRadius()
        {
            float radius = 12.4f;
            if (this.GetThisSection() == 0)
            {
                radius = 10f;
            }
            if (this.GetThisSection() == 1)
            {
                radius = 10f;
            }
            if (this.GetSkillValue(apdat_.skillData_[125]) > 0)
            {
                radius = 10f;
            }
            if (this.CheckAura())
            {
                radius *= 0.5f;
            }
            return radius;
        }

        /// <summary>
        /// Simplifies the path point list in place over up to three passes, and stops early when a
        /// pass changes nothing. Middle points are moved by writing into their shared int arrays,
        /// so other holders of those arrays see the new coordinates.
        /// </summary>
        public void Smooth(Vector lines)
        {
            bool correct = false;
            for (int i = 0; i < 3; i++)
            {
                // For each even-indexed triple A, B, C, the middle point B is replaced by one of
                // the two cross points GetCrossPoint returns for A and C. The code prefers the
                // cross point on the same side of line AC as B. If neither is on that side, it
                // takes the first point when it shares B's map cell and the second otherwise.
                for (int j = 0; j + 2 < lines.Size(); j += 2)
                {
                    int[] A = (int[])lines.ElementAt(j);
                    int[] B = (int[])lines.ElementAt(j + 1);
                    int[] C = (int[])lines.ElementAt(j + 2);
                    int[][] AXC = apdat_.GetCrossPoint(A[0], A[1], C[0], C[1]);
                    int stB = KairoMath.GetLineSide((float)B[0], (float)B[1], (float)A[0], (float)A[1], (float)C[0], (float)C[1]);
                    if (stB == KairoMath.GetLineSide((float)AXC[0][0], (float)AXC[0][1], (float)A[0], (float)A[1], (float)C[0], (float)C[1]))
                    {
                        if (B[0] != AXC[0][0] || B[1] != AXC[0][1])
                        {
                            correct = true;
                        }
                        B[0] = AXC[0][0];
                        B[1] = AXC[0][1];
                    }
                    else if (stB == KairoMath.GetLineSide((float)AXC[1][0], (float)AXC[1][1], (float)A[0], (float)A[1], (float)C[0], (float)C[1]))
                    {
                        if (B[0] != AXC[1][0] || B[1] != AXC[1][1])
                        {
                            correct = true;
                        }
                        B[0] = AXC[1][0];
                        B[1] = AXC[1][1];
                    }
                    else
                    {
                        int[] bi = apdat_.mapFactory_.GetCellLocation(B[0], B[1]);
                        int bix = bi[0];
                        int biy = bi[1];
                        bi = apdat_.mapFactory_.GetCellLocation(AXC[0][0], AXC[0][1]);
                        if (bix == bi[0] && biy == bi[1])
                        {
                            if (B[0] != AXC[0][0] || B[1] != AXC[0][1])
                            {
                                correct = true;
                            }
                            B[0] = AXC[0][0];
                            B[1] = AXC[0][1];
                        }
                        else
                        {
                            if (B[0] != AXC[1][0] || B[1] != AXC[1][1])
                            {
                                correct = true;
                            }
                            B[0] = AXC[1][0];
                            B[1] = AXC[1][1];
                        }
                    }
                }
                // Removes consecutive duplicate points; stepping j back re-checks the point that
                // moved up.
                for (int j = 0; j < lines.Size() - 1; j++)
                {
                    int[] A2 = (int[])lines.ElementAt(j);
                    int[] B2 = (int[])lines.ElementAt(j + 1);
                    if (A2[0] == B2[0] && A2[1] == B2[1])
                    {
                        lines.RemoveElementAt(j);
                        j--;
                        correct = true;
                    }
                }
                // Removes a middle point when the step into it equals the step out of it exactly.
                // For example, (0,0), (2,1), (4,2) collapses to its ends.
                int[] A3 = null;
                int[] B3 = null;
                for (int j = 0; j < lines.Size(); j++)
                {
                    int[] C2 = (int[])lines.ElementAt(j);
                    if (A3 == null)
                    {
                        A3 = C2;
                    }
                    else if (B3 == null)
                    {
                        B3 = C2;
                    }
                    else
                    {
                        if (B3[0] - A3[0] == C2[0] - B3[0] && B3[1] - A3[1] == C2[1] - B3[1])
                        {
                            lines.RemoveElementAt(j - 1);
                            j--;
                            correct = true;
                        }
                        else
                        {
                            A3 = B3;
                        }
                        B3 = C2;
                    }
                }
                // Drops any point whose squared distance from the one before it is 2 or less, so
                // neighbours one diagonal cell apart or closer merge.
                for (int j = 0; j < lines.Size() - 1; j++)
                {
                    int[] A4 = (int[])lines.ElementAt(j);
                    int[] B4 = (int[])lines.ElementAt(j + 1);
                    int dX = B4[0] - A4[0];
                    int dY = B4[1] - A4[1];
                    if (dX * dX + dY * dY <= 2)
                    {
                        lines.RemoveElementAt(j + 1);
                        j--;
                        correct = true;
                    }
                }
                // Walking from the car's position, removes a point that sends the path backward.
                // This happens when the dot product with the next point is negative and the point
                // lies in the same map cell as the previous one. The check is skipped where that
                // cell has an evade map.
                int px = (int)x_;
                int py = (int)y_;
                for (int j = 0; j < lines.Size(); j++)
                {
                    int[] P = (int[])lines.ElementAt(j);
                    int[] xy = apdat_.mapFactory_.GetCellLocation(px, py);
                    if (j + 1 < lines.Size() && ((MapChipF)apdat_.mapFactory_.mapchips_[xy[1]][xy[0]][0]).GetEvadeMap() == null)
                    {
                        int[] N = (int[])lines.ElementAt(j + 1);
                        int inner = KairoMath.DotProduct(px, py, P[0], P[1], N[0], N[1]);
                        if (inner < 0)
                        {
                            int x = xy[0];
                            int y = xy[1];
                            xy = apdat_.mapFactory_.GetCellLocation(P[0], P[1]);
                            if (x == xy[0] && y == xy[1])
                            {
                                lines.RemoveElementAt(j);
                                j--;
                                correct = true;
                                continue;
                            }
                        }
                    }
                    px = P[0];
                    py = P[1];
                }
                if (!correct)
                {
                    break;
                }
            }
            // After smoothing, a leading point equal to the car's own integer position is dropped.
            if (lines.Size() > 0)
            {
                int[] first = (int[])lines.FirstElement();
                if (first[0] == (int)x_ && first[1] == (int)y_)
                {
                    lines.RemoveElementAt(0);
                }
            }
        }

        /// <summary>
        /// Maps a velocity to one of four directions in a skewed frame, with i2 = vx + 2 × vy and
        /// j2 = vy − vx / 2. The larger magnitude decides: a dominant i2 gives 1 when positive and
        /// 3 when negative, and a dominant j2 gives 2 when positive and 0 when negative. Example:
        /// vx = 1, vy = 0 gives i2 = 1 and j2 = −0.5, so 1. A zero velocity or an exact tie returns
        /// 0.
        /// </summary>
        public int GetHumanDirect(float vx, float vy)
        {
            if (vx != 0f || vy != 0f)
            {
                float i2 = vx + vy * 30f / 15f;
                float j2 = vy - vx * 15f / 30f;
                float a = (i2 >= 0f) ? i2 : (-i2);
                float b = (j2 >= 0f) ? j2 : (-j2);
                if (a > b)
                {
                    if (i2 < 0f)
                    {
                        return 3;
                    }
                    return 1;
                }
                else if (a < b)
                {
                    if (j2 < 0f)
                    {
                        return 0;
                    }
                    return 2;
                }
            }
            return 0;
        }

        public data.Character GetDriver()
        {
            return driver_;
        }
    }
}
