/*
 * Drives the Arcade machine's missions through host commands and checks what they show, pay and
 * log. It covers the tutorial list's first mission and the hand-over to the next, the rotate,
 * power and coin missions, and the shop missions, whose choice depends on level and coins. Most
 * tests start from a saved game that on_mission or a save_int lambda rewrites before the start,
 * using the helpers shared from MachineTests.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.MachineTests;

namespace Tests
{
	public class MissionsTests
	{
		/// <summary>
		/// The saved game goes on with that mission of that list of the Arcade machine.
		/// </summary>
		static Action<dynamic> on_mission(int list, int mission)
		{
			// Saves the current list index and that list's mission index. For example,
			// on_mission(0, 1) writes 0 to Mission::s_0current_index and 1 to GML_0_0::idx.
			return before =>
			{
				save_int(before, "Mission::s_0current_index", list);
				save_int(before, "GML_0_" + list + "::idx", mission);
			};
		}

		[Fact]
		public void a_prize_grabbed_into_the_bin_completes_the_first_mission_which_pays_and_hands_over_to_the_next()
		{
			using (Game game = new Game())
			{
				// A fresh Game opens into the machine on list 0's first mission.
				string screen = game.run("wait 2", "screen");
				Assert.Contains("MissionText: \"MISSION: Prize in the bin\"", screen);
				// the prize the mission picks glows: the claw starts over the Bear, the DalraTec lies right and away
				Assert.Contains("PrizeGlow(Clone)", screen);
				// Matches when the line after the DalraTec clone is an indented PrizeGlow, that is
				// when the glow sits under the DalraTec rather than under the Bear.
				if (Regex.IsMatch(screen, @"DalraTecVeryCommon\(Clone\)\r?\n\s+PrizeGlow"))
				{
					// Drags right and away for 1.5 seconds to bring the claw over the DalraTec.
					game.run("touch began 100 100", "touch moved 200 200", "wait 1.5", "touch ended 200 200");
				}

				string output = game.run("tap Grab", "wait 8", "screen");
				Assert.Contains("MissionCompleted {", output);
				// The mission pays 20 coins and 10 XP.
				Assert.Contains("Type=MissionReward, Phylum=Resources, Value=20", output);
				Assert.Contains("REWARD COINS 20", output);
				Assert.Contains("REWARD XP 10", output);

				// Okay closes the completion screen and shows the next mission's summary, whose
				// HUD text is worded shorter.
				output = game.run("tap MissionCompleteOkay", "wait 1", "screen");
				Assert.DoesNotContain("MISSION COMPLETE!", output);
				Assert.Contains("MissionSummaryText: \"MISSION: Turn the camera both ways\"", output);
				Assert.Contains("MissionText: \"MISSION: Rotate both ways\"", output);
				// The summary closes with its own Okay.
				Assert.DoesNotContain("MissionSummaryText", game.run("tap MissionSummaryOkay", "wait 1", "screen"));

				// achievements are Amazon GameCircle's: this build turns none on, so none counts the mission
				game.run("pause");
				// The progress key of that achievement is never written, even after pause saves.
				Assert.False((bool)game.type("SaveSystem").has_key("scene0::Mission Accomplished_current_progress"));
			}
		}

		[Fact]
		public void tapping_both_rotate_buttons_completes_the_button_mission()
		{
			// Starts on mission 1 of list 0, the camera mission.
			using (Game game = arcade(on_mission(0, 1)))
			{
				string screen = game.run("screen");
				Assert.Contains("RotateLeftPulse: \"TAP!\"", screen);
				Assert.Contains("RotateRightPulse: \"TAP!\"", screen);

				screen = game.run("tap RotateLeft", "wait 1", "screen");
				// One of the two buttons is counted, and its pulse stops while the other keeps its
				// own.
				Assert.Contains("MissionProgress: \"1/2\"", screen);
				Assert.DoesNotContain("RotateLeftPulse: \"TAP!\"", screen);

				string output = game.run("tap RotateRight", "wait 1", "screen");
				Assert.Contains("MISSION COMPLETE!", output);
				Assert.Contains("Type=MissionReward, Phylum=Resources, Value=10", output);
			}
		}

		[Fact]
		public void using_the_power_a_mission_asks_for_completes_it()
		{
			// Mission 1 of list 1, the power mission, with an arrow pointing at its button.
			using (Game game = arcade(on_mission(1, 1)))
			{
				Assert.Contains("PowerArrow", game.run("screen"));

				// Power0 is used and five seconds pass; completion logs 10 energy earned and the
				// arrow goes.
				string output = game.run("tap Power0", "wait 5", "screen");
				Assert.Contains("MISSION COMPLETE!", output);
				Assert.Matches("EnergyEarned {[^}]*Type=GameActivity, Phylum=Resources, Value=10,", output);
				Assert.DoesNotContain("PowerArrow", output);
			}
		}

		[Fact]
		public void grabbed_coins_count_toward_the_coin_mission_and_its_progress_is_kept_by_a_new_start()
		{
			// Mission 2 of list 0, the coin mission; each grab here starts from the empty corner
			// so it brings back a coin.
			using (Game game = arcade(on_mission(0, 2)))
			{
				game.run(TO_EMPTY_CORNER);
				Assert.Contains("MissionProgress: \"1/2\"", game.run("tap Grab", "wait 8", "screen"));

				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 2");
				// The count survives the restart, so the mission's progress is saved.
				Assert.Contains("MissionProgress: \"1/2\"", game.run("screen"));

				game.run(TO_EMPTY_CORNER);
				string output = game.run("tap Grab", "wait 8", "screen");
				// The second coin completes it, paying 3 grabs logged as GrabsEarned.
				Assert.Contains("REWARD GRABS 3", output);
				Assert.Contains("GrabsEarned {", output);

				// the tutorial list is done: the looping list goes on
				Assert.Contains("MISSION: Collect 2 Bear prizes", game.run("tap MissionCompleteOkay", "wait 1", "screen"));
			}
		}

		[Fact]
		public void buying_the_item_a_shop_mission_asks_for_completes_it()
		{
			// Level 4 alone, with no mission saved, puts the frame shop mission first.
			using (Game game = arcade(before => save_int(before, "scene0::m_current_level", 4)))
			{
				string screen = game.run("screen");
				Assert.Contains("MissionText: \"MISSION: Buy a frame\"", screen);
				Assert.Contains("ShopArrow", screen);

				// Opens the shop, buys frame 0 and confirms; the reward is 30 XP and the arrow
				// goes.
				screen = game.run("tap ShopButton", "wait 1", "tap BuyFrame0", "tap ConfirmOkay", "wait 1", "screen");
				Assert.Contains("MISSION COMPLETE!", screen);
				Assert.Contains("REWARD XP 30", screen);
				Assert.DoesNotContain("ShopArrow", screen);
			}
		}

		[Fact]
		public void a_shop_mission_comes_first_while_its_level_and_coins_hold()
		{
			// Level 3 and 149 coins, one short of the joystick's 150.
			using (Game game = arcade(before => { save_int(before, "scene0::m_current_level", 3); save_int(before, "Player::bonus_currency", 149); }))
			{
				// the frame mission waits for level 4, the joystick mission for 150 coins
				string screen = game.run("screen");
				Assert.Contains("MissionText: \"MISSION: Prize in the bin\"", screen);
				Assert.DoesNotContain("ShopArrow", screen);

				// The same folder restarted with exactly 150 coins; this start lands on the main
				// menu, hence LoadArcade.
				game.restart(before => save_int(before, "Player::bonus_currency", 150));
				screen = game.run("wait 1", "tap LoadArcade", "wait 2", "screen");
				Assert.Contains("MissionText: \"MISSION: Buy a joystick\"", screen);
				Assert.Contains("ShopArrow", screen);

				// coins spent on a claw leave too few for the joystick: its mission gives way
				screen = game.run("tap ClawShopButton", "wait 1", "tap BuyGear0", "tap ConfirmOkay", "wait 1",
					"tap DismissPurchaseSuccess", "tap DismissShop", "wait 1", "tap MissionHUD", "wait 1", "screen");
				// After a claw is bought and the screens are closed, MissionHUD opens the summary
				// of the mission now in front, the glowing-prize one.
				Assert.Contains("MissionSummaryText: \"MISSION: Drop the glowing prize in\"", screen);
				Assert.DoesNotContain("ShopArrow", screen);
			}
		}
	}
}
