// Stand-in for the maker's framework: one depth layer of a sprite frame (its sprites start..start+length).
namespace kairo.unity.ui
{
	public class DepthInfo
	{
		public int depth;
		public int start;
		public int length;

		public DepthInfo(int depth, int start, int length) { this.depth = depth; this.start = start; this.length = length; }
	}
}
