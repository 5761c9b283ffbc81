/*
 * Holds the value types that describe a car or a character to be painted, and implements a shop
 * side panel that slides in from the right edge of the game view, plus a small comparison over the
 * second element of two arrays. PaintCar and PaintChara constructors resolve defaults from a car,
 * kit, data or owner, and IsEmpty reports when nothing is attached. ShopPanel is driven by its
 * owner. Open and Close set the target state. Draw advances the slide and page-swap timers from
 * wall-clock time and registers touch regions each frame. OnTouchEvent reads those regions back to
 * open the panel, pick a menu through Decide, or close it.
 */
using System.Collections.Generic;
using java.lang;
using form;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.surface;
using kairo.unity.form;
using main;
using data;
using game;
using surface;
using game.paint;
using system;
using game.ui;
using kairo.common.cfg;
using system.form;
namespace form {
	public partial class RaceForm : MyFormBase {
		private sealed partial class aj {
			/// <summary>
			/// Returns y[1] minus x[1], so the result is positive when y has the larger second
			/// element; an ordering that uses it as a comparison puts larger second elements first.
			/// </summary>
			private static long tk(int[] x, int[] y) {
				return y[1] - x[1];
			}
		}
	}
}
namespace game.paint {
	/// <summary>
	/// Everything needed to paint one car frame; as a struct it is copied on assignment, so a
	/// change made through one copy does not reach another.
	/// </summary>
	public struct PaintCar {
		public Car Car;

		public CarData Data;

		public int Dir;

		public int Color;

		public int Grade;

		public int Tire;

		public int TireRotation;

		public int Shake;

		public int Jump;

		public bool Lamp;

		public bool BrakeLamp;

		public bool Damaged;

		public int Kers;

		public int DownForce;

		public int DownForceFrame;

		public float OldVX;

		public float OldVY;

		public int EffectFrame;

		public bool Transform;

		public int[] Shots;

		/// <summary>
		/// Takes data, color, grade and tire from the live car, and marks it damaged when the car's
		/// state_ is 5.
		/// </summary>
		public PaintCar(Car car, int dir, int tireRotation = 0, int shake = 0, int jump = 0) : this(car, car.GetData(), dir, car.color_, car.grade_, car.state_ == 5, car.GetTire(), tireRotation, shake, jump) {
		}

		/// <summary>
		/// Builds from a kit with no live car attached; the kit's car_ supplies the data.
		/// </summary>
		public PaintCar(CarKit kit, int dir, int tire = 0, int tireRotation = 0, int shake = 0, int jump = 0) : this((Car)null, kit.car_, dir, kit.color_, kit.grade_, false, tire, tireRotation, shake, jump) {
		}

		public PaintCar(CarData data, int dir, int color = -1, int grade = -1, bool damaged = false, int tire = 0, int tireRotation = 0, int shake = 0, int jump = 0) : this((Car)null, data, dir, color, grade, damaged, tire, tireRotation, shake, jump) {
		}

		/// <summary>
		/// Every other constructor ends here. TireRotation and Shake keep only their parity, so 3
		/// becomes 1 and 4 becomes 0. Defaults are resolved only when data is present: color -1
		/// takes the first team's color, grade -1 becomes 0, and Shake is forced to 0 unless the
		/// data passes Check(2L). With null data, color and grade stay as given.
		/// </summary>
		public PaintCar(Car car, CarData data, int dir, int color = -1, int grade = -1, bool damaged = false, int tire = 0, int tireRotation = 0, int shake = 0, int jump = 0) {
			this.Car = car;
			this.Data = data;
			this.Dir = dir;
			this.Color = color;
			this.Grade = grade;
			this.Tire = tire;
			this.TireRotation = tireRotation % 2;
			this.Shake = shake % 2;
			this.Jump = jump;
			this.Lamp = false;
			this.BrakeLamp = false;
			this.Damaged = damaged;
			this.Kers = 0;
			this.DownForce = 0;
			this.DownForceFrame = 0;
			this.OldVX = 0f;
			this.OldVY = 0f;
			this.EffectFrame = -1;
			this.Transform = false;
			this.Shots = null;
			if (this.Data != null) {
				if (this.Color == -1) {
					this.Color = AppData.GetInstance().teamData_[0].color_;
				}
				if (this.Grade == -1) {
					this.Grade = 0;
				}
				if (!this.Data.Check(2L)) {
					this.Shake = 0;
				}
			}
		}

		/// <summary>
		/// Empty value: the data is null, so IsEmpty returns true and no defaults are resolved.
		/// </summary>
		public static PaintCar New() {
			return new PaintCar((CarData)null, 0, -1, -1, false, 0, 0, 0, 0);
		}

		/// <summary>
		/// Derives animation phases from a frame counter. Tires flip every 3 frames and shake every
		/// 6, so frame 7 gives TireRotation 7/3%2 = 0 and Shake 7/6%2 = 1. Data id_ 60 keeps
		/// TireRotation at 0 unless Jump is positive. Data must be set, because id_ is read. Called
		/// on a variable, it updates that variable and returns a copy so calls can be chained.
		/// </summary>
		public PaintCar SetLoop(int frame) {
			this.TireRotation = frame / 3 % 2;
			this.Shake = frame / 6 % 2;
			if (this.Data.id_ == 60 && this.Jump <= 0) {
				this.TireRotation = 0;
			}
			return this;
		}

		public PaintCar SetColor(int color) {
			this.Color = color;
			return this;
		}

		public bool IsEmpty() {
			return this.Data == null;
		}
	}

	/// <summary>
	/// Paint request for either a character or an owner; each constructor sets one of the two
	/// references and nulls the other, and IsEmpty is true only when both are null.
	/// </summary>
	public struct PaintChara {
		public Owner Owner;

		public Character Chara;

		public int Seb;

		public int Frame;

		public int Flag;

		public int HeadDir;

		public PaintChara(Character chara, int seb = -1, int frame = -1, int flag = 0, int headDir = -1) {
			this.Owner = null;
			this.Chara = chara;
			this.Seb = seb;
			this.Frame = frame;
			this.Flag = flag;
			this.HeadDir = headDir;
		}

		/// <summary>
		/// The owner variant defaults Seb to 55, where the character variant uses -1.
		/// </summary>
		public PaintChara(Owner owner, int seb = 55, int frame = -1, int flag = 0, int headDir = -1) {
			this.Owner = owner;
			this.Chara = null;
			this.Seb = seb;
			this.Frame = frame;
			this.Flag = flag;
			this.HeadDir = headDir;
		}

		public static PaintChara New() {
			return new PaintChara((Character)null, -1, -1, 0, -1);
		}

		public bool IsEmpty() {
			return this.Chara == null && this.Owner == null;
		}
	}
}
namespace game.ui {
/**

 * ショップ

 */
	public class ShopPanel {
		/// <summary>
		/// Milliseconds the slide in or out takes; openTime_ moves between 0 and this value.
		/// </summary>
		private const long OPEN_TIME = 100L;

		/// <summary>
		/// Milliseconds a page swap lasts before page_ advances.
		/// </summary>
		private const long CHANGE_TIME = 500L;

		/// <summary>
		/// Menu box size in pixels, used for row spacing in Draw and for each touch region in
		/// DrawMenu.
		/// </summary>
		private const int BOX_W = 68;

		private const int BOX_H = 44;

		/// <summary>
		/// Target state; Draw moves openTime_ toward it gradually rather than jumping.
		/// </summary>
		private bool open_;

		/// <summary>
		/// True while a page swap animates; when it ends, page_ becomes (page_ + 1) modulo the page
		/// count.
		/// </summary>
		private bool change_;

		private int page_;

		/// <summary>
		/// Wall-clock time of the last timer update; Open, Close and Change reset it so the next
		/// Draw does not count the idle gap.
		/// </summary>
		private long lastTime_;

		/// <summary>
		/// Slide progress from 0, where a closed panel is drawn collapsed, to OPEN_TIME, fully
		/// shown.
		/// </summary>
		private long openTime_;

		private long changeTime_;

		/// <summary>
		/// Pages of menu entries built by Open; page 0 depends on feature flags and page 1 is
		/// fixed. It is null until Open runs.
		/// </summary>
		private Menu[][] menus_;

		/// <summary>
		/// Entry count of the longest page, which sizes the panel so both pages fit; it is forced
		/// to 5 while collapsed.
		/// </summary>
		private int MENU_MAX;

		/// <summary>
		/// Blocks menu selection by the touch that opened the panel until Draw sees no touch at
		/// all.
		/// </summary>
		private bool keyguard_;

		/// <summary>
		/// Advanced once per Draw and used for blinking, bobbing and pulsing.
		/// </summary>
		private int frame_;

		public ShopPanel() {
		}

		/// <summary>
		/// 表示します。
		/// </summary>
		/// <param name="g"></param>
		public void Draw(Graphics g) {
			AppData app = AppData.GetInstance();
			GameView view = GameView.GetInstance();
			this.frame_++;
			// Releasing every touch ends the keyguard set in OnTouchEvent.
			if (!view.IsTouch()) {
				this.keyguard_ = false;
			}
			// Elapsed time is clamped at 0 so a backward clock step cannot reverse the animation.
			long time = JSystem.CurrentTimeMillis() - this.lastTime_;
			if (time < 0L) {
				time = 0L;
			}
			if (this.open_) {
				this.openTime_ = AppData.ClampMax(this.openTime_ + time, OPEN_TIME);
			}
			else {
				this.openTime_ = AppData.ClampMin(this.openTime_ - time, 0L);
			}
			// The swap runs from changeTime_ 0 to CHANGE_TIME; with two pages, page_ alternates
			// between 0 and 1.
			if (this.change_) {
				this.changeTime_ += time;
				if (this.changeTime_ >= CHANGE_TIME) {
					this.change_ = false;
					this.page_ = (this.page_ + 1) % this.menus_.Length;
				}
			}
			this.lastTime_ = JSystem.CurrentTimeMillis();
			//表示直後は見た目を変えたくないので
			bool isBeforeOpen = (!this.open_ && !(this.openTime_ > 0L));
			try {
				view.BeginWindow(g);
				GameForm frmGame = app.frmGame_;
				int w = app.resGame_.seb[77].GetBoundingRect(0)[2];
				int h = app.resGame_.seb[77].GetBoundingRect(0)[3];
				// Easing from w down to 0 over OPEN_TIME moves the left edge x - w from the game's
				// right border to one panel width inside it.
				int x = view.GetGameWidth() + (int)Graph.Easing(w, 0L, OPEN_TIME, this.openTime_, 80);
				int y = GameForm.VIEW_Y + 5;
				int y2 = view.GetGameHeight() - 36 - 5;
				// While collapsed, the height is computed for 5 entries, so the tab's place does
				// not depend on the menus.
				if (isBeforeOpen) {
					this.MENU_MAX = 5;
				}
				float s;
				int y3;
				int h2;
				int ui, up;
				s = ((y2 - y - 10 - this.MENU_MAX * ShopPanel.BOX_H) / (this.MENU_MAX + 1));
				// Panel height is the boxes, a 1-pixel gap around each, and 10 pixels of padding;
				// 5 entries give 220 + 6 + 10 = 236. It is centered between the limits, then
				// pushed up above the 36-pixel bottom bar and down so its top is not above 0.
				y3 = this.MENU_MAX * ShopPanel.BOX_H + (1 * (this.MENU_MAX + 1)) + 10;
				y = y + (y2 - y) / 2 - y3 / 2;
				y2 = y + y3;
				if (y2 > view.GetGameHeight() - 36) {
					y2 = view.GetGameHeight() - 36;
					y = y2 - y3;
				}
				if (y < 0) {
					y = 0;
					y2 = y + y3;
				}
				// The menu rows below use a 1-pixel gap, matching the 1 per entry counted in y3.
				s = 1f;
				// GL rendering begins only for the full panel. The finally block ends it under the
				// same isBeforeOpen test, which does not change inside the try.
				if (!isBeforeOpen)
					g.BeginGLRender(true);
				if (!isBeforeOpen) {
					app.resGame_.DrawSeb(g, (float)(x - w), (float)y, 77, 0);
					app.resGame_.DrawSeb(g, (float)(x - w), (float)(y2 - h), 77, 2);
				}
				// Tab position inside the body is half the body height less 20, rounded down to a
				// multiple of the tile height h so a tile boundary lands on it; a 200-pixel body
				// with h = 20 gives 80.
				h2 = (y2 - y - h * 2) / 2 - 20;
				h2 = h2 / h * h;
				ui = 0;
				up = 0;
				//空白
				for (up = 0; up < (y2 - y - h * 2); ) {
					// Walks the body from top to bottom. The tab sprite goes at the first step
					// whose start reaches h2 after starting below it, so it is drawn once, and
					// never when h2 is 0 or less. Every other step covers at most h pixels of body
					// tile, drawn only when not collapsed.
					if (ui < h2 && h2 <= up) {
						bool b = false;
						// Asks the menus in a fixed order and stops at the first one reporting new
						// stock; menus whose flag is off are not asked.
						if (!b) {
							this.GetShopItems(Menu.Treasure, out b);
						}
						if (!b && app.Check(512)) {
							this.GetShopItems(Menu.Item, out b);
						}
						if (!b && app.Check(256)) {
							this.GetShopItems(Menu.Car, out b);
						}
						if (!b && app.Check(1024)) {
							this.GetShopItems(Menu.Lottery, out b);
						}
						// A collapsed tab with new stock pulses its blend over a 20-frame cycle.
						if (b && isBeforeOpen) {
							g.PushBlendMode(1, 255, 255, 255, Util.Easing2(0, 128, 20, this.frame_ % 20, 0));
						}
						int[] sp = app.resGame_.seb[77].GetSprite(0x03, 0x00);
						int dx = x - w + sp[0x06];
						int dy = y + h + up + sp[0x07];
						g.DrawImage(app.resGame_.img[sp[0x01]], dx, dy, sp[0x02], sp[0x03], sp[0x04], sp[0x05]);
						ui = up;
						up += sp[0x05];
						if (b && isBeforeOpen) {
							g.PopBlendMode();
						}
						// Any visible touch guide of kind 1 puts a blinking pointer on the
						// collapsed tab.
						if (isBeforeOpen) {
							for (int i = 0; i < 25; i++) {
								if (app.IsTouchGuideVisible(i) && AppData.TOUCHGUIDE_PARAMS[i][0] == 1) {
									app.resCom_.DrawSeb(g, dx + 10 + this.frame_ / 10 % 2, dy + sp[0x05] / 2, 113, 1);
									break;
								}
							}
							if (b) {
								app.DrawNew(g, dx - 7, dy - this.frame_ / 10 % 2, 0, 1f);
							}
						}
						// The tab is touchable only while collapsed; OnTouchEvent opens the panel
						// on region 42.
						if (isBeforeOpen) {
							GameView.AddTouch(g, 42, dx, dy, sp[0x04], sp[0x05]);
						}
					}
					else {
						int len = AppData.ClampMax(h, y2 - y - h * 2 - up);
						int[] sp = app.resGame_.seb[77].GetSprite(0x01, 0x00);
						if (!isBeforeOpen)
							g.DrawImage(app.resGame_.img[sp[0x01]], x - w + sp[0x06], y + h + up + sp[0x07], sp[0x02], sp[0x03], sp[0x04], len);
						ui = up;
						up += AppData.ClampMax(h, y2 - y - h * 2 - up);
					}
				}
				// A collapsed panel shows nothing more. The finally block still closes the window,
				// and GL rendering is not ended because it was not begun.
				if (isBeforeOpen) {
					return;
				}
				// Region 36 covers the whole open panel.
				if (this.open_)
					GameView.AddTouch(g, 36, x - w, y, w, y2 - y);
				Menu back = Menu.Back;
				float bx = 0f;
				float by = 0f;
				bool bb = false;
				// Outside a swap, only the current page is drawn. During a swap, i = 0 is the
				// outgoing page and i = 1 the next one.
				for (int i = 0; i < this.menus_.Length; i++) {
					if (!this.change_ && i != 0) {
						continue;
					}
					for (int j = (this.page_ + i) % this.menus_.Length, c = 0; c < this.menus_[j].Length; c++) {
						Menu menu = this.menus_[j][c];
						bool isTouch = view.CheckTouch(35, (int)menu);
						// Centers the box on the panel (half of BOX_W is 34) with a 3-pixel shift;
						// rows are BOX_H plus the gap apart, starting 6 pixels below the top.
						float menuX = x - w / 2 - 34 + 3;
						float menuY = y + 5 + s + (ShopPanel.BOX_H + s) * c;
						if (this.change_) {
							if (i == 0) {
								// Outgoing entries slide 78 pixels right over 150 ms, each
								// starting 30 ms after the one above.
								menuX += (float)Graph.Easing(0L, 78L, 150L, this.changeTime_ - c * 150L / 5L, -50);
							}
							else {
								// Incoming entries slide from 78 back to 0. With MENU_MAX 5 the
								// top entry starts at 230 ms and the bottom one at 350 ms, ending
								// at 500 ms when page_ advances.
								menuX += (float)Graph.Easing(78L, 0L, 150L, this.changeTime_ - 200L - 150L + (this.MENU_MAX - c - 1) * 150L / 5L, 50);
							}
						}
						// The touched entry is held back and drawn last, enlarged, so it sits
						// above its neighbours; if several report a touch, the last one wins.
						if (isTouch) {
							back = menu;
							bx = menuX;
							by = menuY;
							bb = true;
						}
						else {
							this.DrawMenu(g, menuX, menuY, menu);
							if (!isBeforeOpen) {
								for (int i1 = 0; i1 < 25; i1++) {
									if (app.IsTouchGuideVisible(i1) && AppData.TOUCHGUIDE_PARAMS[i1][0] == 1 && AppData.TOUCHGUIDE_PARAMS[i1][1] == (int)menu) {
										app.resCom_.DrawSeb(g, menuX + 10 + this.frame_ / 10 % 2, menuY + 22, 113, 1);
										break;
									}
								}
							}
						}
					}
				}
				if (bb) {
					this.DrawMenu(g, bx, by, back, true);
				}
			}
			finally {
				view.EndWindow();
				if (!isBeforeOpen) {
					g.EndGLRender(false);
				}
			}
		}

		/// <summary>
		/// メニューの描画を行います。
		/// </summary>
		/// <param name="g">描画先のグラフィック</param>
		/// <param name="x">X座標</param>
		/// <param name="y">Y座標</param>
		/// <param name="menu">メニュー</param>
		private void DrawMenu(Graphics g, float x, float y, Menu menu, bool isSelect = false) {
			// Entries with no shop items are drawn with blend mode 3, lose the selection highlight
			// and get no touch region.
			AppData app = AppData.GetInstance();
			int w = app.resGame_.seb[77].GetBoundingRect()[2];
			int h = app.resGame_.seb[77].GetBoundingRect()[3];
			bool select = isSelect;
			bool isNew;
			bool isAvailable = this.GetShopItems(menu, out isNew) > 0;
			if (!isAvailable) {
				select = false;
			}
			// The 1.01 scale pushed here is popped at the end under the same flag, after the box
			// is repeated in an extra render pass.
			if (select) {
				g.PushMatrix(Matrix.ScaleTemporary(1.01f, 1.01f, (float)(w / 2), (float)(h / 2)));
			}
			if (!isAvailable) {
				g.PushBlendMode(3, 0);
			}
			app.resGame_.DrawSeb(g, x, y, 78, (int)menu);
			g.PushMatrix(Matrix.ScaleTemporary(0.5f, 0.5f, 0f, 0f));
			app.resGame_.DrawSeb(g, x + 5, y + 5, 79, (int)menu);
			g.PopMatrix();
			if (!isAvailable) {
				g.PopBlendMode();
			}
			// The NEW bubble bobs by one pixel every 10 frames.
			if (isNew) {
				int bx = (int)x + 53;
				int by = (int)y + 23 - this.frame_ / 10 % 2;
				app.DrawFukidashiWindow(g, bx, by, 12);
				app.DrawNew(g, bx - 13, by - 13, 0, 1f);
			}
			if (select) {
				g.PushBlendMode(1, 255, 255, 255, 255);
				g.PushRenderMode(1, 128, 128);
				app.resGame_.DrawSeb(g, x, y, 78, (int)menu);
				g.PopRenderMode();
				g.PopBlendMode();
				g.PopMatrix();
			}
			// Region 35 carries the menu value that OnTouchEvent hands to Decide; it is withheld
			// during a swap or while the keyguard is on.
			if (this.open_ && isAvailable && !this.change_ && !this.keyguard_) {
				GameView.AddTouch(g, 35, (int)x, (int)y, ShopPanel.BOX_W, ShopPanel.BOX_H, (int)menu);
			}
			if (this.open_ && !this.change_) {
				int tgmenu = app.GetTouchGuide(1, (int)menu);
				if (app.IsTouchGuideVisible(tgmenu) && app.touchGuide_[tgmenu][1] == (int)menu) {
					app.resCom_.DrawSeb(g, (float)x + 10 + this.frame_ / 10 % 2, (float)y + h / 2 + 2, 113, 1);
				}
			}
		}

		/// <summary>
		/// 開きます。
		/// </summary>
		/// <param name="skip"></param>
		public void Open(bool skip = false) {
			// Starts the slide in on page 0. Page 0 lists Car, Item and Lottery only when flags
			// 256, 512 and 1024 are set, Treasure always, and FreeMedal unless Config.PTW. Page 1
			// is always BraroLio, Tapjoy and Back. With skip, the slide is finished at once.
			this.open_ = true;
			this.page_ = 0;
			this.lastTime_ = JSystem.CurrentTimeMillis();
			AppData app = AppData.GetInstance();
			List<Menu> list = new List<Menu>();
			if (app.Check(256)) {
				list.Add(Menu.Car);
			}
			if (app.Check(512)) {
				list.Add(Menu.Item);
			}
			list.Add(Menu.Treasure);
			if (app.Check(1024)) {
				list.Add(Menu.Lottery);
			}
			if (!Config.PTW)
				list.Add(Menu.FreeMedal);
			this.menus_ = new Menu[][] {
				list.ToArray(),
				new [] { Menu.BraroLio, Menu.Tapjoy, Menu.Back }
			};
			if (skip) {
				this.openTime_ = OPEN_TIME;
			}
			// MENU_MAX is the longer page's length, so 5 entries against 3 gives 5.
			this.MENU_MAX = this.menus_[0].Length;
			if (this.menus_[1].Length > this.MENU_MAX) {
				this.MENU_MAX = this.menus_[1].Length;
			}
		}

		/// <summary>
		/// 閉じます。
		/// </summary>
		public void Close(bool skip = false) {
			// With skip, openTime_ drops to 0 and the next Draw shows the collapsed state at once;
			// otherwise the panel slides out.
			this.open_ = false;
			this.lastTime_ = JSystem.CurrentTimeMillis();
			if (skip) {
				this.openTime_ = 0L;
			}
		}

		/// <summary>
		/// 切り替えます。
		/// </summary>
		private void Change() {
			// openTime_ is set to full so the panel stays shown during the swap, and Draw ends the
			// swap after CHANGE_TIME.
			this.change_ = true;
			this.lastTime_ = JSystem.CurrentTimeMillis();
			this.openTime_ = OPEN_TIME;
			this.changeTime_ = 0L;
		}

		public bool IsOpen() {
			return this.open_;
		}

		/// <summary>
		/// タッチイベントを処理します。
		/// </summary>
		/// <param name="e">イベント情報</param>
		/// <returns>次のタッチイベントを処理する場合はtrue、それ以外はfalse</returns>
		public bool OnTouchEvent(TouchEvent e) {
			// When closed, only the tab (42) is handled. An event of type 0 opens the panel and
			// sets keyguard_ so the same touch cannot pick a menu.
			if (!this.open_) {
				if (e.component.id == 42) {
					if (e.type == 0) {
						this.Open();
						this.keyguard_ = true;
					}
					return false;
				}

				return true;
			}
			//メニュー
			if (e.component.id == 35) {
				// Menus act on event type 1, and only when the keyguard is off.
				if (e.type == 1 && !this.keyguard_) {
					this.Decide((Menu)e.component.value);
				}
				return false;
			}
			//キャンセル
			if (e.component.id == 37) {
				if (e.type == 0) {
					this.Close();
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// メニュー選択時
		/// </summary>
		/// <param name="menu">メニュー</param>
		private void Decide(Menu menu) {
			// Clears this menu's touch guide, then maps the menu to a sub form id, the install
			// form, the offerwall or a page swap. Only a created form is pushed, and then the
			// panel closes without sliding; Tapjoy and the swap entries leave it open. Friend is
			// handled although Open never lists it.
			AppData app = AppData.GetInstance();
			int tgmenu = app.GetTouchGuide(1, (int)menu);
			app.ClearTouchGuide(tgmenu);
			FormBase form = null;
			FormManager mgr = FormManager.GetInstance();
			if (menu == Menu.Car) {
				form = new SubForm(92);
			}
			if (menu == Menu.Item) {
				form = new SubForm(93);
			}
			if (menu == Menu.Treasure) {
				form = new SubForm(94);
			}
			if (menu == Menu.FreeMedal || menu == Menu.Back) {
				this.Change();
			}
			if (menu == Menu.Friend) {
				form = new SubForm(96);
			}

			if (menu == Menu.BraroLio) {
				form = new InstallForm(0);
			}
			if (menu == Menu.Tapjoy) {
				TapjoyForm.ShowOfferwall();
			}
			if (menu == Menu.Lottery) {
				form = new SubForm(97);
			}
			if (form != null) {
				mgr.Push(form);
				this.Close(true);
			}
		}

		/// <summary>
		/// ショップアイテムがあるか取得します。
		/// </summary>
		/// <param name="menu">メニュー</param>
		/// <param name="isNew">新入荷の場合はtrue、それ以外はfalse</param>
		/// <returns>アイテムの最大数</returns>
		public int GetShopItems(Menu menu, out bool isNew) {
			// Car and Item defer to AppData slots 0 and 1 when their flag is set; Treasure always
			// uses slot 2. Lottery returns 1 and is new when any shown limited lot is marked new.
			// A disabled Car, Item or Lottery gives 0 and not new; every other menu gives 1, so it
			// always counts as available.
			AppData app = AppData.GetInstance();
			bool isAvailable = true;
			if (menu == Menu.Car) {
				if (app.Check(256)) {
					return app.GetShopItems(0, out isNew);
				}
				else {
					isAvailable = false;
				}
			}
			if (menu == Menu.Item) {
				if (app.Check(512)) {
					return app.GetShopItems(1, out isNew);
				}
				else {
					isAvailable = false;
				}
			}
			if (menu == Menu.Lottery) {
				if (app.Check(1024)) {
					isNew = false;
					for (int i = 0; i < app.limitedLotData_.Length; i++) {
						if (app.limitedLotData_[i] != null && app.limitedLotData_[i].shown_ == true && app.limitedLotData_[i].new_) {
							isNew = true;
						}
					}
					return 1;
				}
				else {
					isAvailable = false;
				}
			}
			if (menu == Menu.Treasure) {
				return app.GetShopItems(2, out isNew);
			}
			isNew = false;
			if (!isAvailable) {
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// メニュー
		/// </summary>
		public enum Menu : int {
			/// <summary>
			/// The integer values serve as frames of sprites 78 and 79, as the touch-region value
			/// and for touch-guide lookup, so reordering shifts all of these.
			/// </summary>
			Car,
			Item,
			Treasure,
			FreeMedal,
			Lottery,
			Friend,
			BraroLio,
			Tapjoy,
			Back
		}
	}
}
