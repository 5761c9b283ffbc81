/* The front layer of the game screen: the fade to and from black (nothing is drawn by the stand-in renderer). */
namespace surface
{
	public class GameFront
	{
		public enum Fade { None = 0, In = 1, Out = 2 }

		private static GameFront instance_;
		private Fade fade_ = Fade.None;
		private int frames_, frame_;

		public static GameFront GetInstance()
		{
			return instance_ ?? (instance_ = new GameFront());
		}

		/** Fades in or out over frames frames. */
		public void SetFade(Fade fade, int frames)
		{
			fade_ = fade;
			frames_ = System.Math.Max(1, frames);
			frame_ = 0;
		}

		public void Update()
		{
			if (fade_ != Fade.None && frame_ < frames_)
			{
				frame_++;
			}
		}

		public void Draw(kairo.unity.ui.Graphics g)
		{
		}
	}
}
