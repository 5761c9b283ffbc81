/*
 * Keeps one entry's race results by circuit and a running team points table. AddRaceRecord stores
 * a race at the entry's next circuit, adds each team's race points into temas_ (appending teams
 * not seen before) and re-sorts the table. Serialize and Deserialize write and read progress_, the
 * table and the records in the same order.
 */
using java.io;
using kairo.unity.util;

namespace record
{
	/** Results of one entry: a RaceRecord per circuit and the standings temas_ rows {team, points}, best first. */
	public class EntryRecord
	{
		public RaceRecord[] records_;
		public int[][] temas_;
		public int progress_;

		public EntryRecord(int circuits, int[] teams)
		{
			records_ = new RaceRecord[circuits];
			temas_ = new int[teams.Length][];
			for (int i = 0; i < teams.Length; i++)
			{
				temas_[i] = new int[] { teams[i], 0 };
			}
		}

		public RaceRecord GetRaceRecord(int circuit)
		{
			return circuit < 0 || circuit >= records_.Length ? null : records_[circuit];
		}

		public void AddRaceRecord(RaceRecord rec, data.EntryData entry)
		{
			// The slot is entry.nextCircuit_ capped at the last index, so a value past the end
			// overwrites the last circuit. progress_ then counts slots up to it: nextCircuit_ 3
			// gives progress_ 4.
			int c = System.Math.Min(entry.nextCircuit_, records_.Length - 1);
			records_[c] = rec;
			progress_ = c + 1;
			foreach (int[] t in rec.teams_)
			{
				int[] row = null;
				foreach (int[] s in temas_)
				{
					if (s[0] == t[0])
					{
						row = s;
					}
				}
				if (row == null)
				{
					row = new int[] { t[0], 0 };
					temas_ = main.Util.ArrayExpand(temas_, temas_.Length + 1);
					temas_[temas_.Length - 1] = row;
				}
				row[1] += t[1];
			}
			System.Array.Sort(temas_, (a, b) => b[1] - a[1]);
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, progress_);
			data.Ser.Ints2(os, temas_);
			StreamUtil.WriteInt(os, records_.Length);
			foreach (RaceRecord r in records_)
			{
				StreamUtil.WriteBoolean(os, r != null);
				if (r != null)
				{
					r.Serialize(os);
				}
			}
		}

		public void Deserialize(InputStream s)
		{
			progress_ = StreamUtil.ReadInt(s);
			temas_ = data.Ser.Ints2(s);
			int n = StreamUtil.ReadInt(s);
			// The array keeps at least the constructor's circuit count, so a stream holding fewer
			// records still leaves every slot; unread slots stay null.
			RaceRecord[] recs = new RaceRecord[System.Math.Max(n, records_.Length)];
			for (int i = 0; i < n; i++)
			{
				if (StreamUtil.ReadBoolean(s))
				{
					recs[i] = new RaceRecord();
					recs[i].Deserialize(s);
				}
			}
			records_ = recs;
		}
	}
}
