// Stand-in for the maker's Java layer: java.util.Vector (a plain Vector is a Vector<object>).
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	/// <summary>
	/// These methods take no lock, unlike Java's synchronized Vector.
	/// </summary>
	public class Vector<T> : IEnumerable<T>
	{
		protected readonly List<T> list_ = new List<T>();

		public int Size() { return list_.Count; }
		public bool IsEmpty() { return list_.Count == 0; }
		public void Add(T o) { list_.Add(o); }
		public void AddElement(T o) { list_.Add(o); }
		public T ElementAt(int index) { return list_[index]; }
		public T FirstElement() { return list_[0]; }
		public T LastElement() { return list_[list_.Count - 1]; }
		public int IndexOf(T o) { return list_.IndexOf(o); }
		public bool Contains(T o) { return list_.Contains(o); }
		public void InsertElementAt(T o, int index) { list_.Insert(index, o); }
		public void SetElementAt(T o, int index) { list_[index] = o; }
		/// <summary>
		/// Java's set takes the index first and returns the old element; this one does neither.
		/// </summary>
		public void Set(T o, int index) { list_[index] = o; }
		public bool RemoveElement(T o) { return list_.Remove(o); }
		public void RemoveElementAt(int index) { list_.RemoveAt(index); }
		public void RemoveAllElements() { list_.Clear(); }
		/** Cuts the vector to size elements, or pads it with default values up to size. */
		public void SetSize(int size)
		{
			if (size < list_.Count) list_.RemoveRange(size, list_.Count - size);
			while (list_.Count < size) list_.Add(default(T));
		}
		public T[] ToArray() { return list_.ToArray(); }
		public IEnumerator<T> GetEnumerator() { return list_.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list_.GetEnumerator(); }
	}

	public class Vector : Vector<object> { }
}
