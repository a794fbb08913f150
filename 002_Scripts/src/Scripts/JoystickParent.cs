/*
 * Holds the joystick model's rest rotation plus a start and a target rotation. JoystickManager
 * sets the target through center_joystick or reorient_joystick, capturing the current rotation as
 * the start, and then drives update with a 0-to-1 timer that slerps between the two.
 */
using UnityEngine;

public class JoystickParent : MonoBehaviourSingleton<JoystickParent>
{
    Quaternion m_base_rotation = Quaternion.identity;
    Quaternion m_start_position = Quaternion.identity;
    Quaternion m_final_position = Quaternion.identity;
    Vector2 m_move_direction = Vector2.zero;
    // -- Unity Functions -- //
    void Awake()
    {
        MonoBehaviourSingleton<JoystickParent>.Instance = this;
        m_base_rotation = transform.localRotation;
    }

    // -- Extra Functions -- //
    public void center_joystick()
    {
        m_move_direction = Vector2.zero;
        m_start_position = transform.localRotation;
        m_final_position = m_base_rotation;
    }

    public void reorient_joystick(float x, float y, float max_angle_of_rotation)
    {
        m_move_direction.x = x;
        m_move_direction.y = y;
        m_start_position = transform.localRotation;
        // Pitch follows y and yaw follows -x, applied on top of the rest rotation: x = 1, y = 0
        // with a 30 degree limit gives a 30 degree turn about Y in the negative direction.
        m_final_position = Quaternion.Euler(y * max_angle_of_rotation, -x * max_angle_of_rotation, 0.0f) * m_base_rotation;
    }

    public Vector2 get_move_direction()
    {
        return m_move_direction;
    }

    public void update(float timer)
    {
        transform.localRotation = Quaternion.Slerp(m_start_position, m_final_position, timer);
    }
}
