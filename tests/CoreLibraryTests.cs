/*
 * Runs two library checks in a fresh Game each: SaveSystem values outlive a restart while a key
 * deleted after saving stays gone, and the registry's own unit test, run by the program's manager,
 * reports nothing.
 */
using System;
using System.Collections;
using Xunit;

namespace Tests
{
	public class CoreLibraryTests
	{
		[Fact]
		public void saved_values_are_there_after_a_new_start_and_deleted_ones_stay_gone()
		{
			using (Game game = new Game())
			{
				dynamic save = game.type("SaveSystem");
				save.initialize();
				save.set_int("Tests::coins", 42);
				save.set_string("Tests::name", "claw");
				save.set_int("Tests::gone", 7);
				save.save_game_state();
				// The key is deleted after save_game_state, so the test needs the deletion to
				// persist without saving again.
				save.delete_key("Tests::gone");

				game.restart();
				// Looked up again because restart loads a new copy of the program, and the old
				// handle points at the old copy.
				save = game.type("SaveSystem");
				save.initialize();

				Assert.Equal(42, (int)game.type("UnityEngine.PlayerPrefs").GetInt("Tests::coins"));
				Assert.Equal("claw", (string)save.get_string("Tests::name", ""));
				Assert.False((bool)save.has_key("Tests::gone"));
			}
		}

		[Fact]
		public void the_registry_keeps_the_rules_of_its_unit_test()
		{
			using (Game game = new Game())
			{
				Type test_case = game.find_type("UnitTest.TestCase");
				Array cases = Array.CreateInstance(test_case, 1);
				cases.SetValue(System.Activator.CreateInstance(game.find_type("NamedValueRegistry_UnitTest")), 0);

				// The test passes only when run returns an empty sequence for the one case given.
				Assert.Empty((IEnumerable)game.type("UnitTest.UnitTestManager").run(cases));
			}
		}
	}
}
