/*
 * Wraps one labelled immediate-mode GUI button that runs a stored action when clicked, so on_gui
 * must be called during an OnGUI pass.
 */
using System;
using UnityEngine;

public class CheatItem
{
    private string m_title = string.Empty;
    private float m_width = 154;
    private float m_height = 34;

    private event System.Action m_cheat_event;

    public void init(string title, System.Action cheat_event)
    {
        m_title = title;
        // This uses +=, so calling init twice keeps both actions and one click runs each of them.
        m_cheat_event += cheat_event;
    }

    public void on_gui(Vector2 pos)
    {
        if (GUI.Button(new Rect(pos.x, pos.y, m_width, m_height), m_title))
        {
            if (m_cheat_event != null)
            {
                m_cheat_event();
            }
        }
    }

    public float get_height()
    {
        return m_height;
    }
}
