/*
 * On Start, fills the stat text of child ItemInfo components with rank data from either prize
 * claws or joysticks. Each child ShopItemUnlocked is paired with an ItemInfo by position. Inactive
 * children are included in both searches.
 */
using UnityEngine;

public class SetShopItemInfo : MonoBehaviour
{
	[SerializeField] private bool m_is_claw_item = true;
	
	private void Start()
	{
		ItemInfo[] info          = gameObject.GetComponentsInChildren<ItemInfo>(true);		
		ShopItemUnlocked[] items = gameObject.GetComponentsInChildren<ShopItemUnlocked>(true);
		
		if(info.Length == 0)
		{
			Debug.Log("No ClawItemInfo on any of the Claw Shop Shopbuttons object");
			return;
		}

		if(items.Length == 0)
		{
			Debug.Log("No ShopItemUnlocked scripts found in the claw shop.");
			return;
		}

		PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
		// Both managers must exist even though only one of them is used, depending on
		// m_is_claw_item.
		if(!prize_claw_manager)
		{
			Debug.Log("PrizeClawManager is null");
			return;
		}

		JoystickManager joystick_manager = JoystickManager.get_instance();
		if(!joystick_manager)
		{
			Debug.Log("JoystickManager is null");
			return;
		}
		
		int info_index = 0;

		foreach(ShopItemUnlocked it in items)
		{
			if(it.get_unlocked_item_index() >= 0)
			{
				// Stops once there are more items than info rows.
				if(info_index >= info.Length)
				{
					return;
				}

				if(m_is_claw_item)
				{
					PrizeClaw claw = prize_claw_manager.get_prize_claw(it.get_unlocked_item_index());

					if(claw)
					{
						info[info_index].set_strength_text(claw.get_strength_rank());
						info[info_index].set_coin_increase_text(claw.get_coin_increase_rank());
						info[info_index].set_stability_text(claw.get_stability_rank());
					}
				}
				else
				{
					Joystick joystick = joystick_manager.get_unlockable_joystick(it.get_unlocked_item_index());

					if(joystick)
					{
						info[info_index].set_accuracy_text(joystick.get_accuracy_rank());
						info[info_index].set_xp_increase_text(joystick.get_xp_increase_rank());
						info[info_index].set_energy_regen_text(joystick.get_energy_regen_rank());
					}
				}
				
			}

			// Advances for every item, including those with a negative index, so the nth
			// ShopItemUnlocked always maps to the nth ItemInfo. A skipped item leaves its row
			// untouched.
			++info_index;
		} //foreach ... Items()

	} //Start()
} //class SetShopItemInfo
