/*
 * Tracks a mission that completes as the player taps each button in a list, recording taps in a
 * bit set indexed by button position. init builds the bit set and, when a prefab is given, one
 * hidden pointing finger per button. start attaches tap delegates and launches a coroutine that
 * keeps the fingers over unpressed buttons. pause detaches the delegates and ends that coroutine's
 * loop. Progress is the fraction of buttons tapped, and the bit set is saved and loaded per scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonPressMission : Mission
{
	[SerializeField] UIButton[] 	        m_buttons_to_press;
	[SerializeField] GameObject             m_pointing_finger_prefab = null;
	/// <summary>
	/// Indexed like m_buttons_to_press, so when fingers are used it needs at least one offset per
	/// button, or the finger coroutine indexes out of range.
	/// </summary>
	[SerializeField] Vector3[]              m_pointing_finger_offset = null;
	[SerializeField] bool                   m_pulsate_rotate_buttons = false;
	
	GameObject[]	      m_pointing_fingers;
	uint128               m_has_buttons_been_pressed = null;
	int                   m_num_buttons_pressed = 0;

	bool				  m_should_poll_button_state = false;

	public override void init (int mission_id)
	{
		base.init (mission_id);
		
		// The bit set is created here, so start and load_instance_data depend on init having run
		// first.
		m_has_buttons_been_pressed = new uint128 ();
		
		foreach (UIButton button in m_buttons_to_press) {
			
			if (button == null) {
				Debug.LogError ("There is a null button reference in ButtonPressMission " + name);
			}
		}
		
		if (m_pointing_finger_prefab) {
			m_pointing_fingers = new GameObject[m_buttons_to_press.Length];
			
			for (int i = 0; i < m_pointing_fingers.Length; ++i) {
				m_pointing_fingers[i] = Instantiate (m_pointing_finger_prefab) as GameObject;
				m_pointing_fingers[i].active = false;
			}
		}
	}
	
	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);
		
		// Only the first 128 buttons get a tap handler; any later buttons can never count as
		// pressed.
		for (int i = 0; i < m_buttons_to_press.Length && i < 128; i++) {
			
			UIButton button = m_buttons_to_press[i];
			
			// Copied on each pass because the lambda would otherwise capture the single shared
			// loop variable i and see only its final value.
			int index = i;
			if (button) {
				button.AddInputDelegate (delegate(ref POINTER_INFO p_info)
				{
					// Only taps count. Tapping again sets the same bit, so the pressed count can
					// never exceed the number of buttons.
					if (p_info.evt == POINTER_INFO.INPUT_EVENT.TAP) {
						m_has_buttons_been_pressed.set_index (index, true);
						refresh_progress ();
					}
				});
			}
		}
		
		m_should_poll_button_state = true;
		//Makes sure the arrows are off and least a single loop before being turned on to prevent the arrows from flashing
		StartCoroutine (make_sure_fingers_are_on_when_appropriate ());
		
		if (m_pulsate_rotate_buttons) {
			(GameBase.get_instance () as GameClawz).pulsateRotateButtonsForTutorial ();
		}
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause ();
		
		foreach (UIButton x in m_buttons_to_press) {
			if (x) {
				x.SetInputDelegate (null);
			}
		}
		
		if (m_pulsate_rotate_buttons) {
			(GameBase.get_instance () as GameClawz).stopPulsatingRotateButtonsForTutorial ();
		}
		
		// Ends the coroutine's loop on its next frame, after which the coroutine hides every
		// finger.
		m_should_poll_button_state = false;
	}
	
	// Poll and move the finger if appropriate
	IEnumerator make_sure_fingers_are_on_when_appropriate ()
	{
		if (m_pointing_fingers == null) {
			yield break;
		}
		
		while (m_should_poll_button_state) {
			
			for (int i = 0; i < m_pointing_fingers.Length; ++i) {
				if (m_buttons_to_press[i] != null) {
					
					m_pointing_fingers[i].transform.rotation = m_buttons_to_press[i].transform.rotation;
					m_pointing_fingers[i].transform.position = m_buttons_to_press[i].transform.position + m_pointing_finger_offset[i];
					// A finger shows only over a button that is still unpressed and whose game
					// object is active.
					m_pointing_fingers[i].active = !m_has_buttons_been_pressed.get_index (i) && m_buttons_to_press[i].gameObject.active;
					
				}
			}
			
			yield return new WaitForEndOfFrame ();
		}
		
		foreach (GameObject finger in m_pointing_fingers) {
			finger.active = false;
		}
	}
	
	// Get progress (# buttons pressed)
	public override string get_progress_text ()
	{
		return m_num_buttons_pressed + "/" + m_buttons_to_press.Length;
	}
	
	void refresh_progress ()
	{
		// Recounts from the bit set instead of incrementing, so reloaded data and repeated taps
		// give the same total. Example: three buttons with bits 0 and 2 set give a count of 2 and
		// progress 2/3.
		m_num_buttons_pressed = 0;
		for (int i = 0; i < m_buttons_to_press.Length; ++i) {
			if (m_has_buttons_been_pressed.get_index (i)) {
				m_num_buttons_pressed += 1;
			}
		}
		
		set_progress (((float)m_num_buttons_pressed) / ((float)m_buttons_to_press.Length));
	}
	
	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		return "ButtonPressed";
	}
	
	public override void save_instance_data (int scene)
	{
		base.save_instance_data (scene);		
		for (int i = 0; i < 4; ++i) {
			// Each of the four value_array words is stored as an int under buttons_pressed_0
			// through buttons_pressed_3; the cast keeps the bit pattern.
			SaveSystem.SetInt (make_player_prefs_prefix (scene) + "buttons_pressed_" + i, (int)m_has_buttons_been_pressed.value_array[i]);	
		}
	}
	
	public override void load_instance_data (int scene)
	{
		base.load_instance_data (scene);
		for (int i = 0; i < 4; ++i) {
			m_has_buttons_been_pressed.value_array[i] = (uint)SaveSystem.GetInt (make_player_prefs_prefix (scene) + "buttons_pressed_" + i, 0);	
		}
		// Recomputes the count and progress so they match the loaded bits.
		refresh_progress ();
	}
}
