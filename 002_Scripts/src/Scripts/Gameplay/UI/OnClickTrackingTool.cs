/*
 * Component that holds a single public serialized flag, m_sorted_by_type, which defaults to false.
 */
using UnityEngine;

public class OnClickTrackingTool : MonoBehaviour
{
	[SerializeField] public bool m_sorted_by_type = false;
}
