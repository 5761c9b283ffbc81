/*
 * Per-frame update handlers for several screen types of one form class, each returning true when
 * nothing changes or the result of Push or Pop when the screen stack changes. They read key pulses
 * from canvas_ and soft labels from apdat_, and keep progress in shared fields such as frame_,
 * select_, value1_, page_ and the ary and list fields. A child form is kept in dialog_, and its
 * result_ is read on a later frame once that form has closed. The compose screen moves material
 * DataPacks between a candidate list and fixed slots, then pays and pushes an execute screen.
 * Other handlers animate results, pay sponsors, scrap or tune cars and open shop purchases, and
 * the two-letter methods compare records for sorting.
 */
using System;
using System.Collections.Generic;

using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

using java.lang;
using java.util;

using main;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// 車or部品合成の形式
        /// </summary>
        bool TYPE_COMPOSE_MATERIAL_Update()
        {
            // Chooses the compose target. With car_ set, a tab value of -1 at the current page
            // means the car itself, and any other tab value is a parts slot index of car_. Without
            // car_, parts_ is the target.
            game.DataPack dp = null;
            game.Car car = null;
            game.Parts parts = null;
            if (car_ != null)
            {
                if (tabs_[page_] == -1)
                {
                    car = car_;
                }
                else
                {
                    parts = car_.parts_[tabs_[page_]];
                }
            }
            else
            {
                parts = parts_;
            }
            // A child dialog's answer is read on the frame after it closes. The evolution window
            // pops this screen with result 1 as soon as its answer is anything other than -1.
            if (dialog_ != null)
            {
                if (dialog_.type_ == TYPE_EVOLUTION_WINDOW)
                {
                    if (dialog_.result_ != -1)
                    {
                        return Pop(1);
                    }
                }
                else if (dialog_.result_ == 0)
                {
                    // Result 0 with dialogId 1 is the yes answer to the equipped-car warning.
                    // object_ holds the record saved when the warning was raised, {100, slot
                    // index, candidate row, push flag}, and the add is finished here in the same
                    // way as the direct path below.
                    if (dialog_.dialogId_ == 1)
                    {
                        int[] save = (int[])object_;
                        dp = (game.DataPack)ary2_.ElementAt(save[2]);
                        ary1_.SetElementAt(dp, save[1]);
                        dp.opt_[0]++;
                        apdat_.PlaySe(SubForm.TYPE_TUNEUP_GROUP);
                        ary3_.Add(save);
                    }
                    else
                    {
                        // Any other yes answer is the compose confirmation. The summed cost of
                        // every slot is paid, and the execute screen gets its own copy of the slot
                        // contents. Only after that are the slots cleared, so clearing them does
                        // not empty what the execute screen holds.
                        int cost = 0;
                        for (int i = 0; i < ary1_.Size(); i++)
                        {
                            cost += apdat_.GetComposeCost(car, parts, (game.DataPack)ary1_.ElementAt(i));
                        }
                        apdat_.SubMoney(cost, true);
                        SubForm subForm = new SubForm(TYPE_COMPOSE_EXECUTE);
                        subForm.car_ = car;
                        subForm.parts_ = parts;
                        subForm.ary1_ = new java.util.Vector();
                        for (int i = 0; i < ary1_.Size(); i++)
                        {
                            subForm.ary1_.Add(ary1_.ElementAt(i));
                        }
                        Push(subForm);
                        // opt_[0] counts how many copies of a candidate sit in slots, and opt_[1]
                        // how many are available. Committing subtracts the placed copies: 3
                        // available with 2 placed leaves 1 available and 0 placed.
                        for (int i = 0; i < ary2_.Size(); i++)
                        {
                            game.DataPack d = (game.DataPack)ary2_.ElementAt(i);
                            if (d.opt_[0] <= 0)
                            {
                                continue;
                            }
                            d.opt_[1] -= d.opt_[0];
                            d.opt_[0] = 0;
                        }
                        dialog_ = null;
                        for (int i = 0; i < ary1_.Size(); i++)
                        {
                            ary1_.SetElementAt(null, i);
                        }
                        return true;
                    }
                }
                // Other answers, such as no or a different dialog, only drop the dialog so the
                // screen takes input again.
                dialog_ = null;
            }
            // A swipe to another page re-targets the screen with a fresh DataPack and ends this
            // frame early, so no key is handled against the old target.
            int backup = page_;
            if (swipeBox_ != null)
            {
                if (swipeBox_.GetDecide() != -1)
                {
                    page_ = swipeBox_.GetDecide();
                    swipeBox_.CancelDecide();
                    surface.GameView.ClearMarker();
                }
            }
            if (backup != page_ && car_ != null)
            {
                if (tabs_[page_] == -1)
                {
                    dp = new game.DataPack(car_);
                }
                else
                {
                    dp = new game.DataPack(car_.parts_[tabs_[page_]]);
                }
                SetComposeTarget(dp);
                return true;
            }
            // blank is true when the target already sits at its level limit. It blocks both the
            // material selection and the compose key below.
            bool blank = false;
            if (car != null)
            {
                blank = (car.level_ >= car.GetBodyStyle().levelLimit_);
            }
            if (parts != null)
            {
                blank = (parts.level_ >= parts.GetPartsType().levelLimit_);
            }
            // Walks backwards so RemoveElementAt does not skip entries. Only records whose first
            // element is exactly 1 or -1 advance element 3, and each is dropped once element 3
            // reaches element 4.
            for (int i = ary3_.Size() - 1; i >= 0; i--)
            {
                int[] data = (int[])ary3_.ElementAt(i);
                if (data[0] == -1 || data[0] == 1)
                {
                    data[3]++;
                    if (data[3] >= data[4])
                    {
                        ary3_.RemoveElementAt(i);
                    }
                }
            }
            ScrollControl(ary2_.Size(), 5);
            // Moving the cursor to another row resets the toggle direction. value1_ 0 means the
            // next press on the row adds a copy, and 1 means it removes one.
            if (value2_ != select_)
            {
                value1_ = 0;
                value2_ = select_;
            }
            if (ary2_.Size() > 0 && !blank)
            {
                dp = (game.DataPack)ary2_.ElementAt(select_);
                bool push = false;
                int pm = 0;
                // Repeated presses on one row add copies while copies remain and a slot is free,
                // then flip to removing until none are placed, then flip back. With 2 available
                // and enough free slots the presses go add, add, remove, remove, add. While ary3_
                // still holds records the direction may not flip, so such a press does nothing.
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    push = true;
                    if (dp.opt_[0] < dp.opt_[1] && ary1_.Contains(null))
                    {
                        if (dp.opt_[0] == 0 || value1_ == 0)
                        {
                            if (value1_ == 1 && ary3_.Size() > 0)
                            {
                            }
                            else
                            {
                                pm = 1;
                                value1_ = 0;
                            }
                        }
                        else if (dp.opt_[0] > 0)
                        {
                            if (value1_ == 0 && ary3_.Size() > 0)
                            {
                            }
                            else
                            {
                                pm = -1;
                                value1_ = 1;
                            }
                        }
                    }
                    else
                    {
                        if (dp.opt_[0] > 0)
                        {
                            if (value1_ == 0 && ary3_.Size() > 0)
                            {
                            }
                            else
                            {
                                pm = -1;
                                value1_ = 1;
                            }
                        }
                    }
                }
                // These two keys force an add or a remove, replacing whatever the press above
                // chose.
                if (canvas_.CheckKeyPulse(67108864))
                {
                    pm = 1;
                    value1_ = 0;
                }
                else if (canvas_.CheckKeyPulse(134217728))
                {
                    pm = -1;
                    value1_ = 0;
                }
                // Despite its name the flag is true for a locked part or kit, for a locked car,
                // and for a car whose IsFameEntry is true. Such rows are never added or removed.
                bool nolock = false;
                if (dp.type_ == 1)
                {
                    nolock = dp.Get<game.Parts>().lock_;
                }
                if (dp.type_ == 3)
                {
                    nolock = dp.Get<game.Car>().lock_ || dp.Get<game.Car>().IsFameEntry();
                }
                if (dp.type_ == 9)
                {
                    nolock = dp.Get<game.CarKit>().lock_;
                }
                if (!nolock)
                {
                    int index = -1;
                    // Adding takes the first free slot. dialog_ is always null at this point,
                    // because every path above that kept it has returned. So the check after the
                    // car test only fires when the equipped-parts warning was just built.
                    if (pm > 0 && dp.opt_[0] < dp.opt_[1])
                    {
                        index = ary1_.IndexOf(null);
                        if (index != -1)
                        {
                            if (dp.type_ == 3)
                            {
                                game.Car c = dp.Get<game.Car>();
                                bool isEquip = false;
                                for (int i = 0; i < c.parts_.Length; i++)
                                {
                                    if (c.parts_[i] != null)
                                    {
                                        isEquip = true;
                                    }
                                }
                                if (isEquip)
                                {
                                    dialog_ = MakeDialog(LT("装備中のパーツを外して\n車を合成に使います"), LT(BUTTONSTR_HAI_IIE));
                                }
                            }
                            if (dialog_ != null)
                            {
                                dialog_.dialogId_ = 1;
                                // The pending add is parked in object_ so the dialog branch at the
                                // top can finish it on a yes. On any other answer nothing is
                                // placed.
                                object_ = new int[] { 100, index, select_, push ? 1 : 0 };
                                return Push(dialog_);
                            }
                            ary1_.SetElementAt(dp, index);
                            dp.opt_[0]++;
                            apdat_.PlaySe(SubForm.TYPE_TUNEUP_GROUP);
                            // Each add or remove records {100 or -100, slot, row, push flag} in
                            // ary3_. While ary3_ is not empty, the toggle direction stays fixed.
                            ary3_.Add(new int[] { 100, index, select_, push ? 1 : 0 });
                        }
                    }
                    else
                    {
                        if (pm < 0 && 0 < dp.opt_[0])
                        {
                            // Looks up the slot holding this same object. With several copies
                            // placed, the last matching slot is the one cleared.
                            for (int i = 0; i < ary1_.Size(); i++)
                            {
                                game.DataPack d = (game.DataPack)ary1_.ElementAt(i);
                                if (d == null)
                                {
                                    continue;
                                }
                                if (dp.type_ == 3 && dp.Get<game.Car>() == d.Get<game.Car>())
                                {
                                    index = i;
                                }
                                if (dp.type_ == 9 && dp.Get<game.CarKit>() == d.Get<game.CarKit>())
                                {
                                    index = i;
                                }
                                if (dp.type_ == 1 && dp.Get<game.Parts>() == d.Get<game.Parts>())
                                {
                                    index = i;
                                }
                                if (dp.type_ == 4 && dp.Get<data.ItemData>() == d.Get<data.ItemData>())
                                {
                                    index = i;
                                }
                            }
                            if (index != -1)
                            {
                                ary1_.Set(null, index);
                                dp.opt_[0]--;
                                apdat_.PlaySe(SubForm.TYPE_DEVCAR_GROUP);
                                ary3_.Add(new int[] { -100, index, select_, push ? 1 : 0 });
                            }
                        }
                    }
                }
            }
            // Starting a compose needs a target below its level limit. The cost is summed over
            // every slot, empty ones included. Cars and kits of rank 8 or more are counted so the
            // warning about A rank or higher material can be shown. When the sum is zero the key
            // does nothing, and payment happens only after the yes answer handled at the top.
            if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2) && !blank)
            {
                int cost = 0;
                int r = 0;
                for (int i = 0; i < ary1_.Size(); i++)
                {
                    dp = (game.DataPack)ary1_.ElementAt(i);
                    if (dp != null)
                    {
                        if (dp.type_ == 3 && dp.Get<game.Car>().GetRank() >= 8)
                        {
                            r++;
                        }
                        else if (dp.type_ == 9 && dp.Get<game.CarKit>().GetRank() >= 8)
                        {
                            r++;
                        }
                    }
                    cost += apdat_.GetComposeCost(car, parts, dp);
                }
                if (cost > 0)
                {
                    if (!apdat_.CheckMoney(cost))
                    {
                        return Push(LT("お金が足りません"), 0, cost);
                    }
                    if (r > 0)
                    {
                        return Push(LT("Aﾗﾝｸ以上の素材がありますが、\n合成を開始しますか？"), LT(SubForm.BUTTONSTR_HAI_IIE), 1);
                    }
                    else
                    {
                        return Push(LT("素材を消費して、\n合成を開始します"), LT(SubForm.BUTTONSTR_HAI_IIE));
                    }
                }
            }
            else
            {
                // When the compose key was not pressed or the target is at its limit, soft label 3
                // leaves the screen and soft label 30 flips mode_ between 0 and 1.
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
                if (apdat_.IsPushSoftLabel(30))
                {
                    mode_ = (mode_ + 1) % 2;
                }
            }
            return true;
        }

        /// <summary>
        /// Lists parts to pick as a compose target. The compose screen opened from here is kept in
        /// dialog_, and a result_ other than -1 closes this screen with that same result, so a
        /// finished compose returns straight through.
        /// </summary>
        bool TYPE_COMPOSE_PARTS_SELECT_Update()
        {
            if (dialog_ != null)
            {
                if (dialog_.result_ != -1)
                {
                    return Pop(dialog_.result_);
                }
                dialog_ = null;
            }
            game.Parts dp = ControlPartsTable();
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // Only parts whose HasLevel is true can be opened. The chosen part goes in parts_,
                // so the compose screen takes its no-car path.
                if (dp != null && dp.HasLevel())
                {
                    dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                    dialog_.parts_ = dp;
                    return Push(dialog_);
                }
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        /// <summary>
        /// 車を廃棄
        /// </summary>
        bool TYPE_ANALYSIS_Update()
        {
            // Frame-driven scrap result: sounds play at frames 1 and 50, and input is taken only
            // after frame_ passes TYPE_GIFT.
            frame_++;
            if (frame_ == 1)
            {
                apdat_.PlaySe(SubForm.TYPE_REPAIR_CAR);
            }
            if (frame_ == 50)
            {
                apdat_.PlaySe(SubForm.TYPE_DUMMY5);
            }
            if (frame_ > SubForm.TYPE_GIFT)
            {
                mode_ = 1;
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    // On confirm the equipped parts go back to store_ before the car is removed.
                    // The car's nitro and the value1_ research points are added, kit_ goes to the
                    // Store instance, and everything is saved at once.
                    foreach (var parts in car_.parts_)
                    {
                        if (parts != null)
                        {
                            store_.Add(parts, false);
                        }
                    }
                    apdat_.AddNitro(car_.nitro_, false);
                    apdat_.AddResearch(value1_);
                    apdat_.RemoveGarageCar(car_);
                    game.Store store = game.Store.GetInstance();
                    store.Add(kit_);
                    apdat_.AutoSave();
                    return Pop();
                }
            }
            return true;
        }

        /// <summary>
        /// パーツをチューンナップ
        /// </summary>
        bool TYPE_TUNEUPD_PARTS_Update()
        {
            // Input opens only after frame_ passes TYPE_DUMMY5, and a sound is played at frame 24.
            frame_++;
            if (frame_ > SubForm.TYPE_DUMMY5)
            {
                mode_ = 1;
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    // Confirming spends the tune bonus of car data arg2_ and counts one more
                    // tune-up of kind arg3_ before saving.
                    apdat_.carData_[arg2_].tuneBonus_ = 0;
                    apdat_.carData_[arg2_].tuneCount_[arg3_]++;
                    apdat_.AutoSave();
                    return Pop();
                }
            }
            if (frame_ == 24)
            {
                apdat_.PlaySe(7);
            }
            return true;
        }

        /// <summary>
        /// 構成変更完了
        /// </summary>
        bool TYPE_UPGRADE_FINISH_Update()
        {
            // frame_ is not advanced here, so the screen waits for frame_ to reach 17. With
            // DEBUG_CMD on, key state 64 sets frame_ to 17 and closes the screen on the same
            // frame.
            if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    return Pop();
                }
            }
            return true;
        }

        /// <summary>
        /// 開発で判明した数値
        /// </summary>
        bool TYPE_DEVELOPED_MACHINE_Update()
        {
            game.Group span = apdat_.groups_[arg1_];
            game.Car car = span.car_;
            // frame2_ gives a 10-frame pause before the count-up starts.
            frame2_++;
            if (frame2_ < 10)
            {
                return true;
            }
            // l maps display rows 0, 1 and 2 to list4_ entries 1, 2 and 3. Each frame the current
            // row moves toward its target by the gap divided by 5, passed through AppData.ClampMin
            // with 1, so a gap of 50 gives 10. Once the row equals its target, select_ moves to
            // the next row.
            int[] l = new int[] { 1, 2, 3 };
            if (select_ < list1_.Length)
            {
                int v = list4_[l[select_]];
                if (v != list1_[select_])
                {
                    list1_[select_] += AppData.ClampMin((v - list1_[select_]) / 5, 1);
                }
                else
                {
                    select_++;
                }
            }
            // After the last row the result waits for confirm, then keeps the higher of each
            // stored record and the shown value.
            if (select_ >= list1_.Length)
            {
                frame_++;
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    data.CarData cd = car.GetData();
                    for (int i = 0; i < list1_.Length; i++)
                    {
                        if (cd.highRecord_[i] < list1_[i])
                        {
                            cd.highRecord_[i] = list1_[i];
                        }
                    }
                    // point is list3_[0] as a percent of list3_[1]; point2 divides by list3_[1] +
                    // 30, so it needs a larger margin. With {130, 100}, point is 130 and point2 is
                    // 13000 / 130 = 100. Below 100, jingle_ is 6 and one of two events runs, split
                    // at 60. From 100 up, jingle_ is 5 and point2 is compared with TYPE_PARTS_INFO
                    // and then TYPE_EVOLUTION_WINDOW to pick one of three events.
                    int point = list3_[0] * 100 / list3_[1];
                    int point2 = list3_[0] * 100 / (list3_[1] + 30);
                    if (point >= 100)
                    {
                        jingle_ = 5;
                    }
                    else
                    {
                        jingle_ = 6;
                    }
                    if (point < 60)
                    {
                        apdat_.ExecEvent(SubForm.TYPE_LT_001);
                    }
                    else if (point < 100)
                    {
                        apdat_.ExecEvent(SubForm.TYPE_ASSIGN_CHANGE);
                    }
                    else if (point2 < SubForm.TYPE_PARTS_INFO)
                    {
                        apdat_.ExecEvent(SubForm.TYPE_FAME_LIST);
                    }
                    else if (point2 < SubForm.TYPE_EVOLUTION_WINDOW)
                    {
                        apdat_.ExecEvent(SubForm.TYPE_FAME_EVENT);
                    }
                    else
                    {
                        apdat_.ExecEvent(SubForm.TYPE_FAME_CAR_SELECT);
                    }
                    return Pop();
                }
            }
            return true;
        }

        /// <summary>
        /// スポンサー資金配分
        /// </summary>
        bool TYPE_SPONSOR_PAY_Update()
        {
            // page_ 0 is the pay-out animation. page_ 1 is a second confirm, shown only when a
            // contracted sponsor gives a lasting benefit.
            data.SponsorData[] sponsors = apdat_.GetContractSponsors();
            bool quit = false;

            if (page_ == 0)
            {
                frame_++;
                // select_ starts at -1 and becomes 0 after 10 frames, which starts the first
                // sponsor row.
                if (select_ == -1 && frame_ > 10)
                {
                    select_++;
                    frame_ = 0;
                    value1_ = 0;
                }
                if (0 <= select_ && select_ < sponsors.Length)
                {
                    data.SponsorData sponsor = sponsors[select_];
                    long[] pay = qlistL1_[select_];
                    // Each sponsor row fills one cell per frame: cell 0 gets 1, cell 1 the base
                    // pay and cell 2 the bonus pay. Setting frame_ to -10 then delays the next
                    // sponsor by 11 frames, because the test is frame_ > 0.
                    if (frame_ > 0)
                    {
                        if (value1_ == 0)
                        {
                            pay[value1_] = 1;
                            value1_++;
                            frame_ = 0;
                        }
                        else if (value1_ == 1)
                        {
                            pay[value1_] = sponsor.GetBasePay();
                            value1_++;
                            frame_ = 0;
                        }
                        else if (value1_ == 2)
                        {
                            pay[value1_] = sponsor.GetBonusPay();
                            frame_ = -10;
                            value1_ = 0;
                            select_++;
                            apdat_.PlaySe(70);
                        }
                    }
                }
                else if (select_ == sponsors.Length)
                {
                    // After the sponsor rows, the total row qlistL1_[sponsors.Length] shows
                    // valueL1_ from frame 2, with a sound on that frame. select_ moves on after
                    // frame 6.
                    if (frame_ == 2)
                    {
                        apdat_.PlaySe(70);
                    }
                    if (frame_ > 1)
                    {
                        long[] data = qlistL1_[sponsors.Length];
                        data[0] = valueL1_;
                    }
                    if (frame_ > 6)
                    {
                        frame_ = 0;
                        select_++;
                    }
                }
                // Money is paid only once select_ reaches qlistL1_.Length and the player confirms.
                if (select_ == qlistL1_.Length)
                {
                    if (apdat_.IsPushSoftLabel(3, 1048576))
                    {
                        // ここでお金を振り込む
                        apdat_.AddReport(0, 1, valueL1_);
                        apdat_.AddMoney(valueL1_, true);
                        // Every sponsor entry loses its attention and a tenth of its satisfaction,
                        // rounded down, so 55 becomes 49. Any state 2 sponsor with benefit type 2
                        // leads to page 1 instead of closing at once.
                        int num = 0;
                        foreach (var st in apdat_.sponsorData_)
                        {
                            if (st == null)
                            {
                                continue;
                            }
                            st.attention_ = 0;
                            st.satisfaction_ = st.satisfaction_ * 90 / 100;
                            if (st.state_ == 2)
                            {
                                if (st.benefitType_ == 2)
                                {
                                    num++;
                                }
                            }
                        }
                        if (num > 0)
                        {
                            page_ = 1;
                            frame_ = 0;
                        }
                        else
                        {
                            quit = true;
                        }
                    }
                }
            }
            else
            {
                if (apdat_.IsPushSoftLabel(3, 1048576))
                {
                    quit = true;
                }
            }

            if (quit)
            {
                // Sponsors at or above their satisfaction maximum are reset to 0, and while
                // unclaimed rewards remain they get the next one as a delayed script. The script
                // is event 409's unless the sponsor has its own bonusScript_. The text is the
                // sponsor name, post and item text joined by tabs. The delay is 20 + num *
                // TYPE_OFFER, so successive rewards do not start together.
                int num = 0;
                for (int i = 0; i < sponsors.Length; i++)
                {
                    data.SponsorData sponsor = sponsors[i];
                    if (sponsor.satisfaction_ >= sponsor.GetSatisfactionMax())
                    {
                        sponsor.satisfaction_ = 0;
                        if (sponsor.rewardsGet_ < sponsor.rewards_.Length)
                        {
                            apdat_.save_.ints[8] = sponsor.character_;
                            data.ItemData item = apdat_.itemData_[sponsor.rewards_[sponsor.rewardsGet_][0]];
                            int stock = sponsor.rewards_[sponsor.rewardsGet_][1];
                            int[][] s = apdat_.eventData_[409].execsScript_;
                            if (sponsor.bonusScript_ != null && sponsor.bonusScript_.Length > 0)
                            {
                                s = sponsor.bonusScript_;
                            }
                            var name = item.name_;
                            // A stock above 1 appends the count text, with a separating space only
                            // when the item name is not empty.
                            if (stock > 1)
                            {
                                if (name.Length > 0)
                                {
                                    name += " ";
                                }
                                name += item.GetNumText(stock);
                            }
                            apdat_.AddDelayScript(s, sponsor.name_ + "\t" + sponsor.post_ + "\t" + name, new int[] { sponsor.id_, sponsor.rewardsGet_ }, 20 + num * SubForm.TYPE_OFFER);
                            sponsor.rewardsGet_++;
                            num++;
                        }
                    }
                }

                // 永続的な資金援助を開始
                foreach (data.SponsorData sponsor in sponsors)
                {
                    // Lasting support for benefit type 2 first empties the stock of any useAfter_
                    // item. The item named by benefitContents_ is then topped up to benefitValue_
                    // and never lowered: a value of 3 with stock 1 adds 2, while stock 5 stays.
                    // Event 410 runs only if it has not run before.
                    if (sponsor.benefitType_ == 2)
                    {
                        data.ItemData data1 = apdat_.itemData_[sponsor.benefitContents_];
                        data.ItemData data2 = data1.useAfter_ == -1 ? null : apdat_.itemData_[data1.useAfter_];
                        if (data2 != null)
                        {
                            data2.SubStock(data2.GetStock());
                        }
                        int diff = sponsor.benefitValue_ - data1.GetStock();
                        if (diff > 0)
                        {
                            data1.AddStock(diff);
                        }
                        if (!apdat_.CheckAlreadyEvent(410))
                        {
                            apdat_.save_.ints[8] = sponsor.character_;
                            apdat_.ExecEvent(410, data1.name_);
                        }
                    }
                }

                return Pop();
            }
            return true;
        }

        bool TYPE_EMPROY_GROUP_Update()
        {
            // The left and right repeat keys wrap page_ around the group list. Adding the length
            // before the modulo keeps the result non-negative, so with 4 groups page 0 goes to 3.
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
            {
                page_ = (page_ - 1 + apdat_.groups_.Length) % apdat_.groups_.Length;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
            {
                page_ = (page_ + 1 + apdat_.groups_.Length) % apdat_.groups_.Length;
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // Confirm returns the shown group index in result_; soft label 3 closes without
                // setting it.
                result_ = page_;
                return Pop();
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        private void BuyBillingItem(data.ItemData item)
        {
            system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
            system.billing.ui.BillingItem bilItem = billing.GetItem(item.productId_);

            // The item counts as sold out when its billing state is 1 or its saleNum_ is 0, and
            // then only the shop owner's sold-out message is pushed.
            bool soldout = bilItem.GetState() == 1;
            if ((item != null) && (item.saleNum_ == 0))
            {
                soldout = true;
            }
            if (soldout)
            {
                Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.KairoText.LT("あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。"), "-1"));
            }
            else
            {
                system.KairoService service = system.KairoService.GetInstance();
                // Service flag 524288 marks that the real-money notice was shown. The three
                // messages appear once, the flag is set, and a failed save is ignored so the
                // purchase goes on.
                if (!service.Check(524288))
                {
                    Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.KairoText.LT("おや、お目が高いですね。"), string.Empty));
                    Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.KairoText.LT("こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。"), string.Empty));
                    Push(MakeTalkForm(system.billing.MyBilling.SHOP_OWNER, system.KairoText.LT("ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。"), string.Empty));
                    service.On(524288);
                    try
                    {
                        service.Save();
                    }
                    catch (System.Exception) { }
                }
                // Items 20 and 21 keep the current dialog_ form instead of a new buy form. Either
                // way that form gets the billing item and skipUpdateBillingSales_ before it is
                // pushed.
                if (item.id_ != 20 && item.id_ != 21)
                {
                    dialog_ = new SubForm(TYPE_BUY_BILLING_ITEM);
                }
                dialog_.billingItem_ = bilItem;
                dialog_.skipUpdateBillingSales_ = true;
                Push(dialog_);
            }
        }

        /// <summary>
        /// 宝くじカテゴリー決定
        /// </summary>
        /// <param name="category">カテゴリー番号</param>
        void DecideLotteryCategory(int category)
        {
            // Keeps the lotteries of the chosen category in lotData_ order, skipping null entries.
            // The swipe box is then rebuilt so its item count matches the new list.
            lotMan_.category_ = category;
            System.Collections.Generic.List<data.LotData> lli = new System.Collections.Generic.List<data.LotData>();
            foreach (data.LotData data in apdat_.lotData_)
            {
                if (data == null)
                {
                    continue;
                }
                if (data.category_ != lotMan_.category_)
                {
                    continue;
                }
                lli.Add(data);
            }
            lotMan_.lotteries_ = lli.ToArray();
            swipeBox_ = new game.ui.SwipeBox();
            swipeBox_.Init(TYPE_COMPOSE_MATERIAL, TYPE_LEVELUP_MACHINE_PARTS, lotMan_.lotteries_.Length, 0, true);
        }

        /// <summary>
        /// Returns the sort_ difference of car data x and y, which gives ascending order when a
        /// negative result sorts first.
        /// </summary>
        long qi(int x, int y)
        {
            return apdat_.carData_[x].sort_ - apdat_.carData_[y].sort_;
        }

        /// <summary>
        /// Compares int arrays by their third element.
        /// </summary>
        static long qp(int[] x, int[] y)
        {
            return x[2] - y[2];
        }

        /// <summary>
        /// Works like qp for object arrays whose third element is a boxed int; any other type there
        /// throws on the cast.
        /// </summary>
        static long qq(object[] x, object[] y)
        {
            return (int)x[2] - ((int)y[2]);
        }

        /// <summary>
        /// Reversed integer comparison, giving descending order.
        /// </summary>
        static long qr(int x, int y)
        {
            return y - x;
        }

        /// <summary>
        /// Orders license indexes by the date of their entry's winning record divided by 1000.
        /// Licenses not in state 2, or without a winning record, use int.MaxValue and so come last.
        /// </summary>
        long qw(int x, int y)
        {
            int x2 = int.MaxValue;
            int y2 = int.MaxValue;
            if (apdat_.licenseData_[x].state_ == 2)
            {
                if (apdat_.entryData_[apdat_.licenseData_[x].entry_].winningRecord_ != null)
                {
                    x2 = (int)(apdat_.entryData_[apdat_.licenseData_[x].entry_].winningRecord_.date_ / 1000L);
                }
            }
            if (apdat_.licenseData_[y].state_ == 2)
            {
                if (apdat_.entryData_[apdat_.licenseData_[y].entry_].winningRecord_ != null)
                {
                    y2 = (int)(apdat_.entryData_[apdat_.licenseData_[y].entry_].winningRecord_.date_ / 1000L);
                }
            }
            return x2 - y2;
        }

        /// <summary>
        /// Puts the newest history record first.
        /// </summary>
        static long qx(game.History.Record x, game.History.Record y)
        {
            return y.date_ - x.date_;
        }

        /// <summary>
        /// Orders training indexes by cost, highest first.
        /// </summary>
        long qy(int x, int y)
        {
            return apdat_.trainingData_[y].cost_ - apdat_.trainingData_[x].cost_;
        }

        /// <summary>
        /// Starts a new game with the entered text_ and the color of human_.
        /// </summary>
        void qz()
        {
            apdat_.NewGame(text_, human_.color_);
        }

        /// <summary>
        /// Orders online teams by league points, lowest first.
        /// </summary>
        static long ra(game.multiplay.OnlineTeam x, game.multiplay.OnlineTeam y)
        {
            return x.leaguePoint_ - y.leaguePoint_;
        }

        class MatchRankingRecord
        {
            public int rank_;
            public int friendId_;
            public string teamName_;
            public int score_;
            public game.Owner owner_;
        }

        class UserException : System.Exception
        {
            public UserException(string msg) : base(msg)
            {
            }
        }

        /// <summary>
        /// Bundles the init, per-frame update and draw callbacks of one screen process; its update
        /// returns bool in the same way as the handlers above.
        /// </summary>
        public class Process
        {
            public delegate void Init();
            public delegate bool Update();
            public delegate void Draw(Graphics g);
            public Init init_;
            public Update update_;
            public Draw draw_;
            public Process(Init init, Update update, Draw draw)
            {
                init_ = init;
                update_ = update;
                draw_ = draw;
            }
        }


        public delegate void ButtonRender(Graphics g, int x, int y, int width, int heght);
    }
}
