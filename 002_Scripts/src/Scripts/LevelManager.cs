/*
 * Holds the per-level table of XP thresholds and level-up rewards, applies a level's reward and
 * fires the unlock messages queued for the following level. m_level_up_info is indexed by level -
 * 1, so its length is the level cap, and the display hookups are matched to it by reward type.
 * register_level_item_unlocks lazily builds one UnlockedItemMessage per level and chains one
 * message handler per unlock type. activate_level_effect grants the reward for the level passed in
 * and then invokes the handlers stored for level + 1.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    static LevelManager s_instance = null;	
	
	[System.Serializable]
	class LevelUpInfo
	{
        /// <summary>
        /// Used by activate_level_effect for this entry; amount_gained_if_applicable only matters
        /// to the coin, grab, energy and max-energy rewards.
        /// </summary>
        public LevelUpRewards level_reward_bonus = LevelManager.LevelUpRewards.COINS;
        public float xp_to_next_level = 1.0f;
        public int amount_gained_if_applicable = 1;
    }

    [System.Serializable]
    class LevelUpItemInfo
    {
        public LevelUpRewards level_reward_bonus = LevelManager.LevelUpRewards.COINS;
        public string display_reward_name = string.Empty;
        public Color display_reward_color;
        public string display_sprite_name = string.Empty;
    }


    /// <summary>
    /// One entry per level, built lazily by register_level_item_unlocks and sized to
    /// m_level_up_info.
    /// </summary>
    public UnlockedItemMessage[] m_level_items_unlock = null;

    public enum LevelUpRewards
    {
         COINS,
         GRABS,
         ENERGY,
         MAX_ENERGY,
         SPAWN_A_PRIZE,
         SPAWN_A_PUZZLE_PIECE,
         UNLOCK_MACHINE_TWO,
         MAX_LEVEL,
         /// <summary>
         /// SIZE is a count, not a reward; it sizes m_level_up_display_hookups with one slot per
         /// reward value.
         /// </summary>
         SIZE,
    }

    [SerializeField] LevelUpInfo[] m_level_up_info = new LevelUpInfo[1];

    [SerializeField] LevelUpItemInfo[] m_level_up_display_hookups = new LevelUpItemInfo[(int)LevelUpRewards.SIZE];

    public class UnlockedItemMessage
    {
        /// <summary>
        /// Per-type flags that keep each unlock handler from being chained onto
        /// m_item_unlocked_event more than once for the same level.
        /// </summary>
        public bool m_have_registered_for_claw = false;
        public bool m_have_registered_for_joystick = false;
        public bool m_have_registered_for_background = false;
        public bool m_have_registered_for_machine = false;                
        public System.Action m_item_unlocked_event = null;
    }

    public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one LevelManager in scene!");
		}
	}	
	
	public static LevelManager get_instance()
	{
		return s_instance;
	}
	
	public void init()
	{	
	}	
    
    /// <summary>
    /// Several unlock types can be registered for one level; each adds its own message handler to
    /// that level's event at most once.
    /// </summary>
    public void register_level_item_unlocks(int level, ShopItem.UnlockType unlock_type)
    {
        // Created on the first call with one entry per level; entries are never replaced
        // afterwards, so later registrations add to the same events.
        if (m_level_items_unlock == null)
        {
            m_level_items_unlock = new UnlockedItemMessage[m_level_up_info.Length];

            for (int i = 0; i < m_level_items_unlock.Length; i++)
            {
                m_level_items_unlock[i] = new UnlockedItemMessage();
            }
        }

        // Levels are 1-based, so level 3 targets entry 2. Out-of-range levels and unlock types
        // with no branch here are ignored.
        if (MathHelper.within(level - 1, 0, m_level_items_unlock.Length))
        {
            if (unlock_type == ShopItem.UnlockType.UNLOCK_CLAW)
            {
                if (!m_level_items_unlock[level - 1].m_have_registered_for_claw)
                {
                    m_level_items_unlock[level - 1].m_have_registered_for_claw = true;
                    m_level_items_unlock[level - 1].m_item_unlocked_event += display_unlock_claw_message;
                }
            }
            else if (unlock_type == ShopItem.UnlockType.UNLOCK_JOYSTICK)
            {
                if (!m_level_items_unlock[level - 1].m_have_registered_for_joystick)
                {
                    m_level_items_unlock[level - 1].m_have_registered_for_joystick = true;
                    m_level_items_unlock[level - 1].m_item_unlocked_event += display_unlock_joystick_message;
                }
            }
            else if (unlock_type == ShopItem.UnlockType.UNLOCK_BACKGROUND)
            {
                if (!m_level_items_unlock[level - 1].m_have_registered_for_background)
                {
                    m_level_items_unlock[level - 1].m_have_registered_for_background = true;
                    m_level_items_unlock[level - 1].m_item_unlocked_event += display_unlock_background_message;
                }
            }
            else if (unlock_type == ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES)
            {
                if (!m_level_items_unlock[level - 1].m_have_registered_for_machine)
                {
                    m_level_items_unlock[level - 1].m_have_registered_for_machine = true;
                    m_level_items_unlock[level - 1].m_item_unlocked_event += display_unlock_machine_message;
                }
            }
        }
    }

    public int get_level_cap()
    {
        return m_level_up_info.Length;
    }		

    public float get_xp_to_prev(int current_level)
    {
        current_level = current_level - 1;

        // Returns the threshold of the level below: current_level 3 becomes 2 and reads entry 1,
        // the XP that took the player from level 2 to 3. Level 1 or below, and levels past the
        // table, return 0.
        if (current_level < 1 || current_level >= (m_level_up_info.Length + 1))
        {
            return 0;
        }

        return m_level_up_info[current_level - 1].xp_to_next_level;
    }

    public float get_xp_to_next(int current_level)
    {
        if (!MathHelper.within(current_level, 1, m_level_up_info.Length + 1))
        {
            Debug.LogError("current level, " + current_level + ", is out of bounds");
            return 0;
        }

        // Level 1 reads entry 0, the XP needed to reach level 2.
        return m_level_up_info[current_level - 1].xp_to_next_level;
    }
       
    public string get_bonus_reward_name(int level)
    {
        if (MathHelper.within(level - 1, 0, m_level_up_info.Length))
        {
            // Linear scan in which the first hookup with the same reward type wins; no match or an
            // invalid level gives null.
            foreach (LevelUpItemInfo level_up_item_info in m_level_up_display_hookups)
            {
                if (m_level_up_info[level - 1].level_reward_bonus == level_up_item_info.level_reward_bonus)
                {
                    return level_up_item_info.display_reward_name;
                }
            }
        }

        return null;
    }    

    public Color get_bonus_reward_color(int level)
    {
        if (MathHelper.within(level - 1, 0, m_level_up_info.Length))
        {
            foreach (LevelUpItemInfo level_up_item_info in m_level_up_display_hookups)
            {
                if (m_level_up_info[level - 1].level_reward_bonus == level_up_item_info.level_reward_bonus)
                {
                    return level_up_item_info.display_reward_color;
                }
            }
        }

        // Yellow is the fallback for an invalid level or a reward type with no hookup.
        return Color.yellow;
    }
    
    public string get_bonus_sprite_name(int level)
    {
        if (MathHelper.within(level - 1, 0, m_level_up_info.Length))
        {
            foreach (LevelUpItemInfo level_up_item_info in m_level_up_display_hookups)
            {
                if (m_level_up_info[level - 1].level_reward_bonus == level_up_item_info.level_reward_bonus)
                {
                    return level_up_item_info.display_sprite_name;
                }
            }
        }

        return null;
    }
	
	/// <summary>
	/// level is 1-based and selects reward entry level - 1; an invalid level does nothing at all,
	/// including no unlock messages.
	/// </summary>
	public void activate_level_effect(Player player_ref, int level)
	{	
        BonusManager bonus_manager = null;

        if (MathHelper.within(level - 1, 0, m_level_up_info.Length))
        {
            // Reward values without a case here, such as UNLOCK_MACHINE_TWO and MAX_LEVEL, grant
            // nothing in this switch. Coin and grab rewards need player_ref; the others use their
            // own manager singletons and are skipped silently if those are absent.
            switch (m_level_up_info[level - 1].level_reward_bonus)
            {
                case LevelUpRewards.COINS:
                    if(player_ref)
                    {
                        player_ref.change_current_bonus_currency(m_level_up_info[level - 1].amount_gained_if_applicable, false, false, "LevelReward");
                        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_COINS);
                    }
                    break;
                case LevelUpRewards.GRABS:
                    if(player_ref)
                    {
                        player_ref.increment_current_consumable(m_level_up_info[level - 1].amount_gained_if_applicable, false, "LevelUp");
                        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_GRABS);
                    }
                    break;
                case LevelUpRewards.ENERGY:
                    bonus_manager = BonusManager.get_instance();

                    if (bonus_manager)
                    {
                        bonus_manager.increment_energy(m_level_up_info[level - 1].amount_gained_if_applicable, "GameActivity");
                        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_ENERGY);
                    }
                    break;
                case LevelUpRewards.MAX_ENERGY:
                    bonus_manager = BonusManager.get_instance();

                    if (bonus_manager)
                    {
                        bonus_manager.increment_energy_maximum(m_level_up_info[level - 1].amount_gained_if_applicable);
                        MessageManager.display_message_static(MessageManager.MessageTypes.MAX_ENERGY_UP);
                    }
                    break;
                case LevelUpRewards.SPAWN_A_PRIZE:
                    CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();

                    if (collection_set_manager)
                    {
                        collection_set_manager.create_random_prize(false, false);
                    }
                    break;
                case LevelUpRewards.SPAWN_A_PUZZLE_PIECE:
                    {
                        PuzzleManager puzzle_manager = PuzzleManager.get_instance();

                        if (puzzle_manager)
                        {
                            puzzle_manager.spawn_puzzle_piece(false);
                        }
                    }
                    break;
            }

            // Checked for every valid level whatever its reward type. Example: with
            // ABVariables.SPACE_MACHINE_UNLOCK_LEVEL at 5, calling with level 4 activates the
            // second machine.
            if (level + 1 == ABVariables.SPACE_MACHINE_UNLOCK_LEVEL.Value)
            {
                GameClawz game_clawz_instance = GameBase.get_instance() as GameClawz;

                if (game_clawz_instance)
                {
                    game_clawz_instance.activate_second_machine();
                }
            }

            // Unlock messages are keyed to the next level: for level 4 this invokes the handlers
            // registered for level 5.
            display_store_item_unlocked(level + 1);
        }
	}

    void display_unlock_claw_message()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.NEW_CLAW);
    }

    void display_unlock_background_message()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.NEW_PUZZLE_FRAME);
    }

    void display_unlock_joystick_message()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.NEW_JOYSTICK);
    }

    void display_unlock_machine_message()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.NEW_MACHINE);
    }

    void display_store_item_unlocked(int level)
    {
        // Does nothing if no unlocks were ever registered, if the level is out of range, or if no
        // handler was chained for it.
        if (m_level_items_unlock != null && MathHelper.within(level - 1, 0, m_level_items_unlock.Length) && m_level_items_unlock[level - 1].m_item_unlocked_event != null)
        {
            m_level_items_unlock[level -1].m_item_unlocked_event();
        }
    }
}
