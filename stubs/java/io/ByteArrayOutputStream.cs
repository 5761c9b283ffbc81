// Stand-in for the maker's Java layer: java.io.ByteArrayOutputStream.
namespace java.io
{
	public class ByteArrayOutputStream : OutputStream
	{
		private readonly System.IO.MemoryStream ms_ = new System.IO.MemoryStream();

		public override void Write(int b) { ms_.WriteByte((byte)b); }
		public override void Write(byte[] b, int off, int len) { ms_.Write(b, off, len); }
		public void Reset() { ms_.SetLength(0); }
		public int Size() { return (int)ms_.Length; }
		public byte[] ToByteArray() { return ms_.ToArray(); }
	}
}
