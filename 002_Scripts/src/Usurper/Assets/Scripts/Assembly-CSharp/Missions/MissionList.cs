/*
 * Runs one ordered list of missions and decides which one is current. MissionSystemBase calls
 * init, then start_mission or resume_mission. Each mission reports back through
 * end_current_mission and update_mission, and those forward to the three stored actions.
 * m_mission_index is the shared cursor, and the behavior enum decides whether it wraps, jumps at
 * random, stops at the end, or walks only missions whose prerequisites are met. Index, completion
 * count and mission state are persisted per scene and list id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissionList : MonoBehaviour
{
	/// <summary>
	/// LOOP wraps to the first mission, and RANDOM picks another mission at random.
	/// ALL_BEFORE_CHANGING runs each mission once and then reports the list finished. PREREQUISITES
	/// offers only missions whose prerequisites are met.
	/// </summary>
	private enum MissionListBehavior
	{
		LOOP, RANDOM, ALL_BEFORE_CHANGING, PREREQUISITES
	}

	[HideInInspector]
	[SerializeField]
	private List<MissionBase> m_mission_list = new List<MissionBase>();

	[SerializeField]
	private MissionListBehavior m_mission_behavior;

	[SerializeField]
	private int m_mission_list_id;

	[SerializeField]
	private bool m_tutorial_missions;

	/// <summary>
	/// Can equal or exceed Count once the list is exhausted, so most readers check it with
	/// MathHelper.within first.
	/// </summary>
	private int m_mission_index;

	private int m_number_of_missions_completed;

	/// <summary>
	/// Set after the first load so later load_instance_data calls keep the in-memory state.
	/// </summary>
	private bool m_has_loaded;

	private Action m_end_mission_callback;

	private Action m_update_mission_callback;

	private Action m_go_to_next_mission_callback;

	public List<MissionBase> get_mission_list()
	{
		return m_mission_list;
	}

	public void init(Action end_mission_callback, Action update_mission_callback, Action go_to_next_mission_callback)
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		m_go_to_next_mission_callback = go_to_next_mission_callback;
		for (int i = 0; i < m_mission_list.Count; i++)
		{
			m_mission_list[i].init_mission();
		}
	}

	public void post_init()
	{
		for (int i = 0; i < m_mission_list.Count; i++)
		{
			if ((bool)m_mission_list[i])
			{
				m_mission_list[i].init_prereqs();
			}
		}
	}

	public MissionBase get_current_mission()
	{
		return m_mission_list[m_mission_index];
	}

	public int get_current_mission_index()
	{
		return m_mission_index;
	}

	/// <summary>
	/// An index past the end ends an ALL_BEFORE_CHANGING list by returning false, or otherwise
	/// wraps to 0. A null slot, or a mission that declines to start, moves the index on by one and
	/// returns false so the caller tries the next mission.
	/// </summary>
	public bool start_mission()
	{
		if (m_mission_index >= m_mission_list.Count)
		{
			if (m_mission_behavior == MissionListBehavior.ALL_BEFORE_CHANGING)
			{
				return false;
			}
			m_mission_index = 0;
		}
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count))
		{
			if ((bool)m_mission_list[m_mission_index] && m_mission_list[m_mission_index].start_mission(end_current_mission, update_mission))
			{
				// In prerequisite mode each currency spend re-checks the running mission. The
				// handler is removed again when the mission ends or is skipped.
				if (is_using_prerequisites())
				{
					Player player = Player.get_instance();
					if ((bool)player)
					{
						player.m_on_currency_spent_event += check_current_mission_prereqs;
					}
				}
				return true;
			}
			m_mission_index++;
		}
		return false;
	}

	public bool resume_mission()
	{
		// Only LOOP and PREREQUISITES wrap here. A RANDOM or ALL_BEFORE_CHANGING index past the
		// end falls through and returns false.
		if (m_mission_behavior == MissionListBehavior.LOOP || m_mission_behavior == MissionListBehavior.PREREQUISITES)
		{
			if (m_mission_index >= m_mission_list.Count)
			{
				m_mission_index = 0;
			}
		}
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count))
		{
			if ((bool)m_mission_list[m_mission_index] && m_mission_list[m_mission_index].resume_mission(end_current_mission, update_mission))
			{
				if (is_using_prerequisites())
				{
					Player player = Player.get_instance();
					if ((bool)player)
					{
						player.m_on_currency_spent_event += check_current_mission_prereqs;
					}
				}
				return true;
			}
			m_mission_index++;
		}
		return false;
	}

	public bool proceed_to_next_mission_list()
	{
		// LOOP and RANDOM lists hand over after every mission. ALL_BEFORE_CHANGING hands over only
		// once the index has passed the last mission, and PREREQUISITES only when no mission's
		// prerequisites are met.
		return m_mission_behavior switch
		{
			MissionListBehavior.ALL_BEFORE_CHANGING => m_mission_index >= m_mission_list.Count,
			MissionListBehavior.PREREQUISITES => !more_prereq_missions_available(),
			_ => true,
		};
	}

	/// <summary>
	/// Also moves m_mission_index to the first non-null mission whose prerequisites are met, so a
	/// following start_mission runs that mission.
	/// </summary>
	public bool more_prereq_missions_available()
	{
		for (int i = 0; i < m_mission_list.Count; i++)
		{
			if ((bool)m_mission_list[i] && m_mission_list[i].has_met_prerequisites())
			{
				m_mission_index = i;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Serves as each mission's progress callback: it notifies the owner, then saves the current
	/// mission's state.
	/// </summary>
	private void update_mission()
	{
		if (m_update_mission_callback != null)
		{
			m_update_mission_callback();
		}
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && (bool)m_mission_list[m_mission_index])
		{
			m_mission_list[m_mission_index].save_instance_data(GameBase.get_scene_number_static(), m_mission_list_id);
		}
	}

	/// <summary>
	/// Follows end_current_mission's sequence, but the completion count is not raised and the
	/// owner's end callback is not called. update_mission then saves whichever mission is current
	/// afterwards.
	/// </summary>
	public void skip_current_mission()
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			m_mission_list[m_mission_index].skip_mission();
		}
		if (is_using_prerequisites())
		{
			Player player = Player.get_instance();
			if ((bool)player)
			{
				player.m_on_currency_spent_event -= check_current_mission_prereqs;
			}
		}
		if (m_mission_behavior == MissionListBehavior.RANDOM)
		{
			pick_random_mission();
		}
		else if (m_mission_behavior == MissionListBehavior.PREREQUISITES)
		{
			remove_mission_from_list_if_possible(m_mission_index);
		}
		else
		{
			m_mission_index++;
		}
		if (m_go_to_next_mission_callback != null)
		{
			m_go_to_next_mission_callback();
		}
		update_mission();
	}

	/// <summary>
	/// Runs on each currency spend while a prerequisite mission is active. A mission whose
	/// prerequisites no longer hold is skipped.
	/// </summary>
	private void check_current_mission_prereqs()
	{
		if (!m_mission_list[m_mission_index].has_met_prerequisites())
		{
			skip_current_mission();
		}
	}

	public void force_end_current_mission_cheat()
	{
		if ((bool)m_mission_list[m_mission_index])
		{
			m_mission_list[m_mission_index].force_end_mission_cheat();
		}
	}

	/// <summary>
	/// The end callback runs first so the owner reads the finished mission's rewards while the
	/// index still points at it. That mission's data is saved before the index moves. The list's
	/// index and count are saved before the next mission is requested.
	/// </summary>
	private void end_current_mission()
	{
		if (m_end_mission_callback != null)
		{
			m_end_mission_callback();
		}
		save_mission_data(GameBase.get_scene_number_static());
		if (is_using_prerequisites())
		{
			Player player = Player.get_instance();
			if ((bool)player)
			{
				player.m_on_currency_spent_event -= check_current_mission_prereqs;
			}
		}
		if (m_mission_behavior == MissionListBehavior.RANDOM)
		{
			pick_random_mission();
		}
		else if (m_mission_behavior == MissionListBehavior.PREREQUISITES)
		{
			remove_mission_from_list_if_possible(m_mission_index);
		}
		else
		{
			m_mission_index++;
		}
		m_number_of_missions_completed++;
		save_instance_data(GameBase.get_scene_number_static());
		if (m_go_to_next_mission_callback != null)
		{
			m_go_to_next_mission_callback();
		}
	}

	/// <summary>
	/// Picks an index other than the previous one when more than one mission exists. Example: with
	/// 4 missions and previous 1, Random.Range(0, 3) yields 0, 1 or 2, and values from 1 up shift
	/// by one, giving 0, 2 or 3. The loop then steps past locked missions for at most Count steps,
	/// skipping the previous index and wrapping to 0.
	/// </summary>
	private void pick_random_mission()
	{
		int mission_index = m_mission_index;
		bool has_previous = mission_index >= 0 && m_mission_list.Count > 1;
		m_mission_index = UnityEngine.Random.Range(0, m_mission_list.Count - (has_previous ? 1 : 0));
		if (has_previous && m_mission_index >= mission_index)
		{
			m_mission_index++;
		}
		for (int i = 0; m_mission_list[m_mission_index].is_mission_locked() && i < m_mission_list.Count; i++)
		{
			m_mission_index++;
			if (m_mission_index == mission_index)
			{
				m_mission_index++;
			}
			if (m_mission_index >= m_mission_list.Count)
			{
				m_mission_index = 0;
			}
		}
	}

	/// <summary>
	/// Non-repeating missions save their state and are replaced by null so they are not offered
	/// again. On wrapping to 0, the index skips leading null slots and ends at Count when every
	/// slot is null.
	/// </summary>
	private void remove_mission_from_list_if_possible(int index)
	{
		if (!m_mission_list[index].is_repeating())
		{
			m_mission_list[index].save_instance_data(GameBase.get_scene_number_static(), m_mission_list_id);
			m_mission_list[index] = null;
		}
		m_mission_index++;
		if (m_mission_index >= m_mission_list.Count)
		{
			m_mission_index = 0;
			while (m_mission_index < m_mission_list.Count && !(bool)m_mission_list[m_mission_index])
			{
				m_mission_index++;
			}
		}
	}

	public void sort_list_based_on_reach_level_prerequisite()
	{
		m_mission_list.Sort(MissionBase.compare_two_missions_by_reach_level_prereq);
	}

	public string get_mission_description(bool get_long_string)
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			if (get_long_string)
			{
				return m_mission_list[m_mission_index].get_mission_description_long();
			}
			return m_mission_list[m_mission_index].get_mission_description_short();
		}
		return string.Empty;
	}

	public void get_current_mission_values(out float amount, out float completion_amount)
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			m_mission_list[m_mission_index].get_current_mission_values(out amount, out completion_amount);
			return;
		}
		amount = 0f;
		completion_amount = 0f;
	}

	public void get_current_mission_reward_values(out int experience, out int currency, out int consumables)
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			m_mission_list[m_mission_index].get_current_mission_reward_values(out experience, out currency, out consumables);
			return;
		}
		experience = 0;
		currency = 0;
		consumables = 0;
	}

	public bool wait_until_main_panel_to_start()
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			return m_mission_list[m_mission_index].wait_until_main_panel_to_start();
		}
		return true;
	}

	public int get_times_completed()
	{
		return m_number_of_missions_completed;
	}

	public bool is_tutorial_mission_list()
	{
		return m_tutorial_missions;
	}

	public bool is_using_prerequisites()
	{
		return m_mission_behavior == MissionListBehavior.PREREQUISITES;
	}

	/// <summary>
	/// Forces the finished state: with the index at Count under ALL_BEFORE_CHANGING, start_mission
	/// returns false and proceed_to_next_mission_list returns true. The index is saved at once for
	/// the current scene.
	/// </summary>
	public void disable_list()
	{
		m_mission_behavior = MissionListBehavior.ALL_BEFORE_CHANGING;
		m_mission_index = m_mission_list.Count;
		SaveSystem.set_int("GML_" + GameBase.get_scene_number_static() + "_" + m_mission_list_id + "::idx", m_mission_index);
	}

	public void quit_to_main()
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			m_mission_list[m_mission_index].remove_mission_callbacks();
		}
	}

	/// <summary>
	/// Writes the same keys that load_instance_data reads.
	/// </summary>
	public void save_instance_data(int scene)
	{
		SaveSystem.set_int("GML_" + scene + "_" + m_mission_list_id + "::idx", m_mission_index);
		SaveSystem.set_int("GML_" + scene + "_" + m_mission_list_id + "::times", m_number_of_missions_completed);
		save_mission_data(scene);
	}

	public void save_mission_data(int scene)
	{
		if (MathHelper.within(m_mission_index, 0, m_mission_list.Count) && m_mission_list[m_mission_index] != null)
		{
			m_mission_list[m_mission_index].save_instance_data(scene, m_mission_list_id);
		}
	}

	/// <summary>
	/// With no saved index, RANDOM lists default to -1 so a random mission is picked; other
	/// behaviors keep the current index. In prerequisite mode, non-repeating missions already
	/// completed have their slots nulled, as remove_mission_from_list_if_possible does.
	/// </summary>
	public void load_instance_data(int scene)
	{
		if (m_has_loaded)
		{
			return;
		}
		m_mission_index = SaveSystem.get_int("GML_" + scene + "_" + m_mission_list_id + "::idx", (m_mission_behavior != MissionListBehavior.RANDOM) ? m_mission_index : (-1));
		m_number_of_missions_completed = SaveSystem.get_int("GML_" + scene + "_" + m_mission_list_id + "::times", m_number_of_missions_completed);
		if (m_mission_index < 0)
		{
			pick_random_mission();
		}
		for (int i = 0; i < m_mission_list.Count; i++)
		{
			m_mission_list[i].load_instance_data(scene, m_mission_list_id);
			if (m_mission_behavior == MissionListBehavior.PREREQUISITES && !m_mission_list[i].is_repeating() && m_mission_list[i].has_completed_before())
			{
				m_mission_list[i] = null;
			}
		}
		m_has_loaded = true;
	}
}
