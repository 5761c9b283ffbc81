using System;
using System.IO;
using Xunit;

namespace tests
{
	/// <summary>The start of the game: terms, new team, continue/save/erase/quit, settings, help, the factory, talks.</summary>
	public class JobsStartTest
	{
		// Main menu soft key, then ｼｽﾃﾑ: its entries セーブ 125, 設定変更 155, 遊び方 180, ｹﾞｰﾑ終了 265 (x 100).
		private static readonly string[] SystemMenu = { "tap 30 410", "wait 10", "tap 30 125", "wait 10" };

		private static int Forms(Play play)
		{
			dynamic fm = play.Forms;
			return (int)fm.GetFormsNum();
		}

		/// <summary>Group 1's popup, 雇用, the first applicant, 契約: the driver of the training and race paths.</summary>
		private static void Staff(Play play)
		{
			// The applicants are drawn at random: a try that hires nobody backs out and tries again.
			for (int i = 0; i < 4 && (int)play.AppData.groups_[0].GetMemberNum() == 0; i++)
			{
				play.Run("key BACK", "wait 5", "key BACK", "wait 5", "key BACK", "wait 20", "tap 40 385", "wait 20", "tap 112 372", "wait 10");
				play.CloseTalks(10);
				play.Run("key ENTER", "wait 10", "key ENTER", "wait 10", "tap 200 410", "wait 10", "tap 200 410", "wait 10", "tap 200 410", "wait 10");
				play.CloseTalks(10);
			}
			Assert.True((int)play.AppData.groups_[0].GetMemberNum() > 0);
			// The list keeps the other applicants open; leaving it, the secretary's hint.
			for (int i = 0; i < 6 && Forms(play) > 1; i++)
			{
				play.CloseTalks(10);
				play.Run("key BACK", "wait 20");
			}
			Assert.Equal(1, Forms(play));
		}

		/// <summary>Runs the lines and returns what the game wrote to the error stream (browser, text panels).</summary>
		private static string Log(Play play, params string[] lines)
		{
			TextWriter old = Console.Error;
			StringWriter w = new StringWriter();
			Console.SetError(w);
			try { play.Run(lines); } finally { Console.SetError(old); }
			return w.ToString();
		}

		[Fact]
		public void TermsOnceThenTitleOnNextStart()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			using (Play play = new Play(save))
			{
				Assert.Contains("[browser] ", Log(play, "wait 5", "tap 110 190", "wait 5"));
				Assert.Contains("同意してスタート", play.screen_.ToString());
				Assert.Contains("はじめから", play.Run("tap 118 222", "wait 5"));
				Assert.Equal(1, (int)play.AppData.sysSave_.ints[23]);
			}
			using (Play play = new Play(save))
			{
				string screen = play.Run("wait 10");
				Assert.DoesNotContain("同意してスタート", screen);
				Assert.Contains("はじめから", screen);
			}
		}

		[Fact]
		public void TripToARaceShowsTheLoadingHint()
		{
			using (Play play = Play.Factory())
			{
				Staff(play);
				// ﾚｰｽ, ビギナーカップ, 参加する, 出発する, the circuit chart: the race loads behind a hint.
				string screen = play.Run("tap 30 410", "wait 10", "tap 30 40", "wait 20", "tap 100 232", "wait 3", "tap 100 232", "wait 20");
				for (int i = 0; i < 7; i++) screen += play.Run("key ENTER", "wait 30");
				Assert.Contains("ヒント", screen);
				Assert.Contains("Loading", screen);
				Assert.Equal(1, (int)play.AppData.save_.ints[140]);
			}
		}

		[Fact]
		public void NewTeamEmptyNameAsksAgainThenColourAndOwner()
		{
			using (Play play = new Play())
			{
				play.Run("wait 5", "tap 118 222", "wait 5", "tap 120 128", "wait 5", "text  ");
				// "次へ" with no name opens the name panel again and stays on the team screen.
				string log = Log(play, "tap 120 274", "wait 3", "tap 120 274", "wait 3");
				Assert.Contains("[panel] チームの名前", log);
				Assert.Equal(0, (int)play.AppData.GetSubForm(18).mode_);
				// Colour cell 4 (two taps opens the picker, two more choose), the name, then the owner screen.
				play.Run("tap 45 235", "wait 3", "tap 45 235", "wait 5", "tap 110 190", "wait 3", "tap 110 190", "wait 5",
					"text Blue Wings", "tap 100 160", "wait 3", "tap 100 160", "wait 3", "tap 120 274", "wait 3", "tap 120 274", "wait 5");
				int gender = (int)play.AppData.GetSubForm(18).owner_.gender_;
				int career = ((int)play.AppData.GetSubForm(18).owner_.career_ + 1) % 3;
				// The gender, then the next career (the row two down, RIGHT).
				play.Run("tap 110 140", "wait 3", "tap 110 140", "wait 5", "key DOWN", "wait 3", "key DOWN", "wait 3", "key RIGHT", "wait 3", "tap 120 301", "wait 30");
				Assert.Equal("Blue Wings", (string)play.AppData.save_.strs[0]);
				Assert.Equal(4, (int)play.AppData.garage_[0].color_);
				Assert.Equal(1 - gender, (int)play.AppData.owner_.gender_);
				// The team starts with its owner's career's money and research points (careerData.txt: 50,000/100, 30,000/300, 150,000/50).
				Assert.Equal(career, (int)play.AppData.owner_.career_);
				Assert.Equal(new long[] { 50000, 30000, 150000 }[career], (long)play.AppData.save_.lngs[0]);
				Assert.Equal(new[] { 100, 300, 50 }[career], (int)play.AppData.GetPoint());
			}
		}

		[Fact]
		public void SaveContinueOverwriteAndErase()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			using (Play play = Play.Factory(save))
			{
				play.AppData.save_.lngs[0] = 123456L;
				string screen = play.Run(SystemMenu);
				screen = play.Run("tap 100 125", "wait 30");
				Assert.Contains("セーブしました", screen);
			}
			using (Play play = new Play(save))
			{
				// つづきから: the saved team, without the first-boot talk again.
				string screen = play.Run("wait 5", "tap 100 125", "wait 40");
				Assert.DoesNotContain("会話ウィンドウ", screen);
				Assert.Equal("Test Racing", (string)play.AppData.save_.strs[0]);
				Assert.Equal(123456L, (long)play.AppData.save_.lngs[0]);
				// the desk (owner info) and the garbage box stand as after a race
				Assert.NotNull(play.AppData.frmGame_.GetRoomObject(0));
				Assert.NotNull(play.AppData.frmGame_.GetRoomObject(4));
				// ｹﾞｰﾑ終了, はい: the factory saves what came since the last save, every form goes and the app ends.
				play.AppData.save_.lngs[0] = 654321L;
				play.Run(SystemMenu);
				string quit = play.Run("tap 100 265", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 10");
				Assert.Equal(0, Forms(play));
				Assert.DoesNotContain("公式サイト", quit.Substring(quit.LastIndexOf("== frame")));
			}
			using (Play play = new Play(save))
			{
				// はじめから on a save: the save menu; BACK is the title again, 続きから the saved team's factory.
				play.Run("wait 5", "tap 100 150", "wait 10", "key BACK", "wait 10");
				Assert.Equal(1, Forms(play));
				Assert.Contains("続きから", play.Run("tap 100 150", "wait 10"));
				play.Run("tap 40 95", "wait 40");
				dynamic fm = play.Forms;
				Assert.Equal(3, (int)fm.GetCurrentForm().GetId());
				Assert.Equal(654321L, (long)play.AppData.save_.lngs[0]);
			}
			using (Play play = new Play(save))
			{
				// はじめから on a save: the save menu; 削除する, いいえ keeps the save.
				string screen = play.Run("wait 5", "tap 100 150", "wait 10");
				Assert.Contains("削除する", screen);
				screen = play.Run("tap 40 145", "wait 10", "tap 150 240", "wait 3", "tap 150 240", "wait 10");
				Assert.True(File.Exists(Path.Combine(save, "game.sav")));
				// 最初から, はい: a new team over the old save.
				play.Run("tap 40 120", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 10",
					"text Second Team", "tap 120 274", "wait 3", "tap 120 274", "wait 5", "tap 120 301", "wait 30");
				Assert.Equal("Second Team", (string)play.AppData.save_.strs[0]);
				Assert.Equal((long)play.AppData.owner_.GetCareer().money_, (long)play.AppData.save_.lngs[0]);
			}
			using (Play play = new Play(save))
			{
				// 削除する, はい: only はじめから is left and the game file is gone.
				string screen = play.Run("wait 5", "tap 100 150", "wait 10", "tap 40 145", "wait 10", "tap 80 240", "wait 3", "tap 80 240", "wait 10");
				Assert.False(File.Exists(Path.Combine(save, "game.sav")));
				Assert.DoesNotContain("つづきから", play.Run("wait 2"));
			}
		}

		[Fact]
		public void SettingsChangeAndStayInSystemSave()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			using (Play play = Play.Factory(save))
			{
				play.Run(SystemMenu);
				string screen = play.Run("tap 100 155", "wait 10");
				Assert.Contains("効果音", screen);
				// BGM up three times, effects up once and down twice (it stops at 0), vibration off.
				play.Run("tap 200 170", "wait 3", "tap 200 170", "wait 3", "tap 200 170", "wait 3",
					"tap 200 195", "wait 3", "tap 80 195", "wait 3", "tap 80 195", "wait 3", "tap 170 220", "wait 3");
				play.Run("key BACK", "wait 10");
				Assert.Equal(3, (int)play.AppData.sysSave_.ints[3]);
				Assert.Equal(0, (int)play.AppData.sysSave_.ints[4]);
				Assert.Equal(0, (int)play.AppData.sysSave_.ints[18]);
			}
			using (Play play = new Play(save))
			{
				play.Run("wait 5");
				Assert.Equal(3, (int)play.AppData.sysSave_.ints[3]);
			}
		}

		[Fact]
		public void HowToPageAndStatusHints()
		{
			using (Play play = Play.Factory())
			{
				play.Run(SystemMenu);
				Assert.Contains("[browser] http://howto.example/", Log(play, "tap 100 180", "wait 10"));
				Assert.Equal(1, Forms(play));
				Staff(play);
				// Group 1, 訓練する, the ヘルプ soft key: the status hints; a status tells about itself in a talk.
				play.Run("tap 40 385", "wait 10", "tap 70 222", "wait 10");
				play.CloseTalks(10);                        // the training's hint (event 361)
				Assert.Contains("能力について", play.Run("tap 30 410", "wait 10"));
				Assert.Contains("技術が高いとコーナーを速く走", play.Run("tap 100 165", "wait 3", "tap 100 165", "wait 10"));
				Assert.Contains("知りたい項目をタッチしてください", play.Run("key ENTER", "wait 10"));
			}
		}

		[Fact]
		public void FactoryLivesAndItsBarAndMenusOpen()
		{
			using (Play play = Play.Factory())
			{
				string screen = play.Run("wait 200");
				Assert.True((int)play.AppData.allHumans_.Size() > 0);
				Assert.Contains("持ち物", play.Run("tap 8 385", "wait 10"));
				Assert.Contains("ガレージ", play.Run("key BACK", "wait 10", "tap 24 385", "wait 10"));
				Assert.Contains("訓練する", play.Run("key BACK", "wait 10", "tap 40 385", "wait 10"));
				screen = play.Run("key BACK", "wait 10", "tap 30 410", "wait 10");
				Assert.Contains("ｼｽﾃﾑ", screen);
				Assert.Contains("ﾒﾝﾊﾞｰﾘｽﾄ", play.Run("tap 30 100", "wait 10"));
				// Back leaves the office menu for the main menu, back again the main menu.
				play.Run("key BACK", "wait 10");
				Assert.Equal(2, Forms(play));
				play.Run("key BACK", "wait 10");
				Assert.Equal(1, Forms(play));
				// A tap on a person in the factory (the driver in group 1's room): the member page, and back.
				play.AddFreeDriver();
				dynamic app = play.AppData;
				dynamic driver = null;
				for (int i = 0; i < (int)app.allHumans_.Size(); i++)
					if ((int)app.allHumans_.ElementAt(i).characterIndex_ == (int)app.groups_[0].driver_) driver = app.allHumans_.ElementAt(i);
				app.frmGame_.camX_ = (int)driver.x_ - 120;
				app.frmGame_.camY_ = (int)driver.y_ - 180;
				play.Run("wait 2");
				int scale = (int)app.frmGame_.scale_;
				Assert.Contains("ﾒﾝﾊﾞｰ", play.Run("tap " + 120 * scale / 100 + " " + (168 * scale / 100 + 30), "wait 10"));
				Assert.Equal(2, Forms(play));
				play.Run("key BACK", "wait 10");
				Assert.Equal(1, Forms(play));
			}
		}

		[Fact]
		public void FirstBootTalkPagesChainAndSetFlags()
		{
			string save = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
			using (Play play = new Play(save))
			{
				string screen = play.NewGame();
				Assert.Contains("ようこそ Test Racing へ!", screen);
				Assert.Contains(play.Money().ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + "円", screen);
				Assert.Equal("Test Racing", (string)play.AppData.save_.strs[0]);
				Assert.Equal(1, (int)play.AppData.garage_.Count);
				Assert.True(File.Exists(Path.Combine(play.save_, "game.sav")));
				Assert.Contains("わたしは秘書のミキです。", play.Run("key ENTER", "wait 5"));
				Assert.Contains("まずはマシンを作ってレースに", play.Run("key ENTER", "wait 5"));
				Assert.Contains("わからないことがあれば何でも", play.Run("key ENTER", "wait 5"));
				play.Run("key ENTER", "wait 10");
				Assert.Equal(1, (int)play.AppData.eventNum_[100]);
				Assert.Equal(54662921, (int)play.AppData.save_.ints[6] & 54662921);
				// The app is closed at the factory: it saves what came after the last autosave, and the talk is not told again.
				play.AppData.save_.lngs[0] = 123456L;
				play.Quit();
			}
			using (Play play = new Play(save))
			{
				Assert.DoesNotContain("会話ウィンドウ", play.Run("wait 5", "tap 100 125", "wait 40"));
				Assert.Equal(1, (int)play.AppData.eventNum_[100]);
				Assert.Equal(123456L, (long)play.AppData.save_.lngs[0]);
				// The quit question: いいえ keeps the game, はい closes every form.
				play.Run(SystemMenu);
				Assert.Contains("ゲームを終了します", play.Run("tap 100 265", "wait 10"));
				play.Run("tap 150 240", "wait 3", "tap 150 240", "wait 10");
				Assert.True(Forms(play) > 0);
			}
		}
	}
}
