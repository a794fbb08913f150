using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the frame's touches into TouchResults (each with what the main camera sees under it) and tells the listeners
/// whenever the player touches the screen (the ad system's idle timer listens).
/// </summary>
public class InputManager : MonoBehaviour
{
    private const float TOUCH_RAY_LENGTH = 1000.0f;

    public static event Action<List<TouchResult>> OnTouchResultEvent;

    void Update()
    {
        int touch_count = Input.touchCount;
        if (touch_count == 0)
        {
            return;
        }

        Camera main_camera = Camera.main;
        List<TouchResult> touch_results = new List<TouchResult>(touch_count);
        for (int i = 0; i < touch_count; ++i)
        {
            Touch touch = Input.GetTouch(i);
            Collider hit_collider = null;
            RaycastHit hit;
            if (main_camera && Physics.Raycast(main_camera.ScreenPointToRay(touch.position), out hit, TOUCH_RAY_LENGTH, ~0))
            {
                hit_collider = hit.collider;
            }
            touch_results.Add(new TouchResult(touch, hit_collider));
        }

        if (OnTouchResultEvent != null)
        {
            OnTouchResultEvent(touch_results);
        }
    }
}
