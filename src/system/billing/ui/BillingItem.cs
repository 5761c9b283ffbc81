// アプリストアの商品: 実際のお金で買うメダルやパック
namespace system.billing.ui
{
	public class BillingItem
	{
		/** The item's product number (ItemData.productId_). */
		public readonly int id_;
		/** The store's product id. */
		public string productId_;
		private readonly string name_;
		private readonly string price_;
		private readonly string provisionType_;
		private readonly int provisionValue_;
		private readonly string seriesName_;
		private readonly int seriesNumber_;
		/** 0 on sale; anything else cannot be bought. */
		public int state_;

		public BillingItem(int id, string productId, string name, string price, string provisionType, int provisionValue, string seriesName, int seriesNumber)
		{
			id_ = id;
			productId_ = productId;
			name_ = name;
			price_ = price;
			provisionType_ = provisionType;
			provisionValue_ = provisionValue;
			seriesName_ = seriesName;
			seriesNumber_ = seriesNumber;
		}

		/** "before|value|after" for medals ("メダル|100|枚"), else the plain name. */
		public string GetName()
		{
			return name_;
		}

		public string GetPrice()
		{
			return price_;
		}

		/** "medal", "bonus" or "pack". */
		public string GetProvisionType()
		{
			return provisionType_;
		}

		public int GetProvisionValue()
		{
			return provisionValue_;
		}

		public string GetSeriesName()
		{
			return seriesName_;
		}

		/** -1 when the item belongs to no series. */
		public int GetSeriesNumber()
		{
			return seriesNumber_;
		}

		public int GetState()
		{
			return state_;
		}
	}
}
