/*
 * Passes once the player's current level reaches the level at which the referenced bonus item
 * unlocks; a missing player or bonus item fails the check.
 */
using UnityEngine;

public class BonusUnlockedPrerequisite : PrerequisiteBase
{
	[SerializeField] private BonusItem m_bonus_that_needs_to_be_unlocked;

	public override bool meets_requirement ()
	{
		Player player = Player.get_instance ();
		
		//check to make sure bonus item is unlocked.
		if (player && m_bonus_that_needs_to_be_unlocked && 
			player.get_current_level () >= m_bonus_that_needs_to_be_unlocked.get_level_unlocked ()) {
			return true;
		}
		
		return false;
	}
}
