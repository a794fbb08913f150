/*
 * Mission indicator that also publishes whether it is shown, as a bool named
 * MissionSystem.ArrowIndicator. plus m_identifier; it starts false and follows each enable and
 * disable.
 */
using UnityEngine;

public class ArrowIndicator : MissionIndicator
{
    private NamedValueBool          m_arror_indicator_enabled;

    [SerializeField] private string m_identifier = string.Empty;
    
    public override void init()
    {
        base.init();

        m_arror_indicator_enabled = NamedValueRegistry.Root.set_bool("MissionSystem.ArrowIndicator." + m_identifier, false);
        disable();
    }

    public override void enable()
    {
        base.enable();
        m_arror_indicator_enabled.set_value(true);
    }

    public override void disable()
    {
        // The flag turns false before the object is deactivated, the reverse of the order in
        // enable.
        m_arror_indicator_enabled.set_value(false);
        base.disable();
    }
}
