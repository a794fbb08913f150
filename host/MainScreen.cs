// The main menu scene, Clawz_MainScreen, and the popups that its ResourceLoaders load from Resources.
using System;
using System.Collections;
using UnityEngine;

namespace Host
{
	using Player = UnityEngine.Hosting.Player;

	public static partial class Scenes
	{
		/// <summary>
		/// Registers the scene builder and four popup resources under string ids. build_main_screen
		/// refers to the same ids twice: once through the ResourceID fields and once in its loader
		/// loop. An id renamed here has to be renamed in both of those places.
		/// </summary>
		static void register_main_screen()
		{
			scene("Clawz_MainScreen", build_main_screen);

			resource("welcome_back", "Popups/WelcomeBack", build_welcome_back);
			resource("machine_purchase_confirmation", "Popups/MachinePurchaseConfirmation", () =>
			{
				GameObject popup = new GameObject("MachinePurchaseConfirmation");
				label(popup, "Question", "UNLOCK THE SPACE MACHINE NOW?");
				// Parameter 1 is the space machine's index, the same value the PurchaseSpace
				// button on the main screen passes to this callback.
				button(popup, "ConfirmPurchase", "MainMenu.purchase_machine", 1);
				button(popup, "DismissPurchase", "MainMenu.dismiss_purchase_confirmation", 0);
				return popup;
			});
			resource("quit_game_confirmation", "Popups/QuitGameConfirmation", () =>
			{
				GameObject popup = new GameObject("QuitGameConfirmation");
				label(popup, "Question", "QUIT THE GAME?");
				button(popup, "Quit", "MainMenu.quit_game", 0);
				button(popup, "DismissQuit", "MainMenu.dismiss_quit_game", 0);
				return popup;
			});
			resource("daily_bonus", "Popups/DailyBonus", () =>
			{
				GameObject popup = new GameObject("DailyBonus");
				// The label shows the bound reward amount after the "DAILY BONUS: " prefix.
				bound_label(popup, "DailyBonusAmount", "DailyBonusManager.current_reward_amount", "DAILY BONUS: ");
				button(popup, "DismissDailyBonus", "DailyBonusManager.dismiss_daily_bonus", 0);
				return popup;
			});
		}

		static void build_main_screen()
		{
			GameObject main_menu_object = root("WelcomeBackManager");
			// add takes alternating field-name and value arguments, so each string names a
			// MainMenu field and the argument after it is that field's value.
			MainMenu main_menu = add<MainMenu>(main_menu_object,
				"m_puzzle_descriptions", puzzle_descriptions(),
				"m_welcome_back_screen_resource_id", new ResourceID("welcome_back"),
				"m_machine_purchase_confirmation_resource_id", new ResourceID("machine_purchase_confirmation"),
				"m_quit_game_confirmation_resource_id", new ResourceID("quit_game_confirmation"));

			// The main list gives 25 coins and 5 grabs. The secondary repeating list gives 50 XP
			// and 10 grabs.
			add<DailyBonusManager>(root("DailyBonusManager"),
				"m_daily_bonus_screen_resource_id", new ResourceID("daily_bonus"),
				"m_daily_bonus_items", new DailyBonusItem[] { daily_bonus(25, DailyBonusManager.DailyBonusType.Coins), daily_bonus(5, DailyBonusManager.DailyBonusType.Grabs) },
				"m_secondary_repeating_items", new DailyBonusItem[] { daily_bonus(50, DailyBonusManager.DailyBonusType.Experience), daily_bonus(10, DailyBonusManager.DailyBonusType.Grabs) });
			build_notifications();

			GameObject popups = root("Popups");
			// Each id gets its own ResourceLoader on a child of Popups, named from the id; for
			// example, "daily_bonus" gives "daily_bonusLoader". Each id must be one of those
			// registered in register_main_screen.
			foreach (string guid in new string[] { "welcome_back", "machine_purchase_confirmation", "quit_game_confirmation", "daily_bonus" })
			{
				add<ResourceLoader>(child(popups, guid + "Loader"), "m_resource_id", new ResourceID(guid));
			}

			GameObject machine_select = root("MachineSelect");
			// The title and rate labels pass a null prefix, while the limit label gets "GRAB
			// LIMIT: ".
			bound_label(machine_select, "RegenLimitTitle", "MainMenu.regen_limit_title", null);
			bound_label(machine_select, "RegenLimit", "MainMenu.regen_limit", "GRAB LIMIT: ");
			bound_label(machine_select, "OnlineRegenRate", "MainMenu.online_regen_rate", null);
			bound_label(machine_select, "OfflineRegenRate", "MainMenu.offline_regen_rate", null);

			GameObject arcade = child(machine_select, "ArcadePanel");
			label(arcade, "ArcadeTitle", "ARCADE");
			// The arcade panel binds to the machine_0 values and loads machine 0. The space panel
			// below uses machine_1 values and parameter 1.
			bound_label(arcade, "ArcadeLevel", "MainMenu.machine_0.level", "LEVEL ");
			button(arcade, "LoadArcade", "MainMenu.load_machine", 0);

			GameObject space = child(machine_select, "SpacePanel");
			label(space, "SpaceTitle", "SPACE");
			bound_label(space, "SpaceLevel", "MainMenu.machine_1.level", "LEVEL ");
			// LoadSpace and the SpaceLocked panel bind the same locked value, with LoadSpace
			// inverted, so the two are set up to show in opposite states.
			add<ValueVisibilityBinding>(button(space, "LoadSpace", "MainMenu.load_machine", 1),
				"m_named_value", "MainMenu.machine_1.locked", "m_invert", true);
			GameObject locked = child(space, "SpaceLocked");
			add<ValueVisibilityBinding>(locked, "m_named_value", "MainMenu.machine_1.locked");
			bound_label(locked, "SpaceUnlockLevel", "MainMenu.machine_1.unlock_level", "UNLOCKS AT LEVEL ");
			button(locked, "PurchaseSpace", "MainMenu.purchase_machine", 1);

			// the switch slides the space panel in or out, and tells the menu when it has finished
			TweenAlpha slide = add<TweenAlpha>(space, "from", 0f, "to", 1f, "duration", 0.3f);
			// An enabled NGUI tweener starts playing on its own. Disabling it keeps the slide from
			// running at scene start and leaves it for the ChangeMachine button to play.
			slide.enabled = false;
			// The EventDelegate finds the method by its name string, so renaming
			// on_switch_machine_finished in MainMenu breaks this link without a compile error.
			slide.onFinished.Add(new EventDelegate(main_menu, "on_switch_machine_finished"));
			// A single tap runs both the change_machine callback and the slide tween.
			add<OnClickPlayTweens>(button(machine_select, "ChangeMachine", "MainMenu.change_machine", 0),
				"m_tweens", new UITweener[] { slide });
		}

		/// <summary>
		/// The welcome back screen: the grabs regenerated offline for each machine, and doubling them by video.
		/// </summary>
		static GameObject build_welcome_back()
		{
			GameObject popup = new GameObject("WelcomeBack");
			// The loop runs for machines 0 and 1. Any machine other than 0 takes the name Space;
			// for example, machine 1 gives SpaceOfflineTime bound to
			// "MainMenu.machine_1.offline_time".
			for (int machine = 0; machine < 2; ++machine)
			{
				string prefix = "MainMenu.machine_" + machine + ".";
				string name = (machine == 0) ? "Arcade" : "Space";
				bound_label(popup, name + "OfflineTime", prefix + "offline_time", "OFFLINE FOR ");
				bound_label(popup, name + "Regen", prefix + "regen_amount", "GRABS REGENERATED: ");
				bound_label(popup, name + "RegenText", prefix + "regen_text", null);
				GameObject double_regen = child(popup, name + "DoubleRegen");
				// The whole double-regen group, with its label and button, is shown or hidden by
				// the machine's double_regen_available value.
				add<ValueVisibilityBinding>(double_regen, "m_named_value", prefix + "double_regen_available");
				bound_label(double_regen, name + "DoubleAmount", prefix + "regen_double_amount", "WATCH A VIDEO FOR ");
				// The machine index is the callback parameter, so the video doubles that machine's
				// grabs.
				button(double_regen, "Double" + name, "MainMenu.show_incent_video", machine);
			}
			return popup;
		}

		static Array puzzle_descriptions()
		{
			// PuzzleDescription is a non-public nested type, so it is reached by reflection. If
			// GetNestedType finds nothing it returns null, and Array.CreateInstance then throws.
			Type description = typeof(MainMenu).GetNestedType("PuzzleDescription", System.Reflection.BindingFlags.NonPublic);
			// The array is created with the nested element type so it fits MainMenu's typed field.
			Array descriptions = Array.CreateInstance(description, 2);
			for (int machine = 0; machine < 2; ++machine)
			{
				object entry = System.Activator.CreateInstance(description);
				set(entry, "m_scene_id", machine, "m_puzzle_id", machine, "m_total_pieces", 9);
				descriptions.SetValue(entry, machine);
			}
			return descriptions;
		}

		static DailyBonusItem daily_bonus(int amount, DailyBonusManager.DailyBonusType type)
		{
			DailyBonusItem item = new DailyBonusItem();
			set(item, "m_amount", amount, "m_bonus_type", type);
			return item;
		}

		//----------------------------------------------------------------------------------------------
		// user interface pieces

		static UILabel label(GameObject parent, string name, string text)
		{
			// The label lives on a new child named by name, holding fixed text.
			UILabel label = add<UILabel>(child(parent, name));
			label.text = text;
			return label;
		}

		/// <summary>
		/// A label that shows a named value, with a prefix.
		/// </summary>
		static UILabel bound_label(GameObject parent, string name, string named_value, string prefix)
		{
			UILabel label = add<UILabel>(child(parent, name));
			// The binding sits on the label's own GameObject, beside the UILabel it drives.
			add<ValueTextFieldBinding>(label.gameObject, "m_named_value", named_value, "m_prefix", prefix);
			return label;
		}

		/// <summary>
		/// A button that calls a CallbackRegistry callback with its parameter when clicked.
		/// </summary>
		static GameObject button(GameObject parent, string name, string callback, int parameter)
		{
			GameObject button_object = child(parent, name);
			// NGUI delivers clicks through colliders, so without the BoxCollider the button would
			// get no clicks.
			add<BoxCollider>(button_object);
			add<UIButton>(button_object);
			add<OnClickUseCallbackRegistry>(button_object, "m_callback_name", callback, "m_callback_parameter", parameter);
			// The GameObject is returned rather than the UIButton, so callers can add visibility
			// bindings, tweens or children to it.
			return button_object;
		}
	}
}
