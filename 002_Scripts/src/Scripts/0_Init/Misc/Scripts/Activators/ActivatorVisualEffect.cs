/*
 * Shows the particle system's GameObject on activation and hides it on deactivation. With no
 * reference assigned, both calls do nothing.
 */
using System;
using UnityEngine;

public class ActivatorVisualEffect : Activator
{
	[SerializeField] private ParticleSystem m_visual_effect;

    protected override void validity_checks()
    {

    }

	protected override void activate()
	{
		if (m_visual_effect != null)
		{
			m_visual_effect.gameObject.SetActive(true);
		}
	}

	protected override void deactivate()
    {
        if (m_visual_effect != null)
        {
            m_visual_effect.gameObject.SetActive(false);
        }
	}
}
