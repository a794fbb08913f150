/*
 * Broadcasts each click as its configured identifier through a static event, so one subscriber
 * hears every mission button.
 */
using System;
using UnityEngine;

public class OnClickMissionButton : OnClickBase
{
	[SerializeField]
	private string m_button_identifier = null;

    public static event Action<string> on_button_clicked_event;

    public void OnClick()
    {
        if (on_button_clicked_event != null)
        {
            on_button_clicked_event(m_button_identifier);
        }
    }
}
