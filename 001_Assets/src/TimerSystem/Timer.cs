/*
 * Abstract base for timers, holding the ID, type, pause flag and persistence flag. Subclasses
 * supply save, clear, reset and the time values. cancel runs the subclass clear and then raises
 * the shared cancelled event. build_save_key gives the PlayerPrefs key that subclasses build their
 * stored entries from.
 */
using UnityEngine;
using System;

namespace CyleBex
{
	public abstract class Timer
	{
		protected const string TIMER_ORIGINAL_DURATION_KEY = "OriginalDuration";
		protected const string TIMER_PARENT_OBJECT_NAME = "TimerManager";

		/// <summary>
		/// Static, so these events fire for every timer and pass the affected timer's ID.
		/// </summary>
		public static Action<string> on_timer_cancelled_event = null;
		public static Action<string> on_timer_reset_event = null;

		public string TimerID
		{
			get;
			protected set;
		}

		public bool Paused
		{
			get;
			protected set;
		}

		private bool m_timer_persists = true;
		public bool IsPersistent
		{
			get { return this.m_timer_persists; }
			set { this.m_timer_persists = value; }
		}

		/// <summary>
		/// The base reports false and ignores assignments; a subclass must override this to change
		/// either.
		/// </summary>
		public virtual bool IsNetworkReliant
		{
			get { return false; }
			set { return; }
		}

		public TimerType TimerType
		{
			get;
			protected set;
		}

		public virtual TimeSpan TimeRemaining
		{
			// default, just in case
			get { return TimeSpan.Zero; }
		}

		public virtual DateTime TargetDate
		{
			// default, just in case
			get { return DateTime.UtcNow; }
		}

		public abstract void save();
		public abstract void clear();
		public abstract void reset();

		/// <summary>
		/// clear runs before the event, so handlers see the stored data already removed.
		/// </summary>
		public virtual void cancel()
		{
			clear();

			if (on_timer_cancelled_event != null)
				on_timer_cancelled_event(TimerID);
		}

		protected string build_save_key()
		{
			// For example, TimerID "daily" gives "TimerManager::Timer_daily".
			return "TimerManager::Timer_" + TimerID;
		}

		public override string ToString()
		{
			return string.Format("Type<{0}>: ID={1}, TimeRemaining={2}, Savable={3}", GetType().ToString(), TimerID, TimeRemaining, IsPersistent);
		}
	}
}
