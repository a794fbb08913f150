/*
 * Abstract base for countdowns kept as float seconds instead of a target date. TimeRemaining and
 * TargetDate are both derived from m_remaining_duration, which subclasses decrease, and the target
 * date moves forward with the clock while the timer is paused. Pausing only takes effect when
 * IsPausable is true.
 */
using UnityEngine;
using System;

namespace CyleBex
{
	public abstract class TimerDuration : Timer
	{
		protected const string TIMER_REMAINING_DURATION_KEY = "RemainingDuration";
		protected const string TIMER_RECURRING_KEY = "RecurringEnabled";
		protected const string TIMER_PAUSABLE_KEY = "PausingEnabled";

		/// <summary>
		/// Both values are in seconds. Subclasses restore m_remaining_duration from
		/// m_original_duration on reset.
		/// </summary>
		protected float m_original_duration = 0f;
		protected float m_remaining_duration = 0f;

		private bool m_timer_pausable = true;
		public bool IsPausable
		{
			get { return this.m_timer_pausable; }
			set { this.m_timer_pausable = value; }
		}

		private bool m_timer_recurring = true;
		public bool IsRecurring
		{
			get { return this.m_timer_recurring; }
			set { this.m_timer_recurring = value; }
		}

		public override TimeSpan TimeRemaining { get { return TimeSpan.FromSeconds(m_remaining_duration); } }

		/// <summary>
		/// Recomputed on each read. For example, 30 seconds remaining gives now plus 30 seconds.
		/// </summary>
		public override DateTime TargetDate { get { return DateTime.UtcNow.AddSeconds(m_remaining_duration); } }

		public abstract override void save();
		public abstract override void clear();
		public abstract override void reset();

		public void pause_timer(bool paused)
		{
			// When IsPausable is false, the call is ignored, including a request to unpause.
			if (this.IsPausable)
				Paused = paused;
		}

		public override string ToString()
		{
			string str = base.ToString();
			str += string.Format(", Pausable={0}, Recurring{1}, OriginalDuration={2}s, RemainingDuration={3}s",
				this.IsPausable, this.IsRecurring, m_original_duration, m_remaining_duration);

			if (IsPausable)
				str += string.Format(", Paused={0}", this.Paused);

			return str;
		}
	}
}
