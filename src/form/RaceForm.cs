/*
 * Runs the race screen once per frame through Update. Each frame it first sets crowd-noise volume
 * and the looping effects of the focused racer. Then it settles any open dialog's result and reads
 * keys for double speed, the menus and the racer to follow. Last, it advances the race one or more
 * steps through _update or _celemonyUpdate. These steps share form fields: state_ (0 to 4),
 * focusIndex_ into players_, dialog_, and the save_ slots in apdat_. SetCursor keeps the stored
 * cursor inside the map's view area and centres the camera fields camX_/camY_ on it.
 */
using System;
using java.lang;
using java.util;
using game;
using game.map;
using main;
using data;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.form;
using kairo.unity.ui;

namespace form
{
    /// <summary>
    /// レースフォーム。
    /// </summary>
    public partial class RaceForm : MyFormBase
    {
        #region Update
        /// <summary>
        /// 更新。
        /// </summary>
        public override bool Update()
        {
            // Once error_ is set, every later frame returns true at once and touches no sound,
            // dialog or race state.
            if (error_) return true;

            proTime_ = JSystem.CurrentTimeMillis();

            base.Update();
            apdat_.UpdatePlayTime();
            if (formMan_.IsFrameSkipped()) {
                frameSkips_++;
            }

            // A zero lastUpdateTime_ marks the first frame; it is seeded now and refreshed at the
            // end of every frame that runs to completion.
            if (lastUpdateTime_ == 0) {
                lastUpdateTime_ = JSystem.CurrentTimeMillis();
            }

            //必要なサウンドを鳴らす.
            if (state_ != 4 && state_ != 0) {
                // スラローム花火
                if (zawamekiInside_ > 0) {
                    // zawamekiInside_ counts 1 to 2 to 0, so a value of 1 set elsewhere keeps the
                    // crowd "inside" for two frames and then lapses unless it is set again.
                    zawamekiInside_ = (zawamekiInside_ + 1) % 3;
                }
                // Envelope: while inside, the frame climbs to 10 and then swings between 9 and 10
                // to hold the peak. Once outside, a frame below 10 walks back down, while a frame
                // of 10 or more runs on toward 30.
                if (zawamekiInside_ > 0) {
                    if (zawamekiFrame_ < 10) {
                        zawamekiFrame_++;
                    } else {
                        zawamekiFrame_--;
                    }
                } else {
                    if (zawamekiFrame_ < 10) {
                        zawamekiFrame_--;
                    } else {
                        zawamekiFrame_++;
                    }
                }
                // Reaching 0 or 30 ends the envelope; an idle 0 outside would otherwise step to
                // -1, so it is pinned back to 0 here.
                if (zawamekiFrame_ <= 0 || 30 <= zawamekiFrame_) {
                    zawamekiFrame_ = 0;
                }
                if (zawamekiFrame_ > 0) {
                    if (apdat_.resSound_.sound[MODE_CELEMONY].GetState() != 2) {
                        PlaySe(MODE_CELEMONY, null);
                    }
                    int vol = 0;
                    if (zawamekiFrame_ < 10) {
                        // Frames 1 to 9 ease in from 0 to 256, and frames 10 to 29 ease out over
                        // 20 steps. Frame 20, for example, eases at step 10 of 20 from 256 toward
                        // 0. The result is then scaled by GetSoundVolume(null) as a percentage.
                        vol = Graph.Easing(0, 256, 10, zawamekiFrame_, 40);
                    } else {
                        vol = Graph.Easing(256, 0, 20, zawamekiFrame_ - 10, 0);
                    }
                    apdat_.resSound_.sound[MODE_CELEMONY].SetVolume((vol * GetSoundVolume(null)) / 100, false);
                } else {
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[MODE_CELEMONY].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[MODE_CELEMONY]);
                    }
                }
            }
            // Stores AppData.GetTimeMillis() in this save slot on every frame, whatever the state.
            apdat_.save_.lngs[MODE_WAIT] = AppData.GetTimeMillis();

            // These flags all start false, so a frame with no focused racer, a destroyed one, or a
            // racer volume of 0 stops every loop below.
            if (state_ != 1 && state_ != 0) {
                bool useNitro = false;
                bool useKers = false;
                bool useGeology = false;
                bool useGeologyBax = false;
                bool useBrake = false;
                int brakeVolume = 256;
                //加速具合から音を決める.
                if (focusIndex_ != -1 && !players_[focusIndex_].destroy_) {
                    Human human = players_[focusIndex_];
                    if (GetSoundVolume(human) > 0) {
                        if (human.CheckNitro()) {
                            useNitro = true;
                        }
                        if (human.CheckKers()) {
                            useKers = true;
                        }
                        int geo = human.GetGeology(true);
                        // Terrain sound needs a known geology and rapid_ above 3. Column 1 of
                        // GEOLOGYPARAMS holds the sound index that gets played, 66 or 67.
                        if (geo != -1 && human.rapid_ > 3) {
                            int effectType = ChipModel.GEOLOGYPARAMS[geo][1];
                            if (effectType == 66) {
                                useGeology = true;
                            } else if (effectType == 67) {
                                useGeologyBax = true;
                            }
                        }
                        // Nitro wins over kers, so at most one jet loop sounds at a time.
                        if (useKers && useNitro) {
                            useKers = false;
                        }
                        // The brake loop sounds for checkBrakeFrame_ 1 to 6 or while drifting.
                        // Frames 1 and 2, and any drift, keep 256; frames 3 to 6 fade it through
                        // 200, 128, 64 and 32.
                        if (0 < human.checkBrakeFrame_ && human.checkBrakeFrame_ < 7 || human.drift_) {
                            useBrake = true;
                            if (!human.drift_) {
                                if (human.checkBrakeFrame_ == 3) {
                                    brakeVolume = 200;
                                }
                                if (human.checkBrakeFrame_ == 4) {
                                    brakeVolume = 128;
                                }
                                if (human.checkBrakeFrame_ == 5) {
                                    brakeVolume = 64;
                                }
                                if (human.checkBrakeFrame_ == 6) {
                                    brakeVolume = 32;
                                }
                            }
                        }
                        brakeVolume = (brakeVolume * GetSoundVolume(human)) / 100;
                    }
                }

                if (useNitro) {
                    // useJet_ latches, so nitro sound starts only once per run of nitro frames and
                    // is not restarted if it ends first. The latch clears only on a frame without
                    // nitro. GetState() 2 is what the code treats as running, both here and for
                    // stopping.
                    if (apdat_.resSound_.sound[58].GetState() != 2 && !useJet_) {
                        PlaySe(58, players_[focusIndex_]);
                        useJet_ = true;
                    }
                } else {
                    useJet_ = false;
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[58].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[58]);
                    }
                }
                if (useKers) {
                    if (apdat_.resSound_.sound[77].GetState() != 2 && !useJet2_) {
                        PlaySe(77, players_[focusIndex_]);
                        useJet2_ = true;
                    }
                } else {
                    useJet2_ = false;
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[77].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[77]);
                    }
                }
                if (useBrake) {
                    if (apdat_.resSound_.sound[65].GetState() != 2) {
                        PlaySe(65, players_[focusIndex_]);
                    }
                    // The volume is set every frame while braking, so the fade ladder takes effect
                    // even on a sound that is already playing.
                    apdat_.resSound_.sound[65].SetVolume((brakeVolume * GetSoundVolume(null)) / 100, false);
                } else {
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[65].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[65]);
                    }
                }
                // Unlike the jet sounds, terrain loops restart on any frame where they have
                // stopped and the condition still holds.
                if (useGeology) {
                    if (apdat_.resSound_.sound[66].GetState() != 2) {
                        PlaySe(66, players_[focusIndex_]);
                    }
                } else {
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[66].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[66]);
                    }
                }
                if (useGeologyBax) {
                    if (apdat_.resSound_.sound[67].GetState() != 2) {
                        PlaySe(67, players_[focusIndex_]);
                    }
                } else {
                    SoundPlayer player = SoundPlayer.GetInstance();
                    if (apdat_.resSound_.sound[67].GetState() == 2) {
                        player.Stop(apdat_.resSound_.sound[67]);
                    }
                }
            }

            // With the debug stop on, the sounds above still update, but dialogs, input and the
            // race itself are frozen.
            if (Config.DEBUG && debugProStop_) {
                return true;
            }

            //ダイアログが表示されていたら、その処理を優先.
            if (dialog_ != null) {
                //コンティニュー確認.
                if (dialog_.dialogId_ == 8003) {
                    // The continue dialog is cleared whatever the answer; only result 0 arms
                    // retryMode_ 1 from frame 0.
                    if (dialog_.result_ == 0) {
                        retryMode_ = 1;
                        retryFrame_ = 0;
                        PlaySe(52, null);
                    }
                    dialog_ = null;
                //リタイア確認.
                } else if (dialog_.type_ == 132) {
                    // This branch matches on type_, not dialogId_, and is checked after 8003, so
                    // an 8003 dialog never reaches it. Result 0 means the player confirmed
                    // retiring.
                    if (dialog_.result_ == 0) {
                        retryMode_ = 0;
                        retryFrame_ = 0;
                        // Entry types 1 and 7 report the entry's name; other types report the
                        // circuit's name.
                        if (entry_.type_ == 1 || entry_.type_ == 7) {
                            apdat_.ExecEvent(139, LT(entry_.GetName(false, -1)), null);
                        } else {
                            apdat_.ExecEvent(138, LT(circuit_.name_), null);
                        }
                        // The entry retires before AutoSave so the saved game already holds the
                        // retirement.
                        entry_.Retire();
                        //足切りを自動OFF.
                        if (entry_.type_ == 1 || entry_.type_ == 7) {
                            apdat_.save_.ints[127] = 1;
                        }
                        apdat_.AutoSave();
                        // A fresh mode stack of 1 then MODE_SCENE_CHANGE is built before NextMode,
                        // so it leaves the race through a scene change.
                        modeStack_ = new Vector();
                        modeStack_.AddElement(new JInteger(1));
                        modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
                        NextMode();
                    }
                    dialog_ = null;
                //ハウス広告.
                } else if (dialog_.dialogId_ == 8002) {
                    // dialog_ is cleared before the store page opens. Accepting sets
                    // celemonyProcess_ 2 and marks save slot 139; declining sets 3. Both paths
                    // then save the game. Dialogs with other ids stay open untouched.
                    if (dialog_.result_ == 0) {
                        dialog_ = null;
                        string pkgName = IApplication.GetCurrentApp().GetPackageName();
                        Canvas.OpenBrowser("market://details?id=" + pkgName + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D" + pkgName + "_lite%26utm_campaign%3Dbanner");
                        celemonyProcess_ = 2;
                        apdat_.save_.ints[139] = 1;
                    } else {
                        dialog_ = null;
                        celemonyProcess_ = 3;
                    }
                    apdat_.SaveGame();
                }
            }

            try {
                if (Config.DEBUG && !Config.PTW && canvas_.CheckKeyPulse(1)) {
                    return formMan_.Push(new DebugForm());
                }

                //バックキー.
                if (canvas_.CheckKeyPulse(4) && apdat_.sysSave_.ints[7] == 1) {
                    // The back key flips slot 10 between 0 and 1, and only when system slot 7 is
                    // 1.
                    apdat_.save_.ints[10] = (apdat_.save_.ints[10] + 1) % 2;
                }

                int updateCnt = 1;
                if (apdat_.save_.ints[10] == 1) {
                    updateCnt = 2;
                }
                // Double speed (two steps) applies only in state 2; every other state runs one
                // step unless the debug keys raise it to 20 or 400.
                if (state_ != 2) {
                    updateCnt = 1;
                }
                if (Config.DEBUG && canvas_.CheckKeyState(16)) {
                    updateCnt = 20;
                    if (canvas_.CheckKeyState(32)) {
                        updateCnt = 400;
                    }
                }

                errFunc_ = 1;
                errLine_ = 0;
                //メニュー.
                if (apdat_.IsPushSoftLabel(8)) {
                    return Push(menu_);
                 }
                if (apdat_.IsPushSoftLabel(7)) {
                    return Push(new SubForm(11));
                }
                if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
                    //フォーカス変更.
                    if (selMenu_ == 0) {
                        int nextFocusIndex = -1;
                        // Starts at the next index and wraps, skipping the current racer. With 4
                        // racers, focus 2 and racer 3 destroyed, it checks 3 and then 0, so focus
                        // becomes 0. If every other racer is destroyed, focus stays put.
                        for (int i = 1; i < players_.Length; i++) {
                            if (!players_[(focusIndex_ + i) % players_.Length].destroy_) {
                                nextFocusIndex = (focusIndex_ + i) % players_.Length;
                                break;
                            }
                        }
                        if (nextFocusIndex != -1) {
                            focusIndex_ = nextFocusIndex;
                            surface.TouchEffect effect = view_.AddEffect(2, 0, 0, -1, null);
                            effect.arg_ = players_[focusIndex_];
                        }
                    //リザルト.
                    } else if (selMenu_ == 1) {
                        // Before the menu opens, every human in group 1 gets showRankWait_ 40.
                        for (int i = 0; i < apdat_.humans_[1].Size(); i++) {
                            Human human = (Human)apdat_.humans_[1].ElementAt(i);
                            human.showRankWait_ = 40;
                        }
                        return Push(menu_);
                    }
                }

                //更新.
                for (int updateIdx = 0; updateIdx < updateCnt; updateIdx++) {
                    // Pushing a menu or dialog during a step makes this form lose top place, which
                    // ends the remaining steps of this frame.
                    if (!apdat_.IsTopForm(this)) {
                        break;
                    }
                    // The ceremony state (4) runs its own update for each step and never uses the
                    // skip or normal path.
                    if (state_ == 4) { //MODE : CELEMONY
                        _celemonyUpdate(updateIdx);
                        continue;
                    }

                    //スキップモード.
                    if (skipMode_) {
                        if (state_ == 1 || state_ == 2) {
                            // Turning skip off here takes effect next frame; this frame still runs
                            // the skip batch below.
                            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
                                this.SetSkipMode(false);
                            }
                            long startTime = JSystem.CurrentTimeMillis();
                            // At least 3 steps run, then more up to 10 while under 40 ms have
                            // passed. At 15 ms per step, the step at 45 ms fails the check, so 3
                            // run; at 2 ms per step, 10 run. A switch to state 3 stops the batch
                            // at once.
                            for (int i = 0, maxRendering = 10; i < 3 || JSystem.CurrentTimeMillis() - startTime < 4 * 10 && i < maxRendering; i++) {
                                if (state_ == 3) {
                                    break;
                                }
                                _update(i);
                            }
                            // Leaving the outer loop stops double speed from doubling the skip
                            // batch.
                            break;
                        }
                    }

                    _update(updateIdx);
                }

                errFunc_ = -1;
                // The modulo wraps the counter to 0 before it could overflow int.
                loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
            } catch (System.Exception e) {
                // Before rethrowing, the log records the random seed and save slots 25 to 28.
                apdat_.AddErrorLog("sedd=" + randomSeed_ + "\n" +
                "entry1=" + apdat_.save_.ints[25] + "," +  apdat_.save_.ints[26] + "\n" +
                "entry2=" + apdat_.save_.ints[27] + "," +  apdat_.save_.ints[28] + "\n");
                throw e;
            }
            // Early returns skip this line, so on those frames proTime_ keeps its start timestamp
            // and lastUpdateTime_ is not refreshed.
            proTime_ = JSystem.CurrentTimeMillis() - proTime_;
            lastUpdateTime_ = JSystem.CurrentTimeMillis();
            return true;
        }
        #endregion

        #region SetCursor
        /// <summary>
        /// カメラ設定.
        /// </summary>
        /// <param name="x">.</param>
        /// <param name="y">.</param>
        public void SetCursor(int x, int y)
        {
            // With no race map loaded, neither the cursor nor the camera changes.
            Map map = apdat_.mapRace_;
            if (map == null) {
                return;
            }
            int maxX = map.viewX_ + map.viewW_;
            int maxY = map.viewY_ + map.viewH_;
            // The cursor is kept 6 units inside the right edge, and 6+22 inside the bottom, of the
            // view area. It is stored in save slots 4 and 5, so it lasts past this call.
            apdat_.save_.ints[4] = AppData.Clamp(x, map.viewX_, maxX - 6);
            apdat_.save_.ints[5] = AppData.Clamp(y, map.viewY_, maxY - 6 - 22);
            // The camera centres on the clamped cursor and is then clamped so the screen stays
            // inside the view. With viewX 0, viewW 400, game width 240 and x 390, camX_ is
            // Clamp(270, 0, 160), which gives 160.
            camX_ = AppData.Clamp(apdat_.save_.ints[4] - GetGameWidth() / 2, map.viewX_, maxX - GetGameWidth());
            camY_ = AppData.Clamp(apdat_.save_.ints[5] - GetGameHeight() / 2, map.viewY_, maxY - GetGameHeight());
        }
        #endregion
    }
}
