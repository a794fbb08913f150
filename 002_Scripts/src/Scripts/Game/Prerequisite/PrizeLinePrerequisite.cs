/*
 * Checks prize line progress through the CollectionSetManager: either any set or one specific set
 * must have reached at least the minimum tier. Without a manager instance the check fails.
 */
using UnityEngine;

public class PrizeLinePrerequisite : PrerequisiteBase
{
	[SerializeField] private CollectionSet m_specific_prize_line;
	[SerializeField] private bool          m_any_prize_line;
	[SerializeField] private int           m_collection_set_tier_minimum   = 1;
	
	public override bool meets_requirement ()
	{
		CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
		if(collection_set_manager)
		{
			// When any prize line is allowed, the specific set is ignored and the first set at or
			// above the minimum tier passes; if no set qualifies, it falls through to false.
			if(this.m_any_prize_line)
			{
				CollectionSet[] sets = collection_set_manager.get_collection_sets();
				foreach(CollectionSet set in sets)
				{
					if(set.current_tier() >= m_collection_set_tier_minimum)
					{
						return true;
					}
				}
			}
			else if (m_specific_prize_line && m_specific_prize_line.current_tier() >= m_collection_set_tier_minimum)
			{
				return true;
			}
		}
		
		return false;
	}
}
