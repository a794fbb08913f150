/*
 * Base component for a scene's game that tracks a regenerating "consumable" resource and a stored
 * game version. Offline regeneration is static: it reads the last logoff time saved per scene,
 * divides the elapsed seconds by a per-item period, and adds the result up to a cap. Online
 * regeneration runs through init, which sets the countdown and registers a named timer value, and
 * then update, which ticks once per frame. Both paths convert a rate in minutes, seconds or hours
 * to seconds with calculate_consumable_rate_in_seconds.
 */
using UnityEngine;

public abstract class GameBase : MonoBehaviour
{
    public static float get_play_haven_interstitial_display_time()
    {
        return s_play_haven_interstitial_time;
    }

    public void check_versioning()
    {
        // Uses exact float equality, so a first run (default 0.0) fires update_version(0, 1.1)
        // once, and the new version is saved only after the callbacks return.
        float player_version = SaveSystem.get_float("game_version", 0.0f);
        if (player_version != s_version)
        {
            update_version(player_version, s_version);
            SaveSystem.set_float("game_version", s_version);
        }
    }

    public void register_update_version_delegate(UpdateVersionDelegate callback)
    {
        // Delegates combine, so registering the same callback twice makes it run twice on a
        // version change.
        m_update_version_event += callback;
    }

    protected virtual void update_version(float from_version, float to_version)
    {
        // With no callbacks registered, the version is still saved by check_versioning.
        if (null != m_update_version_event)
        {
            m_update_version_event(from_version, to_version);
        }
    }

    /// <summary>
    /// Does the same elapsed-time math as regen_consumables but writes nothing, so it can be polled
    /// without using up the offline time.
    /// </summary>
    public static bool check_regen_consumables(int scene)
    {
        TimeHelper.TimeStruct last_logoff = new TimeHelper.TimeStruct();
        TimeHelper.TimeStruct now = TimeHelper.get_current_time_struct();
        last_logoff.top_half = PlayerPrefs.GetInt("scene" + scene + "::last_logoff_top", 0);
        last_logoff.bottom_half = PlayerPrefs.GetInt("scene" + scene + "::last_logoff_bot", 0);
        
        // Both halves zero means no logoff was ever saved; using "now" makes the elapsed time
        // zero, so a first launch regenerates nothing.
        if (last_logoff.top_half == 0 && last_logoff.bottom_half == 0)
        {
            last_logoff = now;
        }
        float time_since_last_logoff = TimeHelper.get_time_difference_in_seconds(last_logoff);
        float consumable_offline_regen_rate = PlayerPrefs.GetFloat("scene" + scene + "::consumable_offline_regen_rate",
                                                                GameBase.get_default_offline_time_per_consumable());
        consumable_offline_regen_rate = GameBase.calculate_consumable_rate_in_seconds(consumable_offline_regen_rate,
                                                                               GameBase.get_offline_time_unit());

        // True once at least one full period has passed. Example: rate 5 with minute units is 300
        // s, so 650 s elapsed gives 2 and true.
        return (Mathf.Max(0, (int)(time_since_last_logoff / consumable_offline_regen_rate)) > 0);
    }

    // returns # of grabs
    public static int regen_consumables(Player player, int scene, out int regened_consumables)
    {
        TimeHelper.TimeStruct last_logoff = new TimeHelper.TimeStruct();
        TimeHelper.TimeStruct now = TimeHelper.get_current_time_struct();
        last_logoff.top_half = PlayerPrefs.GetInt("scene" + scene + "::last_logoff_top", 0);
        last_logoff.bottom_half = PlayerPrefs.GetInt("scene" + scene + "::last_logoff_bot", 0);
        
        if (last_logoff.top_half == 0 && last_logoff.bottom_half == 0)
        {
            last_logoff = now;
        }
        float time_since_last_logoff = TimeHelper.get_time_difference_in_seconds(last_logoff);
        float consumable_offline_regen_rate = PlayerPrefs.GetFloat("scene" + scene + "::consumable_offline_regen_rate",
                                                GameBase.get_default_offline_time_per_consumable());
        consumable_offline_regen_rate = GameBase.calculate_consumable_rate_in_seconds(consumable_offline_regen_rate,
                                                                               GameBase.get_offline_time_unit());
        
        regened_consumables = (Mathf.Max(0, (int)(time_since_last_logoff / consumable_offline_regen_rate)));
        
        
        int max_consumables = SaveSystem.get_int("scene" + scene + "::max_consumables", 20);
        int number_of_consumables = SaveSystem.get_int("scene" + scene + "::m_current_consumable_count", max_consumables);
        // Counts that are negative or already at the cap regenerate nothing.
        if (number_of_consumables >= 0 && number_of_consumables < max_consumables)
        {
            if (player)
            {
                // The player applies its own limit, so the real gain is measured as the before and
                // after difference, not taken from the raw amount.
                int previous_number_consumables = player.CurrentConsumables;
                player.increment_current_consumable(regened_consumables, true, "OfflineRegen");
                number_of_consumables = player.CurrentConsumables;
                regened_consumables = number_of_consumables - previous_number_consumables;
            }
            else
            {
                // Clamps to the space under the cap. Example: max 20, current 17, 5 earned gives
                // 3, so 20 is saved.
                regened_consumables = Mathf.Min(max_consumables - number_of_consumables, regened_consumables);
                number_of_consumables += regened_consumables;
                SaveSystem.set_int("scene" + scene + "::m_current_consumable_count", number_of_consumables);
                SaveSystem.save_game_state();
                Singleton<CentralMetricsHandler>.Instance.on_grabs_gained_listener(regened_consumables,
                                                                                   "OfflineRegen");
            }
        }
        else
        {
            regened_consumables = 0;
        }
        
        // The logoff stamp is reset on every call, whether or not anything regenerated, so elapsed
        // time beyond the cap is discarded.
        PlayerPrefs.SetInt("scene" + scene + "::last_logoff_top", now.top_half);
        PlayerPrefs.SetInt("scene" + scene + "::last_logoff_bot", now.bottom_half);
        return number_of_consumables;
    }


#region fields
    // Information that is display in the UI
    [SerializeField] protected string m_game_name;
    [SerializeField] protected string m_consumable_name;
    [SerializeField] protected int m_consumable_limit = 40;
    [SerializeField] protected int m_consumable_start = 80;
    
    // globals
    private static TimeUnits s_online_time_unit;

    /// <summary>
    /// Never assigned in this class, so both units stay at their default, second, which gives a
    /// multiplier of 1.
    /// </summary>
    private static TimeUnits s_offline_time_unit;
    
    public static bool m_is_quitting_to_main;
    
    protected Camera m_main_camera;
    
    protected float m_consumable_timer;
    protected float m_consumable_timer_start_val;
    
    protected int m_number_of_runs;

    protected int m_scene_number;
#endregion

    public delegate void UpdateVersionDelegate(float from_version, float to_version);

    #region Events
    protected UpdateVersionDelegate m_update_version_event;
    #endregion Events
    
    //globals
    private static float s_play_haven_interstitial_time = 5.0f;
    /// <summary>
    /// Compared with the saved "game_version" in check_versioning.
    /// </summary>
    protected static float s_version = 1.1f;
    
    private static GameBase s_instance;
    /// <summary>
    /// Set in init; update writes to it, so init must run before update.
    /// </summary>
    private NamedValueInt m_grabs_timer;
    
    protected GameBase()
    {
    }
    
    public enum TimeUnits
    {
        second,
        minute,
        hour
    }
    
    public static GameBase get_instance()
    {
        return s_instance;
    }
    
    private void Awake()
    {
        // Only the first instance becomes the singleton; later ones log an error but are not
        // removed.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one GameBase in scene!");
        }
    }
    
    public virtual void init(int scene_number)
    {

        m_scene_number = scene_number;
        
        // The online period is read once here, so later changes to the online rate only take
        // effect on the next init.
        m_consumable_timer_start_val = calulate_online_consumable_rate_in_seconds();
        m_consumable_timer = m_consumable_timer_start_val;

        // The count is read before it is incremented, so the first session sees 0, which is what
        // is_first_session checks.
        m_number_of_runs = PlayerPrefs.GetInt("GameBase::number_of_runs", 0);
        PlayerPrefs.SetInt("GameBase::number_of_runs", m_number_of_runs + 1);
        
        m_main_camera = gameObject.GetComponent<Camera>();
        m_grabs_timer = NamedValueRegistry.Root.set_int("Resources.grabs_timer", (int)m_consumable_timer);
    }
    
    public virtual void update(Player player)
    {
        // Near-zero time scales freeze the timer, which also keeps the division below from blowing
        // up.
        if (Time.timeScale >= 0.01f)
        {
            // deltaTime is scaled by timeScale, so dividing by it counts real seconds. Example:
            // scale 0.5 and deltaTime 0.01 gives 0.02 s.
            m_consumable_timer -= Time.deltaTime / Time.timeScale;
            if (m_consumable_timer <= 0)
            {
                // Resets to the full period without carrying any overshoot, and grants one
                // consumable per expiry; with no player the item is simply lost.
                m_consumable_timer = m_consumable_timer_start_val;
                if (player)
                {
                    player.increment_current_consumable(1, true, "OnlineRegen");
                }
            }
            // Publishes the countdown truncated to whole seconds.
            m_grabs_timer.set_value((int)m_consumable_timer);
        }
    }

    public float calulate_online_consumable_rate_in_seconds()
    {
        return calculate_consumable_rate_in_seconds(this.get_online_time_per_consumable(), GameBase.get_online_time_unit());
    }
    
    public static float calculate_offline_consumable_rate_in_seconds(int scene)
    {
        return calculate_consumable_rate_in_seconds(GameBase.get_offline_time_per_consumable(scene),
                GameBase.get_offline_time_unit());
    }
    
    public static float calculate_consumable_rate_in_seconds(float rate, TimeUnits unit)
    {
        // The enum order gives the power of 60: second is 1, minute is 60, hour is 3600. Example:
        // rate 2 in hours gives 7200 s.
        return Mathf.Pow(60, (int)unit) * rate;
    }

    public float get_online_time_per_consumable()
    {
        return ABVariables.ONLINE_REGEN_RATE.Value;
    }
    
    public static TimeUnits get_online_time_unit()
    {
        return s_online_time_unit;
    }
    
    public static float get_offline_time_per_consumable(int scene_number)
    {
        // Returns the per-scene override, or the shared default if none was saved.
        return PlayerPrefs.GetFloat("scene" + scene_number + "::consumable_offline_regen_rate",
                                    GameBase.get_default_offline_time_per_consumable());
    }
    
    public static float get_default_offline_time_per_consumable()
    {
        return ABVariables.OFFLINE_REGEN_RATE.Value;
    }
    
    public static TimeUnits get_offline_time_unit()
    {
        return s_offline_time_unit;
    }
    
    public string get_game_name()
    {
        return m_game_name;
    }
    
    public string get_consumable_name()
    {
        return m_consumable_name;
    }
    
    public int get_consumable_limit()
    {
        return ABVariables.STARTING_GRAB_LIMIT.Value;
    }
    
    public int get_consumable_start()
    {
        return ABVariables.STARTING_GRAB_AMOUNT.Value;
    }

    public float get_consumable_timer()
    {
        return m_consumable_timer;
    }
    
    public Camera get_main_camera()
    {
        return m_main_camera;
    }
    
    public int get_number_of_runs()
    {
        return m_number_of_runs;
    }

    public int get_scene_number()
    {
        return m_scene_number;
    }

    public static int get_scene_number_static()
    {
        // Returns 0 when no GameBase has woken yet.
        if (s_instance)
        {
            return s_instance.get_scene_number();
        }
        return 0;
    }
    
    public virtual bool is_first_session()
    {
        return m_number_of_runs == 0;
    }
}
