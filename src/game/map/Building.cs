/*
 * Models a facility on the factory map and advances it in real time. Each Update takes the
 * milliseconds since the last call, adds any sped-up time and refreshes the produced stock. It
 * then moves construction, upgrade, toggle, labo task and hens forward, returning true when the
 * save should change. Finishing a build frees this site's carpenter and starts the next site that
 * lacks one. Environment comes from nearby facilities through GetAroundRect and
 * GetEnvironmentEffectPower. Deserialize starts at the level, after the model id, position and
 * frame that Serialize writes first.
 */
using System;
using System.Collections.Generic;
using data;
using java.io;
using kairo.unity.util;
using main;

namespace game.map
{
	/// <summary>A facility placed on the factory map: construction, upgrade, production (stock), hens, labo power-up.</summary>
	public class Building
	{
		public const int WORK_SITE = 200;
		public const int TEMPORARY_WORK_SITE = 201;
		public const int COLLECTOR_1 = 202;
		public const int ADVERTISING_PILLAR = 221;
		public const int HENHOUSE = 249;
		public const int LABORATORY = 204;
		public const int TRAINING_ROOM = 208;

		public class HenParam
		{
			/// <summary>
			/// UpdateHen turns Eat into laid eggs, Spawn into Idle, and Idle back into Eat once
			/// every fallen egg is stored.
			/// </summary>
			public enum State { Idle = 0, Eat = 1, Spawn = 2 }
			public class LayEgg
			{
				/// <summary>
				/// h_ is the drop height and state_ is 0 while falling, 1 once landed; egg_ is used
				/// as an index into itemData_.
				/// </summary>
				public int x_, y_, h_, state_, egg_, frame_;
			}
			public State state_ = State.Eat;
			public int frame_;
			public int eatGrain_;
			public long eatTime_;
			public List<int> eggs_ = new List<int>();
			public List<LayEgg> layEggs_ = new List<LayEgg>();

			public void ChangeState(State state)
			{
				state_ = state;
				frame_ = 0;
			}
		}

		/// <summary>
		/// Cached by the first constructor call and shared by every building.
		/// </summary>
		private static AppData apdat_;

		public Map map_;
		public ChipModel model_;
		public MapChipF mapchip_;
		public MapChipF[][] mapchips_;
		public int frame_;
		public int level_ = 1;
		public int stock_;
		public int count_;
		public long date_;
		public long lastUpdateTime_;
		// 最後に生産を数えた時刻 (スピードアップ中は進む分だけ戻す)
		public long cropTime_;
		public bool isConstruct_;
		public long progressConstructTime_;
		public bool isUpgrade_;
		public long progressUpgradeTime_;
		public bool speedUp_;
		public long speedUpTime_;
		public long speedUpLastTime_;
		public bool isToggle_;
		public long toggleProgTime_;
		public bool linkedGate_;
		public bool invalidAroundInfluence_;
		public int environment_;
		public int coolTime_;
		public int sponsor_ = -1;
		public Car car_;
		/// <summary>
		/// A car id read from the save: Update resolves it to car_ through the garage, then resets
		/// it to -1.
		/// </summary>
		private int carId_ = -1;
		public Building constructionSite_;
		public LaboTask laboTask_;
		public HenParam hen_;
		public int fukidashiNo_ = -1, fukidashiTime_;
		public int drawFukidashiNo_ = -1, drawFukidashiTime_, drawFukidashiTimeMax_ = 60, drawFukidashiArg_;

		public Building(Map map, ChipModel model, int frame)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			map_ = map;
			model_ = model;
			frame_ = frame < 0 ? 0 : frame;
			// All clocks start at creation, so a new building credits no elapsed time.
			date_ = lastUpdateTime_ = cropTime_ = AppData.GetTimeMillis();
			if (model.id_ == HENHOUSE) {
				hen_ = new HenParam();
			}
			if (model.id_ == LABORATORY || model.id_ == TRAINING_ROOM) {
				laboTask_ = new LaboTask { building_ = this };
			}
		}

		public bool Check(long bit)
		{
			return model_.Check(bit);
		}

		public string GetName()
		{
			return model_.name_;
		}

		public bool IsConstructing()
		{
			return isConstruct_;
		}

		public bool IsProduct()
		{
			return model_.IsProduct();
		}

		public bool IsPowerUpLabo()
		{
			return model_.Check(33554432L);
		}

		public int GetBaseFrame()
		{
			// Drops the low bit: frames 4 and 5 both give 4.
			return frame_ - frame_ % 2;
		}

		public int GetRotateDirect()
		{
			return model_.GetRotateDirect(frame_);
		}

		public int GetHeight()
		{
			return model_.height_;
		}

		public void SetFrame(int frame)
		{
			frame_ = frame;
			if (mapchips_ != null) {
				foreach (MapChipF[] row in mapchips_) {
					foreach (MapChipF c in row) {
						c.SetFrame(frame);
					}
				}
			}
		}
		public void SetToggle(bool on)
		{
			isToggle_ = on;
			toggleProgTime_ = 0;
		}

		/// <summary>The level's value, with the environment bonus when max is true; level -1 = current.</summary>
		public int GetValue(bool max, int level = -1)
		{
			int v = model_.GetValue(level < 0 ? level_ : level);
			return max ? v + environment_ : v;
		}

		public int GetUpgradeCost(int level)
		{
			return model_.GetUpgradeCost(level < 0 ? level_ : level);
		}

		public long GetUpgradeTime(int level)
		{
			// Each level counts at least one minute of build time: a 30,000 ms build at level 3
			// gives 180,000 ms.
			return Math.Max(model_.GetBuildTime(), 60000L) * (level < 0 ? level_ : level);
		}

		public bool IsUpgradePossible()
		{
			return model_.HasLevel() && level_ < model_.GetMaxLevel() && !isConstruct_; // 強化中も: メダルで飛ばすボタン用(SF.30)
		}

		public bool CheckUpgradeCondition()
		{
			EntryData e;
			return CheckUpgradeCondition(out e);
		}

		/// <summary>
		/// A level beyond the room level + 2 wants the next race to conquer (entry): the first not yet won
		/// whose championship runs a script (the races that move the team on).
		/// </summary>
		public bool CheckUpgradeCondition(out EntryData entry)
		{
			entry = null;
			// Up to room level + 2 an upgrade is always allowed; with room level 1, a building at
			// level 3 or below may upgrade.
			if (apdat_.save_.ints[Val.ROOM_LEVEL] + 2 >= level_) {
				return true;
			}
			foreach (EntryData e in apdat_.entryData_) {
				// The first unwon entry with a non-empty champScriptTrue_ is returned as the
				// blocker; with none left the upgrade is allowed.
				if (e != null && e.winningRecord_ == null && e.champScriptTrue_.Length > 0) {
					entry = e;
					return false;
				}
			}
			return true;
		}

		public int GetSpeedUpCost()
		{
			return 1 + level_;
		}

		public int GetSpeedUpHour()
		{
			return 24;
		}

		public int GetPowerUpLaboCost()
		{
			return 10 * level_;
		}

		public long GetPowerUpLaboTime()
		{
			return 30L * 60L * 1000L;
		}

		public int GetTrainingCost()
		{
			return model_.GetValue(level_) * 10;
		}

		public long GetTrainingTime()
		{
			// Higher levels train faster: 600,000 ms at level 1, 200,000 ms at level 3.
			return 10L * 60L * 1000L / level_;
		}

		public int GetMecTrainings()
		{
			return AppData.Clamp(level_, 1, 5);
		}

		public int GetHenEatGrain()
		{
			return Math.Max(1, model_.GetValue(level_));
		}

		public long GetHenEggTime()
		{
			return model_.GetProductTime(level_);
		}

		public SponsorData GetSponsor()
		{
			return sponsor_ < 0 ? null : apdat_.sponsorData_[sponsor_];
		}

		public int GetEnvironmentBonus()
		{
			return environment_;
		}

		public void StartUpgrade()
		{
			isUpgrade_ = true;
			progressUpgradeTime_ = 0;
			lastUpdateTime_ = AppData.GetTimeMillis();
			apdat_.StartConstruction(this);
		}
		public void UpgradeEnd()
		{
			isUpgrade_ = false;
			progressUpgradeTime_ = 0;
			level_++;
			BuildEnd(false);
		}
		public void BuildEnd(bool effect)
		{
			isConstruct_ = false;
			progressConstructTime_ = 0;
			ReleaseCarpenter();
			invalidAroundInfluence_ = true;
			// The map refreshes this building's environment later, and gate links are re-evaluated
			// before another site is looked for.
			map_.invalidBuildings_.AddElement(this);
			map_.UpdateLinkGate();
			// Only the first other building still constructing without a carpenter is started, one
			// per finished build.
			foreach (Building b in map_.buildings_) {
				if (b != this && b.IsConstructing() && !b.HasCarpenter()) {
					apdat_.StartConstruction(b);
					break;
				}
			}
		}

		public bool CheckCrop()
		{
			// A crop is ready once stock reaches a tenth of the capacity with environment, at
			// least 1: a capacity of 45 needs 4.
			return IsProduct() && !isConstruct_ && stock_ >= Math.Max(1, GetValue(true, -1) / 10);
		}

		public void Crop()
		{
			// 回収箱は燃料・ニトロのタンクへ
			if (model_.id_ != 216 && model_.id_ != 217) {
				CropMoney(stock_);
				return;
			}
			if (stock_ <= 0) {
				game.ui.Toast.Add(Language.LT("回収できる量が溜まってません"), game.ui.Toast.COLOR_RED);
				return;
			}
			bool fuel = model_.id_ == 216;
			// The amount moved is stock_ held to the tank's free space, and whatever does not fit
			// stays in the building.
			int value = AppData.ClampMax(stock_, fuel ? apdat_.GetFuelMax() - apdat_.GetFuel() : apdat_.GetNitroMax() - apdat_.GetNitro());
			if (value <= 0) {
				game.ui.Toast.Add(Language.LT("タンクが満杯です"), game.ui.Toast.COLOR_RED);
				return;
			}
			stock_ -= value;
			if (fuel) {
				apdat_.AddFuel(value);
			} else {
				apdat_.AddNitro(value, true);
			}
		}

		public void CropMoney(int value)
		{
			// Never pays more than is stocked, and zero or negative amounts do nothing.
			value = Math.Min(value, stock_);
			if (value <= 0) {
				return;
			}
			stock_ -= value;
			apdat_.AddMoney(value, true);
		}
		/// <summary>Adds the stock produced since the last count: the model's produce time fills it from empty to max.</summary>
		public void UpdateCrop()
		{
			long now = AppData.GetTimeMillis();
			int max = GetValue(true, -1);
			// While the building cannot produce, cropTime_ follows now, so idle time is never
			// credited later.
			if (!IsProduct() || isConstruct_ || isUpgrade_ || !linkedGate_ || stock_ >= max) {
				cropTime_ = now;
				return;
			}
			// The level-1 produce time fills the whole capacity. With 3,600,000 ms and capacity
			// 60, one unit takes 60,000 ms; 150,000 ms elapsed adds 2 and moves cropTime_ 120,000
			// ms on, keeping the remainder.
			long unit = Math.Max(1L, model_.GetProductTime(1) / Math.Max(1, max));
			int add = (int)Math.Min(max - stock_, (now - cropTime_) / unit);
			stock_ += add;
			cropTime_ += add * unit;
		}

		/// <summary>One frame of the building; returns true when something happened that should be saved.</summary>
		public bool Update(bool eventEnable)
		{
			bool happened = false;
			count_++;
			if (coolTime_ > 0) {
				coolTime_--;
			}
			long now = AppData.GetTimeMillis();
			// Clamped at 0 so a clock set backwards cannot undo progress.
			long delta = Math.Max(0L, now - lastUpdateTime_);
			if (speedUp_ || speedUpTime_ > 0) {
				// Remaining speed-up is spent against the real delta and added to it, and
				// cropTime_ moves back by the same amount so UpdateCrop credits it too. With 10 s
				// elapsed and 4 s of speed-up left, delta becomes 14 s and the speed-up ends.
				long used = Math.Min(delta, speedUpTime_);
				speedUpTime_ -= used;
				delta += used;
				cropTime_ -= used;
				speedUp_ = speedUpTime_ > 0;
			}
			UpdateCrop();
			if (isConstruct_) {
				// With no constructionSite_ and no carpenter the site makes no progress, and the
				// rest of the update, the fukidashi timer included, is skipped.
				if (constructionSite_ == null && !HasCarpenter()) {
					lastUpdateTime_ = now;
					return false;
				}
				progressConstructTime_ += delta;
				if (progressConstructTime_ >= model_.GetBuildTime()) {
					BuildEnd(true);
					happened = true;
				}
			} else if (isUpgrade_) {
				progressUpgradeTime_ += delta;
				if (progressUpgradeTime_ >= GetUpgradeTime(-1)) {
					UpgradeEnd();
					happened = true;
				}
			} else {
				if (isToggle_) {
					toggleProgTime_ += delta;
					if (toggleProgTime_ >= GetPowerUpLaboTime()) {
						isToggle_ = false;
						toggleProgTime_ = 0;
						happened = true;
					}
				}
				// Type -1 means no task; a task with no remaining time is closed here.
				if (laboTask_ != null && laboTask_.type_ != -1 && laboTask_.GetRemainingTime() <= 0) {
					FinishLaboTask();
					happened = true;
				}
				// Once the garage is loaded, the saved id is resolved; the id is cleared even when
				// no car matched.
				if (car_ == null && carId_ != -1) {
					foreach (Car c in apdat_.garage_) {
						if (c.id_ == carId_) {
							car_ = c;
						}
					}
					carId_ = -1;
				}
				if (hen_ != null) {
					happened |= UpdateHen(delta);
				}
			}
			// fukidashiNo_ clears itself after 120 updates.
			if (fukidashiNo_ != -1 && ++fukidashiTime_ > 120) {
				fukidashiNo_ = -1;
				fukidashiTime_ = 0;
			}
			// Stamped last so the next delta covers only the time since this call.
			lastUpdateTime_ = now;
			return happened;
		}

		private void FinishLaboTask()
		{
			// Every queued work entry is ended before the task stops, and type 0 also raises event
			// 311 with the technology name and its next level.
			while (laboTask_.workTask_.Size() > 0) {
				laboTask_.EndWorkTask();
			}
			if (laboTask_.type_ == 0) {
				TechnologyData t = laboTask_.target_.Get<TechnologyData>();
				apdat_.ExecEvent(311, t.name_ + "\t" + (t.level_ + 1), new int[] { t.id_ });
			}
			laboTask_.Stop();
		}

		// この現場の大工を空ける
		public void ReleaseCarpenter()
		{
			// Clears constructionSite_ on every building in every model list that points at this
			// site.
			for (int i = 0; i < map_.modelBuildings_.Length; i++) {
				foreach (Building b in map_.modelBuildings_[i]) {
					if (b.constructionSite_ == this) {
						b.constructionSite_ = null;
					}
				}
			}
		}

		/// <summary>True when a carpenter office works on this site, or the model needs none.</summary>
		public bool HasCarpenter()
		{
			foreach (Building b in map_.buildings_) {
				if (b.constructionSite_ == this) {
					return true;
				}
			}
			// With no office assigned, a model lacking flag 8192 or with zero build time still
			// counts as having a carpenter.
			return !model_.Check(8192L) || model_.GetBuildTime() == 0;
		}

		private bool UpdateHen(long delta)
		{
			hen_.frame_++;
			if (hen_.state_ == HenParam.State.Eat && hen_.eggs_.Count < 5) {
				// 餌を食べた分が卵一個分 (GetHenEatGrain) たまるごとに一個産む、餌がなければ食べない
				long unit = Math.Max(1L, GetHenEggTime() / GetHenEatGrain());
				hen_.eatTime_ += delta;
				// Grain eaten is limited to the grain in stock, and time under one unit stays in
				// eatTime_. For egg time 600,000 ms and 5 grain per egg, one grain takes 120,000
				// ms, so 300,000 ms eats 2 and keeps 60,000.
				int eat = (int)Math.Min(hen_.eatTime_ / unit, apdat_.GetGrain());
				hen_.eatTime_ %= unit;
				if (eat > 0) {
					hen_.eatGrain_ += eat;
					apdat_.SubGrain(eat);
				}
				// At most one egg is laid per update, once the total grain covers one more egg
				// than is held; no more than 5 are held.
				if (hen_.eatGrain_ >= GetHenEatGrain() * (hen_.eggs_.Count + 1)) {
					ItemData[] eggs = apdat_.eggItemData_;
					hen_.eggs_.Add(eggs.Length > 0 ? eggs[Util.Random(eggs.Length)].id_ : Math.Max(0, model_.cropItem_));
					return true;
				}
			} else if (hen_.state_ == HenParam.State.Spawn && hen_.frame_ > 30) {
				// 卵は鶏舎の横に落ち(state 0, h_で落下)、弾けて(state 1)倉庫へ
				foreach (int egg in hen_.eggs_) {
					HenParam.LayEgg leg = new HenParam.LayEgg();
					leg.x_ = 20 + Util.Random(20);
					leg.y_ = 10 + Util.Random(10);
					leg.h_ = 20;
					leg.egg_ = egg;
					hen_.layEggs_.Add(leg);
				}
				// The grain used for the laid eggs is taken off eatGrain_ before the list is
				// cleared.
				hen_.eatGrain_ = Math.Max(0, hen_.eatGrain_ - hen_.eggs_.Count * GetHenEatGrain());
				hen_.eggs_.Clear();
				hen_.ChangeState(HenParam.State.Idle);
			} else if (hen_.state_ == HenParam.State.Idle) {
				// Walking backwards keeps RemoveAt from shifting unvisited eggs. An egg falls 2
				// per update from height 20, then waits more than 20 updates before going into the
				// store.
				for (int i = hen_.layEggs_.Count - 1; i >= 0; i--) {
					HenParam.LayEgg leg = hen_.layEggs_[i];
					if (leg.state_ == 0) {
						leg.h_ -= 2;
						if (leg.h_ <= 0) {
							leg.h_ = 0;
							leg.state_ = 1;
						}
					} else if (++leg.frame_ > 20) {
						apdat_.store_.Add(apdat_.itemData_[leg.egg_], 1);
						hen_.layEggs_.RemoveAt(i);
					}
				}
				// Eating resumes only after every laid egg has been stored.
				if (hen_.layEggs_.Count == 0) {
					hen_.ChangeState(HenParam.State.Eat);
					return true;
				}
			}
			return false;
		}

		/// <summary>Recomputes the environment this building gets from the facilities around it.</summary>
		public void UpdateAroundInfluence(bool all)
		{
			// The refresh mark is cleared first, and buildings still under construction add
			// nothing.
			invalidAroundInfluence_ = false;
			int env = 0;
			foreach (Building b in map_.buildings_) {
				if (b == this || b.isConstruct_) {
					continue;
				}
				int[] r = GetAroundRect(b.model_, b.mapchip_.GetXi(), b.mapchip_.GetYi(), b.frame_, 2);
				int x = mapchip_.GetXi(), y = mapchip_.GetYi();
				if (r[0] <= x && x < r[0] + r[2] && r[1] <= y && y < r[1] + r[3]) {
					// Each facility adds its environment value times the cell's strength, divided
					// by 3: strength 3 gives the whole value, and a rim cell gives a third,
					// rounded down.
					env += b.model_.GetFacilEnvironment(b.level_) * GetEnvironmentEffectPower(x - r[0], y - r[1], r[2], r[3]) / 3;
				}
			}
			environment_ = env;
		}

		/// <summary>The cells influenced by a model placed with its anchor at (xi, yi): x, y, width, height.</summary>
		public static int[] GetAroundRect(ChipModel model, int xi, int yi, int frame, int width)
		{
			int w = model.GetWidthNum(), h = model.GetHeightNum();
			// Grows the footprint by width cells on every side: a 2x2 model at (5, 5) with width 2
			// gives {2, 2, 6, 6}.
			return new int[] { xi - (w - 1) - width, yi - (h - 1) - width, w + width * 2, h + width * 2 };
		}

		/// <summary>Strength 1..3 of the influence at (x, y) inside a w*h rectangle: strongest in the middle.</summary>
		public static int GetEnvironmentEffectPower(int x, int y, int w, int h)
		{
			// Distance to the nearest edge plus 1, capped at 3: in a 6x6 rectangle, (0, 3) gives 1
			// and (2, 3) gives 3.
			int d = Math.Min(Math.Min(x, w - 1 - x), Math.Min(y, h - 1 - y));
			return AppData.Clamp(d + 1, 1, 3);
		}

		public static int[] GetHenOffset()
		{
			return new int[] { 30, -10 };
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, model_.id_);
			StreamUtil.WriteInt(os, mapchip_.GetXi());
			StreamUtil.WriteInt(os, mapchip_.GetYi());
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, level_);
			StreamUtil.WriteInt(os, stock_);
			StreamUtil.WriteLong(os, date_);
			StreamUtil.WriteBoolean(os, isConstruct_);
			StreamUtil.WriteLong(os, progressConstructTime_);
			StreamUtil.WriteBoolean(os, isUpgrade_);
			StreamUtil.WriteLong(os, progressUpgradeTime_);
			StreamUtil.WriteLong(os, speedUpTime_);
			StreamUtil.WriteBoolean(os, isToggle_);
			StreamUtil.WriteLong(os, toggleProgTime_);
			StreamUtil.WriteInt(os, sponsor_);
			// The car is stored by id and turned back into car_ through carId_ in Update.
			StreamUtil.WriteInt(os, car_ == null ? -1 : car_.id_);
			StreamUtil.WriteInt(os, hen_ == null ? 0 : hen_.eggs_.Count);
			if (hen_ != null) {
				foreach (int e in hen_.eggs_) {
					StreamUtil.WriteInt(os, e);
				}
			}
			// The labo block follows only for an active task, and each work entry is written as
			// its whole int array, which Deserialize reads back as 9 ints.
			StreamUtil.WriteInt(os, laboTask_ == null ? -1 : laboTask_.type_);
			if (laboTask_ == null || laboTask_.type_ == -1) {
				return;
			}
			TechnologyData t = laboTask_.target_ == null ? null : laboTask_.target_.Get<TechnologyData>();
			StreamUtil.WriteInt(os, t == null ? -1 : t.id_);
			StreamUtil.WriteLong(os, laboTask_.startTime_);
			StreamUtil.WriteLong(os, laboTask_.totalTime_);
			StreamUtil.WriteInt(os, laboTask_.workTask_.Size());
			foreach (object o in laboTask_.workTask_) {
				foreach (int v in (int[])o) {
					StreamUtil.WriteInt(os, v);
				}
			}
		}

		public void Deserialize(InputStream s)
		{
			level_ = StreamUtil.ReadInt(s);
			stock_ = StreamUtil.ReadInt(s);
			date_ = StreamUtil.ReadLong(s);
			isConstruct_ = StreamUtil.ReadBoolean(s);
			progressConstructTime_ = StreamUtil.ReadLong(s);
			isUpgrade_ = StreamUtil.ReadBoolean(s);
			progressUpgradeTime_ = StreamUtil.ReadLong(s);
			speedUpTime_ = StreamUtil.ReadLong(s);
			// speedUp_ is not stored; it is rebuilt from the remaining speed-up time.
			speedUp_ = speedUpTime_ > 0;
			isToggle_ = StreamUtil.ReadBoolean(s);
			toggleProgTime_ = StreamUtil.ReadLong(s);
			sponsor_ = StreamUtil.ReadInt(s);
			carId_ = StreamUtil.ReadInt(s);
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				int e = StreamUtil.ReadInt(s);
				// Egg ids are read even without hen data, so the stream stays aligned.
				if (hen_ != null) {
					hen_.eggs_.Add(e);
				}
			}
			// 研究・教育の作業
			int type = StreamUtil.ReadInt(s);
			if (type == -1) {
				return;
			}
			int tech = StreamUtil.ReadInt(s);
			LaboTask task = laboTask_;
			// This relies on laboTask_ created by the constructor for a laboratory or training
			// room; tech -1 gives an empty DataPack as target.
			task.Init(type, tech == -1 ? new DataPack() : new DataPack(apdat_.technologyData_[tech]));
			task.startTime_ = StreamUtil.ReadLong(s);
			task.totalTime_ = StreamUtil.ReadLong(s);
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				int[] w = new int[9];
				for (int j = 0; j < w.Length; j++) {
					w[j] = StreamUtil.ReadInt(s);
				}
				task.workTask_.AddElement(w);
			}
		}
	}
}
