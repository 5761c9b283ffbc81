// Stand-in for the maker's framework: the "connecting" indicator shown while the server stand-in answers; it has
// no text of its own, so the stand-in renderer draws nothing for it.
using kairo.unity.ui;

namespace kairo.unity.form
{
	public static class ConnectForm
	{
		private static int frame_;

		public static void DrawConnect(Graphics g)
		{
			frame_++;
		}
	}
}
