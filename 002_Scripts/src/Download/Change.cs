/*
 * Describes one delayed edit to a transform, setting its local position or local scale to a vector
 * after a number of seconds, as read by AndroidResizeManager.
 */
using UnityEngine;

public class Change : MonoBehaviour
{
	[SerializeField] private ChangeType m_change_type;
	[SerializeField] private Vector3 m_change_values;
	[SerializeField] private float m_start_later_seconds;

	public enum ChangeType
	{
		LocalPosition,
		LocalScale
	}

	public ChangeType get_change_type()
	{
		return m_change_type;
	}

	public Vector3 get_change_values()
	{
		return m_change_values;
	}

	public float get_start_later()
	{
		return m_start_later_seconds;
	}
}
