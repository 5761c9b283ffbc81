using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Loader;

namespace tests
{
	/// <summary>
	/// One run of the game as the host runs it: its own copy of the program (fresh singletons), its own save
	/// folder, the host's player loop and input script. AppData is reached through dynamic.
	/// </summary>
	public sealed class Play : IDisposable
	{
		private static readonly string Dir = AppContext.BaseDirectory;
		private const long Clock = 1781000000000L;
		private readonly GameContext context_;
		private readonly object player_;
		public readonly string save_;
		public readonly StringWriter screen_ = new StringWriter();

		/// <summary>A run on its save folder; server: the local game server's folder shared with other runs (null: the save folder).</summary>
		public Play(string save = null, string server = null)
		{
			save_ = save ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			context_ = new GameContext();
			Type("kairo.unity.HostBridge").GetField("serverDir_").SetValue(null, server);
			// Every run starts from the same clock and the same random numbers: a test plays one game, not a draw.
			Type("kairo.unity.HostBridge").GetField("time_").SetValue(null, Clock);
			Type("main.Util").GetMethod("Randomize").Invoke(null, new object[] { Clock });
			player_ = Activator.CreateInstance(Type("host.Player"), save_);
		}

		public Type Type(string name)
		{
			foreach (string dll in new[] { "Game", "Stubs", "Host" })
			{
				Type t = context_.LoadFromAssemblyName(new AssemblyName(dll)).GetType(name);
				if (t != null) return t;
			}
			throw new ArgumentException(name);
		}

		/// <summary>Runs the script lines; returns what the host printed for them.</summary>
		public string Run(params string[] lines)
		{
			StringWriter w = new StringWriter();
			object script = Activator.CreateInstance(Type("host.Script"), player_, w, -1);
			script.GetType().GetMethod("Run").Invoke(script, new object[] { lines });
			screen_.Write(w.ToString());
			return w.ToString();
		}

		/// <summary>Closes the app as the engine does (its quit event).</summary>
		public void Quit()
		{
			player_.GetType().GetMethod("Quit").Invoke(player_, null);
		}

		public dynamic AppData
		{
			get { return Type("main.AppData").GetMethod("GetInstance").Invoke(null, null); }
		}

		/// <summary>The form manager: its stack of forms.</summary>
		public dynamic Forms
		{
			get { return Type("form.FormManager").GetMethod("GetInstance").Invoke(null, null); }
		}

		/// <summary>Accepts the terms and makes a team named name: the common start of the jobs.</summary>
		public string NewGame(string name = "Test Racing")
		{
			return Run("wait 5", "tap 118 222", "wait 5", "tap 120 128", "wait 5", "text " + name, "tap 120 274", "wait 3",
				"tap 120 274", "wait 5", "tap 120 301", "wait 30");
		}

		/// <summary>Presses enter while a talk window is up (ten at most), wait frames each.</summary>
		public void CloseTalk(int wait)
		{
			for (int i = 0; i < 10 && Run("key ENTER", "wait " + wait).Contains("会話ウィンドウ"); i++) { }
		}

		/// <summary>Presses enter while the top form is a talk (ten at most), wait frames each; returns what was printed.</summary>
		public string CloseTalks(int wait)
		{
			dynamic forms = Forms;
			string screen = string.Empty;
			for (int i = 0; i < 10 && (int)forms.GetTopForm().GetId() == 5 && (int)forms.GetTopForm().type_ == 0; i++)
			{
				screen += Run("key ENTER", "wait " + wait);
			}
			return screen;
		}

		/// <summary>Presses enter while a form is up over the factory (twenty at most), wait frames each; returns what was printed.</summary>
		public string CloseForms(int wait)
		{
			string screen = string.Empty;
			for (int i = 0; i < 20 && (int)Forms.GetFormsNum() > 1; i++)
			{
				screen += Run("key ENTER", "wait " + wait);
			}
			return screen;
		}

		/// <summary>Main menu soft key 1, then "ﾚｰｽ": the entry list, its first hint (event 207) closed.</summary>
		public string EntryList()
		{
			string screen = Run("tap 30 410", "wait 10", "tap 30 40", "wait 10");
			return screen + CloseTalks(10);
		}

		/// <summary>A new team at the factory, its opening talk (four pages) closed.</summary>
		public static Play Factory(string save = null, string server = null, string name = "Test Racing")
		{
			Play play = new Play(save, server);
			play.NewGame(name);
			play.Run("key ENTER", "wait 5", "key ENTER", "wait 5", "key ENTER", "wait 5", "key ENTER", "wait 10");
			return play;
		}

		/// <summary>A new team at the factory with the free driver in group 1 (hiring is the factory's job).</summary>
		public static Play Team(string save = null)
		{
			Play play = Factory(save);
			play.AddFreeDriver();
			return play;
		}

		/// <summary>The team's money.</summary>
		public long Money()
		{
			return (long)AppData.save_.lngs[0];
		}

		/// <summary>Taps the middle of the last touch area id/value the screen printed (twice for a list row), then waits.</summary>
		public string Tap(string screen, int id, int value = 0, int times = 1, int wait = 10)
		{
			MatchCollection m = Regex.Matches(screen, @"\[touch " + id + " " + value + @"\] (-?\d+),(-?\d+) (\d+)\*(\d+)");
			if (m.Count == 0) throw new ArgumentException("no touch " + id + " " + value);
			GroupCollection g = m[m.Count - 1].Groups;
			string tap = "tap " + (int.Parse(g[1].Value) + int.Parse(g[3].Value) / 2) + " " + (int.Parse(g[2].Value) + int.Parse(g[4].Value) / 2);
			string s = "";
			for (int i = 0; i < times; i++) s += Run(tap, "wait " + (i + 1 < times ? 3 : wait));
			return s;
		}

		/// <summary>Presses on through the talk, the setup, the race and the result pages until the factory settled the race.</summary>
		public string RunToFactory(params string[] first)
		{
			string screen = Run(first);
			dynamic forms = Forms;
			bool raced = false;
			for (int i = 0; i < 80 && !(raced && (int)forms.GetCurrentForm().GetId() == 3); i++)
			{
				raced |= (int)forms.GetCurrentForm().GetId() != 3;
				screen += Run("key ENTER", "wait 60");
			}
			screen += Run("wait 30");
			return screen + CloseTalks(30);
		}

		/// <summary>Group 1 needs a member for the work (hiring is another job's): a free driver joins it.</summary>
		public void AddFreeDriver()
		{
			dynamic app = AppData;
			for (int i = 1; i < (int)app.characters_.Length; i++)
			{
				dynamic c = app.characters_[i];
				if (c == null || !(bool)c.Check(4L) || c.team_ != null) continue;
				app.groups_[0].Emproy(c);
				app.ResetRoomObjects(0);
				break;
			}
		}

		/// <summary>The factory map's cells whose base chip is of the model.</summary>
		public int Chips(int model)
		{
			dynamic chips = AppData.mapFactory_.mapchips_;
			int n = 0;
			for (int y = 0; y < chips.Length; y++)
				for (int x = 0; x < chips[y].Length; x++)
					if (chips[y][x][0] != null && (int)chips[y][x][0].GetModelId() == model) n++;
			return n;
		}

		public void Dispose()
		{
			context_.Unload();
		}

		private sealed class GameContext : AssemblyLoadContext
		{
			public GameContext() : base(true) { }

			protected override Assembly Load(AssemblyName name)
			{
				string path = Path.Combine(Dir, name.Name + ".dll");
				if (name.Name == "Game" || name.Name == "Stubs" || name.Name == "Host") return LoadFromAssemblyPath(path);
				return null;
			}
		}
	}
}
