using UnityEngine;
using System;

// One item in the shop
public class ShopItem : MonoBehaviour, ISortable{

	public enum PurchaseType{
		None,
		Coins,
		Grabs,
		RemoveAds,
		SecondMachine,
		Claw,
		Joystick,
		Machine,
		Frame
	}
	
    /// <summary>
    /// UNLOCK_NONE is -1 so real types number from 0, which makes UNLOCK_SIZE the count of real
    /// types (7).
    /// </summary>
    public enum UnlockType
    {
        UNLOCK_NONE = -1,
        UNLOCK_BACKGROUND,
        UNLOCK_CLAW,
        UNLOCK_JOYSTICK,
        UNLOCK_MACHINE_FRAMES,
        UNLOCK_SECOND_MACHINE,
        UNLOCK_GRABS,
        UNLOCK_ENERGY,
        UNLOCK_SIZE
    };
    
    // WARNING: DEPRECATED! USE PURCHASETYPE!
    public enum IAP_purchase_type{
        IAP_NONE,
        IAP_COINS,
        IAP_GRABS,
        IAP_REMOVE_ADS,
        IAP_SECOND_MACHINE
    }

    [SerializeField]
    private int m_level_item_unlocks; // level required for this item to be seen in the shop
	[SerializeField]
	private int m_item_priority; // used for sorting in the shop
	[SerializeField]
	private string m_product_name = "default item name"; // the name of the shop item. For display.
	[SerializeField]
	private string m_product_offer_name; // If not null or empty, the shop item is considered an IAP and a marketplace item must be attached
	[SerializeField]
	private bool m_product_offer_show_savings;
	[SerializeField]
	private ShopItem.PurchaseType m_purchase_type;
    [SerializeField]
    private string[] m_item_description = new string[]{"Description of the item", "each line is represented by", "a new element in the array"}; // Describes the item in the shop
    [SerializeField]
    private string m_unlocked_description = string.Empty; // Text to be placed in the unlock message arrow boxes 
    [SerializeField]
    private int m_item_index = -1; // The index of the index (claw, machine frame, etc) VS the index of the item in the shop
    [SerializeField]
    private UnlockType m_unlock_type = UnlockType.UNLOCK_NONE;
    [SerializeField]
    private bool m_unlocks_once; // boolean indicating whether or not the shop item should be toggled on and off 
    [SerializeField]
    private int m_number_of_consumables_gained;
    [SerializeField]
    private string m_method_to_invoke;
    [SerializeField]
    private float m_currency_cost;
    [SerializeField]
    private MonoBehaviour m_script_with_method_to_invoke;
    [SerializeField]
    private int m_required_collection_set_index = 0; // Index into a CollectionSetManager
    [SerializeField]
    private int m_trade_in_level_item_unlocks;
    [SerializeField]
    private bool m_has_shared_time_limit;
    [SerializeField]
    private bool m_should_shrink_on_tap;
    [SerializeField]
    private GameObject m_buy_button_object;
    [SerializeField]
    private string m_main_sprite_icon_name;
	private bool m_purchased;
    private bool m_trade_in_level_locked = true;
    private CollectionSet m_required_collection_set;
    private const string PRIZELINE_LOCKED_TEXT = "Prizeline"; // DEPRECATED
    private const float LOCKED_ICON_FADE_HALF_PULSE_DURATION = 2.5f;
    /// <summary>
    /// Must stay equal to 1 / LOCKED_ICON_FADE_HALF_PULSE_DURATION (1 / 2.5 = 0.4); change both
    /// together.
    /// </summary>
    private const float LOCKED_ICON_FADE_HALF_PULSE_DURATION_INVERSE = .4f; // invervse for faster calculations
    private const float BUTTON_SHRINK_FACTOR = 0.9f;
    // used to alert listeners, namely the shop menu, when a view update must occur
    public static event Action on_item_trade_in_unlocked_event;
    
    public string DisplayName { 
        get { 
            return m_product_name; 
        } 
    }
    
    /// <summary>
    /// The ID is the product name, so two items with the same name share one ID.
    /// </summary>
    public string UniqueID {
        get {
            return m_product_name;
        }
    }
    
    public int SortWeight {
        get {
            return m_item_priority;
        }
    }

    /// <summary>
    /// Marks the item purchased, hooks up the store check for one-time IAPs, and subscribes to
    /// trade-in level changes on its collection set.
    /// </summary>
    public void init(bool unlocked, LevelManager level_manager) {

        // if the item unlocks once, we need to tell the level manager about it
        if (m_unlocks_once && level_manager) {
            level_manager.register_level_item_unlocks(m_level_item_unlocks, m_unlock_type);
        }

        // Unlock gameplay item
        if (!is_iap() && get_product_item_index()==-1){
			unlocked = true;
		}
		
        set_item_purchased(unlocked); // item has been unlocked

        if(is_iap()){ // IAP
            // If the store is already ready, no entitlement check runs here, because
            // product_list_received is only reached through this event.
            if(m_unlocks_once && !IAPManager.Instance.ReadyForPurchases) {
                IAPManager.on_initialized_event += product_list_received;
            }
        }

        // Get and hook up to relevant Collection Set
        CollectionSetManager collection_manager = CollectionSetManager.get_instance();
        if(collection_manager != null)
            m_required_collection_set = collection_manager.find_collection_set(m_required_collection_set_index);
        
        // Without a collection set, m_trade_in_level_locked keeps its initial true.
        if(m_required_collection_set)
            m_required_collection_set.register_trade_in_level_changed_handler(check_for_unlock_on_trade_in);
	}
    
    /// <summary>
    /// The level passed in is the one before the trade-in completes. For example, an item needing
    /// level 3 unlocks when 2 arrives, since 2 + 1 == 3.
    /// </summary>
    private void check_for_unlock_on_trade_in(int current_trade_level) {
        
        // I doubt that unlocking objects based on Collection set trade in levels
        // will be used with the machine frame or background unlock types, but
        // we should try and keep this method as unlock agnostic as possible
        if(m_unlock_type == UnlockType.UNLOCK_NONE)
            return;
        
        // trade in levels increase by one whenever a trade in occurs, so
        // checking the current level plus one will tell us whether this item
        // will be unlocked
        if(current_trade_level + 1 != m_trade_in_level_item_unlocks)
            return;

        // Nothing in this method sets the lock back to true.
        m_trade_in_level_locked = false;
        
        
        // display a non-gameplay affecting message to the user that a new item has been unlocked
        // we need to do this somewhere universal, because there could be other things that require
        // certain trades to be docked, and could be displayed
        if(m_unlock_type == UnlockType.UNLOCK_BACKGROUND) {
            MessageManager.display_message_static ( MessageManager.MessageTypes.NEW_PUZZLE_FRAME );
            
        } else if(m_unlock_type == UnlockType.UNLOCK_JOYSTICK) {
            MessageManager.display_message_static ( MessageManager.MessageTypes.NEW_JOYSTICK );
            
        } else if(m_unlock_type == UnlockType.UNLOCK_MACHINE_FRAMES) {
            MessageManager.display_message_static ( MessageManager.MessageTypes.NEW_MACHINE );
            
        } else {
            Debug.Log("Shop item has no unlock type.");
        }
        
        // The event is null when nothing is subscribed.
        if(on_item_trade_in_unlocked_event != null)
            on_item_trade_in_unlocked_event();
    }

	public void set_item_purchased(bool purchased) {
		m_purchased = purchased;
	}
	
    /// <summary>
    /// The threshold level itself counts as unlocked: an item at level 5 is available to a level 5
    /// player.
    /// </summary>
    public bool is_item_level_locked() {
        return (Player.get_instance().CurrentLevel < m_level_item_unlocks);
    }
    
    public bool is_item_trade_locked() {
        return m_trade_in_level_locked;
    }
    
    public bool has_collection_set_attached() {
        return m_required_collection_set != null;
    }

    /// <summary>
    /// This applies the same +1 offset as the trade-in handler, but uses &lt;, so any level at or
    /// past the threshold unlocks. With a threshold of 3 and a current level of 2, 3 &lt; 3 is
    /// false, so the item is unlocked.
    /// </summary>
    public void shop_open_set_up(int player_level) {
        
        if(m_required_collection_set)
            m_trade_in_level_locked = m_required_collection_set.current_trade_in_level() + 1 < m_trade_in_level_item_unlocks;
    }

    public int get_level_item_unlocks() {
        return m_level_item_unlocks;
    }

    public void set_level_item_unlocks(int new_level) {
        m_level_item_unlocks = new_level;
    }

	public string get_product_offer_name(){
		return m_product_offer_name;
	}
	
	public bool get_m_product_offer_show_savings(){
		return m_product_offer_show_savings;
	}

    // Return index of product if its a gameplay item, -1 otherwise
	public int get_product_item_index(){
		return m_item_index;
	}

	public bool is_item_purchased(){
		return m_purchased;
	}
    
    public int get_number_of_consumables_gained() {
        return m_number_of_consumables_gained;
    }

	/// <summary>
	/// Any non-empty offer name makes this an IAP, including one made only of spaces.
	/// </summary>
	public bool is_iap(){ // If you need to redo this to accomodate more types of purchases, the easiest solution is to take this out and replace with a set/get
        return !string.IsNullOrEmpty(m_product_offer_name);
	}

    /// <summary>
    /// The cast truncates toward zero, so a stored 2.9 returns 2.
    /// </summary>
    public int get_currency_cost() {
        return (int)m_currency_cost;
    }

    public void set_currency_cost(int new_cost) {
        m_currency_cost = new_cost;
    }

	public string get_product_name() {
		return m_product_name;
	}
	
    public string get_main_sprite_icon_name() {
		return m_main_sprite_icon_name;
	}

	public ShopItem.PurchaseType get_purchase_type(){
		return m_purchase_type;
	}
	
	public bool has_shared_time_limit(){
		return m_has_shared_time_limit;
	}

	public bool does_unlock_once(){
		return m_unlocks_once;
	}

	public UnlockType get_unlock_type() {
		return m_unlock_type;
	}

    public string[] get_description() {
        return m_item_description;
    }

    /// <summary>
    /// This joins the lines with "\n", so {"a", "b"} becomes "a\nb". An empty array gives null, not
    /// an empty string.
    /// </summary>
    public string get_description_consolidated() {
    
        if (m_item_description.Length > 0) {
            string consolidated_description = m_item_description[0];

            for (int i = 1; i < m_item_description.Length; i++) {
                consolidated_description += "\n" + m_item_description[i];
            }

            return consolidated_description;
        }
        
        return null;
    }

    public string get_unlocked_description() {
        return m_unlocked_description;
    }

    /// <summary>
    /// The target is called by name through Unity's Invoke, so a mismatched name only shows up at
    /// runtime.
    /// </summary>
    public void invoke_method() {
        if (m_script_with_method_to_invoke != null && m_method_to_invoke != string.Empty)
            m_script_with_method_to_invoke.Invoke(m_method_to_invoke, 0);
    }
    
    // Detect when the item is unlocked to hide it from view
    public void OnEnable() {
        // A purchased item hides itself each time it is enabled. set_item_purchased alone does not
        // hide an object that is already active.
        if(m_purchased) { // then deactivate it after we enable
            gameObject.SetActive(false);
        }
    }

    // used by other classes to mess witht this item's buy button
    public GameObject get_buy_button_object() {
        return m_buy_button_object;
    }

    private void OnDestroy() {
        // This unsubscribes from the static event so it stops calling this component after it is
        // destroyed. Removing a handler that was never added has no effect.
        IAPManager.on_initialized_event -= product_list_received;
    }

    private void product_list_received() {
        // The handler unsubscribes first so it runs at most once.
        IAPManager.on_initialized_event -= product_list_received;
        IAPOffer offer = IAPManager.Instance.get_offer_by_name(m_product_offer_name);
        // An unknown offer name leaves the purchased state unchanged.
        if (offer == null)
            return;

        if(offer.has_entitlements()){
            var offerActions = offer.OfferActions;
            foreach(var offerAction in offerActions){
                IAPOfferActionEntitlement offer_entitlement = (offerAction as IAPOfferActionEntitlement);
                // The first entitlement that can no longer be bought marks the item purchased.
                if(offer_entitlement != null && !offer_entitlement.can_purchase()){
                    m_purchased = true;
                    return;
                }
            }
        }
    }
}
