using kairo.unity.ui;

namespace form
{
	/// <summary>
	/// Debug screen (debug builds only): shows the frame counter and lets the off-screen mode of
	/// the factory/race views be switched (left/right), closed with back or enter.
	/// </summary>
	public class DebugForm : MyFormBase
	{
		public static int offscreenMode_;

		public override bool Update()
		{
			base.Update();
			if (!Active())
			{
				return true;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_AROW_LEFT))
			{
				offscreenMode_ = (offscreenMode_ + 2) % 3;
			}
			else if (canvas_.CheckKeyPulse(Canvas.KEY_AROW_RIGHT))
			{
				offscreenMode_ = (offscreenMode_ + 1) % 3;
			}
			else if (canvas_.CheckKeyPulse(4) || canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				apdat_.frmGame_.ResetOffscreen();
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			int[] r = DrawWindow(g, 200, 100, "DEBUG", 8, 8, 21, 4);
			g.DrawString("frame " + formMan_.loopCounter_, r[9], r[6], 0);
			g.DrawString("offscreen " + offscreenMode_, r[9], r[6] + 16, 0);
		}
	}
}
