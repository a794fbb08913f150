/// <summary>
/// Extends the shop item widget for in-app offers: it adds savings and reward-amount values, fills
/// the cost from store product info, and refreshes after a successful purchase.
/// </summary>
public class WidgetShopItemIAP : WidgetShopItem
{
	#region Named Values
	private NamedValueString m_savings;
	private NamedValueInt m_reward_amount;
	#endregion

	public override void register_named_values()
	{
		base.register_named_values();

		string named_value_prefix = string.Format("ShopScreen.{0}.", m_widget_identifier);

		m_savings = NamedValueRegistry.Root.set_string(named_value_prefix + "Savings", string.Empty);
		m_reward_amount = NamedValueRegistry.Root.set_int(named_value_prefix + "RewardAmount", 0);
	}

	override protected void register_listeners()
	{
		IAPManager.on_purchase_successful_event += on_purchase_successful_listener;

		// The purchase event is subscribed before base adds the common subscriptions, and
		// OnDestroy removes it.
		base.register_listeners();
	}

	protected override void OnDestroy()
	{
		IAPManager.on_purchase_successful_event -= on_purchase_successful_listener;

		base.OnDestroy();
	}

	public override void refresh()
	{
		// The base skips the currency cost for in-app items, so this method sets Cost as a price
		// string instead.
		base.refresh();

		if (m_shop_item == null)
			return;

		string key = m_shop_item.get_product_offer_name();

		// Without an offer name, Cost, Savings and RewardAmount keep their previous values.
		if (!string.IsNullOrEmpty(key))
		{
			m_cost.set_value(InAppProductsInfo.get_product_price(key));
			// Savings are shown only when the item enables them; otherwise the value is cleared to
			// an empty string.
			m_savings.set_value(m_shop_item.get_m_product_offer_show_savings() == true ? InAppProductsInfo.get_product_savings(key) : string.Empty);
			m_reward_amount.set_value(InAppProductsInfo.get_purchase_amount(key));	// Set the reward amount, NOT the GEM Reward amount which is the bonus
		}
	}

	private void on_purchase_successful_listener(IAPOffer offer)
	{
		refresh();
	}
}
