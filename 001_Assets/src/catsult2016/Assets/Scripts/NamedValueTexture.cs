using UnityEngine;

/// <summary>
/// A named Texture.
/// </summary>
public class NamedValueTexture : NamedValueBase
{
	private Texture m_value;

	public NamedValueTexture(string name, Texture value = null) : base(name)
	{
		m_value = value;
	}

	public Texture Value
	{
		get { return m_value; }
		set
		{
			if (object.ReferenceEquals(m_value, value)) {
				return;
			}
			m_value = value;
			notify_changed();
		}
	}

	internal void set_time_tracked_value_internal(Texture new_value)
	{
		Value = new_value;
	}

	public override string data_as_string()
	{
		return m_value == null ? string.Empty : m_value.name;
	}
}
