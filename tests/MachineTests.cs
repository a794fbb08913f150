/*
 * Drives the Arcade machine end to end through Game, a session that runs text commands (wait, tap,
 * touch, screen, pause) and returns their output. The tests then check the screen text, the logged
 * events and the saved values after grabs, camera turns, popups, restarts and level ups. Most
 * tests use a fresh Game that is already in the machine. arcade instead goes through restart, lets
 * before_start edit PlayerPrefs, and then taps LoadArcade on the main menu. Saved keys for the
 * Arcade machine carry the scene0:: prefix.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
	public class MachineTests
	{
		// the claw moves right and toward the player until it stops in the empty corner at x 0.9, z -0.9
		internal static readonly string[] TO_EMPTY_CORNER = { "touch began 100 100", "touch moved 200 0", "wait 6", "touch ended 200 0" };

		/// <summary>
		/// A start into the Arcade machine from the main menu, on a data folder where it has been played once;
		/// before_start changes the saved game first.
		/// </summary>
		internal static Game arcade(Action<dynamic> before_start = null)
		{
			// The first wait lets the game run once, so restart comes back on saved data; the wait
			// of 2 after LoadArcade gives the machine scene time to load.
			Game game = new Game();
			game.run("wait 1");
			game.restart(before_start);
			game.run("wait 1", "tap LoadArcade", "wait 2");
			return game;
		}

		// the coins, XP and level the HUD shows on that screen
		static string[] hud_lines(string screen)
		{
			// Slot 0 holds the coins line, 1 the XP line and 2 the level line; a slot whose line
			// is not on the screen stays null.
			string[] lines = new string[3];
			foreach (string line in screen.Split('\n'))
			{
				string trimmed = line.Trim();
				// A line such as Coins: "COINS 31" is matched by its trimmed prefix; any other
				// line gets -1 and is skipped.
				int index = trimmed.StartsWith("Coins: ") ? 0 : trimmed.StartsWith("XP: ") ? 1 : trimmed.StartsWith("Level: ") ? 2 : -1;
				if (index >= 0)
				{
					lines[index] = trimmed;
				}
			}
			return lines;
		}

		internal static void save_int(dynamic game, string key, int value)
		{
			// Writes straight into the running game's PlayerPrefs, and Save stores them before the
			// restart reads them back.
			dynamic prefs = game.type("UnityEngine.PlayerPrefs");
			prefs.SetInt(key, value);
			prefs.Save();
		}

		[Fact]
		public void a_grab_over_a_prize_carries_it_to_the_prize_box_and_counts_it()
		{
			using (Game game = new Game())
			{
				// Without touching the joystick the claw drops onto the prize laid right under it,
				// BearVeryCommon; wait 8 covers the whole grab.
				string output = game.run("wait 2", "tap Grab", "wait 8", "screen");

				Assert.Contains("Name=BearVeryCommon, Type=Prize, Weight=VeryLight, CollectionType=Claw, CollectionName=Bear", output);
				// One grab spent from the limit of 20 leaves 19.
				Assert.Contains("Grabs: \"GRABS 19\"", output);
				// the prize's 5 XP, before anything else gives any
				Assert.Matches("XPEarned {[^}]*TotalXP=5, [^}]*Type=GameActivity", output);
			}
		}

		[Fact]
		public void a_grab_that_misses_gives_the_smallest_coin_and_the_joystick_moves_the_claw()
		{
			using (Game game = new Game())
			{
				game.run("wait 2");
				// TO_EMPTY_CORNER first moves the claw away from every prize, so the grab can only
				// miss.
				game.run(TO_EMPTY_CORNER);
				string output = game.run("tap Grab", "wait 8", "screen");

				Assert.Contains("Name=Coin1, Type=Coin, Weight=VeryLight, Status=False", output);
				Assert.DoesNotContain("Type=Prize", output);
				// Coin1 is worth 1, so a miss moves the HUD to 31.
				Assert.Contains("Coins: \"COINS 31\"", output);
			}
		}

		[Fact]
		public void the_camera_rotates_both_ways_and_back()
		{
			using (Game game = new Game())
			{
				game.run("wait 2", "tap RotateRight", "wait 2");
				dynamic rotation_point = game.type("UnityEngine.GameObject").Find("CameraRotationPoint");
				// A quaternion y of ±0.7071 is a quarter turn: RotateRight turns the point to
				// -0.7071, one left brings it back to 0, and a second left reaches +0.7071.
				Assert.Equal(-0.7071f, (float)rotation_point.transform.rotation.y, 3);
				game.run("tap RotateLeft", "wait 2");
				Assert.Equal(0f, (float)rotation_point.transform.rotation.y, 3);
				game.run("tap RotateLeft", "wait 2");
				Assert.Equal(0.7071f, (float)rotation_point.transform.rotation.y, 3);
			}
		}

		[Fact]
		public void at_zero_grabs_the_out_of_grabs_screen_offers_free_grabs_and_grabs_to_buy_and_closes()
		{
			using (Game game = arcade(before => save_int(before, "scene0::m_current_consumable_count", 0)))
			{
				string output = game.run("tap Grab", "wait 1", "screen");
				Assert.Contains("OUT OF GRABS!", output);

				output = game.run("tap FreeGrabs", "wait 1", "screen");
				// The offer wall fails in the test run, yet tapping FreeGrabs still closes the
				// popup.
				Assert.Contains("Incentivized 'offer_wall' failed", output);
				Assert.DoesNotContain("OUT OF GRABS!", output);

				Assert.DoesNotContain("OUT OF GRABS!", game.run("tap Grab", "wait 1", "tap DismissOutOfGrabs", "wait 1", "screen"));

				// buy grabs opens the shop's in-app items, whose purchase the store does not pay
				Assert.Contains("Iap2Name: \"25 Grabs\"", game.run("tap Grab", "wait 1", "tap BuyGrabs", "wait 1", "screen"));
				// The store does not pay for the purchase, so the grab count stays at 0.
				Assert.Contains("not paid", game.run("tap BuyIap2", "wait 1"));
				Assert.Contains("Grabs: \"GRABS 0\"", game.run("screen"));
			}
		}

		[Fact]
		public void grabs_regenerate_online_up_to_the_limit()
		{
			using (Game game = new Game())
			{
				game.run("wait 2");
				game.run(TO_EMPTY_CORNER);
				Assert.Contains("Grabs: \"GRABS 19\"", game.run("tap Grab", "wait 8", "screen"));
				// After the grab the count climbs back to 20 within wait 50, and 60 more keep it
				// at 20, the limit.
				Assert.Contains("Grabs: \"GRABS 20\"", game.run("wait 50", "screen"));
				Assert.Contains("Grabs: \"GRABS 20\"", game.run("wait 60", "screen"));
			}
		}

		[Fact]
		public void grabs_regenerated_offline_after_a_quit_are_played_in_the_machine()
		{
			using (Game game = arcade(before => {
				// The logoff time is saved as two ints, the top and bottom halves of TimeHelper's
				// time struct, one hour back.
				dynamic an_hour_ago = before.type("TimeHelper").get_time_struct(DateTime.Now.AddHours(-1));
				save_int(before, "scene0::last_logoff_top", (int)an_hour_ago.top_half);
				save_int(before, "scene0::last_logoff_bot", (int)an_hour_ago.bottom_half);
				save_int(before, "scene0::m_current_consumable_count", 5);
			}))
			{
				// Five saved grabs show as 9 once the hour spent offline is counted.
				Assert.Contains("Grabs: \"GRABS 9\"", game.run("screen"));
			}
		}

		[Fact]
		public void progress_is_saved_on_quit_and_kept_through_the_main_menu()
		{
			using (Game game = new Game())
			{
				string[] hud = hud_lines(game.run("wait 2", "tap Grab", "wait 8", "screen"));
				game.restart();
				// The level line reads Level: "LEVEL 1", and the text after its first quote, LEVEL
				// 1", gives ArcadeLevel: "LEVEL 1" on the main menu.
				Assert.Contains("ArcadeLevel: \"" + hud[2].Substring(hud[2].IndexOf('"') + 1), game.run("wait 1", "screen"));

				string screen = game.run("tap LoadArcade", "wait 2", "screen");
				Assert.Contains("Grabs: \"GRABS 19\"", screen);
				foreach (string line in hud)
				{
					Assert.Contains(line, screen);
				}
			}
		}

		// each item in the machine's Spawner and where it lies
		static List<string> layout(Game game)
		{
			// Lists every item of every ItemType that the Spawner holds, each as its name followed
			// by its position, so two layouts compare as text.
			dynamic spawner = game.type("Spawner").get_instance();
			List<string> items = new List<string>();
			foreach (object item_type in Enum.GetValues(game.find_type("ItemBase+ItemType")))
			{
				foreach (dynamic item in spawner.get_objects_by_type((dynamic)item_type))
				{
					items.Add(item.name + " " + item.transform.position.ToString());
				}
			}
			return items;
		}

		[Fact]
		public void a_machine_played_holds_the_same_items_in_the_same_places_after_a_new_start()
		{
			using (Game game = new Game())
			{
				game.run("wait 2", "tap Grab", "wait 8");
				List<string> played = layout(game);
				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 2");
				List<string> loaded = layout(game);

				Assert.True(played.Count > 1);
				foreach (string item in played)
				{
					// Remove takes one entry per match, so an item that appears twice must also be
					// found twice after loading.
					Assert.True(loaded.Remove(item), item + " is not where it was saved");
				}
				// and the machine refills the place the grabbed prize left
				Assert.Single(loaded);
			}
		}

		[Fact]
		public void progress_is_saved_on_pause()
		{
			using (Game game = new Game())
			{
				game.run("wait 2", "tap Grab", "wait 8", "pause");
				// Pause alone saves the state: 19 grabs remain after one grab.
				Assert.Equal(19, (int)game.type("SaveSystem").get_int("scene0::m_current_consumable_count", 0));
				// A level up may reset the XP, so either saved XP above 0 or a level above 1
				// counts as progress.
				Assert.True((float)game.type("SaveSystem").get_float("scene0::m_current_xp", 0f) > 0f
					|| (int)game.type("SaveSystem").get_int("scene0::m_current_level", 1) > 1);
			}
		}

		[Fact]
		public void the_switch_machines_confirmation_cancels_or_returns_to_the_main_menu()
		{
			using (Game game = new Game())
			{
				Assert.Contains("BACK TO THE MACHINE SELECTION?", game.run("wait 2", "tap ChangeMachine", "screen"));
				Assert.DoesNotContain("BACK TO THE MACHINE SELECTION?", game.run("tap CancelChangeMachine", "screen"));

				string screen = game.run("tap ChangeMachine", "tap ConfirmChangeMachine", "wait 2", "screen");
				Assert.Contains("scene Clawz_MainScreen", screen);
				Assert.Contains("scene Clawz_Bedroom", game.run("tap LoadArcade", "wait 2", "screen"));
				// the machine's own time runs again: no screen of the machine left stays open
				float in_game_time = (float)game.type("GameClawz").get_in_game_time();
				game.run("wait 1");
				Assert.True((float)game.type("GameClawz").get_in_game_time() > in_game_time);
			}
		}

		[Fact]
		public void reaching_level_50_unlocks_the_space_machine()
		{
			// level 49 needs 490 XP; whatever the claw lands gives at least 1
			using (Game game = arcade(before => {
				save_int(before, "scene0::m_current_level", 49);
				before.type("UnityEngine.PlayerPrefs").SetFloat("scene0::m_current_xp", 489f);
				before.type("UnityEngine.PlayerPrefs").Save();
			}))
			{
				// The Space machine flag starts at 0 in this save.
				Assert.Equal(0, (int)game.type("SaveSystem").get_int("machine_two_unlocked", 0));

				// The grab adds at least 1 XP to the saved 489, reaching the 490 that level 49
				// needs.
				string screen = game.run("tap Grab", "wait 8", "screen");
				Assert.Contains("Level: \"LEVEL 50\"", screen);
				Assert.Equal(1, (int)game.type("SaveSystem").get_int("machine_two_unlocked", 0));
				Assert.Contains("scene Clawz_Spaceland", game.run("tap ChangeMachine", "tap ConfirmChangeMachine", "wait 2", "tap LoadSpace", "wait 2", "screen"));
			}
		}

		[Fact]
		public void the_claw_and_the_joystick_shown_are_the_ones_equipped_and_a_grab_reports_them()
		{
			using (Game game = arcade(before => {
				// With 0 saved, the asserts expect GoldClaw and ProJoystick in place of the
				// machine's defaults.
				save_int(before, "PrizeClawManager::scene_0::current_claw", 0);
				save_int(before, "JoystickwManager::scene_0::current_joystick", 0);
			}))
			{
				string screen = game.run("screen");
				Assert.Contains("GoldClaw(Clone)", screen);
				Assert.DoesNotContain("ArcadeClaw", screen);
				Assert.Contains("ProJoystick(Clone)", screen);
				Assert.DoesNotContain("ArcadeJoystick", screen);
				// The grab event names the equipped claw and joystick.
				Assert.Contains("Claw=GoldClaw, Joystick=ProJoystick,", game.run("tap Grab", "wait 8"));
			}
		}
	}
}
