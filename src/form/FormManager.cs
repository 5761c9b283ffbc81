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

		public override void Update()
		{
			// Sub-screens animate from their own loop counter (the factory and the race keep theirs).
			foreach (FormBase f in stack_)
			{
				SubForm sf = f as SubForm;
				if (sf != null) sf.loopCounter_ = (sf.loopCounter_ + 1) % int.MaxValue;
			}
			base.Update();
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
