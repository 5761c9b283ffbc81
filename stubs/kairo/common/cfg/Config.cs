// Stand-in for the maker's framework: the build settings base class (the game's cfg.MyConfig derives from it and repeats its values).
namespace kairo.common.cfg
{
	public class Config
	{
		public static int APPLI_TYPE = 3;
		public static int PID = 132;
		public static bool DEBUG = false;
		public static bool PTW = false;
		public static bool PRINT = false;
		public static bool DEBUG_CMD = false;
		public static bool SHOW_DEBUG = false;
		public static bool TRIAL_VERSION = false;
		public static bool UNITY_EDITOR = false;
		public static bool ADMOB_ENABLE = true;
		public static string URL_SITE = "http://studio.example/";
	}
}
