using System;
using System.Collections.Generic;
using kairo;
using UnityEngine;
using kairo.unity.form;
using system;
using system.friend.ui;
using data;
using main;
using game;
using UnityEngine.Purchasing;
using game.ui;
using game.map;

namespace form
{

public partial class SubForm : MyFormBase , java.lang.JRunnable {
private bool TYPE_BOX_OPEN_Update() {
		frame_ ++;
		if( canvas_.CheckKeyPulse( 1048576 ) ) {
			Store store_l = Store.GetInstance();
			for(int i=0;i<ary1_.Size();i++) {
				object[] data_l = (object[])ary1_.ElementAt(i);
				DataPack pack_l = (DataPack)data_l[1];
				
					if(pack_l.type_==4) {
						store_l.Add(pack_l.Get<ItemData>(),pack_l.opt_[0]);
					} else
					if(pack_l.type_==1) {
						store_l.Add(pack_l.Get<Parts>(),true);
					} else
					if(pack_l.type_==9) {
						store_l.Add(pack_l.Get<CarKit>());
					}
			}
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_FRIENDAUB_EDIT_Update() {
		for(int i=ary1_.Size()-1;i>=0;i--) {
			int[] anim = (int[])ary1_.ElementAt(i);
			anim[3] ++;
			if(anim[3]>=apdat_.resCom_.seb[anim[2]].GetMaxFrame()) {
				ary1_.RemoveElementAt(i);
			}
		}
		
		if( canvas_.CheckKeyPulse( 1048576 )) {
			AubBonusData aub_data_l = apdat_.aubBonusData_[selects_[0]];
			int aub_l = selects_[1];
			int save_l = 101+aub_data_l.aubs_[aub_l];
			if(aub_data_l.setup_[aub_l]) {
				aub_data_l.SetAub(aub_l,false);
				apdat_.save_.ints[save_l] += 10;
				ary1_.Add(new int[] {aub_data_l.id_,aub_l,TYPE_BUILD_INFO,0});
				apdat_.PlaySe(TYPE_MEMBERLIST);
			} else
			if(apdat_.save_.ints[save_l] >= 10) {
				aub_data_l.SetAub(aub_l,true);
				apdat_.save_.ints[save_l] -= 10;
				ary1_.Add(new int[] {aub_data_l.id_,aub_l,TYPE_HEAD_SELECT,0});
				apdat_.PlaySe(7);
			} else {
				Toast.Add(LT("<0>がありません",apdat_.aubItemData_[aub_data_l.aubs_[aub_l]].name_));
			}
			
		} else
		if(apdat_.IsPushSoftLabel(3)) {
			if(flist1_[6] != apdat_.aubBonusData_[6].GetValue()) {
				apdat_.mapFactory_.UpdateEnviroments(true);
			}
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_FRIENDAUB_GET_Update() {
		frame_ ++;
		if(frame_>=15) {
			switch1_ = true;
		}
		if(switch1_ && canvas_.CheckKeyPulse( 1048576 )) {
			if(!apdat_.CheckAlreadyEvent(417)) {
				apdat_.ExecEvent(417,null,null);
			}
			return Pop();
		} else
		if(apdat_.IsPushSoftLabel(TYPE_TUNE_PARTS)) {//編集
			return Push( new SubForm(TYPE_FRIENDAUB_EDIT) );
		}
		return true;
	}
	
	private bool TYPE_LICENSE_ACQUIRE_Update() {
		if(frame_==3) {
			CreateConfetti();
		}
		UpdateConfetti();
		
		frame_ ++;
		if(frame_>=10 && canvas_.CheckKeyPulse( 1048576 )) {
			license_.ChangeState(2);
			apdat_.save_.ints[TYPE_ENTRY_LIST] = license_.id_;
			
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_TECH_UPGRADE_Update() {
		if(ary1_!=null && ary1_.Size()>0) {
			ScrollControl(ary1_.Size(),3);
		}
		
		ItemData money = apdat_.itemData_[200];
		if(canvas_.CheckKeyRepeat( 65536 )) {
			page_ = (page_-1+list1_.Length)%list1_.Length;
		} else 
		if(canvas_.CheckKeyRepeat( 262144 )) {
			page_ = (page_+1+list1_.Length)%list1_.Length;
		}
		if(ary1_==null || technology_ != apdat_.technologyData_[list1_[page_]]) {
			technology_ = apdat_.technologyData_[list1_[page_]];
			int tech_level_l = technology_.level_;
			try {
				technology_.level_ ++;
				ary1_ = new java.util.Vector();
				if(technology_.reinforceType_ != -1) {
					int vx_l = technology_.GetReinforceValue(technology_.level_ )
							  -technology_.GetReinforceValue(technology_.level_ -1);
					DataPack pack_l;
					if(technology_.reinforceType_ < 100) {//ボディスタイル
						pack_l = new DataPack(apdat_.bodyStyleData_[technology_.reinforceType_ ]);
					} else {//パーツ
						pack_l = new DataPack(
							apdat_.partsTypeData_[technology_.reinforceType_ %100]);
					}
					ary1_.Add(new object[] {1,pack_l,
						LT("<co=60,100,200><0></co>の性能が<co=60,100,200><1>%</co>向上",
							pack_l.GetName()+"\t"+vx_l)});
				}
				for(int i=0;i<apdat_.itemData_.Length;i++) {
					ItemData item_l = apdat_.itemData_[i];
					if(item_l==null || item_l.state_ != 0) {
						continue;
					}
					if(item_l.appearTechnology_[technology_.id_] != technology_.level_) {
						continue;
					}
					
					bool cf_l = true;
					for(int j=0;j<item_l.appearTechnology_.Length;j++) {
						if(j==technology_.id_) {
							continue;
						}
						if(item_l.appearTechnology_[j]>=0 &&
							item_l.appearTechnology_[j]>apdat_.technologyData_[j].level_) {
							cf_l = false;
						}
					}
					if(cf_l) {
						ary1_.Add(new object[] {0,new DataPack(item_l),
							LT("<co=60,100,200><0></co>が研究可能",item_l.name_)});
					}
				}
				for(int i=0;i<apdat_.rankBonusTable_.Length;i++) {
					RankBonusData bonus_l = apdat_.rankBonusTable_[i];
					if(bonus_l==null || bonus_l.state_!=1) {
						continue;
					}
					if(bonus_l.technology_[technology_.id_]==technology_.level_ && bonus_l.CheckPass()) {
						for(int j=0;j<bonus_l.sales_.Length;j++) {
							
						int[] sale_l = bonus_l.sales_[j];
						DataPack sale_pack_l = apdat_.UnpackElements(sale_l[0]);
						string sale_item_name_l = null;
						if(sale_pack_l.type_==3) {
							sale_item_name_l = sale_pack_l.Get<CarData>().name_;
						} else 
						if(sale_pack_l.type_==1) {
							sale_item_name_l = sale_pack_l.Get<Parts>().GetName();
						} else 
						if(sale_pack_l.type_==4){
							ItemData item_l = sale_pack_l.Get<ItemData>();
							if(item_l.state_==2) {
								ary1_.Add(new object[] {0,sale_pack_l,
									LT("<co=60,100,200><0></co>が研究可能",item_l.name_)});
							} else {
								sale_item_name_l = item_l.name_;
							}
						}
						if(sale_item_name_l!=null) {
							ary1_.Add(new object[] {0,sale_pack_l,
								LT("<co=60,100,200><0></co>を入荷",sale_pack_l.GetName()) }); 
						}
						}
					}
				}
			} finally {
				technology_.level_ = tech_level_l;
			}
		}
		if(canvas_.CheckKeyPulse( 1048576 )) {
			if(building_==null) {
				return Push(LT("作業可能な研究所がありません"));
			}
			int price_l = technology_.GetLevelUpCost();
			if(money.GetStock()<price_l) {
				return Push(LT("<0>が不足しています",money.name_));
			}
			return Pop(0);
		} else
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_BUILD_UPGRADE_Update() {
		if(ary1_.Size()>0) {
			ScrollControl(ary1_.Size(),3);
		}
		if( canvas_.CheckKeyPulse( 1048576 )) {
			if(!apdat_.CheckMoney(building_.GetUpgradeCost(-1))) {
				return Push(LT("お金が足りません"), 0,building_.GetUpgradeCost(-1));
			}
			return Pop(0);
		} else
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}
	private bool TYPE_OWNER_SKILL_Update() {
		frame_ ++;
		if(mode_ == 0) {
			if(frame_ == 25) {
				apdat_.PlaySe(7);
			}
			if(frame_ == 27) {
				ary1_ = new java.util.Vector();
				apdat_.PlayJingle(5,20);
				DataPack pack_l = null;
				
				int rate_l = 30;
				if(value1_==1) {
					rate_l = 50;
				}
				if(value1_==2) {
					rate_l = 110;
				}
				if(value1_==3) {
					rate_l = 180;
				}
				rate_l += rate_l*Util.Random(20)/100;
				int char_bonus_l = apdat_.save_.ints[TYPE_GARAGE]-1;
				char_bonus_l = AppData.ClampMax(char_bonus_l,TYPE_DESIGNER_SELECT);
				if(skill_.id_ == 1) {//資産運用
					int point_l = 10000+char_bonus_l*1000+char_bonus_l*char_bonus_l*50;
					point_l = Util.GetRoundValue(point_l*rate_l/100);
					pack_l = new DataPack(apdat_.itemData_[0]);
					pack_l.SetOption(point_l);
					text_ = LT("資産を運用して\n<co=60,100,200><0></co>儲かりました!!",YEN(pack_l.opt_[0]));
				}
				if(skill_.id_ == 2) {//自由研究
					int point_l = 50+char_bonus_l*2;
					point_l = Util.GetRoundValue(point_l*rate_l/100);
					pack_l = new DataPack(apdat_.itemData_[1]);
					pack_l.SetOption(point_l);
					text_ = LT("自由研究に励み\n<pic=pt>研究データを<co=60,100,200><0>P</co>\n発見しました!!",pack_l.opt_[0]);
				}
				if(skill_.id_ == 0) {//指導
					int exp_l = 100+char_bonus_l*2+char_bonus_l*char_bonus_l*15/100;
					pack_l = new DataPack(0);
					pack_l.SetOption(exp_l);
					int count_l = 0;
					for(int i=0;i<qlist1_.Length;i++) {
						Character chara_l = apdat_.characters_[qlist1_[i][0]];
						chara_l.exp_ += exp_l;
						int levelup_l =0;
						while(chara_l.GetNextExp()!=-1 && chara_l.exp_ >= chara_l.GetNextExp()) {
							chara_l.exp_ -= chara_l.GetNextExp();
							levelup_l++;
							chara_l.level_ ++;
						}
						qlist1_[i][5] = 1;
						qlist1_[i][6] = 0;
						qlist1_[i][7] = levelup_l;
						count_l ++;
					}
					text_ = LT("<0>人への指導が成功し、\n<co=60,100,200><1>P</co>の経験が積めました!!",count_l+"\t"+pack_l.opt_[0]);
				}
				if(skill_.id_ == 3) {//休憩
					int point_l = rate_l;
					if(value1_==1) {
						point_l = 30;
					}
					if(value1_==2) {
						point_l = TYPE_SPONSOR_PAY;
					}
					if(value1_==3) {
						point_l = 100;
					}
					pack_l = new DataPack(0);
					pack_l.SetOption(point_l);
					int count_l = 0;
					for(int i=0;i<qlist1_.Length;i++) {
						Character chara_l = apdat_.characters_[qlist1_[i][0]];
						chara_l.energy_ = AppData.ClampMax(chara_l.energy_ + 
								chara_l.GetEnergyMax()*point_l/100,
								chara_l.GetEnergyMax());
						qlist1_[i][5] = 1;
						qlist1_[i][6] = 0;
						count_l ++;
					}
					text_ = LT("美味しい料理を食べて\n気力が<co=60,100,200><0>%</co>回復しました!!",pack_l.opt_[0]);
				}
				if(skill_.id_ == 4) {//演奏会
					int grade_l = 1;//>0上昇幅
					int count_l = 1;//士気上昇メンバー数
					if(value1_==1) {
						grade_l = 1;
						count_l = AppData.ClampMin(qlist1_.Length*30/100,1);
					}
					if(value1_==2) {
						grade_l = 2;
						count_l = AppData.ClampMin(qlist1_.Length*TYPE_RESEARCH_GROUP/100,1);
					}
					if(value1_==3) {
						grade_l = 3;
						count_l = AppData.ClampMin(qlist1_.Length*TYPE_OFFER/100,1);
					}
					pack_l = new DataPack(0);
					pack_l.SetOption(grade_l);
					int[] shuffle_l = new int[qlist1_.Length];
					for(int i=0;i<shuffle_l.Length;i++) {
						shuffle_l[i] = i;
					}
					for(int i=0;i<shuffle_l.Length;i++) {
						Util.ArrayChange(shuffle_l,i,Util.Random(shuffle_l.Length));
					}
					for(int i=0;i<shuffle_l.Length-1;i++) {
						for(int j=shuffle_l.Length-1;j>i;j--) {
							if(!apdat_.characters_[qlist1_[shuffle_l[j-1]][0]].Check(4L) &&
										apdat_.characters_[qlist1_[shuffle_l[j  ]][0]].Check(4L)) {
								 Util.ArrayChange(shuffle_l,j-1,j);
							}
						}
					}
					for(int i=0;i<count_l;i++) {
						int ii = shuffle_l[i];
						Character chara_l = apdat_.characters_[qlist1_[ii][0]];
						chara_l.AddTensionRevise(grade_l);
						qlist1_[ii][5] = 1;
						qlist1_[ii][6] = 0;
					}
					//feel
					int feel_count_l = AppData.ClampMin(Util.Random((count_l/3)+1),1);
					for(int i=0;i<feel_count_l;i++) {
						int ii = shuffle_l[Util.Random(count_l)];
						qlist1_[ii][7] = 1;
					}
					
					if(value1_==0) {
						text_ = LT("演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!",count_l+"\t"+pack_l.opt_[0]);
					} else
					if(value1_==1) {
						text_ = LT("中規模な演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!",count_l+"\t"+pack_l.opt_[0]);
					} else
					if(value1_>=2) {
						text_ = LT("大規模な演奏会を開き、\n<co=60,100,200><0>人</co>の気分が上向きました!!",count_l+"\t"+pack_l.opt_[0]);
					}
				}
				if(skill_.id_ == 6) {//修理
					int point_l = 25;
					if(value1_==2) {
						point_l = 50;
					}
					if(value1_==3) {
						point_l =100;
					}
					pack_l = new DataPack(0);
					pack_l.SetOption(point_l);
					foreach(game.Car car_l in apdat_.garage_) {
						if(car_l.state_==5 || car_l.state_==1) {
							continue;
						}
						car_l.durability_ = AppData.ClampMax(car_l.durability_ + 
								car_l.GetSpeck(0,true,true)*point_l/100,
								car_l.GetSpeck(0,true,true));
					}
					text_ = LT("全ての車の耐久度が\n<co=60,100,200><0>%</co>回復しました!!",pack_l.opt_[0]);
				}
				if(skill_.id_ == 5) {//漁る
					int point_l = 1;
					if(value1_==2) {
						point_l = 2;
					}
					if(value1_==3) {
						point_l = 4;
					}
					text_ = string.Empty;
					
					for(int n=0;n<point_l;n++) {
						ItemData item_l = null;
						
						int value = Util.Random(3);
						if(value==0) {
							item_l = apdat_.RandomChoiceEgg(false,false,false);
						} else
						if(value==1) {
							item_l = apdat_.RandomChoiceSeed(false,false);
						} else {
							item_l = apdat_.RandomChoiceBook(false,false,false);
						}
						
						pack_l = new DataPack(item_l);
						pack_l.SetOption(1);
						ary1_.Add(pack_l);
						if(n%2==1) {
							text_ += " ";
						}
						if(n==2) {
							text_ += "\n";
						}
						text_ += "<co=60,100,200>"
									+pack_l.GetName()
									+"</co>";
					}
					text_ += "\n"+LT("を手に入れました!!");
				}
				if(pack_l!=null && !ary1_.Contains(pack_l)) {
					ary1_.Add(pack_l);
				}
				mode_ = 1;
				frame2_ = 0;
			}
		}
		if(mode_ == 1) {
			for(int i=0;i<qlist1_.Length;i++) {
				qlist1_[i][6]++;
			}
			if(frame2_ >= 10) {
				switch1_ = true;
			}
			frame2_ ++;
		}
		if(switch1_) {
			apdat_.resCom_.seb[4].Frame();
			if(canvas_.CheckKeyPulse( 1048576 )) {
				if(skill_.id_ == 0) {//指導
					for(int i=0;i<qlist1_.Length;i++) {
						if(qlist1_[i][7]>0) {
							SubForm form2_l = new SubForm(MyFormBase.TYPE_LEVELUP);
							form2_l.ary1_ = new java.util.Vector();
							form2_l.ary1_.AddElement(new int[] {qlist1_[i][0],qlist1_[i][7]});
							Push(form2_l);
						}
					}
				}
				for(int i=0;i<ary1_.Size();i++) {
					DataPack pack_l = (DataPack)ary1_.ElementAt(i);
					if(pack_l.type_==4) {
						pack_l.Get<ItemData>().AddStock(pack_l.opt_[0]);
					}
				}
				apdat_.AutoSave();
				return Pop();
			}
		}
		return true;
	}
	
	private bool TYPE_OWNER_INFO_Update() {
		if(dialog_!=null) {
			if(dialog_.result_ == 0) {
				SubForm form2_l = new SubForm(MyFormBase.TYPE_OWNER_SKILL);
				form2_l.skill_ = apdat_.owner_.GetCareer().GetSKill() ;
				Push(form2_l);
				dialog_ = null;
				return Pop();
			}
			dialog_ = null;
		}
		owner_.UpdateSkillGague();
		if( canvas_.CheckKeyPulse( 1048576 )) {
			if(select_==0) {
				CareerData career_l = apdat_.owner_.GetCareer();
				int skill_id_l = career_l.GetSKill().id_;
				int skill_l = apdat_.owner_.GetSkillLevel();
				if(skill_l<=0) {
					return Push(LT("ゲージが溜まってない為、\n特技は使用出来ません"));
				}
				if(skill_id_l==0 || skill_id_l==4) {//指導、演奏会
					int mems_l = 0;
					foreach(game.Group group_l in apdat_.groups_) {//null除外
						if(group_l==null) {
							continue;
						}
						if(group_l.driver_!=-1) {
							mems_l ++;
						}
						mems_l += group_l.mechanic_.Size();
					}
					if(mems_l<=0) {
						return Push(LT("メンバーがいません"));
					}
				}
				if(skill_id_l == 3) {//ドライバー
					int mems_l = 0;
					foreach(game.Group group_l in apdat_.groups_) {//null除外
						if(group_l==null) {
							continue;
						}
						if(group_l.driver_!=-1) {
							mems_l ++;
						}
					}
					if(mems_l<=0) {
						return Push(LT("ドライバーがいません"));
					}
				}
				if(skill_id_l==6) {//修理
					int count_l = 0;
					foreach(Car car_l in apdat_.garage_) {
						if(car_l == null) {
							continue;
						}
						if(car_l.state_!=5 && car_l.state_!=1) {
							count_l ++;
						}
					}
					if(count_l <= 0) {
						return Push(LT("修理可能な車がありません"));
					}
				}
				Push(LT("ゲージを<0>本消費し、\n特技を使用します",skill_l+"\t"+career_l.GetSKill().name_),
																LT(BUTTONSTR_HAI_IIE));
			} else {
				Push(FriendData.GetInstance().GetCurrentForm());
				return Pop();
			}
			
		} else
		if(canvas_.CheckKeyPulse( 33554432 )) {
			return Push( new SubForm(TYPE_FRIENDAUB_EDIT) );
		} else
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		} else
		if(apdat_.IsPushSoftLabel(TYPE_TUNE_MACHINE)) {//チューン
			Push(new SubForm(22));
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_MODELCAR_INFO_Update() {
		if(canvas_.CheckKeyRepeat( 65536 )) {
			page_ = (page_-1+list1_.Length)%list1_.Length;
		} else
		if(canvas_.CheckKeyRepeat( 262144 )) {
			page_ = (page_+1+list1_.Length)%list1_.Length;
		}
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_EVOLUTION_Update() {
		frame_ ++;
		if(frame_ == TYPE_ENTRY_MENU) {
			if(data_.type_==3) {
				Car car_l = data_.Get<Car>();
				car_l.SetGrade(car_l.grade_+1);
				car_l.SetLevel(AppData.ClampMin(car_l.level_*TYPE_GIFT/100,1));
				car_l.name_ = Car.GetEvolutionName(car_l.GetData(),car_l.name_,car_l.grade_);
				car_l.GetData().UpdateAcquireDate(car_l.grade_);
			}
			if(data_.type_==1) {
				Parts parts_l = data_.Get<Parts>();
				parts_l.SetGrade(parts_l.grade_+1);
				parts_l.level_ = AppData.ClampMin(parts_l.level_*TYPE_GIFT/100,1);
				parts_l.GetData().UpdateAcquireDate(parts_l.grade_);
			}
			if(data_.type_==9) {
				CarKit carKit_l = data_.Get<CarKit>();
				carKit_l.grade_ ++;
				carKit_l.level_ = AppData.ClampMin(carKit_l.level_*TYPE_GIFT/100,1);
				carKit_l.name_ = Car.GetEvolutionName(carKit_l.GetData(),carKit_l.name_,carKit_l.grade_);
				carKit_l.GetData().UpdateAcquireDate(carKit_l.grade_);
			}
		}
		if(frame_ == 1) {
			apdat_.PlaySe(TYPE_REPAIR_CAR);
		}
		if(frame_ == 50) {
			apdat_.PlaySe(TYPE_RESEARCH_GROUP);
		}
		if(frame_ == TYPE_ENTRY_MENU) {
			apdat_.PlaySe(7);
		}
		if(frame_ == TYPE_COMPOSE_EXECUTE) {
			apdat_.PlayJingle(5,20);
			CreateConfetti();
		}
		UpdateConfetti();
		
		if(frame_ > TYPE_GIFT) {
			mode_ = 1;
			apdat_.resCom_.seb[4].Frame();
			if(canvas_.CheckKeyPulse( 1048576 )) {
				apdat_.AutoSave();
				return Pop();
			}
		}
		return true;
	}
	
	private bool TYPE_EVOLUTION_WINDOW_Update() {
		
		if(dialog_!=null) {
			if(dialog_.type_ == TYPE_EVOLUTION_GROUP && dialog_.result_ != -1) {
				int group_l = dialog_.result_;
				Group grp_l = apdat_.groups_[group_l];
				apdat_.save_.ints[8] = grp_l.GetMainTalkChara();
				apdat_.ExecEvent(392,LT(data_.GetName()),null);
					int cost = apdat_.GetEvolutionCost(data_);
					grp_l.SetMechanicWork(7,0,false);
					grp_l.mecData_ = data_;
					grp_l.evolMaterial_ = dataList_[select_];
					grp_l.mecCostPoint_ = apdat_.GetEvolutionCost(data_);
					
					if(data_.type_==3) {
						Car car_l = data_.Get<Car>();
						car_l.ChangeState(6);
						grp_l.SetCar(car_l);
					}
				
					Store store_l = Store.GetInstance();
					//材料消費
						DataPack pack_l = dataList_[select_];
						if(pack_l.type_==3) {
							Car car_l = pack_l.Get<Car>();
							car_l.RemoveAllParts();
							apdat_.RemoveGarageCar(car_l);
						} else 
						if(pack_l.type_==9) {
							store_l.Sub(pack_l.Get<CarKit>());
						} else 
						if(pack_l.type_==1) {
							Parts parts_l = pack_l.Get<Parts>();
							Car car_l = parts_l.GetEquipCar();
							if(car_l!=null) {
								for(int i=0;i<car_l.parts_.Length;i++) {
									if(car_l.parts_[i] == parts_l) {
										car_l.parts_[i] = null;
									}
								}
							}
							store_l.Sub(parts_l);
						}
						apdat_.SubResearch(cost);
					
					apdat_.ResetRoomObjects(grp_l.id_);
					return Pop(1);
			}
			dialog_ = null;
		}

		int old_page_l = page_;
		if(canvas_.CheckKeyRepeat( 65536 )) {
			page_ = (page_-1+ary1_.Size())%ary1_.Size();
		}
		if(canvas_.CheckKeyRepeat( 262144 )) {
			page_ = (page_+1+ary1_.Size())%ary1_.Size();
		}
		if(old_page_l != page_) {
			data_ = (DataPack)ary1_.ElementAt(page_);
			ResetEvolutionWindow();
		}
		if(dataList_.Count>0 && canvas_.CheckKeyRepeat( 67108864 )) {
			select_ = (select_-1+dataList_.Count)%dataList_.Count;
		}
		if(dataList_.Count>0 && canvas_.CheckKeyRepeat( 134217728 )) {
			select_ = (select_+1+dataList_.Count)%dataList_.Count;
		}
		if(canvas_.CheckKeyPulse( 1048576 )) {
			bool tekenai_l = false;
			bool upperBorder_l = false;
			if(data_.type_==3) {
				tekenai_l = data_.Get<Car>().grade_ >= car_.GetGradeLimit();
				upperBorder_l = data_.Get<Car>().grade_ >= 3;
			} else
			if(data_.type_==9) {
				tekenai_l = data_.Get<CarKit>().grade_ >= kit_.GetGradeLimit();
				upperBorder_l = data_.Get<CarKit>().grade_ >= 3;
			} else
			if(data_.type_==1) {
				tekenai_l = data_.Get<Parts>().grade_ >= parts_.GetGradeLimit();
				upperBorder_l = data_.Get<Parts>().grade_ >= 5;
			}
			if(upperBorder_l) {
				return Push(LT("これ以上進化出来ません"));
			}
			if(tekenai_l) {
				return Push(LT("進化させる為の\n技術がありません"));
			}
			if(dataList_.Count<=0) {
				string part_name_l = string.Empty;
				if(car_   !=null) {
					part_name_l = car_.GetData().GetName(car_.grade_-1);
				}
				if(kit_   !=null) {
					part_name_l = kit_.GetData().GetName(kit_.grade_-1);
				}
				if(parts_ !=null) {
					part_name_l = parts_.GetData().GetName(parts_.grade_-1,-1);
				}
				return Push(
					LT("",part_name_l));
			}
			int cost = apdat_.GetEvolutionCost(data_);
			if(!apdat_.CheckPoint(cost)) {
				return Push(
					LT("<pic=pt>研究データが足りません"),
							1, cost);
			}
			dialog_ = new SubForm(TYPE_EVOLUTION_GROUP);
			dialog_.data_ = data_;
			dialog_.object_ = dataList_[select_];
			return Push( dialog_ );
			
		} else
		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		return true;
	}
	
	private bool TYPE_USE_TOOL_Update() {
		
		if(dialog_!=null) {
			if(dialog_.type_ == TYPE_ASSIGN_CHANGE) {//メカを戻します
				ItemData item_renmei = apdat_.itemData_[TYPE_BOX_OPEN];
				if(dialog_.result_!=-1) {
					item_renmei.SubStock(1);
					apdat_.ExecEvent(494,null,null);
					for(int i=0;i<apdat_.groups_.Length;i++) {
						apdat_.ResetRoomObjects(i);
					}
				}
				return Pop();
			} else if(dialog_.type_ == 1) {
				if(dialog_.result_ == 0) {
					frame_ = 0;
					mode_ = 2;
				}
				dialog_ = null;
			}
		}
		
		if(mode_ == 0) {
			if(canvas_.CheckKeyPulse( 1048576 )) {
				frame_ = 0;
				mode_ = 1;
				if(itemData_.id_==TYPE_BOX_OPEN) {
					mode_ = 2;
					list1_ = null;
				}
				if(itemData_.Check(1024L)) {
					mode_ = 4;
				}
			} else if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
		} else 
		if(mode_ == 1) {
			if(frame_==10) {
				apdat_.PlaySe(7);
				if(!itemData_.Check(1024L)) {
					itemData_.SubStock(1);
				}
				if(itemData_.useAfter_!=-1) {
					apdat_.itemData_[itemData_.useAfter_].AddStock(1);
				}
				if(itemData_.useTime_!=-1) {
					apdat_.AddUsingItem(itemData_.id_);
				}
				if(itemData_.isUseScript_) {
					apdat_.ExecuteScript(itemData_.useScript_,true,null,null,0);
					return Pop();
				}
			}
			if(switch1_ && canvas_.CheckKeyPulse( 1048576 )) {
				return Pop();
			}
			frame_ ++;
		} else 
		if(mode_ == 2) {
			if(frame_ == 0) {
				apdat_.PlaySe(TYPE_COMPOSE_PARTS_SELECT);
			}
			if(list1_==null && frame_ > 0) {
				if(frame_ >= TYPE_OFFER || apdat_.resSound_.sound[TYPE_COMPOSE_PARTS_SELECT].GetState() != 2) {
					List<Character> staffs_l = apdat_.GetStaffs(-1);
					list1_ = new int[staffs_l.Count];
					for(int i=0;i<list1_.Length;i++) {
						list1_[i] = staffs_l[i].id_;
					}
					list2_ = new int[staffs_l.Count];
					for(int i=0;i<staffs_l.Count;i++) {
						list2_[i] = staffs_l[i].id_; 
					}
					mode_ = 3;
					frame_ = 0;
				}
			}
			if(mode_ == 2) {
				frame_ ++;
			}
		} else 
		if(mode_ == 3) {
			if(frame_ == 0 && list1_.Length==0) {
				apdat_.PlaySe(TYPE_MEMBERLIST);
			}
			if(frame_ == 0 && list1_.Length>0) {
				apdat_.PlaySe(7);
			}
			if(canvas_.CheckKeyPulse( 1048576 )) {
				if(list1_.Length==0) {
					return Pop();
				}
				dialog_ = new SubForm(TYPE_ASSIGN_CHANGE);
				return Push(dialog_);
			}
			frame_ ++;
		} else 
		if(mode_ == 4) {
			if(frame_ == 0) {
				apdat_.PlayJingle(TYPE_MACINE_MENU,20);
			}
			if(frame_ == TYPE_TRAINING) {
				apdat_.PlayJingle(-1,20);
				apdat_.PlaySe(TYPE_RACE_MACHINE);
			}
			if(frame_ >= 50) {
				if(itemData_.id_==TYPE_HEAD_SELECT) {
					apdat_.ExecEvent(386,null,null);
				}
				if(itemData_.id_==TYPE_BUILD_INFO) {
					apdat_.ExecEvent(394,null,null);
				}
				if(itemData_.id_==TYPE_UPGRADE_FINISH) {
					apdat_.ExecEvent(399,null,null);
				}
				return Pop(1);
			}
			frame_ ++;
		}
		return true;
	}
}


}
