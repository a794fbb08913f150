/*
 * Gives the signature of registered named callbacks: an index and a GameObject.
 */
using UnityEngine;

public delegate void CallbackRegistryDelegate(int index, GameObject game_object);
