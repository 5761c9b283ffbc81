/*
 * Draws several SubForm screens: the acquisition announcement for a new item or race, the event
 * screen, the talk and letter windows, the sub-menus, the main menu with its entry reminders, and
 * the in-scene dialog. The acquisition and event screens draw nothing unless this form is on top.
 * Both advance frame_ on every draw; that counter widens a clip to reveal their message and then
 * shows the continue arrow. loopCounter_ drives sprite animations as a value modulo each sprite's
 * frame count. Each draw method also registers its touch regions with surface.GameView.AddTouch in
 * the same pass.
 */
using UnityEngine;
using game;
using data;

namespace form{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
		// 獲得アイテム
		private void TYPE_GETITEM_Draw(kairo.unity.ui.Graphics g)
		{
			// 自分が最終フォームでないなら描画しない
			if (!apdat_.IsTopForm(this)) {
				return;
			}

			// タイトル
			string text = string.Empty;
			// list1_[0] picks the category and list1_[1] is the index into that category's table.
			// For category 4, arg1_ chooses between the two titles. An unmatched category leaves
			// the title empty.
			if (type_ == TYPE_GETITEM) {
				if (list1_[0] == 0) {
					text = LT("新しい車種");
				} else if (list1_[0] == 1) {
					text = LT("新しい駆動方式");
				} else if (list1_[0] == 2) {
					text = LT("パーツの入手");
				} else if (list1_[0] == 3) {
					text = LT("新しいスポンサー");
				} else if (list1_[0] == 5) {
					text = LT("新しい訓練");
                }
                else if (list1_[0] == 4)
                {
                    if (arg1_ == 0)
                    {
                        text = LT("新しい施設"); // 施設の配置場所設置
                    }
                    else
                    {
                        text = LT("施設の入手"); // 施設の配置場所設置
                    }
                }
			} else if (type_ == TYPE_NEW_ENTRY) {
				text = LT("新しいレース");
            }
			else if (type_ == TYPE_FAME_EVENT)
            {
                text = LT("イベント");
            }
            apdat_.DrawWindow(g, 200, TYPE_FAME_EXPLAIN, 0, text);
			apdat_.DrawBox(g, 26, TYPE_SCRAP, 212, 199);

            // The event resource comes from the current page, so page_ must be a valid index into
            // eventIds_.
            int id = eventIds_[page_];

			// イメージ
			int py = 22+34;
			resEvents_[id].seb[0].DrawFrame(g, 29, py+2, resEvents_[id].img, 0);
			
			// 表示用のフレーム数 時間経過で最終値に移行する
			frame_++;
			// Sets the height of the text-reveal clip further below: 3 px per frame, capped at 49.
			// Frame 16 gives 48 and frame 17 gives 51, capped to 49, so the text is fully shown at
			// the same frame the arrow check at frame_ >= 17 passes.
			int debugFrame = frame_ * 3;
			if(debugFrame >= 49){ debugFrame = 49; }
			
            // 車の描画y座標
			int carBaseY = 66;

            // 描画中心座標
			int x = 120;

            //地図描画Y座標
			int mapBaseY = py + 42;

			//地図サイズ
			int mapSize = 48;

			// アイテムの描画
            resEvents_[id].DrawSeb(g, x, mapBaseY, 1);

			// 車の描画
			carBaseY += py;
			// Draws the picture for the acquired thing in each category. Category 2 draws parts_
			// instead of reading a table entry.
			if (type_ == TYPE_GETITEM) {
				if (list1_[0] == 0) {
					apdat_.DrawCar(g, x, carBaseY, new game.paint.PaintCar(apdat_.carData_[list1_[1]], 4, -1, -1, false, 0, 0, 0, 0).SetLoop(loopCounter_));
				} else if (list1_[0] == 1) {
					apdat_.resGame_.DrawSeb(g, x-12, carBaseY-40, 18, list1_[1]);
				} else if (list1_[0] == 2) {
					apdat_.DrawParts(g, x, carBaseY-5, parts_, 100, apdat_.GetDrawParts(false, true, true, true, false), true, false);
				} else if (list1_[0] == 3) {
					SponsorData sponsorData = apdat_.sponsorData_[list1_[1]]; // スポンサーへのリンク
					Character character = apdat_.characters_[sponsorData.character_]; // キャラへのリンク
					if (character.talk_ != -1) {
						// A character with a talk_ sprite is drawn as a resident animation.
						// Otherwise it is drawn as a body with a frame from GetBodyFrame.
						apdat_.DrawResident(g, x+9, carBaseY + 1, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), character.talk_);
					} else {
                        apdat_.DrawChara(g, x + 9, carBaseY + 1, 1, apdat_.GetBodyFrame(1, loopCounter_), character, 0);
					}
					apdat_.resCom_.DrawSeb(g, x-17, carBaseY-15, 8, sponsorData.icon_);
				} else if (list1_[0] == 5) {
					TrainingData trainingData = apdat_.trainingData_[list1_[1]]; // 訓練へのリンク
					int seb = trainingData.GetSeb();
					// A seb of -1 means there is no training animation, so the player's car with
					// its driver is shown instead. If either is missing, the owner is drawn, if
					// one exists.
					if (seb == -1) {
						// 背後に車を表示
						if (this.chara_ != null && this.car_ != null) {
							apdat_.DrawCar(g, x, carBaseY, new game.paint.PaintCar(this.car_, 3, 0, 0, 0).SetLoop(loopCounter_), new game.paint.PaintChara(this.chara_,-1,-1,0,-1));
						} else if (apdat_.owner_ != null) {
							apdat_.DrawOwner(g, x, carBaseY, 28, apdat_.GetBodyFrame(28, loopCounter_), apdat_.owner_);
						}
					} else {
						// キャラアニメ用のフレーム数
						if (this.chara_ != null) {
							int animInterval = main.AppData.BODY_PARAMS[seb][1];
							bool loop = true;
							// GetTainingMaxFrame also sets loop through the ref argument, which
							// decides the frame formula below.
							int animImageMax = GetTainingMaxFrame(seb, ref loop);
							int animFrame = 0;
							int[] offset = trainingData.GetOffset();
							if (loop) {
								// Looping animations start at frame 1 and wrap. For example,
								// interval 4, loopCounter_ 10 and 6 frames give (1+2)%6 = 3.
								// Non-looping ones count up from 1 and hold on the last frame. In
								// loop mode animImageMax must be nonzero.
								animFrame = (1 + loopCounter_/animInterval) % (animImageMax);
							} else {
								animFrame = 1 + loopCounter_/animInterval;
								if (animImageMax-1 < animFrame) { animFrame = animImageMax-1;}
							}
							// offset comes from the training data. offset[0] shifts x, and y is
							// moved by offset[1] minus offset[2].
							apdat_.DrawChara(g, TYPE_PARTS_INFO + offset[0], carBaseY + offset[1] - offset[2], seb, animFrame, this.chara_);
						}
					}
				} else if (list1_[0] == 4) {
					// マップ
					ChipModel chipModel = apdat_.chipModels_[list1_[1]];
					// クリッピング
					int[] clipRect = resEvents_[id].seb[1].GetBoundingRect(0);
					// Restricts the map drawing to the frame of sprite 1, inset 3 px on every
					// side. It must be popped after DrawChipModel.
					g.PushClip(x+clipRect[0]+3, mapBaseY + clipRect[1]+3, clipRect[2]-6, clipRect[3]-6);
					//描画開始
					int startZ = chipModel.GetWidthNum()-1 ;//一番上の列
					int endZ = chipModel.GetHeightNum()-1 ;//一番左の列
					// Centres the tile model from its last row and column indices. For a 4×4
					// model, startZ = endZ = 3, so baseX = 120 - 0 - 30 = 90 and baseY = 98 + 24 -
					// (-90/4 = -22) - 15 = 129.
					int baseX = x - ((-startZ + endZ) * 30/2) - 30;
					int baseY = mapBaseY + mapSize/2 - ((-startZ - endZ) * 15/4) - 15;
					apdat_.DrawChipModel(g, chipModel, baseX, baseY);
					g.PopClip();//クリッピング解除
				}
			} else {
				// サーキット画像
				int previewWidth = 66;
				// The preview box is 66×67 centred at x 120 on mapBaseY, then shifted down 5 px
				// and shortened by 5. With mapBaseY 98 that gives top-left (87, 70) and height 62.
				int previewHeight = 67;
				int previewBaseX = 120 - previewWidth / 2;
				int previewBaseY = mapBaseY - (previewHeight / 2);
				previewBaseY += 5;
				previewHeight -= 5;
				kairo.unity.ui.Image img = (kairo.unity.ui.Image)imgCircuits_[0][0];
                // Entries 1 to 4 are passed to DrawScaledImage as the source rectangle. A null
                // entry or a missing image skips the preview.
                int[] circuitData = apdat_.mapInfo_[circuit_.course_][circuit_.stage_];
				if (circuitData != null && img != null) {
					// Percent scales that fit the source width and height into the box are
					// combined with ClampMax, and the result is combined with 50 the same way. The
					// drawn size is source size × scale / 100, centred in the box.
					int scale = main.AppData.ClampMax((previewWidth * 100) / circuitData[3], (previewHeight * 100) / circuitData[4]);
					scale = (int)main.AppData.ClampMax(scale, 50);
					int drawWidth = circuitData[3] * scale / 100;
					int drawHeight = circuitData[4] * scale / 100;
					g.DrawScaledImage(img, previewBaseX + previewWidth / 2 - drawWidth / 2, previewBaseY + previewHeight / 2 - drawHeight / 2, drawWidth, drawHeight, 
					                  circuitData[1], circuitData[2], circuitData[3], circuitData[4]);
				}

				//サーキットアイコン
                float iconWidth = apdat_.GetCircuitIconWidth(g, entry_, circuit_, true);
                // Centres the icon horizontally using the width measured just before it, and
                // places it 32 px above mapBaseY.
                apdat_.DrawCircuitIcon(g, previewBaseX + previewWidth / 2 - (int)iconWidth / 2, mapBaseY - 32, entry_, circuit_, true);

				// 描画
				if (this.car_ != null && this.chara_ != null) {
					x = previewBaseX + previewWidth / 2;
					carBaseY = mapBaseY;
					// The car and driver stand on the preview's centre, 31 px below mapBaseY.
					apdat_.DrawCar(g, x, carBaseY+30+1, new game.paint.PaintCar(this.car_, 1, 0, 0, 0).SetLoop(loopCounter_), new game.paint.PaintChara(this.chara_,-1,-1,0,-1));
				}
			}
            // キラリ画像の描画
            resEvents_[id].DrawSeb(g, 60, py+80, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());
            // Sparkles sit symmetrically at x 60 and 180 and animate on loopCounter_.
            resEvents_[id].DrawSeb(g, 180, py+80, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());

			// クリッピング
			g.SetClip(28, py+90, 182, debugFrame);
            
			// The message uses the same category split as the title. <co=…> colours the inserted
			// name, and <N> placeholders are filled from LT's arguments.
			string text2 = null;

			if (type_ == TYPE_GETITEM) {
				if (list1_[0] == 0) {
					text2 = LT("新しい車種\n<co=3c64c8><0></co>が\n開発可能になりました!!", apdat_.carData_[list1_[1]].name_);
				} else if (list1_[0] == 1) {
					text2 = LT("新しい駆動方式\n<co=3c64c8><0></co>が\n使用可能になりました!!", apdat_.driveData_[list1_[1]].name_);
				} else if (list1_[0] == 2) {
					text2 = LT("<0>ﾊﾟｰﾂ\n<co=3c64c8><1></co>を\n手に入れました!!", parts_.GetData().GetPartsType().name_+"\t"+parts_.GetName());
				} else if (list1_[0] == 3) {
					text2 = LT("新しいスポンサー\n<co=3c64c8><0></co>と\n知り合いました!!", apdat_.sponsorData_[list1_[1]].name_);
				} else if (list1_[0] == 5) {
					text2 = LT("新しい訓練\n<co=3c64c8><0></co>が\n実施可能になりました!!", apdat_.trainingData_[list1_[1]].name_);
                }
                else if (list1_[0] == 4)
                {
                    if (arg1_ == 0)
                    {
                        text2 = LT("新しい施設\n<co=3c64c8><0></co>が\n建築可能になりました!!", apdat_.chipModels_[list1_[1]].name_);
                    }
                    else
                    {
                        text2 = LT("施設\n<co=3c64c8><0></co>を\n手に入れました!!", apdat_.chipModels_[list1_[1]].name_);
                    }
                }
            } else {
				// Every type other than TYPE_GETITEM, including TYPE_FAME_EVENT, gets the new-race
				// message built from entry_.
				text2 = LT("新しいレース\n<co=3c64c8><0></co>へ\n参加可能になりました!!", entry_.GetName());
			}
			
			// Drawn inside the growing clip set just above, so the text is revealed from the top
			// down. ClearClip must follow.
			kairo.unity.ui.TextLayout.Draw(g, text2, 28, py+90, 182, 44, kairo.unity.ui.Graphics.GetColorOfRGB(37,35,54), 4, 34);
			g.ClearClip();

			if (frame_ >= 17) {
				apdat_.resCom_.seb[4].Draw(g, 203, py+145, apdat_.resCom_.img);
			}

            // タッチ
            surface.GameView.AddTouch(4);

		}

		// イベント
		private void TYPE_EVENT_Draw(kairo.unity.ui.Graphics g)
		{
			// 自分が最終フォームでないなら描画しない
			if (!apdat_.IsTopForm(this)) {
				return;
			}

			// The event screen uses the same window, image, frame_ reveal and arrow timing as the
			// acquisition screen.
			apdat_.DrawWindow(g, 200, TYPE_FAME_EXPLAIN, 0, LT("イベント"));
			apdat_.DrawBox(g, 26, TYPE_SCRAP, 212, 199);

            int id = eventIds_[page_];

			// イメージ
			int py = 22+34;
			resEvents_[id].seb[0].DrawFrame(g, 29, py+2, resEvents_[id].img, 0);
			
			// 表示用のフレーム数 時間経過で最終値に移行する
			frame_++;
			int debugFrame = frame_ * 3;
			if(debugFrame >= 49){ debugFrame = 49; }

            // クリッピング
			g.SetClip(28, py+90, 182, debugFrame);

			// The event text is drawn with the font's localize setting pushed to false. It is
			// popped straight away so later drawing keeps the previous setting.
			kairo.unity.ui.Font.PushLocalizeSetting(false);
			kairo.unity.ui.TextLayout.Draw(g, eventTexts_[page_], 28, py+90, 182, 44, kairo.unity.ui.Graphics.GetColorOfRGB(37,35,54), 4, 34);
			kairo.unity.ui.Font.PopLocalizeSetting();

			// クリッピング
			g.SetClip(30, py+3, 178, 78);
			// Only events 0 and 1 have bouncing icons. The tables hold y offsets in pixels.
			if (id == 0 || id == 1) {
				// マップ用アニメーションデータ
				int[] unionCircle = new int[]{10,9,8,7,6,5,4,3,2,1,0,0,0,0,0,0, 1,2,3,4,4,3,2,1,0};
				int[] turnCircle = new int[]{ 0,0,1,1,2,2,3,4,4,5,5,6,6,7,7, 6,5,4,3,2,1,1,1,2,3};
				int[] animData = unionCircle;
				if (id == 0) {
					animData = unionCircle;
				} else {
					animData = turnCircle;
				}
				
				// Each icon has its own counter in eventAnim_, advanced once per draw. The table
				// index is counter/2, so each offset lasts two frames. A negative counter holds
				// the first entry, and a counter past the table holds the last one. For example,
				// counter 5 gives index 2, which is 8 px in unionCircle. Icons are 46 px apart,
				// starting at x 74.
				for (int i = 0; i < eventAnim_.Length; i++) {
					int frameY = animData[0];
					if (eventAnim_[i] >= 0) {
						if (animData.Length > eventAnim_[i]/2) {
							frameY = animData[eventAnim_[i]/2];
						} else {
							frameY = animData[animData.Length-1];
						}
					}
					resEvents_[id].seb[1].DrawFrame(g, 74 + i*46, py+82 + frameY, resEvents_[id].img, i);
					eventAnim_[i]++;
				}

				// キラリ
				resEvents_[id].DrawSeb(g, 45, py+80, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());
				resEvents_[id].DrawSeb(g, 195, py+80, 2, loopCounter_ % resEvents_[id].seb[2].GetMaxFrame());
			}
			
			g.ClearClip();

			if (frame_ >= 17) {
				apdat_.resCom_.seb[4].Draw(g, 203, py+145, apdat_.resCom_.img);
			}

            // タッチ
            surface.GameView.AddTouch(4);

		}
        
		// 会話ウインドウ
		private void TYPE_TALK_Draw(kairo.unity.ui.Graphics g)
		{
		    // humanCharaIndex_ selects the speaker. save_.ints[100] chooses between the talk
		    // window (0) and the letter window (1); any other value draws nothing but still
		    // registers the touch.
		    Character chara = apdat_.characters_[humanCharaIndex_];
		    if (apdat_.save_.ints[100] == 0)
		    {
		        apdat_.DrawWindow(g, 200+4, 132, 0, LT("会話ウィンドウ"));
		        apdat_.DrawBox(g, 26, 81, 213, 158);
		        apdat_.resCom_.seb[3].Draw(g, 166, TYPE_FRIEND_GIFT+2, apdat_.resCom_.img);
		        textLay_.Draw(g, 36, 90);
		        if (textLay_.IsEnd())
		        {
		            apdat_.resCom_.seb[4].Draw(g, 201, 151, apdat_.resCom_.img);
		        }
		        g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
		        g.DrawString(chara.name_, 104, 178-12, 2);

		        // Body type defaults to 1. Flag 8 switches it to 8 and flag 2048 to 58, and the
		        // later check wins when both flags are set.
		        int type = 1;
		        int charaFrame = loopCounter_;
		        // 女性
		        if (chara.Check(8L))
		        {
		            type = 8;
		        }
				if (chara.Check(2048L))
		        {
		            type = 58;
		        }
				
		        if (chara.talk_ == -1)
		        {
		            apdat_.DrawChara(g, 186, 179, type, apdat_.GetBodyFrame(type, charaFrame), chara, 0, -1);
		        }
		        else
		        {
		            apdat_.DrawResident(g, 186, 179, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), chara.talk_);
		        }
		    }
			else if (apdat_.save_.ints[100] == 1)
			{
				apdat_.DrawWindow(g, 200+4, 132, 0, LT("手紙ウィンドウ"));
		        apdat_.DrawBox(g, 26, 81, 213, 158); 
		        apdat_.resCom_.seb[3].Draw(g, 166, TYPE_FRIEND_GIFT+2, apdat_.resCom_.img);
				int baseY = 90;
				//罫線
				for (int i = 0; i < 10; i++) {
					int kayY = baseY + textLay_.GetLineHeight() + 1 + textLay_.GetLineStep() * i;
					if (kayY >= baseY + 68) {break;}
					g.SetColor(200,200,200);
					g.DrawLine(35, kayY, 205, kayY, 1);
				}
		        textLay_.Draw(g, 36, baseY);
		        if (textLay_.IsEnd())
		        {
		            apdat_.resCom_.seb[4].Draw(g, 201, 151, apdat_.resCom_.img);
		        }
		        g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
				//アイコンの分右にずらし
				//名前は真ん中だが組織は右寄せするため

				bool soshikiFlg = chara.organization_.Length > 0;
				string fromTo = LT("From:");
				string person = soshikiFlg ? chara.organization_ : chara.name_;
				int fromToHaba = g.StringWidth(fromTo);
				int personHaba = g.StringWidth(person);
				
				int nameHaba = fromToHaba+personHaba;
				if (!soshikiFlg) {nameHaba+=20;}//アイコンとそのと間の空白
				
				// Centres "From:" and the name around x 100. For example, widths 30 and 40 plus
				// the 20 px portrait give 90, so drawing starts at 55.
				int nameRightPos = 100 - (nameHaba)/2;
				
				int baseY2 = 166;
				g.DrawString(fromTo, nameRightPos, baseY2);
				nameRightPos+=fromToHaba;
				if (!soshikiFlg) {
					if (chara.talk_ == -1)
					{
						apdat_.DrawChara(g, nameRightPos+10, baseY2+12, 0, 3, chara, 0, -1);
					}
					else
					{
						apdat_.DrawResident(g, nameRightPos+10, baseY2+12, 1, 3, chara.talk_);
					}
					nameRightPos+=20;
				}
				g.DrawString(person, nameRightPos, baseY2);
				apdat_.DrawResident(g, 186, 179, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), TYPE_SHARE);
			}
            // The touch is registered for both window styles.
            surface.GameView.AddTouch(2);
        }
    
	    /// <summary>
	    /// This and the following sub-menus draw the same way: the menu at level 1, then one touch
	    /// registration.
	    /// </summary>
	    private void TYPE_SAVE_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		private void TYPE_TALENT_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		private void TYPE_MACINE_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// システムのサブメニュー
		private void TYPE_SYSTEM_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// 情報
		private void TYPE_INFO_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// メンバー
		private void TYPE_MEMBER_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// グランプリ
		private void TYPE_GRANDPRIX_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// 事務所
		private void TYPE_OFFICE_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}

		// レースサブメニュー
        private void TYPE_RACE_MENU_Draw(kairo.unity.ui.Graphics g)
		{
		    // The share button is placed 5 px below the menu's rectangle, which is measured before
		    // the menu itself is drawn.
		    UnityEngine.Rect rect = GetMenuRect(g, 1);
		    apdat_.DrawShareButton(g, 0, (int)rect.bottom + 5);
			DrawMenu(g, 1);
			
			// タッチ
			surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));
		}
		
		private void TYPE_MAIN_MENU_Draw(kairo.unity.ui.Graphics g)
		{
			// 自分が最終フォームの時だけエントリーを描画する
			if (apdat_.IsTopForm(this)) {
				// エントリーリマインド
				int padMargin = 0;
				// The side soft width is subtracted from both sides, and the screen width is
				// raised to at least 240 plus those margins.
				int induce = view_.GetSideSoftWidth();
				int screenWidth = main.AppData.ClampMin(view_.GetGameWidth(), 240+induce*2);
				if (pad_.GetMode() == 2) {
					padMargin += induce;
				}
				int conWidth = screenWidth-induce*2;
				
				int baseWidth = apdat_.resGame_.seb[33].GetSprite(0)[4];
				// Two reminder slots come from save ints 22 and 23, and -1 marks an empty slot.
				// ready counts the slots drawn so far, and each one stacks 21 px higher.
				int[] entIdxs = new int[]{apdat_.save_.ints[22],apdat_.save_.ints[23]};
				int ready = 0;
				for (int i = 0; i < entIdxs.Length; i++) {
					if (entIdxs[i] == -1) {continue;}
					EntryData entry = apdat_.entryData_[entIdxs[i]]; // 現在エントリーへのリンク
					int baseX = 1;
					baseX -= x_;
					int baseY = view_.GetGameHeight() - TYPE_GARAGE - ready * 21 - y_;
					g.PushFont(11);
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
	                // Entry types 1 and 7 also show the round as "R next/total", with the name
	                // moved right to make room.
	                if (entry.type_ == 1 || entry.type_ == 7){
							apdat_.resGame_.seb[33].Draw(g, baseX, baseY-4, apdat_.resGame_.img);
							g.DrawString("R"+(entry.nextCircuit_+1)+"/"+entry.circuits_.Length, baseX+8, baseY);
							g.DrawText(entry.GetName(), baseX+38, baseY, 80);
					} else {
						apdat_.resGame_.seb[33].Draw(g, baseX, baseY-4, apdat_.resGame_.img);
						g.DrawString(entry.GetName(), baseX+8, baseY);
					}
					// Remaining time is the circuit's entry 4 minus the time since the last race,
					// never below 0. For example, 3600000 - 600000 gives 3000000 ms.
					long leftTime = main.AppData.ClampMin((entry.circuits_[entry.nextCircuit_][4]) - (main.AppData.GetTimeMillis() - entry.lastRaceTime_), 0L);
					g.DrawString(LT("<0>後", main.AppData.GetTimeTextUnit(leftTime, true, 1)), baseX+154, baseY, 4);
					g.PopFont();
					ready++;
				}
			}

            surface.GameView.AddTouch(4, 22, kairo.unity.surface.TouchOption.Create(2));

	        kairo.unity.ui.Seb seb = apdat_.resCom_.seb[187];
	        int[] boundBox = seb.GetBoundingRect(0);
	        UnityEngine.Rect rect = GetMenuRect(g, 0);
	        int posX = 0;
	        int posY = (int)rect.bottom + 5;
	        // The share button goes below the main menu. If its height would pass rowBottom, it
	        // moves to the menu's right edge with its bottom aligned to the menu.
	        int rowBottom = view_.GetGameHeight() - 35 - y_ - 5;
	        // これ以上だめなら小さいメニューの横に
	        if (posY + boundBox[3] > rowBottom)
	        {
	            posX = (int)rect.right + 3;
	            posY = (int)rect.bottom - boundBox[3] +3;
	        }
	        apdat_.DrawShareButton(g, posX, posY);
            // The main menu is drawn at level 0, and its third argument is true only when mode_ is
            // 0.
            DrawMenu(g, 0, mode_ == 0);
		}
        
		// シーン内ダイアログ
		private void TYPE_DIALOG_Draw(kairo.unity.ui.Graphics g, kairo.unity.ui.Font font)
        {
			// dialogExtension_ switches to the medal dialogs. Event type 2 is the offer and any
			// other type is the purchase prompt.
			if (dialogExtension_ != null) {
				int eventType = dialogExtension_[0]; // イベントタイプ
				int price = dialogExtension_[1]; // メダル購入額
				if (eventType == 2) { // オファー
					Character chara = apdat_.characters_[0];
					int frame = frame_ + 1;
					// The window size is eased from 0 using frame_ + 1. Text, buttons and the
					// character appear only once that frame reaches 5.
					int dialogWidth = kairo.unity.graph.Graph.Easing(0, 210, 5, frame, 80);
					int dialogHeight = kairo.unity.graph.Graph.Easing(0, TYPE_USE_TOOL, 5, frame, 80);
					int[] basePos = DrawWindow(g, dialogWidth, dialogHeight, LT("<0>枚不足", (price - apdat_.GetMedal())), 8, 9, 32, 4);
					apdat_.resCom_.seb[3].Draw(g, basePos[7]-10-15, basePos[8]-2, apdat_.resCom_.img);
					if(5 <= frame) {
						// テキスト
						if (textLay_ == null) {
							textLay_ = new kairo.unity.ui.TextLayout();
							textLay_.SetSize(basePos[10]-10-10, basePos[11]-10-10);
							textLay_.SetSpeed(3000);
							textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7,7,7));
							textLay_.SetLineSpace(4);
							textLay_.SetText(text_);
							textLay_.Flush();
						}
						textLay_.Draw(g, basePos[9]+10, basePos[6]+10);
						
						// ボタン
						for (int i = 0; i < 2; i++) {
							int[] buttonRect = DrawButton(g, delegate (kairo.unity.ui.Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
							    if (i == 0) {
							        // ショップへ
							        btnG.PushFont(9);
							        string text = LT("ショップへ");
							        int width = 20 + btnG.StringWidth(text);
							        int baseX = btnX + btnW/2 - width/2;
							        apdat_.DrawResident(g, baseX + 8, btnY + 8 + 11, 1, 1, apdat_.characters_[8]);
							        btnG.SetColor(255, 255, 255);
							        btnG.DrawStringBold(text, baseX + 20, btnY + 8, kairo.unity.ui.Graphics.GetColorOfRGB(60,100,200));
							        btnG.PopFont();
							    } else {
							        // 無料で入手
							        btnG.PushFont(9);
							        string text = LT("無料でゲット!!");
							        btnG.SetColor(255, 255, 255);
							        btnG.DrawStringBold(text, btnX + btnW/2, btnY + 8, kairo.unity.ui.Graphics.GetColorOfRGB(60,100,200), 2);
							        btnG.PopFont();
							    }
							}, TYPE_ENTRY_MENU+i*TYPE_GARBAGE, GetBoxFooterY(basePos[8])+1, apdat_.resGame_.seb[38], i==0? 2: 1, 70, view_.CheckTouch(3, 131072|i), 2);
							// Touch ids 131072|i, that is 131072 and 131073, identify the two
							// buttons, and the same ids drive each button's pressed look through
							// CheckTouch.
							surface.GameView.AddTouch(g, 3, buttonRect[0], buttonRect[1], buttonRect[2], buttonRect[3], 131072|i, kairo.unity.surface.TouchOption.Create(1024));
						}
						
						// キャラ
						apdat_.DrawResident(g, basePos[7]-6, basePos[2]-4, 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), chara);
					}
				} else {
					// レイアウト
					int[] pos = DrawWindow(g, 210, TYPE_PARTS_INFO, LT("メッセージ"), 8, 9, 37, 4);
					kairo.unity.ui.TextLayout.Draw(g, text_, pos[9]+4, pos[6]+4, pos[10]-9, pos[11]-9, kairo.unity.ui.Graphics.GetColorOfRGB(6,6,6), 6, 34);
					int style = 1;
					int buttons = 2;
                    for (int i = 0; i < buttons; i++) {
                        int[] buttonRect = DrawButton(g, delegate (kairo.unity.ui.Graphics btnG, int btnX, int btnY, int btnW, int btnH) {
                            if (i == 0) {
                                // メダル購入
                                ItemData item = apdat_.itemData_[2]; // メダル
                                // The width of the medal count is one digit's width times the
                                // digit count of value2_. With the 18 px medal, 1 px of spacing
                                // and, when Jp() is true, a suffix glyph, this total is centred on
                                // the button.
                                int itemImgWidth = apdat_.resCom_.seb[92].GetBoundingRect(0)[2] * main.Util.GetNumFigures(value2_);
                                int width = 18 + itemImgWidth+1 + (Jp() ? apdat_.resCom_.seb[92].GetBoundingRect(10)[2] : 0);
                                int baseX = btnX + btnW/2 - width/2;
                                int baseY = btnY + 8;
                                apdat_.DrawMedal(btnG, baseX, baseY - 4, 0.5f);
                                baseX += 18;
                                apdat_.DrawNumImage(btnG, 92, value2_, baseX, baseY - 2, 0, 0);
                                if (Jp()) {
                                  apdat_.resCom_.DrawSeb(g, baseX + itemImgWidth+1, baseY - 2, 92, 10);
                                }
                            } else {
                                // キャンセル
                                btnG.PushFont(9);
                                string text = LT("いいえ");
                                btnG.SetColor(255, 255, 255);
                                btnG.DrawStringBold(text, btnX + btnW/2, btnY + 8, kairo.unity.ui.Graphics.GetColorOfRGB(60,100,200), 2);
                                btnG.PopFont();
                            }
                        }, 120-(buttons-1)*95/2+i*95, GetBoxFooterY(pos[8])+1, apdat_.resGame_.seb[38], i==0? style: 3, 75, view_.CheckTouch(3, 131072|i), 2);
                        surface.GameView.AddTouch(g, 3, buttonRect[0], buttonRect[1], buttonRect[2], buttonRect[3], 131072|i, kairo.unity.surface.TouchOption.Create(1024));
                    }
				}
			} else {
			    // This plain message dialog shows its buttons unless type_ is 11 and saveState_ is
			    // not 2.
			    int[] basePos = DrawWindow(g, 210, 110, LT("メッセージ"), 8, 9, 27, 4);
			    kairo.unity.ui.TextLayout.Draw(g, text_, basePos[9]+4, basePos[6]+4, basePos[10]-9, basePos[11]-9, kairo.unity.ui.Graphics.GetColorOfRGB(6,6,6), 6, 34);

				if (type_ != 11 || saveState_ == 2) {
					int buttonMax = 0;
					// Every button gets the width of the widest label plus 2, so the highlights
					// match.
					for (int i = 0; i < selectButtons_.Length; i++) {
						int hatena = font.StringWidth(selectButtons_[i]);
						if (buttonMax < hatena)  { buttonMax = hatena; }
					}
					buttonMax += 2;

					for (int i = 0; i < selectButtons_.Length; i++) {
						// Buttons are 72 px apart, centred on x 120. Three buttons sit at 48, 120
						// and 192.
						int optX = 120-(selectButtons_.Length-1)*72/2+i*72;
						int optY = GetBoxFooterY(basePos[8])+3;
						// The highlight rectangle is tight around the label, while the touch
						// rectangle below is 12 px wider each side and 30 px tall.
						int optAreaX = optX - buttonMax/2 - 5 -4;
						int optAreaY = optY -1 -1;
						int optAreaWidth = buttonMax + 10 +8;
						int optAreaHeight = 16;
						int optAreaXX = optX - buttonMax/2 - 5 -16;
						int optAreaYY = optY -1 -8;
						int optAreaWidthWW = buttonMax + 10 +32;
						int optAreaHeightHH = 30;
						if (i == select_) {
							g.SetColor(main.AppData.COLOR_COMMAND_BG);
							g.FillRect(optAreaX, optAreaY, optAreaWidth, optAreaHeight);
						}

						//タッチ
						if (selectButtons_.Length <= 1) {
							 // A single button registers the plain touch 3 with no region. With
							 // several buttons, each gets its own region with id 131072|i.
							 surface.GameView.AddTouch(3);
						} else {
							surface.GameView.AddTouch(g, 3, optAreaXX, optAreaYY, optAreaWidthWW, optAreaHeightHH, 131072|i);
						}

						g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7,7,7));
						if (i == select_) {
							// The selected option switches both its background and its text to the
							// command colours.
							g.SetColor(main.AppData.COLOR_COMMAND_TEXT);
						}
						g.DrawString(selectButtons_[i], optX, optY, 2);
					}
				}
			}
        }
    }
}
