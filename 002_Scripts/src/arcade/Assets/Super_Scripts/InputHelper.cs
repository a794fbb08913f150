using UnityEngine;

/// <summary>
/// Static touch helpers. pre_update must run every frame for double taps to be detected.
/// </summary>
public class InputHelper : MonoBehaviour
{
    private const float DOUBLE_TAP_TIME_LIMIT = 0.5f;//this is how much time can pass for two touches to be considered a double tap...
    private const float LOCAL_TOUCH_SKIN_FACTOR = 1.3f;
    /// <summary>
    /// Start times lie far in the past so the first tap can never complete a double tap.
    /// </summary>
    private static float m_last_touch_began_time = -9000f;
    private static float m_touch_began_time = -9000f;

    public delegate void TouchCallback(int touch);
    private static event TouchCallback m_double_tap_event; //this is an event that only gets called if there is a double tap!!


    public static void pre_update()
    {
        //iterate over all touches in a frame...
        int num_touches = get_touch_count();
        for (int i = 0; i < num_touches; ++i)
        {
            TouchPhase phase = get_touch_phase(i);

            //store the time the touch began..
            if (phase == TouchPhase.Began)
            {
                // The previous tap's start time is kept so the next touch end can be measured
                // against it.
                m_last_touch_began_time = m_touch_began_time;
                m_touch_began_time = Time.time;
            }

            //see if the touch ended, could be potentially a double tap...
            else if (phase == TouchPhase.Ended)
            {
                //check for the flag that signals a double tap are here...
                if ((Time.time - m_last_touch_began_time < DOUBLE_TAP_TIME_LIMIT)
                    && (m_double_tap_event != null))
                {
                    m_double_tap_event(i);
                }
            }
        }
    }

    public static void post_update()
    { }

    public static int get_touch_count()
    {
        return Input.touchCount;
    }

    public static Vector2 get_touch_delta_position(int index)
    {
        return Input.GetTouch(index).deltaPosition;
    }

    public static TouchPhase get_touch_phase(int index)
    {
        return Input.GetTouch(index).phase;
    }

    public static Vector2 get_touch_position(int index)
    {
        return Input.GetTouch(index).position;
    }

    public static Ray get_screen_point_to_ray()
    {
        return Camera.main.ScreenPointToRay(Input.mousePosition);
    }

    public static void register_double_tap_callback(TouchCallback cb)
    {
        m_double_tap_event += cb;
    }

    /// <summary>
    /// After a reset, the next tap cannot complete a double tap.
    /// </summary>
    public static void reset_double_tap()
    {
        m_last_touch_began_time = -9000f;
        m_touch_began_time = -9000f;
    }

    public static Vector2 get_touch_viewport_position(int index)
    {
        //validate input...
        if (index >= get_touch_count())
        {
            Debug.LogError("InputHelper.get_touch_viewport_position passed out of bounds index (" + index + "/" + get_touch_count() + ")");
        }

        return (Vector2)Camera.main.ScreenToViewportPoint(get_touch_position(index));
    }

    public static Vector2 get_touch_viewport_local_square_position(int index, Vector2 center, float halfwidth, float halfheight, ref bool touched)
    {
        //validate input...
        if (index >= get_touch_count())
        {
            Debug.LogError("InputHelper.get_touch_viewport_local_square_position passed out of bounds index (" + index + "/" + get_touch_count() + ")");
        }

        // The position is normalized to the box, so its edges map to -1 and 1.
        Vector2 local_pos = get_touch_viewport_position(index) - center;

        local_pos.x = local_pos.x / halfwidth;
        local_pos.y = local_pos.y / halfheight;

        // touched uses a skin 1.3 times the box size, so slightly missed touches still count.
        // Example: with center 0.5 and halfwidth 0.1, x counts from 0.37 to 0.63. The returned
        // position is still clamped to the box.
        touched = ((get_touch_phase(index) != TouchPhase.Ended)
                && (local_pos.x >= -LOCAL_TOUCH_SKIN_FACTOR)
                && (local_pos.x <= LOCAL_TOUCH_SKIN_FACTOR)
                && (local_pos.y >= -LOCAL_TOUCH_SKIN_FACTOR)
                && (local_pos.y <= LOCAL_TOUCH_SKIN_FACTOR));

        return new Vector2(Mathf.Clamp(local_pos.x, -1.0f, 1.0f), Mathf.Clamp(local_pos.y, -1.0f, 1.0f));
    }
}
