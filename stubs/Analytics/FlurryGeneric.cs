// Stand-in for the Flurry analytics plug-in's cross-platform face (FlurryGeneric) that MetricsManager and
// FlurryMetricsAdapter call: records each event and session end in a list and prints it.
using System.Collections.Generic;

public static class FlurryGeneric
{
    public static readonly List<string> recorded_events = new List<string>();

    public static void logEvent(string event_name)
    {
        AnalyticsLog.record(recorded_events, "Flurry", event_name, null);
    }

    public static void logEvent(string event_name, Dictionary<string, string> parameters)
    {
        AnalyticsLog.record(recorded_events, "Flurry", event_name, parameters);
    }

    public static void onEndSession()
    {
        AnalyticsLog.record(recorded_events, "Flurry", "onEndSession", null);
    }
}
