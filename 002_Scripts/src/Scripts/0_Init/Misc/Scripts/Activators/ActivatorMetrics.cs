using UnityEngine;

/// <summary>
/// Posts the configured event through the Metrics Engine when activated.
/// </summary>
public class ActivatorMetrics : Activator
{
	public delegate void OnActivateMetricsDelegate(string event_name, string st1, string st2, string st3, string source, string type);
	public static event OnActivateMetricsDelegate on_activate_event;
	
	[SerializeField] private bool m_is_first_session_only = false; //Should we only post this event when it's the absolute first session played.
	[SerializeField] private bool m_is_one_time_event = false; // This event is only once per user profile
	[SerializeField] private string m_event_name = string.Empty; //The Metrics event name type we will post.
	[SerializeField] private string m_on_activate_subtype_1 = string.Empty; //The Metrics event subtype_1 we will post.
	[SerializeField] private string m_on_activate_subtype_2 = string.Empty; //The Metrics event subtype_2 we will post.
	[SerializeField] private string m_on_activate_subtype_3 = string.Empty; //The Metrics event subtype_3 we will post.
	[SerializeField] private string m_source = string.Empty; //The Metrics event source we will post.
	[SerializeField] private string m_type = string.Empty; //The Metrics event type we will post.
	[SerializeField] private string m_one_time_save_key = string.Empty; //Key used to determine whether or not we've already posted this event 1 time by the user

    protected override void validity_checks()
    {
		if(string.IsNullOrEmpty(m_event_name))
		{
			Debug.LogError("m_event_name is empty!", this);
		}

		if (m_is_one_time_event && string.IsNullOrEmpty(m_one_time_save_key))
		{
			Debug.LogError("'" + gameObject.name + "': '" + m_event_name + "' marked as a one time event, but m_one_time_save_key is empty!", this);
		}
    }
	
	protected override void activate()
	{
		if(m_is_first_session_only)
		{
			// num_sessions_played equals 1 only in the first session. Any other count skips
			// posting.
			if(SessionManager.num_sessions_played != 1)
			{
				// Don't post this event
				return;
			}
		}

		if (m_is_one_time_event)
		{
			// The key is read even when empty. validity_checks only logs that case in the editor.
			bool has_submitted_event_before = SaveSystem.get_bool(m_one_time_save_key, false);

			if (has_submitted_event_before)
			{
				// Don't post this event
				return;
			}
		}

		// With no subscriber, nothing is posted and the one-time key stays unset, so a later
		// activation can still post.
		if(on_activate_event != null)
		{
			on_activate_event(
				m_event_name,
				m_on_activate_subtype_1,
				m_on_activate_subtype_2,
				m_on_activate_subtype_3,
				m_source,
				m_type
			);

			if (m_is_one_time_event)
			{
				// Marked only after the handlers return. An exception thrown by a handler leaves
				// the key unset.
				SaveSystem.set_bool(m_one_time_save_key, true);
			}
		}
	}
}
