namespace game.map
{
	/// <summary>The result of a route search over the factory grid: one node per cell.</summary>
	public class RouteMap
	{
		public int NROUTE_DFS = 0;
		public int NROUTE_DIJKSTRA = 1;
		public RouteNode[][] Route;

		public RouteMap(int w, int h)
		{
			Route = new RouteNode[h][];
			for (int y = 0; y < h; y++) {
				Route[y] = new RouteNode[w];
				for (int x = 0; x < w; x++)
				{
					Route[y][x] = new RouteNode(x, y);
				}
			}
		}
	}
}
