/*
 * Holds a comparable value under a name and raises on_changed_event only when the new value
 * differs by the default equality comparer. The subclasses fix the type to int, float, bool or
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A named value of a comparable type. Setting Value to something different raises on_changed_event.
/// </summary>
public class NamedValue<T> : NamedValueBase where T : IComparable
{
	private T m_value;

	public NamedValue(string name, T value = default(T)) : base(name)
	{
		m_value = value;
	}

	public T Value
	{
		get { return m_value; }
		set
		{
			// For strings this is a value comparison, so setting the same text again raises
			// nothing; for ComparableColor it goes through its Equals override.
			if (EqualityComparer<T>.Default.Equals(m_value, value)) {
				return;
			}
			m_value = value;
			notify_changed();
		}
	}

	public override string data_as_string()
	{
		// Uses the invariant culture, so 1.5f becomes "1.5"; a null string becomes empty text.
		return m_value == null ? string.Empty : Convert.ToString(m_value, CultureInfo.InvariantCulture);
	}

	public static explicit operator T(NamedValue<T> named_value)
	{
		// A null named value casts to default(T), so a missing int reads as 0.
		return named_value == null ? default(T) : named_value.m_value;
	}
}

public class NamedValueInt : NamedValue<int>
{
	public NamedValueInt(string name, int value = 0) : base(name, value)
	{
	}
}

public class NamedValueFloat : NamedValue<float>
{
	public NamedValueFloat(string name, float value = 0f) : base(name, value)
	{
	}
}

public class NamedValueBool : NamedValue<bool>
{
	public NamedValueBool(string name, bool value = false) : base(name, value)
	{
	}
}

public class NamedValueString : NamedValue<string>
{
	public NamedValueString(string name, string value = null) : base(name, value)
	{
	}
}
