using kairo.unity.m3d4.util3d;

namespace game.map
{
	/// <summary>
	/// One check point per course section. targetPos_ is where the section ends, targetVec_ the heading
	/// after it; untilDist_ is the course distance before the section and dist_ its length. A corner keeps
	/// its arc: centre arcPos_, start and end radius vectors arcVec1_/arcVec2_, signed angle arcAngle_.
	/// </summary>
	public class CheckPoint
	{
		public int section_;
		public bool corner_;
		public Vector3D targetPos_ = new Vector3D();
		public Vector3D targetVec_ = new Vector3D();
		public int dist_;
		public int untilDist_;
		public int rotate_;
		public Vector3D arcPos_ = new Vector3D();
		public Vector3D arcVec1_ = new Vector3D();
		public Vector3D arcVec2_ = new Vector3D();
		public Vector3D arcNormal1_ = new Vector3D();
		public Vector3D arcNormal2_ = new Vector3D();
		public float arcAngle_;

		public bool IsCorner()
		{
			return corner_;
		}
	}
}
