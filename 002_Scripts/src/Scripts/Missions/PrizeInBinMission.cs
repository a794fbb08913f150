using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A mission focused on grabbing a Prize out of the bin
/// </summary>
public class PrizeInBinMission : MissionBase
{
	/// <summary>
	/// Completes when one randomly chosen prize instance is acquired.
	/// </summary>
	[HideInInspector] [SerializeField]
	private ParticleSystem m_item_particle_system_prefab;                                //the effect that will make the item easier to find

	private ItemBase m_chosen_item;
	[HideInInspector][SerializeField]
	private ItemBase.ItemWeight m_max_weight = ItemBase.ItemWeight.VERY_HEAVY;        // the maximum allowable weight that can be used to satisfy the mission 

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(System.Action end_mission_callback, System.Action update_mission_callback)
	{
		// important base call (do this here first) 
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		Spawner spawner = Spawner.get_instance();
		if (spawner)
		{
			// populate the list of prizes
			List<ItemBase> spawned_items = spawner.get_objects_by_type(ItemBase.ItemType.ITEM_PRIZE);

			// choose a random prize, making sure it's a valid mission weight 
			int i = Random.Range(0, spawned_items.Count);
			// Random.Range with ints excludes the upper bound, so i is valid whenever the list is
			// non-empty.
			if (spawned_items.Count > 0)
			{
				// choose a valid object 
				m_chosen_item = spawned_items[i];
				// Steps forward from the random index, wrapping to 0, at most Count times; if no
				// prize is light enough, the last one visited is kept.
				for (int total_attempts = 0; m_chosen_item.get_item_weight() > m_max_weight && total_attempts < spawned_items.Count; total_attempts++)
				{
					// can't go above Count or else we could possibly go out of range using i++ 
					if ((++i) >= spawned_items.Count)
					{
						i = 0;
					}
					m_chosen_item = spawned_items[i];
				}

				// spawn the particle effect on it 
				if (m_item_particle_system_prefab)
				{
					ParticleSystem new_ps = (ParticleSystem)Instantiate(m_item_particle_system_prefab);
					// Parented so the effect follows the prize, placed at its origin.
					new_ps.transform.parent = m_chosen_item.transform;
					new_ps.transform.localPosition = Vector3.zero;
				}

				// register for the item collected delegate 
				ItemBase.on_item_acquired_event += on_item_acquired_listener;
				return m_chosen_item != null;
			}
			else
			{
				Debug.LogError("Prize in Bin Mission Failute: No prizes in instantiated items");
			}
		}

		return false;
	}

	// check to see if we have collected the item we are looking for 
	private void on_item_acquired_listener(ItemBase item)
	{
		// Reference comparison: another prize of the same kind does not count.
		if (m_chosen_item == item)
		{
			// it was our item so we should be done with the mission now 
			// important that we set this here so we don't have to wait 
			// until the next update call to increment the mission
			m_current_amount = m_completion_amount;
			update_mission_callback();
			remove_mission_callbacks();
			end_mission();
		}
	}

	// called to remove mission callbacks
	public override void remove_mission_callbacks()
	{
		// un-register to the item collected delegate 
		ItemBase.on_item_acquired_event -= on_item_acquired_listener;
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		remove_mission_callbacks();
	}
}
