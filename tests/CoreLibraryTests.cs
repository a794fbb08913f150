using System.Collections;
using UnityEngine;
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
				SaveSystem.initialize();
				SaveSystem.set_int("Tests::coins", 42);
				SaveSystem.set_string("Tests::name", "claw");
				SaveSystem.set_int("Tests::gone", 7);
				SaveSystem.save_game_state();
				SaveSystem.delete_key("Tests::gone");

				game.restart();
				SaveSystem.initialize();

				Assert.Equal(42, PlayerPrefs.GetInt("Tests::coins"));
				Assert.Equal("claw", SaveSystem.get_string("Tests::name", ""));
				Assert.False(SaveSystem.has_key("Tests::gone"));
			}
		}

		[Fact]
		public void the_registry_keeps_the_rules_of_its_unit_test()
		{
			using (Game game = new Game())
			{
				Assert.Empty(UnitTest.UnitTestManager.run(new NamedValueRegistry_UnitTest()));
			}
		}

		[Fact]
		public void ab_variables_keep_their_local_defaults_when_the_downloads_finish()
		{
			using (Game game = new Game())
			{
				bool finished = false;
				System.Action listener = () => finished = true;
				ABTestManager.OnDownloadsFinished += listener;
				Singleton<ABTestManager>.Instance.initialize("advertiser", null);
				ABTestManager.OnDownloadsFinished -= listener;

				Assert.True(finished);
				Assert.Equal(20, ABVariables.STARTING_GRAB_AMOUNT.Value);
				Assert.False(ABVariables.GDPR_PROMPT_ENABLED.Value);
			}
		}

		[Fact]
		public void wait_to_call_runs_after_its_delay_on_the_loop()
		{
			using (Game game = new Game())
			{
				MonoBehaviour owner = CoroutineManager.Instance;
				int calls = 0;
				GameHelper.wait_to_call(owner, () => ++calls, 1.0f, false);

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
				Assert.Equal("a claw\nmachine", UnityHelper.format_string("a claw machine", 7));

				Hashtable table = new Hashtable { { "grabs", 25 }, { "placement", "offer_wall" } };
				Hashtable back = table.to_json().hash_table_from_json();
				Assert.Equal("offer_wall", back["placement"]);
				Assert.Equal(25, System.Convert.ToInt32(back["grabs"]));

				BitArray flags = new BitArray(40);
				flags[3] = true;
				flags[39] = true;
				UnityHelper.save_bitarray_with_prefix("Tests::flags", flags);
				BitArray loaded = UnityHelper.load_bitarray_with_prefix("Tests::flags", 40);
				Assert.True(loaded[3] && loaded[39] && !loaded[4]);
			}
		}
	}
}
