using System;
using System.Collections.Generic;

/// <summary>
/// The game's metrics front: events tracked with a level are sent, with the global event data, to every metrics
/// back-end (IMetricsAdapter) once initialize has run. Events below the current MetricsLevel are not sent;
/// MetricsLevel.None sends nothing. Events tracked before initialize are dropped (UserIDs waits for
/// OnInitializedEvent for that reason).
/// </summary>
public class Metrics : Singleton<Metrics>
{
    public static event Action OnInitializedEvent;

    private readonly List<IMetricsAdapter> m_adapters = new List<IMetricsAdapter> { new FlurryMetricsAdapter() };
    private readonly Dictionary<string, string> m_global_event_data = new Dictionary<string, string>();

    public bool Initialized { get; private set; }

    public MetricsLevel MetricsLevel { get; set; } = MetricsLevel.Normal;

    public static void initialize(string advertising_id, bool new_player, bool test_mode)
    {
        Metrics metrics = Instance;
        if (metrics.Initialized)
        {
            return;
        }

        string user_id = UserIDs.get_user_id();
        foreach (IMetricsAdapter adapter in metrics.m_adapters)
        {
            adapter.set_user_id(user_id);
            adapter.init(advertising_id, new_player, test_mode);
        }

        UserIDs.on_user_id_changed_event += metrics.on_user_id_changed_listener;

        metrics.Initialized = true;

        if (OnInitializedEvent != null)
        {
            OnInitializedEvent();
        }
    }

    public static void add_global_event_data(string key, string value)
    {
        Instance.m_global_event_data[key] = value ?? string.Empty;
    }

    public static void track_event(MetricEventData event_data, MetricsLevel level = MetricsLevel.Normal)
    {
        Metrics metrics = Instance;
        if (event_data == null || !metrics.Initialized || !metrics.is_sent_at(level))
        {
            return;
        }

        MetricEventData full_event_data = event_data.with_global_data(metrics.m_global_event_data);
        foreach (IMetricsAdapter adapter in metrics.m_adapters)
        {
            if (adapter.can_send_event())
            {
                adapter.track_event(full_event_data);
            }
        }
    }

    public static void track_event_debug(MetricEventData event_data)
    {
        track_event(event_data, MetricsLevel.Debug);
    }

    private bool is_sent_at(MetricsLevel level)
    {
        return MetricsLevel != MetricsLevel.None && level != MetricsLevel.None && level >= MetricsLevel;
    }

    private void on_user_id_changed_listener(UserIDType type)
    {
        string user_id = UserIDs.get_user_id();
        foreach (IMetricsAdapter adapter in m_adapters)
        {
            adapter.set_user_id(user_id);
        }
    }
}
