/*
 * Holds one A/B case's saved id, selection weight out of 100, metrics value, and a
 * case-insensitive parameter-name match.
 */
using UnityEngine;
using System;

public class Case : MonoBehaviour 
{
	[SerializeField] public int m_playerpref_id = 0;
	[SerializeField] public int m_proc_chance = 0;
	[SerializeField] public string m_parameter_name = string.Empty;
	[SerializeField] public string m_metrics_value = string.Empty;

	public bool matches_parameter_name(string parameter_name)
	{
		return m_parameter_name.ToLower() == parameter_name.ToLower();
	}
}
