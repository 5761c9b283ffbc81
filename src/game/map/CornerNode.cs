using kairo.unity.m3d4.util3d;

namespace game.map
{
	public class CornerNode : CourseNode
	{
		/// <summary>Turn in 45-degree steps: positive turns one way, negative the other.</summary>
		public int rotate_;
		public int inAngle_, outAngle_;
		public Vector3D innerPoint_ = new Vector3D();
		public Vector3D outerPoint_ = new Vector3D();
		public float bestCircleX_, bestCircleY_, bestCircleRad_;
		public int inLine_, outLine_, clipLine_;
		public Vector3D clipVec_ = new Vector3D();
		public int roadType_;
		public bool reverse_;

		public override int GetNodeType()
		{
			return 1;
		}

		/// <summary>True when the inner side of this corner is on the normal side of the straights.</summary>
		public bool CheckReverse()
		{
			return reverse_;
		}
	}
}
