// ストアかサーバーが与えるもの: 有料メダルアイテムは"medal_<item>"、イベントの贈り物は"@<event>,<event>..."
using kairo.unity.util;

namespace system.billing.ui
{
	public class ApplyTask
	{
		public readonly string key_;
		public SecureString name_;
		public SecureString provisionType_;
		public SecureInt provisionValueI_ = new SecureInt(0);
		/** The paid item, or null for a gift. */
		public BillingItem item_;
		/** The event ids of a gift, comma-separated. */
		public string gift_;

		public ApplyTask(string key)
		{
			key_ = key;
			if (key.StartsWith("@"))
			{
				gift_ = key.Substring(1);
				name_ = new SecureString(system.KairoText.LT("プレゼント"));
				provisionType_ = new SecureString("gift");
				return;
			}
			int id;
			if (key.StartsWith("medal_") && int.TryParse(key.Substring(6), out id))
			{
				item_ = MyBilling.GetInstance().FindItem(id);
				if (item_ != null)
				{
					name_ = new SecureString(item_.GetName());
					provisionType_ = new SecureString(item_.GetProvisionType());
					provisionValueI_ = new SecureInt(item_.GetProvisionValue());
				}
			}
		}

		public bool IsGift()
		{
			return gift_ != null;
		}

		/** A gift is granted as it comes; a paid item only when the store has it as paid. */
		public bool Enable()
		{
			if (IsGift())
			{
				return gift_.Length > 0;
			}
			return item_ != null && MyBilling.GetInstance().IsPaid(item_.productId_);
		}
	}
}
