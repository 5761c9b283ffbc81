// The host: runs the game on the stand-in player loop, feeds it the input script and prints the screen as text.
using System;
using System.IO;

namespace host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string script = null;
			string save = "save";
			string server = null;
			int frames = -1;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--script") script = args[i + 1];
				else if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
				else if (args[i] == "--save") save = args[i + 1];
				else if (args[i] == "--server") server = args[i + 1];
			}
			string[] lines = script != null ? File.ReadAllLines(script) : new string[] { "wait " + (frames < 0 ? 60 : frames) };
			kairo.unity.HostBridge.serverDir_ = server;
			Player player = new Player(save);
			new Script(player, Console.Out, frames).Run(lines);
			// At quit or the end of the script the app is closed.
			player.Quit();
			return 0;
		}
	}
}
