/*
 * Attributes the debug menu scans by reflection: one marks classes to search, and the other gives
 * a marked method its main-menu label, priority and allowed states.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class DebugMenuMainFunctionClass : Attribute
{
    public DebugMenuMainFunctionClass() : base()
    {
    }
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class DebugMenuMainFunction : Attribute
{
    public DebugMenuMainFunction(string label, int priority, params string[] allowed_states)
    {
        Priority = priority;
        Label = label;
        // A missing or empty state list becomes an empty list, so AllowedStates is not null after
        // construction.
        AllowedStates = allowed_states.is_null_or_empty() ? new List<string>() : allowed_states.ToList();
    }

    public string Label
    {
        get;
        set;
    }

    public int Priority
    {
        get;
        set;
    }

    public List<string> AllowedStates
    {
        get;
        set;
    }
}
