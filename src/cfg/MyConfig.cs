/*
 * Holds build-wide static settings that the rest of the game reads: platform and language
 * selectors, debug switches, ad and screen settings, and drawing and touch margins. Many debug
 * flags are computed from DEBUG and PTW once, when the class's statics initialize, so setting
 * DEBUG at run time leaves them unchanged.
 */
using kairo.common.cfg;

namespace cfg
{
    public class MyConfig : Config
	{
		/** 機種情報 */
		
		public static int	APPLI_TYPE	= 3;			/* NORMAL / GREE / DOCOMO / AU	*/
		
		public static bool	DEBUG				= false;		/* デバッグバージョンかどうか */
		public static bool	PTW					= false;		/* 携帯公式デモ配布版かどうか */
		/// <summary>
		/// Static initializers run in textual order, so these derived flags copy DEBUG as it stands
		/// here, and DEBUG and PTW must stay declared above them.
		/// </summary>
		public static bool	COUNT_ENABLE		= DEBUG ? true : false;	/* 計測機能が有効かどうか */
		public static bool	PRINT				= DEBUG ? true : false;	/* ログを送信するかどうか */
		/// <summary>
		/// This is true only when DEBUG is on and PTW is off, and false in every other build.
		/// </summary>
		public static bool	USE_UNUSE_CHECK		= DEBUG ? (!PTW) : false;	/* フォント未使用文字チェックを行う */
		
		public static int	LANGUAGE			= 1;			/* ja / en / de / es / it */
		public static bool	LOWDEPTH_TEST		= false;		/* スクリーンクリアテストを行うか */
		public static bool	FULLSCREEN			= false;		/* 全画面表示にするかどうか */
		public static int	AD_SIZE				= 0;			/* 広告サイズ */
		public static bool	LOCALIZE_FONT_SCALE	= true;			/* 言語ごとにフォント拡大率が異なる */
		public static bool	ICLOUD				= false;		/* iCloud ON/OFF */

		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		public static string AD_UNIT_ID = "YOUR_AD_UNIT_ID";

		/* 各機種共通計測設定 */
		public static bool	TRACE_URL			= DEBUG ? true : false;	/* 全ての通信でURLが表示される */
		public static bool	DEBUG_UID			= true ;				/* 端末ごとに異なるUIDで計測する */
		/* 以下は上のTRUEの時必要な設定 */
		public static string UID				= "NULLGWDOCOMO";			/* UIDのデフォルト値 */
		
		/* ゲーム内設定 */
		public static bool	REGIST_ENABLE		= true;		/* スコア登録機能が有効かどうか */
		public static bool	TRIAL_VERSION		= false;	/* トライアル版かどうか */
		public static bool	ADMOB_ENABLE		= true;		/* ADMOB表示が有効かどうか */
		
		public static bool	DEBUG_CMD			= DEBUG ? true : false;	/* デバッグコマンドが使用可能かどうか */
		public static bool	SHOW_DEBUG			= DEBUG ? false : false;
		public static bool	SHOW_FPS			= DEBUG ? (!PTW) : false;	/* FPSを表示するかどうか */
		public static bool	SHOW_MEM			= DEBUG ? false : false;	/* メモリを表示するかどうか */
		
		public static bool	DEFENSE_DISABLE		= DEBUG ? true : false;		/* パスワード無効化 */
		public static bool	AUTOSAVE_DISABLE	= false;	/* オートセーブ無効化 */
		public static bool	REVIEW_ENABLE		= false;	/* プレイ内容確認機能有効化 */
		public static bool	RACESKIP_ENABLE		= false;	/* タイム更新時にレースシーンが出ないモード */
		
		public static bool	UNITY_EDITOR		= false;

		/** 機種情報 */
		public static int		PID					= 132;		/* プロダクトID */
		public static string	APPLI_NAME			= "Paddock2_en";		/* アプリ名称 */
		public static string	OUTPUT_CSV_NAME		= "Grand Prix Story 2";		/* csv出力名称 */
		
		public static int		SCREEN_WIDTH		= 240;		/* 本来の縦画面解像度幅 */
		public static int		SCREEN_HEIGHT		= 240;		/* 本来の縦画面解像度高 */
		public static int		GAMESCREEN_WIDTH	= 240;		/* 本来のゲーム中画面解像度幅 */
		public static int		GAMESCREEN_HEIGHT	= 240;		/* 本来のゲーム中画面解像度高 */

		/** 描画 */
		private const int FX=4;
		private const int FY=1;
		/// <summary>
		/// X and Y are the negative offsets and W and H are twice them, so adding all four to a
		/// rect grows it by FX or FY on each side; for example, a 240-wide area becomes x-4 with
		/// width 248.
		/// </summary>
		public const int		fillMarginX	= -FX;	/* 描画マージン幅X */
		public const int		fillMarginY	= -FY;	/* 描画マージン幅Y */
		public const int		fillMarginW	= FX*2;	/* 描画マージン幅X */
		public const int		fillMarginH	= FY*2;	/* 描画マージン幅Y */
		
		/** ボタン */
		private const int TX=16;
		private const int TY=8;
		/// <summary>
		/// The button hit areas follow the same scheme, gaining 16 on each side horizontally and 8
		/// vertically, so a 40x20 button responds over 72x36.
		/// </summary>
		public const int		touchMarginX	= -TX;	/* ボタン反応余白 */
		public const int		touchMarginY	= -TY;	/* ボタン反応余白 */
		public const int		touchMarginW	= TX*2;	/* ボタン反応余白 */
		public const int		touchMarginH	= TY*2;	/* ボタン反応余白 */
		
		public MyConfig ()
		{
		}
		
	}
}
