/*
 * Runs the lifetime of one pop-up message after MessageManager has placed and activated it. init
 * starts wait_for_destruction on the MessageManager, not on this object, so the timer keeps
 * running while the message is hidden with SetActive(false). While the message is bound to the
 * main panel, it is hidden whenever that panel is inactive. At the end the object is destroyed and
 * the manager's counter is lowered, matching the raise made when the display was requested.
 */
using System.Collections;
using UnityEngine;

public class MessageItem : MonoBehaviour
{
    [SerializeField] private bool m_can_pop_up_outside_main = false;

    // type of message
    [SerializeField] private MessageManager.MessageTypes m_message_type = MessageManager.MessageTypes.NONE;
    [SerializeField] private MessageManager.MessagePositions m_message_position = MessageManager.MessagePositions.CENTER;

    // the percent of the lifetime spent animating in
    [SerializeField] private float m_percent_of_time_animating = 0.15f;

    // length in seconds to wait
    [SerializeField] private float m_message_lifetime = 2.0f;

    public void init()
    {
        // With a lifetime of zero or less no timer starts, so this method never destroys the
        // message.
        if (m_message_lifetime > 0.0f)
        {
            MonoBehaviourSingleton<MessageManager>.Instance.StartCoroutine(wait_for_destruction(m_message_lifetime, m_message_lifetime * m_percent_of_time_animating));
        }

        DepthManager.setup_render_queue(gameObject, DepthManager.DepthValues.DEPTH_UI10);
    }

    public MessageManager.MessageTypes get_message_type() { return m_message_type; }
    public MessageManager.MessagePositions get_message_position() { return m_message_position; }
    public bool can_pop_up_outside_main() { return m_can_pop_up_outside_main; }

    // wait till the message should fade/destroy itself
    private IEnumerator wait_for_destruction(float time_message_lasts, float time_animation_lasts)
    {
        if (time_message_lasts > 0.0f)
        {
            float cur_time = 0.0f;

            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager != null)
            {
                while (cur_time <= time_animation_lasts)
                {
                    if(!m_can_pop_up_outside_main && !game_ui_manager.is_main_panel_active())
                    {
                        gameObject.SetActive(false);
                    }
                    else if (m_can_pop_up_outside_main || game_ui_manager.is_main_panel_active())
                    {
                        gameObject.SetActive(true);
                    }
                    yield return new WaitForEndOfFrame();
                    cur_time += Time.deltaTime;
                }
            }

            // This is the absolute end time, less the time already spent animating. For example,
            // reaching cur_time 0.3 at Time.time 10.3 with a 2.0 s lifetime gives 12.0, so the
            // whole life stays about 2.0 s. Without a GameUIManager, cur_time stays 0 and the full
            // lifetime runs from here.
            float delay = (Time.time + time_message_lasts) - cur_time;

            if (!m_can_pop_up_outside_main && game_ui_manager != null)
            {
                while (delay > Time.time)
                {
                    if (!game_ui_manager.is_main_panel_active())
                    {
                        gameObject.SetActive(false);
                    }
                    else if (game_ui_manager.is_main_panel_active())
                    {
                        gameObject.SetActive(true);
                    }
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                yield return new WaitForSeconds(time_message_lasts - cur_time);
            }

            Destroy(gameObject);

            // record that this message was cleaned up
            MonoBehaviourSingleton<MessageManager>.Instance.dec_message_counter();
        }
    }
}
