using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks seeds and allows setting a seed-type for deterministic behavior, especially during testing.
/// </summary>
public static class RandomHelper
{
    /// <summary>
    /// The seed type will now be tracked
    /// </summary>
    public static void set_random_seed(string seed_type, int seed)
    {
        if (string.IsNullOrEmpty(seed_type)) { return; }

        // Seeding goes through Unity's global generator, so its state is saved and restored. This
        // keeps callers without a seed type undisturbed.
        var old_seed_state = UnityEngine.Random.state;
        UnityEngine.Random.InitState(seed);
        // Setting an existing seed type again restarts that stream from the new seed.
        s_seed_states[seed_type] = new SeedInfo(UnityEngine.Random.state, seed);
        UnityEngine.Random.state = old_seed_state;
    }

    /// <summary>
    /// If it exists, clear the seed type
    /// </summary>
    public static void clear_random_seed(string seed_type)
    {
        if (string.IsNullOrEmpty(seed_type)) { return; }
        s_seed_states.Remove(seed_type);
    }

    /// <summary>
    /// Should be called when we start/stop matches.
    /// </summary>
    public static void clear_all_seeds()
    {
        s_seed_states.Clear();
    }

    /// <summary>
    /// If it exists, set the seed state to it's original seed -- for deterministic tests.
    /// </summary>
    public static void reset_random_seed(string seed_type)
    {
        if (string.IsNullOrEmpty(seed_type)) { return; }

        SeedInfo seed_info;
        if (!s_seed_states.TryGetValue(seed_type, out seed_info)) { return; }

        // Replays the stream from its original seed, so the same draws repeat.
        set_random_seed(seed_type, seed_info.Seed);
    }

    /// <summary>
    /// Wrapper around Random.Range with the ability to specify a seed type; if the seed type exists it is swapped out to
    /// gain deterministic behavior.
    /// </summary>
    public static int random(int min, int max, string seed_type = "")
    {
        // A null or empty seed type, and an unknown one below, both fall back to the global
        // generator rather than failing.
        if (string.IsNullOrEmpty(seed_type)) { return UnityEngine.Random.Range(min, max); }

        SeedInfo seed_info;
        if (!s_seed_states.TryGetValue(seed_type, out seed_info)) { return UnityEngine.Random.Range(min, max); }

        int result;
        // Swap in the stream's state, draw, keep the advanced state, then restore the global one.
        // Skipping the restore would let this stream's draws shift all other random calls.
        UnityEngine.Random.State old_state = UnityEngine.Random.state;
        UnityEngine.Random.state = seed_info.State;
        // Unity's int Range excludes max.
        result = UnityEngine.Random.Range(min, max);
        seed_info.State = UnityEngine.Random.state;
        s_seed_states[seed_type] = seed_info; // SeedInfo is a struct, so the updated copy has to be stored back
        UnityEngine.Random.state = old_state;

        return result;
    }

    /// <summary>
    /// Wrapper around Random.Range with the ability to specify a seed type; if the seed type exists it is swapped out to
    /// gain deterministic behavior.
    /// </summary>
    public static float random(float min, float max, string seed_type = "")
    {
        if (string.IsNullOrEmpty(seed_type)) { return UnityEngine.Random.Range(min, max); }

        SeedInfo seed_info;
        if (!s_seed_states.TryGetValue(seed_type, out seed_info)) { return UnityEngine.Random.Range(min, max); }

        float result;
        UnityEngine.Random.State old_state = UnityEngine.Random.state;
        UnityEngine.Random.state = seed_info.State;
        // Unity's float Range includes max.
        result = UnityEngine.Random.Range(min, max);
        seed_info.State = UnityEngine.Random.state;
        s_seed_states[seed_type] = seed_info; // SeedInfo is a struct, so the updated copy has to be stored back
        UnityEngine.Random.state = old_state;

        return result;
    }

    /// <summary>
    /// Wrapper around UnityEngine.Random.value with the ability to specify a seed type; if the seed type exists it is swapped out to
    /// gain deterministic behavior.
    /// </summary>
    public static float random_percent(string seed_type = "")
    {
        if (string.IsNullOrEmpty(seed_type)) { return UnityEngine.Random.value; }

        SeedInfo seed_info;
        if (!s_seed_states.TryGetValue(seed_type, out seed_info)) { return UnityEngine.Random.value; }

        float result;
        UnityEngine.Random.State old_state = UnityEngine.Random.state;
        UnityEngine.Random.state = seed_info.State;
        result = UnityEngine.Random.value;
        seed_info.State = UnityEngine.Random.state;
        // The advanced state must be stored back, or the next call repeats the same value.
        s_seed_states[seed_type] = seed_info;
        UnityEngine.Random.state = old_state;

        return result;
    }

    private static Dictionary<string, SeedInfo> s_seed_states = new Dictionary<string, SeedInfo>();

    /// <summary>
    /// Internal state keeping track of states for random storage
    /// </summary>
    private struct SeedInfo
    {
        public Random.State State;
        public int Seed;

        public SeedInfo(Random.State state, int seed)
        {
            State = state;
            Seed = seed;
        }
    }
}
