/*
 * Shows or hides an object by turning its UIWidget, Renderer and Collider components on or off,
 * then carries the same state down the whole child hierarchy. A child with its own
 * ValueVisibilityBinding uses its own calc_parameter_state instead, and passes that state on to
 * its descendants.
 */
using UnityEngine;

public class ValueVisibilityBinding : ValueBoolBinding
{
	protected override void trigger_binding(GameObject game_object, bool is_visible)
	{
		apply_visibility(game_object, is_visible);

		// The recursion goes as deep as the hierarchy does, visiting each descendant once.
		for (int i = 0; i < game_object.transform.childCount; ++i)
		{
			GameObject child_game_object = game_object.transform.GetChild(i).gameObject;

			ValueVisibilityBinding visibility_binding = child_game_object.GetComponent<ValueVisibilityBinding>();

			if (visibility_binding == null)
			{
				trigger_binding(child_game_object, is_visible);
			}
			else
			{
				// a child with its own binding uses its own conditional state
				trigger_binding(child_game_object, visibility_binding.calc_parameter_state());
			}
		}
	}

	void apply_visibility(GameObject game_object, bool is_visible)
	{
		bool found_visibility_components = false;

		// Every matching component on the object is switched; objects with none of these types are
		// passed through unchanged.
		UIWidget[] widgets = game_object.GetComponents<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			widget.enabled = is_visible;

			found_visibility_components = true;
		}

		Renderer[] renderers = game_object.GetComponents<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			renderer.enabled = is_visible;

			found_visibility_components = true;
		}

		Collider[] colliders = game_object.GetComponents<Collider>();
		foreach (Collider collider in colliders)
		{
			collider.enabled = is_visible;

			found_visibility_components = true;
		}
	}
}
