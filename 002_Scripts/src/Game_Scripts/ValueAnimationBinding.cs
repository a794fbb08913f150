/*
 * Drives this object's Animation from a string value: a null or empty string stops all playback,
 * and any other string plays the clip of that name while stopping every other clip.
 */
using UnityEngine;

/// <summary>
/// Value animation binding.
/// </summary>
[RequireComponent(typeof(Animation))]
public class ValueAnimationBinding : ValueStringBinding
{
	private Animation m_animation;

	public override void Awake ()
	{
		base.Awake ();
		m_animation = gameObject.GetComponent<Animation>();
	}

    protected override void trigger_binding(GameObject game_object, string new_value)
	{
        if (string.IsNullOrEmpty(new_value))
        {
            m_animation.Stop();
        }
        else
        {
            m_animation.Play(new_value, PlayMode.StopAll);
        }
	}
}
