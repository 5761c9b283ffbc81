/*
 * Advances the game screen by one frame and draws its top bar. _update first clears per-frame
 * script arguments and handles any pending dialog. It then runs cursor animations and the
 * map-extension sequence, and in the main states it steps timers, popups, delayed and check
 * scripts, groups, cars, humans, map objects, buildings and driver offers, in that order. States
 * 2, 3 and 4 instead handle circuit selection, the transport sequence before the race form, and a
 * timed move. Much of the shared state lives in apdat_ and its save_ arrays, which these steps
 * read and write as counters and flags. DrawTopBar draws the bar and advances a small number
 * animation held in save_ while it shows.
 */
using game;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using System.Collections.Generic;
using System.Linq;

namespace form
{

	public partial class GameForm : MyFormBase , java.lang.JRunnable {

		/// <summary>
		/// Returns false when the frame stops early because another form is on top or because event
		/// 100 was just started; otherwise it mostly returns true, or the result of a form push or
		/// change.
		/// </summary>
		private bool _update(int frameCount) {
			errLine_ = 1;
			// Script arguments are reset at the start of every frame so scripts run during this
			// frame never see values left over from the previous one.
			apdat_.scriptArgCharacter_ = -1;
			apdat_.scriptArgMapChip_ = null;
			apdat_.scriptArgVisitMoney_ = -1;
			apdat_.scriptArgVisitSatisfaction_ = -1;
			errLine_ = 2;
			// With a pending dialog, only a frameCount of 0 clears it and continues; any later
			// frameCount returns true at once and leaves the dialog in place.
			if (dialog_ != null) {
				if (frameCount > 0) {
					return true;
				}
				try {
					int tmp = dialog_.dialogId_;
				}
				finally {
					 dialog_ = null;
				}
			}
			errLine_ = 3;
			// The modulo keeps frame_ non-negative: from int.MaxValue - 1 the sum is int.MaxValue,
			// which wraps to 0 instead of overflowing.
			frame_ = (frame_ + 1) % int.MaxValue;
			// Integer division of the saved counter, e.g. 7199 gives 1 and 7200 gives 2; this
			// value is matched against each delayed event's hour_ below.
			int second = apdat_.save_.ints[3] / 3600;
			errLine_ = 4;

			errLine_ = 5;
			// Calls with frameCount above 0 do nothing while another form is on top; frameCount 0
			// always continues.
			if(frameCount > 0 && formMan_.GetTopForm() != this) {
				return false;
			}
	
			// The cursor is eased toward a point offset by (30, 15) from the caught chip, over
			// catchFrame_ values 0 to 5. After the sixth frame, state 10 returns to state 1 and a
			// build-track animation simply ends.
			if (state_ == 10 || isBuildTrack_) {
				int rx = catchMapChip_.GetDrawX() + 30;
				int ry = catchMapChip_.GetDrawY() + 15;
				int vx = Graph.Easing(catchStartCursorX_, rx, 5, catchFrame_, 0);
				int vy = Graph.Easing(catchStartCursorY_, ry, 5, catchFrame_, 0);
				SetCursor(vx, vy);
				cursorHideWait_ = 40;
				if((++catchFrame_) >= 6) {
					if(state_ == 10) {
						ChangeState(1);
					} else {
						isBuildTrack_ = false;
					}
				}
			}
			// The rest of the update waits until the build-track cursor animation has finished.
			if(isBuildTrack_) {
				return true;
			}
			// Event 100 is started the first time it is found not yet done, and that frame ends
			// there.
			if(!apdat_.CheckAlreadyEvent(100)) {
				apdat_.ExecEvent(100, apdat_.save_.strs[0], null);
				return false;
			}
			// Runs the map-extension timeline on catchFrame_. The cursor moves in frames 0 to 9,
			// and extension steps 0, 1 and 2 run at frames 20, 23 and 28. Step 3 and the return to
			// state 1 come at frame 40.
			if(state_ == 11) {
				game.map.Map map = apdat_.mapFactory_;
				// Targets the middle of the extension range, e.g. a start of 4 and a width of 6
				// give column 7, in row extentionRange_[1].
				game.map.MapChip targetMapChip = map.mapchips_[extentionRange_[1]][(extentionRange_[0] + extentionRange_[2] / 2)][0];
				int rx = targetMapChip.GetDrawX();
				int ry = targetMapChip.GetDrawY();
				if(catchFrame_ <= 9) {
					int vx = Graph.Easing(catchStartCursorX_, rx, 8, catchFrame_, 0);
					int vy = Graph.Easing(catchStartCursorY_, ry, 8, catchFrame_, 0);
					SetCursor(vx, vy);
					cursorHideWait_ = 40;
					apdat_.history_.stop_ = true;
				}
				if(catchFrame_ == 20) {
					apdat_.mapFactory_.Extention(1, 0);
					apdat_.PlaySe(50);
					ResetOffscreen();
				}
				if(catchFrame_ == 23) {
					apdat_.mapFactory_.Extention(1, 1);
					ResetOffscreen();
				}
				if(catchFrame_ == 28) {
					apdat_.mapFactory_.Extention(1, 2);
					if(catchFrame_ == 28) {
						// Each further line sends catchFrame_ back to 19, and the increment below
						// turns that into 20. With extentionLines_ = 3, steps 0 to 2 run three
						// times before the timeline runs on to 40.
						if((--extentionLines_) > 0) {
							catchFrame_ = 19;
						}
					}
				}
				
				if(catchFrame_ >= 40) {
					apdat_.mapFactory_.Extention(1, 3);
					ChangeState(1);
					apdat_.ExecEvent(354, null, null);
					formMan_.MoveToDown(this);
					apdat_.history_.stop_ = false;
				}
				catchFrame_++;
				apdat_.UpdateEffect();
				apdat_.UpdateEffect3D();
			}
			// The main states share this block, but only state 1 (isNormal) runs shop sales, popup
			// scripts, delayed events, check scripts, auras and reserve skills.
			if (state_ == 1 || state_ == 6 || state_ == 8 || state_ == 9) {
				bool isNormal = state_ == 1;
				if (isNormal) {
					// The counter is incremented before the test, so sale updates run on its 20th,
					// 40th, and later multiples of 20.
					if ((++shopSaleFrame_) % 20 == 0) {
						apdat_.UpdateShopSale(true);
						apdat_.UpdateLimitedItems();
						apdat_.UpdateLimitedLottery();
						apdat_.UpdateLimitedEntry();
					}
					mainFrame_++;
				}
				Appear();
				Store store = Store.GetInstance();
				store.Update();
				apdat_.UpdateEffect();
				apdat_.UpdateEffect3D();
				errLine_ = 10;
				errLine_ = 11;
				errLine_ = 12;
				// The two sound banks are stepped only on a frameCount of 0.
				if(frameCount == 0) {
					apdat_.resCom_.seb[0].Frame();
					apdat_.resCom_.seb[1].Frame();
				}
				if (isNormal) {
					// Buffered popup scripts are drained one per frame, and only when no popup
					// message is showing. Each entry is an object array: [0] script, [1] first
					// popup argument, [2] message, [3] character index, [4] mti, [5] loop, [6]
					// priority.
					if(apdat_.popupMessages_.Size() == 0 && apdat_.popupScriptBuffer_.Size() > 0) {
						int maxPriority = int.MinValue;
						int maxIndex = -1;
						for(int i=0; i<apdat_.popupScriptBuffer_.Size(); i++) {
							object[] popupValues = (object[]) apdat_.popupScriptBuffer_.ElementAt(i);
							// The strict comparison keeps the earliest entry among equal
							// priorities.
							if(maxPriority < ((JInteger) popupValues[6]).IntValue()) {
								maxPriority = ((JInteger) popupValues[6]).IntValue();
								maxIndex = i;
							}
						}
						object[] popupValue = (object[]) apdat_.popupScriptBuffer_.ElementAt(maxIndex);
						apdat_.popupScriptBuffer_.RemoveElementAt(maxIndex);
						string msg = (string) popupValue[2];
						// With an empty message the script runs with its second argument true, and
						// no popup is added.
						apdat_.ExecuteScript((int[]) popupValue[0], StringEx.Length(msg) == 0, null, null, null);
						if(StringEx.Length(msg) > 0) {
							int ci = -1;
							int mti = -1;
							int loop = 44;
							if(3 < popupValue.Length) {
								ci = ((JInteger) popupValue[3]).IntValue();
							}
							if(4 < popupValue.Length) {
								mti = ((JInteger) popupValue[4]).IntValue();
							}
							if(5 < popupValue.Length) {
								loop = ((JInteger) popupValue[5]).IntValue();
							}
							data.Character chara = null;
							if(ci != -1) {
								chara = apdat_.characters_[ci];
							}
							apdat_.AddPopupMessage(((JInteger) popupValue[1]).IntValue(), (string) popupValue[2], chara, mti, null, loop);
						}
					}

					// Delay processing pauses while the first event about to fire (wait_ <= 1)
					// finds any of the 25 touch guides visible. Only that first event is checked
					// before the loop breaks.
					bool delayEventOnly = false;
					for (var j = 0; j < apdat_.delayEvents_.Count; j++)
					{
						if (apdat_.delayEvents_[j].wait_ <= 1)
						{
							for (var k = 0; k < 25; k++)
							{
								if (apdat_.IsTouchGuideVisible(k))
								{
									delayEventOnly = true;
									break;
								}
							}
							break;
						}
					}

					if (delayEventOnly)
					{
						// Each paused frame counts up in save_.ints[120], and once it reaches 200
						// processing resumes even with a guide visible, e.g. 199 becomes 200 and
						// the events run.
						apdat_.save_.ints[120]++;
						if (200 <= apdat_.save_.ints[120]) delayEventOnly = false;
					}
					if (!delayEventOnly)
					{
						for (int i = 0, size = apdat_.delayEvents_.Count; i < size; i++)
						{
							DelayEvent de = apdat_.delayEvents_.ElementAt(i);
							// An event with an hour_ set does not count down until the computed
							// second equals hour_; the hour is then cleared so later frames count
							// down normally.
							if (de.hour_ != -1)
							{
								if (second == de.hour_)
								{
									de.hour_ = -1;
								}
								else continue;
							}
							de.wait_--;
							if (de.wait_ <= 0)
							{
								// Decrementing i and size after the removal keeps the next event
								// from being skipped.
								apdat_.delayEvents_.RemoveAt(i);
								i--;
								size--;
								for (var j = 0; j < apdat_.delayEvents_.Count; ++j)
								{
									DelayEvent dx = apdat_.delayEvents_.ElementAt(j);
									if (0 < dx.interval_)
									{
										// After any event fires, each remaining event with a
										// positive interval_ has its wait raised to at least that
										// interval, which spaces out the next firings.
										dx.wait_ = main.AppData.ClampMin(dx.wait_, dx.interval_);
									}
								}
								// The script reads the riding character through save_.ints[8], so
								// it is set just before the call.
								apdat_.save_.ints[8] = de.rideChara_;
								apdat_.ExecuteScript(apdat_.GetDelayScript(de.delayId_), true, de.args_, de.argi_, de.line_);
							}
						}
					}
					errLine_ = 13;
					// Only list 1's cursor is rewound each frame; the other lists keep their
					// position across frames.
					apdat_.checkScriptIndex_[1] = 0;
					if (apdat_.checkScriptWait_ > 0) {
						apdat_.checkScriptWait_--;
					} else {
						bool isBait = false;
						int[] idxs = apdat_.checkScriptIndex_;
						for (int j=1; !isBait && j<apdat_.checkScriptData_.Length; ++j) {
							data.BaseData[] bases = apdat_.checkScriptData_[j];
							// Each list's cursor advances past entries that fail the checks. A
							// matching entry stops the scan without advancing, so the next scan
							// starts there, after a wait of 40 plus a random amount.
							while (idxs[j] < bases.Length) {
								data.BaseData baseData = bases[idxs[j]];
								if (baseData.CheckNotFind() && baseData.CheckTerm()) {
									apdat_.checkScriptWait_ = 40 + main.Util.Random(40);
									isBait = true;
									break;
								}
								idxs[j]++;
							}
						}
					}
				}
				for(int gsi=0; gsi<apdat_.groups_.Length; ++gsi) {
					if(apdat_.groups_[gsi].car_ == null) {
						continue;
					}
					Car car = apdat_.groups_[gsi].car_;
					// Index 0 shows speck_[1], index 1 shows speck_[2] and index 2 shows
					// speck_[3].
					for(int cssi=0; cssi<showCarStatus_[gsi].Length; ++cssi) {
						int speckIndex = 1;
						if(cssi == 1) {
							speckIndex =2;
						}
						else if(cssi == 2) {
							speckIndex =3;
						}
						int nextValue = car.speck_[speckIndex];
						// A displayed value snaps down to the target, or snaps to it when still 0.
						// Otherwise it rises by a fifth of the gap, at least 1, e.g. 50 toward 100
						// goes to 60 and then 68.
						if(showCarStatus_[gsi][cssi] > nextValue || showCarStatus_[gsi][cssi] == 0) {
							showCarStatus_[gsi][cssi] = nextValue;
						} else if(showCarStatus_[gsi][cssi] < nextValue) {
							showCarStatus_[gsi][cssi] += main.AppData.ClampMin((nextValue - showCarStatus_[gsi][cssi]) / 5, 1);
						}
						if(showCarStatusAdd_[gsi][cssi] != 0) {
							// The added-value marker is cleared after it has shown for more than
							// 20 frames.
							if((++showCarStatusFrame_[gsi][cssi]) > 20) {
								showCarStatusAdd_[gsi][cssi] = 0;
							}
						}
					}
				}
				if(isNormal) {

					for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
						apdat_.groups_[gi].UpdateAura();
					}
					// The event check is made once before the loop, so every group whose driver
					// has an aura level starts event 228 in the same frame, with save_.ints[8] set
					// to that driver.
					if(!apdat_.CheckAlreadyEvent(228)) {
						for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
							int di = apdat_.groups_[gi].driver_;
							if(di != -1 && apdat_.characters_[di].auraLevel_ != -1) {
								apdat_.save_.ints[8] = di;
								apdat_.ExecEvent(228, LT(apdat_.characters_[di].name_), null);
							}
						}
					}

					for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
						apdat_.groups_[gi].UpdateReserveSkill();
					}
				}
				// Handles groups with a car marked for repair. The target is dropped when it is no
				// longer in the garage, the group has no members, or durability has reached
				// GetSpeck(0, ...).
				for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
					Group group = apdat_.groups_[gi];
					if(group.repair_ == null) {
						continue;
					}
					
					if(group.CheckWorkOccupy()) {
						continue;
					}
					if(group.CheckWorkCar()) {
						continue;
					}
					int garageIndex = apdat_.SearchGarage(group.repair_);
					if(garageIndex == -1 || group.GetMemberNum() == 0 || group.repair_.durability_ >= group.repair_.GetSpeck(0, true, true)) {
						group.repair_ = null;
					}
					if(group.repair_ == null) {
						continue;
					}
					if(group.repair_.state_ != 0) {
						continue;
					}
					// An idle repair target held by another group is taken from it, resetting that
					// group's work first when its mecWork_ is 3. The group then switches to the
					// car and starts mechanic work 3.
					if(group.repair_ != group.car_) {
						int gci = apdat_.GetCarGroup(group.repair_);
						if(gci != -1 && gci != group.id_) {
							Group cng = apdat_.groups_[gci];
							if(cng.mecWork_ == 3) {
								cng.ResetWork(true);
							}
							cng.SetCar(null);
							apdat_.ResetRoomObjects(cng.id_);
						}
						group.SetCar(group.repair_);
						group.SetMechanicWork(3, 0, true);
						apdat_.ResetRoomObjects(group.id_);
					}
				}
				// The group with the highest status 2 goes first, ties keeping the lowest index.
				// Auto-repair then runs on every group, wrapping around, e.g. with 4 groups and
				// index 2 the order is 2, 3, 0, 1.
				int emptyIndex = 0;
				int emptyValue = int.MinValue;
				for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
					Group group = apdat_.groups_[gi];
					int value = group.GetStatus(2, -1, null, false);
					if (value > emptyValue) {
						emptyValue = value;
						emptyIndex = gi;
					}
				}
				for(int gi2=0; gi2<apdat_.groups_.Length; ++gi2) {
					Group eg = apdat_.groups_[(emptyIndex+gi2) % apdat_.groups_.Length];
					eg.AutoRepair(true);
				}
				UpdateGroupWork(false);
				// Each group without a car, car work or auto-repair car gets the first garage car
				// no group holds. A car whose state_ is not 5 is preferred; a state-5 car is used
				// only when none is free.
				for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
					if(apdat_.groups_[gi] == null || apdat_.groups_[gi].car_ != null) {
						continue;
					}
					if(apdat_.groups_[gi].CheckWorkCar()) {
						continue;
					}
					if(apdat_.groups_[gi].GetAutoRepaitCar() != null) {
						continue;
					}
					Car tempCar = null;
					Car tempOrgCar = null;
					for(int ci=0; ci<apdat_.garage_.Count; ++ci) {
						Car car = apdat_.garage_[ci];
						bool existCheck = true;
						for(int gi2=0; gi2<apdat_.groups_.Length; ++gi2) {
							if(apdat_.groups_[gi2] != null && apdat_.groups_[gi2].car_ == car) {
								existCheck = false;
							}
						}
						if(existCheck) {
							if(tempCar == null && (car.state_ != 5)) {
								tempCar = car;
							}
							if(tempOrgCar == null && (car.state_ == 5)) {
								tempOrgCar = car;
							}
						}
					}
					if(tempCar == null) {
						tempCar = tempOrgCar;
					}
					if(tempCar != null) {
						apdat_.groups_[gi].SetCar(tempCar);
						apdat_.ResetRoomObjects(gi);
					}
				}
				// The mechanic sound plays once per raised flag, and the flag is then cleared.
				for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
					if(apdat_.groups_[gi] != null && apdat_.groups_[gi].playMecWorkSe_) {
						apdat_.PlaySe(76);
						apdat_.groups_[gi].playMecWorkSe_ = false;
					}
				}

				// The boot-day check runs every 20 frames while active; when it reports a change,
				// the frame ends after WakeUp, before time is advanced.
				bool bootDayCheck = ((bootDayCheckFrame_ % 20) == 0) && Active();
				bootDayCheckFrame_++;
				if (bootDayCheck && UpdateBootDays())
				{
					apdat_.WakeUp();
					return true;
				}
				ProgressTime(1, frameCount);

				errLine_ = 14;


				// A flag value of 1 starts event 477 once and is then cleared.
				if (1 == apdat_.save_.ints[144])
				{
					apdat_.ExecEvent(477, null, null);
					apdat_.save_.ints[144] = 0;
				}
				
				// The friend updates are staggered onto different frames of each 20-frame cycle.
				if(frame_ % 20 == 15) {
					apdat_.UpdateFriendAub();
				}
				if(frame_ % 20 == 16) {
					game.friend.GameFriendManager gm = game.friend.GameFriendManager.GetInstance();
					List<int> friends;
					int ap = gm.UpdateFriendRank(out friends);
					if(ap > 0) {
						apdat_.save_.ints[104] += ap;
						apdat_.save_.ints[DLGID_BUILD] = 1;
						// Friend IDs are merged with the comma-separated list in save_.strs[1] and
						// written back without duplicates from that list, e.g. friends [5] with
						// "3,5" stored become "5,3".
						if(friends != null) {
							int[] already = new int[]{};
							if(apdat_.save_.strs[1].Length > 0) {
								already = main.Util.GetIntArray(apdat_.save_.strs[1]);
							}
							for(int idx=0; idx<already.Length; ++idx) {
								if(!friends.Contains(already[idx])) {
									friends.Add(already[idx]);
								}
							}
							apdat_.save_.strs[1] = string.Empty;
							for(int idx=0; idx<friends.Count; ++idx) {
								if(apdat_.save_.strs[1].Length > 0) {
									apdat_.save_.strs[1] += ",";
								}
								apdat_.save_.strs[1] += friends[idx];
							}
						}
					}
					// The flag is cleared whether or not the friend form is pushed, and the form
					// is pushed only while bonus points are above 0.
					if(apdat_.save_.ints[DLGID_BUILD] == 1) {
						apdat_.save_.ints[DLGID_BUILD] = 0;
						if(apdat_.save_.ints[104] > 0) { // 友達ボーナスポイント
							return Push(new system.form.FriendForm(system.form.FriendForm.TYPE_PLAY_BONUS1));
						}
					}
				}
				if(frame_ % 100 == 40) {
					UpdateNotifyValue();
				}
				// Runs on frames 100, 300, 500 and so on.
				if(frame_ >= 100 && ((frame_ - 100) % 200) == 0) {
					apdat_.UpdatePromoGrandprix();
				}
				if(frame_ % 200 == 0) {
					apdat_.UpdateLevelHigh();
				}
				errLine_ = 133;

				// Humans are controlled from the last index to the first. human holds the current
				// one so the log can name it before the error is rethrown.
				Human human = null;
				int hi = -1;
				try {
					hi = apdat_.allHumans_.Size() - 1;
					for (; 0 <= hi; --hi) {
						Human h = (Human) apdat_.allHumans_.ElementAt(hi);
						human = h;
						h.Control(-1, 1.0f);
					}
				}
				catch (System.Exception e) {
					if(Config.PRINT) {
						Log.Info(e);
						Log.Info("human.control[" + hi + "]でｴﾗｰが発生", null);
						Log.Info("" + human.characterIndex_ + ":" + human.GetCharacter().name_, null);
					}
					throw e;
				}

				errLine_ = 134;
				// Humans whose Update returns false are only collected here and removed after the
				// loop, so the indices stay valid while iterating.
				Vector removeList = null;
				try {
					hi = apdat_.allHumans_.Size() - 1;
					for (; 0 <= hi; --hi) {
						Human h = (Human) apdat_.allHumans_.ElementAt(hi);
						human = h;
						bool result = h.Update(-1);
						if (!result) {
							if (removeList == null) {
								removeList = new Vector();
							}
							removeList.AddElement(h);
						}
					}
				}
				catch (System.Exception e) {
					if(Config.PRINT) {
						Log.Info(e);
						Log.Info("human.update[" + hi + "]でｴﾗｰが発生", null);
						Log.Info("" + human.characterIndex_ + ":" + human.GetCharacter().name_, null);
					}
					throw e;
				}
				errLine_ = 135;
				if (removeList != null) {
					for (int i = 0; i < removeList.Size(); ++i) {
						try {
							RemoveHuman((Human)removeList.ElementAt(i));
						}
						catch (System.Exception) { }
					}
				}
				// Every human gets UpdateBreak before any gets UpdateMove, and each position is
				// recorded right after its move.
				for (int i = apdat_.allHumans_.Size() - 1; 0 <= i; --i) {
					Human h = (Human)apdat_.allHumans_.ElementAt(i);
					h.UpdateBreak(-1);
				}
				for (int i = apdat_.allHumans_.Size() - 1; 0 <= i; --i) {
					Human h = (Human)apdat_.allHumans_.ElementAt(i);
					h.UpdateMove(-1);
					h.RecordPosition();
				}
				errLine_ = 135;
				if (removeList != null) {
					for (int i = 0; i < removeList.Size(); ++i) {
						try {
							RemoveHuman((Human)removeList.ElementAt(i));
						}
						catch (System.Exception) { }
					}
				}
				errLine_ = 22;
				// An object that reaches state 1, even during its own Update, is removed in the
				// same frame, and i-- keeps the next object from being skipped.
				for (int i = 0; i < gameObjects_.Count; ++i) {
					game.GameObject go = gameObjects_[i];
					if (go.state_ != 1) {
						go.Update();
					}
					if (go.state_ == 1) {
						gameObjects_.RemoveAt(i);
						i--;
					}
				}
				// update_ is false only while the buildings update and is set back to true
				// afterwards.
				apdat_.mapFactory_.update_ = false;
				bool autoSave = false;
				for (int i = 0; i < apdat_.mapFactory_.buildings_.Size(); ++i) {
					game.map.Building building = null;
					try {
						building = (game.map.Building)apdat_.mapFactory_.buildings_.ElementAt(i);
						bool constructUpgrade = building.isConstruct_ || building.isUpgrade_;
						// Buildings are told whether events may happen, which is only once
						// eventWait_ has counted down to 0.
						bool happeningEvent = building.Update(eventWait_ <= 0);
						if (happeningEvent == true) {
							autoSave = true;
						}
						// An auto-save is requested when a building reports an event or finishes
						// construction or an upgrade this frame.
						if (constructUpgrade == true && building.isConstruct_ == false && building.isUpgrade_ == false) {
							autoSave = true;
						}
					}
					catch (System.Exception e) {
						// When the list has shifted under the failing building, the index steps
						// back so the element now at that position is updated; other failures are
						// skipped.
						if (building != null && i < apdat_.mapFactory_.buildings_.Size() && apdat_.mapFactory_.buildings_.ElementAt(i) != building) {
							i--;
						}
					}
				}
				if (autoSave) {
					apdat_.AutoSave();
					ResetOffscreen();
				}
				apdat_.mapFactory_.update_ = true;
				if (eventWait_ > 0) eventWait_--;
				try {
					int icx = 0;
					// Buildings queued as invalid are walked newest first, the flagged ones
					// recompute their influence, and the queue is emptied afterwards.
					for (int i = apdat_.mapFactory_.invalidBuildings_.Size() - 1; i >=0; --i) {
						game.map.Building building = (game.map.Building) apdat_.mapFactory_.invalidBuildings_.ElementAt(i);
						if (building.invalidAroundInfluence_) {
							building.UpdateAroundInfluence(true);
							icx++;
						}
					}
				}
				catch (System.Exception e) {
					if(Config.PRINT) {
						Log.Info(e);
					}
				}
				if (apdat_.mapFactory_.invalidBuildings_.Size() > 0) {
					apdat_.mapFactory_.invalidBuildings_.RemoveAllElements();
				}
				apdat_.UpdatePopupMessage();
				// Driver offers are considered only while no group has a driver.
				bool nextDriver = true;
				for(int gi=0; gi<apdat_.groups_.Length; ++gi) {
					if(apdat_.groups_[gi].driver_ != -1) {
						nextDriver = false;
					}
				}
				if(nextDriver) {
					bool pass = true;
					for (int i = 0; i < apdat_.characters_.Length; ++i) {
						data.Character ch = apdat_.characters_[i];
						if (ch == null || ch.state_ == 0 ||
							ch.team_ != null || ch.isOffer_ == false ||
							ch.Check(4L) == false) {
							continue;
						}
						// An eligible character already on offer who is free or affordable with
						// save_.lngs[0] blocks a new random offer.
						if (ch.GetContractCost() <= 0 || ch.GetContractCost() <= apdat_.save_.lngs[0]) {
							pass = false;
							break;
						}
					}
					if (pass) {
						Vector candidates = new Vector();
						for (int i = 0; i < apdat_.characters_.Length; ++i) {
							data.Character ch = apdat_.characters_[i];
							if (ch == null || ch.state_ == 0 ||
								ch.team_ != null || ch.isOffer_ == true ||
								ch.Check(4L) == false) {
								continue;
							}
							if (ch.GetContractCost() <= 0 || ch.GetContractCost() <= apdat_.save_.lngs[0]) {
								candidates.AddElement(new JInteger(i));
							}
						}
						// Otherwise one affordable eligible character not yet on offer is picked
						// at random and offered.
						if (candidates.Size() > 0) {
							int random = main.Util.Random(candidates.Size());
							data.Character ch2 = apdat_.characters_[((JInteger)candidates.ElementAt(random)).IntValue()];
							ch2.AddOfferList();
							nextDriver = false;
						}
					}
				}
				// If nobody qualified, the eligible character with the smallest offerTime_ is
				// offered, unless one found first is already on offer.
				if (nextDriver) {
					long minTime = long.MaxValue;
					data.Character target = null;
					for (int i = 0; i < apdat_.characters_.Length; ++i) {
						data.Character ch = apdat_.characters_[i];
						if (ch == null || ch.CheckOfferPass() == false ||
							ch.team_ != null || ch.Check(4L) == false) {
							continue;
						}
						if (ch.isOffer_) {
							nextDriver = false;
							break;
						}
						long thisTime = ch.offerTime_;
						if (thisTime < minTime) {
							minTime = thisTime;
							target = ch;
						}
					}
					if (nextDriver == true && target != null) {
						target.AddOfferList();
					}
				}
			} else if (state_ == 6) {
				if (buildEffectWait_ > 0) {
					buildEffectWait_--;
				}
			} else if (state_ == 2) {
				data.EntryData entryData;
				// The entry comes from save_.ints[23] when that is set, else from save_.ints[22].
				if (apdat_.save_.ints[23] != -1) {
					entryData = apdat_.entryData_[apdat_.save_.ints[23]];
				} else {
					entryData = apdat_.entryData_[apdat_.save_.ints[22]];
				}
				int old = selectCircuit_;
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP) || canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
					// Selection wraps around, e.g. with 3 circuits, moving up from 0 gives (0 - 1
					// + 3) % 3 = 2.
					selectCircuit_ = (selectCircuit_ - 1 + entryData.circuits_.Length) % entryData.circuits_.Length;
				} else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN) || canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
					selectCircuit_ = (selectCircuit_ + 1 + entryData.circuits_.Length) % entryData.circuits_.Length;
				}
				if (old != selectCircuit_) {
					InitMapView();
				}
			} else if (state_ == 3) {
				data.EntryData entryData = apdat_.entryData_[apdat_.save_.ints[24]];
				// The entry sound plays once, at frame 30, from the selected circuit's first data
				// index.
				if (transportFrame_ == 30 && entryData != null) {
					data.CircuitData circuitData = apdat_.circuitData_[entryData.circuits_[selectCircuit_][0]];
					if (0 <= circuitData.entrySE_) {
						apdat_.PlaySe(circuitData.entrySE_);
					}
				}
				transportFrame_++;
				if (transportFade_ != 0) {
					transportFade_++;
				}
				if (transportFade_ == 0) {
					// After 150 frames or Enter the fade starts at 1. It counts up each frame, and
					// at 6 the chart is disposed and the race form takes over.
					if (transportFrame_ >= 150 || canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
						transportFade_ = 1;
						surface.GameFront.GetInstance().SetFade(surface.GameFront.Fade.Out, 5);
					}
				}
				if (transportFade_ > 5) {
					DisposeChart();
					formMan_.ChangeCurrentForm(apdat_.frmRace_, true);
				}
			} else if (state_ == 4) {
		        // Both moving modes last 10 frames. Mode 0 then changes to this form; otherwise
		        // event 397 or 402 runs by save_.ints[16], followed by music, an auto-save and
		        // state 1.
		        if (movingMode_ == 0) {
		        	movingFrame_++;
		        	if (movingFrame_ >= 10) {
		        		return formMan_.ChangeCurrentForm(this , true);
		        	}
		        } else {
		        	movingFrame_++;
		        	if (movingFrame_ >= 10) {
						if(apdat_.save_.ints[16] == 1) {
							apdat_.ExecEvent(397, null, null);
						} else {
							apdat_.ExecEvent(402, null, null);
						}
						PlayBGM();
						apdat_.AutoSave();
						ChangeState(1);
		        	}
		        }
			}
			return true;
		}

		public void DrawTopBar(Graphics g) {
			// Nothing is drawn when VIEW_Y is 0.
			if (VIEW_Y == 0) {
				return;
			}
			apdat_.DrawTopBar(g, Active(), displayValue_[0], 0);
			// The number in save_.ints[63] is drawn only while that value and the counter in
			// save_.ints[64] are both positive. The counter steps through 0 to 59 on each draw,
			// and its next value sets the number's vertical position through Easing2.
			if (state_ != 0 && apdat_.save_.ints[64] > 0 && apdat_.save_.ints[63] > 0) {
				apdat_.save_.ints[64] = (apdat_.save_.ints[64] + 1) % 60;
				float y = 15f - main.Util.Easing2(0f, 6f, 15f, apdat_.save_.ints[64] + 1, 80f);
				apdat_.DrawNumImage(g, 24, ";", apdat_.save_.ints[63], string.Empty, 31f, y, 0f, 2);
			}
		}
	}

}
