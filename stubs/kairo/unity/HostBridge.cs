// Stand-in for the engine's screen and input: what the framework stand-in draws and reads, shared with the host.
using System.Collections.Generic;

namespace kairo.unity
{
	public static class HostBridge
	{
		/** Strings drawn this frame, as "(x,y) text". */
		public static readonly List<string> drawn_ = new List<string>();
		/** Touch areas registered this frame, as "[touch id value] x,y w*h". */
		public static readonly List<string> touches_ = new List<string>();
		/** The touch of this frame: down on one frame, up on the next. */
		public static bool touchDown_;
		public static bool touchUp_;
		public static int touchX_ = -1;
		public static int touchY_ = -1;
		/** Key bits held this frame (Canvas.KEY_*). */
		public static int keys_;
		/** Answers for the next text-entry panels. */
		public static readonly Queue<string> texts_ = new Queue<string>();
		/** Folder of the save files. */
		public static string saveDir_ = "save";
		/** Folder of the machine-local game server's records, shared by the save folders that name it (null: the save folder). */
		public static string serverDir_;
		public static string ServerDir { get { return serverDir_ ?? saveDir_; } }
		/** Folder of the data files. */
		public static string resDir_ = System.IO.Path.Combine(System.AppContext.BaseDirectory, "res");
		public static long frame_;
		/** The clock the stand-ins read: the wall clock at the start (the host puts it on to where the save folder's last run stopped), then 1/30 s more each frame, so a script runs alike at any speed. */
		public static long time_ = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		public static void BeginFrame()
		{
			drawn_.Clear();
			touches_.Clear();
			frame_++;
			time_ += 33;
		}
	}
}
