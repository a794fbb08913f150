using System;
using UnityEngine;

// The player's consent to the privacy policy (GDPR). It is asked with a native dialog and kept in PlayerPrefs as
// the version of the message the player accepted; a newer message version (ABVariables.GDPR_MESSAGE_VERSION)
// asks again, with the update text.
public static class TermsOfServiceManager
{
    private const string ACCEPTED_VERSION_KEY = "TermsOfServiceManager::gdpr_accepted_version";
    private const int NOT_ACCEPTED = -1;

    private const string DIALOG_TITLE = "Privacy Policy";
    private const string BUTTON_ACCEPT = "Accept";
    private const string BUTTON_DECLINE = "Decline";

    private static Action<bool> s_on_gdpr_permission_obtained;
    private static bool s_prompt_showing = false;

    public static bool IsGDPRPermissionGranted
    {
        get { return PlayerPrefs.GetInt(ACCEPTED_VERSION_KEY, NOT_ACCEPTED) >= ABVariables.GDPR_MESSAGE_VERSION.Value; }
    }

    // Tells a listener whether the player accepted: at once if the current message was accepted already, else
    // once the player answers the prompt, which a listener shows if it is not showing yet. Each listener is told once.
    public static event Action<bool> OnGDPRPermissionObtained
    {
        add
        {
            if (value == null)
            {
                return;
            }
            if (IsGDPRPermissionGranted)
            {
                value(true);
                return;
            }
            s_on_gdpr_permission_obtained += value;
            show_prompt();
        }
        remove { s_on_gdpr_permission_obtained -= value; }
    }

    private static void show_prompt()
    {
        if (s_prompt_showing)
        {
            return;
        }
        s_prompt_showing = true;

        bool accepted_before = PlayerPrefs.GetInt(ACCEPTED_VERSION_KEY, NOT_ACCEPTED) != NOT_ACCEPTED;
        string message = accepted_before ? ABVariables.GDPR_UPDATE_TEXT.Value : Application.productName + ABVariables.GDPR_MESSAGE_TEXT.Value;
        string button_decline = ABVariables.GDPR_DECLINE_BUTTON_ENABLED.Value ? BUTTON_DECLINE : string.Empty;

        DeviceUtilities.show_native_dialog(DIALOG_TITLE, message, BUTTON_ACCEPT, button_decline, false, on_accepted, on_declined);
    }

    private static void on_accepted()
    {
        PlayerPrefs.SetInt(ACCEPTED_VERSION_KEY, ABVariables.GDPR_MESSAGE_VERSION.Value);
        PlayerPrefs.Save();
        answer_listeners(true);
    }

    private static void on_declined()
    {
        answer_listeners(false);
    }

    private static void answer_listeners(bool accepted)
    {
        s_prompt_showing = false;
        Action<bool> listeners = s_on_gdpr_permission_obtained;
        s_on_gdpr_permission_obtained = null;
        if (listeners != null)
        {
            listeners(accepted);
        }
    }
}
