/*
 * Pairs a target GameObject with the Change entries that the manager applies to that object's
 * transform.
 */
using UnityEngine;

public class AndroidResizeItem : MonoBehaviour
{
	[SerializeField] private GameObject m_game_object;
	[SerializeField] private Change[] m_change_list;

	public GameObject get_game_object()
	{
		return m_game_object;
	}

	public Change[] get_change_list()
	{
		return m_change_list;
	}
}
