using UnityEngine;

/// <summary>
/// Scales back and forth between the starting scale and 1.3 times it. m_pulse_rate is the time of
/// one half cycle.
/// </summary>
public class Pulse : MonoBehaviour
{
    private const float MAX_PULSE_SCALE = 1.3f;
    private bool m_is_pulsing = false;
    private float m_timer;
    private Vector3 m_initial_scale = Vector3.one;
    private Vector3 m_max_pulse_size = Vector3.one * MAX_PULSE_SCALE;
    private float m_direction = 1f;
    [SerializeField]
    private float m_pulse_rate = 1.0f;


    void OnEnable()
    {
        start_pulse();
    }

    /// <summary>
    /// start pulsing. If the component is on and pulsing is already started, this has no effect.
    /// stop_pulse must be called to restart it, if this also restores the object back to its scale when pulsing started.
    /// </summary>
    public void start_pulse()
    {
        // The base scale is captured only when pulsing starts, so repeated calls keep the
        // original.
        if (m_is_pulsing == false)
        {
            m_is_pulsing = true;
            m_initial_scale = gameObject.transform.localScale;
            m_max_pulse_size = MAX_PULSE_SCALE * m_initial_scale;
        }
    }

    public void stop_pulse()
    {
        // Restores the captured scale. OnEnable starts the pulse again.
        m_is_pulsing = false;
        transform.localScale = m_initial_scale;
    }

    void Update()
    {
        if (m_is_pulsing == false)
        {
            return;
        }

        // The timer moves back and forth between 0 and m_pulse_rate.
        m_timer += Time.deltaTime * m_direction;

        //keep counter bounded...
        if (m_direction > 0.0f)
        {
            if (m_timer >= m_pulse_rate)
            {
                m_timer = m_pulse_rate;
                m_direction = -1.0f;
            }
        }
        else
        {
            if (m_timer <= 0.0f)
            {
                m_timer = 0.0f;
                m_direction = 1.0f;
            }
        }

        //lerp the scale...
        float value = m_timer / m_pulse_rate;
        transform.localScale = Vector3.Lerp(m_initial_scale, m_max_pulse_size, value);
    }

    public void set_pulse_rate(float new_rate)
    {
        m_pulse_rate = new_rate;
    }
}
