/*
 * Names fixed slots in the save's long and string arrays.
 */
namespace game
{
	// コードで名前を使うセーブの枠(save_.lngs / save_.strs)
	public static class SaveInfo
	{
		public const int IL_BK_MEC_COUNT_TIME = 25;
		public const int ISTR_NEED_APPLY_PURCHASES = 3;
	}
}
