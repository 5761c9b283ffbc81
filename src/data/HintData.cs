/* A loading-screen hint. Row: id, ratio, force (save_.ints[140] value that forces it, -1 none), term script, text, flag. */
namespace data
{
	public class HintData : BaseData
	{
		public int ratio_;
		public int force_;
		public int[][] termScript_;
		public string text_;

		public int state_;
		public int count_;
		public int notCount_;

		public HintData(string row)
		{
			Tsv t = new Tsv(row);
			id_ = t.Int();
			ratio_ = t.Int(100);
			force_ = t.Int(-1);
			termScript_ = t.Ints2();
			text_ = t.Str();
			flag_ = t.Long();
		}

		public override void NewGame()
		{
			state_ = termScript_.Length == 0 ? 1 : 0;
			count_ = notCount_ = 0;
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public override void Serialize(java.io.OutputStream os)
		{
			Ser.Ints(os, new int[] { state_, count_, notCount_ });
		}

		public override void Deserialize(java.io.InputStream s)
		{
			int[] v = Ser.Ints(s);
			state_ = v[0]; count_ = v[1]; notCount_ = v[2];
		}
	}
}
