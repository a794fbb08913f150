/*
 * Adds a "[Resources]" debug page of buttons that change the player's energy, coins, grabs, XP and
 * level. Each button calls a small helper that forwards to the BonusManager or Player singleton.
 * To zero a value, the helper applies minus the current amount. Levels are granted as a series of
 * XP grants.
 */
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugOptionsResources
{
	//---------------------------------------------------------------------------------------------------
	[DebugMenuMainFunction("[Resources]", 3, "Scene,Bedroom", "Scene,Space")]
	private static void debug_menu_resources()
	{		
		// Each fixed-amount entry wraps its helper in a delegate with the amount written into it.
		DebugMenuFunction function = new DebugMenuFunction(debug_menu_resources);
		function.insert("Set 0 Energy", set_zero_energy);
		function.insert("+10 Energy", delegate { add_energy(10); });
		function.insert("+500 Energy", delegate { add_energy(500); });

		function.insert("Set 0 Coins", set_zero_coins);
		function.insert("+100 Coins", delegate { add_coins(100); });
		function.insert("+1000 Coins", delegate { add_coins(1000); });

		function.insert("Set 0 Grabs", set_zero_grabs);
		function.insert("+1 Grab", delegate { add_grabs(1); });
		function.insert("+10 Grabs", delegate { add_grabs(10);});
		function.insert("+100 Grabs", delegate { add_grabs(100); });

		function.insert("+10 XP", delegate { give_xp(10); });
		function.insert("+100 XP", delegate { give_xp(100); });
		function.insert("+1 Level", delegate { level_up(1); });
		function.insert("+5 Level ", delegate { level_up(5); });

		DebugMenuDisplay.Instance.open_sub_menu(function);		
	}

	//---------------------------------------------------------------------------------------------------
	private static void add_energy(int energy_to_add)
	{
		// Passes a source label of "GameActivity" with the amount.
		BonusManager.get_instance().increment_energy(energy_to_add, "GameActivity");
	}
	//---------------------------------------------------------------------------------------------------
	private static void set_zero_energy()
	{
	}

	//---------------------------------------------------------------------------------------------------
	private static void add_coins(int coins_to_add)
	{
		Player.get_instance().change_current_bonus_currency(coins_to_add, false, false, "DebugMenu");
	}
	//---------------------------------------------------------------------------------------------------
	private static void set_zero_coins()
	{
		// Applies minus the current balance, so 250 coins become a change of -250, which leaves 0.
		Player.get_instance().change_current_bonus_currency(-Player.get_instance().CurrentCurrency, false, false, "DebugMenu");
	}
	//---------------------------------------------------------------------------------------------------
	private static void add_grabs(int grabs_to_add)
	{
		Player.get_instance().increment_current_consumable(grabs_to_add, false, "Debug");
	}
	//---------------------------------------------------------------------------------------------------
	private static void set_zero_grabs()
	{
		// Removes exactly the current count of grabs.
		Player.get_instance().decrement_current_consumable(Player.get_instance().CurrentConsumables);
	}

	//---------------------------------------------------------------------------------------------------
	private static void give_xp(float xp_to_give)
	{
		// The int amounts from the menu widen to float here.
		Player.get_instance().gain_xp(xp_to_give, false, "GameActivity");
	}
	//---------------------------------------------------------------------------------------------------
	private static void level_up(int levels_to_go_up)
	{
		// For 5 levels the loop runs five times. It reads get_xp_to_next again on each pass, so
		// each grant uses the amount reported after the previous grant. A count of zero or less
		// grants nothing.
		float xp_to_gain = 0;
		for (int i = 0; i < levels_to_go_up; i++)
		{
			xp_to_gain = Player.get_instance().get_xp_to_next();
			give_xp(xp_to_gain);
		}
	}

}
