/*
 * Checks what each start shows: a first start against a later one, the main menu's machine panels,
 * the Space machine's lock and purchase, the quit popup, offline grab regeneration and the privacy
 * consent gate. main_menu makes one start, then restarts with an optional before_start callback
 * that seeds data, so each test opens on the main menu. As in the shop tests, a store purchase is
 * refused unless Store.pay_next_purchase is called first.
 */
using System;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		/// <summary>
		/// A start on a data folder where the Arcade machine has been played once (the machine's GameBase counts its runs).
		/// </summary>
		static Game main_menu(Action<dynamic> before_start = null)
		{
			// The first start runs the Arcade machine once, which makes the later start open the
			// main menu.
			Game game = new Game();
			game.run("wait 1");
			game.restart(before_start);
			game.run("wait 1");
			return game;
		}

		[Fact]
		public void a_first_start_loads_the_arcade_machine_and_a_later_one_the_main_menu()
		{
			using (Game game = new Game())
			{
				Assert.Contains("scene Clawz_Bedroom", game.run("wait 1", "screen"));

				game.restart();
				string screen = game.run("wait 1", "screen");

				Assert.Contains("scene Clawz_MainScreen", screen);
				Assert.Contains("ArcadeLevel: \"LEVEL 1\"", screen);
				// Space stays locked on a fresh player until level 50.
				Assert.Contains("SpaceUnlockLevel: \"UNLOCKS AT LEVEL 50\"", screen);
			}
		}

		[Fact]
		public void switching_panels_shows_each_machine_and_a_machine_loads_through_loading()
		{
			using (Game game = main_menu())
			{
				// ChangeMachine switches between the two panels, so the first tap shows Space and
				// the second brings Arcade back.
				Assert.Contains("RegenLimitTitle: \"SPACE\"", game.run("tap ChangeMachine", "wait 1", "screen"));
				Assert.Contains("RegenLimitTitle: \"ARCADE\"", game.run("tap ChangeMachine", "wait 1", "screen"));

				game.run("tap LoadArcade", "wait 1");
				Assert.Contains("scene Clawz_Bedroom", game.run("screen"));
			}
		}

		[Fact]
		public void the_space_machine_stays_locked_when_its_purchase_is_not_paid()
		{
			using (Game game = main_menu())
			{
				Assert.Contains("LoadSpace (disabled)", game.run("screen"));
				Assert.Contains("is disabled", game.run("tap LoadSpace"));

				string output = game.run("tap PurchaseSpace", "wait 1", "screen");
				Assert.Contains("UNLOCK THE SPACE MACHINE NOW?", output);
				output = game.run("tap ConfirmPurchase", "wait 1", "screen");

				// The store refuses the unpaid purchase, so the button stays disabled and
				// machine_two_unlocked stays 0.
				Assert.Contains("not paid", output);
				Assert.Contains("LoadSpace (disabled)", output);
				Assert.Equal(0, (int)game.type("SaveSystem").get_int("machine_two_unlocked", 0));
			}
		}

		[Fact]
		public void a_paid_space_machine_unlocks_and_loads()
		{
			using (Game game = main_menu())
			{
				game.type("Store").pay_next_purchase();
				string output = game.run("tap PurchaseSpace", "tap ConfirmPurchase", "wait 1", "screen");

				Assert.DoesNotContain("LoadSpace (disabled)", output);
				game.run("tap LoadSpace", "wait 1");
				Assert.Contains("scene Clawz_Spaceland", game.run("screen"));
			}
		}

		[Fact]
		public void escape_opens_the_quit_popup_which_dismisses_or_quits()
		{
			using (Game game = main_menu())
			{
				Assert.Contains("QUIT THE GAME?", game.run("key Escape", "screen"));
				Assert.DoesNotContain("QUIT THE GAME?", game.run("tap DismissQuit", "wait 1", "screen"));

				game.run("key Escape", "tap Quit");
				// Quitting is checked through the quit_requested flag on the hosting Player type.
				Assert.True(game.type("UnityEngine.Hosting.Player").quit_requested);
			}
		}

		[Fact]
		public void grabs_regenerated_offline_are_collected_and_doubling_them_needs_a_video()
		{
			using (Game game = main_menu(before => {
				dynamic prefs = before.type("UnityEngine.PlayerPrefs");
				// TimeHelper splits the logoff time of an hour ago into two int halves, which are
				// saved under separate keys.
				dynamic an_hour_ago = before.type("TimeHelper").get_time_struct(DateTime.Now.AddHours(-1));
				prefs.SetInt("scene0::last_logoff_top", (int)an_hour_ago.top_half);
				prefs.SetInt("scene0::last_logoff_bot", (int)an_hour_ago.bottom_half);
				prefs.SetInt("scene0::m_current_consumable_count", 5);
				prefs.Save();
			}))
			{
				string screen = game.run("screen");
				// An hour offline regenerated 4 grabs, so the saved count rises from 5 to 9 during
				// the start, and the video offer doubles 4 to 8.
				Assert.Contains("ArcadeRegen: \"GRABS REGENERATED: 4\"", screen);
				Assert.Contains("ArcadeDoubleAmount: \"WATCH A VIDEO FOR 8\"", screen);
				Assert.Equal(9, (int)game.type("SaveSystem").get_int("scene0::m_current_consumable_count", 0));

				string output = game.run("tap DoubleArcade", "wait 1");
				// The video fails, so the doubling is never granted and the count stays at 9.
				Assert.Contains("'welcome_back' failed", output);
				Assert.Equal(9, (int)game.type("SaveSystem").get_int("scene0::m_current_consumable_count", 0));
			}
		}
	
		[Fact]
		public void the_start_waits_for_the_privacy_consent_when_the_prompt_is_on_and_asks_once()
		{
			using (Game game = new Game())
			{
				// The override file is written into the data folder before the restart, so the
				// next start reads the permission dialog as enabled.
				System.IO.Directory.CreateDirectory(game.DataPath);
				System.IO.File.WriteAllText(System.IO.Path.Combine(game.DataPath, "ab_variable_overrides.json"),
					"{\"CyleBex.GDPR.PermissionDialogEnabled\": true}");
				game.restart();

				string screen = game.run("wait 2", "screen");
				// The start stays in the Boot scene behind an Accept button until consent is
				// given.
				Assert.Contains("scene Boot", screen);
				Assert.Contains("GUI Button: Accept", screen);

				Assert.Contains("scene Clawz_Bedroom", game.run("gui Accept", "wait 1", "screen"));
				// After one acceptance, a further restart goes straight to the main menu without
				// asking again.
				game.restart();
				Assert.Contains("scene Clawz_MainScreen", game.run("wait 1", "screen"));
			}
		}
	}
}
