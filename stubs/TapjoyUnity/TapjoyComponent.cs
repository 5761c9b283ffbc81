// Stand-in for the ad SDK: its scene component, its settings and its engine hooks.
using System;

namespace TapjoyUnity
{
	public class TapjoyComponent : UnityEngine.MonoBehaviour
	{
		public TapjoySettings settings = new TapjoySettings();
	}

	public class TapjoySettings
	{
		public AndroidSettings AndroidSettings = new AndroidSettings();
	}

	public class AndroidSettings
	{
		public string PushKey;
	}

	public static class ApiBindingAndroid
	{
		public static bool installed_;

		public static void Install()
		{
			installed_ = true;
		}
	}

	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<int, UnityEngine.SceneManagement.Scene> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, int buildIndex, string name, string path, int mode)
		{
		}

		public static void OnSceneUnloaded(UnityEngine.SceneManagement.Scene scene, int buildIndex, string name, string path)
		{
		}
	}
}
