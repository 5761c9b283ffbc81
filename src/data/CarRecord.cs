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
			driver_ = driver == null ? -1 : driver.id_;
			date_ = main.AppData.GetTimeMillis();
		}

		public CarData GetData()
		{
			return main.AppData.GetInstance().carData_[carId_];
		}
	}
}
