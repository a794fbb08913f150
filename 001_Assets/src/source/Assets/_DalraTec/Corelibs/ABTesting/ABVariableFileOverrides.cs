using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;


// Debug help for the A/B variables, through JSON files in the persistent data folder
// (an object of A/B service name -> value):
// - an overrides file, read at start, whose values override the variables locally;
// - exports of the variables' state (dashboard values or local defaults), in the same form,
//   so that an export can be edited and put in place as the overrides file.
public class ABVariableFileOverrides
{
    public const string OVERRIDES_FILE_NAME = "ab_variable_overrides.json";

    private static ABVariableFileOverrides s_instance = null;

    public static ABVariableFileOverrides Instance
    {
        get
        {
            if (s_instance == null) {
                s_instance = new ABVariableFileOverrides();
            }
            return s_instance;
        }
    }

    private static string get_data_path(string file_name)
    {
        return Path.Combine(Application.persistentDataPath ?? string.Empty, file_name);
    }

    // Reads the overrides file (the default one when path is empty) and overrides the variables
    // it names. Returns the number of variables overridden.
    public int load_overrides(string path)
    {
        if (string.IsNullOrEmpty(path)) {
            path = get_data_path(OVERRIDES_FILE_NAME);
        }
        if (!File.Exists(path)) {
            return 0;
        }

        int count = 0;
        try {
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path))) {
                if (document.RootElement.ValueKind != JsonValueKind.Object) {
                    Debug.LogWarning("ABVariableFileOverrides: " + path + " does not hold a JSON object.");
                    return 0;
                }

                foreach (JsonProperty property in document.RootElement.EnumerateObject()) {
                    ABVariableBase variable = ABVariableBase.find(property.Name);
                    if (variable == null) {
                        Debug.LogWarning("ABVariableFileOverrides: no A/B variable named '" + property.Name + "'.");
                        continue;
                    }

                    object value = null;
                    try {
                        value = JsonSerializer.Deserialize(property.Value.GetRawText(), variable.ValueType);
                    }
                    catch (JsonException) {
                        value = null;
                    }
                    if (value == null) {
                        Debug.LogWarning("ABVariableFileOverrides: '" + property.Name + "' needs a value of type " + variable.ValueType.Name + ".");
                        continue;
                    }
                    variable.set_override(value);
                    count++;
                }
            }
        }
        catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException) {
            Debug.LogError("ABVariableFileOverrides: cannot read " + path + ": " + e.Message);
            return count;
        }

        Debug.Log("ABVariableFileOverrides: " + count + " A/B variables overridden from " + path);
        return count;
    }

    // Writes the values of every variable (those of the dashboard or the local defaults) to path,
    // or to a file of the persistent data folder when path is empty. Returns the path written.
    public string export_variable_state(string path, ABTestManager.VariableValueType type)
    {
        if (string.IsNullOrEmpty(path)) {
            path = get_data_path("ab_variables_" + type.ToString().ToLowerInvariant() + ".json");
        }

        SortedDictionary<string, object> state = new SortedDictionary<string, object>(StringComparer.Ordinal);
        List<ABVariableBase> variables = ABVariableBase.AllVariables;
        for (int i = 0; i < variables.Count; i++) {
            ABVariableBase variable = variables[i];
            state[variable.Name] = (type == ABTestManager.VariableValueType.Dashboard) ? variable.DashboardObject : variable.DefaultObject;
        }

        JsonSerializerOptions options = new JsonSerializerOptions();
        options.WriteIndented = true;
        string json = JsonSerializer.Serialize(state, options);

        try {
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory)) {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(path, json);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
            Debug.LogError("ABVariableFileOverrides: cannot write " + path + ": " + e.Message);
            return null;
        }

        Debug.Log("ABVariableFileOverrides: " + variables.Count + " A/B variables (" + type + ") exported to " + path);
        return path;
    }
}
