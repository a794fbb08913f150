/*
 * A global map from a string name to one click handler, shared by all callers, who invoke handlers
 * by name.
 */
using System.Collections.Generic;
using UnityEngine;

public delegate void CallbackRegistryDelegate(int index, GameObject game_object);

public static class CallbackRegistry
{
    private static Dictionary<string, CallbackRegistryDelegate> s_callbacks = new Dictionary<string, CallbackRegistryDelegate>();

    public static void register_callback(string name, CallbackRegistryDelegate callback)
    {
        // Indexer assignment replaces any earlier handler under the same name, so only the last
        // one registered is called.
        s_callbacks[name] = callback;
    }

    public static void unregister_callback(string name)
    {
        s_callbacks.Remove(name);
    }

    public static bool call(string name, int index, GameObject game_object)
    {
        CallbackRegistryDelegate callback = null;
        if (s_callbacks.TryGetValue(name, out callback))
        {
            if (callback != null)
            {
                callback.Invoke(index, game_object);
            }

            // Returns true whenever the name is registered, even when its handler is null and
            // nothing runs.
            return true;
        }

        return false;
    }

    public static IEnumerable<string> get_callbacks()
    {
        foreach (KeyValuePair<string, CallbackRegistryDelegate> kvp in s_callbacks)
        {
            yield return kvp.Key;
        }
    }
}
