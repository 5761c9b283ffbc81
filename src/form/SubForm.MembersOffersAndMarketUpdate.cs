/*
 * Per-frame update handlers for many SubForm screen types: member lists and assignment changes,
 * mechanic training registration, using an item on a character, member details, hiring offers,
 * contract renewal, market history, the terms page, purchase receipt and billing, market notes and
 * queued compensation. Each handler reads key state from canvas_ and soft-label presses from
 * apdat_, and changes shared SubForm fields such as page_, select_, list1_ to list3_, qlist1_ and
 * dialog_. A handler returns what Push or Pop returns when it navigates, and true to stay on the
 * current screen. A child form kept in dialog_ is inspected on a later update through its result_,
 * type_ or dialogId_, and is then normally cleared.
 */
using System;
using System.Collections.Generic;
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using system;
using system.coin;
using game;
using data;

namespace form {
	public partial class SubForm : MyFormBase, JRunnable {
		
		/// <summary>
		/// Serves three screen types: mechanic training registration, the offer list and the member
		/// or assignment list, which is the final else branch; cursor and tab movement are shared
		/// by all three.
		/// </summary>
		private bool TYPE_MEMBERLIST_Update() {
			// Number of visible rows passed to ScrollUpdate.
			int scrollNumMax = 7;
			
			// Cursor and tab keys are ignored while a child dialog is pending.
			if(dialog_ == null) {
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
					// Tabs wrap around, so with 3 tabs, page 0 moving left gives (0 - 1 + 3) % 3 =
					// 2.
					this.page_ = (page_ - 1 + this.tabs_.Length) % this.tabs_.Length;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
					this.page_ = (page_ + 1 + this.tabs_.Length) % this.tabs_.Length;
				}
				
				int vc = 0;
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP)) {
					vc = -1;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN)) {
					vc = 1;
				}
				if(vc != 0) {
					// Steps past entries of -10 or lower, which cannot be selected. The loop is
					// bounded by the list length, so if no entry is selectable the cursor returns
					// to where it started.
					for(int i=0; i<this.list1_.Length; i++) {
						this.select_ = (select_ + vc + this.list1_.Length) % this.list1_.Length;
						if(this.list1_[this.select_] > -10) {
							break;
						}
					}
					this.ScrollUpdate(this.list1_.Length, scrollNumMax);
					
					// When the cursor lands on row 1 and the view is scrolled by exactly one row,
					// the scroll is reset to the top.
					if(scrollValue_ == 1 && select_ == 1) {
						scrollValue_ = 0;
					}
				}
			}
			
			// Entries whose first value is -1 or 1 count their fourth value up to the fifth and
			// are then removed. The loop runs backwards so a removal does not skip the next entry.
			if(type_ == TYPE_MEC_TRAINING_MEMBER) {
				for(int i=ary3_.Size()-1; i>=0; i--) {
					int[] anim = (int[])ary3_.ElementAt(i);
					if(anim[0] == -1 || anim[0] == 1) {
						anim[3] ++;
						if(anim[3] >= anim[4]) {
							ary3_.RemoveElementAt(i);
						}
					}
				}
				
				// When select2_ is 0, Enter registers the highlighted mechanic; otherwise it
				// confirms the whole registration.
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					if(select2_ == 0) {
						int id = list1_[select_];
						
						if(id >= 0) {
							// Picks the first empty slot (-1) in list2_; with no empty slot the
							// last slot is overwritten. For example, {5, -1, -1} gives p = 1.
							int p = list2_.Length - 1;
							for(int i=0; i<list2_.Length; i++) {
								if(list2_[i] == -1) {
									p = i;
									break;
								}
							}
							
							list2_[p] = list1_[select_];
							
							apdat_.PlaySe(TYPE_TUNEUP_GROUP);
							// The entry's first value is 100, not -1 or 1, so the loop above never
							// advances or removes it.
							ary3_.Add(new int[] { 100, p, select_, 1});
						}
					} else {
						// The cost is GetTrainingCost once per filled slot; two filled slots at
						// 300 each give 600.
						int total = 0;
						
						for(int i=0; i<list2_.Length; i++) {
							if(list2_[i] != -1) {
								total += building_.GetTrainingCost();
							}
						}
						
						// Affordability is checked before the empty case. Only a nonzero,
						// affordable total closes the screen with Pop(1).
						if(apdat_.CheckMoney(total) == false) {
							return Push(LT("お金が足りません"), 0, total);
						} else if(total == 0) {
							return Push(LT("メカニックをタッチして\n登録しましょう"));
						} else {
							return this.Pop(1);
						}
					}
				} else if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				} else if(apdat_.IsPushSoftLabel(27)) {
					// Clears every training slot back to -1.
					main.Util.ArrayInit(list2_, -1);
					apdat_.PlaySe(TYPE_DEVCAR_GROUP);
				}
			} else if(type_ == TYPE_OFFERLIST) {
				if(dialog_ != null) {
					// A result of 0 closes the list. First, the new_ flag is cleared for each
					// character whose list3_ entry is positive; list3_ is indexed by character id.
					if(dialog_.result_ == 0) {
						for(int i=0; i<list3_.Length; i++) {
							if(list3_[i] > 0) {
								apdat_.characters_[i].new_ = false;
							}
						}
						if(apdat_.CheckAlreadyEvent(204) == false) {
							this.apdat_.ExecEvent(204, null, null);
						}
						
						return this.Pop();
					} else {
						// Otherwise the list is rebuilt without each non-negative id whose
						// character reports team id 0. Negative entries are kept.
						Vector v = new Vector();
						for(int i=0; i<list1_.Length; i++) {
							if(list1_[i] >= 0 && apdat_.characters_[list1_[i]].GetTeamId() == 0) {
								continue;
							}
							v.AddElement(new JInteger(list1_[i]));
						}
						list1_ = apdat_.IntegerVectorToIntAry(v);
						
						// Puts the cursor back on the character the offer dialog last showed. If
						// that character was removed, select_ is clamped into the shorter list.
						int target = dialog_.list1_[dialog_.page_];
						for(int i=0; i<list1_.Length; i++) {
							if(target == list1_[i]) {
								this.select_ = i; break;
							}
						}
						this.select_ = main.AppData.Clamp(select_, 0, list1_.Length-1);
						this.ScrollUpdate(this.list1_.Length, scrollNumMax);
					}
						
					this.dialog_ = null;
				}
				
				// The offer dialog only pages through real character ids, so p maps the
				// highlighted row into that filtered array. It stays 0 if the highlighted row is
				// negative.
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					Vector v = new Vector();
					for(int i=0; i<list1_.Length; i++) {
						if(list1_[i] >= 0) {
							v.AddElement(new JInteger(list1_[i]));
						}
					}
					
					if(v.Size() > 0) {
						int p = 0;
						int[] hoge = apdat_.IntegerVectorToIntAry(v);
						for(int i=0; i<hoge.Length; i++) {
							if(hoge[i] == list1_[select_]) {
								p = i; break;
							}
						}
						
						// The child keeps this form's list3_ as its list2_. Storing it in dialog_
						// lets its result be handled at the top of this branch on a later update.
						this.dialog_ = new SubForm(TYPE_OFFER);
						dialog_.value1_ = value1_;
						dialog_.list1_ = hoge;
						dialog_.list2_ = list3_;
						dialog_.page_ = p;
						dialog_.arg1_ = arg1_;
						dialog_.arg3_ = arg3_;
						dialog_.group_ = group_;
						
						return this.Push(dialog_);
					}
				} else if(apdat_.IsPushSoftLabel(3)) {
					// Leaving with the back label does the same cleanup as accepting the dialog.
					for(int i=0; i<list3_.Length; i++) {
						if(list3_[i] > 0) {
							apdat_.characters_[i].new_ = false;
						}
					}
					if(this.apdat_.CheckAlreadyEvent(204) == false) {
						this.apdat_.ExecEvent(204, null, null);
					}
					
					return this.Pop();
				}
			} else {
				// In assignment-change mode, a returning TYPE_MEMBER child only moves the cursor
				// to the member it last showed.
				if(type_ == TYPE_ASSIGN_CHANGE && dialog_ != null) {
					if(dialog_.type_ == TYPE_MEMBER) {
						int target = dialog_.list1_[dialog_.page_];
						for(int i=0; i<list1_.Length; i++) {
							if(list1_[i] == target) {
								select_ = i;
								ScrollUpdate(list1_.Length, scrollNumMax);
								break;
							}
						}
					} else {
						// Any other dialog is the confirmation. Result 0 clears every group's
						// driver and mechanics, then rebuilds them from list2_, where list2_[i] is
						// the group index chosen for list1_[i] and -1 means unassigned.
						if(dialog_.result_ == 0) {
							foreach(Group group in apdat_.groups_) {
								group.driver_ = -1;
								group.mechanic_.RemoveAllElements();
							}
							
							for(int i=0; i<list2_.Length; i++) {
								if(list2_[i] == -1) {
									continue;
								}
								Group group = apdat_.groups_[list2_[i]];
								Character chara = apdat_.characters_[list1_[i]];
								// Characters passing Check(4L) become the group driver; all others
								// are added as mechanics.
								if(chara.Check(4L)) {
									group.driver_ = chara.id_;
								} else {
									group.mechanic_.Add(new JInteger(chara.id_));
								}
							}
							
							// A group left with no members and a nonzero mecWork_ has its work
							// cancelled.
							foreach(Group group in apdat_.groups_) {
								if(group.GetMemberNum() <= 0 && group.mecWork_ != 0) {
									group.CancelWork();
								}
							}
							
							return this.Pop(1);
						}
					}
						
					this.dialog_ = null;
				}
				
				// Rows -1 and -2 open the offer list, with arg1_ 1 or 2. The Push followed by Pop
				// replaces this screen.
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					int id = list1_[select_];
					if(id == -1 || id == -2) {
						SubForm next = new SubForm(TYPE_OFFERLIST);
						next.value1_ = arg1_;
						if(id == -1) {
							next.arg1_ = 1;
						} else {
							next.arg1_ = 2;
						}
						
						this.Push(next);
						return this.Pop();
					} else {
						// The child pages only through non-negative ids, and its page_ is set to
						// the position of the chosen id.
						Vector v = new Vector();
						for(int i=0; i<list1_.Length; i++) {
							if(list1_[i] >= 0) {
								v.AddElement(new JInteger(list1_[i]));
							}
						}
						
						SubForm child = null;
						// When arg2_ is 2 the child is a layoff screen; otherwise it is a member
						// detail screen.
						if(arg2_ == 2) {
							child = new SubForm(TYPE_LAYOFF);
						} else {
							child = new SubForm(TYPE_MEMBER);
						}
						child.list1_ = apdat_.IntegerVectorToIntAry(v);
						for(int i=0; i<child.list1_.Length; i++) {
							if(child.list1_[i] == id) {
								child.page_ = i;
							}
						}
						// In assignment-change mode the child is kept as dialog_ and this form
						// stays open, so its return can resync the cursor. Otherwise this form is
						// popped.
						if(type_ == TYPE_ASSIGN_CHANGE) {
							this.dialog_ = child;
						}
						
						this.Push(child);
						if(type_ != TYPE_ASSIGN_CHANGE) {
							return this.Pop();
						}
					}
				} else if(apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				}
				if(type_ == TYPE_ASSIGN_CHANGE) {
					// Assignment is blocked silently if any row of GetGroupAssignInfo has a first
					// value above 1 or a second value above GetMechanicMax().
					if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
						int[][] info = GetGroupAssignInfo();
						bool x = false;
						for(int i=0; i<info.Length; i++) {
							if(info[i][0] > 1) { x = true; }
							if(info[i][1] > apdat_.GetMechanicMax()) { x = true; }
						}
						if(x) {
							return true;
						}
						
						// Counts characters whose chosen group differs from their current group.
						// With no differences the screen just closes without asking.
						int count = 0;
						for(int i=0; i<list2_.Length; i++) {
							if(list2_[i] == -1) {
								continue;
							}
							if(apdat_.characters_[list1_[i]].GetGroup() != list2_[i]) {
								count ++;
							}
						}
						
						if(count <= 0) {
							return this.Pop();
						} else {
							return this.Push(LT("人事異動を実施します"), LT(BUTTONSTR_HAI_IIE));
						}
					} else if(apdat_.IsPushSoftLabel(24)) {
						return this.Pop();
					}
				}
			}
			
			return true;
		}
		
		
		/// <summary>
		/// Mode 0 lets the player choose a character or item and press Enter to use it. Mode 1 then
		/// plays out each effect in qlist1_ a little per frame; entries are {kind, remaining,
		/// initial}.
		/// </summary>
		private bool TYPE_USE_TOOL_CHARA_Update() {
			if(mode_ == 1) {
				frame3_ ++;
				// Effects start 15 frames after use. At lf 0 a sound is chosen by whether there
				// are any effects.
				int lf = frame3_ - 15;
				if(lf >= 0) {
					if(lf == 0) {
						if(qlist1_.Length > 0) {
							apdat_.PlaySe(7);
						} else {
							apdat_.PlaySe(TYPE_MEMBERLIST);
						}
					}
					
					// Once every remaining amount is 0, Enter is allowed to close the screen. An
					// empty effect list qualifies at once.
					bool all = true;
					for(int i=0; i<qlist1_.Length; i++) {
						if(qlist1_[i][1] != 0) {
							all = false;
						}
					}
					if(all) {
						switch1_ = true;
					}
					
					for(int i=0; i<qlist1_.Length; i++) {
						int[] item = qlist1_[i];
						// Energy rises by initial / 10 per frame, at least 1 and no more than what
						// remains. With initial 45 that is 4 per frame and a final 1. The
						// remaining amount is still used up when energy is already full.
						if(item[0] == -1) {
							int sub = main.AppData.ClampMin(item[2] / 10, 1);
							sub = main.AppData.ClampMax(sub, item[1]);
							if(chara_.energy_ < chara_.GetEnergyMax()) {
								chara_.energy_ = main.AppData.ClampMax(chara_.energy_ + sub, chara_.GetEnergyMax());
							}
							item[1] -= sub;
						} else if(item[0] == -2) {
							// Aura is applied once every 5 frames, one unit at a time.
							if(lf % 5 == 0) {
								int sub = main.AppData.ClampMax(item[1], 1);
								if(sub > 0) {
									chara_.PutAura(false, -1);
								}
								item[1] -= sub;
							}
						} else if(item[0] == -3) {
							if(item[1] > 0) {
								// The experience step is a tenth of what remains, at least 1,
								// capped at a fifth of the next threshold. For example, 200
								// remaining with a threshold of 50 gives min(20, 10) = 10. At
								// GetNextExp() == -1 everything is added at once.
								int sub = main.AppData.ClampMin(item[1] / 10, 1);
								if(chara_.GetNextExp() == -1) {
									sub = item[1];
								} else {
									sub = main.AppData.ClampMax(sub, chara_.GetNextExp() / 5);
								}
								chara_.exp_ += sub;
								// On crossing the threshold the surplus carries over, the level
								// rises and list3_[1] records that a level-up happened.
								if(chara_.exp_ > chara_.GetNextExp() && chara_.GetNextExp() != -1) {
									chara_.exp_ -= chara_.GetNextExp();
									chara_.LevelUp();
									apdat_.PlaySe(7);
									list3_[1] = 1;
								}
								item[1] -= sub;
								// When all experience is applied and the level is above the
								// starting level kept in list3_[0], event 387 gets the name and
								// levels gained. The game autosaves and the screen leaves without
								// waiting for Enter.
								if(item[1] <= 0) {
									if(list3_[0] < chara_.level_) {
										apdat_.ExecEvent(387, chara_.omit_ + "\t" + (chara_.level_ - list3_[0]), null);
										apdat_.AutoSave();
										if(type_ == TYPE_USE_TOOL_CHARA) {
											return this.Pop();
										} else {
											return this.UseAfter();
										}
									}
								}
							}
						} else if(item[0] == - 4) {
							// Tension rises by 1 every 5 frames until the amount is used up.
							if(item[1] > 0) {
								if(lf % 5 == 0) {
									chara_.TensionUp(1);
									item[1] --;
								}
							}
						} else {
							// Any other kind is a status index, raised by 1 every 2 frames.
							if(lf % 2 == 0) {
								int sub = main.AppData.ClampMax(item[1], 1);
								chara_.status_[item[0]] += (short)sub;
								item[1] -= (short)sub;
							}
						}
					}
				}
				if(switch1_ && canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					apdat_.AutoSave();
					if(type_ == TYPE_USE_TOOL_CHARA) {
						return this.Pop();
					} else {
						return this.UseAfter();
					}
				}
			} else {
				// list1_ holds character ids for TYPE_USE_TOOL_CHARA and item ids otherwise, which
				// selects what page_ browses.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
					this.page_ = (page_ - 1 + this.list1_.Length) % this.list1_.Length;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
					this.page_ = (page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				
				if(type_ == TYPE_USE_TOOL_CHARA) {
					this.chara_ = apdat_.characters_[this.list1_[this.page_]];
				} else {
					this.itemData_ = apdat_.itemData_[this.list1_[this.page_]];
				}
				// In item-browsing mode, chara_ must already be set by the caller, because it is
				// used here unconditionally.
				this.chara_.UpdateEnergy();
				
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					// Nothing happens if the item is out of stock.
					if(itemData_.GetStock() <= 0) {
						return true;
					}
					
					this.mode_ = 1;
					this.frame3_ = 0;
					// One unit is consumed. If useAfter_ is set, that item gains one unit.
					this.itemData_.SubStock(1);
					if(this.itemData_.useAfter_ != -1) {
						this.apdat_.itemData_[itemData_.useAfter_].AddStock(1);
					}
					
					// Only the first script row is read. Kinds 0 to 5 roll an amount from
					// script[1] plus Random over the span up to script[2], and it is applied to
					// the status that USEEFF_TO_STATUS maps the kind to.
					int[] script = this.itemData_.useScript_[0];
					int kind = script[0];
					List<int[]> effects = new List<int[]>();
					if(script[0] >= 0 && kind <= 5) {
						int sta = data.ItemData.USEEFF_TO_STATUS[kind];
						int slen = script[1] + main.Util.Random(script[2] - script[1] + 1);
						effects.Add(new int[] {sta, slen, slen});
					} else if(kind == 6) {
						// Kind 6 restores a percentage of maximum energy: max 80 at 25 gives 80 *
						// 25 / 100 = 20.
						int slen = chara_.GetEnergyMax() * script[1] / 100;
						if(slen > 0) {
							effects.Add(new int[] {-1, slen, slen});
						}
					} else if(kind == 7) {
						// Kind 7 gives 1 aura step when auraLevel_ is 3 or below. At 4 or above
						// the clamp yields 0 or less and no effect is added.
						int slen = main.AppData.ClampMax(1, 4 - chara_.auraLevel_);
						if(slen > 0) {
							effects.Add(new int[] {-2, slen, slen});
						}
					} else if(kind == 8) {
						// Kind 8 records the starting level and clears the level-up flag in list3_
						// for the end-of-experience check.
						effects.Add(new int[] {-3, script[1], script[1]});
						list3_ = new int[2];
						list3_[0] = chara_.level_;
						list3_[1] = 0;
					} else if(kind == 9) {
						effects.Add(new int[] {-4, script[1], script[1]});
					}
					qlist1_ = effects.ToArray();
					
					// Keeps the six status values from before the effects are applied.
					list2_ = new int[6];
					for(int i=0; i<list2_.Length; i++) {
						list2_[i] = this.chara_.GetStatus(i);
					}
				} else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
					SubForm next = new SubForm(TYPE_LVUP_SKILL_SELECT);
					next.chara_ = chara_;
					return this.Push(next);
				} else if(apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				}
			}
			return true;
		}
		
		/// <summary>
		/// Handles answers to the skip (104) and cancel (109) dialogs for the group of the shown
		/// character before any input is read.
		/// </summary>
		private bool TYPE_MEMBER_Update() {
			if(dialog_ != null) {
				if(dialog_.dialogId_ == 104) {
					if(dialog_.result_ == 0) {
						Group g = this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()];
						this.GroupWorkDecideSkip(g);
					}
				} else if(dialog_.dialogId_ == 109) {
					if(dialog_.result_ == 0) {
						Group g = this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()];
						this.GroupWorkDecideCancel(g);
					}
				}
				
				this.dialog_ = null;
			}
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
				this.page_ = (page_ - 1 + this.list1_.Length) % this.list1_.Length;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
				this.page_ = (page_ + 1 + this.list1_.Length) % this.list1_.Length;
			}
			
			Character chara = apdat_.characters_[this.list1_[this.page_]];
			// Event 403 fires once for a Check(4L) character whose contract_ is 3 or less.
			if(chara.Check(4L) == true
					&& apdat_.CheckAlreadyEvent(403) == false && chara.contract_ <= 3) {
				apdat_.ExecEvent(403, chara.name_, null);
			}
			
			chara.UpdateEnergy();
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
				if(this.select_ == 0) {
					SubForm next = new SubForm(TYPE_TRAINING);
					next.chara_ = chara;
					next.value1_ = chara.GetGroup();
					return this.Push(next);
				} else {
					SubForm next = new SubForm(TYPE_LVUP_SKILL_SELECT);
					next.chara_ = chara;
					return this.Push(next);
				}
			} else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
				SubForm next = new SubForm(TYPE_LVUP_SKILL_SELECT);
				next.chara_ = apdat_.characters_[list1_[page_]];
				return this.Push(next);
			} else if(canvas_.CheckKeyPulse(Canvas.KEY_MENU)) {
				Group g = this.apdat_.groups_[this.apdat_.characters_[this.list1_[this.page_]].GetGroup()];
				// select3_ 0 offers skipping the group work and 1 offers cancelling it. Other
				// values do nothing.
				if(select3_ == 0) {
					return this.GroupWorkSelectSkip(g);
				} else if(select3_ == 1) {
					return this.GroupWorkSelectCancel(g);
				}
			} else if(apdat_.IsPushSoftLabel(3)) {
				return this.Pop();
			} else if(apdat_.IsPushSoftLabel(33)) {
				SubForm next = new SubForm(TYPE_USE_CHARA_TOOL);
				next.chara_ = chara;
				return this.Push(next);
			}
			
			return true;
		}
		
		/// <summary>
		/// enteredGroupId is the group chosen for the shown candidate and enteredId is the
		/// character actually hired this frame. The flow runs dialog result, group choice, hire or
		/// layoff dialog, and finally removal of the hired candidate from list1_.
		/// </summary>
		private bool TYPE_OFFER_Update() {
			int enteredId = -1;
			int enteredGroupId = -1;
			
			if(this.dialog_ != null) {
				if(this.dialog_.type_ == TYPE_EMPROY_GROUP) {
					// The group picker reports a group index, or -1 when cancelled.
					if(this.dialog_.result_ != -1) {
						enteredGroupId = dialog_.result_;
					}
				} else if(this.dialog_.type_ == TYPE_LAYOFF && dialog_.result_ != -1) {
					Character selected = this.apdat_.characters_[this.list1_[this.page_]];
					
					// After the player picks whom to lay off, that character leaves and the
					// candidate is hired into group value1_.
					this.Layoff(apdat_.characters_[dialog_.result_]);
					this.Employ(this.value1_, selected);
					
					enteredId = selected.id_;
				}
				this.dialog_ = null;
			}
			
			if(enteredGroupId == -1 && enteredId == -1) {
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
					this.page_ = (page_ - 1 + this.list1_.Length) % this.list1_.Length;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
					this.page_ = (page_ + 1 + this.list1_.Length) % this.list1_.Length;
				}
				
				Character selected = this.apdat_.characters_[list1_[page_]];
				
				// The first time a candidate with a negative contract cost is shown, event 205
				// gets the name and the negated cost. The frame ends there.
				if(apdat_.CheckAlreadyEvent(205) == false && selected.GetContractCost() < 0) {
					apdat_.ExecEvent(205, LT(selected.name_) + "\t" + YEN(-selected.GetContractCost()), null);
					return true;
				}
				
				
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					if(selected.GetContractCost() > 0) {
						// save_.lngs[0] is compared as the available money.
						if(this.apdat_.save_.lngs[0] < selected.GetContractCost()) {
							return Push(LT("お金が足りません"), 0, selected.GetContractCost());
						}
					}
					
					// When arg1_ is 0, the player picks a group only if there are two or more;
					// otherwise group 0 is used. Any other arg1_ hires into value1_.
					if(this.arg1_ == 0) {
						if(this.apdat_.groups_.Length >= 2) {
							apdat_.ExecEvent(TYPE_LICENSE_ACQUIRE, LT(selected.name_), null);
							dialog_ = new SubForm(TYPE_EMPROY_GROUP);
							if(this.group_ != null) {
								dialog_.page_ = group_.id_;
							}
							
							return this.Push(dialog_);
						} else {
							enteredGroupId = 0;
						}
					} else {
						enteredGroupId = this.value1_;
					}
				} else if(apdat_.IsPushSoftLabel(3)) {
					return this.Pop();
				} else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
					apdat_.save_.ints[TYPE_GARBAGE] = 1;
					
					SubForm next = new SubForm(TYPE_SKILL_INFO);
					next.chara_ = selected;
					return this.Push(next);
				}
			}
			
			if(enteredGroupId != -1) {
				value1_ = enteredGroupId;
				Group group = apdat_.groups_[enteredGroupId];
				Character selected = apdat_.characters_[this.list1_[this.page_]];
				
				// A driver candidate fills an empty driver slot directly; otherwise a layoff
				// dialog offers the current driver as the only choice. Mechanics fill up to
				// GetMechanicMax().
				if(selected.Check(4L)) {
					if(group.driver_ == -1) {
						this.Employ(this.value1_, selected);
						enteredId = selected.id_;
					} else {
						apdat_.ExecEvent(TYPE_RIVALRACE_ENTRY, LT(selected.name_) + "\t" + LT(apdat_.characters_[group.driver_].name_), null);
						dialog_ = new SubForm(TYPE_LAYOFF);
						dialog_.arg1_ = 1;
						dialog_.list1_ = new int[]{group.driver_};
						dialog_.chara_ = selected;
						
						return this.Push(dialog_);
					}
				} else {
					if(group.mechanic_.Size() < apdat_.GetMechanicMax()) {
						this.Employ(this.value1_, selected);
						enteredId = selected.id_;
					} else {
						apdat_.ExecEvent(TYPE_RIVALRACE_RESULT, LT(selected.name_), null);
						dialog_ = new SubForm(TYPE_LAYOFF);
						dialog_.arg1_ = 1;
						dialog_.list1_ = apdat_.IntegerVectorToIntAry(group.mechanic_);
						dialog_.chara_ = selected;
						
						return this.Push(dialog_);
					}
				}
			}
			
			if(enteredId != -1) {
				// Drops the hired id and clamps the page. For {3, 7, 9} on page 2, hiring 9 leaves
				// {3, 7} on page 1.
				Vector v = new Vector();
				for(int i=0; i<list1_.Length; i++) {
					if(list1_[i] != enteredId) {
						v.AddElement(new JInteger(list1_[i]));
					}
				}
				list1_ = apdat_.IntegerVectorToIntAry(v);
				
				this.page_ = main.AppData.ClampMax(page_, list1_.Length-1);
				
				bool pop = false;
				// The screen closes when no candidates remain, when arg3_ is 1, or after a driver
				// hire with arg1_ 1. Otherwise event TYPE_LT_004 runs and browsing continues.
				if(list1_.Length == 0 || this.arg3_ == 1) {
					pop = true;
				} else if(apdat_.characters_[enteredId].Check(4L) && arg1_ == 1) {
					pop = true;
				}
				
				if(pop) {
					this.result_ = 0;
					return this.Pop();
				} else {
					apdat_.ExecEvent(TYPE_LT_004, null, null);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// The character in list1_[0] is renewed when select_ is 0 and released when it is 1, each
		/// only after a confirmation dialog answers 0.
		/// </summary>
		private bool TYPE_RECONTRACT_Update() {
			Character chara = apdat_.characters_[list1_[0]];
			if(this.dialog_ != null) {
				if(this.dialog_.result_ == 0) {
					if(select_ == 0) {
						Group group = apdat_.groups_[chara.GetGroup()];
						
						// A positive renewal fee is reported and deducted before the character is
						// re-employed into its current group. save_.ints[8] records its id.
						int price = chara.GetReContractCost();
						if(price > 0) {
							apdat_.AddReport(1, 2, price);
							apdat_.SubMoney(price, true);
						}
						group.Emproy(chara);
						this.apdat_.save_.ints[8] = chara.id_;

						apdat_.ExecEvent(186, null, null);
					} else {
						this.Layoff(chara);
					}
					
					return this.Pop();
				}
				// Any other answer just closes the dialog and keeps the screen.
				this.dialog_ = null;
			}
			
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
				this.select_ = (select_ - 1 + 2) % 2;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
				this.select_ = (select_ + 1 + 2) % 2;
			}
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
				if(this.select_ == 0) {
					// Money is checked before the dialog opens, and the fee is shown only when it
					// is positive.
					int price = chara.GetReContractCost();
					if(price > 0 && apdat_.save_.lngs[0] < price) {
						return Push(LT("お金が足りません"), 0, price);
					}
					
					if(price <= 0) {
						dialog_ = MakeDialog(LT("契約を更新します"), BUTTONSTR_HAI_IIE);
					}  else {
						dialog_ = MakeDialog(LT("更新料 <0>を支払い\n契約を更新します", YEN(price)), BUTTONSTR_HAI_IIE);
					}
					
					return Push(dialog_);
				} else {
					dialog_ = MakeDialog(LT("契約を解除します"), BUTTONSTR_HAI_IIE, 1);
					
					return Push(dialog_);
				}
			} else if(canvas_.CheckKeyPulse(Canvas.KEY_EXT2)) {
				SubForm next = new SubForm(TYPE_SKILL_INFO);
				next.chara_ = apdat_.characters_[list1_[0]];
				
				return this.Push(next);
			}
			
			return true;
		}
		
		/// <summary>
		/// Delegates the whole update to process_.update_ when one is set.
		/// </summary>
		private bool TYPE_CHINDON_Update() {
			if(this.process_ != null && this.process_.update_ != null) {
				return this.process_.update_();
			}
			
			return true;
		}
		
		/// <summary>
		/// Two tabs: tab 0 scrolls ary1_ and tab 1 scrolls the MyCoin log. Switching tabs resets
		/// the cursor and scroll.
		/// </summary>
		private bool TYPE_MARKET_RIREKI_Update() {
			int list = page_;
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
				this.page_ = (page_ - 1 + 2) % 2;
			} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
				this.page_ = (page_ + 1 + 2) % 2;
			}
			if(list != page_) {
				this.select_ = scrollValue_ = 0;
			}
			if(page_ == 0) {
				this.ScrollControl(ary1_.Size(), 7);
			} else {
				this.ScrollControl(MyCoin.GetInstance().GetLog().Count, 7);
			}
			
			if(apdat_.IsPushSoftLabel(3)) {
				return Pop();
			} else if(apdat_.IsPushSoftLabel(TYPE_ENTRY_RACE)) {
				return Push(new SubForm(TYPE_MARKET_NOTES));
			}

			return true;
		}
		
		private bool TYPE_KIYAKU_Update() {
			// Incrementing modulo int.MaxValue wraps the counter back to 0 instead of overflowing.
			frame_ = (frame_ + 1) % int.MaxValue;
			
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
				// select_ 100 opens the terms page in a browser. The address depends on
				// GetPlatform() being 3 or not, on Jp(), and on Config.PID. If the browser cannot
				// open, a message is shown and the screen stays.
				if(select_ == 100) {
					string uri;
					int platform = main.AppData.GetPlatform();
					if(platform == 3) {
						if(Jp()) {
							uri = "http://terms.example/iphone/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
						} else {
							uri = "http://terms.example/iphone/en/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
						}
					} else {
						if(Jp()) {
							uri = "http://terms.example/android/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
						} else {
							uri = "http://terms.example/android/en/policy/app_gm" + kairo.common.cfg.Config.PID + "_kiyaku.html";
						}
					}
					
					if(Canvas.OpenBrowser(uri) == false) {
						Push(LT("通信に失敗しました"));
					}
				} else if(select_ == 101) {
					// select_ 101 records acceptance in sysSave_.ints[23] and saves system data
					// before closing.
					apdat_.sysSave_.ints[23] = 1;
					apdat_.SaveSystem();
					
					return this.Pop();
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Plays a sound on the first frame, then waits 50 frames, or 64 for a pack item with
		/// billing gifts, before animating seb[4].
		/// </summary>
		private bool TYPE_RECEIVED_MARKET_Update() {
			if(frame_ == 0) {
				apdat_.PlaySe(16);
			}
			
			frame_ = (frame_ + 1) % int.MaxValue;
			
			int t = 0;
			if(this.applyTask_ != null && applyTask_.item_ != null) {
				string key = kairo.unity.util.SecureString.ToString(applyTask_.provisionType_);
				if(key.Equals("pack") == true) {
					data.ItemData item = apdat_.SearchProductItem((string)applyTask_.item_.productId_);
					if(item.GetBillingGift().Length > 0) {
						t = 14;
					}
				}
			}
			
			if(frame_ >= 50 + t) {
				apdat_.resCom_.seb[4].Frame();
			}
			
			if(apdat_.IsPushSoftLabel(3, Canvas.KEY_ENTER)) {
				// Enter during the wait only jumps to the end of it. Enter after the wait grants
				// the goods and closes the screen.
				if(frame_ < 50 + t) {
					frame_ = 50 + t;
				} else {
					if(this.type_ == TYPE_RECEIVED_MARKET) {
						if(this.data_ != null) {
							Store store = Store.GetInstance();
							// data_ type 4 adds an item with the count in opt_[0], type 1 adds
							// parts and type 9 adds a car kit. With no data_, billing provisioning
							// handles applyTask_.
							if(this.data_.type_ == 4) {
								store.Add(data_.Get<data.ItemData>(), (int)data_.opt_[0]);
							} else if(this.data_.type_ == 1) {
								store.Add(data_.Get<Parts>(), true);
							} else if(this.data_.type_ == 9) {
								store.Add(data_.Get<game.CarKit>());
							}
						} else {
							system.billing.MyBilling mb = system.billing.MyBilling.GetInstance();
							mb.Provisioning(applyTask_);
						}
					}
					return this.Pop();
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// On the first frame the screen is abandoned with a message if billing is not initialized.
		/// Otherwise thread job 9 starts.
		/// </summary>
		private bool TYPE_BUY_BILLING_ITEM_Update() {
			this.frame_ ++;
			if(frame_ == 1) {
				system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
				if(billing.IsInitialized() == false) {
					SubForm dialog = MakeDialog(LT("Playストアへ接続出来ません\nアカウントを確認してください"));
					dialog.wait_ = 10;
					Push(dialog);
					return Pop();
				}
				
				ThreadStart(9, null);
				this.SetSoftLabel();
			} else {
				// A two-row menu: row 0 opens the market notes and row 1 starts thread job 9
				// again.
				if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_UP)) {
					select_ = (select_ - 1 + 2) % 2;
				} else if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_DOWN)) {
					select_ = (select_ + 1 + 2) % 2;
				}
				
				if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					if(select_ == 0) {
						return Push(new SubForm(TYPE_MARKET_NOTES));
					} else if(select_ == 1) {
						ThreadStart(9, null);
						return true;
					}
				} else if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}
			return true;
		}
		
		private bool TYPE_BILLING_ERR_Update() {
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			
			return true;
		}
		
		/// <summary>
		/// Enter or Right moves to the next note and Left to the previous, wrapping at both ends.
		/// The text layout is rebuilt only when the page changes.
		/// </summary>
		private bool TYPE_MARKET_NOTES_Update() {
			this.frame_ = (frame_ + 1) % int.MaxValue;
			
			int p = this.page_;
			if(canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || canvas_.CheckKeyRepeat(Canvas.KEY_AROW_RIGHT)) {
				page_ = (page_ + 1) % marketNotes_.Length;
			}
			if(canvas_.CheckKeyRepeat(Canvas.KEY_AROW_LEFT)) {
				page_ = (page_ - 1 + marketNotes_.Length) % marketNotes_.Length;
			}
			
			if(p != page_) {
				textLay_.SetText(marketNotes_[page_]);
				textLay_.Flush();
			}
			
			if(apdat_.IsPushSoftLabel(3, Canvas.KEY_ENTER)) {
				return Pop();
			}
			
			return true;
		}
		
		/// <summary>
		/// Handles one queued compensation per update and autosaves once the queue is empty. An
		/// entry looks like "1, 2|a,b|5": the script becomes {1, 2}, the mail text "a", tab, "b",
		/// and the ids {5}.
		/// </summary>
		private bool TYPE_COMPENSATION_Update() {
			if(apdat_.compensations_.Count == 0) {
				apdat_.AutoSave();
				return Pop();
			}
			
			string s = apdat_.compensations_[0];
			apdat_.compensations_.RemoveAt(0);
			
			string[] l = s.Split('|');
			
			int[] script = null;
			string mails = null;
			int[] ids = null;
			// Sections are split by '|' and values by ','. Missing sections leave script, mails or
			// ids null, and int.Parse throws on a non-numeric value.
			for(int i=0; i<l.Length; i++) {
				string[] ll = l[i].Split(',');
				if(i == 0) {
					script = new int[ll.Length];
				}
				if(i == 1) {
					mails = string.Empty;
				}
				if(i == 2) {
					ids = new int[ll.Length];
				}
				
				for(int j=0; j<ll.Length; j++) {
					ll[j] = ll[j].Trim();
					if(i == 0) {
						script[j] = int.Parse(ll[j]);
					}
					if(i == 1) {
						if(mails.Length > 0) {
							mails += "\t";
						}
						mails += ll[j];
					}
					if(i == 2) {
						ids[j] = int.Parse(ll[j]);
					}
				}
			}
			
			apdat_.ExecuteScript(script, true, mails, ids, null);
			
			return true;
		}
	}
}
