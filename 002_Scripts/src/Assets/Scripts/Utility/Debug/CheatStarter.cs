/*
 * At Start, debug builds spawn the cheat menu unless a CheatMenu object exists.
 */
using UnityEngine;

public class CheatStarter : MonoBehaviour 
{
	[SerializeField] private GameObject m_cheat_menu = null;
	
	void Start () 
	{
		if (GameObject.Find("CheatMenu") == null)
		{
			if (Debug.isDebugBuild)
			{
				Instantiate(m_cheat_menu);
			}
		}
	}
}
