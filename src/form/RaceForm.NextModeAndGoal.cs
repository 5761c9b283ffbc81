/*
 * Runs the race form's finish and results flow. Goal settles every racer's final rank, time,
 * points and prize, writes the race into the entry's record, and fills modeStack_ with a queue of
 * result modes. NextMode then takes those modes off the front one at a time and runs each mode's
 * one-off setup, such as placing racers on the grid, sharing out audience publicity, ranking
 * teams, handing out experience or returning to the game form. racerInfo_ and teamInfo_ are shared
 * integer rows: Goal fills their columns and the result modes read them later, so Goal must run
 * first. The remaining members clamp the camera position and zoom, draw race queen sprites and
 * handle the touch values for the focused player and the selected menu.
 */
using System;
using System.Collections.Generic;
using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using game.map;
using java.lang;
using java.util;
namespace form {
public partial class RaceForm : MyFormBase {
/// <summary>
/// Removes the front entry of modeStack_, so the vector works as a first-in first-out queue. It
/// makes that entry the current mode, resets modeFrame_ and runs the mode's setup once. On an empty
/// queue it returns and mode_ stays as it was. Modes that only hand off to a state (signal,
/// ceremony, championship ceremony) set mode_ to -1 afterwards.
/// </summary>
public void NextMode() {
	if (modeStack_.Size() == 0) {
		return;
	}
	this.mode_ = ((JInteger) modeStack_.FirstElement()).IntValue();
	this.modeFrame_ = 0;
	modeStack_.RemoveElementAt(0);
	// In state 0, entering mode 3 plays sound effect 8 offset by the entry's ceremony value.
	if (this.mode_ == 3 && this.state_ == 0) {
		PlaySe(8 + this.entry_.GetCeremony());
	}
	if (this.mode_ == MODE_SIGNAL) {
		this.ChangeState(1);
		this.mode_ = -1;
	}
	// Mode 12 lines racers up in prelimRacers_ order: the n-th row goes to grid n with rank n, and
	// column 2 of the row is its index into allHumans_.
	if (this.mode_ == 12) {
		for (int index = 0; index < prelimRacers_.Size(); index++) {
			int[] tmp = (int[]) prelimRacers_.ElementAt(index);
			game.Human human = (game.Human) apdat_.allHumans_.ElementAt(tmp[2]);
			human.grid_ = index;
			int[] grid = apdat_.mapRace_.grids_[human.grid_];
			int[] center = apdat_.GetCellCenter(grid[0], grid[1]);
			int dir = apdat_.mapRace_.courseDirection_;
			// dir * 2 picks one of the four course directions from the eight-entry vector table.
			// Subtracting 80 times that vector puts the car 80 units behind its grid cell's
			// centre, against the direction of travel, and rotate_ turns it the same way in
			// 90-degree steps.
			float[] vector = main.AppData.ROTATE8VECTOR[dir * 2];
			human.SetPosition(center[0] - vector[0] * 80.0f, center[1] - vector[1] * 80.0f, dir);
			human.rotate_ = dir * 90;
			human.rank_ = index;
			human.ChangeState(0);
		}
		// Focus goes to the player with the lowest grid number.
		int min = int.MaxValue;
		for (int index = 0; index < players_.Length; index++) {
			if (players_[index].grid_ < min) {
				min = players_[index].grid_;
				focusIndex_ = index;
			}
		}
		// With two players and barState_ at 2, when the bar's move direction matches the newly
		// focused player, barState_ resets to 0 and the direction flips.
		if (1 < players_.Length && this.barState_ == 2) {
			if ((focusIndex_ == 0 && this.barMoveDir_ == 0) || (focusIndex_ == 1 && this.barMoveDir_ == 1)) {
				this.barState_ = 0;
				this.barMoveDir_ = (this.barMoveDir_ == 1 ? 0 : 1);
			}
		}
	}
	if (this.mode_ == MODE_CELEMONY) {
		this.ChangeState(4);
		this.mode_ = -1;
	}
	if (this.mode_ == MODE_WCHAMPCELEMONY) {
		// The standing value in temas_[0] is read before ChampionshipCelemony runs, then passed to
		// event 161 along with the entry name and circuit count.
		int t = entry_.record_.temas_[0][1];
		ChampionshipCelemony();
		apdat_.save_.ints[8] = entry_.GetPresident();
		apdat_.ExecEvent(161, LT(entry_.GetName(false, -1)) + "\t" + entry_.circuits_.Length + "\t" + t);
		this.mode_ = -1;
	}
// 観客動員の決定　プレイヤー人数
	if (this.mode_ == 10) {
		publicity_ = new int[this.audiences_.Size()];
		// min becomes the best rank any player reached, so 0 means a player won this race.
		int min = -1;
		for (int index = 0; index < players_.Length; index++) {
			if (min == -1 || players_[index].rank_ < min) {
				min = players_[index].rank_;
			}
		}
		int[] fanPoint = new int[players_.Length];
		for (int index = 0; index < players_.Length; index++) {
			game.Human human = players_[index];
			// Each player's share is a fortieth of the crowd, weighted by attention:
			// audienceTotal_ 4000 and attention_ 40 give 100 * (50 + 20) / 100 = 70.
			fanPoint[index] = this.audienceMan_.audienceTotal_ / 40;
			fanPoint[index] = fanPoint[index] * (50 + human.attention_ / 2) / 100;
		}
		// sortKey is the same array as fanPoint, so the sort reorders fanPoint itself. The value
		// that sorts first counts in full and every other value at 30 percent: 70 first and 50
		// second give 70 + 15 = 85.
		int[] sortKey = fanPoint;
		if (sj == null) {
			sj = new kairo.unity.util.ArrayUtil.CompareMethod<int>(sm);
		}
		kairo.unity.util.ArrayUtil.Sort(sortKey, sj);
		this.fanPoints_ = 0;
		for (int index = 0; index < fanPoint.Length; index++) {
			if (index == 0) {
				this.fanPoints_ += fanPoint[index];
			} else {
				this.fanPoints_ += fanPoint[index] * 30 / 100;
			}
		}
		List<int> supporterList = new List<int>();
		for (int index = 0; index < this.audiences_.Size(); index++) {
			// Values under 1000 index characters_. Values of 1000 and above name a sponsor by the
			// value modulo 1000, and their positions are kept in supporterList.
			int tmp = ((JInteger) this.audiences_.ElementAt(index)).IntValue();
			int publicity = 0;
			if (tmp < 1000) {
				data.Character character = apdat_.characters_[tmp];
				int hope = (int) character.GetHope();
				// positive grows faster than hope itself: hope 30 gives 20 + 3 = 23, and 85 fan
				// points then give (int)(85 * 2.5 / 23) = 9. The result is never below 1.
				float positive = hope / 1.5f + (hope * hope) / 300.0f;
				publicity = main.AppData.ClampMin((int) (this.fanPoints_ * 2.5f / positive), 1);
			} else {
				data.SponsorData sponsor = apdat_.sponsorData_[tmp % 1000];
				int hope = sponsor.GetHope();
				supporterList.Add(index);
				// A sponsor starts from the full fan points and gains the gate's percentage when
				// its publicity building is a linked gate. It is then multiplied by 10 rather than
				// 2.5 before dividing by positive.
				publicity = this.fanPoints_;
				Building gate = sponsor.GetPublicity();
				if (gate != null && gate.linkedGate_) {
					int per = gate.GetValue(true);
					publicity += publicity * per / 100;
				}
				float positive = hope / 1.5f + (hope * hope) / 300.0f;
				publicity = main.AppData.ClampMin((int) (publicity * 10 / positive), 1);
			}
			int cap = publicity;
			// For characters with flag 1024, cap goes through ClampMin against the room left in
			// the fan gauge. In types 1 and 7 this happens only at the last circuit, when some
			// team row has id 0 and post-race standing index 0 in column 7. In other types it
			// happens when a player won this race.
			if (tmp < 1000 && apdat_.characters_[tmp].Check(1024)) {
				data.Character character = apdat_.characters_[tmp];
				if (entry_.type_ == 1 || entry_.type_ == 7) {
					if (entry_.nextCircuit_ == entry_.circuits_.Length - 1) {
						for (int i = 0; i < teamInfo_.Length; i++) {
							if (teamInfo_[i][0] == 0 && teamInfo_[i][7] == 0) {
								cap = main.AppData.ClampMin(cap, character.GetFanGaugeMax() - character.fanGauge_);
								break;
							}
						}
					}
				} else if (min == 0) {
					cap = main.AppData.ClampMin(cap, character.GetFanGaugeMax() - character.fanGauge_);
				}
			}
			publicity_[index] = cap;
		}
		// Publicity given to sponsors is added to saved counter 49.
		for (int index = 0; index < supporterList.Count; index++) {
			apdat_.save_.ints[49] += publicity_[supporterList[index]];
		}
	}
	// Mode 8 bubble-sorts teamInfo_ by column 5, the team's standing index from before this race
	// as set by Goal, and copies the rows into resultTeams_ in that order. Equal keys keep their
	// order.
	if (this.mode_ == 8) {
		this.resultTeams_ = new Vector();
		for (int index = 0; index < this.teamInfo_.Length - 1; index++) {
			for (int index2 = this.teamInfo_.Length - 1; index2 > index; index2--) {
				if (this.teamInfo_[index2 - 1][5] > this.teamInfo_[index2][5]) {
					int[] arr = this.teamInfo_[index2];
					this.teamInfo_[index2] = this.teamInfo_[index2 - 1];
					this.teamInfo_[index2 - 1] = arr;
				}
			}
		}
		for (int index = 0; index < this.teamInfo_.Length; index++) {
			this.resultTeams_.AddElement(this.teamInfo_[index]);
		}
	}
	if (this.mode_ == 16) {
		// For one-off types and rounds before the last, winnerTeamTemaId is the best rank among
		// team-0 racers. At a series' last round it is the last standings index whose team id is
		// 0.
		int winnerTeamTemaId = int.MaxValue;
		if (entry_.type_ == 0 || entry_.type_ == 3 || entry_.type_ == 5 || entry_.type_ == 2 || entry_.nextCircuit_ + 1 < entry_.circuits_.Length) {
			for (int index = 0; index < this.racerInfo_.Length; index++) {
				if (this.racerInfo_[index][0] != 0) {
					continue;
				}
				if (this.racerInfo_[index][6] < winnerTeamTemaId) {
					winnerTeamTemaId = this.racerInfo_[index][6];
				}
			}
		} else {
			for (int index = 0; index < entry_.record_.temas_.Length; index++) {
				if (entry_.record_.temas_[index][0] == 0) {
					winnerTeamTemaId = index;
				}
			}
		}
		// Only team-0 racers who finished update the best times. The circuit uses -1 and the entry
		// uses 0 to mean no time yet.
		for (int index = 0; index < this.racerInfo_.Length; index++) {
			int[] ai = this.racerInfo_[index];
			if (ai[0] != 0) {
				continue;
			}
			if (ai[5] == int.MaxValue) {
				continue;
			}
			if (this.circuit_.bestTime_ == -1 || this.circuit_.bestTime_ > ai[5]) {
				this.circuit_.bestTime_ = ai[5];
			}
			if (this.entry_.bestTime_ == 0 || this.entry_.bestTime_ > ai[5]) {
				this.entry_.bestTime_ = ai[5];
			}
		}
		apdat_.save_.ints[MODE_SCENE_CHANGE] = winnerTeamTemaId;
		// The prize report (event 164 for two players, 163 for one) shows 1-based ranks and the
		// summed prize, and it runs only for types 0, 3 and 5 or for rounds before the last.
		if (entry_.type_ == 0 || entry_.type_ == 3 || entry_.type_ == 5 || entry_.nextCircuit_ + 1 < entry_.circuits_.Length) {
			int win = 0;
			for (int index = 0; index < players_.Length; index++) {
				win += entry_.GetPrize(entry_.nextCircuit_, players_[index].rank_, players_[index]);
			}
			if (players_.Length >= 2) {
				apdat_.ExecEvent(164, (players_[0].rank_ + 1) + "\t" + (players_[1].rank_ + 1) + "\t" + YEN(win));
			} else {
				apdat_.ExecEvent(163, (players_[0].rank_ + 1) + "\t" + YEN(win));
			}
		}
	}
	// Leaving the race resets groups whose mecWork_ is 3, saves the game, and shows the game form
	// with backRace_ set.
	if (this.mode_ == MODE_SCENE_CHANGE) {
		for (int index = 0; index < apdat_.groups_.Length; index++) {
			if (apdat_.groups_[index].mecWork_ == 3) {
				apdat_.groups_[index].ResetWork(true);
			}
		}
		apdat_.SaveGame();
		apdat_.frmGame_.backRace_ = true;
		formMan_.ChangeCurrentForm(apdat_.frmGame_, true);
	}
	// Mode 11 fills expList_ and experience_ in parallel, one entry per rewarded character, with
	// lvupList_ and levelupFrame_ sized to match.
	if (this.mode_ == 11) {
		int expTotal = this.entry_.GetExperience();
		this.expAnalyzer_ = null;
		this.expAnalyzeFrame_ = 0;
		this.expAnalyzeMode_ = 0;
		// When saved value 50 is 2 or more, skill trigger 115 is checked across every player's
		// group members. If it yields an analyzer, expAnalyzeMode_ becomes 1 and every reward
		// below is tripled.
		if (apdat_.save_.ints[50] >= 2) {
			List<data.Character> idAnalyzer = new List<data.Character>();
			for (int index = 0; index < players_.Length; index++) {
				game.Group group = players_[index].group_;
				foreach (data.Character character in group.GetMembers()) {
					idAnalyzer.Add(character);
				}
			}
			this.expAnalyzer_ = apdat_.SetPutSkillTrigger(null, idAnalyzer.ToArray(), new int[]{115});
			if (this.expAnalyzer_ != null) {
				this.expAnalyzeMode_ = 1;
			}
		}
		this.expList_ = new Vector();
		List<int> work55 = new List<int>();
		for (int index4 = 0; index4 < players_.Length; index4++) {
			game.Group group = players_[index4].group_;
			int bonus = data.EntryData.GetRankExpRatio(players_[index4].rank_);
			List<data.Character> members = new List<data.Character>();
			members.Add(players_[index4].driver_);
			List<data.Character> memberTmp = new List<data.Character>();
			for (int index2 = 0; index2 < group.mechanic_.Size(); index2++) {
				int t = ((JInteger) group.mechanic_.ElementAt(index2)).IntValue();
				memberTmp.Add(apdat_.characters_[t]);
			}
			int count = 1;
			// The driver is always rewarded, and skill 132 decides how many mechanics are picked
			// at random. Each full 100 adds one and the remainder is a percent chance of one more,
			// so 150 gives 2 plus a 50 percent chance of a third. The number picked is capped at
			// the group's mechanic count.
			int absent = players_[index4].driver_.GetSkillValue(apdat_.skillData_[132]);
			count += absent / 100;
			if (main.Util.Random(100) < (absent % 100)) {
				count += 1;
			}
			while (0 < count && 0 < memberTmp.Count) {
				int pos = main.Util.Random(memberTmp.Count);
				members.Add(memberTmp[pos]);
				memberTmp.RemoveAt(pos);
				count--;
			}
			for (int index2 = 0; index2 < members.Count; index2++) {
				data.Character member = members[index2];
				int exp = 0;
				if (index2 == 0) {
					exp = players_[index4].acquireExpTotal_;
				} else {
					// Adding 0.01 before truncation keeps a value like 2.9999 from becoming 2.
					exp = (int) (players_[index4].GetAcquireExpFromValue(players_[index4].acquireExpValue_, member) + 0.01f);
				}
				if (this.expAnalyzer_ != null) {
					exp *= 3;
				}
				// After any tripling, every reward is at least 1.
				exp = main.AppData.ClampMin(exp, 1);
				work55.Add(exp);
				this.expList_.AddElement(new int[]{0, member.id_});
			}
		}
		this.experience_ = work55.ToArray();
		this.lvupList_ = new int[this.experience_.Length];
		this.levelupFrame_ = new int[this.experience_.Length];
	}
}
/// <summary>
/// Team-0 racers still running are finished off, and those who retire or are destroyed move to last
/// place. The top team-0 human is credited with a win and retry visibility is decided. The method
/// then rebuilds modeStack_ and calls NextMode, settles racerInfo_ times, points and prizes, and
/// sorts by rank. Finally it writes a RaceRecord, stores before and after standings in teamInfo_
/// and queues the closing modes, which play after the earlier ones because the queue is read from
/// the front.
/// </summary>
public void Goal(bool retire = false) {
	if (this.signalMode_ != -1) {
		this.signalMode_ = -1;
	}
	for (int index = 0; index < players_.Length; index++) {
		data.Character driver = players_[index].driver_;
		if (driver.useAuraType_ == 3) {
			driver.useAuraType_ = -1;
		}
	}
	for (int index2 = 0; index2 < this.racerInfo_.Length; index2++) {
		int[] ai = this.racerInfo_[index2];
		game.Human human = (game.Human) apdat_.allHumans_.ElementAt(ai[2]);
		if (human.team_ != 0 || human.goal_) {
			continue;
		}
		// A racer who is out of the race drops to the last rank, and everyone in humans_[1] ranked
		// behind it moves up one. Its goal and goal-camera positions freeze where it stands.
		if (retire || human.destroy_) {
			for (int index = 0; index < apdat_.humans_[1].Size(); index++) {
				game.Human tmp = (game.Human) apdat_.humans_[1].ElementAt(index);
				if (human.rank_ < tmp.rank_) {
					tmp.rank_--;
				}
			}
			human.rank_ = this.racerInfo_.Length - 1;
			human.goalX_ = human.goalCamX_ = human.x_;
			human.goalY_ = human.goalCamY_ = human.y_;
		}
	}
	// topHuman is the best-ranked team-0 human in humans_[1], or null if there is none. Only rank
	// 0 counts as a win.
	game.Human topHuman = null;
	for (int index = 0; index < apdat_.humans_[1].Size(); index++) {
		game.Human tmp = (game.Human) apdat_.humans_[1].ElementAt(index);
		if (tmp.team_ != 0) {
			continue;
		}
		if (topHuman == null || tmp.rank_ < topHuman.rank_) {
			topHuman = tmp;
		}
	}
	if (topHuman != null && topHuman.rank_ == 0) {
		topHuman.driver_.entryWin_++;
		apdat_.save_.ints[51]++;
	}
	// Event 259 runs once, the first time two players finish a race.
	if (1 < players_.Length && !apdat_.CheckAlreadyEvent(259)) {
		apdat_.ExecEvent(259, null);
	}
	for (int index = 0; index < players_.Length; index++) {
		game.Human human = players_[index];
		if (human != null) {
			human.GetDriver().circuitLearning_[this.circuit_.id_]++;
		}
	}
	// For a license run, retry shows when any player has no time or is slower than passTime_.
	// Otherwise it shows when a single player is not first, or when two players' ranks do not add
	// up to 1.
	if (entry_.type_ == 4) {
		data.LicenseData license = entry_.GetLicense();
		for (int index = 0; index < players_.Length; index++) {
			int goalTime = players_[index].goalTime_;
			if (goalTime == -1 || goalTime == int.MaxValue || players_[index].goalTime_ > license.passTime_) {
				this.showRetryButton_ = true;
			}
		}
	} else {
		if (this.players_.Length == 1) {
			if (this.players_[0].rank_ != 0) {
				this.showRetryButton_ = true;
			}
		} else if (this.players_.Length == 2) {
			if (this.players_[0].rank_ + this.players_[1].rank_ != 1) {
				this.showRetryButton_ = true;
			}
		}
	}
	this.ChangeState(3);
	// The queue starts with MODE_WAIT, which the NextMode call below takes at once. Mode 7 is
	// added only with prize money, 8 and 9 only for types 1 and 7, and 10 only with an audience.
	modeStack_ = new Vector();
	modeStack_.AddElement(new JInteger(MODE_WAIT));
	if (entry_.type_ == 4) {
		modeStack_.AddElement(new JInteger(3));
		modeStack_.AddElement(new JInteger(6));
		modeStack_.AddElement(new JInteger(MODE_RESULT_LICENSE));
	} else {
		modeStack_.AddElement(new JInteger(3));
		modeStack_.AddElement(new JInteger(6));
		if (entry_.prizeMoney_ > 0) {
			modeStack_.AddElement(new JInteger(7));
		}
		if (entry_.type_ == 1 || entry_.type_ == 7) {
			modeStack_.AddElement(new JInteger(8));
			modeStack_.AddElement(new JInteger(9));
		}
		modeStack_.AddElement(new JInteger(11));
		if (this.audiences_.Size() > 0) {
			modeStack_.AddElement(new JInteger(10));
		}
	}
	this.NextMode();
	this.resultRacers_ = new Vector();
	this.resultTeams_ = new Vector();
	// Column 6 gets the final rank. A racer who has not finished gets int.MaxValue if destroyed or
	// retired. One who never reached the start line, or covered under a third of the total
	// distance, gets column 3 times the lap count. Anyone else gets their lap times so far, scaled
	// by total distance over distance covered: 121000 with a ratio of 3 gives 363000.
	for (int index3 = 0; index3 < this.racerInfo_.Length; index3++) {
		int[] ai = this.racerInfo_[index3];
		game.Human human = (game.Human) apdat_.allHumans_.ElementAt(ai[2]);
		ai[6] = human.rank_;
		if (!human.goal_) {
			if (human.destroy_ || (retire && human.team_ == 0)) {
				human.goalTime_ = int.MaxValue;
			} else if (!human.startLine_) {
				human.goalTime_ = ai[3] * human.lapTime_.Length;
			} else if (human.movingTotalPosition_ < apdat_.mapRace_.totalDistance_ / 3.0f) {
				human.goalTime_ = ai[3] * human.lapTime_.Length;
			} else {
				human.goalTime_ = 0;
				for (int i = 0; i <= human.thisLap_; i++) {
					human.goalTime_ += (int) human.lapTime_[i];
				}
				float rate = human.GetTotalLapsDistance() / human.movingTotalPosition_;
				human.goalTime_ = (int) (human.goalTime_ * rate);
			}
			human.goal_ = true;
		}
		ai[5] = human.goalTime_;
		// Points are 0 for a retirement and GetPoint of the rank otherwise. Column 8 holds the
		// prize for this round.
		if (human.goalTime_ == int.MaxValue) {//リタイアは 0
			ai[7] = 0;
		} else {
			ai[7] = this.entry_.GetPoint(human.rank_);
		}
		ai[8] = this.entry_.GetPrize(this.entry_.nextCircuit_, human.rank_, human);
	}
	// Stable bubble sort of racerInfo_ by rank, ascending.
	for (int index = 0; index < this.racerInfo_.Length - 1; index++) {
		for (int index2 = this.racerInfo_.Length - 1; index2 > index; index2--) {
			if (this.racerInfo_[index2 - 1][6] > this.racerInfo_[index2][6]) {
				int[] arr = this.racerInfo_[index2];
				this.racerInfo_[index2] = this.racerInfo_[index2 - 1];
				this.racerInfo_[index2 - 1] = arr;
			}
		}
	}
	// Times are forced to rise with rank: a racer faster than the one ahead is set 50 behind it,
	// so 120000 followed by 119980 becomes 120000 and 120050. The human's goalTime_ gets the same
	// change.
	for (int index = 1; index < this.racerInfo_.Length; index++) {
		int[] ai = this.racerInfo_[index - 1];
		int[] ai2 = this.racerInfo_[index];
		if (ai[5] > ai2[5]) {
			game.Human human = (game.Human) apdat_.allHumans_.ElementAt(ai2[2]);
			ai2[5] = ai[5] + 50;
			human.goalTime_ = ai2[5];
		}
	}

	// Finishers whose times fall in the same block of 10 are split by adding 10 to the later one:
	// 120003 and 120007 both give 12000, so the second becomes 120017. Retirements are skipped.
	for (int index = 0; index < this.racerInfo_.Length; index++) {
		int[] ai = this.racerInfo_[index];
		if (ai[5] == int.MaxValue) {
			continue;
		}
		int tenTime = ai[5] / 10;
		for (int index2 = index + 1; index2 < this.racerInfo_.Length; index2++) {
			if (this.racerInfo_[index2][5] == int.MaxValue) {
				continue;
			}
			if (tenTime == this.racerInfo_[index2][5] / 10) {
				game.Human human = (game.Human) apdat_.allHumans_.ElementAt(this.racerInfo_[index2][2]);
				human.goalTime_ += 10;
				this.racerInfo_[index2][5] += 10;
			}
		}
	}
// Record result
	record.RaceRecord result = new record.RaceRecord();
	// Each record racer row holds team id, column 1 and final time, in rank order.
	result.racers_ = JTool.MakeArray<int[][]>(new int[]{this.racerInfo_.Length, 3});
	for (int index = 0; index < result.racers_.Length; index++) {
		int[] ai = this.racerInfo_[index];
		int[] ai2 = result.racers_[index];
		ai2[1] = ai[1];
		ai2[0] = ai[0];
		ai2[2] = ai[5];
	}
	// Each record team row holds the team id, the points of its best-placed racer and that racer's
	// index in racerInfo_. If that racer retired, the row keeps 0 points and index -1. The rows
	// are then sorted by points, highest first.
	result.teams_ = JTool.MakeArray<int[][]>(new int[]{this.teamInfo_.Length, 3});
	for (int index = 0; index < result.teams_.Length; index++) {
		int[] ai = this.teamInfo_[index];
		int[] ai2 = result.teams_[index];
		ai2[0] = ai[0];
		ai2[2] = -1;
		ai2[1] = 0;
		for (int index2 = 0; index2 < this.racerInfo_.Length; index2++) {
			if (this.racerInfo_[index2][0] == ai2[0]) {
				if (this.racerInfo_[index2][5] == int.MaxValue) {
					break;
				}
				ai2[2] = index2;
				ai2[1] = this.racerInfo_[index2][7];
				break;
			}
		}
	}
	for (int index = 0; index < result.teams_.Length - 1; index++) {
		for (int index2 = result.teams_.Length - 1; index2 > index; index2--) {
			int[] ai = result.teams_[index2 - 1];
			int[] ai2 = result.teams_[index2];
			if (ai[1] < ai2[1]) {
				result.teams_[index2] = ai;
				result.teams_[index2 - 1] = ai2;
			}
		}
	}
	// Columns 2 and 3 take the best racer's column 1 and points. Columns 4 and 5 take the team's
	// standing value and index from before AddRaceRecord, and columns 6 and 7 take the same values
	// after it.
	for (int index = 0; index < this.teamInfo_.Length; index++) {
		int[] ai = this.teamInfo_[index];
		for (int index2 = 0; index2 < this.racerInfo_.Length; index2++) {
			if (this.racerInfo_[index2][0] != ai[0]) {
				continue;
			}
			ai[3] = this.racerInfo_[index2][7];
			ai[2] = this.racerInfo_[index2][1];
			break;
		}
		for (int index2 = 0; index2 < entry_.record_.temas_.Length; index2++) {
			if (entry_.record_.temas_[index2][0] != ai[0]) {
				continue;
			}
			ai[5] = index2;
			ai[4] = entry_.record_.temas_[index2][1];
			break;
		}
	}
	entry_.record_.AddRaceRecord(result, entry_);
	for (int index = 0; index < this.teamInfo_.Length; index++) {
		int[] ai = this.teamInfo_[index];
		for (int index2 = 0; index2 < entry_.record_.temas_.Length; index2++) {
			if (entry_.record_.temas_[index2][0] != ai[0]) {
				continue;
			}
			ai[7] = index2;
			ai[6] = entry_.record_.temas_[index2][1];
			break;
		}
	}
	// Match, license and rival entries end with their result mode, then mode 16, mode 1 and the
	// scene change. Other entries get the ceremony when the top team-0 racer placed in the first
	// three. Otherwise, at the last round of a type 1 or 7 series where the first standings row
	// with team id 0 is at index 0, they get the championship ceremony. Any remaining case gets
	// mode 16, mode 1 and the scene change.
	if (entry_.type_ == 2) {
		modeStack_.AddElement(new JInteger(MODE_RESULT_MATCH));
		modeStack_.AddElement(new JInteger(16));
		modeStack_.AddElement(new JInteger(1));
		modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
	} else if (entry_.type_ == 4) {
		modeStack_.AddElement(new JInteger(16));
		modeStack_.AddElement(new JInteger(1));
		modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
	} else if (entry_.type_ == 6) {
		modeStack_.AddElement(new JInteger(MODE_RESULT_RIVAL));
		modeStack_.AddElement(new JInteger(16));
		modeStack_.AddElement(new JInteger(1));
		modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
	} else if (topHuman.rank_ <= 2) {
		modeStack_.AddElement(new JInteger(MODE_CELEMONY));
	}else{
		bool wchampCeremony = false;
		if (entry_.type_ == 1 || entry_.type_ == 7) {
			if (entry_.nextCircuit_ == entry_.circuits_.Length - 1) {
				int winner = 0;
				for (int index = 0; index < entry_.record_.temas_.Length; index++) {
					if (entry_.record_.temas_[index][0] == 0) {
						winner = index;
						break;
					}
				}
				if (winner == 0) {
					wchampCeremony = true;
				}
			}
		}
		if (wchampCeremony) {
			modeStack_.AddElement(new JInteger(MODE_WCHAMPCELEMONY));
		} else {
			modeStack_.AddElement(new JInteger(16));
			modeStack_.AddElement(new JInteger(1));
			modeStack_.AddElement(new JInteger(MODE_SCENE_CHANGE));
		}
	}
	for (int index = 0; index < players_.Length; index++) {
		players_[index].driver_.AddRaceRecord(entry_.id_, entry_.nextCircuit_, players_[index].rank_);
	}
	// winners_ holds references to the first rows of racerInfo_, at most three. bestPlayer_ is the
	// index of the first of those rows from team 0, or -1.
	int count = main.AppData.ClampMax(3, this.racerInfo_.Length);
	this.winners_ = new int[count][];
	this.winnersFrame_ = new int[count];
	this.bestPlayer_ = -1;
	for (int index = 0; index < winners_.Length; index++) {
		winners_[index] = this.racerInfo_[index];
		if (this.winners_[index][0] == 0 && this.bestPlayer_ == -1) {
			this.bestPlayer_ = index;
		}
	}
	apdat_.save_.ints[84] = 0;
	// For types 1 and 7 the winner index and best times are computed as in mode 16, stored in
	// saved value 147 and auto-saved. Only the round check decides which branch runs here.
	if (entry_.type_ == 1 || entry_.type_ == 7) {
		int winnerTeamTemaId = int.MaxValue;
		if (entry_.type_ == 0 || entry_.type_ == 3 || entry_.type_ == 5 || entry_.type_ == 2 || entry_.nextCircuit_ + 1 < entry_.circuits_.Length) {
			for (int index = 0; index < this.racerInfo_.Length; index++) {
				if (this.racerInfo_[index][0] != 0) {
					continue;
				}
				if (this.racerInfo_[index][6] < winnerTeamTemaId) {
					winnerTeamTemaId = this.racerInfo_[index][6];
				}
			}
		} else {
			for (int index = 0; index < entry_.record_.temas_.Length; index++) {
				if (entry_.record_.temas_[index][0] == 0) {
					winnerTeamTemaId = index;
				}
			}
		}
		for (int index = 0; index < this.racerInfo_.Length; index++) {
			int[] ai = this.racerInfo_[index];
			if (ai[0] != 0) {
				continue;
			}
			if (ai[5] == int.MaxValue) {
				continue;
			}
			if (this.circuit_.bestTime_ == -1 || this.circuit_.bestTime_ > ai[5]) {
				this.circuit_.bestTime_ = ai[5];
			}
			if (this.entry_.bestTime_ == 0 || this.entry_.bestTime_ > ai[5]) {
				this.entry_.bestTime_ = ai[5];
			}
		}
		apdat_.save_.ints[147] = winnerTeamTemaId;
		apdat_.AutoSave();
	}
}
/// <summary>
/// Returns a shared buffer, so read it before the next call. Once the focused player has finished,
/// the camera targets the start line point, with its Z used as the map's vertical axis.
/// </summary>
public int[] GetCameraPos() {
	game.Human human = players_[focusIndex_];
	if (human.goal_) {
		getCameraPos_tmp[0] = (int) apdat_.mapRace_.startLinePoint_.GetX();
		getCameraPos_tmp[1] = (int) apdat_.mapRace_.startLinePoint_.GetZ();
	} else {
		getCameraPos_tmp[0] = human.drawX_;
		getCameraPos_tmp[1] = human.drawY_;
	}
	return getCameraPos_tmp;
}
/// <summary>
/// Returns the live row of the first team with that id, or null when none matches.
/// </summary>
public int[] GetTeamInfo(int team) {
	for (int index = 0; index < this.teamInfo_.Length; index++) {
		if (this.teamInfo_[index][0] == team) {
			return this.teamInfo_[index];
		}
	}
	return null;
}
/// <summary>
/// Frames are laid out six per direction and two per animation, and the pose toggles every wait
/// frames: dir 2, anim 1 and frame 9 give 12 + 2 + 0 = 14. Sprite columns 8 and 9 set flip bits 1
/// and 2, which are reset after each sprite, and rcType offsets the image index.
/// </summary>
public void DrawRacqueen(Graphics g, int x, int y, int rcType, int anim, int dir, int frame) {
// racequeen x出力
	int wait = 11;
	if (anim == 1) {
		wait = 4;
	}
	frame = dir * 6 + anim * 2 + (frame / wait % 2);
	int[][] sprites = apdat_.resPrize_.seb[4].GetSprites(frame);
	for (int index = 0; index < sprites.Length; index++) {
		int[] spr = sprites[index];
		int flip = spr[8] * 1 + spr[9] * 2;
		if (flip != 0) {
			g.SetFlipMode(flip);
		}
		int img = spr[1] + rcType; 
		g.DrawImage(apdat_.resPrize_.img[img], spr[6] + x, spr[7] + y, spr[2], spr[3], spr[4], spr[5]);
		if (flip != 0) {
			g.SetFlipMode(0);
		}
	}
}
/// <summary>
/// Returns the visible width in map units: the pixels beyond VIEW_X divided by the percent scale,
/// so 360 pixels at scale 120 show 300 units.
/// </summary>
public int GetGameWidth() {
	return (view_.GetGameWidth() - VIEW_X) * 100 / scale_;
}
public int GetGameHeight() {
	int tabHeight = 0;
	return (view_.GetGameHeight() - VIEW_Y) * 100 / scale_ - tabHeight;
}
/// <summary>
/// Keeps the view inside the map's view rectangle and saves the view's centre in saved values 4 and
/// 5. For y the upper clamp runs last, so it wins when the map is shorter than the view.
/// </summary>
public void SetCemeraPosition(int x, int y) {
	game.map.Map map = apdat_.mapRace_;
	int right = map.viewX_ + map.viewW_;
	int bottom = map.viewY_ + map.viewH_;
	this.camX_ = main.AppData.Clamp(x, map.viewX_, right - GetGameWidth());
	this.camY_ = main.AppData.ClampMin(y, map.viewY_);
	this.camY_ = main.AppData.ClampMax(this.camY_, bottom - GetGameHeight());
	apdat_.save_.ints[4] = this.camX_ + GetGameWidth() / 2;
	apdat_.save_.ints[5] = this.camY_ + GetGameHeight() / 2;
}
private int[] GetScaleRange() {
	this.getScaleRange_tmp[0] = this.GetScaleMin();
	this.getScaleRange_tmp[1] = this.GetScaleMax();
	return this.getScaleRange_tmp;
}
/// <summary>
/// Clamps the scale to its range and keeps the view centred while zooming: when the view widens
/// from 300 to 400 units, camX_ moves left by 50. An unchanged scale returns without touching the
/// camera or the offscreen buffer.
/// </summary>
private void SetScale(int scale) {
	int[] range = this.GetScaleRange();
	scale = main.AppData.Clamp(scale, range[0], range[1]);
	if (scale == this.scale_) {
		return;
	}
	int left = this.GetGameWidth();
	int bottom = this.GetGameHeight();
	this.scale_ = scale;
	this.SetCemeraPosition(this.camX_ - (this.GetGameWidth() - left) / 2, this.camY_ - (this.GetGameHeight() - bottom) / 2);
	this.ResetOffscreen();
}
/// <summary>
/// Wider screens get a minimum scale of 75 percent instead of 60.
/// </summary>
private int GetScaleMin() {
	if (view_.GetGameWidth() > 240) {
		return 75;
	}
	return 60;
}
private int GetScaleMax() {
	return 200;
}
/// <summary>
/// Type 196608 reads selMenu_, and every other type goes to the base form.
/// </summary>
public override int GetTouchValue (int type, int index) {
	int tmp = type;
	if (tmp != 196608) {
	} else {
		return selMenu_;
	}
	return base.GetTouchValue(type, index);
}
public override void SetTouchValue (int type, int value) {
	switch (type) {
	// The focused player index wraps by the player count, so 2 with two players becomes 0.
	case 1048576:
		focusIndex_ = value;
		focusIndex_ = focusIndex_ % players_.Length;
		break;
	case 196608:
		selMenu_ = value;
		break;
	default:
		base.SetTouchValue(type, value);
		break;
	}
}
}
}
