using kairo.unity.form;
using kairo.unity.ui;

namespace form
{
	/// <summary>
	/// The game's form manager: the framework's form stack (FormManagerBase) as a singleton, with
	/// the game's per-frame entry. Main calls RunFrame(g) once per frame: every form is updated
	/// bottom to top, then drawn bottom to top.
	/// </summary>
	public class FormManager : FormManagerBase
	{
		public static FormManager GetInstance()
		{
			FormManager fm = GetCurrent() as FormManager;
			return fm ?? new FormManager();
		}

		/** Set by a change with a fade (factory <-> race): the next frame shows the loading screen with a hint. */
		private bool loading_;

		/// <summary>Replaces the whole stack with form; with fade, that frame shows the loading screen instead of the forms.</summary>
		public bool ChangeCurrentForm(FormBase form, bool fade)
		{
			loading_ = fade;
			return ChangeCurrentForm(form);
		}

		/** Forms pushed during this frame's update: they have had no Update yet, so they are drawn from the next frame. */
		private readonly System.Collections.Generic.List<FormBase> fresh_ = new System.Collections.Generic.List<FormBase>();
		private bool updating_;

		/** Talks (the forms an event script makes) pushed since this frame's update began. */
		private readonly System.Collections.Generic.List<FormBase> talks_ = new System.Collections.Generic.List<FormBase>();
		private static readonly int[] TALK_TYPES = { SubForm.TYPE_TALK, SubForm.TYPE_EVENT, SubForm.TYPE_NEWS, SubForm.TYPE_WAIT, SubForm.TYPE_TECHNOLOGY_LVUP };

		public override bool Push(FormBase form)
		{
			if (updating_ && form != null)
			{
				fresh_.Add(form);
			}
			SubForm sf = form as SubForm;
			if (sf != null && System.Array.IndexOf(TALK_TYPES, sf.type_) >= 0)
			{
				talks_.Add(form);
			}
			return base.Push(form);
		}

		/** A form goes under the talks pushed since this update began: they are read first, in the order fired, then the screen. */
		protected override int PushIndex(FormBase form)
		{
			int at = stack_.Count;
			while (at > 0 && talks_.Contains(stack_[at - 1]))
			{
				at--;
			}
			return at;
		}

		/** Moves form to the top of the stack (the counterpart of MoveToDown), without a new Init. */
		public void MoveToUp(FormBase form)
		{
			if (stack_.Remove(form))
			{
				stack_.Add(form);
			}
		}

		public override void Update()
		{
			// サブ画面は自分のループカウンタでアニメ(工場とレースは自前)
			foreach (FormBase f in stack_)
			{
				SubForm sf = f as SubForm;
				if (sf != null)
				{
					sf.loopCounter_ = (sf.loopCounter_ + 1) % int.MaxValue;
				}
			}
			fresh_.Clear();
			talks_.Clear();
			updating_ = true;
			FormBase top = GetTopForm();
			try
			{
				base.Update();
				// この更新のpopで最前面に戻ったフォームは描画前にダイアログの結果を読む
				for (FormBase now = GetTopForm(); now != null && now != top && !fresh_.Contains(now) && !stack_.Contains(top); now = GetTopForm())
				{
					kairo.unity.ui.Canvas.GetInstance().DecideKeyState();
					top = now;
					now.Update();
				}
			}
			finally { updating_ = false; }
		}

		private FormBase drawing_;

		public override FormBase GetCurrentForm()
		{
			return drawing_ ?? base.GetCurrentForm();
		}

		/** Draws every form bottom to top, but those pushed during this frame's update. */
		public override void Draw(Graphics g)
		{
			try
			{
				foreach (FormBase f in stack_.ToArray())
				{
					drawing_ = f;
					if (stack_.Contains(f) && !fresh_.Contains(f))
					{
						f.Draw(g);
					}
				}
			}
			finally { drawing_ = null; }
			drawAll_ = false;
		}

		/// <summary>One frame: update, then draw.</summary>
		public void RunFrame(Graphics g)
		{
			Update();
			if (loading_)
			{
				loading_ = false;
				main.AppData.GetInstance().DrawLoadingScreen(g, 0);
				return;
			}
			Draw(g);
		}
	}
}
