/*
 * Base class for bindings driven by a named string value; subclasses override trigger_binding.
 * Update polls the registry until the name is found, subscribes to its change and disconnect
 * events, and pushes the current string. OnEnable and every change push calc_parameter_state,
 * which yields an empty string while unbound. A disconnect unsubscribes and clears the reference,
 * so Update looks the name up again.
 */
using UnityEngine;

public class ValueStringBinding : ValueBindingBase
{
	private NamedValueString m_trigger_value_string;

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (string.IsNullOrEmpty(m_named_value))
		{
			Debug.LogWarning("Invalid m_named_value!", this);
		}
	}

	public virtual void Awake()
	{
	}

	void OnDisable()
	{
	}

	void OnEnable()
	{
		// Before the value is bound, this pushes an empty string, so subclasses must accept an
		// empty string on enable.
		set_value(calc_parameter_state());
	}

	void OnDestroy()
	{
		disconnect_trigger();
	}

	private void on_value_changed_listener_string(NamedValueBase value_in)
	{
		if (value_in != null)
		{
			set_value(calc_parameter_state());
		}
	}

	private void on_value_disconnect_listener_string(NamedValueBase value_in)
	{
		disconnect_trigger();
	}

	private void disconnect_trigger()
	{
		if (m_trigger_value_string != null)
		{
			m_trigger_value_string.on_changed_event -= on_value_changed_listener_string;
			m_trigger_value_string.on_disconnect_event -= on_value_disconnect_listener_string;

			// Clearing the reference lets Update bind again on a later frame.
			m_trigger_value_string = null;
		}
	}

	private void set_value(string string_value)
	{
		set_value(gameObject, string_value);
	}

	private void set_value(GameObject game_object, string string_value)
	{
		trigger_binding(game_object, string_value);
	}

	protected virtual void trigger_binding(GameObject game_object, string string_value)
	{
		//Override Me
	}

	public string calc_parameter_state()
	{
		string ret = string.Empty;

		if (m_trigger_value_string != null)
		{
			ret = m_trigger_value_string.Value;
		}
		return ret;
	}

	protected void Update()
	{
		if (m_trigger_value_string != null)
		{
			return;
		}

		if (!cache_value_registry())
		{
			return;
		}

		if (m_trigger_value_string == null)
		{
			NamedValueBase nvb = m_value_registry.get_named_value(m_named_value);
			NamedValueString nvs = nvb as NamedValueString;
			// If the name exists but holds a non-string value, nothing is stored, yet an empty
			// string is still pushed, and this repeats every frame.
			if (nvb != null)
			{
				if (nvs != null)
				{
					m_trigger_value_string = nvs;

					m_trigger_value_string.on_changed_event += on_value_changed_listener_string;
					m_trigger_value_string.on_disconnect_event += on_value_disconnect_listener_string;
				}

				set_value(calc_parameter_state());
			}
		}
	}
}
