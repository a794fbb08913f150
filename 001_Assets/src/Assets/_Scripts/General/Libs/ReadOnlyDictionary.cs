/*
 * Gives the debugger a display of a ReadOnlyDictionary's entries as a flat array of key/value
 * pairs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// internal debug output display
/// </summary>
internal sealed class ReadOnlyDictionaryDebugView<TKey, TValue> {
    private IDictionary<TKey, TValue> dict;

    public ReadOnlyDictionaryDebugView(ReadOnlyDictionary<TKey, TValue> dictionary) {
        if (dictionary == null) {
            throw new ArgumentNullException("dictionary");
        }
        dict = dictionary;
    }

    /// <summary>
    /// RootHidden makes the debugger list the array's pairs directly under the dictionary instead
    /// of under an Items node.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
    public KeyValuePair<TKey, TValue>[] Items {
        get {
            // Each read copies every entry into a new array sized to Count.
            var items = new KeyValuePair<TKey, TValue>[dict.Count];
            dict.CopyTo(items, 0);
            return items;
        }
    }
}
