/*
 * Static factories build a pop-up form and set type_ to choose its kind: 1 is a button dialog, 16
 * is a yes/no dialog, 13 is a timed wait, 0 is a character talk box, 8 is an event sequence and 12
 * is a paged news box. Each factory creates a new SubForm, resets x_, y_ and select_ to zero, and
 * then fills only the fields its kind reads. Most text first goes through AppData.Replace with the
 * caller's arg and is then split on tabs into buttons, pages or events. The class also keeps
 * static tables for menus, settings, owner heads, design-phase lines, shop events and shared
 * four-int result buffers.
 */
using System;

namespace form
{
	/// <summary>
	///            メニューを開く、閉じる部分を作る(有限ステートマシン)
	/// </summary>
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// The result is "SubForm:" followed by the kind number, so a form from MakeDialog prints
		/// "SubForm:1".
		/// </summary>
		public override string ToString()
		{
			return "SubForm:" + type_;
		}

		/**
		 * ダイアログフォームを生成する
		 */
		public void  InitDialog(System.String text, System.String buttons)
		{
			// Position and cursor are reset here, so a reused form always starts with its first
			// button selected.
			this.x_ = 0;
			this.y_ = 0;
			this.select_ = 0;
			this.text_ = text;
			if (java.lang.StringEx.Length(buttons) == 0)
			{
				buttons = LT("了解");
			}
			// Buttons are tab-separated, so "Yes\tNo" gives two buttons. An empty string becomes
			// the single localized 了解 button.
			this.selectButtons_ = kairo.unity.util.StringUtil.Split(buttons, "\t");
		}

		public static SubForm MakeDialog(System.String text, System.String buttons)
		{
			SubForm f = new SubForm();
			// type_ is set before InitDialog runs, because InitDialog never changes it.
			f.type_ = 1;
			f.InitDialog(text, buttons);
			return f;
		}

		/**
		 * ダイアログフォームを生成する（ボタンが了解のみの簡易版）
		 */
		public static SubForm MakeDialog(System.String text)
		{
			// The empty buttons string makes InitDialog fall back to the single 了解 button.
			SubForm f = MakeDialog(text, System.String.Empty);
			return f;
		}

		public static SubForm MakeDialog(System.String text, System.String buttons, int defaultSelect)
		{
			SubForm f = MakeDialog(text, buttons);
			// This must come after MakeDialog, because InitDialog resets select_ to 0. Setting it
			// earlier would be lost.
			f.select_ = defaultSelect; //カーソル上
			return f;
		}

		public static SubForm MakeNoMymenu(System.String text)
		{
			SubForm f = MakeDialog(text, LT("はい\tいいえ"));
			// The form is built as an ordinary two-button dialog first, and only its kind is then
			// changed from 1 to 16.
			f.type_ = 16;
			return f;
		}

		public static SubForm MakeWait(int wait)
		{
			// Only the kind and wait_ are set. A wait form carries no text or buttons.
			return new SubForm(13){ wait_ = wait };
		}

		public static SubForm MakeTalkForm(int msgId, System.String arg)
		{
			// The talk text is looked up by id in talks_, and arg is passed on for placeholder
			// substitution.
			return MakeTalkForm(main.AppData.talks_[msgId], arg);
		}

		public static SubForm MakeTalkForm(System.String text, System.String arg)
		{
			main.AppData app = main.AppData.GetInstance();
			if (arg != null)
			{
				text = app.Replace(text, arg);
			}
			// The text holds tab-separated fields: the speaker index, then the next index, then
			// one or more pages. For example, "3\t-1\tHi\tBye" gives speaker 3, nextIndex_ -1 and
			// the pages {"Hi","Bye"}. At least three fields are needed, because the first page is
			// read below.
			System.String[] texts = kairo.unity.util.StringUtil.Split(text, "\t");
			int index = java.lang.JInteger.ParseInt(texts[0]);
			if (index == - 1)
			{
				// A speaker index of -1 means the index is taken from save_.ints[8]. If that is
				// also -1, the index falls back to 0.
				index = app.save_.ints[8];
			}
			if (index == - 1)
			{
				index = 0;
			}
			// When the speaker's id_ is 22 or 23, the speaker is replaced by a group member chosen
			// by score. For 22, members that pass Check(4L) score 1 and the others score 2. For 23
			// the scores are reversed.
			if (app.characters_[index].id_ == 22 || app.characters_[index].id_ == 23)
			{
				System.Collections.Generic.List<int[]> comments = new System.Collections.Generic.List<int[]>();
				foreach (data.Character chara in app.GetGroupMembers())
				{
					if (app.characters_[index].id_ == 22)
					{
						if (chara.Check(4L))
						{
							comments.Add(new int[]{ chara.id_, 1 });
						}
						else
						{
							comments.Add(new int[]{ chara.id_, 2 });
						}
					}
					else
					{
						if (chara.Check(4L))
						{
							comments.Add(new int[]{ chara.id_, 2 });
						}
						else
						{
							comments.Add(new int[]{ chara.id_, 1 });
						}
					}
				}
				// A {0,0} entry is added so the list is never empty. It survives the filter only
				// when no member scored above 0, which is only when there are no members, and then
				// the speaker becomes index 0.
				comments.Add(new int[2]);
				// The first loop finds the highest score. The second loop walks backward so that
				// RemoveAt never shifts an entry that has not been checked yet. Example for id 22:
				// A passes and scores 1, B fails and scores 2, and the sentinel scores 0. The
				// maximum is 2, so only B remains.
				int point = 0;
				for (int i = 0; i < comments.Count; i++)
				{
					if (comments[i][1] > point)
					{
						point = comments[i][1];
					}
				}
				for (int i = comments.Count - 1; i >= 0; i--)
				{
					if (comments[i][1] < point)
					{
						comments.RemoveAt(i);
					}
				}
				// The draw is made among the tied top scorers. The chosen member's id_, not its
				// list position, becomes the index into characters_.
				int r = main.Util.Random(comments.Count);
				index = comments[r][0];
			}
			data.Character c = app.characters_[index];
			SubForm f = new SubForm();
			f.talkArg_ = arg;
			f.type_ = 0;
			f.x_ = 0;
			f.y_ = 0;
			f.select_ = 0;
			f.humanCharaIndex_ = index;
			f.nextIndex_ = java.lang.JInteger.ParseInt(texts[1]);
			// The pages are the fields from position 2 onward, and the first page goes into the
			// 172×60 layout.
			f.textAry_ = new System.String[texts.Length - 2];
			java.lang.JSystem.Arraycopy(texts, 2, f.textAry_, 0, texts.Length - 2);
			f.textIdx_ = 0;
			f.textLay_ = new kairo.unity.ui.TextLayout(true, false);
			f.textLay_.SetSize(172, 60);
			f.textLay_.SetSpeed(3000);
			f.textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
			f.textLay_.SetLineSpace(4);
			f.textLay_.SetText(f.textAry_[f.textIdx_]);
			return f;
		}

		/// <summary>
		/// This overload takes the speaker index directly and parses no header. nextIndex_ is fixed
		/// at -1, and every tab field is a page. The layout receives only the first page.
		/// </summary>
		public static SubForm MakeTalkForm(int characterIndex, System.String text, System.String arg)
		{
			main.AppData app = main.AppData.GetInstance();
			if (arg != null)
			{
				text = app.Replace(text, arg);
			}
			SubForm f = new SubForm();
			f.talkArg_ = arg;
			f.type_ = 0;
			f.x_ = 0;
			f.y_ = 0;
			f.select_ = 0;
			f.humanCharaIndex_ = characterIndex;
			f.nextIndex_ = - 1;
			f.textAry_ = kairo.unity.util.StringUtil.Split(text, "\t");
			f.textIdx_ = 0;
			f.textLay_ = new kairo.unity.ui.TextLayout();
			f.textLay_.SetSize(172, 60);
			f.textLay_.SetSpeed(3000);
			f.textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(7, 7, 7));
			f.textLay_.SetLineSpace(4);
			f.textLay_.SetText(f.textAry_[f.textIdx_]);
			return f;
		}

		public static SubForm MakeEvent(System.String var_event, System.String arg)
		{
			main.AppData app = main.AppData.GetInstance();
			// Replace runs here even when arg is null, unlike in the talk factories, which skip it
			// in that case.
			var_event = app.Replace(var_event, arg);
			// Events are tab-separated "id&text" pairs, so "5&Hi\t7&Bye" gives eventIds_ {5,7} and
			// eventTexts_ {"Hi","Bye"}. Each pair needs an & so that buf[1] exists.
			System.String[] texts = kairo.unity.util.StringUtil.Split(var_event, "\t");
			SubForm f = new SubForm();
			f.eventIds_ = new int[texts.Length];
			f.eventTexts_ = new System.String[texts.Length];
			for (int i = 0; i < texts.Length; i++)
			{
				System.String[] buf = kairo.unity.util.StringUtil.Split(texts[i], "&", false, false, false);
				f.eventIds_[i] = java.lang.JInteger.ParseInt(buf[0]);
				f.eventTexts_[i] = buf[1];
			}
			f.type_ = 8;
			f.x_ = 0;
			f.y_ = 0;
			f.select_ = 0;
			// Three animation counters start at zero for each new event form.
			f.eventAnim_ = new int[3];
			return f;
		}

		public static SubForm MakeNews(int id, System.String arg)
		{
			main.AppData app = main.AppData.GetInstance();
			System.String text = app.Replace(app.newsTexts_[id], arg);
			SubForm f = new SubForm();
			f.type_ = 12;
			f.x_ = 0;
			f.y_ = 0;
			f.select_ = 0;
			f.text_ = text;
			f.textLay_ = new kairo.unity.ui.TextLayout(false, false);
			f.textLay_.SetSize(146, 106);
			f.textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(37, 35, 54));
			f.textLay_.SetLineSpace(6);
			f.textLay_.SetText(text);
			// Flush is called before GetHeight is read, and the page count below is derived from
			// that height.
			f.textLay_.Flush();
			f.page_ = 0;
			// This is a ceiling division over 18-pixel lines and then over 6-line pages. A height
			// of 102 gives (108/18)=6 lines and (11/6)=1 page. A height of 120 gives 7 lines and 2
			// pages.
			f.pagesNum_ = (f.textLay_.GetHeight() + 6) / 18; //最大 6行「infotextsplit.png」
			f.pagesNum_ = (f.pagesNum_ + 5) / 6; //6行分、文字があったら１ページ追加
			return f;
		}

		/// <summary>
		/// Each row holds five ints, and the rows written as new int[5] are all zeros.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{7, 3, 0, 1, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{11, 3, 0, 1, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 1, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{17, 18, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{1, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 1, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[5], new int[5], new int[5], new int[5], new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{13, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{30, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{30, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{14, 3, 0, 0, 0}, new int[]{21, 3, 0, 0, 0}, new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{21, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 24, 0, 0, 0}, new int[5], new int[]{0, 24, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[]{17, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{27, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{29, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{17, 18, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{37, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 1}, new int[]{0, 3, 0, 0, 1}, new int[]{0, 3, 0, 0, 1}, new int[]{38, 3, 0, 0, 0}, new int[5], new int[5], new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5], new int[]{0, 3, 0, 0, 0}, new int[]{0, 24, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[]{0, 3, 0, 0, 0}, new int[5]};

		private static readonly System.String[] MENU_STR = new System.String[]{"ｼｽﾃﾑ", "セーブ", "設定変更", "遊び方", "Netﾗﾝｷﾝｸﾞ", "ｹﾞｰﾑ終了", "続きから", "最初から", "削除する", "ﾀｲﾄﾙへ", "研究", "本部", "ｽﾀｯﾌ", "情報", "試合日程", "ﾁｰﾑ順位", "ﾚｰｽ", "ｶﾞﾚｰｼﾞ", "人材", "ﾒﾝﾊﾞｰﾘｽﾄ", "配属替え", "リタイア", "ﾁｰﾑ情報", "ﾊﾟｰﾂ装着", "売却する", "改良", "建築", "持ち物", "ﾃｸﾉﾛｼﾞｰ", "施設一覧", "フレンド", "ｵｰﾌﾞﾎﾞｰﾅｽ", "早送り", "SP送信", "つぶやき"};

		/// <summary>
		/// Each row lists indices into MENU_STR. For example, {0,1,2,3,30} shows ｼｽﾃﾑ, セーブ, 設定変更,
		/// 遊び方 and フレンド, and {11,4} shows 本部 and Netﾗﾝｷﾝｸﾞ.
		/// </summary>
		private static readonly System.Int32[][] MENU_HIERARCHY = new System.Int32[][]{new System.Int32[]{11, 19, 29, 22, 28, 31}, new System.Int32[]{0, 1, 2, 3, 30}, new System.Int32[]{11, 4}};

		// common
		internal static int CONFIG_QUALITY = -1;

		/// <summary>
		/// These indices all start at -1, which is not a valid array index, so each must be
		/// assigned before it is used to index the config tables.
		/// </summary>
		internal static int CONFIG_SPEED = -1;

		internal static int CONFIG_BGM = -1;

		internal static int CONFIG_SE = -1;

		internal static int CONFIG_CURRENCY = -1;

		internal static int CONFIG_ORIENTATION = -1;

		internal static int CONFIG_CHANGE_SPEED = -1;

		internal static int CONFIG_VIB = -1;

		/// <summary>
		/// The config tables are null until they are assigned, so reading them earlier throws a
		/// NullReferenceException.
		/// </summary>
		internal static System.String[] CONFIG_NAMES = null;

		internal static System.String[][] CONFIG_VALUE_NAMES = null;

		internal static int[] CONFIG_VALUES = null;

		internal static bool[] CONFIG_VALUE_REVERSE = null;

		internal static int[] CONFIG_VALUE_MAX = null;

		/// <summary>
		/// There are thirteen rows of two ints, and the first value of each row is 0, 1 or 2.
		/// </summary>
		private static readonly int[][] THMODEPARAMS = new int[][]{new int[]{1, 0}, new int[]{1, 0}, new int[]{2, 0}, new int[2], new int[2], new int[]{1, 0}, new int[2], new int[2], new int[2], new int[]{1, 0}, new int[]{2, 0}, new int[]{1, 0}, new int[]{1, 0}};

		/// <summary>
		/// The two rows of values below 100 share no number, and some numbers, such as 15, 16 and
		/// 28, appear in neither row.
		/// </summary>
		public static readonly int[][] OWNER_HEADS = new int[][]{new int[]{ 0, 1, 3, 4, 6, 7, 8, 9, 10, 11, 12, 13, 14, 17, 27, 30, 31, 34, 39, 45, 46, 47, 48, 50, 51, 60, 64, 65, 66, 68, 69, 70, 73, 76, 79, 81, 84, 85, 87, 88, 90, 91, 93, 94, 99 }, new int[]{ 2, 5, 18, 19, 20, 21, 22, 23, 24, 25, 26, 35, 36, 37, 38, 42, 44, 49, 52, 53, 54, 55, 56, 58, 59, 67, 71, 72, 74, 77, 78, 80, 82, 86, 89, 92, 95, 96 }};

		//設計時メッセージ
		private static int[] DESIGN_PARAM_ANIM = new int[]{0, 1, 2, 3, 3, 2, 1, 0};
		/// <summary>
		/// The first 18 rows hold three lines each, but the last three rows hold only one, so any
		/// column above 0 in those rows throws. Some lines contain the markers &lt;0&gt; and
		/// &lt;1&gt;.
		/// </summary>
		private static readonly string[][] PHASE_STR = new string[][]{new string[]{"さて、<0>の設計を始めよう", "スイッチオン!!", "よし、まずは無事に動いたぞ"}, new string[]{"どこから取り掛かろうかな", "うーん、まずまずか…", "なんか重いな…"}, new string[]{"ここの角度が重要なのです", "よし、ここまでは良いね", "グリップも効いてるな"}, new string[]{"<0>か…", "<0>…って", "<1>か…"}, new string[]{"<0>だとこのあたりかな", "よし、強さを上げてみよう", "さらに踏んでいこう"}, new string[]{"お腹が減ってきたな…", "最後にデータをまとめて…", "酔ったかも…"}, new string[]{"むむ、まさかこれは…", "じゃあこの角度からでは…", "少しアンダー気味かな"}, new string[]{"いいね、乗ってきましたよ!!", "よし、まだまだ安定してるな…", "なかなか運転しやすいね"}, new string[]{"ほほー!!大発見だ", "おお、強烈なダウンフォースだ", "これがドリフトだ!!"}, new string[]{"いい感じにまとまってきたぞ", "だいぶいいデータが貯まったな", "ここをもう少し調整して…"}, new string[]{"あ、もしかして…ここをこうすると!?", "更に良い値を求めて…", "アクセル全開だ!!"}, new string[]{"ふむふむ、筆が走りますな", "おお、まさに画期的なﾏｼﾝだ", "これなら優勝も狙えそうだ"}, new string[]{"すらりすらすらスラリンコ♪", "うなれハリケーン!!", "ピリオドの向こうまで!!"}, new string[]{"まあこんなところでしょうな", "お疲れ様でした", "さて、そろそろ帰ろう"}, new string[]{"ふー終わった。疲れたなぁ", "だいたいこんな感じでしょうね", "あとは実際に走らせてみて、かな"}, new string[]{"いい手ごたえを感じます", "ステキなマシンになりそうです", "素晴らしい乗り心地でした"}, new string[]{"うん、良い感じに仕上がったぞ", "予想以上のクオリティです", "入賞を狙えそうです"}, new string[]{"これは完成が楽しみですな", "我ながら感動しました", "優勝を目指しましょう!!"}, new string[]{"身に付けたスキルを使って…"}, new string[]{"培ったノウハウを注ぎ込もう"}, new string[]{"匠の技をくらえ!!"}};

		/// <summary>
		/// These are RGB triples. From the start colour to the end colour, red stays at 255, green
		/// rises from 169 to 185 and blue falls from 129 to 96.
		/// </summary>
		public static readonly System.Int32[] LOGIN_BONUS_BG_START_COLOR = new System.Int32[]{255, 169, 129};

		public static readonly System.Int32[] LOGIN_BONUS_BG_END_COLOR = new System.Int32[]{255, 185, 96};

		/// <summary>
		/// Each row has six ints, and the last two are -1 in every row.
		/// </summary>
		private static readonly int[][] SHOPEVENTTABLE = new int[][]{new int[]{277, 278, 279, 280, -1, -1}, new int[]{284, 285, 286, 287, -1, -1}, new int[]{291, 292, 293, 377, -1, -1}};
		private static int[][] drawPartsInfo_pos = java.util.JTool.MakeArray<int[][]>(new int[]{3, 2});
		/// <summary>
		/// These buffers are static, so every caller of a given method shares and overwrites the
		/// same four-int array.
		/// </summary>
		private static int[] DrawButton_Result = new int[4];

		private static int[] FillCaption_result = new int[4];

		private static int[] FillCaption4_result = new int[4];
	}
}
