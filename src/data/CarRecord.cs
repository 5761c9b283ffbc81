/*
 * Keeps one remembered car result: model, colour, grade, driver id, time and date. Write stores
 * these as a nullable int array followed, only when a record exists, by its long date. Read
 * follows that same order and returns null when the array is null. GetData looks up the model
 * through AppData's car table.
 */
using game;

namespace data
{
	/** A remembered car: its model, colour, grade, driver, time and date. */
	public class CarRecord
	{
		public enum Type { Entry, Fame }

		public Type type_;
		public int carId_;
		public int color_;
		public int grade_;
		public int driver_ = -1;
		public int time_;
		public long date_;

		public CarRecord(Type type, Car car, Character driver)
		{
			type_ = type;
			if (car != null)
			{
				carId_ = car.GetData().id_;
				color_ = car.color_;
				grade_ = car.grade_;
			}
			// -1 means no driver.
			driver_ = driver == null ? -1 : driver.id_;
			date_ = main.AppData.GetTimeMillis();
		}

		public static void Write(java.io.OutputStream os, CarRecord r)
		{
			// A null record writes a null array and no date, which is how Read knows to stop.
			Ser.Ints(os, r == null ? null : new int[] { (int)r.type_, r.carId_, r.color_, r.grade_, r.driver_, r.time_ });
			if (r != null)
			{
				kairo.unity.util.StreamUtil.WriteLong(os, r.date_);
			}
		}

		public static CarRecord Read(java.io.InputStream s)
		{
			int[] v = Ser.Ints(s);
			if (v == null)
			{
				return null;
			}
			// The constructor stamps the current time, but that is overwritten by the saved date
			// below.
			CarRecord r = new CarRecord((Type)v[0], null, null);
			r.carId_ = v[1];
			r.color_ = v[2];
			r.grade_ = v[3];
			r.driver_ = v[4];
			r.time_ = v[5];
			r.date_ = kairo.unity.util.StreamUtil.ReadLong(s);
			return r;
		}

		public CarData GetData()
		{
			return main.AppData.GetInstance().carData_[carId_];
		}
	}
}
