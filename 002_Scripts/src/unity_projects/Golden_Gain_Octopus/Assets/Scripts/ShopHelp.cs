/*
 * Shows a help text box beside its button for a fixed time. init finds the UIButton on this object
 * and the TextMesh and ForceDeactivate on the box, hides the box, and allows showing only when all
 * were found. showHelp fills and places the box, then a coroutine hides it after m_time_to_live;
 * hideHelp hides it early.
 */
using UnityEngine;
using System.Collections;

public class ShopHelp : MonoBehaviour
{          
	[SerializeField]
	private string m_help_text = string.Empty;

	[SerializeField]
	GameObject m_text_box;

	[SerializeField]
	float m_time_to_live = 2.0f;

	[SerializeField]
	Vector3 m_offset = new Vector3(0f, 0.075f, 0f);

	private UIButton m_assButton = null;
	private TextMesh m_textMesh = null;
	private ForceDeactivate m_forceDeactivate = null;
	private bool m_canShow = false;
	private bool m_showing = false;

	public void init()
	{
		m_assButton = gameObject.GetComponent<UIButton>();
		if (!m_assButton || !m_text_box)
		{
			Debug.Log("Incomplete declaration of ShopHelp");
			return;
		}

		m_textMesh = m_text_box.GetComponent<TextMesh>();
		m_forceDeactivate = m_text_box.GetComponent<ForceDeactivate>();
		if (!m_textMesh || !m_forceDeactivate)
		{
			Debug.Log("Incomplete declaration of Help Textbox");
			return;
		}

		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
		m_canShow = true;

	}
	
	public void showHelp()
	{
		if (m_canShow)
		{
			m_textMesh.text = m_help_text;
			m_text_box.transform.localPosition = gameObject.transform.localPosition;
			// The world position assignment overrides the local one just set, and the offset is
			// then added in local space.
			m_text_box.transform.position = gameObject.transform.position;

			m_text_box.transform.localPosition += m_offset;
			
			m_forceDeactivate.stay_disabled = false;
			m_forceDeactivate.gameObject.active = true;

			StartCoroutine(waitToDie());
		}
	}
	
	public void hideHelp()
	{
		if (m_showing == true)
		{
			// Stopping the timer keeps an earlier waitToDie from hiding a box shown again later.
			StopAllCoroutines();
			m_showing = false;
			m_forceDeactivate.stay_disabled = true;
			m_forceDeactivate.gameObject.active = false;
		}
	}

	private IEnumerator waitToDie()
	{
		// m_showing is set here, so hideHelp works only once this coroutine has started.
		m_showing = true;
		yield return new WaitForSeconds(m_time_to_live);
		m_showing = false;
		m_forceDeactivate.stay_disabled = true;
		m_forceDeactivate.gameObject.active = false;
	}

	public UIButton get_shop_help_button()
	{
		return m_assButton;
	}
}
