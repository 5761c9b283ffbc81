/*
 * Draws the information window for one facility, either a placed building (building_) or an
 * unplaced model and its stock (chipModel_), and registers touch areas for the commands it shows
 * through GameView.AddTouch. Every position comes from the int array that DrawWindow returns, so
 * the window is drawn first. Some models get a wide picture layout; the rest get a framed image
 * box with side columns. Both layouts end with a header name, an optional upgrade button, a build
 * command for unplaced models and an optional corner icon. It reads select_, select2_,
 * loopCounter_ for dot animations and the pressed state of touch id 33, and advances value1_ on
 * each draw.
 */
using System;
using kairo.unity.ui;
using kairo.unity.surface;
using java.util;
using main;
using data;
using game;
using game.factory;
using game.paint;
using surface;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        // 建築物情報
        private void TYPE_BUILD_INFO_Draw(Graphics g)
        {
            // Extra height for the window, also added to its content height argument. It is 20
            // only for a placed building whose model passes Check(1048576L) and has levels,
            // otherwise 0.
            int window_height = 0;
            if (building_ != null && chipModel_.Check(1048576L))
            {
                if (chipModel_.HasLevel())
                {
                    window_height = 20;
                }
            }
            string title = LT("施設の情報");
            int[] window = null;
            // Without a placed building the window also gets page_ and list1_.Length as paging
            // arguments. In the returned array, [9] and [7] are used as left and right x, [6] and
            // [8] as top and bottom y, and [10] as a width.
            if (building_ == null)
            {
                window = DrawWindow(g, 218, 186 + window_height, title, 8, 24, 21 + window_height, 4, page_, list1_.Length, 0, 0);
            }
            else
            {
                window = DrawWindow(g, 218, 186 + window_height, title, 8, 24, 21 + window_height, 4);
            }
            int text_x = window[9] + 10;
            int foot_y = GetBoxHeaderY(window[6]);
            int x;
            int y;
            string timer_text = null;
            long work_time = 0L;
            int skip_time = 0;
            // The header name is the model's name by default, replaced by building_.GetName() for
            // a placed building; it is drawn near the end of the method.
            string chip_name = chipModel_.name_;
            if (building_ != null)
            {
                chip_name = building_.GetName();
            }
            // enter is false only for a placed building that passes Check(8388608) without
            // linkedGate_. In that case the footer shows the red unreachable-entrance message
            // instead of a command.
            bool enter = building_ == null || !building_.Check(8388608) || building_.linkedGate_;
            // Set when the car race entry command is drawn; it stops the extra key touch from
            // being added at the end of the method.
            bool no_com = false;
            // 画像領域
            int input_px = window[9] + 10;
            // Geometry of the compact image box. x is fixed here as the start of the text column
            // to the right of the box, even though the wide layout later moves input_px and
            // input_py to place the model.
            int input_width = TYPE_OFFER;
            int input_py = window[6] + 12;
            int input_height = TYPE_DEVELOPED_MACHINE;
            x = input_px + input_width + 10;
            // Defaults for level, environment and the two effect values. They are overwritten from
            // the placed building, or from the model's stock. With no stocks the level stays 1,
            // and for unplaced models def2 copies def1.
            int level_num = 1;
            int bonus = 0;
            int def1 = 0;
            int def2 = 0;
            if (building_ != null)
            {
                level_num = building_.level_;
                bonus = building_.environment_;
                def1 = building_.GetValue(false);
                def2 = building_.GetValue(true);
            }
            else
            {
                // 在庫の中で最も高いレベルを表示する
                foreach (data.ChipModel.Stock stock in chipModel_.stocks_)
                {
                    if (stock.Level > level_num)
                    {
                        level_num = stock.Level;
                    }
                }
                bonus = chipModel_.GetFacilEnvironment(level_num);
                def1 = chipModel_.GetValue(level_num);
                def2 = def1;
            }
            // Models passing Check(1048576L), and ids 246 and 254, get a wide picture with the
            // explanation below it. Every other model takes the else branch, with a framed image
            // box, side columns and footer commands.
            if (chipModel_.Check(1048576L) || chipModel_.id_ == 246 ||
                chipModel_.id_ == 254)
            {
                // Font 10 stays pushed until the PopFont after the explanation text.
                g.PushFont(10);
                int mon_x = window[9];
                int mon_y = window[6] + 2;
                int mon_width = window[10];
                int mon_height = TYPE_OFFER;
                // Id 246 gets 16 more pixels of picture height, which also lowers the drawing
                // point computed below.
                if (chipModel_.id_ == 246)
                {
                    mon_height += 16;
                }
                // Footprint in cells minus one; the difference shifts the drawing point so the
                // model sits centred. Example: a 3 by 1 model gives fig_x 2 and fig_y 0, moving
                // input_px right by (2 - 0) * 30 / 2 = 30; a square footprint adds nothing.
                int fig_x = chipModel_.GetWidthNum() - 1;
                int fig_y = chipModel_.GetHeightNum() - 1;
                input_px = mon_x + mon_width / 2 - 30 + (fig_x - fig_y) * 30 / 2;
                input_py = mon_y + mon_height - 29;
                // Ids 241, 286 and 287, and models passing Check(2147483648L), are drawn lower,
                // with the clip cleared so they can extend past it.
                if (chipModel_.id_ == 241 ||
                    chipModel_.id_ == 286 || chipModel_.id_ == 287)
                {
                    input_py += 26;
                    g.ClearClip();
                }
                if (chipModel_.Check(2147483648L))
                {
                    input_py += 16;
                    g.ClearClip();
                }
                // The frame comes from the placed building when there is one, else from the model;
                // it also decides which way the displayed car faces.
                int frame = chipModel_.frame_;
                if (building_ != null)
                {
                    frame = building_.frame_;
                }
                if (building_ != null)
                {
                    apdat_.DrawChipModel(g, building_, input_px, input_py, false);
                }
                else
                {
                    // 建築物をチップを使って表示する
                    apdat_.DrawChipModel(g, chipModel_, input_px, input_py, true, frame, false);
                }
                // For ids 241, 286 and 287 with a winning record, that record's car is drawn on
                // the model. When GetRotateDirect(frame) is 1, it uses rotation 4 at input_px +
                // TYPE_OFFER - 6; otherwise rotation 2 at input_px + 6. With no record, no car
                // appears.
                if (chipModel_.id_ == 241 ||
                    chipModel_.id_ == 286 || chipModel_.id_ == 287)
                {
                    game.paint.PaintCar paint_car = new game.paint.PaintCar();
                    if (chipModel_.GetWinningRecord() != null)
                    {
                        CarRecord record = chipModel_.GetWinningRecord();
                        int rotate = chipModel_.GetRotateDirect(frame) == 1 ? 4 : 2;
                        paint_car = new game.paint.PaintCar(record.GetData(), rotate, record.color_,
                                                              record.grade_, false, 0, 0, 0, 0);
                        if (chipModel_.GetRotateDirect(frame) == 1)
                        {
                            apdat_.DrawCar(g, input_px + TYPE_OFFER - 6, input_py - 21, paint_car, new PaintChara(apdat_.characters_[10],
                                                                                                      5, -1, 0, -1), 1, -1);
                        }
                        else
                        {
                            apdat_.DrawCar(g, input_px + 6, input_py - 21, paint_car, new PaintChara(apdat_.characters_[10],
                                                                                         5, -1, 0, -1), 1, -1);
                        }
                    }
                }
                // The clip is reset after the picture so the text below is not cut.
                g.ClearClip();
                // レベルと環境値
                y = window[8] - TYPE_SCRAP;
                // Level badge and number appear when the model has levels. The environment value
                // appears only when the model passes Check(1048576L) and environment_ is above 0.
                // Without levels the environment is drawn alone, further left at x 125 instead of
                // 139.
                if (chipModel_.HasLevel())
                {
                    apdat_.resCom_.DrawSeb(g, 70, y, 50);
                    apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, level_num, 88, y, 0, 0);
                    if (chipModel_.Check(1048576L) && chipModel_.environment_ > 0)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                        g.DrawText(LT("環境"), 115, y + 1, 20, 0);
                        apdat_.DrawNumImage(g, TYPE_RANKUP, ":", chipModel_.GetFacilEnvironment(level_num), "", 139, y, 0, 0);
                    }
                }
                else if (chipModel_.Check(1048576L) && chipModel_.environment_ > 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                    g.DrawString(LT("環境"), 115, y + 1, 4);
                    apdat_.DrawNumImage(g, TYPE_RANKUP, ":", chipModel_.GetFacilEnvironment(level_num), "", 125, y, 0, 0);
                }
                // 概要を描画
                int text_y = window[8] - 5 - 28 - 2;
                // The explanation fills a 28 pixel band that ends 5 pixels above window[8].
                int text_height = 28;
                string text = chipModel_.explain_;
                // For ids 241, 286 and 287, the explanation is a template filled with the team
                // name. A winning record appends its date on a new line, with the three calendar
                // parts joined by tabs to fill <0>, <1> and <2>.
                if (chipModel_.id_ == 241 || chipModel_.id_ == 286 || chipModel_.id_ == 287)
                {
                    text = LT(text, apdat_.GetTeamName());
                    CarRecord record = chipModel_.GetWinningRecord();
                    if (record != null)
                    {
                        int[] cal = apdat_.GetCalendar(record.date_, false);
                        text += "\n" + LT("～ <0>年 <1>月 <2>日 ～",
                                          cal[0] + "\t" + cal[1] + "\t" + cal[2]);
                    }
                }
                // The date comes from the placed building's date_, else from the first stock's
                // Date. The "<date>" placeholder is replaced only when that value is above 0, so
                // with no building and no stocks it stays as written.
                long date = 0;
                if (building_ != null)
                {
                    date = building_.date_;
                }
                else if (chipModel_.stocks_.Count > 0)
                {
                    date = chipModel_.stocks_[0].Date;
                }
                if (date > 0L)
                {
                    int[] cal = apdat_.GetCalendar(date, false);
                    text = text.Replace("<date>", LT("<0>年 <1>月 <2>日", cal[0] + "\t" + cal[1] + "\t" + cal[2]));
                }
                TextLayout.Draw(g, text, window[9] + 8, text_y, window[7] - window[9] - 16, text_height,
                                  Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
                g.PopFont();
                // The PC model (id 254) gets two footer commands side by side. Choose a car is
                // enabled only while GetParkingCarList(null) is non-empty, and remove only while
                // building_.car_ is set. A disabled command is grey and gets no touch area;
                // enabled ones register 131072 OR-ed with their index, so the two values differ.
                // select_ picks the highlighted one.
                if (building_ != null && building_.model_.id_ == 254)
                {
                    // PCにはコマンドがある
                    foot_y = GetBoxFooterY(window[8]);
                    for (int i = 0; i < 2; i++)
                    {
                        int[] area = apdat_.GetEvenlyDivisionArea(window[9] + 10, window[7] - 10, 0, i, 2, true);
                        string label = (i == 0) ? LT("車を選ぶ") : LT("外す");
                        bool ok = true;
                        if (i == 0 && apdat_.GetParkingCarList(null).Count <= 0)
                        {
                            ok = false;
                        }
                        if (i == 1 && building_.car_ == null)
                        {
                            ok = false;
                        }
                        if (ok)
                        {
                            g.SetColor(30, 30, 30);
                        }
                        else
                        {
                            g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                        }
                        int[] rect = DrawCommand(g, label, area[2], foot_y, 2, select_ == i, 5, false);
                        if (ok)
                        {
                            GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 131072 | i);
                        }
                    }
                }
                // カーレースエントリー
                if (building_ != null && building_.model_.id_ == 241 && apdat_.entryData_[9].winningRecord_ == null)
                {
                    foot_y = GetBoxFooterY(window[8]);
                    string label = LT("車を選ぶ(1回だけ可能)");
                    g.SetColor(30, 30, 30);
                    int[] rect = DrawCommand(g, label, TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                    GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 131072);
                    no_com = true;
                }
            }
            else
            {
                // Compact layout: a dark 1 pixel border, a vertical gradient and a clip confine
                // the model image to the input_width by input_height box.
                g.SetColor(30, 30, 30);
                g.FillRect(input_px - 1, input_py - 1, input_width + 2, input_height + 2);
                Util.FillVerticalRect(g, input_px, input_py, input_width, input_height, Graphics.GetColorOfRGB(2, TYPE_GARAGE, 255),
                                      Graphics.GetColorOfRGB(TYPE_LOGIN_BONUS, TYPE_MATCH_GIFT, 255));
                g.PushClip(input_px, input_py, input_width, input_height);
                // Both calls anchor the model at the box's horizontal centre, 35 pixels above its
                // bottom.
                if (building_ == null)
                {
                    apdat_.DrawChipModel(g, chipModel_, input_px + input_width / 2, input_py + input_height - 29 - 6,
                                           false, chipModel_.frame_, true);
                }
                else
                {
                    apdat_.DrawChipModel(g, building_, input_px + input_width / 2, input_py + input_height - 29 - 6, true);
                }
                g.PopClip();
                // 生産施設あるいはニワトリの場合、生産進行状況をゲージで表す
                if (chipModel_.IsProduct() || (chipModel_.id_ == 249))
                {
                    // The gauge shows only for a building that is neither constructing nor
                    // upgrading. For the hen (id 249), max is five times the grain it eats and the
                    // cycle is five times the egg time. For other producers, max is
                    // GetValue(true), progress is stock_ and the cycle is GetProductTime(1).
                    if (building_ != null && !building_.IsConstructing() && !building_.isUpgrade_)
                    {
                        long micro_sec;
                        int max;
                        int progress;
                        if (chipModel_.id_ == 249)
                        {  // ニワトリ
                            max = building_.GetHenEatGrain() * 5;
                            progress = building_.hen_.eatGrain_;
                            micro_sec = building_.GetHenEggTime() * 5L;
                        }
                        else
                        {
                            micro_sec = chipModel_.GetProductTime(1);
                            max = building_.GetValue(true);
                            progress = building_.stock_;
                        }
                        // 生産までの残り時間を計算
                        micro_sec = (max - progress) * micro_sec / max - (main.AppData.GetTimeMillis() - building_.lastUpdateTime_);
                        // micro_sec now holds the remaining time: the full cycle scaled by the
                        // unfilled fraction, minus the time since lastUpdateTime_. Example: max
                        // 10, progress 4 and cycle 60000 give 6 * 60000 / 10 = 36000; with 5000
                        // elapsed, 31000 remain. A speed-up then subtracts speedUpTime_ passed
                        // through ClampMax, with half of that remainder as the bound.
                        if (building_.speedUp_)
                        {
                            micro_sec -= AppData.ClampMax(building_.speedUpTime_, micro_sec / 2);
                        }
                        // The gauge starts at the box's top-left corner. It shows a scaled egg
                        // icon for the hen or the product type sprite for others, then a bar
                        // starting 10 pixels in that fills progress out of max.
                        int gauge_x = input_px;
                        int gauge_y = input_py - 1;
                        if (chipModel_.id_ == 249)
                        { // ニワトリ
                            g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f));
                            apdat_.DrawIcon(g, gauge_x - 1, gauge_y - 1, apdat_.eggItemData_[0], false);
                            g.PopMatrix();
                        } else
                        {
                            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                            apdat_.resGame_.DrawSebAnchor(g, gauge_x + 5, gauge_y + 3, TYPE_ANALYSIS_GROUP,
                                                       chipModel_.productType_, 2);
                            g.PopMatrix();
                        }
                        gauge_x += 10;
                        apdat_.DrawGauge(g, gauge_x, gauge_y, input_px + input_width - gauge_x, progress, max, 0);
                        // The remaining time, at half scale against the box's right edge, is drawn
                        // only while positive; an overdue producer shows the gauge alone.
                        if (micro_sec > 0L)
                        {
                            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                            apdat_.DrawTimeDigital(g, input_px + input_width - 3, gauge_y + 4.5f, micro_sec, 4);
                            g.PopMatrix();
                        }
                    }
                }
                // Starting from tomorrow, cal[3] is advanced modulo 7 until it equals an entry of
                // SPONSOR_DAY minus one. So SPONSOR_DAY holds 1-based days, and today is checked
                // last, after the six other days. Example: cal[3] 2 with SPONSOR_DAY {1, 4} checks
                // 3, which matches 4 - 1, so day is 3. The loop needs at least one entry from 1 to
                // 7 to end.
                if (chipModel_.id_ == 221 && building_ != null && !building_.IsConstructing() && !building_.isUpgrade_)
                { // スポンサー会社は次の契約曜日を表示する
                    int[] cal = apdat_.GetCalendar(null, false);
                    int day = -1;
                    while (day == -1)
                    {
                        cal[3] = (cal[3] + 1) % 7;
                        for (int i = 0; i < SponsorData.SPONSOR_DAY.Length; i++)
                        {
                            if (SponsorData.SPONSOR_DAY[i] - 1 == cal[3])
                            {
                                day = cal[3];
                                break;
                            }
                        }
                    }
                    Balloon balloon = new Balloon(LT("次回 <0>曜日",
                                                     LT(AppData.WEEKS[day]).Trim()), unchecked((int)0xFF0C45FB));
                    balloon.Draw(g, input_px + input_width / 2, input_py + 5);
                }
                // value1_ drives a one-shot overlay animation. Each draw shows frame value1_ - 1
                // while it is below the sprite's frame count, then increments value1_. Setting it
                // to 1 therefore plays the animation once, and 0 leaves it off.
                if (value1_ > 0)
                {
                    int frame = value1_ - 1;
                    if (frame < apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame())
                    {
                        apdat_.resCom_.DrawSeb(g, input_px + input_width / 2, input_py + input_height - 29 - 6,
                                               TYPE_HEAD_SELECT, frame);
                    }
                    value1_++;
                }
                // レベル
                apdat_.resCom_.DrawSeb(g, input_px + 2, input_py + input_height - 13 + 1, 50);
                apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, level_num, input_px + 20, input_py + input_height + 1 - 13, 0, 0);
                // The right-hand column starts 13 pixels below the window's top edge; unplaced
                // models start 4 pixels lower.
                foot_y = window[6] + 13;
                int operation = 0;
                // For the training facility (id 208), this is the number of queued work tasks. A
                // positive count replaces the effect and bonus box with the trainee slots.
                if (chipModel_.id_ == 208 && building_ != null && building_.laboTask_ != null)
                {
                    operation = building_.laboTask_.workTask_.Size();
                }
                // Font 10 here stays pushed until the PopFont before the footer commands.
                g.PushFont(10);
                y = foot_y;
                if (building_ == null)
                {
                    y += 4;
                }
                // Construction sets the remaining build time first. An active labo task (type_ not
                // -1) then overwrites work_time. Only types 0 and 1 set their own labels, so
                // another type keeps the construction label or none. The medal cost to skip is
                // computed only for a positive work_time; otherwise skip_time stays 0.
                if (building_ != null)
                {
                    if (building_.IsConstructing())
                    {
                        work_time = building_.model_.GetBuildTime() - building_.progressConstructTime_;
                        timer_text = LT("<0> 完成まで", building_.model_.name_);
                    }
                    if (building_.laboTask_ != null && building_.laboTask_.type_ != -1)
                    {
                        int type = building_.laboTask_.type_;
                        work_time = building_.laboTask_.GetRemainingTime();
                        if (type == 0)
                        {
                            timer_text = LT("<0>進化 完了まで",
                                            building_.laboTask_.target_.Get<TechnologyData>().name_);
                        }
                        else if (type == 1)
                        {
                            timer_text = LT("教育 完了まで");
                        }
                    }
                    if (work_time > 0L)
                    {
                        skip_time = TimeManager.GetSkipTimeMedal(work_time);
                    }
                }
                // 効果とボーナスの枠
                int box_x = x;
                // The effect box spans from x to 10 pixels short of the window's right edge. It
                // has two stacked 17 pixel rows sharing a one pixel line, with labels left of a
                // divider at title_width and values right-aligned.
                int box_width = window[7] - 10 - x;
                int frame_x = box_x - 2;
                int frame_width = box_x + box_width - frame_x;
                int frame_y = y - 4;
                int frame_height = 17;
                // Drawn for any model whose environment_ is not -1, unless the training facility
                // has tasks queued.
                if (chipModel_.environment_ != -1 && operation <= 0)
                {
                    int title_width = TYPE_GROUPINFO;
                    g.SetColor(206, 187, TYPE_FRIENDAUB_EDIT);
                    g.DrawRect2(frame_x, frame_y, frame_width, frame_height);
                    g.DrawRect2(frame_x, frame_y + frame_height - 1, frame_width, frame_height);
                    g.FillRect(frame_x + title_width - 1, frame_y, 1, frame_height * 2 - 1);
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawText(chipModel_.effName_, frame_x + 2, y, title_width - 4, 2);
                    g.DrawText(LT("ﾎﾞｰﾅｽ"), frame_x + 2, y + 16, title_width - 4, 2);
                    int value_x = frame_x + title_width + 2;
                    int value_right = box_x + box_width - 4;
                    // The value uses the crop item for producers, falling back to the stock item.
                    // An item with id_ 0 is shown as text only; any other item gets a scaled icon
                    // and its GetNumText. With no item at all, def1 is shown with the model's
                    // effUnit_.
                    ItemData item = chipModel_.IsProduct() ? chipModel_.GetCropItem() : null;
                    if (item == null)
                    {
                        item = chipModel_.GetStockItem();
                    }
                    if (item != null && item.id_ == 0)
                    {
                        g.SetColor(30, 30, 30);
                        g.DrawText(item.GetNumText(def1), value_x, y, value_right - value_x, 4);
                    }
                    else
                    {
                        string value_text = "";
                        if (item != null)
                        {
                            value_text = item.GetNumText(def1);
                        }
                        else
                        {
                            value_text = Comma(def1) + chipModel_.effUnit_;
                        }
                        if (item != null)
                        {
                            g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f));
                            apdat_.DrawIcon(g, value_x, y - 2, item, false);
                            g.PopMatrix();
                        }
                        g.SetColor(30, 30, 30);
                        g.DrawText(value_text, value_x, y, value_right - value_x, 4);
                    }
                    // The second row shows the environment bonus in blue with a leading plus. It
                    // appears only for a placed building whose bonus is above 0, and is formatted
                    // like the value above.
                    if (building_ != null)
                    {
                        int env_bonus = building_.GetEnvironmentBonus();
                        if (env_bonus > 0)
                        {
                            string bonus_text = "";
                            if (item != null)
                            {
                                bonus_text = item.GetNumText(env_bonus);
                            }
                            else
                            {
                                bonus_text = Comma(env_bonus) + building_.model_.effUnit_;
                            }
                            g.SetColor(0, 0, 255);
                            g.DrawText("+" + bonus_text, value_x, y + 16, value_right - value_x, 4);
                        }
                    }
                }
                // Facility-specific lines in the same column. Ids 206, 207, 250 and 214 add
                // nothing here; id 215 shows def2 and a car gauge of GetCarTotal over GetCarMax.
                if (chipModel_.id_ == 206 || chipModel_.id_ == 207 || chipModel_.id_ == 250)
                {
                }
                else if (chipModel_.id_ == 215)
                {
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(chipModel_.effName_, x, y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT("", def2), window[7] - 10, y, 4);
                    y += 16;
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("全体"), x, y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT("<0>/<1>台", apdat_.GetCarTotal() + "\t" + apdat_.GetCarMax()),
                                 window[7] - 10, y, 4);
                    int gauge_x = x + 25;
                    int gauge_width = window[7] - TYPE_OFFER - gauge_x;
                    apdat_.DrawGauge(g, gauge_x, y - 1, gauge_width, apdat_.GetCarTotal(), apdat_.GetCarMax(), 0);
                }
                else if (chipModel_.id_ == 214)
                {
                }
                else if (chipModel_.id_ == 204)
                { // 研究所はバナナとテクノロジーの進化可能数
                    // When LT returns "ﾊﾞﾅﾅ " unchanged, the item's own name is used as the label
                    // instead.
                    ItemData banana = apdat_.itemData_[200];
                    apdat_.DrawIcon(g, x, y - 4, banana, false);
                    string category = "ﾊﾞﾅﾅ ";
                    if (category == LT(category))
                    {
                        category = banana.name_;
                    }
                    else
                    {
                        category = LT(category);
                    }
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(category, x + 20, y);
                    g.SetColor(30, 30, 30);
                    g.DrawString(banana.GetNumText(banana.GetStock()), window[7] - 10, y, 4);
                    y += 16;
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("進化可能"), x, y);
                    // Counts the technologies below their level limit, skipping null slots, and
                    // shows that count.
                    int evo = 0;
                    for (int i = 0; i < apdat_.technologyData_.Length; i++)
                    {
                        TechnologyData temp = apdat_.technologyData_[i];
                        if (temp != null && temp.level_ < temp.GetLevelLimit(null))
                        {
                            evo++;
                        }
                    }
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT("", evo), window[7] - 10, y, 4);
                }
                else if (chipModel_.id_ == 208 && operation > 0)
                { // 訓練中のメカニックを表示する
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("訓練中のﾒｶﾆｯｸ"), x, y);
                    y += 16;
                    // One 19 pixel slot per allowed training, up to GetMecTrainings(). A slot is
                    // drawn filled, with a character from apdat_.characters_, when its task exists
                    // and element 8 of the task is not -1; that element is the character index.
                    LaboTask task = null;
                    if (building_ != null)
                    {
                        task = building_.laboTask_;
                    }
                    int max = chipModel_.GetMecTrainings();
                    for (int i = 0; i < max; i++)
                    {
                        int[] work_task = null;
                        if (task != null && i < task.workTask_.Size())
                        {
                            work_task = (int[])task.workTask_.ElementAt(i);
                        }
                        int work_x = x + i * 19 + 1;
                        apdat_.resCom_.DrawSeb(g, work_x, y - 2, TYPE_LOTTERY, ((work_task != null) && (work_task[8] != -1)) ? 1 : 0);
                        if (work_task != null && work_task[8] != -1)
                        {
                            g.PushClip(work_x, y - 2, 16, 16);
                            apdat_.DrawChara(g, work_x + 8, y - 2 + 15, 0, 2, apdat_.characters_[work_task[8]], 0, -1);
                            g.PopClip();
                        }
                    }
                }
                // 残り時間を描画
                if (timer_text != null)
                {
                    // The timer sits at the bottom row of the box, in the right column. Its label
                    // is centred on the sprite, with the remaining time below after a half-scale
                    // icon. Font 8 is pushed only for this block.
                    y = input_py + input_height - 31;
                    g.PushFont(8);
                    int img_width = apdat_.resGame_.seb[TYPE_WAIRO_GIFT].GetBoundingRect()[2];
                    int center_x = x + img_width / 2;
                    apdat_.resGame_.DrawSebAnchor(g, center_x, y, TYPE_WAIRO_GIFT, 0, 2);
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(timer_text, center_x, y + 7, 2);
                    string time_text = AppData.GetTimeTextUnit(work_time, true, 4, true, ' ');
                    int time_width = 10 + g.StringWidth(time_text);
                    int time_x = center_x - time_width / 2;
                    g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                    apdat_.resCom_.DrawSeb(g, time_x, y + 21.5f, TYPE_TREASURE_SHOP);
                    g.PopMatrix();
                    time_x += 10;
                    g.SetColor(30, 30, 30);
                    g.DrawString(time_text, time_x, y + 21);
                    g.PopFont();
                }
                // 未設置の施設は在庫・建築時間・費用を表示
                if (building_ == null)
                {
                    // Unplaced models list three values. Stock count is shown only for models
                    // passing Check(64L), otherwise a dash. Build time is a dash when it is 0.
                    // Build cost is shown in red when CheckMoney fails.
                    y = input_py + input_height - 31 + 4;
                    int real_x_bottom = window[7] - TYPE_SALE_CAR;
                    int real_y = y;
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawText(LT("施設在庫"), x, real_y, 50, 0);
                    g.SetColor(30, 30, 30);
                    if (chipModel_.Check(64L))
                    {
                        g.DrawString(LT("<0>個", chipModel_.GetStockNum()), real_x_bottom, real_y, 4);
                    }
                    else
                    {
                        g.DrawString("-", real_x_bottom, real_y, 4);
                    }
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawText(LT("建築時間"), x, y + 16, 34, 0);
                    g.SetColor(30, 30, 30);
                    if (chipModel_.GetBuildTime() > 0L)
                    {
                        g.DrawString(AppData.GetTimeTextUnit(chipModel_.GetBuildTime(),
                                     false, 1, false, ' '), real_x_bottom, y + 16, 4);
                    }
                    else
                    {
                        g.DrawString("-", real_x_bottom, y + 16, 4);
                    }
                    // The cost column is centred between the stock values' right edge plus 5 and a
                    // point 5 pixels short of the window's right edge.
                    real_x_bottom += 5;
                    int real_x_left = real_x_bottom + (window[7] - 5 - real_x_bottom) / 2;
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("費用"), real_x_left, y, 2);
                    g.SetColor(30, 30, 30);
                    if (!apdat_.CheckMoney(chipModel_.buildCost_))
                    {
                        g.SetColor(255, 0, 0);
                    }
                    g.DrawString(YEN(chipModel_.buildCost_),
                                 real_x_left, y + 16, 2);
                }
                // In the lower band, a contracted sponsor shows its fee, next reward icon,
                // satisfaction gauge and benefit text. Anything else shows the explanation text
                // here.
                foot_y = window[8] - TYPE_TUNE_PARTS;
                if (chipModel_.id_ == 221 && building_ != null && building_.GetSponsor() != null)
                { // スポンサー会社であり、契約中は特別扱い
                    SponsorData sponsor = building_.GetSponsor();
                    int satisfaction_title_x = window[9] + 10 + TYPE_TRAINING + 10;
                    g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                    g.DrawText(LT("ｽﾎﾟﾝｻｰ料"), window[9] + 10, foot_y, 45, 0);
                    g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                    g.DrawString(YEN(sponsor.GetBasePay()), satisfaction_title_x, foot_y);
                    // 景品
                    x = satisfaction_title_x + TYPE_TUNEUPD_MACHINE;
                    // The reward icon appears only while rewardsGet_ is below the number of
                    // rewards, so after the last reward only the gauge remains. Element 0 of each
                    // reward entry indexes itemData_.
                    if (sponsor.rewardsGet_ < sponsor.rewards_.Length)
                    {
                        ItemData reward = apdat_.itemData_[sponsor.rewards_[sponsor.rewardsGet_][0]];
                        apdat_.DrawIcon(g, x, foot_y - 4, reward, false);
                    }
                    x += 18;
                    apdat_.DrawSebGauge(g, x, foot_y, window[7] - 10 - x, TYPE_DUMMY1, sponsor.satisfaction_,
                                        sponsor.GetSatisfactionMax(), 4, 3);
                    foot_y += 14;
                    g.SetColor(Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                    g.DrawString(LT("契約特典"), text_x, foot_y);
                    string benefit = sponsor.GetBenefitExplain();
                    g.SetColor(30, 30, 30);
                    if (benefit != null)
                    {
                        g.DrawText(sponsor.GetBenefitExplain(),
                                   satisfaction_title_x, foot_y, window[7] - satisfaction_title_x, 0);
                    }
                }
                else
                {
                    TextLayout.Draw(g, chipModel_.explain_,
                                    window[9] + 5, foot_y,
                                    window[10] - 10,
                                    28,
                                    Graphics.GetColorOfRGB(30, 30, 30), 4, 34);
                }
                g.PopFont();
                // 操作部分
                foot_y = GetBoxFooterY(window[8]);
                // Footer commands for a placed building: a running timer always gives the medal
                // skip button. Otherwise the first matching case in the chain below draws its
                // command.
                if (building_ != null)
                {
                    if (timer_text != null)
                    { // いますぐ完了
                        // The button width is the 15 pixel medal, plus the digits times the number
                        // sprite width plus 2, plus the label, centred on TYPE_PARTS_INFO.
                        // Example: skip_time 12 with 6 pixel digits and a 60 pixel label gives 15
                        // + 14 + 60 = 89.
                        string text = LT("いますぐ完了");
                        int icon_width = 15;
                        int icon_width2 = Util.GetNumFigures(skip_time) *
                            apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] + 2;
                        int text_width = icon_width + icon_width2 + g.StringWidth(text);
                        x = TYPE_PARTS_INFO - text_width / 2;
                        int[] rect = DrawCommand(g, "", x - 5, foot_y, text_width + 10, 2, true, false);
                        GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                        g.PushMatrix(Matrix.ScaleTemporary(0.88f, 0.88f));
                        apdat_.DrawMedal(g, x, foot_y - 1, 0.5f);
                        g.PopMatrix();
                        x += icon_width;
                        apdat_.DrawNumImage(g, TYPE_CAR_SHOP, skip_time, x, foot_y, 0, 0);
                        x += icon_width2;
                        g.SetColor(0, 0, 0);
                        g.DrawString(text, x, foot_y);
                    }
                    else
                    {
                        // no_upgrade starts as isUpgrade_, and every later case except 215 and 214
                        // requires no upgrade. During an upgrade those two still show their list
                        // buttons and clear the flag. Other buildings show only the upgrading
                        // message drawn after the chain.
                        bool no_upgrade = building_.isUpgrade_;
                        if (!enter)
                        { // 入口から進入できない
                            g.SetColor(255, 0, 0);
                            g.DrawString(LT("入り口から辿りつけません"), 120, foot_y, 2);
                        }
                        else if (building_.model_.id_ == 215)
                        { // 車の一覧が見れる
                            g.SetColor(0, 0, 0);
                            // The list commands turn grey when there is nothing to list, but they
                            // keep their touch area.
                            if (apdat_.GetCarTotal() <= 0)
                            {
                                g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                            }
                            int[] rect = DrawCommand(g, LT("車の一覧"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                            GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            no_upgrade = false;
                        }
                        else if (building_.model_.id_ == 214)
                        { // 持ち物の一覧が見れる
                            g.SetColor(0, 0, 0);
                            if (store_.GetTotal() <= 0)
                            {
                                g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                            }
                            int[] rect = DrawCommand(g, LT("持ち物の一覧"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                            GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            no_upgrade = false;
                        }
                        else if (building_.model_.id_ == 221 && !building_.isUpgrade_)
                        { // スポンサー会社
                            // Without a sponsor, a search command appears. With one, a highlighted
                            // strip shows the business category in colour markup plus the
                            // sponsor's name, centred on TYPE_PARTS_INFO and made touchable.
                            SponsorData sponsor = building_.GetSponsor();
                            if (sponsor == null)
                            {
                                g.SetColor(0, 0, 0);
                                int[] rect = DrawCommand(g, LT("スポンサーを探す"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                                GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            }
                            else
                            {
                                string work_text = "<co=60,100,200>" +
                                    LT(SponsorData.BUSINESS_CATEGORY[sponsor.business_]) +
                                                       "</co> " + sponsor.name_;
                                int work_width = g.StringWidth(work_text) + 15;
                                x = TYPE_PARTS_INFO - work_width / 2;
                                g.SetColor(AppData.COLOR_SELECT_BG);
                                g.FillRect(x - 1, foot_y - 1, work_width + 2, 14);
                                g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f));
                                apdat_.DrawIcon(g, x, foot_y, sponsor);
                                g.PopMatrix();
                                g.SetColor(AppData.COLOR_SELECT_TEXT);
                                g.DrawString(work_text, x + 15, foot_y);
                                GameView.AddTouch(g, 2, x - 1, foot_y - 1, work_width + 2, 14);
                            }
                        }
                        else if (building_.model_.id_ == 208 && !building_.isUpgrade_)
                        { // メカニック実習所
                            int mechanic_num = 0;
                            string label = LT("ﾒｶﾆｯｸを教育する");
                            foreach (Group group in apdat_.groups_)
                            {
                                mechanic_num += group.mechanic_.Size();
                            }
                            g.SetColor(0, 0, 0);
                            if (mechanic_num <= 0)
                            {
                                g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                            }
                            int[] rect = DrawCommand(g, label, TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                            GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                        }
                        else if (building_.model_.id_ == 204 && !building_.isUpgrade_)
                        { // テクノロジー進化
                            // With type_ -1, the evolve command appears. Otherwise the medal cost
                            // to skip the remaining task time is shown, sized like the
                            // instant-completion button but with an 18 pixel icon.
                            if (building_.laboTask_.type_ == -1)
                            {
                                g.SetColor(0, 0, 0);
                                int[] rect = DrawCommand(g, LT("ﾃｸﾉﾛｼﾞｰを進化"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                                GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            }
                            else
                            {
                                string text = LT("で完了");
                                int skip_cost = TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
                                int icon_width = 18;
                                int icon_width2 = Util.GetNumFigures(skip_cost) *
                                    apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] + 1;
                                int text_width = icon_width + icon_width2 + g.StringWidth(text);
                                x = TYPE_PARTS_INFO - text_width / 2;
                                int[] rect = DrawCommand(g, "", x - 10, foot_y, text_width + 20, 2, true, true);
                                apdat_.DrawMedal(g, x, foot_y - 2, 0.5f);
                                x += icon_width;
                                apdat_.DrawNumImage(g, TYPE_CAR_SHOP, skip_cost, x, foot_y, 0, 0);
                                x += icon_width2 + 2;
                                g.SetColor(AppData.COLOR_COMMAND_TEXT);
                                g.DrawString(text, x, foot_y);
                                GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            }
                        }
                        else if (building_.model_.Check(33554432L) && !building_.isUpgrade_)
                        { // トグル式の機械：強化
                            // While toggled on, the label gains 0 to 3 dots, changing every 4
                            // ticks of loopCounter_. The remaining time is GetPowerUpLaboTime
                            // minus toggleProgTime_.
                            if (building_.isToggle_)
                            {  // 動かしている時はプログレス表示する
                                string text = LT("起動中");
                                for (int i = 0; i < (loopCounter_ / 4) % 4; i++)
                                {
                                    text += ".";
                                }
                                g.SetColor(TYPE_OFFER, 100, 200);
                                g.DrawString(text, window[9] + 10, foot_y);
                                long toggle_time = building_.GetPowerUpLaboTime() - building_.toggleProgTime_;
                                g.SetColor(30, 30, 30);
                                g.DrawString(AppData.GetTimeText(toggle_time),
                                             window[7] - 10, foot_y, 4);
                            }
                            else
                            { // これからスタートする
                                // Two cost buttons: start this machine for GetPowerUpLaboCost(),
                                // or start all for GetAllPowerLaboCost(). select2_ marks the
                                // highlighted one, and each registers 1376256 OR-ed with its
                                // index.
                                for (int i = 0; i < 2; i++)
                                {
                                    int[] area = apdat_.GetEvenlyDivisionArea(window[9], window[7], 0, i, 2, true);
                                    string text = "";
                                    int money = 0;
                                    if (i == 0)
                                    {
                                        text = LT("起動する");
                                        money = building_.GetPowerUpLaboCost();
                                    }
                                    else
                                    {
                                        text = LT("全て起動");
                                        money = GetAllPowerLaboCost();
                                    }
                                    g.SetColor(0, 0, 0);
                                    int[] rect = DrawCommandPoint(g, area[2], foot_y, money, text, 1, 2, select2_ == i);
                                    GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 1376256 | i);
                                }
                            }
                        }
                        else if (building_.IsProduct() && !building_.isUpgrade_)
                        { // 作物を生産する建築物は回収する
                            // The crop count appears beside its icon when the model has a crop
                            // item. The collect button turns grey at zero stock but still gets a
                            // touch area.
                            ItemData crop = building_.model_.GetCropItem();
                            if (crop != null) {
                                apdat_.DrawIcon(g, window[9] + 5, foot_y - 2, crop, false);
                                g.SetColor(30, 30, 30);
                                g.DrawString(crop.GetNumText(building_.stock_), window[9] + 5 + 20, foot_y);
                            }
                            g.SetColor(0, 0, 0);
                            if (building_.stock_ <= 0)
                            {
                                g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                            }
                            int[] rect = DrawCommand(g, LT("回収する"), TYPE_RIVALRACE_RESULT, foot_y, 2, true, 10, false);
                            GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                        }
                        else if (!building_.isUpgrade_)
                        {
                            g.SetColor(0, 0, 0);
                            // A hen (id 249) below the grain maximum offers two ways to get grain,
                            // buying it or winning it in a match. Otherwise, and for all remaining
                            // buildings, a close command appears.
                            if (building_.model_.id_ == 249 && apdat_.GetGrain() < apdat_.GetGrainMax())
                            {  // ニワトリ
                                for (int i = 0; i < 2; i++)
                                {
                                    string text;
                                    if (i == 0)
                                    {
                                        text = LT("<pic=icon,199>お店で買う");
                                    }
                                    else
                                    {
                                        text = LT("<pic=flag>対戦でｹﾞｯﾄ!!");
                                    }
                                    int[] area = apdat_.GetEvenlyDivisionArea(window[9], window[7], 0, i, 2, true);
                                    int[] rect = DrawCommand(g, text, area[2], foot_y, 2, select_ == i, 5, false);
                                    GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3], 131072 | i);
                                }
                            }
                            else
                            {
                                int[] rect = DrawCommand(g, LT("閉じる"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                                GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
                            }
                        }
                        if (no_upgrade)
                        {
                            g.SetColor(TYPE_OFFER, 100, 200);
                            g.DrawString(LT("アップグレード中です"), 120, foot_y, 2);
                        }
                    }
                }
            }
            // チップモデル名を上部に描画
            foot_y = GetBoxHeaderY(window[6]);
            // A placed building whose model has an environment value and does not pass
            // Check(1048576L) shows its name on the left and the environment value on the right.
            // Everything else gets the name centred on a light strip sized to the text.
            if (!chipModel_.Check(1048576L) && chipModel_.environment_ != -1
                && building_ != null)
            { // 環境値も表示
                int chip_name_width = g.StringWidth(chip_name);
                g.SetColor(245, 245, 245, TYPE_MATCHRACE_RESULT);
                g.FillRect(TYPE_COMPOSE_EXECUTE - chip_name_width / 2 - 1, foot_y - 1, chip_name_width + 2, 14);
                g.SetColor(30, 30, 30);
                g.DrawString(chip_name, 80, foot_y, 2);
                g.SetColor(TYPE_OFFER, 100, 200);
                g.DrawString(LT("環境"), window[7] - TYPE_TRAINING, foot_y, 4);
                apdat_.DrawNumImage(g, TYPE_RANKUP, bonus, window[7] - 5, foot_y, 0, 4);
            }
            else
            {
                int chip_name_width = g.StringWidth(chip_name);
                g.SetColor(245, 245, 245, TYPE_MATCHRACE_RESULT);
                g.FillRect(TYPE_PARTS_INFO - chip_name_width / 2 - 1, foot_y - 1, chip_name_width + 2, 14);
                g.SetColor(30, 30, 30);
                g.DrawString(chip_name, 120, foot_y, 2);
            }
            // アップグレード
            if (timer_text == null && building_ != null && !building_.IsConstructing() && building_.model_.HasLevel())
            {
                // The upgrade area is drawn only for a placed, finished building with levels and
                // no running timer. pressed reads touch id 33, the same id both upgrade touch
                // areas below register, and drives the pressed overlay.
                bool pressed = view_.CheckTouch(33, 0);
                // button_frame is 1 when an upgrade is possible, else 0. It is overridden by 2
                // while upgrading, and by 3 when the condition fails or no carpenter is idle.
                // possible is evaluated only when Check(65536) holds and the level is below
                // GetLevelMax().
                bool can_level = apdat_.Check(65536) && building_.level_ < building_.model_.GetLevelMax();
                bool possible = false;
                if (can_level)
                {
                    possible = building_.IsUpgradePossible();
                }
                int button_frame = possible ? 1 : 0;
                if (building_.isUpgrade_)
                {
                    button_frame = 2;
                }
                else if (!building_.CheckUpgradeCondition())
                {
                    button_frame = 3;
                }
                else if (apdat_.GetIdleCarpenters() <= 0)
                {
                    button_frame = 3;
                }
                int[] bounds = apdat_.resGame_.seb[TYPE_ENTRY_RACE].GetBoundingRect();
                x = input_px + input_width + 10;
                y = input_py + input_height - 31;
                int button_y = y;
                int button_x = x + (window[7] - 10 - x) / 2;
                // Buildings passing Check(1048576) move the button to the centre of the footer.
                if (building_.Check(1048576))
                {
                    button_x = TYPE_PARTS_INFO;
                    button_y = GetBoxFooterY(window[8]);
                }
                // left_x and right_x bound the text inside the button sprite, with 10 pixels of
                // margin on each side.
                int left_x = button_x + bounds[0] - bounds[2] / 2 + 10;
                int right_x = button_x + bounds[0] + bounds[2] / 2 - 10;
                apdat_.resGame_.DrawSebAnchor(g, button_x, button_y + bounds[3] / 2, TYPE_ENTRY_RACE, button_frame, 34);
                g.PushFont(9);
                int title_y = button_y + 7;
                int info_y = button_y + 18;
                if (building_.isUpgrade_)
                { // アップグレード中は進捗と残り時間
                    string label = LT("アップグレード中");
                    // The dots cycle from 0 to 3 every 4 ticks and are padded with spaces to three
                    // characters, so the percent after them does not shift.
                    for (int i = 0; i < 3; i++)
                    {
                        if (i < (loopCounter_ / 4) % 4)
                        {
                            label += ".";
                        }
                        else
                        {
                            label += " ";
                        }
                    }
                    // The percent multiplies before dividing, so integer division does not cut it
                    // to 0. Example: 30 of 120 minutes gives 3000 / 120 = 25.
                    label = label + (int)(building_.progressUpgradeTime_ * 100L / building_.GetUpgradeTime(-1)) + "%";
                    g.SetColor(255, 255, 255);
                    g.DrawStringBold(label, button_x, title_y, Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200), 2);
                    long remain = building_.GetUpgradeTime(-1) - building_.progressUpgradeTime_;
                    string remain_text = AppData.GetTimeTextUnit(remain, true, 2, false, ' ');
                    int icon_space = 2;
                    x = left_x;
                    g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                    apdat_.resCom_.DrawSeb(g, x, info_y + 1, TYPE_TREASURE_SHOP);
                    g.PopMatrix();
                    x += 7 + icon_space;
                    g.SetColor(30, 30, 30);
                    g.DrawString(remain_text, x, info_y);
                    // メダルでスキップするボタン
                    x = right_x + 13;
                    // The medal skip button sits at the right of the area. Its touch is registered
                    // only when possible is true, and its number is scaled to fit the digit count.
                    int[] sprite = apdat_.resGame_.seb[TYPE_ENTRY_RACE].GetSprite(1, 0);
                    int[] anchor = Graphics.GetAnchorPosition(x, info_y, sprite[4] / 2, sprite[5] / 2, 4);
                    if (possible)
                    {
                        GameView.AddTouch(g, 33, anchor[0] + bounds[0], anchor[1] + bounds[1], bounds[2] / 2, bounds[3] / 2, 0,
                                          TouchOption.Create(1024).Keys(33554432));
                    }
                    g.BeginLocalCoordination(ref anchor[0], ref anchor[1]);
                    g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                    apdat_.resGame_.DrawSeb(g, anchor[0], anchor[1], TYPE_ENTRY_RACE, 1);
                    g.PopMatrix();
                    g.PushFont(6);
                    label = LT("で完了");
                    int skip_medal = TimeManager.GetSkipTimeMedal(remain);
                    // The scale is 19.2 / (digits * 8): 2.4 for one digit, 0.8 for three, 0.6 for
                    // four, then passed through ClampMax with 0.8. The y offset on the number
                    // keeps scaled digits centred: 0 at scale 0.8 and 1.2 at 0.6.
                    float num_scale = AppData.ClampMax(19.2f / (Util.GetNumFigures(skip_medal) * 8f), 0.8f);
                    int medal_width = 11;
                    int num_width = (int)(Util.GetNumFigures(skip_medal) * apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] * num_scale);
                    int total_width = medal_width + num_width + g.StringWidth(label);
                    int skip_x = anchor[0] + sprite[4] / 4 - total_width / 2;
                    g.PushMatrix(Matrix.ScaleTemporary(0.3f, 0.3f));
                    apdat_.resCom_.DrawSeb(g, skip_x, anchor[1] + 3, TYPE_WAIRO_GIFT, 1);
                    g.PopMatrix();
                    skip_x += medal_width;
                    g.PushMatrix(Matrix.ScaleTemporary(num_scale, num_scale));
                    apdat_.DrawNumImage(g, TYPE_CAR_SHOP, skip_medal, skip_x, anchor[1] + 3 + (9.6f - 12f * num_scale) / 2f, 0, 0);
                    g.PopMatrix();
                    skip_x += num_width;
                    g.SetColor(0, 0, 0);
                    g.DrawString(label, skip_x, anchor[1] + 3 + 3);
                    g.PopFont();
                    // The pressed overlay redraws the skip sprite with a white blend in the same
                    // local coordinates, before EndLocalCoordination closes them.
                    if (pressed)
                    {
                        g.PushRenderMode(1, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                        g.PushBlendMode(1, 255, 255, 255, 255);
                        g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                        apdat_.resGame_.DrawSeb(g, anchor[0], anchor[1], TYPE_ENTRY_RACE, 1);
                        g.PopMatrix();
                        g.PopBlendMode();
                        g.PopRenderMode();
                    }
                    g.EndLocalCoordination();
                }
                else
                {
                    EntryData entry = null;
                    // entry receives the race that must be won; it is read only in the !condition
                    // message.
                    bool condition = building_.CheckUpgradeCondition(out entry);
                    bool idle = apdat_.GetIdleCarpenters() > 0;
                    g.SetColor(255, 255, 255);
                    int title_color = possible ? Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200)
                        : Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                    // The title shifts 5 pixels right when no carpenter is idle.
                    g.DrawStringBold(LT("アップグレード！"), button_x + (idle ? 0 : 5), title_y, title_color, 2);
                    g.PushFont(8);
                    // The info line shows busy carpenters first, then a missing race, otherwise
                    // time and cost. Nothing is shown when the level cap or Check(65536) blocks
                    // levelling.
                    if (can_level)
                    {
                        if (!idle)
                        { // 作業できる人がいない
                            left_x += 10;
                            g.SetColor(30, 30, 30);
                            g.DrawText(LT("全ての<0>が作業中", apdat_.chipModels_[246].name_), left_x, info_y, right_x - left_x, 2);
                            apdat_.resCom_.DrawSebAnchor(g, left_x - 1, info_y + 5, TYPE_RIVALRACE_ENTRY, 0, TYPE_DEVELOPED_PARTS);
                        }
                        else if (!condition)
                        { // 必要なレースを制覇していない
                            g.SetColor(30, 30, 30);
                            g.DrawText(LT("<0>制覇が必要", entry.GetName(false, -1)), left_x, info_y, right_x - left_x, 2);
                        }
                        else
                        { // 時間と費用を表示
                            string cost_text = YEN(building_.GetUpgradeCost(-1));
                            string time_text = AppData.GetTimeTextUnit(building_.GetUpgradeTime(-1), true, 2, false, ' ');
                            int icon_space = 2;
                            int gap = 10;
                            // Time and cost are each a 7 pixel icon plus 2 spacing plus the text,
                            // with a 10 pixel gap between, so the pair is centred on button_x.
                            // Example: 30 and 40 pixel texts give 9 + 30 + 10 + 9 + 40 = 98,
                            // starting at button_x - 49.
                            int total_width = 7 + icon_space + g.StringWidth(time_text) + gap + (7 + icon_space + g.StringWidth(cost_text));
                            x = button_x - total_width / 2;
                            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                            apdat_.resCom_.DrawSeb(g, x, info_y + 1, TYPE_TREASURE_SHOP);
                            g.PopMatrix();
                            x += 7 + icon_space;
                            g.SetColor(30, 30, 30);
                            g.DrawString(time_text, x, info_y);
                            x += g.StringWidth(time_text) + gap;
                            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
                            apdat_.resCom_.DrawSeb(g, x, info_y + 1, TYPE_ITEM_SHOP);
                            g.PopMatrix();
                            x += 7 + icon_space;
                            g.SetColor(30, 30, 30);
                            if (!apdat_.CheckMoney(building_.GetUpgradeCost(-1)))
                            {
                                g.SetColor(255, 0, 0);
                            }
                            g.DrawString(cost_text, x, info_y);
                            // The touch covers the whole button sprite and is added only when
                            // possible is true.
                            if (possible)
                            {
                                GameView.AddTouch(g, 33, button_x + bounds[0] - bounds[2] / 2, button_y + bounds[1], bounds[2], bounds[3], 0,
                                                  TouchOption.Create(1024).Keys(33554432));
                            }
                            if (pressed)
                            {
                                g.PushRenderMode(1, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                                g.PushBlendMode(1, 255, 255, 255, 255);
                                apdat_.resGame_.DrawSebAnchor(g, button_x, button_y, TYPE_ENTRY_RACE, button_frame, 2);
                                g.PopBlendMode();
                                g.PopRenderMode();
                            }
                        }
                    }
                    g.PopFont();
                }
                g.PopFont();
            }
            // 未設置の施設は建築コマンド
            if (building_ == null)
            {
                // The build command turns grey when a stock-tracked model has no stock, or when it
                // needs build time and no carpenter is idle. Its touch area is registered either
                // way.
                foot_y = GetBoxFooterY(window[8]);
                g.SetColor(0, 0, 0);
                if (chipModel_.Check(64L) && chipModel_.GetStockNum() <= 0)
                {
                    g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                }
                if (apdat_.GetIdleCarpenters() <= 0 && chipModel_.GetBuildTime() > 0L)
                {
                    g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                }
                int[] rect = DrawCommand(g, LT("建築する"), TYPE_PARTS_INFO, foot_y, 2, true, 10, false);
                GameView.AddTouch(g, 2, rect[0], rect[1], rect[2], rect[3]);
            }
            // An extra key-only touch is added for placed buildings whose model passes
            // Check(8589934592L), unless the race entry command has taken over the footer.
            if (building_ != null && chipModel_.Check(8589934592L) && !no_com)
            {
                GameView.AddTouch(3, 0, TouchOption.Create().Keys(4194304));
            }
            // A 38 by 38 icon sits at the bottom-left below the window. Id 272 shows a fixed
            // sprite, only when Jp() is true. Other models that do not pass Check(1073741824L)
            // show lineup_'s image, whose touch carries GetGameId(). The (object) casts compare
            // references directly, bypassing any overloaded == operator.
            if (chipModel_.id_ == 272)
            {
                if (Jp())
                {
                    int[] anim = apdat_.resGame_.seb[TYPE_FRIENDAUB_EDIT].GetSprite(0, 0);
                    int icon_px = window[3] + 1;
                    int icon_py = window[8] + 1;
                    g.DrawScaledImage(apdat_.resGame_.img[anim[1]], icon_px, icon_py,
                                      38, 38, anim[2], anim[3], anim[4], anim[5]);
                    GameView.AddTouch(g, TYPE_OFFERLIST, icon_px, icon_py, TYPE_ENTRY_RACE, TYPE_ENTRY_RACE,
                                      1000, TouchOption.Create(3072));
                }
            } else if ((object)lineup_ != null && !chipModel_.Check(1073741824L))
            { // 広告の画像を表示する
                Image ad = lineup_.GetImage();
                if ((object)ad != null)
                {
                    int icon_px = window[3] + 1;
                    int icon_py = window[8] + 1;
                    g.DrawScaledImage(ad, icon_px, icon_py, 38, 38, 0, 0, ad.GetWidth(), ad.GetHeight());
                    // タッチすると広告を紹介する
                    GameView.AddTouch(g, TYPE_OFFERLIST, icon_px, icon_py,
                                      TYPE_ENTRY_RACE, TYPE_ENTRY_RACE, lineup_.GetGameId(),
                                      TouchOption.Create(3072));
                }
            }
        }
    }
}
