/*
 * Prepares the state of each sub-screen before it is shown. Each TYPE_..._Init method reads the
 * shared apdat_ game data and fills the form's shared fields: list1_, list2_, qlist1_, tabs_,
 * select_, page_, the value fields and the menus. Indices of characters, cars, parts and trainings
 * are collected in java.util.Vector lists and converted with IntegerVectorToIntAry. Many of these
 * lists are then reordered by in-place bubble sorts, and negative entries act as markers rather
 * than indices. ThreadStart and ThreadInterrupt run the form itself as a JRunnable on a background
 * JThread, always stopping the previous thread first.
 */
using System;
namespace form
{
	
	public partial class SubForm:MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Builds list1_ as character indices mixed with negative markers. A -10 entry comes before
		/// the driver entries and -15 before the mechanic entries. A -1 stands where a group has no
		/// driver, -2 is added while a group has fewer than GetMechanicMax() mechanics, and -100 -
		/// i comes before group i when there are several groups. Also picks the starting select_
		/// and the tab ids in tabs_.
		/// </summary>
		private void  TYPE_MEMBERLIST_Init()
		{
			
			java.util.Vector vec = new java.util.Vector();
			// In assign-change mode, every group's driver is listed first and then every group's
			// mechanics.
			if (type_ == TYPE_ASSIGN_CHANGE)
			{
				vec.AddElement(new java.lang.JInteger(- 10));
				for (int i = 0; i < apdat_.groups_.Length; i++)
				{
					game.Group group = apdat_.groups_[i];
					if (group.driver_ != - 1)
						vec.AddElement(new java.lang.JInteger(group.driver_));
				}
				vec.AddElement(new java.lang.JInteger(- 15));
				for (int i = 0; i < apdat_.groups_.Length; i++)
				{
					game.Group group = apdat_.groups_[i];
					
					for (int j = 0; j < group.mechanic_.Size(); j++)
					{
						
						int num = ((java.lang.JInteger) group.mechanic_.ElementAt(j)).IntValue();
						vec.Add(new java.lang.JInteger(num));
					}
				}
				
				// list2_ runs parallel to the list: markers map to -1 and characters map to their
				// current GetGroup().
				list2_ = new int[vec.Size()];
				for (int i = 0; i < vec.Size(); i++)
				{
					
					int num = ((java.lang.JInteger) vec.ElementAt(i)).IntValue();
					if (num >= 0)
						list2_[i] = apdat_.characters_[num].GetGroup();
					else
						list2_[i] = - 1;
				}
			}
			else
			{
				game.Group group = null;
				// An arg1_ of -1 lists all groups; any other value shows only that group's slots.
				if (arg1_ != - 1)
					group = apdat_.groups_[arg1_];
				if (group != null)
				{
					vec.AddElement(new java.lang.JInteger(- 10));
					if (group.driver_ == -1)
						vec.AddElement(new java.lang.JInteger(- 1));
					else
						vec.AddElement(new java.lang.JInteger(group.driver_));
					vec.AddElement(new java.lang.JInteger(- 15));
					for (int i = 0; i < group.mechanic_.Size(); i++)
					{
						vec.AddElement(group.mechanic_.ElementAt(i));
					}
					if (group.mechanic_.Size() < apdat_.GetMechanicMax())
						vec.AddElement(new java.lang.JInteger(- 2));
				}
				else
				{
					for (int i = 0; i < apdat_.groups_.Length; i++)
					{
						game.Group group_0 = apdat_.groups_[i];
						// A group with no members is skipped entirely, including its -100 - i
						// header.
						if (apdat_.groups_[i].GetMemberNum() == 0)
							continue;
						if (apdat_.groups_.Length > 1)
							vec.AddElement(new java.lang.JInteger(- 100 - i));
						// When arg2_ is 1, drivers are left out and only mechanics are listed.
						if (arg2_ != 1)
						{
							if (group_0.driver_ != - 1)
							{
								// vec.Size() before the add is the index this member will get. For
								// example, with group 0 holding a driver and two mechanics, vec is
								// [-100, d, m, m, -101] when group 1's first member arrives, so
								// select_ becomes 5. Only the first member of group_ sets it, and
								// only while select_ is still 0.
								if (group_ != null && group_ == group_0)
								{
									if (select_ == 0)
									{
										select_ = vec.Size();
									}
								}
								vec.AddElement(new java.lang.JInteger(group_0.driver_));
							}
						}
						for (int j = 0; j < group_0.mechanic_.Size(); j++)
						{
							if (group_ != null && group_ == group_0)
							{
								if (select_ == 0)
								{
									select_ = vec.Size();
								}
							}
							vec.AddElement(group_0.mechanic_.ElementAt(j));
						}
					}
				}
			}
			
			list1_ = apdat_.IntegerVectorToIntAry(vec);
			// Fallback selection picks the first entry above -10. This skips the -10, -15 and -100
			// - i markers, but not -1 or -2. A list of one entry or none resets select_ to 0.
			if (select_ == 0)
			{
				for (int i = 0; i < list1_.Length; i++)
				{
					if (list1_[i] <= - 10)
						continue;
					select_ = i;
					break;
				}
				if (list1_.Length <= 1)
				{
					select_ = 0;
				}
			}
			
			vec = new java.util.Vector();
			if (type_ == TYPE_ASSIGN_CHANGE)
			{
				vec.AddElement(new java.lang.JInteger(7));
				vec.AddElement(new java.lang.JInteger(1));
				vec.AddElement(new java.lang.JInteger(5));
			}
			else if (arg2_ == 1)
			{
				vec.AddElement(new java.lang.JInteger(0));
				vec.AddElement(new java.lang.JInteger(1));
				vec.AddElement(new java.lang.JInteger(5));
			}
			else
			{
				vec.AddElement(new java.lang.JInteger(0));
				vec.AddElement(new java.lang.JInteger(1));
				vec.AddElement(new java.lang.JInteger(5));
			}
			// Tab 6 is added only when at least one listed character has more than one skill slot.
			// Assign-change mode starts its tabs with 7 instead of 0.
			for (int i = 0; i < list1_.Length; i++)
			{
				if (list1_[i] >= 0 && apdat_.characters_[list1_[i]].GetSkillSlots().Length > 1)
				{
					vec.AddElement(new java.lang.JInteger(6));
					break;
				}
			}
			
			tabs_ = apdat_.IntegerVectorToIntAry(vec);
		}
		private void  TYPE_RACE_READY_Init()
		{
			// For type 20 or the retry type, entry_ is reloaded from the index stored at
			// save_.ints[24]. Otherwise the entry_ already set on the form is used.
			if (type_ == 20 || type_ == TYPE_RACE_READY_RETRY)
				entry_ = apdat_.entryData_[apdat_.save_.ints[24]];
			qlist1_ = GetAutoEntryRacers(entry_);
			if (type_ == 111)
				circuit_ = entry_.GetCircuit(0);
			else
				circuit_ = entry_.GetCircuit(- 1);
			// Holds 1 and twice the number of auto-entry racers; for example, 10 racers give {1,
			// 20}.
			list1_ = new int[2];
			list1_[0] = 1;
			list1_[1] = qlist1_.Length * 2;
		}
		/// <summary>
		/// Lists the garage indices of cars whose state_ is 0 and whose durability_ is below
		/// GetSpeck(0, true, true).
		/// </summary>
		private void  TYPE_REPAIR_CAR_Init()
		{
			
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < apdat_.garage_.Count; i++)
			{
				game.Car car = apdat_.garage_[i];
				if (car.state_ != 0)
					continue;
				if (car.durability_ < car.GetSpeck(0, true, true))
					vec.AddElement(new java.lang.JInteger(i));
			}
			list1_ = apdat_.IntegerVectorToIntAry(vec);
		}
		/// <summary>
		/// If any take-car row is flagged with 1, mode_ becomes 1. list1_ then holds the first
		/// flagged car index and the first flagged part index, each -1 when none is found. After
		/// that, value1_, the new owner's career and gender, and one head index per list2_ slot are
		/// drawn at random, each bounded by the length of its table.
		/// </summary>
		private void  TYPE_MAKE_TEAM_Init()
		{
			
			bool flag = false;
			for (int i = 0; i < apdat_.takeCars_.Length; i++)
			{
				if (apdat_.takeCars_[i][0] == 1)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				mode_ = 1;
				
				list1_ = new int[2];
				list1_[0] = - 1;
				for (int i = 0; i < apdat_.takeCars_.Length; i++)
				{
					if (apdat_.takeCars_[i][0] == 1)
					{
						list1_[0] = i;
						break;
					}
				}
				list1_[1] = - 1;
				for (int i = 0; i < apdat_.takeParts_.Length; i++)
				{
					if (apdat_.takeParts_[i][0] == 1)
					{
						list1_[1] = i;
						break;
					}
				}
			}
			value1_ = main.Util.Random(ary1_.Size());
			owner_ = new game.Owner();
			list2_ = new int[2];
			owner_.career_ = main.Util.Random(apdat_.careerData_.Length);
			owner_.gender_ = main.Util.Random(2);
			for (int i = 0; i < list2_.Length; i++)
				list2_[i] = main.Util.Random(OWNER_HEADS[i].Length);
		}
		private void  TYPE_SAVE_MENU_Init()
		{
			AddMenu(6, 1);
			AddMenu(7, 1);
			AddMenu(8, 1);
		}
		private void  TYPE_EVENT_Init()
		{
			// Six resource slots are allocated before SetEvent(0) is called.
			resEvents_ = new kairo.unity.ui.ResourceManager[6];
			SetEvent(0);
		}
		private void TYPE_CLEARPOINT_Init()
		{
			
			long[][] playPointDetails = apdat_.GetPlayPointDetails();
			valueL1_ = apdat_.GetPlayPoint();
			// The total is stored in the system save, together with a copy of save_.strs[0], and
			// written with SaveSystem. The ServerData singleton also receives it before any
			// display state is reset.
			apdat_.sysSave_.lngs[0] = valueL1_;
			apdat_.sysSave_.strs[0] = apdat_.save_.strs[0];
			apdat_.SaveSystem();
			game.ServerData serverData = game.ServerData.GetInstance();
			serverData.playPoint_ = valueL1_;
			mode_ = 0;
			valueL2_ = 0L;
			qlistL1_ = java.util.JTool.MakeArray<long[][]>(new int[]{playPointDetails.Length, 2});
			for (int i = 0; i < playPointDetails.Length; i++)
			{
				qlistL1_[i][0] = playPointDetails[i][0];
				qlistL1_[i][1] = playPointDetails[i][1];
			}
			// value4_ becomes 1 only when this score beats the stored high score, which is then
			// raised to it.
			value4_ = 0;
			if (apdat_.playPointHighScore_ < valueL1_)
			{
				apdat_.playPointHighScore_ = valueL1_;
				value4_ = 1;
			}
			apdat_.lastPlayPoint_ = valueL1_;
			// Each row of lastPlayPointDetails_ must be at least as long as the matching source
			// row, or Arraycopy throws.
			for (int i = 0; i < qlistL1_.Length; i++)
				java.lang.JSystem.Arraycopy(playPointDetails[i], 0, apdat_.lastPlayPointDetails_[i], 0, playPointDetails[i].Length);
		}
		private void TYPE_SETUP_Init()
		{
			
			data.Character chara = human_.driver_;
			game.Car car = human_.car_;
			// carSetup_ slots 4 and 2 start at the driver's max rapid and slot 0 starts at 30.
			// Slots 12 and 13 both start at the setup bonus for the race map's weather,
			// temperature and time zone.
			carSetup_ = new int[14];
			carSetup_[4] = (int) human_.GetMaxRapid();
			carSetup_[2] = carSetup_[4];
			carSetup_[11] = 0;
			carSetup_[0] = 30;
			data.EntryData entryData = apdat_.entryData_[apdat_.save_.ints[24]];
			data.CircuitData circuit = entryData.GetCircuit(- 1);
			game.map.Map map = apdat_.mapRace_;
			
			carSetup_[12] = carSetup_[13] = apdat_.GetSetupBonus(car, chara, map.weather_, map.temperature_, map.timezone_);
			// Except for entry type 2, slot 12 is scaled by an Easing value between 80 and 120,
			// based on the driver's learning of this circuit, and then divided by 100. For
			// example, a bonus of 50 with an easing result of 120 becomes 60. Slot 13 keeps the
			// unscaled bonus.
			if (entryData.type_ != 2)
				carSetup_[12] = carSetup_[12] * kairo.unity.graph.Graph.Easing(80, 120, 5, chara.circuitLearning_[circuit.id_], 0) / 100;
			int temp = entry_.GetTemperature(- 1);
			int tempLevel = data.EntryData.GetTemperaturesLevel(temp);
			data.SkillData skillSunny = apdat_.skillData_[126];
			data.SkillData skillRain = apdat_.skillData_[TYPE_MATCHRACE_ENTRY];
			data.SkillData skillCold = apdat_.skillData_[TYPE_ENTRY_LIST];
			data.SkillData skillHot = apdat_.skillData_[TYPE_MATCHRACE_REVANGE];
			ary4_ = new java.util.Vector();
			// At temperature level -1 or 1, exactly one {SkillData or null, label, bonus} entry is
			// added. It is the matching skill's own value, a fixed -30 when only the opposite
			// skill is held, or a text label with -20 when neither skill is held. Level 0 adds
			// nothing.
			if (tempLevel == - 1)
			{
				if (chara.GetSkillValue(skillRain, true) > 0)
					ary4_.Add(new object[]{skillRain, skillRain.name_, chara.GetSkillValue(skillRain, true)});
				else if (chara.GetSkillValue(skillSunny, true) > 0)
					ary4_.Add(new object[]{skillSunny, skillSunny.name_, - 30});
				else
					ary4_.Add(new object[]{null, LT("気温が低い"), - 20});
			}
			else if (tempLevel == 1)
			{
				if (chara.GetSkillValue(skillSunny, true) > 0)
					ary4_.Add(new object[]{skillSunny, skillSunny.name_, chara.GetSkillValue(skillSunny, true)});
				else if (chara.GetSkillValue(skillRain, true) > 0)
					ary4_.Add(new object[]{skillRain, skillRain.name_, - 30});
				else
					ary4_.Add(new object[]{null, LT("気温が高い"), - 20});
			}
			
			if (chara.GetSkillValue(skillCold, true) > 0)
			{
				// The skillCold bonus applies only to entry types 1 and 7. The skillHot bonus on
				// the next check applies only in time zone 3.
				if (entry_.type_ == 1 || entry_.type_ == 7)
				{
					ary4_.Add(new object[]{skillCold, skillCold.name_, chara.GetSkillValue(skillCold, true)});
				}
			}
			
			if (chara.GetSkillValue(skillHot, true) > 0 && entry_.GetTimeZone(- 1) == 3)
				ary4_.Add(new object[]{skillHot, skillHot.name_, chara.GetSkillValue(skillHot, true)});
			value4_ = 100;
			// Each bonus is added to both setup slots and to value4_, which starts at 100. For
			// example, a -20 penalty and a +15 skill give 95. Slot 12 and value4_ are then kept at
			// 1 or more; slot 13 is not clamped.
			for (int i = 0; i < ary4_.Size(); i++)
			{
				object[] bns = (object[]) ary4_.ElementAt(i);
				
				carSetup_[12] += (int) bns[2];
				carSetup_[13] += (int) bns[2];
				value4_ += (int) bns[2];
			}
			carSetup_[12] = main.AppData.ClampMin(carSetup_[12], 1);
			value4_ = main.AppData.ClampMin(value4_, 1);
			arg2_ = TYPE_TRAINING;
			page_ = 0;
			
			if (chara.auraLevel_ != - 1)
				value3_ = 1;
			// The status range uses the adjusted slot 12, so this call must come after the bonus
			// loop. list1_ and list5_ are allocated before DecideSetupSpeck, and list1_'s three
			// values are then copied into driveBonus_[1..3].
			qlist1_ = apdat_.GetSetupStatusRange(car, chara, carSetup_[12], apdat_.GetSimulatorPower(entry_, apdat_.GetSimulatorPowers()));
			list1_ = new int[3];
			list5_ = new int[3];
			DecideSetupSpeck();
			qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[]{3, 3});
			main.Util.ArrayInit(qlist2_, - 1);
			qlist3_ = java.util.JTool.MakeArray<int[][]>(new int[]{3, 3});
			main.Util.ArrayInit(qlist3_, 0);
			car.driveBonus_[1] = list1_[0];
			car.driveBonus_[2] = list1_[1];
			car.driveBonus_[3] = list1_[2];
			// baseMaxRapid_ is captured after the drive bonuses are set. The preliminary time for
			// circuit arg1_ is then computed and passed through RevisePreliminaryTime.
			human_.baseMaxRapid_ = human_.GetMaxRapid(false);
			result_ = apdat_.circuitData_[arg1_].GetPreliminary(entry_, 0, car, true, human_);
			result_ = RevisePreliminaryTime(entry_, result_);
			arg2_ = TYPE_TRAINING;
			page_ = 0;
			list4_ = new int[3];
			if (chara.auraLevel_ != - 1)
				value3_ = 1;
			// Event 208 runs with the driver's name only if it has not already been recorded.
			if (!apdat_.CheckAlreadyEvent(208))
				apdat_.ExecEvent(208, LT(chara.name_), null);
			base.SetFrameRate(true);
		}
		private void TYPE_SAVE_Init()
		{
			
			InitDialog(LT("ゲームセーブ中"), string.Empty);
		}
		private void TYPE_CONFIG_Init()
		{
			// CONFIG_NAMES, CONFIG_VALUES, CONFIG_VALUE_REVERSE and CONFIG_VALUE_MAX are parallel
			// arrays indexed by the CONFIG_QUALITY to CONFIG_VIB constants. The two-choice
			// settings have value names; the BGM and SE settings have empty name arrays and a
			// maximum of 6.
			if (kairo.unity.util.Language.English())
			{
				CONFIG_QUALITY = 0;
				CONFIG_BGM = 1;
				CONFIG_SE = 2;
				CONFIG_VIB = 3;
				CONFIG_NAMES = new string[]{LT("画面"), "BGM", LT("効果音"), LT("振動")};
				CONFIG_VALUE_NAMES = new string[][]{new string[]{LT("描画優先"), LT("速度優先")}, new string[0], new string[0], new string[]{LT("有効"), LT("無効")}};
				CONFIG_VALUES = new int[]{393216, 524288, 589824, 1638400};
				CONFIG_VALUE_REVERSE = new bool[]{true, false, false, true};
				CONFIG_VALUE_MAX = new int[]{2, 6, 6, 2};
			}
			else
			{
				CONFIG_QUALITY = 0;
				CONFIG_BGM = 1;
				CONFIG_SE = 2;
				CONFIG_VIB = 3;
				CONFIG_NAMES = new string[]{LT("画面"), "BGM", LT("効果音"), LT("振動")};
				CONFIG_VALUE_NAMES = new string[][]{new string[]{LT("描画優先"), LT("速度優先")}, new string[0], new string[0], new string[]{LT("有効"), LT("無効")}};
				CONFIG_VALUES = new int[]{393216, 524288, 589824, 1638400};
				CONFIG_VALUE_REVERSE = new bool[]{true, false, false, true};
				CONFIG_VALUE_MAX = new int[]{2, 6, 6, 2};
			}
			value1_ = apdat_.save_.ints[9];
			value2_ = apdat_.save_.ints[15];
		}
		private void  TYPE_ANALYSIS_Init()
		{
			resEvents_ = new kairo.unity.ui.ResourceManager[6];
			eventIds_ = new int[]{2};
			SetEvent(0);
			value1_ = car_.GetResearchFromAnalyze(group_);
			// value1_ is kept at a minimum of 1.
			if (value1_ <= 0)
				value1_ = 1;
			int num = car_.GetGroup();
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < apdat_.groups_.Length; i++)
			{
				game.Group group = apdat_.groups_[i];
				if (group.driver_ != - 1)
					vec.AddElement(new java.lang.JInteger(group.driver_));
				for (int j = 0; j < group.mechanic_.Size(); j++)
					vec.AddElement(group.mechanic_.ElementAt(j));
			}
			list1_ = apdat_.IntegerVectorToIntAry(vec);
			// Bubble sort in descending order of status 4. Members of the car's own group get
			// 100000 added, so they come first as long as their status stays below 100000. For
			// example, an own-group member with 40 (100040) ranks ahead of another member with 90.
			for (int i = 0; i < list1_.Length - 1; i++)
			{
				for (int j = list1_.Length - 1; j > i; j--)
				{
					data.Character chara_0 = apdat_.characters_[list1_[j - 1]];
					data.Character chara_1 = apdat_.characters_[list1_[j]];
					
					int v1 = chara_0.GetStatus(4);
					if (num == chara_0.GetGroup())
						v1 += 100000;
					int v2 = chara_1.GetStatus(4);
					if (num == chara_1.GetGroup())
						v2 += 100000;
					if (v1 < v2)
					{
						
						int num2 = list1_[j];
						list1_[j] = list1_[j - 1];
						list1_[j - 1] = num2;
					}
				}
			}
			
			// The kit is a new CarKit built from car_ and carries car_'s name as realName_.
			kit_ = new game.CarKit(car_);
			kit_.realName_ = car_.name_;
		}
		private void  TYPE_ENTRY_RACE_Init()
		{
			list2_ = new int[apdat_.entryData_.Length];
			// When list1_ already exists, its -1/-2 rows are removed (match rows, -100 and below, stay) and page_ moves to the
			// new position of the entry shown before. num must be read before list1_ is replaced.
			if (list1_ != null)
			{
				int num = list1_[page_];
				System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
				for (int i = 0; i < list1_.Length; i++)
				{
					if (list1_[i] >= 0 || list1_[i] <= -100)
						list.Add(list1_[i]);
				}

				list1_ = list.ToArray();
				for (int i = 0; i < list1_.Length; i++)
				{
					if (list1_[i] == num)
						page_ = i;
				}
			}
			// Every listed entry's nextCircuit_ is reset to 0.
			for (int i = 0; i < list1_.Length; i++)
			{
				if (list1_[i] >= 0)
					apdat_.entryData_[list1_[i]].nextCircuit_ = 0;
			}
			// A grand prix entry builds a swipe box sized to the current entry's circuit count,
			// with selection disabled, and an empty row of circuit images.
			if (type_ == TYPE_ENTRY_GRANDPRIX)
			{
				
				int num = list1_[page_];
				data.EntryData entryData = apdat_.entryData_[num];
				swipeBox_ = new game.ui.SwipeBox();
				swipeBox_.Init(30, TYPE_OFFER, entryData.circuits_.Length, 10, true);
				swipeBox_.SelectEnable = false;
				imgCircuits_ = new kairo.unity.ui.Image[1][];
				
				imgCircuits_[0] = new kairo.unity.ui.Image[0];
			}
			if (type_ == TYPE_RIVALRACE_ENTRY)
				value1_ = - 1;
		}
		/// <summary>
		/// Rows are allocated for each contracted sponsor plus one extra row, and every cell of
		/// qlistL1_ starts at -1. valueL1_ sums GetTotalPay over the contracts. cancelLock_ is
		/// cleared on every non-null sponsor, contracted or not.
		/// </summary>
		private void TYPE_SPONSOR_PAY_Init()
		{
			data.SponsorData[] sponsors = apdat_.GetContractSponsors();
			qlistL1_ = java.util.JTool.MakeArray<long[][]>(new int[]{sponsors.Length + 1, 3});
			for (int i = 0; i < qlistL1_.Length; i++)
			{
				for (int j = 0; j < qlistL1_[i].Length; j++)
					qlistL1_[i][j] = - 1;
			}
			qlist2_ = java.util.JTool.MakeArray<int[][]>(new int[]{sponsors.Length + 1, 3});
			select_ = - 1;
			valueL1_ = 0;
			for (int i = 0; i < sponsors.Length; i++)
				valueL1_ += sponsors[i].GetTotalPay();
			foreach (data.SponsorData sponsor in apdat_.sponsorData_)
			{
				if (sponsor != null)
					sponsor.cancelLock_ = false;
			}
		}
		/// <summary>
		/// Lists trainings in state 1, sorted by CompareTrainingPriority. group_ comes from
		/// value1_. page_ becomes chara_'s position among the group's member ids, and keeps its
		/// earlier value if chara_ is not a member. value4_ records chara_'s energy at the start.
		/// </summary>
		private void  TYPE_TRAINING_Init()
		{
			
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < apdat_.trainingData_.Length; i++)
			{
				data.TrainingData trainingData = apdat_.trainingData_[i];
				if (trainingData != null && trainingData.state_ == 1)
					vec.AddElement(new java.lang.JInteger(i));
			}
			
			list1_ = apdat_.IntegerVectorToIntAry(vec);
			kairo.unity.util.ArrayUtil.Sort<int>(list1_, CompareTrainingPriority, null);
			group_ = apdat_.groups_[value1_];
			data.Character[] mems = group_.GetMembers();
			list3_ = new int[mems.Length];
			for (int i = 0; i < mems.Length; i++)
				list3_[i] = mems[i].id_;
			for (int i = 0; i < list3_.Length; i++)
			{
				if (chara_.id_ == list3_[i])
					page_ = i;
			}
			value4_ = chara_.energy_;
		}
		private void  TYPE_TUNE_MACHINE_LIST_Init()
		{
			
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < apdat_.carData_.Length; i++)
			{
				if (apdat_.carData_[i].tunePossible_)
					vec.AddElement(new java.lang.JInteger(i));
			}
			list1_ = apdat_.IntegerVectorToIntAry(vec);
			// Sorts ascending by negated rank, which puts higher-ranked cars first. Swaps happen
			// only on a strict >, so cars of equal rank keep their list order.
			for (int i = 0; i < list1_.Length - 1; i++)
			{
				for (int j = list1_.Length - 1; j > i; j--)
				{
					int v1 = - apdat_.carData_[list1_[j - 1]].GetRank();
					int v2 = - apdat_.carData_[list1_[j]].GetRank();
					
					if (v1 > v2)
					{
						
						int num = list1_[j];
						list1_[j] = list1_[j - 1];
						list1_[j - 1] = num;
					}
				}
			}
			
			apdat_.ClearTouchGuide(20);
		}
		private void  TYPE_TUNE_PARTS_LIST_Init()
		{
			
			java.util.Vector vec = new java.util.Vector();
			for (int i = 0; i < apdat_.partsData_.Length; i++)
			{
				if (apdat_.partsData_[i].state_ == 1)
					vec.AddElement(new java.lang.JInteger(i));
			}
			int[] partsList = apdat_.IntegerVectorToIntAry(vec);
			// Sorts ascending by type_ * 1000 - rank, grouping parts by type with higher rank
			// first while ranks stay below 1000. For example, type 2 rank 5 gives 1995 and comes
			// before type 2 rank 3, which gives 1997.
			for (int i = 0; i < partsList.Length - 1; i++)
			{
				for (int j = partsList.Length - 1; j > i; j--)
				{
					
					int v1 = apdat_.partsData_[partsList[j - 1]].type_ * 1000 - apdat_.partsData_[partsList[j - 1]].GetRank(0);
					int v2 = apdat_.partsData_[partsList[j]].type_ * 1000 - apdat_.partsData_[partsList[j]].GetRank(0);
					
					if (v1 > v2)
					{
						
						int num = partsList[j];
						partsList[j] = partsList[j - 1];
						partsList[j - 1] = num;
					}
				}
			}
			
			java.util.Vector list2 = new java.util.Vector();
			java.util.Vector list3 = new java.util.Vector();
			for (int i = 0; i < apdat_.partsTypeData_.Length; i++)
			{
				vec = new java.util.Vector();
				for (int j = 0; j < partsList.Length; j++)
				{
					data.PartsData partsData_0 = apdat_.partsData_[partsList[j]];
					if (partsData_0.type_ == i)
						vec.AddElement(new java.lang.JInteger(partsList[j]));
				}
				if (vec.Size() > 0)
				{
					list3.AddElement(new java.lang.JInteger(i));
					list2.AddElement(apdat_.IntegerVectorToIntAry(vec));
				}
			}
			
			// Index 0 of qlist1_ and list1_ (list1_[0] = -1) is an all-types tab that joins every
			// type's rows in order. Indices 1 onward hold one part type each, and types with no
			// parts get no tab. list3_ and list4_ have one slot per tab.
			qlist1_ = new int[list2.Size() + 1][];
			list1_ = new int[list2.Size() + 1];
			list1_[0] = - 1;
			for (int i = 0; i < list2.Size(); i++)
			{
				list1_[i + 1] = ((java.lang.JInteger) list3.ElementAt(i)).IntValue();
				qlist1_[i + 1] = (int[]) list2.ElementAt(i);
			}
			
			vec = new java.util.Vector();
			for (int i = 1; i < qlist1_.Length; i++)
			{
				for (int j = 0; j < qlist1_[i].Length; j++)
					vec.AddElement(new java.lang.JInteger(qlist1_[i][j]));
			}
			
			qlist1_[0] = apdat_.IntegerVectorToIntAry(vec);
			list3_ = new int[list2.Size() + 1];
			list4_ = new int[list2.Size() + 1];
		}
		private void  TYPE_SYSTEM_MENU_Init()
		{
			AddMenu(1, 1);
			AddMenu(2, 1);
			AddMenu(3, 1);
			AddMenu(30, 1);
			AddMenu(34, 1);
			// Menu 33 is added only when Config.PTW is set.
			if (kairo.common.cfg.Config.PTW)
			{
				AddMenu(33, 1);
			}
			AddMenu(5, 1);
		}
		private void  TYPE_MEMBER_MENU_Init()
		{
			// Menu 20 is added with 0 when there is only one group, and with 1 otherwise.
			AddMenu(20, apdat_.groups_.Length <= 1?0:1);
		}
		private void  TYPE_GRANDPRIX_MENU_Init()
		{
			AddMenu(14, 1);
			AddMenu(15, 1);
		}
		private void  TYPE_OFFICE_MENU_Init()
		{
			AddMenu(19, 1);
			AddMenu(29, 1);
			AddMenu(22, 1);
			AddMenu(28, 1);
			AddMenu(31, 1);
			AddMenu(4, 1);
		}
		private void  TYPE_RACE_MENU_Init()
		{
			menus_ = null;
			AddMenu(2, 1);
			AddMenu(3, 1);
			AddMenu(21, 1);
			if (cfg.MyConfig.RACESKIP_ENABLE)
			{
				
				int index = 32;
				int num;
				// The race-skip menu 32 is added with 1 only when entry_.highRank_ is 0.
				if (entry_.highRank_ == 0)
				{
					num = 1;
				}
				else
				{
					num = 0;
				}
				AddMenu(index, num);
			}
		}
		private void  TYPE_MAIN_MENU_Init()
		{
			menus_ = null;
			bool flag = true;
			AddMenu(26, 1);
			AddMenu(16, flag?1:0);
			if (apdat_.Check(8))
			{
				AddMenu(10, 1);
			}
			AddMenu(11, 1);
			AddMenu(0, 1);
			value1_ = 0;
		}
		/// <summary>
		/// Any running worker is interrupted and waited for before the thread fields are reset, so
		/// only one worker exists at a time. thState_ 1 and the cleared flags are set before Start,
		/// so the new thread begins with them.
		/// </summary>
		public void  ThreadStart(int thMode, System.Object arg = null)
		{
			SetSoftLabel(0, 0);
			ThreadInterrupt();
			apdat_.CheckStatus();
			thExp_ = null;
			thArgument_ = arg;
			thMode_ = thMode;
			thState_ = 1;
			thInterrupt_ = false;
			th_ = new java.lang.JThread(this);
			th_.Start();
		}
		
		/// <summary>
		/// Interrupts th_ and returns only once th_ has become null, polling every 100 ms and
		/// blocking the caller meanwhile. Exceptions from Interrupt and Sleep are ignored.
		/// </summary>
		public void  ThreadInterrupt()
		{
			try
			{
				if (th_ != null)
					th_.Interrupt();
			}
			catch (System.Exception e)
			{
			}
			while (th_ != null)
			{
				try
				{
					java.lang.JThread.Sleep(100L);
				}
				catch (System.Exception e)
				{
				}
			}
		}
	}
}
