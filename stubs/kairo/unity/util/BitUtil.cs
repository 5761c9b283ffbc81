// Stand-in for the maker's framework: bit flag and packing helpers.
namespace kairo.unity.util
{
	public static class BitUtil
	{
		public static bool Check(int value, int bits) { return (value & bits) != 0; }
		public static bool Check(long value, long bits) { return (value & bits) != 0; }
		public static int On(int value, int bits) { return value | bits; }
		public static long On(long value, long bits) { return value | bits; }
		public static int Off(int value, int bits) { return value & ~bits; }
		public static long Off(long value, long bits) { return value & ~bits; }

		/** High byte a, low byte b. */
		public static int Join(byte a, byte b) { return (a << 8) | b; }
		/** High half a, low half b. */
		public static int Join(short a, short b) { return (a << 16) | (b & 0xffff); }

		public static sbyte[] Split(short value) { return new sbyte[] { (sbyte)(value >> 8), (sbyte)value }; }
		public static short[] Split(int value) { return new short[] { (short)(value >> 16), (short)value }; }
	}
}
