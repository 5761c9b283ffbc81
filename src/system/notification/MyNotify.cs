// プッシュ通知で届く値("medal_<item>", "evt_<id>_<id>")。この環境には何も届かない
using System.Collections.Generic;

namespace system.notification
{
	public class MyNotify
	{
		private static MyNotify instance_;
		private readonly List<string> values_ = new List<string>();

		public static MyNotify GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyNotify();
			}
			return instance_;
		}

		public int GetValuesNum()
		{
			lock (values_) return values_.Count;
		}

		public string GetValue(int index)
		{
			lock (values_) return values_[index];
		}

		/** Removes the values at the given indices. */
		public void RemoveValues(int[] indices)
		{
			lock (values_)
			{
				// Sorting, then removing from the highest index, keeps earlier removals from
				// shifting later ones: indices [3,1] on five values remove 3, then 1. Out-of-range
				// indices are skipped, and a repeated index removes two values.
				var sorted = new List<int>(indices);
				sorted.Sort();
				for (int i = sorted.Count - 1; i >= 0; i--)
					if (sorted[i] >= 0 && sorted[i] < values_.Count)
					{
						values_.RemoveAt(sorted[i]);
					}
			}
		}
	}
}
