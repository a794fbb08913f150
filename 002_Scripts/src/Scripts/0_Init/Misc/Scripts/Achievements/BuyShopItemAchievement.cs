using UnityEngine;

/// <summary>
/// Achivement subclass that tracks how often the player has purchased a given type of shop item.
/// </summary>
public class BuyShopItemAchievement: CounterAchievement
{
	[SerializeField]
	private ShopItem.UnlockType m_shop_item_type_to_buy;
	
	/// <summary>
	/// Registers even when m_achieved is already true. With no ShopScreen instance, purchases are
	/// not tracked.
	/// </summary>
	protected override void init()
	{
		ShopScreen shop_screen = ShopScreen.Instance;

		if (shop_screen)
		{
			shop_screen.register_on_buy_shop_item_event(update_counter_progress, m_shop_item_type_to_buy);
		}
	}
	
	protected override void on_complete()
	{
		ShopScreen shop_screen = ShopScreen.Instance;
		
		if (shop_screen)
		{
			shop_screen.unregister_on_buy_shop_item_event(update_counter_progress,m_shop_item_type_to_buy);
		}
	}

	/// <summary>
	/// Unregisters the same handler as on_complete, so quitting after completion unregisters it a
	/// second time.
	/// </summary>
	public override void on_application_quit()
	{
		ShopScreen shop_screen = ShopScreen.Instance;
		if (shop_screen)
		{
			shop_screen.unregister_on_buy_shop_item_event(update_counter_progress, m_shop_item_type_to_buy);
		}
	}
}
