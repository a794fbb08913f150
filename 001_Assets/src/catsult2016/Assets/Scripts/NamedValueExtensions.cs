using System;
using UnityEngine;

/// <summary>
/// Null-safe access to named values: a value not yet made (null) is read as the default and ignores sets.
/// </summary>
public static class NamedValueExtensions
{
	public static void set_value<T>(this NamedValue<T> source, T new_value) where T : IComparable
	{
		if (source != null) {
			source.Value = new_value;
		}
	}

	public static T get_value<T>(this NamedValue<T> source) where T : IComparable
	{
		return source != null ? source.Value : default(T);
	}

	public static void set_value(this NamedValueObject source, GameObject new_value)
	{
		if (source != null) {
			source.Value = new_value;
		}
	}
}
