using UnityEngine;

/// <summary>
/// A named Unity object. Setting Value to another object raises on_changed_event.
/// </summary>
public class NamedValueReference<T> : NamedValueBase where T : Object
{
	private T m_value;

	public NamedValueReference(string name, T value) : base(name)
	{
		m_value = value;
	}

	public T Value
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

/// <summary>
/// A named GameObject (usually a prefab that bindings instantiate or read components from).
/// </summary>
public class NamedValueObject : NamedValueReference<GameObject>
{
	public NamedValueObject(string name, GameObject value = null) : base(name, value)
	{
	}
}
