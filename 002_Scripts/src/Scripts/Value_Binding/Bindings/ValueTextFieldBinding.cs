/*
 * Shows one named value from the registry as a UILabel's text, wrapped in the prefix and postfix.
 * Update runs each frame until cache_value_registry succeeds and the registry's value for
 * m_named_value is a string, int or float value. It then subscribes to that value's change and
 * disconnect events and writes the text once. After that, change events rebuild the text through
 * set_text. A disconnect drops the reference so Update looks the name up again, and OnDestroy
 * removes whichever subscription is still held.
 */
using System;
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ValueTextFieldBinding : ValueBindingBase
{
	[SerializeField] string m_prefix;
	[SerializeField] string m_postfix;
	/// <summary>
	/// Composite format string given to String.Format with the number as argument 0; "{0:N0}" turns
	/// 12345 into "12,345" under a culture that groups with commas. When it is empty, plain
	/// ToString is used instead.
	/// </summary>
	[SerializeField] string m_number_formatting_options = string.Empty;

	UILabel m_cached_ui_label;
	/// <summary>
	/// At most one of these three fields is non-null at a time, because Update only looks a value
	/// up while all three are null and keeps just the first cast that matches.
	/// </summary>
	NamedValueInt m_int_value;
	NamedValueFloat m_float_value;
	NamedValueString m_string_value;

	/// <summary>
	/// Calls to this method are compiled in only when UNITY_EDITOR is defined.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (string.IsNullOrEmpty(m_named_value))
		{
			UnityEngine.Debug.LogError("Invalid m_named_value!", this);
		}
	}

	void Awake()
	{
		m_cached_ui_label = GetComponent<UILabel>();

		// Tries the lookup at once, so the label can show the value before the first frame's
		// Update if the registry is already available.
		Update();
	}
	void OnDestroy() 
	{
		// Each reference still held here carries both subscriptions; references cleared by a
		// disconnect listener were already unsubscribed there.
		if (m_int_value != null)
		{
			m_int_value.on_changed_event -= on_value_changed_listener;
			m_int_value.on_disconnect_event -= on_int_value_disconnect_listener;
		}
		if (m_float_value != null)
		{
			m_float_value.on_changed_event -= on_value_changed_listener;
			m_float_value.on_disconnect_event -= on_float_value_disconnect_listener;
		}
		if (m_string_value != null)
		{
			m_string_value.on_changed_event -= on_value_changed_listener;
			m_string_value.on_disconnect_event -= on_string_value_disconnect_listener;
		}
	}

	void on_value_changed_listener(NamedValueBase value_in)
	{
		set_text();
	}
	/// <summary>
	/// Unsubscribes from the value passed in and clears the field, so the next Update finds all
	/// three fields null and looks the name up again.
	/// </summary>
	void on_int_value_disconnect_listener(NamedValueBase value_in)
	{
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_int_value_disconnect_listener;
		m_int_value = null;
	}
	void on_float_value_disconnect_listener(NamedValueBase value_in)
	{
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_float_value_disconnect_listener;
		m_float_value = null;
	}
	void on_string_value_disconnect_listener(NamedValueBase value_in)
	{
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_string_value_disconnect_listener;
		m_string_value = null;
	}

	void set_text()
	{
		string text = string.Empty;

		if (!string.IsNullOrEmpty(m_prefix))
		{
			text += m_prefix;
		}

		if (m_int_value != null)
		{
			if (String.IsNullOrEmpty(m_number_formatting_options))
			{
				text += m_int_value.Value.ToString();
			}
			else
			{
				// Only one argument is passed, so a placeholder index above {0} makes
				// String.Format throw a FormatException.
				text += String.Format(m_number_formatting_options, m_int_value.Value);
			}
		}
		if (m_float_value != null)
		{
			if (String.IsNullOrEmpty(m_number_formatting_options))
			{
				text += m_float_value.Value.ToString();
			}
			else
			{
				text += String.Format(m_number_formatting_options, m_float_value.Value);
			}
		}
		if (m_string_value != null)
		{
			// String values are appended as they are; m_number_formatting_options does not apply
			// to them.
			text += m_string_value.Value;
		}

		if (!string.IsNullOrEmpty(m_postfix))
		{
			text += m_postfix;
		}

		// Turns literal backslash-n pairs, from the prefix, postfix or the value, into real line
		// breaks.
		text = text.Replace("\\n", Environment.NewLine);

		m_cached_ui_label.text = text;
	}

	void Update()
	{
		// Once bound, the lookup is skipped; from then on the text changes only through change
		// events.
		if (m_int_value != null || m_string_value != null || m_float_value != null)
		{
			return;
		}

		if (!cache_value_registry())
		{
			return;
		}

		NamedValueBase value = m_value_registry.get_named_value(m_named_value);

		// String is tried first, then int, then float. A value of none of these types, or a
		// missing one, leaves all three null, and the lookup is retried next frame.
		m_string_value = value as NamedValueString;

		if (m_string_value != null)
		{
			m_string_value.on_changed_event += on_value_changed_listener;
			m_string_value.on_disconnect_event += on_string_value_disconnect_listener;
		}
		else
		{
			m_int_value = value as NamedValueInt;
			if (m_int_value != null)
			{
				m_int_value.on_changed_event += on_value_changed_listener;
				m_int_value.on_disconnect_event += on_int_value_disconnect_listener;
			}
			else
			{
				m_float_value = value as NamedValueFloat;

				if (m_float_value != null)
				{
					m_float_value.on_changed_event += on_value_changed_listener;
					m_float_value.on_disconnect_event += on_float_value_disconnect_listener;
				}
			}
		}

		if (m_int_value != null || m_string_value != null || m_float_value != null)
		{
			set_text();
		}
	}
}
