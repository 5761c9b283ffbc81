/*
 * Settles a finished race through numbered save_.ints slots and runs several other per-form upkeep
 * routines. RaceResult copies the place from slot 147 into slot 17 (0-based, shown as place + 1)
 * for the entry indexed by slot 24. It then fires events and popups, grants rank points, prizes
 * and winning records, updates circuit bests, and moves the entry to its next circuit or finishes
 * it, clearing each slot so one result is settled once. ResetPasser runs 600 steps of human
 * simulation, ResetCamera centres the view on the factory building, and PlayBGM picks the track.
 * ProgressRepair replays group repair work up to a given time. ProcessEvent saves on stop events
 * and starts a background version check, and CheckLink tests a model's way map against the link
 * gate map.
 */
using game;
using game.map;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using data;
using system;
using System.Collections.Generic;
using java.lang;
using JThread = java.lang.JThread;
namespace form
{
    public partial class GameForm : MyFormBase, JRunnable
    {
        private void RaceResult()
        {
            // An entry index at or past the end of entryData_ is dropped before any lookup below
            // uses slot 24.
            if (apdat_.save_.ints[24] != -1 && apdat_.save_.ints[24] >= apdat_.entryData_.Length)
            {
                apdat_.save_.ints[24] = -1;
            }
            // A pending place in slot 147 is taken over only while slot 17 is -1, so an unsettled
            // earlier result is not overwritten. Slot 147 is cleared on every path through this
            // block.
            if (apdat_.save_.ints[147] != -1)
            {
                if (apdat_.save_.ints[17] == -1)
                {
                    if (apdat_.save_.ints[24] != -1)
                    {
                        EntryData ed = apdat_.entryData_[apdat_.save_.ints[24]];
                        // Entry types 1 and 7 carry a circuits_ list walked by nextCircuit_. They
                        // get GetName(true, -1) and their own end-of-series handling; all other
                        // types use GetName(false, -1).
                        string entryName = ed.type_ == 1 || ed.type_ == 7 ? ed.GetName(true, -1) : ed.GetName(false, -1);
                        if (ed.type_ == 1 || ed.type_ == 7)
                        {
                            // On the last circuit of a type 1 or 7 entry, a winner stores ed.id_
                            // in slot 141 and gets event 166, while other places get event 165
                            // with place + 1. The method then returns early. The settlement block
                            // below is left for a later call, which finds slot 17 already set.
                            if (ed.nextCircuit_ + 1 >= ed.circuits_.Length)
                            {
                                if (apdat_.save_.ints[147] == 0)
                                {
                                    apdat_.save_.ints[141] = ed.id_;
                                    apdat_.ExecEvent(166, LT(ed.name_), null);
                                }
                                else
                                {
                                    apdat_.ExecEvent(165, LT(ed.name_) + "\t" + (apdat_.save_.ints[147] + 1), null);
                                }
                                apdat_.save_.ints[17] = apdat_.save_.ints[147];
                                apdat_.save_.ints[84] = 0;
                                apdat_.save_.ints[147] = -1;
                                return;
                            }
                        }
                        apdat_.save_.ints[17] = apdat_.save_.ints[147];
                        // Places map to events: 0 fires 481, places 1 and 2 fire 482 with the
                        // 1-based place, and anything lower only posts a popup. Example: slot 17 =
                        // 3 shows 4.
                        if (apdat_.save_.ints[17] == 0)
                        {
                            apdat_.ExecEvent(481, entryName, null);
                        }
                        else if (apdat_.save_.ints[17] <= 2)
                        {
                            apdat_.ExecEvent(482, entryName + "\t" + (apdat_.save_.ints[17] + 1), null);
                        }
                        else
                        {
                            apdat_.AddPopupMessage(0, LT("<co=0000c8><0></co>で<1>位でした", entryName + "\t" + (apdat_.save_.ints[17] + 1)));
                        }
                        apdat_.save_.ints[84] = 0;
                    }
                }
                apdat_.save_.ints[147] = -1;
            }
            // Slot 84 set to 1 retires the current entry and announces it, then the slot is
            // cleared so this runs once.
            if (apdat_.save_.ints[84] == 1)
            {
                if (apdat_.save_.ints[24] != -1)
                {
                    EntryData ed = apdat_.entryData_[apdat_.save_.ints[24]];
                    string entryName = ed.type_ == 1 || ed.type_ == 7 ? ed.GetName(true, -1) : ed.GetName(false, -1);
                    ed.Retire();
                    apdat_.AddPopupMessage(0, LT("<co=0000c8><0></co>が終了しました", entryName));
                }
                apdat_.save_.ints[84] = 0;
            }
            if (apdat_.save_.ints[91] > 0)
            {
                apdat_.save_.ints[91] = 0;
            }
            // Slot 122 holds a licenseData_ index. Its staff character goes into slot 8 before the
            // script runs, matching the way slot 8 is filled before each event and script in this
            // method.
            if (apdat_.save_.ints[122] != -1)
            {
                LicenseData ld = apdat_.licenseData_[apdat_.save_.ints[122]];
                apdat_.save_.ints[8] = ld.charaStaff_;
                apdat_.ExecuteScript(ld.script_, true, ld.name_, null, 0);
                apdat_.save_.ints[122] = -1;
            }
            // Settlement needs both a place (slot 17) and an entry (slot 24); otherwise slot 17 is
            // simply cleared at the end.
            if (apdat_.save_.ints[17] != -1 && apdat_.save_.ints[24] != -1)
            {
                EntryData ed = apdat_.entryData_[apdat_.save_.ints[24]];
                ed.lastRaceTime_ = AppData.GetTimeMillis();
                // nextCircuit_ is clamped to the last record index, so the record lookup stays
                // within records_ even after the final circuit.
                ed.nextCircuit_ = AppData.ClampMax(ed.nextCircuit_, ed.record_.records_.Length - 1);
                @record.RaceRecord rec = ed.record_.records_[ed.nextCircuit_];
                // teamAllFinished stays true only when no racer row has team 0 in its first
                // column. It is then forced false for a type 1 or 7 win on the final circuit, so
                // the block at "if (!teamAllFinished)" runs when team 0 raced or on that final
                // win.
                bool teamAllFinished = true;
                foreach (int[] r in rec.racers_)
                {
                    if (r[0] == 0)
                    {
                        teamAllFinished = false;
                    }
                }
                if (teamAllFinished)
                {
                    if (ed.type_ == 1 || ed.type_ == 7)
                    {
                        if (ed.nextCircuit_ == ed.circuits_.Length - 1 && apdat_.save_.ints[17] == 0)
                        {
                            teamAllFinished = false;
                        }
                    }
                }
                // While humans_[4] is empty, each result increments slot 136. From 5 on, every
                // result tries AppearChindon, and the counter resets only when that succeeds.
                if (apdat_.humans_[4].Size() == 0)
                {
                    apdat_.save_.ints[136]++;
                    if (apdat_.save_.ints[136] >= 5)
                    {
                        bool app = AppearChindon();
                        if (app)
                        {
                            apdat_.save_.ints[136] = 0;
                        }
                    }
                }
                if (!teamAllFinished)
                {
                    // ケース箱
                    if (ed.caskets_ <= 0 && ed.type_ == 0 && Util.Random(100) < 5)
                    {
                        ed.caskets_++;
                    }
                    errLine_ = 2007;
                    // Commentary events 252 to 255 run only while none of the four has ever run,
                    // so at most one of them fires per save.
                    if (!apdat_.CheckAlreadyEvent(252) && !apdat_.CheckAlreadyEvent(253) && !apdat_.CheckAlreadyEvent(254) && !apdat_.CheckAlreadyEvent(255))
                    {
                        int[] my = rec.GetTeamRecord(0);
                        if (my != null)
                        {
                            int[] mine = null;
                            foreach (int[] r in rec.racers_)
                            {
                                if (r[0] == 0)
                                {
                                    mine = r;
                                }
                            }
                            // mine is the last team-0 row found. The commentary needs both it and
                            // GetTeamRecord(0) to be non-null.
                            if (mine != null)
                            {
                                if (apdat_.save_.ints[37] == 0)
                                {
                                    apdat_.ExecEvent(330, null, null);
                                }
                                else
                                {
                                    apdat_.ExecEvent(329, null, null);
                                }
                                // GetRaceRank decides the event: -1 fires 253; 0 fires 255 and
                                // sets eventNum_[242]; the last place fires 254. Any other rank
                                // fires 252 with the team whose teams_ column 2 equals the rank
                                // and the 1-based rank. Example: rank 2 passes 3.
                                int rank = ed.GetRaceRank(ed.nextCircuit_, 0);
                                if (rank == -1)
                                {
                                    apdat_.ExecEvent(253, LT(ed.GetName(false, -1)), null);
                                }
                                else if (rank == 0)
                                {
                                    apdat_.ExecEvent(255, LT(ed.GetName(false, -1)), null);
                                    apdat_.eventNum_[242] = 1;
                                }
                                else if (rank == rec.racers_.Length - 1)
                                {
                                    apdat_.ExecEvent(254, LT(ed.GetName(false, -1)), null);
                                }
                                else
                                {
                                    TeamData team = null;
                                    for (int i = 0; i < rec.teams_.Length; i++)
                                    {
                                        if (rec.teams_[i][2] == rank)
                                        {
                                            team = apdat_.teamData_[rec.teams_[i][0]];
                                        }
                                    }
                                    apdat_.ExecEvent(252, LT(ed.GetName(false, -1)) + "\t" + LT(team.GetName()) + "\t" + (rank + 1), null);
                                }
                                // The chief mechanic of group 0, when there is one, is put in slot
                                // 8 before event 388.
                                Character chief = apdat_.groups_[0].GetChiefMechanic();
                                if (chief != null)
                                {
                                    apdat_.save_.ints[8] = chief.id_;
                                    apdat_.ExecEvent(388, null, null);
                                }
                            }
                        }
                    }
                    errLine_ = 2008;
                    errLine_ = 2009;
                    errLine_ = 2010;
                    // Event 227 runs once, for a top-three place (slot 17 below 3) in an entry not
                    // of type 4, with group 0's driver in slot 8.
                    if (!apdat_.CheckAlreadyEvent(227) && apdat_.save_.ints[17] < 3 && ed.type_ != 4)
                    {
                        apdat_.save_.ints[8] = apdat_.groups_[0].driver_;
                        apdat_.ExecEvent(227, null, null);
                    }
                    // Rank points are added only when GetRankPoint returns non-zero. A win also
                    // sets rankPointDown_ on the entry.
                    int rankPoint = ed.GetRankPoint(apdat_.save_.ints[17]);
                    if (rankPoint != 0)
                    {
                        apdat_.AddRankPoint(rankPoint);
                    }
                    if (apdat_.save_.ints[17] == 0)
                    {
                        ed.rankPointDown_ = true;
                    }
                    // Prizes are handled for types 1 and 7 only on their last circuit, for type 6
                    // never, and for every other type on each result.
                    bool prizeFlag = false;
                    if (ed.type_ == 1 || ed.type_ == 7)
                    {
                        if (ed.nextCircuit_ == ed.circuits_.Length - 1)
                        {
                            prizeFlag = true;
                        }
                    }
                    else if (ed.type_ != 6)
                    {
                        prizeFlag = true;
                    }
                    if (prizeFlag)
                    {
                        // 賞品
                        if (!ed.acquireParticPrize_)
                        {
                            DataPack prize = ed.GetPrizePartic();
                            if (prize != null)
                            {
                                int num = prize.opt_[0];
                                string pop = LT("参加賞 <0><co=60,100,200><1></co>を獲得!!");
                                string view = string.Empty;
                                string icon = string.Empty;
                                ItemData item = prize.Get<ItemData>();
                                // The popup gets an icon tag only for a non-zero item id, and
                                // appends the count text, after a space, only for counts above 1.
                                // The script buffer receives {30, item id, count}.
                                if (item.id_ != 0)
                                {
                                    icon = "<pic=icon," + item.GetIcon() + ",,-1>";
                                }
                                view = item.name_;
                                if (num > 1)
                                {
                                    if (view.Length > 0)
                                    {
                                        view += " ";
                                    }
                                    view += item.GetNumText(num);
                                }
                                apdat_.AddPopupScriptBuffer(new int[]
                                                            {
                                                                        30,
                                                                        item.id_,
                                                                        num
                                                }, 1, LT(pop, icon + "\t" + view), null, -1, 88, 1);
                            }
                            ed.acquireParticPrize_ = true;
                        }

                        bool flag = false;
                        // A winning record is written on a win when the entry has none yet, or,
                        // for type 1, when GetWinningRecord(-1) is null.
                        if (apdat_.save_.ints[17] == 0)
                        {
                            if (ed.winningRecord_ == null)
                            {
                                flag = true;
                            }
                            if (ed.type_ == 1 && ed.GetWinningRecord(-1) == null)
                            {
                                flag = true;
                            }
                        }
                        if (flag)
                        {
                            // The first racer row is the winner: column 1 is a character id and
                            // column 2 the time. groupSlots pairs a group index slot with a garage
                            // car slot. Pairs with either slot at -1 are skipped, and the first
                            // group whose driver matches supplies the car.
                            int[] racer = rec.racers_[0];
                            int[][] groupSlots = new [] {
                                new [] {25, 26},
                                new [] {27, 28},
                            };
                            int[] ints = apdat_.save_.ints;
                            for (int k = 0; k < groupSlots.Length; k++)
                            {
                                if (ints[groupSlots[k][0]] == -1 || ints[groupSlots[k][1]] == -1)
                                {
                                    continue;
                                }
                                if (apdat_.groups_[ints[groupSlots[k][0]]].driver_ == racer[1])
                                {
                                    Car car = apdat_.SearchGarage(ints[groupSlots[k][1]]);
                                    CarRecord carRecord = new CarRecord(CarRecord.Type.Entry, car, apdat_.characters_[racer[1]]);
                                    carRecord.time_ = racer[2];
                                    ed.SetWinningRecord(carRecord, -1);
                                    break;
                                }
                            }
                        }
                        if (ed.type_ == 2)
                        {
                            DataPack prizePack = ed.GetPrizeItem(0);
                            ItemData prizeItem = prizePack.Get<ItemData>();
                            // For type 2, the prize count is scaled by GetMatchGrainRatio percent,
                            // rounded down to a multiple of 10 and kept at least 10. Example: 250
                            // at 70% gives 175, then 170; at 3% it gives 7, then 0, then 10.
                            int num = prizePack.opt_[0] * ed.GetMatchGrainRatio(apdat_.save_.ints[17]) / 100;
                            num = AppData.ClampMin((num / 10) * 10, 10);
                            // The first time, event 447 delivers the prize with slot 8 set to 15.
                            // Later results post the popup and script buffer directly.
                            if (!apdat_.CheckAlreadyEvent(447))
                            {
                                apdat_.save_.ints[8] = 15;
                                apdat_.ExecEvent(447, string.Empty + (apdat_.save_.ints[17] + 1), new [] { num });
                            }
                            else
                            {
                                string art = LT("<0>位賞品 <co=60,100,200><1> <2></co>を獲得!!", (apdat_.save_.ints[17] + 1) + "\t" + prizeItem.name_ + "\t" + prizeItem.GetNumText(num));
                                apdat_.AddPopupScriptBuffer(new int[]
                                                            {
                                                                            30,
                                                                            prizeItem.id_,
                                                                            num
                                                                        }, 1, art, null, -1, 88, 1);
                            }
                        }
                        else if (apdat_.save_.ints[17] == 0 && !ed.acquireWinningPrize_ && !ed.Check(128L))
                        {
                            // 入賞賞品
                            List<DataPack> packs = new List<DataPack>();
                            // The win prize is gathered into a local list of new DataPack objects.
                            // It is given once per entry (acquireWinningPrize_) and skipped when
                            // the entry passes Check(128L).
                            for (int i = 0, len = ed.GetPrizeItemNum(); i < len; i++)
                            {
                                packs.Add(new DataPack(ed.GetPrizeItem(i)));
                            }
                            // Packs that refer to the same ItemData are merged by summing opt_[0]
                            // and removing the later one; j-- re-examines the index that shifted
                            // down. Example: A×2, B×1, A×3 becomes A×5, B×1.
                            for (int i = 0; i < packs.Count; i++)
                            {
                                for (int j = i + 1; j < packs.Count; j++)
                                {
                                    if (packs[i].Get<ItemData>() == packs[j].Get<ItemData>())
                                    {
                                        packs[i].opt_[0] += packs[j].opt_[0];
                                        packs.RemoveAt(j);
                                        j--;
                                    }
                                }
                            }
                            // prizeArgs is laid out as pairs: packed element id, then count.
                            int[] prizeArgs = new int[packs.Count * 2];
                            for (int i = 0; i < packs.Count; i++)
                            {
                                prizeArgs[i * 2] = apdat_.PackElements(packs[i]);
                                prizeArgs[i * 2 + 1] = packs[i].opt_[0];
                            }
                            if (ed.type_ == 1 || ed.type_ == 7)
                            {
                                apdat_.save_.ints[8] = ed.GetStaff();
                                // Entry id 9 puts its president instead of its staff in slot 8,
                                // picks event 459, 492 or 493 by levelupCount_ 0, 1 or higher, and
                                // counts up the MasterGP counter.
                                if (ed.id_ == 9)
                                {
                                    apdat_.save_.ints[8] = ed.GetPresident();
                                    if (ed.levelupCount_ == 0)
                                    {
                                        apdat_.ExecEvent(459, ed.name_, prizeArgs);
                                    }
                                    else if (ed.levelupCount_ == 1)
                                    {
                                        apdat_.ExecEvent(492, ed.name_, prizeArgs);
                                    }
                                    else
                                    {
                                        apdat_.ExecEvent(493, ed.name_, prizeArgs);
                                    }
                                    Counter.CountUp(Counter.Type.MasterGP, 1, ed);
                                }
                                else
                                {
                                    data.ChipModel prevModel = null;
                                    // prevModel is looked up only when the first merged prize is a
                                    // type 4 pack whose item has category 12. execsScript_[0][1]
                                    // of that item names a chip model. The walk through
                                    // rankupPrizes_ keeps the model seen just before the matching
                                    // one; a match on the first entry leaves it null, and no match
                                    // leaves the last model.
                                    if (ed.rankupPrizes_.Length > 0 && packs[0].type_ == 4)
                                    {
                                        ItemData item = packs[0].Get<ItemData>();
                                        if (item.category_ == 12)
                                        {
                                            ChipModel nowM = apdat_.chipModels_[item.execsScript_[0][1]];
                                            for (int i = 0; i < ed.rankupPrizes_.Length; i++)
                                            {
                                                var packs_ = apdat_.UnpackElements(ed.rankupPrizes_[i][0][0]);
                                                ChipModel model = apdat_.chipModels_[packs_.Get<ItemData>().execsScript_[0][1]];
                                                if (nowM == model)
                                                {
                                                    break;
                                                }
                                                prevModel = model;
                                            }
                                        }
                                    }
                                    if (prevModel != null)
                                    {
                                        // Candidates for removal are the placed buildings of
                                        // prevModel (index i, date_) and its stocks (index 1000 +
                                        // i, Date). Sorting by date descending puts the newest
                                        // first, and only that one is removed. Example: buildings
                                        // dated 5 and 9 and a stock dated 7 remove building 1.
                                        var mbg = new List<long[]>();
                                        for (int i = 0; i < apdat_.mapFactory_.modelBuildings_[prevModel.id_].Count; i++)
                                        {
                                            mbg.Add(new long[] { i, apdat_.mapFactory_.modelBuildings_[prevModel.id_][i].date_ });
                                        }
                                        for (int i = 0; i < apdat_.chipModels_[prevModel.id_].stocks_.Count; i++)
                                        {
                                            mbg.Add(new long[] { 1000 + i, apdat_.chipModels_[prevModel.id_].stocks_[i].Date });
                                        }
                                        if (mbg.Count <= 0)
                                        {
                                            prevModel = null;
                                        }
                                        else
                                        {
                                            ArrayUtil.Sort<long[]>(mbg, delegate (long[] x, long[] y)
                                                {
                                                    return y[1] - x[1];
                                                }, null);
                                            int index = (int)mbg[0][0];
                                            if (index < 1000)
                                            {
                                                Building mb = apdat_.mapFactory_.modelBuildings_[prevModel.id_][index];
                                                apdat_.mapFactory_.Destruct(mb.mapchip_, false, false, false);
                                            }
                                            else
                                            {
                                                prevModel.stocks_.RemoveAt(index % 1000);
                                            }
                                            // When no building or stock of prevModel is left, the
                                            // model is set to state 0.
                                            if (prevModel.stocks_.Count + apdat_.mapFactory_.modelBuildings_[prevModel.id_].Count <= 0)
                                            {
                                                prevModel.ChangeState(0);
                                            }
                                        }
                                    }
                                    
                                    // Entries that pass Check(64L), have levelupCount_ below 2 and
                                    // an open entry period get 486 (with the removed model) or
                                    // 483. The event names the next level via GetName(false,
                                    // levelupCount_ + 1) and passes the first prize pair plus
                                    // ed.id_. Otherwise 485 or 446 is used.
                                    if (ed.Check(64L) && ed.levelupCount_ < 2 && ed.CheckEntryPeriod())
                                    {
                                        if (prevModel != null)
                                        {
                                            apdat_.ExecEvent(486, ed.name_ + "\t" + ed.GetName(false, ed.levelupCount_ + 1) + "\t" + prevModel.name_, new [] { prizeArgs[0], prizeArgs[1], ed.id_ });
                                        }
                                        else
                                        {
                                            apdat_.ExecEvent(483, ed.name_ + "\t" + ed.GetName(false, ed.levelupCount_ + 1), new [] { prizeArgs[0], prizeArgs[1], ed.id_ });
                                        }
                                    }
                                    else if (prevModel != null)
                                    {
                                        apdat_.ExecEvent(485, ed.name_ + "\t\t" + prevModel.name_, prizeArgs);
                                    }
                                    else
                                    {
                                        apdat_.ExecEvent(446, ed.name_, prizeArgs);
                                    }
                                }
                            }
                            else
                            {
                                // Non-series entries fire 420 for one prize pair and 421 for two.
                                // Other counts fire nothing, but the prize is still marked as
                                // acquired.
                                if (prizeArgs.Length == 2)
                                {
                                    apdat_.ExecEvent(420, ed.name_, prizeArgs);
                                }
                                else if (prizeArgs.Length == 4)
                                {
                                    apdat_.ExecEvent(421, ed.name_, prizeArgs);
                                }
                            }
                            ed.acquireWinningPrize_ = true;
                        }
                    }
                    errLine_ = 2011;
                    errLine_ = 2012;
                }
                CircuitData cd = apdat_.circuitData_[ed.circuits_[ed.nextCircuit_][0]];
                @record.RaceRecord circuitRecord = ed.record_.GetRaceRecord(ed.nextCircuit_);
                // The index of the first team-0 row is the place on this circuit. highRank_ is
                // updated when unset or improved; a type 0 win also fires 265, and a top-three
                // type 0 place gives that driver an aura.
                if (circuitRecord != null)
                {
                    for (int i = 0; i < circuitRecord.racers_.Length; i++)
                    {
                        int[] r = circuitRecord.racers_[i];
                        if (r[0] != 0)
                        {
                            continue;
                        }
                        if (cd.highRank_ == -1 || i < cd.highRank_)
                        {
                            if (i == 0 && ed.type_ == 0)
                            {
                                apdat_.ExecEvent(265, LT(cd.name_), null);
                            }
                            cd.highRank_ = i;
                            if (cd.highRank_ < 3 && ed.type_ == 0)
                            {
                                apdat_.characters_[r[1]].PutAura(false, -1);
                            }
                            break;
                        }
                    }
                }
                errLine_ = 2013;
                if (apdat_.save_.ints[17] == 0)
                {
                    string entryView = ed.GetName(false, -1);
                    if (ed.type_ == 1)
                    {
                        entryView = cd.name_;
                    }
                }
                errLine_ = 2014;
                // The entry moves to its next circuit before the end checks. Types 1 and 7 also
                // reset their random audience.
                ed.nextCircuit_++;
                if (ed.type_ == 1 || ed.type_ == 7)
                {
                    ed.ResetRandomAudience();
                }
                int nextIndex = ed.nextCircuit_;
                // Slot 127 set to 1 ends the entry at once. For a first entry (entryCount_ 1), the
                // history record's args_[1] is set to -2.
                if (apdat_.save_.ints[127] == 1)
                {
                    ed.EntryFinish();
                    if (ed.type_ == 1 || ed.type_ == 7)
                    {
                        apdat_.AddPopupMessage(0, LT("<co=0000c8><0></co>が終了しました", ed.name_));
                    }
                    if (ed.entryCount_ == 1)
                    {
                        game.History.Record rd = apdat_.history_.GetRecord(game.History.RecordType.Entry, new int[] { ed.id_ });
                        if (rd != null)
                        {
                            rd.args_[1] = -2;
                        }
                    }
                }
                else if (nextIndex < ed.circuits_.Length)
                {
                    cd = ed.GetCircuit(-1);
                    // Between circuits, speckUp_ moves by the place: a win adds level_, third
                    // place subtracts level_ / 2, fourth or lower subtracts level_, and second
                    // place leaves it unchanged. Example: level_ 10 gives +10, -5, or -10.
                    if (apdat_.save_.ints[17] == 0)
                    {
                        ed.speckUp_ += ed.level_;
                    }
                    else if (apdat_.save_.ints[17] >= 2)
                    {
                        if (apdat_.save_.ints[17] == 2)
                        {
                            ed.speckUp_ -= ed.level_ / 2;
                        }
                        else
                        {
                            ed.speckUp_ -= ed.level_;
                        }
                    }
                    int[] param = ed.GetCircuitParam(-1);
                    // param[4] of the next circuit's parameters is the wait shown in the popup.
                    // The final circuit uses its own wording.
                    long limit = param[4];
                    string nextText = string.Empty;
                    if (nextIndex == ed.circuits_.Length - 1)
                    {
                        nextText = LT("最終戦は <0>後 <1>です");
                    }
                    else
                    {
                        nextText = LT("次戦は <0>後 <1>です");
                    }
                    apdat_.AddPopupMessage(0, LT(nextText, AppData.GetTimeTextUnit(limit, true, 1, false, ' ') + "\t" + LT(cd.name_)));
                }
                else
                {
                    // After the last circuit, highRank_ keeps the best place so far and
                    // championCount_ counts wins.
                    if (ed.highRank_ == -1 || ed.highRank_ > apdat_.save_.ints[17])
                    {
                        ed.highRank_ = apdat_.save_.ints[17];
                    }
                    if (apdat_.save_.ints[17] == 0)
                    {
                        ed.championCount_++;
                    }
                    int[] placeRacer = null;
                    // The placing racer is read only when slot 17 is a valid index into the
                    // record's rows; car and driver are then found through the same group slot
                    // pairs as the winning record.
                    if (0 <= apdat_.save_.ints[17] && apdat_.save_.ints[17] < rec.racers_.Length)
                    {
                        placeRacer = rec.racers_[apdat_.save_.ints[17]];
                    }
                    Car placeCar = null;
                    Character placeDriver = null;
                    if (placeRacer != null)
                    {
                        int[][] groupSlots = new [] {
                            new [] {25, 26},
                            new [] {27, 28},
                        };
                        int[] ints = apdat_.save_.ints;
                        for (int k = 0; k < groupSlots.Length; k++)
                        {
                            if (ints[groupSlots[k][0]] == -1 || ints[groupSlots[k][1]] == -1)
                            {
                                continue;
                            }
                            if (apdat_.groups_[ints[groupSlots[k][0]]].driver_ == placeRacer[1])
                            {
                                placeCar = apdat_.SearchGarage(ints[groupSlots[k][1]]);
                                placeDriver = apdat_.characters_[placeRacer[1]];
                                break;
                            }
                        }
                    }
                    // For a first entry, the history record stores the place and, when a car was
                    // found, a car record.
                    if (ed.entryCount_ == 1)
                    {
                        game.History.Record rd = apdat_.history_.GetRecord(game.History.RecordType.Entry, new int[] { ed.id_ });
                        if (rd != null)
                        {
                            rd.args_[1] = apdat_.save_.ints[17];
                            if (placeCar != null)
                            {
                                rd.car_ = new CarRecord(CarRecord.Type.Entry, placeCar, placeDriver);
                            }
                        }
                    }
                    ed.EntryFinish();
                    if (apdat_.save_.ints[17] == 0)
                    {
                        if (ed.type_ == 0)
                        {
                            ed.levelupPossible_ = true;
                            // save_.lngs[12] is written only while it is 0, so it keeps the time
                            // of the first type 0 win.
                            if (apdat_.save_.lngs[12] == 0)
                            {
                                apdat_.save_.lngs[12] = AppData.GetTimeMillis();
                                // 最初の勝利日時
                            }
                        }
                        // The champion script runs on the first win only, except for type 4,
                        // choosing the true or false script by CheckTermScript with a delay of 20.
                        // History Victory is recorded on a first win only when the entry has been
                        // entered more than once.
                        if (ed.championCount_ == 1 && ed.type_ != 4)
                        {
                            if (apdat_.CheckTermScript(ed.champScriptTerm_))
                            {
                                apdat_.AddDelayScript(ed.champScriptTrue_, ed.GetName(false, -1), null, 20);
                            }
                            else
                            {
                                apdat_.AddDelayScript(ed.champScriptFalse_, ed.GetName(false, -1), null, 20);
                            }
                        }
                        if (ed.championCount_ == 1 && ed.entryCount_ > 1)
                        {
                            apdat_.history_.Victory(ed, placeCar, placeDriver);
                        }
                        if (ed.type_ == 5)
                        {
                            // Type 5 entry 112 ends (state 3) after two level-ups. Otherwise the
                            // entry levels up, marks rank-point-down and participation prize as
                            // done, and builds a special prize from the integer average of
                            // racers_[0] columns 3 to 5. Example: 30, 40 and 50 give 40.
                            if (ed.levelupCount_ >= 2 && ed.id_ == 112)
                            {
                                ed.ChangeState(3);
                                apdat_.AddPopupMessage(0, Language.LT("<co=0000c8><0></co>が終了しました", ed.GetName(false, -1)));
                            }
                            else
                            {
                                ed.LevelUp(true);
                                ed.rankPointDown_ = true;
                                ed.acquireParticPrize_ = true;
                                int avg = (ed.racers_[0][3] + ed.racers_[0][4] + ed.racers_[0][5]) / 3;
                                int[] prizeS = apdat_.MakeSpecialPrize(avg, false, ed);
                                // A prizeS[0] of -1 means no special prize. Otherwise it becomes
                                // the single first prize, and prizes_ is set from ArrayCopy of it.
                                if (prizeS[0] != -1)
                                {
                                    int pack = apdat_.PackElements(new DataPack(apdat_.itemData_[prizeS[0]]));
                                    ed.prizeItemFirst_ = new int[1][];
                                    ed.prizeItemFirst_[0] = new [] { pack, prizeS[1] };
                                    ed.prizes_ = Util.ArrayCopy(ed.prizeItemFirst_);
                                }
                            }
                        }
                        if (ed.type_ == 1 || ed.type_ == 7)
                        {
                            // A type 1 or 7 win gives an aura to every group driver; groups
                            // without a driver (-1) are skipped.
                            for (int i = 0; i < apdat_.groups_.Length; i++)
                            {
                                if (apdat_.groups_[i].driver_ == -1)
                                {
                                    continue;
                                }
                                Character dr = apdat_.characters_[apdat_.groups_[i].driver_];
                                dr.PutAura(true, -1);
                            }
                        }
                    }
                    if (ed.type_ == 1 || ed.type_ == 7)
                    {
                        apdat_.AddPopupMessage(0, LT("<co=0000c8><0></co>が終了しました", ed.name_));
                    }
                }
                apdat_.save_.ints[17] = -1;
                errLine_ = 2015;
                errLine_ = 2016;
                // After a type 2 match, ProcessMatchRaceResult runs, then the opponent character,
                // the entry and the team are set to type -1. battleMatchLog_ is dropped and slot
                // 80 is incremented.
                if (ed.type_ == 2)
                {
                    apdat_.ProcessMatchRaceResult(ed);
                    TeamData team = apdat_.teamData_[ed.racers_[0][0]];
                    Character chara = apdat_.characters_[ed.racers_[0][2]];
                    chara.type_ = -1;
                    ed.type_ = -1;
                    team.type_ = -1;
                    apdat_.battleMatchLog_ = null;
                    apdat_.save_.ints[80]++;
                }
                apdat_.SetPutSkillTrigger(new [] { 113, 116, 117 });
                // For both group/car slot pairs, a car found in state 5 fires event 381 the first
                // time and 382 afterwards, passing its repair coin, and is recorded in history via
                // Destroy.
                for (int ii = 0; ii < 2; ii++)
                {
                    int gi = -1;
                    int gm = -1;
                    if (ii == 0)
                    {
                        gi = apdat_.save_.ints[25];
                        gm = apdat_.save_.ints[26];
                    }
                    else
                    {
                        gi = apdat_.save_.ints[27];
                        gm = apdat_.save_.ints[28];
                    }
                    if (gi == -1 || gm == -1)
                    {
                        continue;
                    }
                    Car gc = apdat_.SearchGarage(gm);
                    if (gc != null && gc.state_ == 5)
                    {
                        int eventId = 382;
                        if (!apdat_.CheckAlreadyEvent(381))
                        {
                            eventId = 381;
                        }
                        int repairCoin = gc.GetRepairCoin();
                        apdat_.ExecEvent(eventId, gc.name_, new [] { repairCoin });
                        apdat_.history_.Destroy(ed, gc, apdat_.groups_[gi].GetDriver());
                    }
                }
                // Clearing slot 24 ends this entry's settlement, and slot 85 is set to 1.
                apdat_.save_.ints[24] = -1;
                apdat_.save_.ints[85] = 1;
            }
            if (apdat_.save_.ints[17] != -1)
            {
                apdat_.save_.ints[17] = -1;
            }
        }
        
        public void ResetPasser()
        {
            // del collects humans whose Update returns false; they are then passed to RemoveHuman,
            // and any exception it throws is swallowed so the steps continue.
            List<Human> del = new List<Human>();
            // 事前処理
            for (int i = 0; i < 600; i++)
            {
                // Each of the 600 steps spawns via Appear, then updates in this order: Update
                // (type 2 humans skipped), removals, UpdateBreak, then UpdateMove with
                // RecordPosition. Lists are walked backwards by index.
                Appear();
                for (int j = apdat_.allHumans_.Size() - 1; j >= 0; j--)
                {
                    Human h = (Human)apdat_.allHumans_.ElementAt(j);
                    if (h.type_ == 2)
                    {
                        continue;
                    }
                    bool flag = h.Update(-1);
                    if (!flag)
                    {
                        del.Add(h);
                        continue;
                    }
                }
                for (int j = 0; j < del.Count; j++)
                {
                    try
                    {
                        RemoveHuman(del[j]);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                for (int j = apdat_.allHumans_.Size() - 1; j >= 0; j--)
                {
                    Human h = (Human)apdat_.allHumans_.ElementAt(j);
                    h.UpdateBreak(-1);
                }
                for (int j = apdat_.allHumans_.Size() - 1; j >= 0; j--)
                {
                    Human h = (Human)apdat_.allHumans_.ElementAt(j);
                    h.UpdateMove(-1);
                    h.RecordPosition();
                }
            }
            // Slot 54 is reset to 0 after the pre-run.
            apdat_.save_.ints[54] = 0;
        }
        
        public void ResetCamera()
        {
            Building building = apdat_.mapFactory_.GetFactoryChip();
            MapChipF[][] mapchips = building.mapchips_;
            // The bounding box uses corner chips: left from the last row's first chip, top from
            // the first chip minus 50, right from the first row's last chip plus 60, and bottom
            // from the last chip plus 29.
            int num = mapchips[mapchips.Length - 1][0].GetDrawX();
            int num2 = mapchips[0][0].GetDrawY() - 50;
            int num3 = mapchips[0][mapchips[0].Length - 1].GetDrawX() + 60;
            int num4 = mapchips[mapchips.Length - 1][mapchips[0].Length - 1].GetDrawY() + 29;
            // The camera is set so the box centre lands in the screen centre. Example: left 100,
            // right 500 and width 240 give 300 - 120 = 180.
            SetCameraPosition(num + (num3 - num) / 2 - GetGameWidth() / 2, num2 + (num4 - num2) / 2 - GetGameHeight() / 2);
        }
        
        private void PlayBGM()
        {
            // State 3 passes -1. Otherwise slot 16 picks the track: 0 or below gives 1, exactly 1
            // gives 2, and higher gives 61.
            if (this.state_ == 3)
            {
                this.apdat_.PlayBgm(-1);
            }
            else
            {
                if (this.apdat_.save_.ints[16] <= 0)
                {
                    this.apdat_.PlayBgm(1);
                }
                else
                {
                    if (this.apdat_.save_.ints[16] <= 1)
                    {
                        this.apdat_.PlayBgm(2);
                    }
                    else
                    {
                        this.apdat_.PlayBgm(61);
                    }
                }
            }
        }
        
        public void ProgressRepair(long nowTime)
        {
            List<Car> cars = new List<Car>();
            List<Group> gats = new List<Group>();
            foreach (Car c in this.apdat_.garage_)
            {
                // Candidate cars are below full durability (speck 0) and not in state 5. The list
                // only gates the work: with no such car, or no free group with members, nothing is
                // replayed.
                if (c.durability_ < c.GetSpeck(0, true, true) && c.state_ != 5)
                {
                    cars.Add(c);
                }
            }
            foreach (Group g in this.apdat_.groups_)
            {
                if (g.GetMemberNum() <= 0 || g.CheckWorkOccupy())
                {
                    continue;
                }
                gats.Add(g);
            }
            if (cars.Count <= 0 || gats.Count <= 0)
            {
                return;
            }
            // The bubble sort orders groups by GetRepairSpeed, fastest first, so faster groups
            // replay their work first.
            for (int i = 0; i < gats.Count - 1; i++)
            {
                for (int j = gats.Count - 1; j > i; j--)
                {
                    if (gats[j - 1].GetRepairSpeed(-1) < gats[j].GetRepairSpeed(-1))
                    {
                        Util.ArrayChange(gats, j - 1, j);
                    }
                }
            }
            foreach (Group g in gats)
            {
                long time = g.mecLastTime_;
                // Work is replayed from mecLastTime_ up to nowTime. With work 0, AutoRepair(true)
                // is tried and a null result stops the loop; any work other than 0 or 3 stops it
                // too.
                while (time < nowTime)
                {
                    if (g.mecWork_ == 0)
                    {
                        Car gc = g.AutoRepair(true);
                        if (gc == null)
                        {
                            break;
                        }
                    }
                    else if (g.mecWork_ == 3)
                    {
                        Car car = g.car_;
                        // dTime is the time left: the repair time for the missing durability minus
                        // the share already done through repair_. Example: 600 ms for the missing
                        // amount, 100 ms per unit and repair_ 0.5 give 550 ms.
                        long dTime = g.GetRepairTime(car, car.GetSpeck(0, true, true) - car.durability_) - (long)(g.GetRepairTime(car, 1.0f) * car.repair_);
                        // Too little elapsed time applies partial progress and stops. Enough time
                        // completes the repair, advances time by dTime, returns the group to work
                        // 0 and clears repair_ if it held this car.
                        if (nowTime - time < dTime)
                        {
                            car.Repair(g.GetRepairProgress(car, nowTime - time), false);
                            break;
                        }
                        else
                        {
                            car.durability_ = car.GetSpeck(0, true, true);
                            car.repair_ = 0;
                            time += dTime;
                            g.SetMechanicWork(0, 0, true);
                            if (g.repair_ == car)
                            {
                                g.repair_ = null;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                // mecLastTime_ is set to nowTime whether or not the loop finished its work.
                g.mecLastTime_ = nowTime;
            }
        }
        
        public int GetFactoryInfoHeight()
        {
            // The bar height eases from 20 to BOTTOM_INFO_BAR_MAX over 3 steps of
            // pullFactoryInfoFrame_.
            int height = Graph.Easing(20, BOTTOM_INFO_BAR_MAX, 3, this.pullFactoryInfoFrame_, 0);
            return height;
        }
        
        public bool Push(string text, int itemId, long num)
        {
            return base.Push(SubForm.MakeDialog(text, itemId, num));
        }
        
        public override bool ProcessEvent(AppEvent evt)
        {
            switch (evt.Type)
            {
                case AppEventType.SOFT_STOP:
                case AppEventType.BACKGROUND_STOP:
                case AppEventType.HOME_STOP:
                case AppEventType.TASK_KILL:
                {
                    bool save = true;
                    // Forms from index 1 up are checked, skipping index 0. Any alive form other
                    // than a menu SubForm (id 5) clears save.
                    for (int i = 1; i < formMan_.GetFormsNum(); i++)
                    {
                        FormBase sf = formMan_.GetForm(i);
                        if (!sf.IsAlive())
                        {
                            continue;
                        }
                        if (sf.GetId() == 5)
                        {
                            if (((SubForm)sf).IsMenu())
                            {
                                continue;
                            }
                        }
                        save = false;
                    }
                    // The stop events return true in every state, but saving happens only in state
                    // 1, and only when this form is on top or no blocking form was found.
                    if (this.state_ != 1)
                    {
                        return true;
                    }
                    FormBase fb1 = this.formMan_.GetTopForm();
                    if (this == fb1 || save)
                    {
                        this.apdat_.SaveGame();
                    }
                    if (evt.Type == AppEventType.SOFT_STOP)
                    {
                        // A SOFT_STOP also clears initialMatchUpdate_ after saving.
                        this.initialMatchUpdate_ = false;
                    }
                    return true;
                }
                case AppEventType.JUST_SECOND:
                {
                    // The version check starts only for APPLI_TYPE 3, with no check thread running
                    // and more than 1800000 ms since the last successful check.
                    if (Config.APPLI_TYPE == 3 && this.threadVersion_ == null && AppData.GetTimeMillis() - this.lastCheckVersionTime_ > 1800000L)
                    {
                        this.threadVersion_ = new JThread(UpdateVersion);
                        this.threadVersion_.Start();
                    }
                    break;
                }
            }
            return false;
        }
        
        public void UpdateVersion()
        {
            KairoService ks = KairoService.GetInstance();
            using (ks.ReadyConnection())
            {
                try
                {
                    ks.ConnectVersion();
                    // Exceptions are swallowed and lastCheckVersionTime_ is updated only on
                    // success. threadVersion_ is cleared in finally, so after a failure the next
                    // JUST_SECOND starts another check.
                    this.latestVersion_ = ks.GetLatestVersion();
                    this.lastCheckVersionTime_ = AppData.GetTimeMillis();
                }
                catch
                {
                }
                finally
                {
                    this.threadVersion_ = null;
                }
            }
        }
        
        public bool CheckLink(MapChip sel, data.ChipModel build)
        {
            bool judge = false;
            // Each true cell of the way map for buildFrame_ is mapped onto the map. The cell index
            // minus (width - 1) - 1 reduces to sel X - width + j. Example: width 3, sel X 10 and j
            // 0 give 7.
            bool[][] map = build.GetWayMap(this.buildFrame_);
            for (int i = 0; i < map.Length; i++)
            {
                for (int j = 0; j < map[i].Length; j++)
                {
                    if (!map[i][j])
                    {
                        continue;
                    }
                    int xi = sel.GetXi() - (build.GetWidthNum() - 1) - 1 + j;
                    int yi = sel.GetYi() - (build.GetHeightNum() - 1) - 1 + i;
                    // The loop does not stop early; judge becomes true if any mapped cell is set
                    // in linkGateMap_.
                    if (this.apdat_.mapFactory_.linkGateMap_[yi][xi])
                    {
                        judge = true;
                    }
                }
            }
            return judge;
        }
    }
}
