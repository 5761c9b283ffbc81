// Stand-in for the maker's Java layer: java.io.ByteArrayInputStream.
namespace java.io
{
	public class ByteArrayInputStream : InputStream
	{
		private readonly byte[] buf_;
		private int pos_;
		private readonly int end_;

		public ByteArrayInputStream(byte[] buf) : this(buf, 0, buf.Length) { }
		public ByteArrayInputStream(byte[] buf, int offset, int length)
		{
			buf_ = buf;
			pos_ = offset;
			end_ = System.Math.Min(buf.Length, offset + length);
		}

		public override int Read() { return pos_ < end_ ? buf_[pos_++] : -1; }

		public override int Read(byte[] b, int off, int len)
		{
			// At the end of the stream, a read with len 0 gives 0 here, where Java's
			// ByteArrayInputStream gives -1.
			if (pos_ >= end_) return len == 0 ? 0 : -1;
			int n = System.Math.Min(len, end_ - pos_);
			System.Array.Copy(buf_, pos_, b, off, n);
			pos_ += n;
			return n;
		}

		public override long Skip(long n)
		{
			long k = System.Math.Max(0, System.Math.Min(n, end_ - pos_));
			pos_ += (int)k;
			return k;
		}

		public override int Available() { return end_ - pos_; }
	}
}
