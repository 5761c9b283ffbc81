/*
 * Computes durations in milliseconds for timed actions from a level, and converts a remaining time
 * into a medal cost.
 */
using System;

using kairo.unity.util;
using kairo.unity.graph;
using data;

namespace game.factory {
	public static class TimeManager
	{
		public enum Type
		{
			Upgrade,
			DevelopTraining,
			DevelopItem,
			Research,
			Tune,
			Analysis,
		}
		
		public const int MINUTE = 1 * 60 * 1000;
		public const int HOUR = 60 * MINUTE;
		public const int DAY = 24 * HOUR;
		
		private static readonly long[] TIMETABLE = new long[] {
			1 * MINUTE,
			3 * MINUTE,
			15 * MINUTE,
			30 * MINUTE,
			1 * HOUR,
			3 * HOUR,
			6 * HOUR,
			12 * HOUR,
			1 * DAY,
			2 * DAY,
			3 * DAY,
			4 * DAY,
			5 * DAY,
			6 * DAY,
			7 * DAY,
			8 * DAY,
			9 * DAY,
		};
		
		private static object[] default_args = new object[]{};
		
		public static long GetTime(Type type, int nextLevel = 0)
		{
			return TimeManager.GetTime(type, nextLevel, default_args);
		}
		
		public static long GetTime(Type type, int thisLevel, params object[] args)
		{
			main.AppData apdat = main.AppData.GetInstance();
			
			//次のレベルを取得します。
			int nextLevel = thisLevel + 1;
			long time = 0;
			
			//計算前のベース時間を取得します。
			if(type == Type.Research) {
				// Research starts two rows further into the table, so thisLevel 0 reads index 3
				// (30 minutes); a nextLevel above 14 runs past the end of the table.
				time = TIMETABLE[2 + nextLevel];
				time = (int)(time / Graph.Easing(6f, 1, 5f, nextLevel, -80f));
				
				// Floors to 5 minutes, then to 15 minutes from one hour up and to whole hours from
				// two hours up, so 95 minutes becomes 90.
				time = (time / (5 * MINUTE)) * (5 * MINUTE);
				
				if(time < HOUR) {
					
				} else if(time < 2 * HOUR) {
					//15分
					time = (time / (1 * HOUR / 4)) * (1 * HOUR / 4);
				} else {
					//1時間
					time = (time / (1 * HOUR)) * (1 * HOUR);
				}
			}
			else if(type == Type.Analysis) {
				time = (2 * HOUR);
			} else {
				if(nextLevel < TIMETABLE.Length) {
					time = TIMETABLE[nextLevel];
				} else {
					//差分を求める
					long diff = TIMETABLE[(int)(TIMETABLE.Length - 1)] - TIMETABLE[TIMETABLE.Length - 2];
					// Past the table, each extra level adds the last step of one day, so nextLevel
					// 17 gives 9 days plus 1, which is 10 days.
					int n = nextLevel - TIMETABLE.Length + 1;
					
					time = TIMETABLE[(int)(TIMETABLE.Length - 1)] + (diff * n);
				}
			}
			
			//補正をかけます。
			if(type == Type.Upgrade) {
				//Building
				time = main.AppData.ClampMin((long)(time - (time * apdat.GetSkillValue(SkillData.Script.Build)/100)), 0);
				//一分単位にします。
				time = (time / MINUTE) * MINUTE;
			}
			
			
			return time;
		}
		
		public static int GetSkipTimeMedal(long time)
		{
			//3分あたり1枚になります。
			return (int)((time + 3 * MINUTE - 1) / (3 * MINUTE));
			
		}
	}
}
