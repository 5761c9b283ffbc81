// Stand-in for the maker's framework: the options of a touch area: flags, keys clicked by a tap, margins,
// arguments, extra values set with the area's own, and the slider (drag) range.
using System.Collections.Generic;

namespace kairo.unity.surface
{
	public class TouchOption
	{
		/** A tap on an area with FLAG_BUTTON or FLAG_COMMAND clicks ENTER (or the option keys). */
		public const int FLAG_EVENTS = 4, FLAG_MARKER = 16, FLAG_BUTTON = 1024, FLAG_COMMAND = 2048;
		/** An extra value of this type clicks the key bit given by its low half (0x10010 clicks 1 << 16). */
		public const int EXTEND_KEY = 0x10000;
		public const int TYPE_COMMAND = 0x10000, TYPE_OTHER = 0x20000, OIP_COMMAND = 0x40000;

		public int flags;
		public int keys;
		public int[] margins = new int[4];
		public int[] args = new int[0];
		public List<int> extendValues = new List<int>();
		public bool drag;
		/** Slider: the area x, y, width, height on the screen and the number of steps. */
		public int[] dragRange;

		public static TouchOption Create() { return new TouchOption(); }
		public static TouchOption Create(int flags) { TouchOption o = new TouchOption(); o.flags = flags; return o; }
		public static TouchOption Create(int[] args) { TouchOption o = new TouchOption(); o.args = args ?? new int[0]; return o; }

		/** A drag area (camera or swipe). */
		public static TouchOption Drag(int h, int v) { TouchOption o = new TouchOption(); o.drag = true; return o; }

		/** A slider over the screen rectangle x, y, width, height with steps positions. */
		public static TouchOption Drag(int x, int y, int width, int height, int steps, int vertical)
		{
			TouchOption o = new TouchOption();
			o.drag = true;
			o.dragRange = new int[] { x, y, width, height, steps, vertical };
			return o;
		}

		public TouchOption Keys(int keys) { this.keys |= keys; return this; }
		public TouchOption Flag(int flags) { this.flags |= flags; return this; }
		public TouchOption Margin(int left, int right, int top, int bottom) { margins = new int[] { left, right, top, bottom }; return this; }
		public TouchOption Arg(params int[] args) { this.args = args ?? new int[0]; return this; }
		public TouchOption ExtendValues(long value) { extendValues.Add((int)value); return this; }

		public bool Check(int flag) { return (flags & flag) != 0; }

		public bool IsDecide() { return Check(FLAG_BUTTON | FLAG_COMMAND | TYPE_COMMAND); }

		/** The keys a tap clicks: the option keys and the key values among the extra values. */
		public int TapKeys()
		{
			int k = keys;
			foreach (int v in extendValues)
			{
				if ((v & 0xffff0000) == EXTEND_KEY && (v & 0xffff) < 32) k |= 1 << (v & 0xffff);
			}
			return k;
		}

		/** The slider step at screen point (px, py). */
		public int DragStep(int px, int py)
		{
			if (dragRange == null || dragRange[4] <= 0) return -1;
			bool vertical = dragRange[5] != 0;
			int len = System.Math.Max(1, vertical ? dragRange[3] : dragRange[2]);
			int pos = vertical ? py - dragRange[1] : px - dragRange[0];
			int step = pos * dragRange[4] / len;
			return System.Math.Max(0, System.Math.Min(dragRange[4] - 1, step));
		}
	}
}
