/*
 * Passes while the referenced shop item is still unpurchased; with no item assigned it fails.
 * get_shop_item returns that same item.
 */
using UnityEngine;

public class StoreItemNotPurchasedPrerequisite : PrerequisiteBase
{
	[SerializeField] private ShopItem m_shop_that_is_purchased;
	
	public override bool meets_requirement ()
	{
		if(this.m_shop_that_is_purchased)
		{
			return !(m_shop_that_is_purchased.is_item_purchased());
		}
		return false;
	}
	
	public ShopItem get_shop_item() {
		return m_shop_that_is_purchased;
	}
}
