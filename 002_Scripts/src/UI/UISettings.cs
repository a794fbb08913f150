/*
 * Applies the serialized depth's render queue to this object through DepthManager on Start.
 */
using UnityEngine;

public class UISettings : UnityEngine.MonoBehaviour {

    [SerializeField]
    protected DepthManager.DepthValues m_ui_depth = DepthManager.DepthValues.DEPTH_UI;

	void Start () 
    {
        if (this.gameObject)
            DepthManager.setup_render_queue(this.gameObject, m_ui_depth);
	}
}
