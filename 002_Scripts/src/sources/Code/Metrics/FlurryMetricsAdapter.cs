using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Metrics back-end that sends the game's events to Flurry, each with its taxonomy, value and the user id.
/// In test mode events are only logged. Random sampling keeps a share of devices: a device falls in a fixed
/// bucket [0, 100) from its advertising id and sends while its bucket is below the threshold.
/// </summary>
public class FlurryMetricsAdapter : IMetricsAdapter
{
    private const int MAX_SAMPLING_THRESHOLD = 100;

    private bool m_initialized;
    private bool m_test_mode;
    private string m_user_id = string.Empty;
    private int m_sampling_bucket;
    private int m_sampling_threshold = MAX_SAMPLING_THRESHOLD;

    public string AdapterName
    {
        get { return "Flurry"; }
    }

    public void init(string advertising_id, bool new_player, bool test_mode)
    {
        m_test_mode = test_mode;
        m_sampling_bucket = get_sampling_bucket(advertising_id ?? string.Empty);
        m_initialized = true;

        if (new_player && can_send_event())
        {
            log_event("NewPlayer", new Dictionary<string, string>());
        }
    }

    public void track_event(MetricEventData event_data)
    {
        var parameters = new Dictionary<string, string>(event_data.Data);
        add_if_set(parameters, "Phylum", event_data.Phylum);
        add_if_set(parameters, "Class", event_data.ClassName);
        add_if_set(parameters, "Order", event_data.Order);
        add_if_set(parameters, "Value", event_data.Value);

        log_event(event_data.EventName, parameters);
    }

    public bool can_send_event()
    {
        return m_initialized && m_sampling_bucket < m_sampling_threshold;
    }

    public void set_user_id(string user_id)
    {
        m_user_id = user_id ?? string.Empty;
    }

    public void set_random_sampling_threshold(int threshold)
    {
        m_sampling_threshold = Mathf.Clamp(threshold, 0, MAX_SAMPLING_THRESHOLD);
    }

    private void log_event(string event_name, Dictionary<string, string> parameters)
    {
        parameters["UserID"] = m_user_id;

        if (m_test_mode)
        {
            Debug.Log("Metrics (test mode, not sent): " + event_name);
            return;
        }

        FlurryGeneric.logEvent(event_name, parameters);
    }

    private static void add_if_set(Dictionary<string, string> parameters, string key, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            parameters[key] = value;
        }
    }

    private static int get_sampling_bucket(string id)
    {
        int hash = 0;
        foreach (char c in id)
        {
            hash = unchecked(hash * 31 + c);
        }

        return (hash & 0x7fffffff) % MAX_SAMPLING_THRESHOLD;
    }
}
