/*
 * An empty MonoBehaviour that the OnClick components derive from as a shared type.
 */
using UnityEngine;

public class OnClickBase : MonoBehaviour
{
}
