using System;
using System.Collections;
using System.Reflection;
using Xunit;

namespace Tests
{
	public class GameplayTests
	{
		static void set(object target, string field, object value)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (info != null)
				{
					info.SetValue(target, value);
					return;
				}
			}
			throw new ArgumentException("no field " + field);
		}

		/// <summary>
		/// A machine's Spawner with one kind of coin, worth 1.
		/// </summary>
		static dynamic spawner(Game game)
		{
			Type game_object = game.find_type("UnityEngine.GameObject");
			Type item_base = game.find_type("ItemBase");

			dynamic coin_object = System.Activator.CreateInstance(game_object, "Coin");
			coin_object.SetActive(false);
			coin_object.AddComponent(game.find_type("UnityEngine.Rigidbody"));
			coin_object.AddComponent(game.find_type("UnityEngine.BoxCollider"));
			object coin = coin_object.AddComponent(item_base);
			set(coin, "m_item_identifier", 1);
			set(coin, "m_item_type", Enum.Parse(game.find_type("ItemBase+ItemType"), "ITEM_COIN"));
			Array coins = Array.CreateInstance(item_base, 1);
			coins.SetValue(coin, 0);

			dynamic spawner_object = System.Activator.CreateInstance(game_object, "Spawner");
			spawner_object.tag = "Spawner";
			dynamic spawner = spawner_object.AddComponent(game.find_type("Spawner"));
			set(spawner, "m_coins", coins);
			spawner.init();
			return spawner;
		}

		static string layout(Game game, dynamic spawner)
		{
			string text = "";
			object coins = ((object)spawner).GetType().GetMethod("get_objects_by_type")
				.Invoke(spawner, new object[] { Enum.Parse(game.find_type("ItemBase+ItemType"), "ITEM_COIN") });
			foreach (dynamic item in (IEnumerable)coins)
			{
				text += item.get_item_identifier() + " " + item.transform.position.ToString() + "\n";
			}
			return text;
		}

		[Fact]
		public void the_layout_a_machine_saved_is_the_layout_it_loads_on_a_new_start()
		{
			using (Game game = new Game())
			{
				dynamic before = spawner(game);
				for (int coin = 0; coin < 3; ++coin)
				{
					before.spawn_coin(1, false);
				}
				string saved = layout(game, before);
				before.save_instance_data(0);

				game.restart();
				dynamic after = spawner(game);
				after.load_instance_data(0, 1);

				Assert.Equal(3, saved.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
				Assert.Equal(saved, layout(game, after));
			}
		}
	}
}
