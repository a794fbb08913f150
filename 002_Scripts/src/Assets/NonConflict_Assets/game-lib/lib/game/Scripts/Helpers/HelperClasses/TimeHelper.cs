/*
 * Stores DateTime values as two 32-bit ints (TimeStruct) built from DateTime.ToBinary, converts
 * them back, and measures elapsed seconds between dates or against the current local time.
 * register_logon_time captures a start point in a static field, which get_timestamp_since_logon
 * later compares with now and formats as hours:minutes:seconds. Until register_logon_time is
 * called, that timestamp is an empty string.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// TimeHelper
/// Helper functions that assists with tracking time
/// </summary>
public class TimeHelper
{
	//-------------------------------
	// MEMBERS
	//-------------------------------
	public class TimeStruct
	{
		/// <summary>
		/// High 32 bits of the 64-bit ToBinary value; bottom_half holds the low 32 bits, chosen by
		/// byte offset so the split is the same on either endianness.
		/// </summary>
		public int top_half;
		public int bottom_half;

		public void copy(TimeStruct other)
		{
			top_half = other.top_half;
			bottom_half = other.bottom_half;
		}
	}

	/// <summary>
	/// Null until register_logon_time runs; later calls leave the first captured time unchanged.
	/// </summary>
	static private TimeStruct m_logon_time = null;

	/// <summary>
	/// Registers the logon time. MUST be called at least once when game starts.
	/// </summary>
	static public void register_logon_time()
	{
		if (m_logon_time == null)
			m_logon_time = get_current_time_struct();
	}

	/// <summary>
	/// Get the difference in seconds between two points of time
	/// </summary>
	static public int get_time_difference_in_seconds(int old_year, int old_month, int old_day, int old_hour, int old_minutes, int old_seconds,
		int new_year, int new_month, int new_day, int new_hour, int new_minutes, int new_seconds)
	{
		System.DateTime old_date = new System.DateTime(
			old_year, old_month, old_day, old_hour, old_minutes, old_seconds);
		System.DateTime new_date = new System.DateTime(
			new_year, new_month, new_day, new_hour, new_minutes, new_seconds);

		// TotalSeconds is cast to int, which drops fractions toward zero; the result is negative
		// if the new date is earlier.
		return (int)((new_date - old_date).TotalSeconds);
	}

	static public int get_time_difference_in_seconds(int year, int month, int day, int hour, int minutes, int seconds)
	{
		System.DateTime old_date = new System.DateTime(year, month, day, hour, minutes, seconds);
		System.DateTime new_date = System.DateTime.Now;

		return (int)((new_date - old_date).TotalSeconds);
	}

	static public int get_time_difference_in_seconds(TimeStruct binary_time)
	{
		var time = get_binary_time_from_time_struct(binary_time);
		System.DateTime old_date = System.DateTime.FromBinary(time);
		System.DateTime new_date = System.DateTime.Now;

		return (int)((new_date - old_date).TotalSeconds);
	}

	/// <summary>
	/// Both arguments are rebuilt from their halves, so the difference is between two stored times
	/// rather than against the clock.
	/// </summary>
	static public int get_time_difference_in_seconds(TimeStruct binary_time, TimeStruct now_time)
	{
		var time = get_binary_time_from_time_struct(binary_time);
		var now = get_binary_time_from_time_struct(now_time);

		System.DateTime old_date = System.DateTime.FromBinary(time);
		System.DateTime new_date = System.DateTime.FromBinary(now);

		return (int)((new_date - old_date).TotalSeconds);
	}

	static public TimeStruct get_current_time_struct()
	{
		return get_time_struct(System.DateTime.Now);
	}

	static public TimeStruct get_time_struct(System.DateTime date_time)
	{
		TimeStruct time = new TimeStruct();

		long binary_time = date_time.ToBinary();
		byte[] arr = System.BitConverter.GetBytes(binary_time);

		// On little-endian hardware bytes 4 to 7 of the array are the high word, so the offsets
		// swap by endianness; get_binary_time_from_time_struct reverses this order to rebuild the
		// same long.
		time.top_half = System.BitConverter.ToInt32(arr, System.BitConverter.IsLittleEndian ? 4 : 0);
		time.bottom_half = System.BitConverter.ToInt32(arr, System.BitConverter.IsLittleEndian ? 0 : 4);

		return time;
	}

    static private long get_binary_time_from_time_struct(TimeStruct time)
    {
        var arr = System.BitConverter.IsLittleEndian ? 
                System.BitConverter.GetBytes(time.bottom_half).Concat(System.BitConverter.GetBytes(time.top_half)).ToArray() :
                System.BitConverter.GetBytes(time.top_half).Concat(System.BitConverter.GetBytes(time.bottom_half)).ToArray();

		return System.BitConverter.ToInt64(arr, 0);
	}

	static public System.DateTime get_date_time_from_time_struct(TimeStruct time)
	{
		var ticks = get_binary_time_from_time_struct(time);
		return System.DateTime.FromBinary(ticks);
	}

	static public TimeStruct get_midnight_tomorrow()
	{
		// Today is local midnight, so adding a day gives the start of tomorrow.
		System.DateTime midnight_tomorrow = System.DateTime.Today.AddDays(1);
		return get_time_struct(midnight_tomorrow);
	}

	static public void print_time_struct(TimeStruct time, string name)
	{
		System.DateTime date = get_date_time_from_time_struct(time);
		Debug.LogFormat("{0}: {1}", name, date);
	}

	/// <summary>
	/// Gets the timestamp since logon.
	/// </summary>
	/// <returns>The timestamp since logon.</returns>
	static public string get_timestamp_since_logon()
	{
		if (m_logon_time != null)
		{

			// Elapsed time runs from the stored logon time to DateTime.Now at this call.
			int seconds_in_logon = get_time_difference_in_seconds(m_logon_time);

			return format_time(seconds_in_logon);
		}
		return string.Empty;
	}
    /// <summary>
    /// takes an amount of seconds, and returns a string corresponding to hours, minutes, and seconds
    /// </summary>
    static public string format_time(int in_seconds)
    {
        // Example: 3725 seconds gives hours 1, minutes (3725-3600)/60 floored to 2, seconds 5,
        // formatted as "1:2:5"; parts are not zero-padded.
        int hours = Mathf.FloorToInt(in_seconds / 3600.0f);
        int minutes = Mathf.FloorToInt((in_seconds - 3600 * hours) / 60.0f);
        int seconds = Mathf.FloorToInt(in_seconds - 3600 * hours - 60 * minutes);

        string time_string = hours + ":" + minutes + ":" + seconds;

        return time_string;

    }

}
