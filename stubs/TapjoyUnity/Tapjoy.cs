// Stand-in for the ad SDK: connects at once; the offerwall's currency balance is kept here and starts at zero.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		private static int balance_;

		public static bool IsConnected { get; private set; }
		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnAwardCurrencyResponse;
		public static event Action<string> OnAwardCurrencyResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action OnVideoStart;
		public static event Action<string> OnVideoError;
		public static event Action OnVideoComplete;

		/// <summary>
		/// The key is ignored and the connection succeeds at once; the real SDK connects
		/// asynchronously and can report failure.
		/// </summary>
		public static void Connect(string sdkKey)
		{
			IsConnected = true;
			OnConnectSuccess?.Invoke();
		}

		public static void GetCurrencyBalance()
		{
			OnGetCurrencyBalanceResponse?.Invoke("currency", balance_);
		}

		public static void SpendCurrency(int amount)
		{
			if (amount > balance_)
			{
				OnSpendCurrencyResponseFailure?.Invoke("balance too low");
				return;
			}
			balance_ -= amount;
			OnSpendCurrencyResponse?.Invoke("currency", balance_);
		}

		public static void ShowDefaultEarnedCurrencyAlert()
		{
		}

		internal static void PlayVideo()
		{
			OnVideoStart?.Invoke();
			OnVideoComplete?.Invoke();
		}
	}
}
