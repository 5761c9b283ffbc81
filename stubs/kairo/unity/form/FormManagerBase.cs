// Stand-in for the maker's framework: the form stack. Index 0 is the bottom form, the last one is the top
// form, which gets the input. A pushed form is initialised at once; a removed one is finished.
using System.Collections.Generic;

namespace kairo.unity.form
{
	public class FormManagerBase
	{
		private static FormManagerBase current_;
		protected readonly List<FormBase> stack_ = new List<FormBase>();
		public int loopCounter_;
		protected bool frameSkipped_;
		protected bool drawAll_;

		public FormManagerBase() { current_ = this; }

		public static FormManagerBase GetCurrent() { return current_; }

		public virtual int GetFormsNum() { return stack_.Count; }
		public virtual FormBase GetForm(int index) { return index >= 0 && index < stack_.Count ? stack_[index] : null; }
		public virtual int GetFormIndex(FormBase form) { return stack_.IndexOf(form); }
		public virtual FormBase GetTopForm() { return stack_.Count > 0 ? stack_[stack_.Count - 1] : null; }
		/** The form being updated or drawn; outside the frame loop, the bottom form. */
		public virtual FormBase GetCurrentForm() { return running_ ?? (stack_.Count > 0 ? stack_[0] : null); }
		private FormBase running_;

		public virtual bool Push(FormBase form)
		{
			if (form == null) return true;
			stack_.Remove(form);
			stack_.Insert(PushIndex(form), form);
			form.alive_ = true;
			form.Init();
			return true;
		}

		/** Where a pushed form goes on the stack: the top. */
		protected virtual int PushIndex(FormBase form) { return stack_.Count; }

		public virtual bool Pop() { return Pop(GetTopForm()); }

		/** Removes form wherever it is; the form under it resumes when it becomes the top. */
		public virtual bool Pop(FormBase form)
		{
			if (form == null || !stack_.Contains(form)) return true;
			bool wasTop = GetTopForm() == form;
			stack_.Remove(form);
			Finish(form);
			if (wasTop && stack_.Count > 0) GetTopForm().Resume();
			return true;
		}

		/** Replaces the whole stack with form. */
		public virtual bool ChangeCurrentForm(FormBase form)
		{
			// A form already on the stack stays as it is (no second Init): only the others go.
			bool kept = form != null && stack_.Contains(form);
			for (int i = stack_.Count - 1; i >= 0; i--)
			{
				FormBase f = stack_[i];
				stack_.RemoveAt(i);
				if (f != form) Finish(f);
			}
			if (!kept) return Push(form);
			stack_.Add(form);
			form.Resume();
			return true;
		}

		/** The framework's quit: the forms get SOFT_STOP (the factory saves), then every form goes and the app ends. */
		public virtual bool RemoveAllForms()
		{
			ProcessEvent(new AppEvent(AppEventType.SOFT_STOP));
			for (int i = stack_.Count - 1; i >= 0; i--)
			{
				FormBase f = stack_[i];
				stack_.RemoveAt(i);
				Finish(f);
			}
			return true;
		}

		/** Moves form to the bottom of the stack. */
		public virtual void MoveToDown(FormBase form)
		{
			if (stack_.Remove(form)) stack_.Insert(0, form);
		}

		private static void Finish(FormBase f)
		{
			f.Finish();
			f.alive_ = false;
		}

		public virtual bool IsFrameSkipped() { return frameSkipped_; }
		public virtual void DrawAllForms() { drawAll_ = true; }

		/** Updates every form of the stack as it was at the start, bottom to top. */
		public virtual void Update()
		{
			loopCounter_++;
			foreach (FormBase f in stack_.ToArray())
			{
				running_ = f;
				if (stack_.Contains(f)) f.Update();
			}
			running_ = null;
		}

		/** Draws every form, bottom to top. */
		public virtual void Draw(kairo.unity.ui.Graphics g)
		{
			foreach (FormBase f in stack_.ToArray())
			{
				running_ = f;
				if (stack_.Contains(f)) f.Draw(g);
			}
			running_ = null;
			drawAll_ = false;
		}

		/** A touch goes to the top form. */
		public virtual bool OnTouchEvent(kairo.unity.surface.TouchEvent e)
		{
			FormBase top = GetTopForm();
			return top == null || top.OnTouchEvent(e);
		}

		/** An application event goes to every form, top first. */
		public virtual bool ProcessEvent(AppEvent e)
		{
			bool handled = false;
			FormBase[] forms = stack_.ToArray();
			for (int i = forms.Length - 1; i >= 0; i--)
			{
				if (forms[i].ProcessEvent(e)) handled = true;
			}
			return handled;
		}
	}
}
