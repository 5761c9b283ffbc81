using System;
using System.Collections.Generic;
using main;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.surface;

namespace form
{
	/// <summary>
	/// Base of the game's forms (GameForm, RaceForm, SubForm): the shared services, the form-stack
	/// helpers, text helpers and the common window/command/scroll drawing.
	/// </summary>
	public class MyFormBase : FormBase
	{
		public const int OFFSET_X14 = 14;
		public const int TYPE_LEVELUP = 41;
		public const int TYPE_OWNER_SKILL = 143;
		public const int WINDOW_TITLE_H = 18;
		public const int COMMAND_H = 16;

		private AppData apdat__;
		private Canvas canvas__;
		private surface.GameView view__;
		private FormManager formMan__;

		public AppData apdat_ { get { return apdat__ ?? (apdat__ = AppData.GetInstance()); } set { apdat__ = value; } }
		public Canvas canvas_ { get { return canvas__ ?? (canvas__ = Canvas.GetInstance()); } set { canvas__ = value; } }
		public surface.GameView view_ { get { return view__ ?? (view__ = surface.GameView.GetInstance()); } set { view__ = value; } }
		public FormManager formMan_ { get { return formMan__ ?? (formMan__ = FormManager.GetInstance()); } set { formMan__ = value; } }
		public IApplication app_ { get { return IApplication.GetCurrentApp(); } }

		public SubForm dialog_;
		public game.ui.PopupPanel popupPanel_;
		public game.Store store_;
		public int loopCounter_;
		public int errFunc_ = -1;
		public bool resetOffscreen_ = true;
		public bool frameRateHigh_;
		public kairo.unity.ui.Image[][] imgCircuits_;

		// 工場とレース画面で共有するカメラ・カーソルのタッチ状態
		public int catchFrame_;
		public int pinchScaleValue_ = 100;
		public int cursorHideWait_;
		public int cursorPressCnt_;
		public bool touchBuildDrag_;
		public bool touchDragCamera_;

		public MyFormBase()
		{
		}

		public virtual bool CheckMainWindow()
		{
			return false;
		}

		/// <summary>A settings value (SubForm.GetConfigValue) before the framework's own.</summary>
		public override int GetTouchValue(int type, int index)
		{
			int value;
			if (SubForm.GetConfigValue(type, out value))
			{
				return value;
			}
			return base.GetTouchValue(type, index);
		}

		/// <summary>A direct value (Event.MASK_DIRECT) is the selection itself; a settings value is stored.</summary>
		public override void SetTouchValue(int type, int value)
		{
			if (type == KairoLibrary.Event.MASK_DIRECT)
			{
				SetTouchValue(0x0002 << 16, value);
				return;
			}
			if (!SubForm.SetConfigValue(type, value))
			{
				base.SetTouchValue(type, value);
			}
		}

		/// <summary>True when this form is the top of the form stack (it gets the input).</summary>
		public bool Active()
		{
			return formMan_.GetTopForm() == this;
		}

		#region form stack
		public bool Push(FormBase form)
		{
			if (form == null)
			{
				return true;
			}
			formMan_.Push(form);
			return true;
		}

		public bool Push(string text)
		{
			return Push(SubForm.MakeDialog(text));
		}

		public bool Push(string text, string buttons)
		{
			dialog_ = SubForm.MakeDialog(text, buttons);
			return Push(dialog_);
		}

		public bool Push(string text, string buttons, int defaultSelect)
		{
			dialog_ = SubForm.MakeDialog(text, buttons, defaultSelect);
			return Push(dialog_);
		}

		/// <summary>Removes this form from the stack wherever it is.</summary>
		public bool Pop()
		{
			formMan_.Pop(this);
			return true;
		}

		/// <summary>Closes this form, leaving result for the form that opened it.</summary>
		public bool Pop(int result)
		{
			SubForm sf = this as SubForm;
			if (sf != null)
			{
				sf.result_ = result;
			}
			return Pop();
		}

		/// <summary>Starts the form's worker thread (SubForm keeps its own thread state).</summary>
		public void ThreadStart(int thMode, object arg)
		{
			SubForm sf = this as SubForm;
			if (sf != null)
			{
				sf.ThreadStart(thMode, arg);
			}
			else if (this is GameForm)
			{
				((GameForm)this).ThreadStart(thMode);
			}
		}
		#endregion

		#region soft labels, frame rate, offscreen
		public void SetSoftLabel(string left, string right, string soft3 = null, string soft4 = null)
		{
			canvas_.SetSoftLabel(left, right, soft3, soft4);
		}

		public void SetFrameRate(bool high)
		{
			frameRateHigh_ = high;
		}

		public void ResetOffscreen()
		{
			resetOffscreen_ = true;
		}
		#endregion

		#region text helpers
		public static string LT(string text)
		{
			if (text == null)
			{
				return string.Empty;
			}
			return Language.TranslateText(text, true);
		}

		/// <summary>
		/// Translates text, then puts the arguments in place of "&lt;i&gt;" (or "{i}"). A string
		/// argument holding tabs gives several arguments, so LT("(&lt;0&gt;,&lt;1&gt;)", "3\t4") is "(3,4)".
		/// </summary>
		public static string LT(string text, params object[] args)
		{
			string s = LT(text);
			if (args == null || args.Length == 0)
			{
				return s;
			}
			// 空の文字列は引数をそのまま表示(LT("", count)で数値を描く)
			if (s.Length == 0 && args.Length == 1)
			{
				return args[0] == null ? string.Empty : args[0].ToString();
			}
			List<string> parts = new List<string>();
			foreach (object a in args)
			{
				if (a == null)
				{
					parts.Add(string.Empty);
				}
				else if (a is string)
				{
					parts.AddRange(((string)a).Split('\t'));
				}
				else
				{
					parts.Add(a.ToString());
				}
			}
			for (int i = 0; i < parts.Count; i++)
			{
				s = s.Replace("<" + i + ">", parts[i]).Replace("{" + i + "}", parts[i]);
			}
			return s;
		}

		public static bool Jp()
		{
			return Language.Japanese();
		}

		public static bool En()
		{
			return !Language.Japanese();
		}

		public static string Comma(long value)
		{
			return AppData.CommaSeparate(value);
		}

		public static string YEN(long value, string unit = null)
		{
			if (unit != null)
			{
				return Comma(value) + unit;
			}
			return LT("<0>円", Comma(value));
		}

		/// <summary>value as text, left-padded with pad to width characters (the sign stays in front).</summary>
		public static string Format(long value, int width, char pad = '0')
		{
			bool minus = value < 0;
			string s = (minus ? -value : value).ToString();
			if (s.Length < width)
			{
				s = new string(pad, width - s.Length) + s;
			}
			return minus ? "-" + s : s;
		}
		#endregion

		#region window drawing
		/// <summary>
		/// Draws a window w x h centred on the screen and returns its layout:
		/// [0] tab band top, [1] right x, [2] top y, [3] left x, [4] width, [5] height,
		/// [6] content top, [7] content right, [8] content bottom, [9] content left,
		/// [10] content width, [11] content height, [12] page, [13] pages.
		/// marginX is the content's side margin, top the gap from the title bar to the content
		/// (the part over 8 is a tab band), bottom the footer band kept for the commands.
		/// </summary>
		public int[] DrawWindow(Graphics g, int w, int h, string title, int marginX, int top, int bottom, int frameType,
			int page = -1, int pages = 0, int offsetX = 0, int offsetY = 0)
		{
			int sw = cfg.MyConfig.SCREEN_WIDTH;
			int sh = cfg.MyConfig.SCREEN_HEIGHT;
			int left = sw / 2 - w / 2 + offsetX;
			int topY = sh / 2 - h / 2 + offsetY;
			apdat_.DrawWindow(g, w, h, 0, title ?? string.Empty, offsetX, offsetY);
			int[] r = new int[14];
			r[0] = topY + WINDOW_TITLE_H;
			r[1] = left + w;
			r[2] = topY + h;
			r[3] = left;
			r[4] = w;
			r[5] = h;
			r[6] = topY + WINDOW_TITLE_H + Math.Max(0, top - 8);
			r[7] = left + w - marginX;
			r[8] = topY + h - bottom;
			r[9] = left + marginX;
			r[10] = r[7] - r[9];
			r[11] = r[8] - r[6];
			r[12] = page;
			r[13] = pages;
			if (page >= 0 && pages > 1)
			{
				int y = r[0] + 2;
				string p = (page + 1) + "/" + pages;
				g.DrawString("<", left + 6, y, 0);
				g.DrawString(p, left + w / 2, y, 2);
				g.DrawString(">", left + w - 12, y, 0);
				surface.GameView.AddTouch(g, 9001, left, r[0], w / 3, Math.Max(COMMAND_H, r[6] - r[0]), 0, TouchOption.Create(4).Keys(65536));
				surface.GameView.AddTouch(g, 9002, left + w - w / 3, r[0], w / 3, Math.Max(COMMAND_H, r[6] - r[0]), 0, TouchOption.Create(4).Keys(262144));
			}
			return r;
		}

		/// <summary>y of the header line drawn in the band above a content box whose top is y.</summary>
		public int GetBoxHeaderY(int y)
		{
			return y - 16;
		}

		/// <summary>y of the command line drawn in the footer band below a content box whose bottom is y.</summary>
		public int GetBoxFooterY(int y)
		{
			return y + 4;
		}

		/// <summary>
		/// Draws a command button labelled text at (x, y) with the anchor (2 = centred on x, 4 =
		/// right edge on x) and returns its rectangle {x, y, w, h}. padding widens the button on
		/// each side; color (when not -1) is the label's colour.
		/// </summary>
		public int[] DrawCommand(Graphics g, string text, int x, int y, int anchor, bool enable, int padding, bool focus, int color = -1)
		{
			text = text ?? string.Empty;
			int w = g.StringWidth(text) + padding * 2;
			return DrawCommand(g, text, x, y, w, anchor, enable, focus, color);
		}

		public int[] DrawCommand(Graphics g, string text, int x, int y, int anchor, bool enable, bool focus)
		{
			return DrawCommand(g, text, x, y, anchor, enable, 10, focus);
		}

		public int[] DrawCommand(Graphics g, string text, int x, int y, int w, int anchor, bool enable, bool focus, int color = -1)
		{
			text = text ?? string.Empty;
			int h = COMMAND_H;
			int left = x;
			if (anchor == 2)
			{
				left = x - w / 2;
			}
			else if (anchor == 4)
			{
				left = x - w;
			}
			g.SetColor(enable ? (focus ? Graphics.GetColorOfRGB(255, 200, 80) : Graphics.GetColorOfRGB(230, 230, 230)) : Graphics.GetColorOfRGB(150, 150, 150));
			g.FillRect(left, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(60, 60, 60));
			g.DrawRect(left, y, w - 1, h - 1);
			if (color != -1)
			{
				g.SetColor(color);
			}
			else
			{
				g.SetColor(enable ? Graphics.GetColorOfRGB(30, 30, 30) : Graphics.GetColorOfRGB(90, 90, 90));
			}
			if (text.Length > 0)
			{
				g.DrawString(text, left + w / 2, y + 2, 2);
			}
			return new int[] { left, y, w, h };
		}

		/// <summary>
		/// Makes the strip right of a window's content box (wnd from DrawWindow) the scroll bar
		/// for num lines of which showMax are visible: a touch that acts as the right key and
		/// carries {num, showMax, selectValueType}.
		/// </summary>
		public void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
		{
			if (wnd == null)
			{
				return;
			}
			surface.GameView.AddTouch(g, 4, wnd[7] + 2, wnd[6] + 1, 6, wnd[8] - wnd[6] - 2 + expand, game.MyCanvas.KEY_RT,
				TouchOption.Create(new int[] { num, showMax, selectValueType }));
		}
		#endregion
	}
}
