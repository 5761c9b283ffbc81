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
		// actions: [op, id, amount]
		public const int SCR_TALK = 0;		// 0,talkId        : talk form of AppData.talks_[talkId] (args substituted)
		public const int SCR_NEWS = 1;		// 1,newsId        : news form of AppData.newsTexts_[newsId]
		public const int SCR_MONEY = 2;		// 2,0,n           : add n money
		public const int SCR_MEDAL = 3;		// 3,0,n           : add n medals
		public const int SCR_POINT = 4;		// 4,0,n           : add n research points
		public const int SCR_ITEM = 5;		// 5,itemId,n      : add n of itemData_[itemId] to the store
		public const int SCR_EVENT = 6;		// 6,eventId       : run another event
		public const int SCR_FIND = 7;		// 7,table,id      : Find() record id of GetDataList table (2 item, 3 parts, 7 car, 9 entry ...)
		public const int SCR_SAVE = 8;		// 8,index,value   : save_.ints[index] = value
		public const int SCR_PACK = 9;		// 9,packed        : add the element packed by PackElements (-1: each packed,count pair of argi, the prizes)
		public const int SCR_BUILD = 10;	// 10,chipModelId,n: building item (n buildings)
		public const int SCR_WAIT = 11;		// 11,frames       : wait form
		public const int SCR_EXTEND = 12;	// 12,cells        : factory extension (mapFactory_.Extention)
		public const int SCR_FLAG = 13;		// 13,bits         : switch on game progress flags (AppData.Check(bits))
		public const int SCR_TECHNOLOGY = 14;	// 14,0,n          : level-up screen of technologyData_[n] (TECHNOLOGY_LVUP)
		public const int SCR_MOVE = 15;		// 15,level        : the team moves to the factory of room level `level` (RoomLevelUp), when below it
		public const int SCR_SCENE = 16;	// 16,talkId       : event screen (SubForm 8) of talks_[talkId], written "image&text" a page, tab between pages
		public const int SCR_GUIDE = 17;	// 17,guideId      : tutorial touch guide on (AppData.SetTouchGuide)
		public const int SCR_ITEM_GET = 30;	// 30,itemId,n     : as 5 (the race's participation and match prizes)
		// terms (CheckTermScript: true when every command holds)
		public const int TRM_RANK = 100;	// 100,n           : team rank >= n
		public const int TRM_MONEY = 101;	// 101,n           : money >= n
		public const int TRM_EVENT = 102;	// 102,eventId     : event already run
		public const int TRM_SAVE = 103;	// 103,index,value : save_.ints[index] >= value
		public const int TRM_FOUND = 104;	// 104,table,id    : record found (state_ != 0)
		public const int TRM_NEVER = 105;	// 105             : never holds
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
