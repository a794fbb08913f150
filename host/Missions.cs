// The missions of a machine: MissionSystemPrizeClaw with its mission lists (a tutorial list, a looping list and the
// list of missions that start on their prerequisites), the mission HUD, the indicators, the mission complete and
// mission summary screens with their popups, and AchievementSystem with an achievement of each class.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static void register_missions()
		{
			// Both popups call mission_rewards, so each shows the same three reward labels.
			resource("mission_complete", "Popups/MissionComplete", () =>
			{
				GameObject popup = new GameObject("MissionComplete");
				label(popup, "MissionCompleteTitle", "MISSION COMPLETE!");
				mission_rewards(popup);
				button(popup, "MissionCompleteOkay", "MissionComplete.click", 0);
				return popup;
			});
			resource("mission_summary", "Popups/MissionSummary", () =>
			{
				GameObject popup = new GameObject("MissionSummary");
				bound_label(popup, "MissionSummaryText", "MissionSystem.mission_text_summary", "MISSION: ");
				bound_label(popup, "MissionSummaryProgress", "MissionSystem.progress_text", "PROGRESS ");
				mission_rewards(popup);
				button(popup, "MissionSummaryOkay", "MissionSummary.click", 0);
				return popup;
			});
		}

		/// <summary>
		/// The reward labels have fixed child names, so mission_rewards is called once per popup.
		/// </summary>
		static void mission_rewards(GameObject popup)
		{
			bound_label(popup, "RewardCoins", "MissionSystem.coin_reward", "REWARD COINS ");
			bound_label(popup, "RewardGrabs", "MissionSystem.grab_reward", "REWARD GRABS ");
			bound_label(popup, "RewardXP", "MissionSystem.xp_reward", "REWARD XP ");
		}

		/// <summary>
		/// The machine's missions, their HUD and screens under the user interface, and the achievements.
		/// </summary>
		static void build_missions(int scene_number, GameObject ui, GameObject prefabs, GameObject prize_line_sets)
		{
			// the rotate buttons tell the button mission when they are tapped, and pulse while it waits for them
			foreach (Transform rotate_button_transform in ui.transform)
			{
				GameObject rotate_button = rotate_button_transform.gameObject;
				string rotate = rotate_button.name;
				// Enumerating ui.transform yields only its direct children. The pulse labels are
				// added under the rotate buttons, not under ui, so this loop never changes the
				// list it walks.
				if (rotate != "RotateLeft" && rotate != "RotateRight")
				{
					continue;
				}
				// The identifier is the object's name, which has to match the strings in the
				// RotateCamera mission's m_button_identifiers.
				add<OnClickMissionButton>(rotate_button, "m_button_identifier", rotate);
				add<ValueVisibilityBinding>(label(rotate_button, rotate + "Pulse", "TAP!").gameObject,
					"m_named_value", "PressButtonMission." + rotate + ".pulse_active");
			}
			// The arrows are created before the missions because the UsePower mission and the shop
			// missions take them as their m_mission_indicator.
			MissionIndicator power_arrow = add<ArrowIndicator>(child(ui, "PowerArrow"), "m_identifier", "Power");
			MissionIndicator shop_arrow = add<ArrowIndicator>(child(ui, "ShopArrow"), "m_identifier", "Shop");

			// The HUD is built as a button, so tapping it calls MissionHUD.click while its labels
			// show the current mission.
			GameObject hud = button(ui, "MissionHUD", "MissionHUD.click", 0);
			bound_label(hud, "MissionText", "MissionSystem.mission_text_hud", "MISSION: ");
			bound_label(hud, "MissionProgress", "MissionSystem.progress_text", null);
			add<MissionCompleteScreen>(child(ui, "MissionCompleteScreen"), "m_popup_resource", new ResourceID("mission_complete"));
			add<MissionInfoScreen>(child(ui, "MissionInfoScreen"), "m_popup_resource", new ResourceID("mission_summary"));

			GameObject missions = root("MissionSystem");
			// The true argument includes inactive objects. If prize_line_sets holds no
			// CollectionSet, indexing [0] throws.
			CollectionSet first_line = prize_line_sets.GetComponentsInChildren<CollectionSet>(true)[0];
			string line_name = PRIZE_LINES[scene_number][0];

			GameObject tutorial = child(missions, "Tutorial");
			// The numbers after the description are the completion amount, XP, coins, grabs and
			// energy. CollectCoins, for example, completes at 2 and rewards 3 grabs and nothing
			// else. The "\\total" in the strings is a literal backslash followed by "total".
			MissionList tutorial_list = mission_list(tutorial, 0, "ALL_BEFORE_CHANGING", true,
				mission<PrizeInBinMission>(tutorial, "PrizeInBin", 0, "(Prize in the bin){Drop the glowing prize in}", 1, 10, 20, 0, 0,
					"m_item_particle_system_prefab", add<ParticleSystem>(child(prefabs, "PrizeGlow"))),
				mission<PressButtonsMission>(tutorial, "RotateCamera", 1, "(Rotate both ways){Turn the camera both ways}", 2, 5, 10, 0, 0,
					"m_button_identifiers", new string[] { "RotateLeft", "RotateRight" }),
				mission<CollectItemMission>(tutorial, "CollectCoins", 2, "(Collect \\total coins){Grab \\total coins}", 2, 0, 0, 3, 0,
					"m_collection_item_type", ItemBase.ItemType.ITEM_COIN));

			GameObject loop = child(missions, "Loop");
			// Scene 0 uses the Bomb, and every other scene uses Phase Out. The same test also
			// picks m_power_to_use, which keeps the text and the power in step.
			string power_name = (scene_number == 0) ? "Bomb" : "Phase Out";
			// The loop list has id 1 and behavior LOOP. Its GrabItems mission uses ITEM_NONE and
			// no collection set, while CollectLine is tied to first_line.
			MissionList loop_list = mission_list(loop, 1, "LOOP", false,
				mission<CollectItemMission>(loop, "CollectLine", 0, "(Collect \\total " + line_name + "s){Collect \\total " + line_name + " prizes}", 2, 0, 50, 0, 0,
					"m_collection_item_type", ItemBase.ItemType.ITEM_PRIZE, "m_collection_set", first_line),
				mission<UsePowerMission>(loop, "UsePower", 1, "(Use the " + power_name + "){Use the " + power_name + " power}", 1, 15, 0, 0, 10,
					"m_power_to_use", (scene_number == 0) ? BonusManager.BonusTypes.Bomb : BonusManager.BonusTypes.PhaseOut,
					"m_mission_indicator", power_arrow),
				mission<CollectItemMission>(loop, "GrabItems", 2, "(Grab \\total items){Grab any \\total items}", 5, 25, 25, 2, 0,
					"m_collection_item_type", ItemBase.ItemType.ITEM_NONE));

			// the shop missions start when their prerequisites hold, the lowest level first
			GameObject shop = child(missions, "Shop");
			// Each shop mission combines a level requirement (2, 3 or 4) with one or two other
			// checks. BuyJoystick, for example, needs level 3 and a currency minimum of 150.
			MissionList shop_list = mission_list(shop, 2, "PREREQUISITES", false,
				mission<BuyItemMission>(shop, "BuyClaw", 0, "(Buy a claw){Buy a new claw in the shop}", 1, 30, 0, 0, 0,
					"m_shop_item_bought", ShopItem.UnlockType.UNLOCK_CLAW, "m_mission_indicator", shop_arrow,
					"m_prerequisite_list", prerequisites(level(shop, 2),
						add<PurchasingPrerequisite>(child(shop, "BuyClawPurchasing"), "m_shop_item_type", ShopItem.UnlockType.UNLOCK_CLAW, "m_max_number_of_items_purchased", 1))),
				mission<BuyItemMission>(shop, "BuyJoystick", 1, "(Buy a joystick){Buy a joystick in the shop}", 1, 30, 0, 0, 0,
					"m_shop_item_bought", ShopItem.UnlockType.UNLOCK_JOYSTICK, "m_mission_indicator", shop_arrow,
					"m_prerequisite_list", prerequisites(level(shop, 3),
						add<CurrencyPrerequisite>(child(shop, "BuyJoystickCoins"), "m_currency_minimum", 150))),
				mission<BuyItemMission>(shop, "BuyFrame", 2, "(Buy a frame){Buy a machine frame}", 1, 30, 0, 0, 0,
					"m_shop_item_bought", ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES, "m_mission_indicator", shop_arrow,
					"m_prerequisite_list", prerequisites(level(shop, 4),
						add<UnlockedItemPrerequisite>(child(shop, "BuyFrameUnlocked"), "m_shop_item_type", ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES),
						add<ItemPurchasedPrerequisite>(child(shop, "BuyFrameAffordable"), "m_shop_item", first_shop_item(ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES)))));

			// The tutorial and loop lists go into m_mission_loop in that order, while the shop
			// list is kept apart as the prerequisite missions.
			add<MissionSystemPrizeClaw>(missions,
				"m_mission_loop", new List<MissionList> { tutorial_list, loop_list },
				"m_prerequisite_missions", shop_list);

			GameObject achievements = root("AchievementSystem");
			// Each achievement sits on its own child of the AchievementSystem root and has its own
			// target progress, such as 100 coins for Coin Collector.
			add<ItemCollectionAchievement>(child(achievements, "CoinCollector"), "m_name", "Coin Collector", "m_target_progress", 100, "m_item_type", ItemBase.ItemType.ITEM_COIN);
			add<MissionCompleteAchievement>(child(achievements, "MissionAccomplished"), "m_name", "Mission Accomplished", "m_target_progress", 5);
			add<PlayerLevelUpAchievement>(child(achievements, "LevelTen"), "m_name", "Level Ten", "m_target_progress", 10);
			add<BuyShopItemAchievement>(child(achievements, "ClawCollector"), "m_name", "Claw Collector", "m_target_progress", 2, "m_shop_item_type_to_buy", ShopItem.UnlockType.UNLOCK_CLAW);
			add<UsePowerAchievement>(child(achievements, "Bomber"), "m_name", "Bomber", "m_target_progress", 10, "m_bonus_type", BonusManager.BonusTypes.Bomb);
			add<PuzzleCompletionAchievement>(child(achievements, "PuzzleMaster"), "m_name", "Puzzle Master", "m_target_progress", 1, "m_puzzle_index", 0);
			// AchievementSystem is added only after all six achievement children exist.
			add<AchievementSystem>(achievements);
		}

		static MissionList mission_list(GameObject list_object, int identifier, string behavior, bool tutorial, params MissionBase[] missions)
		{
			// MissionListBehavior is non-public, so it is looked up by reflection. Enum.Parse is
			// case-sensitive and throws ArgumentException when the behavior string names no
			// member.
			Type behavior_type = typeof(MissionList).GetNestedType("MissionListBehavior", System.Reflection.BindingFlags.NonPublic);
			return add<MissionList>(list_object,
				"m_mission_list", new List<MissionBase>(missions),
				"m_mission_behavior", Enum.Parse(behavior_type, behavior),
				"m_mission_list_id", identifier,
				"m_tutorial_missions", tutorial);
		}

		/// <summary>
		/// A mission: its id in its list, description, the amount that completes it and its reward (XP, coins, grabs, energy).
		/// </summary>
		static T mission<T>(GameObject list_object, string name, int identifier, string description, int completion,
			int xp, int coins, int grabs, int energy, params object[] fields) where T : MissionBase
		{
			// The base fields are set when the component is added. The type-specific name/value
			// pairs in fields follow through set.
			T mission_component = add<T>(child(list_object, name),
				"m_mission_id", identifier, "m_mission_description", description, "m_completion_amount", completion,
				"m_xp_value", xp, "m_coin_value", coins, "m_grab_value", grabs, "m_energy_value", energy);
			set(mission_component, fields);
			return mission_component;
		}

		static List<MissionPrerequisite> prerequisites(params MissionPrerequisite[] list)
		{
			// The params array is copied into the List that the prerequisite fields take.
			return new List<MissionPrerequisite>(list);
		}

		static LevelPrerequisite level(GameObject list_object, int level_needed)
		{
			// The child is named from the level, so level 2 gives "Level2" under the list object.
			return add<LevelPrerequisite>(child(list_object, "Level" + level_needed), "m_level_prerequisite", level_needed);
		}

		/// <summary>
		/// The machine's first shop item of that kind, once the shop's items are built.
		/// </summary>
		static ShopItem first_shop_item(ShopItem.UnlockType type)
		{
			// FindObjectsOfType returns only active objects, and the order is not defined, so
			// "first" means whichever match it lists first.
			foreach (ShopItem item in UnityEngine.Object.FindObjectsOfType<ShopItem>())
			{
				if (item.get_unlock_type() == type)
				{
					return item;
				}
			}
			// With no matching ShopItem, null is returned and stored in the prerequisite's
			// m_shop_item.
			return null;
		}
	}
}
