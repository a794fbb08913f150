// Part of the stand-in for the Tapjoy SDK (TapjoyUnity): the SDK answers on the main thread on a later frame.
// Calls posted here run in the next Update of a hidden object kept across scene loads; calls posted while they run wait for the frame after.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TapjoyUnity
{
	internal sealed class TapjoyCallbackQueue : MonoBehaviour
	{
		private static TapjoyCallbackQueue s_instance = null;
		private static readonly List<Action> s_pending = new List<Action>();

		internal static void post(Action callback)
		{
			s_pending.Add(callback);
			if (s_instance == null)
			{
				GameObject queue_object = new GameObject("TapjoyCallbackQueue");
				DontDestroyOnLoad(queue_object);
				s_instance = queue_object.AddComponent<TapjoyCallbackQueue>();
			}
		}

		private void Update()
		{
			if (s_pending.Count == 0)
			{
				return;
			}
			Action[] due = s_pending.ToArray();
			s_pending.Clear();
			foreach (Action callback in due)
			{
				try
				{
					callback();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
	}
}
