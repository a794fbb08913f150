using UnityEngine;					// For MonoBehavior.
using System.Collections;			// For IEnumerator.
using System.Collections.Generic;	// For Dictionary<,>.
using System.Diagnostics;			// For Debug.
using System.Linq;					// For .Cast<>().
using System.Text;					// For StringBuilder.

/// <summary>
/// Assigns the UIAtlas found on a registry object value to every listed sprite. The value is looked
/// up lazily in Update.
/// </summary>
public class ValueAtlasBinding : ValueBindingBase 
{
	// Serialized fields.
 	[SerializeField]
    private UISprite[] 	m_target_sprites;
    // Private fields.
    private NamedValueObject m_prefab_value;

    // Validity check.
    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (string.IsNullOrEmpty(m_named_value))
        {
            UnityEngine.Debug.LogError("Invalid m_named_value!", this);
        }
        if (m_target_sprites == null || m_target_sprites.Length <= 0)
        {
            UnityEngine.Debug.LogError("Invalid m_target_sprites!", this);
        }
    }

    // On enable.
    void Awake()
    {
    }

    // On destroy.
    void OnDestroy()
    {
        // Only unsubscribe while still bound, because disconnect_trigger dereferences
        // m_prefab_value without a null check.
        if (m_prefab_value != null)
        {
            disconnect_trigger();
        }
    }

    // Main value interface.
    void on_value_changed_listener(NamedValueBase value_in)
    {
        set_object();
    }

    // Value disconnected.
    void on_value_disconnect_listener(NamedValueBase value_in)
    {
        disconnect_trigger();
    }

    // Disconnect function.
    void disconnect_trigger()
    {
        m_prefab_value.on_changed_event -= on_value_changed_listener;
        m_prefab_value.on_disconnect_event -= on_value_disconnect_listener;
        // Clearing the reference makes Update look the value up again on a later frame.
        m_prefab_value = null;
    }

    // Actuator.
    void set_object()
    {
        if (m_prefab_value != null)
        {
            if (m_prefab_value.Value != null)
            {
	            UIAtlas atlas = m_prefab_value.Value.GetComponent<UIAtlas>();
	            // If the object has no UIAtlas, the sprites keep their current atlas.
	            if (atlas == null)
	            {
	            	// Not an atlas.
	            	return;
	            }
	            for (int index = 0; index < m_target_sprites.Length; ++index)
	            {
	            	// Null entries in the sprite array are skipped.
	            	if (m_target_sprites[index] != null)
	            	{
	            		m_target_sprites[index].atlas = atlas;
	            	}
	            }
            }
        }
    }

    // Search for registry and get named value.
    void Update()
    {
        if (m_prefab_value != null)
        {
            return;
        }
        if (!cache_value_registry())
        {
        	return;
        }
        NamedValueBase named_value_base = m_value_registry.get_named_value(m_named_value);
        // A value of another type casts to null here, so the lookup repeats on every Update.
        m_prefab_value = named_value_base as NamedValueObject;
        if (m_prefab_value != null)
        {
        	// Listen for changes.
        	m_prefab_value.on_changed_event += on_value_changed_listener;
			m_prefab_value.on_disconnect_event += on_value_disconnect_listener;
        }

        // In all cases, call this to set the state once based on what happens in the registry.
        set_object();
    }
}
