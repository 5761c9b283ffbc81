// The engine's part: builds the stand-in scene and runs the player loop (Awake, Start, then one Update a frame).
using System;
using System.Collections.Generic;
using System.Reflection;
using kairo.unity;
using UnityEngine;

namespace host
{
	public class Player
	{
		private readonly List<MonoBehaviour> components_ = new List<MonoBehaviour>();
		public int frame_;

		public Player(string saveDir)
		{
			HostBridge.saveDir_ = saveDir;
			// The clock goes on from where the save folder's last run stopped, never back before it.
			string clock = ClockFile();
			if (System.IO.File.Exists(clock))
			{
				HostBridge.time_ = Math.Max(HostBridge.time_, long.Parse(System.IO.File.ReadAllText(clock)));
			}
			GameObject tapjoy = new GameObject("TapjoyUnity");
			tapjoy.AddComponent<TapjoyUnity.TapjoyComponent>();
			tapjoy.AddComponent<TapjoyUnity.Internal.TapjoyUnityInit>();
			tapjoy.AddComponent<system.tapjoy.MyTapjoy>();
			GameObject main = new GameObject("Main");
			main.AddComponent<main.Main>();
			foreach (GameObject o in GameObject.scene_)
			{
				components_.AddRange(o.components_);
			}
			UnityEngine.SceneManagement.SceneManager.NotifyLoaded();
			Call("Awake");
			Call("Start");
		}

		/** Runs one frame with the given input and returns the strings drawn in it. */
		public List<string> Frame()
		{
			HostBridge.BeginFrame();
			java.lang.JThread.WaitIdle(1000);
			Call("Update");
			frame_++;
			return HostBridge.drawn_;
		}

		/** The app has ended: its form stack is empty (the framework's quit removes every form). */
		public bool Ended()
		{
			return kairo.unity.form.FormManagerBase.GetCurrent().GetFormsNum() == 0;
		}

		/** The app is closed: the engine's quit goes to the components. */
		public void Quit()
		{
			Call("OnApplicationQuit");
		}

		/** Keeps the clock in the save folder: the next run on it starts no earlier. */
		public void StopClock()
		{
			System.IO.Directory.CreateDirectory(HostBridge.saveDir_);
			System.IO.File.WriteAllText(ClockFile(), HostBridge.time_.ToString());
		}

		private static string ClockFile()
		{
			return System.IO.Path.Combine(HostBridge.saveDir_, "clock.txt");
		}

		private void Call(string name)
		{
			foreach (MonoBehaviour c in components_)
			{
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (m == null)
					{
						continue;
					}
					try
					{
						m.Invoke(c, null);
					}
					catch (TargetInvocationException e)
					{
						// As the engine does, an exception is logged and the loop goes on.
						Console.WriteLine("Exception: " + e.InnerException);
					}
					break;
				}
			}
		}
	}
}
