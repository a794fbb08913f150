using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the frame's touches into TouchResults and tells the listeners whenever the player touches the screen
/// (the ad system's idle timer listens).
/// </summary>
public class InputManager : MonoBehaviour
{
    public static event Action<List<TouchResult>> OnTouchResultEvent;

    void Update()
    {
        int touch_count = Input.touchCount;
        if (touch_count == 0)
        {
            return;
        }

        List<TouchResult> touch_results = new List<TouchResult>(touch_count);
        for (int i = 0; i < touch_count; ++i)
        {
            touch_results.Add(new TouchResult());
        }

        if (OnTouchResultEvent != null)
        {
            OnTouchResultEvent(touch_results);
        }
    }
}
