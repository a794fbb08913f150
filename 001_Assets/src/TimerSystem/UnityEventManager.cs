using System;
using UnityEngine;

namespace ObveVel
{
	/// <summary>
	/// Hands Unity's per-frame Update on to plain C# objects (such as timers) that are no MonoBehaviour.
	/// Made on first use on its own GameObject that lives across scene loads.
	/// </summary>
	public class UnityEventManager : MonoBehaviour
	{
		private static UnityEventManager s_instance = null;

		public event Action<float> on_unity_update_event;

		public static UnityEventManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject manager_object = new GameObject("UnityEventManager");
					DontDestroyOnLoad(manager_object);
					s_instance = manager_object.AddComponent<UnityEventManager>();
				}
				return s_instance;
			}
		}

		void Update()
		{
			if (on_unity_update_event != null)
				on_unity_update_event(Time.deltaTime);
		}
	}
}
