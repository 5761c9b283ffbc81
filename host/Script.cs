// The host's input script (wait, tap, key, text, quit) and the screen printed as text.
using System;
using System.Collections.Generic;
using System.IO;
using kairo.unity;
using kairo.unity.ui;

namespace host
{
	/// <summary>
	/// Runs the input script one command at a time. Each command becomes zero or more player
	/// frames. A frame's text is printed only when its drawn strings or its touch strings differ
	/// from the last ones printed.
	/// </summary>
	public class Script
	{
		private readonly Player player_;
		private readonly TextWriter out_;
		private readonly int frames_;
		/// <summary>
		/// Stays null until the first frame runs. After that it holds a copy of the last printed
		/// drawn strings, so unchanged frames print nothing.
		/// </summary>
		private List<string> last_;
		private List<string> lastTouches_ = new List<string>();

		public Script(Player player, TextWriter output, int frames = -1)
		{
			player_ = player;
			out_ = output;
			frames_ = frames;
		}

		public void Run(IEnumerable<string> lines)
		{
			foreach (string raw in lines)
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				// Splits only at the first space, so "tap 10 20" gives the command "tap" and the
				// argument "10 20"; the argument is empty when there is no space.
				string[] w = line.Split(' ', 2);
				string arg = w.Length > 1 ? w[1].Trim() : "";
				if (w[0] == "quit") break;
				if (w[0] == "wait")
				{
					// Runs up to n frames and stops early when Frame returns false at the frame
					// limit or after the app ends; n of zero or less runs none.
					for (int n = int.Parse(arg); n > 0 && Frame(); n--) { }
				}
				else if (w[0] == "tap")
				{
					// A tap takes two frames: one with the touch held down at (x, y), then one
					// with the release. A missing coordinate makes int.Parse or the index throw.
					string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					HostBridge.touchX_ = int.Parse(xy[0]);
					HostBridge.touchY_ = int.Parse(xy[1]);
					HostBridge.touchDown_ = true;
					Frame();
					HostBridge.touchDown_ = false;
					HostBridge.touchUp_ = true;
					Frame();
					HostBridge.touchUp_ = false;
				}
				else if (w[0] == "key")
				{
					// The key bit is set for exactly one frame, then cleared.
					HostBridge.keys_ = KeyBit(arg);
					Frame();
					HostBridge.keys_ = 0;
				}
				else if (w[0] == "text")
				{
					// Text only goes into the queue; no frame runs here, so a later wait, tap or
					// key is what lets the game read it.
					HostBridge.texts_.Enqueue(arg);
				}
				// && binds tighter than ||, so an ended app stops the script even when frames_ is
				// negative (no limit).
				if (frames_ >= 0 && player_.frame_ >= frames_ || player_.Ended()) break;
			}
			// Prints the final screen again so the output always ends with the last state; if no
			// frame ever ran, nothing is printed.
			if (last_ != null) Print(last_, lastTouches_);
			player_.StopClock();
		}

		private bool Frame()
		{
			// Guards each frame the same way Run guards each command, so a long wait stops at the
			// frame limit or at the end of the app.
			if (frames_ >= 0 && player_.frame_ >= frames_ || player_.Ended()) return false;
			List<string> drawn = player_.Frame();
			if (player_.Ended())
			{
				// The app has ended: its screen is empty.
				drawn.Clear();
				HostBridge.touches_.Clear();
			}
			// The copies keep last_ and lastTouches_ from being the very list objects HostBridge
			// hands out and refills.
			if (last_ == null || !Same(last_, drawn) || !Same(lastTouches_, HostBridge.touches_))
			{
				last_ = new List<string>(drawn);
				lastTouches_ = new List<string>(HostBridge.touches_);
				Print(last_, lastTouches_);
			}
			return true;
		}

		/// <summary>
		/// Compares in order, element by element, with ordinal string equality.
		/// </summary>
		private static bool Same(List<string> a, List<string> b)
		{
			if (a.Count != b.Count) return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		private void Print(List<string> drawn, List<string> touches)
		{
			// The header shows the frame count after the frame ran, so the first printed frame is
			// "== frame 1".
			out_.WriteLine("== frame " + player_.frame_);
			foreach (string s in drawn) out_.WriteLine(s);
			foreach (string s in touches) out_.WriteLine(s);
		}

		/// <summary>
		/// Names are case-sensitive; any other name throws ArgumentException, which stops the run.
		/// </summary>
		private static int KeyBit(string name)
		{
			switch (name)
			{
				case "ENTER": return Canvas.KEY_ENTER;
				case "UP": return Canvas.KEY_AROW_UP;
				case "DOWN": return Canvas.KEY_AROW_DOWN;
				case "LEFT": return Canvas.KEY_AROW_LEFT;
				case "RIGHT": return Canvas.KEY_AROW_RIGHT;
				case "BACK": return Canvas.KEY_BACK;
				case "MENU": return Canvas.KEY_MENU;
			}
			throw new ArgumentException("unknown key " + name);
		}
	}
}
