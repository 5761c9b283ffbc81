// Stand-in for the maker's framework: a cross-promotion entry with its banner image.
namespace kairo.unity.system.lineup.ui
{
	public class LineupData
	{
		private readonly int gameId_;
		private kairo.unity.ui.Image image_;

		public LineupData(int gameId) { gameId_ = gameId; }
		public int GetGameId() { return gameId_; }
		public kairo.unity.ui.Image GetImage() { return image_; }
		/** The banner art is not on this machine; the image stays empty. */
		public void LoadImage() { }
	}
}
