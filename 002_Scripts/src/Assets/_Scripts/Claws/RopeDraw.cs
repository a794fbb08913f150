using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rope the claw hangs from: it runs from this object (the pulley) down to the claw's rope attachment point.
/// The children of this object are the rope's segments, kept evenly along the rope; a LineRenderer on this object,
/// if there is one, is drawn through them.
/// </summary>
public class RopeDraw : MonoBehaviour
{
    [SerializeField] private Transform m_attachment_point = null;   // where the rope meets the claw

    private Transform[] m_segments = new Transform[0];
    private LineRenderer m_line_renderer = null;
    private bool m_rope_enabled = true;

    public void init()
    {
        List<Transform> segments = new List<Transform>();
        foreach (Transform child in transform)
        {
            segments.Add(child);
        }
        m_segments = segments.ToArray();

        m_line_renderer = GetComponent<LineRenderer>();
        if (m_line_renderer)
        {
            m_line_renderer.positionCount = m_segments.Length + 2;
        }

        set_rope_enabled(m_rope_enabled);
    }

    public void set_rope_enabled(bool rope_enabled)
    {
        m_rope_enabled = rope_enabled;

        foreach (Transform segment in m_segments)
        {
            if (segment)
            {
                segment.gameObject.SetActive(rope_enabled);
            }
        }

        if (m_line_renderer)
        {
            m_line_renderer.enabled = rope_enabled;
        }

        update();
    }

    public void reset_attachment_point(Transform attachment_point)
    {
        m_attachment_point = attachment_point;
        update();
    }

    public void update()
    {
        if (!m_rope_enabled || !m_attachment_point)
        {
            return;
        }

        Vector3 top = transform.position;
        Vector3 bottom = m_attachment_point.position;
        int count = m_segments.Length;

        for (int i = 0; i < count; ++i)
        {
            Transform segment = m_segments[i];
            if (!segment)
            {
                continue;
            }

            segment.position = Vector3.Lerp(top, bottom, (i + 1.0f) / (count + 1.0f));

            Rigidbody body = segment.GetComponent<Rigidbody>();
            if (body)
            {
                body.velocity = Vector3.zero;
            }
        }

        if (m_line_renderer)
        {
            m_line_renderer.SetPosition(0, top);
            for (int i = 0; i < count; ++i)
            {
                m_line_renderer.SetPosition(i + 1, m_segments[i] ? m_segments[i].position : Vector3.Lerp(top, bottom, (i + 1.0f) / (count + 1.0f)));
            }
            m_line_renderer.SetPosition(count + 1, bottom);
        }
    }
}
