/*
 * A countdown driven by the Unity update event. Each unpaused frame subtracts its delta from the
 * remaining seconds, then raises the static time-updated, alert or finished events with the timer
 * ID. A recurring timer restarts when it finishes. All state is stored as one JSON string under
 * the timer's key. Both the public constructor and load subscribe to updates, and only clear
 * unsubscribes, so a timer keeps ticking until it is cleared.
 */
using UnityEngine;
using Prime31;
using JsonObject = System.Collections.Hashtable;
using System;
using System.Text;
using ObveVel;

namespace CyleBex
{
	public class TimerStopwatch : TimerDuration
	{
		private const string TIMER_ALERT_TIME_KEY = "AlertTime";
		private const string TIMER_ALERT_FIRED_KEY = "AlertFired";

		/// <summary>
		/// Remaining-seconds threshold for the alert. At zero the alert never fires, because
		/// reaching zero takes the finished branch instead.
		/// </summary>
		private float m_alert_time = 0f;
		/// <summary>
		/// Limits the alert to once per run; reset clears it.
		/// </summary>
		private bool m_alert_has_fired = false;

		/// <summary>
		/// Raised on every unpaused tick of a running timer, with the ID and the new remaining
		/// seconds.
		/// </summary>
		public static Action<string, float> on_time_updated_event = null;

		public static Action<string> on_timer_finished_event = null;

		public static Action<string> on_timer_alert_reached_event = null;

		/// <summary>
		/// Used only by load, to set the ID before the stored state is read.
		/// </summary>
		private TimerStopwatch(string timer_id)
		{
			this.TimerID = timer_id;
		}

		/// <summary>
		/// Turns a target date into a duration. A past target gives a negative duration, which the
		/// update handler treats as already finished.
		/// </summary>
		public TimerStopwatch(string timer_id, DateTime target, TimeSpan alert_time = default(TimeSpan), bool persists = false, bool pausable = true, bool recurring = false)
			: this(timer_id, target - DateTime.UtcNow, alert_time, persists, pausable, recurring) { }

		public TimerStopwatch(string timer_id, TimeSpan duration, TimeSpan alert_time = default(TimeSpan), bool persists = false, bool pausable = true, bool recurring = false)
		{
			this.TimerID = timer_id;
			this.TimerType = CyleBex.TimerType.Stopwatch;
			this.IsPersistent = persists;
			this.IsPausable = pausable;
			this.IsRecurring = recurring;

			this.m_original_duration = (float)duration.TotalSeconds;
			this.m_remaining_duration = (float)duration.TotalSeconds;
			this.m_alert_time = (float)alert_time.TotalSeconds;
			// An alert at or above the duration is dropped to zero. For example, a 10 s timer with
			// a 15 s alert would otherwise fire on its first tick.
			if (m_remaining_duration <= m_alert_time)
			{
				m_alert_time = 0f;
			}

			init();
			save();
		}

		/// <summary>
		/// Subscribes to updates only after a successful load, so failed loads leave no listener
		/// behind.
		/// </summary>
		public static TimerStopwatch load(string timer_id)
		{
			TimerStopwatch timer = new TimerStopwatch(timer_id);
			if (timer.load_timer())
			{
				timer.init();
				return timer;
			}

			return null;
		}

		private void init()
		{
			// Each call adds one more subscription; the constructor and load each call it once.
			UnityEventManager.Instance.on_unity_update_event += on_unity_update_listener;
		}

		/// <summary>
		/// Does not change the pause state, and does not write to storage.
		/// </summary>
		public override void reset()
		{
			this.m_alert_has_fired = false;
			m_remaining_duration = m_original_duration;

			if (on_timer_reset_event != null)
				on_timer_reset_event(this.TimerID);
		}

		public override void clear()
		{
			// Removes the stored JSON and stops the ticking, so a cleared timer no longer counts
			// down.
			PlayerPrefs.DeleteKey(this.build_save_key());
			UnityEventManager.Instance.on_unity_update_event -= on_unity_update_listener;
		}

		/// <summary>
		/// Example with 1.0 s left: a 0.4 s frame leaves 0.6 s and raises the update. Later, 0.2 s
		/// minus 0.4 s gives -0.2 s and raises the finished event. A non-recurring timer is then
		/// clamped to 0, so later ticks return early. A recurring timer restarts at its original
		/// duration. The alert is checked only when the timer did not finish, so a tick that
		/// crosses both the alert and zero raises only the finished event.
		/// </summary>
		private void on_unity_update_listener(float delta_time)
		{
			if (!this.Paused)
			{
				if (m_remaining_duration <= 0f)
					return;

				m_remaining_duration -= delta_time;

				if (on_time_updated_event != null)
					on_time_updated_event(this.TimerID, m_remaining_duration);

				if (m_remaining_duration <= 0f)
				{
					if (on_timer_finished_event != null)
						on_timer_finished_event(this.TimerID);

					if (this.IsRecurring)
						this.reset();
					else
						m_remaining_duration = 0f;
				}
				else if (!m_alert_has_fired && m_remaining_duration <= m_alert_time)
				{
					m_alert_has_fired = true;

					if (on_timer_alert_reached_event != null)
						on_timer_alert_reached_event(this.TimerID);
				}
			}
		}

		public override void save()
		{
			if (this.IsPersistent)
				this.save_data();
		}

		private void save_data()
		{
			// Written as a Hashtable serialized with the Prime31 to_json extension; the durations
			// are stored as float seconds.
			string json = new JsonObject()
			{
				{ Timer.TIMER_ORIGINAL_DURATION_KEY, m_original_duration },
				{ TIMER_REMAINING_DURATION_KEY, m_remaining_duration },
				{ TIMER_ALERT_TIME_KEY, m_alert_time },
				{ TIMER_ALERT_FIRED_KEY, m_alert_has_fired },
				{ TIMER_RECURRING_KEY, this.IsRecurring },
				{ TIMER_PAUSABLE_KEY, this.IsPausable }
			}.to_json();

			PlayerPrefs.SetString(this.build_save_key(), json);
		}

		private bool load_timer()
		{
			string timer_json = string.Empty;

			timer_json = PlayerPrefs.GetString(this.build_save_key(), string.Empty);

			if (string.IsNullOrEmpty(timer_json))
				return false;

			// All six keys must be present, or the load fails and load returns null.
			JsonObject timer_data = timer_json.hash_table_from_json();

			if (timer_data != null)
			{
				if (!this.validate_data(timer_data))
				{
					return false;
				}

				// Convert.ToSingle accepts whatever numeric type the JSON parser returns for these
				// values.
				m_original_duration = Convert.ToSingle(timer_data[TIMER_ORIGINAL_DURATION_KEY]);
				m_remaining_duration = Convert.ToSingle(timer_data[TIMER_REMAINING_DURATION_KEY]);
				m_alert_time = Convert.ToSingle(timer_data[TIMER_ALERT_TIME_KEY]);
				m_alert_has_fired = (bool)timer_data[TIMER_ALERT_FIRED_KEY];
				IsRecurring = (bool)timer_data[TIMER_RECURRING_KEY];
				IsPausable = (bool)timer_data[TIMER_PAUSABLE_KEY];
				// Only persistent timers are saved, so a loaded timer is marked persistent.
				IsPersistent = true;
				TimerType = CyleBex.TimerType.Stopwatch;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks only that the keys are present, and checks all six before returning.
		/// </summary>
		private bool validate_data(JsonObject table)
		{
			bool bValidResult = true;

			if (!table.ContainsKey(TIMER_ORIGINAL_DURATION_KEY))
				bValidResult = false;

			if (!table.ContainsKey(TIMER_REMAINING_DURATION_KEY))
				bValidResult = false;

			if (!table.ContainsKey(TIMER_ALERT_TIME_KEY))
				bValidResult = false;

			if (!table.ContainsKey(TIMER_ALERT_FIRED_KEY))
				bValidResult = false;

			if (!table.ContainsKey(TIMER_RECURRING_KEY))
				bValidResult = false;

			if (!table.ContainsKey(TIMER_PAUSABLE_KEY))
				bValidResult = false;

			return bValidResult;
		}

		public override string ToString()
		{
			return base.ToString() + String.Format(", Alerts At {0}s remaining", m_alert_time);
		}
	}
}
