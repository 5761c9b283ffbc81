// Stand-in for the maker's Java layer: java.io.InputStream.
namespace java.io
{
	public abstract class InputStream
	{
		/** Next byte 0..255, or -1 at the end. */
		public abstract int Read();

		public virtual int Read(byte[] b, int off, int len)
		{
			int n = 0;
			while (n < len)
			{
				int c = Read();
				if (c < 0) break;
				b[off + n++] = (byte)c;
			}
			return n == 0 && len > 0 ? -1 : n;
		}

		public int Read(byte[] b) { return Read(b, 0, b.Length); }

		public virtual long Skip(long n)
		{
			long i = 0;
			while (i < n && Read() >= 0) i++;
			return i;
		}

		public virtual int Available() { return 0; }
		public virtual void Close() { }
	}
}
