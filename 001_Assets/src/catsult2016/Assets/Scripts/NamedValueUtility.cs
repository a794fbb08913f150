/*
 * Static helpers for resizing arrays and for checking that arrays or single values are usable,
 * with optional warnings sent to the Unity console that name a context object.
 */
using UnityEngine;

public class NamedValueUtility
{
    #region "General Validity Checks"

    /// <summary>
    /// Grows or shrinks the array by delta and keeps the leading elements. The new length is
    /// clamped at zero: a length of 3 with delta -5 gives an empty array, and delta +2 gives length
    /// 5 with the last two slots at default(T). The caller's reference is replaced, and a null
    /// array throws when its Length is read.
    /// </summary>
    public static void resize_array<T>(ref T[] array, int delta)
    {
        int old_length = array.Length;
        int new_length = Mathf.Max(0, old_length + delta);
        T[] new_array = new T[new_length];

        for (int i = 0; i < Mathf.Min(new_length, old_length); ++i)
        {
            new_array[i] = array[i];
        }

        array = new_array;
    }

    /// <summary>
    /// Reference-type check that fails on a null array, an empty array or any null element. It
    /// stops at the first null element and logs its index.
    /// </summary>
    public static bool validity_check_array<T>(T[] array, UnityEngine.Object context = null, bool output_debug_logs = true) where T : class
    {
        if (array == null)
        {
            if (output_debug_logs) Debug.LogWarning("array is null!", context);
            return (false);
        }

        if (array.Length == 0)
        {
            if (output_debug_logs) Debug.LogWarning("array.Length == 0!", context);
            return (false);
        }

        for (int i = 0; i < array.Length; ++i)
        {
            if (array[i] == null)
            {
                if (output_debug_logs) Debug.LogWarning("array[" + i.ToString() + "] is null", context);
                return (false);
            }
        }

        return (true);
    }

    /// <summary>
    /// Value-type check in which every element must be at least min_value. With {3, -1} and min 0,
    /// index 1 fails; since logging is passed down to validity_check, a failing element logs two
    /// warnings.
    /// </summary>
    public static bool validity_check_array<T>(T[] array, T min_value, UnityEngine.Object context = null, bool output_debug_logs = true) where T : struct, System.IComparable
    {
        if (array == null)
        {
            if (output_debug_logs) Debug.LogWarning("array is null!", context);
            return (false);
        }

        if (array.Length == 0)
        {
            if (output_debug_logs) Debug.LogWarning("array.Length == 0!", context);
            return (false);
        }

        for (int i = 0; i < array.Length; ++i)
        {
            if (!validity_check<T>(array[i], min_value, context, output_debug_logs))
            {
                if (output_debug_logs) Debug.LogWarning("array[" + i.ToString() + "] < " + min_value.ToString(), context);
                return (false);
            }
        }

        return (true);
    }

    /// <summary>
    /// Fails only when value sorts below min_value by CompareTo, so a value equal to the minimum
    /// passes.
    /// </summary>
    public static bool validity_check<T>(T value, T min_value, UnityEngine.Object context = null, bool output_debug_logs = true) where T : struct, System.IComparable
    {
        if (value.CompareTo(min_value) < 0)
        {
            if (output_debug_logs) Debug.LogWarning("Value is below min_value!", context);
            return (false);
        }

        return (true);
    }

    #endregion "General Validity Checks"
}
