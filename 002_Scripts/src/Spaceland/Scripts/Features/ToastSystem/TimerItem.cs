/*
 * Shows one countdown as "mm:ss". The countdown either runs itself down or polls a delegate each
 * update, and update returns false once it reaches zero so the owner can remove it. For example,
 * 125.4 seconds rounds to 125 and displays as "02:05".
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerItem : MonoBehaviour {
	[SerializeField] private TextMesh m_name_text_mesh = null;
	[SerializeField] private TextMesh m_timer_text_mesh = null;
	[SerializeField] private float m_timer_lerp_time = 0.75f;
	private float m_lifetime = 0.0f;
	private TimerSystem.GetTimeDelegate m_get_time_delegate = null;
	private Vector3 m_target = Vector3.zero;
	private bool m_move_timer_coroutine_running = false;

	/// <summary>
	/// Names the GameObject after the title only when a name text mesh is assigned. TimerSystem
	/// finds existing timers by that name.
	/// </summary>
	public void init_float(float lifetime, string title) {
		if(m_name_text_mesh) {
			this.name = title;
			m_name_text_mesh.text = title;
		}
		m_lifetime = lifetime;
		if(m_timer_text_mesh) {
			int seconds = Mathf.RoundToInt(m_lifetime);
			int minutes = seconds/60;
			seconds = (seconds)%60;
			m_timer_text_mesh.text = "" + minutes.ToString("00") + ":" + seconds.ToString("00");
		}
	}

	/// <summary>
	/// The delegate must return the remaining seconds. It is polled again on every update.
	/// </summary>
	public void init_delegate(TimerSystem.GetTimeDelegate time_delegate, string title) {
		if(m_name_text_mesh) {
			this.name = title;
			m_name_text_mesh.text = title;
		}
		m_get_time_delegate = time_delegate;
		if(time_delegate != null) {
			m_lifetime = time_delegate();
		} else {
			Debug.LogError("Passed null GetTimeDelegate to timer");
		}
		if(m_timer_text_mesh) {
			int seconds = Mathf.RoundToInt(m_lifetime);
			int minutes = seconds/60;
			seconds = (seconds)%60;
			m_timer_text_mesh.text = "" + minutes.ToString("00") + ":" + seconds.ToString("00");
		}
	}

	/// <summary>
	/// Self-driven timers subtract the GameClawz in-game delta when the current game is a
	/// GameClawz, so they follow that game's clock, and Time.deltaTime otherwise.
	/// </summary>
	public bool update() {
		if(m_get_time_delegate == null) {
			GameClawz game = GameBase.get_instance() as GameClawz;
			if(game) {
				m_lifetime -= GameClawz.get_in_game_delta_time();
			} else {
				m_lifetime -= Time.deltaTime;
			}
		} else {
			m_lifetime = m_get_time_delegate();
		}
		if(m_timer_text_mesh) {
			int seconds = Mathf.RoundToInt(m_lifetime);
			int minutes = seconds/60;
			seconds = (seconds)%60;
			m_timer_text_mesh.text = "" + minutes.ToString("00") + ":" + seconds.ToString("00");
		}
		if(m_lifetime <= 0) {
			return false;
		}
		return true;
	}

	public void add_time(float time) {
		m_lifetime += time;
	}

	public void move_timer(Vector3 diff) {
		this.StartCoroutine(move_timer_coroutine(diff));
	}

	/// <summary>
	/// A call made while a move is running only extends the shared target. The running loop reads
	/// m_target each step, so it absorbs the extra offset. Progress advances by fixedDeltaTime /
	/// m_timer_lerp_time per fixed step, which is about 38 steps at 0.02 and 0.75.
	/// </summary>
	private System.Collections.IEnumerator move_timer_coroutine(Vector3 diff) {
		if(m_move_timer_coroutine_running) {
			m_target += diff;
			yield break;
		}
		Vector3 start = this.transform.localPosition;
		m_target = start + diff;
		m_move_timer_coroutine_running = true;
		for(float t = 0.0f; t < 1.0f; t += (Time.fixedDeltaTime/m_timer_lerp_time)) {
			yield return new WaitForFixedUpdate();
			this.transform.localPosition = Vector3.Lerp(start, m_target, t);
		}
		m_move_timer_coroutine_running = false;
	}
}
