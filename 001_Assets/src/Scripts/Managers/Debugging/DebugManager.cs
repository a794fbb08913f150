/*
 * Per-system logging and assertions. Each level method tags a message with a system id and drops
 * it if the id matches the ignore list. Otherwise it appends the calling method's name, found from
 * the stack, raises OnLogEvent and hands the message to LoggerUtilities. The ignore list, the log
 * level and the event handlers are static state shared by every caller, and changes to the list
 * and the level are passed on to LoggerUtilities as they are made. The Conditional attributes
 * remove calls to the log and assert methods unless DEBUG or UNITY_EDITOR is defined;
 * log_automation, the ignore-list methods and the stack helpers stay in every build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Simple debug class with per-system logging that can be switched on and off.
/// Logs will be clipped out for a non-debug build.
/// </summary>
public class DebugManager
{
    public const string CYLEBEX_IDENTIFIER = "CyleBex";
    /// <summary>
    /// Used as the system id by the overloads that take no system_id, so an ignore entry such as
    /// "CyleBex.*" silences all of them.
    /// </summary>
    public const string SYSTEM_IDENTIFIER = CYLEBEX_IDENTIFIER + ".DebugManager";
    public const string DEFAULT_SYSTEM_IDENTIFIER = "Default";

    /// <summary>
    /// Stripped from the ignore list after every disable call: a null entry would make
    /// system_string_comparison throw when it calls StartsWith on it.
    /// </summary>
    private static readonly string[] INVALID_SYSTEM_IDS = new string[]
    {
        string.Empty,
        null
    };

    /// <summary>
    /// Starts at LogError and is raised to LogVerbose by the static constructor in debug builds.
    /// internal_log never reads it; it only matters through the copy the setter pushes to
    /// LoggerUtilities.
    /// </summary>
    private static LogLevel s_log_level = LogLevel.LogError;

    /// <summary>
    /// Invoked before LoggerUtilities sees the message, with the system already filtered and the
    /// caller name already appended.
    /// </summary>
    private static Action<LogLevel, string> s_on_log_event = null;
    /// <summary>
    /// Set before the lookup so the reflection search runs at most once; if it finds nothing, later
    /// calls do nothing.
    /// </summary>
    private static bool s_automation_log_method_load_attempted = false;
    private static System.Reflection.MethodInfo s_automation_log_method = null;

    /// <summary>
    /// this is an ignore list
    /// system entries in this dictionary have logging ignored
    /// 
    /// this is used to allow some systems to have more verbose logging,
    /// while disabling messages from systems that are too verbose to the point
    /// of annoying whoever is trying to search for something in the log
    /// </summary>
    private static HashSet<string> s_disabled_systems = new HashSet<string>();

    /// <summary>
    /// Runs before the class is first used, so in debug builds LoggerUtilities gets LogVerbose
    /// before any message is logged.
    /// </summary>
    static DebugManager()
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            LogLevel = LogLevel.LogVerbose;
        }
    }

    public static LogLevel LogLevel
    {
        get
        {
            return s_log_level;
        }
        set
        {
            s_log_level = value;
            LoggerUtilities.set_log_level(s_log_level);
        }
    }

    public static event Action<LogLevel, string> OnLogEvent
    {
        add
        {
            s_on_log_event += value;
        }
        remove
        {
            s_on_log_event -= value;
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log(LogLevel level, string message, UnityEngine.Object context = null)
    {
        log(level, SYSTEM_IDENTIFIER, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log(LogLevel level, string system_id, string message, UnityEngine.Object context = null)
    {
        // Passes 3 instead of internal_log's default 2, which moves the reported caller one frame
        // further up the stack.
        internal_log(level, system_id, message, context, 3);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private static void internal_log(LogLevel level, string system_id, string message, UnityEngine.Object context = null, int stack_unwinds = 2)
    {
        // Filtering comes before the stack walk, so messages from ignored systems never build a
        // StackTrace.
        if (!is_system_enabled(system_id))
        {
            return;
        }

        // With stack_unwinds 2, get_method_base reads frame 4: frames 0 to 2 are get_method_base,
        // get_qualified_function_name and internal_log, frame 3 is internal_log's caller and frame
        // 4 is that caller's caller. The name goes on a new line as Type::Method, or the line is
        // empty if there is no such frame.
        message += "\n" + get_qualified_function_name(stack_unwinds);

        if (s_on_log_event != null)
        {
            s_on_log_event.Invoke(level, message);
        }

        LoggerUtilities.log_msg(level, system_id, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_verbose(string message, UnityEngine.Object context = null)
    {
        log_verbose(SYSTEM_IDENTIFIER, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_verbose(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogVerbose, system_id, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_debug(string message, UnityEngine.Object context = null)
    {
        log_debug(SYSTEM_IDENTIFIER, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_debug(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogDebug, system_id, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_warning(string message, UnityEngine.Object context = null)
    {
        log_warning(SYSTEM_IDENTIFIER, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_warning(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogWarning, system_id, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_error(string message, UnityEngine.Object context = null)
    {
        log_error(SYSTEM_IDENTIFIER, message, context);
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void log_error(string system_id, string message, UnityEngine.Object context = null)
    {
        internal_log(LogLevel.LogError, system_id, message, context);
    }

    /// <summary>
    /// Not Conditional, so it runs in every build; it forwards the message to a public static
    /// method named log on a type named Automation, found by reflection on first use.
    /// </summary>
    public static void log_automation(string message)
    {
        try
        {
            if (!s_automation_log_method_load_attempted)
            {
                s_automation_log_method_load_attempted = true;
                // A name without assembly qualification is only looked up in the calling assembly
                // and the core library, so the type must live there to be found.
                Type automation_type = Type.GetType("Automation");
                if (automation_type == null)
                {
                    return;
                }

                s_automation_log_method = automation_type.GetMethod("log", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                if (s_automation_log_method == null)
                {
                    return;
                }
            }

            if (s_automation_log_method != null)
            {
                // The target must take two parameters, with null passed as the second; any
                // exception, from a signature mismatch or from inside the target, is swallowed by
                // the catch below.
                s_automation_log_method.Invoke(null, new object[] { message, null });
            }
        }
        catch (Exception)
        {
            // ok
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void assert(bool test_value, object error_message = null, UnityEngine.Object context_object = null)
    {
        if (!test_value)
        {
            string msg = null;
            if (error_message != null)
            {
                msg = error_message.ToString();
            }

            if (string.IsNullOrEmpty(msg))
            {
                msg = "Debug Assertion Failed!";
            }

            // While unit tests run, a failed assertion is ignored entirely, so tests are not
            // stopped by fatal_assert.
            if (UnitTest.UnitTestManager.IsUnitTestingActive)
            {
                return;
            }

            DeviceUtilities.fatal_assert(msg);
        }
    }

    /// <summary>
    /// if you pass null, an empty array or a single empty string, then everything will be logged
    /// otherwise the given systems are removed from the ignore list
    /// </summary>
    /// <param name="system_ids">an array of system ids to allow logging</param>
    public static void enable_system_logging(params string[] system_ids)
    {
        // null becomes an empty array so the length check treats it as "enable everything";
        // LoggerUtilities then receives the empty array.
        if (system_ids == null)
        {
            system_ids = new string[] { };
        }

        if (system_ids.Length == 0
            || (system_ids.Length == 1 && string.IsNullOrEmpty(system_ids[0])))
        {
            s_disabled_systems.Clear();
        }
        else
        {
            // Only exact strings are removed: with {"Net*", "UI"} disabled, enabling "NetSync"
            // removes nothing, while enabling "Net*" removes that pattern.
            s_disabled_systems.ExceptWith(system_ids);
        }

        LoggerUtilities.enable_system_logging(system_ids);
    }

    /// <summary>
    /// if you pass an empty array or null nothing happens
    /// 
    /// empty strings and nulls are invalid ids
    /// </summary>
    public static void disable_system_logging(params string[] system_ids)
    {
        if (system_ids == null
            || system_ids.Length == 0)
        {
            return;
        }

        s_disabled_systems.UnionWith(system_ids);
        s_disabled_systems.ExceptWith(INVALID_SYSTEM_IDS);

        LoggerUtilities.disable_system_logging(system_ids);
    }

    public static bool is_system_enabled(string system_id)
    {
        // Scans every ignore entry, and a single match disables the system. Wildcard entries call
        // string methods on system_id, so it must be non-null once any such entry exists.
        return !s_disabled_systems.Any(x => system_string_comparison(x, system_id));
    }

    private static bool system_string_comparison(string disabled_system, string system_id)
    {
        // A leading * asks for ends-with and a trailing * for starts-with, and both together ask
        // for contains. Examples: "*Net*" matches "CyleBex.Network", "*UI" matches "ShopUI",
        // "CyleBex.*" matches "CyleBex.DebugManager", and "Default" matches only "Default".
        bool wants_ends_with = disabled_system.StartsWith("*");
        bool wants_starts_with = disabled_system.EndsWith("*");

        // Trim removes every leading and trailing *, so a lone "*" becomes empty and, with both
        // flags set, Contains("") matches any id and silences everything.
        string msg = disabled_system.Trim('*');
        if (wants_ends_with && wants_starts_with)
        {
            return system_id.Contains(msg);
        }
        else if (wants_ends_with)
        {
            return system_id.EndsWith(msg);
        }
        else if (wants_starts_with)
        {
            return system_id.StartsWith(msg);
        }

        return msg == system_id;
    }

    private static string get_function_name(int num_stack_rewinds = 0)
    {
        string function_name = string.Empty;

        System.Reflection.MethodBase method = get_method_base(num_stack_rewinds);
        if (method != null)
        {
            function_name = method.Name;
        }

        return function_name;
    }

    private static string get_qualified_function_name(int num_stack_rewinds = 0)
    {
        string function_name = string.Empty;

        System.Reflection.MethodBase method = get_method_base(num_stack_rewinds);
        if (method != null)
        {
            function_name = method.DeclaringType.Name + "::" + method.Name;
        }

        return function_name;
    }

    private static System.Reflection.MethodBase get_method_base(int num_stack_rewinds)
    {
        // Frame 0 is get_method_base and frame 1 is the name helper that called it, so 2 +
        // num_stack_rewinds skips those two plus num_stack_rewinds more frames.
        System.Diagnostics.StackFrame frame = new System.Diagnostics.StackTrace().GetFrame(2 + num_stack_rewinds);
        if (frame != null)
        {
            return frame.GetMethod();
        }

        return null;
    }

    public static string get_current_stack_trace(int num_stack_rewinds = 1)
    {
        StringBuilder sb = new StringBuilder();

        // Skipping 1 frame by default leaves this method out of the trace; true asks for file and
        // line information.
        System.Diagnostics.StackTrace current_stack = new System.Diagnostics.StackTrace(num_stack_rewinds, true);

        for (int i = 0; i < current_stack.FrameCount; i++)
        {
            System.Diagnostics.StackFrame frame = current_stack.GetFrame(i);
            System.Reflection.MethodBase method = frame.GetMethod();

            sb.Append("  ");
            sb.Append(method.DeclaringType);
            sb.Append("::");
            sb.Append(method.Name);
            sb.Append(" in ");
            // File and line come from debug symbols; without them the file part is empty and the
            // line is 0.
            sb.Append(frame.GetFileName());
            //For displaying file path
            sb.Append(":");
            sb.Append(frame.GetFileLineNumber());//For displaying File line Number.
            sb.Append("\n");
        }

        return sb.ToString();
    }
}
