/*
 * Extension methods that start or rewind legacy Animation components, alone or in lists, treating
 * a null animation as a no-op.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AnimationHelper
{
	public static float play(this Animation animation)
	{
		if (animation == null)
		{
			return 0;
		}
		
		NGUITools.SetActive(animation, true);
		animation.enabled = true;
		animation.Play();
		
		// Returns the clip length in seconds so callers can wait for the animation to finish.
		return animation.clip.length;
	}

	public static float play(this IList<Animation> animations)
	{
		if (animations.is_null_or_empty())
		{
			return 0;
		}

		float max_play_time = 0;
		int animations_length = animations.Count;
		for (int i = 0; i < animations_length; ++i)
		{
			var animation = animations[i];
			// A null element returns 0 from the single play, so the result is the longest clip
			// length, for waiting until all finish.
			max_play_time = Mathf.Max(max_play_time, animation.play());
		}

		return max_play_time;
	}

	public static void reset(this Animation animation)
	{
		if (animation == null)
		{
			return;
		}
		
		animation.Rewind();
		animation.Play();
		// Sampling after Play poses the object at the clip's first frame before Stop, leaving it
		// in its start pose.
		animation.Sample();
		animation.Stop();
	}

	public static void reset(this IList<Animation> animations)
	{
		if (animations.is_null_or_empty())
		{
			return;
		}

		int animations_length = animations.Count;
		for (int i = 0; i < animations_length; ++i)
		{
			var animation = animations[i];
			animation.reset();
		}
	}

	public static void reset(this Animation animation, string clip_name)
	{
		if (animation == null)
		{
			return;
		}

		animation.Rewind(clip_name);
		animation.Play(clip_name);
		animation.Sample();
		animation.Stop();
	}
}
