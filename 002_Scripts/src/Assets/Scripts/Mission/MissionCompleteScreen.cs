/*
 * Shows the mission-complete popup and reports when it is dismissed. init runs once and maps the
 * "MissionComplete.click" callback to dismiss. show creates the popup and plays the completion
 * sound unless a popup already exists. dismiss destroys the popup and clears the reference so
 * is_panel_up turns false. It then invokes on_mission_complete_dismissed_event, which
 * MissionInfoScreen uses to open its summary.
 */
using System;
using UnityEngine;

public class MissionCompleteScreen : MonoBehaviourSingleton<MissionCompleteScreen>
{
    [SerializeField]
    private ResourceID m_popup_resource = null;

    /// <summary>
    /// This is a plain delegate field, so subscribers add to it with +=. It fires on every dismiss,
    /// even when no popup was up.
    /// </summary>
    public Action on_mission_complete_dismissed_event = null;

    private GameObject m_popup_object = null;
    private bool m_initialized = false;

    public void Awake()
    {
        MonoBehaviourSingleton<MissionCompleteScreen>.Instance = this;
    }

    public void init()
    {
        if (m_initialized)
        {
            return;
        }

        m_initialized = true;

        CallbackRegistry.register_callback("MissionComplete.click", on_click);
    }

    public void show()
    {
        if (is_panel_up())
        {
            return;
        }

        m_popup_object = ResourceManager.create(m_popup_resource, gameObject.transform, true);

        SoundManager sound_manager = SoundManager.get_instance();
        if(sound_manager != null)
        {
            sound_manager.play_sound(SoundItem.SoundEnum.SOUND_MISSION_COMPLETE, false);
        }
    }

    public bool is_panel_up()
    {
        return (m_popup_object != null);
    }

    public void call_mission_complete_dismissed()
    {
        if (on_mission_complete_dismissed_event != null)
        {
            on_mission_complete_dismissed_event();
        }
    }

    public void dismiss()
    {
        if (m_popup_object != null)
        {
            Destroy(m_popup_object);
            m_popup_object = null;
        }

        call_mission_complete_dismissed();
    }

    private void on_click(int index, GameObject game_object)
    {
        dismiss();
    }

    private void mission_complete_callback()
    {
        MissionSystemBase.get_instance().update_current_mission_reward_values();
        m_popup_object = ResourceManager.create(m_popup_resource, gameObject.transform, true);

        SoundManager sound_manager = SoundManager.get_instance();
        if (sound_manager != null)
        {
            sound_manager.play_sound(SoundItem.SoundEnum.SOUND_MISSION_COMPLETE, false);
        }
    }
}
