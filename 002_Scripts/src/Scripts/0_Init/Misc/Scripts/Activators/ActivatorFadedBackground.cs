using UnityEngine;

public class ActivatorFadedBackground : Activator
{
	[SerializeField] private FadedBackgroundType m_faded_background_type = default(FadedBackgroundType);
	[SerializeField] private bool m_instant_enable = true;
	
	private string m_current_request_id;

    protected override void validity_checks()
    {

    }

	protected override void activate()
	{
		if(!string.IsNullOrEmpty(m_current_request_id))
		{
			// The faded background is active already, don't allow any additional requests
			return;
		}
		
		// Faded backgorund is not active, so create a new request id using the game object name
		m_current_request_id = gameObject.name;
		// Objects with the same name produce the same request id.
		UIManager.Instance.enable_faded_background(m_current_request_id, m_faded_background_type, m_instant_enable);
	}

	/// <summary>
	/// If activate never ran, the id passed here is null. Clearing it afterwards lets the next
	/// activate send a new request.
	/// </summary>
	protected override void deactivate()
	{
		UIManager.Instance.disable_faded_background(m_current_request_id, m_faded_background_type);

		// We no longer have a request in the stack
		m_current_request_id = null;
	}
}
