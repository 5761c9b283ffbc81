/*
 * Runs the per-frame update of several SubForm screens; each update returns true to stay open, or
 * the result of a Push or Pop. The building screen first applies the answer of any dialog it
 * pushed earlier. It then reads keys to start placing a new building or to act on an existing one;
 * confirmed actions spend money, medals or research points. The equip screen fits a part into slot
 * arg1_ of car_ and can open a merge screen for the highlighted part. The merge screen is a state
 * machine on mode_ and frame_. It animates objects in objMan_, consumes the materials listed in
 * ary1_, and counts the experience in list1_[0] into car_, or into parts_ when car_ is null.
 */
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.ui;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// A dialog pushed on an earlier frame leaves its answer in dialog_.result_, and each
		/// branch below matches it by type_ or dialogId_. Affordability is checked when a dialog is
		/// opened, but the charge is only made here, after confirmation.
		/// </summary>
		private bool TYPE_BUILD_INFO_Update()
		{
			if (dialog_ != null)
			{
				if (dialog_.type_ == TYPE_BUILD_UPGRADE && dialog_.result_ == 0)
				{
					// The cost is recomputed at confirmation from the building's current state
					// rather than carried over from the dialog.
					long upgradeCost = building_.GetUpgradeCost(-1);
					apdat_.SubMoney(upgradeCost, true);
					apdat_.PlaySe(TYPE_RECONTRACT);
					building_.StartUpgrade();
					apdat_.AddPopupMessage(0, LT("<co=60,100,200><0></co>のｱｯﾌﾟｸﾞﾚｰﾄﾞを開始", building_.GetName()));
					return base.Pop();
				}
				// Dialog 104 is the medal skip pushed from both the decide key and the upgrade
				// key. The cost is recomputed from the time still remaining, in the same order
				// used when the dialog was opened: construction first, then a running lab task,
				// otherwise the upgrade.
				if (dialog_.dialogId_ == 104 && dialog_.result_ == 0)
				{
					// Cleared before acting, so the same answer cannot be applied again on the
					// next frame.
					dialog_ = null;
					if (building_.IsConstructing())
					{
						int skipTimeMedal = game.factory.TimeManager.GetSkipTimeMedal(building_.model_.GetBuildTime() - building_.progressConstructTime_);
						apdat_.SubMedal(skipTimeMedal, 7, 4, new int[0]);
						value1_ = 1;
						apdat_.PlaySe(7);
						building_.BuildEnd(false);
						game.ui.Toast.Add(LT("<0>が完成しました", building_.GetName()), kairo.unity.ui.Graphics.GetColorOfRGB(0, 255, 255));
					}
					else if (building_.laboTask_ != null && building_.laboTask_.type_ != -1)
					{
						int skipTimeMedal2 = game.factory.TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
						apdat_.SubMedal(skipTimeMedal2, 8, 4, new int[0]);
						LaboTaskFinish(building_);
					}
					else
					{
						int skipTimeMedal3 = game.factory.TimeManager.GetSkipTimeMedal(building_.GetUpgradeTime(-1) - building_.progressUpgradeTime_);
						apdat_.SubMedal(skipTimeMedal3, 9, 4, new int[0]);
						building_.UpgradeEnd();
					}
					return true;
				}
				if (dialog_.dialogId_ == 8007 && dialog_.result_ == 0)
				{
					dialog_ = null;
					// Dialog 8007 acts on the building held by sub-form 84, not on building_; if
					// that form holds none, nothing is charged and this form stays open.
					SubForm subForm = apdat_.GetSubForm(84);
					if (subForm.building_ != null)
					{
						apdat_.SubMedal(subForm.building_.GetSpeedUpCost(), 14, 4, new int[0]);
						subForm.building_.speedUp_ = true;
						// Hours are converted to milliseconds: a speed-up of 2 hours gives 2 × 60
						// × 60 × 1000 = 7,200,000 ms, counted from the time stored on the next
						// line.
						subForm.building_.speedUpTime_ = subForm.building_.GetSpeedUpHour() * 60L * 60L * 1000L;
						subForm.building_.speedUpLastTime_ = main.AppData.GetTimeMillis();
						apdat_.PlaySe(TYPE_RESEARCH_GROUP);
						game.ui.Toast.Add(LT("<0>のスピードがアップ!!", subForm.building_.GetName()), game.ui.Toast.COLOR_AQUA);
						apdat_.AutoSave();
						return base.Pop();
					}
					return true;
				}
				if (dialog_.type_ == TYPE_MEC_TRAINING_MEMBER && dialog_.result_ != -1)
				{
					// list2_ holds the character indices chosen in the training dialog, with -1
					// for empty slots. One training cost is charged per filled slot, so three
					// chosen out of four slots cost three times GetTrainingCost().
					int[] list = dialog_.list2_;
					game.LaboTask laboTask = building_.laboTask_;
					// The task is reset with type 1 before any workers are added, and it is
					// started only once all of them are in.
					laboTask.Init(1, new game.DataPack());
					long cost = 0L;
					for (int i = 0; i < list.Length; i++)
					{
						if (list[i] != -1)
						{
							laboTask.AddWorkTaskTraining(apdat_.characters_[list[i]]);
							cost += building_.GetTrainingCost();
						}
					}
					laboTask.Start();
					apdat_.SubMoney(cost, true);
					apdat_.PlaySe(TYPE_RESEARCH_GROUP);
					apdat_.AddPopupMessage(0, LT("ﾒｶﾆｯｸの教育を開始します"));
					return Pop(1);
				}
				// Type 27 is the sponsor picker pushed further down; its pick is passed out as
				// this form's result.
				if (dialog_.type_ == 27 && dialog_.result_ != -1)
				{
					return Pop(dialog_.result_);
				}
				if (dialog_.type_ == TYPE_PARKING_SELECT)
				{
					if (dialog_.result_ == 1)
					{
						apdat_.PlaySe(TYPE_EVOLUTION_GROUP);
						return base.Pop();
					}
				}
				else if (dialog_.type_ == 1 && dialog_.result_ == 0 && building_ != null && building_.Check(33554432L))
				{
					if (select2_ == 0)
					{
						apdat_.SubPoint(building_.GetPowerUpLaboCost());
						building_.SetToggle(true);
					}
					else
					{
						apdat_.SubPoint(GetAllPowerLaboCost());
						for (int j = 0; j < apdat_.mapFactory_.buildings_.Size(); j++)
						{
							game.map.Building building = (game.map.Building)apdat_.mapFactory_.buildings_.ElementAt(j);
							if (building != null && building.IsPowerUpLabo() && !building.isToggle_ && !building.IsConstructing() && !building.isUpgrade_)
							{
								building.SetToggle(true);
							}
						}
					}
					apdat_.PlaySe(TYPE_RESEARCH_GROUP);
				}
				// Any other or cancelled answer is discarded here so it is not read again.
				dialog_ = null;
			}
			data.ChipModel chipModel = chipModel_;
			// With no building, the form is a picker over the chip model ids in list1_, used to
			// place a new building.
			if (building_ == null)
			{
				if (!Active())
				{
					return true;
				}
				if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT))
				{
					// Adding list1_.Length before the modulo keeps the index non-negative: with 5
					// entries, stepping left from 0 gives (0 - 1 + 5) % 5 = 4.
					page_ = (page_ - 1 + list1_.Length) % list1_.Length;
				}
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT))
				{
					page_ = (page_ + 1 + list1_.Length) % list1_.Length;
				}
				chipModel_ = apdat_.chipModels_[list1_[page_]];
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					// Models with a build time need an idle builder of model 246; models with zero
					// build time go ahead regardless.
					if (apdat_.GetIdleCarpenters() <= 0 && chipModel.GetBuildTime() > 0)
					{
						return Push(LT("全ての<co=60,100,200><0></co>が作業中です", apdat_.chipModels_[246].name_));
					}
					DecideBuild(chipModel);
					return true;
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					return base.Pop();
				}
			}
			else
			{
				// Building timers and crops advance every frame before the Active check, so they
				// keep running while another form is on top.
				chipModel = building_.model_;
				building_.Update(true);
				building_.UpdateCrop();
				if (!Active())
				{
					return true;
				}
				// The building actions on the decide key run only when the building lacks the
				// 8388608 flag bit or linkedGate_ is set; the medal skip just below does not
				// depend on this.
				bool flag = building_ == null || !building_.Check(8388608L) || building_.linkedGate_;
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					// A running construction or lab task turns the decide key into a medal skip.
					// When a lab task is running, its remaining time sets the cost instead of the
					// construction time.
					if (building_.IsConstructing() || (building_.laboTask_ != null && building_.laboTask_.type_ != -1))
					{
						int num = game.factory.TimeManager.GetSkipTimeMedal(building_.model_.GetBuildTime() - building_.progressConstructTime_);
						if (building_.laboTask_ != null && building_.laboTask_.type_ != -1)
						{
							num = game.factory.TimeManager.GetSkipTimeMedal(building_.laboTask_.GetRemainingTime());
						}
						if (!apdat_.CheckMedal(num))
						{
							// Pushes a shortfall message carrying the required medal count; no
							// medals are spent.
							return Push(string.Empty, 2, num);
						}
						dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT("はい\tいいえ"));
						dialog_.dialogId_ = 104;
						return base.Push(dialog_);
					}
					if (flag)
					{
						// From here on, the branches for ids 204, 208, 221, 249, product models
						// and labs require that no upgrade is running, while ids 214, 215, 254 and
						// 241 do not check it.
						if (chipModel.id_ == 204 && !building_.isUpgrade_)
						{
							SubForm subForm = new SubForm(107);
							subForm.building_ = building_;
							base.Push(subForm);
						}
						else
						{
							if (chipModel.id_ == 208 && !building_.isUpgrade_)
							{
								int num2 = 0;
								// Training needs at least one mechanic across all groups.
								foreach (game.Group group in apdat_.groups_)
								{
									num2 += group.mechanic_.Size();
								}
								if (num2 <= 0)
								{
									return Push(LT("メカニックがいません"));
								}
								dialog_ = new SubForm(TYPE_MEC_TRAINING_MEMBER);
								dialog_.building_ = building_;
								return base.Push(dialog_);
							}
							if (chipModel.id_ == 221 && !building_.isUpgrade_)
							{
								data.SponsorData sponsor = building_.GetSponsor();
								apdat_.EndEvent(426);
								// The current sponsor, if any, is listed first, followed by each
								// enabled sponsor in state 1 whose officeLevel_ is at most this
								// building's level.
								System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
								if (sponsor != null)
								{
									list.Add(sponsor.id_);
								}
								foreach (data.SponsorData item in apdat_.sponsorData_)
								{
									if (item != null && item.CheckEnable() && item.state_ == 1 && item.officeLevel_ <= building_.level_)
									{
										list.Add(item.id_);
									}
								}
								// With no candidates, an event runs instead of the picker.
								if (list.Count == 0)
								{
									apdat_.ExecEvent(TYPE_COMPENSATION, null, null);
									return true;
								}
								if (sponsor == null)
								{
									// Only when no sponsor is held yet, an event receives the
									// number of candidates as a string.
									apdat_.ExecEvent(TYPE_MEC_TRAINING_MEMBER, JString.ValueOf(list.Count), null);
								}
								dialog_ = new SubForm(27);
								dialog_.list1_ = list.ToArray();
								dialog_.building_ = building_;
								return base.Push(dialog_);
							}
							if (chipModel.IsProduct() && !building_.isUpgrade_)
							{
								building_.Crop();
							}
							else if (chipModel.Check(33554432L) && !building_.isUpgrade_)
							{
								int num3 = 0;
								// select2_ chooses between this lab (0) and all labs (1), the same
								// choice that decides the charge when the answer returns.
								num3 = ((select2_ != 0) ? GetAllPowerLaboCost() : building_.GetPowerUpLaboCost());
								if (!apdat_.CheckPoint(num3))
								{
									return Push(LT("<pic=pt>研究データが不足しています"), 1, num3);
								}
								if (select2_ == 0)
								{
									return Push(LT("<pic=pt>研究データを使い、\nこのラボを起動します"), LT("はい\tいいえ"));
								}
								if (select2_ == 1)
								{
									return Push(LT("<pic=pt>研究データを使い、\n全てのラボを起動します"), LT("はい\tいいえ"));
								}
							}
							else
							{
								if (chipModel.id_ == 214)
								{
									// Ids 214 and 215 push another sub-form and pop this one. For
									// 215 this happens only when the garage holds a car; otherwise
									// the method falls through and returns true.
									base.Push(new SubForm(86));
									return base.Pop();
								}
								if (chipModel.id_ == 215)
								{
									if (apdat_.garage_.Count > 0)
									{
										base.Push(new SubForm(53));
										return base.Pop();
									}
								}
								else
								{
									// Applies only while grain is below its maximum; select_
									// chooses between sub-form 93 and sub-form 122, each given its
									// own arg1_.
									if (chipModel.id_ == 249 && !building_.isUpgrade_ && apdat_.GetGrain() < apdat_.GetGrainMax())
									{
										if (select_ == 0)
										{
											SubForm subForm2 = new SubForm(93);
											subForm2.arg1_ = 3;
											base.Push(subForm2);
											return base.Pop();
										}
										SubForm subForm3 = new SubForm(122);
										subForm3.arg1_ = 1;
										base.Push(subForm3);
										return base.Pop();
									}
									if (chipModel.id_ == 254)
									{
										// select_ 0 opens the parking picker when at least one car
										// is parked, and select_ 1 clears the car held by this
										// building.
										if (select_ == 0)
										{
											System.Collections.Generic.List<game.Car> parkingCarList = apdat_.GetParkingCarList(null);
											if (parkingCarList.Count > 0)
											{
												dialog_ = new SubForm(TYPE_PARKING_SELECT);
												dialog_.building_ = building_;
												return base.Push(dialog_);
											}
										}
										else if (select_ == 1)
										{
											building_.car_ = null;
										}
									}
									else if (chipModel.id_ == 241)
									{
										// Collects garage cars whose state_ is not 1. The picker
										// opens only when there is at least one such car and entry
										// 9 has no winning record.
										System.Collections.Generic.List<game.Car> list2 = new System.Collections.Generic.List<game.Car>();
										for (int i = 0; i < apdat_.garage_.Count; i++)
										{
											game.Car car = apdat_.garage_[i];
											if (car.state_ != 1)
											{
												list2.Add(car);
											}
										}
										if (list2.Count > 0 && apdat_.entryData_[9].winningRecord_ == null)
										{
											dialog_ = new SubForm(TYPE_PARKING_SELECT);
											dialog_.building_ = building_;
											return base.Push(dialog_);
										}
									}
									else
									{
										// Decide on any other model closes the form.
										return base.Pop();
									}
								}
							}
						}
					}
				}
				else
				{
					if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2))
					{
						// During an upgrade this key offers the same medal skip, dialog 104. At
						// maximum level it does nothing; otherwise it checks money before pushing
						// the upgrade confirmation, which is charged at the top of this method.
						if (building_.isUpgrade_)
						{
							int skipTimeMedal = game.factory.TimeManager.GetSkipTimeMedal(building_.GetUpgradeTime(-1) - building_.progressUpgradeTime_);
							if (!apdat_.CheckMedal(skipTimeMedal))
							{
								return Push(string.Empty, 2, skipTimeMedal);
							}
							dialog_ = MakeDialog(LT("メダルを使って、\nすぐ終わらせます"), LT("はい\tいいえ"));
							dialog_.dialogId_ = 104;
							return base.Push(dialog_);
						}
						if (building_.level_ >= building_.model_.GetLevelMax())
						{
							return true;
						}
						long upgradeCost = building_.GetUpgradeCost(-1);
						if (!apdat_.CheckMoney(upgradeCost))
						{
							return Push(LT("お金が足りません"), 0, upgradeCost);
						}
						dialog_ = new SubForm(TYPE_BUILD_UPGRADE);
						dialog_.building_ = building_;
						return base.Push(dialog_);
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						return base.Pop();
					}
					// ReplaceMode is tried first, and the switch to the game form happens only
					// when it returns true.
					if (apdat_.IsPushSoftLabel(TYPE_TUNE_MACHINE_LIST) && apdat_.frmGame_.ReplaceMode(building_.mapchip_))
					{
						return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// value1_ counts frames since the last touch: a touched frame resets it to 1, untouched
		/// frames advance it, and it stays 0 until the first touch. A decided entry of swipeBox_ is
		/// returned as the result.
		/// </summary>
		private bool TYPE_HEAD_SELECT_Update()
		{
			if (value1_ > 0)
			{
				value1_++;
			}
			if (swipeBox_.IsTouch())
			{
				value1_ = 1;
			}
			if (swipeBox_.GetDecide() != -1)
			{
				return Pop(swipeBox_.GetDecide());
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return base.Pop();
			}
			return true;
		}

		private bool TYPE_EQUIP_PARTS_Update()
		{
			if (dialog_ != null)
			{
				// When the merge dialog opened below completes, this form closes with result 1.
				if (dialog_.type_ == TYPE_COMPOSE_MATERIAL && dialog_.result_ != -1)
				{
					return Pop(1);
				}
				dialog_ = null;
			}
			if (ary1_.Size() > 0)
			{
				ScrollControl(ary1_.Size(), 5);
				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
				{
					game.DataPack dataPack = (game.DataPack)ary1_.ElementAt(select_);
					game.Parts parts = null;
					if (dataPack != null)
					{
						// A null entry leaves parts null, which SetEquip below uses to empty the
						// slot.
						parts = dataPack.Get<game.Parts>();
					}
					// An entry whose opt_[0] is 0 is refused with a message and changes nothing.
					if (dataPack != null && dataPack.opt_ != null && dataPack.opt_[0] == 0)
					{
						if (parts.GetPartsType().id_ == 10)
						{
							return Push(LT("<0>は既に装着されてます", parts.GetData().name_));
						}
						return Push(LT("<0>ﾊﾟｰﾂが装着済みです", parts.GetPartsType().name_));
					}
					// Picking the part already held in parts_ closes the form without touching the
					// car. Otherwise the slot is changed, with one sound for fitting a part and
					// another for removing it.
					if (parts != this.parts_)
					{
						car_.SetEquip(arg1_, parts);
						if (parts != null)
						{
							apdat_.PlaySe(TYPE_RACE_MACHINE);
						}
						else
						{
							apdat_.PlaySe(TYPE_MEMBERLIST);
						}
						main.AppData.Vibrator(10L);
						apdat_.ClearTouchGuide(16);
					}
					return base.Pop();
				}
				if (canvas_.CheckKeyPulse(Canvas.KEY_EXT2) && ary1_.ElementAt(select_) != null)
				{
					game.DataPack dataPack2 = (game.DataPack)ary1_.ElementAt(select_);
					dialog_ = new SubForm(TYPE_COMPOSE_MATERIAL);
					dialog_.parts_ = dataPack2.Get<game.Parts>();
					return base.Push(dialog_);
				}
			}
			if (apdat_.IsPushSoftLabel(30))
			{
				mode_ = (mode_ + 1) % 2;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return base.Pop();
			}
			return true;
		}

		/// <summary>
		/// mode_ runs from 0 to 5 in order: wait, gather the material objects, spawn flying icons,
		/// consume materials and save the result, count experience in, then wait for the close key.
		/// </summary>
		private bool TYPE_COMPOSE_EXECUTE_Update()
		{
			frame_++;
			// The loop runs backward and only flags kill; CheckAndKill removes the flagged objects
			// together afterward. Type 4 objects expire at count 20.
			for (int num = objMan_.list_.Count - 1; num >= 0; num--)
			{
				game.MyObject myObject = objMan_.list_[num];
				myObject.Update();
				if (myObject.type == 4 && myObject.count >= 20)
				{
					myObject.kill = true;
				}
			}
			objMan_.CheckAndKill();
			if (mode_ == 0)
			{
				if (frame_ >= 15)
				{
					frame_ = 0;
					mode_ = 1;
					game.MyObject[] array = objMan_.SearchAll(1);
					for (int i = 0; i < array.Length; i++)
					{
						array[i].state = 1;
						// Staggered start: object i begins at count -2i, so with three objects the
						// counts start at 0, -2 and -4.
						array[i].count = i * -2;
					}
				}
			}
			else if (mode_ == 1)
			{
				// Mode 2 begins only once every type 1 object has reached count 10.
				bool flag = true;
				game.MyObject[] array = objMan_.SearchAll(1);
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i].count < 10)
					{
						flag = false;
					}
				}
				if (flag)
				{
					frame_ = 0;
					mode_ = 2;
					for (int i = 0; i < array.Length; i++)
					{
						array[i].state = 2;
						array[i].count = 0;
					}
				}
			}
			else if (mode_ == 2)
			{
				game.MyObject[] array = objMan_.SearchAll(1);
				for (int j = 0; j < array.Length; j++)
				{
					if (array[j].state == 2 && array[j].count >= 8)
					{
						array[j].kill = true;
					}
					// Each object spawns its icon at count 7 and is killed from count 8, so it
					// spawns once.
					if (array[j].state == 2 && array[j].count == 7)
					{
						if (qlist3_ == null)
						{
							// A 3×3 occupancy grid built once, with the centre and four corners
							// pre-marked, leaving the four edge cells for icons of non-zero id.
							qlist3_ = JTool.MakeArray<int[][]>(3, 3);
							qlist3_[1][1] = 1;
							qlist3_[0][0] = 1;
							qlist3_[0][2] = 1;
							qlist3_[2][0] = 1;
							qlist3_[2][2] = 1;
						}
						game.MyObject myObject = objMan_.Search(0);
						if (array[j].id == 0)
						{
							myObject = objMan_.Add(-1, array[j].id, myObject.x, myObject.y, myObject.h + 16f, 20, 0, apdat_.resCom_.seb[TYPE_STORE], 0, 1);
						}
						else
						{
							int num;
							int num2;
							while (true)
							{
								num = main.Util.Random(3);
								num2 = main.Util.Random(3);
								if (qlist3_[num2][num] != 1)
								{
									break;
								}
							}
							qlist3_[num2][num] = 1;
							// Cell (num, num2) becomes an offset of (num - 1) × 8 on x and (num2 -
							// 1) × 8 on height. For example, cell (0, 1) sits 8 to the left at the
							// same height as the id 0 icon.
							myObject = objMan_.Add(-1, array[j].id, (float)(myObject.x + (num - 1) * 8), myObject.y, (float)(myObject.h + 16 + (num2 - 1) * 8), 20, 0, apdat_.resCom_.seb[TYPE_STORE + array[j].id], 0, 1);
						}
						// A negative start count delays each icon by its id: id 2 starts at -6.
						myObject.count = myObject.id * -3;
						apdat_.PlaySe(TYPE_RESEARCH_GROUP);
					}
				}
				// Moves on once all type 1 objects and all spawned type -1 icons are gone.
				if (array.Length == 0 && objMan_.Search(-1) == null)
				{
					mode_ = 3;
					frame_ = 0;
				}
			}
			else if (mode_ == 3)
			{
				if (frame_ == 5)
				{
					game.MyObject myObject2 = objMan_.Search(0);
					if (value1_ == 0)
					{
						objMan_.Add(-2, 0, myObject2.x, myObject2.y, myObject2.h + 16f, 30, 0, apdat_.resCom_.seb[83], 0, 0);
						apdat_.PlaySe(7);
					}
					else
					{
						objMan_.Add(-2, 0, myObject2.x, myObject2.y, myObject2.h + 16f, 30, 0, apdat_.resCom_.seb[85], 0, 1);
						apdat_.PlayJingle(TYPE_EMPROY_GROUP, 5);
					}
					game.MyObject myObject3 = objMan_.Add(2, 0, myObject2.x, myObject2.y, myObject2.h + 16f, TYPE_TRAINING, 0, null, 0, -1);
					myObject3.count = -1;
					myObject2.state = 1;
					myObject2.count = 0;
					mode_ = 4;
					frame_ = 0;
					// Materials are consumed by DataPack type_: 3 is a garage car, which has every
					// fitted part unequipped before it is removed; 9 is a car kit, 1 a part and 4
					// a single item.
					for (int k = 0; k < ary1_.Size(); k++)
					{
						game.DataPack dataPack = (game.DataPack)ary1_.ElementAt(k);
						if (dataPack.type_ == 3)
						{
							game.Car car = dataPack.Get<game.Car>();
							for (int l = 0; l < car.parts_.Length; l++)
							{
								if (car.parts_[l] != null)
								{
									car.SetEquip(l, null);
								}
							}
							apdat_.RemoveGarageCar(car);
						}
						else if (dataPack.type_ == 9)
						{
							store_.Sub(dataPack.Get<game.CarKit>());
						}
						else if (dataPack.type_ == 1)
						{
							store_.Sub(dataPack.Get<game.Parts>());
						}
						else if (dataPack.type_ == 4)
						{
							store_.Sub(dataPack.Get<data.ItemData>(), 1);
						}
					}
					int num2 = 0;
					int num3 = 0;
					int num4 = 0;
					int num5 = 0;
					if (car_ != null)
					{
						num2 = car_.level_;
						num3 = car_.exp_;
						num4 = car_.durability_;
						num5 = car_.GetSpeck(0, true, true);
						// GetLevelUpInfo gives the levels gained and the leftover experience for
						// list1_[0]. These are applied only so that AutoSave stores the final
						// result; the old level and experience are then restored so mode 4 can
						// count the gain in visibly.
						int[] levelUpInfo = car_.GetLevelUpInfo(list1_[0]);
						car_.level_ += levelUpInfo[0];
						car_.exp_ = levelUpInfo[1];
					}
					else
					{
						num2 = parts_.level_;
						num3 = parts_.exp_;
						int[] levelUpInfo2 = parts_.GetLevelUpInfo(list1_[0]);
						parts_.level_ += levelUpInfo2[0];
						parts_.exp_ = levelUpInfo2[1];
					}
					apdat_.AutoSave();
					if (car_ != null)
					{
						car_.level_ = num2;
						car_.exp_ = num3;
					}
					else
					{
						parts_.level_ = num2;
						parts_.exp_ = num3;
					}
				}
			}
			else if (mode_ == 4)
			{
				if (frame_ > 20)
				{
					int num7 = 0;
					// Each step adds a third of the experience needed for the next level, reshaped
					// by Graph.Easing and raised to at least 1. When GetNextExp() returns -1, the
					// whole remainder goes in at once.
					int num8 = (car_ != null) ? car_.GetNextExp() : parts_.GetNextExp();
					if (num8 != -1)
					{
						num7 = num8 / 3;
						num7 = kairo.unity.graph.Graph.Easing(num7 / 20, num7, num7 * 20, list1_[0], 0);
						if (num7 <= 0)
						{
							num7 = 1;
						}
					}
					else
					{
						num7 = list1_[0];
					}
					// Never adds more than remains: with 5 left and a chunk of 40, 5 is added and
					// list1_[0] drops to 0.
					num7 = main.AppData.ClampMax(num7, list1_[0]);
					bool flag2 = false;
					if (car_ != null)
					{
						car_.exp_ += num7;
						// Overflow carries into the next level, so one chunk can raise several
						// levels. Each level-up stores, for all 28 car stats, the difference from
						// the baseline in qlist1_[m][0] into qlist1_[m][1].
						while (car_.GetNextExp() != -1 && car_.exp_ >= car_.GetNextExp())
						{
							car_.exp_ -= car_.GetNextExp();
							car_.LevelUp();
							flag2 = true;
							for (int m = 0; m < 28; m++)
							{
								int num9 = car_.GetSpeck(m, true, true) - qlist1_[m][0];
								qlist1_[m][1] = num9;
							}
						}
						// Once GetNextExp() returns -1, leftover experience is dropped.
						if (car_.GetNextExp() == -1)
						{
							car_.exp_ = 0;
						}
					}
					else
					{
						parts_.exp_ += num7;
						while (parts_.GetNextExp() != -1 && parts_.exp_ >= parts_.GetNextExp())
						{
							parts_.exp_ -= parts_.GetNextExp();
							parts_.LevelUp();
							flag2 = true;
							// Parts compare 27 performance values instead of the car's 28 stats.
							for (int m = 0; m < 27; m++)
							{
								int performance = parts_.GetPerformance(m);
								int num10 = performance - qlist1_[m][0];
								qlist1_[m][1] = num10;
							}
						}
						if (parts_.GetNextExp() == -1)
						{
							parts_.exp_ = 0;
						}
					}
					if (flag2)
					{
						objMan_.Add(4, 0, 0f, 0f, 0f, TYPE_TUNE_PARTS, 0, null, 0, -1);
						apdat_.PlaySe(7);
					}
					list1_[0] -= num7;
					// The count finishes when list1_[0] is used up and list1_[3] is also at most
					// 0. The text then reports the levels gained since the starting level in
					// list1_[2], or the experience total in list1_[1] when no level was gained.
					if (list1_[0] <= 0 && list1_[3] <= 0)
					{
						mode_ = 5;
						frame_ = 0;
						int num11 = (car_ != null) ? car_.level_ : parts_.level_;
						if (list1_[2] != num11)
						{
							text_ = LT("レベルが <co=0,0,255> <0> </co>アップしました!!", (long)(num11 - list1_[2]));
						}
						else
						{
							text_ = LT("経験値を <0> 獲得しました", (long)list1_[1]);
						}
					}
				}
			}
			else if (mode_ == 5 && switch1_ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				return base.Pop();
			}
			// In every mode, each stat with a non-zero difference has its counter in qlist1_[n][2]
			// advanced once per frame.
			for (int n = 0; n < qlist1_.Length; n++)
			{
				if (qlist1_[n][1] != 0)
				{
					qlist1_[n][2]++;
				}
			}
			return true;
		}
	}
}
