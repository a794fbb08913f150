/*
 * Shows the mission summary popup, opened either by the HUD click or after the mission-complete
 * popup is dismissed. init runs once: it registers both click callbacks, publishes the
 * "MissionSummary.dismissing" flag and subscribes to MissionCompleteScreen, whose instance must
 * already be set by its Awake. Opening refreshes the mission system's reward, progress and string
 * values, then creates the popup unless one is already up.
 */
using System.Collections;
using UnityEngine;

public class MissionInfoScreen : MonoBehaviourSingleton<MissionInfoScreen>
{
    [SerializeField]
    private ResourceID m_popup_resource = null;

    private GameObject m_popup_object = null;
    private bool m_initialized = false;

    private NamedValueBool m_dismissing;

    public void Awake()
    {
        MonoBehaviourSingleton<MissionInfoScreen>.Instance = this;
    }
    
    public void init()
    {
        if (m_initialized)
        {
            return;
        }

        m_initialized = true;

        CallbackRegistry.register_callback("MissionSummary.click", on_click);
        CallbackRegistry.register_callback("MissionHUD.click", on_hud_click);

        m_dismissing = NamedValueRegistry.Root.set_bool("MissionSummary.dismissing", false);

        MonoBehaviourSingleton<MissionCompleteScreen>.Instance.on_mission_complete_dismissed_event += show_mission_summary;
    }

    public void show_mission_summary()
    {
        MissionSystemBase mission_system = MissionSystemBase.get_instance();
        mission_system.update_current_mission_reward_values();
        mission_system.update_current_progress();
        mission_system.update_current_mission_string();

        create_popup();
    }

    public void on_dismiss()
    {
        destroy_popup();
    }

    public bool is_panel_up()
    {
        return (m_popup_object != null);
    }

    private void on_click(int index, GameObject game_object)
    {
        // The flag stays true through the 0.35 s delay and is cleared only after the popup is
        // destroyed. on_dismiss, by contrast, destroys the popup at once and leaves the flag
        // alone.
        m_dismissing.set_value(true);
        StartCoroutine(destroy_with_delay(0.35f));
    }

    private void on_hud_click(int index, GameObject game_object)
    {
        show_mission_summary();
    }

    private IEnumerator create_popup_with_delay()
    {
        yield return new WaitForSeconds(0.5f);
        create_popup();
    }

    private void create_popup()
    {
        if (is_panel_up())
        {
            return;
        }

        m_popup_object = ResourceManager.create(m_popup_resource, gameObject.transform, true);
    }

    private IEnumerator destroy_with_delay(float seconds)
    {
        yield return new WaitForSeconds(seconds);

        destroy_popup();
        m_dismissing.set_value(false);
    }

    private void destroy_popup()
    {
        if (m_popup_object != null)
        {
            Destroy(m_popup_object);
            m_popup_object = null;
        }
    }
}
