/*
 * Holds a Texture under a name; the internal setter goes through Value, so a change still notifies
 * listeners.
 */
using UnityEngine;

/// <summary>
/// A named Texture.
/// </summary>
public class NamedValueTexture : NamedValueReference<Texture>
{
	public NamedValueTexture(string name, Texture value = null) : base(name, value)
	{
	}

	internal void set_time_tracked_value_internal(Texture new_value)
	{
		Value = new_value;
	}
}
