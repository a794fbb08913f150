/*
 * Shows a text status while a store purchase is in progress. init picks the base message for the
 * platform, and show_communicating_sprite activates the object and starts a coroutine that cycles
 * the trailing dots once a second. Each result method replaces the text and starts a coroutine
 * that hides the object after m_dismiss_wait_time seconds. The m_communicating flag is shared by
 * these paths, and clearing it ends the dot loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CommunicatingSprite : MonoBehaviour 
{
	[SerializeField]
	private TextMesh m_communicating_text;
	[SerializeField]
	private float m_dismiss_wait_time = 3.0f;
	[SerializeField]
	private string m_google_play_base_text = "Communicating with GooglePlay";
	[SerializeField]
	private string m_amazon_base_text = "Communicating with Amazon";
	[SerializeField]
	private float m_android_text_size = 0.034f;
	[SerializeField]
	private string m_iPhone_base_text = "Communicating with iTunes";
	[SerializeField]
	private float m_iPhone_text_size = 0.04f;
	[SerializeField]
	private string m_invalid_product_text = "Invalid product receipt.";

	private string m_base_text = string.Empty;
	private bool m_communicating;
	/// <summary>
	/// Dot-cycle position: at 2 the next tick shows one dot, at 0 two dots, at 1 three dots; 3
	/// matches no case, so the text is left as it was set.
	/// </summary>
	private int m_elipses_state = 2;

	/// States
	/// 0 ..
	/// 1 ...
	/// 2 .
	
	public void init()
	{
		if (!m_communicating_text)
		{
			Debug.LogWarning("Communicating text mesh not hooked up on communicating sprite!");
			return;
		}
		
		// Only the Amazon or Google Play text and the Android text size are applied here.
		m_base_text = Platforms.IsAmazon? m_amazon_base_text : m_google_play_base_text;
		m_communicating_text.characterSize = m_android_text_size;
	}
	
	public void show_communicating_sprite()
	{
		if (m_communicating_text)
		{	
			m_communicating_text.text = m_base_text + "...";
		}

		// Starting at 2 makes the next tick turn the initial three dots into one, which continues
		// the same cycle.
		m_elipses_state = 2;
		gameObject.SetActive(true);
		m_communicating = true;
		StartCoroutine(animate_elipses());
	}
	
	public void hide_communicating_sprite()
	{
		if (m_communicating)
		{
			StopCoroutine("animate_elipses");
			m_communicating = false;
		}
		gameObject.SetActive(false);
	}
	
	/// We failed to communicate with the unified services no items granted..
	public void communication_failed()
	{
		if (m_communicating)
		{
			m_communicating = false;
		}
		
		if (m_communicating_text)
		{
			m_communicating_text.text = "Purchase Failed.";
		}

		// The loop still runs its switch once after each wait before it checks m_communicating,
		// and state 3 keeps that last tick from overwriting this message.
		m_elipses_state = 3;
		StartCoroutine(hide_after_wait());
	}
	
	/// Show internet connection required..
	public void show_internet_connection_required_text()
	{
		if (m_communicating_text)
		{
			m_communicating_text.text = "Internet Connection Required.";
		}
		
		gameObject.SetActive(true);
		m_communicating = false;
		m_elipses_state = 3;
		StartCoroutine(hide_after_wait());
	}

	/// Invalid receipt, this can even happen if 
	/// our server configuration is wrongly configured..
	public void show_invalid_receipt_text()
	{
		if (m_communicating)
		{
			m_communicating = false;
		}
		
		if (m_communicating_text)
		{
			m_communicating_text.text = m_invalid_product_text;
		}

		m_elipses_state = 3;
		StartCoroutine(hide_after_wait());
	}
	
	/// Communication with unified services was successful all items granted..
	public void communication_successful()
	{
		if (m_communicating)
		{
			m_communicating = false;
		}
		
		if (m_communicating_text)
		{
			m_communicating_text.text = "Purchase Successful.";
		}

		m_elipses_state = 3;
		StartCoroutine(hide_after_wait());
	}
	
	public IEnumerator animate_elipses()
	{
		float elapsed_wait_time = 0.0f;
		if (m_communicating_text)
		{
			while (m_communicating)
			{
				yield return new WaitForSeconds(1.0f);
				// Counts one per second waited; after 30 ticks, about 30 seconds, the hide
				// coroutine starts and the text goes away after the usual dismiss delay.
				elapsed_wait_time++;
				switch(m_elipses_state)
				{
					case 0:
						m_communicating_text.text = m_base_text + "..";
						m_elipses_state += 1;
						break;
					case 1:
						m_communicating_text.text = m_base_text + "...";
						m_elipses_state += 1;
						break;
					case 2:
						m_communicating_text.text = m_base_text + ".";
						m_elipses_state = 0;
						break;
				}
				if (elapsed_wait_time >= 30.0f)
				{
					StartCoroutine(hide_after_wait());
					break;
				}
			}
		}
	}
	
	public IEnumerator hide_after_wait()
	{
		yield return new WaitForSeconds(m_dismiss_wait_time);
		hide_communicating_sprite();
	}
}
