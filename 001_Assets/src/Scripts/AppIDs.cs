using System.Collections.Generic;

// The game's ids and keys with the services it uses, by ValidAppIDs. An id the game has none for is empty.
public static class AppIDs
{
    private static readonly Dictionary<ValidAppIDs, string> s_string_ids = new Dictionary<ValidAppIDs, string>()
    {
        { ValidAppIDs.TapjoySdkKey, "tapjoy-sdk-key" },
    };

    // ids that are lists, e.g. TapjoyPayPerActionIDs as "game_event:tapjoy_event_id" pairs
    private static readonly Dictionary<ValidAppIDs, string[]> s_list_ids = new Dictionary<ValidAppIDs, string[]>()
    {
        { ValidAppIDs.TapjoyPayPerActionIDs, new string[0] },
    };

    public static bool has_string_id(ValidAppIDs id)
    {
        string[] list;
        if (s_list_ids.TryGetValue(id, out list))
        {
            return list.Length > 0;
        }
        return !string.IsNullOrEmpty(get_string_id(id));
    }

    private static string get_string_id(ValidAppIDs id)
    {
        string value;
        return s_string_ids.TryGetValue(id, out value) ? value : string.Empty;
    }

    private static IEnumerable<string> get_list_id(ValidAppIDs id)
    {
        string[] list;
        return s_list_ids.TryGetValue(id, out list) ? list : new string[0];
    }

    public static string TapjoySdkKey { get { return get_string_id(ValidAppIDs.TapjoySdkKey); } }
    public static IEnumerable<string> TapjoyPayPerActionIDs { get { return get_list_id(ValidAppIDs.TapjoyPayPerActionIDs); } }
}
