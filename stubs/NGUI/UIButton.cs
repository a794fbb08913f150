// Stand-in for NGUI's UIButton: a click (the OnClick message NGUI's camera sends, here the host's tap) runs onClick while the button is enabled, and tells the listeners the game registers (register_button_pressed_delegate, the game's addition to NGUI).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	private static Action<GameObject> s_button_pressed;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] private bool m_is_enabled = true;

	public static void register_button_pressed_delegate(Action<GameObject> listener)
	{
		s_button_pressed -= listener;
		s_button_pressed += listener;
	}

	// a disabled button also turns its collider off, so that no tap reaches it
	public bool isEnabled
	{
		get { return m_is_enabled; }
		set
		{
			m_is_enabled = value;
			Collider collider = GetComponent<Collider>();
			if (collider != null)
			{
				collider.enabled = value;
			}
		}
	}

	// the game's name for isEnabled
	public bool IsAvailable
	{
		get { return isEnabled; }
		set { isEnabled = value; }
	}

	protected virtual void OnClick()
	{
		if (!enabled || !m_is_enabled)
		{
			return;
		}
		// Nested clicks run here; NGUI's UIButton skips any click while current is set.
		UIButton previous = current;
		current = this;
		try
		{
			if (s_button_pressed != null)
			{
				s_button_pressed(gameObject);
			}
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}
