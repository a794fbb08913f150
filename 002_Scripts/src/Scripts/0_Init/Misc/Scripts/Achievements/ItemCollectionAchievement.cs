using UnityEngine;

/// <summary>
/// Achivement subclass that tracks how often the player has collected a given type of item.
/// </summary>
public class ItemCollectionAchievement: CounterAchievement
{
	[SerializeField]
	private ItemBase.ItemType m_item_type;
	
	protected override void init()
	{
		// Subscribes only while unachieved. on_complete removes the handler once the target is
		// reached.
		if (!m_achieved)
		{
			ItemBase.register_on_item_collected_event(update_counter_progress, m_item_type);
		}
	}
	
	protected override void on_complete()
	{
		ItemBase.unregister_on_item_collected_event(update_counter_progress, m_item_type);
	}

	public override void on_application_quit()
	{
		ItemBase.unregister_on_item_collected_event(update_counter_progress, m_item_type);
	}
}
