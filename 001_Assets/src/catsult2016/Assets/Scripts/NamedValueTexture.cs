using UnityEngine;

/// <summary>
/// A named Texture. TimeChanged is the game time of the last set made through set_time_tracked_value.
/// </summary>
public class NamedValueTexture : NamedValueBase
{
	private Texture m_value;
	private float m_time_changed;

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

	public float TimeChanged
	{
		get { return m_time_changed; }
	}

	internal void set_time_tracked_value_internal(Texture new_value)
	{
		m_time_changed = Time.time;
		Value = new_value;
	}

	public override string data_as_string()
	{
		return m_value == null ? string.Empty : m_value.name;
	}
}
