using UnityEngine;

/// <summary>
/// Static wrappers over the Java class com.dalratec.MarketUtilities; the Java object is created on
/// first use.
/// </summary>
public class MarketUtilities {
    public MarketUtilities() {}

    // Our AndroidJavaObject wrapper for easy static access.
    static private AndroidJavaObject s_plugin = null;
    static private AndroidJavaObject Instance {
        get {
            if (s_plugin == null) {
                s_plugin = new AndroidJavaObject("com.dalratec.MarketUtilities");
            }
            
            return s_plugin;
        }
    }

    public static void launch_application(string package_name, string market_url) {
        Instance.CallStatic("launch_application", package_name, true, false); // Last false parmater is for not using market protocol if market present.
    }

    public static bool is_application_installed(string package_name) {
        return Instance.CallStatic<bool>("is_application_installed", package_name);
    }

    public static void perform_update_check() {
        // Immediately return a failure for Unsupported Platform configurations
        if (NativeUtilitiesCallbackManager.Instance != null) {
            // No update check runs on Android. Failure is reported by method name through the
            // callback manager, so OnVersionCheckFailed subscribers get this text.
            NativeUtilitiesCallbackManager.Instance.SendMessage("versionCheckFailed", "Update checking not currently supported on Android!");
            return;
        }
    }
    
    public static void set_use_native_update_dialog(bool should_use_native_dialog) {
    }

    /// <summary>
    /// No ignored version is kept on this platform, so this always returns null.
    /// </summary>
    public static string get_ignored_version() {
        return null;
    }

    public static void reset_ignored_version() {
    }
}
