/*
 * Chooses the daily bonus for the current streak and writes it straight into saved data. init maps
 * the streak day to a configured item, resets the two named values and registers the dismiss
 * callback. give_daily_bonus then publishes the reward in those values, loads the bonus screen and
 * adds the coins, grabs or experience to the save keys. The screen loader is created lazily in
 * give_daily_bonus, so dismissing, hiding and the active check rely on it having run first.
 */
using UnityEngine;

/// <summary>
/// One configured reward: an amount paired with the kind of bonus it adds.
/// </summary>
[System.Serializable]
public class DailyBonusItem
{
	[SerializeField] private int m_amount;
	[SerializeField] private DailyBonusManager.DailyBonusType m_bonus_type;

	public int get_amount()
	{
		return m_amount;
	}

	public DailyBonusManager.DailyBonusType get_bonus_type()
	{
		return m_bonus_type;
	}
}

public class DailyBonusManager : MonoBehaviourSingleton<DailyBonusManager> 
{
	public enum DailyBonusType
	{
		Coins,
		Grabs,
		Experience
	}

	[SerializeField] private ResourceID m_daily_bonus_screen_resource_id;
	[SerializeField] private DailyBonusItem[] m_daily_bonus_items;

	// items that are cycled through once the player exceeds the number of daily bonus items above
	[SerializeField] private DailyBonusItem[] m_secondary_repeating_items;

	/// <summary>
	/// Chosen in init. It stays null when the streak day matches neither list, and give_daily_bonus
	/// then grants nothing.
	/// </summary>
	private DailyBonusItem m_rewarded_item;
	
	private ResourceLoader m_daily_bonus_screen_loader;

	private NamedValueInt m_current_reward_type;
	private NamedValueInt m_current_reward_amount;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// day_in_a_row counts from 1. Days beyond the primary list cycle through the secondary list:
	/// with 7 primary and 3 secondary items, day 9 gives index 8, and (8 - 7) % 3 = 1 selects the
	/// second secondary item.
	/// </summary>
	public void init(int day_in_a_row)
	{
		int item_index = day_in_a_row - 1;

		if (m_daily_bonus_items != null && item_index.within(0, m_daily_bonus_items.Length))
		{
			m_rewarded_item = m_daily_bonus_items[item_index];
		}
		else if (m_secondary_repeating_items != null && m_secondary_repeating_items.Length > 0 && item_index >= m_daily_bonus_items.Length)
		{
			// otherwise, loop between the items outlined in the secondary column
			m_rewarded_item = m_secondary_repeating_items[(item_index - m_daily_bonus_items.Length) % m_secondary_repeating_items.Length];
		}

		// Both values are reset to 0 here and are filled only when a bonus is given.
		m_current_reward_type = NamedValueRegistry.Root.set_int("DailyBonusManager.current_reward_type", 0);
		m_current_reward_amount = NamedValueRegistry.Root.set_int("DailyBonusManager.current_reward_amount", 0);

		CallbackRegistry.register_callback("DailyBonusManager.dismiss_daily_bonus", on_dismiss_daily_bonus_pressed);
	}

	public DailyBonusItem get_daily_bonus_item()
	{
		return m_rewarded_item;
	}
	
	public void give_daily_bonus(bool machine_two_unlocked)
	{
		if (m_daily_bonus_screen_loader == null)
		{
			m_daily_bonus_screen_loader = ResourceLoader.get_loader_from_id(m_daily_bonus_screen_resource_id);
		}

		if (m_rewarded_item != null)
		{
			// The reward is published before the screen is loaded, so these values already hold it
			// when the screen appears.
			m_current_reward_type.set_value((int)m_rewarded_item.get_bonus_type());
			m_current_reward_amount.set_value(m_rewarded_item.get_amount());

			if(m_daily_bonus_screen_loader != null)
			{
				m_daily_bonus_screen_loader.load(true);
			}

			switch(m_rewarded_item.get_bonus_type())
			{
				case DailyBonusType.Coins:
					// Coins go into a single key for the whole player rather than one per scene.
					int bonus_currency = SaveSystem.get_int("Player::bonus_currency", 0);
					SaveSystem.set_int("Player::bonus_currency", bonus_currency+m_rewarded_item.get_amount());
					CentralMetricsHandler.Instance.on_currency_earned_listener(m_rewarded_item.get_amount(), "DailyBonus");
					break;
				
				case DailyBonusType.Grabs:
					// Each machine's scene index (0, plus 1 when the second machine is unlocked)
					// gets the grabs only if that scene has a saved count. The -1 default marks a
					// scene that was never saved. Metrics are reported once for each machine
					// credited.
					int n_machines = machine_two_unlocked ? 2 : 1;
					for (int i = 0; i < n_machines; ++i)
					{
						int current_consumable_count = SaveSystem.get_int("scene" + i + "::m_current_consumable_count", -1);
						
						if(current_consumable_count >= 0)
						{
							SaveSystem.set_int("scene" + i + "::m_current_consumable_count", current_consumable_count+m_rewarded_item.get_amount());
							CentralMetricsHandler.Instance.on_grabs_gained_listener(m_rewarded_item.get_amount(), "DailyBonus");
						}
					}
					break;
				
				case DailyBonusType.Experience:
					int n_machines_ = (machine_two_unlocked ? 2 : 1);
					for(int i = 0; i < n_machines_; ++i)
					{
						// Unlike grabs, experience is added whether or not the scene has saved
						// data, since a missing value reads as 0.
						int current_bonus_xp = SaveSystem.get_int("scene" + i + "::bonus_xp", 0);
						
						SaveSystem.set_int("scene" + i + "::bonus_xp", current_bonus_xp+m_rewarded_item.get_amount());
					}
					break;
			}
		}
	}
	
	void on_dismiss_daily_bonus_pressed(int index, GameObject game_object)
	{
		if(m_daily_bonus_screen_loader.is_active())
		{
			m_daily_bonus_screen_loader.unload();
		}
	}

	public bool hide_daily_bonus_manager()
	{
		if(m_daily_bonus_screen_loader.is_active())
		{
			m_daily_bonus_screen_loader.unload();
			return true;
		}

		return false;
	}

	public bool is_pop_up_active()
	{
		return m_daily_bonus_screen_loader.is_active();
	}
}
