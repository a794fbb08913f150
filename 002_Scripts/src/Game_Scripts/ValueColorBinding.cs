using UnityEngine;					// For MonoBehavior.
using System.Collections;			// For IEnumerator.
using System.Collections.Generic;	// For Dictionary<,>.
using System.Diagnostics;			// For Debug.
using System.Linq;					// For .Cast<>().
using System.Text;					// For StringBuilder.
using System;

/// <summary>
/// set_color writes to the widget cached in Awake, so a UIWidget must be on this object.
/// </summary>
[RequireComponent(typeof(UIWidget))]
public class ValueColorBinding : ValueBindingBase 
{
    // Type local components.
    private UIWidget m_cached_ui_widget;
    // Private fields.
    private NamedValue<ComparableColor> m_color_value;

    // Validity check.
    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (string.IsNullOrEmpty(m_named_value))
        {
            UnityEngine.Debug.LogError("Invalid m_named_value!", this);
        }
    }

    // On enable.
    void Awake()
    {
        m_cached_ui_widget = GetComponent<UIWidget>();
    }

    // On destroy.
    void OnDestroy()
    {
        if (m_color_value != null)
        {
            m_color_value.on_changed_event -= on_color_value_changed_listener;
            m_color_value.on_disconnect_event -= on_color_value_disconnect_listener;
        }
    }

    // Main value interface.
    void on_color_value_changed_listener(NamedValueBase value_in)
    {
        set_color();
    }

    // Value disconnected.
    void on_color_value_disconnect_listener(NamedValueBase value_in)
    {
        // Unsubscribes from the sender and clears the field, so Update looks the value up again.
        // Only NamedValue<ComparableColor> instances are ever subscribed here.
        NamedValue<ComparableColor> color_value_in = (NamedValue<ComparableColor>)value_in;
        color_value_in.on_changed_event -= on_color_value_changed_listener;
        color_value_in.on_disconnect_event -= on_color_value_disconnect_listener;
        m_color_value = null;
    }

    // Actuator.
    void set_color()
    {
    	// White is used when nothing is bound or the bound value holds null.
    	Color new_value = Color.white;
        if (m_color_value != null)
        {
            if (m_color_value.Value != null)
            {
                new_value = m_color_value.Value.Color;
            }
        }
        m_cached_ui_widget.color = new_value;
    }

    // Search for registry and get named value.
    void Update()
    {
        if (m_color_value != null)
        {
            return;
        }
        if (!cache_value_registry())
        {
        	return;
        }
        NamedValueBase named_value_base = m_value_registry.get_named_value(m_named_value);
        m_color_value = named_value_base as NamedValue<ComparableColor>;
        if (m_color_value != null)
        {
        	// Listen for changes.
        	m_color_value.on_changed_event += on_color_value_changed_listener;
			m_color_value.on_disconnect_event += on_color_value_disconnect_listener;
        }

        // Set the state once a correct value is found in the registry.
    	if (m_color_value != null)
    	{
        	set_color();
        }
    }
}
