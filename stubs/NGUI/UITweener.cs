// Stand-in for NGUI's UITweener: the base of the Tween* components. While enabled it runs a factor from 0 to 1 (or back) over duration seconds after delay,
// in game time or, with ignoreTimeScale, unscaled time; Once stops at the end, disables itself and runs onFinished (with current set to it), Loop starts over, PingPong turns back.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	// the tweener whose onFinished is running
	public static UITweener current;

	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool m_tween_started;
	private float m_start_time;
	private float m_last_real_time;
	private float m_factor;
	private bool m_forward = true;

	// the factor's change per second, its sign the direction
	private float amount_per_delta
	{
		get
		{
			float amount = duration > 0f ? 1f / duration : 1000f;
			return m_forward ? amount : -amount;
		}
	}

	// the delay counts again each time the tweener is enabled
	private void OnDisable()
	{
		m_tween_started = false;
	}

	private void Update()
	{
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		float delta = ignoreTimeScale ? time - m_last_real_time : Time.deltaTime;
		m_last_real_time = Time.realtimeSinceStartup;
		if (!m_tween_started)
		{
			delta = 0f;
			m_tween_started = true;
			m_start_time = time + delay;
		}
		if (time < m_start_time)
		{
			return;
		}
		m_factor += amount_per_delta * delta;
		if (style == Style.Loop)
		{
			if (m_factor > 1f || m_factor < 0f)
			{
				m_factor -= Mathf.Floor(m_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f)
			{
				m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
				m_forward = false;
			}
			else if (m_factor < 0f)
			{
				m_factor = -m_factor;
				m_factor -= Mathf.Floor(m_factor);
				m_forward = true;
			}
		}
		bool reached_end = duration <= 0f || (m_forward ? m_factor >= 1f : m_factor <= 0f);
		if (style != Style.Once || !reached_end)
		{
			Sample(m_factor, false);
			return;
		}
		m_factor = m_forward ? 1f : 0f;
		Sample(m_factor, true);
		enabled = false;
		if (current == this)
		{
			return;
		}
		UITweener previous = current;
		current = this;
		EventDelegate.Execute(onFinished);
		current = previous;
	}

	// applies the tween at that factor (0 the start, 1 the end)
	public void Sample(float factor, bool is_finished)
	{
		OnUpdate(Mathf.Clamp01(factor), is_finished);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void Play(bool forward)
	{
		m_forward = forward;
		enabled = true;
	}

	// back to the start of the current direction, the delay to count again
	public void ResetToBeginning()
	{
		m_tween_started = false;
		m_factor = m_forward ? 0f : 1f;
		Sample(m_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool is_finished);

	// the tweener of that type on the object (added if missing), set to play once forward from the start over duration seconds
	public static T Begin<T>(GameObject game_object, float duration) where T : UITweener
	{
		T tweener = game_object.GetComponent<T>();
		if (tweener == null)
		{
			tweener = game_object.AddComponent<T>();
		}
		tweener.m_tween_started = false;
		tweener.m_factor = 0f;
		tweener.m_forward = true;
		tweener.duration = duration;
		tweener.style = Style.Once;
		tweener.onFinished.Clear();
		tweener.enabled = true;
		return tweener;
	}
}
