using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Common game object tasks: delayed calls, transform resets, destruction and child lookups.
/// </summary>
public static class GameHelper
{
    /// <summary>
    /// Shared yield instruction to wait for the end of the current frame.
    /// </summary>
    public static readonly WaitForEndOfFrame WAIT_FOR_END_OF_FRAME = new WaitForEndOfFrame();

    /// <summary>
    /// Calls the action later, on a coroutine of the owner (so it is dropped if the owner is destroyed first).
    /// With no delay the action runs on the next frame; with a delay, once that many seconds have passed.
    /// With end_of_frame the action runs at the end of the frame it becomes due in (after rendering),
    /// and with no delay that is the end of the current frame.
    /// An owner that is gone or inactive cannot run coroutines, so nothing is called then.
    /// </summary>
    public static Coroutine wait_to_call(MonoBehaviour owner, Action action, float delay = 0f, bool end_of_frame = false)
    {
        if (owner == null || action == null) { return null; }
        if (!owner.gameObject.activeInHierarchy) { return null; }

        return owner.StartCoroutine(wait_to_call_coroutine(action, delay, end_of_frame));
    }

    private static IEnumerator wait_to_call_coroutine(Action action, float delay, bool end_of_frame)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        else if (!end_of_frame)
        {
            yield return null;
        }

        if (end_of_frame)
        {
            yield return WAIT_FOR_END_OF_FRAME;
        }

        action();
    }

    /// <summary>
    /// Resets local position, rotation and scale of the transform.
    /// </summary>
    public static void reset_locals(this Transform transform)
    {
        if (transform == null) { return; }

        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Destroys the game object.
    /// </summary>
    public static void destroy(GameObject game_object)
    {
        if (game_object == null) { return; }

        UnityEngine.Object.Destroy(game_object);
    }

    /// <summary>
    /// Destroys the whole game object the component sits on.
    /// </summary>
    public static void destroy_object(Component component)
    {
        if (component == null) { return; }

        destroy(component.gameObject);
    }

    /// <summary>
    /// Components of type T on the direct children of the parent (one per child, children without one are skipped),
    /// ordered by the children's names as UIGrid orders them. Inactive children are only included when asked.
    /// </summary>
    public static T[] get_sorted_components_in_direct_children<T>(Transform parent, bool include_inactive) where T : Component
    {
        if (parent == null) { return new T[0]; }

        List<T> components = new List<T>(parent.childCount);
        for (int index = 0; index < parent.childCount; index++)
        {
            Transform child = parent.GetChild(index);
            if (!include_inactive && !child.gameObject.activeInHierarchy) { continue; }

            T component = child.GetComponent<T>();
            if (component != null)
            {
                components.Add(component);
            }
        }

        return components.OrderBy(x => x.name, StringComparer.Ordinal).ToArray();
    }
}
