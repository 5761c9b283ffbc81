// Stand-in for the maker's framework: a touchable button (a rectangle with a label).
namespace kairo.unity.ui
{
	public class Button
	{
		public int x, y, width, height;
		public string label;

		public Button() { }
		public Button(string label, int x, int y, int width, int height)
		{
			this.label = label; this.x = x; this.y = y; this.width = width; this.height = height;
		}

		public bool Contains(int px, int py) { return px >= x && py >= y && px < x + width && py < y + height; }
	}
}
