// Stand-in for the maker's framework: a touch event on a touch area (component); dx, dy are the move since the down.
namespace kairo.unity.surface
{
	public class TouchEvent
	{
		public enum Type { Down = 0, Up = 1, Enter = 4, Click = 5, Leave = 6, Drag = 7, MultPinchScale = 8, Cancel = 10, Move = 13 }

		public int type;
		public TouchComponent component;
		public int x, y, dx, dy;
		public int pinch;

		public TouchEvent(Type type, TouchComponent component, int x, int y, int dx = 0, int dy = 0)
		{
			this.type = (int)type;
			this.component = component;
			this.x = x; this.y = y; this.dx = dx; this.dy = dy;
		}
	}
}
