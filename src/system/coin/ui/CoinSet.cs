// メダルの束1つ: アイテム(ItemId)で買ったものか無料(ItemId -1)
namespace system.coin.ui
{
	public class CoinSet
	{
		public int ItemId = -1;
		/** Medals left in the lot. */
		public int Num;
		public long PurchaseTime;
		/** Days the lot stays usable, -1 for no limit. */
		public int RemainDays = -1;
		public bool Expiration;
	}
}
