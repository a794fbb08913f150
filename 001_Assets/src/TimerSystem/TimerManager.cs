using UnityEngine;
using Prime31;
using JsonObject = System.Collections.Hashtable;
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace CyleBex
{
	/// <summary>
	/// Provides a set of methods to manage and access <c>Timer</c> objects.
	/// </summary>
	public static class TimerManager
	{
		private const string TIMER_IDS_LIST_KEY = "CurrentTimerIds";
		private static Dictionary<string, Timer> s_timers = new Dictionary<string, Timer>();

		private static bool s_inited = false;

		public static void init()
		{
			// Loading and the event subscriptions happen only once.
			if (s_inited)
				return;

			s_inited = true;

			load_data();

			SessionManager.OnApplicationPauseEvent += on_application_paused_listener;
			SessionManager.OnApplicationQuitEvent += on_application_quit_listener;
		}

		/// <summary>
		/// Adds a <c>TimerDate</c> to this manager.
		/// </summary>
		/// <param name="timer_id">The unique identifier for this timer.</param>
		/// <param name="target_date">Target date the timer will end on.</param>
		/// <param name="persistent">Whether or not the timer should be saved (<c>true</c> by default).</param>
		/// <returns>The newly created <c>TimerDate</c> instance.</returns>
		public static TimerDate add_date_timer(string timer_id, DateTime target_date, bool persistent = true)
		{
			// Turned into a duration from now; TimerDate adds it back to UtcNow.
			return add_timer(TimerType.Date, timer_id, target_date - DateTime.UtcNow, persistent: persistent) as TimerDate;
		}

		/// <summary>
		/// Adds a <c>TimerStopwatch</c> to this manager.
		/// </summary>
		/// <param name="timer_id">The unique identifier for this timer.</param>
		/// <param name="duration">The duration of this timer.</param>
		/// <param name="alert_time">Remaining time at which the timer sends an alert via the action <c>on_timer_alert_reached_event</c>.</param>
		/// <param name="persistent">Whether or not the timer should be saved (<c>true</c> by default).</param>
		/// <returns>The newly created <c>TimerStopwatch</c> instance.</returns>
		public static TimerStopwatch add_stopwatch_timer(string timer_id, TimeSpan duration, TimeSpan alert_time = default(TimeSpan), bool persistent = true, bool pausable = true, bool recurring = false)
		{
			return add_timer(TimerType.Stopwatch, timer_id, duration, alert_time, persistent, pausable, recurring) as TimerStopwatch;
		}

		/// <summary>
		/// Adds a timer to this manager.
		/// </summary>
		/// <param name="type">The type of timer to add.</param>
		/// <param name="timer_id">The unique identifier for this timer.</param>
		/// <param name="duration">The duration of this timer.</param>
		/// <param name="alert_time">Remaining time at which the timer sends an alert via the action <c>on_timer_alert_reached_event</c>.</param>
		/// <param name="persistent">Whether or not the timer should be saved (<c>true</c> by default).</param>
		/// <returns>The newly created <c>Timer</c> instance.</returns>
		private static Timer add_timer(TimerType type, string timer_id, TimeSpan duration, TimeSpan alert_time = default(TimeSpan), bool persistent = true, bool pausable = true, bool recurring = false)
		{
			// If a timer with this ID has already been added, return that timer
			if (s_timers.ContainsKey(timer_id))
			{
				// The existing timer is returned unchanged, keeping its own duration and flags. If
				// it is of another type, the as-cast in the public callers yields null.
				return s_timers[timer_id];
			}

			Timer timer;
			if (type == TimerType.Stopwatch)
				timer = new TimerStopwatch(timer_id, duration, alert_time, persistent, pausable, recurring);
			else if (type == TimerType.Date)
				timer = new TimerDate(timer_id, duration, persistent);
			else
				return null;

			// Constructors have already saved persistent timers; this only registers the instance.
			s_timers[timer.TimerID] = timer;
			return timer;
		}

		/// <summary>
		/// Gets a <c>Timer</c> by its identifier.
		/// </summary>
		/// <param name="timer_id">The unique identifier.</param>
		/// <returns>The <c>Timer</c> when successful, otherwise <c>null</c>.</returns>
		private static Timer get_timer(string timer_id)
		{
			Timer timer = null;

			if (s_timers.TryGetValue(timer_id, out timer))
				return timer;

			return null;
		}

		/// <summary>
		/// Gets the time remaining of a given timer.
		/// </summary>
		/// <param name="timer_id">The timer's unique identifier.</param>
		/// <returns>The time remaining as a <c>TimeSpan</c>. Returns <c>TimeSpan.Zero</c> if unsuccessful.</returns>
		public static TimeSpan get_time_remaining(string timer_id)
		{
			Timer timer = get_timer(timer_id);
			if (timer != null)
				return s_timers[timer_id].TimeRemaining;

			return TimeSpan.Zero;
		}

		/// <summary>
		/// Gets the target date of a given timer.
		/// </summary>
		/// <param name="timer_id">The timer's unique identifier.</param>
		/// <returns>The <c>DateTime</c> target date. Returns <c>DateTime.UtcNow</c> if unsuccessful.</returns>
		public static DateTime get_target_date(string timer_id)
		{
			Timer timer = get_timer(timer_id);
			if (timer != null)
				return s_timers[timer_id].TargetDate;

			return DateTime.UtcNow;
		}

		/// <summary>
		/// "Cancels" a given timer, meaning it calls its clear() method and removes it from the PlayerPrefs file.
		/// </summary>
		/// <param name="timer_id">The timer's unique identifier.</param>
		public static void cancel_timer(string timer_id)
		{
			Timer timer = get_timer(timer_id);
			if (timer != null)
			{
				// cancel() clears saved data and raises on_timer_cancelled_event before the timer
				// is forgotten.
				s_timers[timer_id].cancel();
				s_timers.Remove(timer_id);
			}
		}

		public static void clear_timer(string timer_id)
		{
			if (!s_timers.ContainsKey(timer_id))
				return;

			// Same as cancel_timer but without on_timer_cancelled_event.
			s_timers[timer_id].clear();
			s_timers.Remove(timer_id);
		}

		public static void reset_timer(string timer_id)
		{
			if (!s_timers.ContainsKey(timer_id))
				return;

			// Not saved here; the new state is stored on the next save_data.
			s_timers[timer_id].reset();
		}

		/// <summary>
		/// Pauses all timers.
		/// </summary>
		public static void pause_timers(bool paused)
		{
			if (s_timers.Count == 0)
				return;

			foreach (string timer in s_timers.Keys)
			{
				// Only TimerDuration timers can pause; TimerDate timers keep running.
				TimerDuration tmp_timer = s_timers[timer] as TimerDuration;
				if (tmp_timer != null)
					tmp_timer.pause_timer(paused);
			}
		}

		/// <summary>
		/// Saves all timer data not yet saved.
		/// </summary>
		public static void save_data()
		{
			string timer_keys = string.Empty;

			if (s_timers.Count > 0)
			{
				foreach (string timer_id in s_timers.Keys)
				{
					s_timers[timer_id].save();
					// Entries are id~type pairs joined by commas, with type as the TimerType int.
					// Ids must not contain '~' or ',', or load_data splits them wrongly.
					timer_keys += timer_id + '~';
					timer_keys += (int)s_timers[timer_id].TimerType + ",";
				}
				// Drops the trailing comma. With no timers an empty string is stored, which clears
				// the list.
				timer_keys = timer_keys.TrimEnd(',');
			}

			// Only the id list is written here; each timer writes its own data in save().
			PlayerPrefs.SetString("TimerManager::" + TIMER_IDS_LIST_KEY, timer_keys);
		}

		private static void load_data()
		{
			string timer_keys = PlayerPrefs.GetString("TimerManager::" + TIMER_IDS_LIST_KEY, string.Empty);
			if (!string.IsNullOrEmpty(timer_keys))
			{
				string[] full_keys = timer_keys.Split(',');
				foreach (string full_key in full_keys)
				{
					string[] single_entry = full_key.Split('~');
					// Malformed entries are skipped rather than stopping the whole load.
					if (single_entry.Length != 2)
					{
						continue;
					}

					string key = single_entry[0];
					TimerType type;

					// Enum.Parse accepts the stored int text; anything unparsable skips the entry.
					try { type = (TimerType)Enum.Parse(typeof(TimerType), single_entry[1]); }
					catch { continue; }

					if (string.IsNullOrEmpty(key))
					{
						continue;
					}

					// A timer already in memory wins over its saved copy.
					if (s_timers.ContainsKey(key))
					{
						continue;
					}

					Timer timer = null;

					if (type == TimerType.Stopwatch)
						timer = TimerStopwatch.load(key);
					else if (type == TimerType.Date)
						timer = TimerDate.load(key);
					else
					{
						continue;
					}

					// load returns null for missing or incomplete data; such ids drop out of the
					// list on the next save_data.
					if (timer != null)
						s_timers[key] = timer;
				}
			}
		}

		/// <summary>
		/// Saves on pause as well as on quit, since a paused mobile app may be ended without a quit
		/// event.
		/// </summary>
		private static void on_application_paused_listener(bool new_session)
		{
			save_data();
		}

		private static void on_application_quit_listener()
		{
			save_data();
		}

		[Conditional("DEBUG")]
		public static void log_detailed_output()
		{
		}

		[Conditional("DEBUG")]
		public static void log_detailed_output(string timer_id)
		{
		}
	}
}
