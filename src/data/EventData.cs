/*
 * Script format (every *Script_ cell of the data tables): commands separated by ';', each command a
 * comma-separated int list "op,a,b" (e.g. "0,12;2,0,5000" = talk 12, then 5000 money). An empty cell
 * or "-" is an empty script. The op codes are the SCR_* constants below; ExecuteScript runs them.
 * An action amount of -1 takes argi[0] (e.g. "3,0,-1" = add argi[0] medals).
 */
using System.Collections.Generic;

namespace data
{
	public class EventData : BaseData
	{
		// 命令: [op, id, 量]
		public const int SCR_TALK = 0;		// 0,talkId        : AppData.talks_[talkId]の会話(引数を置換)
		public const int SCR_NEWS = 1;		// 1,newsId        : AppData.newsTexts_[newsId]のニュース
		public const int SCR_MONEY = 2;		// 2,0,n           : お金をn加算
		public const int SCR_MEDAL = 3;		// 3,0,n           : メダルをn加算
		public const int SCR_POINT = 4;		// 4,0,n           : 研究ポイントをn加算
		public const int SCR_ITEM = 5;		// 5,itemId,n      : itemData_[itemId]をn個倉庫へ
		public const int SCR_EVENT = 6;		// 6,eventId       : 別のイベントを実行
		public const int SCR_FIND = 7;		// 7,table,id      : GetDataListの表tableのidをFind()(2アイテム 3パーツ 7車 9エントリー...)
		public const int SCR_SAVE = 8;		// 8,index,value   : save_.ints[index] = value
		public const int SCR_PACK = 9;		// 9,packed        : PackElementsの要素を加算(-1: argiの要素,個数の組すべて=賞品)
		public const int SCR_BUILD = 10;	// 10,chipModelId,n: 建物アイテム(n棟)
		public const int SCR_WAIT = 11;		// 11,frames       : 待ちフォーム
		public const int SCR_EXTEND = 12;	// 12,cells        : 工場の拡張(mapFactory_.Extention)
		public const int SCR_FLAG = 13;		// 13,bits         : 進行フラグを立てる(AppData.Check(bits))
		public const int SCR_TECHNOLOGY = 14;	// 14,0,n          : technologyData_[n]のレベルアップ画面(TECHNOLOGY_LVUP)
		public const int SCR_MOVE = 15;		// 15,level        : 部屋レベルlevel未満ならその工場へ移転(RoomLevelUp)
		public const int SCR_SCENE = 16;	// 16,talkId       : talks_[talkId]のイベント画面(SubForm 8)、1ページ"画像&文"、ページ間はタブ
		public const int SCR_GUIDE = 17;	// 17,guideId      : タッチガイドを出す(AppData.SetTouchGuide)
		public const int SCR_APPEAR = 18;	// 18,entryId,分   : エントリーを今から分だけ出現させる(スペシャルレース)
		public const int SCR_ITEM_GET = 30;	// 30,itemId,n     : 5と同じ(レースの参加賞・対戦の賞品)
		// 条件(CheckTermScript: 全部満たせばtrue)
		public const int TRM_RANK = 100;	// 100,n           : チームランク >= n
		public const int TRM_MONEY = 101;	// 101,n           : お金 >= n
		public const int TRM_EVENT = 102;	// 102,eventId     : 実行済みのイベント
		public const int TRM_SAVE = 103;	// 103,index,value : save_.ints[index] >= value
		public const int TRM_FOUND = 104;	// 104,table,id    : レコードが見つかっている(state_ != 0)
		public const int TRM_NEVER = 105;	// 105             : 常に偽
		public const int TRM_FLAG = 106;	// 106,bits        : AppData.Check(bits)

		public int[][] execsScript_;

		public EventData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			execsScript_ = t.Ints2();
		}

		public static int[][] ReadScript(string src)
		{
			if (src == null || src.Trim().Length == 0 || src.Trim() == "-")
			{
				return new int[0][];
			}
			List<int[]> list = new List<int[]>();
			foreach (string cmd in src.Split(';'))
			{
				if (cmd.Trim().Length > 0)
				{
					list.Add(main.Util.GetIntArray(cmd));
				}
			}
			return list.ToArray();
		}
	}
}
