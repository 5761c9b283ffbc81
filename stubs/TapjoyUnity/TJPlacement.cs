// Stand-in for the ad SDK: a placement whose content is always ready; shown, a movie plays to its end and is dismissed.
using System;

namespace TapjoyUnity
{
	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		private readonly string name_;
		private bool available_;

		private TJPlacement(string name)
		{
			name_ = name;
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return name_;
		}

		public bool IsContentAvailable()
		{
			return available_;
		}

		/// <summary>
		/// Content is always ready, and the callbacks fire synchronously inside this call, unlike
		/// the real SDK, which answers asynchronously from its servers.
		/// </summary>
		public void RequestContent()
		{
			if (!Tapjoy.IsConnected)
			{
				OnRequestFailure?.Invoke(this, "not connected");
				return;
			}
			available_ = true;
			OnRequestSuccess?.Invoke(this);
			OnContentReady?.Invoke(this);
		}

		public void ShowContent()
		{
			if (!available_) return;
			available_ = false;
			OnContentShow?.Invoke(this);
			Tapjoy.PlayVideo();
			OnContentDismiss?.Invoke(this);
		}
	}

	public class TJActionRequest
	{
		public bool completed_;

		public void Completed()
		{
			completed_ = true;
		}
	}
}
