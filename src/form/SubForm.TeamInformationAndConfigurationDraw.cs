/*
 * Draws two SubForm windows each frame: a team-information window whose content depends on page_
 * (0 to 3), and a settings window listing every entry of CONFIG_NAMES. Both read game state from
 * apdat_ and from lists already held in fields (ary1_, qlist1_, list2_, ary2_), and use
 * scrollValue_, select_, selects_ and loopCounter_ for scrolling, highlighting and animation.
 * Alongside drawing they register touch regions through GameView.AddTouch, packing a row, column
 * or option index into each touch value. The methods assign no fields themselves. Every font,
 * matrix, clip, blend or render push is paired with a pop in the same branch.
 */
using System;
using game;
using System.IO;
using kairo.unity;
using UnityEngine;
using kairo;
using form;
using java.lang;
using java.util;
using surface;
using main;
using game.paint;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using kairo.common.cfg;
using UiButton = kairo.unity.ui.Button; // ButtonクラスだとUNITYのボタン扱いになる
using UiGraphics = kairo.unity.ui.Graphics;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /**
         * ﾁｰﾑ情報ウインドウを表示します
         * @param g
         */
        void TYPE_TEAMINFO_Draw(kairo.unity.ui.Graphics g)
        {
            int columns = 4;
            // The returned rect array supplies the layout used below: rect[9] is the left edge for
            // content, rect[7] the right edge for right-aligned text, and rect[6] the top from
            // which rows are placed.
            int[] rect = DrawWindow(g, 218, 186, LT(" ﾁｰﾑ情報"), 8, 24, 8, 4, page_, columns, 0, 0);
            var team = apdat_.teamData_[0];
            int left = rect[9] + 10;
            int y = GetBoxHeaderY(rect[6]);
            if (page_ == 0)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(team.GetName(), 120, y, 2);
                y = rect[6] + 12 + 30;
                // Character sprites are centred horizontally. baseX shifts left by half the span
                // between list1_[1] and list1_[0], and each ary1_ entry adds its own x and y
                // offsets.
                int baseX = TYPE_PARTS_INFO - (list1_[1] - list1_[0]) / 2;
                for (int i = 0; i < ary1_.Size(); i++)
                {
                    // Each ary1_ element is an int array holding a character index followed by x
                    // and y offsets relative to baseX and the row.
                    int[] layout = (int[])ary1_.ElementAt(i);
                    int charaIndex = layout[0];
                    // The pose defaults to 12 and switches to 3 when the character's Check(4)
                    // returns true.
                    int pose = 12;
                    if (apdat_.characters_[charaIndex].Check(4))
                    {
                        pose = 3;
                    }
                    apdat_.DrawChara(g, baseX + layout[1], y + 30 + layout[2], pose, 0, apdat_.characters_[charaIndex], 0);
                }
                y += TYPE_TUNE_MACHINE;
                // The smaller font is pushed only for English. The pop further down uses the same
                // En() test, so pushes and pops stay balanced.
                if (En())
                {
                    g.PushFont(10);
                }
                g.SetColor(UiGraphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("総勢"), left, y);
                int count = 0;
                // Total headcount is the sum of GetMemberNum over all groups. With no groups it
                // shows 0.
                for (int m = 0; m < apdat_.groups_.Length; m++)
                {
                    count += apdat_.groups_[m].GetMemberNum();
                }
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("", count), 115, y, 4);
                y += 22;
                g.SetColor(UiGraphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("賞金 ").Trim(), left, y);
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawText(YEN(apdat_.save_.lngs[2]), 55, y, 60, 4);
                g.SetColor(UiGraphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("成績 ").Trim(), 125, y);
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                // LT fills each <n> placeholder from a tab-separated argument string. Here the
                // first value comes from save_.ints[50] and the second from save_.ints at index
                // TYPE_RACE_MACHINE.
                g.DrawString(LT("<0>戦<1>勝", apdat_.save_.ints[50] + "\t" + apdat_.save_.ints[TYPE_RACE_MACHINE]), rect[7] - 10, y, 4);
                y += 16;
                g.SetColor(UiGraphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("車種 ").Trim(), left, y);
                count = 0;
                // Only cars with acquired_ set are counted. carData_ entries are used without a
                // null check, unlike the parts loop below.
                for (int n = 0; n < apdat_.carData_.Length; n++)
                {
                    if (apdat_.carData_[n].acquired_)
                    {
                        count++;
                    }
                }
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("", count), 115, y, 4);
                g.SetColor(UiGraphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("ﾊﾟｰﾂ"), 125, y);
                count = 0;
                for (int o = 0; o < apdat_.partsData_.Length; o++)
                {
                    // partsData_ may contain null slots, which are skipped before acquired_ is
                    // read.
                    if (apdat_.partsData_[o] != null && apdat_.partsData_[o].acquired_)
                    {
                        count++;
                    }
                }
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("", count), rect[7] - 10, y, 4);
                if (En())
                {
                    g.PopFont();
                }
            } else if (page_ == 1)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("手に入れた車種の一覧"), 120, y, 2);
                // The scroll bar covers qlist1_.Length rows with 3 visible. Rows are drawn
                // starting at scrollValue_.
                DrawScroll(g, rect, qlist1_.Length, 3, 0, 131072);
                y = rect[6] + 12;
                for (int row = 0; row < 3; row++)
                {
                    // listIndex is the absolute row in qlist1_. Rows past the end are skipped, so
                    // fewer than 3 rows can show.
                    int listIndex = scrollValue_ + row;
                    if (listIndex < qlist1_.Length)
                    {
                        int[] cars = qlist1_[listIndex];
                        int rowY = y + 26 + row * TYPE_MACINE_MENU;
                        for (int col = 0; col < cars.Length; col++)
                        {
                            // Each row's width between rect[9]+5 and rect[7]-5 is split evenly
                            // among that row's cars. A row of 3 gets three equal cells, and col
                            // picks one of them.
                            int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 5, rect[7] - 5, 0, col, cars.Length, true);
                            // A cell is highlighted only when both the selected row (selects_[0])
                            // and the selected column (selects_[1]) match.
                            if (selects_[0] == listIndex && selects_[1] == col)
                            {
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(area[0], rowY - 29, area[1] - area[0], 40);
                            }
                            // Row and column are packed into the low bits of the touch value. Both
                            // are cast to byte, so they only stay distinct within 0 to 255.
                            int touchValue = 1900544 | BitUtil.Join((byte)listIndex, (byte)col);
                            // A car index of -1 marks an empty cell. Nothing is drawn there, but
                            // its touch area is still registered below.
                            if (cars[col] != -1)
                            {
                                data.CarData car = apdat_.carData_[cars[col]];
                                // Cars not yet acquired are drawn statically with a final argument
                                // of 1. Acquired cars get the loopCounter_ animation and their
                                // badges.
                                if (!car.acquired_)
                                {
                                    apdat_.DrawCar(g, (float)(area[0] + (area[1] - area[0]) / 2), (float)rowY, new game.paint.PaintCar(car, 4, -1, -1, false, 0, 0, 0, 0), 0, 1);
                                } else
                                {
                                    apdat_.DrawCar(g, (float)(area[0] + (area[1] - area[0]) / 2), (float)rowY, new game.paint.PaintCar(car, 4, -1, -1, false, 0, 0, 0, 0).SetLoop(loopCounter_), 0, -1);
                                    // The extra scaled badge appears only for cars that have a
                                    // fameRecord_. It is drawn under a temporary 0.34 scale that
                                    // is popped right after.
                                    if (car.fameRecord_ != null)
                                    {
                                        g.PushMatrix(Matrix.ScaleTemporary(0.34f, 0.34f));
                                        apdat_.resCom_.DrawSebAnchor(g, (float)(area[1] - 30), rowY + 11 - 0.1f, 188, 64);
                                        g.PopMatrix();
                                    }
                                    apdat_.resCom_.DrawSebAnchor(g, (float)(area[1] - 1), (float)(rowY + 11 - 1), 34, car.GetRank(), TYPE_DEVELOPED_PARTS);
                                    // While this cell is being touched, the car is drawn a second
                                    // time with blend and render modes pushed, overlaying it. Both
                                    // modes are popped in reverse order.
                                    if (view_.CheckTouch(11, touchValue))
                                    {
                                        g.PushBlendMode(1, 255, 255, 255, 255);
                                        g.PushRenderMode(1, 128, 128);
                                        apdat_.DrawCar(g, (float)(area[0] + (area[1] - area[0]) / 2), (float)rowY, new game.paint.PaintCar(car, 4, -1, -1, false, 0, 0, 0, 0).SetLoop(loopCounter_), 1, -1);
                                        g.PopRenderMode();
                                        g.PopBlendMode();
                                    }
                                }
                            }
                            // The touch rectangle starts 32 pixels above rowY, covering the car
                            // sprite drawn around rowY. Its height is the same value used as row
                            // spacing.
                            GameView.AddTouch(g, 11, area[0], rowY - 32, area[1] - area[0], TYPE_MACINE_MENU, touchValue, TouchOption.Create().Margin(0, 0, 0, 0));
                        }
                        if (cars.Length > 0)
                        {
                            // A body-style heading is printed only on the first row whose leading
                            // car has that bodyStyle_. All earlier rows, including those scrolled
                            // out of view, are scanned, so a style spanning several rows is
                            // labelled once.
                            bool flag = true;
                            var bodyStyle = apdat_.carData_[cars[0]];
                            for (int bodyCounter = 0; bodyCounter < listIndex; bodyCounter++)
                            {
                                if (qlist1_[bodyCounter].Length > 0 && apdat_.carData_[qlist1_[bodyCounter][0]].bodyStyle_ == bodyStyle.bodyStyle_)
                                {
                                    flag = false;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                string label = apdat_.bodyStyleData_[bodyStyle.bodyStyle_].name_;
                                int lineY = rowY - 31;
                                // Row 0 has no ruled line above its heading. Later headings get a
                                // separator line across the window.
                                if (listIndex != 0)
                                {
                                    g.SetColor(AppData.COLOR_RULED_LINE);
                                    g.DrawLine(rect[9] + 2, lineY, rect[7] - 2, lineY, 1);
                                }
                                g.PushFont(8);
                                g.SetColor(100, 255, 255);
                                Util.DrawStringShadow(g, label, rect[9] + 6, lineY + 2, UiGraphics.GetColorOfRGB(0, 0, 0));
                                g.PopFont();
                            }
                        }
                    }
                }
            } else if (page_ == 2)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("モータースポーツ ライセンス"), 120, y, 2);
                // The license list shows up to 7 entries from list2_, each 18 pixels high,
                // starting at scrollValue_.
                DrawScroll(g, rect, list2_.Length, 7, 0, 131072);
                y = rect[6] + 10;
                g.PushFont(10);
                for (int index = scrollValue_; index < scrollValue_ + 7; index++)
                {
                    if (index >= list2_.Length)
                    {
                        break;
                    }
                    // list2_ holds indices into licenseData_. Each license in turn names an entry
                    // through entry_.
                    data.LicenseData licenseData = apdat_.licenseData_[list2_[index]];
                    data.EntryData entryData = apdat_.entryData_[licenseData.entry_];
                    g.SetColor(30, 30, 30);
                    int textColor = UiGraphics.GetColorOfRGB(30, 30, 30);
                    // When this row is selected, the background is filled and the text colour
                    // changes to the selection colour. That colour is used only for the win date.
                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(left + 20 - 1, y - 1, rect[7] - 10 - (left + 20) + 1, 14);
                        textColor = AppData.COLOR_SELECT_TEXT;
                    }
                    // The touch value is 131072 OR-ed with the absolute list index, so the handler
                    // receives the index directly.
                    GameView.AddTouch(g, 11, left + 20 - 1, y - 1, rect[7] - 10 - (left + 20) + 1, 14, 131072 | index);
                    apdat_.resCom_.DrawSeb(g, (float)left, (float)y, TYPE_BUILD_UPGRADE, licenseData.icon_);
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(licenseData.name_, (float)(left + 20), (float)(y + 1));
                    // A license with state_ 1 shows a grey label on the right. Otherwise the
                    // entry's winning record, if it exists, supplies the driver sprite and the
                    // date. If neither applies, the right side stays empty.
                    if (licenseData.state_ == 1)
                    {
                        g.SetColor(128, 128, 128);
                        g.DrawString(LT("未取得"), (float)(rect[7] - 10), (float)(y + 1), 4);
                    }
                    else if (entryData.winningRecord_ != null)
                    {
                        // Month and day go through Format with width 2 and fill '0', while the
                        // year is printed unchanged.
                        int[] calendar = apdat_.GetCalendar(entryData.winningRecord_.date_, false);
                        apdat_.DrawChara(g, rect[7] - 70, y + 12, 0, 2, apdat_.characters_[entryData.winningRecord_.driver_], 0);
                        g.SetColor(textColor);
                        g.DrawString(LT("<0>/<1>/<2>", calendar[0] + "\t" + Format(calendar[1], 2, '0') + "\t" + Format(calendar[2], 2, '0')), (float)(rect[7] - 10), (float)(y + 1), 4);
                    }
                    // The pointer sprite is drawn 10 pixels left of the row, and only for the
                    // selected index.
                    if (select_ == index)
                    {
                        apdat_.resCom_.seb[1].Draw(g, left - 10, (float)(y + 6), apdat_.resCom_.img, -1);
                    }
                    y += 18;
                }
                // With no licenses, a centred message is drawn instead, placed half of rect[11]
                // below rect[6].
                if (list2_.Length == 0)
                {
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT("取得したライセンスはありません"), 120, (float)(rect[6] + rect[11] / 2), 34);
                }
                g.PopFont();
            } else if (page_ == 3)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("チームの歴史"), 120, y, 2);
                // The owner portrait and the icon beside it are clipped to a 36-pixel band around
                // the heading so they cannot spill into the list.
                g.PushClip(rect[3], y - 20, rect[4], 36);
                apdat_.DrawOwner(g, rect[9] + 32, y + 24, 27, 0, apdat_.owner_);
                apdat_.resGame_.DrawSeb(g, rect[9] + 15, y + 26, TYPE_LOGIN_NEWS, 0);
                g.PopClip();
                DrawScroll(g, rect, ary2_.Size(), 7, 0, 131072);
                y = rect[6] + 10;
                g.PushFont(10);
                // ary2_ mixes History.Record objects with boxed long values. Records become event
                // lines and longs become date headings. Up to 7 lines of 18 pixels are shown from
                // scrollValue_.
                for (int index = scrollValue_; index < scrollValue_ + 7; index++)
                {
                    if (index >= ary2_.Size())
                    {
                        break;
                    }

                    if (ary2_.ElementAt(index) is game.History.Record)
                    {
                        game.History.Record record = (game.History.Record)ary2_.ElementAt(index);
                        g.SetColor(30, 30, 30);
                        int textX = left + 20;
                        int iconX = left + 8;
                        int iconY = y + 12;
                        // The icon column is clipped to the area left of textX, so oversized icons
                        // cannot overlap the text. The clip is popped after the switch and before
                        // the text is drawn.
                        g.PushClip(rect[9], y - 4, textX - rect[9] - 2, 17);
                        data.EntryData entryData2 = null;
                        string text = string.Empty;
                        // Each record type picks a localized sentence from args_ and draws a
                        // matching icon. A type not listed here leaves text empty, so only a blank
                        // line is drawn.
                        switch (record.type_)
                        {
                            case game.History.RecordType.Rank:
                                text = LT("ランク<0>に到達する。", record.args_[0]);
                                apdat_.DrawNumImage(g, TYPE_GIFT, record.args_[0], (float)iconX, (float)y, 0, 2);
                                break;
                            case game.History.RecordType.Moving:
                                // args_[0] equal to 1 or 2 selects one of two fixed sentences. Any
                                // other value leaves the text empty.
                                if (record.args_[0] == 1)
                                {
                                    text = LT("とみた市にお引っ越し。");
                                }
                                else if (record.args_[0] == 2)
                                {
                                    text = LT("モナポ公国に拠点を移す。");
                                }
                                break;
                            case game.History.RecordType.Employ:
                                text = LT("<0>さんが加入。", apdat_.characters_[record.args_[0]].name_);
                                g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
                                apdat_.DrawChara(g, iconX, iconY, 0, 2, apdat_.characters_[record.args_[0]], 0);
                                g.PopMatrix();
                                break;
                            case game.History.RecordType.LayOff:
                                text = LT("<0>さんと涙のお別れ。", apdat_.characters_[record.args_[0]].name_);
                                g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
                                apdat_.DrawChara(g, iconX, iconY, 0, 2, apdat_.characters_[record.args_[0]], 0);
                                g.PopMatrix();
                                break;
                            case game.History.RecordType.MakeCar:
                                text = LT("<0>の開発に成功する。", apdat_.carData_[record.args_[0]].name_);
                                apdat_.DrawIcon(g, left - 2, y - 2, apdat_.carData_[record.args_[0]], false);
                                break;
                            case game.History.RecordType.Build:
                                text = LT("敷地内に<0>が完成する。", apdat_.chipModels_[record.args_[0]].name_);
                                {
                                    data.ChipModel chipModel = apdat_.chipModels_[record.args_[0]];
                                    var scale = 0.25f;
                                    var behind = iconX - 1;
                                    var x = y + 5;
                                    // Chip models covering 4 or more cells are drawn at half the
                                    // usual scale and 5 pixels lower. A 2×2 model (area 4) goes
                                    // from 0.25 to 0.125, while a 1×2 model stays at 0.25.
                                    if (chipModel.sizeWidth_ * chipModel.sizeHeight_ >= 4)
                                    {
                                        scale /= 2;
                                        x += 5;
                                    }
                                    g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
                                    // behind and x are passed by ref, so BeginLocalCoordination
                                    // may rewrite them before DrawChipModel uses them. Despite its
                                    // name, x carries the vertical position, set from y+5.
                                    g.BeginLocalCoordination(ref behind, ref x);
                                    apdat_.DrawChipModel(g, apdat_.chipModels_[record.args_[0]], behind, x, false, true);
                                    g.EndLocalCoordination();
                                    g.PopMatrix();
                                    break;
                                }
                            case game.History.RecordType.Entry:
                                entryData2 = apdat_.entryData_[record.args_[0]];
                                // For type 6 entries, the opponent comes from racers_[0][2], and a
                                // sentence is written only when args_[1] is 0. For other types,
                                // args_[1] holds the result: -1 first participation, -2
                                // retirement, 0 a win, 1 or 2 a placing, and any higher value a
                                // finishing position.
                                if (entryData2.type_ == 6)
                                {
                                    data.Character character = apdat_.characters_[entryData2.racers_[0][2]];
                                    if (record.args_[1] == 0)
                                    {
                                        text = LT("<0>に勝利!!", character.name_);
                                    }
                                }
                                else if (record.args_[1] == -1)
                                {
                                    text = LT("<0>に初めて参加する。", entryData2.name_);
                                }
                                else if (record.args_[1] == -2)
                                {
                                    text = LT("初の<0>、しかし無念のﾘﾀｲｱ。", entryData2.name_);
                                }
                                else if (record.args_[1] == 0)
                                {
                                    text = LT("<0>に初挑戦で初優勝を果たす!!", entryData2.name_);
                                }
                                else if (record.args_[1] <= 2)
                                {
                                    text = LT("<0>に挑戦し、入賞を果たす。", entryData2.name_);
                                }
                                else
                                {
                                    // Positions are stored zero-based and shown one-based.
                                    // args_[1] = 4 prints as position 5.
                                    text = LT("<0>に挑戦し、<1>位に終わる。", entryData2.name_ + "\t" + (record.args_[1] + 1));
                                }
                                // The result icon is drawn with args_[1] as its index whenever
                                // that value is not -1 and is below 3.
                                if (record.args_[1] != -1 && record.args_[1] < 3)
                                {
                                    apdat_.resCom_.DrawSeb(g, (float)iconX, (float)iconY, TYPE_TRAINING, record.args_[1]);
                                }
                                break;
                            case game.History.RecordType.Victory:
                                entryData2 = apdat_.entryData_[record.args_[0]];
                                if (entryData2.type_ == 6)
                                {
                                    data.Character character2 = apdat_.characters_[entryData2.racers_[0][2]];
                                    text = LT("<0>に勝利!!", character2.name_);
                                }
                                else if (entryData2.type_ == 1 || entryData2.type_ == 7)
                                {
                                    text = LT("<0>のﾁｬﾝﾋﾟｵﾝに輝く!!", entryData2.name_);
                                }
                                else
                                {
                                    text = LT("<0>で優勝!!", entryData2.name_);
                                }
                                apdat_.resCom_.DrawSeb(g, iconX, y + 11, TYPE_TRAINING, 0);
                                break;
                            case game.History.RecordType.Destroy:
                                text = LT("<0>が爆発した…", apdat_.carData_[record.args_[0]].name_);
                                break;
                            case game.History.RecordType.Sponsor:
                                text = LT("<0>と契約を結ぶ。", apdat_.sponsorData_[record.args_[0]].name_);
                                apdat_.DrawIcon(g, left, y - 2, apdat_.sponsorData_[record.args_[0]]);
                                break;
                            case game.History.RecordType.License:
                                text = LT("<0>に合格!!", apdat_.licenseData_[record.args_[0]].name_);
                                apdat_.resCom_.DrawSeb(g, left, y, TYPE_BUILD_UPGRADE, apdat_.licenseData_[record.args_[0]].icon_);
                                break;
                            case game.History.RecordType.Research:
                                text = LT("<0>の研究に成功する。", apdat_.itemData_[record.args_[0]].name_);
                                apdat_.DrawIcon(g, left, y - 2, apdat_.itemData_[record.args_[0]], false);
                                break;
                            case game.History.RecordType.Start:
                                // The team name for the founding line is read from save_.strs[0].
                                text = LT("<0>が設立!!", apdat_.save_.strs[0]);
                                g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
                                g.BeginLocalCoordination(ref iconX, ref iconY);
                                apdat_.DrawOwner(g, iconX, iconY, TYPE_SCRAP, 2, apdat_.owner_);
                                g.EndLocalCoordination();
                                g.PopMatrix();
                                break;
                            case game.History.RecordType.Friend:
                                text = LT("<0>さんとﾌﾚﾝﾄﾞになった。", record.str_);
                                // The friend line always gets its text from record.str_. The
                                // friend's owner portrait is drawn only when the manager returns a
                                // friend for args_[0].
                                game.friend.GameFriend gameFriend = game.friend.GameFriendManager.GetInstance().Get(record.args_[0]);
                                if (gameFriend != null)
                                {
                                    g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
                                    g.BeginLocalCoordination(ref iconX, ref iconY);
                                    apdat_.DrawOwner(g, iconX, iconY, TYPE_SCRAP, 2, gameFriend.owner_);
                                    g.EndLocalCoordination();
                                    g.PopMatrix();
                                    break;
                                }
                                break;
                        }
                        g.PopClip();
                        g.SetColor(30, 30, 30);
                        // The text wraps within the width from textX to rect[7]-5.
                        g.DrawText(text, textX, y + 1, rect[7] - 5 - textX, 0);
                    }
                    else
                    {
                        // Entries that are not records are unboxed as long and turned into year,
                        // month and day for a heading line. Any other boxed type would throw an
                        // InvalidCastException here.
                        long value = (long)ary2_.ElementAt(index);
                        int[] calendar2 = apdat_.GetCalendar(value, false);
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString(LT("<0>年 <1>月 <2>日", calendar2[0] + "\t" + calendar2[1] + "\t" + calendar2[2]), left, y + 1);
                    }
                    y += 18;
                }
                g.PopFont();
            }
        }
        /**
		 * 設定ウインドウを表示します
         */
        void TYPE_CONFIG_Draw(kairo.unity.ui.Graphics g)
        {
            int offset = -35;
            // The base height suits 5 settings, and each extra entry adds 24 pixels. With 5 names
            // the height is 210-35+2+9 = 186; with 7 it is 186 + 2×24 = 234. With fewer than 5 the
            // window shrinks by 24 per missing entry.
            int height = 210 + offset + 2 + 9;
            if (CONFIG_NAMES.Length - 5 != 0)
            {
                height += (CONFIG_NAMES.Length - 5) * 24;
            }
            int[] rect = DrawWindow(g, 210, height, LT("設定"), 4, 4, TYPE_ENTRY_GRANDPRIX, 4);
            int left = rect[9] + 10;
            int y = rect[6] + 10;
            int valueLeft = left + TYPE_SPONSOR_PAY;
            int valueRight = rect[7] - 15;
            for (int i = 0; i < CONFIG_NAMES.Length; i++)
            {
                // The highlight width behind a setting's name depends on the setting: BGM and SE
                // use one width, currency and orientation another, and the rest a default. Outside
                // Japanese, a fixed width of 56 is used instead.
                int highlightWidth = TYPE_TUNE_MACHINE_LIST;
                if (i == CONFIG_BGM || i == CONFIG_SE)
                {
                    highlightWidth = TYPE_SCRAP;
                }
                else if (i == CONFIG_CURRENCY || i == CONFIG_ORIENTATION)
                {
                    highlightWidth = TYPE_EMPROY_GROUP;
                }
                if (select_ == i)
                {
                    g.SetColor(TYPE_COMPENSATION, 189, 255);
                    if (Jp())
                    {
                        g.FillRect(left - 1, y - 1, highlightWidth + 2, 14);
                    } else
                    {
                        g.FillRect(left - 1, y - 1, 56, 14);
                    }
                }
                int touchLeft = left + 30;
                // A row-wide touch area, valued 131072 OR-ed with the row index, lets touching
                // anywhere on the row select that setting.
                GameView.AddTouch(g, 6, -120, y - 6, TYPE_PARTS_INFO + touchLeft, 24, 131072 | i);
                g.SetColor(30, 30, 30);
                g.DrawString(CONFIG_NAMES[i], left, y);
                // The current setting value is read back through GetTouchValue using the key in
                // CONFIG_VALUES. For reversed settings, 0 and 1 are swapped for display, so a
                // stored 0 highlights option 1.
                int value = GetTouchValue(CONFIG_VALUES[i], 0);
                if (CONFIG_VALUE_REVERSE[i])
                {
                    value = (value + 1) % 2;
                }
                // Volume settings show a number and register three touches: a left zone and a
                // right zone that differ only in their ExtendValues, and a drag region between
                // them. The drag region's origin is offset by the graphics origin so the slider
                // tracks absolute coordinates.
                if (i == CONFIG_BGM || i == CONFIG_SE)
                {
                    g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(value, valueLeft - 12, y, 4);
                    GameView.AddTouch(g, 21, touchLeft, y - 6, valueLeft + 20 - touchLeft, 24, 131072 | i, TouchOption.Create().ExtendValues(65552));
                    GameView.AddTouch(g, 20, valueRight - 20, y - 6, 240, 24, 131072 | i, TouchOption.Create().ExtendValues(65554));
                    GameView.AddTouch(g, 19, valueLeft + 25, y - 6, valueRight - valueLeft - 50, 24, CONFIG_VALUES[i], TouchOption.Drag(g.GetOriginX() + valueLeft + 25, g.GetOriginY(), valueRight - valueLeft - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
                }
                else
                {
                    for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
                    {
                        // Every option is placed in one of two equal halves between valueLeft and
                        // valueRight. The count is fixed at 2 no matter how many option names
                        // there are.
                        int[] area = apdat_.GetEvenlyDivisionArea(valueLeft, valueRight, 2, j, 2, true);
                        bool flag = false;
                        // Orientation is highlighted by sign rather than equality: -1 highlights
                        // option 0, and any other stored value highlights option 1.
                        if (i == CONFIG_ORIENTATION)
                        {
                            if (j == 0 && value == -1)
                            {
                                flag = true;
                            }
                            if (j == 1 && value != -1)
                            {
                                flag = true;
                            }
                        }
                        else if (value == j)
                        {
                            flag = true;
                        }
                        if (flag)
                        {
                            g.SetColor(TYPE_COMPENSATION, 189, 255);
                            g.FillRect(area[0] + (area[1] - area[0]) / 2 - 26 - 1, y - 1, 54, 14);
                        }
                        g.SetColor(30, 30, 30);
                        // The first speed option is greyed out while sysSave_.ints[7] is 0. The
                        // same test below skips its touch registration, so it cannot be chosen.
                        if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[7] == 0)
                        {
                            g.SetColor(128, 128, 128);
                        }
                        // In builds where both ADMOB_ENABLE and TRIAL_VERSION are set, the first
                        // orientation option is greyed but still registers its touch.
                        if (i == CONFIG_ORIENTATION && j == 0 && Config.ADMOB_ENABLE && Config.TRIAL_VERSION)
                        {
                            g.SetColor(128, 128, 128);
                        }
                        g.DrawString(CONFIG_VALUE_NAMES[i][j], area[0] + (area[1] - area[0]) / 2, y, 2);
                        if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[7] == 0)
                        {
                            continue;
                        }
                        int touchValue;
                        // For orientation, option 0 stores -1 and option 1 stores whatever
                        // app_.GetOrientation() returns at draw time. Other settings store the
                        // option index, flipped like the display for reversed settings, so that
                        // the value read back highlights the same option.
                        if (i == CONFIG_ORIENTATION)
                        {
                            if (j == 0)
                            {
                                touchValue = -1;
                            }
                            else
                            {
                                touchValue = app_.GetOrientation();
                            }
                        } else
                        {
                            touchValue = j;
                            if (CONFIG_VALUE_REVERSE[i])
                            {
                                touchValue = (touchValue + 1) % 2;
                            }
                        }
                        // Option 0's touch area runs from touchLeft to just past its half,
                        // covering the left arrow. Option 1's area starts at its half and extends
                        // 240 pixels to the right, covering the right arrow.
                        if (j == 0)
                        {
                            GameView.AddTouch(g, 6, touchLeft, y - 6, area[1] + 2 - touchLeft, 24, Tv(CONFIG_VALUES[i], touchValue), TouchOption.Create().ExtendValues(131072 | i));
                        } else
                        {
                            GameView.AddTouch(g, 6, area[0] - 2, y - 6, 240, 24, Tv(CONFIG_VALUES[i], touchValue), TouchOption.Create().ExtendValues(131072 | i));
                        }
                    }
                    // The arrows move outward by loopCounter_ % 20 / 5, which ranges from 0 to 3.
                    // For example, at loopCounter_ 13 the offset is 2: the left arrow is drawn at
                    // valueLeft-9 and the right one at valueRight+2.
                    apdat_.resCom_.DrawSeb(g, (float)(valueLeft - 7 - loopCounter_ % 20 / 5), (float)(y + 4), 5, 3);
                    apdat_.resCom_.DrawSeb(g, (float)(valueRight + loopCounter_ % 20 / 5), (float)(y + 4), 5, 1);
                }
                y += 24;
            }
            // Below the list, a two-line hint for the selected setting is drawn starting at the
            // footer position. When select_ matches none of the listed settings, nothing is drawn.
            y = GetBoxFooterY(rect[8]);
            if (select_ == CONFIG_QUALITY)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("速度優先にすると一部の演出や"), rect[9] + 15, y, 17);
                g.DrawString(LT("表示が削除されます"), rect[9] + 15, y + 18, 17);
            }
            else if (select_ == CONFIG_SPEED)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("ゲームの動作速度を変更します"), rect[9] + 15, y, 17);
                g.SetColor(UiGraphics.GetColorOfRGB(200, 0, 0));
                g.DrawString(LT("ｹﾞｰﾑをｸﾘｱすると変更できます"), rect[9] + 15, y + 18);
            }
            else if (select_ == CONFIG_BGM || select_ == CONFIG_SE)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("ゲーム中のボリュームを"), rect[9] + 15, y, 17);
                g.DrawString(LT("設定します"), rect[9] + 15, y + 18, 17);
            }
            else if (select_ == CONFIG_CURRENCY)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("お金の表記を変更できます"), rect[9] + 15, y, 17);
                g.DrawString(LT("\\100 = $1というレートです"), rect[9] + 15, y + 18, 17);
            }
            else if (select_ == CONFIG_ORIENTATION)
            {
                // In builds where both ADMOB_ENABLE and TRIAL_VERSION are set, the orientation
                // hint is shown in red. English text is hard-coded here instead of going through
                // LT.
                if (Config.ADMOB_ENABLE && Config.TRIAL_VERSION)
                {
                    g.SetColor(UiGraphics.GetColorOfRGB(200, 0, 0));
                    g.DrawString((En() ? "Landscape mode available" : LT("横画面モードは")), rect[9] + 15, y, 17);
                    g.DrawString((En() ? "in the Full Version!" : LT("正式版でご利用頂けます!!")), rect[9] + 15, y + 18, 17);
                } else
                {
                    g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(LT("本体の向きに合わせて"), rect[9] + 15, y, 17);
                    g.DrawString(LT("画面を回転するか設定します"), rect[9] + 15, y + 18, 17);
                }
            }
            else if (select_ == CONFIG_CHANGE_SPEED)
            {
                g.SetColor(UiGraphics.GetColorOfRGB(30, 30, 30));
                g.DrawString(LT("レース中の速度表記を"), rect[9] + 15, y, 17);
                g.DrawString(LT("mph、km/hに変更します"), rect[9] + 15, y + 18, 17);
            }
            else if (select_ == CONFIG_VIB)
            {
                // Unlike the other hints, the vibration hint sets no colour of its own, so it
                // inherits whatever colour was last set. It also starts at rect[9]+5 and passes no
                // alignment argument.
                g.DrawString(LT("端末の振動機能を"), rect[9] + 5, y);
                g.DrawString(LT("使用するか設定します"), rect[9] + 5, y + 18);
            }
        }
    }
}
