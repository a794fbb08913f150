// Stand-in for NGUITools (NGUI): activating objects (by GameObject and, as the game calls it, by component or array of components) and setting the layer of an object's children.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject game_object, bool state)
	{
		if (game_object == null)
		{
			return;
		}
		game_object.SetActive(state);
	}

	public static void SetActive(Component component, bool state)
	{
		if (component == null)
		{
			return;
		}
		SetActive(component.gameObject, state);
	}

	public static void SetActive(Component[] components, bool state)
	{
		if (components == null)
		{
			return;
		}
		for (int index = 0; index < components.Length; index++)
		{
			SetActive(components[index], state);
		}
	}

	// every object below the transform, not the transform's own object
	public static void SetChildLayer(Transform parent, int layer)
	{
		for (int index = 0; index < parent.childCount; index++)
		{
			Transform child = parent.GetChild(index);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}
}
