// Stand-in for the engine: the one scene the host builds.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
		public string name;
		public string path;
	}

	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public static class SceneManager
	{
		private static readonly Scene scene_ = new Scene { buildIndex = 0, name = "Main", path = "Main" };
		public static event System.Action<Scene, LoadSceneMode> sceneLoaded;
		public static event System.Action<Scene> sceneUnloaded;
		public static int sceneCount { get { return 1; } }

		public static Scene GetSceneAt(int index)
		{
			return scene_;
		}

		/** Called by the host once the scene is built. */
		public static void NotifyLoaded()
		{
			sceneLoaded?.Invoke(scene_, LoadSceneMode.Single);
		}
	}
}
