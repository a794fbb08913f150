/*
 * Builds the [Items] debug branch, with submenus for gems, prize collections and puzzles. Each
 * menu wraps its builder method in a DebugMenuFunction, inserts entries, and opens it through
 * DebugMenuDisplay. Prize entries reach CollectionSetManager.increment_prize through
 * debug_add_prize. The entries that spawn or remove objects call Spawner and PuzzleManager.
 */
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugOptionsItems
{
	/// <summary>
	/// The scene states are given on the attribute here, not on single entries as in the other
	/// branches, so they cover the whole [Items] branch.
	/// </summary>
	[DebugMenuMainFunction("[Items]", 1, "Scene,Bedroom", "Scene,Space")]
	private static void debug_menu_items()
	{
		DebugMenuFunction debug_menu_function = new DebugMenuFunction(debug_menu_items);
		
		debug_menu_function.insert("[Gems]", debug_menu_gems);
		debug_menu_function.insert("[Prizes]", debug_menu_prize_collections);
		debug_menu_function.insert("[Puzzles]", debug_menu_puzzles);
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}

	private static void debug_menu_prize_collections()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_prize_collections);
		
		debug_menu_function.insert("+1 All Prizes", () => debug_add_one_of_all_prizes());
		
		var collections = CollectionSetManager.get_instance().get_collection_sets();
		foreach (var collection in collections)
		{
			// The foreach variable is new on each pass, so each collection's entry keeps its own
			// set when it is clicked later.
			debug_menu_function.insert("[" + collection.get_name() + "]",() => debug_menu_prize_collection(collection));
		}
		
		// Each "Remove" entry in this class sets a single different flag of destroy_all. This one
		// sets the third flag, so only that group is cleared.
		debug_menu_function.insert("Remove All Spawned Prizes", () => Spawner.get_instance().destroy_all(false, false, true, false));

		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}

	private static void debug_menu_prize_collection(CollectionSet collection)
	{
		// The callback is a lambda that reopens this same collection, so the name is passed in
		// explicitly instead of taken from a method.
		var debug_menu_function = new DebugMenuFunction(() => debug_menu_prize_collection(collection), function_name: "debug_menu_prize_collection");
		
		debug_menu_function.insert("+1 Each Prize", () => debug_add_one_of_prizeline(collection));
		
		var game_ui_manager = GameUIManager.get_instance();
		
		debug_menu_function.insert("Spawn:", null);
		debug_menu_function.insert("  VERY_COMMON", () => {});
		debug_menu_function.insert("  COMMON", () => {});
		debug_menu_function.insert("  UNCOMMON", () => {});
		debug_menu_function.insert("  RARE", () => {});
		debug_menu_function.insert("  VERY_RARE", () => {});
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}
	
	private static void debug_add_prize(int collection_set, CollectionSetManager.RarityTypes rarity, int amount_to_add)
	{
		CollectionSetManager.get_instance().increment_prize(collection_set, rarity, amount_to_add);
	}
	
	private static void debug_add_one_of_all_prizes()
	{
		// A null result becomes an empty array, so the loop runs zero times.
		var collection_sets = CollectionSetManager.get_instance().get_collection_sets() ?? new CollectionSet[0];
		
		for (int i = 0; i < collection_sets.Length; i++)
		{
			// The loop steps the enum from VERY_COMMON through VERY_RARE, so it assumes the values
			// between them are contiguous. With 3 sets, each rarity in that range gets 3
			// increments of 1.
			for (var rarity = CollectionSetManager.RarityTypes.VERY_COMMON; rarity <= CollectionSetManager.RarityTypes.VERY_RARE; rarity++)
			{
				debug_add_prize(collection_sets[i].get_identifier(), rarity, 1);
			}
		}
	}
	
	private static void debug_add_one_of_prizeline(CollectionSet collection)
	{
		for (var rarity = CollectionSetManager.RarityTypes.VERY_COMMON; rarity <= CollectionSetManager.RarityTypes.VERY_RARE; rarity++)
		{
			debug_add_prize(collection.get_identifier(), rarity, 1);
		}
	}
	
	private static void debug_menu_gems()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_gems);
		var special_items = Spawner.get_instance().get_special_items();
		for (int i = 0; i < special_items.Length; i++)
		{
			debug_menu_function.insert("Spawn:", null);
			var bonus_item = special_items[i].GetComponent<BonusItem>();
			// Objects without a BonusItem get no spawn entry, but i still counts them, so the
			// indices stay aligned with special_items.
			if (bonus_item == null) continue;
			
			// A for-loop counter is shared by all closures. Copying it means the entry built when
			// i is 2 spawns item 2, not the final value of i.
			int local_i = i;
			debug_menu_function.insert("  " + bonus_item.get_bonus_type(), () => Spawner.get_instance().spawn_special_item(local_i));
		}
		
		debug_menu_function.insert("Remove All Spawned Gems", () => Spawner.get_instance().destroy_all(false, true, false, false));
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}
	
	private static void debug_menu_puzzles()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_puzzles);
		
		debug_menu_function.insert("Complete Current Puzzle", () => PuzzleManager.get_instance().resolve_current_puzzle());
		debug_menu_function.insert("Spawn Puzzle Piece", () => PuzzleManager.get_instance().spawn_puzzle_piece(false));
		// Sets only the fourth destroy_all flag, leaving the other spawned groups in place.
		debug_menu_function.insert("Remove All Spawned Puzzles", () => Spawner.get_instance().destroy_all(false, false, false, true));
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}
}
