/*
 * Checks the options, help, tip and debug screens, along with the A/B and first-session settings,
 * through host commands, IMGUI clicks and saved values. Sound and notification settings persist,
 * and the privacy and terms links depend on the connection. Tips follow idle time and saved
 * counters, and the debug pages differ between the machine and the main menu. Override files and
 * the first-session case are read at start. Several tests write saved values or the overrides file
 * between a quit and the next start so that the new start reads them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Clicks the IMGUI buttons in turn, each page drawn before the next click.
		/// </summary>
		static string gui(Game game, params string[] buttons)
		{
			// The output of every click is kept, not only the final screen, so a check can match
			// text printed by any page along the way.
			string output = "";
			foreach (string button in buttons)
			{
				// wait 0.1 lets a frame draw the page before the next click.
				output += game.run("gui " + button, "wait 0.1");
			}
			return output + game.run("screen");
		}

		static void write_overrides(Game game, string json)
		{
			// The data folder may not exist yet; CreateDirectory leaves an existing one as it is,
			// and the file is overwritten.
			Directory.CreateDirectory(game.DataPath);
			File.WriteAllText(Path.Combine(game.DataPath, "ab_variable_overrides.json"), json);
		}

		[Fact]
		public void sound_turned_off_in_the_options_stays_off_after_a_new_start()
		{
			using (Game game = new Game())
			{
				Assert.Contains("SOUND ON", game.run("wait 1", "tap Options", "screen"));
				Assert.Contains("SOUND OFF", game.run("tap ToggleSound", "screen"));
				// Dismissing closes the options within half a second.
				Assert.DoesNotContain("OPTIONS", game.run("tap DismissOptions", "wait 0.5", "screen"));

				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 2");
				// After a new start, the machine's options still show sound off.
				Assert.Contains("SOUND OFF", game.run("tap Options", "screen"));
				// music stays on: bit 2 of the saved flags, sound bit 0
				Assert.Equal(4, (int)game.type("UnityEngine.PlayerPrefs").GetInt("SoundManager::sound_and_music_enabled", 5));
			}
		}

		[Fact]
		public void the_options_toggle_notifications_and_open_the_privacy_and_terms_pages()
		{
			using (Game game = new Game())
			{
				string output = game.run("wait 1", "tap Options", "tap ToggleNotifications", "tap PrivacyPolicy", "tap TermsOfService", "screen");

				Assert.Contains("NOTIFICATIONS OFF", output);
				// Notifications off is saved as 0, against the default 1 passed to GetInt.
				Assert.Equal(0, (int)game.type("UnityEngine.PlayerPrefs").GetInt("NotificationsManager::notifications_enabled", 1));
				Assert.Contains("OpenURL: https://studio.example/privacy", output);
				Assert.Contains("OpenURL: https://studio.example/terms", output);

				// offline (the connection test failed), a link opens nothing and the no-internet tip shows
				game.find_type("NetworkStateManager").GetField("s_is_connected", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
				// With s_is_connected cleared by reflection in the running start, the same link
				// prints no OpenURL and shows the no-internet tip.
				output = game.run("tap PrivacyPolicy", "wait 0.1", "screen");
				Assert.DoesNotContain("OpenURL", output);
				Assert.Contains("TipText: \"Unable to connect. Are you connected to the Internet?\"", output);
			}
		}

		[Fact]
		public void the_help_carousel_pages_through_its_tips_and_closes()
		{
			using (Game game = new Game())
			{
				string screen = game.run("wait 1", "tap Help", "wait 0.5", "screen");
				// Three tips in all; at the last one the next button is disabled.
				Assert.Contains("HelpPage: \"TIP 1\"", screen);
				Assert.Contains("HelpPages: \"OF 3\"", screen);

				screen = game.run("tap NextTip", "wait 0.5", "tap NextTip", "wait 0.5", "screen");
				Assert.Contains("HelpPage: \"TIP 3\"", screen);
				Assert.Contains("HelpDescription: \"Prizes dropped in the chute go into their prize lines.\"", screen);
				Assert.Contains("NextTip (disabled)", screen);

				// Prev goes back one page; dismissing removes every HelpPage line.
				Assert.Contains("HelpPage: \"TIP 2\"", game.run("tap PrevTip", "wait 0.5", "screen"));
				Assert.DoesNotContain("HelpPage", game.run("tap DismissHelp", "wait 0.5", "screen"));
			}
		}

		[Fact]
		public void a_help_tip_shows_when_the_claw_has_not_moved_and_is_dismissed()
		{
			using (Game game = new Game())
			{
				// After 33 seconds with no claw move, the moving tip shows and its tip event is
				// logged.
				string output = game.run("wait 33", "screen");
				Assert.Contains("TipText: \"Remember, drag across the screen to move the claw around.\"", output);
				Assert.Contains("Type=tip_moving, Phylum=Tip", output);

				// Dismissing removes the tip text at once, with no wait.
				Assert.DoesNotContain("TipText", game.run("tap DismissTip", "screen"));
			}
		}

		[Fact]
		public void the_moving_tip_stays_away_once_the_claw_has_moved_and_the_grabbing_tip_comes_later()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				game.restart(before => {
					// A saved move count of 1 makes this start as if the player had already moved
					// the claw.
					before.type("UnityEngine.PlayerPrefs").SetInt("PrizeClawManager::times_moved", 1);
					before.type("UnityEngine.PlayerPrefs").Save();
				});
				game.run("wait 1", "tap LoadArcade");

				// At 48 seconds the moving tip has not come, and the grab tip has.
				string output = game.run("wait 48", "screen");
				Assert.DoesNotContain("Type=tip_moving", output);
				Assert.Contains("TipText: \"To Grab Items, use the Grab Button!\"", output);
			}
		}

		[Fact]
		public void the_debug_menu_resources_page_adds_coins()
		{
			using (Game game = new Game())
			{
				// In the machine, the debug menu has a Resources page; a new game starts at 30
				// coins.
				string screen = game.run("wait 1", "gui Debug", "wait 0.1", "screen");
				Assert.Contains("GUI Button: [Resources]", screen);
				Assert.Contains("Coins: \"COINS 30\"", screen);

				// +100 Coins raises coins to 130 and logs a CoinsEarned event typed DebugMenu.
				string output = gui(game, "[Resources]", "+100 Coins");
				Assert.Contains("Coins: \"COINS 130\"", output);
				Assert.Contains("[Flurry] CoinsEarned", output);
				Assert.Contains("Type=DebugMenu", output);
			}
		}

		[Fact]
		public void the_main_menu_lists_only_its_debug_pages_and_unlocks_the_machines()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				game.restart();
				// After the restart the start is on the main menu, whose debug menu lists Machines
				// but neither Resources nor Items.
				string screen = game.run("wait 1", "gui Debug", "wait 0.1", "screen");
				Assert.Contains("GUI Button: [Machines]", screen);
				Assert.DoesNotContain("GUI Button: [Resources]", screen);
				Assert.DoesNotContain("GUI Button: [Items]", screen);
				Assert.Contains("LoadSpace (disabled)", screen);

				// Unlock Machines enables LoadSpace, and Reset Field must not be offered on this
				// page.
				screen = gui(game, "[Machines]", "Unlock Machines");
				Assert.DoesNotContain("LoadSpace (disabled)", screen);
				Assert.DoesNotContain("Reset Field", screen);
			}
		}

		[Fact]
		public void delete_data_and_quit_makes_the_next_start_a_first_one()
		{
			using (Game game = new Game())
			{
				game.run("wait 1", "gui Debug", "wait 0.1");
				// Coins are raised to 130 first, so seeing 30 after the restart shows the data is
				// gone.
				gui(game, "[Resources]", "+100 Coins", "[Go Back]", "[Plugins]", "[SaveSystem]", "Delete Data & Quit");
				// The quit is only requested; the test restarts the Game itself.
				Assert.True(game.type("UnityEngine.Hosting.Player").quit_requested);

				game.restart();
				string screen = game.run("wait 1", "screen");
				// The next start is a first one again, going straight into the Arcade machine's
				// scene.
				Assert.Contains("scene Clawz_Bedroom", screen);
				Assert.Contains("Coins: \"COINS 30\"", screen);
			}
		}

		[Fact]
		public void the_cheat_button_opens_the_cheats_and_the_machine_shows_its_frame_rate()
		{
			using (Game game = new Game())
			{
				string screen = game.run("wait 3", "screen");
				// Each frame of the player loop advances 0.02 s, so 1 / 0.02 gives the 50.00
				// average.
				Assert.Contains("FPSDisplay: \" AVG FPS: 50.00\"", screen);
				Assert.DoesNotContain("GUI Button: +50 Grabs", screen);

				// A touch at 40, 1790 opens the cheat menu.
				screen = game.run("touch began 40 1790", "touch ended 40 1790", "wait 0.1", "screen");
				Assert.Contains("GUI Button: +50 Grabs", screen);
				// +50 Grabs takes a new game's 20 grabs to 70.
				Assert.Contains("Grabs: \"GRABS 70\"", gui(game, "+50 Grabs"));
				Assert.DoesNotContain("GUI Button: +50 Grabs", gui(game, "Close"));
			}
		}

		[Fact]
		public void an_error_logged_shows_on_the_error_overlay()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				// The logs are written straight through Debug, not through a command.
				game.type("UnityEngine.Debug").LogWarning("a warning");
				game.type("UnityEngine.Debug").LogError("an error");
				string screen = game.run("wait 0.1", "screen");

				// Only the error gets an overlay button, with an X beside it; the warning shows
				// nothing.
				Assert.Contains("GUI Button: an error", screen);
				Assert.Contains("GUI Button: X", screen);
				Assert.DoesNotContain("a warning", screen);
			}
		}

		[Fact]
		public void an_ab_override_is_read_by_the_game()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				// Written after the quit, so the new start reads the override and the regen line
				// shows 30 seconds.
				game.restart(before => write_overrides(before, "{\"RegenRate_Online\": 30}"));

				Assert.Contains("OnlineRegenRate: \"Online: 1 grab every 30 seconds\"", game.run("wait 1", "screen"));
			}
		}

		[Fact]
		public void events_below_the_ab_metrics_level_are_not_sent_and_the_ab_page_shows_each_value_marking_the_override()
		{
			using (Game game = new Game())
			{
				// Written while the program runs, so it is read only at the next start.
				write_overrides(game, "{\"CyleBex_MetricsLevel\": 40}");
				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 1", "gui Debug", "wait 0.1");

				string output = gui(game, "[Resources]", "+100 Coins");
				Assert.Contains("Coins: \"COINS 130\"", output);
				// With the metrics level at 40, the debug CoinsEarned event is not sent, while
				// pause still sends LevelProgress.
				Assert.DoesNotContain("[Flurry] CoinsEarned", output);
				Assert.Contains("[Flurry] LevelProgress", game.run("pause"));

				output = gui(game, "[Go Back]", "[Plugins]", "[ABVariables]", "Variables...", "CyleBex_MetricsLevel");
				// An overridden value is wrapped in a magenta color tag;
				// Incentivized_RewardAmount, not overridden, shows a plain 6.
				Assert.Contains("GUI Button: Current Value = <color=#ff00ffff>40</color>", output);
				Assert.Contains("GUI Button: Current Value = 6", gui(game, "[Go Back]", "Incentivized_RewardAmount"));
			}
		}

		[Fact]
		public void a_first_session_gets_a_case_that_is_kept_and_sent_with_the_events()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				// A first session picks case 0 or 1 and saves it; 0 is sent as Control and 1 as
				// Variant.
				int chosen = (int)game.type("UnityEngine.PlayerPrefs").GetInt("CaseStudy::FirstSession", -1);
				Assert.InRange(chosen, 0, 1);
				string metrics_value = (chosen == 0) ? "Control" : "Variant";
				IEnumerable<string> sent = game.type("FlurryGeneric").recorded_events;
				// FirstSessionCase is sent with the case as its Phylum.
				Assert.Contains(sent, sent_event => sent_event.StartsWith("FirstSessionCase {Phylum=" + metrics_value + ","));

				game.restart();
				// The case survives the restart unchanged.
				Assert.Equal(chosen, (int)game.type("UnityEngine.PlayerPrefs").GetInt("CaseStudy::FirstSession", -1));
				// Later events carry the case as a FirstSessionCase parameter. The
				// FirstSessionCase event is not sent again, and recorded_events covers only this
				// start because each start loads the program anew.
				Assert.Contains("FirstSessionCase=" + metrics_value + ",", game.run("wait 1", "pause"));
				sent = game.type("FlurryGeneric").recorded_events;
				Assert.DoesNotContain(sent, sent_event => sent_event.StartsWith("FirstSessionCase "));
			}
		}

		[Fact]
		public void a_player_past_the_first_session_gets_no_case()
		{
			using (Game game = new Game())
			{
				game.run("wait 1");
				game.restart(before => {
					// With no saved case and 50 grabs on record, the start counts as past the
					// first session.
					before.type("UnityEngine.PlayerPrefs").DeleteKey("CaseStudy::FirstSession");
					before.type("UnityEngine.PlayerPrefs").SetInt("PrizeClawManager::times_grabbed", 50);
					before.type("UnityEngine.PlayerPrefs").Save();
				});

				// No case is assigned, and no event carries one.
				Assert.False((bool)game.type("UnityEngine.PlayerPrefs").HasKey("CaseStudy::FirstSession"));
				Assert.DoesNotContain("FirstSessionCase", game.run("wait 1", "pause"));
			}
		}
	}
}
