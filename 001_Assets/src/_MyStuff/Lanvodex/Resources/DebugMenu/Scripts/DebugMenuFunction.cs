using UnityEngine;
using System;
using System.Collections.Generic;



/// <summary>
/// Data class containing data about populate methods associated with a set of debug menu options.
/// </summary>
public class DebugMenuFunction
{
	/// <summary>
	/// Represents a pairing of menu item naming to an action that will be fired when the menu item is selected.
	/// </summary>
	public struct MenuFunction
	{
		public MenuFunction(string name, Action function, int priority = 0, List<string> allowed_states = null)
		{
			Priority = priority;
			Name = name;
			Function = function;
			AllowedStates = new List<KeyValuePair<string,string>>();

			if (allowed_states != null) {
				foreach (string state in allowed_states) {
					// Each allowed state is expected as "a,b". An entry that doesn't split into
					// exactly two parts is dropped without notice. For example, "menu,main"
					// becomes the pair (menu, main), while "menu" or "a,b,c" is skipped.
					string[] parts = state.Split(new char[] { ',' });

					if (parts.Length != 2) {
						continue;
					}

					AllowedStates.Add(new KeyValuePair<string, string>(parts[0], parts[1]));
				}
			}
		}

		/// <summary>
		/// The name to give the menu item in-game.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The action that will be fired when this menu item is selected in the debug menu.
		/// </summary>
		public Action Function { get; private set; }
		
		/// <summary>
		/// Overrides the default sorting order where functions are displayed based on alphabetical order.
		/// Lower priority menu items will be shown higher up in the debug menu.
		/// </summary>
		public int Priority { get; private set; }

		/// <summary>
		/// Any states that this menu item should allowed in.
		/// </summary>
		public List<KeyValuePair<string, string>> AllowedStates { get; private set; }
	}
	public DebugMenuFunction(Action populate, float auto_refresh_interval = 0, string function_name = null) 
	{
		Populate = populate;
		FunctionList = new List<MenuFunction>();
		AutoRefreshInterval = auto_refresh_interval;
		Name = function_name ?? populate.Method.Name;
	}

	/// <summary>
	/// Additional functions to associate with this debug menu functions display.
	/// </summary>
	public List<MenuFunction> FunctionList { get; private set; }
	
	/// <summary>
	/// The action that will be fired when the display is populated. This method is expected
	/// to call 'insert' multiple times within its body in order to populate the display options
	/// that this object represents.
	/// </summary>
	public Action Populate { get; private set; }
	
	/// <summary>
	/// The number of seconds it should wait before automatically calling the populate method again.
	/// Use values less than or equal to zero to disable auto refreshing.
	/// </summary>
	public float AutoRefreshInterval { get; private set; }

	/// <summary>
	/// The display name that should be used for these functions when it comes to rendering.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// Inserts a new debug menu item based on a name and an action to fire when the item is selected within the debug menu.
	/// An optional priority can be passed in to overrides the default sorting method of alphabetical order. 
	/// Lower priority menu items will be shown higher up in the debug menu.
	/// </summary>
	/// <param name="item_name">The display name for this menu item</param>
	/// <param name="action_to_execute">The action to fire when this menu item is selected. If null, represents an empty label.</param>
	/// <param name="priority">Priority to sort the item with.</param>
	/// <param name="allowed_states">What states this menu item should allow this menu item to be in.</param>
	public void insert(string item_name, Action action_to_execute = null, int priority = -1, List<string> allowed_states = null)
	{
		// A null action becomes a no-op, so the item still shows as a label but selecting it does
		// nothing.
		if (action_to_execute == null) {
			action_to_execute = no_operation;
		}

		// Zero counts as an explicit priority; only negative values mean "none given".
		bool has_priority = priority >= 0;
		if (!has_priority) {
			// Items without a priority get Count + 100000, so they follow explicit priorities
			// below that and keep insertion order. For example, the third unprioritised item added
			// gets 100002.
			priority = FunctionList.Count + 100000;
		}
		
		FunctionList.Add(new MenuFunction(item_name, action_to_execute, priority, allowed_states));

		// The list is re-sorted only when an explicit priority arrives. List.Sort is not stable,
		// so items with equal priority may change relative order.
		if (has_priority) {
			FunctionList.Sort((MenuFunction a, MenuFunction b) => {
				return a.Priority.CompareTo(b.Priority);
			});
		}
	}

	void no_operation()
	{

	}
}
