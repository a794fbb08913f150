/*
 * Runs the in-game shop. It collects ShopItem components from the tab containers for the current
 * scene and restores each item's bought state from per-type unlock records. It then sends a
 * purchase either to the IAP manager for real-money offers or through a coin-spend confirmation
 * flow. ShopScreenUI is loaded on demand as the visible screen and calls back into this singleton
 * to confirm, cancel and dismiss. An IAP request sets a busy flag and a wait spinner that only the
 * IAPManager success or failure events clear. Unlock state lives in m_saved_unlocks; each
 * confirmed coin purchase writes it to SaveSystem, and load_instance_data reads it back.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DictionaryShopTabString : UnitySerializableDictionary<ShopScreen.ShopTab, string> { }

public class ShopScreen : MonoBehaviourSingleton<ShopScreen>
{
	/// <summary>
	/// Only its Length is read, as the bound of the unlock-type range test in
	/// confirm_purchase_item; the place strings used there are written out separately.
	/// </summary>
	private static string[] s_item_types = new string[] { "PuzzleFrame", "Claw", "Joystick", "MachineFrame" };
	private const float TIME_BETWEEN_IAP_REQUESTS = 3.000000f;
	private const string DISMISSED_FUNCTION_NAME = "shop_dismissed";
	
	[SerializeField]
	private ResourceID m_shop_screen_resource_id = null;
	[SerializeField]
	private GameObject m_confirm_purchase_item_screen = null;
	[SerializeField]
	private Transform m_confirm_purchase_icon_location = null;
	[SerializeField]
	private TextMesh m_item_description_text_mesh = null;
	[SerializeField]
	private float m_display_success_time = 2.000000f;
	[SerializeField]
	private GameObject m_purchase_successful_screen = null;
	[SerializeField]
	private Transform m_purchase_successful_icon_location = null;
	[SerializeField]
	private TextMesh m_purchase_successful_text_mesh = null;
	[SerializeField]
	private GameObject m_cannot_afford_item_screen = null;
	[SerializeField]
	private Transform m_cannot_afford_icon_location = null;
	[SerializeField]
	private TextMesh m_cannot_afford_textmesh = null;
	[SerializeField]
	private string[] m_cannot_afford_messages = null;
	[SerializeField]
	private TextMesh m_cannot_afford_titlemesh = null;
	[SerializeField]
	private string[] m_cannot_afford_titles = null;
	[SerializeField]
	private TextMesh[] m_store_level_count = null;
	[SerializeField]
	private TextMesh[] m_store_coin_count = null;
	[SerializeField]
	private TextMesh[] m_store_grab_count = null;
	[SerializeField]
	private Camera m_gui_camera = null;
	
	[SerializeField]
	private string m_confirm_purchase_prefix = "Are you sure you want\nto spend coins on ";
	[SerializeField]
	private string m_purchase_successful_prefix = "You have successfully\npurchased";
	
	[SerializeField]
	private DictionaryShopTabItems m_shop_tab_items_arcade = new DictionaryShopTabItems();
	[SerializeField]
	private DictionaryShopTabItems m_shop_tab_items_space = new DictionaryShopTabItems();
	
	public delegate void ShopItemPurchasedDelegate(ShopItem shop_item);
	private ShopItemPurchasedDelegate m_shop_item_purchased_delegates = null;

	/// <summary>
	/// Holds one uint128 per ShopItem.UnlockType, indexed by the enum's integer value. Each entry
	/// holds four 32-bit words (value_array) of per-item flags, addressed by product item index
	/// through get_index and set_index.
	/// </summary>
	private uint128[] m_saved_unlocks = new uint128[7];
	
	/// <summary>
	/// Set only when an IAP request is sent, and cleared only by the IAP success or failure
	/// listeners. While it is true, purchase ignores every request, coin items included.
	/// </summary>
	bool m_processing_shop_request = false;
	/// <summary>
	/// The item a purchase is in progress for. It is set before a confirmation popup or an IAP
	/// request, and it is read by confirm_purchase_item and the IAP success listener.
	/// </summary>
	private ShopItem m_currently_selected_item = null;
	private GameObject m_currently_selected_icon = null;
	private GameUIManager m_game_ui_manager = null;
	private ShopScreenUI m_shop_screen_ui = null;
	
	//
	// ShopItems are dynamically tracked in a list and their unlock methods are called each time this screen is initialized.
	// Because of this, there are no persistent instances of ShopItems.
	// Some items need dynamic events - mission objectives, discounts, etc - which are tracked on a STATIC basis
	// (one time when the game starts) instead of once per shop view initialization.
	// Therefore the shop items have dynamic and on-init behaviors.
	//
	
	private Dictionary<ShopItem.UnlockType, System.Action<int> > m_on_buy_shop_item_event = new Dictionary<ShopItem.UnlockType, System.Action<int> >();
	/// <summary>
	/// Filled by init from the tab containers; init appends to this list rather than replacing it.
	/// </summary>
	private List<ShopItem> m_shop_items = new List<ShopItem>();
	
	public enum ShopTab
	{
		IAP,
		Claws,
		Joysticks,
		Machines,
		Frames,
	}
	
	public enum cannot_afford_text
	{
		Money_Locked,
		Level_Locked,
		Trade_Locked,
	}
	
	/// <summary>
	/// Unlock type of the current mission objective, or UNLOCK_NONE. ShopScreenUI compares it with
	/// the tab's unlock type to decide whether buy buttons pulse.
	/// </summary>
	private ShopItem.UnlockType m_mission_objective_category = ShopItem.UnlockType.UNLOCK_NONE;
	
	/// Properties
	public bool IsActive
    {
        get
        {
            // False until show_shop_screen has loaded the UI at least once; after that it follows
            // the UI object's activeInHierarchy.
            if (m_shop_screen_ui == null)
            {
                return false;
            }

            return m_shop_screen_ui.IsActive;
        }
    }

    public ShopItem.UnlockType MissionObjectiveCategory
    {
		get
        {
            return m_mission_objective_category;
        }
    }
	
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Takes items from the arcade tabs when the static scene number is 0 and from the space tabs
	/// otherwise, then sets each one up for the player's level (0 with no player). Items read
	/// m_saved_unlocks here, so saved state must already be loaded by load_instance_data for them
	/// to show it. It then subscribes to the IAP results, which uninit removes, and registers the
	/// open-shop callback.
	/// </summary>
	public void init(GameUIManager gui_manager, LevelManager level_manager, Player player)
	{
		var tab_items = (GameBase.get_scene_number_static() == 0 ? m_shop_tab_items_arcade : m_shop_tab_items_space);
		
		foreach(var tab in tab_items)
		{
			m_shop_items.AddRange(tab.Value.GetComponentsInChildren<ShopItem>());
		}
		
		int current_level = (player != null ? player.CurrentLevel : 0);
		
		foreach(var item in m_shop_items)
		{
			setup_shop_item(item, gui_manager, level_manager, current_level);
		}
		
		IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
		IAPManager.on_purchase_failed_event += on_purchase_failed_listener;
		
		CallbackRegistry.register_callback("ShopScreen.open_shop", open_shop_pressed);
	}

	/// <summary>
	/// Chooses the item's initial bought state. Repeatable items start false. Once-only coin items
	/// read their flag from m_saved_unlocks at [unlock type][product item index]. Once-only IAP
	/// items ask the game about the second machine or the UI manager about removed ads. Every path
	/// ends with shop_open_set_up for the current level. Example: a claw item with product index 3
	/// is initialised with m_saved_unlocks[(int)UNLOCK_CLAW].get_index(3).
	/// </summary>
	void setup_shop_item(ShopItem shop_item, GameUIManager gui_manager, LevelManager level_manager, int current_level)
	{
		if (!shop_item.does_unlock_once())
		{
			shop_item.init(false, level_manager);
			shop_item.shop_open_set_up(current_level);
			return;
		}
		
		// If the shop item is not an IAP, it must be mapped to a type in the "saved unlocks"
		if (!shop_item.is_iap())
		{
			int index = (int)shop_item.get_unlock_type();
			
			if (!MathHelper.within(index, 0, m_saved_unlocks.Length))
			{
				Debug.LogError("ShopScreen: index out of bounds on unlock type, item: " + shop_item);
			}
			
			shop_item.init(m_saved_unlocks[index].get_index(shop_item.get_product_item_index()), level_manager);
	
			shop_item.shop_open_set_up(current_level);
			return;
		}
		
		// Stays false for an IAP of any other purchase type, after the error is logged.
		bool state = false;
		if (shop_item.get_purchase_type() == ShopItem.PurchaseType.SecondMachine)
		{
			GameClawz game_clawz = (GameClawz)GameBase.get_instance();
			state = game_clawz.is_second_machine_unlocked();
		}
		else if (shop_item.get_purchase_type() == ShopItem.PurchaseType.RemoveAds)
		{
			state = gui_manager.are_ads_permanently_removed();
		}
		else
		{
			// An IAP is expected to be one of the two types above. If not, the item is malformed.
			
			Debug.LogError("StoreKitItem (" + shop_item + ") should never have \"unlock_once\" set.");
		}
		
		shop_item.init(state, level_manager);
		shop_item.shop_open_set_up(current_level);
	}
	
	/// <summary>
	/// Nothing happens if the resource ID has no loader. The UI's init must run before
	/// set_current_tab, because the tab change writes to the named values that init creates.
	/// </summary>
	public void show_shop_screen(ShopTab initial_tab = ShopTab.IAP)
	{
        ResourceLoader loader = ResourceLoader.get_loader_from_id(m_shop_screen_resource_id);
		if (loader == null)
        {
			return;
		}

        m_shop_screen_ui = loader.load(true).GetComponent<ShopScreenUI>();
        m_shop_screen_ui.init();
        m_shop_screen_ui.set_current_tab(initial_tab);
    }

	/// <summary>
	/// Callback target for the open-shop button. The integer the callback passes is cast to a
	/// ShopTab, with IAP as the fallback.
	/// </summary>
	void open_shop_pressed(int tab, GameObject game_object)
	{
		var initial_tab = ShopTab.IAP;
		
		try { initial_tab = (ShopTab)tab; } catch (System.Exception e) {}
		
		show_shop_screen(initial_tab);
	}
	
	public void uninit()
	{
		IAPManager.on_purchase_successful_event -= on_purchase_successful_listener;
		IAPManager.on_purchase_failed_event -= on_purchase_failed_listener;
	}

	// Call to purchase an IAP or spend coins on a 
	public void purchase(ShopItem item)
	{
		if (item == null)
		{
			return;
		}

		if (m_processing_shop_request)
		{
			return;
		}

		if (item.is_iap())
		{
			try_to_purchase_iap(item);
		}
		else
		{
			try_to_purchase_item(item);
		}
	}
	
    #region IAP_Methods

    /// <summary>
    /// With no network it shows the no-connection message, and it returns silently when the store
    /// is not ready or has no offer with the item's offer name. Only after an offer is found does
    /// it mark the request busy, remember the item and show the spinner, all of which the IAP
    /// result listeners undo.
    /// </summary>
    private void try_to_purchase_iap(ShopItem item)
	{
		if (!NetworkStateManager.is_connected())
		{
			var game_ui_manager = GameUIManager.get_instance();
			if (game_ui_manager)
			{
				game_ui_manager.display_no_internet_connection_message();
			}
			
			return;
		}
		
		if (!IAPManager.Instance.ReadyForPurchases) // make sure the shop is initialized
		{
			return;
		}
		
		IAPOffer offer = IAPManager.Instance.get_offer_by_name(item.get_product_offer_name());
		
		if (offer == null)
		{
			return;
		}

        m_processing_shop_request = true;
        m_currently_selected_item = item;

        MonoBehaviourSingleton<WaitSpinner>.Instance.activate();
		
		var central_metrics_handler = Singleton<CentralMetricsHandler>.Instance;
		central_metrics_handler.refresh_global_game_data();
		
		offer.purchase();
	}

    #endregion
    /// <summary>
    /// Applies an item through its manager by product item index: claw, joystick, puzzle frame or
    /// machine frame. Any other purchase type, or a manager that is not present, leaves things
    /// unchanged.
    /// </summary>
    public void equip(ShopItem item)
	{
		if (item == null)
		{
			return;
		}
		
		switch (item.get_purchase_type())
		{
			case ShopItem.PurchaseType.Claw :
				PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
				if (prize_claw_manager)
				{
					prize_claw_manager.switch_claw(item.get_product_item_index());
				}
				break;
				
			case ShopItem.PurchaseType.Joystick :
				JoystickManager joystick_manager = JoystickManager.get_instance();
				if (joystick_manager)
				{
					joystick_manager.toggle_joystick(item.get_product_item_index());
				}
				break;

			case ShopItem.PurchaseType.Frame :
				PuzzleFrameManager puzzle_frames_manager = PuzzleFrameManager.get_instance();
    			if (puzzle_frames_manager)
				{
					puzzle_frames_manager.set_frame(item.get_product_item_index());
				}
				break;

			case ShopItem.PurchaseType.Machine :
				MachineFrameManager machines_manager = MachineFrameManager.get_instance();
				if (machines_manager)
				{
					machines_manager.toggle_machine_frame(item.get_product_item_index());
				}
				break;
		}
	}
	
	public void register_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate)
	{
		m_shop_item_purchased_delegates += shop_item_purchased_delegate;
	}
	
	public void unregister_shop_item_purchased_delegate(ShopItemPurchasedDelegate shop_item_purchased_delegate)
	{
		m_shop_item_purchased_delegates -= shop_item_purchased_delegate;
	}
	
	/// <summary>
	/// Adds the action to the multicast delegate stored for the unlock type, creating the entry on
	/// first use. The combined delegate is written back because += on a delegate builds a new
	/// instance.
	/// </summary>
	public void register_on_buy_shop_item_event(System.Action<int> buy_shop_item_action, ShopItem.UnlockType shop_item_type)
	{
		System.Action<int> action_list;
		
		if (m_on_buy_shop_item_event.TryGetValue(shop_item_type, out action_list))
		{
			action_list += buy_shop_item_action;
			m_on_buy_shop_item_event[shop_item_type] = action_list;
		}
		else
		{
			action_list += buy_shop_item_action;
			m_on_buy_shop_item_event.Add(shop_item_type, action_list);
		}
	}
	
	/// <summary>
	/// Removing the last action leaves a null delegate stored under the key; confirm_purchase_item
	/// checks for null before invoking.
	/// </summary>
	public void unregister_on_buy_shop_item_event(System.Action<int> buy_shop_item_action, ShopItem.UnlockType shop_item_type)
	{
		System.Action<int> action_list;
		
		if (m_on_buy_shop_item_event.TryGetValue(shop_item_type, out action_list))
		{
			action_list -= buy_shop_item_action;
			m_on_buy_shop_item_event[shop_item_type] = action_list;
		}
	}
	
	void activate_shop_item_purchased_delegate(ShopItem shop_item)
	{
		if (m_shop_item_purchased_delegates != null)
		{
			m_shop_item_purchased_delegates(shop_item);
		}
	}

	// Close the shop
	public void dismiss_shop_screen()
	{
		if (m_cannot_afford_item_screen && m_cannot_afford_item_screen.activeInHierarchy)
		{
			deactivate_cannot_afford_screen();
		}
		
		if (m_confirm_purchase_item_screen && m_confirm_purchase_item_screen.activeInHierarchy)
		{
			cancel_purchase_item();
		}
		
        ResourceLoader loader = ResourceLoader.get_loader_from_id(m_shop_screen_resource_id);
        if (loader != null)
        {
		    if (m_shop_screen_ui)
		    {
			    m_shop_screen_ui.dismiss_screen();
		    }

		    loader.unload();
        }
	}

	/// <summary>
	/// Checks run in a fixed order, and the first failing test picks the message: level lock, then
	/// trade-in lock, then coins. Example: an item that is both level-locked and too costly shows
	/// the Level popup. With no Player instance the Coins popup is shown.
	/// </summary>
	void try_to_purchase_item(ShopItem shop_item)
	{
		if (shop_item.is_item_level_locked())
		{
			activate_cannot_afford_screen(ShopScreenUI.CannotPurchaseType.Level);
			return;
		}
		
		if (shop_item.is_item_trade_locked())
		{
			activate_cannot_afford_screen(ShopScreenUI.CannotPurchaseType.TradeIn);
			return;
		}
		
		Player player = Player.get_instance();
		
		if (player && shop_item.get_currency_cost() <= player.CurrentCurrency)
		{
			display_confirm_purchase_item(shop_item);
		}
		else
		{
			activate_cannot_afford_screen(ShopScreenUI.CannotPurchaseType.Coins);
		}
	}

	void display_confirm_purchase_item(ShopItem shop_item)
	{
		m_currently_selected_item = shop_item;
        if (m_shop_screen_ui != null)
        {
            m_shop_screen_ui.display_confirmation_popup(shop_item);
        }
	}

	// Triggered by clicking a confirmation button
	public void confirm_purchase_item()
	{
		Player player = Player.get_instance();
		SoundManager sound_manager = SoundManager.get_instance();
		if (player && player.can_spend_bonus_currency_amount(m_currently_selected_item.get_currency_cost()))
		{
			activate_shop_item_purchased_delegate(m_currently_selected_item);
			
			if (sound_manager)
			{
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PURCHASE_SOUND);
			}
			
			// Stays empty for repeatable items and for unlock types outside the switch below; it
			// is passed to actually_spend_amount as the place of the spend.
			string place = string.Empty;
			
			if (!m_currently_selected_item.does_unlock_once())
			{
				m_currently_selected_item.invoke_method();
            }
			else
			{
				m_currently_selected_item.set_item_purchased(true);
				// Equipping right after marking the item bought makes a new once-only item active
				// at once. The next step records it in m_saved_unlocks, which
				// display_purchase_successful later writes to SaveSystem.
				equip(m_currently_selected_item);
				
				// save the item unlocked and equipped
				m_saved_unlocks[(int)m_currently_selected_item.get_unlock_type()].set_index(m_currently_selected_item.get_product_item_index(), true);
				
				// Limit use of "s_item_types" to types of unlocks.
				if (MathHelper.within((int)m_currently_selected_item.get_unlock_type(), 0, s_item_types.Length))
				{
					// Only joystick and claw purchases pick an on-buy table. Machine frames and
					// backgrounds get a place name but fire no registered action. A registered
					// action is invoked with 1.
					ShopItem.UnlockType buy_table_type = ShopItem.UnlockType.UNLOCK_NONE;
					
					switch (m_currently_selected_item.get_unlock_type())
					{
						case ShopItem.UnlockType.UNLOCK_JOYSTICK:
							place = "Joystick";
							buy_table_type = ShopItem.UnlockType.UNLOCK_JOYSTICK;
							break;
							
						case ShopItem.UnlockType.UNLOCK_CLAW:
							place = "Claw";
							buy_table_type = ShopItem.UnlockType.UNLOCK_CLAW;
							break;
							
						case ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES:
							place = "MachineFrame";
							break;
							
						case ShopItem.UnlockType.UNLOCK_BACKGROUND:
							place = "PuzzleFrame";
							break;
					}
					
					System.Action<int> shop_event;
					if (buy_table_type != ShopItem.UnlockType.UNLOCK_NONE && m_on_buy_shop_item_event.TryGetValue(buy_table_type, out shop_event) && shop_event != null)
					{
						shop_event(1);
					}
				}
			}
			
			// The cost is spent only after listeners and unlocks have run; the place and the
			// product name go along with the spend.
			player.actually_spend_amount(m_currently_selected_item.get_currency_cost(), place, m_currently_selected_item.get_product_name());
			
            StartCoroutine(display_purchase_successful());
        }
	}
	
	// Triggered by clicking a cancel button
	public void cancel_purchase_item()
	{
        if (m_confirm_purchase_item_screen && m_confirm_purchase_item_screen.activeInHierarchy)
		{
			m_confirm_purchase_item_screen.SetActive(false);
		
			SoundManager sound_manager = SoundManager.get_instance();
			if (sound_manager)
			{
				sound_manager.play_sound(SoundItem.SoundEnum.SOUND_CANCEL);
			}
		}
		
		if (m_currently_selected_icon)
		{
			Destroy(m_currently_selected_icon);
			m_currently_selected_icon = null;
		}
	}

	public void activate_cannot_afford_screen(ShopScreenUI.CannotPurchaseType cannot_purchase_type)
	{
        if (m_shop_screen_ui != null)
        {
            m_shop_screen_ui.display_cannot_purchase_popup(cannot_purchase_type);
        }
    }

	public void deactivate_cannot_afford_screen()
	{
        if (m_shop_screen_ui != null)
        {
            m_shop_screen_ui.dismiss_cannot_purchase_popup();
        }
    }

	/// <summary>
	/// Saves unlock data for the current scene before anything else, so the purchase is stored
	/// before the wait begins. It then shows the success popup for m_display_success_time seconds
	/// (2 by default) and dismisses it.
	/// </summary>
	private System.Collections.IEnumerator display_purchase_successful()
	{
		GameBase game = GameBase.get_instance();
		if (game)
		{
			save_instance_data(game.get_scene_number());
        }

        if (m_shop_screen_ui != null)
        {
            m_shop_screen_ui.display_purchase_successful(m_currently_selected_item);
        }

        yield return new WaitForSeconds(m_display_success_time);

        if (m_shop_screen_ui != null)
        {
            m_shop_screen_ui.dismiss_purchase_successful();
        }
        
    }

    /// <summary>
    /// Acts on the serialized success screen object directly, not through ShopScreenUI.
    /// </summary>
    public void deactivate_purchase_successful()
	{
        if (m_purchase_successful_screen.activeInHierarchy)
        {
            m_purchase_successful_screen.SetActive(false);
        }

        if (m_currently_selected_icon)
        {
            Destroy(m_currently_selected_icon);
            m_currently_selected_icon = null;
        }
    }

	/// <summary>
	/// Grants what the offer carries. Coins are checked before grabs, so an offer listing both
	/// grants only coins; likewise a Machine entitlement is checked before NoAds and excludes it. A
	/// Space machine entitlement activates the second machine. The selected item is marked bought
	/// only when its purchase type matches the entitlement. The spinner and busy flag are cleared
	/// last.
	/// </summary>
	private void on_purchase_successful_listener(IAPOffer offer)
	{
		Dictionary<string, int> consumables = offer.consumable_info;
		
		int consumable_amount = 0;
		
		var player = Player.get_instance();
		
		if (consumables.TryGetValue("Coins", out consumable_amount))
		{
			if (player)
			{
				player.change_current_bonus_currency(consumable_amount, false, false, "IAP", string.Empty);
			}
		}
		else if (consumables.TryGetValue("Grabs", out consumable_amount) && player)
		{
			player.increment_current_consumable(consumable_amount, false, "IAP");
		}
		
		if (offer.has_entitlements())
		{
			Dictionary<string, List<string>> entitlements = offer.entitlement_info;
			List<string> entitlement;
			
			if (entitlements.TryGetValue("Machine", out entitlement))
			{
				if (entitlement.Contains("Space"))
				{
					GameClawz game_clawz = (GameClawz)GameBase.get_instance();
					if (game_clawz)
					{
						game_clawz.activate_second_machine();
					}
					
					if (m_currently_selected_item.get_purchase_type() == ShopItem.PurchaseType.SecondMachine)
					{
						m_currently_selected_item.set_item_purchased(true);
					}
				}
			}
			else if (entitlements.ContainsKey("NoAds"))
			{
				GameUIManager game_ui_manager = GameUIManager.get_instance();
				if (game_ui_manager)
				{
					game_ui_manager.set_ads_disabled();
				}
				
				if (m_currently_selected_item.get_purchase_type() == ShopItem.PurchaseType.RemoveAds)
				{
					m_currently_selected_item.set_item_purchased(true);
				}
			}
		}
		
        MonoBehaviourSingleton<WaitSpinner>.Instance.deactivate();

        reset_processing_shop_request();
    }

	/// <summary>
	/// Logs the error, then clears the spinner and the busy flag so another purchase can start.
	/// </summary>
	private void on_purchase_failed_listener(string error)
	{
        Debug.LogWarning("called purchase failed with: " + error);

        MonoBehaviourSingleton<WaitSpinner>.Instance.deactivate();

        reset_processing_shop_request();
    }
	
	void reset_processing_shop_request()
	{
		m_processing_shop_request = false;
	}

	/// <summary>
	/// Writes four 32-bit words per unlock type, from UNLOCK_BACKGROUND up to but not including
	/// UNLOCK_SIZE, under keys built from the scene and the enum name. Example: scene 1,
	/// UNLOCK_CLAW, word 2 gives the key "Store1::UNLOCK_CLAW::2". Each uint is stored through an
	/// int cast.
	/// </summary>
	public void save_instance_data(int scene)
	{
		for (var type = ShopItem.UnlockType.UNLOCK_BACKGROUND; type < ShopItem.UnlockType.UNLOCK_SIZE; ++type)
		{
			for (int i = 0;i < 4; ++i)
			{
				// m_saved_unlocks.Length is 7
				// uint value array is 4
				SaveSystem.set_int("Store" + scene + "::" + type + "::" + i, (int)m_saved_unlocks[(int)type].value_array[i]);
			}
		}
	}

	// Read the bought and equip status of all items
	public void load_instance_data(int scene, bool ads_disabled)
	{
		// Every entry is reset first, so types outside the loaded range stay cleared. Missing keys
		// read as 0, meaning nothing bought. Keys match save_instance_data for the same scene.
		for (int i = 0; i < m_saved_unlocks.Length; ++i)
		{
			m_saved_unlocks[i] = new uint128();
		}

		for (var type = ShopItem.UnlockType.UNLOCK_BACKGROUND; type < ShopItem.UnlockType.UNLOCK_SIZE; ++type)
		{
			for (int i = 0;i < 4; ++i)
			{
				m_saved_unlocks[(int)type].value_array[i] = (uint)SaveSystem.get_int("Store" + scene + "::" + type + "::" + i, 0);
			}
		}
	}

    // Accessors
    public List<ShopItem> get_shop_items()
	{
        return m_shop_items;
    }

	/// <summary>
	/// Picks the arcade or space containers by scene, as init does, and returns the ShopItems under
	/// that tab's object. It returns null when the lookup or the component search throws.
	/// </summary>
	public ShopItem[] get_shop_items(ShopTab tab)
	{
		try
		{
			var tab_items = (GameBase.get_scene_number_static() == 0 ? m_shop_tab_items_arcade : m_shop_tab_items_space);
			var parent = tab_items[tab];
			return parent.GetComponentsInChildren<ShopItem>();
		}
		catch (System.Exception e)
		{
			return null;
		}
	}

	/// <summary>
	/// Records the mission objective type for ShopScreenUI to compare against, and is ignored
	/// before init has found any items. The stop variant below clears it to UNLOCK_NONE whatever
	/// type is passed.
	/// </summary>
	public void pulse_buy_buttons_of_type(ShopItem.UnlockType unlock_type)
	{
		if (m_shop_items.is_null_or_empty())
		{
			return;
		}

		m_mission_objective_category = unlock_type;
	}	

	public void stop_pulse_buy_buttons_of_type(ShopItem.UnlockType unlock_type)
	{
		if (m_shop_items.is_null_or_empty())
		{
			return;
		}

		m_mission_objective_category = ShopItem.UnlockType.UNLOCK_NONE;
	}
}
