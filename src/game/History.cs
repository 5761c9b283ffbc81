/*
 * Keeps a team history as one record list per RecordType, indexed by the enum value, and stamps
 * each record with an increasing id and the current time. Add does nothing while stop_ is set,
 * except through Moving, which lifts it for one record. GetRecord finds the first record whose
 * arguments start with a given prefix, and Friend uses it to avoid duplicates. Serialize writes
 * the lists by kind; Deserialize rebuilds them, taking each record's type from its list position.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// チームの歴史: 種類ごとの日付付きの記録(records_[(int)kind])、止めていない間だけ記録
	public class History
	{
		/// <summary>
		/// Each value's position is both its index in records_ and the kind number written by
		/// Serialize.
		/// </summary>
		public enum RecordType
		{
			Rank, Moving, Employ, LayOff, MakeCar, Build, Entry, Victory, Start,
			Destroy, Sponsor, License, Research, Friend,
		}

		public class Record
		{
			public int id_;
			public RecordType type_;
			public long date_;
			public int[] args_;
			public string str_;
			public CarRecord car_;
		}

		public List<Record>[] records_;
		public bool stop_;
		/// <summary>
		/// Saved with the records, so ids keep increasing across loads.
		/// </summary>
		int nextId_;

		public History()
		{
			records_ = new List<Record>[Enum.GetValues(typeof(RecordType)).Length];
			for (int i = 0; i < records_.Length; i++)
			{
				records_[i] = new List<Record>();
			}
			// A new history always begins with a Start record, since stop_ is false at this point.
			Add(RecordType.Start, null);
		}

		public Record Add(RecordType type, int[] args, string str = null, CarRecord car = null)
		{
			if (stop_)
			{
				// Returns null while stopped, so callers must not rely on getting a record.
				return null;
			}
			Record r = new Record();
			r.id_ = nextId_++;
			r.type_ = type;
			r.date_ = AppData.GetTimeMillis();
			// A null args becomes an empty array, so GetRecord and Serialize can always read
			// Length.
			r.args_ = args ?? new int[0];
			r.str_ = str;
			r.car_ = car;
			records_[(int)type].Add(r);
			return r;
		}

		// その種類で引数がargsで始まる最初の記録
		public Record GetRecord(RecordType type, int[] args)
		{
			foreach (Record r in records_[(int)type]) {
				// A record with fewer arguments than the query never matches; with {5, 2} stored,
				// the query {5} matches and an empty query matches the first record.
				bool match = r.args_.Length >= args.Length;
				for (int i = 0; match && i < args.Length; i++)
				{
					match = r.args_[i] == args[i];
				}
				if (match)
				{
					return r;
				}
			}
			return null;
		}

		public void License(LicenseData license, Car car, Character driver)
		{
			// A car record is attached only when a car is given.
			Add(RecordType.License, new int[] { license.id_ }, null, car == null ? null : new CarRecord(CarRecord.Type.Entry, car, driver));
		}

		public void Victory(EntryData entry, Car car, Character driver)
		{
			Add(RecordType.Victory, new int[] { entry.id_ }, null, car == null ? null : new CarRecord(CarRecord.Type.Entry, car, driver));
		}

		public void Destroy(EntryData entry, Car car, Character driver)
		{
			// Needs a car; a missing entry or driver is stored as -1.
			Add(RecordType.Destroy, new int[] { car.GetData().id_, entry == null ? -1 : entry.id_, driver == null ? -1 : driver.id_ });
		}

		public void Friend(int friendId, string name, Owner owner)
		{
			// A friend id already recorded is not logged again.
			if (GetRecord(RecordType.Friend, new int[] { friendId }) != null)
			{
				return;
			}
			Add(RecordType.Friend, new int[] { friendId }, name);
		}

		// stop_中でも記録: RoomLevelUpは作り直しのため履歴を止めた直後に移転を記録する
		public void Moving(int level)
		{
			bool stop = stop_;
			stop_ = false;
			Add(RecordType.Moving, new int[] { level });
			// The previous stop_ value is restored whether it was on or off.
			stop_ = stop;
		}

		public void Sponsor(SponsorData sponsor)
		{
			Add(RecordType.Sponsor, new int[] { sponsor.id_ });
		}

		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, nextId_);
			StreamUtil.WriteInt(os, records_.Length);
			foreach (List<Record> list in records_) {
				StreamUtil.WriteInt(os, list.Count);
				foreach (Record r in list) {
					StreamUtil.WriteInt(os, r.id_);
					StreamUtil.WriteLong(os, r.date_);
					StreamUtil.WriteInt(os, r.args_.Length);
					foreach (int a in r.args_)
					{
						StreamUtil.WriteInt(os, a);
					}
					StreamUtil.WriteBoolean(os, r.str_ != null);
					if (r.str_ != null)
					{
						StreamUtil.WriteString(os, r.str_);
					}
					StreamUtil.WriteBoolean(os, r.car_ != null);
					if (r.car_ != null) {
						// The record type is not written, since the list position already gives
						// it.
						StreamUtil.WriteInt(os, (int)r.car_.type_);
						StreamUtil.WriteInt(os, r.car_.carId_);
						StreamUtil.WriteInt(os, r.car_.color_);
						StreamUtil.WriteInt(os, r.car_.grade_);
						StreamUtil.WriteInt(os, r.car_.driver_);
						StreamUtil.WriteInt(os, r.car_.time_);
						StreamUtil.WriteLong(os, r.car_.date_);
					}
				}
			}
		}

		public void Deserialize(InputStream s)
		{
			// Existing lists are emptied first, so loading replaces the history.
			foreach (List<Record> list in records_)
			{
				list.Clear();
			}
			nextId_ = StreamUtil.ReadInt(s);
			int kinds = StreamUtil.ReadInt(s);
			for (int k = 0; k < kinds; k++) {
				int n = StreamUtil.ReadInt(s);
				for (int i = 0; i < n; i++) {
					Record r = new Record();
					r.type_ = (RecordType)k;
					r.id_ = StreamUtil.ReadInt(s);
					r.date_ = StreamUtil.ReadLong(s);
					r.args_ = new int[StreamUtil.ReadInt(s)];
					for (int j = 0; j < r.args_.Length; j++)
					{
						r.args_[j] = StreamUtil.ReadInt(s);
					}
					if (StreamUtil.ReadBoolean(s))
					{
						r.str_ = StreamUtil.ReadString(s);
					}
					if (StreamUtil.ReadBoolean(s)) {
						// Built empty and then filled field by field from the stream.
						CarRecord c = new CarRecord(CarRecord.Type.Entry, null, null);
						c.type_ = (CarRecord.Type)StreamUtil.ReadInt(s);
						c.carId_ = StreamUtil.ReadInt(s);
						c.color_ = StreamUtil.ReadInt(s);
						c.grade_ = StreamUtil.ReadInt(s);
						c.driver_ = StreamUtil.ReadInt(s);
						c.time_ = StreamUtil.ReadInt(s);
						c.date_ = StreamUtil.ReadLong(s);
						r.car_ = c;
					}
					// Kinds beyond the current enum are still read to keep the stream aligned,
					// then dropped.
					if (k < records_.Length)
					{
						records_[k].Add(r);
					}
				}
			}
		}
	}
}
