/*
 * Draws the reward and result dialog shared by several `SubForm` types: gifts, bribe gifts, friend
 * gifts, sponsor rewards, match spoils, rank-ups, match and rival results, and owner skills. A
 * single draw pass works in stages. It draws the window and event frame, then draws the animated
 * scene clipped to the frame, switching on `type_`. It then builds the message text and reveals it
 * through a clip that grows with `frame_`, and finally draws the frame marker. Across draws it
 * relies on the shared fields `frame_`, `frame3_`, `loopCounter_` and `qlist1_[x][3]`; this method
 * advances some of them, so each call moves the animation forward one step.
 */
using System;

using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graph;

using main;
using surface;

using game;
using game.multiplay;

using data;

using system.friend;
using system.friend.ui;


using java.util;
using java.io;


namespace form{
	public partial class SubForm : MyFormBase, java.lang.JRunnable {

		// 贈り物関連の画面
		private void TYPE_GIFT_Draw(Graphics g)
		{
			// Nothing is drawn unless this form is the top form, so the animation counters below
			// also stay frozen while another form covers it.
			if(apdat_.IsTopForm(this) == false) return;

			// ウインドウ
			string	title;
			// The title is chosen by independent `if` tests, so a `type_` none of them match
			// leaves the title empty; the owner-skill dialog shows the skill's own name instead of
			// a fixed label.
			title = string.Empty;
			if(type_ == TYPE_GIFT || type_ == TYPE_FRIEND_GIFT)       title = LT("贈り物");
			if(type_ == TYPE_WAIRO_GIFT)       title = LT("ワイロ商会");
			if(type_ == TYPE_RANKUP)           title = LT("ランクアップ!!");
			if(type_ == TYPE_MATCHRACE_RESULT) title = LT("対戦結果");
			if(type_ == TYPE_RIVALRACE_RESULT) title = LT("対戦結果");
			if(type_ == TYPE_OWNER_SKILL)      title = skill_.name_;
			if(type_ == TYPE_SPONSOR_REWARDS)  title = LT("報奨品の贈呈");
			if(type_ == TYPE_MATCH_GIFT)       title = LT("戦利品");
			apdat_.DrawWindow(g, TYPE_PARTS_INFO+80, TYPE_FAME_EXPLAIN, 0, title, 0, 0);
			apdat_.DrawBox(g, 25, TYPE_SCRAP, 212, 199);

			// 動画のイベント枠
			int	nEvent, ey;
			// The page index picks which event resource supplies the frame, anchors and emblem;
			// `eventIds_` must have an entry for `page_` and `resEvents_` for that id.
			nEvent = eventIds_[page_];
			ey = TYPE_MEMBERLIST;
			resEvents_[nEvent].seb[0].DrawFrame(g, 29, ey+2, resEvents_[nEvent].img, 0, -1);
			// イベント内画像の描画領域
			int	wx, wy, ww, wh;
			wx = 30;
			wy = ey+2+1;
			ww = TYPE_LT_003;
			wh = TYPE_COMPOSE_PARTS_SELECT;
			// イベント内画像のライン＋チーム名前
			if(type_ == TYPE_MATCHRACE_RESULT || type_ == TYPE_RIVALRACE_RESULT){
				// On result screens, two anchors are drawn at half scale at the left and right
				// corners. The user's team name then goes on the left, and the opponent's name
				// goes on the right, shifted left by the font size `fs`.
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				resEvents_[nEvent].DrawSebAnchor(g, wx-4, wy-4, 1, 0, 1);
				resEvents_[nEvent].DrawSebAnchor(g, wx+ww+4, wy-4, 1, 0, 4);
				g.PopMatrix();
				int	fs = TYPE_REPAIR_CAR;				// チーム名文字サイズ

				// ユーザーのチーム名
				g.PushFont(10);
				g.SetColor(100, 255, 255);
				main.Util.DrawTextShadow(g, apdat_.GetTeamName(), wx-4, wy+1, fs, Graphics.GetColorOfRGB(0,0,0), 2);

				// 対戦相手のチーム名
				string	name;
				name = string.Empty;
				// When there is no online team, the opponent is the local character `chara_`, so a
				// rival result needs `chara_` to be set.
				if(onlineTeam_ != null){
					name = onlineTeam_.name_;
				} else {
					name = chara_.name_;
				}
				g.SetColor(255, 100, 200);
				main.Util.DrawTextShadow(g, name, wx+ww+4-fs, wy+1, fs, Graphics.GetColorOfRGB(0,0,0), 2);
				g.PopFont();
			}
			// クリッピング
			g.SetClip(wx, wy, ww, wh);
			// 枚数毎に画像をずらして表示する
			if(type_ != TYPE_OWNER_SKILL) frame_++;
			int	num = frame_*3;
			if(num >= TYPE_EVOLUTION_GROUP) num = TYPE_EVOLUTION_GROUP;
			int	by;
			by = ey+TYPE_GROUPINFO;
			if(type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || 
			   type_ == TYPE_MATCH_GIFT ||
			   type_ == TYPE_FRIEND_GIFT){
				by = ey+TYPE_GROUPINFO;
				// アンカー
				int ax, ay;
				ax = TYPE_PARTS_INFO;
				ay = by;
				resEvents_[nEvent].DrawSeb(g, ax, ay, 1);
				// ビューイルカー
				by += 24;
				int ilx, ily;
				ilx = TYPE_MATCHRACE_LOG;
				ily = by+1;
				// 報酬枚数
				int	ei;
				ei = 1;
				// `ei` is the number of reward rows to draw: one for single gifts, or every
				// element of `ary1_` for match spoils.
				if(type_ == TYPE_MATCH_GIFT) ei = ary1_.Size();
				// フィールド貰った時
				if(data_ != null && data_.type_ == 4 && data_.Get<ItemData>().category_ == 12){
					int	mw, mh;

					ItemData idata = data_.Get<ItemData>();
					ChipModel model = apdat_.chipModels_[idata.execsScript_[0][1]];
					int[] rect = resEvents_[nEvent].seb[1].GetBoundingRect();

					g.PushClip(ax+rect[0]+3, ay+rect[1]+3, rect[2]-6, rect[3]-6);
					mw = model.GetWidthNum()-1;
					mh = model.GetHeightNum()-1;
					int	cx, cy;
					// This is an isometric placement from the model's cell counts. For a 2×1 model
					// (`mw`=1, `mh`=0), `cx` = `ax`+15−30 = `ax`−15. `cy` = `ay` − (−15/4) + 5,
					// and because C# integer division truncates −15/4 to −3, `cy` = `ay`+8.
					cx = ax - (-mw+mh)*30/2 - 30;
					cy = ay - (-mw-mh)*15/4 + 5;
					apdat_.DrawChipModel(g, model, cx, cy, false, false);
					g.PopClip();
					// With a chip model on screen, the character view moves right and down so the
					// two do not overlap.
					ilx += TYPE_ENTRY_RACE;
					ily += 12;
				}
				// 一行より多い場合はビューを右にずらす
				if(type_ == TYPE_MATCH_GIFT && ary1_.Size() >= 2){
					ilx = TYPE_OWNER_SKILL;
				}
				// ビューイルカー
				if(chara_ != null){
					// 餌を貰うライオンルカー
					if(chara_.Check(2048)){
						apdat_.DrawResident(g, ilx+10, ily, 0, loopCounter_%apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[30]);
						// 仰天吹き出し
						apdat_.DrawFukidashi(g, ilx+10, ily-31, TYPE_OFFERLIST, 0);
					// 通常ルカー
					} else {
						// A character with a talk id uses the resident sprite set; one without
						// uses the normal body sprite.
						if(chara_.talk_ != -1){
							apdat_.DrawResident(g, ilx, ily, 0, loopCounter_%apdat_.resResident_.seb[0].GetMaxFrame(), chara_);
						} else {
							apdat_.DrawChara(g, ilx, ily, 1, apdat_.GetBodyFrame(1, loopCounter_), chara_);
						}
						// 仰天吹き出し
						if(type_ == TYPE_WAIRO_GIFT){
							apdat_.DrawFukidashi(g, ilx, ily-31, 29, 0);
						} else if(type_ == TYPE_MATCH_GIFT){
							apdat_.DrawFukidashi(g, ilx, ily-31, TYPE_SALE_CAR, 0);
						} else {
							apdat_.DrawFukidashi(g, ilx, ily-31, 28, 0);
						}
					}
				}
				// Each row reads its data from `data_`, or from `ary1_` for match spoils. Every
				// row shares the same `by`. With two or more spoils, rows 0 and 1 get their own x
				// positions, and any later row stays at the default x of 110.
				for(int x = 0;x < ei;x++){
					// データパック
					DataPack	data = data_;
					// 一行目のビューイルカー
					int bx1 = 110;
					// マッチレース報酬
					if(type_ == TYPE_MATCH_GIFT){
						data = ary1_.ElementAt(x) as DataPack;
						// 一行目のビューイルカー
						if(ary1_.Size() >= 2){
							if(x == 0) bx1 = TYPE_ENTRY_LIST;
							if(x == 1) bx1 = 100;
						}
					}
					// アイコン
					if(data.type_ == DataPack.DATA_ITEM){
						// アイテムデータの場合
						ItemData idata = data.Get<ItemData>();
						int bx4 = bx1 - 8+1;
						int by4 = by - 15;
						// Category-12 items draw no icon, because the chip model above stands in
						// for it. Items 3, 4 and 5 are drawn as a pile of three icons: two offset
						// ±4.5 pixels and raised 2, and one lowered 2.
						if(idata.category_ != 12){
							if(idata.id_ == 3 || idata.id_ == 4 || idata.id_ == 5){
								apdat_.DrawIcon(g, bx4-4.5f, by4-2, idata, false);
								apdat_.DrawIcon(g, bx4+4.5f, by4-2, idata, false);
								apdat_.DrawIcon(g, bx4, by4+2, idata, false);
							} else {
								apdat_.DrawIcon(g, bx4, by4, idata, false);
							}
						}
					} else if(data.type_ == DataPack.DATA_PARTS){
						// パーツの場合
						apdat_.DrawIcon(g, bx1-8, by-16, data.Get<Parts>(), true, true, 50);
					} else if(data.type_ == DataPack.DATA_CAR_KIT){
						// キットカーの場合
						apdat_.DrawIcon(g, bx1-8, by-16, data.Get<CarKit>(), true);
					}
					// アイテム個数
					if(data.opt_ != null && 0 < data.opt_.Length && data.opt_[0] > 1){
						bool draw_number = true;
						string	number_xt = "<";
						if(data.type_ == DataPack.DATA_ITEM){
							ItemData idata = data.Get<ItemData>();
							if(idata.id_ == 0) draw_number = false;
							if(idata.id_ == 3 || idata.id_ == 4 || idata.id_ == 5) draw_number = false;
							if(idata.id_ == 1 || idata.id_ == 2) number_xt = string.Empty;
						}
						if(draw_number){
							apdat_.DrawNumImage(g, 24, number_xt, data.opt_[0], string.Empty, bx1-8+8, by-15-3, 0f, TYPE_DUMMY1);
						}
					}
				}
				// Each friend's owner sprite is placed alternately left (even index) and right
				// (odd index) of centre, moving 17 pixels further out per pair. From the seventh
				// friend on, a second row 7 pixels lower starts with a `TYPE_MEMBER_MENU` offset.
				// For example, x=2 sits at centre − (`TYPE_EMPROY_GROUP`+17).
				if(type_ == TYPE_FRIEND_GIFT){
					// フレンドを紹介する場合
					MyFriend mf = MyFriend.GetInstance();
					game.friend.GameFriendManager gfm = game.friend.GameFriendManager.GetInstance();
					for(int x = 0;x < mf.friendList_.Size();x++){
						Friend friend = mf.friendList_.ElementAt(x) as Friend;
						// The friend id is read with `int.Parse`, which throws a `FormatException`
						// if the stored id is not numeric.
						game.friend.GameFriend gameFriend = gfm.Get(int.Parse(friend.friendId_.Get()));
						int bx2 = TYPE_PARTS_INFO;
						by = wy+wh - 8;
						if(x >= 6){
							if(x%2 == 0){
								bx2 -= TYPE_MEMBER_MENU + 17*((x-6)/2);
							} else {
								bx2 += TYPE_MEMBER_MENU + 17*((x-6)/2);
							}
							by += 7;
						} else {
							if(x%2 == 0){
								bx2 -= TYPE_EMPROY_GROUP + 17*(x/2);
							} else {
								bx2 += TYPE_EMPROY_GROUP + 17*(x/2);
							}
						}
						apdat_.DrawOwner(g, bx2, by, 28, apdat_.GetBodyFrame(28, loopCounter_), gameFriend.owner_);
					}
				}
			} else if(type_ == TYPE_SPONSOR_REWARDS){
				// 身体
				by = ey+TYPE_DUMMY5;
				int ox;
				ox = TYPE_MATCHRACE_REVANGE;
				if(chara_ != null){
					int cx, cy;
					cx = ox+15;
					cy = by+1;
					apdat_.DrawResident(g, cx, cy, 0, loopCounter_%apdat_.resResident_.seb[0].GetMaxFrame(), chara_);
					apdat_.DrawFukidashi(g, cx, by-30, 28, 0);
				}
				apdat_.DrawOwner(g, ox-TYPE_TUNE_PARTS, by+1, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
				apdat_.resGame_.DrawSeb(g, ox-TYPE_OFFER, by+1, TYPE_LOGIN_NEWS, loopCounter_/4%2);
				// The sponsor reward icon sits just left of the owner, and the item, parts and kit
				// icons each use their own small offsets.
				if(data_.type_ == DataPack.DATA_ITEM){
					apdat_.DrawIcon(g, ox-8-9, by-15, data_.Get<ItemData>(), false);
				} else if(data_.type_ == DataPack.DATA_PARTS){
					apdat_.DrawIcon(g, ox-8-10, by-16, data_.Get<Parts>(), true, true, 50);
				} else if(data_.type_ == DataPack.DATA_CAR_KIT){
					apdat_.DrawIcon(g, ox-8-10, by-16, data_.Get<CarKit>(), true);
				}
				// アイテム個数
				if(data_.opt_ != null && 0 < data_.opt_.Length && data_.opt_[0] > 1){
					bool draw_number = true;
					// Unlike the gift rows, this path hides the count only for item 0, so piled
					// items still get a badge here.
					if(data_.type_ == DataPack.DATA_ITEM && data_.Get<ItemData>().id_ == 0) draw_number = false;
					if(draw_number){
						apdat_.DrawNumImage(g, 24, "<", data_.opt_[0], string.Empty, ox-8-9+7, by-15-3, 0f, TYPE_DUMMY1);
					}
				}
			} else if(type_ == TYPE_RANKUP){
				by += 25 + 5;
				int	ox;
				ox = TYPE_PARTS_INFO;
				apdat_.resGame_.DrawSeb(g, ox-80, by+2-12, TYPE_LOGIN_NEWS, loopCounter_/4%2);
				// In mode 0, the rank-up reward characters are placed alternately left and right
				// of the owner 25 pixels apart. For example, x=0 → `ox`−25, x=1 → `ox`+25, x=2 →
				// `ox`−50. Any other mode shows the money reward given by the president character.
				if(mode_ == 0){
					// ランクアップ報酬チーム員
					for(int x = 0;x < list1_.Length;x++){
						int bx1, ccr;
						bx1 = ox;
						if(x%2 == 0){
							bx1 -= 25 * (x/2+1);
						} else {
							bx1 += 25 * (x/2+1);
						}
						Character	ch = apdat_.characters_[list1_[x]];
						ccr = 3;
						// Characters flagged 8 use body set 10 instead of 3.
						if(ch.Check(8)) ccr = 10;
						apdat_.DrawChara(g, bx1, by+2-2, ccr, apdat_.GetBodyFrame(ccr, loopCounter_), ch, 0, -1);
					}
					apdat_.DrawOwner(g, ox, by+2, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
					apdat_.DrawFukidashi(g, ox, by-32, 0, loopCounter_);
				} else {
					// マネー報酬国家
					int	cy;
					cy = by+2;
					apdat_.DrawOwner(g, ox-30, cy, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
					apdat_.DrawResident(g, ox+30, cy, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[apdat_.charaNationalPresident_]);
					apdat_.DrawFukidashi(g, ox+30, cy-31, 28, 0);
					ItemData idata = apdat_.itemData_[3];
					apdat_.DrawIcon(g, ox-8-4.5f, by-10-2, idata, false);
					apdat_.DrawIcon(g, ox-8+4.5f, by-10-2, idata, false);
					apdat_.DrawIcon(g, ox-8, by-10+2, idata, false);
				}
			} else if(type_ == TYPE_MATCHRACE_RESULT ||
					  type_ == TYPE_RIVALRACE_RESULT){
				by = ey+TYPE_COMPOSE_EXECUTE;
				int	mx;
				mx = 0;
				// ルカー
				for(int x = 0;x < 2;x++){
					int c, cx;
					// Side 0 is the user at centre − `TYPE_OFFER`, and side 1 is the opponent at
					// centre + `TYPE_OFFER`. `value1_` is 0 on a loss and nonzero on a win, and it
					// swaps the 29/28 poses between the two owners.
					cx = TYPE_PARTS_INFO+TYPE_OFFER*(x == 0 ? -1: 1);
					// An offline opponent is `chara_`, posed with set 3 on a loss and set 4 on a
					// win. For an online opponent, `onlineTeam_` must be set when x is 1.
					if(onlineTeam_ == null && x == 1){
						c = (value1_ == 0) ? 3: 4;
						apdat_.DrawChara(g, cx, by, c, apdat_.GetBodyFrame(c, loopCounter_), chara_, 0, -1);
					} else {
						Owner	owner = x == 0 ? apdat_.owner_: onlineTeam_.owner_;
						if(x == 0){
							c = (value1_ == 0) ? 29: 28;
						} else {
							c = (value1_ == 0) ? 28: 29;
						}
						apdat_.DrawOwner(g, cx, by, c, apdat_.GetBodyFrame(c, loopCounter_), owner);
					}
					if(x == 0){
						// `mx` keeps the user's x so the result bubble can be placed over the user
						// after the loop.
						mx = cx;
					}
				}
				// 吹き出し
				if(value1_ == 0){
					apdat_.DrawFukidashi(g, mx, by-30, TYPE_LEVELUP, loopCounter_);
				} else {
					apdat_.DrawFukidashi(g, mx, by-TYPE_TUNE_PARTS, 0, loopCounter_);
				}
				// エンブレム
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f));
				// The emblem frame is `value1_` itself, so there is one frame for a loss and
				// another for a win.
				resEvents_[nEvent].DrawSeb(g, wx+ww/2, wy+TYPE_RESEARCH_GROUP, 2, value1_);
				g.PopMatrix();
			} else if(type_ == TYPE_OWNER_SKILL){
				by = ey+TYPE_COMPOSE_EXECUTE;
				// This walks `qlist1_` backwards so lower-index entries are drawn last, on top.
				// Each row is used as: [0] character index, [1] horizontal slot, [2] row, [3]
				// per-entry counter advanced every draw, [5] after-state flag, [6] effect frame,
				// and [7] bubble flag.
				for(int x = qlist1_.Length-1;x >= 0;x--){
					int	icx = qlist1_[x][1];
					int	icy = qlist1_[x][2];
					// 座標
					int bx2 = TYPE_PARTS_INFO+22*icx;
					int iy = by-8-icy*5;
					// Row-1 entries are pulled 11 pixels toward the centre, and each row is raised
					// 5 pixels. The easing then offsets `iy` by horizontal distance from the
					// centre minus 20.
					if(icy == 1){
						if(bx2 < TYPE_PARTS_INFO){
							bx2 += 11;
						} else {
							bx2 -= 11;
						}
					}
					int	zz;
					zz = System.Math.Abs(TYPE_PARTS_INFO-bx2)-20;
					iy += Graph.Easing(0, 8, 60, zz, -80);
					// 枚数
					Character	ch = apdat_.characters_[qlist1_[x][0]];
					int		id = 0;
					if(ch.Check(4)){		// 置き換え
						if(bx2 < TYPE_PARTS_INFO){
							id = TYPE_GETITEM;
						} else {
							id = 1;
						}
					} else {
						if(bx2 < TYPE_PARTS_INFO){
							id = 7;
						} else {
							id = 9;
						}
					}
					// BEFOREかAFTERか
					if(qlist1_[x][5] == 1){
						if(ch.Check(4)){
							id = 3;
						} else {
							id = 10;
						}
					}
					int	fm;
					fm = apdat_.GetBodyFrame(id, (int)qlist1_[x][3]);
					// In mode 1 with skill 6, this overrides pose set and frame. The frame
					// alternates every 8 counts between 2 and 3 on the left side, or between 4 and
					// 5 on the right side.
					if(mode_ == 1 && skill_.id_ == 6){
						id = 14;
						if(bx2 < TYPE_PARTS_INFO){
							fm = (2 + (int)qlist1_[x][3]/8%2);
						} else {
							fm = (4 + (int)qlist1_[x][3]/8%2);
						}
					}
					apdat_.DrawChara(g, bx2, iy, id, fm, ch, 0, -1);
					// The effect sprite 108 plays once per entry, for as long as its frame [6] is
					// below that sprite's frame count.
					if(qlist1_[x][5] == 1 && qlist1_[x][6] < apdat_.resGame_.seb[108].GetMaxFrame()){
						apdat_.resGame_.DrawSeb(g, bx2, iy, 108, qlist1_[x][6]);
					}
					if(qlist1_[x][5] == 1){
						if(skill_.id_ == 3 && qlist1_[x][7] == 1){
							apdat_.DrawFukidashi(g, bx2, iy-30, TYPE_EMPROY_GROUP, qlist1_[x][6]);
						}
						if(skill_.id_ == 4 && qlist1_[x][7] == 1){
							apdat_.DrawFukidashi(g, bx2, iy-30, TYPE_EVOLUTION_GROUP, qlist1_[x][6]);
						}
					}
					qlist1_[x][3]++;
				}
				// オーナー
				int wera, wsio;
				wera = 0;
				wsio = TYPE_GARAGE;
				// The owner pose follows `frame_`: 0 before 10, 1 from 10 to 14, 2 from 15 to 24,
				// and back to 0 afterwards. In mode 1, a looping body frame from set 28 is used
				// instead.
				if(frame_ < 10){
					wera = 0;
				} else if(frame_ < 15){
					wera = 1;
				} else if(frame_ < 25){
					wera = 2;
				} else {
					wera = 0;
				}
				if(mode_ == 1){		// ゴリ押し
					wsio = 28;
					wera = apdat_.GetBodyFrame(wsio, 4+(int)frame2_);
				}
				apdat_.DrawOwner(g, 120f, by, wsio, wera, apdat_.owner_);
				// 右回転ゲージ
				wera = frame_ - 15;
				if(0 <= wera && frame_ < 27){
					apdat_.owner_.skillGauge_ %= 100;
					int awtfs;
					awtfs = Graph.Easing(by-30, by-50, 10, wera, 80);
					g.PushMatrix(Matrix.ScaleTemporary(0.75f, 0.75f));
					apdat_.resGame_.DrawSebAnchor(g, 120f, awtfs, TYPE_ENTRY_LIST, value1_-1, 34);
					g.PopMatrix();
				}
				// 画像セット
				if(mode_ >= 1){
					int	wasez;
					wasez = by-50;
					// From mode 1 on, `ary1_` must hold at least one data pack; its first element
					// decides which reward display is used.
					DataPack	data = ary1_.ElementAt(0) as DataPack;

					ItemData	idata = data.Get<ItemData>();
					if(skill_.id_ == 5){		// アイテム全そろい
						for(int i = 0;i < ary1_.Size();i++){
							data = ary1_.ElementAt(i) as DataPack;
							idata = data.Get<ItemData>();
							int	icon_x;
							// With skill 5, every item is laid out 20 pixels apart around the
							// centre, then eased outward from the centre by `frame3_`. For
							// example, 3 items get offsets −20, 0 and +20.
							icon_x = TYPE_PARTS_INFO
									- (ary1_.Size()-1)*20/2
									+ i*20;
							icon_x = Graph.Easing(TYPE_PARTS_INFO, icon_x, 5, (int)frame3_, 80);
							apdat_.DrawIcon(g, icon_x-8, wasez-8, idata, false);
						}
						frame3_++;
					} else if(data.type_ == 6){			// チップ
						int sss = -1;
						// The sprite frame depends on the skill id, and any other skill leaves it
						// at −1.
						if (skill_.id_ == 0) sss = TYPE_ENTRY_MENU;
                        if (skill_.id_ == 3) sss = TYPE_FAME_EXPLAIN;
						if (skill_.id_ == 4) sss = TYPE_FAME_CAR_SELECT;
						if (skill_.id_ == 6) sss = 20;
						int	wwwdszz;
						// Width is one digit's width times the digit count, plus 15 (or 20 for
						// skill 6) for the leading sprite, halved to centre it. The number starts
						// right after that sprite.
						wwwdszz = apdat_.resCom_.seb[24].GetBoundingRect(0)[2]*main.Util.GetNumFigures(data.opt_[0]);
                        if (skill_.id_ == 6) wwwdszz = wwwdszz + 20;
                        else wwwdszz = wwwdszz + 15;
						wwwdszz = TYPE_PARTS_INFO-wwwdszz/2;
                        if (skill_.id_ == 6)
                        {
                            apdat_.resCom_.DrawSeb(g, wwwdszz, wasez - 2 - 7, 8, sss);
							wwwdszz = wwwdszz + 20;
                        }
                        else
                        {
                            apdat_.resCom_.DrawSeb(g, wwwdszz, wasez-7, 8, sss);
							wwwdszz = wwwdszz + 15;
                        }
						apdat_.DrawNumImage(g, 24, data.opt_[0], wwwdszz, wasez, 0, 32);
					} else if(idata.id_ == 0){		// お金
						apdat_.DrawMoney(g, TYPE_PARTS_INFO, wasez, data.opt_[0], 34, TYPE_LOGIN_BONUS, false);
					} else if(idata.id_ == 1){	// ICアイテムポイント
						int	icon_x;
						// The icon and number are centred together: 16 pixels of icon plus the
						// digit width times the digit count.
						icon_x = 16 + apdat_.resCom_.seb[TYPE_EVOLUTION_SELECT].GetBoundingRect()[2]*main.Util.GetNumFigures(data.opt_[0]);
						icon_x = TYPE_PARTS_INFO - icon_x/2;
						apdat_.DrawIcon(g, icon_x, wasez-8, idata, false);
						apdat_.DrawNumImage(g, TYPE_EVOLUTION_SELECT, data.opt_[0], icon_x+16, wasez, 0, 32);
					}
				}
				// ビームする？
				wera = frame_-24;
				// The beam sprite plays from `frame_` 24 for as many frames as it has, then stops.
				if(0 <= wera && wera < apdat_.resCom_.seb[TYPE_HEAD_SELECT].GetMaxFrame()){
					apdat_.resCom_.DrawSeb(g, 120f, by-50, TYPE_HEAD_SELECT, wera);
				}
			}
			g.ClearClip();
			// 枠クリア
			g.SetClip(TYPE_TALENT_MENU-16, ey+TYPE_GIFT, 182, num);

			#region 文章
			// 言語リセット
			Font.PushLocalizeSetting(false);
			int	wz;
			string	msg = null;
			wz = ey+TYPE_GIFT;
			// LINE余白
			int	LineMargin = TYPE_TALENT_MENU;
			int	LineAlign = 2;
			if(type_ == TYPE_GIFT || type_ == TYPE_WAIRO_GIFT || type_ == TYPE_SPONSOR_REWARDS){
				string	name = data_.GetName();
				// `numb` is the stored amount when above 1, and 1 otherwise. It only chooses
				// whether the phrase template includes the `<1>` amount slot.
				int	numb = 1;
				if(data_.opt_ != null && 0 < data_.opt_.Length && data_.opt_[0] > 1){
					numb = data_.opt_[0];
				}

				string vv_name = string.Empty;
				// An empty item name leaves only the amount slot in the phrase.
				if(name.Length > 0){
					if(type_ == TYPE_SPONSOR_REWARDS){
						if(numb > 1){
							vv_name = LT("<co=3c64c8><0></co>が<co=3c64c8><1></co>");
						} else {
							vv_name = LT("<co=3c64c8><0></co>が");
						}
					} else {
						if(numb > 1){
							vv_name = LT("<co=3c64c8><0></co>を<co=3c64c8><1></co>");
						} else {
							vv_name = LT("<co=3c64c8><0></co>を");
						}
					}
				} else {
					vv_name = "<co=3c64c8><1></co>";
				}
				string	str = string.Empty;
				// An amount text is produced only for counts above 4, so counts of 2 to 4 fill
				// `<1>` with an empty string.
				if(data_.opt_ != null && data_.opt_[0] > 4){
					if(data_.type_ == DataPack.DATA_ITEM){
						str = data_.Get<ItemData>().GetNumText(data_.opt_[0]);
					} else {
						str = LT("<0>個", Comma(data_.opt_[0]));
					}
				}
				// `LT` fills `<0>`, `<1>` and so on from tab-separated arguments, here the item
				// name and the amount text.
				vv_name = LT(vv_name, name+"\t"+str);
				// 量テキスト
				if(type_ == TYPE_WAIRO_GIFT){
					msg = LT("", vv_name);
				} else if(type_ == TYPE_SPONSOR_REWARDS){
					msg = LT("<0>から\n<1>\n贈呈されました!!",
							sponsor_.name_ +"\t"+
							vv_name);
				} else {
					if(chara_ == null || chara_.id_ == 0){
						msg = LT("", vv_name);
					} else {
						msg = LT("<0>さんから\n<1>\n貰いました!!",
								chara_.GetOrganization()+"\t"+
								vv_name);
					}
				}
				// Bit 32 is added to the line alignment for most message types. The match result
				// leaves the base value 2.
				LineAlign |= 32;
			} else if(type_ == TYPE_FRIEND_GIFT){
				ItemData	idata = apdat_.itemData_[2];
				msg = LT("<co=3c64c8><0></co>を<co=3c64c8><1></co>貰いました!!\nﾌﾚﾝﾄﾞにも<2>贈られます",
						idata.name_+"\t"+
						idata.GetNumText(data_.opt_[0])+"\t"+
						idata.GetNumText(value1_));
				LineAlign |= 32;
			} else if(type_ == TYPE_MATCH_GIFT){
				// マッチレース報酬
				msg = string.Empty;
				// Match spoils build one coloured "name amount" line per reward, then a closing
				// line.
				for(int x = 0;x < ary1_.Size();x++){
					DataPack	data = ary1_.ElementAt(x) as DataPack;
					string	str = string.Empty;
					if(data.type_ == DataPack.DATA_ITEM){
						str = data.Get<ItemData>().GetNumText(data.opt_[0]);
					} else {
						str = LT("<0>個", Comma(data.opt_[0]));
					}
					msg += LT("<co=3c64c8><0></co> <co=3c64c8><1></co>", data.GetName()+"\t"+str);
					msg += "\n";
				}
				msg += LT("を獲得しました!!");
				LineAlign |= 32;
			} else if(type_ == TYPE_RANKUP){
				// In mode 0, the rank-up text is drawn immediately, followed by the old rank
				// `value1_`, three separator sprites, and the new rank `value2_` on the line
				// below.
				if(mode_ == 0){
					msg = LT("ﾁｰﾑのﾗﾝｸが上がりました!!");
					TextLayout.Draw(g, msg, 28, ey+TYPE_GIFT, 182, LineMargin, Graphics.GetColorOfRGB(TYPE_TUNE_MACHINE, TYPE_TUNE_PARTS, TYPE_SCRAP),
									4, 2);
					by = ey+TYPE_GIFT+24;
					apdat_.resCom_.DrawSeb(g, 60, by, TYPE_RECEIVED_MARKET);
					apdat_.DrawNumImage(g, TYPE_GIFT, value1_, 110, by-1, 0, 4);
					for(int x = 0;x < 3;x++){
						apdat_.resCom_.DrawSeb(g, TYPE_PARTS_INFO+x*8, by+4, 17, 1);
					}
					apdat_.DrawNumImage(g, TYPE_GIFT, value2_, 152, by-1, 0, 0);
				} else {
					ItemData	idata = apdat_.itemData_[3];
					msg = LT("<0>から\n<co=3c64c8><1></co> <co=3c64c8><2></co>が\n贈られて来ました!!",
							apdat_.characters_[apdat_.charaNationalStaff_].GetOrganization()+"\t"+
							idata.name_+"\t"+
							idata.GetNumText(value3_));
					LineAlign |= 32;
				}
			// マッチレース結果
			} else if(type_ == TYPE_MATCHRACE_RESULT){
				if(value1_ == 0){
					msg = LT("<co=3c64c8><0></co>に\n敗北しました…", onlineTeam_.name_);
				} else {
					msg = LT("<co=3c64c8><0></co>に\n勝利しました!!", onlineTeam_.name_);
				}
				apdat_.resCom_.DrawSebAnchor(g, 117, wz+TYPE_TUNE_PARTS-1, TYPE_BUILD_LIST, 4);
				// The rating change is drawn in number font 24 when it is zero or positive, and in
				// font 25 with its absolute value when it is negative.
				if (value2_ >= 0)
				{
					apdat_.DrawNumImage(g, 24, ";", value2_, string.Empty, 120f, wz + TYPE_TUNE_PARTS, 0.0f, 0);
				}
				else
				{
					apdat_.DrawNumImage(g, 25, ";", System.Math.Abs(value2_), string.Empty, 120f, wz + TYPE_TUNE_PARTS, 0.0f, 0);
				}
			// ラィバル勝敗
			} else if(type_ == TYPE_RIVALRACE_RESULT){
				if(value1_ == 0){
					msg = LT("<co=3c64c8><0></co>に\n敗北しました…", chara_.name_);
				} else {
					msg = LT("<co=3c64c8><0></co>に\n勝利しました!!", chara_.name_);
				}
				LineAlign |= 32;
			// オーナー
			} else if(type_ == TYPE_OWNER_SKILL){
				// The owner-skill message is whatever text was stored in `text_`.
				msg = text_;
				LineAlign |= 32;
			}
			// 文章
			if(msg != null){
				TextLayout.Draw(g, msg, 28, wz, 182, LineMargin, Graphics.GetColorOfRGB(TYPE_TUNE_MACHINE, TYPE_TUNE_PARTS, TYPE_SCRAP),
								4, LineAlign);
			}
			// 言語リセットやめる
			Font.PopLocalizeSetting();
			g.ClearClip();
			#endregion
			#region 枠
			// 枚数
			if(type_ == TYPE_OWNER_SKILL){
				// The owner skill shows the frame marker when `switch1_` is set; every other type
				// shows it once `frame_` reaches 17.
				if(switch1_){
					apdat_.resCom_.seb[4].Draw(g, 203, ey+TYPE_BUILD_UPGRADE, apdat_.resCom_.img, -1);
				}
			} else if(frame_ >= 17){
				apdat_.resCom_.seb[4].Draw(g, 203, ey+TYPE_BUILD_UPGRADE, apdat_.resCom_.img, -1);
			}
			#endregion
			// This registers touch handling for the dialog each time it is drawn.
			GameView.AddTouch(2);
		}

	}
}
