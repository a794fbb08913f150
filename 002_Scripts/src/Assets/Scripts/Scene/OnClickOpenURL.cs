/*
 * When clicked, opens the privacy policy, the terms of service or a configured link, but only
 * while NetworkStateManager reports a connection. Otherwise it asks GameUIManager to show its
 * no-internet message.
 */
using UnityEngine;

public class OnClickOpenURL : OnClickBase
{
    private enum URLType
    {
        Other,
        PrivacyPolicy,
        TermsOfService,
    }

    [SerializeField]
    private string m_other_url = null;

    [SerializeField]
    private URLType m_url_type = URLType.PrivacyPolicy;
    
    public void OnClick()
    {
        if (!NetworkStateManager.is_connected())
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager != null)
            {
                game_ui_manager.display_no_internet_connection_message();
            }
            return;
        }
        
        // This is set before the URL is chosen, so it is also set when the Other type has an empty
        // link and nothing opens.
        SessionManager.start_new_session_on_resume = true;

        if (m_url_type == URLType.PrivacyPolicy)
        {
            Application.OpenURL(URLData.PrivacyPolicyURL);
        }
        else if (m_url_type == URLType.TermsOfService)
        {
            Application.OpenURL(URLData.TermsOfServiceURL);
        }
        else if(m_url_type == URLType.Other)
        {
            if (!string.IsNullOrEmpty(m_other_url))
            {
                Application.OpenURL(m_other_url);
            }
        }
    }
}
