/*
 * Extends the shop item widget with three stat ranks, published as StatValue0 to StatValue2 under
 * the widget's prefix. After the base refresh, it reads the ranks from the selected claw or
 * joystick for the item's product index. Other purchase types leave the stats unchanged.
 */
using UnityEngine;

/// A WidgetShopItem that handles items that can be equipped. Reports 3 stats.
/// Assumes that initialization is in Awake
public class WidgetShopItemEquipment : WidgetShopItem
{
	#region Named Values
	private const int STAT_COUNT = 3;
	private NamedValueInt[] m_stat_values;
	#endregion NamedValues

	public override void register_named_values()
	{
		base.register_named_values();

		string named_value_prefix = string.Format("ShopScreen.{0}.", m_widget_identifier);
		
		// With STAT_COUNT 3 and identifier "B", this creates "ShopScreen.B.StatValue0" through
		// "ShopScreen.B.StatValue2".
		m_stat_values = new NamedValueInt[STAT_COUNT];
		for (int i = 0; i < STAT_COUNT; ++i)
		{
			m_stat_values[i] = NamedValueRegistry.Root.set_int(named_value_prefix + "StatValue" + i, 0);
		}
	}

	public override void refresh()
	{
		base.refresh();

		// Base refresh returns on a null item, but control comes back here, so the check is
		// repeated.
		if (m_shop_item == null)
			return;

		ShopItem.PurchaseType purchase_type = m_shop_item.get_purchase_type();
		if (purchase_type == ShopItem.PurchaseType.Claw)
		{
			PrizeClawManager claw_manager = PrizeClawManager.get_instance();
			PrizeClaw claw = claw_manager.get_prize_claw(m_shop_item.get_product_item_index());
			// If no claw exists at that index, the previous stat values stay in place.
			if (claw != null)
				{
				for (int i = 0; i < STAT_COUNT; ++i)
				{
					PrizeClaw.Stat stat = claw.get_stat_info(i);
					m_stat_values[i].set_value(stat.Rank);
				}
			}
		}
		else if (purchase_type == ShopItem.PurchaseType.Joystick)
		{
			JoystickManager joystick_manager = JoystickManager.get_instance();
			Joystick joystick = joystick_manager.get_unlockable_joystick(m_shop_item.get_product_item_index());
			if (joystick != null)
			{
				for (int i = 0; i < STAT_COUNT; ++i)
				{
					Joystick.Stat stat = joystick.get_stat_info(i);
					m_stat_values[i].set_value(stat.Rank);
				}
			}
		}
		
	}
}
