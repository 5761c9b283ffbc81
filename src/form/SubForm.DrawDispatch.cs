/*
 * Draws one frame of a SubForm by choosing what to paint from its type_ and a few shared fields.
 * Unless forceDraw_ is set, it first applies visibility gates: a waiting form may paint the form
 * beneath it, and non-top forms draw only beside a matching top SubForm. While thState_ is
 * nonzero, a connecting overlay drawn through apdat_ can replace or cover the content, depending
 * on THMODEPARAMS[thMode_] and thMode_. Two separate if-chains on type_ then call the per-type
 * TYPE_*_Draw methods, and several types are painted inline. When the second chain finds no match,
 * drawing goes to process_.draw_. Animation and paging come from frame_, scrollValue_, page_,
 * list1_ and the lazily built textLay_.
 */
using System;
using system;
using data;
using form;
using game;
using game.paint;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		private void _draw(Graphics g) {
			// Setting forceDraw_ skips every visibility gate below, so the form draws even while
			// waiting, hidden or not on top.
			if(!forceDraw_) {
				try {
					// When this form waits with waitArg_ 1, the form just below it in formMan_'s
					// order is painted first. That lower form then shows through, since this form
					// draws nothing more while waiting.
					if(wait_ > 0 && waitArg_ == 1) {
						int formIndex = formMan_.GetFormIndex(this);
						// Index 0 is the lowest form and has nothing under it to paint.
						if(formIndex > 0) {
							FormBase fb = formMan_.GetForm(formIndex - 1);
							SubForm sf = null;
							// Id 5 marks a SubForm here, and the cast is made only for that id.
							if(fb.GetId() == 5) {
								sf = (SubForm)fb;
							}
							// The lower SubForm gets waitArg_ 1 only for this call. This lets it
							// pass the top-form gate further down, which applies only when
							// waitArg_ is 0. If it is also waiting, it paints the form under it in
							// the same way. The value is reset to 0 afterwards.
							if(sf != null) {
								sf.waitArg_ = 1;
							}
							fb.Draw(g);
							if(sf != null) {
								sf.waitArg_ = 0;
							}
						}
					}
				} catch(Exception) {
				}
				// A waiting form has by now painted the form below it, if any. Neither a waiting
				// form nor an untilActiveHide_ form paints its own content.
				if(untilActiveHide_ || wait_ > 0) {
					return;
				}
				// A form that is not on top, not a menu and not the lottery type draws only when
				// the top form is a SubForm that is either a menu or has the same type_. For
				// example, a dialog left under a different, non-menu SubForm type is not drawn.
				if(waitArg_ == 0 && !IsMenu() && !apdat_.IsTopForm(this) && type_ != TYPE_LOTTERY) {
					FormBase topForm = formMan_.GetTopForm();
					if(topForm.GetId() != 5) {
						return;
					}
					SubForm form = (SubForm)topForm;
					if(!form.IsMenu() && form.type_ != type_) {
						return;
					}
				}
			}
			// The font is read once and is used only by the dialog branch.
			Font font = g.GetFont(null);
			// When THMODEPARAMS[thMode_][0] is 1, the connecting overlay replaces all content. Its
			// y is the same TYPE_PARTS_INFO value as x in window mode, and half the game height
			// otherwise.
			if(thState_ != 0 && THMODEPARAMS[thMode_][0] == 1) {
				apdat_.DrawConnecting(g, TYPE_PARTS_INFO, (view_.IsWindowMode() ? TYPE_PARTS_INFO : (view_.GetGameHeight() / 2)));
				return;
			}
			// For any other thMode_ except 2, a busy thState_ also shows only the overlay, unless
			// type_ is the lottery. So content is drawn while thState_ is set only for thMode_ 2
			// or for the lottery.
			if(thState_ != 0 && type_ != TYPE_LOTTERY && thMode_ != 2) {
				apdat_.DrawConnecting(g, TYPE_PARTS_INFO, (view_.IsWindowMode() ? TYPE_PARTS_INFO : (view_.GetGameHeight() / 2)));
				return;
			}
			// First chain: at most one handler runs for type_. Types 10, 13 and 15 match empty
			// branches and paint nothing in this chain.
			if((type_ == 1 || type_ == 11) || type_ == 16) {
				TYPE_DIALOG_Draw(g, font);
			} else if(type_ == 2) {
				TYPE_MAIN_MENU_Draw(g);
			} else if(type_ == 5) {
				TYPE_RACE_MENU_Draw(g);
			} else if(type_ == 6) {
				TYPE_OFFICE_MENU_Draw(g);
			} else if(type_ == 7) {
				TYPE_GRANDPRIX_MENU_Draw(g);
			} else if(type_ == TYPE_MEMBER_MENU) {
				TYPE_MEMBER_MENU_Draw(g);
			} else if(type_ == 3) {
				TYPE_INFO_MENU_Draw(g);
			} else if(type_ == 4) {
				TYPE_SYSTEM_MENU_Draw(g);
			} else if(type_ == TYPE_MACINE_MENU) {
				TYPE_MACINE_MENU_Draw(g);
			} else if(type_ == TYPE_TALENT_MENU) {
				TYPE_TALENT_MENU_Draw(g);
			} else if(type_ == 17) {
				TYPE_SAVE_MENU_Draw(g);
			} else if(type_ == 0) {
				TYPE_TALK_Draw(g);
			} else if(type_ == 8) {
				TYPE_EVENT_Draw(g);
			} else if(type_ == TYPE_GETITEM || type_ == TYPE_NEW_ENTRY) {
				TYPE_GETITEM_Draw(g);
			} else if(type_ == 9) {
				TYPE_CONFIG_Draw(g);
			} else if(type_ == 10) {
			} else if(type_ == 12) {
				TYPE_NEWS_Draw(g);
			} else if(type_ == 13) {
			} else if(type_ == 14) {
				TYPE_CLEARPOINT_Draw(g);
			} else if(type_ == 15) {
			} else if(type_ == 18) {
				TYPE_MAKE_TEAM_Draw(g);
			} else if(type_ == 19) {
				TYPE_CIRCUIT_INFO_Draw(g);
			} else if(type_ == 20 || type_ == 111 || type_ == TYPE_RACE_READY_RETRY) {
				TYPE_RACE_READY_Draw(g);
			} else if(type_ == TYPE_ENTRY_GRANDPRIX) {
				TYPE_ENTRY_GRANDPRIX_Draw(g);
			} else if(type_ == TYPE_ENTRY_RACE || type_ == TYPE_MATCHRACE_ENTRY || type_ == TYPE_MATCHRACE_REVANGE
				|| type_ == TYPE_RIVALRACE_ENTRY || type_ == TYPE_LVUP_RACE) {
				TYPE_ENTRY_RACE_Draw(g);
			} else if(type_ == 30) {
				TYPE_CREATE_CAR_Draw(g);
			} else if((type_ == TYPE_GROUPINFO && scrollValue_ == 0) || (type_ == TYPE_RESEARCH_GROUP || type_ == TYPE_DEVCAR_GROUP
				|| type_ == TYPE_TUNEUP_GROUP || type_ == 50 || type_ == TYPE_EMPROY_GROUP || type_ == TYPE_EVOLUTION_GROUP || type_ == TYPE_ANALYSIS_GROUP)) {
				TYPE_GROUPINFO_Draw(g);
			} else if(type_ == TYPE_GARAGE || type_ == TYPE_RACE_MACHINE || type_ == TYPE_REPAIR_CAR || type_ == TYPE_MODELCAR_INFO || type_ == TYPE_PARKING_SELECT || type_ == TYPE_FAME_CAR_SELECT) {
				TYPE_GARAGE_Draw(g);
			} else if(type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST || (type_ == TYPE_GROUPINFO && scrollValue_ == 1)
				|| (type_ == TYPE_MEC_TRAINING_MEMBER || type_ == TYPE_ASSIGN_CHANGE)) {
				TYPE_MEMBERLIST_Draw(g);
			} else if(type_ == TYPE_OFFER || type_ == TYPE_LAYOFF || type_ == TYPE_MEMBER || type_ == TYPE_RECONTRACT || type_ == TYPE_DESIGNER_SELECT || type_ == 101
				|| type_ == 103 || type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) {
				TYPE_OFFER_Draw(g);
			} else if(type_ == 64) {
				TYPE_SETUP_Draw(g);
			} else if(type_ == TYPE_SPONSOR_PAY) {
				TYPE_SPONSOR_PAY_Draw(g);
			} else if(type_ == TYPE_DEVELOPED_MACHINE) {
				TYPE_DEVELOPED_MACHINE_Draw(g);
			} else if(type_ == TYPE_UPGRADE_FINISH) {
				TYPE_UPGRADE_FINISH_Draw(g);
			} else if(type_ == TYPE_ANALYSIS) {
				TYPE_ANALYSIS_Draw(g);
			} else if(type_ == 22) {
				TYPE_TEAMINFO_Draw(g);
			} else if(type_ == 27 || type_ == 28) {
				TYPE_SPONSOR_CONTRACT_Draw(g);
			} else if(type_ == 29) {
				TYPE_LABORATORY_Draw(g);
			} else if(type_ == TYPE_TRAINING || type_ == TYPE_LEVELUP) {
				TYPE_TRAINING_Draw(g);
			} else if(type_ == TYPE_COMPOSE_PARTS_SELECT) {
				TYPE_COMPOSE_PARTS_SELECT_Draw(g);
			} else if(type_ == TYPE_COMPOSE_MATERIAL) {
				TYPE_COMPOSE_MATERIAL_Draw(g);
			} else if(type_ == TYPE_COMPOSE_EXECUTE) {
				TYPE_COMPOSE_EXECUTE_Draw(g);
			} else if(type_ == TYPE_EQUIP_PARTS) {
				TYPE_EQUIP_PARTS_Draw(g);
			} else if(type_ == TYPE_HEAD_SELECT) {
				TYPE_HEAD_SELECT_Draw(g);
			} else if(type_ == TYPE_BUILD_INFO) {
				TYPE_BUILD_INFO_Draw(g);
			} else if(type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT) {
				TYPE_STORE_Draw(g);
			} else if(type_ == TYPE_BUILD) {
				TYPE_BUILD_Draw(g);
			}
			// Second, independent chain. It is checked after the first, so a type_ is tested
			// against both. Its final else runs process_.draw_ whenever type_ matches nothing
			// here, whether or not the first chain drew.
			if(type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS || type_ == TYPE_RANKUP || type_ == TYPE_MATCHRACE_RESULT
				|| type_ == TYPE_RIVALRACE_RESULT || type_ == TYPE_OWNER_SKILL || type_ == TYPE_MATCH_GIFT || type_ == TYPE_FRIEND_GIFT) {
				TYPE_GIFT_Draw(g);
			} else if(type_ == TYPE_CAR_SHOP || type_ == TYPE_ITEM_SHOP || type_ == TYPE_TREASURE_SHOP || type_ == TYPE_PAWN_SHOP) {
				TYPE_CAR_SHOP_Draw(g);
			} else if(type_ == TYPE_FRIEND_INVITE) {
				TYPE_FRIEND_INVITE_Draw(g);
			} else if(type_ == TYPE_LOTTERY) {
				TYPE_LOTTERY_Draw(g);
			} else if(type_ == TYPE_GARAGE_LIST) {
				TYPE_GARAGE_LIST_Draw(g);
			} else if(type_ == 100 || type_ == 102 || type_ == 104) {
				TYPE_DESIGN_Draw(g);
			} else if(type_ == 105) {
				TYPE_NITRO_CHARGE_Draw(g);
			} else if(type_ == 107) {
				TYPE_TECHNOLOGY_Draw(g);
			} else if(type_ == 109) {
				TYPE_TECHNOLOGY_LVUP_Draw(g);
			} else if(type_ == 110) {
				TYPE_PRESENT_Draw(g);
			} else if(type_ == TYPE_MEC_TRAINING_PLAN) {
				TYPE_MEC_TRAINING_PLAN_Draw(g);
			} else if(type_ == TYPE_MEC_TRAINING_SELECT) {
			} else if(type_ == TYPE_MEC_TRAINING_RESULT) {
				// The TYPE_MEC_TRAINING_SELECT branch just above is empty. That type draws nothing
				// in this chain and also never reaches the process_.draw_ fallback.
				TYPE_MEC_TRAINING_RESULT_Draw(g);
			} else if(type_ == TYPE_LVUP_SKILL_SELECT || type_ == TYPE_SKILL_INFO) {
				TYPE_LVUP_SKILL_SELECT_Draw(g);
			} else if(type_ == TYPE_LVUP_SKILL) {
				TYPE_LVUP_SKILL_Draw(g);
			} else if(type_ == TYPE_PARTS_INFO) {
				TYPE_PARTS_INFO_Draw(g);
			} else if(type_ == TYPE_ENTRY_LIST || type_ == TYPE_LVUP_RACE_LIST) {
				TYPE_ENTRY_LIST_Draw(g);
			} else if(type_ == TYPE_LICENSE) {
				TYPE_LICENSE_Draw(g);
			} else if(type_ == TYPE_LOGIN_BONUS) {
				TYPE_LOGIN_BONUS_Draw(g);
			} else if(type_ == TYPE_LOGIN_NEWS) {
				TYPE_LOGIN_NEWS_Draw(g);
			} else if(type_ == TYPE_MATCHRACE_LOG) {
				TYPE_MATCHRACE_LOG_Draw(g);
			} else if(type_ == TYPE_TUNE_MACHINE_LIST) {
				TYPE_TUNE_MACHINE_LIST_Draw(g);
			} else if(type_ == TYPE_TUNE_MACHINE) {
				TYPE_TUNE_MACHINE_Draw(g);
			} else if(type_ == TYPE_TUNEUPD_MACHINE) {
				TYPE_TUNEUPD_MACHINE_Draw(g);
			} else if(type_ == TYPE_CAR_COLOR_SELECT) {
				TYPE_CAR_COLOR_SELECT_Draw(g);
			} else if(type_ == TYPE_STATUS_HINT) {
				TYPE_STATUS_HINT_Draw(g);
			} else if(type_ == TYPE_BUILD_LIST) {
				TYPE_BUILD_LIST_Draw(g);
			} else if(type_ == TYPE_USE_TOOL) {
				TYPE_USE_TOOL_Draw(g);
			} else if(type_ == TYPE_EVOLUTION_WINDOW) {
				TYPE_EVOLUTION_WINDOW_Draw(g);
			} else if(type_ == TYPE_EVOLUTION) {
				TYPE_EVOLUTION_Draw(g);
			} else if(type_ == TYPE_OWNER_INFO) {
				TYPE_OWNER_INFO_Draw(g);
			} else if(type_ == TYPE_BUILD_UPGRADE) {
				TYPE_BUILD_UPGRADE_Draw(g);
			} else if(type_ == TYPE_TECH_UPGRADE) {
				TYPE_TECH_UPGRADE_Draw(g);
			} else if(type_ == TYPE_LICENSE_ACQUIRE) {
				TYPE_LICENSE_ACQUIRE_Draw(g);
			} else if(type_ == TYPE_FRIENDAUB_GET) {
				TYPE_FRIENDAUB_GET_Draw(g);
			} else if(type_ == TYPE_FRIENDAUB_EDIT) {
				TYPE_FRIENDAUB_EDIT_Draw(g);
			} else if(type_ == TYPE_BOX_OPEN) {
				TYPE_BOX_OPEN_Draw(g);
			} else if(type_ == TYPE_MARKET_NOTES) {
				TYPE_MARKET_NOTES_Draw(g);
			} else if(type_ == TYPE_BILLING_ERR) {
				TYPE_BILLING_ERR_Draw(g);
			} else if(type_ == TYPE_BUY_BILLING_ITEM) {
				TYPE_BUY_BILLING_ITEM_Draw(g);
			} else if(type_ == TYPE_RECEIVED_MARKET || type_ == TYPE_RECEIVED_INSTALLBONUS) {
				TYPE_RECEIVED_MARKET_Draw(g);
			} else if(type_ == TYPE_KIYAKU) {
				TYPE_KIYAKU_Draw(g);
			} else if(type_ == TYPE_MARKET_RIREKI) {
				TYPE_MARKET_RIREKI_Draw(g);
			} else if(type_ == TYPE_SHARE) {
				int num;
				// For frame_ 0 to 5, only a transition is drawn and the method returns. The figure
				// clip is the full screen with a circle of radius num cut out. Num eases from 180
				// toward 0 over 5 steps, and a grey fill is painted through that clip.
				if(frame_ <= 5) {
					num = Graph.Easing(180, 0, 5, frame_, TYPE_COMPOSE_EXECUTE);
					g.SetFigureClipBegin(true);
					g.SetColor(0, 0, 0);
					g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
					g.SetFigureClipMode(false);
					if(num > 0) {
						g.FillArc((float)(view_.GetGameWidth() / 2 - num), (float)(view_.GetGameHeight() / 2 - num), (float)(num * 2), (float)(num * 2), 0f, 360f);
					}
					g.SetFigureClipEnd();
					// The grey level is eased from the current radius: a radius of 0 gives 30, and
					// a radius of 180 gives the TYPE_OFFER value.
					int num2 = Graph.Easing(30, TYPE_OFFER, 180, num, -80);
					g.SetColor(num2, num2, num2);
					g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
					return;
				}
				// num3 and num4 are the top and bottom margins of the middle band. Sprites 8 and 7
				// are stretched to the game width and to a height of GameHeight minus num3 minus
				// num4.
				int num3 = TYPE_DEVCAR_GROUP;
				int num4 = TYPE_PARTS_INFO;
				// GetSprite returns an int array: [1] indexes resShare_.img, and [4] and [5] give
				// the source width and height used for scaling.
				Seb seb = apdat_.resShare_.seb[0];
				g.SetFigureClipBegin(true);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				// Sprite 8 is drawn while the figure clip built from the full-screen rect is
				// active. The clip is cleared only after sprite 6 covers the whole screen.
				g.SetFigureClipMode(false);
				int[] sprite = seb.GetSprite(8, 0);
				g.DrawScaledImage(apdat_.resShare_.img[sprite[1]], 0f, (float)num3, (float)view_.GetGameWidth(), (float)(view_.GetGameHeight() - num3 - num4), 0, 0, sprite[4], sprite[5]);
				g.SetFigureClipEnd();
				sprite = seb.GetSprite(6, 0);
				g.DrawScaledImage(apdat_.resShare_.img[sprite[1]], 0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight(), 0, 0, sprite[4], sprite[5]);
				g.ClearFigureClip();
				// The header pieces are drawn at about one third scale, and the matrix is popped
				// before the text is drawn at normal scale.
				g.PushMatrix(Matrix.ScaleTemporary(0.334f, 0.334f, 0f, 0f));
				apdat_.resShare_.DrawSeb(g, 10f, 0f, 0, 3);
				apdat_.resShare_.DrawSebAnchor(g, (float)(view_.GetGameWidth() - 5), -1f, 0, 4, 4);
				g.PopMatrix();
				g.PushFont(16);
				g.SetColor(255, 255, 255);
				g.DrawStringBold(apdat_.GetTeamName(), 25f, 10f, Graphics.GetColorOfRGB(0, 64, 255));
				g.PopFont();
				g.PushFont(10);
				g.SetColor(0, 0, 0);
				int num5 = 25;
				int num6 = 30;
				g.DrawString(MyFormBase.LT("ﾗﾝｸ"), (float)num5, (float)num6);
				// The rank value is read from the save_.ints slot indexed by TYPE_GARAGE and drawn
				// as a number image. The ID text uses comma grouping of the friend id.
				apdat_.DrawNumImage(g, TYPE_GIFT, (long)apdat_.save_.ints[TYPE_GARAGE], (float)(num5 + 20), (float)num6 - 0.5f, 0, 0);
				g.DrawString("ID " + MyFormBase.Comma(KairoService.GetInstance().GetFriendIdInt()), 80f, (float)num6);
				g.PopFont();
				sprite = seb.GetSprite(7, 0);
				g.DrawScaledImage(apdat_.resShare_.img[sprite[1]], 0f, (float)num3, (float)view_.GetGameWidth(), (float)(view_.GetGameHeight() - num3 - num4), 0, 0, sprite[4], sprite[5]);
				g.PushMatrix(Matrix.ScaleTemporary(0.334f, 0.334f, 0f, 0f));
				int num7 = view_.GetGameHeight() - num4;
				apdat_.resShare_.DrawSebAnchor(g, 120f, (float)(num3 - 3), 0, 5, 2);
				apdat_.resShare_.DrawSebAnchor(g, 120f, (float)(view_.GetGameHeight() - 5), 0, 0, TYPE_DUMMY1);
				apdat_.resShare_.DrawSebAnchor(g, 120f, (float)(num7 + TYPE_EMPROY_GROUP), 0, 10, 2);
				// value1_ is drawn as a number image. In Jp mode a ':' glyph is appended to it.
				apdat_.DrawNumImage(g, apdat_.resShare_.seb[2], value1_ + (MyFormBase.Jp() ? ":" : string.Empty), 120f, (float)(num7 + TYPE_EMPROY_GROUP + 20), -6f, 2);
				// A car counts toward the total num9 if it lacks flag 1024, is acquired, or is
				// within its special lottery term; acquired cars also count in num8. For example,
				// an unflagged unowned car, a flagged owned car and a flagged unowned car outside
				// its term give "1:2".
				int num8 = 0;
				int num9 = 0;
				for(int i = 0; i < apdat_.carData_.Length; i++) {
					CarData carData = apdat_.carData_[i];
					if(carData != null) {
						if(!carData.Check(1024L) || carData.acquired_ || carData.CheckSpecialLotteryTerm()) {
							if(carData.acquired_) {
								num8++;
							}
							num9++;
						}
					}
				}
				apdat_.resShare_.DrawSebAnchor(g, 55f, (float)num7, 0, 1, 2);
				apdat_.DrawNumImage(g, apdat_.resShare_.seb[1], num8 + ":" + num9, 55f, (float)(num7 + 19), -6f, 2);
				// num8 is reused to count only acquired cars that also have a fameRecord_.
				num8 = 0;
				for(int j = 0; j < apdat_.carData_.Length; j++) {
					CarData carData2 = apdat_.carData_[j];
					if(carData2 != null) {
						if(carData2.acquired_ && carData2.fameRecord_ != null) {
							num8++;
						}
					}
				}
				apdat_.resShare_.DrawSebAnchor(g, 185f, (float)num7, 0, 2, 2);
				apdat_.DrawNumImage(g, apdat_.resShare_.seb[1], num8 + (MyFormBase.Jp() ? ";" : string.Empty), 185f, (float)(num7 + 19), -6f, 2);
				apdat_.resShare_.DrawSebAnchor(g, (float)(view_.GetGameWidth() + 9), (float)(num7 + TYPE_TUNEUPD_MACHINE), 0, 9, 4);
				g.PopMatrix();
				// The owner figure and car appear only when the garage holds at least one car;
				// apdat_.garage_[0] is the car shown.
				if(apdat_.garage_.Count > 0) {
					Character character = null;
					// The first character with flags 4 and 512 and the owner's gender supplies the
					// body for the figure.
					foreach(Character current3 in apdat_.characters_) {
						if(current3 != null && current3.Check(4L) && current3.Check(512L) && current3.gender_ == apdat_.owner_.gender_) {
							character = current3;
							break;
						}
					}
					// A fresh Character takes the owner's gender and head. Its talk_ is set to -1,
					// and its headHeight_ to -1 for gender 1. NewGame is called on it before it is
					// passed to PaintChara.
					Character character2 = new Character();
					character2.gender_ = apdat_.owner_.gender_;
					character2.head_ = apdat_.owner_.head_;
					character2.body_ = Util.ArrayCopy(character.body_);
					character2.talk_ = -1;
					if(character2.gender_ == 1) {
						character2.headHeight_ = -1;
					}
					character2.NewGame();
					// The car is drawn at double scale inside local coordinates anchored at (33,
					// GameHeight - 5). BeginLocalCoordination takes both values by ref, so the
					// eased position replaces them before DrawCar uses them.
					g.PushMatrix(Matrix.ScaleTemporary(2f, 2f, 0f, 0f));
					int num10 = 33;
					int num11 = view_.GetGameHeight() - 5;
					g.BeginLocalCoordination(ref num10, ref num11);
					apdat_.DrawCar(g, (float)num10, (float)num11, new PaintCar(apdat_.garage_[0], 2, 0, 0, 0), new PaintChara(character2, 5, -1, 0, -1), 1, -1);
					g.EndLocalCoordination();
					g.PopMatrix();
				}
				// For frame_ 6 to 9, the reverse transition is drawn over the finished card. The
				// radius eases from 0 toward 180 with step frame_ minus 5, and the grey fill uses
				// the same mapping as above. From frame_ 10 on, no overlay is drawn.
				if(frame_ < 10) {
					num = Graph.Easing(0, 180, 5, frame_ - 5, -80);
					g.SetFigureClipBegin(true);
					g.SetColor(0, 0, 0);
					g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
					g.SetFigureClipMode(false);
					if(num > 0) {
						g.FillArc((float)(view_.GetGameWidth() / 2 - num), (float)(view_.GetGameHeight() / 2 - num), (float)(num * 2), (float)(num * 2), 0f, 360f);
					}
					g.SetFigureClipEnd();
					int num12 = Graph.Easing(30, TYPE_OFFER, 180, num, -80);
					g.SetColor(num12, num12, num12);
					g.FillRect(0f, 0f, (float)view_.GetGameWidth(), (float)view_.GetGameHeight());
				}
			} else if(type_ == TYPE_FAME_EXPLAIN) {
				// The text layout is built once, on the first draw, and reused after that. text_
				// is read only at that moment, so a later change to text_ shows only once textLay_
				// is null again.
				if(textLay_ == null) {
					int[] array = DrawWindow(g, 188, 186, string.Empty, 8, 24, 21, 16);
					// The DrawWindow result is read by index: [9] is the content left edge, [7]
					// its right edge, [6] its top, [8] its bottom, and [10] and [11] the content
					// width and height.
					int num13 = array[10] - 20;
					int num14 = array[11] - 16;
					// Height is trimmed to whole lines of 14 px, which is font size 10 plus line
					// spacing 4, plus 10. For example, a content height of 150 gives 134, which
					// becomes 9*14+10 = 136. That is larger than 134, so 122 is used.
					int num15 = num14 / 14 * 14 + 10;
					if(num15 > num14) {
						num15 -= 14;
					}
					num14 = num15;
					textLay_ = new TextLayout(false, false);
					textLay_.SetSize((float)num13, (float)num14);
					textLay_.SetColor(Graphics.GetColorOfRGB(TYPE_TUNE_MACHINE, TYPE_TUNE_PARTS, TYPE_SCRAP));
					textLay_.SetFontSize(10);
					textLay_.SetLineSpace(4);
					textLay_.SetAnchor(2);
					textLay_.SetText(text_);
					textLay_.Flush();
				}
				int[] array2 = DrawWindow(g, 188, 186, MyFormBase.LT("殿堂ｸﾞﾗﾝﾌﾟﾘのご案内"), 8, 24, 21, 4);
				int footerH = array2[9] + 10;
				int num16 = GetBoxHeaderY(array2[6]);
				// Three header icons are drawn at half scale, spaced 30 apart starting from the
				// TYPE_GIFT value.
				for(int k = 0; k < 3; k++) {
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					apdat_.resCom_.DrawSebAnchor(g, (float)(TYPE_GIFT + k * 30), (float)(num16 + 14), 188, 0, TYPE_DUMMY1);
					g.PopMatrix();
				}
				// The scroll bar gets the full text height and the visible height. scrollValue_
				// then offsets the text when it is drawn.
				DrawScroll(g, array2, textLay_.GetHeight(), textLay_.GetRenderingHeight(), 0, -1);
				num16 = array2[6] + 10;
				textLay_.Draw(g, (float)(array2[9] + 10), (float)(array2[6] + 8), scrollValue_);
				num16 = GetBoxFooterY(array2[8]);
				g.SetColor(30, 30, 30);
				// DrawCommand returns the button rectangle, which is registered as touch id 2.
				int[] array3 = DrawCommand(g, MyFormBase.LT("了解"), TYPE_PARTS_INFO, num16, 2, true, 10, false);
				GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3]);
			} else if(type_ == TYPE_FAME_EVENT) {
				// This event is drawn only by the top form. A copy painted under a waiting form
				// shows nothing.
				if(!apdat_.IsTopForm(this)) {
					return;
				}
				int[] array4 = DrawWindow(g, 206, TYPE_MARKET_NOTES, MyFormBase.LT("イベント"), 8, 8, 21, 4);
				int num17 = GetBoxHeaderY(array4[6]);
				// page_ selects the event through eventIds_, and that id selects the resource in
				// resEvents_. The bounding rect of seb[0] gives the picture width [2] and height
				// [3].
				int num18 = eventIds_[page_];
				ResourceManager resourceManager = resEvents_[num18];
				int num19 = array4[9] + 4;
				int num20 = array4[6] + 4;
				int num21 = resourceManager.seb[0].GetBoundingRect()[3];
				int num22 = resourceManager.seb[0].GetBoundingRect()[2];
				resourceManager.seb[0].DrawFrame(g, (float)(array4[9] + 4), (float)num20, resourceManager.img, 0, -1);
				// The car loops its animation by frame_ and sits centred at x 120, 15 px above the
				// bottom of the picture.
				apdat_.DrawCar(g, 120f, num20 + num21 - 15, new PaintCar(car_, 4, 0, 0, 0).SetLoop(frame_), new PaintChara(chara_, 5, -1, 0, -1), 0, -1);
				// Each ary2_ entry is an int array {x offset, y offset, value}. The value is
				// halved to choose the seb[1] frame. Particles and confetti are clipped to the
				// picture area.
				g.PushClip((float)num19, (float)num20, (float)num22, (float)num21);
				for(int l = 0; l < ((java.util.Vector<object>)ary2_).Size(); l++) {
					int[] array5 = (int[])((java.util.Vector<object>)ary2_).ElementAt(l);
					resourceManager.seb[1].DrawFrame(g, (float)(num19 + array5[0]), (float)(num20 + array5[1]), resourceManager.img, array5[2] / 2, -1);
				}
				DrawConffetti(g, num19, num20, num22, num21);
				g.PopClip();
				// From frame_ 3 on, the title stamp fades from a white blend of 255 toward 0 and
				// shrinks from scale 2 to 1 over 3 steps. The blend and matrix are pushed only
				// when active and popped in reverse order. Jp mode shows frame 0 of seb[2];
				// otherwise frame 1 is shown.
				int num23 = frame_ - 3;
				if(num23 >= 0) {
					int num24 = Graph.Easing(255, 0, 3, num23, TYPE_COMPOSE_EXECUTE);
					float num25 = Graph.Easing(2f, 1f, 3f, (float)num23, 80f);
					if(num24 > 0) {
						g.PushBlendMode(1, 255, 255, 255, num24);
					}
					if(num25 > 1f) {
						g.PushMatrix(Matrix.ScaleTemporary(num25, num25, 0f, 0f));
					}
					if(MyFormBase.Jp()) {
						resourceManager.seb[2].DrawFrame(g, 120f, (float)(num20 + 25), resourceManager.img, 0, -1);
					} else {
						resourceManager.seb[2].DrawFrame(g, 120f, (float)(num20 + 25), resourceManager.img, 1, -1);
					}
					if(num25 > 1f) {
						g.PopMatrix();
					}
					if(num24 > 0) {
						g.PopBlendMode();
					}
				}
				num17 = GetBoxFooterY(array4[8]);
				// switch1_ shows the registration message with the car name and the animated icon,
				// and registers touch id 4.
				if(switch1_) {
					g.SetColor(0, 0, 0);
					g.DrawText(MyFormBase.LT("<0>が登録されました!!", car_.GetData().name_), (float)(array4[3] + 5), (float)num17, (float)(array4[4] - 10), 2);
					apdat_.resCom_.seb[4].Frame();
					apdat_.resCom_.seb[4].Draw(g, (float)(array4[1] - 5), (float)(array4[2] - 8), apdat_.resCom_.img, -1);
					GameView.AddTouch(4);
				}
			} else if(type_ == TYPE_FAME_LIST) {
				int[] array6 = DrawWindow(g, 218, 186, MyFormBase.LT("殿堂入りした車"), 8, 24, 8, 4);
				// list1_ holds indices into apdat_.carData_. The scroll bar is drawn only when
				// that list is not empty, with 7 rows visible.
				if(list1_.Length > 0) {
					DrawScroll(g, array6, list1_.Length, 7, 0, -1);
				}
				int sectionX = array6[9] + 10;
				int num26 = GetBoxHeaderY(array6[6]);
				g.SetColor(TYPE_OFFER, 100, 200);
				g.DrawString(MyFormBase.LT("車種"), (float)(array6[9] + 10), (float)num26);
				g.DrawString(MyFormBase.LT("達成日"), (float)(array6[7] - 10), (float)num26, 4);
				g.PushFont(10);
				num26 = array6[6] + 10;
				for(int m = 0; m < 7; m++) {
					// Row m shows entry scrollValue_ + m. Slots past the end of the list stay
					// blank, but the row position still moves down 18 px.
					int num27 = scrollValue_ + m;
					if(num27 < list1_.Length) {
						CarData carData3 = apdat_.carData_[list1_[num27]];
						// A car with a fameRecord_ shows the recorded model, colour and grade.
						// Otherwise the car data itself supplies the icon.
						if(carData3.fameRecord_ != null) {
							apdat_.DrawIcon(g, (float)sectionX, (float)(num26 - 3), new PaintCar(carData3.fameRecord_.GetData(), 1, carData3.fameRecord_.color_, carData3.fameRecord_.grade_, false, 0, 0, 0, 0), false);
						} else {
							apdat_.DrawIcon(g, (float)sectionX, (float)(num26 - 3), carData3, false);
						}
						g.SetColor(30, 30, 30);
						g.DrawString(carData3.GetName(0), (float)(sectionX + 25), (float)num26);
						if(carData3.fameRecord_ != null) {
							int[] calendar = apdat_.GetCalendar(carData3.fameRecord_.date_, false);
							g.SetColor(30, 30, 30);
							// Year, month and day are joined with tabs into the three LT
							// placeholders; month and day are formatted to two digits.
							g.DrawString(MyFormBase.LT("<0>年<1>月<2>日", calendar[0] + "\t" + MyFormBase.Format(calendar[1], 2) + "\t" + MyFormBase.Format(calendar[2], 2)), (float)(array6[7] - 10), (float)num26, 4);
							g.PushMatrix(Matrix.ScaleTemporary(0.34f, 0.34f, 0f, 0f));
							apdat_.resCom_.DrawSebAnchor(g, (float)(array6[7] - TYPE_UPGRADE_FINISH), (float)(num26 - 3), 188, 0, 4);
							g.PopMatrix();
						} else {
							g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
							g.DrawString(MyFormBase.LT("未達成"), (float)(array6[7] - TYPE_RESEARCH_GROUP), (float)num26, 2);
						}
					}
					num26 += 18;
				}
				g.PopFont();
				num26 = GetBoxFooterY(array6[8]);
			} else if(type_ == TYPE_LT_001) {
				int[] array7 = DrawWindow(g, 203, 186, string.Empty, 8, 8, 13, 4);
				int num28 = array7[9] + 10;
				int num29 = GetBoxHeaderY(array7[6]);
				DrawScroll(g, array7, list1_.Length, 8, 0, 131072);
				g.PushFont(10);
				int num30 = array7[6] + 11;
				int num31 = num30;
				// Up to 8 characters are listed from list1_, each an index into
				// apdat_.characters_, with a row pitch of 17 px. Each row after the first gets a
				// separator line above it.
				for(int n = 0; n < 8; n++) {
					int num32 = scrollValue_ + n;
					if(num32 < list1_.Length) {
						int num33 = list1_[num32];
						data.Character character3 = apdat_.characters_[num33];
						if(n != 0) {
							g.SetColor(main.AppData.COLOR_LINE2);
							g.DrawLine((float)(array7[9] + 5), (float)(num30 - 4), (float)(array7[7] - 5), (float)(num30 - 4), 1f);
						}
						apdat_.DrawChara(g, num28 + 7, num30 + 13, 0, 2, character3, 0, -1);
						int num34 = num28 + 20;
						int num35 = 30;
						g.SetColor(0, 0, 0);
						g.DrawText(character3.omit_, (float)num34, (float)num30, (float)num35, 0);
						num34 += num35 + 5;
						g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0f, 0f));
						apdat_.resCom_.DrawSeb(g, (float)num34, num30 - 0.5f + 1f, 50);
						apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, (long)character3.level_, (float)(num34 + 30), (float)num30, 0, 4);
						g.PopMatrix();
						num34 += TYPE_TRAINING;
						// The exp gauge fills from the current x to 34 px short of the content
						// right edge. It shows exp_ against GetNextExp().
						num35 = array7[7] - 10 - 24 - num34;
						apdat_.DrawSebGauge(g, num34, num30 + 1, num35, TYPE_SPONSOR_PAY, character3.exp_, character3.GetNextExp(), 0, 3);
						num34 += num35;
						num30 += 17;
					}
				}
				g.PopFont();
				g.SetColor(main.AppData.COLOR_LINE);
				// The outline height is taken from the last row drawn, so the frame shrinks when
				// fewer than 8 rows are filled.
				g.DrawRect2((float)(array7[9] + 5), (float)(num31 - 4), (float)(array7[10] - 10), (float)(num30 - (num31 - 4) - 3));
			} else if(type_ == TYPE_LT_002) {
				// page_ selects the hint, and the window pages through hintData_.Length entries.
				int[] array8 = DrawWindow(g, 235, TYPE_MATCH_GIFT, string.Empty, 2, 8, 8, 4, page_, apdat_.hintData_.Length, 0, 0);
				data.HintData hintData = apdat_.hintData_[page_];
				if(hintData != null) {
					int num36 = 220;
					int num37 = 107;
					// The 220 by 107 hint panel is centred in the content area. Its banner is a
					// left cap, a middle piece repeated over 200 px, and a right cap.
					int num38 = array8[9] + array8[10] / 2 - num36 / 2;
					int num39 = array8[6] + array8[11] / 2 - num37 / 2;
					apdat_.resCom_.DrawSeb(g, (float)num38, (float)num39, 185, 0);
					apdat_.DrawSebRepeat(g, apdat_.resCom_, (float)(num38 + 10), (float)num39, 185, 1, (float)(num36 - 20));
					apdat_.resCom_.DrawSeb(g, (float)(num38 + num36 - 10), (float)num39, 185, 2);
					// Localization is turned off between the push and the pop. The text box is as
					// tall as two font lines plus the 16 px line spacing.
					Font.PushLocalizeSetting(false);
					int num40 = g.GetFont(null).GetHeight();
					int num41 = num39 + 19;
					int num42 = 16;
					g.PushFont(14);
					g.SetColor(255, 241, 0);
					g.DrawString(Language.LT("ヒント", string.Empty), (float)(num38 + num36 / 2), (float)num41, 2);
					g.PopFont();
					num41 += 26;
					g.SetColor(238, 238, 238);
					TextLayout.Draw(g, hintData.text_, (float)(num38 + 5), (float)num41, (float)(num36 - 10), (float)(num40 + num42 + num40), Graphics.GetColorOfRGB(255, 255, 255), num42, 2);
					Font.PopLocalizeSetting();
				}
			} else if(type_ == TYPE_LT_003) {
				// chara_ is overwritten with the driver of apdat_.groups_[0] on every draw.
				chara_ = apdat_.groups_[0].GetDriver();
				// Pages come from ary1_. Each page is an LT pattern filled with the name of
				// apdat_.carData_[0].
				int[] array9 = DrawWindow(g, 218, TYPE_FRIENDAUB_GET, MyFormBase.LT("<0>さん", chara_.name_), 8, 24, 21, 4, page_, ((java.util.Vector<object>)ary1_).Size(), 0, 0);
				int sectionX2 = array9[9] + 10;
				int num43 = GetBoxHeaderY(array9[6]);
				num43 = GetBoxHeaderY(array9[6]);
				g.SetColor(TYPE_OFFER, 100, 200);
				g.DrawString(MyFormBase.LT("車体設計中"), 120f, (float)num43, 2);
				num43 = array9[6] + 12;
				int num44 = TYPE_EQUIP_PARTS;
				int num45 = 64;
				int num46 = array9[9] + 10;
				int num47 = array9[8] - 23 + 10 - num45;
				int num48 = 0;
				int num49 = 0;
				int num50 = 0;
				int num51 = 0;
				num49 = num46 + TYPE_MACINE_MENU + 5;
				num50 = num47 + TYPE_ENTRY_GRANDPRIX;
				num51 = num50;
				int num52 = TYPE_ENTRY_GRANDPRIX;
				int talk = 1;
				apdat_.resDevCar_.DrawSeb(g, (float)num46, (float)num47, 0, 0);
				apdat_.resDevCar_.DrawSeb(g, (float)num46, (float)num47, 4);
				apdat_.DrawChara(g, num49, num50, TYPE_ENTRY_GRANDPRIX, talk, chara_, 0, -1);
				int num53 = num46 + num44 + 10;
				int num54 = array9[8] - 23 - 12;
				// Columns for each DESIGNSPECKS entry are spread evenly between num53 and the
				// content right edge minus 10. Each column shows 0 as its value, an icon and the
				// spec name.
				for(int num55 = 0; num55 < CarData.DESIGNSPECKS.Length; num55++) {
					int num56 = CarData.DESIGNSPECKS[num55];
					int num57 = 0;
					int[] area = apdat_.GetEvenlyDivisionArea(num53, array9[7] - 10, 0, num55, CarData.DESIGNSPECKS.Length, true);
					apdat_.DrawNumImage(g, TYPE_MEMBER, 0L, (float)area[2], (float)num54, 0, 2);
					apdat_.resDevCar_.DrawSebAnchor(g, (float)area[2], (float)(num54 - 23 + num57), 6, num55, 2);
					g.PushFont(8);
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(CarData.SPECKNAMES[num56], (float)area[2], (float)(num54 + 14), 2);
					g.PopFont();
				}
				string s = MyFormBase.LT("完了");
				g.SetColor(TYPE_OFFER, 100, 200);
				g.DrawString(s, (float)(num53 + (array9[7] - 10 - num53) / 2), (float)(num54 - TYPE_EMPROY_GROUP + 4), 2);
				num43 = GetBoxFooterY(array9[8]);
				g.SetColor(30, 30, 30);
				g.DrawString(MyFormBase.LT((string)((java.util.Vector<object>)ary1_).ElementAt(page_), apdat_.carData_[0].GetName(0)), 120f, (float)num43, 2);
				apdat_.resCom_.DrawSeb(g, (float)(array9[7] - 5), (float)(array9[2] - 3), 4);
				apdat_.resCom_.seb[4].Frame();
				GameView.AddTouch(2);
			} else if(type_ == TYPE_LT_004) {
				// page_ and frame_ choose and animate the speech bubble near the bottom of the
				// window.
				int[] array10 = DrawWindow(g, 180, TYPE_GIFT, string.Empty, 8, 8, 8, 4, page_, TYPE_LAYOFF, 0, 0);
				int num58 = array10[9] + 10;
				int num59 = GetBoxHeaderY(array10[6]);
				num59 = GetBoxHeaderY(array10[6]);
				num59 = array10[6] + 12;
				apdat_.DrawFukidashi(g, TYPE_PARTS_INFO, array10[8] - 18, page_, frame_, 1f);
			} else if(process_ != null && process_.draw_ != null) {
				process_.draw_(g);
			}
			// When THMODEPARAMS[thMode_][0] is 0, the connecting overlay is drawn on top of the
			// content, not instead of it.
			if(thState_ != 0 && THMODEPARAMS[thMode_][0] == 0) {
				apdat_.DrawConnecting(g, TYPE_PARTS_INFO, TYPE_PARTS_INFO);
				return;
			}
			// For thMode_ 10, the overlay covers only the lottery, and only while mode_ is
			// nonzero.
			if(thState_ != 0 && thMode_ == 10) {
				if(type_ == TYPE_LOTTERY && mode_ != 0) {
					apdat_.DrawConnecting(g, TYPE_PARTS_INFO, TYPE_PARTS_INFO);
				}
				return;
			}
		}
	}
}
