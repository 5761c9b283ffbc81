// Stand-in for the app store's billing: every purchase ends unpaid, cancelled by the user.
using System;

namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		UserCancelled,
	}

	public class StoreController
	{
		public event Action<string> OnPurchaseSucceeded;
		public event Action<string, PurchaseFailureReason> OnPurchaseFailed;

		public void InitiatePurchase(string productId)
		{
			OnPurchaseFailed?.Invoke(productId, PurchaseFailureReason.UserCancelled);
		}
	}
}
