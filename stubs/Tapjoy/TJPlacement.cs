// Stand-in for the Tapjoy SDK's TJPlacement (TapjoyUnity): a named placement whose content is requested and then shown.
// By default nothing fills: a request succeeds with no content available. A test may call fill_next_requests(true, amount):
// from then on requests fill, and content that is shown is completed at once, earning that much currency, then dismissed.
using System;

namespace TapjoyUnity
{
	public class TJPlacement
	{
		private static bool s_fill_requests = false;
		private static int s_currency_earned_per_show = 0;

		private readonly string m_name;
		private bool m_content_ready = false;

		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;

		private TJPlacement(string name)
		{
			m_name = name;
		}

		// Test hook: whether the next placement requests fill, and how much currency each shown content earns.
		public static void fill_next_requests(bool fill, int currency_earned_per_show)
		{
			s_fill_requests = fill;
			s_currency_earned_per_show = Math.Max(0, currency_earned_per_show);
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return m_name;
		}

		public bool IsContentReady()
		{
			return m_content_ready;
		}

		public void RequestContent()
		{
			TapjoyCallbackQueue.post(() =>
			{
				if (!Tapjoy.IsConnected)
				{
					if (OnRequestFailure != null) { OnRequestFailure(this, "Tapjoy is not connected"); }
					return;
				}
				m_content_ready = s_fill_requests;
				Tapjoy.log("placement " + m_name + (m_content_ready ? ": content ready" : ": no content available"));
				if (OnRequestSuccess != null) { OnRequestSuccess(this); }
				if (m_content_ready && OnContentReady != null) { OnContentReady(this); }
			});
		}

		// Shows the content on the next frame; the frame after, it is completed (the currency earned) and dismissed.
		public void ShowContent()
		{
			if (!m_content_ready)
			{
				Tapjoy.log("placement " + m_name + ": no content to show");
				return;
			}
			m_content_ready = false;
			int currency_earned = s_currency_earned_per_show;
			TapjoyCallbackQueue.post(() =>
			{
				Tapjoy.log("placement " + m_name + ": content shown");
				if (OnContentShow != null) { OnContentShow(this); }
				TapjoyCallbackQueue.post(() =>
				{
					if (currency_earned > 0)
					{
						Tapjoy.earn_currency(currency_earned);
					}
					Tapjoy.log("placement " + m_name + ": content dismissed");
					if (OnContentDismiss != null) { OnContentDismiss(this); }
				});
			});
		}
	}
}
