/*
 * Builds the [Machines] debug branch. Its entries clear the spawned field, clear it and reload the
 * starting layout, or unlock the space machine from the machine-select scene.
 */
using System.Collections.Generic;
using UnityEngine;

[DebugMenuMainFunctionClass]
public static class DebugOptionsMachine
{
	[DebugMenuMainFunction("[Machines]", 4)]
	private static void debug_menu_machines()
	{
		var debug_menu_function = new DebugMenuFunction(debug_menu_machines);
		
		debug_menu_function.insert("Reset Field", reset_machine_field, allowed_states: new List<string>{"Scene,Bedroom", "Scene,Space"});
		debug_menu_function.insert("Clear Field", clear_machine_field, allowed_states: new List<string>{"Scene,Bedroom", "Scene,Space"});
		// Unlike the field entries, this one is tied to the MachineSelect scene, where
		// WelcomeBackManager is looked up.
		debug_menu_function.insert("Unlock Machines", unlock_machines, allowed_states: new List<string>{"Scene,MachineSelect"});
		
		DebugMenuDisplay.Instance.open_sub_menu(debug_menu_function);
	}

	private static void unlock_machines()
	{
		var main_menu = GameObject.Find("WelcomeBackManager").GetComponent<MainMenu>();
		// The second argument is true when the "machine_two_unlocked" save int is 0 or missing,
		// since 0 is the default.
		if (main_menu)
			main_menu.set_space_machine_lock(false, SaveSystem.get_int("machine_two_unlocked", 0) == 0);
	}
	
	private static void reset_machine_field()
	{
		// All four flags are set, and the field is cleared before load_initial_layout repopulates
		// it.
		Spawner.get_instance().destroy_all(true, true, true, true);
		Spawner.get_instance().load_initial_layout();
	}
	
	private static void clear_machine_field()
	{
		Spawner.get_instance().destroy_all(true, true, true, true);
	}
}
