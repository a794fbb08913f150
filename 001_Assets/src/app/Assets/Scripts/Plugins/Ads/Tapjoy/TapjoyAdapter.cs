/*
 * Connects the game's ad system to the Tapjoy SDK as an incentivized offer-wall provider.
 * initialize sets consent, connects, and subscribes to SDK events. On the first successful
 * connection, the adapter sets the user ID, flushes queued pay-per-action events, requests the
 * offer-wall placement and starts a heartbeat coroutine that polls the currency balance. With
 * client-side rewarding on, each non-zero balance is spent in full and added to a total kept in
 * PlayerPrefs under a key that includes the advertiser ID. When the spend succeeds, the difference
 * between that total and the remaining balance is granted. Outcomes go to the callback GameObject
 * via SendMessage and to Metrics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;
using TapjoyUnity.Internal;
using UnityEngine;

public class TapjoyAdapter : AdWrapperBase, IIncentivized {
	#region Constants
	/// <summary>
	/// Names under which CoroutineManager starts the coroutines; shutdown stops them by the same
	/// names.
	/// </summary>
	private const string TAPJOY_HEARTBEAT_COROUTINE_NAME  = "tapjoy_heartbeat_coroutine";
	private const string TAPJOY_CONNECTION_COROUTINE_NAME = "connect_to_tapjoy_coroutine";

	/// <summary>
	/// The two lifetime keys are only prefixes: "::" plus the advertiser ID is appended once that
	/// ID is known.
	/// </summary>
	private const string LIFETIME_TAPJOY_POINTS_SAVE_KEY         = "TapjoyAdapter::LifeTimeTapjoyPoints";
	private const string LIFETIME_TAPJOY_POINTS_AWARDED_SAVE_KEY = "TapjoyAdapter::LifeTimeTapjoyPointsAwarded";
	/// <summary>
	/// Holds pay-per-action event IDs recorded while disconnected, each prefixed with "|".
	/// </summary>
	private const string TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY       = "TapjoyAdapter::QueuedPPEEvents";

	private const string PARAM_PLACEMENT       = "Placement";
	private const string PARAM_ADDITIONAL_DATA = "AdditionalData";

	/// <summary>
	/// Extra seconds the heartbeat waits after a spend request before it polls the balance again.
	/// </summary>
	private const float SPEND_POINT_TIMEOUT = 10f;
	/// <summary>
	/// Delay before retrying a connection that failed before any connection has succeeded.
	/// </summary>
	private const  float CONNECTION_TIMEOUT = 10f;
	#endregion

	/// <summary>
	/// Built once on first use and shared by all instances; maps a game action key to its Tapjoy
	/// event ID.
	/// </summary>
	private static Dictionary<string, string> s_action_ids = null;

	#region Inspector Data
	[SerializeField]
	private bool m_client_side_rewarding_enabled = true;

	[SerializeField]
	private float[] m_get_tap_points_heartbeat_seconds  = new float[] { 1f, 2f, 4f, 8f, 10f, 15f };

	[SerializeField]
	int m_heartbeat_warn_index = 4;

	[SerializeField]
	private string m_offer_wall_placement_id = "offer_wall";

	[SerializeField]
	private UserIDType m_user_id_type = UserIDType.INVALID;
	#endregion

	#region local variables
	private bool    m_connected_to_tapjoy_once = false;
	private bool    m_loading_tap_points       = false;
	private bool    m_spending_points          = false;
	private bool    m_content_ready_listener_attached = false;

	private GameObject m_ad_system_object;

	/// <summary>
	/// Starts at 5, the last index of the default array, so before any show the heartbeat polls
	/// every 15 s.
	/// </summary>
	private int     m_heartbeat_index   = 5;
	/// <summary>
	/// Seconds of poll intervals summed since the last show; sent with the reward-timing and
	/// overdrawn-spend metrics.
	/// </summary>
	private float   m_heartbeat_elapsed = 0f;

	TJPlacement m_offerwall_placement = null;
	string m_placement_alias = string.Empty;

	/// <summary>
	/// Set to the balance spent in spend_points and to the remaining balance after a successful
	/// spend, so after a full spend it is back to 0.
	/// </summary>
	private int m_lifetime_tapjoy_points                  = 0;
	/// <summary>
	/// Both save keys stay null until the advertiser ID arrives; until then the totals live only in
	/// memory.
	/// </summary>
	private string m_lifetime_tapjoy_points_save_key     = null;
	private int m_lifetime_tapjoy_points_awarded          = 0;
	private string m_lifetime_tapjoy_points_awarded_save_key = null;

	private Dictionary<string, string> m_additional_data_dictionary = new Dictionary<string, string>();
	private string m_additional_data_string = string.Empty;
	#endregion

	#region Public Accessors
	public static bool IsViewShowing    { get; private set; }
	public static bool IsConnected      { get { return Tapjoy.IsConnected; } }
	#endregion

	#region local properties
	/// <summary>
	/// The setter writes through to PlayerPrefs only once the per-advertiser key exists.
	/// </summary>
	private int LifeTimeTapjoyPoints {
		get { return m_lifetime_tapjoy_points; }
		set {
			m_lifetime_tapjoy_points = value;
			if(!string.IsNullOrEmpty(m_lifetime_tapjoy_points_save_key)){
				PlayerPrefs.SetInt(m_lifetime_tapjoy_points_save_key, m_lifetime_tapjoy_points);
			}
		}
	}

	private int LifeTimeTapjoyPointsAwarded {
		get { return m_lifetime_tapjoy_points_awarded; }
		set {
			m_lifetime_tapjoy_points_awarded = value;
			if(!string.IsNullOrEmpty(m_lifetime_tapjoy_points_awarded_save_key)){
				PlayerPrefs.SetInt(m_lifetime_tapjoy_points_awarded_save_key, m_lifetime_tapjoy_points_awarded);
			}
		}
	}
	#endregion

	public static string SupportURL { get { return Tapjoy.GetSupportURL(); }}

	/// <summary>
	/// Unknown or blank keys do nothing. When connected, the event is sent at once; otherwise it is
	/// appended to the queued string, e.g. "" then "|a" then "|a|b", and sent by
	/// send_completed_actions on the next successful connection.
	/// </summary>
	public static void action_complete(string action_id_key) {
		setup_ppe_action_ids();

		string tapjoy_ppe_event = string.Empty;
		if (!s_action_ids.TryGetValue(action_id_key, out tapjoy_ppe_event)) {
			// Silent fail for missing ID
			return;
		}

		// Silent fail for blank IDs
		if (string.IsNullOrEmpty(tapjoy_ppe_event)) {
			return;
		}

		if (IsConnected) {
			Tapjoy.ActionComplete(tapjoy_ppe_event);
		} else {
			string save_data = PlayerPrefs.GetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
			save_data += "|" + tapjoy_ppe_event;
			PlayerPrefs.SetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, save_data);
		}
	}

	/// <summary>
	/// The dictionary is assigned before the configuration check, so a missing configuration is not
	/// checked again. Entries must be "key:event"; entries with zero or several colons are skipped,
	/// and a repeated key keeps its last event.
	/// </summary>
	private static void setup_ppe_action_ids() {
		if (s_action_ids != null) {
			return;
		}
		s_action_ids = new Dictionary<string, string>();

		if (!AppIDs.has_string_id(ValidAppIDs.TapjoyPayPerActionIDs)) {
			return;
		}	

		foreach(string event_ids_pair in AppIDs.TapjoyPayPerActionIDs) {
			string[] event_ids = event_ids_pair.Split(':');
			if (event_ids.Length != 2) {
				continue;
			}
			s_action_ids[event_ids[0]] = event_ids[1];
		}
	}

	private static void send_completed_actions() {
		if (!IsConnected) {
			return;
		}
		string save_data = PlayerPrefs.GetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
		// RemoveEmptyEntries drops the empty piece before the leading "|", so "|a|b" yields a and
		// b.
		string[] action_ids = save_data.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
		if (action_ids.Length == 0) {
			return;
		}

		foreach(string action_id in action_ids) {
			Tapjoy.ActionComplete(action_id);
		}

		// Cleared only after every queued event has been sent.
		PlayerPrefs.SetString(TAPJOY_QUEUED_PPE_EVENTS_SAVE_KEY, string.Empty);
	}

	public static void on_level_change(int level) {
		if (IsConnected) {
			Tapjoy.SetUserLevel(level);
		}
	}

	public override string get_identity() {
		return "Tapjoy";
	}

	string get_current_event_identifier() {
		return get_identity() + "_" + m_placement_alias;
	}

	#region AdWrapperBase methods
	/// <summary>
	/// callback_handler names the GameObject that receives all SendMessage notifications. If Tapjoy
	/// is already connected, the success path runs at once instead of connecting again. The
	/// lifetime totals are loaded last, or deferred until the advertiser ID is obtained.
	/// </summary>
	public override void initialize(string callback_handler) {
		// tapjoy setup
		Tapjoy.SubjectToGDPR(ABVariables.GDPR_PROMPT_ENABLED.Value);
		string gdpr_permission_granted = TermsOfServiceManager.IsGDPRPermissionGranted ? "1" : "0";
		Tapjoy.SetUserConsent(gdpr_permission_granted);

		// This replaces the default tapjoy unity API Binding Android
		ApiBindingAndroid.Install();
		m_ad_system_object = GameObject.Find(callback_handler);
		if (!IsConnected) {
			Tapjoy.OnConnectSuccess += on_connect_success_listener;
			Tapjoy.OnConnectFailure += on_connect_failure_listener;
			Tapjoy.Connect(AppIDs.TapjoySdkKey);
		} else {
			on_connect_success_listener();
		}

		if (Debug.isDebugBuild) {
			Tapjoy.SetDebugEnabled(true);
		}	
		// setup listeners
		Tapjoy.OnEarnedCurrency              += on_tap_points_earned_listener;
		Tapjoy.OnGetCurrencyBalanceResponse  += get_tap_points_succeeded_listener;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += get_tap_points_failed_listener;
		
		Tapjoy.OnSpendCurrencyResponseFailure += spend_tap_points_failed_listener;
		Tapjoy.OnSpendCurrencyResponse += spend_tap_points_succeeded_listener;

		TJPlacement.OnContentShow    += view_opened_listener;
		TJPlacement.OnContentDismiss += view_closed_listener;
		TJPlacement.OnPurchaseRequest += on_purchase_request_listener;
		TJPlacement.OnRewardRequest += on_reward_request_listener;

		refresh_additional_data_metrics();

		load_lifetime_total();
	}

	/// <summary>
	/// Rebuilds the JSON of device IDs that is attached to every metric event as AdditionalData.
	/// </summary>
	private void refresh_additional_data_metrics() {
		m_additional_data_dictionary["AdvertiserID"] = DeviceUtilities.AdvertiserID;
		m_additional_data_dictionary["VendorID"] = DeviceUtilities.get_vendor_id();
		m_additional_data_string = m_additional_data_dictionary.to_json();
	}

	/// <summary>
	/// Before the first success, it waits CONNECTION_TIMEOUT seconds and then connects; the failure
	/// listener stays subscribed, so each failure schedules another attempt.
	/// </summary>
	private IEnumerator connect_to_tapjoy_coroutine() {
		if (!m_connected_to_tapjoy_once) {
			yield return new WaitForSeconds(CONNECTION_TIMEOUT);
		}
		Tapjoy.Connect(AppIDs.TapjoySdkKey);
	}

	/// <summary>
	/// The connect listeners are removed here, so a later connect failure no longer schedules a
	/// retry.
	/// </summary>
	public void on_connect_success_listener() {
		m_connected_to_tapjoy_once = true;
		Tapjoy.OnConnectSuccess -= on_connect_success_listener;
		Tapjoy.OnConnectFailure -= on_connect_failure_listener;

		if (m_user_id_type != UserIDType.INVALID) {
			Tapjoy.SetUserID(UserIDs.get_user_id(m_user_id_type));
			UserIDs.on_user_id_changed_event += on_user_id_changed_listener;
		}

		send_completed_actions();

		create_placement();

		CoroutineManager.Instance.start_coroutine(this, TAPJOY_HEARTBEAT_COROUTINE_NAME, get_tap_points_coroutine());
	}

	/// <summary>
	/// Retries only until one connection has succeeded.
	/// </summary>
	public void on_connect_failure_listener() {
		if (!m_connected_to_tapjoy_once) {
			CoroutineManager.Instance.start_coroutine(this, TAPJOY_CONNECTION_COROUTINE_NAME, connect_to_tapjoy_coroutine());
		}
	}

	/// <summary>
	/// Resends the user ID only when the changed ID is of the configured type.
	/// </summary>
	void on_user_id_changed_listener(UserIDType user_id_type) {
		if (m_user_id_type == user_id_type) {
			Tapjoy.SetUserID(UserIDs.get_user_id(m_user_id_type));
		}
	}

	/// <summary>
	/// The request listeners are removed by whichever of the success or failure handlers fires
	/// first, so they serve this single request.
	/// </summary>
	void create_placement() {
		m_offerwall_placement = TJPlacement.CreatePlacement(m_offer_wall_placement_id);
		TJPlacement.OnRequestFailure += on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess += on_placement_request_success_listener;
		m_offerwall_placement.RequestContent();
	}

	/// <summary>
	/// Logs the failure with the placement name and reports the offer wall as failed to load.
	/// </summary>
	public void on_placement_request_failure_listener(TJPlacement placement, string error) {
		var event_name = "TapjoyFailedToLoadPlacement";
		var phylum = "CyleBex";
		var class_name = "Monetization";
		var order = "Offerwall";

		var ad_data = new Dictionary<string, string>();
		ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

		Metrics.track_event(new MetricEventData(
			event_name,
			phylum,
			class_name,
			order,
			ad_data,
			placement.GetName()),
			MetricsLevel.Debug);

		TJPlacement.OnRequestFailure -= on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess -= on_placement_request_success_listener;
		offer_wall_failed_to_load_listener();
	}

	public void on_placement_request_success_listener(TJPlacement placement) {
		TJPlacement.OnRequestFailure -= on_placement_request_failure_listener;
		TJPlacement.OnRequestSuccess -= on_placement_request_success_listener;
	}

	public void on_purchase_request_listener(TJPlacement placement, TJActionRequest request, string productId){}
	public void on_reward_request_listener(TJPlacement placement, TJActionRequest request, string itemId, int quantity){}

	public override void shutdown() {
		TJPlacement.OnContentShow    -= view_opened_listener;
		TJPlacement.OnContentDismiss -= view_closed_listener;

		Tapjoy.OnEarnedCurrency              -= on_tap_points_earned_listener;
		Tapjoy.OnGetCurrencyBalanceResponse  -= get_tap_points_succeeded_listener;

		Tapjoy.OnSpendCurrencyResponseFailure -= spend_tap_points_failed_listener;
		Tapjoy.OnSpendCurrencyResponse -= spend_tap_points_succeeded_listener;

		CoroutineManager.Instance.stop_coroutine(this, TAPJOY_HEARTBEAT_COROUTINE_NAME);
		CoroutineManager.Instance.stop_coroutine(this, TAPJOY_CONNECTION_COROUTINE_NAME);
	}

	/// <summary>
	/// The -= before += keeps the advertiser-ID listener from being attached twice when this runs
	/// more than once. Once the key is known, stored values are read into the fields directly,
	/// bypassing the setters, so nothing is written back.
	/// </summary>
	private void load_lifetime_total() {
		if (string.IsNullOrEmpty(m_lifetime_tapjoy_points_save_key)) {
			DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
			DeviceUtilities.OnAdvertiserIDObtained += on_advertiser_id_obtained_listener;
			return;
		}

		if (PlayerPrefs.HasKey(m_lifetime_tapjoy_points_save_key)) {
			m_lifetime_tapjoy_points = PlayerPrefs.GetInt(m_lifetime_tapjoy_points_save_key);
		}

		if (PlayerPrefs.HasKey(m_lifetime_tapjoy_points_awarded_save_key)) {
			m_lifetime_tapjoy_points_awarded = PlayerPrefs.GetInt(m_lifetime_tapjoy_points_awarded_save_key);
		}
	}

	/// <summary>
	/// Unsubscribes first, so a later ID event cannot rebuild the keys; then it builds
	/// per-advertiser keys and reloads the totals under them.
	/// </summary>
	private void on_advertiser_id_obtained_listener(string id) {
		DeviceUtilities.OnAdvertiserIDObtained -= on_advertiser_id_obtained_listener;
		refresh_additional_data_metrics();
		m_lifetime_tapjoy_points_save_key = LIFETIME_TAPJOY_POINTS_SAVE_KEY + "::" + id;
		m_lifetime_tapjoy_points_awarded_save_key = LIFETIME_TAPJOY_POINTS_AWARDED_SAVE_KEY + "::" + id;
		load_lifetime_total();
	}

	public override void enable_test_mode() {
		// Tapjoy doesn't have a test mode api.
	}
	public override void create_platform_interstitial(Dictionary<string, object> value_table){}
	/// <summary>
	/// Both keys must be present, or the indexer throws; a value that is not a string becomes null
	/// through the as cast.
	/// </summary>
	public override void create_platform_incentivized(Dictionary<string, object> value_table){
		((IIncentivized) this).show(value_table["GC_PLACEMENT_ALIAS"] as string, value_table["GC_PLACEMENT_ID"] as string);
	}
	public override void create_platform_banner(Dictionary<string, object> value_table){}
	#endregion

	#region IIncentivizedAd Implementation
	/// <summary>
	/// Resets the heartbeat to the 1 s interval and the elapsed time to 0, so a reward earned in
	/// the wall is picked up quickly. When disconnected or when the content is not ready, it
	/// reports a failed load instead of showing anything.
	/// </summary>
	void IIncentivized.show(string placement_alias, string placement_id){
		m_heartbeat_index = 0;
		m_heartbeat_elapsed = 0f;

		m_placement_alias = placement_alias;
		if (!IsConnected){
			m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
			m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
			return;
		}

		if (!m_offerwall_placement.IsContentReady()) {
			var event_name = "TapjoyContentNotReady";
			var phylum = "CyleBex";
			var class_name = "Monetization";
			var order = "Offerwall";

			var ad_data = new Dictionary<string, string>();
			ad_data.Add(PARAM_PLACEMENT, m_offerwall_placement.GetName());
			ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

			Metrics.track_event(new MetricEventData(
				event_name,
				phylum,
				class_name,
				order,
				ad_data),
				MetricsLevel.Debug);

			// The flag keeps OnContentReady from gaining more than one subscription across
			// repeated shows.
			if (!m_content_ready_listener_attached) {
				m_content_ready_listener_attached = true;
				TJPlacement.OnContentReady += on_placement_content_ready_listener;
			}

			m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
			m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
			return;
		}

		m_offerwall_placement.ShowContent();
	}

	/// <summary>
	/// Only logs readiness; it does not show the wall. It then unsubscribes and clears the flag, so
	/// a later failed show can attach it again.
	/// </summary>
	public void on_placement_content_ready_listener(TJPlacement placement) {
		var placementName = placement != null ? placement.GetName() : "unknown";
		var event_name = "TapjoyContentReady";
		var phylum = "CyleBex";
		var class_name = "Monetization";
		var order = "Offerwall";

		var ad_data = new Dictionary<string, string>();
		ad_data.Add(PARAM_PLACEMENT, placementName);
		ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

		Metrics.track_event(new MetricEventData(
			event_name,
			phylum,
			class_name,
			order,
			ad_data),
			MetricsLevel.Debug);

		TJPlacement.OnContentReady -= on_placement_content_ready_listener;
		m_content_ready_listener_attached = false;
	}

	void IIncentivized.cache(string placement_alias, string placement_id){}

	/// <summary>
	/// Returns false until connected and the placement has been created.
	/// </summary>
	bool IIncentivized.has_cached(string placement_id){
		if (!IsConnected || m_offerwall_placement == null){
			return false;
		}
		return m_offerwall_placement.IsContentReady();
	}

	void IIncentivized.on_pause(){}
	void IIncentivized.on_unpause(){}
	void IIncentivized.on_quit(){}
	#endregion

	/// <summary>
	/// The flag stops overlapping balance requests; the balance response listeners clear it.
	/// </summary>
	private void send_get_tap_points_request() {
		if (!m_loading_tap_points) {
			m_loading_tap_points = true;
			Tapjoy.GetCurrencyBalance();
		}
	}

	/// <summary>
	/// Each pass polls, picks the interval at the current index, advances the index up to the last
	/// entry, and waits that interval. If a spend was started since the last pass, it first waits
	/// SPEND_POINT_TIMEOUT so the spend can settle.
	/// </summary>
	private IEnumerator get_tap_points_coroutine() {
		while (true) {
			if (m_spending_points) {
				m_spending_points = false;
				// We assume spennd succeedded.  Wait for another tick before we check we
				// grant the points.
				yield return new WaitForSeconds(SPEND_POINT_TIMEOUT);
			}
			send_get_tap_points_request();

			int current_index = m_heartbeat_index;
			if (m_heartbeat_index < m_get_tap_points_heartbeat_seconds.Length - 1) {
				m_heartbeat_index++;
			}

			if (current_index == m_heartbeat_warn_index) {
				m_ad_system_object.SendMessage("incentivized_delayed_listener", get_current_event_identifier());
			}
			// Elapsed grows by the interval about to be waited, e.g. 1 + 2 + 4 = 7 after three
			// passes from a fresh show.
			m_heartbeat_elapsed += m_get_tap_points_heartbeat_seconds[current_index];
			yield return new WaitForSeconds(m_get_tap_points_heartbeat_seconds[current_index]);
		}
	}

	#region Tapjoy Placement event handlers
	private void offer_wall_failed_to_load_listener() {
		if (m_ad_system_object != null) {
			m_ad_system_object.SendMessage("incentivized_failed_to_load_listener", get_current_event_identifier());
			m_ad_system_object.SendMessage("track_incentivized_failed_to_load_listener", get_current_event_identifier());
		}
	}

	private void view_opened_listener(TJPlacement placement) {
		if (m_ad_system_object != null) {
			m_ad_system_object.SendMessage("incentivized_displayed_listener", get_current_event_identifier());
			m_ad_system_object.SendMessage("track_incentivized_displayed_listener", get_current_event_identifier());
		}
		IsViewShowing = true;
	}

	/// <summary>
	/// Polls at once so points earned in the wall are found. It then requests new content so the
	/// placement can be ready for the next show.
	/// </summary>
	private void view_closed_listener(TJPlacement placement) {
		send_get_tap_points_request();
		if (m_ad_system_object != null) {
			m_ad_system_object.SendMessage("incentivized_dismissed_listener", get_current_event_identifier());
			m_ad_system_object.SendMessage("track_incentivized_dismissed_listener", get_current_event_identifier());
		}
		IsViewShowing = false;
		m_offerwall_placement.RequestContent();
	}

	/// <summary>
	/// Only reports the earned amount for tracking; the player is granted points through the spend
	/// path.
	/// </summary>
	private void on_tap_points_earned_listener(string currency_name, int amount) {
		if (m_ad_system_object == null) {
			return;
		}

		var ad_data = new Dictionary<string, object>();
		ad_data.Add("TapjoySaleMultiplier", Tapjoy.GetCurrencyMultiplier());

		Dictionary<string, string> callback_table = new Dictionary<string, string>();
		callback_table.Add("GC_PROVIDER_NAME", get_identity());
		callback_table.Add("GC_PLACEMENT_ALIAS", m_placement_alias);
		callback_table.Add("REWARD_AMOUNT", amount.ToString());
		callback_table.Add("ADDITIONAL_DATA", ad_data.to_json());
		string callback_table_string = callback_table.to_json();

		m_ad_system_object.SendMessage("track_incentivized_reward_earned_listener", callback_table_string);
	}

	/// <summary>
	/// With client-side rewarding off, the response is ignored entirely.
	/// </summary>
	private void get_tap_points_succeeded_listener(string currency_name, int balance) {
		if (!m_client_side_rewarding_enabled) {
			return;
		}
		m_loading_tap_points = false;

		int points_to_spend = get_spendable_points(balance);
		if (points_to_spend == 0) {
			return;
		}

		spend_points(points_to_spend);
	}

	private void get_tap_points_failed_listener(string error) {
		m_loading_tap_points = false;
	}

	/// <summary>
	/// Resets the total to 0 when nothing is stored under the key. It returns the whole balance,
	/// clamped to at least 0. A balance below the stored total is logged but still returned.
	/// </summary>
	int get_spendable_points(int points) {
		if (!PlayerPrefs.HasKey(m_lifetime_tapjoy_points_save_key)) {
			LifeTimeTapjoyPoints = 0;
		}

		if (points == 0) {
			return 0;
		}

		if (points < LifeTimeTapjoyPoints) {
			var event_name = "TapjoyLifetimePointError";
			var phylum = "CyleBex";
			var class_name = "Monetization";
			var order = "Offerwall";
			var ad_data = new Dictionary<string, string>();
			ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

			Metrics.track_event(new MetricEventData(
				event_name,
				phylum,
				class_name,
				order,
				ad_data),
				MetricsLevel.Debug);
		}
		return Mathf.Max(0, points);
	}

	/// <summary>
	/// Records the amount before asking Tapjoy to spend it, so the success listener can compute the
	/// award. It sets m_spending_points so the heartbeat waits before its next poll.
	/// </summary>
	void spend_points(int points_to_spend) {
		if (points_to_spend <= 0) {
			return;
		}

		LifeTimeTapjoyPoints += points_to_spend;
		m_spending_points     = true;
		Tapjoy.SpendCurrency(points_to_spend);
	}

	/// <summary>
	/// Adds to the awarded total, notifies the callback object, and logs the time from show to
	/// reward.
	/// </summary>
	void reward_points(int points) {
		LifeTimeTapjoyPointsAwarded += points;
		var ad_data = new Dictionary<string, object>();
		ad_data.Add("TapjoySaleMultiplier", Tapjoy.GetCurrencyMultiplier());

		var callback_table = new Dictionary<string, string>();
		callback_table.Add("GC_PROVIDER_NAME", get_identity());
		callback_table.Add("GC_PLACEMENT_ALIAS", m_placement_alias);
		callback_table.Add("REWARD_AMOUNT", points.ToString());
		callback_table.Add("ADDITIONAL_DATA", ad_data.to_json());

		if (m_ad_system_object != null) {
			string callback_table_string = callback_table.to_json();
			m_ad_system_object.SendMessage("incentivized_reward_granted_listener", callback_table_string);
			m_ad_system_object.SendMessage("track_incentivized_reward_granted_listener", callback_table_string);
		}

		var event_name = "TapjoyTimeToReward";
		var phylum = "CyleBex";
		var class_name = "Monetization";
		var order = "Offerwall";
		var additional_data = new Dictionary<string, string>();
		additional_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

		Metrics.track_event(new MetricEventData(
			event_name,
			phylum,
			class_name,
			order,
			additional_data,
			m_heartbeat_elapsed),
			MetricsLevel.Debug);
	}

	/// <summary>
	/// The award is the tracked total minus the remaining balance. E.g. a balance of 50 is spent,
	/// making the total 50. When Tapjoy then reports 0 left, 50 is awarded and the total is set
	/// back to 0. A non-zero remainder is logged, and a result of 0 or less awards nothing and
	/// leaves the total unchanged.
	/// </summary>
	private void spend_tap_points_succeeded_listener(string currency_name, int balance){
		if (LifeTimeTapjoyPoints <= 0){
			// Spend points succeeded, but we weren't tracking points?  How?
			var event_name = "TapjoyErrorOverdrawnSpend";
			var phylum = "CyleBex";
			var class_name = "Monetization";
			var order = "Offerwall";

			var ad_data = new Dictionary<string, string>();
			ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

			Metrics.track_event(new MetricEventData(
				event_name,
				phylum,
				class_name,
				order,
				ad_data,
				m_heartbeat_elapsed),
				MetricsLevel.Debug);
		}

		int points_to_award = LifeTimeTapjoyPoints - balance;

		if (balance != 0){
			// Spend points succeeded, but we didn't completely drain tapjoy????
			var event_name = "TapjoyErrorPartialSpend";
			var phylum = "CyleBex";
			var class_name = "Monetization";
			var order = "Offerwall";

			var ad_data = new Dictionary<string, string>();
			ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

			Metrics.track_event(new MetricEventData(
				event_name,
				phylum,
				class_name,
				order,
				ad_data,
				balance),
				MetricsLevel.Debug);
		}

		// This really shouldn't happen, but nice to track things that shouldn't ever happen.
		if (points_to_award <= 0){
			var event_name = "TapjoyErrorZeroSpend";
			var phylum = "CyleBex";
			var class_name = "Monetization";
			var order = "Offerwall";

			var ad_data = new Dictionary<string, string>();
			ad_data.Add(PARAM_ADDITIONAL_DATA, m_additional_data_string);

			Metrics.track_event(new MetricEventData(
				event_name,
				phylum,
				class_name,
				order,
				ad_data),
				MetricsLevel.Debug);

			return;
		}

		reward_points(points_to_award);
		LifeTimeTapjoyPoints = balance;
	}

	/// <summary>
	/// Sends a reward-failed notification; LifeTimeTapjoyPoints keeps the amount added by
	/// spend_points.
	/// </summary>
	public void spend_tap_points_failed_listener(string error) {
		Dictionary<string, string> callback_table = new Dictionary<string, string>();
		callback_table.Add("GC_PROVIDER_NAME", get_identity());
		callback_table.Add("GC_PLACEMENT_ALIAS", m_placement_alias);
		callback_table.Add("REWARD_FAILED_MESSAGE", "Tapjoy failed to spend points");

		if (m_ad_system_object != null) {
			string callback_table_string = callback_table.to_json();

			m_ad_system_object.SendMessage("incentivized_reward_failed_to_grant_listener", callback_table_string);
			m_ad_system_object.SendMessage("track_incentivized_reward_failed_to_grant_listener", callback_table_string);
		}
	}
	#endregion
}
