/*
 * Draws several pop-up windows of the partial form class, one method per screen type, each called
 * every frame with the Graphics context. Most methods open a window with DrawWindow and place
 * text, sprites and touch regions from the int array it returns; indices 6 to 10 are used as top,
 * right, bottom, left and inner width. Instance fields carry the state: page_, select_ and
 * scrollValue_ choose what is shown, list1_, qlist1_, ary1_ and eventIds_ hold each screen's data,
 * and frame_ times the animations. Some methods write state back (switch1_, value2_, qlist1_
 * counters), so the output depends on being drawn once per frame.
 */
using main;
using game;
using game.ui;
using java.util;
using data;
using surface;
using kairo.unity.ui;
using kairo.unity.graph;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Shows the part at page_ among ary1_.Size() pages. Stats are coloured against list1_
		/// (values indexed by performance id) and parts_ (a part to compare weight with) when those
		/// fields are non-null: blue means better and red means worse.
		/// </summary>
		private void TYPE_PARTS_INFO_Draw(Graphics g)
		{
			int[] array = this.DrawWindow(g, 198, 186, LT("パーツ情報"), 8, 24, 43, 4, this.page_, this.ary1_.Size(), 0, 0);
			// page_ must index ary1_, and the cast assumes every element is a Parts.
			Parts parts = (Parts)this.ary1_.ElementAt(this.page_);
			PartsData partsData = parts.GetData();
			int num = array[9] + 10;
			int num2 = this.GetBoxHeaderY(array[6]);
			int y = num2;
			g.SetColor(60, 100, 200);
			g.DrawText(parts.GetData().GetPartsType().name_, (float)array[9], (float)y, 42f, 0);
			g.SetColor(30, 30, 30);
			g.DrawString(parts.GetName(), 140f, (float)num2, 2);
			num2 = array[6] + 5;
			g.PushFont(10);
			int num3 = array[9] + 20;
			int num4 = array[6] + 20 + 10;
			int num5 = 32;
			int num6 = 32;
			apdat_.DrawParts(g, (float)(num3 + 16), (float)(num4 + 24), parts, 100, apdat_.GetDrawParts(false, true, true, false, true), true, false);
			int num7 = num3 + num5 + 20;
			int num8 = array[6] + 9;
			int num9 = num7 + 45;
			// Rarity and level appear only for parts that report a level, but the grade row is
			// always drawn at the same y.
			if (parts.HasLevel())
			{
				apdat_.DrawSebLevel(g, num3, num8 - 2 + 1, parts.GetRare(), 0);
				apdat_.DrawNumImage(g, 80, (long)parts.level_, (float)(num3 + num5), (float)(num8 - 1), 0, 4);
			}
			g.SetColor(60, 100, 200);
			g.DrawString(LT("ｸﾞﾚｰﾄﾞ"), (float)num7, (float)num8);
			apdat_.DrawGrade(g, (float)num9, (float)(num8 - 1), parts.GetData(), parts.grade_, 0);
			num8 += 14;
			// array2 is indexed by performance id (num10), not by loop position, so it must cover
			// every id found in partsData.performance_.
			int[] array2 = parts.GetPerformances(null);
			// Exactly three rows are stepped: up to two performance rows, then weight in the
			// third. A part with one performance leaves the second row blank but still adds 14, so
			// weight keeps its place.
			for (int i = 0; i < 3; i++)
			{
				if (i < partsData.performance_.Length && i < 2)
				{
					int num10 = partsData.performance_[i][0];
					g.SetColor(60, 100, 200);
					// Ids 12 to 15 share one grip row drawn by DrawPartsGrip, with no comparison
					// colour.
					if (num10 == 12 || num10 == 13 || num10 == 14 || num10 == 15)
					{
						g.DrawString(LT("ｸﾞﾘｯﾌﾟ"), (float)num7, (float)num8);
						this.DrawPartsGrip(g, num9, num8 - 1, parts, 0, 0, 6f / 7f);
					}
					else
					{
						g.DrawString(PartsData.PERNAMES[num10], (float)num7, (float)num8);
						// num11 becomes +1 when this part's value is higher than list1_'s, -1 when
						// lower, and stays 0 when equal or when list1_ is null.
						int num11 = 0;
						if (this.list1_ != null)
						{
							if (this.list1_[num10] < array2[num10])
							{
								num11 = 1;
							}
							if (this.list1_[num10] > array2[num10])
							{
								num11 = -1;
							}
						}
						// When parameter 5 of this performance is zero the sign flips, so a lower
						// value counts as better. Example: list1_ holds 50 and the part 40, so
						// num11 is -1 and turns to +1 (blue).
						if (PartsData.GetPerformanceParam(num10, 5) == 0)
						{
							num11 *= -1;
						}
						g.SetColor(30, 30, 30);
						if (num11 == 1)
						{
							g.SetColor(0, 0, 255);
						}
						else if (num11 == -1)
						{
							g.SetColor(255, 0, 0);
						}
						g.DrawString((long)array2[num10], (float)num9, (float)num8);
					}
				}
				else if (i == 2)
				{
					g.SetColor(60, 100, 200);
					g.DrawString(LT("重量"), (float)num7, (float)num8);
					// Weight compares the other way round: a part lighter than parts_ gives +1
					// (blue) and a heavier one gives -1 (red).
					int num12 = 0;
					if (this.parts_ != null)
					{
						if (this.parts_.GetWeight() < parts.GetWeight())
						{
							num12 = -1;
						}
						else if (this.parts_.GetWeight() > parts.GetWeight())
						{
							num12 = 1;
						}
					}
					g.SetColor(30, 30, 30);
					if (num12 == 1)
					{
						g.SetColor(0, 0, 255);
					}
					else if (num12 == -1)
					{
						g.SetColor(255, 0, 0);
					}
					g.DrawString(apdat_.GetWeight(parts.GetWeight(), 0), (float)num9, (float)num8);
				}
				num8 += 14;
			}
			// The explanation is anchored 35 pixels above the window bottom, whatever the number
			// of stat rows above it.
			num8 = array[8] - 35;
			g.SetColor(30, 30, 30);
			g.DrawText(parts.GetExplain(), (float)(array[9] + 4), (float)num8, (float)(array[10] - 8), 2);
			if (apdat_.CheckWorkEvolution(parts))
			{
				apdat_.DrawWorkEvolutionMark(g, array[9] + 3, num8 - 2, partsData, 0);
			}
			num8 = array[8] - 16;
			g.SetColor(AppData.COLOR_RULED_LINE);
			g.DrawLine((float)(array[9] + 2), (float)(num8 - 4), (float)(array[7] - 3), (float)(num8 - 4), 1f);
			g.SetColor(60, 100, 200);
			g.DrawString(LT("装着"), (float)(array[9] + 10), (float)num8);
			Car equipCar = parts.GetEquipCar();
			num7 = array[9] + 40;
			// An unequipped part shows a dashed placeholder instead of a car icon and name.
			if (equipCar == null)
			{
				g.SetColor(128, 128, 128);
				g.DrawString("--------", (float)(num7 + 20), (float)num8);
			}
			else
			{
				apdat_.DrawIcon(g, (float)num7, (float)(num8 - 4), equipCar, true);
				g.SetColor(30, 30, 30);
				g.DrawString(equipCar.name_, (float)(num7 + 20), (float)num8);
			}
			g.PopFont();
			num2 = array[8];
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			// The swipe area runs from the window bottom (array[8]) to array[2] - 1, and each item
			// is drawn by PartsCommandRender.
			this.swipeBox_.Draw(g, array[3], num2, array[4], array[2] - num2 - 1, new SwipeBox.ItemRender(this.PartsCommandRender));
		}

		/// <summary>
		/// Shows a skill being gained, timed by frame_: an effect plays at half rate, the skill
		/// icon appears from frame 12, and the message is revealed through a clip that grows 2
		/// pixels per frame.
		/// </summary>
		private void TYPE_LVUP_SKILL_Draw(Graphics g)
		{
			int[] array = this.DrawWindow(g, 203, 170, this.chara_.name_, 8, 8, 21, 4);
			int x = array[9] + 10;
			int num = GetBoxHeaderY(array[6]);
			num = array[6] + 5;
			int num2 = 179;
			int num3 = 80;
			// Centres the 179-wide banner on x 120: 120 - 179 / 2 = 31.
			int num4 = 120 - num2 / 2;
			int num5 = array[6] + 4;
			ResourceManager resourceManager = this.resEvents_[2];
			resourceManager.DrawSeb(g, (float)num4, (float)num5, 0, 0);
			int num6 = num4 + num2 / 2;
			int num7 = num5 + num3 - 5;
			apdat_.DrawChara(g, num6, num7, 3, apdat_.GetBodyFrame(3, this.frame_), this.chara_, 0, -1);
			int num8 = this.frame_;
			// Using frame_ / 2 as the sprite frame halves the playback rate, and drawing stops
			// once that frame passes the sequence's end.
			if (0 <= num8 && num8 / 2 < apdat_.resCom_.seb[116].GetMaxFrame())
			{
				apdat_.resCom_.DrawSeb(g, (float)num6, (float)(num7 - 22), 116, num8 / 2);
			}
			num8 -= 12;
			// Subtracting 12 delays the icon, and the eased lift is measured from that point.
			if (0 <= num8)
			{
				apdat_.DrawIcon(g, (float)(num6 - 7), (float)(num7 - 32 - Graph.Easing(0, 30, 8, num8, 80)), this.skill_);
			}
			num = array[8] - 22 - 16;
			num8 = this.frame_;
			// Example: at frame 5 the clip is 10 pixels high, and from frame 14 it shows all 28.
			int sy = AppData.Clamp(num8 * 2, 0, 28);
			g.ClipRect(0f, (float)num, (float)this.view_.GetGameWidth(), (float)sy, true);
			string val = LT("『<co=60,100,200><0></co>』を\n強化しました!!");
			// A current level of 0 means the skill is new, so the first-time wording replaces the
			// upgrade wording.
			if (this.chara_.skillLevels_[this.skill_.id_] == 0)
			{
				val = LT("『<co=60,100,200><0></co>』を\n習得しました!!");
			}
			TextLayout.Draw(g, LT(val, this.skill_.name_), (float)array[9], (float)num, (float)array[10], 28f, Graphics.GetColorOfRGB(55, 55, 55), 4, 34);
			g.PopClip();
			// From frame 20 on, value2_ and switch1_ are set and stay set. Only after that is the
			// confirm command drawn.
			if (num8 >= 20)
			{
				this.value2_ = 1;
				this.switch1_ = true;
			}
			num = this.GetBoxFooterY(array[8]);
			if (this.switch1_)
			{
				g.SetColor(0, 0, 0);
				this.DrawCommand(g, LT("了解"), 120, num, 2, true, 10, false);
				GameView.AddTouch(2);
			}
			else
			{
				GameView.AddTouch(2);
			}
		}

		/// <summary>
		/// Lists the skill ids in list1_, nine rows from scrollValue_, and highlights select_. Type
		/// 119 uses the character's name as the title and shrinks the window, and type 117 adds a
		/// cost column.
		/// </summary>
		private void TYPE_LVUP_SKILL_SELECT_Draw(Graphics g)
		{
			string arg = LT("どのスキルを習得しますか？");
			if (this.type_ == 119)
			{
				arg = LT("<0>のスキル", this.chara_.name_);
			}
			int num = 218;
			if (this.type_ == 119)
			{
				// Each row fewer than nine removes 18 pixels, with the count held to at least 2.
				// Example: 4 skills give 218 - 18 * 5 = 128.
				num -= 18 * (9 - AppData.ClampMin(this.list1_.Length, 2));
			}
			int[] array = this.DrawWindow(g, 218, num, arg, 8, 8, 21, 4);
			int num2 = array[9] + 10;
			int num3 = this.GetBoxHeaderY(array[6]);
			// Each row's touch id is the flag 131072 combined with its index, the same flag passed
			// to DrawScroll.
			this.DrawScroll(g, array, this.list1_.Length, 9, 0, 131072);
			g.PushFont(10);
			num3 = array[6] + 8;
			int num4 = this.scrollValue_;
			while (num4 < this.scrollValue_ + 9)
			{
				if (num4 >= this.list1_.Length)
				{
					break;
				}
				// A -1 entry draws no icon or text but still gets a touch region and highlight.
				int num5 = -1;
				if (num4 < this.list1_.Length)
				{
					num5 = this.list1_[num4];
				}
				SkillData skillData = null;
				if (num5 != -1)
				{
					skillData = apdat_.skillData_[num5];
				}
				g.SetColor(30, 30, 30);
				if (this.select_ == num4)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect((float)num2, (float)(num3 - 1), (float)(array[7] - 10 - num2 + 1), 14f);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				}
				GameView.AddTouch(g, 11, num2, num3 - 1, array[7] - 10 - num2 + 1, 14, 131072 | num4, kairo.unity.surface.TouchOption.Create(16));
				if (skillData != null)
				{
					int num6 = this.chara_.skillLevels_[skillData.id_];
					// The next-level value is drawn only when it is not -1. Its image set changes
					// when it exceeds save_.ints[21].
					int num7 = skillData.GetLevelupData(this.chara_, num6 + 1);
					apdat_.DrawIcon(g, (float)num2, (float)(num3 - 1), skillData);
					g.DrawString(skillData.name_, (float)(num2 + 20), (float)(num3 + 1));
					// The level badge and the numbers are drawn under a 0.84 scale matrix that is
					// popped at the end of the row.
					g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0f, 0f));
					int x = array[7] - 60;
					if (this.type_ == 119)
					{
						x = array[7] - 10;
					}
					// Level 0 shows no badge. In list type 119 the badge moves to the right edge
					// because no cost column is drawn.
					if (num6 > 0)
					{
						apdat_.resCom_.DrawSebAnchor(g, (float)(x - 10), (float)(num3 + 1 + 1), 50, 0, 4);
						apdat_.DrawNumImage(g, 80, (long)num6, (float)x, (float)num3 + 1f + 0.5f, 0, 4);
					}
					if (this.type_ == 117)
					{
						apdat_.resCom_.DrawSebAnchor(g, (float)(array[7] - 32), (float)(num3 - 2 + 1), 45, 4);
						if (num7 != -1)
						{
							apdat_.DrawNumImage(g, (num7 > apdat_.save_.ints[21]) ? 63 : 139, (long)num7, (float)(array[7] - 10), (float)(num3 + 1), 0, 4);
						}
					}
					g.PopMatrix();
				}
				if (this.select_ == num4)
				{
					apdat_.resCom_.seb[1].Draw(g, (float)(num2 - 10), (float)(num3 + 6), apdat_.resCom_.img, -1);
				}
				num3 += 18;
				g.SetColor(AppData.COLOR_LINE2);
				g.DrawLine((float)(array[9] + 10), (float)(num3 - 4), (float)(array[7] - 10), (float)(num3 - 4), 1f);
				// When the next entry's skill type differs, a thicker divider is drawn and later
				// rows shift down one pixel, which keeps the groups apart.
				if (num4 + 1 < this.list1_.Length && skillData.type_ != apdat_.skillData_[this.list1_[num4 + 1]].type_)
				{
					g.SetColor(AppData.COLOR_LINE3);
					g.FillRect((float)(array[9] + 10), (float)(num3 - 3), (float)(array[10] - 20), 1f);
					num3++;
				}
				num4++;
			}
			g.PopFont();
			num3 = this.GetBoxFooterY(array[8]);
			// The footer explains the selected skill. It shows nothing when select_ is past the
			// list or points at a -1 entry.
			if (this.select_ < this.list1_.Length && this.list1_[this.select_] != -1)
			{
				SkillData skillData2 = apdat_.skillData_[this.list1_[this.select_]];
				g.SetColor(60, 100, 200);
				g.DrawString(skillData2.explain_, 120f, (float)num3, 2);
			}
		}

		/// <summary>
		/// Draws only while this form is on top. Each qlist1_ row holds a character index, the
		/// experience gained, and in slot 3 a level-up counter that this method advances on every
		/// draw once it is positive.
		/// </summary>
		private void TYPE_MEC_TRAINING_RESULT_Draw(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			// The window grows 17 pixels per row, matching the row step used below.
			int num = 98 + this.qlist1_.Length * 17;
			int[] array = this.DrawWindow(g, 203, num, LT("教育の完了"), 8, 8, 21, 4);
			int x = array[9] + 10;
			int num2 = GetBoxHeaderY(array[6]);
			int num3 = this.eventIds_[this.page_];
			Seb seb = this.resEvents_[num3].seb[0];
			seb.DrawFrame(g, (float)(array[9] + 4), (float)(array[6] + 4), this.resEvents_[num3].img, 1, -1);
			int num4 = seb.GetBoundingRect(1)[3];
			for (int i = 0; i < this.qlist1_.Length; i++)
			{
				int num5 = this.qlist1_[i][0];
				Character character = apdat_.characters_[num5];
				// Figures are spaced 30 apart around x 120. Example: three rows give 120 - 30 =
				// 90, so they stand at 90, 120 and 150.
				int num6 = 120 - (this.qlist1_.Length - 1) * 30 / 2 + i * 30;
				int num7 = array[6] + 4 + num4 - 2;
				int num8 = 12;
				int num9 = this.qlist1_[i][1];
				// In mode_ 3 the figures use pose 10 instead of 12.
				if (this.mode_ == 3)
				{
					num8 = 10;
				}
				apdat_.DrawChara(g, num6, num7, num8, apdat_.GetBodyFrame(num8, this.frame_), character, 0, -1);
			}
			g.PushFont(10);
			int num10 = array[6] + num4 + 11;
			int num11 = num10;
			for (int i = 0; i < this.qlist1_.Length; i++)
			{
				int[] array2 = this.qlist1_[i];
				int num12 = array2[0];
				Character character2 = apdat_.characters_[num12];
				if (i != 0)
				{
					g.SetColor(AppData.COLOR_LINE2);
					g.DrawLine((float)(array[9] + 5), (float)(num10 - 4), (float)(array[7] - 5), (float)(num10 - 4), 1f);
				}
				apdat_.DrawChara(g, x + 7, num10 + 13, 0, 2, character2, 0, -1);
				int num13 = x + 20;
				int num14 = 30;
				g.SetColor(0, 0, 0);
				g.DrawText(character2.omit_, (float)num13, (float)num10, (float)num14, 0);
				num13 += num14 + 5;
				int num15 = 0;
				// While the counter is positive, the level number is lifted by an eased offset
				// that starts two frames after the counter does.
				if (this.qlist1_[i][3] > 0)
				{
					num15 = Util.Easing2(0, 3, 3, this.qlist1_[i][3] - 2, 80);
				}
				g.PushMatrix(Matrix.ScaleTemporary(0.84f, 0.84f, 0f, 0f));
				apdat_.resCom_.DrawSeb(g, (float)num13, (float)num10 - 0.5f + 1f, 50);
				apdat_.DrawNumImage(g, 80, (long)character2.level_, (float)(num13 + 30), (float)(num10 - num15), 0, 4);
				g.PopMatrix();
				if (this.qlist1_[i][3] > 0)
				{
					int num16 = this.qlist1_[i][3] - 1;
					if (num16 < apdat_.resCom_.seb[83].GetMaxFrame())
					{
						apdat_.resCom_.DrawSeb(g, (float)(num13 + 30 - 5), (float)(num10 + 3), 83, num16);
					}
					// The counter rises on every draw. The burst effect stops after its last
					// frame, but the counter keeps counting.
					this.qlist1_[i][3]++;
				}
				num13 += 40;
				num14 = array[7] - 10 - 24 - num13;
				apdat_.DrawSebGauge(g, num13, num10 + 1, num14, 65, character2.exp_, character2.GetNextExp(), 0, 3);
				num13 += num14;
				// mode_ 0 hides the gain. mode_ 1 slides it in by 3 pixels eased over frame_, and
				// higher modes show it in place. A gain of 0 or less is never drawn.
				if (this.mode_ != 0)
				{
					if (this.mode_ == 1)
					{
						num13 = Graph.Easing(num13 - 3, num13, 3, this.frame_, 80);
					}
					if (array2[1] > 0)
					{
						g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
						g.DrawString("+" + array2[1], (float)(num13 + 1), (float)num10);
					}
				}
				num10 += 17;
			}
			g.PopFont();
			g.SetColor(AppData.COLOR_LINE);
			// The frame reuses the y left after the loop, so it spans from 4 pixels above the
			// first row to just below the last.
			g.DrawRect2((float)(array[9] + 5), (float)(num11 - 4), (float)(array[10] - 10), (float)(num10 - (num11 - 4) - 3));
			num2 = this.GetBoxFooterY(array[8]);
			// The completion message, the animated prompt and touch 4 appear only in mode_ 3.
			if (this.mode_ == 3)
			{
				g.SetColor(30, 30, 30);
				g.DrawString2(LT("教育が完了しました"), 120f, (float)num2, 2);
				apdat_.resCom_.seb[4].Frame();
				apdat_.resCom_.seb[4].Draw(g, (float)(array[1] - 17), (float)(array[2] - 14), apdat_.resCom_.img, -1);
				GameView.AddTouch(4);
			}
		}

		/// <summary>
		/// Rows are 20 pixels apart, with values right-aligned 10 pixels inside the right edge.
		/// </summary>
		private void TYPE_MEC_TRAINING_PLAN_Draw(Graphics g)
		{
			int[] array = this.DrawWindow(g, 202, 154, LT("メカニックの訓練計画"), 8, 24, 21, 4);
			int x = array[9] + 10;
			int num = this.GetBoxHeaderY(array[6]);
			num = this.GetBoxHeaderY(array[6]);
			x = array[9] + 10;
			apdat_.DrawSideFukidashi(g, array[9] + 5, num + 1, array[10] - 10, apdat_.characters_[0], LT("この内容で実施しますか？"));
			int num2 = 20;
			num = array[6] + 10;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("実施内容"), (float)x, (float)num);
			string text = (this.training_ == null) ? "--------" : this.training_.name_;
			g.SetColor(30, 30, 30);
			g.DrawString(text, (float)(array[7] - 10), (float)num, 4);
			num += num2;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("訓練生"), (float)x, (float)num);
			// Trainee markers, one per list1_ entry and 18 apart, are right-aligned so the last
			// one sits 26 pixels from the edge. Example: 3 entries start at array[7] - 62.
			int num4 = array[7] - 10 - 16 - 18 * (this.list1_.Length - 1);
			for (int i = 0; i < this.list1_.Length; i++)
			{
				int x2 = num4 + i * 18;
				apdat_.resCom_.DrawSeb(g, (float)x2, (float)(num - 1), 97, 0);
			}
			num += num2;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("時間"), (float)x, (float)num);
			g.SetColor(30, 30, 30);
			// Time and cost are drawn from constant arguments.
			g.DrawString(apdat_.GetTimeString(0), (float)(array[7] - 10), (float)num, 4);
			num += num2;
			g.SetColor(60, 100, 200);
			g.DrawString(LT("費用"), (float)x, (float)num);
			g.SetColor(30, 30, 30);
			g.DrawString(YEN(1000L), (float)(array[7] - 10), (float)num, 4);
			num = this.GetBoxFooterY(array[2]);
		}

		/// <summary>
		/// Gift reveal timed by three frame thresholds in list1_: the box appearing, the box
		/// opening, and the item window taking over.
		/// </summary>
		private void TYPE_PRESENT_Draw(Graphics g)
		{
			ResourceManager resourceManager = this.resEvents_[2];
			int x = this.view_.GetGameWidth() / 2;
			int y = this.view_.GetGameHeight() / 2;
			resourceManager.DrawSeb(g, (float)x, (float)y, 1);
			int x2 = x;
			int num = y + 20;
			int num2 = 0;
			int appearFrame = this.list1_[0];
			int num3 = this.list1_[1];
			int num4 = this.list1_[2];
			// Before appearFrame the box eases down from appearFrame pixels above its resting y.
			if (this.frame_ < appearFrame)
			{
				num = Graph.Easing(num - appearFrame, num, appearFrame, this.frame_, 25);
			}
			// The sprite frame becomes 1 at the open threshold. It gains 2 when any audience
			// gift's DataPack has opt_[1] equal to 1, and the search stops at the first match.
			// Example: opened and flagged gives frame 3.
			if (this.frame_ >= num3)
			{
				num2 = 1;
			}
			for (int i = 0; i < this.apdat_.audienceGifts_.Count; i++)
			{
				int num5 = (int)this.apdat_.audienceGifts_[i][0];
				DataPack dataPack = (DataPack)this.apdat_.audienceGifts_[i][1];
				if (1 < dataPack.opt_.Length && dataPack.opt_[1] == 1)
				{
					num2 += 2;
					break;
				}
			}
			// The alpha pair fades the box in over the first 10 frames.
			int num6 = Graph.Easing(0, 255, 10, this.frame_, 0);
			g.SetRenderMode(1, num6, 255 - num6);
			apdat_.resCom_.DrawSeb(g, (float)x2, (float)num - Util.Easing2(0f, 2f, 5f, (float)(this.frame_ - num3), 80f), 117, num2);
			g.SetRenderMode();
			if (this.frame_ >= num3)
			{
				int num7 = this.frame_ - num3;
				if (0 <= num7 && num7 < apdat_.resCom_.seb[83].GetMaxFrame())
				{
					apdat_.resCom_.DrawSeb(g, (float)x2, (float)(num - 6), 83, num7);
				}
			}
			// Past the third threshold the item window covers the area between VIEW_Y and 20
			// pixels above the bottom. The early return means touch 3 is registered only before
			// that point.
			if (this.frame_ >= num4)
			{
				int num8 = this.frame_ - num4;
				int sy = GameForm.VIEW_Y;
				int num9 = this.view_.GetGameHeight() - GameForm.VIEW_Y - 20;
				this.DrawGetItemWindow(g, 0, sy, this.view_.GetGameWidth(), num9, num8, this.ary1_, false);
				return;
			}
			GameView.AddTouch(3);
		}

		/// <summary>
		/// Draws only while on top. The technology icon fades in and rises, an effect starts at
		/// frame 10, a shine loops after frame 19, and the text block opens from frame 20.
		/// </summary>
		private void TYPE_TECHNOLOGY_LVUP_Draw(Graphics g)
		{
			if (!apdat_.IsTopForm(this))
			{
				return;
			}
			string str = LT("ﾃｸﾉﾛｼﾞｰの進化完了");
			apdat_.DrawWindow(g, 200, 170, 0, str, 0, 0);
			apdat_.DrawBox(g, 25, 59, 212, 199);
			int num = this.eventIds_[this.page_];
			int num2 = 61;
			int num3 = 30;
			int num4 = num2 + 2 + 1;
			int num5 = 177;
			int num6 = 77;
			g.SetColor(68, 19, 21);
			// The slightly larger rectangle under the black panel forms its 1-pixel border.
			g.FillRect((float)(num3 - 1), (float)(num4 - 1), (float)(num5 + 2), (float)(num6 + 2));
			g.SetColor(0, 0, 0);
			g.FillRect((float)num3, (float)num4, (float)num5, (float)num6);
			int num16;
			int num7 = 29;
			int num8 = num2 + 2;
			int num9 = this.resEvents_[num].seb[0].GetBoundingRect(0)[2];
			int num10 = this.resEvents_[num].seb[0].GetBoundingRect(0)[3];
			this.resEvents_[num].seb[0].DrawFrame(g, (float)num7, (float)num8, this.resEvents_[num].img, 0, -1);
			int num11 = num2 + 42 + 34 - 3;
			int num12 = num3 + num5 / 2;
			// This clip keeps the owner, icon, shine and confetti inside the panel until PopClip.
			g.PushClip((float)num3, (float)num4, (float)num5, (float)num6);
			int num13 = num11 - 3 + 5;
			// The owner's pose animation waits 10 frames, held at frame 0 until then.
			int num14 = AppData.ClampMin(this.frame_ - 10, 0);
			apdat_.DrawOwner(g, num12, num13, 28, apdat_.GetBodyFrame(28, num14), apdat_.owner_);
			int alpha = Graph.Easing(0, 255, 3, this.frame_, 0);
			int num15 = num13 - 35 - Graph.Easing(0, 15, 8, this.frame_, 80);
			g.SetRenderMode(1, alpha, 255 - alpha);
			apdat_.resCom_.DrawSebAnchor(g, (float)num12, (float)num15, 8, this.technology_.icon_, 2);
			g.SetRenderMode();
			if (this.frame_ >= 10)
			{
				// The effect advances one frame every second draw from frame 10 and disappears
				// after its last frame.
				num16 = (this.frame_ - 10) / 2;
				if (num16 < apdat_.resCom_.seb[116].GetMaxFrame())
				{
					apdat_.resCom_.DrawSeb(g, (float)num12, (float)(num15 + 8), 116, num16);
				}
			}
			if (this.frame_ > 19)
			{
				Util.DrawShine(g, num12, num15 - 4 - Graph.Easing(0, 3, 3, this.frame_ - 19, 80), apdat_.resCom_.seb[56], 0, this.loopCounter_, 1f, 40, 1f);
			}
			this.DrawConffetti(g, num7 + 1, num8 + 1, num9 - 2, num10 - 2);
			g.PopClip();
			num2 += 85;
			num16 = this.frame_ - 20;
			// The text clip grows 3 pixels per frame from frame 20, capped at 49, and is negative
			// before frame 20. Example: frame 30 gives 30, and frame 37 gives 51, which is cut to
			// 49.
			int num17 = num16 * 3;
			if (num17 >= 49)
			{
				num17 = 49;
			}
			g.SetClip(28f, (float)num2, 182f, (float)num17);
			int num18 = num2;
			int num19 = 44;
			string text = LT("<co=3c64c8><0></co>のﾃｸﾉﾛｼﾞｰが\n進化しました!!", this.technology_.name_);
			if (text != null)
			{
				TextLayout.Draw(g, text, 28f, (float)num18, 182f, (float)num19, Graphics.GetColorOfRGB(37, 35, 54), 4, 2);
			}
			num11 = num2 + 36;
			apdat_.resCom_.DrawSeb(g, 60f, (float)(num11 - 3 + 1), 50, 0);
			// The previous level is drawn only when it is 0 or more. Three small sprites separate
			// it from the new level on the right.
			if (this.technology_.level_ - 1 >= 0)
			{
				apdat_.DrawNumImage(g, 35, (long)(this.technology_.level_ - 1), 110f, (float)(num11 - 1), 0, 4);
			}
			for (int i = 0; i < 3; i++)
			{
				apdat_.resCom_.DrawSeb(g, (float)(120 + i * 8), (float)(num11 + 5), 17, 1);
			}
			apdat_.DrawNumImage(g, 35, (long)this.technology_.level_, 152f, (float)(num11 - 1), 0, 0);
			g.ClearClip();
			// The prompt appears only once switch1_ is set, but touch 2 is registered on every
			// draw.
			if (this.switch1_)
			{
				apdat_.resCom_.seb[4].Draw(g, 203f, (float)(num2 + 55), apdat_.resCom_.img, -1);
			}
			GameView.AddTouch(2);
		}

		/// <summary>
		/// Technology selection list with six visible rows of 21 pixels from scrollValue_. The
		/// header shows the stock of itemData_[200].
		/// </summary>
		private void TYPE_TECHNOLOGY_Draw(Graphics g)
		{
			int[] array = this.DrawWindow(g, 218, 194, LT("どれを進化しますか？"), 8, 24, 21, 4);
			int x = array[9] + 10;
			int num = this.GetBoxHeaderY(array[6]);
			ItemData itemData = apdat_.itemData_[200];
			num = this.GetBoxHeaderY(array[6]);
			x = array[9] + 10;
			this.DrawScroll(g, array, this.list1_.Length, 6, 0, 131072);
			apdat_.resGame_.DrawSeb(g, (float)array[9], (float)(num - 4), 124);
			g.PushFont(10);
			apdat_.DrawIcon(g, (float)(array[9] + 5), (float)num - 2.5f, itemData, false);
			apdat_.DrawNumImage(g, 95, (long)itemData.GetStock(), (float)(array[9] + 38), (float)(num + 1), 1, 2);
			g.SetColor(255, 255, 255);
			Util.DrawStringShadow(g, LT("所持"), (float)(array[9] + 75), (float)(num + 1), Graphics.GetColorOfRGB(60, 100, 200), 4);
			g.PopFont();
			g.SetColor(60, 100, 200);
			g.DrawString(LT("消費量"), (float)(array[7] - 10), (float)num, 4);
			int num2 = 21;
			g.PushFont(10);
			num = array[6] + 11 - 3;
			for (int i = this.scrollValue_; i < this.scrollValue_ + 6; i++)
			{
				if (i >= this.list1_.Length)
				{
					break;
				}
				TechnologyData technologyData = null;
				if (this.list1_[i] != -1)
				{
					technologyData = apdat_.technologyData_[this.list1_[i]];
				}
				bool flag = this.select_ == i;
				int color = flag ? AppData.COLOR_SELECT_TEXT : Graphics.GetColorOfRGB(30, 30, 30);
				// Rows use the same 131072-plus-index touch ids as the skill list, starting 20
				// pixels right of x.
				GameView.AddTouch(g, 11, x + 20 - 1, num - 1, array[7] - 10 - (x + 20) + 2, 14, 131072 | i);
				if (technologyData != null)
				{
					this.DrawTechnologyBar(g, array[9] + 6, num, technologyData, flag, 0);
				}
				if (flag)
				{
					apdat_.resCom_.seb[1].Draw(g, (float)(x - 10), (float)(num + 6), apdat_.resCom_.img, -1);
				}
				num += num2;
			}
			g.PopFont();
			num = this.GetBoxFooterY(array[8]);
			// Unlike the skill list, select_ is not checked against the list length here, so it
			// must index list1_.
			if (this.list1_[this.select_] != -1)
			{
				g.SetColor(30, 30, 30);
				g.DrawString(apdat_.technologyData_[this.list1_[this.select_]].explain_, 120f, (float)num, 2);
			}
		}
	}
}
