/*
 * Met when the shop has at least one item of the configured unlock type that is neither
 * level-locked nor purchased. A null or empty shop list gives false.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockedItemPrerequisite : MissionPrerequisite
{
	[SerializeField]
	private ShopItem.UnlockType m_shop_item_type;

	public override bool is_prerequisite_met()
	{
		List<ShopItem> shop_items = MonoBehaviourSingleton<ShopScreen>.Instance.get_shop_items();
		if (!shop_items.is_null_or_empty())
		{
			for (int i = 0; i < shop_items.Count; i++)
			{
				if (shop_items[i].get_unlock_type() == m_shop_item_type && !shop_items[i].is_item_level_locked() && !shop_items[i].is_item_purchased())
				{
					return true;
				}
			}
		}
		return false;
	}
}
