/*
 * Reads tab-separated data rows cell by cell, and writes and reads int arrays in a save stream.
 * Tsv keeps a cursor that each read moves one cell on, so the calls must follow the row's column
 * order. Ser writes each array as its length followed by its values, and a nested array as a count
 * followed by each inner array in that form.
 */
using kairo.unity.util;

namespace data
{
	/** Reads the cells of one tab-separated data row in order; a missing or empty cell gives the default. */
	public class Tsv
	{
		private string[] cells_;
		private int pos_;

		public Tsv(string row)
		{
			cells_ = StringUtil.Split(row, "\t");
		}

		public string Str(string def = "")
		{
			string s = pos_ < cells_.Length ? cells_[pos_] : null;
			// The cursor moves even past the last cell, so later columns stay aligned and keep
			// giving their defaults.
			pos_++;
			return string.IsNullOrEmpty(s) ? def : s.Replace("\\n", "\n");
		}

		public int Int(int def = 0)
		{
			string s = Str(null);
			return s == null ? def : java.lang.JInteger.ParseInt(s.Trim());
		}

		public long Long(long def = 0)
		{
			string s = Str(null);
			return s == null ? def : long.Parse(s.Trim());
		}

		public bool Bool()
		{
			return Int() != 0;
		}

		public int[] Ints()
		{
			return main.Util.GetIntArray(Str(null));
		}

		/** Lists of int lists: "1,2;3,4" gives {{1,2},{3,4}}. */
		public int[][] Ints2()
		{
			return EventData.ReadScript(Str(null));
		}
	}
}
namespace data
{
	/** Save helpers shared by the records. */
	public static class Ser
	{
		public static void Ints(java.io.OutputStream os, int[] a)
		{
			// A length of -1 marks null, so reading gives back null rather than an empty array.
			kairo.unity.util.StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null)
			{
				foreach (int v in a)
				{
					kairo.unity.util.StreamUtil.WriteInt(os, v);
				}
			}
		}

		public static int[] Ints(java.io.InputStream s)
		{
			int n = kairo.unity.util.StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			int[] a = new int[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = kairo.unity.util.StreamUtil.ReadInt(s);
			}
			return a;
		}

		public static void Ints2(java.io.OutputStream os, int[][] a)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, a == null ? -1 : a.Length);
			if (a != null)
			{
				foreach (int[] v in a)
				{
					Ints(os, v);
				}
			}
		}

		public static int[][] Ints2(java.io.InputStream s)
		{
			int n = kairo.unity.util.StreamUtil.ReadInt(s);
			if (n < 0)
			{
				return null;
			}
			int[][] a = new int[n][];
			for (int i = 0; i < n; i++)
			{
				a[i] = Ints(s);
			}
			return a;
		}

		/** Copies the saved values over the current ones, as far as both reach. */
		public static void Over(int[] dst, int[] src)
		{
			if (dst != null && src != null)
			{
				// For example, a saved array of 3 over a current one of 5 replaces the first 3
				// values and keeps the last 2.
				System.Array.Copy(src, dst, System.Math.Min(dst.Length, src.Length));
			}
		}
	}
}
