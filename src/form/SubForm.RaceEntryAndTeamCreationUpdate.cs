/*
 * Runs the per-frame input handling for three SubForm screens: the race entry list (including
 * match races), the race-ready setup of driver and machine pairs, and team creation. Each handler
 * returns a bool after at most one action per frame. A chooser or confirmation is pushed as a
 * child SubForm kept in dialog_. When control comes back, the next update reads that child's
 * type_, dialogId_ and result_, acts on them, and then clears dialog_ so the result is used once.
 * Cursor and animation state lives in shared fields such as page_, list1_, list2_, select_,
 * value1_, mode_ and frame_. The drawing methods read these same fields, so the two sides must
 * agree on their meaning.
 */
using System;

using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.form;

using game;
using game.multiplay;

using data;

using java.lang;
using java.util;

using main;
using kfw.panel;

namespace form {
	/// <summary>
	/// 演出用サブフォーム.
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable {

		/// <summary>
		/// Handles one frame of the entry screen in three stages. First it consumes any dialog
		/// result. Then it runs either the match-race flow, which pages through matchRaceTeams_ at
		/// a cost of 500 per page, or the regular entry-list flow, which covers paging, grand-prix
		/// circuit charts and confirmation dialogs.
		/// </summary>
		private bool TYPE_ENTRY_RACE_Update() {
			// これから遷移する場合はここから先をスキップ. 矢印出現なども含めてます.
			if (this.switch1_) {
				// switch1_ is only set after a match race is accepted below. On the following
				// frame the form switches mode and pops at once, skipping all remaining input and
				// drawing work.
				this.apdat_.frmGame_.TransportMode();
				return this.Pop(0);
			}
			// もし、ダイアログが生成されている場合は、
			if (this.dialog_ != null) {
				// マッチレースの場合
				if (this.dialog_.type_ == 111) {
					// YESなら
					if (this.dialog_.result_ != -1) {
						// A type-111 dialog carries entry_, and for match races also a freshly
						// built team_. Both are created from the matchRace* arrays in the branches
						// further down.
						EntryData selEntry = this.dialog_.entry_;
						// マッチレースだったら
						if (selEntry.type_ == 2) {
							// チーム
							TeamData team = this.dialog_.team_;
							// チームの中の1番のキャラクター
							data.Character driver = team.onlineTeam_.driver_;
							// 追加
							this.apdat_.AddTeam(team, true);
							// The team, entry and driver are registered with the app data before
							// their ids are cross-linked. The ids written into racers_ and
							// team.driver_ therefore refer to registered objects.
							this.apdat_.AddEntry(selEntry, true);
							this.apdat_.AddCharacter(driver, true);
							// Row 0 of racers_ stores the team id at index 0 and the driver id at
							// index 2. The draw method reads index 2 back as an index into
							// characters_.
							selEntry.racers_[0][0] = team.id_;
							selEntry.racers_[0][2] = driver.id_;
							selEntry.Entry();
							driver.team_ = team;
							team.driver_ = driver.id_;
							// Gives the player's league points as a percentage of the opponent's,
							// with the divisor floored at 1. For example, 800 against 1000 gives
							// 80.
							int perPower = this.apdat_.GetLeaguePoint() * 100 / AppData.ClampMin(team.onlineTeam_.leaguePoint_, 1);
							// HNPの能力が「まぁまぁ」と表示
							int powerType = 348;
							// もし、対戦相手の能力が圧倒的に低い場合は
							if (this.apdat_.GetLeaguePoint() < team.onlineTeam_.leaguePoint_ * 0.95 - 100.0) {
								// HNPの能力が「わりと弱そう」と表示
								powerType = 349;
							}
							// もし、対戦相手の能力が圧倒的に高い場合は
							if (this.apdat_.GetLeaguePoint() > team.onlineTeam_.leaguePoint_ * 1.05 + 100.0) {
								// HNPの能力が「かなり強そう」と表示
								powerType = 347;
							}
							// セーブデータに対戦相手の要素の値を入力
							this.apdat_.save_.ints[8] = driver.id_;

							// The event receives the opponent team name as its argument.
							this.apdat_.ExecEvent(powerType, team.GetName(), null);

							// Save slot 24 holds the chosen entry id, which is the same slot the
							// regular non-grand-prix path writes before switching mode.
							this.apdat_.save_.ints[24] = selEntry.id_;
							this.apdat_.save_.ints[SubForm.TYPE_DUMMY3] = 0;
							this.apdat_.save_.ints[SubForm.TYPE_STORE] = 0;

							// The battle log is handed to the app data so it outlives this dialog
							// form.
							this.apdat_.battleMatchLog_ = this.battleLog_;

							// The save runs only after the team, entry, character and save slots
							// have all been updated, so a reload sees a consistent match race.
							this.apdat_.AutoSave();

							// エントリー選択画面へ遷移させるフラグを発動
							this.switch1_ = true;
							// Returns without clearing dialog_. The next frame exits through the
							// switch1_ check before the dialog is looked at again.
							return true;
						} else {
							// 参加する
							selEntry.Entry();

							// NEWマークがつかないように
							for(int i = 0; i < list2_.Length; i++) {
								// The draw method increments list2_ for an entry id on every frame
								// it shows the NEW icon. Any entry whose icon was actually
								// displayed therefore loses its new flag here.
								if (list2_[i] > 0) {
									apdat_.entryData_[i].new_ = false;
								}
							}

							// 週末グランプリ＆集団レース以外の場合は
							if (selEntry.type_ != 1 && selEntry.type_ != 7) {
								// Entries of any type other than 1 and 7 record their id in save
								// slot 24 and switch mode immediately. Types 1 and 7 only raise an
								// announcement event.
								apdat_.save_.ints[24] = selEntry.id_;
								this.apdat_.frmGame_.TransportMode();
							} else {
								// The event argument is tab-separated: the formatted time from
								// circuits_[0][4], then the localized name of circuit
								// circuits_[0][0].
								string timeText = AppData.GetTimeTextUnit(selEntry.circuits_[0][4], true, 1, false, ' ') + "\t" + LT(apdat_.circuitData_[selEntry.circuits_[0][0]].name_);
								if (selEntry.type_ == 0 || selEntry.type_ == 3 || selEntry.type_ == 5) {
									this.apdat_.ExecEvent(SubForm.TYPE_BUILD_LIST, LT(selEntry.GetName(false, -1)) + "\t" + timeText, null);
								} else {
									this.apdat_.ExecEvent(SubForm.TYPE_USE_TOOL_CHARA, LT(selEntry.GetName(false, -1)) + "\t" + timeText, null);
								}
							}

							// 戻す.
							this.result_ = 0;
							// result_ 0 tells the parent form that an entry was made.
							return base.Pop();
						}

					} // マッチレースならここまで
				} else if (this.dialog_.type_ == TYPE_FAME_CAR_SELECT) {
					// グランプリ集団レースの場合は、直前にあった車を再度選択させる
					data.EntryData selEntry = this.apdat_.entryData_[this.list1_[this.page_]];

					// YESなら
					if (this.dialog_.result_ != -1) {
						// 選んだ車を記録
						game.Car car = apdat_.garage_[dialog_.result_];

						// This path handles the event grand prix after a garage car has been
						// chosen. dialog_.result_ is an index into garage_, not a car id.
						string timeText = AppData.GetTimeTextUnit(selEntry.circuits_[0][4], true, 1, false, ' ') + "\t" + LT(apdat_.circuitData_[selEntry.circuits_[0][0]].name_);
						this.apdat_.ExecEvent(SubForm.TYPE_USE_TOOL_CHARA, LT(selEntry.name_) + "\t" + timeText, null);

						//車の情報を格納
						selEntry.Entry();
						// The race-ready screen later offers only this fameCar_ for event entries,
						// and only while it is still in the garage.
						selEntry.fameCar_ = car;

						// NEWマークがつかないように
						for(int i = 0; i < list2_.Length; i++) {
							if (list2_[i] > 0) {
								apdat_.entryData_[i].new_ = false;
							}
						}

						// Saving after Entry and the flag clearing persists both the chosen car
						// and the cleared new marks.
						this.apdat_.AutoSave();

						// 戻す.
						this.result_ = 0;
						return base.Pop();
					}
				} else if (this.dialog_.result_ == 0) {
					// YESなら
					data.EntryData selEntry = this.apdat_.entryData_[this.list1_[this.page_]];

					// レベルアップレースだったら
					if (dialog_.dialogId_ == 110) {
						// 旧賞金額取得
						int oldprize = selEntry.GetPrize(0);
						// レベルアップ開始
						selEntry.LevelUp(true);
						// The old prize is read before LevelUp so the event can show both values,
						// tab-separated: name, old prize, new prize.
						this.apdat_.ExecEvent(357, selEntry.GetName(false, -1) + "\t" + YEN(oldprize) + "\t" + YEN(selEntry.GetPrize(0)), null);
						// レベルアップ大会アイテム消費
						this.apdat_.itemData_[150].SubStock(1);

						// The level-up path returns before the regular entry code, so a level-up
						// confirmation never also enters the race.
						return Pop(0);
					}

					// 追加
					string timeText = AppData.GetTimeTextUnit(selEntry.circuits_[0][4], true, 1, false, ' ') + "\t" + LT(apdat_.circuitData_[selEntry.circuits_[0][0]].name_);
					// Type 0 entries announce through TYPE_BUILD_LIST and every other type through
					// TYPE_USE_TOOL_CHARA, with the same name and time arguments.
					if (selEntry.type_ == 0) {
						this.apdat_.ExecEvent(SubForm.TYPE_BUILD_LIST, LT(selEntry.name_) + "\t" + timeText, null);
					} else {
						this.apdat_.ExecEvent(SubForm.TYPE_USE_TOOL_CHARA, LT(selEntry.name_) + "\t" + timeText, null);
					}
					// 参加する
					selEntry.Entry();

					// NEWマークがつかないように
					for(int i = 0; i < list2_.Length; i++) {
						if (list2_[i] > 0) {
							apdat_.entryData_[i].new_ = false;
						}
					}

					// Saving happens after Entry so the participation is persisted before the form
					// pops.
					this.apdat_.AutoSave();

					// 戻す.
					this.result_ = 0;
					return base.Pop();
				}

				// Any dialog outcome not handled above, such as a cancel or an unknown type, is
				// dropped here so it is not processed again next frame.
				this.dialog_ = null;
			}

			// マッチレースの開始時にこれが来る when this appears during the start of a matchrace
			if (type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE) {
				// Without a list of match-race teams there is nothing to show, so the form closes.
				if (matchRaceTeams_ == null) {
					return base.Pop();
				}
				// This is the paging animation used by the draw method. When Enter is pressed,
				// mode 1 starts at frame 5. Three frames later frame_ reaches 8: the 500 is
				// charged, the game saves, and mode 2 begins at frame 2. One frame after that,
				// mode 0 resumes.
				frame_++;
				if (mode_ == 1 && frame_ >= 8) {
					mode_ = 2;
					frame_ = 2;
					apdat_.SubMoney(500, true);
					apdat_.AutoSave();
				}
				// Mode 2 lasts a single frame, because frame_ enters at 2 and is incremented to 3
				// on the next update.
				if (mode_ == 2 && frame_ >= 3) {
					mode_ = 0;
					frame_ = 0;
				}
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					// select_ 1 is the paid "look for another" choice, whose button shows the 500
					// price. Any other selection opens the confirmation dialog for the current
					// team.
					if (this.type_ == TYPE_MATCHRACE_ENTRY && this.select_ == 1) {
						// 所持金が足りない場合
						if (!apdat_.CheckMoney(500)) {
							// The money check runs here at the press, but the actual deduction
							// happens later, when the animation reaches frame 8.
							return Push(LT("お金が足りません"), 0, 500);
						}

						// When the last team has been shown, ThreadStart with code 3 takes over
						// instead of wrapping around.
						if (page_ + 1 < this.matchRaceTeams_.Count) {
							page_++;
							mode_ = 1;
							frame_ = 5;
							// value1_ -1 makes the draw method recompute the cached win percentage
							// for the new team.
							value1_ = -1;
						} else {
							ThreadStart(3, null);
						}
					} else {
						// ダイアログ表示
						this.dialog_ = new SubForm(111);
						// The team is built with the current teamData_ length, and the entry from
						// the circuit, money and prize arrays at the same page_ index. The dialog
						// handler above registers both if the player accepts.
						dialog_.team_ = new TeamData(apdat_.teamData_.Length, matchRaceTeams_[page_]);
						dialog_.entry_ = new data.EntryData(dialog_.team_, matchRaceCircuits_[page_], matchRaceMonies_[page_], matchRacePrizes_[page_], (DataPack[])null);
						dialog_.battleLog_ = this.battleLog_;
						return base.Push(dialog_);
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					// Soft label 3 acts as the return key.
					return base.Pop();
				}
			} else {
				// カーソル移動.
				if (this.list1_.Length > 0 && canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
					// Paging wraps both ways. With 4 entries, left from page 0 gives (0+4-1)%4 =
					// 3, and right from page 3 gives (3+4+1)%4 = 0.
					page_ = (page_ + this.list1_.Length - 1) % this.list1_.Length;
				} else if (this.list1_.Length > 0 && canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
					page_ = (page_ + this.list1_.Length + 1) % this.list1_.Length;
				}
				data.EntryData selEntry = null;
				// Negative list1_ values encode match races rather than entry indexes, so for them
				// selEntry stays null.
				if (this.list1_.Length > 0 && list1_[page_] >= 0) {
					selEntry = this.apdat_.entryData_[this.list1_[this.page_]];
				}
				// カーソル位置が移動した場合
				if (oldPage_ != page_) {
					// Changing page resets the cached win percentage so the draw method recomputes
					// it.
					value1_ = -1;
					oldPage_ = page_;
				}
				// Runs only when the selected entry object changes, so the circuit charts are
				// rebuilt once per selection and not every frame.
				if (selEntry != entry_) {
					value1_ = -1;
					// 格納
					entry_ = selEntry;
					if (type_ == TYPE_ENTRY_GRANDPRIX && selEntry != null) {
						// All previously loaded chart images are disposed before row 0 is
						// replaced, so images from the previous entry are released.
						for (int u = imgCircuits_.Length - 1; u >= 0; u--) {
							for (int i = imgCircuits_[u].Length - 1; i >= 0; i--) {
								if (imgCircuits_[u][i] != null) {
									imgCircuits_[u][i].Dispose();
								}
							}
						}

						this.imgCircuits_[0] = new Image[selEntry.circuits_.Length];
						for (int i = 0; i < selEntry.circuits_.Length; i++) {
							CircuitData circ = apdat_.circuitData_[selEntry.circuits_[i][0]];
							imgCircuits_[0][i] = circ.GetChart(true);
						}
						// The swipe box is resized to one item per circuit, passing 20 for up to
						// four circuits and 10 for more.
						swipeBox_.Init(swipeBox_.ItemWidth, swipeBox_.ItemHeight, selEntry.circuits_.Length, (selEntry.circuits_.Length <= 4 ? 20 : 10), true);
						textLay_ = null;
					}
				}

				//ｴﾝﾄﾘｰｸﾘｱしていない場合に、本流画面まで戻ってきたらエントリー選択の操作方法を教える
				if (this.type_ != TYPE_LVUP_RACE && selEntry != null && selEntry.caskets_ > 0 && !apdat_.CheckAlreadyEvent(376)) {
					// Event 376 fires once, for entries with caskets, on every screen type except
					// level-up.
					apdat_.ExecEvent(376, null, null);
				}

				// A decided swipe item opens SubForm 19 on that circuit. list1_ is filled with
				// 0..n-1 so it can page through all of the entry's circuits. CancelDecide stops it
				// from reopening on the next frame.
				if (this.type_ == TYPE_ENTRY_GRANDPRIX && swipeBox_.GetDecide() != -1) {
					data.CircuitData circuit = apdat_.circuitData_[selEntry.circuits_[swipeBox_.GetDecide()][0]];
					SubForm subform = new SubForm(19);
					subform.arg1_ = selEntry.id_;
					subform.list1_ = new int[selEntry.circuits_.Length];
					for (int i = 0; i < selEntry.circuits_.Length; i++) {
						subform.list1_[i] = i;
					}
					subform.page_ = swipeBox_.GetDecide();
					base.Push(subform);
					swipeBox_.CancelDecide();
					return true;
				}

				// 決定.
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					// Pressing Enter on an empty list just closes the form.
					if (this.list1_.Length == 0) {
						return base.Pop();
					}
					// グランプリの場合
					if (this.type_ == TYPE_ENTRY_GRANDPRIX) {

						// イベントの場合
						if (selEntry.Check(128L)) {
							if (select_ == 0 && !apdat_.CheckAlreadyEvent(488)) {
								apdat_.ExecEvent(488, null, null);
							}
							if (select_ == 0) {
								if (apdat_.garage_.Count <= 0) {
									return Push(LT("車がありません"));
								}
								this.dialog_ = new SubForm(TYPE_FAME_CAR_SELECT);
								dialog_.entry_ = selEntry;
								return base.Push(dialog_);
							} else if(select_ == 1) {
								SubForm subform = new SubForm(TYPE_FAME_LIST);
								return base.Push(subform);
							} else {
								// いいえを押したら反応しない
								return true;
							}
						} else {
							// 「はい」を押した場合のダイアログ	
							dialog_ = MakeDialog(LT("<0>に\nｴﾝﾄﾘｰします", selEntry.name_), BUTTONSTR_HAI_IIE);
						}
					} else if (this.type_ == TYPE_LVUP_RACE) {
						// 必要アイテム
						ItemData item2 = apdat_.itemData_[TYPE_RIVALRACE_RESULT];
						// 再挑戦大会の場合は
						if (selEntry.levelupPossible_ && item2.GetStock() > 0) {
							// dialogId_ 110 routes the "yes" answer to the level-up branch of the
							// dialog handler, which calls LevelUp instead of Entry.
							dialog_ = MakeDialog(LT("<0>を使い、\n上位ﾚｰｽへ挑戦します", item2.name_), LT(BUTTONSTR_HAI_IIE));
							dialog_.dialogId_ = 110;
							return base.Push(dialog_);
						}
						// When the entry cannot level up, or no item is in stock, Enter does
						// nothing.
						return true;
					} else {
						// list1_ encoding: a value of 0 or more is an entryData_ index, and a
						// value of -100 or less is a match race at index abs(value)-100. For
						// example, -102 selects match race 2.
						if (this.list1_[this.page_] >= 0) {
							// ダイアログ表示
							this.dialog_ = new SubForm(111);
							this.dialog_.entry_ = selEntry;
						} else if (this.list1_[this.page_] <= -100) {
							// 1ProPerのコースじゃなくて、その他から参戦したマッチレースの
							int index = System.Math.Abs(this.list1_[this.page_]) - 100;
							// ダイアログ表示
							dialog_ = new SubForm(111);
							dialog_.team_ = new TeamData(apdat_.teamData_.Length, matchRaceTeams_[index]);
							dialog_.entry_ = new data.EntryData(dialog_.team_, matchRaceCircuits_[index], matchRaceMonies_[index], matchRacePrizes_[index], (DataPack[])null);
							dialog_.battleLog_ = this.battleLog_;
						}
					}
					return base.Push(dialog_);
				}
				else if (apdat_.IsPushSoftLabel(3)) {		//リターンキー
					//新着マークを消して戻す.
					for(int i = 0; i < list2_.Length; i++) {
						// Leaving the screen clears the new flag of every entry whose NEW icon was
						// drawn.
						if (list2_[i] > 0) {
							apdat_.entryData_[i].new_ = false;
						}
					}
					return base.Pop();
				}
				else if (apdat_.IsPushSoftLabel(14)) {		//■イベントモード
					// Soft label 14 opens the circuit view on the first circuit of the selected
					// entry.
					SubForm subform = new SubForm(19);
					subform.arg1_ = selEntry.id_;
					subform.page_ = 0;
					subform.list1_ = new int[selEntry.circuits_.Length];
					for (int i = 0; i < subform.list1_.Length; i++) {
						subform.list1_[i] = i;
					}
					return base.Push(subform);
				}
			}

			return true;
		}

		/// <summary>
		/// Handles one frame of the race-ready screen. qlist1_ holds one row per starter as [driver
		/// group index, car id], with -1 meaning unset. list1_[1] is the vertical cursor over the
		/// driver and machine cells plus the decide button, and list1_[0] is the horizontal cursor.
		/// </summary>
		private bool TYPE_RACE_READY_Update() {
			EntryData entry = this.entry_;
			CircuitData circuit = this.circuit_;
			// もし、初めてのエントリー画面だったら、じゃないと他の画面でもこの表示になるから
			if (!this.apdat_.CheckAlreadyEvent(257)) {
				// カウント...
				int num = 0;
				// ガレージにあるマシンの中で新車以外が所持台数.
				for (int i = 0; i < this.apdat_.garage_.Count; i++) {
					// Counts garage cars that are not null and not in development. Event 257 is
					// shown once, and only when at least two such cars exist.
					if (this.apdat_.garage_[i] != null && this.apdat_.garage_[i].IsDevelop() == false) {
						num++;
					}
				}
				// もし新車以外のマシンが2台以上だったら
				if (num >= 2) {
					// メッセージを出す.
					apdat_.ExecEvent(257, JString.ValueOf(num), null);

					// Returning here skips all other input on the frame the event is raised.
					return true;
				}
			}

			// もし、ダイアログが生成されている場合は、
			if (this.dialog_ != null) {
				// 燃料不足のまま出走する場合
				if (this.dialog_.dialogId_ == 108) {
					// Dialog 108 is the low-fuel warning. Choosing "run anyway" enters the race
					// and pops if DecideRaceEntry succeeds.
					if (this.dialog_.result_ == 0) {
						if (DecideRaceEntry(false)) {
							return base.Pop();
						}

						return true;
					}
				} else if (this.dialog_.dialogId_ == DLGID_ITEMSHOP) {	//燃料補充
					if (this.dialog_.result_ == 0) {
						// dialog_ is cleared before the shop is pushed, so the shop's own result
						// is not read back as a dialog answer.
						dialog_ = null;
						SubForm subform = new SubForm(TYPE_ITEM_SHOP);
						subform.arg1_ = 1;
						return base.Push(subform);
					}
				} else {
					// マシン.
					int sel0 = this.list1_[1] / 2;
					// もし、マシン選択画面だったら
					if (this.dialog_.type_ == TYPE_RACE_MACHINE) {
						// もし、譲り渡しを選択した場合は、
						if(this.dialog_.result_ == -99) {
							// デフォルト
							qlist1_[this.dialog_.arg1_][1] = -1;
							// The dialog's arg1_ is the qlist1_ row that opened it. A result of
							// -99 clears that row's car, and a non-negative result is a garage
							// index whose car id is stored.
							this.apdat_.save_.ints[95 + this.dialog_.arg1_] = 1;
						} else if (this.dialog_.result_ != -1) {
							qlist1_[this.dialog_.arg1_][1] = apdat_.garage_[this.dialog_.result_].id_;
							this.apdat_.save_.ints[TYPE_PAWN_SHOP + this.dialog_.arg1_] = 0;
						}
					} else if (this.dialog_.type_ == 50) {
						// ドライバー選択のはず
						if (this.dialog_.result_ != -1) {
							// For the driver chooser, the result is the group index itself, taken
							// from the candidate list built below.
							qlist1_[this.dialog_.arg1_][0] = this.dialog_.result_;
						}
					} else {
						//マシン選択画面ではない場合に、ダイアログが「はい」だったら
						if (this.dialog_.result_ == 0) {

							// A "yes" on the retire dialog returns to the pre-race state for retry
							// screens. Otherwise it announces by entry type, calls Retire and
							// closes.
							if (this.type_ == SubForm.TYPE_RACE_READY_RETRY) {
								// カーレース開始前に戻る
								return Pop(0);
							} else {
								// 追加
								if (entry.type_ == 1 || entry.type_ == 7) {
									apdat_.ExecEvent(SubForm.TYPE_EVOLUTION_SELECT, LT(entry.GetName(false, -1)), null);
								} else {
									apdat_.ExecEvent(SubForm.TYPE_USE_TOOL, LT(entry.GetName(false, -1)), null);
								}

								// 棄権
								entry.Retire();

								this.apdat_.save_.ints[SubForm.TYPE_MATCHRACE_ENTRY] = 1;

								return base.Pop();
							}
						}
					}
				}

				dialog_ = null;
			}

			// 選択できるマシンちゃん処理（ほぼおまじないの論理エラー回避.）
			for (int i=0; i<qlist1_.Length; i++) {
				// Drops car ids that no longer resolve in the garage, so later SearchGarage calls
				// on these rows never return null for a set id.
				if ((qlist1_[i][1] != -1) && (apdat_.SearchGarage(qlist1_[i][1]) == null)) {
					qlist1_[i][1] = -1;
				}
			}

			int old = this.list1_[1];
			// With 2 rows this gives 5 cursor positions. Positions 0-3 are cells, where row =
			// pos/2 and col = pos%2 (col 0 is the driver, col 1 the machine), and position 4 is
			// the decide button.
			int maxLength = this.qlist1_.Length * 2 + 1;	//ボタン用の1を足している
			if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP)) {
				list1_[1] = (list1_[1]+maxLength-1) % maxLength;
			} else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN)) {
				list1_[1] = (list1_[1]+maxLength+1) % maxLength;
			}
			// もしカーソルが[ドライバー]または[マシン]から[決定]を指していたら、
			if (old != list1_[1]) {
				// Moving onto the button sets the horizontal cursor to 1, and moving off it resets
				// the cursor to 0.
				if (old < qlist1_.Length*2 && list1_[1] == qlist1_.Length*2) {
					list1_[0] = 1;
				}
				if (list1_[1] < qlist1_.Length*2 && old == qlist1_.Length*2) {
					list1_[0] = 0;
				}
			}

			// Cells allow two horizontal positions and the button only one, so on the button left
			// and right always give 0.
			int maxLength2 = 1;
			if (this.list1_[1] < this.qlist1_.Length * 2) {
				maxLength2++;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
				list1_[0] = (list1_[0]+maxLength2-1) % maxLength2;
			} else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
				list1_[0] = (list1_[0]+maxLength2+1) % maxLength2;
			}

			// 決定
			int ind = -1;
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
				int sel0 = list1_[0];
				int sel1 = list1_[1];
				// カーソルがキャンセル以外を指していたら
				if (sel1 < qlist1_.Length * 2) {
					int row = sel1 / 2;
					int col = sel1 % 2;

					int[] qlist11 = qlist1_[row];

					// マシンの場合
					if (col == 1) {
						// A machine cell only records the row here. The machine chooser is built
						// after the input chain, together with the key that selects ind through
						// select2_.
						ind = row;
					} else {
						// ドライバー
						int val2 = 0;
						// Candidates are the groups that have a driver. With two or more rows, the
						// group already chosen in the other row is excluded. val2 becomes the list
						// position of the row's current driver.
						Vector vec1 = new Vector();
						// キャリアの分だけループ
						for (int i = 0; i < apdat_.groups_.Length; i++) {
							// ひとつのキャリア.
							Group group = apdat_.groups_[i];
							// もしなかったら
							if (group == null || group.driver_ == -1) {
								continue;
							}
							// 現在選択されているドライバーだけ飛ばす
							if (qlist1_.Length >= 2 && qlist1_[(row+1)%2][col] == i) {
								continue;
							}
							// この後showする
							vec1.AddElement(new JInteger(i));
							// このキャリアIDがいま表示されているキャリアで一致してる場合は
							if (qlist1_[row][col] == i) {
								val2 = vec1.Size()-1;
							}
						}

						// もし候補が０の場合は、
						if(vec1.Size() == 0) {
							return base.Push(MakeDialog(LT("ドライバーがいません")));
						}

						// arg1_ carries the row so the result is written back to the correct
						// qlist1_ row.
						this.dialog_ = new SubForm(50);
						// 代入する.
						this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(vec1);
						this.dialog_.page_ = val2;
						this.dialog_.arg1_ = row;
						this.dialog_.entry_ = this.entry_;
						this.dialog_.car_ = this.apdat_.SearchGarage(qlist11[1]);
						this.dialog_.team_ = this.team_;
						return base.Push(this.dialog_);
					}
				} else {
					// 参加OK？
					int flagX = 0;
					game.Car car = null;
					game.Car car4 = null;
					Group group = null;
					Group group2 = null;
					for (int i = 0; i < this.qlist1_.Length; i++) {
						int entryDriver = this.qlist1_[i][0];
						int entryCar = this.qlist1_[i][1];
						if (entryCar == -1 && entryDriver != -1) {
							flagX |= 1;
						}
						if (entryCar != -1 && entryDriver == -1) {
							flagX |= 2;
						}
						if (entryCar == -1 || entryDriver == -1) {
							continue;
						}
						if (car == null) {
							car = apdat_.SearchGarage(entryCar);
							group = this.apdat_.groups_[entryDriver];
						} else {
							car4 = this.apdat_.SearchGarage(entryCar);
							group2 = this.apdat_.groups_[entryDriver];
						}
					}
					// With no complete row, flagX picks the message. Only one kind of gap gives 1
					// or 2, while both kinds (3) or none (0) fall back to the generic prompt.
					if (car == null) {
						if (flagX == 1) {
							return base.Push(MakeDialog(LT("出場するマシンが\n設定されていません")));
						} else if (flagX == 2) {
							return base.Push(MakeDialog(LT("出場するレーサーが\n設定されていません")));
						} else {
							return base.Push(MakeDialog(LT("出場するﾏｼﾝとﾚｰｻｰを\n設定してください")));
						}
					} else {
						if (entry_.Check(128L)) {	//イベントの場合
							if (!car.CanEntry(null)) {				//走行不可の場合
								return Push(LT("<0>は壊れてます\n修理しましょう", car.name_));
							}
						}

						// Event 444 fires once when the car's spec for the entry's road type
						// (index 22 plus the road) is under 100. That press then ends without
						// entering.
						if (!apdat_.CheckAlreadyEvent(444) && car.GetSpeck(22 + this.entry_.GetRoad(-1), true, true) < 100) {
							this.apdat_.ExecEvent(444, entry_.GetCircuit(-1).name_ + "\t" + AppData.ROADNAMES[this.entry_.GetRoad(-1)] + "\t" + car.name_, null);
							return true;
						}

						// Low fuel splits two ways. An empty tank blocks entry with a message,
						// while a partial tank asks through dialog 108 whether to race at reduced
						// top speed.
						int fuelcost = this.GetEntryFuelCost();
						// 燃料が足りない場合
						if (this.apdat_.GetFuel() < fuelcost) {
							if (this.apdat_.GetFuel() <= 0) {
								// ダイアログ表示
								return this.Push(LT("燃料がありません"), 3, fuelcost);
							} else {
								dialog_ = MakeDialog(LT("燃料不足の影響で、\n最高速度が下がります"), LT("出走する\t戻る"), 1);
								dialog_.dialogId_ = 108;
								return base.Push(dialog_);
							}
						} else {
							if (DecideRaceEntry(false)) {
								return base.Pop();
							}

							return true;
						}
					}
				}
			} else if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
				// The event shown depends on both the screen type and whether fuel is empty. The
				// shop offer follows only while fuel is below its maximum.
				if (type_ == 20 || type_ == SubForm.TYPE_RACE_READY_RETRY) {
					if (this.apdat_.GetFuel() <= 0) {
						apdat_.ExecEvent(318, null, null);
					} else {
						apdat_.ExecEvent(316, null, null);
					}
				} else {
					if (this.apdat_.GetFuel() <= 0) {
						apdat_.ExecEvent(319, null, null);
					} else {
						apdat_.ExecEvent(317, null, null);
					}
				}

				if (apdat_.GetFuel() < apdat_.GetFuelMax()) {
					dialog_ = MakeDialog(LT("燃料を購入しに行きますか？"), LT(BUTTONSTR_HAI_IIE));
					dialog_.dialogId_ = SubForm.DLGID_ITEMSHOP;
					return base.Push(dialog_);
				}
			} else if (canvas_.CheckKeyPulse(67108864)) {
				// This key opens the machine chooser for the row held in select2_.
				ind = this.select2_;
			} else {
				if (apdat_.IsPushSoftLabel(17)) {
					SubForm subform2 = new SubForm(19);
					subform2.entry_ = entry;
					subform2.circuit_ = this.circuit_;
					return base.Push(subform2);
				}

				// Types 1 and 7 word the question as leaving a series partway through, and other
				// types as retiring from the circuit. The "yes" answer is handled in the generic
				// dialog branch above.
				if (apdat_.IsPushSoftLabel(18)) {		//棄権
					if (this.entry_.type_ == 1 || this.entry_.type_ == 7) {
						this.dialog_ = MakeDialog(LT("<0>の途中ですが、\n参加を中止しますか？", this.entry_.GetName(false, -1)), BUTTONSTR_HAI_IIE, 1);
					} else {
						this.dialog_ = MakeDialog(LT("<0>への出場\nを棄権しますか？", circuit.name_), SubForm.BUTTONSTR_HAI_IIE, 1);
					}
					return base.Push(dialog_);
				} else if (this.apdat_.IsPushSoftLabel(3)) {
					// リターンキー
					return base.Pop();
				}
			}
			if (ind != -1) {
				int deci2 = 0;
				Vector vec1 = new Vector();
				// Event entries may only use the car chosen earlier as fameCar_. Other entries
				// offer every car that can enter, is not used by the other row, and, on retry
				// screens, is not in state 4.
				if (entry.Check(128L)) {
					//雑誌の場合はサーキット内のマシンを全て選択させる
					if (this.entry_.fameCar_ != null && this.apdat_.garage_.Contains(this.entry_.fameCar_)) {
						vec1.Add(new JInteger(this.apdat_.garage_.IndexOf(this.entry_.fameCar_)));
					}
				} else {
					for (int i = 0; i < apdat_.garage_.Count; i++) {
						game.Car car = this.apdat_.garage_[i];
						if (car == null) {
							continue;
						}
						// もう一方で選択されているマシンは飛ばす
						if (qlist1_.Length >= 2 && qlist1_[(ind + 1) % 2][1] == car.id_) {
							continue;
						}
						if (!car.CanEntry(null)) {
							continue;
						}
						if (this.type_ == SubForm.TYPE_RACE_READY_RETRY && car.state_ == 4) {
							continue;
						}
						// vec1 stores garage indexes, which is why the handler reads the result as
						// garage_[result_]. deci2 starts the cursor on the row's current car.
						vec1.AddElement(new JInteger(i));
						if (qlist1_[ind][1] == car.id_) {
							deci2 = vec1.Size() - 1;
						}
					}
				}
				if(vec1.Size() == 0) {
					return base.Push(MakeDialog(LT("出走可能なマシンがありません")));
				}
				int arg0 = qlist1_[ind][0];
				this.dialog_ = new SubForm(TYPE_RACE_MACHINE);
				// 代入する.
				this.dialog_.list1_ = this.apdat_.IntegerVectorToIntAry(vec1);
				this.dialog_.page_ = deci2;
				this.dialog_.arg1_ = ((type_ == 20 || type_ == SubForm.TYPE_RACE_READY_RETRY) ? entry_.nextCircuit_ : -1);
				this.dialog_.entry_ = entry_;
				this.dialog_.circuit_ = circuit_;
				this.dialog_.car_ = apdat_.SearchGarage(qlist1_[ind][1]);
				// arg1_ ends up as the row index, which the handler uses to pick the qlist1_ row
				// to update.
				this.dialog_.arg1_ = ind;
				// A row without a driver passes no group to the chooser.
				if (arg0 == -1) {
					//自動的に選択されるキャリアは未選択
					this.dialog_.group_ = null;
				} else {
					dialog_.group_ = apdat_.groups_[arg0];
				}
				dialog_.team_ = team_;
				return base.Push(dialog_);
			}
			return true;
		}

		/// <summary>
		/// Handles team creation in two modes. Mode 0 edits the team name, the car from ary1_ with
		/// its colour, and the proceed command. Mode 1 edits the owner's gender, head, career and
		/// the finish command.
		/// </summary>
		private bool TYPE_MAKE_TEAM_Update() {
			if (this.dialog_ != null) {
				//髪型選択
				if (this.dialog_.type_ == TYPE_HEAD_SELECT) {
					// The head choice is stored per gender in list2_, so switching gender keeps
					// each gender's last pick.
					if (this.dialog_.result_ != -1) {
						// 髪型を保存.
						this.list2_[this.owner_.gender_] = this.dialog_.result_;
					}
				} else if (this.dialog_.type_ == TYPE_CAR_COLOR_SELECT) {	//車色選択
					if (this.dialog_.result_ != -1) {
						// The colour dialog's result replaces value1_, which is the same index
						// that left and right cycle through ary1_.
						this.value1_ = this.dialog_.result_;
					}
				}
				dialog_ = null;
			}

			// frame_ cycles from 0 to 19 as a simple animation counter.
			frame_ = (frame_ + 1) % 20;

			if (mode_ == 0) {
				int sel_0 = 0;
				int sel_1 = 1;
				int sel_2 = 2;
				int sel_max = 3;

				// カーソル移動.
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP)) {
					select_ = (select_+sel_max-1) % sel_max;
				}
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN)) {
					select_ = (select_+sel_max+1) % sel_max;
				}
				if (select_ == sel_1) {
					// 車左右.
					if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
						// The car index wraps over ary1_. For example, with 3 cars, left from 0
						// gives 2.
						value1_ = (value1_+ary1_.Size()-1) % ary1_.Size();
					}
					if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
						value1_ = (value1_+ary1_.Size()+1) % ary1_.Size();
					}
				}

				// 決定.
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					if (select_ == sel_0) {
						MainPanel panel = new MainPanel(LT("チームの名前"), text_);
						// The name is set asynchronously by the input panel's callback. A null
						// name keeps the old text.
						panel.Show(this.canvas_, delegate(string name) {
							if (name != null) {
								text_ = name;
							}
						});
					} else if (select_ == sel_1) {
						Human human = (Human)ary1_.ElementAt(value1_);
						dialog_ = new SubForm(TYPE_CAR_COLOR_SELECT);
						dialog_.car_ = new game.Car(-1, -1, human.GetCarData().id_);
						dialog_.select_ = value1_;
						return base.Push(dialog_);
					}
					else if (select_ == sel_2) {
						// An empty or blank name reopens the name input instead of moving on to
						// the owner settings.
						if (this.text_.Trim().Length == 0) {
							MainPanel panel = new MainPanel(LT("チームの名前"), text_);
							panel.Show(this.canvas_, delegate(string name) {
								if (name != null) {
									this.text_ = name;
								}
							});
						} else {
							mode_ = 1;
							select_ = 0;
						}
					}
				}
				else if (this.apdat_.IsPushSoftLabel(3)) {		//リターンキー
					return base.Pop();
				}
			}
			else if (mode_ == 1) {
				int sel_0 = 0;
				int sel_1 = 1;
				int sel_2 = 2;
				int sel_3 = 3;
				int sel_max = 4;

				// カーソル移動.
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP)) {
					select_ = (select_+sel_max-1) % sel_max;
				}
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN)) {
					select_ = (select_+sel_max+1) % sel_max;
				}
				if (select_ == sel_2) {
					// キャリア選択.
					if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
						// The career index wraps over careerData_ in both directions.
						owner_.career_ = (owner_.career_+apdat_.careerData_.Length-1) % apdat_.careerData_.Length;
					}
					if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
						owner_.career_ = (owner_.career_+apdat_.careerData_.Length+1) % apdat_.careerData_.Length;
					}
				}

				// 決定.
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					if (select_ == sel_1) {
						dialog_ = new SubForm(TYPE_HEAD_SELECT);
						// Head options come from OWNER_HEADS for the current gender, and the
						// cursor starts on that gender's remembered index.
						dialog_.list1_ = SubForm.OWNER_HEADS[owner_.gender_];
						dialog_.select_ = list2_[owner_.gender_];
						// 表示.
						dialog_.owner_ = owner_;
						// 前面にかぶせる.
						return base.Push(dialog_);
					} else if (select_ == sel_3) {
						// The head is only committed when finishing, taken from the remembered
						// index for the gender in effect at that moment.
						owner_.head_ = (SubForm.OWNER_HEADS[owner_.gender_])[list2_[owner_.gender_]];
						// 終了.
						ThreadStart(0, null);
					} else if (select_ == sel_0) {
						// 性別.
						owner_.gender_ = (owner_.gender_+2-1) % 2;
					}
				} else if (apdat_.IsPushSoftLabel(3)) {		//リターンキー
					// Returning from mode 1 goes back to mode 0 with the cursor on the first item.
					mode_ = 0;
					select_ = 0;
				}
			}

			return true;
		}
	}
}
