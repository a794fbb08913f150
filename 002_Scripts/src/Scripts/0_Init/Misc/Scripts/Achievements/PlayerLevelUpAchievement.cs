using UnityEngine;

/// <summary>
/// Achivement subclass that tracks how often the player has leveled up.
/// </summary>
public class PlayerLevelUpAchievement: CounterAchievement
{
	protected override void init()
	{
		if (!m_achieved)
		{
			Player player = Player.get_instance();
		
			if (player)
			{
				int level = player.get_current_level();
				// A player already at or above the target clamps progress to the target and
				// completes without subscribing.
				if (level >= m_target_progress)
				{
					update_counter_progress(level);
				}
				else
				{
					// Set the current progress to at least the level the Player was at when this Achievement was created.
					// Exclude level 1 so that game will track the number of times the Player has leveled up rather than
					// just recording when Player reaches level 2.
					if (level != 1 && level != m_current_progress)
					{
						// Example: saved progress 3 and player level 5 gives 5. At level 1 the
						// saved progress is kept as loaded.
						m_current_progress = Mathf.Max(m_current_progress, level);
					}
					
					// The int passed by on_gained_levels_event is added to progress as the number
					// of levels gained.
					player.on_gained_levels_event += update_counter_progress;
				}
			}
			else
			{
				Debug.LogWarning("Could not register " + m_name + " achievement");
			}
		}
	}
	
	protected override void on_complete()
	{
		Player player = Player.get_instance();
		
		if (player)
		{
			player.on_gained_levels_event -= update_counter_progress;
		}
	}

	public override void on_application_quit()
	{
		Player player = Player.get_instance();
		
		if (player)
		{
			player.on_gained_levels_event -= update_counter_progress;
		}
	}

}
