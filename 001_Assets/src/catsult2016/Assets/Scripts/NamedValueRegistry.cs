using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds named values by name. Code that owns a value sets it (set_int, set_bool, ...) and keeps the returned object;
/// bindings look the value up by name and listen to its events. Setting a name again updates the value object
/// already held (its listeners are told of the change); a value of another type under that name is replaced,
/// and the old one is disconnected.
/// </summary>
public class NamedValueRegistry
{
	private static NamedValueRegistry s_root;

	private readonly Dictionary<string, NamedValueBase> m_values = new Dictionary<string, NamedValueBase>();

	/// <summary>
	/// The registry that the game and its bindings share.
	/// </summary>
	public static NamedValueRegistry Root
	{
		get
		{
			if (s_root == null) {
				s_root = new NamedValueRegistry();
			}
			return s_root;
		}
	}

	#region int
	public NamedValueInt set_int(string name, int value = 0)
	{
		return set_typed(name, value, (n, v) => new NamedValueInt(n, v));
	}

	public int get_int(string name)
	{
		return (int)(get_named_value(name) as NamedValue<int>);
	}

	public bool remove_int(string name)
	{
		return get_named_value(name) is NamedValue<int> && remove_named_value(name);
	}
	#endregion

	#region float
	public NamedValueFloat set_float(string name, float value = 0f)
	{
		return set_typed(name, value, (n, v) => new NamedValueFloat(n, v));
	}

	public float get_float(string name)
	{
		return (float)(get_named_value(name) as NamedValue<float>);
	}

	public bool remove_float(string name)
	{
		return get_named_value(name) is NamedValue<float> && remove_named_value(name);
	}
	#endregion

	#region bool
	public NamedValueBool set_bool(string name, bool value = false)
	{
		return set_typed(name, value, (n, v) => new NamedValueBool(n, v));
	}

	public bool get_bool(string name)
	{
		return (bool)(get_named_value(name) as NamedValue<bool>);
	}

	public bool remove_bool(string name)
	{
		return get_named_value(name) is NamedValue<bool> && remove_named_value(name);
	}
	#endregion

	#region string
	public NamedValueString set_string(string name, string value)
	{
		return set_typed(name, value, (n, v) => new NamedValueString(n, v));
	}

	/// <summary>
	/// The string held under name; string.Empty if there is none.
	/// </summary>
	public string get_string(string name)
	{
		NamedValue<string> named_value = get_named_value(name) as NamedValue<string>;
		return named_value != null ? named_value.Value : string.Empty;
	}

	public bool remove_string(string name)
	{
		return get_named_value(name) is NamedValue<string> && remove_named_value(name);
	}
	#endregion

	#region object
	public NamedValueObject set_object(string name, GameObject value = null)
	{
		NamedValueObject named_value = get_named_value(name) as NamedValueObject;
		if (named_value == null) {
			return (NamedValueObject)set_named_value(new NamedValueObject(name, value));
		}
		named_value.Value = value;
		return named_value;
	}

	public GameObject get_object(string name)
	{
		NamedValueObject named_value = get_named_value(name) as NamedValueObject;
		return named_value != null ? named_value.Value : null;
	}

	public bool remove_object(string name)
	{
		return get_named_value(name) is NamedValueObject && remove_named_value(name);
	}
	#endregion

	#region texture
	public NamedValueTexture set_texture(string name, Texture value)
	{
		NamedValueTexture named_value = get_named_value(name) as NamedValueTexture;
		if (named_value == null) {
			return (NamedValueTexture)set_named_value(new NamedValueTexture(name, value));
		}
		named_value.Value = value;
		return named_value;
	}

	public bool remove_texture(string name)
	{
		return get_named_value(name) is NamedValueTexture && remove_named_value(name);
	}
	#endregion

	#region any type
	/// <summary>
	/// Sets a NamedValue of any comparable type (e.g. ComparableColor), made on first use.
	/// </summary>
	public NamedValue<T> set_named_value<T>(string name, T value = default(T)) where T : IComparable
	{
		return set_typed(name, value, (n, v) => new NamedValue<T>(n, v));
	}

	/// <summary>
	/// Holds named_value under its own name, in place of what was there (which is disconnected). Returns named_value.
	/// </summary>
	public NamedValueBase set_named_value(NamedValueBase named_value)
	{
		if (named_value == null) {
			return null;
		}

		NamedValueBase previous = get_named_value(named_value.Name);
		m_values[named_value.Name] = named_value;
		if (previous != null && previous != named_value) {
			previous.disconnect();
		}
		return named_value;
	}

	/// <summary>
	/// The value held under name, or null.
	/// </summary>
	public NamedValueBase get_named_value(string name)
	{
		NamedValueBase named_value = null;
		if (name != null) {
			m_values.TryGetValue(name, out named_value);
		}
		return named_value;
	}

	/// <summary>
	/// The value held under name as text; string.Empty if there is none.
	/// </summary>
	public string get_named_value_data_as_string(string name)
	{
		NamedValueBase named_value = get_named_value(name);
		return named_value != null ? named_value.data_as_string() : string.Empty;
	}

	/// <summary>
	/// Removes the value held under name and disconnects it. False if there was none.
	/// </summary>
	public bool remove_named_value(string name)
	{
		NamedValueBase named_value = get_named_value(name);
		if (named_value == null) {
			return false;
		}
		m_values.Remove(name);
		named_value.disconnect();
		return true;
	}
	#endregion

	// Updates the value of the expected type held under name, or holds a new one in place of a value of another type.
	private TNamed set_typed<TNamed, T>(string name, T value, Func<string, T, TNamed> create) where TNamed : NamedValue<T> where T : IComparable
	{
		NamedValueBase previous = get_named_value(name);
		TNamed named_value = previous as TNamed;
		if (named_value != null) {
			named_value.Value = value;
			return named_value;
		}
		if (previous != null) {
			Debug.LogWarning("NamedValueRegistry: \"" + name + "\" was a " + previous.GetType().Name + ", now a " + typeof(TNamed).Name);
		}
		return (TNamed)set_named_value(create(name, value));
	}
}
