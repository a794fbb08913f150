/*
 * Keeps the attached game object alive across scene loads by calling DontDestroyOnLoad when it
 * wakes.
 */
using UnityEngine;

public class BePersistant : MonoBehaviour
{
  void Awake ()
  {
    DontDestroyOnLoad (gameObject);
  }
}
