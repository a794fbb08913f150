/*
 * Puts a texture from the registry onto either this object's UITexture or its Renderer's material,
 * as chosen by m_replacement_type. Awake caches that target and gives the renderer its own copy of
 * the shared material, so other renderers using the original keep their texture. Update then runs
 * until the named value is a NamedValueTexture, subscribes and applies it. Change events apply the
 * texture again. A disconnect or destroy unsubscribes and clears the reference, which lets Update
 * look the name up again.
 */
using System.Diagnostics;
using UnityEngine;

public class ValueTextureBinding : ValueBindingBase
{
	enum ReplacementType
	{
		UITexture,
		Material
	}
	[SerializeField] ReplacementType m_replacement_type;

	UITexture m_texture_field;
	Material m_material;
	NamedValueTexture m_texture_value;
	Texture m_current_texture;

	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (string.IsNullOrEmpty(m_named_value))
		{
		}

		if (m_replacement_type == ReplacementType.UITexture && m_texture_field == null)
		{
		}

		if (m_replacement_type == ReplacementType.Material && m_material == null)
		{
		}
	}

	public void Awake()
	{
		// cache the correct component based on the desired replacement operation
		if (m_replacement_type == ReplacementType.UITexture)
		{
			m_texture_field = base.gameObject.GetComponent<UITexture>();
		}
		else
		{
			// Without a Renderer, m_material stays null and set_texture never writes a texture.
			Renderer renderer = base.gameObject.GetComponent<Renderer>();
			if (renderer != null)
			{
				// new material instance
				m_material = new Material(renderer.sharedMaterial);

				// assign the new material to the renderer
				renderer.sharedMaterial = m_material;
			}
		}

		Update();
	}

	void OnDestroy() 
	{
		// disconnect_trigger dereferences m_texture_value, so it must only run while the value is
		// set.
		if (m_texture_value != null)
		{
			disconnect_trigger();
		}
	}

	void on_value_changed_listener(NamedValueBase value_in)
	{
		set_texture();
	}
	void on_value_disconnect_listener(NamedValueBase value_in)
	{
		disconnect_trigger();
	}

	void disconnect_trigger()
	{
		m_texture_value.on_changed_event -= on_value_changed_listener;
		m_texture_value.on_disconnect_event -= on_value_disconnect_listener;
		m_texture_value = null;
	}

	void set_texture()
	{
		if (m_texture_value != null)
		{
			if (m_replacement_type == ReplacementType.UITexture && m_texture_field != null)
			{
				m_texture_field.mainTexture = m_texture_value.Value;
			}

			if (m_replacement_type == ReplacementType.Material && m_material != null)
			{
				m_material.mainTexture = m_texture_value.Value;
			}
		}
	}

	void Update()
	{
		if (m_texture_value != null)
		{
			return;
		}

		if (!cache_value_registry())
		{
			return;
		}

		NamedValueBase value = m_value_registry.get_named_value(m_named_value);

		m_texture_value = value as NamedValueTexture;

		if (m_texture_value != null)
		{
			m_texture_value.on_changed_event += on_value_changed_listener;
			m_texture_value.on_disconnect_event += on_value_disconnect_listener;
		}

		// Runs even when the lookup failed; with m_texture_value null it does nothing.
		set_texture();
	}
}
