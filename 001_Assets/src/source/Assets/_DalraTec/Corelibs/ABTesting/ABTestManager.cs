using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LeanplumSDK;
using UnityEngine;


// Binds the A/B variables of ABVariables to the A/B service (Leanplum): defines them there with
// their local defaults, starts the service and takes the values it downloads.
public class ABTestManager : Singleton<ABTestManager>
{
    // Which values of the variables: those of the A/B service's dashboard, or the local defaults.
    public enum VariableValueType
    {
        Dashboard,
        Local
    }

    // What the debug menu lists of one variable.
    public class ABVariableData
    {
        public string LeanplumName;
        public string LocalName;
        public object RawValue;
    }

    // Fired once the A/B service has delivered the variables (or answered that it could not).
    public static event Action OnDownloadsFinished;

    private static Dictionary<ABVariableBase, string> s_local_names = null;

    private bool m_initialized = false;
    private bool m_downloads_finished = false;
    private Action<bool> m_on_finished_callback = null;

    // Starts the A/B service for this device; on_finished (may be null) is called with the
    // service's answer once the downloads are done.
    public void initialize(string advertiser_id, Action<bool> on_finished)
    {
        if (m_initialized) {
            if (on_finished != null) {
                if (m_downloads_finished) {
                    on_finished(true);
                }
                else {
                    m_on_finished_callback += on_finished;
                }
            }
            return;
        }
        m_initialized = true;
        m_on_finished_callback = on_finished;

        ABVariables.initialize();

        if (Debug.isDebugBuild) {
            ABVariableFileOverrides.Instance.load_overrides(string.Empty);
        }

        List<ABVariableBase> variables = ABVariableBase.AllVariables;
        for (int i = 0; i < variables.Count; i++) {
            variables[i].define_remote_variable();
        }

        if (!string.IsNullOrEmpty(advertiser_id)) {
            Leanplum.SetDeviceId(advertiser_id);
        }
        Leanplum.VariablesChanged += on_variables_changed_listener;
        Leanplum.Start(on_start_response_listener);
    }

    private void on_variables_changed_listener()
    {
        List<ABVariableBase> variables = ABVariableBase.AllVariables;
        for (int i = 0; i < variables.Count; i++) {
            variables[i].apply_remote_value();
        }
    }

    private void on_start_response_listener(bool success)
    {
        if (m_downloads_finished) {
            return;
        }
        m_downloads_finished = true;

        if (!success) {
            Debug.LogWarning("ABTestManager: the A/B service did not start; the local values are used.");
        }

        Action<bool> callback = m_on_finished_callback;
        m_on_finished_callback = null;
        if (callback != null) {
            callback(success);
        }

        Action handler = OnDownloadsFinished;
        if (handler != null) {
            handler();
        }
    }

    // One entry per declared variable: its A/B service name, its name in ABVariables and the
    // value the dashboard holds for it (the local default while nothing was downloaded).
    public static List<ABVariableData> all_ab_variable_data
    {
        get
        {
            Dictionary<ABVariableBase, string> local_names = get_local_names();
            List<ABVariableBase> variables = ABVariableBase.AllVariables;
            List<ABVariableData> data = new List<ABVariableData>(variables.Count);

            for (int i = 0; i < variables.Count; i++) {
                ABVariableBase variable = variables[i];
                string local_name = null;
                if (!local_names.TryGetValue(variable, out local_name)) {
                    local_name = variable.Name;
                }

                ABVariableData entry = new ABVariableData();
                entry.LeanplumName = variable.Name;
                entry.LocalName = local_name;
                entry.RawValue = to_raw_value(variable.DashboardObject);
                data.Add(entry);
            }
            return data;
        }
    }

    // Arrays are handed out as object[] so that each element can be listed.
    private static object to_raw_value(object value)
    {
        if (value == null) {
            return string.Empty;
        }
        Array array = value as Array;
        if (array != null && !(value is object[])) {
            object[] items = new object[array.Length];
            for (int i = 0; i < array.Length; i++) {
                items[i] = array.GetValue(i);
            }
            return items;
        }
        return value;
    }

    // The names the variables have in ABVariables: the field name, or FIELD[key] for the
    // variables kept in a dictionary.
    private static Dictionary<ABVariableBase, string> get_local_names()
    {
        if (s_local_names != null) {
            return s_local_names;
        }
        s_local_names = new Dictionary<ABVariableBase, string>();

        FieldInfo[] fields = typeof(ABVariables).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        for (int i = 0; i < fields.Length; i++) {
            object field_value = fields[i].GetValue(null);

            ABVariableBase variable = field_value as ABVariableBase;
            if (variable != null) {
                s_local_names[variable] = fields[i].Name;
                continue;
            }

            IDictionary dictionary = field_value as IDictionary;
            if (dictionary == null) {
                continue;
            }
            foreach (DictionaryEntry entry in dictionary) {
                ABVariableBase entry_variable = entry.Value as ABVariableBase;
                if (entry_variable != null) {
                    s_local_names[entry_variable] = fields[i].Name + "[" + entry.Key + "]";
                }
            }
        }
        return s_local_names;
    }
}
