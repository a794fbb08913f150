/*
 * Holds a mission's inspector-set descriptions, start supplies, reward and tutorial-arrow
 * settings, and tracks its status and progress. init builds the description strings and sets
 * NOT_STARTED, start moves to INCOMPLETE, and end moves to COMPLETE. Progress changes through
 * set_progress notify the registered handlers. The prerequisite and global index fields decide
 * whether a mission counts as prerequisite, global or normal, and that choice picks the key prefix
 * used to save and load progress. Rewards are handed to the Player, BonusManager and Spawner
 * singletons.
 */
using UnityEngine;

public abstract class Mission : MonoBehaviour
{
    [SerializeField] // each index corresponds to a unique mission
    private int m_mission_id;
    [SerializeField]
    private string[] m_short_description;
    [SerializeField]
    private string[] m_description;
    [SerializeField]
    private MissionReward m_start_supplies;
    [SerializeField]
    private MissionReward m_reward;
    [SerializeField]
    private bool m_not_interruptable = false;
    [SerializeField]
    private bool m_can_pop_up_outside_of_game = false;
    [SerializeField]
    private float m_wait_to_pop_up_next_after_finished;

    //tutorial arrows stuff:
    [SerializeField]
    private MainSubHUDManager.Arrows m_arrow_tutorial_to_show = MainSubHUDManager.Arrows.NONE;
    [SerializeField]
    private bool m_arrow_tutorial_show_on_complete = false;
    [SerializeField]
    private GameObject m_arrow_tutorial_pulsate_object = null;

    /// <summary>
    /// Both built strings stay null until init runs, and the getters treat null as uninitialized;
    /// init resets them to empty before appending the lines.
    /// </summary>
    private string m_built_short_description = null;
    private string m_built_description = null;
    /// <summary>
    /// A fraction where 1 means 100 percent, as read by get_progress_text: 0.25 shows "25%".
    /// </summary>
    private float m_progress = 0.0f;
    private MissionStatus m_mission_status = MissionStatus.NOT_STARTED;
    /// <summary>
    /// Assigned only by set_prerequisite_mission_index and read only once the prerequisite index is
    /// non-negative.
    /// </summary>
    private PrerequisiteBase[] m_prerequisites;

    abstract public string get_descriptive_name();

    // index in the mission manager
    private int m_index = -1;
    // index in the global mission manager
    private int m_global_index = -1;
    // index in the mission manager for a prerequisite mission
    private int m_prerequisite_mission_index = -1;

    /// <summary>
    /// Each numeric amount is granted only when above zero, so zero skips that grant.
    /// </summary>
    [System.Serializable]
    public class MissionReward
    {
        [SerializeField]
        public int m_amount_of_currency = 0;
        [SerializeField]
        public int m_amount_of_consumables = 0;
        [SerializeField]
        public float m_amount_of_experience = 0.0f;
        [SerializeField]
        public int m_amount_of_energy = 0;
        [SerializeField]
        public ItemBase.ItemType m_spawn_item_type = ItemBase.ItemType.INVALID;
        [SerializeField]
        public ItemBase m_specific_item_to_spawn = null;
    };

    public enum MissionStatus
    {
        NOT_STARTED = 0,
        INCOMPLETE,
        COMPLETE,
    }
    public delegate void MissionStateChangeHandler(Mission mission);
    /// <summary>
    /// The event field is null while nothing is subscribed, which call_state_change_handler checks
    /// before invoking.
    /// </summary>
    event MissionStateChangeHandler m_state_change_handler = null;

    /// <summary>
    /// Joins each serialized line array with newlines, so ["Collect", "5 coins"] becomes
    /// "Collect\n5 coins" and an empty array gives an empty string; the status returns to
    /// NOT_STARTED.
    /// </summary>
    public virtual void init(int index)
    {
        m_index = index;

        m_built_short_description = string.Empty;
        m_built_description = string.Empty;
        m_mission_status = MissionStatus.NOT_STARTED;

        for (int i = 0; i < m_short_description.Length; i++)
        {
            m_built_short_description += i == 0 ? m_short_description[i] : '\n' + m_short_description[i];
        }

        for (int i = 0; i < m_description.Length; i++)
        {
            m_built_description += i == 0 ? m_description[i] : '\n' + m_description[i];
        }
    }

    public virtual void start(bool restart)
    {
        // A restart skips the start supplies, so repeated starts don't grant them again.
        if (!restart)
        {
            this.give_reward(m_start_supplies);
        }

        m_mission_status = MissionStatus.INCOMPLETE;
    }

    public virtual void pause() { }

    public virtual void end()
    {
        // pause runs before the status flips, so a subclass override can stop its work while the
        // mission still reads as incomplete.
        this.pause();
        m_mission_status = MissionStatus.COMPLETE;
    }

    /// <summary>
    /// Keeps the current index, rebuilds the descriptions, resets status to NOT_STARTED, and zeroes
    /// progress through set_progress, so handlers are notified.
    /// </summary>
    public void reset()
    {
        this.init(m_index);
        this.set_progress(0);
    }

    public bool is_mission_complete()
    {
        return m_mission_status == MissionStatus.COMPLETE;
    }

    public void set_prerequisite_mission_index(int prereq_index)
    {
        // similair to init

        m_prerequisites = GetComponentsInChildren<PrerequisiteBase>();

        // With no prerequisite components found, the index is left unchanged, so at the default of
        // -1 the mission stays non-prerequisite.
        if (m_prerequisites.Length > 0)
        {
            m_prerequisite_mission_index = prereq_index;
        }
    }
    
    public int get_prerequisite_mission_index()
    {
        return m_prerequisite_mission_index;
    }

    public void set_global_mission_index(int global_index)
    {
        m_global_index = global_index;
    }

    public int get_global_mission_index()
    {
        return m_global_index;
    }

    public MissionStatus get_status()
    {
        return m_mission_status;
    }

    public void set_status(MissionStatus mission_status)
    {
        m_mission_status = mission_status;
    }

    public void give_reward()
    {
        this.give_reward(m_reward);
    }

    /// <summary>
    /// Each grant is checked on its own. A failed currency change logs a warning but the later
    /// grants still run, and the metric is logged only on success.
    /// </summary>
    private void give_reward(MissionReward reward)
    {
        Player player = Player.get_instance();

        if (reward.m_amount_of_currency > 0)
        {
            if (!player.change_current_bonus_currency(reward.m_amount_of_currency, false, false))
            {
                Debug.LogWarning("Mission reward for " + gameObject.name + " changed currency invalidly!");
            }
            else
            {
                MetricsManager.log_event("Mission_Reward", "CoinsEarned", null, null, reward.m_amount_of_currency.ToString(), player.get_current_level().ToString());
            }
        }

        if (reward.m_amount_of_consumables > 0)
        {
            player.increment_current_consumable(reward.m_amount_of_consumables, false);
        }

        if (reward.m_amount_of_experience > 0.0f)
        {
            player.gain_xp(reward.m_amount_of_experience, false);
            // The logged XP is floored, so 12.7 experience is reported as "12".
            MetricsManager.log_event("Mission_Reward", "Progression", "XPEarned", null, Mathf.FloorToInt(reward.m_amount_of_experience).ToString(), player.get_current_level().ToString());
        }

        if (reward.m_amount_of_energy > 0)
        {
            BonusManager bonus_mgr = BonusManager.get_instance();
            if (bonus_mgr)
            {
                bonus_mgr.increment_energy(reward.m_amount_of_energy);
            }
        }

        // Item spawning isn't gated by any amount. Whenever a Spawner exists, the specific prefab
        // wins; without one, a random item of the configured type is requested.
        Spawner spawner = Spawner.get_instance();
        if (spawner != null)
        {
            if (reward.m_specific_item_to_spawn)
            {
                spawner.spawn_from_prefab(reward.m_specific_item_to_spawn);
            }
            else
            {
                spawner.spawn_random_item_of_type(reward.m_spawn_item_type);
            }
        }
    }

    // the incoming callback should only be used to just flag that the mission 'game' state has changed.
    // for updating the UI, use the MissionManager to handle those things so if the mission update happens
    //   to be on another thread, it won't necessarily cause a race condition with the UI update. This has
    //   already happened once in testing!
    public void register_state_change_handler(MissionStateChangeHandler cb)
    {
        // Registering the same delegate twice makes it run twice per change; each unregister
        // removes one registration.
        m_state_change_handler += cb;
    }

    public void unregister_state_change_handler(MissionStateChangeHandler cb)
    {
        m_state_change_handler -= cb;
    }

    public MissionReward get_reward()
    {
        return m_reward;
    }

    public virtual string get_short_description()
    {
        if (m_built_short_description == null)
        {
            Debug.LogError("Mission " + gameObject.name + " uninitialized!");
            return string.Empty;
        }

        return m_built_short_description;
    }

    public string get_description()
    {
        if (m_built_description == null)
        {
            Debug.LogError("Mission " + gameObject.name + " uninitialized!");
            return string.Empty;
        }

        return m_built_description;
    }

    public bool is_prerequisite_mission()
    {
        return m_prerequisite_mission_index >= 0;
    }

    public bool is_global_mission()
    {
        return m_global_index >= 0;
    }

    public bool is_prerequisite_mission_with_index(int index)
    {
        return m_prerequisite_mission_index == index;
    }

    /// <summary>
    /// Returns false for a mission that isn't a prerequisite mission. Null entries are skipped as
    /// if met, and the loop stops at the first unmet requirement.
    /// </summary>
    public virtual bool meets_prerequisites() //checks whether a mission made it through all the children scripts that called "check them-self" (they are prerequisites) of the mission
    {
        if (this.is_prerequisite_mission())
        {
            var all_prereqs_met = true; //must be true to tell that every field that said "check them-self" - did
            for (int i = m_prerequisites.Length - 1; i >= 0; --i) // Loop in reverse for speed on mobile
            {
                if (m_prerequisites[i] != null && !m_prerequisites[i].meets_requirement())
                {
                    all_prereqs_met = false;
                    break;
                }
            }

            return all_prereqs_met;
        }

        return false;
    }

    public virtual bool is_unlocked()
    {
        return true;
    }

    public void set_index(int index)
    {
        m_index = index;
    }

    public int get_index()
    {
        return m_index;
    }

    public int get_mission_identifier()
    {
        return m_mission_id;
    }

    public float get_progress()
    {
        return m_progress;
    }

    public bool is_not_interruptable()
    {
        return m_not_interruptable;
    }

    public bool can_pop_up_outside_of_game()
    {
        return m_can_pop_up_outside_of_game;
    }

    public float get_wait_to_pop_up_next_after_finished()
    {
        return m_wait_to_pop_up_next_after_finished;
    }

    /// <summary>
    /// Stores the value as given, with no clamping, then notifies the handlers synchronously.
    /// </summary>
    public void set_progress(float progress)
    {
        m_progress = progress;
        call_state_change_handler();
    }

    protected void call_state_change_handler()
    {
        // Handlers run on the caller's thread, in the order they were added.
        if (m_state_change_handler != null)
        {
            m_state_change_handler(this);
        }
    }

	public virtual string get_progress_text()
	{
		// ToString uses the current culture, so 0.5 shows "50%", while fractional values may show
		// a culture-specific decimal separator.
		return (m_progress * 100.0f).ToString() + "%";
	}

    protected bool is_normal_mission()
    {
        // A mission is normal only when it has neither a prerequisite index nor a global index.
        return !this.is_prerequisite_mission() && !this.is_global_mission();
    }

    protected string make_player_prefs_prefix(int scene)
    {
        // The prerequisite check comes first, so a mission with both indices set uses the
        // prerequisite prefix. For example, scene 3 gives "Mission::scene_3::prerequisite_".
        if (this.is_prerequisite_mission())
        {
            return "Mission::scene_" + scene + "::prerequisite_";
        }
        else if (this.is_global_mission())
        {
            // Global keys leave out the scene, so one saved value is shared across scenes.
            return "Mission::global_";
        }
        return "Mission::scene_" + scene + "::current_";
    }

    public virtual void save_instance_data(int scene)
    {
        // Saves only progress, under the prefix plus "progress"; status isn't stored here.
        SaveSystem.SetFloat(make_player_prefs_prefix(scene) + "progress", m_progress);
    }

    public virtual void load_instance_data(int scene)
    {
        // The current progress is the fallback when no key exists. Loading writes the field
        // directly, so handlers aren't notified.
        m_progress = SaveSystem.GetFloat(make_player_prefs_prefix(scene) + "progress", m_progress);
    }

    public MainSubHUDManager.Arrows get_tutorial_arrow()
    {
        return m_arrow_tutorial_to_show;
    }
    public bool get_tutorial_arrow_show_on_complete()
    {
        return m_arrow_tutorial_show_on_complete;
    }

    public GameObject get_tutorial_arrow_pulsate_object()
    {
        return m_arrow_tutorial_pulsate_object;
    }
}
