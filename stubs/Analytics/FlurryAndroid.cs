// Stand-in for the Flurry Android analytics plug-in (FlurryAndroid) that Flurry.cs calls: records each session start
// and end in a list and prints it.
using System.Collections.Generic;

public static class FlurryAndroid
{
    public static readonly List<string> recorded_events = new List<string>();

    public static void onStartSession(string api_key)
    {
        AnalyticsLog.record(recorded_events, "FlurryAndroid", "onStartSession", new Dictionary<string, string> { { "ApiKey", api_key } });
    }

    public static void onEndSession()
    {
        AnalyticsLog.record(recorded_events, "FlurryAndroid", "onEndSession", null);
    }
}
