/*
 * Draws one frame of the race-choice window and registers its touch areas as it draws. It sizes
 * the window to the tallest tab, then draws either the tab strip or the level-up prompt, then only
 * the visible rows of the current page, and last a footer about the selected row. Each tab has a
 * kind in tabs_: 0 plain races, 1 grand prix, 2 head-to-head, 3 a points table. Row ids come from
 * qlist1_ per tab and list1_ for the current page, and fuel costs come from qlist2_. Negative ids
 * mark special rows: -1 the search-other-teams row, -2 the license row, and -100 or below an
 * online opponent. Drawing a row sets its entry's read_ flag.
 */
using System;
using game.multiplay;
using game.paint;
using game;
using java.lang;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using data;
using kairo.unity.io;
using main;
using surface;

namespace form
{
//  レース選択共通クラス
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Runs every frame, so all of its state is read from fields and none is kept between
        /// calls. It assumes page_ indexes tabs_, qlist1_ and qlist2_, that select_ indexes list1_
        /// whenever list1_ has rows, and that scrollValue_ is the first visible row.
        /// </summary>
        private void TYPE_ENTRY_LIST_Draw(Graphics g)
        {
            // Full height fits six single-height rows. It shrinks by 19 pixels for each row the
            // tallest tab lacks.
            int height = 186;
            int maxLineCount = 0;
            // Finds the tallest tab. Grand prix and head-to-head rows use two lines each, so their
            // counts are doubled before they are compared.
            for (int i = 0; i < qlist1_.Length; i++)
            {
                int lineCount = qlist1_ [i].Length;
                if (tabs_ [i] == 1)
                {
                    lineCount *= 2;
                }
                if (tabs_ [i] == 2)
                {
                    lineCount *= 2;
                }
                if (maxLineCount < lineCount)
                {
                    maxLineCount = lineCount;
                }
            }
            // Worked example: a tab with 2 grand prix gives 4 lines, and with Clamp holding that
            // to 4..6 the height is 186 - 19*2 = 148. A tab with 10 plain races is held to 6 and
            // keeps 186.
            height -= 19 * (6 - AppData.Clamp(maxLineCount, 4, 6));
            // The title reads as the race list. The level-up variant asks which race to be
            // promoted through.
            string title = LT("レースの一覧");
            if (type_ == TYPE_LVUP_RACE_LIST)
            {
                title = LT("昇格可能なレースの一覧");
            }
            // DrawWindow returns layout numbers that all later placement uses. wp[9] serves as the
            // content left edge, wp[7] as the right edge for right-aligned text, wp[6] as the box
            // top, wp[8] as the footer base, and wp[10] and wp[11] as the box width and height.
            int[] wp = DrawWindow(g, 218, height, title, 8, 24, 21, 4);
            if (type_ == TYPE_ENTRY_LIST)
            {
                // The chat button appears only for the ordinary entry list and never for the
                // level-up list.
                apdat_.DrawChatButton(g, wp[3], wp[0] - 28);
            }
            int x = wp [9] + 10;
            int yy = GetBoxHeaderY(wp [6]);
            // li is the current page's row list. Row index i indexes li, qlist2_[page_] and
            // select_ alike.
            int[] li = list1_;
            int tabType = tabs_ [page_];
            // Six rows are visible for single-height kinds, and three for grand prix and
            // head-to-head, whose rows are twice as tall.
            int maxLine = 6;
            if (tabType == 1)
            {
                maxLine /= 2;
            }
            if (tabType == 2)
            {
                maxLine /= 2;
            }
            // entryData is filled only when save slot 23 holds an index. Tab kind 3's label, the
            // points table and its footer all read entryData, so they depend on that slot being
            // set.
            data.EntryData entryData = null;
            if (apdat_.save_.ints [23] != -1)
            {
                entryData = apdat_.entryData_ [apdat_.save_.ints [23]];
            }
            // Scrolling covers li.Length rows with maxLine visible. The header y is read again
            // once the scroll bar has been drawn.
            DrawScroll(g, wp, li.Length, maxLine, 0, 131072);
            yy = GetBoxHeaderY(wp [6]);
            // The level-up list shows a single instruction line in place of tabs.
            if (type_ == TYPE_LVUP_RACE_LIST)
            {
                g.SetColor(TYPE_OFFER, 100, 200);
                g.DrawString(LT("昇格するレースを選んでください"), 120, yy, 2);
            }
            else
            {
                // Each tab is a third of the box width. Tabs step by w - 1, so neighbours share a
                // one-pixel border: with wp[10] = 180, w is 60 and the tabs start at offsets 0, 59
                // and 118.
                int w = wp [10] / 3;
                int wd = w - 1;
                for (int i = 0; i < tabs_.Length; i++)
                {
                    int t = tabs_ [i];
                    int xx = wp [9] + i * wd;
                    int yyy = yy - 4;
                    int wc = w;
                    int hc = 19;
                    // Labels for kinds 0 to 2 carry their entry counts; kind 3 shows the entry's
                    // name. Any other kind keeps an empty label.
                    string ts = string.Empty;
                    if (t == 0)
                    {
                        ts = LT("ﾚｰｽ(<0>)", qlist1_ [i].Length);
                    }
                    else if (t == 1)
                    {
                        ts = LT("ｸﾞﾗﾝﾌﾟﾘ(<0>)", qlist1_ [i].Length);
                    }
                    else if (t == 2)
                    {
                        ts = LT("対戦(<0>)", qlist1_ [i].Length);
                    }
                    else if (t == 3)
                    {
                        // Reads entryData, which is non-null only when save slot 23 is set.
                        ts = entryData.name_;
                    }
                    g.SetColor(TYPE_EVOLUTION, TYPE_MODELCAR_INFO, TYPE_COMPOSE_CAR_SELECT);
                    g.FillRect(xx, yyy, wc, hc);
                    // The selected tab gets a gradient fill. The others get three nested fills
                    // that build a bevelled look.
                    if (i == page_)
                    {
                        AppData.FillGradientRect(g, xx + 1, yyy + 1, wc - 2, hc - 2, 251, 213, 104, 248, 246, 223, 0);
                    }
                    else
                    {
                        g.SetColor(33, TYPE_ENTRY_RACE, TYPE_TUNE_MACHINE);
                        g.FillRect(xx + 1, yyy + 1, wc - 2, hc - 2);
                        g.SetColor(TYPE_RECONTRACT, TYPE_TUNEUPD_PARTS, TYPE_LAYOFF);
                        g.FillRect(xx + 2, yyy + 2, wc - 3, hc - 3);
                        g.SetColor(TYPE_EMPROY_GROUP, TYPE_SCRAP, TYPE_SCRAP);
                        g.FillRect(xx + 3, yyy + 3, wc - 5, hc - 4);
                    }
                    // The selected tab's text is black; the other tabs use a muted colour.
                    if (i == page_)
                    {
                        g.SetColor(0, 0, 0);
                    }
                    else
                    {
                        g.SetColor(TYPE_RIVALRACE_RESULT, TYPE_RIVALRACE_RESULT, TYPE_RIVALRACE_RESULT);
                    }
                    g.DrawText(ts, xx + 2, yyy + 4, wc - 4, 2);
                    // The tab shows a New badge if any row qualifies. A normal entry qualifies if
                    // it is flagged new, a -2 row if any active license (state 1) is new, and a -1
                    // row if match-race log slot equals 1. Scanning stops at the first hit.
                    bool isNew = false;
                    // Points-table tabs hold team positions rather than entry ids, so the badge
                    // scan is skipped for them.
                    if (t != 3)
                    {
                        for (int r = 0; r < qlist1_[i].Length; r++)
                        {
                            if (qlist1_ [i] [r] >= 0 && apdat_.entryData_ [qlist1_ [i] [r]].new_)
                            {
                                isNew = true;
                            }
                            if (qlist1_ [i] [r] == -2)
                            {
                                for (int j = 0; j < apdat_.licenseData_.Length; j++)
                                {
                                    LicenseData licenseData = apdat_.licenseData_ [j];
                                    if (licenseData != null && licenseData.state_ == 1 && licenseData.new_)
                                    {
                                        isNew = true;
                                    }
                                }
                            }
                            if (qlist1_ [i] [r] == -1 && apdat_.save_.ints [TYPE_MATCHRACE_LOG] == 1)
                            {
                                isNew = true;
                            }
                            if (isNew)
                            {
                                break;
                            }
                        }
                    }
                    if (isNew)
                    {
                        apdat_.DrawNew(g, xx, yyy - 2, 0, 1f);
                    }
                    // Tabs are touchable only when there is more than one. They are also not
                    // touchable while a row touch (ids 11 or 13) is active, so a drag on the list
                    // cannot switch pages. The tab index is ORed into the touch value so the
                    // handler knows which tab was hit.
                    if (tabs_.Length > 1 && !view_.CheckTouch(11) && !view_.CheckTouch(13))
                    {
                        GameView.AddTouch(g, TYPE_TALENT_MENU, xx, yyy, wc, hc, 1835008 | i, TouchOption.Create(4));
                    }
                    // The touch-guide hint for guide 21 points at the head-to-head tab only.
                    if (t == 2 && apdat_.IsTouchGuide(21))
                    {
                        apdat_.DrawTouchGuide(g, xx + wc / 2, yyy + 5, 2);
                    }
                }
                // Arrows flank the selected tab and pulse outward. (draw_ % 20) / 5 steps 0..3
                // every five frames, so at draw_ = 37 the offset is 3 and both arrows sit at their
                // widest.
                int ix = wp [9] + page_ * wd;
                // Arrows are drawn only when this form is on top, so a form covered by another
                // keeps still.
                if (apdat_.IsTopForm(this) && tabs_.Length > 1)
                {
                    apdat_.resCom_.seb [17].DrawFrame(g, ix - 1 - (draw_ % 20) / 5 + 3, yy + 5, apdat_.resCom_.img, 0, -1);
                    apdat_.resCom_.seb [17].DrawFrame(g, ix + w + 1 + (draw_ % 20) / 5 - 3, yy + 5, apdat_.resCom_.img, 1, -1);
                }
            }
            // Font 10 holds for all rows and is popped after the row loop.
            g.PushFont(10);
            yy = wp [6] + 9;
            // An empty page gets a centred message for kinds 0, 1 and 2. A points-table page gets
            // no text.
            if (li.Length == 0)
            {
                string errm = string.Empty;
                if (tabType == 1)
                {
                    errm = LT("参加出来るグランプリがありません");
                }
                if (tabType == 0)
                {
                    errm = LT("参加出来るレースがありません");
                }
                if (tabType == 2)
                {
                    errm = LT("対戦出来る出来る相手がいません");
                }
                g.SetColor(30, 30, 30);
                g.DrawString(errm, 120, wp [6] + wp [11] / 2, 34);
            }
            // Head-to-head rows start one pixel higher so their ruled lines line up.
            if (tabType == 2)
            {
                yy -= 1;
            }
            // Counts online opponents (ids of -100 or below). The -1 row shows the searching
            // animation only while this count is zero, and each opponent row shows it while a
            // search is running.
            int matchRaceCnt = 0;
            if (tabType == 2)
            {
                for (int i = 0; i < li.Length; i++)
                {
                    if (li [i] <= -100)
                    {
                        matchRaceCnt++;
                    }
                }
            }
            // Only rows from scrollValue_ up to maxLine of them are drawn. The loop stops early
            // when the page has fewer rows.
            for (int i = scrollValue_; i < scrollValue_ + maxLine; i++)
            {
                if (i >= li.Length)
                {
                    break;
                }
                // Grand prix row: name and prize money on the first line, level pips or deadline
                // and a prize on the second.
                if (tabType == 1)
                {
                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        int width = wp [7] - 10 + 1;
                        g.FillRectPoint(x - 1, yy - 2, width, yy + 30 + 1);
                    }
                    int xt = x;
                    // The row index is ORed into the touch value so a tap selects that row.
                    GameView.AddTouch(g, 11, xt - 1, yy - 1, wp [7] - 10 - xt + 2, TYPE_TUNE_MACHINE_LIST, 131072 | i);
                    int col = AppData.COLOR_FONT_BLACK;
                    if (select_ == i)
                    {
                        col = AppData.COLOR_SELECT_TEXT;
                    }
                    g.SetColor(col);
                    // The row text turns red when its fuel cost from qlist2_ exceeds the fuel on
                    // hand.
                    if (qlist2_ [page_] [i] > apdat_.GetFuel())
                    {
                        g.SetColor(200, 0, 0);
                    }
                    EntryData d = apdat_.entryData_ [li [i]];
                    int wd = x;
                    // An icon pushes the name 18 pixels right, and the name is clipped to end at x
                    // + 102.
                    if (d.icon_ != -1)
                    {
                        apdat_.resCom_.DrawSeb(g, x, yy + 2 - 2, 8, d.icon_);
                        wd += 18;
                    }
                    g.DrawText(d.GetName(false, -1), wd, yy + 2, x + 102 - wd, 0);
                    g.SetColor(col);
                    g.DrawString(YEN(d.GetPrize(0)), wp [7] - 10, yy + 2, 4);
                    int yl = yy + 14;
                    // rc comes from (level_ + 1) / 2 through ClampMin. The pip row is used only
                    // when rc is below 7 and the entry has no entry window (entryStart_ of -1).
                    int rc = AppData.ClampMin((d.level_ + 1) / 2, 5);
                    if (rc < 7 && d.entryStart_ == -1)
                    {
                        int xm = 17;
                        int ym = 14;
                        // Pip frames are 0 empty, 1 half and 2 full. Example for level_ 3: pip 0
                        // is full (0 < 2), pip 1 is half (2 == 2) and later pips are empty. For
                        // level_ 4, pips 0 and 1 are full and pip 2 is empty.
                        for (int pp = 0; pp < rc; pp++)
                        {
                            int xp = x + pp * xm;
                            int zk = 0;
                            if (pp * 2 == d.level_ - 1)
                            {
                                zk = 1;
                            }
                            else if (pp * 2 < d.level_ - 1)
                            {
                                zk = 2;
                            }
                            apdat_.resGame_.DrawSeb(g, xp, yl, 22, 0);
                            apdat_.resGame_.DrawSeb(g, xp, yl, 22, zk);
                        }
                    }
                    else
                    {
                        // Otherwise one full pip is drawn with a half-scale number beside it. The
                        // number is level_ / 2, and odd levels add a suffix string.
                        apdat_.resGame_.DrawSeb(g, x, yl, 22, 0);
                        apdat_.resGame_.DrawSeb(g, x, yl, 22, 2);
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
                        if (d.level_ % 2 > 0)
                        {
                            apdat_.DrawNumImage(g, TYPE_ASSIGN_CHANGE, string.Empty + d.level_ / 2 + ":5", x + 18, yl + 4, 0f, 0);
                        }
                        else
                        {
                            apdat_.DrawNumImage(g, TYPE_ASSIGN_CHANGE, d.level_ / 2, x + 18, yl + 4, 0, 0);
                        }
                        g.PopMatrix();
                    }
                    // Time-limited grand prix show their last entry date. GetCalendar elements 1
                    // and 2 fill the month and day slots of the text.
                    if (d.entryStart_ != -1)
                    {
                        int[] cp = apdat_.GetCalendar(d.entryLastDate_, false);
                        g.SetColor(col);
                        g.DrawString(LT("<0>月<1>日まで", string.Concat(cp [1], "\t", cp [2])), x + 100, yl + 3, 4);
                    }
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("賞金"), wp [7] - TYPE_DEVELOPED_MACHINE, yy + 1, 4);
                    // Entries with check bit 128 show a hall-of-fame count in place of a prize. It
                    // counts acquired cars that have a fame record out of all acquired cars, for
                    // example 3/8 when three of eight owned cars have one.
                    if (d.Check(128))
                    {
                        int ql = 0;
                        int heya = 0;
                        foreach (CarData carData in apdat_.carData_)
                        {
                            if (carData == null)
                            {
                                continue;
                            }
                            if (!carData.acquired_)
                            {
                                continue;
                            }
                            if (carData.fameRecord_ != null)
                            {
                                ql++;
                            }
                            heya++;
                        }
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("殿堂"), wp [7] - TYPE_DEVELOPED_MACHINE, yl + 3, 4);
                        g.SetColor(30, 30, 30);
                        g.DrawString(LT("<0>/<1>台", ql + "\t" + heya), wp [7] - 10, yl + 3, 4);
                    }
                    else
                    {
                        // Other entries show their first prize item. DrawItemNum returns the width
                        // of the count it drew, so the icon is placed just left of that count.
                        DataPack rd = d.GetPrizeItem(0);
                        if (rd != null)
                        {
                            int rh = x + 100;
                            ItemData item = rd.Get<ItemData>();
                            int cost = apdat_.DrawItemNum(g, wp [7] - 10, yl + 2, item, rd.opt_ [0], 4);
                            apdat_.DrawIcon(g, wp [7] - 10 - cost - 16, yl - 1, item, false);
                        }
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("賞品"), wp [7] - TYPE_DEVELOPED_MACHINE, yl + 3, 4);
                    }
                    if (d.new_)
                    {
                        apdat_.resCom_.DrawSeb(g, x - 6, yy - 4, 16);
                    }
                    // Drawing a row marks its entry read, so only rows scrolled into view are
                    // cleared.
                    d.read_ = true;
                    if (apdat_.IsTopForm(this) && select_ == i)
                    {
                        apdat_.resCom_.seb [1].Draw(g, x - 12, yy + 6, apdat_.resCom_.img, -1);
                    }
                    yy += TYPE_ENTRY_RACE;
                }
                else if (tabType == 3)
                {
                    // Points-table row: -1 is the column header and other ids are 0-based
                    // positions into record.temas_. Even positions get a light band.
                    global::record.EntryRecord record = entryData.record_;
                    int raceID = li [i];
                    if (raceID >= 0 && raceID % 2 == 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(230, 230, 255));
                        g.FillRect(wp [9] + 2, yy - 3, wp [7] - wp [9] - 4, 18);
                    }
                    if (raceID == -1)
                    {
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("ﾁｰﾑ名"), wp [9] + TYPE_TRAINING, yy + 2);
                        g.DrawString(LT("今期ﾎﾟｲﾝﾄ"), wp [7] - 10, yy + 2, 4);
                    }
                    if (raceID >= 0)
                    {
                        // info[0] is the team index and info[1] its points. Team index 0 is drawn
                        // in blue, and the position shown is id + 1.
                        int[] info = record.temas_ [raceID];
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        if (info [0] == 0)
                        {
                            g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
                        }
                        g.DrawString(JString.ValueOf(raceID + 1), wp [9] + 10, yy + 2);
                        g.DrawString(apdat_.teamData_ [info [0]].GetName(), wp [9] + 25, yy + 2);
                        g.DrawString(JString.ValueOf(info [1]), wp [7] - 30, yy + 2, 4);
                    }
                    yy += 19;
                }
                else if (tabType == 2)
                {
                    // Head-to-head row, two lines tall. Its content is a search row, a local rival
                    // entry or an online opponent.
                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        int width = wp [7] - 6 + 1;
                        g.FillRectPoint(wp [9] + 6, yy - 2, width, yy + 30 + 1);
                    }
                    int xt = wp [9] + 8;
                    TouchOption to = null;
                    // Only the search row gets touch option 16.
                    if (li [i] == -1)
                    {
                        to = TouchOption.Create(16);
                    }
                    GameView.AddTouch(g, 11, xt - 1, yy - 1, wp [7] - 8 - xt + 2, 30, 131072 | i, to);
                    int col = AppData.COLOR_FONT_BLACK;
                    if (select_ == i)
                    {
                        col = AppData.COLOR_SELECT_TEXT;
                    }
                    g.SetColor(col);
                    // Unlike the grand prix branch, this checks that qlist2_ exists and has an
                    // element for this row before comparing the fuel cost.
                    if (qlist2_ != null && i < qlist2_[page_].Length && qlist2_ [page_] [i] > apdat_.GetFuel())
                    {
                        g.SetColor(200, 0, 0);
                    }
                    int matel = yy + 2;
                    // Every visible row except the last gets a ruled line under it.
                    if (i < scrollValue_ + maxLine - 1)
                    {
                        g.SetColor(AppData.COLOR_RULED_LINE);
                        g.DrawLine(wp [9] + 2, yy + 34, wp [7] - 3, yy + 34, 1f);
                    }
                    g.SetColor(col);
                    bool ne = false;
                    // Searching holds while a search is running (thState_ is not 0). It applies to
                    // the -1 row when no opponents are listed yet, and to every opponent row.
                    bool searching = ((li [i] == -1 && matchRaceCnt <= 0) || li[i] <= -100) && thState_ != 0;
                    if (searching)
                    {
                        string lo = LT("検索中");
                        int w = g.StringWidth(lo);
                        int xe = TYPE_PARTS_INFO - w / 2;
                        // loopCounter_ / 4 % 4 appends 0 to 3 dots, one more every four frames,
                        // and then wraps.
                        for (int j = 0; j < loopCounter_ / 4 % 4; j++)
                        {
                            lo += ".";
                        }
                        g.DrawString(lo, xe, matel + 9);
                        apdat_.resGame_.DrawSebAnchor(g, xe - 10, matel + 9 + 5, TYPE_SKILL_INFO, 0, 34);
                    }
                    else if (li [i] == -1)
                    {
                        g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0, 0));
                        // Shows drivers of teams 2 to 7 at 0.8 scale, 12 pixels apart and centred
                        // on 105. With j = 6, team 2 is at 75 and team 7 at 135.
                        for (int j = 6, k = 2; k < 2 + j; k++)
                        {
                            Character chara = apdat_.characters_ [apdat_.teamData_ [k].driver_];
                            apdat_.DrawChara(g, 105 - (j - 1) * 12 / 2 + (k - 2) * 12, matel + 15, 0, 2, chara, 0, -1);
                        }
                        g.PopMatrix();
                        matel += 15;
                        // Idle state: the prompt to search other teams. The 500 fee shows only
                        // once matchRaceTeams_ exists, in red when the money is short.
                        if (thState_ == 0)
                        {
                            g.DrawString(LT("他のチームを検索する"), 105, matel + 1, 2);
                            if (matchRaceTeams_ != null)
                            {
                                g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0, 0));
                                apdat_.resCom_.DrawSeb(g, wp [7] - TYPE_EMPROY_GROUP, matel + 1, TYPE_ITEM_SHOP);
                                g.PopMatrix();
                                g.SetColor(col);
                                if (!apdat_.CheckMoney(500))
                                {
                                    g.SetColor(255, 0, 0);
                                }
                                g.DrawString(YEN(500), wp [7] - 10, matel + 1, 4);
                            }
                        }
                        else
                        {
                            g.DrawString(LT("しばらくお待ちください"), 105, matel + 1, 2);
                        }
                    }
                    else if (li [i] >= 0)
                    {
                        // Local rival entry: racers_[0][2] picks the rival character, and the
                        // rival car comes from the entry.
                        EntryData d = apdat_.entryData_ [li [i]];
                        Character rival = apdat_.characters_ [d.racers_ [0] [2]];
                        Car car = d.rivalCar_;
                        apdat_.DrawCar(g, x + 15, yy + 25, new PaintCar(car, 4, 0, 0, 0).SetLoop(loopCounter_), new PaintChara(rival, -1, -1, 0, -1), 0, -1);
                        g.SetColor(col);
                        g.DrawText(rival.name_, x + TYPE_TRAINING, matel + 1, 75, 0);
                        int ww = 29;
                        int vx = wp [7] - 10 - ww;
                        g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0, 0));
                        apdat_.resCom_.DrawSeb(g, vx, matel, TYPE_RECEIVED_MARKET, 0);
                        g.PopMatrix();
                        // The rank gauge gets save slot TYPE_LAYOFF, GetNextRankPoint and the
                        // points this race awards.
                        apdat_.DrawRankGauge(g, vx, matel + 7, ww, apdat_.save_.ints [TYPE_LAYOFF], apdat_.GetNextRankPoint(-1), d.GetRankPoint(0));
                        vx = x + TYPE_TRAINING;
                        matel += 14;
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("賞品"), vx, matel + 1);
                        vx += 25;
                        // vy is the right limit of the prize-name area; the prize-money label
                        // starts just past it.
                        int vy = vx + TYPE_EMPROY_GROUP;
                        DataPack prize = d.GetPrizeItem(0);
                        if (prize != null)
                        {
                            g.SetColor(col);
                            g.PushMatrix(Matrix.ScaleTemporary(0.86f, 0.86f, 0, 0));
                            apdat_.DrawIcon(g, vx, matel - 1, prize, 0);
                            g.PopMatrix();
                            vx += 16;
                            string vn = prize.GetName();
                            // A count is added only for quantities above 1. For type-4 items with
                            // ids 2, 3, 4, 5 or 200, the name is dropped and only GetNumText's
                            // text remains.
                            if (prize.opt_ [0] > 1)
                            {
                                if (prize.type_ == 4)
                                {
                                    ItemData item = prize.Get<ItemData>();
                                    if (item.id_ == 2 || item.id_ == 3 || item.id_ == 4 || item.id_ == 5 || item.id_ == 200)
                                    {
                                        vn = string.Empty;
                                    }
                                }
                                if (vn.Length > 0)
                                {
                                    vn += " ";
                                }
                                if (prize.type_ == 4)
                                {
                                    vn += prize.Get<ItemData>().GetNumText(prize.opt_ [0]);
                                }
                                else
                                {
                                    vn += LT("<0>個", prize.opt_ [0]);
                                }
                            }
                            g.DrawText(vn, vx, matel + 1, vy - vx, 0);
                        }
                        vx = vy + 2;
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("賞金"), vx, matel + 1);
                        vx += 25;
                        g.SetColor(col);
                        g.DrawText(YEN(d.GetPrize(0)), vx, matel + 1, wp [7] - 10 - vx, 4);
                        if (d.new_)
                        {
                            ne = true;
                        }
                        d.read_ = true;
                    }
                    else
                    {
                        // An online opponent's id maps to an index by |id| - 100, so -100 is 0 and
                        // -103 is 3. matchRaceTeams_, matchRacePrizes_ and matchRaceMonies_ share
                        // that index.
                        int raceIndex = System.Math.Abs(li [i]) - 100;
                        OnlineTeam team = matchRaceTeams_ [raceIndex];
                        Owner owner = team.owner_;
                        Car car = team.car_;
                        Character rival = team.driver_;
                        DataPack [] prizes = matchRacePrizes_ [raceIndex];
                        int prizeMoney = matchRaceMonies_ [raceIndex];
                        apdat_.DrawCar(g, x + 15, yy + 25, new PaintCar(car, 4, 0, 0, 0).SetLoop(loopCounter_), new PaintChara(rival, -1, -1, 0, -1), 0, -1);
                        g.SetColor(col);
                        g.DrawText(rival.name_, x + TYPE_TRAINING, matel + 1, 75, 0);
                        g.PushMatrix(Matrix.ScaleTemporary(0.77f, 0.77f, 0, 0));
                        apdat_.resCom_.DrawSebAnchor(g, wp [7] - 10 - 26, matel + 1, TYPE_BUILD_LIST, 0, 4);
                        g.PopMatrix();
                        // League points are drawn right-aligned beside a badge instead of the rank
                        // gauge that local rivals get.
                        apdat_.DrawNumImage(g, TYPE_USE_TOOL_CHARA, team.leaguePoint_, wp [7] - 10, matel + 1, 0, 4);
                        int vx = x + TYPE_TRAINING;
                        matel += 14;
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("賞品"), vx, matel + 1);
                        vx += 25;
                        int vy = vx + TYPE_EMPROY_GROUP;
                        // Only the first prize of the opponent's prize list is shown.
                        DataPack prize = prizes [0];
                        if (prize != null)
                        {
                            g.SetColor(col);
                            g.PushMatrix(Matrix.ScaleTemporary(0.86f, 0.86f, 0, 0));
                            apdat_.DrawIcon(g, vx, matel - 1, prize, 0);
                            g.PopMatrix();
                            vx += 16;
                            string vn = prize.GetName();
                            if (prize.opt_ [0] > 1)
                            {
                                if (prize.type_ == 4)
                                {
                                    ItemData item = prize.Get<ItemData>();
                                    if (item.id_ == 2 || item.id_ == 3 || item.id_ == 4 || item.id_ == 5 || item.id_ == 200)
                                    {
                                        vn = string.Empty;
                                    }
                                }
                                if (vn.Length > 0)
                                {
                                    vn += " ";
                                }
                                if (prize.type_ == 4)
                                {
                                    vn += prize.Get<ItemData>().GetNumText(prize.opt_ [0]);
                                }
                                else
                                {
                                    vn += LT("<0>個", prize.opt_ [0]);
                                }
                            }
                            g.DrawText(vn, vx, matel + 1, vy - vx, 0);
                        }
                        vx = vy + 2;
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("賞金"), vx, matel + 1);
                        vx += 25;
                        g.SetColor(col);
                        g.DrawText(YEN(prizeMoney), vx, matel + 1, wp [7] - 10 - vx, 4);
                    }
                    // Only local rival entries can raise the New mark in this branch.
                    if (ne)
                    {
                        apdat_.resCom_.DrawSeb(g, x - 6, yy - 2, 16);
                    }
                    if (apdat_.IsTopForm(this) && select_ == i)
                    {
                        apdat_.resCom_.seb [1].Draw(g, x - 12, yy + 6, apdat_.resCom_.img, -1);
                    }
                    yy += TYPE_TRAINING;
                }
                else
                {
                    // Plain race row, single height.
                    if (select_ == i)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        int width = wp [7] - 10 + 1;
                        g.FillRectPoint(x - 1, yy - 2, width, yy + 14 + 1);
                    }
                    int xt = x;
                    GameView.AddTouch(g, 11, xt - 1, yy - 1, wp [7] - 10 - xt + 2, 14, 131072 | i);
                    int col = AppData.COLOR_FONT_BLACK;
                    if (select_ == i)
                    {
                        col = AppData.COLOR_SELECT_TEXT;
                    }
                    g.SetColor(col);
                    if (qlist2_ != null && qlist2_ [page_] [i] > apdat_.GetFuel())
                    {
                        g.SetColor(200, 0, 0);
                    }
                    int leagueRank = -1;
                    bool isNew = false;
                    // The -1 row invites matches with other teams and shows drivers of teams 2 to
                    // 4, right to left 15 pixels apart. It is marked New while match-race log slot
                    // equals 1.
                    if (li [i] == -1)
                    {
                        apdat_.resCom_.DrawSeb(g, x, yy, TYPE_BUILD_LIST, 0);
                        g.DrawString(LT("他のチームと対戦する"), x + 18, yy + 2);
                        for (int k = 2; k < 5; k++)
                        {
                            Character chara = apdat_.characters_ [apdat_.teamData_ [k].driver_];
                            apdat_.DrawChara(g, wp [7] - 10 - 8 - (k - 2) * 15, yy + 15, 0, 2, chara, 0, -1);
                        }
                        if (apdat_.save_.ints [TYPE_MATCHRACE_LOG] == 1)
                        {
                            isNew = true;
                        }
                    }
                    else if (li [i] == -2)
                    {
                        // Picks the license whose icon is shown. The first active license is
                        // taken, and any later active license flagged new replaces it, so the last
                        // new one wins. The icon read assumes at least one active license when a
                        // -2 row is listed.
                        LicenseData license = null;
                        for (int j = 0; j < apdat_.licenseData_.Length; j++)
                        {
                            if (apdat_.licenseData_ [j] != null && apdat_.licenseData_ [j].state_ == 1)
                            {
                                if (license == null || apdat_.licenseData_ [j].new_)
                                {
                                    license = apdat_.licenseData_ [j];
                                }
                                if (apdat_.licenseData_ [j].new_)
                                {
                                    isNew = true;
                                }
                            }
                        }
                        apdat_.resCom_.DrawSeb(g, x, yy, TYPE_BUILD_UPGRADE, license.icon_);
                        g.DrawString(LT("新規ライセンスの取得"), x + 18, yy + 2);
                    }
                    else
                    {
                        EntryData d = apdat_.entryData_ [li [i]];
                        apdat_.DrawIcon(g, x, yy, d);
                        string name = d.GetName(false, -1);
                        // Type-6 entries are named after their rival character rather than the
                        // race.
                        if (d.type_ == 6)
                        {
                            name = apdat_.characters_ [d.racers_ [0] [2]].name_;
                        }
                        g.DrawText(name, x + 18, yy + 1, 75, 0);
                        g.SetColor(col);
                        int ww = 29;
                        int ld = wp [7] - 10 - ww;
                        int cm = yy;
                        g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0, 0));
                        apdat_.resCom_.DrawSeb(g, ld, cm, TYPE_RECEIVED_MARKET, 0);
                        g.PopMatrix();
                        apdat_.DrawRankGauge(g, ld, cm + 7, ww, apdat_.save_.ints [TYPE_LAYOFF], apdat_.GetNextRankPoint(-1), d.GetRankPoint(0));
                        ld -= 3;
                        // Types 3 and 5 show a countdown of remaining time; other types show prize
                        // money.
                        if (d.type_ == 3 || d.type_ == 5)
                        {
                            long remainingTime = d.GetRemainingTime();
                            apdat_.DrawTimeDigital(g, ld, yy + 2.5f, remainingTime, 4);
                        }
                        else
                        {
                            g.DrawText(YEN(d.GetPrize(0)), ld - TYPE_TRAINING, yy + 2, 40, 4);
                        }
                        if (d.new_)
                        {
                            isNew = true;
                        }
                        d.read_ = true;
                        // A trophy is drawn for the best rank reached, unless GetTrophyImage
                        // returns -1.
                        leagueRank = d.GetTrophyImage(d.highRank_);
                        if (leagueRank != -1)
                        {
                            apdat_.resCom_.DrawSeb(g, ld - TYPE_TUNEUP_GROUP, yy + 11, TYPE_TRAINING, leagueRank, 0);
                        }
                    }
                    if (isNew)
                    {
                        apdat_.resCom_.DrawSeb(g, x - 6, yy - 2, 16);
                    }
                    if (apdat_.IsTopForm(this) && select_ == i)
                    {
                        apdat_.resCom_.seb [1].Draw(g, x - 12, yy + 6, apdat_.resCom_.img, -1);
                    }
                    yy += 19;
                }
            }
            g.PopFont();
            // Footer describes the selected row; an empty page leaves it blank.
            yy = GetBoxFooterY(wp [8]);
            g.SetColor(TYPE_OFFER, 100, 200);
            if (li.Length == 0)
            {
            }
            else if (tabType == 3)
            {
                // Points-table footer: the entry deadline, then a schedule button with touch id 2.
                // The button moves 30 pixels right when the deadline takes the left side.
                int wx = TYPE_PARTS_INFO;
                if (entryData.entryStart_ != -1)
                {
                    int[] ri = apdat_.GetCalendar(entryData.entryLastDate_, false);
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("<0>月<1>日まで", string.Concat(ri [1], "\t", ri [2])), wp [9], yy);
                    wx += 30;
                }
                g.SetColor(0, 0, 0);
                int[] btn = DrawCommand(g, LT("日程を見る"), wx, yy, 2, true, 10, true);
                GameView.AddTouch(g, 2, btn [0], btn [1], btn [2], btn [3]);
            }
            else if ((li [select_] == -1 || li [select_] <= -100) && thState_ != 0)
            {
            }
            else if (li [select_] == -1)
            {
                // The footer names the 500 fee charged to search for others.
                g.DrawString(LT("<0>で他を検索します", YEN(500)), 120, yy, 2);
            }
            else if (li [select_] == -2)
            {
                // The license row gets an encouragement line about the pass time.
                g.DrawString(LT("合格タイム目指して頑張りましょう"), 120, yy, 2);
            }
            else if (li [select_] <= -100 || apdat_.entryData_ [li [select_]].type_ == 6)
            {
                // Online opponents and type-6 entries share the course footer. The course data
                // comes from matchRaceCircuits_ elements 0, 2 and 5 or from the entry's first
                // circuit.
                int winRate;
                CircuitData circuit;
                int weather;
                int nextIndex;
                if (li [select_] <= -100)
                {
                    int raceIndex = System.Math.Abs(li [select_]) - 100;
                    winRate = matchWinningPer_ [raceIndex];
                    circuit = apdat_.circuitData_ [matchRaceCircuits_ [raceIndex] [0]];
                    weather = matchRaceCircuits_ [raceIndex] [2];
                    nextIndex = matchRaceCircuits_ [raceIndex] [5];
                }
                else
                {
                    EntryData entryData2 = apdat_.entryData_ [li [select_]];
                    winRate = entryData2.winningPercent_;
                    circuit = entryData2.GetCircuit(0);
                    weather = entryData2.GetWeather(0);
                    nextIndex = entryData2.GetCircuitParam(0) [5];
                }
                int roadType = circuit.GetRoad(weather);
                int road = wp [9] + 10;
                g.PushMatrix(Matrix.ScaleTemporary(0.78f, 0.78f, 0, 0));
                apdat_.resCom_.DrawSeb(g, road, yy, TYPE_ANALYSIS_GROUP, roadType);
                g.PopMatrix();
                // The stage number appears only in weather 0, and only when it does not exceed
                // TYPE_COMPOSE_EXECUTE.
                if (weather == 0)
                {
                    int cs = circuit.stageRoads_ [roadType];
                    if (cs <= TYPE_COMPOSE_EXECUTE)
                    {
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
                        apdat_.DrawNumImage(g, TYPE_MATCHRACE_ENTRY, string.Empty, cs, ";", road + 5, yy + 9, 0f, 2);
                        g.PopMatrix();
                    }
                }
                g.SetColor(ChipModel.ROADTYPECOLORS [roadType]);
                g.DrawString(CarData.SPECKNAMES [22 + roadType], road + 15, yy);
                g.DrawString(circuit.GetCourseKm(nextIndex, 1), wp [7] - 100, yy, 4);
                g.SetColor(TYPE_OFFER, 100, 200);
                g.DrawString(LT("勝率"), wp [7] - 10 - 28, yy, 4);
                g.SetColor(30, 30, 30);
                // Win rate is red at 30% or below and blue at TYPE_TUNEUPD_MACHINE or above; other
                // values stay dark.
                if (winRate <= 30)
                {
                    g.SetColor(255, 0, 0);
                }
                else if (winRate >= TYPE_TUNEUPD_MACHINE)
                {
                    g.SetColor(0, 0, 255);
                }
                g.DrawString(winRate + "%", wp [7] - 10, yy, 4);
            }
            else
            {
                EntryData entryData2 = apdat_.entryData_ [li [select_]];
                // Types 1 and 7 show races entered and wins, or a first-try label when entryCount_
                // is 0. Their circuit icons are laid right to left, 16 pixels apart.
                if (entryData2.type_ == 1 || entryData2.type_ == 7)
                {
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawText(LT("成績"), wp [9] + 5, yy, 38, 0);
                    string rr = LT("<0>戦<1>勝");
                    if (entryData2.entryCount_ == 0)
                    {
                        rr = LT("初挑戦");
                    }
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT(rr, string.Concat(entryData2.entryCount_, "\t", entryData2.championCount_)), 100, yy, 4);
                    int rp = wp [7] - 10;
                    for (int j = entryData2.circuits_.Length - 1; j >= 0; j--)
                    {
                        CircuitData circuitData2 = apdat_.circuitData_ [entryData2.circuits_ [j] [0]];
                        apdat_.DrawCircuitIcon(g, rp - 15, yy, entryData2, circuitData2, false);
                        rp -= 16;
                    }
                }
                else if (entryData2.entryCount_ == 0)
                {
                    g.DrawString(LT("初挑戦のレースです"), 120, yy, 2);
                }
                else
                {
                    // Other entries already raced show their fans. The span from ry to rz is split
                    // by GetEvenlyDivisionArea into rv slots, and rv comes from the audience count
                    // through ClampMin.
                    g.DrawString(LT("ﾌｧﾝ"), wp [9], yy);
                    int rt = entryData2.audiences_.Length;
                    int rj = 0;
                    int rv = AppData.ClampMin(rt, 3);
                    int rw = 5;
                    int ry = wp [9] + 18 + 5;
                    int rz = wp [7] + 5;
                    for (int j = 0; j < entryData2.audiences_.Length; j++)
                    {
                        Character d = apdat_.characters_ [entryData2.audiences_ [j]];
                        int[] area = apdat_.GetEvenlyDivisionArea(ry, rz, rw, rj, rv, true);
                        if (d.talk_ != -1)
                        {
                            apdat_.DrawResident(g, area [0] + 8, yy + 13, 1, 2, d.talk_);
                        }
                        int sc = area [0] + 16;
                        int td = area [1] - sc;
                        apdat_.DrawFans(g, sc + td / 2, yy + 7, d, d.fans_, 0.67f, 2);
                        g.PushFont(8);
                        int te = g.StringWidth(d.name_);
                        // The name width is capped at the slot's inner width so long names are
                        // clipped inside the slot.
                        if (td < te)
                        {
                            te = td;
                        }
                        int space = sc + td / 2 - te / 2;
                        int th = yy + 6;
                        // White text is drawn half a pixel lower and then dark text over it,
                        // giving each fan name a light edge.
                        g.SetColor(255, 255, 255);
                        g.DrawText(d.name_, space, th + 0.5f, te, TYPE_DUMMY1);
                        g.SetColor(30, 30, 30);
                        g.DrawText(d.name_, space, th, te, TYPE_DUMMY1);
                        g.PopFont();
                        rj++;
                    }
                }
            }
        }
    }
}
