// Stand-in for the maker's Java layer: Java-style rectangular array creation.
namespace java.util
{
	public static class JTool
	{
		/** MakeArray<int[][]>(3, 4): jagged array with the given lengths; levels past the given lengths stay null. */
		public static T MakeArray<T>(params int[] lengths)
		{
			return (T)(object)Make(typeof(T), lengths, 0);
		}

		private static System.Array Make(System.Type type, int[] lengths, int depth)
		{
			System.Type elem = type.GetElementType();
			System.Array a = System.Array.CreateInstance(elem, lengths[depth]);
			if (depth + 1 < lengths.Length && elem.IsArray)
				for (int i = 0; i < a.Length; i++) a.SetValue(Make(elem, lengths, depth + 1), i);
			return a;
		}
	}
}
