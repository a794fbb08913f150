// Stand-in for NGUI's EventDelegate: a callback kept in a list (a tween's onFinished, a button's onClick), either a delegate added from code or a target script and method name set on the prefab; Execute runs the list.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	// set on the prefab: the script and the name of its method without parameters
	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;

	private Callback m_callback;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public EventDelegate(MonoBehaviour target, string method_name)
	{
		this.target = target;
		methodName = method_name;
	}

	public bool isValid
	{
		get { return m_callback != null || (target != null && !string.IsNullOrEmpty(methodName)); }
	}

	public bool Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return false;
		}
		MethodInfo method = Callbacks.find(target.GetType(), methodName, 0);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType().Name, target);
			return false;
		}
		Callbacks.invoke(target, method, null);
		return true;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool one_shot)
	{
		if (list == null)
		{
			Debug.LogWarning("Attempting to add a callback to a list that's null");
			return null;
		}
		for (int index = 0; index < list.Count; index++)
		{
			EventDelegate existing = list[index];
			if (existing != null && existing.m_callback != null && existing.m_callback == callback)
			{
				return existing;
			}
		}
		EventDelegate added = new EventDelegate(callback);
		added.oneShot = one_shot;
		list.Add(added);
		return added;
	}

	// runs each valid delegate of the list in order; one-shot ones are removed after they run; an exception is logged and the rest still run
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int index = 0; index < list.Count; )
		{
			EventDelegate entry = list[index];
			if (entry == null || !entry.isValid)
			{
				index++;
				continue;
			}
			try
			{
				entry.Execute();
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
			// the callback may have changed the list: go on from where this entry now is
			int position = list.IndexOf(entry);
			if (position < 0)
			{
				continue;
			}
			if (entry.oneShot)
			{
				list.RemoveAt(position);
				index = position;
				continue;
			}
			index = position + 1;
		}
	}
}
