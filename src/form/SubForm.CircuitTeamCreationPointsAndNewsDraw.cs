/*
 * Draws four lower-screen dialogs of the partial SubForm: a circuit-info card, a two-step team and
 * owner registration form, a play-point breakdown, and a paged newspaper. Each routine starts with
 * DrawWindow and uses the returned array as its edges: index 6 is read as the top, 8 as the
 * bottom, 9 as the left and 7 as the right. Each routine then draws its labels and values and
 * registers touch regions through surface.GameView.AddTouch. On later frames, view_.CheckTouch
 * looks up the same group and code to highlight the pressed control. All routines read form state
 * such as entry_, circuit_, mode_, owner_, qlistL1_, page_, select_ and loopCounter_, and every
 * Push of font, matrix or blend mode is paired with a Pop.
 */
using System;
using UnityEngine;
using KairoLibrary;

using java.lang;
using Graphics = kairo.unity.ui.Graphics;

namespace form {
	/// <summary>
	/// 画面の下側に表示される小フォーム
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable {


		#region Instance Methods

		/// <summary>
		/// Fills a window with a title, a place line, a course map on the right, and two columns of
		/// race conditions, then adds a close command.
		/// </summary>
		void TYPE_CIRCUIT_INFO_Draw(kairo.unity.ui.Graphics g) {
			data.EntryData entry = entry_;
			int[] param = entry.GetCircuitParam(-1);
			data.CircuitData circuit = circuit_;
			int stage = circuit.stage_;

			// タイトル
			string title = string.Empty;
			// Only types 1 and 7 add a round suffix after the name: "最終戦" when nextCircuit_ is the
			// last index, otherwise the 1-based round and the total joined by a tab, so
			// nextCircuit_ 2 of 5 circuits gives "3\t5".
			if(entry.type_ != 1
				&& entry.type_ != 7) {

				title = entry.GetName(false, -1);

			} else {

				title = entry.GetName(false, -1) + " ";

				if(entry.type_ == 1
					|| entry.type_ == 7) {

					if(entry.nextCircuit_ == entry.circuits_.Length - 1) {
						title += LT("最終戦");

					} else {
						title += LT("<0>戦", (entry.nextCircuit_ + 1) + "\t"
								+ entry.circuits_.Length);

					}
				}
			}
			int[] rect;
			// When ltCheck_ is set, the paging overload is used, with page_ and list1_.Length as
			// the current page and page count.
			if(!ltCheck_) {
				rect = DrawWindow(g, 218, form.SubForm.TYPE_LT_002, title, 8, 24, 21, 4);

			} else {
				rect = DrawWindow(g, 218, form.SubForm.TYPE_LT_002, title, 8, 24, 21, 4, page_,
						list1_.Length, 0, 0);
			}
			int x = rect[9] + 10;
			int y = GetBoxHeaderY(rect[6]);

			// コース地名
			// サーキット名
			int w = (g.StringWidth(circuit.name_) + 20);
			int center = TYPE_PARTS_INFO - w / 2;
			x = rect[9];

			g.SetColor(30, 30, 30);
			// Place and country go in a 95-pixel text box measured back from the right edge, on
			// the header line.
			g.DrawText(circuit.place_ + "/" + circuit.country_,
					rect[7] - TYPE_PAWN_SHOP, y,
					95, 4);


			// サーキットアイコン
			apdat_.DrawCircuitIcon(g, x, y + 2, entry, circuit,
					false);

			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawText(circuit.name_, x + 20, y,
					80, 0);

			// サーキットマップ
			y = rect[6] + 12;
			int width = TYPE_GIFT;
			int height = TYPE_MEMBER;
			// The map box hugs the right inner edge with a 10-pixel margin, so the left-column
			// values (keyX) end 10 pixels before it.
			int mapX = rect[7] - 10 - width;
			int mapY = rect[6] + 13;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0,
					0));
			g.DrawRect(mapX,
					mapY,
					width - 1, height - 1);
			// Clipping to the inside of the frame keeps the scaled chart from covering the border;
			// the clip is cleared again before the text rows.
			g.SetClip(mapX + 1, mapY + 1,
					width - 2, height - 2);
			kairo.unity.ui.Image image = circuit.GetChart(true);
			// d holds the chart's source rectangle for this course and stage: d[1], d[2] as origin
			// and d[3], d[4] as size, as passed to DrawScaledImage.
			int[] d = apdat_.mapInfo_[circuit.course_][stage];
			if(d != null
					&& image != null) {
				// The scale comes from the width and height ratios, then is capped at 0.5. For
				// example, a 200×120 source at scale 0.5 draws as 100×60, centred in the box.
				float bairitsu = main.AppData.ClampMin((float)width
						/ (float)d[3], (float)height / (float)d[4]);
				if(bairitsu > 0.5f) {
					bairitsu = 0.5f;

				}
				// Adding 0.1 before the int cast keeps a product such as 99.999 from truncating to
				// 99.
				int w2 = (int)(d[3] * bairitsu + 0.1f);
				int h2 = (int)(d[4] * bairitsu + 0.1f);
				g.DrawScaledImage(image, mapX + width / 2 - w2
						/ 2, mapY + height / 2 - h2 / 2,
						w2, h2,
						d[1], d[2],
						d[3], d[4]);
			}


			// 項目
			int keyX = mapX - 10;
			g.ClearClip();
			// Every row from here to PopFont uses size 10. Labels sit at the left inner edge plus
			// 10, values are drawn at keyX, and each row steps 16 pixels down.
			g.PushFont(10);

			// 賞金
			int prize = entry.GetPrize(0);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("賞金"),
					rect[9] + 10, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(YEN(prize),
					keyX, y,
					4);

			// ベストタイム
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString("BEST",
					rect[9] + 10, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(
					apdat_.GetTimeString(circuit.bestTime_),
					keyX, y, 4);

			// 時間帯
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("時間"),
					rect[9] + 10, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(
					data.EntryData.TIMEZONENAMES[entry.GetTimeZone(-1)], keyX,
					y, 4);

			// 天気
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("天候"),
					rect[9] + 10, y);
			// A WEATHERICONS entry of -1 means no icon is drawn; otherwise the icon is drawn at
			// 0.78 scale inside a pushed matrix.
			int icon = data.EntryData.WEATHERICONS[entry.GetWeather(-1)];
			if(icon != -1) {
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(
						0.78f, 0.78f,
						0, 0));
				apdat_.resCom_.DrawSeb(g, rect[9]
						+ TYPE_RESEARCH_GROUP, y - 1,
						form.SubForm.TYPE_STATUS_HINT, icon);
				g.PopMatrix();
			}
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(
					data.EntryData.WEATHER_NAMES[entry.GetWeather(-1)], keyX,
					y, 4);

			// 温度
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("気温"),
					rect[9] + 10, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			// Only levels -1 and 1 recolour the reading; any other level keeps the dark grey set
			// just above.
			int temperatureLevel = data.EntryData.GetTemperaturesLevel(
					entry.GetTemperature(-1));
			if(temperatureLevel == -1) {
				g.SetColor(0,
						form.SubForm.TYPE_MATCHRACE_RESULT, 255);
			}
			if(temperatureLevel == 1) {
				g.SetColor(255, 64, 0);
			}
			g.DrawString(
					apdat_.GetTemperature("<0>℃",
							entry.GetTemperature(-1)), keyX, y,
					4);

			// 路面状態
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("路面"),
					rect[9] + 10, y);
			g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(
					0.78f, 0.78f,
					0, 0));
			apdat_.resCom_.DrawSeb(g, rect[9]
					+ TYPE_RESEARCH_GROUP, y - 1,
					form.SubForm.TYPE_ANALYSIS_GROUP,
					entry.GetRoad(-1));
			g.PopMatrix();
			// The stage road number is overlaid at half scale only when GetWeather returns 0 and
			// the value is at most TYPE_COMPOSE_EXECUTE.
			if(entry.GetWeather(-1) == 0) {
				int m = circuit.stageRoads_[entry.GetRoad(-1)];
				if(m <= TYPE_COMPOSE_EXECUTE) {
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(
							0.5f, 0.5f,
							0, 0));
					apdat_.DrawNumImage(g,
							form.SubForm.TYPE_MATCHRACE_ENTRY,
							string.Empty, m, ";",
							rect[9] + TYPE_RESEARCH_GROUP
									+ 5, y - 1 + 9, 0, 2);
					g.PopMatrix();
				}
			}
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(
					main.AppData.ROADNAMES[entry.GetRoad(-1)],
					keyX, y, 4);
			// The right column reuses mapX as its label x, 10 pixels right of keyX. Stepping y
			// back one row puts distance beside the temperature row and laps beside the road row,
			// with values ending 10 pixels from the right edge.
			mapX = keyX + 10;
			y -= 16;


			// 距離
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(LT("距離"), mapX, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			g.DrawString(circuit.GetCourseKm(1,
					1),
					rect[7] - 10, y, 4);

			// 周回数
			y += 16;
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER,
					100, 200));
			g.DrawString(
					LT("周回数"),
					mapX, y);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
					30, 30));
			// The lap count is element 5 of the array from GetCircuitParam(-1).
			g.DrawString(LT("<0>週", param[5]), rect[7] - 10,
					y, 4);
			g.PopFont();

			// コマンド
			y = GetBoxFooterY(rect[8]);
			DrawCommand(g, LT("閉じる"), TYPE_PARTS_INFO, y, 2, true, 10,
					false);

			surface.GameView.AddTouch(2);
		}

		/// <summary>
		/// mode_ 0 draws the team page (name bar, colour picker, next button); mode_ 1 draws the
		/// owner page (gender, face, career, explanation, start button). Control codes are ORed
		/// with Event.MASK_DIRECT and registered under group CONTROL_END, so the CheckTouch calls
		/// on the next frame find them.
		/// </summary>
		void TYPE_MAKE_TEAM_Draw(kairo.unity.ui.Graphics g) {
			const int CONTROL_TEAM = 0;
			const int CONTROL_COLOR = 1;
			const int CONTROL_SELECT = 2;
			const int CONTROL_END = 3;
			const int CONTROL_OWNERTYPE = 4;
			int width = 202;
			int height = TYPE_MARKET_RIREKI;
			// The owner page needs the taller 220-pixel window for its career explanation lines.
			if(mode_ == 1) {
				height = 220;
			}
			String title;
			if(mode_ == 0) {
				title = LT("ﾚｰｼﾝｸﾞﾁｰﾑの登録");

			} else {
				title = LT("ﾁｰﾑｵｰﾅｰの登録");

			}
			int[] window = DrawWindow(g, width, height, title, 8, 8, 21, 4);
			int x = window[9] + 10;
			int y = GetBoxHeaderY(window[6]);
			if(mode_ == 0) {
				int CONTROL_TEAMNAME = CONTROL_TEAM;
				int CONTROL_TEAMCOLOR = CONTROL_COLOR;

				// オーナー表示
				y = window[6] + 12;
				apdat_.resTitle_.DrawSebAnchor(g, 120, window[6] + 5,
						10, 0, Graphics.HCENTER);
				// value1_ both picks the Human whose car is shown and indexes TEAMCOLOR_NAME
				// below, so changing the colour also changes the displayed car.
				game.Human human = (game.Human)ary1_.ElementAt(value1_);
				data.CarData car = human.GetCarData();
				apdat_.DrawCar(g, window[7] - TYPE_TUNEUPD_MACHINE,
						window[8] - TYPE_GROUPINFO, human, Graphics.RIGHT, 0);

				// チーム名入力バー
				bool touch = view_.CheckTouch(CONTROL_END,
								Event.MASK_DIRECT | CONTROL_TEAMNAME);
				float bairitsu = 0.5f;
				y = window[6] + 25;
				// While the name bar is pressed, a half-alpha screen blend lightens it;
				// PopBlendMode must follow the bar so later drawing is unaffected.
				if(touch) {
					g.PushBlendMode(kairo.unity.ui.Graphics.BLEND_SCREEN,
							255, 255, 255, 128);

				}
				apdat_.resTitle_.DrawSebAnchor(g, 120, y, 11, 0,
						Graphics.HCENTER | Graphics.BOTTOM);

				if(touch) {
					g.PopBlendMode();

				}
				// An empty text_ shows the "ﾁｰﾑ名" placeholder in the accent colour instead of the
				// entered name.
				if(text_.Length == 0) {
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(LT("ﾁｰﾑ名"), 120, y, Graphics.HCENTER
									| Graphics.BOTTOM);

				} else {
					g.SetColor(0, 0, 0);
					g.DrawString(text_, 120, y, Graphics.HCENTER
									| Graphics.BOTTOM);

				}
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(
						bairitsu, bairitsu,
						0, 0));
				// The overlay frame alternates between 1 and 2 every 10 counts (counter 0–9 gives
				// frame 1, 10–19 gives frame 2) and is hidden while pressed.
				if(!touch) {
					apdat_.resTitle_.DrawSebAnchor(g, 120, y - 0.5f
								, 11, 1 + loopCounter_ / 10 % 2,
								Graphics.HCENTER | Graphics.BOTTOM);

				}
				g.PopMatrix();
				surface.GameView.AddTouch(g, CONTROL_END, TYPE_TUNEUPD_MACHINE, y - 10, 100,
						20, Event.MASK_DIRECT | CONTROL_TEAMNAME,
						kairo.unity.surface.TouchOption.Create(
								kairo.unity.surface.TouchOption.TYPE_OTHER));

				// チーム色
				touch = view_.CheckTouch(CONTROL_END,
						Event.MASK_DIRECT | CONTROL_TEAMCOLOR);
				// A pressed colour button is drawn slightly larger (0.55 instead of 0.5).
				bairitsu = touch ? 0.55f : 0.5f;
				x = window[9] + TYPE_TUNE_PARTS;
				y = window[8] - 22;
				g.PushFont(8);
				g.SetColor(TYPE_OFFER, 100, 200);
				g.DrawStringBold(LT("チームカラー"), x, y - 20,
						kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255),
						Graphics.HCENTER | Graphics.BOTTOM);
				g.PopFont();
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(bairitsu,
						bairitsu, 0, 0));
				apdat_.resTitle_.DrawSebAnchor(g, x, y, 13, 0, Graphics.HCENTER
								| Graphics.BOTTOM);
				g.PushFont(24);
				g.SetColor(0, 0, 0);
				g.DrawString(main.AppData.TEAMCOLOR_NAME[value1_], x, y,
						Graphics.HCENTER | Graphics.BOTTOM);
				g.PopFont();
				// When pressed, frame 1 is held; otherwise it blinks like the name bar.
				apdat_.resTitle_.DrawSebAnchor(g, x, y, 13, 1
									+ (touch ? 0
											: loopCounter_ / 10 % 2),
								Graphics.HCENTER | Graphics.BOTTOM);
				g.PopMatrix();
				// The hit area is 50×20 pixels centred on the label x, ending at the button's
				// bottom anchor.
				surface.GameView.AddTouch(g, CONTROL_END, x - 25, y - 10, 50, 20,
						Event.MASK_DIRECT | CONTROL_TEAMCOLOR,
						kairo.unity.surface.TouchOption.Create(
								kairo.unity.surface.TouchOption.TYPE_OTHER));

				// 次へ
				y = GetBoxFooterY(window[8]);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30,
						30));
				// The next button is highlighted when select_ equals CONTROL_SELECT, and is
				// registered with that same value as group and code.
				int[] rect = DrawCommand(g, LT("次へ >>"), TYPE_PARTS_INFO, y, 2,
						select_ == CONTROL_SELECT, 1,
						select_ == CONTROL_SELECT);
				surface.GameView.AddTouch(g, CONTROL_SELECT, rect[0], rect[1], rect[2],
						rect[3], Event.MASK_DIRECT | CONTROL_SELECT,
						kairo.unity.surface.TouchOption.Create());
			} else if(mode_ == 1) {
				// オーナー名前入力バー
				int CONTROL_OWNER_NAME = CONTROL_TEAM;
				int CONTROL_OWNER_FACE = CONTROL_COLOR;
				int CONTROL_BACK = CONTROL_SELECT;
				int CONTROL_NEXT = CONTROL_END;
				int CONTROL_CHANGE_OWNERTYPE = 4;

				// オーナー表示
				y = window[6] + 14;
				apdat_.resTitle_.DrawSebAnchor(g, 120, window[6] + 5,
						10, 1, Graphics.HCENTER);
				// The head is recomputed each frame from the gender and list2_[gender]. Because
				// list2_ keeps one face index per gender, switching gender back restores that
				// gender's last face.
				owner_.head_ = OWNER_HEADS[owner_.gender_][list2_[owner_.gender_]];
				apdat_.DrawOwner(g, window[9] + 42, window[6] + 58,
						27, apdat_.GetBodyFrame(27, loopCounter_), owner_);

				// Pass 0 draws the gender selector and pass 1 the face selector, 50 pixels apart,
				// sharing the press-scale and blink logic of the team page.
				for(int i = 0; i < 2; i++) {
					int control = i == 0 ? CONTROL_OWNER_NAME : CONTROL_OWNER_FACE;

					// 姓名・名前
					int x2 = window[9] + TYPE_PAWN_SHOP + i * 50;
					int y2 = window[6] + TYPE_TRAINING;
					bool touch = view_.CheckTouch(CONTROL_END,
							Event.MASK_DIRECT | control);
					float bairitsu = touch ? 0.55f : 0.5f;
					g.PushFont(10);
					string str = i == 0 ? (LT("性別")) : (LT("顔"));
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawStringBold(str, x2, y2 - 20,
							kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255),
							Graphics.HCENTER | Graphics.BOTTOM);
					g.PopFont();

					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(
							bairitsu, bairitsu, 0, 0));
					g.PushFont(24);
					apdat_.resTitle_.DrawSebAnchor(g, x2, y2, 12, 0,
							Graphics.HCENTER | Graphics.BOTTOM);
					// The face is shown 1-based, so index 0 reads "1".
					str = i == 0 ? (data.Character.GENDERNAMES[owner_.gender_])
							: ("" + (list2_[owner_.gender_] + 1));
					g.SetColor(0, 0, 0);
					g.DrawString(str, x2, y2, Graphics.HCENTER | Graphics.BOTTOM);
					apdat_.resTitle_.DrawSebAnchor(g, x2, y2, 12, 1
									+ (touch ? 0 : loopCounter_ / 10 % 2),
							Graphics.HCENTER | Graphics.BOTTOM);
					g.PopFont();
					g.PopMatrix();
					surface.GameView.AddTouch(g, CONTROL_END, x2 - 18, y2 - 12, 37, 24,
							Event.MASK_DIRECT | control,
							kairo.unity.surface.TouchOption.Create(
									kairo.unity.surface.TouchOption.TYPE_OTHER));
				}

				// 評価表示
				data.CareerData career = apdat_.careerData_[owner_.career_];
				int BUTTON_CHANGE = 8;
				x = window[9] + 10;
				int areaWidth = 60;
				int barWidth = window[7] - 20 - areaWidth;
				int stringWidth = barWidth - TYPE_TRAINING;
				// y is placed so the 21-pixel label row plus seven 11-pixel explanation rows fit
				// above the bottom edge minus 4, i.e. 102 pixels above it.
				y = window[8] - 4 - 7 * (BUTTON_CHANGE + 3) - 21;
				g.PushFont(10);
				for(int i = 0; i < 2; i++) {
					int[] area = apdat_.GetEvenlyDivisionArea(
							window[9] + 10, window[7] - 10, 6,
							i, 2, true);
					if(i == 0) {
						// The left half is widened 15 pixels to the right, and the right half
						// starts 15 pixels later, giving the career name more room than the skill.
						area[1] += 15;
					} else {
						area[0] += 15;
					}
					if(i == 0) {
						int BUTTON_SIZE = 70;
						g.SetColor(TYPE_OFFER, 100, 200);
						g.DrawString(LT("経歴"),
								area[0], y);
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
								30, 30));
						g.DrawText(
								career.name_,
								area[1] - BUTTON_SIZE + 10, y,
								BUTTON_SIZE - 20, 2);

						// Two arrows flank the career name and share the CONTROL_BACK code under
						// groups 24 and 25. Their x shifts by loopCounter_ % 20 / 5 (0–3 pixels)
						// outward from the name, so they bob apart.
						surface.GameView.AddTouch(g,
								24,
								area[1] + 5 - BUTTON_SIZE - loopCounter_ % 20
										/ 5, y + 4, apdat_.resCom_.seb[5],
								SebPutArea.TOUCH_LEFT, Event.MASK_DIRECT | CONTROL_BACK);
						surface.GameView.AddTouch(g,
								25,
								area[1] - 8 + loopCounter_ % 20 / 5, y + 4,
								apdat_.resCom_.seb[5], SebPutArea.TOUCH_RIGHT,
								Event.MASK_DIRECT | CONTROL_BACK);
					} else {
						int BUTTON_SIZE = TYPE_TRAINING;
						g.SetColor(TYPE_OFFER, 100, 200);
						g.DrawString(LT("特技"),
								area[0], y);
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30,
								30, 30));
						g.DrawString(
								career.GetSKill().name_, area[1] - BUTTON_SIZE
										/ 2, y, Graphics.HCENTER);
					}
				}
				g.PopFont();

				y += 21;
				// Localisation is switched off while the explanation is laid out and restored
				// after PopFont, keeping both stacks balanced.
				kairo.unity.ui.Font.PushLocalizeSetting(false);
				g.PushFont(BUTTON_CHANGE);
				// Seven ruled lines, one under each 11-pixel text row, sit at y + i*11 + 9.
				for(int i = 0; i < 7; i++) {
					int y2 = y + i * (BUTTON_CHANGE + 3) + BUTTON_CHANGE + 1;
					g.SetColor(200, 200, 200);
					g.DrawLine(window[9] + 8, y2,
							window[7] - 8, y2, 1);
				}
				int ww = x;
				int sw = window[7] - 8 - ww;

				// Outside Japanese, the text box gains 4 pixels on each side for longer wording.
				if(!MyFormBase.Jp()) {
					ww -= 4;
					sw += 8;
				}
				kairo.unity.ui.TextLayout.Draw(g,
						career.explain_, ww, y, sw,
						(BUTTON_CHANGE + 3) * 7,
						kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30),
						Graphics.LEFT, 0);
				g.PopFont();
				kairo.unity.ui.Font.PopLocalizeSetting();

				y = GetBoxFooterY(window[8]);
				g.SetColor(30, 30, 30);
				int[] rect = DrawCommand(g, LT("ｹﾞｰﾑをｽﾀｰﾄする"), TYPE_PARTS_INFO, y, 2,
						select_ == CONTROL_NEXT, 1, select_ == CONTROL_NEXT);
				// The start button uses group CONTROL_BACK with code CONTROL_NEXT and the command
				// touch option, unlike the team page's next button.
				surface.GameView.AddTouch(g, CONTROL_BACK, rect[0], rect[1], rect[2],
						rect[3], Event.MASK_DIRECT | CONTROL_NEXT,
						kairo.unity.surface.TouchOption.Create(
								kairo.unity.surface.TouchOption.TYPE_COMMAND));
			}
		}

		/// <summary>
		/// Draws a three-column breakdown table from qlistL1_, where each row holds an amount and
		/// its points, followed by a total row from valueL1_ and two ranking buttons selected by
		/// select_.
		/// </summary>
		void TYPE_CLEARPOINT_Draw(kairo.unity.ui.Graphics g) {

			int[] window = DrawWindow(g, 226, 228, LT("プレイ評価"), 8, 6, 21, 0);
			int x = window[9] + 10;
			int y = GetBoxHeaderY(window[6]);
			y = window[6] + 20;
			g.ClearClip();

			// ポイント内訳表示
			// テーブルの初期化
			if(qlist1_ == null) {
				qlist1_ = java.util.JTool.MakeArray<int[][]>(new int[] {2, 3});
			}
			int graphLeft = window[9];
			int graphRight = window[7] + 3;
			y = window[6] + 9;
			// The background height follows the row count: 17 pixels per row plus 9.
			main.AppData.DrawInfoBar(g, graphLeft - 4, y - 4, graphRight
					- graphLeft + 5, (17 * qlistL1_.Length + 9),
					main.AppData.INFO_BAR_COLOR_ORANGE4);
			qlist1_[0][0] = 34;
			qlist1_[0][2] = TYPE_REPAIR_CAR;
			// The middle column takes whatever width is left after the fixed 34-pixel first column
			// and the third column.
			qlist1_[0][1] = graphRight - graphLeft
					- (qlist1_[0][0] + qlist1_[0][2]);
			qlist1_[1][0] = kairo.unity.ui.Graphics.GetColorOfRGB(form.SubForm.TYPE_PARTS_INFO,
					form.SubForm.TYPE_COMPOSE_EXECUTE, form.SubForm.TYPE_TRAINING);
			qlist1_[1][1] = -1;
			qlist1_[1][2] = -1;
			int rows = qlistL1_.Length;
			int columns = 3;
			DrawTable(g, graphLeft, y,
					rows, columns, qlist1_[0], qlist1_[1]);
			y += 3;

			for(int i = 0; i < qlistL1_.Length; i++) {
				int x2 = graphLeft;

				// 文字
				g.SetColor(255, 255, 255);
				g.DrawText(main.AppData.PLAYPOINTTEXTS[i][0],
						x2 + qlist1_[0][0] / 2 - 15,
						y, 30, Graphics.HCENTER);
				x2 += qlist1_[0][0];
				string str = main.AppData.PLAYPOINTTEXTS[i][1];
				// A null second text means the amount is shown as money; otherwise it is inserted
				// into that text as a template.
				if(str == null) {
					str = YEN(qlistL1_[i][0]);
				} else {
					str = LT(str, java.lang.JString.ValueOf(qlistL1_[i][0]));
				}
				int right = x2 + qlist1_[0][1] - 5;
				g.SetColor(255, 255, 255);
				g.DrawString(str, right, y, Graphics.RIGHT);
				x2 += qlist1_[0][1];
				g.DrawString(Comma(qlistL1_[i][1]) + "pt",
						x2 + qlist1_[0][2] - 5, y, Graphics.RIGHT);
				y += 17;
			}
			y += 10;

			// 獲得ポイント表示
			// 背景
			int COLUMN1_WIDTH = 60;
			main.AppData.DrawInfoBar(g, graphLeft - 4, y - 4, graphRight
					- graphLeft + 5, 26,
					main.AppData.INFO_BAR_COLOR_BLUE);
			// 空のテーブル
			DrawTable(g, graphLeft, y, 1, 2,
					new int[] {COLUMN1_WIDTH, graphRight - graphLeft
							- COLUMN1_WIDTH},
					new int[] {kairo.unity.ui.Graphics.GetColorOfRGB(form.SubForm.TYPE_TRAINING,
						form.SubForm.TYPE_COMPOSE_EXECUTE, form.SubForm.TYPE_PARTS_INFO), -1},
					kairo.unity.ui.Graphics.GetColorOfRGB(form.SubForm.TYPE_EVOLUTION_WINDOW, 220, 250));
			y += 3;
			g.SetColor(255, 255, 255);
			g.DrawString(LT("ﾌﾟﾚｲﾎﾟｲﾝﾄ"), graphLeft + COLUMN1_WIDTH
					/ 2, y, Graphics.HCENTER);
			g.DrawString(Comma(valueL1_) + "pt", graphRight - 5, y,
					Graphics.RIGHT);
			// When value4_ is 1, an extra marker is drawn just right of the total.
			if(value4_ == 1) {
				apdat_.resCom_.DrawSebAnchor(g, graphRight - 5 + 2,
						(y - 9), 64, 0, Graphics.RIGHT);
			}

			// コマンド
			y = GetBoxFooterY(window[8]) - 2;
			// The two buttons are 74 pixels wide, centred in equal halves on area[2]; the one
			// whose index equals select_ is highlighted, and it registers under group 2 with its
			// index as code.
			for(int i = 0; i < 2; i++) {
				String command = i == 0 ? LT("自分の順位")
						: LT("ランキング");
				int[] area = apdat_.GetEvenlyDivisionArea(
						window[9] + 10, window[7] - 10, 0, i, 2,
						true);
				int buttonWidth = 74;
				g.SetColor(0, 0, 0);
				int[] rect = DrawCommand(g, command, area[2] - buttonWidth
						/ 2, y, buttonWidth, 2,
						i == select_, i == select_);
				surface.GameView.AddTouch(g, 2, rect[0], rect[1], rect[2],
						rect[3], Event.MASK_DIRECT | i);
			}
		}

		void TYPE_NEWS_Draw(kairo.unity.ui.Graphics g) {
			kairo.unity.ui.Font font = g.GetFont(null);
			int ps = font.GetSize();
			int[] rect = DrawWindow(
					g,
					180,
					180,
					"ﾃﾞｲﾘｰｸﾞﾗﾝﾌﾟﾘ",
					8,
					form.SubForm.TYPE_TUNE_MACHINE,
					8, 4, page_, pagesNum_, 0, 0);
			int y = GetBoxHeaderY(rect[6]);
			g.SetColor(30, 30, 30);
			String str = "";
			// The issue count comes from the save data. In Japanese, 0 shows "創刊号" and n shows n;
			// other languages show n+1, so a count of 3 reads "第 3号" in Japanese and "第 4号"
			// otherwise.
			if(MyFormBase.Jp()) {
				if(apdat_.save_.ints[form.SubForm.TYPE_LOGIN_NEWS] == 0) {
					str = MyFormBase.LT("創刊号");
				} else {
					str = MyFormBase.LT("第 <0>号",
							apdat_.save_.ints[form.SubForm.TYPE_LOGIN_NEWS]);
				}
			} else {
				str = MyFormBase.LT("第 <0>号",
						(apdat_.save_.ints[form.SubForm.TYPE_LOGIN_NEWS] + 1));
			}
			g.DrawString(str, 178, y, Graphics.RIGHT);

			// 新聞ﾛｺﾞ
			apdat_.resCom_.seb[9].DrawFrame(g, 40, y + 14, apdat_.resCom_.img,
					0, -1);
			apdat_.resCom_.seb[9].DrawFrame(g, 200, y + 12,
					apdat_.resCom_.img, 1, -1);

			// 見出し
			textLay_.Draw(g, 47, rect[6] + 9, page_ * 18 * 6);
			surface.GameView.AddTouch(2, kairo.unity.surface.TouchOption
					.Create(kairo.unity.surface.TouchOption.OIP_COMMAND));
		}
		#endregion
	}
}
