/*
 * Passes once the player's current level is at least m_level_to_reach; with no player instance it
 * fails.
 */
using UnityEngine;

public class LevelUnlockedPrerequisite : PrerequisiteBase
{
	[SerializeField] private int m_level_to_reach;

	public override bool meets_requirement ()
	{
		Player player = Player.get_instance ();
		if (player && player.get_current_level () >= m_level_to_reach) {
			return true;
		}
		
		return false;
	}
}
