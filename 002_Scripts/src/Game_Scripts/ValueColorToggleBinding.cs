/*
 * Tints the UIWidget with m_toggled_color while the inherited bool state is true, and restores the
 * color it had at Awake while the state is false.
 */
using UnityEngine;

public class ValueColorToggleBinding : ValueBoolBinding 
{
	[SerializeField]
	private Color m_toggled_color;
	// Cached sprite base.
	private Color m_default_color;
	private UIWidget m_cached_ui_widget;

    // On enable.
    public override void Awake()
    {
    	// Cache.
    	m_cached_ui_widget = GetComponent<UIWidget>();
    	// Cached before base.Awake runs, because base.Awake can already call trigger_binding,
    	// which reads these fields.
    	m_default_color = m_cached_ui_widget.color;
		base.Awake();
    }

    protected override void trigger_binding (GameObject game_object, bool enabled_status)
	{
		m_cached_ui_widget.color = enabled_status ? m_toggled_color : m_default_color;
	}
}
