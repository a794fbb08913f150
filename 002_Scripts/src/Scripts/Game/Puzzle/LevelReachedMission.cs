/*
 * Tracks how close the player is to reaching level m_level through the Player's XP gain callback.
 * start subscribes and pause unsubscribes, and both expect a Player instance to exist.
 */
using UnityEngine;

public class LevelReachedMission : Mission
{
	[SerializeField] private int m_level = 1;

	public override void init (int mission_id)
	{
		base.init (mission_id);
	}

	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);
		
		Player player = Player.get_instance();
		player.register_xp_gain_handler(exp_gain_handler);
		int current_level = player.get_current_level();
		float current_xp = player.get_current_xp();
		float max_xp = LevelManager.get_instance().get_xp_to_next(current_level);
		// Runs the current state through the handler with zero gain, so progress is correct before
		// any new XP arrives.
		exp_gain_handler(current_level, 0, current_xp, max_xp);
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause ();
		
		Player player = Player.get_instance();
		player.unregister_xp_gain_handler(exp_gain_handler);
	}
	
	public void exp_gain_handler(int cur_lvl, float exp_gained, float cur_exp, float max_exp)
	{
		// Only the level just below the target shows partial progress. Example: a target of 5 at
		// level 4 with 30 of 120 XP gives 0.25, level 3 gives 0, and level 5 or higher gives 1.
		if (cur_lvl + 1 == m_level)
		{
		    set_progress (cur_exp / max_exp);
		}
		else if (cur_lvl >= m_level)
		{
		    set_progress(1.0f);
		}
		else
		{
		    set_progress(0.0f);
		}
	}

	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		return "LevelReached";
	}
}
