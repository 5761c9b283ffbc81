// Stand-in for the maker's framework: binary read/write on the Java streams, big-endian on both sides.
using java.io;

namespace kairo.unity.util
{
	public static class StreamUtil
	{
		private static int Next(InputStream s)
		{
			int b = s.Read();
			if (b < 0) throw new System.IO.EndOfStreamException();
			return b;
		}

		private static long ReadBits(InputStream s, int bytes)
		{
			long v = 0;
			for (int i = 0; i < bytes; i++) v = (v << 8) | (uint)Next(s);
			return v;
		}

		private static void WriteBits(OutputStream s, long v, int bytes)
		{
			for (int i = bytes - 1; i >= 0; i--) s.Write((int)(v >> (i * 8)) & 0xff);
		}

		public static sbyte ReadByte(InputStream s) { return (sbyte)Next(s); }
		public static bool ReadBoolean(InputStream s) { return Next(s) != 0; }
		public static short ReadShort(InputStream s) { return (short)ReadBits(s, 2); }
		public static int ReadInt(InputStream s) { return (int)ReadBits(s, 4); }
		public static long ReadLong(InputStream s) { return ReadBits(s, 8); }
		public static float ReadFloat(InputStream s) { return System.BitConverter.Int32BitsToSingle(ReadInt(s)); }

		/** Reads what WriteString wrote: a -1 length for null, else the UTF-8 byte length and the bytes. */
		public static string ReadString(InputStream s)
		{
			int len = ReadInt(s);
			if (len < 0) return null;
			return System.Text.Encoding.UTF8.GetString(Read(s, len));
		}

		/** Reads exactly len bytes. */
		public static byte[] Read(InputStream s, int len)
		{
			byte[] b = new byte[len];
			int off = 0;
			while (off < len)
			{
				int n = s.Read(b, off, len - off);
				if (n <= 0) throw new System.IO.EndOfStreamException();
				off += n;
			}
			return b;
		}

		/** Reads what Write(s, data, true) wrote. */
		public static byte[] ReadBytes(InputStream s)
		{
			int len = ReadInt(s);
			return len < 0 ? null : Read(s, len);
		}

		public static void WriteByte(OutputStream s, sbyte v) { s.Write(v & 0xff); }
		public static void WriteByte(OutputStream s, int v) { s.Write(v & 0xff); }
		public static void WriteBoolean(OutputStream s, bool v) { s.Write(v ? 1 : 0); }
		public static void WriteShort(OutputStream s, short v) { WriteBits(s, v, 2); }
		public static void WriteInt(OutputStream s, int v) { WriteBits(s, v, 4); }
		public static void WriteLong(OutputStream s, long v) { WriteBits(s, v, 8); }
		public static void WriteFloat(OutputStream s, float v) { WriteInt(s, System.BitConverter.SingleToInt32Bits(v)); }

		public static void WriteString(OutputStream s, string v)
		{
			if (v == null) { WriteInt(s, -1); return; }
			byte[] b = System.Text.Encoding.UTF8.GetBytes(v);
			WriteInt(s, b.Length);
			s.Write(b);
		}

		public static void Write(OutputStream s, byte[] data) { Write(s, data, false); }

		/** The bytes as they are, or with withLength an int length first (-1 for null). */
		public static void Write(OutputStream s, byte[] data, bool withLength)
		{
			if (withLength) WriteInt(s, data == null ? -1 : data.Length);
			if (data != null) s.Write(data);
		}

		/**
		 * The element count as an int (-1 for null), then each element by its type: int in intSize bytes
		 * (1, 2 or 4), long 8, short 2, sbyte/byte 1, bool 1, float 4, string as WriteString, a nested array
		 * the same way, any other object by its own Serialize(OutputStream).
		 */
		public static void WriteArray(OutputStream s, System.Array a, int intSize)
		{
			if (a == null) { WriteInt(s, -1); return; }
			WriteInt(s, a.Length);
			foreach (object o in a) WriteValue(s, o, a.GetType().GetElementType(), intSize);
		}

		private static void WriteValue(OutputStream s, object o, System.Type t, int intSize)
		{
			if (t == typeof(int)) WriteBits(s, (int)o, intSize);
			else if (t == typeof(long)) WriteLong(s, (long)o);
			else if (t == typeof(short)) WriteShort(s, (short)o);
			else if (t == typeof(sbyte)) WriteByte(s, (sbyte)o);
			else if (t == typeof(byte)) WriteByte(s, (byte)o);
			else if (t == typeof(bool)) WriteBoolean(s, (bool)o);
			else if (t == typeof(float)) WriteFloat(s, (float)o);
			else if (t == typeof(string)) WriteString(s, (string)o);
			else if (t.IsArray) WriteArray(s, (System.Array)o, intSize);
			else
			{
				WriteBoolean(s, o != null);
				if (o != null) o.GetType().GetMethod("Serialize", new[] { typeof(OutputStream) }).Invoke(o, new object[] { s });
			}
		}

		/** Reads what WriteArray wrote for a T[] with the same intSize; objects are made with new T() and Deserialize(InputStream). */
		public static T[] ReadArray<T>(InputStream s, int intSize)
		{
			return (T[])ReadArray(s, typeof(T), intSize);
		}

		private static System.Array ReadArray(InputStream s, System.Type t, int intSize)
		{
			int len = ReadInt(s);
			if (len < 0) return null;
			System.Array a = System.Array.CreateInstance(t, len);
			for (int i = 0; i < len; i++) a.SetValue(ReadValue(s, t, intSize), i);
			return a;
		}

		private static object ReadValue(InputStream s, System.Type t, int intSize)
		{
			if (t == typeof(int)) { long v = ReadBits(s, intSize); int sh = 64 - intSize * 8; return (int)((v << sh) >> sh); }
			if (t == typeof(long)) return ReadLong(s);
			if (t == typeof(short)) return ReadShort(s);
			if (t == typeof(sbyte)) return ReadByte(s);
			if (t == typeof(byte)) return (byte)ReadByte(s);
			if (t == typeof(bool)) return ReadBoolean(s);
			if (t == typeof(float)) return ReadFloat(s);
			if (t == typeof(string)) return ReadString(s);
			if (t.IsArray) return ReadArray(s, t.GetElementType(), intSize);
			if (!ReadBoolean(s)) return null;
			object o = System.Activator.CreateInstance(t, true);
			t.GetMethod("Deserialize", new[] { typeof(InputStream) }).Invoke(o, new object[] { s });
			return o;
		}
	}
}
