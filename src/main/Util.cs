using System;
using System.Collections.Generic;
using kairo.unity.ui;

namespace main
{
	/// <summary>The game's small helpers: arrays, seeded random numbers, easing, digits and shadowed text.</summary>
	public static class Util
	{
		static long seed_ = (DateTime.UtcNow.Ticks ^ 0x5DEECE66DL) & ((1L << 48) - 1);

		/// <summary>Sets the seed of the game's random numbers and returns the previous one.</summary>
		public static long Randomize(long seed)
		{
			long old = seed_;
			seed_ = (seed ^ 0x5DEECE66DL) & ((1L << 48) - 1);
			return old ^ 0x5DEECE66DL;
		}

		static int Next(int bits)
		{
			seed_ = (seed_ * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
			return (int)((ulong)seed_ >> (48 - bits));
		}

		/// <summary>A number from 0 to n - 1 (0 when n is 0 or less).</summary>
		public static int Random(int n)
		{
			if (n <= 0)
			{
				return 0;
			}
			return (int)(((long)Next(31) * n) >> 31);
		}

		public static float Random(float n)
		{
			return Next(24) / (float)(1 << 24) * n;
		}

		/// <summary>Picks an index with a chance proportional to its weight.</summary>
		public static int RandomChoice(int[] ratios)
		{
			long total = 0;
			foreach (int r in ratios)
			{
				if (r > 0)
				{
					total += r;
				}
			}
			if (total <= 0)
			{
				return 0;
			}
			long v = (long)(((ulong)(uint)Next(31) << 1 | (uint)Next(1)) % (ulong)total);
			for (int i = 0; i < ratios.Length; i++)
			{
				if (ratios[i] <= 0)
				{
					continue;
				}
				v -= ratios[i];
				if (v < 0)
				{
					return i;
				}
			}
			return ratios.Length - 1;
		}

		/// <summary>Picks an index of the list with a chance proportional to the weight of each element.</summary>
		public static int RandomChoice<T>(IList<T> items, Func<T, int> weight)
		{
			int[] ratios = new int[items.Count];
			for (int i = 0; i < ratios.Length; i++)
			{
				ratios[i] = weight(items[i]);
			}
			return RandomChoice(ratios);
		}

		public static int RandomChoice(float[] ratios)
		{
			float total = 0;
			foreach (float r in ratios)
			{
				if (r > 0)
				{
					total += r;
				}
			}
			if (total <= 0)
			{
				return 0;
			}
			float v = Random(total);
			for (int i = 0; i < ratios.Length; i++)
			{
				if (ratios[i] <= 0)
				{
					continue;
				}
				v -= ratios[i];
				if (v < 0)
				{
					return i;
				}
			}
			return ratios.Length - 1;
		}

		public static void ArrayChange<T>(T[] ary, int a, int b)
		{
			T t = ary[a];
			ary[a] = ary[b];
			ary[b] = t;
		}

		public static void ArrayChange<T>(List<T> ary, int a, int b)
		{
			T t = ary[a];
			ary[a] = ary[b];
			ary[b] = t;
		}

		public static void ArrayChange<T>(java.util.Vector<T> ary, int a, int b)
		{
			T t = ary.ElementAt(a);
			ary.SetElementAt(ary.ElementAt(b), a);
			ary.SetElementAt(t, b);
		}

		public static T[] ArrayCopy<T>(T[] ary)
		{
			return ary == null ? null : (T[])ary.Clone();
		}

		public static T[] ArrayExpand<T>(T[] ary, int length)
		{
			T[] res = new T[length];
			if (ary != null)
			{
				Array.Copy(ary, res, Math.Min(ary.Length, length));
			}
			return res;
		}

		public static T[] ArrayRemove<T>(T[] ary, int index)
		{
			T[] res = new T[ary.Length - 1];
			Array.Copy(ary, 0, res, 0, index);
			Array.Copy(ary, index + 1, res, index, ary.Length - index - 1);
			return res;
		}

		public static void ArrayInit<T>(T[] ary, T value)
		{
			if (ary == null)
			{
				return;
			}
			for (int i = 0; i < ary.Length; i++)
			{
				ary[i] = value;
			}
		}

		public static void ArrayInit<T>(T[][] ary, T value)
		{
			if (ary == null)
			{
				return;
			}
			foreach (T[] a in ary)
			{
				ArrayInit(a, value);
			}
		}

		/// <summary>Shifts the array one place (toward the end when forward) and puts value in the freed slot.</summary>
		public static void ArrayShift<T>(T[] ary, bool forward, T value)
		{
			if (ary == null || ary.Length == 0)
			{
				return;
			}
			if (forward)
			{
				Array.Copy(ary, 0, ary, 1, ary.Length - 1);
				ary[0] = value;
			}
			else
			{
				Array.Copy(ary, 1, ary, 0, ary.Length - 1);
				ary[ary.Length - 1] = value;
			}
		}

		/// <summary>Index of value in ary between start and end (-1 = to the end), or -1.</summary>
		public static int Search<T>(T[] ary, T value, int start = 0, int end = -1)
		{
			if (ary == null)
			{
				return -1;
			}
			if (end < 0 || end > ary.Length)
			{
				end = ary.Length;
			}
			for (int i = Math.Max(0, start); i < end; i++)
			{
				if (EqualityComparer<T>.Default.Equals(ary[i], value))
				{
					return i;
				}
			}
			return -1;
		}

		public static int[] IntegerVectorToIntAry(java.util.Vector<object> vector)
		{
			int[] res = new int[vector.Size()];
			for (int i = 0; i < res.Length; i++)
			{
				object o = vector.ElementAt(i);
				res[i] = o is java.lang.JInteger ji ? ji.IntValue() : Convert.ToInt32(o);
			}
			return res;
		}

		/// <summary>Parses the comma-separated integers of a data cell ("" gives an empty array).</summary>
		public static int[] GetIntArray(string text)
		{
			if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
			{
				return new int[0];
			}
			string[] cells = text.Split(',');
			List<int> res = new List<int>();
			foreach (string c in cells)
			{
				string t = c.Trim();
				if (t.Length == 0)
				{
					continue;
				}
				res.Add(int.Parse(t, System.Globalization.CultureInfo.InvariantCulture));
			}
			return res.ToArray();
		}

		public static int GetNumFigures(long value)
		{
			if (value < 0)
			{
				value = -value;
			}
			int n = 1;
			while (value >= 10)
			{
				value /= 10;
				n++;
			}
			return n;
		}

		/// <summary>Rounds to the two leading figures: 12345 gives 12000.</summary>
		public static long GetRoundValue(long value)
		{
			long sign = value < 0 ? -1 : 1;
			long v = value * sign;
			long unit = 1;
			while (v / unit >= 100)
			{
				unit *= 10;
			}
			return sign * ((v + unit / 2) / unit * unit);
		}

		public static int GetRoundValue(int value)
		{
			return (int)GetRoundValue((long)value);
		}

		/// <summary>value read as a fixed-point number with decimals figures, shown with show figures after the point.</summary>
		public static string GetDecimalInt(long value, int decimals, int show)
		{
			long div = 1;
			for (int i = 0; i < decimals; i++)
			{
				div *= 10;
			}
			string sign = value < 0 ? "-" : "";
			long abs = Math.Abs(value);
			string res = sign + (abs / div);
			if (show > 0)
			{
				string frac = (abs % div).ToString().PadLeft(decimals, '0');
				res += "." + frac.Substring(0, Math.Min(show, frac.Length));
			}
			return res;
		}

		/// <summary>The signed shortest step from a to b on a circle of the given size.</summary>
		public static int GetCircularDifference(int a, int b, int size)
		{
			if (size <= 0)
			{
				return b - a;
			}
			int d = ((b - a) % size + size) % size;
			if (d > size / 2)
			{
				d -= size;
			}
			return d;
		}

		public static float GetCircularDifference(float a, float b, float size)
		{
			if (size <= 0)
			{
				return b - a;
			}
			float d = ((b - a) % size + size) % size;
			if (d > size / 2)
			{
				d -= size;
			}
			return d;
		}

		static float EaseRatio(float r, float type)
		{
			if (r <= 0)
			{
				return 0;
			}
			if (r >= 1)
			{
				return 1;
			}
			if (type == 0)
			{
				return r;
			}
			// 正の種別は終わりで減速、値が大きいほど強い(100=2次)
			float p = 1 + Math.Abs(type) / 100f;
			return type > 0 ? 1 - (float)Math.Pow(1 - r, p) : (float)Math.Pow(r, p);
		}

		/// <summary>From start to end over time steps, at step t, with the easing type.</summary>
		public static int Easing2(int start, int end, int time, int t, int type)
		{
			if (time <= 0)
			{
				return end;
			}
			return start + (int)Math.Round((end - start) * EaseRatio(t / (float)time, type));
		}

		public static float Easing2(float start, float end, float time, float t, float type)
		{
			if (time <= 0)
			{
				return end;
			}
			return start + (end - start) * EaseRatio(t / time, type);
		}

		public static void DrawStringShadow(Graphics g, string text, float x, float y, int shadowColor, int anchor = 0)
		{
			int color = g.GetColor();
			g.SetColor(shadowColor);
			g.DrawString(text, x + 1, y + 1, anchor);
			g.SetColor(color);
			g.DrawString(text, x, y, anchor);
		}

		public static void DrawTextShadow(Graphics g, string text, float x, float y, float width, int shadowColor, int anchor = 0)
		{
			int color = g.GetColor();
			g.SetColor(shadowColor);
			g.DrawText(text, x + 1, y + 1, width, anchor);
			g.SetColor(color);
			g.DrawText(text, x, y, width, anchor);
		}

		/// <summary>Fills the rectangle with a vertical gradient from top to bottom colour.</summary>
		public static void FillVerticalRect(Graphics g, float x, float y, float w, float h, int top, int bottom)
		{
			if (h <= 0)
			{
				return;
			}
			int color = g.GetColor();
			for (int i = 0; i < (int)h; i++)
			{
				g.SetColor(LerpColor(top, bottom, h <= 1 ? 0 : i / (h - 1)));
				g.FillRect(x, y + i, w, 1);
			}
			g.SetColor(color);
		}

		static int LerpColor(int a, int b, float r)
		{
			int res = 0;
			for (int s = 0; s < 32; s += 8)
			{
				int ca = (a >> s) & 0xFF, cb = (b >> s) & 0xFF;
				res |= ((int)(ca + (cb - ca) * r) & 0xFF) << s;
			}
			return res;
		}

		/// <summary>Draws a sprite with a glint sweeping over it once per period frames.</summary>
		public static void DrawShine(Graphics g, float x, float y, Seb seb, int frame, int counter, float scale, int period, float strength)
		{
			seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
			if (period <= 0)
			{
				return;
			}
			int phase = counter % period;
			if (phase < period / 2)
			{
				g.PushBlendMode(1, 255, 255, 255, (int)(Easing2(0, 128, period / 2, phase, 0) * strength));
				seb.DrawFrame(g, x, y, seb.GetManager().img, frame, -1);
				g.PopBlendMode();
			}
		}
	}

	/// <summary>The maker's extension members on numbers (clamps and zero-padded text).</summary>
	public static class NumberExtensions
	{
		public static int ClampMax(this int v, int max)
		{
			return v > max ? max : v;
		}

		public static int ClampMin(this int v, int min)
		{
			return v < min ? min : v;
		}

		public static long ClampMax(this long v, long max)
		{
			return v > max ? max : v;
		}

		public static long ClampMin(this long v, long min)
		{
			return v < min ? min : v;
		}

		public static float ClampMax(this float v, float max)
		{
			return v > max ? max : v;
		}

		public static float ClampMin(this float v, float min)
		{
			return v < min ? min : v;
		}

		/// <summary>The number padded with leading zeros to width figures.</summary>
		public static string Format(this int v, int width, char fill = '0')
		{
			return v < 0 ? "-" + (-(long)v).ToString().PadLeft(width, fill) : v.ToString().PadLeft(width, fill);
		}

		public static string Format(this long v, int width, char fill = '0')
		{
			return v < 0 ? "-" + (-v).ToString().PadLeft(width, fill) : v.ToString().PadLeft(width, fill);
		}
	}
}
