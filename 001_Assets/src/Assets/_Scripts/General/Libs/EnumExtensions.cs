using System;

/// <summary>
/// Stepping through the values of an enum in their numeric order.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// The value after this one. At the last value: the first one if wrap, else the value itself.
    /// </summary>
    public static T get_next<T>(this T value, bool wrap) where T : struct, Enum
    {
        return step(value, 1, wrap);
    }

    /// <summary>
    /// The value before this one. At the first value: the last one if wrap, else the value itself.
    /// </summary>
    public static T get_prev<T>(this T value, bool wrap) where T : struct, Enum
    {
        return step(value, -1, wrap);
    }

    private static T step<T>(T value, int direction, bool wrap) where T : struct, Enum
    {
        T[] values = Enum.GetValues<T>();
        int index = Array.IndexOf(values, value);
        if (index < 0) { return value; }

        int new_index = index + direction;
        if (new_index < 0 || new_index >= values.Length)
        {
            if (!wrap) { return value; }

            new_index = (new_index + values.Length) % values.Length;
        }

        return values[new_index];
    }
}
