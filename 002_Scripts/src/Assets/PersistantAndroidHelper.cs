/*
 * Forwards hardware-button calls by SendMessage to the scene objects named MenuPrefab and
 * GameUIManager, and does nothing when they are missing.
 */
using UnityEngine;

public class PersistantAndroidHelper : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}

	public void ask_to_quit()
	{
		GameObject mobj = GameObject.Find("MenuPrefab");
		if(mobj)
		{
			mobj.SendMessage("ask_to_quit");
		}
	}

	public void hardware_button_pressed_in_machine_scene()
	{
		GameObject uim = GameObject.Find("GameUIManager");
		if (uim)
		{
			uim.SendMessage("hardware_button_pressed");
		}
	}
}
