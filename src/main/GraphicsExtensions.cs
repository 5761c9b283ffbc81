using kairo.unity.ui;

namespace main
{
	/// <summary>Draws the name of a data pack (or of anything with a name) as a string.</summary>
	public static class GraphicsExtensions
	{
		public static void DrawString(this Graphics g, object item, float x, float y, int anchor = 0)
		{
			if (item == null)
			{
				return;
			}
			string text = item is game.DataPack pack ? pack.GetName() : item is IName named ? named.GetName() : item.ToString();
			g.DrawString(text, x, y, anchor);
		}
	}
}
