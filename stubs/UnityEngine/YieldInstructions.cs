// Stand-in for Unity's yield instructions (UnityEngine): YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction and AsyncOperation, which a coroutine yields to wait.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly System.Collections.Generic.List<IEnumerator> m_stack = new System.Collections.Generic.List<IEnumerator>();
		internal readonly IEnumerator m_root;
		internal readonly string m_method_name;
		internal bool m_done;
		internal Coroutines.Wait m_wait;
		internal object m_wait_target;
		internal double m_wait_until;
		internal long m_wait_pass;
		internal int m_wait_frame;
		internal long m_wait_fixed_step;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method_name)
		{
			m_owner = owner;
			m_root = routine;
			m_stack.Add(routine);
			m_method_name = method_name;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_is_done;
		internal float m_progress;
		internal bool m_allow_scene_activation = true;

		public bool isDone
		{
			get { return m_is_done; }
		}

		public float progress
		{
			get { return m_progress; }
		}

		/// <summary>
		/// In this stub allowSceneActivation can only be read, whereas Unity lets callers set it to
		/// hold a loaded scene back from activating.
		/// </summary>
		public bool allowSceneActivation
		{
			get { return m_allow_scene_activation; }
		}

		internal void complete()
		{
			m_progress = 1f;
			m_is_done = true;
		}
	}
}
