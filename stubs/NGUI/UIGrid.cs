// Stand-in for NGUI's UIGrid: lays its children out in a column, one every cellHeight pixels downwards, the active ones ordered by name (as the game's lists use it).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 200f;
	// the name the game gives the rows it makes in the editor, followed by their number
	public string m_child_prefix = "";

	private void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		Transform own = transform;
		for (int index = 0; index < own.childCount; index++)
		{
			Transform child = own.GetChild(index);
			if (child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int index = 0; index < children.Count; index++)
		{
			Vector3 position = children[index].localPosition;
			children[index].localPosition = new Vector3(0f, -cellHeight * index, position.z);
		}
	}
}
