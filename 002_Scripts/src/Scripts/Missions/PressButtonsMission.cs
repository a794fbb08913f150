using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A mission focused on pressing a number of the same types of buttons 
/// </summary>
public class PressButtonsMission : MissionBase
{
	/// <summary>
	/// Every identifier must be pressed once; init_mission sets m_completion_amount to the array
	/// length.
	/// </summary>
	[HideInInspector] [SerializeField]
	private string[] m_button_identifiers = {};										// the string identifier used to locate the button

	private List<string> m_buttons_pressed;                                         // keep track of the buttons we touch so we don't touch them again
	private const string NAMED_VALUE_FORMAT = "PressButtonMission.{0}.pulse_active";

	[HideInInspector] [SerializeField]
	private int m_size_entry;

	public override void init_mission()
	{
		// base.init_mission replaces \total with the serialized amount before it is overwritten
		// below.
		base.init_mission();

		// what we want to complete this mission is all of the buttons 
		m_completion_amount = m_button_identifiers.Length;

		// default the button pulse
		stop_all_button_pulse();

		// also default our named values to off 
		if (!m_button_identifiers.is_null_or_empty())
		{
			for(int i = 0; i < m_button_identifiers.Length; i++)
			{
				// Keys look like "PressButtonMission.<id>.pulse_active"; the pulse is driven only
				// through these named values.
				NamedValueRegistry.Root.set_bool(string.Format(NAMED_VALUE_FORMAT, m_button_identifiers[i]), false);
			}
		}
	}

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(System.Action end_mission_callback, System.Action update_mission_callback)
	{
		// important base call (do this here first) 
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		if (m_button_identifiers.is_null_or_empty())
		{
			// An empty list returns false before subscribing, so nothing is left to unregister.
			return false;
		}

		// initialize stuff 
		OnClickMissionButton.on_button_clicked_event += on_button_clicked_listener;
		// A fresh list on every start or resume: progress is not saved, so a resumed mission needs
		// every button again.
		m_buttons_pressed = new List<string>();

		// start pulsing the buttons 
		start_all_button_pulse();

		return true;
	}

	// start pulse the buttons 
	public void start_all_button_pulse()
	{
		if (!m_button_identifiers.is_null_or_empty())
		{
			for (int i = 0; i < m_button_identifiers.Length; i++)
			{
				NamedValueRegistry.Root.set_bool(string.Format(NAMED_VALUE_FORMAT, m_button_identifiers[i]), true);
			}
		}
	}

	// stop pulse a button 
	public void stop_button_pulse(string identifier)
	{
		NamedValueRegistry.Root.set_bool(string.Format(NAMED_VALUE_FORMAT, identifier), false);
	}

	// stop pulse the buttons 
	public void stop_all_button_pulse()
	{
		if (!m_button_identifiers.is_null_or_empty())
		{
			for (int i = 0; i < m_button_identifiers.Length; i++)
			{
				stop_button_pulse(m_button_identifiers[i]);
			}
		}
	}

	// GAME CALLBACKS ---------------------------------------------------------------------------

	// track a clicked mission button
	private void on_button_clicked_listener(string identifier)
	{
		// valid button pressed 
		// make sure we haven't pressed it ever
		if (m_button_identifiers.Contains(identifier) && m_buttons_pressed.Contains(identifier) == false)
		{
			set_button_pressed(identifier);
		}
	}

	// validate that a button is acceptable
	private void set_button_pressed(string identifier)
	{
		// add the identifier and increment the mission amount 
		m_buttons_pressed.Add(identifier);
		// Only this button's pulse stops; the rest keep pulsing.
		stop_button_pulse(identifier);
		m_current_amount++;
		update_mission_callback();

		// check if the mission is complete
		if (m_buttons_pressed.Count == m_button_identifiers.Length)
		{
			// stop listening for delegates 
			OnClickMissionButton.on_button_clicked_event -= on_button_clicked_listener;
			// Completion compares the pressed count to the array length, not m_current_amount;
			// every pulse has already stopped by then.
			end_mission();
		}
	}

	// save the amount of times this mission has been completed 
	public override void save_instance_data(int scene, int mission_list_id)
	{
		if (m_mission_id > -1)
		{
			// Only the completion count is saved, not current progress.
			SaveSystem.set_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":tim_cmpl", m_times_completed);
		}
	}

	// load the amount of times this mission has been completed 
	public override void load_instance_data(int scene, int mission_list_id)
	{ 
		if (m_mission_id > -1)
		{
			m_times_completed = SaveSystem.get_int("MGM::s_" + scene + "::lst_" + mission_list_id + ":msn_" + m_mission_id + ":tim_cmpl", m_times_completed);
		}
	}
	
	// called to remove mission callbacks
	public override void remove_mission_callbacks()
	{
		// stop listening for delegates 
		OnClickMissionButton.on_button_clicked_event -= on_button_clicked_listener;

		// stop pulsing the buttons
		stop_all_button_pulse();
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		// stop listening for delegates 
		OnClickMissionButton.on_button_clicked_event -= on_button_clicked_listener;

		// stop pulsing the buttons
		stop_all_button_pulse();
	}

	// this is called when we are destroyed 
	private void OnDestroy()
	{
		// stop listening for delegates 
		OnClickMissionButton.on_button_clicked_event -= on_button_clicked_listener;
	}
}
