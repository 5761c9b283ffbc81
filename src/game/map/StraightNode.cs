using kairo.unity.m3d4.util3d;

namespace game.map
{
	public class StraightNode : CourseNode
	{
		/// <summary>Inner and outer edges, start and end point each.</summary>
		public Vector3D[] inside_ = { new Vector3D(), new Vector3D() };
		public Vector3D[] outside_ = { new Vector3D(), new Vector3D() };
		/// <summary>Unit normal from the inner edge towards the outer edge.</summary>
		public Vector3D normal_ = new Vector3D();
		public int width_;
		public int length_;
		/// <summary>Direction, index of AppData.ROTATE8VECTOR.</summary>
		public int rotate_;

		public override int GetNodeType()
		{
			return 0;
		}
	}
}
