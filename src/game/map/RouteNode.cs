namespace game.map
{
	/// <summary>A cell of a route search: bit 1 of flag_ = reached; fromX_/fromY_ = the previous cell (-1 at the origin).</summary>
	public class RouteNode
	{
		public int x_, y_;
		public int cost_ = int.MaxValue;
		public int flag_;
		public int fromX_ = -1, fromY_ = -1;

		public RouteNode(int x, int y)
		{
			x_ = x;
			y_ = y;
		}
	}
}
