using System.Collections.Generic;

namespace main
{
	/// <summary>Counts what the player spends or wins, per kind, for the session's records.</summary>
	public static class Counter
	{
		public enum Type { Lottery, MasterGP }

		static readonly Dictionary<Type, long> counts_ = new Dictionary<Type, long>();

		public static long CountUp(Type type, long value, object target = null)
		{
			counts_.TryGetValue(type, out long v);
			v += value;
			counts_[type] = v;
			return v;
		}

		public static long Get(Type type)
		{
			counts_.TryGetValue(type, out long v);
			return v;
		}
	}
}
