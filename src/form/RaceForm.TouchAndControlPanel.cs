/*
 * Handles the race screen's touch input and draws its bottom control panel, and also scatters
 * casket boxes along the course and snapshots or restores progress around a retry. OnTouchEvent
 * routes each touched component by id: camera gestures go to OnTouchCamera, and other events
 * change the focused player, act on that player's car, or open the retry dialog. focusIndex_ ties
 * these together, because the control panel, the button actions, casket pickup and GetFocusCar all
 * read the same focused player. ProBottomBar is a small per-frame state machine that OnTouchEvent
 * restarts by setting barState_ to 0. backup must run before restore, and restore reads the queues
 * back in exactly the order backup filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using kairo.unity.form;
using game;
using game.map;
using data;
using main;
using surface;
using kairo.unity.ui;
using kairo.unity.m3d4.util3d;
using kairo.unity.math;
using kairo.unity.graph;

namespace form
{
    public partial class RaceForm : MyFormBase
    {
        /// <summary>
        /// Returns false on the camera path and on a tap on a destroyed player. The retry branch
        /// returns the result of pushing its dialog when medals are short. Every other path,
        /// handled or not, ends in base.OnTouchEvent.
        /// </summary>
        public override bool OnTouchEvent(kairo.unity.surface.TouchEvent e)
        {
            if (e.component.id == MODE_SCENE_CHANGE)
            {
                OnTouchCamera(e.type, e.component.value, e);
                return false;
            }
            if (e.component.id == 28)
            {
                if (e.type == 5)
                {
                    // The player index sits in the low 16 bits of the component value; the upper
                    // bits are dropped here.
                    int index = e.component.value & 0xFFFF;
                    Human chara = players_[index];
                    Character driver = chara.driver_;
                    // A destroyed player can't take focus, and the event goes no further, not even
                    // to the base class.
                    if (chara.destroy_)
                    {
                        return false;
                    }
                    focusIndex_ = index;
                    // The modulo keeps the stored focus within players_, e.g. with 3 players an
                    // index of 4 becomes 1.
                    focusIndex_ = focusIndex_ % players_.Length;
                    index = focusIndex_;
                    // The bar only restarts when it is resting (state 2). Resetting to state 0 and
                    // flipping barMoveDir_ makes ProBottomBar slide it to the other end on the
                    // next frames.
                    if (1 < players_.Length && barState_ == 2)
                    {
                        barState_ = 0;
                        barMoveDir_ = barMoveDir_ == 1 ? 0 : 1;
                    }
                    TouchEffect te;
                    // The effect is tied to the newly focused player through arg_.
                    te = view_.AddEffect(2, 0, 0, -1, null);
                    te.arg_ = players_[index];
                }
            }
            else if (e.component.id == 30)
            {
                // Control panel buttons act on the focused player, and the component value is the
                // button index registered in DrawControlPanel. Nothing happens while that player
                // is destroyed.
                Human p = players_[focusIndex_];
                Character driver = p.driver_;
                if (!p.destroy_)
                {
                    Human p2 = players_[focusIndex_];
                    if (e.component.value == 0 && e.type == 5)
                    {
                        // With nitro left, a boost starts. With an empty tank, the first press
                        // runs event 455 and refills the tank to 40% of capacity; integer maths
                        // multiplies before dividing, so a capacity of 250 gives 100. Later empty
                        // presses only show a red toast.
                        if (p.car_.nitro_ > 0)
                        {
                            p2.NitroBoost(true);
                        }
                        else if (!apdat_.CheckAlreadyEvent(455))
                        {
                            p.car_.nitro_ = p.car_.GetNitroTankCapacity() * 40 / 100;
                            apdat_.ExecEvent(455, driver.name_, null);
                        }
                        else
                        {
                            game.ui.Toast.Add(LT("ナイトロがありません"), Graphics.GetColorOfRGB(255, 0, 0));
                        }
                    }
                    if (e.component.value == 1)
                    {
                        // The brake is held rather than toggled: a type 0 event switches it on,
                        // and type 6 or 10 switches it off.
                        if (e.type == 0)
                        {
                            p2.UseUserBrake(true);
                        }
                        else if (e.type == 6 || e.type == 10)
                        {
                            p2.UseUserBrake(false);
                        }
                    }
                    if (e.component.value == 2 && e.type == 5)
                    {
                        if (p.car_.kers_ > 0)
                        {
                            // Each type 5 press flips useKers_, but only while the car still has
                            // KERS charge.
                            p2.UseKers(!p2.useKers_);
                        }
                    }
                    // Aura can't be triggered again while CheckAura reports it already running.
                    if (e.component.value == 3 && e.type == 5 && !p.CheckAura())
                    {
                        // An auraLevel_ of -1 blocks the aura. The first such press runs event
                        // 454, and later presses show a red toast.
                        if (driver.auraLevel_ != -1)
                        {
                            TouchEffect te;
                            te = view_.AddEffect(2, 0, 0, -1, null);
                            te.arg_ = p;
                            driver.UseAura(3);
                            p.SetFukidashi(MODE_RETRY, MODE_RESULT_RIVAL, 0, 0);
                            // rapid_ is raised to at least the smaller of 12 and the player's
                            // maximum, and a higher value is left as it is.
                            float px = AppData.ClampMax(12f, p.GetMaxRapid());
                            if (p.rapid_ < px)
                            {
                                p.rapid_ = px;
                            }
                            PlaySe(57, null);
                            AppData.Vibrator(100);
                        }
                        else if (!apdat_.CheckAlreadyEvent(454))
                        {
                            apdat_.ExecEvent(454, driver.name_, null);
                        }
                        else
                        {
                            game.ui.Toast.Add(LT("オーラがありません"), Graphics.GetColorOfRGB(255, 0, 0));
                        }
                    }
                }
            }
            else if (e.component.id == 45)
            {
                // With enough medals, a confirmation dialog with id 8003 is pushed and event 355
                // runs once. Otherwise a shortage dialog is pushed and its result returned.
                if (apdat_.CheckMedal(apdat_.GetRetryCost()))
                {
                    dialog_ = MakeDialog(LT("GPﾒﾀﾞﾙを<0>枚使って\nﾚｰｽをやり直しますか？", (long)apdat_.GetRetryCost()), LT("はい\tいいえ"));
                    dialog_.dialogId_ = 8003;
                    apdat_.Push(dialog_);
                    if (!apdat_.CheckAlreadyEvent(355))
                    {
                        apdat_.ExecEvent(355, null, null);
                    }
                }
                else
                {
                    return base.Push(MakeDialog(LT("GPメダルが不足しています"), 2, (long)apdat_.GetRetryCost()));
                }
            }
            return base.OnTouchEvent(e);
        }

        /// <summary>
        /// Handles gestures on the scene component: type 12 pinches the zoom and type 0 picks up
        /// caskets near the touch. Type 5 is accepted and ignored.
        /// </summary>
        public void OnTouchCamera(int type, int v, kairo.unity.surface.TouchEvent e)
        {
            kairo.unity.surface.TouchComponent c = e.component;
            // Converts the screen touch to world coordinates using the camera offset and scale_ as
            // a percentage. For example, camX_ 500, e.x 120 and scale_ 200 give 500 + 60 = 560.
            // The y value is measured from VIEW_Y first.
            int x = camX_ + e.x * 100 / scale_;
            int y = camY_ + (e.y - RaceForm.VIEW_Y) * 100 / scale_;
            if (type == 12)
            {
                touchBuildDrag_ = false;
                // pinchScaleValue_ accumulates pinch deltas and may overshoot the maximum by 40.
                // Values from 100 to 140 all map to 100, and higher ones lose 40, so 160 becomes
                // 120. This gives a sticky zone at 100% zoom, and the top of the range still lands
                // on GetScaleMax.
                pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax() + (int)(100 * 0.4f));
                int scale = pinchScaleValue_;
                if (scale > 100)
                {
                    scale = AppData.ClampMin((int)(scale - 100 * 0.4f), 100);
                }
                SetScale(scale);
                touchDragCamera_ = false;
            }
            else if (type == 5)
            {
            }
            else if (type == 0)
            {
                // Only caskets in state 0 can be picked up, and every one within range of a single
                // touch is claimed at once.
                foreach (CasketBox j in caskets_)
                {
                    if (j.state_ != 0)
                    {
                        continue;
                    }
                    float dx = j.GetX() - x;
                    // The target point is raised by the casket's height, so the hit circle centres
                    // on the drawn box rather than its base.
                    float dy = j.GetY() - j.GetH() - y;
                    // Compares squared distances against a 50-unit radius, which avoids a square
                    // root.
                    if (dx * dx + dy * dy < 50 * 50)
                    {
                        Human p = players_[focusIndex_];
                        Car pCar = p.car_;
                        // The focused player is recorded on the casket before state 1 starts, so
                        // the new state can tell who claimed it.
                        j.car_ = players_[focusIndex_];
                        j.ChangeState(1);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the origin so a width by height box is centred in the game view. With the default
        /// 240 and a game width of 400, the x origin is 80.
        /// </summary>
        private void SetCenterOrigin(Graphics g, int width = 240, int height = 240)
        {
            g.SetOrigin((view_.GetGameWidth() - width) / 2, (view_.GetGameHeight() - height) / 2);
        }

        /// <summary>
        /// Animates the bottom bar once per frame. State 0 records the start and moves to state 1,
        /// state 1 eases over 5 frames, and state 2 holds the bar at its end. Direction 0 ends at
        /// -moveMax and direction 1 ends at 0.
        /// </summary>
        void ProBottomBar()
        {
            int rightX = 0;
            int sideWidth = view_.GetSideSoftWidth();
            // The game width is clamped so the space between the side areas is never under 240.
            int gameWidth = AppData.ClampMin(view_.GetGameWidth(), 240 + sideWidth * 2);
            if (pad_.GetMode() == 2)
            {
                rightX += sideWidth;
            }
            int width = gameWidth - sideWidth * 2;
            // moveMax equals 2 × barMaxWidth − width. For example, barMaxWidth 300 with width 400
            // slides the bar 200 to the left.
            int moveMax = barMaxWidth - (width - barMaxWidth);
            if (barState_ == 0)
            {
                barState_ = 1;
                barStartPos_ = barMovePos_;
                barMoveFrame_ = 0;
                // barMaxWidth is refreshed from the sprite's width entry each time an animation
                // starts.
                barMaxWidth = apdat_.resRace_.seb[3].GetSprite(0, 0)[4];
            }
            if (barState_ == 1)
            {
                barMoveFrame_ += 1;
                // Frames 1 to 5 ease from barStartPos_ toward the target. Frame 6 snaps exactly
                // onto it and enters state 2 in the same call.
                if (barMoveFrame_ <= 5)
                {
                    if (barMoveDir_ == 0)
                    {
                        barMovePos_ = Graph.Easing(barStartPos_, -moveMax, 5, barMoveFrame_, 100);
                    }
                    else if (barMoveDir_ == 1)
                    {
                        barMovePos_ = Graph.Easing(barStartPos_, 0, 5, barMoveFrame_, 100);
                    }
                }
                else
                {
                    if (barMoveDir_ == 0)
                    {
                        barMovePos_ = -moveMax;
                    }
                    else if (barMoveDir_ == 1)
                    {
                        barMovePos_ = 0;
                    }
                    barState_ = 2;
                }
            }
            // State 2 re-pins the position on every frame, including the frame that just left
            // state 1.
            if (barState_ == 2)
            {
                if (barMoveDir_ == 0)
                {
                    barMovePos_ = -moveMax;
                }
                else if (barMoveDir_ == 1)
                {
                    barMovePos_ = 0;
                }
            }
        }

        /// <summary>
        /// Draws the focused player's panel: durability dial, car or driver icon, segmented speed
        /// meter, speed, gear and experience. It then draws the four action buttons, registers
        /// their touch regions, and draws the buttons for switching to the next player.
        /// </summary>
        private void DrawControlPanel(Graphics g)
        {
            int h = apdat_.resRace_.seb[MODE_RESULT_FAME].GetBoundingRect(0)[3];

            int gameHeight = view_.GetGameHeight();
            int x;
            int ty;
            int y = gameHeight - h;

            if (state_ == 1)
            {
                // While state_ is 1, the panel slides up 3 pixels per frame but never rises above
                // its resting top. For example, with gameHeight 400 and h 80 the rest is 320:
                // frame 10 gives 370, and frame 27 would give 319 and is held at 320.
                y = AppData.ClampMin(view_.GetGameHeight() - carInfoFrame_ * 3, y);
            }

            int j = focusIndex_;
            Human chara = players_[j];
            Character driver = chara.driver_;
            Car drivingCar = chara.car_;
            int kph = chara.GetKPH();
            int maxKph = chara.GetMaxKPH();
            if (apdat_.sysSave_.ints[16] == 1)
            {
                kph = (int)(kph / 1);
                maxKph = (int)(maxKph / 1);
            }
            apdat_.resRace_.DrawSeb(g, 0, y, MODE_RESULT_FAME);
            int meterX = 201;
            int meterY = y + 11 + 24;
            apdat_.DrawDuraCircle(g, meterX, meterY, chara.car_.durability_, chara.car_.GetSpeck(0, true, true), 0.5f);
            // The car or driver icon is drawn at half scale in local coordinates around the dial
            // centre, and PopMatrix must pair with this push.
            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));

            int o = 0;
            // Option bit 16 is set unless the driver's aura type is 3, and the same rule is
            // applied to the next player's icon below.
            if (driver.useAuraType_ != 3)
            {
                o |= 16;
            }
            // A destroyed player is shown by the driver's portrait, 2 pixels lower, instead of the
            // car.
            if (chara.destroy_)
            {
                x = meterX;
                ty = meterY + 2;
                g.BeginLocalCoordination(ref x, ref ty);
                apdat_.DrawChara(g, x, ty, 4, 1, chara.GetDriver(), o);
                g.EndLocalCoordination();
            }
            else
            {
                x = meterX;
                ty = meterY;
                g.BeginLocalCoordination(ref x, ref ty);
                apdat_.DrawCar(g, x, ty, chara, chara.GetDirect(), o);
                g.EndLocalCoordination();
            }
            g.PopMatrix();
            // Durability 80, damage 2000 and spec 100 give (80000 − 2000) / 100 / 10 = 78.
            int durability = (chara.car_.durability_ * 1000 - (int)chara.damage_) / chara.car_.GetSpeck(0, true, true) / 10;
            apdat_.DrawNumImage(g, 104, string.Empty, durability, ":", meterX + 1, y + 13, 0, 2);
            // speed + 1 is split into three bands. Up to 6 segments count 5 kph each, up to 6 more
            // count 6 each, and the rest count 7 each with no cap. For kph 99: 100/5 → 6 segments
            // (70 left), 70/6 → 6 more (34 left), 34/7 → 4, giving 16.
            int speed = kph + 1;
            int meter = 0;
            int sho = 0;
            int waru = 5;
            while (sho < 3 && speed > 0)
            {
                if (sho == 2)
                {
                    meter += speed / waru;
                }
                else
                {
                    int tmp = AppData.ClampMax(speed / waru, 6);
                    meter += tmp;
                    speed -= tmp * waru;
                }
                sho++;
                waru++;
            }
            // The count is capped so it never passes the last frame of the segment sprite.
            meter = AppData.ClampMax(meter, apdat_.resRace_.seb[2].GetMaxFrame() - 1);
            // Switching the focused player snaps the meter to the new value. Otherwise it closes
            // half the gap each frame, at least one segment. For example 4 → 16 goes 10, 13, 14,
            // 15, 16.
            if (speedMeterPlayer_ != j)
            {
                speedMeter_ = meter;
                speedMeterPlayer_ = j;
            }
            else
            {
                if (speedMeter_ < meter)
                {
                    speedMeter_ += AppData.ClampMin((meter - speedMeter_) / 2, 1);
                }
                else if (speedMeter_ > meter)
                {
                    speedMeter_ += AppData.ClampMax((meter - speedMeter_) / 2, -1);
                }
            }
            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
            x = 6;
            ty = y + 11 - 6;
            g.BeginLocalCoordination(ref x, ref ty);
            // Each lit segment has its own sprite frame i, so the meter is drawn as frames 0 to
            // speedMeter_ − 1.
            for (int i = 0; i < speedMeter_; i++)
            {
                apdat_.resRace_.DrawSeb(g, x, ty, 2, i);
            }
            g.EndLocalCoordination();
            g.PopMatrix();
            // For USA users the speed is shown in mph, kph divided by 1.609, with the other unit
            // sprite frame.
            if (kairo.unity.util.Language.IsUSA())
            {
                apdat_.resRace_.DrawSeb(g, 67, y + 31, 25, 1);
                apdat_.DrawNumImage(g, 105, (int)(kph / 1.609f), 67, y + 23, 0, 4);
            }
            else
            {
                apdat_.resRace_.DrawSeb(g, 73, y + 30, 25, 0);
                apdat_.DrawNumImage(g, 105, kph, 67, y + 23, 0, 4);
            }
            apdat_.DrawNumImage(g, 103, chara.GetGear(), 86, y + 22, 0, 0);
            apdat_.resRace_.DrawSeb(g, 113, y + MODE_RESULT_FAME, 74);
            apdat_.DrawNumImage(g, 179, chara.acquireExpTotal_, 168, y + 28, 0, 4);

            // Buttons only respond while state_ is 2 and the player has neither finished nor been
            // destroyed.
            bool asButton = state_ == 2 && !chara.goal_ && !chara.destroy_;
            for (int btn = 0; btn < CTRLPANEL_BTN_POS.Length; btn++)
            {
                x = CTRLPANEL_BTN_POS[btn];
                ty = y + 45;
                bool enable = asButton;
                bool first = true;
                // While active, nitro and brake are always usable, KERS needs charge, and aura
                // needs no aura already running.
                if (asButton)
                {
                    if (btn == 0)
                    {
                        enable = true;
                    }
                    if (btn == 1)
                    {
                        enable = true;
                    }
                    if (btn == 2)
                    {
                        enable = chara.car_.kers_ > 0;
                    }
                    if (btn == 3)
                    {
                        enable = !chara.CheckAura();
                    }
                }
                if (btn == 2)
                {
                    // The KERS icon and label are only drawn when flag 1048576 is set; the other
                    // buttons always draw theirs.
                    first = apdat_.Check(1048576);
                }
                bool touch = view_.CheckTouch(30, btn);
                // The pressed sprite sits 4 frames after the normal one. An active KERS button
                // that isn't pressed uses the frame 8 after.
                int yy = touch ? 4 : 0;
                if (btn == 2 && chara.useKers_ && !touch)
                {
                    yy = 8;
                }
                short[] region = apdat_.resRace_.seb[28].GetBoundingRect(btn);
                apdat_.resRace_.DrawSeb(g, x, ty, 28, yy + btn);
                if (enable)
                {
                    // Disabled buttons get no touch region, so OnTouchEvent never sees component
                    // 30 for them.
                    GameView.AddTouch(g, 30, x + region[0], ty + region[1], region[2], region[3], btn);
                }
                int w = region[2];
                int z = region[3];
                // The highlight and greyed blend modes are each pushed once here and popped once
                // below, so the stack stays balanced whichever of them apply.
                if (touch)
                {
                    g.PushBlendMode(1, 255, 250, 200, 255);
                }
                if (!enable)
                {
                    g.PushBlendMode(3, 0);
                }
                // The label frame is two per button plus one when pressed, e.g. a pressed button 3
                // uses 7. An unpressed aura button with a level above 0 uses 7 + level instead.
                int smallIndex = btn * 2 + (touch ? 1 : 0);
                if (first)
                {
                    if (btn == 0)
                    {
                        int IMAGE_DX = 2;
                        int IMAGE_DY = 3;
                        int SPACE = 12;
                        int tankNum = drivingCar.GetNitroTankNum();
                        for (int i = 0; i < tankNum; i++)
                        {
                            // Tanks are spaced 12 apart and centred on the button. With w 40 and
                            // three tanks they land at x + 10, x + 22 and x + 34.
                            int x2 = x + IMAGE_DX + w / 2 - (tankNum - 1) * SPACE / 2 + i * SPACE;
                            int y2 = ty + IMAGE_DY;
                            apdat_.DrawCarNitroTank(g, x2, y2, drivingCar, drivingCar.nitro_, i, 0, frame_, 2);
                        }
                    }
                    if (btn == 1)
                    {
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                        if (touch)
                        {
                            g.PushBlendMode(0, 0);
                            apdat_.resRace_.DrawSebAnchor(g, x + w / 2 + 2, ty + 11, 66, 1, RaceForm.BOTTOM_INFO_BAR);
                            g.PopBlendMode();
                        }
                        else
                        {
                            apdat_.resRace_.DrawSebAnchor(g, x + w / 2 + 2, ty + 11, 66, 0, RaceForm.BOTTOM_INFO_BAR);
                        }
                        g.PopMatrix();
                    }
                    if (btn == 2)
                    {
                        apdat_.DrawCarKers(g, x + w / 2 - 1, ty + 11, drivingCar, drivingCar.kers_, chara.chargeKers_, RaceForm.BOTTOM_INFO_BAR, 0.5f, chara.useKers_ && !touch ? 2 : 0);
                    }
                    if (btn == 3 && driver.auraLevel_ != -1)
                    {
                        apdat_.resRace_.DrawSeb(g, x + w / 2, ty + MODE_RESULT_RIVAL, 67, driver.auraLevel_);
                        if (!touch && driver.auraLevel_ > 0)
                        {
                            smallIndex = 7 + driver.auraLevel_;
                        }
                    }
                }
                if (touch)
                {
                    g.PopBlendMode();
                }
                if (first)
                {
                    apdat_.resRace_.DrawSebAnchor(g, x + w / 2, ty + z - 2, 68, smallIndex, 66);
                }
                if (!enable)
                {
                    g.PopBlendMode();
                }
            }
            ty = y + 1;

            // Searches cyclically for the next player who isn't destroyed; with 4 players and
            // focus 2 it checks 3, 0, then 1. If none is found, the left switch button is neither
            // drawn nor touchable.
            int k = 1;
            int nextFocusIndex = -1;
            bool t;
            for (; k < players_.Length; k++)
            {
                if (!players_[(focusIndex_ + k) % players_.Length].destroy_)
                {
                    nextFocusIndex = (focusIndex_ + k) % players_.Length;
                    break;
                }
            }
            if (nextFocusIndex != -1)
            {
                driver = players_[nextFocusIndex].driver_;
                o = 0;
                if (driver.useAuraType_ != 3)
                {
                    o |= 16;
                }
                t = view_.CheckTouch(3, 196608);
                x = -22;
                apdat_.resRace_.DrawSeb(g, x, ty - 3, 26, 0);
                apdat_.DrawChara(g, x + 32, ty + 14, 0, 3, driver, o);
                short[] region = apdat_.resRace_.seb[26].GetBoundingRect(1);
                GameView.AddTouch(g, 3, x + region[0], ty - 3 + region[1], region[2], region[3], 196608, kairo.unity.surface.TouchOption.Create().Keys(33554432));
                // While pressed, the button sprite is drawn a second time with a white blend and
                // half render mode as a highlight.
                if (t)
                {
                    g.PushBlendMode(1, 255, 255, 255, 255);
                    g.PushRenderMode(1, 128, 128);
                    apdat_.resRace_.DrawSeb(g, x, ty - 3, 26, 0);
                    g.PopRenderMode();
                    g.PopBlendMode();
                }
            }
            t = view_.CheckTouch(3, 196609);
            // The right-hand button is always drawn and registered, 28 pixels in from the right
            // edge.
            x = view_.GetGameWidth() - 50 + 22;
            apdat_.resRace_.DrawSeb(g, x, ty - 3, 26, 1);
            apdat_.resRace_.DrawSeb(g, x + 9, ty, 27, 0);
            short[] region2 = apdat_.resRace_.seb[26].GetBoundingRect(0);
            GameView.AddTouch(g, 3, x + region2[0], ty - 3 + region2[1], region2[2], region2[3], 196609, kairo.unity.surface.TouchOption.Create().Keys(33554432));
            if (t)
            {
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushRenderMode(1, 128, 128);
                apdat_.resRace_.DrawSeb(g, x, ty - 3, 26, 1);
                g.PopRenderMode();
                g.PopBlendMode();
            }
        }

        /// <summary>
        /// Only delegates to the base class.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Places num casket boxes at random distances along the course. It keeps drawing positions
        /// until enough are accepted, and rejected draws don't count toward num. Nothing happens
        /// when num is zero or less.
        /// </summary>
        public void MakeCasket(int num = 1)
        {
            if (num <= 0)
            {
                return;
            }
            Vector3D left1 = null;
            Vector3D right1 = null;
            Vector3D left2 = null;
            Vector3D right2 = null;
            float x = 0;
            float y = 0;
            float tx = 1;
            int r = 0;
            // r is the summed length of every checkpoint segment after the first, which is the
            // span of distances a box can be drawn from.
            for (int i = 1; i < apdat_.mapRace_.checkPoints_.Length; i++)
            {
                r += (int)apdat_.mapRace_.checkPoints_[i].dist_;
            }
            // Boxes closer than d/2 to an existing one are rejected. For example, r 6000 and num 3
            // give d 1000, so a spacing of 500.
            int d = r / num / 2;
            while (num > 0)
            {
                int p = (int)apdat_.mapRace_.checkPoints_[0].dist_ + Util.Random(r);
                int ni = -1;
                for (int i = 1; i < apdat_.mapRace_.checkPoints_.Length; i++)
                {
                    CheckPoint c = apdat_.mapRace_.checkPoints_[i];
                    // Finds the segment whose range [untilDist_, untilDist_ + dist_) holds p. A
                    // distance matching no segment is simply drawn again.
                    if (c.untilDist_ <= p && p < c.untilDist_ + c.dist_)
                    {
                        ni = i;
                        break;
                    }
                }
                if (ni == -1)
                {
                    continue;
                }
                // t is the lateral position in percent: 0 lies on the inside edge and 100 on the
                // outside edge.
                int t = -25 + Util.Random(151);
                CheckPoint c1 = apdat_.mapRace_.checkPoints_[(ni - 1 + apdat_.mapRace_.checkPoints_.Length) % apdat_.mapRace_.checkPoints_.Length];
                CheckPoint c2 = apdat_.mapRace_.checkPoints_[ni];
                CheckPoint c3 = apdat_.mapRace_.checkPoints_[(ni + 1) % apdat_.mapRace_.checkPoints_.Length];
                // On a straight, the segment's boundary lines from the neighbouring checkpoints
                // are intersected with the inside and outside edges. The point is then blended
                // along the segment by progress and across it by t.
                if (apdat_.mapRace_.course_[ni].GetNodeType() == 0)
                {
                    StraightNode sn = (StraightNode)apdat_.mapRace_.course_[ni];
                    left1 = KairoMath.GetCrossLine(c1.arcPos_, c1.arcPos_ + c1.arcVec2_, sn.inside_[0], sn.inside_[1]);
                    right1 = KairoMath.GetCrossLine(c3.arcPos_, c3.arcPos_ + c3.arcVec1_, sn.inside_[0], sn.inside_[1]);
                    left2 = KairoMath.GetCrossLine(c1.arcPos_, c1.arcPos_ + c1.arcVec2_, sn.outside_[0], sn.outside_[1]);
                    right2 = KairoMath.GetCrossLine(c3.arcPos_, c3.arcPos_ + c3.arcVec1_, sn.outside_[0], sn.outside_[1]);
                    float tmp = Graph.Easing(0, 1, c2.dist_, p - c2.untilDist_, 0);
                    float xi1 = left1.GetX() + (right1.GetX() - left1.GetX()) * tmp;
                    float zi1 = left1.GetZ() + (right1.GetZ() - left1.GetZ()) * tmp;
                    float xi2 = left2.GetX() + (right2.GetX() - left2.GetX()) * tmp;
                    float zi2 = left2.GetZ() + (right2.GetZ() - left2.GetZ()) * tmp;
                    x = xi1 + (xi2 - xi1) * t / 100;
                    y = zi1 + (zi2 - zi1) * t / 100;
                } 
                else 
                {
                    // On a corner, arcVec1_ is rotated by the share of arcAngle_ reached at p. It
                    // is then scaled by a width blended from the neighbouring straights times
                    // t/100, and offset from the arc centre.
                    CornerNode cn = (CornerNode)apdat_.mapRace_.course_[ni];
                    float w1 = ((StraightNode)apdat_.mapRace_.course_[(ni - 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length]).width_;
                    float w2 = ((StraightNode)apdat_.mapRace_.course_[(ni + 1 + apdat_.mapRace_.course_.Length) % apdat_.mapRace_.course_.Length]).width_;
                    float f = Math.Abs((w1 * 2 + w2 * 2) * 3.14f * c2.arcAngle_ / 360 / 2);
                    tx = f / c2.dist_;
                    float tmp = Graph.Easing(0, c2.arcAngle_, c2.dist_, p - c2.untilDist_, 0);
                    Matrix mat = Matrix.RotateTemporary(tmp, 0, 0);
                    float tx2 = c2.arcVec1_.GetX();
                    float ty = c2.arcVec1_.GetZ();
                    mat.MapPoints(ref tx2, ref ty);
                    float tx3 = Graph.Easing(w1, w2, c2.dist_, p - c2.untilDist_, 0);
                    tx3 = tx3 * t / 100;
                    x = c2.arcPos_.GetX() + tx2 * tx3;
                    y = c2.arcPos_.GetZ() + ty * tx3;
                }
                bool conflict = false;
                // Spacing is checked by course distance, not by world position.
                foreach (var j in caskets_)
                {
                    if (Math.Abs(j.position_ - p) < d / 2)
                    {
                        conflict = true;
                        break;
                    }
                }
                if (conflict)
                {
                    continue;
                }
                CasketBox box = new CasketBox();
                box.position_ = p;
                // Every box is created at a fixed height of 60 and starts in state 0, the only
                // state OnTouchCamera can pick up.
                box.pos_.Set(x, y, (int)(100 * 0.6f));
                box.ChangeState(0);
                caskets_.Add(box);
                num--;
            }
        }

        /// <summary>
        /// Draws the retry strip. A useFrame of −1 gives the interactive button with its price,
        /// balloon and touch region. Any other value plays the animation of medals being spent,
        /// with no touch region.
        /// </summary>
        private void DrawRetryButton(Graphics g, int x, int y, int useFrame = -1)
        {
            int nx = x;
            int ny = y;
            g.SetColor(0, 0, 0, 128);
            g.FillRect(0, y - 25, view_.GetGameWidth(), 50);
            // Highlighting only applies to the interactive button, when touch 1310720 is pressed.
            bool re = useFrame == -1 && view_.CheckTouch(3, 1310720);
            if (re)
            {
                g.PushBlendMode(1, 255, 255, 255, 128);
            }
            g.PushMatrix(Matrix.Scale(0.5f, 0.5f));
            apdat_.resRace_.DrawSeb(g, nx, ny - 1, 61, re ? 0 : loopCounter_ / 3 % 6);
            g.PopMatrix();

            for (int i = 0; i < players_.Length; i++)
            {
                // Player icons are 8 apart and centred on x, so with three players they sit at x −
                // 8, x and x + 8.
                int ix = x - (players_.Length - 1) * 8 / 2 + i * 8;
                int iy = y - 2;
                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
                apdat_.DrawChara(g, ix, iy, 0, 0, players_[i].GetDriver());
                g.PopMatrix();
            }
            g.PushMatrix(Matrix.Scale(0.67f, 0.67f));
            int useMedal = apdat_.GetRetryCost();
            if (useFrame == -1)
            {
                apdat_.resCom_.DrawSeb(g, nx - 12, ny - 1, 91, 0);
                // The price uses image set 24 when the player holds enough medals and 25 when not.
                apdat_.DrawNumImage(g, apdat_.GetMedal() >= useMedal ? 24 : 25, useMedal, nx + 1, ny - 1 + 3, 0, 0);
            }
            else
            {
                // The static medal stays until the last coin starts to rise. For example, a cost
                // of 30 keeps it while useFrame is below 4.
                if (useFrame < ((apdat_.GetRetryCost() / 10) - 1) * 2)
                {
                    apdat_.resCom_.DrawSeb(g, nx - 12, ny - 1, 91, 0);
                }
                // Each 10 medals of cost is one coin. Coin i starts at useFrame 2i − 1 and rises
                // 50 pixels over 16 frames, fading over the last three of them.
                for (int i = 0; i < useMedal / 10; i++)
                {
                    int uf = useFrame - i * 2 + 1;
                    int max = 16;
                    if (0 <= uf && uf < max)
                    {
                        int a = Graph.Easing(255, 0, 3, uf - (max - 3), 0);
                        if (a != 255)
                        {
                            g.PushRenderMode(1, a, 255 - a);
                        }
                        apdat_.resCom_.DrawSeb(g, nx - 12, (int)(ny - 1 - Util.Easing2(0, 50, max, uf, 80)), 91, 0);
                        if (a != 255)
                        {
                            g.PopRenderMode();
                        }
                    }
                }
            }
            g.PopMatrix();
            if (re)
            {
                g.PopBlendMode();
            }
            if (useFrame == -1)
            {
                Balloon b = new Balloon(LT("やり直す？"), unchecked((int)0xFF0C45FB));
                // The balloon bobs by one pixel every 4 frames of loopCounter_.
                b.Draw(g, x, ny - 18 - (int)(loopCounter_ / 4 % 2));
            }
            int hte = 20;
            if (useFrame == -1)
            {
                // The 40 by 40 region around the button sends component 45, which OnTouchEvent
                // handles as the retry request.
                GameView.AddTouch(g, 45, nx - hte, ny - hte, hte * 2, hte * 2, 1310720, kairo.unity.surface.TouchOption.Create(4));
            }
            apdat_.DrawTopBar(g, Active(), -1, 1);
        }

        /// <summary>
        /// Snapshots state a retry must undo into queues: global counters in 0, group members in 1,
        /// player cars in 2, audiences in 3 and the race record in 4. restore dequeues the same
        /// order, so any field added here must be added there in the same place with the same type.
        /// </summary>
        public void backup()
        {
            backups_ = new Queue<object>[10];
            for (int i = 0; i < backups_.Length; i++)
            {
                backups_[i] = new Queue<object>();
            }
            Queue<object> q = backups_[0];
            q.Enqueue(apdat_.popupMessages_.Size());
            q.Enqueue(apdat_.popupScriptBuffer_.Size());
            q.Enqueue(apdat_.audienceGifts_.Count);
            q.Enqueue(apdat_.save_.lngs[0]);
            q.Enqueue(apdat_.save_.lngs[2]);
            q.Enqueue(apdat_.GetPoint());
            q.Enqueue(apdat_.GetFuel());
            q.Enqueue(apdat_.GetNitro());
            q = backups_[1];
            Character[] characters = apdat_.GetGroupMembers();
            foreach (var i in characters)
            {
                q.Enqueue(i.exp_);
                q.Enqueue(i.level_);
                q.Enqueue(i.prizeTotal_);
                q.Enqueue(i.energy_);
                q.Enqueue(i.auraLevel_);
                q.Enqueue(Util.ArrayCopy(i.status_));
                q.Enqueue(Util.ArrayCopy(i.lastPutSkillTime_));
            }
            q = backups_[2];
            foreach (var i in playerCars_)
            {
                q.Enqueue(i.state_);
                q.Enqueue(i.level_);
                q.Enqueue(i.exp_);
                q.Enqueue(i.durability_);
                q.Enqueue(i.analyzeData_);
                q.Enqueue(i.nitro_);
                q.Enqueue(i.kers_);
                q.Enqueue(Util.ArrayCopy(i.speck_));
                q.Enqueue(Util.ArrayCopy(i.driveBonus_));
            }
            q = backups_[3];
            for (int i = 0; i < audiences_.Size(); i++)
            {
                // Audience ids below 1000 index characters, and ids of 1000 or more index sponsors
                // after subtracting 1000.
                int id = ((java.lang.JInteger)audiences_.ElementAt(i)).IntValue();
                if (id < 1000)
                {
                    Character c = apdat_.characters_[id];
                    q.Enqueue(c.fanGauge_);
                    q.Enqueue(c.fans_);
                }
                else
                {
                    SponsorData s = apdat_.sponsorData_[id - 1000];
                    q.Enqueue(s.attention_);
                    q.Enqueue(s.satisfaction_);
                }
            }
            q = backups_[4];
            q.Enqueue(entry_.record_.progress_);
            q.Enqueue(Util.ArrayCopy(entry_.record_.temas_));

            // Event counters are kept so restore can tell which events fired after this point.
            backupEventNum_ = Util.ArrayCopy(apdat_.eventNum_);
        }

        /// <summary>
        /// Rolls state back to the last backup. Each Dequeue unboxes to the type backup stored, and
        /// a mismatch throws InvalidCastException. The group members, playerCars_ and audiences_
        /// must match what they were at backup in number and order; otherwise values land on the
        /// wrong objects or an empty queue throws.
        /// </summary>
        private void restore()
        {
            Queue<object> q = backups_[0];
            apdat_.popupMessages_.SetSize((int)q.Dequeue());
            apdat_.popupScriptBuffer_.SetSize((int)q.Dequeue());
            int acs = (int)q.Dequeue();
            // Gifts added since the backup are dropped from the end until the saved count is
            // reached.
            while (apdat_.audienceGifts_.Count > acs)
            {
                apdat_.audienceGifts_.RemoveAt(apdat_.audienceGifts_.Count - 1);
            }
            apdat_.save_.lngs[0] = (long)q.Dequeue();
            apdat_.save_.lngs[2] = (long)q.Dequeue();
            // Points, fuel and nitro are restored through their Add methods by applying the
            // difference. For example, 1200 now and 1000 saved gives AddPoint(−200).
            apdat_.AddPoint((int)q.Dequeue() - apdat_.GetPoint());
            apdat_.AddFuel((int)q.Dequeue() - apdat_.GetFuel());
            apdat_.AddNitro((int)q.Dequeue() - apdat_.GetNitro(), true);
            q = backups_[1];
            Character[] characters = apdat_.GetGroupMembers();
            foreach (var i in characters)
            {
                i.exp_ = (int)q.Dequeue();
                i.level_ = (int)q.Dequeue();
                i.prizeTotal_ = (int)q.Dequeue();
                i.energy_ = (int)q.Dequeue();
                i.auraLevel_ = (int)q.Dequeue();
                i.status_ = (int[])q.Dequeue();
                i.lastPutSkillTime_ = (long[])q.Dequeue();
            }
            q = backups_[2];
            foreach (var i in playerCars_)
            {
                // Car state goes through ChangeState rather than a field write, so the car's
                // state-change handling runs.
                i.ChangeState((int)q.Dequeue());
                i.level_ = (int)q.Dequeue();
                i.exp_ = (int)q.Dequeue();
                i.durability_ = (int)q.Dequeue();
                i.analyzeData_ = (int)q.Dequeue();
                i.nitro_ = (int)q.Dequeue();
                i.kers_ = (int)q.Dequeue();
                i.speck_ = (int[])q.Dequeue();
                i.driveBonus_ = (int[])q.Dequeue();
            }

            q = backups_[3];
            for (int i = 0; i < audiences_.Size(); i++)
            {
                int id = ((java.lang.JInteger)audiences_.ElementAt(i)).IntValue();
                if (id < 1000)
                {
                    Character c = apdat_.characters_[id];
                    c.fanGauge_ = (int)q.Dequeue();
                    c.fans_ = (int)q.Dequeue();
                }
                else
                {
                    SponsorData s = apdat_.sponsorData_[id - 1000];
                    s.attention_ = (int)q.Dequeue();
                    s.satisfaction_ = (int)q.Dequeue();
                }
            }
            q = backups_[4];
            entry_.record_.progress_ = (int)q.Dequeue();
            entry_.record_.temas_ = (int[][])q.Dequeue();

            // For each event whose counter changed since backup, pending delayed events running
            // that event's script are removed. The loop walks backwards so RemoveAt doesn't skip
            // the next entry.
            for (int i = 0; i < backupEventNum_.Length; i++)
            {
                if (backupEventNum_[i] == apdat_.eventNum_[i])
                {
                    continue;
                }
                for (int j = apdat_.delayEvents_.Count - 1; j >= 0; j -= 1)
                {
                    DelayEvent de = apdat_.delayEvents_.ElementAt(j);
                    if (apdat_.GetDelayScript(de.delayId_) == apdat_.eventData_[i].execsScript_)
                    {
                        apdat_.delayEvents_.RemoveAt(j);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null instead of throwing when focusIndex_ falls outside players_.
        /// </summary>
        public Human GetFocusCar()
        {
            if (focusIndex_ < 0 || players_.Length <= focusIndex_) {
                return null;
            }
            return players_[focusIndex_];
        }
    }
}
