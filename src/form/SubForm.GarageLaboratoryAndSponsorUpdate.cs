/*
 * Runs one frame of input for several SubForm screens: the garage, clear-point registration, wait,
 * news, group pickers, tune lists, laboratory, circuit info and the sponsor screens. Each handler
 * returns true to keep the screen. Push opens a child form, usually kept in dialog_, and the next
 * update that finds dialog_ set acts on its result_ and then clears dialog_. Pop closes the
 * screen, and Pop(n) also hands back a value. Page changes wrap with modulo arithmetic.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using main;
using form;
using data;
using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using game;
using game.map;
using java.lang;

using JString = System.String;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		// GARAGE|車庫
		private bool TYPE_GARAGE_Update()
		{
			// car stays null when the listed index is past the garage end. The dialog branches
			// below use car without checking it.
			Car car = null;
			if(list1_[page_] < apdat_.garage_.Count) car = apdat_.garage_[list1_[page_]];
			// The finally block clears dialog_ only if it still holds the dialog read here, so a
			// dialog assigned during handling survives.
			if(dialog_ != null){
				SubForm dialog = dialog_;
				try{
					// Result is a group index: the car switches to state 4 and is handed to that
					// group's mechanic work 6, and event 352 fires.
					if(dialog_.type_ == TYPE_ANALYSIS_GROUP){
						if(dialog_.result_ != -1){
							Group group = apdat_.groups_[dialog_.result_];
							car.ChangeState(4);
							group.SetMechanicWork(6, 0, true);
							group.SetCar(car);
							apdat_.ResetRoomObjects(group.id_);
							apdat_.save_.ints[8] = group.GetMainTalkChara();
							apdat_.ExecEvent(352, car.name_, null);
							
							// Save slot TYPE_BUILD_LIST counts the first three runs: 0 fires event
							// 460, 1 fires 461 and 2 fires 462. Afterwards, event 469 fires at
							// most once per calendar day, judged by comparing the three calendar
							// fields of lngs[22] with today's.
							if(apdat_.save_.ints[TYPE_BUILD_LIST] < 3){
								if(apdat_.save_.ints[TYPE_BUILD_LIST] == 0){
									apdat_.ExecEvent(460, null, null);
								} else if(apdat_.save_.ints[TYPE_BUILD_LIST] == 2){
									apdat_.ExecEvent(462, null, null);
								} else {
									apdat_.ExecEvent(461, null, null);
								}
								
								apdat_.save_.ints[TYPE_BUILD_LIST]++;
								apdat_.save_.lngs[22] = AppData.GetTimeMillis();
							} else {
								int[] date = Util.ArrayCopy(apdat_.GetCalendar(apdat_.save_.lngs[22], false));
								int[] todate = Util.ArrayCopy(apdat_.GetCalendar((int[])null, false));
								
								if(date[0] != todate[0] || date[1] != todate[1] || date[2] != todate[2]){
									apdat_.ExecEvent(469, null, null);
									apdat_.save_.lngs[22] = AppData.GetTimeMillis();
								}
							}
						
							apdat_.EndEvent(219);
							return Pop();
						}
					} else if(dialog_.type_ == 105){
						// result_ is a nitro delta for the car: positive values are taken from
						// stock, negative ones returned. Example: nitro 3 with +2 gives 5 and
						// SubNitro(2); -1 gives 2 and AddNitro(1, true). value2_ keeps the
						// previous amount.
						if(dialog_.result_ != 0){
							int v = dialog_.result_;
							
							value1_ = 1;
							value2_ = car.nitro_;
							car.nitro_ += v;
							
							if(v > 0){
								apdat_.SubNitro(v);
								game.ui.Toast.Add(LT("ナイトロを補充しました"), kairo.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
								apdat_.PlaySe(TYPE_SCRAP);
							} else {
								apdat_.AddNitro(-v, true);
								game.ui.Toast.Add(LT("ナイトロを回収しました"), kairo.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
								apdat_.PlaySe(TYPE_LEVELUP_MACHINE_PARTS);
							}
						}
					} else if(dialog_.type_ == TYPE_COMPOSE_MATERIAL){
						// On -1 the list is rebuilt from the car snapshot that command 2 stored in
						// object_. Cars no longer in the garage are dropped, indices are
						// recomputed because removals shift them, and page_ follows the dialog's
						// car. Example: [A, B, C] with B consumed becomes [A, C].
						if(dialog_.result_ != -1){
							return Pop(1);
						} else {
							dialog_.car_.UpdateEquipDurabilityRecord();
							
							List<Car> list = (List<Car>)object_;
							for(int i = list.Count - 1; i >= 0; i--){
								if(!apdat_.garage_.Contains(list[i])){
									list.RemoveAt(i);
								}
							}
							
							list1_ = new int[list.Count];
							for(int i = 0; i < list.Count; i++){
								list1_[i] = apdat_.garage_.IndexOf(list[i]);
								if(list[i] == dialog_.car_) {
									page_ = i;
								}
							}
							
							object_ = null;		
						}
					} else if(dialog_.type_ == TYPE_EQUIP_PARTS){
						if(dialog_.result_ != -1){
							return Pop(1);
						}
					} else if(dialog_.dialogId_ == 104){
						// State 4 is read before the skip, and only such a car is then removed
						// from the list. The screen closes when the list empties.
						if(dialog_.result_ == 0){	
							bool gar = (car.state_ == 4);
							GroupWorkDecideSkip(apdat_.groups_[apdat_.GetWorkCarGroup(car)]);
							if(gar){
								list1_ = RemoveGarageList(list1_, page_);
								page_ = AppData.ClampMax(page_, list1_.Length-1);
								if(list1_.Length == 0){
									return Pop();
								}									
							}
							return true;
						}
					} else if(dialog_.dialogId_ == 109){
						// Cancels group work only for cars in state 4 or 6 that a group is working
						// on.
						if(dialog_.result_ == 0){
							int group = -1;
							
							if(car.state_ == 4 || car.state_ == 6){
								group = apdat_.GetWorkCarGroup(car);
							}
							
							if(group != -1){
								GroupWorkDecideCancel(apdat_.groups_[group]);
							}
							
							return true;
						}
					} else if(dialog_.result_ == 0){
						if(dialog_.dialogId_ == 100){
							// Sale: record and add the price, strip the parts, fire the event,
							// then remove the car from both the garage and the list.
							int price = car.GetSalePrice();
							
							apdat_.AddReport(0, 5, price);
							apdat_.AddMoney(price, true);
							
							car.RemoveAllParts();
							
							apdat_.ExecEvent(TYPE_TECH_UPGRADE, LT(car.name_) + "\t" + YEN(price), null);
							
							apdat_.RemoveGarageCar(list1_[page_]);
							list1_ = RemoveGarageList(list1_, page_);

							// 売却して車が0になっていたらポップで戻る
							page_ = AppData.ClampMax(page_, list1_.Length-1);
							if(list1_.Length == 0){
								return Pop();
							}
						} else if(dialog_.dialogId_ == 102){
						} else if(dialog_.dialogId_ == 105){
							// Restore (state 5) costs medals, otherwise points. Durability is
							// refilled to spec 0, state returns to 0 and the game autosaves.
							if(car.state_ == 5){
								apdat_.SubMedal(car.GetRepairCoin(), 16, 4);
							} else {
								apdat_.SubPoint(car.GetRepairPoint());
							}
							
							car.durability_ = car.GetSpeck(0, true, true);
							car.ChangeState(0);
							
							car.UpdateEquipDurabilityRecord();
							apdat_.AutoSave();
							
							apdat_.ExecEvent(309, car.name_, null);
							return true;
						} else {
							return Pop();
						}
						return true;
					}
				} finally {
					if(dialog_ == dialog) dialog_ = null;
				}
				
			}
			
			int lastPage = page_;
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				// Example: with 3 cars, left from page 0 gives (0-1+3)%3 = 2. value1_ resets when
				// the page changes.
				page_ = (page_-1+list1_.Length) % list1_.Length;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+list1_.Length) % list1_.Length;
			}
			
			if(lastPage != page_) value1_ = 0;
			
			car = apdat_.garage_[list1_[page_]];
			// In the race machine screen, slot 0 is 5 when the entry has flag 128; otherwise it is
			// 7 for car_ and 5 for any other car.
			if(type_ == TYPE_RACE_MACHINE){
				if(entry_.Check(128)){
					commands_[0] = 5;		
				} else if(car_ == car){
					commands_[0] = 7; // おりる
				} else {
					commands_[0] = 5; // 決定
				}
			}
			
			game.ui.SwipeBox.SwipeItem[] items = swipeBox_.GetItems();
			for(int i = 0; i < items.Length; i++){
				bool available;
				// A command is enabled only while GetCommandInfo for this car is above 0.
				items[i].Enable = (GetCommandInfo(car, commands_[items[i].Index], out available) > 0);
			}
			
			// スワイプ選択
			if(swipeBox_.GetDecide() != -1){
				// The finally block cancels the decision even on return, so one swipe acts once.
				try{
					int siwa = swipeBox_.GetDecide();
					
					if(items[siwa].Enable){
						int command = commands_[siwa];
						
						if(command == 0){
							dialog_ = new SubForm(105);
							dialog_.car_ = car;
							return Push(dialog_);
						} else if(command == 1){
							// Checks the medal or point balance before asking. dialogId_ 105 sends
							// the confirmation to the repair branch above.
							if(car.state_ == 5){
								// レストア
								int coin = car.GetRepairCoin();
								if(!apdat_.CheckMedal(coin)){
									return Push(LT("GPメダルが足りません"), 2, coin);
								}
								
								dialog_ = MakeDialog(LT("", coin), LT(BUTTONSTR_HAI_IIE));
							} else {
								// 修理
								int point = car.GetRepairPoint();
								if(!apdat_.CheckPoint(point)){
									return Push(LT("<pic=pt>研究データが不足しています"), 1, point);
								}
								
								dialog_ = MakeDialog(LT("", point), LT(BUTTONSTR_HAI_IIE));
							}
							
							dialog_.dialogId_ = 105;
							return Push(dialog_);
						} else if(command == 2){
							// Snapshot of the listed cars, which the compose-material result
							// handler uses to rebuild list1_.
							List<Car> list = new List<Car>();
							for(int i = 0; i < list1_.Length; i++){
								list.Add(apdat_.garage_[list1_[i]]);
							}
							
							object_ = list;
							dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
							dialog_.car_ = car;
							return Push(dialog_);
						} else if(command == 3){
							// スクラップ
							apdat_.ClearTouchGuide(18);
							
							// Refused when 500 or more kits are stored. Otherwise the event fires
							// (350 the first time, 353 after that) and the group picker opens.
							if(store_.kits_.Count >= 500){
								return Push(LT("ｷｯﾄはこれ以上保管出来ません"));
							}
							
							if(!apdat_.CheckAlreadyEvent(350)){
								apdat_.ExecEvent(350, LT(car.name_), null);
							} else {
								apdat_.ExecEvent(353, LT(car.name_), null);
							}
							
							dialog_ = new SubForm(TYPE_ANALYSIS_GROUP);
							dialog_.car_ = car;
							return Push(dialog_);
						} else if(command == 4){
							// 分解
							dialog_ = MakeDialog(LT("<0>を分解して\nキットに戻します", LT(car.name_)), BUTTONSTR_HAI_IIE);
							dialog_.dialogId_ = 106;
							return Push(dialog_);
						} else if(command == 5){
							return Pop(list1_[page_]);
						} else if(command == 8){
							// 売却
							if(car.lock_) return true;
							
							// フェイムワークナンバー入ってる場合は売却不可
							if(car.IsFameEntry()) return true;
							
							// Counts equipped parts only to choose between the two sale messages.
							int n = 0;
							for(int i = 0; i < car.parts_.Length; i++){
								if(car.parts_[i] != null){
									n++;
								}
							}
							
							if(n > 0){
								dialog_ = MakeDialog(LT("パーツを倉庫に戻して、\n<1>で売却します\n<co=255,0,0>※データから削除されます</co>", LT(car.name_) + "\t" + YEN(car.GetSalePrice())), BUTTONSTR_HAI_IIE);
							} else {
								dialog_ = MakeDialog(LT("<0>を<1>で\n売却します\n<co=255,0,0>※データから削除されます</co>", LT(car.name_) + "\t" + YEN(car.GetSalePrice())), BUTTONSTR_HAI_IIE);
							}

							dialog_.dialogId_ = 100;
							return Push(dialog_);
						} else if(command == 7){
							// Command 7 closes with -99. Command 5 above closes with the car's
							// garage index.
							return Pop(-99);
						}
					}
				} finally {
					swipeBox_.CancelDecide();
				}
			}
			
			// マシン名の変更
			if(canvas_.CheckKeyPulse(67108864)){
				if(car != null){
					kfw.panel.MainPanel namePanel = new kfw.panel.MainPanel(LT("マシンの名前"), car.name_);
					namePanel.Show(canvas_, (JString name)=>{
						if(name != null){
							car.name_ = name;
						}
					});
					return true;
				}
			}
			
			// ワーク中の場合のスキップやキャンセル処理
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				// For a car under group work, value3_ 0 picks skip and 1 picks cancel.
				int grp = apdat_.GetWorkCarGroup(car);
				
				if(grp != -1){
					Group group = apdat_.groups_[grp];
					if(value3_ == 0){
						return GroupWorkSelectSkip(group);
					} else if(value3_ == 1){
						return GroupWorkSelectCancel(group);
					}
				}
			} else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)){
				Parts parts = car.parts_[select2_];
				// Opens the parts editor for slot select2_ unless the slot is empty and
				// IsPartsChangePossible fails.
				if(parts == null && !car.IsPartsChangePossible(select2_)){
					game.ui.Toast.Add(LT("その箇所に装備出来るパーツを持っていません"));
					return true;
				}
				
				dialog_ = new SubForm(TYPE_EQUIP_PARTS);
				dialog_.car_ = car;
				dialog_.parts_ = parts;
				dialog_.arg1_ = select2_;
				return Push(dialog_);
			} else if(apdat_.IsPushSoftLabel(3)){
				// 戻る
				return Pop();
			}
			
			return true;
		}
		
		/// <summary>
		/// Two wrapping choices. Choice 0 starts thread job 11 unless sysSave_.lngs[0] is 0 or
		/// less. Choice 1 pushes a RankForm with argument 1.
		/// </summary>
		private bool TYPE_CLEARPOINT_Update()
		{
			frame_++;

			int n = 2;
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				select_ = (select_ - 1 + n) % n;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				select_ = (select_ + 1 + n) % n;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				if(select_ == 0){
					if(apdat_.sysSave_.lngs[0] <= 0){
						return Push(LT("0Pは登録できません。"));
					}
					
					ThreadStart(11, null);
				} else {
					RankForm rankForm = new RankForm();
					rankForm.arg_ = new object[]{new JInteger(1)};
					return Push(rankForm);
				}
			} else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		}
		
		// ウェイト
		private bool TYPE_WAIT_Update()
		{
			// value1_ counts frames: a starting value of 30 pops on the 30th update.
			value1_--;
			if(value1_ <= 0){
				return Pop();
			}
			return true;
		}
		
		private bool TYPE_NEWS_Update()
		{
			// frame_ cycles 0 to 19. Enter, or in debug builds holding key state 64, advances a
			// page. Going past the last page or pressing back closes the screen and increments
			// save slot TYPE_LOGIN_NEWS.
			frame_ = (frame_+1) % 20;
			
			bool f = false;
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+pagesNum_) % pagesNum_;
			} if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+pagesNum_) % pagesNum_;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))){
				page_++;
				
				if(page_ >= pagesNum_){
					f = true;
				}
			}
			
			if(apdat_.IsPushSoftLabel(3)){
				f = true;
			}
			
			if(f){
				apdat_.save_.ints[TYPE_LOGIN_NEWS]++;
				return Pop();
			}
			
			return true;
		}
		
		// 担当グループ選択
		private bool TYPE_RACE_GROUP_Update()
		{
			// list1_ holds group indices. A group without members is refused, and the chosen index
			// goes to result_.
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+list1_.Length) % list1_.Length;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+list1_.Length) % list1_.Length;
			}
			
			Group group = apdat_.groups_[list1_[page_]];
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				if(group.GetMemberNum() == 0){
					return Push(MakeDialog(LT("メンバーがいません")));
				}
				result_ = list1_[page_];
				return Pop();
			} else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			
			return true;
		}


		// GROUP_SELECT|担当グループ選択
		// GROUP_LIST_FOR_RESEARCH|開発メンバーの決定
		private bool TYPE_RESEARCH_GROUP_Update()
		{
			// The dialog outcome depends on the screen. The evolution type answered 0 pops with
			// page_. A designer pick other than -1 pops with 0. Any other dialog answered 0 sets
			// result_ to page_.
			if(dialog_ != null){
				if(type_ == TYPE_EVOLUTION_GROUP){
					if(dialog_.result_ == 0){
						return Pop(page_);
					}
				} else if(dialog_.type_ == TYPE_DESIGNER_SELECT){
					if(dialog_.result_ != -1){
						return Pop(0);
					}
				} else if(dialog_.result_ == 0){
					result_ = page_;
					return Pop();
				}
				
				dialog_ = null;
			}
			
			// Read before the arrow keys, so Enter on this frame acts on the page shown before any
			// page change.
			Group group = apdat_.groups_[page_];
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+apdat_.groups_.Length) % apdat_.groups_.Length;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+apdat_.groups_.Length) % apdat_.groups_.Length;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				if(group.GetMemberNum() == 0){
					return Push(MakeDialog(LT("メンバーがいません")));
				}
				
				// A group whose work is occupied only fires an event. Otherwise each screen type
				// returns page_ or opens its next step.
				if(group.CheckWorkOccupy()){
					apdat_.ExecEvent(TYPE_OWNER_SKILL, null, null);
				} else {
					if(type_ == TYPE_RESEARCH_GROUP){
						result_ = page_;
						return Pop();
					} else if(type_ == TYPE_DEVCAR_GROUP){
						dialog_ = new SubForm(TYPE_DESIGNER_SELECT);
						dialog_.carData_ = carData_;
						dialog_.kit_ = kit_;
						dialog_.group_ = group_ = apdat_.groups_[page_];
						dialog_.data_ = data_;
						dialog_.drive_ = drive_;
						return Push(dialog_);
					} else if(type_ == TYPE_EVOLUTION_GROUP){
						return Push(LT("進化を開始しますか？\n※<0>は消費されます", ((DataPack)object_).GetName()), LT(BUTTONSTR_HAI_IIE));
					} else if(type_ == TYPE_TUNEUP_GROUP){
						result_ = page_;
						return Pop();
					} else if(type_ == TYPE_ANALYSIS_GROUP){
						result_ = page_;
						return Pop();
					}
				}
			} else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			
			return true;
		}
		
		private bool TYPE_TUNE_MACHINE_LIST_Update()
		{
			// A child result of -1 closes with result_ 0. Any other result keeps the list and
			// rescrolls to select_. Back returns -99.
			if(dialog_ != null){
				if(dialog_.result_ == -1){
					result_ = 0;
					return Pop();
				} else {
					int r = dialog_.result_;
					ScrollUpdate(list1_.Length, 6, select_);
					dialog_ = null;
					return true;
				}
			}
			
			ScrollControl(list1_.Length, 6);
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				if(list1_.Length > 0){
					dialog_ = new SubForm(TYPE_TUNE_MACHINE);
					dialog_.list1_ = list1_;
					dialog_.page_ = select_;
					dialog_.value1_ = value1_;
					return Push(dialog_);
				}
			} else if(apdat_.IsPushSoftLabel(3)){
                result_ = -99;
				return Pop();
			}
			
			return true;
		}
		
		private bool TYPE_TUNE_PARTS_LIST_Update()
		{
			// qlist1_ holds one id list per page. list3_ keeps the selection and list4_ the scroll
			// offset of each page.
			if(dialog_ != null){
				if(dialog_.result_ == -1){
					result_ = 0;
					return Pop();
				} else {
					int r = dialog_.result_;
					// Moves the selection to the position of id r on the current page. An id that
					// is not found leaves the selection as it was.
					for(int i = 0; i < qlist1_[page_].Length; i++){
						if(qlist1_[page_][i] == r){
							list3_[page_] = i;
							ScrollUpdate(qlist1_[page_].Length, 6, list3_[page_]);
							dialog_ = null;
							return true;
						}
					}
					dialog_ = null;
				}
			}
			
			list3_[page_] = ScrollControl(qlist1_[page_].Length, 6, list3_[page_]);
				
			int lastPage = page_;
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+qlist1_.Length) % qlist1_.Length;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+qlist1_.Length) % qlist1_.Length;
			}
			
			// Saves the old page's scroll offset and restores the new page's.
			if(page_ != lastPage){
				list4_[lastPage] = scrollValue_;
				scrollValue_ = list4_[page_];
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				if(qlist1_[page_].Length > 0){
					dialog_ = new SubForm(TYPE_TUNE_PARTS);
					dialog_.list1_ = qlist1_[page_];
					dialog_.page_ = list3_[page_];
					dialog_.value1_ = value1_;
					return Push(dialog_);
				}
			} else if(apdat_.IsPushSoftLabel(3)){
                result_ = -99;
				return Pop();
			}

			return true;
		}
		
		// RESEARCH_MAIN|研究
		private bool TYPE_LABORATORY_Update()
		{
			// Result is a group id: the item moves to state 2, research points are charged, the
			// group starts work 2, and new_ is cleared on the marked items.
			if(dialog_ != null){
				if(dialog_.result_ != -1){
					int groupId = dialog_.result_;
					Group group = apdat_.groups_[groupId];
					ItemData itemData = apdat_.itemData_[list1_[select_]];
					itemData.ChangeState(2);
					
					apdat_.save_.ints[8] = group.GetMainTalkChara();
					
					if(!apdat_.CheckAlreadyEvent(334)){
						apdat_.ExecEvent(334, LT(itemData.name_), null);
					} else {
						apdat_.ExecEvent(TYPE_BUILD_UPGRADE, LT(itemData.name_), null);
					}
					
					group.SetMechanicWork(2, 0, true);
					
					group.mecResearchItem_ = itemData.id_;
					group.mecCostPoint_ = itemData.devPoint_;
					apdat_.SubResearch(itemData.devPoint_);
					itemData.researchData_ = 0;
					apdat_.ResetRoomObjects(groupId);
					
					for(int i = 0; i < list2_.Length; i++){
						if(list2_[i] > 0){
							apdat_.itemData_[i].new_ = false;
						}
					}
					
					return Pop();
				}
				
				dialog_ = null;
			}
			
			ScrollControl(list1_.Length, 4);
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
			
				// The -1 entry pushes the tune machine list and closes this screen in the same
				// step.
				if(list1_[select_] == -1){
					Push(new SubForm(TYPE_TUNE_MACHINE_LIST));
					return Pop();
				} else {
					ItemData itemData = apdat_.itemData_[list1_[select_]];
					
					// Points are checked before the event or the group picker runs.
					if(!apdat_.CheckPoint(itemData.devPoint_)){
						return Push(LT("<pic=pt>研究データが不足しています"), 1, itemData.devPoint_);
					}
					
					apdat_.ExecEvent(TYPE_EVOLUTION, LT(itemData.name_), null);
					
					dialog_ = new SubForm(TYPE_RESEARCH_GROUP);
					dialog_.itemData_ = itemData;
					return Push(dialog_);
				}
			} else if(apdat_.IsPushSoftLabel(3)){
				for(int i = 0; i < list2_.Length; i++){
					if(list2_[i] > 0){
						apdat_.itemData_[i].new_ = false;
					}
				}
				
				return Pop();
			}
			
			return true;
		}

		// サーキット情報を表示する
		private bool TYPE_CIRCUIT_INFO_Update()
		{
			// Paging is active only while ltCheck_ is set. oldPage_ ensures circuit_ and the
			// entry's first circuit id change only on an actual page change.
			if(ltCheck_){
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
					page_ = (page_-1+list1_.Length) % list1_.Length;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
					page_ = (page_+1+list1_.Length) % list1_.Length;
				}
				
				if(oldPage_ != page_){
					circuit_ = apdat_.circuitData_[list1_[page_]];
					entry_.circuits_[0][0] = circuit_.id_;
					oldPage_ = page_;
				}
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
		
			return true;
		}

		// SPONSOR
		private bool TYPE_SPONSOR_INFO_Update()
		{
			if(dialog_ != null){
				if(dialog_.result_ == 0){
					SponsorData sponsorData = apdat_.sponsorData_[list1_[page_]];
					
					apdat_.SponsorCancel(sponsorData);
					apdat_.ExecEvent(TYPE_MEC_TRAINING_SELECT, null, null);
					return Pop();
				}
				dialog_ = null;
			}
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+list1_.Length) % list1_.Length;
			} if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+list1_.Length) % list1_.Length;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				SponsorData sponsorData = apdat_.sponsorData_[list1_[page_]];
				
				// Cancelling is blocked while the building's current sponsor has cancelLock_.
				if(building_ != null && building_.GetSponsor() != null && building_.GetSponsor().cancelLock_){
					return true;
				}

				dialog_ = MakeDialog(LT("<0>との\nｽﾎﾟﾝｻｰ契約を解除します", sponsorData.name_), BUTTONSTR_HAI_IIE);
				return Push(dialog_);
			} else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		}

		private bool TYPE_SPONSOR_CONTRACT_Update()
		{
			// Answer 0 toggles the contract: a sponsor other than the building's current one is
			// contracted, otherwise the current one is cancelled. Either way new_ is cleared on
			// the marked sponsors and the screen pops with 0.
			if(dialog_ != null){
				if(dialog_.result_ == 0){
					SponsorData sponsorData = apdat_.sponsorData_[list1_[page_]];
					
					if(building_.GetSponsor() != sponsorData){
						apdat_.SponsorContract(sponsorData, building_);
						apdat_.save_.ints[8] = sponsorData.character_;
						apdat_.ExecEvent(TYPE_RACE_READY_RETRY, LT(sponsorData.name_) + "\t" + LT(sponsorData.post_), null);
					} else {
						apdat_.SponsorCancel(sponsorData);
						apdat_.ExecEvent(TYPE_MEC_TRAINING_SELECT, null, null);
					}
					
					for(int i = 0; i < apdat_.sponsorData_.Length; i++){
						if(list2_[i] > 0){
							apdat_.sponsorData_[i].new_ = false;
						}
					}
					
					return Pop(0);
				}
				dialog_ = null;
			}
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_ = (page_-1+list1_.Length) % list1_.Length;
			} if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_ = (page_+1+list1_.Length) % list1_.Length;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				SponsorData sponsorData = apdat_.sponsorData_[list1_[page_]];
				
				if(building_.GetSponsor() != sponsorData){
					return Push(LT("<0>と\nｽﾎﾟﾝｻｰ契約を結びます", sponsorData.name_), BUTTONSTR_HAI_IIE);
				} else {
					return Push(LT("<0>との\nｽﾎﾟﾝｻｰ契約を解除します", sponsorData.name_), BUTTONSTR_HAI_IIE);
				}
			} else if(apdat_.IsPushSoftLabel(3)){
				// Leaving with back also clears new_ on each sponsor whose list2_ slot is above
				// zero.
				for(int i = 0; i < apdat_.sponsorData_.Length; i++){
					if(list2_[i] > 0){
						apdat_.sponsorData_[i].new_ = false;
					}
				}
				
				return Pop();
			}
			return true;
		}
	}
}
