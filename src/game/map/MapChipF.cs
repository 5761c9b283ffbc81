using data;

namespace game.map
{
	/// <summary>A factory map chip: knows its building, its parent chip (the anchor of a multi-cell model) and its route costs.</summary>
	public class MapChipF : MapChip
	{
		public Building building_;
		public MapChipF parent_;
		public int buildFrame_;
		/// <summary>Cells people step around inside this chip (none by default).</summary>
		public bool[][] evadeMap_;
		/// <summary>[route type][step k of AppData.DIRECT1]: cost of stepping to that neighbour, -1 if closed (diagonals are closed).</summary>
		public int[][] neighborRouteCost_ = { new int[] { -1, -1, -1, -1 }, new int[] { -1, -1, -1, -1 } };

		public MapChipF(Map map, int modelId, int xi, int yi, int frame) : base(map, modelId, xi, yi, frame)
		{
			parent_ = this;
		}

		public Building GetBuilding()
		{
			return parent_.building_;
		}

		public MapChipF GetParent()
		{
			return parent_;
		}

		public bool CheckChild()
		{
			return parent_ != this;
		}

		public override bool IsConstructing()
		{
			Building b = GetBuilding();
			return b != null && b.IsConstructing();
		}

		public bool[][] GetEvadeMap()
		{
			return evadeMap_;
		}

		public int GetBuildFrame()
		{
			return buildFrame_;
		}
	}
}
