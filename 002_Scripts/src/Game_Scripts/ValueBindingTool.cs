/*
 * An empty MonoBehaviour that declares no fields or behaviour.
 */
using UnityEngine;

public class ValueBindingTool : MonoBehaviour {

}
