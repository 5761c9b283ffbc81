/*
 * Per-frame Update handlers for three SubForm kinds: button dialogs (plain, or an item purchase
 * when dialogExtension_ is set), the training and level-up screen, and the car-repair picker.
 * Training is a mode_ state machine. In mode_ 0 it waits for input, charges the cost, computes
 * stat gains into list2_ and queues a ReserveTask. Modes 1 and 2 play a result animation timed by
 * frame_. A confirm after that applies the queued task through ProcessReserveTask and returns to
 * mode_ 0, or for level-ups applies the next level. Dialogs these handlers push are stored in
 * dialog_ and read back at the start of a later update.
 */
using kairo.unity.form;
using System;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.util;
using main;
using data;
using kairo.common.cfg;
using System.Collections.Generic;
using game;
using game.factory;

namespace form
{
	public partial class SubForm
	{
		// TYPE_DIALOG 用 Update
		bool TYPE_DIALOG_Update()
		{
			// 毎フレーム更新する処理
			frame_++;

			// ダイアログ付きの場合
			if(dialogExtension_!=null){
				if(dialog_!=null){
					// In the purchase variant, -1 from the nested dialog closes this form. Any
					// other answer sets switch1_, and from then on each update stops early
					// whenever AcquireBalance returns true.
					if(dialog_.result_==-1){
						return Pop();
					}else{
						switch1_=true;
					}
					dialog_=null;
				}
				if(switch1_){
					// TJポイントすでにチェック済みだったら
					if(system.form.TapjoyForm.AcquireBalance()){
						return true;
					}
				}

				// 以降、ダイアログ付きでTJ P確認してない場合
				int itemIndex=dialogExtension_[0];

				if(textLay_!=null){
					textLay_.Frame();
				}
				
				ItemData itemDataMedal=apdat_.itemData_[2];
				ItemData item = apdat_.itemData_[itemIndex];
				
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
					select_=(select_+1)%2;
				}else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
					// Adding 2 before the modulo keeps the result non-negative, since C# % keeps
					// the sign: select_ 0 wraps to (0-1+2)%2 = 1.
					select_=(select_-1+2)%2;
				}else if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
					// A medal amount of zero in value2_ turns the two buttons into shop or
					// offerwall links. Pop(0) then removes this dialog under the pushed form.
					if(value2_==0){
						if(select_==0){
							SubForm newForm=new SubForm(TYPE_TREASURE_SHOP);
							newForm.arg1_=1;
							Push(newForm);
						}else{
							system.form.TapjoyForm.ShowOfferwall();
						}
						return Pop(0);
					}else{
						if( select_==1 ){	// いいえ
							return Pop();
						}

						// はい
						if(!apdat_.CheckMedal(value2_)){	// GPメダルが不足
							// This shortage dialog comes back through dialog_ above. -1 closes the
							// purchase, and any other answer sets switch1_.
							dialog_ = MakeDialog( LT( "GPメダルが不足しています" ), 2, (long)value2_ );
							return Push( dialog_ );
						}
						else{
							// Medals are deducted before the gift form is pushed. The gift form
							// receives the chosen item with option value1_.
							apdat_.SubMedal( value2_ , 19, 4 );
							SubForm newForm=new SubForm(TYPE_WAIRO_GIFT);
							newForm.data_=new DataPack(apdat_.itemData_[itemIndex]).SetOption(value1_);
							Push(newForm);
							// 自分自身を破棄
							return Pop(0);
						}
					}
				}
				// MENUボタン＞＞中止
				else if(apdat_.IsPushSoftLabel(3)){
					return Pop();	// 自分をポップ
				}
			}
		
			else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				select_=(select_+1)%selectButtons_.Length;
			}else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				// The plain dialog wraps over however many buttons selectButtons_ holds.
				select_=(select_-1+selectButtons_.Length)%selectButtons_.Length;
			}else if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || 
					 (Config.DEBUG_CMD && canvas_.CheckKeyState(64))){
				// result_ keeps the chosen button index, which the form that stored this dialog
				// later reads as dialog_.result_.
				result_=select_;
				formMan_.Pop();
				if(type_==16){
					if(result_==0){
						Canvas.OpenBrowser(Config.URL_SITE);
					}
				}
			}
			// MENUボタン＞＞中止
			else if(apdat_.IsPushSoftLabel(3)){
				// Cancelling pops without assigning result_.
				formMan_.Pop();
			}
			return true;
		}

		// TYPE_TRAINING用 Update
		bool TYPE_TRAINING_Update()
		{
			if(dialog_!=null){
				int requestCode=dialog_.dialogId_;
				// Dialog 112 is the medal refill confirmation built below. On the first button,
				// the medal count stored in its arg1_ is spent and energy is filled to max.
				if(requestCode==112 && dialog_.result_==0){
					apdat_.SubMedal(dialog_.arg1_, 15, 4);
					chara_.energy_=chara_.GetEnergyMax();
					apdat_.ExecEvent(434,chara_.name_);
				}
				dialog_=null;
			}
			
			int prevMode=mode_;
			
			// 自動回復
			chara_.UpdateEnergy();

			// 待機
			if( mode_==0 ){
				// トレーニング
				if( type_==TYPE_TRAINING ){
					ScrollControl(list1_.Length,5);
					if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
						page_=(page_-1+list3_.Length)%list3_.Length;
					}else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
						// Pages cycle over the character indices in list3_. Switching characters
						// records the pre-update energy in value4_.
						page_=(page_+1+list3_.Length)%list3_.Length;
					}
					
					if(chara_!=apdat_.characters_[list3_[page_]]){
						chara_=apdat_.characters_[list3_[page_]];
						value4_=chara_.energy_;
						chara_.UpdateEnergy();
					}
					
					if(!apdat_.CheckAlreadyEvent(361) && chara_.Check(4L)){
						apdat_.ExecEvent(361);
					}else{
						if(!apdat_.CheckAlreadyEvent(442)){
							EntryData eD=apdat_.entryData_[22];
							// IOが登録してある場合
							if(eD.state_==1 && eD.highRank_!=0){
								apdat_.ExecEvent(442,eD.GetName());
							}
						}
					}

					if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
						// アイテムを選択した場合
						if(list1_[select_]!=-1){
							TrainingData td=apdat_.trainingData_[list1_[select_]];
							// The money check comes first, so neither the special events nor the
							// training run without funds.
							if(!apdat_.CheckMoney(td.GetCost(chara_))){
								return Push(LT("お金が足りません"),0,td.GetCost(chara_));
							}

							// 尽くしが可能な場合
							if(td.cost_<0 && chara_.Check(8L)){
								apdat_.save_.ints[8]=chara_.id_;
								apdat_.ExecEvent(435);
								return true;
							// イベント開始
							}else if(chara_.energy_<td.stamina_){
								apdat_.save_.ints[8]=chara_.id_;
								apdat_.ExecEvent(140);
								return true;
							}else{
								// Only positive costs are charged and reported. A negative cost_
								// is turned into value3_ below.
								if(0<td.cost_){
									apdat_.AddReport(1,2, td.GetCost( chara_ ) );
									apdat_.SubMoney(td.GetCost(chara_),true);
									formMan_.DrawAllForms();
								}
								mode_=1;
								frame_=0;
								
								// 大成功チェック
								bool bigBonus=false;
								// A big success is certain when save slot 37, which each paid
								// training raises below, equals 2. Otherwise slot 38 sets a
								// percentage that tension scales. For example, slot 38 at 3 gives
								// 30, and tension 4 makes it 30*150/100 = 45, so a roll of
								// Random(100) below 45 succeeds. Tension 0 gives 0, tension 1
								// halves it, and other tensions leave it as is.
								if(td.cost_>0){
									if(apdat_.save_.ints[37]==2){
										bigBonus=true;
									}
									int append=apdat_.save_.ints[38];
									int appendThreshold=0;
									if(append>=5){
										appendThreshold=50;
									}else if(append>=4){
										appendThreshold=40;
									}else if(append>=3){
										appendThreshold=30;
									}else if(append>=2){
										appendThreshold=20;
									}
									
									if(chara_.tension_==0){
										appendThreshold=0;
									}
									if(chara_.tension_==1){
										appendThreshold=appendThreshold*50/100;
									}
									if(chara_.tension_==3){
										appendThreshold=appendThreshold*120/100;
									}
									if(chara_.tension_==4){
										appendThreshold=appendThreshold*150/100;
									}
									if(main.Util.Random(100)<appendThreshold){
										bigBonus=true;
									}
								}

								// オーラ使用時は大成功なし
								if(chara_.auraLevel_!=-1)
								{
									bigBonus = false;
									chara_.UseAura(0);
								}
								// Any other member of the group holding a trigger for skill 114
								// produces trainingCheer_, and that also cancels the big success.
								if(chara_.useAuraType_!=0){
									Group g=apdat_.groups_[ chara_.GetGroup() ];
									SkillData skill=apdat_.skillData_[114];
									List<Character> members = new List<Character>();
									foreach(Character ch in g.GetMembers()){
										if(ch != chara_){
											members.Add(ch);
										}
									}
									trainingCheer_ = apdat_.SetPutSkillTrigger(g,members.ToArray(),new int[]{114});
									if(trainingCheer_!=null){
										bigBonus=false;
									}
								}

								list2_=apdat_.GetTrainingUpStatus(td, chara_,bigBonus,trainingCheer_,out trainingBigBonus_);
								value3_=0;
								// A negative-cost training yields value3_, the negated cost. It is
								// scaled by AURAPARAM[level][2] percent, with the level forced to
								// 0 when cheered. For example, a cost of -200 with a factor of 150
								// gives 300.
								if(td.cost_<0){
									value3_=-td.GetCost(chara_);
									if(chara_.useAuraType_==0 || trainingCheer_!=null){
										int auraLevel=chara_.useAuraLevel_;
										if(trainingCheer_!=null){
											auraLevel=0;
										}
										value3_=value3_*Character.AURAPARAM[auraLevel][2]/100;
									}
								}
								
								// value2_ counts the stats with a nonzero gain. When it is zero,
								// the animation jumps ahead and the frame-13 sound is skipped.
								value2_=0;
								for(int i=0;i<list2_.Length;i++){
									if(list2_[i]!=0)value2_++;
								}

								// コスト > 0 の場合はトレーニング回数を加算する
								if( td.cost_>0 ){
									// The clamp stops the counter from overflowing past
									// int.MaxValue-1.
									apdat_.save_.ints[37]=AppData.ClampMax(
										apdat_.save_.ints[37]+1,int.MaxValue-1);
									apdat_.ClearTouchGuide( 11 );
								}
								
								// Gains are not applied yet. They wait in this task and are
								// applied by ProcessReserveTask when the player confirms in mode
								// 2.
								ReserveTask task=new ReserveTask(ReserveTask.Type.Training,null);
								task.AddData(new DataPack(chara_),new DataPack(td));
								task.AddArgs(list2_);
								task.AddArgs(value3_);

								apdat_.PushReserveTask(task);
								
								apdat_.AutoSave();
							}
						}
					}
					// MENUボタン＞＞中止
					else if(apdat_.IsPushSoftLabel(3)){
						// Leaving clears the new_ flag on every listed training.
						for(int i=0;i<list1_.Length;i++){
							apdat_.trainingData_[list1_[i]].new_=false;
						}
						
						return Pop();	// 自分をポップ
					}
					else if( apdat_.IsPushSoftLabel( 32 ) ){
						return Push( new SubForm( TYPE_STATUS_HINT ) );
					}
					else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2))
					{
						// Missing energy times heal time gives the seconds to skip; for example, 3
						// points at 600 each is 1800 seconds. The medal price is at least 1, and
						// it is confirmed through dialog 112.
						long sec = (chara_.GetEnergyMax() - chara_.energy_) * chara_.GetEnergyHealTime();
						if(sec > 0)
						{
							int medal = AppData.ClampMin(game.factory.TimeManager.GetSkipTimeMedal(sec), 1);
							if( !apdat_.CheckMedal(medal) ){
								return Push("",2,medal);
							}
							dialog_ = MakeDialog(LT("",medal),LT(BUTTONSTR_HAI_IIE));
							dialog_.dialogId_ = 112;
							dialog_.arg1_ = medal;
							return Push(dialog_);
						}
					}
				}else if(type_==TYPE_LEVELUP){
					// Level-ups skip input and start the animation at once.
					mode_=1;
					frame_=0;
				}
			}
			// 実行中
			else{
				frame_++;
				// ボタンを押した場合は結果見せて終わり
				if(mode_==1 && frame_<50 && canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
					frame_=50;
				}
				if(mode_==2 && frame_<69 && canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
					frame_=69;
				}
				// 演出用機能を外す
				if(mode_==1 && frame_>=34 && chara_.useAuraType_==0){
					chara_.useAuraType_=-1;
				}
				// Mode 2 starts at frame 5, or at 52 when no stat changed. The sound here covers
				// negative-cost trainings even when frame 13 is skipped.
				if(mode_==1 && frame_>=58){
					mode_=2;
					frame_=5;
					if(value2_==0){
						frame_=52;
					}

					if(type_==TYPE_TRAINING && apdat_.trainingData_[list1_[select_]].cost_<0){
						apdat_.PlaySe(7);
					}
					if(chara_.useAuraType_==0){
						chara_.useAuraType_=-1;
					}
				}
				if(mode_==2 && frame_==13){
					if(type_==TYPE_LEVELUP){
						apdat_.PlaySe(7);
					}else{
						TrainingData td=apdat_.trainingData_[list1_[select_]];
						if(value2_>0 || td.cost_<0){
							apdat_.PlaySe(7);
						}
					}
				}
				// もう一回
				if(mode_==2 && 69<frame_ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
					if(type_==TYPE_TRAINING){
						TrainingData td=apdat_.trainingData_[list1_[select_]];
						// Processing the queued task applies the gains. Resetting mode_, frame_
						// and the bonus and cheer state readies the next training.
						apdat_.ProcessReserveTask();
						apdat_.AutoSave();
						mode_=0;
						frame_=0;
						trainingBigBonus_=false;
						trainingCheer_=null;
					}
					else{
						// For level-ups, ary1_ at page_ supplies the level increase in element 1.
						// Energy is refilled, list2_ is added to the stats, and the form pops when
						// NextLevelUp reports no further level.
						int[] levelUp=(int[])ary1_.ElementAt(page_);
						chara_.level_+=levelUp[1];
						if(chara_.energy_<chara_.GetEnergyMax()){
							chara_.energy_=chara_.GetEnergyMax();
						}
						for(int i=0;i<list2_.Length;i++){
							chara_.status_[i]+=list2_[i];
						}
						if(!NextLevelUp()){
							return Pop();
						}
					}
				}
			}
			return true;
		} // TYPE_TRAINING 用
		// TYPE_REPAIR_CAR 用 Update
		bool TYPE_REPAIR_CAR_Update()
		{
			// arg1_ selects the group, and list1_ holds the garage indices that page_ cycles
			// through.
			Group g=apdat_.groups_[arg1_];
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)){
				page_=(page_-1+list1_.Length)%list1_.Length;
			}else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)){
				page_=(page_+1+list1_.Length)%list1_.Length;
			}
			
			if(apdat_.IsPushSoftLabel(13)){
				// Cancelling marks result_ -99 and clears the group's repair target.
				result_=-99;
				g.repair_=null;
				return Pop();
			}

			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)){
				Car repair=apdat_.garage_[list1_[page_]];
				// A car is assigned to only one group, so any other group's repair_ pointing at it
				// is cleared first.
				for(int i=0;i<apdat_.groups_.Length;i++){
					if(apdat_.groups_[i].repair_==repair){
						apdat_.groups_[i].repair_=null;
					}
				}
				g.repair_=repair;
				// When the group is already in work mode 3, mecTime_ is zeroed before
				// SetMechanicWork restarts that work.
				if(g.mecWork_==3){
					g.mecTime_=0;
				}
				g.SetCar(repair);
				g.SetMechanicWork(3,0,true);
				Character c=null;
				if(g.driver_!=-1){
					c=apdat_.characters_[g.driver_];
				}
				apdat_.ResetRoomObjects(g.id_);
				result_=0;
				// Popup messages with id 100 are removed first, so only the newest repair notice
				// shows.
				apdat_.RemovePopupMessages(100);
				apdat_.AddPopupMessage(0,
					LT("<co=000080><0></co>の修理を指示しました",repair.name_),
					100,
					3,
					TYPE_TALENT_MENU,
					0);
				return Pop();
			}else if(apdat_.IsPushSoftLabel(3)){
				return Pop();
			}
			return true;
		} // TYPE_REPAIR_CAR
	}
}
