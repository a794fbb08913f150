/*
 * Wraps static methods of a Java class, reached through one lazily created AndroidJavaObject, and
 * passes arguments straight through. It returns the Java results for device and advertiser ids,
 * storage paths and space, network type, runtime permissions and a generic native dialog. The
 * permission overloads convert the enum to a string via AndroidPermissions and then call the
 * string form. Permission results and dialog clicks don't come back as return values here; they
 * come back later as messages that NativeUtilitiesCallbackManager handles.
 */
using UnityEngine;
using System;
using CyleBex.NativeUtilities;

public class DeviceUtilitiesAndroid {
    public DeviceUtilitiesAndroid() { }

    // Our AndroidJavaObject wrapper for easy static access.
    static private AndroidJavaObject s_plugin = null;
    /// <summary>
    /// The object is created on first use and cached. Every call below is CallStatic, so the object
    /// serves only to name the Java class.
    /// </summary>
    static private AndroidJavaObject Instance {
        get {
            if (s_plugin == null) {
                s_plugin = new AndroidJavaObject("com.dalratec.DeviceUtilities");
            }

            return s_plugin;
        }
    }

    // fatal_assert is a special case. It guarantees that it will never return. as such, if the called function
    // returns then something has gone wrong.
    public static void fatal_assert(string message) {
        // fatal_assert should never return!
        Instance.CallStatic("fatal_assert", message);
    }

    public static string get_vendor_id()
    {
        return Instance.CallStatic<string>("get_vendor_id");
    }

    public static string get_advertiser_id()
    {
        return Instance.CallStatic<string>("get_advertiser_id");
    }

    public static bool is_ad_tracking_enabled()
    {
        return Instance.CallStatic<bool>("is_ad_tracking_enabled");
    }

    /// <summary>
    /// The Java method name drops the get_ prefix used in C#, so both names must be changed
    /// together.
    /// </summary>
    public static string get_system_info_device_unique_identifier() {
      return Instance.CallStatic<string>("system_info_device_unique_identifier");
    }

    public static string get_external_storage_path() {
        return Instance.CallStatic<string>("get_external_storage_path");
    }

    public static string get_internal_storage_path() {
        return Instance.CallStatic<string>("get_internal_storage_path");
    }

    public static void copy_internal_files_to_external_storage(string src_dir_name = null, string dest_dir_name = null) {
        Instance.CallStatic("copy_internal_files_to_external_storage", src_dir_name, dest_dir_name);
    }

    public static long get_available_space(string path) {
        return Instance.CallStatic<long>("get_available_space_in_bytes", path);
    }

    public static long get_total_space(string path) {
        return Instance.CallStatic<long>("get_total_space_in_bytes", path);
    }

    public static bool is_enough_space_available(string path, long bytes_required) {
        return Instance.CallStatic<bool>("is_enough_space_available", path, bytes_required);
    }

    public static DeviceUtilities.NetworkType get_current_network_type() {
        // Maps the returned Java string onto the enum by exact, case-sensitive member name. A
        // null, an unknown name or a failing Java call is caught and yields NetworkType.Invalid,
        // so callers never see an exception from here.
        try {
            return (DeviceUtilities.NetworkType)System.Enum.Parse(typeof(DeviceUtilities.NetworkType), Instance.CallStatic<string>("get_current_network_type"));
        } catch (System.Exception) {
            return DeviceUtilities.NetworkType.Invalid;
        }
    }

    #region Android Permissions

    public static bool is_permission_granted(string permission) {
        return Instance.CallStatic<bool>("is_permission_granted", permission);
    }

    /// <summary>
    /// The enum overload converts the value to its permission string and defers to the string
    /// overload, so both paths reach the same Java method.
    /// </summary>
    public static bool is_permission_granted(AndroidDangerousPermissions permission) {
        return is_permission_granted(AndroidPermissions.get_permission(permission));
    }

    /// <summary>
    /// Returns nothing; the outcome arrives later through the granted or denied messages that
    /// NativeUtilitiesCallbackManager parses.
    /// </summary>
    public static void check_and_request_permission(string permission) {
        Instance.CallStatic("check_and_request_permission", permission);
    }

    public static void check_and_request_permission(AndroidDangerousPermissions permission) {
        check_and_request_permission(AndroidPermissions.get_permission(permission));
    }

    #endregion

    #region Dialog Activity

    /// <summary>
    /// request_id comes back as text in the later click message, which
    /// NativeUtilitiesCallbackManager parses back to an int. An empty button_negative is passed
    /// through unchanged.
    /// </summary>
    public static void show_native_dialog(int request_id, string title, string message, string button_positive, string button_negative="", bool should_negative_be_bold=false) {
        Instance.CallStatic("show_generic_dialog_activity", request_id, title, message, button_positive, button_negative, should_negative_be_bold);
    }

    #endregion

    // Simulate the back button being pressed
    public static void simulate_back_button_press() {
        Instance.CallStatic("simulate_back_button");
    }

    /// <summary>
    /// Works on a copy and flips y against Screen.height. On a screen 1920 pixels tall, Unity point
    /// (100, 300) becomes (100, 1620).
    /// </summary>
    public static Vector2 transform_unity_to_device_coordinates(Vector2 point) {
        // The device's top left is Unity's bottom left.
        // Thus we simply need to invert the y axis.
        Vector2 copy = point;
        copy.y = Screen.height - copy.y;
        return copy;
    }

    public static string get_player_prefs_and_metadata() {
        return Instance.CallStatic<string>("get_player_prefs_and_metadata");
    }
}
