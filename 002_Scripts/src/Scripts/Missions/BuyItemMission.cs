using UnityEngine;
using System;

/// <summary>
/// A mission focused on purchasing a shop item
/// </summary>
public class BuyItemMission : MissionWithIndicator
{
	/// <summary>
	/// Completes on the first purchase whose unlock type equals m_shop_item_bought, without
	/// counting toward m_completion_amount.
	/// </summary>
	[HideInInspector][SerializeField]
	private ShopItem.UnlockType m_shop_item_bought;                           // the shop panel type of the shop item to buy (to display the pulsing item later) 
	private ShopScreen          m_shop_screen_ref;                            // the reference to the shop screen 
	[HideInInspector][SerializeField]
	private HelpTipManager.HelpItemTypes m_help_tip_to_display_upon_completion = HelpTipManager.HelpItemTypes.NONE;

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(Action end_mission_callback, Action update_mission_callback)
	{
		// don't start the mission if our prereqs aren't met 
		if (has_met_prerequisites() == false)
		{
			// Returning before the base call leaves no UI callbacks stored and keeps the indicator
			// off when prerequisites fail.
			return false;
		}

		// important base call (do this here first) 
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		// set the shop item type to open the game ui to the correct screen
		GameUIManager game_ui = GameUIManager.get_instance();
		if (game_ui != null)
		{
			// Steers the game UI to this shop panel until resolve_mission clears it.
			game_ui.set_shop_panel_to_go_to(m_shop_item_bought);
		}

		// pulse the shop item
		ShopScreenUI.set_menu_tutorial_arrow_active(true);

		// register for the shop item bought delegate 
		m_shop_screen_ref = MonoBehaviourSingleton<ShopScreen>.Instance;
		// The instance is cached so remove_mission_callbacks unregisters from the same screen it
		// registered with.
		MonoBehaviourSingleton<ShopScreen>.Instance.register_shop_item_purchased_delegate(shop_item_purchased);

		// pulse the buttons 
		MonoBehaviourSingleton<ShopScreen>.Instance.pulse_buy_buttons_of_type(m_shop_item_bought);

		// mission sucessfully started 
		return true;
	}

	// get the shop item bought 
	public ShopItem.UnlockType get_shop_item_unlock_type()
	{
		return m_shop_item_bought;
	}

	// everything is done to complete the mission
	private void resolve_mission()
	{
		// reset the shop item panel to go to 
		GameUIManager game_ui = GameUIManager.get_instance();
		if (game_ui)
		{
			// Cleared first so the game UI stops steering to this shop panel.
			game_ui.set_shop_panel_to_go_to(ShopItem.UnlockType.UNLOCK_NONE);
			if (m_help_tip_to_display_upon_completion != HelpTipManager.HelpItemTypes.NONE)
			{
				game_ui.display_help_message(m_help_tip_to_display_upon_completion);
			}
		}

		// important that we set this here so we don't have to wait 
		// until the next update call to increment the mission
		m_current_amount = m_completion_amount;
		// Order matters: the UI sees full progress here, before end_mission resets
		// m_current_amount to 0.
		update_mission_callback();
		remove_mission_callbacks();
		end_mission();
	}

	// called to remove mission callbacks
	public override void remove_mission_callbacks()
	{
		// Null until the mission has started, so removing callbacks earlier does nothing.
		if (m_shop_screen_ref)
		{
			m_shop_screen_ref.unregister_shop_item_purchased_delegate(shop_item_purchased);
			m_shop_screen_ref.stop_pulse_buy_buttons_of_type(m_shop_item_bought);
		}
	}

	// is this mission locked 
	public override bool is_mission_locked()
	{
		// there is no locking of this mission (handeled by prereqs) 
		return false;
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		// The shop is unhooked before the base hides the indicator.
		remove_mission_callbacks();
		base.skip_mission();
	}

	// GAME CALLBACKS ------------------------------------------------------------------

	// called when a shop item is bought (or found to have a specific condition)
	private void shop_item_purchased(ShopItem shop_item)
	{
		if (m_shop_item_bought == shop_item.get_unlock_type())
		{
			resolve_mission();
		}
	}
}
