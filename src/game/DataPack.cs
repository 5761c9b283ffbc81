/*
 * Wraps one game value of any kind with a type code, a count and optional int options, so one list
 * can mix kinds. TypeOf sets the type from the object's runtime class, and Get<T> returns the
 * value typed, reading cars and kits as their model when asked. Ints, parts, cars, kits and owners
 * serialize their own contents. Every other kind writes only its table id and is looked up again
 * by type on load.
 */
using System;
using java.io;
using java.lang;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// 何か一つ(レコード, パーツ, 車, キット, 数値...)と種類・個数・オプション
	public class DataPack
	{
		public const int TYPE_PARTSDATA = 0;
		public const int TYPE_PARTS = 1;
		public const int TYPE_CARDATA = 2;
		public const int TYPE_CAR = 3;
		public const int TYPE_ITEM = 4;
		public const int TYPE_CHARACTER = 5;
		public const int TYPE_INT = 6;
		public const int TYPE_TECHNOLOGY = 7;
		public const int TYPE_SPONSOR = 8;
		public const int TYPE_CARKIT = 9;
		public const int TYPE_DRIVE = 10;
		public const int TYPE_HUMAN = 11;
		public const int TYPE_SKILL = 12;
		public const int TYPE_TRAINING = 13;
		public const int TYPE_BODYSTYLE = 14;
		public const int TYPE_LIMITED_LOTTERY = 15;
		public const int TYPE_OWNER = 16;
		public const int TYPE_PARTSTYPE = 17;
		public const int TYPE_OTHER = 18;

		public const int DATA_PARTS = TYPE_PARTS;
		public const int DATA_ITEM = TYPE_ITEM;
		public const int DATA_CAR_KIT = TYPE_CARKIT;

		public int type_ = -1;
		public object data_;
		/// <summary>
		/// -1 means no count has been set.
		/// </summary>
		public int num_ = -1;
		public int[] opt_;

		public DataPack()
		{
		}

		/// <summary>
		/// Passing a DataPack copies its fields instead of nesting it: data is shared, options are
		/// cloned.
		/// </summary>
		public DataPack(object data)
		{
			DataPack src = data as DataPack;
			if (src != null) {
				type_ = src.type_;
				data_ = src.data_;
				num_ = src.num_;
				opt_ = src.opt_ == null ? null : (int[])src.opt_.Clone();
				return;
			}
			data_ = data;
			type_ = TypeOf(data);
		}

		/// <summary>
		/// The first matching test wins; null gives -1 and anything unmatched gives TYPE_OTHER.
		/// </summary>
		public static int TypeOf(object o)
		{
			if (o == null)
			{
				return -1;
			}
			if (o is PartsData)
			{
				return TYPE_PARTSDATA;
			}
			if (o is Parts)
			{
				return TYPE_PARTS;
			}
			if (o is CarData)
			{
				return TYPE_CARDATA;
			}
			if (o is Car)
			{
				return TYPE_CAR;
			}
			if (o is ItemData)
			{
				return TYPE_ITEM;
			}
			if (o is Character)
			{
				return TYPE_CHARACTER;
			}
			if (o is int)
			{
				return TYPE_INT;
			}
			if (o is TechnologyData)
			{
				return TYPE_TECHNOLOGY;
			}
			if (o is SponsorData)
			{
				return TYPE_SPONSOR;
			}
			if (o is CarKit)
			{
				return TYPE_CARKIT;
			}
			if (o is DriveData)
			{
				return TYPE_DRIVE;
			}
			if (o is Human)
			{
				return TYPE_HUMAN;
			}
			if (o is SkillData)
			{
				return TYPE_SKILL;
			}
			if (o is TrainingData)
			{
				return TYPE_TRAINING;
			}
			if (o is BodyStyleData)
			{
				return TYPE_BODYSTYLE;
			}
			if (o is LimitedLotteryData)
			{
				return TYPE_LIMITED_LOTTERY;
			}
			if (o is Owner)
			{
				return TYPE_OWNER;
			}
			if (o is PartsTypeData)
			{
				return TYPE_PARTSTYPE;
			}
			return TYPE_OTHER;
		}

		public T Get<T>()
		{
			if (data_ is T)
			{
				return (T)data_;
			}
			// 開封した車(type 3)とキット(type 9)は車データとしても読む(SubForm2 TECH_UPGRADEの販売, CREATE_CARのキット)
			if (data_ is Car && typeof(T) == typeof(CarData))
			{
				return (T)(object)((Car)data_).GetData();
			}
			if (data_ is CarKit && typeof(T) == typeof(CarData))
			{
				return (T)(object)((CarKit)data_).GetData();
			}
			// Returns null or 0 when the value is not a T.
			return default(T);
		}

		public DataPack SetNum(int num)
		{
			num_ = num;
			return this;
		}

		public DataPack SetOption(params int[] opt)
		{
			// Keeps the caller's array itself.
			opt_ = opt;
			return this;
		}

		public string GetName()
		{
			switch (type_) {
			case TYPE_PARTSDATA: return Get<PartsData>().name_;
			case TYPE_PARTS: return Get<Parts>().GetName();
			case TYPE_CARDATA: return Get<CarData>().name_;
			case TYPE_CAR: return Get<Car>().name_;
			case TYPE_ITEM: return Get<ItemData>().name_;
			case TYPE_CHARACTER: return Get<Character>().name_;
			case TYPE_INT: return "" + Get<int>();
			case TYPE_TECHNOLOGY: return Get<TechnologyData>().name_;
			case TYPE_SPONSOR: return Get<SponsorData>().name_;
			case TYPE_CARKIT: return Get<CarKit>().GetName(true);
			case TYPE_DRIVE: return Get<DriveData>().name_;
			case TYPE_SKILL: return Get<SkillData>().name_;
			case TYPE_BODYSTYLE: return Get<BodyStyleData>().name_;
			case TYPE_PARTSTYPE: return Get<PartsTypeData>().name_;
			}
			// Limited-lottery data is named after the switch; anything else falls back to
			// ToString, or "" for null.
			if (data_ is LimitedLotteryData)
			{
				return ((LimitedLotteryData)data_).name_;
			}
			return data_ == null ? "" : data_.ToString();
		}

		/// <summary>
		/// The AppData table used to turn a saved id back into a record; null for kinds without
		/// one.
		/// </summary>
		static BaseData[] Table(int type)
		{
			AppData ap = AppData.GetInstance();
			switch (type) {
			case TYPE_PARTSDATA: return ap.partsData_;
			case TYPE_CARDATA: return ap.carData_;
			case TYPE_ITEM: return ap.itemData_;
			case TYPE_CHARACTER: return ap.characters_;
			case TYPE_TECHNOLOGY: return ap.technologyData_;
			case TYPE_SPONSOR: return ap.sponsorData_;
			case TYPE_DRIVE: return ap.driveData_;
			case TYPE_SKILL: return ap.skillData_;
			case TYPE_TRAINING: return ap.trainingData_;
			case TYPE_BODYSTYLE: return ap.bodyStyleData_;
			case TYPE_LIMITED_LOTTERY: return ap.limitedLotData_;
			case TYPE_PARTSTYPE: return ap.partsTypeData_;
			}
			return null;
		}

		// 種類・個数・オプション、次に本体: 表のレコードはid、他は自分のSerializeで
		// フラグは読む側のためストリームに残す
		public void Serialize(OutputStream os, bool full)
		{
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, num_);
			// A length of -1 marks null options, as distinct from an empty array.
			StreamUtil.WriteInt(os, opt_ == null ? -1 : opt_.Length);
			if (opt_ != null) {
				for (int i = 0; i < opt_.Length; i++)
				{
					StreamUtil.WriteInt(os, opt_[i]);
				}
			}
			// The flag does not change what follows; Deserialize reads it and discards it.
			StreamUtil.WriteBoolean(os, full);
			switch (type_) {
			case TYPE_INT: StreamUtil.WriteInt(os, Get<int>()); return;
			case TYPE_PARTS: Get<Parts>().Serialize(os); return;
			case TYPE_CAR: Get<Car>().Serialize(os); return;
			case TYPE_CARKIT: Get<CarKit>().Serialize(os); return;
			case TYPE_OWNER: Get<Owner>().Serialize(os); return;
			}
			// A value that is not a BaseData writes -1 and loads back as null.
			BaseData b = data_ as BaseData;
			StreamUtil.WriteInt(os, b == null ? -1 : b.id_);
		}

		public void Serialize(OutputStream os)
		{
			Serialize(os, true);
		}

		public void Deserialize(InputStream stream)
		{
			type_ = StreamUtil.ReadInt(stream);
			num_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadInt(stream);
			opt_ = null;
			if (n >= 0) {
				opt_ = new int[n];
				for (int i = 0; i < n; i++)
				{
					opt_[i] = StreamUtil.ReadInt(stream);
				}
			}
			StreamUtil.ReadBoolean(stream);
			data_ = null;
			switch (type_) {
			case TYPE_INT: data_ = StreamUtil.ReadInt(stream); return;
			case TYPE_PARTS: { Parts o = new Parts(); o.Deserialize(stream); data_ = o; return; }
			case TYPE_CAR: { Car o = new Car(); o.Deserialize(stream); data_ = o; return; }
			case TYPE_CARKIT: { CarKit o = new CarKit(); o.Deserialize(stream); data_ = o; return; }
			case TYPE_OWNER: { Owner o = new Owner(); o.Deserialize(stream); data_ = o; return; }
			}
			int id = StreamUtil.ReadInt(stream);
			BaseData[] table = Table(type_);
			// A missing table or an out-of-range id leaves data_ null.
			if (table != null && id >= 0 && id < table.Length)
			{
				data_ = table[id];
			}
		}
	}
}
