/*
 * Builds the [Gameplay] debug branch, whose entry point opens a submenu with shop and mission
 * entries that each open their own submenu. Every menu is built the same way: a DebugMenuFunction
 * wraps its own method, entries are inserted, and the result goes to
 * DebugMenuDisplay.Instance.open_sub_menu.
 */
using System.Collections.Generic;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugOptionsGameplay
{
	[DebugMenuMainFunction("[Gameplay]", 3)]
	private static void debug_menu_gameplay()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_gameplay);

		// Both entries pass the Bedroom and Space scene states, so they are tied to those scenes
		// and not to other scenes.
		debug_menu_function.insert("[Shop]", debug_menu_shop, allowed_states: new List<string>{"Scene,Bedroom", "Scene,Space"});
		debug_menu_function.insert("[Missions]", debug_menu_missions, allowed_states: new List<string>{"Scene,Bedroom", "Scene,Space"});
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}
	
	private static void debug_menu_shop()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_shop);
		debug_menu_function.insert("Unlock Shop Items", unlock_shop_items);
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}

	private static void unlock_shop_items()
	{
		var shop_items = ShopScreen.Instance.get_shop_items();
		// A null or empty item list returns at once, with nothing changed.
		if (shop_items.is_null_or_empty()) return;
		
		foreach (var shop_item in shop_items)
		{
			// Only items that unlock once are altered: their currency cost and level requirement
			// both become 0, while every other item keeps its values.
			if (shop_item.does_unlock_once())
			{
				shop_item.set_currency_cost(0);
				shop_item.set_level_item_unlocks(0);
			}
		}
	}
	
	private static void debug_menu_missions()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_missions);
		debug_menu_function.insert("Complete Current Mission", () => MissionSystemBase.get_instance().force_mission_complete_cheat());
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}
}
