using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drives a sprite's fill from a named progress float. Min and max come from fixed fields or from
/// other named values, and the fill counts toward each new target over time.
/// </summary>
public class ValueSpriteFillMultiBinding : ValueBindingBase
{
	/// <summary>
	/// float.MinValue and float.MaxValue mean unset. Awake copies only set values into m_min and
	/// m_max, which otherwise stay 0 until named bounds arrive.
	/// </summary>
	[SerializeField, HideInInspector]
	private float m_float_min_value = float.MinValue;
	[SerializeField, HideInInspector]
	private float m_float_max_value = float.MaxValue;

	[SerializeField, HideInInspector]
	private string m_named_value_min;
	[SerializeField, HideInInspector]
	private string m_named_value_max;

	[SerializeField]
	private float m_counting_timespan_in_seconds = 3.0f;	// if set to 0 change will be instant

	[SerializeField]
	private float m_time_between_updates = 0.04f;			// in this time the sprite will lurch closer to the target

	[SerializeField]
	private bool m_enable_count_up = true;					// count up enabled

	[SerializeField]
	private bool m_enable_count_down = true;				// count down enabled

	[SerializeField]
	private AnimationCurve m_counting_curve;				// speed curve to use, linear if not set

	[SerializeField]
	private bool m_prefill_initial_value;					// fill the initial value instantly

	[SerializeField]
	private bool m_reverse_fill_percentage;					// if true begins at 1 and approaches 0, otherwise begins at 0 and approaches 1

	[SerializeField]
	private UI2DSprite m_filled_sprite_glow;				// display whilst the sprite is filling and hide when complete

	private NamedValueFloat m_value_progress;
	private NamedValueFloat m_value_min;
	private NamedValueFloat m_value_max;

	private float m_min;
	private float m_max;

	private float m_starting_value;								// when the count occurs
	private float m_target_value;								// the destination
	private float m_current_value;								// the currently displayed value

	private float m_counting_time_counter;				// amount of time elapsed, reset when count has completed
	private bool m_is_counting;							// managed state of the count

	private bool m_prefill_applied = false;

	private UISprite m_filled_sprite;
	private UI2DSprite m_filled_sprite_2d;

	public override IEnumerable<string> NamedValues
	{
		get
		{
			yield return m_named_value;
			yield return m_named_value_max;
			yield return m_named_value_min;
		}
	}

	public float TargetValue
	{
		get
		{
			return m_target_value;
		}
		set
		{
			// wait until the configured min/max values are bound
			if (((string.IsNullOrEmpty(m_named_value_min) == false && m_value_min == null) ||
				 (string.IsNullOrEmpty(m_named_value_max) == false && m_value_max == null)))
			{
				// Don't trigger updates yet.
				return;
			}

			// An inactive object cannot start a coroutine, so the value is applied at once.
			if(!gameObject.activeInHierarchy)
			{
				instant_fill(value);
				return;
			}

            // Only the first accepted target may skip the animation; every later target counts.
            if (m_prefill_initial_value && !m_prefill_applied)
            {
                m_prefill_applied = true;
                instant_fill(value);
		        return;
            }

            //	Store current start
            m_starting_value = m_current_value;
			
			// set the destination
			m_target_value = value;

			// Starting from the displayed value means a retarget during a count continues from
			// where the bar currently is.
			apply_counting();
		}
	}

	public void Awake()
	{
		// candidates for several binding types
		m_filled_sprite = gameObject.GetComponent<UISprite>();
		// UISprite takes precedence; UI2DSprite is only looked up when there is none.
		if (m_filled_sprite == null)
		{
			m_filled_sprite_2d = gameObject.GetComponent<UI2DSprite>();
		}

		// there is some simplicity in handling the data here instead of everywhere else.
		if (m_float_min_value != float.MinValue)
		{
			m_min = m_float_min_value;
		}
		if (m_float_max_value != float.MaxValue)
		{
			m_max = m_float_max_value;
		}
	}

	private void instant_fill(float amount)
	{
		m_target_value = amount;
		m_current_value = amount;
		set_fill();
	}

	private void apply_counting()
	{
		// The timer is reset so a coroutine that is already running restarts its timespan for the
		// new target instead of a second one being started. Directions that are disabled snap
		// straight to the target.
		m_counting_time_counter = 0.0f;

		// not counting in these directions, change data then finish
		if ((!m_enable_count_up && m_current_value < m_target_value) ||
			(!m_enable_count_down && m_current_value > m_target_value))
		{
			m_current_value = m_target_value;
			set_fill();
			return;
		}

		if (m_counting_timespan_in_seconds > 0.0f)
		{
			if (!m_is_counting)
			{
				StartCoroutine(update_number_coroutine());
			}
		}
		else  // instant fill
		{
			m_current_value = m_target_value;
			set_fill();
		}
	}

	private IEnumerator update_number_coroutine()
	{
		// m_is_counting is set while the coroutine runs, so apply_counting never starts a second
		// one.
		m_is_counting = true;
		if (m_filled_sprite_glow != null)
		{
			m_filled_sprite_glow.gameObject.SetActive(true);
		}

		// declare loop data here so it isn't recreated in the loop
		float percentage_of_max_time = 0.0f;

		// if the target value is reached the coroutine ends
		while (m_current_value != m_target_value)
		{
			// if we have enough time up the current value
			if (percentage_of_max_time < 1.0f)
			{
				float percentage_toward_target = 0.0f;

				// if we have a curve-based speed use it
				if (m_counting_curve != null && m_counting_curve.keys.Length > 0)
				{
					percentage_toward_target = m_counting_curve.Evaluate(percentage_of_max_time);
				}
				else
				{
					percentage_toward_target = percentage_of_max_time;
				}
				// Without a curve, a 3 s timespan with 0.04 s updates takes 75 steps of about
				// 1.33% each.
				float new_value = Mathf.Lerp (m_starting_value, m_target_value, percentage_toward_target);

				if (new_value != m_current_value)
				{
					m_current_value = new_value;

					// apply the update
					set_fill();
				}
			}
			else
			{
				// Once the timespan has elapsed, the value snaps to the target, so a curve that
				// never reaches 1 still ends exactly on it.
				m_current_value = m_target_value;
				set_fill();
				break;
			}

			// wait until the next update
			yield return new WaitForSeconds(m_time_between_updates);

			// update the timer after a wait in case we skip
			m_counting_time_counter += m_time_between_updates;

			// percentage 0-1
			percentage_of_max_time = m_counting_time_counter / (float)m_counting_timespan_in_seconds;
		}

		if (m_filled_sprite_glow != null)
		{
			m_filled_sprite_glow.gameObject.SetActive(false);
		}

		// The start is kept at the reached value so the next target counts from here.
		m_starting_value = m_current_value;
		m_counting_time_counter = 0.0f;
		m_is_counting = false;

		yield return null;
	}

	private void set_fill()
	{
		// limit our visual width to the min/max seeds
		if (m_current_value < m_min)
		{
			m_current_value = m_min;
		}
		if (m_current_value > m_max)
		{
			m_current_value = m_max;
		}

		// get the percentage fill from this datapoint
		float percentage = get_percentage_conversion(m_current_value);

		// reverse the percentage if so desired
		if (m_reverse_fill_percentage)
		{
			// Applied after the range conversion, so 0.25 becomes 0.75.
			percentage = 1.0f - percentage;
		}

		// data cannot be set on NGUI directly, numerous targets are available
		if (m_filled_sprite != null)
		{
			m_filled_sprite.fillAmount = percentage;
		}
		else if(m_filled_sprite_2d != null)
		{
			m_filled_sprite_2d.fillAmount = percentage;
		}

		if (m_filled_sprite_glow != null)
		{
			// The glow is controlled by the above object's fill amount
			m_filled_sprite_glow.fillAmount = percentage;
		}
	}

	private float get_percentage_conversion(float data)
	{
		// Equal bounds would divide by zero, so the fill is 0.
		if (Math.Abs(m_max - m_min) < float.Epsilon)
		{
			return 0;
		}

		// convert values in a range to 0-1 percentage
		float percentage = (data - m_min) / (m_max - m_min);

		return percentage;
	}

	private void Update()
	{
		if (!cache_value_registry())
		{
			return;
		}

		// The three values bind independently. Binding min or max re-applies the progress value,
		// which the TargetValue setter ignores until every named bound is present.
		if (m_value_progress == null)
		{
			m_value_progress = m_value_registry.get_named_value(m_named_value) as NamedValueFloat;

			if (m_value_progress != null)
			{
				TargetValue = m_value_progress.get_value();
				m_value_progress.on_changed_event += on_value_changed_listener;
				m_value_progress.on_disconnect_event += on_value_disconnect_listener;
			}
		}

		if (string.IsNullOrEmpty(m_named_value_min) == false &&
			m_value_min == null)
		{
			m_value_min = m_value_registry.get_named_value(m_named_value_min) as NamedValueFloat;

			if (m_value_min != null)
			{
				m_min = m_value_min.get_value();
				if (m_value_progress != null)
				{
					TargetValue = m_value_progress.get_value();
				}
				m_value_min.on_changed_event += on_value_changed_listener;
				m_value_min.on_disconnect_event += on_value_disconnect_listener;
			}
		}

		if (string.IsNullOrEmpty(m_named_value_max) == false &&
			m_value_max == null)
		{
			m_value_max = m_value_registry.get_named_value(m_named_value_max) as NamedValueFloat;

			if (m_value_max != null)
			{
				m_max = m_value_max.get_value();
				if (m_value_progress != null)
				{
					TargetValue = m_value_progress.get_value();
				}
				m_value_max.on_changed_event += on_value_changed_listener;
				m_value_max.on_disconnect_event += on_value_disconnect_listener;
			}
		}

	}

	private void OnDestroy()
	{
		if (m_value_progress != null)
		{
			m_value_progress.on_changed_event -= on_value_changed_listener;
			m_value_progress.on_disconnect_event -= on_value_disconnect_listener;
		}

		if (m_value_min != null)
		{
			m_value_min.on_changed_event -= on_value_changed_listener;
			m_value_min.on_disconnect_event -= on_value_disconnect_listener;
		}

		if (m_value_max != null)
		{
			m_value_max.on_changed_event -= on_value_changed_listener;
			m_value_max.on_disconnect_event -= on_value_disconnect_listener;
		}
	}

	private void on_value_changed_listener(NamedValueBase value_in)
	{
		NamedValueFloat value = value_in as NamedValueFloat;

		// Dispatches by name, so a name shared with the progress value is handled as progress.
		if (value.Name == m_named_value)
		{
			TargetValue = value.get_value();
		}
		else if (value.Name == m_named_value_min)
		{
			m_min = value.get_value();
			// A change to a bound re-applies progress so the fill is rescaled to the new range.
			TargetValue = m_value_progress.get_value();
		}
		else if (value.Name == m_named_value_max)
		{
			m_max = value.get_value();
			TargetValue = m_value_progress.get_value();
		}
	}

	private void on_value_disconnect_listener(NamedValueBase value_in)
	{
		// Only unsubscribes. The field stays set, so Update does not look this name up again.
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_value_disconnect_listener;
	}

	private void OnDisable()
	{
		// Disabling stops coroutines, so an unfinished count is completed at once. The flag is
		// cleared so the next target can start a new coroutine.
		if (m_is_counting)
		{
			m_is_counting = false;

			m_current_value = m_target_value;

			set_fill();

			if (m_filled_sprite_glow != null)
			{
				m_filled_sprite_glow.gameObject.SetActive(false);
			}
		}
	}
}
