// The shop of the machine scenes: ShopScreen with the items it sells (the in-app offers of IAPManager's offer list,
// energy for coins, and two each of the machine's claws, joysticks, machine frames and puzzle frames), the buttons
// that open it, the wait spinner, and the Resources its screens load: the shop screen (ShopScreenUI with a list of
// item widgets for each kind of tab), the purchase confirmation, the cannot-purchase and purchase-success popups.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// the rows each list of the shop screen holds: as many as the longest tab of that kind of widget
		const int SHOP_IAP_ROWS = 8;
		/// <summary>
		/// Two rows suffice here: each claw and joystick tab holds two items.
		/// </summary>
		const int SHOP_EQUIPMENT_ROWS = 2;
		/// <summary>
		/// Likewise the machine frame and puzzle frame tabs hold two items each; the IAP tab's
		/// eight rows cover its six offers and two energy items.
		/// </summary>
		const int SHOP_FRAME_ROWS = 2;

		static void register_shop()
		{
			resource("shop_screen", "Shop/ShopScreen", build_shop_screen);
			resource("purchase_confirmation", "Popups/PurchaseConfirmation", () =>
			{
				GameObject popup = new GameObject("PurchaseConfirmation");
				bound_label(popup, "ConfirmationHeader", "ConfirmationPopup.header", null);
				bound_label(popup, "ConfirmationBody", "ConfirmationPopup.body", null);
				add<ValueVisibilityBinding>(button(popup, "ConfirmOkay", "ConfirmationPopup.okay_pressed", 0),
					"m_named_value", "ConfirmationPopup.okay_active");
				button(popup, "ConfirmCancel", "ConfirmationPopup.cancel_pressed", 0);
				return popup;
			});
			resource("shop_cannot_purchase", "Shop/CannotPurchase", () =>
			{
				GameObject popup = new GameObject("CannotPurchase");
				// The reasons are indexed by ShopScreenUI.CannotPurchaseType's values 0 to 2: a
				// label's name takes the enum name of its index and it shows only while
				// ShopScreen.cannot_purchase_type equals that index, so the strings must stay in
				// enum order.
				string[] reasons = { "NOT ENOUGH COINS", "YOUR LEVEL IS TOO LOW", "TRADE IN A PRIZE LINE TO UNLOCK" };
				for (int reason = 0; reason < reasons.Length; ++reason)
				{
					add<ValueVisibilityBinding>(label(popup, "CannotPurchase" + (ShopScreenUI.CannotPurchaseType)reason, reasons[reason]).gameObject,
						"m_named_value", "ShopScreen.cannot_purchase_type", "m_reference_check_type", ValueBoolBinding.NumberReferenceCheckType.EqualToReference,
						"m_reference_value", (float)reason);
				}
				// Dismissing the popup cancels the pending purchase instead of just closing it.
				button(popup, "DismissCannotPurchase", "ShopScreen.cancel_purchase", 0);
				return popup;
			});
			resource("shop_purchase_success", "Shop/PurchaseSuccess", () =>
			{
				GameObject popup = new GameObject("PurchaseSuccess");
				bound_label(popup, "PurchasedItem", "ShopScreen.current_shop_item_name", "YOU BOUGHT ");
				button(popup, "DismissPurchaseSuccess", "ShopScreen.purchase_success_dismiss", 0);
				return popup;
			});
		}

		/// <summary>
		/// ShopScreen with the items of the machine's shop tabs, what the coin items invoke, the wait spinner, the buttons
		/// that open the shop and the loaders of the shop's screen and of the purchase confirmation.
		/// </summary>
		static void build_shop(GameObject ui, int scene_number)
		{
			GameObject shop = root("ShopScreen");
			// The energy items below name methods on this hookups object, which they invoke when
			// bought.
			PrizeClawStoreHookups hookups = add<PrizeClawStoreHookups>(root("PrizeClawStoreHookups"));

			GameObject iap = child(shop, "IAPItems");
			// Offers cost no coins and have item index -1 and level 0; the offer name links each
			// one to an entry of IAPManager's offer list.
			iap_item(iap, "500 Coins", "500_coins", ShopItem.PurchaseType.Coins, ShopItem.UnlockType.UNLOCK_NONE, false);
			iap_item(iap, "1200 Coins", "1200_coins", ShopItem.PurchaseType.Coins, ShopItem.UnlockType.UNLOCK_NONE, false);
			iap_item(iap, "25 Grabs", "25_grabs", ShopItem.PurchaseType.Grabs, ShopItem.UnlockType.UNLOCK_GRABS, false);
			iap_item(iap, "75 Grabs", "75_grabs", ShopItem.PurchaseType.Grabs, ShopItem.UnlockType.UNLOCK_GRABS, false);
			iap_item(iap, "Remove Ads", "remove_ads", ShopItem.PurchaseType.RemoveAds, ShopItem.UnlockType.UNLOCK_NONE, true);
			iap_item(iap, "Space Machine", "space", ShopItem.PurchaseType.SecondMachine, ShopItem.UnlockType.UNLOCK_SECOND_MACHINE, true);
			// Energy is bought for coins (50 and 90) with item indices 0 and 1; the purchase
			// invokes give_25_energy or give_50_energy on the hookups and records the consumables
			// gained.
			shop_item(iap, "25 Energy", ShopItem.PurchaseType.None, ShopItem.UnlockType.UNLOCK_ENERGY, 0, 50, 1, false,
				"m_script_with_method_to_invoke", hookups, "m_method_to_invoke", "give_25_energy", "m_number_of_consumables_gained", 25);
			shop_item(iap, "50 Energy", ShopItem.PurchaseType.None, ShopItem.UnlockType.UNLOCK_ENERGY, 1, 90, 1, false,
				"m_script_with_method_to_invoke", hookups, "m_method_to_invoke", "give_50_energy", "m_number_of_consumables_gained", 50);

			// the machine's claws and joysticks to unlock (PrizeClawManager's and JoystickManager's), each with its stats
			GameObject claws = child(shop, "ClawItems");
			// The last argument selects claw stats (true) or joystick stats (false); every
			// equipment item unlocks once whatever it says.
			equipment_item(claws, "Gold Claw", ShopItem.PurchaseType.Claw, ShopItem.UnlockType.UNLOCK_CLAW, 0, 100, 1, true);
			equipment_item(claws, "Titan Claw", ShopItem.PurchaseType.Claw, ShopItem.UnlockType.UNLOCK_CLAW, 1, 250, 5, true);
			add<SetShopItemInfo>(claws, "m_is_claw_item", true);
			GameObject joysticks = child(shop, "JoystickItems");
			// Scene 0 gets the arcade joystick names, any other scene the space ones; indices,
			// costs and levels are the same for both.
			equipment_item(joysticks, (scene_number == 0) ? "Pro Joystick" : "Plasma Joystick", ShopItem.PurchaseType.Joystick, ShopItem.UnlockType.UNLOCK_JOYSTICK, 0, 150, 1, false);
			equipment_item(joysticks, (scene_number == 0) ? "Master Joystick" : "Quantum Joystick", ShopItem.PurchaseType.Joystick, ShopItem.UnlockType.UNLOCK_JOYSTICK, 1, 300, 8, false);
			add<SetShopItemInfo>(joysticks, "m_is_claw_item", false);

			GameObject machine_frames = child(shop, "MachineFrameItems");
			shop_item(machine_frames, "Gold Frame", ShopItem.PurchaseType.Machine, ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES, 0, 25, 1, true);
			shop_item(machine_frames, "Neon Frame", ShopItem.PurchaseType.Machine, ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES, 1, 400, 10, true);
			GameObject puzzle_frames = child(shop, "PuzzleFrameItems");
			shop_item(puzzle_frames, "Wood Puzzle Frame", ShopItem.PurchaseType.Frame, ShopItem.UnlockType.UNLOCK_BACKGROUND, 0, 75, 1, true);
			shop_item(puzzle_frames, "Star Puzzle Frame", ShopItem.PurchaseType.Frame, ShopItem.UnlockType.UNLOCK_BACKGROUND, 1, 150, 3, true);

			// The keys and values are parallel lists: the tab at position i owns the item parent
			// at position i, so both lists must keep the same order.
			DictionaryShopTabItems tabs = new DictionaryShopTabItems();
			set(tabs,
				"m_keys", new List<ShopScreen.ShopTab> { ShopScreen.ShopTab.IAP, ShopScreen.ShopTab.Claws, ShopScreen.ShopTab.Joysticks, ShopScreen.ShopTab.Machines, ShopScreen.ShopTab.Frames },
				"m_values", new List<GameObject> { iap, claws, joysticks, machine_frames, puzzle_frames });
			// The scene number picks which of ShopScreen's two tab dictionaries is filled; the
			// other stays unset.
			add<ShopScreen>(shop,
				"m_shop_screen_resource_id", new ResourceID("shop_screen"),
				(scene_number == 0) ? "m_shop_tab_items_arcade" : "m_shop_tab_items_space", tabs);

			GameObject spinner = child(ui, "WaitSpinner");
			add<WaitSpinner>(spinner);
			add<ValueVisibilityBinding>(label(spinner, "PleaseWait", "PLEASE WAIT...").gameObject, "m_named_value", "WaitSpinner.is_showing");

			button(ui, "ShopButton", "GameUIManager.open_shop_screen", 0);
			// Opens the shop directly on the Claws tab, passing the tab as an int.
			button(ui, "ClawShopButton", "ShopScreen.open_shop", (int)ShopScreen.ShopTab.Claws);
			add<ResourceLoader>(child(ui, "ShopScreenLoader"), "m_resource_id", new ResourceID("shop_screen"), "m_is_screen", true);
			// Unlike the shop screen's loader, the confirmation's loader is not marked as a
			// screen.
			add<ResourceLoader>(child(ui, "PurchaseConfirmationLoader"), "m_resource_id", new ResourceID("purchase_confirmation"));
		}

		static ShopItem shop_item(GameObject tab, string name, ShopItem.PurchaseType purchase_type, ShopItem.UnlockType unlock_type,
			int item_index, int cost, int level, bool unlocks_once, params object[] fields)
		{
			// The child is made before the later arguments are read, so m_item_priority, taken
			// from the tab's child count, grows with each item added and keeps the items in the
			// order they are built; any extra fields are set afterwards and can override these
			// values.
			ShopItem item = add<ShopItem>(child(tab, name.Replace(" ", "")),
				"m_product_name", name, "m_purchase_type", purchase_type, "m_unlock_type", unlock_type, "m_item_index", item_index,
				"m_currency_cost", (float)cost, "m_level_item_unlocks", level, "m_unlocks_once", unlocks_once,
				"m_item_priority", tab.transform.childCount, "m_item_description", new string[] { name });
			set(item, fields);
			return item;
		}

		static ShopItem iap_item(GameObject tab, string name, string offer, ShopItem.PurchaseType purchase_type, ShopItem.UnlockType unlock_type,
			bool unlocks_once)
		{
			return shop_item(tab, name, purchase_type, unlock_type, -1, 0, 0, unlocks_once, "m_product_offer_name", offer);
		}

		/// <summary>
		/// A claw or joystick for coins, with what SetShopItemInfo reads: the item it unlocks and the text meshes of its stats.
		/// </summary>
		static void equipment_item(GameObject tab, string name, ShopItem.PurchaseType purchase_type, ShopItem.UnlockType unlock_type,
			int item_index, int cost, int level, bool claw)
		{
			ShopItem item = shop_item(tab, name, purchase_type, unlock_type, item_index, cost, level, true);
			// ShopItemUnlocked repeats the item's index and unlock type, so both must change
			// together.
			add<ShopItemUnlocked>(item.gameObject, "m_unlock_index", item_index, "m_unlock_type", unlock_type);
			GameObject stats = child(item.gameObject, name.Replace(" ", "") + "Stats");
			// Names and fields are parallel: the stat at index i gets a child named names[i] whose
			// TextMesh is stored in fields[i] of ItemInfo.
			string[] names = claw ? new string[] { "Strength", "CoinIncrease", "Stability" } : new string[] { "Accuracy", "XPIncrease", "EnergyRegen" };
			string[] fields = claw ? new string[] { "m_strength_text", "m_coin_increase_text", "m_stability_text" }
				: new string[] { "m_accuracy_text", "m_xp_increase_text", "m_energy_regen_text" };
			ItemInfo info = add<ItemInfo>(stats);
			for (int stat = 0; stat < names.Length; ++stat)
			{
				set(info, fields[stat], add<TextMesh>(child(stats, names[stat])));
			}
		}

		//----------------------------------------------------------------------------------------------
		// the shop screen

		static GameObject build_shop_screen()
		{
			GameObject screen = new GameObject("ShopScreen");
			bound_label(screen, "ShopTitle", "ShopScreen.current_tab_name", null);
			bound_label(screen, "ShopCoins", "Player.current_coins", "COINS ");
			// Each button passes its position 0 to 4 as the tab, so this array's order is the
			// order of the tabs the buttons request, the same order as the tab keys in build_shop.
			string[] tab_buttons = { "GoToIAPShopButton", "GoToClawsShopButton", "GoToJoystickShopButton", "GoToMachinesShopButton", "GoToFramesShopButton" };
			for (int tab = 0; tab < tab_buttons.Length; ++tab)
			{
				button(screen, tab_buttons[tab], "ShopScreen.change_tab", tab);
			}
			button(screen, "DismissShop", "ShopScreen.dismiss_shop", 0);

			// one list of rows for each kind of widget; the current tab's list is the active one, which the screen
			// sets up a frame after it changes tab
			GameObject scroll_view = child(screen, "ScrollView");
			add<UIPanel>(scroll_view);
			UIScrollView scroll = add<UIScrollView>(scroll_view);
			GameObject iap_grid = shop_grid<WidgetShopItemIAP>(scroll_view, "IAPList", "Iap", SHOP_IAP_ROWS);
			GameObject equipment_grid = shop_grid<WidgetShopItemEquipment>(scroll_view, "EquipmentList", "Gear", SHOP_EQUIPMENT_ROWS);
			GameObject frame_grid = shop_grid<WidgetShopItem>(scroll_view, "FrameList", "Frame", SHOP_FRAME_ROWS);
			// Only the IAP list starts active; the switches below turn on whichever list the
			// current tab needs.
			equipment_grid.SetActive(false);
			frame_grid.SetActive(false);
			// Each switch enables its list while current_tab lies within a range of tabs: IAP
			// alone, Claws through Joysticks, and Machines through Frames; the ranges depend on
			// those tabs having adjacent values.
			shop_list_switch(screen, "IAPListSwitch", iap_grid, ShopScreen.ShopTab.IAP, ShopScreen.ShopTab.IAP);
			shop_list_switch(screen, "EquipmentListSwitch", equipment_grid, ShopScreen.ShopTab.Claws, ShopScreen.ShopTab.Joysticks);
			shop_list_switch(screen, "FrameListSwitch", frame_grid, ShopScreen.ShopTab.Machines, ShopScreen.ShopTab.Frames);

			// Parallel lists again: the tab at position i shows the title at position i through
			// ShopScreen.current_tab_name.
			DictionaryShopTabString tab_names = new DictionaryShopTabString();
			set(tab_names,
				"m_keys", new List<ShopScreen.ShopTab> { ShopScreen.ShopTab.IAP, ShopScreen.ShopTab.Claws, ShopScreen.ShopTab.Joysticks, ShopScreen.ShopTab.Machines, ShopScreen.ShopTab.Frames },
				"m_values", new List<string> { "COINS, GRABS AND MORE", "CLAWS", "JOYSTICKS", "MACHINES", "PUZZLE FRAMES" });
			add<UIScrollableBase>(screen, "m_scroll_view", scroll, "m_center", child(screen, "Center").transform);
			// The cannot-purchase and purchase-success popups get loaders that are children of
			// this screen, while the confirmation is given only as a resource id.
			add<ShopScreenUI>(screen,
				"m_shop_tab_names", tab_names,
				"m_confirm_purchase_resource_id", new ResourceID("purchase_confirmation"),
				"m_cannot_purchase_loader", add<ResourceLoader>(child(screen, "CannotPurchaseLoader"), "m_resource_id", new ResourceID("shop_cannot_purchase")),
				"m_purchase_success_loader", add<ResourceLoader>(child(screen, "PurchaseSuccessLoader"), "m_resource_id", new ResourceID("shop_purchase_success")));
			return screen;
		}

		/// <summary>
		/// A list of rows, each a widget of that kind with the labels and buttons bound to its named values and callbacks.
		/// </summary>
		static GameObject shop_grid<T>(GameObject scroll_view, string name, string row_prefix, int rows) where T : WidgetShopItem
		{
			GameObject grid = child(scroll_view, name);
			add<UIGrid>(grid);
			for (int row = 0; row < rows; ++row)
			{
				// A row's id is its prefix and index, e.g. "Gear1", giving named values such as
				// "ShopScreen.Gear1.Cost" and callbacks such as "ShopScreen.Gear1.purchase"; the
				// widget's identifier is the same id.
				string id = row_prefix + row;
				string value = "ShopScreen." + id + ".";
				GameObject widget = child(grid, id);
				add<T>(widget, "m_widget_identifier", id);
				bound_label(widget, id + "Name", value + "ItemName", null);
				bound_label(widget, id + "Cost", value + "Cost", "COST ");
				// IAP rows show a reward amount; every other row shows an unlock level while it is
				// locked, an EQUIPPED label, and an equip button once it is purchased.
				if (typeof(T) == typeof(WidgetShopItemIAP))
				{
					bound_label(widget, id + "Amount", value + "RewardAmount", "GIVES ");
				}
				else
				{
					add<ValueVisibilityBinding>(bound_label(widget, id + "UnlockLevel", value + "UnlockLevel", "UNLOCKS AT LEVEL ").gameObject,
						"m_named_value", value + "IsUnlocked", "m_invert", true);
					add<ValueVisibilityBinding>(label(widget, id + "Equipped", "EQUIPPED").gameObject, "m_named_value", value + "IsEquipped");
					add<ValueVisibilityBinding>(button(widget, "Equip" + id, value + "equip", 0), "m_named_value", value + "IsPurchased");
				}
				// Only equipment rows get the three stat ranks, matching the three stats each claw
				// or joystick carries; frame rows have none.
				if (typeof(T) == typeof(WidgetShopItemEquipment))
				{
					for (int stat = 0; stat < 3; ++stat)
					{
						bound_label(widget, id + "Stat" + stat, value + "StatValue" + stat, "RANK ");
					}
				}
				add<ValueVisibilityBinding>(label(widget, id + "Owned", "OWNED").gameObject, "m_named_value", value + "IsPurchased");
				// OWNED and the buy button use the same value, one inverted, so exactly one of
				// them shows at a time.
				add<ValueVisibilityBinding>(button(widget, "Buy" + id, value + "purchase", 0), "m_named_value", value + "IsPurchased", "m_invert", true);
			}
			return grid;
		}

		/// <summary>
		/// Activates a list while the current tab is one of those it shows.
		/// </summary>
		static void shop_list_switch(GameObject screen, string name, GameObject grid, ShopScreen.ShopTab first, ShopScreen.ShopTab last)
		{
			// The binding sits on its own child of the screen, which stays active, and switches
			// the list's object on and off.
			add<ValueEnableBinding>(child(screen, name),
				"m_named_value", "ShopScreen.current_tab",
				"m_reference_check_type", ValueBoolBinding.NumberReferenceCheckType.WithinRange,
				"m_range_reference_value_min", (float)first, "m_range_reference_value_max", (float)last,
				"m_game_objects_to_activate", new GameObject[] { grid });
		}
	}
}
