using System;
using UnityEngine;

// The play sessions: the launch starts the first one; leaving the game (pause) ends the session and coming back
// (resume) starts a new one, unless the game set start_new_session_on_resume to false before leaving (an ad or
// an offerwall that it opened itself). Made on first use on its own GameObject that lives across scene loads,
// it raises its events from Unity's OnApplicationPause and OnApplicationQuit.
public class SessionManager : MonoBehaviour
{
	private const string NUM_SESSIONS_PLAYED_KEY = "SessionManager::num_sessions_played";

	private static SessionManager s_instance = null;
	private static bool s_start_new_session_on_resume = true;

	private static Action<bool> s_on_application_pause;
	private static Action<bool> s_on_application_resume;
	private static Action s_on_application_quit;

	private bool m_paused = false;
	private bool m_session_ending = true;

	// true when this pause ends the session
	public static event Action<bool> OnApplicationPauseEvent
	{
		add { ensure_instance(); s_on_application_pause += value; }
		remove { s_on_application_pause -= value; }
	}

	// true when this resume starts a new session
	public static event Action<bool> OnApplicationResumeEvent
	{
		add { ensure_instance(); s_on_application_resume += value; }
		remove { s_on_application_resume -= value; }
	}

	public static event Action OnApplicationQuitEvent
	{
		add { ensure_instance(); s_on_application_quit += value; }
		remove { s_on_application_quit -= value; }
	}

	// the sessions started on this installation, this one included
	public static int num_sessions_played
	{
		get
		{
			ensure_instance();
			return PlayerPrefs.GetInt(NUM_SESSIONS_PLAYED_KEY, 0);
		}
	}

	// whether the next pause ends the session (and the resume after it starts a new one); true again after each resume
	public static bool start_new_session_on_resume
	{
		get { return s_start_new_session_on_resume; }
		set { s_start_new_session_on_resume = value; }
	}

	private static void ensure_instance()
	{
		if (s_instance != null)
		{
			return;
		}

		GameObject session_object = new GameObject("SessionManager");
		DontDestroyOnLoad(session_object);
		s_instance = session_object.AddComponent<SessionManager>();
	}

	private void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(this);
			return;
		}
		s_instance = this;
		s_start_new_session_on_resume = true;
		start_session();
	}

	private static void start_session()
	{
		PlayerPrefs.SetInt(NUM_SESSIONS_PLAYED_KEY, PlayerPrefs.GetInt(NUM_SESSIONS_PLAYED_KEY, 0) + 1);
		PlayerPrefs.Save();
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused == m_paused)
		{
			return;
		}
		m_paused = paused;

		if (paused)
		{
			m_session_ending = s_start_new_session_on_resume;
			if (s_on_application_pause != null)
			{
				s_on_application_pause(m_session_ending);
			}
			return;
		}

		bool new_session = m_session_ending;
		s_start_new_session_on_resume = true;
		if (new_session)
		{
			start_session();
		}
		if (s_on_application_resume != null)
		{
			s_on_application_resume(new_session);
		}
	}

	private void OnApplicationQuit()
	{
		if (s_on_application_quit != null)
		{
			s_on_application_quit();
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}
