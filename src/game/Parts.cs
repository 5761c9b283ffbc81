/*
 * Models one owned part as an index into AppData.partsData_ plus level, experience, grade and
 * flags. Every stat, cost and price is worked out on demand from the model's rarity and these
 * values. Grade raises both the level cap and several multipliers, which is why SetGrade clamps
 * the level again. exp_ is the amount gathered toward the next level; GetLevelUpInfo previews how
 * added experience turns into levels. The garage and the store find a part by reference, not by
 * value.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// チームのパーツ1個: モデル(PartsData), レベル, 経験値, グレード, 特性
	// 性能はモデルの値をレベルとグレードで上げたもの
	public class Parts
	{
		public const int GRADE_LIMIT = 3;
		public const int LEVEL_RATE = 5;
		public const int GRADE_RATE = 20;

		public int modelId_ = -1;
		public int level_ = 1;
		public int exp_;
		public int grade_;
		public int feature_ = -1;
		public bool lock_;
		public bool new_;
		public bool read_;

		public Parts()
		{
		}

		public Parts(Parts src)
		{
			modelId_ = src.modelId_;
			level_ = src.level_;
			exp_ = src.exp_;
			grade_ = src.grade_;
			feature_ = src.feature_;
			lock_ = src.lock_;
			new_ = src.new_;
			read_ = src.read_;
		}

		public Parts(PartsData data, TeamData team)
		{
			Init(data);
		}

		public void Init(PartsData data)
		{
			modelId_ = data.id_;
			level_ = 1;
			exp_ = 0;
			grade_ = 0;
			feature_ = -1;
			lock_ = false;
			new_ = true;
			read_ = false;
		}

		public PartsData GetData()
		{
			return AppData.GetInstance().partsData_[modelId_];
		}

		public PartsTypeData GetPartsType()
		{
			return GetData().GetPartsType();
		}

		public string GetName()
		{
			string name = GetData().name_;
			return grade_ > 0 ? name + "+" + grade_ : name;
		}

		public string GetExplain()
		{
			return GetData().explain_;
		}

		public int GetImage()
		{
			return GetData().image_;
		}

		public int GetRare()
		{
			return Math.Min(GetData().rare_ + grade_, 5);
		}

		public bool HasLevel()
		{
			return GetLevelMax() > 1;
		}

		public int GetLevelMax()
		{
			// Rare 2, grade 1 gives a cap of 10 + 10 + 5 = 25.
			return 10 + GetData().rare_ * 5 + grade_ * 5;
		}

		public int GetGradeLimit()
		{
			return GRADE_LIMIT;
		}

		public void LevelUp()
		{
			level_ = Math.Min(level_ + 1, GetLevelMax());
		}

		public void GradeUp()
		{
			SetGrade(grade_ + 1);
		}

		public void SetGrade(int grade)
		{
			grade_ = Math.Max(0, Math.Min(grade, GetGradeLimit()));
			// Clamping again keeps the level valid when a lower grade shrinks the cap.
			level_ = Math.Min(level_, GetLevelMax());
		}

		// グレード0〜3、上ほど出にくい。bonus(%)で上がる
		public void SetRandomGrade(int bonus)
		{
			// With the roll taken minus the bonus, a result below 2 gives grade 3, below 8 grade
			// 2, below 20 grade 1; a bonus of 10 turns a roll of 25 into 15, grade 1.
			int r = Util.Random(100) - bonus;
			SetGrade(r < 2 ? 3 : r < 8 ? 2 : r < 20 ? 1 : 0);
		}

		public void SetRandomFeature()
		{
			var f = AppData.GetInstance().partsFeatureData_;
			feature_ = (f != null && f.Length > 0 && Util.Random(100) < 30) ? Util.Random(f.Length) : -1;
		}

		public int GetNextExp(int level = -1)
		{
			if (level == -1)
			{
				level = level_;
			}
			if (level >= GetLevelMax())
			{
				return -1;
			}
			// Needed experience grows with level and rarity: level 3 at rare 1 needs 50 * 3 * 3 =
			// 450, and -1 means the cap is reached.
			return 50 * level * (GetData().rare_ + 2);
		}

		// expを足したときに上がるレベル数と残りの経験値
		public int[] GetLevelUpInfo(int exp)
		{
			int level = level_;
			int e = exp_ + exp;
			// Experience is spent level by level until it runs short or the cap is hit, and at the
			// cap the rest is dropped to 0. For example, rare 0, level 1, exp 0 plus 350: level 1
			// costs 100 and level 2 costs 200, so the result is {2, 50}.
			while (GetNextExp(level) != -1 && e >= GetNextExp(level)) {
				e -= GetNextExp(level);
				level++;
			}
			if (GetNextExp(level) == -1)
			{
				e = 0;
			}
			return new int[] { level - level_, e };
		}

		public int GetComposeExp()
		{
			return 30 * (GetData().rare_ + 1) * (grade_ + 1);
		}

		public bool IsCompose()
		{
			return HasLevel() && GetNextExp() != -1;
		}

		public int GetPerformance(int perf)
		{
			int v = GetData().GetPerformance(perf);
			// Entries whose PERPARAMS row has 0 in column 5 stay unscaled. The others gain 5% per
			// level above 1 and 20% per grade, e.g. base 40 at level 3, grade 1 gives 40 * 130 /
			// 100 = 52.
			if (perf >= 0 && perf < PartsData.PERPARAMS.Length && PartsData.PERPARAMS[perf][5] == 0)
			{
				return v;
			}
			return v * (100 + (level_ - 1) * LEVEL_RATE + grade_ * GRADE_RATE) / 100;
		}

		public string GetPerformanceText(int perf)
		{
			int v = GetPerformance(perf);
			return (v > 0 ? "+" : "") + v;
		}

		// 全性能を性能id順に(PartsData.PERPARAMSの添字)
		public int[] GetPerformances(Character driver)
		{
			int[] r = new int[PartsData.PERPARAMS.Length];
			// Each entry adds into the slot named by its first value; ids outside PERPARAMS are
			// skipped.
			foreach (int[] p in GetData().performance_) {
				if (p[0] >= 0 && p[0] < r.Length)
				{
					r[p[0]] += GetPerformance(p[0]);
				}
			}
			return r;
		}

		public int GetWeight()
		{
			return GetData().GetPerformance(1);
		}

		public int GetFuelCost(int level)
		{
			return GetData().GetFuelCost(level == -1 ? level_ : level);
		}

		public Car GetEquipCar()
		{
			foreach (Car c in AppData.GetInstance().garage_) {
				// The search compares by reference, so a copy made with the copy constructor is
				// never found on a car.
				if (c.parts_ != null && Array.IndexOf(c.parts_, this) != -1)
				{
					return c;
				}
			}
			return null;
		}

		// このパーツのグレード上げに使える倉庫の同じモデルのパーツ
		public List<DataPack> GetEvolutionParts()
		{
			List<DataPack> r = new List<DataPack>();
			foreach (DataPack d in Store.GetInstance().stock_) {
				Parts p = d.Get<Parts>();
				// This part itself and locked parts are never offered.
				if (p != null && p != this && !p.lock_ && p.modelId_ == modelId_)
				{
					r.Add(d);
				}
			}
			return r;
		}

		public int GetEvolutionCost()
		{
			return 1000 * (GetData().rare_ + 1) * (grade_ + 1);
		}

		public long GetPrice()
		{
			int r = GetData().rare_ + 1;
			// Price grows with the square of rarity + 1: rare 2, grade 0 gives 9000. The purchase
			// price is half of that at level 1 (4500), and each further level adds 5% of the
			// price.
			return 1000L * r * r * (grade_ + 1);
		}

		public long GetPurchasePrice()
		{
			return GetPrice() * (100 + (level_ - 1) * 10) / 200;
		}

		public int GetPoint()
		{
			return 0;
		}

		public int GetMedal()
		{
			return 0;
		}

		public void Serialize(OutputStream os)
		{
			// Field order and widths must stay in step with Deserialize: level is a short, grade
			// and feature are bytes.
			StreamUtil.WriteInt(os, modelId_);
			StreamUtil.WriteShort(os, (short)level_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteByte(os, (sbyte)grade_);
			StreamUtil.WriteByte(os, (sbyte)feature_);
			StreamUtil.WriteBoolean(os, lock_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteBoolean(os, read_);
		}

		public void Deserialize(InputStream stream)
		{
			modelId_ = StreamUtil.ReadInt(stream);
			level_ = StreamUtil.ReadShort(stream);
			exp_ = StreamUtil.ReadInt(stream);
			grade_ = StreamUtil.ReadByte(stream);
			feature_ = StreamUtil.ReadByte(stream);
			lock_ = StreamUtil.ReadBoolean(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			read_ = StreamUtil.ReadBoolean(stream);
		}
	}
}
