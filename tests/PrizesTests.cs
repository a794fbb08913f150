/*
 * Checks how grabbed prizes and puzzle pieces reach the prizes and puzzle screens, how a full
 * prize line is completed and traded in, and what the save keeps. Some facts start fresh and write
 * counts straight into the running save. Others use arcade, which restarts with values saved ahead
 * of the second start and then loads the Arcade machine. piece_under_the_claw spawns a piece and
 * moves it to where the claw waits. Persistence is checked by restarting and reading the
 * SaveSystem keys, with a default that a missing key would fail against.
 */
using System;
using Xunit;
using static Tests.MachineTests;

namespace Tests
{
	public class PrizesTests
	{
		/// <summary>
		/// The puzzle pieces lying in the machine.
		/// </summary>
		static System.Collections.IList pieces_in_machine(Game game)
		{
			// ItemBase+ItemType is the reflection name of an enum nested in ItemBase; its
			// ITEM_PUZZLE value selects the spawner's puzzle pieces.
			object puzzle_type = Enum.Parse(game.find_type("ItemBase+ItemType"), "ITEM_PUZZLE");
			return (System.Collections.IList)game.type("Spawner").get_instance().get_objects_by_type((dynamic)puzzle_type);
		}

		/// <summary>
		/// A piece is spawned as the puzzle timer spawns one, before the refill fills the machine, the claw is moved to
		/// the empty corner, and once the piece has landed it is laid in that corner under the claw; returns its name.
		/// </summary>
		static string piece_under_the_claw(Game game)
		{
			game.run("wait 0.5");
			// Spawning with true must return a piece; the 1.5 s wait lets it land before the claw
			// is moved with the MachineTests command.
			Assert.NotNull(game.type("PuzzleManager").get_instance().spawn_puzzle_piece(true));
			game.run("wait 1.5");
			game.run(TO_EMPTY_CORNER);
			dynamic piece = pieces_in_machine(game)[0];
			// The first piece found is laid at (0.9, 0.1, -0.9), the corner the claw was moved
			// above, so the next Grab takes it.
			piece.transform.position = (dynamic)System.Activator.CreateInstance(game.find_type("UnityEngine.Vector3"), 0.9f, 0.1f, -0.9f);
			return piece.name;
		}

		/// <summary>
		/// A start into the Arcade machine from the main menu, on a data folder where it has been played once and
		/// where saved sets what the test needs.
		/// </summary>
		static Game arcade(Action<dynamic> saved)
		{
			Game game = new Game();
			game.run("wait 1");
			game.restart(before => {
				// saved gets the SaveSystem type, and save_game_state after it writes those values
				// before the second start loads them.
				saved(before.type("SaveSystem"));
				before.type("SaveSystem").save_game_state();
			});
			game.run("wait 1", "tap LoadArcade", "wait 1");
			return game;
		}

		// the saved count of a prize of the Arcade machine's line
		static void set_count(dynamic save, int line, int rarity, int count)
		{
			save.set_int("s_0::CS" + line + "::P" + rarity + "::num_collected", count);
		}

		[Fact]
		public void a_grabbed_prize_goes_into_its_line_on_the_prizes_screen_and_is_kept_and_the_tip_tells_how_to_return()
		{
			using (Game game = new Game())
			{
				string screen = game.run("wait 2", "tap Grab", "wait 8", "tap OpenPrizes", "wait 1", "screen");
				Assert.Contains("Prize0: \"Bear Very Common\"", screen);
				Assert.Contains("LineCount0_0: \"VERY COMMON: 1\"", screen);
				Assert.Contains("LineCount0_1: \"COMMON: 0\"", screen);
				Assert.Contains("LineCount1_0: \"VERY COMMON: 0\"", screen);
				screen = game.run("tap NavigationTipOk", "tap DismissPrizes", "wait 3", "screen");
				Assert.DoesNotContain("PrizesPage", screen);
				Assert.Contains("Return to the Prize Screen by using the Prize Button in the Menu.", screen);

				game.restart();
				// The default 0 is what a missing key gives, so reading 1 shows the grab was
				// saved.
				Assert.Equal(1, (int)game.type("SaveSystem").get_int("s_0::CS0::P0::num_collected", 0));
			}
		}

		[Fact]
		public void the_last_missing_prize_completes_its_line_with_its_message_and_opens_the_prizes_screen_at_it()
		{
			using (Game game = new Game())
			{
				for (int rarity = 1; rarity < 5; ++rarity)
				{
					set_count(game.type("SaveSystem"), 0, rarity, 1);
				}
				string screen = game.run("wait 2", "tap Grab", "wait 9", "screen");
				Assert.Contains("Text: \"COLLECTION COMPLETE!\"", screen);
				Assert.DoesNotContain("PrizesPage", screen);
				screen = game.run("wait 3", "screen");
				Assert.Contains("PrizesPage", screen);
				Assert.Contains("LineCount0_0: \"VERY COMMON: 1\"", screen);
				Assert.Contains("LineComplete0: \"LINE COMPLETE: TRADE IT IN!\"", screen);
			}
		}

		[Fact]
		public void a_completed_line_is_traded_in_tier_by_tier_until_it_cannot_be()
		{
			using (Game game = arcade(save => {
				for (int rarity = 0; rarity < 5; ++rarity)
				{
					set_count(save, 0, rarity, 2);
				}
				set_count(save, 1, 0, 3);
			}))
			{
				dynamic player = game.type("Player").get_instance();
				int coins = player.CurrentCurrency;
				string screen = game.run("tap OpenPrizes", "wait 1", "screen");
				Assert.Contains("LineComplete0: \"LINE COMPLETE: TRADE IT IN!\"", screen);
				Assert.DoesNotContain("LineComplete1: \"", screen);

				Assert.Contains("ConfirmationBody: \"Trade in Bear 100 COINS?\"", game.run("tap TradeIn0", "screen"));
				screen = game.run("tap ConfirmOkay", "wait 2", "screen");
				Assert.Equal(coins + 100, (int)player.CurrentCurrency);
				// A trade-in takes one of each rarity, 2 down to 1, and pays 100 coins the first
				// time and 10 grabs the second.
				Assert.Contains("LineCount0_0: \"VERY COMMON: 1\"", screen);
				Assert.Contains("LineCount0_4: \"VERY RARE: 1\"", screen);
				Assert.Contains("LineRankProgress0: \"RANK PROGRESS 50%\"", screen);

				int grabs = player.CurrentConsumables;
				Assert.Contains("ConfirmationBody: \"Trade in Bear 10 GRABS?\"", game.run("tap TradeIn0", "screen"));
				screen = game.run("tap ConfirmOkay", "wait 2", "screen");
				Assert.Equal(grabs + 10, (int)player.CurrentConsumables);
				Assert.Contains("LineCount0_0: \"VERY COMMON: 0\"", screen);
				// With the counts at 0 the rank rises to Silver and the line no longer shows as
				// complete.
				Assert.Contains("LineRank0: \"RANK Silver\"", screen);
				Assert.DoesNotContain("LineComplete0: \"", screen);

				screen = game.run("tap TradeIn1", "screen");
				Assert.Contains("ConfirmationBody: \"Can't trade in DalraTec 100 COINS.\"", screen);
				Assert.Contains("ConfirmOkay (disabled)", screen);
				game.run("tap ConfirmCancel");
				Assert.Contains("LineCount1_0: \"VERY COMMON: 3\"", game.run("wait 1", "screen"));

				game.restart();
				dynamic save = game.type("SaveSystem");
				// -1 as default separates a missing key from a saved 0: the line's count, times
				// traded in and bonus level must all have been written.
				Assert.Equal(0, (int)save.get_int("s_0::CS0::P2::num_collected", -1));
				Assert.Equal(2, (int)save.get_int("scene0::CS0::m_num_times_traded_in", -1));
				Assert.Equal(2, (int)save.get_int("scene0::CS0::m_trade_in_bonus_level", -1));
			}
		}
	
		[Fact]
		public void a_grabbed_piece_goes_into_its_puzzle_on_the_puzzle_screen_and_is_kept()
		{
			using (Game game = new Game())
			{
				game.type("SaveSystem").set_int("PuzzleFrameManager::scene_0::current_frame", 1);
				// The name is cut to what the puzzle screen lists; for example
				// ArcadePuzzle0Piece8(Clone) becomes Piece8.
				string piece = piece_under_the_claw(game).Replace("(Clone)", "").Replace("ArcadePuzzle0", "");
				string screen = game.run("tap Grab", "wait 8", "screen");
				Assert.Contains("TimesCompleted: \"TIMES COMPLETED: 0\"", screen);
				Assert.Contains("PuzzleName: \"ARCADE PUZZLE 1\"", screen);
				Assert.Contains("FrameName: \"STAR PUZZLE FRAME\"", screen);
				Assert.DoesNotContain("PuzzleShown: \"", screen);
				// PuzzleShown appears only after TogglePieces, and the earlier screen, without it,
				// is the one searched for the piece under ArcadePuzzle0.
				Assert.Contains("PuzzleShown: \"PUZZLE SHOWN IN THE MACHINE\"", game.run("tap TogglePieces", "screen"));
				Assert.Contains("    ArcadePuzzle0\n      " + piece + "\n", screen);
				Assert.Equal(0, pieces_in_machine(game).Count);

				game.restart();
				Assert.Equal(1, (int)game.type("SaveSystem").get_int("PzlMgr::s_0::pzl0::pcs_collected", 0));
			}
		}

		[Fact]
		public void the_last_piece_completes_the_puzzle_which_pays_its_reward_and_starts_again()
		{
			using (Game game = new Game())
			{
				dynamic save = game.type("SaveSystem");
				// 0xff marks pieces 0 to 7 as held and 0x100 marks only piece 8 as spawnable, one
				// bit per piece, so the spawned piece must be Piece8.
				save.set_int("PzlMgr::s_0::pzl0::has_puzzle_pieces-p0", 0xff);
				save.set_int("PzlMgr::s_0::pzl0::is_spawnable-p0", 0x100);
				string piece = piece_under_the_claw(game);
				// one piece at a time in the machine, and only the one not yet collected
				Assert.Null(game.type("PuzzleManager").get_instance().spawn_puzzle_piece(true));
				Assert.Equal(1, pieces_in_machine(game).Count);
				Assert.Equal("ArcadePuzzle0Piece8(Clone)", piece);

				dynamic player = game.type("Player").get_instance();
				int grabs = player.CurrentConsumables;
				string screen = game.run("tap Grab", "wait 8", "screen");
				// The grab costs one, and completing the puzzle pays 25 grabs.
				Assert.Equal(grabs - 1 + 25, (int)player.CurrentConsumables);
				Assert.Contains("      Piece0\n", screen);
				Assert.Contains("      Piece8\n", screen);

				// Ten seconds later the tab has moved on to ARCADE PUZZLE 2 without Piece0, and
				// switching back shows puzzle 1 completed once.
				screen = game.run("wait 10", "tap PuzzlesTab", "screen");
				Assert.DoesNotContain("      Piece0\n", screen);
				Assert.Contains("PuzzleName: \"ARCADE PUZZLE 2\"", screen);
				Assert.DoesNotContain("SwitchPuzzle (disabled)", screen);
				Assert.Contains("PuzzleName: \"ARCADE PUZZLE 1\"", game.run("tap SwitchPuzzle", "wait 1", "screen"));
				Assert.Contains("TimesCompleted: \"TIMES COMPLETED: 1\"", game.run("screen"));

				game.restart();
				// After the restart the save holds one completion and zero collected pieces for
				// puzzle 0.
				Assert.Equal(1, (int)save.get_int("PzlMgr::s_0::pzl0::times_completed", 0));
				Assert.Equal(0, (int)save.get_int("PzlMgr::s_0::pzl0::pcs_collected", -1));
			}
		}
	}
}
