/*
 * Completes the first time a prize line tier is spent, listening either on every set from the
 * CollectionSetManager or on one assigned set. pause removes the same handlers that start added.
 */
using UnityEngine;

public class SpendPrizeLineMission : Mission
{
	[SerializeField] private bool          m_any_prize_line;
	[SerializeField] private CollectionSet m_prize_line;
	
	public override void init (int mission_id)
	{
		base.init (mission_id);
	}
	
	public override void start (bool restart)
	{
		base.start (restart);
		
		// The any-prize-line option takes precedence over the assigned set and needs a
		// CollectionSetManager instance to exist.
		if (m_any_prize_line) {
			CollectionSet[] collection_sets = CollectionSetManager.get_instance ().get_collection_sets ();
			foreach (CollectionSet set in collection_sets) {
				set.register_tier_spent_handler (tier_spent_handler);
			}
		} else if (m_prize_line) {
			m_prize_line.register_tier_spent_handler (tier_spent_handler);
		}		
	}
	
	public override void pause ()
	{
		base.pause ();
		
		if (m_any_prize_line) {
			CollectionSet[] collection_sets = CollectionSetManager.get_instance ().get_collection_sets ();
			foreach (CollectionSet set in collection_sets) {
				set.unregister_tier_spent_handler (tier_spent_handler);
			}
		} else if (m_prize_line) {
			m_prize_line.unregister_tier_spent_handler (tier_spent_handler);
		}
	}
	
	public override string get_descriptive_name ()
	{
		return "SpendPrizeline";
	}
	
	/// <summary>
	/// The new tier value is not used; any spend gives full progress.
	/// </summary>
	void tier_spent_handler(int new_tier) { 
		set_progress(1.0f);
	}
}
