/*
 * Toggles a set of UI tweens forward and back on each click, and can also reverse them by itself
 * once m_play_reverse_time passes. Every enabled instance hears two static broadcasts, one for
 * open and one for close. Instances sharing a group id share one open state. An instance sharing a
 * force-reverse id closes its open tweens when another such instance opens.
 */
using System;
using UnityEngine;

public class OnClickPlayTweens : OnClickBase
{
    private static Action<OnClickPlayTweens> on_play_tween_opened = null;
    private static Action<OnClickPlayTweens> on_play_tween_closed;
    
	[SerializeField]
	private UITweener[] m_tweens;
	[SerializeField]
	private int m_play_reverse_time;
    [SerializeField]
    private string m_tweens_group_id = null;
    [SerializeField]
    private string m_force_reverse_tweens_group_id = null;
	[SerializeField]
    private bool m_restart_on_play;

    /// <summary>
    /// Tracks whether this instance counts as open. Another instance in the same group can set it,
    /// so the next click here closes instead of opening.
    /// </summary>
    private bool m_displaying_tweens = false;
	
	public string TweenGroupId
    {
        get { return m_tweens_group_id; }
    }

    public string ForceReverseTweenGroupId 
    {
        get { return m_force_reverse_tweens_group_id; }
    }
    
	private void OnEnable()
    {
        on_play_tween_opened += on_play_tween_opened_listener;
        on_play_tween_closed += on_play_tween_closed_listener;
    }

    private void OnDisable()
    {
        // Disabling while open resets the tweens through TweenHelper.reset and clears the state,
        // so the instance is closed when enabled again.
        if (m_displaying_tweens)
        {
            m_displaying_tweens = false;
            if (m_play_reverse_time > 0)
            {
                StopAllCoroutines();
            }
            TweenHelper.reset(m_tweens);
        }

        on_play_tween_opened -= on_play_tween_opened_listener;
        on_play_tween_closed -= on_play_tween_closed_listener;
    }
    
    private void OnDestroy()
    {
        on_play_tween_opened -= on_play_tween_opened_listener;
        on_play_tween_closed -= on_play_tween_closed_listener;
    }

    private void on_play_tween_opened_listener(OnClickPlayTweens tween)
    {
        if (tween == null || tween == this)
        {
            return;
        }

        // Example: A and B share the group "menu". Clicking A opens it and marks B open too, so
        // the next click on B closes. That click plays B's tweens in reverse and broadcasts close,
        // which clears A.
        if (!string.IsNullOrEmpty(m_tweens_group_id) && tween.TweenGroupId == m_tweens_group_id)
        {
            m_displaying_tweens = true;
        }

        // This fires whether or not the instance shares the tween group; force_reverse_tweens does
        // nothing unless this instance is open.
        if (!string.IsNullOrEmpty(m_force_reverse_tweens_group_id) && tween.ForceReverseTweenGroupId == m_force_reverse_tweens_group_id)
        {
            force_reverse_tweens();
        }
    }

    private void on_play_tween_closed_listener(OnClickPlayTweens tween)
    {
        if (tween == null || tween == this)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_tweens_group_id) && tween.TweenGroupId == m_tweens_group_id)
        {
            m_displaying_tweens = false;
        }
    }

    public void force_reverse_tweens()
    {
        if (m_displaying_tweens)
        {
            if (m_play_reverse_time > 0)
            {
                StopAllCoroutines();
            }
            m_displaying_tweens = false;
            TweenHelper.play(m_tweens, false, false);
        }
    }

    private void OnClick()
    {
        // The open broadcast goes out before the tweens play, so peers update their state first. A
        // positive m_play_reverse_time then schedules on_auto_reverse_timer_expired.
        if (!m_displaying_tweens)
        {
            m_displaying_tweens = true;
            if (on_play_tween_opened != null)
            {
                on_play_tween_opened(this);
            }
            TweenHelper.play(m_tweens, true, m_restart_on_play);
            
            if (m_play_reverse_time > 0)
            {
                GameHelper.wait_to_call(this, on_auto_reverse_timer_expired, m_play_reverse_time, false);
            }
        }

        // close if open
        else
        {
            m_displaying_tweens = false;
            if (on_play_tween_closed != null)
            {
                on_play_tween_closed(this);
            }
            TweenHelper.play(m_tweens, false, m_restart_on_play);

            if (m_play_reverse_time > 0)
            {
                StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// The state is checked again because a manual close or a forced reverse may already have
    /// closed the tweens.
    /// </summary>
    private void on_auto_reverse_timer_expired()
    {
        if (m_displaying_tweens)
        {
            m_displaying_tweens = false;
            TweenHelper.play(m_tweens, false, false);
        }
    }
}
