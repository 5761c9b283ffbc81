/*
 * Rolls random rewards and provides shared helpers on the central data object. The pickers draw
 * parts, egg, book, seed and cash items, or scale money, point and medal amounts, all from
 * GetTeamValue. GetRandomItem routes a negative random id to one of these pickers, and
 * MakeRandomItem wraps the result as a DataPack carrying a quantity. Tutorial touch guides live in
 * touchGuide_ rows: SetTouchGuide and ClearTouchGuide change them, and UodateTouchGuideVisibility
 * re-ranks them so at most one is shown. UpdateRankOrTechnology walks cars, parts and items
 * through steps kept in save_.ints[59] and [60], while the remaining methods compute training
 * gains and skill bonuses and draw gauges, tanks, bubbles and money.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Collections.Generic;
using kairo.unity;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.util;
using form;
using data;
using game;
using system;
namespace main
{
    public partial class AppData : SaveRecorder
    {

        #region RANDOM

        /// <summary>
        /// Picks a part in two stages. First it picks a part type, where each type gets weight 100
        /// if it holds at least one eligible part. Then it picks uniformly among that type's
        /// eligible parts. An eligible part has a non-zero state_ on normal rolls, or has
        /// isLottery_ set when lottery is true. A partsType other than -1 limits the roll to that
        /// one type index.
        /// </summary>
        public PartsData RandomChoiceParts(int partsType = -1, bool lottery = false, bool premium = false)
        {
            int[] rates = new int[partsTypeData_.Length];
            for (int i = 0; i < rates.Length; i++)
            {
                PartsTypeData ptd = partsTypeData_[i];
                // Types with no data, or other than the requested type, keep rate 0 and can never
                // be chosen.
                if (ptd == null || (partsType != -1 && partsType != i))
                {
                    continue;
                }
                for (int j = 0; j < partsDataTable_[i].Length; j++)
                {
                    PartsData pd = partsDataTable_[i][j];
                    if (pd == null || ((lottery == false && pd.state_ == 0) || (lottery == true && pd.isLottery_ == false)))
                    {
                        continue;
                    }
                    // One eligible part is enough to give the type its weight, so the inner scan
                    // stops at the first one.
                    rates[i] = 100;
                    break;
                }
            }
            // A result of -1 from Util.RandomChoice means no type is left to pick, which ends the
            // loop and returns null.
            while (true)
            {
                int id = Util.RandomChoice(rates);
                if (id == -1)
                {
                    break;
                }
                List<PartsData> pdList = new List<PartsData>();
                for (int i = 0; i < partsDataTable_[id].Length; i++)
                {
                    PartsData pd = partsDataTable_[id][i];
                    if (pd == null || ((lottery == false && pd.state_ == 0) || (lottery == true && pd.isLottery_ == false)))
                    {
                        continue;
                    }
                    pdList.Add(pd);
                }
                if (pdList.Count > 0)
                {
                    return pdList[Util.Random(pdList.Count)];
                }
                // A type that turned up no parts is zeroed so later passes cannot pick it again;
                // each pass either returns or zeroes one type, so the loop ends after at most one
                // pass per type.
                rates[id] = 0;
            }
            return null;
        }

        /// <summary>
        /// The point reward is 10 plus 5 per team value, then a random extra of up to bonus percent
        /// plus a small random amount. With team value 4 the base is 30. A bonus of 0 or less
        /// returns the bare base.
        /// </summary>
        public int RandomChoicePoint(int bonus = 50)
        {
            int value = 10 + GetTeamValue() * 5;
            if (bonus > 0)
            {
                value += value * Util.Random(bonus) / 100 + Util.Random(3);
            }
            return value;
        }

        /// <summary>
        /// The medal count is 2 plus team value, raised by up to bonus percent and a small extra.
        /// With team value 3 the base is 5, and 5 * roll / 100 stays 0 until the roll reaches 20,
        /// so small bases grow mostly through the Util.Random(2) extra.
        /// </summary>
        public int RandomChoiceMedal(int bonus = 50)
        {
            int value = 2 + GetTeamValue();
            if (bonus > 0)
            {
                value += (value * Util.Random(bonus) / 100) + Util.Random(2);
            }
            return value;
        }

        /// <summary>
        /// Draws uniformly from items that are lottery items and pass Check(32L).
        /// </summary>
        public ItemData RandomChoiceSeed(bool lottery = false, bool premium = false)
        {
            List<ItemData> itemList = new List<ItemData>();
            foreach (ItemData item in itemData_)
            {
                if (item != null && item.isLottery_ == true && item.Check(32L))
                {
                    itemList.Add(item);
                }
            }
            int index = Util.Random(itemList.Count);
            return itemList[index];
        }

        /// <summary>
        /// Chooses an egg item, one passing Check(16L), whose GetValue is at most the target point,
        /// favouring items near the target. The weak flag lowers the target to 60 to 100 percent of
        /// team value, never below 1; with team value 5 it becomes 3, 4 or 5.
        /// </summary>
        public ItemData RandomChoiceEgg(bool lottery = false, bool premium = false, bool weak = false)
        {
            int point = GetTeamValue();
            int rank = 0;
            if (premium)
            {
                rank = point = ClampMax(point + 1, GetTeamValue());
            }
            if (weak)
            {
                point = ClampMin(point * (60 + Util.Random(41)) / 100, 1);
            }
            int max = 0;
            int count = 0;
            List<int[]> itemList = new List<int[]>();
            // Items above the target are left out. If nothing qualifies, every second retry raises
            // the target by one, so the loop repeats until the target reaches the cheapest flagged
            // item.
            while (itemList.Count <= 0)
            {
                foreach (ItemData item in itemData_)
                {
                    if (item == null || item.Check(16L) == false)
                    {
                        continue;
                    }
                    int itemPoint = item.GetValue();
                    if (point < itemPoint)
                    {
                        continue;
                    }
                    int dif = point - itemPoint;
                    // The weight is Graph.Easing called with 100, 0, 4 and the gap dif, so it
                    // depends only on how far the item's value lies below the target.
                    int rate = Graph.Easing(100, 0, 4, dif, 0);
                    itemList.Add(new int[] { item.id_, rate });
                    max += rate;
                }
                if (itemList.Count <= 0)
                {
                    if (count % 2 == 0)
                    {
                        point++;
                    }
                    else
                    {
                        rank--;
                    }
                    count++;
                }
            }
            // This is a roulette pick: a random number below the weight total is matched against
            // running sums. For example, weights 100 and 50 give the first item rolls 0 to 99 and
            // the second rolls 100 to 149.
            int random = Util.Random(max);
            max = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                max += itemList[i][1];
                if (random < max)
                {
                    return itemData_[itemList[i][0]];
                }
            }
            // Reached only when no running sum exceeds the roll; the first egg-flagged item is
            // returned instead.
            foreach (ItemData item in itemData_)
            {
                if (item == null || item.Check(16L) == false)
                {
                    continue;
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Uses the same target, weak scaling, retry and weighted pick as RandomChoiceEgg, but the
        /// candidates are items passing Check(64L).
        /// </summary>
        public ItemData RandomChoiceBook(bool lottery = false, bool premium = false, bool weak = false)
        {
            int point = GetTeamValue();
            int rank = 0;
            if (premium)
            {
                rank = point = ClampMax(point + 1, GetTeamValue());
            }
            if (weak)
            {
                point = ClampMin(point * (60 + Util.Random(41)) / 100, 1);
            }
            int max = 0;
            int count = 0;
            List<int[]> itemList = new List<int[]>();
            while (itemList.Count <= 0)
            {
                foreach (ItemData item in itemData_)
                {
                    if (item == null || item.Check(64L) == false)
                    {
                        continue;
                    }
                    int itemPoint = item.GetValue();
                    if (point < itemPoint)
                    {
                        continue;
                    }
                    int dif = point - itemPoint;
                    int rate = Graph.Easing(100, 0, 4, dif, 0);
                    itemList.Add(new int[] { item.id_, rate });
                    max += rate;
                }
                if (itemList.Count <= 0)
                {
                    if (count % 2 == 0)
                    {
                        point++;
                    }
                    else
                    {
                        rank--;
                    }
                    count++;
                }
            }
            int random = Util.Random(max);
            max = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                max += itemList[i][1];
                if (random < max)
                {
                    return itemData_[itemList[i][0]];
                }
            }
            foreach (ItemData item in itemData_)
            {
                if (item == null || item.Check(64L) == false)
                {
                    continue;
                }
                return item;
            }
            return null;
        }

        /// <summary>
        /// Money reward with diminishing growth: 1500 plus 2500 per team value, then the part above
        /// 5000 is halved, and the part above 20000 is halved again. Team value 3 gives 9000, which
        /// becomes 7000. Team value 10 gives 26500, which becomes 15750 and stays under the second
        /// threshold.
        /// </summary>
        public long RandomChoiceMoney(int bouns = 50)
        {
            long value = 1500 + GetTeamValue() * 2500;
            if (value > 5000L)
            {
                value = 5000L + (value - 5000L) / 2L;
            }
            if (value > 20000L)
            {
                value = 20000L + (value - 20000L) / 2L;
            }
            // Adds up to bouns percent at random; the final division and multiplication then drop
            // the ones digit, so 7345 becomes 7340.
            if (bouns > 0)
            {
                value += value * Util.Random(bouns) / 100L;
            }
            return value / 10L * 10L; //10Gの桁で丸める
        }

        /// <summary>
        /// Cash item roll: same target, retry and weighted pick as the egg roll, over items passing
        /// Check(8L). The result is returned as a pair of item id and quantity 1, which
        /// GetRandomItem reads as index and option.
        /// </summary>
        public int[] RandomChoiceCashItem(bool weak = false)
        {
            int point = GetTeamValue();
            int rank = 0;
            if (weak)
            {
                point = ClampMin(point * (60 + Util.Random(41)) / 100, 1);
            }
            int max = 0;
            int count = 0;
            List<int[]> itemList = new List<int[]>();
            while (itemList.Count <= 0)
            {
                foreach (ItemData item in itemData_)
                {
                    if (item == null || item.Check(8L) == false)
                    {
                        continue;
                    }
                    int itemPoint = item.GetValue();
                    if (point < itemPoint)
                    {
                        continue;
                    }
                    int dif = point - itemPoint;
                    int rate = Graph.Easing(100, 0, 4, dif, 0);
                    itemList.Add(new int[] { item.id_, rate });
                    max += rate;
                }
                if (itemList.Count <= 0)
                {
                    if (count % 2 == 0)
                    {
                        point++;
                    }
                    else
                    {
                        rank--;
                    }
                    count++;
                }
            }
            int random = Util.Random(max);
            max = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                max += itemList[i][1];
                if (random < max)
                {
                    return new int[] { itemList[i][0], 1 };
                }
            }
            foreach (ItemData item in itemData_)
            {
                if (item == null || item.Check(8L) == false)
                {
                    continue;
                }
                return new int[] { item.id_, 1 };
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Counts entries of type_ 1, and how many of those have at least one championship, and
        /// hands both counts to Graph.Easing with 0 and 10. Every reward roll above scales from
        /// this number.
        /// </summary>
        public int GetTeamValue()
        {
            int chanceNum = 0;
            int championNum = 0;
            for (int i = 0; i < entryData_.Length; i++)
            {
                if (entryData_[i] != null && entryData_[i].type_ == 1)
                {
                    chanceNum++;
                    if (entryData_[i].championCount_ > 0)
                    {
                        championNum++;
                    }
                }
            }
            return Graph.Easing(0, 10, chanceNum, championNum, 0);
        }

        #region RESULT

        /// <summary>
        /// Turns a random id into a concrete reward pack, allowing up to 10 rolls. A roll is
        /// discarded if it returns nothing, or if it returns a rare item or part while rare is
        /// false. Parts come back as a new Parts with a random grade.
        /// </summary>
        public DataPack MakeRandomItem(int randomId, int num, bool rare)
        {
            if (ItemData.IsRandomId(randomId) == false)
            {
                return null;
            }
            // A zero or negative count is treated as one.
            if (num <= 0)
            {
                num = 1;
            }
            for (int i = 0; i < 10; i++)
            {
                DataPack dp = GetRandomItem(randomId);
                if (dp == null || dp.data_ == null)
                {
                    continue;
                }
                // The rolled pack's first option holds its amount, multiplied by num and kept at
                // least 1. For example, a point roll of 30 with num 2 gives 60.
                int opt = ClampMin(num * dp.opt_[0], 1);
                if (dp.type_ == 4)
                {
                    if (dp.Get<ItemData>().rare_ > 0 && rare == false)
                    {
                        continue;
                    }
                }
                else if (dp.type_ == 0)
                {
                    if (dp.Get<PartsData>().rare_ > 0 && rare == false)
                    {
                        continue;
                    }
                    Parts ps = new Parts(dp.Get<PartsData>(), null);
                    ps.SetRandomGrade(0);
                    dp = new DataPack(ps);
                }
                dp.SetOption(opt);
                return dp;
            }
            // After 10 discarded rolls, falls back to a uniform pick among items passing
            // Check(32L), with num as the quantity.
            java.util.Vector itemList = new java.util.Vector();
            for (int i = 0; i < itemData_.Length; i++)
            {
                if (itemData_[i] == null)
                {
                    continue;
                }
                if (itemData_[i].Check(32L))
                {
                    ((java.util.Vector<object>)itemList).AddElement(itemData_[i]);
                }
            }
            ItemData item = (ItemData)((java.util.Vector<object>)itemList).ElementAt(Util.Random(((java.util.Vector<object>)itemList).Size()));
            return new DataPack(item).SetOption(num);
        }

        /// <summary>
        /// Maps a negative random id to one reward category and returns a DataPack whose option is
        /// the amount. Ids with no branch, and categories that find nothing, give null.
        /// </summary>
        private DataPack GetRandomItem(int randomId)
        {
            //ランダムを実行
            if (randomId == -10)                               //全て
            {
                // -10 picks a category from a 0 to 99 roll. Rolls 0 to 49 pick the general item
                // branch (-2). The next bands of 10 pick -3, -5, -9, -4 and -7 in that order,
                // which together cover all 100 values. Money (-6) and medal (-8) are reached only
                // when asked for directly.
                randomId = -1;
                while (randomId == -1)
                {
                    int tmp = Util.Random(100);
                    int val = 0;
                    if (tmp < (val += 50))
                    {
                        randomId = -2;
                    }
                    else if (tmp < (val += 10))
                    {
                        randomId = -3;
                    }
                    else if (tmp < (val += 10))
                    {
                        randomId = -5;
                    }
                    else if (tmp < (val += 10))
                    {
                        randomId = -9;
                    }
                    else if (tmp < (val += 10))
                    {
                        randomId = -4;
                    }
                    else if (tmp < (val += 10))
                    {
                        randomId = -7;
                    }
                }
            }
            //アイテム
            if (randomId == -2)
            {
                //すべてのアイテムを確率1で指定
                int[] rates = new int[itemData_.Length];
                // Every item with non-zero state_ that passes Check(4L) but not Check(16L) gets
                // the same weight, so egg-flagged items never come from this branch.
                for (int i = 0; i < itemData_.Length; i++)
                {
                    ItemData item = itemData_[i];
                    if (item == null || item.state_ == 0)
                    {
                        continue;
                    }
                    if (item.Check(4L) == false || item.Check(16L) == true)
                    {
                        continue;
                    }
                    rates[i] = 100;
                }
                int id = Util.RandomChoice(rates);
                if (id == -1)
                {
                    return null;
                }
                return new DataPack(itemData_[id]).SetOption(1);
            }
            //卵
            if (randomId == -3)
            {
                ItemData item = RandomChoiceEgg(false, false, false);
                if (item == null)
                {
                    return null;
                }
                return new DataPack(item).SetOption(1);
            }
            //パーツ
            else if (randomId == -4)
            {
                PartsData parts = RandomChoiceParts(-1, false, false);
                if (parts == null)
                {
                    return null;
                }
                return new DataPack(parts).SetOption(1);
            }
            //殻蓋
            else if (randomId == -5)
            {
                // The cash roll yields an id and quantity pair, used here as item index and
                // option.
                int[] item = RandomChoiceCashItem(false);
                if (item == null)
                {
                    return null;
                }
                ItemData data = itemData_[item[0]];
                return new DataPack(data).SetOption(item[1]);
            }
            //現金
            else if (randomId == -6)
            {
                // Money, point and medal amounts are cast to int and carried as the option of the
                // fixed items at index 0, 1 and 2.
                int cnt = (int)RandomChoiceMoney(50);
                return new DataPack(itemData_[0]).SetOption(cnt);
            }
            //ポイント
            else if (randomId == -7)
            {
                int cnt = (int)RandomChoicePoint(50);
                return new DataPack(itemData_[1]).SetOption(cnt);
            }
            //メダル
            else if (randomId == -8)
            {
                int cnt = (int)RandomChoiceMedal(50);
                return new DataPack(itemData_[2]).SetOption(cnt);
            }
            //シード
            else if (randomId == -9)
            {
                ItemData item = RandomChoiceSeed(false, false);
                if (item == null)
                {
                    return null;
                }
                return new DataPack(item).SetOption(1);
            }
            return null;
        }
        #endregion

        //タッチガイド特殊処理
        public void SetTouchGuide(int id)
        {
            // Activates guide id; ids out of range are ignored. Column 0 is the active flag,
            // column 1 counts activations and column 2 stores a stamp from the running counter
            // save_.ints[99]. Column 3, the shown flag, is reset so visibility is decided afresh.
            if (0 <= id && id < touchGuide_.Length)
            {
                touchGuide_[id][0] = 1;
                touchGuide_[id][1]++;
                touchGuide_[id][2] = save_.ints[99];
                touchGuide_[id][3] = 0;
                save_.ints[99]++;
                UodateTouchGuideVisibility();
            }
        }
        /// <summary>
        /// Keeps at most one guide shown. If a shown guide is still active, nothing changes.
        /// Otherwise, shown guides that were deactivated lose their flag, and the active guide with
        /// the highest stamp, the most recently activated, is shown.
        /// </summary>
        public void UodateTouchGuideVisibility()
        {
            int minId = -1;
            int minVal = -1;
            for (int i = 0; i < touchGuide_.Length; i++)
            {
                if (touchGuide_[i][3] == 1)
                {
                    if (touchGuide_[i][0] == 1)
                    {
                        //表示中のアイテムが有効であったら處理中止
                        return;
                    }
                    //表示中のアイテムが無効になっていたらリセット
                    touchGuide_[i][3] = 0;
                }
                if (touchGuide_[i][0] != 1)
                {
                    continue;
                }
                // The larger stamp wins: stamps 3 and 7 select the guide stamped 7.
                if (minId == -1 || minVal < touchGuide_[i][2])
                {
                    minId = i;
                    minVal = touchGuide_[i][2];
                }
            }
            if (minId != -1)
            {
                touchGuide_[minId][3] = 1;
            }
        }
        /// <summary>
        /// Clearing a guide that is currently shown also resets save_.ints[120] and calls
        /// AdjustDelayEvents(40). The guide is then deactivated and another one is chosen to show.
        /// </summary>
        public void ClearTouchGuide(int id)
        {
            if (IsTouchGuideVisible(id) == true)
            {
                save_.ints[120] = 0;
                AdjustDelayEvents(40);
            }
            if (0 <= id && id < touchGuide_.Length)
            {
                touchGuide_[id][0] = 0;
                touchGuide_[id][3] = 0;
            }
            UodateTouchGuideVisibility();
        }

        //0:無効, 1:有効
        public bool IsTouchGuide(int id)
        {
            // -1 is what GetTouchGuide returns for an unknown pair, so it reads as no guide. Other
            // ids index touchGuide_ without a range check.
            if (id == -1)
            {
                return false;
            }
            return (touchGuide_[id][0] == 1);
        }
        /// <summary>
        /// True when the first id or any of the extra ids is active; -1 entries are skipped.
        /// </summary>
        public bool IsTouchGuide(int id, params int[] ids)
        {
            if (id != -1 && touchGuide_[id][0] == 1)
            {
                return true;
            }
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != -1 && touchGuide_[ids[i]][0] == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A guide counts as visible only when both its active flag and its shown flag are set.
        /// </summary>
        public bool IsTouchGuideVisible(int id)
        {
            if (id == -1)
            {
                return false;
            }
            return (touchGuide_[id][0] == 1 && touchGuide_[id][3] == 1);
        }
        public bool IsTouchGuideVisible(int id, params int[] ids)
        {
            if (id != -1 && touchGuide_[id][0] == 1 && touchGuide_[id][3] == 1)
            {
                return true;
            }
            for (int i = 0; i < ids.Length; i++)
            {
                if (ids[i] != -1 && touchGuide_[ids[i]][0] == 1 && touchGuide_[ids[i]][3] == 1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search of TOUCHGUIDE_PARAMS for the row whose first two values match p1 and p2.
        /// The row index is the guide id, or -1 if none matches.
        /// </summary>
        public int GetTouchGuide(int p1, int p2)
        {
            for (int id = 0; id < TOUCHGUIDE_PARAMS.Length; id++)
            {
                if (TOUCHGUIDE_PARAMS[id][0] == p1 && TOUCHGUIDE_PARAMS[id][1] == p2)
                {
                    return id;
                }
            }
            return -1;
        }

        /// <summary>
        /// The cost is the price of a sample car built from data and the optional drive, halved
        /// when data's type_ is 9, plus the drive's own price, passed through Util.GetRoundValue.
        /// For example, a type 9 car priced 12000 with a 3000 drive gives 6000 + 3000 = 9000 before
        /// rounding.
        /// </summary>
        public long GetDevelopCarCost(DataPack data, int driveId = -1)
        {
            Car car = MakeSampleCar(data, (driveId == -1 ? null : driveData_[driveId]));
            long val = car.GetPrice();
            if (data.type_ == 9)
            {
                val = val / 2L;
            }
            if (driveId != -1)
            {
                val += driveData_[driveId].price_;
            }
            return Util.GetRoundValue(val);
        }

        //ドゥラバー表示
        public void DrawDuraCircle(Graphics g, int x, int y, int value, int max, float scale = 1)
        {
            // The requested scale is halved and applied through a pushed matrix, which is popped
            // at the end so later drawing keeps its own scale.
            scale *= (0.5f);
            g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
            {
                int[] spr = resCom_.seb[114].GetSprite(1, 0);
                resCom_.DrawSeb(g, x, y, 114, 0);
                // The arc's sweep is Graph.Easing of value over max, with the
                // EVENT_FIRST_CAR_DRIVE constant as its second argument. It is drawn from 90 using
                // the frame-1 sprite, on top of the frame-0 base.
                int rate = Graph.Easing(0, EVENT_FIRST_CAR_DRIVE, max, value, 0);
                g.DrawImageArc(resCom_.img[spr[1]], x + spr[6] * scale, y + spr[7] * scale, spr[2], spr[3], spr[4], spr[5], 90, rate);
            }
            g.PopMatrix();
        }

        /// <summary>
        /// Draws a framed bar: a left cap at x, a right cap at x + width - 2, and the middle
        /// repeated over width - 4. The fill is drawn 2 pixels in from the top-left. A value of 0
        /// or less leaves the fill at length 0; otherwise Graph.Easing with 1 and width - 4 against
        /// max sets its length.
        /// </summary>
        public void DrawDuraGauge(Graphics g, float x, float y, int width, int value, int max)
        {
            g.BeginLocalCoordination(ref x, ref y);
            resCom_.DrawSeb(g, x, y, 46, 0);
            resCom_.DrawSeb(g, x + width - 2, y, 46, 1);
            DrawSebRepeat(g, resCom_, x + 2, y, 46, 2, width - 4);
            int val = 0;
            if (value > 0)
            {
                val = Graph.Easing(1, width - 4, max, value, 0);
            }
            DrawSebRepeat(g, resCom_, x + 2, y + 2, 46, 3, val);
            g.EndLocalCoordination();
        }

        /// <summary>
        /// Red numbers use image set 63 instead of 44.
        /// </summary>
        public void DrawPointNum(Graphics g, int x, int y, int value, int anchor = 0, bool red = false)
        {
            DrawNumImage(g, (red == false ? 44 : 63), value, x, y, 0, anchor);
        }

        /// <summary>
        /// Restarts the reveal scan at step 0 with a delay of 20 in save_.ints[60]. The call here
        /// only counts the delay down to 19, so the scan runs on the 20th later call to
        /// UpdateRankOrTechnology.
        /// </summary>
        public void StartUpdateRankOrTechnology()
        {
            save_.ints[59] = 0;//RankOrTechnology
            save_.ints[60] = 20;
            UpdateRankOrTechnology(true);
        }

        /// <summary>
        /// Each call first spends one step of the delay. Once the delay is 0, steps 0, 1 and 2 run
        /// back to back in the same call: via Find they reveal every car, part and item with state_
        /// 0 whose appear term is met, leaving the step at 3. Only step 4 is turned into -1, the
        /// finished mark; step 3 matches no branch, so later calls do nothing until the step
        /// changes.
        /// </summary>
        public void UpdateRankOrTechnology(bool popup = true)
        {
            if (save_.ints[60] > 0)
            {
                save_.ints[60]--;
                return;
            }
            if (save_.ints[59] == -1)
            {
                return;
            }
            if (save_.ints[59] == 0)   //マシン
            {
                foreach (CarData cd in carData_)
                {
                    if (cd == null || cd.state_ != 0 || cd.isAppearTerm_ == false)
                    {
                        continue;
                    }
                    if (cd.CheckAppearTerm() == true)
                    {
                        // A failing Find is swallowed, so one entry cannot stop the rest of the
                        // scan or keep the step from advancing.
                        try
                        {
                            cd.Find(popup);
                        }
                        catch
                        {
                        }
                    }
                }
                save_.ints[59] = 1;
            }
            if (save_.ints[59] == 1)   //パーツ
            {
                foreach (PartsData pd in partsData_)
                {
                    if (pd == null || pd.state_ != 0 || pd.isAppearTerm_ == false)
                    {
                        continue;
                    }
                    if (pd.CheckAppearTerm() == true)
                    {
                        try
                        {
                            pd.Find(popup);
                        }
                        catch
                        {
                        }
                    }
                }
                save_.ints[59] = 2;
            }
            if (save_.ints[59] == 2) //シード
            {
                foreach (ItemData id in itemData_)
                {
                    if (id == null || id.state_ != 0 || id.isAppearTerm_ == false)
                    {
                        continue;
                    }
                    if (id.CheckAppearTerm() == true)
                    {
                        try
                        {
                            id.Find(popup);
                        }
                        catch
                        {
                        }
                    }
                }
                save_.ints[59] = 3;
            }
            if (save_.ints[59] == 4)
            {
                save_.ints[59] = -1;
            }
        }

        //季節を戻す:2012/07/31 現在はスキン専用マップのため季節を戻す
        public int GetSeason()
        {
            // A season_ of -1 means the season chips are not loaded yet, so the first call loads
            // them.
            if (season_ == -1)
            {
                UpdateSeason();
            }
            return season_;
        }

        //季節を戻す:2012/07/31 現在はスキン専用マップのため季節を戻す
        public void UpdateSeason()
        {
            // The season is fixed at 2. The chip resource at resChip_[4][0] is disposed and
            // reloaded only when the season changes, so repeated calls do no work.
            int season = 2;
            if (season_ != season)
            {
                season_ = season;
                if (resChip_[4][0] != null)
                {
                    resChip_[4][0].Dispose();
                }
                resChip_[4][0] = new ResourceManager("img" + season_ + ".inf");
                resChip_[4][0].Load(RecordStore.ReadRecord(1, 26), 3);
            }
        }

        //横向き吹き出し表示
        public void DrawSideFukidashi(Graphics g, int x, int y, int width)
        {
            // The bubble is a left cap at x, a body repeated from x + 8 over width - 12, and a
            // right cap after the body; width 100 puts the right cap at x + 96.
            resCom_.DrawSeb(g, x, y, 123, 0);
            x += 8;
            width -= 12;
            DrawSebRepeat(g, resCom_, x, y, 123, 1, width);
            resCom_.DrawSeb(g, x + width, y, 123, 2);
        }

        /// <summary>
        /// Draws the character near the left edge, then a bubble from x + 16 to x + width, with the
        /// text 10 pixels into the bubble. The bubble body is drawn 3 pixels above the text line.
        /// </summary>
        public void DrawSideFukidashi(Graphics g, int x, int y, int width, Character chara, string text)
        {
            DrawChara(g, x + 6, y + 15, 0, 3, chara, 0, -1);
            int left = x + 16;
            int bodyWidth = x + width - left;
            int top = y - 1;
            DrawSideFukidashi(g, left, top - 3, bodyWidth);
            g.SetColor(30, 30, 30);
            g.DrawString(text, left + 10, top);
        }

        /// <summary>
        /// Real training roll: random spread is applied and the bonus counter in save_.ints[38] is
        /// updated.
        /// </summary>
        public int[] GetTrainingUpStatus(TrainingData training, Character chara, bool bonusChance, Character cheer, out bool bigBonus)
        {
            return GetTrainingUpStatus(training, chara, bonusChance, cheer, out bigBonus, false);
        }

        /// <summary>
        /// Preview without randomness: no chance bonus and no cheer, using the character's own aura
        /// level instead of the one in use. Save data is left untouched.
        /// </summary>
        public int[] GetTrainingUpStatusTest(TrainingData training, Character chara)
        {
            bool result;
            return GetTrainingUpStatus(training, chara, false, null, out result, true);
        }

        /// <summary>
        /// Returns six status gains, indexed through TrainingData.TRAINING_TO_STATUS. Each effect
        /// row gives the base gain in [0] and, in [1], the value the current status is measured
        /// against. Aura and cheer percentages from Character.AURAPARAM raise both. bigBonus
        /// reports a boosted gain or a chance bonus.
        /// </summary>
        private int[] GetTrainingUpStatus(TrainingData training, Character chara, bool bonusChance, Character cheer, out bool bigBonus, bool test)
        {
            bool chanceBonus = false;
            bigBonus = false;
            int auraEffect = -1;
            int auraLevel = -1;
            // In test mode, any aura level other than -1 counts as aura type 0. In real training,
            // the character's active aura type and level are used.
            if (test)//テスト
            {
                auraLevel = chara.auraLevel_;
                if (auraLevel != -1)
                {
                    auraEffect = 0;
                }
            }
            else//特訓
            {
                auraLevel = chara.useAuraLevel_;
                auraEffect = chara.useAuraType_;
            }
            int[] status = new int[6];
            for (int i = 0; i < training.effect_.Length; i++)
            {
                // Rows with a base gain of 0 leave their status at 0.
                if (training.effect_[i][0] == 0)
                {
                    continue;
                }
                int targetStatus = TrainingData.TRAINING_TO_STATUS[i];
                int[] effect = training.effect_[i];
                //特訓効果
                int effectParam = effect[1];
                int currentStatus = chara.trainingStatus_[targetStatus];
                //オーラ補正
                if (auraEffect == 0)
                {
                    effectParam = (effectParam * Character.AURAPARAM[auraLevel][1]) / 100;
                }
                //応援補正
                if (cheer != null)
                {
                    effectParam = (effectParam * Character.AURAPARAM[0][1]) / 100;
                }
                int upParam = effect[0];
                //ランダム補正
                if (test == false)//テストの場合は乱数を出さないように処理
                {
                    // Random spread grows with the size of the gain: a gain of 8 gets buf 3 and
                    // adds Util.Random(3), and a loss of -8 gets the same spread downward.
                    int buf = 1 + System.Math.Abs(upParam) / 4;
                    if (upParam > 0)
                    {
                        upParam += Util.Random(buf);
                    }
                    else if (upParam < 0)
                    {
                        upParam -= Util.Random(buf);
                    }
                }
                //オーラ補正
                if (auraEffect == 0 && upParam > 0)
                {
                    // Aura and cheer only raise positive gains, and each adds a small random extra
                    // in real training.
                    upParam = (upParam * Character.AURAPARAM[auraLevel][0]) / 100;
                    if (test == false)
                    {
                        upParam += Util.Random(2);
                    }
                }
                //応援補正
                if (cheer != null && upParam > 0)
                {
                    upParam = (upParam * Character.AURAPARAM[0][0]) / 100;
                    if (test == false)
                    {
                        upParam += Util.Random(2);
                    }
                }
                int param = upParam;
                //最大控除処理
                int per = currentStatus * 100 / effectParam;
                // per is the current status as a percent of effectParam. With effectParam 80,
                // status 80 gives per 100 and no gain, and status 60 gives per 75 and a halved
                // gain. Status 40 gives per 50, and outside test mode the gain is then halved half
                // the time.
                if (per >= 100)
                {
                    upParam = 0;
                }
                //遅逓処理
                if (per >= 75)//75～99カット
                {
                    upParam /= 2;
                }
                else if (per >= 50 && test == false && Util.Random(2) == 0)//50～74で2分の1確率でカット
                {
                    upParam /= 2;
                }
                // A chance bonus needs a gain of at least 2 that no slowdown reduced; one such row
                // doubles every positive gain after the loop.
                if ((int)param == upParam && upParam >= 2 && bonusChance)
                {
                    chanceBonus = true;
                }
                status[targetStatus] = upParam;
                // bigBonus is set when aura or cheer pushed the gain above the row's base gain.
                if (auraEffect == 0 && upParam > 0)
                {
                    if (upParam > effect[0])
                    {
                        bigBonus = true;
                    }
                }
                if (cheer != null && upParam > 0)
                {
                    if (upParam > effect[0])
                    {
                        bigBonus = true;
                    }
                }
                //スキル補正
                int boost = chara.GetSkillValue(SkillData.Script.Training, true);
                upParam = upParam + (upParam * boost) / 100;
                //最大値判定
                upParam = ClampMin(upParam, -(int)chara.trainingStatus_[targetStatus]);
                status[targetStatus] = upParam;
            }
            // For characters passing Check(4L), save_.ints[38] counts trainings since the last
            // chance bonus: a bonus resets it, and any other roll increases it.
            if (test == false)
            {
                if (chanceBonus)
                {
                    for (int i = 0; i < status.Length; i++)
                    {
                        if (status[i] > 0)
                        {
                            status[i] *= 2;
                        }
                    }
                    if (chara.Check(4L))
                    {
                        save_.ints[38] = 0;
                    }
                    bigBonus = true;
                }
                else if (chara.Check(4L))
                {
                    save_.ints[38]++;
                }
            }
            return status;
        }

        /// <summary>
        /// Skill bonus from the items in use. It starts at 100, lets SkillData.AddValue fold in
        /// every useScript_ entry whose script matches, and returns the change from 100, so no
        /// matching items give 0. Without an owner the result is always 0.
        /// </summary>
        public int GetSkillValue(SkillData.Script script)
        {
            if (script == SkillData.Script.None)
            {
                return 0;
            }
            if (owner_ != null)
            {
                data.CareerData career = owner_.GetCareer();
                int val = 100;
                for (int i = 0; i < usingItems_.Count; i++)
                {
                    ItemData id = itemData_[usingItems_[i][0]];
                    for (int j = 0; j < id.useScript_.Length; j++)
                    {
                        if (id.useScript_[j][0] == (int)script)
                        {
                            val = SkillData.AddValue(script, val, id.useScript_[j][1]);
                        }
                    }
                }
                return val - 100;
            }
            return 0;
        }

        public int GetSkillValueFriend(SkillData.Script script)
        {
            if (script == SkillData.Script.None || owner_ == null)
            {
                return 0;
            }
            int val = 100;
            system.friend.MyFriend myFriend;
            myFriend = system.friend.MyFriend.GetInstance();
            java.util.Vector myFriendList;
            myFriendList = myFriend.CgiGetFriendList();
            return val - 100;// 100が基本値
        }

        /// <summary>
        /// Picks the skill script from bodyStyle_ 0 to 3; any other body style has no bonus.
        /// </summary>
        public int GetSkillValue(CarData car)
        {
            if (car.bodyStyle_ == 0)
            {
                return GetSkillValue(SkillData.Script.GTCar);
            }
            if (car.bodyStyle_ == 3)
            {
                return GetSkillValue(SkillData.Script.RallyCar);
            }
            if (car.bodyStyle_ == 1)
            {
                return GetSkillValue(SkillData.Script.SportsCar);
            }
            if (car.bodyStyle_ == 2)
            {
                return GetSkillValue(SkillData.Script.RacingCar);
            }
            return 0;
        }

        public int GetSkillValue(PartsData parts)
        {
            // The part's type_ indexes PartsTypeData.PARTS_SCRIPT to find its skill script.
            return GetSkillValue(PartsTypeData.PARTS_SCRIPT[parts.type_]);
        }

        /// <summary>
        /// Lays out the car's tanks step apart and anchors the whole row, which is 10 + (tanks - 1)
        /// * step wide and 16 high, then returns the row's right edge. With 3 tanks and step 11 the
        /// row is 32 wide and the return is x + 32. A nitro of -1 means the car's current nitro.
        /// </summary>
        public float DrawNitroTank(Graphics g, float x, float y, Car car, int bg, int nitro = -1, int anchor = 0, float step = 11/*間隔*/)
        {
            float scale = step / 11f;
            if (nitro == -1)
            {
                nitro = car.nitro_;
            }
            int tankNum = car.GetNitroTankNum();
            float[] n = Graphics.GetAnchorPositionF(x, y, 10 + (tankNum - 1) * step, 16, anchor);
            x = n[0];
            y = n[1];
            for (int i = 0; i < tankNum; i++)
            {
                // The shared loop counter drives every tank's fill animation.
                DrawCarNitroTank(g, x + i * step, y, car, nitro, i, bg, FormManager.GetInstance().loopCounter_);
            }
            return x + (tankNum - 1) * step + 10 * scale;
        }

        public void DrawCarNitroTank(Graphics g, float x, float y, Car car, int nitro, int index, int bg, int frame, int anchor = 0)
        {
            // Each tank's share is the total minus the capacity of the tanks before it. With
            // capacity 100 and nitro 250, tanks 0, 1 and 2 get 250, 150 and 50. A share of 0 or
            // less draws only the background frame bg.
            int val = nitro - index * car.GetNitroTankCapacity();
            g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
            g.BeginLocalCoordination(ref x, ref y);
            int[] spr = resCom_.seb[106].GetSprite(0, 0);//アンカー計算
            float[] pos = Graphics.GetAnchorPositionF(x, y, spr[4], spr[5], anchor);
            x = pos[0];
            y = pos[1];
            resCom_.DrawSeb(g, x, y, 106, bg);
            if (val > 0)
            {
                int height = Graph.Easing(1, resCom_.seb[107].GetSprite(0, 0)[5], car.GetNitroTankCapacity(), val, 0);
                // The animation frame advances every second frame and is offset by tank index, so
                // neighbouring tanks are out of step. The +10 keeps the modulo operand
                // non-negative for small frame counts.
                int no = (frame / 2 - index + 10) % resCom_.seb[107].GetMaxFrame();
                spr = resCom_.seb[107].GetSprite(no, 0);
                // The fill is bottom-aligned: target y and source y are both shifted by spr[5] -
                // height, so only the lowest height rows of the sprite are drawn.
                g.DrawImage(resCom_.img[spr[1]], x + spr[6], y + spr[7] + spr[5] - height, spr[2], spr[3] + spr[5] - height, spr[4], height);
            }
            g.EndLocalCoordination();
            g.PopMatrix();
        }

        /// <summary>
        /// Draws the kers gauge from frame head, with its fill in frame head + 1, at the given
        /// scale. Local coordinates are entered and left only when g.CheckLocalMatrix() holds, so
        /// both calls must stay on the same check.
        /// </summary>
        public void DrawCarKers(Graphics g, int x, int y, Car car, int kers, float charge = 0, int anchor = 0, float scale = 0.5f, int head = 0)
        {
            g.PushMatrix(Matrix.ScaleTemporary(scale, scale));
            if (g.CheckLocalMatrix())
            {
                g.BeginLocalCoordination(ref x, ref y);
            }
            //アンカー計算
            int[] spr = resCom_.seb[152].GetSprite(head, 0);
            int[] pos = Graphics.GetAnchorPosition(x, y, spr[4], spr[5], anchor);
            x = pos[0];
            y = pos[1];
            resCom_.DrawSeb(g, x, y, 152, head);
            if (charge > 0f)
            {
                // A positive charge overlays the fill frame through pushed blend and render modes.
                // Their strength is Graph.Easing of charge with 0 and 200, and the
                // EVENT_FIRST_RACE_CHAMP constant is passed as a further argument to both modes.
                int val = (int)Graph.Easing(0f, 200f, 1f, charge, 0f);
                if (val > 0)
                {
                    g.PushBlendMode(1, 255, 255, 255, EVENT_FIRST_RACE_CHAMP);
                    g.PushRenderMode(1, val, EVENT_FIRST_RACE_CHAMP - val);
                    resCom_.DrawSeb(g, x, y, 152, head + 1);
                    g.PopRenderMode();
                    g.PopBlendMode();
                }
            }
            if (kers > 0)
            {
                // The kers fill height comes from Graph.Easing against car.GetKersCapacity(),
                // drawn bottom-aligned like the nitro tanks.
                int height = Graph.Easing(1, resCom_.seb[152].GetSprite(head + 1, 0)[5], car.GetKersCapacity(), kers, 0);
                spr = resCom_.seb[152].GetSprite(head + 1, 0);
                g.DrawImage(resCom_.img[spr[1]], x + spr[6], y + spr[7] + spr[5] - height, spr[2], spr[3] + spr[5] - height, spr[4], height);
            }
            if (g.CheckLocalMatrix())
            {
                g.EndLocalCoordination();
            }
            g.PopMatrix();
        }

        /// <summary>
        /// Draws value with a comma every three digits and returns the left x after anchoring.
        /// Digits go least significant first into drawMoney_tmp1, with ASCII 44 (a comma) before
        /// each new group, then are reversed into drawMoney_tmp2. Both buffers are fields reused by
        /// every call.
        /// </summary>
        public int DrawMoney(Graphics g, int x, int y, int value, int anchor = 0, int seb = 125, bool yenMark = false)
        {
            g.BeginLocalCoordination(ref x, ref y);
            int width = 0;
            if (yenMark)
            {
                width = 9;
            }
            int len2 = 0;
            int num = 0;
            int val = value;
            // A do-while loop, so that 0 still draws one digit.
            do
            {
                if (len2 > 0 && len2 % 3 == 0)
                {
                    drawMoney_tmp1[num++] = 44;
                }
                drawMoney_tmp1[num] = 48 + val % 10;//48 = '0'
                val /= 10;
                len2++;
                num++;
            }
            while (val != 0);
            for (int i = 0; i < num; i++)
            {
                drawMoney_tmp2[i] = drawMoney_tmp1[num - i - 1];
            }
            // Only digits take width, 8 each, because commas are drawn as frame 10 overlapping the
            // next digit. 1234567 becomes 1,234,567, which is 56 wide, or 65 with the yen mark.
            width += len2 * 8;
            // With width 56, centring moves x left by 28 and right alignment moves it by 56.
            if ((anchor & 2 /*水平方向中央*/) != 0)
            {
                x -= width / 2;
            }
            else if ((anchor & 4 /*右*/) != 0)
            {
                x -= width;
            }
            if ((anchor & 32 /*垂直方向中央*/) != 0)
            {
                y -= 5;
            }
            else if ((anchor & 64 /*下*/) != 0)
            {
                y -= 10;
            }
            int ret = x;
            bool flag = false;
            for (int i = 0; i < num; i++)
            {
                char c = (char)drawMoney_tmp2[i];
                if (c == ',')
                {
                    flag = true;
                }
                else
                {
                    // c - 48 turns the digit character back into its frame index.
                    resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, c - 48, -1);
                    if (flag)
                    {
                        resCom_.seb[seb].DrawFrame(g, x - 2, y, resCom_.img, 10, -1);
                        flag = false;
                    }
                    x += 8;
                }
            }
            if (yenMark)
            {
                // The yen mark is frame 11, drawn after the last digit.
                resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, 11, -1);
                x += 9;
            }
            g.EndLocalCoordination();
            return ret;
        }
    }
}
