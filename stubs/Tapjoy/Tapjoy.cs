// Stand-in for the Tapjoy SDK's Tapjoy class (TapjoyUnity): connection, user settings, pay-per-action events and the virtual currency.
// The currency balance is kept here; it grows only when shown content completes (see TJPlacement.fill_next_requests).
// Answers come on a later frame, as the SDK's do (TapjoyCallbackQueue).
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		private const string CURRENCY_NAME = "Points";

		private static bool s_connected = false;
		private static bool s_connecting = false;
		private static int s_balance = 0;

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;

		public static bool IsConnected
		{
			get { return s_connected; }
		}

		// Connects on a later frame; an empty SDK key fails, as the SDK rejects it.
		public static void Connect(string sdk_key)
		{
			if (s_connected || s_connecting)
			{
				return;
			}
			s_connecting = true;
			TapjoyCallbackQueue.post(() =>
			{
				s_connecting = false;
				if (string.IsNullOrEmpty(sdk_key))
				{
					log("connect failed: no SDK key");
					if (OnConnectFailure != null) { OnConnectFailure(); }
					return;
				}
				s_connected = true;
				log("connected");
				if (OnConnectSuccess != null) { OnConnectSuccess(); }
			});
		}

		public static string GetSupportURL()
		{
			return string.Empty;
		}

		public static void SetDebugEnabled(bool enabled)
		{
		}

		public static void SubjectToGDPR(bool subject)
		{
		}

		public static void SetUserConsent(string consent)
		{
		}

		public static void SetUserID(string user_id)
		{
		}

		public static void SetUserLevel(int level)
		{
		}

		public static void ActionComplete(string action_id)
		{
			log("action complete " + action_id);
		}

		public static void GetCurrencyBalance()
		{
			TapjoyCallbackQueue.post(() =>
			{
				if (!s_connected)
				{
					if (OnGetCurrencyBalanceResponseFailure != null) { OnGetCurrencyBalanceResponseFailure("Tapjoy is not connected"); }
					return;
				}
				if (OnGetCurrencyBalanceResponse != null) { OnGetCurrencyBalanceResponse(CURRENCY_NAME, s_balance); }
			});
		}

		public static float GetCurrencyMultiplier()
		{
			return 1f;
		}

		public static void SpendCurrency(int amount)
		{
			TapjoyCallbackQueue.post(() =>
			{
				if (!s_connected || amount <= 0 || amount > s_balance)
				{
					if (OnSpendCurrencyResponseFailure != null) { OnSpendCurrencyResponseFailure(s_connected ? "Balance too low" : "Tapjoy is not connected"); }
					return;
				}
				s_balance -= amount;
				log("spent " + amount + " " + CURRENCY_NAME + ", balance " + s_balance);
				if (OnSpendCurrencyResponse != null) { OnSpendCurrencyResponse(CURRENCY_NAME, s_balance); }
			});
		}

		// Content shown by a placement has been completed: the currency it pays is added to the balance.
		internal static void earn_currency(int amount)
		{
			s_balance += amount;
			log("earned " + amount + " " + CURRENCY_NAME + ", balance " + s_balance);
			if (OnEarnedCurrency != null) { OnEarnedCurrency(CURRENCY_NAME, amount); }
		}

		internal static void log(string message)
		{
			Debug.Log("[Tapjoy] " + message);
		}
	}
}
