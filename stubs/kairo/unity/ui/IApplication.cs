// Stand-in for the maker's framework: the running application (form manager, frame count, package name, UI thread).
using kairo.unity.form;

namespace kairo.unity.ui
{
	public class IApplication
	{
		public const string PACKAGE_NAME = "com.example.racingteam";
		private static IApplication current_;
		private bool rotateCheck_ = true;

		public static IApplication GetCurrentApp() { return current_ ?? (current_ = new IApplication()); }

		public FormManagerBase GetFormManager() { return FormManagerBase.GetCurrent(); }
		public int GetTotalFrames() { return (int)HostBridge.frame_; }
		public string GetPackageName() { return PACKAGE_NAME; }
		/** 0 portrait. */
		public int GetOrientation() { return 0; }
		public void SetRotateCheck(bool check) { rotateCheck_ = check; }
		/** Runs at once (the stand-in has one thread for the UI). */
		public void RunOnUiThread(System.Threading.ThreadStart run, bool wait = false) { if (run != null) run(); }
	}
}
