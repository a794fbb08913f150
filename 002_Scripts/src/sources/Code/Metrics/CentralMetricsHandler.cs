/*
 * Turns game events into analytics events for the Metrics class and keeps three tiers of
 * progression counters: per level, per session and lifetime. init loads the saved per-level and
 * lifetime counters and subscribes to the static game events once; set_player_instance adds the
 * events of one Player object. Each listener either bumps counters in all three tiers, sends an
 * event through track_event, or both. track_event first rewrites the global fields attached to
 * every event, so each event carries the current machine, level, balances and lifetime totals.
 * Level counters are reported and reset on level-up, session counters on pause or quit, and
 * save_data writes the level and lifetime tiers back.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// This class will listen for specific game state events and report them 
/// to the Metrics class
/// </summary> 
public class CentralMetricsHandler : Singleton<CentralMetricsHandler>
{
    /// <summary>
    /// Keys used for specific metrics data
    /// </summary>
	public const string NAME_KEY = "Name";
	/// <summary>
	/// Keys for the string dictionaries attached to events; several are reused across event kinds,
	/// so renaming one changes the field name in every event that uses it.
	/// </summary>
	public const string TYPE_KEY = "Type";
    public const string STATUS_KEY = "Status";
    public const string UI_KEY = "UI";
    public const string MACHINE_KEY = "Machine";
    public const string MACHINE_LEVEL_KEY = "MachineLevel";
    public const string COIN_BALANCE_KEY = "CoinBalance";
    public const string GRAB_BALANCE_KEY = "GrabBalance";
    public const string WEIGHT_KEY = "Weight";
	public const string CLAW_KEY = "Claw";
	public const string JOYSTICK_KEY = "Joystick";
	public const string COLLECTION_NAME_KEY = "CollectionName";
	public const string COLLECTION_TYPE_KEY = "CollectionType";
	public const string TIMES_COLLECTED_KEY = "TimesCollected";
	public const string TIMES_TRADED_KEY = "TimesTraded";
    public const string SCREEN_NAME_KEY = "ScreenName";
    public const string BUTTON_NAME_KEY = "ButtonName";
    public const string BUTTON_PRESSED_KEY = "Pressed";
    /// <summary>
    /// Prepended to the resource keys below for the lifetime totals, so "Total" + "Coins" gives the
    /// global field "TotalCoins".
    /// </summary>
    public const string TOTAL_KEY_PREFIX = "Total";
    public const string COINS_KEY = "Coins";
    public const string XP_KEY = "XP";
    public const string GRABS_KEY = "Grabs";
    public const string PRIZES_KEY = "Prizes";
    public const string IAP_KEY = "IAP";
    public const string OFFERWALL_GRABS_KEY = "OfferwallGrabs";
    public const string VIDEO_GRABS_KEY = "VideoGrabs";
	
    /// <summary>
    /// SaveSystem keys for the per-level tier; load_data and save_data must use the same key for
    /// the same counter, or a value will be read back as the default 0.
    /// </summary>
    private const string CURRENT_LEVEL_COINS_EARNED_SAVE_KEY = "Metrics.CurrentLevelCoinsEarned";
    private const string CURRENT_LEVEL_XP_EARNED_SAVE_KEY = "Metrics.CurrentLevelXPEarned";
    private const string CURRENT_LEVEL_GRABS_EARNED_SAVE_KEY = "Metrics.CurrentLevelGrabsEarned";
    private const string CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY = "Metrics.CurrentLevelPrizesCollected";
    private const string CURRENT_LEVEL_PURCHASES_MADE_SAVE_KEY = "Metrics.CurrentLevelValidPurchases";
    private const string CURRENT_LEVEL_OFFERWALL_REWARDS_SAVE_KEY = "Metrics.CurrentLevelOfferwallRewards";
    private const string CURRENT_LEVEL_VIDEO_REWARDS_SAVE_KEY = "Metrics.CurrentLevelVideoRewards";

    /// <summary>
    /// SaveSystem keys for the lifetime tier; session counters have no keys and always start at
    /// zero.
    /// </summary>
    private const string LIFETIME_COINS_EARNED_SAVE_KEY = "Metrics.LifetimeCoinsEarned";
    private const string LIFETIME_XP_EARNED_SAVE_KEY = "Metrics.LifetimeXPEarned";
    private const string LIFETIME_GRABS_EARNED_SAVE_KEY = "Metrics.LifetimeGrabsEarned";
    private const string LIFETIME_PRIZES_COLLECTED_SAVE_KEY = "Metrics.LifetimePrizesCollected";
    private const string LIFETIME_PURCHASES_MADE_SAVE_KEY = "Metrics.LifetimeValidPurchases";
    private const string LIFETIME_OFFERWALL_REWARDS_SAVE_KEY = "Metrics.LifetimeOfferwallRewards";
    private const string LIFETIME_VIDEO_REWARDS_SAVE_KEY = "Metrics.LifetimeVideoRewards";

    /// <summary>
    /// Matched against the current tutorial mission's identifier in on_mission_completed_listener;
    /// a mission identifier of 11 yields the event name "TutorialMission3Complete".
    /// </summary>
    const int ENGAGEMENT_MISSION_ONE_LEVEL_NUMBER = 11;
    const int ENGAGEMENT_MISSION_TWO_LEVEL_NUMBER = 1;
    const int ENGAGEMENT_MISSION_THREE_LEVEL_NUMBER = 9;

    /// <summary>
    /// Placed into the event name when the matching constant above is hit; 1 maps to 8 and 9 maps
    /// to 11.
    /// </summary>
    const int ENGAGEMENT_MISSION_ONE_IDENTIFIER = 3;
    const int ENGAGEMENT_MISSION_TWO_IDENTIFIER = 8;
    const int ENGAGEMENT_MISSION_THREE_IDENTIFIER = 11;

    /// <summary>
    /// Each value is both the level that triggers an event in on_level_changed_listener and the
    /// number written into its name, so reaching level 5 sends "Level5Reached".
    /// </summary>
    const int ENGAGEMENT_LEVEL_ONE_IDENTIFIER = 5;
    const int ENGAGEMENT_LEVEL_TWO_IDENTIFIER = 11;
    const int ENGAGEMENT_LEVEL_THREE_IDENTIFIER = 21;

    /// <summary>
    /// One set of seven integer counters; the class keeps three separate instances, and a tier is
    /// reset by replacing its instance with a new one, which sets every counter to 0.
    /// </summary>
    class ProgressionStats
    {
        public int CoinsEarned;
	    public int XPEarned;
        public int GrabsEarned;
        public int PrizesCollected;
        public int ValidPurchases;
        public int OfferwallRewards;
        public int VideoRewards;
    }

    // The stats for the current level
    private ProgressionStats m_per_level_stats = new ProgressionStats();

    // Stats for the current session
    private ProgressionStats m_per_session_stats = new ProgressionStats();

    // Lifetime stats across all sessions
    private ProgressionStats m_per_lifetime_stats = new ProgressionStats();

    /// <summary>
    /// Set once init has run, so a second call neither reloads saved counters nor adds each
    /// listener a second time, which would count every event twice.
    /// </summary>
    bool m_is_initialized;

	/// <summary>
	/// Loads the stored stats and subscribes to the game events that metrics respond to
	/// </summary>
	public void init()
    {
        // Later calls fall through without doing anything.
        if (m_is_initialized == false)
        {
            // Loading must come before subscribing: load_data assigns the counters outright, so
            // increments made by a listener that ran first would be overwritten.
            load_data();
            // The banner listener only refreshes the global fields and sends no event.
            InternalBanner.OnTouchedBannerEvent += on_touched_banner_listener;
            // Subscribe to game events that metrics should respond to
            IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
            // The mission, prize, puzzle and trade listeners below send collection and progression
            // events; only prize collection also changes counters.
            MissionBase.on_mission_completed_event += on_mission_completed_listener;
            CollectionSetManager.on_prize_collected_event += on_prize_collected_listener;
            CollectionSetManager.on_prize_line_collected_event += on_prize_line_collected_listener;   
            CollectionSet.on_tier_traded_in_event += on_tier_traded_in_listener;
            PuzzleManager.on_puzzle_completed_event += on_puzzle_completed_listener; 
            // Pause and quit trigger the end-of-session reports; resume only sends the session
            // start event.
            SessionManager.OnApplicationPauseEvent += on_application_pause_listener;
            SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
            SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
            BonusManager.on_energy_gained_event += on_energy_gained_listener;   
            // Toast presses and tip dismissals share one listener, so both are reported as the
            // same "ButtonPressed" UI event.
            Toast.on_toast_displayed_event += on_toast_displayed_listener; 
            Toast.on_toast_pressed_event += on_clickable_pressed_listener;
            HelpTipManager.on_tip_displayed_event += on_tip_displayed_listener;
            HelpTipManager.on_tip_dismissed_event += on_clickable_pressed_listener;   

            // Set only after every subscription is made.
            m_is_initialized = true;
        }
    }

    /// <summary>
    /// Gets called when a player instance is set
    /// </summary>
    /// <param name="player"></param>
    public void set_player_instance(Player player)
    {
        // Subscribe to global events generated by the player        
        player.on_xp_gained_event += on_xp_gained_listener;
        // These events come from the given player object; XP, coin and grab gains feed the three
        // counter tiers, while spending is only reported.
        player.on_level_changed_event += on_level_changed_listener;
        player.on_currency_earned_event += on_currency_earned_listener;
        player.on_currency_spent_event += on_currency_spent_listener;
        player.on_grabs_gained_event += on_grabs_gained_listener;

        // flush out stats collected from the previous player (on player logout) or from initialization
        refresh_global_game_data();
    }

    /// <summary>
    /// Writes the fields that Metrics attaches to every event; called before each event so the
    /// values are current rather than those from the last refresh.
    /// </summary>
    public void refresh_global_game_data()
    {
        // Player.get_instance is used here, not a parameter, so the balances come from whatever
        // player is current when the refresh runs.
        Player player = Player.get_instance();

        // Stays empty when there is no current player, so the level and balance fields are sent as
        // empty strings instead of being left at old values.
        string level = string.Empty;
        string coins = string.Empty;
        string grabs = string.Empty;

        if(player != null)
        {
            level = player.get_current_level().ToString();
            coins = player.CurrentCurrency.ToString();
            grabs = player.CurrentConsumables.ToString();
        }

        //Account for universal game metrics that will be needed with all events fired
        Metrics.add_global_event_data(MACHINE_KEY, GameClawz.get_machine_name());
        Metrics.add_global_event_data(MACHINE_LEVEL_KEY, level);
        Metrics.add_global_event_data(COIN_BALANCE_KEY, coins);
        Metrics.add_global_event_data(GRAB_BALANCE_KEY, grabs);

        // Lifetime totals are loaded from and saved to SaveSystem, so they carry over between
        // runs; session counters are never included here.
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + COINS_KEY, m_per_lifetime_stats.CoinsEarned.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + XP_KEY, m_per_lifetime_stats.XPEarned.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + GRABS_KEY, m_per_lifetime_stats.GrabsEarned.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + PRIZES_KEY, m_per_lifetime_stats.PrizesCollected.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + IAP_KEY, m_per_lifetime_stats.ValidPurchases.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + OFFERWALL_GRABS_KEY, m_per_lifetime_stats.OfferwallRewards.ToString());
        Metrics.add_global_event_data(TOTAL_KEY_PREFIX + VIDEO_GRABS_KEY, m_per_lifetime_stats.VideoRewards.ToString());
    }

    /// <summary>
    /// Every event in this class passes through here, so the global fields are always refreshed
    /// right before Metrics.track_event.
    /// </summary>
    public void track_event(MetricEventData event_data, MetricsLevel level = MetricsLevel.High)
    {
        refresh_global_game_data();
        Metrics.track_event(event_data, level);
    }

    /// <summary>
    /// Each missing key yields 0, so a first run starts all saved counters at zero.
    /// </summary>
    private void load_data()
    {
        m_per_level_stats.CoinsEarned = SaveSystem.get_int(CURRENT_LEVEL_COINS_EARNED_SAVE_KEY, 0);
        m_per_level_stats.XPEarned = SaveSystem.get_int(CURRENT_LEVEL_XP_EARNED_SAVE_KEY, 0);
        m_per_level_stats.GrabsEarned = SaveSystem.get_int(CURRENT_LEVEL_GRABS_EARNED_SAVE_KEY, 0);
        m_per_level_stats.PrizesCollected = SaveSystem.get_int(CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY, 0);
        m_per_level_stats.ValidPurchases = SaveSystem.get_int(CURRENT_LEVEL_PURCHASES_MADE_SAVE_KEY, 0);
        m_per_level_stats.OfferwallRewards = SaveSystem.get_int(CURRENT_LEVEL_OFFERWALL_REWARDS_SAVE_KEY, 0);
        m_per_level_stats.VideoRewards = SaveSystem.get_int(CURRENT_LEVEL_VIDEO_REWARDS_SAVE_KEY, 0);

        m_per_lifetime_stats.CoinsEarned = SaveSystem.get_int(LIFETIME_COINS_EARNED_SAVE_KEY, 0);
        m_per_lifetime_stats.XPEarned = SaveSystem.get_int(LIFETIME_XP_EARNED_SAVE_KEY, 0);
        m_per_lifetime_stats.GrabsEarned = SaveSystem.get_int(LIFETIME_GRABS_EARNED_SAVE_KEY, 0);
        m_per_lifetime_stats.PrizesCollected = SaveSystem.get_int(LIFETIME_PRIZES_COLLECTED_SAVE_KEY, 0);
        m_per_lifetime_stats.ValidPurchases = SaveSystem.get_int(LIFETIME_PURCHASES_MADE_SAVE_KEY, 0);
        m_per_lifetime_stats.OfferwallRewards = SaveSystem.get_int(LIFETIME_OFFERWALL_REWARDS_SAVE_KEY, 0);
        m_per_lifetime_stats.VideoRewards = SaveSystem.get_int(LIFETIME_VIDEO_REWARDS_SAVE_KEY, 0);
    }

    /// <summary>
    /// Public, so the caller decides when counters are written; anything gained after the last call
    /// is not stored.
    /// </summary>
    public void save_data()
    {
        SaveSystem.set_int(CURRENT_LEVEL_COINS_EARNED_SAVE_KEY, m_per_level_stats.CoinsEarned);
        SaveSystem.set_int(CURRENT_LEVEL_XP_EARNED_SAVE_KEY, m_per_level_stats.XPEarned);
        SaveSystem.set_int(CURRENT_LEVEL_GRABS_EARNED_SAVE_KEY, m_per_level_stats.GrabsEarned);
        SaveSystem.set_int(CURRENT_LEVEL_PRIZES_COLLECTED_SAVE_KEY, m_per_level_stats.PrizesCollected);
        SaveSystem.set_int(CURRENT_LEVEL_PURCHASES_MADE_SAVE_KEY, m_per_level_stats.ValidPurchases);
        SaveSystem.set_int(CURRENT_LEVEL_OFFERWALL_REWARDS_SAVE_KEY, m_per_level_stats.OfferwallRewards);
        SaveSystem.set_int(CURRENT_LEVEL_VIDEO_REWARDS_SAVE_KEY, m_per_level_stats.VideoRewards);

        SaveSystem.set_int(LIFETIME_COINS_EARNED_SAVE_KEY, m_per_lifetime_stats.CoinsEarned);
        SaveSystem.set_int(LIFETIME_XP_EARNED_SAVE_KEY, m_per_lifetime_stats.XPEarned);
        SaveSystem.set_int(LIFETIME_GRABS_EARNED_SAVE_KEY, m_per_lifetime_stats.GrabsEarned);
        SaveSystem.set_int(LIFETIME_PRIZES_COLLECTED_SAVE_KEY, m_per_lifetime_stats.PrizesCollected);
        SaveSystem.set_int(LIFETIME_PURCHASES_MADE_SAVE_KEY, m_per_lifetime_stats.ValidPurchases);
        SaveSystem.set_int(LIFETIME_OFFERWALL_REWARDS_SAVE_KEY, m_per_lifetime_stats.OfferwallRewards);
        SaveSystem.set_int(LIFETIME_VIDEO_REWARDS_SAVE_KEY, m_per_lifetime_stats.VideoRewards);
    }

    /// <summary>
    /// The app type is not used; a banner touch only brings the global fields up to date.
    /// </summary>
    private void on_touched_banner_listener(AppType app_type)
    {
        refresh_global_game_data();        
    }

    /// <summary>
    /// Calls item.get_item_type and get_item_weight, so item must not be null.
    /// </summary>
    public void track_item_collection(string item_name, ItemBase item, string collection_type, string collection_name)
    {
        // Type and weight go through the converters below, which return an empty string for any
        // unlisted enum value.
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {NAME_KEY, item_name},
            {TYPE_KEY, get_item_type_string(item.get_item_type())},
            {WEIGHT_KEY, get_item_weight_string(item.get_item_weight())},
            {COLLECTION_TYPE_KEY, collection_type},
            {COLLECTION_NAME_KEY, collection_name}
        };

        MetricEventData event_data = new MetricEventData("Collect", "Items", cd_dict);
        track_event(event_data, MetricsLevel.High);
    }
	
	/// <summary>
	/// The status field is bool.ToString, so it is sent as "True" or "False".
	/// </summary>
	public void track_claw_results(string claw_name, string joystick_name, string item_collected_name, ItemBase item, bool grab_successful)
	{
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {CLAW_KEY, claw_name},
            {JOYSTICK_KEY, joystick_name},
            {NAME_KEY, item_collected_name},
            {TYPE_KEY, get_item_type_string(item.get_item_type())},
            {WEIGHT_KEY, get_item_weight_string(item.get_item_weight())},
            {STATUS_KEY, grab_successful.ToString()}
        };

        MetricEventData event_data = new MetricEventData("ClawResults", cd_dict);
        track_event(event_data, MetricsLevel.High);
	}

    /// <summary>
    /// Maps the item enum to the text sent in events; the special item type is reported as "Gem",
    /// and any other value becomes an empty string rather than an error.
    /// </summary>
    private string get_item_type_string(ItemBase.ItemType item_type)
    {
        switch (item_type)
        {
            case ItemBase.ItemType.ITEM_COIN: return "Coin";
            case ItemBase.ItemType.ITEM_PRIZE: return "Prize";
            case ItemBase.ItemType.ITEM_PUZZLE: return "Puzzle";
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM: return "Gem";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Same pattern for weight: five named weights map to fixed strings and any other value gives
    /// an empty string.
    /// </summary>
    private string get_item_weight_string(ItemBase.ItemWeight item_weight)
    {
        switch (item_weight)
        {
            case ItemBase.ItemWeight.VERY_LIGHT: return "VeryLight";
            case ItemBase.ItemWeight.LIGHT: return "Light";
            case ItemBase.ItemWeight.MEDIUM: return "Medium";
            case ItemBase.ItemWeight.HEAVY: return "Heavy";
            case ItemBase.ItemWeight.VERY_HEAVY: return "VeryHeavy";
            default: return string.Empty;
        }
    }

	/// <summary>
	/// Sends the power name under the type key; no counters change.
	/// </summary>
	public void track_power_usage(string power_name)
	{
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {TYPE_KEY, power_name}
        };

        MetricEventData event_data = new MetricEventData("Used", "Power", cd_dict);
        track_event(event_data, MetricsLevel.High);
	}

    /// <summary>
    /// Both names are passed through as given, with no check for null or empty.
    /// </summary>
    public void track_ui_button_pressed(string screen_name, string button_name)
    {
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {SCREEN_NAME_KEY, screen_name},
            {BUTTON_NAME_KEY, button_name}
        };

        MetricEventData event_data = new MetricEventData("ButtonPressed", UI_KEY, cd_dict);
        track_event(event_data, MetricsLevel.High);
    }

    /// <summary>
    /// Only counts purchases; the offer itself is not read and no event is sent here.
    /// </summary>
    void on_purchase_successful_listener(IAPOffer offer)
    {
        m_per_level_stats.ValidPurchases++;
        m_per_session_stats.ValidPurchases++;
        m_per_lifetime_stats.ValidPurchases++;
    }

    /// <summary>
    /// Always sends the completion event first; the steps after it only decide whether an extra
    /// AppsFlyer event is sent too.
    /// </summary>
    void on_mission_completed_listener(string mission_type, int xp_value, int coin_value, int grab_value, int energy_value)
    {
        // Track the Mission Completed
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {TYPE_KEY, mission_type}
        };

        MetricEventData event_data = new MetricEventData("MissionCompleted", "Progression", cd_dict);
        // Sent at Normal level, while level-ups and session reports use High.
        track_event(event_data, MetricsLevel.Normal);

        // Handle AppsFlyer tracking of tutorial missions.
        MissionSystemBase ms_instance = MissionSystemBase.get_instance();

        // Without a mission system, a current tutorial mission, or a current mission object, only
        // the first event is sent.
        if (ms_instance == null)
        {
            return;
        }

        // If this mission isn't a tutorial mission, exit
        if (ms_instance.is_current_mission_tutorial() == false)
        {
            return;
        }

        MissionBase mission = ms_instance.get_current_mission();

        if (mission == null)
        {
            return;
        }

        // The identifier is read from the current mission of the mission system, not from the
        // event arguments.
        int mission_identifier = mission.get_mission_identifier();
        string identifier = string.Empty;

        // Identifiers 11, 1 and 9 are matched; any other value leaves identifier empty.
        switch (mission_identifier)
        {
            case ENGAGEMENT_MISSION_ONE_LEVEL_NUMBER:
                identifier = ENGAGEMENT_MISSION_ONE_IDENTIFIER.ToString();
                break;
            case ENGAGEMENT_MISSION_TWO_LEVEL_NUMBER:
                identifier = ENGAGEMENT_MISSION_TWO_IDENTIFIER.ToString();
                break;
            case ENGAGEMENT_MISSION_THREE_LEVEL_NUMBER:
                identifier = ENGAGEMENT_MISSION_THREE_IDENTIFIER.ToString();
                break;
        }

        // An empty identifier means no mapping matched, so nothing is sent.
        if (string.IsNullOrEmpty(identifier) == false)
        {
            AppsFlyer.track_event("TutorialMission" + identifier + "Complete");
        }
    }

    /// <summary>
    /// Adds the amount, not 1, so collecting 3 of a prize adds 3 to each tier.
    /// </summary>
    void on_prize_collected_listener(Prize prize, int amount)
    {
        m_per_level_stats.PrizesCollected += amount;
        m_per_session_stats.PrizesCollected += amount;
        m_per_lifetime_stats.PrizesCollected += amount;
    }

    /// <summary>
    /// The new tier is not used and the times-collected field is sent as an empty string.
    /// </summary>
    void on_prize_line_collected_listener(string prizeline_name, int new_tier)
    {
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COLLECTION_NAME_KEY, prizeline_name},
            {TIMES_COLLECTED_KEY, string.Empty},
            {COLLECTION_TYPE_KEY, "Prizeline"}
        };

        MetricEventData event_data = new MetricEventData("Completed", "Collection", cd_dict);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// Unlike the prize line event, this fills the times-collected field, for example "2" for a
    /// second completion.
    /// </summary>
    void on_puzzle_completed_listener(string puzzle_name, int num_times_completed)
    {
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COLLECTION_NAME_KEY, puzzle_name},
            {TIMES_COLLECTED_KEY, num_times_completed.ToString()},
            {COLLECTION_TYPE_KEY, "Puzzle"}
        };

        MetricEventData event_data = new MetricEventData("Completed", "Collection", cd_dict);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// The new tier is not reported; the trade count goes under the times-traded key.
    /// </summary>
    void on_tier_traded_in_listener(string prizeline_name, int new_tier, int num_times_traded_in)
    {
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COLLECTION_NAME_KEY, prizeline_name},
            {TIMES_TRADED_KEY, num_times_traded_in.ToString()},
            {COLLECTION_TYPE_KEY, "Prizeline"}
        };

        MetricEventData event_data = new MetricEventData("Traded", "Collection", cd_dict);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// The cast to int drops the fraction, so a gain of 2.7 adds 2 to each tier.
    /// </summary>
    public void on_xp_gained_listener(float xp_gained, float previous_xp_amount, float new_xp_amount_before_leveling_up, float current_xp_amount, float xp_to_next_level, string reward_source)
    {
        // Accumulating the amount of XP earned since the last level up
        m_per_level_stats.XPEarned += (int)xp_gained;
        m_per_session_stats.XPEarned += (int)xp_gained;
        m_per_lifetime_stats.XPEarned += (int)xp_gained;

         // Only the reward source is attached; the other XP amounts in the parameters are not
         // sent.
         Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {TYPE_KEY, reward_source}
        };

        MetricEventData event_data = new MetricEventData("XPEarned", "Resources", cd_dict);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// Reports the finished level's counters, then starts a new level tier, then may send an
    /// AppsFlyer milestone.
    /// </summary>
    void on_level_changed_listener(int new_level, int xp_earned_over_last_level)
    {
        // Set the XPEarned stat to the amount of XP earned over the last level
        m_per_level_stats.XPEarned = xp_earned_over_last_level;

        // Track the stats collected over the level completed
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COINS_KEY, m_per_level_stats.CoinsEarned.ToString()},
            {XP_KEY, m_per_level_stats.XPEarned.ToString()},
            {GRABS_KEY, m_per_level_stats.GrabsEarned.ToString()},
            {PRIZES_KEY, m_per_level_stats.PrizesCollected.ToString()},
            {IAP_KEY, m_per_level_stats.ValidPurchases.ToString()},
            {OFFERWALL_GRABS_KEY, m_per_level_stats.OfferwallRewards.ToString()},
            {VIDEO_GRABS_KEY, m_per_level_stats.VideoRewards.ToString()}
        };

        // Must be sent before the reset below; reversing them would report all zeros.
        MetricEventData event_data = new MetricEventData("LevelUp", "Progression", cd_dict);
        track_event(event_data, MetricsLevel.High);

        // Reset the per level stats
        m_per_level_stats = new ProgressionStats();

        // Handle AppsFlyer events for first 3 engagement levels
        string identifier = string.Empty;

        // Only levels 5, 11 and 21 produce an identifier; any other new level leaves it empty.
        switch (new_level)
        {
            case ENGAGEMENT_LEVEL_ONE_IDENTIFIER:
                identifier = ENGAGEMENT_LEVEL_ONE_IDENTIFIER.ToString();
                break;
            case ENGAGEMENT_LEVEL_TWO_IDENTIFIER:
                identifier = ENGAGEMENT_LEVEL_TWO_IDENTIFIER.ToString();
                break;
            case ENGAGEMENT_LEVEL_THREE_IDENTIFIER:
                identifier = ENGAGEMENT_LEVEL_THREE_IDENTIFIER.ToString();
                break;
        }

        if (string.IsNullOrEmpty(identifier) == false)
        {
            // Reaching level 11, for example, sends "Level11Reached".
            AppsFlyer.track_event("Level" + identifier + "Reached");
        }
    }

    /// <summary>
    /// Collect level progress stats in the event that a player can/does not level up during this session
    /// </summary>
    void on_application_pause_listener(bool start_new_session_on_next_resume)
    {
        // Level progress is reported before the session report, which resets the session tier; the
        // level tier is kept.
        track_level_progress_at_session_end(false);
        track_session_end_stats(false); 
    }

	/// <summary>
	/// Only a resume that begins a new session sends an event, tagged with the session count.
	/// </summary>
	void on_application_resume_listener(bool new_session)
	{
		if (new_session)
		{
			AppsFlyer.track_event("SessionStart", SessionManager.num_sessions_played);
		}
	}

	/// <summary>
	/// Same two reports as on pause, with the type field set to "Quit".
	/// </summary>
	void on_application_quit_listener()
    {
        track_level_progress_at_session_end(true);
        track_session_end_stats(true);        
    }

    /// <summary>
    /// Reports the level tier without resetting it, so the same counters may appear in several
    /// progress reports and again in the next LevelUp.
    /// </summary>
    void track_level_progress_at_session_end(bool triggered_from_application_quit)
    {
        // Track the stats collected over the level completed
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COINS_KEY, m_per_level_stats.CoinsEarned.ToString()},
            {XP_KEY, m_per_level_stats.XPEarned.ToString()},
            {GRABS_KEY, m_per_level_stats.GrabsEarned.ToString()},
            {PRIZES_KEY, m_per_level_stats.PrizesCollected.ToString()},
            {IAP_KEY, m_per_level_stats.ValidPurchases.ToString()},
            {OFFERWALL_GRABS_KEY, m_per_level_stats.OfferwallRewards.ToString()},
            {VIDEO_GRABS_KEY, m_per_level_stats.VideoRewards.ToString()},
            {TYPE_KEY, triggered_from_application_quit ? "Quit" : "Pause"}
        };
        
        // Uses the same event group as LevelUp but a different name, so partial progress can be
        // told apart from a finished level.
        MetricEventData event_data = new MetricEventData("LevelProgress", "Progression", cd_dict);
        track_event(event_data, MetricsLevel.High);

        // NOTE: Per level stats are not reset here because if the player quits out, they'll restart at the beginning of the level they were working on.
    }

    /// <summary>
    /// Track a dictionary of the collected session stats, and reset these stats
    /// We should ALWAYS end a session in the Application.Quit function or Application.OnPause
    /// If this does not happen, AppsFlyer's total statistics (that we can track in game) will be off by a certain amount
    /// as we're left with a partial session - tracking partial sessions onResume is arbitrary as we have
    /// no way of tracking when the user exits out of the app while they're backgrounded, as we'll never get an event for this
    /// </summary>
    /// <param name="triggered_from_application_quit"></param>
    void track_session_end_stats(bool triggered_from_application_quit)
    {
        //Track the stats collected over the session
        Dictionary<string, string> cd_dict = new Dictionary<string, string>()
        {
            {COINS_KEY, m_per_session_stats.CoinsEarned.ToString()},
            {XP_KEY, m_per_session_stats.XPEarned.ToString()},
            {GRABS_KEY, m_per_session_stats.GrabsEarned.ToString()},
            {PRIZES_KEY, m_per_session_stats.PrizesCollected.ToString()},
            {IAP_KEY, m_per_session_stats.ValidPurchases.ToString()},
            {OFFERWALL_GRABS_KEY, m_per_session_stats.OfferwallRewards.ToString()},
            {VIDEO_GRABS_KEY, m_per_session_stats.VideoRewards.ToString()},
            {TYPE_KEY, triggered_from_application_quit ? "Quit" : "Pause"}
        };

        // Sent before the reset below so the report holds the session's values.
        MetricEventData event_data = new MetricEventData("SessionEnd", "Progression", cd_dict);
        track_event(event_data, MetricsLevel.High);

        // Starts the next session at zero; the session tier is never saved, so it also starts at
        // zero on each run.
        m_per_session_stats = new ProgressionStats();
    }
	
	/// <summary>
	/// Adds the earned coins to all three tiers and sends the amount as a separate value alongside
	/// the source type.
	/// </summary>
	public void on_currency_earned_listener(int coins_earned, string earn_source_type)
    {
        m_per_level_stats.CoinsEarned += coins_earned;
        m_per_session_stats.CoinsEarned += coins_earned;
        m_per_lifetime_stats.CoinsEarned += coins_earned;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(TYPE_KEY, earn_source_type);
        MetricEventData event_data = new MetricEventData("CoinsEarned", "Resources", dict, coins_earned);
        track_event(event_data, MetricsLevel.Normal);
    }
	
    /// <summary>
    /// Only reports; spending does not lower any earned-coin counter.
    /// </summary>
    void on_currency_spent_listener(int coins_spent, string spend_source_type, string item_bought)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add(NAME_KEY, item_bought);
        dict.Add(TYPE_KEY, spend_source_type);
        MetricEventData event_data = new MetricEventData("CoinsSpent", "Resources", dict, coins_spent);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// Energy has no counter in ProgressionStats, so this only sends the event.
    /// </summary>
    public void on_energy_gained_listener(int energy_gained, string reward_source)
	{
        Dictionary<string, string> dict = new Dictionary<string, string>();
		dict.Add(TYPE_KEY, reward_source);
        MetricEventData event_data = new MetricEventData("EnergyEarned", "Resources", dict, energy_gained);
        track_event(event_data, MetricsLevel.Normal);
    }

    /// <summary>
    /// Gains of zero or less are ignored entirely: no counter changes and no event is sent.
    /// </summary>
    public void on_grabs_gained_listener(int grabs_gained, string reward_source)
	{
        if (grabs_gained > 0)
        {
            m_per_level_stats.GrabsEarned += grabs_gained;
            m_per_session_stats.GrabsEarned += grabs_gained;
            m_per_lifetime_stats.GrabsEarned += grabs_gained;

            // An offerwall or video source also counts toward its own counter; any other source
            // adds only to GrabsEarned. For example, 5 grabs from "FreeGrabsVideo" add 5 to
            // GrabsEarned and 5 to VideoRewards in every tier.
            switch (reward_source)
            {
                case "FreeGrabsOfferwall":
                    m_per_level_stats.OfferwallRewards += grabs_gained;
                    m_per_session_stats.OfferwallRewards += grabs_gained;
                    m_per_lifetime_stats.OfferwallRewards += grabs_gained;
                    break;
                case "FreeGrabsVideo":
                    m_per_level_stats.VideoRewards += grabs_gained;
                    m_per_session_stats.VideoRewards += grabs_gained;
                    m_per_lifetime_stats.VideoRewards += grabs_gained;
                    break;
            }

            // Sent for every positive gain, whatever the source.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(TYPE_KEY, reward_source);
            MetricEventData event_data = new MetricEventData("GrabsEarned", "Resources", dict, grabs_gained);
            track_event(event_data, MetricsLevel.Normal);
        }
    }

    /// <summary>
    /// Not subscribed in init, so it runs only when called from elsewhere; uses a four-argument
    /// event with the pressed key as its first value.
    /// </summary>
    public void on_notification_pressed_listener(string type)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(TYPE_KEY,type);
        track_event(new MetricEventData(BUTTON_PRESSED_KEY, "Notification", "Local", data),MetricsLevel.High);
    }

    /// <summary>
    /// The dictionary from the toast is passed to the event as given.
    /// </summary>
    public void on_toast_displayed_listener(Dictionary<string, string> additional_data)
    {
        track_event(new MetricEventData("Displayed", "Toast", additional_data), MetricsLevel.High);
    }

    /// <summary>
    /// Same pattern as toasts, with "Tip" in place of "Toast".
    /// </summary>
    public void on_tip_displayed_listener(Dictionary<string, string> additional_data)
    {
        track_event(new MetricEventData("Displayed", "Tip", additional_data), MetricsLevel.High);
    }

    /// <summary>
    /// Receives both toast presses and tip dismissals, so both show up as "ButtonPressed" UI events
    /// that differ only in their data.
    /// </summary>
    public void on_clickable_pressed_listener(Dictionary<string, string> additional_data)
    {
        track_event(new MetricEventData("ButtonPressed", UI_KEY, additional_data), MetricsLevel.High);
    }
}
