/*
 * Draws three pop-up panels from shared form state: an owner profile, an animated evolution result
 * and an evolution preview. Each method lays out text, gauges and sprites relative to the
 * rectangle that DrawWindow returns. Each method registers its touch regions through
 * surface.GameView.AddTouch while it draws, so input areas follow the layout of the current frame.
 * Some methods advance per-entry animation counters held in ary1_, and the result screen is driven
 * by frame_. The preview screen reads list1_, dataList_ and select_.
 */
using System;
using UnityEngine;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		void TYPE_OWNER_INFO_Draw(kairo.unity.ui.Graphics g) {
			data.CareerData career = apdat_.owner_.GetCareer();
			// The returned array is used with index 9 as the left edge, 6 as the top, 7 as the
			// right and 8 as the bottom of the content area; every position below is derived from
			// these.
			int[] rect = DrawWindow(g, 202, 186, LT("<0>情報", career.call_), 8, 8, 21, 4);
			int x0 = rect[9] + 10;
			int y = GetBoxHeaderY(rect[6]);
			apdat_.DrawOwner(g, rect[9] + 25, rect[6] + TYPE_TUNEUP_GROUP, 27, apdat_.GetBodyFrame(27, loopCounter_), apdat_.owner_);
			DrawScroll(g, rect, 2, 1, 0, -1);

			// スキル
			g.PushFont(10);
			int x = rect[9] + 50;
			y = rect[6] + 10;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("経歴"), x, y);
			g.SetColor(30, 30, 30);
			g.DrawString(career.name_, x + 25, y);
			y += 14;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("特技"), x, y);
			g.SetColor(30, 30, 30);
			g.DrawString(career.GetSKill().name_, x + 25, y);
			g.PopFont();
			y += 12;

			// The space right of the labels is split into three equal segments, one per 100 gauge
			// points.
			int barW = (rect[7] - 10 - x - 2) / 3;
			int barMaxW = barW * 3 + 2 + 2;
			int x2 = x;
			apdat_.resGame_.DrawSeb(g, x2, y, TYPE_GRANDPRIX_LIST, 0);
			// Each DrawSeb cap or divider takes one pixel, so x2 is stepped past it before the
			// next segment.
			x2++;
			for (int i = 0; i < 3; i++) {
				// Each segment shows its own 100-point slice of the gauge. For skillGauge_ 250 the
				// slices are 100, 100 and 50, and segments beyond the gauge get 0 and keep only
				// their empty background.
				int num = main.AppData.Clamp((int)apdat_.owner_.skillGauge_ - i * 100, 0, 100);
				apdat_.DrawSebRepeat(g, apdat_.resGame_, x2, y, TYPE_GRANDPRIX_LIST, 1, barW);
				if (num > 0) {
					// The fill is drawn one pixel lower than the background, and its width is
					// eased from 1 toward barW as num goes toward 100.
					apdat_.DrawSebRepeat(g, apdat_.resGame_, x2, y + 1, TYPE_GRANDPRIX_LIST, 4 + i, 
						kairo.unity.graph.Graph.Easing(1, barW, 100, num));
				}
				x2 += barW;
				// The last segment ends with the closing cap frame, and the others end with a
				// divider frame.
				if (i == 2) {
					apdat_.resGame_.DrawSeb(g, x2, y, TYPE_GRANDPRIX_LIST, 2);
				}
				else {
					apdat_.resGame_.DrawSeb(g, x2, y, TYPE_GRANDPRIX_LIST, 3);
				}
				x2++;
			}
			// 必要ゲージを満たしていないなら
			if (owner_.skillGauge_ < owner_.GetSkillGaugeMax()) {
				// 必要時間
				long time = (owner_.GetSkillGaugeMax() - owner_.skillGauge_) * owner_.GetSkillGaugeTime() /
					owner_.GetSkillGaugeMax() - (main.AppData.GetTimeMillis() - owner_.skillTime_);
				// Remaining recharge time is the time for the missing share of the gauge minus the
				// time already elapsed since skillTime_. For example, with a max of 300, a gauge
				// of 150 and a recharge time of 600000, this gives 300000 minus the elapsed
				// milliseconds.
				apdat_.DrawTimeDigital(g, x2 + 2, y + 4, time, 4);
			}
			else {
				// When the gauge is at or above its max, an icon takes the place of the timer.
				apdat_.resCom_.DrawSebAnchor(g, x2 + 2, y + 4, TYPE_MEMBER_MENU, 4);
			}
			g.SetColor(main.AppData.COLOR_RULED_LINE);
			g.DrawLine(rect[9] + 2, y + 16, rect[7] - 3, y + 16, 1);

			// ステータス
			if (scrollValue_ == 0) {
				// Each ary1_ entry holds an owner, an x offset, a y offset and its own animation
				// frame. That frame is written back after drawing, so each friend team animates
				// independently once per draw.
				for (int i = 0; i < ary1_.Size(); i++) {
					object[] objs = (object[])ary1_.ElementAt(i);
					game.Owner owner = (game.Owner)objs[0];
					int x3 = TYPE_PARTS_INFO + (int)objs[1];
					int y3 = rect[8] - 5 + (int)objs[2];
					apdat_.DrawOwner(g, x3, y3, 28, apdat_.GetBodyFrame(28, (int)objs[3]), owner);
					objs[3] = (int)objs[3] + 1;
				}
				g.PushFont(10);
				// With no friend entries, a hint text fills the area below the header instead.
				if (ary1_.Size() == 0) {
					int exY = y + 32;
					kairo.unity.ui.TextLayout.Draw(g, LT("フレンドが増えると\nオーブが手に入ります"), rect[9], exY, rect[10], rect[8] - exY, 
						kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 4, 34);
				}
				g.PopFont();
				g.PushFont(10);
				g.SetColor(255, 255, 255);
				g.DrawStringBold(LT("フレンドなチーム"), rect[9] + 5, y + 23, kairo.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
				g.PopFont();
				const int w = 22;
				int x4 = rect[7] - 4 - w * 3;
				int y4 = y + 19;
				// Touch id 3 is the region registered at the end of this block; while it is held,
				// the three points are drawn with a blend highlight.
				bool rev = view_.CheckTouch(3, 0);
				if (rev) {
					g.PushBlendMode(1, 255, 255, 255, 196);
				}
				for (int i = 0; i < 3; i++) {
					// Each of the three point icons shows its own saved counter, ints[101] through
					// ints[103].
					apdat_.DrawAubPoint(g, x4 + i * w, y4, i, apdat_.save_.ints[101 + i], 0);
				}
				if (rev) {
					g.PopBlendMode();
				}
				surface.GameView.AddTouch(g, 3, x4 - 10, y4, w * 3 + 10, TYPE_TRAINING, 0, kairo.unity.surface.TouchOption.Create(2).Keys(33554432));
			}
			// 解説
			else {
				const int EXPLAIN_LINE = 7;
				const int EXPLAIN_LINEH = 8 + 3; // 文字サイズ + 行間
				int fontSize = 8;
				int fontH = EXPLAIN_LINEH;
				// Seven lines of 11 pixels make a 77-pixel block that ends 4 pixels above the
				// bottom edge. For example, rect[8] = 300 gives y = 219.
				y = rect[8] - 4 - EXPLAIN_LINE * fontH; // 計算した文章合計高さから文章Y座標を算出
				kairo.unity.ui.Font.PushLocalizeSetting(false);
				g.PushFont(fontSize);
				for (int i = 0; i < EXPLAIN_LINE; i++) {
					// Each ruled line sits just under the baseline of its text line, at fontSize +
					// 1 below the line's top.
					int lineY = y + i * fontH + fontSize + 1;
					g.SetColor(200, 200, 200);
					g.DrawLine(rect[9] + 8, lineY, rect[7] - 8, lineY, 1);
				}
				int exX = x0;
				int exW = rect[7] - 8 - x0;
				// 英語
				if (!Jp()) {
					// Non-Japanese text gets 4 extra pixels on each side.
					exX -= 4;
					exW += 8;
				}
				kairo.unity.ui.TextLayout.Draw(g, career.explain_, exX, y, exW, fontH * EXPLAIN_LINE, kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 3, 0);
				g.PopFont();
				kairo.unity.ui.Font.PopLocalizeSetting();
			}

			y = GetBoxFooterY(rect[8]);
			for (int i = 0; i < 2; i++) {
				// The footer is split into two equal areas, one for each command.
				int[] r = apdat_.GetEvenlyDivisionArea(rect[3], rect[1], 0, i, 2, true);
				g.SetColor(30, 30, 30);
				// The skill command is drawn in a dimmed colour while the owner's skill level is
				// 0.
				if (i == 0 && apdat_.owner_.GetSkillLevel() == 0) {
					g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
				}
				string text = i == 0 ? LT("特技を使う") : LT("フレンドを探す");
				int [] rev = DrawCommand(g, text, r[2], y, 2, select_ == i, 5, select_ == i);
				// The command index is carried in the low bits of the touch value, OR-ed onto
				// 131072.
				surface.GameView.AddTouch(g, 2, rev[0], rev[1], rev[2], rev[3], 131072 | i);
			}
		}

		void TYPE_EVOLUTION_Draw(kairo.unity.ui.Graphics g) {
			// Nothing is drawn and no touch is registered while another form is on top.
			if (!apdat_.IsTopForm(this)) {
				return;
			}
			int[] rect = DrawWindow(g, 203, 186, LT("進化完了"), 8, 24, 8, 4);
			int y = GetBoxHeaderY(rect[6]);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(data_.GetName(), 120, y, 2);
			// 画像
			int eventId = eventIds_[page_];
			int x = rect[9] + 4;
			int y2 = rect[6] + 4;
			// The event frame's bounding width and height are kept for the confetti area drawn
			// later.
			int w = resEvents_[eventId].seb[0].GetBoundingRect(0)[2];
			int h = resEvents_[eventId].seb[0].GetBoundingRect(0)[3];
			resEvents_[eventId].seb[0].DrawFrame(g, x, y2, resEvents_[eventId].img);
			int imgX = 120;
			int imgY = rect[6] + 4 + TYPE_COMPOSE_MATERIAL;
			int f = 0;
			resEvents_[eventId].DrawSeb(g, imgX, imgY - TYPE_ENTRY_GRANDPRIX, 1);

			// テラエネルギー
			int eFrm = -1;
			// The energy effect starts TYPE_ENTRY_MENU frames in and loops through the frames of
			// sprite 102. Its alpha eases from 255 to 0 over 20 frames, and once alpha hits 0,
			// eFrm is set to -1 so the effect stops.
			f = frame_ - TYPE_ENTRY_MENU;
			if (0 <= f) {
				eFrm = f % apdat_.resGame_.seb[102].GetMaxFrame();
			}
			int alpha = 0;
			if (0 <= f) {
				alpha = kairo.unity.graph.Graph.Easing(255, 0, 20, f);
			}
			if (alpha == 0) {
				eFrm = -1;
			}
			int tx = imgX;
			int ty = imgY - TYPE_ENTRY_GRANDPRIX + 24;
			if (eFrm != -1) {
				g.PushRenderMode(1, alpha, 255 - alpha);
				// The effect is drawn in two layers: part 0 goes behind the item and part 1
				// (further down) goes in front, so the item sits inside the effect.
				apdat_.resGame_.DrawSebAnchor(g, tx, ty + 15, 102, eFrm, 0, 66);
				g.PopRenderMode();
			}

			int vo = 0;
			// 車
			if (data_.type_ == 3) {
				game.paint.PaintCar paint = new game.paint.PaintCar(data_.Get<game.Car>(), 4, 0, 0, 0);
				// The car's paint animation loops only after TYPE_TUNEUPD_MACHINE frames.
				if (frame_ >= TYPE_TUNEUPD_MACHINE) {
					paint.SetLoop(frame_ - TYPE_TUNEUPD_MACHINE);
				}
				apdat_.DrawCar(g, tx, ty - vo, paint);
			}
			// パーツ
			else if (data_.type_ == 1) {
				apdat_.DrawParts(g, tx, ty - vo, data_.Get<game.Parts>(), 100, apdat_.GetDrawParts(false, true, true, false, true), true, false);
			}
			// 改造キット
			else if (data_.type_ == 9) {
				apdat_.DrawKit(g, tx, ty - vo, data_.Get<game.CarKit>());
			}
			if (eFrm != -1) {
				g.PushRenderMode(1, alpha, 255 - alpha);
				apdat_.resGame_.DrawSebAnchor(g, tx, ty + 15, 102, eFrm, 1, 66);
				g.PopRenderMode();
			}
			f = frame_ - TYPE_TUNEUPD_MACHINE;
			if (f > 0) {
				int grade = 0;
				if (data_.type_ == 3) {
					grade = data_.Get<game.Car>().grade_;
				}
				else if (data_.type_ == 1) {
					grade = data_.Get<game.Parts>().grade_;
				}
				else if (data_.type_ == 9) {
					grade = data_.Get<game.CarKit>().grade_;
				}
				// The grade stamp shrinks from 5x to 1x over 5 frames while its white blend fades
				// from 255 to 0. The blend is pushed only while its alpha is above 0.
				float scale = kairo.unity.graph.Graph.Easing(5f, 1f, 5f, f, 80f);
				int alpha2 = kairo.unity.graph.Graph.Easing(255, 0, 5, f, -80);
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(scale, scale, 0, 0));
				int gradeY = ty - TYPE_TRAINING;
				if (alpha2 > 0) {
					g.PushBlendMode(1, 255, 255, 255, alpha2);
				}
				apdat_.DrawGrade(g, imgX, gradeY, data_, grade, 34);
				if (alpha2 > 0) {
					g.PopBlendMode();
				}
				g.PopMatrix();
			}
			// キャラ
			if (list1_.Length > 0) {
				int charaId = list1_[0];
				int charaX = TYPE_CAR_COLOR_SELECT;
				int charaY = imgY - 10;
				int frame = TYPE_TRAINING;
				int charaMethod = 14;
				// Before frame TYPE_TRAINING, two poses alternate every 5 frames: one in the first
				// half and a shifted one in the second half. After frame 64 the character animates
				// with method 10, and in between it holds frame 0.
				if (frame_ < frame) {
					if (frame_ < frame / 2) {
						f = 6 + frame_ / 5 % 2;
					}
					else {
						charaX -= 29;
						charaY += 4;
						f = 0 + frame_ / 5 % 2;
					}
				}
				else if (frame_ > 64) {
					charaMethod = 10;
					f = apdat_.GetBodyFrame(10, frame_ - 64);
					charaX -= TYPE_ENTRY_RACE;
					charaY += 6;
				}
				else {
					charaMethod = 10;
					f = 0;
					charaX -= TYPE_ENTRY_RACE;
					charaY += 6;
				}
				apdat_.DrawChara(g, charaX, charaY, charaMethod, f, apdat_.characters_[charaId], 8);
			}
			if (frame_ >= 50) {
				// Sprite 113 advances one frame every two frames from frame 50 and is drawn only
				// while the index is within its frame count.
				f = (frame_ - 50) / 2;
				if (0 <= f && f < apdat_.resGame_.seb[113].GetMaxFrame()) {
					apdat_.resGame_.DrawSeb(g, imgX, imgY - TYPE_ENTRY_GRANDPRIX + 24 - 12, 113, f);
				}
			}
			DrawConffetti(g, x + 1, y2 + 1, w - 2, h - 2);

			// テキスト
			y = imgY + 14;
			// The clip height reveals the message 3 pixels per frame after TYPE_DUMMY5, up to 32.
			// For example, 5 frames in gives 15 pixels; before the start, tw is not positive and
			// nothing is drawn.
			int tw = main.AppData.ClampMax((frame_ - TYPE_DUMMY5) * 3, 32);
			if (tw > 0) {
				g.SetClip(0, y, 240, tw);	// かすれ表示
				string upIcon = string.Empty;
				// For parts, the new grade is shown with two grade_num glyphs; other types use a
				// single grade picture. Both use value1_ + 1.
				if (data_.type_ == 1) {
					upIcon = "<pic=grade_num,10><pic=grade_num," + (value1_ + 1) + ">";
				}
				else {
					upIcon = "<pic=grade," + (value1_ + 1) + ">";
				}
				kairo.unity.ui.TextLayout.Draw(g, LT("<0>が\nｸﾞﾚｰﾄﾞ<1>に進化しました!!", text_ + "\t" + upIcon), rect[9] + 5, y, 
					rect[7] - rect[9] - 10, 28, kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 4, 2);
				g.ClearClip();
			}
			if (frame_ < 45) {
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(LT("進化中…"), 120, y + 6, 2);
			}

			y = GetBoxFooterY(rect[8]);
			if (mode_ == 1) {
				apdat_.resCom_.seb[4].Draw(g, rect[7] - 5, rect[2] - 5, apdat_.resCom_.img);
			}
			// A touch region is registered on every frame this form is on top, including during
			// the animation.
			surface.GameView.AddTouch(4);
		}

		void TYPE_EVOLUTION_WINDOW_Draw(kairo.unity.ui.Graphics g) {
			string title = string.Empty;
			// A non-null car_ or kit_ marks a machine evolution; otherwise the window is for
			// parts.
			if (car_ != null || kit_ != null) {
				title = LT("マシンの進化");
			}
			else {
				title = LT("パーツの進化");
			}
			int[] rect = DrawWindow(g, 218, 199, LT(title), 8, 24, 21, 0, page_, ary1_.Size(), 0, 0);
			int x0 = rect[9] + 10;
			int y = GetBoxHeaderY(rect[6]);
			int current, next;
			// GetGrade returns need and outputs current and next. The preview counts as maxed once
			// need reaches current, and next is shown later as the cost.
			int need = GetGrade(data_, out current, out next);
			bool isMax = need >= current;
			y = GetBoxHeaderY(rect[6]);

			// ヘッダ
			g.SetColor(30, 30, 30);
			g.DrawString(textAry_[0], rect[9] + (TYPE_MEC_TRAINING_SELECT - rect[9]) / 2, y, 2);
			apdat_.resCom_.DrawSebAnchor(g, 120, y + 4, 5, 5, 2);
			if (!isMax) {
				g.DrawString(textAry_[1], (TYPE_LOGIN_BONUS) + (rect[7] - TYPE_LOGIN_BONUS) / 2, y, 2);
			}

			// 現在と進化後のステータス
			const float SCALE = 0.9f;
			int x = rect[9] + 11;
			int y2 = rect[6] + 8;
			// The item frame is scaled by 0.9: 72 becomes 64 wide, and 73 becomes 65, plus 5, for
			// 70 high.
			int iw = (int)(72 * SCALE);
			int ih = (int)(73 * SCALE) + 5;
			apdat_.DrawBox(g, rect[9], rect[6], rect[7], y2 + ih + 8);
			g.PushFont(10);
			g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(SCALE, SCALE, 0, 0));
			resEvents_[2].DrawSeb(g, x + iw / 2, y2 + ih / 2, 1);
			g.PopMatrix();
			// 車
			if (car_ != null) {
				apdat_.DrawCar(g, x + iw / 2, y2 + ih - 13, new game.paint.PaintCar(data_.Get<game.Car>(), 4, 0, 0, 0));
			}
			// キット
			else if (kit_ != null) {
				apdat_.DrawKit(g, x + iw / 2, y2 + ih - 6, data_.Get<game.CarKit>());
			}
			// パーツ
			else {
				apdat_.DrawParts(g, x + iw / 2, y2 + ih - 15, data_.Get<game.Parts>(), 100, apdat_.GetDrawParts(false, true, true, true, true), true, false);
			}

			int rx = x + iw + 7;
			int rx2 = rect[7] - 10;
			int ry = y2;
			int lbx = rx + 5;
			// The columns are the label at lbx, the current value at gridX, an arrow at gridX2 and
			// the evolved value at the right edge; the evolved value is hidden when maxed.
			int gridX = rx + 5 + 50 + 5;
			int gridX2 = rect[7] - 50;
			y = ry;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("ｸﾞﾚｰﾄﾞ"), lbx, y);
			// list1_[2] and list1_[3] are the current and evolved grades; list1_[0] and list1_[1]
			// below are the current and evolved levels.
			apdat_.DrawGrade(g, gridX, y - 1, data_, list1_[2], 4);
			apdat_.resCom_.DrawSeb(g, gridX2, y + 5, 5, 5);
			if (!isMax) {
				apdat_.DrawGrade(g, rect[7] - 10, y - 1, data_, list1_[3], 4);
			}
			y += 15;

			// The level row is skipped for parts without levels, but y still advances, so later
			// rows keep their positions.
			if (parts_ == null || parts_.HasLevel()) {
				g.SetColor(60, 100, 200);
				g.DrawString(LT("ﾚﾍﾞﾙ"), lbx, y);
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
				apdat_.DrawNumImage(g, 151, list1_[0], gridX, y + 1, 0, 4);
				g.PopMatrix();
				apdat_.resCom_.DrawSeb(g, gridX2, y + 5, 5, 5);
				if (!isMax) {
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
					apdat_.DrawNumImage(g, 151, list1_[1], rect[7] - 10, y + 1, 0, 4);
					g.PopMatrix();
				}
			}
			y += 15;
			// キット or 車
			if (car_ != null || kit_ != null) {
				for (int i = 0; i < data.CarData.EVOL_SPECKS.Length; i++) {
					int speck = data.CarData.EVOL_SPECKS[i];
					int speck1 = 0;
					int speck2 = 0;
					if (car_ != null) {
						speck1 = data_.Get<game.Car>().GetSpeck(speck);
						speck2 = car_.GetSpeck(speck);
					}
					else {
						game.CarKit kit = data_.Get<game.CarKit>();
						speck1 = kit.GetCar().GetSpeck(speck);
						speck2 = kit_.GetCar().GetSpeck(speck);
					}
					g.SetColor(60, 100, 200);
					g.DrawString(data.CarData.SPECKNAMES[speck], lbx, y);
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
					apdat_.DrawNumImage(g, 151, speck1, gridX, y + 1, 0, 4);
					g.PopMatrix();
					apdat_.resCom_.DrawSeb(g, gridX2, y + 5, 5, 5);
					if (!isMax) {
						g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
						// An evolved value higher than the current one uses number set 23 instead
						// of 151 to mark the rise.
						apdat_.DrawNumImage(g, (speck1 < speck2) ? 23 : 151, speck2, rect[7] - 10, y + 1, 0, 4);
						g.PopMatrix();
					}
					y += 15;
				}
			}
			// パーツ
			if (parts_ != null) {
				int gripCnt = 0;
				// Parts rows begin one blank row lower than machine rows.
				y += 15;
				data.PartsData data0 = parts_.GetData();
				for (int i = 0; i < data0.performance_.Length; i++) {
					int per = data0.performance_[i][0];
					// Performance ids 12 through 15 are grip values; only the first one found
					// makes a row, and it is drawn by DrawPartsGrip.
					bool isGrip = 12 <= per && per <= 15;
					if (isGrip) {
						if (gripCnt != 0) {
							continue;
						}
						gripCnt++;
					}
					int num = data_.Get<game.Parts>().GetPerformance(per);
					int num2 = parts_.GetPerformance(per);
					if (isGrip) {
						g.SetColor(60, 100, 200);
						g.DrawString(LT("ｸﾞﾘｯﾌﾟ"), lbx, y);
					}
					else {
						g.SetColor(60, 100, 200);
						g.DrawString(data.PartsData.PERNAMES[per], lbx, y);
					}
					if (isGrip) {
						DrawPartsGrip(g, rect[7] - 10, y - 1, data_.Get<game.Parts>(), 2, 4, 1);
					}
					else {
						g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
						apdat_.DrawNumImage(g, 151, num, gridX, y + 1, 0, 4);
						g.PopMatrix();
						apdat_.resCom_.DrawSeb(g, gridX2, y + 5, 5, 5);
						if (!isMax) {
							g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.83f, 0.83f, 0, 0));
							apdat_.DrawNumImage(g, (num < num2) ? 23 : 151, num2, rect[7] - 10, y + 1, 0, 4);
							g.PopMatrix();
						}
					}
					y += 15;
				}
			}

			y = ry + ih + 10;
			apdat_.DrawBox(g, rect[9], y, rect[7], rect[8]);
			y += 10;
			rx += 10;
			if (isMax) {
				// 進化不可、まだ出ていないパーツを先に
				int cnt = 0;
				data.ItemData[] items = null;
				if (data_.type_ == 3 || data_.type_ == 9) {
					cnt = 3;
					items = data_.Get<data.CarData>().evolItems_;
				}
				else if (data_.type_ == 1) {
					cnt = 5;
					items = data_.Get<game.Parts>().GetData().evolItems_;
				}
				data.ItemData evoItem = null;
				// The required material is found by counting items from the current grade until
				// the count passes need. Items whose state_ is neither 3 nor 0 are counted first,
				// then items with state_ 0. For example, with current 2 and need 3, the first
				// counted item gives 3 (not past need) and the second gives 4, so the second item
				// is chosen.
				int q = current;
				for (int i = 0; i < items.Length && evoItem == null; i++) {
					if (items[i].state_ != 3 && items[i].state_ != 0) {
						q = q + 1;
						if (need < q) {
							evoItem = items[i];
							break;
						}
					}
				}
				for (int i = 0; i < items.Length && evoItem == null; i++) {
					if (items[i].state_ == 0) {
						q = q + 1;
						if (need < q) {
							evoItem = items[i];
							break;
						}
					}
				}
				g.SetColor(60, 100, 200);
				// With no item found, the evolution limit message is shown.
				if (evoItem == null) {
					// 全制覇
					g.DrawString(LT("進化の上限に達しています"), 120, y + 11, 2);
				}
				else {
					g.DrawString(LT("<pic=icon,<0>><1> が必要です", evoItem.GetIcon() + "\t" + evoItem.name_), 120, y + 11, 2);
				}
			}
			else {
				g.SetColor(60, 100, 200);
				if (dataList_.Count == 0) {
					g.DrawString(LT("素材(0/0)"), rect[9] + 10, y);
				}
				else {
					// The counter shows the selected material as a 1-based position out of the
					// total.
					g.DrawString(LT("素材(<0>)", (select_ + 1) + "/" + dataList_.Count), rect[9] + 10, y);
				}
				if (select_ < dataList_.Count) {
					// 素材
					game.DataPack data0 = dataList_[select_];
					string name = data0.GetName();
					int ix = rx;
					// 車
					if (data0.type_ == 3) {
						apdat_.DrawIcon(g, ix, y - 4, data0.Get<game.Car>(), true);
					}
					// キット
					if (data0.type_ == 9) {
						apdat_.DrawIcon(g, ix, y - 4, data0.Get<game.CarKit>(), true);
					}
					// パーツ
					if (data0.type_ == 1) {
						game.Parts parts = data0.Get<game.Parts>();
						apdat_.DrawIcon(g, ix, y - 4, data0.Get<game.Parts>(), false, true, 50);
						// A parts material that is fitted to a car also shows that car's icon to
						// its left.
						game.Car equip = parts.GetEquipCar();
						if (equip != null) {
							apdat_.DrawIcon(g, ix - 22, y - 4, equip, true);
						}
					}
					ix += 22;
					g.SetColor(30, 30, 30);
					g.DrawString(name, ix, y);
					// The two arrow touches (ids 24 and 25) appear only when there is more than
					// one material. They bob up to 3 pixels as loopCounter_ steps through a
					// 20-tick cycle.
					if (dataList_.Count > 1) {
						surface.GameView.AddTouch(g, 24, rx - 15 - loopCounter_ % 20 / 5, y + 5, apdat_.resCom_.seb[5], 
							3, 26);
						surface.GameView.AddTouch(g, 25, rx2 - 8 + loopCounter_ % 20 / 5, y + 5, apdat_.resCom_.seb[5], 
							1, 27);
					}
				}
				else {
					g.SetColor(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT);
					g.DrawString(LT("必要な素材が無い"), rx, y);
				}
				y += 20;
				const float FONT_SCALE = 0.9f;
				g.SetColor(60, 100, 200);
				g.DrawString(LT("進化費用"), rect[9] + 10, y);
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(FONT_SCALE, FONT_SCALE, 0, 0));
				apdat_.resCom_.DrawSeb(g, rx, y - 2, TYPE_RESEARCH_GROUP);
				// The cost is coloured by whether CheckPoint accepts the amount next.
				int txCol = apdat_.CheckPoint(next) ? TYPE_EVOLUTION_SELECT : TYPE_DUMMY6;
				apdat_.DrawNumImage(g, txCol, next, rx + 22, y);
				g.PopMatrix();
			}
			g.PopFont();
			y = GetBoxFooterY(rect[8]);
			// The "next" command is always drawn selected and registers touch id 2.
			int[] r = DrawCommand(g, LT("次へ"), TYPE_PARTS_INFO, y, 2, true, 10, false);
			surface.GameView.AddTouch(g, 2, r[0], r[1], r[2], r[3]);
		}
	}
}
