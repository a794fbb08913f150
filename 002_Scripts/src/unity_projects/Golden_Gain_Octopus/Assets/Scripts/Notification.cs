/*
 * Schedules Android local notifications when the app is paused or quit, and on start or resume
 * credits coin rewards from notifications that fired within the last hour. create_instance builds
 * the single instance, whose init records the player's usual log-on hour for today's day type,
 * reads received notifications, cancels pending ones, and loads the on/off setting and per-scene
 * regen rates from PlayerPrefs. On pause, if notifications are on and not yet saved or ignored, it
 * schedules a stamina-full notice per unlocked machine or, when none was set, a next-day notice,
 * plus a three-day notice. Each notice carries its reward as strings in a userInfo hashtable that
 * process_local_notifications reads back.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Manages all of the notifications that can go out to our player. 
/// </summary>
public class Notification : MonoBehaviour
{
	/// <summary>
	/// The ToString name of this value is stored in userInfo and compared against on receipt, so
	/// renaming a member changes what counts as a coin reward.
	/// </summary>
	private enum NotificationReward { None, Coins };

	/// <summary>
	/// Inspector-set template; for the max-regen case alert_body may hold {0} (max consumables) and
	/// {1} (arcade name) placeholders.
	/// </summary>
	[System.Serializable]
	private class NotificationEventInfo
	{
		public string alert_body = string.Empty;
		public string sent_parameter = string.Empty;
		public string success_parameter = string.Empty;

		public NotificationReward notification_reward = NotificationReward.None;
		public int reward_amount = 0;
	}

	/// <summary>
	/// A template combined with event name, parameter name and fire time; schedule_notification
	/// flattens it into an Android notification.
	/// </summary>
	private class NotificationInfo
	{
		public string alert_body = string.Empty;
		public string event_name = string.Empty;
		public string parameter_name = string.Empty;
		public string sent_value = string.Empty;
		public string success_value = string.Empty;
		
		public NotificationReward reward_given = NotificationReward.None;

		public int reward_amount = 0;
		public DateTime notification_time;

		public NotificationInfo(string new_event_name, string new_parameter_name, NotificationEventInfo notification_event_info, DateTime alert_time)
		{
			event_name = new_event_name;
			parameter_name = new_parameter_name;
			alert_body = notification_event_info.alert_body;
			sent_value = notification_event_info.sent_parameter;
			success_value = notification_event_info.success_parameter;
			reward_given = notification_event_info.notification_reward;
			reward_amount = notification_event_info.reward_amount;
			notification_time = alert_time;
		}
	}

	/// <summary>
	/// One entry of each pool is picked at random when that kind of notice is scheduled; an empty
	/// pool schedules nothing.
	/// </summary>
	[SerializeField]
	NotificationEventInfo[] m_max_regen_event_info;

	[SerializeField]
	NotificationEventInfo[] m_next_day_event_info;

	[SerializeField]
	NotificationEventInfo[] m_third_day_event_info;

	/// <summary>
	/// Offline regen minutes per consumable for scene indices 0 and 1, multiplied by missing
	/// consumables to get the stamina-full fire time.
	/// </summary>
	static int[] consumableRegenRate = new int[2];
	/// <summary>
	/// Persisted as "Notifications::on"; a missing key reads as 1, meaning on.
	/// </summary>
	static bool s_notifications_on = false;
	/// <summary>
	/// While true a pause schedules nothing; resume and quit clear it.
	/// </summary>
	static bool s_ignore_pause = false;
	static Notification s_instance = null;

	/// <summary>
	/// Stops a second scheduling pass within one pause; reset on resume.
	/// </summary>
	bool m_is_already_saved = false;

	private const string GAME_NAME = "Prize Claw";

	private const string PREF_NOTIFICATIONS_COUNT = "notifications_count";
	private const string PREF_NOTIFICATION_PARAMS = "notification_params_";
	/// <summary>
	/// Keys of the userInfo hashtable, shared by schedule_notification and
	/// process_local_notifications.
	/// </summary>
	private const string PARAM_EVENT_NAME = "event_name";
	private const string PARAM_PARAMETER_NAME = "parameter_name";
	private const string PARAM_SENT_VALUE = "sent_value";
	private const string PARAM_SUCCESS_VALUE = "success_value";
	private const string PARAM_REWARD_TYPE = "reward_type";
	private const string PARAM_REWARD_GIVEN = "reward_given";
	private const string PARAM_FIRE_DATE = "fire_date";

	/// <summary>
	/// PlayerPrefs keys holding a remembered log-on hour, one for weekdays and one each for
	/// Saturday and Sunday.
	/// </summary>
	private const string WEEKDAY_LOG_ON_STRING = "weekday_logon_time";
	private const string SATURDAY_LOG_ON_STRING = "saturday_logon_time";
	private const string SUNDAY_LOG_ON_STRING = "sunday_logon_time";
	private const int LOG_ON_MINIMUM_HOUR = 7;
	private const int LOG_ON_DEFAULT_HOUR = 10;
	private const int LOG_ON_DEFAULT_MINUTES = 30;

	/// <summary>
	/// Only the first call with a non-null prefab creates and initialises the instance; later calls
	/// do nothing.
	/// </summary>
	public static void create_instance(Notification prefab)
	{
		if (s_instance == null && prefab != null)
		{
			s_instance = Notification.Instantiate(prefab) as Notification;
			s_instance.init();
		}
	}

	
	private void init()
	{
		// Keeps the object across scene loads so the pause and quit callbacks keep arriving.
		DontDestroyOnLoad(this);

		// Runs before notifications are handled; it only touches the stored hour for today.
		process_log_on_time();

		// Received notifications must be read before clearing, because clearing cancels and
		// removes them.
		process_local_notifications();
		clear_local_notifications();

		s_notifications_on = PlayerPrefs.GetInt("Notifications::on", 1) == 0 ? false : true;
		// Rates are read for scenes 0 and 1, floored to whole minutes, defaulting to GameBase's
		// offline time per consumable.
		for (int i = 0; i < 2; i++)
		{
			setRegenRate(Mathf.FloorToInt(PlayerPrefs.GetFloat("scene_" + i + "::consumable_offline_regen_rate", GameBase.get_default_offline_time_per_consumable())), i);
		}
	}

	private void process_log_on_time()
	{
		string today_string = get_day_of_the_week_string(DateTime.Now.DayOfWeek);

		// for now we assume that the player is either logged on just before the hour or exactly on the hour, thus avoiding unnecessary
		// granularity/breakdown of minutes
		int default_hour = PlayerPrefs.GetInt(today_string, LOG_ON_DEFAULT_HOUR);
		// The current hour replaces the stored one only when MathHelper.within accepts it against
		// 7 and the stored hour; for example a stored 10 could become 8 by opening the game at 8,
		// so later notices for that day type fire at 8:30.
		if (MathHelper.within(DateTime.Now.Hour, LOG_ON_MINIMUM_HOUR, default_hour)) PlayerPrefs.SetInt(today_string, DateTime.Now.Hour);
	}

	/// <summary>
	/// Reads received notifications, clears them all, then credits each one that fired between 0
	/// and 60 minutes ago, has non-empty parameters, a parseable reward count and the Coins type;
	/// for example a notice 30 minutes old carrying "50" raises a bonus_currency of 100 to 150.
	/// </summary>
	private void process_local_notifications()
	{
		LocalNotificationAndroid[] notifications = LocalNotificationsAndroid.GetAllRecievedLocalNotifications();

		clear_local_notifications();

		for (int i = 0; i < notifications.Length; i++)
		{
			TimeSpan time_elapsed = DateTime.Now - notifications[i].fireDate;
			if (time_elapsed.TotalMinutes > 0 && notifications[i].userInfo != null) // make sure that the time of the notification has elapsed and that the user info is not null
			{
				string sent_parameter	= (string)notifications[i].userInfo[PARAM_PARAMETER_NAME];
				string success_parameter = (string)notifications[i].userInfo[PARAM_SUCCESS_VALUE];
				string reward_type = (string)notifications[i].userInfo[PARAM_REWARD_TYPE];
				

				// Notices older than an hour give nothing.
				if (time_elapsed.TotalMinutes <= 60 &&
					!String.IsNullOrEmpty(sent_parameter) && !String.IsNullOrEmpty(success_parameter))
				{
					int reward_given;
					// A reward count that is not an integer skips this notification.
					if (!int.TryParse((string)notifications[i].userInfo[PARAM_REWARD_GIVEN], out reward_given)) continue;

					if (reward_type == Notification.NotificationReward.Coins.ToString())
					{
						// The -1 default marks a missing key; no coins are added then, nor when
						// the reward is zero or negative.
						int bonus_currency = PlayerPrefs.GetInt("Player::bonus_currency", -1);
						if (bonus_currency >= 0 && reward_given > 0) PlayerPrefs.SetInt("Player::bonus_currency", bonus_currency + reward_given);
					}
				}
			}
		}
	}

	private void clear_local_notifications()
	{
		// Cancels scheduled notices and then clears received ones.
		LocalNotificationsAndroid.CancelAllLocalNotifications();

		// This is just to make sure there's nothing someone tries to recieve.
		LocalNotificationsAndroid.ClearLocalNotifications();
	}

	public static void setRegenRate(int rate, int scene)
	{
		// Scene indices outside 0..1 are ignored.
		if (scene >= 0 && scene < 2)
		{
			consumableRegenRate[scene] = rate;
		}
	}
	
	public static bool are_notifications_on()
	{
		return s_notifications_on;
	}

	public static void toggle_notifications()
	{
		s_notifications_on = !s_notifications_on;
		// The new setting is saved immediately so it survives restarts.
		PlayerPrefs.SetInt("Notifications::on", s_notifications_on ? 1 : 0);
	}

	public static void set_ignore_pause(bool ignore)
	{
		s_ignore_pause = ignore;
	}

	/// <summary>
	/// Pause schedules notices; resume resets the guard flags and credits received notices, which
	/// also clears them.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			if (s_notifications_on && paused && !m_is_already_saved && !s_ignore_pause)
			{
				m_is_already_saved = true;

				// only set next day and 3 day event if we don't have an end-of-stamina event going
				if (!set_max_regen_notification()) set_next_day_event(); 

				// The three-day notice is scheduled whether or not a stamina-full notice was.
				set_third_day_event();
			}
		}
		else
		{
			s_ignore_pause = false;
			m_is_already_saved = false;

			process_local_notifications();
		}
	}

	/// <summary>
	/// Checks scene 0, plus scene 1 once machine two is unlocked; for each with missing consumables
	/// and a positive rate it schedules a notice and returns true if any were scheduled.
	/// </summary>
	private bool set_max_regen_notification()
	{
		bool has_set_notification = false;

		bool machine_two_unlocked = PlayerPrefs.GetInt("machine_two_unlocked", 0) == 0 ? false : true;

		for (int i = 0; i < (machine_two_unlocked ? 2 : 1); i++)
		{
			int max_consumables = PlayerPrefs.GetInt("scene" + i + "::max_consumables", 20);
			int current_consumable_count = PlayerPrefs.GetInt("scene" + i + "::m_current_consumable_count", 0);
			int consumable_count_difference = max_consumables - current_consumable_count;
			if (consumable_count_difference > 0)
			{
				// Example: max 20, current 14, rate 5 gives 6 × 5 = 30 minutes, so the notice
				// fires 30.1 minutes from now.
				int minutes_till_final_consumable = consumable_count_difference * consumableRegenRate[i];

				if (minutes_till_final_consumable > 0)
				{
					string arcade_name = string.Empty;
					switch (i)
					{
						case 0: arcade_name = "Arcade"; break;
						case 1: arcade_name = "Space"; break;
					}

					// Send out one of the possible end-of-stamina notifications.
					if (m_max_regen_event_info.Length > 0)
					{
						// Range with int arguments excludes the upper bound, so any index of the
						// pool can be picked.
						int random_event_index = UnityEngine.Random.Range(0, m_max_regen_event_info.Length);

						// Set the time to the final minute.
						NotificationInfo notification_info = new NotificationInfo("MaxRegenEvent", "MaxRegenParameter", m_max_regen_event_info[random_event_index], DateTime.Now.AddMinutes(minutes_till_final_consumable + 0.1));
						notification_info.alert_body = notification_info.alert_body.Replace("{0}", max_consumables.ToString()).Replace("{1}", arcade_name);

						schedule_notification(notification_info);

						has_set_notification = true;
					}
				}
			}
		}

		return has_set_notification;
	}

	private void set_next_day_event()
	{
		if (m_next_day_event_info.Length > 0)
		{
			int random_event_index = UnityEngine.Random.Range(0, m_next_day_event_info.Length);
			// Fires tomorrow at the remembered hour for tomorrow's day type, at half past.
			NotificationInfo notification_info = new NotificationInfo("NextDayEvent", "NextDayParameter", m_next_day_event_info[random_event_index], get_time_of_day_event(DateTime.Now.AddDays(1)));
			schedule_notification(notification_info);
		}
	}

	private void set_third_day_event()
	{
		if (m_third_day_event_info.Length > 0)
		{
			int random_event_index = UnityEngine.Random.Range(0, m_third_day_event_info.Length);
			NotificationInfo notification_info = new NotificationInfo("After3DayEvent", "After3DayParameter", m_third_day_event_info[random_event_index], get_time_of_day_event(DateTime.Now.AddDays(3)));
			schedule_notification(notification_info);
		}
	}

	/// <summary>
	/// Every userInfo value is stored as a string because process_local_notifications casts each
	/// one back to string.
	/// </summary>
	private void schedule_notification(NotificationInfo notification_info)
	{
		Hashtable not_info = new Hashtable();
		not_info.Add(PARAM_EVENT_NAME, notification_info.event_name);
		not_info.Add(PARAM_PARAMETER_NAME, notification_info.parameter_name);
		not_info.Add(PARAM_SENT_VALUE, notification_info.sent_value);
		not_info.Add(PARAM_SUCCESS_VALUE, notification_info.success_value);
		not_info.Add(PARAM_REWARD_TYPE, notification_info.reward_given.ToString());
		not_info.Add(PARAM_REWARD_GIVEN, notification_info.reward_amount.ToString());

		LocalNotificationAndroid notification = new LocalNotificationAndroid()
		{
			alertTitle = GAME_NAME,
			tickerText = notification_info.alert_body,
			fireDate = notification_info.notification_time,
			alertBody = notification_info.alert_body,
			userInfo = not_info
		};

		LocalNotificationsAndroid.ScheduleLocalNotification(notification);
	}

	/// <summary>
	/// Builds a time on the given date at the stored hour for its day type and 30 minutes; for
	/// example a Saturday with a stored 9 gives 9:30 that Saturday, and no stored hour gives 10:30.
	/// </summary>
	private DateTime get_time_of_day_event(DateTime date_time)
	{
		string day_of_the_week_string = get_day_of_the_week_string(date_time.DayOfWeek);
		int hour = PlayerPrefs.GetInt(day_of_the_week_string, LOG_ON_DEFAULT_HOUR);
		return new DateTime(date_time.Year, date_time.Month, date_time.Day, hour, LOG_ON_DEFAULT_MINUTES, 0);
	}

	/// <summary>
	/// All five weekdays share one key, so one hour serves Monday through Friday.
	/// </summary>
	private string get_day_of_the_week_string(DayOfWeek day_of_the_week)
	{
		if (day_of_the_week == DayOfWeek.Sunday)
		{
			return SUNDAY_LOG_ON_STRING;
		}
		else if (day_of_the_week == DayOfWeek.Saturday)
		{
			return SATURDAY_LOG_ON_STRING;
		}

		return WEEKDAY_LOG_ON_STRING;
	}

	void OnApplicationQuit()
	{
		// Clearing the ignore flag first lets quitting schedule notices even after
		// set_ignore_pause(true).
		s_ignore_pause = false;
		OnApplicationPause(true);
	}
}
