/*
 * Persists DateTime values in PlayerPrefs as the decimal string of DateTime.ToBinary and reads
 * them back with a fallback date. The update_legacy methods convert older saves that kept each
 * date component under its own int key. When the legacy key is present they rebuild a DateTime,
 * delete the old keys and write it under the new string key, so each conversion happens at most
 * once per legacy save.
 */
using UnityEngine;

public class TimeUtility 
{
    //--------------------------------
    // MEMBERS
    //--------------------------------
    public const string INSTALL_TIME = "install_time";
    public const string TIER_POPUP_TIME = "tier_popup_time";

    /// <summary>
    /// update_legacy_logoff_timestamp writes under this name joined after a caller-supplied prefix.
    /// </summary>
    public const string LOGOFF_TIME = "logoff_time";

    public const string SALE_01_ACTIVATION_TIME = "sale_01_activation_time";
    public const string SALE_01_START_TIME = "sale_01_start_time";

    /// <summary>
    /// reads a date from a timestamp saved in playerprefs using the provided key 
    /// </summary>
	static public System.DateTime get_date_from_key(string key, System.DateTime default_date)
    {
		var default_ticks = default_date.ToBinary();
		// When the key is absent, the default's own binary string comes back and parses to
		// default_date; a stored string that is not a valid long falls through to returning
		// default_date.
		var ticks_as_string = PlayerPrefs.GetString(key, default_ticks.ToString());

		if (long.TryParse(ticks_as_string, out default_ticks))
			return System.DateTime.FromBinary(default_ticks);
		
		return default_date;
    }

    /// <summary>
    /// saves a date that can later being acessed with the provided key
    /// </summary>
	static public void save_date_with_key(string key, System.DateTime date)
    {
		PlayerPrefs.SetString(key, date.ToBinary().ToString());
    }

    /// <summary>
    /// updates a timestamp based on the legacy method of storing dates on playerprefs
    /// </summary>
	static public void update_legacy_logoff_timestamp(string prefix)
    {
		if (PlayerPrefs.HasKey(prefix + "logoff_month"))
		{
			// The legacy logoff save has no year or second, so the current year and second are
			// used and the year is corrected below.
			System.DateTime date = new System.DateTime(
				System.DateTime.Now.Year,
				PlayerPrefs.GetInt(prefix + "logoff_month", System.DateTime.Now.Month),
				PlayerPrefs.GetInt(prefix + "logoff_day", System.DateTime.Now.Day),
				PlayerPrefs.GetInt(prefix + "logoff_hour", System.DateTime.Now.Hour),
				PlayerPrefs.GetInt(prefix + "logoff_minute", System.DateTime.Now.Minute),
				System.DateTime.Now.Second);

			PlayerPrefs.DeleteKey(prefix + "logoff_month");
			PlayerPrefs.DeleteKey(prefix + "logoff_day");
			PlayerPrefs.DeleteKey(prefix + "logoff_hour");
			PlayerPrefs.DeleteKey(prefix + "logoff_minute");

			// A rebuilt date later than now within the current year must come from last year, so
			// it is moved back one. Example: now is 3 February and the saved date is 30 December,
			// so month 12 > 2 sets update_year and the date becomes 30 December of the previous
			// year. Equal month, day, hour and minute keeps the current year.
			bool update_year = false;

			if (date.Month > System.DateTime.Now.Month)
				update_year = true;
			else if (date.Month == System.DateTime.Now.Month)
			{
				if (date.Day > System.DateTime.Now.Day)
					update_year = true;
				else if (date.Day == System.DateTime.Now.Day)
				{
					if (date.Hour > System.DateTime.Now.Hour)
						update_year = true;
					else if (date.Hour == System.DateTime.Now.Hour)
					{
						if (date.Minute > System.DateTime.Now.Minute)
							update_year = true;
					}
				}
			}

			if (update_year)
				date = date.AddYears(-1);

			save_date_with_key(prefix + LOGOFF_TIME, date);
		}
    }

    /// <summary>
    /// converts old dates to the new ones
    /// </summary>
    static public void update_legacy_timestamps()
    {
		if (PlayerPrefs.HasKey("install_year"))
        {
            // Missing install month or day falls back to today's values; time of day is midnight
            // since only the date was stored.
            System.DateTime install = new System.DateTime(
                PlayerPrefs.GetInt("install_year", System.DateTime.Now.Year),
                PlayerPrefs.GetInt("install_month", System.DateTime.Now.Month),
                PlayerPrefs.GetInt("install_day", System.DateTime.Now.Day));

            PlayerPrefs.DeleteKey("install_year");
            PlayerPrefs.DeleteKey("install_month");
            PlayerPrefs.DeleteKey("install_day");

            save_date_with_key(INSTALL_TIME, install);
		}

		if (PlayerPrefs.HasKey("tier_popup_year"))
		{
			// Legacy popup dates kept no time, so the current time of day is combined with the
			// stored date; missing parts default to 1 January 1970.
			System.DateTime popup = new System.DateTime(
				PlayerPrefs.GetInt("tier_popup_year", 1970),
				PlayerPrefs.GetInt("tier_popup_month", 1),
				PlayerPrefs.GetInt("tier_popup_day", 1),
				System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);

			PlayerPrefs.DeleteKey("tier_popup_year");
			PlayerPrefs.DeleteKey("tier_popup_month");
			PlayerPrefs.DeleteKey("tier_popup_day");

			save_date_with_key(TIER_POPUP_TIME, popup);
		}

		if (PlayerPrefs.HasKey("sale_01_activation_year"))
		{
			// Missing components take the matching part of DateTime.MaxValue rather than the
			// current time.
			System.DateTime time = new System.DateTime(
				PlayerPrefs.GetInt("sale_01_activation_year", System.DateTime.MaxValue.Year),
				PlayerPrefs.GetInt("sale_01_activation_month", System.DateTime.MaxValue.Month),
				PlayerPrefs.GetInt("sale_01_activation_day", System.DateTime.MaxValue.Day),
				PlayerPrefs.GetInt("sale_01_activation_hour", System.DateTime.MaxValue.Hour),
				PlayerPrefs.GetInt("sale_01_activation_minute", System.DateTime.MaxValue.Minute),
				PlayerPrefs.GetInt("sale_01_activation_second", System.DateTime.MaxValue.Second));

			PlayerPrefs.DeleteKey("sale_01_activation_year");
			PlayerPrefs.DeleteKey("sale_01_activation_month");
			PlayerPrefs.DeleteKey("sale_01_activation_day");
			PlayerPrefs.DeleteKey("sale_01_activation_hour");
			PlayerPrefs.DeleteKey("sale_01_activation_minute");
			PlayerPrefs.DeleteKey("sale_01_activation_second");

			save_date_with_key(SALE_01_ACTIVATION_TIME, time);
		}

		// Converted the same way as the activation time, under its own legacy keys.
		if (PlayerPrefs.HasKey("sale_01_start_year"))
		{
			System.DateTime time = new System.DateTime(
				PlayerPrefs.GetInt("sale_01_start_year", System.DateTime.MaxValue.Year),
				PlayerPrefs.GetInt("sale_01_start_month", System.DateTime.MaxValue.Month),
				PlayerPrefs.GetInt("sale_01_start_day", System.DateTime.MaxValue.Day),
				PlayerPrefs.GetInt("sale_01_start_hour", System.DateTime.MaxValue.Hour),
				PlayerPrefs.GetInt("sale_01_start_minute", System.DateTime.MaxValue.Minute),
				PlayerPrefs.GetInt("sale_01_start_second", System.DateTime.MaxValue.Second));

			PlayerPrefs.DeleteKey("sale_01_start_year");
			PlayerPrefs.DeleteKey("sale_01_start_month");
			PlayerPrefs.DeleteKey("sale_01_start_day");
			PlayerPrefs.DeleteKey("sale_01_start_hour");
			PlayerPrefs.DeleteKey("sale_01_start_minute");
			PlayerPrefs.DeleteKey("sale_01_start_second");

			save_date_with_key(SALE_01_START_TIME, time);
		}
    }
}
