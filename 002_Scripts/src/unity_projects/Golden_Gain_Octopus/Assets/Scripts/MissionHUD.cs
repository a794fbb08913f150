using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Eases the mission progress bar toward the current mission's progress, and swaps the mission
/// texts either at once or behind a short "new mission" animation.
/// </summary>
public class MissionHUD : MonoBehaviour
{
	[SerializeField]
	UIProgressBar m_progress_bar; // the actual progress bar containing the bar image

	[SerializeField]
	float m_progress_update_speed; // the rate at which the progress bar updates

	[SerializeField]
	TextMesh m_mission_text_mesh; // text displaying mission name

	[SerializeField]
	TextMesh m_progress_text_mesh; // text displaying bonus power garnered so far for this mission

	[SerializeField]
	SpriteBase m_new_mission_sprite; // sprite to show when we swap to a new mission on the HUD

	bool m_animate_new_mission_text_coroutine_lock; // this boolean guards against calling animate_new_mission_text_coroutine more than once

	float m_animation_total_duration = 2.0f; // amount of time that it'll take to display "new mission" text
	float m_animation_scale_transition_duration = 0.25f; // amount of time a given mission HUD element will take to fade in/out the full animation duration

	/// <summary>
	/// A missing reference is only logged, so later calls still run with a null field. The sprite
	/// starts hidden, with x and y at zero and z kept, because the animation reads z as its full
	/// size.
	/// </summary>
	public void init()
	{
		if (!m_progress_bar) Debug.LogError("progress bar not hooked up to mission HUD!");
		if (m_progress_update_speed <= 0.0f) Debug.LogError("invalid progress bar speed on mission HUD!");
		if (!m_mission_text_mesh) Debug.LogError("mission text mesh not hooked up to mission HUD!");
		if (!m_progress_text_mesh) Debug.LogError("progress text mesh not hooked up to mission HUD!");

		if (m_new_mission_sprite)
		{
			m_new_mission_sprite.renderer.enabled = false;
			m_new_mission_sprite.transform.localScale = new Vector3(0.0f, 0.0f, m_new_mission_sprite.transform.localScale.z);
		}
	}
	
	/// <summary>
	/// With no manager or no current mission the target stays 1.0, so the bar fills up. The bar
	/// moves at m_progress_update_speed per second and is clamped so it never overshoots: at speed
	/// 0.5 and deltaTime 0.02 it moves 0.01 per frame.
	/// </summary>
	public void update ()
	{
		// get mission progress
		float wanted_bar_value = 1.0f;
		MissionManager mission_manager = MissionManager.get_instance();
		if (mission_manager) 
		{
			Mission current_mission = mission_manager.get_current_mission();
			if (current_mission) wanted_bar_value = current_mission.get_progress();
		}
		else
		{
			Debug.LogWarning("could not obtain reference to MissionManager instance");
		}

		// interpolate progress bar value to wanted value
		if (m_progress_bar.Value < wanted_bar_value)
		{
			m_progress_bar.Value = Mathf.Min(wanted_bar_value, m_progress_bar.Value + Time.deltaTime * m_progress_update_speed);
		}
		else if (m_progress_bar.Value > wanted_bar_value)
		{
			m_progress_bar.Value = Mathf.Max(wanted_bar_value, m_progress_bar.Value - Time.deltaTime *  m_progress_update_speed);
		}
	}

	/// <summary>
	/// The lock is tested only after the wait for the main panel. When two calls are pending, the
	/// one that reaches the test while the other runs logs a warning, and its texts are never
	/// applied.
	/// </summary>
	IEnumerator animate_new_mission_text_coroutine(string new_mission_text, string new_progress_text)
	{
		// wait until main panel is active
		yield return StartCoroutine(GameUIManager.get_instance().wait_until_main_panel_is_active());

		if (m_animate_new_mission_text_coroutine_lock)
		{
			Debug.LogWarning("attempting to animate mission text with more than one coroutine");
		}
		else
		{
			m_animate_new_mission_text_coroutine_lock = true;
			m_new_mission_sprite.renderer.enabled = true;
			m_new_mission_sprite.Animating = true;

			bool have_not_swapped_text = true;
			float start_timestamp = Time.time;
			while (Time.time < start_timestamp + m_animation_total_duration)
			{
				// scale factor
				float scale_factor = m_new_mission_sprite.transform.localScale.z;
				float t = (Time.time - start_timestamp);
				if (t < m_animation_scale_transition_duration) // fade in
				{
					scale_factor *= t / m_animation_scale_transition_duration; 
				}
				else if (t >= m_animation_total_duration - m_animation_scale_transition_duration) // fade out
				{
					scale_factor *= (m_animation_total_duration - t) / m_animation_scale_transition_duration;
				}

				// update new mission sprite scale
				m_new_mission_sprite.transform.localScale = new Vector3(scale_factor, scale_factor, m_new_mission_sprite.transform.localScale.z);

				// text scale factors
				if (t < 0.5f * m_animation_scale_transition_duration) // swap text out
				{
					m_mission_text_mesh.transform.localScale = Mathf.Clamp01(1.0f - (t * 2.0f) / m_animation_scale_transition_duration) * Vector3.one;
				}
				else if (have_not_swapped_text) // actually swap text
				{
					m_mission_text_mesh.text = new_mission_text;
					m_progress_text_mesh.text = new_progress_text;
					have_not_swapped_text = false;
				}
				else // swap new text in
				{
					m_mission_text_mesh.transform.localScale = Mathf.Clamp01((t - 0.5f * m_animation_scale_transition_duration) * 2.0f / m_animation_scale_transition_duration) * Vector3.one;
				}
				
				yield return new WaitForEndOfFrame();
			}
			m_new_mission_sprite.renderer.enabled = false;
			m_new_mission_sprite.Animating = false;

			// Puts the text at full size whatever the last frame left. The sprite scale is not
			// restored, only hidden.
			m_mission_text_mesh.transform.localScale = Vector3.one;

			m_animate_new_mission_text_coroutine_lock = false;
		}
	}

	public void set_text(string new_mission_text, string new_progress_text, bool should_animate)
	{
		if (should_animate)
		{
			// Unity cannot start a coroutine on an inactive object, so the object is activated
			// first.
			gameObject.active = true;
			StartCoroutine(animate_new_mission_text_coroutine(new_mission_text, new_progress_text));
		}
		else
		{
			// The immediate path leaves the sprite and the text scale unchanged.
			m_mission_text_mesh.text = new_mission_text;
			m_progress_text_mesh.text = new_progress_text;
		}
	}

	// Called externally
	public void reset_bar(float bar_value)
	{
		// Jumps with no easing. update() then eases from this value toward the mission progress.
		m_progress_bar.Value = bar_value;
	}
}
