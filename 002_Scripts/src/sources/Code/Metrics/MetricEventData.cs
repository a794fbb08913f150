/*
 * Carries one metrics event from callers to Metrics and its adapters. Every missing string becomes
 * empty, and the event keeps its own copy of the data dictionary. The shorter constructors all
 * chain to the full one and pass null for the taxonomy levels they leave out. Numeric values
 * become invariant-culture text, so 1.5 is "1.5" whatever the device locale. with_global_data
 * builds a new event rather than changing this one.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One metrics event: its name, its place in the event taxonomy (phylum, class, order; each may be empty),
/// its data and an optional value.
/// </summary>
public class MetricEventData
{
    public string EventName { get; private set; }
    public string Phylum { get; private set; }
    public string ClassName { get; private set; }
    public string Order { get; private set; }
    public Dictionary<string, string> Data { get; private set; }
    public string Value { get; private set; }

    public MetricEventData(string event_name, Dictionary<string, string> data)
        : this(event_name, null, null, null, data, null)
    {
    }

    public MetricEventData(string event_name, string phylum, Dictionary<string, string> data = null)
        : this(event_name, phylum, null, null, data, null)
    {
    }

    public MetricEventData(string event_name, string phylum, Dictionary<string, string> data, double value)
        : this(event_name, phylum, null, null, data, value.ToString(CultureInfo.InvariantCulture))
    {
    }

    public MetricEventData(string event_name, string phylum, string class_name, Dictionary<string, string> data)
        : this(event_name, phylum, class_name, null, data, null)
    {
    }

    public MetricEventData(string event_name, string phylum, string class_name, string order, Dictionary<string, string> data)
        : this(event_name, phylum, class_name, order, data, null)
    {
    }

    public MetricEventData(string event_name, string phylum, string class_name, string order, Dictionary<string, string> data, double value)
        : this(event_name, phylum, class_name, order, data, value.ToString(CultureInfo.InvariantCulture))
    {
    }

    public MetricEventData(string event_name, string phylum, string class_name, string order, Dictionary<string, string> data, string value)
    {
        EventName = event_name ?? string.Empty;
        Phylum = phylum ?? string.Empty;
        ClassName = class_name ?? string.Empty;
        Order = order ?? string.Empty;
        // Copying the entries means later changes to the caller's dictionary don't reach the
        // event, and a null dictionary gives an empty one.
        Data = data != null ? new Dictionary<string, string>(data) : new Dictionary<string, string>();
        Value = value ?? string.Empty;
    }

    /// <summary>
    /// A copy of this event whose data also holds the global event data (the event's own entries win).
    /// </summary>
    public MetricEventData with_global_data(Dictionary<string, string> global_data)
    {
        // Global entries go in first and the event's own entries overwrite them: with global
        // {"Build":"A"} and event {"Build":"B"}, the copy holds "B".
        var data = new Dictionary<string, string>(global_data);
        foreach (KeyValuePair<string, string> entry in Data)
        {
            data[entry.Key] = entry.Value;
        }

        // The full constructor copies the merged dictionary once more, so the returned event
        // shares no dictionary with this one.
        return new MetricEventData(EventName, Phylum, ClassName, Order, data, Value);
    }
}
