/*
 * Grants fixed rewards: each parameterless public method passes its amount to one of two private
 * helpers, which add grabs to the Player instance or energy to the BonusManager instance.
 */
using UnityEngine;
using UnityEngine.Events;

public class PrizeClawStoreHookups : MonoBehaviour 
{
	public PrizeClawStoreHookups()
	{}
	
	public void give_4_grabs() 
	{
		give_grabs( 4 );
	}
	public void give_15_grabs() 
	{
		give_grabs( 15 );
	}
	public void give_35_grabs() 
	{
		give_grabs( 35 );
	}
	public void give_70_grabs() 
	{
		give_grabs( 70 );
	}
	private void give_grabs(int amount)
	{
		Player player_script = Player.get_instance();
		// If the check on the returned player fails, the grant is skipped without any error.
		if( player_script )
		{
			// Grabs are tagged with the "IAP" source string.
			player_script.increment_current_consumable( amount, false, "IAP");
		}
	}
	
	public void give_25_energy() 
	{
		give_energy( 25 );
	}
	public void give_50_energy() 
	{
		give_energy( 50 );
	}
	public void give_75_energy() 
	{
		give_energy( 75 );
	}
	public void give_100_energy() 
	{
		give_energy( 100 );
	}
	private void give_energy(int amount)
	{
		BonusManager bonus_manager_script = BonusManager.get_instance();
		// As with grabs, energy is skipped without error when this check fails.
		if( bonus_manager_script )
		{
			bonus_manager_script.increment_energy( amount, "GameActivity");
		}
	}
}
