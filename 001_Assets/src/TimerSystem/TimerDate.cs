/*
 * A wall-clock timer that ends at a fixed UTC target date. Remaining time is computed from
 * DateTime.UtcNow on every read, so no update loop is needed and time keeps passing while the app
 * is closed. The original duration and target date are stored as two separate PlayerPrefs entries
 * through TimeSaver. load rebuilds a timer through the private constructor and returns null when
 * either stored value is missing.
 */
using UnityEngine;
using System;
using System.Collections;
using Prime31;
using JsonObject = System.Collections.Hashtable;

namespace CyleBex
{
	public class TimerDate : Timer
	{
		private const string TIMER_TARGET_DATE_KEY = "TargetDate";

		private DateTime m_target_date = new DateTime();
		private TimeSpan m_original_duration = TimeSpan.Zero;

		/// <summary>
		/// Used only by load; it sets just the ID and skips the save the public constructors
		/// perform.
		/// </summary>
		private TimerDate(string timer_id)
		{
			this.TimerID = timer_id;
		}

		/// <summary>
		/// Turns a duration into a target date. For example, one hour at 12:00 UTC gives a 13:00
		/// target, and the original duration is recomputed from a second UtcNow read.
		/// </summary>
		public TimerDate(string timer_id, TimeSpan duration, bool savable = true) : this(timer_id, DateTime.UtcNow.Add(duration), savable) { }
		public TimerDate(string timer_id, DateTime target_date, bool persists = true)
		{
			this.TimerID = timer_id;
			this.IsPersistent = persists;
			this.TimerType = CyleBex.TimerType.Date;

			this.m_target_date = target_date;
			// A target already in the past gives a negative original duration.
			this.m_original_duration = target_date - DateTime.UtcNow;

			// Persists immediately when IsPersistent is true.
			this.save();
		}

		public static TimerDate load(string timer_id)
		{
			TimerDate timer = new TimerDate(timer_id);
			if (timer.load_timer())
				return timer;

			return null;
		}

		/// <summary>
		/// Goes negative once the target passes; the value is not clamped at zero.
		/// </summary>
		public override TimeSpan TimeRemaining { get { return m_target_date - DateTime.UtcNow; } }

		public override DateTime TargetDate { get { return m_target_date; } }

		public override void reset()
		{
			// Restarts from now with the same length. For example, a one-hour timer reset at 15:00
			// targets 16:00. Only memory changes; the stored target is updated on the next save().
			m_target_date = DateTime.UtcNow.Add(m_original_duration);

			if (on_timer_reset_event != null)
				on_timer_reset_event(this.TimerID);
		}

		public override void clear()
		{
			// The keys take the form "TimerManager::Timer_<id>:OriginalDuration" and
			// "...:TargetDate".
			TimeSaver.delete_data(this.build_save_key() + ":" + TIMER_ORIGINAL_DURATION_KEY);
			TimeSaver.delete_data(this.build_save_key() + ":" + TIMER_TARGET_DATE_KEY);
		}

		public override void save()
		{
			if (this.IsPersistent)
				this.save_data();
		}

		private void save_data()
		{
			TimeSaver.save_time_span(this.build_save_key() + ":" + Timer.TIMER_ORIGINAL_DURATION_KEY, m_original_duration);
			TimeSaver.save_date(this.build_save_key() + ":" + TIMER_TARGET_DATE_KEY, m_target_date);
		}

		private bool load_timer()
		{
			m_original_duration = TimeSaver.load_time_span(this.build_save_key() + ":" + Timer.TIMER_ORIGINAL_DURATION_KEY, TimeSpan.Zero);
			m_target_date = TimeSaver.load_date(this.build_save_key() + ":" + TIMER_TARGET_DATE_KEY, DateTime.MinValue);
			// Set here because the private constructor leaves TimerType unset.
			TimerType = CyleBex.TimerType.Date;

			// A zero duration or the MinValue fallback counts as no saved timer. So a timer stored
			// with a zero original duration does not reload.
			if (m_original_duration == TimeSpan.Zero || m_target_date == DateTime.MinValue)
				return false;

			return true;
		}

		public override string ToString()
		{
			return base.ToString() + String.Format(", CurrentTargetDate{0}, OriginalDuration={1}s, RemainingDuration={2}s", m_target_date.ToString(), m_original_duration.TotalSeconds, (m_target_date - DateTime.UtcNow).TotalSeconds);
		}
	}
}
