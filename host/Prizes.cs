// The prize lines and puzzles of the machines: the Prizes screen that GameUIManager loads (PrizeScreenUI with a
// WidgetPrizeline row for each prize line, and the puzzle tab), the prize arrangements and trade-in rewards its rows
// show, the puzzle widgets and the puzzle frames (the trade-in's confirmation is the shop's ConfirmationPopup).
using System;
using UnityEngine;

namespace Host
{
	using Player = UnityEngine.Hosting.Player;

	public static partial class Scenes
	{
		/// <summary>
		/// Joined into a single label by the trade-in reward resources, e.g. "TRADE-IN REWARDS: 100
		/// COINS, THEN 10 GRABS, THEN 20 ENERGY"; every prize line shows the same text.
		/// </summary>
		static readonly string[] TRADE_IN_REWARDS = { "100 COINS", "10 GRABS", "20 ENERGY" };
		/// <summary>
		/// A frame's index becomes its resource id ("puzzle_frame_0" for the wood frame) and its
		/// spaceless name becomes the path ("PuzzleFrames/WoodPuzzleFrame"); the strings match the
		/// names of the shop's puzzle frame items, whose item indices are 0 and 1 in the same
		/// order.
		/// </summary>
		static readonly string[] PUZZLE_FRAMES = { "Wood Puzzle Frame", "Star Puzzle Frame" };

		/// <summary>
		/// Registers the Prizes screen, then for each machine an arrangement and a trade-in reward
		/// per prize line plus its puzzle widgets, and last the puzzle frames, which sit outside
		/// the machine loop so both machines share them.
		/// </summary>
		static void register_prizes()
		{
			resource("prize_screen", "Screens/PrizeScreen", build_prize_screen);
			for (int machine = 0; machine < PRIZE_LINES.Length; ++machine)
			{
				foreach (string line in PRIZE_LINES[machine])
				{
					// Each builder lambda captures this per-iteration copy, so every resource
					// builds with its own line's name.
					string prize_line = line;
					// For a line named X the id is "prizes_X" and the path "PrizeLines/X"; the
					// object holds one label per rarity, each reading the line's name followed by
					// that rarity's name.
					resource("prizes_" + prize_line, "PrizeLines/" + prize_line, () =>
					{
						GameObject arrangement = new GameObject(prize_line + "Prizes");
						for (int rarity = 0; rarity < RARITY_NAMES.Length; ++rarity)
						{
							label(arrangement, "Prize" + rarity, prize_line + " " + RARITY_NAMES[rarity]);
						}
						return arrangement;
					});
					// Shares the line's folder with a "TradeIn" suffix, so "PrizeLines/X" and
					// "PrizeLines/XTradeIn" stay distinct.
					resource("trade_in_reward_" + prize_line, "PrizeLines/" + prize_line + "TradeIn", () =>
					{
						GameObject reward = new GameObject(prize_line + "TradeInReward");
						label(reward, "Rewards", "TRADE-IN REWARDS: " + string.Join(", THEN ", TRADE_IN_REWARDS));
						return reward;
					});
				}
				for (int puzzle = 0; puzzle < PUZZLES; ++puzzle)
				{
					// Machine 0 gives "Arcade" and any other machine "Space"; puzzles count from 1
					// in the name, so machine 0's puzzle 0 becomes "Arcade Puzzle 1", at path
					// "Puzzles/ArcadePuzzle1", with id "puzzle_widget_0_0" and label "ARCADE
					// PUZZLE 1".
					string name = ((machine == 0) ? "Arcade" : "Space") + " Puzzle " + (puzzle + 1);
					resource(puzzle_widget_id(machine, puzzle), "Puzzles/" + name.Replace(" ", ""), () =>
					{
						GameObject widget = new GameObject(name.Replace(" ", ""));
						label(widget, "PuzzleName", name.ToUpperInvariant());
						return widget;
					});
				}
			}
			for (int frame = 0; frame < PUZZLE_FRAMES.Length; ++frame)
			{
				string name = PUZZLE_FRAMES[frame];
				resource("puzzle_frame_" + frame, "PuzzleFrames/" + name.Replace(" ", ""), () =>
				{
					GameObject frame_object = new GameObject(name.Replace(" ", ""));
					label(frame_object, "FrameName", name.ToUpperInvariant());
					return frame_object;
				});
			}
		}

		/// <summary>
		/// The machine's button that opens the Prizes screen, and the screen's loader.
		/// </summary>
		static void build_prizes(GameObject ui)
		{
			button(ui, "OpenPrizes", "GameUIManager.open_prize_screen", 0);
			// The loader loads the screen as a screen and unloads it again on the hardware back
			// button.
			add<ResourceLoader>(child(ui, "PrizeScreenLoader"), "m_resource_id", new ResourceID("prize_screen"),
				"m_is_screen", true, "m_unload_on_hardware_back", true);
		}

		/// <summary>
		/// The one place the widget id is formed, so registration and any lookup agree: machine 1,
		/// puzzle 2 gives "puzzle_widget_1_2".
		/// </summary>
		static string puzzle_widget_id(int machine, int puzzle)
		{
			return "puzzle_widget_" + machine + "_" + puzzle;
		}

		static BonusItemWithGenericReward puzzle_reward(GameObject puzzle_root)
		{
			// Builds two reward tiers of the privately nested BonusRewardTier class: tier 0 sets
			// m_consumable_amount to 25 and tier 1 m_currency_amount to 250, both with no spawned
			// item; rewards and amounts are read by tier index, so a third tier needs an entry in
			// both arrays.
			Type tier_type = typeof(BonusItemWithGenericReward).GetNestedType("BonusRewardTier", System.Reflection.BindingFlags.NonPublic);
			Array tiers = Array.CreateInstance(tier_type, 2);
			string[] rewards = { "m_consumable_amount", "m_currency_amount" };
			int[] amounts = { 25, 250 };
			for (int tier = 0; tier < tiers.Length; ++tier)
			{
				object reward = System.Activator.CreateInstance(tier_type);
				set(reward, "m_spawn_item_type", ItemBase.ItemType.ITEM_NONE, rewards[tier], amounts[tier]);
				tiers.SetValue(reward, tier);
			}
			return add<BonusItemWithGenericReward>(puzzle_root,
				"m_bonus_type", BonusManager.BonusTypes.GenericRewards, "m_name", puzzle_root.name + " Reward", "m_reward_tiers", tiers);
		}

		/// <summary>
		/// The Prizes screen: the tabs, a row for each prize line (as many rows as a machine has lines) and the puzzle tab.
		/// </summary>
		static GameObject build_prize_screen()
		{
			GameObject screen = new GameObject("PrizeScreen");
			// The tab buttons pass the TabType as an int, the same value the pages compare
			// PrizeScreenUI.current_tab against.
			button(screen, "PrizesTab", "PrizeScreen.change_tab", (int)PrizeScreenUI.TabType.Prizes);
			button(screen, "PuzzlesTab", "PrizeScreen.change_tab", (int)PrizeScreenUI.TabType.Puzzles);
			button(screen, "DismissPrizes", "PrizeScreen.dismiss_screen", 0);

			GameObject prizes = tab(screen, "PrizesPage", PrizeScreenUI.TabType.Prizes);
			label(prizes, "NavigationTip", "SWIPE TO SEE EVERY PRIZE LINE");
			button(prizes, "NavigationTipOk", "PrizeScreen.navigation_tip_dismissed", 0);
			GameObject scroll_view = child(prizes, "ScrollView");
			UIScrollView scroll = add<UIScrollView>(scroll_view);
			add<UIPanel>(scroll_view);
			GameObject grid = child(scroll_view, "Grid");
			add<UIGrid>(grid);
			// The row count comes from machine 0's prize lines, giving rows Widget0, Widget1 and
			// so on in the grid.
			for (int row = 0; row < PRIZE_LINES[0].Length; ++row)
			{
				prize_line_row(grid, row);
			}
			// The scroll helper is added after the rows exist; its center point is a child of the
			// Prizes page.
			add<UIScrollableBase>(screen, "m_scroll_view", scroll, "m_center", child(prizes, "Center").transform);
			add<PrizeScreenUI>(screen);

			GameObject puzzles = tab(screen, "PuzzlesPage", PrizeScreenUI.TabType.Puzzles);
			add<ValueObjectBinding>(child(puzzles, "Puzzle"), "m_named_value", "PuzzleScreen.current_puzzle");
			bound_label(puzzles, "TimesCompleted", "PuzzleScreen.current_num_completed", "TIMES COMPLETED: ");
			add<ValueVisibilityBinding>(button(puzzles, "SwitchPuzzle", "PuzzleManager.switch_puzzle", 0),
				"m_named_value", "PuzzleScreen.switch_puzzles_active");
			button(puzzles, "TogglePieces", "PuzzleManager.toggle_visibility", 0);
			add<ValueVisibilityBinding>(label(puzzles, "PuzzleShown", "PUZZLE SHOWN IN THE MACHINE").gameObject,
				"m_named_value", "PuzzleScreen.visibility_toggle_active");
			return screen;
		}

		// a page of the screen, shown while its tab is the current one
		static GameObject tab(GameObject screen, string name, PrizeScreenUI.TabType tab_type)
		{
			GameObject page = child(screen, name);
			// The page shows only while current_tab equals its own tab's value as a float, so
			// exactly one of the two pages matches any given tab.
			add<ValueVisibilityBinding>(page, "m_named_value", "PrizeScreenUI.current_tab",
				"m_reference_check_type", ValueBoolBinding.NumberReferenceCheckType.EqualToReference, "m_reference_value", (float)tab_type);
			return page;
		}

		/// <summary>
		/// A row of the Prizes screen: WidgetPrizeline shows its line's name, prizes, counts, rank and trade-in.
		/// </summary>
		static void prize_line_row(GameObject grid, int row)
		{
			string widget = "Widget" + row;
			// Every named value and callback of the row starts with this prefix, e.g.
			// "PrizeScreen.Widget0.CanTradeIn"; it has to agree with the m_widget_identifier given
			// to WidgetPrizeline at the end.
			string prefix = "PrizeScreen." + widget + ".";
			GameObject row_object = child(grid, widget);
			bound_label(row_object, "LineName" + row, prefix + "CollectionName", null);
			add<ValueObjectBinding>(child(row_object, "LinePrizes" + row), "m_named_value", prefix + "PrizeObjects");
			for (int rarity = 0; rarity < RARITY_NAMES.Length; ++rarity)
			{
				// One count per rarity, labelled with the rarity's upper-case name, bound to
				// PrizeCount0, PrizeCount1 and so on.
				bound_label(row_object, "LineCount" + row + "_" + rarity, prefix + "PrizeCount" + rarity, RARITY_NAMES[rarity].ToUpperInvariant() + ": ");
			}
			bound_label(row_object, "LineRank" + row, prefix + "TradeInRank", "RANK ");
			set(bound_label(row_object, "LineRankProgress" + row, prefix + "TradeInPercentage", "RANK PROGRESS ").GetComponent<ValueTextFieldBinding>(),
				"m_postfix", "%");
			add<ValueObjectBinding>(child(row_object, "LineReward" + row), "m_named_value", prefix + "RewardObject");
			add<ValueVisibilityBinding>(label(row_object, "LineComplete" + row, "LINE COMPLETE: TRADE IT IN!").gameObject,
				"m_named_value", prefix + "CanTradeIn");
			button(row_object, "TradeIn" + row, prefix + "trade_in", 0);
			GameObject locked = child(row_object, "LineLocked" + row);
			// Inverted, so the locked overlay and its unlock level show only while the line is not
			// unlocked.
			add<ValueVisibilityBinding>(locked, "m_named_value", prefix + "IsUnlocked", "m_invert", true);
			bound_label(locked, "LineUnlockLevel" + row, prefix + "UnlockLevel", "UNLOCKS AT LEVEL ");
			add<WidgetPrizeline>(row_object, "m_widget_identifier", widget);
		}
	}
}
