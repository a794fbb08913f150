/*
 * Nothing is set up until initialize runs, and show requests made before it fail with
 * NotInitialized. A banner asked for earlier is remembered and made at the end of initialize.
 * Every interstitial or incentivized show passes through one shared slot, s_pending_show: show
 * fills it just before calling the adapter, and on_dismissed, on_failed_to_load or
 * update_busy_timeout empties it. The banner keeps apart what the game asked for (s_banner_wanted)
 * and what the profile allows (s_forced_ads_enabled), and set_banner_shown combines the two. Every
 * metric event goes through track, which adds the values picked from the latest show's additional
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's door to the ad networks. When initialized it takes the ad adapters (AdWrapperBase components) present in
/// the scene, keeps them across scene loads and drives them: one banner (IBanner), and interstitials (IInterstitial) and
/// incentivized ads, rewarded videos and offerwalls (IIncentivized), shown by placement alias. The adapters answer with
/// messages to the AdSystemCallbackHandler object; AdSystem hands those on as events.
/// One full-screen ad is handled at a time: while a show waits for its ad (at most AdSystemBusyTimeout seconds) or its ad
/// is on screen, further shows fail at once.
/// </summary>
public static class AdSystem
{
	/// <summary>
	/// The reward is passed by ref, so with several subscribers each later handler sees what an
	/// earlier one changed in reward_info.
	/// </summary>
	public delegate void RewardGrantedDelegate(ref RewardInfo reward_info);

	/// <summary>
	/// The keys of a show's additional data that go with every later metric event of that show (displayed, dismissed, reward).
	/// Keys are added with +=.
	/// </summary>
	public sealed class MetricParameterKeys : IEnumerable<string>
	{
		private readonly List<string> m_keys = new List<string>();

		/// <summary>
		/// Returns the same instance it was given, filled in place, so "keys += new[] {...}" grows
		/// the existing object; only a null left side makes a new one. Empty keys and duplicates
		/// are skipped: {"level"} += {"level", "", "mode"} gives {"level", "mode"}.
		/// </summary>
		public static MetricParameterKeys operator +(MetricParameterKeys keys, string[] new_keys)
		{
			MetricParameterKeys result = keys ?? new MetricParameterKeys();
			if (new_keys != null)
			{
				foreach (string key in new_keys)
				{
					if (!string.IsNullOrEmpty(key) && !result.m_keys.Contains(key))
					{
						result.m_keys.Add(key);
					}
				}
			}
			return result;
		}

		public IEnumerator<string> GetEnumerator()
		{
			return m_keys.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The kind's name starts every metric event name and is its category, as in "Interstitial" +
	/// "Requested" giving "InterstitialRequested".
	/// </summary>
	internal enum AdKind
	{
		Interstitial,
		Incentivized
	}

	/// <summary>
	/// The show in flight. A callback belongs to it only when kind, provider identity and placement
	/// alias all match (is_pending), and m_displayed stops the busy timeout.
	/// </summary>
	private sealed class PendingShow
	{
		public AdKind m_kind;
		public string m_provider;
		public string m_placement_alias;
		public string m_placement_id;
		/// <summary>
		/// Real time since startup, so the timeout is not stretched or shrunk by Time.timeScale.
		/// </summary>
		public float m_request_time;
		public bool m_displayed;
	}

	/// <summary>
	/// The adapters address their messages to a GameObject by this name, so the object made in
	/// initialize has to carry it.
	/// </summary>
	private const string CALLBACK_HANDLER_NAME = "AdSystemCallbackHandler";
	private const int BANNER_REFRESH_SECONDS = 30;
	/// <summary>
	/// Matched ordinally, so case counts and the suffix has to end the profile name.
	/// </summary>
	private const string NO_ADS_PROFILE_SUFFIX = ".NoAds";

	// keys of the tables the adapters send with their reward callbacks
	private const string KEY_PROVIDER_NAME = "GC_PROVIDER_NAME";
	private const string KEY_PLACEMENT_ALIAS = "GC_PLACEMENT_ALIAS";
	private const string KEY_PLACEMENT_ID = "GC_PLACEMENT_ID";
	private const string KEY_REWARD_AMOUNT = "REWARD_AMOUNT";

	/// <summary>
	/// Every metric event carries these two as its phylum and class.
	/// </summary>
	private const string METRIC_PHYLUM = "CyleBex";
	private const string METRIC_CLASS = "Monetization";
	private const string PARAM_PROVIDER = "Provider";
	private const string PARAM_PLACEMENT = "Placement";
	private const string PARAM_REASON = "Reason";

	// (provider, placement alias)
	public static event Action<string, string> OnInterstitialDisplayedEvent;
	public static event Action<string, string> OnInterstitialDismissedEvent;
	public static event Action<string, string> OnInterstitialFailedEvent;
	public static event Action<string, string> OnIncentivizedDisplayedEvent;
	public static event Action<string, string> OnIncentivizedDismissedEvent;
	public static event Action<string, string> OnIncentivizedFailedEvent;
	public static event RewardGrantedDelegate OnRewardGrantedEvent;

	/// <summary>
	/// Only keys listed here are copied from a show's additional data into s_generic_metric_values.
	/// Those values then ride on every metric event until the next show clears them.
	/// </summary>
	public static MetricParameterKeys generic_metric_parameter_keys = new MetricParameterKeys();

	// The interstitial that quit_game shows before the application quits.
	public static string quit_interstitial_placement = string.Empty;

	private static bool s_initialized = false;
	private static readonly List<AdWrapperBase> s_adapters = new List<AdWrapperBase>();

	private static string s_profile_name = string.Empty;
	/// <summary>
	/// True until a profile says otherwise, so banners and interstitials are allowed before
	/// request_profile is called.
	/// </summary>
	private static bool s_forced_ads_enabled = true;

	private static AdWrapperBase s_banner_provider = null;
	private static string s_banner_alias = null;
	private static string s_banner_params = null;
	/// <summary>
	/// The game's last show_banner or hide_banner, kept so that a banner made later, or a profile
	/// switched back to ads, takes it over. It starts false, so a new banner begins hidden.
	/// </summary>
	private static bool s_banner_wanted = false;
	private static AdSystemBannerPosition s_banner_position = AdSystemBannerPosition.Bottom;

	private static PendingShow s_pending_show = null;
	/// <summary>
	/// Set by a displayed callback and cleared by a dismissed one; failures and timeouts leave it
	/// alone.
	/// </summary>
	private static bool s_interstitial_active = false;
	private static bool s_quit_requested = false;
	private static readonly Dictionary<string, string> s_generic_metric_values = new Dictionary<string, string>();

	// Seconds a show may wait for its ad to be displayed before it counts as failed.
	public static float AdSystemBusyTimeout { get; set; } = 6f;

	/// <summary>
	/// Follows the last show or hide that was sent to the adapter; it does not wait for the adapter
	/// to confirm it.
	/// </summary>
	public static bool BannerVisible { get; private set; }

	public static AdSystemBannerPosition BannerPosition
	{
		get { return s_banner_position; }
	}

	// Moving an enabled banner makes it again at the new position.
	public static AdSystemBannerPosition banner_position
	{
		get { return s_banner_position; }
		// Setting the same position returns early, so nothing is rebuilt. Without a live banner
		// only the stored position changes, and it is used at the next enable_banner.
		set
		{
			if (value == s_banner_position)
			{
				return;
			}
			s_banner_position = value;
			if (s_banner_provider != null)
			{
				((IBanner)s_banner_provider).disable();
				// Cleared first because enable_banner returns at once while a provider is set; it
				// then picks the first adapter again at the new position and reapplies the wanted
				// state.
				s_banner_provider = null;
				BannerVisible = false;
				enable_banner(s_banner_alias, s_banner_params);
			}
		}
	}

	public static void initialize()
	{
		// Only the first call does anything.
		if (s_initialized)
		{
			return;
		}
		s_initialized = true;

		// Made before the adapters are initialized, since each is handed its name;
		// DontDestroyOnLoad keeps callbacks arriving across scene loads.
		GameObject handler_object = new GameObject(CALLBACK_HANDLER_NAME);
		UnityEngine.Object.DontDestroyOnLoad(handler_object);
		handler_object.AddComponent<AdSystemCallbackHandler>();

		s_adapters.Clear();
		// Only adapters found by this call are taken, and later ones are not looked for. Keeping
		// the root alive keeps the adapter's whole hierarchy.
		foreach (AdWrapperBase adapter in UnityEngine.Object.FindObjectsOfType<AdWrapperBase>())
		{
			UnityEngine.Object.DontDestroyOnLoad(adapter.transform.root.gameObject);
			s_adapters.Add(adapter);
		}
		// Run through for_each_adapter, so one adapter that throws does not keep the others from
		// starting.
		for_each_adapter(adapter =>
		{
			adapter.initialize(CALLBACK_HANDLER_NAME);
			if (Debug.isDebugBuild)
			{
				adapter.enable_test_mode();
			}
			Debug.Log("AdSystem: " + adapter.get_identity() + " ready");
		});

		// s_banner_alias is only non-null here when enable_banner was called earlier and returned
		// because the system was not yet initialized.
		if (s_banner_alias != null)
		{
			enable_banner(s_banner_alias, s_banner_params);
		}
	}

	// The ad profile names the game's set-up ("PrizeClaw.GooglePlay", ...); a ".NoAds" profile has no banner and no interstitials.
	public static void request_profile(string profile_name)
	{
		// A null profile counts as empty and so leaves ads enabled. Example: "Game.NoAds" disables
		// them.
		s_profile_name = profile_name ?? string.Empty;
		s_forced_ads_enabled = !s_profile_name.EndsWith(NO_ADS_PROFILE_SUFFIX, StringComparison.Ordinal);
		Debug.Log("AdSystem: profile " + s_profile_name);
		// The banner is hidden but s_banner_wanted is kept, so a later ads profile shows it again.
		// Incentivized ads are not affected by the profile.
		if (!s_forced_ads_enabled)
		{
			set_banner_shown(false);
		}
		else if (s_banner_wanted)
		{
			set_banner_shown(true);
		}
	}

	#region Banner
	// Makes the banner with the first adapter that takes it; it shows on show_banner.
	public static void enable_banner(string banner_alias, string params_in)
	{
		// Stored before the early returns, so initialize and the banner_position setter can make
		// the banner later with the same values.
		s_banner_alias = banner_alias ?? string.Empty;
		s_banner_params = params_in;
		// With a banner already made, a call only updates the stored alias and params and does not
		// rebuild it.
		if (!s_initialized || s_banner_provider != null)
		{
			return;
		}

		// The first adapter in s_adapters order whose enable returns true becomes the provider;
		// the others are not asked.
		foreach (AdWrapperBase adapter in s_adapters)
		{
			IBanner banner = adapter as IBanner;
			if (adapter != null && banner != null && banner.enable(BANNER_REFRESH_SECONDS, s_banner_position, params_in))
			{
				s_banner_provider = adapter;
				break;
			}
		}
		if (s_banner_provider == null)
		{
			Debug.Log("AdSystem: no banner provider for '" + s_banner_alias + "'");
			return;
		}
		// A new banner takes the wanted state, so it stays hidden until show_banner has been
		// called.
		set_banner_shown(s_banner_wanted);
	}

	public static void show_banner()
	{
		// Recorded even with no banner yet, so a banner made later follows it.
		s_banner_wanted = true;
		set_banner_shown(true);
	}

	public static void hide_banner()
	{
		s_banner_wanted = false;
		set_banner_shown(false);
	}

	public static void next_banner()
	{
		// Does nothing until a banner has been made.
		if (s_banner_provider != null)
		{
			((IBanner)s_banner_provider).next();
		}
	}

	private static void set_banner_shown(bool shown)
	{
		if (s_banner_provider == null)
		{
			BannerVisible = false;
			return;
		}
		IBanner banner = (IBanner)s_banner_provider;
		// Shown only when both wanted and allowed by the profile; any other case hides it.
		if (shown && s_forced_ads_enabled)
		{
			banner.show();
			BannerVisible = true;
		}
		else
		{
			banner.hide();
			BannerVisible = false;
		}
	}
	#endregion

	#region Interstitials and incentivized ads
	public static void show_interstitial(string placement_alias, Dictionary<string, string> additional_data)
	{
		show(AdKind.Interstitial, placement_alias, additional_data);
	}

	/// <summary>
	/// Unlike interstitials, incentivized shows are not refused by a NoAds profile.
	/// </summary>
	public static void show_incentivized(string placement_alias, Dictionary<string, string> additional_data)
	{
		show(AdKind.Incentivized, placement_alias, additional_data);
	}

	// True while an interstitial is on screen.
	public static bool is_interstitial_active()
	{
		return s_interstitial_active;
	}

	// Shows the quit interstitial, then quits the application when it is dismissed or cannot be shown.
	public static void quit_game()
	{
		// Set before the show, so either the dismissal (on_dismissed) or any failure (show_failed)
		// quits. With no quit placement the game quits at once.
		s_quit_requested = true;
		if (string.IsNullOrEmpty(quit_interstitial_placement))
		{
			quit_if_requested();
			return;
		}
		show(AdKind.Interstitial, quit_interstitial_placement, null);
	}

	private static void show(AdKind kind, string placement_alias, Dictionary<string, string> additional_data)
	{
		// A null alias becomes empty and still goes through the refusal checks.
		placement_alias = placement_alias ?? string.Empty;
		// The callers name a placement by its alias only; the networks know it by that name as well.
		string placement_id = placement_alias;

		// Cleared on every call, refused ones too, so values from a previous show never reach this
		// show's events.
		s_generic_metric_values.Clear();
		if (additional_data != null)
		{
			foreach (string key in generic_metric_parameter_keys)
			{
				string value;
				if (additional_data.TryGetValue(key, out value))
				{
					s_generic_metric_values[key] = value;
				}
			}
		}
		// Tracked before any check, so every call counts as requested; this event carries all of
		// the additional data, not only the generic keys.
		track(kind, "Requested", string.Empty, placement_alias, additional_data);

		// Checked in this order: NotInitialized, AdsDisabled (interstitials only), Busy,
		// NoProvider. With a NoAds profile and a show in flight, an interstitial reports
		// AdsDisabled.
		string refusal = null;
		AdWrapperBase provider = null;
		if (!s_initialized)
		{
			refusal = "NotInitialized";
		}
		else if (kind == AdKind.Interstitial && !s_forced_ads_enabled)
		{
			refusal = "AdsDisabled";
		}
		else if (s_pending_show != null)
		{
			refusal = "Busy";
		}
		else
		{
			provider = find_provider(kind, placement_id);
			if (provider == null)
			{
				refusal = "NoProvider";
			}
		}
		if (refusal != null)
		{
			// A refusal leaves s_pending_show alone. A Busy refusal raises the failure event while
			// the earlier show carries on. The provider is empty because none was chosen.
			show_failed(kind, string.Empty, placement_alias, placement_id, refusal);
			return;
		}

		// Kept before the call: an adapter may answer during it.
		s_pending_show = new PendingShow();
		s_pending_show.m_kind = kind;
		// The identity has to equal the provider part of the adapter's callback identifiers, since
		// is_pending compares them.
		s_pending_show.m_provider = provider.get_identity();
		s_pending_show.m_placement_alias = placement_alias;
		s_pending_show.m_placement_id = placement_id;
		// Starts the AdSystemBusyTimeout clock.
		s_pending_show.m_request_time = Time.realtimeSinceStartup;

		Debug.Log("AdSystem: showing " + kind + " '" + placement_alias + "' with " + s_pending_show.m_provider);
		if (kind == AdKind.Interstitial)
		{
			((IInterstitial)provider).show(placement_alias, placement_id);
		}
		else
		{
			((IIncentivized)provider).show(placement_alias, placement_id);
		}
	}

	// The first adapter of that kind that has the placement cached, else the first adapter of that kind (it reports its own failure).
	private static AdWrapperBase find_provider(AdKind kind, string placement_id)
	{
		// Example: interstitial adapters A (not cached) and B (cached) give B; with neither
		// cached, A. Adapters of the other kind are skipped, and null means no adapter of that
		// kind exists.
		AdWrapperBase first = null;
		foreach (AdWrapperBase adapter in s_adapters)
		{
			if (adapter == null)
			{
				continue;
			}
			bool cached;
			if (kind == AdKind.Interstitial && adapter is IInterstitial)
			{
				cached = ((IInterstitial)adapter).has_cached(placement_id);
			}
			else if (kind == AdKind.Incentivized && adapter is IIncentivized)
			{
				cached = ((IIncentivized)adapter).has_cached(placement_id);
			}
			else
			{
				continue;
			}
			if (cached)
			{
				return adapter;
			}
			if (first == null)
			{
				first = adapter;
			}
		}
		return first;
	}

	private static void cache(AdKind kind, string placement_alias, string placement_id)
	{
		// Every adapter of that kind is asked to cache the placement, not just the one that
		// showed, so the next show can find it ready.
		for_each_adapter(adapter =>
		{
			if (kind == AdKind.Interstitial && adapter is IInterstitial)
			{
				((IInterstitial)adapter).cache(placement_alias, placement_id);
			}
			else if (kind == AdKind.Incentivized && adapter is IIncentivized)
			{
				((IIncentivized)adapter).cache(placement_alias, placement_id);
			}
		});
	}

	/// <summary>
	/// In order: metric, failure event, re-cache, then the quit check for interstitials.
	/// </summary>
	private static void show_failed(AdKind kind, string provider, string placement_alias, string placement_id, string reason)
	{
		Debug.Log("AdSystem: " + kind + " '" + placement_alias + "' failed (" + reason + ")");
		Dictionary<string, string> reason_data = new Dictionary<string, string>();
		reason_data[PARAM_REASON] = reason;
		track(kind, "ShowFailed", provider, placement_alias, reason_data);

		if (kind == AdKind.Interstitial)
		{
			raise(OnInterstitialFailedEvent, provider, placement_alias);
		}
		else
		{
			raise(OnIncentivizedFailedEvent, provider, placement_alias);
		}
		// Before initialize there are no adapters to ask.
		if (s_initialized)
		{
			cache(kind, placement_alias, placement_id);
		}
		if (kind == AdKind.Interstitial)
		{
			// A quit interstitial that fails still quits the game.
			quit_if_requested();
		}
	}

	private static void quit_if_requested()
	{
		if (!s_quit_requested)
		{
			return;
		}
		// Cleared before quitting so a second path cannot call Quit again.
		s_quit_requested = false;
		Application.Quit();
	}

	private static bool is_pending(AdKind kind, string provider, string placement_alias)
	{
		// Strings compare ordinally. A callback for another provider or placement leaves the
		// pending show untouched.
		return s_pending_show != null && s_pending_show.m_kind == kind &&
			s_pending_show.m_provider == provider && s_pending_show.m_placement_alias == placement_alias;
	}

	// Run each frame by the callback handler: a show whose ad is not displayed in time counts as failed.
	internal static void update_busy_timeout()
	{
		// Once the ad is displayed the timeout no longer applies, so a long ad is not cut short.
		if (s_pending_show == null || s_pending_show.m_displayed)
		{
			return;
		}
		// Example: with a timeout of 6 and a request at 10.0, a frame at 16.1 gives 6.1 > 6, so
		// the show fails with "Timeout".
		if (Time.realtimeSinceStartup - s_pending_show.m_request_time > AdSystemBusyTimeout)
		{
			PendingShow timed_out = s_pending_show;
			// Cleared before show_failed, so handlers of the failure event can start a new show
			// without being refused as Busy.
			s_pending_show = null;
			show_failed(timed_out.m_kind, timed_out.m_provider, timed_out.m_placement_alias, timed_out.m_placement_id, "Timeout");
		}
	}
	#endregion

	#region Adapter callbacks (through AdSystemCallbackHandler)
	internal static void on_displayed(AdKind kind, string identifier)
	{
		string provider, placement_alias;
		split_identifier(identifier, out provider, out placement_alias);
		// The displayed events are raised even when no pending show matches.
		if (is_pending(kind, provider, placement_alias))
		{
			s_pending_show.m_displayed = true;
		}
		if (kind == AdKind.Interstitial)
		{
			s_interstitial_active = true;
			raise(OnInterstitialDisplayedEvent, provider, placement_alias);
		}
		else
		{
			raise(OnIncentivizedDisplayedEvent, provider, placement_alias);
		}
	}

	internal static void on_dismissed(AdKind kind, string identifier)
	{
		string provider, placement_alias;
		split_identifier(identifier, out provider, out placement_alias);
		// Without a matching pending show, the alias also serves as the placement id for
		// re-caching.
		string placement_id = placement_alias;
		if (is_pending(kind, provider, placement_alias))
		{
			placement_id = s_pending_show.m_placement_id;
			s_pending_show = null;
		}
		if (kind == AdKind.Interstitial)
		{
			s_interstitial_active = false;
			raise(OnInterstitialDismissedEvent, provider, placement_alias);
		}
		else
		{
			raise(OnIncentivizedDismissedEvent, provider, placement_alias);
		}
		// The placement is cached again after every dismissal, so the next show has an ad ready.
		cache(kind, placement_alias, placement_id);
		if (kind == AdKind.Interstitial)
		{
			quit_if_requested();
		}
	}

	// A load failure fails the show waiting for it; without one it only means nothing is cached.
	internal static void on_failed_to_load(AdKind kind, string identifier)
	{
		string provider, placement_alias;
		split_identifier(identifier, out provider, out placement_alias);
		// A load failure after the ad is displayed does not fail the show.
		if (!is_pending(kind, provider, placement_alias) || s_pending_show.m_displayed)
		{
			Debug.Log("AdSystem: " + provider + " has no " + kind + " for '" + placement_alias + "'");
			return;
		}
		string placement_id = s_pending_show.m_placement_id;
		s_pending_show = null;
		show_failed(kind, provider, placement_alias, placement_id, "FailedToLoad");
	}

	/// <summary>
	/// Only logged and tracked; no event is raised.
	/// </summary>
	internal static void on_reward_delayed(string identifier)
	{
		string provider, placement_alias;
		split_identifier(identifier, out provider, out placement_alias);
		Debug.Log("AdSystem: reward from " + provider + " for '" + placement_alias + "' is delayed");
		track(AdKind.Incentivized, "RewardDelayed", provider, placement_alias, null);
	}

	internal static void on_reward_granted(string reward_json)
	{
		// The reward is not matched against the pending show; any readable table is handed on.
		Dictionary<string, object> table = reward_json.dictionary_from_json();
		if (table == null)
		{
			Debug.LogWarning("AdSystem: reward granted with an unreadable table: " + reward_json);
			return;
		}

		RewardInfo reward_info = new RewardInfo();
		reward_info.m_provider_name = get_string(table, KEY_PROVIDER_NAME);
		reward_info.m_placement_alias = get_string(table, KEY_PLACEMENT_ALIAS);
		// The id falls back to the alias only when the key is absent; a key whose value is null
		// gives an empty id.
		reward_info.m_placement_id = table.ContainsKey(KEY_PLACEMENT_ID) ? get_string(table, KEY_PLACEMENT_ID) : reward_info.m_placement_alias;
		// Parsed with the invariant culture. A missing or unreadable amount leaves 0, since
		// TryParse sets it on failure: "25" gives 25 and "" gives 0.
		int.TryParse(get_string(table, KEY_REWARD_AMOUNT), NumberStyles.Integer, CultureInfo.InvariantCulture, out reward_info.m_reward_amount);

		Debug.Log("AdSystem: reward of " + reward_info.m_reward_amount + " from " + reward_info.m_provider_name + " for '" + reward_info.m_placement_alias + "'");
		// Copied to a local before the null check, so the handler that is called is the one that
		// was checked.
		RewardGrantedDelegate handler = OnRewardGrantedEvent;
		if (handler != null)
		{
			handler(ref reward_info);
		}
	}

	internal static void on_reward_failed_to_grant(string reward_json)
	{
		Debug.LogWarning("AdSystem: reward failed to grant: " + reward_json);
	}

	// Metric event for an adapter callback that names its provider and placement ("Tapjoy_offer_wall").
	internal static void track_identifier(AdKind kind, string what, string identifier)
	{
		string provider, placement_alias;
		split_identifier(identifier, out provider, out placement_alias);
		track(kind, what, provider, placement_alias, null);
	}

	// Metric event for an adapter callback that sends a table; its other entries go with the event.
	internal static void track_table(AdKind kind, string what, string json)
	{
		// An unreadable table counts as empty, so the event then has an empty provider and
		// placement.
		Dictionary<string, object> table = json.dictionary_from_json() ?? new Dictionary<string, object>();
		Dictionary<string, string> data = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> entry in table)
		{
			// The provider and alias keys become the Provider and Placement parameters; every
			// other entry becomes a string. Example: {"GC_PROVIDER_NAME": "Tapjoy",
			// "REWARD_AMOUNT": 25} gives Provider "Tapjoy" and REWARD_AMOUNT "25".
			if (entry.Key != KEY_PROVIDER_NAME && entry.Key != KEY_PLACEMENT_ALIAS)
			{
				data[entry.Key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
			}
		}
		track(kind, what, get_string(table, KEY_PROVIDER_NAME), get_string(table, KEY_PLACEMENT_ALIAS), data);
	}

	internal static void on_application_pause(bool paused)
	{
		for_each_adapter(adapter =>
		{
			// An adapter that implements both interfaces gets the pause or unpause once through
			// each.
			if (adapter is IInterstitial)
			{
				if (paused) { ((IInterstitial)adapter).on_pause(); } else { ((IInterstitial)adapter).on_unpause(); }
			}
			if (adapter is IIncentivized)
			{
				if (paused) { ((IIncentivized)adapter).on_pause(); } else { ((IIncentivized)adapter).on_unpause(); }
			}
		});
	}

	internal static void on_application_quit()
	{
		for_each_adapter(adapter =>
		{
			if (adapter is IInterstitial)
			{
				((IInterstitial)adapter).on_quit();
			}
			if (adapter is IIncentivized)
			{
				((IIncentivized)adapter).on_quit();
			}
			// Each adapter's on_quit calls come before its shutdown.
			adapter.shutdown();
		});
	}
	#endregion

	#region Helpers
	// Adapter identifiers are "<provider>_<placement alias>"; provider names have no underscore.
	private static void split_identifier(string identifier, out string provider, out string placement_alias)
	{
		identifier = identifier ?? string.Empty;
		// Split at the first underscore, so the alias may hold more: "Tapjoy_offer_wall" gives
		// "Tapjoy" and "offer_wall". With no underscore, the whole string is the provider and the
		// alias is empty.
		int separator = identifier.IndexOf('_');
		if (separator < 0)
		{
			provider = identifier;
			placement_alias = string.Empty;
			return;
		}
		provider = identifier.Substring(0, separator);
		placement_alias = identifier.Substring(separator + 1);
	}

	private static string get_string(Dictionary<string, object> table, string key)
	{
		object value;
		// A missing key or a null value both give an empty string; other values are formatted with
		// the invariant culture, so 2.5 becomes "2.5".
		if (!table.TryGetValue(key, out value) || value == null)
		{
			return string.Empty;
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	// Runs action on every adapter still alive; one that throws is logged and the others go on.
	private static void for_each_adapter(Action<AdWrapperBase> action)
	{
		// A snapshot, so an action that changes s_adapters does not disturb the loop.
		foreach (AdWrapperBase adapter in s_adapters.ToArray())
		{
			// Destroyed Unity objects compare equal to null and are skipped.
			if (adapter == null)
			{
				continue;
			}
			try
			{
				action(adapter);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}

	private static void raise(Action<string, string> ad_event, string provider, string placement_alias)
	{
		if (ad_event != null)
		{
			ad_event(provider, placement_alias);
		}
	}

	private static void track(AdKind kind, string what, string provider, string placement_alias, Dictionary<string, string> extra_data)
	{
		Dictionary<string, string> data = new Dictionary<string, string>();
		// Later writes win: Provider and Placement come first, then the generic values, then
		// extra_data, so an extra_data key named "Provider" replaces the provider.
		data[PARAM_PROVIDER] = provider ?? string.Empty;
		data[PARAM_PLACEMENT] = placement_alias ?? string.Empty;
		foreach (KeyValuePair<string, string> entry in s_generic_metric_values)
		{
			data[entry.Key] = entry.Value;
		}
		if (extra_data != null)
		{
			foreach (KeyValuePair<string, string> entry in extra_data)
			{
				data[entry.Key] = entry.Value;
			}
		}
		// The name joins kind and step, as in "InterstitialShowFailed", and the kind's name is
		// also the category.
		Metrics.track_event(new MetricEventData(kind.ToString() + what, METRIC_PHYLUM, METRIC_CLASS, kind.ToString(), data), MetricsLevel.Normal);
	}
	#endregion
}
