using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivatorCallback : Activator, ICallbackConsumer
{
	/// <summary>
	/// Used by the "All Callbacks Dropdown" property drawer to fetch the array of possible
	/// callback names.
	/// </summary>
	IEnumerable<string> ICallbackConsumer.CallbackNames
	{
		// Yields exactly one entry, the configured name, which may be null or empty.
		get
		{
			yield return m_callback_name;
		}
	}
	
	[SerializeField] private string m_callback_name;
	[SerializeField] private int m_callback_parameter;
	[SerializeField] private GameObject m_callback_object;
	
	protected override void activate()
	{
		// An empty name makes activation a no-op instead of a registry call.
		if(string.IsNullOrEmpty(m_callback_name))
		{
			return;
		}
	
		CallbackRegistry.call(m_callback_name, m_callback_parameter, m_callback_object);
	}
}
