using UnityEngine;
using System;

#if !UNITY_5
using Logger = UnityEngine.Debug;
#endif

public class LoggerUtilities_Android {
    // Our AndroidJavaObject wrapper for easy static access.
    static private AndroidJavaObject s_plugin = null;
    static private AndroidJavaObject Instance {
        get {
            if (s_plugin == null) {
                s_plugin = new AndroidJavaObject("com.dalratec.Logger");
            }

            return s_plugin;
        }
    }

    public static void set_log_level(LogLevel level) {
        Instance.CallStatic("set_log_level", (int)level);
    }

    public static void log_msg(LogLevel level, string system, string message, UnityEngine.Object context = null) {
        Instance.CallStatic("log_msg", (int)level, system, message);
    }

    public static void log_raw(LogLevel level, string message, string tag = "") {
        Instance.CallStatic("log_raw", (int)level, message, tag);
    }

    public static void enable_system_logging(string[] system_ids) {
        Instance.CallStatic("enable_system_logging", system_ids);
    }

    public static void disable_system_logging(string[] system_ids) {
        Instance.CallStatic("disable_system_logging", system_ids);
    }
}
