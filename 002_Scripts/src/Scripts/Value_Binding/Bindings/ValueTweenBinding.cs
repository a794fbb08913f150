/*
 * Drives a set of UITweeners from the bool state that ValueBoolBinding works out. trigger_binding
 * either sets each tweener's enabled flag directly or, with m_reverse_on_disable, passes the
 * tweener to TweenHelper.play with the state and that direction's reset flag. Unless
 * m_do_not_reset is set, it then resets the tweener. The finish callback added in Awake either
 * disables the tweener that just finished or, once no other tweener is running, triggers the
 * binding with false.
 */
using UnityEngine;

public class ValueTweenBinding : ValueBoolBinding
{
	[SerializeField] bool m_reset_on_enable = true;
	[SerializeField] bool m_reset_on_disable = true;
	[SerializeField] bool m_do_not_reset = false;
	[SerializeField] bool m_reverse_on_disable;
	[SerializeField] UITweener[] m_ui_tweener;

	/// <summary>
	/// Holds the last state only while m_reverse_on_disable is set; when true, each tweener
	/// disables itself as it finishes.
	/// </summary>
	bool m_disable_on_finish;

	protected override void trigger_binding(GameObject game_object, bool bool_value)
	{
		if (m_ui_tweener == null)
		{
			Debug.LogWarning("m_ui_tweener is null", this);
			return;
		}

		if (m_reverse_on_disable)
		{
			m_disable_on_finish = bool_value;
		}

		for (int index = 0; index < m_ui_tweener.Length; ++index)
		{
			if (!m_reverse_on_disable)
			{
				m_ui_tweener[index].enabled = bool_value;
			}
			else
			{
				TweenHelper.play(m_ui_tweener[index], bool_value, bool_value ? m_reset_on_enable : m_reset_on_disable);
			}

			if (!m_do_not_reset)
			{
				if ((bool_value && m_reset_on_enable) || (!bool_value && m_reset_on_disable))
				{
					m_ui_tweener[index].ResetToBeginning();
				}
			}
		}
	}

	public override void Awake()
	{
		// With no tweeners assigned, every UITweener component on this object is used.
		if (m_ui_tweener.is_null_or_empty())
		{
			m_ui_tweener = GetComponents<UITweener>();
		}

		for (int index = 0; index < m_ui_tweener.Length; ++index)
		{
			EventDelegate.Add(m_ui_tweener[index].onFinished, on_tweener_finished);
		}

		base.Awake();
	}

	void on_tweener_finished()
	{
		if (m_disable_on_finish)
		{
			for (int i = 0; i < m_ui_tweener.Length; ++i)
			{
				if (m_ui_tweener[i] == UITweener.current)
				{
					m_ui_tweener[i].enabled = false;
				}
			}
		}
		else
		{
			// After the last running tweener finishes, the binding is triggered with false;
			// game_object is null here, and trigger_binding does not read it.
			bool is_any_tween_active = false;

			for (int i = 0; i < m_ui_tweener.Length; ++i)
			{
				if (m_ui_tweener[i] != UITweener.current && m_ui_tweener[i].enabled)
				{
					is_any_tween_active = true;
				}
			}

			if (!is_any_tween_active)
			{
				trigger_binding(null, false);
			}
		}
	}
}
