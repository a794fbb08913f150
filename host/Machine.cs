// The two machine scenes, Clawz_Bedroom (the Arcade machine, scene number 0) and Clawz_Spaceland (the Space
// machine, 1): Main with GameClawz on the camera, the managers that Main.Start looks up, the claw and the box it
// drops prizes into, the joystick, the Spawner's prefabs, the prize lines and puzzles, and the HUD that
// GameUIManager loads from Resources. The machine's floor spans x and z from -1 to 1 at y = 0; the prize box sits
// in the near left corner (x and z below -0.5). The user interface hangs far above the machine, where NGUI's
// camera would show it, so that its button colliders stay out of the machine.
using System;
using UnityEngine;

namespace Host
{
	using Player = UnityEngine.Hosting.Player;

	public static partial class Scenes
	{
		/// <summary>
		/// Prize lines for each machine, indexed by scene number: row 0 is used by Clawz_Bedroom
		/// and row 1 by Clawz_Spaceland. prize_lines reads trade_ins[line] for every line, so
		/// build_bonuses must return at least one trade-in per line.
		/// </summary>
		static readonly string[][] PRIZE_LINES =
		{
			new string[] { "Bear", "DalraTec" },
			new string[] { "Invader", "Spacesuit" },
		};
		/// <summary>
		/// prize_lines casts each index to CollectionSetManager.RarityTypes, so the position of a
		/// name here decides its rarity. Every line gets five prizes, from "Bear Very Common" to
		/// "Bear Very Rare".
		/// </summary>
		static readonly string[] RARITY_NAMES = { "Very Common", "Common", "Uncommon", "Rare", "Very Rare" };
		/// <summary>
		/// Two puzzles of nine pieces for each machine: puzzles() makes 18 piece items, the last
		/// one named ArcadePuzzle1Piece8 in the Arcade machine.
		/// </summary>
		const int PUZZLES = 2;
		const int PUZZLE_PIECES = 9;
		/// <summary>
		/// Number of LevelUpInfo entries; the entry for the last level, 60, carries MAX_LEVEL.
		/// </summary>
		const int LEVELS = 60;

		/// <summary>
		/// Both scenes build the same layout, told apart only by their scene number. The resource
		/// ids registered here ("hud_top", "hud_bottom", "switch_machines_confirmation",
		/// "out_of_grabs") are the ones that build_machine passes to ResourceLoader, GameUIManager
		/// and OutOfConsumablesScreen, so renaming one side means renaming the other.
		/// </summary>
		static void register_machines()
		{
			scene("Clawz_Bedroom", () => build_machine(0));
			scene("Clawz_Spaceland", () => build_machine(1));

			resource("hud_top", "HUD/Top", build_hud_top);
			resource("hud_bottom", "HUD/Bottom", build_hud_bottom);
			resource("switch_machines_confirmation", "Popups/SwitchMachinesConfirmation", () =>
			{
				GameObject popup = new GameObject("SwitchMachinesConfirmation");
				label(popup, "Question", "BACK TO THE MACHINE SELECTION?");
				// The tests tap these button names: confirm leads to scene Clawz_MainScreen, and
				// cancel only closes the popup.
				button(popup, "ConfirmChangeMachine", "Main.change_machine", 0);
				button(popup, "CancelChangeMachine", "GameUIManager.change_machine_cancel", 0);
				return popup;
			});
			resource("out_of_grabs", "Popups/OutOfGrabs", () =>
			{
				GameObject popup = new GameObject("OutOfGrabs");
				label(popup, "Message", "OUT OF GRABS!");
				// The tests tap FreeGrabs, BuyGrabs and DismissOutOfGrabs by these exact names.
				button(popup, "FreeGrabs", "OutOfGrabs.click_free_grabs", 0);
				button(popup, "BuyGrabs", "OutOfGrabs.click_buy_grabs", 0);
				button(popup, "DismissOutOfGrabs", "OutOfGrabs.click_dismiss", 0);
				return popup;
			});
		}

		/// <summary>
		/// Builds a whole machine scene. scene_number 0 picks the Arcade frame, claw, prize lines
		/// and puzzles, and 1 picks the Space ones. The order of steps matters: the floor and prize
		/// box exist before GameClawz, PuzzleManager and FXManager take them, and the gems,
		/// trade-ins and first prizes are made before the Spawner and CollectionSetManager that use
		/// them.
		/// </summary>
		static void build_machine(int scene_number)
		{
			GameObject ui = root("UI");
			ui.transform.position = UI_POSITION;
			GameObject prefabs = root("Prefabs");
			// The templates built under Prefabs stay inactive in the scene, so only their copies
			// take part in play; the tests see these copies by names such as GoldClaw(Clone).
			prefabs.SetActive(false);

			// the machine: floor, prize box, the detector over the box and the catcher of items that fall out
			GameObject machine = root("Machine");
			// The floor is a solid 2 by 0.1 by 2 box centered 0.05 below zero, so its top lies at
			// y 0 and it spans -1 to 1 in x and z. PuzzleManager receives its collider.
			Collider floor = static_box(machine, "Floor", new Vector3(0f, -0.05f, 0f), new Vector3(2f, 0.1f, 2f), false).GetComponent<Collider>();
			// A trigger centered at (-0.75, 0.3, -0.75) with size 0.5, 0.6, 0.5 fills x and z from
			// -1 to -0.5 and y from 0 to 0.6. GameClawz and FXManager both take its transform.
			GameObject prize_box = static_box(machine, "PrizeBox", new Vector3(-0.75f, 0.3f, -0.75f), new Vector3(0.5f, 0.6f, 0.5f), true);
			prize_box.tag = "PrizeBox";
			// A trigger 0.1 tall centered at y 0.65 covers y 0.6 to 0.7, just above the box's top,
			// and at 0.6 wide it overhangs the box by 0.05 on each side.
			static_box(machine, "PrizeStuckDetector", new Vector3(-0.75f, 0.65f, -0.75f), new Vector3(0.6f, 0.1f, 0.6f), true).tag = "PrizeStuckDetector";
			// A 20 by 20 trigger slab centered at y -1 lies well below the floor, so it only meets
			// items that fall off the machine.
			static_box(machine, "ItemCatcher", new Vector3(0f, -1f, 0f), new Vector3(20f, 0.5f, 20f), true);

			// The camera is a child of CameraRotationPoint, placed at (0, 1.5, -2.5). Turning the
			// point swings the view around the machine, and the tests read the point's rotation.
			GameObject rotation_point = root("CameraRotationPoint");
			GameObject main = child(rotation_point, "Main");
			main.transform.position = new Vector3(0f, 1.5f, -2.5f);
			Camera camera = add<Camera>(main);
			main.tag = "MainCamera";

			// The two buttons pass -1 and 1 to Main.rotate_camera; GameClawz receives each one
			// through a ForceDeactivate added to it.
			GameObject rotate_left = button(ui, "RotateLeft", "Main.rotate_camera", -1);
			GameObject rotate_right = button(ui, "RotateRight", "Main.rotate_camera", 1);
			add<GameClawz>(main,
				"m_item_weight_definitions", new GameClawz.ItemWeightDefinitions(),
				"m_cameras", new Camera[] { camera },
				"m_camera_rotation_point", rotation_point,
				"m_camera_rotation_left_object", add<ForceDeactivate>(rotate_left),
				"m_camera_rotation_right_object", add<ForceDeactivate>(rotate_right),
				"m_prize_box_transform", prize_box.transform);
			// Main sits on the camera object next to GameClawz and gets the number of the machine
			// this scene shows.
			add<Main>(main, "m_scene_number", scene_number);

			add<global::Player>(root("Player"));
			// LevelManager gets the 60 level entries from levels() and the reward display names
			// from level_up_rewards().
			add<LevelManager>(root("LevelManager"), "m_level_up_info", levels(), "m_level_up_display_hookups", level_up_rewards());
			add<ScalabilityManager>(root("ScalabilityManager"));
			build_sound_manager();
			GameObject frames = root("MachineFrames");
			// The default frame stands in the scene under MachineFrames and matches the machine;
			// the Gold and Neon frames are inactive templates under Prefabs.
			add<MachineFrameManager>(root("MachineFrameManager"),
				"m_default_machine_frame", machine_frame(frames, (scene_number == 0) ? "Arcade Frame" : "Space Frame"),
				"m_unlockable_machine_frames", new MachineFrame[] { machine_frame(prefabs, "Gold Frame"), machine_frame(prefabs, "Neon Frame") });
			add<PuzzleFrameManager>(root("PuzzleFrameManager"), "m_puzzle_frame_resource_ids", new ResourceID[] { new ResourceID("puzzle_frame_0"), new ResourceID("puzzle_frame_1") });
			build_shop(ui, scene_number);
			add<PrizesScreen>(root("PrizesScreen"));
			add<HelpTipManager>(root("HelpTipManager"), "m_tip_prefab", new ResourceID("help_tip"));

			build_claw(scene_number, prefabs, machine);
			build_joysticks(prefabs);
			BonusItem[] trade_ins;
			// build_bonuses returns the gem items, and through trade_ins one trade-in bonus per
			// prize line.
			BonusItem[] gems = build_bonuses(scene_number, prefabs, out trade_ins);
			ItemBase[] first_prizes;
			// first_prizes receives each line's rarity-0 prize for the Spawner's first layout. The
			// returned object also carries the CollectionSetManager and goes to build_missions.
			GameObject prize_line_sets = prize_lines(scene_number, prefabs, trade_ins, out first_prizes);
			build_spawner(prefabs, gems, first_prizes);
			// Bronze gives two trade-in tiers and Silver three, both with a roll delta of 100;
			// each trade-in made by trade_in holds three reward tiers.
			add<CollectionSetManager>(prize_line_sets, "m_trade_in_ranks", new CollectionSetManager.TradeInRank[] { trade_in_rank("Bronze", 2), trade_in_rank("Silver", 3) });
			add<PuzzleManager>(root("PuzzleManager"), "m_puzzle_roots", puzzles(scene_number, prefabs), "m_floor_collider", floor);

			GameObject fx = root("FXManager");
			add<FXManager>(fx,
				"m_puzzle_fx", emitter(fx, "PuzzleFX"), "m_level_fx", emitter(fx, "LevelFX"),
				"m_item_collected_fx", emitter(fx, "ItemCollectedFX"), "m_coin_collected_fx", emitter(fx, "CoinCollectedFX"),
				"m_special_item_fx", emitter(fx, "SpecialItemFX"), "m_explosion_fx", emitter(fx, "ExplosionFX"),
				"m_heavy_pickup_fx", emitter(fx, "HeavyPickupFX"), "m_very_heavy_pickup_fx", emitter(fx, "VeryHeavyPickupFX"),
				"m_center_position", fx.transform, "m_item_collected_position", prize_box.transform);

			// The timer template lies under the inactive Prefabs, with Name and Time text meshes.
			// The TimerSystem's own transform becomes m_timer_position, which is set after the add
			// because it needs the component just made.
			GameObject timer_prefab = child(prefabs, "Timer");
			TimerSystem timers = add<TimerSystem>(child(ui, "Timers"),
				"m_timer_prefab", add<TimerItem>(timer_prefab,
					"m_name_text_mesh", add<TextMesh>(child(timer_prefab, "Name")), "m_timer_text_mesh", add<TextMesh>(child(timer_prefab, "Time"))));
			set(timers, "m_timer_position", timers.transform);

			build_missions(scene_number, ui, prefabs, prize_line_sets);
			build_powers_hud(ui);
			build_rewards(ui);
			build_options(ui, prefabs);
			build_prizes(ui);

			// Loaders for the two HUD parts and the switch-machines popup, by the ids registered
			// in register_machines; only the popup's loader unloads on the hardware back button.
			GameObject loaders = child(ui, "Loaders");
			add<ResourceLoader>(child(loaders, "HudTopLoader"), "m_resource_id", new ResourceID("hud_top"));
			add<ResourceLoader>(child(loaders, "HudBottomLoader"), "m_resource_id", new ResourceID("hud_bottom"));
			add<ResourceLoader>(child(loaders, "SwitchMachinesConfirmationLoader"), "m_resource_id", new ResourceID("switch_machines_confirmation"),
				"m_unload_on_hardware_back", true);
			add<GameUIManager>(root("GameUIManager"),
				"m_hud_top_resource_id", new ResourceID("hud_top"),
				"m_hud_bottom_resource_id", new ResourceID("hud_bottom"),
				"m_switch_machines_confirmation_resource_id", new ResourceID("switch_machines_confirmation"),
				"m_options_menu_resource_id", new ResourceID("options_menu"),
				"m_help_screen_resource_id", new ResourceID("help_screen"),
				"m_prize_screen_resource_id", new ResourceID("prize_screen"),
				"m_timer_system", timers);
			// The out-of-grabs popup that the tests open by tapping Grab with zero grabs left.
			add<OutOfConsumablesScreen>(child(ui, "OutOfConsumablesScreen"), "m_popup_resource", new ResourceID("out_of_grabs"));
		}

		/// <summary>
		/// The crane (PrizeClawManager) over the machine, the claw parent hanging from the rope, the default claw and
		/// two claws to unlock; the claw's collider is the trigger that tags the items it touches.
		/// </summary>
		static void build_claw(int scene_number, GameObject prefabs, GameObject machine)
		{
			GameObject crane = root("PrizeClawManager");
			// The crane hangs at x 0.3, z 0.3, over the spot where build_spawner lays the first
			// prize, so a grab without moving lands on that prize.
			crane.transform.position = new Vector3(0.3f, 0.95f, 0.3f);
			GameObject claw_parent = child(crane, "ClawParent");
			// Kinematic bodies without gravity: physics never moves the claw parent or the three
			// rope segments, so they only go where the crane and the scripts put them.
			hanging_body(claw_parent);
			GameObject rope = child(crane, "Rope");
			for (int segment = 0; segment < 3; ++segment)
			{
				hanging_body(child(rope, "Segment" + segment));
			}
			// The machine's own claw gets identifier 0 and rank 1, and the rope draws to its
			// attachment point.
			PrizeClaw default_claw = claw(claw_parent, (scene_number == 0) ? "ArcadeClaw" : "SpaceClaw", 0, 1);
			add<RopeDraw>(rope, "m_attachment_point", default_claw.get_rope_attachment_point());

			// Unlockable claws are inactive templates: GoldClaw with identifier 1 and rank 2,
			// TitanClaw with identifier 2 and rank 3.
			PrizeClaw[] unlockable = { claw(prefabs, "GoldClaw", 1, 2), claw(prefabs, "TitanClaw", 2, 3) };
			// The FarRight and NearLeft markers lie 0.1 inside the floor's edges at the crane's
			// height of 0.95, and OverBasket sits over the prize box's center. Strength and coin
			// increase have five rank values each, and there are three first-grab modifiers.
			add<PrizeClawManager>(crane,
				"m_machine_default_claw", default_claw,
				"m_unlockable_prize_claws", unlockable,
				"m_rope", rope.GetComponent<RopeDraw>(),
				"m_far_right", marker(machine, "FarRight", new Vector3(0.9f, 0.95f, 0.9f)).transform,
				"m_near_left", marker(machine, "NearLeft", new Vector3(-0.9f, 0.95f, -0.9f)).transform,
				"m_over_basket", marker(machine, "OverBasket", new Vector3(-0.75f, 0.95f, -0.75f)).transform,
				"m_claw_parent", claw_parent.transform,
				"m_first_grabs_modifiers", new float[] { 2.0f, 2.0f, 1.5f },
				"m_strength_rank_values", new float[] { 1000f, 1200f, 1400f, 1600f, 1800f },
				"m_coin_increase_rank_values", new float[] { 0f, 10f, 20f, 30f, 40f });
		}

		/// <summary>
		/// A claw object tagged Claw with a 0.3 trigger box, a grab point 0.1 below its center and
		/// a rope attachment 0.15 above it, at the top of the box. All three of its stats share the
		/// one rank.
		/// </summary>
		static PrizeClaw claw(GameObject parent, string name, int identifier, int rank)
		{
			GameObject claw_object = child(parent, name);
			claw_object.tag = "Claw";
			box(claw_object, new Vector3(0.3f, 0.3f, 0.3f), true);
			PrizeClaw.Stat strength = new PrizeClaw.Stat { Name = "Strength", Rank = rank };
			PrizeClaw.Stat coin_increase = new PrizeClaw.Stat { Name = "Coin Increase", Rank = rank };
			PrizeClaw.Stat stability = new PrizeClaw.Stat { Name = "Stability", Rank = rank };
			// Clip lengths: open, close and open_full last 0.5 each, and shut lasts 0.25.
			return add<PrizeClaw>(claw_object,
				"m_animation", animation(claw_object, "open", 0.5f, "close", 0.5f, "shut", 0.25f, "open_full", 0.5f),
				"m_grab_position", marker(claw_object, "GrabPosition", new Vector3(0f, -0.1f, 0f)).transform,
				"m_rope_attachment_point", marker(claw_object, "RopeAttachment", new Vector3(0f, 0.15f, 0f)).transform,
				"m_identifier", identifier,
				"m_strength", strength, "m_coin_increase", coin_increase, "m_stability", stability);
		}

		/// <summary>
		/// The joystick: JoystickParent turns with the touches and shows a copy of the current joystick's object; the
		/// joystick of each machine and two joysticks to unlock for each machine lie in the prefabs.
		/// </summary>
		static void build_joysticks(GameObject prefabs)
		{
			GameObject parent = root("JoystickParent");
			add<JoystickParent>(parent);
			add<ValueObjectBinding>(parent, "m_named_value", "JoystickManager.current_joystick");
			// Each machine gets a default joystick at rank 1 and two unlockables at ranks 2 and 3.
			// Each rank value array has three entries, one per rank in use; for example energy
			// regen goes 6, 5, 4.
			add<JoystickManager>(root("JoystickManager"),
				"m_default_arcade_joystick", joystick(prefabs, "ArcadeJoystick", 1),
				"m_unlockable_arcade_joysticks", new Joystick[] { joystick(prefabs, "ProJoystick", 2), joystick(prefabs, "MasterJoystick", 3) },
				"m_default_space_joystick", joystick(prefabs, "SpaceJoystick", 1),
				"m_unlockable_space_joysticks", new Joystick[] { joystick(prefabs, "PlasmaJoystick", 2), joystick(prefabs, "QuantumJoystick", 3) },
				"m_accuracy_rank_values", new float[] { 1.0f, 1.1f, 1.2f },
				"m_xp_increase_rank_values", new float[] { 0f, 10f, 20f },
				"m_energy_regen_rank_values", new float[] { 6f, 5f, 4f });
		}

		// the Joystick sits on the stick, under the joystick's object: the claw's results name the joystick by that object
		static Joystick joystick(GameObject parent, string name, int rank)
		{
			// The stats sit on the Stick child, while m_joystick_object points back at the named
			// object, whose name a grab reports (Joystick=ProJoystick in the tests).
			GameObject joystick_object = child(parent, name);
			return add<Joystick>(child(joystick_object, "Stick"),
				"m_accuracy", new Joystick.Stat { Name = "Accuracy", Rank = rank },
				"m_xp_increase", new Joystick.Stat { Name = "XP Increase", Rank = rank },
				"m_energy_regen", new Joystick.Stat { Name = "Energy Regen", Rank = rank },
				"m_joystick_object", joystick_object);
		}

		/// <summary>
		/// A trade-in bonus for one prize line. Its three reward tiers are of the nonpublic
		/// BonusRewardTier type, so they are made and filled by reflection. Tier 0 gives 100
		/// currency, tier 1 gives 10 consumables and tier 2 gives 20 energy, none with an item to
		/// spawn.
		/// </summary>
		static BonusItemWithGenericReward trade_in(GameObject parent, string line)
		{
			Type tier_type = typeof(BonusItemWithGenericReward).GetNestedType("BonusRewardTier", System.Reflection.BindingFlags.NonPublic);
			Array tiers = Array.CreateInstance(tier_type, 3);
			string[] rewards = { "m_currency_amount", "m_consumable_amount", "m_energy_amount" };
			int[] amounts = { 100, 10, 20 };
			for (int tier = 0; tier < tiers.Length; ++tier)
			{
				object reward = System.Activator.CreateInstance(tier_type);
				set(reward, "m_spawn_item_type", ItemBase.ItemType.ITEM_NONE, rewards[tier], amounts[tier]);
				tiers.SetValue(reward, tier);
			}
			return add<BonusItemWithGenericReward>(child(parent, line + "TradeIn"),
				"m_bonus_type", BonusManager.BonusTypes.GenericRewards, "m_name", line + " Trade-In", "m_reward_tiers", tiers);
		}

		/// <summary>
		/// The Spawner with the coin and gem prefabs, and the machine's first layout: a prize of the first line right under the claw,
		/// a prize of the second line and coins around it.
		/// </summary>
		static void build_spawner(GameObject prefabs, BonusItem[] gems, ItemBase[] prizes)
		{
			GameObject spawner = root("Spawner");
			spawner.tag = "Spawner";
			// Coin1 has a 70 percent chance, Coin5 25 and Coin10 5, the last only from level 5;
			// the three chances add up to 100.
			ItemBase[] coins =
			{
				coin(prefabs, 1, 70, 1),
				coin(prefabs, 5, 25, 1),
				coin(prefabs, 10, 5, 5),
			};
			// The Spawner takes the gems as plain game objects, in the same order.
			GameObject[] special_items = new GameObject[gems.Length];
			for (int index = 0; index < gems.Length; ++index)
			{
				special_items[index] = gems[index].gameObject;
			}
			// The first prize lies under the crane at 0.3, 0.3 and the second at 0.7, 0.7, with a
			// Coin5 between them at 0.7, 0.3, a Coin1 at -0.2, 0.6 and another Coin5 at 0.6, -0.2.
			// New items come from the spawn point 1.0 above the crane's spot, with a cap of 12
			// spawns and 4 prizes.
			add<Spawner>(spawner,
				"m_coins", coins,
				"m_special_items", special_items,
				"m_initial_layout", new Spawner.LayoutItem[]
				{
					layout(prizes[0], 0.3f, 0.3f),
					layout(prizes[1], 0.7f, 0.7f),
					layout(coins[1], 0.7f, 0.3f),
					layout(coins[0], -0.2f, 0.6f),
					layout(coins[1], 0.6f, -0.2f),
				},
				"m_spawn_point", marker(spawner, "SpawnPoint", new Vector3(0.3f, 1.0f, 0.3f)).transform,
				"m_spawn_area", new Vector3(0.5f, 0f, 0.5f),
				"m_max_number_of_spawns", 12,
				"m_max_prizes", 4);
		}

		/// <summary>
		/// Layout items sit at y 0.1, unrotated, so a 0.2 item box rests on the floor's top at y 0.
		/// </summary>
		static Spawner.LayoutItem layout(ItemBase prefab, float x, float z)
		{
			return new Spawner.LayoutItem { prefab = prefab, position = new Vector3(x, 0.1f, z), rotation = Vector3.zero };
		}

		static ItemBase coin(GameObject prefabs, int value, int percent_chance, int level_unlocked)
		{
			// A coin's identifier is its value and its collection is -1. Coins are very light,
			// give 1 XP and are collected at the top.
			return item(prefabs, "Coin" + value, ItemBase.ItemType.ITEM_COIN, -1, value, ItemBase.ItemWeight.VERY_LIGHT, 1, percent_chance, level_unlocked, true);
		}

		/// <summary>
		/// An item prefab: a box of 0.2 with a rigidbody, and its ItemBase.
		/// </summary>
		static ItemBase item(GameObject prefabs, string name, ItemBase.ItemType type, int collection, int identifier,
			ItemBase.ItemWeight weight, int xp, int percent_chance, int level_unlocked, bool collected_at_top = false)
		{
			GameObject item_object = child(prefabs, name);
			// A solid 0.2 box with a rigidbody that physics moves, so items fall, stack and can be
			// knocked about.
			box(item_object, new Vector3(0.2f, 0.2f, 0.2f), false);
			add<Rigidbody>(item_object);
			return add<ItemBase>(item_object,
				"m_item_type", type, "m_collection_identifier", collection, "m_item_identifier", identifier,
				"m_item_weight", weight, "m_xp_value", xp, "m_percent_chance", percent_chance,
				"m_level_unlocked", level_unlocked, "m_collected_at_top", collected_at_top);
		}

		/// <summary>
		/// CollectionSetManager's object with the machine's prize lines, each a CollectionSet with a prize of each rarity.
		/// </summary>
		static GameObject prize_lines(int scene_number, GameObject prefabs, BonusItem[] trade_ins, out ItemBase[] first_prizes)
		{
			GameObject manager = root("CollectionSetManager");
			// Only scene numbers 0 and 1 index PRIZE_LINES.
			string[] lines = PRIZE_LINES[scene_number];
			first_prizes = new ItemBase[lines.Length];
			for (int line = 0; line < lines.Length; ++line)
			{
				GameObject set_object = child(manager, lines[line]);
				for (int rarity = 0; rarity < RARITY_NAMES.Length; ++rarity)
				{
					string name = lines[line] + " " + RARITY_NAMES[rarity];
					// Object names drop the spaces, so "Bear Very Common" becomes BearVeryCommon,
					// the name that grabs report. The weight follows the rarity, capped at
					// VERY_HEAVY, and the XP is 5 times (rarity + 1): 5 for Very Common up to 25
					// for Very Rare, the 5 that the first test expects.
					ItemBase prize_item = item(prefabs, name.Replace(" ", ""), ItemBase.ItemType.ITEM_PRIZE, line, rarity,
						(ItemBase.ItemWeight)Math.Min(rarity, (int)ItemBase.ItemWeight.VERY_HEAVY), 5 * (rarity + 1), 100, 1);
					if (rarity == 0)
					{
						first_prizes[line] = prize_item;
					}
					// The Prize object also drops the spaces from its name but keeps the spaced
					// name as its name and description.
					add<Prize>(child(set_object, name.Replace(" ", "")),
						"m_item_base", prize_item, "m_rarity", (CollectionSetManager.RarityTypes)rarity, "m_name", name, "m_description", name);
				}
				// The first line (Bear or Invader) is the light set and has the first display
				// priority. Resource ids follow the line's name, e.g. prizes_Bear and
				// trade_in_reward_Bear, and each line's trade-in gets the shared TRADE_IN_REWARDS
				// description.
				add<CollectionSet>(set_object,
					"m_name", lines[line], "m_variable_name", lines[line],
					"m_associated_bonus", trade_ins[line], "m_display_priority", line, "m_is_light_set", line == 0,
					"m_prize_screen_arrangement_resource_id", new ResourceID("prizes_" + lines[line]),
					"m_prize_screen_trade_in_reward_info_resource_id", new ResourceID("trade_in_reward_" + lines[line]));
				set(trade_ins[line], "m_custom_description", TRADE_IN_REWARDS);
			}
			return manager;
		}

		static CollectionSetManager.TradeInRank trade_in_rank(string name, int tiers)
		{
			return new CollectionSetManager.TradeInRank { m_rank_name = name, m_num_trade_in_tiers = tiers, m_roll_delta = 100f };
		}

		/// <summary>
		/// The machine's puzzles: each a root holding its pieces, each piece with the item prefab it drops as.
		/// </summary>
		static PuzzleManager.PuzzleRootDefinition[] puzzles(int scene_number, GameObject prefabs)
		{
			GameObject puzzle_parent = root("Puzzles");
			// Each piece is an ITEM_PUZZLE item whose collection is the puzzle index and whose
			// identifier is the piece index; it is light, worth 10 XP, with a chance of 100 from
			// level 1.
			PuzzleManager.PuzzleRootDefinition[] definitions = new PuzzleManager.PuzzleRootDefinition[PUZZLES];
			for (int puzzle = 0; puzzle < PUZZLES; ++puzzle)
			{
				string name = ((scene_number == 0) ? "ArcadePuzzle" : "SpacePuzzle") + puzzle;
				GameObject puzzle_root = child(puzzle_parent, name);
				for (int piece = 0; piece < PUZZLE_PIECES; ++piece)
				{
					ItemBase piece_item = item(prefabs, name + "Piece" + piece, ItemBase.ItemType.ITEM_PUZZLE, puzzle, piece, ItemBase.ItemWeight.LIGHT, 10, 100, 1);
					add<PuzzlePiece>(child(puzzle_root, "Piece" + piece), "m_index", piece, "m_item_base", piece_item);
				}
				puzzle_reward(puzzle_root);
				definitions[puzzle] = new PuzzleManager.PuzzleRootDefinition { puzzle_root = puzzle_root, index = puzzle, puzzle_name = name,
					m_puzzle_widget_resource_id = new ResourceID(puzzle_widget_id(scene_number, puzzle)) };
			}
			// The frame object shows PuzzleFrameManager's current frame for this machine.
			add<ValueObjectBinding>(child(puzzle_parent, "PuzzleFrame"), "m_named_value",
				(scene_number == 0) ? "PuzzleFrameManager.CurrentArcadeFrame" : "PuzzleFrameManager.CurrentSpaceFrame");
			return definitions;
		}

		/// <summary>
		/// LevelManager's levels: the XP to the next level grows by 10 a level; each level up gives coins, grabs,
		/// energy, more energy or a prize in turn, level 50 unlocks the Space machine, and the last is the cap.
		/// </summary>
		static Array levels()
		{
			// LevelUpInfo is nonpublic, so each entry is made and filled by reflection, and the
			// field names here must match its fields.
			Type info_type = typeof(LevelManager).GetNestedType("LevelUpInfo", System.Reflection.BindingFlags.NonPublic);
			Array infos = Array.CreateInstance(info_type, LEVELS);
			LevelManager.LevelUpRewards[] rewards =
			{
				LevelManager.LevelUpRewards.COINS, LevelManager.LevelUpRewards.GRABS, LevelManager.LevelUpRewards.ENERGY,
				LevelManager.LevelUpRewards.MAX_ENERGY, LevelManager.LevelUpRewards.SPAWN_A_PRIZE,
			};
			int[] amounts = { 50, 10, 20, 5, 1 };
			for (int level = 1; level <= LEVELS; ++level)
			{
				object info = System.Activator.CreateInstance(info_type);
				// Rewards cycle every five levels: level 1 gives 50 coins, 2 gives 10 grabs, 3
				// gives 20 energy, 4 gives 5 max energy, 5 gives 1 prize, and level 6 gives coins
				// again.
				int reward = (level - 1) % rewards.Length;
				// The XP to the next level is 10 times the level, so 10 at level 1 and 490 at
				// level 49. Level 49's entry, whose 490 XP lead to level 50, carries
				// UNLOCK_MACHINE_TWO instead, and level 60 carries MAX_LEVEL; both keep the amount
				// of their cycle slot, 5 and 1.
				LevelManager.LevelUpRewards bonus = (level == 49) ? LevelManager.LevelUpRewards.UNLOCK_MACHINE_TWO
					: (level == LEVELS) ? LevelManager.LevelUpRewards.MAX_LEVEL : rewards[reward];
				set(info, "level_reward_bonus", bonus, "xp_to_next_level", 10f * level, "amount_gained_if_applicable", amounts[reward]);
				infos.SetValue(info, level - 1);
			}
			return infos;
		}

		/// <summary>
		/// How LevelManager names each level-up reward.
		/// </summary>
		static Array level_up_rewards()
		{
			// Each index is cast to LevelUpRewards, so the eight names must follow the enum's
			// order from COINS to MAX_LEVEL.
			Type info_type = typeof(LevelManager).GetNestedType("LevelUpItemInfo", System.Reflection.BindingFlags.NonPublic);
			string[] names = { "COINS", "GRABS", "ENERGY", "MAX ENERGY", "A PRIZE", "A PUZZLE PIECE", "SPACE MACHINE", "MAX LEVEL" };
			Array infos = Array.CreateInstance(info_type, names.Length);
			for (int reward = 0; reward < names.Length; ++reward)
			{
				object info = System.Activator.CreateInstance(info_type);
				set(info, "level_reward_bonus", (LevelManager.LevelUpRewards)reward, "display_reward_name", names[reward], "display_sprite_name", "");
				infos.SetValue(info, reward);
			}
			return infos;
		}

		static MachineFrame machine_frame(GameObject parent, string name)
		{
			// The object's name drops the spaces while the frame keeps them: "Gold Frame" lives on
			// the object GoldFrame.
			return add<MachineFrame>(child(parent, name.Replace(" ", "")), "m_machine_frame_name", name);
		}

		//----------------------------------------------------------------------------------------------
		// the HUD

		static GameObject build_hud_top()
		{
			GameObject hud = new GameObject("HudTop");
			// Each label shows a named value after its prefix, which the tests read as "GRABS 19"
			// and "LEVEL 50".
			bound_label(hud, "Coins", "Player.current_coins", "COINS ");
			bound_label(hud, "Grabs", "Player.current_grabs", "GRABS ");
			bound_label(hud, "GrabsTimer", "Resources.grabs_timer", "NEXT GRAB IN ");
			bound_label(hud, "Level", "Player.current_level", "LEVEL ");
			bound_label(hud, "XP", "Player.current_xp", "XP ");
			bound_label(hud, "XPToNextLevel", "Player.xp_to_next_level", "NEXT LEVEL AT ");
			button(hud, "ChangeMachine", "GameUIManager.change_machine", 0);
			return hud;
		}

		static GameObject build_hud_bottom()
		{
			GameObject hud = new GameObject("HudBottom");
			// The bottom HUD holds only the Grab button that drops the claw, the one the tests
			// tap.
			button(hud, "Grab", "PrizeClawManager.drop_claw", 0);
			return hud;
		}

		//----------------------------------------------------------------------------------------------
		// building blocks of the machine

		static GameObject static_box(GameObject parent, string name, Vector3 position, Vector3 size, bool trigger)
		{
			// Sets the world position, unlike marker, which sets the local one under its parent.
			GameObject box_object = child(parent, name);
			box_object.transform.position = position;
			box(box_object, size, trigger);
			return box_object;
		}

		static BoxCollider box(GameObject box_object, Vector3 size, bool trigger)
		{
			BoxCollider collider = add<BoxCollider>(box_object);
			collider.size = size;
			collider.isTrigger = trigger;
			return collider;
		}

		// a body of the claw's rope, which hangs from the crane and moves with it
		static void hanging_body(GameObject body_object)
		{
			Rigidbody body = add<Rigidbody>(body_object);
			body.useGravity = false;
			body.isKinematic = true;
		}

		static GameObject marker(GameObject parent, string name, Vector3 local_position)
		{
			GameObject marker_object = child(parent, name);
			marker_object.transform.localPosition = local_position;
			return marker_object;
		}

		/// <summary>
		/// A legacy Animation with clips of those names and lengths, given as name, length, name, length ...
		/// </summary>
		static Animation animation(GameObject animated, params object[] clips)
		{
			Animation animation_component = add<Animation>(animated);
			// Reaches the Animation's nonpublic m_states list by reflection and adds one state per
			// clip, since the clips here exist only as names and lengths.
			System.Collections.IList states = (System.Collections.IList)typeof(Animation)
				.GetField("m_states", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(animation_component);
			// Reads name and length in pairs, and a trailing name without a length is skipped; the
			// four pairs that claw passes give four states.
			for (int index = 0; index + 1 < clips.Length; index += 2)
			{
				AnimationClip clip = new AnimationClip();
				clip.name = (string)clips[index];
				clip.length = (float)clips[index + 1];
				// AnimationState is created through its nonpublic constructor, and its name and
				// clip are set through their stored fields.
				AnimationState state = (AnimationState)System.Activator.CreateInstance(typeof(AnimationState), true);
				set(state, "<name>k__BackingField", clip.name, "<clip>k__BackingField", clip);
				states.Add(state);
			}
			return animation_component;
		}

		/// <summary>
		/// Each FX slot is an object carrying a ParticleEmitter, and FXManager gets the object.
		/// </summary>
		static GameObject emitter(GameObject parent, string name)
		{
			GameObject fx = child(parent, name);
			add<ParticleEmitter>(fx);
			return fx;
		}
	}
}
