using UnityEngine;
using System.Collections;

/// <summary>
/// The link button manager determines what link buttons are 
/// shown at the bottom of the screen.
/// </summary>
public class LinkBtnManager : MonoBehaviour
{
    private const float TIME_BETWEEN_NETWORK_CHECKS = 5f;

    /// <summary>
    /// The possible status of a link button
    /// </summary>
    public enum LinkBtnStatus { DISABLED, ENABLED, USED };

    /// <summary>
    /// The descriptor of a link button, containing its identifier
    /// and current status
    /// </summary>
    private class LinkButtonDescriptions
    {
        public string identifier;
        public LinkBtnStatus status;
    };

    [SerializeField]
    LinkBtn[] m_link_buttons;

    LinkButtonDescriptions[] m_link_button_descriptions;

    // The game objects that the links translate and spawn to/from
    [SerializeField]
    GameObject m_start_obj;
    [SerializeField]
    GameObject m_end_obj;

    // How long translating should take
    [SerializeField]
    float m_transition_time = 2f;
    Vector3 m_start_pos = Vector3.zero;
    Vector3 m_end_pos = Vector3.zero;
    Quaternion m_rotation = Quaternion.identity;

    // Singleton support
    static LinkBtnManager s_instance = null;

    LinkBtn m_top_priority_button;
    LinkBtn m_current_button;

    // Is a button in the process of being displayed?
    bool m_displaying;

    // Do we have an internet connection?
    bool m_can_show_link_buttons;

    // The current button being displayed
    GameObject m_current_button_obj;

    /// <summary>
    /// Only the first instance becomes the singleton. A later one logs an error and stays in the
    /// scene, but get_instance never returns it.
    /// </summary>
    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one LinkBtnManager in scene");
        }
    }

    public static LinkBtnManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// load_instance_data must run first. It builds the descriptions array that the lookups here
    /// and check_for_new_priority walk.
    /// </summary>
    public void init(Player player)
    {
        if (m_link_buttons.Length == 0)
        {
            Debug.LogWarning("No link buttons set up on LinkBtnManager");
        }

        // Grab transforms to transition between
        if (m_start_obj == null || m_end_obj == null)
        {
            Debug.LogWarning("Start or end object is not hooked up in LinkBtnManager");
        }
        else
        {
            m_start_pos = m_start_obj.transform.localPosition;
            m_end_pos = m_end_obj.transform.localPosition;
            m_rotation = m_start_obj.transform.rotation;
        }

        if (player != null)
        {
            // With 10 or more consumables, an enabled Facebook button is hidden. Below that it is
            // left as it is.
            if(player.get_current_consumable_count() >= 10 &&
                is_button_enabled("FacebookLinkBtn"))
            {
                hide_button("FacebookLinkBtn");
            }

            // Enable the market link button after the player reaches level 10 (and it's not already been claimed)
            if (player.get_current_level() > 10 && !is_button_used("MarketLinkBtn"))
            {
                StartCoroutine(wait_to_enable_coroutine("MarketLinkBtn"));
            }
        }

        // Read the current state once, then follow changes through the event. quit_to_main removes
        // this handler.
        set_can_show_link_buttons(NetworkStateManager.is_connected());
        NetworkStateManager.add_connected_event(set_can_show_link_buttons);

        check_for_new_priority();
    }

    public void quit_to_main()
    {
        NetworkStateManager.remove_connected_event(set_can_show_link_buttons);
    }

    /// <summary>
    /// Loops through the buttons, checking for the highest priority
    /// that is appropriate to be displayed
    /// </summary>
    public void check_for_new_priority()
    {
        m_top_priority_button = null;
        // Descriptions run parallel to m_link_buttons, so index i names the same button in both.
        // Strict greater-than means ties go to the lower index.
        for (int i = 0; i < m_link_button_descriptions.Length; ++i)
        {
            if (m_link_button_descriptions[i].status == LinkBtnStatus.ENABLED)
            {
                if (m_top_priority_button == null || m_link_buttons[i].get_priority() > m_top_priority_button.get_priority())
                {
                    m_top_priority_button = m_link_buttons[i];
                }
            }
        }

        // If there is buttons to show, show them
        if (!m_displaying &&
            m_current_button_obj == null &&
            m_top_priority_button != null)
        {
            // A ping is requested so the connected event can set the flag that the display
            // coroutine polls.
            if (!m_can_show_link_buttons)
            {
                NetworkStateManager.ping_static();
            }

            StartCoroutine(display_top_priority_button());
        }
    }

    private void set_can_show_link_buttons(bool show)
    {
        m_can_show_link_buttons = show;
    }

    private IEnumerator wait_to_enable_coroutine(string id)
    {
        yield return new WaitForSeconds(180f);
        enable(id);
    }

    private IEnumerator display_top_priority_button()
    {
        m_displaying = true;
        // Polls every 5 s until connected. The button shown is whichever is top priority when the
        // wait ends, not when it began.
        while (!m_can_show_link_buttons)
        {
            yield return new WaitForSeconds(TIME_BETWEEN_NETWORK_CHECKS);
        }

        m_current_button = m_top_priority_button;
        if (m_start_obj)
        {
            // A copy of the configured button is spawned next to m_start_obj, so the stored local
            // start and end positions apply to it.
            m_current_button_obj = (GameObject)Instantiate(m_current_button.gameObject, Vector3.zero, m_rotation);
            m_current_button_obj.transform.parent = m_start_obj.transform.parent;
            m_displaying = true;

            // With m_transition_time 2, t grows 0.5 per second, so the slide takes about 2 s. The
            // final position is forced to m_end_pos whatever the frame timing.
            float lerp_step_value = 1f / m_transition_time;
            float t = 0f;
            while (t <= 1)
            {
                yield return new WaitForEndOfFrame();
                if (t >= 1)
                {
                    t = 1f;
                    m_current_button_obj.transform.localPosition = Vector3.Lerp(m_start_pos, m_end_pos, t);
                    break;
                }
                m_current_button_obj.transform.localPosition = Vector3.Lerp(m_start_pos, m_end_pos, t);
                t += lerp_step_value * Time.deltaTime;
            }
            m_current_button_obj.transform.localPosition = m_end_pos;
        }
        m_displaying = false;
    }

    /// <summary>
    /// Allows the link button with this identifier to be displayed
    /// </summary>
    /// <param name="id"></param>
    public void enable(string id)
    {
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            if (link_btn.identifier == id)
            {
                // If it's already been used, don't enable it
                if (link_btn.status < LinkBtnStatus.ENABLED)
                {
                    link_btn.status = LinkBtnStatus.ENABLED;
                }
                break;
            }
        }
        check_for_new_priority();
    }

    /// <summary>
    /// Checks to see if this link button is currently enabled
    /// </summary>
    /// <param name="id"></param>
    public bool is_button_enabled(string id)
    {
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            if (link_btn.identifier == id)
            {
                if (link_btn.status == LinkBtnStatus.ENABLED)
                {
                    return true;
                }
                break;
            }
        }
        return false;
    }

    public bool is_button_used(string id)
    {
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            if (link_btn.identifier == id)
            {
                if (link_btn.status == LinkBtnStatus.USED)
                {
                    return true;
                }
                break;
            }
        }
        return false;
    }

    /// <summary>
    /// Prevents the link button with this identifier from being displayed,
    /// will take it off the screen if necessary
    /// </summary>
    /// <param name="id"></param>
    public void hide_button(string id)
    {
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            if (link_btn.identifier == id)
            {
                // Only an ENABLED entry is disabled. USED entries keep their status.
                if (link_btn.status == LinkBtnStatus.ENABLED)
                {
                    link_btn.status = LinkBtnStatus.DISABLED;
                    break;
                }
            }
        }

        // If this is the current button, make it go away
        if (m_current_button != null && m_current_button.get_identifier() == id)
        {
            StartCoroutine(hide_button_coroutine());
        }
        else
        {
            check_for_new_priority();
        }
    }

    public IEnumerator hide_button_coroutine()
    {
        m_displaying = true;

        float lerp_step_value = 1f / m_transition_time;
        float t = 0f;
        while (t <= 1)
        {
            yield return new WaitForEndOfFrame();
            if (m_current_button_obj)
            {
                if (t >= 1)
                {
                    t = 1f;
                    m_current_button_obj.transform.localPosition = Vector3.Lerp(m_end_pos, m_start_pos, t);
                    break;
                }

                m_current_button_obj.transform.localPosition = Vector3.Lerp(m_end_pos, m_start_pos, t);
            }
            // t advances even with no object, so the delay is the same either way.
            t += lerp_step_value * Time.deltaTime;
        }
        Destroy(m_current_button_obj);
        m_current_button = null;
        m_displaying = false;

        check_for_new_priority();
    }

    public void save_instance_data()
    {
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            // The key must match load_instance_data. For example, id MarketLinkBtn gives
            // "LinkBtnDesc_MarketLinkBtn::status_". The status is stored as its enum int.
            SaveSystem.SetInt("LinkBtnDesc_" + link_btn.identifier + "::status_", (int)link_btn.status);
        }
    }

    public void load_instance_data()
    {
        // Create barebone entries if we have the links
        if (m_link_buttons.Length > 0)
        {
            m_link_button_descriptions = new LinkButtonDescriptions[m_link_buttons.Length];
            for (int i = 0; i < m_link_buttons.Length; ++i)
            {
                m_link_button_descriptions[i] = new LinkButtonDescriptions();
                m_link_button_descriptions[i].identifier = m_link_buttons[i].get_identifier();
                // Buttons that were never saved start DISABLED.
                m_link_button_descriptions[i].status = (LinkBtnStatus)SaveSystem.GetInt("LinkBtnDesc_" + m_link_buttons[i].get_identifier() + "::status_", (int)LinkBtnStatus.DISABLED);
            }
        }
    }

    /// <summary>
    /// Set the link button corresponding to the given identifier as used
    /// </summary>
    public void link_button_used(string identifier)
    {
        // There is no break, so every entry sharing the identifier is marked used.
        foreach (LinkButtonDescriptions link_btn in m_link_button_descriptions)
        {
            if (link_btn.identifier == identifier)
            {
                link_btn.status = LinkBtnStatus.USED;
            }
        }

        // Remove the current button
        m_displaying = false;
        // The shown copy is removed at once, without the slide-out.
        Destroy(m_current_button_obj);
        m_current_button = null;
        check_for_new_priority();
    }
}
