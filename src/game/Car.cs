/*
 * Models one garage car as a model record from the CarData table plus its own numbers: stored
 * specs, level, grade, experience, durability, nitro, KERS and up to eight part slots. Effective
 * values are computed on each call by GetSpeck, which scales a stored spec by level and grade and
 * then folds in the summed performance of the equipped parts. Changing level or parts therefore
 * moves the durability limit, weight and repair cost. SetEquip moves parts between the Store and
 * other cars and shifts durability by the change in the limit. Serialize and Deserialize must keep
 * the same field order.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// ガレージの車(見本・ライバル・くじの車も): モデル(CarData)と自分の性能値・レベル・グレード・
	// ダメージ・燃料・ニトロ・KERS、装着パーツ
	public class Car
	{
		/// <summary>
		/// Sizes speck_ and driveBonus_; the constructor ignores model specs beyond this count.
		/// </summary>
		public const int SPECK_NUM = 28;
		public const int PARTS_NUM = 8;
		/// <summary>
		/// SetGrade clamps the grade to 0..3; the grade then caps the level, part slots and nitro
		/// tanks.
		/// </summary>
		public const int GRADE_LIMIT = 3;

		/// <summary>
		/// Spec index 0 is the durability limit. SPECK_A shares the value 0.
		/// </summary>
		public const int SP_MAX_DURABILITY = 0;
		public const int SPECK_A = 0;
		public const int SPECK_0 = 22;
		public const int SP_WEIGHT = 26;
		public const int ROAD_SPECK = -1;

		/// <summary>
		/// Only OWN (0) lets a car enter races, change parts or serve as evolution material.
		/// ChangeState(ST_BROKEN) also zeroes durability.
		/// </summary>
		public const int OWN = 0;
		public const int ST_DEVELOP = 1;
		public const int ST_BROKEN = 5;
		public const int ST_NOWORK = 9;
		public const int ST_DEL = 10;

		/// <summary>
		/// The nitro maximum is capacity times tank count. Grade 2 gives 3 tanks, so 270.
		/// </summary>
		public const int NITRO_TANK_CAPACITY = 90;
		public const int KERS_CAPACITY = 100;

		// 向きごとの排気位置 x, y(車の後ろの少し上)と奥行き(手前が+)、向きは GetDirect の順(0=右上から時計回り)
		public static readonly int[][] NITROBOOST = new int[][] {
			new int[] { -7, 0, 7 }, new int[] { -10, -4, 0 }, new int[] { -7, -8, -7 }, new int[] { 0, -10, -10 },
			new int[] { 7, -8, -7 }, new int[] { 10, -4, 0 }, new int[] { 7, 0, 7 }, new int[] { 0, 2, 10 },
		};

		// スロットごとの装着種別(パーツ種別id)、-1は追加できる種別なら何でも
		static readonly int[] EQUIP_CATEGORY = { 0, 1, 2, 4, -1, -1, -1, -1 };

		public int id_ = -1;
		public int base_;
		public string name_ = "";
		public int color_;
		public int grade_;
		public int level_ = 1;
		public int exp_;
		public int state_;
		public int durability_;
		/// <summary>
		/// Fraction of a repair point carried between Repair calls.
		/// </summary>
		public float repair_;
		public int nitro_;
		public int kers_;
		public int drive_ = -1;
		public int analyzeData_;
		/// <summary>
		/// Stored base values, without level, grade or part effects.
		/// </summary>
		public int[] speck_ = new int[SPECK_NUM];
		public int[] driveBonus_ = new int[SPECK_NUM];
		public Parts[] parts_ = new Parts[PARTS_NUM];
		public CarKit devKit_;
		public bool lock_;
		public bool isLots_;
		public bool sample_;
		public bool mob_;
		/// <summary>
		/// -1 means no limit has been recorded yet; the first SetEquip records one through
		/// BeginEquip.
		/// </summary>
		int equipMax_ = -1;

		public Car()
		{
		}

		/// <summary>
		/// A missing table or an out-of-range base leaves every default in place, including the
		/// empty name.
		/// </summary>
		public Car(int id, int color, int baseId, int drive = -1)
		{
			id_ = id;
			color_ = color;
			base_ = baseId;
			drive_ = drive;
			CarData[] table = Ap.carData_;
			CarData data = table != null && baseId >= 0 && baseId < table.Length ? table[baseId] : null;
			if (data == null)
			{
				return;
			}
			name_ = data.name_;
			int n = data.specks_ == null ? 0 : Math.Min(SPECK_NUM, data.specks_.Length);
			for (int i = 0; i < n; i++)
			{
				speck_[i] = data.GetSpeck(i, null, true, false);
			}
			// Runs after the specs are filled, so durability starts at the full level-1, grade-0
			// limit; parts_ is still empty here.
			durability_ = GetSpeck(SP_MAX_DURABILITY, true, true);
			kers_ = GetKersCapacity();
		}

		/// <summary>
		/// Deep-copies the spec arrays and each part, so changing the copy's parts leaves src
		/// alone. devKit_ is shared, equipMax_ restarts at -1.
		/// </summary>
		public Car(Car src)
		{
			id_ = src.id_;
			base_ = src.base_;
			name_ = src.name_;
			color_ = src.color_;
			grade_ = src.grade_;
			level_ = src.level_;
			exp_ = src.exp_;
			state_ = src.state_;
			durability_ = src.durability_;
			repair_ = src.repair_;
			nitro_ = src.nitro_;
			kers_ = src.kers_;
			drive_ = src.drive_;
			analyzeData_ = src.analyzeData_;
			speck_ = (int[])src.speck_.Clone();
			driveBonus_ = (int[])src.driveBonus_.Clone();
			parts_ = new Parts[src.parts_.Length];
			for (int i = 0; i < parts_.Length; i++) {
				if (src.parts_[i] != null)
				{
					parts_[i] = new Parts(src.parts_[i]);
				}
			}
			devKit_ = src.devKit_;
			lock_ = src.lock_;
			isLots_ = src.isLots_;
			sample_ = src.sample_;
			mob_ = src.mob_;
		}

		static AppData Ap { get { return AppData.GetInstance(); } }

		public CarData GetData()
		{
			// Indexes the table directly, so base_ must be a valid model id.
			return Ap.carData_[base_];
		}

		public DriveData GetDrive()
		{
			return drive_ < 0 ? null : Ap.driveData_[drive_];
		}

		public BodyStyleData GetBodyStyle()
		{
			return GetData().GetBodyStyle();
		}

		public SkillData GetFeature()
		{
			int f = GetData().feature_;
			return f < 0 ? null : Ap.skillData_[f];
		}

		public int GetSkillValue(SkillData.Script script)
		{
			return GetData().GetSkillValue(script);
		}

		public int GetTire()
		{
			return GetData().tire_;
		}

		public Seb GetSeb()
		{
			return Ap.resVehicle_.seb[GetData().sebId_];
		}

		public int GetRank()
		{
			return (int)GetData().GetRank();
		}

		public int GetRare()
		{
			// The model's rarity plus the grade, capped at 5: rarity 4 at grade 3 gives 5.
			return Math.Min(GetData().rare_ + grade_, 5);
		}

		/// <summary>
		/// A custom name is kept unless it is empty or starts with the model name. Otherwise the
		/// model supplies its name for that grade.
		/// </summary>
		public static string GetEvolutionName(CarData data, string name, int grade)
		{
			if (name != null && name.Length > 0 && !name.StartsWith(data.name_))
			{
				return name;
			}
			return data.GetName(grade);
		}

		// ---- 性能 ----

		// スペック値: 車自身の値をレベルとグレードで上げ(bonus)、装着パーツの分を足す(parts)
		public int GetSpeck(int index, bool withParts = true, bool withBonus = true)
		{
			if (index < 0 || index >= speck_.Length)
			{
				return 0;
			}
			int v = speck_[index];
			// Indices 1 to 3 gain 2% per level above 1 plus 10% per grade. Stored 200 at level 6,
			// grade 1: 200 + 200*20/100 = 240, using integer division.
			if (withBonus && index >= 1 && index <= 3)
			{
				v += v * ((level_ - 1) * 2 + grade_ * 10) / 100;
			}
			// Durability gains 1% per level above 1: 500 at level 11 becomes 550.
			if (withBonus && index == SP_MAX_DURABILITY)
			{
				v += v * (level_ - 1) / 100;
			}
			if (withParts) {
				int[] perfs = GetPartsPerformance(null);
				for (int i = 0; i < perfs.Length; i++) {
					// Column 2 of a PERPARAMS row names the spec that this performance entry
					// changes.
					if (perfs[i] == 0 || PartsData.PERPARAMS[i][2] != index)
					{
						continue;
					}
					// When the spec's 1024 flag is set, a positive part value replaces the running
					// value instead of adding to it; the last such entry wins.
					if (BitUtil.Check(CarData.SPECKPARAMS[index][4], 1024) && perfs[i] > 0)
					{
						v = perfs[i];
					}
					else
					{
						v += perfs[i];
					}
				}
			}
			return v;
		}

		// GetSpeckと同じ、パーツの特性はレース中の効き方で
		public int GetSpeck2(int index, bool withParts, bool withBonus)
		{
			int v = GetSpeck(index, withParts, withBonus);
			// Each part with feature 0 raises index 9, and each part with feature 1 raises index
			// 8, by that feature's percentage. The raises compound: two 10% parts on 100 give 110,
			// then 121.
			if (withParts && (index == 8 || index == 9)) {
				var features = Ap.partsFeatureData_;
				foreach (Parts p in parts_) {
					if (p == null)
					{
						continue;
					}
					if (p.feature_ == 0 && index == 9)
					{
						v += v * features[0].value_ / 100;
					}
					if (p.feature_ == 1 && index == 8)
					{
						v += v * features[1].value_ / 100;
					}
				}
			}
			return v;
		}

		// 装着パーツの性能の合計(性能id順)
		public int[] GetPartsPerformance(Character driver)
		{
			// The result is sized by PERPARAMS; longer arrays returned by a part are cut to that
			// size.
			int[] r = new int[PartsData.PERPARAMS.Length];
			foreach (Parts p in parts_) {
				if (p == null)
				{
					continue;
				}
				int[] a = p.GetPerformances(driver);
				for (int i = 0; i < r.Length && i < a.Length; i++)
				{
					r[i] += a[i];
				}
			}
			return r;
		}

		public int GetWeight()
		{
			return GetSpeck(SP_WEIGHT, true, true);
		}

		public int GetFuelCost(bool withParts)
		{
			// 10 plus 5 per rank, plus each equipped part's own cost.
			int v = 10 + GetRank() * 5;
			if (withParts) {
				foreach (Parts p in parts_)
				{
					if (p != null)
					{
						v += p.GetFuelCost(-1);
					}
				}
			}
			return v;
		}

		public int GetNitroTankNum()
		{
			return Math.Min(1 + grade_, 4);
		}

		public int GetNitroTankCapacity()
		{
			return NITRO_TANK_CAPACITY;
		}

		public int GetNitroMax()
		{
			return GetNitroTankCapacity() * GetNitroTankNum();
		}

		public int GetKersCapacity()
		{
			return KERS_CAPACITY;
		}

		// ---- 状態 ----

		public void ChangeState(int state)
		{
			state_ = state;
			if (state == ST_BROKEN)
			{
				durability_ = 0;
			}
		}

		public bool IsDevelop()
		{
			return state_ == ST_DEVELOP;
		}

		public bool CanEntry(EntryData entry)
		{
			return state_ == OWN && durability_ > 0 && !sample_;
		}

		public bool IsFameEntry()
		{
			CarRecord r = GetData().fameRecord_;
			// Matches the model's fame record only when model, grade and color are all the same.
			return r != null && r.GetData() == GetData() && r.grade_ == grade_ && r.color_ == color_;
		}

		public int GetGroup()
		{
			// Compares references, so a copy of a group's car never matches; returns -1 when no
			// group holds this car.
			Group[] groups = Ap.groups_;
			for (int i = 0; i < groups.Length; i++) {
				if (groups[i] != null && groups[i].car_ == this)
				{
					return i;
				}
			}
			return -1;
		}

		// 修理を進める。端数は1ポイントになるまでrepair_に持つ
		public void Repair(float amount, bool carry)
		{
			// repair_ 0.4 plus amount 1.8 gives 2.2. Two whole points go to durability, clamped to
			// the limit, and 0.2 stays only when carry is set and the car is not yet full.
			int max = GetSpeck(SP_MAX_DURABILITY, true, true);
			repair_ += amount;
			int whole = (int)repair_;
			durability_ = Math.Max(0, Math.Min(durability_ + whole, max));
			repair_ -= whole;
			if (!carry || durability_ >= max)
			{
				repair_ = 0;
			}
			// Reaching the full limit brings a broken car back to OWN.
			if (durability_ >= max && state_ == ST_BROKEN)
			{
				state_ = OWN;
			}
		}

		public int GetRepairPoint()
		{
			// Missing durability times (rank + 1): 30 missing at rank 2 costs 90.
			return Math.Max(0, GetSpeck(SP_MAX_DURABILITY, true, true) - durability_) * (GetRank() + 1);
		}

		public int GetRepairCoin()
		{
			return 1 + GetRank();
		}

		// ---- レベルとグレード ----

		public int GetLevelMax()
		{
			// 30 plus 10 per grade: grade 3 allows level 60.
			return 30 + grade_ * 10;
		}

		public int GetNextExp()
		{
			if (level_ >= GetLevelMax())
			{
				return -1;
			}
			return GetData().GetNextExp(level_);
		}

		public int[] GetLevelUpInfo(int exp)
		{
			// Simulates a gain without changing the car and returns {levels gained, leftover exp}.
			// From level 5 with exp_ 40, a gain of 100, a next of 80 at level 5 and 120 at level
			// 6: 140 leaves 60 at level 6, then 60 < 120 stops, giving {1, 60}.
			int level = level_;
			int e = exp_ + exp;
			while (level < GetLevelMax()) {
				int next = GetData().GetNextExp(level);
				if (next <= 0 || e < next)
				{
					break;
				}
				e -= next;
				level++;
			}
			// Leftover experience is dropped once the cap is reached.
			if (level >= GetLevelMax())
			{
				e = 0;
			}
			return new int[] { level - level_, e };
		}

		public void LevelUp()
		{
			SetLevel(level_ + 1);
		}

		public void SetLevel(int level)
		{
			// Keeps the damage taken: durability moves by the change in the limit. A limit going
			// from 500 to 550 takes durability from 300 to 350, never below 0.
			int max = GetSpeck(SP_MAX_DURABILITY, true, true);
			level_ = Math.Max(1, Math.Min(level, GetLevelMax()));
			durability_ = Math.Max(0, durability_ + GetSpeck(SP_MAX_DURABILITY, true, true) - max);
		}

		public int GetGradeLimit()
		{
			return GRADE_LIMIT;
		}

		public void SetGrade(int grade)
		{
			// Does not re-clamp the level or durability to the new grade.
			grade_ = Math.Max(0, Math.Min(grade, GetGradeLimit()));
		}

		// 素材にできる同じモデルの車(ガレージ)とキット(倉庫)
		public List<DataPack> GetEvolutionCars()
		{
			// Collects other OWN, unlocked cars of the same base id, plus the Store's unlocked
			// kits of the same model (those kits are returned as the stored packs).
			List<DataPack> r = new List<DataPack>();
			foreach (Car c in Ap.garage_) {
				if (c != this && c.base_ == base_ && c.state_ == OWN && !c.lock_)
				{
					r.Add(new DataPack(c));
				}
			}
			foreach (DataPack d in Store.GetInstance().kits_) {
				CarKit k = d.Get<CarKit>();
				if (k != null && !k.lock_ && k.car_ == GetData())
				{
					r.Add(d);
				}
			}
			return r;
		}

		public int GetEvolutionCost()
		{
			// Rank 1, grade 0: 5000 * 2 * 1 = 10000.
			return 5000 * (GetRank() + 1) * (grade_ + 1);
		}

		public long GetEvolutionTime()
		{
			return Ap.GetEvolutionTime(new DataPack(this));
		}

		// ---- お金 ----

		public long GetPrice()
		{
			int r = GetRank() + 1;
			// 10000 times (rank + 1) squared times (grade + 1), computed in long: rank 2, grade 1
			// gives 180000.
			return 10000L * r * r * (grade_ + 1);
		}

		public int GetSalePrice()
		{
			// A third of the price at level 1, plus 5 points per level: at level 11, 150/300 of
			// 180000 is 90000.
			return (int)(GetPrice() * (100 + (level_ - 1) * 5) / 300);
		}

		// ---- 解析 ----

		public int GetAnalysisProgressMax()
		{
			return 1000 * (GetRank() + 1);
		}

		public int GetAnalyzeValue()
		{
			return analyzeData_;
		}

		public int GetResearchFromAnalyze(Group group)
		{
			int v = GetData().GetResearchFromAnalyze(analyzeData_);
			// A group adds its GetAnalysys(-1) value as a percentage.
			return group == null ? v : v + v * group.GetAnalysys(-1) / 100;
		}

		// ---- パーツ ----

		public int GetPartsMax()
		{
			// 5 slots plus 1 per grade, at most 8.
			return Math.Min(5 + grade_, PARTS_NUM);
		}

		public int[] GetEquipCategory()
		{
			// Returns a clone so callers cannot change the shared slot table.
			return (int[])EQUIP_CATEGORY.Clone();
		}

		/// <summary>
		/// A fixed slot needs the exact part type id. A -1 slot takes any type whose data passes
		/// Check(8) and fails Check(16).
		/// </summary>
		static bool Fits(int category, Parts p)
		{
			int type = p.GetPartsType().id_;
			if (category != -1)
			{
				return type == category;
			}
			PartsTypeData t = AppData.GetInstance().partsTypeData_[type];
			return t.Check(8) && !t.Check(16);
		}

		// 空きスロットには倉庫にあるパーツを付けられる
		public bool IsPartsChangePossible(int slot)
		{
			// False past the usable slots or when the car is not OWN; otherwise true when any
			// Store stock part fits this slot's category.
			if (slot >= GetPartsMax() || state_ != OWN)
			{
				return false;
			}
			foreach (DataPack d in Store.GetInstance().stock_) {
				Parts p = d.Get<Parts>();
				if (p != null && Fits(EQUIP_CATEGORY[slot], p))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsPartsBonus(Parts parts)
		{
			// Requires the part's rarity and its grade both to be at least the car's.
			return parts != null && parts.GetData().rare_ >= GetData().rare_ && parts.grade_ >= grade_;
		}

		// パーツ交換前の耐久上限を記録
		public void BeginEquip()
		{
			equipMax_ = GetSpeck(SP_MAX_DURABILITY, true, true);
		}

		public void UpdateEquipDurabilityRecord()
		{
			BeginEquip();
		}

		// 候補をスロットに付けたときの耐久と上限(受けたダメージはそのまま)
		public int[] GetEquipDurability(int slot, Parts candidate)
		{
			// Puts the candidate into the slot only long enough to read the new limit, then
			// restores the slot. Durability 300 with a limit of 500: a limit of 600 gives 400, a
			// limit of 200 gives 1, and a durability of 0 stays 0.
			int oldMax = GetSpeck(SP_MAX_DURABILITY, true, true);
			Parts keep = parts_[slot];
			parts_[slot] = candidate;
			int max = GetSpeck(SP_MAX_DURABILITY, true, true);
			parts_[slot] = keep;
			int d = Math.Max(1, Math.Min(max, durability_ + max - oldMax));
			if (durability_ <= 0)
			{
				d = 0;
			}
			return new int[] { d, max };
		}

		// パーツを付ける(倉庫か他の車から)。nullならスロットのパーツを倉庫へ戻す
		public void SetEquip(int slot, Parts parts)
		{
			if (equipMax_ < 0)
			{
				BeginEquip();
			}
			// Computed before anything moves, so it compares against the slot's current part.
			int[] dura = GetEquipDurability(slot, parts);
			Store store = Store.GetInstance();
			if (parts != null) {
				// A part worn by another car is first taken off that car, which returns it to the
				// Store, and only then removed from the Store.
				Car other = parts.GetEquipCar();
				if (other != null && other != this)
				{
					other.SetEquip(Array.IndexOf(other.parts_, parts), null);
				}
				store.Sub(parts);
			}
			// The displaced part goes back to the Store.
			if (parts_[slot] != null)
			{
				store.Add(parts_[slot], false);
			}
			parts_[slot] = parts;
			durability_ = dura[0];
			equipMax_ = dura[1];
		}

		public void RemoveAllParts()
		{
			// Walks every slot, including any beyond GetPartsMax.
			for (int i = 0; i < parts_.Length; i++) {
				if (parts_[i] != null)
				{
					SetEquip(i, null);
				}
			}
		}

		// ---- セーブ ----

		public void Serialize(OutputStream os)
		{
			// The order must mirror Deserialize. Grade and state are written as signed bytes,
			// level as a short, and array lengths as bytes. sample_ and mob_ are not written.
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteInt(os, base_);
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, color_);
			StreamUtil.WriteByte(os, (sbyte)grade_);
			StreamUtil.WriteShort(os, (short)level_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteInt(os, durability_);
			StreamUtil.WriteFloat(os, repair_);
			StreamUtil.WriteInt(os, nitro_);
			StreamUtil.WriteInt(os, kers_);
			StreamUtil.WriteInt(os, drive_);
			StreamUtil.WriteInt(os, analyzeData_);
			StreamUtil.WriteByte(os, (sbyte)speck_.Length);
			foreach (int v in speck_)
			{
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteByte(os, (sbyte)driveBonus_.Length);
			foreach (int v in driveBonus_)
			{
				StreamUtil.WriteInt(os, v);
			}
			WriteParts(os);
			StreamUtil.WriteBoolean(os, devKit_ != null);
			if (devKit_ != null)
			{
				devKit_.Serialize(os);
			}
			StreamUtil.WriteBoolean(os, lock_);
			StreamUtil.WriteBoolean(os, isLots_);
		}

		public void Deserialize(InputStream stream)
		{
			id_ = StreamUtil.ReadInt(stream);
			base_ = StreamUtil.ReadInt(stream);
			name_ = StreamUtil.ReadString(stream);
			color_ = StreamUtil.ReadInt(stream);
			grade_ = StreamUtil.ReadByte(stream);
			level_ = StreamUtil.ReadShort(stream);
			exp_ = StreamUtil.ReadInt(stream);
			state_ = StreamUtil.ReadByte(stream);
			durability_ = StreamUtil.ReadInt(stream);
			repair_ = StreamUtil.ReadFloat(stream);
			nitro_ = StreamUtil.ReadInt(stream);
			kers_ = StreamUtil.ReadInt(stream);
			drive_ = StreamUtil.ReadInt(stream);
			analyzeData_ = StreamUtil.ReadInt(stream);
			// Arrays are rebuilt at their saved length, which can differ from SPECK_NUM.
			speck_ = new int[StreamUtil.ReadByte(stream)];
			for (int i = 0; i < speck_.Length; i++)
			{
				speck_[i] = StreamUtil.ReadInt(stream);
			}
			driveBonus_ = new int[StreamUtil.ReadByte(stream)];
			for (int i = 0; i < driveBonus_.Length; i++)
			{
				driveBonus_[i] = StreamUtil.ReadInt(stream);
			}
			ReadParts(stream);
			devKit_ = null;
			if (StreamUtil.ReadBoolean(stream)) {
				devKit_ = new CarKit();
				devKit_.Deserialize(stream);
			}
			lock_ = StreamUtil.ReadBoolean(stream);
			isLots_ = StreamUtil.ReadBoolean(stream);
		}

		private void WriteParts(OutputStream os)
		{
			StreamUtil.WriteByte(os, (sbyte)parts_.Length);
			foreach (Parts p in parts_) {
				StreamUtil.WriteBoolean(os, p != null);
				if (p != null)
				{
					p.Serialize(os);
				}
			}
		}

		private void ReadParts(InputStream stream)
		{
			parts_ = new Parts[StreamUtil.ReadByte(stream)];
			for (int i = 0; i < parts_.Length; i++) {
				if (!StreamUtil.ReadBoolean(stream))
				{
					continue;
				}
				parts_[i] = new Parts();
				parts_[i].Deserialize(stream);
			}
		}

		// オンライン対戦で相手に見せる車: モデル, 外見, 性能値, パーツ
		public void SerializeUpload(OutputStream os)
		{
			// Writes only the model, the appearance, the level and the specs with parts; id,
			// experience, state and gauges stay local.
			StreamUtil.WriteInt(os, base_);
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, color_);
			StreamUtil.WriteByte(os, (sbyte)grade_);
			StreamUtil.WriteShort(os, (short)level_);
			StreamUtil.WriteByte(os, (sbyte)speck_.Length);
			foreach (int v in speck_)
			{
				StreamUtil.WriteInt(os, v);
			}
			WriteParts(os);
		}

		public void DeserializeUpload(InputStream stream)
		{
			base_ = StreamUtil.ReadInt(stream);
			name_ = StreamUtil.ReadString(stream);
			color_ = StreamUtil.ReadInt(stream);
			grade_ = StreamUtil.ReadByte(stream);
			level_ = StreamUtil.ReadShort(stream);
			speck_ = new int[StreamUtil.ReadByte(stream)];
			for (int i = 0; i < speck_.Length; i++)
			{
				speck_[i] = StreamUtil.ReadInt(stream);
			}
			ReadParts(stream);
			// The receiver treats the car as owned, with full durability and full KERS, computed
			// from the received specs and parts.
			state_ = OWN;
			durability_ = GetSpeck(SP_MAX_DURABILITY, true, true);
			kers_ = GetKersCapacity();
		}
	}
}
