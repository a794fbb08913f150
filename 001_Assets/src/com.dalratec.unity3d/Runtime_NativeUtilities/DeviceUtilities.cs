using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CyleBex.NativeUtilities;

// What the game asks of the device: its ids, permissions, storage, native dialogs. On Android it goes through
// DeviceUtilitiesAndroid and the answers come back through NativeUtilitiesCallbackManager; elsewhere (the editor)
// it answers itself: the ids are made once for this installation and kept in PlayerPrefs, every permission is
// granted and a native dialog is drawn with the immediate-mode GUI.
public static class DeviceUtilities {
    public enum NetworkType {
        Invalid,
        None,
        Wifi,
        Mobile,
        Ethernet,
    }

    private const string ADVERTISER_ID_KEY = "DeviceUtilities::advertiser_id";
    private const string VENDOR_ID_KEY = "DeviceUtilities::vendor_id";
    private const string ADVERTISER_ID_COROUTINE_NAME = "DeviceUtilities.advertiser_id";
    private const float ADVERTISER_ID_POLL_INTERVAL = 1.0f;
    private const string EXTERNAL_STORAGE_FOLDER = "ExternalStorage";

    private static bool s_advertiser_id_requested = false;
    private static string s_advertiser_id = string.Empty;
    private static Action<string> s_on_advertiser_id_obtained;

    private static int s_next_dialog_request_id = 1;
    private static Dictionary<int, Action[]> s_dialog_callbacks = new Dictionary<int, Action[]>();

    private static bool IsAndroid {
        get { return Application.platform == RuntimePlatform.Android; }
    }

    #region Ids

    // A listener that comes after the id was obtained is called at once with it.
    public static event Action<string> OnAdvertiserIDObtained {
        add {
            if (value == null) {
                return;
            }
            request_advertiser_id();
            if (IsAdvertiserIDObtained) {
                value(AdvertiserID);
            } else {
                s_on_advertiser_id_obtained += value;
            }
        }
        remove { s_on_advertiser_id_obtained -= value; }
    }

    public static bool IsAdvertiserIDObtained {
        get {
            request_advertiser_id();
            return !IsAndroid || !string.IsNullOrEmpty(s_advertiser_id);
        }
    }

    // Empty until obtained.
    public static string AdvertiserID {
        get {
            request_advertiser_id();
            return IsAndroid ? s_advertiser_id : get_installation_id(ADVERTISER_ID_KEY);
        }
    }

    public static bool IsAdTrackingEnabled {
        get { return !IsAndroid || DeviceUtilitiesAndroid.is_ad_tracking_enabled(); }
    }

    public static string get_vendor_id() {
        return IsAndroid ? DeviceUtilitiesAndroid.get_vendor_id() : get_installation_id(VENDOR_ID_KEY);
    }

    public static string get_system_info_device_unique_identifier() {
        return IsAndroid ? DeviceUtilitiesAndroid.get_system_info_device_unique_identifier() : SystemInfo.deviceUniqueIdentifier;
    }

    private static void request_advertiser_id() {
        if (s_advertiser_id_requested) {
            return;
        }
        s_advertiser_id_requested = true;

        if (IsAndroid) {
            CoroutineManager.Instance.start_coroutine(typeof(DeviceUtilities), ADVERTISER_ID_COROUTINE_NAME, wait_for_android_advertiser_id());
        }
    }

    // The device looks the id up in the background: ask until it has it.
    private static IEnumerator wait_for_android_advertiser_id() {
        string advertiser_id = DeviceUtilitiesAndroid.get_advertiser_id();
        while (string.IsNullOrEmpty(advertiser_id)) {
            yield return new WaitForSeconds(ADVERTISER_ID_POLL_INTERVAL);
            advertiser_id = DeviceUtilitiesAndroid.get_advertiser_id();
        }

        s_advertiser_id = advertiser_id;
        Action<string> listeners = s_on_advertiser_id_obtained;
        s_on_advertiser_id_obtained = null;
        if (listeners != null) {
            listeners(advertiser_id);
        }
    }

    // An id made once from the device's identifier and the key, then kept in PlayerPrefs under the key.
    private static string get_installation_id(string key) {
        string id = PlayerPrefs.GetString(key, string.Empty);
        if (!string.IsNullOrEmpty(id)) {
            return id;
        }

        using (MD5 md5 = MD5.Create()) {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier + "::" + key));
            id = new Guid(hash).ToString();
        }
        PlayerPrefs.SetString(key, id);
        PlayerPrefs.Save();
        return id;
    }

    #endregion

    #region Storage

    public static string get_internal_storage_path() {
        return IsAndroid ? DeviceUtilitiesAndroid.get_internal_storage_path() : Application.persistentDataPath;
    }

    public static string get_external_storage_path() {
        return IsAndroid ? DeviceUtilitiesAndroid.get_external_storage_path() : Path.Combine(Application.persistentDataPath, EXTERNAL_STORAGE_FOLDER);
    }

    #endregion

    #region Android Permissions

    public static bool is_permission_granted(AndroidDangerousPermissions permission) {
        return !IsAndroid || DeviceUtilitiesAndroid.is_permission_granted(permission);
    }

    // The answer comes through NativeUtilitiesCallbackManager.OnRequestPermissionsResultGranted/Denied.
    public static void check_and_request_permission(AndroidDangerousPermissions permission) {
        // the receiver of the device's answer
        NativeUtilitiesCallbackManager callback_manager = NativeUtilitiesCallbackManager.Instance;
        if (IsAndroid) {
            DeviceUtilitiesAndroid.check_and_request_permission(permission);
            return;
        }

        callback_manager.SendMessage("onRequestPermissionsResultGranted", ((int)permission).ToString());
    }

    #endregion

    #region Dialog Activity

    // A modal dialog with a positive button and, unless button_negative is empty, a negative one; the callback of
    // the button pressed is called (either may be null).
    public static void show_native_dialog(string title, string message, string button_positive, string button_negative,
                                          bool should_negative_be_bold, Action on_positive, Action on_negative) {
        int request_id = s_next_dialog_request_id++;
        s_dialog_callbacks[request_id] = new Action[] { on_positive, on_negative };

        if (IsAndroid) {
            // the receiver of the device's answer
            NativeUtilitiesCallbackManager callback_manager = NativeUtilitiesCallbackManager.Instance;
            DeviceUtilitiesAndroid.show_native_dialog(request_id, title, message, button_positive, button_negative ?? string.Empty, should_negative_be_bold);
            return;
        }

        EditorDialogs.show(request_id, title, message, button_positive, button_negative);
    }

    public static void invoke_native_dialog_callback(int request_id, bool positive_button_clicked) {
        Action[] callbacks;
        if (!s_dialog_callbacks.TryGetValue(request_id, out callbacks)) {
            return;
        }
        s_dialog_callbacks.Remove(request_id);

        Action callback = positive_button_clicked ? callbacks[0] : callbacks[1];
        if (callback != null) {
            callback();
        }
    }

    // The editor's native dialogs: the first one open is drawn as its buttons; a click is answered the way the
    // device answers, through NativeUtilitiesCallbackManager.
    private class EditorDialogs : MonoBehaviour {
        private class Dialog {
            public int request_id;
            public string button_positive;
            public string button_negative;
        }

        private const float BUTTON_WIDTH = 300f;
        private const float BUTTON_HEIGHT = 100f;

        private static EditorDialogs s_instance = null;
        private List<Dialog> m_dialogs = new List<Dialog>();

        public static void show(int request_id, string title, string message, string button_positive, string button_negative) {
            if (s_instance == null) {
                GameObject dialogs_object = new GameObject("DeviceUtilities.EditorDialogs");
                DontDestroyOnLoad(dialogs_object);
                s_instance = dialogs_object.AddComponent<EditorDialogs>();
            }

            Debug.Log("Native dialog: " + title + ": " + message);
            s_instance.m_dialogs.Add(new Dialog {
                request_id = request_id,
                button_positive = button_positive,
                button_negative = button_negative
            });
        }

        private void OnGUI() {
            if (m_dialogs.Count == 0) {
                return;
            }

            Dialog dialog = m_dialogs[0];
            float top = (Screen.height - BUTTON_HEIGHT) * 0.5f;
            if (GUI.Button(new Rect(Screen.width * 0.5f - BUTTON_WIDTH, top, BUTTON_WIDTH, BUTTON_HEIGHT), dialog.button_positive)) {
                answer(dialog, true);
                return;
            }
            if (!string.IsNullOrEmpty(dialog.button_negative) &&
                GUI.Button(new Rect(Screen.width * 0.5f, top, BUTTON_WIDTH, BUTTON_HEIGHT), dialog.button_negative)) {
                answer(dialog, false);
            }
        }

        private void answer(Dialog dialog, bool positive) {
            m_dialogs.Remove(dialog);
            string message_name = positive ? "onGenericDialogButtonClickedPositive" : "onGenericDialogButtonClickedNegative";
            NativeUtilitiesCallbackManager.Instance.SendMessage(message_name, dialog.request_id.ToString());
        }
    }

    #endregion

    // Never returns: the device ends the app; elsewhere it is logged and thrown.
    public static void fatal_assert(string message) {
        if (IsAndroid) {
            DeviceUtilitiesAndroid.fatal_assert(message);
        }

        Debug.LogError("fatal_assert: " + message);
        throw new InvalidOperationException("fatal_assert: " + message);
    }
}
