/*
 * Drives the running game through script commands (wait, tap, touch, screen) and dynamic lookups
 * of its types to check the claw machine's powers, energy, gems and boosts. Each fact builds a
 * Game with arcade, space or from_menu. These load a machine and then write the player's level, so
 * the wanted powers are open. The other helpers move items by setting their positions, turn
 * objects into touch points through the camera, and read energy, items and screen text. Each Game
 * lives in a using block, so nothing carries from one fact to the next, though a fact may restart
 * its own Game to see what the save keeps.
 */
using System;
using System.Globalization;
using Xunit;

namespace Tests
{
	public class PowersTests
	{
		/// <summary>
		/// A first start, into the Arcade machine, with the player at that level (the powers unlock by level).
		/// </summary>
		static Game arcade(int level)
		{
			Game game = new Game();
			// The level is written after the first second, on the Player instance of the running
			// machine, and the 0.1 s wait gives the game frames to act on it before a fact taps a
			// power.
			game.run("wait 1");
			game.type("Player").get_instance().CurrentLevel = level;
			game.run("wait 0.1");
			return game;
		}

		/// <summary>
		/// A machine loaded from the main menu of a second start (its button LoadArcade or LoadSpace), with the player at
		/// that level; before_start changes the saved game first.
		/// </summary>
		static Game from_menu(string load_button, int level, Action<Game> before_start = null)
		{
			Game game = new Game();
			game.run("wait 1");
			// restart runs before_start ahead of the second start, so whatever the callback saves
			// is what that start loads.
			game.restart(before_start);
			// One second for the main menu, then the tap picks the machine, and two seconds let it
			// load before its Player is changed.
			game.run("wait 1", "tap " + load_button, "wait 2");
			game.type("Player").get_instance().CurrentLevel = level;
			game.run("wait 0.1");
			return game;
		}

		static Game space(int level)
		{
			// The flag is set and saved inside the callback, so it is in the save before the
			// second start reads it and LoadSpace is tapped.
			return from_menu("LoadSpace", level, before => {
				before.type("SaveSystem").set_int("machine_two_unlocked", 1);
				before.type("SaveSystem").save_game_state();
			});
		}

		static dynamic bonus_manager(Game game)
		{
			return game.type("BonusManager").get_instance();
		}

		static int energy(Game game)
		{
			// The facts compare whole points, for example 30 at the start minus 10 for the bomb
			// gives 20.
			return (int)bonus_manager(game).CurrentEnergy;
		}

		static dynamic find(Game game, string name)
		{
			// GameObject.Find returns an active object of that exact name, or null if there is
			// none; spawned items are found by their "(Clone)" suffix.
			return game.type("UnityEngine.GameObject").Find(name);
		}

		static dynamic vector(Game game, float x, float y, float z)
		{
			// The game's own Vector3 is built by reflection from its found type, with the three
			// floats passed to its (x, y, z) constructor.
			return System.Activator.CreateInstance(game.find_type("UnityEngine.Vector3"), x, y, z);
		}

		/// <summary>
		/// The special item (gem or boost) of that name spawned and dropped into the prize box, which collects it.
		/// </summary>
		static void collect(Game game, string name)
		{
			collect(game, special_item(game, name));
		}

		static void collect(Game game, dynamic item)
		{
			// The item is set above the prize box at (-0.75, 0.3, -0.75), and the 0.2 s wait lets
			// it fall in and be counted.
			item.transform.position = vector(game, -0.75f, 0.3f, -0.75f);
			game.run("wait 0.2");
		}

		/// <summary>
		/// The coins a coin of 1 gives when collected.
		/// </summary>
		static int coin(Game game)
		{
			dynamic player = game.type("Player").get_instance();
			int before = (int)player.CurrentCurrency;
			// A coin of value 1 is dropped into the box and the gain is the difference, so under
			// an x2 boost the same coin returns twice what it did before.
			collect(game, game.type("Spawner").get_instance().spawn_coin(1, false));
			return (int)player.CurrentCurrency - before;
		}

		/// <summary>
		/// That item moved to the near half of the machine, which nothing hides from the camera.
		/// </summary>
		static dynamic in_view(Game game, string name)
		{
			dynamic item = find(game, name);
			// (0.7, 0.1, -0.7) lies in the near half, so a screen_point taken there hits the item
			// itself.
			item.transform.position = vector(game, 0.7f, 0.1f, -0.7f);
			game.run("wait 0.2");
			return item;
		}

		/// <summary>
		/// The screen point (for touch) where the main camera shows that object.
		/// </summary>
		static string screen_point(Game game, dynamic target)
		{
			dynamic camera = game.type("UnityEngine.Camera").main;
			// The offset from the camera to the target is turned into camera space by the inverse
			// of the camera's rotation, so z is the depth along the view and x and y are sideways
			// and up.
			dynamic seen = game.type("UnityEngine.Quaternion").Inverse(camera.transform.rotation) * (target.transform.position - camera.transform.position);
			// fieldOfView is the vertical angle in degrees, so fov * PI / 360 is half of it in
			// radians; at 60 degrees, tan(30 degrees) is about 0.577, the half height of the view
			// at depth 1.
			double half_height = Math.Tan(camera.fieldOfView * Math.PI / 360.0);
			// Dividing by z projects onto the depth-1 plane, dividing by the half size gives -1..1
			// across the view, and (v + 1) / 2 times the screen size gives pixels from the left
			// and bottom edges; a target dead ahead lands at width / 2, height / 2.
			double x = (seen.x / seen.z / (half_height * camera.aspect) + 1.0) / 2.0 * (int)game.type("UnityEngine.Screen").width;
			double y = (seen.y / seen.z / half_height + 1.0) / 2.0 * (int)game.type("UnityEngine.Screen").height;
			// One decimal in the invariant culture means the touch command always gets a dot as
			// decimal mark.
			return x.ToString("F1", CultureInfo.InvariantCulture) + " " + y.ToString("F1", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Taps that power's HUD button, then touches the screen at that point, where the power takes its target.
		/// </summary>
		static void use_power_at(Game game, string power_button, string point)
		{
			// The half-second wait after the tap lets the power wait for its target before the
			// touch begins and ends at the same point.
			game.run("tap " + power_button, "wait 0.5", "touch began " + point, "touch ended " + point);
		}

		static System.Collections.Generic.List<dynamic> items(Game game)
		{
			System.Collections.Generic.List<dynamic> list = new System.Collections.Generic.List<dynamic>();
			// Enumerating a Transform yields its direct children, so the list holds the Transforms
			// of the items under the Spawner, not their GameObjects.
			foreach (dynamic item in game.type("Spawner").get_instance().transform)
			{
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// What the screen shows of the items in the machine.
		/// </summary>
		static string in_spawner(string screen)
		{
			// The pattern takes the two-space Spawner line of the dump and every four-space line
			// right after it, stopping at the first line indented less; with no Spawner line the
			// result is empty.
			return System.Text.RegularExpressions.Regex.Match(screen, "\n  Spawner\n(    .*\n)*").Value;
		}

		static string positions(System.Collections.Generic.List<dynamic> items)
		{
			string text = "";
			foreach (dynamic item in items)
			{
				dynamic position = item.position;
				text += item.name + " " + ((float)position.x).ToString("F4") + " " + ((float)position.y).ToString("F4") + " " + ((float)position.z).ToString("F4") + "\n";
			}
			return text;
		}

		[Fact]
		public void the_bomb_spends_its_energy_and_explodes_among_the_items()
		{
			using (Game game = arcade(1))
			{
				System.Collections.Generic.List<dynamic> in_machine = items(game);
				string before = positions(in_machine);
				// At level 1, Power0 is the bomb: the tap spends 10 of the 30 points, leaves 20,
				// and the bomb clone is in the scene half a second later.
				string screen = game.run("tap Power0", "wait 0.5", "screen");
				Assert.Contains("Power0Icon: \"power_bomb\"", screen);
				Assert.Contains("Energy: \"ENERGY 20\"", screen);
				Assert.Contains("BombPrefab(Clone)", screen);
				// While the bomb falls, TopBack shows as disabled; it is enabled during the
				// explosion and disabled again two seconds later.
				Assert.Contains("TopBack (disabled)", screen);

				screen = game.run("wait 1.6", "screen");
				Assert.DoesNotContain("BombPrefab(Clone)", screen);
				Assert.Contains("ExplosionFX(Clone)", screen);
				Assert.DoesNotContain("TopBack (disabled)", screen);
				// in_machine still holds the same Transforms, so text built from them now shows
				// where the blast moved them.
				Assert.NotEqual(before, positions(in_machine));
				Assert.Contains("TopBack (disabled)", game.run("wait 2", "screen"));
			}
		}

		[Fact]
		public void the_flick_tosses_the_touched_prize_into_the_prize_box()
		{
			using (Game game = arcade(4))
			{
				// At level 4, Power3 is the flick, which costs 25: the 30 points drop to 5.
				dynamic prize = in_view(game, "DalraTecVeryCommon(Clone)");
				string point = screen_point(game, prize);
				use_power_at(game, "Power3", point);
				game.run("wait 3");

				Assert.Equal(5, energy(game));
				// prize is dynamic, so == null binds to Unity's object equality, which is true
				// once the object has been destroyed.
				Assert.True(prize == null);
				// Collection set 1 is the DalraTec line and index 0 is its very common prize, so a
				// count of one means the flick landed it in the box.
				Assert.Equal(1, (int)game.type("CollectionSetManager").get_instance().get_collection_sets()[1].get_prize_script_by_index(0).get_num_collected());
			}
		}

		[Fact]
		public void the_tractor_beam_carries_the_touched_prize_to_the_prize_box()
		{
			using (Game game = space(2))
			{
				dynamic prize = in_view(game, "SpacesuitVeryCommon(Clone)");
				string point = screen_point(game, prize);
				// In the Space machine at level 2, Power1 is the tractor beam; its 15 are paid as
				// soon as the target is touched, and the carry itself uses the 12 s waited.
				use_power_at(game, "Power1", point);
				Assert.Equal(15, energy(game));
				game.run("wait 12");

				Assert.True(prize == null);
				Assert.Equal(1, (int)game.type("CollectionSetManager").get_instance().get_collection_sets()[1].get_prize_script_by_index(0).get_num_collected());
			}
		}

		/// <summary>
		/// The screen point where the main camera shows the floor, at the place that in_view clears for that item.
		/// </summary>
		static string floor_point(Game game, string name)
		{
			// The touch point is taken while the item stands in the near half; moving the item to
			// (0.7, 0.1, 0.7) then leaves only the floor under that point.
			dynamic item = in_view(game, name);
			string point = screen_point(game, item);
			item.transform.position = vector(game, 0.7f, 0.1f, 0.7f);
			game.run("wait 0.2");
			return point;
		}

		[Fact]
		public void a_flick_or_a_tractor_beam_touched_on_the_floor_ends_and_leaves_the_claw_free()
		{
			using (Game game = arcade(4))
			{
				string point = floor_point(game, "DalraTecVeryCommon(Clone)");
				use_power_at(game, "Power3", point);
				game.run("wait 3");

				// The flick still costs its 25 when it touches the floor, and afterwards the
				// joystick is not disabled, so the claw can move again.
				Assert.Equal(5, energy(game));
				Assert.False((bool)bonus_manager(game).is_joystick_disabled());
			}
			using (Game game = space(2))
			{
				string point = floor_point(game, "SpacesuitVeryCommon(Clone)");
				use_power_at(game, "Power1", point);
				Assert.Equal(15, energy(game));
				game.run("wait 8");
				Assert.False((bool)bonus_manager(game).is_joystick_disabled());

				// The energy regenerated during the 8 s is read first, so the next check is only
				// the 15 of a second beam, which must still work after the first one ended on the
				// floor.
				int energy_left = energy(game);
				dynamic prize = in_view(game, "SpacesuitVeryCommon(Clone)");
				point = screen_point(game, prize);
				use_power_at(game, "Power1", point);
				Assert.Equal(energy_left - 15, energy(game));
			}
		}

		[Fact]
		public void phase_out_vaporizes_the_coins_for_its_time_then_the_machine_refills()
		{
			using (Game game = space(3))
			{
				// In the Space machine at level 3, Power2 is Phase Out; after 2.5 s no coin clone
				// is listed under the Spawner while the power's name shows.
				string screen = game.run("tap Power2", "wait 2.5", "screen");
				Assert.DoesNotMatch("Coin[0-9]+\\(Clone\\)", in_spawner(screen));
				Assert.Contains("Name: \"Phase Out\"", screen);

				// Eleven seconds later the name is gone and coins are listed under the Spawner
				// again.
				screen = game.run("wait 11", "screen");
				Assert.DoesNotContain("Name: \"Phase Out\"", screen);
				Assert.Matches("Coin[0-9]+\\(Clone\\)", in_spawner(screen));
			}
		}

		[Fact]
		public void the_black_hole_swallows_every_item_and_the_machine_refills()
		{
			using (Game game = space(4))
			{
				// The prizes are found before the power, so the references are still there to
				// check; afterwards both must compare equal to null.
				dynamic[] prizes = { find(game, "InvaderVeryCommon(Clone)"), find(game, "SpacesuitVeryCommon(Clone)") };
				string screen = game.run("tap Power3", "wait 5", "screen");

				Assert.All(prizes, prize => Assert.True(prize == null));
				Assert.Matches("Coin[0-9]+\\(Clone\\)", in_spawner(screen));
			}
		}

		[Fact]
		public void the_laser_sight_shines_under_the_claw_until_the_claw_drops()
		{
			using (Game game = space(1))
			{
				dynamic laser = find(game, "Laser").GetComponent(game.find_type("UnityEngine.LineRenderer"));
				Assert.False(laser.enabled);
				game.run("tap Power0", "wait 0.5");
				Assert.True(laser.enabled);
				// The laser sight is Power0 in the Space machine and costs 10, taking 30 down to
				// 20; Grab turns the LineRenderer off again.
				Assert.Equal(20, energy(game));
				game.run("tap Grab", "wait 0.5");
				Assert.False(laser.enabled);
			}
		}

		[Fact]
		public void a_power_needs_its_energy_and_an_idle_claw()
		{
			using (Game game = arcade(4))
			{
				// Power0 spends 10 of the 30, so Power3's 25 cannot be paid from the 20 left; the
				// refusal is logged and the 20 stay.
				string output = game.run("tap Power0", "tap Power3", "wait 0.5");
				Assert.Contains("Can't afford power. Bonus Cost = 25", output);
				Assert.Equal(20, energy(game));

				// With the claw moving after Grab, Power0 is refused without the afford message
				// and costs nothing, although 20 points would pay for it.
				output = game.run("wait 2", "tap Grab", "wait 0.2", "tap Power0", "wait 0.2");
				Assert.DoesNotContain("Can't afford", output);
				Assert.Equal(20, energy(game));
			}
		}

		[Fact]
		public void energy_regenerates_a_point_each_regeneration_time_and_shows()
		{
			using (Game game = arcade(1))
			{
				// The regeneration time is written in the invariant culture so the wait command
				// gets a dot as decimal mark.
				string regen_time = ((float)bonus_manager(game).get_energy_regen_time()).ToString(CultureInfo.InvariantCulture);
				game.run("tap Power0", "wait 0.1");
				int spent = energy(game);
				Assert.Contains("Energy: \"ENERGY " + spent + "\"", game.run("screen"));

				// One period adds one point and two more add two, so the HUD goes from spent to
				// spent + 1 to spent + 3.
				Assert.Contains("Energy: \"ENERGY " + (spent + 1) + "\"", game.run("wait " + regen_time, "screen"));
				Assert.Contains("Energy: \"ENERGY " + (spent + 3) + "\"", game.run("wait " + regen_time, "wait " + regen_time, "screen"));
			}
		}

		[Fact]
		public void energy_does_not_regenerate_past_its_maximum_and_double_energy_halves_the_time()
		{
			using (Game game = arcade(1))
			{
				float regen_time = (float)bonus_manager(game).get_energy_regen_time();
				// 30 + 20 reaches 50, and waiting past one regeneration period still leaves 50,
				// the maximum.
				bonus_manager(game).increment_energy(20, "Test");
				game.run("wait " + (regen_time + 0.5f).ToString(CultureInfo.InvariantCulture));
				Assert.Equal(50, energy(game));

				game.run("tap Power0", "wait 0.1");
				// The bomb takes 50 to 40; X2Energy halves the period, so half of it plus 0.2 s
				// adds one point, giving 41.
				collect(game, "X2Energy");
				Assert.Equal(regen_time / 2, (float)bonus_manager(game).get_energy_regen_time());
				game.run("wait " + (regen_time / 2 + 0.2f).ToString(CultureInfo.InvariantCulture));
				Assert.Equal(41, energy(game));
			}
		}

		/// <summary>
		/// The items under the claw moved aside into the empty corner, and that item put under the claw.
		/// </summary>
		static void under_the_claw(Game game, dynamic item)
		{
			foreach (dynamic other in items(game))
			{
				// Every item within 0.5 of (0.3, 0.3) in x and z, except the SpawnPoint, goes to
				// the corner at (0.9, 0.1, -0.9); an item at x 0.55, z 0.3 would be moved.
				if (other.name != "SpawnPoint" && Math.Abs((float)other.position.x - 0.3f) < 0.5f && Math.Abs((float)other.position.z - 0.3f) < 0.5f)
				{
					other.position = vector(game, 0.9f, 0.1f, -0.9f);
				}
			}
			item.transform.position = vector(game, 0.3f, 0.1f, 0.3f);
			game.run("wait 0.5");
		}

		static dynamic special_item(Game game, string name)
		{
			dynamic spawner = game.type("Spawner").get_instance();
			dynamic[] special_items = spawner.get_special_items();
			// The index of the named item in the spawner's special items is what
			// spawn_special_item takes.
			return spawner.spawn_special_item(Array.FindIndex(special_items, item => item.name == name), false);
		}

		static bool emitting(Game game, string fx)
		{
			return (bool)find(game, fx).GetComponent(game.find_type("UnityEngine.ParticleEmitter")).emit;
		}

		[Fact]
		public void the_strong_claw_holds_a_very_heavy_prize_that_the_claw_alone_drops()
		{
			// Each pass runs its own game, the first without the power and the second with it, so
			// the two outcomes can be compared.
			foreach (bool strong_claw in new bool[] { false, true })
			{
				// the claw's first three grabs, which the game makes easier, already played
				using (Game game = from_menu("LoadArcade", 2, before => {
					before.type("SaveSystem").set_int("PrizeClawManager::modified_grab_count", 3);
					before.type("SaveSystem").save_game_state();
				}))
				{
					under_the_claw(game, game.type("Spawner").get_instance().spawn_prize(0, (dynamic)Enum.Parse(game.find_type("CollectionSetManager+RarityTypes"), "VERY_RARE"), false));
					if (strong_claw)
					{
						// In the Arcade machine at level 2, Power1 is the strong claw: 30 down to
						// 15.
						game.run("tap Power1", "wait 0.1");
						Assert.Equal(15, energy(game));
					}
					string output = game.run("tap Grab", "wait 10");

					// Concatenating the bool prints False or True, so the log must show
					// Status=False without the power and Status=True with it.
					Assert.Contains("Name=BearVeryRare, Type=Prize, Weight=VeryHeavy, Status=" + strong_claw, output);
					Assert.Equal(strong_claw ? 1 : 0, (int)game.type("CollectionSetManager").get_instance().get_collection_sets()[0].get_prize_script_by_index(4).get_num_collected());
				}
			}
		}

		[Fact]
		public void the_magnet_claw_carries_the_items_near_the_claw_with_the_one_it_grabs()
		{
			using (Game game = arcade(3))
			{
				dynamic[] near = { find(game, "BearVeryCommon(Clone)"), find(game, "Coin5(Clone)") };
				under_the_claw(game, near[0]);
				// The coin is placed after under_the_claw, 0.25 beside the bear, so it stays near
				// the claw instead of being moved to the corner.
				near[1].transform.position = vector(game, 0.55f, 0.1f, 0.3f);
				game.run("wait 0.5", "tap Power2", "wait 0.1");
				// At level 3, Power2 is the magnet claw: 30 down to 10.
				Assert.Equal(10, energy(game));
				string output = game.run("tap Grab", "wait 10");

				// Each carried item ends up destroyed or inactive, and the log names the bear as
				// collected by the claw.
				Assert.All(near, item => Assert.True(item == null || !(bool)item.activeInHierarchy));
				Assert.Contains("CollectionType=Claw, CollectionName=Bear", output);
			}
		}

		[Fact]
		public void a_gem_the_claw_lands_gives_its_energy_with_its_fx()
		{
			using (Game game = arcade(1))
			{
				under_the_claw(game, special_item(game, "BlueGem"));
				string screen = game.run("tap Grab", "wait 7.5", "screen");

				// 30, 20 for the blue gem and the point regenerated at 6 s
				Assert.Contains("Energy: \"ENERGY 51\"", screen);
				Assert.True(emitting(game, "ItemCollectedFX"));
				Assert.False(emitting(game, "LevelFX"));
			}
		}

		[Fact]
		public void each_gem_gives_what_its_kind_gives()
		{
			using (Game game = arcade(1))
			{
				dynamic player = game.type("Player").get_instance();
				int energy_before = energy(game);
				collect(game, "BlueGem");
				Assert.Equal(energy_before + 20, energy(game));

				int grabs = (int)player.CurrentConsumables;
				collect(game, "PurpleGem");
				Assert.Equal(grabs + 4, (int)player.CurrentConsumables);

				collect(game, "RedGem");
				// The red gem takes the level from 1 to 3 and plays the LevelFX.
				Assert.Equal(3, (int)player.CurrentLevel);
				Assert.True(emitting(game, "LevelFX"));

				string screen = game.run("screen");
				collect(game, "GreenGem");
				// The Spawner section is measured on the screen taken before the green gem, so ten
				// or more extra lines after 3 s mean it spawned at least ten items.
				int items_before = in_spawner(screen).Split('\n').Length;
				Assert.True(in_spawner(game.run("wait 3", "screen")).Split('\n').Length >= items_before + 10);

				collect(game, "WhiteGem");
				screen = game.run("screen");
				Assert.Contains("Name: \"Fast Claw\"", screen);
				Assert.Contains("FastClawTimer: \"FAST CLAW 00:30\"", screen);
				object claw = game.type("PrizeClawManager").get_instance();
				// m_fast_claw_factor is private, so it is read by reflection on the instance's
				// runtime type, and the boxed value must be 1.5f.
				Assert.Equal(1.5f, claw.GetType().GetField("m_fast_claw_factor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(claw));
			}
		}

		[Fact]
		public void the_gem_boost_makes_the_gems_give_more()
		{
			using (Game game = arcade(1))
			{
				collect(game, "GemBoost");
				Assert.Contains("Name: \"Gem Boost\"", game.run("screen"));
				int energy_before = energy(game);
				collect(game, "BlueGem");
				// With Gem Boost a blue gem gives 25 instead of 20, and a purple gem gives 5 grabs
				// instead of 4.
				Assert.Equal(energy_before + 25, energy(game));
				int grabs = (int)game.type("Player").get_instance().CurrentConsumables;
				collect(game, "PurpleGem");
				Assert.Equal(grabs + 5, (int)game.type("Player").get_instance().CurrentConsumables);
			}
		}

		[Fact]
		public void a_double_coins_and_xp_boost_runs_with_its_timer_and_a_new_start_keeps_it_and_the_energy()
		{
			// at level 40, far from the next level, whose reward would add coins
			using (Game game = arcade(40))
			{
				int coin_value = coin(game);
				collect(game, "X2CoinsXP");
				string screen = game.run("screen");
				Assert.Contains("Name: \"x2 Coin/EXP\"", screen);
				Assert.Contains("X2CoinsXPTimer: \"x2 COINS/XP 04:59\"", screen);
				Assert.Equal(2 * coin_value, coin(game));
				// The bomb spends energy before the restart, so the reloaded HUD must show that
				// lowered value.
				game.run("tap Power0", "wait 1");
				int energy_before = energy(game);

				game.restart();
				screen = game.run("wait 1", "tap LoadArcade", "wait 2", "screen");
				Assert.Contains("Name: \"x2 Coin/EXP\"", screen);
				// Only the prefix 04:5 is checked, since some seconds pass during the restart and
				// the load.
				Assert.Contains("X2CoinsXPTimer: \"x2 COINS/XP 04:5", screen);
				Assert.Contains("Energy: \"ENERGY " + energy_before + "\"", screen);
				Assert.Equal(2 * coin_value, coin(game));
			}
		}

		[Fact]
		public void boosts_loaded_with_time_left_count_once_and_run_out()
		{
			using (Game game = from_menu("LoadArcade", 1, before => {
				before.type("SaveSystem").set_float("BonusManager::scene_0::x2_money_and_xp_timer", 4f);
				before.type("SaveSystem").set_float("BonusManager::scene_0::x5_money_and_xp_timer", 100f);
				before.type("SaveSystem").save_game_state();
			}))
			{
				// Both saved boosts run, giving 7, the 2 and the 5 added; a new X5CoinsXP while x5
				// is running leaves it at 7, not 12.
				Assert.Equal(7, (int)bonus_manager(game).get_money_and_xp_multiplier());
				collect(game, "X5CoinsXP");
				Assert.Equal(7, (int)bonus_manager(game).get_money_and_xp_multiplier());

				string screen = game.run("wait 2", "screen");
				// Two seconds on, the 4 s x2 timer has run out, leaving 5, and only the x5 boost
				// is shown.
				Assert.Equal(5, (int)bonus_manager(game).get_money_and_xp_multiplier());
				Assert.DoesNotContain("Name: \"x2 Coin/EXP\"", screen);
				Assert.Contains("Name: \"x5 Coin/EXP\"", screen);
			}
		}

		[Fact]
		public void energy_paid_for_a_power_not_yet_used_comes_back_on_a_new_start()
		{
			using (Game game = arcade(2))
			{
				// The restart comes before any grab uses the strong claw, so its 15 come back: 15
				// becomes 30.
				game.run("tap Power1", "wait 0.1");
				Assert.Equal(15, energy(game));

				game.restart();
				game.run("wait 1", "tap LoadArcade", "wait 2");
				Assert.Equal(30, energy(game));
			}
		}
	}
}
