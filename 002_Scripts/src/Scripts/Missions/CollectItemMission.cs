using UnityEngine;
using System;

/// <summary>
/// A mission focused on collecting a number of items (of a prize type) 
/// </summary>
public class CollectItemMission : MissionBase
{
	/// <summary>
	/// Counts acquired items of m_collection_item_type; prize missions with a set only count prizes
	/// from that set.
	/// </summary>
	[HideInInspector] [SerializeField]
	private CollectionSet m_collection_set;                                     // the specific set of prizes we should collect
	[HideInInspector] [SerializeField] 
	private ItemBase m_puzzle_piece_prefab;										// the specific seasonal piece we should collect
	[HideInInspector] [SerializeField]
	private ItemBase.ItemType m_collection_item_type = ItemBase.ItemType.ITEM_PRIZE;	// the odd ball option - default to grabbing prizes, but could be consumables or coins instead

	public override void init_mission()
	{
		base.init_mission();

		if (m_collection_item_type == ItemBase.ItemType.ITEM_PRIZE && m_collection_set)
		{
			CollectionSetManager collection_manager = CollectionSetManager.get_instance();
			if (collection_manager)
			{
				// Swaps the serialized set for what the manager returns, so identifier and unlock
				// checks use the manager's set.
				m_collection_set = collection_manager.find_collection_set(m_collection_set);
			}
		}
	}

	public override bool start_mission(Action end_mission_callback, Action update_mission_callback)
	{
		// Runs only on a fresh start; a resume goes straight to start_or_resume_mission and spawns
		// no piece.
		if (m_collection_item_type == ItemBase.ItemType.ITEM_PUZZLE && m_puzzle_piece_prefab)
		{
			PuzzleManager puzzle_manager = PuzzleManager.get_instance();
			if (puzzle_manager)
			{
				puzzle_manager.spawn_specific_puzzle_piece(m_puzzle_piece_prefab.get_item_identifier(), m_puzzle_piece_prefab.get_collection_identifier());
			}
		}

		return base.start_mission(end_mission_callback, update_mission_callback);
	}

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(Action end_mission_callback, Action update_mission_callback)
	{
		// important base call (do this here first) 
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		if (m_collection_item_type == ItemBase.ItemType.ITEM_PRIZE && m_collection_set)
		{
			populate_mission_specific_queue(m_collection_set.get_identifier(), m_collection_item_type);
		}
		else if (m_collection_item_type == ItemBase.ItemType.ITEM_SPECIAL_ITEM)
		{
			// Special items are queued with -1 as the identifier.
			populate_mission_specific_queue(-1, m_collection_item_type);
		}

		// register for the item acquired event 
		ItemBase.on_item_acquired_event += on_item_acquired_listener;

		// mission successfully started 
		return true;
	}

	private void on_item_acquired_listener(ItemBase item)
	{
		// An ITEM_PRIZE mission with no set skips this branch and counts any prize through the
		// type match below.
		if (m_collection_item_type == ItemBase.ItemType.ITEM_PRIZE && m_collection_set)
		{
			// a prize that belongs to this collection has been acquired
			if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE &&
			    item.get_collection_identifier() == m_collection_set.get_identifier())
			{
				increment_mission(1);
			}
		}

		// We accept any ItemType, or we accept coins and this item is a coin
		else if (m_collection_item_type == ItemBase.ItemType.ITEM_NONE || (m_collection_item_type == item.get_item_type()))
		{
			int driller_collection_amount = 1;   // is incremented by more than 1 if DrillerCoin
			if (m_collection_item_type == ItemBase.ItemType.ITEM_COIN)
			{
				driller_collection_amount = item.get_item_identifier();
				// account for money gain multiplier
				PrizeClawManager claw_mngr = PrizeClawManager.get_instance();
				if (claw_mngr && claw_mngr.get_current_prize_claw())
				{
					// Example: a coin of 5 with a rank value of 1.5 gives CeilToInt(7.5) = 8, and
					// a bonus multiplier of 2 makes it 16.
					driller_collection_amount = Mathf.CeilToInt(driller_collection_amount * claw_mngr.get_current_coin_increase_rank_value());
				}
				BonusManager bm = BonusManager.get_instance();
				if (bm)
				{
					driller_collection_amount *= bm.get_money_and_xp_multiplier();
				}
			}
			increment_mission(driller_collection_amount);
		}
	}

	private void increment_mission(int amount)
	{
		m_current_amount += amount;
		update_mission_callback();

		// check if the mission is complete
		if (m_current_amount >= m_completion_amount)
		{
			// Uses >= because coin pickups can overshoot the target; callbacks go before
			// end_mission so no further item counts.
			remove_mission_callbacks();
			end_mission();
		}
	}

	private void populate_mission_specific_queue(int item_identifier, ItemBase.ItemType item_type)
	{		
		GameClawz game = GameBase.get_instance() as GameClawz;
		if (game)
		{
			// Cleared first so a restart or resume does not stack entries from an earlier call.
			game.clear_mission_specific_items_queue();
			// One entry per remaining unit: a total of 5 with 2 done queues 3.
			for (int i = 0; i < (m_completion_amount - m_current_amount); i++)
			{
				game.add_item_to_mission_specific_items_queue(item_identifier, item_type);
			}
		}
	}

	// called to remove mission callbacks
	public override void remove_mission_callbacks()
	{
		// un-regist for the item collected event 
		ItemBase.on_item_acquired_event -= on_item_acquired_listener;
	}

	// is this mission locked 
	public override bool is_mission_locked()
	{
		// this is true if we are a prize (and there is a collection set)
		// and the collection set is locked 
		return m_collection_item_type == ItemBase.ItemType.ITEM_PRIZE && 
			   m_collection_set && 
			   m_collection_set.is_collection_set_unlocked() == false;
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		remove_mission_callbacks();
	}

	// set the metrics string we use to decribe our mission to the user 
	public override void set_metrics_string()
	{
		// Reports the item type name instead of the class name used by the base.
		m_mission_metrics_string = m_collection_item_type.ToString();
	}
}
