/*
 * Blinks shop arrows by fading their material alpha in a repeating cycle, and scrolls a list
 * between preset positions when arrow buttons are pressed. Update derives a phase from the time
 * since Start: within each m_arrow_wait_to_return cycle the phase wraps every
 * m_arrow_blink_period, alpha rises over the fade time, falls over the last fade time before
 * m_arrow_blink_time, and is plain gray otherwise. move_list_up and move_list_down pick a target
 * from m_scroll_locations and start a half-second lerp that a lock limits to one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopArrows : MonoBehaviour
{
    [SerializeField]
    GameObject[] m_arrows;
	[SerializeField]
    float[] m_scroll_locations;
    [SerializeField]
    int m_num_blink_times;
    [SerializeField]
    float m_arrow_blink_time;
    [SerializeField]
    float m_arrow_blink_fade_time;
    [SerializeField]
    float m_arrow_blink_period; // affects time it takes for 2 blinks
    [SerializeField]
    float m_arrow_wait_to_return;
    [SerializeField]
    UIScrollList m_scroll_list;
    
    // don't touch these, should be 0
    float begin_time_stamp;
    float time_since_began;
    float blinks_phase;
    float blink_phase;
    bool m_scroll_to_position_lerped_locked;

    // Use this for initialization
    void Start()
    {
        if (!m_scroll_list) Debug.LogWarning("ShopArrows: m_scroll_list not setup!");
        begin_time_stamp = Time.time;
    }
    
    // Update is called once per frame
    void Update()
    {
        // logic for blink
        time_since_began = Time.time - begin_time_stamp;
        // Example: wait 3, period 1 and 7.4 seconds elapsed give blinks_phase 1.4 and blink_phase
        // 0.4.
        blinks_phase = time_since_began % m_arrow_wait_to_return;
        blink_phase = blinks_phase % m_arrow_blink_period;
        
        foreach (GameObject arrow in m_arrows)
        {
            arrow.SetActiveRecursively(true);
        }
        
        // Example with fade 0.2 and blink time 0.6: a phase of 0.1 gives alpha 0.25 on the way up,
        // 0.5 gives (0.6 − 0.5) / 0.2 × 0.5 = 0.25 on the way down; alpha peaks at 0.5, while the
        // middle branch uses opaque gray.
        if (blink_phase < m_arrow_blink_fade_time)
        {
            Color my_color = new Color(0.5f, 0.5f, 0.5f, (blink_phase / m_arrow_blink_fade_time) * 0.5f);
            foreach (GameObject arrow in m_arrows)
            {
            arrow.renderer.material.color = my_color;
            }
        }
        else if (blink_phase >= m_arrow_blink_time - m_arrow_blink_fade_time)
        {
            Color my_color2 = new Color(0.5f, 0.5f, 0.5f, ((m_arrow_blink_time - blink_phase) / m_arrow_blink_fade_time) * 0.5f);
            foreach (GameObject arrow in m_arrows)
            {
            arrow.renderer.material.color = my_color2;
            }
        }
        else
        {
            foreach (GameObject arrow in m_arrows)
            {
            arrow.renderer.material.color = Color.gray;
            }
        }
    }
    
    /// <summary>
    /// t climbs from 0 to 1 over amount_of_time; the final assignment snaps to the exact target
    /// after the last frame, and a call while one is running only logs a warning.
    /// </summary>
    IEnumerator scroll_to_position_lerped(float amount_of_time, float scroll_to_pos)
    {
        if (m_scroll_to_position_lerped_locked)
        {
            Debug.LogWarning("attempting to call locked coroutine scroll_to_position_lerped");
        }
        else
        {
            m_scroll_to_position_lerped_locked = true;
            float start_pos = m_scroll_list.ScrollPosition;
            float end_timestamp = Time.time + amount_of_time;
            while (Time.time < end_timestamp)
            {
                float t = 1.0f - Mathf.Clamp01((end_timestamp - Time.time) / amount_of_time);
                m_scroll_list.ScrollPosition = Mathf.Lerp(start_pos, scroll_to_pos, t);
                yield return new WaitForEndOfFrame();
            }
            m_scroll_to_position_lerped_locked = false;
            m_scroll_list.ScrollPosition = scroll_to_pos;
        }
    }

    // used by arrow buttons assigned via editor
	public void move_list_down()
	{
        // The target is the entry after the last location the position is at or past; with
        // locations 0, 0.5, 1 and position 0.5 the target is 1, and a position below every entry
        // leaves 0.
        float a = 0.0f;
		
		for (int i = 0; i < m_scroll_locations.Length; i++)
		{
			// should go to the next lower location
			if (m_scroll_list.ScrollPosition >= m_scroll_locations[i]) 
			{
				if (i >= m_scroll_locations.Length - 1)
				{
					continue;
				}
				a = m_scroll_locations[i+1];
			}
		}
        
        StartCoroutine(scroll_to_position_lerped(0.5f, a));
	}

    // used by arrow buttons assigned via editor
	public void move_list_up()
	{
        // Scanning from the end, the last match wins, giving the entry before the lowest location
        // the position is at or under; with 0, 0.5, 1 and position 0.5 the target is 0, and a
        // position above every entry keeps the last one.
        float a = m_scroll_locations[m_scroll_locations.Length - 1];
		
		for (int i = m_scroll_locations.Length-1; i > 0 ; i--)
		{
			// should go to the next higher location
			if (m_scroll_list.ScrollPosition <= m_scroll_locations[i])
			{
				if (i <= 0)
				{
					continue;
				}
				a = m_scroll_locations[i-1];
			}
		}
        
        StartCoroutine(scroll_to_position_lerped(0.5f, a));
	}
}
