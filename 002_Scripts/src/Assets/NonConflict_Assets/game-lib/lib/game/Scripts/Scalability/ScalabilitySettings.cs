/*
 * Applies per-device settings to one GameObject. The first entry in m_device_settings whose
 * category matches ScalabilityManager's current device category decides whether the object may be
 * active, how much its particle emission is scaled and whether its Animation plays. With no match,
 * the object uses m_enable_by_default and a scale of 1. The activate_ methods turn things back on
 * only when the device allows the object.
 */
using UnityEngine;
using ne_util;

public class ScalabilitySettings : MonoBehaviour
{
	[System.Serializable]
	private class ScalabilityItem
	{
		public ScalabilityManager.DeviceCategories device_type;
		public float scaling_factor = 1.0f;
		public bool plays_animation = true;
		public bool enabled = true;
	}

	/// <summary>
	/// Stays null when no entry matches the current category; the getters then use defaults.
	/// </summary>
	private ScalabilityItem m_current_device_setting;

	private float m_max_particles;
	private float m_min_particles;

	[SerializeField]
	private bool m_enable_by_default = true;

	[SerializeField]
	private bool m_affect_children_also = true;

	[SerializeField]
	private ScalabilityItem[] m_device_settings = new ScalabilityItem[1];

	// Use this for initialization
	void Start()
	{
		// OnEnable may already have set the match; this search yields the same first matching
		// entry.
		ScalabilityManager.DeviceCategories device_type = ScalabilityManager.get_current_device_category_static();

		for (int i = 0; i < m_device_settings.Length; ++i)
		{
			if (m_device_settings[i].device_type == device_type)
			{
				m_current_device_setting = m_device_settings[i];
				break;
			}
		}

		if (get_object_enabled() == false && gameObject.activeInHierarchy)
		{
			if (m_affect_children_also)
				gameObject.SetActive(false);
			else
				gameObject.SetActive(false);
		}

		ParticleEmitter pe = gameObject.GetComponent<ParticleEmitter>();
		if (pe)
		{
			// Scales the emitter's inspector emission once, e.g. minEmission 10 with factor 0.5
			// becomes 5, and keeps the results so activate_particle_system can restore them.
			m_min_particles = pe.minEmission * get_scaling_factor();
			m_max_particles = pe.maxEmission * get_scaling_factor();

			pe.minEmission = m_min_particles;
			pe.maxEmission = m_max_particles;
		}

		if (m_current_device_setting != null && !m_current_device_setting.plays_animation)
		{
			Animation anim = gameObject.GetComponent<Animation>();
			if (anim)
			{
				anim.enabled = false;
			}
		}

	}

	public bool get_object_enabled()
	{
		if (m_current_device_setting != null)
		{
			return m_current_device_setting.enabled;
		}

		return m_enable_by_default;
	}

	public float get_scaling_factor()
	{
		if (m_current_device_setting != null)
		{
			return m_current_device_setting.scaling_factor;
		}

		return 1.0f;
	}

	public void activate_particle_system()
	{
		activate_particle_system(true);
	}

	public void activate_particle_system(bool on_off)
	{
		if (get_object_enabled() == false)
			return;

		ParticleEmitter pe = gameObject.GetComponent<ParticleEmitter>();
		if (!pe)
		{
			Debug.LogError("No particle emitter on object " + gameObject.name);
			return;
		}


		// Reapplies the scaled values stored in Start before switching emission.
		pe.minEmission = m_min_particles;
		pe.maxEmission = m_max_particles;
		pe.emit = on_off;
	}

	public void activate_object()
	{
		if (get_object_enabled() == false)
			return;

		gameObject.SetActive(true);

	}

	public void activate_recursive()
	{
		if (get_object_enabled() == false)
			return;

		gameObject.SetActive(true);
	}

	public void activate_renderer()
	{
		if (get_object_enabled() == false)
			return;

		Renderer rend = gameObject.GetComponent<Renderer>();
		if (rend)
		{
			rend.enabled = true;
		}
	}


	public void OnEnable()
	{
		ScalabilityManager.DeviceCategories device_type = ScalabilityManager.get_current_device_category_static();
		// OnEnable runs before Start, so the device entry is looked up here too; the loop stops
		// once one is set, keeping an earlier match.
		for (int i = 0; i < m_device_settings.Length && m_current_device_setting == null; ++i)
		{
			if (m_device_settings[i].device_type == device_type)
				m_current_device_setting = m_device_settings[i];
		}

		if (get_object_enabled() == false)
		{
			if (m_affect_children_also)
				gameObject.SetActive(false);
			else
				gameObject.SetActive(false);
		}
	}

}
