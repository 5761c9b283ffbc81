/*
 * The game's start: the component the engine loads. It makes the application's singletons (data, surface,
 * form manager), boots the data, puts the title on the form stack and runs one frame of the game each Update.
 */
using UnityEngine;
using data;

namespace main
{
	public class Main : MonoBehaviour
	{
		private static SoundBase jingle_;
		private static int jingleWait_;

		private AppData apdat_;
		private game.MainSurface surface_;

		void Awake()
		{
			apdat_ = AppData.GetInstance();
			surface_ = game.MainSurface.GetInstance();
		}

		void Start()
		{
			apdat_.Boot();
			form.FormManager.GetInstance().Push(apdat_.frmTitle_);
		}

		void Update()
		{
			surface_.Frame();
			if (jingle_ != null && --jingleWait_ <= 0)
			{
				jingle_ = null;
			}
		}

		/** The engine's pause and quit go to the forms as the framework's events (the factory saves on them). */
		void OnApplicationPause(bool pause)
		{
			surface_.PostEvent(pause ? kairo.unity.AppEventType.BACKGROUND_STOP : kairo.unity.AppEventType.RESUME);
		}

		void OnApplicationQuit()
		{
			surface_.PostEvent(kairo.unity.AppEventType.TASK_KILL);
		}

		/** Holds the jingle playing now, for wait frames. */
		public static void SetJingle(SoundBase sound, int wait)
		{
			jingle_ = sound;
			jingleWait_ = wait;
		}

		public static SoundBase GetJingle()
		{
			return jingle_;
		}
	}
}
