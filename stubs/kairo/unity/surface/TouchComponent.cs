// Stand-in for the maker's framework: one touch area registered while drawing (id, value, rectangle, option).
namespace kairo.unity.surface
{
	public class TouchComponent
	{
		public int id;
		public int value;
		public int x, y, width, height;
		public TouchOption option;
		public int paintX, paintY;
		/** A whole-screen area: every other area wins against it. */
		public bool background;
		/** The form that was being drawn when the area was registered. */
		public object owner;

		public TouchComponent(int id, int x, int y, int width, int height, int value, TouchOption option)
		{
			this.id = id; this.x = x; this.y = y; this.width = width; this.height = height; this.value = value;
			this.option = option ?? TouchOption.Create();
		}

		/** Where the area's owner painted it (for effects). */
		public void SetPaint(int x, int y) { paintX = x; paintY = y; }

		/** Whether the point hits the area, margins included. */
		public bool Contains(int px, int py)
		{
			int[] m = option.margins;
			return px >= x - m[0] && px < x + width + m[1] && py >= y - m[2] && py < y + height + m[3];
		}

		public int Type() { return (int)(value & 0xffff0000L); }
		public int Index() { return value & 0xffff; }
	}
}
