// メダル残高: 無料メダルとアイテムで買ったメダルの束。変化は全部記録して保存
using System.Collections.Generic;
using system.billing.ui;
using system.coin.ui;

namespace system.coin
{
	/// <summary>
	/// Singleton over CoinManager's store: the balance is the free medals plus the Num of every
	/// unexpired lot, and each change is logged and saved at once.
	/// </summary>
	public class MyCoin
	{
		/** Names of the log types: 0 got, 1 bonus, 2 compensation, 3 bought, 4 used. */
		public static readonly string[] LOGTYPENAMES = { "獲得", "ボーナス", "補填", "購入", "使用" };
		/// <summary>
		/// 86,400,000 ms, one day, used to turn a lot's RemainDays into a deadline.
		/// </summary>
		private const long DAY = 24L * 60 * 60 * 1000;

		private static MyCoin instance_;
		private readonly CoinManager manager_ = CoinManager.GetInstance();

		public static MyCoin GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyCoin();
			}
			return instance_;
		}

		public List<CoinSet> GetCoinList()
		{
			return manager_.GetCoinList();
		}

		public List<CoinLogRecord> GetLog()
		{
			return manager_.GetLog();
		}

		public int GetFreeCoin()
		{
			return manager_.free_;
		}

		public int GetPayCoin()
		{
			// Flags lapsed lots first, so their medals are left out of the sum.
			UpdateExpiration();
			int n = 0;
			foreach (CoinSet c in manager_.GetCoinList())
				if (!c.Expiration)
				{
					n += c.Num;
				}
			return n;
		}

		public int GetCoin()
		{
			return GetFreeCoin() + GetPayCoin();
		}

		private void UpdateExpiration()
		{
			long now = main.AppData.GetTimeMillis();
			// A lot lapses once now reaches PurchaseTime + RemainDays * DAY (bought at T with 3
			// days, at T + 259,200,000); RemainDays -1 never lapses, and the flag is never
			// cleared.
			foreach (CoinSet c in manager_.GetCoinList())
				if (c.RemainDays >= 0 && !c.Expiration && now >= c.PurchaseTime + c.RemainDays * DAY)
				{
					c.Expiration = true;
				}
		}

		/** Adds medals: a lot of their own when they come with a bought item, else free medals. */
		public void AddCoin(int add, BillingItem item, int logType, params int[] logParams)
		{
			// AddCoin and UseCoin lock the same manager_, so their read, change, log and save
			// don't interleave.
			lock (manager_)
			{
				int before = GetCoin();
				if (item != null)
				{
					// The new lot keeps the default RemainDays of -1, so it never lapses.
					manager_.GetCoinList().Add(new CoinSet { ItemId = item.id_, Num = add, PurchaseTime = main.AppData.GetTimeMillis() });
				}
				else
				{
					manager_.free_ += add;
				}
				manager_.AddLog(logType, before, GetCoin(), main.AppData.GetTimeMillis());
				manager_.Save();
			}
		}

		/** Uses medals, free ones first, then the oldest lots; a use beyond the balance takes none. */
		public void UseCoin(int sub, int logType, params int[] logParams)
		{
			lock (manager_)
			{
				int before = GetCoin();
				// A use larger than the balance changes, logs and saves nothing: with 30 medals,
				// UseCoin(40) just returns.
				if (sub > before)
				{
					return;
				}
				int rest = sub;
				// Free medals go first, then lots in the order they were added: with free 5 and
				// lots of 10 and 20, using 12 leaves free 0 and lots of 3 and 20.
				int f = System.Math.Min(rest, manager_.free_);
				manager_.free_ -= f;
				rest -= f;
				foreach (CoinSet c in manager_.GetCoinList())
				{
					if (rest <= 0)
					{
						break;
					}
					if (c.Expiration)
					{
						// Lapsed lots were not counted in before either, so the check above still
						// ensures rest reaches 0.
						continue;
					}
					int u = System.Math.Min(rest, c.Num);
					c.Num -= u;
					rest -= u;
				}
				manager_.AddLog(logType, before, GetCoin(), main.AppData.GetTimeMillis());
				manager_.Save();
			}
		}
	}
}
