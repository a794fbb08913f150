/*
 * Lets one bonus hand out tiered rewards (currency, consumables, experience, energy, caps, shop
 * unlocks or a spawned item), with the tier chosen by the trade-in level. setup_reward_types must
 * run before the other members: it derives the main reward type that Identifier depends on, and it
 * registers three named values the shop reads for tier text, reward amount and reward type.
 * set_current_trade_in_tier then refreshes those values. activate_bonus passes the chosen tier's
 * amounts to BonusManager.activate_bonus_with_rewards, and falls back to a plain activation when
 * the tier is out of range or the bonus type is not GenericRewards.
 */
using UnityEngine;

public class BonusItemWithGenericReward : BonusItem
{
    public enum RewardTypes
    {
        None = -1,
        Currency,
        Consumable,
        Experience,
        ShopItemUnlock,
        MaxEnergy,
        MaxConsumable,
        SpawnPuzzle,
        Energy,

        SIZE
    };

    public override string Identifier
    {
        // Appends the main reward type: a GenericRewards bonus whose first tier gives currency
        // becomes "GenericRewards.Currency". Before setup it ends in "None".
        get { return base.Identifier + "." + m_main_reward_type.ToString(); }
    }

    [System.Serializable]
    private class BonusRewardTier
    {
        [SerializeField] public int m_currency_amount = 0;
        [SerializeField] public int m_consumable_amount = 0;
        [SerializeField] public float m_xp_amount = 0.0f;
        [SerializeField] public int m_energy_amount = 0;
        [SerializeField] public int m_max_energy_amount = 0;
        [SerializeField] public int m_max_consumable_amount = 0;
        [SerializeField] public ItemBase.ItemType m_spawn_item_type;
        [SerializeField] public bool m_affected_by_double_bonus;
        [SerializeField] public bool m_unlocks_shop_item = false;

        public BonusRewardTier() { ; }

        /// <summary>
        /// Copy constructor; activate_bonus and display_bonus_message read from a copy of the
        /// serialized tier.
        /// </summary>
        public BonusRewardTier(BonusRewardTier rhs)
        {
            m_currency_amount = rhs.m_currency_amount;
            m_consumable_amount = rhs.m_consumable_amount;
            m_xp_amount = rhs.m_xp_amount;
            m_energy_amount = rhs.m_energy_amount;
            m_max_energy_amount = rhs.m_max_energy_amount;
            m_max_consumable_amount = rhs.m_max_consumable_amount;
            m_spawn_item_type = rhs.m_spawn_item_type;
            m_affected_by_double_bonus = rhs.m_affected_by_double_bonus;
            m_unlocks_shop_item = rhs.m_unlocks_shop_item;
        }

        /// <summary>
        /// The first positive amount in this order wins, so a tier with both currency and
        /// experience reports Currency. This order differs from setup_reward_types, where a puzzle
        /// spawn comes first and max energy comes before energy.
        /// </summary>
        public RewardTypes get_main_reward_type()
        {
            if (m_currency_amount > 0)     return RewardTypes.Currency;
            if (m_consumable_amount > 0)   return RewardTypes.Consumable;
            if (m_xp_amount > 0.0f)        return RewardTypes.Experience;
            if (m_energy_amount > 0)       return RewardTypes.Energy;
            if (m_max_energy_amount > 0)   return RewardTypes.MaxEnergy;
            if (m_max_consumable_amount > 0) return RewardTypes.MaxConsumable;
            if (m_unlocks_shop_item)       return RewardTypes.ShopItemUnlock;
            if (m_spawn_item_type != ItemBase.ItemType.ITEM_NONE) return RewardTypes.SpawnPuzzle;
            return RewardTypes.None;
        }

        public int get_main_reward_amount()
        {
            // Checks amounts in the same order as get_main_reward_type, so the amount returned
            // matches the type reported.
            if (m_currency_amount > 0) return m_currency_amount;
            if (m_consumable_amount > 0) return m_consumable_amount;
            // Experience is truncated by the cast, so 12.7 becomes 12.
            if (m_xp_amount > 0.0f) return (int)m_xp_amount;
            if (m_energy_amount > 0) return m_energy_amount;
            if (m_max_energy_amount > 0) return m_max_energy_amount;
            if (m_max_consumable_amount > 0) return m_max_consumable_amount;
            // Shop unlocks and item spawns have no amount of their own and count as 1.
            if (m_unlocks_shop_item || m_spawn_item_type != ItemBase.ItemType.ITEM_NONE) return 1;
            return 0;
        }
    };

    [SerializeField] private BonusRewardTier[] m_reward_tiers = null;

    // This is optimized and assigned during "setup rewards" step.
    private RewardTypes[] m_reward_types = null;

    // These are information that will be filled out by the shop to show custom bonus icons/information.
    // Updated when the trade in level is updated.
    private NamedValueString m_trade_in_tier_info;
    /// <summary>
    /// Like the tier info, these are created by setup_reward_types and written by
    /// set_current_trade_in_tier. That method would dereference null fields if called before setup.
    /// </summary>
    private NamedValueInt m_current_reward_amount;
    private NamedValueInt m_current_reward_type;

    /// <summary>
    /// Type of tier 0 as derived during setup. It stays None until then and feeds into Identifier.
    /// </summary>
    private RewardTypes m_main_reward_type = RewardTypes.None;

    public void setup_reward_types()
    {
        if (m_reward_tiers == null)
        {
            Debug.LogError("Attempting to setup reward types on bonus with no reward tiers!");
            return;
        }

        // One derived type per tier, aligned by index with m_reward_tiers. Null tiers and tiers
        // with nothing to give log an error and get None.
        m_reward_types = new RewardTypes[m_reward_tiers.Length];

        for (int i = 0; i < m_reward_types.Length; ++i)
        {
            BonusRewardTier current_tier = m_reward_tiers[i];
            if (current_tier == null)
            {
                Debug.LogError("Got null reward tier at level " + i + " for bonus " + get_name()); 
                m_reward_types[i] = RewardTypes.None;
                continue;
            }

            // Currently, this has the implicit meaning of reward priority.
            if (current_tier.m_spawn_item_type == ItemBase.ItemType.ITEM_PUZZLE)        m_reward_types[i] = RewardTypes.SpawnPuzzle;
            else if (current_tier.m_currency_amount > 0)    m_reward_types[i] = RewardTypes.Currency;
            else if (current_tier.m_consumable_amount > 0)  m_reward_types[i] = RewardTypes.Consumable;
            else if (current_tier.m_xp_amount > 0.0f)       m_reward_types[i] = RewardTypes.Experience;
            else if (current_tier.m_max_energy_amount > 0)  m_reward_types[i] = RewardTypes.MaxEnergy;
            else if (current_tier.m_energy_amount > 0)      m_reward_types[i] = RewardTypes.Energy;
            else if (current_tier.m_max_consumable_amount > 0)    m_reward_types[i] = RewardTypes.MaxConsumable;
            else if (current_tier.m_unlocks_shop_item == true)    m_reward_types[i] = RewardTypes.ShopItemUnlock;
            else
            {
                // Reached when no amount is positive and no shop unlock is set. A tier whose only
                // reward is a spawn type other than ITEM_PUZZLE also lands here, because only
                // ITEM_PUZZLE is checked above.
                Debug.LogError("Could not determine reward type at level " + i + " for bonus " + get_name()); 
                m_reward_types[i] = RewardTypes.None;
            }
        }

        // Must be set before the registry keys below, because Identifier includes it. An empty
        // tier array leaves it None.
        m_main_reward_type = m_reward_types.Length > 0 ? m_reward_types[0] : RewardTypes.None;

        // Tier text starts as "0/N" with N the tier count, for example "0/4".
        // set_current_trade_in_tier later shows N-1 as the top value, as in "1/3".
        m_trade_in_tier_info = NamedValueRegistry.Root.set_string("BonusItem." + Identifier + ".TierInfo", "0/" + (m_reward_tiers == null ? 0 : m_reward_tiers.Length));
        m_current_reward_amount = NamedValueRegistry.Root.set_int("BonusItem." + Identifier + ".RewardAmount", 0);
        m_current_reward_type = NamedValueRegistry.Root.set_int("BonusItem." + Identifier + ".RewardType", 0);
    }

    public void display_bonus_message(int trade_in_tier)
    {
        // Shows one message for each positive amount among currency, consumables, experience,
        // energy and max energy, so one tier can show several. Max consumables, shop unlocks and
        // spawns show none.
        if (MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) &&
            get_bonus_type() == BonusManager.BonusTypes.GenericRewards)
        {
            BonusRewardTier reward_tier = new BonusRewardTier(m_reward_tiers[trade_in_tier]);

            int currency_amount = reward_tier.m_currency_amount;

            if (currency_amount > 0)
            {
                MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_COINS);
            }

            if (reward_tier.m_consumable_amount > 0)
            {
                MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_GRABS);
            }

            if (reward_tier.m_xp_amount > 0.0f)
            {
                MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_XP);
            }

            if (reward_tier.m_energy_amount > 0)
            {
                MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_ENERGY);
            }

            if (reward_tier.m_max_energy_amount > 0)
            {
                MessageManager.display_message_static(MessageManager.MessageTypes.MAX_ENERGY_UP);
            }
        }
    }

    public override void activate_bonus (int trade_in_tier)
    {
        // The bool conversion of UnityEngine.Object also treats a destroyed manager as missing.
        if (m_bonus_manager == false)
        {
            Debug.LogError("Bonus Manager not setup properly!");
            return;
        }

        if (MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length) &&
            get_bonus_type() == BonusManager.BonusTypes.GenericRewards)
        {
            BonusRewardTier reward_tier = new BonusRewardTier(m_reward_tiers[trade_in_tier]);

            int currency_amount = reward_tier.m_currency_amount;

            // Hands over every amount of the tier in one call; the final false is a fixed argument
            // here.
            m_bonus_manager.activate_bonus_with_rewards(currency_amount,
                                                        reward_tier.m_consumable_amount,
                                                        reward_tier.m_xp_amount,
                                                        reward_tier.m_energy_amount,
                                                        reward_tier.m_max_energy_amount,
                                                        reward_tier.m_max_consumable_amount,
                                                        reward_tier.m_spawn_item_type,
                                                        reward_tier.m_affected_by_double_bonus,
                                                        false);
        }
        else
        {
            // Tiers out of range, or bonus types other than GenericRewards, fall back to the base
            // activation path.
            m_bonus_manager.activate_bonus(get_bonus_type(),
                                              (!m_can_be_used_during_grab), 0);
        }
    }

    public override void set_current_trade_in_tier(int new_tier)
    {
        // The last tier shows "Max Level" and other tiers show tier over last index. With 4 tiers,
        // tier 2 shows "2/3".
        if (new_tier == (m_reward_tiers.Length-1))
        {
            m_trade_in_tier_info.set_value("Max Level");
        }
        else
        {
            m_trade_in_tier_info.set_value(new_tier + "/" + (m_reward_tiers == null ? 0 : (m_reward_tiers.Length-1)));
        }

        // Amount and type come from the tier's own get_main_reward methods. The type is stored as
        // its enum integer, so None is stored as -1.
        if (m_reward_tiers.is_index_valid(new_tier))
        {
            m_current_reward_amount.set_value(m_reward_tiers[new_tier].get_main_reward_amount());
            m_current_reward_type.set_value((int)m_reward_tiers[new_tier].get_main_reward_type());
        }
    }

    public override int get_num_trade_in_tiers()
    {
        // Unlike the base class's fixed 1, a bonus with no tiers reports 0.
        if (m_reward_tiers == null)
        {
            return 0;
        }

        return m_reward_tiers.Length;
    }

    public override string get_custom_description(int tier)
    {
        if (MathHelper.within(tier, 0, m_custom_description.Length))
        {
            return m_custom_description[tier];
        }

        return string.Empty;
    }

    public override string get_trade_in_text(int trade_in_tier)
    {
        if (MathHelper.within(trade_in_tier, 0, m_reward_tiers.Length))
        {
            // Shows the tier's largest amount as text. Mathf.Max works on floats, so the ints are
            // widened: currency 50 with experience 12.5 gives "50", and experience 7.5 alone gives
            // "7.5".
            return (Mathf.Max(m_reward_tiers[trade_in_tier].m_currency_amount,
                              m_reward_tiers[trade_in_tier].m_consumable_amount,
                              m_reward_tiers[trade_in_tier].m_xp_amount,
                              m_reward_tiers[trade_in_tier].m_energy_amount,
                              m_reward_tiers[trade_in_tier].m_max_energy_amount,
                              m_reward_tiers[trade_in_tier].m_max_consumable_amount
                             )
                 ).ToString();
        }

        // Tiers out of range give null, as in the base class.
        return null;
    }
}
