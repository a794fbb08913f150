/*
 * Decides when interstitial and banner ads may show in the claw game and asks AdSystem to show
 * them. Cooldown, per-session count, highest player level and the idle timer live in static state
 * that every caller shares. initialize must run once first, or can_show_interstitial blocks every
 * placement; it picks the ad profile, hooks session, ad, banner and touch events, and loads the
 * idle limit and saved levels. A placement request passes can_show_interstitial, maps to its
 * alias, and is shown or, for GameQuit, handed to AdSystem.quit_game. Display callbacks start the
 * cooldown and count shows, while Update fires the Idle placement after enough untouched time.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdSystemForPrizeClaw : MonoBehaviourSingleton<AdSystemForPrizeClaw>
{
    /// <summary>
    /// Each value needs an entry in PLACEMENT_ENUM_TO_NAMES, or can_show_interstitial blocks it as
    /// "Not Found".
    /// </summary>
    public enum InterstitialPlacements
    {
        SwitchMachines,
        OutOfGrabs,
        GameLaunch,
        GameQuit,
        Idle
    }

    //Debug
    public static string LastInterstitialPlacement { get; private set; }
    /// <summary>
    /// Holds "SHOWN" or the first "BLOCKED - ..." reason; the ads-disabled block returns without
    /// touching it, so it keeps its previous text.
    /// </summary>
    public static string LastInterstitialStatus { get; private set; }
    
    //DON'T CHANGE!
    private static readonly Dictionary<InterstitialPlacements, string> PLACEMENT_ENUM_TO_NAMES = new Dictionary<InterstitialPlacements, string>()
    {
        {InterstitialPlacements.SwitchMachines,   "switch_machine" },
        {InterstitialPlacements.OutOfGrabs,       "out_of_grabs"   },
        {InterstitialPlacements.GameLaunch,       "game_launch"    },
        {InterstitialPlacements.GameQuit,         "game_quit"      },
        {InterstitialPlacements.Idle,             "idle"           }
    };


    public const string DEFAULT_INTERSTITIAL = "default";
    public const string DEFAULT_BANNER = "default";
    public const string MORE_GAMES_INTERSTITIAL = "more_games";
    public const float SECONDS_BETWEEN_INTERSTITIALS = 120.0f;
    /// <summary>
    /// Read in initialize to seed s_highest_level with the larger of both saved levels, each
    /// defaulting to 1.
    /// </summary>
    public const string BEDROOM_LEVEL_SAVE_KEY = "scene0::m_current_level"; 
    public const string SPACE_LEVEL_SAVE_KEY = "scene1::m_current_level";
    

    private static bool s_ads_disabled = false;
    private static bool s_device_level_too_low = false;
    private static bool s_can_show_banners = false;
    /// <summary>
    /// A Time.time value; non-quit interstitials are blocked until Time.time passes it, so 0 lets
    /// the first one through at once.
    /// </summary>
    private static float s_time_until_interstitial_can_show = 0.0f;

    /// <summary>
    /// Set while an interstitial or rewarded ad is on screen so Update stops counting idle time.
    /// </summary>
    private bool m_idle_timer_paused = false;
    private float m_idle_interstitial_counter = 0.0f;

    private static string s_last_placement_shown = string.Empty;
    /// <summary>
    /// Shows counted in the current session; reset only when a resume starts a new session.
    /// </summary>
    private static int s_interstitial_display_count = 0;
    private static int s_highest_level = 1;

    /// <summary>
    /// Stays int.MaxValue until initialize loads the A/B value.
    /// </summary>
    private static int m_variabled_idle_interstitial_time = int.MaxValue;

    /// <summary>
    /// Static, so initialization happens once per process even if another instance calls
    /// initialize.
    /// </summary>
    private static bool m_is_initialized = false;

    void Start()
    {
        MonoBehaviourSingleton<AdSystemForPrizeClaw>.Instance = this;

        //overriding this here so that the local copy of AdSystem doesn't get removed accidentally
        if (Debug.isDebugBuild)
        {
            DebugManager.LogLevel = LogLevel.LogNone;
        }
    }

    public void initialize()
    {
        if (m_is_initialized)
            return;
        m_is_initialized = true;

        AdSystem.initialize();
        AdSystem.generic_metric_parameter_keys += new string[]
        {
            "ButtonName"
        };
        // The profile is requested before the banner position is set and the default banner is
        // enabled.
        refresh_ad_profile();

        AdSystem.banner_position = AdSystemBannerPosition.Bottom;

        SessionManager.OnApplicationResumeEvent +=  on_application_resume_listener;
        SessionManager.OnApplicationPauseEvent  +=  on_application_pause_listener;

        AdSystem.OnInterstitialDisplayedEvent +=    on_interstitial_displayed_listener;
        AdSystem.OnInterstitialDismissedEvent +=    on_interstitial_dismissed_listener;
        AdSystem.OnInterstitialFailedEvent +=       on_interstitial_failed_listener;

        AdSystem.OnIncentivizedDisplayedEvent +=    on_incentivized_displayed_listener;
        AdSystem.OnIncentivizedDismissedEvent +=    on_incentivized_dismissed_listener;
        AdSystem.OnIncentivizedFailedEvent +=       on_incentivized_failed_listener;

        InternalBanner.OnTouchedBannerEvent +=      on_internal_banner_touched;

        InputManager.OnTouchResultEvent +=          on_touched_event_listener;

        AdSystem.enable_banner(DEFAULT_BANNER, null);
        m_variabled_idle_interstitial_time = ABVariables.IDLE_INTERSTITIAL_TIME.Value;

        // Example: bedroom level 3 and space level 5 give a starting highest level of 5.
        s_highest_level = Mathf.Max(SaveSystem.get_int(BEDROOM_LEVEL_SAVE_KEY, 1), SaveSystem.get_int(SPACE_LEVEL_SAVE_KEY, 1));

    }

    /// <summary>
    /// Until a player is passed here, s_highest_level never rises above the saved levels read in
    /// initialize.
    /// </summary>
    public static void set_player_level_changed_event(Player player)
    {
        player.on_level_changed_event += on_level_changed_listener;
    }

    static void on_level_changed_listener(int new_level, int xp_earned_over_last_level)
    {
        // Max keeps the highest level seen, so a lower new level never reduces it.
        s_highest_level = Mathf.Max(s_highest_level, new_level);
    }

    /// <summary>
    /// Builds "PrizeClaw" plus a platform suffix plus ".NoAds" when ads are disabled. An unlocked
    /// Amazon device with ads off requests "PrizeClaw.AmazonUnlocked.NoAds". Platforms other than
    /// Android, iPhone and iPad get no platform suffix.
    /// </summary>
    public static void refresh_ad_profile()
    {
        string profile_name = "PrizeClaw";
        if(Platforms.platform == Platform.Android)
        {
            if(Platforms.IsAmazon)
            {
                profile_name += ".Amazon";

                if(Platforms.IsAmazonUnlocked)
                    profile_name += "Unlocked";
            }
            else
            {
                profile_name += ".GooglePlay";
                
            }
        }
        else if(Platforms.platform == Platform.iPhone)
        {
            profile_name += ".iPhone";
        }
        else if(Platforms.platform == Platform.iPad)
        {
            profile_name += ".iPad";
        }

        if(s_ads_disabled)
        {
            profile_name += ".NoAds";
        }

        AdSystem.request_profile(profile_name);
    }

    private void on_application_resume_listener(bool start_new_session)
    {
        m_idle_timer_paused = false;
        if(start_new_session)
        {
            // A fresh session lets the per-session interstitial cap count from zero again.
            s_interstitial_display_count = 0;
        }
    }
    private void on_application_pause_listener(bool session_ending)
    {
        TimeUtility.save_date_with_key("logoff_time", System.DateTime.Now);
    }

    public static void set_can_show_banners(bool can_show)
    {
        s_can_show_banners = can_show;
    }
    public static void show_banner()
    {
        // Banners need both the device-level flag clear and permission from set_can_show_banners;
        // otherwise the call does nothing.
        if(!s_device_level_too_low && s_can_show_banners)
        {
            AdSystem.show_banner();
        }
    }
    public static void hide_banner()
    {
        AdSystem.hide_banner();
    }

    public static void disable_ads()
    {
        // The flag also makes can_show_interstitial refuse every placement, and the refreshed
        // profile picks up the ".NoAds" suffix.
        s_ads_disabled = true;
        refresh_ad_profile();
        AdSystem.hide_banner();
    }
    
    public static void show_interstitial(InterstitialPlacements placement)
    {
        // Recorded before the checks, so the debug readout names blocked placements too.
        LastInterstitialPlacement = placement.ToString();

        if (can_show_interstitial(placement))
        {
            string placement_alias = PLACEMENT_ENUM_TO_NAMES[placement];
            // Example: with video enabled, "out_of_grabs" becomes "out_of_grabs_video".
            if (ABVariables.is_interstitial_placement_video_enabled(placement_alias))
            {
                placement_alias = placement_alias + "_video";
            }

            if (placement == InterstitialPlacements.GameQuit)
            {
                // For GameQuit the alias goes to AdSystem as the quit placement, and
                // AdSystem.quit_game takes over the showing.
                AdSystem.quit_interstitial_placement = placement_alias;
                AdSystem.quit_game();
            }
            else
            {
                show_interstitial(placement_alias);
            }
        }
    }

    private static void show_interstitial(string placement)
    {
        if (string.IsNullOrEmpty(placement))
        {
            return;
        }

        // Marks a pending show, so on_interstitial_displayed_listener counts and cools down only
        // ads started here.
        s_last_placement_shown = placement;
        // Keeps the pause caused by the ad from starting a new session on resume; the dismissed
        // and failed listeners set it back to true.
        SessionManager.start_new_session_on_resume = false;
       
        LastInterstitialStatus = "SHOWN";
        Singleton<CentralMetricsHandler>.Instance.refresh_global_game_data();       
        AdSystem.show_interstitial(placement, null);
    }

    /// <summary>
    /// Runs the checks in order, and the first failure writes its reason to LastInterstitialStatus.
    /// </summary>
    public static bool can_show_interstitial(InterstitialPlacements placement)
    {
        if(!m_is_initialized)
        {
            LastInterstitialStatus = "BLOCKED - Not Initialized";
            return false;
        }

        if(s_ads_disabled)
        {
            return false;
        }

        // GameQuit skips both the cooldown and the per-session cap.
        if(placement != InterstitialPlacements.GameQuit)
        {
            if (Time.time <= s_time_until_interstitial_can_show)
            {
                LastInterstitialStatus = "BLOCKED - Global Cooldown";
                return false;
            }

            // The comparison is strict: with a maximum of 3, a count of 3 still passes, so four
            // shows fit in one session.
            if (s_interstitial_display_count > ABVariables.GLOBAL_INTERSTITIAL_MAX_PER_SESSION.Value)
            {
                LastInterstitialStatus = "BLOCKED - Max Per Session";
                return false;
            }
        }
        if(!PLACEMENT_ENUM_TO_NAMES.ContainsKey(placement))
        {
            LastInterstitialStatus = "BLOCKED - Not Found";
            return false;
        }
        if(!ABVariables.get_interstitial_placement_enabled(PLACEMENT_ENUM_TO_NAMES[placement]))
        {
            LastInterstitialStatus = "BLOCKED - Placement Disabled";
            return false;
        }
        // Example: a placement needing level 5 is blocked while the highest level is 4.
        int min_level_required = ABVariables.get_interstitial_placement_min_level_required(PLACEMENT_ENUM_TO_NAMES[placement]);
        if(min_level_required > s_highest_level)
        {
            LastInterstitialStatus = "BLOCKED - Min Level Req";
            return false;

        }
        return true;
    }

    void on_interstitial_displayed_listener(string provider, string placement)
    {
        // Only a pending show from show_interstitial starts the cooldown. Example: displayed at
        // Time.time 300 with a cooldown of 120, the next non-quit interstitial waits until after
        // 420.
        m_idle_timer_paused = true;
        if (!string.IsNullOrEmpty(s_last_placement_shown))
        {
            s_time_until_interstitial_can_show = Time.time + ABVariables.GLOBAL_INTERSTITIAL_COOLDOWN.Value;
            s_interstitial_display_count++;
            s_last_placement_shown = string.Empty;
        }
    }
    void on_interstitial_dismissed_listener(string provider, string placement)
    {
        SessionManager.start_new_session_on_resume = true;
        m_idle_timer_paused = false;
    }
    void on_interstitial_failed_listener(string provider, string placement)
    {
        SessionManager.start_new_session_on_resume = true;
        m_idle_timer_paused = false;
        // A failed show clears the pending mark without starting the cooldown or adding to the
        // count.
        s_last_placement_shown = string.Empty;
    }

    void on_incentivized_displayed_listener(string provider, string placement)
    {
        // Rewarded ads only pause the idle timer; they leave the interstitial cooldown and count
        // alone.
        SessionManager.start_new_session_on_resume = true;
        m_idle_timer_paused = true;
    }
    void on_incentivized_dismissed_listener(string provider, string placement)
    {
        SessionManager.start_new_session_on_resume = true;
        m_idle_timer_paused = false;
    }
    void on_incentivized_failed_listener(string provider, string placement)
    {
        SessionManager.start_new_session_on_resume = true;
        m_idle_timer_paused = false;
    }

    void on_internal_banner_touched(AppType data)
    {
        // Only reacts when offline, and then shows the no-connection message if a GameUIManager
        // exists.
        if(!NetworkStateManager.is_connected())
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if(game_ui_manager != null)
            {
                game_ui_manager.display_no_internet_connection_message();
            }
        }
    }

    void Update()
    {
        if (!m_is_initialized)
            return;

        if(!m_idle_timer_paused)
        {
            m_idle_interstitial_counter += Time.deltaTime;
            // Example: with a limit of 60, more than 60 unpaused, untouched seconds reset the
            // counter and request Idle. The reset happens whether or not the request passes the
            // checks.
            if(m_idle_interstitial_counter > m_variabled_idle_interstitial_time)
            {
                m_idle_interstitial_counter = 0.0f;
                show_interstitial(InterstitialPlacements.Idle);
            }
        }
    }

    void on_touched_event_listener(List<TouchResult> touch_results)
    {
        // Any touch restarts the idle countdown.
        m_idle_interstitial_counter = 0.0f;
    }
}
