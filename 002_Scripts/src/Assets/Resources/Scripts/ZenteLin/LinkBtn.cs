/*
 * Rewards the player with consumables when this button is tapped, runs its configured action, and
 * reports the tap to the singleton LinkBtnManager. The manager then marks this identifier as used,
 * destroys the copy on screen and looks for the next button to show. Start finds the manager and
 * attaches the tap handler to a UIButton on the same object. The manager reads the identifier and
 * priority through the getters.
 */
using UnityEngine;

/// <summary>
/// A unique Link Button state
/// </summary>
public class LinkBtn : MonoBehaviour
{
    private const string LIKE_US_URL = "http://www.facebook.com/pages/Example-Studio/000000000000000";

    [SerializeField]
    string m_identifier = "";

    public enum LinkBtnBehavior { RATE_US, LIKE_US, NONE}
    [SerializeField]
    LinkBtnBehavior m_behavior = LinkBtnBehavior.NONE;

    [SerializeField]
    float m_priority;

    [SerializeField] 
    int m_consumables_rewarded;
    
    LinkBtnManager m_link_button_mgr;

    public void Start()
    {
        m_link_button_mgr = LinkBtnManager.get_instance();
        if (m_link_button_mgr == null)
        {
            Debug.LogWarning("Link button manager could not be found for LinkBtnHelper!");
        }

        UIButton btn = gameObject.GetComponent<UIButton>();
        if (btn)
        {
            btn.AddInputDelegate(link_button_used);
        }
    }

    public string get_identifier() { return m_identifier; }
    public float get_priority() { return m_priority; }
    public int get_consumables_rewarded() { return m_consumables_rewarded; }
    public LinkBtnBehavior get_behavior() { return m_behavior; }

    void go_to_URL()
    {
        // The web page is only opened when some network is reachable; otherwise the tap still
        // rewards and is still reported as used.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            Application.OpenURL(LIKE_US_URL);
        }
    }

    public void link_button_used(ref POINTER_INFO ptr)
    {
        // Pointer events other than a tap are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            Player player = Player.get_instance();
            if (player)
            {
                // The reward is granted on every tap, before the behaviour runs and whether or not
                // it succeeds.
                player.increment_current_consumable(m_consumables_rewarded, false);
            }

            switch (m_behavior)
            {
                case LinkBtnBehavior.RATE_US:
                    EtceteraAndroid.askForReviewNow("Rate Us", "Would you like to rate us now?", Platforms.IsAmazon);
                    break;
                case LinkBtnBehavior.LIKE_US:
                    go_to_URL();
                    break;
                default:
                    break;
            }

            // The manager can be missing if Start could not find it; in that case the tap is not
            // recorded as used.
            if (m_link_button_mgr)
            {
                m_link_button_mgr.link_button_used(m_identifier);
            }
        }
    }
}
