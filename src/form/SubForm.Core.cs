/*
 * A sub-window whose screen and behaviour are chosen by the type code given to the constructor.
 * Update hands input to the type's own handler only while the form is frontmost. It also polls a
 * background job: Run works on its own thread and clears th_ when it ends, and Update then applies
 * the outcome on the form's thread through CommitThread. A match search fills five parallel lists
 * (rival team, circuit, prize money, prize item, win chance) that share one index. The draw
 * methods register touch areas whose value packs a touch type into the high 16 bits and an index
 * or choice into the low 16 bits.
 */
using System;
using java.lang;
using main;
using game;
using Graphics = kairo.unity.ui.Graphics;
using System.Collections.Generic;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Type codes kept in type_. The numbering has gaps and is not in declaration order
		/// (TYPE_FAME_EVENT 172 sits before TYPE_FAME_LIST 170, and TYPE_ASSIGN_CHANGE 149 sits
		/// among the 20s), so check the whole list before giving a new type a value.
		/// </summary>
		public const int TYPE_TALK = 0;
		public const int TYPE_DIALOG = 1;
		public const int TYPE_MAIN_MENU = 2;
		public const int TYPE_SYSTEM_MENU = 4;
		public const int TYPE_RACE_MENU = 5;
		public const int TYPE_OFFICE_MENU = 6;
		public const int TYPE_GRANDPRIX_MENU = 7;
		public const int TYPE_EVENT = 8;
		public const int TYPE_CONFIG = 9;
		public const int TYPE_CALENDAR = 10;
		public const int TYPE_SAVE = 11;
		public const int TYPE_NEWS = 12;
		public const int TYPE_WAIT = 13;
		public const int TYPE_CLEARPOINT = 14;
		public const int TYPE_REPAIR_CAR = 78;	// 15ではない: 描画の分岐で15にはガレージより前に空の分岐がある
		public const int TYPE_SAVE_MENU = 17;
		public const int TYPE_MAKE_TEAM = 18;
		public const int TYPE_CIRCUIT_INFO = 19;
		public const int TYPE_RACE_READY = 20;
		public const int TYPE_GRANDPRIX_LIST = 21;
		public const int TYPE_TEAMINFO = 22;
		public const int TYPE_MEMBERLIST = 23;
		public const int TYPE_ASSIGN_CHANGE = 149;
		public const int TYPE_SPONSOR_CONTRACT = 27;
		public const int TYPE_SPONSOR_INFO = 28;
		public const int TYPE_LABORATORY = 29;
		public const int TYPE_CREATE_CAR = 30;
		public const int TYPE_SCRAP = 26;	// タッチidでもある(チラシ SF.36, SF.5): 31は合成の追加ボタン(SF.32)
		public const int TYPE_LVUP_RACE = 32;
		public const int TYPE_RIVALRACE_ENTRY = 33;
		public const int TYPE_TUNE_PARTS_LIST = 34;
		public const int TYPE_TUNE_MACHINE_LIST = 36;
		public const int TYPE_ENTRY_RACE = 38;
		public const int TYPE_MACINE_MENU = 43;
		public const int TYPE_DEVCAR_GROUP = 46;
		public const int TYPE_TUNEUP_GROUP = 47;
		public const int TYPE_EVOLUTION_GROUP = 49;
		public const int TYPE_RACE_GROUP = 50;
		public const int TYPE_RACE_MACHINE = 51;
		public const int TYPE_GARAGE = 53;
		public const int TYPE_PARKING_SELECT = 54;
		public const int TYPE_LAYOFF = 56;
		public const int TYPE_MEMBER = 57;
		public const int TYPE_OFFERLIST = 59;
		public const int TYPE_RECONTRACT = 61;
		public const int TYPE_ENTRY_MENU = 62;
		public const int TYPE_SETUP = 64;
		public const int TYPE_SPONSOR_PAY = 65;
		public const int TYPE_DEVELOPED_MACHINE = 67;
		public const int TYPE_DEVELOPED_PARTS = 68;
		public const int TYPE_TUNEUPD_PARTS = 71;
		public const int TYPE_LEVELUP_MACHINE_PARTS = 72;
		public const int TYPE_MODELCAR_INFO = 73;
		public const int TYPE_DUMMY5 = 75;
		public const int TYPE_COMPOSE_PARTS_SELECT = 76;
		public const int TYPE_COMPOSE_CAR_SELECT = 77;
		public const int TYPE_COMPOSE_MATERIAL = 79;
		public const int TYPE_EQUIP_PARTS = 82;
		public const int TYPE_HEAD_SELECT = 83;
		public const int TYPE_BUILD_INFO = 84;
		public const int TYPE_UPGRADE_FINISH = 85;
		public const int TYPE_STORE = 86;
		public const int TYPE_GARBAGE = 87;
		public const int TYPE_SHOP_SELECT = 89;
		public const int TYPE_GIFT = 90;
		public const int TYPE_WAIRO_GIFT = 91;
		public const int TYPE_ITEM_SHOP = 93;
		public const int TYPE_LOTTERY = 97;
		public const int TYPE_GARAGE_LIST = 98;
		public const int TYPE_DESIGN_STYLE = 100;
		public const int TYPE_DESIGN = 101;
		public const int TYPE_DESIGN_COLOR = 102;
		public const int TYPE_DESIGN_CUSTOM = 103;
		public const int TYPE_DESIGN_CUSTOM_SELECT = 104;
		public const int TYPE_NITRO_CHARGE = 105;
		public const int TYPE_TECHNOLOGY = 107;
		public const int TYPE_UI_BUILD = 108;
		public const int TYPE_TECHNOLOGY_LVUP = 109;
		public const int TYPE_PRESENT = 110;
		public const int TYPE_CREATE_READY = 111;
		public const int TYPE_MEC_TRAINING_PLAN = 112;
		public const int TYPE_MEC_TRAINING_SELECT = 113;
		public const int TYPE_MEC_TRAINING_MEMBER = 116;	// 更新が読むソフトキー(27, 3)は116の行
		public const int TYPE_MEC_TRAINING_RESULT = 115;
		public const int TYPE_LVUP_SKILL_SELECT = 117;
		public const int TYPE_SKILL_INFO = 119;	// スキル一覧は119を「<0>のスキル」と描く
		public const int TYPE_RANKUP = 121;
		public const int TYPE_ENTRY_LIST = 122;
		public const int TYPE_LICENSE = 123;
		public const int TYPE_LVUP_RACE_LIST = 124;
		public const int TYPE_LOGIN_BONUS = 125;
		public const int TYPE_LOGIN_NEWS = 126;
		public const int TYPE_MATCHRACE_LOG = 129;
		public const int TYPE_MATCHRACE_REVANGE = 130;
		public const int TYPE_EVOLUTION_WINDOW = 140;
		public const int TYPE_EVOLUTION = 141;
		public const int TYPE_OWNER_INFO = 142;
		public const int TYPE_BUILD_UPGRADE = 144;
		public const int TYPE_TECH_UPGRADE = 145;
		public const int TYPE_ANALYSIS_GROUP = 146;
		public const int TYPE_ANALYSIS = 147;
		public const int TYPE_LICENSE_ACQUIRE = 148;
		public const int TYPE_FRIENDAUB_GET = 152;
		public const int TYPE_NEW_ENTRY = 154;
		public const int TYPE_BOX_OPEN = 155;
		public const int TYPE_FRIEND_GIFT = 156;
		public const int TYPE_SPONSOR_REWARDS = 157;
		public const int TYPE_COMPENSATION = 159;
		public const int TYPE_MARKET_NOTES = 160;
		public const int TYPE_BILLING_ERR = 161;
		public const int TYPE_BUY_BILLING_ITEM = 162;
		public const int TYPE_RECEIVED_MARKET = 163;
		public const int TYPE_RECEIVED_INSTALLBONUS = 164;
		public const int TYPE_KIYAKU = 165;
		public const int TYPE_MARKET_RIREKI = 166;
		public const int TYPE_CHINDON = 167;
		public const int TYPE_SHARE = 168;
		public const int TYPE_FAME_EVENT = 172;
		public const int TYPE_FAME_LIST = 170;
		public const int TYPE_FAME_CAR_SELECT = 171;
		public const int TYPE_FAME_EXPLAIN = 173;
		public const int TYPE_DESIGNER_SELECT = 174;
		public const int TYPE_LT_001 = 175;
		public const int TYPE_LT_002 = 176;
		public const int TYPE_LT_003 = 177;
		public const int TYPE_LT_004 = 178;
		/// <summary>
		/// One past the highest type code listed (TYPE_LT_004 is 178).
		/// </summary>
		public const int TYPE_END = 179;

		/// <summary>
		/// A tab separates the two button labels, yes first and no second.
		/// </summary>
		public const string BUTTONSTR_HAI_IIE = "はい\tいいえ";
		public const int DLGID_ITEMSHOP = 107;
		/// <summary>
		/// Indices into the int[] that DrawWindow returns. The draw methods below use rect[9] as
		/// the content's left edge, rect[7] as its right edge, rect[6] as its top and rect[8] as
		/// its bottom, so a width is rect[7] - rect[9], not rect[7].
		/// </summary>
		private const int CWND_Y = 6;
		private const int CWND_W = 7;
		private const int CWND_H = 8;
		private const int CWND_X = 9;
		private const int SCROLL_W = 6;
		private const int TOUCH_SCROLL_UP = 4;
		private const int MENU_ICON_SIZE = 16;
		private const int TIME_ANALYSIS = 100;

		/// <summary>
		/// -1 until the form sets an outcome. CommitThread mode 0 sets it to 0 and TYPE_SAVE_Update
		/// sets it to select_, in each case just before Pop.
		/// </summary>
		public int result_ = -1;
		public int dialogId_;
		public int arg1_;
		public int arg2_;
		public int arg3_;
		public int value1_;
		public int value2_;
		public int value3_;
		public int value4_;
		public long valueL1_;
		public long valueL2_;
		public int select2_;
		public int select3_;
		private int focus_;
		private int tab_;
		public int[] tabs_;
		private int oldPage_;
		public int pagesNum_;
		private int frame2_;
		private int frame3_;
		public int jingle_;
		public int wait_;
		public int waitArg_;
		public bool untilActiveHide_;
		public bool forceDraw_;
		private bool ltCheck_;
		private int inputFig_;
		private int draw_;
		private int saveState_;
		private int processStep_;
		private int shopBuyCount_;
		public bool skipUpdateBillingSales_;
		private bool trainingBigBonus_;
		private data.Character trainingCheer_;
		public string text_ = string.Empty;
		public string talkArg_;
		public string password_;
		public string[] textAry_;
		public int textIdx_;
		public int nextIndex_;
		public int humanCharaIndex_;
		public string[] selectButtons_;
		public kairo.unity.ui.TextLayout textLay_;
		public int[] eventIds_;
		public string[] eventTexts_;
		public int[] eventAnim_;
		public kairo.unity.ui.ResourceManager[] resEvents_;
		public int[] dialogExtension_;
		public string[] marketNotes_;

		public int[][] qlist1_;
		public int[][] qlist2_;
		public int[][] qlist3_;
		public long[][] qlistL1_;
		public int[] list3_;
		public int[] list4_;
		public float[] flist1_;
		public int[] selects_;
		public int[] commands_;
		public int[][] menus_;
		public int[][][] buildList_;
		private int buildCategory_;
		public int[] carSetup_;
		public int[][] GetGroupAssignInfo_tmp;
		public java.util.Vector ary1_;
		public java.util.Vector ary2_;
		public java.util.Vector ary3_;
		public java.util.Vector ary4_;
		public List<DataPack> dataList_ = new List<DataPack>();
		public object object_;
		private game.MyObjectManager objMan_;

		public data.Character chara_;
		public data.ChipModel chipModel_;
		public game.map.MapChip mapchip_;
		public game.Parts parts_;
		public game.CarKit kit_;
		public game.Car[] cars_;
		public game.Human human_;
		public game.Group group_;
		public game.Owner owner_;
		public data.EntryData entry_;
		public data.CircuitData circuit_;
		public data.TeamData team_;
		public data.DriveData drive_;
		public data.SkillData skill_;
		public data.LicenseData license_;
		public data.SponsorData sponsor_;
		public data.TechnologyData technology_;
		public data.TrainingData training_;
		public game.multiplay.OnlineTeam onlineTeam_;
		public game.multiplay.BattleLog battleLog_;
		public system.billing.ui.BillingItem billingItem_;
		public system.billing.ui.ApplyTask applyTask_;
		public kairo.unity.system.lineup.ui.LineupData lineup_;
		public game.ui.SwipeBox swipeBox_;
		private kairo.unity.ui.Image imgHeadBack_;
		private data.GamePad pad_ = data.GamePad.GetInstance();
		public Process process_;
		private game.Car nitroAnimCar_;
		private int nitroAnimValue_;
		private long nitroAnimationTime_;

		/// <summary>
		/// Parallel lists filled together by SearchMatchTeams: index i of each describes the same
		/// rival. Entry-list rows refer to rival i as -100 - i.
		/// </summary>
		public List<game.multiplay.OnlineTeam> matchRaceTeams_;
		public List<int[]> matchRaceCircuits_;
		public List<int> matchRaceMonies_;
		public List<DataPack[]> matchRacePrizes_;
		public List<int> matchWinningPer_;
		/// <summary>
		/// CommitMatchRanking writes every slot of matchRanking_ and copies the previous slot into
		/// matchRankingNew_. Both arrays must therefore exist with the same length before a mode 4
		/// job is committed.
		/// </summary>
		private MatchRankingRecord[][] matchRanking_;
		private MatchRankingRecord[][] matchRankingNew_;
		private bool matchRankingSucceed_;
		private bool requestMatchRanking_;
		private kairo.unity.util.ArrayUtil.CompareMethod<int[]> qc;
		private kairo.unity.util.ArrayUtil.CompareMethod<object[]> qd;

		/// <summary>
		/// Background job state. thMode_ picks what Run does and how CommitThread applies it, and
		/// thState_ is nonzero while a job is pending. th_ is cleared in Run's finally, which is
		/// the signal Update waits for. thExp_ carries a worker exception and thArgument_ a server
		/// reply. The volatile fields are written on the worker and read on the form's thread.
		/// </summary>
		private java.lang.JThread th_;
		private volatile int thMode_;
		private volatile int thState_;
		private System.Exception thExp_;
		private object thArgument_;
		private volatile bool thInterrupt_;

		/// <summary>
		/// Both short constructors place the form at 0, 0, and the first also uses type 0
		/// (TYPE_TALK).
		/// </summary>
		public SubForm() : this(0, 0, 0)
		{
		}

		public SubForm(int type) : this(type, 0, 0)
		{
		}

		/// <summary>
		/// Resets the selection, page, mode and result for a fresh form. TYPE_MAKE_TEAM also gets
		/// one candidate Human per team colour in ary1_, each with colour i and belong_ -1. Each
		/// characterIndex_ is 1000 plus the first defined car index: if carData_[0] is null and
		/// carData_[1] is set, every candidate gets 1001.
		/// </summary>
		public SubForm(int type, int x, int y)
		{
			apdat_ = AppData.GetInstance();
			type_ = type;
			x_ = x;
			y_ = y;
			select_ = 0;
			page_ = 0;
			mode_ = 0;
			result_ = -1;
			dialog_ = null;
			if (type_ == TYPE_MAKE_TEAM)
			{
				ary1_ = new java.util.Vector();
				for (int i = 0; i < AppData.TEAMCOLOR_NAME.Length; i++)
				{
					Human h = new Human();
					h.type_ = 1;
					h.characterIndex_ = 1000 + FirstCarDataIndex();
					h.color_ = i;
					h.belong_ = -1;
					ary1_.AddElement(h);
				}
			}
		}

		/// <summary>
		/// Index of the first non-null car data entry, or 0 when every entry is null or the array
		/// is empty.
		/// </summary>
		private int FirstCarDataIndex()
		{
			for (int i = 0; i < apdat_.carData_.Length; i++)
			{
				if (apdat_.carData_[i] != null)
				{
					return i;
				}
			}
			return 0;
		}

		public override bool Update()
		{
			// The modulo keeps the counter from going negative: it wraps from int.MaxValue - 1
			// back to 0. The draws depend on that, since loopCounter_ % 20 / 5 must stay in 0..3
			// to give the arrows their 0-3 pixel bob.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			if (thState_ != 0)
			{
				// Run has finished. The mode is read before thState_ is cleared, so the commit
				// uses the mode the job ran with, and soft keys are relabelled only if this form
				// is frontmost.
				if (th_ == null)
				{
					int mode = thMode_;
					thState_ = 0;
					if (Active())
					{
						SetSoftLabel();
					}
					return CommitThread(mode);
				}
				// For a mode whose first parameter is 1, the form's own update is suspended while
				// the worker runs, so no input is read. Other modes keep handling input during the
				// job.
				if (THMODEPARAMS[thMode_][0] == 1)
				{
					return true;
				}
			}
			// キーは最前面のフォームだけ読む: 下のフォームも同じ決定を拾ってしまう(売却ダイアログの下に車画面が二重に出る)
			// ダイアログの結果は最前面に戻ってから読む
			if (!Active())
			{
				return true;
			}
			return _update();
		}

		/// <summary>
		/// Every SubForm reports the same id, 5, whatever its type_.
		/// </summary>
		public override int GetId()
		{
			return 5;
		}

		public override bool Resume()
		{
			// 上の画面の間に車庫の台数が変わった(解析の結果など)ガレージ一覧は作り直す
			if (type_ == TYPE_GARAGE_LIST && list1_.Length != apdat_.garage_.Count + 1)
			{
				TYPE_GARAGE_LIST_Init();
				if (page_ == 0)
				{
					select_ = AppData.ClampMax(select_, list1_.Length - 1);
				}
			}
			// Soft keys are relabelled only for the frontmost form, as Update does after a job.
			if (Active())
			{
				SetSoftLabel();
			}
			return base.Resume();
		}

		/// <summary>
		/// The worker thread. The game's server is a stand-in on this machine, so no mode waits on a
		/// connection; the results are applied on the form's own thread by CommitThread.
		/// </summary>
		public void Run()
		{
			try
			{
				// Every mode except 0 first runs the pending asynchronous connects.
				if (thMode_ != 0)
				{
					kairo.unity.system.KairoBase.ExecuteAsyncConnects();
				}
				if (thMode_ == 0)
				{
					// Mode 0 takes human_ from ary1_ at value1_ only when that index is in range;
					// otherwise human_ keeps its previous value.
					if (ary1_ != null && value1_ >= 0 && value1_ < ary1_.Size())
					{
						human_ = (Human)ary1_.ElementAt(value1_);
					}
					qz();
				}
				// Modes 2 and 3 leave the search records in thArgument_, where SearchMatchTeams
				// reads them as GameDataRecord[].
				if (thMode_ == 2 || thMode_ == 3)
				{
					// 検索ではサーバー上の他プレイヤーのチームを先に
					thArgument_ = system.KairoService.GetInstance().ConnectMatchSearch(3, "t_user.name,v0,owner_gender,owner_head,owner_career,owner_car");
				}
				if (thMode_ == 4)
				{
					// Mode 4 asks for the top 100 by v0 with team names. CommitMatchRanking reads
					// the reply from thArgument_.
					thArgument_ = system.KairoService.GetInstance().ConnectRanking("v0", 100, "t_user.name");
				}
				if (thMode_ == 7 || thMode_ == 11)
				{
					// The first garage car is packed into one int as id % 100 + colour * 100 +
					// grade * 1000. For id 205, colour 3 and grade 2 that gives 5 + 300 + 2000 =
					// 2305. SearchMatchTeams reads it back as owner_car % 100 for the car and
					// owner_car / 100 % 10 for the colour. With an empty garage, 0 is sent.
					int ownerCar = 0;
					if (apdat_.garage_.Count > 0)
					{
						game.Car car = apdat_.garage_[0];
						ownerCar = car.GetData().id_ % 100 + car.color_ * 100 + car.grade_ * 1000;
					}
					game.ServerData.GetInstance().Send(apdat_.save_.ints[AppData.SLOT_RANK], ownerCar);
				}
				// The purchase runs only once frame_ is past 1. CommitThread treats a boxed false
				// in thArgument_ as a failed purchase.
				if (thMode_ == 9 && frame_ > 1)
				{
					thArgument_ = system.billing.MyBilling.GetInstance().Purchase(billingItem_);
				}
			}
			catch (System.Exception e)
			{
				// The exception is kept for CommitThread, which logs it and shows an error dialog
				// on the form's thread.
				thExp_ = e;
			}
			finally
			{
				// th_ is cleared in finally so that Update sees the job end even when a call
				// throws; otherwise the form would wait forever.
				th_ = null;
			}
		}

		private bool CommitThread(int mode)
		{
			// Errors come before any mode handling. Mode 0 gets a generic error dialog. Mode 3
			// first pops the match entry form and then shows the communication error, as every
			// other mode does.
			if (thExp_ != null)
			{
				if (kairo.common.cfg.Config.PRINT)
				{
					kairo.unity.util.Log.Info(thExp_);
				}
				thExp_ = null;
				if (mode == 0)
				{
					return Push(MakeDialog(LT("エラーが発生しました")));
				}
				if (mode == 3)
				{
					Pop();
				}
				return Push(MakeDialog(LT("通信エラーが発生しました")));
			}
			switch (mode)
			{
			// Mode 0 succeeds by closing the form with result 0.
			case 0:
				result_ = 0;
				return Pop();
			// Mode 1 has no success branch: once the connects run without an exception, the
			// password is cleared and the invalid-shop-code dialog is shown.
			case 1:
				password_ = null;
				return Push(MakeDialog(LT("ｼｮｯﾌﾟｺｰﾄﾞが正しくありません")));
			case 2:
				return CommitMatchSearch(false);
			case 3:
				return CommitMatchSearch(true);
			case 4:
				CommitMatchRanking();
				return true;
			case 5:
			// The form closes only if DecideRaceEntry(true) succeeds; otherwise it stays open.
			// Mode 5 also logs the match as an attack with the car whose garage id is in
			// save_.ints[26] and the driver of group save_.ints[25].
			case 7:
				if (DecideRaceEntry(true))
				{
					if (mode == 5)
					{
						// 対戦は走る前に相手チームへの攻撃として記録(勝つまでは負け)
						apdat_.AddMatchOffenceLog(team_, apdat_.SearchGarage(apdat_.save_.ints[26]), apdat_.characters_[apdat_.groups_[apdat_.save_.ints[25]].driver_]);
					}
					return Pop();
				}
				return true;
			case 9:
				// Only a boxed false counts as failure. Null, true or any other value leaves the
				// form as it is.
				if (false.Equals(thArgument_))
				{
					return Push(new SubForm(TYPE_BILLING_ERR));
				}
				return true;
			case 11:
				return Push(MakeDialog(LT("スコアを登録しました")));
			default:
				return true;
			}
		}

		/// <summary>
		/// Other players' teams come from the server (thread modes 2/3); the places left are taken by
		/// the stock rivals of the online team table (onlineTeamData_): three at a
		/// time, each with a random circuit. A new search from the entry list replaces the rivals
		/// (500 after the first); the match entry form appends and moves on to the next one.
		/// </summary>
		private bool CommitMatchSearch(bool entryForm)
		{
			// The lists are built on the very first search and rebuilt on every search from the
			// entry list. The match entry form instead appends to the existing lists.
			bool firstSearch = matchRaceTeams_ == null;
			if (firstSearch || !entryForm)
			{
				matchRaceTeams_ = new List<game.multiplay.OnlineTeam>();
				matchRaceCircuits_ = new List<int[]>();
				matchRaceMonies_ = new List<int>();
				matchRacePrizes_ = new List<DataPack[]>();
				matchWinningPer_ = new List<int>();
			}
			// The count before the search shows whether any rival was added.
			int before = matchRaceTeams_.Count;
			SearchMatchTeams(3);
			// Nothing was found. The match entry form closes itself before the dialog, and the
			// first search from the list stays silent. Because this returns before SubMoney, a
			// repeat search that finds nobody costs nothing.
			if (matchRaceTeams_.Count == before)
			{
				if (entryForm)
				{
					Pop();
				}
				else if (firstSearch)
				{
					return true;
				}
				return Push(MakeDialog(LT("対戦相手が見つかりませんでした")));
			}
			if (entryForm)
			{
				// On a later search the entry form moves on to the new rival's page, in mode 1
				// with frame_ 5 and no row chosen. On the first search it stays on the current
				// page.
				if (!firstSearch)
				{
					page_++;
					mode_ = 1;
					frame_ = 5;
					value1_ = -1;
				}
				return true;
			}
			if (!firstSearch)
			{
				apdat_.SubMoney(500, true);
			}
			if (tabs_ != null && qlist1_ != null)
			{
				// Only tabs whose tabs_ value is 2 are rebuilt. Each rival row is inserted just
				// before the -1 entry, which is kept. With entries {4, -1, 7} and three rivals the
				// rows become {4, -100, -101, -102, -1, 7}. Without a -1 entry no rival rows
				// appear.
				for (int k = 0; k < tabs_.Length; k++)
				{
					if (tabs_[k] != 2)
					{
						continue;
					}
					List<int> rows = new List<int>();
					foreach (int id in apdat_.GetMatchEntries())
					{
						if (id == -1)
						{
							for (int i = 0; i < matchRaceTeams_.Count; i++)
							{
								rows.Add(-100 - i);
							}
						}
						rows.Add(id);
					}
					qlist1_[k] = rows.ToArray();
					if (qlist2_ != null)
					{
						// The tab's second row list is reallocated at the new length, zero-filled.
						qlist2_[k] = new int[qlist1_[k].Length];
					}
					// If the rebuilt tab is the one shown, the visible list switches to it and the
					// cursor and scroll go back to the top.
					if (page_ == k)
					{
						list1_ = qlist1_[k];
						select_ = 0;
						scrollValue_ = 0;
					}
				}
			}
			return true;
		}

		private void SearchMatchTeams(int count)
		{
			// Only stock teams whose driver index points at an existing character are eligible, so
			// team.driver_ below is never null.
			List<data.OnlineTeamData> pool = new List<data.OnlineTeamData>();
			if (apdat_.onlineTeamData_ != null)
			{
				foreach (data.OnlineTeamData d in apdat_.onlineTeamData_)
				{
					if (d != null && d.driver_ >= 0 && d.driver_ < apdat_.characters_.Length && apdat_.characters_[d.driver_] != null)
					{
						pool.Add(d);
					}
				}
			}
			List<int> circuits = new List<int>();
			for (int i = 0; i < apdat_.circuitData_.Length; i++)
			{
				if (apdat_.circuitData_[i] != null)
				{
					circuits.Add(i);
				}
			}
			// Without a GameDataRecord[] in thArgument_ (for example after a non-search job),
			// every rival comes from the stock table.
			kairo.unity.system.GameDataRecord[] players = thArgument_ as kairo.unity.system.GameDataRecord[] ?? new kairo.unity.system.GameDataRecord[0];
			// The loop stops early when the pool or the circuits run out, so fewer than count
			// rivals may be added. Each pick is removed from the pool, so one call never adds the
			// same stock team twice, although separate calls can.
			for (int n = 0; n < count && pool.Count > 0 && circuits.Count > 0; n++)
			{
				int r = main.Util.Random(pool.Count);
				data.OnlineTeamData d = pool[r];
				pool.RemoveAt(r);
				game.multiplay.OnlineTeam team = new game.multiplay.OnlineTeam();
				team.dataId_ = d.id_;
				team.name_ = d.name_;
				team.leaguePoint_ = d.leaguePoint_;
				team.car_ = new game.Car(-1, -1, d.car_);
				// サーバー上のプレイヤー(記録にドライバーがないので元の行のまま)、フレンドidで攻撃
				kairo.unity.system.GameDataRecord p = n < players.Length && players[n].Exist() ? players[n] : null;
				if (p != null)
				{
					// A server player keeps the stock team's driver but takes the record's friend
					// id, name and points. The car is replaced only when owner_car % 100 names
					// defined car data, with the colour taken from owner_car / 100 % 10.
					int car = p.GetInteger("owner_car") % 100;
					team.friendId_ = p.GetFriendId();
					team.name_ = p.GetString("t_user.name");
					team.leaguePoint_ = p.GetInteger("v0");
					if (car < apdat_.carData_.Length && apdat_.carData_[car] != null)
					{
						team.car_ = new game.Car(-1, p.GetInteger("owner_car") / 100 % 10, car);
					}
				}
				// Clone on an int[] copies the values, so carSpeck_ does not change when the car's
				// speck_ array changes later.
				team.carSpeck_ = (int[])team.car_.speck_.Clone();
				team.simulator_ = new int[4];
				team.driver_ = apdat_.characters_[d.driver_];
				int gender = main.Util.Random(2);
				// A server player's owner comes from the record. A stock rival gets a random
				// gender, a head from that gender's list and a random career.
				team.owner_ = p != null ? new game.Owner(p.GetInteger("owner_gender"), p.GetInteger("owner_head"), p.GetInteger("owner_career")) : new game.Owner(gender, OWNER_HEADS[gender][main.Util.Random(OWNER_HEADS[gender].Length)], main.Util.Random(apdat_.careerData_.Length));
				// The prize money grows with the rival's points: 250 points gives 1000 + 500 =
				// 1500.
				int money = 1000 + team.leaguePoint_ * 2;
				matchRaceTeams_.Add(team);
				// 対戦サーキット: サーキット, 時間帯, 天気, 気温, -, コース(エントリー画面の並び)
				matchRaceCircuits_.Add(new int[] { circuits[main.Util.Random(circuits.Count)], 0, main.Util.RandomChoice(new int[] { 60, 25, 15, 0 }), 5 + main.Util.Random(30), 0, 3 });
				matchRaceMonies_.Add(money);
				// 対戦の賞品は穀物(アイテム5)、着順で分ける(GameForm.RaceResult)
				matchRacePrizes_.Add(new DataPack[] { new DataPack(apdat_.itemData_[5]).SetOption(100 + team.leaguePoint_ / 10) });
				// The win chance is 50 plus a tenth of the point gap, kept within 5..95. A player
				// with 800 points against 500 gets 50 + 30 = 80, and 0 against 1000 gets -50,
				// clamped to 5. Integer division truncates.
				matchWinningPer_.Add(AppData.Clamp(50 + (apdat_.GetLeaguePoint() - team.leaguePoint_) / 10, 5, 95));
			}
		}

		private void CommitMatchRanking()
		{
			MatchRankingRecord me = new MatchRankingRecord();
			// The rank is a placeholder that the renumbering below overwrites.
			me.rank_ = 1;
			me.friendId_ = kairo.unity.system.KairoBase.GetInstance().GetFriendIdInt();
			me.teamName_ = apdat_.save_.strs[0];
			me.score_ = apdat_.save_.ints[82];
			me.owner_ = apdat_.owner_;
			// サーバーのリーグ順位(スレッドmode 4)、自チームは自分のポイントの位置に入れる
			List<MatchRankingRecord> list = new List<MatchRankingRecord>();
			foreach (kairo.unity.system.GameDataRecord r in (kairo.unity.system.GameDataRecord[])thArgument_ ?? new kairo.unity.system.GameDataRecord[0])
			{
				// The player's own server record is skipped so the team appears only once, as the
				// locally built entry.
				if (r.GetFriendId() == me.friendId_)
				{
					continue;
				}
				MatchRankingRecord other = new MatchRankingRecord();
				other.friendId_ = r.GetFriendId();
				other.teamName_ = r.GetString("t_user.name");
				other.score_ = r.GetInteger("v0");
				list.Add(other);
			}
			// The player goes in before the first record with a lower score, so ties stay ahead.
			// With scores 900, 700, 700, 400 and the player on 700, at is 3 and the player ranks
			// 4th. If no record is lower, the player goes last.
			int at = list.FindIndex(o => o.score_ < me.score_);
			list.Insert(at < 0 ? list.Count : at, me);
			for (int i = 0; i < list.Count; i++)
			{
				list[i].rank_ = i + 1;
			}
			MatchRankingRecord[] mine = list.ToArray();
			// Every slot gets the same array, and the array it replaces is kept in
			// matchRankingNew_.
			for (int i = 0; i < matchRanking_.Length; i++)
			{
				matchRankingNew_[i] = matchRanking_[i];
				matchRanking_[i] = mine;
			}
			matchRankingSucceed_ = true;
		}

		/// <summary>
		/// Layout hint for a string drawn in another language: "size,dx,dy", each part optional
		/// and signed when relative.
		/// </summary>
		private static string LF(string format)
		{
			// Returns its argument as is, so wrapping a string in LF changes nothing at run time.
			return format;
		}

		/// <summary>
		/// Touch value of a config choice: the setting's touch type in the high half, the choice in
		/// the low half, as SetTouchValue splits it.
		/// </summary>
		private static int Tv(int type, int value)
		{
			// For example, a type of 0x00060003 with value 1 gives 0x00060001. A negative value
			// keeps only its low 16 bits, so -1 becomes 0xffff.
			return (int)(type & 0xffff0000L) | (value & 0xffff);
		}

		private long CompareTrainingPriority(int x, int y)
		{
			// Sorts cheaper training first and breaks equal costs by the lower index. Costs 300
			// and 500 give -200, so x comes first.
			long d = apdat_.trainingData_[x].cost_ - apdat_.trainingData_[y].cost_;
			return d != 0 ? d : x - y;
		}

		/// <summary>
		/// Settings: up/down choose a row, left/right (or enter on a two-way row) change it. The
		/// values live behind Get/SetTouchValue with the row's CONFIG_VALUES type, like the touch
		/// areas of the draw; leaving saves the system data, and the game when save_.ints[9] or
		/// [15] changed since the screen opened.
		/// </summary>
		private bool TYPE_CONFIG_Update()
		{
			int n = CONFIG_NAMES.Length;
			if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_UP))
			{
				// Up and down wrap: up from row 0 goes to row n - 1.
				select_ = (select_ - 1 + n) % n;
			}
			else if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_DOWN))
			{
				select_ = (select_ + 1) % n;
			}
			int step = 0;
			if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_LEFT))
			{
				step = -1;
			}
			else if (canvas_.CheckKeyRepeat(kairo.unity.ui.Canvas.KEY_AROW_RIGHT))
			{
				step = 1;
			}
			else if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER) && select_ != CONFIG_BGM && select_ != CONFIG_SE)
			{
				step = 1;
			}
			if (step != 0 && select_ >= 0 && select_ < n)
			{
				StepConfig(select_, step);
			}
			// Leaving always saves the system data. The game is saved as well only when one of the
			// two snapshot values differs.
			if (apdat_.IsPushSoftLabel(3) || canvas_.CheckKeyPulse(4))
			{
				apdat_.SaveSystem();
				if (value1_ != apdat_.save_.ints[9] || value2_ != apdat_.save_.ints[15])
				{
					apdat_.AutoSave();
				}
				return Pop();
			}
			return true;
		}

		private void StepConfig(int index, int step)
		{
			int type = CONFIG_VALUES[index];
			int max = CONFIG_VALUE_MAX[index];
			int value;
			GetConfigValue(type, out value);
			// The volumes are clamped, not wrapped: left at 0 stays at 0.
			if (index == CONFIG_BGM || index == CONFIG_SE)
			{
				value = AppData.Clamp(value + step, 0, max - 1);
			}
			else
			{
				// Other rows wrap modulo max. A reversed row shows the opposite of the stored 0/1:
				// stored 1 is shown as 0, a step of +1 makes it shown 1, and stored 0 is written
				// back.
				int shown = CONFIG_VALUE_REVERSE[index] ? (value + 1) % 2 : value;
				shown = (shown + step + max) % max;
				// Speed cannot move to shown choice 0 while sysSave_.ints[7] is 0. The step is
				// then dropped and nothing is written.
				if (index == CONFIG_SPEED && shown == 0 && apdat_.sysSave_.ints[7] == 0)
				{
					return;
				}
				value = CONFIG_VALUE_REVERSE[index] ? (shown + 1) % 2 : shown;
			}
			SetConfigValue(type, value);
		}

		/// <summary>
		/// A setting by its touch type (CONFIG_VALUES): 6 screen quality (1 = drawing first,
		/// kept as save_.ints[9] 0), 8 BGM and 9 SE volume 0-5 (sysSave_.ints[3], [4]), 25
		/// vibration (sysSave_.ints[18], 1 = on). False for any other type.
		/// </summary>
		public static bool GetConfigValue(int type, out int value)
		{
			AppData app = AppData.GetInstance();
			switch ((int)(type & 0xffff0000L))
			{
			case 0x0006 << 16:
				value = app.save_.ints[9] == 1 ? 0 : 1;
				return true;
			case 0x0008 << 16:
				value = app.sysSave_.ints[3];
				return true;
			case 0x0009 << 16:
				value = app.sysSave_.ints[4];
				return true;
			case 0x0019 << 16:
				value = app.sysSave_.ints[18];
				return true;
			}
			// An unknown type yields 0 and false. StepConfig ignores the result and steps from 0.
			value = 0;
			return false;
		}

		public static bool SetConfigValue(int type, int value)
		{
			AppData app = AppData.GetInstance();
			switch ((int)(type & 0xffff0000L))
			{
			case 0x0006 << 16:
				// Mirrors the read: choice 1 is stored as 0, anything else as 1.
				app.save_.ints[9] = value == 1 ? 0 : 1;
				return true;
			case 0x0008 << 16:
				// Volumes are stored clamped to 0..5 and vibration as exactly 0 or 1, whatever
				// value is passed.
				app.sysSave_.ints[3] = AppData.Clamp(value, 0, 5);
				return true;
			case 0x0009 << 16:
				app.sysSave_.ints[4] = AppData.Clamp(value, 0, 5);
				return true;
			case 0x0019 << 16:
				app.sysSave_.ints[18] = value != 0 ? 1 : 0;
				return true;
			}
			return false;
		}

		/// <summary>
		/// New car, drive, part, sponsor, training, facility or race: the draw counts frame_ up,
		/// and after 17 frames enter closes the notice, as for events.
		/// </summary>
		private bool TYPE_GETITEM_Update()
		{
			// A debug key held down skips the wait straight to frame 17.
			if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))
			{
				frame_ = 17;
			}
			if (frame_ >= 17)
			{
				// Animates the seb[4] prompt; the other notices draw the same sprite in the window
				// corner while waiting for enter.
				apdat_.resCom_.seb[4].Frame();
				if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER))
				{
					return Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// The "saving" dialog is shown for one frame, then the game is saved; saveState_ 2 shows
		/// the button, and enter or back closes the dialog.
		/// </summary>
		private bool TYPE_SAVE_Update()
		{
			frame_++;
			if (saveState_ == 0)
			{
				// The save runs on the second frame, after the dialog has been drawn once. An
				// exception is logged and shown as the failure text instead of escaping.
				if (frame_ >= 2)
				{
					saveState_ = 1;
					try
					{
						apdat_.SaveGame();
						text_ = LT("セーブしました");
					}
					catch (System.Exception e)
					{
						if (kairo.common.cfg.Config.PRINT)
						{
							kairo.unity.util.Log.Info(e);
						}
						text_ = LT("セーブに失敗しました");
					}
					saveState_ = 2;
					// select_ is 0, so closing returns result 0 whether the save succeeded or
					// failed.
					select_ = 0;
				}
				return true;
			}
			if (canvas_.CheckKeyPulse(kairo.unity.ui.Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(3))
			{
				result_ = select_;
				return Pop();
			}
			return true;
		}

		/// <summary>
		/// License course: the license chosen by page_ with its race, pass time and fee, arrows
		/// to the other licenses and the apply command.
		/// </summary>
		private void TYPE_LICENSE_Draw(Graphics g)
		{
			int[] rect = DrawWindow(g, 212, 150, LT("ライセンス講習"), 8, 8, 21, 4);
			int x = rect[9] + 10;
			int right = rect[7] - 10;
			int y = rect[6] + 8;
			g.SetColor(30, 30, 30);
			// With no licenses the message is drawn and the method returns before any touch area,
			// so there is nothing to apply for.
			if (list1_ == null || list1_.Length == 0)
			{
				g.DrawString(LT("受講できる講習はありません"), 120, y + 20, 2);
				return;
			}
			// page_ must be a valid index into list1_, since it picks the license to show.
			data.LicenseData license = apdat_.licenseData_[list1_[page_]];
			apdat_.resCom_.DrawSebAnchor(g, (float)(x + 8), (float)(y + 8), 145, license.icon_, 34);
			g.DrawString(license.name_, x + 22, y + 2);
			if (license.new_)
			{
				g.SetColor(255, 0, 0);
				g.DrawString("NEW", right, y + 2, 4);
			}
			if (list1_.Length > 1)
			{
				apdat_.resCom_.DrawSeb(g, (float)(rect[9] + 2 - loopCounter_ % 20 / 5), (float)(y + 6), 5, 3);
				apdat_.resCom_.DrawSeb(g, (float)(rect[7] - 6 + loopCounter_ % 20 / 5), (float)(y + 6), 5, 1);
				// The arrow touches carry the neighbouring page and wrap around. On page 0 of 3,
				// left gives page 2 and right gives page 1.
				surface.GameView.AddTouch(g, 3, rect[9] - 10, y - 4, 24, 24, (0x001c << 16) | ((page_ - 1 + list1_.Length) % list1_.Length));
				surface.GameView.AddTouch(g, 3, rect[7] - 14, y - 4, 24, 24, (0x001c << 16) | ((page_ + 1) % list1_.Length));
			}
			y += 26;
			g.SetColor(30, 30, 30);
			g.DrawString(LT("講習レース"), x, y);
			g.DrawString(apdat_.entryData_[license.entry_].GetName(), right, y, 4);
			y += 20;
			g.DrawString(LT("合格タイム"), x, y);
			g.DrawString(apdat_.GetTimeString(license.passTime_), right, y, 4);
			y += 20;
			g.DrawString(LT("受講料"), x, y);
			// The fee turns red only when it cannot be paid. The colour is reset to dark grey
			// after the fee is drawn.
			if (!apdat_.CheckMoney(license.cost_))
			{
				g.SetColor(255, 0, 0);
			}
			g.DrawString(YEN(license.cost_), right, y, 4);
			y += 20;
			g.SetColor(30, 30, 30);
			g.DrawString((page_ + 1) + "/" + list1_.Length, 120, y, 2);
			int[] btn = DrawCommand(g, LT("申し込む"), 120, GetBoxFooterY(rect[8]), 2, true, 10, true);
			surface.GameView.AddTouch(g, 2, btn[0], btn[1], btn[2], btn[3]);
		}

		/// <summary>
		/// Login bonus: the run of days, then each bonus in ary2_ counting opt_[0] up to opt_[1];
		/// value2_ is the white flash of the opening, ary1_ the sparkles, mode_ 2 waits for enter.
		/// </summary>
		private void TYPE_LOGIN_BONUS_Draw(Graphics g)
		{
			int[] rect = DrawWindow(g, 200, 150, LT("ログインボーナス"), 8, 8, 21, 4);
			int left = rect[9] + 4;
			int top = rect[6] + 4;
			int width = rect[7] - rect[9] - 8;
			AppData.FillGradientRect(g, left, top, width, 36,
				Graphics.GetColorOfRGB(LOGIN_BONUS_BG_START_COLOR[0], LOGIN_BONUS_BG_START_COLOR[1], LOGIN_BONUS_BG_START_COLOR[2]),
				Graphics.GetColorOfRGB(LOGIN_BONUS_BG_END_COLOR[0], LOGIN_BONUS_BG_END_COLOR[1], LOGIN_BONUS_BG_END_COLOR[2]), 0);
			g.SetColor(30, 30, 30);
			g.DrawString(LT("<0>日連続ログイン!!", apdat_.save_.ints[TYPE_COMPOSE_CAR_SELECT]), 120, top + 10, 2);
			int y = top + 46;
			// Bonus rows appear only once mode_ leaves 0. Each row shows opt_[0], the count so
			// far, and rows are 22 pixels apart.
			if (mode_ != 0)
			{
				for (int i = 0; i < ary2_.Size(); i++)
				{
					DataPack pack = (DataPack)ary2_.ElementAt(i);
					data.ItemData item = pack.Get<data.ItemData>();
					apdat_.DrawIcon(g, left + 10, y, item, false);
					g.SetColor(30, 30, 30);
					g.DrawString(item.name_, left + 32, y + 2);
					g.DrawString(item.GetNumText(pack.opt_[0]), rect[7] - 10, y + 2, 4);
					y += 22;
				}
			}
			if (ary1_ != null)
			{
				for (int i = 0; i < ary1_.Size(); i++)
				{
					// Each sparkle is {x, y, frame}, relative to the content's top-left corner.
					int[] sparkle = (int[])ary1_.ElementAt(i);
					apdat_.resCom_.DrawSeb(g, (float)(rect[9] + sparkle[0]), (float)(rect[6] + sparkle[1]), 83, sparkle[2]);
				}
			}
			// value2_ is used as the blend alpha of a white fill over the content, from its top to
			// the window bottom; 0 draws nothing.
			if (value2_ > 0)
			{
				g.SetColor(255, 255, 255);
				g.PushBlendMode(1, 255, 255, 255, value2_);
				g.FillRect(left, top, width, rect[8] - top);
				g.PopBlendMode();
			}
			if (mode_ == 2)
			{
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, rect[7] - 5, rect[8] - 5, apdat_.resCom_.img);
			}
			surface.GameView.AddTouch(4);
		}

		/// <summary>
		/// News on login: text_ in a scrolling layout (scrollValue_), then the featured offer data_
		/// with arrows when dataList_ holds more than one.
		/// </summary>
		private void TYPE_LOGIN_NEWS_Draw(Graphics g)
		{
			int[] rect = DrawWindow(g, 210, 200, LT("お知らせ"), 8, 8, 21, 4);
			int x = rect[9] + 6;
			int y = rect[6] + 4;
			int width = rect[7] - rect[9] - 12;
			int bannerHeight = data_ != null ? 26 : 0;
			int height = rect[8] - rect[6] - 8 - bannerHeight;
			// The layout is built once, on the first draw, and then cached. Later changes to text_
			// are not shown unless textLay_ is set back to null.
			if (textLay_ == null)
			{
				textLay_ = new kairo.unity.ui.TextLayout(false, false);
				textLay_.SetSize(width, height);
				textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				textLay_.SetLineSpace(4);
				textLay_.SetText(text_);
				textLay_.Flush();
			}
			g.PushClip(x, y, width, height);
			textLay_.Draw(g, x, y, scrollValue_);
			g.PopClip();
			// When data_ is set, the text area is 26 pixels shorter to leave room for the banner.
			if (data_ != null)
			{
				int by = rect[8] - bannerHeight;
				g.SetColor(AppData.COLOR_RULED_LINE);
				g.DrawLine(rect[9] + 2, by, rect[7] - 3, by, 1f);
				g.SetColor(60, 100, 200);
				g.DrawString(data_.GetName(), 120, by + 6, 2);
				// The arrow touches cover 30-pixel strips at both ends of the banner and act as
				// key presses rather than carrying a value.
				if (dataList_ != null && dataList_.Count > 1)
				{
					apdat_.resCom_.DrawSeb(g, (float)(rect[9] + 4 - loopCounter_ % 20 / 5), (float)(by + 10), 5, 3);
					apdat_.resCom_.DrawSeb(g, (float)(rect[7] - 8 + loopCounter_ % 20 / 5), (float)(by + 10), 5, 1);
					surface.GameView.AddTouch(g, 3, rect[9], by, 30, bannerHeight, 0, kairo.unity.surface.TouchOption.Create(2048).Keys(67108864));
					surface.GameView.AddTouch(g, 3, rect[7] - 30, by, 30, bannerHeight, 0, kairo.unity.surface.TouchOption.Create(2048).Keys(134217728));
				}
			}
			if (mode_ == 1)
			{
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, rect[7] - 5, rect[8] - 5, apdat_.resCom_.img);
				surface.GameView.AddTouch(4);
			}
		}

		/// <summary>
		/// Match history: tab 0 lists the battle logs in ary1_ (undecided ones can be answered
		/// with a revenge), tab 1 the league ranking fetched by thread mode 4.
		/// </summary>
		private void TYPE_MATCHRACE_LOG_Draw(Graphics g)
		{
			int[] rect = DrawWindow(g, 218, 200, LT("マッチ対決"), 8, 24, 21, 4);
			int headerY = GetBoxHeaderY(rect[6]);
			for (int i = 0; i < 2; i++)
			{
				string caption = i == 0 ? LT("対戦履歴") : LT("ランキング");
				int[] area = apdat_.GetEvenlyDivisionArea(rect[9] + 10, rect[7] - 10, 0, i, 2, true);
				int[] tab = DrawCommand(g, caption, area[2] - 37, headerY, 74, 2, i == page_, i == page_);
				// Each tab's touch value selects its page: 0 for history, 1 for ranking.
				surface.GameView.AddTouch(g, 3, tab[0], tab[1], tab[2], tab[3], (0x001c << 16) | i);
			}
			int x = rect[9] + 8;
			int right = rect[7] - 12;
			int y = rect[6] + 6;
			g.SetColor(30, 30, 30);
			if (page_ == 0)
			{
				if (ary1_.Size() == 0)
				{
					g.DrawString(LT("対戦履歴はありません"), 120, y + 20, 2);
					return;
				}
				DrawScroll(g, rect, ary1_.Size(), 4, 0, 131072);
				// Four log rows are shown, 40 pixels apart, starting at scrollValue_.
				for (int i = scrollValue_; i < scrollValue_ + 4 && i < ary1_.Size(); i++)
				{
					game.multiplay.BattleLog log = (game.multiplay.BattleLog)ary1_.ElementAt(i);
					if (select_ == i)
					{
						g.SetColor(AppData.COLOR_SELECT_BG);
						g.FillRect(x - 2, y - 2, right - x + 4, 36);
					}
					g.SetColor(30, 30, 30);
					int[] date = apdat_.GetCalendar(log.timestamp_, false);
					g.DrawString(date[1] + "/" + date[2], x, y);
					g.DrawString(log.result_ == 1 ? LT("勝利") : LT("敗北"), x + 50, y);
					// A revenge log shows its revenge score. A plus sign is added for any value at
					// or above 0, so zero shows as +0.
					int score = log.isRevenge_ ? log.revengeScore_ : log.myScore_;
					g.DrawString(LT("<0>pt", (score >= 0 ? "+" : string.Empty) + score), right, y, 4);
					if (mode_ == 1)
					{
						g.DrawString(LT("相手 <0>pt", (log.vsScore_ >= 0 ? "+" : string.Empty) + log.vsScore_), right, y + 16, 4);
					}
					if (!log.decision_)
					{
						g.SetColor(200, 0, 0);
						g.DrawString(LT("リベンジ"), x, y + 16);
						// The revenge touch covers x - 2 to x + 58 and the row touch starts at x +
						// 60, so the two areas do not overlap.
						surface.GameView.AddTouch(g, 3, x - 2, y + 14, 60, 18, (0x0015 << 16) | i, kairo.unity.surface.TouchOption.Create(2048).Keys(33554432));
					}
					surface.GameView.AddTouch(g, 3, x + 60, y - 2, right - x - 56, 36, (0x0002 << 16) | i);
					y += 40;
				}
			}
			else
			{
				// The ranking shown is slot 0, filled by CommitMatchRanking. While it is empty,
				// the text depends on whether a job is still pending.
				MatchRankingRecord[] ranking = matchRanking_[0];
				if (ranking.Length == 0)
				{
					g.DrawString(thState_ != 0 ? LT("しばらくお待ちください") : LT("ランキングを取得できませんでした"), 120, y + 20, 2);
					return;
				}
				DrawScroll(g, rect, ranking.Length, 7, 0, 131072);
				for (int i = scrollValue_; i < scrollValue_ + 7 && i < ranking.Length; i++)
				{
					MatchRankingRecord record = ranking[i];
					g.SetColor(30, 30, 30);
					// The own team is found by name, so any other team with the same name is
					// highlighted too.
					if (record.teamName_ == apdat_.save_.strs[0])
					{
						g.SetColor(60, 100, 200);
					}
					g.DrawString(LT("<0>位", record.rank_), x, y);
					g.DrawString(record.teamName_, x + 36, y);
					g.DrawString(LT("<0>pt", record.score_), right, y, 4);
					y += 22;
				}
			}
		}
	}
}
