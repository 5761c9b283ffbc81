using System;
using System.Collections.Generic;

namespace form
{
	// サブ画面描画用
	public partial class SubForm : MyFormBase , java.lang.JRunnable
	{
		// 建築リスト表示
		private void TYPE_BUILD_Draw(kairo.unity.ui.Graphics g)
		{
			var origX = -26;
			var origY = 2 + 2;

			++frame_;
			if (frame_ > 3)
				frame_ = 3;

			var x = origX + 64;
			var y = origY + 24;
			var e = frame_;
			
			g.SetColor(61,60,56);
			g.DrawRect(x - 1, y - 1, 168 * e / 3, 188 * e / 3);
			g.SetColor(177,178,180);
			g.DrawRect(x, y, 166 * e / 3, 186 * e / 3);
			g.SetColor(209,210,211);
			g.DrawRect(x, y, 166 * e / 3 - 1, 186 * e / 3 - 1);
			
			// 大カテゴリ選択
			string[] category2 = { LT("環境 "), LT("貯蔵 "), LT("施設 ") };
			int[] category3 = { 0, 1, 2 };		// 施設リストと対になるカテゴリ

			var workerCnt = apdat_.GetIdleCarpenters();
			for (var i = 0; i < category2.Length; i++)
			{
				int wid = (int)((1000 * (long)frame_) / 3);

				x = origX + 66 + 53 * i;
				category2[i] = LT(category2[i]).Trim();
				var wp = apdat_.DrawSeb(null, x, origY + 20 + 6, apdat_.resCom_.seb[TYPE_GARAGE_LIST], apdat_.resCom_.img, (i == buildCategory_ ? 1 : 0), wid, wid);
				if (i == 2)
				{
					wp[2] += 5;
				}
				g.SetColor(236,238,238);
				g.FillRect(wp[0] - 1, wp[1] - 1, wp[2] + 2, wp[3] + 2);
				apdat_.DrawSeb(g, x, origY + 20 + 6, apdat_.resCom_.seb[TYPE_GARAGE_LIST], apdat_.resCom_.img, (i == buildCategory_ ? 1 : 0), wid, wid);
				if (i == buildCategory_)
				{
					g.SetColor(255,237,237);
					g.DrawString(category2[i], x + 26, origY + 31 - 2, 2);
				}
				else
				{
					g.SetColor(145,156,178);
					g.DrawString(category2[i], x + 26, origY + 31 - 2, 2);
				}
				
				var newf = false;
				for (int j = 0; j < apdat_.chipModels_.Length; j++)
				{
					if (apdat_.chipModels_[j] == null || apdat_.chipModels_[j].new_ == false)
						continue;
					if (apdat_.chipModels_[j].category_ == category3[i])
					{
						newf = true;
						break;
					}
				}
				if (newf)
				{
					apdat_.resCom_.DrawSeb(g, x + 3, origY + 29 - 5, 16);
				}

				if (i != buildCategory_ && i == 2 && apdat_.IsTouchGuideVisible(10))
				{
					apdat_.DrawTouchGuide(g, x + 26, origY + 30, 2);
				}
			}
			
			// 建築予約アイテム表示
			for (var i = 0; i < 6; i++)
			{
				int wid = (int)((1000 * (long)frame_) / 3);
				var j = i % 2;
				var k = i / 2;
				var n = (k == 2) ? 4 : 2;
				var c = apdat_.DrawSeb(null, origX + 69 + 78 * j - 2, origY + 49 + 54 * k - 3, apdat_.resCom_.seb[TYPE_GARAGE_LIST], apdat_.resCom_.img, n + (select_ == scrollValue_ * 2 + i ? 1 : 0), wid, wid);
				
				if (j == 0)
				{
					c[0] -= 1;
					c[2] += 1;
				}
				if (j == 1)
				{
					c[2] += 7;
				}
				if (k == 2)
				{
					c[3] += 1;
				}
				
				g.SetColor(236,238,238);
				g.FillRect(c[0] - 1, c[1] - 1, c[2] + 2, c[3] + 2);
				apdat_.DrawSeb(g, origX + 69 + 78 * j - 2, origY + 49 + 54 * k - 3, apdat_.resCom_.seb[TYPE_GARAGE_LIST], apdat_.resCom_.img, n + (select_ == scrollValue_ * 2 + i ? 1 : 0), wid, wid);
				surface.GameView.AddTouch(g, 11, origX + 66 + 78 * j, origY + 46 + 54 * k, 79 * frame_ / 3, 56 * frame_ / 3, 131072 | (scrollValue_ * 2 + i), kairo.unity.surface.TouchOption.Create(16).Margin(j == 0 ? 10 : 0, 0, 0, 0));
				var idx = scrollValue_ * 2 + i;
				if (idx < buildList_[buildCategory_].Length)
				{
					g.SetClip(origX + 69 + 78 * j, origY + 49 + 54 * (i / 2) - 1, 73 * frame_ / 3, 51 * frame_ / 3);
					x = origX + 69 + 78 * j + 9 - 2;
					y = origY + 49 + 54 * k + 44 - 2 - 25;
					var x2 = x;
					var y2 = y;
					int[] entry = buildList_[buildCategory_][idx];
					if (entry[0] == -1)
					{
						apdat_.resGame_.seb[54].Draw(g, x, y, apdat_.resGame_.img, -1);
					}
					else if (entry[0] == -2)
					{
						apdat_.resGame_.seb[TYPE_TUNEUPD_MACHINE].Draw(g, x - 6, y + 10, apdat_.resGame_.img, -1);
					}
					else
					{
						var chipModel = apdat_.chipModels_[entry[1]];
						var w = chipModel.GetWidthNum() - 1;
						var h = chipModel.GetHeightNum() - 1;

						var xPos = x - ( - w + h) * 30 / 2;
						var yPos = y - ( - w - h) * 15 / 4;

						apdat_.DrawChipModel(g, chipModel, xPos, yPos);
						
						if (workerCnt <= 0 && chipModel.GetBuildTime() > 0 || chipModel.Check(64L) && entry[0] <= 0)
						{
							g.SetColor(0, 0, 0, TYPE_MATCHRACE_RESULT);
							g.FillRect(origX + 69 + 78 * j - 5, origY + 49 + 54 * k - 5, 88, 64);
						}

						// 建築予定表示
						if (chipModel.GetBuildTime() > 0)
						{
							g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.5f, 0.5f, 0, 0));
							apdat_.resCom_.DrawSeb(g, x2 + 2, y2 + 54 - 14 + 1, TYPE_TREASURE_SHOP);
							g.PopMatrix();
							
							var pStr = main.AppData.GetTimeTextUnit(chipModel.GetBuildTime(), true, 2, false, ' ');
							g.PushFont(8);
							g.SetColor(0, 0, 0);
							g.DrawString(pStr, x2 + 2 + 7 + 1 + 0.5f, y2 + 54 - 14 + 0.5f);
							g.SetColor(255, 255, 255);
							g.DrawString(pStr, x2 + 2 + 7 + 1, y2 + 54 - 14);
							g.PopFont();
						}
						if (workerCnt <= 0 && chipModel.GetBuildTime() > 0)
						{
							apdat_.resCom_.DrawSebAnchor(g, x2 + 78 - 5, y2 + 54 - 5, TYPE_RIVALRACE_ENTRY, 0, TYPE_DEVELOPED_PARTS);
						}
						
						// 新規
						if (apdat_.chipModels_[chipModel.id_].new_)
						{
							apdat_.resCom_.DrawSeb(g, origX + 69 + 78 * j + 2, origY + 49 + 54 * (i / 2) + 3, 16);
						}
						if (chipModel.Check(64L))
						{
							x = origX + 69 + 78 * j + 73;
							y = origY + 49 + 54 * (i / 2);
							apdat_.DrawNumImage(g, 26, ":" + entry[0], x - 2, y + 3, 2, 4);
						}
						if (chipModel.HasLevel() && chipModel.stocks_.Count > 0)
						{
							x = origX + 69 + 78 * j + 78 - 6;
							y = origY + 49 + 54 * k + 54 - 6;
							g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.8f, 0.8f, 0, 0));
							apdat_.DrawNumImage(g, TYPE_COMPOSE_EXECUTE, chipModel.stocks_[0].Level, x, y, 0, TYPE_DEVELOPED_PARTS);
							x -= (int)(main.Util.GetNumFigures(chipModel.stocks_[0].Level) * 8 * 0.8f + 2);
							apdat_.resCom_.DrawSebAnchor(g, x, y, 50, 68);
							g.PopMatrix();
						}
						if (apdat_.IsTouchGuideVisible(10) && chipModel.id_ == 216)
						{
							g.ClearClip();
							apdat_.DrawTouchGuide(g, origX + 69 + 78 * j + 39, origY + 49 + 54 * k + 10, 2);
						}
					}
					g.ClearClip();
				}
			}
			surface.GameView.AddTouch(g, 14, origX + 64 + 164 - 6 + 1, origY + 46 + 1, 3, 163, 262144, kairo.unity.surface.TouchOption.Create(new int[] { (int)(buildList_[buildCategory_].Length + 1) / 2, 3, 131072 } ));
			for (int m = 0; m < 3; m++)
			{
				surface.GameView.AddTouch(g, 3, origX + 66 + 53 * m, origY + 20 + 6, 54, 25, 327680 | m, kairo.unity.surface.TouchOption.Create().Margin(0, 0, 30, 0).Keys(67108864));
			}

			//前へ移動
			surface.GameView.AddTouch(g, 18, origX + 64 + 10 - loopCounter_ % 20 / 5 - 5, origY + 31 + 4, apdat_.resCom_.seb[5], 3, 16, kairo.unity.surface.TouchOption.Create().Margin(50, -10, 20, 0));
			//後へ移動
			surface.GameView.AddTouch(g, 18, origX + 64 + 164 - 10 + loopCounter_ % 20 / 5, origY + 31 + 4, apdat_.resCom_.seb[5], 1, 18, kairo.unity.surface.TouchOption.Create().Margin(-10, 50, 20, 0));


			// 選択表示
			int m2 = (select_ - scrollValue_ * 2) % 2;
			int n2 = (select_ - scrollValue_ * 2) / 2;
			apdat_.resCom_.seb[0].Draw(g, origX + 135 + 78 * m2, 80 + 54 * n2 - 2, apdat_.resCom_.img, -1);
			
			// ウィンドウ表示終了		
			view_.EndWindow();
			
			// 標準UIスケールに戻して画面下部描画
			int ox = g.GetOriginX();
			int oy = g.GetOriginY();
			g.SetOrigin(0, 0);
			int goh = view_.GetGameHeight();
			y = goh - 14;
			
			apdat_.resGame_.DrawSebAnchor(g, 0, goh, 71, 64);
			g.PushFont(10);
			
			if (select_ < buildList_[buildCategory_].Length)
			{
				var d = buildList_[buildCategory_][select_];
				string str = string.Empty;
				var cost = -1;
				data.ChipModel chipModel = null;
				if (d[0] == -1)
					str = LT("撤去");
				else if (d[0] == -2)
				{
					str = LT("配置替え");
					cost = 0;
				}
				else
				{
					chipModel = apdat_.chipModels_[d[1]];
					str = chipModel.name_;
					cost = chipModel.buildCost_;
				}
				
				g.SetColor(255, 255, 255);
				g.DrawString(str, 8, y);
				if (cost != -1)
				{
					g.SetColor(255, 255, 255);
					if (!apdat_.CheckMoney(cost))
						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(200, 0, 0));
					g.DrawString(YEN(cost), view_.GetGameWidth() - 8, y, 4);
				}
			}
			
			g.PopFont();
			g.SetOrigin(ox, oy);
		}


		// Tストア表示
		private void TYPE_STORE_Draw(kairo.unity.ui.Graphics g)
		{
			int w = 218;	// 240
			int h = 208;

			int mode = 0;
	
			// 出現演出
			if (type_ == TYPE_STORE)
				h = kairo.unity.graph.Graph.Easing(h / 10, h, 5, frame_, 80);
			
			var title = type_ == TYPE_STORE ? LT("持ち物") : LT("倉庫に入りきらない持ち物");
			if (type_ == TYPE_EVOLUTION_SELECT)
				title = LT("進化選択");
			var w2 = DrawWindow(g, w, h + mode, title, 8, 24, 21, 4);
			if (type_ == TYPE_STORE && frame_ < 5)
				return;
			
			var list = dataTable_[page_].List;
			
			// X位置を取得
			var x = w2[9] + 15;
			var y = GetBoxHeaderY(w2[6]);
			
			// 全部ボタン
			if (type_ == TYPE_STORE || type_ == TYPE_EVOLUTION_SELECT)
			{
				g.PushImageClip(w2[3] - 1, w2[0] + 1, w2[4] + 2, w2[6] - w2[0] - 1);
				apdat_.resCom_.DrawSeb(g, w2[3] - 1, w2[0] + 1, 111, mode); //全部ボタン左半分
				g.PopImageClip();

				g.PushClip(w2[3], w2[0], w2[4], w2[6] - w2[0]);
				swipeBox_.Draw(g, w2[3] - 1, w2[0], w2[4] + 2, w2[6] - w2[0]);
				g.PopClip();
				DrawSwipeScroll(g, w2, swipeBox_);
			}
			else
			{
				apdat_.resGame_.DrawSeb(g, w2[9], y - 4, TYPE_OFFER, mode);
				var wt = main.AppData.GetTimeTextUnit(store_.GetCollectTime(), true, 2, false, ' ');
				g.SetColor(TYPE_OFFER, 100, 200);
				g.DrawString(LT("", wt), w2[9] + 25, y);
			}
			DrawScroll(g, w2, list.Count, 6, 0, 131072);


			// 1つ目のリスト位置を取得
			y = w2[6] + 8;
			
			// リスト描画
			int idx = -1;
			for (int i = scrollValue_; i < scrollValue_ + 6; i++)
			{
				if (i >= list.Count)
					break;
				
				var ti = list[i];
				var hilight = select_ == i;
				
				// 文字色を決める
				var col = hilight ? main.AppData.COLOR_SELECT_TEXT : kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30);
				if (type_ == TYPE_EVOLUTION_SELECT)
				{
					if (ti.opt_ == null || ti.opt_[0] != 0)
						col = kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128);
				}
				if (ti.num_ <= 0)
					col = kairo.unity.ui.Graphics.GetColorOfRGB(128, 128, 128);
				
				var right = w2[7] - 10;

				
				// 選択中色
				if (hilight)
				{
					var left = x + 20;
					g.SetColor(main.AppData.COLOR_SELECT_BG);
					g.FillRect(left - 1, y - 1, right - left + 2, 14);
				}

				kairo.unity.surface.TouchOption option = null;
				if (ti.type_ == 1 || type_ == TYPE_EVOLUTION_SELECT)
					option = kairo.unity.surface.TouchOption.Create(16);
				surface.GameView.AddTouch(g, 11, x + 20 - 1, y - 1, right - (x + 20) + 2, 14, 131072 | i, option);

				var rank = -1;
				var level = -1;
				var weight = -1;
				var isNew = false;
				if (ti.type_ == 4)
				{
					data.ItemData itemData = ti.Get<data.ItemData>();
					
					// アイコン描画
					apdat_.DrawIcon(g, x, y - 2, itemData);
					
					// 名前描画
					g.PushFont(10);
					g.SetColor(col);
					g.DrawString(itemData.name_, x + 20, y + 1, 17);
					
					if (ti.num_ > 0 && itemData.IsUsable())
					{
						var px = x + 110;
						var py = y - 1;

						var sw = apdat_.resCom_.seb[TYPE_RIVALRACE_RESULT].GetBoundingRect()[2];
						var sh = apdat_.resCom_.seb[TYPE_RIVALRACE_RESULT].GetBoundingRect()[3];
						var touched = view_.CheckTouch(3, 131072 | i);
						if (touched)
							g.PushBlendMode(1, 255, 255, 255, TYPE_MATCHRACE_RESULT);
						apdat_.resCom_.DrawSeb(g, px, py, TYPE_RIVALRACE_RESULT);
						if (touched)
							g.PopBlendMode();
						surface.GameView.AddTouch(g, 3, px, py, sw, sh, 131072 | i, kairo.unity.surface.TouchOption.Create().Keys(1<<25).Margin(10, 10, 3, 3));
					}

					g.SetColor(col);
					g.DrawString(itemData.GetNumText(ti.num_), right, y + 1, 4);
					
					itemData.read_ = true;
					isNew = itemData.storeNew_;
					
					g.PopFont();
				}
				else if (ti.type_ == 1)
				{
					game.Parts part = ti.Get<game.Parts>();
					
					// アイコン描画
					apdat_.DrawIcon(g, x, y - 2, part, true, true);
					
					// 名前とレベル描画
					g.PushFont(10);
					
					var drawInfoOrigX = x + 20;	// 名前と性能
					
					if (mode_ == 0)
					{
						g.SetColor(col);
						main.GraphicsExtensions.DrawString(g, ti, drawInfoOrigX, y, 0);
						
						g.SetColor(TYPE_OFFER, 100, 200);
						g.DrawText(part.GetPartsType().name_, w2[7] - 70 - 21, y, 42, 2);
						if (part.HasLevel())
						{
							apdat_.DrawSebLevel(g, w2[7] - 32, y, part.GetRare(), 4);	// レアリティアイコン
							apdat_.DrawLevel(g, right, y, part, part.level_, 4);	// レベルnum
						}
					}
					else
					{
						g.PushClip(drawInfoOrigX, y - 2, 60, 14);
						g.SetColor(col);
						main.GraphicsExtensions.DrawString(g, ti, drawInfoOrigX, y, 0);
						g.PopClip();
						
						// 性能値分ループ
						var partsData = part.GetData();
						
						var width = 45;
						var x2 = right - width;
						x2 -= (width + 5) * main.AppData.ClampMax(partsData.displayPerformances_.Length - 1, 1);
						for (var j = 0; j < partsData.displayPerformances_.Length; j++)
						{
							var f = this.DrawPartsPerfomanceInfo(g, x2, y, width, partsData.displayPerformances_[j], part);
							if (!f)
								break;
							x2 += width + 5;
						}
					}
					
					if (apdat_.CheckWorkEvolution(ti))
						apdat_.DrawWorkEvolutionMark(g, w2[9] - 8, y - 3, ti);

					part.GetData().read_ = true;
					isNew = part.GetData().new_;
					
					g.PopFont();
					
					// 重量を取得
					weight = part.GetWeight();
					
					// 装着中車のアイコン
					var car = part.GetEquipCar();
					if (car != null)
						apdat_.DrawIcon(g, w2[9] - 6, y - 2, car, true);
					
					if (idx == -1 && part.IsCompose() && apdat_.IsTouchGuideVisible(24))
						idx = y;
				}
				else if (ti.type_ == 9)
				{
					game.CarKit carKit = ti.Get<game.CarKit>();
					game.Car car = carKit.GetCar();
					data.CarData carData = car.GetData();
					
					// アイコン描画
					apdat_.DrawIcon(g, x, y - 2, carKit);
					
					// 名前描画
					g.PushFont(10);
					g.SetColor(col);
					g.DrawString(carKit.GetName(true), x + 20, y + 1, 17);
					
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(carKit.GetBodyStyle().omit_, w2[7] - 70, y + 1, 2);
					
					// 色のランクとレベルの値
					rank = (int)carKit.GetRank();
					level = carKit.level_;
					
					// 新規フラグ
					carData.read_ = true;
					isNew = carData.new_;
					
					g.PopFont();

					weight = carKit.GetWeight();
				}
				else if (ti.type_ == 3)
				{
					game.Car car = ti.Get<game.Car>();
					data.CarData carData = car.GetData();
					
					// アイコン描画
					apdat_.DrawIcon(g, x, y - 2, car, true);
					
					// 名前描画
					g.PushFont(10);
					g.SetColor(col);
					g.DrawString(car.name_, x + 20, y + 1, 17);
					
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(car.GetBodyStyle().omit_, w2[7] - 70, y + 1, 2);
					
					// 色のランクとレベルの値
					rank = (int)car.GetRank();
					level = car.level_;
					
					// 新規フラグ
					carData.read_ = true;
					isNew = carData.new_;
					
					g.PopFont();

					weight = car.GetWeight();
				}
				
				// ランクマーク描画
				if (rank != -1)
				{
					apdat_.resGame_.DrawSebAnchor(g, w2[7] - 30, y + 2, TYPE_DUMMY2, 4);
					apdat_.resCom_.DrawSebAnchor(g, w2[7] - 10, y, 100, rank, 4);
				}
				
				if (apdat_.CheckWorkEvolution(ti))
					apdat_.DrawWorkEvolutionMark(g, w2[9] - 8, y + 14, ti, 64);

				if (isNew)
				{
					apdat_.DrawNew(g, x - 6, y - 2, 0, 0.67f);
				}
				
				y += 20;
			}
			
			// 溶接機が使える場合の矢印描写
			if (idx != -1)
				apdat_.DrawTouchGuide(g, w2[9] + 120, idx + 5, 3);

			// メッセージ位置取得
			y = w2[8] - 19;
			
			g.SetColor(main.AppData.COLOR_RULED_LINE);
			g.DrawLine(w2[9] + 2, y, w2[7] - 3, y, 1);
			y += 4;
			
			// メッセージ描画
			string str = null;
			if (0 <= select_ && select_ < list.Count)
			{
				if (list[select_].type_ == 4)
				{
					data.ItemData itemData = list[select_].Get<data.ItemData>();
					this.DrawItemInfo(g, w2[9] + 5, y, w2[10] - 10, itemData);
					str = itemData.GetExplain();
				}
				else if (list[select_].type_ == 1)
				{
					game.Parts part = list[select_].Get<game.Parts>();
					this.DrawPartsInfo(g, w2[9] + 5, y, w2[10] - 10, part, null);
					str = part.GetExplain();
				}
				else if (list[select_].type_ == 9)
				{
					game.CarKit carKit = list[select_].Get<game.CarKit>();
					this.DrawCarKitInfo(g, w2[9] + 5, y, w2[10] - 10, carKit);
					str = LT("キットを使って新車を作れます");
				}
				else if (list[select_].type_ == 3)
				{
					game.Car car = list[select_].Get<game.Car>();
					this.DrawCarInfo(g, w2[9] + 5, y, w2[10] - 10, car);
				}
			}

			// 文章終端位置取得
			y = GetBoxFooterY(w2[8]);
			g.SetColor(TYPE_OFFER, 100, 200);

			
			// あと何回文言
			if (type_ == TYPE_EVOLUTION_SELECT)
			{
				if (0 <= select_ && select_ < list.Count)
				{
					var ti = list[select_];
					
					x = w2[9];
					
					g.PushFont(10);
					g.SetColor(TYPE_OFFER, 100, 200);
					if (ti.type_ == 3 || ti.type_ == 9)
					{
						data.BodyStyleData bodyStyle = null;
						if (ti.type_ == 3)
							bodyStyle = ti.Get<game.Car>().GetBodyStyle();
						else
							bodyStyle = ti.Get<game.CarKit>().GetBodyStyle();

						apdat_.DrawIcon(g, x, y - 2, apdat_.skillData_[bodyStyle.masterly_]);
						g.DrawText(bodyStyle.name_, x + 20, y + 1, 42, 0);
					}
					else
					{
						data.PartsTypeData partsType = ti.Get<game.Parts>().GetPartsType();
						apdat_.DrawIcon(g, x, y - 2, partsType);
						g.DrawText(partsType.name_, x + 20, y + 1, 42, 0);
					}
					
					int keepGrade, markIndex;
					var v = this.GetGrade(ti, out keepGrade, out markIndex);
					x = w2[7] - 90;
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(LT("まで"), x + 11 - 1, y + 1);
					if (keepGrade <= 0)
					{
						g.SetColor(30,30,30);
						g.DrawString("--", x, y + 1, 2);
					}
					else if (ti.type_ == 1)
					{
						apdat_.DrawNumImage(g, 178, ":", keepGrade, string.Empty, x, y, 0, 2);
					}
					else
					{
						apdat_.resCom_.DrawSebAnchor(g, x, y, TYPE_CAR_COLOR_SELECT, keepGrade, 2);
					}
					g.SetColor(TYPE_OFFER, 100, 200);
					g.DrawString(LT("進化"), x - 11, y + 1, 4);
					
					apdat_.resCom_.DrawSebAnchor(g, w2[7] - 30, y - 2, TYPE_RESEARCH_GROUP, 4);
					if (markIndex != -1)
						apdat_.DrawPointNum(g, w2[7] - 5, y, markIndex, 4, !apdat_.CheckPoint(markIndex));
					
					g.PopFont();
				}
			}
			else if (str != null)
				g.DrawString2(str, 120, y, 2);
		}
	}
}
