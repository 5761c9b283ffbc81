/*
 * A circuit. Row: id, name, place, country, country icon, icon, map file, course, stage, roads per road type,
 * curves (slow,fast), distance (m), speck ratios, chart position, check mark, entry SE (-1 none), flag.
 * Road type by weather: 0 sunny/1 cloudy -> the road of the largest share, 2 rain -> 1 wet, 3 snow -> 2 snow.
 */
using java.io;
using game;
using main;

namespace data
{
	public class CircuitData : BaseData
	{
		public string name_;
		public string place_;
		public string country_;
		public int countryIcon_;
		public int icon_;
		public string fileName_;
		public int course_;
		public int stage_;
		public int[] stageRoads_;
		public int[] stageCurves_;
		public int stageDistance_;
		public int[] speckRatio_;
		public int chartPos_;
		public int check_;
		public int entrySE_;

		public int bestTime_ = -1;
		public int highRank_ = -1;
		private kairo.unity.ui.Image chart_;

		public CircuitData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			name_ = t.Str();
			place_ = t.Str();
			country_ = t.Str();
			countryIcon_ = t.Int(-1);
			icon_ = t.Int();
			fileName_ = t.Str("circuit01");
			course_ = t.Int();
			stage_ = t.Int();
			stageRoads_ = t.Ints();
			stageCurves_ = t.Ints();
			stageDistance_ = t.Int(10000);
			speckRatio_ = t.Ints();
			chartPos_ = t.Int();
			check_ = t.Int();
			entrySE_ = t.Int(-1);
			flag_ = t.Long();
			if (stageCurves_.Length < 2)
			{
				stageCurves_ = new int[] { 4, 4 };
			}
			if (stageRoads_.Length < 3)
			{
				stageRoads_ = new int[] { 0, 1, 2 };
			}
		}

		public override void NewGame()
		{
			bestTime_ = -1;
			highRank_ = -1;
		}

		public string GetFileName()
		{
			return fileName_;
		}

		public int GetRoad(int weather)
		{
			// 晴れ・曇りはいちばん多い路面
			int road = 0;
			for (int i = 1; i < stageRoads_.Length; i++)
			{
				if (stageRoads_[i] > stageRoads_[road])
				{
					road = i;
				}
			}
			return weather == 2 ? 1 : weather == 3 ? 2 : road;
		}

		public kairo.unity.ui.Image GetChart(bool small)
		{
			if (chart_ == null)
			{
				chart_ = kairo.unity.ui.Image.CreateImage(small ? 64 : 128, small ? 64 : 128);
			}
			return chart_;
		}

		public void DisposeChart()
		{
			chart_ = null;
		}

		public int GetChartPos(EntryData entry)
		{
			return chartPos_;
		}

		/** Course length for laps laps, as "1.2km" with the given decimals. */
		public string GetCourseKm(int laps, int decimals)
		{
			long m = (long)stageDistance_ * laps;
			return Util.GetDecimalInt(m, 3, decimals) + "km";
		}

		public int GetTransportTraffic(EntryData entry)
		{
			return entry != null && entry.IsWorld() ? 1 : 0;
		}

		/** Qualifying time (ms) of a team's car: the course length over the car's top speed, for the preliminary grid. */
		public int GetPreliminary(EntryData entry, int team, Car car, bool random, Human human)
		{
			int speed = car == null ? 100 : System.Math.Max(1, car.GetSpeck(1, true, true));
			int time = (int)((long)stageDistance_ * 3600L / speed);
			return random ? time + Util.Random(System.Math.Max(1, time / 50)) : time;
		}

		public override void Serialize(OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, bestTime_);
			kairo.unity.util.StreamUtil.WriteInt(os, highRank_);
		}

		public override void Deserialize(InputStream s)
		{
			bestTime_ = kairo.unity.util.StreamUtil.ReadInt(s);
			highRank_ = kairo.unity.util.StreamUtil.ReadInt(s);
		}
	}
}
