/*
 * Resolves one user identifier by walking an ordered list of ID sources and returning the first
 * non-empty result. It also loads, or creates and persists, a per-install GUID in PlayerPrefs.
 * Whenever that GUID is set, a debug metric records whether it was initial, reset or forced; the
 * metric is deferred until Metrics reports it is initialized. Listeners on
 * on_user_id_changed_event hear about each GUID change.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public static class UserIDs
{
	private const string NEW_GUID_CREATED_METRIC_KEY = "Initial";
	private const string NEW_GUID_RECREATED_METRIC_KEY = "Reset";
	private const string NEW_GUID_FORCED_METRIC_KEY = "ForcedSet";

	private const string USER_GUID_SAVE_KEY = "UserIDs::user_guid";

	public const string GC_ID_KEY = "gc_id";
	public const string FACEBOOK_ID_KEY = "facebook_id";
	public const string GAME_CENTER_ID_KEY = "gamecenter_id";
	public const string GOOGLE_PLAY_GAMES_ID_KEY = "gpgs_id";
	public const string VENDOR_ID_KEY = "vendor_id";
	public const string ADVERTISER_ID_KEY = "advertiser_id";
	public const string DEVICE_ID_KEY = "device_id";
	public const string USER_GUID_ID_KEY = "user_guid_id";

	private static readonly Regex GUID_REGEX_FORMAT = new Regex(@"^[a-f0-9]{8}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{4}-[a-f0-9]{12}");

	public static event Action<UserIDType> on_user_id_changed_event = null;
	/// <summary>
	/// Default lookup order. DeviceID is consulted only if a caller includes it through
	/// set_default_id_waterfall.
	/// </summary>
	private static List<UserIDType> s_user_id_type_waterfall = new List<UserIDType> { UserIDType.AdvertiserID, UserIDType.UserGUID, UserIDType.VendorID };
	/// <summary>
	/// Label of a GUID metric still waiting to be sent; empty means nothing is pending.
	/// </summary>
	private static string s_guid_generation_type = string.Empty;
	private static string s_user_guid = string.Empty;

	/// <summary>
	/// Lazily loaded: the first read fetches the stored GUID and creates one if none is stored, so
	/// this never returns empty.
	/// </summary>
	public static string UserGUID
	{
		get
		{
			if (string.IsNullOrEmpty(s_user_guid))
			{
				load_user_guid();
			}

			return s_user_guid;
		}
	}

	public static void initialize()
	{
	}

	private static void on_login_complete_listener(UserIDType type)
	{
		if (on_user_id_changed_event != null)
			on_user_id_changed_event(type);
	}

	/// <summary>
	/// Distinct keeps each type at its first position, and INVALID is removed. For example,
	/// [VendorID, INVALID, VendorID] becomes [VendorID]. If nothing remains, the current order is
	/// kept.
	/// </summary>
	public static void set_default_id_waterfall(UserIDType[] waterfall)
	{
		List<UserIDType> new_waterfall = waterfall.Distinct().ToList();
		new_waterfall.Remove(UserIDType.INVALID);

		if (new_waterfall.Count == 0)
		{
			return;
		}

		s_user_id_type_waterfall = new_waterfall;
	}

	/// <summary>
	/// Because the UserGUID step creates a GUID when none exists, the default order returns either
	/// the advertiser ID or the GUID.
	/// </summary>
	public static string get_user_id()
	{
		foreach (UserIDType type in s_user_id_type_waterfall)
		{
			if (type == UserIDType.INVALID)
				continue;

			string id = get_user_id(type);
			if (!string.IsNullOrEmpty(id))
				return id;
		}

		return string.Empty;
	}

	public static string get_user_id(UserIDType type)
	{
		switch (type)
		{
		// The advertiser ID counts only when ad tracking is enabled and the ID has been obtained;
		// otherwise the result is empty and the waterfall moves on.
		case UserIDType.AdvertiserID:
			if (DeviceUtilities.IsAdTrackingEnabled &&
				DeviceUtilities.IsAdvertiserIDObtained)
			{
				return DeviceUtilities.AdvertiserID;
			}

			break;
		case UserIDType.UserGUID:
			return UserGUID;
		case UserIDType.VendorID:
			return DeviceUtilities.get_vendor_id();
		case UserIDType.DeviceID:
			return DeviceUtilities.get_system_info_device_unique_identifier();
		}

		// Reached for AdvertiserID when it is unavailable, and for INVALID or any type not listed
		// above.
		return string.Empty;
	}

	private static void load_user_guid()
	{
		s_user_guid = PlayerPrefs.GetString(USER_GUID_SAVE_KEY, string.Empty);

		// A missing or empty stored value leads to a new GUID being generated and saved.
		if (string.IsNullOrEmpty(s_user_guid))
		{
			reset_user_guid();
		}
	}

	public static string reset_user_guid(string new_guid = "")
	{
		// An existing key means a GUID was stored before, so a generated GUID is labelled Reset
		// instead of Initial. This includes a stored empty string reached through load_user_guid.
		bool recreate_guid = PlayerPrefs.HasKey(USER_GUID_SAVE_KEY);

		if (string.IsNullOrEmpty(new_guid))
		{
			s_user_guid = Guid.NewGuid().ToString();
			s_guid_generation_type = recreate_guid ? NEW_GUID_RECREATED_METRIC_KEY : NEW_GUID_CREATED_METRIC_KEY;
		}
		else
		{
			// Lowercased to match the lowercase text that Guid.ToString produces.
			s_user_guid = new_guid.ToLower();

			s_guid_generation_type = NEW_GUID_FORCED_METRIC_KEY;
		}

		// Metrics may not be initialized at time of call, so we need to check
		if (Metrics.Instance.Initialized)
		{
			send_guid_metric();
		}
		else
		{
			// Removing before adding keeps one subscription, even when the GUID is reset several
			// times before Metrics initializes.
			Metrics.OnInitializedEvent -= send_guid_metric;
			Metrics.OnInitializedEvent += send_guid_metric;
		}

		// Written and flushed immediately, so the new GUID survives even if the app closes before
		// the next save.
		PlayerPrefs.SetString(USER_GUID_SAVE_KEY, s_user_guid);
		PlayerPrefs.Save();

		if (on_user_id_changed_event != null)
			on_user_id_changed_event(UserIDType.UserGUID);

		return s_user_guid;
	}

	/// <summary>
	/// Unsubscribes itself first, so each deferred subscription sends at most once. Clearing the
	/// label at the end stops a later call from sending the same GUID again.
	/// </summary>
	private static void send_guid_metric()
	{
		Metrics.OnInitializedEvent -= send_guid_metric;

		// Reset method may call generation method, preventing guid generation type from being set
		if (string.IsNullOrEmpty(s_guid_generation_type))
			return;

		string description = "SetGUID";
		string category = "CyleBex";
		string param = "UserIDs";

		Dictionary<string, string> additional_data = new Dictionary<string, string>();
		additional_data.Add("Type", s_guid_generation_type);
		additional_data.Add("Value", s_user_guid);

		Metrics.track_event_debug(new MetricEventData(description, category, param, additional_data));
		s_guid_generation_type = string.Empty;
	}

	/// <summary>
	/// Unlike get_user_id, this includes the advertiser ID whenever it has been obtained, whatever
	/// the ad tracking setting.
	/// </summary>
	public static Dictionary<string, string> get_all_device_ids()
	{
		Dictionary<string, string> ids = new Dictionary<string, string>();

		ids[DEVICE_ID_KEY] = DeviceUtilities.get_system_info_device_unique_identifier();
		ids[VENDOR_ID_KEY] = DeviceUtilities.get_vendor_id();

		if (DeviceUtilities.IsAdvertiserIDObtained)
			ids[ADVERTISER_ID_KEY] = DeviceUtilities.AdvertiserID;

		ids[USER_GUID_ID_KEY] = get_user_id(UserIDType.UserGUID);

		return ids;
	}

	public static Dictionary<string, string> get_all_available_social_ids()
	{
		Dictionary<string, string> ids = new Dictionary<string, string>();

		return ids;
	}

	/// <summary>
	/// Device IDs are copied in after the social IDs, so a device entry replaces a social entry
	/// with the same key.
	/// </summary>
	public static Dictionary<string, string> get_all_available_ids()
	{
		Dictionary<string, string> ids = get_all_available_social_ids();
		get_all_device_ids().ToList().ForEach(x => ids[x.Key] = x.Value);

		return ids;
	}
}
