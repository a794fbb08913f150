// Stand-in for the AppsFlyer attribution plug-in as the game calls it (AppsFlyer.track_event): records each event in
// a list and prints it.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<string> recorded_events = new List<string>();

    public static void track_event(string event_name)
    {
        AnalyticsLog.record(recorded_events, "AppsFlyer", event_name, null);
    }

    public static void track_event(string event_name, int value)
    {
        AnalyticsLog.record(recorded_events, "AppsFlyer", event_name, new Dictionary<string, string> { { "Value", value.ToString() } });
    }
}
