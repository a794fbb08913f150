using System;

/// <summary>
/// A value held under a name in a NamedValueRegistry. Bindings listen to on_changed_event to follow the value,
/// and to on_disconnect_event to learn that the registry dropped it (removed or replaced under the same name).
/// </summary>
public abstract class NamedValueBase
{
	public event Action<NamedValueBase> on_changed_event;
	public event Action<NamedValueBase> on_disconnect_event;

	private readonly string m_name;

	protected NamedValueBase(string name)
	{
		m_name = name;
	}

	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// The value as text (metrics parameters and logs).
	/// </summary>
	public abstract string data_as_string();

	protected void notify_changed()
	{
		Action<NamedValueBase> handler = on_changed_event;
		if (handler != null) {
			handler(this);
		}
	}

	/// <summary>
	/// Called by the registry when it lets go of this value: listeners are told once, then forgotten.
	/// </summary>
	internal void disconnect()
	{
		Action<NamedValueBase> handler = on_disconnect_event;
		if (handler != null) {
			handler(this);
		}
		on_changed_event = null;
		on_disconnect_event = null;
	}
}
