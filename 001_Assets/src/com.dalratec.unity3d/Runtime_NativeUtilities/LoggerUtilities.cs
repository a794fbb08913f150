/// <summary>
/// Forwards logging calls to the Android logger wrapper, adjusting some arguments first. log_raw
/// prefixes a non-empty tag to the message, giving "Net: timeout" for tag "Net", and the enable and
/// disable calls replace a null id array with an empty one before the Java call.
/// </summary>
public class LoggerUtilities {
    public static void set_log_level(LogLevel level) {
        LoggerUtilities_Android.set_log_level(level);
    }

    public static void log_msg(LogLevel level, string system, string message, UnityEngine.Object context = null) {
        LoggerUtilities_Android.log_msg(level, system, message, context);
    }

    /// <summary>
    /// After being prefixed, the tag is still passed separately, so the Java side receives it
    /// twice.
    /// </summary>
    public static void log_raw(string message, string tag="", LogLevel level=LogLevel.LogVerbose) {
        if (string.IsNullOrEmpty(tag) == false) {
            message = tag + ": " + message;
        }

        LoggerUtilities_Android.log_raw(level, message, tag);
    }

    public static void enable_system_logging(string[] system_ids) {
        if (system_ids == null) {
            // Treat null as empty, to be nice
            system_ids = new string[] {};
        }
        LoggerUtilities_Android.enable_system_logging(system_ids);
    }

    public static void disable_system_logging(string[] system_ids) {
        if (system_ids == null) {
            // Treat null as empty, to be nice
            system_ids = new string[] {};
        }
        LoggerUtilities_Android.disable_system_logging(system_ids);
    }
}
