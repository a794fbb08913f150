/*
 * Decides whether a purchase mission for one shop unlock type may run. init gathers the shop items
 * of that type that have no collection set and sorts them by ascending currency cost.
 * is_prerequisite_met then refuses once the player owns enough of them. Otherwise it takes the
 * costliest item the player's level has unlocked and requires that item and its same-level peers
 * to be unbought and affordable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchasingPrerequisite : MissionPrerequisite
{
	[SerializeField]
	private ShopItem.UnlockType m_shop_item_type = ShopItem.UnlockType.UNLOCK_CLAW;

	[SerializeField]
	private int m_max_number_of_items_purchased = 2;

	private List<ShopItem> m_shop_items = new List<ShopItem>();

	/// <summary>
	/// Count from the last check. Once it reaches m_max_number_of_items_purchased it stays there,
	/// so later calls stop at the early return below without recounting.
	/// </summary>
	private int m_number_of_items_purchased;

	public override void init(MissionBase mission_ref)
	{
		List<ShopItem> shop_items = MonoBehaviourSingleton<ShopScreen>.Instance.get_shop_items();
		if (!shop_items.is_null_or_empty())
		{
			for (int i = 0; i < shop_items.Count; i++)
			{
				if (shop_items[i].get_unlock_type() == m_shop_item_type && !shop_items[i].has_collection_set_attached())
				{
					m_shop_items.Add(shop_items[i]);
				}
			}
		}
		if (m_shop_items.Count > 1)
		{
			m_shop_items.Sort(delegate(ShopItem x, ShopItem y)
			{
				return x.get_currency_cost().CompareTo(y.get_currency_cost());
			});
		}
		base.init(mission_ref);
	}

	public override bool is_prerequisite_met()
	{
		if (m_shop_items == null || m_shop_items.Count == 0)
		{
			return false;
		}
		Player player = Player.get_instance();
		GameUIManager gameUIManager = GameUIManager.get_instance();
		if (player == null || gameUIManager == null)
		{
			return false;
		}
		if (m_number_of_items_purchased >= m_max_number_of_items_purchased)
		{
			return false;
		}
		// Recounted from zero on each call. With a maximum of 2, a second purchased item returns
		// false at once and leaves the counter at 2.
		m_number_of_items_purchased = 0;
		for (int i = 0; i < m_shop_items.Count; i++)
		{
			if (m_shop_items[i].is_item_purchased() && ++m_number_of_items_purchased >= m_max_number_of_items_purchased)
			{
				return false;
			}
		}
		int current_level = player.get_current_level();
		int currentCurrency = player.CurrentCurrency;
		// The scan runs from the costliest item down. Example: at player level 5, items unlocking
		// at 7 are skipped and the first one from the end unlocking at 1 to 5 is chosen. An unlock
		// level of 0 never qualifies, and only that one item decides the result.
		for (int index = m_shop_items.Count - 1; index >= 0; index--)
		{
			if (m_shop_items[index].get_level_item_unlocks() > 0 && current_level >= m_shop_items[index].get_level_item_unlocks())
			{
				if (m_shop_items[index].is_item_purchased())
				{
					return false;
				}
				List<ShopItem> same_level_shop_items = get_same_level_shop_items(m_shop_items, m_shop_items[index].get_level_item_unlocks());
				for (int j = 0; j < same_level_shop_items.Count; j++)
				{
					if (same_level_shop_items[j].is_item_purchased())
					{
						return false;
					}
				}
				return currentCurrency >= m_shop_items[index].get_currency_cost();
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the items whose unlock level equals target, or an empty list when none matches. The
	/// searches compare get_level_item_unlocks and find every match only where that value ascends
	/// through the list.
	/// </summary>
	private List<ShopItem> get_same_level_shop_items(List<ShopItem> shop_items, int target)
	{
		List<ShopItem> list = new List<ShopItem>();
		int low = 0;
		int high = shop_items.Count - 1;
		int mid = 0;
		while (low <= high)
		{
			mid = (low + high) / 2;
			if (target < shop_items[mid].get_level_item_unlocks())
			{
				high = mid - 1;
			}
			else if (target > shop_items[mid].get_level_item_unlocks())
			{
				low = mid + 1;
			}
			else
			{
				break;
			}
		}
		if (low > high)
		{
			return list;
		}
		// The item at mid matches. The next search narrows low to the first index whose level is
		// not below target, and the one after narrows high to the last index not above it. For
		// levels 1,3,3,3,5 and target 3, mid is 2, low ends at 1 and high at 3.
		int lower_high = mid;
		while (low <= lower_high)
		{
			int lower_mid = (low + lower_high) / 2;
			if (shop_items[lower_mid].get_level_item_unlocks() < target)
			{
				low = lower_mid + 1;
			}
			else
			{
				lower_high = lower_mid - 1;
			}
		}
		int upper_low = mid;
		while (upper_low <= high)
		{
			int upper_mid = (upper_low + high) / 2;
			if (target < shop_items[upper_mid].get_level_item_unlocks())
			{
				high = upper_mid - 1;
			}
			else
			{
				upper_low = upper_mid + 1;
			}
		}
		for (int k = low; k <= high; k++)
		{
			list.Add(shop_items[k]);
		}
		return list;
	}
}
