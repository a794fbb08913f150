using UnityEngine;
using System.Collections.Generic;

public class OnClickRegisterMetrics : OnClickBase, INamedValueConsumer
{
	private const string DEFAULT_ON_CLICK_SUBTYPE_3 = "";

	[SerializeField] private string m_event_name           = "Pressed";
	[SerializeField] private string on_click_subtype_2     = "UI";
	[SerializeField] private string on_click_subtype_3     = string.Empty;
	[SerializeField] private string m_type                 = string.Empty;
	[SerializeField] private string m_button_id            = string.Empty;
	[SerializeField] private string m_named_value_param    = string.Empty;
		
	public delegate void OnClickDelegate(string event_name, string secondary_key, string tertiary_key, string type, string button_id, string named_value_param);

	public static OnClickDelegate on_click_event = null; // use to register Metrics
	
	public IEnumerable<string> NamedValues
	{
		get
		{
			if (!string.IsNullOrEmpty(m_named_value_param))
			{
				yield return m_named_value_param;
			}
		}
	}

	private void Awake()
	{
		#if UNITY_EDITOR
		validity_checks();
		#endif
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void validity_checks()
	{
		if (string.IsNullOrEmpty(m_event_name))
		{
			Debug.LogError("event_name is invalid!", this);
		}
	}

	private void OnClick()
	{
		if (on_click_event != null)
		{
			string named_value_string = string.Empty;
			if (!string.IsNullOrEmpty(m_named_value_param))
			{
				named_value_string = string.Format("{0}:{1}", m_named_value_param, NamedValueRegistry.Root.get_named_value_data_as_string(m_named_value_param));
			}
			on_click_event(m_event_name, on_click_subtype_2, on_click_subtype_3, m_type, m_button_id, named_value_string);
		}
	}
}
