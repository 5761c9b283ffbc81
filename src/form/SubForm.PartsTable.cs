/*
 * Lists owned parts and items in category pages and draws their details in the pop-up.
 * GetPartsTable and MakeDataTable split the entries into pages. ControlPartsTable and the swipe
 * tabs built by MakeDataTableSwipe choose the page and the row. DrawPartsTable then draws five
 * rows of the current page and a detail pane through DrawPartsInfo, DrawPartsSpeckInfo,
 * DrawPartsPerfomanceInfo and DrawPartsGrip, which share the static drawPartsInfo_pos column
 * array, each filling it before use. page_ picks the page, select_ the row and scrollValue_ the
 * first visible row, while loopCounter_ and frame2_ drive small animations; every font or matrix
 * push is popped in the same method.
 */
using System;
using System.Collections.Generic;
using data;
using game;
using game.map;
using game.ui;
using kairo.unity.ui;
using main;
using surface;
using Vector = java.util.Vector;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        #region GAME
        /// <summary>
        /// Draws one page of the parts list: up to five rows from scrollValue_, 20 units apart,
        /// then a ruled line and the detail pane for the row at select_. That part is also the
        /// return value, and it is null when select_ is out of range. wnd[9] and wnd[7] act as the
        /// left and right edges, wnd[6] as the top, wnd[8] as the bottom and wnd[10] as the inner
        /// width.
        /// </summary>
        private game.Parts DrawPartsTable(global::kairo.unity.ui.Graphics g, int[] wnd, int cateId, Vector list, int pageId, game.Car equipCar)
        {
            int x = wnd[9] + 10;
            // wnd[7] is widened by 2 only for DrawScroll and restored straight after, because
            // every later column is measured from the unchanged wnd[7].
            wnd[7] += 2;
            DrawScroll(g, wnd, list.Size(), 5, 0, 131072);
            wnd[7] -= 2;
            int headerY = GetBoxHeaderY(wnd[6]);
            g.SetColor(60, 100, 200);
            // cateId -1 is the all-parts page; any other page shows a type icon and name, which
            // are looked up through list1_[page_] and not through cateId.
            if (cateId == -1)
            {
                g.DrawString(MyFormBase.LT("全て"), (float)wnd[9], (float)headerY);
            }
            else
            {
                PartsTypeData partsTypeData = apdat_.partsTypeData_[list1_[page_]];
                apdat_.resCom_.DrawSeb(g, (float)wnd[9], (float)(headerY - 2), 8, partsTypeData.icon_);
                g.DrawString(partsTypeData.name_, (float)(wnd[9] + 20), (float)headerY);
            }
            g.SetColor(60, 100, 200);
            g.DrawString(MyFormBase.LT("重さ"), (float)(wnd[7] - 10 + 3), (float)headerY, 4);
            int rowY = wnd[6] + 7;
            // The empty-list notice appears only when a car to equip is given, and a touch entry
            // is registered along with it.
            if (equipCar != null && list.Size() == 0)
            {
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("装着可能なパーツがありません"), 120f, (float)rowY, 2);
                GameView.AddTouch(GameView.Touchs.TYPE_2, 22);
            }
            // Each row is a DataPack holding either a Car, drawn as an owner header, or a Parts
            // row; a Parts row whose part is null becomes the option that removes the equipped
            // part.
            for (int index = scrollValue_; index < scrollValue_ + 5; ++index)
            {
                if (index >= list.Size())
                    break;
                game.DataPack pack = (game.DataPack)list.ElementAt(index);
                game.Parts parts = pack.Get<game.Parts>();
                game.Car owner = pack.Get<game.Car>();
                // Owner headers get a filled banner and an underline but register no touch region,
                // so only part rows take taps here.
                if (owner != null)
                {
                    int left = wnd[9] + 5;
                    int right = wnd[7] - 5;
                    g.SetColor(Graphics.GetColorOfRGB(byte.MaxValue, (byte)200, (byte)100));
                    g.FillRect((float)left, (float)(rowY - 3), (float)(right - left), 16f);
                    g.SetColor(60, 100, 200);
                    g.DrawString(MyFormBase.LT("<0> のﾊﾟｰﾂ", (object)owner.name_), (float)(wnd[9] + 30), (float)(rowY - 1));
                    g.SetColor(153, 153, 153);
                    g.DrawLine((float)left, (float)(rowY + 13), (float)(right - 1), (float)(rowY + 13), 1f);
                }
                else
                {
                    int textX = x + 20;
                    int left = textX;
                    int right = wnd[7] - 10;
                    if (select_ == index)
                    {
                        g.SetColor(AppData.COLOR_SELECT_BG);
                        g.FillRect(left - 1, rowY - 1, right - left + 2, 14f);
                    }
                    // The touch value ORs 131072 with the row index, so the index and that flag
                    // bit stay apart as long as the index is below 131072.
                    GameView.AddTouch(g, GameView.Touchs.TYPE_11, left - 1, rowY - 1, right - left + 2, 14, 131072 | index);
                    // Selected rows use the selection colours; in compose selection a part whose
                    // HasLevel is false is greyed, and this overrides the selected colour too.
                    int color = select_ == index ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB((byte)30, (byte)30, (byte)30);
                    if (type_ == TYPE_COMPOSE_PARTS_SELECT && !parts.HasLevel())
                    {
                        color = Graphics.GetColorOfRGB(128, 128, 128);
                    }
                    if (parts == null)
                    {
                        g.SetColor(color);
                        g.DrawString(MyFormBase.LT("[パーツを外す]"), 120f, (float)rowY, 2);
                    }
                    else 
                    {
                        // A marker goes at the right edge when car_ reports the part as giving a
                        // bonus.
                        if (car_ != null && car_.IsPartsBonus(parts))
                        {
                            apdat_.resCom_.DrawSeb(g, (float)(wnd[7] - 8), (float)rowY, 77, 0);
                        }
                        apdat_.DrawIcon(g, x, rowY - 2, parts, true, true, 50);
                        g.SetColor(color);
                        // pageId 0 shows the name and the weight, and in equip mode the weight is
                        // pulled further left by TYPE_SPONSOR_PAY, used here only as an offset.
                        // pageId 1 shows the name only for type id 10, but always shows the
                        // weight, TYPE_GETITEM from the right edge.
                        if (pageId == 0)
                        {
                            g.DrawString(new DataPack(parts), textX, rowY, 0);
                            if (type_ == TYPE_EQUIP_PARTS)
                            {
                                g.DrawString(apdat_.GetWeight(parts.GetWeight(), 2), (float)(wnd[7] - TYPE_SPONSOR_PAY), (float)rowY, 4);
                            }
                            else 
                            {
                                g.DrawString(apdat_.GetWeight(parts.GetWeight(), 2), (float)(wnd[7] - 10), (float)rowY, 4);
                            }
                        }
                        else if (pageId == 1)
                        {
                            if (parts.GetPartsType().id_ == 10)
                            {
                                g.DrawString(new DataPack(parts), x + 20, rowY, 0);
                            }
                            textX = wnd[7] - TYPE_GETITEM;
                            g.DrawString(apdat_.GetWeight(parts.GetWeight(), 2), (float)textX, (float)rowY, 4);
                        }
                        // Parts found in ary3_ get an extra mark at the same right-edge spot as
                        // the bonus marker.
                        if (ary3_ != null && ary3_.Contains(parts))
                        {
                            apdat_.resCom_.DrawSeb(g, (float)(wnd[7] - 8), (float)rowY, TYPE_COMPOSE_PARTS_SELECT);
                        }
                    }
                    if (select_ == index)
                    {
                        // The cursor sprite sits 10 units left of the icon column, halfway down
                        // the row.
                        apdat_.resCom_.seb[1].Draw(g, (float)(x - 10), (float)(rowY + 6), apdat_.resCom_.img, -1);
                    }
                }
                rowY += 20;
            }
            // The detail area starts TYPE_LEVELUP above the window bottom, used only as an offset,
            // and its text begins 6 units below the ruled line.
            int lineY = wnd[8] - TYPE_LEVELUP;
            g.SetColor(AppData.COLOR_RULED_LINE);
            g.DrawLine((float)(wnd[9] + 2), (float)lineY, (float)(wnd[7] - 3), (float)lineY, 1f);
            int y = lineY + 6;
            game.Parts Parts = null;
            // The range check keeps ElementAt away from a negative or out-of-range select_; when
            // it fails, no detail is drawn and null is returned.
            if (0 <= select_ && select_ < list.Size())
            {
                game.DataPack pack = (game.DataPack)list.ElementAt(select_);
                Parts = pack.Get<game.Parts>();
                DrawPartsInfo(g, wnd[9] + 5, y, wnd[10] - 10, Parts, null, true, 10);
            }
            return Parts;
        }

        /// <summary>
        /// The branches are exclusive and checked in order: the compatibility flag 4 wins over the
        /// refill categories 6, 7 and 15, and these win over the sale-period line. Only the refill
        /// branches set max, so only they reach the number readout at the end.
        /// </summary>
        public void DrawItemInfo(global::kairo.unity.ui.Graphics g, int x, int y, int width, data.ItemData item)
        {
            int value = 0;
            int max = -1;
            data.ItemData unitItem = null;
            
            if (item.Check(4L))
            {
                g.PushFont(10);
                g.SetColor(60, 100, 200);
                g.DrawString(MyFormBase.LT("好相性"), (float)(x + 5), (float)y);
                int iconX = x + TYPE_TRAINING;
                int[][] compatibles = item.composeCompatible_;
                for (int index = 0; index < compatibles.Length; ++index)
                {
                    int[] compatible = compatibles[index];
                    // Each entry pairs a target with a flag. Only entries flagged 1 are shown, and
                    // target -1 means the car rather than a parts type.
                    if (compatible[1] == 1)
                    {
                        string str = string.Empty;
                        float scale = 0.875f;
                        // Icons are drawn at 0.875 scale and the cursor advances by the scaled
                        // width plus 2, which is (int)(19*0.875)+2 = 18 after the car icon and
                        // (int)(16*0.875)+2 = 16 after a parts-type icon. The label follows, then
                        // its width plus 5.
                        g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0.0f, 0.0f));
                        if (compatible[0] == -1)
                        {
                            str = MyFormBase.LT("車");
                            apdat_.resCom_.DrawSeb(g, (float)iconX, (float)y - 2.5f, 8, 20);
                            iconX += (int)(19f * scale) + 2;
                        }
                        else
                        {
                            str = apdat_.partsTypeData_[compatible[0]].name_;
                            apdat_.resCom_.DrawSeb(g, (float)iconX, (float)y - 2.5f, 8, apdat_.partsTypeData_[compatible[0]].icon_);
                            iconX += (int)(16f * scale) + 2;
                        }
                        g.PopMatrix();
                        g.SetColor(30, 30, 30);
                        g.DrawText(str, (float)iconX, (float)y, 30f, 0);
                        iconX += g.StringWidth(str) + 5;
                    }
                }
                g.PopFont();
            }
            else if (item.category_ == 6)
            {
                // The gauge previews the tank after use: the item adds data_[0][0] percent of the
                // maximum, limited through ClampMax by the room left. With a maximum of 200, 150
                // held and a value of 30, the raw share is 30*200/100 = 60 while the room is 50.
                int amount = AppData.ClampMax(item.data_[0][0] * apdat_.GetFuelMax() / 100, apdat_.GetFuelMax() - apdat_.GetFuel());
                int gaugeX = 135;
                // The gauge starts at the fixed x of 135 and stretches to 5 units inside the right
                // edge of the given area.
                int gaugeWidth = x + width - 5 - gaugeX;
                apdat_.DrawSebGauge(g, gaugeX, y - 2, gaugeWidth, 164, apdat_.GetFuel() + amount, apdat_.GetFuelMax(), 0, 3);
                value = apdat_.GetFuel() + amount;
                max = apdat_.GetFuelMax();
                // itemData_[3] supplies the unit used later to convert the numbers; the nitro and
                // grain branches use entries 4 and 5 the same way.
                unitItem = apdat_.itemData_[3];
            }
            else if (item.category_ == 7)
            {
                // Same preview as the fuel branch, applied to nitro and its maximum.
                int amount = AppData.ClampMax(item.data_[0][0] * apdat_.GetNitroMax() / 100, apdat_.GetNitroMax() - apdat_.GetNitro());
                int gaugeX = 135;
                int gaugeWidth = x + width - 5 - gaugeX;
                apdat_.DrawSebGauge(g, gaugeX, y - 2, gaugeWidth, 164, apdat_.GetNitro() + amount, apdat_.GetNitroMax(), 0, 4);
                value = apdat_.GetNitro() + amount;
                max = apdat_.GetNitroMax();
                unitItem = apdat_.itemData_[4];
            }
            else if (item.category_ == 15)
            {
                // Same preview again, for grain.
                int amount = AppData.ClampMax(item.data_[0][0] * apdat_.GetGrainMax() / 100, apdat_.GetGrainMax() - apdat_.GetGrain());
                int gaugeX = 135;
                int gaugeWidth = x + width - 5 - gaugeX;
                apdat_.DrawSebGauge(g, gaugeX, y - 2, gaugeWidth, 164, apdat_.GetGrain() + amount, apdat_.GetGrainMax(), 0, 5);
                value = apdat_.GetGrain() + amount;
                max = apdat_.GetGrainMax();
                unitItem = apdat_.itemData_[5];
            }
            else if (item.saleStartDate_ != -1L)
            {
                g.PushFont(10);
                // A set sale start date switches to showing the end date. GetCalendar's first
                // three values fill the <0>, <1> and <2> slots of the year-month-day text, passed
                // as tab-separated arguments.
                int[] date = apdat_.GetCalendar(item.saleLastDate_, false);
                g.SetColor(30, 30, 30);
                g.DrawString(MyFormBase.LT("販売期間:") + MyFormBase.LT("<0>年<1>月<2>日まで", date[0] + "\t" + date[1] + "\t" + date[2]), (float)(x + 5), (float)y);
                g.PopFont();
            }

            // max stays -1 unless a refill branch ran, so only refill items get the value/max
            // readout.
            if (max != -1)
            {
                // The scale fits "value/max" into 100 units: digits plus commas, counted twice,
                // plus one separator. For a max of 12345 that is 5 digits, 5 + (5-1)/3 = 6
                // characters and 6*2+1 = 13 glyphs, so the scale is 100 over 13 glyph widths,
                // limited through ClampMax by 1.
                int figures = main.Util.GetNumFigures(max);
                int withCommas = figures + (figures - 1) / 3;
                int charCount = withCommas * 2 + 1;
                float scale = AppData.ClampMax(100f / (charCount * apdat_.resCom_.seb[102].GetBoundingRect(0)[2]), 1f);
                if (unitItem != null)
                {
                    // Unit conversion happens after the scale is computed, so the width estimate
                    // uses the unconverted maximum.
                    value = (int)AppData.ChangeMeasurementSystem((long)value, unitItem.unit_);
                    max = (int)AppData.ChangeMeasurementSystem((long)max, unitItem.unit_);
                }
                g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0.0f, 0.0f));
                apdat_.DrawNumFuelMax(g, value, max, 125f, (float)(y + 1), item, 4);
                g.PopMatrix();
            }
        }
   

        /// <summary>
        /// Draws a part's type badge and its stats, and the explanation when asked. A given part
        /// replaces data with its own PartsData. With neither, the pushed font is popped before
        /// returning so the font stack stays balanced.
        /// </summary>
        public void DrawPartsInfo(global::kairo.unity.ui.Graphics g, int x, int y, int width, game.Parts parts, data.PartsData data = null, bool explain = false, int padding = 10)
        {
            g.PushFont(10);
            int left = x + 30 + 9;
            int right = x + width - 4;
            int[][] positions = SubForm.drawPartsInfo_pos;
            if (parts == null && data == null)
            {
                g.PopFont();
                return;
            }
            if (parts != null)
                data = parts.GetData();
            PartsTypeData partsType = data.GetPartsType();
            for (int index = 0; index < positions.Length; index++)
            {
                // Splits the span into three columns and shifts them right bit by bit: column 0
                // ends 3 later, column 1 starts 3 later and ends 6 later, and column 2 starts 6
                // later. Only the first two values, used as a column's start and end, are copied
                // into the shared static array.
                int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, padding, index, 3, true);
                if (index == 0)
                    evenlyDivisionArea[1] += 3;
                if (index == 1)
                {
                    evenlyDivisionArea[0] += 3;
                    evenlyDivisionArea[1] += 6;
                }
                if (index == 2)
                    evenlyDivisionArea[0] += 6;
                java.lang.JSystem.Arraycopy((object)evenlyDivisionArea, 0, (object)positions[index], 0, 2);
            }
            int labelX = x + 1 + 15;
            int labelY = y;
            g.SetColor(30, 150, 80);
            // The badge is a 32-unit green box at the left of the area, and the type name is drawn
            // in white into the same 32-unit width.
            g.FillRect((float)(labelX - 15 - 1), (float)labelY - (1f / 2f), 32f, 11f);
            g.SetColor(byte.MaxValue, byte.MaxValue, byte.MaxValue);
            g.DrawText(partsType.name_, (float)(labelX - 16), (float)labelY, 32f, 2);
            // DrawPartsSpeckInfo gets the same span and padding, so its refill of
            // drawPartsInfo_pos yields the same columns.
            this.DrawPartsSpeckInfo(g, left, y, right - left, parts, data, padding);
            if (explain)
            {
                g.SetColor(60, 100, 200);
                // The text comes from the part when there is one, otherwise from data.explain_; it
                // is placed at the pane's horizontal middle, 16 units below the stats.
                g.DrawString2((parts != null ? parts.GetExplain() : data.explain_), (float)(x + width / 2), (float)(y + 16), 2);
            }
            g.PopFont();
        }

        /// <summary>
        /// Draws up to three performance columns on one line, then the fuel cost at the right. When
        /// data is missing it is taken from parts, and with both null nothing is drawn.
        /// </summary>
        public void DrawPartsSpeckInfo(global::kairo.unity.ui.Graphics g, int x, int y, int width, game.Parts parts, data.PartsData data = null, int padding = 10)
        {
            if (parts == null && data == null)
                return;
            if (data == null)
                data = parts.GetData();
            int[][] performancePos = SubForm.drawPartsInfo_pos;
            for (int index = 0; index < performancePos.Length; ++index)
            {
                int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(x, x + width, padding, index, 3, true);
                if (index == 0)
                    evenlyDivisionArea[1] += 3;
                if (index == 1)
                {
                    evenlyDivisionArea[0] += 3;
                    evenlyDivisionArea[1] += 6;
                }
                if (index == 2)
                    evenlyDivisionArea[0] += 6;
                java.lang.JSystem.Arraycopy((object)evenlyDivisionArea, 0, (object)performancePos[index], 0, 2);
            }
            if (data.displayPerformances_.Length > 0)
            {
                int rowY = y;
                for (int index = 0; index < data.displayPerformances_.Length; ++index)
                {
                    // Columns are filled in displayPerformances_ order, and a false return, which
                    // comes when a grip stat is drawn as icons, ends the loop.
                    if (!this.DrawPartsPerfomanceInfo(g, performancePos[index][0], rowY, performancePos[index][1] - performancePos[index][0], data.displayPerformances_[index], parts, data, padding))
                        break;
                }
            }
            // A 2-wide divider sits TYPE_TUNE_MACHINE_LIST left of the third column's end, used
            // only as an offset. The fuel cost is right-aligned at that end, converted to the unit
            // of itemData_[3] and comma-grouped.
            g.SetColor(AppData.COLOR_LINE);
            g.FillRect((float)(performancePos[2][1] - TYPE_TUNE_MACHINE_LIST), (float)y, 2f, 10f);
            // A part is asked for its cost with argument -1, while bare data is asked with
            // argument 1.
            int speck = parts != null ? parts.GetFuelCost(-1) : data.GetFuelCost(1);
            g.SetColor(30, 30, 30);
            g.DrawString(Comma(AppData.ChangeMeasurementSystem((long)speck, apdat_.itemData_[3].unit_)), (float)performancePos[2][1], (float)y, 4);
        }

        /// <summary>
        /// Draws one label and value pair and returns true. For grip ids 12 to 15, on data with at
        /// least three performances, it passes the work to DrawPartsGrip and returns false instead.
        /// </summary>
        public bool DrawPartsPerfomanceInfo(kairo.unity.ui.Graphics g, int x, int y, int width, int index, game.Parts parts, data.PartsData data = null, int padding = 10)
        {
            int rowY = y;
            if (data == null)
                data = parts.GetData();
            int performance = data.performance_[index][0];
            if (data.performance_.Length >= 3 && (performance == 12 || performance == 13 || performance == 15 || performance == 14))
            {
                // The icons are placed 2 units right of the column's end with anchor 4, which
                // DrawPartsGrip reads as right alignment, so the icon row ends there.
                DrawPartsGrip(g, x + width + 2, y - 1, parts, 0, 4, 6f/7f);
                return false;
            }
            g.SetColor(60, 100, 200);
            g.DrawString(global::data.PartsData.PERNAMES[performance], (float)x, (float)rowY);
            g.SetColor(30, 30, 30);
            int value = 0;
            if (parts != null)
                value = parts.GetPerformance(performance);
            else
                value = data.GetPerformance(performance);
            // Compares two booleans. The value turns red when parameter 5 of the performance is 1
            // and the value is negative, or when that parameter is not 1 and the value is zero or
            // more.
            if (global::data.PartsData.GetPerformanceParam(performance, 5) == 1 == value < 0)
                g.SetColor(byte.MaxValue, (byte)0, (byte)0);
            // The value text is right-aligned at the column's end, taken from the part when
            // present so that the part's own figures are shown.
            if (parts != null)
                g.DrawString(parts.GetPerformanceText(performance), (float)(x + width), (float)rowY, 4);
            else
                g.DrawString(data.GetPerformanceText(performance), (float)(x + width), (float)rowY, 4);
            return true;
        }

        /// <summary>
        /// Draws one icon per grip stat, with marks for strength and sign. It counts the grip
        /// entries, then reads them as a run starting at the first one, so they need to sit
        /// together in performance_.
        /// </summary>
        public void DrawPartsGrip(kairo.unity.ui.Graphics g, int x, int y, game.Parts parts, int margin = 0, int anchor = 0, float scale = 0.8571429f)
        {
            data.PartsData data = parts.GetData();
            int gripCount = 0;
            int firstIndex = -1;
            for (int index = 0; index < data.performance_.Length; ++index)
            {
                int performanceId = data.performance_[index][0];
                if (performanceId == 12 || performanceId == 13 || performanceId == 15 || performanceId == 14)
                {
                    ++gripCount;
                    if (firstIndex == -1)
                        firstIndex = index;
                }
            }
            // The added 0.1 keeps float rounding just under a whole number from truncating one
            // lower; with the default scale 14 * 0.8571429 gives an icon size of 12.
            int iconSize = (int)(14f * scale + 0.1f);
            int step = iconSize + margin;
            for (int gripIndex = 0; gripIndex < gripCount; ++gripIndex)
            {
                int perfIndex = firstIndex + gripIndex;
                int performanceId = data.performance_[perfIndex][0];
                int iconIndex = performanceId - 12;
                int performance = 0;
                if (parts != null)
                    performance = parts.GetPerformance(data.performance_[perfIndex][0]);
                else
                    performance = data.GetPerformance(data.performance_[perfIndex][0]);
                int startX = x;
                // With anchor bit 4, the row shifts left so the last icon ends at x. For two icons
                // with margin 0, startX = x - 12 - 12, so the icons sit at x-24 and x-12.
                if (kairo.unity.util.BitUtil.Check(anchor, 4))
                    startX = startX - iconSize - (gripCount - 1) * step;
                int iconX = startX + gripIndex * step;
                int iconY = y;
                g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0.0f, 0.0f));
                // iconIndex = id - 12 maps ids 12 to 15 onto frames 0 to 3.
                apdat_.resCom_.DrawSeb(g, (float)iconX, (float)iconY, TYPE_ANALYSIS_GROUP, iconIndex);
                g.PopMatrix();
                // loopCounter_/10%2 toggles between 0 and 1 every 10 ticks. It is applied after
                // the icon is drawn, so only the marks bob: down for negative values, up
                // otherwise.
                if (performance < 0)
                    iconY += loopCounter_ / 10 % 2;
                else
                    iconY -= loopCounter_ / 10 % 2;
                // One mark per started 10 points, so 25 gives (25+9)/10 = 3 marks and 0 gives
                // none. Marks are 4 apart around iconX + 9.5; with a 12-unit icon and three marks
                // the offsets are -4, 0 and 4. Positive values use frame 0 and all others frame 1.
                int markCount = (Math.Abs(performance) + 9) / 10;
                for (int markIndex = 0; markIndex < markCount; ++markIndex)
                    apdat_.resCom_.DrawSebAnchor(g, (float)((double)iconX + 9.5 + (double)((iconSize - 12) / 2 - (markCount - 1) * 4 / 2 + markIndex * 4)), (float)(iconY + 1 + (iconSize - 12) / 2), TYPE_RACE_READY_RETRY, performance > 0 ? 0 : 1, 4);
            }
        }

        /// <summary>
        /// Same four-column layout as DrawCarInfo, with the specs read from the kit's car.
        /// </summary>
        public void DrawCarKitInfo(global::kairo.unity.ui.Graphics g, int x, int y, int width, game.CarKit kit, int padding = 5)
        {
            g.PushFont(10);
            int left = x;
            int right = x + width;
            int[] array = {
                0,
                1,
                2,
                3
            };
            // Specs 0 to 3 each get an equal slice. The name sits at the slice start and the value
            // is right-aligned at its end with anchor 4, and GetSpeck is called with both flags
            // true.
            for (int index = 0; index < array.Length; index++)
            {
                int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, padding, index, array.Length, true);
                int speck = array[index];
                g.SetColor(60, 100, 200);
                g.DrawString(global::data.CarData.SPECKNAMES2[speck], (float)evenlyDivisionArea[0], (float)y);
                g.SetColor(30, 30, 30);
                g.DrawString((long)kit.GetCar().GetSpeck(speck, true, true), (float)evenlyDivisionArea[1], (float)y, 4);
            }
            g.PopFont();
        }

        /// <summary>
        /// Draws the names and values of specs 0 to 3 for the car in four equal columns on one
        /// line.
        /// </summary>
        public void DrawCarInfo(global::kairo.unity.ui.Graphics g, int x, int y, int width, game.Car car, int padding = 5)
        {
            g.PushFont(10);
            int left = x;
            int right = x + width;
            int[] array = {
                0,
                1,
                2,
                3
            };
            for (int index = 0; index < array.Length; index++)
            {
                int[] evenlyDivisionArea = apdat_.GetEvenlyDivisionArea(left, right, padding, index, array.Length, true);
                int speck = array[index];
                g.SetColor(60, 100, 200);
                g.DrawString(global::data.CarData.SPECKNAMES2[speck], (float)evenlyDivisionArea[0], (float)y);
                g.SetColor(30, 30, 30);
                g.DrawString((long)car.GetSpeck(speck, true, true), (float)evenlyDivisionArea[1], (float)y, 4);
            }
            g.PopFont();
        }

        /// <summary>
        /// Handles key input for the parts list and returns the part under select_, or null.
        /// </summary>
        private game.Parts ControlPartsTable()
        {
            int page = page_;
            // The two page keys step page_ with wraparound; with 4 pages, going back from 0 gives
            // (0-1+4)%4 = 3.
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
                page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
                page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
            // A page change resets scrolling, and select_ starts at 1 instead of 0 when value4_ is
            // 1.
            if (page != page_)
            {
                scrollValue_ = 0;
                select_ = 0;
                if (value4_ == 1)
                    select_ = 1;
            }
            object[] entry = (object[])ary1_.ElementAt(page_);
            Vector rows = (Vector)entry[1];
            Parts Parts = null;
            int step = 0;
            if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP))
                step = -1;
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN))
                step = 1;
            // Moves select_ one row with wraparound and keeps going past rows whose type_ is not
            // 1, for at most one full cycle, so a page with no such row ends where it began. Rows
            // [non-part, part, part] with select_ 1 and step -1 pass 0 and stop at 2.
            if (step != 0)
            {
                for (int index = 0; index < rows.Size(); ++index)
                {
                    select_ = (select_ + step + rows.Size()) % rows.Size();
                    DataPack pack = (DataPack)rows.ElementAt(select_);
                    if (pack.type_ == 1)
                        break;
                }
                ScrollUpdatePartstable();
            }
            // On an empty page select_ is not below the size, so the check keeps ElementAt from
            // being called and null is returned.
            if (select_ < rows.Size())
            {
                DataPack pack = (DataPack)rows.ElementAt(select_);
                Parts = pack.Get<game.Parts>();
            }
            return Parts;
        }

        /// <summary>
        /// Keeps scrollValue_ in line with select_ for five visible rows. If that leaves the view
        /// starting at row 1 while row 1 is selected and row 0 is a type 3 pack, it scrolls back to
        /// 0 so the leading row stays visible above the selection.
        /// </summary>
        private void ScrollUpdatePartstable()
        {
            object[] entry = (object[])ary1_.ElementAt(page_);
            Vector rows = (Vector)entry[1];
            ScrollUpdate(rows.Size(), 5);
            if (scrollValue_ != 1 || select_ != 1 || ((DataPack)rows.FirstElement()).type_ != 3)
                return;
            scrollValue_ = 0;
        }

        /// <summary>
        /// Each input entry is an object[] holding a Parts and, optionally, its owning Car. The
        /// result lists {JInteger type id, Vector of DataPack rows} pages: first the all-parts page
        /// with id -1, which is always added, then one page per parts type that has entries.
        /// </summary>
        private Vector GetPartsTable(Vector partsList, bool remove)
        {
            int[] typeIds = new int[apdat_.partsTypeData_.Length];
            for (int index = 0; index < typeIds.Length; ++index)
            {
                typeIds[index] = index;
            }
            Vector pages = new Vector();
            for (int typeIndex = -1; typeIndex < typeIds.Length; ++typeIndex)
            {
                Vector matched = new Vector();
                for (int index = 0; index < partsList.Size(); ++index)
                {
                    object[] entry = (object[])partsList.ElementAt(index);
                    if (typeIndex == -1 || ((game.Parts)entry[0]).GetPartsType().id_ == typeIds[typeIndex])
                        matched.AddElement((object)entry);
                }
                if (typeIndex == -1 || matched.Size() > 0)
                {
                    // Groups keep owners in first-seen order. The null-owner group, for parts on
                    // no car, always comes first, because owners is seeded with null before the
                    // loop.
                    Vector owners = new Vector();
                    Vector groups = new Vector();
                    owners.AddElement((object)null);
                    groups.AddElement((object)new Vector());
                    for (int index = 0; index < matched.Size(); ++index)
                    {
                        object[] entry = (object[])matched.ElementAt(index);
                        game.Parts parts = (game.Parts)entry[0];
                        game.Car owner = (game.Car)(1 < entry.Length ? entry[1] : (object)null);
                        int groupIndex = owners.IndexOf((object)owner);
                        if (groupIndex == -1)
                        {
                            owners.AddElement((object)owner);
                            groups.AddElement((object)new Vector());
                            groupIndex = owners.Size() - 1;
                        }
                        Vector group = (Vector)groups.ElementAt(groupIndex);
                        group.AddElement((object)parts);
                    }
                    Vector rows = new Vector();
                    for (int groupIndex = 0; groupIndex < owners.Size(); ++groupIndex)
                    {
                        game.Car owner = (game.Car)owners.ElementAt(groupIndex);
                        Vector group = (Vector)groups.ElementAt(groupIndex);
                        // Empty groups are skipped; only the seeded null group can be empty. Each
                        // owner group is preceded by a header row holding the car.
                        if (group.Size() != 0)
                        {
                            if (owner != null)
                                rows.AddElement((object)new DataPack(owner));
                            for (int index = 0; index < group.Size(); ++index)
                            {
                                game.Parts parts = (game.Parts)group.ElementAt(index);
                                rows.AddElement((object)new DataPack(parts));
                            }
                        }
                    }
                    pages.AddElement((object)new object[2]
                    {
                        (object) new java.lang.JInteger(typeIndex == -1 ? -1 : typeIds[typeIndex]),
                        (object) rows
                    });
                }
            }
            // With exactly two pages the single type page repeats the all page, so it is dropped;
            // an empty input keeps only the all page.
            if (pages.Size() == 2)
                pages.RemoveElementAt(1);
            return pages;
        }

        /// <summary>
        /// Every DrawSelect overload shows the cursor only while thState_ is 0; this one uses
        /// anchor 0 and margin 1.
        /// </summary>
        public int[] DrawSelect(kairo.unity.ui.Graphics g, string str, int x, int y, bool active, bool cursor)
        {
            return this.DrawSelect(g, str, x, y, 0, active, 1, this.thState_ == 0 && cursor);
        }

        /// <summary>
        /// Same as the first, but with a caller-chosen anchor and still margin 1.
        /// </summary>
        public int[] DrawSelect(kairo.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
        {
            return this.DrawSelect(g, str, x, y, anchor, active, 1, this.thState_ == 0 && cursor);
        }

        public int[] DrawSelect(kairo.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
        {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, this.thState_ == 0 && cursor, (MyFormBase)this, loopCounter_);
        }

        public int[] DrawSelect(kairo.unity.ui.Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor, int color)
        {
            return apdat_.DrawSelect(g, str, x, y, anchor, active, margin, this.thState_ == 0 && cursor, (MyFormBase)this, loopCounter_, color);
        }

        /// <summary>
        /// Takes an explicit width w and forwards it to the width-taking form of apdat_.DrawSelect.
        /// </summary>
        public int[] DrawSelect(kairo.unity.ui.Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
        {
            return apdat_.DrawSelect(g, str, x, y, w, anchor, active, this.thState_ == 0 && cursor, (MyFormBase)this, loopCounter_);
        }

        /// <summary>
        /// Sorts packs into tabs. Items (type_ 4) go into 20 slots by category, parts (type_ 1) by
        /// their PartsData type, and type_ 9 into the first extra slot; any other type shows only
        /// on the all tab. Ids carry the kind: -1 for all, 0 to 19 for item categories, 200 up for
        /// extras and 100 up for parts types, added in that order.
        /// </summary>
        private List<DataTable> MakeDataTable(List<DataPack> dataList)
        {
            List<DataPack>[] itemLists = new List<DataPack>[20];
            List<DataPack>[] partsLists = new List<DataPack>[apdat_.partsTypeData_.Length];
            List<DataPack>[] otherLists = new List<DataPack>[10];
            for (int index = 0; index < itemLists.Length; ++index)
                itemLists[index] = new List<DataPack>();
            for (int index = 0; index < partsLists.Length; ++index)
                partsLists[index] = new List<DataPack>();
            for (int index = 0; index < otherLists.Length; ++index)
                otherLists[index] = new List<DataPack>();
            foreach (DataPack pack in dataList)
            {
                if (pack.type_ == 4)
                {
                    data.ItemData item = pack.Get<data.ItemData>();
                    itemLists[item.category_].Add(pack);
                }
                else if (pack.type_ == 1)
                {
                    game.Parts parts = pack.Get<game.Parts>();
                    partsLists[parts.GetData().type_].Add(pack);
                }
                else if (pack.type_ == 9)
                    otherLists[0].Add(pack);
            }
            List<DataTable> tables = new List<DataTable>();
            tables.Add(new DataTable(-1, dataList.ToArray()));
            for (int id = 0; id < itemLists.Length; ++id)
            {
                if (itemLists[id].Count > 0)
                    tables.Add(new DataTable(id, itemLists[id].ToArray()));
            }
            for (int index = 0; index < otherLists.Length; ++index)
            {
                if (otherLists[index].Count > 0)
                    tables.Add(new DataTable(200 + index, otherLists[index].ToArray()));
            }
            for (int id = 0; id < partsLists.Length; ++id)
            {
                if (partsLists[id].Count > 0)
                    tables.Add(new DataTable(100 + id, partsLists[id].ToArray()));
            }
            // As in GetPartsTable, a single category next to the all tab would repeat it, so it is
            // removed.
            if (tables.Count == 2)
                tables.RemoveAt(tables.Count - 1);
            return tables;
        }

        /// <summary>
        /// Builds the tab strip with one entry per dataTable_ element. The renderer turns each Id
        /// back into its kind and reads page_ and frame2_ on every draw, so those fields drive the
        /// highlight and the bounce.
        /// </summary>
        private void MakeDataTableSwipe()
        {
            this.swipeBox_ = new SwipeBox();
            this.swipeBox_.Init(32, 16, this.dataTable_.Count, 4, true);
            this.swipeBox_.singleTouch_ = true;
            this.swipeBox_.focusLight_ = false;
            this.swipeBox_.focusScale_ = false;
            this.swipeBox_.SetSpace(0, 30, 0, 0);
            this.swipeBox_.SetItemSpace(0, 30, 0, 0);
            this.swipeBox_.SetRender((SwipeBox.ItemRender)((g, x, y, width, height, item) =>
            {
                int baseX = x + item.Width / 2 - 8;
                int baseY = y + item.Height / 2 - 8;
                bool selected = item.Index == this.page_;
                if (selected)
                    apdat_.resCom_.DrawSebAnchor(g, baseX + 8, baseY - 2, 112, selected ? 1 : 0, 2);
                int iconX = baseX;
                int iconY = baseY;
                if (selected)
                {
                    // When frame2_ is 1 the selected icon is raised by 2, and when it is 2 by 1,
                    // which gives a short bounce.
                    if (this.frame2_ == 1)
                        iconY -= 2;
                    if (this.frame2_ == 2)
                        --iconY;
                }
                DataTable dataTable = this.dataTable_[item.Index];
                // -1 has to be handled first: C# gives -1/100 = 0 and -1%100 = -1, so it would
                // otherwise index CATEGORYICONS at -1.
                if (dataTable.Id == -1)
                {
                    g.PushFont(10);
                    g.SetColor(byte.MaxValue, byte.MaxValue, byte.MaxValue);
                    g.DrawStringBold("ALL", iconX + 8, iconY + 8, Graphics.GetColorOfRGB((byte)200, (byte)100, (byte)60), 34);
                    g.PopFont();
                }
                else
                {
                    // Id 205 splits into kind 2 and id 5, 107 into kind 1 and parts type 7, and 13
                    // into kind 0 and item category 13, which also gets a small "use" label.
                    int kind = dataTable.Id / 100;
                    int id = dataTable.Id % 100;
                    if (kind == 0)
                    {
                        int icon = data.ItemData.CATEGORYICONS[id];
                        apdat_.resCom_.DrawSeb(g, (float)(iconX + 1), (float)(iconY + 1), 8, icon);
                        if (id == 13)
                        {
                            g.PushFont(8);
                            g.SetColor(byte.MaxValue, byte.MaxValue, byte.MaxValue);
                            g.DrawStringBold("use", iconX + 6, iconY + 15, Graphics.GetColorOfRGB((byte)60, (byte)200, (byte)100), SubForm.TYPE_DUMMY1);
                            g.PopFont();
                        }
                    }
                    else if (kind == 1)
                    {
                        int icon = this.apdat_.partsTypeData_[id].icon_;
                        this.apdat_.resCom_.DrawSeb(g, (float)iconX, (float)iconY, 8, icon);
                    }
                    else if (kind == 2 && id == 0)
                        this.apdat_.resCom_.DrawSeb(g, (float)(iconX + 1), (float)(iconY + 1), 8, 20);
                    else if (kind == 2 && id == 1)
                        this.apdat_.resCom_.DrawSeb(g, (float)(iconX + 1), (float)(iconY + 1), 8, 64);
                }
                // The badge counts entries: a num_ of -1 counts as one and other values add their
                // amount, so nums -1, 3 and 2 give 6. It is drawn at 0.67 scale at the item's
                // bottom-right corner.
                int count = 0;
                for (int index = 0; index < dataTable.List.Count; ++index)
                {
                    if (dataTable.List[index].num_ == -1)
                        ++count;
                    else
                        count += dataTable.List[index].num_;
                }
                g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.67f, 0.67f, 0.0f, 0.0f));
                this.apdat_.DrawNumImage(g, 23, (long)count, (float)(item.x_ + item.Width - 2), (float)(item.y_ + item.Height - 1), 0, SubForm.TYPE_DEVELOPED_PARTS);
                g.PopMatrix();
            }));
        }

        #endregion
    }
}
