using UnityEngine;

/// Simple singleton class to control activation and deactivation of a Wait Spinner. Also notifies through NamedValues
/// if the spinner is showing or  not.
public class WaitSpinner : MonoBehaviourSingleton<WaitSpinner>
{
	/// <summary>
	/// Outstanding activate calls; nested requests keep the spinner showing until each is matched
	/// by a deactivate.
	/// </summary>
	private int m_num_requests;
	private NamedValueBool m_is_showing;

	private void Awake()
	{
		Instance = this;

		// Register our named values
		m_is_showing = NamedValueRegistry.Root.set_bool("WaitSpinner.is_showing", false);
	}

	/// Activates the spinner and increments the number of requests
	public void activate()
	{
		++m_num_requests;
		m_is_showing.set_value(true);
	}

	/// Decrements the number of requests and deactivates the spinner once no requests remain,
	/// or immediately if we are forcing a deactivation.
	public void deactivate(bool force = false)
	{
		--m_num_requests;
		// Surplus deactivate calls can push the count below zero only until this reset, so the
		// next activate starts from one.
		if (force || m_num_requests <= 0)
		{
			m_is_showing.set_value(false);

			// Reset the counter to zero; we're either forcing a deactive, or
			// m_num_requests was already 0 or lower.
			m_num_requests = 0;
		}
	}

}
