/*
 * Draws and runs SubForm's popup menu, maps tagged touch values onto the form's selection and list
 * fields, and reacts to touch events. DrawMenu places its frame through GetMenuRect and registers
 * one touch region per row. Each region carries the tag 0x0002 << 16, which SetTouchValue routes
 * to select_. FrameMenu is called once per frame: it grows frame_ up to 3, which DrawMenu uses to
 * scale the frame open, and it returns the entry at select_ on confirm. SetSoftLabel derives the
 * soft-key labels from configData_ and the current mode, page and selection. OnTouchEvent passes
 * each event to popups, swipe boxes and panels before its own handlers and finally to the base
 * class.
 */
using System;
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.system;
using kairo.unity.ui;
using kairo.unity.util;

namespace form {

	using java.lang;
	using java.util;
	using main;
	using data;
	using game;
	using game.ui;
	using game.map;

	public partial class SubForm : MyFormBase, JRunnable {

		/// <summary>
		/// Paints the menu and returns the rectangle from GetMenuRect. `type` picks the menu style
		/// and indexes a three-entry width table, so it must be 0, 1 or 2. `type_` is the form's
		/// own kind and separately chooses the icon layout. Each row is 28 pixels high and the
		/// whole box is 28 * menus_.Length + 3, so four entries give a box 115 pixels high.
		/// </summary>
		private UnityEngine.Rect DrawMenu(Graphics g, int type, bool cursor) {
			int height = 28;
			UnityEngine.Rect rc = GetMenuRect(g, type);
			int[] widthes = new int[] {
				TYPE_DUMMY2,
				TYPE_COMPOSE_EXECUTE,
				TYPE_RESEARCH_GROUP,
			};
			int width = widthes[type];
			int y = height * menus_.Length + 3;
			int x = (int)rc.x;
			int top = (int)rc.y;

			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			// frame_ runs from 1 to 3 while the menu opens, so the box is drawn at a third, two
			// thirds and then full size. With width 120 and frame_ 1, the outline is 40 pixels
			// wide.
			g.DrawRect((float)x, (float)top, (int)(width * frame_ / 3f), (int)(y * frame_ / 3f));
			g.SetColor(Graphics.GetColorOfRGB(TYPE_ASSIGN_CHANGE, TYPE_LT_001, TYPE_LT_003));
			g.DrawRect((float)x, (float)top, (int)((width - 1) * frame_ / 3f), (int)((y - 1) * frame_ / 3f));
			g.SetColor(Graphics.GetColorOfRGB(TYPE_COMPOSE_CAR_SELECT, TYPE_BUILD_INFO, TYPE_UPGRADE_FINISH));
			// Passing a height of 0 turns this rectangle into a single line along the top edge.
			g.DrawRect((float)x, (float)top, (int)((width - 1) * frame_ / 3f), 0);

			for (int i = 0; i < menus_.Length; i++) {
				int[] menu = menus_[i];
				// The sprite scale follows the same opening animation and uses integer division,
				// so frame_ values of 1, 2 and 3 give 333, 666 and 1000.
				int scale = 1000 * frame_ / 3;
				// Each style owns a pair of sprite frames, with the second one used for the
				// selected row. For example, style 1 with its row selected uses frame 3.
				int frame = type * 2;
				if (i == select_) {
					frame++;
				}
				apdat_.DrawSeb(g, (float)(x + 1), (float)(top + 1 + height * i), apdat_.resCom_.seb[12], apdat_.resCom_.img, frame, scale, scale);

				// location
				int textLeft = x + 10;
				if (type == 0) {
					textLeft += 10;
				}
				int labelTop = top + 5 + height * i;
				int textX = textLeft;
				int labelY = labelTop + 5;
				// In form kind 2, each row gets an icon from sprite set 8, chosen by the entry id
				// in menu[0]. Ids that are not listed use sprite 0. The icon keeps its aspect
				// ratio at height MENU_ICON_SIZE, and the label is then centred to the right of
				// the icon.
				if (type_ == 2) {
					int seb = 0;
					switch (menu[0]) {
					case 10:	seb = 3; break;
					case 13:	seb = 4; break;
					case 0:		seb = 5; break;
					case 16:	seb = 0; break;
					case 26:	seb = 21; break;
					case 17:	seb = 2; break;
					case 25:	seb = 21; break;
					case 18:	seb = 1; break;
					case 11:	seb = 4; break;
					default: break;
					}
					int[] rc2 = apdat_.resCom_.seb[8].GetSprite(seb, 0);
					apdat_.DrawSebScale(g, (float)(textLeft - 16 - 1), (float)(labelTop - 1), apdat_.resCom_.seb[8], seb, rc2[4] * MENU_ICON_SIZE / rc2[5], MENU_ICON_SIZE);
					textX = x + width / 2 + 11;
					// SetTouchValue and GetTouchValue keep only the upper 16 bits of a tag, so
					// this tag lands on select_. The row index sits in the low half of the tag.
					surface.GameView.AddTouch(g, 8, x, top + height * i, width,  height + 2, (0x0002 << 16) | i);
				} else {
					if (type_ == 17) {
						textX = textLeft - 4;
					} else {
						textX = textLeft;
					}
					surface.GameView.AddTouch(g, 9, x, top + height * i, width, height + 2, (0x0002 << 16) | i);
				}
				if (i == select_) {
					// The selected row's label is raised one pixel.
					labelY--;
				}
				// An entry whose second field is 0 is drawn in grey. Any other entry is black, or
				// white when it is the selected row.
				if (menu[1] == 0) {
					// 無効
					g.SetColor((Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT)));
				} else {
					if (i != select_) {
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
					} else {
						g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
					}
				}
				string text = MENU_STR[menu[0]];
				Font font = g.GetFont(null);
				int textSize = font.GetSize();
				if (type_ == 2) {
					int width2 = TYPE_TRAINING;
					g.DrawText(MENU_STR[menu[0]], (float)(textX - width2 / 2), (float)labelY, width2, (2));
				} else {
					g.DrawText(MENU_STR[menu[0]], (float)textX, (float)labelY, (float)((x + width - 4) - textX), (0));
				}

				// Entries that CheckNewMenu reports get a badge left of the label.
				bool @new = CheckNewMenu(menu[0]);
				if (@new) {
					apdat_.resCom_.DrawSeb(g, (float)(textLeft - 20), (float)(labelTop - 3), 16);
				}

				// The guide marker shifts between two x positions every 10 loop counts. It appears
				// only while the cursor is shown and this form is on top.
				if (CheckConnectMenuGuide(menu[0]) && cursor && apdat_.IsTopForm(this)) {
					apdat_.resCom_.DrawSeb(g, (float)(x + width - 5 - ((loopCounter_ / 10) % 2)), (float)(labelTop + 7), TYPE_MEC_TRAINING_PLAN, 3);
				}
				// The selection pointer goes right of the menu when x is below TYPE_PARTS_INFO and
				// to the left of it otherwise. Style 2 adds 3 pixels of extra gap.
				if (i == select_ && cursor && apdat_.IsTopForm(this)) {
					int patch = 0;
					if (type == 2) {
						patch = 3;
					}
					if (x < TYPE_PARTS_INFO) {
						apdat_.resCom_.seb[0].Draw(g, (float)(x + 1 + width + 1 + patch), (float)(top + 5 + height * i + 8), apdat_.resCom_.img, -1);
					} else {
						apdat_.resCom_.seb[1].Draw(g, (float)(x - 2), (float)(top + 5 + height * i + 8), apdat_.resCom_.img, -1);
					}
				}
			}
			return rc;
		}

		/// <summary>
		/// Computes the menu rectangle relative to the graphics origin. It starts at (0, 0) and
		/// moves left or up only when the box would cross the game area. For example, with origin x
		/// 200, width 120 and game width 240, x becomes 240 - 120 - 200 = -80, which puts the box's
		/// absolute left edge at 120.
		/// </summary>
		private UnityEngine.Rect GetMenuRect(Graphics g, int type) {
			int height = 28;
			int y = height * menus_.Length + 3;
			int[] widthes = new int[] {TYPE_DUMMY2, TYPE_COMPOSE_EXECUTE, TYPE_RESEARCH_GROUP,};
			int width = widthes[type];
			int x = 0;
			int top = 0;
			int gameWidth = view_.GetGameWidth();
			int gameHeight = view_.GetGameHeight();
			if (g.GetOriginX() + width > gameWidth) {
				x = gameWidth - width - g.GetOriginX();
			}
			if (g.GetOriginY() + y > gameHeight) {
				top = gameHeight - y - g.GetOriginY();
			}
			return new UnityEngine.Rect(x, top, width, y);
		}

		/// <summary>
		/// Same as FrameMenu(-1), so cancelling leaves result_ at -1.
		/// </summary>
		private int[] FrameMenu() {
			return FrameMenu(-1);
		}

		/// <summary>
		/// Runs one frame of the menu. It returns the chosen entry array on confirm and null
		/// otherwise, including after a cancel has popped the form.
		/// </summary>
		private int[] FrameMenu(int backResult) {
			frame_++;
			if (frame_ > 3) {
				frame_ = 3;
			}
			formMan_.DrawAllForms();
			if (canvas_.CheckKeyRepeat(1 << 17)) {
				// Adding the length before the modulo keeps the index non-negative. With four
				// entries, stepping back from 0 gives (0 + 4 - 1) % 4 = 3.
				select_ = (select_ + menus_.Length - 1) % menus_.Length;
			}
			if (canvas_.CheckKeyRepeat(1 << 19)) {
				select_ = (select_ + 1) % menus_.Length;
			}
			// dl turns on extra confirm and cancel keys (bits 18 and 16). This happens in form
			// kind 2, or when the form at the previous stack index has id 5 and is a SubForm of
			// kind 2. That form is cast to SubForm, so any form with id 5 must be one.
			bool dl = false;
			if (type_ == 2) {
				dl = true;
			} else {
				int index = formMan_.GetFormIndex(this);
				if (index > 0) {
					FormBase next = formMan_.GetForm(index - 1);
					if (next.GetId() == 5 && ((SubForm)next).type_ == 2) {
						dl = true;
					}
				}
			}
			if (canvas_.CheckKeyPulse(0x00100000) || (dl && canvas_.CheckKeyPulse(1 << 18))) {
				// Snaps to full size and redraws before returning, so the chosen menu is shown
				// fully open.
				frame_ = 3;
				formMan_.DrawAllForms();
				return menus_[select_];
			} else {
				if (apdat_.IsPushSoftLabel(3) || (dl && canvas_.CheckKeyPulse(1 << 16))) {
					// While the game's popup panel is open, cancel only closes that panel and
					// leaves the menu in place.
					if (apdat_.frmGame_.popupPanel_.IsOpen()) {
						apdat_.frmGame_.popupPanel_.Close(false);
					} else {
						result_ = backResult;
						base.Pop();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the images for eventIds_[index] only when that slot is empty. It first disposes
		/// every loaded event resource, so at most one event's images stay in memory. When the slot
		/// is already loaded, nothing happens, including the reset of frame_ and eventAnim_. For
		/// example, event id 2 loads img2.inf and seb2.inf.
		/// </summary>
		private void SetEvent(int index) {
			int eventId = eventIds_[index];
			if (resEvents_[eventId] == null) {
				for (int i = 0; i < resEvents_.Length; i++) {
					if (resEvents_[i] != null) {
						resEvents_[i].Dispose();	// イベント画像のメモリを開放
					}
					resEvents_[i] = null;
				}
				resEvents_[eventId] = new ResourceManager("img" + eventId + ".inf", "seb" + eventId + ".inf", null, null, null, null, null);
				resEvents_[eventId].Load(RecordStore.ReadRecord(1, 3), 3);

				frame_ = 0;
				if (eventAnim_ != null) {
					for (int i = 0; i < eventAnim_.Length; i++) {
						eventAnim_[i] = 0;
					}
				}
				// In form kind 8, event ids 0 and 1 also set jingle_ to 5 and 6.
				if (type_ == 8) {
					// サウンド再生
					if (eventId == 0) {
						jingle_ = 5;
					}
					if (eventId == 1) {
						jingle_ = 6;
					}
				}
			}
		}

		/// <summary>
		/// Draws a number whose right edge is at `right`. The field is 6 * fig + 2 pixels wide, so
		/// 3 digits give 20. When active but not in input mode, the whole field is highlighted. In
		/// input mode, only the digit cell at inputFig_ is highlighted, counting from the right:
		/// inputFig_ 0 covers right-7 to right-1.
		/// </summary>
		public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int color, int fig) {
			g.SetColor(AppData.COLOR_SELECT_BG);
			int width = 6 * fig + 2;
			if (active) {
				if (! inputMode) {
					g.FillRect((float)(right - width - 1), (float)(top - 1), (float)(width + 2), 14);
				} else {
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect((float)(right - 6 - inputFig_ * 6 - 1), (float)top, 6, 12);
					// Four sprite frames mark the field's left and right ends and the spots above
					// and below the edited digit. They are drawn only when this form is on top.
					if (apdat_.IsTopForm(this)) {
						apdat_.resCom_.seb[11].DrawFrame(g, (float)(right - (width + 10) + 5), (float)(top + 4 - 1), apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[11].DrawFrame(g, (float)(right + 1), (float)(top + 4 - 1), apdat_.resCom_.img, 1, -1);
						apdat_.resCom_.seb[11].DrawFrame(g, (float)(right - 7 - inputFig_ * 6), (float)(top - 4 - 1), apdat_.resCom_.img, 2, -1);
						apdat_.resCom_.seb[11].DrawFrame(g, (float)(right - 7 - inputFig_ * 6), (float)(top + 12 + 3 - 1), apdat_.resCom_.img, 3, -1);
					}
				}
			}
			g.SetColor(color);
			g.DrawString(JString.ValueOf(value), right, top, 4);
		}

		public bool IsMenu() {
			// Column 3 of configData_ flags menu kinds, while columns 0 and 1 hold the default
			// soft-label indices that SetSoftLabel reads.
			return configData_[type_][3] == 1;
		}

		public int GetBoxHeaderY(int boxTop) {
			return boxTop - 16;
		}

		public int GetBoxFooterY(int boxBottom) {
			return boxBottom + 4;
		}

		public override bool CheckMainWindow() {
			if (type_ == TYPE_LOTTERY) {
				return true;
			}
			return false;
		}


		/// <summary>
		/// Starts from this kind's two configured label indices in configData_. Per-kind rules then
		/// replace them based on mode_, page_, the selection or inventory. The final indices are
		/// looked up in AppData.softLabels_.
		/// </summary>
		public void SetSoftLabel() {
			int left = configData_[type_][0];
			int right = configData_[type_][1];
			if (type_ == TYPE_TRAINING) {
				if (mode_ != 0) {
					left = 0;
					right = 0;
				} else {
					left = 32;
				}
			} else if (type_ == 64) {
				Character driver = human_.driver_;
				if (page_ == 4) {
					right = 0;
				}
			} else if (type_ == TYPE_LOTTERY) {
				// The lottery shows a right label only in modes 1 to 4, and clears both labels
				// while thState_ is non-zero.
				if (mode_ != 1 && mode_ != 2 && mode_ != 3 && mode_ != 4) {
					right = 0;
				}
				if (thState_ != 0) {
					left = right = 0;
				}
			} else if (type_ == 30) {
				if (mode_ == 0) {
					left = 26;
				}
			} else if (type_ == TYPE_LOGIN_NEWS) {
				if (mode_ == 0) {
					right = 0;
				}
			} else if (type_ == TYPE_MATCHRACE_LOG) {
				if (page_ == 0) {
					left = 30;
				}
				if (page_ == 1) {
					left = 31;
				}
			} else if (type_ == TYPE_BUILD) {
				bool newChip = false;
				// The left label stays only when the selection is a real row in the current build
				// category, that row's first field is non-negative, and its chip model id is not
				// 222. A null buildList_ or a selection past the end clears it.
				if (buildList_ != null && select_ < buildList_[buildCategory_].Length) {
					int[] item = buildList_[buildCategory_][select_];
					if (item[0] >= 0) {
						ChipModel model = apdat_.chipModels_[item[1]];
						if (model.id_ != 222) {
							newChip = true;
						}
					}
				}
				if (! newChip) {
					left = 0;
				}
			} else if (type_ == TYPE_USE_TOOL_CHARA || type_ == TYPE_USE_CHARA_TOOL) {
				if (mode_ != 0) {
					right = 0;
				}
			} else if (type_ == TYPE_USE_TOOL) {
				if (mode_ != 0) {
					right = 0;
				}
			} else if (type_ == TYPE_MEMBER || type_ == TYPE_DESIGNER_SELECT || type_ == 101 || type_ == 103) {
				// Scans every stock entry of pack type 4. Any item with useType_ 0, or useType_ 2
				// while the shown character passes Check(4L), switches the left label to 33. Once
				// set, later items do not reset it.
				for (int i = 0; i < apdat_.store_.stock_.Count; i++) {
					DataPack pack = apdat_.store_.stock_[i];
					if (pack.type_ != 4) {
						continue;
					}
					ItemData data = pack.Get<ItemData>();
					if (data.useType_ == 0 || (data.useType_ == 2 && apdat_.characters_[list1_[page_]].Check(4L))) {
						left = 33;
					}
				}
			} else if (type_ == TYPE_STORE || type_ == TYPE_GARBAGE || type_ == TYPE_EVOLUTION_SELECT) {
				// The left label becomes 30 only when the current page has rows and the selected
				// pack has type 1.
				if (page_ < dataTable_.Count && dataTable_[page_].List.Count > 0) {
					DataPack pack = dataTable_[page_].List[select_];
					if (pack != null && pack.type_ == 1) {
						left = 30;
					}
				}
			} else if (type_ == TYPE_BUILD_INFO) {
				if (building_ != null) {
					left = TYPE_TUNE_MACHINE_LIST;
				}
			} else if (type_ == TYPE_GARAGE_LIST) {
				if (page_ == 0 && list1_.Length > 0 && list1_[select_] != -1) {
					left = TYPE_TRAINING;
				}
			}
			base.SetSoftLabel(AppData.softLabels_[left], AppData.softLabels_[right]);
		}

		/// <summary>
		/// Each argument is a softLabels_ index, and -1 passes null for that slot.
		/// </summary>
		public void SetSoftLabel(int left, int right, int soft3 = -1, int soft4 = -1) {
			string left_ = left == -1 ? null : AppData.softLabels_[left];
			string right_ = right == -1 ? null : AppData.softLabels_[right];
			string soft3_ = soft3 == -1 ? null : AppData.softLabels_[soft3];
			string soft4_ = soft4 == -1 ? null : AppData.softLabels_[soft4];
			base.SetSoftLabel(left_, right_, soft3_, soft4_);
		}

		/// <summary>
		/// Draws `max` segments spread evenly between left and right, and returns at once when max
		/// is 0 or less. The first `count` segments use sprite frame 1 and the rest use frame 0.
		/// When `actibe` is true, segment number `count` gets a fill behind it and an outline
		/// around it. Each segment is three-sliced: two caps of half the sprite width plus a
		/// stretched one-pixel middle column.
		/// </summary>
		public void DrawTuneGauge(Graphics g, int left, int right, int y, int count, int max, bool actibe) {
			if (max <= 0) {
				return;
			}
			Seb seb = apdat_.resGame_.seb[23];
			for (int i = 0; i < max; i++) {
				int[] xy = apdat_.GetEvenlyDivisionArea(left, right, 1, i, max, true);
				if (i == max - 1) {
					// The last segment is pinned to `right`, which absorbs any rounding left over
					// from the even division.
					xy[1] = right;
				}
				int width = xy[1] - xy[0] + 1;
				int count2 = 0;
				if (i < count) {
					count2 = 1;
				}
				if (actibe && count2 == 0 && i == count) {
					g.SetColor(Graphics.GetColorOfRGB(255, TYPE_MATCHRACE_RESULT, 0));
					g.FillRect((float)(xy[0] - 1), (float)(y - 1), width, 12);
				}
				int[] rc = seb.GetSprite(count2, 0);
				Image img = apdat_.resGame_.img[rc[1]];
				int left2 = rc[4] / 2;
				int right2 = rc[4] / 2;
				int center = width - (left2 + right2);
				// Shrinks the caps one pixel at a time, alternating sides, until they fit. Sprite
				// width 8 in a 6-pixel segment starts at caps 4+4 and center -2, and ends at caps
				// 3+3 and center 0.
				while (center < 0) {
					left2--;
					center++;
					if (center < 0) {
						right2--;
						center++;
					}
				}
				g.DrawImage(img, (float)xy[0], (float)y, rc[2], rc[3], left2, rc[5]);
				// The right cap is taken from the right end of the source sprite, and the middle
				// column is repeated from just past the left cap.
				g.DrawImage(img, (float)(xy[1] - right2), (float)y, rc[2] + (rc[4] - right2), rc[3], right2, rc[5]);
				for (int j = 0; j < center; j++) {
					g.DrawImage(img, (float)(xy[0] + left2 + j), (float)y, rc[2] + left2, rc[3], 1, rc[5]);
				}
				if (actibe && count2 == 0 && i == count) {
					g.SetColor(Graphics.GetColorOfRGB(255, TYPE_MATCHRACE_RESULT, 0));
					g.DrawRect((float)(xy[0] - 1), (float)(y - 1), width - 1, 11);
				}
			}
		}


		/// <summary>
		/// Stores the character id in save_.ints[8] before any script or event runs. It pays a
		/// positive contract cost, reporting code 2 or 3 depending on Check(4L). Without a script,
		/// the event follows cost bands. Check(8L) characters use 183, 184 or 185 at up to 300, up
		/// to 600 and above. Others use TYPE_END for a negative cost, and 180, 181 or 182 at up to
		/// 1200, up to 2500 and above. A cost of 1500 therefore runs 181.
		/// </summary>
		public void Employ(int group, Character chara) {
			apdat_.save_.ints[8] = chara.id_;
			if (chara.GetContractCost() > 0) {
				apdat_.SubMoney(chara.GetContractCost(), true);
				if (chara.Check(4L)) {
					apdat_.AddReport(1, 2, chara.GetContractCost());
				} else {
					apdat_.AddReport(1, 3, chara.GetContractCost());
				}
			}
			if (chara.employScript_.Length > 0) {
				apdat_.ExecuteScript(chara.employScript_);
			} else if (chara.Check(8L)) {
				if (chara.GetContractCost() <= 300) {
					apdat_.ExecEvent(183);
				} else if (chara.GetContractCost() <= 600) {
					apdat_.ExecEvent(184);
				} else {
					apdat_.ExecEvent(185);
				}
			} else if (chara.GetContractCost() < 0) {
				apdat_.ExecEvent(TYPE_END);
			} else if (chara.GetContractCost() <= 1200) {
				apdat_.ExecEvent(180);
			} else if (chara.GetContractCost() <= 2500) {
				apdat_.ExecEvent(181);
			} else {
				apdat_.ExecEvent(182);
			}
			// Joins the group after the payment and event, then refreshes that group's room
			// objects and the average level.
			apdat_.groups_[group].Emproy(chara);
			apdat_.ResetRoomObjects(group);
			apdat_.UpdateAvgLevel();
		}

		/// <summary>
		/// Does nothing for a character with no group (-1). The removal from the group happens
		/// before the script or event, and the room refresh comes last.
		/// </summary>
		public void Layoff(Character chara) {
			int group = chara.GetGroup();
			if (group == -1) {
				return;
			}
			apdat_.groups_[group].Layoff(chara);
			apdat_.save_.ints[8] = chara.id_;
			if (chara.layoffScript_.Length > 0) {
				apdat_.ExecuteScript(chara.layoffScript_);
			} else {
				apdat_.ExecEvent(TYPE_LICENSE);
			}
			apdat_.ResetRoomObjects(group);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Keeps only the upper 16 bits of the tag, so (0x0002 &lt;&lt; 16) | 5 is handled as
		/// 0x20000. After any case, the build form refreshes its soft labels, because its left
		/// label depends on the selection.
		/// </summary>
		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xffff0000L);
			switch (type) {
			case (0x0002 << 16):
				select_ = value;
				// In these list kinds, when there are at least two rows and the first value is -10
				// or lower, choosing row 0 moves the selection to row 1. The scroll is then
				// updated for 7 visible rows.
				if (type_ == TYPE_MEMBERLIST || type_ == TYPE_OFFERLIST || type_ == TYPE_ASSIGN_CHANGE) {
					if (1 < list1_.Length && list1_[0] <= -10 && select_ == 0) {
						select_ = 1;
						ScrollUpdate(list1_.Length, 7);
						if (scrollValue_ == 1 && select_ == 1) {
							scrollValue_ = 0;
						}
					}
				}
				break;
			case (0x0005 << 16):
				buildCategory_ = value;
				scrollValue_ = 0;
				// Changing category resets the scroll and folds the selection into 0 or 1.
				select_ %= 2;
				break;
			case (0x0004 << 16):
				scrollValue_ = value;
				break;
			case (0x000c << 16):
				if (type_ == 20 || type_ == TYPE_RACE_READY_RETRY || type_ == 111) {
					// In these kinds, the value packs two bytes: 0x0305 sets list1_[0] to 3 and
					// list1_[1] to 5.
					list1_[0] = (value & 0xff00) >> 8;
					list1_[1] = (value & 0xff);
				} else {
					list1_[0] = value;
				}
				break;
			case (0x000d << 16):
				list1_[1] = value;
				break;
			case (0x000e << 16):
				value3_ = value;
				break;
			case (0x000f << 16):
				// The high byte picks the list1_ slot and the low byte is stored in it, so 0x0204
				// sets list1_[2] to 4.
				int index = (value & 0xff00) >> 8;
				int index2 = (value & 0xff);
				list1_[index] = index2;
				break;
			case (0x0011 << 16):
				list3_[page_] = value;
				if (type_ == 34) {
					list3_[page_] = ScrollControl(qlist1_[page_].Length, 6, list3_[page_]);
				}
				break;
			case (0x0015 << 16):
				select2_ = value;
				break;
			case (0x001b << 16):
				select3_ = value;
				break;
			case (0x0016 << 16):
				focus_ = value;
				break;
			case (0x001a << 16):
				// Clamps the value into the range held in list1_[0] and list1_[1].
				value1_ = AppData.Clamp(value, list1_[0], list1_[1]);
				break;
			case (0x001c << 16):
				page_ = value;
				break;
			case (0x001d << 16):
				// Splits the 16-bit value into two signed bytes. GetTouchValue joins them back
				// together.
				sbyte[] ss = BitUtil.Split((short) value);
				selects_[0] = ss[0];
				selects_[1] = ss[1];
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
			if (type_ == TYPE_BUILD) {
				SetSoftLabel();
			}
		}

		/// <summary>
		/// Mirrors SetTouchValue for the same masked tags. Tag 0x000f has no getter here and goes
		/// to the base class.
		/// </summary>
		public override int GetTouchValue(int type, int index) {
			type = (int)(type & 0xffff0000L);
			switch (type) {
			case (0x0002 << 16):
				return select_;
			case (0x0005 << 16):
				return buildCategory_;
			case (0x0004 << 16):
				return scrollValue_;
			case (0x000c << 16):
				return list1_[0];
			case (0x000d << 16):
				return list1_[1];
			case (0x000e << 16):
				return value3_;
			case (0x0011 << 16):
				return list3_[page_];
			case (0x0015 << 16):
				return select2_;
			case (0x001b << 16):
				return select3_;
			case (0x0016 << 16):
				return focus_;
			case (0x001a << 16):
				return value1_;
			case (0x001c << 16):
				return page_;
			case (0x001d << 16):
				return BitUtil.Join((byte)selects_[0], (byte)selects_[1]);
			default:
				return base.GetTouchValue(type, index);
			}
		}

		/// <summary>
		/// Handlers are tried in order, and a false from a popup, swipe box or panel stops
		/// processing with false. When the popup rejects the event while this form is inactive and
		/// the popup is closed, the form pops itself instead.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e) {
			if (popupPanel_ != null && !popupPanel_.OnTouchEvent(e)) {
				if (! Active() && ! popupPanel_.IsOpen()) {
					return base.Pop(); 
				}
				return false;
			}
			if (swipeBox2_ != null && !swipeBox2_.OnTouchEvent(e)) {
				return false;
			}
			if (swipeBox_ != null && !swipeBox_.OnTouchEvent(e)) {
				return false;
			}

			// For menu kinds other than 5, the factory info and shop panels see the event first.
			// If either one takes it while this form is not on top, all menu forms are removed.
			if (IsMenu() && type_ != 5) {
				if (! apdat_.frmGame_.OnTouchFactoryInfo(e)) {
					if (! apdat_.IsTopForm(this)) {
						apdat_.RemoveAllMenuForms();
					}
					return false;
				}
				if (! apdat_.frmGame_.OnTouchShopPanel(e)) {
					if (! apdat_.IsTopForm(this)) {
						apdat_.RemoveAllMenuForms();
					}
					return false;
				}
			}

			// The first tap runs event 478 once. Later taps open the share form and pop this one.
			if (e.component.id == TYPE_MEMBER_MENU && e.type == 5) {
				if (! apdat_.CheckAlreadyEvent(478)) {
					apdat_.ExecEvent(478);
				} else {
					base.Push(new SubForm(TYPE_SHARE));
					return base.Pop();
				}
			}

			// Component types 1 and 2 are forwarded to the view. Type 1 also copies the option's
			// first argument into list2_ when the selected row's list1_ value is non-negative. The
			// event always ends here with false.
			if (e.component.id == TYPE_OFFER) {
				switch (e.type) {
				case 1:
				case 2:
					view_.Set(e.component.value, e.component);
					if (e.type == 1) {
						int index = list1_[select_];
						if (index >= 0) {
							list2_[select_] = e.component.option.args[0];
						}
					}
					break;
				default: break;
				}
				return false;
			}

			// Fills the tapped car's nitro from stock when it is below its maximum and stock
			// exists. A car at 4 of 10 with 3 in stock ends at 7. Otherwise, unless both are
			// empty, the car's nitro moves back into stock, limited by the free space. The
			// animation fields record the start time, the car and the previous value.
			if (e.component.id == TYPE_GARAGE && e.type == 5) {
				int index = e.component.value & 0xffff;
				if (0 <= index && index < apdat_.garage_.Count) {
					Car car = apdat_.garage_[index];
					if (car.nitro_ == 0 && apdat_.GetNitro() <= 0) {
						Toast.Add(LT("補充出来るナイトロがありません"), Graphics.GetColorOfRGB(0, 255, 255));
					} else if (car.nitro_ < car.GetNitroMax() && apdat_.GetNitro() > 0) {
						int subNitro = AppData.ClampMax(car.GetNitroMax() - car.nitro_, apdat_.GetNitro());
						if (subNitro > 0) {
							nitroAnimationTime_ = JSystem.CurrentTimeMillis();
							nitroAnimCar_ = car;
							nitroAnimValue_ = car.nitro_;
							car.nitro_ += subNitro;
							apdat_.SubNitro(subNitro);
							Toast.Add(LT("ナイトロを補充しました"), Graphics.GetColorOfRGB(0, 255, 255));
							apdat_.PlaySe(TYPE_SCRAP);
							apdat_.save_.ints[TYPE_USE_TOOL] = 0;
						}
					} else {
						int moves = AppData.ClampMax(car.nitro_, apdat_.GetNitroMax() - apdat_.GetNitro());
						if (moves > 0) {
							nitroAnimationTime_ = JSystem.CurrentTimeMillis();
							nitroAnimCar_ = car;
							nitroAnimValue_ = car.nitro_;
							car.nitro_ -= moves;
							apdat_.AddNitro(moves, true);
							Toast.Add(LT("ナイトロを回収しました"), Graphics.GetColorOfRGB(0, 255, 255));
							apdat_.PlaySe(TYPE_LEVELUP_MACHINE_PARTS);
							apdat_.save_.ints[TYPE_USE_TOOL] = 0;
						}
					}
				}
			}

			// Adds up stock_ from buildings of models 216 and 217 that are neither under
			// construction nor upgrading. The totals are clamped to the free tank space. Buildings
			// are then drained in list order until the clamped amount is covered: stocks 30 and 50
			// with 60 free leave 0 and 20.
			if (e.component.id == TYPE_SALE_CAR && e.type == 5) {
				// 回収箱を回収する
				int getFuel = 0;
				int getNitro = 0;
				foreach (Building building in apdat_.mapFactory_.modelBuildings_[216]) {
					if (building != null && !building.IsConstructing() && !building.isUpgrade_) {
						getFuel += building.stock_;
					}
				}
				foreach (Building building in apdat_.mapFactory_.modelBuildings_[217]) {
					if (building != null && !building.IsConstructing() && !building.isUpgrade_) {
						getNitro += building.stock_;
					}
				}
				if (getFuel <= 0 && getNitro <= 0) {
					Toast.Add(LT("回収できる量が溜まってません"), Toast.COLOR_RED);
				} else {
					getFuel = AppData.ClampMax(getFuel, apdat_.GetFuelMax() - apdat_.GetFuel());
					getNitro = AppData.ClampMax(getNitro, apdat_.GetNitroMax() - apdat_.GetNitro());
					string message = string.Empty;
					if (getFuel > 0) {
						message += LT("燃料+<0>", Comma(getFuel));
					}
					if (getNitro > 0) {
						if (message.Length > 0) {
							message += " ";
						}
						message += LT("ﾅｲﾄﾛ+<0>", Comma(getNitro));
					}
					// Both clamped amounts were zero, so the tanks are full.
					if (message.Length <= 0) {
						Toast.Add(LT("タンクが満杯です"), Toast.COLOR_RED);
					} else {
						Toast.Add(message, Toast.COLOR_AQUA);
					}
					if (getFuel > 0) {
						apdat_.PlaySe(TYPE_TUNEUPD_PARTS);
						apdat_.AddFuel(getFuel);
						foreach (Building building in apdat_.mapFactory_.modelBuildings_[216]) {
							if (building != null && !building.IsConstructing() && !building.isUpgrade_) {
								int takeFuel = AppData.ClampMax(building.stock_, getFuel);
								building.stock_ -= takeFuel;
								getFuel -= takeFuel;
								if (getFuel <= 0) {
									break;
								}
							}
						}
					}
					if (getNitro > 0) {
						apdat_.PlaySe(TYPE_LEVELUP_MACHINE_PARTS);
						apdat_.AddNitro(getNitro, true);
						foreach (Building building in apdat_.mapFactory_.modelBuildings_[217]) {
							if (building != null && !building.IsConstructing() && !building.isUpgrade_) {
								int takeNitro = AppData.ClampMax(building.stock_, getNitro);
								building.stock_ -= takeNitro;
								getNitro -= takeNitro;
								if (getNitro <= 0) {
									break;
								}
							}
						}
					}
				}
			}

			if (type_ == TYPE_ITEM_SHOP && e.component.id == 11 && e.type == 0) {
				int index = e.component.value & 0xffff;
				List<DataPack> packs = dataTable_[page_].List;
				if (index < packs.Count) {
					DataPack pack = packs[index];
					if (pack.type_ == 4) {
						ItemData data = pack.Get<ItemData>();
						// Touching a category 7 item in the item shop runs event 436 the first
						// time only.
						if (data.category_ == 7 && !apdat_.CheckAlreadyEvent(436)) {
							apdat_.ExecEvent(436);
						}
					}
				}
			}
			if (e.component.id == TYPE_EMPROY_GROUP && e.type == 5) {
				int next = -1;
				// Values 2, 3 and 4 open group info for group 0, 1 and 2. Value 13 opens the
				// evolution window carrying car_, or parts_ when car_ is null.
				if (e.component.value == 2) {
					next = 0;
				}
				if (e.component.value == 3) {
					next = 1;
				}
				if (e.component.value == 4) {
					next = 2;
				}
				if (next != -1) {
					SubForm dialog = new SubForm(TYPE_GROUPINFO);
					dialog.value1_ = next;
					base.Push(dialog);
					return base.Pop();
				}
				if (e.component.value == 13) {
					dialog_ = new SubForm(TYPE_EVOLUTION_WINDOW);
					if (car_ != null) {
						dialog_.data_ = new DataPack(car_);
					} else {
						dialog_.data_ = new DataPack(parts_);
					}
					return base.Push(dialog_);
				}
			}


			// Enters mode 2 for the tapped lottery category. It collects every non-null lottery of
			// that category and rebuilds the swipe box for that count.
			if (e.component.id == TYPE_EVOLUTION_GROUP && e.type == 0) {
				mode_ = 2;
				frame_ = 0;
				lotMan_.category_ = lotMan_.categories_[e.component.value].category_;
				List<LotData> list = new List<LotData>();
				foreach (LotData lot in apdat_.lotData_) {
					if (lot != null && lot.category_ == lotMan_.category_) {
						list.Add(lot);
					}
				}
				lotMan_.lotteries_ = list.ToArray();
				swipeBox_ = new SwipeBox();
				swipeBox_.Init(TYPE_COMPOSE_MATERIAL, TYPE_LEVELUP_MACHINE_PARTS, lotMan_.lotteries_.Length, 0, true);
			}
			if (e.component.id == TYPE_SCRAP && e.type == 5) {
				// In the lottery form, this opens a detail dialog listing the first field of each
				// content entry of the tapped limited lottery.
				if (type_ == TYPE_LOTTERY) {
					LimitedLotteryData data = apdat_.limitedLotData_[e.component.value];
					SubForm dialog = new SubForm(TYPE_MODELCAR_INFO);
					dialog.list1_ = new int[data.contents_.Length];
					for (int i = 0; i < dialog.list1_.Length; i++) {
						dialog.list1_[i] = data.contents_[i][0];
					}
					return base.Push(dialog);
				} else {
					SubForm dialog = new SubForm(TYPE_LOTTERY);
					return base.Push(dialog);
				}
			}
			if (e.component.id == TYPE_MEMBER && e.type == 5) {
				ItemData data = apdat_.itemData_[e.component.value];
				// Items with a product id go to billing. Other items open the shop that saleShop_
				// selects (0, 1 or 2), preset to that item.
				if (data.productId_ != -1) {
					BuyBillingItem(apdat_.itemData_[e.component.value]);
				} else {
					SubForm dialog = null;
					if (data.saleShop_ == 0) {
						dialog = new SubForm(TYPE_CAR_SHOP);
					}
					if (data.saleShop_ == 1) {
						dialog = new SubForm(TYPE_ITEM_SHOP);
					}
					if (data.saleShop_ == 2) {
						dialog = new SubForm(TYPE_TREASURE_SHOP);
					}
					dialog.itemData_ = data;
					return base.Push(dialog);
				}
			}
			if (e.component.id == TYPE_OFFERLIST && e.type == 5) {
				int value = e.component.value;
				KairoBase kairo = KairoBase.GetInstance();
				// Value 1000 opens a fixed web page. Any other value is matched against the app
				// list by Pid, and the matching app's package tag builds a store details link.
				// When nothing matches, no page opens. Either way, the event continues to the base
				// class.
				if (value == 1000) {
					string url = "http://studio.example";
					Canvas.OpenBrowser(url);
				} else {
					string tag = null;
					foreach (var app in kairo.GetAppList(true, true)) {
						if (app.Pid == value) {
							tag = app.AndPkg;
							break;
						}
					}
					if (tag != null) {
						string url = "market://details?id=" + tag + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dpaddock2_ja_pirateship%26utm_campaign%3Dmapchip";
						Canvas.OpenBrowser(url);
					}
				}
			}
			return base.OnTouchEvent(e);
		}

		private void DrawPartsTable(Graphics g, int[] wnd, int cateId, Vector list, int pageId) {
			DrawPartsTable(g, wnd, cateId, list, pageId, null);
		}
	}
}
