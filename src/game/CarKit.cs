/*
 * Boxes a garage car for the Store. It keeps a parts-free copy of the car (body_) plus the model,
 * name, color, level, grade and experience, and stores durability as a percentage. GetCar unpacks
 * by copying body_, or by building a new car from the model when there is no body, then overlays
 * the box fields, so the box values win. Serialize writes the box fields first and the optional
 * body last, matching Deserialize.
 */
using System;
using System.Collections.Generic;
using java.io;
using kairo.unity.util;
using data;
using main;

namespace game
{
	// 倉庫に置く箱入りの車: 詰めた時の車(性能固定)、箱にはモデル・名前・外見・レベル・グレード
	public class CarKit
	{
		public CarData car_;
		public string name_ = "";
		public string realName_;
		public int color_;
		public int grade_;
		public int level_ = 1;
		public int exp_;
		/// <summary>
		/// Percent (0 to 100) of the durability limit at packing time.
		/// </summary>
		public int duraRatio_ = 100;
		public bool lock_;
		public bool isLots_;
		Car body_;

		public CarKit()
		{
		}

		public CarKit(Car car)
		{
			// 箱には素の車だけ: パーツは持ち主に残る
			body_ = new Car(car);
			// Gives the copy empty slots of the same length.
			body_.parts_ = new Parts[car.parts_.Length];
			body_.state_ = Car.OWN;
			body_.analyzeData_ = 0;
			body_.devKit_ = null;
			car_ = car.GetData();
			name_ = car.name_;
			color_ = car.color_;
			grade_ = car.grade_;
			level_ = car.level_;
			exp_ = car.exp_;
			lock_ = car.lock_;
			isLots_ = car.isLots_;
			int max = car.GetSpeck(Car.SP_MAX_DURABILITY, true, true);
			// 250 of 500 gives 50; a limit of 0 or less gives 100.
			duraRatio_ = max <= 0 ? 100 : Math.Max(0, Math.Min(100, car.durability_ * 100 / max));
		}

		public CarKit(CarKit src)
		{
			// The body is deep-copied, not shared.
			body_ = src.body_ == null ? null : new Car(src.body_);
			car_ = src.car_;
			name_ = src.name_;
			realName_ = src.realName_;
			color_ = src.color_;
			grade_ = src.grade_;
			level_ = src.level_;
			exp_ = src.exp_;
			duraRatio_ = src.duraRatio_;
			lock_ = src.lock_;
			isLots_ = src.isLots_;
		}

		public CarData GetData()
		{
			return car_;
		}

		// 開封する車: 詰めた車に箱の名前・外見・レベル・グレードを付ける
		public Car GetCar()
		{
			// Without a body, the car gets id -1 and is built from car_, which must be set.
			Car c = body_ != null ? new Car(body_) : new Car(-1, color_, car_.id_);
			c.name_ = name_;
			c.color_ = color_;
			c.grade_ = grade_;
			c.level_ = level_;
			c.exp_ = exp_;
			// An unpacked car always starts unlocked.
			c.lock_ = false;
			c.isLots_ = isLots_;
			// The ratio is re-applied to the unpacked limit: 50% of 600 gives 300.
			c.durability_ = c.GetSpeck(Car.SP_MAX_DURABILITY, true, true) * duraRatio_ / 100;
			return c;
		}

		public string GetName(bool withGrade)
		{
			return withGrade ? Car.GetEvolutionName(car_, name_, grade_) : name_;
		}

		public BodyStyleData GetBodyStyle()
		{
			return car_.GetBodyStyle();
		}

		public int GetRank()
		{
			return (int)car_.GetRank();
		}

		public int GetBox()
		{
			return GetRank();
		}

		public int GetWeight()
		{
			// Unpacks a full copy on each call.
			return GetCar().GetWeight();
		}

		public int GetLevelMax()
		{
			return 30 + grade_ * 10;
		}

		public int GetGradeLimit()
		{
			return Car.GRADE_LIMIT;
		}

		public List<DataPack> GetEvolutionCars()
		{
			List<DataPack> r = new List<DataPack>();
			foreach (Car c in AppData.GetInstance().garage_) {
				// Unlike Car's version, any OWN, unlocked car of this model qualifies; only this
				// kit itself is excluded.
				if (c.GetData() == car_ && c.state_ == Car.OWN && !c.lock_)
				{
					r.Add(new DataPack(c));
				}
			}
			foreach (DataPack d in Store.GetInstance().kits_) {
				CarKit k = d.Get<CarKit>();
				if (k != null && k != this && !k.lock_ && k.car_ == car_)
				{
					r.Add(d);
				}
			}
			return r;
		}

		public int GetEvolutionCost()
		{
			return 5000 * (GetRank() + 1) * (grade_ + 1);
		}

		public long GetPrice()
		{
			int r = GetRank() + 1;
			return 10000L * r * r * (grade_ + 1);
		}

		public long GetPurchasePrice()
		{
			// Same formula as Car.GetSalePrice: a third of the price at level 1, plus 5 points per
			// level.
			return GetPrice() * (100 + (level_ - 1) * 5) / 300;
		}

		public int GetPoint()
		{
			return 0;
		}

		public int GetMedal()
		{
			return 0;
		}

		public void Serialize(OutputStream os)
		{
			// A null model is written as -1 and read back as null.
			StreamUtil.WriteInt(os, car_ == null ? -1 : car_.id_);
			StreamUtil.WriteString(os, name_);
			StreamUtil.WriteInt(os, color_);
			StreamUtil.WriteByte(os, (sbyte)grade_);
			StreamUtil.WriteShort(os, (short)level_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteByte(os, (sbyte)duraRatio_);
			StreamUtil.WriteBoolean(os, lock_);
			StreamUtil.WriteBoolean(os, isLots_);
			StreamUtil.WriteBoolean(os, body_ != null);
			if (body_ != null)
			{
				body_.Serialize(os);
			}
		}

		public void Deserialize(InputStream stream)
		{
			int id = StreamUtil.ReadInt(stream);
			car_ = id < 0 ? null : AppData.GetInstance().carData_[id];
			name_ = StreamUtil.ReadString(stream);
			color_ = StreamUtil.ReadInt(stream);
			grade_ = StreamUtil.ReadByte(stream);
			level_ = StreamUtil.ReadShort(stream);
			exp_ = StreamUtil.ReadInt(stream);
			duraRatio_ = StreamUtil.ReadByte(stream);
			lock_ = StreamUtil.ReadBoolean(stream);
			isLots_ = StreamUtil.ReadBoolean(stream);
			body_ = null;
			if (StreamUtil.ReadBoolean(stream)) {
				body_ = new Car();
				body_.Deserialize(stream);
			}
		}
	}
}
