/*
 * Draws one frame of the main map screen and handles the form's state switches. DrawMain first
 * copies the offscreen game image into the view. It then layers world-anchored overlays (eggs from
 * buildings of chip model 249, energy gauges, car status plates), the HUD, build-drag guides, the
 * league panel, popups, factory info, a state-dependent hint bar at the bottom, and the fades used
 * in states 5 and 0. World positions become screen positions by adding VIEW_X - camX_ or VIEW_Y -
 * camY_ and scaling by scale_ percent. ChangeState resets per-state counters and refreshes soft
 * labels through SetStateSoftLabel, and Finish releases the frame's resources unless the form is
 * in state 4.
 */
using System;
using UnityEngine;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.form;
using game.multiplay;
using main;
using game;
using game.ui;
using game.map;
using data;
using kairo.unity.surface;
using java.lang;
using java.util;
using kairo.unity.graphics;
using kairo.unity;
using java;
using kfw.bsp;
using kairo.unity.graph;
using Graphics = kairo.unity.ui.Graphics;

namespace form
{
    public partial class GameForm : MyFormBase, JRunnable
    {
        private void DrawMain(Graphics g)
        {
            // Z-sorted objects held by AppData are cleared before anything is drawn, so each frame
            // starts from an empty set.
            apdat_.ClearZSortObjects();
            errLine_ = 4;
            // Everything drawn after this blit sits on top of the offscreen game image, so moving
            // a later draw above this line would hide it.
            g.DrawScaledImage(offGameScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());
            //鶏舎の卵の出力
            foreach (var cell in apdat_.mapFactory_.modelBuildings_[249])
            {
                // Each hen in a building of model 249 keeps a list of laid eggs, and every egg is
                // placed at its own offset from the building's map chip.
                foreach (var leg in cell.hen_.layEggs_)
                {
                    // Screen X is computed in floats: chip draw X plus egg offset, shifted by
                    // VIEW_X - camX_, then scaled by scale_ percent. Example: drawX 100, x_ 5,
                    // VIEW_X 0, camX_ 40, scale_ 150 gives (100 + 5 - 40) * 150 / 100 = 97.5.
                    var x = (cell.mapchip_.GetDrawX() + leg.x_ + (VIEW_X - camX_)) * scale_ / 100.0f;
                    // Eggs in state 0 get a shadow and a half-size icon raised by their height h_.
                    // Any other state draws a full-size icon 6 units up plus animation 83.
                    if (leg.state_ == 0)
                    {
                        var y = (cell.mapchip_.GetDrawY() + leg.y_ + (VIEW_Y - camY_)) * scale_ / 100.0f;
                        // The 0.5 scale stays pushed for both the shadow and the icon. It must be
                        // popped before the next egg, or every later draw inherits it.
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
                        g.SetColor(0, 0, 0, 128);
                        // The shadow is a 4 by 1 black bar at alpha 128, centred on x at the egg's
                        // ground point.
                        g.FillRect(x - 2, y, 4, 1);
                        // Y is recomputed with h_ subtracted, so the icon floats h_ units above
                        // its shadow.
                        y = (cell.mapchip_.GetDrawY() + leg.y_ - leg.h_ + (VIEW_Y - camY_)) * scale_ / 100.0f;
                        apdat_.DrawIcon(g, x - 4, y - 8, apdat_.itemData_[leg.egg_]);
                        g.PopMatrix();
                    }
                    else
                    {
                        var y = (cell.mapchip_.GetDrawY() + leg.y_ - 6 + (VIEW_Y - camY_)) * scale_ / 100.0f;
                        apdat_.DrawIcon(g, x - 8, y - 8, apdat_.itemData_[leg.egg_]);
                        // Animation 83 is drawn only while frame_ is below the sprite's max frame
                        // count. Once frame_ reaches it, the effect is gone and only the icon
                        // remains.
                        if (leg.frame_ < apdat_.resCom_.seb[83].GetMaxFrame())
                        {
                            apdat_.resCom_.DrawSeb(g, x, y, 83, leg.frame_);
                        }
                    }
                }
            }

            // Gauges appear only for members of humans_[0] whose character passes Check(12L) and
            // has less than max energy. A character at full energy shows nothing.
            for (int i = 0; i < apdat_.humans_[0].Size(); i++)
            {
                Human h = (Human)apdat_.humans_[0].ElementAt(i);
                data.Character cr = h.GetCharacter();
                if (cr.Check(12L) && cr.energy_ < cr.GetEnergyMax())
                {
                    // The int cast covers only the shifted world position; scale_ / 100 is then
                    // applied in integer math and truncates. Example: 250 at scale_ 150 gives 375,
                    // and 251 gives 376.
                    int x = (int)(h.x_ + (VIEW_X - camX_)) * scale_ / 100;
                    int y = (int)(h.y_ + (VIEW_Y - camY_)) * scale_ / 100;

                    // The gauge is placed at the anchor plus 20 minus 45 scaled units, so at
                    // scale_ 100 it sits 25 units above the human. Its own size is 0.5 times
                    // scale_ percent.
                    apdat_.DrawEnergyGauge(g, x, y + 20 - 45 * scale_ / 100, cr.energy_, cr.GetEnergyMax(), 0.5f * scale_ / 100);
                }
            }
            //車両状態の表示
            for (int i = 0; i < apdat_.humans_[1].Size(); i++)
            {
                Human h = (Human)apdat_.humans_[1].ElementAt(i);
                // A belong_ of -1 means the human has no group, so there is no car to report and
                // groups_ is not indexed with -1.
                if (h.belong_ == -1)
                {
                    continue;
                }
                Group gp = apdat_.groups_[h.belong_];
                Car car = gp.car_;
                //表示条件
                //店員が担当してる　開発車　販売中
                bool b = car.IsDevelop() || car.state_ == 2;
                // Plates are shown only for cars that report IsDevelop() or have state_ 2.
                if (b)
                {
                    // The plate is anchored 12 units left of and 45 units above the human, then
                    // converted to screen space like the other overlays.
                    int x = (int)(h.x_ - 2 - 10 + (VIEW_X - camX_)) * scale_ / 100;
                    int y = (int)(h.y_ - 1 - 44 + (VIEW_Y - camY_)) * scale_ / 100;
                    // The scale matrix and the local coordinate frame opened here are closed in
                    // reverse order at the end of this block. x and y are passed by ref, so the
                    // values used below are whatever BeginLocalCoordination leaves in them.
                    g.PushMatrix(Matrix.ScaleTemporary(scale_ / 100.0f, scale_ / 100.0f, 0, 0));
                    g.BeginLocalCoordination(ref x, ref y);
                    apdat_.resGame_.DrawSeb(g, x, y, 34);
                    // sx and sy mark the plate's top-left corner, 28 left and 56 up from the
                    // sprite 34 anchor. The three stat rows sit 12 units apart below it.
                    int sx = x - 28;
                    int sy = y - 56;
                    // showCarStatus_ caches three GetSpeck values (kinds 1, 2 and 3) per group id,
                    // filling each slot lazily while it holds 0. A cached value is kept until
                    // something else resets the slot to 0, and a speck that really is 0 is fetched
                    // again every frame.
                    if (showCarStatus_[gp.id_][0] == 0)
                    {
                        showCarStatus_[gp.id_][0] = gp.car_.GetSpeck(1, true, true);
                    }
                    if (showCarStatus_[gp.id_][1] == 0)
                    {
                        showCarStatus_[gp.id_][1] = gp.car_.GetSpeck(2, true, true);
                    }
                    if (showCarStatus_[gp.id_][2] == 0)
                    {
                        showCarStatus_[gp.id_][2] = gp.car_.GetSpeck(3, true, true);
                    }
                    apdat_.DrawNumImage(g, 57, showCarStatus_[gp.id_][0], sx + 41, sy + 2, 0, 4);
                    apdat_.DrawNumImage(g, 57, showCarStatus_[gp.id_][1], sx + 41, sy + 2 + 12, 0, 4);
                    apdat_.DrawNumImage(g, 57, showCarStatus_[gp.id_][2], sx + 41, sy + 2 + 12 * 2, 0, 4);
                    // Each row may carry a change marker: negative deltas use number image 25,
                    // positive ones use 24, and zero draws nothing. The magnitude is printed via
                    // JMath.Abs.
                    for (int j = 0; j < showCarStatusAdd_[gp.id_].Length; j++)
                    {
                        int num = -1;
                        if (showCarStatusAdd_[gp.id_][j] < 0)
                        {
                            num = 25;
                        }
                        else if (showCarStatusAdd_[gp.id_][j] > 0)
                        {
                            num = 24;
                        }
                        if (num == -1)
                        {
                            continue;
                        }
                        // The marker slides from 0 to 4 units right over 5 steps of that row's
                        // showCarStatusFrame_ counter, through Graph.Easing.
                        apdat_.DrawNumImage(g, num, ";", JMath.Abs(showCarStatusAdd_[gp.id_][j]), "", sx + 39 + Graph.Easing(0, 4,
                         5, showCarStatusFrame_[gp.id_][j], 80), sy + 2 + 12 * j - 1, 0, 0);
                    }
                    g.EndLocalCoordination();
                    g.PopMatrix();
                }
            }

            // The top bar, resource boxes and active-item timers are all skipped while isSharing()
            // is true.
            if (!isSharing())
            {
                DrawTopBar(g);
                //燃料の表示
                int x = VIEW_Y + 1;
                // x serves as the vertical row cursor here: it starts just below VIEW_Y and grows
                // by 15 per box and 16 per item. Two boxes are shown normally, and three when
                // apdat_ flag bit 26 is set.
                int wall = 2;
                if (apdat_.Check(1 << 26))
                {
                    wall = 3;
                }
                for (int i = 0; i < wall; i++)
                {
                    int b = 87;
                    int X = VIEW_X + VIEW_W - 1; ;
                    int valuePresent = 0, valueMax = 0;
                    int strindex = 0;
                    int num = 0;
                    // Row 0 shows displayValue_[1] against GetFuelMax, row 1 shows
                    // displayValue_[2] against GetNitroMax, and row 2 shows displayValue_[3]
                    // against GetGrainMax. All three rows test flag 512 for the highlight.
                    if (i == 0)
                    {
                        valuePresent = displayValue_[1];
                        valueMax = apdat_.GetFuelMax();
                        strindex = 206;
                        num = 512;
                    }
                    if (i == 1)
                    {
                        valuePresent = displayValue_[2];
                        valueMax = apdat_.GetNitroMax();
                        strindex = 207;
                        num = 512;
                    }
                    if (i == 2)
                    {
                        valuePresent = displayValue_[3];
                        valueMax = apdat_.GetGrainMax();
                        strindex = 250;
                        num = 512;
                    }
                    // The highlight argument is true only while this form is active, flag 512 is
                    // set, and the shown value is below its max.
                    apdat_.DrawFuelNitroBox(g, X, x, b, valuePresent, valueMax, strindex, this.Active() && apdat_.Check(num) && valuePresent < valueMax, 4);
                    x += 15;
                }

                // Active items run from last to first. Item i is drawn at VIEW_X + VIEW_W - 17 -
                // 17*i while x moves down 16 per drawn item, so the last item takes the first row
                // and the leftmost column.
                for (int i = apdat_.usingItems_.Count - 1; i >= 0; i--)
                {
                    // Each entry holds the item id in [0], a start time in ms in [1] and a
                    // duration in ms in [2].
                    long[] time = apdat_.usingItems_[i];
                    data.ItemData item = apdat_.itemData_[(int)time[0]];
                    int X = VIEW_X + VIEW_W - 17 - i * 17;
                    apdat_.DrawIcon(g, X, x, item, true);
                    g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
                    // Remaining time is duration minus elapsed, floored at 0. Example: start
                    // 10000, duration 60000, now 40000 gives 30000.
                    long n = AppData.ClampMin(time[2] - (AppData.GetTimeMillis() - time[1]), 0);
                    apdat_.DrawTimeDigital(g, X + 8, x + 13, n, 2);
                    g.PopMatrix();
                    x += 16;
                }
            }

            // The origin is reset and drawing is clipped to the view, so the build guides stay
            // inside the map area.
            g.SetOrigin(0, 0);
            //ビューのクリップ
            g.SetClip(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
            if (state_ == 6 || state_ == 7 || state_ == 9 || state_ == 8)
            {
                // The guides show only while touch area 17 holds the first touch, a drag is active
                // and isBuildTrack_ is false. touchBuildDragFrame_ counts the frames of that drag.
                if (view_.CheckFirstTouch(17) && !isBuildTrack_ && touchBuildDrag_)
                {
                    touchBuildDragFrame_++;
                    int alpha = 255;
                    // The guides stay fully opaque for 20 frames, then ease from 255 to 0 over the
                    // next 20. Once alpha reaches 0, only the edge indicators below are drawn.
                    if (touchBuildDragFrame_ > 20)
                    {
                        alpha = Graph.Easing(255, 0, 20, touchBuildDragFrame_ - 20, 0);
                    }
                    if (alpha > 0)
                    {
                        g.SetRenderMode(1, alpha);
                        // The cell's isometric point is the fallback. Inside the map data range it
                        // is replaced by the actual draw position of the cell's first chip.
                        int[] v = GetCurCellLocation();
                        int mapX = v[0];
                        int mapY = v[1];
                        var p = apdat_.GetIsometric(mapX, mapY);
                        if (apdat_.mapFactory_.CheckDataRange(mapX, mapY))
                        {
                            p[0] = apdat_.mapFactory_.mapchips_[mapY][mapX][0].GetDrawX();
                            p[1] = apdat_.mapFactory_.mapchips_[mapY][mapX][0].GetDrawY();
                        }
                        // Adding 30 and 15 moves to the tile centre. The four frames of sprite 58
                        // are then placed 60 across and 30 up or down from it, one per diagonal.
                        int x = VIEW_X + (p[0] + 30 - camX_) * scale_ / 100;
                        int y = VIEW_Y + (p[1] + 15 - camY_) * scale_ / 100;
                        apdat_.resGame_.DrawSeb(g, x + 60, y - 30, 58, 0);
                        apdat_.resGame_.DrawSeb(g, x + 60, y + 30, 58, 1);
                        apdat_.resGame_.DrawSeb(g, x - 60, y + 30, 58, 2);
                        apdat_.resGame_.DrawSeb(g, x - 60 - 2, y - 30 - 7, 58, 3);
                        g.SetRenderMode();
                    }
                    // Edge indicators: when the last touch is within 24 units of the top, right,
                    // bottom or left edge of the view, band 56 and arrow 57 are drawn on that
                    // side, with frames 0 to 3 in that order. ah leaves out the bottom 18 units of
                    // the view.
                    int ax = view_.lastTouchX;
                    int ay = view_.lastTouchY;
                    int aw = VIEW_W;
                    int ah = VIEW_H - 18;
                    if (ay < VIEW_Y + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[56], 0, aw, -1);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + aw / 2, VIEW_Y, 57, 0);
                    }
                    if (ax > VIEW_X + aw - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X + aw, VIEW_Y, apdat_.resGame_.seb[56], 1, -1, ah);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + aw, VIEW_Y + ah / 2, 57, 1);
                    }
                    if (ay > VIEW_Y + ah - 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y + ah, apdat_.resGame_.seb[56], 2, aw, -1);
                        apdat_.resGame_.DrawSeb(g, VIEW_X + aw / 2, VIEW_Y + ah, 57, 2);
                    }
                    if (ax < VIEW_X + 24)
                    {
                        apdat_.DrawSebScale(g, VIEW_X, VIEW_Y, apdat_.resGame_.seb[56], 3, -1, ah);
                        apdat_.resGame_.DrawSeb(g, VIEW_X, VIEW_Y + ah / 2, 57, 3);
                    }

                }
            }
            g.ClearClip();
            //リーグ
            if (apdat_.Check(1 << 12) && state_ != 0) {
            	int x = VIEW_Y;
            	BattleLog log = apdat_.GetMatchChallenger();
            	// Sprite 105 uses frame 1 when a challenger log exists and frame 0 when it does
            	// not. The same check widens the touch area to 100 instead of 50.
            	int num = (log != null) ? 1 : 0;
            	bool atktouchon = view_.CheckTouch(43);
            	
            	// While touch 43 is held, the panel is drawn under a pushed blend mode. The
            	// matching pop below tests the same flag, so the two must stay together.
            	if(atktouchon){
            		g.PushBlendMode(1, 255, 255, 255, 128);
            	}
            	
            	apdat_.resGame_.DrawSeb(g, 0, x, 105, num);
                apdat_.resCom_.DrawSeb(g, 1, x, 135);
                apdat_.DrawNumImage(g, 136, apdat_.GetLeaguePoint(), 20, x + 2, 0, 0);
                // vsTime_ restarts at -10 whenever the challenger's friend id changes, with -1
                // standing for no challenger, and then rises by one per frame. The speech bubble
                // shows for vsTime_ 0 to 59, so it appears 10 frames after a new challenger and
                // lasts 60 frames.
                int vsid = log != null ? log.vsFriendid_ : -1;
                if(this.vsFriendId_ != vsid){
                	this.vsFriendId_ = vsid;
                	this.vsTime_ = -10; 
                }
                vsTime_++;
                if (log != null) {
                	int lx = 85, ly = x + 14;
                	// The owner drawing is clipped to a 240 by 12 strip just under the panel's top
                	// row.
                	g.PushClip(0,x+1,240, 12);
                    apdat_.DrawOwner(g, lx, ly,0,2, log.team_.owner_);
                    
                    g.PopClip();
                    if(0 <= vsTime_ && vsTime_ < 60){
                    	apdat_.DrawFukidashi(g,lx,ly-11, 40, vsTime_, 1);
                    }
                }
                
                if(atktouchon){
                	g.PopBlendMode();
                }
                
                if (apdat_.IsTouchGuideVisible(14)
                    &&apdat_.IsTopForm(this))
                {
                    // The guide hand alternates between x 95 and x 94 every 10 ticks of
                    // loopCounter_.
                    apdat_.resCom_.DrawSeb(g, 95 - ((loopCounter_ / 10)) % 2, x + 5, 113, 0);
                }
                bool bnew = false;
                // Scans every match log list and stops at the first entry still flagged new_. One
                // such entry is enough to show the new badge.
                for (int i = 0; i < apdat_.matchLog_.Length; i++)
                {
                    for (int j = 0; j < apdat_.matchLog_[i].Count; j++)
                    {
                        if (apdat_.matchLog_[i][j].new_)
                        {
                            bnew = true;
                            break;
                        }
                    }
                    if (bnew)
                    {
                        break;
                    }
                }
                if (bnew)
                {
                    apdat_.DrawNew(g, 37, x - 1, 0, 0.67f);
                }

                // Registers touch area 43 at the panel's position for this frame; CheckTouch(43)
                // above reads it. Its width follows the challenger check.
                surface.GameView.AddTouch(g, 43, 0,
                    x,
                    log != null ? 100 : 50,
                    14, 1310720, TouchOption.Create(4).Margin(10, 10, 10, 10));
            }

            // Popup messages appear only while this form is on top and only in states 1 and 6 to
            // 9. They are clipped so they stop 20 units above the screen bottom.
            if (apdat_.IsTopForm(this))
            {
                if (state_ == 1 || state_ == 6 || state_ == 7
				    || state_ == 8 || state_ == 9)
                {
                    int posY = view_.GetGameHeight() - 20;
                    g.SetClip(VIEW_X, VIEW_Y, VIEW_W, posY - VIEW_Y);
                    apdat_.DrawPopupMessage(g, posY);
                    apdat_.DrawPopupMessage(g, posY, true);
                    g.ClearClip();
                }

            }
            if (state_ == 1 || state_ == 0)
            {
                // Factory info is drawn in states 0 and 1 unless the top menu is shown. When this
                // form is not active, it is drawn under blend mode 3, which is pushed and popped
                // around it.
                bool opaque = Active();
                if (!apdat_.IsTopMenu())
                {
                    if (!opaque)
                    {
                        g.PushBlendMode(3, 0);
                    }
                    DrawFactoryInfo(g, opaque);
                    if (!opaque)
                    {
                        g.PopBlendMode();
                    }
                }
            }
            //絶対座標でメッセージを画面下側に表示
            if (state_ == 6 || state_ == 7 || state_ == 8|| state_ == 9)
            {
                // The hint bar is anchored to the screen bottom in absolute coordinates, and fh
                // puts the text 14 units above it. The pushed font is popped after all four state
                // branches.
                int y = view_.GetGameHeight();
                apdat_.resGame_.DrawSebAnchor(g, 0, y, 71, 64);
                int fh = -14;
                g.PushFont(10);
                if (state_ == 6)
                {
                    ChipModel chip = apdat_.chipModels_[buildNo_];
                    string s = chip.name_;
                    int price = chip.buildCost_;
                    // Right after a build (buildEffectWait_ above 0), the bar confirms it and
                    // picks the message by whether the model's build time is 0.
                    if (buildEffectWait_ > 0)
                    {
                        string s2;
                        if (chip.GetBuildTime() == 0)
                        {
                            s2 = LT("{0}を建設しました", s);
                        }
                        else
                        {
                            s2 = LT("{0}の建設を開始しました", s);
                        }
                        g.SetColor(255, 255, 255);
                        g.DrawString(s2, 8, y + fh);
                    }
                    else
                    {
                        // Both values start at -1, meaning nothing to show. failedPrice ends up
                        // holding the build price only when the cursor cell is buildable;
                        // otherwise failedMsgNo holds a reason code.
                        int failedMsgNo = -1;
                        int failedPrice = -1;
                        MapChip cursor = GetCursorChip();
                        if (cursor != null)
                        {
                            if (IsBuildPossible(buildNo_, cursor.GetXi(), cursor.GetYi()))
                            {
                                g.SetColor(255, 255, 255);
                                // The placeholders <0> and <1> are filled from one tab-separated
                                // argument holding the cursor cell's X and Y.
                                g.DrawString(LT("住所(<0>,<1>)", cursor.GetXi() + "\t" + cursor.GetYi()), 8, y + fh);
                                failedPrice = price;
                            }
                            else
                            {
                                failedMsgNo = GetBuildPossible(buildNo_, cursor.GetXi(), cursor.GetYi());
                            }
                        }
                        else
                        {
                            //地面が選択されていない
                            failedMsgNo = 1;
                        }

                        // A price above the money in save_.lngs[0] is drawn red, otherwise cyan,
                        // and the text is placed at the right edge with anchor 4. States 7 to 9
                        // repeat the same colour rule.
                        if (failedPrice != -1)
                        {
                            string yen = YEN(failedPrice);
                            if (failedPrice > apdat_.save_.lngs[0])
                            {
                                g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                            }
                            g.DrawString(yen, view_.GetGameWidth() - 8, y + fh, 4);
                        }
                        if (failedMsgNo != -1)
                        {
                            // The reason code is 1 when there is no cursor chip; otherwise it
                            // comes from GetBuildPossible.
                            string errormsg = GetBuildImpossibleExplain(failedMsgNo);
                            g.SetColor(255, 255, 255);
                            g.DrawString(errormsg, 8, y + fh);
                        }
                    }
                }
                if (state_ == 7)
                {
                    string s = apdat_.chipModels_[buildNo_].name_;
                    int price = GetBuildRoadPrice(buildNo_);
                    // A buildRoadStartX_ of -1 means the start point is not chosen yet. Once it
                    // is, the bar asks for the end point and shows the road price unless
                    // GetBuildRoadPrice returns -1.
                    if (buildRoadStartX_ == -1)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(LT("{0}を配置する地点をタッチしてください", s), 8, y + fh);
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(LT("どこまで敷きますか？"), 8, y + fh);
                        if (price != -1) {
                            string yen = YEN(price);
                            if (price > apdat_.save_.lngs[0])
                            {
                                g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                            }
                            else
                            {
                                g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                            }
                            g.DrawString(yen, view_.GetGameWidth() - 8, y + fh, 4);
                        }
                    }
                }

                if (state_ == 8)
                {
                    int failedPrice = -1;
                    MapChip cursor = GetCursorChip();
                    string s = null;
                    if (buildRoadStartX_ == -1)
                    {
                        // Before a start point is picked, the name and removalCost_ come from the
                        // chip under the cursor, but only when it has a model and passes Check(1
                        // << 8). Otherwise the bar stays empty.
                        if (cursor != null && cursor.GetModel() != null && cursor.Check(1 << 8))
                        {
                            ChipModel chip = cursor.GetModel();
                            s = chip.name_;
                            failedPrice = chip.removalCost_;
                        }
                        if (s != null)
                        {
                            g.SetColor(255, 255, 255);
                            g.DrawString(LT("{0}を撤去する地点をタッチしてください", s), 8, y + fh);
                        }
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                        g.DrawString(LT("どこまで撤去しますか？"), 8, y + fh);
                        // Once a start point exists, the price comes from GetDestructRoadPrice for
                        // destructRoadModel_. In this state a price is shown only when it is above
                        // 0.
                        failedPrice = GetDestructRoadPrice(destructRoadModel_);
                    }

                    if (failedPrice > 0)
                    {
                        string yen = YEN(failedPrice);
                        if (failedPrice > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(yen, view_.GetGameWidth() - 8, y + fh, 4);
                    }
                }

                if (state_ == 9)
                {
                    int failedPrice = -1;
                    MapChip cursor = GetCursorChip();
                    // A buildNo_ of -1 means no facility has been picked to relocate. In that case
                    // the bar names the one under the cursor if IsBuildPossible accepts it.
                    if (buildNo_ == -1)
                    {
                        string s = null;
                        if (cursor != null && cursor.GetModel() != null && IsBuildPossible(buildNo_, cursor.GetXi(), cursor.GetYi()))
                        {
                            ChipModel chip = cursor.GetModel();
                            s = chip.name_;
                        }
                        if (s != null)
                        {
                            g.SetColor(255, 255, 255);
                            g.DrawString(LT("{0}を配置換えする地点をタッチしてください", s), 8, y + fh);
                            failedPrice = 0;
                        }
                        else {
                            g.SetColor(255, 255, 255);
                            g.DrawString(LT("どの施設を配置換えしますか？"), 8, y + fh);
                        }
                    }
                    else
                    {
                        g.SetColor(255, 255, 255);
                        // Touching the source cell again has two outcomes. If buildFrame_ still
                        // equals the chip's frame, the bar asks for the destination; otherwise it
                        // announces an in-place rotation.
                        if (cursor != null && cursor.GetXi() == replaceFromX_ && cursor.GetYi() == replaceFromY_)
                        {
                            if (buildFrame_ == cursor.GetFrame())
                            {
                                g.DrawString(LT("どこに移動しますか？"), 8, y + fh);
                            }
                            else {
                                g.DrawString(LT("その場で回転します"), 8, y + fh);
                            }
                        }
                        else
                        {
                            g.DrawString(LT("どこに配置しますか？"), 8, y + fh);
                            failedPrice = 0;
                        }
                    }

                    if (failedPrice > 0)
                    {
                        string yen = YEN(failedPrice);
                        if (failedPrice > apdat_.save_.lngs[0])
                        {
                            g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                        }
                        else
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 200, 200));
                        }
                        g.DrawString(yen, view_.GetGameWidth() - 8, y + fh, 4);
                    }
                }
                g.PopFont();
            }
            g.ClearClip();
            g.SetOrigin(0, 0);

            // State 5 fades in from black: alpha eases from 255 to 0 over 5 frames of frame_, a
            // full-screen black rectangle is drawn with that alpha, and the render mode is then
            // restored.
            if (state_ == 5)
            {
                int alpha = Graph.Easing(255, 0, 5, frame_, 0);
                g.SetRenderMode(1, alpha, 255 - alpha);
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
                g.SetRenderMode(0, 255, 0);
            }
            
            // State 0 opens the screen with black stripes 2 units high. Each stripe's alpha
            // depends on its distance from the vertical middle.
            if(state_ == 0){
            	g.SetOrigin(0, 0);
            	int vOrigin = 0;
            	int vSclH = view_.GetGameHeight() - vOrigin;
            	g.BeginGLRender(true);
            	int scaleSize = 2;
            	for (int line = 0; line < vSclH; line += scaleSize) {
						int size = AppData.ClampMax(scaleSize, vSclH - line);
						int alpha = 255;
						int delta = Math.Abs(vSclH/2 - (line+ size/2)) ;
						// The inner Easing shifts delta from +vSclH/2 toward -vSclH/2 over 5
						// frames of startFrame_. Each stripe's input therefore shrinks as the
						// opening advances, reaching the stripes nearest the middle first.
						alpha = Graph.Easing(0 , 255, vSclH/2, delta+ Graph.Easing(vSclH/2, -vSclH/2, 5, this.startFrame_ - 1, 0), -80);
						g.SetColor(0, 0, 0, alpha);
						g.FillRect(0, vOrigin+line, view_.GetGameWidth(), size);
				}
				g.EndGLRender(false);
				// startFrame_ advances only while in state 0, and ChangeState(0) resets it to 0.
				this.startFrame_++;
            }
        }

        public override bool Resume()
        {
            return base.Resume();
        }

        public override bool Finish()
        {
            base.Finish();
            // base.Finish runs first. In state 4 the method returns true at once, keeping the
            // humans, popups, effects and offscreen image.
            if (state_ == 4)
            {
                return true;
            }
            bspHuman_ = null;
            apdat_.ClearPopupMessages();
            apdat_.effect_.RemoveAllElements();
            apdat_.RemoveAllHumans(true);
            if (offGameScreen_ != null)
            {
                offGameScreen_.Dispose();
            }
            // The offscreen image is disposed only if present, and the field is nulled either way,
            // so a second Finish finds nothing to dispose.
            offGameScreen_ = null;
            return true;
        }
        public void ChangeState(int state)
        {
            // Soft labels are set before state_ changes. Inside SetStateSoftLabel the parameter is
            // therefore the new state, while state_ still holds the one being left.
            SetStateSoftLabel(state);
            frame_ = 0;
            if (state == 0) {
            	this.startFrame_ = 0;
            }
            // Every switch resets frame_ and drops any dialog_. Entering state 1 also sets each
            // group's carFrame_ to 100.
            dialog_ = null;
            state_ = state;
            if (state == 1)
            {
                for (int i = 0; i < apdat_.groups_.Length; i++)
                {
                    apdat_.groups_[i].carFrame_ = 100;
                }
            }
        }
        public void SetStateSoftLabel(int state)
        {
            int[] sl = softLabels_[state];
            // A null softLabels_ entry leaves the current labels untouched.
            if (sl != null)
            {
                int left = sl[0];
                int center = sl[1];
                // && binds tighter than ||, so the rotate label applies in state 6, in state 7
                // before a road start is set, and in state 9 once a facility is chosen. In each
                // case it applies only if the chip model at buildNo_ reports CheckRotate().
                if (state == 6
                    || state == 7 && buildRoadStartX_ == -1
                    || state == 9 && buildNo_ != -1)
                {
                    bool rotate = apdat_.chipModels_[buildNo_].CheckRotate();
                    if (rotate)
                    {
                        left = 28;
                    }
                }
                // These two checks read state_, not the parameter. The centre label becomes 25
                // when state_ is 1 and the shop or popup panel is open, and 24 when state_ is 7
                // and a road start exists.
                if (state_ == 1)
                {
                    if (shopPanel_.IsOpen() || popupPanel_.IsOpen())
                    {
                        center = 25;
                    }
                }
                if (state_ == 7)
                {
                    if (buildRoadStartX_ != -1)
                    {
                        center = 24;
                    }
                }
                SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[center], null, null);
            }
        }
    }
}
