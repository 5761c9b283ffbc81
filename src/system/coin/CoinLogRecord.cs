// メダル残高の変化1回分
namespace system.coin
{
	public class CoinLogRecord
	{
		/** Index into MyCoin.LOGTYPENAMES. */
		public int Type;
		public int Before;
		public int After;
		public long Time;
	}
}
