/*
 * Ties the share-menu form kind to SubForm.TYPE_SHARE.
 */
namespace game
{
	// フォームスタックで探すフォームの種類(SubFormの種別)
	public enum FormConstants
	{
		SHARE_MENU_FORM = form.SubForm.TYPE_SHARE,
	}
}
