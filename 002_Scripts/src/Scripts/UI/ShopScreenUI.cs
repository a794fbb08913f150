/*
 * Drives the visible shop: a scrollable list whose data comes from ShopScreen for the selected
 * tab, plus confirmation, cannot-purchase and purchase-success popups loaded through resource
 * loaders. State for the UI templates is published as named values: tab, tab name, item name,
 * cannot-purchase reason and pulse flag. Button presses arrive as registered callbacks and are
 * forwarded to the ShopScreen singleton. Buy buttons pulse when the current tab's unlock type
 * equals ShopScreen's mission objective category.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShopScreenUI : ScreenScrollable
{
    #region Struct
    public enum CannotPurchaseType
    {
        Coins,
        Level,
        TradeIn
    }
    #endregion

  

    #region Static Properties
    /// <summary>
    /// Built once in the static constructor. IAP has no entry, and Frames and Machines both map to
    /// UNLOCK_MACHINE_FRAMES.
    /// </summary>
    private static readonly Dictionary<ShopScreen.ShopTab, ShopItem.UnlockType> m_tab_to_item_type;
    #endregion
    #region Exposed Properties
    [SerializeField] private DictionaryShopTabString m_shop_tab_names = new DictionaryShopTabString();
    [SerializeField] private ResourceID m_confirm_purchase_resource_id = null;
    [SerializeField] private ResourceLoader m_cannot_purchase_loader;
    [SerializeField] private ResourceLoader m_purchase_success_loader;

    /// <summary>
    /// Looked up from m_confirm_purchase_resource_id in init; it is null before init runs.
    /// </summary>
    ResourceLoader m_confirm_purchase_loader;
    #endregion Exposed Properties

    #region Private Properties
    private ShopScreen.ShopTab m_current_shop_tab = ShopScreen.ShopTab.IAP;

    private NamedValueString m_shop_tab_name;
    private NamedValueInt m_shop_tab;
    private NamedValueString m_current_shop_item_name;
    private NamedValueInt m_cannot_purchase_type;
    private NamedValueBool m_pulse_buy_buttons;

    /// <summary>
    /// Shared by all instances and created only by init_static_ui, which must run before
    /// set_menu_tutorial_arrow_active.
    /// </summary>
    private static NamedValueBool s_tutorial_arrow_active = null;
    #endregion Private Properties

    #region Static Methods
    static ShopScreenUI()
    {
        var tab_to_item_type = new Dictionary<ShopScreen.ShopTab, ShopItem.UnlockType>();
        tab_to_item_type.Add(ShopScreen.ShopTab.Claws, ShopItem.UnlockType.UNLOCK_CLAW);
        tab_to_item_type.Add(ShopScreen.ShopTab.Joysticks, ShopItem.UnlockType.UNLOCK_JOYSTICK);
        tab_to_item_type.Add(ShopScreen.ShopTab.Frames, ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES);
        tab_to_item_type.Add(ShopScreen.ShopTab.Machines, ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES);

        m_tab_to_item_type = tab_to_item_type;
    }

    public static void init_static_ui()
    {
        s_tutorial_arrow_active = NamedValueRegistry.Root.set_bool("ShopScreen.tutorial_menu_arrow_active", false);
    }
    #endregion Static Methods

    #region Instance Properties
    public bool IsActive
    {
        get { return gameObject.activeInHierarchy; }
    }
    #endregion Instance Properties

    #region Methods

    /// <summary>
    /// Creates the named values, reset to empty, 0 or false, and registers the button callbacks.
    /// set_current_tab and the popup methods depend on these, so ShopScreen calls this right after
    /// loading the screen.
    /// </summary>
    public void init()
    {
        m_shop_tab_name = NamedValueRegistry.Root.set_string("ShopScreen.current_tab_name", string.Empty);
        m_shop_tab = NamedValueRegistry.Root.set_int("ShopScreen.current_tab", 0);
        m_current_shop_item_name = NamedValueRegistry.Root.set_string("ShopScreen.current_shop_item_name", string.Empty);
        m_cannot_purchase_type = NamedValueRegistry.Root.set_int("ShopScreen.cannot_purchase_type", 0);
        m_pulse_buy_buttons = NamedValueRegistry.Root.set_bool("ShopScreen.pulse_buy_buttons", false);

        m_confirm_purchase_loader = ResourceLoader.get_loader_from_id(m_confirm_purchase_resource_id);

        CallbackRegistry.register_callback("ShopScreen.dismiss_shop", dismiss_shop_pressed);
        CallbackRegistry.register_callback("ShopScreen.cancel_purchase", on_cancel_purchase_pressed);
        CallbackRegistry.register_callback("ShopScreen.change_tab", on_change_tab_pressed);
        CallbackRegistry.register_callback("ShopScreen.purchase_success_dismiss", on_purchase_success_dismiss_pressed);
    }

    /// <summary>
    /// Called when the scrollable base refreshes; it may return null when ShopScreen cannot find
    /// the tab.
    /// </summary>
    protected override ISortable[] fetch_data()
    {
        return MonoBehaviourSingleton<ShopScreen>.Instance.get_shop_items(m_current_shop_tab);
    }

    /// <summary>
    /// Publishes the tab index and display name and re-checks pulsing. An exception here, such as a
    /// tab with no name entry, skips the rest of the try block, but m_current_shop_tab is already
    /// set and the scroll reset and rebuild still run. The rebuild is deferred through wait_to_call
    /// with zero delay and is skipped when there is no scrollable base.
    /// </summary>
    public void set_current_tab(ShopScreen.ShopTab new_tab)
    {
        try
        {
            m_shop_tab.set_value((int)new_tab);
            m_current_shop_tab = new_tab;
            m_shop_tab_name.set_value(m_shop_tab_names[m_current_shop_tab]);

            verify_that_items_should_pulse(new_tab);
        }
        catch (System.Exception exception)
        {
        }

        reset_scroll_position();

        GameHelper.wait_to_call(this, () => 
        {
            if (m_scrollable_base != null)
            {
                reset_scroll_position();
                m_scrollable_base.setup(null, null);
                refresh_scrollable_base();
            }
        }, 0f);
    }

    public static void set_menu_tutorial_arrow_active(bool active)
    {
        s_tutorial_arrow_active.set_value(active);
    }

    private void dismiss_shop_pressed(int index, GameObject game_object)
    {
        MonoBehaviourSingleton<ShopScreen>.Instance.dismiss_shop_screen();
    }

    public void dismiss_screen()
    {
        if (m_cannot_purchase_loader.is_active())
        {
            m_cannot_purchase_loader.unload();
        }

        if (m_confirm_purchase_loader.is_active())
        {
            m_confirm_purchase_loader.unload();
        }

        dismiss_purchase_successful();
    }

    /// <summary>
    /// Subscribes to the shared ConfirmationPopup events and shows the spend-coins question with
    /// the item's product name. Each listener below removes both subscriptions before forwarding,
    /// so one popup produces a single confirm or a single cancel call.
    /// </summary>
    public void display_confirmation_popup(ShopItem shop_item)
    {
        m_current_shop_item_name.set_value(shop_item.get_product_name());
        m_confirm_purchase_loader.load();
        ConfirmationPopup.on_okay_button_pressed_event += on_okay_button_pressed_listener;
        ConfirmationPopup.on_cancel_button_pressed_event += on_cancel_button_pressed_listener;
        Singleton<ConfirmationPopup>.Instance.show_confirmation("Spend Coins", "Are you sure you want to spend coins on " + shop_item.get_product_name() + "?");
    }

    /// <summary>
    /// The reason is written to the named value before the popup loads, as Coins 0, Level 1 or
    /// TradeIn 2.
    /// </summary>
    public void display_cannot_purchase_popup(CannotPurchaseType cannot_purchase_type)
    {
        m_cannot_purchase_type.set_value((int)cannot_purchase_type);
        m_cannot_purchase_loader.load();
    }

    private void on_okay_button_pressed_listener()
    {
        ConfirmationPopup.on_okay_button_pressed_event -= on_okay_button_pressed_listener;
        ConfirmationPopup.on_cancel_button_pressed_event -= on_cancel_button_pressed_listener;
        MonoBehaviourSingleton<ShopScreen>.Instance.confirm_purchase_item();
    }

    private void on_cancel_button_pressed_listener()
    {
        ConfirmationPopup.on_okay_button_pressed_event -= on_okay_button_pressed_listener;
        ConfirmationPopup.on_cancel_button_pressed_event -= on_cancel_button_pressed_listener;
        MonoBehaviourSingleton<ShopScreen>.Instance.cancel_purchase_item();
    }

    public void display_purchase_successful(ShopItem shop_item)
    {
        m_current_shop_item_name.set_value(shop_item.get_product_name());
        m_purchase_success_loader.load();
    }

    public void dismiss_cannot_purchase_popup()
    {
        m_cannot_purchase_loader.unload();
    }

    /// <summary>
    /// After closing the success popup, it re-evaluates pulsing for the current tab against
    /// ShopScreen's current mission objective category.
    /// </summary>
    public void dismiss_purchase_successful()
    {
        if (m_purchase_success_loader.is_active())
        {
            m_purchase_success_loader.unload();
        }

        verify_that_items_should_pulse(m_current_shop_tab);
    }

    /// <summary>
    /// Closes a cannot-purchase popup before switching tabs; any exception from the switch is
    /// discarded.
    /// </summary>
    private void on_change_tab_pressed(int tab, GameObject game_object)
    {
        try
        {
            if (m_cannot_purchase_loader.is_active())
            {
                m_cannot_purchase_loader.unload();
            }

            set_current_tab((ShopScreen.ShopTab)tab);
        }
        catch (System.Exception exception)
        {
        }
    }

    private void on_cancel_purchase_pressed(int tab, GameObject game_object)
    {
        if (m_cannot_purchase_loader.is_active())
        {
            m_cannot_purchase_loader.unload();
        }

        MonoBehaviourSingleton<ShopScreen>.Instance.cancel_purchase_item();
    }

    private void on_purchase_success_dismiss_pressed(int tab, GameObject game_object)
    {
        dismiss_purchase_successful();
    }

    /// <summary>
    /// Pulses only when the tab maps to an unlock type equal to the mission objective category.
    /// Example: Claws with category UNLOCK_CLAW sets true. A tab with no entry, such as IAP, throws
    /// KeyNotFoundException and turns pulsing off.
    /// </summary>
    private void verify_that_items_should_pulse(ShopScreen.ShopTab new_tab)
    {
        try
        {
            if (m_tab_to_item_type[new_tab] == MonoBehaviourSingleton<ShopScreen>.Instance.MissionObjectiveCategory)
            {
                m_pulse_buy_buttons.set_value(true);
            }
            else
            {
                m_pulse_buy_buttons.set_value(false);
            }
        }
        catch (System.Collections.Generic.KeyNotFoundException exception)
        {
            m_pulse_buy_buttons.set_value(false);
        }
    }
    #endregion Methods
}
