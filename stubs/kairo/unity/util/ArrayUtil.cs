// Stand-in for the maker's framework: array sorting and swapping helpers.
using System.Collections.Generic;

namespace kairo.unity.util
{
	public static class ArrayUtil
	{
		/** Called instead of swapping the list itself, with the two indices to swap. */
		public delegate void ChangeMethod(int x, int y);
		/** Negative when a comes before b, positive when after. */
		public delegate long CompareMethod<T>(T a, T b);

		public static T MakeArray<T>(params int[] lengths) { return java.util.JTool.MakeArray<T>(lengths); }

		public static void Change<T>(IList<T> a, int x, int y)
		{
			T t = a[x];
			a[x] = a[y];
			a[y] = t;
		}

		public static void Change(java.util.Vector v, int x, int y)
		{
			object t = v.ElementAt(x);
			v.SetElementAt(v.ElementAt(y), x);
			v.SetElementAt(t, y);
		}

		public static void Sort<T>(IList<T> list, CompareMethod<T> compare) { Sort(list, compare, null); }

		/** Stable sort. With a change method the list is left alone and every swap goes through it. */
		public static void Sort<T>(IList<T> list, CompareMethod<T> compare, ChangeMethod change)
		{
			if (list == null) return;
			System.Comparison<T> cmp = compare != null ? (a, b) => System.Math.Sign(compare(a, b)) : Comparer<T>.Default.Compare;
			if (change == null)
			{
				var tmp = new List<T>(list);
				var sorted = new List<T>(System.Linq.Enumerable.OrderBy(tmp, x => x, Comparer<T>.Create(cmp)));
				for (int i = 0; i < sorted.Count; i++) list[i] = sorted[i];
				return;
			}
			var work = new List<T>(list);
			for (int i = 1; i < work.Count; i++)
			{
				for (int j = i; j > 0 && cmp(work[j - 1], work[j]) > 0; j--)
				{
					T t = work[j - 1]; work[j - 1] = work[j]; work[j] = t;
					change(j - 1, j);
				}
			}
		}

		public static void QuickSort<T>(IList<T> list, CompareMethod<T> compare, ChangeMethod change) { Sort(list, compare, change); }
	}
}
