// 閉じるボタン付きの文章ウィンドウ、サービス画面(ランキング, フレンド, インストール特典)の基底
using System.Collections.Generic;
using form;
using kairo.unity.surface;
using kairo.unity.ui;

namespace system.form
{
	public class InfoForm : MyFormBase
	{
		protected string title_ = string.Empty;
		protected readonly List<string> lines_ = new List<string>();
		protected string button_;

		public override bool Init()
		{
			button_ = LT("閉じる");
			SetSoftLabel(null, LT("戻る"));
			return true;
		}

		/** Closes on enter (the button) or the back soft key; OnClose runs first. */
		public override bool Update()
		{
			if (!Active())
			{
				return true;
			}
			// Enter closes, whether from the key or from the button's touch area, and so does soft
			// label 3.
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || apdat_.IsPushSoftLabel(3))
			{
				// OnClose runs before Pop, so a subclass's work happens before the form closes.
				OnClose();
				return Pop();
			}
			return true;
		}

		protected virtual void OnClose()
		{
		}

		public override void Draw(Graphics g)
		{
			// The height is 60 plus 16 per line: three lines give 108.
			int h = 60 + lines_.Count * 16;
			int[] r = DrawWindow(g, 214, h, title_, 10, 8, 24, 4);
			g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			for (int i = 0; i < lines_.Count; i++)
			{
				// Lines are 16 px apart, starting 4 below r[6].
				g.DrawString(lines_[i], r[9], r[6] + 4 + i * 16, 0);
			}
			int[] b = DrawCommand(g, button_, (r[3] + r[1]) / 2, GetBoxFooterY(r[8]), 2, true, 10, true);
			// Touching the button sends KEY_ENTER, which Update treats the same as the key.
			surface.GameView.AddTouch(g, 9010, b[0], b[1], b[2], b[3], 0, TouchOption.Create(4).Keys(Canvas.KEY_ENTER));
		}
	}
}
