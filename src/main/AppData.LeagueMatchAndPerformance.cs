// ****************************************************************************
// メインデータファイル
// ****************************************************************************
// AppData.cs
// *************************************************************************
using java.io;
using System;
using System.Collections.Generic;
using System.Linq;
using java.lang;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.system;
using kairo.unity.graph;
using kairo.unity.native;
using data;
using system;
using game;
using game.map;
using game.multiplay;
using java.util;

namespace main
{	
	// メインデータ
	public partial class AppData : SaveRecorder
	{
		// ブースト炎の描画
		public void DrawNitroBoost(
			Graphics g, int x, int y, int frame,
			int startAngle, int arcAngle, float scale = 1)
		{
			// Adds half a turn and wraps the result with %, so 270 becomes 90. A start angle below
			// -180 stays negative, because C# % keeps the sign of the left operand.
			startAngle = (startAngle + 180) % 360;

			// From how it is used below: index 1 picks the image, 2–3 give the texture origin, 4–5
			// the width and height, and 6–7 the draw offset.
			int[] sp = resRace_.seb[39].GetSprite(frame);
			Image img = resRace_.img[sp[1]];
			int i, a;

			// 頂点の数などを計算
			int split = (sp[5] + 5-1) / 5;
			// split cuts the sprite height into 5-pixel bands, rounding up. Each band after the
			// first adds two vertices to the first four. For example, height 12 gives split 3 and
			// 4 + 2*2 = 8 points.
			int points = 4 + (split-1) * 2;

			// Position and texture buffers are cached per frame index and allocated on first use.
			// Their length is fixed by that first call's sprite.
			if (DrawNitroBoost_points[frame] == null) {
				DrawNitroBoost_points[frame] = JTool.MakeArray<float[][]>(new int[]{points, 2});
			}
			if (DrawNitroBoost_coords[frame] == null) {
				DrawNitroBoost_coords[frame] = JTool.MakeArray<float[][]>(new int[]{points, 2});
			}
			
			// p holds the vertex positions and cp the matching texture coordinates. Every call
			// overwrites both.
			float[][] p = DrawNitroBoost_points[frame];
			float[][] cp = DrawNitroBoost_coords[frame];
			// cx stays 0, so every row spans the full sprite width, while cy walks down the
			// sprite.
			int cx = 0, cy = 0;
			
			// とりあえずポリゴンの座標を並べる
			for (i = 0; i < points/2; i++) {
				// The last row is pinned to the sprite's bottom edge, because stepping by
				// height/split can stop short. Height 11 gives split 3 and a step of 3, so the
				// rows fall at 0, 3 and 6, and the last row is forced to 11.
				if (i == points/2-1) { cy = sp[5]; }
				// Each row puts its left vertex at the even index and its right vertex at the odd
				// index, which is the layout the index list below relies on.
				p[i*2][0] = sp[6] + cx; p[i*2][1] = sp[7] + cy;
				p[i*2+1][0] = sp[6] + cx + sp[4]; p[i*2+1][1] = sp[7] + cy;
				cp[i*2][0] = sp[2] + cx; cp[i*2][1] = sp[3] + cy;
				cp[i*2+1][0] = sp[2] + cx + sp[4]; cp[i*2+1][1] = sp[3] + cy;
				a = sp[5] / split;
				cy += a;
			}
				
			// アーク状に変形させる（ほんとはサインカーブの方が良い）
			for (i = 0; i < points; i++) {
				// Each vertex is rotated about the origin. Its angle runs from startAngle to
				// startAngle + arcAngle by vertex index, so the straight strip is bent into an
				// arc.
				Matrix m = Matrix.RotateTemporary(startAngle + Graph.Easing(0, arcAngle, points, i), 0, 0);
				m.MapPoints(ref p[i][0], ref p[i][1]);
			}

			if (DrawNitroBoost_vertices[frame] == null) {
				// Flat arrays for DrawPolygons hold three floats per vertex and two per texture
				// coordinate. The third vertex float is never written and stays 0.
				DrawNitroBoost_vertices[frame] = new float[p.Length*3];
			}
			if (DrawNitroBoost_texCoords[frame] == null) {
				DrawNitroBoost_texCoords[frame] = new float[p.Length*2];
			}
			
			float[] points2 = DrawNitroBoost_vertices[frame];
			float[] cp2 = DrawNitroBoost_texCoords[frame];

			for (i = 0; i < p.Length; i++) {
				// scale applies only to positions. Texture coordinates stay in sprite pixels.
				points2[i*3] = p[i][0] * scale;
				points2[i*3+1] = p[i][1] * scale;
				cp2[i*2] = cp[i][0];
				cp2[i*2+1] = cp[i][1];
			}
			
			// The index list is built once per frame. Each band between rows r and r+1 becomes the
			// triangles (b, b+1, b+2) and (b+1, b+3, b+2). Split 3 gives 18 indices over vertices
			// 0–7.
			if (DrawNitroBoost_indicies[frame] == null) {
				List<int> ii = new List<int>();
				for (i = 0; i < split; i++) {
					int b = i*2;
					ii.Add(b);
					ii.Add(b+1);
					ii.Add(b+2);
					ii.Add(b+1);
					ii.Add(b+3);
					ii.Add(b+2);
				}
				DrawNitroBoost_indicies[frame] = ii.ToArray();
			}

			// 描画
			g.PushMatrix(Matrix.TranslateTemporary(x, y));
			// Drawing happens under the translation to (x, y) pushed just before. The pop restores
			// the caller's matrix.
			g.DrawPolygons(img, points2, cp2, null, DrawNitroBoost_indicies[frame]);
			g.PopMatrix();
		}

		// 建設時間の描画
		void DrawBuildTime(Graphics g, int x, int y, long time, long max, int frame, int width = -1)
		{
			// A zero max is treated as finished: nothing is drawn, neither bar nor text.
			if (max == 0) { // 修了
				return ;
			}

			// テキスト
			string timeText = GetTimeTextUnit(ClampMin(max - time, 0), true, 2, true, ' ');

			// timeText shows max minus time, floored at zero. The font pushed here is popped at
			// the end, and every path past this point reaches that pop.
			g.PushFont(6);
			x = x;
			y = y;
			
			resGame_.DrawSeb(g, x, y, 99, frame);
			
			// 工程表
			int[] sp2 = resGame_.seb[99].GetSprite(5, 0);
			// The fill width is eased from 0 to the sprite width as time goes from 0 to max. The
			// source rectangle is cut to the same width, so the fill is cropped rather than
			// stretched.
			int w2 = (int)Graph.Easing(0, sp2[4], max, time);
			g.DrawScaledImage(resGame_.img[sp2[1]], x + sp2[6], y + sp2[7], w2, sp2[5], sp2[2], sp2[3], w2, sp2[5]);
			
			float ty = y - 3;
			// Text appears only when a positive width is given. A black copy half a pixel lower
			// sits under the white text, both centred on x.
			if (width > 0) {
				g.SetColor(0, 0, 0);
				g.DrawText(timeText, x - width/2, ty+0.5f, width);
				g.SetColor(255, 255, 255);
				g.DrawText(timeText, x - width/2, ty, width);
			}
			
			g.PopFont();
		}

		// ブースト炎の位置を取得
		public int[] GetBoostPosition(CarData car, int rot)
		{
			// Returns a reused buffer. The next call overwrites it, so callers that keep the
			// result must copy it.
			int[] b = GetBoostPosition_Result;

			Array.Copy(Car.NITROBOOST[rot], 0, b, 0, b.Length);
			
			// Directions that have their own per-car offset add it directly.
			if (rot < car.boostOffset_.Length) {
				b[0] += car.boostOffset_[rot][0];
				b[1] += car.boostOffset_[rot][1];
			}
			else {
				// Other directions reuse a stored offset with x negated. For example, rot 5 gives
				// (6-5+8)%8%4 = 1, rot 6 gives 0 and rot 7 gives 3.
				int boostRot = ((6-rot+8) % 8 % 4);
				b[0] -= car.boostOffset_[boostRot][0];
				b[1] += car.boostOffset_[boostRot][1];
			}

			return b;
		}

		// メカニックの部下を取得
		public List<Character> GetMechanics(int groupId = -1)
		{
			// Keeps non-null characters in state InTeam, with team id 0 and the Mechanic flag, in
			// characters_ order. A groupId of -1 accepts any group.
			List<Character> a = new List<Character>();
			
			for (int i = 0; i < characters_.Length; i++) {
				var ch = characters_[i];
				if (ch != null && ch.state_ == Character.State.InTeam && ch.GetTeamId() == 0) {
					if (groupId != -1 && ch.GetGroup() != groupId) { continue; }
					
					if (ch.Check(CharacterData.Flag.Mechanic)) {
						a.Add(ch);
					}
				}
			}
			
			return a;
		}

		// スタッフを取得
		public List<Character> GetStaffs(int groupId = -1)
		{
			// Unlike GetMechanics, this takes every member of each matching group with no state or
			// flag checks. A groupId of -1 includes every group.
			List<Character> a = new List<Character>();
			
			foreach (var group in groups_) {
				if (groupId != -1 && group.id_ != groupId) { continue; }
				
				foreach (var ch in group.GetMembers()) {
					a.Add(ch);
				}
			}
			
			return a;
		}

		// エネルギーゲージの描画
		public void DrawEnergyGauge(Graphics g, int x, int y, int value, int max, float scale = 0.5f)
		{
			// Scaling is about the origin. x and y go by ref into BeginLocalCoordination, and End
			// and PopMatrix at the bottom undo the two calls in reverse order.
			g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));
			g.BeginLocalCoordination(ref x, ref y);
			
			resCom_.DrawSeb(g, x, y, 130, 0);
			// At or above max, the full fill frame is drawn. At zero or below, only the base frame
			// is drawn.
			if (value >= max) {
				resCom_.DrawSeb(g, x, y, 130, 1);
			}
			// A partial value draws an arc of the fill sprite. The sweep is the value eased into
			// 0..94 and drawn negative from 137; half full gives about -47.
			if (0 < value && value < max) {
				int a = Graph.Easing(0, 94, max, value);
				var sp = resCom_.seb[130].GetSprite(1);
				g.DrawImageArc(resCom_.img[sp[1]], x + sp[6], y + sp[7], sp[2], sp[3], sp[4], sp[5], 137, -a);
			}

			g.EndLocalCoordination();
			g.PopMatrix();
		}

		// 操作ガイドの描画
		public void DrawTouchGuide(Graphics g, int x, int y, int dir)
		{
			// (frame / 10) % 2 toggles between 0 and 1 every ten frames, so the guide steps back
			// one DIRECT1 offset against dir and then returns.
			int frame = IApplication.GetCurrentApp().GetTotalFrames();
			x -= DIRECT1[dir][0] * ((frame / 10) % 2);
			y -= DIRECT1[dir][1] * ((frame / 10) % 2);
			resCom_.DrawSeb(g, x, y, 113, dir);
			// Records the frame on which the guide was last drawn.
			showTouchGuideFrames_ = IApplication.GetCurrentApp().GetTotalFrames();
		}

		// レース場
		public int[] GetNormalEntries()
		{
			// Scans from the end of entryData_, so ids come out in descending slot order. Only
			// non-null entries with state 1 and type 0 are kept.
			var a = new Vector();
			
			for (int i = entryData_.Length-1; i >= 0; i--) {
				var entry = entryData_[i];
				if (entry != null && entry.state_ == 1 && entry.type_ == 0) {
					a.AddElement(new JInteger(entry.id_));
				}
			}
			
			return Util.IntegerVectorToIntAry(a);
		}

		// スペシャルレース
		public int[] GetSpecialEntries()
		{
			var a = new Vector();
			
			// Type 3 and 5 entries are listed, whatever their state_, while the time since
			// appearBeginTime_ is still under appearTimeLength_.
			if (Check(FLAG_SPECIAL_RACE)) {
				for (int i = entryData_.Length-1; i >= 0; i--) {
					var entry = entryData_[i];
					if (entry == null) { continue; }
					
					if (entry.type_ == 3 || entry.type_ == 5) {
						if ((GetTimeMillis() - entry.appearBeginTime_) < entry.appearTimeLength_) {
							a.AddElement(new JInteger(entry.id_));
						}
					}
				}
			}
			
			return Util.IntegerVectorToIntAry(a);
		}

		// グランプリ
		public int[] GetGrandPrixEntries()
		{
			var a = new Vector();

				// Flag 1 gates the whole list. Kept entries are non-null, have state 1 and have
				// type 1 or 7.
				if (Check(1)) {
					for (int i = entryData_.Length-1; i >= 0; i--) {
						var entry = entryData_[i];
						if (entry != null && entry.state_ == 1) {
							if (entry.type_ == 1 || entry.type_ == 7) {
								a.AddElement(new JInteger(entry.id_));
							}
						}
					}
				}
			
			return Util.IntegerVectorToIntAry(a);
		}

		// マッチレース＆王座
		public int[] GetMatchEntries()
		{
			var a = new Vector();
			
			// Rival entries need type 6 and state 1, scanned from the end of entryData_.
			if (Check(FLAG_RIVAL)) {
				for (int i = entryData_.Length-1; i >= 0; i--) {
					var entry = entryData_[i];
					if (entry != null && entry.type_ == 6 && entry.state_ == 1) {
						a.Add(new JInteger(entry.id_));
					}
				}
			}
			
			// An id of -1 is appended after the rival ids, so callers must never use every
			// returned id as an array index.
			if (Check(FLAG_MATCHRACE)) {
				a.Add(new JInteger(-1));
			}
			
			return Util.IntegerVectorToIntAry(a);
		}

		// コースレベルの星を描画
		public void DrawCourseLevelStar(Graphics g, int x, int y, EntryData entry, int anchor = 0)
		{
			g.BeginLocalCoordination(ref x, ref y);

			int x_ = x;
			// The row has four 17-pixel slots. Anchor bit 2 centres the row on x, and bit 4
			// right-aligns it.
			int w = 17*4;

			if (BitUtil.Check(anchor, 2)) { x_ -= w/2; }
			else if (BitUtil.Check(anchor, 4)) { x_ -= w; }

			// Each slot covers two levels: frame 2 is full and frame 1 is half. Level 3 gives
			// full, half, empty, empty; level 4 gives full, full, empty, empty.
			for (int i = 0; i < 4; i++) {
				int idx = 0;
				if (i*2 == entry.level_-1) {
					idx = 1;
				}
				else if (i*2 < entry.level_-1) {
					idx = 2;
				}
				// Frame 0 is always drawn first as the backing, with the chosen frame over it.
				resGame_.DrawSeb(g, x_, y - 1, 22, 0);
				resGame_.DrawSeb(g, x_, y - 1, 22, idx);
				x_ += 17;
			}

			g.EndLocalCoordination();
		}

		// ライセンスの更新＆有効化
		public void UpdateLicense()
		{
			// Only state-0 licenses are tested. Once the term is met, a license moves to state 1
			// and is flagged new, so later calls skip it. The first unlock ever runs the event,
			// and later ones only queue a popup naming the license.
			foreach (LicenseData license in licenseData_) {
				if (license == null) { continue; }
				if (license.state_ == 0) {
					if (license.CheckAchievementTerm()) { // 受験条件を満たした
						license.ChangeState(1);
						license.new_ = true;
						// ライセンス解放イベントをチェック（　<0>　が受験可能です　）
						if (!CheckAlreadyEvent(EVENT_APPEAR_LICENSE)) {
							ExecEvent(EVENT_APPEAR_LICENSE, license.name_);
						}
						else {
							AddPopupScriptBuffer(null, 0, Language.LT("<co=60,100,200><0></co>が受験可能です", license.name_), null, -1, 44);
						}
					}
				}
			}
		}

		// ラボの研究効果の更新
		public void UpdateLaboEffect()
		{
			// Without mapFactory_, the stored effect values keep their previous contents.
			if (mapFactory_ == null) { return; }

			// ラボと効果値を対応させる
			int[][] laboToValue = {
				new int[] {234, 67}, // ロード
				new int[] {235, 68}, // コースサイズ
				new int[] {236, 69} // タイム
			};

			// Each pair maps a building model id to the save slot that receives its combined
			// value.
			foreach (int[] lt in laboToValue) {
				int type = lt[0];
				int dest = lt[1];
				// 全てのラボの効果値を計算してソートする（降順）
				int[] sp = new int[mapFactory_.modelBuildings_[type].Count];
				for (int i = 0; i < sp.Length; i++) {
					Building building = mapFactory_.modelBuildings_[type][i];
					if (building.IsPowerUpLabo() && building.isToggle_) {
						sp[i] = mapFactory_.modelBuildings_[type][i].GetValue(true);
					}
				}

				// A descending sort puts the strongest lab first, so it gets full weight.
				ArrayUtil.Sort(sp, delegate(int a, int b) {
					return (b - a);
				});

				// ラボの効果値をビット単位で減んしながら合成する。
				int bit = 100;
				// Weights halve with integer division: 100, 50, 25, 12, 6, 3, 1 and then 0, so
				// from the eighth lab on nothing counts. Values 40, 30 and 10 give 40 + 15 + 2 =
				// 57.
				save_.ints[dest] = 0;
				for (int i = 0; i < sp.Length; i++) {
					save_.ints[dest] += (sp[i] * bit) / 100;
					bit /= 2;
				}
			}
		}

		// グラデーション矩形
		public static void FillRect(Graphics g, int x, int y, int w, int h, int[] startColor, int[] endColor, int step)
		{
			// サイズが不正なら描画しない
			if (w <= 0 || h <= 0) { return;}

			// 色情報が不正なら描画しない
			if (startColor == null || endColor == null) { return;}

			//弱い端末であれば、左右色で単色塗りに
			if (KairoPlugin.IsWeakDrawDevice()){
				// On weak devices, the rectangle is filled in the end colour alone.
				g.SetColor(endColor[0], endColor[1], endColor[2]);
				g.FillRect(x, y, w, h);
				return;
			}

			if (step <= 0) { step = 1;}

			int r = 0, gb = 0, b = 0;

			// Bands of step rows blend by the percentage of i over h. The end colour is approached
			// but not reached: with h 100, step 10, a start of 0 and an end of 200, the last band
			// is 180.
			for (int i = 0; i + step <= h; i += step) {
				int p = i * 100 / h;
				r =  startColor[0] + (((endColor[0] - startColor[0]) * p) / 100);
				gb = startColor[1] + (((endColor[1] - startColor[1]) * p) / 100);
				b =  startColor[2] + (((endColor[2] - startColor[2]) * p) / 100);

				g.SetColor(r, gb, b);
				g.FillRect(x, y + i, w, step);
			}

			// Leftover rows fewer than step take the last band's colour.
			if (h % step != 0) {
				g.SetColor(r, gb, b);
				g.FillRect(x, y + h - (h % step), w, h % step);
			}

		}

		// カレンダーボーナスのチェック
		public bool CheckCalendarBonus(int bonusId)
		{
			// Each bonus id is one bit of calendarBonus_. 1 << bonusId is an int shift, so C#
			// masks the count to its low five bits.
			return BitUtil.Check(calendarBonus_, 1 << bonusId);
		}

		// カレンダーボーナスの設定
		public void SetCalendarBonus(int bonusId, bool enable)
		{
			if (enable) {
				calendarBonus_ = BitUtil.On(calendarBonus_, 1 << bonusId);
			}
			else {
				calendarBonus_ = BitUtil.Off(calendarBonus_, 1 << bonusId);
			}
		}

		// 天候の描画
		public void DrawWeather(Graphics g, int x, int y, int width, int height, int weather, int frame)
		{
			// Weather 1 tiles the sprite, shifted left by 0, 50 or 100 pixels in turn every two
			// frames, and then darkens the area with a translucent black fill.
			if (weather == 1) {
				int[] sp = resRace_.seb[47].GetSprite(0);
				int cx = x - ((frame / 2) % 3) * 50;
				for (float _x = cx; _x < x+width; _x += sp[4]+0.25f) {
					for (float _y = y; _y < y+height; _y += sp[5]+0.25f) {
						g.DrawImage(resRace_.img[sp[1]], _x, _y, sp[2], sp[3], sp[4], sp[5]);
					}
				}
				g.SetColor(0, 0, 0, 64);
				g.FillRect(x, y, width, height);
			}
			else if (weather == 2) {
				// The half-size tiles scroll left 8 pixels a frame and down 8*200/150 (about 10.7)
				// a frame, both wrapped to one tile. Starting a tile above y covers the top edge,
				// and a translucent white fill follows.
				for (int l = 0; l < 1; l++) {
					int[] sp = resRace_.seb[50].GetSprite(l);
					int a = (l == 0 ? 8 : 12);
					int cx = x - ((frame * a) % (sp[4]/2));
					int cy = y + ((frame * a * 200) / 150 % (sp[5]/2)) - sp[5]/2;
					for (int _x = cx; _x < x+width; _x += sp[4]/2) {
						for (int _y = cy; _y < y+height; _y += sp[5]/2) {
							g.DrawScaledImage(resRace_.img[sp[1]], _x, _y, sp[4]/2, sp[5]/2, sp[2], sp[3], sp[4], sp[5]);
						}
					}
				}
				g.SetColor(255, 255, 255, 64);
				g.FillRect(x, y, width, height);
			}
		}

		// リーグポイント
		public int GetLeaguePoint()
		{
			// Save slot 82 holds the league points, which UpdateMatchLog also adds to.
			return save_.ints[82];
		}

		// リーグチーム同面前の有利不利
		public int GetLeagueRate(OnlineTeam team)
		{
			// With 500 own points, an opponent at 450 gives 0, one at 600 gives 2, and one at 550
			// gives 1.
			int point = GetLeaguePoint();
			if (team.leaguePoint_ <= point-50) {
				return 0;
			}
			if (team.leaguePoint_ >= point+100) {
				return 2;
			}
			return 1;
		}

		// 結果ポイントを得る
		public int[] GetLeagueResultScores(OnlineTeam team, bool win)
		{
			// Returns a reused buffer. Slot 0 is the own change, using save slot 80 as the count.
			// Slot 1 is the opponent's change, with the count fixed at 99 and the win flag
			// inverted.
			int[] sp = GetArenaScores_Result;
			sp[0] = GetLeagueResultScore(GetLeaguePoint(), save_.ints[80], team.leaguePoint_, win);
			sp[1] = GetLeagueResultScore(team.leaguePoint_, 99, GetLeaguePoint(), !win);
			return sp;
		}

		// 結果ポイントを得る
		public int GetLeagueResultScore(int point, int count, int targetPoint, bool win)
		{
			// Negative points are treated as zero.
			if (point < 0) { point = 0; }
			if (targetPoint < 0) { targetPoint = 0; }
			int per = 25; // リーグポイントによる結果ポイントの変動幅 
			// dist is 25*4/10 = 10, positive for a win and negative for a loss.
			int dist = (per * 4 / 10) * (win ? 1 : -1);
			// res is (targetPoint - point ± 10) / 25, truncated toward zero. A win at 1000 against
			// 1200 gives (200 + 10) / 25 = 8.
			int p = point + (targetPoint-point + dist) / per;
			int res = p - point;
			// res2 caps the size of the change and comes from Graph.Easing between 99 and 31, with
			// count as the position.
			int res2 = Graph.Easing(99, 31, 25, count, -80);
			if (win) {
				// A win yields 1 to res2 points and never lifts the total past 5000.
				res = Clamp(res, 1, res2);
				if (point + res > 5000) {
					res = ClampMin(5000 - point, 0);
				}
			}
			else {
				// A loss costs 1 to res2 points and never takes the total below zero. At 3 points,
				// -5 becomes -3.
				res = Clamp(res, -res2, -1);
				res = ClampMin(res, -point);
				if (point + res < 0) {
					res = ClampMax(-point, 0);
				}
			}
			return res;
		}
		
		// リーグ賞金を得る
		public int GetLeagueResultPrize(int point, int targetPoint, int roadType, int weather, int temper, int timezone)
		{
			// Above 30, the excess is halved: a target of 800 gives 45, which becomes 37. Road
			// type 1 then adds 10% and road type 3 adds 20%. Timezone 3 adds 20% more, each step
			// truncating, so 37 goes to 40 and then to 48.
			int res = 5 + targetPoint / 20;  // 目安{5,5,5,5,5,5,5,5,5,5,6,7,8,9,10,11,13,14,15,16,17,18,19,20,21,22,24,25,26,27}
			if (res > 30) {
				res = 30 + ((res - 30) / 2);
			}
			if (roadType == 1) { // ラリー
				res = res * 110 / 100;
			}
			if (roadType == 3) { // ドリフト
				res = res * 120 / 100;
			}
			if (timezone == 3) { // ナイト
				res = res * 120 / 100;
			}
			
			if (res < 0) { res = 1; }
			return res;
		}

		// 永続マッチ対決の結果
		public void AddMatchOffenceLog(TeamData team, Car car, Character driver)
		{
			// Builds a log of this save's attack on another team and stores it in matchLog_[1],
			// with both sides' info snapshot at this moment.
			OnlineTeam onlineTeam = team.onlineTeam_;

			// 攻撃ログ
			BattleLog log = new BattleLog(BattleLog.LogType.Offence);

			log.vsFriendid_ = team.GetFriendId();

			log.myInfo_ = BattleLog.MakeInfo(teamData_[0], GetLeaguePoint(), owner_, car, driver, GetSimulatorPowers());
			log.vsInfo_ = BattleLog.MakeInfo(team, onlineTeam.leaguePoint_, onlineTeam.owner_, onlineTeam.car_, onlineTeam.driver_, onlineTeam.simulator_);

			log.timestamp_ = ClockTime.GetTime();
			// 自分のデータ
			ByteArrayOutputStream stream = new ByteArrayOutputStream();
			owner_.SerializeUpload(stream);
			car.SerializeUpload(stream);
			driver.SerializeUpload(stream);
			
			log.data_ = stream.ToByteArray();
			stream.Close();

			// Scores are computed with win set to false and stored together with result 0.
			int[] sp = GetLeagueResultScores(onlineTeam, false);
			log.result_ = 0;
			log.myScore_ = sp[0];
			log.vsScore_ = sp[1];

			//キーとなる乱数の重複チェック 
			do{
				// Keys are drawn until none of the stored offence logs against the same friend id
				// uses it. With at most 30 logs kept, a free key turns up quickly.
				log.key_ = Util.Random(100000);
				bool dobule = false;
				foreach (BattleLog _log in matchLog_[1]) {
					if ((_log.vsFriendid_ == log.vsFriendid_) && (_log.key_ == log.key_)) {
						dobule = true;
					}
				}
				if (!dobule) {
					break;
				}
			}while(true);
			
			log.UnpackInfo();

			matchLog_[1].Add(log);

			// ログは30まで
			while (30 < matchLog_[1].Count) {
				// Drops the oldest logs from the front, keeping the newest 30.
				matchLog_[1].RemoveAt(0);
			}
		}

		// リベンジチェック
		public void UpdateMatchLog()
		{
			// Each undecided incoming log whose revenge time has run out is settled once.
			// decision_ stops a repeat, and myScore_ is added to the league points in slot 82.
			foreach (BattleLog log in matchLog_[0]) {
				if (log.decision_) {} else {
					if (log.GetRevangeRemainTime() <= 0) {
						log.decision_ = true;
						log.isRevenge_ = true;
						log.revengeScore_ = log.myScore_;
						save_.ints[82] += log.revengeScore_;
					}
				}
			}
		}

		// 送信フラグ
		public bool IsSendMatch()
		{
			// Reports true under the same three conditions that SendMatch acts on: an unsent
			// offence score, an unsent score of a decided incoming log, or an unsent log body.
			foreach (BattleLog log in matchLog_[1]) {
				if (log.sendScore_) {} else {
					return true;
				}
			}
			foreach (BattleLog log in matchLog_[0]) {
				if (log.sendScore_ || !log.decision_) {} else {
					return true;
				}
			}
			foreach (BattleLog log in matchLog_[1]) {
				if (log.sendLog_) {} else {
					return true;
				}
			}
			return false;
		}

		// FRIENDにスコアを送信
		public void SendMatch()
		{
			var service = KairoService.GetInstance();

			// 得失点をFRIENDとlog_の相手に送る

			var scoreSum = new Dictionary<int,int>();

			// Score changes are summed per friend id, including this player's own id.
			int myFriendId = service.GetFriendIdInt();

			// Each unsent offence adds the own score to this player and the opponent's score to
			// that friend. A vsFriendid_ of -1 gets no entry.
			foreach (BattleLog log in matchLog_[1]) {
				if (log.sendScore_) {} else {
					if (scoreSum.ContainsKey(myFriendId)) {
						 scoreSum[myFriendId] += log.myScore_;
					}
					else {
						 scoreSum[myFriendId] = log.myScore_;
					}

					if (log.vsFriendid_ != -1) {
						if (scoreSum.ContainsKey(log.vsFriendid_)) {
							 scoreSum[log.vsFriendid_] += log.vsScore_;
						}
						else {
							 scoreSum[log.vsFriendid_] = log.vsScore_;
						}
					}
				}
			}
			// Decided incoming logs swap myScore_ for revengeScore_. For logs settled by
			// UpdateMatchLog the two are equal, so the net change is zero.
			foreach (BattleLog log in matchLog_[0]) {
				if (log.sendScore_ || !log.decision_) {} else {
					int i = 0;
					scoreSum.TryGetValue(myFriendId, out i);
					scoreSum[myFriendId] = i - log.myScore_ + log.revengeScore_;
				}
			}

			// Zero totals are skipped. Each record carries text such as "v0+12" or "v0-5", and
			// negative totals also halve money and grain.
			if (scoreSum.Count > 0) {
				List<GameDataRecord> records = new List<GameDataRecord>();
				foreach (var pair in scoreSum) {
					if (pair.Value == 0) {continue;}

					var record = new GameDataRecord(pair.Key, 0, false);
					record.Add("v0", "v0" + (pair.Value >= 0 ? "+" : "")+ pair.Value);
					if (pair.Value < 0) {
						record.Add("money", "money / 2");
						record.Add("grain", "grain / 2");
					}

					records.Add(record);
				}
				// The flags are set only after ConnectGameData returns, so if it throws they stay
				// false and the next call resends.
				service.ConnectGameData(records.ToArray());
				
				foreach (BattleLog log in matchLog_[1]) {
					if (log.sendScore_) {} else {
						log.sendScore_ = true;
					}
				}
				foreach (BattleLog log in matchLog_[0]) {
					if (log.sendScore_ || !log.decision_) {} else {
						log.sendScore_ = true;
					}
				}
				// Saving persists the sent flags.
				base.SaveGame();
			}

			// Unsent log bodies are uploaded newest first. Each is flagged and saved individually,
			// so a failure partway keeps the earlier ones marked.
			List<BattleLog> sendingLogs = new List<BattleLog>();

			foreach (BattleLog log in matchLog_[1]) {
				if (!log.sendLog_) {
					sendingLogs.Add(log);
				}
			}
			for (int i = sendingLogs.Count - 1; i >= 0; i--) {
				service.ConnectArenaLogInsert(sendingLogs[i]);
				sendingLogs[i].sendLog_ = true;
				base.SaveGame();
			}
		}

		// FRIENDから対戦相手の情報をもらう
		public int UpdateServerMatchLog()
		{
			// Fetches incoming logs newer than the last stored timestamp. An empty list fetches
			// from 0.
			long lastTimestamp = 0;
			if (matchLog_[0].Count > 0) {
				lastTimestamp = matchLog_[0].Last().timestamp_;
			}
			KairoService service = KairoService.GetInstance();
			//  マッチ対決履歴を最終受信時間以降を取得
			var _matchLogs = service.ConnectArenaLogList(lastTimestamp);

			for (int i = 0; i < _matchLogs.Length; i++) {
				_matchLogs[i].UnpackInfo();
				matchLog_[0].Add(_matchLogs[i]);
			}

			while (30 < matchLog_[0].Count) {
				matchLog_[0].RemoveAt(0);
			}

			// 昇順でソートしなおす
			var arr = matchLog_[0];
			// An ascending bubble sort on timestamp keeps the newest log last, which the next
			// fetch depends on.
			for (int i = 0; i < arr.Count-1; i++) {
				for (int j = arr.Count-1; j > i; j--) {
					if (arr[j-1].timestamp_ > arr[j].timestamp_) {
						BattleLog temp = arr[j];
						arr[j] = arr[j-1];
						arr[j-1] = temp;
					}
				}
			}

			// リベンジチェック
			UpdateMatchLog();

			// The game is saved only when something arrived, and the return value is the number of
			// logs received.
			if (_matchLogs.Length > 0) {
				base.SaveGame();
			}
			
			return _matchLogs.Length;
		}

		/// <summary>
		/// Returns the newest undecided incoming log, scanning the timestamp-sorted list from the
		/// end, or null if every log is decided.
		/// </summary>
		public BattleLog GetMatchChallenger()
		{
			for (int i = matchLog_[0].Count-1; i >= 0; i--) {
				var l = matchLog_[0][i];
				if (!l.decision_) {
					return l;
				}
			}

			return null;
		}

		// セッティングボーナスを計算（％）
		public int GetSetupBonus(Car car, Character driver, int weather, int temperature, int timezone)
		{
			int t = EntryData.GetTemperaturesLevel(temperature);

			// Starts at 100 percent and adds the driver's skill for this car as a percentage of
			// it, so skill 20 gives 120. One specific car data id also gets a flat 50.
			int res = 100;
			
			res += res * driver.GetSkillValue(car.GetData()) / 100;

			// フィアットの路線変更
			if (car.GetData().id_ == 58) {
				res += 50;
			}

			return res;
		}

		// シミュ．パワーを取得
		public int GetSimulatorPower(EntryData entry, int[] simulator)
		{
			// A null simulator gives 0 power.
			if (simulator == null) { return 0; }

			int pow = 0;

			int weather = entry.GetWeather();

			// In weather 0, each stage's road share weights that stage's simulator value, and
			// non-positive shares are skipped. Simulator {40,20,0,30} with shares {50,0,0,50}
			// gives 20 + 15 = 35. Otherwise only the entry's road counts, at full strength.
			if (weather == 0) {
				CircuitData c = entry.GetCircuit();

				for (int i = 0; i < 4; i++) {
					int road = c.stageRoads_[i];
					if (road <= 0) { continue; }
					pow += simulator[i] * road / 100;
				}
			}
			else {
				pow += simulator[entry.GetRoad()];
			}
			
			return pow;
		}

		/// <summary>
		/// Road 0, 1 or 3 picks a chip model, and every building of it is combined with the same
		/// halving weights as UpdateLaboEffect, without its power-up or toggle filter. Road 2 and
		/// any other road give 0.
		/// </summary>
		public int GetSimulatorPower(int road)
		{
			ChipModel model = null;
			if (road == 0) model = chipModels_[228];
			if (road == 1) model = chipModels_[229];
			if (road == 3) model = chipModels_[230];

			if (model != null) {
				int[] sp = new int[mapFactory_.modelBuildings_[model.id_].Count];
				for (int i = 0; i < sp.Length; i++) {
					sp[i] = mapFactory_.modelBuildings_[model.id_][i].GetValue(true);
				}

				ArrayUtil.Sort(sp, delegate(int a, int b) {
					return (b - a);
				});
				
				int bit = 100;
				int pow = 0;
				for (int i = 0; i < sp.Length; i++) {
					pow += (sp[i] * bit) / 100;
					bit /= 2;
				}

				return pow;
			}

			return 0;
		}

		/// <summary>
		/// Index 2 stays 0 because GetSimulatorPower has no model for road 2.
		/// </summary>
		public int[] GetSimulatorPowers()
		{
			int[] sp = new int[4];
			sp[0] = GetSimulatorPower(0);
			sp[1] = GetSimulatorPower(1);
			sp[3] = GetSimulatorPower(3);
			return sp;
		}

		// 能力変化の最低値（最小値と最大値、テンションは0、100固定）
		public int[][] GetSetupStatusRange(Car car, Character driver, int bonus = 100, int simPower = 0)
		{
			// The car's spec 13 is added at half weight.
			int carSurge = car.GetSpeck(13);
			// The three statuses pair by position with the speed, acceleration and curve skill
			// scripts.
			int[] status = {0, 1, 2};
			int[][] temp = JTool.MakeArray<int[][]>(new int[]{status.Length, 2});
			SkillData.Script[] scripts = {
				SkillData.Script.DrvSpeed,
				SkillData.Script.DrvAccel,
				SkillData.Script.DrvCurve
			};
			for (int i = 0; i < temp.Length; i++) {
				temp[i] = new int[temp.Length];
				// With status 40 and skill 20: 30 + 6 + 20 = 56, and the excess above 50 is halved
				// to give 53. Values above 200 are halved again before half of carSurge and half
				// of simPower are added.
				int t = ClampMin(driver.GetStatus(status[i])-10, 3);
				int skill = driver.GetSkillValue(scripts[i]);
				t += t * skill / 100;
				t += skill;
				if (t > 50) {t = 50 + (t-50)/2;}
				if (t > 200) {t = 200 + (t-200)/2;}
				t += carSurge/2;

				t += simPower/2;

				// At a bonus of 100 or more, the minimum is 60% of the base and the maximum is the
				// base times the bonus. Below 100, both shrink, with the minimum at 60% of the
				// maximum. A base of 53 with bonus 120 gives 31 and 63.
				if (bonus >= 100) {
					temp[i][0] = t * 60 / 100;
					temp[i][1] = t * bonus / 100;
				}
				else {
					temp[i][1] = t * bonus / 100;
					temp[i][0] = temp[i][1] * 60 / 100;
				}

				// The minimum is kept at least 1 and the maximum at least one above it.
				temp[i][0] = ClampMin(temp[i][0], 1);
				temp[i][1] = ClampMin(temp[i][1], temp[i][0]+1);

				// Each bound is compressed to t/2 + (t - t/2)/2, roughly three quarters: 63
				// becomes 47 and 31 becomes 23.
				for (int j = 0; j < temp[i].Length; j++) {
					t = temp[i][j];
					if (t/2 < t) {
						t = t/2 + (t-t/2)/2;
					}
					if (t/1 < t) {
						t = t/1 + (t-t/1)/2;
					}
					temp[i][j] = t;
				}
	
				// Compression can make the bounds equal, so the minimum is pushed one below the
				// maximum.
				if (temp[i][0] >= temp[i][1]) {
					temp[i][0] = temp[i][1]-1;
				}
			}
			return temp;
		}

		// 消費都市変化の最低値（最小値と最大値）
		public int[] GetSetupStatusTension(int tension = 2)
		{
			// Tension 1 gives the window 0–30, 2 gives 0–95, 3 gives 30–100 and 4 gives 65–100.
			// Any other value keeps 0–100.
			int b = 0;
			int e = 100;
			
			if (tension == 1) {
				b = 0;
				e = 30;
			}
			if (tension == 2) {
				b = 0;
				e = 95;
			}
			if (tension == 3) {
				b = 30;
				e = 100;
			}
			if (tension == 4) {
				b = 65;
				e = 100;
			}

			return new int[] {b, e};
		}

		// リーグランダマッチチーム用
		public int GetPerformancePoint(EntryData entry, OnlineTeam team, int road, int weather, int temperature, int timezone)
		{
			// Uses the online team's stored carSpeck_ array instead of Car.GetSpeck. Simulator
			// power applies only when an entry is given.
			int bonus = GetSetupBonus(team.car_, team.driver_, weather, temperature, timezone);

			int pow = 0;
			if (entry != null) {
				pow = GetSimulatorPower(entry, team.simulator_);
			}

			var range = GetSetupStatusRange(team.car_, team.driver_, bonus, pow);

			int b = 0;
			int e = 100;
			if (team.driver_ != null) {
				var tension = GetSetupStatusTension(team.driver_.tension_);
				b = tension[0];
				e = tension[1];
			}

			// Specs 1–3 each gain their range value eased at the tension window's midpoint.
			// Tension 4 uses position 65 + 35/2 = 82 of 100.
			int x = team.carSpeck_[1] + Graph.Easing(range[0][0], range[0][1], 100, b+(e-b)/2);
			int y = team.carSpeck_[2] + Graph.Easing(range[1][0], range[1][1], 100, b+(e-b)/2);
			int z = team.carSpeck_[3] + Graph.Easing(range[2][0], range[2][1], 100, b+(e-b)/2);

			// Specs 2 and 3 are scaled by the road percentage at 22 + road, and spec 3 is then
			// raised by spec 18 percent. With x 100, y 80, z 60, road 90 and spec 18 of 10, the
			// result is (100 + 72 + 59) / 3 = 77.
			int real = team.carSpeck_[22 + road];
			y = y * real / 100;
			z = z * real / 100;

			z = z + (z * team.carSpeck_[18] / 100);

			return (x + y + z) / 3;
		}

		/// <summary>
		/// Raw specs 1–3 with only the road factor and the spec 18 boost, averaged, with no setup
		/// range or tension.
		/// </summary>
		public int GetPerformancePoint(Car car, int road, int weather, int temperature, int timezone)
		{
			int x = car.GetSpeck(1);
			int y = car.GetSpeck(2);
			int z = car.GetSpeck(3);

			int real = car.GetSpeck(22 + road);
			y = y * real / 100;
			z = z * real / 100;
			
			z = z + (z * car.GetSpeck(18) / 100);
			
			return (x + y + z) / 3;
		}

		/// <summary>
		/// Like the online-team version but uses Car.GetSpeck. Simulator power counts only for team
		/// id 0 with an entry, and it comes from this save's own GetSimulatorPowers.
		/// </summary>
		public int GetPerformancePoint(EntryData entry, TeamData team, Car car, Character driver, int road, int weather, int temperature, int timezone)
		{
			int bonus = GetSetupBonus(car, driver, weather, temperature, timezone);
			
			int pow = 0;
			if (team != null && entry != null && team.id_ == 0) {
				pow = GetSimulatorPower(entry, GetSimulatorPowers());
			}
			
			var range = GetSetupStatusRange(car, driver, bonus, pow);

			int b = 0;
			int e = 100;
			if (driver != null) {
				var tension = GetSetupStatusTension(driver.tension_);
				b = tension[0];
				e = tension[1];
			}

			int x = car.GetSpeck(1) + Graph.Easing(range[0][0], range[0][1], 100, b+(e-b)/2);
			int y = car.GetSpeck(2) + Graph.Easing(range[1][0], range[1][1], 100, b+(e-b)/2);
			int z = car.GetSpeck(3) + Graph.Easing(range[2][0], range[2][1], 100, b+(e-b)/2);

			int real = car.GetSpeck(22 + road);
			y = y * real / 100;
			z = z * real / 100;
			
			z = z + (z * car.GetSpeck(18) / 100);
			
			return (x + y + z) / 3;
		}
	}
}
