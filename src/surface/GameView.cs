/*
 * The game's view: the touch areas. Forms register areas while drawing (AddTouch); the areas of the last drawn
 * frame are matched against the host's tap at the start of the next frame (ProcessInput; on the soft-key bar under
 * the game screen only the soft keys are matched). A touch sends Down to
 * the top form (and sets the area's value through SetTouchValue), its release sends Up, Click and Cancel (or
 * Leave when released elsewhere) and then clicks the area's keys: its option keys; LEFT/RIGHT for the arrows
 * (ids 24/25); ENTER for button areas
 * (ids 2, 4, 5, 8, 9, 38 the lottery's cut, or a button/command flag); for other areas with a value, ENTER when the area was
 * already marked by the previous tap (a first tap marks, a second one decides).
 */
using System.Collections.Generic;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace surface
{
	public class GameView : SurfaceBase
	{
		public enum Touchs { TYPE_2 = 2, TYPE_3 = 3, TYPE_4 = 4, TYPE_5 = 5, TYPE_8 = 8, TYPE_9 = 9, TYPE_11 = 11 }

		private static readonly int[] DECIDE_IDS = { 2, 4, 5, 8, 9, 38 };
		private static GameView instance_;

		public bool registTouch = true;
		public int lastTouchX = -1, lastTouchY = -1;

		private List<TouchComponent> areas_ = new List<TouchComponent>();
		private List<TouchComponent> prevAreas_ = new List<TouchComponent>();
		private readonly List<TouchEffect> effects_ = new List<TouchEffect>();
		private readonly List<int[]> delayPaint_ = new List<int[]>();
		private TouchComponent pressed_;
		private TouchComponent marker_;
		private FormBase markerForm_;
		private int firstTouchId_ = int.MinValue;
		private bool touching_;
		private bool windowMode_;

		public GameView()
		{
			instance_ = this;
			SurfaceManagerBase.CurrentSurface = this;
		}

		public static GameView GetInstance()
		{
			return instance_ ?? (instance_ = new GameView());
		}

		public float GetScaleRatio()
		{
			return 1f;
		}

		public int GetSideSoftWidth()
		{
			return 0;
		}

		public int GetWidth()
		{
			return GetGameWidth();
		}

		public int GetHeight()
		{
			return GetGameHeight();
		}

		#region registering areas
		/** Registers a touch area at (x, y, w, h) of g's local coordinates for this frame. */
		public static void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value = 0, TouchOption option = null)
		{
			GameView v = GetInstance();
			float x1 = x, y1 = y, x2 = x + w, y2 = y + h;
			if (g != null)
			{
				g.ToScreen(ref x1, ref y1);
				g.ToScreen(ref x2, ref y2);
			}
			int sx = (int)System.Math.Round(System.Math.Min(x1, x2)), sy = (int)System.Math.Round(System.Math.Min(y1, y2));
			v.Register(new TouchComponent(id, sx, sy, (int)System.Math.Round(System.Math.Abs(x2 - x1)),
				(int)System.Math.Round(System.Math.Abs(y2 - y1)), value, option), false);
		}

		/** An area over a sprite frame drawn at (x, y). */
		public static void AddTouch(Graphics g, int id, float x, float y, Seb seb, int frame, int value, TouchOption option = null)
		{
			int[] r = seb == null ? new int[4] : (int[])seb.GetBoundingRect(frame);
			AddTouch(g, id, (int)x + r[0], (int)y + r[1], r[2], r[3], value, option);
		}

		public static void AddTouch(Graphics g, Touchs id, int x, int y, int w, int h, int value = 0, TouchOption option = null)
		{
			AddTouch(g, (int)id, x, y, w, h, value, option);
		}

		/** An area over the whole screen; it loses against every other area. */
		public static void AddTouch(int id, int value = 0, TouchOption option = null)
		{
			GameView v = GetInstance();
			v.Register(new TouchComponent(id, 0, 0, v.GetGameWidth(), v.GetGameHeight(), value, option), true);
		}

		public static void AddTouch(int id, TouchOption option)
		{
			AddTouch(id, 0, option);
		}

		public static void AddTouch(Touchs id, int value = 0, TouchOption option = null)
		{
			AddTouch((int)id, value, option);
		}

		/** An area in screen coordinates; returns it. */
		public TouchComponent AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option = null)
		{
			TouchComponent c = new TouchComponent(id, x, y, w, h, value, option);
			Register(c, false);
			return c;
		}

		private void Register(TouchComponent c, bool background)
		{
			if (!registTouch)
			{
				return;
			}
			// フラグ2は一緒に描く他の領域の後ろにある領域(ポップアップの背景の帯)
			c.background = background || c.option.Check(2);
			c.owner = form.FormManager.GetInstance().GetCurrentForm();
			areas_.Add(c);
			HostBridge.touches_.Add("[touch " + c.id + " " + c.value + "] " + c.x + "," + c.y + " " + c.width + "*" + c.height);
		}

		public void SetTouchRegistEnable(bool enable)
		{
			registTouch = enable;
		}

		/** Clears the mark of the last tapped area (the next tap on it only marks again). */
		public static void ClearMarker()
		{
			GetInstance().marker_ = null;
		}

		/** Marks the area (as a tap would). */
		public void Set(int value, TouchComponent component)
		{
			marker_ = component;
			markerForm_ = TopForm();
		}

		public void BeginWindow(Graphics g)
		{
			windowMode_ = true;
		}

		public void EndWindow()
		{
			windowMode_ = false;
		}

		public bool IsWindowMode()
		{
			return windowMode_;
		}

		/** Things to paint after the forms (highlights); kept for one frame. */
		public void AddDelayPaintBuffer(Graphics g, int[] param)
		{
			delayPaint_.Add(param);
		}

		#endregion

		#region touch state
		/** Whether the area id (with that value) is being pressed. */
		public bool CheckTouch(int id)
		{
			return touching_ && pressed_ != null && pressed_.id == id;
		}

		public bool CheckTouch(int id, int value)
		{
			return CheckTouch(id) && pressed_.value == value;
		}

		/** Whether a touch began on the area id in this frame. */
		public bool CheckFirstTouch(int id)
		{
			return firstTouchId_ == id;
		}

		public bool IsTouch()
		{
			return touching_;
		}

		public TouchEffect AddEffect(int type, int x, int y, int life, object arg)
		{
			TouchEffect e = new TouchEffect(type, x != 0 ? x : lastTouchX, y != 0 ? y : lastTouchY, life, arg);
			effects_.Add(e);
			return e;
		}
		#endregion

		#region frame

		private static FormBase TopForm()
		{
			return form.FormManager.GetInstance().GetTopForm();
		}

		private TouchComponent Hit(int x, int y)
		{
			// 最前面のフォームの領域が先: その下のフォームの領域は隠れる
			FormBase top = TopForm();
			// ソフトキーの帯 (ゲーム画面の下) はソフトキーだけ: はみ出した領域は取らない
			bool bar = y >= GetGameHeight();
			for (int pass = 0; pass < 4; pass++)
			{
				for (int i = prevAreas_.Count - 1; i >= 0; i--)
				{
					TouchComponent c = prevAreas_[i];
					if (bar != (c.id >= Canvas.SOFT_KEY_ID && c.id < Canvas.SOFT_KEY_ID + 4))
					{
						continue;
					}
					if ((c.owner == top) == (pass < 2) && c.background == (pass % 2 == 1) && c.Contains(x, y))
					{
						return c;
					}
				}
			}
			return null;
		}

		private static void Send(TouchEvent.Type type, TouchComponent c, int x, int y, int dx = 0, int dy = 0)
		{
			if (c != null)
			{
				form.FormManager.GetInstance().OnTouchEvent(new TouchEvent(type, c, x, y, dx, dy));
			}
		}

		private static void SetValue(FormBase form, int value, int index)
		{
			int type = (int)(value & 0xffff0000L);
			if (form != null && type != 0)
			{
				form.SetTouchValue(type, index);
			}
		}

		/** Start of a frame: reads the keys, then the host's touch against the areas of the last frame. */
		public void ProcessInput()
		{
			Canvas.GetInstance().UpdateKeys();
			firstTouchId_ = int.MinValue;
			for (int i = effects_.Count - 1; i >= 0; i--)
			{
				if (!effects_[i].Update())
				{
					effects_.RemoveAt(i);
				}
			}
			if (markerForm_ != null && markerForm_ != TopForm())
			{
				marker_ = null;
				markerForm_ = null;
			}
			int x = HostBridge.touchX_, y = HostBridge.touchY_;
			if (HostBridge.touchDown_ && !touching_)
			{
				touching_ = true;
				lastTouchX = x;
				lastTouchY = y;
				pressed_ = Hit(x, y);
				if (pressed_ != null)
				{
					firstTouchId_ = pressed_.id;
					FormBase form = TopForm();
					int step = pressed_.option.DragStep(x, y);
					SetValue(form, pressed_.value, step >= 0 ? step : pressed_.Index());
					foreach (int ev in pressed_.option.extendValues)
					{
						if ((ev & 0xffff0000) != TouchOption.EXTEND_KEY)
						{
							SetValue(form, ev, ev & 0xffff);
						}
					}
					Send(TouchEvent.Type.Down, pressed_, x, y);
				}
			}
			if (HostBridge.touchUp_ && touching_)
			{
				touching_ = false;
				TouchComponent c = pressed_;
				pressed_ = null;
				if (c != null)
				{
					if (Same(Hit(x, y), c))
					{
						Release(c, x, y);
					}
					else
					{
						Send(TouchEvent.Type.Leave, c, x, y, x - lastTouchX, y - lastTouchY);
					}
					Send(TouchEvent.Type.Cancel, c, x, y, x - lastTouchX, y - lastTouchY);
				}
			}
		}

		/** The same area of another frame. */
		private static bool Same(TouchComponent a, TouchComponent b)
		{
			return a != null && b != null && a.id == b.id && a.value == b.value;
		}

		private void Release(TouchComponent c, int x, int y)
		{
			bool marked = Same(marker_, c);
			Send(TouchEvent.Type.Up, c, x, y);
			Send(TouchEvent.Type.Click, c, x, y);
			Canvas canvas = Canvas.GetInstance();
			int keys = c.option.TapKeys();
			if (keys != 0)
			{
				canvas.KeyClick(keys);
				return;
			}
			if (c.option.drag || c.option.dragRange != null)
			{
				return;
			}
			// 矢印 (24 左, 25 右) はキーの左右
			if (c.id == 24 || c.id == 25)
			{
				canvas.KeyClick(c.id == 24 ? Canvas.KEY_AROW_LEFT : Canvas.KEY_AROW_RIGHT);
				return;
			}
			// 値のない全画面の領域 (ボタン一つのダイアログ) も決定
			if (System.Array.IndexOf(DECIDE_IDS, c.id) >= 0 || c.option.IsDecide() || c.background && c.Type() == 0)
			{
				canvas.KeyClick(Canvas.KEY_ENTER);
				marker_ = null;
				return;
			}
			if (c.Type() == 0)
			{
				return;
			}
			if (marked)
			{
				canvas.KeyClick(Canvas.KEY_ENTER);
				marker_ = null;
			}
			else
			{
				Set(c.value, c);
			}
		}

		/** End of a frame: this frame's areas become the ones the next touch is matched against. */
		public void EndFrame()
		{
			prevAreas_ = areas_;
			areas_ = new List<TouchComponent>();
			delayPaint_.Clear();
			registTouch = true;
			windowMode_ = false;
		}
		#endregion
	}
}
