/*
 * Receives string messages sent by name to a persistent GameObject and turns them into typed C#
 * events for version checks, Android permission results and generic dialog button clicks. Callers
 * subscribe through static events whose add and remove accessors go through Instance, so the first
 * subscription finds or creates the receiving object. Each incoming handler parses its string
 * argument, which may be JSON, an integer code or a version string, and raises the matching
 * private delegate only when it has subscribers. The versionCheckFailed message that
 * MarketUtilities sends with SendMessage is one such input. Dialog clicks are handed on to
 * DeviceUtilities by request id instead of being raised as an event.
 */
using UnityEngine;
using System;
using Logger = UnityEngine.Debug;
using CyleBex.NativeUtilities;
using System.Collections.Generic;

public class NativeUtilitiesCallbackManager : MonoBehaviour {
    static NativeUtilitiesCallbackManager s_instance = null;
    /// <summary>
    /// Lazily resolves the singleton: it reuses a GameObject already named after this type's full
    /// name or else creates one, then reuses or adds the component and keeps the object across
    /// scene loads. The fixed name is what lets name-based messages find this receiver.
    /// </summary>
    public static NativeUtilitiesCallbackManager Instance {
        get {
            if (s_instance == null) {
                string name = typeof(NativeUtilitiesCallbackManager).ToString();
                GameObject gameobject = GameObject.Find(name);
                if (gameobject == null) {
                    gameobject = new GameObject(name);
                }
                s_instance = gameobject.GetComponent<NativeUtilitiesCallbackManager>();
                if (s_instance == null) {
                    s_instance = gameobject.AddComponent<NativeUtilitiesCallbackManager>();
                }
                DontDestroyOnLoad(gameobject);
            }
            return s_instance;
        }
    }

    void Awake() {
        DontDestroyOnLoad(this);
    }

    #region Version Check

    /// <summary>
    /// Each static event stores its handlers on the singleton, so adding or removing any handler
    /// creates Instance, and the handlers live only as long as that object does.
    /// </summary>
    public static event Action<string> OnVersionCheckFailed {
        add { Instance.on_version_check_failed += value; }
        remove { Instance.on_version_check_failed -= value; }
    }
    private Action<string> on_version_check_failed;

    public static event Action OnVersionCheckNoNewVersion {
        add { Instance.on_version_check_no_new_version += value; }
        remove { Instance.on_version_check_no_new_version -= value; }
    }
    private Action     on_version_check_no_new_version;

    public static event Action<VersionDetails> OnVersionCheckNewVersionAvailable {
        add { Instance.on_version_check_new_version_available += value; }
        remove { Instance.on_version_check_new_version_available -= value; }
    }
    private Action<VersionDetails>  on_version_check_new_version_available;

    public static event Action<bool> OnVersionCheckDidShowNativeDialog {
        add { Instance.on_version_check_did_show_native_dialog += value; }
        remove { Instance.on_version_check_did_show_native_dialog -= value; }
    }
    private Action<bool>  on_version_check_did_show_native_dialog;

    public static event Action<string> OnVersionCheckUserAttemptedDownload {
        add { Instance.on_version_check_user_attempted_download += value; }
        remove { Instance.on_version_check_user_attempted_download -= value; }
    }
    private Action<String>  on_version_check_user_attempted_download;

    public static event Action<string> OnVersionCheckUserRequestedReminder {
        add { Instance.on_version_check_user_requested_reminder += value; }
        remove { Instance.on_version_check_user_requested_reminder -= value; }
    }
    private Action<string>  on_version_check_user_requested_reminder;

    public static event Action<string> OnVersionCheckUserIgnoredUpdate {
        add { Instance.on_version_check_user_ignored_update += value; }
        remove { Instance.on_version_check_user_ignored_update -= value; }
    }
    private Action<string>   on_version_check_user_ignored_update;

    /// <summary>
    /// The handlers from here on are reached by method name as SendMessage targets, so renaming one
    /// breaks its sender even though no C# code calls it.
    /// </summary>
    void versionCheckFailed(string error) {
        if (on_version_check_failed != null) {
            on_version_check_failed(error);
        }
    }

    /// <summary>
    /// The string argument is ignored, and the event carries no payload.
    /// </summary>
    void versionCheckNoNewVersion(string unused) {
        if (on_version_check_no_new_version != null) {
            on_version_check_no_new_version();
        }
    }

    /// <summary>
    /// Only the Version and ReleaseNotes keys are read; other keys are skipped, and a non-string
    /// value becomes null through the as cast. For example,
    /// {"Version":"2.1","ReleaseNotes":"Fixes"} yields VersionDetails with both fields set. JSON
    /// that fails to parse is routed to versionCheckFailed with a fixed message instead.
    /// </summary>
    void versionCheckNewVersionAvailable(string json) {
        Dictionary<string, object> dict = json.dictionary_from_json();
        if (dict != null) {
            var version_details = new VersionDetails();
            foreach (var pair in dict) {
                if (pair.Key == "Version") {
                    version_details.Version = pair.Value as string;
                    continue;
                }

                if (pair.Key == "ReleaseNotes") {
                    version_details.ReleaseNotes = pair.Value as string;
                    continue;
                }
            }
            
            if (on_version_check_new_version_available != null) {
                on_version_check_new_version_available(version_details);
            }
        } else {
            var error_message = "Failed to parse JSON for version details!";
            versionCheckFailed(error_message);
        }
    }

    /// <summary>
    /// Raises the event only when a DidShow key holds a boolean, and passes that value on. A
    /// non-boolean DidShow, a missing key or JSON that fails to parse raises nothing.
    /// </summary>
    void versionCheckDidShowNativeDialog(string json) {
        string error_message = null;

        Dictionary<string, object> dict = json.dictionary_from_json();
        if (dict != null) {
            foreach (var pair in dict) {
                if (pair.Key == "DidShow") {
                    // The parsed value must be a boxed bool for the cast below, so a string such
                    // as "true" falls through to the else branch.
                    if (pair.Value is System.Boolean) {
                        // Only one relevant key, so return as soon as we find it.
                        if (on_version_check_did_show_native_dialog != null) {
                            on_version_check_did_show_native_dialog((bool)pair.Value);
                        }
                        return;
                    } else {
                        error_message = "Value for key 'DidShow' was not a bool!";
                        break;
                    }
                }
            }
        } else {
            error_message = "Failed to parse JSON for versionCheckDidShowNativeDialog!";
        }
    }

    void versionCheckUserAttemptedDownload(string version) {
        if (on_version_check_user_attempted_download != null) {
            on_version_check_user_attempted_download(version);
        }
    }

    void versionCheckUserRequestedReminder(string version) {
        if (on_version_check_user_requested_reminder != null) {
            on_version_check_user_requested_reminder(version);
        }
    }

    void versionCheckUserIgnoredUpdate(string version) {
        if (on_version_check_user_ignored_update != null) {
            on_version_check_user_ignored_update(version);
        }
    }

    #endregion

    #region Android Permissions

    public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultGranted {
        add { Instance.on_request_permissions_result_granted += value; }
        remove { Instance.on_request_permissions_result_granted -= value; }
    }
    private Action<AndroidDangerousPermissions> on_request_permissions_result_granted;

    public static event Action<AndroidDangerousPermissions> OnRequestPermissionsResultDenied {
        add { Instance.on_request_permissions_result_denied += value; }
        remove { Instance.on_request_permissions_result_denied -= value; }
    }
    private Action<AndroidDangerousPermissions>   on_request_permissions_result_denied;

    /// <summary>
    /// Granted and denied messages share one parser and differ only in the flag that picks which
    /// event is raised.
    /// </summary>
    private void onRequestPermissionsResultGranted(string permission_code) {
        on_request_permissions_result_internal(permission_code, true);
    }

    private void onRequestPermissionsResultDenied(string permission_code) {
        on_request_permissions_result_internal(permission_code, false);
    }

    /// <summary>
    /// The permission arrives as decimal text, and text that doesn't parse as Int32 ends the call
    /// with no event raised. A parsed code is mapped through AndroidPermissions.get_permission to
    /// the enum value handed to subscribers.
    /// </summary>
    private void on_request_permissions_result_internal(string permission_code, bool granted) {
        Int32 code;
        if (Int32.TryParse(permission_code, out code) == false) {
            var error_message = string.Format("NativeUtilitiesCallbackManager: on_request_permissions_result_internal: Granted: {0}, Unexpected permission code: {1}", granted, permission_code);
            return;
        }

        if (granted) {
            if (on_request_permissions_result_granted != null) {
                on_request_permissions_result_granted(AndroidPermissions.get_permission(code));
            }
        } else {
            if (on_request_permissions_result_denied != null) {
                on_request_permissions_result_denied(AndroidPermissions.get_permission(code));
            }
        }
    }

    #endregion

    #region Dialog Activity

    private void onGenericDialogButtonClickedPositive(string request_id) {
        on_generic_dialog_button_clicked_internal(request_id, true);
    }

    private void onGenericDialogButtonClickedNegative(string request_id) {
        on_generic_dialog_button_clicked_internal(request_id, false);
    }

    /// <summary>
    /// Expects the request id as decimal text, matching the int that show_native_dialog takes. Text
    /// that isn't an Int32 returns before DeviceUtilities is called, so that click is dropped.
    /// </summary>
    private void on_generic_dialog_button_clicked_internal(string request_id, bool positive_button_clicked) {
        Int32 code;
        if (Int32.TryParse(request_id, out code) == false) {
            var error_message = string.Format("NativeUtilitiesCallbackManager: on_generic_dialog_button_clicked_internal: Positive clicked: {0}, Unexpected request_id: {1}", positive_button_clicked, request_id);
            return;
        }

        // Wire into DeviceUtilities to handle buttonClick callbacks
        DeviceUtilities.invoke_native_dialog_callback(code, positive_button_clicked);
    }
}
#endregion
