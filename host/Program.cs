// The host: runs the game on the stand-in player loop, feeds it the input script and prints the screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using kairo.unity;
using kairo.unity.ui;

namespace host
{
	public static class Program
	{
		private static List<string> last_;

		public static int Main(string[] args)
		{
			string script = null;
			string save = "save";
			int frames = -1;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--script") script = args[i + 1];
				else if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
				else if (args[i] == "--save") save = args[i + 1];
			}
			List<string> lines = new List<string>(script != null ? File.ReadAllLines(script) : new string[] { "wait " + (frames < 0 ? 60 : frames) });
			Player player = new Player(save);
			foreach (string raw in lines)
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] w = line.Split(' ', 2);
				string arg = w.Length > 1 ? w[1].Trim() : "";
				if (w[0] == "quit") break;
				if (w[0] == "wait")
				{
					for (int n = int.Parse(arg); n > 0 && Run(player, frames); n--) { }
				}
				else if (w[0] == "tap")
				{
					string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					HostBridge.touchX_ = int.Parse(xy[0]);
					HostBridge.touchY_ = int.Parse(xy[1]);
					HostBridge.touchDown_ = true;
					Run(player, frames);
					HostBridge.touchDown_ = false;
					HostBridge.touchUp_ = true;
					Run(player, frames);
					HostBridge.touchUp_ = false;
				}
				else if (w[0] == "key")
				{
					HostBridge.keys_ = KeyBit(arg);
					Run(player, frames);
					HostBridge.keys_ = 0;
				}
				else if (w[0] == "text")
				{
					HostBridge.texts_.Enqueue(arg);
				}
				if (frames >= 0 && player.frame_ >= frames) break;
			}
			if (last_ != null) Print(player.frame_, last_, lastTouches_);
			return 0;
		}

		private static List<string> lastTouches_ = new List<string>();

		private static bool Run(Player player, int frames)
		{
			if (frames >= 0 && player.frame_ >= frames) return false;
			List<string> drawn = player.Frame();
			if (last_ == null || !Same(last_, drawn))
			{
				last_ = new List<string>(drawn);
				lastTouches_ = new List<string>(HostBridge.touches_);
				Print(player.frame_, last_, lastTouches_);
			}
			return true;
		}

		private static bool Same(List<string> a, List<string> b)
		{
			if (a.Count != b.Count) return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		private static void Print(int frame, List<string> drawn, List<string> touches)
		{
			Console.WriteLine("== frame " + frame);
			foreach (string s in drawn) Console.WriteLine(s);
			foreach (string s in touches) Console.WriteLine(s);
		}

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
			return 0;
		}
	}
}
