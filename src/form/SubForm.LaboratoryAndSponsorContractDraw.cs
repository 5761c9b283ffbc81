/*
 * Draws two windows of a sub-form whose layout depends on `type_`: a research lab list and a
 * sponsor contract page. Both call `DrawWindow` first and position everything from the coordinate
 * array it returns. `list1_` holds the indices being browsed, and `select_`, `page_` and
 * `scrollValue_` choose what is shown. Touch regions are registered during drawing, so input
 * handling depends on these draws having run. Each draw also increments per-id counters in
 * `list2_` for the items or sponsor being displayed.
 */
using System;
using kairo;
using kairo.unity;
using kairo.unity.surface;
using kairo.unity.ui;
using java;
using java.lang;
using java.util;
using data;
using game;
using game.map;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		public const int TYPE_TUNE_MACHINE = 37;


		public const int TYPE_GROUPINFO = 42;

		public const int TYPE_RESEARCH_GROUP = 45;

		public const int TYPE_MEMBER_MENU = 58;


		public const int TYPE_DUMMY6 = 63;



		public const int TYPE_DUMMY3 = 81;


		public const int TYPE_MATCHRACE_ENTRY = 127;


		public const int TYPE_FRIENDAUB_EDIT = 153;


		/// <summary>
		/// In the lab list this is the first visible row; in the sponsor window 0 shows rewards and
		/// any other value shows the explanation text.
		/// </summary>
		private int scrollValue_;





		public Building building_;


		/// <summary>
		/// Per-id counters that the draw methods increment on every draw call; they must be long
		/// enough to index by item or sponsor `id_`.
		/// </summary>
		public int[] list2_;

		private void TYPE_LABORATORY_Draw(Graphics g)
		{
			// In the returned array, [9] is used as the left edge, [7] as the right edge, [6] as
			// the content top and [8] as the bottom.
			int[] array = DrawWindow(g, 218, 186, MyFormBase.LT("新しい技術を研究出来ます"), 8, 24, 21, 4);
			int num = array[9] + 10;
			int y = GetBoxHeaderY(array[6]) + 0;
			// Four rows are visible. 131072 matches the flag ORed into each row's touch id below.
			DrawScroll(g, array, this.list1_.Length, 4, 0, 131072);
			y = GetBoxHeaderY(array[6]);
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.DrawString(MyFormBase.LT("ﾗﾝｸ"), (float)(array[7] - 58 + (MyFormBase.En() ? (-10) : 0)), (float)y, 4);
			Font font = g.GetFont(null);
			int size = font.GetSize();
			g.DrawString(MyFormBase.LT("研究ﾃﾞｰﾀ"), (float)(array[7] - 5 + (MyFormBase.En() ? 10 : 0)), (float)y, 4);
			y = array[6] + 10;
			// Draws at most four rows from `scrollValue_` and stops at the list end. With 6
			// entries and `scrollValue_` 4, only rows 4 and 5 appear.
			for (int i = this.scrollValue_; i < this.scrollValue_ + 4; i++)
			{
				if (i >= this.list1_.Length)
				{
					break;
				}
				g.SetColor(30, 30, 30);
				if (this.select_ == i)
				{
					g.SetColor(AppData.COLOR_SELECT_BG);
					// The highlight spans from one pixel left of the text column to 10 px inside
					// the right edge; the touch area below uses the same rectangle.
					g.FillRect((float)(num + 20 - 1), (float)(y - 1), (float)(array[7] - 10 - (num + 20) + 1), 14f);
					g.SetColor(AppData.COLOR_SELECT_TEXT);
				}
				// The touch id packs the row index with the 131072 flag, so row 3 reports 131075.
				surface.GameView.AddTouch(g, 11, num + 20 - 1, y - 1, array[7] - 10 - (num + 20) + 1, 14, 131072 | i, TouchOption.Create(16));
				if (this.list1_[i] == -1)
				{
					this.apdat_.resCom_.DrawSeb(g, (float)num, (float)(y - 2), 8, 20);
					g.DrawString(MyFormBase.LT("車種の改良をする"), (float)(num + 20), (float)y);
				}
				else
				{
					ItemData itemData = this.apdat_.itemData_[this.list1_[i]];
					this.apdat_.resCom_.DrawSeb(g, (float)num, (float)(y - 2), 8, itemData.GetIcon());
					int rank = itemData.GetRank();
					if (rank != -1)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(array[7] - 70 + (MyFormBase.En() ? (-10) : 0)), (float)y, 34, rank);
					}
					g.DrawString(itemData.name_, (float)(num + 20), (float)y);
					// The cost number uses image set 139 when `CheckPoint` accepts `devPoint_`,
					// and set 63 otherwise.
					int no = 139;
					if (!this.apdat_.CheckPoint(itemData.devPoint_))
					{
						no = 63;
					}
					this.apdat_.DrawNumImage(g, no, (long)itemData.devPoint_, (float)(array[7] - 10), (float)y, 0, 4);
					if (itemData.new_)
					{
						this.apdat_.resCom_.DrawSeb(g, (float)(num - 6), (float)(y - 2), 16);
						// Incremented on every frame the row is visible while the item is still
						// flagged `new_`.
						list2_[itemData.id_]++;
					}
				}
				if (this.select_ == i)
				{
					this.apdat_.resCom_.seb[1].Draw(g, (float)(num - 10), (float)(y + 6), this.apdat_.resCom_.img, -1);
				}
				y += 18;
			}
			y = array[8] - 32 - 6;
			g.SetColor(Graphics.GetColorOfRGB(153, 153, 153));
			g.DrawLine((float)(array[9] + 2), (float)y, (float)(array[7] - 3), (float)y, 1f);
			y += 6;
			// The detail area is filled only when `select_` points at an existing entry.
			if (this.select_ < this.list1_.Length)
			{
				if (this.list1_[this.select_] == -1)
				{
					// `num3` sums done tunes and `num2` the allowed total. `GetTuneMax()` is added
					// once per `tuneCount_` slot, so two tunable cars with counts {1,2} and {0,1}
					// and max 3 give 4/12.
					int num2 = 0;
					int num3 = 0;
					for (int j = 0; j < this.apdat_.carData_.Length; j++)
					{
						if (this.apdat_.carData_[j] != null && this.apdat_.carData_[j].tunePossible_)
						{
							for (int k = 0; k < this.apdat_.carData_[j].tuneCount_.Length; k++)
							{
								num3 += this.apdat_.carData_[j].tuneCount_[k];
								num2 += this.apdat_.carData_[j].GetTuneMax();
							}
						}
					}
					g.PushFont(10);
					g.SetColor(60, 100, 200);
					g.DrawString(MyFormBase.LT("改良回数"), (float)(array[9] + 10), (float)y);
					g.SetColor(30, 30, 30);
					// The two values are passed tab-separated to fill the <0> and <1>
					// placeholders.
					g.DrawString(MyFormBase.LT("<0>/<1>回", num3 + "\t" + num2), (float)(array[9] + 10), (float)(y + 16));
					g.PopFont();
				}
				else
				{
					ItemData itemData2 = this.apdat_.itemData_[this.list1_[this.select_]];
					// If the first script step has code 9, its argument is unpacked as `Parts` and
					// shown as a parts panel. Otherwise the item's explanation text is laid out.
					if (itemData2.execsScript_.Length > 0 && itemData2.execsScript_[0][0] == 9)
					{
						Parts obj = apdat_.UnpackElements(itemData2.execsScript_[0][1]).Get<Parts>();
						DrawPartsInfo(g, array[9] + 5, y, array[10] - 10, obj, obj.GetData(), true, 10);
					}
					else
					{
						g.PushFont(10);
						TextLayout.Draw(g, itemData2.GetExplain(), array[9] + 5, y, array[7] - 5 - (array[9] + 5), 26f, Graphics.GetColorOfRGB(30, 30, 30), 6, 0);
						g.PopFont();
					}
				}
			}
			y = GetBoxFooterY(array[8]);
			g.SetColor(60, 100, 200);
			// The footer hint follows the selected entry: car selection for -1, and starting
			// research for anything else.
			if (this.select_ < this.list1_.Length && this.list1_[this.select_] == -1)
			{
				g.DrawString(MyFormBase.LT("タッチで改良する車種を選びます"), 120f, (float)y, 2);
			}
			else
			{
				g.DrawString(MyFormBase.LT("タッチで研究を開始します"), 120f, (float)y, 2);
			}
		}

		private void TYPE_SPONSOR_CONTRACT_Draw(Graphics g)
		{
			// Any other `type_` leaves the title empty.
			string title = string.Empty;
			if (this.type_ == 27)
			{
				title = MyFormBase.LT("ｽﾎﾟﾝｻｰ契約");
			}
			else if (this.type_ == 28)
			{
				title = MyFormBase.LT("現在のｽﾎﾟﾝｻｰ");
			}
			int[] array = DrawWindow(g, 198, 190, title, 8, 24, 21, 4, this.page_, this.list1_.Length, 0, 0);
			int num = array[9] + 10;
			int num2 = GetBoxHeaderY(array[6]) + 0;
			// Two scroll positions with one visible, so scrolling flips `scrollValue_` between the
			// rewards view and the explanation view.
			DrawScroll(g, array, 2, 1, 0, -1);
			// `page_` must be a valid index into `list1_`, which also gives `DrawWindow` its page
			// count.
			SponsorData sponsorData = this.apdat_.sponsorData_[this.list1_[this.page_]];
			this.apdat_.resCom_.DrawSeb(g, (float)(array[9] + 4), (float)(num2 - 2), 8, sponsorData.icon_);
			g.SetColor(60, 100, 200);
			g.DrawString(SponsorData.BUSINESS_CATEGORY[sponsorData.business_], (float)(array[9] + 30), (float)num2);
			g.SetColor(30, 30, 30);
			g.DrawString(sponsorData.name_, 150f, (float)num2, 2);
			if (sponsorData.new_)
			{
				this.apdat_.resCom_.DrawSeb(g, (float)array[9], (float)(array[6] - 1), 16);
			}
			int x = 0;
			int num3 = array[6] + 10;
			g.PushFont(10);
			if (this.scrollValue_ == 0)
			{
				int y = array[6] + 14;
				g.PushMatrix(Matrix.Scale(0.5f, 0.5f, 0f, 0f));
				this.apdat_.resGame_.DrawSebAnchor(g, 120f, (float)(y - 7), 127, 0, 2);
				g.PopMatrix();
				num3 = y + 10 + 16;
				int num4 = array[9] + 10;
				int num5 = array[7] - 10 - num4;
				for (int i = 0; i < sponsorData.rewards_.Length; i++)
				{
					// Centres the rewards 37 px apart. With three rewards, the offset is -(2*37)/2
					// = -37, placing them at centre-37, centre and centre+37.
					x = num4 + num5 / 2 - (sponsorData.rewards_.Length - 1) * 37 / 2 + i * 37;
					int y2 = num3 + 19;
					int num6 = sponsorData.rewards_[i][0];
					int n = sponsorData.rewards_[i][1];
					ItemData itemData = this.apdat_.itemData_[num6];
					g.PushMatrix(Matrix.ScaleTemporary(1.5f, 1.5f, 0f, 0f));
					this.apdat_.DrawIcon(g, (float)x - 12f, (float)(num3 - 5), itemData, false);
					g.PopMatrix();
					// The first `rewardsGet_` rewards show sprite 81 in place of their quantity
					// `n`.
					if (i < sponsorData.rewardsGet_)
					{
						g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
						this.apdat_.resGame_.DrawSebAnchor(g, (float)x, (float)(y2 - 2), 81, 0, 2);
						g.PopMatrix();
					}
					else
					{
						this.apdat_.DrawNumImage(g, 24, (long)n, (float)x, (float)y2, 0, 2);
					}
				}
			}
			else
			{
				g.PushFont(12);
				TextLayout.Draw(g, sponsorData.explain_, array[9] + 5, array[6] + 27, array[7] - array[9] - 10, 36f, Graphics.GetColorOfRGB(30, 30, 30), 6, 0);
				g.PopFont();
			}
			// Three info rows start 46 px above the bottom edge, spaced 14 px apart.
			num2 = array[8] - 4 - 42;
			// Values start 60 px right of the left edge, leaving room for 45 px labels.
			int num7 = array[9] + 10 + 40 + 10;
			g.SetColor(60, 100, 200);
			g.DrawText(MyFormBase.LT("ｽﾎﾟﾝｻｰ料"), (float)num, (float)num2, 45f, 0);
			g.SetColor(30, 30, 30);
			g.DrawText(MyFormBase.YEN(sponsorData.GetBasePay()), (float)num7, (float)num2, (float)(array[7] - num7), 0);
			num2 += 14;
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("契約特典"), (float)num, (float)num2);
			string benefitExplain = sponsorData.GetBenefitExplain();
			if (benefitExplain != null)
			{
				g.SetColor(30, 30, 30);
				g.DrawText(sponsorData.GetBenefitExplain(), (float)num7, (float)num2, (float)(array[7] - num7), 0);
			}
			num2 += 14;
			g.SetColor(60, 100, 200);
			g.DrawString(MyFormBase.LT("活動評価"), (float)num, (float)num2);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			g.DrawString(JString.ValueOf(sponsorData.satisfaction_), (float)(array[7] - 10), (float)num2, 4);
			x = num7;
			// The gauge fills from the value column to 30 px short of the right-aligned
			// satisfaction number.
			this.apdat_.DrawSebGauge(g, x, num2, array[7] - 10 - 30 - x, 66, sponsorData.satisfaction_, sponsorData.GetSatisfactionMax(), 4, 3);
			g.PopFont();
			num2 = GetBoxFooterY(array[8]);
			// While the current sponsor has `cancelLock_`, a notice naming the next sponsor day
			// replaces the command.
			if (this.type_ == 27 && building_.GetSponsor() != null && building_.GetSponsor().cancelLock_)
			{
				int[] array2 = this.apdat_.GetCalendar(null, false);
				int num8 = -1;
				// Steps forward one weekday at a time (mod 7), starting tomorrow, until a day
				// matches a 1-based `SPONSOR_DAY` entry. From index 5 with an entry of 1, it tries
				// 6 and then 0, and stops at 0. The loop ends only if some entry minus one lies in
				// 0..6.
				while (num8 == -1)
				{
					array2[3] = (array2[3] + 1) % 7;
					for (int j = 0; j < SponsorData.SPONSOR_DAY.Length; j++)
					{
						if (SponsorData.SPONSOR_DAY[j] - 1 == array2[3])
						{
							num8 = array2[3];
							break;
						}
					}
				}
				g.SetColor(60, 100, 200);
				g.DrawString(MyFormBase.LT("次回 <0>曜日まで変更不可能", MyFormBase.LT(main.AppData.WEEKS[num8]).Trim()), 120f, (float)num2, 2);
			}
			else if (this.type_ == 27)
			{
				int[] array3;
				// Offers to apply when the shown sponsor is not the building's current one, and to
				// cancel when it is. Both register touch id 2.
				if (this.building_.GetSponsor() != sponsorData)
				{
					g.SetColor(30, 30, 30);
					array3 = DrawCommand(g, MyFormBase.LT("契約を申請する"), 120, num2, 2, true, 10, true);
				}
				else
				{
					g.SetColor(255, 0, 0);
					array3 = DrawCommand(g, MyFormBase.LT("契約を解除する"), 120, num2, 2, true, 10, true, Graphics.GetColorOfRGB(255, 0, 0));
				}
				surface.GameView.AddTouch(g, 2, array3[0], array3[1], array3[2], array3[3]);
			}
			else
			{
				// For the current-sponsor view, the only command is cancelling, on the same touch
				// id 2.
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				int[] array4 = DrawCommand(g, MyFormBase.LT("契約を解除する"), 120, num2, 2, true, 10, true);
				surface.GameView.AddTouch(g, 2, array4[0], array4[1], array4[2], array4[3]);
			}
			// The resident animation cycles through its frames using `loopCounter_` modulo the
			// frame count.
			this.apdat_.DrawResident(g, (float)(array[9] + 3), (float)(array[2] - 3), 2, this.loopCounter_ % this.apdat_.resResident_.seb[2].GetMaxFrame(), this.apdat_.characters_[sponsorData.character_]);
			if (this.list2_ != null)
			{
				// Incremented for the shown sponsor on every draw when the counter array exists.
				this.list2_[sponsorData.id_]++;
			}
		}
	}
}
