/*
 * Stores dates and time spans in PlayerPrefs as strings and reads them back. When a key is missing
 * or its text cannot be parsed, the caller's default is returned instead.
 */
using System;
using UnityEngine;

public static class TimeSaver
{
    public static DateTime load_date(string key, DateTime default_date)
    {
        // The default is serialized as well, so a missing key gives text that parses straight back
        // to default_date.
        long time = default_date.ToBinary();
        string time_string = PlayerPrefs.GetString(key, time.ToString());

        if (Int64.TryParse(time_string, out time))
        {
            // FromBinary throws on a value it cannot represent, and that case falls through to
            // default_date.
            try { return DateTime.FromBinary(time); }
            catch (Exception) { }
        }

        return default_date;
    }

    public static void save_date(string key, DateTime date)
    {
        PlayerPrefs.SetString(key, date.ToBinary().ToString());
    }

    public static TimeSpan load_time_span(string key, TimeSpan default_time)
    {
        string time_string = PlayerPrefs.GetString(key, default_time.ToString());

        TimeSpan time;
        if (TimeSpan.TryParse(time_string, out time))
        {
            try { return time; }
            catch (Exception) { }
        }

        return default_time;
    }

    public static void save_time_span(string key, TimeSpan time)
    {
        PlayerPrefs.SetString(key, time.ToString());
    }

    public static bool has_data(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void delete_data(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }
}
