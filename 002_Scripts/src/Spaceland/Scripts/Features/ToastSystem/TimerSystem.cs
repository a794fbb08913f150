/*
 * Keeps a vertical stack of TimerItems under m_timer_position. m_current_position holds the local
 * y of the next slot and moves by m_delta_y with each add and removal. update ticks every timer,
 * destroys the expired ones and slides the later survivors up to fill the gaps. Timers are keyed
 * by title, so adding a title twice reuses the same item.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerSystem : MonoBehaviour {
	public delegate float GetTimeDelegate();
	[SerializeField] private TimerItem m_timer_prefab = null;
	[SerializeField] private Transform m_timer_position = null;
	[SerializeField] private float m_delta_y = -0.035f;
	private float m_current_position = 0.0f;
	private List<TimerItem> m_timer_items = new List<TimerItem>();

	public void init() {
		if(m_timer_prefab == null) {
			Debug.LogWarning("Need to hook up timer prefab to TimerSystem");
		}
	}
	
	/// <summary>
	/// Expired timers are collected first and removed after the loop, because removing from the
	/// list while iterating over it would throw. time_count is the number of expired timers earlier
	/// in the list. Each later survivor moves by down * count * m_delta_y, which is 0.035 per gap
	/// upward with the default -0.035.
	/// </summary>
	public void update() {
		List<TimerItem> finished_timers = new List<TimerItem>();
		int time_count = 0;
		foreach(TimerItem timer_item in m_timer_items) {
			if(timer_item.update() == false) {
				finished_timers.Add(timer_item);
				time_count++;
			} else if(time_count > 0) {
				timer_item.move_timer(Vector3.down * (time_count) * m_delta_y);
			}
		}
		foreach(TimerItem item in finished_timers) {
			m_timer_items.Remove(item);
			GameObject.Destroy(item.gameObject);
			m_current_position -= m_delta_y;
		}
	}

	/// <summary>
	/// For a title that already exists, the time is added to that timer. Otherwise a new item is
	/// placed at the next slot. It returns null if no prefab is assigned.
	/// </summary>
	public TimerItem add_timer(float timer_time, string title) {
		foreach(TimerItem timer_item in m_timer_items) {
			if(timer_item.name == title) {
				timer_item.add_time(timer_time);
				return timer_item;
			}
		}
		if(m_timer_prefab) {
			TimerItem timer_item = GameObject.Instantiate(m_timer_prefab) as TimerItem;
			timer_item.transform.parent = m_timer_position;
			timer_item.transform.localPosition = Vector3.up * m_current_position;
			timer_item.transform.localRotation = Quaternion.identity;
			timer_item.transform.localScale = Vector3.one;
			timer_item.init_float(timer_time, title);
			m_timer_items.Add(timer_item);
			m_current_position += m_delta_y;
			return timer_item;
		}
		return null;
	}

	/// <summary>
	/// For a title that already exists, the timer is returned unchanged and the new delegate is
	/// ignored.
	/// </summary>
	public TimerItem add_timer(GetTimeDelegate time_delegate, string title) {
		foreach(TimerItem timer_item in m_timer_items) {
			if(timer_item.name == title) {
				return timer_item;
			}
		}
		if(m_timer_prefab) {
			TimerItem timer_item = GameObject.Instantiate(m_timer_prefab) as TimerItem;
			timer_item.transform.parent = m_timer_position;
			timer_item.transform.localPosition = Vector3.up * m_current_position;
			timer_item.transform.localRotation = Quaternion.identity;
			timer_item.transform.localScale = Vector3.one;
			timer_item.init_delegate(time_delegate, title);
			m_timer_items.Add(timer_item);
			m_current_position += m_delta_y;
			return timer_item;
		}
		return null;
	}
}
