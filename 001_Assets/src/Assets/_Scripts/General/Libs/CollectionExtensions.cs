using System.Collections.Generic;

/// <summary>
/// Null-safe helpers on arrays, lists and other collections, and the int range check.
/// </summary>
public static class CollectionExtensions
{
    /// <summary>
    /// True if the collection is null or holds nothing.
    /// </summary>
    public static bool is_null_or_empty<T>(this ICollection<T> collection)
    {
        return collection == null || collection.Count == 0;
    }

    /// <summary>
    /// True if the index points into the list.
    /// </summary>
    public static bool is_index_valid<T>(this IList<T> list, int index)
    {
        return list != null && index >= 0 && index < list.Count;
    }

    /// <summary>
    /// The last entry, or the default value if the list is null or empty.
    /// </summary>
    public static T last<T>(this IList<T> list)
    {
        return list.is_null_or_empty() ? default(T) : list[list.Count - 1];
    }

    /// <summary>
    /// Removes and returns the last entry, or the default value if the list is null or empty.
    /// </summary>
    public static T pop<T>(this List<T> list)
    {
        if (list.is_null_or_empty()) { return default(T); }

        int last_index = list.Count - 1;
        T entry = list[last_index];
        list.RemoveAt(last_index);
        return entry;
    }

    /// <summary>
    /// Adds the entry unless the list already holds it.
    /// </summary>
    public static void add_unique<T>(this List<T> list, T entry)
    {
        if (list == null || list.Contains(entry)) { return; }

        list.Add(entry);
    }

    /// <summary>
    /// A random index into the list, -1 if it is null or empty.
    /// A seed type set up in RandomHelper makes the draw repeatable.
    /// </summary>
    public static int get_random_index<T>(this IList<T> list, string seed_type = "")
    {
        if (list.is_null_or_empty()) { return -1; }

        return RandomHelper.random(0, list.Count, seed_type);
    }

    /// <summary>
    /// A random entry of the list, or the default value if it is null or empty.
    /// </summary>
    public static T get_random_entry<T>(this IList<T> list, string seed_type = "")
    {
        int index = list.get_random_index(seed_type);
        return index < 0 ? default(T) : list[index];
    }

    /// <summary>
    /// True if the value lies in [min, max), as MathHelper.within.
    /// </summary>
    public static bool within(this int value, int min, int max)
    {
        return MathHelper.within(value, min, max);
    }
}
