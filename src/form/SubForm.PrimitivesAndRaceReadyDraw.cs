/*
 * Draws part of a sub-screen: static helpers for lines, dotted lines and nested or shadowed
 * rectangles, caption fillers, a billing sale-list grouper, a nitro meter button, a balloon with a
 * win rate or road warning, and the race-ready window. The race-ready drawing reads the slot table
 * qlist1_, where each slot is a group index and a garage car id, with -1 meaning empty. It lays
 * out a list box of slots, a fuel strip, an optional shop shortcut and a start command. Each touch
 * area is registered with GameView.AddTouch as it is drawn, using an id built from a base value
 * ORed with a slot or row index. Shared state includes apdat_, entry_, list1_, loopCounter_ and
 * the nitro animation fields.
 */
namespace form
{
	using data;
	using game;
	using game.map;
	using game.paint;
	using java.lang;
	using kairo.unity.graph;
	using kairo.unity.graphics;
	using kairo.unity.native;
	using kairo.unity.surface;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using surface;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// サブ画面のクラスです
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Draws a balloon at (x,y) holding either a win percentage or a road warning, and draws
		/// nothing when entry, car or group is null. A percentage is computed only for entry types
		/// 2 and 6. Type 2 passes the player team's online car and the entry's current road,
		/// weather, temperature and time zone, while type 6 uses the shorter overload.
		/// </summary>
		private void DrawEntryEstimate(Graphics g, int x, int y, EntryData entry, TeamData team, Group group, Car car, bool checkWinPer = true, bool checkRoad = true)
		{
			if (entry == null || car == null || group == null)
			{
				return;
			}
			int winPer = -1;
			if (checkWinPer)
			{
				if (entry.type_ == 2 || entry.type_ == 6)
				{
					if (group != null && car != null)
					{
						if (entry.type_ == 2)
						{
							winPer = apdat_.GetWinningPercentage(entry, team.onlineTeam_.car_, team.onlineTeam_, entry.GetRoad(-1), entry.GetWeather(-1), entry.GetTemperature(-1), entry.GetTimeZone(-1), group, car);
						}
						else
						{
							winPer = apdat_.GetWinningPercentage(entry, group, car);
						}
					}
				}
			}

			// -1 is the sentinel for no percentage, which happens when checkWinPer is false or for
			// other entry types, and leads to the road check instead. The default tag is dark
			// gray, 30 or below turns red, and the later blue check wins if both apply; for
			// example, 25 gives red.
			if (winPer != -1)
			{
				string str = "<co=30,30,30>";
				if (winPer <= 30)
				{
					str = "<co=255,0,0>";
				}
				if (winPer >= TYPE_TUNEUPD_MACHINE)
				{
					str = "<co=0,0,255>";
				}
				// The color tag and the number are joined by a tab, matching the <0> and <1> slots
				// of the template, so the tag wraps the number and </co> closes it.
				Balloon balloon = new Balloon(LT("勝率 <0><1>%</co>", str + "\t" + winPer), -15972869);
				balloon.Draw(g, x, y);
			}
			else if (checkRoad)
			{
				// The road spec index is 22 plus the entry's road value, the same mapping the
				// race-ready status column uses. The warning appears only when the compatibility
				// rank is below 2 and the car data does not pass Check(512).
				int speck = 22 + entry.GetRoad(-1);
				int rank = apdat_.GetCompatiRank(car.GetSpeck(speck, true, true));

				if (rank < 2 && !car.GetData().Check(512))
				{
					Balloon balloonRoad = new Balloon(LT("路面"), -51144);
					// The callback draws the rank icon at 0.8 scale just right of the balloon's
					// right rect, using the captured outer g and rank. Push and Pop must stay
					// paired.
					balloonRoad.SetSpace(0, 15, 0, 0, delegate (Graphics bg, float by, RectangleF bleft, RectangleF bright) {
						g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0, 0));
						apdat_.resCom_.DrawSebAnchor(g, bright.right + 2, bright.top - 6, TYPE_MACINE_MENU, rank, 0x4);
						g.PopMatrix();
					});
					balloonRoad.Draw(g, x, y);
				}
			}
		}

		/// <summary>
		/// 直線を描画する </summary>
		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1);
		}

		/// <summary>
		/// 点線を描画する </summary>
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color)
		{
			g.SetColor(color);
			// Weak draw devices get one solid line instead of dashes.
			if (KairoPlugin.IsWeakDrawDevice())
			{
				g.DrawLine(x1, y1, x2, y2, 1);
				return;
			}
			// Puts a 1-pixel segment every 3 pixels from x1 up to, but not including, x2, so x1=0
			// and x2=7 gives segments at 0, 3 and 6. Only x is stepped, so x2 <= x1 draws nothing.
			for (int x = x1; x < x2; x += 3)
			{
				g.DrawLine(x, y1, x + 1, y2, 1);
			}
		}

		/// <summary>
		/// 四角形を描画する </summary>
		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}

		/// <summary>
		/// 四角形（二重）を描画する </summary>
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			// The inner outline is inset 1 pixel on each side, so width and height shrink by 2.
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
		}

		/// <summary>
		/// 四角形（3つ）を描画する </summary>
		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, width - 2, height - 2);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, width - 4, height - 4);
		}

		/// <summary>
		/// 塗りつぶし長方形を描画する </summary>
		public static void FillRect(Graphics g, int x, int y, int width, int height, int color)
		{
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}

		/// <summary>
		/// 塗りつぶし長方形を描画する </summary>
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			// The border is given width-1 and the fill starts 1 pixel in with width-2, so with
			// width 10 the border call gets 9 and the fill gets 8 at x+1.
			DrawRect(g, x, y, width - 1, height - 1, color1);
			FillRect(g, x + 1, y + 1, width - 2, height - 2, color2);
		}

		/// <summary>
		/// 塗りつぶし長方形を描画する </summary>
		public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}

		/// <summary>
		/// 塗りつぶし長方形を描画する </summary>
		public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4)
		{
			// Each ring is offset 1 pixel more. With width 20 the borders get 19, 17 and 15, and
			// the fill gets 14 at x+3.
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			DrawRect(g, x + 2, y + 2, width - 5, height - 5, color3);
			FillRect(g, x + 3, y + 3, width - 6, height - 6, color4);
		}

		/// <summary>
		/// 塗りつぶし長方形（影付き）を描画する </summary>
		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3)
		{
			// Two color2 lines along the inner bottom and right edges act as the shadow. The fill
			// is narrower by 3, so it stops before those lines.
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawLine(g, x + 1, y + (height - 2), x + (width - 2), y + (height - 2), color2);
			DrawLine(g, x + (width - 2), y + 1, x + (width - 2), y + (height - 2), color2);
			FillRect(g, x + 1, y + 1, width - 3, height - 3, color3);
		}

		/// <summary>
		/// 帯を描画する </summary>
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2)
		{
			// Top and bottom 1-pixel lines in color1 surround a color2 body of height-2. A height
			// below 2 leaves a body of zero or negative height.
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y + 1, width, height - 2, color2);
			FillRect(g, x, y + height - 1, width, 1, color1);
		}

		/// <summary>
		/// キャプションの長方形を描画する </summary>
		public int[] FillCaption(Graphics g, int x, int y, int w, int h, int color)
		{
			g.SetColor(color);
			g.FillRect(x, y, w, h);
			// The returned array is the shared FillCaption_result and is overwritten on every
			// call, so a caller that needs the values after another call must copy them.
			FillCaption_result[0] = x;
			FillCaption_result[1] = y;
			FillCaption_result[2] = w;
			FillCaption_result[3] = h;
			return FillCaption_result;
		}

		/// <summary>
		/// キャプションの長方形を描画する </summary>
		public int[] FillCaption4(Graphics g, int x, int y, int w, int h, int color1, int color2, int color3, int color4)
		{
			// Uses the same inset pattern as FillRect4, written inline. It returns the outer
			// rectangle in the shared FillCaption4_result, which each call overwrites.
			g.SetColor(color1);
			g.DrawRect(x, y, w - 1, h - 1);
			g.SetColor(color2);
			g.DrawRect(x + 1, y + 1, w - 3, h - 3);
			g.SetColor(color3);
			g.DrawRect(x + 2, y + 2, w - 5, h - 5);
			g.SetColor(color4);
			g.FillRect(x + 3, y + 3, w - 6, h - 6);
			FillCaption4_result[0] = x;
			FillCaption4_result[1] = y;
			FillCaption4_result[2] = w;
			FillCaption4_result[3] = h;
			return FillCaption4_result;
		}

		/// <summary>
		/// 商品リストを更新する </summary>
		public void UpdateSaleList()
		{
			system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
			system.billing.ui.BillingItem[] items = billing.GetSales();
			// all[i] holds the group id of item i, and -1 means not yet grouped.
			int[] all = new int[items.Length];
			for (int i = 0;i < all.Length;i++)
			{
				all[i] = -1;
			}
			int id = 0;
			for (int i = 0;i < items.Length;i++)
			{
				if (all[i] != -1)
				{
					continue;
				}
				// Find same series
				system.billing.ui.BillingItem item = items[i];
				// An item without a series number (-1) forms its own group. Otherwise every later
				// item that has a series number and the same series name is pulled into the
				// current id, and the outer loop skips them later.
				if (item.GetSeriesNumber() != -1)
				{
					for (int j = i + 1;j < items.Length;j++)
					{
						if (items[j].GetSeriesNumber() != -1 && items[i].GetSeriesName().Equals(items[j].GetSeriesName()))
						{
							all[j] = id;
						}
					}
				}
				all[i] = id;

				id++;
			}

			java.util.Vector sales = new java.util.Vector();
			// For each group, picks the state-0 item with the lowest series number, or if none is
			// state 0, the item with the highest number. With numbers 1, 2, 3 and states nonzero,
			// 0, 0, it picks 2; if all three are nonzero, it picks 3.
			for (int j = 0;j < id;j++)
			{
				system.billing.ui.BillingItem minNo = null;
				system.billing.ui.BillingItem maxNo = null;
				int minNum = int.MaxValue;
				int maxNum = int.MinValue;
				for (int i = 0;i < all.Length;i++)
				{
					if (all[i] != j)
					{
						continue;
					}
					system.billing.ui.BillingItem item = items[i];
					if (item.GetState() == 0 && item.GetSeriesNumber() < minNum)
					{
						minNum = item.GetSeriesNumber();
						minNo = item;
					}
					if (item.GetState() != 0 && item.GetSeriesNumber() > maxNum)
					{
						maxNum = item.GetSeriesNumber();
						maxNo = item;
					}
				}
				if (minNo != null)
				{
					sales.AddElement(minNo);
				}
				else if (maxNo != null)
				{
					sales.AddElement(maxNo);
				}
			}

			// In the treasure shop, each chosen item is wrapped in a DataPack with option -1.
			if (type_ == TYPE_TREASURE_SHOP)
			{
				java.util.Vector doutupack = new java.util.Vector();
				for (int i = 0;i < sales.Size();i++)
				{
					system.billing.ui.BillingItem item = (system.billing.ui.BillingItem)sales.ElementAt(i);
					doutupack.Add(new DataPack(item).SetOption(-1));
				}
			}
		}

		/// <summary>
		/// ナイトロまでメーターを描画する </summary>
		/// <returns> 描画したボタンの右端のX座標 </returns>
		public int DrawNitroButton(Graphics g, int x, int y, Car car)
		{
			int interval = 11;
			int nitroTank = car.GetNitroTankNum();

			// メーター全体の幅を計算して、括弧分足す
			float[] pos = kairo.unity.ui.Graphics.GetAnchorPositionF(x, y, 10 + (nitroTank - 1) * interval, 16, 0);
			// The bar is 10 pixels plus 11 for each extra tank. For 3 tanks that gives 32, so the
			// button frame is 43 by 25, starting 5 left of and 4 above the anchored bar.
			int barWidth = (nitroTank - 1) * interval + 10;
			int barHeight = 16;

			int left = (int)pos[0] - 5;
			int top = (int)pos[1] - 4;
			int buttonWidth = barWidth + 11;
			int buttonHeight = 16 + 9;

			bool isTouch = view_.CheckTouch(TYPE_GARAGE, apdat_.garage_.IndexOf(car));
			int imgType = isTouch ? 3 : 0;

			// The frame is drawn at half scale, so the local widths are doubled: a left cap, a
			// repeated middle from +20 spanning buttonWidth*2-40, and a right cap at
			// buttonWidth*2. A touch adds 3 to the image index to pick the pressed images.
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
			int cx = left;
			int cy = top;
			g.BeginLocalCoordination(ref cx, ref cy);
			apdat_.resCom_.DrawSebAnchor(g, cx, cy, 184, imgType + 0, 0);
			apdat_.DrawSebRepeat(g, apdat_.resCom_, cx + 20, cy, 184, imgType + 1, (float)((buttonWidth * 2) - 40));
			apdat_.resCom_.DrawSebAnchor(g, cx + (buttonWidth * 2), cy, 184, imgType + 2, 4);
			g.EndLocalCoordination();
			g.PopMatrix();

			// A pressed button shifts the tanks down 1 pixel.
			int add = isTouch ? 1 : 0;
			if (nitroAnimCar_ == car)
			{
				// Eases from nitroAnimValue_ to car.nitro_ over 500 ms since nitroAnimationTime_.
				// Clearing nitroAnimCar_ when the target is reached makes later frames draw the
				// plain value (-1).
				int nitro = (int)Graph.Easing(nitroAnimValue_, car.nitro_, 500, JSystem.CurrentTimeMillis() - nitroAnimationTime_, 80);
				apdat_.DrawNitroTank(g, x, y + add, car, 1, nitro, 0, interval);
				if (nitro == car.nitro_)
				{
					nitroAnimCar_ = null;
				}
			}
			else
			{
				apdat_.DrawNitroTank(g, x, y + add, car, 1, -1, 0, interval);
			}

			// The touch id is the car's garage index. The returned right edge lets the caller
			// center the refill balloon over the button.
			surface.GameView.AddTouch(g, TYPE_GARAGE, left, top, buttonWidth, buttonHeight, apdat_.garage_.IndexOf(car), TouchOption.Create(4));
			return left + buttonWidth;
		}

		private void TYPE_RACE_READY_Draw(Graphics g)
		{
			EntryData entry = entry_;
			CircuitData circuit = circuit_;
			TeamData pTeam = apdat_.teamData_[0];

			// エントリーData
			int h = TYPE_TUNEUPD_MACHINE + qlist1_.Length * TYPE_ENTRY_MENU + 24 + (qlist1_.Length - 1) * 5;

			// サーキット名
			string subject = circuit.name_;
			// Entry types 1 and 7 name the race by circuit index: the last index gives the final
			// race, otherwise the number is 1-based, so nextCircuit_ 0 shows round 1.
			if (entry_.type_ == 1 || entry_.type_ == 7)
			{
				if (entry.nextCircuit_ == entry.circuits_.Length - 1)
				{
					subject = LT("ファイナルレース", subject);
				}
				else
				{
					subject = LT("第<0>戦 <1>", (entry.nextCircuit_ + 1) + "\t" + subject);
				}
			}
			else
			{
				subject = entry_.GetName(false, -1);
			}

			string title = LT("<0>に出発");
			if (type_ == 111)
			{
				title = LT("出場者の登録");
			}
			if (type_ == TYPE_RACE_READY_RETRY)
			{
				title = LT("レースのやり直し");
			}

			int h1 = 0;
			// The returned layout is used as top t1[6], right t1[7], bottom t1[8] and left t1[9].
			// The upper box ends 24 above the bottom, and pRight keeps the original bottom value
			// for the lower fuel strip.
			int[] t1 = DrawWindow(g, 218, h + h1, LT(title, subject), 8, 24, 21 + h1, 0);

			// 位置調整
			int topLine = t1[6];
			int pBottomLine = t1[8] - 24;
			int bottomLine = pBottomLine;
			int pRight = t1[8];

			// 全体の枠
			apdat_.DrawBox(g, t1[9], topLine, t1[7], pBottomLine);
			apdat_.DrawBox(g, t1[9], bottomLine, t1[7], pRight);
			// Marks the bottom of the list area. It is restored from pRight after the slots are
			// drawn.
			t1[8] -= 24;

			int left = t1[9] + 10;
			int h2 = GetBoxHeaderY(t1[6]);

			// width is the x of the divider between the left car column and the right status
			// columns.
			int width = left + TYPE_OFFER;

			// 内容の取得
			string[] captions = new string[]{ CarData.SPECKNAMES[1], CarData.SPECKNAMES[2], CarData.SPECKNAMES[3], LT("路面") };

			// ヘッダー
			Font font = g.GetFont(null);
			int pSize = font.GetSize();
			for (int i = 0;i < captions.Length;i++)
			{
				// Header captions are centered in evenly divided columns between width+5 and the
				// right edge+3.
				int[] p2 = apdat_.GetEvenlyDivisionArea(width + 5, t1[7] + 3, 0, i, captions.Length, true);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
				g.DrawString(captions[i], p2[0] + (p2[1] - p2[0]) / 2, h2, 2);
			}

			// リストから選択位置と選択状態を取得
			int selCar = list1_[0];
			// selTouch encodes slot*2 plus 0 for the driver row or 1 for the car row.
			int selTouch = list1_[1];

			// 表示
			h2 = t1[6] + 6;
			// Keeps the refill balloon to at most one slot per frame.
			bool isHideOver = false;
			for (int i = 0;i < qlist1_.Length;i++)
			{
				Group p2 = null;
				Car car = null;

				if (qlist1_[i][0] != -1)
				{
					p2 = apdat_.groups_[qlist1_[i][0]];
				}
				if (qlist1_[i][1] != -1)
				{
					car = apdat_.SearchGarage(qlist1_[i][1]);
				}

				int driverId = -1;
				if (p2 != null)
				{
					driverId = p2.GetDriverId();
				}

				// Midpoint of the left column, where the car or driver figure is centered.
				int p5 = left + (width - 5 - left) / 2;

				// 車
				if (car != null)
				{
					PaintChara chara;
					chara = new PaintChara();

					if (driverId != -1)
					{
						chara = new PaintChara(apdat_.characters_[driverId]);
					}

					int px2 = p5 - 1;
					int py2 = h2 + 32 + 10;

					int x = t1[9] + 6 + 1;
					apdat_.DrawDuraCircle(g, px2, py2, car.durability_, car.GetSpeck(0, true, true), 1.0f);
					int nitroX = DrawNitroButton(g, x - 10, h2 + 1 - 1, car);
					// The refill hint needs save flag TYPE_USE_TOOL set to 1, a nitro stock above
					// 0 and a car below its nitro maximum. It bobs 1 pixel every 4 frames.
					if (apdat_.save_.ints[TYPE_USE_TOOL] == 1 && !isHideOver && apdat_.GetNitro() > 0)
					{
						if (car.nitro_ < car.GetNitroMax())
						{
							Balloon balloon2 = new Balloon(LT("ﾀｯﾁで補充"), -15972869);
							balloon2.Draw(g, x - 10 + (nitroX - (x - 10)) / 2 - 2, h2 - loopCounter_ / 4 % 2);
							isHideOver = true;
						}
					}
					if (apdat_.Check(1048576))
					{
						apdat_.DrawCarKers(g, width - 18, h2 - 1, car, car.kers_, 0.0f, 0, 0.47f, 0);
					}
					apdat_.DrawCar(g, px2, py2, new PaintCar(car, 4, 0, 0, 0).SetLoop(loopCounter_), chara, 0, -1);
					// The estimate balloon is hidden while a touch is in progress.
					if (!view_.IsTouch())
					{
						DrawEntryEstimate(g, px2, py2 - 25, entry, team_, p2, car);
					}

					// 燃費
					int ndy = h2 + TYPE_OFFER;

					// Type 111 asks for the fuel cost with index -1, and other types use the
					// upcoming circuit.
					int fuelIdx = (type_ == 111 ? -1 : entry_.nextCircuit_);
					int fuelCost = entry_.GetFuelCost(fuelIdx, car);
					apdat_.DrawNumFuel(g, fuelCost, width - 5, ndy, apdat_.itemData_[3], TYPE_DEVELOPED_PARTS);
				}
				else if (driverId != -1)
				{
					// A driver without a car is shown as a standing character instead.
					apdat_.DrawChara(g, p5, h2 + TYPE_EMPROY_GROUP + 8, 1, apdat_.GetBodyFrame(1, loopCounter_), apdat_.characters_[driverId], 8, -1);
				}

				// 外枠
				surface.GameView.AddTouch(g, 3, left - 7, h2 + 15, width - left + 5, TYPE_TRAINING, 0x150000 | i, TouchOption.Create(2048).Keys(67108864).Margin(5, 5, 5, 5));

				// An empty slot shows only its 1-based slot label. A filled slot with a car shows
				// three numeric specs and a road compatibility icon in the fourth column.
				if (car == null && driverId == -1)
				{
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_OFFER, 100, 200));
					g.DrawString(LT("<0>台目の出場枠", (long)(i + 1)), width + (t1[7] - width) / 2, h2, 2);
				}
				else
				{
					// ステータス
					int[] specks = new int[]{ 1, 2, 3, 22 + entry.GetRoad(-1) };

					if (car != null)
					{
						for (int j = 0;j < captions.Length;j++)
						{
							int[] area = apdat_.GetEvenlyDivisionArea(width + 5, t1[7] + 3, 0, j, specks.Length, true);
							if (j <= 2)
							{
								apdat_.DrawNumImage(g, 23, (long)car.GetSpeck(specks[j], true, true), area[0] + (area[1] - area[0]) / 2, h2, 0, 2);
							}
							else
							{
								int px2 = apdat_.GetCompatiRank(car.GetSpeck(specks[j], true, true));
								apdat_.resCom_.DrawSeb(g, area[0] + (area[1] - area[0]) / 2 - 7, h2 - 3, TYPE_MACINE_MENU, px2);
							}
						}
					}
				}
				// Each slot takes 20 for the status row, 2 after the divider and 20 for each of
				// the two rows, for 62 in all, plus a 5-pixel gap except after the last slot.
				h2 += 20;

				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT));
				g.DrawLine(width, h2 - 5, t1[7] - 3, h2 - 5, 1);
				h2 += 2;

				// ディレクター
				int w2 = width + 5 + 24 - 5;
				w2 += (t1[7] - 5 - w2) / 2;

				// 人、車
				for (int j = 0;j < 2;j++)
				{
					bool drawTouchFlag = selTouch / 2 == i && selTouch % 2 == j;

					// 名前表示
					string name = string.Empty;
					bool isName = false;
					if (qlist1_[i][j] != -1)
					{
						if (j == 0 && p2 != null)
						{
							name = p2.GetDriver().name_;
							isName = true;
						}
						else if (j == 1 && car != null)
						{
							name = car.name_;
							isName = true;
						}
					}

					// + binds tighter than |, so the id is 0xC0000 plus i*2+j; for example, slot
					// 1's car row gives 0xC0003.
					int touchId = 0xC0000 | (0 | j + i * 2);
					int px2 = width + 10;
					int py2 = h2;
					int bw = t1[7] - 10 - px2;
					int bh = 18;
					// The driver row sits 2 pixels higher and the car row 1 pixel higher.
					if (j == 0)
					{
						py2 -= 2;
					}
					else
					{
						py2--;
					}

					// 輪郭
					apdat_.DrawSeb3Piece(g, apdat_.resCom_, px2, py2, 180, j * 3, bw, 0);

					// アイコン
					int iconX = px2 + 5;
					if (j == 0 && p2 != null)
					{
						apdat_.DrawChara(g, iconX + 8, py2 + 16, 0, 2, p2.GetDriver(), 0, -1);
					}
					else if (j == 1 && car != null)
					{
						apdat_.DrawIcon(g, iconX, py2, car, true);
					}
					iconX += 20;

					g.SetColor(30, 30, 30);
					if (isName)
					{
						// The name is limited to the width from the icon's right side to 2 pixels
						// inside the frame.
						g.DrawText(name, iconX, py2 + 3, px2 + bw - 2 - iconX, 0);
					}

					surface.GameView.AddTouch(g, 2, px2, py2, bw, bh, touchId);
					if (qlist1_[i][j] == -1)
					{
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT));
					}
					else
					{
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
					}

					h2 += 20;
				}
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT));
				g.DrawLine(t1[9] + 2, h2, t1[7] - 3, h2, 1);
				if (i != qlist1_.Length - 1)
				{
					h2 += 5;
				}
			}

			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT, TYPE_FRIENDAUB_EDIT));
			// A vertical divider runs from the top of the list to the end of the last slot.
			g.DrawLine(width, t1[6] + 2, width, h2, 1);

			// Switches t1 to the lower strip for the fuel line and the footer.
			t1[6] = bottomLine;
			t1[8] = pRight;

			h2 = t1[6] + 6;
			apdat_.resGame_.DrawSeb(g, t1[9] + 10, h2 - 2, TYPE_TUNEUP_GROUP);

			// 消費
			string s1 = LT("消費");
			int idx = entry_.nextCircuit_;
			g.SetColor(TYPE_OFFER, 100, 200);
			g.DrawString(s1, t1[9] + 25, h2);
			// In the USA locale, the needed fuel follows the slash and the current stock is drawn
			// before it. Otherwise the stock follows the slash and the need is drawn before it.
			// Both parts are right-aligned at the right edge-10 and turn red when the stock is
			// below the need.
			int more = GetEntryFuelCost();
			if (Language.IsUSA())
			{
				// 消費
				string strFuel = " / " + CarData.GetSpeckText(7, more, true, true);
				g.SetColor(30, 30, 30);
				if (apdat_.GetFuel() < more)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(strFuel, t1[7] - 10, h2, 4);
				g.SetColor(0, 0, 255);
				if (apdat_.GetFuel() < more)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(Comma(main.AppData.ChangeMeasurementSystem(apdat_.GetFuel(), apdat_.itemData_[3].unit_)), t1[7] - 10 - g.StringWidth(strFuel), h2, 4);
			}
			else
			{
				// 消費
				string strFuel = " / " + CarData.GetSpeckText(7, apdat_.GetFuel(), true, true);
				g.SetColor(0, 0, 255);
				if (apdat_.GetFuel() < more)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(strFuel, t1[7] - 10, h2, 4);
				g.SetColor(30, 30, 30);
				if (apdat_.GetFuel() < more)
				{
					g.SetColor(255, 0, 0);
				}
				g.DrawString(Comma(main.AppData.ChangeMeasurementSystem(more, apdat_.itemData_[3].unit_)), t1[7] - 10 - g.StringWidth(strFuel), h2, 4);
			}

			// When fuel is short, character 0 is drawn as touch target 0x140000, blended while
			// pressed.
			if (apdat_.GetFuel() < GetEntryFuelCost())
			{
				int pLeft = t1[9] + 7;
				int pBottom = h2 + 17;
				int touchId;
				touchId = 0x140000;
				bool isPointer = view_.CheckTouch(3, touchId);

				if (isPointer)
				{
					g.PushBlendMode(1, 255, 255, 255, 128);
				}
				apdat_.DrawResident(g, pLeft, pBottom, 1, 1, apdat_.characters_[0]);
				if (isPointer)
				{
					g.PopBlendMode();
				}

				surface.GameView.AddTouch(g, 3, pLeft - 10, pBottom - 20, 20, 20, touchId, TouchOption.Create().Keys(33554432).Margin(15, 15, 15, 15));

				// ポインタ
				if (!isPointer)
				{
					int pLeft2 = pLeft;
					// The hint bubble bobs 1 pixel every 10 frames and is drawn only while the
					// character is not pressed.
					int pBottom2 = pBottom - 16 - loopCounter_ / 10 % 2;

					g.PushMatrix(Matrix.Scale(0.67f, 0.67f, 0, 0));
					g.BeginLocalCoordination(ref pLeft2, ref pBottom2);
					string pString = LT("私をタッチ");
					int pStringWidth = g.StringWidth(pString);
					apdat_.DrawFukidashiWindow(g, pLeft2, pBottom2, pStringWidth - 2, true);
					pLeft2 -= pStringWidth / 2;
					pBottom2 -= 15;
					g.SetColor(208, 214, 192);
					// The text is drawn twice, 1 pixel apart in two colors, to give a shadow.
					g.DrawString(pString, pLeft2, pBottom2 + 1);
					g.SetColor(255, 75, 55);
					g.DrawString(pString, pLeft2, pBottom2);
					g.EndLocalCoordination();
					g.PopMatrix();
				}
			}

			h2 = GetBoxFooterY(t1[8]);

			int commandX = TYPE_PARTS_INFO;

			// ショップへ
			if (apdat_.mapFactory_.modelBuildings_[216].Count > 0 || apdat_.mapFactory_.modelBuildings_[217].Count > 0)
			{
				int sw = 50;
				int sh = 25;
				int sx = t1[9] - 7;
				int sy = t1[8] + 1;
				bool isTouch = view_.CheckTouch(TYPE_SALE_CAR);
				int add = isTouch ? 3 : 0;

				g.PushMatrix(Matrix.ScaleTemporary(0.36f, 0.36f, 0, 0));
				int cx = sx;
				int cy = sy;
				g.BeginLocalCoordination(ref cx, ref cy);
				apdat_.resCom_.DrawSebAnchor(g, cx, cy, 184, add + 0, 0);
				apdat_.DrawSebRepeat(g, apdat_.resCom_, cx + 20, cy, 184, add + 1, (float)((sw * 2) - 40));
				apdat_.resCom_.DrawSebAnchor(g, cx + (sw * 2), cy, 184, add + 2, 4);
				g.EndLocalCoordination();
				g.PopMatrix();

				cx = sx + (int)(sw * 0.36f) / 2 + 1;
				cy = sy + sh - 17;

				List<ChipModel> cms = new List<ChipModel>();
				if (apdat_.mapFactory_.modelBuildings_[216].Count > 0)
				{
					cms.Add(apdat_.chipModels_[216]);
				}
				if (apdat_.mapFactory_.modelBuildings_[217].Count > 0)
				{
					cms.Add(apdat_.chipModels_[217]);
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.25f, 0.25f, 0, 0));
				g.BeginLocalCoordination(ref cx, ref cy);
				int adjustX = 0;
				int adjustY = isTouch ? 1 : 0;
				// Icons are at 0.25 scale and 48 local units apart, and two icons shift left by 24
				// to stay centered.
				if (cms.Count >= 2)
				{
					adjustX = -24;
				}
				for (int i = 0;i < cms.Count;i++)
				{
					int count = 0;
					foreach (Building building in apdat_.mapFactory_.modelBuildings_[cms[i].id_])
					{
						// Stock is summed only over buildings that are not constructing or
						// upgrading, and zero stock draws the icon with blend mode 3.
						if (building != null && !building.IsConstructing() && !building.isUpgrade_)
						{
							count += building.stock_;
						}
					}
					if (count <= 0)
					{
						g.PushBlendMode(3, 0);
					}
					apdat_.DrawChipModel(g, cms[i], cx + adjustX + i * 48, cy + adjustY, true, false);
					if (count <= 0)
					{
						g.PopBlendMode();
					}
				}
				g.EndLocalCoordination();
				g.PopMatrix();

				surface.GameView.AddTouch(g, TYPE_SALE_CAR, sx, sy, sw, sh);
				// Moves the start command 10 to the right when the shop button takes space.
				commandX += 10;
			}

			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			bool flag2 = false;
			for (int i = 0;i < qlist1_.Length;i++)
			{
				if (qlist1_[i][0] != -1 && qlist1_[i][1] != -1)
				{
					flag2 = true;
				}
			}
			// If no slot has both a driver and a car, the command text is drawn gray.
			if (!flag2)
			{
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT, TYPE_MATCHRACE_RESULT));
			}
			if (type_ == TYPE_RACE_READY_RETRY)
			{
				int[] p2 = DrawCommand(g, LT("レースを再開する"), commandX, h2 + h1, 2, true, 10, false);
				// Both command labels share id 0xD0000 | slots*2, so 3 slots give 0xD0006.
				surface.GameView.AddTouch(g, 2, p2[0], p2[1], p2[2], p2[3], 0xD0000 | qlist1_.Length * 2);
			}
			else
			{
				int[] p2 = DrawCommand(g, LT("出発する"), commandX, h2 + h1, 2, true, 10, false);
				surface.GameView.AddTouch(g, 2, p2[0], p2[1], p2[2], p2[3], 0xD0000 | qlist1_.Length * 2);
			}
		}
	}
}
