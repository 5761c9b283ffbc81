// Stand-in for the maker's framework: a form (screen) of the form stack; the game's forms override these.
namespace kairo.unity.form
{
	public class FormBase
	{
		public const int ID_NONE = 0;
		internal bool alive_;

		public virtual int GetId() { return ID_NONE; }
		/** True from Init (or being pushed) until the form is finished. */
		public virtual bool IsAlive() { return alive_; }
		public virtual bool Init() { alive_ = true; return true; }
		public virtual bool Update() { return true; }
		public virtual void Draw(kairo.unity.ui.Graphics g) { }
		public virtual bool Resume() { return true; }
		public virtual bool Finish() { alive_ = false; return true; }
		/** An application event (pause, stop...); true when handled. */
		public virtual bool ProcessEvent(kairo.unity.AppEvent e) { return false; }
		/** A touch on one of the areas; false when the form used it up. */
		public virtual bool OnTouchEvent(kairo.unity.surface.TouchEvent e) { return true; }
		/** The value a touch area of type (value & 0xffff0000) shows for index. */
		public virtual int GetTouchValue(int type, int index) { return -1; }
		/** A touch on an area of type (value & 0xffff0000) chose value. */
		public virtual void SetTouchValue(int type, int value) { }
	}
}
