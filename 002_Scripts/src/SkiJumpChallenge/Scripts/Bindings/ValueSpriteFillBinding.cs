/*
 * Sets the fillAmount of the UISprite on this object to where the bound float lies between
 * m_min_value and m_max_value, optionally inverted.
 */
using UnityEngine;
using System;

public class ValueSpriteFillBinding : ValueFloatBinding
{
	[SerializeField]
	private float m_min_value = int.MinValue;

	[SerializeField]
	private float m_max_value = int.MaxValue;

	[SerializeField]
	private bool m_invert;

	private UISprite m_filled_sprite;

	public override void Awake()
	{
		base.Awake();

		m_filled_sprite = gameObject.GetComponent<UISprite>();
	}

	private float get_percentage_conversion(float data)
	{
		if (Math.Abs(m_max_value - m_min_value) < float.Epsilon)
		{
			return 0;
		}

		// For example, with min 0 and max 200, a value of 50 gives 0.25, or 0.75 when inverted.
		float percentage = (data - m_min_value) / (m_max_value - m_min_value);
		if (m_invert)
		{
			return 1.0f - percentage;
		}

		return percentage;
	}

	protected override void trigger_binding(GameObject game_object, float new_value)
	{
		// The default int.MinValue and int.MaxValue act as no limit, so the value is only clamped
		// against bounds that were changed.
		if (m_min_value != int.MinValue && new_value < m_min_value)
		{
			new_value = m_min_value;
		}
		if (m_max_value != int.MaxValue && new_value > m_max_value)
		{
			new_value = m_max_value;
		}

		if (m_filled_sprite == null)
		{
			return;
		}

		m_filled_sprite.fillAmount = get_percentage_conversion(new_value);
	}
}
