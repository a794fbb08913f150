/*
 * Stateless static helpers for ranges, ratios, time units, ordinals, rectangle overlap, angle
 * wrapping, circle tests, bit flags and NaN checks.
 */
using System;
using UnityEngine;

public class PCMathHelper : MonoBehaviour
{
    private const float SECONDS_PER_MINUTE = 60.0f;
    private const float SECONDS_PER_HOUR   = 3600.0f;

    public static bool within(int index, int min_var, int max_var)
    {
        // The range is half-open: within(5, 0, 5) is false and within(0, 0, 5) is true.
        return (index >= min_var) && (index < max_var);
    }

    public static bool within(float index, float min_var, float max_var)
    {
        return (index >= min_var) && (index < max_var);
    }

    public static bool within_inclusive(int index, int min_var, int max_var)
    {
        return (index >= min_var) && (index <= max_var);
    }

    public static float compute_percent(float current_value, float current_max)
    {
        // Returns a fraction, not a percentage: 25 of 100 gives 0.25. A max of zero or below gives
        // 0 rather than dividing.
        if (current_max > 0.0f)
        {
            return current_value / current_max;
        }
        else
        {
            return 0.0f;
        }
    }

    public static float hours_to_seconds(float hours)
    {
        return hours * SECONDS_PER_HOUR;
    }

    public static float minutes_to_seconds(float minutes)
    {
        return minutes * SECONDS_PER_MINUTE;
    }

    public static string make_ordinal(int val)
    {
        // Only values above 20 are cut to their last digit. So 11, 12 and 13 fall to "th", while
        // 22 gives "22nd", 101 gives "101st" and 112 gives "112th".
        int pval = val % 100;

        if (pval > 20)
        { pval = pval % 10; }

        switch (pval)
        {
            case 1: return val + "st";
            case 2: return val + "nd";
            case 3: return val + "rd";
            default: return val + "th";
        }
    }

    public static bool aabb_intersection(Rect A, Rect B)
    {
        float[] vE = new float[2] { A.width * 0.5f, A.height * 0.5f};
        float[] vSum = new float[2] { B.width * 0.5f, B.height * 0.5f};
        // The left side is the gap between the rectangle centres. The test is strict, so
        // A(0,0,2,2) and B(2,0,2,2), which only touch, give 2 and count as apart.
        return (Math.Abs(A.x - B.x + vE[0] - vSum[0]) < vE[0] + vSum[0]) &&
               (Math.Abs(A.y - B.y + vE[1] - vSum[1]) < vE[1] + vSum[1]);
    }

    public static float convert_360_degrees_to_180_degrees(float in_angle)
    {
        float fAngle = in_angle % 360.0f; //get it in the interval (-360, 360)
        // C# % keeps the sign of the input: 270 becomes -90, and 540 becomes 180 and then -180.
        return ((fAngle < 180.0f) ? fAngle : fAngle - 360.0f);
    }

    public static bool is_point_in_circle(float x1, float y1, float x2, float y2, float r)
    {
        float dx = x1 - x2;
        float dy = y1 - y2;
        // Comparing squared values avoids a square root. A point exactly on the edge counts as
        // outside.
        return ((dx * dx) + (dy * dy)) < (r * r);
    }

    /// <summary>
    /// sets a value, which corresponds to a bit in a uint.
    /// </summary>
    /// <param name="value"></param>
    /// <param name="index"></param>
    /// <param name="on_off"></param>
    /// <returns></returns>
    public static uint bitwise_value_set(uint value, int index, bool on_off)
    {
        if (on_off)
        {
            // Shift counts on uint use only their low five bits, so index 32 acts like 0. For
            // example, 5 with index 1 turned on gives 7.
            value |= ((uint)1) << index;
        }
        else
        {
            value &= ~(((uint)1) << index);
        }

        return value;
    }

    public static bool bitwise_value_get(uint value, int index)
    {
        return (value & (((uint)1) << index)) != 0;
    }

    public static bool is_vector3_nan(Vector3 vect)
    {
        return float.IsNaN(vect.x) || float.IsNaN(vect.y) || float.IsNaN(vect.z);
    }

    public static bool is_quaternion_nan(Quaternion quat)
    {
        return float.IsNaN(quat.w) || float.IsNaN(quat.x) || float.IsNaN(quat.y) || float.IsNaN(quat.z);
    }
}
