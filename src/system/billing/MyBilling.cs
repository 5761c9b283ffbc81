// 課金: 商品と購入。購入は全て未払いで終わる(ストアの代役がキャンセル)
using System.Collections.Generic;
using system.billing.ui;
using UnityEngine.Purchasing;

namespace system.billing
{
	public class MyBilling
	{
		/** The character who speaks in the shop. */
		public const int SHOP_OWNER = 8;

		private static MyBilling instance_;
		private readonly Dictionary<int, BillingItem> items_ = new Dictionary<int, BillingItem>();
		private readonly List<ApplyTask> tasks_ = new List<ApplyTask>();
		private readonly HashSet<string> paid_ = new HashSet<string>();
		private readonly StoreController store_ = new StoreController();

		public static MyBilling GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyBilling();
			}
			return instance_;
		}

		private MyBilling()
		{
			store_.OnPurchaseSucceeded += id => paid_.Add(id);
			LoadItems();
		}

		/** Products from billing.txt in the data folder: id, store id, name, price, type, value, series name, series number. */
		private void LoadItems()
		{
			string path = System.IO.Path.Combine(kairo.unity.HostBridge.resDir_, "billing.txt");
			if (!System.IO.File.Exists(path))
			{
				return;
			}
			foreach (string line in System.IO.File.ReadAllLines(path))
			{
				string[] c = line.Split('\t');
				int id, value, series;
				if (c.Length < 8 || !int.TryParse(c[0], out id))
				{
					continue;
				}
				int.TryParse(c[5], out value);
				if (!int.TryParse(c[7], out series))
				{
					series = -1;
				}
				items_[id] = new BillingItem(id, c[1], c[2], c[3], c[4], value, c[6], series);
			}
		}

		public bool IsInitialized()
		{
			return true;
		}

		/** The product of an item's product number; one not in the list is made as a plain medal item. */
		public BillingItem GetItem(int id)
		{
			BillingItem item = FindItem(id);
			if (item == null)
			{
				item = new BillingItem(id, "item_" + id, "メダル|0|枚", string.Empty, "medal", 0, string.Empty, -1);
				items_[id] = item;
			}
			return item;
		}

		public BillingItem FindItem(int id)
		{
			BillingItem item;
			return items_.TryGetValue(id, out item) ? item : null;
		}

		public BillingItem[] GetSales()
		{
			var keys = new List<int>(items_.Keys);
			keys.Sort();
			var list = new List<BillingItem>();
			foreach (int k in keys)
			{
				list.Add(items_[k]);
			}
			return list.ToArray();
		}

		/** Asks the store to buy the item; returns whether it was paid (it never is: the store cancels). */
		public bool Purchase(BillingItem item)
		{
			store_.InitiatePurchase(item.productId_);
			return IsPaid(item.productId_);
		}

		public bool IsPaid(string productId)
		{
			return paid_.Contains(productId);
		}

		public void AddApplyTask(ApplyTask task, bool save)
		{
			tasks_.Add(task);
		}

		/** Shows each waiting grant in its own received screen (SubForm 163), where Provisioning gives it. */
		public void UpdateApplyTask(bool save)
		{
			main.AppData app = main.AppData.GetInstance();
			foreach (ApplyTask task in tasks_)
			{
				global::form.SubForm f = new global::form.SubForm(global::form.SubForm.TYPE_RECEIVED_MARKET);
				f.applyTask_ = task;
				app.Push(f);
			}
			tasks_.Clear();
		}

		/** Gives what the task grants: the medals of a paid item, or the events of a gift. */
		public void Provisioning(ApplyTask task)
		{
			main.AppData app = main.AppData.GetInstance();
			if (task.IsGift())
			{
				foreach (string id in task.gift_.Split(','))
				{
					int ev;
					if (int.TryParse(id, out ev))
					{
						app.ExecEvent(ev, null, null);
					}
				}
			}
			else if (task.Enable())
			{
				app.AddMedal(task.provisionValueI_.Get(), task.item_);
				paid_.Remove(task.item_.productId_);
			}
			app.AutoSave();
		}
	}
}
