/*
 * Tracks how many of one prize the player has collected, and stores that count per scene under a
 * key built from the parent set's identifier and the prize's item index. init must run before
 * anything else, because it takes the index from the linked item base and records the parent set,
 * which every count change and save key uses. Each count change notifies the registered handlers
 * and then asks the parent set to refresh its tier.
 */
using UnityEngine;

public class Prize : MonoBehaviour
{
	public delegate void IntValueChangedHandler(int new_value);
	private event IntValueChangedHandler m_num_collected_changed;

	// from item base
	[SerializeField] private ItemBase m_item_base;
	private CollectionSet m_parent_collection;
	private int m_num_collected = 0;

	[SerializeField] private CollectionSetManager.RarityTypes m_rarity = CollectionSetManager.RarityTypes.COMMON;
	[SerializeField] private string m_name = "Default Prize Name";
	[SerializeField] private string m_description = "Default Prize Description";

	[SerializeField] private string m_corrupted_name_fix = string.Empty;

	/// <summary>
	/// Stays -1 until init reads the item base's identifier, and remains -1 when no item base is
	/// linked, in which case the save keys use P-1.
	/// </summary>
	private int m_prize_index = -1;
	
	// Use this for initialization
	public void init(CollectionSet parent_collection_set) 
	{
		if (m_item_base)
		{
			m_prize_index = m_item_base.get_item_identifier();
		}
		else
		{
			Debug.LogError("Prize (" + this.name + ") not hooked up to an item base!");
		}

		m_parent_collection = parent_collection_set;
	}
	
	public int get_num_collected()
	{
		return m_num_collected;
	}

	public void register_num_collected_changed_handler(IntValueChangedHandler handler)
	{
		m_num_collected_changed += handler;
	}
	
	/// <summary>
	/// A negative result is logged but kept. Handlers see the new count before the parent set
	/// recomputes its tier.
	/// </summary>
	public void increment_num_collected(int increment_number)
	{
		m_num_collected += increment_number;
		if(m_num_collected < 0)
		{
			Debug.LogError("increment_num_collected made num_collected go negative!");
		}

		if (m_num_collected_changed != null)
		{
			m_num_collected_changed(m_num_collected);
		}

		m_parent_collection.refresh_tier();
	}
	
	public void decrement_num_collected(int decrement_number)
	{
		m_num_collected -= decrement_number;
		if(m_num_collected < 0)
		{
			Debug.LogError("decrement_num_collected made num_collected go negative!");
		}

		if (m_num_collected_changed != null)
		{
			m_num_collected_changed(m_num_collected);
		}

		m_parent_collection.refresh_tier();
	}
	
	public CollectionSetManager.RarityTypes get_rarity_type()
	{
		return m_rarity;
	}

	public string get_name()
	{
		return m_name;
	}

	public ItemBase get_item()
	{
		return m_item_base;
	}

	public string get_prize_description()
	{
		return m_description;
	}

	public int get_collection_id()
	{
		return m_parent_collection.get_identifier();
	}

	public CollectionSet get_collection_set()
	{
		return m_parent_collection;
	}

	public int get_index_in_collection_set()
	{
		return m_prize_index;
	}

	/// <summary>
	/// Moves a count saved under the old name-based key to the identifier-based key. The
	/// m_corrupted_name_fix key is tried first when it is set; if it is not set or holds nothing,
	/// the key built from m_name is read. Whichever key is found is deleted and its value written
	/// under the new key; if neither exists, nothing changes.
	/// </summary>
	public void patch_instance_data(int scene_number)
	{
		int old_value = -1;

		if(m_corrupted_name_fix.Length > 0)
		{
			old_value = SaveSystem.get_int("scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_corrupted_name_fix + "::m_num_collected",-1);
		}

		if(old_value < 0)
		{
			old_value = SaveSystem.get_int("scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_name + "::m_num_collected",-1);

			if(old_value >= 0)
			{
				SaveSystem.delete_key("scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_name + "::m_num_collected");
			}
		}
		else
		{
			SaveSystem.delete_key("scene" + scene_number + "::" + m_parent_collection.get_name() + "::" + m_corrupted_name_fix + "::m_num_collected");
		}

		if(old_value >= 0)
		{
			SaveSystem.set_int("s_" + scene_number + "::" + "CS" + m_parent_collection.get_identifier() + "::" + "P" + m_prize_index + "::" + "num_collected", old_value);
		}
	}
	
	/// <summary>
	/// A missing key reads as 0. Loading neither notifies handlers nor refreshes the parent set's
	/// tier.
	/// </summary>
	public void load_instance_data(int scene_number)
	{
		m_num_collected = SaveSystem.get_int("s_" + scene_number + "::" + "CS" + m_parent_collection.get_identifier() + "::" + "P" + m_prize_index + "::" + "num_collected", 0);
	}
	
	public void save_instance_data(int scene_number)
	{
		SaveSystem.set_int("s_" + scene_number + "::" + "CS" + m_parent_collection.get_identifier() + "::" + "P" + m_prize_index + "::" + "num_collected", m_num_collected);
	}
}
