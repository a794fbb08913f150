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
				save.delete_key("Tests::gone");

				game.restart();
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

				Assert.Empty((IEnumerable)game.type("UnitTest.UnitTestManager").run(cases));
			}
		}

		[Fact]
		public void ab_variables_keep_their_local_defaults_when_the_downloads_finish()
		{
			using (Game game = new Game())
			{
				string screen = game.run("wait 1", "screen");

				dynamic variables = game.type("ABVariables");
				Assert.DoesNotContain("scene Boot", screen);
				Assert.Equal(20, (int)variables.STARTING_GRAB_AMOUNT.Value);
				Assert.False((bool)variables.GDPR_PROMPT_ENABLED.Value);
			}
		}

		[Fact]
		public void wait_to_call_runs_after_its_delay_on_the_loop()
		{
			using (Game game = new Game())
			{
				int calls = 0;
				game.type("GameHelper").wait_to_call(game.type("CoroutineManager").Instance, new Action(() => ++calls), 1.0f, false);

				game.run("wait 0.5");
				Assert.Equal(0, calls);
				game.run("wait 0.6");
				Assert.Equal(1, calls);
			}
		}

		[Fact]
		public void helpers_wrap_text_and_read_back_json_and_flags()
		{
			using (Game game = new Game())
			{
				Assert.Equal("a claw\nmachine", (string)game.type("UnityHelper").format_string("a claw machine", 7));

				dynamic json = game.type("JsonExtensions");
				Hashtable table = new Hashtable { { "grabs", 25 }, { "placement", "offer_wall" } };
				Hashtable back = json.hash_table_from_json((string)json.to_json(table));
				Assert.Equal("offer_wall", back["placement"]);
				Assert.Equal(25, Convert.ToInt32(back["grabs"]));

				BitArray flags = new BitArray(40);
				flags[3] = true;
				flags[39] = true;
				game.type("UnityHelper").save_bitarray_with_prefix("Tests::flags", flags);
				BitArray loaded = game.type("UnityHelper").load_bitarray_with_prefix("Tests::flags", 40, false);
				Assert.True(loaded[3] && loaded[39] && !loaded[4]);
			}
		}
	}
}
