/* The ring shown where the screen was touched; arg_ is what it follows (a car, a building position...). */
namespace surface
{
	public class TouchEffect
	{
		public const int DEFAULT_LIFE = 20;

		public int type_;
		public int x_, y_;
		public int frame_;
		public int life_;
		public object arg_;

		public TouchEffect(int type, int x, int y, int life, object arg)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			life_ = life > 0 ? life : DEFAULT_LIFE;
			arg_ = arg;
		}

		/** Advances one frame; false when the effect is over. */
		public bool Update()
		{
			frame_++;
			return frame_ < life_;
		}
	}
}
