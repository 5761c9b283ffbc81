/*
 * The core of AppData: the singleton and its boot (system save, data tables, language, resources,
 * forms), every field the other parts share, the constant tables, the new game, the save hooks and
 * the load side of PackSave, the event script runner, and the small helpers the parts call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using java.io;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using game.map;
using game.multiplay;
using form;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		#region singleton and boot

		/// <summary>
		/// Shared by every part. Both GetInstance and the constructor assign it, so the AppData
		/// constructed last is the one GetInstance returns.
		/// </summary>
		private static AppData instance_;

		/// <summary>
		/// Creates the instance lazily on the first call. Because the constructor also registers
		/// itself, a separate `new AppData()` silently replaces the instance the other parts see.
		/// </summary>
		public static AppData GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new AppData();
			}
			return instance_;
		}

		public AppData()
		{
			instance_ = this;
		}

		private bool booted_;

		/// <summary>
		/// Called once by the start: opens the system save, loads the data tables, the language and
		/// the text tables, creates the resources and the three main forms.
		/// </summary>
		public void Boot()
		{
			if (booted_)
			{
				return;
			}
			// The flag is set before any loading starts, so a second call to Boot returns at once,
			// even one made while the first is still loading.
			booted_ = true;
			// 作るか読むまでは空のゲーム: タイトル上のメニューが読む
			save_ = NewSaveData();
			// The loads run in a fixed order: the system save, the data tables, the language and
			// the text tables come first. BuildDerivedTables only reads the table fields, so it
			// has to follow them. The resources come next, and the three forms are created last.
			LoadSystem();
			LoadDataTables();
			LoadLanguage(JarInflater.Pack("lang"));
			LoadTextTables();
			BuildDerivedTables();
			LoadResources();
			LoadTakeData();
			frmTitle_ = new TitleForm();
			frmGame_ = new GameForm();
			frmRace_ = new RaceForm();
		}

		/// <summary>The lines of res/data/&lt;name&gt;.txt, empty lines skipped (none when the file is missing).</summary>
		public static string[] ReadDataLines(string name)
		{
			// Resolves res/data/<name>.txt under HostBridge.resDir_. The caller passes the bare
			// name without extension.
			string path = System.IO.Path.Combine(HostBridge.resDir_, "data", name + ".txt");
			// A missing file is not an error here. The caller gets an empty array, and a table
			// built from it has no records.
			if (!System.IO.File.Exists(path))
			{
				return new string[0];
			}
			List<string> lines = new List<string>();
			foreach (string l in System.IO.File.ReadAllLines(path, System.Text.Encoding.UTF8))
			{
				// Blank and whitespace-only lines are dropped before anyone sees them. So
				// ReadTexts and LoadTable count line indexes over non-blank lines only, and a
				// blank line in a file does not shift later implicit ids.
				string line = l.TrimEnd('\r');
				if (line.Trim().Length == 0)
				{
					continue;
				}
				lines.Add(line);
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Builds one table from its file: each line is a record, placed at its id_ when the ids are
		/// distinct, otherwise at its line index.
		/// </summary>
		private T[] LoadTable<T>(string name, Func<string, int, T> make) where T : BaseData
		{
			// Records are built in file order, and make receives both the line and its index among
			// the non-blank lines.
			string[] lines = ReadDataLines(name);
			List<T> list = new List<T>();
			for (int i = 0; i < lines.Length; i++)
			{
				list.Add(make(lines[i], i));
			}
			// Decides between two layouts. The records go by id only when every id is non-negative
			// and unique, and the largest id is not far beyond the record count.
			int max = -1;
			HashSet<int> ids = new HashSet<int>();
			bool byId = true;
			foreach (T t in list)
			{
				if (t.id_ < 0 || !ids.Add(t.id_))
				{
					byId = false;
				}
				// max is tracked even after byId turns false, but it is only used when the table
				// is placed by id.
				max = System.Math.Max(max, t.id_);
			}
			// Falls back to line order when ids clash, are negative, or are too sparse. For
			// example, 10 records whose largest id is 2000 exceed 10*4+1024 = 1064 and stay in
			// line order. Ids 0, 2 and 5 pass, and give an array of length 6.
			if (!byId || max > list.Count * 4 + 1024)
			{
				return list.ToArray();
			}
			// Slots without a record stay null, so ids 0, 2 and 5 leave nulls at 1, 3 and 4. This
			// is why readers of these tables skip null entries.
			T[] res = new T[max + 1];
			foreach (T t in list)
			{
				res[t.id_] = t;
			}
			return res;
		}

		/// <summary>Loads every table of GetDataList from res/data, then hands each to SetDataList.</summary>
		public void LoadDataTables()
		{
			// Each GetDataList row is used here through row[2], the table kind handed to
			// SetDataList. The tables below are paired with the rows by position only, so their
			// order must match the row order of GetDataList. The loop stops at the shorter of the
			// two.
			object[][] list = GetDataList();
			// All constructors but one get just the line. TechnologyData also receives the line
			// index i.
			BaseData[][] tables = new BaseData[][] {
				LoadTable("characters", (r, i) => new Character(r)),
				LoadTable("eventData", (r, i) => new EventData(r)),
				LoadTable("itemData", (r, i) => new ItemData(r)),
				LoadTable("partsData", (r, i) => new PartsData(r)),
				LoadTable("partsTypeData", (r, i) => new PartsTypeData(r)),
				LoadTable("trainingData", (r, i) => new TrainingData(r)),
				LoadTable("driveData", (r, i) => new DriveData(r)),
				LoadTable("carData", (r, i) => new CarData(r)),
				LoadTable("sponsorData", (r, i) => new SponsorData(r)),
				LoadTable("entryData", (r, i) => new EntryData(r)),
				LoadTable("circuitData", (r, i) => new CircuitData(r)),
				LoadTable("teamData", (r, i) => new TeamData(r)),
				LoadTable("chipModels", (r, i) => new ChipModel(r)),
				LoadTable("skillData", (r, i) => new SkillData(r)),
				LoadTable("careerData", (r, i) => new CareerData(r)),
				LoadTable("technologyData", (r, i) => new TechnologyData(i, r)),
				LoadTable("licenseData", (r, i) => new LicenseData(r)),
				LoadTable("onlineTeamData", (r, i) => new OnlineTeamData(r)),
				LoadTable("bodyStyleData", (r, i) => new BodyStyleData(r)),
				LoadTable("partsFeatureData", (r, i) => new PartsFeatureData(r)),
				LoadTable("rankBonusData", (r, i) => new RankBonusData(r)),
				LoadTable("aubBonusData", (r, i) => new AubBonusData(r)),
				LoadTable("lotData", (r, i) => new LotData(r)),
				LoadTable("hintData", (r, i) => new HintData(r)),
				LoadTable("limitedLotData", (r, i) => new LimitedLotteryData(r)),
			};
			for (int i = 0; i < list.Length && i < tables.Length; i++)
			{
				SetDataList((int)list[i][2], tables[i]);
			}
		}

		/// <summary>
		/// The plain text tables: talks, news and soft labels, one text a line as "id&lt;TAB&gt;text"
		/// (or just the text, placed at its line), with "\n" written as a backslash and n.
		/// </summary>
		private void LoadTextTables()
		{
			// talks_ is static and newsTexts_ belongs to the instance. Both are rebuilt from their
			// files whenever this runs.
			talks_ = ReadTexts("talks");
			newsTexts_ = ReadTexts("newsTexts");
		}

		/// <summary>
		/// Builds an array indexed by text id. For example, the lines "3&lt;TAB&gt;Hello" and
		/// "World" give id 3 = "Hello" and id 1 = "World" (the second line's index). The result has
		/// length 4, with empty strings at 0 and 2.
		/// </summary>
		public static string[] ReadTexts(string name)
		{
			string[] lines = ReadDataLines(name);
			Dictionary<int, string> map = new Dictionary<int, string>();
			int max = -1;
			for (int i = 0; i < lines.Length; i++)
			{
				int id = i;
				string text = lines[i];
				int tab = text.IndexOf('\t');
				int parsed;
				// A tab in the first column (tab == 0), or a prefix that is not an integer, keeps
				// the whole line, tab included, at its line index. A later line with the same id
				// overwrites the earlier one.
				if (tab > 0 && int.TryParse(text.Substring(0, tab).Trim(), out parsed))
				{
					id = parsed;
					text = text.Substring(tab + 1);
				}
				// Only the two-character sequence backslash-n becomes a newline. Other backslashes
				// are kept as written.
				map[id] = text.Replace("\\n", "\n");
				max = System.Math.Max(max, id);
			}
			// Gaps between ids hold string.Empty rather than null, so any id up to the largest can
			// be read without a null check. With no lines at all, max stays -1 and the array is
			// empty.
			string[] res = new string[max + 1];
			for (int i = 0; i <= max; i++)
			{
				string s;
				res[i] = map.TryGetValue(i, out s) ? s : string.Empty;
			}
			return res;
		}

		/// <summary>The tables built from the loaded ones (item groups, abilities, scripts to check).</summary>
		private void BuildDerivedTables()
		{
			// Makes itemData_ non-null even when no item table was loaded, since later code
			// iterates it directly.
			itemData_ = itemData_ ?? new ItemData[0];
			List<ItemData> eggs = new List<ItemData>();
			List<ItemData> uses = new List<ItemData>();
			List<ItemData> aubs = new List<ItemData>();
			foreach (ItemData item in itemData_)
			{
				if (item == null)
				{
					continue;
				}
				// The lists are not exclusive: an item with bit 16 set, category 14 and a use
				// script lands in all three.
				if (item.Check(16L))
				{
					eggs.Add(item);
				}
				if (item.category_ == (sbyte)14)
				{
					aubs.Add(item);
				}
				if (item.useScript_ != null && item.useScript_.Length > 0)
				{
					uses.Add(item);
				}
			}
			eggItemData_ = eggs.ToArray();
			useItemData_ = uses.ToArray();
			aubItemData_ = aubs.ToArray();
			List<SkillData> drivers = new List<SkillData>();
			List<SkillData> mechanics = new List<SkillData>();
			// Each non-null skill goes into exactly one list: drivers when bit 4 is set, mechanics
			// otherwise.
			foreach (SkillData s in skillData_ ?? new SkillData[0])
			{
				if (s == null)
				{
					continue;
				}
				if (s.Check(4L))
				{
					drivers.Add(s);
				}
				else
				{
					mechanics.Add(s);
				}
			}
			driverAbilities_ = drivers.ToArray();
			mechanicAbilities_ = mechanics.ToArray();
			// Keeps only the non-null bonus records, so ExecuteRankupBonus walks a dense array.
			rankBonusTable_ = (rankBonusData_ ?? new RankBonusData[0]).Where(r => r != null).ToArray();
			// The rows of scripts to check, with row 0 always empty. checkScriptIndex_ is resized
			// below to one counter per row, and UnpackSave block 31 reads exactly that many
			// counters. So adding or removing a row here changes the layout that block expects.
			checkScriptData_ = new BaseData[][] {
				new BaseData[0],
				(entryData_ ?? new EntryData[0]).Where(r => r != null).ToArray(),
				(technologyData_ ?? new TechnologyData[0]).Where(r => r != null).ToArray(),
				(itemData_ ?? new ItemData[0]).Where(r => r != null).ToArray(),
				(carData_ ?? new CarData[0]).Where(r => r != null).ToArray(),
				(trainingData_ ?? new TrainingData[0]).Where(r => r != null).ToArray(),
			};
			// Replaces the three-entry initial array with one counter per row, all zero.
			checkScriptIndex_ = new int[checkScriptData_.Length];
			List<int> pass = new List<int>();
			// Index 0 is skipped even when it holds a character. The fallback {0} keeps passers_
			// from ever being empty.
			for (int i = 0; characters_ != null && i < characters_.Length; i++)
			{
				if (characters_[i] != null && i > 0)
				{
					pass.Add(i);
				}
			}
			passers_ = pass.Count > 0 ? pass.ToArray() : new int[] { 0 };
			// One row per part type, with at least one row. A part lands in the row equal to its
			// type_, and parts whose type_ is outside 0..rows-1 appear in no row.
			partsDataTable_ = new PartsData[System.Math.Max(1, (partsTypeData_ ?? new PartsTypeData[0]).Length)][];
			for (int t = 0; t < partsDataTable_.Length; t++)
			{
				partsDataTable_[t] = (partsData_ ?? new PartsData[0]).Where(p => p != null && p.type_ == t).ToArray();
			}
			// One run counter per event slot, at least one. PreSaveGame writes these counters into
			// bins[BIN_EVENT_NUM].
			eventNum_ = new int[System.Math.Max(1, (eventData_ ?? new EventData[0]).Length)];
			// The main Grand Prix entries are those whose type_ is 1, kept in table order.
			mainGrandprix_ = (entryData_ ?? new EntryData[0]).Where(e => e != null && e.type_ == 1).ToArray();
		}

		/// <summary>The images, sprite sheets and sounds: placeholders of the framework stand-in.</summary>
		private void LoadResources()
		{
			// Each sheet is created through NewResource, which appends ".inf" to the given name,
			// so "com" becomes "com.inf".
			resCom_ = NewResource("com");
			resGame_ = NewResource("game");
			resTitle_ = NewResource("title");
			resChart_ = NewResource("chart");
			resBody_ = NewResource("body");
			resHead_ = NewResource("head");
			resCaps_ = NewResource("caps");
			resOwnerCaps_ = NewResource("ownercaps");
			resResident_ = NewResource("resident");
			resVehicle_ = NewResource("vehicle");
			resDevCar_ = NewResource("devcar");
			resShare_ = NewResource("share");
			resBilling_ = NewResource("billing");
			resConnect_ = NewResource("connect");
			resParts_ = NewResource("parts");
			resRace_ = NewResource("race");
			resChip_ = new ResourceManager[5][];
			resChip_[0] = new ResourceManager[] { NewResource("chip0") };
			// One chip sheet per road kind. The sheets are named img0 to img7 because ROADNAMES
			// has eight entries.
			resChip_[1] = new ResourceManager[ROADNAMES.Length];
			for (int i = 0; i < resChip_[1].Length; i++)
			{
				resChip_[1][i] = NewResource("img" + i);
			}
			resChip_[2] = new ResourceManager[] { NewResource("tire") };
			resChip_[3] = new ResourceManager[] { NewResource("chip3") };
			resChip_[4] = new ResourceManager[] { NewResource("season") };
			// Creates SOUND_MAX sounds named snd0, snd1 and so on. The third argument is true for
			// the indexes listed in BGM (0 to 9), since Util.Search gives -1 for an index that is
			// not listed.
			resSound_ = new SoundResource();
			resSound_.sound = new SoundBase[SOUND_MAX];
			for (int i = 0; i < SOUND_MAX; i++)
			{
				resSound_.sound[i] = new SoundBase(i, "snd" + i, Util.Search(BGM, i) != -1);
			}
			// 100 body banks × 16 entries × 2 images, every one created up front.
			imgBody_ = new Image[100][][];
			for (int i = 0; i < imgBody_.Length; i++)
			{
				imgBody_[i] = new Image[16][];
				for (int j = 0; j < 16; j++)
				{
					imgBody_[i][j] = new Image[] { NewImage(), NewImage() };
				}
			}
			// Both lamp arrays have 16 slots that start out null.
			imgCarLamp_ = new Image[16];
			imgBreakeLamp_ = new Image[16];
			imgTemporary_ = NewImage();
		}

		private static Image NewImage()
		{
			return new Image(Image.PLACEHOLDER_SIZE, Image.PLACEHOLDER_SIZE);
		}

		private static ResourceManager NewResource(string name)
		{
			// Only the .inf name is given. The other six constructor arguments are passed as null.
			return new ResourceManager(name + ".inf", null, null, null, null, null, null);
		}

		#endregion

		#region fields

		/** The sounds by index (BGM, SE and jingles). */
		public class SoundResource
		{
			/// <summary>
			/// Indexed by sound number, from 0 to SOUND_MAX-1, as filled by LoadResources.
			/// </summary>
			public SoundBase[] sound;
		}

		/** The game in progress (passed to the save recorder). */
		public SaveData save_;

		// データ表(GetDataList)
		public Character[] characters_;
		public EventData[] eventData_;
		public ItemData[] itemData_;
		public PartsData[] partsData_;
		public PartsTypeData[] partsTypeData_;
		public TrainingData[] trainingData_;
		public DriveData[] driveData_;
		public CarData[] carData_;
		public SponsorData[] sponsorData_;
		public EntryData[] entryData_;
		public CircuitData[] circuitData_;
		public TeamData[] teamData_;
		public ChipModel[] chipModels_;
		public SkillData[] skillData_;
		public CareerData[] careerData_;
		public TechnologyData[] technologyData_;
		public LicenseData[] licenseData_;
		public OnlineTeamData[] onlineTeamData_;
		public BodyStyleData[] bodyStyleData_;
		public PartsFeatureData[] partsFeatureData_;
		public RankBonusData[] rankBonusData_;
		public AubBonusData[] aubBonusData_;
		public LotData[] lotData_;
		public HintData[] hintData_;
		public LimitedLotteryData[] limitedLotData_;

		// 読んだ表から作る表
		public ItemData[] eggItemData_ = new ItemData[0];
		public ItemData[] useItemData_ = new ItemData[0];
		public ItemData[] aubItemData_ = new ItemData[0];
		public RankBonusData[] rankBonusTable_ = new RankBonusData[0];
		public SkillData[] driverAbilities_ = new SkillData[0];
		public SkillData[] mechanicAbilities_ = new SkillData[0];
		public BaseData[][] checkScriptData_ = new BaseData[][] { new BaseData[0] };
		public PartsData[][] partsDataTable_ = new PartsData[1][] { new PartsData[0] };
		public int[] passers_ = new int[] { 0 };
		public int charaNationalPresident_ = 1;
		public int charaNationalStaff_ = 2;
		/// <summary>
		/// 16 courses × 8 stages, each built by MakeMapInfo.
		/// </summary>
		public int[][][] mapInfo_ = MakeMapInfo();

		// テキスト表
		public static string[] talks_ = new string[0];
		/// <summary>
		/// Instance field, unlike talks_ and softLabels_, which are static.
		/// </summary>
		public string[] newsTexts_ = new string[0];
		/// <summary>
		/// Indexed by IsPushSoftLabel, with index 0 empty. Index 3 ("戻る") is the one that the back
		/// key also triggers.
		/// </summary>
		public static string[] softLabels_ = {
			"", "決定", "選択", "戻る", "はい", "いいえ", "閉じる", "セーブ", "メニュー", "次へ",
			"前へ", "公式サイト", "購入", "中止", "詳細", "装備", "外す", "コース", "棄権", "開発",
			"研究", "注意事項", "修理", "出場", "終了", "変更", "建設", "クリア", "回転", "設定",
			"切替", "ランキング", "ヘルプ", "使用", "リタイア", "情報", "移動", "売却", "一覧", "使う",
			"トレーニング", "スキル", "名前", "並び替え", "全て", "受け取る", "送る", "招待",
		};

		// ゲームの状態
		public game.Group[] groups_ = new game.Group[0];
		public List<Car> garage_ = new List<Car>();
		public Store store_;
		public Owner owner_;
		public Map mapFactory_;
		public Map mapRace_;
		public History history_;
		/// <summary>
		/// One counter per event. It is copied raw into the save by PreSaveGame and back by
		/// ContinueGame.
		/// </summary>
		public int[] eventNum_ = new int[1];
		public List<DelayEvent> delayEvents_ = new List<DelayEvent>();
		public Vector popupMessages_ = new Vector();
		public Vector popupScriptBuffer_ = new Vector();
		public bool popupMessageEnable_ = true;
		/// <summary>
		/// A 2×8×8 block of longs. UnpackSave block 4 reads it back in i, j, k order.
		/// </summary>
		public long[][][] recordReports_ = MakeRecordReports();
		public List<DataPack> lotteryGiftBuffer_ = new List<DataPack>();
		public List<long[]> usingItems_ = new List<long[]>();
		public int checkScriptWait_;
		/// <summary>
		/// Starts with 3 counters, but BuildDerivedTables and ResetGameState size it to
		/// checkScriptData_.Length.
		/// </summary>
		public int[] checkScriptIndex_ = new int[3];
		/// <summary>
		/// 25 guides with 4 ints each, as made by MakeTouchGuides.
		/// </summary>
		public int[][] touchGuide_ = MakeTouchGuides();
		public int showTouchGuideFrames_ = -1;
		public List<object[]> audienceGifts_ = new List<object[]>();
		/// <summary>
		/// Two battle logs. UnpackSave block 34 reads exactly two lists into them.
		/// </summary>
		public List<BattleLog>[] matchLog_ = new List<BattleLog>[] { new List<BattleLog>(), new List<BattleLog>() };
		public BattleLog battleMatchLog_;
		public OnlineTeam[] defaultOnlineTeams_ = new OnlineTeam[0];
		public List<ReserveTask> reserveTask_ = new List<ReserveTask>();
		public List<Parts> salePartsList_ = new List<Parts>();
		public List<Human> keepChindons_ = new List<Human>();
		public List<string> compensations_ = new List<string>();
		public long playPointHighScore_;
		public long lastPlayPoint_;
		/// <summary>
		/// Eight rows of two longs.
		/// </summary>
		public long[][] lastPlayPointDetails_ = JTool.MakeArray<long[][]>(8, 2);
		public int calendarBonus_;
		/// <summary>
		/// -1 after ResetGameState.
		/// </summary>
		public int season_ = -1;
		public EntryData[] mainGrandprix_ = new EntryData[0];
		public int connectFrame_;
		public int windowTitle_;
		public HintData loadingHint_;
		public int[][] takeCars_ = new int[0][];
		public int[][] takeParts_ = new int[0][];
		public int[][] takeCharas_ = new int[0][];

		// 今のフレームのスクリプト引数
		public int scriptArgCharacter_ = -1;
		/// <summary>
		/// The script argument fields hold -1 or null when no script argument is set for the frame.
		/// </summary>
		public MapChip scriptArgMapChip_;
		public int scriptArgVisitMoney_ = -1;
		public int scriptArgVisitSatisfaction_ = -1;

		// 人, エフェクト, Zソートした物
		public Vector allHumans_ = new Vector();
		/// <summary>
		/// 16 lists by human type. CreateHuman and UnpackSave clamp the type into 0..15, so larger
		/// types share the last list.
		/// </summary>
		public Vector[] humans_ = MakeVectors(16);
		public Vector updateResourceHumans_ = new Vector();
		public Vector effect_ = new Vector();
		public List<int[]> objects_ = new List<int[]>();
		public List<int[]> objectPool_ = new List<int[]>();
		public int objectPoolSize_;
		/// <summary>
		/// ZLIST_MAX lists, each starting with zero objects of 12 ints.
		/// </summary>
		public int[][][] gameObjects_ = java.util.JTool.MakeArray<int[][][]>(new int[] { ZLIST_MAX, 0, 12 });
		public int[] gameObjectSize_ = new int[ZLIST_MAX];
		public List<int[]>[] gameObjectColors_ = MakeColorLists();
		public int[] gameObjectColorSize_ = new int[ZLIST_MAX];

		// フォーム
		public FormBase frmTitle_;
		public GameForm frmGame_;
		public RaceForm frmRace_;

		// リソース
		public ResourceManager resCom_, resGame_, resTitle_, resChart_, resBody_, resHead_, resCaps_, resOwnerCaps_;
		public ResourceManager resResident_, resVehicle_, resDevCar_, resShare_, resBilling_, resConnect_, resParts_;
		public ResourceManager resRace_, resLottery_, resSociety_, resCeremony_, resPrize_;
		/// <summary>
		/// Five chip groups, filled by LoadResources.
		/// </summary>
		public ResourceManager[][] resChip_ = new ResourceManager[5][];
		public SoundResource resSound_;
		public Image[][][] imgBody_ = new Image[0][][];
		public Image[] imgCarLamp_ = new Image[0];
		public Image[] imgBreakeLamp_ = new Image[0];
		public Image mapImage_;
		public Image imgOutline1_, imgOutline2_, imgTemporary_;
		public Graphics graOutline1_, graOutline2_, bakTemporary_;

		// 各処理が埋めて返す作業用配列
		public int[] DrawParts_Result = new int[4];
		public int[] GetArenaScores_Result = new int[4];
		public int[] GetBoostPosition_Result = new int[3];
		public int[] GetGroupPosition_Result = new int[2];
		/// <summary>
		/// One slot per nitro frame (NITRO_FRAMES = 16), all null until filled.
		/// </summary>
		public float[][][] DrawNitroBoost_points = new float[NITRO_FRAMES][][];
		public float[][][] DrawNitroBoost_coords = new float[NITRO_FRAMES][][];
		public float[][] DrawNitroBoost_vertices = new float[NITRO_FRAMES][];
		public float[][] DrawNitroBoost_texCoords = new float[NITRO_FRAMES][];
		public int[][] DrawNitroBoost_indicies = new int[NITRO_FRAMES][];
		public float[] DrawCar_clip = new float[4];
		public float[] drawSeb_tmp = new float[4];
		public int[] drawCommand_tmp = new int[4];
		public int[] drawSelect_tmp = new int[4];
		public int[] drawFukidashiWindow_result = new int[4];
		public int[] drawMoney_tmp1 = new int[32];
		public int[] drawMoney_tmp2 = new int[32];
		public int[] getBRectSeb_tmp = new int[4];
		public int[] getCellCenter_tmp = new int[2];
		public int[] getIsometricView_tmp = new int[2];
		public int[] transormTopView_tmp = new int[2];
		public int[] transormIsometricView_tmp = new int[2];
		public int[] rotatePoint_tmp = new int[2];
		public int[] crossPointTmp_ = new int[2];
		public int[][] crossPoint2Tmp_ = new int[][] { new int[2], new int[2] };
		public int[] getEvenlyDivisionArea_tmp_ = new int[3];
		public int[] getNearNeighborNode_list = new int[2];
		public long[][] getPlayPointDetails_tmp;
		/// <summary>
		/// Static and null until assigned.
		/// </summary>
		public static int[] getCalendar_result;
		public static int[] getTimeElements_result = new int[4];
		public static int[] GetTimeTextUnit_Cal;
		public static long[] GetTimeTextUnit_Times;
		public static long[] GetTimeTextUnit_Mul;
		public static string[] GetTimeTextUnit_Unit;
		protected static List<MeasurementSystem> neasurementSystemTable_;

		#endregion

		#region constants and tables

		/** Sprite and touch ids of the common resources, by sheet. */
		public static class res
		{
			/// <summary>
			/// Sprite ids inside the common sheets. The enum values are passed on as sheet or frame
			/// numbers.
			/// </summary>
			public enum Seb { FANS_CHARACTER_NUM = 118, BOX_FUEL = 120, GAUGE_RANK = 121, T_L_FUEL = 122 }
			public enum SebFans { FANS_STR = 10, JP = 11, SKIP_NO_ACTORS = 12 }
			public enum SebCom { SYS_TOP_LBP_ICON = 30, SYS_YEN = 31 }
			public enum SebConstSebid { DATA_CIRCUIT_ICON = 123, NUMBER_CAR_LEVEL = 124, NUMBER_CAR_LEVEL_MINI = 125, SYS_NUMBER_LBO = 126, SYS_NUMBER_LEAGUE = 127, SYS_NUMBER_MEDAL = 128 }
			public enum SebCsr { MENU_HYPER = 129, SYS_BOX_BIO = 130, SYS_BOX_BODY = 131, SYS_BOX_FUEL = 132, SYS_BOX_NITROS = 133, SYS_TOP_BAR = 134, SYS_TOP_BAR_ARROW = 135 }
			public enum SebGaugeRank { FRAME = 0, GAUGE = 1, LEFT = 2, MAX_LOCK = 3, PRE_COLOR = 4, RIGHT = 5 }
			public enum SebSysYen { YEN = 0 }
			public enum DataChipModel { FUEL = 206, NITRO = 207 }
			public enum Ease { LIN_NON = 0 }
			public enum FontId { SLOT = 6 }
			public enum FontIdWithOutline { CIRCUIT_NAME = 7 }
			public enum Property { RACE_TOP_BAR_FUNDS = 0 }
			public enum Touch { CSR_MENU = 60 }
		}

		/// <summary>
		/// LoadResources creates exactly this many sounds.
		/// </summary>
		public const int SOUND_MAX = 128;
		public const int ZLIST_MAX = 8;
		public const int NITRO_FRAMES = 16;
		/// <summary>
		/// Sizes of the four save arrays that NewSaveData allocates.
		/// </summary>
		public const int SAVE_INTS = 512;
		public const int SAVE_LNGS = 64;
		public const int SAVE_STRS = 16;
		public const int SAVE_BINS = 8;
		public const int SAVE_BLOCKS = 51;

		// セーブフラグ (save_.ints[6], Check/On/Off)
		public const int FLAG_ANALAYZE = 131072;
		/// <summary>
		/// Single bits of save_.ints[6]. For example, 1 &lt;&lt; 22 is 4194304. TRM_FLAG passes
		/// only when every bit of its mask is set.
		/// </summary>
		public const int FLAG_LICENSE = 1 << 22;
		public const int FLAG_LOTTEY = 1024;
		public const int FLAG_MATCHRACE = 33554432;
		public const int FLAG_NITRO = 524288;
		public const int FLAG_RIVAL = 4096;
		public const int FLAG_SPECIAL_RACE = 1 << 21;
		public const int FLAG_RACELVUP = 1 << 27;

		// イベント(リテラルで使われないeventData_のid)
		public const int EVENT_GET_NITRO = 155;
		public const int EVENT_APPEAR_LICENSE = 151;
		public const int EVENT_START_SUPER_GP = 152;
		public const int EVENT_START_ULTRA_GP = 153;
		public const int EVENT_START_ONI_GP = 154;
		public const int EVENT_FIRST_RACE_CHAMP = 255;
		public const int EVENT_FIRST_CAR_DRIVE = 360;

		// チップモデルとタンク
		public const int CHIP_GRAIN_TANK = 250;
		public const int CHIP_CARPENTER_OFFICE = 246;
		/** A colour component (blue of a highlight). */
		public const int CHIP_DANCE_KAIRO = 200;
		/** A colour component (red of a warning). */
		public const int CHIP_DESIGN_OFFICE = 255;
		/** Days of a year (12 months of 28 days). */
		public const int CHIP_SNOW_POUDER = 336;

		// resCom_のスプライト
		public const int RESCOM_AUB = 163;
		public const int IMG_CARPARTS = 164;
		public const int IMG_CAR_LEVEL = 165;
		public const int IMG_GRADE = 166;
		public const int IMG_SPECKS = 167;
		public const int FONT_TYPE_M = 26;
		public const int MARGIN_CAR_X = 4;
		public const int MARGIN_CAR_Y = 6;
		public const float SCALE_CARPARTS = 0.5f;
		public const int MOVING_COST1 = 3;
		/// <summary>
		/// One hour in milliseconds: 60 × 60 × 1000 = 3,600,000.
		/// </summary>
		public const int TIME_HOUR = 60 * 60 * 1000;

		// 色(0xAARRGGBB)
		public static readonly int COLOR_COMMAND_BG = unchecked((int)0xFF3C64C8);
		public static readonly int COLOR_COMMAND_TEXT = unchecked((int)0xFFFFFFFF);
		public static readonly int COLOR_FONT_BLACK = unchecked((int)0xFF1E1E1E);
		public static readonly int COLOR_LINE = unchecked((int)0xFF8CA0C8);
		public static readonly int COLOR_LINE2 = unchecked((int)0xFFB4C3DC);
		public static readonly int COLOR_LINE3 = unchecked((int)0xFFDCE6F0);
		public static readonly int COLOR_RULED_LINE = unchecked((int)0xFFC8D2E6);
		public static readonly int COLOR_SELECTED = unchecked((int)0xFFFFF0B4);
		public static readonly int COLOR_SELECT_BG = unchecked((int)0xFFFFE68C);
		public static readonly int COLOR_SELECT_TEXT = unchecked((int)0xFFC83C00);
		public const int INFO_BAR_COLOR_BLUE = 0;
		public const int INFO_BAR_COLOR_ORANGE4 = 1;
		/// <summary>
		/// RGB triples with channels from 0 to 255, in the form the r, g, b overload of
		/// FillGradientRect takes.
		/// </summary>
		public static readonly int[][] DEF_GRADATION_START_COLORS = { new int[] { 230, 240, 255 }, new int[] { 255, 240, 220 } };
		public static readonly int[][] DEF_GRADATION_END_COLORS = { new int[] { 190, 210, 245 }, new int[] { 250, 200, 150 } };
		public static readonly int[] DEF_INFO_BAR_BORDER_COLORS = { unchecked((int)0xFF5A78B4), unchecked((int)0xFFC8783C) };

		/// <summary>
		/// Sound indexes that LoadResources flags as music when it creates the sounds.
		/// </summary>
		public static readonly int[] BGM = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		/// <summary>
		/// The seven weekdays, starting with Sunday.
		/// </summary>
		public static readonly string[] WEEKS = { "日", "月", "火", "水", "木", "金", "土" };
		/// <summary>
		/// Eight road kinds. This count sets the length of resChip_[1].
		/// </summary>
		public static readonly string[] ROADNAMES = { "ターマック", "ダート", "スノー", "サンド", "グラス", "アイス", "マグマ", "マッド" };
		public static readonly string[] TEAMCOLOR_NAME = { "レッド", "ブルー", "イエロー", "グリーン", "ホワイト", "ブラック", "オレンジ", "パープル", "ピンク", "シルバー" };
		/// <summary>
		/// Eight rows of { label, format }. The "&lt;0&gt;" in a format is filled by Replace, and a
		/// null format has no text after the value.
		/// </summary>
		public static readonly string[][] PLAYPOINTTEXTS = {
			new string[] { "ﾗﾝｸ", "<0>" }, new string[] { "資金", null }, new string[] { "車種", "<0>種" }, new string[] { "ﾊﾟｰﾂ", "<0>種" },
			new string[] { "改造", "<0>回" }, new string[] { "ﾌｧﾝ", "<0>人" }, new string[] { "優勝", "<0>回" }, new string[] { "殿堂", "<0>台" },
		};
		/// <summary>
		/// Eight balloon marks, paired by index with the eight rows of FUKIDASHIPARAM.
		/// </summary>
		public static readonly string[] FUKIDASHITEXT = { "!", "?", "♪", "…", "!!", "zzz", "$", "♥" };
		public static readonly int[][] FUKIDASHIPARAM = {
			new int[] { 1, 0 }, new int[] { 4, 0 }, new int[] { 2, 1 }, new int[] { 0, 0 },
			new int[] { 1, 1 }, new int[] { 3, 0 }, new int[] { 2, 0 }, new int[] { 4, 1 },
		};
		/// <summary>
		/// 32 entries, each -1.
		/// </summary>
		public static readonly int[] EFF3DSPLASH = { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
		/// <summary>
		/// Ten values rising from 100 to 400.
		/// </summary>
		public static readonly int[] DEVELOPRANK_SPEED = { 100, 110, 120, 135, 150, 170, 200, 240, 300, 400 };

		/// <summary>
		/// Eight unit vectors, 45° apart, going clockwise from up when screen y grows downward.
		/// 0.7071 is about √2/2, so each diagonal keeps a length of about 1.
		/// </summary>
		public static readonly float[][] ROTATE8VECTOR = {
			new float[] { 0f, -1f }, new float[] { 0.7071f, -0.7071f }, new float[] { 1f, 0f }, new float[] { 0.7071f, 0.7071f },
			new float[] { 0f, 1f }, new float[] { -0.7071f, 0.7071f }, new float[] { -1f, 0f }, new float[] { -0.7071f, -0.7071f },
		};
		/// <summary>
		/// Up, right, down and left as {dx, dy}.
		/// </summary>
		public static readonly int[][] DIRECT4 = { new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
		/// <summary>
		/// The eight neighbour steps in the same clockwise order as ROTATE8VECTOR, starting at up.
		/// </summary>
		public static readonly int[][] DIRECT1 = {
			new int[] { 0, -1 }, new int[] { 1, -1 }, new int[] { 1, 0 }, new int[] { 1, 1 },
			new int[] { 0, 1 }, new int[] { -1, 1 }, new int[] { -1, 0 }, new int[] { -1, -1 },
		};
		/** Per body sprite bank: { body (0) or not, frames per step, base head sheet (-1 none), -, body part used (-1 the first), head height (1) }. */
		public static readonly int[][] BODY_PARAMS = MakeRows(64, 0, 1, -1, 0, -1, 0);
		/** Per touch guide: { kind (0 menu, 1 shop, 2 popup), target }. */
		public static readonly int[][] TOUCHGUIDE_PARAMS = MakeTouchGuideParams();
		/** Offsets of the factory furniture by factory type: { x, y, dx, dy }. */
		public static readonly int[][] FACTORY_DESK = MakeRows(8, 40, 20, 0, 0);
		/// <summary>
		/// The FACTORY_* tables hold 8 identical rows each. FACTORY_GARBAGE, for example, is eight
		/// copies of {10, 30}.
		/// </summary>
		public static readonly int[][] FACTORY_GARBAGE = MakeRows(8, 10, 30);
		public static readonly int[][] FACTORY_STAND = MakeRows(8, 60, 30);
		public static readonly int[][] FACTORY_RQ = MakeRows(8, 80, 20);
		public static readonly int[][] FACTORY_TRANSPORTER = MakeRows(8, 20, 50);
		/** Collision lines of road and terrain chips by frame: { x1, y1, x2, y2 }; null: the whole chip. */
		public static readonly int[][] ROAD_COLLISION = new int[16][];
		/// <summary>
		/// 16 null rows.
		/// </summary>
		public static readonly int[][] TERRAIN_COLLISION = new int[16][];
		/** Tyre barrier lines by frame, above the chip (a car on the chip is on the free side). */
		public static readonly int[][] TIRE_COLLISION = MakeRows(16, 100, -100, 0, -100);

		/// <summary>
		/// Each row is a Clone of row, so changing one row of the result leaves the others
		/// unchanged. MakeRows(2, 1, 2) gives {{1,2},{1,2}}, which are two separate arrays.
		/// </summary>
		private static int[][] MakeRows(int n, params int[] row)
		{
			int[][] res = new int[n][];
			for (int i = 0; i < n; i++)
			{
				res[i] = (int[])row.Clone();
			}
			return res;
		}

		/** Touch guides by id: { 0 menu / 1 shop panel / 2 popup, its menu or popup type }. */
		private static int[][] MakeTouchGuideParams()
		{
			// Every guide starts as {-1, -1}. Only guides 6 and 23 get a kind and a target.
			int[][] res = MakeRows(25, -1, -1);
			// 6: マシン開発 (CREATE_CAR が消す)
			res[6] = new int[] { 2, (int)game.ui.PopupPanel.PopupType.MakeCar };
			// 23: ｵｰﾌﾞﾎﾞｰﾅｽ (TYPE_FRIENDAUB_EDIT が消す)
			res[23] = new int[] { 0, 31 };
			return res;
		}

		private static int[][] MakeTouchGuides()
		{
			// 25 zeroed guides of four ints, matching the rows of TOUCHGUIDE_PARAMS.
			return MakeRows(25, 0, 0, 0, 0);
		}

		private static long[][][] MakeRecordReports()
		{
			// The same 2×8×8 shape that UnpackSave block 4 reads.
			return JTool.MakeArray<long[][][]>(2, 8, 8);
		}

		private static List<int[]>[] MakeColorLists()
		{
			// One empty list per z layer, for ZLIST_MAX layers.
			List<int[]>[] res = new List<int[]>[ZLIST_MAX];
			for (int i = 0; i < res.Length; i++)
			{
				res[i] = new List<int[]>();
			}
			return res;
		}

		/** Chart positions by course and stage: { x, y, laps }. */
		private static int[][][] MakeMapInfo()
		{
			// コース・ステージごと: { 地図の縮尺(1ピクセルあたりワールド単位の1/1000), 図のx, y, 幅, 高さ }
			int[][][] res = new int[16][][];
			// All 16 courses get 8 identical stage rows of {100, 0, 0, 128, 128}.
			for (int i = 0; i < res.Length; i++)
			{
				res[i] = MakeRows(8, 100, 0, 0, 128, 128);
			}
			return res;
		}

		#endregion

		#region new game, save and load

		/// <summary>A fresh game save: every slot zero, every text empty.</summary>
		public static SaveData NewSaveData()
		{
			// Ints and longs start at zero. Strings start empty and binary slots start as
			// zero-length arrays, never null, so readers of a fresh save need no null checks.
			SaveData s = new SaveData();
			s.ints = new int[SAVE_INTS];
			s.lngs = new long[SAVE_LNGS];
			s.strs = new string[SAVE_STRS];
			s.bins = new byte[SAVE_BINS][];
			for (int i = 0; i < s.strs.Length; i++)
			{
				s.strs[i] = string.Empty;
			}
			for (int i = 0; i < s.bins.Length; i++)
			{
				s.bins[i] = new byte[0];
			}
			return s;
		}

		/// <summary>Resets every record of the data tables to its new-game state.</summary>
		private void ResetDataTables()
		{
			// Each GetDataList row's table is in row[0]. Every non-null record of it gets NewGame,
			// and rows whose table is null are skipped.
			foreach (object[] row in GetDataList())
			{
				BaseData[] table = (BaseData[])row[0];
				if (table == null)
				{
					continue;
				}
				foreach (BaseData b in table)
				{
					if (b != null)
					{
						b.NewGame();
					}
				}
			}
		}

		/// <summary>Clears the lists of the game in progress.</summary>
		private void ResetGameState()
		{
			// Resized from the current event table, so counts left over from an earlier game are
			// dropped.
			eventNum_ = new int[System.Math.Max(1, eventData_ == null ? 0 : eventData_.Length)];
			delayEvents_.Clear();
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_.RemoveAllElements();
			recordReports_ = MakeRecordReports();
			lotteryGiftBuffer_.Clear();
			usingItems_.Clear();
			checkScriptWait_ = 0;
			// Kept in step with the rows of checkScriptData_, because UnpackSave block 31 reads
			// this many counters.
			checkScriptIndex_ = new int[checkScriptData_.Length];
			touchGuide_ = MakeTouchGuides();
			audienceGifts_.Clear();
			matchLog_ = new List<BattleLog>[] { new List<BattleLog>(), new List<BattleLog>() };
			battleMatchLog_ = null;
			defaultOnlineTeams_ = new OnlineTeam[0];
			reserveTask_.Clear();
			salePartsList_.Clear();
			keepChindons_.Clear();
			compensations_.Clear();
			calendarBonus_ = 0;
			season_ = -1;
			// The garage is replaced with a new list rather than cleared. A list obtained earlier
			// through GetCars keeps the old cars.
			garage_ = new List<Car>();
			allHumans_.RemoveAllElements();
			foreach (Vector v in humans_)
			{
				v.RemoveAllElements();
			}
			effect_.RemoveAllElements();
			objects_.Clear();
		}

		/// <summary>
		/// Starts a new game: a new save with the team name in strs[0], the data tables in their
		/// first state, the owner of the make-team screen with the money and research points of
		/// the owner's career, the factory, the first group and the first car (the carried-over
		/// one when chosen) in the colour chosen.
		/// </summary>
		public void NewGame(string teamName, int colour)
		{
			// Sub-form type 18 is the make-team screen. Its owner, if it has one, carries over
			// into the new game; otherwise a new Owner is used.
			SubForm makeTeam = GetSubForm(18);
			Owner owner = makeTeam != null && makeTeam.owner_ != null ? makeTeam.owner_ : new Owner();
			save_ = NewSaveData();
			save_.strs[0] = teamName ?? string.Empty;
			// 資金と研究ポイントはオーナーの経歴から
			save_.lngs[0] = owner.GetCareer().money_;
			save_.ints[SLOT_POINT] = owner.GetCareer().point_;
			// The order here matters. The save is made first, then the tables and lists are reset,
			// and only then are the owner, store and first car set. ResetGameState replaces
			// garage_, so a car added before it would be lost.
			ResetDataTables();
			ResetGameState();
			owner_ = owner;
			store_ = Store.GetInstance();
			store_.NewGame();
			history_ = new History();
			// Car ids start at 1. Every car added afterwards takes this value and increments it.
			save_.ints[NEXT_CAR_ID] = 1;
			save_.ints[SLOT_RANK] = RANK_START;
			// レース未エントリー, GPなし, ライセンス未走行, 組・車未選択, 着順なし
			save_.ints[17] = save_.ints[22] = save_.ints[23] = save_.ints[24] = save_.ints[122] = save_.ints[147] = -1;
			// Slots 25 to 28 are set to -1 along with the slots on the line above.
			save_.ints[25] = save_.ints[26] = save_.ints[27] = save_.ints[28] = -1;
			// 未起動: 最初の起動日チェックで日数を数え始める(GameForm.UpdateBootDays)
			save_.lngs[8] = -1;
			// 最初のレースのため工場の燃料タンクは満タンで始める
			SetFactoryTankTotal(206, GetFactoryTankMax(206));
			// The factory map starts at room level 0, which is why factory00.mab is used.
			// UnpackSave block 27 builds the name the same way from ROOM_LEVEL, so level 2 gives
			// factory02.mab.
			mapFactory_ = LoadMap("factory00.mab", true, null);
			mapFactory_.Setup(0, false);
			LoadMapResource(mapFactory_);
			// The game starts with a single group with id 0.
			groups_ = new game.Group[] { new game.Group(0) };
			ResetRoomObjects(0, true);
			// The chosen carry-over car is used only in mode 1 with a non-negative first list
			// entry. An index out of range, or one that points to a null slot, falls back to the
			// first non-null car record. If there is none, FindIndex gives -1 and no car is added.
			int first = FIRST_CAR_DATA;
			if (makeTeam != null && makeTeam.mode_ == 1 && makeTeam.list1_ != null && makeTeam.list1_.Length > 0 && makeTeam.list1_[0] >= 0)
			{
				first = makeTeam.list1_[0];
			}
			if (carData_ != null && (first >= carData_.Length || carData_[first] == null))
			{
				first = System.Array.FindIndex(carData_, c => c != null);
			}
			if (first >= 0 && carData_ != null)
			{
				// The first car is made in the colour the player chose. Its acquisition date is
				// recorded under the car's grade.
				Car car = new Car(-1, colour, first);
				car.id_ = save_.ints[NEXT_CAR_ID]++;
				garage_.Add(car);
				car.GetData().UpdateAcquireDate(car.grade_);
			}
			// Room level 0 is written before AutoSave, so the first save already has it.
			save_.ints[Val.ROOM_LEVEL] = 0;
			AutoSave();
		}

		// 本体のsave_.ints枠(コードで名前のある枠より後)
		public const int SLOT_POINT = 21;	// 研究ポイント: チューン・スキル・ショップ画面がsave_.ints[21]を読む
		/// <summary>
		/// The next car id to hand out, incremented each time a car enters the garage.
		/// </summary>
		public const int NEXT_CAR_ID = 451;
		public const int SLOT_RANK_POINT = 56;	// ランクゲージがsave_.ints[56]を読む(SubForm.TYPE_LAYOFF)
		public const int SLOT_RANK = 53;	// チームランクは1から上がる(履歴は10ごと、フレンドは10単位で読む; シェア画面・プレイポイント・入荷がsave_.ints[53]を読む)
		public const int RANK_START = 1;
		public const int SLOT_FRIEND_AUB = 454;
		// save_.lngsの枠
		public const int LNG_PLAY_TIME = 7;
		public const int LNG_LAST_TIME = 60;
		public const int LNG_WAKE_TIME = 61;
		public const int FIRST_CAR_DATA = 0;

		/// <summary>The forced saves of the code: a full save, now.</summary>
		public void AutoSave()
		{
			// Does nothing before a game exists, because there is no save_ to write.
			if (save_ == null)
			{
				return;
			}
			OnSaveGame(true);
		}

		/// <summary>
		/// Called before a save is written. It stamps the current clock time and stores the event
		/// counters.
		/// </summary>
		private void PreSaveGame()
		{
			if (save_ != null)
			{
				save_.lngs[LNG_LAST_TIME] = ClockTime.GetTime();
				// イベントの実行回数(初回起動の会話など)もセーブする
				save_.bins[BIN_EVENT_NUM] = new byte[eventNum_.Length * 4];
				// Copies the ints raw, four bytes per counter in the platform's byte order. With
				// 300 events, for example, the slot holds 1200 bytes.
				System.Buffer.BlockCopy(eventNum_, 0, save_.bins[BIN_EVENT_NUM], 0, eventNum_.Length * 4);
			}
		}

		/** save_.bins slot of the event run counts (eventNum_). */
		public const int BIN_EVENT_NUM = 0;

		private void PostSaveGame()
		{
		}

		private void PrePackSave()
		{
		}

		private void PostPackSave()
		{
		}

		/// <summary>Saves the game now with the packing of PackSave (the hooks of OnSaveGame).</summary>
		public new bool SaveGame()
		{
			// Returns false only when no game exists. Otherwise it hands off to OnSaveGame(false)
			// and reports true.
			if (save_ == null)
			{
				return false;
			}
			OnSaveGame(false);
			return true;
		}

		/// <summary>
		/// Loads the saved game through the save recorder: the save slots into a new save_, then
		/// each numbered block through UnpackSave. False when there is no saved game.
		/// </summary>
		public bool ContinueGame()
		{
			// Everything is reset to its new-game state first. A block that is missing from the
			// save then leaves its fields as they are in a new game.
			SaveData loaded = NewSaveData();
			ResetDataTables();
			ResetGameState();
			store_ = Store.GetInstance();
			store_.NewGame();
			history_ = new History();
			owner_ = new Owner();
			SaveData old = save_;
			// save_ points to the empty save before loading starts. The save slots are read into
			// it before the blocks, so a block such as 27 can already read
			// save_.ints[Val.ROOM_LEVEL].
			save_ = loaded;
			if (!base.LoadGame(loaded, new SaveRecorder.UnpackMethod(UnpackSave)))
			{
				// On failure only save_ is put back. The tables, lists, store, history and owner
				// keep the reset state from above.
				save_ = old;
				return false;
			}
			// Copies as many bytes as both sides hold. A save made with fewer events leaves the
			// extra counters at zero, and a save made with more events has its surplus ignored.
			System.Buffer.BlockCopy(save_.bins[BIN_EVENT_NUM], 0, eventNum_, 0, System.Math.Min(save_.bins[BIN_EVENT_NUM].Length, eventNum_.Length * 4));
			if (mapFactory_ != null)
			{
				// The loaded factory map needs its resources loaded before it can be shown.
				LoadMapResource(mapFactory_);
			}
			// Writes the save again right after it has been loaded.
			OnSaveGame(true);
			return true;
		}

		/// <summary>The load side of PackSave: puts one numbered block back into the fields.</summary>
		public void UnpackSave(int id, byte[] bytes)
		{
			// A missing or empty block is skipped, and its fields keep the state from the resets
			// in ContinueGame.
			if (bytes == null || bytes.Length == 0)
			{
				return;
			}
			ByteArrayInputStream ins = new ByteArrayInputStream(bytes);
			switch (id)
			{
			case 0:
				// Block 0 is handed over as raw bytes; none of it is parsed here.
				system.KairoService.GetInstance().ReadGame(bytes);
				return;
			case 1:
			{
				// The layout is a count followed by that many delay events. The list is cleared
				// first, so the events are not added to old ones.
				int n = StreamUtil.ReadInt(ins);
				delayEvents_.Clear();
				for (int i = 0; i < n; i++)
				{
					DelayEvent d = new DelayEvent();
					d.Deserialize(ins);
					delayEvents_.Add(d);
				}
				return;
			}
			case 2:
				// Reads the humans and then rebuilds the per-type lists from the loaded set.
				allHumans_ = DeserializeHumans(ins);
				foreach (Vector v in humans_)
				{
					v.RemoveAllElements();
				}
				// 型0の人(部屋の人物・通行人)と部屋の車は所属が保存されないので落とす: 部屋は GameForm が作り直す、通行車は所属なし
				for (int i = allHumans_.Size() - 1; i >= 0; i--)
				{
					Human h = (Human)allHumans_.ElementAt(i);
					if (h.type_ == Human.HUMAN_TYPE_BASE || (h.type_ == Human.HUMAN_TYPE_ENGINE_MACHINE && h.characterIndex_ >= Human.HUMAN_INDEX_ENGINE_MACHINE_OFFSET))
					{
						allHumans_.RemoveElementAt(i);
					}
					else if (h.type_ == Human.HUMAN_TYPE_ENGINE_MACHINE)
					{
						// Engine machines below the offset are kept, but with belong_ set to -1.
						h.belong_ = -1;
					}
				}
				for (int i = 0; i < allHumans_.Size(); i++)
				{
					Human h = (Human)allHumans_.ElementAt(i);
					// The type is clamped, so the list index stays within humans_ even for an
					// unexpected type.
					humans_[Clamp(h.type_, 0, humans_.Length - 1)].AddElement(h);
				}
				return;
			case 3:
			{
				// The layout is a count followed by pairs of a character index and its data. Each
				// index must already exist in characters_, since the record is deserialized in
				// place.
				int n = StreamUtil.ReadInt(ins);
				for (int i = 0; i < n; i++)
				{
					int index = StreamUtil.ReadInt(ins);
					characters_[index].Deserialize(ins);
				}
				return;
			}
			case 4:
				// Reads 2×8×8 = 128 longs, in the same i, j, k order as the field's shape.
				for (int i = 0; i < recordReports_.Length; i++)
					for (int j = 0; j < recordReports_[i].Length; j++)
						for (int k = 0; k < recordReports_[i][j].Length; k++)
							recordReports_[i][j][k] = StreamUtil.ReadLong(ins);
				return;
			case 6:
			{
				int n = StreamUtil.ReadInt(ins);
				popupScriptBuffer_.RemoveAllElements();
				for (int i = 0; i < n; i++)
				{
					// Each entry is: a byte count, that many ints of file ids, a script id, a code
					// string and four more ints. Together they become an object[7] of { fileId,
					// script, code, and four JIntegers }.
					int[] fileId = new int[StreamUtil.ReadByte(ins)];
					for (int j = 0; j < fileId.Length; j++)
					{
						fileId[j] = StreamUtil.ReadInt(ins);
					}
					int script = StreamUtil.ReadInt(ins);
					string code = StreamUtil.ReadString(ins);
					object[] obj = new object[] { fileId, new JInteger(script), code,
						new JInteger(StreamUtil.ReadInt(ins)), new JInteger(StreamUtil.ReadInt(ins)),
						new JInteger(StreamUtil.ReadInt(ins)), new JInteger(StreamUtil.ReadInt(ins)) };
					popupScriptBuffer_.AddElement(obj);
				}
				return;
			}
			case 8:
			{
				// The layout is a byte count followed by the groups. Each group is created with
				// its index before its own data is read.
				int n = StreamUtil.ReadByte(ins);
				groups_ = new game.Group[n];
				for (int i = 0; i < n; i++)
				{
					groups_[i] = new game.Group(i);
					groups_[i].Deserialize(ins);
				}
				return;
			}
			case 17:
			{
				// The count is masked to an unsigned byte, so a garage of up to 255 cars can be
				// read.
				int n = StreamUtil.ReadByte(ins) & 0xFF;
				garage_ = new List<Car>();
				for (int i = 0; i < n; i++)
				{
					Car c = new Car();
					c.Deserialize(ins);
					garage_.Add(c);
				}
				return;
			}
			case 22:
				// The store singleton is deserialized in place rather than replaced.
				store_ = Store.GetInstance();
				store_.Deserialize(ins);
				return;
			case 26:
				owner_ = new Owner();
				owner_.Deserialize(ins);
				return;
			case 27:
				// The map name is built from the room level in save_, so the level has to be
				// loaded before this block. Level 1 gives factory01.mab.
				mapFactory_ = LoadMap("factory0" + save_.ints[Val.ROOM_LEVEL] + ".mab", true, null);
				mapFactory_.Deserialize(ins);
				return;
			case 28:
			{
				int n = StreamUtil.ReadInt(ins);
				lotteryGiftBuffer_.Clear();
				for (int i = 0; i < n; i++)
				{
					DataPack p = new DataPack();
					p.Deserialize(ins);
					lotteryGiftBuffer_.Add(p);
				}
				return;
			}
			case 30:
			{
				// Only the overlap of the saved array and touchGuide_ is copied. Extra saved
				// guides or columns are ignored, and missing ones keep their reset values.
				int[][] a = StreamUtil.ReadArray<int[]>(ins, 4);
				for (int i = 0; i < a.Length && i < touchGuide_.Length; i++)
					for (int j = 0; j < a[i].Length && j < touchGuide_[i].Length; j++)
						touchGuide_[i][j] = a[i][j];
				return;
			}
			case 31:
				// The number of counters read equals the current checkScriptIndex_.Length, which
				// comes from the rows of checkScriptData_.
				checkScriptWait_ = StreamUtil.ReadInt(ins);
				for (int i = 0; i < checkScriptIndex_.Length; i++)
				{
					checkScriptIndex_[i] = StreamUtil.ReadInt(ins);
				}
				return;
			case 32:
			{
				int n = StreamUtil.ReadInt(ins);
				audienceGifts_.Clear();
				for (int i = 0; i < n; i++)
				{
					int chara = StreamUtil.ReadInt(ins);
					DataPack p = new DataPack();
					p.Deserialize(ins);
					// Each gift is stored as { character index, pack }.
					audienceGifts_.Add(new object[] { chara, p });
				}
				return;
			}
			case 34:
				for (int k = 0; k < 2; k++)
				{
					// Reads exactly two logs and drops null entries.
					matchLog_[k] = new List<BattleLog>(StreamUtil.ReadArray<BattleLog>(ins, 4).Where(b => b != null));
				}
				return;
			case 35:
			{
				int n = StreamUtil.ReadInt(ins);
				defaultOnlineTeams_ = new OnlineTeam[n];
				for (int i = 0; i < n; i++)
				{
					defaultOnlineTeams_[i] = new OnlineTeam();
					defaultOnlineTeams_[i].Deserialize(ins);
				}
				return;
			}
			case 36:
			{
				int n = StreamUtil.ReadInt(ins);
				reserveTask_.Clear();
				for (int i = 0; i < n; i++)
				{
					// Each task is constructed with Training and no target, then Deserialize fills
					// it from the stream.
					ReserveTask t = new ReserveTask(ReserveTask.Type.Training, null);
					t.Deserialize(ins);
					reserveTask_.Add(t);
				}
				return;
			}
			case 37:
				// The list is replaced as a whole by the saved { item id, start, duration } rows.
				usingItems_ = new List<long[]>(StreamUtil.ReadArray<long[]>(ins, 4));
				return;
			case 39:
			{
				int n = StreamUtil.ReadInt(ins);
				salePartsList_.Clear();
				for (int i = 0; i < n; i++)
				{
					Parts p = new Parts();
					p.Deserialize(ins);
					salePartsList_.Add(p);
				}
				return;
			}
			case 44:
				history_ = new History();
				history_.Deserialize(ins);
				return;
			case 45:
			{
				int n = StreamUtil.ReadInt(ins);
				keepChindons_.Clear();
				for (int i = 0; i < n; i++)
				{
					Human h = new Human();
					h.Deserialize(ins);
					keepChindons_.Add(h);
				}
				return;
			}
			case 47:
				compensations_ = new List<string>(StreamUtil.ReadArray<string>(ins, 4));
				return;
			case 49:
				playPointHighScore_ = StreamUtil.ReadLong(ins);
				return;
			}
			// GetDataListの表ブロック: 長さ, 件数, 各レコードの添字・サイズ・バイト列
			object[][] dataList = GetDataList();
			for (int i = 0; i < dataList.Length; ++i)
			{
				BaseData[] data = (BaseData[])dataList[i][0];
				if (((JInteger)dataList[i][1]).IntValue() != id || data == null)
				{
					continue;
				}
				StreamUtil.ReadInt(ins);
				int count = StreamUtil.ReadInt(ins);
				for (int j = 0; j < count; j++)
				{
					int index = StreamUtil.ReadInt(ins);
					// Every record's bytes are read even when the index is out of range or its
					// slot is null, so the stream stays aligned. Each record also gets its own
					// stream, so one that reads more or less than it wrote does not shift the
					// next.
					byte[] b = StreamUtil.Read(ins, StreamUtil.ReadInt(ins));
					if (index < data.Length && data[index] != null)
					{
						data[index].Deserialize(new ByteArrayInputStream(b));
					}
				}
				// Only the first row with a matching id is filled.
				return;
			}
		}

		#endregion

		#region event scripts

		/// <summary>Replaces &lt;0&gt;, &lt;1&gt;... in text by the tab-separated parts of arg.</summary>
		public string Replace(string text, string arg)
		{
			// A null text gives "" and a null arg leaves the text as it is. For example, "<0> won
			// <1>" with arg "Kairo<TAB>3" gives "Kairo won 3". Placeholders numbered beyond the
			// parts of arg stay in the text.
			if (text == null)
			{
				return string.Empty;
			}
			if (arg == null)
			{
				return text;
			}
			string[] parts = arg.Split('\t');
			for (int i = 0; i < parts.Length; i++)
			{
				text = text.Replace("<" + i + ">", parts[i]);
			}
			return text;
		}

		/// <summary>
		/// Wraps a one-line script into a script with a single line. A null or empty line gives
		/// null without running anything.
		/// </summary>
		public SubForm ExecuteScript(int[] script, bool popup = true, string args = null, int[] argi = null, int? line = 0)
		{
			if (script == null || script.Length == 0)
			{
				return null;
			}
			return ExecuteScript(new int[][] { script }, popup, args, argi, line);
		}

		/// <summary>
		/// Runs a script (see data.EventData for the commands) from the given line. Talks, news and
		/// waits become forms, pushed as they are made; the form stack shows them in that order. Returns
		/// the first form made, or null.
		/// </summary>
		public SubForm ExecuteScript(int[][] script, bool popup = true, string args = null, int[] argi = null, int? line = 0)
		{
			if (script == null)
			{
				return null;
			}
			List<SubForm> forms = new List<SubForm>();
			// 数ひとつ(報酬の数)はチーム名の代わりに<0>へ入れる; 賞品リストや呼び出し側の文はそのまま
			if (argi != null && argi.Length == 1 && (args == null || save_ != null && args == save_.strs[0]))
			{
				args = argi[0].ToString();
			}
			// A null line starts at 0, and line numbers past the end run nothing.
			for (int i = line ?? 0; i < script.Length; i++)
			{
				int[] c = script[i];
				if (c == null || c.Length == 0)
				{
					continue;
				}
				// Missing operands read as 0. A b of -1 means "take argi[0]", so one script can
				// pay an amount chosen by its caller.
				int a = c.Length > 1 ? c[1] : 0;
				int b = c.Length > 2 ? c[2] : 0;
				if (b == -1 && argi != null && argi.Length > 0)
				{
					b = argi[0];
				}
				// Remembers the form count, so the push below sees only the form this command
				// made.
				int made = forms.Count;
				switch (c[0])
				{
				case EventData.SCR_TALK:
					// Talks, news, scenes, technology level-ups and waits only make forms when
					// popup is true. Without popup, these commands are skipped, while money, items
					// and flags still apply.
					if (popup && a >= 0 && a < talks_.Length)
					{
						forms.Add(SubForm.MakeTalkForm(a, args));
					}
					break;
				case EventData.SCR_NEWS:
					if (popup && a >= 0 && a < newsTexts_.Length)
					{
						forms.Add(SubForm.MakeNews(a, args));
					}
					break;
				case EventData.SCR_MONEY:
					AddMoney(b, popup);
					break;
				case EventData.SCR_MEDAL:
					AddMedal(b, 0);
					break;
				case EventData.SCR_POINT:
					AddPoint(b);
					break;
				case EventData.SCR_ITEM:
				case EventData.SCR_ITEM_GET:
					if (itemData_ != null && a >= 0 && a < itemData_.Length && itemData_[a] != null)
					{
						// A count of 0 in the script gives one item.
						Store.GetInstance().Add(itemData_[a], b == 0 ? 1 : b);
					}
					break;
				case EventData.SCR_EVENT:
					ExecEvent(a, args, argi);
					break;
				case EventData.SCR_FIND:
					FindRecord(a, b, popup);
					break;
				case EventData.SCR_SAVE:
					// Writes b into save slot a. An index outside the slot range is ignored.
					if (save_ != null && a >= 0 && a < save_.ints.Length)
					{
						save_.ints[a] = b;
					}
					break;
				case EventData.SCR_PACK:
				{
					// With a = -1, argi is read as pairs of { packed element, count }. For
					// example, argi {p1, 3, p2, 1} gives three of p1 and one of p2.
					// UnpackElements(-1) then returns null, so nothing further is added.
					for (int k = 0; a == -1 && argi != null && k + 1 < argi.Length; k += 2)
					{
						DataPack prize = UnpackElements(argi[k]);
						if (prize != null)
						{
							AddDataPack(prize.SetNum(argi[k + 1]).SetOption(argi[k + 1]));
						}
					}
					DataPack p = UnpackElements(a);
					if (p != null)
					{
						AddDataPack(p);
					}
					break;
				}
				case EventData.SCR_BUILD:
					// 建物は贈り物と同じくそのチップモデルの在庫へ(建設メニュー)
					if (chipModels_ != null && a >= 0 && a < chipModels_.Length && chipModels_[a] != null)
					{
						// b copies go into the model's stock, and a b of 0 gives one. A model
						// still in state 0 is moved to state 1.
						for (int k = 0; k < (b == 0 ? 1 : b); k++)
						{
							chipModels_[a].PushStock(0, 0L, string.Empty);
						}
						if (chipModels_[a].state_ == 0)
						{
							chipModels_[a].ChangeState(1);
						}
					}
					break;
				case EventData.SCR_EXTEND:
					// 敷地がいっぱいになる拡張なら、敷地拡張はお店から消える
					if (mapFactory_ != null && mapFactory_.lot_[1] - a <= mapFactory_.GetLotTop())
					{
						// Takes the factory-base item off sale when this extension uses up the
						// remaining lots.
						itemData_[Item.FACTORY_BASE].shopSale_ = false;
					}
					// 工場では行が一つずつ伸びる(GameForm state 11)
					if (popup && frmGame_ != null && mapFactory_ != null)
					{
						// With popup, the game form plays the extension step by step. Otherwise
						// the map is extended at once.
						frmGame_.StartExtention(a);
					}
					else if (mapFactory_ != null)
					{
						mapFactory_.Extention(a, -1);
					}
					break;
				case EventData.SCR_FLAG:
					if (save_ != null)
					{
						// Sets the flag bits in a through On; it does nothing before a game
						// exists.
						On(a);
					}
					break;
				case EventData.SCR_TECHNOLOGY:
					if (popup && technologyData_ != null && b >= 0 && b < technologyData_.Length)
					{
						// Unlike the other commands, this one takes the technology index from b,
						// not a.
						SubForm lvup = new SubForm(SubForm.TYPE_TECHNOLOGY_LVUP);
						lvup.technology_ = technologyData_[b];
						forms.Add(lvup);
					}
					break;
				case EventData.SCR_WAIT:
					if (popup)
					{
						// Waits are at least one frame long.
						forms.Add(SubForm.MakeWait(System.Math.Max(1, a)));
					}
					break;
				case EventData.SCR_MOVE:
					if (save_ != null && mapFactory_ != null && save_.ints[Val.ROOM_LEVEL] < a)
					{
						RoomLevelUp();
					}
					break;
				case EventData.SCR_SCENE:
					if (popup && a >= 0 && a < talks_.Length)
					{
						// Scenes take their text from the talk table.
						forms.Add(SubForm.MakeEvent(talks_[a], args));
					}
					break;
				case EventData.SCR_GUIDE:
					SetTouchGuide(a);
					break;
				case EventData.SCR_APPEAR:
					if (entryData_ != null && a >= 0 && a < entryData_.Length && entryData_[a] != null)
					{
						// Opens the entry's appearance window from now for b minutes. b = 30, for
						// example, gives 1,800,000 ms.
						entryData_[a].appearBeginTime_ = GetTimeMillis();
						entryData_[a].appearTimeLength_ = b * 60000L;
					}
					break;
				}
				// 作ったフォームはすぐ積む: 入れ子のイベントの分も台本の順に見せる
				if (forms.Count > made)
				{
					// Each command makes at most one form, and it is pushed at once. Forms
					// therefore reach the stack in script order, before those of later commands.
					FormManager.GetInstance().Push(forms[made]);
				}
			}
			// Returns the first form made by this call, or null when none was made.
			return forms.Count == 0 ? null : forms[0];
		}

		/// <summary>Finds record id of the GetDataList table at list index table (its Find(popup)).</summary>
		private void FindRecord(int table, int id, bool popup)
		{
			object[][] list = GetDataList();
			if (table < 0 || table >= list.Length)
			{
				return;
			}
			BaseData[] data = (BaseData[])list[table][0];
			if (data == null || id < 0 || id >= data.Length || data[id] == null)
			{
				return;
			}
			// Looks up a public Find(bool) on the record's runtime type. Records without one are
			// left untouched.
			System.Reflection.MethodInfo m = data[id].GetType().GetMethod("Find", new System.Type[] { typeof(bool) });
			if (m != null)
			{
				m.Invoke(data[id], new object[] { popup });
			}
		}

		/// <summary>True when every term of the script holds (an empty script holds).</summary>
		public bool CheckTermScript(int[][] script)
		{
			// A null script or a missing save fails. Lines that are null or empty are skipped, and
			// unknown commands leave ok true, so they pass.
			if (script == null || save_ == null)
			{
				return false;
			}
			foreach (int[] c in script)
			{
				if (c == null || c.Length == 0)
				{
					continue;
				}
				int a = c.Length > 1 ? c[1] : 0;
				int b = c.Length > 2 ? c[2] : 0;
				bool ok = true;
				switch (c[0])
				{
				case EventData.TRM_RANK: ok = save_.ints[SLOT_RANK] >= a; break;
				// Needs every bit of a. For example, FLAG_NITRO | FLAG_RIVAL passes only when both
				// flags are on.
				case EventData.TRM_FLAG: ok = (save_.ints[6] & a) == a; break;
				case EventData.TRM_MONEY: ok = save_.lngs[0] >= a; break;
				case EventData.TRM_EVENT: ok = CheckAlreadyEvent(a); break;
				case EventData.TRM_SAVE: ok = a >= 0 && a < save_.ints.Length && save_.ints[a] >= b; break;
				case EventData.TRM_FOUND:
				{
					object[][] list = GetDataList();
					BaseData[] data = a >= 0 && a < list.Length ? (BaseData[])list[a][0] : null;
					// Row a of GetDataList names the table and b the record. The check passes only
					// when that record exists and has been found.
					ok = data != null && b >= 0 && b < data.Length && data[b] != null && !data[b].CheckNotFind();
					break;
				}
				case EventData.TRM_NEVER: ok = false; break;
				}
				if (!ok)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>kind * 1000 + index of a table script (0 events, 1-2 items, 3-4 entry champion scripts), or -1.</summary>
		public int GetDelayId(int[][] script)
		{
			// Matches by reference. Only the very array held by a record is recognised, and a copy
			// gives -1. Events are searched first, then items, then entries, so an array shared
			// between records maps to the first one found.
			for (int i = 0; eventData_ != null && i < eventData_.Length; i++)
			{
				if (eventData_[i] != null && eventData_[i].execsScript_ == script)
				{
					return i;
				}
			}
			for (int i = 0; itemData_ != null && i < itemData_.Length; i++)
			{
				if (itemData_[i] == null)
				{
					continue;
				}
				if (itemData_[i].execsScript_ == script)
				{
					// For example, the exec script of item 12 gives 1012 and its use script gives
					// 2012.
					return 1000 + i;
				}
				if (itemData_[i].useScript_ == script)
				{
					return 2000 + i;
				}
			}
			for (int i = 0; entryData_ != null && i < entryData_.Length; i++)
			{
				if (entryData_[i] == null)
				{
					continue;
				}
				if (entryData_[i].champScriptTrue_ == script)
				{
					return 3000 + i;
				}
				if (entryData_[i].champScriptFalse_ == script)
				{
					return 4000 + i;
				}
			}
			return -1;
		}

		public int[][] GetDelayScript(int delayId)
		{
			if (delayId < 0)
			{
				return null;
			}
			// Reverses GetDelayId: 2012 splits into kind 2 and index 12. The round trip holds only
			// for indexes below 1000.
			int kind = delayId / 1000, i = delayId % 1000;
			switch (kind)
			{
			case 0: return eventData_ != null && i < eventData_.Length && eventData_[i] != null ? eventData_[i].execsScript_ : null;
			case 1: return itemData_ != null && i < itemData_.Length && itemData_[i] != null ? itemData_[i].execsScript_ : null;
			case 2: return itemData_ != null && i < itemData_.Length && itemData_[i] != null ? itemData_[i].useScript_ : null;
			case 3: return entryData_ != null && i < entryData_.Length && entryData_[i] != null ? entryData_[i].champScriptTrue_ : null;
			case 4: return entryData_ != null && i < entryData_.Length && entryData_[i] != null ? entryData_[i].champScriptFalse_ : null;
			}
			return null;
		}

		/// <summary>Shortens every delayed event's wait to at most wait frames.</summary>
		public void AdjustDelayEvents(int wait)
		{
			// Waits are only ever shortened, never lengthened.
			foreach (DelayEvent d in delayEvents_)
			{
				d.wait_ = ClampMax(d.wait_, wait);
			}
		}

		#endregion

		#region numbers and geometry

		public static int Clamp(int v, int min, int max)
		{
			// The lower bound is checked first, so when min > max the result is min.
			return v < min ? min : (v > max ? max : v);
		}

		public static long Clamp(long v, long min, long max)
		{
			return v < min ? min : (v > max ? max : v);
		}

		public static float Clamp(float v, float min, float max)
		{
			return v < min ? min : (v > max ? max : v);
		}

		public static int ClampMin(int v, int min)
		{
			return v < min ? min : v;
		}

		public static long ClampMin(long v, long min)
		{
			return v < min ? min : v;
		}

		public static float ClampMin(float v, float min)
		{
			return v < min ? min : v;
		}

		public static int ClampMax(int v, int max)
		{
			return v > max ? max : v;
		}

		public static long ClampMax(long v, long max)
		{
			return v > max ? max : v;
		}

		public static float ClampMax(float v, float max)
		{
			return v > max ? max : v;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static int RoundFloat(float v)
		{
			// System.Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
			return (int)System.Math.Round(v);
		}

		public static string Format(long v, int width, char fill)
		{
			return v.Format(width, fill);
		}

		/// <summary>Centre and radius of the circle inside the triangle: { x, y, r }.</summary>
		public static float[] GetInscribedCircle(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			// The side lengths a, b and c lie opposite vertices 1, 2 and 3, and they weight those
			// vertices. The radius is area / semiperimeter, which is 2s/p. For (0,0), (3,0),
			// (0,4): a=5, b=4, c=3, p=12, s=6, so the centre is (12/12, 12/12) = (1,1) and r=1.
			float a = Dist(x2, y2, x3, y3), b = Dist(x1, y1, x3, y3), c = Dist(x1, y1, x2, y2);
			float p = a + b + c;
			// Three equal points give radius 0 at the first point. Distinct points on one line
			// give s = 0, so the radius is 0 but the centre is still weighted.
			if (p <= 0)
			{
				return new float[] { x1, y1, 0 };
			}
			float s = System.Math.Abs((x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1)) / 2;
			return new float[] { (a * x1 + b * x2 + c * x3) / p, (a * y1 + b * y2 + c * y3) / p, 2 * s / p };
		}

		/// <summary>Centre and radius of the circle outside the triangle opposite vertex index (0-2): { x, y, r }.</summary>
		public static float[] GetEscribedCircle(float x1, float y1, float x2, float y2, float x3, float y3, int index)
		{
			float a = Dist(x2, y2, x3, y3), b = Dist(x1, y1, x3, y3), c = Dist(x1, y1, x2, y2);
			// The weight of the chosen vertex is negated, and the radius is area / (semiperimeter
			// - opposite side). For (0,0), (3,0), (0,4) with index 0: weights -5, 4, 3 give p = 2
			// and centre (12/2, 12/2) = (6,6), and r = 6 / (6 - 5) = 6.
			float wa = index == 0 ? -a : a, wb = index == 1 ? -b : b, wc = index == 2 ? -c : c;
			float p = wa + wb + wc;
			float s = System.Math.Abs((x2 - x1) * (y3 - y1) - (x3 - x1) * (y2 - y1)) / 2;
			float half = (a + b + c) / 2;
			float side = index == 0 ? a : (index == 1 ? b : c);
			if (p == 0 || half - side == 0)
			{
				return new float[] { x1, y1, 0 };
			}
			return new float[] { (wa * x1 + wb * x2 + wc * x3) / p, (wa * y1 + wb * y2 + wc * y3) / p, s / (half - side) };
		}

		private static float Dist(float x1, float y1, float x2, float y2)
		{
			return (float)System.Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
		}

		public static void FillGradientRect(Graphics g, int x, int y, int w, int h, int r0, int g0, int b0, int r1, int g1, int b1, int dir)
		{
			// Builds both colours from their 0-255 channels, then uses the overload that takes
			// packed colours.
			FillGradientRect(g, x, y, w, h, Graphics.GetColorOfRGB(r0, g0, b0), Graphics.GetColorOfRGB(r1, g1, b1), dir);
		}

		/// <summary>Fills with a gradient from color0 to color1, top to bottom (dir 0) or left to right.</summary>
		public static void FillGradientRect(Graphics g, int x, int y, int w, int h, int color0, int color1, int dir)
		{
			if (dir == 0)
			{
				Util.FillVerticalRect(g, x, y, w, h, color0, color1);
				return;
			}
			// Each column is filled with its own colour. All four 8-bit channels, alpha included,
			// are blended and truncated. With w = 3, the columns use ratios 0, 0.5 and 1, and a
			// width of 1 uses color0 only.
			for (int i = 0; i < w; i++)
			{
				float r = w <= 1 ? 0 : i / (float)(w - 1);
				int c = 0;
				for (int s = 0; s < 32; s += 8)
				{
					int ca = (color0 >> s) & 0xFF, cb = (color1 >> s) & 0xFF;
					c |= ((int)(ca + (cb - ca) * r) & 0xFF) << s;
				}
				g.SetColor(c);
				g.FillRect(x + i, y, 1, h);
			}
		}

		#endregion

		#region soft keys, forms and menus

		/// <summary>True when the soft key showing softLabels_[n] was pushed this frame (n 3, back, also by the back key).</summary>
		public bool IsPushSoftLabel(int n)
		{
			if (n < 0 || n >= softLabels_.Length)
			{
				return false;
			}
			// The label text itself is matched against the pushed soft key. Label 3 also responds
			// to key 4.
			Canvas canvas = Canvas.GetInstance();
			if (canvas.IsPushSoftLabel(softLabels_[n]))
			{
				return true;
			}
			return n == 3 && canvas.CheckKeyPulse(4);
		}

		/// <summary>IsPushSoftLabel(n), or the key pulsed.</summary>
		public bool IsPushSoftLabel(int n, int key)
		{
			// Also true when the given key pulses, even if the label was not pushed.
			return IsPushSoftLabel(n) || Canvas.GetInstance().CheckKeyPulse(key);
		}

		/// <summary>
		/// Null is ignored, and true is returned either way.
		/// </summary>
		public bool Push(FormBase f)
		{
			if (f != null)
			{
				FormManager.GetInstance().Push(f);
			}
			return true;
		}

		/// <summary>The sub-screen of that type on the form stack, the topmost one, or null.</summary>
		public SubForm GetSubForm(int type)
		{
			FormManager man = FormManager.GetInstance();
			// Searches from the top of the stack down, so the topmost sub-form of that type wins.
			for (int i = man.GetFormsNum() - 1; i >= 0; i--)
			{
				SubForm f = man.GetForm(i) as SubForm;
				if (f != null && f.type_ == type)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// The sub-form types that count as menus for IsTopMenu and IsContainsMenu.
		/// </summary>
		private static readonly int[] MENU_TYPES = { 2, 4, 5, 6, 7 };

		/// <summary>True when the top form is a menu (main, system, race, office or GP menu).</summary>
		public bool IsTopMenu()
		{
			SubForm top = FormManager.GetInstance().GetTopForm() as SubForm;
			return top != null && System.Array.IndexOf(MENU_TYPES, top.type_) >= 0;
		}

		/// <summary>True when a menu sub-screen (main, system, office, GP or race menu) is open.</summary>
		public bool IsContainsMenu()
		{
			return MENU_TYPES.Any(t => IsContainsForm(t));
		}

		public void SetWindowTitle(int title)
		{
			windowTitle_ = title;
		}

		/// <summary>Night shading is on unless "speed first" is chosen for the screen (settings slot 6).</summary>
		public bool IsTimeEffectEnable()
		{
			// Settings slot 6 of the system save. Any nonzero value turns the effect off.
			return sysSave_.ints[6] == 0;
		}

		#endregion

		#region points, ranks and cars

		public int GetPoint()
		{
			// 0 before a game exists.
			return save_ == null ? 0 : save_.ints[SLOT_POINT];
		}

		public int GetPointMax()
		{
			return 999999;
		}

		public int AddPoint(int add)
		{
			// Clamped to 0..999999. Spending more than is held leaves 0, and 999990 + 20 gives
			// 999999.
			save_.ints[SLOT_POINT] = Clamp(save_.ints[SLOT_POINT] + add, 0, GetPointMax());
			return save_.ints[SLOT_POINT];
		}

		public int SubPoint(int sub)
		{
			return AddPoint(-sub);
		}

		/// <summary>The rank points the next team rank needs (rank -1: the current rank).</summary>
		public int GetNextRankPoint(int rank = -1)
		{
			if (rank < 0)
			{
				rank = save_ == null ? RANK_START : save_.ints[SLOT_RANK];
			}
			// The threshold is 100 per rank, so rank 3 needs 300.
			return 100 * rank;
		}

		/// <summary>Adds team rank points (save_.ints[SLOT_RANK_POINT]); past the threshold the team ranks up and the rank-up screen opens.</summary>
		public void AddRankPoint(int add)
		{
			// Negative totals stop at 0. A call ranks up at most once: at rank 1, 50 points plus
			// 300 gives 350, leaving 250 at rank 2. The 200 needed for rank 3 is only checked on
			// the next call.
			save_.ints[SLOT_RANK_POINT] = ClampMin(save_.ints[SLOT_RANK_POINT] + add, 0);
			int next = GetNextRankPoint();
			if (next != -1 && save_.ints[SLOT_RANK_POINT] >= next)
			{
				save_.ints[SLOT_RANK_POINT] -= next;
				save_.ints[SLOT_RANK]++;
				history_.Add(History.RecordType.Rank, new int[] { save_.ints[SLOT_RANK] });
				SubForm rankup = new SubForm(SubForm.TYPE_RANKUP);
				// The rank-up form gets the old rank in value1_ and the new one in value2_.
				rankup.value1_ = save_.ints[SLOT_RANK] - 1;
				rankup.value2_ = save_.ints[SLOT_RANK];
				Push(rankup);
			}
		}

		/// <summary>The rank bonuses whose terms now hold: their technologies are found.</summary>
		public void ExecuteRankupBonus(bool popup)
		{
			foreach (RankBonusData bonus in rankBonusTable_)
			{
				if (bonus == null || bonus.state_ != 0 || !bonus.CheckPass())
				{
					continue;
				}
				// A bonus moves to state 1 the first time its terms hold, so it never pays twice.
				// Only its technologies that are not yet found get Find.
				bonus.state_ = 1;
				foreach (int t in bonus.technology_ ?? new int[0])
				{
					if (technologyData_ != null && t >= 0 && t < technologyData_.Length && technologyData_[t] != null && technologyData_[t].CheckNotFind())
					{
						technologyData_[t].Find(popup);
					}
				}
			}
			// ランク4と7で移転(イベント384, 385: RoomLevelUpと会話)
			if (save_.ints[SLOT_RANK] >= 4 && !CheckAlreadyEvent(384))
			{
				// Each move event runs once. CheckAlreadyEvent stops it on later rank-ups.
				ExecEvent(384);
			}
			if (save_.ints[SLOT_RANK] >= 7 && !CheckAlreadyEvent(385))
			{
				ExecEvent(385);
			}
		}

		public List<Car> GetCars()
		{
			// This is the live list, not a copy. NewGame and garage loading replace it, so the
			// reference should not be kept across those calls.
			return garage_;
		}

		public int GetCarTotal()
		{
			return garage_.Count;
		}

		public int GetCarMax()
		{
			// Five places plus five per room level, so level 2 gives 15. Every finished building
			// of chip model 215 adds its own value.
			int max = 5 + 5 * (save_ == null ? 0 : save_.ints[Val.ROOM_LEVEL]);
			// 車庫の台数
			if (mapFactory_ != null && mapFactory_.modelBuildings_ != null)
			{
				foreach (Building b in mapFactory_.modelBuildings_[215])
				{
					if (!b.IsConstructing())
					{
						max += b.GetValue(true, -1);
					}
				}
			}
			return max;
		}

		/// <summary>True when the car of that id stands in the factory (in the garage, not out on a race or work).</summary>
		public bool ExistFactoryCar(int carId)
		{
			return SearchGarage(carId) != null;
		}

		public Car MakeSampleCar(CarData data, CarKit kit, DriveData drive = null)
		{
			// A sample car gets no id and is not added to the garage. A null drive becomes -1.
			Car car = new Car(-1, 0, data.id_, drive == null ? -1 : drive.id_);
			car.devKit_ = kit;
			car.sample_ = true;
			return car;
		}

		public Car MakeSampleCar(DataPack data, DriveData drive)
		{
			return MakeSampleCar(data, data.data_ as CarKit, drive);
		}

		public Car MakeSampleCar(DataPack data, CarKit kit, DriveData drive)
		{
			// The CarData is taken from the pack's data: directly from a CarData, from a Car
			// through GetData, or from a CarKit through its car_.
			CarData cd = data.data_ as CarData;
			if (cd == null && data.data_ is Car)
			{
				cd = ((Car)data.data_).GetData();
			}
			if (cd == null && data.data_ is CarKit)
			{
				cd = ((CarKit)data.data_).car_;
			}
			return MakeSampleCar(cd, kit, drive);
		}

		/// <summary>Starts the development of a car by the group: a new car in the garage, still in development.</summary>
		public Car StartDevelopCar(int groupId, int carDataId, int driveId, CarKit kit)
		{
			// The car takes the next car id and enters the garage at once. It is attached to the
			// group and set to develop work only when groupId names an existing group.
			Car car = new Car(-1, 0, carDataId, driveId);
			car.id_ = save_.ints[NEXT_CAR_ID]++;
			car.devKit_ = kit;
			garage_.Add(car);
			if (groupId >= 0 && groupId < groups_.Length && groups_[groupId] != null)
			{
				groups_[groupId].SetCar(car);
				groups_[groupId].SetMechanicWork(game.Group.MW_DEVELOP, car.id_, true);
			}
			return car;
		}

		/// <summary>Research points an evolution costs: the car's, kit's or part's own (the figure the evolution window shows).</summary>
		public int GetEvolutionCost(object data)
		{
			// A DataPack is unwrapped first. Types other than Car, CarKit and Parts cost 0.
			object o = data is DataPack ? ((DataPack)data).data_ : data;
			if (o is Car)
			{
				return ((Car)o).GetEvolutionCost();
			}
			if (o is CarKit)
			{
				return ((CarKit)o).GetEvolutionCost();
			}
			return o is Parts ? ((Parts)o).GetEvolutionCost() : 0;
		}

		public long GetEvolutionTime(object data)
		{
			Car car = data is DataPack ? ((DataPack)data).data_ as Car : data as Car;
			// One hour per car level, so level 3 gives 10,800,000 ms. A non-car counts as level 1.
			return (car == null ? 1 : car.level_) * 60L * 60 * 1000;
		}

		/// <summary>True when a group is evolving this car.</summary>
		public bool CheckWorkEvolution(object target)
		{
			object o = target is DataPack ? ((DataPack)target).data_ : target;
			foreach (game.Group g in groups_)
			{
				// A group matches when its work data is the pack that was passed, or holds the
				// same object.
				if (g != null && g.mecWork_ == game.Group.MW_EVOLUTION && g.mecData_ != null && (g.mecData_ == target || g.mecData_.data_ == o))
				{
					return true;
				}
			}
			return false;
		}

		public void DrawWorkEvolutionMark(Graphics g, float x, float y, object target, int anchor = 0)
		{
			// Draws frame 61 of sheet 8 at the anchor, whatever the target.
			resCom_.DrawSebAnchor(g, x, y, 8, 61, anchor);
		}

		/// <summary>The chance in percent to win the entry with the group's car.</summary>
		public int GetWinningPercentage(EntryData entry, game.Group group, Car car)
		{
			if (car == null || group == null)
			{
				// Without a car or a group, the chance is an even 50.
				return 50;
			}
			int my = GetPerformancePoint(car, entry.GetRoad(-1), entry.GetWeather(-1), entry.GetTemperature(-1), entry.GetTimeZone(-1));
			// The entry's strength is taken as its level times 100.
			return WinRate(my, entry.level_ * 100);
		}

		public int GetWinningPercentage(EntryData entry, Car rivalCar, OnlineTeam rival, int road, int weather, int temperature, int timezone, game.Group group, Car car)
		{
			int my = car == null ? 0 : GetPerformancePoint(car, road, weather, temperature, timezone);
			int vs = rival == null ? 0 : GetPerformancePoint(entry, rival, road, weather, temperature, timezone);
			return WinRate(my, vs);
		}

		public int GetWinningPercentage(EntryData entry, OnlineTeam rival, int road, int weather, int temperature, int timezone, game.Group group, Car car)
		{
			int my = car == null ? 0 : GetPerformancePoint(car, road, weather, temperature, timezone);
			int vs = rival == null ? entry.level_ * 100 : GetPerformancePoint(entry, rival, road, weather, temperature, timezone);
			return WinRate(my, vs);
		}

		private static int WinRate(int my, int vs)
		{
			// Both sides at zero give 50. Otherwise the result is my / (my + vs) in percent,
			// truncated and kept within 1..99: 300 vs 100 gives 75, and 100 vs 0 gives 100,
			// clamped to 99.
			if (my + vs <= 0)
			{
				return 50;
			}
			return Clamp(100 * my / (my + vs), 1, 99);
		}

		/// <summary>The prize of a special race for the average level: { item id, count }.</summary>
		public int[] MakeSpecialPrize(int avg, bool premium, EntryData entry)
		{
			ItemData item = RandomChoiceSeed(false, premium);
			// The count is 1 + avg/20, so an average of 45 gives 3. When no item is chosen, id 0
			// is used.
			return new int[] { item == null ? 0 : item.id_, 1 + avg / 20 };
		}

		/// <summary>
		/// The goods on sale in a shop (0 car, 1 item, 2 treasure): the items of that saleShop_ now
		/// on sale, added to list when given. isNew tells whether one is newly in stock.
		/// </summary>
		public int GetShopItems(int category, out bool isNew, List<DataPack> list = null)
		{
			isNew = false;
			int count = 0;
			foreach (ItemData item in itemData_ ?? new ItemData[0])
			{
				// Counts the items of that shop that are on sale. isNew becomes true if any of
				// them is flagged new.
				if (item == null || item.saleShop_ != category || !item.shopSale_)
				{
					continue;
				}
				count++;
				isNew |= item.shopNew_;
				if (list != null)
				{
					list.Add(new DataPack(item));
				}
			}
			return count;
		}

		/// <summary>The master values of a car: { id, records of the car in the hall of fame }.</summary>
		public Data GetData(long id, int num)
		{
			// At least two values. v[1] counts the entries of the first hall-of-fame list whose id
			// matches.
			double[] v = new double[System.Math.Max(num, 2)];
			v[0] = id;
			if (history_ != null && history_.records_ != null && history_.records_.Length > 0)
			{
				v[1] = history_.records_[0].Count(r => r != null && r.id_ == id);
			}
			return new Data(v);
		}

		#endregion

		#region packed elements and data packs

		// 詰めた要素: 種類*10000000 + id*100 + オプション(100未満のグレードか個数)
		public int PackElements(DataPack pack)
		{
			// The packed value is kind × 10,000,000 + id × 100 + option. Kind 3, id 45 and grade
			// 2, for example, pack to 30004502. ids must stay below 100,000 and kinds below 215 to
			// fit an int without clashing.
			if (pack == null)
			{
				return -1;
			}
			object o = pack.data_;
			int kind = pack.type_, id = 0, opt = 0;
			if (o is Parts)
			{
				id = ((Parts)o).GetData().id_;
				opt = ((Parts)o).grade_;
			}
			else if (o is Car)
			{
				id = ((Car)o).GetData().id_;
			}
			else if (o is CarKit)
			{
				id = ((CarKit)o).car_.id_;
			}
			else if (o is BaseData)
			{
				id = ((BaseData)o).id_;
			}
			else if (o is int)
			{
				id = (int)o;
			}
			// A part's nonzero grade takes precedence. Otherwise the count is used, capped at 99.
			if (pack.num_ > 0 && opt == 0)
			{
				opt = System.Math.Min(pack.num_, 99);
			}
			return kind * 10000000 + id * 100 + opt;
		}

		public int[] UnpackElementsInfo(int packed)
		{
			// 30004502 unpacks to { 3, 45, 2 }.
			return new int[] { packed / 10000000, packed % 10000000 / 100, packed % 100 };
		}

		public DataPack UnpackElements(int packed)
		{
			// -1 and other negative values mean "no element".
			if (packed < 0)
			{
				return null;
			}
			int[] info = UnpackElementsInfo(packed);
			int id = info[1];
			switch (info[0])
			{
			case DataPack.TYPE_PARTS:
			case DataPack.TYPE_PARTSDATA:
			{
				// Both part kinds give a new Parts of partsData_[id], with the option as its
				// grade.
				Parts p = new Parts(partsData_[id], (TeamData)null);
				p.grade_ = info[2];
				return new DataPack(p);
			}
			case DataPack.TYPE_CAR:
			case DataPack.TYPE_CARDATA:
				// Cars and car data become a fresh Car in colour 0. The option is not used.
				return new DataPack(new Car(-1, 0, id));
			case DataPack.TYPE_CARKIT:
				return new DataPack(new CarKit(new Car(-1, 0, id)));
			case DataPack.TYPE_INT:
				return new DataPack(id);
			}
			// For other kinds, the table is found whose first non-null record wraps to a DataPack
			// of that kind. The option, when above 0, becomes the count.
			object[][] list = GetDataList();
			foreach (object[] row in list)
			{
				BaseData[] table = (BaseData[])row[0];
				if (table == null || table.Length == 0)
				{
					continue;
				}
				DataPack probe = new DataPack(table.First(t => t != null));
				if (probe.type_ == info[0] && id < table.Length && table[id] != null)
				{
					DataPack p = new DataPack(table[id]);
					if (info[2] > 0)
					{
						p.SetNum(info[2]);
					}
					return p;
				}
			}
			return null;
		}

		/// <summary>Gives the player what the pack holds: money, items, parts, cars or kits.</summary>
		public void AddDataPack(DataPack p)
		{
			object o = p.data_;
			// A count of 0 or less is treated as 1.
			int num = p.num_ > 0 ? p.num_ : 1;
			if (o is Car)
			{
				Car car = (Car)o;
				// Cars get the next car id before entering the garage, so ids stay unique.
				car.id_ = save_.ints[NEXT_CAR_ID]++;
				garage_.Add(car);
				car.GetData().UpdateAcquireDate(car.grade_);
			}
			else if (o is Parts)
			{
				store_.Add((Parts)o, true);
			}
			else if (o is CarKit)
			{
				store_.Add((CarKit)o);
			}
			else if (o is ItemData)
			{
				ItemData item = (ItemData)o;
				// Items 0, 1 and 2 pay money, research points and medals. The amount is opt_[0]
				// when present, otherwise the count. Other items go into the store.
				if (item.id_ == 0)
				{
					AddMoney(p.opt_ != null && p.opt_.Length > 0 ? p.opt_[0] : num);
				}
				else if (item.id_ == 1)
				{
					AddPoint(p.opt_ != null && p.opt_.Length > 0 ? p.opt_[0] : num);
				}
				else if (item.id_ == 2)
				{
					AddMedal(p.opt_ != null && p.opt_.Length > 0 ? p.opt_[0] : num);
				}
				else
				{
					store_.Add(item, num);
				}
			}
		}

		#endregion

		#region humans

		/** Rebuilds the figures of a room and reloads their resources. */
		public void ResetRoomObjects(int group)
		{
			// Always resets with the second argument set to true.
			ResetRoomObjects(group, true);
		}

		private static Vector[] MakeVectors(int n)
		{
			Vector[] res = new Vector[n];
			for (int i = 0; i < n; i++)
			{
				res[i] = new Vector();
			}
			return res;
		}

		/// <summary>A new figure of the type (its list in humans_) for the character or car index.</summary>
		public Human CreateHuman(int type, int charaIndex)
		{
			// Every figure is added both to allHumans_ and to its type list. A type outside 0..15
			// is clamped, so type 20 goes into list 15.
			Human h = new Human(type, charaIndex);
			allHumans_.AddElement(h);
			humans_[Clamp(type, 0, humans_.Length - 1)].AddElement(h);
			return h;
		}

		public void RemoveHuman(Human h)
		{
			if (h == null)
			{
				return;
			}
			// Removed from every list, not only its own type's. The game form's human tree is
			// updated too, when it exists.
			allHumans_.RemoveElement(h);
			foreach (Vector v in humans_)
			{
				v.RemoveElement(h);
			}
			updateResourceHumans_.RemoveElement(h);
			// 工場の更新後に(上の画面で)消えた人は描かない
			if (frmGame_ != null && frmGame_.bspHuman_ != null)
			{
				frmGame_.bspHuman_.Remove(h);
			}
		}

		/// <summary>Removes every figure; with all false the kept parade figures stay in keepChindons_.</summary>
		public void RemoveAllHumans(bool all)
		{
			// Clears every list. keepChindons_ is cleared only when all is true.
			allHumans_.RemoveAllElements();
			foreach (Vector v in humans_)
			{
				v.RemoveAllElements();
			}
			updateResourceHumans_.RemoveAllElements();
			if (all)
			{
				keepChindons_.Clear();
			}
		}

		/// <summary>The figures whose images must be ready; the stand-in images need no loading.</summary>
		public void UpdateResource(Vector humans)
		{
			// Only clears the pending list. The humans passed in are not read.
			updateResourceHumans_.RemoveAllElements();
		}

		public void AddRoomDefaultResource(Vector humans)
		{
		}

		/// <summary>The body animation frame for a pose (mode) at the frame counter.</summary>
		public int GetBodyFrame(int mode, int frame)
		{
			// n is frames per step, at least 1; a mode beyond the table uses 1. Frame 40 gives
			// 40/8/1 % 4 = 1 with n = 1, and 40/8/2 % 4 = 2 with n = 2.
			int n = mode < BODY_PARAMS.Length ? System.Math.Max(1, BODY_PARAMS[mode][1]) : 1;
			return frame / 8 / n % 4;
		}

		#endregion

		#region team members, items, tasks

		/// <summary>Puts a record from outside (a match-race rival) into its table at its id, or at a new id.</summary>
		private static T[] AddRecord<T>(T[] table, T rec) where T : BaseData
		{
			if (rec == null)
			{
				return table;
			}
			table = table ?? new T[0];
			// A record keeps its id when that slot is free or already holds it. Otherwise it is
			// appended at table.Length: in a table of 10 with slot 4 taken by another record, it
			// gets id 10. A free id of 20 grows the table to 21, with nulls in between.
			if (rec.id_ < 0 || (rec.id_ < table.Length && table[rec.id_] != null && table[rec.id_] != rec))
			{
				rec.id_ = table.Length;
			}
			if (rec.id_ >= table.Length)
			{
				System.Array.Resize(ref table, rec.id_ + 1);
			}
			table[rec.id_] = rec;
			return table;
		}

		public void AddCharacter(Character chara, bool replace)
		{
			characters_ = AddRecord(characters_, chara);
		}

		public void AddEntry(EntryData entry, bool replace)
		{
			entryData_ = AddRecord(entryData_, entry);
		}

		public void AddTeam(TeamData team, bool replace)
		{
			teamData_ = AddRecord(teamData_, team);
		}

		/// <summary>Starts the timed effect of an item: { item id, start time, duration }.</summary>
		public void AddUsingItem(int itemId)
		{
			// An item has at most one running entry, so using it again restarts the timer. The
			// duration is the item's useTime_, or 30 minutes (1,800,000 ms) when none is set.
			usingItems_.RemoveAll(u => u[0] == itemId);
			long time = itemData_ != null && itemId < itemData_.Length && itemData_[itemId] != null && itemData_[itemId].useTime_ > 0 ? itemData_[itemId].useTime_ : USING_ITEM_TIME;
			usingItems_.Add(new long[] { itemId, GetTimeMillis(), time });
		}

		public long[] GetUsingItem(int itemId)
		{
			long now = GetTimeMillis();
			foreach (long[] u in usingItems_)
			{
				// An entry counts only while now - start < duration. Expired entries stay in the
				// list until the item is used again.
				if (u[0] == itemId && now - u[1] < u[2])
				{
					return u;
				}
			}
			return null;
		}

		public const long USING_ITEM_TIME = 30L * 60 * 1000;

		public void PushReserveTask(ReserveTask task)
		{
			if (task != null)
			{
				reserveTask_.Add(task);
			}
		}

		/// <summary>Applies the reserved results, in the order they were reserved.</summary>
		public void ProcessReserveTask()
		{
			// Runs the tasks in first-in, first-out order. Tasks pushed while one executes are run
			// in the same call, since Count is checked again on each pass.
			while (reserveTask_.Count > 0)
			{
				ReserveTask t = reserveTask_[0];
				reserveTask_.RemoveAt(0);
				t.Execute();
			}
		}

		/// <summary>The average level of the team's characters, kept in the save.</summary>
		public void UpdateAvgLevel()
		{
			int sum = 0, n = 0;
			foreach (Character c in characters_ ?? new Character[0])
			{
				// The team is teamData_[0]. The average is truncated, so levels 5, 6 and 8 give
				// 19/3 = 6, and no members gives 0.
				if (c != null && c.team_ != null && c.team_ == (teamData_.Length > 0 ? teamData_[0] : null))
				{
					sum += c.level_;
					n++;
				}
			}
			save_.ints[SLOT_AVG_LEVEL] = n == 0 ? 0 : sum / n;
		}

		public const int SLOT_AVG_LEVEL = 455;

		/// <summary>Adds the played time since the last call to save_.lngs[7].</summary>
		public void UpdatePlayTime()
		{
			if (save_ == null)
			{
				return;
			}
			long now = ClockTime.GetTime();
			long last = save_.lngs[LNG_WAKE_TIME];
			// Only gaps shorter than 60 seconds count as play. Longer pauses are dropped, but the
			// stamp still moves to now, so the next gap is measured from here.
			if (last > 0 && now > last && now - last < 60 * 1000)
			{
				save_.lngs[LNG_PLAY_TIME] += now - last;
			}
			save_.lngs[LNG_WAKE_TIME] = now;
		}

		/// <summary>A new boot day: the play clock starts again from now, the members' contracts run a day (one run out
		/// asks for its renewal, RECONTRACT), and the day's notices (LOGIN_NEWS) show over the login bonus.</summary>
		public void WakeUp()
		{
			if (save_ != null)
			{
				save_.lngs[LNG_WAKE_TIME] = ClockTime.GetTime();
			}
			// Only characters with a group lose a contract day. One at 0 stays at 0, so its
			// renewal form is pushed again on each later day.
			foreach (Character c in characters_)
			{
				if (c == null || c.GetGroup() == -1)
				{
					continue;
				}
				c.contract_ = ClampMin(c.contract_ - 1, 0);
				if (c.contract_ == 0)
				{
					SubForm renew = new SubForm(SubForm.TYPE_RECONTRACT);
					renew.list1_ = new int[] { c.id_ };
					FormManager.GetInstance().Push(renew);
				}
			}
			// The login news form is pushed after any renewal forms, with four zeroed list
			// entries.
			SubForm news = new SubForm(SubForm.TYPE_LOGIN_NEWS);
			news.list1_ = new int[4];
			FormManager.GetInstance().Push(news);
		}

		/// <summary>
		/// Friends' orbs ("フレンドが増えるとオーブが手に入ります"): each friend added since the last check
		/// (SLOT_FRIEND_AUB counts the friends paid) gives one orb of a random kind, 10 points in
		/// ints[101 + kind], shown by FRIENDAUB_GET (qlist1_ rows {kind, orbs}, value1_ orbs).
		/// </summary>
		public void UpdateFriendAub()
		{
			if (save_ == null)
			{
				return;
			}
			int friends = system.KairoService.GetInstance().ConnectFriendList().Length;
			int added = friends - save_.ints[SLOT_FRIEND_AUB];
			// The friend count is stored before anything is paid, so each friend pays once. When
			// the count falls, nothing is paid and the lower count is stored.
			save_.ints[SLOT_FRIEND_AUB] = friends;
			if (added <= 0)
			{
				return;
			}
			system.friend.MyFriend.GetInstance().CgiGetFriendList();
			game.friend.GameFriendManager.GetInstance().RefreshFriend();
			int[] orbs = new int[3];
			for (int i = 0; i < added; i++)
			{
				// Each new friend gives one orb of a random kind among three. For example, three
				// friends drawn as kinds 0, 2, 2 give ints[101] += 10 and ints[103] += 20, and
				// qlist1_ becomes {{0,1},{2,2}}.
				orbs[Util.Random(orbs.Length)]++;
			}
			List<int[]> got = new List<int[]>();
			for (int k = 0; k < orbs.Length; k++)
			{
				if (orbs[k] == 0)
				{
					continue;
				}
				save_.ints[101 + k] += orbs[k] * 10;
				got.Add(new int[] { k, orbs[k] });
			}
			SubForm form = new SubForm(SubForm.TYPE_FRIENDAUB_GET);
			form.qlist1_ = got.ToArray();
			form.value1_ = added;
			Push(form);
		}

		/// <summary>Opens or closes the time-limited shop sales.</summary>
		public void UpdateShopSale(bool force)
		{
			UpdateLimitedItems();
		}

		public void TrackEvent_UseMedal(int sub, int useType)
		{
			Log.Info("medal use " + sub + " type " + useType);
		}

		public int GetFriendInviteBonus()
		{
			return 50;
		}

		public int GetFriendInviteMax()
		{
			return 5;
		}

		public int GetFriendInviteRemainDays()
		{
			return 30;
		}

		// メダル価格: 種類ごとの単位につき1枚
		public int GetMedalOfMoney(long money)
		{
			// One medal per started 1000 of money, and at least one: 2500 gives 3, and 0 gives 1.
			return (int)ClampMin((money + 999) / 1000, 1);
		}

		public int GetMedalOfPoint(long point)
		{
			// One medal per started 100 points. The fuel, nitro and grain prices below use steps
			// of 10.
			return (int)ClampMin((point + 99) / 100, 1);
		}

		public int GetMedalOfFuel(int fuel)
		{
			return ClampMin((fuel + 9) / 10, 1);
		}

		public int GetMedalOfNitro(int nitro)
		{
			return ClampMin((nitro + 9) / 10, 1);
		}

		public int GetMedalOfGrain(int grain)
		{
			return ClampMin((grain + 9) / 10, 1);
		}

		public int GetMedalOfItem(int kind, int amount)
		{
			// Kinds 0, 1, 3 and 4 have their own prices. Every other kind, 2 included, uses the
			// grain price.
			switch (kind)
			{
			case 0: return GetMedalOfMoney(amount);
			case 1: return GetMedalOfPoint(amount);
			case 3: return GetMedalOfFuel(amount);
			case 4: return GetMedalOfNitro(amount);
			default: return GetMedalOfGrain(amount);
			}
		}

		#endregion

		#region drawing helpers

		/// <summary>A number in a sprite font; the stand-in renderer shows it as text at the same place.</summary>
		public float DrawNumImage(Graphics g, int seb, long value, float x, float y, float space = 0, int anchor = 0)
		{
			return DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, space, anchor);
		}

		public float DrawNumImage(Graphics g, Seb seb, string value, float x, float y, float space = 0, int anchor = 0)
		{
			return DrawNumImage(g, 0, value, x, y, space, anchor);
		}

		public float DrawNumImage(Graphics g, int seb, string value, float x, float y, float space = 0, int anchor = 0)
		{
			// The value is drawn as plain text. The returned width assumes 8 pixels per character.
			g.DrawString(value ?? string.Empty, x, y, anchor);
			return (value ?? string.Empty).Length * 8;
		}

		public float DrawNumImage(Graphics g, int seb, string prefix, long value, string suffix, float x, float y, float space = 0, int anchor = 0)
		{
			// The text is the prefix, the value and the suffix, with null parts treated as empty.
			string text = (prefix ?? string.Empty) + value + (suffix ?? string.Empty);
			g.DrawString(text, x, y, anchor);
			return text.Length * 8;
		}

		public void DrawTimeDigital(Graphics g, float x, float y, long ms, int anchor = 0)
		{
			// Hours are not padded or wrapped. 3,725,000 ms is 3725 s, which shows as "1:02:05".
			// Negative times show as zero.
			long s = ClampMin(ms, 0) / 1000;
			g.DrawString((s / 3600) + ":" + Format(s / 60 % 60, 2, '0') + ":" + Format(s % 60, 2, '0'), x, y, anchor);
		}

		public void DrawTimeDigital2(Graphics g, float x, float y, long ms, int anchor = 0)
		{
			long s = ClampMin(ms, 0) / 1000;
			// Minutes are not wrapped into hours, so 3725 s shows as "62:05".
			g.DrawString(Format(s / 60, 2, '0') + ":" + Format(s % 60, 2, '0'), x, y, anchor);
		}

		public void DrawNumFuel(Graphics g, int value, float x, float y, ItemData item, int anchor = 0)
		{
			g.DrawString(item == null ? value.ToString() : item.GetNumText(value), x, y, anchor);
		}

		public void DrawNumFuelMax(Graphics g, int value, int max, float x, float y, ItemData item, int anchor = 0)
		{
			g.DrawString(value + "/" + max, x, y, anchor);
		}

		/// <summary>The count of an item after its icon; returns the width drawn.</summary>
		public int DrawItemNum(Graphics g, float x, float y, ItemData item, int num, int anchor = 0)
		{
			// The returned width assumes 8 pixels per character of "x" and the count.
			string text = "x" + num;
			g.DrawString(text, x, y, anchor);
			return text.Length * 8;
		}

		public void DrawAubPoint(Graphics g, float x, float y, int aub, int value, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_AUB, aub, anchor);
			// The number is drawn 16 pixels to the right of the orb icon.
			DrawNumImage(g, FONT_TYPE_M, value, x + 16, y, 0, anchor);
		}

		public void DrawChatButton(Graphics g, int x, int y)
		{
			resCom_.DrawSeb(g, x, y, 8, 60);
		}

		public void DrawLock(Graphics g, float x, float y, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, 8, 59, anchor);
		}

		public void DrawGrade(Graphics g, float x, float y, object data, int grade, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, IMG_GRADE, grade, anchor);
		}

		public void DrawSebLevel(Graphics g, float x, float y, int rare, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, 160, rare, anchor);
		}

		public void DrawSebIconLevel(Graphics g, float x, float y, int rare, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, 161, rare, anchor);
		}

		public void DrawSebShine(Graphics g, float x, float y, Seb seb, int frame, int scroll, float strength)
		{
			Util.DrawShine(g, x, y, seb, frame, scroll, 1f, 40, strength);
		}

		public void DrawDownForce(Graphics g, float x, float y, int dir, int frame, int force)
		{
			if (force > 0)
			{
				resCom_.DrawSeb(g, x, y, 119, frame % 4);
			}
		}

		public void DrawTankGauge(Graphics g, int x, int y, int value, int max, int chip)
		{
			// A 40-wide gauge. Chip 207 (DataChipModel.NITRO) draws in style 1, and every other
			// chip in style 0.
			DrawGauge(g, x, y, 40, value, max, chip == 207 ? 1 : 0);
		}

		public void DrawTankGauge(Graphics g, int x, int y, Building b)
		{
			if (b == null)
			{
				return;
			}
			// Draws the building's stock against the capacity that GetValue gives.
			DrawTankGauge(g, x, y, b.stock_, b.GetValue(true, -1), b.model_.id_);
		}

		public void DrawChipModel(Graphics g, Building b, float x, float y, bool center)
		{
			if (b == null)
			{
				return;
			}
			// Uses the building's model and that model's current frame.
			DrawChipModel(g, b.model_, x, y, center, b.model_.frame_, false);
		}

		public void DrawChipModel(Graphics g, ChipModel model, float x, float y, bool center = false, bool icon = false)
		{
			if (model == null)
			{
				return;
			}
			DrawChipModel(g, model, x, y, center, model.frame_, icon);
		}

		/// <summary>A facility's sprite (resChip_[0]) at x, y, centred on its footprint when center.</summary>
		public void DrawChipModel(Graphics g, ChipModel model, float x, float y, bool center, int frame, bool icon)
		{
			if (model == null || resChip_[0] == null || resChip_[0][0] == null)
			{
				return;
			}
			// Draws the model's sprite from the first facility sheet, at the given frame.
			resChip_[0][0].DrawSeb(g, x, y, model.sebId_, frame);
		}

		public void DrawMapChip(Graphics g, int x, int y, MapChip chip, Seb seb, Image[] imgs, int frame, int[] layers)
		{
			if (seb == null || layers == null)
			{
				return;
			}
			// Layers are drawn in list order, so later layers end up on top.
			foreach (int layer in layers)
			{
				seb.DrawFrame(g, x, y, imgs, frame, layer);
			}
		}

		public void DrawMapChip(Graphics g, int x, int y, MapChip chip, Seb seb, Image[] imgs, int frame, int layer)
		{
			if (seb == null)
			{
				return;
			}
			// Draws one layer of the chip; a null sprite draws nothing.
			seb.DrawFrame(g, x, y, imgs, frame, layer);
		}

		#endregion
	}
}
