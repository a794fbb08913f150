/*
 * Keeps this object alive across scene loads once it wakes.
 */
using UnityEngine;

public class BePersistent : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
