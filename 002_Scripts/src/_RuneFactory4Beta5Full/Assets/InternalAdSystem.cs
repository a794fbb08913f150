/*
 * Rotates a set of in-game ad buttons, showing one at a time and switching to the next on a
 * repeating timer, and replaces them with a no-ads banner once removal is purchased. Start gathers
 * the ForceDeactivate children, marks them all to stay disabled, sets each described button's URL
 * for the platform, then shows a random button and schedules cycle_internal_ad. On Amazon,
 * skip_non_amazon_ads steps past buttons whose description has no Amazon address. Static flags and
 * the static instance let other code hide the ads or the black overlay through static calls.
 * Setting m_ads_removed stops cycling and stops later flag changes from touching the overlay.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class InternalAdSystem : MonoBehaviour
{
    [Serializable]
    private class AdDescription
    {
        /// <summary>
        /// Start overwrites this button's URL, and skip_non_amazon_ads matches its GameObject to
        /// find the description for the current button.
        /// </summary>
        public UIBtnWWW internal_ad_button;
        public string android_address = string.Empty;
        /// <summary>
        /// An empty value marks the ad as one to skip on Amazon.
        /// </summary>
        public string amazon_address = string.Empty;
        public string iphone_address = string.Empty;
    }

    /// <summary>
    /// Local distance the overlay is moved up when the black banner is turned off.
    /// </summary>
    private const float AMOUNT_TO_MOVE_INACTIVE_BLACK_BANNER = 5.0f;

    [SerializeField]
    private AdDescription[] m_ad_descriptions;

    [SerializeField]
    private GameObject m_black_overlay;
    
    [SerializeField]
    private float m_ad_cycle_time = 60.0f;

    [SerializeField]
    private ForceDeactivate m_no_ads_banner;

    // Start off disabled
    private ForceDeactivate[] m_no_ads_banner_items;

    // Start off disabled
    private ForceDeactivate[] m_internal_ad_buttons;

    /// <summary>
    /// Index into m_internal_ad_buttons, not into m_ad_descriptions.
    /// </summary>
    private int m_current_ad = 0;
    /// <summary>
    /// Set only by remove_ads_purchased; from then on cycling and the static setters leave the ads
    /// and overlay alone.
    /// </summary>
    private bool m_ads_removed = false;

    /// <summary>
    /// Static so the value can be set before an instance exists; cycle_internal_ad reads it on
    /// every switch.
    /// </summary>
    private static bool s_allow_display = true;
    /// <summary>
    /// Read in Start, so a value set before Start still decides the black banner.
    /// </summary>
    private static bool s_allow_internal_ads = true;

    private static InternalAdSystem s_instance = null;

    public void Awake()
    {
        // The first instance wins; a later one logs an error, and the static setters only ever act
        // on the first.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one InternalAdSystem in scene");
        }
    }

    public static InternalAdSystem get_instance()
    {
        return ( s_instance );
    }

    // Use this for initialization
    void Start ()
    {
        // Hacky fix for activating the objects
        gameObject.SetActiveRecursively(true);
        // GetComponentsInChildren skips inactive objects by default, so the hierarchy is activated
        // first to collect every button, including one on this object itself.
        m_internal_ad_buttons = gameObject.GetComponentsInChildren<ForceDeactivate>();
        gameObject.SetActiveRecursively(false);
        // The root is turned back on so this component keeps running and its InvokeRepeating can
        // fire.
        gameObject.active = true;

        foreach (ForceDeactivate force_deactivate in m_internal_ad_buttons)
        {
            force_deactivate.stay_disabled = true;
        }

        for (int i = 0; i < m_ad_descriptions.Length; ++i)
        {
            // Simply override button address...
            m_ad_descriptions[i].internal_ad_button.URL =
                Platforms.IsAmazon ? m_ad_descriptions[i].amazon_address : m_ad_descriptions[i].android_address;
        }

        if (m_no_ads_banner)
        {
            // Collected while the banner is still active, because after the next lines the
            // children would be inactive and missed; remove_ads_purchased re-enables this cached
            // list.
            m_no_ads_banner_items = m_no_ads_banner.GetComponentsInChildren<ForceDeactivate>();

            m_no_ads_banner.stay_disabled = true;
            m_no_ads_banner.gameObject.active = false;

            foreach (ForceDeactivate force_deactivate in m_no_ads_banner_items)
            {
                force_deactivate.stay_disabled = true;
                force_deactivate.gameObject.active = false;
            }
        }

        if (m_black_overlay)
        {
            // The black banner is shown only when internal ads are disallowed.
            set_black_banner_enabled(!s_allow_internal_ads);

            m_black_overlay.active = true;
        }

        // The integer overload excludes the maximum, so with 4 buttons the start index is 0 to 3.
        m_current_ad = Random.Range(0, m_internal_ad_buttons.Length);

        if (Platforms.IsAmazon)
        {
            skip_non_amazon_ads();
        }

        // Show the initial ad...
        m_internal_ad_buttons[m_current_ad].stay_disabled = false;
        m_internal_ad_buttons[m_current_ad].gameObject.active = true;

        // With the default 60, the first switch comes after 60 seconds and then every 60 seconds.
        InvokeRepeating("cycle_internal_ad", m_ad_cycle_time, m_ad_cycle_time);
    }

    private void cycle_internal_ad()
    {
        if (!m_ads_removed)
        {
            m_internal_ad_buttons[m_current_ad].stay_disabled = true;
            // Post-increment hides the current button and then advances; with 3 buttons, index 2
            // becomes 3 and wraps to 0.
            m_internal_ad_buttons[m_current_ad++].gameObject.active = false;

            if (m_current_ad >= m_internal_ad_buttons.Length)
            {
                m_current_ad = 0;
            }

            if (Platforms.IsAmazon)
            {
                skip_non_amazon_ads();
            }

            m_internal_ad_buttons[m_current_ad].stay_disabled = false;
            // The new button is unflagged either way but only activated while display is allowed.
            if (s_allow_display)
            {
                m_internal_ad_buttons[m_current_ad].gameObject.active = true;
            }
        }
    }

    private void skip_non_amazon_ads()
    {
        // Each pass checks the current button: without an Amazon address it advances with
        // wraparound, and the first one with an address ends the loop. With buttons A (no address)
        // and B (address), index 0 moves to 1 and stops. A button with no matching description is
        // left current.
        for (int j = 0; j <= m_internal_ad_buttons.Length; ++j)
        {
            AdDescription internal_ad_description = null;

            for (int i = 0; i < m_ad_descriptions.Length; ++i)
            {
                if (m_internal_ad_buttons[m_current_ad].gameObject == m_ad_descriptions[i].internal_ad_button.gameObject)
                {
                    internal_ad_description = m_ad_descriptions[i];
                    break;
                }
            }

            if (internal_ad_description != null)
            {
                if (internal_ad_description.amazon_address.Length == 0)
                {
                    if (++m_current_ad >= m_internal_ad_buttons.Length)
                    {
                        m_current_ad = 0;
                    }
                }
                else
                {
                    // Ad was to be displayed
                    break;
                }
            }
        }
    }

    public static void set_allow_display(bool allow_display)
    {
        s_allow_display = allow_display;

        // Without an instance, or after removal, only the flag is stored.
        if (s_instance && !s_instance.m_ads_removed && s_instance.m_black_overlay)
        {
            s_instance.m_black_overlay.active = allow_display;
        }
    }

    public static void set_show_internal_ads(bool allow_display)
    {
        s_allow_internal_ads = allow_display;

        if (s_instance && !s_instance.m_ads_removed)
        {
            s_instance.set_black_banner_enabled(!allow_display);
        }
    }

    private void set_black_banner_enabled(bool enabled)
    {
        if (m_black_overlay)
        {
            m_black_overlay.renderer.enabled = enabled;
            // Besides hiding the renderer, a disabled banner is moved 5 units up.
            m_black_overlay.transform.localPosition = enabled ? Vector3.zero : Vector3.up * AMOUNT_TO_MOVE_INACTIVE_BLACK_BANNER;
        }
    }

    public void remove_ads_purchased()
    {
        // Both setters run before m_ads_removed is set, because afterwards they no longer touch
        // the overlay.
        set_allow_display(false);
            
        foreach (ForceDeactivate force_deactivate in m_internal_ad_buttons)
        {
            force_deactivate.stay_disabled = true;
            force_deactivate.gameObject.active = false;
        }

        set_show_internal_ads(true);

        m_ads_removed = true;

        if (m_no_ads_banner)
        {
            m_no_ads_banner.stay_disabled = false;
            // Clearing stay_disabled lets the banner show; its active state follows
            // s_allow_display.
            m_no_ads_banner.gameObject.active = s_allow_display;

            foreach (ForceDeactivate force_deactivate in m_no_ads_banner_items)
            {
                force_deactivate.stay_disabled = false;
                force_deactivate.gameObject.active = s_allow_display;
            }
        }
    }
}
