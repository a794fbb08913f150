using UnityEngine;

/// <summary>
/// One touch of a frame as InputManager reads it: the touch, and the collider that the main camera sees under it (null if none).
/// </summary>
public class TouchResult
{
    private readonly Touch m_touch;
    private readonly Collider m_hit_collider;

    public TouchResult(Touch touch, Collider hit_collider)
    {
        m_touch = touch;
        m_hit_collider = hit_collider;
    }

    public int FingerId
    {
        get { return m_touch.fingerId; }
    }

    public TouchPhase Phase
    {
        get { return m_touch.phase; }
    }

    public Vector2 Position
    {
        get { return m_touch.position; }
    }

    public Vector2 DeltaPosition
    {
        get { return m_touch.deltaPosition; }
    }

    public Collider HitCollider
    {
        get { return m_hit_collider; }
    }
}
