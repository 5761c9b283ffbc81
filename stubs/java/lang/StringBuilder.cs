// Stand-in for the maker's Java layer: java.lang.StringBuilder.
namespace java.lang
{
	public class StringBuilder
	{
		private readonly System.Text.StringBuilder sb_ = new System.Text.StringBuilder();
		public StringBuilder Append(object o) { sb_.Append(JString.ValueOf(o)); return this; }
		public int Length() { return sb_.Length; }
		public override string ToString() { return sb_.ToString(); }
	}
}
