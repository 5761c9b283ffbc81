/*
 * Per-frame input and animation handlers for the SubForm screen types, each working on the state
 * that the matching Init method prepared. A handler returns true to keep the form open, or the
 * result of Push or Pop when it opens a child form or closes itself. Child forms are kept in
 * dialog_, read on a later update and then cleared. Timed screens step frame_ and mode_ counters
 * to sequence sounds and effects. Several screens change money, items, fuel or save data only once
 * the player confirms.
 */
using System;
using System.Collections.Generic;

using kairo.common.cfg;

using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.io;

using main;
using java.util;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {

        // 施設一覧
        bool TYPE_BUILD_LIST_Update()
        {
            // Seven rows are visible; Enter pushes the info form for the selection and pops this
            // list in the same update, so the info form takes its place.
            ScrollControl(ary1_.Size(), 7);
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                SubForm f1 = new SubForm(TYPE_BUILD_INFO);
                f1.building_ = (game.map.Building)ary1_.ElementAt(select_);
                Push(f1);
                return Pop();
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // ヒントウィンドウ
        bool TYPE_STATUS_HINT_Update()
        {
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // Hint events are numbered from 362, one per row, so select_ 2 runs event 364.
                apdat_.ExecEvent(362 + select_, null, null);
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // カラー設定
        bool TYPE_CAR_COLOR_SELECT_Update()
        {
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // With arg1_ 1 the colour is written to the car at once; either way the choice
                // goes back to the opener through Pop.
                if (arg1_ == 1)
                {
                    car_.color_ = select_;
                }
                return Pop(select_);
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // チューンアップ：車両選択
        bool TYPE_TUNE_MACHINE_Update()
        {
            // dialog_ is the group picker opened below; a result other than -1 is the chosen group
            // index, which starts tuning.
            if (dialog_ != null)
            {
                if (dialog_.result_ != -1)
                {
                    game.Group grp = apdat_.groups_[dialog_.result_];
                    data.CarData cData = apdat_.carData_[list1_[page_]];
                    int gain = cData.GetTuneResearch(select_);
                    // The group gets mechanic work 4 on the shown car and stat, and the research
                    // cost is stored on the group and then subtracted.
                    grp.SetMechanicWork(4, 0, true);
                    grp.mecCar_ = cData.id_;
                    grp.mecCarTune_ = select_;
                    grp.mecCostPoint_ = gain;
                    apdat_.ResetRoomObjects(grp.id_);
                    apdat_.SubResearch(gain);
                    apdat_.save_.ints[8] = grp.GetMainTalkChara();
                    apdat_.ExecEvent(TYPE_CAR_COLOR_SELECT, MyFormBase.LT(cData.name_), null);

                    // A started tune returns -1, while backing out returns the shown car id.
                    result_ = -1;
                    return Pop();
                }
                dialog_ = null;
            }
            // Event 211 runs once before any input is handled on this screen; that update ends
            // there.
            if (!apdat_.CheckAlreadyEvent(211))
            {
                apdat_.ExecEvent(211, null, null);
                return true;
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
            {
                // Paging wraps: with 3 cars, left from page 0 gives (0 - 1 + 3) % 3 = 2.
                page_ = (page_ - 1 + list1_.Length) % list1_.Length;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
            {
                page_ = (page_ + 1 + list1_.Length) % list1_.Length;
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP))
            {
                // Four tuning stats, wrapping in the same way.
                select_ = (select_ - 1 + 4) % 4;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN))
            {
                select_ = (select_ + 1 + 4) % 4;
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(1))
            {
                data.CarData cData = apdat_.carData_[list1_[page_]];
                // Tuning starts only below the tune maximum and when no group is tuning this car;
                // research is checked against save slot 21 when the cost is positive.
                if (cData.tuneCount_[select_] < cData.GetTuneMax() && apdat_.GetTuneCarGroup(cData.id_) == -1)
                {
                    int gain = cData.GetTuneResearch(select_);
                    if (gain > 0 && apdat_.save_.ints[21] < gain)
                    {
                        // A shortage opens a notice with the needed amount instead of the group
                        // picker.
                        return Push(LT("<pic=pt>研究データが不足しています"), 1, gain);
                    }
                    apdat_.ExecEvent(TYPE_OWNER_INFO, MyFormBase.LT(cData.name_), null);
                    dialog_ = new SubForm(TYPE_TUNEUP_GROUP);
                    dialog_.carData_ = cData;
                    dialog_.arg1_ = select_;
                    return Push(dialog_);
                }
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                result_ = list1_[page_];
                return Pop();
            }
            return true;
        }

        // 整備士訓練：訓練プラン選択
        bool TYPE_MEC_TRAINING_PLAN_Update()
        {
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // 整備士訓練：訓練実行
        bool TYPE_MEC_TRAINING_RESULT_Update()
        {
            // Modes 0 and 1 each wait 10 frames, mode 2 pours the gained exp into the characters,
            // and mode 3 waits for Enter.
            frame_++;
            if (mode_ == 0 && frame_ >= 10)
            {
                mode_ = 1;
                frame_ = 0;
            }
            if (mode_ == 1 && frame_ >= 10)
            {
                mode_ = 2;
                frame_ = 0;
            }
            if (mode_ == 2)
            {
                bool end = true;
                for (int r = 0; r < qlist1_.Length; r++)
                {
                    int[] row = qlist1_[r];
                    int upval = row[1];
                    if (upval <= 0)
                    {
                        continue;
                    }
                    end = false;
                    data.Character chara = apdat_.characters_[row[0]];
                    // The step per frame is a twentieth of what is left, at least 4 and never more
                    // than what is left: 100 left moves 5, 30 left moves 4, 3 left moves 3.
                    int num = main.AppData.ClampMin((int)(upval / 20), 4);
                    int next = chara.GetNextExp();
                    // At the maximum level (next -1) the whole remainder is dropped in one step
                    // without adding exp.
                    if (next == -1)
                    {
                        num = upval;
                    }
                    num = AppData.ClampMax(num, upval);
                    row[1] -= num;
                    if (next != -1)
                    {
                        chara.exp_ += num;
                        // Several levels can be gained in one step; each level subtracts its
                        // requirement, plays sound 7, counts in row[2] and sets row[3].
                        while (next <= chara.exp_ && next != -1)
                        {
                            chara.exp_ -= next;
                            chara.level_++;
                            next = chara.GetNextExp();
                            apdat_.PlaySe(7);
                            row[2]++;
                            row[3] = 1;
                        }
                    }
                }
                // Mode 3 starts once no row has exp left.
                if (end)
                {
                    mode_ = 3;
                    frame_ = 0;
                }
            }
            if (mode_ == 3)
            {
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    // Only characters that gained a level go to the level-up screen as [id, levels
                    // gained]; it is pushed through apdat_ before this form pops.
                    Vector vec = new Vector();
                    for (int r = 0; r < qlist1_.Length; r++)
                    {
                        if (qlist1_[r][2] <= 0)
                        {
                            continue;
                        }
                        data.Character chara = apdat_.characters_[qlist1_[r][0]];
                        vec.Add(new int[] { chara.id_, qlist1_[r][2] });
                    }
                    if (vec.Size() > 0)
                    {
                        SubForm form = new SubForm(TYPE_LEVELUP);
                        form.ary1_ = vec;
                        apdat_.Push(form);
                    }
                    return Pop();
                }
            }
            return true;
        }

        // マッチレース：リザルト画面
        bool TYPE_MATCHRACE_RESULT_Update()
        {
            // With Config.DEBUG_CMD on, key state 64 jumps straight to frame 17.
            if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
            // frame_ is not advanced here; from 17 on, effect 4 animates and Enter sets the save
            // slot at index TYPE_STORE to 1 and closes.
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    apdat_.save_.ints[TYPE_STORE] = 1;
                    return Pop();
                }
            }
            return true;
        }

        // レース：リザルト画面
        bool TYPE_RIVALRACE_RESULT_Update()
        {
            if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
            if (frame_ >= 17)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                {
                    // A won type 6 entry moves to state 4 and opens the gift form with one
                    // DataPack per prize item, pushed before this form pops.
                    if (entry_.type_ == 6 && value1_ == 1)
                    {
                        entry_.ChangeState(4);
                        SubForm form = new SubForm(TYPE_MATCH_GIFT);
                        form.chara_ = chara_;
                        form.ary1_ = new Vector();
                        for (int p = 0; p < entry_.GetPrizeItemNum(); p++) {
                            form.ary1_.Add(new game.DataPack(entry_.GetPrizeItem(p)));
                        }
                        Push(form);
                    }
                    return Pop();
                }
            }
            return true;
        }

        // レース：レース履歴
        bool TYPE_MATCHRACE_LOG_Update()
        {
            // A confirmed revenge dialog closes the log with result 0.
            if (dialog_ != null && dialog_.type_ == TYPE_MATCHRACE_REVANGE && dialog_.result_ != -1)
            {
                return Pop(0);
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
            {
                // Two pages, 0 history and 1 ranking; changing page resets selection and scroll.
                page_ = (page_ - 1 + 2) % 2;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
            {
                page_ = (page_ + 1 + 2) % 2;
            }
            if (oldPage_ != page_)
            {
                select_ = scrollValue_ = 0;
                oldPage_ = page_;
            }
            if (page_ == 0)
            {
                // While no ranking fetch has succeeded, the history page keeps setting the request
                // flag; the fetch itself starts only on page 1.
                if (!matchRankingSucceed_)
                {
                    requestMatchRanking_ = true;
                }
                // Four history rows fit per screen.
                ScrollControl(ary1_.Size(), 4);
                // The extended key opens a revenge dialog for the log at select2_, and only for
                // undecided logs.
                if (ary1_.Size() > 0 && canvas_.CheckKeyPulse(Canvas.KEY_EXT2))
                {
                    game.multiplay.BattleLog log = (game.multiplay.BattleLog)ary1_.ElementAt(select2_);
                    if (!log.decision_)
                    {
                        dialog_ = new SubForm(TYPE_MATCHRACE_REVANGE);
                        dialog_.battleLog_ = log;
                        return Push(dialog_);
                    }
                }
                else if (apdat_.IsPushSoftLabel(30))
                {
                    // Soft label 30 toggles mode_ between 0 and 1.
                    mode_ = (mode_ + 1) % 2;
                }
            }
            else if (page_ == 1)
            {
                if (apdat_.IsPushSoftLabel(31))
                {
                    requestMatchRanking_ = true;
                }
                // Each request starts background job 4 once and clears the flag; scrolling needs
                // rows in the first ranking table.
                if (requestMatchRanking_)
                {
                    ThreadStart(4, null);
                    requestMatchRanking_ = false;
                }
                else if (matchRanking_[0].Length > 0)
                {
                    // Seven ranking rows per screen.
                    ScrollControl(matchRanking_[0].Length, 7);
                }
            }
            if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // お知らせ画面
        bool TYPE_LOGIN_NEWS_Update()
        {
            if (textLay_ != null)
            { 
                // maxScroll is how far the text overflows: 500 high with 300 visible allows a
                // scroll of 0 to 200, moving 18 per key repeat.
                int maxScroll = textLay_.GetHeight() - textLay_.GetRenderingHeight();
                if (maxScroll > 0)
                {
                    int scrollSpeed = 18;
                    int mov = 0;
                    if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP))
                    {
                        mov = -scrollSpeed;
                    }
                    else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN))
                    {
                        mov =  scrollSpeed;
                    }
                    scrollValue_ = main.AppData.Clamp(scrollValue_ + mov, 0, maxScroll);
                }
            }
            frame_++;
            // Input is ignored for the first 8 frames.
            if (mode_ == 0 && frame_ >= 8)
            {
                mode_ = 1;
            }
            if (mode_ == 1)
            {
                if (dataList_ != null && data_ != null){

                    // Keys 67108864 and 134217728 step data_ backward and forward through
                    // dataList_ with wrap-around, when there are two or more candidates and data_
                    // is one of them.
                    int index = dataList_.IndexOf(data_);
                    if (index != -1 && dataList_.Count > 1)
                    {
                        int old = index;
                        if (canvas_.CheckKeyRepeat(67108864))
                        {
                            index = (index - 1 + dataList_.Count) % dataList_.Count;
                        }
                        if (canvas_.CheckKeyRepeat(134217728))
                        {
                            index = (index + 1 + dataList_.Count) % dataList_.Count;   
                        }
                        if (old != index)
                        {
                            data_ = dataList_[index];
                        }
                    }
                }
                // Enter and soft label 3 both close the news.
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    return Pop();
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            return true;
        }

        // ログインボーナス
        bool TYPE_LOGIN_BONUS_Update()
        {
            if (ary1_ != null)
            {
                // ary1_ holds effect entries whose slot 2 is a frame counter; each is removed once
                // it reaches effect 83's frame count, and walking backwards keeps removal from
                // skipping the next entry.
                for (int r = ary1_.Size() - 1; r >= 0; r--)
                {
                    int[] dat = (int[])ary1_.ElementAt(r);
                    dat[2]++;
                    if (dat[2] >= apdat_.resCom_.seb[83].GetMaxFrame())
                    {
                        ary1_.RemoveElementAt(r);
                    }
                }
            }
            // Mode 0 fades in over 20 frames (value2_ to 255, value3_ to 100); Enter jumps frame2_
            // to 21 to finish at once.
            if (mode_ == 0)
            {
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    frame2_ = 21;
                }
                value2_ = Graph.Easing(0, 255, 20, frame2_, TYPE_COMPOSE_EXECUTE);
                value3_ = Graph.Easing(0, 100, 20, frame2_, TYPE_COMPOSE_EXECUTE);
                if (frame2_ > 20)
                {
                    frame2_ = 0;
                    mode_ = 1;
                }
                frame2_ = (frame2_ + 1) % int.MaxValue;
            }
            else if (mode_ == 1)
            {
                // Mode 1 counts the amounts up; once frame2_ passes 10, frame3_ eases slot 0
                // toward slot 1 over 10 steps.
                int sec = 10;
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    // Enter jumps to frame3_ 14, which shows the final amounts and, being above
                    // 13, moves to mode 2 with a new effect entry.
                    value2_ = 0;
                    frame2_ = sec + 1;
                    frame3_ = sec + 4;
                }
                if (frame2_ > sec)
                {
                    if (frame3_ < sec)
                    {
                        for (int r = 0; r < ary2_.Size(); r++)
                        {
                            game.DataPack pack = (game.DataPack)ary2_.ElementAt(r);
                            pack.opt_[0] = Graph.Easing(0, pack.opt_[1], sec, frame3_, TYPE_COMPOSE_EXECUTE);
                        }
                    }
                    else
                    {
                        for (int r = 0; r < ary2_.Size(); r++)
                        {
                            game.DataPack pack = (game.DataPack)ary2_.ElementAt(r);
                            pack.opt_[0] = pack.opt_[1];
                        }
                        if (frame3_ > sec + 3)
                        {
                            int frame = 0;
                            ary1_ = new Vector();
                            // The new effect entry's frame counter in slot 2 starts at 0.
                            ary1_.AddElement(new int[] { TYPE_CAR_SHOP, frame + TYPE_EMPROY_GROUP, 0 });
                            mode_ = 2;
                            apdat_.PlaySe(7);
                        }
                    }
                    // frame3_ advances on even frame2_ values only, halving the count-up speed.
                    if (frame2_ % 2 == 0)
                    {
                        frame3_ = (frame3_ + 1) % int.MaxValue;
                    }
                }
                // value2_ falls 20 per update from the fade value, unless Enter cleared it;
                // frame2_ only advances once it reaches 0.
                value2_ -= 20;
                if (value2_ <= 0)
                {
                    value2_ = 0;
                    frame2_ = (frame2_ + 1) % int.MaxValue;
                }
            }
            else if (mode_ == 2)
            {
                // Granting happens only here, using the full amount in slot 1 of each pack.
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    game.Store store = game.Store.GetInstance();
                    for (int r = 0; r < ary2_.Size(); r++)
                    {
                        game.DataPack pack = (game.DataPack)ary2_.ElementAt(r);
                        data.ItemData item = pack.Get<data.ItemData>();
                        // 2=メダル類
                        if (item.id_ == 2){
                            apdat_.AddMedal(pack.opt_[1], 1);
                        }
                        else
                        {
                            store.Add(pack.Get<data.ItemData>(), pack.opt_[1]);
                        }
                    }
                    return Pop();
                }
            }
            return true;
        }

        // ライセンス：講習申し込み
        bool TYPE_LICENSE_Update() {
            if (dialog_ != null) {
                // Dialog 111 is the entry confirmation; when confirmed, the license's entry is
                // registered and stored in slot 24, the game switches to transport mode and the
                // fee is paid.
                if (dialog_.type_ == 111 && dialog_.result_ != -1) {
                    data.LicenseData lData = apdat_.licenseData_[list1_[page_]];
                    data.EntryData eData = dialog_.entry_;
                    eData.Entry();
                    apdat_.save_.ints[24] = eData.id_;
                    apdat_.frmGame_.TransportMode();
                    apdat_.SubMoney(lData.cost_, true);
                    return Pop(0);
                }
                dialog_ = null;
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
            {
                page_ = (page_ - 1 + list1_.Length) % list1_.Length;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
            {
                page_ = (page_ + 1 + list1_.Length) % list1_.Length;
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                data.LicenseData lData = apdat_.licenseData_[list1_[page_]];
                if (lData.state_ == 1)
                {
                    // Money is checked before the confirmation opens; a shortage shows a notice
                    // with the fee.
                    if (!apdat_.CheckMoney(lData.cost_))
                    {
                        return Push(LT("お金が足りません"), 0, lData.cost_);
                    }
                    dialog_ = new SubForm(111);
                    dialog_.entry_ = apdat_.entryData_[lData.entry_];
                    return Push(dialog_);
                }
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // 出場登録（一覧画面）
        bool TYPE_ENTRY_LIST_Update() {
            int scrollListMax;
            if (dialog_ != null) {
                // A result of 0 from any child closes this list with 0.
                if (dialog_.result_ == 0) {
                    return Pop(0);
                }

                // After a race dialog, the selection moves to the entry the dialog was last
                // showing, so paging inside the dialog carries back here; grand prix dialogs count
                // 3 visible rows instead of 6.
                if (dialog_.type_ == TYPE_ENTRY_RACE || dialog_.type_ == TYPE_ENTRY_GRANDPRIX || dialog_.type_ == TYPE_RIVALRACE_ENTRY || dialog_.type_ == TYPE_LVUP_RACE)
                { 
                    scrollListMax = 6;
                    if (dialog_.type_ == TYPE_ENTRY_GRANDPRIX)
                    { 
                        scrollListMax /= 2;
                    }
                    int val = dialog_.list1_[dialog_.page_];
                    for (int r = 0; r < list1_.Length; r++) {
                        if (list1_[r] == val) {
                            select_ = r;
                            ScrollUpdate(list1_.Length, scrollListMax);
                            break;
                        }
                    }
                }
                dialog_ = null;
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
                page_ = (page_ - 1 + tabs_.Length) % tabs_.Length;
            } else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
                page_= (page_ + 1 + tabs_.Length) % tabs_.Length;
            }
            // Opening the match tab while no circuits are loaded starts background job 2.
            if (oldPage_ != page_) {
                if (tabs_[page_] == 2 && matchRaceCircuits_ == null) {
                    ThreadStart(2, null);
                    apdat_.ClearTouchGuide(21);
                }
                oldPage_ = page_;
            }
            // Reference comparison: a tab change swaps in that tab's array and resets selection
            // and scroll.
            if (list1_ != qlist1_[page_]) {
                list1_ = qlist1_[page_];
                select_ = 0;
                scrollValue_ = 0;
            }
            int ptabsValue = tabs_[page_];
            // Tabs 1 and 2 show 3 rows per screen instead of 6.
            scrollListMax = 6;
            if (ptabsValue == 1) {
                scrollListMax /= 2;
            }
            if (ptabsValue == 2) {
                scrollListMax /= 2;
            }
            // Tab 3 has no row choice: Enter switches to program mode and closes.
            if (ptabsValue == 3) {
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    apdat_.frmGame_.ProgramMode();
                    return Pop();
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            } else {
                if (ptabsValue == 2) {
                    apdat_.ClearTouchGuide(21);
                }
                ScrollControl(list1_.Length, scrollListMax);
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
                    if (select_ < list1_.Length) {
                        // Row -1 starts job 2 when no job is running; once teams are loaded it
                        // needs 500 in money first.
                        if (list1_[select_] == -1) {
                            if (thState_ == 0) {
                                if (matchRaceTeams_ != null && !apdat_.CheckMoney(500)) {
                                    return Push(LT("お金が足りません"), 0, 500);
                                }
                                ThreadStart(2, null);
                            }
                        } else {
                            // -2 opens the license screen; header rows at -100 or below and type 6
                            // entries open the rival race dialog.
                            if (list1_[select_] == -2) {
                                dialog_ = new SubForm(TYPE_LICENSE);
                                return Push(dialog_);
                            } else if (list1_[select_] <= -100 || apdat_.entryData_[list1_[select_]].type_ == 6) {
                                if (list1_[select_] <= -100 && thState_ == 0 || list1_[select_] >= 0 && apdat_.entryData_[list1_[select_]].type_ == 6) {
                                    // A running mode 2 HTTP job is interrupted before the dialog
                                    // opens; any exception from the interrupt is ignored.
                                    if (thMode_ == 2 && thState_ == 1) {
                                        try {
                                            Http.Interrupt();
                                        } catch {}
                                    }
                                    dialog_ = new SubForm(TYPE_RIVALRACE_ENTRY);
                                    // The dialog gets only the rival-capable rows, with page_ at
                                    // the selected row's place among them: in rows [-100, 4, 7]
                                    // where -100 and 7 qualify, selecting 7 gives page 1.
                                    List<int> list = new List<int>();
                                    int val = 0;
                                    for (int r = 0; r < list1_.Length; r++) {
                                        if (list1_[r] <= -100 || list1_[r] >= 0 && apdat_.entryData_[list1_[r]].type_ == 6) {
                                            list.Add(list1_[r]);
                                            if (select_ == r) {
                                                val = list.Count - 1;
                                            }
                                        }
                                    }
                                    dialog_.list1_ = list.ToArray();
                                    dialog_.page_ = val;
                                    // Header rows leave dialog_.entry_ unset; the loaded match
                                    // data arrays are handed to the dialog as the same objects.
                                    if (list1_[select_] >= 0) {
                                        dialog_.entry_ = apdat_.entryData_[list1_[select_]];
                                    }
                                    dialog_.matchRaceTeams_ = matchRaceTeams_;
                                    dialog_.matchRaceCircuits_ = matchRaceCircuits_;
                                    dialog_.matchRacePrizes_ = matchRacePrizes_;
                                    dialog_.matchRaceMonies_ = matchRaceMonies_;
                                    return Push(dialog_);
                                }
                            } else {
                                data.EntryData eData = apdat_.entryData_[list1_[select_]];
                                // Types 1 and 7 open the grand prix dialog, other entries the race
                                // or level-up race dialog, each with the full list and the
                                // selected index.
                                if (eData.type_ == 1 || eData.type_ == 7) {
                                    dialog_ = new SubForm(TYPE_ENTRY_GRANDPRIX);
                                    dialog_.list1_ = list1_;
                                    dialog_.page_ = select_;
                                    return Push(dialog_);
                                } else {
                                    if (type_ == TYPE_LVUP_RACE_LIST) {
                                        dialog_ = new SubForm(TYPE_LVUP_RACE);
                                    } else {
                                        dialog_ = new SubForm(TYPE_ENTRY_RACE);
                                    }
                                    dialog_.list1_ = list1_;
                                    dialog_.page_ = select_;
                                    return Push(dialog_);
                                }
                            }
                        }
                    }
                } else if (apdat_.IsPushSoftLabel(3)) {
                    // Leaving also interrupts a running mode 2 HTTP job.
                    if (thMode_ == 2 && thState_ == 1) {
                        try {
                            Http.Interrupt();
                        } catch {}
                    }
                    return Pop();
                }
            }
            return true;
        }

        // ランクアップ
        bool TYPE_RANKUP_Update()
        {
            if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
            {
                frame_ = 17;
            }
            // On confirmation in mode 0 the rank update starts; with fuel to give, the first time
            // event 412 runs and a gift form with value3_ of item 3 is pushed, later times switch
            // to mode 1.
            if (mode_ == 0)
            {
                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[4].Frame();
                    if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                    {
                        apdat_.StartUpdateRankOrTechnology();
                        if (value3_ > 0)
                        {
                            if (!apdat_.CheckAlreadyEvent(412))
                            {
                                apdat_.ExecEvent(412, null, null);
                                SubForm form = new SubForm(TYPE_GIFT);
                                form.data_ = (new game.DataPack(apdat_.itemData_[3])).SetOption(value3_);
                                form.chara_ = apdat_.characters_[apdat_.charaNationalStaff_];
                                Push(form);
                            }
                            else
                            {
                                mode_ = 1;
                            }
                        }
                        // Rank-up bonuses apply and event 413 runs if not yet seen; the form
                        // closes here only if it stayed in mode 0.
                        apdat_.ExecuteRankupBonus(true);
                        if (!apdat_.CheckAlreadyEvent(413))
                        {
                            apdat_.ExecEvent(413, null, null);
                        }
                        if(mode_ == 0)
                        {
                            // Map上でランクアップした際に親画面の更新が間に合っていないのか
                            // 一瞬古い名前が表示されてしまうため、事前に画面再描画処理を入れる
                            formMan_.DrawAllForms();
                            apdat_.UpdateOfferList(1);
                            return Pop();
                        }
                    }
                }
            }
            else
            {
                // Mode 1 waits for another confirmation, then adds value3_ as fuel and closes.
                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[4].Frame();
                    if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
                    {
                        apdat_.AddFuel(value3_);
                        apdat_.UpdateOfferList(1);
                        return Pop();
                    }
                }
            }
            return true;
        }

        // テックアップ：結果
        bool TYPE_TECHNOLOGY_LVUP_Update()
        {
            // frame_ starts at -5 from Init, so the jingle at 20 comes 25 updates in and the
            // confetti at 25; input is accepted from 40 on and stays enabled through switch1_.
            frame_++;
            if (frame_ == 25)
            {
                CreateConfetti();
            }
            if (frame_ == 20) {
                apdat_.PlayJingle(5, 20);
            }
            UpdateConfetti();
            if (frame_ >= 40)
            {
                switch1_ = true;
            }
            if (switch1_)
            {
                apdat_.resCom_.seb[4].Frame();
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64))){
                    // Reaching the maximum level runs event 312 with the technology's name.
                    if (technology_.level_ >= technology_.levelMax_) {
                        apdat_.ExecEvent(312, technology_.name_, null);
                    }
                    apdat_.ExecuteRankupBonus(true);
                    return Pop();
                }
            }
            return true;
        }

        // 部品：部品ウィンドウ
        bool TYPE_PARTS_INFO_Update() {
            // A confirmed compose closes with 1 and a confirmed evolution with its result; the
            // sell dialog (id 100) with result 0 sells the shown part.
            if (dialog_ != null) {
                if (dialog_.type_ == TYPE_COMPOSE_MATERIAL) {
                    if (dialog_.result_ != -1) {
                        return Pop(1);
                    }
                } else if (dialog_.type_ == TYPE_EVOLUTION_WINDOW) {
                    if (dialog_.result_ != -1) {
                        return Pop(dialog_.result_);
                    }
                } else if (dialog_.dialogId_ == 100) {
                    if (dialog_.result_ == 0)
                    {
                        game.Parts soldParts = (game.Parts)ary1_.ElementAt(page_);
                        // Selling pays the purchase price, unequips the part from any car slot
                        // holding it, removes it from the store and the list, and clamps page_; an
                        // empty list closes the window.
                        long val = soldParts.GetPurchasePrice();
                        apdat_.AddMoney(val, true);
                        apdat_.ExecEvent(TYPE_TECH_UPGRADE, MyFormBase.LT(soldParts.GetName()) + "\t" + MyFormBase.YEN(val), null);
                        game.Car car = soldParts.GetEquipCar();
                        if (car != null){
                            for (int r = 0; r < car.parts_.Length; r++) {
                                if (car.parts_[r] == soldParts) {
                                    car.SetEquip(r, null);
                                }
                            }
                        }
                        game.Store.GetInstance().Sub(soldParts);
                        ary1_.RemoveElementAt(page_);
                        // Selling the last of 3 parts (page 2) leaves 2 rows and clamps page_ to
                        // 1.
                        page_ = AppData.ClampMax(page_, ary1_.Size() - 1);
                        if (ary1_.Size() == 0) {
                            return Pop();
                        }
                        UpdatePartsInfoCommand();
                    }
                }
                dialog_ = null;
            }

            // Paging wraps, and the command set is rebuilt when the shown part changes.
            int oldpage_ = page_;
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
                page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
            }
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
                page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
            }
            game.Parts parts = (game.Parts)ary1_.ElementAt(page_);
            if (oldpage_ != page_) {
                UpdatePartsInfoCommand();
            }

            // コマンドの可否データを更新する
            game.ui.SwipeBox.SwipeItem[] items = swipeBox_.GetItems();
            for (int r = 0; r < items.Length; r++)
            {
                bool nry = false;
                // Each swipe item is enabled when GetCommandInfo gives a positive value for its
                // command.
                items[r].Enable = GetCommandInfo(parts, commands_[items[r].Index], out nry) > 0;
            }

            // メイン処理
            if (swipeBox_.GetDecide() != -1)
            {
                // finally cancels the decision on every path, returns included, so one tap is
                // handled once.
                try
                {
                    int num = swipeBox_.GetDecide();
                    if (items[num].Enable)
                    {
                        int cmd = commands_[num];
                        if (cmd == 2) {
                            dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
                            dialog_.parts_ = parts;
                            return Push(dialog_);
                        }
                        // Command 6 puts the shown part into slot arg1_ of car_ unless it is
                        // parts_ itself.
                        if (cmd == 6) {
                            if (parts != parts_) {
                                car_.SetEquip(arg1_, parts);
                                apdat_.ClearTouchGuide(16);
                            }
                            UpdatePartsInfoCommand();
                            return Pop();
                        }
                        if (cmd == 7)
                        {
                            // Command 7 removes the shown part from each car slot that holds it
                            // and closes.
                            game.Car car = parts.GetEquipCar();
                            if (car != null) {
                                for (int r = 0; r < car.parts_.Length; r++) {
                                    if (car.parts_[r] == parts) {
                                        car.SetEquip(r, null);
                                    }
                                }
                            }
                            UpdatePartsInfoCommand();
                            return Pop();
                        }
                        if (cmd == 9)
                        {
                            // Command 9 opens the evolution window; its result closes this window
                            // through the check at the top.
                            dialog_ = new SubForm(TYPE_EVOLUTION_WINDOW);
                            dialog_.data_ = new game.DataPack(parts);
                            return Push(dialog_);
                        }
                        // Command 8 asks for confirmation with dialog id 100, handled at the top
                        // on a later update.
                        if (cmd == 8)
                        {
                            dialog_ = MakeDialog(LT("<0>を<1>で\n売却します", MyFormBase.LT(parts.GetName()) + "\t" + MyFormBase.YEN(parts.GetPurchasePrice())), BUTTONSTR_HAI_IIE);
                            dialog_.dialogId_ = 100;
                            return Push(dialog_);
                        }
                    }
                }
                finally
                {
                    swipeBox_.CancelDecide();
                }
            }
            else
            {
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            return true;
        }

        // スキルレベルアップ：結果
        bool TYPE_LVUP_SKILL_Update()
        {
            frame_++;
            // A value2_ of 1 moves to 2 on the next update.
            if(value2_ == 1)
            {
                value2_ = 2;
            }
            // Sound 7 plays on the first frame and the jingle at frame 10.
            if (frame_ == 1)
            {
                apdat_.PlaySe(7);
            }
            if (frame_ == 10)
            {
                apdat_.PlayJingle(5, 20);
            }
            if (switch1_)
            {
                apdat_.resCom_.seb[4].Frame();
                // Confirmation runs the reserve task queued by TYPE_LVUP_SKILL_Init, which applies
                // the level-up, then saves and returns value1_.
                if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    value2_ = 1;
                    switch1_ = true;
                    apdat_.EndEvent(453);
                    apdat_.ProcessReserveTask();
                    apdat_.AutoSave();
                    return Pop(value1_);
                }
            }
            return true;
        }

        // スキルレベルアップ：スキル選択
        bool TYPE_LVUP_SKILL_SELECT_Update()
        {
            if (dialog_ != null)
            {
                dialog_ = null;
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // Rows of -1 are skipped; in the select type the cost of the next level comes from
                // GetLevelupData, where -1 means there is no next level, while other types just
                // close.
                if(select_ < list1_.Length && list1_[select_] != -1)
                {
                    if (type_ == TYPE_LVUP_SKILL_SELECT)
                    {
                        data.SkillData sData = apdat_.skillData_[list1_[select_]];
                        int req = sData.GetLevelupData(chara_, chara_.skillLevels_[sData.id_] + 1);
                        if (req != -1)
                        {
                            if(req > apdat_.save_.ints[21])
                            {
                                return Push(LT("<pic=pt>研究データが足りません"), 1, req);
                            }
                            // Points are taken before the result screen opens; the level-up itself
                            // is applied by that screen's reserve task.
                            apdat_.SubPoint(req);
                            SubForm form = new SubForm(TYPE_LVUP_SKILL);
                            form.skill_ = sData;
                            form.chara_ = chara_;
                            return Push(form);
                        }
                    }
                    else
                    {
                        return Pop();
                    }
                }
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }
            return true;
        }

        // プレゼント受け取り
        bool TYPE_PRESENT_Update()
        {
            frame_++;
            // Timings come from TYPE_PRESENT_Init: list1_[1] plays the sound and list1_[2] the
            // jingle.
            int sec = list1_[0];
            int showTime = list1_[1];
            int jingleTime = list1_[2];
            if(frame_ == showTime)
            {
                apdat_.PlaySe(7);
            }
            if (frame_ == jingleTime)
            {
                apdat_.PlayJingle(5, 20);
            }
            if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
            {
                // After the reveal, Enter gives each row's count to the store, starts shop sales
                // for items with check 256 not yet on sale, clears the gifts and saves.
                if (switch1_)
                {
                    game.Store store = game.Store.GetInstance();
                    for (int r = 0; r < ary1_.Size(); r++)
                    {
                        game.DataPack pack = (game.DataPack)((object[])ary1_.ElementAt(r))[1];
                        data.ItemData item = pack.Get<data.ItemData>();
                        store.Add(item, pack.opt_[0]);
                        if (item.Check(256) && !item.shopSale_)
                        {
                            item.StartShopSale(false);
                        }
                    }
                    apdat_.audienceGifts_.Clear();
                    apdat_.frmGame_.UpdateFactoryObjects();
                    apdat_.AutoSave(); // 格納データの修正後、セーブ保証するべきケースと思われるため
                    return Pop();
                    
                }
                else
                {
                    // Before the reveal, Enter between frame 6 and the jingle frame jumps straight
                    // to the jingle.
                    if (frame_ > 5 && frame_ < jingleTime)
                    {
                        apdat_.PlayJingle(5, 20);
                        frame_ = jingleTime;
                    }
                }
            }
            return true;
        }

    }
}
