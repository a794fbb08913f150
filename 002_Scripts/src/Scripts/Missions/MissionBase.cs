using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Base class for all missions used in Mission Event manager.
/// Each mission type derives from MissionBase and uses prerequesites to determine if it's met or locked.
/// Pass in two delegate callbacks on mission-start to let the mission manipulate the mission UI.
/// Use start mission to re-init and empty out a mission from scratch. Use resume mission to start up 
/// at a certain completion level (for loading purposes). This mission is meant to be overriden to 
/// encapsulate varying types of mission behavior.
/// </summary>
public abstract class MissionBase : MonoBehaviour
{
	/// <summary>
	/// -1 means unassigned; save and load are skipped for it.
	/// </summary>
	[HideInInspector][SerializeField]
	protected int m_mission_id = -1;
	[HideInInspector][SerializeField]
	protected int m_completion_amount = 1;										// the amount required to complete the mission (i.e. get 5 of this)
	[HideInInspector][SerializeField]
	protected int m_xp_value;													// the amount of xp gained from completing the mission
	[HideInInspector][SerializeField]
	protected int m_coin_value;													// the amount of coins gained from completing the mission
	[HideInInspector][SerializeField]										
	protected int m_grab_value;													// the amount of grabs gained from completing the mission
	[HideInInspector][SerializeField]
	protected int m_energy_value;												// the amount of energy gained from completing the mission
	[HideInInspector][SerializeField]
	protected bool m_use_starting_supplies;										// whether or not to provide supplies on mission start
	[HideInInspector][SerializeField]
	protected int m_start_supplies_coins;										// the amount of coins supplied on mission start
	[HideInInspector][SerializeField]
	protected int m_start_supplies_energy;										// the amount of energy supplied on mission start
	[HideInInspector][SerializeField]
	protected ItemBase m_start_supplies_item;									// the item supplied on mission start
	[SerializeField]
	protected string m_mission_description = string.Empty;						// the user-visible string describing the mission (keep it short and terse. it's meant for the mission board)		
	[HideInInspector][SerializeField]
	protected bool m_use_automatic_line_breaks = true;							// whether or not we should use new lines for 
	[HideInInspector][SerializeField]
	protected bool m_wait_for_main_panel_to_start = true;						// should we wait until the main panel appears to start this mission 
	[HideInInspector][SerializeField]
	protected bool m_is_repeating;												// do we repeat this mission when it ends
	[HideInInspector][SerializeField] 
	protected List<MissionPrerequisite> m_prerequisite_list;					// a list of mission preqrequisites 
	
	/// <summary>
	/// Reset to 0 by start_mission and end_mission; resume_mission keeps the loaded value.
	/// </summary>
	protected int m_current_amount;                                             // the amount of the item/state that we have currently in completion of this mission
	protected int m_times_completed;											// the amount of times this mission has been completed 
	private Action m_end_mission_callback;                                      // the ui callback to end the mission 
	private Action m_update_mission_callback;                                   // the ui callback to update the mission 
	/// <summary>
	/// Line widths passed to UnityHelper.format_string for the long and short descriptions.
	/// </summary>
	private const int MAX_DESCRIPTION_LONG_LINE_LENGTH = 26;
	private const int MAX_DESCRIPTION_SHORT_LINE_LENGTH = 21;			        // character limit of width of the mission view description strings
	protected string m_mission_metrics_string = string.Empty;			        // the mission metrics string we use for metrics tracking

	// declare a delegate to be called when the mission is completed 
	public delegate void MissionCompletedDelegate(string mission_type, int xp_value, int coin_value, int grab_value, int energy_value);
	/// <summary>
	/// Raised after the rewards are given, carrying the metrics string set at start.
	/// </summary>
	public static event MissionCompletedDelegate on_mission_completed_event;

	// Initialize the mission id (does not include the mission list id offset) 
	public void init_mission_id(int mission_id)
	{
		m_mission_id = mission_id;
	}	

	// intialize the mission
	public virtual void init_mission()
	{
		// format the description string to include the total 
		m_mission_description = m_mission_description.Replace("\\total", m_completion_amount.ToString());
	}

	// after everyone has initialized, we are guarenteed we can initialize our prereqs 
	public void init_prereqs()
	{
		// bail if we have no prereqs
		if (m_prerequisite_list == null || (m_prerequisite_list.Count == 0))
		{
			return;
		}

		// initialize all of the prereqs 
		for (int i = 0; i < m_prerequisite_list.Count; i++)
		{
			// Each prerequisite receives this mission; call only after every mission has run
			// init_mission.
			m_prerequisite_list[i].init(this);
		}
	}

	// start the mission
	public virtual bool start_mission(Action end_mission_callback, Action update_mission_callback)
	{
		// Only a fresh start sets the metrics string and clears progress; resume_mission keeps
		// loaded progress.
		set_metrics_string();
		m_current_amount = 0;

		// hand out supplies if this is a game mission 
		if (m_use_starting_supplies)
		{
			// Starting supplies go through the reward path with no XP or grabs.
			give_reward(0, m_start_supplies_coins, 0, m_start_supplies_energy, m_start_supplies_item);
		}

		// a child class is in charge of mission logic so pass this call off
		return start_or_resume_mission(end_mission_callback, update_mission_callback);
	}

	// called to resume a mission
	public virtual bool resume_mission(Action end_mission_callback, Action update_mission_callback)
	{
		// a child class is in charge of mission logic so pass this call off
		return start_or_resume_mission(end_mission_callback, update_mission_callback);
	}

	// this is the function for children classes to override
	// use this function to add delegates for whenever the mission is completed 
	protected virtual bool start_or_resume_mission(Action end_mission_callback, Action update_mission_callback)
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		// Returns false; derived missions decide whether the start succeeded but must call this
		// first so the UI callbacks are stored.
		return false;
	}

	// end a mission - resets the mission amount (could be for collections/points)
	protected void reset_mission()
	{
		m_current_amount = 0;
	}

	// call the update mission callback 
	protected void update_mission_callback()
	{
		if (m_update_mission_callback != null)
		{
			m_update_mission_callback();
		}
	}

	// called to remove mission callbacks
	public abstract void remove_mission_callbacks();

	// is this mission locked 
	public virtual bool is_mission_locked()
	{
		// we assume the mission is not locked unless something locks it 
		return false;
	}

	// called to force end a mission during cheats 
	public void force_end_mission_cheat()
	{
		update_mission_callback();
		remove_mission_callbacks();
		end_mission();
	}

	// end the mission
	protected virtual void end_mission()
	{
		// The count is raised and progress reset before the end callback, so that callback sees 0;
		// derived missions set full progress and call update_mission_callback beforehand.
		m_times_completed++;
		reset_mission();
		
		// call the end mission callback 
		if (m_end_mission_callback != null)
		{
			m_end_mission_callback();
		}

		// hand out rewards from completing the mission
		give_reward(m_xp_value, m_coin_value, m_grab_value, m_energy_value, null);

		// trigger the event
		if (on_mission_completed_event != null)
		{
			on_mission_completed_event(m_mission_metrics_string, m_xp_value, m_coin_value, m_grab_value, m_energy_value);
		}
	}

	// give player rewards for completing the mission
	private void give_reward(int xp_value, int currency_value, int consumable_value, int energy_value, ItemBase item_base_value)
	{
		Player player = Player.get_instance();
		// Currency, consumables and XP need a Player; energy and the item do not. Zero or negative
		// values are skipped.
		if (player && currency_value > 0)
		{
			if (!player.change_current_bonus_currency(currency_value, false, false, "MissionReward", string.Empty))
			{
				Debug.LogWarning("Mission reward for " + gameObject.name + " changed currency invalidly!");
			}
		}

		if (player && consumable_value > 0)
		{
			player.increment_current_consumable(consumable_value, false, "Mission");
		}

		if (player && xp_value > 0)
		{
			player.gain_xp(xp_value, false, "GameActivity");
		}
		if (energy_value > 0)
		{
			BonusManager bm = BonusManager.get_instance();
			if (bm)
			{
				bm.increment_energy(energy_value, "GameActivity");
			}
		}

		if (item_base_value != null)
		{
			Spawner spawner = Spawner.get_instance();
			if (spawner != null)
			{
				spawner.spawn_from_prefab(item_base_value);
			}
		}
	}

	// get the long decription of the mission
	public string get_mission_description_long()
	{
		if (m_use_automatic_line_breaks)
		{
			// The long form keeps {} text and drops () blocks, wrapped at 26 characters.
			return UnityHelper.format_string(format_mission_string(m_mission_description, "{}", "()"), MAX_DESCRIPTION_LONG_LINE_LENGTH);
		}

		return format_mission_string(m_mission_description, "{}", "()");
	}

	// get the short description of the mission
	public string get_mission_description_short()
	{
		if(m_use_automatic_line_breaks)
		{
			return UnityHelper.format_string(format_mission_string(m_mission_description, "()", "{}"), MAX_DESCRIPTION_SHORT_LINE_LENGTH);
		}

		return format_mission_string(m_mission_description, "()", "{}");
	}

	// the Mission description supports a mini-language with escape characters
	// () encloses text that should be shown for short missions, {} encloses text for long missions
	// \total sequence is replaced for the total amount to reach completion and \n allows manual new line breaks
	// Missions can specify three supported formats -
	//	Format 1: (Short Text Only)
	//	Format 2: {Long Text Only}
	//	Format 3: ({Short Text}{Long Text})
	// where Short and Long text for Format 3 can be distinct parts.
	// The UI will automatically insert a line break, when applicable, if m_use_automatic_line_breaks is enabled.
	private string format_mission_string(string source, string keep_escape_characters, string remove_escape_characters)
	{
		// Example for "(Grab 5){Grab 5 prizes}": the short form strips the () marks and drops the
		// {} block, giving "Grab 5"; the long form gives "Grab 5 prizes".
		string ret_string = source;
		for (int i = 0; i < 2; ++i)
		{
			ret_string = ret_string.Replace(keep_escape_characters[i].ToString(), string.Empty);
		}

		int start_index;
		// Each pass removes from the first opener to the first closer in the string, inclusive; an
		// opener with no closer ends the loop and stays in the text.
		while ((start_index = ret_string.IndexOf(remove_escape_characters[0])) > -1)
		{
			int end_index;
			if ((end_index = ret_string.IndexOf(remove_escape_characters[1])) < 0)
			{
				break;
			}

			ret_string = ret_string.Remove(start_index, end_index - start_index + 1);
		}

		return ret_string;
	}

	// get the mission identifier 
	public int get_mission_identifier()
	{
		return m_mission_id;
	}

	// if the mission is repeatable
	public bool is_repeating()
	{
		return m_is_repeating;
	}

	// check to see if a mission has prerequisites
	public bool has_met_prerequisites()
	{
		for (int i = 0; i < m_prerequisite_list.Count; i++)
		{
			if (!m_prerequisite_list[i].is_prerequisite_met())
			{
				return false;
			}
		}

		return true;
	}

	// get the completion amount for the mission (how much we've done out of the maximum amount)
	public float get_current_mission_progress()
	{
		// 3 of 5 gives 0.6; a zero or negative total returns 0 instead of dividing.
		if (m_completion_amount > 0.0f)
		{
			return ((float)m_current_amount / m_completion_amount);
		}
		return 0.0f;
	}

	// gets the current values of the mission
	public void get_current_mission_values(out float amount, out float completion_amount)
	{
		amount = m_current_amount;
		completion_amount = m_completion_amount;
	}
	
	// gets the current mission reward values
	public void get_current_mission_reward_values(out int experience, out int currency, out int consumables)
	{
		experience = m_xp_value;
		currency = m_coin_value;
		consumables = m_grab_value;
	}

	// check to see if the mission should be started when the main panel appears
	public bool wait_until_main_panel_to_start()
	{
		return m_wait_for_main_panel_to_start;
	}

	// check to see if the mission was completed in a past session 
	public bool has_completed_before()
	{
		return (m_times_completed > 0);
	}

	// get the level prereq of this mission                   
	public LevelPrerequisite get_level_prerequisite()
	{
		if (m_prerequisite_list == null || m_prerequisite_list.Count == 0)
		{
			return null;
		}

		// Returns the first LevelPrerequisite; the error is logged only when the list is non-empty
		// but holds none.
		for (int i = 0; i < m_prerequisite_list.Count; i++)
		{
			if ((m_prerequisite_list[i] is LevelPrerequisite))
			{
				return (m_prerequisite_list[i] as LevelPrerequisite);
			}
		}

		Debug.LogError("Could not find level prereq");
		return null;
	}

	// compare the level prereqs of two missions
	public static int compare_two_missions_by_reach_level_prereq(MissionBase a, MissionBase b)
	{
			// Either side may be null when a mission has no level prerequisite.
			return LevelPrerequisite.compare_level_prerequisites(a.get_level_prerequisite(), b.get_level_prerequisite());
	}

	// save the instance data of a mission
	public virtual void save_instance_data(int scene, int mission_list_id)
	{
		if (m_mission_id > -1)
		{
			// Key example: scene 2, list 1, mission 3 gives "MGM::s_2::lst_1:msn_3:curr"; load
			// must build identical keys.
			SaveSystem.set_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":curr", m_current_amount);
			SaveSystem.set_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":tim_cmpl", m_times_completed);
		}
	}

	// load the instance data of a mission
	public virtual void load_instance_data(int scene, int mission_list_id)
	{
		if (m_mission_id > -1)
		{
			// The current values serve as defaults when no key was saved.
			m_current_amount   = SaveSystem.get_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":curr", m_current_amount);
			m_times_completed  = SaveSystem.get_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":tim_cmpl", m_times_completed);
		}
	}

	// set the metrics string to log with ending a mission
	public virtual void set_metrics_string()
	{
		// The type name, e.g. "BuyItemMission".
		m_mission_metrics_string = this.GetType().ToString();
	}

	// called to skip the mission (for debug stuff) 
	public abstract void skip_mission();
}
