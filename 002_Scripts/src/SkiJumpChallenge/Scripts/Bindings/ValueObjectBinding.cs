/*
 * Keeps one instance of a prefab, taken from a named object value, as a child of this GameObject.
 * Update polls the registry until the name is found, subscribes to its change and disconnect
 * events, and calls set_object. Each later change calls set_object again, which replaces the
 * instance unless the new prefab's name equals the current instance's name. A disconnect
 * unsubscribes and clears the reference, so Update searches the registry again.
 */
using UnityEngine;

public class ValueObjectBinding : ValueBindingBase
{
	private NamedValueObject m_prefab_value; // source prefab

	private GameObject m_current_game_object; // The Instantiated prefab

	[SerializeField]
	private float m_scale_multiplier = 1.0f;

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (string.IsNullOrEmpty(m_named_value))
		{
			Debug.LogError("Invalid m_named_value!", this);
		}
	}

	private void Awake()
	{
	}

	private void OnDestroy()
	{
		// Guarded because disconnect_trigger dereferences m_prefab_value without checking it.
		if (m_prefab_value != null)
		{
			disconnect_trigger();
		}
	}

	private void on_value_changed_listener(NamedValueBase value_in)
	{
		set_object();
	}

	private void on_value_disconnect_listener(NamedValueBase value_in)
	{
		disconnect_trigger();
	}

	private void disconnect_trigger()
	{
		m_prefab_value.on_changed_event -= on_value_changed_listener;
		m_prefab_value.on_disconnect_event -= on_value_disconnect_listener;

		// With the reference cleared, Update stops returning early and looks the name up again on
		// the next frame.
		m_prefab_value = null;
	}

	private void set_object()
	{
		if (m_prefab_value != null)
		{
			GameObject new_value = m_prefab_value.Value;
			if (m_current_game_object != null)
			{
				// A null value, or one whose name differs, falls through and destroys the current
				// instance.
				if (new_value != null && new_value.name == m_current_game_object.name)
				{
					return;
				}
				else
				{
					Destroy(m_current_game_object);
				}
			}

			if (new_value == null)
			{
				return;
			}

			GameObject game_object = GameObject.Instantiate(new_value) as GameObject;
			if (game_object != null)
			{
				// ready the game_object
				game_object.layer = gameObject.layer;
				// The children are set to the same layer too, so the whole instance sits on this
				// object's layer.
				NGUITools.SetChildLayer(game_object.transform, gameObject.layer);

				Transform game_object_transform = game_object.transform;
				// The local values are read before reparenting and written back afterwards.
				// Assigning parent keeps world placement, so without this the prefab's own offsets
				// would not be relative to this object.
				Vector3 position = game_object_transform.localPosition;
				Quaternion rotation = game_object_transform.localRotation;
				Vector3 scale = game_object_transform.localScale;

				game_object_transform.parent = gameObject.transform;
				game_object_transform.localPosition = position;
				game_object_transform.localRotation = rotation;
				game_object_transform.localScale = scale;

				//	Apply scale multiplier if not 0
				if (m_scale_multiplier != 0.0f)
				{
					game_object_transform.localScale *= m_scale_multiplier;
				}

				m_current_game_object = game_object;
			}
		}
	}

	private void Update()
	{
		if (m_prefab_value != null)
		{
			return;
		}

		if (!cache_value_registry())
		{
			return;
		}

		NamedValueBase nvb = m_value_registry.get_named_value(m_named_value);
		// If the registry entry is missing or is not an object value, this stays null and the
		// lookup repeats every frame.
		m_prefab_value = nvb as NamedValueObject;
		if (m_prefab_value != null)
		{
			m_prefab_value.on_changed_event += on_value_changed_listener;
			m_prefab_value.on_disconnect_event += on_value_disconnect_listener;
		}

		set_object();
	}
}
