using kairo.unity.m3d4.util3d;

namespace game.map
{
	/// <summary>A section of a race course: a straight (type 0) or a corner (type 1).</summary>
	public abstract class CourseNode
	{
		public abstract int GetNodeType();
	}
}
