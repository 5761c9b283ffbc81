/*
 * One race, grand prix, match race or licence test. Row: id, name, type, icon, level, circuits
 * ("circuit,reverse,prize,rankPoint,intervalMs,laps;..."), racers ("team,car,chara,speed,accel,curve;..."),
 * participation prize "item,num", winning prizes "item,num;...", licence, qualification (max car rank, 0 any), explain,
 * entry start/last (MMDD or YYYYMMDD, -1 always open), staff, president, trophy, ceremony, experience,
 * difficulty, audiences, weathers (-1 random), temperatures, time zone, find script, appear-term script,
 * champion term/true/false scripts, promotion GP terms, rank points per place, flag.
 */
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using game;
using main;

namespace data
{
	/// <summary>
	/// Holds one event row together with its per-save progress. The constructors parse or build the
	/// fixed columns, NewGame resets progress, Entry and EntryFinish bracket a run, and
	/// Serialize/Deserialize persist only the progress fields. Most getters that take a circuit
	/// pass it through Index, so -1 means the circuit currently being raced.
	/// </summary>
	public class EntryData : BaseData
	{
		public const int TYPE_CHECKPOINT = 5;
		public const int TYPE_WDM = 8;
		public static readonly string[] TIMEZONENAMES = { "昼", "夕方", "夜" };
		public static readonly string[] WEATHER_NAMES = { "晴れ", "曇り", "雨", "雪" };
		public static readonly int[] WEATHERICONS = { 0, 1, 2, 3 };
		/** {entry id, character id}: the checkpoint rallies (type 5) and the character drawn as their icon. */
		public static readonly int[][] WEEKRACES = { new int[] { 13, 9 } };
		/// <summary>
		/// Points by finishing place, index 0 being the winner; GetPoint returns 0 for any place
		/// past the sixth or for a negative rank.
		/// </summary>
		private static readonly int[] POINTS = { 10, 6, 4, 3, 2, 1 };
		/// <summary>
		/// Percent of the circuit prize money paid per place; GetPrize returns 0 outside this range
		/// instead of clamping.
		/// </summary>
		private static readonly int[] PRIZE_RATIO = { 100, 50, 30, 20, 10, 5 };
		/// <summary>
		/// GetRankExpRatio clamps the rank into this table, so a place below the sixth reuses the
		/// last value (100) and rank -1 reads the first one.
		/// </summary>
		private static readonly int[] RANK_EXP = { 150, 130, 120, 110, 100, 100 };
		/// <summary>
		/// Clamped the same way in GetMatchGrainRatio: rank 9 gives 10 and rank -1 gives 100.
		/// </summary>
		private static readonly int[] GRAIN_RATIO = { 100, 70, 50, 30, 20, 10 };

		/// <summary>
		/// Shared by all instances and filled by whichever constructor runs first, so every member
		/// that uses it relies on AppData.GetInstance() being ready at construction.
		/// </summary>
		private static AppData apdat_;

		public string name_;
		public int type_;
		public int icon_;
		public int level_;
		/// <summary>
		/// Each row holds circuit id, reverse flag, prize money, rank point, interval and laps; the
		/// code reads indices 0, 1, 2 and 5, so a table row needs at least six values.
		/// </summary>
		public int[][] circuits_;
		/// <summary>
		/// Each row holds team, car, chara and three stats. Stat columns 3 to 5 use a negative
		/// value to mean unset: GetRacers leaves them untouched and SetAutoData fills them.
		/// </summary>
		public int[][] racers_;
		public int[] particPrize_;
		public int[][] winPrizes_;
		public int license_;
		public int qualification_;
		public string explain_;
		public int entryStart_;
		public int entryLast_;
		public int staff_;
		public int president_;
		public int trophy_;
		public int ceremony_;
		public int experience_;
		public int difficulty_;
		public int[] audiences_;
		public int[] baseWeathers_;
		public int[] baseTemperatures_;
		public int timeZone_;
		public int[][] findScript_;
		public int[][] termScript_;
		public int[][] champScriptTerm_;
		public int[][] champScriptTrue_;
		public int[][] champScriptFalse_;
		public int[] promoGpTerms_;
		public int[] rankPoints_;
		public int[][][] rankupPrizes_ = new int[0][][];
		public int specialEffectId_ = -1;
		public int specialEffectValue_;
		public int prizeMoney_;
		public int sort_;
		/// <summary>
		/// One slot per racer row plus one for the player.
		/// </summary>
		public int entries_;

		// 状態
		public int state_;
		public bool new_;
		public bool read_;
		public int nextCircuit_;
		public int entryCount_;
		public int championCount_;
		public int levelupCount_;
		public bool levelupPossible_;
		public int highRank_ = -1;
		public bool rankPointDown_;
		public bool acquireParticPrize_;
		public bool acquireWinningPrize_;
		/// <summary>
		/// Pairs of [packed item, count] built from winPrizes_ in NewGame; prizes_ starts equal to
		/// it and is the copy that gets saved.
		/// </summary>
		public int[][] prizeItemFirst_;
		public int[][] prizes_;
		public int[] weathers_;
		public int[] temperatures_;
		public int bestTime_;
		public int caskets_;
		public int speckUp_;
		public long lastRaceTime_;
		public long entryStartDate_ = -1;
		public long entryLastDate_ = -1;
		public long appearBeginTime_;
		public long appearTimeLength_;
		public int winningPercent_;
		public int highWinningPercent_;
		public @record.EntryRecord record_;
		public @record.EntryRecord oldRecord_;
		public CarRecord winningRecord_;
		public CarRecord[] winningRecords_;
		/// <summary>
		/// -1 means no car; it is stored in the saved int block.
		/// </summary>
		private int fameCarId_ = -1;
		public Car rivalCar_;
		public TeamData team_;
		/// <summary>
		/// Non-null only for match races. GetPrizeItemNum and GetPrizeItem then use it in place of
		/// prizes_.
		/// </summary>
		private DataPack[] matchPrizes_;

		// 殿堂入りイベントの車はIDで持ち、ガレージから探す
		public Car fameCar_
		{
			// Looked up on every read, so the result follows the garage's current contents rather
			// than a stored reference.
			get
			{
				return apdat_.SearchGarage(fameCarId_);
			}
			set
			{
				// Assigning null stores -1.
				fameCarId_ = value == null ? -1 : value.id_;
			}
		}

		public EntryData(string row)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			type_ = t.Int();
			icon_ = t.Int(-1);
			level_ = t.Int();
			circuits_ = t.Ints2();
			racers_ = t.Ints2();
			particPrize_ = t.Ints();
			winPrizes_ = t.Ints2();
			license_ = t.Int(-1);
			qualification_ = t.Int();
			explain_ = t.Str();
			entryStart_ = t.Int(-1);
			entryLast_ = t.Int(-1);
			staff_ = t.Int(-1);
			president_ = t.Int(-1);
			trophy_ = t.Int();
			ceremony_ = t.Int();
			experience_ = t.Int();
			difficulty_ = t.Int();
			audiences_ = t.Ints();
			baseWeathers_ = t.Ints();
			baseTemperatures_ = t.Ints();
			timeZone_ = t.Int();
			findScript_ = t.Ints2();
			termScript_ = t.Ints2();
			champScriptTerm_ = t.Ints2();
			champScriptTrue_ = t.Ints2();
			champScriptFalse_ = t.Ints2();
			promoGpTerms_ = t.Ints();
			rankPoints_ = t.Ints();
			flag_ = t.Long();
			sort_ = id_;
			// The racers plus the player.
			entries_ = racers_.Length + 1;
			// Keeps the highest prize across all circuits; c[2] must exist for every circuit row.
			foreach (int[] c in circuits_)
			{
				prizeMoney_ = System.Math.Max(prizeMoney_, c[2]);
			}
			// Empty arrays let getters and Serialize work before NewGame rebuilds the prizes.
			prizeItemFirst_ = prizes_ = new int[0][];
			winningRecords_ = new CarRecord[circuits_.Length];
			// NewRecord needs racers_ and circuits_, and ResetWeather needs the base weather and
			// temperature columns, so both calls must come after parsing.
			NewRecord();
			ResetWeather();
		}

		/** A match race against an online team: one circuit, prize money and item prizes. */
		public EntryData(TeamData team, int[] circuit, int money, DataPack[] prizes, DataPack[] partic)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}
			id_ = -1;
			name_ = "マッチレース";
			type_ = 2;
			icon_ = -1;
			team_ = team;
			circuits_ = new int[][] { Util.ArrayCopy(circuit) };
			// 対戦サーキットは[2][3]が天気と気温、エントリーの行は[2]が賞金
			baseWeathers_ = new int[] { circuit.Length > 2 ? circuit[2] : -1 };
			// -100 is the "no temperature" value that ResetWeather tests with > -100.
			baseTemperatures_ = new int[] { circuit.Length > 3 ? circuit[3] : -100 };
			// A short row is copied into a six-slot default: {7, 0, 2, 20} becomes {7, 0, 2, 20,
			// 0, 3}, that is 3 laps, and the next line then puts money in slot 2.
			if (circuits_[0].Length < 6)
			{
				int[] c = new int[] { 0, 0, money, 0, 0, 3 };
				System.Array.Copy(circuit, c, circuit.Length);
				circuits_[0] = c;
			}
			// The money always overrides slot 2, even when the passed row already had six values.
			circuits_[0][2] = money;
			prizeMoney_ = money;
			// A single opponent row: car -1 lets MakeCar fall back to a default, and stats -1 stay
			// unboosted in GetRacers.
			racers_ = new int[][] { new int[] { team.id_, -1, team.driver_, -1, -1, -1 } };
			// Player and opponent.
			entries_ = 2;
			particPrize_ = new int[0];
			winPrizes_ = new int[0][];
			// A null list still becomes an array, so a non-null matchPrizes_ marks every match
			// race.
			matchPrizes_ = prizes ?? new DataPack[0];
			license_ = -1;
			explain_ = string.Empty;
			entryStart_ = entryLast_ = -1;
			staff_ = president_ = -1;
			audiences_ = promoGpTerms_ = rankPoints_ = new int[0];
			findScript_ = termScript_ = champScriptTerm_ = champScriptTrue_ = champScriptFalse_ = new int[0][];
			// Available at once without going through ChangeState, so new_ is not raised.
			state_ = 1;
			NewRecord();
			ResetWeather();
		}

		public override void NewGame()
		{
			// Resets every progress field. level_ is not reset here, although LevelUp raises it
			// and it is saved.
			state_ = 0;
			new_ = read_ = false;
			nextCircuit_ = entryCount_ = championCount_ = levelupCount_ = 0;
			levelupPossible_ = rankPointDown_ = acquireParticPrize_ = acquireWinningPrize_ = false;
			highRank_ = -1;
			bestTime_ = caskets_ = speckUp_ = winningPercent_ = highWinningPercent_ = 0;
			lastRaceTime_ = 0;
			entryStartDate_ = entryLastDate_ = -1;
			appearBeginTime_ = appearTimeLength_ = 0;
			winningRecord_ = null;
			winningRecords_ = new CarRecord[circuits_.Length];
			fameCar_ = null;
			// ライバル戦(type 6)の相手は先頭レーサーの車(エントリー画面が描く)
			rivalCar_ = type_ == 6 ? MakeCar(0, null) : null;
			oldRecord_ = null;
			// Each winPrizes_ row [itemId, count] becomes [packed element, count]; every row needs
			// two values.
			prizeItemFirst_ = new int[winPrizes_.Length][];
			for (int i = 0; i < winPrizes_.Length; i++)
			{
				prizeItemFirst_[i] = new int[] { apdat_.PackElements(new DataPack(apdat_.itemData_[winPrizes_[i][0]])), winPrizes_[i][1] };
			}
			prizes_ = Util.ArrayCopy(prizeItemFirst_);
			NewRecord();
			ResetWeather();
			// Dates are computed only for timed entries once a save exists. Otherwise they stay
			// -1, so CheckEntryPeriod returns false.
			if (entryStart_ != -1 && apdat_.save_ != null)
			{
				apdat_.GetTimePeriod(entryStart_, entryLast_, out entryStartDate_, out entryLastDate_);
			}
			// Flag bit 1 makes the entry available from the start, and it is marked new.
			if (Check(1L))
			{
				ChangeState(1);
			}
		}

		private void NewRecord()
		{
			// Slot 0 stays 0 for the player and slot i+1 takes racer i's team: racers from teams 4
			// and 9 give {0, 4, 9}.
			int[] teams = new int[racers_.Length + 1];
			for (int i = 0; i < racers_.Length; i++)
			{
				teams[i + 1] = racers_[i][0];
			}
			record_ = new record.EntryRecord(circuits_.Length, teams);
		}

		public void ChangeState(int state)
		{
			// new_ is raised only when leaving state 0; later changes between non-zero states keep
			// its value.
			if (state_ == 0 && state != 0)
			{
				new_ = true;
			}
			state_ = state;
		}

		public override int GetTiming()
		{
			return 1;
		}

		public override bool CheckNotFind()
		{
			// Not found while hidden and without an entry period.
			return state_ == 0 && entryStart_ == -1;
		}

		public override bool CheckTerm()
		{
			// An empty term script never triggers; once it is met, Find makes the entry available
			// and runs findScript_ with a popup.
			if (termScript_.Length > 0 && apdat_.CheckTermScript(termScript_))
			{
				Find(true);
				return true;
			}
			return false;
		}

		public void Find(bool popup)
		{
			ChangeState(1);
			apdat_.ExecuteScript(findScript_, popup, name_, null, 0);
		}

		public bool CheckEntryPeriod()
		{
			if (entryStartDate_ == -1)
			{
				return false;
			}
			long now = AppData.GetTimeMillis();
			// The window is half-open: the start is inclusive and the end exclusive.
			return entryStartDate_ <= now && now < entryLastDate_;
		}

		public long GetRemainingTime()
		{
			if (entryLastDate_ == -1)
			{
				// 期間のない大会(賞品レース等)は出現の残り時間
				return AppData.ClampMin(appearTimeLength_ - (AppData.GetTimeMillis() - appearBeginTime_), 0L);
			}
			// Never negative once the period has ended.
			return AppData.ClampMin(entryLastDate_ - AppData.GetTimeMillis(), 0L);
		}

		/** qualification_ > 0: only cars of that rank or lower may enter. */
		public string GetQualification()
		{
			return qualification_ <= 0 ? null : kairo.unity.util.Language.LT("ランク<0>以下のマシン", "" + qualification_);
		}

		public bool CheckQualification(Car car)
		{
			// A fame event takes no car whose model is in the hall already ("この車種は殿堂入り済みです", SF.14).
			return car != null && (qualification_ <= 0 || car.GetRank() <= qualification_) && !(Check(128L) && car.GetData().fameRecord_ != null);
		}

		public void Entry()
		{
			// Keeps the previous run's record before NewRecord replaces it.
			oldRecord_ = record_;
			entryCount_++;
			nextCircuit_ = 0;
			speckUp_ = 0;
			// GPのラウンドはエントリー時から数える(GameForm.StartGrandPrixRound)
			lastRaceTime_ = AppData.GetTimeMillis();
			// For types 1 and 7, save slot 23 holds the id of the entry in progress; EntryFinish
			// clears it only if it still holds this id.
			if (type_ == 1 || type_ == 7)
			{
				apdat_.save_.ints[23] = id_;
			}
			NewRecord();
			ResetWeather();
		}

		/** The entry's state stays: a rival beaten during the race (state 4) is not made available again. */
		public void EntryFinish()
		{
			nextCircuit_ = 0;
			if (apdat_.save_.ints[23] == id_)
			{
				apdat_.save_.ints[23] = -1;
			}
		}

		public void Retire()
		{
			// Also discards the results of the unfinished run.
			EntryFinish();
			NewRecord();
		}

		public void LevelUp(bool up)
		{
			if (up)
			{
				level_++;
				levelupCount_++;
				// 新しいレベルの賞品はまだ獲得していない
				acquireParticPrize_ = acquireWinningPrize_ = false;
			}
			// Cleared whether or not the level went up.
			levelupPossible_ = false;
			highRank_ = -1;
		}

		private int Index(int circuit)
		{
			// A negative circuit means nextCircuit_ clamped to the last index, so with three
			// circuits a nextCircuit_ of 3 still reads circuit 2. Non-negative values are not
			// checked.
			return circuit < 0 ? AppData.ClampMax(nextCircuit_, circuits_.Length - 1) : circuit;
		}

		public int[] GetCircuitParam(int circuit = -1)
		{
			return circuits_[Index(circuit)];
		}

		public CircuitData GetCircuit(int circuit = -1)
		{
			return apdat_.circuitData_[circuits_[Index(circuit)][0]];
		}

		public int GetStage()
		{
			return GetCircuit(-1).stage_;
		}

		public bool IsReverse()
		{
			// Column 1 equal to 1 marks a reverse run.
			return circuits_[Index(-1)][1] == 1;
		}

		public bool IsWorld()
		{
			return Check(4L);
		}

		public string GetName()
		{
			return GetName(false, -1);
		}

		public string GetName(bool withCircuit, int circuit)
		{
			if (withCircuit && circuits_.Length > 1)
			{
				// For example "name 2/3" for the second of three circuits; a single-circuit entry
				// keeps the plain name.
				return name_ + " " + (Index(circuit) + 1) + "/" + circuits_.Length;
			}
			return name_;
		}

		public void ResetWeather()
		{
			weathers_ = new int[circuits_.Length];
			temperatures_ = new int[circuits_.Length];
			for (int i = 0; i < circuits_.Length; i++)
			{
				int w = i < baseWeathers_.Length ? baseWeathers_[i] : -1;
				// A base weather that is missing or negative is drawn with Util.RandomChoice over
				// the given array.
				weathers_[i] = w >= 0 ? w : Util.RandomChoice(new int[] { 60, 25, 15, 0 });
				int tp = i < baseTemperatures_.Length ? baseTemperatures_[i] : -100;
				// A missing temperature, or one of -100 or lower, becomes 5 plus Util.Random(30).
				temperatures_[i] = tp > -100 ? tp : 5 + Util.Random(30);
			}
		}

		public int GetWeather(int circuit = -1)
		{
			return weathers_[Index(circuit)];
		}

		public int GetTemperature(int circuit = -1)
		{
			return temperatures_[Index(circuit)];
		}

		public static int GetTemperaturesLevel(int temperature)
		{
			// Below 10 gives 0, 10 to 24 gives 1, and 25 or more gives 2.
			return temperature < 10 ? 0 : temperature < 25 ? 1 : 2;
		}

		public int GetTimeZone(int circuit = -1)
		{
			// The circuit argument is ignored; every circuit shares the time zone.
			return timeZone_;
		}

		public bool IsNight()
		{
			return timeZone_ == 2;
		}

		public int GetRoad(int circuit = -1)
		{
			return GetCircuit(circuit).GetRoad(GetWeather(circuit));
		}

		public int GetCeremony()
		{
			return ceremony_;
		}

		public int GetTrophy(int circuit = -1)
		{
			return trophy_;
		}

		public int GetTrophyImage(int rank)
		{
			// Three images per trophy: trophy 2 at rank 1 gives 7, and any rank outside 0 to 2
			// gives -1.
			return rank < 0 || rank > 2 ? -1 : trophy_ * 3 + rank;
		}

		public int GetExperience()
		{
			// Adds 20% per level with integer division: experience 100 at level 3 gives 100 +
			// 300/5 = 160.
			return experience_ + experience_ * level_ / 5;
		}

		public static int GetRankExpRatio(int rank)
		{
			return RANK_EXP[AppData.Clamp(rank, 0, RANK_EXP.Length - 1)];
		}

		public int GetMatchGrainRatio(int rank)
		{
			return GRAIN_RATIO[AppData.Clamp(rank, 0, GRAIN_RATIO.Length - 1)];
		}

		public int GetPoint(int rank)
		{
			return rank < 0 || rank >= POINTS.Length ? 0 : POINTS[rank];
		}

		public int GetRankPoint(int rank)
		{
			// When rankPointDown_ is set, positive points are withheld but zero or negative points
			// are still returned.
			if (rank < 0 || rank >= rankPoints_.Length || (rankPointDown_ && rankPoints_[rank] > 0))
			{
				return 0;
			}
			return rankPoints_[rank];
		}

		public int GetPrize(int rank)
		{
			return GetPrize(-1, rank, null);
		}

		public int GetPrize(int circuit, int rank, Human human)
		{
			// リタイア(ゴールタイムなし)は 0
			if (rank < 0 || rank >= PRIZE_RATIO.Length || (human != null && human.goalTime_ == int.MaxValue))
			{
				return 0;
			}
			// Money grows 10% per level, then the place ratio applies: 1000 at level 2 in second
			// place gives (1000 + 200) * 50 / 100 = 600.
			int money = circuits_[Index(circuit)][2];
			return (money + money * level_ / 10) * PRIZE_RATIO[rank] / 100;
		}

		public DataPack GetPrizePartic()
		{
			// The prize needs both the item id and a count.
			if (particPrize_.Length < 2)
			{
				return null;
			}
			return new DataPack(apdat_.itemData_[particPrize_[0]]).SetOption(particPrize_[1]);
		}

		public int GetPrizeItemNum()
		{
			// The match prize list takes precedence over prizes_.
			return matchPrizes_ != null ? matchPrizes_.Length : (prizes_ == null ? 0 : prizes_.Length);
		}

		/** null past the last prize (a rival race may have none; the entry list checks). */
		public DataPack GetPrizeItem(int index)
		{
			if (index >= GetPrizeItemNum())
			{
				return null;
			}
			if (matchPrizes_ != null)
			{
				return matchPrizes_[index];
			}
			return apdat_.UnpackElements(prizes_[index][0]).SetOption(prizes_[index][1]);
		}

		public int GetFuelCost(int circuit, Car car)
		{
			// Laps come from column 5. Three laps with no car gives 3 * 10 / 3 = 10, and the
			// result is never below 1.
			int laps = circuits_[Index(circuit)][5];
			return AppData.ClampMin(laps * (car == null ? 10 : car.GetFuelCost(true)) / 3, 1);
		}

		public int GetStaff()
		{
			return staff_;
		}

		public int GetPresident()
		{
			return president_;
		}

		public LicenseData GetLicense()
		{
			return license_ < 0 ? null : apdat_.licenseData_[license_];
		}

		public int GetRaceRank(int circuit, int team)
		{
			// Returns the place index of the team, or -1 when that circuit has no record or the
			// team is absent.
			@record.RaceRecord rec = record_.GetRaceRecord(Index(circuit));
			if (rec == null)
			{
				return -1;
			}
			for (int i = 0; i < rec.racers_.Length; i++)
			{
				if (rec.racers_[i][0] == team)
				{
					return i;
				}
			}
			return -1;
		}

		public int[][] GetRacers()
		{
			int[][] r = new int[racers_.Length][];
			for (int i = 0; i < r.Length; i++)
			{
				r[i] = Util.ArrayCopy(racers_[i]);
				// Only stat columns 3 to 5 that are set are boosted by speckUp_ + 5 * level: 60
				// with speckUp 2 at level 3 gives 77.
				for (int j = 3; j < 6 && j < r[i].Length; j++)
				{
					if (r[i][j] >= 0)
					{
						r[i][j] += speckUp_ + level_ * 5;
					}
				}
			}
			return r;
		}

		public void SetAutoData(bool all)
		{
			foreach (int[] r in racers_)
			{
				for (int j = 3; j < 6 && j < r.Length; j++)
				{
					// all rerolls every stat; otherwise only the unset ones get 50 + 10 * level +
					// Util.Random(20).
					if (all || r[j] < 0)
					{
						r[j] = 50 + level_ * 10 + Util.Random(20);
					}
				}
			}
		}

		public Car MakeCar(int index, CarData def)
		{
			int car = racers_[index][1];
			int t = racers_[index][0];
			// A team id outside teamData_ falls back to team_, and a null team gives colour 0.
			TeamData team = t >= 0 && t < apdat_.teamData_.Length ? apdat_.teamData_[t] : team_;
			return new Car(-1, team == null ? 0 : team.color_, car >= 0 ? car : (def != null ? def.id_ : 0));
		}

		public CarRecord GetWinningRecord(int circuit)
		{
			// A negative circuit, or a missing array, returns the single latest record.
			if (circuit < 0 || winningRecords_ == null)
			{
				return winningRecord_;
			}
			return winningRecords_[circuit];
		}

		public void SetWinningRecord(CarRecord rec, int circuit)
		{
			// The latest record is always updated, even when the per-circuit slot is skipped.
			winningRecord_ = rec;
			if (winningRecords_ != null && circuit >= 0)
			{
				winningRecords_[circuit] = rec;
			}
		}

		public void ResetRandomAudience()
		{
			for (int i = 0; i < audiences_.Length; i++)
			{
				Util.ArrayChange(audiences_, i, Util.Random(audiences_.Length));
			}
		}

		public void SortAudiences()
		{
			// Sorts by audienceHope_ in descending order.
			System.Array.Sort(audiences_, (a, b) => apdat_.characters_[b].audienceHope_ - apdat_.characters_[a].audienceHope_);
		}

		public override void Serialize(OutputStream os)
		{
			// The order here must match the reads in Deserialize exactly; a field added to one
			// must be added at the same position in the other.
			int[] v = { state_, new_ ? 1 : 0, read_ ? 1 : 0, level_, nextCircuit_, entryCount_, championCount_, levelupCount_,
				levelupPossible_ ? 1 : 0, highRank_, rankPointDown_ ? 1 : 0, acquireParticPrize_ ? 1 : 0, acquireWinningPrize_ ? 1 : 0,
				bestTime_, caskets_, speckUp_, winningPercent_, highWinningPercent_, fameCarId_ };
			Ser.Ints(os, v);
			StreamUtil.WriteLong(os, lastRaceTime_);
			StreamUtil.WriteLong(os, entryStartDate_);
			StreamUtil.WriteLong(os, entryLastDate_);
			StreamUtil.WriteLong(os, appearBeginTime_);
			StreamUtil.WriteLong(os, appearTimeLength_);
			// Both arrays have one value per circuit, as ResetWeather builds them.
			Ser.Ints(os, weathers_);
			Ser.Ints(os, temperatures_);
			Ser.Ints2(os, prizes_);
			record_.Serialize(os);
			CarRecord.Write(os, winningRecord_);
		}

		public override void Deserialize(InputStream s)
		{
			int[] v = Ser.Ints(s);
			int i = 0;
			state_ = v[i++]; new_ = v[i++] != 0; read_ = v[i++] != 0; level_ = v[i++]; nextCircuit_ = v[i++];
			entryCount_ = v[i++]; championCount_ = v[i++]; levelupCount_ = v[i++]; levelupPossible_ = v[i++] != 0;
			highRank_ = v[i++]; rankPointDown_ = v[i++] != 0; acquireParticPrize_ = v[i++] != 0; acquireWinningPrize_ = v[i++] != 0;
			bestTime_ = v[i++]; caskets_ = v[i++]; speckUp_ = v[i++]; winningPercent_ = v[i++]; highWinningPercent_ = v[i++];
			fameCarId_ = v[i++];
			lastRaceTime_ = StreamUtil.ReadLong(s);
			entryStartDate_ = StreamUtil.ReadLong(s);
			entryLastDate_ = StreamUtil.ReadLong(s);
			appearBeginTime_ = StreamUtil.ReadLong(s);
			appearTimeLength_ = StreamUtil.ReadLong(s);
			// The loaded values go into the arrays that the constructor or NewGame already built.
			Ser.Over(weathers_, Ser.Ints(s));
			Ser.Over(temperatures_, Ser.Ints(s));
			prizes_ = Ser.Ints2(s);
			// Loaded into the record that NewRecord built, so it assumes the same circuit and
			// racer counts as the table row.
			record_.Deserialize(s);
			winningRecord_ = CarRecord.Read(s);
		}
	}
}
