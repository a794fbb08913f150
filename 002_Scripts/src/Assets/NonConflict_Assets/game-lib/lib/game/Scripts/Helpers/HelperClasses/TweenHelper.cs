using ne_util;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helper class used to perform tasks on tweens
/// </summary>
public static class TweenHelper
{
    //------------------------------
    // TWEENS
    //------------------------------

    /// <summary>
    /// Plays one or many tweens forward or backwards and returns the longest
    ///	tween duration.
    /// </summary>
    public static float play(this IList<UITweener> tweens, bool forward, bool reset_to_beginning)
    {
        UITweener final_tween = null;
        // The longest tween is discarded. Only its duration is returned.
        return play(tweens, forward, reset_to_beginning, out final_tween);
    }

    /// <summary>
    ///	Plays one or many tweens forward or backwards and returns the longest
    ///	tween duration, also handing out the longest tween
    /// </summary>
    public static float play(this IList<UITweener> tweens, bool forward, bool reset_to_beginning, out UITweener final_tween)
    {
        final_tween = null;

        if (tweens.is_null_or_empty())
            return 0f;

        float duration = 0;
        for (int i = 0, count = tweens.Count; i < count; i++)
        {
            UITweener tween = tweens[i];
            // Every tween is played. Null entries are skipped inside play and count as 0.
            float tween_duration = play(tween, forward, reset_to_beginning);

            // Keeps the tween with the largest duration including delay. For example, duration 0.5
            // with delay 0.25 counts as 0.75.
            if (final_tween == null || tween_duration > duration)
            {
                final_tween = tween;
                duration = final_tween.get_duration();
            }
        }

        return duration;
    }

	/// <summary>
	/// Plays an ngui tween in specified direction, optionally resetting the
	///	tween to its beginning values.
	/// </summary>
    public static float play(this UITweener tween, bool forward, bool reset_to_beginning)
    {
        if (tween == null)
            return 0f;

        // The reset only happens on forward play. Reverse play continues from the tween's current
        // state.
        if (reset_to_beginning && forward)
            tween.ResetToBeginning();

        if (forward)
            tween.PlayForward();
        else
            tween.PlayReverse();

        return tween.get_duration();
    }

	/// <summary>
	/// Stops an ngui tween, optionally resetting the tween to its beginning values.
	/// </summary>
    public static void stop(this UITweener tween, bool reset_to_beginning = false)
    {
        if (tween == null)
            return;

        if (reset_to_beginning)
            tween.ResetToBeginning();

		// Disabling goes through GameHelper.wait_to_call instead of setting enabled directly here.
		GameHelper.wait_to_call(tween, () =>
		{
			tween.enabled = false;
		});
    }

	/// <summary>
	/// Stops the tweens.
	/// </summary>
	public static void stop(this IList<UITweener> tweens, bool reset_to_beginning = false)
	{
		if (tweens.is_null_or_empty())
			return;

		for (int i = 0, count = tweens.Count; i < count; i++)
		{
			var tween = tweens[i];

			if (tween == null)
				continue;

			if (reset_to_beginning)
				tween.ResetToBeginning();

			GameHelper.wait_to_call(tween, () =>
			{
				tween.enabled = false;
			});
		}
	}

	/// <summary>
	/// Resets ngui tween to beginning values.
	/// </summary>
    public static void reset(this UITweener tween)
    {
        if (tween == null)
            return;

        tween.ResetToBeginning();
        tween.enabled = false;
    }

	/// <summary>
	/// Resets ngui tween list to beginning values.
	/// </summary>
	public static void reset(this IList<UITweener> tweens)
	{
		if (tweens == null)
			return;
		
		int i = tweens.Count;
		while(i > 0)
		{
			i--;
			reset(tweens[i]);
		}
	}

	/// <summary>
	/// Skips an ngui tween, so that it is in its final position.
	/// </summary>
    public static void skip(this UITweener tween)
    {
        if (tween == null)
            return;

        // Sampling at factor 1 puts the tween at its end values before it is disabled.
        tween.Sample(1f, true);
        tween.enabled = false;
    }

	/// <summary>
	/// Skips the given ngui tween list, so that they are in their final positions.
	/// </summary>
	public static void skip(this IList<UITweener> tweens)
	{
		if (tweens == null)
			return;
		
		int i = tweens.Count;
		while(i > 0)
		{
			i--;
			skip(tweens[i]);
		}
	}

    /// <summary>
    /// Returns the longest delay plus duration of the given tweens
    /// </summary>
    public static float get_tween_duration(UITweener[] tweens)
    {
        // Every entry must be non-null, because delay and duration are read from each one without
        // a check.
        if (tweens == null || tweens.Length == 0)
        {
            return 0.0f;
        }

        UITweener longest_tween = tweens[0];

        foreach (UITweener t in tweens)
        {
            if (t.delay + t.duration > longest_tween.delay + longest_tween.duration)
            {
                longest_tween = t;
            }
        }

        return longest_tween.delay + longest_tween.duration;
    }

    /// <summary>
    /// Enables or disables the specified tweens.
    /// </summary>
    /// <param name="tweens">Tweens.</param>
    /// <param name="enable">If set to <c>true</c>, enable.</param>
    public static void set_tweens_enabled(UITweener[] tweens, bool enable)
    {
        // Every entry must be non-null.
        if (tweens == null)
            return;

        foreach (UITweener t in tweens)
        {
            t.enabled = enable;
        }
    }

    /// <summary>
    /// Begins tweening an object's rotation over <c>duration</c> time.
    /// </summary>
    /// <param name="obj">Game Object to rotate.</param>
    /// <param name="duration">duration of tween</param>
    /// <param name="from">initial rotation</param>
    /// <param name="to">final rotation</param>
    public static TweenRotation begin_rotation(GameObject obj, float duration, Vector3 from, Vector3 to)
    {
        TweenRotation rot_tween = UITweener.Begin<TweenRotation>(obj, duration);
        rot_tween.from = from;
        rot_tween.to = to;
        // Applies the from value immediately.
        rot_tween.ResetToBeginning();

        // A zero or negative duration snaps to the to value and leaves the tween disabled.
        if (duration <= 0.0f)
        {
            rot_tween.Sample(1, true);
            rot_tween.enabled = false;
        }

        return rot_tween;
    }

    /// <summary>
    /// Begins tweening a component's rotation over <c>duration</c> time.
    /// </summary>
    /// <param name="comp">Component to rotate.</param>
    /// <param name="duration">duration of tween</param>
    /// <param name="from">initial rotation</param>
    /// <param name="to">final rotation</param>
    public static TweenRotation begin_rotation(Component comp, float duration, Vector3 from, Vector3 to)
    {
        return begin_rotation(comp.gameObject, duration, from, to);
    }

	/// <summary>
	/// Returns the total duration of the given tween, in seconds
	/// </summary>
	public static float get_duration(this UITweener tween, bool include_delay = true)
	{
		if (tween == null)
			return 0;

		// For example, duration 0.5 with delay 0.25 gives 0.75, or 0.5 when include_delay is
		// false.
		return tween.duration + (include_delay ? tween.delay : 0);
	}

	/// <summary>
	/// Returns the longest total duration of the given tweens, in seconds
	/// </summary>
	public static float get_duration(this IList<UITweener> tweens)
	{
		if (tweens.is_null_or_empty())
			return 0;

		// Seeds the maximum with the first tween. The loop below revisits index 0, which does not
		// change the result.
		var first_tween = tweens.first();
		float longest_duration = first_tween.get_duration();

		for (int i = 0, count = tweens.Count; i < count; i++)
		{
			var t = tweens[i];
			var duration = t.get_duration();

			if (duration > longest_duration)
				longest_duration = duration;
		}

		return longest_duration;
	}

	/// <summary>
	/// Returns wether or not any of the tweens in the given list is doing something
	/// </summary>
	public static bool is_any_playing(this IList<UITweener> tweens)
	{
		if (tweens == null)
			return false;

		var count = tweens.Count;
		for (int i = 0; i < count; i++)
		{
			var current_anim = tweens[i];

			if (current_anim == null)
				continue;

			// A tween on an inactive object does not count as playing, even when the tween is
			// enabled.
			if (current_anim.enabled && current_anim.gameObject.activeInHierarchy)
			{
				return true;
			}
		}

		return false;
	}
}
