using System;
using UnityEngine;

/// <summary>
/// A class to help with common math tasks like clamping and wrapping.
/// All doubles stored as float to hopefully aide in perf.
/// </summary>
public static class MathHelper
{
    private const float SECONDS_PER_MINUTE = 60;                // Hopefully these numbers never change
    private const float SECONDS_PER_HOUR = 3600;                // Hopefully these numbers never change
    private const float FLOAT_EPSILON = 0.0000001f;             // Used to determine value equality when values are super small / super large

    #region Value Types

    /// <summary>
    /// Wraps a value from Min to Max.
    /// similar to Mathf.Repeat, but with a min value as well
    /// </summary>
    public static float wrap(float value, float min, float max)
    {
        // Equal bounds give a zero-width range, and a float % 0 is NaN, so min is returned
        // instead.
        if (Mathf.Approximately(min, max)) { return min; }

        // C# % keeps the sign of the dividend, so values below min are measured back from max. For
        // example, wrap(-10, 0, 360) gives 350 and wrap(370, 0, 360) gives 10.
        if (value < min)
        {
            return max - (min - value) % (max - min);
        }

        return min + (value - min) % (max - min);
    }

    #endregion

    #region IsWithin

    /// <summary>
    /// Determines if x is within the range [min_var, max_var).
    /// </summary>
    public static bool within(int index, int min_var, int max_var)
    {
        // Half-open: max_var itself is excluded.
        return index >= min_var && index < max_var;
    }

    public static bool within(float index, float min_var, float max_var)
    {
        return index >= min_var && index < max_var;
    }

    /// <summary>
    /// Determines if x is within the range [min_var, max_var].
    /// </summary>
    public static bool within_inclusive(int index, int min_var, int max_var)
    {
        return index >= min_var && index <= max_var;
    }

    public static bool within_inclusive(float index, float min_var, float max_var)
    {
        return index >= min_var && index <= max_var;
    }

    #endregion

    #region Vector Math

    /// <summary>
    /// Component-wise multiplication.
    /// </summary>
    public static Vector3 comp_mult(Vector3 left, Vector3 right)
    {
        return new Vector3(left.x * right.x, left.y * right.y, left.z * right.z);
    }


    /// <summary>
    /// Computes the percentage value of a value based on a specified maximum.  If maximum is not greater than 0, returns 0.0F.
    /// </summary>
    /// <param name="current_value">Value to calculate the percent of.</param>
    /// <param name="current_max">Maximum value of which to determine a percentage.</param>
    public static float compute_percent(float current_value, float current_max)
    {
        // Not clamped: 150 of 100 gives 1.5. A zero or negative max gives 0 rather than dividing.
        if (current_max > 0f) { return (current_value / current_max); }

        return 0.0f;
    }

    #endregion

    #region Time

    /// <summary>
    /// Converts a float in the hours to seconds.
    /// </summary>
    public static float hours_to_seconds(float hours)
    {
        return hours * SECONDS_PER_HOUR;
    }

    /// <summary>
    /// Converts a float in minutes to seconds.
    /// </summary>
    public static float minutes_to_seconds(float minutes)
    {
        return minutes * SECONDS_PER_MINUTE;
    }

    #endregion

    #region Comparison

    /// <summary>
    /// Convert a number into an ordinal string ("1st", "2nd", "3rd")
    /// </summary>
    public static string make_ordinal(int val)
    {
        // 11, 12 and 13 keep their two-digit remainder, so they fall through to "th". Only values
        // past 20 use the last digit, so 21 gives "21st" while 111 gives "111th".
        int test_me = val % 100;
        if (test_me > 20)
        {
            test_me = val % 10;
        }

        switch (test_me)
        {
            case 1:
                return val + "st";
            case 2:
                return val + "nd";
            case 3:
                return val + "rd";
            default:
                return val + "th";
        }
    }

    /// <summary>
    /// Check if A and B rectangles are intersecting. Ignores rotation, include in rectangle parameters
    /// </summary>
    public static bool aabb_intersection(Rect A, Rect B)
    {
        float[] a_half = { A.width * 0.5f, A.height * 0.5f };
        float[] b_half = { B.width * 0.5f, B.height * 0.5f };

        // Rect x and y are the min corner, so (A.x - B.x) + (a_half - b_half) is the distance
        // between centres. The boxes overlap when that distance is below the summed half sizes.
        // Touching edges do not count.
        return (Math.Abs((A.x - B.x) + (a_half[0] - b_half[0])) < (a_half[0] + b_half[0])) &&
            (Math.Abs((A.y - B.y) + (a_half[1] - b_half[1])) < (a_half[1] + b_half[1]));
    }

    #endregion

    #region Random

    /// <summary>
    /// Biases the lerp from one value to the next, either to the from or the to, using @see UnityEngine.Random
    /// </summary>
    public static float random_biased_lerp(float from, float to, bool bias_towards_front, string system_identifier = "")
    {
        float r = RandomHelper.random_percent(system_identifier);
        // Squaring a uniform [0,1] draw pushes it toward 0, so 0.5 becomes 0.25. Flipping it
        // afterwards pushes the result toward "to" instead.
        r *= r;

        if (!bias_towards_front) { r = 1.0f - r; }

        return Mathf.Lerp(from, to, r);
    }

    #endregion

    #region Angles

    /// <summary>
    /// Takes the angle modulo 360 and shifts values of 180 and above down by 360.
    /// </summary>
    public static float convert_360_degrees_to_180_degrees(float in_angle)
    {
        // Example: 270 gives -90, while 90 stays 90.
        float angle_360 = in_angle % 360;

        return angle_360 < 180.0f ? angle_360 : angle_360 - 360.0f;
    }

    /// <summary>
    /// Gets the signed difference of two angles, in the range [-180, 180).
    /// </summary>
    public static float get_difference_between_angles(float angle1, float angle2)
    {
        // The % result lies in (-360, 360), so after the shift it can fall below -180 and is moved
        // up by 360. For example, angle1 = 350 and angle2 = 10 gives 20.
        float angle_difference = ((angle2 - angle1 + 180f) % 360) - 180;

        return angle_difference < -180.0f ? angle_difference + 360 : angle_difference;
    }

    /// <summary>
    /// Checks if a point x1,y1 is inside a circle at x2,y2 with radius r.
    /// </summary>
    public static bool is_point_in_circle(float x1, float y1, float x2, float y2, float r)
    {
        float dx = x1 - x2;
        float dy = y1 - y2;

        // Squared distances avoid a square root. Points exactly on the circle are outside.
        return (dx * dx) + (dy * dy) < (r * r);
    }

    #endregion

    #region Bitwise Operations

    /// <summary>
    /// Set the specified index within the bit value.
    /// </summary>
    public static uint bitwise_value_set(uint value, int index, bool on_off)
    {
        if (on_off)
        {
            // index should be 0 to 31. C# masks a uint shift count to its low 5 bits, so 32 acts
            // as bit 0.
            value |= ((uint)1) << index;
        }
        else
        {
            value &= ~(((uint)1) << index);
        }
        return value;
    }

    /// <summary>
    /// Gets whether the specified index within the bit value is set.
    /// </summary>
    public static bool bitwise_value_get(uint value, int index)
    {
        return (value & (((uint)1) << index)) != 0;
    }

    #endregion

    #region Epsilon

    /// <summary>
    /// Convenience to check if a number is zero accounting for precision given epsilon.
    /// </summary>
    public static bool is_zero(float val, float epsilon = FLOAT_EPSILON)
    {
        // Both ends are inclusive, so exactly ±epsilon counts as zero.
        return within_inclusive(val, -epsilon, epsilon);
    }

    #endregion

    #region Vector Extensions

    /// <summary>
    /// Checks if (float.IsNaN()) {} for a vector
    /// </summary>
    public static bool is_nan(this Vector3 vect)
    {
        return (float.IsNaN(vect.x) || float.IsNaN(vect.y) || float.IsNaN(vect.z));
    }

    /// <summary>
    /// Checks if (float.IsNaN()) {} for a quaternion
    /// </summary>
    public static bool is_nan(this Quaternion quat)
    {
        return ( float.IsNaN(quat.w) || float.IsNaN(quat.x) || float.IsNaN(quat.y) || float.IsNaN(quat.z) );
    }

    /// <summary>
    /// Checks if two 2d vectors are approximately equal
    /// </summary>
    public static bool approximately(this Vector2 a, Vector2 b)
    {
        return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
    }

    /// <summary>
    /// Checks if two 3d vectors are approximately equal
    /// </summary>
    public static bool approximately(this Vector3 a, Vector3 b)
    {
        return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y) && Mathf.Approximately(a.z, b.z);
    }

    /// <summary>
    /// Absolute value call for a vector3 object.
    /// </summary>
    public static void abs(ref Vector3 vector)
    {
        vector.x = Mathf.Abs(vector.x);
        vector.y = Mathf.Abs(vector.y);
        vector.z = Mathf.Abs(vector.z);
    }

    /// <summary>
    /// Jitter a vector within a bounding box of range. Seed type is preferred for deterministic behavior.
    /// </summary>
    public static void jitter(ref Vector3 vector, Vector3 range, string system_identifier = "")
    {
        // Makes sure each Random range runs from a negative to a positive bound. The draws happen
        // in x, y, z order, so a seeded stream gives the same jitter each run.
        MathHelper.abs(ref range);

        vector += new Vector3(
            RandomHelper.random(-range.x, range.x, system_identifier),
            RandomHelper.random(-range.y, range.y, system_identifier),
            RandomHelper.random(-range.z, range.z, system_identifier));
    }

    #endregion

    #region Multiples

    /// Default unity rounding uses banker's rule.You need to manually implement the behavior.
    public static int round_to_multiple(float value, int multiple)
    {
        // Nothing to compare
        if (multiple.Equals(0)) { return (int) value; }

        // A negative multiple rounds the same as its positive value.
        multiple = Mathf.Abs(multiple);

        int ceil_number = ceil_to_multiple(value, multiple);
        int floor_number = floor_to_multiple(value, multiple);

        float ceil_dist = ceil_number - value;
        float floor_dist = value - floor_number;

        // Ties go to the ceiling, toward positive infinity. For example, 15 to a multiple of 10
        // gives 20, and -15 gives -10.
        return ceil_dist <= floor_dist ? ceil_number : floor_number;
    }

    /// Rounds the value up to the next multiple of the provided value.
    public static int ceil_to_multiple(float value, int multiple)
    {
        int int_value = Mathf.CeilToInt(value);

        if (multiple.Equals(0)) { return int_value; }

        multiple = Mathf.Abs(multiple);

        if (int_value.Equals(multiple)) { return int_value; }
        if (int_value % multiple == 0) { return int_value; }

        // Integer division truncates toward zero. Positive values need +1 to go up, negative ones
        // already have. For example, 7 by 5 gives 10, and -7 by 5 gives -5.
        return (int_value > 0 ? (int_value / multiple) + 1 : int_value / multiple) * multiple;
    }

    /// Rounds the value down to the closest multiple of the provided value.
    public static int floor_to_multiple(float value, int multiple)
    {
        int int_value = Mathf.FloorToInt(value);

        if (multiple.Equals(0)) { return int_value; }

        multiple = Mathf.Abs(multiple);

        if (int_value.Equals(multiple)) { return int_value; }
        if (int_value % multiple == 0) { return int_value; }

        // Truncation toward zero already floors positives, but negatives need -1. For example, 7
        // by 5 gives 5, and -7 by 5 gives -10.
        return (int_value < 0 ? (int_value / multiple) - 1 : int_value / multiple) * multiple;
    }

    #endregion

    #region Date Time

    /// <summary>
    /// Floor a time to a certain time of day.
    /// </summary>
    public static DateTime floor_to_time(DateTime date, int hour, int minutes = 0, int seconds = 0)
    {
        if (hour < 0 || hour > 23 || // Hours are valid
            minutes < 0 || minutes > 59 || // minutes are valid
            seconds < 0 || seconds > 59)
        { // seconds are valid
            // Out-of-range parts return default(DateTime) rather than throwing.
            return new DateTime();
        }

        DateTime target_time = new DateTime(date.Year, date.Month, date.Day, hour, minutes, seconds);

        // A target later in the day than date belongs to the previous day. For example, 08:00
        // floored to 22:00 gives the previous day's 22:00.
        if (date < target_time)
        {
            return target_time.Subtract(new TimeSpan(1, 0, 0, 0)); // a day
        }

        return target_time;
    }

    /// <summary>
    /// Ceiling a time to a certain time of day.
    /// </summary>
    public static DateTime ceil_to_time(DateTime date, int hour, int minutes = 0, int seconds = 0)
    {
        if (hour < 0 || hour > 23 || // Hours are valid
            minutes < 0 || minutes > 59 || // minutes are valid
            seconds < 0 || seconds > 59)
        { // seconds are valid
            return new DateTime();
        }

        DateTime target_time = new DateTime(date.Year, date.Month, date.Day, hour, minutes, seconds);

        // A target earlier in the day than date is moved to the next day. An exact match returns
        // the same day.
        if (date > target_time)
        {
            return target_time.AddDays(1.0);
        }

        return target_time;
    }

    public static readonly Vector2 VECTOR2_ZERO = Vector2.zero;
    public static readonly Vector2 VECTOR2_ONE = Vector2.one;
    public static readonly Vector2 VECTOR2_UP = Vector2.up;
    public static readonly Vector2 VECTOR2_DOWN = -Vector2.up;
    public static readonly Vector2 VECTOR2_LEFT = -Vector2.right;
    public static readonly Vector2 VECTOR2_RIGHT = Vector2.right;
    public static readonly Vector3 VECTOR3_ZERO = Vector3.zero;
    public static readonly Vector3 VECTOR3_ONE = Vector3.one;
    public static readonly Vector3 VECTOR3_UP = Vector3.up;
    public static readonly Vector3 VECTOR3_DOWN = Vector3.down;
    public static readonly Vector3 VECTOR3_LEFT = Vector3.left;
    public static readonly Vector3 VECTOR3_RIGHT = Vector3.right;
    public static readonly Vector3 VECTOR3_FORWARD = Vector3.forward;
    public static readonly Vector3 VECTOR3_BACK = Vector3.back;
    public static readonly Quaternion QUATERNION_IDENTITY = Quaternion.identity;

    #endregion

    #region Transform

    /// <summary>
    /// Similar to transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(forward.y, forward.x) * 180 / Mathf.PI));
    /// </summary>
    public static void face_direction(this Transform transform, Vector2 direction)
    {
        Quaternion new_quaternion = Quaternion.identity;
        // Rotates from +x to the direction, which for a 2D vector is a turn about z.
        new_quaternion.SetFromToRotation(Vector3.right, direction);
        transform.localRotation = new_quaternion;
    }

    /// <summary>
    /// Rotates a vector around the origin by the specified amount of radians.
    /// </summary>
    public static Vector2 rotate(this Vector2 vector, float radians)
    {
        float cos = Mathf.Cos(radians);
        float sin = Mathf.Sin(radians);

        // Ordering is important.
        var new_x = vector.x * cos - vector.y * sin;
        vector.y = vector.x * sin + vector.y * cos;
        vector.x = new_x;

        return vector;
    }

    /// <summary>
    /// Reflect the specified vector across the provided surface. Surface need not be normalized.
    /// </summary>
    public static Vector2 reflect(this Vector2 vector, Vector2 surface_normal)
    {
        // Unity sets a near-zero vector to zero on Normalize, so a zero normal leaves the vector
        // unchanged.
        surface_normal.Normalize();
        return vector - (2.0f * Vector2.Dot(vector, surface_normal) * surface_normal);
    }

    /// <summary>
    /// Snaps the vector to its nearest axis and normalizes it.
    /// </summary>
    public static Vector2 nearest_axis(this Vector2 vector)
    {
        // When |x| equals |y|, x is zeroed and the y axis wins. A zero vector stays zero after
        // normalizing.
        if (Mathf.Abs(vector.x) > Math.Abs(vector.y))
        {
            vector.y = 0.0f;
        }
        else
        {
            vector.x = 0.0f;
        }

        return vector.normalized;
    }

    #endregion
}
