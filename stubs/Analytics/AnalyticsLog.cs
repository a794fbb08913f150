// Shared part of the analytics SDK stand-ins (Flurry, AppsFlyer, Kontagent): each records the events the game sends
// in its own list and prints them.
using System;
using System.Collections.Generic;
using System.Text;

internal static class AnalyticsLog
{
    internal static void record(List<string> events, string sdk, string name, IDictionary<string, string> parameters)
    {
        var text = new StringBuilder(name);
        if (parameters != null && parameters.Count > 0)
        {
            text.Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                text.Append(first ? string.Empty : ", ").Append(parameter.Key).Append('=').Append(parameter.Value);
                first = false;
            }
            text.Append('}');
        }

        events.Add(text.ToString());
        Console.WriteLine("[" + sdk + "] " + text);
    }
}
