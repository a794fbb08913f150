// The powers of the machine scenes: BonusManager with each machine's four powers (as the classes of
// Scripts/Bonus/BonusClasses that BonusManager's inits cast them to), the prize lines' trade-ins, the gems and
// timed boosts the Spawner drops; the machine's cover that the bomb closes; and on the user interface the power
// buttons, the energy and the boost timers that BonusManager's named values show.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		const int POWER_BUTTONS = 4;

		/// <summary>
		/// BonusManager with the machine's four powers, a trade-in reward for each prize line, and the gems' special
		/// bonuses; returns the gems' bonuses, which sit on the gem prefabs.
		/// </summary>
		static BonusItem[] build_bonuses(int scene_number, GameObject prefabs, out BonusItem[] trade_in_items)
		{
			GameObject bonus_manager = root("BonusManager");
			GameObject claw_parent = GameObject.Find("ClawParent");
			GameObject powers = child(bonus_manager, (scene_number == 0) ? "ArcadePowers" : "SpacePowers");
			if (scene_number == 0)
			{
				GameObject bomb = child(prefabs, "BombPrefab");
				add<BonusBomb>(bomb);
				power<BonusItemWithPrefab>(powers, BonusManager.BonusTypes.Bomb, "Bomb", 10, 1,
					"m_bonus_prefabs", nested(typeof(BonusItemWithPrefab), "BonusPrefabContainer",
						"m_type", BonusItemWithPrefab.BonusPrefabTypes.BP_BOMB, "m_prefab", bomb));
				emitter(power<BonusItemWithFloatModifier>(powers, BonusManager.BonusTypes.StrongClaw, "Strong Claw", 15, 2).gameObject, "StrongClawFX");

				// the magnet's hit box hangs under the claw and is switched on while the power is on
				GameObject hit_box = child(claw_parent, "MagnetHitBox");
				hit_box.transform.localPosition = new Vector3(0f, -0.15f, 0f);
				hit_box.tag = "MagnetHitBox";
				box(hit_box, new Vector3(0.8f, 0.4f, 0.8f), true);
				hit_box.SetActive(false);
				emitter(power<BonusItemWithGameObject>(powers, BonusManager.BonusTypes.MagnetClaw, "Magnet Claw", 20, 3,
					"m_bonus_game_object", game_objects(hit_box, BonusItemWithGameObject.BonusGameObjectTypes.BP_MAGNET_HIT_BOX)).gameObject, "MagnetClawFX");

				// the flicked prize flies to the point over the prize box
				power<BonusItemWithGameObject>(powers, BonusManager.BonusTypes.TossPrize, "Flick", 25, 4,
					"m_bonus_game_object", game_objects(GameObject.Find("OverBasket"), BonusItemWithGameObject.BonusGameObjectTypes.BP_DESTINATION));
			}
			else
			{
				GameObject laser = child(powers, "Laser");
				add<LineRenderer>(laser).enabled = false;
				add<Laser>(laser, "m_claw_transform", claw_parent.transform);
				power<BonusItemWithGameObject>(powers, BonusManager.BonusTypes.LaserSight, "Laser Sight", 10, 1,
					"m_bonus_game_object", game_objects(laser, BonusItemWithGameObject.BonusGameObjectTypes.BP_LASER));
				emitter(power<BonusItemWithFloatModifier>(powers, BonusManager.BonusTypes.TractorBeam, "Tractor Beam", 15, 2,
					"m_float_modifiers", floats(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_TRACTOR_STARTING_ACCURACY, 1f)).gameObject, "TractorBeamFX");
				emitter(power<BonusItemWithFloatModifier>(powers, BonusManager.BonusTypes.PhaseOut, "Phase Out", 20, 3,
					"m_float_modifiers", floats(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_BONUS_DURATION, 10f)).gameObject, "PhaseOutFX");
				BonusItem black_hole = power<BonusItemWithFloatModifier>(powers, BonusManager.BonusTypes.BlackHole, "Black Hole", 25, 4,
					"m_float_modifiers", floats(BonusItemWithFloatModifier.BonusFloatModifierTypes.BFM_BONUS_DURATION, 1f));
				child(black_hole.gameObject, "BlackHoleMesh").SetActive(false);
			}

			GameObject trade_ins = child(bonus_manager, (scene_number == 0) ? "ArcadeTradeIns" : "SpaceTradeIns");
			trade_in_items = new BonusItem[PRIZE_LINES[scene_number].Length];
			for (int line = 0; line < trade_in_items.Length; ++line)
			{
				trade_in_items[line] = trade_in(trade_ins, PRIZE_LINES[scene_number][line]);
			}

			// the machine's cover, which the bomb closes for a moment after it exploded
			GameObject machine = GameObject.Find("Machine");
			static_box(machine, "Top", new Vector3(0f, 1.25f, 0f), new Vector3(2f, 0.1f, 2f), false).GetComponent<Collider>().enabled = false;
			static_box(machine, "TopBack", new Vector3(0f, 1f, 1.05f), new Vector3(2f, 0.5f, 0.1f), false).GetComponent<Collider>().enabled = false;
			static_box(machine, "TopLeft", new Vector3(-1.05f, 1f, 0f), new Vector3(0.1f, 0.5f, 2f), false).GetComponent<Collider>().enabled = false;

			// the gems (special items) and the timed boosts, which the claw collects like gems
			BonusItem[] gems =
			{
				gem(prefabs, "BlueGem", BonusManager.BonusTypes.SpecialItemBlue, 50),
				gem(prefabs, "RedGem", BonusManager.BonusTypes.SpecialItemRed, 50),
				gem(prefabs, "PurpleGem", BonusManager.BonusTypes.SpecialItemPurple, 50),
				gem(prefabs, "GreenGem", BonusManager.BonusTypes.SpecialItemGreen, 50),
				gem(prefabs, "WhiteGem", BonusManager.BonusTypes.SpecialItemWhite, 50),
				gem(prefabs, "X2CoinsXP", BonusManager.BonusTypes.X2MoneyAndXP, 10),
				gem(prefabs, "X5CoinsXP", BonusManager.BonusTypes.X5MoneyAndXP, 10),
				gem(prefabs, "X2Energy", BonusManager.BonusTypes.X2Energy, 10),
				gem(prefabs, "GemBoost", BonusManager.BonusTypes.GemBoost, 10),
			};
			add<BonusManager>(bonus_manager,
				(scene_number == 0) ? "m_arcade_powers_parent" : "m_space_powers_parent", powers,
				(scene_number == 0) ? "m_arcade_trade_in_parent" : "m_space_trade_in_parent", trade_ins,
				"m_special_bonuses", gems);
			return gems;
		}

		/// <summary>
		/// The power buttons (BonusManager.power_pressed with the power's index, pressable once its level is reached,
		/// with the power's icon name and the level that unlocks it), the energy and the boost timers, under the user
		/// interface; and the FX objects marked as FXManager's items.
		/// </summary>
		static void build_powers_hud(GameObject ui)
		{
			GameObject hud = child(ui, "Powers");
			BonusItem[] powers = GameObject.Find("BonusManager").transform.GetChild(0).GetComponentsInChildren<BonusItem>(true);
			for (int index = 0; index < POWER_BUTTONS; ++index)
			{
				string power = "Power" + index;
				GameObject power_button = button(hud, power, "BonusManager.power_pressed", index);
				add<ValueVisibilityBinding>(power_button, "m_named_value", power + ".unlocked");
				bound_label(power_button, power + "Icon", power + ".sprite_name", null);
				GameObject locked = child(hud, power + "Locked");
				bound_label(locked, power + "UnlockLevel", power + ".unlock_level", "UNLOCKS AT LEVEL ");
				// the powers' buttons come in the order of their unlock levels, as BonusManager sorts them
				set(powers[index], "m_level_locked_object", locked);
			}
			bound_label(hud, "Energy", "BonusManager.current_energy_num", "ENERGY ");
			bound_label(hud, "MaxEnergy", "BonusManager.current_max_energy", "OF ");

			string[,] timers =
			{
				{ "X2CoinsXPTimer", "2x_coins_xp", "x2 COINS/XP " },
				{ "X5CoinsXPTimer", "5x_coins_xp", "x5 COINS/XP " },
				{ "X2EnergyTimer", "2x_energy", "x2 ENERGY " },
				{ "GemBoostTimer", "gem_boost", "GEM BOOST " },
				{ "FastClawTimer", "fast_claw", "FAST CLAW " },
			};
			for (int timer = 0; timer < timers.GetLength(0); ++timer)
			{
				UILabel label = bound_label(hud, timers[timer, 0], "BonusManager.bonus_timer_" + timers[timer, 1], timers[timer, 2]);
				add<ValueVisibilityBinding>(label.gameObject, "m_named_value", "BonusManager." + timers[timer, 1] + "_active");
			}

			foreach (Transform fx in GameObject.Find("FXManager").transform)
			{
				add<FXItem>(fx.gameObject);
			}
		}

		/// <summary>
		/// A power: its BonusItem class on an object of its name, with its type, name, cost, unlock level and icon.
		/// </summary>
		static T power<T>(GameObject parent, BonusManager.BonusTypes type, string name, int cost, int level, params object[] fields) where T : BonusItem
		{
			T bonus = add<T>(child(parent, name.Replace(" ", "")), "m_bonus_type", type, "m_name", name, "m_cost", cost, "m_level_unlocked", level,
				"m_ngui_sprite_name", "power_" + name.ToLower().Replace(" ", "_"));
			set(bonus, fields);
			return bonus;
		}

		static BonusItem gem(GameObject prefabs, string name, BonusManager.BonusTypes type, int percent_chance)
		{
			ItemBase gem_item = item(prefabs, name, ItemBase.ItemType.ITEM_SPECIAL_ITEM, -1, (int)type, ItemBase.ItemWeight.LIGHT, 5, percent_chance, 1);
			return add<BonusItem>(gem_item.gameObject, "m_bonus_type", type, "m_name", name);
		}

		static Array game_objects(GameObject game_object, BonusItemWithGameObject.BonusGameObjectTypes type)
		{
			return nested(typeof(BonusItemWithGameObject), "BonusGameObjectContainer", "m_game_object", game_object, "m_type", type);
		}

		static Array floats(BonusItemWithFloatModifier.BonusFloatModifierTypes type, float modifier)
		{
			return nested(typeof(BonusItemWithFloatModifier), "FloatModifier", "m_type", type, "m_modifier", modifier);
		}

		/// <summary>
		/// An array of one element of a class nested (privately) in the owner, with those fields.
		/// </summary>
		static Array nested(Type owner, string class_name, params object[] fields)
		{
			Type element_type = owner.GetNestedType(class_name, BindingFlags.NonPublic | BindingFlags.Public);
			Array elements = Array.CreateInstance(element_type, 1);
			object element = System.Activator.CreateInstance(element_type, true);
			set(element, fields);
			elements.SetValue(element, 0);
			return elements;
		}
	}
}
