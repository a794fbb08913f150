/*
 * Tracks internet connectivity by pinging a configured address: once on Start and then every
 * m_continous_test_interval_seconds, on resume, and on request. Each result goes to the one-shot
 * s_ping_event callbacks, which are cleared after use. s_connected_event fires only when the
 * connected state changes. Because this state is static, callers without an instance still get a
 * false result through ping_static.
 */
using UnityEngine;
using System.Collections;

public class NetworkStateManager : MonoBehaviour
{
	[SerializeField]
	private string m_address = "8.8.8.8";

	[SerializeField]
	private float m_continous_test_interval_seconds = 600.0f;

	[SerializeField]
	private float m_timeout_seconds = 1.0f;

	private static System.Action<bool> s_connected_event = null;
	private static System.Action<bool> s_ping_event = null;
	private static bool s_ping_in_progress = false;
	private static bool s_is_connected = false;

	private static NetworkStateManager s_instance;

	public void Awake()
	{
		if (!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("more than one NetworkStateManager in scene");
		}
	}

	public static NetworkStateManager get_instance()
	{
		return s_instance;
	}

	public void Start()
	{
		StartCoroutine(continuous_connection_test_coroutine());
	}

	public static bool is_connected()
	{
		return s_is_connected;
	}

	/// <summary>
	/// With no instance, reports false to every pending callback at once, and reports a disconnect
	/// if the state was connected.
	/// </summary>
	public static void ping_static(System.Action<bool> ping_event)
	{
		if (s_instance != null)
		{
			s_instance.ping(ping_event);
		}
		else
		{
			if (ping_event != null)
			{
				s_ping_event += ping_event;
			}

			if (s_connected_event != null)
			{
				if (s_is_connected)
				{
					s_connected_event(false);
				}
			}

			s_is_connected = false;

			if (s_ping_event != null)
			{
				s_ping_event(false);
				s_ping_event = null;
			}
		}
	}

	/// <summary>
	/// Callbacks added while a ping is in progress wait, and all of them receive that ping's
	/// result. If the device reports no reachability, the method answers false at once without
	/// pinging.
	/// </summary>
	public void ping(System.Action<bool> ping_event)
	{
		if (ping_event != null)
		{
			s_ping_event += ping_event;
		}

		if (s_ping_in_progress == false)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{			
				if (s_connected_event != null)
				{
					if (s_is_connected)
					{
						s_connected_event(false);
					}
				}
				
				s_is_connected = false;
				
				if (s_ping_event != null)
				{
					s_ping_event(false);
					s_ping_event = null;
				}
				
				return;
			}

			StartCoroutine(ping_coroutine(true));
		}
	}

	IEnumerator ping_coroutine(bool ping_event)
	{
		s_ping_in_progress = true;

		float timer = 0;
		Ping ping = new Ping(m_address);

		// Time.deltaTime advances the timer, so the timeout follows game time; once it passes, -1
		// reports failure.
		while (ping.isDone == false)
		{
			timer += Time.deltaTime;

			if (timer > m_timeout_seconds)
			{
				ping_complete(-1);
				yield break;
			}

			yield return new WaitForEndOfFrame();
		}

		ping_complete(ping.time);
	}

	/// <summary>
	/// A non-negative time counts as success. The connected event fires only on a change, so two
	/// failures in a row after a success give one false.
	/// </summary>
	private void ping_complete(int time)
	{
		s_ping_in_progress = false;

		if (time >= 0)
		{
			if (s_ping_event != null)
			{
				s_ping_event(true);
				s_ping_event = null;
			}

			if (s_connected_event != null)
			{
				if (s_is_connected == false)
				{
					s_connected_event(true);
				}
			}

			s_is_connected = true;
		}
		else
		{
			if (s_ping_event != null)
			{
				s_ping_event(false);
				s_ping_event = null;
			}
			
			if (s_connected_event != null)
			{
				if (s_is_connected)
				{
					s_connected_event(false);
				}
			}
			
			s_is_connected = false;
		}
	}

	public static void add_connected_event(System.Action<bool> connected_event)
	{
		s_connected_event += connected_event;
	}

	public static void remove_connected_event(System.Action<bool> connected_event)
	{
		s_connected_event -= connected_event;
	}

	public static void clear_connected_event()
	{
		s_connected_event = null;
	}

	IEnumerator continuous_connection_test_coroutine()
	{
		while (true)
		{
			ping(null);

			yield return new WaitForSeconds(m_continous_test_interval_seconds);
		}
	}

	/// <summary>
	/// Checks again on resume, since connectivity may have changed while the app was paused.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if (paused == false)
		{
			ping(null);
		}
	}		
}
