/*
 * Holds one research technology entry. Load fills its fixed data from one tab-separated row, and
 * NewGame resets its progress and decides whether it starts found. Serialize and Deserialize save
 * and restore only state_, new_ and level_, in that order. CheckTerm and Find switch state_ to 1
 * and run the find script through the shared AppData. The level limit, level-up cost and boost
 * value are read from the loaded arrays.
 */
using System;
using java.io;
using kairo.unity.util;
using main;

namespace data
{
    public class TechnologyData : BaseData
    {
        /// <summary>
        /// This bit of flag_ is tested by NewGame through base.Check(1L); when it is set, the entry
        /// starts found.
        /// </summary>
        public const int FLAG_INIT_FIND = 0x1;
        public const int STATE_UNFINDED = 0;
        public const int STATE_FINDED = 1;
        public const int ID_GT = 0;
        public const int ID_SPORTS = 1;
        public const int ID_RACING = 2;
        public const int ID_RALLY = 3;
        /// <summary>
        /// Shared by all entries and filled from AppData.GetInstance the first time an entry is
        /// built from a row.
        /// </summary>
        public static AppData apdat_;
        public string name_;
        public int icon_;
        public int[] laboLevels_;
        public int[] levelCost_;
        public int reinforceType_;
        public int reinforceValue_;
        public int timing_;
        public int[][] termsScript_;
        public int[][] findsScript_;
        public string explain_;
        public int level_;
        public int levelMax_;
        public int state_;
        public Boolean new_;
        public TechnologyData()
        {
        }

        public TechnologyData(int id, string src)
        {
            if (apdat_ == null)
            {
                apdat_ = AppData.GetInstance();
            }
            Load(id, src);
        }

        /// <summary>
        /// Columns in order: name, icon, labo levels, level costs, reinforce type, reinforce value,
        /// timing, terms script, finds script, explain and flag. A row with fewer than 11 columns
        /// throws when indexing past the array end.
        /// </summary>
        public void Load(int id, string src)
        {
            int num = 0;
            string[] array = StringUtil.Split(src, "\t");
            base.id_ = id;
            this.name_ = array[num++];
            this.icon_ = java.lang.JInteger.ParseInt(array[num++]);
            this.laboLevels_ = Util.GetIntArray(array[num++]);
            this.levelCost_ = Util.GetIntArray(array[num++]);
            this.reinforceType_ = java.lang.JInteger.ParseInt(array[num++]);
            this.reinforceValue_ = java.lang.JInteger.ParseInt(array[num++]);
            this.timing_ = java.lang.JInteger.ParseInt(array[num++]);
            this.termsScript_ = EventData.ReadScript(array[num++]);
            this.findsScript_ = EventData.ReadScript(array[num++]);
            this.explain_ = array[num++];
            this.flag_ = java.lang.JInteger.ParseInt(array[num++]);
        }

        /// <summary>
        /// new_ is raised only on the move from 0 to 1; other changes keep its current value.
        /// </summary>
        public void ChangeState(int state)
        {
            if (this.state_ == 0 && state == 1)
            {
                this.new_ = true;
            }
            this.state_ = state;
        }

        /// <summary>
        /// levelMax_ is one past the last cost that is not -1, so {100, 250, -1} gives 2. The entry
        /// starts found when its FLAG_INIT_FIND bit is set or laboLevels_[0] or laboLevels_[1] is
        /// 1. Passing through ChangeState(0) first makes that start also set new_.
        /// </summary>
        public override void NewGame()
        {
            this.state_ = 0;
            this.new_ = false;
            this.level_ = 0;
            for (int i = this.levelCost_.Length - 1; i >= 0; i--)
            {
                if (this.levelCost_[i] != -1)
                {
                    this.levelMax_ = i + 1;
                    break;
                }
            }
            this.ChangeState(0);
            if (base.Check(1L) || this.laboLevels_[0] == 1 || this.laboLevels_[1] == 1)
            {
                this.ChangeState(1);
            }
        }

        /// <summary>
        /// Reads state_, new_ and level_ in the order Serialize writes them; levelMax_ is not
        /// stored and comes from NewGame.
        /// </summary>
        public override void Deserialize(InputStream stream)
        {
            this.state_ = (int)StreamUtil.ReadByte(stream);
            this.new_ = StreamUtil.ReadBoolean(stream);
            this.level_ = (int)StreamUtil.ReadByte(stream);
        }

        public override void Serialize(OutputStream os)
        {
            StreamUtil.WriteByte(os, (sbyte)this.state_);
            StreamUtil.WriteBoolean(os, this.new_);
            StreamUtil.WriteByte(os, (sbyte)this.level_);
        }

        public override int GetTiming()
        {
            return this.timing_;
        }

        /// <summary>
        /// A passing terms script finds the entry with the popup shown.
        /// </summary>
        public override bool CheckTerm()
        {
            bool flag = apdat_.CheckTermScript(this.termsScript_);
            if (flag)
            {
                this.Find();
            }
            return flag;
        }

        public override bool CheckNotFind()
        {
            return this.state_ == 0;
        }

        public void Find()
        {
            this.Find(true);
        }

        public void Find(Boolean popup)
        {
            this.ChangeState(1);
            apdat_.ExecuteScript(this.findsScript_, popup, this.name_, null, 0);
        }

        /// <summary>
        /// Without a given building, the highest-level building in modelBuildings_[204] is used.
        /// The loop walks down from that level to the nearest laboLevels_ entry that is not -1:
        /// with {-1, 2, -1, 4} and level 2 it returns 2. A level past the array end starts from the
        /// last entry. With no map factory or no usable entry the result is 0.
        /// </summary>
        public int GetLevelLimit(game.map.Building labo = null)
        {
            AppData instance = AppData.GetInstance();
            if (instance.mapFactory_ == null)
            {
                return 0;
            }
            if (labo == null)
            {
                for (int i = 0; i < instance.mapFactory_.modelBuildings_[204].Count; i++)
                {
                    if (labo == null || labo.level_ < instance.mapFactory_.modelBuildings_[204][i].level_)
                    {
                        labo = instance.mapFactory_.modelBuildings_[204][i];
                    }
                }
            }
            int num = 0;
            if (labo != null)
            {
                num = labo.level_;
            }
            for (int j = num; j >= 0; j--)
            {
                if (j < this.laboLevels_.Length && this.laboLevels_[j] != -1)
                {
                    return this.laboLevels_[j];
                }
            }
            return 0;
        }

        public int GetLevelMax()
        {
            return this.levelMax_;
        }

        /// <summary>
        /// Returns -1 once level_ is past the end of levelCost_.
        /// </summary>
        public int GetLevelUpCost()
        {
            if (this.level_ < this.levelCost_.Length)
            {
                return this.levelCost_[this.level_];
            }
            return -1;
        }

        /// <summary>
        /// Reinforce type -1 gives no bonus. Otherwise the value for the level, by default the
        /// current one, comes from Graph.Easing between 0 and reinforceValue_ over levelMax_ steps.
        /// </summary>
        public int GetReinforceValue(int level = -1)
        {
            if (this.reinforceType_ == -1)
            {
                return 0;
            }
            if (level == -1)
            {
                level = this.level_;
            }
            return kairo.unity.graph.Graph.Easing(0, this.reinforceValue_, this.levelMax_, level, 0);
        }
    }
}
