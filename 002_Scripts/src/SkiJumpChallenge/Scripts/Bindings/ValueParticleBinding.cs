/*
 * Plays or stops every ParticleSystem on this GameObject as the bound boolean turns true or false;
 * Awake collects the systems before calling base.Awake. With m_force_enable_disable set, the
 * object is activated before Play and deactivated after Stop.
 */
using UnityEngine;

public class ValueParticleBinding : ValueBoolBinding
{
	private ParticleSystem[] m_particle_systems;

	[SerializeField]
	private bool m_force_enable_disable = false;

	public override void Awake()
	{
		m_particle_systems = GetComponents<ParticleSystem>();

		base.Awake();
	}

	protected override void trigger_binding(GameObject game_object, bool new_value)
	{
		if (m_particle_systems == null)
		{
			Debug.LogWarning("m_particle_systems is null", this);
			return;
		}

		for (int i = 0; i < m_particle_systems.Length; ++i)
		{
			if (new_value)
			{
				if (m_force_enable_disable)
				{
					m_particle_systems[i].gameObject.SetActive(true);
				}

				m_particle_systems[i].Play();
			}
			else
			{
				m_particle_systems[i].Stop();

				if (m_force_enable_disable)
				{
					// The systems come from GetComponents on this same object, so this deactivates
					// the binding's own GameObject.
					m_particle_systems[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
