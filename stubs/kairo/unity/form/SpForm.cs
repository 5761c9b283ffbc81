// Stand-in for the maker's framework: the "send to smartphone" form; the stand-in has nowhere to send, so it
// logs the request and closes itself on its first update.
namespace kairo.unity.form
{
	public class SpForm : FormBase
	{
		public const int ID = 90;

		public override int GetId() { return ID; }

		public override bool Init()
		{
			base.Init();
			System.Console.Error.WriteLine("[sp] nothing to send to");
			return true;
		}

		public override bool Update()
		{
			FormManagerBase m = FormManagerBase.GetCurrent();
			if (m != null) m.Pop(this);
			return true;
		}
	}
}
