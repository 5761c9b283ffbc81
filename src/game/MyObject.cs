using kairo.unity.ui;

namespace game
{
	// A small animated thing of a screen effect (MyObjectManager keeps them): position, height,
	// sprite sheet and frame, a counter and a state; an animated one (wait >= 0) steps one frame
	// every wait + 1 updates and is killed after its last frame.
	public class MyObject
	{
		public int type;
		public int id;
		public float x;
		public float y;
		public float h;
		public int layer;
		public int depthOffset;
		public long depth;
		public Seb seb;
		public int frame;
		public int wait = -1;
		public int count;
		public int state;
		public float angle;
		public bool kill;
		public DataPack data;

		public void Update()
		{
			count++;
			if (seb == null || wait < 0 || count <= 0 || count % (wait + 1) != 0) return;
			if (++frame >= seb.GetMaxFrame()) kill = true;
		}
	}
}
