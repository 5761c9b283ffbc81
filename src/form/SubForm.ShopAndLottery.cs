/*
 * Runs the shop and rope lottery screens of the sub form and draws the cells and windows they
 * share. A shop purchase takes the selected entry of dataTable_[page_], prices it through the
 * type-specific getters and then re-clamps the selection. A lottery starts with lotteryDecide,
 * which must run before lotteryRun: it fills lotMan_ with 15 ropes, marks premium ropes and picks
 * distinct scissor positions. lotteryRun then draws one prize per scissor, lays the prizes out,
 * charges the cost and adds the prizes to the Store. The rest draws acquired-item windows and
 * boxes, lottery and car-creation list cells, and answers menu-hierarchy and touch-guide lookups.
 */
#define _DEBUG

using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

using java.lang;
using java.util;


using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;

using surface;
using game;
using game.map;
using game.paint;
using form;
using game.ui;
using system;
using main;
using data;
using system.form;

using Graphics = kairo.unity.ui.Graphics;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/** サブフォームのタイプ. */
		public const int TYPE_TUNE_PARTS = 35;
		/// <summary>
		/// Some of these constants are also used below as plain numbers: 40 and 80 go to
		/// Graph.Easing, 35 is the row spacing of lottery results, and 52 is the sound id passed to
		/// PlaySe.
		/// </summary>
		public const int TYPE_ENTRY_GRANDPRIX = 39;
		public const int TYPE_TRAINING = 40;
		public const int TYPE_LEVELUP = 41;
		public const int TYPE_TALENT_MENU = 44;
		public const int TYPE_EMPROY_GROUP = 48;
		public const int TYPE_GETITEM = 52;
		public const int TYPE_SALE_CAR = 55;
		//お買い得品
		public const int TYPE_OFFER = 60;
		public const int TYPE_DUMMY1 = 66;
		public const int TYPE_TUNEUPD_MACHINE = 70;
		public const int TYPE_DUMMY2 = 74;
		public const int TYPE_COMPOSE_EXECUTE = 80;
		public const int TYPE_BUILD = 88;
		public const int TYPE_CAR_SHOP = 92;
		public const int TYPE_TREASURE_SHOP = 94;
		public const int TYPE_PAWN_SHOP = 95;
		public const int TYPE_FRIEND_INVITE = 96;
		public const int TYPE_LVUP_SKILL = 118;
		public const int TYPE_PARTS_INFO = 120;
		public const int TYPE_MATCHRACE_RESULT = 128;
		public const int TYPE_RACE_READY_RETRY = 132;
		public const int TYPE_CAR_COLOR_SELECT = 133;
		public const int TYPE_STATUS_HINT = 134;
		public const int TYPE_BUILD_LIST = 135;
		public const int TYPE_USE_TOOL_CHARA = 136;
		public const int TYPE_USE_CHARA_TOOL = 137;
		public const int TYPE_USE_TOOL = 138;
		public const int TYPE_EVOLUTION_SELECT = 139;
		public const int TYPE_RIVALRACE_RESULT = 150;
		public const int TYPE_MATCH_GIFT = 151;
		
		/** 現在のタイプ. */
		public int type_;

		/** 選択番号. */
		public int select_;
		
		/** カーソル位置（X). */
		private int x_;
				
		/** カーソル位置（Y). */
		private int y_;
		
		/** サブフォームのフレーム数. */
		private int frame_;
					
		/** モード. */
		public int mode_;
		
		/** スタティックスイッチ. */
		public bool switch1_;
		
		/** スクロールバーの幅. */
		private int scrollMax_;

		/// <summary>
		/// Index into dataTable_ for the page on show; select_ indexes that page's List.
		/// </summary>
		public int page_;
		public ItemData itemData_;
		public PartsData partsData_;
		public CarData carData_;
		public Car car_;
		public DataPack data_;
		/// <summary>
		/// Set by lotteryDecide and read by lotteryRun, including its free_ flag, num_ and coin_.
		/// </summary>
		public LotData lot_;

		//リストテンポラリ
		public int[] list1_;
		/// <summary>
		/// In ShopProcess, element 3 holds an event id run after each shop action, or -1 for none.
		/// </summary>
		public int[] list5_;
		
		/// <summary>
		/// Created lazily by DrawGetItemWindow and reused on later calls, so its item count is the
		/// list size at the time it was created.
		/// </summary>
		public SwipeBox swipeBox2_;
		/// <summary>
		/// Shared lottery state: the ropes, scissor indices, shine effects and result boxes that
		/// lotteryDecide, lotteryRun and AddShineRopeEffect read and write.
		/// </summary>
		private LotteryManager lotMan_;
	
		/// <summary>
		/// One table per page or mode; CreateCarRender reads table 0 as cars and table 1 as drive
		/// data.
		/// </summary>
		public List<DataTable> dataTable_ = new List<DataTable>();

		
		/// <summary>
		/// Handles the chosen goods of the current page. In the pawn shop it prices them and calls
		/// ShopPurchaseGoods; everywhere else it calls ShopBuyGoods, passing free through.
		/// </summary>
		private void ShopProcess(bool free = false)
		{
			DataPack goods = dataTable_[page_].List[select_];
			
			//価格取得
			switch1_ = true;
			// Only type 4 items, type 1 parts and type 9 car kits are priced here; any other type
			// keeps price 0 but is still passed on.
			if (type_ == TYPE_PAWN_SHOP) {
				long price = 0;
				if (goods.type_ == 4) {
					price = goods.Get<ItemData>().GetPurchasePrice();
				}
				else if (goods.type_ == 1) {
					// A locked part or kit returns at once, so no event fires, nothing is handed
					// over and the selection is not re-clamped.
					if (goods.Get<Parts>().lock_) { return; }
					price = goods.Get<Parts>().GetPurchasePrice();
				}
				else if (goods.type_ == 9) {
					if (goods.Get<CarKit>().lock_) { return; }
					price = goods.Get<CarKit>().GetPurchasePrice();
				}
				
				//タプトラ
				if (list5_[3] != -1) { apdat_.ExecEvent(list5_[3], goods.GetName() + "\t" + YEN(price), null); }

				ShopPurchaseGoods(goods);
			}
			else
			{
				DataPack returnGoods = ShopBuyGoods(goods, free);
				//タプトラ
				if (list5_[3] != -1) { apdat_.ExecEvent(list5_[3], goods.GetName(), null); }
			}

			// The action may have shrunk the list, so select_ is pulled back into range: with 3
			// entries, select_ 2 and one removed, it becomes 1. On an empty list the max clamp
			// gives -1 and the min clamp lifts it to 0.
			select_ = main.AppData.ClampMax(select_, dataTable_[page_].List.Count - 1);
			select_ = main.AppData.ClampMin(select_, 0);
			ScrollUpdate(dataTable_[page_].List.Count, scrollMax_);
		}
  
		//商品の価格を取得
		public long GetPrice(DataPack goods)
		{
			// Convenience overload that throws away the point and medal prices.
			return GetPrice(goods, out int point, out int medal);
		}

		/// <summary>
		/// Money price of goods for the current shop type, with point and medal prices returned
		/// through out parameters. Pawn-shop prices come from GetPurchasePrice and leave point and
		/// medal at 0.
		/// </summary>
		public long GetPrice(DataPack goods, out int point, out int medal)
		{
			long price = 0;
			point = 0;
			medal = 0;
			if (goods.type_ == 4) {
				ItemData info = goods.Get<ItemData>();
				if (type_ == TYPE_PAWN_SHOP) {
					price = info.GetPurchasePrice();
				}
				else {
					price = info.GetPrice();
					point = info.GetPoint();
					medal = info.GetMedal();
				}
			}
			else if (goods.type_ == 9) {
				CarKit info = goods.Get<CarKit>();
				if (type_ == TYPE_PAWN_SHOP) {
					price = info.GetPurchasePrice();
				}
				else {
					price = info.GetPrice();
					point = info.GetPoint();
					medal = info.GetMedal();
				}
			}
			else if (goods.type_ == 1 || goods.type_ == 0) {
				Parts info = goods.Get<Parts>();
				if (type_ == TYPE_PAWN_SHOP) {
					price = info.GetPurchasePrice();
				}
				else {
					price = info.GetPrice();
					point = info.GetPoint();
					medal = info.GetMedal();
				}
			}
			//下一桁無視
			if (price > 0) { price = main.AppData.ClampMin(price / 10 * 10, 10); }

			//メダル、ポイント価格があるもの（抽選のみ）はマネー価格を無効
			if (medal > 0 || point > 0) { price = 0; }

			// Before this return a positive price loses its last digit and is floored at 10 (1234
			// becomes 1230, 7 becomes 10), and any medal or point price forces the money price to
			// 0.
			return price;
		}
		
		/// <summary>
		/// 周りでチカチカしている表現を追加.
		/// </summary>
		/// <param name="x">開始点X</param>
		/// <param name="y">開始店Y</param>
		/// <param name="height">高さ</param>
		public void AddShineRopeEffect(int x, int y, int height)
		{
			// Walks down the height in steps of 20 and tries one sparkle per step at a random
			// offset inside the step; a height of 20 or less adds nothing.
			int skip = 20;
			for (int yy = 0; yy < height - skip; yy += skip) {
				int yyy = yy + Util.Random(skip);
				// Only one call in four of Util.Random(4) returns 0 and lets the step continue.
				if (Util.Random(4) != 0) { continue; }
				int xx = x;
				// Jitters x by a few pixels, from x-3 to x+1 across the two branches.
				if (Util.Random(2) == 0) { xx = xx - 1 - Util.Random(3); } else { xx = xx + 1 - Util.Random(3); }
				int yyyy = y + yyy;
		
				//追加禁止エリアがあったらはじく
				bool flag = false;
				// Rejects the point if it lies near an existing kind-1 effect. Horizontal distance
				// counts at half weight: xd 10 and yd 2 give 50 + 4 = 54, which is under 64 and
				// rejected.
				for (int i = 0; i < lotMan_.effects_.Size(); i++) {
					int[] eff = (int[])lotMan_.effects_.ElementAt(i);
					if (eff[0] == 1) {
						int xd = xx - eff[2];
						int yd = yyyy - eff[3];
						int len = (xd * xd) / 2 + yd * yd;
						if (len < 8 * 8) { flag = true; break; }
					}
				}
				//追加
				if (!flag) { lotMan_.effects_.AddElement(new int[] { 1, 0, xx, yyyy, 0, 0, 0 }); }
			}
		}
		
		public void AddShineContainerEffect(int x, int y, int frame, int open)
		{
		}

		/**
		 * 入手ウインドウを書く.
		 */
		public int[] DrawGetWindow(Graphics g, string caption, string title, string text, bool push)
		{
			// With save flag 9 set, the whole view is darkened first. The origin is reset to 0,0
			// for the fill and restored afterwards, so the dark rectangle ignores the current
			// translation.
			bool darken = apdat_.save_.ints[9] == 1;
			if (darken) {
				g.SetRenderMode(1, 48, 207);
				g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
				int ox = g.GetOriginX();
				int oy = g.GetOriginY();
				g.SetOrigin(0, 0);
				// On the game form only the game viewport is covered, offset by VIEW_X and VIEW_Y.
				if (formMan_.GetTopForm() == apdat_.frmGame_) {
					g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, apdat_.frmGame_.GetGameWidth(), apdat_.frmGame_.GetGameHeight());
				}
				else {
					g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
				}
				g.SetOrigin(ox, oy);
				g.SetRenderMode(0, 255, 0);
			}

			int frameType = 4;
			// DrawWindow returns a rect array; indices 9 and 6 serve below as the anchor for the
			// inner content, and 1 and 2 place the push marker.
			int[] rect = DrawWindow(g, 214, 118, KairoText.LT(caption), 6, 4, 7, frameType);
			ResourceManager res = FriendForm.resFriend_;
			res.seb[FriendForm.RESFRIEND_SEB_FOUNDATION].DrawFrame(g, rect[9] + 4, rect[6] + 6, res.img, 0, -1);

			if (title != null) {
				apdat_.resLottery_.seb[21].DrawFrame(g, rect[9] + 94, rect[6] + 13, apdat_.resLottery_.img, 0, -1);
				g.SetColor(0, 128, 255);
				g.DrawString(KairoText.LT(title), rect[9] + 120, rect[6] + 19, 1);
			}

			if (text != null) {
				int top = rect[6] + 41;
				// The text is revealed one pixel row per frame: the clip height is frame_, capped
				// at the space left below top, so at frame_ 10 only the first 10 rows show.
				int visible = frame_;
				if (visible > view_.GetGameHeight() - top) { visible = view_.GetGameHeight() - top; }
				g.SetClip(0, top, view_.GetGameWidth(), visible);
				TextLayout.Draw(g, KairoText.LT(text), rect[9] + 88, top, 120f, 30f, Graphics.GetColorOfRGB(0, 0, 0), 4, 2);
				g.ClearClip();
			}

			if (push) {
				// Advancing the sprite frame on every call animates the marker while push is true.
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, rect[1] - 17, rect[2] - 14, apdat_.resCom_.img, -1);
			}
			// Returned so callers can place buttons or touches relative to the window.
			return rect;
		}

		/**
		 * 入手アイテムボックスの内容を書く.
		 */
		public void DrawGetItemWindow(Graphics g, int bx, int by, int bw, int bh, int frame, Vector list, bool lottery)
		{
			// At most 5 rows set the window height; rows are 33 high with a 3 pixel gap, below a
			// 22 pixel header and above a 30 pixel footer.
			int MAX			= 5;
			int H			= 33;
			int DIST		= H + 3;
			int FH			= 22;
			int TH			= 30;
			int limit_from	= Mathf.Min(list.Size(), MAX);
			// Width is eased over the first MAX frames, so the box grows before any content is
			// drawn.
			int w			= Graph.Easing(TYPE_TRAINING, 200, MAX, frame, TYPE_COMPOSE_EXECUTE);
			// Worked height: 3 items give 22+30+10+36*2+33 = 167 and 1 item gives 95; more than 5
			// items add 6 more.
			int h			= FH + TH + 10 + DIST * (limit_from - 1) + H;
			if (list.Size() > limit_from) { h += 6; }

			int x			= bx + bw / 2 - w / 2;
			int y			= by + bh / 2 - h / 2;

			//フレーム描画
			g.SetRenderMode(1, 200, 55);
			g.SetColor(151, 150, 105);
			g.DrawRect2(x - 1, y - 1, w + 2, h + 2);
			g.DrawRect2(x, y, w, h);
			
			g.SetColor(219, 214, 188);
			g.FillRect(x, y, w, h);
			g.SetRenderMode();

			// Content appears only once the opening animation has reached MAX frames; before that,
			// only the frame is drawn.
			if (frame >= MAX) {
				if (swipeBox2_ == null) {
					swipeBox2_ = new SwipeBox();
					swipeBox2_.Init(w, H, list.Size(), DIST - H, false);
					swipeBox2_.SelectEnable = false;
				}

				int widget_y = y + 7;

				apdat_.resGame_.DrawSeb(g, x + w / 2, y + FH / 2, 132);
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				apdat_.resGame_.DrawSeb(g, x + w / 2, y + FH / 2, 134);
				g.PopMatrix();

				widget_y = y + 5 + FH;

				g.PushClip(x, widget_y, w, y + h - TH - widget_y);
				// Each list element is a LotObject when lottery is true; otherwise it is an
				// object[] holding a character index (or -1 for none) and a DataPack.
				swipeBox2_.Draw(g, x, widget_y, w, y + h - TH - widget_y, delegate (Graphics g2, int x2, int y2, int width, int height, SwipeBox.SwipeItem item) {
					LotObject obj = null;
					DataPack data = null;
					Character friend = null;
					if (lottery) {
						obj = (LotObject)list.ElementAt(item.Index);
						data = obj.data_;
					}
					else {
						object[] p = (object[])list.ElementAt(item.Index);
						friend = ((int)p[0] == -1) ? null : apdat_.characters_[(int)p[0]];
						data = (DataPack)p[1];
					}
					DrawGetItemBox(g2, x2 + width / 2, y2, obj, data, lottery, friend, 2);
				});
				g.PopClip();


				// switch1_ is set just before the test, so the close control is drawn and its
				// touch registered on every call that reaches here.
				switch1_ = true;
				if (switch1_) {
					//赤スコア
					int hide_x = 120;
					int hide_y = y + h - 14;
					// While touch 3 is pressed, the sprite is drawn with a lighter blend.
					bool puch = view_.CheckTouch(3, 0);
						
					g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
					if (puch) { g.PushBlendMode(1, 255, 255, 255, 96); }
					apdat_.resGame_.DrawSeb(g, hide_x, hide_y, 133);
					if (puch) { g.PopBlendMode(); }
					g.PopMatrix();
					// Registers touch 3 as a 60 by 20 area centred on the sprite; hide_x is fixed
					// at 120 rather than derived from x.
					GameView.AddTouch(g, 3, hide_x - 30, hide_y - 10, 60, 20, 0, TouchOption.Create(1024));
				}
			}
		}
		
		/**
		 * 入手アイテムボックスの個々の内容を書く.
		 */
		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, bool lottery, int anchor = 0)
		{
			// Takes the DataPack from the LotObject, so obj must not be null here.
			DrawGetItemBox(g, x, y, obj, obj.data_, lottery, anchor);
		}
		
		/**
		 * 入手アイテムボックスの個々の内容を書く.
		 */
		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, DataPack data, bool lottery, int anchor = 0)
		{
			DrawGetItemBox(g, x, y, obj, data, lottery, null, anchor);
		}

		/// <summary>
		/// Draws one result row: the backing sprite, the type icon, the name, a car's body style
		/// and rank, a sender's name and a rarity badge. Box size comes from sprite 138's bounding
		/// rect, and anchor converts x and y to its top-left corner.
		/// </summary>
		public void DrawGetItemBox(Graphics g, int x, int y, LotObject obj, DataPack data, bool lottery, Character chara, int anchor = 0)
		{
			int H = 33;
			int ICON_W = 44;
			int[] areaInfo = apdat_.resGame_.seb[138].GetBoundingRect();
			int WDIST = areaInfo[2];
			int HDIST = areaInfo[3];
			
			int[] p = Graphics.GetAnchorPosition(x, y, WDIST, HDIST, anchor);
			x = p[0];
			y = p[1];

			apdat_.resGame_.DrawSeb(g, x, y, 138);
			
			int dy = y + H / 2 - 1;

			// Rarity comes from the item, the part's data or the kit's car; 0 means no badge is
			// drawn.
			int nextRare = 0;
			if (data.type_ == 4) { nextRare = data.Get<ItemData>().rare_; }
			else if (data.type_ == 1) { nextRare = data.Get<Parts>().GetData().rare_; }
			else if (data.type_ == 9) { nextRare = data.Get<CarKit>().car_.rare_; }

			int ix = x + ICON_W + 5;
			int iy = (y + H / 2) - 6;
			iy = y + 18;
			
			g.SetRenderMode(1, 64, 255);
			apdat_.resGame_.DrawSeb(g, x + ICON_W, iy - 2, 135);
			g.SetRenderMode();

			//アイコン画像
			int fix = 0;
			int add_flag = 0;
			// The icon moves 2 pixels right when a sender is shown.
			if (chara != null) { fix = 2; }

			string name1 = data.GetName();
			g.SetColor(0, 0, 0);
			if (data.type_ == 4) {
				ItemData tool = data.Get<ItemData>();
				// acquire_ marks a first-time acquisition, set in lotteryRun. It drops the icon 3
				// pixels and triggers the badge drawn below.
				if (obj != null) { add_flag = obj.acquire_ ? 3 : 0; }

				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 0);
				apdat_.DrawIcon(g, x + ICON_W / 2 - 7 + fix, dy + add_flag - 4, tool, true);
			}
			else if (data.type_ == 1) {
				Parts part = data.Get<Parts>();
				if (obj != null) { add_flag = obj.acquire_ ? 3 : 0; }

				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 1);
				apdat_.DrawIcon(g, x + ICON_W / 2 - 8 + fix, dy + add_flag - 5, part, true, true, 50);
			}
			else if (data.type_ == 9) {
				CarKit car = data.Get<CarKit>();
				if (obj != null) { add_flag = obj.acquire_ ? 3 : 0; }
				name1 = car.GetName(false);

				apdat_.resGame_.DrawSeb(g, x, y - 1, 137, 2);
				apdat_.DrawIcon(g, x + ICON_W / 2 - 8 + fix, dy + add_flag - 5, car, false);
			}
			
			if (add_flag > 0) {
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0, 0));
				apdat_.resGame_.DrawSebAnchor(g, x + ICON_W / 2, y + 2, 136, 2);
				g.PopMatrix();
			}

			// Sender label and name are drawn twice, once in white half a pixel lower, to give a
			// shadow.
			if (chara != null) {
				apdat_.DrawResident(g, x + 10, y + H - 2, 1, 1, chara);
				
				int fix2 = x + WDIST - 70;
				string decoStr = LT("送り主");
				g.PushFont(7);
				g.SetColor(255, 255, 255);
				g.DrawString(decoStr, fix2, y + 4 + 0.5f);
				g.SetColor(60, 100, 200);
				g.DrawString(decoStr, fix2, y + 4);
				fix2 += g.StringWidth(decoStr);

				g.SetColor(255, 255, 255);
				g.DrawText(chara.name_, fix2 + 5, y + 4 + 0.5f, x + WDIST - fix2 - 10, 0);
				g.SetColor(30, 30, 30);
				g.DrawText(chara.name_, fix2 + 5, y + 4, x + WDIST - fix2 - 10, 0);
				g.PopFont();

				//サービス商品
				if (data.opt_.Length > 1 && data.opt_[1] == 1) {
					apdat_.resCom_.DrawSebAnchor(g, x + WDIST - 6, iy - 1, 39, 1, 4);
				}
			}

			// Outside the lottery, an item count above 1 in opt_[0] is appended to the name.
			if (!lottery && data.type_ == 4) {
				ItemData item = data.Get<ItemData>();
				if (data.opt_[0] > 1) {
					name1 = name1 + " " + item.GetNumText(data.opt_[0]);
				}
			}

			//テキスト描画
			g.SetColor(30, 30, 30);
			g.DrawString(name1, ix, iy);

			// Car kits also show their body style right-aligned and a rank sprite chosen by
			// GetRank.
			if (data.type_ == 9) {
				CarKit cd = data.Get<CarKit>();
				g.SetColor(60, 100, 200);
				g.DrawString(cd.GetBodyStyle().name_, x + WDIST - 6, iy, 4);
				apdat_.resGame_.DrawSebAnchor(g, x + WDIST - 6 - 14, iy - 15 + 2, 74, 4);
				apdat_.resCom_.DrawSebAnchor(g, x + WDIST - 6, iy - 15, 34, cd.GetRank(), 4);
			}

			//新レア度の表示
			if (nextRare > 0) {
				int ry = iy - 2;
				g.PushMatrix(Matrix.Scale(0.34f, 0.34f, 0, 0));
				// Badge frames are numbered from 0, so rarity 1 uses frame 0.
				apdat_.resGame_.DrawSebAnchor(g, ix, ry, 139, nextRare - 1, 64);
				g.PopMatrix();
			}
		}
		
		/**
		 * 選択抽選の準備.
		 */
		private void lotteryDecide(LotData lot)
		{
			// Resets the lottery for lot and enters mode 3; the vectors and arrays created here
			// are what lotteryRun and the effect code use.
			lot_ = lot;
			mode_ = 3; frame_ = 0;

			lotMan_.boxes_ = new Vector();
			lotMan_.effects_ = new Vector();
			lotMan_.boxBuffer_ = new Vector();

			//ロッドオブジェクト生成
			lotMan_.lotRopes_ = new List<LotObject>();
			// Fifteen ropes spaced 13 pixels apart.
			for (int i = 0; i < 15; i++) {
				lotMan_.lotRopes_.Add(new LotObject(0, 0, i * 13, 0, 0));
			}

			// When lot.Check(2L) holds, 8 distinct ropes become premium and shine; otherwise
			// exactly one does. Picks that land on a rope already marked are retried without
			// counting.
			if (lot.Check(2L)) {
				for (int i = 8; i > 0; ) {
					int index = Util.Random(lotMan_.lotRopes_.Count);
					if (lotMan_.lotRopes_[index].premium_ != 0) { continue; }
					lotMan_.lotRopes_[index].premium_++;
					lotMan_.lotRopes_[index].shine_ = true;
					i--;
				}
			}
			else {
				for (int i = 1; i > 0; ) {
					int index = Util.Random(lotMan_.lotRopes_.Count);
					if (lotMan_.lotRopes_[index].premium_ != 0) { continue; }
					lotMan_.lotRopes_[index].premium_ = 1;
					lotMan_.lotRopes_[index].shine_ = true;
					i--;
				}
			}

			//ハサミ表現
			lotMan_.shake_ = 0;
			lotMan_.scissorFrame_ = 0;

			// Picks num_ distinct rope indices. The array starts at -1 so the duplicate search
			// cannot match an unset slot; num_ must not exceed 15, or the retry loop cannot
			// finish.
			int num = lot_.num_;
			lotMan_.scissors_ = new int[num];
			Util.ArrayInit(lotMan_.scissors_, -1);
			for (int i = 0; i < lotMan_.scissors_.Length; i++) {
				int r = Util.Random(lotMan_.lotRopes_.Count);
				//重複は再抽選
				if (Util.Search(lotMan_.scissors_, r, 0, -1) != -1) { i--; continue; }
				lotMan_.scissors_[i] = r;
			}
		}
		
		/**
		 * 抽選.
		 */
		private void lotteryRun()
		{
			//ハサミ配列を複製
			int[] scissors = new int[lotMan_.scissors_.Length];
			for (int i = 0; i < lotMan_.scissors_.Length; i++) { scissors[i] = lotMan_.scissors_[i]; }
			
			//ハサミ配列をソート
			for (int i = 0; i < scissors.Length - 1; i++) {	
				for (int j = scissors.Length - 1; j > i; j--) {
					if (scissors[j - 1] > scissors[j]) { Util.ArrayChange(scissors, j - 1, j); }
				}
			}

			Vector lotlist = new Vector();
			
			for (int i = 0; i < scissors.Length; i++) {
				int index = scissors[i];

				//新規当選品挑戦処理
				DataPack lotteregd = null;
				// The loop breaks after its first pass, so each scissor makes exactly one
				// MakeLotteryItem call, using its rope's premium level.
				for (int c = 0; ; c++) {
					lotteregd = lotMan_.MakeLotteryItem(lot_, lotMan_.lotRopes_[index].premium_, lot_.free_);
					break;
				}
				
				LotObject lotterObj = new LotObject(1, 0, 0, 0, 0);
				lotterObj.data_ = lotteregd;
				lotterObj.x_ = view_.GetGameWidth() / 2;
				lotterObj.shine_ = lotMan_.lotRopes_[index].shine_;
				lotterObj.premium_ = lotMan_.lotRopes_[index].premium_;
				
				//初入手の処理
				if (lotteregd.type_ == 4 && !lotteregd.Get<ItemData>().acquired_) {
					ItemData item = lotteregd.Get<ItemData>();
					item.acquired_ = lotterObj.acquire_ = true;
					if (item.IsNeedStoreNew()) { item.storeNew_ = true; }
				}
				if (lotteregd.type_ == 1 && !lotteregd.Get<Parts>().GetData().acquired_) {
					lotteregd.Get<Parts>().GetData().acquired_ = lotterObj.acquire_ = true;
				}
				if (lotteregd.type_ == 9 && !lotteregd.Get<CarKit>().car_.acquired_) {
					lotteregd.Get<CarKit>().car_.acquired_ = lotterObj.acquire_ = true;
				}

				//座標設定
				if (scissors.Length > 1) {
					int x = i % 5;//5個ずつ
					int y = i / 5 * 2;
					int ns = 3;
					if (x >= 3) { y++; x -= 3; ns = 2; }

					int[] pos = apdat_.GetEvenlyDivisionArea(5, view_.GetGameWidth() - 5, 0, x, ns, true);

					//正中線位置補正
					if (ns == 2) { if (x == 0) { pos[2] += 15; } else { pos[2] -= 10; } }

					lotterObj.x_ = pos[2];
					// Rows are 35 apart, shifted up 17 for 5 or more results and 42 for 10 or
					// more.
					lotterObj.y_ = y * TYPE_TUNE_PARTS;
					if (scissors.Length >= 10) {
						lotterObj.y_ -= 42;
					}
					else if (scissors.Length >= 5) {
						lotterObj.y_ -= 17;
					}
				}
				lotlist.AddElement(lotterObj);
				// Each prize is held in the gift buffer until it has been added to the Store
				// below, where it is removed again.
				apdat_.lotteryGiftBuffer_.Add(lotteregd);
			}
			
			lotMan_.boxes_ = new Vector();
			lotMan_.boxBuffer_ = new Vector();
			// The whole result list goes in as one buffered element.
			lotMan_.boxBuffer_.AddElement(lotlist);
			
			//ロッドを落とす
			for (int i = 0; i < lotMan_.scissors_.Length; i++) {
				int index = lotMan_.scissors_[i];
				// frame_ 1 starts the drop animation of each cut rope.
				lotMan_.lotRopes_[index].frame_ = 1;
			}
			
			mode_ = 5;
			frame_ = 0;

			apdat_.PlaySe(TYPE_GETITEM);

			//チケット消費
			if (lot_.free_)
				{ lot_.free_ = false; }
			else if (lot_.GetFreeTicketsNum() > 0)
				{ ItemData freeticket = lot_.GetFreeTicket(); freeticket.SubStock(1); }
			else
			{
					int cost = lot_.coin_;
					main.Counter.CountUp(main.Counter.Type.Lottery, cost, lot_);
					apdat_.SubMedal(cost, lot_.category_ % 3, 4);
			}

			//ストアへ結果を追加
			Store store = Store.GetInstance();
			for (int i = 0; i < lotlist.Size(); i++)
			{
				LotObject lotterObj = (LotObject)lotlist.ElementAt(i);
				DataPack lotteregd = lotterObj.data_;
				
				// Every prize is added to the Store and its new flag cleared.
				if (lotteregd.type_ == 4) {
					ItemData item = lotteregd.Get<ItemData>();
					store.Add(item, 1);
					item.@new_ = false;
				}
				else if (lotteregd.type_ == 1) {
					Parts parts = lotteregd.Get<Parts>();
					store.Add(parts, true);
					parts.GetData().@new_ = false;
				}
				else if (lotteregd.type_ == 9) {
					CarKit curKit = lotteregd.Get<CarKit>();
					store.Add(curKit);
					curKit.car_.@new_ = false;
				}
				apdat_.lotteryGiftBuffer_.Remove(lotteregd);
			}
			//ストック等を使っていない場合もあるので、オートセーブ
			apdat_.AutoSave();
		}
		
		/// <summary>
		/// List cell for lotMan_.lotteries_[item.Index]: a draw-count sprite above one of three
		/// price displays.
		/// </summary>
		private void LotterySelectRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			apdat_.resLottery_.DrawSeb(g, x, y, 22);

			LotData lot = lotMan_.lotteries_[item.Index];
			int cx = x + width / 2;
			int cy = y + 10;

			g.PushMatrix(Matrix.TranslateTemporary(cx, cy));
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			int index = 0;
			// num_ 1 picks frame 0, 5 picks frame 1, and any other count picks frame 2.
			if (lot.num_ == 1) { index = 0; }
			else if (lot.num_ == 5) { index = 1; }
			else { index = 2; }
			apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 25, index, 2);
			g.PopMatrix();
			g.PopMatrix();

			if (lot.free_) {
				g.PushMatrix(Matrix.TranslateTemporary(x + width / 2, y + height / 2 + 13));
				g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
				apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 0, 34);
				apdat_.resLottery_.DrawSebAnchor(g, 0, 0, 27, 1, 34);
				g.PopMatrix();
				g.PopMatrix();
			}
			else if (lot.GetFreeTicketsNum() > 0) {
				ItemData item2 = lot.GetFreeTicket();
				apdat_.DrawIcon(g, x + width / 2 - 25, y + height - 23, item2, false);
				// ny holds the horizontal and nx the vertical position of the ticket count.
				int ny = x + width - 30;
				int nx = y + height - 20;
				apdat_.DrawNumImage(g, 95, 1, ny - 5, nx, 0, 4);
				apdat_.DrawNumImage(g, 95, lot.GetFreeTicketsNum(), ny + 5, nx, 0, 0);
				apdat_.resCom_.DrawSebAnchor(g, ny, nx, 95, 10, 2);
			}
			else {
				// Centres the medal and number: with 3 digits the block is 14 plus 3 digit widths,
				// and cx is moved left by half of that.
				int black_width = 14 + apdat_.resCom_.seb[92].GetBoundingRect()[2] * Util.GetNumFigures(lot.coin_);
				cx = x + width / 2 - black_width / 2;
				cy = y + height - 22;
				apdat_.DrawMedal(g, cx, cy, 0.38f);
				apdat_.DrawNumImage(g, 92, lot.coin_, cx + 14, cy, 0, 0);
			}
		}

		/// <summary>
		/// Each MENU_HIERARCHY row lists a parent followed by its children; the parent of the first
		/// row whose children contain menu is returned, or -1 if none does.
		/// </summary>
		public int GetParentMenu(int menu)
		{
			for (int i = 0; i < MENU_HIERARCHY.Length; i++) {
				for (int j = 1; j < MENU_HIERARCHY[i].Length; j++) {
					if (MENU_HIERARCHY[i][j] == menu) { return MENU_HIERARCHY[i][0]; }
				}
			}
			return -1;
		}
		
		
		/// <summary>
		/// True when the menus are equal or one heads a row that contains the other; only direct
		/// parent-child pairs count.
		/// </summary>
		public bool CheckConnectMenu(int menu1, int menu2)
		{
			if (menu1 == menu2) { return true; }
			for (int i = 0; i < MENU_HIERARCHY.Length; i++) {
				if (MENU_HIERARCHY[i][0] == menu1 && Util.Search(MENU_HIERARCHY[i], menu2, 0, -1) != -1) { return true; }
				if (MENU_HIERARCHY[i][0] == menu2 && Util.Search(MENU_HIERARCHY[i], menu1, 0, -1) != -1) { return true; }
			}
			return false;
		}

		public bool CheckConnectMenuGuide(int menu)
		{
			for (int i = 0; i < apdat_.touchGuide_.Length; i++) {
				// True if any visible guide with type 0 targets a menu connected to menu.
				if (apdat_.IsTouchGuideVisible(i) && main.AppData.TOUCHGUIDE_PARAMS[i][0] == 0 && CheckConnectMenu(main.AppData.TOUCHGUIDE_PARAMS[i][1], menu)) { return true; }
			}
			return false;
		}
		
		public int GetGuideId(int menu)
		{
			// Returns the first guide aimed at menu, whether or not it is visible.
			for (int i = 0; i < apdat_.touchGuide_.Length; i++) {
				if (main.AppData.TOUCHGUIDE_PARAMS[i][1] == menu) { return i; }
			}
			return -1;
		}
		
		/// <summary>
		/// Cell for car creation. mode_ 0 lists cars and mode_ 1 lists drives; list1_ holds the
		/// selected index of each mode, so a cell combines its own entry with the other mode's
		/// current choice to get the cost.
		/// </summary>
		public void CreateCarRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			bool flag = item.Index == list1_[mode_];
			if (flag) {
				g.SetColor(main.AppData.COLOR_SELECT_BG);
				g.FillRect(x, y, width, height);
			}

			//値
			CarKit temp1car = dataTable_[0].List[list1_[0]].Get<CarKit>();
			CarData temp1data = dataTable_[0].List[list1_[0]].Get<CarData>();
			DriveData temp2data = dataTable_[1].List[list1_[1]].Get<DriveData>();
			DataPack temp9data = dataTable_[mode_].List[item.Index];

			long cost = 0;
			if (mode_ == 0) {
				temp1car = temp9data.Get<CarKit>();
				temp1data = temp9data.Get<CarData>();
				// A car is costed with drive -1, and a drive is costed together with the selected
				// car.
				cost = apdat_.GetDevelopCarCost(temp9data, -1);
			}
			if (mode_ == 1) {
				temp2data = temp9data.Get<DriveData>();
				cost = apdat_.GetDevelopCarCost(dataTable_[0].List[list1_[0]], temp2data.id_);
			}

			string name = string.Empty;
			if (mode_ == 0) {
				name = (temp1car != null) ? temp1car.GetName(false) : dataTable_[mode_].List[item.Index].GetName();
			}
			else {
				name = dataTable_[mode_].List[item.Index].GetName();
			}

			//車の描画
			int mx = x + width / 2;
			int my = y + height - 26;
			if (mode_ == 0) {
				if (temp1car != null) {
					apdat_.DrawKit(g, mx, my + 2, temp1car, 0.84f, true, true);
				}
				else {
					apdat_.DrawCar(g, mx, my, new PaintCar(temp1data, 3, -1, -1, false, 0, 0, 0, 0).SetLoop(loopCounter_), 0, -1);
				}
				
				// Shows a stock count only for kits with more than one.
				if (temp1car != null && temp9data != null && temp9data.opt_[0] > 1) {
					apdat_.DrawNumImage(g, 26, ":", temp9data.opt_[0], string.Empty, x, y + 14, 1f, 64);
				}
				
				if (mode_ == 0 && temp1car != null && apdat_.CheckWorkEvolution(temp1car)) {
					apdat_.DrawWorkEvolutionMark(g, x, y + height - 21, temp1car, 64);
				}
			}
			else if (mode_ == 1) {
				apdat_.resGame_.DrawSebAnchor(g, mx, my + 8, 18, temp2data.id_, 66);
			}

			g.PushFont(8);

			int hy = y + height - 10 - 8;
			g.SetColor(60, 200, 100);
			Util.DrawTextShadow(g, name, x, hy, width, Graphics.GetColorOfRGB(30, 30, 30), 2);
			hy += 1 + 8;
			g.SetColor(30, 30, 30);
			if (flag) { g.SetColor(main.AppData.COLOR_SELECT_TEXT); }
			// Red for unaffordable cost overrides the selection colour.
			if (!apdat_.CheckMoney(cost)) { g.SetColor(255, 0, 0); }
			//金額表示

			string priceStr = YEN(cost);
			//車の場合、～マーク付きで表示
			if (mode_ == 0) {
				// The tilde suffix is added to car prices only when more than one drive has state
				// 1.
				int countEnableDrive = 0;
				for (int i = 0; i < apdat_.driveData_.Length; i++) {
					if (apdat_.driveData_[i] != null && apdat_.driveData_[i].state_ == 1) { countEnableDrive++; }
				}
				if (countEnableDrive > 1) {
					priceStr += LT("～");
				}
			}
			g.DrawString(priceStr, x + width / 2, hy, 2);
			g.PopFont();
		}
	}
}
