/*
 * Shows one shop item in the shop scroller and publishes its state as named values under a
 * "ShopScreen.<identifier>." prefix. Awake subscribes to player, currency, equipment-manager and
 * trade-unlock events, registers the purchase and equip callbacks, and creates the named values.
 * populate binds a ShopItem or hides the widget, and the display comes from refresh, which nearly
 * every event handler calls. Subclasses extend this through the virtual register_named_values,
 * register_listeners, OnDestroy and refresh members.
 */
using UnityEngine;

/// Handling displaying an item within the shop Scroller.
/// Assume that UnityObject is a Shop_Item
/// Assumes that initialization is in Awake
public class WidgetShopItem : WidgetScrollable, ICallbackProvider, INamedValueProvider
{
	#region Named Values
	private NamedValueString m_item_name;
	private NamedValueString m_main_icon_sprite_name;
	private NamedValueString m_item_description;
	private NamedValueString m_unlocked_description;
	/// <summary>
	/// These two fields are protected so that subclasses can overwrite the cost, for example with a
	/// store price string.
	/// </summary>
	protected NamedValueBool m_affordable;
	protected NamedValueString m_cost;
	private NamedValueInt m_unlock_level;
	private NamedValueBool m_is_unlocked;
	private NamedValueBool m_is_purchased;
	private NamedValueBool m_is_equipped;
	#endregion // Named Values

	#region Members
	protected ShopItem m_shop_item;
	#endregion


	public override ISortable Data
	{
		get
		{
			return m_shop_item;
		}
	}

	/// <summary>
	/// Uses the product name as the identifier and returns null before any item is bound.
	/// </summary>
	public string PrizeLineIdentifier { get { return (m_shop_item == null) ? null : m_shop_item.get_product_name(); } }

	public override void populate(object data)
	{
		StopAllCoroutines();

		// Anything that is not a ShopItem, including null, hides the widget and makes later
		// refresh calls no-ops.
		m_shop_item = data as ShopItem;
		if (m_shop_item == null)
		{
			NGUITools.SetActive(gameObject, false);
			return;
		}

		NGUITools.SetActive(gameObject, true);
		refresh();
	}

	// For this class, we are not presuming that our collection will be modified, so just refreshing the widget itself should work fine
	// In child classes, you should make sure that the collections are being updated with the appropriate changing data
	public override void refresh()
	{
		if (m_shop_item == null)
			return;

		m_item_name.set_value(m_shop_item.get_product_name());
		m_main_icon_sprite_name.set_value(m_shop_item.get_main_sprite_icon_name());
		m_item_description.set_value(m_shop_item.get_description_consolidated());
		m_unlocked_description.set_value(m_shop_item.get_unlocked_description());
		m_unlock_level.set_value(m_shop_item.get_level_item_unlocks());
		// Counts as unlocked only when the item is neither level-locked nor trade-locked.
		m_is_unlocked.set_value(!m_shop_item.is_item_level_locked() && !m_shop_item.is_item_trade_locked());
		m_is_purchased.set_value(m_shop_item.is_item_purchased());
		m_is_equipped.set_value(is_on());

		// In-app purchase items skip the currency cost here, so Cost and Affordable keep their
		// previous values unless a subclass sets them.
		if (!m_shop_item.is_iap())
		{
			int cost = m_shop_item.get_currency_cost();
			m_cost.set_value(cost.ToString());
			Player player = Player.get_instance();
			// A missing player counts as unaffordable; for example, with cost 500 and 400 currency
			// the item is shown as unaffordable.
			m_affordable.set_value(player != null && cost <= player.CurrentCurrency);
		}
	}

	#region ICallbackProvider Functions
	public void register_callbacks(bool for_validation = false)
	{
		// For identifier "B", this registers "ShopScreen.B.purchase" and "ShopScreen.B.equip".
		string callback_name_prefix = string.Format("ShopScreen.{0}.", m_widget_identifier);
		CallbackRegistry.register_callback(callback_name_prefix + "purchase", on_purchase_button_pressed);
		CallbackRegistry.register_callback(callback_name_prefix + "equip", on_equip_button_pressed);
	}
	#endregion // ICallbackProvider Functions

	#region INamedValueProvider Functions
	/// <summary>
	/// Virtual so that subclasses can call the base method first and then add their own values
	/// under the same prefix.
	/// </summary>
	public virtual void register_named_values()
	{
		string named_value_prefix = string.Format("ShopScreen.{0}.", m_widget_identifier);
		m_item_name = NamedValueRegistry.Root.set_string(named_value_prefix + "ItemName", string.Empty);
		m_main_icon_sprite_name = NamedValueRegistry.Root.set_string(named_value_prefix + "MainSpriteName", string.Empty);
		m_item_description = NamedValueRegistry.Root.set_string(named_value_prefix + "Description", string.Empty);
		m_unlocked_description = NamedValueRegistry.Root.set_string(named_value_prefix + "UnlockedDescription", string.Empty);
		m_cost = NamedValueRegistry.Root.set_string(named_value_prefix + "Cost", string.Empty);
		m_affordable = NamedValueRegistry.Root.set_bool(named_value_prefix + "Affordable", false);
		m_unlock_level = NamedValueRegistry.Root.set_int(named_value_prefix + "UnlockLevel", 0);
		m_is_unlocked = NamedValueRegistry.Root.set_bool(named_value_prefix + "IsUnlocked", false);
		m_is_purchased = NamedValueRegistry.Root.set_bool(named_value_prefix + "IsPurchased", false);
		m_is_equipped = NamedValueRegistry.Root.set_bool(named_value_prefix + "IsEquipped", false);
	}
	#endregion // INamedValueProvider Functions

    /// Registers our event listeners
    protected virtual void register_listeners()
    {
		Player.get_instance().on_level_changed_event += on_level_changed_listener;
        Player.get_instance().on_currency_earned_event += on_currency_earned_listener;
        Player.get_instance().on_currency_spent_event += on_currency_spent_listener;
		PrizeClawManager.on_claw_change_activated_event += on_claw_change_activated_listener;
		JoystickManager.on_joystick_changed_event += on_joystick_changed_listener;
		PuzzleFrameManager.on_puzzle_frame_changed_event += on_puzzle_frame_changed_listener;
        MachineFrameManager.on_machine_frame_changed_event += on_machine_frame_changed_listener;
        ShopItem.on_item_trade_in_unlocked_event += on_item_trade_in_unlocked_listener;
    }

	/// <summary>
	/// Listeners are registered before the named values exist; this works because refresh does
	/// nothing until populate binds an item.
	/// </summary>
	protected void Awake()
	{
		register_listeners();
		register_callbacks(false);
		register_named_values();
	}

	/// <summary>
	/// Removes every subscription made in register_listeners, and overrides must call base for the
	/// same reason.
	/// </summary>
	protected virtual void OnDestroy()
	{
		Player.get_instance().on_level_changed_event -= on_level_changed_listener;
		Player.get_instance().on_currency_earned_event -= on_currency_earned_listener;
		Player.get_instance().on_currency_spent_event -= on_currency_spent_listener;
		PrizeClawManager.on_claw_change_activated_event -= on_claw_change_activated_listener;
		JoystickManager.on_joystick_changed_event -= on_joystick_changed_listener;
		PuzzleFrameManager.on_puzzle_frame_changed_event -= on_puzzle_frame_changed_listener;
		MachineFrameManager.on_machine_frame_changed_event -= on_machine_frame_changed_listener;
        ShopItem.on_item_trade_in_unlocked_event -= on_item_trade_in_unlocked_listener;
	}

	private void on_purchase_button_pressed(int index_in, GameObject object_in)
	{
		// Already purchased, do nothing if button is pressed
		if (m_shop_item.is_item_purchased())
			return;

		// Purchase the item
		MonoBehaviourSingleton<ShopScreen>.Instance.purchase(m_shop_item);
		// Refreshes immediately, so the display does not wait for a currency or unlock event to
		// update the purchased and affordable values.
		refresh();
	}

	private void on_equip_button_pressed(int index_in, GameObject object_in)
	{
		MonoBehaviourSingleton<ShopScreen>.Instance.equip(m_shop_item);
		refresh();
	}

	/// <summary>
	/// Checks whether this item is the one currently selected by the manager for its purchase type,
	/// comparing the item's product index with the manager's current index.
	/// </summary>
	private bool is_on()
	{
		switch(m_shop_item.get_purchase_type())
		{
			case ShopItem.PurchaseType.Claw:
			{
				PrizeClawManager claw_manager = PrizeClawManager.get_instance();
				// Uses Unity's object truth test, which is false when the manager is null or
				// destroyed; control then falls through to return false.
				if (claw_manager)
				{
					return m_shop_item.get_product_item_index() == claw_manager.get_current_selected_claw();
				}
				break;
			}
			case ShopItem.PurchaseType.Joystick:
			{
				JoystickManager joystick_manager = JoystickManager.get_instance();
				if (joystick_manager)
				{
					return m_shop_item.get_product_item_index() == joystick_manager.get_current_joystick_idx();
				}
				break;
			}
			case ShopItem.PurchaseType.Frame:
			{
				PuzzleFrameManager puzzle_frame_manager = PuzzleFrameManager.get_instance();
				if (puzzle_frame_manager)
				{
					return m_shop_item.get_product_item_index() == puzzle_frame_manager.get_current_puzzle_frame_idx();
				}
				break;
			}
			case ShopItem.PurchaseType.Machine:
			{
				MachineFrameManager machine_frame_manager = MachineFrameManager.get_instance();
				if (machine_frame_manager)
				{
					return m_shop_item.get_product_item_index() == machine_frame_manager.get_current_machine_frame_idx();
				}
				break;
			}
		}
		// Reached for purchase types without a manager check and when the matching manager is
		// missing.
		return false;

	}

    /// Refresh when the player's level changes
    private void on_level_changed_listener(int new_level, int xp_earned_over_last_level)
    {
        refresh();
    }


    /// Refresh when currency has been earned
    private void on_currency_earned_listener(int delta, string change_source_type)
    {
        refresh();
    }

    /// Refresh when currency has been spent
    private void on_currency_spent_listener(int delta, string change_source_type, string item_bought)
    {
        refresh();
    }

	private void on_claw_change_activated_listener(int claw_index)
	{
		refresh();
	}

	private void on_joystick_changed_listener()
	{
		refresh();
	}

	private void on_puzzle_frame_changed_listener()
	{
		refresh();
	}

	private void on_machine_frame_changed_listener()
	{
		refresh();
	}

	private void on_item_trade_in_unlocked_listener()
	{
		refresh();
	}
}
