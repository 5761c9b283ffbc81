/*
 * Draws the character detail window that several form kinds share: hiring, layoff, member,
 * contract renewal, the three work-assignment pickers and item use. Title, window options and
 * layout offsets come from type_ and mode_. The character comes from chara_ or from
 * characters_[list1_[page_]]. The window then shows a header, an animated body, cost or energy,
 * skill slots, ability icons, condition, potential and main stats, and then kind-specific text and
 * command buttons, each registered as a touch region. In item use, frame3_, switch1_, qlist1_ and
 * list2_ drive the result animation, and member forms with a skippable mechanic job add a work
 * panel. Drawing also advances list3_[1] and list2_ entries, so it is expected once per frame.
 */
namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        // プレイヤーキャラオファー
        private void TYPE_OFFER_Draw(kairo.unity.ui.Graphics g)
        {
            // Kinds not matched below keep the hiring title.
            string title = LT("人材雇用");
            if (type_ == TYPE_LAYOFF) title = LT("解雇");
            else if (type_ == TYPE_MEMBER) title = LT("ﾒﾝﾊﾞｰ");
            else if (type_ == TYPE_RECONTRACT) title = LT("契約更新");
            else if (type_ == TYPE_DESIGNER_SELECT) title = LT("車体設計を頼む人");
            else if (type_ == 101) title = LT("風洞実験を頼む人");
            else if (type_ == 103) title = LT("テスト走行を頼む人");
            else if (type_ == TYPE_USE_TOOL_CHARA) title = LT("誰に使用しますか？");
            else if (type_ == TYPE_USE_CHARA_TOOL) title = LT("どれを使いますか？");

            // The result view applies only to the two item-use kinds once mode_ leaves 0, and it
            // adds option bit 8 to the window.
            bool drawResult = (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) && mode_ != 0;
            int windowOption = 4;
            if (drawResult) windowOption |= 8;

            // When the item's first use-script entry has opcode 8, the head animation and
            // experience gauge replace the plain result display. In these kinds, itemData_ must be
            // set.
            bool head = false;
            if (drawResult)
            {
                int[] script = itemData_.useScript_[0];
                if (script[0] == 8) head = true;
            }

            data.Character chara = null;
            if (type_ == TYPE_USE_CHARA_TOOL) chara = chara_;
            else chara = apdat_.characters_[list1_[page_]];

            // Hiring, layoff and renewal keep 20 extra pixels of height for their comment or cost
            // line.
            int offset = 20;
            if (type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103
                || type_ == TYPE_MEMBER || type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL)
            {
                offset = 0;
            }

            int memberOffset = 0;
            // A member whose group can skip the mechanic job gets a 50-pixel panel, and the window
            // is shifted by half of that (-25).
            if (type_ == TYPE_MEMBER)
            {
                game.Group group = apdat_.groups_[chara.GetGroup()];
                if (group.CanMecWorkSkip()) memberOffset = 50;
            }

            int[] area = null;
            // Renewal uses a plain window without the paging arguments.
            if (type_ == TYPE_RECONTRACT) area = DrawWindow(g, 218, 182 + offset, title, 8, 24, 21, 4);//契約更新
            else area = DrawWindow(g, 218, 182 + offset, title, 8, 24, 21, windowOption, page_, list1_.Length, 0, -memberOffset / 2);

            // area[9] and area[7] act as the inner left and right edges below, while area[6] and
            // area[8] are the box top and bottom passed to the header and footer helpers.
            int left = area[9] + 10;
            int yy = GetBoxHeaderY(area[6]);

            int staffy = GetBoxHeaderY(area[6]);
            if (type_ == TYPE_LAYOFF || type_ == TYPE_MEMBER)
            {
                int group = chara.GetGroup();
                // Group 1 and group 2 get their own icons, and any other group uses the first.
                game.ui.PopupPanel.PopupType pt = game.ui.PopupPanel.PopupType.Group1;
                if (group == 1) pt = game.ui.PopupPanel.PopupType.Group2;
                if (group == 2) pt = game.ui.PopupPanel.PopupType.Group3;
                DrawPopupIcon(g, area[9] + 3, staffy + 5, pt, true, type_ == TYPE_MEMBER, 0.5f);
            }

            g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
            if (chara.Check(8L)) g.DrawString(LT("ﾒｶﾆｯｸ"), area[9] + 16, yy);
            else g.DrawString(LT("ﾄﾞﾗｲﾊﾞｰ"), area[9] + 16, yy);

            g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
            g.DrawString(chara.name_, 125f, (float)yy, 2);
            apdat_.resCom_.DrawSebAnchor(g, area[7] - 5 - 18, yy + 1, 50, 0, 4);
            apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, (long)chara.level_, area[7] - 5, yy + 1, 0, 4);
            if (head)
            {
                // list3_[1] works as a counter: 0 means the head effect has not started, and any
                // non-zero value advances by one per draw. Frame list3_[1]-1 is shown until the
                // sprite runs out.
                int frame = list3_[1] - 1;
                if (frame < apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame())
                {
                    apdat_.resCom_.DrawSeb(g, area[7] - 5 - 4, yy + 1 + 5, TYPE_HEAD_SELECT, frame);
                }
                if (list3_[1] != 0) list3_[1]++;
            }

            int yy2 = area[6] + 13 - 4;
            yy = yy2;

            // New characters in the hiring form get a badge, and list2_[id] is incremented on
            // every draw while it shows.
            if (chara.new_ && type_ == TYPE_OFFER && list2_ != null)
            {
                apdat_.resCom_.DrawSeb(g, left - 10, area[6] - 1, 16);
                list2_[chara.id_]++;
            }

            // Body mode 1 is used for Check(4L) characters and 8 for others. In the result view at
            // mode_ 1, mode 3 is used instead and frame3_ drives the frames.
            int mode = 8;
            if (chara.Check(4L)) mode = 1;
            int frame2 = loopCounter_;
            if (drawResult && mode_ == 1 && frame3_ >= 0)
            {
                mode = 3;
                frame2 = frame3_;
            }

            int right = 102;
            // Centres the body between `left` and 92. With area[9] = 20, left is 30 and xx is 61,
            // and kinds other than hiring add 10 to get 71.
            int xx = left + (right - 10 - left) / 2;
            int yy3 = yy + TYPE_TUNEUP_GROUP;

            if (type_ == TYPE_OFFER)
            {
                yy3 -= 13;
            }
            if (type_ != TYPE_OFFER)
            {
                xx += 10;
            }

            int cx = xx;
            int cy = yy3;

            frame2 = apdat_.GetBodyFrame(mode, frame2);
            // From frame3_ 10 on, before switch1_ is set, the head effect uses body mode 19. Its
            // frame is (1 + (frame3_-10)/period) % frames: with period 4 and 6 frames, frame3_ 22
            // gives 4.
            if (head && mode_ == 1 && frame3_ >= 10 && !switch1_)
            {
                mode = 19;
                int period = main.AppData.BODY_PARAMS[mode][1];
                int num = apdat_.resBody_.seb[mode].GetMaxFrame();
                frame2 = (1 + (frame3_ - 10) / period) % num;
            }
            apdat_.DrawChara(g, cx, cy, mode, frame2, chara, 8, -1);


            int top = right + (area[7] - 10 - right) / 2;
            int yy4 = yy;

            // The font pushed here is popped after the footer text. The slot font is pushed and
            // popped inside.
            g.PushFont(10);
            yy4 = yy2 + TYPE_TUNE_PARTS;

            int xx7 = area[9] + 10;

            if (type_ == TYPE_OFFER)
            {
                // A negative contract cost is shown negated under the first label. A positive cost
                // turns red when CheckMoney fails.
                if (chara.GetContractCost() < 0)
                {
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                    g.DrawText(LT("持込"), xx7, yy4, 24f, 0);
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
                    g.DrawText(YEN(-chara.GetContractCost()), right - 10 - TYPE_TRAINING, yy4, 40f, 4);
                }
                else
                {
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                    g.DrawText(LT("契約"), xx7, yy4, 24f, 0);
                    g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                    if (!apdat_.CheckMoney(chara.GetContractCost())) g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                    g.DrawText(YEN(chara.GetContractCost()), right - 10 - TYPE_TRAINING, yy4, 40f, 4);
                }
            }
            else
            {
                bool showMoria = (type_ != TYPE_OFFER) && chara.Check(4L) && (chara.GetContractCost() < 0);
                // The energy gauge sits 5 pixels higher when no cost balloon is drawn above it.
                // The balloon appears for Check(4L) characters with a negative cost, and those
                // characters also show their remaining contract days.
                apdat_.DrawEnergyGauge(g, cx, cy - 25 - (showMoria ? 0 : 5), chara.energy_, chara.GetEnergyMax(), 0.5f);
                if (showMoria)
                {
                    var balloon = new kairo.unity.ui.Balloon(LT("持込 <co=30,30,30><0></co>", YEN(-chara.GetContractCost())), -15972869);
                    balloon.Draw(g, xx, yy3 - 31);
                }
                if (chara.Check(4L))
                {
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawString(LT("残り"), area[9] + 10, yy4 - 16);
                    g.SetColor(30, 30, 30);
                    g.DrawString(LT("<0>日", chara.contract_), area[9] + 10 + 10, yy4, 2);
                }
            }

            yy4 = yy2 - 5;
            int num2 = 10;
            int num3 = num2 + 4 - 1;
            int[] skills = chara.GetSkillSlots();

            // Slot rows are 13 pixels apart, and the block moves down one row per slot fewer than
            // 2. A single slot therefore starts 13 pixels lower and gets an extra sprite.
            yy4 = yy4 + (2 - skills.Length) * num3;
            if (skills.Length == 1) apdat_.resCom_.DrawSeb(g, right, yy4 - 2, TYPE_LICENSE);
            yy4 += 7;
            g.PushFont(num2);
            int yyy = yy4;

            for (int i = 0; i < skills.Length; i++)
            {
                //\u30b9\u30ed\u30c3\u30c8\u306e\u67a0
                if (skills[i] != -1)
                {
                    g.SetColor(main.AppData.COLOR_LINE2);
                    g.DrawRect2(right - 2, yy4 - 2, area[7] - 10 + 2 - (right - 2), num2 + 4);
                }

                data.SkillData skill = null;
                if (skills[i] != -1)
                {
                    skill = apdat_.skillData_[skills[i]];
                }

                //\u30b9\u30ad\u30eb\u3042\u308a
                if (skill != null)
                {
                    // Skill icons are drawn at 10/14 of their size, with the name right after the
                    // scaled icon.
                    float scale = (float)num2 / 14f;
                    g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0f, 0f));
                    apdat_.DrawIcon(g, right + 2, yy4, skill);
                    g.PopMatrix();
                    g.SetColor(TYPE_OFFER, 100, 200);
                    g.DrawText(skill.name_, (float)(right + 2 + 14 * scale + 3), yy4, 60f, 0);
                    // Skill level 0 shows a grey label instead of "Lv.n".
                    if (chara.skillLevels_[skill.id_] == 0)
                    {
                        g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                        g.DrawString(LT("未習得"), area[7] - 10 - 2, (float)yy4, 4);
                    }
                    else
                    {
                        g.SetColor(TYPE_OFFER, 100, 200);
                        g.DrawString("Lv." + chara.skillLevels_[skill.id_], area[7] - 10 - 2, (float)yy4, 4);
                    }
                }
                else
                {
                    //\u30b9\u30ad\u30eb\u306a\u3057
                }

                yy4 += num3;
            }
            g.PopFont();

            //\u30b9\u30ed\u30c3\u30c8\u306e\u67a0
            g.SetColor(main.AppData.COLOR_LINE);
            // The outer frame spans every slot row, from yyy-2 down to the current yy4.
            g.DrawRect2(right - 2, yyy - 2, area[7] - 10 + 2 - (right - 2) + 1, yy4 - (yyy - 2));

            yy4 += 3;
            int num4 = 13;
            // Check(4L) characters list driver abilities and others list mechanic abilities. Icons
            // are placed 16 pixels apart with separators between them, abilities at level 0 or
            // below are drawn under blend mode 3, and levels are drawn at 0.67 scale.
            data.SkillData[] array = chara.Check(4L) ? apdat_.driverAbilities_ : apdat_.mechanicAbilities_;
            for (int j = 0; j < array.Length; j++)
            {
                data.SkillData skillData = array[j];
                int lv = chara.skillLevels_[skillData.id_];

                float xxx = (float)(right + j * 16);
                if (j != 0)
                {
                    g.SetColor(main.AppData.COLOR_LINE2);
                    g.DrawLine(xxx - 2, yy4 - 2, xxx - 2, yy4 + num4 + 2 - 1, 1f);
                }
                float scale = 1f;
                g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0f, 0f));
                if (lv <= 0)
                {
                    g.PushBlendMode(3, 0);
                }
                apdat_.DrawIcon(g, xxx + 0.5f - 1f, yy4 + 0.5f - 1f, skillData);
                if (lv <= 0)
                {
                    g.PopBlendMode();
                }
                g.PopMatrix();
                if (lv > 0)
                {
                    g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
                    apdat_.DrawNumImage(g, TYPE_ENTRY_LIST, (long)chara.skillLevels_[skillData.id_], xxx + 1f + 14f, yy4 + 14, 0, TYPE_DEVELOPED_PARTS);
                    g.PopMatrix();
                }
            }
            //\u30b9\u30ed\u30c3\u30c8\u306e\u67a0
            g.SetColor(main.AppData.COLOR_LINE2);
            g.DrawRect2(right - 2, yy4 - 2, area[7] - 10 + 2 - (right - 2) + 1 - 1, num4 + 4 + 1 - 1);
            g.SetColor(main.AppData.COLOR_LINE);
            g.DrawRect2(right - 2, yy4 - 2, area[7] - 10 + 2 - (right - 2) + 1, num4 + 4 + 1);

            yy4 += num4 + 2;
            // One touch region covers the skill slots and the ability row, tagged (20 << 16) | 1.
            surface.GameView.AddTouch(g, 3, right - 2 - 2, yyy - 2 - 2, area[7] - 10 + 2 - (right - 2) + 4, yy4 - (yyy - 2) + 4, (20 << 16) | 1, kairo.unity.surface.TouchOption.Create(1 << 11).Keys(1 << 25));

            // The hint balloon shows in the hiring form while save_.ints[TYPE_GARBAGE] is 0, and
            // moves by one pixel every 10 loop counts.
            if (type_ == TYPE_OFFER && apdat_.save_.ints[TYPE_GARBAGE] == 0)
            {
                new kairo.unity.ui.Balloon(LT("タッチで詳細"), -15972869)
                {
                    Scale = 0.67f
                }.Draw(g, (float)(right + (area[7] - right) / 2), (float)(yyy + 1 - loopCounter_ / 10 % 2));
            }

            // The stats block is placed up from the box bottom, and the extra offset keeps room
            // for the comment line.
            yy = area[8] - 32 - 4 - offset;
            yy3 = yy - 17;
            g.SetColor(TYPE_OFFER, 100, 200);
            g.DrawLine(area[9] + 10 - 1, yy3 + 11, area[7] - 10 + 1, yy3 + 11, 1f);



            // The width is split into three columns, with condition in column 0 and potential in
            // column 2.
            int[] xxs = apdat_.GetEvenlyDivisionArea(area[9] + 10, area[7] - 20, 15, 0, 3, true);

            //\u8abf\u5b50
            g.SetColor(TYPE_OFFER, 100, 200);
            g.DrawString(LT("調子"), xxs[0], yy3);
            int color = kairo.unity.ui.Graphics.GetColorOfRGB(100, 100, 100);
            // Tension values below 2 and above 2 get their own colours, and 2 stays grey. The
            // value also indexes the names and icon frames.
            if (chara.tension_ < 2) color = kairo.unity.ui.Graphics.GetColorOfRGB(255, 64, 0);
            if (chara.tension_ > 2) color = kairo.unity.ui.Graphics.GetColorOfRGB(0, TYPE_MATCHRACE_RESULT, 255);
            //20150901 \u30c6\u30f3\u30b7\u30e7\u30f3
            string tensionName = data.Character.TENSIONNAMES[chara.tension_];
            int xxx3 = xxs[1] - 16;
            apdat_.resCom_.DrawSeb(g, xxx3, yy3 - 2.5f, TYPE_MARKET_NOTES, chara.tension_);
            g.SetColor(0xff, 0xff, 0xff);
            g.DrawStringBold(tensionName, xxx3 + 16, yy3, color);

            //\u6210\u9577\u6027
            xxs = apdat_.GetEvenlyDivisionArea(area[9] + 10, area[7] - 20, 15, 2, 3, true);

            g.SetColor(TYPE_OFFER, 100, 200);
            g.DrawString(LT("成長性"), xxs[0] - 6, (float)yy3);
            apdat_.resCom_.DrawSebAnchor(g, xxs[1] - 9, (float)(yy3 - 1), 34, chara.potential_, 2);
            // A phase of -1 draws no highlights. Otherwise, every stat id found at an even
            // position in PHASE_STATUS[phase] gets a frame.
            int phaaze = GetDevCarPhase();

            for (int i = 0; i < data.Character.MAIN_STATUS.Length; i++)
            {
                int num6 = data.Character.MAIN_STATUS[i];
                // Stats are laid out three per row, 16 pixels apart, so stat index 4 lands in
                // column 1 of row 1.
                int[] xxx4 = apdat_.GetEvenlyDivisionArea(area[9] + 10, area[7] - 15, MyFormBase.Jp() ? 15 : 13, i % 3, 3, true);
                yy3 = yy + i / 3 * 16;
                if (phaaze != -1)
                {
                    bool hightlight = false;
                    for (int j = 0; j < game.Group.PHASE_STATUS[phaaze].Length; j += 2)
                    {
                        if (game.Group.PHASE_STATUS[phaaze][j] == num6) hightlight = true;
                    }
                    if (hightlight)
                    {
                        g.SetColor(TYPE_OFFER, 200, 100);
                        g.DrawRect2(xxx4[0] - 3, yy3 - 2, xxx4[1] - xxx4[0] + 6, 17);
                    }
                }
                g.SetColor(TYPE_OFFER, 100, 200);
                g.DrawText(data.Character.STATUSNAME[num6], xxx4[0], yy3, 24f, 0);
                int st = chara.GetStatus(num6);
                int color3 = TYPE_OFFER;
                // In the result view, list2_ holds each stat's value from before the item was
                // used. A raised stat switches number colour, and any change prints the
                // difference: 12 before and 15 now shows "+3", while a drop prints its own minus
                // sign.
                if (drawResult && list2_[num6] < st) color3 = TYPE_MEMBER;

                apdat_.DrawNumImage(g, color3, st, xxx4[1], yy3 + 1, 0, 4);

                if (drawResult && list2_[num6] != st)
                {
                    int num8 = st - list2_[num6];
                    g.PushFont(8);
                    g.SetColor(0, 0, 255);
                    g.DrawString(((num8 > 0) ? "+" : string.Empty) + num8, xxx4[1] + 1, yy3 + 2);
                    g.PopFont();
                }
            }

            yy = area[8] - 18;
            if (type_ == TYPE_LAYOFF)
            {
                // Character comments are drawn with localization turned off.
                kairo.unity.ui.Font.PushLocalizeSetting(false);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawText(chara.layoffComment_, 25f, yy, 190f, 2);
                kairo.unity.ui.Font.PopLocalizeSetting();

            }
            else if (type_ == TYPE_OFFER)
            {
                kairo.unity.ui.Font.PushLocalizeSetting(false);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawText(chara.employComment_, 25f, yy, 190f, 2);
                kairo.unity.ui.Font.PopLocalizeSetting();

            }
            else if (type_ == TYPE_RECONTRACT)
            {
                kairo.unity.ui.Font.PushLocalizeSetting(false);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawString(LT("更新料"), 100f, yy, 4);
                int cost = chara.GetReContractCost();
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                // The renewal fee turns red when CheckMoney fails.
                if (!apdat_.CheckMoney(cost)) g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                g.DrawString(YEN(cost), 130f, yy);
                kairo.unity.ui.Font.PopLocalizeSetting();
            }

            g.PopFont();

            yy = GetBoxFooterY(area[8]);
            g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
            if (type_ == TYPE_OFFER)
            {
                int[] ants = DrawCommand(g, LT("雇用する"), TYPE_PARTS_INFO, yy, 2, true, 10, true);
                surface.GameView.AddTouch(g, 2, ants[0], ants[1], ants[2], ants[3]);
            }
            else if (type_ == TYPE_MEMBER)
            {
                // The member form has two buttons tagged (2 << 16) | i, and SetTouchValue stores i
                // in select_. The first button gets a new badge when any training has state 1 and
                // its new flag set.
                for (int i = 0; i < 2; i++)
                {
                    int[] areas = apdat_.GetEvenlyDivisionArea(area[9], area[7] - 20, 0, i, 2, true);
                    string text = string.Empty;
                    if (i == 0) text = LT("訓練する");
                    else text = LT("スキル習得");
                    g.SetColor(30, 30, 30);
                    int[] ontaa = DrawCommand(g, text, areas[2], yy, 2, select_ == i, 5, select_ == i);
                    surface.GameView.AddTouch(g, 2, ontaa[0], ontaa[1], ontaa[2], ontaa[3], (2 << 16) | i);
                    if (i == 0)
                    {
                        //\u8a13\u7df4\u7d42\u4e86\u5224\u5b9a
                        bool showNew = false;
                        foreach (data.TrainingData training in apdat_.trainingData_)
                        {
                            if (training != null && training.state_ == 1 && training.new_) showNew = true;
                        }
                        if (showNew)
                        {
                            apdat_.DrawNew(g, (int)areas[2] - (int)g.StringWidth(text) / 2 - 5, yy - 4, 0, 0.67f);
                        }
                    }
                }
            }
            else if (type_ == TYPE_LAYOFF)
            {
                int[] ccc = DrawCommand(g, LT("解雇する"), TYPE_PARTS_INFO, yy, 2, true, 10, true, kairo.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                surface.GameView.AddTouch(g, 2, ccc[0], ccc[1], ccc[2], ccc[3]);
            }
            else if (type_ == TYPE_RECONTRACT)
            {
                int cost = chara.GetReContractCost();
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                // When the fee cannot be paid, the renewal button is drawn grey. Its two buttons
                // are tagged 2 << 16 and (2 << 16) | 1.
                if (!apdat_.CheckMoney(cost)) g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT));

                int[] xxxx = DrawCommand(g, LT("再契約する"), TYPE_TUNEUPD_MACHINE, yy, 2, select_ == 0, 5, select_ == 0);
                surface.GameView.AddTouch(g, 2, xxxx[0], xxxx[1], xxxx[2], xxxx[3], 2 << 16);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                xxxx = DrawCommand(g, LT("契約を解除"), TYPE_FAME_EXPLAIN, yy, 2, select_ == 1, 5, select_ == 1);
                surface.GameView.AddTouch(g, 2, xxxx[0], xxxx[1], xxxx[2], xxxx[3], (2 << 16) | 1);
            }
            else if (type_ == TYPE_DESIGNER_SELECT)
            {
                g.SetColor(0, 0, 0);
                int[] ooo = DrawCommand(g, LT("設計開始"), TYPE_PARTS_INFO, yy, 2, true, 10, true);
                surface.GameView.AddTouch(g, 2, ooo[0], ooo[1], ooo[2], ooo[3]);
            }
            else if (type_ == 101)
            {
                g.SetColor(0, 0, 0);
                int[] aaa = DrawCommand(g, LT("実験開始"), TYPE_PARTS_INFO, yy, 2, true, 10, true);
                surface.GameView.AddTouch(g, 2, aaa[0], aaa[1], aaa[2], aaa[3]);
            }
            else if (type_ == 103)
            {
                g.SetColor(0, 0, 0);
                int[] aaa = DrawCommand(g, LT("テスト走行開始"), TYPE_PARTS_INFO, yy, 2, true, 10, true);
                surface.GameView.AddTouch(g, 2, aaa[0], aaa[1], aaa[2], aaa[3]);
            }
            else if (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL)
            {
                if (head)
                {
                    int left2 = area[9];
                    int lenn = area[7] - 28 - left2;
                    // Shows an experience gauge, with qlist1_[0][1] as the gain. Once switch1_ is
                    // set, a proceed marker and a plain touch of kind 2 appear.
                    apdat_.DrawSebGauge(g, left2, yy + 3, lenn, TYPE_SPONSOR_PAY, chara.exp_, chara.GetNextExp(), 0, 3);

                    int delta = qlist1_[0][1];
                    if (delta > 0)
                    {
                        g.SetColor(0, 0, 255);
                        g.DrawString("+" + delta, left2 + lenn + 2, yy);
                    }

                    if (switch1_)
                    {
                        apdat_.resCom_.seb[4].Frame();
                        apdat_.resCom_.seb[4].Draw(g, area[7] - 5, area[2] - 5, apdat_.resCom_.img, -1);
                        surface.GameView.AddTouch(2);
                    }
                }
                else if (drawResult)
                {
                    //\u52b9\u679c\u7d50\u679c
                    if (switch1_)
                    {
                        // With no results the line reports no effect. Otherwise the first result's
                        // type picks the message: -1, -2 and -4 each have their own, and any other
                        // type reports a stat increase.
                        if (qlist1_.Length == 0)
                        {
                            g.DrawString(LT("効果がありませんでした…"), 120f, yy, 2);
                        }
                        else
                        {
                            int type = qlist1_[0][0];
                            int id = qlist1_[0][2];
                            if (type == -1)
                            {
                                g.DrawString2(LT("気力が回復しました!!"), 120f, yy, 2);
                            }
                            else if (type == -2)
                            {
                                g.DrawString2(LT("オーラが発生しました!!"), 120f, yy, 2);
                            }
                            else if (type == -4)
                            {
                                g.DrawString2(LT("調子が良くなりました!!"), 120f, yy, 2);
                            }
                            else
                            {
                                g.DrawString2(LT("能力がアップしました!!"), 120f, yy, 2);
                            }
                        }

                        apdat_.resCom_.seb[4].Frame();
                        apdat_.resCom_.seb[4].Draw(g, area[7] - 5, area[2] - 5, apdat_.resCom_.img, -1);
                        surface.GameView.AddTouch(2);
                    }
                }
                else
                {
                    //\u30a2\u30a4\u30c6\u30e0\u8868\u793a
                    string text = itemData_.name_;
                    // Out-of-stock items are drawn grey, and the character-first kind appends the
                    // stock count to the name.
                    int stock = itemData_.GetStock();
                    if (type_ == TYPE_USE_CHARA_TOOL)
                    {
                        text = text + " " + itemData_.GetNumText(stock);
                    }
                    if (stock <= 0) g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
                    apdat_.DrawIcon(g, area[9] + 5, yy - 2, itemData_, true);
                    g.DrawString(text, area[9] + 5 + 20, yy);
                    int x = TYPE_BUILD_LIST;
                    int[] asdf = DrawCommand(g, LT("使用する"), x + (area[7] - x) / 2, yy, 2, true, 5, true);
                    surface.GameView.AddTouch(g, 2, asdf[0], asdf[1], asdf[2], asdf[3]);
                }
            }

            //20150525 \u30c4\u30fc\u30eb\u64cd\u4f5c\u6f14\u51fa
            #region
            if (drawResult)
            {
                // For the first 10 frames, the item icon flies along a quadratic Bezier curve from
                // the footer to above the character. The control point lies left of the start and
                // a third of the way up. After that, one of two effect sprites plays from frame
                // frame3_-10 until it runs out, depending on whether any result exists.
                int xx19 = area[9] + 5 + 7;
                int yy19 = GetBoxFooterY(area[8]) - 1 + 7;
                int xx20 = cx;
                int yy20 = cy - 18;
                int xx21 = xx19 - TYPE_TUNEUPD_MACHINE;
                int yy21 =  yy19 + (yy20 - yy19) / 3;
                int phase2 = 10;
                if (frame3_ < phase2)
                {
                    int[] bezier = kairo.unity.graph.Graph.Bezier(xx19, yy19, xx21, yy21, xx20, yy20, kairo.unity.graph.Graph.Easing(0, 4096, phase2 - 1, frame3_, -20));
                    apdat_.DrawIcon(g, bezier[0] - 7, bezier[1] - 7, itemData_, false);
                }
                if (frame3_ >= phase2)
                {
                    int num10 = frame3_ - phase2;
                    int num11 = ((qlist1_.Length == 0) ? TYPE_BUILD_INFO : TYPE_HEAD_SELECT);
                    if (num10 < apdat_.resCom_.seb[num11].GetMaxFrame())
                    {
                        apdat_.resCom_.DrawSeb(g, xx20, yy20, num11, num10);
                    }
                }
                #endregion
            }

            //20150720 \u30af\u30e9\u30d6\u8868\u793a
            if (memberOffset > 0)
            {
                game.Group group = apdat_.groups_[chara.GetGroup()];
                #region
                // The panel is 45 pixels high and starts 5 pixels below area[2]. Its frame is
                // three-sliced from two cap sprites and a repeated middle.
                num4 = memberOffset - 5;
                yy = area[2] + memberOffset - num4;
                yyy = yy;
                right = area[1];
                int yyy2 = yy + num4;
                int xxx5 = area[3];
                int xxx6 = xxx5 + TYPE_TRAINING;
                apdat_.resGame_.DrawSeb(g, xxx5, yyy, TYPE_LVUP_SKILL, 0);
                apdat_.resGame_.DrawSeb(g, right - 10, yyy, TYPE_LVUP_SKILL, 2);
                apdat_.DrawSebRepeat(g, apdat_.resGame_, xxx5 + 10, (float)yyy, TYPE_LVUP_SKILL, 1, right - xxx5 - 20);
                g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
                g.DrawText(group.GetMecWorkText(), xxx6 + 6, yyy + 6, right - xxx6 - 12, 2);
                yy = yyy2 - 20;

                int skipMedal = group.GetMecWorkSkipMedal();
                // Two buttons tagged (27 << 16) | i. The first shows a medal icon and the skip
                // medal count before its text, all centred together. The second shows centred text
                // only.
                for (int i = 0; i < 2; i++)
                {
                    int xxx7 = xxx6 + 10;
                    int[] areas = apdat_.GetEvenlyDivisionArea(xxx7, right - 10, 0, i, 2, true);
                    int[] xxxx = DrawButton(g, delegate (kairo.unity.ui.Graphics btnG, int btnX, int btnY, int btnW, int btnH)
                    {
                        //\u6587\u5b57
                        btnG.PushFont(8);
                        int text = btnX + btnW / 2;
                        int y = btnY + 6;
                        string str = (i == 0) ? LT("で完了") : LT("中止する");
                        int ie = 28;

                        if (i == 0)
                        {
                            float scale = 0.9f;
                            int iconWidth = (int)(14f * scale) + 1;
                            // The number's width is its digit count times the digit sprite width
                            // times 0.9. The label's width counts at most 28 pixels, and the group
                            // starts half the total width left of centre.
                            int width = (int)(main.Util.GetNumFigures(skipMedal) * (float)apdat_.resCom_.seb[TYPE_CAR_SHOP].GetBoundingRect()[2] * scale);
                            int totalWidth = iconWidth + width + main.AppData.ClampMax(btnG.StringWidth(str), ie);
                            text -= totalWidth / 2;
                            //20150720\u30af\u30e9\u30d6\u30e1\u30c0\u30eb\u30a2\u30a4\u30b3\u30f3
                            g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.88f * scale, 0.88f * scale, 0f, 0f));
                            apdat_.DrawMedal(g, text, y - 3, 0.5f);
                            g.PopMatrix();
                            text += iconWidth;
                            //20150720 \u30af\u30e9\u30d6\u30e1\u30c0\u30eb\u6570
                            g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0f, 0f));
                            apdat_.DrawNumImage(g, TYPE_CAR_SHOP, skipMedal, text, y - 2, 0, 0);
                            g.PopMatrix();
                            text += width;
                        }
                        else
                        {
                            text -= btnG.StringWidth(str) / 2;
                        }

                        btnG.SetColor(255, 255, 255);
                        btnG.DrawTextBold(str, text, y, btnX + btnW - 2 - text, kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200), 0);
                        btnG.PopFont();
                    }, areas[2], yy - 4, apdat_.resGame_.seb[TYPE_ENTRY_RACE], i == 0 ? 1 : 3, TYPE_OFFER, view_.CheckTouch(3, (27 << 16) | i), 2);
                    surface.GameView.AddTouch(g, 3, xxxx[0], xxxx[1], xxxx[2], xxxx[3], (27 << 16) | i, kairo.unity.surface.TouchOption.Create(1 << 10).Keys(1 << 26));
                }

                // Everything below is clipped to the panel interior.
                g.PushClip(xxx5 + 2, yyy + 2, right - xxx5 - 4, yyy2 - yyy - 4);
                //\u30d2\u30e5\u30fc\u30de\u30f3
                game.Human hu = apdat_.SearchHuman(chara.id_);
                if (hu != null)
                {
                    xx = xxx6 - 8;
                    cy = yyy2 - 5;
                    mode = 3;
                    // In jobs 2 and 4, and in job 7 unless the job's data has type 3, the mechanic
                    // keeps facing 3 and the job's item is drawn beside it. In other jobs, the
                    // mechanic faces the group's car and the car is drawn.
                    bool asdf = group.mecWork_ == 2 || group.mecWork_ == 4 || (group.mecWork_ == 7 && group.mecData_.type_ != 3);
                    if (!asdf)
                    {
                        game.Human op_human = apdat_.SearchCar(group.car_);
                        if (op_human != null)
                        {
                            int dx = (int)(op_human.x_ - hu.x_);
                            int dy = (int)(op_human.y_ - hu.y_);
                            mode = hu.GetDirect(0, 0, dx, dy);
                        }
                    }
                    if (asdf)
                    {
                        //\u30d1\u30fc\u30c4\u8868\u793a
                        int cx2 = xx - 8 + main.AppData.DIRECT4[mode][0] * 11;
                        int cy2 = cy - 16;
                        if (mode == 0 || mode == 3)
                        {
                            cy2 -= 2;
                        }
                        if (group.mecWork_ == 2)
                        {
                            // In job 2, when the researched item's first exec entry has opcode 9,
                            // the item is lowered by its parts type offset plus 1.
                            if (apdat_.itemData_[group.mecResearchItem_].execsScript_.Length > 0 && apdat_.itemData_[group.mecResearchItem_].execsScript_[0][0] == 9)
                            {
                                int[] array2 = apdat_.UnpackElementsInfo(apdat_.itemData_[group.mecResearchItem_].execsScript_[0][1]);
                                cy2 += apdat_.partsData_[array2[3]].GetPartsType().offset_ + 1;
                            }
                        }
                        if (group.mecWork_ == 2)
                        {
                            //\u30a8\u30d5\u30a7\u30af\u30c8\u8a73\u7d30
                        }
                        if (group.mecWork_ == 4)
                        {
                            apdat_.resCom_.DrawSeb(g, cx2 + 1, cy2 + 1, 8, 20);
                        }
                        if (group.mecWork_ == 7)
                        {
                            game.DataPack mecD = group.mecData_;
                            if (mecD.type_ == 1)
                            {
                                game.Parts pa = mecD.Get<game.Parts>();
                                data.PartsTypeData pty = pa.GetPartsType();
                                apdat_.resCom_.DrawSeb(g, cx2, cy2 + pty.offset_ + 2, 8, pa.GetData().GetTypeIcon());
                            }
                            if (mecD.type_ == 9)
                            {
                                apdat_.resCom_.DrawSeb(g, cx2 + 1, cy2 + 3, 8, 64);
                            }
                        }
                    }
                    else
                    {
                        game.Human op_human2 = apdat_.SearchCar(group.car_);
                        if (op_human2 != null)
                        {
                            apdat_.DrawCar(g, xx - 16, cy - 8, op_human2, op_human2.dir_, 0);
                        }
                    }
                    //\u30e1\u30ab\u30cb\u30c3\u30af

                    //\u30e1\u30ab\u30cb\u30c3\u30af\u306e\u5c0f\u30d5\u30ec\u30fc\u30e0
                    int frame5 = 14;
                    // The mechanic uses two frames per direction, alternating at the period of
                    // body mode 14. Job 2 switches to body mode 17 and its own frame sequence.
                    int frame6 = mode * 2 + loopCounter_ / main.AppData.BODY_PARAMS[frame5][1] % 2;
                    if (group.mecWork_ == 2)
                    {
                        frame5 = 17;
                        frame6 = apdat_.GetBodyFrame(frame5, loopCounter_);
                    }
                    apdat_.DrawChara(g, xx, cy, frame5, frame6, chara, 0, -1);
                }
                g.PopClip();
                #endregion
            }
        }
    }
}
