/*
 * Coordinates a chain of MissionList objects for the scene and publishes the current mission's
 * text, rewards and progress as named values. init appends the optional prerequisite list to
 * m_mission_loop and wires every list back to end_mission, call_mission_updated_delegate and
 * go_to_next_mission. After load_instance_data, post_init decides whether to start or resume.
 * While a prerequisite mission is active, lookups go to the prerequisite list instead of the main
 * cursor. Subclasses supply update_version to migrate older save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class MissionSystemBase : MonoBehaviour
{
	[SerializeField]
	protected List<MissionList> m_mission_loop;

	[SerializeField]
	protected MissionList m_prerequisite_missions;

	protected int m_current_mission_loop_index;

	protected int m_current_display_loop_index;

	protected int m_number_of_missions_completed;

	protected const float MISSION_VERSION = 1f;

	private bool m_on_prereq_mission;

	/// <summary>
	/// Set by the first instance to wake; get_instance returns it.
	/// </summary>
	private static MissionSystemBase s_instance = null;

	public Action m_mission_started_delegate;

	public Action m_mission_resumed_delegate;

	public Action m_mission_updated_delegate;

	public Action m_mission_ended_delegate;

	private NamedValueInt m_coin_reward;

	private NamedValueInt m_grab_reward;

	private NamedValueInt m_xp_reward;

	private NamedValueFloat m_progress;

	private NamedValueString m_mission_text_summary;

	private NamedValueString m_mission_text_hud;

	private NamedValueString m_progress_text;

	/// <summary>
	/// Position of the prerequisite list inside m_mission_loop, or -1 when there is none.
	/// </summary>
	private int m_prereq_mission_list_index = -1;

	public int NumMissionsCompleted { get; protected set; }

	/// <summary>
	/// Index of the list in play. Members that use m_current_mission_loop_index directly always
	/// address the main-loop list, even during a prerequisite mission.
	/// </summary>
	private int current_mission_loop_index
	{
		get
		{
			if (m_on_prereq_mission)
			{
				return m_prereq_mission_list_index;
			}
			return m_current_mission_loop_index;
		}
	}

	public static MissionSystemBase get_instance()
	{
		return s_instance;
	}

	private void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			UnityEngine.Debug.LogError("More than one MissionSystemBase in scene!");
		}
	}

	/// <summary>
	/// Must run before post_init, which writes to the named values registered here. The
	/// prerequisite list is sorted by its reach-level prerequisite before being appended. Its index
	/// is recorded so the main cursor can wrap before it.
	/// </summary>
	public void init()
	{
		if (m_mission_loop != null && (bool)m_prerequisite_missions)
		{
			m_prerequisite_missions.sort_list_based_on_reach_level_prerequisite();
			m_mission_loop.Add(m_prerequisite_missions);
			m_prereq_mission_list_index = m_mission_loop.Count - 1;
		}
		for (int i = 0; i < m_mission_loop.Count; i++)
		{
			m_mission_loop[i].init(end_mission, call_mission_updated_delegate, go_to_next_mission);
		}
		m_coin_reward = NamedValueRegistry.Root.set_int("MissionSystem.coin_reward", 0);
		m_grab_reward = NamedValueRegistry.Root.set_int("MissionSystem.grab_reward", 0);
		m_xp_reward = NamedValueRegistry.Root.set_int("MissionSystem.xp_reward", 0);
		m_progress = NamedValueRegistry.Root.set_float("MissionSystem.progress", 0f);
		m_mission_text_summary = NamedValueRegistry.Root.set_string("MissionSystem.mission_text_summary", string.Empty);
		m_mission_text_hud = NamedValueRegistry.Root.set_string("MissionSystem.mission_text_hud", string.Empty);
		m_progress_text = NamedValueRegistry.Root.set_string("MissionSystem.progress_text", string.Empty);
	}

	public void post_init()
	{
		// Prerequisite components are set up only for the prerequisite list. If any of its
		// missions is available, it takes precedence over the main loop.
		if (m_prereq_mission_list_index != -1)
		{
			m_mission_loop[m_prereq_mission_list_index].post_init();
			if (m_mission_loop[m_prereq_mission_list_index].more_prereq_missions_available())
			{
				m_on_prereq_mission = true;
			}
		}
		// A negative count is load_instance_data's default when none was saved, so a fresh mission
		// is started; otherwise the saved one is resumed.
		if (NumMissionsCompleted < 0)
		{
			start_mission(current_mission_loop_index);
			NumMissionsCompleted = 0;
		}
		else
		{
			resume_mission(current_mission_loop_index);
		}
		MonoBehaviourSingleton<MissionInfoScreen>.Instance.init();
		MonoBehaviourSingleton<MissionCompleteScreen>.Instance.init();
		update_current_mission_reward_values();
		update_current_progress();
		update_current_mission_string();
	}

	/// <summary>
	/// A list that cannot start a mission sends control to go_to_next_mission, which calls back
	/// here for the next candidate. Only the main cursor is saved under Mission::current_index.
	/// </summary>
	private void start_mission(int index)
	{
		if (!m_mission_loop[index].start_mission())
		{
			go_to_next_mission();
			return;
		}
		SaveSystem.set_int("Mission::current_index", m_current_mission_loop_index);
		if (m_mission_started_delegate != null)
		{
			m_mission_started_delegate();
		}
	}

	private void resume_mission(int index)
	{
		if (!m_mission_loop[index].resume_mission())
		{
			go_to_next_mission();
			return;
		}
		if (m_mission_resumed_delegate != null)
		{
			m_mission_resumed_delegate();
		}
	}

	/// <summary>
	/// A MissionList calls this before advancing its index, so the rewards read here still belong
	/// to the finished mission.
	/// </summary>
	protected void end_mission()
	{
		NumMissionsCompleted++;
		if (m_mission_ended_delegate != null)
		{
			m_mission_ended_delegate();
		}
		update_current_mission_reward_values();
		MonoBehaviourSingleton<MissionCompleteScreen>.Instance.show();
	}

	protected void call_mission_updated_delegate()
	{
		update_current_progress();
	}

	public MissionBase get_current_mission()
	{
		return m_mission_loop[current_mission_loop_index].get_current_mission();
	}

	public bool is_current_mission_tutorial()
	{
		return m_mission_loop[m_current_mission_loop_index].is_tutorial_mission_list();
	}

	public string get_current_mission_string(bool get_long_string)
	{
		return m_mission_loop[current_mission_loop_index].get_mission_description(get_long_string);
	}

	public void update_current_mission_string()
	{
		m_mission_text_summary.set_value(m_mission_loop[current_mission_loop_index].get_mission_description(get_long_string: true));
		m_mission_text_hud.set_value(m_mission_loop[current_mission_loop_index].get_mission_description(get_long_string: false));
	}

	public void get_current_mission_values(out float amount, out float completion_amount)
	{
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			m_mission_loop[current_mission_loop_index].get_current_mission_values(out amount, out completion_amount);
			return;
		}
		amount = 0f;
		completion_amount = 0f;
	}

	public void get_current_mission_reward_values(out int experience, out int currency, out int consumables)
	{
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			m_mission_loop[current_mission_loop_index].get_current_mission_reward_values(out experience, out currency, out consumables);
			return;
		}
		experience = 0;
		currency = 0;
		consumables = 0;
	}

	public void update_current_mission_reward_values()
	{
		int experience = 0;
		int currency = 0;
		int consumables = 0;
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			m_mission_loop[current_mission_loop_index].get_current_mission_reward_values(out experience, out currency, out consumables);
		}
		m_coin_reward.set_value(currency);
		m_grab_reward.set_value(consumables);
		m_xp_reward.set_value(experience);
	}

	/// <summary>
	/// Example: amount 3 of completion_amount 4 gives 0.75. A completion amount of 0 or less gives
	/// 0 instead of dividing.
	/// </summary>
	public float get_current_progress()
	{
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			m_mission_loop[current_mission_loop_index].get_current_mission_values(out var amount, out var completion_amount);
			if (completion_amount > 0f)
			{
				return amount / completion_amount;
			}
		}
		return 0f;
	}

	public void update_current_progress()
	{
		float amount = 0f;
		float completion_amount = 0f;
		float value = 0f;
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			m_mission_loop[current_mission_loop_index].get_current_mission_values(out amount, out completion_amount);
			if (completion_amount > 0f)
			{
				value = amount / completion_amount;
			}
		}
		m_progress.set_value(value);
		// Also publishes the raw values as text, such as 3/4.
		m_progress_text.set_value(string.Empty + amount + "/" + completion_amount);
	}

	public bool wait_until_main_panel_to_start()
	{
		if (MathHelper.within(current_mission_loop_index, 0, m_mission_loop.Count))
		{
			return m_mission_loop[current_mission_loop_index].wait_until_main_panel_to_start();
		}
		return true;
	}

	/// <summary>
	/// Available prerequisite missions come first, and more_prereq_missions_available also points
	/// that list at the mission to run. Otherwise the main cursor moves on when its list allows,
	/// wrapping to 0 before the appended prerequisite list. Example: with three main lists and the
	/// prerequisite list at 3, index 2 becomes 3 and then 0.
	/// </summary>
	private void go_to_next_mission()
	{
		if (m_prereq_mission_list_index != -1 && m_mission_loop[m_prereq_mission_list_index].more_prereq_missions_available())
		{
			m_on_prereq_mission = true;
		}
		else
		{
			m_on_prereq_mission = false;
			if (m_mission_loop[m_current_mission_loop_index].proceed_to_next_mission_list())
			{
				m_current_mission_loop_index++;
				if (m_prereq_mission_list_index != -1 && m_current_mission_loop_index >= m_prereq_mission_list_index)
				{
					m_current_mission_loop_index = 0;
				}
				else if (m_current_mission_loop_index >= m_mission_loop.Count)
				{
					m_current_mission_loop_index = 0;
				}
			}
		}
		start_mission(current_mission_loop_index);
	}

	public void force_mission_complete_cheat()
	{
		m_mission_loop[current_mission_loop_index].force_end_current_mission_cheat();
	}

	public void quit_to_main()
	{
		m_mission_loop[m_current_mission_loop_index].quit_to_main();
	}

	/// <summary>
	/// Saves the main list's state, plus the prerequisite list's state when one of its missions is
	/// active.
	/// </summary>
	public void save_instance_data(int scene)
	{
		SaveSystem.set_float("Mission::version", 1f);
		SaveSystem.set_int("Mission::s_" + scene + "num_miss_completed", NumMissionsCompleted);
		SaveSystem.set_int("Mission::s_" + scene + "current_index", m_current_mission_loop_index);
		m_mission_loop[m_current_mission_loop_index].save_instance_data(scene);
		if (m_on_prereq_mission)
		{
			m_mission_loop[m_prereq_mission_list_index].save_instance_data(scene);
		}
	}

	public void load_instance_data(int scene)
	{
		// Save data older than version 1 goes through the subclass migration before anything is
		// read.
		float version = SaveSystem.get_float("Mission::version", 0f);
		if (version < 1f)
		{
			update_version(version);
		}
		// -1 marks a missing count, which post_init treats as a fresh start.
		NumMissionsCompleted = SaveSystem.get_int("Mission::s_" + scene + "num_miss_completed", -1);
		m_current_mission_loop_index = SaveSystem.get_int("Mission::s_" + scene + "current_index", 0);
		m_current_display_loop_index = m_current_mission_loop_index;
		for (int i = 0; i < m_mission_loop.Count; i++)
		{
			m_mission_loop[i].load_instance_data(scene);
		}
	}

	protected abstract void update_version(float old_version);
}
