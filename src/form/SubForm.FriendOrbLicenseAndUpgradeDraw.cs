/*
 * Draws the screens for several SubForm dialog states: a billing error message, paged purchase
 * notes, an item-box opening, an orb slot editor, an orb acquisition animation, a license award,
 * and technology and building upgrade confirmations. Most methods start from the int[] layout that
 * DrawWindow returns and place everything relative to its entries. They read shared form state
 * (page_, frame_, loopCounter_, scrollValue_, list1_, ary1_ and the current license, technology or
 * building) and write none of it. frame_ times one-shot entrance animations, while loopCounter_
 * drives endless blinking. Touch regions are registered through GameView.AddTouch with ids that
 * the form's input handling must recognise.
 */
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using system;
using system.friend;
using system.friend.ui;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// The message body is whatever textLay_ already holds, so it must be laid out before this
		/// state is drawn; the window is a fixed 190x180 with a single confirm command.
		/// </summary>
		private void TYPE_BILLING_ERR_Draw(Graphics g)
		{
			int num = 190;
			int num2 = 180;
			apdat_.DrawWindow(g, num, num2, 0, KairoText.LT("メッセージ"), 0, 0);
			apdat_.DrawBox(g, 34, 54, 206, 181);
			textLay_.Draw(g, 40f, 68f);
			DrawCommand(g, KairoText.LT("了解"), 120, 189, 2, true, true);
			surface.GameView.AddTouch(4);
		}

		/// <summary>
		/// The title shows the page 1-based, so page_ 0 of three notes reads "1/3"; the body text
		/// comes from textLay_, which must already hold that page.
		/// </summary>
		private void TYPE_MARKET_NOTES_Draw(Graphics g)
		{
			int num = 3;
			DrawWindow(g, 180, 180, KairoText.LT("購入の注意点") + " " + (page_ + 1) + "/" + marketNotes_.Length, 7, 25, 9, num);
			apdat_.DrawBox(g, 37, 55, 203, 202);
			textLay_.Draw(g, 48f, 70f);
		}

		/// <summary>
		/// Hands the whole 240x240 screen to DrawGetItemWindow, passing frame_ for its animation
		/// timing and ary1_ as the items to show.
		/// </summary>
		private void TYPE_BOX_OPEN_Draw(Graphics g)
		{
			DrawGetItemWindow(g, 0, 0, 240, 240, frame_, ary1_, false);
		}

		/// <summary>
		/// Orb editor: a header row of owned orb counts, then up to two bonus cards from list1_
		/// starting at scrollValue_, each with a grid of touchable slots, then a second pass that
		/// draws ary1_ overlays on top.
		/// </summary>
		private void TYPE_FRIENDAUB_EDIT_Draw(Graphics g)
		{
			int[] array = DrawWindow(g, 223, 209, LT("オーブの使用"), 8, 25, 8, 4);
			// Left edge of each card's content, 10 px inside the window's content x.
			int num = array[9] + 10;
			int num2 = GetBoxHeaderY(array[6]);
			int num3 = array[9];
			// One counter per orb type, 25 px apart; after the loop num3 is where the hint text
			// starts, and its width runs to array[7].
			for (int i = 0; i < apdat_.aubItemData_.Length; i++)
			{
				// Orb type i's count is stored in save slot 101 + i.
				int num4 = (int)apdat_.save_.ints[101 + i];
				// Counts below 10 are drawn under blend mode 3; the push and pop share the same
				// test so the blend stack stays balanced.
				bool flag = num4 < 10;
				if (flag)
				{
					g.PushBlendMode(3, 0);
				}
				apdat_.DrawAubPoint(g, (float)num3, (float)(num2 - 5), i, num4, 0);
				if (flag)
				{
					g.PopBlendMode();
				}
				num3 += 25;
			}
			g.SetColor(60, 100, 200);
			g.DrawText(LT("穴をタッチ!!"), (float)num3, (float)num2, (float)(array[7] - num3), 2);
			// Scroll bar for list1_.Length cards with two visible at once.
			DrawScroll(g, array, list1_.Length, 2, 0, 131072);
			num2 = array[6] + 10;
			int all_Y_START = num2;
			int all_CELL_HEIGHT = 64;
			// Card pitch is the 64 px cell plus an 11 px gap, 75 px per card.
			int num5 = all_CELL_HEIGHT + 11;
			// Slots per grid row are half of the first bonus's levelMax_ and are reused for every
			// card, e.g. levelMax_ 8 gives two rows of four.
			int num6 = apdat_.aubBonusData_[0].levelMax_ / 2;
			// Only two cards are visible; the break stops early when the list ends before the
			// window is full.
			for (int m = scrollValue_; m < scrollValue_ + 2; m++)
			{
				if (m >= list1_.Length)
				{
					break;
				}
				// The card frame extends 4 px beyond the content on the left, top and bottom.
				int num9 = num - 4;
				int num10 = num2 - 4;
				int num11 = array[7] - 10 + 4 - num9;
				int num12 = num2 + all_CELL_HEIGHT + 4 - num10;
				data.AubBonusData aubBonusData = apdat_.aubBonusData_[list1_[m]];
				// Grey outer border, dark inner border, blue body, then a 17 px green title band
				// with a half-transparent line under it.
				g.SetColor(128, 128, 128);
				g.DrawRect2((float)num9, (float)num10, (float)num11, (float)num12);
				g.SetColor(64, 64, 64);
				g.DrawRect2((float)(num9 + 1), (float)(num10 + 1), (float)(num11 - 1), (float)(num12 - 1));
				g.SetColor(0, 73, 134);
				g.FillRect((float)(num9 + 1), (float)(num10 + 1), (float)(num11 - 2), (float)(num12 - 2));
				g.SetColor(202, 243, 103);
				g.FillRect((float)(num9 + 1), (float)(num10 + 1), (float)(num11 - 2), 17f);
				g.SetColor(202, 243, 103, 128);
				g.FillRect((float)(num9 + 1), (float)(num10 + 1 + 17), (float)(num11 - 2), 1f);
				int num13 = num2;
				apdat_.resCom_.DrawSeb(g, (float)num, (float)(num13 - 1), 8, aubBonusData.icon_);
				// The percentage is shown with one truncated decimal: 12.37 gives (int)12.37 = 12
				// and (int)123.7 % 10 = 3, so "12.3%".
				float value = aubBonusData.GetValue();
				g.SetColor(30, 30, 30);
				g.DrawString(string.Concat(new object[]
				{
					"<co=60,100,200>",
					aubBonusData.name_,
					"</co> + ",
					(int)value,
					".",
					(int)(value * 10f) % 10,
					"%"
				}), (float)(num + 18), (float)num13);
				num13 += 16;
				// Slot sprites are drawn inside one GL render block, closed after the slot loop.
				g.BeginGLRender(true);
				for (int n = 0; n < aubBonusData.levelMax_; n++)
				{
					// Slot n sits at column n % num6 (23 px apart) and row n / num6 (24 px apart);
					// columns in the right half of a row shift 2 px, e.g. with four per row,
					// columns 2 and 3 move right.
					int num14 = num + 1 + n % num6 * 23;
					int num15 = num13 + 3 + n / num6 * 24;
					if (n % num6 >= num6 / 2)
					{
						num14 += 2;
					}
					// Empty slots use blend mode 3 and sprite frame aubs_[n] + 3, filled ones
					// frame aubs_[n], drawn at half scale.
					if (!aubBonusData.setup_[n])
					{
						g.PushBlendMode(3, 0);
					}
					g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
					if (aubBonusData.setup_[n])
					{
						apdat_.resCom_.DrawSeb(g, (float)num14, (float)num15, 168, aubBonusData.aubs_[n]);
					}
					else
					{
						apdat_.resCom_.DrawSeb(g, (float)num14, (float)num15, 168, aubBonusData.aubs_[n] + 3);
					}
					g.PopMatrix();
					// Touch margins get 10 extra px in the third argument for the top row and in
					// the fourth for lower rows.
					int num16 = 2;
					int num17 = 2;
					if (n / num6 == 0)
					{
						num16 += 10;
					}
					else
					{
						num17 += 10;
					}
					// The touch id combines 1900544 with the card index m and slot index n through
					// BitUtil.Join, each cast to a byte, so the handler can tell which slot was
					// touched.
					surface.GameView.AddTouch(g, 3, num14, num15, 22, 20, 1900544 | BitUtil.Join((byte)m, (byte)n), TouchOption.Create().Margin(1, 1, num16, num17));
					if (!aubBonusData.setup_[n])
					{
						g.PopBlendMode();
					}
				}
				g.EndGLRender(false);
				num2 += num5;
			}
			// Second pass over the same visible cards after the GL block ends, so these marks draw
			// above the slots.
			num2 = all_Y_START;
			for (int num18 = scrollValue_; num18 < scrollValue_ + 2; num18++)
			{
				if (num18 >= list1_.Length)
				{
					break;
				}
				data.AubBonusData aubBonusData2 = apdat_.aubBonusData_[list1_[num18]];
				for (int num19 = 0; num19 < ary1_.Size(); num19++)
				{
					// Each ary1_ entry is an int[] whose element 0 is matched against the card's
					// bonus id, element 1 is a slot index, and elements 2 and 3 are the sprite set
					// and frame.
					int[] array2 = (int[])ary1_.ElementAt(num19);
					bool flag2 = array2[0] != aubBonusData2.id_;
					if (!flag2)
					{
						int num20 = num + 1 + array2[1] % num6 * 23;
						// Same grid math as the slot loop, plus 16 for the title band the first
						// pass skipped before drawing slots.
						int num21 = num2 + 3 + array2[1] / num6 * 24 + 16;
						bool flag3 = array2[1] % num6 >= num6 / 2;
						if (flag3)
						{
							num20 += 2;
						}
						// Marks from sprite set 83 get a different offset: half a pixel left and 1
						// px up, instead of 3 px down.
						bool flag4 = array2[2] == 83;
						if (flag4)
						{
							apdat_.resCom_.DrawSeb(g, (float)num20 + 11f - 0.5f, (float)(num21 + 10 - 1), (int)array2[2], (int)array2[3]);
						}
						else
						{
							apdat_.resCom_.DrawSeb(g, (float)(num20 + 11), (float)(num21 + 10 + 3), (int)array2[2], (int)array2[3]);
						}
					}
				}
				num2 += num5;
			}
			num2 = GetBoxFooterY(array[8]);
		}

		/// <summary>
		/// Orb award: the event picture for eventIds_[page_], up to 15 friends around the player,
		/// orbs from qlist1_ flying out, a message revealed top-down, and a close icon once
		/// switch1_ is set.
		/// </summary>
		private void TYPE_FRIENDAUB_GET_Draw(Graphics g)
		{
			int[] array = DrawWindow(g, 203, 159, LT("オーブの獲得"), 8, 8, 8, 4);
			int num = eventIds_[page_];
			resEvents_[num].DrawSeb(g, (float)(array[9] + 4), (float)(array[6] + 4), 0);
			int num2 = array[6] + 4 + 77;
			// Friends are clipped to the content box so the outer ones cannot spill past the
			// window.
			g.PushClip((float)(array[9] + 1), (float)array[6], (float)(array[10] - 2), (float)array[11]);
			MyFriend instance = MyFriend.GetInstance();
			game.friend.GameFriendManager instance2 = game.friend.GameFriendManager.GetInstance();
			for (int i = 0; i < instance.friendList_.Size() && i < 15; i++)
			{
				Friend friend = (Friend)instance.friendList_.ElementAt(i);
				game.friend.GameFriend gameFriend = instance2.Get(int.Parse(friend.friendId_.Get()));
				// Friends animate from frame_ - 6 and the player from frame_ + 6, so friends run
				// 12 frames behind, both clamped at 0.
				int num3 = AppData.ClampMin(this.frame_ + 6 - 12, 0);
				int x = 120;
				// Friends alternate sides of x = 120, stepping 15 px per pair: i = 0..3 land at
				// 102, 138, 87, 153.
				if (i % 2 == 0)
				{
					x -= 18 + 15 * (i / 2);
				}
				else
				{
					x += 18 + 15 * (i / 2);
				}
				apdat_.DrawOwner(g, (float)x, (float)(num2 - 8), 28, apdat_.GetBodyFrame(28, num3), gameFriend.owner_);
			}
			g.PopClip();
			int num4 = AppData.ClampMin(this.frame_ + 6, 0);
			// The player is drawn after the friends so it stays on top at the centre.
			apdat_.DrawOwner(g, 120f, (float)num2, 28, apdat_.GetBodyFrame(28, num4), apdat_.owner_);
			for (int j = 0; j < qlist1_.Length; j++)
			{
				num4 = this.frame_ - 6;
				// Orbs end 30 px apart, centred on 120 (three orbs give offsets -30, 0, 30), and
				// rise 25 px while easing over 10 frames starting 6 frames in.
				float x2 = (float)(120 + Graph.Easing(0, -30 * (qlist1_.Length - 1) / 2 + j * 30, 10, num4, 80));
				float y = (float)(array[6] + 25 + Graph.Easing(25, 0, 10, num4, 80));
				bool flag = num4 < 0;
				if (!flag)
				{
					// The second value of each qlist1_ entry is multiplied by 10 before display.
					apdat_.DrawAubPoint(g, x2, y, qlist1_[j][0], qlist1_[j][1] * 10, 34);
					num4 -= 10;
					// Ten frames after an orb starts moving, sprite 83 plays once, only while its
					// frame index is within that animation's length.
					bool flag2 = 0 <= num4 && num4 < apdat_.resCom_.seb[83].GetMaxFrame();
					if (flag2)
					{
						apdat_.resCom_.DrawSebAnchor(g, x2, y, 83, num4, 34);
					}
				}
			}
			int num5 = array[6] + 90;
			int num6 = 44;
			num4 = AppData.ClampMin(this.frame_ - 15, 0);
			// The clip height grows 3 px per frame after frame 15, capped at 64, e.g. frame_ 25
			// shows 30 px of text.
			g.SetClip((float)array[9], (float)(num5 - 10), (float)array[10], (float)AppData.ClampMax(num4 * 3, num6 + 20));
			string text = LT("オーブを<co=60,100,200><0>個</co>\n獲得しました!!", string.Empty + this.value1_);
			bool flag3 = text != null;
			if (flag3)
			{
				TextLayout.Draw(g, text, (float)(array[9] + 5), (float)num5, (float)(array[10] - 10), (float)num6, Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
			}
			g.ClearClip();
			// The close icon and touch id 2 appear only once switch1_ is set.
			bool flag4 = this.switch1_;
			if (flag4)
			{
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, (float)(array[7] - 5), (float)(array[2] - 5), apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// License award: license_.Check(2L) picks one of two scene layouts; then confetti, a
		/// scaled title stamp from frame 5, and a close icon from frame 10.
		/// </summary>
		private void TYPE_LICENSE_ACQUIRE_Draw(Graphics g)
		{
			int[] array = DrawWindow(g, 212, 167, LT("ライセンスの確認"), 8, 8, 8, 4);
			// Width and height come from the scene sprite's bounding rect; the scene is centred on
			// x = 120 with a 1 px grey border.
			int num = apdat_.resSociety_.seb[0].GetBoundingRect()[2];
			int num2 = apdat_.resSociety_.seb[0].GetBoundingRect()[3];
			int num3 = 120 - num / 2;
			int num4 = array[6] + 7;
			g.SetColor(153, 153, 153);
			g.FillRect((float)(num3 - 1), (float)(num4 - 1), (float)(num + 2), (float)(num2 + 2));
			bool flag = license_.Check(2L);
			if (flag)
			{
				apdat_.resSociety_.DrawSeb(g, (float)num3, (float)num4, 0, 0);
				for (int i = 0; i < 3; i++)
				{
					// Three sprites each alternate between two frames every 4 ticks, offset by one
					// tick per sprite so they do not blink together.
					apdat_.resSociety_.DrawSeb(g, (float)(num3 + 89 + 20 * i), (float)(num4 + 97), 6, i * 2 + (loopCounter_ + i) / 4 % 2);
				}
				apdat_.resSociety_.DrawSeb(g, (float)(num3 + 128), (float)(num4 + 81), 2, 0);
				apdat_.DrawResident(g, (float)(num3 + 105), (float)(num4 + 115), 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), license_.charaPresident_);
				apdat_.resSociety_.DrawSeb(g, (float)(num3 + 123), (float)(num4 + 119), 6, 12 + (loopCounter_ + 4) / 11 % 2);
				apdat_.resGame_.DrawSeb(g, (float)(num3 + 46), (float)(num4 + 116), 126, loopCounter_ / 4 % 2);
				int num5 = num3 + 71;
				int num6 = num4 + 116;
				// The owner's pose alternates between 0 and 1 every 11 frames after frame 5.
				int num7 = AppData.ClampMin(this.frame_ - 5, 0) / 11 % 2;
				apdat_.DrawOwner(g, (float)num5, (float)num6, 28, num7, apdat_.owner_);
				// The icon above the owner follows the pose: +3/-8 for pose 0, +4/-16 for pose 1.
				bool flag2 = num7 == 0;
				if (flag2)
				{
					num5 += 3;
					num6 -= 8;
				}
				else
				{
					num5 += 4;
					num6 -= 16;
				}
				apdat_.resCom_.DrawSebAnchor(g, (float)num5, (float)num6, 145, license_.icon_, 64);
			}
			else
			{
				// Second layout: scene frame 1, shifted sprite offsets, and the president drawn
				// through apdat_.characters_.
				apdat_.resSociety_.DrawSeb(g, (float)num3, (float)num4, 1, 0);
				for (int j = 0; j < 3; j++)
				{
					apdat_.resSociety_.DrawSeb(g, (float)(num3 + 95 + 20 * j), (float)(num4 + 99), 6, 6 + j * 2 + (loopCounter_ + j) / 4 % 2);
				}
				apdat_.resSociety_.DrawSeb(g, (float)(num3 + 125), (float)(num4 + 81), 3, 0);
				apdat_.DrawResident(g, (float)(num3 + 102), (float)(num4 + 116), 0, loopCounter_ % apdat_.resResident_.seb[0].GetMaxFrame(), apdat_.characters_[license_.charaPresident_]);
				apdat_.resSociety_.DrawSeb(g, (float)(num3 + 124), (float)(num4 + 119), 6, 14 + (loopCounter_ + 4) / 11 % 2);
				apdat_.resGame_.DrawSeb(g, (float)(num3 + 50), (float)(num4 + 115), 126, loopCounter_ / 4 % 2);
				int num8 = num3 + 69;
				int num9 = num4 + 116;
				int num10 = AppData.ClampMin(this.frame_ - 5, 0) / 11 % 2;
				apdat_.DrawOwner(g, (float)num8, (float)num9, 28, num10, apdat_.owner_);
				bool flag3 = num10 == 0;
				if (flag3)
				{
					num8 += 3;
					num9 -= 8;
				}
				else
				{
					num8 += 4;
					num9 -= 16;
				}
				apdat_.resCom_.DrawSebAnchor(g, (float)num8, (float)num9, 145, license_.icon_, 64);
			}
			this.DrawConffetti(g, num3, num4, num, num2);
			// The title stamp starts at frame 5: a white blend whose alpha eases 255 to 0 over 5
			// frames while the scale eases 0.6 to 0.5 over 2.
			int num11 = this.frame_ - 5;
			bool flag4 = num11 >= 0;
			if (flag4)
			{
				int num12 = Graph.Easing(255, 0, 5, num11, -80);
				// The blend is pushed only while non-zero, and the pop repeats the test so the
				// stack stays balanced.
				bool flag5 = num12 != 0;
				if (flag5)
				{
					g.PushBlendMode(1, 255, 255, 255, num12);
				}
				float num13 = Graph.Easing(0.6f, 0.5f, 2f, (float)num11, 80f);
				g.PushMatrix(Matrix.ScaleTemporary(num13, num13, 0f, 0f));
				apdat_.resSociety_.DrawSebAnchor(g, 120f, (float)(num4 + 17), 4, license_.id_, 34);
				apdat_.resSociety_.DrawSebAnchor(g, 120f, (float)(num4 + 32 + 17), 5, license_.id_, 34);
				g.PopMatrix();
				bool flag6 = num12 != 0;
				if (flag6)
				{
					g.PopBlendMode();
				}
			}
			bool flag7 = this.frame_ >= 10;
			if (flag7)
			{
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, (float)(array[1] - 16), (float)(array[2] - 5), apdat_.resCom_.img, -1);
				surface.GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// Technology upgrade confirmation; itemData_[200] is the item whose stock pays the
		/// level-up cost.
		/// </summary>
		private void TYPE_TECH_UPGRADE_Draw(Graphics g)
		{
			data.ItemData itemData = apdat_.itemData_[200];
			int[] array = DrawWindow(g, 218, 188, LT("進化内容の確認"), 8, 24, 32, 4, page_, this.list1_.Length, 0, 0);
			bool flag = this.ary1_.Size() > 0;
			if (flag)
			{
				DrawScroll(g, array, this.ary1_.Size(), 3, 0, 131072);
			}
			int num2 = GetBoxHeaderY(array[6]);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("<0>のﾃｸﾉﾛｼﾞｰ", technology_.name_), 120f, (float)num2, 2);
			int num3 = array[6] + 14;
			int num4 = num3;
			int num5 = num4 + 21;
			int num6 = array[9] + 25;
			// The technology icon is drawn at double scale inside a pushed matrix.
			g.PushMatrix(Matrix.ScaleTemporary(2f, 2f, 0f, 0f));
			this.apdat_.DrawIcon(g, (float)num6, (float)(num4 - 2), this.technology_);
			g.PopMatrix();
			int num7 = num6 + 85;
			num6 = num7 + 45;
			this.apdat_.resCom_.DrawSeb(g, (float)num7, (float)(num4 + 1), 50, 0);
			this.apdat_.DrawNumImage(g, 80, this.technology_.level_, (float)(num6 - 8), (float)(num4 + 1), 0, 4);
			// The arrow between current and next level shifts 1 px every 5 ticks.
			this.apdat_.resCom_.DrawSeb(g, (float)num6 - 2.5f + (float)(this.loopCounter_ / 5 % 2), (float)(num4 + 6), 5, 5);
			this.apdat_.DrawNumImage(g, 80, this.technology_.level_ + 1, (float)(num6 + 8), (float)(num4 + 1), 0, 0);
			this.apdat_.DrawIcon(g, (float)(num7 - 1), (float)(num5 - 2), itemData, false);
			g.PushMatrix(Matrix.ScaleTemporary(1.14f, 1.14f, 0f, 0f));
			// Sprite set 95 is used when stock covers the cost, 96 otherwise; cost and stock are
			// drawn with the same set.
			int num8 = (itemData.GetStock() >= this.technology_.GetLevelUpCost()) ? 95 : 96;
			this.apdat_.resCom_.DrawSebAnchor(g, (float)num6, (float)(num5 + 1), num8, 10, 2);
			this.apdat_.DrawNumImage(g, num8, this.technology_.GetLevelUpCost(), (float)(num6 - 8), (float)(num5 + 1), 0, 4);
			this.apdat_.DrawNumImage(g, num8, itemData.GetStock(), (float)(num6 + 8), (float)(num5 + 1), 0, 0);
			g.PopMatrix();
			num3 += 43;
			// The change list shows three rows of ary1_ from scrollValue_, 19 px apart; rows past
			// the end draw only their dividers.
			bool flag2 = this.ary1_.Size() > 0;
			if (flag2)
			{
				g.PushFont(10);
				for (int i = 0; i < 3; i++)
				{
					bool flag3 = i == 0;
					if (flag3)
					{
						g.SetColor(AppData.COLOR_RULED_LINE);
					}
					else
					{
						g.SetColor(200, 200, 200);
					}
					g.DrawLine((float)(array[9] + 2), (float)num3, (float)(array[7] - 2), (float)num3, 1f);
					int num9 = this.scrollValue_ + i;
					bool flag4 = num9 < this.ary1_.Size();
					if (flag4)
					{
						// Each entry is an object[] of {int marker, DataPack, string}; a marker of
						// 1 adds sprite 132 beside the icon.
						object[] array2 = (object[])this.ary1_.ElementAt(num9);
						game.DataPack dataPack = (game.DataPack)array2[1];
						// Type-14 packs show the icon of the skill named by their BodyStyleData's
						// masterly_.
						bool flag5 = dataPack.type_ == 14;
						if (flag5)
						{
							this.apdat_.DrawIcon(g, (float)(array[9] + 10), (float)(num3 + 5 - 2), this.apdat_.skillData_[dataPack.Get<data.BodyStyleData>().masterly_]);
						}
						else
						{
							this.apdat_.DrawIcon(g, (float)(array[9] + 10), (float)(num3 + 5 - 3), dataPack, 0);
						}
						bool flag6 = (int)array2[0] == 1;
						if (flag6)
						{
							this.apdat_.resCom_.DrawSebAnchor(g, (float)(array[9] + 10 + 19), (float)(num3 + 5 - 3 + 16), 132, 0, 68);
						}
						string text = (string)array2[2];
						g.SetColor(30, 30, 30);
						g.DrawText(text, (float)(array[9] + 10 + 20), (float)(num3 + 5), 168f, 0);
					}
					num3 += 19;
				}
				g.PopFont();
			}
			num2 = GetBoxFooterY(array[8]);
			int num10 = 1;
			// Button style 3 is used when there is no building or the stock is short, style 1
			// otherwise; the touch region is added either way.
			bool flag7 = this.building_ == null || itemData.GetStock() < this.technology_.GetLevelUpCost();
			if (flag7)
			{
				num10 = 3;
			}
			// DrawButton calls the delegate to paint the label and returns the button rect [x, y,
			// w, h], which becomes touch region 1310720.
			int[] array3 = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH)
			{
				btnG.PushFont(9);
				string text2 = LT("スタート");
				btnG.SetColor(255, 255, 255);
				btnG.DrawStringBold(text2, (float)(btnX + btnW / 2), (float)(btnY + 8), Graphics.GetColorOfRGB(60, 100, 200), 2);
				btnG.PopFont();
			}, 120, num2, this.apdat_.resGame_.seb[38], num10, 70, this.view_.CheckTouch(3, 131072), 2);
			surface.GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3], 1310720);
		}

		/// <summary>
		/// Building upgrade confirmation: model preview, name, level, effect or environment, cost,
		/// an optional change list, and a start button.
		/// </summary>
		private void TYPE_BUILD_UPGRADE_Draw(Graphics g)
		{
			int num = 189;
			// Without change rows the window is 57 px shorter: 132 instead of 189.
			bool flag = this.ary1_.Size() <= 0;
			if (flag)
			{
				num -= 57;
			}
			int[] array = DrawWindow(g, 218, num, LT("アップグレードしますか？"), 8, 8, 32, 4);
			data.ChipModel model = building_.model_;
			bool flag2 = this.ary1_.Size() > 0;
			if (flag2)
			{
				DrawScroll(g, array, this.ary1_.Size(), 3, 0, 131072);
			}
			int num3 = GetBoxHeaderY(array[6]);
			int num4 = array[9] + 2;
			int num5 = array[6] + 2;
			int num6 = 80;
			int num7 = 71;
			// Model baseline is 34 px below the preview top, 10 px lower for models covering four
			// or more tiles.
			int num8 = num5 + num7 - 29 - 8;
			bool flag3 = model.sizeHeight_ * model.sizeWidth_ >= 4;
			if (flag3)
			{
				num8 += 10;
			}
			// The model is clipped to the 80x71 preview box.
			g.SetClip((float)num4, (float)num5, (float)num6, (float)num7);
			apdat_.DrawChipModel(g, building_, num4 + num6 / 2, num8, true);
			g.ClearClip();
			int num9 = num4 + num6 + 10;
			int num10 = num9;
			int num11 = array[6] + 8;
			int num12 = num10 + 50;
			int num13 = num12 + 5 + 5;
			int num14 = num13 + 8 + 5;
			g.PushFont(10);
			g.SetColor(60, 100, 200);
			g.DrawString(building_.GetName(), (float)num10, (float)(num11 + 1));
			num11 += 16;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("ﾚﾍﾞﾙ"), (float)num10, (float)(num11 + 1));
			apdat_.DrawNumImage(g, 80, (long)building_.level_, (float)num12, (float)(num11 + 1), 0, 4);
			apdat_.resCom_.DrawSeb(g, (float)(num13 + (loopCounter_ / 5 % 2)), (float)(num11 + 5), 5, 5);
			apdat_.DrawNumImage(g, 80, (long)(building_.level_ + 1), (float)num14, (float)(num11 + 1), 0, 0);
			num10 = num9;
			num11 += 16;
			// The effect row appears only when effOmit_ is non-empty; a crop item's unit replaces
			// effUnit_.
			bool flag4 = model.effOmit_ != null && model.effOmit_.Length > 0;
			if (flag4)
			{
				g.SetColor(60, 100, 200);
				g.DrawText(model.effOmit_, (float)num10, (float)(num11 + 1), 20f, 0);
				string text = model.effUnit_;
				bool flag5 = model.GetCropItem() != null;
				if (flag5)
				{
					text = model.GetCropItem().unit_;
				}
				g.SetColor(30, 30, 30);
				// Values at the current and next level go through ChangeMeasurementSystem with the
				// chosen unit.
				g.DrawText(string.Empty + AppData.ChangeMeasurementSystem((long)building_.GetValue(false, building_.level_), text), (float)(num12 - 28), (float)(num11 + 1), 28f, 4);
				apdat_.resCom_.DrawSeb(g, (float)(num13 + (loopCounter_ / 5 % 2)), (float)(num11 + 5), 5, 5);
				g.DrawText(string.Empty + AppData.ChangeMeasurementSystem((long)building_.GetValue(false, building_.level_ + 1), text), (float)num14, (float)(num11 + 1), 28f, 0);
			}
			else
			{
				// Without an effect row, models with flag 1048576 show environment values for the
				// current and next level.
				bool flag6 = model.Check(1048576L);
				if (flag6)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("環境"), (float)num10, (float)(num11 + 1));
					g.SetColor(30, 30, 30);
					g.DrawString((long)model.GetFacilEnvironment(building_.level_), (float)num12, (float)(num11 + 1), 4);
					apdat_.resCom_.DrawSeb(g, (float)(num13 + (loopCounter_ / 5 % 2)), (float)(num11 + 5), 5, 5);
					g.DrawString((long)model.GetFacilEnvironment(building_.level_ + 1), (float)num14, (float)(num11 + 1));
				}
			}
			num10 = num9;
			num11 += 16;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("費用"), (float)num10, (float)(num11 + 1));
			g.SetColor(30, 30, 30);
			// The cost turns red when CheckMoney reports it cannot be paid.
			bool flag7 = !apdat_.CheckMoney(building_.GetUpgradeCost(-1));
			if (flag7)
			{
				g.SetColor(255, 0, 0);
			}
			g.DrawString(MyFormBase.YEN(building_.GetUpgradeCost(-1)), (float)num13, (float)(num11 + 1), 2);
			g.PopFont();
			bool flag8 = this.ary1_.Size() > 0;
			if (flag8)
			{
				g.PushFont(10);
				// The change list starts just below the 71 px preview box.
				num11 = num5 + num7;
				for (int i = 0; i < 3; i++)
				{
					bool flag9 = i == 0;
					if (flag9)
					{
						g.SetColor(AppData.COLOR_RULED_LINE);
					}
					else
					{
						g.SetColor(200, 200, 200);
					}
					g.DrawLine((float)(array[9] + 2), (float)num11, (float)(array[7] - 2), (float)num11, 1f);
					int num15 = this.scrollValue_ + i;
					bool flag10 = num15 < this.ary1_.Size();
					if (flag10)
					{
						object[] array2 = (object[])this.ary1_.ElementAt(num15);
						game.DataPack data = (game.DataPack)array2[1];
						this.apdat_.DrawIcon(g, (float)(array[9] + 10), (float)(num11 + 5 - 3), data, 0);
						string text2 = (string)array2[2];
						g.SetColor(30, 30, 30);
						g.DrawString(text2, (float)(array[9] + 10 + 20), (float)(num11 + 5));
					}
					num11 += 19;
				}
				g.PopFont();
			}
			num3 = GetBoxFooterY(array[8]);
			// Unlike the technology screen, this button always uses style 1.
			int[] array3 = DrawButton(g, delegate(Graphics btnG, int btnX, int btnY, int btnW, int btnH)
			{
				btnG.PushFont(9);
				string s = LT("スタート");
				btnG.SetColor(255, 255, 255);
				btnG.DrawStringBold(s, (float)(btnX + btnW / 2), (float)(btnY + 8), Graphics.GetColorOfRGB(60, 100, 200), 2);
				btnG.PopFont();
			}, 120, num3, this.apdat_.resGame_.seb[38], 1, 70, this.view_.CheckTouch(3, 131072), 2);
			surface.GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3], 1310720);
		}
	}
}
