// Stand-in for the maker's framework: the depth settings of the mesh renderer (kept, nothing drawn).
namespace kairo.unity.graphics
{
	public class MeshManager
	{
		private int depth_;
		private bool depthTest_;
		private int layer_;

		public void SetDepth(int depth, bool test) { depth_ = depth; depthTest_ = test; }
		public void SetDepthLayer(int layer) { layer_ = layer; }
		public int GetDepth() { return depth_; }
	}
}
