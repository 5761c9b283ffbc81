/*
 * Models one factory room: a driver id, a list of mechanic ids, the car placed in the room, a car
 * being repaired and a single current work in mecWork_ with its progress fields. The members'
 * summed statuses give a power, which Rate turns into progress per millisecond and Time turns back
 * into remaining milliseconds for each kind of work. SetMechanicWork starts a work (setting up
 * development tasks when asked); CompleteWork and CancelWork end it, and both finish through
 * ResetWork. On load, cars, parts and kits are restored only as positions kept in pending_, so
 * RelinkAll must run once the garage and store have been read.
 */
using System;
using System.Collections.Generic;
using java.io;
using java.lang;
using kairo.unity.util;
using data;
using main;
using Vector = java.util.Vector;

namespace game
{
	// 工場の作業部屋: ドライバーとメカニック、置いた車、作業(mecWork_: 1車両製作 2研究 3修理
	// 4車両設計 5パーツ 6解析 7進化)とその進み
	public class Group
	{
		/// <summary>
		/// Values of mecWork_; only 1 to 7 get text in GetMecWorkText and a frame in
		/// GetWorkStrFrame, and any other value shows as waiting.
		/// </summary>
		public const int MW_NONE = 0;
		public const int MW_DEVELOP = 1;
		public const int MW_RESEARCH = 2;
		public const int MW_REPAIR = 3;
		public const int MW_TUNE = 4;
		public const int MW_PARTS = 5;
		public const int MW_ANALYSIS = 6;
		public const int MW_EVOLUTION = 7;
		public const int MW_NOTHING = 8;
		public const int MW_SPEED_LEVEL = 9;
		public const int MW_EXP = 10;
		public const int MW_TEAM_EXP = 11;
		public const int MW_ITEM_AUTO_GRINDING = 12;
		public const int MW_ITEM_GRINDING = 13;
		public const int MW_RUIN_DISTANCE = 14;
		public const int MW_BREAKING = 15;

		// 製作の各段階(設計, 実験, テスト走行)で使うメンバーのステータス: 番号と重み(%)の組
		public static readonly int[][] PHASE_STATUS = new int[][] {
			new int[] { 1, 60, 3, 40 },
			new int[] { 1, 40, 2, 60 },
			new int[] { 0, 50, 4, 50 },
		};

		/// <summary>
		/// Status indices passed to Character.GetStatus.
		/// </summary>
		const int ST_CHARM = 0;
		const int ST_DEVELOP = 1;
		const int ST_REPAIR = 2;
		const int ST_ANALYSIS = 3;

		public int id_;
		public int driver_ = -1;
		/// <summary>
		/// Holds boxed JInteger character ids; Mechanic(i) unboxes one.
		/// </summary>
		public Vector mechanic_ = new Vector();
		public Car car_;
		public Car repair_;
		/// <summary>
		/// Reset by SetCar only when a different car is placed.
		/// </summary>
		public int carFrame_;

		public int mecWork_;
		public float mecProgress_;
		/// <summary>
		/// mecTime_ and mecMaxTime_ count frames for development; the other timed works use
		/// mecProgress_ instead.
		/// </summary>
		public int mecTime_;
		public int mecMaxTime_;
		public long mecLastTime_;
		public int mecFrame_;
		public int mecLoopCount_;
		public int mecCar_;
		public int mecCarTune_;
		public int mecResearchItem_;
		public int mecCostPoint_;
		public int mecParts_ = -1;
		public DataPack mecData_;
		public DataPack evolMaterial_;
		public Vector developTask_ = new Vector();
		/// <summary>
		/// Cleared to zeros by ResetWork; its length is saved and restored with it.
		/// </summary>
		public int[] devCarParts_ = new int[8];
		/// <summary>
		/// Set whenever a work starts or completes.
		/// </summary>
		public bool playMecWorkSe_;
		// 各段階を最近担当した人(キャラid, 新しい順, -1=なし)
		public int[][] phaseLog_ = { new int[] { -1, -1, -1 }, new int[] { -1, -1, -1 }, new int[] { -1, -1, -1 } };

		public Group(int id)
		{
			id_ = id;
		}

		static AppData Ap { get { return AppData.GetInstance(); } }

		public string GetName()
		{
			// Room ids start at 0, but displayed names start at 1.
			return Language.LT("<0>班", "" + (id_ + 1));
		}

		// ---- メンバー ----

		public int GetMemberNum()
		{
			return (driver_ != -1 ? 1 : 0) + mechanic_.Size();
		}

		public Character[] GetMembers()
		{
			// The driver comes first, then mechanics in list order; ids index AppData.characters_
			// directly.
			List<Character> r = new List<Character>();
			if (driver_ != -1)
			{
				r.Add(Ap.characters_[driver_]);
			}
			for (int i = 0; i < mechanic_.Size(); i++)
			{
				r.Add(Ap.characters_[Mechanic(i)]);
			}
			return r.ToArray();
		}

		int Mechanic(int i)
		{
			return ((JInteger)mechanic_.ElementAt(i)).IntValue();
		}

		public Character GetDriver()
		{
			return driver_ == -1 ? null : Ap.characters_[driver_];
		}

		public int GetDriverId()
		{
			return driver_;
		}

		public Character GetChiefMechanic()
		{
			// Picks the mechanic with the highest develop status, keeping the earlier one on ties;
			// the driver is never considered, and the result is null when there are no mechanics.
			Character best = null;
			for (int i = 0; i < mechanic_.Size(); i++) {
				Character c = Ap.characters_[Mechanic(i)];
				if (best == null || c.GetStatus(ST_DEVELOP) > best.GetStatus(ST_DEVELOP))
				{
					best = c;
				}
			}
			return best;
		}

		public int GetMainTalkChara()
		{
			if (driver_ != -1)
			{
				return driver_;
			}
			// An empty room returns 0.
			return mechanic_.Size() > 0 ? Mechanic(0) : 0;
		}

		// キャラをチームとこの部屋に入れる(契約更新なら場所はそのまま)
		public void Emproy(Character chara)
		{
			// Taken before ChangeState so a contract renewal for someone already in the team does
			// not log a new Employ record.
			bool isNew = chara.state_ != Character.State.InTeam;
			chara.ChangeState(Character.State.InTeam);
			// The first team entry, or null when there is none.
			chara.team_ = Ap.teamData_ != null && Ap.teamData_.Length > 0 ? Ap.teamData_[0] : null;
			chara.isOffer_ = false;
			chara.contract_ = Character.CONTRACT_DAYS;
			// Someone already in this room keeps their slot; only the contract fields above are
			// refreshed.
			if (chara.GetGroup() == id_)
			{
				return;
			}
			// A driver replaces the current one, who is laid off first, since a room holds a
			// single driver.
			if (chara.Check(Character.DRIVER)) {
				if (driver_ != -1)
				{
					Layoff(Ap.characters_[driver_]);
				}
				driver_ = chara.id_;
			} else {
				mechanic_.AddElement(new JInteger(chara.id_));
			}
			if (isNew && Ap.history_ != null)
			{
				Ap.history_.Add(History.RecordType.Employ, new int[] { chara.id_ });
			}
		}

		// キャラが部屋とチームを離れる
		public void Layoff(Character chara)
		{
			if (driver_ == chara.id_)
			{
				driver_ = -1;
			}
			// Walks backwards so RemoveElementAt does not skip the next entry, and every copy of
			// the id is removed.
			for (int i = mechanic_.Size() - 1; i >= 0; i--) {
				if (Mechanic(i) == chara.id_)
				{
					mechanic_.RemoveElementAt(i);
				}
			}
			// Only a character still in the team is moved to Offer and logged, so a second layoff
			// writes no second record.
			if (chara.state_ == Character.State.InTeam) {
				chara.ChangeState(Character.State.Offer);
				chara.team_ = null;
				if (Ap.history_ != null)
				{
					Ap.history_.Add(History.RecordType.LayOff, new int[] { chara.id_ });
				}
			}
		}

		// ---- 能力 ----

		// メンバーのステータス合計(idの一人を除き、addを一人足す)
		public int GetStatus(int status, int except = -1, Character add = null, bool driverOnly = false)
		{
			// Example: members with status 30 and 50, except = the id of the 50 one, add with 20:
			// the result is 30 + 20 = 50. An add whose id equals except is ignored, and driverOnly
			// counts the driver alone.
			int v = 0;
			foreach (Character c in GetMembers()) {
				if (c.id_ == except || (driverOnly && c.id_ != driver_))
				{
					continue;
				}
				v += c.GetStatus(status);
			}
			if (add != null && add.id_ != except)
			{
				v += add.GetStatus(status);
			}
			return v;
		}

		public int GetCharm(int except)
		{
			return GetStatus(ST_CHARM, except);
		}

		public int GetDevelopmentPower(Character add, int except)
		{
			return GetStatus(ST_DEVELOP, except, add);
		}

		public int GetAnalysys(int except)
		{
			return GetStatus(ST_ANALYSIS, except);
		}

		public int GetRepairSpeed(int except)
		{
			return GetStatus(ST_REPAIR, except);
		}

		public string GetDevelopComment(int rank, bool withKit, CarKit kit)
		{
			// Example: rank 2 with a grade-1 kit needs 180 - 20 = 160; power 320 or more is the
			// easy case, 160 to 319 the normal one, 80 to 159 a bit slow, and less than 80 very
			// slow.
			int need = 60 * (rank + 1) - (kit != null ? kit.grade_ * 20 : 0);
			int power = GetDevelopmentPower(null, -1);
			if (power >= need * 2)
			{
				return Language.LT("余裕で開発できます", string.Empty);
			}
			if (power >= need)
			{
				return Language.LT("問題なく開発できます", string.Empty);
			}
			if (power * 2 >= need)
			{
				return Language.LT("少し時間がかかりそうです", string.Empty);
			}
			return Language.LT("かなり時間がかかりそうです", string.Empty);
		}

		// ---- 進行: 能力0で毎秒1、メンバーの能力で速くなる ----

		static float Rate(int power)
		{
			// Progress per millisecond: power 0 gives 0.001 (1 per second), power 100 gives 0.002;
			// negative power counts as 0.
			return (100f + System.Math.Max(0, power)) / 100f / 1000f;
		}

		static long Time(float progress, int power)
		{
			// The inverse of Rate: progress 60 at power 100 takes 60 / 0.002 = 30000 ms; negative
			// progress gives 0.
			return (long)(System.Math.Max(0f, progress) / Rate(power));
		}

		public float GetResearchProgress(ItemData item, long ms)
		{
			return ms * Rate(GetDevelopmentPower(null, -1));
		}

		public long GetResearchTime(ItemData item, long progress)
		{
			return Time(progress, GetDevelopmentPower(null, -1));
		}

		public float GetTuneProgress(CarData car, int tune, long ms)
		{
			return ms * Rate(GetDevelopmentPower(null, -1));
		}

		public long GetTuneTime(CarData car, int tune, long progress)
		{
			return Time(progress, GetDevelopmentPower(null, -1));
		}

		public float GetAnalysisProgress(Car car, long ms)
		{
			return ms * Rate(GetAnalysys(-1));
		}

		public long GetAnalysisTime(Car car, long progress)
		{
			return Time(progress, GetAnalysys(-1));
		}

		public float GetEvolutionProgress(DataPack data, long ms)
		{
			// Evolution progress runs on a scale 1000 times larger (1 per ms at power 0), and
			// GetEvolutionTime divides by 1000 again, so the pair stays inverse.
			return ms * Rate(GetDevelopmentPower(null, -1)) * 1000f;
		}

		public long GetEvolutionTime(DataPack data, long progress)
		{
			return Time(progress, GetDevelopmentPower(null, -1)) / 1000;
		}

		public float GetRepairProgress(Car car, long ms)
		{
			return ms * Rate(GetRepairSpeed(-1));
		}

		public long GetRepairTime(Car car, float points)
		{
			return Time(points, GetRepairSpeed(-1));
		}

		// 作業の残り時間(なしか完了なら0)
		public long GetMecWorkRemainTime()
		{
			switch (mecWork_) {
			case MW_DEVELOP:
				// Frames are converted to milliseconds at 20 frames per second: 600 frames left
				// gives 30000 ms.
				return System.Math.Max(0, mecMaxTime_ - mecTime_) * 1000L / 20;
			case MW_RESEARCH:
				return GetResearchTime(null, (long)(Ap.itemData_[mecResearchItem_].GetResearchProgressMax() - mecProgress_));
			case MW_REPAIR:
				// The points left to repair are spec 0 minus current durability and the car's
				// repair_.
				return car_ == null ? 0 : GetRepairTime(car_, car_.GetSpeck(0, true, true) - car_.durability_ - car_.repair_);
			case MW_TUNE:
				return GetTuneTime(null, mecCarTune_, (long)(Ap.carData_[mecCar_].GetTuneProgressMax(mecCarTune_) - mecProgress_));
			case MW_ANALYSIS:
				return car_ == null ? 0 : GetAnalysisTime(car_, (long)(car_.GetAnalysisProgressMax() - mecProgress_));
			case MW_EVOLUTION:
				return mecData_ == null ? 0 : GetEvolutionTime(mecData_, (long)(Ap.GetEvolutionTime(mecData_) - mecProgress_));
			}
			return 0;
		}

		public bool CanMecWorkSkip()
		{
			// Development and repair can never be skipped, and a work with no time left cannot be
			// skipped either.
			return (mecWork_ == MW_RESEARCH || mecWork_ == MW_TUNE || mecWork_ == MW_ANALYSIS || mecWork_ == MW_EVOLUTION)
				&& GetMecWorkRemainTime() > 0;
		}

		public int GetMecWorkSkipMedal()
		{
			return game.factory.TimeManager.GetSkipTimeMedal(GetMecWorkRemainTime());
		}

		public string GetMecWorkText()
		{
			string s;
			switch (mecWork_) {
			case MW_DEVELOP: s = Language.LT("マシンを開発しています", string.Empty); break;
			case MW_RESEARCH: s = Language.LT("研究しています", string.Empty); break;
			case MW_REPAIR: s = Language.LT("修理しています", string.Empty); break;
			case MW_TUNE: s = Language.LT("車種を改良しています", string.Empty); break;
			case MW_PARTS: s = Language.LT("パーツを改良しています", string.Empty); break;
			case MW_ANALYSIS: s = Language.LT("解析しています", string.Empty); break;
			case MW_EVOLUTION: s = Language.LT("進化しています", string.Empty); break;
			default: return Language.LT("待機中", string.Empty);
			}
			long t = GetMecWorkRemainTime();
			// A second line with the remaining time is added only while time is left.
			return t > 0 ? s + "\n" + Language.LT("残り<0>", AppData.GetTimeText(t)) : s;
		}

		public int GetWorkStrFrame()
		{
			// Works 1 to 7 map to frames 0 to 6; anything else gives -1.
			return mecWork_ >= MW_DEVELOP && mecWork_ <= MW_EVOLUTION ? mecWork_ - 1 : -1;
		}

		// ---- 作業 ----

		public void SetCar(Car car)
		{
			if (car_ != car)
			{
				carFrame_ = 0;
			}
			car_ = car;
		}

		public void SetMechanicWork(int work, int arg, bool reset)
		{
			// With reset false the saved progress is kept, so the work resumes where it stopped.
			mecWork_ = work;
			if (reset) {
				mecProgress_ = 0;
				mecTime_ = 0;
				mecFrame_ = 0;
				mecLoopCount_ = 0;
				// Old tasks are cleared before SetupDevelop adds new ones; otherwise the two sets
				// would be merged.
				developTask_.RemoveAllElements();
			}
			// Only a fresh development lowers the specs; resuming one must not lower them again.
			if (work == MW_DEVELOP && reset)
			{
				SetupDevelop();
			}
			// Restamped on every call, whether the work is reset or resumed.
			mecLastTime_ = AppData.GetTimeMillis();
			if (work != MW_NONE)
			{
				playMecWorkSe_ = true;
			}
		}

		/// <summary>
		/// 600 frames is 30 seconds at the 20 frames per second used by GetMecWorkRemainTime.
		/// </summary>
		public const int DEVELOP_FRAMES = 600;
		const int DEVELOP_STEPS = 3;

		// 部屋の車の製作: 主な値は60%から始め、開発タスク({残り, スペック, 量, ボーナス})で上げる
		// メンバーの開発力でモデルより少し上まで
		void SetupDevelop()
		{
			// With no car nothing is prepared, and mecMaxTime_ keeps its previous value.
			if (car_ == null)
			{
				return;
			}
			car_.ChangeState(Car.ST_DEVELOP);
			mecMaxTime_ = DEVELOP_FRAMES;
			int power = GetDevelopmentPower(null, -1);
			int[] specks = CarData.MAINSPECKS;
			// n numbers the tasks 1 to total across all main specs, so the due frames rise in
			// creation order.
			int total = specks.Length * DEVELOP_STEPS, n = 0;
			foreach (int sp in specks) {
				int full = car_.speck_[sp];
				// Example: full 200 and power 100 give target 220, start 120 and rest 100, split
				// 33, 33 and 34 because the last step takes rest % 3.
				int target = full + full * power / 1000;
				int start = full * 60 / 100;
				car_.speck_[sp] = start;
				int rest = target - start;
				for (int k = 0; k < DEVELOP_STEPS; k++) {
					int amount = rest / DEVELOP_STEPS + (k == DEVELOP_STEPS - 1 ? rest % DEVELOP_STEPS : 0);
					// The due frame is (600 - 20) * n / (total + 1), so every task falls before
					// frame 580; the fourth element starts at 0.
					developTask_.AddElement(new int[] { (mecMaxTime_ - 20) * (++n) / (total + 1), sp, amount, 0 });
				}
			}
			// Durability is refilled to the maximum after the specs change.
			car_.durability_ = car_.GetSpeck(Car.SP_MAX_DURABILITY, true, true);
		}

		public void ResetWork(bool clear)
		{
			mecWork_ = MW_NONE;
			mecProgress_ = 0;
			mecTime_ = 0;
			mecMaxTime_ = 0;
			mecFrame_ = 0;
			mecLoopCount_ = 0;
			developTask_.RemoveAllElements();
			Array.Clear(devCarParts_, 0, devCarParts_.Length);
			mecLastTime_ = AppData.GetTimeMillis();
			// With clear false the work target (mecData_, evolMaterial_, mecParts_) survives while
			// the progress is zeroed.
			if (clear) {
				mecData_ = null;
				evolMaterial_ = null;
				mecParts_ = -1;
			}
		}

		// 修理以外の作業中は部屋がふさがる
		public bool CheckWorkOccupy()
		{
			// Used by UpdateAura: repair is the only work that leaves the room free.
			return mecWork_ != MW_NONE && mecWork_ != MW_REPAIR;
		}

		// 作業に部屋の車が要るか
		public bool CheckWorkCar()
		{
			if (car_ == null)
			{
				return false;
			}
			return mecWork_ == MW_DEVELOP || mecWork_ == MW_REPAIR || mecWork_ == MW_ANALYSIS
				|| (mecWork_ == MW_EVOLUTION && mecData_ != null && mecData_.type_ == DataPack.TYPE_CAR);
		}

		// 設計・風洞実験・テスト走行の画面(担当選びを含む)が開いているか
		public bool CheckStepForm()
		{
			form.FormManager man = form.FormManager.GetInstance();
			for (int i = 0; i < man.GetFormsNum(); i++)
			{
				form.SubForm f = man.GetForm(i) as form.SubForm;
				// Relies on the design form types lying between TYPE_DESIGN_STYLE and
				// TYPE_DESIGN_CUSTOM_SELECT, and matches only forms opened for this room.
				if (f != null && f.group_ == this && f.type_ >= form.SubForm.TYPE_DESIGN_STYLE && f.type_ <= form.SubForm.TYPE_DESIGN_CUSTOM_SELECT)
				{
					return true;
				}
			}
			return false;
		}

		// 作業を中止: 解析・進化中の車はそのままガレージへ戻す
		public void CancelWork()
		{
			if (mecWork_ == MW_RESEARCH) {
				ItemData item = Ap.itemData_[mecResearchItem_];
				// An item in state 2 goes back to state 1; other states are left as they are.
				if (item.state_ == 2)
				{
					item.ChangeState(1);
				}
			}
			if ((mecWork_ == MW_ANALYSIS || mecWork_ == MW_EVOLUTION) && car_ != null && (car_.state_ == 4 || car_.state_ == 6)) {
				car_.ChangeState(Car.OWN);
			}
			// repair_ is released only when it is the car this room was repairing.
			if (repair_ == car_ && mecWork_ == MW_REPAIR)
			{
				repair_ = null;
			}
			// Runs last because the checks above read mecWork_, which ResetWork sets back to none.
			ResetWork(true);
		}

		// 作業を終える。あとは作業の結果画面(製作した車, 設計, 解析, 進化)に任せる
		public void CompleteWork()
		{
			form.SubForm result = null;
			switch (mecWork_) {
			case MW_DEVELOP:
				if (car_ != null) {
					// 未反映のタスクをここで反映
					foreach (object o in developTask_) {
						int[] t = (int[])o;
						car_.speck_[t[1]] += t[2];
					}
					car_.ChangeState(Car.OWN);
					car_.GetData().UpdateAcquireDate(car_.grade_);
					car_.GetData().devcnt_++;
					car_.durability_ = car_.GetSpeck(Car.SP_MAX_DURABILITY, true, true);
					// 開発したモデルはチューンできる(チューン一覧はtunePossible_のモデル、新しいものに印)
					if (!car_.GetData().tunePossible_)
					{
						car_.GetData().tunePossible_ = car_.GetData().tuneNew_ = true;
					}
					if (Ap.history_ != null)
					{
						Ap.history_.Add(History.RecordType.MakeCar, new int[] { car_.base_ });
					}
					result = new form.SubForm(form.SubForm.TYPE_DEVELOPED_MACHINE);
					result.arg1_ = id_;
					result.list4_ = new int[Car.SPECK_NUM];
					for (int i = 0; i < result.list4_.Length; i++) {
						result.list4_[i] = car_.GetSpeck(i, false, true);
					}
				}
				break;
			case MW_RESEARCH: {
				ItemData item = Ap.itemData_[mecResearchItem_];
				// The item is set to state 3, and its script runs only when it has one.
				item.ChangeState(3);
				item.researchData_ = 0;
				if (Ap.history_ != null)
				{
					Ap.history_.Add(History.RecordType.Research, new int[] { item.id_ });
				}
				if (item.execsScript_ != null && item.execsScript_.Length > 0)
				{
					Ap.ExecuteScript(item.execsScript_, true, item.name_, null, 0);
				}
				break;
			}
			case MW_REPAIR:
				if (car_ != null) {
					// Repair ends with durability at spec 0 and the car's pending repair_ at 0.
					car_.durability_ = car_.GetSpeck(0, true, true);
					car_.repair_ = 0;
				}
				if (repair_ == car_)
				{
					repair_ = null;
				}
				break;
			case MW_TUNE:
				result = new form.SubForm(form.SubForm.TYPE_TUNEUPD_MACHINE);
				result.arg2_ = mecCar_;
				result.arg3_ = mecCarTune_;
				break;
			case MW_ANALYSIS:
				if (car_ != null) {
					result = new form.SubForm(form.SubForm.TYPE_ANALYSIS);
					result.car_ = car_;
					result.group_ = this;
				}
				break;
			case MW_EVOLUTION:
				if (mecData_ != null) {
					if (mecData_.type_ == DataPack.TYPE_CAR)
					{
						// An evolved car is returned to the garage state before its result form
						// opens.
						mecData_.Get<Car>().ChangeState(Car.OWN);
					}
					result = new form.SubForm(form.SubForm.TYPE_EVOLUTION);
					result.data_ = mecData_;
					result.group_ = this;
				}
				break;
			}
			playMecWorkSe_ = true;
			// The work is cleared before the result form is pushed, so the form sees an idle room.
			ResetWork(true);
			if (result != null)
			{
				form.FormManager.GetInstance().Push(result);
			}
		}

		// 空いた部屋が修理する車: ダメージがあって壊れておらず、どの部屋にもないガレージの車
		public Car GetAutoRepaitCar()
		{
			// Only an idle room that has members looks for repair work.
			if (GetMemberNum() == 0 || mecWork_ != MW_NONE)
			{
				return null;
			}
			// The room's own damaged car comes first; otherwise the first damaged owned garage car
			// that no room holds is chosen.
			if (car_ != null && car_.state_ == Car.OWN && car_.durability_ < car_.GetSpeck(0, true, true))
			{
				return car_;
			}
			foreach (Car c in Ap.garage_) {
				if (c.state_ != Car.OWN || c.durability_ >= c.GetSpeck(0, true, true))
				{
					continue;
				}
				if (c.GetGroup() != -1)
				{
					continue;
				}
				return c;
			}
			return null;
		}

		public Car AutoRepair(bool start)
		{
			Car c = GetAutoRepaitCar();
			// With start false this is a preview that changes nothing.
			if (c == null || !start)
			{
				return c;
			}
			SetCar(c);
			SetMechanicWork(MW_REPAIR, 0, true);
			return c;
		}

		// 保留のオーラは部屋が空いたら付く
		public void UpdateAura()
		{
			Character d = GetDriver();
			// -1 means no aura is waiting; while the room is occupied the aura stays pending.
			if (d == null || d.delayAuraLevel_ == -1 || CheckWorkOccupy())
			{
				return;
			}
			d.auraLevel_ = d.delayAuraLevel_;
			d.delayAuraLevel_ = -1;
		}

		// 予約したメンバーのスキルはカウントダウン後に効く
		public void UpdateReserveSkill()
		{
			foreach (Character c in GetMembers()) {
				if (c.reservePutSKillId_ == -1)
				{
					continue;
				}
				// Counts down once per call; the skill fires on the call that brings the delay to
				// 0 or below.
				if (--c.reservePutSkillDelay_ > 0)
				{
					continue;
				}
				int skill = c.reservePutSKillId_;
				c.reservePutSKillId_ = -1;
				// The use time is recorded only when the skill id fits the array.
				if (c.lastPutSkillTime_ != null && skill < c.lastPutSkillTime_.Length)
				{
					c.lastPutSkillTime_[skill] = AppData.GetTimeMillis();
				}
				Character d = GetDriver();
				// The shown skill ids refill driver energy, put an aura on the driver, or add a
				// tenth of the member's next-level exp (next 500 gives +50), skipped when
				// GetNextExp is -1.
				if (skill == 116 && d != null) {
					d.energy_ = d.GetEnergyMax();
				} else if (skill == 113 && d != null) {
					d.PutAura(-1, false, 100);
				} else if (skill == 117 && c.GetNextExp() != -1) {
					c.exp_ += c.GetNextExp() / 10;
				}
			}
		}

		// ---- セーブ ----

		static int CarIndex(Car c)
		{
			// -1 for no car or a car missing from the garage.
			return c == null ? -1 : Ap.garage_.IndexOf(c);
		}

		static Car CarAt(int i)
		{
			var g = Ap.garage_;
			// Out-of-range indices give null instead of throwing.
			return i >= 0 && i < g.Count ? g[i] : null;
		}

		// パーツの場所: -1なし, 倉庫の添字, 10000+車の添字*16+スロット
		static int PartsRef(Parts p)
		{
			if (p == null)
			{
				return -1;
			}
			int s = Store.GetInstance().Search(p);
			if (s != -1)
			{
				return s;
			}
			Car c = p.GetEquipCar();
			// Example: slot 3 on garage car 2 is 10000 + 32 + 3 = 10035; PartsAt splits 35 into 35
			// / 16 = 2 and 35 % 16 = 3.
			return c == null ? -1 : 10000 + CarIndex(c) * 16 + Array.IndexOf(c.parts_, p);
		}

		static Parts PartsAt(int r)
		{
			if (r < 0)
			{
				return null;
			}
			if (r < 10000) {
				var st = Store.GetInstance().stock_;
				return r < st.Count ? st[r].Get<Parts>() : null;
			}
			Car c = CarAt((r - 10000) / 16);
			// Assumes fewer than 10000 stock entries and at most 16 slots per car, matching
			// PartsRef.
			return c == null ? null : c.parts_[(r - 10000) % 16];
		}

		// 作業の対象: 種類、次に車(ガレージの添字)・パーツ・キット(倉庫の添字)・レコード
		static void WriteRef(OutputStream os, DataPack d)
		{
			// -2 marks no target, which Deserialize and Relink check for.
			StreamUtil.WriteInt(os, d == null ? -2 : d.type_);
			if (d == null)
			{
				return;
			}
			switch (d.type_) {
			case DataPack.TYPE_CAR: StreamUtil.WriteInt(os, CarIndex(d.Get<Car>())); break;
			case DataPack.TYPE_PARTS: StreamUtil.WriteInt(os, PartsRef(d.Get<Parts>())); break;
			case DataPack.TYPE_CARKIT: StreamUtil.WriteInt(os, Store.GetInstance().Search(d.Get<CarKit>())); break;
			// Other kinds are written in full, and Deserialize reads them back at once.
			default: d.Serialize(os, true); break;
			}
		}

		static DataPack Resolve(int type, int r)
		{
			switch (type) {
			case DataPack.TYPE_CAR: return new DataPack(CarAt(r));
			case DataPack.TYPE_PARTS: return new DataPack(PartsAt(r));
			case DataPack.TYPE_CARKIT: {
				var k = Store.GetInstance().kits_;
				// A kit index out of range yields an empty DataPack; unknown kinds yield null.
				return r >= 0 && r < k.Count ? new DataPack(k[r]) : new DataPack();
			}
			}
			return null;
		}

		// 車・パーツ・キットはガレージと倉庫での場所で保存。そちらは部屋の後に読むのでRelinkまでここに置く
		int[] pending_;

		public void Relink()
		{
			if (pending_ == null)
			{
				return;
			}
			car_ = CarAt(pending_[0]);
			repair_ = CarAt(pending_[1]);
			if (pending_[2] != -2)
			{
				mecData_ = Resolve(pending_[2], pending_[3]);
			}
			// Cleared so that a second call changes nothing.
			pending_ = null;
		}

		public static void RelinkAll()
		{
			Group[] groups = Ap.groups_;
			if (groups == null)
			{
				return;
			}
			foreach (Group g in groups)
			{
				if (g != null)
				{
					g.Relink();
				}
			}
		}

		// 車・パーツ・キットはガレージと倉庫での場所で書く(Relink参照)
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteInt(os, driver_);
			StreamUtil.WriteInt(os, mechanic_.Size());
			for (int i = 0; i < mechanic_.Size(); i++)
			{
				StreamUtil.WriteInt(os, Mechanic(i));
			}
			StreamUtil.WriteInt(os, CarIndex(car_));
			StreamUtil.WriteInt(os, CarIndex(repair_));
			StreamUtil.WriteInt(os, carFrame_);
			StreamUtil.WriteInt(os, mecWork_);
			StreamUtil.WriteFloat(os, mecProgress_);
			StreamUtil.WriteInt(os, mecTime_);
			StreamUtil.WriteInt(os, mecMaxTime_);
			StreamUtil.WriteLong(os, mecLastTime_);
			StreamUtil.WriteInt(os, mecFrame_);
			StreamUtil.WriteInt(os, mecLoopCount_);
			StreamUtil.WriteInt(os, mecCar_);
			StreamUtil.WriteInt(os, mecCarTune_);
			StreamUtil.WriteInt(os, mecResearchItem_);
			StreamUtil.WriteInt(os, mecCostPoint_);
			StreamUtil.WriteInt(os, mecParts_);
			WriteRef(os, mecData_);
			StreamUtil.WriteBoolean(os, evolMaterial_ != null);
			if (evolMaterial_ != null)
			{
				evolMaterial_.Serialize(os, true);
			}
			StreamUtil.WriteInt(os, developTask_.Size());
			for (int i = 0; i < developTask_.Size(); i++) {
				int[] t = (int[])developTask_.ElementAt(i);
				StreamUtil.WriteInt(os, t.Length);
				foreach (int v in t)
				{
					StreamUtil.WriteInt(os, v);
				}
			}
			StreamUtil.WriteInt(os, devCarParts_.Length);
			foreach (int v in devCarParts_)
			{
				StreamUtil.WriteInt(os, v);
			}
			StreamUtil.WriteInt(os, phaseLog_.Length);
			foreach (int[] p in phaseLog_) {
				StreamUtil.WriteInt(os, p.Length);
				foreach (int v in p)
				{
					StreamUtil.WriteInt(os, v);
				}
			}
		}

		public void Deserialize(InputStream s)
		{
			id_ = StreamUtil.ReadInt(s);
			driver_ = StreamUtil.ReadInt(s);
			mechanic_ = new Vector();
			int n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++)
			{
				mechanic_.AddElement(new JInteger(StreamUtil.ReadInt(s)));
			}
			// The room car and the repair car are kept as garage indices until Relink; the last
			// two slots start as no target.
			pending_ = new int[] { StreamUtil.ReadInt(s), StreamUtil.ReadInt(s), -2, -1 };
			car_ = null;
			repair_ = null;
			carFrame_ = StreamUtil.ReadInt(s);
			mecWork_ = StreamUtil.ReadInt(s);
			mecProgress_ = StreamUtil.ReadFloat(s);
			mecTime_ = StreamUtil.ReadInt(s);
			mecMaxTime_ = StreamUtil.ReadInt(s);
			mecLastTime_ = StreamUtil.ReadLong(s);
			mecFrame_ = StreamUtil.ReadInt(s);
			mecLoopCount_ = StreamUtil.ReadInt(s);
			mecCar_ = StreamUtil.ReadInt(s);
			mecCarTune_ = StreamUtil.ReadInt(s);
			mecResearchItem_ = StreamUtil.ReadInt(s);
			mecCostPoint_ = StreamUtil.ReadInt(s);
			mecParts_ = StreamUtil.ReadInt(s);
			mecData_ = null;
			int type = StreamUtil.ReadInt(s);
			// Garage and store targets are deferred like the cars; any other kind is read in full
			// now, and -2 leaves mecData_ null.
			if (type == DataPack.TYPE_CAR || type == DataPack.TYPE_PARTS || type == DataPack.TYPE_CARKIT) {
				pending_[2] = type;
				pending_[3] = StreamUtil.ReadInt(s);
			} else if (type != -2) {
				mecData_ = new DataPack();
				mecData_.Deserialize(s);
			}
			evolMaterial_ = null;
			if (StreamUtil.ReadBoolean(s)) {
				evolMaterial_ = new DataPack();
				evolMaterial_.Deserialize(s);
			}
			developTask_ = new Vector();
			n = StreamUtil.ReadInt(s);
			for (int i = 0; i < n; i++) {
				int[] t = new int[StreamUtil.ReadInt(s)];
				for (int j = 0; j < t.Length; j++)
				{
					t[j] = StreamUtil.ReadInt(s);
				}
				developTask_.AddElement(t);
			}
			// Array sizes come from the stream, so a save written with other lengths still reads
			// in step.
			devCarParts_ = new int[StreamUtil.ReadInt(s)];
			for (int i = 0; i < devCarParts_.Length; i++)
			{
				devCarParts_[i] = StreamUtil.ReadInt(s);
			}
			phaseLog_ = new int[StreamUtil.ReadInt(s)][];
			for (int i = 0; i < phaseLog_.Length; i++) {
				phaseLog_[i] = new int[StreamUtil.ReadInt(s)];
				for (int j = 0; j < phaseLog_[i].Length; j++)
				{
					phaseLog_[i][j] = StreamUtil.ReadInt(s);
				}
			}
		}
	}
}
