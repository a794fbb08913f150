using UnityEngine;					// For MonoBehavior.
using System.Collections;			// For IEnumerator.
using System.Collections.Generic;	// For Dictionary<,>.
using System.Diagnostics;			// For Debug.
using System.Linq;					// For .Cast<>().
using System.Text;					// For StringBuilder.
using System;

/// <summary>
/// Value bool binding.
/// </summary>
public class ValueBoolBinding : ValueBindingBase 
{
	// Bool check type.
	public enum BoolCheckType
	{
		Bool,
		Number,
		String
	}


	public enum NumberReferenceCheckType
	{
		EqualToReference,
		LessThanReference,
		GreaterThanReference,
		WithinRange
	}


	public enum StringReferenceCheckType
	{
		IsNotEmpty,
		EqualToReference,
		ContainsReference,
		ContainedByReference
	}

	/// <summary>
	/// The type of bool check to do. Defaults to the bool check type, which checks for the bool value.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private BoolCheckType m_type = BoolCheckType.Bool;
	/// <summary>
	/// If true, invert the state.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected bool m_invert = false;
	/// <summary>
	/// The type of reference check to perform; specific to number check type.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected NumberReferenceCheckType m_reference_check_type;
	/// <summary>
	/// The reference value, to be used for number check types.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected float m_reference_value;
	/// <summary>
	/// The inclusive range min reference value.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected float m_range_reference_value_min;
	/// <summary>
	/// The inclusive range max reference value.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected float m_range_reference_value_max;
	// Parameter type to check against. Must be a matching type.
	[HideInInspector]
	[SerializeField]
	private string m_number_parameter_type = string.Empty;
	/// <summary>
	/// Whether to check in-range with inclusive boundaries.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected bool m_range_inclusive = true;
	/// <summary>
	/// The string reference check type. Defaults to EqualToReference, as that is the only relevant string check.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected StringReferenceCheckType m_string_reference_check_type = StringReferenceCheckType.EqualToReference;
	/// <summary>
	/// The string reference value used to check against the current string in the value.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	protected string m_string_reference_value = string.Empty;
	// Value that triggers the binding.
 	private NamedValueBase m_trigger_value = null;
 	// Class casted parameters.
 	private NamedValueBool m_trigger_value_bool = null;
 	private NamedValueInt m_trigger_value_int = null;
 	private NamedValueFloat m_trigger_value_float = null;
 	private NamedValueString m_trigger_value_string = null;

    // Validity check.
    [Conditional("UNITY_EDITOR")]
    void validity_checks()
    {
        if (string.IsNullOrEmpty(m_named_value))
        {
            UnityEngine.Debug.LogError("ValueBoolBinding: validity_checks: Invalid m_named_value!", this);
        }
    }

    // On enable.
    public virtual void Awake()
    {
        Update();
    }

    // Reset binding on enable.
    void OnEnable()
    {
        set_value(calc_parameter_state());
    }

    // On destroy.
    void OnDestroy()
    {
        disconnect_trigger();
    }

    // Main value interface.
    void on_value_changed_listener(NamedValueBase value_in)
    {
        if (value_in != null)
        {
            set_value(calc_parameter_state());
        }
    }

    // Value disconnected.
    void on_value_disconnect_listener(NamedValueBase value_in)
    {
        disconnect_trigger();
    }

    // Disconnect function.
    void disconnect_trigger()
    {
        if (m_trigger_value != null)
        {
            m_trigger_value.on_changed_event -= on_value_changed_listener;
            m_trigger_value.on_disconnect_event -= on_value_disconnect_listener;
        }
        m_trigger_value = null;
        m_trigger_value_bool = null;
        m_trigger_value_int = null;
        m_trigger_value_float = null;
        m_trigger_value_string = null;
    }

    // Set value delegate
    void set_value(bool bool_value)
    {
        set_value(gameObject, bool_value);
    }

    // C# version of the delegate.
    void set_value(GameObject game_object, bool bool_value)
    {
    	// Validity check (is called before being configured in Awake).
        if (m_trigger_value == null)
        {
            return;
        }

        trigger_binding (game_object, bool_value);
    }

    // Trigger virtual function.
    protected virtual void trigger_binding(GameObject game_object, bool bool_value) 
    {
	}

	// Methods for different value types
	public bool calc_parameter_state()
	{
		bool value_state = false;
		if (m_trigger_value_bool != null)
		{
			value_state = m_trigger_value_bool.Value;
		}
		else if (m_trigger_value_string != null)
		{
			switch (m_string_reference_check_type)
			{
			case StringReferenceCheckType.IsNotEmpty:			value_state = !(string.IsNullOrEmpty(m_trigger_value_string.Value));	break;	
			case StringReferenceCheckType.EqualToReference:		value_state = m_trigger_value_string.Value == m_string_reference_value;	break;
			case StringReferenceCheckType.ContainsReference:	value_state = m_trigger_value_string.Value.Contains(m_string_reference_value);	break;
			case StringReferenceCheckType.ContainedByReference:	value_state = m_string_reference_value.Contains(m_trigger_value_string.Value);	break;
			}
		}
		else
		{
			// Number type value.
			bool exists = false;
	        float value = 0f;
	        if (m_trigger_value_float != null)
	        {
	            value = m_trigger_value_float.Value;
	            exists = true;
	        }
	        else if (m_trigger_value_int != null)
	        {
	            value = (float)m_trigger_value_int.Value;
	            exists = true;
	        }

	        if (exists)
	        {
				switch(m_reference_check_type)
				{
				case NumberReferenceCheckType.EqualToReference:		value_state = value == m_reference_value;	break;
				case NumberReferenceCheckType.LessThanReference:	value_state = value < m_reference_value;	break;
				case NumberReferenceCheckType.GreaterThanReference:	value_state = value > m_reference_value;	break;
				case NumberReferenceCheckType.WithinRange:
					if (m_range_inclusive)
					{
						value_state = MathHelper.within_inclusive(value, m_range_reference_value_min, m_range_reference_value_max);
					}
					else
					{
						value_state = MathHelper.within(value, m_range_reference_value_min, m_range_reference_value_max);
					}
					break;
				}
	        }
	        else
	        {
	        	// No number type parameters registered, and its not a bool.
	        	return false;
	        }
        }

		if (m_invert)
		{
			value_state = !value_state;
		}
		return value_state;
	}

    // Search for registry and get named value.
    void Update()
    {
        // Has been cached already.
        if (m_trigger_value != null)
        {
            return;
        }
        // No value registry yet.
        if (!cache_value_registry())
        {
            return;
        }
        NamedValueBase value_base = m_value_registry.get_named_value(m_named_value);
        if (value_base == null)
        {
        	return;
        }
        m_trigger_value_bool = value_base as NamedValueBool;
        m_trigger_value_int = value_base as NamedValueInt;
        m_trigger_value_float = value_base as NamedValueFloat;
        m_trigger_value_string = value_base as NamedValueString;
        if (m_trigger_value_bool == null && m_trigger_value_int == null && m_trigger_value_float == null && m_trigger_value_string == null)
        {
        	return;
        }
        m_trigger_value = value_base;
        // Listen for changes.
        m_trigger_value.on_changed_event += on_value_changed_listener;
        // Listener will handle deregistering as soon as the value resets.
        m_trigger_value.on_disconnect_event += on_value_disconnect_listener;
        // In all cases, call this to set the state once based on what happens in the registry.
        set_value(calc_parameter_state());
    }
}
