/*
 * On the first Update, finds the first direct child whose name contains "Knob" and applies the
 * render queue for the configured depth to it, only once.
 */
using UnityEngine;

public class SetRenderQueueScrollBar : MonoBehaviour
{
	private bool m_have_set_knob_render_queue = false;

	[SerializeField] private DepthManager.DepthValues m_depth_to_set = DepthManager.DepthValues.DEPTH_UI;
	
	// Update is called once per frame
	void Update ()
	{
		if(!m_have_set_knob_render_queue)
		{
			m_have_set_knob_render_queue = true;

			foreach(Transform child in transform)
			{
				if(child.gameObject.name.Contains("Knob"))
				{
					DepthManager.setup_render_queue(child.gameObject, m_depth_to_set);
					break;
				}
			}
		}
	}
}
