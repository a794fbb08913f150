using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ValueTextFieldNumberBinding : ValueBindingBase
{
	[SerializeField] string m_prefix;
	[SerializeField] string m_postfix;
	[SerializeField] string m_number_formatting_options = string.Empty;

	[SerializeField] bool m_enable_count_up = true;
	[SerializeField] bool m_enable_count_down = true;
	[SerializeField] float m_counting_timespan_in_seconds = 3.0f;
	[SerializeField] AnimationCurve m_counting_curve;
	/// <summary>
	/// Changes whose absolute size is at most this are applied instantly. With 1, a step from 10 to
	/// 11 jumps, while 10 to 12 counts.
	/// </summary>
	[SerializeField] int m_counting_threshold = 1;

	[SerializeField] bool m_enable_blinks_up;
	[SerializeField] bool m_enable_blinks_down;
	[SerializeField] float m_blinks_per_second = 2.0f;
	[SerializeField] float m_blinks_timespan_in_seconds = 3.0f;
	[SerializeField] Color m_blink_color_up = Color.green;
	[SerializeField] Color m_blink_color_down = Color.red;

	[SerializeField] bool m_enable_tween_scale;

	int m_starting_value; // starting counting value
	int m_target_value; // counting target
	int m_current_value; // current counting value
	float m_counting_time_counter;


	float m_blink_time_counter;
	Color m_current_blink_color = Color.white;
	Color m_original_color = Color.white;

	bool m_is_counting;
	bool m_is_blinking;

	UILabel m_numeric_label;
	NamedValueInt m_int_value;

	TweenScale m_tween_scale;

	public int TargetValue
	{
		get
		{
			return m_target_value;
		}
		set
		{
			// Coroutines cannot start on an inactive object, so the value is shown directly
			// without counting or blinking.
			if (!this.gameObject.activeInHierarchy)
			{
				m_target_value = value;
				m_current_value = value;

				set_text();
				return;
			}

			// The displayed number becomes the lerp origin for a new count.
			m_starting_value = m_current_value;
			m_target_value = value;

			apply_blinking();
			apply_counting();
		}
	}

	[Conditional("UNITY_EDITOR")]
	void validity_checks()
	{
		if (!m_enable_count_up && m_enable_count_down)
		{
		}
		if (!m_enable_blinks_up && m_enable_blinks_down)
		{
		}

		if (string.IsNullOrEmpty(m_named_value))
		{
			UnityEngine.Debug.LogError("ValueTextFieldNumberBinding: Invalid m_named_value!", this);
		}
	}

	void Awake()
	{
		m_numeric_label = GetComponent<UILabel>();
		m_original_color = m_numeric_label.color;
		m_current_blink_color = m_original_color;
		if (m_enable_tween_scale)
		{
			m_tween_scale = GetComponent<TweenScale>();
		}
	}

	void OnDestroy() 
	{
		if (m_int_value != null)
		{
			m_int_value.on_changed_event -= on_value_changed_listener;
			m_int_value.on_disconnect_event -= on_int_value_disconnect_listener;
		}
	}

	void on_value_changed_listener(NamedValueBase value_in)
	{
		// The cast relies on the event coming from the NamedValueInt bound in Update.
		TargetValue = (value_in as NamedValueInt).get_value();
	}
	void on_int_value_disconnect_listener(NamedValueBase value_in)
	{
		value_in.on_changed_event -= on_value_changed_listener;
		value_in.on_disconnect_event -= on_int_value_disconnect_listener;
		m_int_value = null;
	}

	void apply_blinking()
	{
		m_blink_time_counter = 0.0f;

		// A zero or negative rate or duration disables blinking. This also keeps the coroutine
		// from dividing by m_blinks_per_second.
		if (m_blinks_per_second > 0.0f && m_blinks_timespan_in_seconds > 0.0f)
		{
			// assign the color to use based on comparing the starting and target value
			// don't do any blinking if the new value is the same as the current value
			if (m_target_value > m_starting_value && m_enable_blinks_up)
			{
				m_current_blink_color = m_blink_color_up;
			}
			else if (m_target_value < m_starting_value && m_enable_blinks_down)
			{
				m_current_blink_color = m_blink_color_down;
			}

			// A running blink loop picks up the reset counter and the new colour, so it is
			// extended rather than doubled.
			if (!m_is_blinking)
			{
				StartCoroutine(update_color_coroutine());
			}
		}
	}

	IEnumerator update_color_coroutine()
	{
		m_is_blinking= true;

		// all handled in the coroutine, no more updates on color
		bool color_on = true;
		// With 2 blinks per second over 3 seconds, each phase lasts 0.5 s, giving 6 colour
		// toggles.
		float percentage_of_max_time = m_blink_time_counter / m_blinks_timespan_in_seconds;
		while (percentage_of_max_time < 1.0f)
		{
			m_numeric_label.color = color_on ? m_current_blink_color : m_original_color;
			color_on = !color_on;

			// wait time
			float wait = 1.0f / m_blinks_per_second;
			yield return new WaitForSeconds(wait);

			m_blink_time_counter += wait;

			percentage_of_max_time = m_blink_time_counter / m_blinks_timespan_in_seconds;
		}

		m_numeric_label.color = m_original_color;
		m_blink_time_counter = 0.0f;

		m_is_blinking = false;

		yield return null;
	}

	void apply_counting()
	{
		m_counting_time_counter = 0.0f;

		// bail out if the count direction is disabled
		if ((!m_enable_count_up && m_current_value < m_target_value) ||
			(!m_enable_count_down && m_current_value > m_target_value))
		{
			m_current_value = m_target_value;
			set_text();
			return;
		}

		// While a count is running, a new target is applied instantly. The running coroutine then
		// finds current equal to target and ends.
		if (!m_is_counting && m_counting_timespan_in_seconds > 0.0f)
		{
			// perform the threshold check
			int difference = m_target_value - m_current_value;

			if (Mathf.Abs(difference) > m_counting_threshold)
			{
				if ((m_enable_count_up && difference > 0) ||
					(m_enable_count_down && difference < 0))
				{
					StartCoroutine(update_number_coroutine());
					return;
				}
			}
		}

		// if we get to this point, then we are setting the current
		// value to the target instantly, and setting the text
		m_current_value = m_target_value;
		set_text();
	}

	IEnumerator update_number_coroutine()
	{
		m_is_counting = true;

		// enable tween scale if needed
		if (m_tween_scale != null)
		{
			m_tween_scale.enabled = true;
			m_tween_scale.ResetToBeginning();
		}

		float percentage_of_max_time = 0.0f;
		while (m_current_value != m_target_value)
		{
			// lerp the value
			if (percentage_of_max_time < 1.0f)
			{
				float percentage_toward_target;
				if (m_counting_curve != null && m_counting_curve.keys.Length > 0)
				{
					percentage_toward_target = m_counting_curve.Evaluate(percentage_of_max_time);
				}
				else
				{
					percentage_toward_target = percentage_of_max_time;
				}

				// Mathf.Lerp clamps the curve output to 0..1. From 100 to 200 with progress 0.25,
				// this shows 125.
				int temp_value = Mathf.RoundToInt(Mathf.Lerp(m_starting_value, m_target_value, percentage_toward_target));

				if (temp_value != m_current_value)
				{
					m_current_value = temp_value;

					set_text();
				}
			}
			else
			{
				// it's the end of the time loop, so perform the final 'force' of the target value
				m_current_value = m_target_value;
				set_text();
			}

			// wait time
			const float c_wait_time = 0.04f;
			yield return new WaitForSeconds(c_wait_time);

			m_counting_time_counter += c_wait_time;

			// update the percentage value now
			percentage_of_max_time = m_counting_time_counter / m_counting_timespan_in_seconds;
		}

		// at this point it's exactly equal to the target value, so it's safe
		// to set the starting value as the target to make calculations easier in the future
		m_starting_value = m_current_value;

		m_counting_time_counter = 0.0f;
		m_is_counting = false;

		// disable tween scale if active
		if (m_tween_scale != null)
		{
			m_tween_scale.enabled = false;

			// set to the starting value just in case
			m_tween_scale.value = m_tween_scale.from;
		}

		yield return null;
	}


	void set_text()
	{
		string text = string.Empty;

		// Without a bound int, the label shows only the prefix and postfix.
		if (m_int_value != null)
		{
			if (String.IsNullOrEmpty(m_number_formatting_options))
			{
				text = m_current_value.ToString();
			}
			else
			{
				text = String.Format(m_number_formatting_options, m_current_value);
			}
		}

		m_numeric_label.text = string.Format("{0}{1}{2}", m_prefix, text, m_postfix);
	}

	void Update()
	{
		if (m_int_value != null)
		{
			return;
		}

		if (!cache_value_registry())
		{
			return;
		}

		NamedValueBase value = m_value_registry.get_named_value(m_named_value);

		m_int_value = value as NamedValueInt;

		if (m_int_value != null)
		{
			m_int_value.on_changed_event += on_value_changed_listener;
			m_int_value.on_disconnect_event += on_int_value_disconnect_listener;

			// The first value is shown without counting or blinking.
			m_current_value = m_int_value.get_value();

			set_text();
		}
	}

	/// <summary>
	/// Deactivating the object stops its coroutines, so their end-of-loop cleanup never runs.
	/// Without resetting the flags here, m_is_counting would stay set and later changes would never
	/// start a new count.
	/// </summary>
	void OnDisable()
	{
		// ensure that it will be in sync next time from its live state
		if (m_is_counting)
		{
			m_is_counting = false;

			m_current_value = m_target_value;
			set_text();
		}

		if (m_is_blinking)
		{
			m_is_blinking = false;
			m_blink_time_counter = 0.0f;
			m_numeric_label.color = m_original_color;
		}
	}
}
