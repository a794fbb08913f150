/*
 * Defines the base for widgets placed in a scroller: it holds a serialized identifier and an
 * optional center point, and requires subclasses to bind data and refresh their display.
 */
using UnityEngine;

/// Handles displaying a widget in a ScrollerNoClip.
public abstract class WidgetScrollable : MonoBehaviour
{
	[SerializeField] protected string m_widget_identifier = string.Empty;
	[SerializeField] private Transform m_center;

	public string Identifier
	{
		get { return m_widget_identifier; }
		set { m_widget_identifier = value; }
	}

	/// <summary>
	/// Falls back to the widget's own transform when no center is assigned.
	/// </summary>
	public Transform Center { get { return (m_center != null) ? m_center : transform; } }

	public abstract ISortable Data { get; }

	public abstract void populate(object data);
	public abstract void refresh();
}
