// Stand-in for Unity's coroutine and Invoke scheduler (UnityEngine, internal): runs each coroutine step by step as its yield instructions ask, and the delayed calls by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Coroutines
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			FixedUpdate,
			EndOfFrame,
			Coroutine,
			AsyncOperation,
			Custom
		}

		private sealed class Invocation
		{
			internal MonoBehaviour m_owner;
			internal string m_method_name;
			internal double m_time;
			internal float m_repeat_rate;
		}

		private static List<Coroutine> s_running = new List<Coroutine>();
		private static List<Invocation> s_invocations = new List<Invocation>();
		// counts the passes, so that a coroutine waits at least until the next pass of its kind
		private static long s_pass;

		internal static void reset()
		{
			s_running = new List<Coroutine>();
			s_invocations = new List<Invocation>();
			s_pass = 0;
		}

		internal static Coroutine start(MonoBehaviour owner, IEnumerator routine, string method_name)
		{
			Coroutine coroutine = new Coroutine(owner, routine, method_name);
			s_running.Add(coroutine);
			advance(coroutine);
			return coroutine;
		}

		private static void advance(Coroutine coroutine)
		{
			while (!coroutine.m_done)
			{
				MonoBehaviour owner = coroutine.m_owner;
				if (owner.m_destroyed || !owner.m_game_object.activeInHierarchy)
				{
					finish(coroutine);
					return;
				}
				IEnumerator top = coroutine.m_stack[coroutine.m_stack.Count - 1];
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					finish(coroutine);
					return;
				}
				if (coroutine.m_done)
				{
					return;
				}
				if (!more)
				{
					coroutine.m_stack.RemoveAt(coroutine.m_stack.Count - 1);
					if (coroutine.m_stack.Count == 0)
					{
						complete(coroutine);
						return;
					}
					continue;
				}
				object current = top.Current;
				coroutine.m_wait_target = current;
				coroutine.m_wait_pass = s_pass;
				coroutine.m_wait_frame = Time.s_frame_count;
				coroutine.m_wait_fixed_step = Time.s_fixed_step_count;
				if (current == null)
				{
					coroutine.m_wait = Wait.NextFrame;
				}
				else if (current is WaitForSeconds)
				{
					coroutine.m_wait = Wait.Seconds;
					coroutine.m_wait_until = Time.s_time + ((WaitForSeconds)current).m_seconds;
				}
				else if (current is WaitForFixedUpdate)
				{
					coroutine.m_wait = Wait.FixedUpdate;
				}
				else if (current is WaitForEndOfFrame)
				{
					coroutine.m_wait = Wait.EndOfFrame;
				}
				else if (current is Coroutine)
				{
					if (((Coroutine)current).m_done)
					{
						continue;
					}
					coroutine.m_wait = Wait.Coroutine;
				}
				else if (current is AsyncOperation)
				{
					coroutine.m_wait = Wait.AsyncOperation;
				}
				else if (current is CustomYieldInstruction)
				{
					coroutine.m_wait = Wait.Custom;
				}
				else if (current is IEnumerator)
				{
					coroutine.m_stack.Add((IEnumerator)current);
					continue;
				}
				else
				{
					coroutine.m_wait = Wait.NextFrame;
				}
				return;
			}
		}

		private static void finish(Coroutine coroutine)
		{
			coroutine.m_done = true;
			coroutine.m_stack.Clear();
			s_running.Remove(coroutine);
		}

		// a coroutine that ran to its end: those yielding it go on at once
		private static void complete(Coroutine coroutine)
		{
			finish(coroutine);
			foreach (Coroutine waiting in s_running.ToArray())
			{
				if (!waiting.m_done && waiting.m_wait == Wait.Coroutine && waiting.m_wait_target == coroutine)
				{
					waiting.m_wait = Wait.NextFrame;
					advance(waiting);
				}
			}
		}

		private static bool is_ready(Coroutine coroutine, Wait pass_kind)
		{
			switch (coroutine.m_wait)
			{
				case Wait.FixedUpdate:
					return pass_kind == Wait.FixedUpdate && coroutine.m_wait_fixed_step < Time.s_fixed_step_count;
				case Wait.EndOfFrame:
					return pass_kind == Wait.EndOfFrame && coroutine.m_wait_pass < s_pass;
			}
			if (pass_kind != Wait.NextFrame || coroutine.m_wait_frame >= Time.s_frame_count)
			{
				return false;
			}
			switch (coroutine.m_wait)
			{
				case Wait.Seconds:
					return Time.s_time >= coroutine.m_wait_until - 1e-6;
				case Wait.Coroutine:
					return ((Coroutine)coroutine.m_wait_target).m_done;
				case Wait.AsyncOperation:
					return ((AsyncOperation)coroutine.m_wait_target).isDone;
				case Wait.Custom:
					return !((CustomYieldInstruction)coroutine.m_wait_target).keepWaiting;
			}
			return true;
		}

		private static void resume(Wait pass_kind)
		{
			s_pass++;
			foreach (Coroutine coroutine in s_running.ToArray())
			{
				if (coroutine.m_done)
				{
					continue;
				}
				bool ready;
				try
				{
					ready = is_ready(coroutine, pass_kind);
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					finish(coroutine);
					continue;
				}
				if (ready)
				{
					advance(coroutine);
				}
			}
		}

		internal static void resume_fixed()
		{
			resume(Wait.FixedUpdate);
		}

		internal static void resume_update()
		{
			resume(Wait.NextFrame);
		}

		internal static void resume_end_of_frame()
		{
			resume(Wait.EndOfFrame);
		}

		internal static void stop(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string method_name)
		{
			foreach (Coroutine coroutine in s_running.ToArray())
			{
				if ((object)coroutine.m_owner != (object)owner || coroutine.m_done)
				{
					continue;
				}
				bool matches = (routine != null && coroutine.m_root == routine)
					|| (handle != null && coroutine == handle)
					|| (method_name != null && coroutine.m_method_name == method_name);
				if (matches)
				{
					finish(coroutine);
				}
			}
		}

		internal static void stop_all(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in s_running.ToArray())
			{
				if ((object)coroutine.m_owner == (object)owner)
				{
					finish(coroutine);
				}
			}
		}

		// a destroyed script: its coroutines and delayed calls end
		internal static void forget(MonoBehaviour owner)
		{
			stop_all(owner);
			s_invocations.RemoveAll(invocation => (object)invocation.m_owner == (object)owner);
		}

		internal static void invoke(MonoBehaviour owner, string method_name, float time, float repeat_rate)
		{
			Invocation invocation = new Invocation();
			invocation.m_owner = owner;
			invocation.m_method_name = method_name;
			invocation.m_time = Time.s_time + Math.Max(0f, time);
			invocation.m_repeat_rate = repeat_rate;
			s_invocations.Add(invocation);
		}

		internal static void run_invokes()
		{
			foreach (Invocation invocation in s_invocations.ToArray())
			{
				if (invocation.m_time > Time.s_time + 1e-6 || !s_invocations.Contains(invocation))
				{
					continue;
				}
				if (invocation.m_repeat_rate > 0f)
				{
					invocation.m_time += invocation.m_repeat_rate;
				}
				else
				{
					s_invocations.Remove(invocation);
				}
				MonoBehaviour owner = invocation.m_owner;
				if (owner.m_destroyed)
				{
					s_invocations.Remove(invocation);
					continue;
				}
				MethodInfo method = Callbacks.find(owner.GetType(), invocation.m_method_name, 0);
				if (method == null)
				{
					Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + invocation.m_method_name + " couldn't be called.");
					continue;
				}
				Callbacks.invoke(owner, method, null);
			}
		}
	}
}
