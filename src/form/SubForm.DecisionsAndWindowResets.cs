/*
 * Decision helpers, list builders and drawing routines for a form that acts as dialog, store,
 * compose and evolution window. One group of methods reads game data and fills shared form fields:
 * setup values and mode, item, car and parts candidate vectors, evolution previews, and the
 * store's tabbed tables. Other methods turn that state into pictures or dialogs, and some pick
 * default or automatic race participants from saved preferences. ChangeStoreWindow shows the
 * required call order for the store: paging and filter are reset first, then ResetStoreWindow
 * rebuilds dataTable_ and drops dataList_, then the swipe box is rebuilt from those tables.
 */
using System;
using System.Collections.Generic;

using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;

using main;
using game;
using data;
using surface;
using system.friend.ui;
using kairo.unity.util;

using game.map;
using game.ui;

namespace form {
    public partial class SubForm : MyFormBase, java.lang.JRunnable {

        /// <summary>
        /// Fills list1_ with one value inside each [min, max] pair of qlist1_, turns the average
        /// position into mode_ 0..3, and retries until mode_ fits the driver's tension band. The
        /// result lives only in list1_ and mode_.
        /// </summary>
        public void DecideSetupSpeck() {
            Car car = human_.car_;
            Character driver = human_.driver_;

            game.map.Map map = apdat_.mapRace_;

            // Maps tension_ to a signed level: 1 gives -1, 3 gives +1, 4 gives +2, and any other
            // value, including 2, leaves 0. Aura type 2 then adjusts the level again.
            int tensionLevel = 0;
            if (driver.tension_ == 1) {
                tensionLevel--;
            }
            if (driver.tension_ == 3) {
                tensionLevel++;
            }
            if (driver.tension_ == 4) {
                tensionLevel += 2;
            }
            if (driver.useAuraType_ == 2) {
                tensionLevel = AppData.ClampMin(tensionLevel++, 2);
            }

            // At most 100 rolls. The loop breaks on the first roll whose mode_ the tension band
            // accepts. If none fits, the values and mode_ of the hundredth roll remain.
            for (int j = 0; j < 100; j++) {
                for (int i = 0; i < list1_.Length; i++) {
                    // With save slot 50 at 1 or below, every value sits at a fixed 30% of its
                    // range plus one, so every pass produces the same mode_. Example: range 10..60
                    // gives 10 + 50 * 30 / 100 + 1 = 26.
                    if (apdat_.save_.ints[50] <= 1) {
                        list1_[i] = qlist1_[i][0] + (qlist1_[i][1] - qlist1_[i][0]) * 30 / 100 + 1;
                    } else {
                        // Otherwise the value is the minimum plus Util.Random over the range width
                        // plus one.
                        list1_[i] = qlist1_[i][0] + Util.Random(qlist1_[i][1] - qlist1_[i][0] + 1);
                    }
                }
                

                // Averages each value's position in its range as an integer percentage. Example:
                // 26 in 10..60 scores 16 * 100 / 50 = 32. Each max must exceed its min, because
                // the width is a divisor. qlist1_ and list1_ must also be the same length, since
                // each loop indexes both.
                int totalScore = 0;
                for (int i = 0; i < qlist1_.Length; i++) {
                    totalScore += ((list1_[i] - qlist1_[i][0]) * 100 / (qlist1_[i][1] - qlist1_[i][0]));
                }
                totalScore /= qlist1_.Length;

                // Average below 30 gives mode 0, 30 to 64 gives 1, 65 to 94 gives 2, and 95 or
                // more gives 3. The fixed 30% roll scores just above 30, so it lands in mode 1.
                if (totalScore < 30) {
                    mode_ = 0;

                } else if (totalScore < 65) {
                    mode_ = 1;

                } else if (totalScore < 95) {
                    mode_ = 2;

                } else {
                    mode_ = 3;
                }


                // Accepted modes per level: 1 takes 1 to 3, 2 takes 2 or 3, 3 or more takes only
                // 3, 0 takes 0 to 2, -1 takes 0 or 1, and -2 or less takes only 0. Any rejected
                // roll continues the loop.
                if (tensionLevel == 1) {
                    if (mode_ == 0) {
                        continue;
                    }

                    
                } else if (tensionLevel == 2) {
                    if (mode_ == 0 || mode_ == 1) {
                        continue;
                    }
                    
                    
                } else if (tensionLevel >= 3) {
                    if (mode_ != 3) {
                        continue;
                    }
                    
                    
                } else if (tensionLevel == 0) {
                    if (mode_ == 3) {
                        continue;
                    }
                    
                    
                } else if (tensionLevel == -1) {
                    if (mode_ == 3 || mode_ == 2) {
                        continue;
                    }
                    
                    
                } else if (tensionLevel <= -2) {
                    if (mode_ != 0) {
                        continue;
                    }
                    
                    
                }
                break;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: out-of-stock for flag-64 models, then money, then whether
        /// the game form accepts build mode. Only a full pass switches to the game form, and
        /// BuildMode returning false ends silently with no dialog.
        /// </summary>
        public void DecideBuild(ChipModel model) {
            int cost = model.buildCost_;
            // For flag-64 models with no stock left, the dialog depends on whether the factory map
            // holds any building of this model. Money is not checked in this branch.
            if (model.Check(64L) && model.GetStockNum() <= 0) {

                if (apdat_.mapFactory_.modelBuildings_[model.id_].Count == 0) {
                    Push(MakeDialog(LT("その施設は持っていません")));

                } else {
                    Push(MakeDialog(LT("在庫がありません<br>既存の施設を撤去してください")));
                }

            } else if (!apdat_.CheckMoney(cost)) {
                // Uses the item-shortage overload below with item id 0 and the build cost as the
                // amount.
                Push(LT("資金が足りません"), 0, cost);

            } else if (apdat_.frmGame_.BuildMode(model.id_, true)) {
                apdat_.frmGame_.buildEffectWait_ = 0;
                formMan_.ChangeCurrentForm(apdat_.frmGame_, false);

                // Tutorial-style events 321 and 322 fire once each. Which one fires depends on the
                // game form's state after the switch (6 or 7), and the model name is passed along.
                if (apdat_.frmGame_.state_ == 6 && !apdat_.CheckAlreadyEvent(321)) {
                    apdat_.ExecEvent(321, model.name_);
                } else if (apdat_.frmGame_.state_ == 7 && !apdat_.CheckAlreadyEvent(322)) {
                    apdat_.ExecEvent(322, model.name_);
                }
            }
        }


        /// <summary>
        /// Draws one popup icon, 10% larger while its own touch area is pressed. A blend mode dims
        /// it when not possible, and a highlight frame is overlaid on focus. The touch area is
        /// registered only when the icon is usable.
        /// </summary>
        public void DrawPopupIcon(Graphics g, int x, int y, PopupPanel.PopupType popup, bool possible = true, bool touch = true, float scale = 0.5f) {
            // The focus query uses the same group and popup index as the touch area added at the
            // end, so an icon reacts only to its own touch.
            bool focus = view_.CheckTouch(TYPE_EMPROY_GROUP, (int)popup);
            if (focus) {
                // The default 0.5 scale becomes 0.55 on focus.
                scale *= 1.1f;
            }
            if (!possible) {
                g.PushBlendMode(3, 0);
            }
            // The pushes nest: the dim blend sits outside the matrix, and the highlight blend and
            // render mode sit inside it. The pops must mirror this order, or later drawing
            // inherits the wrong state.
            g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
            apdat_.resGame_.DrawSebAnchor(g, x, y, TYPE_EQUIP_PARTS, (int)popup, 34);
            if (focus) {
                g.PushBlendMode(1, 255, 255, 255, 255);
                g.PushRenderMode(1, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                // Frame 13 of the same sprite set is drawn at the same anchor under the pushed
                // highlight modes.
                apdat_.resGame_.DrawSebAnchor(g, x, y, TYPE_EQUIP_PARTS, 13, 34);
                g.PopRenderMode();
                g.PopBlendMode();
            }
            g.PopMatrix();
            if (!possible) {
                g.PopBlendMode();
            }
            // The hit box is 20 by 20, centred on (x, y), with 8-pixel margins on every side, and
            // key flag 67108864.
            if (possible && touch) {
				surface.GameView.AddTouch(g, (int)TYPE_EMPROY_GROUP, x - 10, y - 10, 20, 20, (int)popup, TouchOption.Create(4).Keys(67108864).Margin(8, 8, 8, 8));
            }
        }

        /// <summary>
        /// Builds the item-shortage dialog below and returns the result of the base class push.
        /// </summary>
        public bool Push(string text, int itemId, long num) {
            return base.Push(MakeDialog(text, itemId, num));
        }

        /// <summary>
        /// Item id 2 always gets the fixed medal-shortage message and ignores text. Any other id
        /// shows the localized text. Every dialog made here carries dialog id 111 and keeps the
        /// item id and amount in dialogExtension_. The amount is narrowed to int, so values beyond
        /// int range are truncated.
        /// </summary>
        public static SubForm MakeDialog(string text, int itemId, long num) {
            SubForm inst;
            if (itemId == 2) {

                inst = MakeDialog(AppData.GetInstance().Replace(LT("GPメダルが足りません…。\n購入するには、お宝ショップに行ってみましょう。"), string.Empty));

            } else {
                inst = MakeDialog(LT("", text));
            }

            inst.dialogExtension_ = new int[] { itemId, (int)num };
            inst.dialogId_ = 111;
            return inst;
        }

        /// <summary>
        /// Lays out one technology row: a background frame sized by its sprite bounds, the icon, a
        /// level badge, the name, a segmented gauge with level pips, and, below the limit, the work
        /// time and GP medal cost.
        /// </summary>
        private void DrawTechnologyBar(Graphics g, int x, int y, TechnologyData tech, bool focus, int anchor = 0) {
            ItemData medalGp = apdat_.itemData_[200];

            // Width and height come from entries 2 and 3 of the frame's bounding rect. They place
            // the anchor and right-align the time and cost.
            int w = apdat_.resGame_.seb[TYPE_LOGIN_BONUS].GetBoundingRect()[2];
            int h = apdat_.resGame_.seb[TYPE_LOGIN_BONUS].GetBoundingRect()[3];

            int[] pos = Graphics.GetAnchorPosition(x, y, w, h, anchor);
            x = pos[0];
            y = pos[1];

            // Focus selects frame 1 instead of 0. The frame is drawn 3 pixels above the row's y.
            apdat_.resGame_.DrawSeb(g, x, y - 3, TYPE_LOGIN_BONUS, focus ? 1 : 0);

            g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f));
            apdat_.DrawIcon(g, x + 2, y - 1, tech);
            g.PopMatrix();

            // レベルマーク
            if (tech.level_ > 0) {
                // The badge and its number draw at 0.67 scale. The level number uses number image
                // set 80.
                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f));
                apdat_.resCom_.DrawSebAnchor(g, x + 2, y + 14, 50, 1, 64);
                apdat_.DrawNumImage(g, 80, tech.level_, x + 12, y + 14, 0, 64);
                g.PopMatrix();
            }


            // 名前
            g.SetColor(30, 30, 30);
            Util.DrawTextShadow(g, tech.name_, x + 29, y + 1, 35, Graphics.GetColorOfRGB(0xFF, 0xFF, 0xFF));


            // レベルゲージ
            int tx, ty, tw;
            // The gauge starts 35 pixels past the name's x, which sits 29 pixels into the row.
            tx = x + 29 + 35;
            ty = y + 1;

            tw = tx;

            // The gauge is built from a left cap, then levelMax minus one middle pieces, then a
            // right cap. Each piece advances by its own frame width. Example: levelMax 5 draws
            // cap, four middles, cap.
            apdat_.resGame_.DrawSeb(g, tw, ty, 89, 0);
            tw += apdat_.resGame_.seb[89].GetBoundingRect(0)[2];

            for (int i = 0; i < tech.GetLevelMax() - 1; i++) {
                apdat_.resGame_.DrawSeb(g, tw, ty, 89, 1);
                tw += apdat_.resGame_.seb[89].GetBoundingRect(1)[2];
            }

            apdat_.resGame_.DrawSeb(g, tw, ty, 89, 2);
            int update = 8;

            // Pips sit every 9 pixels from the gauge start, one per level up to the level limit,
            // which can be lower than levelMax. Pip i is filled once level_ exceeds i. Example:
            // level 2 with limit 4 fills the pips at tx and tx+9 and leaves tx+18 and tx+27 empty.
            int interval = update + 1;
            for (int i = 0; i < tech.GetLevelLimit(null); i++) {
                int wx = tx + i * interval;
                apdat_.resGame_.DrawSeb(g, wx, ty - 1, 90, tech.level_ <= i ? 0 : 1);
            }


            // 時間
            if (tech.level_ < tech.GetLevelLimit(null)) {
                int time = LaboTask.GetWorkTimeTechnology(tech);
                String text = AppData.GetTimeTextUnit(time);
                // The clock icon and the time text share an x 55 pixels left of the row's right
                // edge. The icon is drawn at half scale, and the text goes below it.
                int twidth = x + w - 25 - 30;
                g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                apdat_.resCom_.DrawSebAnchor(g, twidth, y - 0.5f, 94, 2);
                g.PopMatrix();

                g.PushFont(6);
                g.SetColor(60, 100, 200);

                g.DrawString(text, twidth, y + 7, 2);
                g.PopFont();

            
                // A cost of -1 hides the medal and number. The number uses image set 96 when GP
                // medal stock (item 200) is below the cost, and 95 otherwise.
                int cost = tech.GetLevelUpCost();
                if (cost != -1) {
                    apdat_.DrawIcon(g, x + w - 34, y - 2.5f, medalGp, false);
                    apdat_.DrawNumImage(g,  medalGp.GetStock() < cost ? 96 : 95, cost, x + w - 8, y + 1, 0, 4);
                }
            }
        }

        /// <summary>
        /// Clears mode_ and switch1_ and always reports success.
        /// </summary>
        private bool UseAfter() {
            this.mode_ = 0;
            switch1_ = false;
            return true;
        }


        /// <summary>
        /// Returns one or two rows of [group id, car id], with -1 marking an empty cell. Saved
        /// preferences are placed first. Free groups then fill in order, free cars fill by a speed
        /// score, incomplete rows are merged, and flag-128 entries force row 0's car.
        /// </summary>
        private int[][] GetAutoEntryRacers(EntryData entry) {
            // 1か2
            int roop = 1;
            // Two rows are used only with at least two groups. Entry type 4 or flag 128 always
            // forces one row.
            if (apdat_.groups_.Length >= 2) {
                roop = 2;
            }
            if (entry.type_ == 4) {
                roop = 1;
            }
            if (entry.Check(128L)) {
                roop = 1;
            }

            int[][] racers = java.util.JTool.MakeArray<int[][]>(new int[] { roop, 2 });
            Util.ArrayInit(racers, -1);

            CircuitData circuit = entry.GetCircuit(0);

            List<Group> groupList = new List<Group>();
            List<Car> carList = new List<Car>();

            // Group candidates need a driver. Car candidates must pass CanEntry and have state 0.
            foreach (Group g in apdat_.groups_) {
                if (g.GetDriver() != null) {
                    groupList.Add(g);
                }
            }

            foreach (Car c in apdat_.GetCars()) {
                if (c.CanEntry(entry) && c.state_ == 0) {
                    carList.Add(c);
                }
            }


            int count = 0;
            // Save slots 29/30 hold row 0's preferred driver and car, and 31/32 hold row 1's.
            // count advances only when a preference matched, so row 1's preference moves up to row
            // 0 if row 0 had none.
            for (int i = 0; i < roop; i++) {
                int group = -1;
                int car = -1;
                if (i == 0) {
                    group = apdat_.save_.ints[29];
                    car = apdat_.save_.ints[30];
                } else {
                    group = apdat_.save_.ints[31];
                    car = apdat_.save_.ints[32];
                }
                // Group
                Group hitGroup = null;
                if (group != -1) {
                    for (int j = 0; j < apdat_.groups_.Length; j++) {
                        // Groups are matched by driver id, but the group's own id is stored. If
                        // several match, the last one wins.
                        if (apdat_.groups_[j].GetDriverId() == group) {
                            hitGroup = apdat_.groups_[j];
                        }
                    }
                }

                // Car
                Car hitCar = null;
                if (car != -1) {
                    List<Car> cars = apdat_.GetCars();
                    for (int j = 0; j < cars.Count; j++) {
                        // A preferred car is used only while it can still enter and is idle.
                        // Otherwise it is ignored and auto-fill may place it.
                        if (cars[j].id_ == car && cars[j].CanEntry(entry) && cars[j].state_ == 0) {
                            hitCar = cars[j];
                        }
                    }
                }

                if (hitCar == null && hitGroup == null) {
                    continue;
                }

                // Removing the hits keeps auto-fill from assigning them twice. A null hit removes
                // nothing.
                carList.Remove(hitCar);
                groupList.Remove(hitGroup);

                if (hitGroup != null) {
                    racers[count][0] = hitGroup.id_;
                }
                if (hitCar != null) {
                    racers[count][1] = hitCar.id_;
                }
                count++;
            }


            // Empty group cells take the remaining groups in the order they appear in
            // apdat_.groups_.
            for (int i = 0; i < racers.Length && groupList.Count > 0; i++) {
                // まだ登録台数に達していない.
                if (racers[i][0] != -1) {
                    continue;
                }
                racers[i][0] = groupList[0].id_;
                groupList.RemoveAt(0);
            }

            for (int i = 0; i < racers.Length && carList.Count > 0; i++) {
                // まだ登録台数に達していない.
                if (racers[i][1] != -1) {
                    continue;
                }
                // 指定があったら手出し不可
                if (apdat_.save_.ints[95 + i] == 1) {
                    continue;
                }
                // Score = (spec1 + spec2 + spec3) * durability_ / spec0 * road spec / 100, in
                // integer steps. Example: specs 100+80+70, durability 50, spec0 100 gives 125, and
                // a road spec of 120 gives 150. Ties keep the earlier car, and spec0 must be
                // nonzero.
                int point = int.MinValue;
                int pu = -1;
                // 速さ最大を登録
                for (int j = 0; j < carList.Count; j++) {
                    Car car = carList[j];
                    int p = 0;
                    p = car.GetSpeck(1, true, true) + car.GetSpeck(2, true, true) +
                        car.GetSpeck(3, true, true);
                    p = p * car.durability_ / car.GetSpeck(0, true, true);
                    p = p * car.GetSpeck(22 + entry.GetRoad(-1), true, true) / 100;

                    if (point < p) {
                        point = p;
                        pu = j;
                    }
                }
                if (pu != -1) {
                    racers[i][1] = carList[pu].id_;
                    carList.RemoveAt(pu);
                }
            }


            // When both rows are incomplete, row 1's group or car moves into row 0's empty cell.
            // Example: [5,-1] and [-1,8] become [5,8] and [-1,-1].
            if (racers.Length > 1) {
                int[] r1 = racers[0];
                int[] r2 = racers[1];

                if (r1[0] == -1 || r1[1] == -1) {
                    if (r2[0] == -1 || r2[1] == -1) {
                        if (r1[0] == -1 && r2[0] != -1) {
                            r1[0] = r2[0];
                            r2[0] = -1;
                        }
                        if (r1[1] == -1 && r2[1] != -1) {
                            r1[1] = r2[1];
                            r2[1] = -1;
                        }
                    }
                }
            }


            // For flag-128 entries, row 0's car is always cleared. It is refilled only with the
            // entry's fameCar_, and only while that car is in the garage and qualifies.
            if (entry.Check(128L)) {
                racers[0][1] = -1;
                if (entry.fameCar_ != null && apdat_.garage_.Contains(entry.fameCar_)) {
                    Car c = entry.fameCar_;
                    if (entry.CheckQualification(c)) {
                        racers[0][1] = c.id_;
                    }
                }
            }

            return racers;
        }

        /// <summary>
        /// Returns true as soon as anything in the given menu is marked new. A menu of -1 scans the
        /// chip, item, character and entry sections in that order.
        /// </summary>
        public static bool CheckNewMenu(int menu = -1) {
            AppData ar = AppData.GetInstance();

            if (menu == 26 || menu == -1) {
                for (int i = 0; i < ar.chipModels_.Length; i++) {
                    if (ar.chipModels_[i] != null && ar.chipModels_[i].state_ == 1 && ar.chipModels_[i].new_) {
                        return true;
                    }
                }
            }

            // Category 1 items count only once app flag 8 is set.
            if (menu == 10 || menu == -1) {
                if (ar.Check(8)) {
                    for (int i = 0; i < ar.itemData_.Length; i++) {
                        if (ar.itemData_[i] != null && ar.itemData_[i].category_ == 1 && ar.itemData_[i].new_) {
                            return true;
                        }
                    }
                }
            }

            if (menu == 18 || menu == -1) {
                // Only offer characters without a team count. Those with flag 8 are skipped until
                // bit 0x10 of save slot 6 is set.
                for (int i = 0; i < ar.characters_.Length; i++) {
                    Character c = ar.characters_[i];
                    if (c == null || c.team_ != null || !c.isOffer_) {
                        continue;
                    }
                    if (c.Check(8L) && !kairo.unity.util.BitUtil.Check(ar.save_.ints[6], 0x10)) {
                        continue;
                    }

                    if (c.new_) {
                        return true;
                    }
                }
            }


            if (menu == 16 || menu == -1) {
                // Entries count only for types 0, 1 and 6 in state 1. Licenses in state 1 also
                // count. A match-race log value of 1 counts once app flag 4096 is set.
                for (int i = 0; i < ar.entryData_.Length; i++) {
                    EntryData e = ar.entryData_[i];
                    if (e == null) {
                        continue;
                    }
                    if (e.type_ != 0 && e.type_ != 1 && e.type_ != 6) {
                        continue;
                    }
                    if (e.state_ == 1 && e.new_) {
                        return true;
                    }
                }
                for (int i = 0; i < ar.licenseData_.Length; i++) {
                    LicenseData l = ar.licenseData_[i];
                    if (l == null) {
                        continue;
                    }
                    if (l.state_ == 1 && l.new_) {
                        return true;
                    }
                }

                if (ar.Check(4096) && (ar.save_.ints[TYPE_MATCHRACE_LOG] == 1)) {
                    return true;
                }
            }

			// The friend-data check runs for menu 30 or 0.
			if (menu == 30 || menu == 0) {
				if (FriendData.GetInstance().IsFriendDataUpdated()) {
					return true;
				}
			}

            return false;
        }

        /// <summary>
        /// Prepares the compose window. ary1_ holds five empty slots, ary3_ starts empty, and ary2_
        /// collects candidates. Candidates are stocked flag-4 items with their stock as option 0,
        /// then other cars and kits for a car target, or other stored parts for a parts target.
        /// </summary>
        public void SetComposeTarget(DataPack target) {
            ary1_ = new java.util.Vector();
            for (int i = 0; i < 5; i++) {
                ary1_.Add(null);
            }
            ary2_ = new java.util.Vector();
            ary3_ = new java.util.Vector();


            //////////////パーツ改造の場合は別処理
            foreach (ItemData data in apdat_.itemData_) {
                if (data == null) {
                    continue;
                }
                if (!data.Check(4L)) {
                    continue;
                }
                int stock = data.GetStock();
                if (stock <= 0) {
                    continue;
                }

                ary2_.Add(new DataPack(data).SetOption(0, stock));
            }
            if (target.type_ == 3) {
                List<Car> cars = apdat_.GetCars();
                for (int i = 0; i < cars.Count; i++) {
                    Car c = cars[i];
                    // Reference comparison skips the target itself, so it can never be its own
                    // material.
                    if (c == target.Get<Car>()) {
                        continue;
                    }
                    ary2_.Add(new DataPack(c).SetOption(0, 1));
                    // The guard makes event 406 run only once, on the first car added, even though
                    // the check sits inside the loop.
                    if (!apdat_.CheckAlreadyEvent(406)) {
                        apdat_.ExecEvent(406, null, null);
                    }
                }

                for (int i = 0; i < store_.kits_.Count; i++) {
                    CarKit kit = store_.kits_[i].Get<CarKit>();
                    if (kit == null) {
                        continue;
                    }
                    ary2_.Add(new DataPack(kit).SetOption(0, 1));
                }
                // Guide 15 is cleared for a car target, and guide 24 for a parts target below.
                apdat_.ClearTouchGuide(15);

            } else {
                for (int i = 0; i < store_.stock_.Count; i++) {
                    Parts parts = store_.stock_[i].Get<Parts>();
                    if (parts == null || parts == target.Get<Parts>()) {
                        continue;
                    }
                    
                    ary2_.Add(new DataPack(parts).SetOption(0, 1));
                    if (!apdat_.CheckAlreadyEvent(407)) {
                        apdat_.ExecEvent(407, null, null);
                    }
                }
                apdat_.ClearTouchGuide(24);
            }

            // Selection and scroll restart at the top of the new candidate list.
            select_ = 0;
            scrollValue_ = 0;
        }

        /// <summary>
        /// Builds commands for the parts shown at page_ in ary1_. Command 7 is added when the part
        /// is equipped, 2 and 9 depend on app flags, and 8 is always last. The swipe box gets one
        /// item per command. An empty ary1_ leaves the old commands and swipe box in place.
        /// </summary>
        private void UpdatePartsInfoCommand() {
            if ((ary1_.Size()) <= 0) {
                return;
            }
            Parts parts = (Parts)ary1_.ElementAt(page_);
            List<int> list = new List<int>();
            if (parts.GetEquipCar() != null) {
                list.Add(7);
            }
            if (apdat_.Check(16777216)) {
                list.Add(2);
            }
            if (apdat_.Check(262144)) {
                list.Add(9);
            }
            list.Add(8);
            commands_ = list.ToArray();

            swipeBox_ = new SwipeBox();
            swipeBox_.Init((int)TYPE_TRAINING, 40, commands_.Length, 2, true);
            swipeBox_.scrollEnable_ = false;
        }


        /// <summary>
        /// Builds a preview of the next grade for a car (type 3), kit (9) or parts (1). The copy is
        /// one grade up, at 90% of the original level with integer rounding. Example: level 25
        /// previews 25 * 90 / 100 = 22. list1_ is [old level, new level, old grade, new grade] and
        /// textAry_ is [old name, new name]. Other types leave all three previews null.
        /// </summary>
        private void ResetEvolutionWindow() {
            car_ = null;
            kit_ = null;
            parts_ = null;

            if (data_.type_ == 3) {
                dataList_ = data_.Get<Car>().GetEvolutionCars();

                car_ = new Car(data_.Get<Car>());
                car_.SetGrade(car_.grade_ + 1);
                car_.SetLevel(AppData.ClampMin(data_.Get<Car>().level_ * 90 / 100, 1));
                car_.name_ = Car.GetEvolutionName(car_.GetData(), car_.name_, car_.grade_);

                Car fcar = data_.Get<Car>();
                list1_ = new int[] { fcar.level_, car_.level_, fcar.grade_, car_.grade_ };
                textAry_ = new String[] { fcar.name_, car_.name_ };
            }


            if (data_.type_ == 9) {
                dataList_ = data_.Get<CarKit>().GetEvolutionCars();

                kit_ = new CarKit(data_.Get<CarKit>());
                kit_.grade_++;
                kit_.level_ = AppData.ClampMin(data_.Get<CarKit>().level_ * 90 / 100, 1);
                kit_.name_ = Car.GetEvolutionName(kit_.GetData(), kit_.name_, kit_.grade_);

                CarKit fkit = data_.Get<CarKit>();
                list1_ = new int[] { fkit.level_, kit_.level_, fkit.grade_, kit_.grade_ };
                textAry_ = new String[] { fkit.name_, kit_.name_ };
            }


            if (data_.type_ == 1) {
                dataList_ = data_.Get<Parts>().GetEvolutionParts();

                parts_ = new Parts(data_.Get<Parts>());
                // Parts use GradeUp rather than adding one. The name is read through GetName after
                // the change, so it reflects the new grade.
                parts_.GradeUp();
                parts_.level_ = AppData.ClampMin(data_.Get<Parts>().level_ * 90 / 100, 1);

                Parts fparts = data_.Get<Parts>();
                list1_ = new int[] { fparts.level_, parts_.level_, fparts.grade_, parts_.grade_ };
                textAry_ = new String[] { fparts.GetName(), parts_.GetName() };
            }
        }

        /// <summary>
        /// Rebuilds the store or evolution list into tab tables. arg1_ filters the content: 0 shows
        /// all, 1 items, 2 parts, 3 kits. Tab ids are -1 for all, 0 to 19 for item categories, 100
        /// plus type for parts, 200 for cars and 201 for kits. At the end only dataTable_ survives,
        /// because dataList_ is set back to null.
        /// </summary>
        private void ResetStoreWindow() {
            store_.Sort(null);
            dataList_ = new List<DataPack>();

            List<DataPack> stocks = apdat_.store_.stock_;
            if (type_ == SubForm.TYPE_GARBAGE) {
                stocks = apdat_.store_.GetGarbageStocks();

            } else {
                stocks = apdat_.store_.GetStocks();
            }

            // Per-tab counters: c1 counts items by category (categories must be below 20), c2
            // counts parts by type, and c3 uses index 0 for cars and 1 for kits.
            int[] c1 = new int[20];
            int[] c2 = new int[apdat_.partsTypeData_.Length];
            int[] c3 = new int[10];

            DataPack[] item = new DataPack[apdat_.itemData_.Length];

            for (int i = 0; i < stocks.Count; i++) {
                DataPack pack = stocks[i];
                if (pack.type_ == 4) {
                    if (arg1_ != 0 && arg1_ != 1) {
                        continue;
                    }
                    if (type_ == SubForm.TYPE_EVOLUTION_SELECT) {
                        continue;
                    }

                    ItemData data = pack.Get<ItemData>();
                    c1[data.category_]++;

                    // Items stack by id. The first pack for an id is wrapped in a new DataPack and
                    // added to the list, and later packs only raise its num_.
                    if (item[data.id_] != null) {
                        item[data.id_].num_++;
                    } else {
                        item[data.id_] = new DataPack(pack);
                        dataList_.Add(item[data.id_]);
                    }

                } else if (pack.type_ == 1) {
                    if (arg1_ != 0 && arg1_ != 2) {
                        continue;
                    }
                    Parts p = pack.Get<Parts>();
                    if (type_ == SubForm.TYPE_EVOLUTION_SELECT && apdat_.CheckWorkEvolution(p)) {
                        continue;
                    }
                    c2[p.GetData().type_]++;
                    dataList_.Add(new DataPack(pack));

                } else if (pack.type_ == 9) {
                    if (arg1_ != 0 && arg1_ != 3) {
                        continue;
                    }
                    CarKit kit = pack.Get<CarKit>();
                    if (type_ == SubForm.TYPE_EVOLUTION_SELECT && apdat_.CheckWorkEvolution(kit)) {
                        continue;
                    }
                    c3[1]++;
                    dataList_.Add(new DataPack(pack));
                }
            }


            // ガレージ
            if (type_ == SubForm.TYPE_STORE) {
                if (arg1_ == 0 || arg1_ == 2) {
                    foreach (Car c in apdat_.garage_) {
                        foreach (Parts p in c.parts_) {
                            if (p == null) {
                                continue;
                            }
                            c2[p.GetData().type_]++;
                            dataList_.Add(new DataPack(p));
                        }
                    }
                }
            }

            // Evolution select adds idle cars not already in evolution work, then the parts on
            // idle cars. This part ignores arg1_.
            if (type_ == SubForm.TYPE_EVOLUTION_SELECT) {
                // 未起動のGarageパーツも対象に。
                foreach (Car c in apdat_.garage_) {
                    if (c.state_ != 0 || apdat_.CheckWorkEvolution(c)) {
                        continue;
                    }
                    c3[0]++;
                    dataList_.Add(new DataPack(c));
                }
                foreach (Car c in apdat_.garage_) {
                    if (c.state_ != 0) {
                        // 起動中は×
                        continue;
                    }
                    foreach (Parts p in c.parts_) {
                        if (p == null) {
                            continue;
                        }
                        if (apdat_.CheckWorkEvolution(p)) {
                            continue;
                        }
                        c2[p.GetData().type_]++;
                        dataList_.Add(new DataPack(p));
                    }
                }

                
                if (type_ == SubForm.TYPE_EVOLUTION_SELECT) {
                    // Option 1 marks an entry at its grade limit, 2 marks one with no evolution
                    // target, and 0 marks one that can evolve. The limit is checked first.
                    foreach (DataPack data in dataList_) {
                        if (data.type_ == 3) {
                            Car c = data.Get<Car>();
                            if (c.grade_ >= c.GetGradeLimit()) {
                                data.SetOption(1);
                            } else if (c.GetEvolutionCars().Count <= 0) {
                                data.SetOption(2);
                            } else {
                                data.SetOption(0);
                            }
                            continue;
                        } else if (data.type_ == 9) {
                            CarKit k = data.Get<CarKit>();
                            if (k.grade_ >= k.GetGradeLimit()) {
                                data.SetOption(1);
                            } else if (k.GetEvolutionCars().Count <= 0) {
                                data.SetOption(2);
                            } else {
                                data.SetOption(0);
                            }
                            continue;
                        } else if (data.type_ == 1) {
                            Parts p = data.Get<Parts>();
                            if (p.grade_ >= p.GetGradeLimit()) {
                                data.SetOption(1);
                            } else if (p.GetEvolutionParts().Count <= 0) {
                                data.SetOption(2);
                            } else {
                                data.SetOption(0);
                            }
                            continue;
                        }
                    }
                }

            }

            // Sorting before the tables are built means every tab keeps the sorted order.
            store_.Sort(dataList_);

            List<int> list = new List<int>();
            list.Add(-1);

            for (int i = 0; i < c1.Length; i++) {
                if (c1[i] > 0) {
                    list.Add(i);
                }
            }
            for (int i = 0; i < c3.Length; i++) {
                if (c3[i] > 0) {
                    list.Add(200 + i);
                }
            }
            for (int i = 0; i < c2.Length; i++) {
                if (c2[i] > 0) {
                    list.Add(100 + i);
                }
            }

            // With only one real tab besides "all", that tab is dropped. Example: only type-3
            // parts gives [-1, 103], which becomes [-1].
            if (list.Count == 2) {
                list.RemoveAt(list.Count - 1);
            }

            dataTable_ = new List<DataTable>();
            for (int i = 0; i < list.Count; i++) {
                int tab = list[i];
                DataTable table = new DataTable(0, null);
                table.Id = tab;

                foreach (DataPack cur in dataList_) {
                    bool acc = tab == -1;

                    // Tab 103 decodes to bank 1 (parts), type 3. For -1, C# gives bank 0 and
                    // category -1, so no rule matches, but acc is already true.
                    int bank = tab / 100;
                    int cate = tab % 100;

                    if (cur.type_ == 4 && bank == 0) {
                        if (cate == cur.Get<ItemData>().category_) {
                            acc = true;
                        }
                    }
                    if (cur.type_ == 1 && bank == 1) {
                        if (cate == cur.Get<Parts>().GetData().type_) {
                            acc = true;
                        }
                    }
                    if (cur.type_ == 9 && bank == 2 && cate == 1) {
                        acc = true;
                    }
                    if (cur.type_ == 3 && bank == 2 && cate == 0) {
                        acc = true;
                    }

                    if (acc) {
                        table.List.Add(cur);
                    }
                }

                dataTable_.Add(table);
            }

            dataList_ = null;
        }

        /// <summary>
        /// Starts from the first driver and the first car found across groups, with the first
        /// garage car as a car fallback. A saved pair then overrides both. Slots 25/26 are tried
        /// before 27/28, and a pair is used only when both halves are set. The user value indexes
        /// groups_ directly.
        /// </summary>
        private void GetDefaultCarDriver(out Car car, out Character driver) {
            driver = null;
            car = null;
            for (int i = 0; i < apdat_.groups_.Length; i++) {
                if (driver == null) {
                    driver = apdat_.groups_[i].GetDriver();
                }
                if (car == null) {
                    car = apdat_.groups_[i].car_;
                }
            }
            if (car == null && apdat_.GetCars().Count > 0) {
                car = apdat_.GetCars()[0];
            }

            for (int i = 0; i < 2; i++) {
                int user = -1;
                int car2 = -1;

                if (i == 0) {
                    user = apdat_.save_.ints[25];
                    car2 = apdat_.save_.ints[26];
                } else {
                    user = apdat_.save_.ints[27];
                    car2 = apdat_.save_.ints[28];
                }

                if (user != -1 && car2 != -1) {
                    driver = apdat_.groups_[user].GetDriver();
                    car = apdat_.SearchGarage(car2);
                    break;
                }
            }
        }

        /// <summary>
        /// For flag-8 entries with at least five entries, gathers rival preliminary times from
        /// racers whose team_ is nonzero. It finds the last sorted value below time and returns the
        /// midpoint of it and the value before it. Example: [100,120,140,160] with time 150 returns
        /// 120 + 20 / 2 = 130. Fewer than two values below time returns time unchanged.
        /// </summary>
        private int RevisePreliminaryTime(EntryData entry, int time) {
            if (entry.Check(8L) && entry.entryCount_ >= 5) {
                CircuitData circuit = entry.GetCircuit(-1);
                List<int> dataList = new List<int>();

                for (int i = 0; i < apdat_.mapRace_.racers_.Count; i++) {
                    Human human = apdat_.mapRace_.racers_[i];
                    if (human.team_ != 0) {
                        dataList.Add(circuit.GetPreliminary(entry, human.team_, human.car_, true, human));
                    }
                }
                ArrayUtil.Sort<int>(dataList, null, null);

                int index = 0;
                for (int i = dataList.Count - 1; i >= 0; i--) {
                    if (dataList[i] < time) {
                        index = i + 1;
                        break;
                    }
                }
                if (index > 1) {
                    return dataList[index - 2] + (dataList[index - 1] - dataList[index - 2]) / 2;
                }
            }
            return time;
        }

        /// <summary>
        /// Order matters here: paging and selection reset first, then the tables are rebuilt, then
        /// the swipe box is made from the new tables.
        /// </summary>
        public void ChangeStoreWindow(int type) {
            page_ = 0;
            arg1_ = type;
            select_ = 0;
            scrollValue_ = 0;
            ResetStoreWindow();
            MakeDataTableSwipe();
            GameView.ClearMarker();
        }

        private bool EqualsKit(CarKit kit1, CarKit kit2) {
            return kit1.car_ == kit2.car_ && kit1.grade_ == kit2.grade_ && kit1.level_ == kit2.level_&& kit1.color_ == kit2.color_ && kit1.isLots_ == kit2.isLots_ && kit1.name_ == kit2.name_;
        }

      
        /// <summary>
        /// Draws bobbing arrows that move one pixel every 10 ticks. The wnd[1] arrow shows when the
        /// last item's right edge reaches wnd[1], and the wnd[3] arrow when the first item starts
        /// at or before wnd[3]. Each arrow is vertically centred on its item.
        /// </summary>
        private void DrawSwipeScroll(Graphics g, int[] wnd, SwipeBox swipe) {
            if (swipe.items_.Length <= 0) {
                return;
            }
            
            SwipeBox.SwipeItem last = swipe.items_[swipe.items_.Length - 1];
			if (wnd[1] <= last.x_ + last.Width) {
				apdat_.resCom_.DrawSebAnchor(g, wnd[1] - 1 + (loopCounter_ / 10 % 2), last.y_ + last.Height / 2, 17, 1, 33);
			}
            
            SwipeBox.SwipeItem first = swipe.items_[0];
			if (first.x_ <= wnd[3]) {
				apdat_.resCom_.DrawSebAnchor(g, wnd[3] + 2 - (loopCounter_ / 10 % 2), first.y_ + first.Height / 2, 17, 0, 36);
			}
        }

        /// <summary>
        /// Reports grade, grade limit and evolution cost for a kit, car or parts. Any other type
        /// sets all three to -1.
        /// </summary>
        private int GetGrade(DataPack data, out int limit, out int cost) {
            if (data.type_ == 9) {
                CarKit kit = data.Get<CarKit>();
                limit = kit.GetGradeLimit();
                cost = kit.GetEvolutionCost();
                return kit.grade_;
            } else if (data.type_ == 3) {
                Car fcar = data.Get<Car>();
                limit = fcar.GetGradeLimit();
                cost = fcar.GetEvolutionCost();
                return fcar.grade_;
            } else if (data.type_ == 1) {
                Parts parts = data.Get<Parts>();
                limit = parts.GetGradeLimit();
                cost = parts.GetEvolutionCost();
                return parts.grade_;
            }
            limit = -1;
            cost = -1;
            return -1;
        }
    }

}
