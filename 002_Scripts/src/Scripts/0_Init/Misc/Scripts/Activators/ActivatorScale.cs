using UnityEngine;

public class ActivatorScale : Activator
{
	[SerializeField] private Vector3 m_scale_from = Vector3.one;
	[SerializeField] private Vector3 m_scale_to = Vector3.one;
	[SerializeField] private float m_duration = 1.0f;

	private bool m_is_scaling;
	private float m_timespan;
	private Transform cached_transform;

    protected override void validity_checks()
    {

    }

	protected override void activate()
	{
		m_is_scaling = true;
		m_timespan = 0.0f;
		cached_transform = transform;
		// Every activation restarts from m_scale_from, even in the middle of a scale.
		cached_transform.localScale = m_scale_from;
	}

	/// <summary>
	/// Lerp the scale from the start scale toward the target scale over the duration, then stop scaling.
	/// </summary>
	private void FixedUpdate()
	{
		if(m_is_scaling)
		{
			// A duration of zero or less snaps straight to m_scale_to on the first step.
			if(m_timespan < m_duration)
			{
				// The lerp runs before m_timespan advances, so the first step uses t = 0. Example:
				// duration 1 and timespan 0.5 give the halfway scale.
				cached_transform.localScale = Vector3.Lerp(m_scale_from, m_scale_to, m_timespan / m_duration);
				// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
				m_timespan += Time.deltaTime;
			}
			else
			{
				cached_transform.localScale = m_scale_to;
				m_timespan = 0.0f;
				m_is_scaling = false;
			}
		}
	}
}
