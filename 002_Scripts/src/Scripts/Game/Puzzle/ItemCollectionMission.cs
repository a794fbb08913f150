/*
 * Counts the items the player acquires, reported through the static ItemBase handler, against a
 * goal, and turns the counts into progress text and a progress fraction. The goal can be any item,
 * any item of one type, or the configured items plus every prize in the listed collection sets,
 * collected all, any, or in sequence. init settles the item list and the shape of m_num_collected.
 * start resets the counts and can fill the game's mission-specific item queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemCollectionMission : Mission
{
	public enum ItemCollectionMissionType
	{
		COLLECT_ALL,
		COLLECT_ANY,
		COLLECT_SEQUENCE
	}

	[SerializeField]
	ItemCollectionMissionType m_mission_type;
	[SerializeField] private CollectionSet[]  m_collection_sets;
	[SerializeField] private ItemBase[]       m_items;
	[SerializeField] private int              m_num_to_collect;
	[SerializeField] private bool             m_allow_anything;
	[SerializeField] private bool             m_compare_item_type;
	[SerializeField] private ItemBase.ItemType m_item_type;
	/// <summary>
	/// The layout depends on the mode. Type matching, allow-anything and COLLECT_ANY use one
	/// counter, and COLLECT_ALL uses one counter per item. In COLLECT_SEQUENCE, index 0 is the
	/// position in the sequence and index 1 is the number of completed passes.
	/// </summary>
	protected        int[]                     m_num_collected;
	[SerializeField]
	bool                          m_build_item_specific_queue = true;

	
	public override void init (int mission_id)
	{
		base.init (mission_id);

		//If the mission has a collection set, add all of the prize items to the end of the array.
		int extras = 0;
		foreach(CollectionSet set in this.m_collection_sets)
		{
			extras += set.get_prizes().Length;
		}
		if(extras > 0)
		{
			// Example: 2 configured items plus sets with 3 and 2 prizes give a 7-entry array, with
			// the prizes at indices 2 to 6 in set order.
			ItemBase[] temp = m_items;
			int index = temp.Length;
			m_items = new ItemBase[temp.Length + extras];
			temp.CopyTo(m_items, 0);
			foreach(CollectionSet collection in this.m_collection_sets)
			{
				foreach(Prize prize in collection)
				{
					this.m_items[index++] = prize.get_item();
				}
			}
		}

		// A zero or negative goal becomes 1, which keeps the goal a positive divisor.
		if (m_num_to_collect <= 0) {
			m_num_to_collect = 1;
		}
		
		if (!m_compare_item_type && !m_allow_anything) {
			if (m_items == null || m_items.Length < 1) {
				Debug.LogError ("ItemCollectionMission " + gameObject.name + " has no items designated for collection");
			}
		}
		
		int c_count = 0;
		if (m_compare_item_type || m_allow_anything) {
			c_count = 1;
		} else if (m_mission_type == ItemCollectionMissionType.COLLECT_ALL) {
			c_count = m_items.Length;
		} else if (m_mission_type == ItemCollectionMissionType.COLLECT_SEQUENCE) {
			c_count = 2;
		} else {
			c_count = 1;
		}
		m_num_collected = new int[c_count];
	}
	
	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);
		
		// Only a fresh start zeroes the counters and rebuilds the queue; a restart keeps the
		// loaded counts.
		if (!restart) {			
			for (int i = 0; i < m_num_collected.Length; ++i) {
				m_num_collected [i] = 0;
			}
			
			if (m_build_item_specific_queue) {
				GameClawz game_clawz = GameBase.get_instance () as GameClawz;
				
				if (game_clawz) {					
					game_clawz.clear_mission_specific_items_queue ();
					
					if (m_collection_sets.Length > 0) {
						// Spreads the goal across the sets, rounding up. Example: a goal of 5 with
						// 2 sets gives 3 per set. The first set queues 3, the second brings the
						// total to 6, which reaches 5 and stops, so the queue can hold more than
						// the goal.
						int num_per_set = Mathf.CeilToInt ((float)m_num_to_collect / m_collection_sets.Length);
						int num_added = 0;
						for (int i = 0; i < m_collection_sets.Length; ++i) {
							for (int j = 0; j < num_per_set; ++j) {
								game_clawz.add_item_to_mission_specific_items_queue (m_collection_sets [i].get_identifier (), ItemBase.ItemType.ITEM_PRIZE);
							}
							
							num_added += num_per_set;
							
							if (num_added >= m_num_to_collect) {
								break;
							}
						}
					}
					
					// Puzzle pieces are generated already by the spawner in OnAwake
					if (m_item_type == ItemBase.ItemType.ITEM_SPECIAL_ITEM) {
						for (int i = 0; i < m_num_to_collect; ++i) {
							// Adds one queue entry per special item to collect, passing -1 as the
							// identifier.
							game_clawz.add_item_to_mission_specific_items_queue (-1, ItemBase.ItemType.ITEM_SPECIAL_ITEM);
						}
					}
				}
			}
		} else
		if (m_item_type == ItemBase.ItemType.ITEM_PUZZLE) {
			Spawner spawner = Spawner.get_instance ();
			GameBase game = GameBase.get_instance ();
			
			if (spawner && game && !spawner.is_puzzle_piece_in_scene (game.get_scene_number ())) {
				base.start (false);
			}
		}
	
		ItemBase.register_item_acquired_handler (item_acquired_handler);
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause ();
		
		ItemBase.unregister_item_acquired_handler (item_acquired_handler);
	}
	
	public override void end ()
	{
		base.end ();
		
		if (m_build_item_specific_queue) {
			GameClawz game_clawz = GameBase.get_instance () as GameClawz;
			
			game_clawz.clear_mission_specific_items_queue ();
		}
	}

	// Get progress (# items collected)
	public override string get_progress_text ()
	{
		if (m_compare_item_type || m_allow_anything) {
			return m_num_collected [0] + "/" + m_num_to_collect;
		} else {
			switch (m_mission_type) {
			case ItemCollectionMissionType.COLLECT_ALL:
				int count = 0;
				foreach (int num in m_num_collected) {
					count += num;
				}
				// Example: three items with a goal of 2 and counts of 2, 1 and 0 give "3/6".
				return count + "/" + (m_num_collected.Length * m_num_to_collect);
			case ItemCollectionMissionType.COLLECT_ANY:
				return m_num_collected [0] + "/" + m_num_to_collect;
			case ItemCollectionMissionType.COLLECT_SEQUENCE:
				// Completed passes count as full item lists. Example: three items with a goal of
				// 2, position 1 and one pass give 1 + 3 = 4, shown as "4/6".
				return (m_num_collected [0] + (m_items.Length * m_num_collected [1])) + "/" + (m_items.Length * m_num_to_collect);
			}
		}
		return base.get_progress_text ();
	}
	
	/// <summary>
	/// Mirrors get_progress_text as a fraction, so the same example gives 4/6, about 0.67.
	/// </summary>
	protected void refresh_progress ()
	{
		if (m_compare_item_type || m_allow_anything) {
			set_progress ((float)m_num_collected [0] / (float)m_num_to_collect);
		} else {
			switch (m_mission_type) {
			case ItemCollectionMissionType.COLLECT_ALL:
				int count = 0;
				foreach (int num in m_num_collected) {
					count += num;
				}
				set_progress ((float)count / (float)(m_num_collected.Length * m_num_to_collect));
				break;
			case ItemCollectionMissionType.COLLECT_ANY:
				set_progress ((float)m_num_collected [0] / (float)m_num_to_collect);
				break;
			case ItemCollectionMissionType.COLLECT_SEQUENCE:
				set_progress ((float)(m_num_collected [0] + (m_items.Length * m_num_collected [1])) / ((float)((m_items.Length) * (m_num_to_collect))));
				break;
			}
		}
	}
	
	public void item_acquired_handler (ItemBase item)
	{
		// Type matching is checked before allow-anything. A matching type adds one, and in
		// COLLECT_SEQUENCE any other item resets the run to zero.
		if (m_compare_item_type) {
			if (item.get_item_type () == m_item_type) {
				m_num_collected [0] += 1;
			} else if (m_mission_type == ItemCollectionMissionType.COLLECT_SEQUENCE) {
				m_num_collected [0] = 0;
			}
		} else
		if (m_allow_anything) {
			m_num_collected [0] += 1;
		} else {
			switch (m_mission_type) {
			case ItemCollectionMissionType.COLLECT_ALL:
				for (int i = 0; i < m_items.Length; ++i) {
					// Every entry the item matches gains one, capped at the goal, so an item that
					// matches two entries advances both.
					if (m_items [i].is_correct_item (item)) {
						m_num_collected [i] += 1;
						
						if (m_num_collected [i] > m_num_to_collect) {
							m_num_collected [i] = m_num_to_collect;
						}
					}
				}
				break;
			case ItemCollectionMissionType.COLLECT_ANY:
				foreach (ItemBase pos_item in m_items) {
					// Each matching entry adds one and this counter has no cap, so an item that
					// matches two entries adds two.
					if (pos_item.is_correct_item (item)) {
						m_num_collected [0] += 1;
					}
				}
				break;
			case ItemCollectionMissionType.COLLECT_SEQUENCE:
				// Only the item at the current position counts, and other items are ignored rather
				// than resetting the run. Example with three items: collecting entries 0, 1 and 2
				// moves the position to 1, then 2, then 3, which wraps to 0 and adds a pass.
				if (m_items [m_num_collected [0]].is_correct_item (item)) {
					m_num_collected [0] += 1;
					
					if (m_num_collected [0] >= m_items.Length) {
						m_num_collected [0] = 0;
						m_num_collected [1] += 1;
					}
				}
				break;
			}
		}
		
		refresh_progress ();
	}
	
	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		// Chosen by m_item_type even when items are matched by list rather than by type; any other
		// type gives an empty string.
		switch (m_item_type) {
		case ItemBase.ItemType.ITEM_COIN:
			return "CurrencyCollection";
		case ItemBase.ItemType.ITEM_PRIZE:
			return "PrizeCollection";
		case ItemBase.ItemType.ITEM_PUZZLE:
			return "PuzzlePieceCollection";
		case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
			return "GemCollection";
		}
		
		return string.Empty;
	}
	
	public override void save_instance_data (int scene)
	{
		base.save_instance_data (scene);
		
		// Save all the data
		string prefix = make_player_prefs_prefix (scene);	
		for (int i = 0; i < m_num_collected.Length; ++i) {
			// Writes one key per counter, so the number of keys follows the layout init chose, and
			// init must run before save or load.
			SaveSystem.SetInt (prefix + "num_collected[" + i + "]", m_num_collected [i]);
		}
	}
	
	public override void load_instance_data (int scene)
	{
		// Load previous instance data
		base.load_instance_data (scene);
		
		string prefix = make_player_prefs_prefix (scene);
		for (int i = 0; i < m_num_collected.Length; ++i) {
			m_num_collected [i] = SaveSystem.GetInt (prefix + "num_collected[" + i + "]", m_num_collected [i]);
		}
	}
	
	// Should we display this item? This can be used to hide purchase items
	public override bool is_unlocked ()
	{
		Player player = Player.get_instance ();
		
		// By default items are always unlocked
		if (m_items != null && player != null) {
			// Fails if any assigned item unlocks above the player's current level. Null entries
			// are skipped, and with no player or no list the check passes.
			for (int i = m_items.Length - 1; i >= 0; --i) {
				if (m_items [i] && m_items [i].get_level_unlocked () > player.get_current_level ()) {
					return false;
				}
			}
		}
		
		return true;
	}
}
