using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that are no MonoBehaviour, each under its owner and a name, so that the owner can stop it by name.
/// Made on first use on its own GameObject that lives across scene loads.
/// </summary>
public class CoroutineManager : MonoBehaviour
{
	private static CoroutineManager s_instance = null;

	private Dictionary<KeyValuePair<object, string>, IEnumerator> m_running = new Dictionary<KeyValuePair<object, string>, IEnumerator>();

	public static CoroutineManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject manager_object = new GameObject("CoroutineManager");
				DontDestroyOnLoad(manager_object);
				s_instance = manager_object.AddComponent<CoroutineManager>();
			}
			return s_instance;
		}
	}

	// Starts routine under owner and name; one already running under them is stopped first.
	public void start_coroutine(object owner, string name, IEnumerator routine)
	{
		stop_coroutine(owner, name);

		KeyValuePair<object, string> key = new KeyValuePair<object, string>(owner, name);
		IEnumerator tracked = run_tracked(key, routine);
		m_running[key] = tracked;
		StartCoroutine(tracked);
	}

	public void stop_coroutine(object owner, string name)
	{
		KeyValuePair<object, string> key = new KeyValuePair<object, string>(owner, name);
		IEnumerator tracked;
		if (m_running.TryGetValue(key, out tracked))
		{
			m_running.Remove(key);
			StopCoroutine(tracked);
		}
	}

	// The routine runs nested in this one, so stopping this one stops it too; reaching the end means it is still the one under key.
	private IEnumerator run_tracked(KeyValuePair<object, string> key, IEnumerator routine)
	{
		yield return routine;
		m_running.Remove(key);
	}
}
