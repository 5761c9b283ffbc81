namespace game
{
	// Form kinds looked up on the form stack (SubForm types).
	public enum FormConstants
	{
		SHARE_MENU_FORM = form.SubForm.TYPE_SHARE,
	}
}
