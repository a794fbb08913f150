/*
 * On click, invokes a named callback through CallbackRegistry with a fixed integer parameter and a
 * target object, and reports that name to ICallbackConsumer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnClickUseCallbackRegistry : OnClickBase, ICallbackConsumer
{
	[SerializeField] private string m_callback_name;
	[SerializeField] private GameObject m_callback_object;
	[SerializeField, HideInInspector] private int m_callback_parameter = 0;
	[SerializeField] private string m_parameter_type = string.Empty;

	IEnumerable<string> ICallbackConsumer.CallbackNames
	{
		get
		{
			// The name is yielded even when it is empty or null.
			yield return m_callback_name;
		}
	}

	private void OnClick()
	{
		if(enabled == false)
		{
			return;
		}

		if(string.IsNullOrEmpty(m_callback_name))
		{
			return;
		}

		// Targets this component's own object when no callback object is assigned.
		if(CallbackRegistry.call(m_callback_name, m_callback_parameter, (m_callback_object != null ? m_callback_object : gameObject)) == false)
		{
			return;
		}
	} //OnClick()

	private void OnEnable()
	{

	}
}
