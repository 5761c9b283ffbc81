/*
 * Turns one numbered block of saved game state into a byte array and starts a save that uses that
 * packing. PackSave picks the block by id, writes its fields or a count prefix plus each element
 * into a fresh stream, and returns the bytes. Most elements write themselves through their own
 * Serialize. Any id without its own case is looked up in the tables from GetDataList and written
 * as sparse index, length and bytes records. OnSaveGame passes PackSave to the base SaveGame as a
 * delegate, together with the pre and post save and pack hooks and the save_ field.
 */
using System;
using System.Linq;
using java.io;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using game.multiplay;
using game.map;
using system;
using data;

namespace main
{
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// Builds the block for one save id from the current field values. Every call writes into
        /// its own new stream, so earlier calls leave nothing behind in the result.
        /// </summary>
        public byte[] PackSave(int id)
        {
            ByteArrayOutputStream bytes = new ByteArrayOutputStream();

            switch (id)
            {
                case 6:
                    // Block 6 starts with the entry count. Each entry then writes its file id
                    // count as one signed byte, each file id, the script number, the code string
                    // and the four popup ints, in that order.
                    StreamUtil.WriteInt(bytes, popupScriptBuffer_.Size());
                    for (int i = 0; i < popupScriptBuffer_.Size(); i++)
                    {
                        // Each buffered entry is an object array: int[] file ids in slot 0, the
                        // string code in slot 2 and JInteger values in the other slots. Any other
                        // type in a slot makes the cast throw.
                        object[] obj = (object[])popupScriptBuffer_.ElementAt(i);
                        int[] fileId = (int[])obj[0];
                        int script = ((JInteger)obj[1]).IntValue();
                        string code = (string)obj[2];
                        int priority = ((JInteger)obj[3]).IntValue();
                        int popupParam = ((JInteger)obj[4]).IntValue();
                        int popupCacheClear = ((JInteger)obj[5]).IntValue();
                        int popupExecOption = ((JInteger)obj[6]).IntValue();
                        StreamUtil.WriteByte(bytes, (sbyte)fileId.Length);
                        for (int j = 0; j < fileId.Length; j++)
                        {
                            StreamUtil.WriteInt(bytes, fileId[j]);
                        }
                        StreamUtil.WriteInt(bytes, script);
                        StreamUtil.WriteString(bytes, code);
                        StreamUtil.WriteInt(bytes, priority);
                        StreamUtil.WriteInt(bytes, popupParam);
                        StreamUtil.WriteInt(bytes, popupCacheClear);
                        StreamUtil.WriteInt(bytes, popupExecOption);
                    }
                    return bytes.ToByteArray();
                case 3:
                    // The count of filled slots must be written before the entries, so the
                    // character array is scanned twice.
                    int count = 0;
                    for (int i = 0; i < characters_.Length; ++i)
                    {
                        if (characters_[i] != null)
                        {
                            ++count;
                        }
                    }
                    StreamUtil.WriteInt(bytes, count);
                    for (int i = 0; i < characters_.Length; i++)
                    {
                        if (characters_[i] == null) continue;
                        // Each character is preceded by its slot index so it can go back to the
                        // same position. Slots [A, null, B] write 2, then 0 and A, then 2 and B.
                        StreamUtil.WriteInt(bytes, i);
                        characters_[i].Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 2:
                    SerializeHumans(bytes, allHumans_);
                    return bytes.ToByteArray();
                case 1:
                    StreamUtil.WriteInt(bytes, delayEvents_.Count);
                    for (int i = 0; i < delayEvents_.Count; ++i)
                    {
                        DelayEvent d = delayEvents_.ElementAt(i);
                        d.Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 4:
                    // Block 4 has no size prefix. Every long in the three-level report array is
                    // written in order: outer index first, then middle, then inner. A reader must
                    // already know each dimension.
                    for (int i = 0; i < recordReports_.Length; i++)
                    {
                        for (int j = 0; j < recordReports_[i].Length; j++)
                        {
                            for (int k = 0; k < recordReports_[i][j].Length; k++)
                            {
                                StreamUtil.WriteLong(bytes, recordReports_[i][j][k]);
                            }
                        }
                    }
                    return bytes.ToByteArray();
                case 8:
                    // The group count is one signed byte. The loop does not check for null, so
                    // every group slot must be filled.
                    StreamUtil.WriteByte(bytes, (sbyte)groups_.Length);
                    for (int i = 0; i < groups_.Length; ++i)
                    {
                            groups_[i].Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 17:
                    StreamUtil.WriteByte(bytes, (sbyte)garage_.Count);
                    for (int i = 0; i < garage_.Count; ++i)
                    {
                        garage_[i].Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 22:
                    // Single objects write themselves with no prefix of their own.
                    store_.Serialize(bytes);
                    return bytes.ToByteArray();
                case 26:
                    owner_.Serialize(bytes);
                    return bytes.ToByteArray();
                case 27:
                    mapFactory_.Serialize(bytes);
                    return bytes.ToByteArray();
                case 28:
                    StreamUtil.WriteInt(bytes, lotteryGiftBuffer_.Count);
                    for (int i = 0; i < lotteryGiftBuffer_.Count; ++i)
                    {
                        lotteryGiftBuffer_[i].Serialize(bytes, true);
                    }
                    return bytes.ToByteArray();
                case 37:
                    // The item list is copied to an array and written in one call. The 4 is passed
                    // through unchanged.
                    StreamUtil.WriteArray(bytes, (System.Array)usingItems_.ToArray(), 4);
                    return bytes.ToByteArray();
                case 31:
                    // The wait value comes first, then every script index with no count, so the
                    // index array length must be known when reading.
                    StreamUtil.WriteInt(bytes, checkScriptWait_);
                    for (int i = 0; i < checkScriptIndex_.Length; i++)
                    {
                        StreamUtil.WriteInt(bytes, checkScriptIndex_[i]);
                    }
                    return bytes.ToByteArray();
                case 30:
                    StreamUtil.WriteArray(bytes, (System.Array)touchGuide_, 4);
                    return bytes.ToByteArray();
                case 32:
                    StreamUtil.WriteInt(bytes, audienceGifts_.Count);
                    foreach (object[] temp in audienceGifts_)
                    {
                        // Each gift pair is written as its int in slot 0, followed by the DataPack
                        // in slot 1.
                        StreamUtil.WriteInt(bytes, (int)temp[0]);
                        ((DataPack)temp[1]).Serialize(bytes, true);
                    }
                    return bytes.ToByteArray();
                case 34:
                    // Both match logs are written, slot 0 before slot 1. Both lists must exist.
                    StreamUtil.WriteArray(bytes, (System.Array)matchLog_[0].ToArray(), 4);
                    StreamUtil.WriteArray(bytes, (System.Array)matchLog_[1].ToArray(), 4);
                    return bytes.ToByteArray();
                case 35:
                    StreamUtil.WriteInt(bytes, defaultOnlineTeams_.Length);
                    foreach (OnlineTeam temp in defaultOnlineTeams_)
                    {
                        temp.Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 36:
                    StreamUtil.WriteInt(bytes, reserveTask_.Count);
                    foreach (ReserveTask temp in reserveTask_)
                    {
                        temp.Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 39:
                    StreamUtil.WriteInt(bytes, salePartsList_.Count);
                    foreach (Parts temp in salePartsList_)
                    {
                        temp.Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 44:
                    history_.Serialize(bytes);
                    return bytes.ToByteArray();
                case 45:
                    StreamUtil.WriteInt(bytes, keepChindons_.Count);
                    for (int i = 0; i < keepChindons_.Count; ++i)
                    {
                        keepChindons_[i].Serialize(bytes);
                    }
                    return bytes.ToByteArray();
                case 47:
                    StreamUtil.WriteArray(bytes, (System.Array)compensations_.ToArray(), 4);
                    return bytes.ToByteArray();
                case 48:
                    // Block 48 is always saved as an empty array.
                    return new byte[0];
                case 49:
                    bytes.Reset();
                    // This block holds only the high score.
                    StreamUtil.WriteLong(bytes, playPointHighScore_);
                    return bytes.ToByteArray();
                case 0:
                    // Block 0 comes entirely from the service's WriteGame, so the local stream is
                    // not used.
                    return system.KairoService.GetInstance().WriteGame();
                default:
                    // A scratch stream for each table element, so its byte length can be known
                    // before it is written.
                    ByteArrayOutputStream byteArrayOutputStream = new ByteArrayOutputStream();
                    // Each row is a BaseData[] table in slot 0 and its JInteger save id in slot 1.
                    // Only the first row whose id matches and whose table is not null gets
                    // written.
                    object[][] dataList = GetDataList();
                    for (int i = 0; i < dataList.Length; ++i)
                    {
                        BaseData[] data = (BaseData[])dataList[i][0];
                        int dataId = ((JInteger)dataList[i][1]).IntValue();
                        if (id != dataId || data == null)
                        {
                            continue;
                        }

                        // count shares scope with case 3 across the switch, so it has to be set
                        // back to zero here.
                        count = 0;
                        for (int j = 0; j < data.Length; ++j)
                        {
                            if (data[j] != null)
                            {
                                ++count;
                            }
                        }
                        // The header holds the table length and the number of filled entries. A
                        // table of length 5 with entries at 1 and 3 writes 5 and 2, then index 1,
                        // its length and bytes, then the same for index 3.
                        StreamUtil.WriteInt(bytes, data.Length);
                        StreamUtil.WriteInt(bytes, count);
                        for (int j = 0; j < data.Length; ++j)
                        {
                            if (data[j] == null)
                            {
                                continue;
                            }

                            // Clearing the scratch stream keeps each record to one element.
                            // Without it, the bytes of earlier elements would be repeated in front
                            // of later ones.
                            byteArrayOutputStream.Reset();
                            data[j].Serialize(byteArrayOutputStream);
                            byte[] b = byteArrayOutputStream.ToByteArray();
                            StreamUtil.WriteInt(bytes, j);
                            // The byte length before each element lets a reader size the record or
                            // skip it without parsing it.
                            StreamUtil.WriteInt(bytes, b.Length);
                            StreamUtil.Write(bytes, b);
                        }

                        return bytes.ToByteArray();
                    }
                    // An unmatched id, or a matching row with a null table, gives an empty block.
                    return new byte[0];
            }
        }

        public override void OnSaveGame(bool auto)
        {
            // The last argument is true only when Config.DEBUG is set and Config.PTW is not.
            base.SaveGame(auto, save_,
                    new SaveRecorder.PackMethod(PackSave),
                    new SaveRecorder.PreSaveMethod(PreSaveGame),
                    new SaveRecorder.PostSaveMethod(PostSaveGame),
                    new SaveRecorder.PrePackMethod(PrePackSave),
                    new SaveRecorder.PostPackMethod(PostPackSave),
                    Config.DEBUG && (!Config.PTW));
        }
    }
}
