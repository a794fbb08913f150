/*
 * Feeds a registry value to a float-taking hook. Until a value is bound, Update looks up
 * m_named_value in the override or root registry on each frame, keeps the result if it is a bool,
 * int or float value, and subscribes to its change and disconnect events. Each change, and each
 * OnEnable, converts the current value to a float and passes it through set_value to the virtual
 * trigger_binding, which does nothing here, so any effect comes from subclasses that override it.
 * A disconnect drops all references, so Update starts searching again.
 */
using UnityEngine;					// For MonoBehavior.
using System;						// For Enum.
using System.Collections;			// For IEnumerator.
using System.Collections.Generic;	// For Dictionary<,>.
using System.Diagnostics;			// For Conditional.
using System.Text;					// For StringBuilder.
using System.Linq;					// For .Cast<>().

public class ValueFloatBinding : ValueBindingBase 
{
    // Value that triggers the binding.
    private NamedValueBool m_trigger_value_bool = null;
    private NamedValueInt m_trigger_value_int = null;
    /// <summary>
    /// Update fills these by casting the same registry entry; when the entry matches none of the
    /// three types, all stay null and Update retries on the next frame.
    /// </summary>
    private NamedValueFloat m_trigger_value_float = null;

    // Validity check.
    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (string.IsNullOrEmpty(m_named_value))
        {
            UnityEngine.Debug.LogWarning("Invalid m_named_value!", this);
        }
    }

    // On enable.
    public virtual void Awake()
    {
        // Tries to bind during Awake instead of waiting for the first Update, so subclasses can
        // receive a value right away.
        Update();
    }

    // On disable.
    void OnDisable()
    {
    }

    // Reset binding on enable.
    void OnEnable()
    {
        // Runs even before any value is bound; in that case calc_parameter_state returns 0f and
        // set_value passes it on, so trigger_binding receives 0.
        set_value(calc_parameter_state());
    }

    // On destroy.
    void OnDestroy()
    {
        // Removes the handlers so that later changes or disconnects no longer reach this destroyed
        // component.
        disconnect_trigger();
    }

    // Main value interface.
    void on_value_changed_listener_bool(NamedValueBase value_in)
    {
        // The three change listeners are identical; each recomputes from whichever typed reference
        // is set, regardless of which event fired.
        if (value_in != null)
        {
            set_value(calc_parameter_state());
        }
    }

    // Value disconnected.
    void on_value_disconnect_listener_bool(NamedValueBase value_in)
    {
        // Clearing every reference, not just the bool one, makes the next Update search the
        // registry again.
        disconnect_trigger();
    }

    // Main value interface.
    void on_value_changed_listener_int(NamedValueBase value_in)
    {
        if (value_in != null)
        {
            set_value(calc_parameter_state());
        }
    }

    // Value disconnected.
    void on_value_disconnect_listener_int(NamedValueBase value_in)
    {
        disconnect_trigger();
    }

    // Main value interface.
    void on_value_changed_listener_float(NamedValueBase value_in)
    {
        if (value_in != null)
        {
            set_value(calc_parameter_state());
        }
    }

    // Value disconnected.
    void on_value_disconnect_listener_float(NamedValueBase value_in)
    {
        disconnect_trigger();
    }

    // Disconnect function.
    void disconnect_trigger()
    {
        // Each typed reference unsubscribes its own pair of handlers and is then nulled, so
        // calling this again or with nothing bound does nothing.
        if (m_trigger_value_bool != null)
        {
            m_trigger_value_bool.on_changed_event -= on_value_changed_listener_bool;
            m_trigger_value_bool.on_disconnect_event -= on_value_disconnect_listener_bool;
            m_trigger_value_bool = null;
        }
        if (m_trigger_value_int != null)
        {
            m_trigger_value_int.on_changed_event -= on_value_changed_listener_int;
            m_trigger_value_int.on_disconnect_event -= on_value_disconnect_listener_int;
            m_trigger_value_int = null;
        }
        if (m_trigger_value_float != null)
        {
            m_trigger_value_float.on_changed_event -= on_value_changed_listener_float;
            m_trigger_value_float.on_disconnect_event -= on_value_disconnect_listener_float;
            m_trigger_value_float = null;
        }
    }

    // Set value delegate
    void set_value(float float_value)
    {
        set_value(gameObject, float_value);
    }

    // C# version of the delegate.
    void set_value(GameObject game_object, float float_value)
    {
        // No check for a bound value happens here, unlike in ValueBoolBinding, so callers can pass
        // a default of 0.
        trigger_binding(game_object, float_value);
    }

    // Trigger virtual function.
    protected virtual void trigger_binding(GameObject game_object, float float_value) 
    {
	}

    // Methods for different value types
    public float calc_parameter_state()
	{
        // Precedence is bool, then float, then int, and the result is 0 when none is bound. For
        // example, true gives 1f, false gives 0f and an int of 3 gives 3f.
        float value_state = 0f;
		if (m_trigger_value_bool != null)
		{
			value_state = m_trigger_value_bool.Value ? 1f : 0f;
		}
        else if (m_trigger_value_float != null)
        {
            value_state = m_trigger_value_float.Value;
        }
        else if (m_trigger_value_int != null)
        {
           // Ints above 16777216 in magnitude may lose precision in this conversion to float.
           value_state = (float)m_trigger_value_int.Value;
        }
		return value_state;
	}

    // Search for registry and get named value.
    void Update()
    {
        // Has been cached already.
        if (m_trigger_value_bool != null || m_trigger_value_int != null || m_trigger_value_float != null)
        {
            return;
        }
        // Fails while neither an override registry nor NamedValueRegistry.Root exists, so binding
        // waits for a later frame.
        if (!cache_value_registry())
        {
        	return;
        }
        if (m_trigger_value_bool == null && m_trigger_value_int == null && m_trigger_value_float == null)
	    {
	        // A null result, or one of another type, leaves all three casts null, so nothing is
	        // subscribed and the lookup repeats on the next frame.
	        NamedValueBase value_base = m_value_registry.get_named_value(m_named_value);
	        m_trigger_value_bool = value_base as NamedValueBool;
			m_trigger_value_int = value_base as NamedValueInt;
			m_trigger_value_float = value_base as NamedValueFloat;
	        // Handlers are attached and an initial value is pushed only when the registry returned
	        // an entry.
	        if (value_base != null)
	        {
            	if (m_trigger_value_bool != null)
            	{
		            m_trigger_value_bool.on_changed_event += on_value_changed_listener_bool;
		            m_trigger_value_bool.on_disconnect_event += on_value_disconnect_listener_bool;
				}

				if (m_trigger_value_int != null)
				{
		            m_trigger_value_int.on_changed_event += on_value_changed_listener_int;
		            m_trigger_value_int.on_disconnect_event += on_value_disconnect_listener_int;
				}

				if (m_trigger_value_float != null)
				{
		            m_trigger_value_float.on_changed_event += on_value_changed_listener_float;
		            m_trigger_value_float.on_disconnect_event += on_value_disconnect_listener_float;
				}

	            // In all cases, call this to set the state once based on what happens in the registry.
	            set_value(calc_parameter_state());
	        }
        }
    }
}
