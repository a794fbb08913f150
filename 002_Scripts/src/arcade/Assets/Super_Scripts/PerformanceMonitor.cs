/*
 * Static timers for scene-load time and average frame rate, reported through Metrics.track_event
 * at Debug level. start_load_timer and end_load_timer bracket a load, and log_load_time must come
 * after end_load_timer. update runs once per frame to add up frames and time until log_average_fps
 * reports the totals and clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;


public class PerformanceMonitor : MonoBehaviour
{
    public enum SceneChangeEvents {MAIN_TO_ARCADE, MAIN_TO_SPACE, MACHINE_TO_MAIN, FIRST_TIME_LOAD }

    private static double s_total_frame_time;
    private static ulong s_total_frame_count = 0;

    private static DateTime s_start_load_time, s_end_load_time;
    private static bool s_count_started;

    public static bool is_monitor_on()
    {
        return s_count_started;
    }

    public static void start_load_timer()
    {
        s_start_load_time = DateTime.Now;
        // is_monitor_on reports true from here until end_load_timer is called.
        s_count_started = true;
    }

    public static void end_load_timer()
    {
       s_end_load_time = DateTime.Now;
       s_count_started = false;
    }

    public static void log_load_time(SceneChangeEvents scene_type)
    {
        // A start at 10.0 s and an end at 11.5 s reports 1.5 seconds.
        var load_time = (s_end_load_time - s_start_load_time).TotalSeconds;
        string load_type = null;

        switch(scene_type)
        {
            case SceneChangeEvents.MAIN_TO_ARCADE:
                load_type = "Arcade";
                break;
            case SceneChangeEvents.MAIN_TO_SPACE:
                load_type = "Space";
                break;
            case SceneChangeEvents.MACHINE_TO_MAIN:
                load_type = "MainMenu";
                break;
            case SceneChangeEvents.FIRST_TIME_LOAD:
                load_type = "FirstTimeLoad";
                break;
            // Any value outside the four named events reports nothing.
            default:
                return;
        }

        Dictionary<string, string> event_data = new Dictionary<string, string> { { "Type", load_type } };
        Metrics.track_event(new MetricEventData("LoadTimes", "Performance", event_data, load_time), MetricsLevel.Debug);
    }

    public static void log_average_fps()
    {
        // Frames divided by summed seconds: 120 frames in 4 s gives 30, which is truncated to int
        // when sent.
        float avgFPS = (float)(s_total_frame_count / s_total_frame_time);

        Metrics.track_event(new MetricEventData("AvgFPS", "Performance", null, (int)avgFPS), MetricsLevel.Debug);

        //reset our static fields in case monitor used again...
        s_total_frame_count = 0;
        s_total_frame_time = 0;
    }

    //This must be called at the end of each frame to update its count.
    public static void update()
    {
        ++s_total_frame_count;
        s_total_frame_time += Time.deltaTime;
    }
}
