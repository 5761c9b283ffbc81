/*
 * Advances one Human by a single frame. Update first ticks the timers that every type shares and
 * runs the script. For racers (type 1 while a race map exists) it then ticks boosts, wind,
 * side-by-side rivalry and team slowdowns, and calls UpdateMove partway through. UpdateMove
 * applies vx_/vy_, derives an eight-way dir_, emits smoke, then copies velocity into oldVX_/oldVY_
 * and zeroes vx_, vy_, frameVecX_ and frameVecY_, so they must be set again each frame.
 * UpdateBreak scales vx_/vy_ and only has an effect before UpdateMove clears them. CheckNode tests
 * a point against a race route node.
 */
using System;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.m3d4;
using kairo.unity.m3d4.util3d;
using kairo.unity.ui;
using main;
using game.map;
using form;
using game;
using kfw.bsp;

namespace game
{
    public partial class Human : IBspObject
    {
        public bool Update(int index)
        {
            // overwriteSeb_ is reset at the start of every frame, so any override has to be set
            // again during the frame it should apply to.
            this.overwriteSeb_ = -1;
            if (this.GetFukidashi() != -1)
            {
                int prevDelay;
                // This is a post-decrement, so prevDelay holds the value before subtracting. With
                // a delay of 2, the frames that read 2 and then 1 are skipped, and fukidashiTime_
                // first advances on the frame that reads 0.
                this.fukidashiDelay_ = (prevDelay = this.fukidashiDelay_) - 1;
                if (prevDelay <= 0)
                {
                    // Once the time reaches fukidashiTimeMax_, fukidashiNo_ is set to -1.
                    if (++this.fukidashiTime_ >= this.fukidashiTimeMax_)
                    {
                        this.fukidashiNo_ = -1;
                    }
                }
            }
            // aubFrame_ advances only after something has set it above 0, and it stops itself by
            // wrapping. With aubFrameLength_ 5 it runs 1, 2, 3, 4, then 0, and stays at 0.
            if (this.aubFrame_ > 0)
            {
                this.aubFrame_ = (this.aubFrame_ + 1) % this.aubFrameLength_;
            }
            if (this.acquireCasketFrame_ > 0)
            {
                // Once started, acquireCasketFrame_ counts up without a limit in this method.
                this.acquireCasketFrame_++;
            }
            if (this.type_ == 4 && this.chindonNumber_ == 0)
            {
                // The lot test works in cell coordinates. lot_ is read as x, y, width, height with
                // half-open bounds, so a lot of {10, 20, 4, 3} covers cells x 10–13 and y 20–22.
                int[] cellLocation = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
                int cellX = cellLocation[0];
                int cellY = cellLocation[1];
                int[] lot = Human.apdat_.mapFactory_.lot_;
                bool inLot = lot[0] <= cellX && cellX < lot[0] + lot[2] && lot[1] <= cellY && cellY < lot[1] + lot[3];
                // chindonEnter_ latches. It becomes true the first frame the Human is inside the
                // lot or chindonCmEnd_ is set, and nothing here sets it back.
                if (!this.chindonEnter_)
                {
                    if (inLot || this.chindonCmEnd_)
                    {
                        this.chindonEnter_ = true;
                    }
                }
                if (this.chindonEnter_)
                {
                    if (!inLot)
                    {
                        // After entry, a Human outside the lot is dropped once it is more than 60
                        // px past any screen edge. The early return false also skips the script
                        // and every later step.
                        float screenX = this.x_ - Human.apdat_.frmGame_.camX_;
                        float screenY = this.y_ - Human.apdat_.frmGame_.camY_;
                        if (screenX < -60f || screenY < -60f || (float)(Human.apdat_.frmGame_.GetGameWidth() + 60) < screenX || (float)(Human.apdat_.frmGame_.GetGameHeight() + 60) < screenY)
                        {
                            return false;
                        }
                    }
                }
                if (this.script_.Size() > 0)
                {
                    for (int i = 0; i < this.script_.Size(); i++)
                    {
                        // Command 14 carries cell coordinates in slots 3 and 4, which index
                        // mapchips_ as [command[4]][command[3]]. If that chip lacks flag 4, the
                        // whole script is cleared and the scan stops.
                        int[] command = (int[])this.script_.ElementAt(i);
                        if (command[0] == 14)
                        {
                            MapChip mapChip = Human.apdat_.mapFactory_.mapchips_[command[4]][command[3]][0];
                            if (!mapChip.Check(4L))
                            {
                                this.ClearScript();
                                break;
                            }
                        }
                    }
                }
            }
            bool result;
            // When Script() returns false, the frame ends with false. For type 4 this check
            // happens after the lot and screen checks above.
            if (!this.Script())
            {
                result = false;
            }
            else if (this.GetChindonTrack() != null && this.GetChindonTrack().state_ == 4)
            {
                result = false;
            }
            else
            {
                // A destroyed Human counts 60 frames and then switches to state 4. From then on it
                // returns true at once without counting. While destroyed, no movement or racer
                // logic runs.
                if (this.destroy_)
                {
                    if (this.state_ == 4)
                    {
                        return true;
                    }
                    this.destroyFrame_++;
                    if (this.destroyFrame_ >= 60)
                    {
                        this.ChangeState(4);
                    }
                    result = true;
                }
                else
                {
                    // checkBrakeFrame_ counts up while braking or drifting. After release it keeps
                    // counting until it wraps to 0 at 10. Released at 23, it goes to 4, then 5
                    // through 9, then 0.
                    if (this.checkBrake_ || this.drift_)
                    {
                        this.checkBrakeFrame_++;
                    }
                    else if (this.checkBrakeFrame_ > 0)
                    {
                        this.checkBrakeFrame_ = (this.checkBrakeFrame_ + 1) % 10;
                    }
                    // hitSeFrame_ runs 1 through 19 and then stops at 0.
                    if (this.hitSeFrame_ > 0)
                    {
                        this.hitSeFrame_ = (this.hitSeFrame_ + 1) % 20;
                    }
                    if (Human.apdat_.mapRace_ == null)
                    {
                        // Outside a race, types 0, 2 and 4 always animate, while other types
                        // animate only while moving and reset to 0 when still. The modulus keeps
                        // frame_ non-negative: 2147483646 + 1 wraps to 0.
                        if (this.type_ == 0 || this.type_ == 2 || this.type_ == 4)
                        {
                            this.frame_ = (this.frame_ + 1) % 2147483647;
                        }
                        else if (this.vx_ != 0f || this.vy_ != 0f)
                        {
                            this.frame_ = (this.frame_ + 1) % 2147483647;
                        }
                        else
                        {
                            this.frame_ = 0;
                        }
                    }
                    else
                    {
                        // In a race, frame_ advances only in state 0 when frameVecX_ or frameVecY_
                        // is non-zero. UpdateMove zeroes both, so they must be set between one
                        // UpdateMove and the next Update.
                        int frameStep = 1;
                        if (this.state_ == 0)
                        {
                            if (this.frameVecX_ != 0f || this.frameVecY_ != 0f)
                            {
                                this.frame_ = (this.frame_ + frameStep) % 1073741823;
                            }
                        }
                        else
                        {
                            this.frame_ = 0;
                        }
                    }
                    // Only runs once the script is empty. After it queues commands, the script is
                    // non-empty again, so the block stays idle until those commands are used up.
                    if (this.type_ == 2 && this.script_.Size() <= 0)
                    {
                        if (this.carpenterOffice_ == null)
                        {
                            return false;
                        }
                        // The target is the construction site when one exists, otherwise the
                        // office itself.
                        Building building = this.carpenterOffice_;
                        if (this.carpenterOffice_.constructionSite_ != null)
                        {
                            building = this.carpenterOffice_.constructionSite_;
                        }
                        int[] cell = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
                        if (building.mapchip_.GetXi() != cell[0] || building.mapchip_.GetYi() != cell[1])
                        {
                            // The route map is built by DFS from the current cell. If
                            // GetLowestMapChip finds nothing, the Human heads straight for the
                            // building's own chip. The route flag is -5 while a site exists and -1
                            // when going back to the office.
                            RouteMap mapRoute = Human.apdat_.mapFactory_.GetRouteMapDFS(false, cell[0], cell[1]);
                            MapChipF lowestMapChip = Human.apdat_.GetLowestMapChip(mapRoute, building.mapchip_.GetXi(), building.mapchip_.GetYi());
                            if (lowestMapChip == null)
                            {
                                lowestMapChip = building.mapchip_;
                            }
                            int routeFlag = -5;
                            if (this.carpenterOffice_.constructionSite_ == null)
                            {
                                routeFlag = -1;
                            }
                            this.AddCommandMoveRoute(lowestMapChip.GetCenter()[0], lowestMapChip.GetCenter()[1], 0, routeFlag);
                        }
                        // A construction command is queued even when the Human is already on the
                        // site's cell.
                        if (this.carpenterOffice_.constructionSite_ != null)
                        {
                            this.AddCommandConstruction(this.carpenterOffice_.constructionSite_);
                        }
                    }
                    if (this.type_ == 1 && Human.apdat_.mapRace_ != null)
                    {
                        if (this.shots_ != null)
                        {
                            // Each shots_ slot is either -1 (free) or a frame count. An active
                            // slot counts up and frees itself at 20.
                            for (int j = 0; j < this.shots_.Length; j++)
                            {
                                if (this.shots_[j] != -1)
                                {
                                    this.shots_[j]++;
                                    if (this.shots_[j] >= 20)
                                    {
                                        this.shots_[j] = -1;
                                    }
                                }
                            }
                        }
                        this.NitroUpdate();
                        // UpdateMove zeroes vx_ and vy_, so everything after this call that needs
                        // this frame's velocity reads oldVX_ and oldVY_ instead.
                        this.UpdateMove(index);
                        if (this.driftDelay_ > 0)
                        {
                            this.driftDelay_--;
                        }
                        // tackleWait_ counts down only while no tackleCar_ is set, so the wait is
                        // paused during a tackle.
                        if (this.tackleWait_ > 0 && this.tackleCar_ == null)
                        {
                            this.tackleWait_--;
                        }
                        if (this.tackleFinWait_ > 0)
                        {
                            this.tackleFinWait_--;
                        }
                        this.startRevision_ = this.GetStartRevision();
                        if (this.adrenergicWait_ > 0)
                        {
                            this.adrenergicWait_--;
                        }
                        // A boost started at 1 runs until it reaches 15. It then ends and starts a
                        // 100-frame cooldown in adrenergicWait_. The escape boost below follows
                        // the same pattern.
                        if (this.adrenergicBoost_ > 0)
                        {
                            this.adrenergicBoost_++;
                            if (this.adrenergicBoost_ >= 15)
                            {
                                this.adrenergicBoost_ = 0;
                                this.adrenergicWait_ = 100;
                            }
                        }
                        if (this.escapeWait_ > 0)
                        {
                            this.escapeWait_--;
                        }
                        if (this.escapeBoost_ > 0)
                        {
                            this.escapeBoost_++;
                            if (this.escapeBoost_ >= 15)
                            {
                                this.escapeBoost_ = 0;
                                this.escapeWait_ = 100;
                            }
                        }
                        // Each condition below can set isWind_ to true. This method never sets it
                        // back to false.
                        if (this.lastSpurt_ && this.GetSkillValue(Human.apdat_.skillData_[131]) > 0)
                        {
                            this.isWind_ = true;
                        }
                        if (this.startDashFrame_ < 40 && this.GetSkillValue(Human.apdat_.skillData_[119]) > 0)
                        {
                            this.isWind_ = true;
                        }
                        if (this.GetSkillValue(Human.apdat_.skillData_[121]) > 0 && (this.CheckAura() || this.CheckNitro() || this.CheckAdrenerigicBoost()))
                        {
                            this.isWind_ = true;
                        }
                        if (this.useKers_)
                        {
                            this.isWind_ = true;
                        }
                        if (this.car_.GetData().id_ == 51 && this.IsRocketHeadButt())
                        {
                            this.isWind_ = true;
                        }
                        // downForce_ rises by 1 per frame up to 20 while the aero level is
                        // positive, and falls by 1 per frame to 0 otherwise.
                        if (this.GetAeroLevel() > 0)
                        {
                            this.downForce_ = AppData.ClampMax(this.downForce_ + 1, 20);
                        }
                        else
                        {
                            this.downForce_ = AppData.ClampMin(this.downForce_ - 1, 0);
                        }
                        // While wind is active after the start, windFrame_ counts and
                        // windLoopFrame_ follows it. When the wind stops, windFrame_ becomes -1
                        // and a fade runs: windEndFrame_ counts 1 to 11 while windLoopFrame_ keeps
                        // counting on from the last wind frame. Both then return to -1. No fade
                        // starts while windEndFrame_ is already -1.
                        if (this.isWind_ && this.startFrames_ > 0)
                        {
                            this.windFrame_++;
                            this.windEndFrame_ = 0;
                            this.windLoopFrame_ = this.windFrame_;
                        }
                        else
                        {
                            this.windFrame_ = -1;
                            if (this.windEndFrame_ != -1)
                            {
                                this.windEndFrame_++;
                                this.windLoopFrame_++;
                                if (this.windEndFrame_ > 10)
                                {
                                    this.windEndFrame_ = -1;
                                    this.windLoopFrame_ = -1;
                                }
                            }
                        }
                        // The cattleMutilation_ > 0 condition keeps the sequence going after the
                        // nitro ends.
                        if (this.car_.GetData().id_ == 53 && (this.CheckNitro() || this.cattleMutilation_ > 0))
                        {
                            if (this.cattleMutilation_ == 0)
                            {
                                // The list is walked backwards so that RemoveAt(k) cannot shift an
                                // element that has not been checked yet. 900 is 30 squared, so the
                                // first cow within 30 px is taken.
                                for (int k = Human.apdat_.frmRace_.cows_.Count - 1; k >= 0; k--)
                                {
                                    RaceForm.Cow cow = Human.apdat_.frmRace_.cows_[k];
                                    float cowDx = this.x_ - cow.x_;
                                    float cowDy = this.y_ - cow.y_;
                                    if (cowDx * cowDx + cowDy * cowDy < 900f)
                                    {
                                        this.cow_ = Human.apdat_.frmRace_.cows_[k];
                                        // The taken cow's x_ and y_ become an offset from this
                                        // Human, and it is removed from the race list, so it is
                                        // drawn relative to the car from here on.
                                        this.cow_.x_ -= this.x_;
                                        this.cow_.y_ -= this.y_;
                                        this.cow_.h_ = 0f;
                                        Human.apdat_.frmRace_.cows_.RemoveAt(k);
                                        this.cattleMutilation_ = 1;
                                        break;
                                    }
                                }
                            }
                            else if (this.cattleMutilation_ > 0)
                            {
                                this.cattleMutilation_++;
                                if (this.cow_ != null)
                                {
                                    // Dividing the offset by 1.5 each frame pulls the cow toward
                                    // the car. After 10 frames only about 1/57 of the offset is
                                    // left. The height is eased toward h_ - 5 from counter 5
                                    // onward.
                                    this.cow_.x_ /= 1.5f;
                                    this.cow_.y_ /= 1.5f;
                                    this.cow_.h_ = Graph.Easing(0f, this.h_ - 5f, 30f, (float)(this.cattleMutilation_ - 5), 0f);
                                }
                                // At count 35 a sound plays and the cow is released. At 40 half of
                                // RandomChoicePoint(50) is awarded as research, shown for 60
                                // frames, and the counter resets to 0.
                                if (this.cattleMutilation_ == 35)
                                {
                                    Human.apdat_.PlaySe(7);
                                    this.cow_ = null;
                                }
                                if (this.cattleMutilation_ >= 40)
                                {
                                    int points = Human.apdat_.RandomChoicePoint(50) / 2;
                                    this.SetFukidashi(6, 60, 0, points);
                                    Human.apdat_.AddResearch(points);
                                    this.cattleMutilation_ = 0;
                                }
                            }
                        }
                        // This fires once every 16 start frames, at phase 7. It finds the first
                        // sprite with id 35 for the current direction and places smoke at that
                        // sprite's horizontal centre. The old velocity is passed because vx_ is
                        // already zero at this point.
                        if (this.car_.GetData().Check(4096L) && this.startFrames_ % 16 == 7)
                        {
                            Seb seb = this.car_.GetData().GetSeb();
                            int direct = this.GetDirect();
                            foreach (int[] sprite in seb.GetSprites(direct))
                            {
                                if (sprite[1] == 35)
                                {
                                    int x = (int)this.x_ + sprite[6] + sprite[4] / 2;
                                    int y = (int)this.y_;
                                    int h = -(sprite[7] + sprite[5]) + 20;
                                    Human.apdat_.AddEffectSLSmoke(x, y, h, this.oldVX_, this.oldVY_);
                                    break;
                                }
                            }
                        }
                        // For car 51, h_ is 3 during nitro and 0 otherwise.
                        if (this.car_.GetData().id_ == 51)
                        {
                            if (!this.CheckNitro())
                            {
                                this.h_ = 0f;
                            }
                            else
                            {
                                this.h_ = 3f;
                            }
                        }
                        if (this.blow_ > 0)
                        {
                            // blow_ runs from 1 to blowTime_ - 1 and then wraps to 0, which ends
                            // it. jump_ is recomputed with Util.Easing2 from blowScale_ on each of
                            // those frames.
                            this.blow_ = (this.blow_ + 1) % this.blowTime_;
                            this.jump_ = Util.Easing2(0, this.blowScale_, this.blowTime_, this.blow_, 80);
                        }
                        Human rival = null;
                        // NaN in rivalDist means no rival has been found yet. The search runs only
                        // during the last spurt and only when competeSlow_ is not active.
                        float rivalDist = float.NaN;
                        float rivalDiff = float.NaN;
                        bool competing = false;
                        if (this.lastSpurt_)
                        {
                            competing = true;
                        }
                        if (competing && this.competeSlow_ <= 0)
                        {
                            for (int l = 0; l < Human.apdat_.mapRace_.racers_.Count; l++)
                            {
                                Human other = Human.apdat_.mapRace_.racers_[l];
                                // A candidate must not be this Human, at least one of the pair
                                // must be on team 0, and their rapid_ values must differ by less
                                // than 3.
                                if (other != this && (this.team_ == 0 || other.team_ == 0) && System.Math.Abs(this.rapid_ - other.rapid_) < 3f)
                                {
                                    float lineDiff = JMath.Abs(this.movingLine_ - other.movingLine_);
                                    float distDiff = this.GetDistDifference(other);
                                    float rawDiff = distDiff;
                                    // Only the branch for a non-negative distance difference
                                    // records a rival. There, anyone more than 100 apart in
                                    // movingLine_ or more than 50 apart in distance is skipped,
                                    // and the closest remaining one wins. rivalDiff keeps its
                                    // signed raw value.
                                    if (distDiff < 0f)
                                    {
                                        distDiff += (float)((int)((other.rapid_ - this.rapid_) * 5f));
                                        if (distDiff >= 0f)
                                        {
                                            distDiff = 0f;
                                        }
                                    }
                                    else
                                    {
                                        float absDiff = System.Math.Abs(distDiff);
                                        if (lineDiff > 100f || absDiff > 50f)
                                        {
                                            continue;
                                        }
                                        if (float.IsNaN(rivalDist) || rivalDist > absDiff)
                                        {
                                            rival = other;
                                            rivalDist = absDiff;
                                            rivalDiff = rawDiff;
                                        }
                                    }
                                }
                            }
                        }
                        // With no rival, the frame count resets, the bonus decays by 2 per frame
                        // down to 0, and the target is cleared.
                        if (float.IsNaN(rivalDist))
                        {
                            this.sideBySideFrame_ = 0f;
                            this.sideBySideBonus_ = AppData.ClampMin(this.sideBySideBonus_ - 2, 0);
                            this.sideBySideTarget_ = null;
                        }
                        else
                        {
                            float prevFrame = this.sideBySideFrame_;
                            // The increment comes from Graph.Easing between 0.3 and 0.05 over a
                            // distance of 50. A new bonus roll happens only when the integer part
                            // changes: 0.9 plus 0.3 gives 1.2, which adds Random(50) to the bonus,
                            // capped at 100.
                            this.sideBySideFrame_ += Graph.Easing(0.3f, 0.05f, 50f, (float)((int)rivalDist), 0f);
                            if ((int)prevFrame != (int)this.sideBySideFrame_)
                            {
                                this.sideBySideBonus_ = AppData.ClampMax(this.sideBySideBonus_ + Util.Random(50), 100);
                                this.sideBySideTarget_ = rival;
                            }
                        }
                        float targetPower = 0f;
                        if (rival != null)
                        {
                            float maxPower = 3f;
                            // The target power is clamped to 0–3. sideBySidePower_ then closes a
                            // fifth of the gap each frame, so from 0 toward 3 it goes 0.6, 1.08,
                            // 1.46 and so on.
                            targetPower = AppData.Clamp(rival.rapid_ + Graph.Easing(1f, maxPower, 50f, rivalDiff, 0f) - this.rapid_, 0f, maxPower);
                        }
                        this.sideBySidePower_ += (targetPower - this.sideBySidePower_) / 5f;
                        // A non-zero team looks at two team-0 racers that are not targeting it:
                        // the nearest rank ahead (the largest rank below its own) and the nearest
                        // behind (the smallest rank above). It takes the larger of their
                        // side-by-side bonuses.
                        if (this.team_ != 0)
                        {
                            Human ahead = null;
                            Human behind = null;
                            for (int m = 0; m < Human.apdat_.mapRace_.racers_.Count; m++)
                            {
                                Human racer = Human.apdat_.mapRace_.racers_[m];
                                if (racer.team_ == 0 && racer.sideBySideTarget_ != this)
                                {
                                    if (racer.rank_ < this.rank_)
                                    {
                                        if (ahead == null || ahead.rank_ < racer.rank_)
                                        {
                                            ahead = racer;
                                        }
                                    }
                                    if (racer.rank_ > this.rank_)
                                    {
                                        if (behind == null || behind.rank_ > racer.rank_)
                                        {
                                            behind = racer;
                                        }
                                    }
                                }
                            }
                            this.aroundSideBySideBonus_ = 0f;
                            if (ahead != null)
                            {
                                float aheadBonus = ahead.GetSideBySideBonus();
                                if (aheadBonus > this.aroundSideBySideBonus_)
                                {
                                    this.aroundSideBySideBonus_ = aheadBonus;
                                }
                            }
                            if (behind != null)
                            {
                                float behindBonus = behind.GetSideBySideBonus();
                                if (behindBonus > this.aroundSideBySideBonus_)
                                {
                                    this.aroundSideBySideBonus_ = behindBonus;
                                }
                            }
                            // aroundSideBySideFrame_ ramps by 1 per frame between 0 and 40,
                            // depending on whether a neighbouring bonus exists.
                            if (this.aroundSideBySideBonus_ != 0f)
                            {
                                this.aroundSideBySideFrame_ = AppData.ClampMax(this.aroundSideBySideFrame_ + 1, 40);
                            }
                            else
                            {
                                this.aroundSideBySideFrame_ = AppData.ClampMin(this.aroundSideBySideFrame_ - 1, 0);
                            }
                        }
                        if (this.team_ != 0 && Human.apdat_.teamData_[this.team_].type_ == 0)
                        {
                            // A running slowdown counts down and is cancelled at once by the last
                            // spurt.
                            if (this.competeSlow_ > 0)
                            {
                                this.competeSlow_--;
                                if (this.lastSpurt_)
                                {
                                    this.competeSlow_ = 0;
                                }
                            }
                            else
                            {
                                bool nearPlayer = false;
                                for (int n = 0; n < Human.apdat_.allHumans_.Size(); n++)
                                {
                                    Human nearby = (Human)Human.apdat_.allHumans_.ElementAt(n);
                                    if (nearby.team_ == 0)
                                    {
                                        float dx = this.x_ - nearby.x_;
                                        float dy = this.y_ - nearby.y_;
                                        float distSq = dx * dx + dy * dy;
                                        // 3600 is 60 squared, so this checks for any team-0 Human
                                        // within 60 px, using every Human and not only racers.
                                        if (distSq < 3600f)
                                        {
                                            nearPlayer = true;
                                            break;
                                        }
                                    }
                                }
                                if (nearPlayer)
                                {
                                    this.competeFrame_++;
                                    // After 140 frames near a player, a racer with a non-zero
                                    // dataRank_ that is not in its last spurt slows for 200
                                    // frames. Time away from players lowers the count by 1 per
                                    // frame.
                                    if (this.competeFrame_ >= 140 && this.dataRank_ != 0 && !this.lastSpurt_)
                                    {
                                        this.competeSlow_ = 200;
                                        this.competeFrame_ = 0;
                                    }
                                }
                                else
                                {
                                    this.competeFrame_ = AppData.ClampMin(this.competeFrame_ - 1, 0);
                                }
                            }
                        }
                        if (this.acquireExpHitCarWait_ > 0)
                        {
                            this.acquireExpHitCarWait_--;
                        }
                        if (this.acquireExpHitObjWait_ > 0)
                        {
                            this.acquireExpHitObjWait_--;
                        }
                    }
                    // Every non-destroyed path that gets this far reports true.
                    result = true;
                }
            }
            return result;
        }

        public void UpdateBreak(int index)
        {
            // Runs only for type 1 outside a race, and scales the current velocity by accel_.
            if (this.type_ == 1 && Human.apdat_.mapRace_ == null)
            {
                float speed = FastMath.Sqrt(this.vx_ * this.vx_ + this.vy_ * this.vy_);
                float dirX = this.vx_ / speed;
                float dirY = this.vy_ / speed;
                // Builds a cell rectangle from the current cell to the cell 60 px ahead along the
                // direction of travel. It is then sorted into min and max corners so it works for
                // any heading.
                int[] cellLocation = Human.apdat_.mapFactory_.GetCellLocation((int)this.x_, (int)this.y_);
                int minX = cellLocation[0];
                int minY = cellLocation[1];
                cellLocation = Human.apdat_.mapFactory_.GetCellLocation((int)(this.x_ + dirX * 60f), (int)(this.y_ + dirY * 60f));
                int maxX = cellLocation[0];
                int maxY = cellLocation[1];
                if (minX > maxX)
                {
                    int swap = maxX;
                    maxX = minX;
                    minX = swap;
                }
                if (minY > maxY)
                {
                    int swap = maxY;
                    maxY = minY;
                    minY = swap;
                }
                Human[] nearby;
                // Only Humans in the 200 by 200 square around this one, returned by the BSP query,
                // are examined.
                int range = Human.apdat_.frmGame_.bspHuman_.GetRange(this.x_ - 100f, this.y_ - 100f, 200f, 200f, out nearby);
                bool approaching = false;
                float distance = 0f;
                for (int i = 0; i < range; i++)
                {
                    Human human = nearby[i];
                    // The first other Human that is moving, sits inside the rectangle, and would
                    // be nearer after this Human's next step counts as approaching. distance is
                    // measured from that predicted position.
                    if (this != human && human.vx_ * human.vx_ + human.vy_ * human.vy_ > 0f)
                    {
                        cellLocation = Human.apdat_.mapFactory_.GetCellLocation((int)human.x_, (int)human.y_);
                        if (minX <= cellLocation[0] && cellLocation[0] <= maxX && minY <= cellLocation[1] && cellLocation[1] <= maxY)
                        {
                            float dx = human.x_ - this.x_;
                            float dy = human.y_ - this.y_;
                            float distNow = dx * dx + dy * dy;
                            dx = human.x_ - (this.x_ + this.vx_);
                            dy = human.y_ - (this.y_ + this.vy_);
                            float distNext = dx * dx + dy * dy;
                            if (distNow > distNext)
                            {
                                distance = FastMath.Sqrt(distNext);
                                approaching = true;
                                break;
                            }
                        }
                    }
                }
                if (approaching)
                {
                    // Braking builds up faster the closer the other Human is: +1 per frame, +2
                    // under 30 px, and +12 under 15 px. The eased brake never raises accel_ while
                    // approaching.
                    this.breakFrame_++;
                    if (distance < 30f)
                    {
                        this.breakFrame_++;
                    }
                    if (distance < 15f)
                    {
                        this.breakFrame_ += 10;
                    }
                    float brake = Graph.Easing(1f, 0f, 10f, (float)this.breakFrame_, 0f);
                    if (this.accel_ < brake)
                    {
                        brake = this.accel_;
                    }
                    this.accel_ = brake;
                }
                else
                {
                    // With a clear path, accel_ recovers by 0.1 per frame up to 1, so going from
                    // 0.5 back to 1 takes 5 frames.
                    this.breakFrame_ = 0;
                    this.accel_ = AppData.ClampMax(this.accel_ + 0.1f, 1f);
                }
                this.vx_ *= this.accel_;
                this.vy_ *= this.accel_;
            }
        }

        public void UpdateMove(int index)
        {
            if (this.type_ == 0 || this.type_ == 2 || this.type_ == 4)
            {
                Human chindonTrack = this.GetChindonTrack();
                // Type 4 moves only on every 8th frame_, except that on other frames it still
                // moves if its chindon track exists and is standing still. The early return also
                // skips the velocity reset at the end, so vx_ and vy_ carry over to the next
                // frame.
                bool skipFrame = this.type_ == 4 && this.frame_ % 8 != 0;
                if (skipFrame)
                {
                    if (chindonTrack == null || chindonTrack.vx_ != 0f || chindonTrack.vy_ != 0f)
                    {
                        return;
                    }
                }
                if (this.vx_ != 0f || this.vy_ != 0f)
                {
                    this.dir_ = this.GetHumanDirect(this.vx_, this.vy_);
                }
                if (this.type_ == 4 && (this.vx_ != 0f || this.vy_ != 0f))
                {
                    // Footprints are kept newest first and capped at 30.
                    if (this.chindonFootPrint_.Count < 30)
                    {
                        this.chindonFootPrint_.Insert(0, new int[]
                        {
                            (int)this.x_,
                            (int)this.y_,
                            this.dir_
                        });
                    }
                    else
                    {
                        // At the cap, the oldest array is reused. It is overwritten, inserted at
                        // the front, and its trailing duplicate reference is removed, so the list
                        // stays at 30 without allocating.
                        int[] item = this.chindonFootPrint_[this.chindonFootPrint_.Count - 1];
                        item[0] = (int)this.x_;
                        item[1] = (int)this.y_;
                        item[2] = this.dir_;
                        this.chindonFootPrint_.Insert(0, item);
                        this.chindonFootPrint_.RemoveAt(this.chindonFootPrint_.Count - 1);
                    }
                }
                this.x_ += this.vx_;
                this.y_ += this.vy_;
            }
            else if (this.type_ == 1 && Human.apdat_.mapRace_ == null)
            {
                float moveSpeed = this.GetMoveSpeed();
                // The facing changes only while the squared speed is at least a quarter of
                // moveSpeed squared, that is, at half speed or more.
                if (this.vx_ * this.vx_ + this.vy_ * this.vy_ >= moveSpeed * moveSpeed / 4f)
                {
                    // The axes are skewed with 2:1 ratios. For vx 2 and vy 0, axisA is 2 and axisB
                    // is -1, so axisA dominates and dir_ becomes 2. When both magnitudes are
                    // equal, dir_ is left as it was.
                    float axisA = this.vx_ + this.vy_ * 30f / 15f;
                    float axisB = this.vy_ - this.vx_ * 15f / 30f;
                    float absA = (axisA >= 0f) ? axisA : (-axisA);
                    float absB = (axisB >= 0f) ? axisB : (-axisB);
                    if (absA > absB)
                    {
                        if (axisA < 0f)
                        {
                            this.dir_ = 6;
                        }
                        else
                        {
                            this.dir_ = 2;
                        }
                    }
                    else if (absA < absB)
                    {
                        if (axisB < 0f)
                        {
                            this.dir_ = 0;
                        }
                        else
                        {
                            this.dir_ = 4;
                        }
                    }
                }
                this.x_ += this.vx_;
                this.y_ += this.vy_;
            }
            else if (Human.apdat_.mapRace_ != null)
            {
                if (this.damage_ >= 1000f)
                {
                    // Damage turns into durability in whole units of 1000. With 2500 damage,
                    // durability drops by 2 and 500 damage remains.
                    int lost = (int)(this.damage_ / 1000f);
                    this.damage_ -= (float)(lost * 1000);
                    this.car_.durability_ = AppData.ClampMin(this.car_.durability_ - lost, 0);
                    // The Destroy return also skips the velocity reset and the smoke below.
                    if (this.car_.durability_ <= 0 && (Human.apdat_.frmRace_.restartMode_ == 0 || Human.apdat_.frmRace_.restartMode_ == 2))
                    {
                        this.Destroy();
                        return;
                    }
                }
                // Speed is floored at 0.1 so a stopped car still stores a non-zero heading vector.
                float speed = this.rapid_;
                if (speed <= 0.1f)
                {
                    speed = 0.1f;
                }
                // rotateList_ is a ring buffer of heading vectors. rotateIndex_ is the next slot
                // to write, and rotateListNum_ counts filled slots up to the buffer length.
                this.rotateList_[this.rotateIndex_][0] = FastMath.Sin(this.rotate_) * speed;
                this.rotateList_[this.rotateIndex_][1] = FastMath.Cos(this.rotate_) * speed;
                this.rotateListNum_++;
                if (this.rotateListNum_ > this.rotateList_.Length)
                {
                    this.rotateListNum_ = this.rotateList_.Length;
                }
                this.rotateIndex_ = (this.rotateIndex_ + 1) % this.rotateList_.Length;
                int angle = (int)this.rotate_;
                if (this.rotateListNum_ > 0)
                {
                    float sumX = 0f;
                    float sumY = 0f;
                    for (int i = 0; i < this.rotateListNum_; i++)
                    {
                        // This steps backward from the newest sample with a linearly falling
                        // weight. With a length of 4 the weights are 1, 0.75, 0.5 and 0.25.
                        float[] sample = this.rotateList_[(this.rotateIndex_ + this.rotateList_.Length - i - 1) % this.rotateList_.Length];
                        sumX += sample[0] * (float)(this.rotateList_.Length - i) / (float)this.rotateList_.Length;
                        sumY += sample[1] * (float)(this.rotateList_.Length - i) / (float)this.rotateList_.Length;
                    }
                    if (this.rotateListNum_ > 0)
                    {
                        sumX /= (float)this.rotateListNum_;
                        sumY /= (float)this.rotateListNum_;
                    }
                    try
                    {
                        // If VecToAngle throws, the angle stays at the truncated rotate_.
                        angle = (int)KairoMath.VecToAngle(sumX, sumY);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                while (angle < 0)
                {
                    angle += 360;
                }
                angle %= 360;
                // The +22 centres each 45° sector on its direction: 22 gives 0 and 23 gives 1.
                // remainder is the position inside that sector, 0–44.
                int newDir = (angle + 22) / 45 % 8;
                int remainder = (angle + 22) % 45;
                // A dir_ of -1 means the direction is not yet set. It is taken directly without
                // snapping.
                if (this.dir_ == -1)
                {
                    this.dir_ = newDir;
                    this.delayDir_ = this.dir_;
                    this.delayDirCount_ = 0;
                }
                else
                {
                    CheckPoint checkPoint = Human.apdat_.mapRace_.checkPoints_[this.checkPoint_];
                    if (!checkPoint.IsCorner())
                    {
                        // The difference is wrapped into -3..3. On a straight, a direction one
                        // step off snaps to the checkpoint's rotation only near the shared sector
                        // edge. With a checkpoint rotation of 2 and newDir 3 (diff -1), a
                        // remainder of 10 snaps to 2, while 30 keeps 3.
                        int diff = checkPoint.rotate_ - newDir;
                        if (diff >= 4)
                        {
                            diff -= 8;
                        }
                        else if (diff <= -4)
                        {
                            diff += 8;
                        }
                        int absRemainder = JMath.Abs(remainder);
                        if (diff == 0 || (diff == -1 && absRemainder <= 20) || (diff == 1 && 25 <= absRemainder))
                        {
                            newDir = checkPoint.rotate_;
                        }
                    }
                    // delayDirCount_ counts consecutive frames with the same direction and
                    // restarts at 0 on any change.
                    if (this.delayDir_ == newDir)
                    {
                        this.delayDirCount_++;
                    }
                    else
                    {
                        this.delayDir_ = newDir;
                        this.delayDirCount_ = 0;
                    }
                    this.dir_ = newDir;
                }
                this.dir_ = (this.dir_ + 8) % 8;
            }
            this.smokeFrame_ = (this.smokeFrame_ + 1) % 2147483647;
            // Smoke applies to team-0 cars that are not in development and not in state 5, and to
            // any car on geology 7.
            if (this.car_ != null && (this.team_ == 0 && !this.car_.IsDevelop() && this.car_.state_ != 5 || this.GetGeology(false) == 7))
            {
                int durabilityRate = 0;
                if (this.car_.GetSpeck(0, true, true) > 0)
                {
                    // durabilityRate is durability as a percentage of the first stat. Smoke starts
                    // at 25% or below, with an interval from Graph.Easing between 1 and 20 based
                    // on the rate minus 5.
                    durabilityRate = this.car_.durability_ * 100 / this.car_.GetSpeck(0, true, true);
                }
                int interval = 0;
                if (durabilityRate <= 25)
                {
                    interval = Graph.Easing(1, 20, 20, durabilityRate - 5, 0);
                }
                // Geology 7 forces smoke at least every 3 frames. It sets 3 when the rate gave
                // none, otherwise it caps the interval at 3.
                if (this.GetGeology(false) == 7)
                {
                    if (interval == 0)
                    {
                        interval = 3;
                    }
                    else
                    {
                        interval = AppData.ClampMax(3, interval);
                    }
                }
                if (interval > 0 && this.smokeFrame_ % interval == 0)
                {
                    // The puff gets random jitter on each axis, then is pushed 6 px forward or
                    // backward along the current direction, each with equal chance.
                    int offsetX = Util.Random(12) - 6;
                    int offsetY = Util.Random(12) - 6;
                    int shiftX = (int)(AppData.ROTATE8VECTOR[this.GetDirect()][0] * 6f);
                    int shiftY = (int)(AppData.ROTATE8VECTOR[this.GetDirect()][1] * 6f);
                    if (Util.Random(2) == 0)
                    {
                        offsetX += shiftX;
                        offsetY += shiftY;
                    }
                    else
                    {
                        offsetX -= shiftX;
                        offsetY -= shiftY;
                    }
                    Human.apdat_.AddEffectBlackSmoke((int)this.x_ + offsetX, (int)this.y_ + offsetY, (int)this.GetH(), this.vx_, this.vy_, 2f);
                }
            }
            // Velocity is input for one frame only. It is kept in oldVX_/oldVY_ for later readers
            // and then cleared, so whatever drives movement must set it again every frame.
            this.oldVX_ = this.vx_;
            this.oldVY_ = this.vy_;
            this.vx_ = 0f;
            this.vy_ = 0f;
            this.frameVecX_ = 0f;
            this.frameVecY_ = 0f;
            if (Human.apdat_.mapRace_ == null)
            {
                return;
            }
            // oldX_ and oldY_ record the position after this frame's move.
            this.oldX_ = this.x_;
            this.oldY_ = this.y_;
            if (!this.goal_ && !this.destroy_ && this.analysisPoints_ != null && this.analysisPoints_.Size() > 0)
            {
                // analysisPoints_ is a queue of position thresholds. At most one is taken per
                // frame, once movingTotalPosition_ reaches it.
                long point = ((JLong)this.analysisPoints_.FirstElement()).LongValue();
                if (point <= this.movingTotalPosition_)
                {
                    this.analysisPoints_.RemoveElementAt(0);
                    this.AddAnalyzeData(0, 100);
                }
            }
            // While KERS is in use, kersFrame_ ramps up to 10 and 0.3 is used up each frame. Use
            // switches off once car_.kers_ reaches 0, after which kersFrame_ falls back to 0.
            if (this.useKers_)
            {
                this.kersFrame_ = AppData.ClampMax(this.kersFrame_ + 1, 10);
                this.SubKers(0.3f);
                if (this.car_.kers_ <= 0)
                {
                    this.UseKers(false);
                }
            }
            else
            {
                this.kersFrame_ = AppData.ClampMin(this.kersFrame_ - 1, 0);
            }
        }

        public bool CheckNode(RaceRouteNode node, float x, float y)
        {
            bool passed;
            // When the node has a posture_ and movingLine_ is within 13–87, the test uses posture_
            // as the line origin instead of pos_.
            if (node.posture_ != null && 13f <= this.movingLine_ && this.movingLine_ <= 87f)
            {
                // Each test passes the origin, a direction point offset by half of vec_[0] and
                // double vec_[1], and the point to test. The node counts as passed when DotProduct
                // is non-negative.
                passed = (KairoMath.DotProduct(node.posture_[0], node.posture_[1], node.posture_[0] + node.vec_[0] / 2f, node.posture_[1] + node.vec_[1] * 2f, x, y) >= 0f);
            }
            else if (node != null && node.Check(8) && Human.apdat_.mapRace_.course_[this.GetThisSection()].GetNodeType() == 1)
            {
                // These casts expect the layout straight, corner, straight, corner: the section
                // before this corner is a StraightNode, targetSection_ is a StraightNode, and the
                // section after it is a CornerNode.
                StraightNode prevStraight = (StraightNode)Human.apdat_.mapRace_.course_[(this.GetThisSection() - 1 + Human.apdat_.mapRace_.course_.Length) % Human.apdat_.mapRace_.course_.Length];
                CornerNode thisCorner = (CornerNode)Human.apdat_.mapRace_.course_[this.GetThisSection()];
                StraightNode targetStraight = (StraightNode)Human.apdat_.mapRace_.course_[this.targetSection_];
                CornerNode nextCorner = (CornerNode)Human.apdat_.mapRace_.course_[(this.targetSection_ + 1) % Human.apdat_.mapRace_.course_.Length];
                // The out-angle minus in-angle is wrapped into -3..4. The shortcut applies only
                // when the two corners differ by at most one eight-way step.
                int angleDiff = nextCorner.outAngle_ - thisCorner.inAngle_;
                if (angleDiff <= -4)
                {
                    angleDiff = 8 + angleDiff;
                }
                else if (angleDiff > 4)
                {
                    angleDiff -= 8;
                }
                if (-1 <= angleDiff && angleDiff <= 1)
                {
                    Vector3D point = thisCorner.innerPoint_;
                    Vector3D normal = targetStraight.normal_;
                    // A reversed corner swaps in its outer point and the previous straight's
                    // normal. The same swap is made for the next corner's point below.
                    if (thisCorner.CheckReverse())
                    {
                        point = thisCorner.outerPoint_;
                        normal = prevStraight.normal_;
                    }
                    if (KairoMath.DotProduct(point.GetX(), point.GetZ(), this.x_, this.y_, point.GetX() + normal.GetX(), point.GetZ() + normal.GetZ()) >= 0f)
                    {
                        point = nextCorner.innerPoint_;
                        if (nextCorner.CheckReverse())
                        {
                            point = nextCorner.outerPoint_;
                        }
                        float dx = point.GetX() - this.x_;
                        float dy = point.GetZ() - this.y_;
                        // 40000 is 200 squared. If the Human is past the corner's reference line
                        // and within 200 px of the next corner, the node counts as passed even if
                        // the usual test would fail.
                        if (dx * dx + dy * dy < 40000f)
                        {
                            return true;
                        }
                    }
                }
                // Otherwise, and for every other node, the standard test at node.pos_ decides.
                passed = (KairoMath.DotProduct(node.pos_[0], node.pos_[1], node.pos_[0] + node.vec_[0] / 2f, node.pos_[1] + node.vec_[1] * 2f, x, y) >= 0f);
            }
            else
            {
                passed = (KairoMath.DotProduct(node.pos_[0], node.pos_[1], node.pos_[0] + node.vec_[0] / 2f, node.pos_[1] + node.vec_[1] * 2f, x, y) >= 0f);
            }
            return passed;
        }
    }
}
