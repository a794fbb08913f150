// Stand-in for Unity's MonoBehaviour (UnityEngine): the base of the game's scripts, with coroutines and delayed calls by method name.
using System.Collections;

namespace UnityEngine
{
	public partial class MonoBehaviour : Behaviour
	{
		// lifecycle state kept by the player loop
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_enable_called;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Null gives null here; Unity throws.
			if (routine == null)
			{
				return null;
			}
			if (m_destroyed || (object)m_game_object == null || !m_game_object.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.start(this, routine, null);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.stop(this, routine, null, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Coroutines.stop(this, null, routine, null);
		}

		public void StopCoroutine(string method_name)
		{
			Coroutines.stop(this, null, null, method_name);
		}

		public void StopAllCoroutines()
		{
			Coroutines.stop_all(this);
		}

		public void Invoke(string method_name, float time)
		{
			Coroutines.invoke(this, method_name, time, -1f);
		}

		/// <summary>
		/// A negative rate calls once here; Unity throws.
		/// </summary>
		public void InvokeRepeating(string method_name, float time, float repeat_rate)
		{
			Coroutines.invoke(this, method_name, time, repeat_rate);
		}
	}
}
