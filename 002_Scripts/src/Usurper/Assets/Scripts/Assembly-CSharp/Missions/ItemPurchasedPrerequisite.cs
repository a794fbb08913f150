/*
 * Met only when the configured shop item exists, is not yet purchased, and the player can afford
 * its currency cost.
 */
using UnityEngine;

public class ItemPurchasedPrerequisite : MissionPrerequisite
{
	[SerializeField]
	private ShopItem m_shop_item;

	public override bool is_prerequisite_met()
	{
		Player player = Player.get_instance();
		if (!player)
		{
			return false;
		}
		if ((bool)m_shop_item && !m_shop_item.is_item_purchased() && player.CurrentCurrency >= m_shop_item.get_currency_cost())
		{
			return true;
		}
		return false;
	}
}
