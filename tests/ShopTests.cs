/*
 * Drives the game through its shop with scripted taps, waits and screen dumps, then checks coins,
 * ownership, saved unlock keys and what a restart keeps. The machine helper seeds coins and level
 * into PlayerPrefs through the restart callback and opens the Arcade machine, and saved reads an
 * integer back through SaveSystem. Unless Store.pay_next_purchase is called before the tap, an
 * in-app purchase is refused, so each paid purchase here is preceded by its own call. Tests that
 * begin from a plain new Game hold 30 coins, as their screen checks show.
 */
using System;
using Xunit;

namespace Tests
{
	public class ShopTests
	{
		/// <summary>
		/// The Arcade machine on a later start, the player holding that many coins at that level.
		/// </summary>
		static Game machine(int coins, int level = 1)
		{
			// A first start is made and waited out before the restart, so the seeded values are
			// read on a later start, which opens on the main menu where LoadArcade is tapped.
			Game game = new Game();
			game.run("wait 1");
			// The callback writes the keys before the game starts again, and Save flushes them so
			// the new start reads them.
			game.restart(before => {
				dynamic prefs = before.type("UnityEngine.PlayerPrefs");
				prefs.SetInt("Player::bonus_currency", coins);
				prefs.SetInt("scene0::m_current_level", level);
				prefs.Save();
			});
			game.run("wait 1", "tap LoadArcade", "wait 1");
			return game;
		}

		/// <summary>
		/// The default is returned when the key was never written, which lets a caller pass -1 to
		/// tell a missing key from a stored index 0.
		/// </summary>
		static int saved(Game game, string key, int default_value = 0)
		{
			return (int)game.type("SaveSystem").get_int(key, default_value);
		}

		[Fact]
		public void a_claw_bought_with_coins_is_confirmed_paid_equipped_and_kept_by_a_new_start()
		{
			using (Game game = machine(500))
			{
				// The first tap on BuyGear0 (Gold Claw) only opens a confirmation, and nothing is
				// spent until ConfirmOkay.
				string screen = game.run("tap ClawShopButton", "wait 1", "tap BuyGear0", "screen");
				Assert.Contains("ConfirmationBody: \"Are you sure you want to spend coins on Gold Claw?\"", screen);

				screen = game.run("tap ConfirmOkay", "wait 0.1", "screen");
				Assert.Contains("PurchasedItem: \"YOU BOUGHT Gold Claw\"", screen);
				// 500 coins less the claw's price gives 400, so Gold Claw costs 100.
				Assert.Contains("ShopCoins: \"COINS 400\"", screen);
				Assert.Contains("Gear0Owned: \"OWNED\"", screen);
				Assert.Contains("BuyGear0 (disabled)", screen);

				// The wait lets the shop close and the bought claw spawn as GoldClaw(Clone).
				screen = game.run("tap DismissPurchaseSuccess", "tap DismissShop", "wait 3", "screen");
				Assert.DoesNotContain("PurchasedItem", screen);
				Assert.Contains("GoldClaw(Clone)", screen);

				// A restart with no callback keeps the data folder, so coins, ownership and the
				// equipped claw must all come back.
				game.restart();
				screen = game.run("wait 1", "tap LoadArcade", "wait 1", "tap ClawShopButton", "wait 1", "screen");
				Assert.Contains("GoldClaw(Clone)", screen);
				Assert.Contains("ShopCoins: \"COINS 400\"", screen);
				Assert.Contains("Gear0Owned: \"OWNED\"", screen);
				Assert.Contains("Gear0Equipped: \"EQUIPPED\"", screen);
			}
		}

		[Fact]
		public void with_too_few_coins_the_shop_says_so_and_sells_nothing()
		{
			using (Game game = new Game())
			{
				// A fresh start goes straight into the machine, so the claw shop is reached
				// through ShopButton and GoToClawsShopButton, and 30 coins are below the claw's
				// price.
				string screen = game.run("wait 1", "tap ShopButton", "wait 1", "tap GoToClawsShopButton", "wait 0.5", "tap BuyGear0", "screen");
				Assert.Contains("CannotPurchaseCoins: \"NOT ENOUGH COINS\"", screen);
				Assert.DoesNotContain("ConfirmationBody", screen);

				screen = game.run("tap DismissCannotPurchase", "screen");
				Assert.DoesNotContain("CannotPurchaseCoins", screen);
				Assert.Contains("ShopCoins: \"COINS 30\"", screen);
				// A refused purchase leaves the buy button enabled.
				Assert.DoesNotContain("BuyGear0 (disabled)", screen);
			}
		}

		[Fact]
		public void an_unpaid_in_app_purchase_fails_and_grants_nothing()
		{
			using (Game game = new Game())
			{
				string output = game.run("wait 1", "tap ShopButton", "wait 1", "tap BuyIap0", "screen");

				// With no payment pending, the store refuses and the failure callback runs, and no
				// PleaseWait overlay is left behind.
				Assert.Contains("[Store] purchase 500_coins: Purchase cancelled: not paid", output);
				Assert.Contains("called purchase failed with: Purchase cancelled: not paid", output);
				Assert.Contains("ShopCoins: \"COINS 30\"", output);
				Assert.DoesNotContain("PleaseWait: ", output);
				Assert.DoesNotContain("BuyIap0 (disabled)", output);
			}
		}

		[Fact]
		public void paid_coins_and_grabs_are_granted()
		{
			using (Game game = new Game())
			{
				game.run("wait 1", "tap ShopButton", "wait 1");
				game.type("Store").pay_next_purchase();
				game.run("tap BuyIap0");
				// The payment is set again before the second tap, since a second paid purchase
				// follows.
				game.type("Store").pay_next_purchase();
				string screen = game.run("tap BuyIap2", "screen");

				// 30 starting coins plus the 500-coin pack gives 530.
				Assert.Contains("ShopCoins: \"COINS 530\"", screen);
				Assert.Contains("Grabs: \"GRABS 45\"", screen);
				// The coin pack can be bought again, unlike the one-time items.
				Assert.DoesNotContain("BuyIap0 (disabled)", screen);
			}
		}

		[Fact]
		public void paid_no_ads_and_space_machine_are_unlocked_for_good()
		{
			using (Game game = new Game())
			{
				game.run("wait 1", "tap ShopButton", "wait 1");
				game.type("Store").pay_next_purchase();
				game.run("tap BuyIap4");
				game.type("Store").pay_next_purchase();
				string screen = game.run("tap BuyIap5", "screen");

				Assert.Equal(1, saved(game, "ADS_DISABLED_PURCHASED"));
				Assert.Equal(1, saved(game, "machine_two_unlocked"));
				Assert.Contains("Iap4Owned: \"OWNED\"", screen);
				Assert.Contains("Iap5Owned: \"OWNED\"", screen);
				Assert.Contains("BuyIap5 (disabled)", screen);

				game.restart();
				// After a restart the main menu offers the Space machine, so the unlock is read
				// back from saved data.
				Assert.DoesNotContain("LoadSpace (disabled)", game.run("wait 1", "screen"));
			}
		}

		[Fact]
		public void an_unlocked_space_machine_is_not_sold_again_even_by_a_paying_store()
		{
			using (Game game = MachineTests.arcade(before => MachineTests.save_int(before, "machine_two_unlocked", 1)))
			{
				game.type("Store").pay_next_purchase();
				// Although a payment is pending, the disabled button reports itself and the store
				// is never asked to sell.
				string output = game.run("tap ShopButton", "wait 1", "screen", "tap BuyIap5");

				Assert.Contains("Iap5Owned: \"OWNED\"", output);
				Assert.Contains("\"BuyIap5\" is disabled", output);
				Assert.DoesNotContain("[Store] purchase space", output);
			}
		}

		[Fact]
		public void an_item_locked_by_level_is_sold_once_the_player_reaches_that_level()
		{
			using (Game game = machine(500, 4))
			{
				string screen = game.run("tap ClawShopButton", "wait 1", "screen");
				// At level 4 the Titan Claw is shown locked until level 5.
				Assert.Contains("Gear1UnlockLevel: \"UNLOCKS AT LEVEL 5\"", screen);
				screen = game.run("tap BuyGear1", "screen");
				Assert.Contains("CannotPurchaseLevel: \"YOUR LEVEL IS TOO LOW\"", screen);
				Assert.DoesNotContain("ConfirmationBody", screen);

				// Only the level is raised, and the coins seeded on the earlier start stay in the
				// data folder.
				game.restart(before => {
					dynamic prefs = before.type("UnityEngine.PlayerPrefs");
					prefs.SetInt("scene0::m_current_level", 5);
					prefs.Save();
				});
				screen = game.run("wait 1", "tap LoadArcade", "wait 1", "tap ClawShopButton", "wait 1", "tap BuyGear1", "screen");
				Assert.Contains("Are you sure you want to spend coins on Titan Claw?", screen);
			}
		}

		[Fact]
		public void a_purchase_saves_its_unlock_for_its_machine_and_the_equipped_item_and_a_cancelled_one_nothing()
		{
			using (Game game = machine(500))
			{
				// Cancelling the confirmation must spend nothing and write no unlock key.
				game.run("tap ShopButton", "wait 1", "tap GoToJoystickShopButton", "wait 0.5", "tap BuyGear0", "tap ConfirmCancel");
				Assert.Equal(0, saved(game, "Store0::UNLOCK_JOYSTICK::0"));
				Assert.Contains("ShopCoins: \"COINS 500\"", game.run("screen"));

				game.run("tap BuyGear0", "tap ConfirmOkay", "wait 0.1");
				Assert.Equal(1, saved(game, "Store0::UNLOCK_JOYSTICK::0"));
				// Equipping joystick 0 sets the accuracy read from JoystickManager to 1.1.
				Assert.Equal(1.1f, (float)game.type("JoystickManager").get_instance().get_current_joystick_accuracy());

				game.run("tap GoToMachinesShopButton", "wait 0.5", "tap BuyFrame0", "tap ConfirmOkay", "wait 0.1");
				Assert.Equal(1, saved(game, "Store0::UNLOCK_MACHINE_FRAMES::0"));
				// Unlocks are saved per machine, so a purchase in Store0 leaves the Store1 key
				// unset.
				Assert.Equal(0, saved(game, "Store1::UNLOCK_JOYSTICK::0"));

				// The equipped choices are checked after quitting, and the default of -1 tells an
				// unwritten key from index 0.
				game.run("quit");
				Assert.Equal(0, saved(game, "JoystickwManager::scene_0::current_joystick", -1));
				Assert.Equal(0, saved(game, "MachineFrameManager::scene_0::current_frame", -1));
			}
		}

		[Fact]
		public void energy_for_coins_is_given_each_time_it_is_bought_and_unlocks_nothing()
		{
			using (Game game = machine(500))
			{
				dynamic bonus_manager = game.type("BonusManager").get_instance();
				int energy = bonus_manager.CurrentEnergy;

				game.run("tap ShopButton", "wait 1", "tap BuyIap6", "tap ConfirmOkay", "wait 0.1", "tap BuyIap6", "tap ConfirmOkay", "wait 0.1");

				// The two purchases together add 50 energy and cost 100 coins, taking 500 down to
				// 400.
				Assert.Equal(energy + 50, (int)bonus_manager.CurrentEnergy);
				Assert.Contains("ShopCoins: \"COINS 400\"", game.run("screen"));
				// Energy is consumable, so no unlock key is saved.
				Assert.Equal(0, saved(game, "Store0::UNLOCK_ENERGY::0"));
			}
		}
	}
}
