// Stand-in for the Kontagent analytics plug-in (KontagentBinding) that MetricsManager calls: records each custom
// event in a list and prints it.
using System.Collections.Generic;

public static class KontagentBinding
{
    public static readonly List<string> recorded_events = new List<string>();

    public static void customEvent(string event_name, Dictionary<string, string> parameters)
    {
        AnalyticsLog.record(recorded_events, "Kontagent", event_name, parameters);
    }
}
