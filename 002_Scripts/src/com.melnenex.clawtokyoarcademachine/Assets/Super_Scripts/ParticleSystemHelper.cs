/*
 * Extension methods for one ParticleSystem or a list of them. play restarts a system and returns
 * its expected run time, and is_playing also requires the object to be active. The list overloads
 * return early when is_null_or_empty is true, and otherwise apply the single version to each
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A helper class, with a collection of extension methods to Unity's ParticleSystem and useful overloads
/// </summary>
public static class ParticleSystemHelper
{
    public static float play(this ParticleSystem particle_system)
    {
        // Extension methods can be called on a null reference, so this check makes null list
        // entries return 0.
        if (particle_system == null)
            return 0f;

        // A system on an inactive object is not started and reports 0.
        if (particle_system.gameObject.activeInHierarchy)
        {
            particle_system.time = 0;
            particle_system.Play();

            // The result is constant start lifetime plus constant start delay: a lifetime of 2 and
            // a delay of 0.5 give 2.5.
            return particle_system.main.startLifetime.constant + particle_system.main.startDelay.constant;
        }

        return 0f;
    }

    public static float play(this IList<ParticleSystem> particle_systems)
    {
        if (particle_systems.is_null_or_empty())
        {
            return 0f;
        }

        float longest_time = 0f;
        int count = particle_systems.Count;
        for (int i = 0; i < count; ++i)
        {
            var particle_system = particle_systems[i];
            // Keeps the longest value, so systems of 2.5 and 1.0 give 2.5.
            longest_time = Mathf.Max(longest_time, particle_system.play());
        }

        return longest_time;
    }

    public static void stop(this ParticleSystem particle_system, bool clear)
    {
        if (particle_system == null)
            return;

        particle_system.Stop();
        if (clear)
        {
            particle_system.Clear();
        }
    }

    public static void stop(this IList<ParticleSystem> particle_systems, bool clear)
    {
        if (particle_systems.is_null_or_empty())
        {
            return;
        }

        int count = particle_systems.Count;
        for (int i = 0; i < count; ++i)
        {
            var particle_system = particle_systems[i];
            particle_system.stop(clear);
        }
    }

    public static bool is_playing(this ParticleSystem particle_system)
    {
        if (particle_system == null)
            return false;

        // A system on an inactive object is not counted as playing, even if isPlaying is true.
        return particle_system.isPlaying && particle_system.gameObject.activeInHierarchy;
    }

    public static bool is_playing(this IList<ParticleSystem> particle_systems)
    {
        if (particle_systems.is_null_or_empty())
        {
            return false;
        }

        int count = particle_systems.Count;
        for (int i = 0; i < count; ++i)
        {
            var particle_system = particle_systems[i];
            // Returns on the first playing entry without checking the rest.
            if (particle_system.is_playing())
            {
                return true;
            }
        }

        return false;
    }
}
