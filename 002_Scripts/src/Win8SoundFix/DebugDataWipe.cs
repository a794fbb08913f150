using UnityEngine;
using System.Collections;

public class DebugDataWipe : MonoBehaviour
{
	void Awake()
	{
		// Survives scene loads, so the coroutine keeps running while every other object is
		// deactivated.
		DontDestroyOnLoad(gameObject);
		StartCoroutine(data_wipe_coroutine());
	}
	
	private IEnumerator data_wipe_coroutine()
	{
		var all_objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		
		foreach (var current_object in all_objects)
		{
			// We ignore ourselves since this script jumps into DontDestroyOnLoad; all other objects are deactivated.
			if (current_object != gameObject)
			{
				current_object.SetActive(false);
			}
		}
		
		// Lets the frame finish with everything deactivated before data is deleted.
		yield return new WaitForEndOfFrame();
		
		// Delete the player's data files
		PlayerPrefs.DeleteAll();
		SaveSystem.delete_all_save_data();
		
		yield return new WaitForEndOfFrame();
		
		// we are finished with the data wipe; Close down the app
		Application.Quit();
	}
}
