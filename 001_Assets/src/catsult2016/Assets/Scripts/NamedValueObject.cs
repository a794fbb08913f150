using UnityEngine;

/// <summary>
/// A named GameObject (usually a prefab that bindings instantiate or read components from).
/// </summary>
public class NamedValueObject : NamedValueBase
{
	private GameObject m_value;

	public NamedValueObject(string name, GameObject value = null) : base(name)
	{
		m_value = value;
	}

	public GameObject Value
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

	public override string data_as_string()
	{
		return m_value == null ? string.Empty : m_value.name;
	}
}
