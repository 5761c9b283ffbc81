/*
 * Draws several modal windows of the game's sub-form, one method per window type, each called once
 * per frame with the current Graphics. Every method first calls DrawWindow, which returns an int
 * array of window positions: rect[9] and rect[7] are used as the content's left and right edges,
 * rect[6] and rect[8] as its top and bottom, and rect[10] and rect[11] as its width and height.
 * Contents are then drawn from shared fields that other parts of the class advance, such as mode_,
 * frame_, select_, scrollValue_, page_, list1_ and ary1_. Touch areas are registered with
 * GameView.AddTouch, with row tags built as 131072 | index so the handler can recover the row. All
 * labels pass through MyFormBase.LT.
 */
using form;
using game;
using game.map;
using game.paint;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using main;
using surface;
using java.lang;
using java.util;
using kairo.unity;
using kairo.unity.graph;
using data;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws the item-use window as a state machine on mode_, with frame_ as the clock. Mode 0
		/// shows the item and a use button, mode 1 plays the use animation, modes 2 and 3 show the
		/// outcome, and mode 4 shows a call that connects once frame_ reaches TYPE_TRAINING.
		/// </summary>
		private void TYPE_USE_TOOL_Draw(Graphics g)
		{
			int[] rect = base.DrawWindow(g, 208, SubForm.TYPE_FRIEND_GIFT, MyFormBase.LT("アイテムの使用"), 8, 24, 21, 4);
			int left = rect[9] + 10;
			int boxHeaderY = base.GetBoxHeaderY(rect[6]);
			boxHeaderY = base.GetBoxHeaderY(rect[6]);
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			g.DrawString(this.itemData_.name_, 120f, (float)boxHeaderY, 2);
			int y = rect[6] + SubForm.TYPE_DEVCAR_GROUP;
			ResourceManager resourceManager = this.resEvents_[2];
			resourceManager.DrawSebAnchor(g, 120f, (float)y, 0, 0, 34);
			y += 24;
			int machineX = SubForm.TYPE_SPONSOR_PAY;
			int machineY = y + 10;
			int centerX = SubForm.TYPE_PARTS_INFO;
			int iconY = y + 2;
			// The centre of the content box is rect[9] + rect[10] / 2 across and rect[6] +
			// rect[11] / 2 down.
			resourceManager.DrawSebAnchor(g, (float)(rect[9] + rect[10] / 2), (float)(rect[6] + rect[11] / 2 - 1), 1, 0, 34);
			if (this.mode_ == 0)
			{
				this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 111, 0);
				// The icon is drawn at double size inside a scale that is popped straight away, so
				// all later drawing is unscaled.
				g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
				this.apdat_.DrawIcon(g, (float)(centerX - 16), (float)(iconY - 32), this.itemData_, false);
				g.PopMatrix();
			}
			else if (this.mode_ == 1)
			{
				// switch1_ is set further down, once the use text has finished sliding in. The
				// machine therefore animates only after that point.
				if (this.switch1_)
				{
					// frame2_ is post-incremented on every draw, so (1 + frame2_ / 10) % 2
					// alternates the sprite: frames 0 to 9 give 1, and frames 10 to 19 give 0.
					this.apdat_.resGame_.DrawSeb(g, machineX, machineY, 111, (1 + this.frame2_++ / 10) % 2);
				}
				else
				{
					this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 111, 0);
				}
				// The whole icon is shown only for the first 10 frames, after which only the
				// scattered pieces below remain.
				if (this.frame_ < 10)
				{
					g.PushMatrix(Matrix.Scale(2f, 2f, 0f, 0f));
					this.apdat_.DrawIcon(g, (float)(centerX - 16), (float)(iconY - 32), this.itemData_, false);
					g.PopMatrix();
				}
				if (this.ary2_ != null)
				{
					// ary2_ and ary1_ are read in parallel by index, so ary1_ needs at least as
					// many entries as ary2_. motion[0] and motion[1] are positions in hundredths
					// of a pixel: motion[0] = 250 moves the piece 2 px right. A negative motion[4]
					// hides the piece.
					for (int k = 0; k < this.ary2_.Size(); k++)
					{
						int[] motion = (int[])this.ary2_.ElementAt(k);
						DataPack pack = (DataPack)this.ary1_.ElementAt(k);
						if (motion[4] >= 0)
						{
							this.apdat_.DrawIcon(g, (float)(centerX - 8 + motion[0] / 100), (float)(iconY - 16 + 2 - motion[1] / 100), pack.Get<ItemData>(), false);
						}
					}
				}
				// The effect plays at half rate (frame_ 9 gives effect frame 4) and disappears
				// once it passes the last frame of sprite 116.
				int effectFrame = this.frame_ / 2;
				if (effectFrame < this.apdat_.resCom_.seb[116].GetMaxFrame())
				{
					this.apdat_.resCom_.DrawSeb(g, (float)centerX, (float)(iconY - 16), 116, effectFrame);
				}
			}
			else if (this.mode_ == 2)
			{
				this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 140, 2 + this.frame_ / 10 % 2);
			}
			else if (this.mode_ == 3)
			{
				// With an empty list1_, or during the first 5 frames, sprite 140 frame 0 is drawn.
				// Otherwise the machine alternates every 10 frames, counted from frame 5.
				if (this.list1_.Length == 0 || this.frame_ < 5)
				{
					this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 140, 0);
				}
				else
				{
					this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 111, (this.frame_ - 5) / 10 % 2);
				}
				int clipW = SubForm.TYPE_DEVELOPED_PARTS;
				int clipH = SubForm.TYPE_TUNEUPD_PARTS;
				int clipX = rect[9] + rect[10] / 2 - clipW / 2;
				int clipY = rect[6] + rect[11] / 2 - clipH / 2;
				g.PushClip((float)clipX, (float)clipY, (float)clipW, (float)clipH);
				// The alpha for the blend pushed over the characters comes from Graph.Easing
				// between 255 and 0 over 5 steps of frame_ - 1. The clip keeps the characters
				// inside a centred box of TYPE_DEVELOPED_PARTS by TYPE_TUNEUPD_PARTS.
				int alpha = Graph.Easing(255, 0, 5, this.frame_ - 1, 0);
				g.PushBlendMode(1, 255, 255, 255, alpha);
				for (int l = 0; l < this.list1_.Length; l++)
				{
					Character character = this.apdat_.characters_[this.list1_[l]];
					// Characters are spaced 20 px apart and centred on TYPE_PARTS_INFO. With three
					// characters, the offsets are -20, 0 and +20.
					int charaX = SubForm.TYPE_PARTS_INFO - (this.list1_.Length - 1) * 20 / 2 + l * 20;
					// Characters passing Check(4L) use body motion 3, and all others use motion
					// 10.
					if (character.Check(4L))
					{
						this.apdat_.DrawChara(g, charaX, y, 3, (this.frame_ - 5) / 10 % 2, character, 0, -1);
					}
					else
					{
						this.apdat_.DrawChara(g, charaX, y, 10, (this.frame_ - 5) / 10 % 2, character, 0, -1);
					}
				}
				g.PopBlendMode();
				g.PopClip();
			}
			else if (this.mode_ == 4)
			{
				this.apdat_.resGame_.DrawSeb(g, (float)machineX, (float)machineY, 111, 0);
				bool calling = this.frame_ < SubForm.TYPE_TRAINING;
				g.PushFont(9);
				string text = MyFormBase.LT("呼出中");
				// Outside Japanese, the calling text is only the growing dots, and the connected
				// text is "!!".
				if (!MyFormBase.Jp())
				{
					text = string.Empty;
				}
				// textX is measured before the dots are added, so the text's left edge stays fixed
				// while the dots grow.
				int textX = SubForm.TYPE_PARTS_INFO - g.StringWidth(text) / 2;
				// One dot is added per 10 frames, so frame_ 35 shows three dots.
				for (int m = 0; m < this.frame_ / 10; m++)
				{
					text += ".";
				}
				if (!calling)
				{
					text = MyFormBase.LT("通話中");
					if (!MyFormBase.Jp())
					{
						text = "!!";
					}
					textX = SubForm.TYPE_PARTS_INFO - g.StringWidth(text) / 2;
				}
				g.SetColor(0, 0, 0);
				g.DrawString(text, (float)textX, (float)(machineY - 10));
				g.PopFont();
				Character bg = null;
				// Item ids 83, 84 and 85 select characters 15, 16 and 17. Any other id leaves bg
				// null for DrawResident.
				if (this.itemData_.id_ == 83)
				{
					bg = this.apdat_.characters_[15];
				}
				if (this.itemData_.id_ == 84)
				{
					bg = this.apdat_.characters_[16];
				}
				if (this.itemData_.id_ == 85)
				{
					bg = this.apdat_.characters_[17];
				}
				// While calling, the resident is drawn under render mode (0,0,0). The mode is
				// popped right after, so it affects only that draw.
				if (calling)
				{
					g.PushRenderMode(0, 0, 0);
				}
				this.apdat_.DrawResident(g, 120f, (float)(machineY - 10 - 2), 1, 0, bg);
				if (calling)
				{
					g.PopRenderMode();
				}
			}
			// boxHeaderY is reused from here on as the footer text position.
			boxHeaderY = base.GetBoxFooterY(rect[8]);
			if (this.mode_ == 0)
			{
				g.SetColor(30, 30, 30);
				string label = MyFormBase.LT("使う");
				// When the item is already in use, the button offers to extend its time instead of
				// using it.
				if (this.apdat_.GetUsingItem((int)this.itemData_.id_) != null)
				{
					label = MyFormBase.LT("時間を延長する");
				}
				int[] button = base.DrawCommand(g, label, SubForm.TYPE_PARTS_INFO, boxHeaderY, 2, true, 10, true);
				GameView.AddTouch(g, 2, button[0], button[1], button[2], button[3], 0, TouchOption.Create().Margin(31, 31, 9, 18));
			}
			// The use text starts 8 frames in and slides up inside a 14 px clip. Its offset is 14
			// - elapsed * 2, clamped at 0, so elapsed 3 draws it 8 px low and elapsed 7 draws it
			// in place.
			if (this.mode_ == 1 && this.frame_ > 8)
			{
				int elapsed = this.frame_ - 8;
				string useText = this.itemData_.useText_;
				g.PushClip(0f, (float)(boxHeaderY - 1), 240f, 14f);
				g.SetColor(30, 30, 30);
				g.DrawString(useText, 120f, (float)(boxHeaderY + AppData.ClampMin(14 - elapsed * 2, 0)), 2);
				g.PopClip();
				// Once the text is in place, the advance marker (resCom_ sprite 4) is animated at
				// the window corner. A bare touch 2 is then registered to accept the tap that
				// continues.
				if (elapsed >= 7)
				{
					this.switch1_ = true;
					this.apdat_.resCom_.seb[4].Frame();
					this.apdat_.resCom_.seb[4].Draw(g, (float)(rect[7] - 5), (float)(rect[2] - 5), this.apdat_.resCom_.img, -1);
					GameView.AddTouch(2);
				}
			}
			// Mode 3 reports either no effect or how many people now need an assignment, using the
			// same advance marker and touch 2.
			if (this.mode_ == 3)
			{
				g.SetColor(30, 30, 30);
				if (this.list1_.Length == 0)
				{
					g.DrawString(MyFormBase.LT("効果がありませんでした…"), 120f, (float)boxHeaderY, 2);
				}
				else
				{
					g.DrawString(MyFormBase.LT("<0>人の配属先を選びましょう!!", (long)this.list1_.Length), 120f, (float)boxHeaderY, 2);
				}
				this.apdat_.resCom_.seb[4].Frame();
				this.apdat_.resCom_.seb[4].Draw(g, (float)(rect[7] - 5), (float)(rect[2] - 5), this.apdat_.resCom_.img, -1);
				GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// Lists the buildings in ary1_, seven rows at a time from scrollValue_, with 18 px per row
		/// and the row select_ highlighted.
		/// </summary>
		private void TYPE_BUILD_LIST_Draw(Graphics g)
		{
			int[] rect = base.DrawWindow(g, 218, 186, MyFormBase.LT("施設の一覧"), 8, 8, 21, 4);
			int left = rect[9] + 10;
			int boxHeaderY = base.GetBoxHeaderY(rect[6]);
			base.DrawScroll(g, rect, this.ary1_.Size(), 7, 0, 131072);
			boxHeaderY = base.GetBoxHeaderY(rect[6]);
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			ChipModel chipModel = null;
			boxHeaderY = rect[6] + 10;
			// The loop covers the visible window and stops early when the list runs out.
			for (int i = this.scrollValue_; i < this.scrollValue_ + 7; i++)
			{
				if (i >= this.ary1_.Size())
				{
					break;
				}
				Building building = (Building)this.ary1_.ElementAt(i);
				ChipModel model = building.model_;
				chipModel = model;
				if (this.select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect((float)(left + 20 - 1), (float)(boxHeaderY - 1), (float)(rect[7] - 10 - (left + 20) + 1), 14f);
				}
				// The tag uses the absolute list index i rather than the row on screen, so the
				// handler gets the building's position in ary1_.
				GameView.AddTouch(g, 11, left + 20 - 1, boxHeaderY - 1, rect[7] - 10 - (left + 20) + 1, 14, 131072 | i);
				// The building's chip model is drawn at quarter scale, clipped to a 30 by 18 box
				// at the window's left edge.
				g.PushClip((float)rect[9], (float)(boxHeaderY - 3), 30f, 18f);
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.25f, 0.25f, 0f, 0f));
				int chipX = left + 5;
				int chipY = boxHeaderY + 5;
				// Buildings with rotate direction 1 are shifted 15 px left before drawing.
				if (building.GetRotateDirect() == 1)
				{
					chipX -= 15;
				}
				// BeginLocalCoordination rewrites chipX and chipY by ref for the pushed scale. It
				// is paired with EndLocalCoordination before the matrix and clip are popped.
				g.BeginLocalCoordination(ref chipX, ref chipY);
				this.apdat_.DrawChipModel(g, building, chipX, chipY, true);
				g.EndLocalCoordination();
				g.PopMatrix();
				g.PopClip();
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(building.GetName(), (float)(left + 20), (float)boxHeaderY);
				// A level number is drawn only for models that have levels.
				if (model.HasLevel())
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(rect[7] - SubForm.TYPE_RESEARCH_GROUP), (float)(boxHeaderY + 1), 50);
					this.apdat_.DrawNumImage(g, SubForm.TYPE_COMPOSE_EXECUTE, (long)building.level_, (float)(rect[7] - 10), (float)(boxHeaderY + 1), 0, 4);
				}
				if (this.select_ == i)
				{
					this.apdat_.resCom_.seb[1].Draw(g, (float)(left - 10), (float)(boxHeaderY + 6), this.apdat_.resCom_.img, -1);
				}
				boxHeaderY += 18;
			}
			boxHeaderY = base.GetBoxFooterY(rect[8]);
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			g.DrawString(MyFormBase.LT("タッチして詳細確認"), 120f, (float)boxHeaderY, 2);
		}

		/// <summary>
		/// Explains each main driver stat on one 20 px row: the stat's name, followed by its
		/// explanation strings placed in two evenly divided columns.
		/// </summary>
		private void TYPE_STATUS_HINT_Draw(Graphics g)
		{
			// Nothing is drawn unless this form is on top, so the window vanishes while another
			// form covers it.
			if (!this.apdat_.IsTopForm(this))
			{
				return;
			}
			int[] rect = base.DrawWindow(g, 218, SubForm.TYPE_LT_002, MyFormBase.LT("能力について"), 8, 8, 21, 4);
			int left = rect[9] + 10;
			int boxHeaderY = base.GetBoxHeaderY(rect[6]);
			boxHeaderY = rect[6] + 10;
			for (int i = 0; i < Character.MAIN_STATUS.Length; i++)
			{
				int status = Character.MAIN_STATUS[i];
				g.SetColor(SubForm.TYPE_OFFER, 100, 200);
				if (this.select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect((float)(left - 1), (float)(boxHeaderY - 1), (float)(rect[7] - 10 - left + 2), 14f);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				}
				g.DrawString(Character.STATUSNAME[status], (float)left, (float)boxHeaderY);
				// On the selected row, the explanations keep the selection text colour. On other
				// rows they are drawn in dark grey.
				if (this.select_ != i)
				{
					g.SetColor(30, 30, 30);
				}
				// Null explanation entries are skipped. Each remaining entry j is centred in slot
				// j of the span from left + 50 to rect[7] - 10, split into two.
				for (int j = 0; j < Character.STATUSEXPLAIN[status].Length; j++)
				{
					string text = Character.STATUSEXPLAIN[status][j];
					if (text != null)
					{
						int[] area = this.apdat_.GetEvenlyDivisionArea(left + 50, rect[7] - 10, 0, j, 2, true);
						g.DrawString(text, (float)area[2], (float)boxHeaderY, 2);
					}
				}
				GameView.AddTouch(g, 10, left, boxHeaderY, rect[7] - 10 - left, 12, 131072 | i, TouchOption.Create(16));
				boxHeaderY += 20;
			}
			boxHeaderY = base.GetBoxFooterY(rect[8]);
			g.SetColor(SubForm.TYPE_OFFER, 100, 200);
			g.DrawString(MyFormBase.LT("知りたい項目をタッチしてください"), 120f, (float)boxHeaderY, 2);
		}

		/// <summary>
		/// Draws a colour picker over the form below it: that form is drawn first, the screen is
		/// dimmed, and the choices are laid out in a three-column grid.
		/// </summary>
		private void TYPE_CAR_COLOR_SELECT_Draw(Graphics g)
		{
			// Touch registration is turned off while the form below draws, so its buttons cannot
			// catch taps meant for this picker. It is turned back on straight after.
			this.view_.SetTouchRegistEnable(false);
			int formIndex = this.formMan_.GetFormIndex(this);
			// The form one index below this one is cast to SubForm, so this picker must always be
			// opened on top of a SubForm.
			SubForm parent = (SubForm)this.formMan_.GetForm(formIndex - 1);
			// forceDraw_ is set only for the length of this Draw call and then cleared.
			parent.forceDraw_ = true;
			parent.Draw(g);
			parent.forceDraw_ = false;
			this.view_.SetTouchRegistEnable(true);
			// The origin is reset to 0,0 so the dimming and grid use whole-screen coordinates
			// until PopOrigin.
			g.PushOrigin(0, 0, false);
			g.SetColor(0, 0, 0, SubForm.TYPE_MATCHRACE_RESULT);
			g.FillRect(0f, 0f, (float)this.view_.GetGameWidth(), (float)this.view_.GetGameHeight());
			// The loop runs Length + 1 times. The selected colour is skipped in its own turn and
			// drawn in the extra last pass, so it lands on top. With 6 colours and select_ 2, the
			// order is 0, 1, 3, 4, 5, 2.
			for (int i = 0; i < this.list1_.Length + 1; i++)
			{
				int color = i;
				if (i < this.list1_.Length)
				{
					if (i == this.select_)
					{
						continue;
					}
				}
				else
				{
					color = this.select_;
				}
				// A choice that is currently touched is drawn at 1.2 times its size. That scale is
				// popped after the car is drawn.
				bool touched = this.view_.CheckTouch(3, 131072 | color);
				if (touched)
				{
					g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(1.2f, 1.2f, 0f, 0f));
				}
				// Colour 4 falls in column 1, row 1. The middle column sits at the screen centre,
				// and neighbouring columns are TYPE_LAYOFF apart.
				int col = color % 3;
				int row = color / 3;
				int x = this.view_.GetGameWidth() / 2 - SubForm.TYPE_LAYOFF + col * SubForm.TYPE_LAYOFF;
				int y = this.view_.GetGameHeight() / 2 - SubForm.TYPE_GETITEM + row * SubForm.TYPE_GETITEM;
				g.PushMatrix(kairo.unity.ui.Matrix.ScaleTemporary(0.6f, 0.6f, 0f, 0f));
				this.apdat_.resCom_.DrawSebAnchor(g, (float)x, (float)y, SubForm.TYPE_OWNER_INFO, 0, 34);
				g.PopMatrix();
				int carX = x;
				int carY = y + 8;
				g.BeginLocalCoordination(ref carX, ref carY);
				this.apdat_.DrawCar(g, (float)carX, (float)carY, new PaintCar(this.car_.GetData(), 4, color, (int)this.car_.grade_, this.car_.state_ == CarState.INIT, this.car_.GetTire(), 0, 0, 0), 0, -1);
				g.EndLocalCoordination();
				if (touched)
				{
					g.PopMatrix();
				}
				// Each choice registers touch 3, tagged with its colour index.
				GameView.AddTouch(g, 3, x - 30, y - 26, SubForm.TYPE_LAYOFF, SubForm.TYPE_GETITEM, 131072 | color, TouchOption.Create().Margin(0, 0, 0, 0));
			}
			g.PopOrigin();
		}

		/// <summary>
		/// Shows the result of tuning car arg2_ for group arg1_. The group's main talking character
		/// reacts as each row of qlist1_ animates in; each row holds a spec index, the old value
		/// and the new value.
		/// </summary>
		private void TYPE_TUNEUPD_MACHINE_Draw(Graphics g)
		{
			if (!this.apdat_.IsTopForm(this))
			{
				return;
			}
			int chara = this.apdat_.groups_[this.arg1_].GetMainTalkChara();
			CarData carData = this.apdat_.carData_[this.arg2_];
			string title = MyFormBase.LT("車種の改良結果");
			int[][] results = this.qlist1_;
			int teamColor = (int)this.apdat_.teamData_[0].color_;
			int[] rect = base.DrawWindow(g, 203, 186, title, 8, 24, 21, 4);
			int y = base.GetBoxHeaderY(rect[6]);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(carData.GetName(0), 120f, (float)y, 2);
			// page_ picks which event resource supplies the backdrop and base sprites.
			int eventId = this.eventIds_[this.page_];
			this.resEvents_[eventId].seb[0].DrawFrame(g, (float)(rect[9] + 4), (float)(rect[6] + 4), this.resEvents_[eventId].img, 0, -1);
			int baseY = rect[6] + 4 + SubForm.TYPE_COMPOSE_MATERIAL;
			int animFrame = 0;
			this.resEvents_[eventId].DrawSeb(g, 120f, (float)(baseY - 39), 1);
			this.apdat_.DrawCar(g, 120f, (float)(baseY - 39 + 24), new PaintCar(carData, 4, teamColor, -1, false, 0, 0, 0, 0).SetLoop(animFrame), 0, -1);
			int charaX = SubForm.TYPE_CAR_COLOR_SELECT;
			int charaY = baseY - 10;
			int motion = 14;
			// Until frame 64, the character uses motion 14, alternating frames 6 and 7 at a period
			// of BODY_PARAMS[14][1]. At exactly 64 it shows motion 10 frame 0, and after that
			// motion 10 is driven by GetBodyFrame.
			if (this.frame_ < 64)
			{
				animFrame = 6 + this.frame_ / (int)AppData.BODY_PARAMS[14][1] % 2;
			}
			else if (this.frame_ > 64)
			{
				motion = 10;
				animFrame = this.apdat_.GetBodyFrame(10, this.frame_ - 64);
			}
			else
			{
				motion = 10;
				animFrame = 0;
			}
			this.apdat_.DrawChara(g, charaX, charaY, motion, animFrame, this.apdat_.characters_[chara], 0, -1);
			// From frame 24, sprite 32 plays at half rate until it runs out of frames.
			if (this.frame_ >= 24)
			{
				animFrame = (this.frame_ - 24) / 2;
				if (animFrame < this.apdat_.resGame_.seb[32].GetMaxFrame())
				{
					this.apdat_.resGame_.DrawSeb(g, 120f, (float)(baseY - 22), 32, animFrame);
				}
			}
			y = baseY + 7;
			if (results != null)
			{
				// Results fill two columns with 17 px per row: index 3 goes in column 1, 17 px
				// below the first row.
				int columns = 2;
				for (int i = 0; i < results.Length; i++)
				{
					int[] area = this.apdat_.GetEvenlyDivisionArea(rect[9] + 30, rect[7] - 30, 10, i % columns, columns, true);
					int rowY = y + i / columns * 17;
					string specName = CarData.SPECKNAMES2[results[i][0]];
					g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
					g.DrawString(specName, (float)area[0], (float)rowY);
					if (this.frame_ >= 24)
					{
						animFrame = this.frame_ - 24;
						// An unchanged value is simply shown once the animation passes frame 39. A
						// changed value blinks its difference during frames 0 to 9 and 21 to 39:
						// red if it fell, and blue with a '+' if it rose.
						int diff = results[i][2] - results[i][1];
						if (diff == 0)
						{
							if (animFrame > 39)
							{
								g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
								g.DrawString(JString.ValueOf(results[i][2]), (float)area[1], (float)rowY, 4);
							}
						}
						else
						{
							if (animFrame < 10 || (20 < animFrame && animFrame < 40))
							{
								if (diff < 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
									g.DrawString(JString.ValueOf(diff), (float)area[1], (float)rowY, 4);
								}
								else if (diff > 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
									g.DrawString("+" + diff, (float)area[1], (float)rowY, 4);
								}
							}
							// After frame 40, the new value slides up from 12 px below into a 12
							// px tall clip over 12 frames, coloured by the sign of the change.
							if (40 < animFrame)
							{
								g.ClipRect(0f, (float)rowY, 240f, 12f, true);
								g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
								if (diff < 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
								}
								else if (diff > 0)
								{
									g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
								}
								g.DrawString(JString.ValueOf(results[i][2]), (float)area[1], (float)(rowY + Graph.Easing(12, 0, 12, animFrame - 40, 0)), 4);
								g.PopClip();
							}
						}
					}
				}
				y = base.GetBoxFooterY(rect[8]);
				// In mode 1, the summary names the spec at TUNESTATUS[arg3_]. The wording is
				// stronger when tuneBonus_ is positive, and the advance marker is drawn.
				if (this.mode_ == 1)
				{
					g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
					if (carData.tuneBonus_ > 0)
					{
						g.DrawString(MyFormBase.LT("<0>が大きく向上しました!!", MyFormBase.LT(CarData.SPECKNAMES2[(int)CarData.TUNESTATUS[this.arg3_]])), 120f, (float)y, 2);
					}
					else
					{
						g.DrawString(MyFormBase.LT("<0>が向上しました!!", MyFormBase.LT(CarData.SPECKNAMES2[(int)CarData.TUNESTATUS[this.arg3_]])), 120f, (float)y, 2);
					}
					this.apdat_.resCom_.seb[4].Draw(g, (float)(rect[7] - 5), (float)(rect[2] - 5), this.apdat_.resCom_.img, -1);
				}
			}
			// Touch 4 is registered on every draw that gets past the top-form check, whether or
			// not results exist.
			GameView.AddTouch(4);
		}

		/// <summary>
		/// Shows one car from list1_, paged by page_. Each of the four tunable specs gets a row
		/// with its tune gauge and research requirement, followed by the current spec values and a
		/// footer status.
		/// </summary>
		private void TYPE_TUNE_MACHINE_Draw(Graphics g)
		{
			// page_ and list1_.Length are passed to DrawWindow, which draws the paging for the car
			// list.
			int[] rect = base.DrawWindow(g, 218, 186, MyFormBase.LT("車種の改良"), 8, 24, 21, 4, this.page_, this.list1_.Length, 0, 0);
			int left = rect[9] + 10;
			int boxHeaderY = base.GetBoxHeaderY(rect[6]);
			boxHeaderY = base.GetBoxHeaderY(rect[6]);
			CarData carData = this.apdat_.carData_[this.list1_[this.page_]];
			this.apdat_.resCom_.DrawSeb(g, (float)rect[9], (float)(boxHeaderY - 2), 8, 20);
			g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
			this.apdat_.resCom_.DrawSeb(g, (float)(rect[9] + 20), (float)boxHeaderY, 34, (int)carData.GetRank());
			g.DrawString(carData.GetName(0), (float)(rect[9] + SubForm.TYPE_ENTRY_RACE), (float)boxHeaderY);
			this.apdat_.resCom_.DrawSeb(g, (float)(rect[7] - SubForm.TYPE_COMPOSE_EXECUTE), (float)(boxHeaderY - 1), (int)SubForm.TYPE_RESEARCH_GROUP);
			g.DrawString(MyFormBase.LT("研究ﾃﾞｰﾀ"), (float)(rect[7] - 10), (float)boxHeaderY, 4);
			boxHeaderY = rect[6] + 13;
			int col1 = rect[9] + 10;
			int col2 = rect[9] + SubForm.TYPE_OFFER;
			int col3 = rect[7] - SubForm.TYPE_TRAINING;
			int col4 = rect[7] - 10;
			// Drawing marks the car as read every frame it is on screen.
			carData.read_ = true;
			if (carData.tuneNew_)
			{
				this.apdat_.DrawNew(g, rect[9] + 1, rect[6] + 3, 0, 0.67f);
			}
			// TUNESTATUS maps table row i to its spec index. Each row is 16 px high and registers
			// touch 3 with its row tag.
			for (int i = 0; i < 4; i++)
			{
				int rowY = boxHeaderY + 16 * i;
				int status = (int)CarData.TUNESTATUS[i];
				if (this.select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect((float)(rect[9] + 10), (float)(rowY - 3), 51f, 16f);
				}
				GameView.AddTouch(g, 3, rect[9] + 10, rowY - 3, rect[7] - 20, 16, 131072 | i);
				g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
				g.DrawString(CarData.SPECKNAMES2[status], (float)(col1 + (col2 - col1) / 2 + 1), (float)rowY, 2);
				this.DrawTuneGauge(g, col2 + 4, col3 - 2, rowY, carData.tuneCount_[i], carData.GetTuneMax(), i == this.select_);
				int tuneResearch = carData.GetTuneResearch(i);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				// A research value of -1 draws a sprite instead of a number. A positive value
				// above save_.ints[21] is drawn in the TYPE_DUMMY6 number colour instead of
				// TYPE_EVOLUTION_SELECT.
				if (tuneResearch == -1)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(col4 - 5 - 23), (float)(rowY + 2), (int)SubForm.TYPE_MEMBER_MENU);
				}
				else
				{
					int numColor = SubForm.TYPE_EVOLUTION_SELECT;
					if (tuneResearch > 0 && this.apdat_.save_.ints[21] < tuneResearch)
					{
						numColor = SubForm.TYPE_DUMMY6;
					}
					this.apdat_.DrawNumImage(g, numColor, (long)tuneResearch, (float)(col4 - 5), (float)rowY, 0, 4);
				}
			}
			g.SetColor(Graphics.GetColorOfRGB(200, 200, 200));
			// Five horizontal lines bound the four rows, and the column lines run 64 px, which is
			// four rows of 16 px.
			for (int j = 0; j < 5; j++)
			{
				int lineY = boxHeaderY + 16 * j - 3;
				g.DrawLine((float)(rect[9] + 10), (float)lineY, (float)(rect[7] - 10), (float)lineY, 1f);
			}
			g.DrawLine((float)col1, (float)(boxHeaderY - 3), (float)col1, (float)(boxHeaderY + 64 - 3), 1f);
			g.DrawLine((float)col2, (float)(boxHeaderY - 3), (float)col2, (float)(boxHeaderY + 64 - 3), 1f);
			g.DrawLine((float)col3, (float)(boxHeaderY - 3), (float)col3, (float)(boxHeaderY + 64 - 3), 1f);
			g.DrawLine((float)col4, (float)(boxHeaderY - 3), (float)col4, (float)(boxHeaderY + 64 - 3), 1f);
			this.apdat_.resCom_.seb[1].Draw(g, (float)(col1 - 6), (float)(boxHeaderY + 16 * this.select_ + 6), this.apdat_.resCom_.img, -1);
			// The current spec values sit in a 2 by 2 grid just above the footer. The value for
			// the selected row gets a marker next to it.
			boxHeaderY = rect[8] - 22 - 17;
			for (int k = 0; k < 4; k++)
			{
				int[] area = this.apdat_.GetEvenlyDivisionArea(rect[9] + SubForm.TYPE_OFFER, rect[7] - 10, 10, k % 2, 2, true);
				int rowY = boxHeaderY + k / 2 * 17;
				int status = (int)CarData.TUNESTATUS[k];
				g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
				g.DrawString(CarData.SPECKNAMES2[status], (float)area[0], (float)rowY);
				int offset = 0;
				// In English, the value and its marker are moved 8 px right.
				if (MyFormBase.En())
				{
					offset = 8;
				}
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(JString.ValueOf(carData.GetSpeck(status, null, true, true)), (float)(area[1] - 12 + offset), (float)rowY, 4);
				if (k == this.select_)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)(area[1] - 12 + 2 + offset), (float)(rowY + 1), 24, 11);
				}
			}
			this.apdat_.DrawCar(g, (float)(rect[9] + 28), (float)(rect[8] - 18), new PaintCar(carData, 4, (int)this.apdat_.teamData_[0].color_, -1, false, 0, 0, 0, 0), 0, -1);
			boxHeaderY = base.GetBoxFooterY(rect[8]);
			// Footer messages are checked in order, and each returns early: another group is
			// tuning the car; the selected spec can still be tuned; the car cannot be tuned at
			// all; the selected spec is fully tuned.
			if (this.apdat_.GetTuneCarGroup(carData.id_) != -1)
			{
				g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
				g.DrawString(MyFormBase.LT("他のｸﾞﾙｰﾌﾟが改良を実行中です"), 120f, (float)boxHeaderY, 2);
				return;
			}
			if (carData.tuneCount_[this.select_] < carData.GetTuneMax())
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("タッチで改良を始めます"), 120f, (float)boxHeaderY, 2);
				return;
			}
			if (carData.GetTuneMax() == 0)
			{
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(MyFormBase.LT("この車種は改良出来ません"), 120f, (float)boxHeaderY, 2);
				return;
			}
			g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
			g.DrawString(MyFormBase.LT("<0>は最大まで改良済み", MyFormBase.LT(CarData.SPECKNAMES2[(int)CarData.TUNESTATUS[this.select_]])), 120f, (float)boxHeaderY, 2);
		}

		/// <summary>
		/// Lists the car ids in list1_, six rows at a time from scrollValue_, with 19 px per row.
		/// Each row shows the car's rank and its tune ratio, or a tuning-in-progress label.
		/// </summary>
		private void TYPE_TUNE_MACHINE_LIST_Draw(Graphics g)
		{
			int[] rect = base.DrawWindow(g, 218, 186, MyFormBase.LT("車種の改良"), 8, 24, 21, 4);
			int left = rect[9] + 10;
			int boxHeaderY = base.GetBoxHeaderY(rect[6]);
			int[] carIds = this.list1_;
			base.DrawScroll(g, rect, carIds.Length, 6, 0, 131072);
			boxHeaderY = base.GetBoxHeaderY(rect[6]);
			g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
			g.DrawString(MyFormBase.LT("車種の一覧"), (float)(rect[9] + 5), (float)boxHeaderY);
			g.DrawString(MyFormBase.LT("ﾗﾝｸ"), (float)(rect[7] - SubForm.TYPE_MEMBER_MENU), (float)boxHeaderY, 4);
			// In English, the ratio header is drawn 1 px lower.
			g.DrawString(MyFormBase.LT("改良率"), (float)(rect[7] - 10), (float)(boxHeaderY + ((!MyFormBase.En()) ? 0 : 1)), 4);
			boxHeaderY = rect[6] + 9;
			for (int i = this.scrollValue_; i < this.scrollValue_ + 6; i++)
			{
				if (i >= carIds.Length)
				{
					break;
				}
				if (this.select_ == i)
				{
					g.SetColor(Graphics.GetColorOfRGB(255, SubForm.TYPE_FRIENDAUB_EDIT, 0));
					g.FillRect((float)(left - 1), (float)(boxHeaderY - 2), (float)(rect[7] - 10 - left + 1), 16f);
				}
				// Touch 11 is tagged with the absolute list index, as in the building list.
				GameView.AddTouch(g, 11, left - 1, boxHeaderY - 2, rect[7] - 10 - left + 1, 16, 131072 | i);
				CarData carData = this.apdat_.carData_[carIds[i]];
				this.apdat_.resCom_.DrawSeb(g, (float)left, (float)(boxHeaderY - 2), 8, 20);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				// A car that some group is tuning (GetTuneCarGroup not -1) has its name drawn in
				// the dimmer TYPE_MATCHRACE_RESULT grey.
				if (this.apdat_.GetTuneCarGroup(carData.id_) != -1)
				{
					g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_MATCHRACE_RESULT, SubForm.TYPE_MATCHRACE_RESULT, SubForm.TYPE_MATCHRACE_RESULT));
				}
				g.DrawString(carData.GetName(0), (float)(left + 25), (float)boxHeaderY);
				this.apdat_.resCom_.DrawSeb(g, (float)(rect[7] - SubForm.TYPE_TUNEUPD_MACHINE), (float)boxHeaderY, 34, (int)carData.GetRank());
				if (this.apdat_.GetTuneCarGroup(carData.id_) == -1)
				{
					g.DrawString(carData.GetTuneRatio() + "%", (float)(rect[7] - 10), (float)boxHeaderY, 4);
				}
				else
				{
					g.DrawString(MyFormBase.LT("改良中"), (float)(rect[7] - 10), (float)boxHeaderY, 4);
				}
				// Only cars in the visible rows are marked read.
				carData.read_ = true;
				if (carData.tuneNew_)
				{
					this.apdat_.DrawNew(g, left - 6, boxHeaderY - 2, 0, 0.67f);
				}
				if (this.select_ == i)
				{
					this.apdat_.resCom_.seb[1].Draw(g, (float)(left - 10), (float)(boxHeaderY + 6), this.apdat_.resCom_.img, -1);
				}
				boxHeaderY += 19;
			}
			boxHeaderY = base.GetBoxFooterY(rect[8]);
			g.SetColor(Graphics.GetColorOfRGB(SubForm.TYPE_OFFER, 100, 200));
			g.DrawString(MyFormBase.LT("どの車種を改良しましょう"), 120f, (float)boxHeaderY, 2);
		}
	}
}
