namespace game
{
	/// <summary>An attention point flying from a spectator to a car during a race (animated by RaceForm).</summary>
	public class AttentionEffect
	{
		public static readonly int[] SIZE_SCALE = { 100, 130, 160, 200 };

		public float X, Y, H;
		public float Vx, Vy, Vh;
		public float X1, Y1, X2, Y2, X3, Y3;
		public int Frame;
		public int Mode;
		public int Points;
		public int Size;
		public int BFrame, BLength;
		public Human Car;

		public AttentionEffect(float x, float y, float h, float vx, float vy, float vh)
		{
			X = x;
			Y = y;
			H = h;
			Vx = vx;
			Vy = vy;
			Vh = vh;
		}
	}
}
