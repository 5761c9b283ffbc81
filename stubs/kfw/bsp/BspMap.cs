// Stand-in for the maker's framework: a grid of cells for finding the objects inside a rectangle.
using System.Collections.Generic;

namespace kfw.bsp
{
	public class BspMap<T> where T : class
	{
		private readonly float cellW_, cellH_;
		private readonly Dictionary<long, List<T>> cells_ = new Dictionary<long, List<T>>();
		private readonly Dictionary<T, BspKey> keys_ = new Dictionary<T, BspKey>(ReferenceEqualityComparer.Instance);
		private long order_;

		public BspMap(float cellWidth, float cellHeight)
		{
			cellW_ = cellWidth > 0 ? cellWidth : 1;
			cellH_ = cellHeight > 0 ? cellHeight : 1;
		}

		public int Size() { return keys_.Count; }

		private static long Cell(int cx, int cy) { return ((long)cx << 32) ^ (uint)cy; }

		/** Adds (or moves) an IBspObject by its bounding circle. */
		public void Add(T obj)
		{
			IBspObject o = (IBspObject)obj;
			float r = o.GetHitRadius();
			Add(obj, o.GetBoundingCircleX() - r, o.GetBoundingCircleY() - r, r * 2, r * 2);
		}

		/** Adds by a rectangle; an object already here is moved. */
		public void Add(T obj, float x, float y, float w, float h)
		{
			BspKey key;
			if (keys_.TryGetValue(obj, out key)) Unlink(obj, key);
			else { key = new BspKey(); key.map_ = this; key.order_ = order_++; keys_[obj] = key; }
			key.x_ = x; key.y_ = y; key.w_ = w; key.h_ = h;
			key.cx0_ = (int)System.Math.Floor(x / cellW_);
			key.cy0_ = (int)System.Math.Floor(y / cellH_);
			key.cx1_ = (int)System.Math.Floor((x + w) / cellW_);
			key.cy1_ = (int)System.Math.Floor((y + h) / cellH_);
			for (int cy = key.cy0_; cy <= key.cy1_; cy++)
				for (int cx = key.cx0_; cx <= key.cx1_; cx++)
				{
					List<T> l;
					if (!cells_.TryGetValue(Cell(cx, cy), out l)) cells_[Cell(cx, cy)] = l = new List<T>();
					l.Add(obj);
				}
			if (obj is IBspObject b) b.SetBspKey(key);
		}

		/** Moves an IBspObject to where its bounding circle is now. */
		public void Update(T obj) { Add(obj); }

		public void Remove(T obj)
		{
			BspKey key;
			if (!keys_.TryGetValue(obj, out key)) return;
			Unlink(obj, key);
			keys_.Remove(obj);
			if (obj is IBspObject b) b.SetBspKey(null);
		}

		private void Unlink(T obj, BspKey key)
		{
			for (int cy = key.cy0_; cy <= key.cy1_; cy++)
				for (int cx = key.cx0_; cx <= key.cx1_; cx++)
				{
					List<T> l;
					if (cells_.TryGetValue(Cell(cx, cy), out l)) l.Remove(obj);
				}
		}

		public void Clear()
		{
			foreach (T o in keys_.Keys)
				if (o is IBspObject b) b.SetBspKey(null);
			keys_.Clear();
			cells_.Clear();
		}

		/** The objects whose area meets the rectangle, in the order they were added; returns their count. */
		public int GetRange(float x, float y, float w, float h, out T[] result)
		{
			var found = new List<T>();
			var seen = new HashSet<T>(ReferenceEqualityComparer.Instance);
			int cx0 = (int)System.Math.Floor(x / cellW_), cy0 = (int)System.Math.Floor(y / cellH_);
			int cx1 = (int)System.Math.Floor((x + w) / cellW_), cy1 = (int)System.Math.Floor((y + h) / cellH_);
			for (int cy = cy0; cy <= cy1; cy++)
				for (int cx = cx0; cx <= cx1; cx++)
				{
					List<T> l;
					if (!cells_.TryGetValue(Cell(cx, cy), out l)) continue;
					foreach (T o in l)
					{
						BspKey k = keys_[o];
						if (k.x_ <= x + w && x <= k.x_ + k.w_ && k.y_ <= y + h && y <= k.y_ + k.h_ && seen.Add(o)) found.Add(o);
					}
				}
			found.Sort((a, b) => keys_[a].order_.CompareTo(keys_[b].order_));
			result = found.ToArray();
			return result.Length;
		}
	}
}
