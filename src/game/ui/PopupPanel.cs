/*
 * Draws a row of tappable popup buttons anchored at a center x and a bottom y, and turns a tap on
 * one into opening another sub form or changing game state. Callers Open the panel (which clears
 * the list), Add popups, then call Draw every frame and pass touches to OnTouchEvent. Draw
 * advances openTime_ by elapsed wall-clock time, and both the staggered rise-in of items and
 * whether touch guides appear are derived from it. GetPopupItems supplies the count badge, the new
 * flag and the enabled state that drawing and Decide both rely on. The SwipeBox is built on the
 * first Draw and dropped by Open and Close.
 */
using System;
using System.Collections.Generic;

using java.lang;

using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.system;
using kairo.unity.system.appli;
using kairo.unity.surface;
using kairo.unity.util;

using form;
using main;
using surface;
using data;
using game.paint;
using game.map;

namespace game.ui
{
	public class PopupPanel
	{
		/// <summary>
		/// Three rows of popup types, read only by the static IsShowTouchGuide(int index), so index
		/// must be 0, 1 or 2.
		/// </summary>
		private static readonly PopupPanel.PopupType[][] HIERARCHY = new PopupPanel.PopupType[][]
		{
			new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Store,
				PopupPanel.PopupType.Item,
				PopupPanel.PopupType.Parts,
				PopupPanel.PopupType.Kit
			},
			new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Garage,
				PopupPanel.PopupType.MakeCar,
				PopupPanel.PopupType.Car,
				PopupPanel.PopupType.Tune,
				PopupPanel.PopupType.Evolution,
				PopupPanel.PopupType.Paint,
				PopupPanel.PopupType.Lock
			},
			new PopupPanel.PopupType[]
			{
				PopupPanel.PopupType.Group1,
				PopupPanel.PopupType.Group2,
				PopupPanel.PopupType.Group3,
				PopupPanel.PopupType.Employ,
				PopupPanel.PopupType.Layoff
			}
		};

		private const long OPEN_TIME = 100L;

		private const int BOX_W = 50;

		private const int BOX_H = 50;

		private const int MARGIN = 1;

		/// <summary>
		/// Order matters: a popup's list index is also its SwipeBox item index and the value of its
		/// touch region, which OnTouchEvent maps back into this list.
		/// </summary>
		private List<PopupPanel.Popup> popups_ = new List<PopupPanel.Popup>();

		/// <summary>
		/// Recomputed on every Draw: 110 when the first popup is SpeedUp, otherwise BOX_W.
		/// </summary>
		private int boxWidth_ = 50;

		private int boxHeight_ = 50;

		private bool open_ = false;

		/// <summary>
		/// Time of the last Draw, Open or Close, used to measure elapsed milliseconds.
		/// </summary>
		private long lastTime_;

		/// <summary>
		/// Milliseconds the panel has been open. Every 50 ms is one animation step. Close resets it
		/// to zero.
		/// </summary>
		private long openTime_;

		private int center_;

		private int bottom_;

		private SwipeBox swipeBox_;

		public void Draw(Graphics g)
		{
			AppData appData = AppData.GetInstance();
			GameView gameView = GameView.GetInstance();
			// A SpeedUp panel needs a wider box to fit its time or cost numbers.
			if (this.popups_.Count > 0 && this.popups_[0].Type == PopupPanel.PopupType.SpeedUp)
			{
				this.boxWidth_ = 110;
			}
			else
			{
				this.boxWidth_ = BOX_W;
			}
			// Elapsed time is clamped at zero, so a clock that steps backward cannot make
			// openTime_ shrink while the panel is open.
			long num = JSystem.CurrentTimeMillis() - this.lastTime_;
			if (num < 0L)
			{
				num = 0L;
			}
			if (this.open_)
			{
				this.openTime_ = this.openTime_ + num;
			}
			else
			{
				this.openTime_ = AppData.ClampMin(this.openTime_ - num, 0L);
			}
			this.lastTime_ = JSystem.CurrentTimeMillis();
			// Close zeroes openTime_, so once closed Draw returns here and draws nothing.
			if (!this.open_ && this.openTime_ <= 0L)
			{
				return;
			}
			// Spacing between boxes is 1 px for up to four popups and an overlap of 3 px from five
			// upward. Four popups give 4*50+3*1 = 203 px, and five give 5*50+4*(-3) = 238 px.
			int num2 = 1;
			if (this.popups_.Count >= 5)
			{
				num2 = -3;
			}
			int num3 = this.popups_.Count * this.boxWidth_ + AppData.ClampMin(this.popups_.Count - 1, 0) * num2;
			// The item count is captured only here, so all Add calls must be made before the first
			// Draw after Open.
			if (this.swipeBox_ == null)
			{
				this.swipeBox_ = new SwipeBox();
				this.swipeBox_.Init(this.boxWidth_, this.boxHeight_, this.popups_.Count, num2, true);
				this.swipeBox_.focusLight_ = false;
				this.swipeBox_.focusScale_ = false;
				// Scrolling is enabled only when the row is wider than the game screen.
				this.swipeBox_.scrollEnable_ = (num3 > gameView.GetGameWidth());
				this.swipeBox_.componentKey_ = 1;
			}
			SwipeBox.SwipeItem[] items = this.swipeBox_.GetItems();
			for (int i = 0; i < items.Length; i++)
			{
				int num4 = 13;
				// Step count for item i: each item starts one 50 ms step after the previous one.
				// At openTime_ = 120 there are 2 steps, so item 0 has step 2, item 1 has step 1
				// and item 2 stays hidden.
				int num5 = (int)(this.openTime_ / 50L) - i * 1;
				if (num5 <= 0)
				{
					items[i].Visible = false;
				}
				else
				{
					items[i].Visible = true;
					// The vertical offset runs from boxHeight_ down to 0 on a 13-step easing, with
					// the step capped at 13/2+2 = 8.
					items[i].OffsetY = Util.Easing2(this.boxHeight_, 0, num4, AppData.ClampMax(num5, num4 / 2 + 2), 80);
					bool flag;
					bool enable;
					// The enabled state is re-read every frame, so a popup enables or disables as
					// soon as the game data changes.
					this.GetPopupItems(this.popups_[i], out flag, out enable);
					items[i].Enable = enable;
				}
			}
			if (num3 <= gameView.GetGameWidth())
			{
				// When the row fits, it is centered on center_ and clamped inside the screen. With
				// center_ 20 and width 101, 20-50 = -30 becomes 0. On a 320 px screen with center_
				// 300, 250 is clamped to 219.
				int num6 = AppData.ClampMin(this.center_ - num3 / 2, 0);
				num6 = AppData.ClampMax(num6, gameView.GetGameWidth() - num3);
				this.swipeBox_.Draw(g, num6, this.bottom_ - this.boxHeight_, num3, this.boxHeight_, this.center_, new SwipeBox.ItemRender(this.ItemRender));
			}
			else
			{
				// When the row is too wide, the box spans the whole screen from x = 0 and scrolls.
				this.swipeBox_.Draw(g, 0, this.bottom_ - this.boxHeight_, gameView.GetGameWidth(), this.boxHeight_, this.center_, new SwipeBox.ItemRender(this.ItemRender));
			}
		}

		/// <summary>
		/// Called back by the SwipeBox for each visible item. It recomputes that item's step; jump
		/// stays true while the step is below 13-5 = 8, which keeps the touch guide hidden during
		/// the rise-in.
		/// </summary>
		private void ItemRender(Graphics g, int x, int y, int width, int height, SwipeBox.SwipeItem item)
		{
			int num = 13;
			int num2 = (int)(this.openTime_ / 50L) - item.Index;
			this.DrawPopup(g, x, y, item.Index, this.popups_[item.Index], item.Focus, num2 < num - 5);
		}

		/// <summary>
		/// Draws in layers: an optional 1.05 selection scale, sprite layer 0, the lineup image,
		/// sprite layer 1, overlays for the type, the new mark, the selection highlight, then the
		/// touch region and the guide. Every push of a matrix or blend mode here is matched by a
		/// pop further down.
		/// </summary>
		private void DrawPopup(Graphics g, int x, int y, int index, PopupPanel.Popup popup, bool isSelect = false, bool jump = false)
		{
			AppData appData = AppData.GetInstance();
			SubForm subForm = appData.GetSubForm(84);
			bool flag = isSelect;
			int num = this.boxWidth_;
			int num2 = this.boxHeight_;
			bool flag2 = false;
			long t = 0L;
			Building building = null;
			// While the building's speed-up is running, flag2 swaps the sprite frame to 17 (the
			// SpeedUpTime position in PopupType) and shows the remaining time.
			if (popup.Type == PopupPanel.PopupType.SpeedUp)
			{
				SubForm subForm2 = appData.GetSubForm(84);
                if (subForm2 != null)
				{
					building = subForm2.building_;
				}
                if (subForm2 != null && subForm2.building_ != null && subForm2.building_.speedUp_)
				{
					flag2 = true;
					t = subForm2.building_.speedUpTime_;
				}
			}
			bool flag3;
			bool flag4 = true;
			int popupItems = this.GetPopupItems(popup, out flag3, out flag4);
			// A disabled popup is never drawn as selected.
			if (!flag4)
			{
				flag = false;
			}
			if (flag)
			{
				g.PushMatrix(Matrix.ScaleTemporary(1.05f, 1.05f, (float)(num / 2), (float)(num2 / 2)));
			}
			if (!flag4)
			{
				// Disabled popups draw their background in blend mode 3.
				g.PushBlendMode(3, 0);
			}
			appData.resGame_.DrawSeb(g, x, y, 82, flag2 ? 17 : ((int)popup.Type), 0);
            // The lineup image sits between the two sprite layers. The test reads only the sub
            // form, not the popup type, so any popup shows it while that building has an appliId_
            // other than -1.
            if (subForm != null && subForm.building_ != null && subForm.building_.model_.appliId_ != -1 && subForm.lineup_ != null)
			{
				Image image = subForm.lineup_.GetImage();
				if (image != null)
				{
					g.DrawScaledImage(image, (float)(x + 4), (float)(y + 3), 40f, 40f, 0, 0, image.GetWidth(), image.GetHeight());
				}
			}
			appData.resGame_.DrawSeb(g, x, y, 82, flag2 ? 17 : ((int)popup.Type), 1);
			if (!flag4)
			{
				g.PopBlendMode();
			}
			// Group1 to Group3 map to groups_[0] to groups_[2]. The driver is drawn at the bottom
			// right and moved 2 px when selected.
			if (popup.Type == PopupPanel.PopupType.Group1 || popup.Type == PopupPanel.PopupType.Group2 || popup.Type == PopupPanel.PopupType.Group3)
			{
				Group group = null;
				if (popup.Type == PopupPanel.PopupType.Group1)
				{
					group = appData.groups_[0];
				}
				if (popup.Type == PopupPanel.PopupType.Group2)
				{
					group = appData.groups_[1];
				}
				if (popup.Type == PopupPanel.PopupType.Group3)
				{
					group = appData.groups_[2];
				}
                if (group != null && group.driver_ != -1)
				{
					int x2 = x + num - 15;
					int y2 = y + num2 - 8;
					if (flag)
					{
						x2 += 2;
						y2 += 2;
					}
					appData.DrawChara(g, x2, y2, 0, 0, group.GetDriver(), 0, -1);
				}
				// A work-status label is drawn above the box only when the group returns a frame
				// other than -1.
				int workStrFrame = (group != null) ? group.GetWorkStrFrame() : -1;
				if (workStrFrame != -1)
				{
					int x3 = x + num / 2;
					int y3 = y - 4;
					if (flag)
					{
						x3++;
					}
					appData.resGame_.DrawSebAnchor(g, (float)x3, (float)y3, 35, workStrFrame, 2);
				}
			}
			if (popup.Type == PopupPanel.PopupType.Car)
			{
				// For Car popups, Value is an index into garage_.
				Car car = appData.garage_[popup.Value];
				g.PushMatrix(Matrix.ScaleTemporary(0.8f, 0.8f, 0f, 0f));
				float num3 = (float)(x + num / 2 + 2);
				float num4 = (float)(y + num2 - 8);
				if (car.IsDevelop())
				{
					num3 -= 2f;
					num4 -= 5f;
				}
				appData.DrawCar(g, num3, num4, new PaintCar(car, 4, 0, 0, 0), 0, -1);
				g.PopMatrix();
				float num5 = (float)(x + num / 2 - 2);
				float num6 = (float)(y + 9);
				int num7 = 7;
				Font font = g.GetFont(null);
				font.SetSize(num7, true);
				// The font size drops from 7 to 6, and the name moves down 1 px, once the name is
				// at least boxWidth_-6 px wide (44 px at the default width).
				if (font.StringWidth(car.name_) >= this.boxWidth_ - 6)
				{
					num7 = 6;
					num6 += 1f;
				}
				if (flag)
				{
					num5 += 2f;
					g.PushFont(num7 + 1);
				}
				else
				{
					g.PushFont(num7);
				}
				g.SetColor(255, 255, 255);
				Util.DrawStringShadow(g, car.name_, num5, num6, Graphics.GetColorOfRGB(30, 30, 30), 2);
				g.PopFont();
			}
			// Store-type popups show their GetPopupItems count as a badge at the bottom right,
			// faded when the popup is disabled.
			if (popup.Type == PopupPanel.PopupType.Store || popup.Type == PopupPanel.PopupType.Item || popup.Type == PopupPanel.PopupType.Parts || popup.Type == PopupPanel.PopupType.Kit)
			{
				int x4 = x + num - 5;
				int y4 = y + num2 - 5;
				if (flag)
				{
					x4 += 2;
					y4 += 2;
				}
				if (!flag4)
				{
					g.PushBlendMode(3, 0);
				}
				appData.DrawNumImage(g, 95, (long)popupItems, (float)x4, (float)y4, 0, 68);
				if (!flag4)
				{
					g.PopBlendMode();
				}
			}
			// SpeedUp content is drawn between BeginLocalCoordination and EndLocalCoordination.
			if (popup.Type == PopupPanel.PopupType.SpeedUp)
			{
				int num8 = x;
				int num9 = y;
				g.BeginLocalCoordination(ref num8, ref num9);
				if (flag2)
				{
					appData.DrawTimeDigital2(g, num8 + num - 17, num9 + num2 - 11, t, 68);
				}
				else
				{
					if (!flag4)
					{
						g.PushBlendMode(3, 0);
					}
					// 24 is the fallback hour count shown when no building is available.
					int num10 = 24;
                    if (subForm != null && subForm.building_ != null)
					{
						num10 = subForm.building_.GetSpeedUpHour();
					}
					appData.DrawNumImage(g, 186, (long)num10, (float)(num8 + num - 22), (float)(num9 + num2 - 11), 0, 68);
                    if (subForm != null && subForm.building_ != null && subForm.building_.model_.appliId_ != -1 && subForm.lineup_ != null)
					{
					}
                    else
                    {
                        // The medal and cost are shown only for buildings without an appli link.
                        // Costs below 100 are moved 8 px left.
                        appData.DrawMedal(g, num8 + 8, num9 + num2 - 26, 0.5f);
                        int num11 = 0;
                        if (building != null)
                        {
                            num11 = building.GetSpeedUpCost();
                        }
                        appData.DrawNumImage(g, 92, num11, (float)(num8 + 50 + ((num11 < 100) ? -8 : 0)), (float)(num9 + num2 - 12), 0, 68);
                    }
					if (!flag4)
					{
						g.PopBlendMode();
					}
				}
				g.EndLocalCoordination();
			}
			if (flag3)
			{
				appData.DrawNew(g, x - 1, y + 2, 0, 1f);
			}
			// The highlight redraws the frame in blend mode 1 and render mode 1, then pops the
			// scale matrix pushed at the top.
			if (flag)
			{
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushRenderMode(1, 128, 128);
				appData.resGame_.DrawSeb(g, (float)x, (float)y, 82, (int)popup.Type);
				g.PopRenderMode();
				g.PopBlendMode();
				g.PopMatrix();
			}
			if (this.open_)
			{
				// The touch region is component 39, with a 5 px margin on each side and value =
				// index. It is registered only while open, so a closing panel cannot be tapped.
				GameView.AddTouch(g, 39, x - 5, y - 5, this.boxWidth_ + 10, this.boxHeight_ + 10, index);
			}
			if (this.open_ && !jump && this.IsShowTouchGuide(popup))
			{
				// The Parts guide is skipped when showTouchGuideFrames_ equals the current total
				// frame count.
				if (popup.Type == PopupPanel.PopupType.Parts && appData.showTouchGuideFrames_ == IApplication.GetCurrentApp().GetTotalFrames())
				{
					return;
				}
				appData.DrawTouchGuide(g, x + this.boxWidth_ / 2 - 2, y + 7, 2);
			}
		}

		/// <summary>
		/// Scans the 25 TOUCHGUIDE_PARAMS entries, and the first one with kind 2, a target equal to
		/// this popup's type and visible status decides the result. Guide 18 is suppressed once
		/// ExistFactoryCar is true for the car id saved in ints[90]. Guide 18 is also shown on the
		/// Car popup whose garage car has that saved id.
		/// </summary>
		public bool IsShowTouchGuide(PopupPanel.Popup popup)
		{
			AppData appData = AppData.GetInstance();
			for (int i = 0; i < 25; i++)
			{
				int[] array = AppData.TOUCHGUIDE_PARAMS[i];
				if (array[0] == 2 && array[1] == (int)popup.Type && appData.IsTouchGuideVisible(i))
				{
					if (i == 18 && appData.ExistFactoryCar(appData.save_.ints[90]))
					{
						return false;
					}
					return true;
				}
			}
			if (popup.Type == PopupPanel.PopupType.Car && appData.IsTouchGuideVisible(18) && appData.garage_[popup.Value].id_ == appData.save_.ints[90])
			{
				if (appData.ExistFactoryCar(appData.save_.ints[90]))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies the same scan to every type in a HIERARCHY row; the first visible match decides.
		/// Row 1 also returns true when guide 18 is visible, no factory car exists and the garage
		/// holds a car with the saved id.
		/// </summary>
		public static bool IsShowTouchGuide(int index)
		{
			AppData appData = AppData.GetInstance();
			for (int i = 0; i < PopupPanel.HIERARCHY[index].Length; i++)
			{
				PopupPanel.PopupType popupType = PopupPanel.HIERARCHY[index][i];
				for (int j = 0; j < 25; j++)
				{
					int[] array = AppData.TOUCHGUIDE_PARAMS[j];
					if (array[0] == 2 && array[1] == (int)popupType && appData.IsTouchGuideVisible(j))
					{
						if (j == 18 && appData.ExistFactoryCar(appData.save_.ints[90]))
						{
							return false;
						}
						return true;
					}
				}
			}
			if (index == 1 && appData.IsTouchGuideVisible(18))
			{
				if (appData.ExistFactoryCar(appData.save_.ints[90]))
				{
					return false;
				}
				for (int k = 0; k < appData.garage_.Count; k++)
				{
					if (appData.garage_[k].id_ == appData.save_.ints[90])
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Without skip, openTime_ keeps its value (zero after Close or on a new panel), so the
		/// items rise in. With skip it starts at 100 ms, which is two steps, so the first items
		/// appear at once. Returns this so Add calls can be chained.
		/// </summary>
		public PopupPanel Open(int center, int bottom, bool skip = false)
		{
			this.open_ = true;
			this.lastTime_ = JSystem.CurrentTimeMillis();
			this.popups_.Clear();
			if (skip)
			{
				this.openTime_ = 100L;
			}
			this.center_ = center;
			this.bottom_ = bottom;
			this.swipeBox_ = null;
			return this;
		}

		public void SetCenter(int center)
		{
			this.center_ = center;
		}

		public void SetBottom(int bottom)
		{
			this.bottom_ = bottom;
		}

		/// <summary>
		/// Each type is added with Value 0.
		/// </summary>
		public PopupPanel Add(params PopupPanel.PopupType[] popups)
		{
			foreach (PopupPanel.PopupType type in popups)
			{
				this.popups_.Add(new PopupPanel.Popup(type, 0));
			}
			return this;
		}

		/// <summary>
		/// The signature needs at least one popup; all are appended in the order given.
		/// </summary>
		public PopupPanel Add(PopupPanel.Popup popup, params PopupPanel.Popup[] popups)
		{
			this.popups_.Add(popup);
			for (int i = 0; i < popups.Length; i++)
			{
				this.popups_.Add(popups[i]);
			}
			return this;
		}

		/// <summary>
		/// Zeroing openTime_ and dropping the SwipeBox makes the next Draw return at once, whatever
		/// skip is.
		/// </summary>
		public void Close(bool skip = false)
		{
			this.open_ = false;
			this.lastTime_ = JSystem.CurrentTimeMillis();
			if (skip)
			{
				this.openTime_ = 0L;
			}
			this.openTime_ = 0L;
			this.swipeBox_ = null;
		}

		public bool IsOpen()
		{
			return this.open_;
		}

		/// <summary>
		/// Returns false when the panel used the event and true to pass it on. A pending SwipeBox
		/// decision takes priority over the raw touch.
		/// </summary>
		public bool OnTouchEvent(TouchEvent e)
		{
			if (!this.open_)
			{
				return true;
			}
			if (this.swipeBox_ != null)
			{
				int decide = this.swipeBox_.GetDecide();
				if (decide != -1)
				{
					this.Decide(this.popups_[decide]);
					// The decision is cancelled only if Decide left the panel open, so the same
					// choice does not fire again on the next event.
					if (this.IsOpen())
					{
						this.swipeBox_.CancelDecide();
					}
					return false;
				}
				if (!this.swipeBox_.OnTouchEvent(e))
				{
					return false;
				}
			}
			if (e.component.id == 39)
			{
				if (e.type == 1)
				{
					this.Decide(this.popups_[e.component.value]);
				}
				return false;
			}
			if (e.component.id == 40)
			{
				if (e.type == 0)
				{
					this.Close(false);
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Disabled popups are ignored. Garage, Tune, Car, Evolution, MakeCar with free space, and
		/// Group or Store when they push a new form all reach Close(true) at the end. Every other
		/// branch returns and leaves the panel open.
		/// </summary>
		private void Decide(PopupPanel.Popup popup)
		{
			AppData appData = AppData.GetInstance();
			bool flag;
			bool flag2;
			this.GetPopupItems(popup, out flag, out flag2);
			if (!flag2)
			{
				return;
			}
			GameView.ClearMarker();
			FormManager formManager = FormManager.GetInstance();
			if (popup.Type == PopupPanel.PopupType.Garage)
			{
				formManager.Push(new SubForm(98));
			}
			if (popup.Type == PopupPanel.PopupType.Tune)
			{
				formManager.Push(new SubForm(36));
			}
			if (popup.Type == PopupPanel.PopupType.MakeCar)
			{
				// When the car total has reached GetCarMax, a message dialog is shown instead of
				// the form.
				if (appData.GetCarMax() <= appData.GetCarTotal())
				{
					formManager.Push(SubForm.MakeDialog(Language.LT("車庫に空きがありません", string.Empty)));
					return;
				}
				formManager.Push(new SubForm(30));
			}
			if (popup.Type == PopupPanel.PopupType.Car)
			{
				SubForm subForm = new SubForm(53);
				subForm.page_ = popup.Value;
				formManager.Push(subForm);
			}
			// If the group form is already open, only its group index changes. Otherwise a new
			// form is pushed and the panel closes.
			if (popup.Type == PopupPanel.PopupType.Group1 || popup.Type == PopupPanel.PopupType.Group2 || popup.Type == PopupPanel.PopupType.Group3)
			{
				SubForm subForm2 = appData.GetSubForm(42);
				int num = 0;
				if (popup.Type == PopupPanel.PopupType.Group1)
				{
					num = 0;
				}
				if (popup.Type == PopupPanel.PopupType.Group2)
				{
					num = 1;
				}
				if (popup.Type == PopupPanel.PopupType.Group3)
				{
					num = 2;
				}
                if (subForm2 != null)
				{
					subForm2.value1_ = num;
					return;
				}
				else
				{
					SubForm subForm3 = new SubForm(42);
					subForm3.value1_ = num;
					formManager.Push(subForm3);
				}
			}
			// The employ form gets the group currently selected in the open group form, if there
			// is one.
			if (popup.Type == PopupPanel.PopupType.Employ)
			{
				SubForm subForm4 = appData.GetSubForm(42);
				SubForm subForm5 = new SubForm(59);
				subForm5.value1_ = -1;
                if (subForm4 != null)
				{
					subForm5.group_ = appData.groups_[subForm4.value1_];
				}
				formManager.Push(subForm5);
				return;
			}
			if (popup.Type == PopupPanel.PopupType.Layoff)
			{
				SubForm subForm6 = appData.GetSubForm(42);
				SubForm subForm7 = new SubForm(SubForm.TYPE_MEMBERLIST);
				subForm7.arg1_ = -1;
				subForm7.arg2_ = 2;
                if (subForm6 != null)
				{
					subForm7.group_ = appData.groups_[subForm6.value1_];
				}
				formManager.Push(subForm7);
				return;
			}
			// Store, Item, Parts and Kit map to tabs 0 to 3. An open store window just switches
			// tab.
			if (popup.Type == PopupPanel.PopupType.Store || popup.Type == PopupPanel.PopupType.Item || popup.Type == PopupPanel.PopupType.Parts || popup.Type == PopupPanel.PopupType.Kit)
			{
				SubForm subForm8 = appData.GetSubForm(86);
				int num2 = 0;
				if (popup.Type == PopupPanel.PopupType.Item)
				{
					num2 = 1;
				}
				if (popup.Type == PopupPanel.PopupType.Parts)
				{
					num2 = 2;
				}
				if (popup.Type == PopupPanel.PopupType.Kit)
				{
					num2 = 3;
				}
                if (subForm8 != null)
				{
					subForm8.ChangeStoreWindow(num2);
					return;
				}
				else
				{
					subForm8 = new SubForm(86);
					subForm8.arg1_ = num2;
					formManager.Push(subForm8);
				}
			}
			if (popup.Type == PopupPanel.PopupType.Evolution)
			{
				SubForm form = new SubForm(139);
				formManager.Push(form);
			}
			// Acts only on page 0 with a selection, and only when that car's state_ is 0. The
			// car's current color becomes the initial selection.
			if (popup.Type == PopupPanel.PopupType.Paint)
			{
				SubForm subForm9 = appData.GetSubForm(98);
                if (subForm9 != null && subForm9.page_ == 0 && subForm9.list1_.Length > 0)
				{
					Car car = appData.garage_[subForm9.list1_[subForm9.select_]];
					if (car.state_ == 0)
					{
						subForm9 = new SubForm(133);
						subForm9.car_ = car;
						subForm9.select_ = car.color_;
						subForm9.arg1_ = 1;
						formManager.Push(subForm9);
					}
				}
				return;
			}
			// Toggles the lock on the selected car (page 0), kit (page 1) or parts (page 2).
			// dataTable_ is indexed by page_-1. Sound 47 plays when locking and 46 when unlocking.
			if (popup.Type == PopupPanel.PopupType.Lock)
			{
				SubForm subForm10 = appData.GetSubForm(98);
                if (subForm10 != null)
				{
					if (subForm10.page_ == 0 && subForm10.list1_.Length > 0 && subForm10.list1_[subForm10.select_] != -1)
					{
						Car car2 = appData.garage_[subForm10.list1_[subForm10.select_]];
						car2.lock_ = !car2.lock_;
						if (car2.lock_)
						{
							appData.PlaySe(47);
						}
						else
						{
							appData.PlaySe(46);
						}
					}
					if (subForm10.page_ == 1 && subForm10.dataTable_[subForm10.page_ - 1].List.Count > 0)
					{
						DataPack dataPack = subForm10.dataTable_[subForm10.page_ - 1].List[subForm10.select_];
						CarKit carKit = dataPack.Get<CarKit>();
						carKit.lock_ = !carKit.lock_;
						if (carKit.lock_)
						{
							appData.PlaySe(47);
						}
						else
						{
							appData.PlaySe(46);
						}
					}
					if (subForm10.page_ == 2 && subForm10.dataTable_[subForm10.page_ - 1].List.Count > 0)
					{
						DataPack dataPack2 = subForm10.dataTable_[subForm10.page_ - 1].List[subForm10.select_];
						Parts parts = dataPack2.Get<Parts>();
						parts.lock_ = !parts.lock_;
						if (parts.lock_)
						{
							appData.PlaySe(47);
						}
						else
						{
							appData.PlaySe(46);
						}
					}
				}
				return;
			}
			if (popup.Type == PopupPanel.PopupType.SpeedUp)
			{
				SubForm subForm11 = appData.GetSubForm(84);
                if (subForm11 != null && subForm11.building_ != null)
				{
                    // A building with a linked appli looks up that appli's package by Pid and
                    // opens its store page. The first such tap grants the speed-up for free.
                    if (subForm11.building_.model_.appliId_ != -1)
					{
                        int appliId_ = subForm11.building_.model_.appliId_;
						KairoBase instance = KairoBase.GetInstance();
						string andPkg = null;
						foreach (GameAppli current in instance.GetAppList(true, true))
						{
							if (current.Pid == appliId_)
							{
								andPkg = current.AndPkg;
								break;
							}
						}
						if (andPkg != null)
						{
							string url = "market://details?id=" + andPkg + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dpaddock2_ja_pirateship%26utm_campaign%3Dmapchip";
							Canvas.OpenBrowser(url);
							if (!subForm11.building_.speedUp_)
							{
								subForm11.building_.speedUp_ = true;
								// Hours are converted to milliseconds in long arithmetic. For
								// example, 24 h gives 24*60*60*1000 = 86,400,000 ms.
								subForm11.building_.speedUpTime_ = subForm11.building_.GetSpeedUpHour() * 60L * 60L * 1000L;
								subForm11.building_.speedUpLastTime_ = AppData.GetTimeMillis();
								appData.PlaySe(45);
								Toast.Add(Language.LT("<0>のスピードがアップ!!", subForm11.building_.GetName()), Toast.COLOR_AQUA);
								appData.AutoSave();
							}
						}
						return;
					}
					else if (!subForm11.building_.speedUp_)
					{
						// This branch only shows a dialog: a shortage notice, or a confirmation
						// tagged with dialogId_ 8007. No medals are taken here.
						int speedUpCost = subForm11.building_.GetSpeedUpCost();
						if (!appData.CheckMedal(speedUpCost))
						{
							subForm11.dialog_ = SubForm.MakeDialog(Language.LT("GPメダルが不足しています", string.Empty), 2, (long)speedUpCost);
						}
						else
						{
							subForm11.dialog_ = SubForm.MakeDialog(Language.LT("メダルを使って\nスピードアップします", string.Empty), Language.LT("はい\tいいえ", string.Empty));
							subForm11.dialog_.dialogId_ = 8007;
						}
						appData.Push(subForm11.dialog_);
					}
				}
				return;
			}
			this.Close(true);
		}

		/// <summary>
		/// Returns the badge count and sets isNew and isEnable; isEnable starts true and only some
		/// types clear it. Stock entries of type 4 count as items and type 1 as parts. Store and
		/// Parts also count every non-null part installed on garage cars.
		/// </summary>
		private int GetPopupItems(PopupPanel.Popup popup, out bool isNew, out bool isEnable)
		{
			isNew = false;
			isEnable = true;
			int result = 0;
			AppData appData = AppData.GetInstance();
			Store instance = Store.GetInstance();
			if (popup.Type == PopupPanel.PopupType.Garage)
			{
				if (appData.garage_.Count <= 0)
				{
					isEnable = false;
				}
				result = appData.garage_.Count;
			}
			else if (popup.Type == PopupPanel.PopupType.Layoff)
			{
				for (int i = 0; i < appData.groups_.Length; i++)
				{
					Group group = appData.groups_[i];
                    if (group != null)
					{
						result += group.GetMemberNum();
					}
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Employ)
			{
				for (int j = 0; j < appData.characters_.Length; j++)
				{
					Character character = appData.characters_[j];
                    if (character == null || !character.CheckOfferList())
					{
						continue;
					}
					result++;
					if (character.new_)
					{
						isNew = true;
					}
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Store)
			{
				result = instance.GetTotal();
				for (int k = 0; k < instance.stock_.Count; k++)
				{
					DataPack dataPack = instance.stock_[k];
					if (dataPack.type_ == 4 && dataPack.Get<ItemData>().storeNew_)
					{
						isNew = true;
					}
					if (dataPack.type_ == 1 && dataPack.Get<Parts>().new_)
					{
						isNew = true;
					}
				}
				for (int l = 0; l < appData.garage_.Count; l++)
				{
					for (int m = 0; m < appData.garage_[l].parts_.Length; m++)
					{
                        if (appData.garage_[l].parts_[m] == null)
						{
							continue;
						}
						result++;
						if (appData.garage_[l].parts_[m].new_)
						{
							isNew = true;
						}
					}
				}
				if (result <= 0)
				{
					isEnable = false;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Item)
			{
				for (int n = 0; n < instance.stock_.Count; n++)
				{
					DataPack dataPack2 = instance.stock_[n];
					if (dataPack2.type_ != 4)
					{
						continue;
					}
					result++;
					if (dataPack2.Get<ItemData>().storeNew_)
					{
						isNew = true;
					}
				}
				if (result <= 0)
				{
					isEnable = false;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Parts)
			{
				for (int num = 0; num < instance.stock_.Count; num++)
				{
					DataPack dataPack3 = instance.stock_[num];
					if (dataPack3.type_ != 1)
					{
						continue;
					}
					result++;
					if (dataPack3.Get<Parts>().new_)
					{
						isNew = true;
					}
				}
				for (int num2 = 0; num2 < appData.garage_.Count; num2++)
				{
					for (int num3 = 0; num3 < appData.garage_[num2].parts_.Length; num3++)
					{
                        if (appData.garage_[num2].parts_[num3] == null)
						{
							continue;
						}
						result++;
						if (appData.garage_[num2].parts_[num3].new_)
						{
							isNew = true;
						}
					}
				}
				if (result <= 0)
				{
					isEnable = false;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Kit)
			{
				result = instance.kits_.Count;
				if (result <= 0)
				{
					isEnable = false;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Evolution)
			{
				// Evolution always reports one and stays enabled.
				result = 1;
			}
			else if (popup.Type == PopupPanel.PopupType.Tune)
			{
				for (int num4 = 0; num4 < appData.carData_.Length; num4++)
				{
					CarData carData = appData.carData_[num4];
					if (carData != null && carData.tunePossible_)
					{
						result++;
						if (carData.tuneNew_)
						{
							isNew = true;
						}
					}
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Paint)
			{
				SubForm subForm = appData.GetSubForm(98);
                // Paint counts 1 only when the selected garage car has state_ 0 and its data
                // passes Check(4).
                if (subForm != null && subForm.page_ == 0 && subForm.list1_.Length > 0 && subForm.list1_[subForm.select_] != -1)
				{
					Car car = appData.garage_[subForm.list1_[subForm.select_]];
					if (car.state_ == 0 && car.GetData().Check(4L))
					{
						result++;
					}
				}
				if (result == 0)
				{
					isEnable = false;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.Lock)
			{
				SubForm subForm2 = appData.GetSubForm(98);
                // Lock is disabled when the garage form is absent, when page 0 has an empty
                // selection (-1), or when a later page's list is empty.
                if (subForm2 == null || (subForm2.page_ == 0 && subForm2.list1_.Length > 0 && subForm2.list1_[subForm2.select_] == -1) || (subForm2.page_ > 0 && subForm2.dataTable_[subForm2.page_ - 1].List.Count == 0))
				{
					isEnable = false;
				}
				else
				{
					result++;
				}
			}
			else if (popup.Type == PopupPanel.PopupType.SpeedUp)
			{
				SubForm subForm3 = appData.GetSubForm(84);
                // SpeedUp keeps a count of 0 and is disabled only while an unlinked speed-up is
                // running on a building whose linkedGate_ is false.
                if (subForm3 != null && subForm3.building_ != null && subForm3.building_.speedUp_ && subForm3.building_.model_.appliId_ == -1 && !subForm3.building_.linkedGate_)
				{
					isEnable = false;
				}
			}
			else
			{
				// Other types, such as MakeCar, Car and the groups, report 1 and stay enabled.
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Matches by type only; Value is ignored.
		/// </summary>
		public bool Contains(PopupPanel.PopupType popup)
		{
			for (int i = 0; i < this.popups_.Count; i++)
			{
				if (this.popups_[i].Type == popup)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A popup entry: its type plus a Value, which for Car is the garage index.
		/// </summary>
		public struct Popup
		{
			public PopupPanel.PopupType Type;

			public int Value;

			public Popup(PopupPanel.PopupType type, int value = 0)
			{
				this.Type = type;
				this.Value = value;
			}

			public int GetKey()
			{
				// Combines Value and Type into one key using the 18 enum members. Car (5) with
				// Value 3 gives 3*18+5 = 59.
				return this.Value * Enum.GetValues(typeof(PopupPanel.PopupType)).Length + (int)this.Type;
			}
		}

		/// <summary>
		/// The numeric values are used as sprite frames in DrawSeb and compared with column 1 of
		/// TOUCHGUIDE_PARAMS, so reordering these members changes both.
		/// </summary>
		public enum PopupType
		{
			Garage,
			MakeCar,
			Group1,
			Group2,
			Group3,
			Car,
			Tune,
			Employ,
			Layoff,
			Store,
			Item,
			Parts,
			Kit,
			Evolution,
			Paint,
			Lock,
			SpeedUp,
			SpeedUpTime
		}
	}
}
