/*
 * Fills a UILabel by passing several registry values, in the order of m_named_values, as the
 * arguments of one composite format string. Update retries each frame until every name resolves.
 * It clears old subscriptions, looks up each name and stops at the first missing one, so the text
 * is set only once the full set is bound. Change events rebuild the text. A disconnect removes
 * that value from m_values, and the count mismatch triggers a full rebind on the next Update.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ValueTextFieldMultiBinding : ValueBindingBase
{
	/// <summary>
	/// Placeholders {0}, {1}, ... index the converted values; with an int 5 and a string "gold",
	/// "{0} {1}" gives "5 gold".
	/// </summary>
	[SerializeField] string m_format_string;
	[SerializeField] string[] m_named_values;

	List<NamedValueBase> m_values = new List<NamedValueBase>();
	UILabel m_cached_ui_label;
	
	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (string.IsNullOrEmpty(m_format_string))
		{
			UnityEngine.Debug.LogError("ValueTextFieldMultiBinding: validity_checks: Invalid m_format_string!", this);
		}

		if (m_named_values.is_null_or_empty())
		{
			UnityEngine.Debug.LogError("ValueTextFieldMultiBinding: validity_checks: Invalid m_named_values!", this);
		}
	}

	void Awake()
	{
		m_cached_ui_label = GetComponent<UILabel>();

		Update();
	}
	
	void OnDestroy() 
	{
		clear_values();
	}

	void on_value_changed_listener(NamedValueBase value_in)
	{
		set_text();
	}
	/// <summary>
	/// After the removal m_values.Count no longer equals m_named_values.Length, so the next Update
	/// rebinds every name.
	/// </summary>
	void on_value_disconnect_listener(NamedValueBase value_in)
	{
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_value_disconnect_listener;
		
		m_values.Remove(value_in);
	}

	/// <summary>
	/// Unsubscribes every held value before emptying the list, so no listener outlives the list
	/// entry.
	/// </summary>
	void clear_values()
	{
		for (int index = 0; index < m_values.Count; ++index)
		{
			if (m_values[index] != null)
			{
				m_values[index].on_changed_event -= on_value_changed_listener;
				m_values[index].on_disconnect_event -= on_value_disconnect_listener;
			}
		}

		m_values.Clear();
	}

	void set_text()
	{
		if (string.IsNullOrEmpty(m_format_string))
		{
			UnityEngine.Debug.LogError("ValueTextFieldMultiBinding: set_text: no valid format string supplied.");
			return;
		}

		List<string> text_values = new List<string>();
		
		// Ints and floats use plain ToString. A value of another type adds nothing, which moves
		// later values down one placeholder.
		for (int i = 0; i < m_values.Count; ++i)
		{
			NamedValueBase named_value = m_values[i];
			if (named_value == null)
			{
				continue;
			}

			NamedValueInt int_value = named_value as NamedValueInt;
			if (int_value != null)
			{
				text_values.Add(int_value.Value.ToString());
			}

			NamedValueFloat float_value = named_value as NamedValueFloat;
			if (float_value != null)
			{
				text_values.Add(float_value.Value.ToString());
			}

			NamedValueString string_value = named_value as NamedValueString;
			if (string_value != null)
			{
				text_values.Add(string_value.Value);
			}
		}

		string new_text = String.Empty;
		
		if (!String.IsNullOrEmpty(m_format_string))
		{
			// Malformed braces, or a placeholder index at or beyond the number of converted
			// values, make String.Format throw. The error is logged and the label is set to empty
			// text.
			try
			{
				new_text = String.Format(m_format_string, text_values.ToArray());
			}
			catch (Exception)
			{
				UnityEngine.Debug.LogError("ValueTextFieldMultiBinding: set_text: exception formatting string with format: " + 
				                           m_format_string + " and " + text_values.Count + " values.");
			}
		}
		
		// Turns literal backslash-n pairs into real line breaks.
		new_text = new_text.Replace("\\n", Environment.NewLine);

		m_cached_ui_label.text = new_text;
	}

	void Update()
	{
		// Returns when fully bound. With an empty m_named_values this also returns at once, so
		// set_text never runs; the array must be assigned, since it is read here.
		if (m_values.Count == m_named_values.Length)
		{
			return;
		}
		
		if (!cache_value_registry())
		{
			return;
		}
		
		// Clearing first ensures no value ends up subscribed twice when a partial set is bound
		// again.
		clear_values();

		// if get any nulls - restart the update loop
		for (int index = 0; index < m_named_values.Length; ++index)
		{
			NamedValueBase named_value = m_value_registry.get_named_value(m_named_values[index]);

			if (named_value == null)
			{
				// Drops every partial subscription on a missing name, so the whole set is retried
				// next frame rather than bound out of order.
				clear_values();
				break;
			}

			named_value.on_changed_event += on_value_changed_listener;
			named_value.on_disconnect_event += on_value_disconnect_listener;
			m_values.Add(named_value);
		}

		if (m_values.Count == m_named_values.Length)
		{
			set_text();
		}
	}
}
