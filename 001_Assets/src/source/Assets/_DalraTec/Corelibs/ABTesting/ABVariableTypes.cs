/*
 * Concrete kinds of A/B variable, which differ only in how a value is checked or defaulted. Since
 * ABVariable<T>.Value passes the override, the downloaded value and the default alike through
 * validate, the clamping and null handling here apply to whichever of the three is in effect.
 */
using System;

// A number kept within its optional min and max.
public abstract class ABVariableBounded<T> : ABVariable<T> where T : struct, IComparable<T>
{
    /// <summary>
    /// A null bound leaves that side open.
    /// </summary>
    private readonly T? m_min;
    private readonly T? m_max;

    protected ABVariableBounded(string name, T default_value, T? min, T? max) : base(name, default_value)
    {
        m_min = min;
        m_max = max;
    }

    /// <summary>
    /// Example: with min 1 and max 5, 7 becomes 5 and -2 becomes 1. The min is applied first, so if
    /// min exceeds max the max wins.
    /// </summary>
    protected override T validate(T value)
    {
        if (m_min.HasValue && value.CompareTo(m_min.Value) < 0) {
            value = m_min.Value;
        }
        if (m_max.HasValue && value.CompareTo(m_max.Value) > 0) {
            value = m_max.Value;
        }
        return value;
    }
}


public class ABVariableInt : ABVariableBounded<int>
{
    public ABVariableInt(string name, int default_value = 0, int? min = null, int? max = null) : base(name, default_value, min, max)
    {
    }
}


public class ABVariableFloat : ABVariableBounded<float>
{
    public ABVariableFloat(string name, float default_value = 0f, float? min = null, float? max = null) : base(name, default_value, min, max)
    {
    }
}


public class ABVariableBool : ABVariable<bool>
{
    public ABVariableBool(string name, bool default_value = false) : base(name, default_value)
    {
    }
}


public class ABVariableString : ABVariable<string>
{
    /// <summary>
    /// A null default, override or downloaded value all read as an empty string.
    /// </summary>
    public ABVariableString(string name, string default_value = "") : base(name, default_value ?? string.Empty)
    {
    }

    protected override string validate(string value)
    {
        return value ?? string.Empty;
    }
}


public class ABVariableArrayString : ABVariable<string[]>
{
    /// <summary>
    /// A null default is stored as an empty array.
    /// </summary>
    public ABVariableArrayString(string name, string[] default_value = null) : base(name, default_value ?? new string[0])
    {
    }
}


public class ABVariableArrayInt : ABVariable<int[]>
{
    public ABVariableArrayInt(string name, int[] default_value = null) : base(name, default_value ?? new int[0])
    {
    }
}


public class ABVariableArrayFloat : ABVariable<float[]>
{
    public ABVariableArrayFloat(string name, float[] default_value = null) : base(name, default_value ?? new float[0])
    {
    }
}


public class ABVariableArrayBool : ABVariable<bool[]>
{
    public ABVariableArrayBool(string name, bool[] default_value = null) : base(name, default_value ?? new bool[0])
    {
    }
}
