/*
 * Passes once the player's current level reaches the level at which the referenced shop item
 * unlocks; a missing player or shop item fails the check.
 */
using UnityEngine;

public class StoreItemUnlockedPrerequisite : PrerequisiteBase
{
	[SerializeField] private ShopItem m_shop_that_unlocked;

	public override bool meets_requirement ()
	{
		Player player = Player.get_instance ();
		
		//check to make sure shop item is unlocked.
		if (player && m_shop_that_unlocked && 
			player.get_current_level () >= m_shop_that_unlocked.get_level_item_unlocks ()) {
			return true;
		}
		
		return false;
	}
}
