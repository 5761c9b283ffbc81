/*
 * The game's main surface: owns the canvas, the view and the screen, and runs one frame: input (keys, then the
 * touch against the last frame's areas), the form manager (update, then draw), the toasts, the soft keys, end of frame.
 */
using kairo.unity.surface;
using kairo.unity.ui;

namespace game
{
	public class MainSurface : SurfaceBase
	{
		/** Index of the parade troupe in AppData.humans_ (Human.TYPE_CHINDON). */
		public const int HUMAN_TYPE_CHINDON = 4;

		public const int FPS = 30;
		private static MainSurface instance_;
		private long frames_;
		private readonly MyCanvas canvas_;
		private readonly surface.GameView view_;
		private readonly Graphics screen_;

		public MainSurface()
		{
			instance_ = this;
			canvas_ = new MyCanvas();
			view_ = surface.GameView.GetInstance();
			screen_ = new Graphics(GetGameWidth(), GetGameHeight() + Canvas.SOFT_BAR_H, true);
		}

		public static MainSurface GetInstance()
		{
			return instance_ ?? (instance_ = new MainSurface());
		}

		public Graphics GetGraphics()
		{
			return screen_;
		}

		/** Sends an application event (pause, stop...) to the forms. */
		public void PostEvent(kairo.unity.AppEventType type)
		{
			form.FormManager.GetInstance().ProcessEvent(new kairo.unity.AppEvent(type));
		}

		/** One frame of the game (JUST_SECOND goes to the forms every FPS frames). */
		public void Frame()
		{
			if (++frames_ % FPS == 0)
			{
				PostEvent(kairo.unity.AppEventType.JUST_SECOND);
			}
			view_.ProcessInput();
			screen_.Reset();
			form.FormManager.GetInstance().RunFrame(screen_);
			// トースト(Toast.Add)はフォームの上に出る
			ui.Toast.Draw(screen_);
			surface.GameFront.GetInstance().Update();
			screen_.Reset();
			DrawSoftLabels(screen_);
			view_.EndFrame();
		}

		/** The soft-key labels on a bar under the game screen; a tap clicks the soft key. */
		private void DrawSoftLabels(Graphics g)
		{
			for (int i = 0; i < 4; i++)
			{
				string label = canvas_.GetSoftLabel(i);
				if (string.IsNullOrEmpty(label))
				{
					continue;
				}
				int[] r = canvas_.GetSoftLabelRect(i, GetGameWidth(), GetGameHeight() + Canvas.SOFT_BAR_H);
				g.DrawString(label, r[0] + r[2] / 2, r[1] + 4, Graphics.HCENTER);
				surface.GameView.AddTouch(g, Canvas.SOFT_KEY_ID + i, r[0], r[1], r[2], r[3], 0,
					TouchOption.Create(TouchOption.TYPE_COMMAND).Keys(Canvas.SOFT_KEYS[i]));
			}
		}
	}
}
