using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class BonusManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_arcade_powers_parent = null;
    [SerializeField]
    private GameObject m_space_powers_parent = null;
    [SerializeField]
    private GameObject m_arcade_trade_in_parent = null;
    [SerializeField]
    private GameObject m_space_trade_in_parent = null;
    private GameObject m_power_bonus_parent = null;
    private GameObject m_tradein_bonus_parent = null;

    [Serializable]
    private class TradeInRewardIconPair
    {
        public BonusItemWithGenericReward.RewardTypes m_reward_type = BonusItemWithGenericReward.RewardTypes.None;
    }

    [SerializeField]
    private TradeInRewardIconPair[] m_tradein_reward_icon_map = null;
    private BonusItem[] m_power_bonuses = null;
    private BonusItem[] m_tradein_bonuses = null;
    [SerializeField]
    private BonusItem[] m_special_bonuses = null;

    private PrizeClawManager m_prize_claw_manager = null;
    private Player m_player = null;
    private BonusBomb m_bomb_in_scene = null;

    public enum BonusTypes
    {
        None = -1,
        Bomb = 0,
        StrongClaw,
        TractorBeam,
        TossPrize,
        LaserSight,
        AntiGravity,
        PhaseOut,
        BlackHole,
        MagnetClaw,
        StickyClaw,
        Volcano,
        Incinerate,
        GenericRewards,
        SpecialItemBlue,
        SpecialItemRed,
        SpecialItemPurple,
        SpecialItemGreen,
        SpecialItemWhite,
        X2MoneyAndXP,
        X5MoneyAndXP,
        X2Energy,
        GemBoost,
        SIZE
    }

    public delegate void BonusCallback(BonusTypes bonus_types);
    private BonusCallback m_bonus_used = null;
    private BonusCallback m_bonus_finished_using = null;

    private delegate void bonus_logic_delegate();
    private bonus_logic_delegate[] m_bonus_logic = null;
    private bool[] m_powers_active = null;

    private float m_current_display_energy = 0f;
    private float m_energy_timer = 0f;
    [SerializeField]
    private int m_starting_energy = 30;
    [SerializeField]
    private int m_max_energy = 50;
    private int m_current_energy = 0;
    public int CurrentEnergy
    {
        get { return m_current_energy; }
        private set
        {
            if (value > m_current_energy)
            {
                start_or_continue_incrementing_energy();
            }

            m_current_energy = value;
            m_current_energy_value_float.set_value((float)value);
            m_current_energy_value_int.set_value(value);
            for (int i = 0; i < NUM_POWERS; i++)
            {
                m_powers_affordable[i].set_value(m_power_bonuses[i].get_bonus_cost() <= value);
            }
        }
    }

    public int CurrentMaxEnergy
    {
        get { return m_max_energy; }
        private set
        {
            m_max_energy = value;
            m_current_max_energy_value.set_value(value);
        }
    }

    private bool m_power_unlocked = false;
    private float m_power_unlocked_timer = 300f;
    private bool m_power_unlocked_used = false;
    private int m_highest_unlocked_power = 0;

    private float m_joystick_energy_regen_time = 6f;
    private bool m_can_activate_power = true;
    private bool m_changing_energy = false;
    private int m_energy_target_val = -1;
    private int m_energy_to_spend = 0;
    [SerializeField]
    private float m_change_energy_delta_value = 0.05f;

    public static event System.Action<int, string> on_energy_gained_event;

    //Constants for strong claw logic
    private ParticleEmitter m_strong_claw_fx = null;

    //Constants for the magnet claw fx
    private ParticleEmitter m_magnet_claw_fx = null;

    //Constants for the tractor beam logic
    private const float TRACTOR_BEAM_TIME_DURATION = 2f;

    //Constants for the phase out logic
    private ParticleEmitter m_phase_out_particle_emitter = null;
    private float m_phase_out_length = 0;
    private float m_phase_out_counter = 0;

    //Constants for the toss a prize logic
    private Transform m_toss_a_prize_destination = null;

    //Constants for the laser sight logic
    private Laser m_laser = null;

    //Constants for strong claw (anti gravity) logic
    private ItemBase m_stored_item = null;
    private ItemBase.ItemWeight m_stored_item_weight = ItemBase.ItemWeight.LIGHT;

    //Constants for the magnet claw logic
    private List<MagnetSortableReference> m_magnet_claw_tagged_items = new List<MagnetSortableReference>();

    private class MagnetSortableReference : IComparable<MagnetSortableReference>
    {
        public ItemBase m_magnet_item = null;

        private float m_distance_squared_from_grab_point = 10000f;

        public MagnetSortableReference(ItemBase item)
        {
            m_magnet_item = item;
        }

        public void calc_distance(Vector3 grab_position)
        {
            if (m_magnet_item)
            {
                Vector3 temp = grab_position - m_magnet_item.transform.position;
                m_distance_squared_from_grab_point = temp.sqrMagnitude;
            }
        }

        #region IComparable<MagnetSortableReference> Members

        public int CompareTo(MagnetSortableReference other)
        {
            return m_distance_squared_from_grab_point.CompareTo(other.m_distance_squared_from_grab_point);
        }

        #endregion
    }

    private int[] m_number_of_items_in_queue = new int[5];

    //Constants for the special items
    [SerializeField]
    private int m_special_item_num_extra_energy = 20;

    [SerializeField]
    private int m_special_item_num_coin_shower = 10;
    [SerializeField]
    private float m_special_item_time_between_spawns = 0.25f;
    [SerializeField]
    private int m_special_item_chance_to_spawn_coin = 50;
    [SerializeField]
    private int m_special_item_chance_to_spawn_gem = 25;

    [SerializeField]
    private float m_special_item_extra_xp = 25f;

    [SerializeField]
    private int m_special_item_bonus_grabs = 4;

    [SerializeField]
    private float m_special_item_fast_claw_duration = 30;
    [SerializeField]
    private float m_special_item_fast_claw_factor = 1.5f;
    private float m_special_item_fast_claw_timer = 0f;

    private const string DOUBLE_ENERGY_REGEN_TIMER_TEXT = "x2 Energy";
    private int m_money_and_xp_multiplier = 0;
    [SerializeField]
    private float m_x2_money_and_xp_duration = 300;
    private float m_x2_money_and_xp_timer = 0f;
    [SerializeField]
    private float m_x5_money_and_xp_duration = 120f;
    private float m_x5_money_and_xp_timer = 0f;
    private bool m_x2_money_and_xp_active = false;
    private bool m_x5_money_and_xp_active = false;

    [SerializeField]
    private float m_x2_energy_duration = 120f;
    private float m_x2_energy_timer = 0f;
    private bool m_x2_energy_active = false;

    [SerializeField]
    private float m_gem_boost_duration = 120f;
    private float m_gem_boost_timer = 0f;
    private bool m_gem_boost_active = false;

    [SerializeField]
    private int m_green_gem_bonus_amount_to_spawn = 1;
    [SerializeField]
    private float m_white_gem_extra_bonus_time = 10f;
    [SerializeField]
    private float m_blue_gem_extra_energy_percentage = 25f;
    [SerializeField]
    private float m_red_gem_extra_xp_percentage = 25f;
    [SerializeField]
    private int m_purple_gem_extra_bonus_grabs = 1;

    //Special logic for the tractor beam power
    private bool m_turn_off_flick_prize = false;
    enum TRACTOR_BEAM_STEP
    {
        START,
        DISABLED,
        WAITING_FOR_INPUT,
        WAITING_FOR_CLAW,
        MOVE_TO_TARGET,
        CATCH_TARGET,
        OBJECT_CAUGHT,
        FINISHED
    }
    private const int MAGNET_MAX_PICKUPS = 3;
    private bool m_tractor_beam_claw_in_position = false;
    private const float WAIT_FOR_INPUT_DISPLAY_INTERVAL = 45f;

    private const float TOSS_A_PRIZE_DURATION = 1.25f;
    private const float TOSS_A_PRIZE_HEIGHT = 0.5f;

    private ItemBase m_tractor_beam_target = null;

    private NamedValueFloat m_current_energy_value_float = null;
    private NamedValueInt m_current_energy_value_int = null;
    private NamedValueFloat m_current_max_energy_value = null;

    private const int NUM_POWERS = 4;
    private NamedValueBool[] m_powers_unlocked = null;
    private NamedValueBool[] m_powers_affordable = null;
    private NamedValueInt[] m_powers_unlock_levels = null;
    private NamedValueString[] m_powers_sprite_names = null;
    private NamedValueBool[] m_powers_activated = null;
    private NamedValueBool m_power_button_animating = null;

    private NamedValueBool m_is_incrementing_energy = null;
    private bool m_activation_animation_is_playing = false;
    private const float ACTIVATION_ANIMATION_FREQUENCY = 0.5f;
    private float m_activation_animation_duration = 3.85f;
    private float m_energy_increment_animation_duration = 0f;
    private const float ENERGY_ANIMATION_DURATION = 2.25f;

    private NamedValueString m_bonus_timer_2x_coins_xp = null;
    private NamedValueString m_bonus_timer_5x_coins_xp = null;
    private NamedValueString m_bonus_timer_2x_energy = null;
    private NamedValueString m_bonus_timer_gem_boost = null;
    private NamedValueString m_bonus_timer_fast_claw = null;
    private NamedValueBool m_bonus_timer_2x_coins_xp_active = null;
    private NamedValueBool m_bonus_timer_5x_coins_xp_active = null;
    private NamedValueBool m_bonus_timer_2x_energy_active = null;
    private NamedValueBool m_bonus_timer_gem_boost_active = null;
    private NamedValueBool m_bonus_timer_fast_claw_active = null;

    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one BonusManager in scene!");
        }
    }

    public static BonusManager get_instance()
    {
        return s_instance;
    }

    #region init
    public void init(CollectionSetManager csm, Player player, PrizeClawManager prize_claw_manager)
    {
        //setup the named values
        m_current_energy_value_int = NamedValueRegistry.Root.set_int("BonusManager.current_energy_num", 0);
        m_current_energy_value_float = NamedValueRegistry.Root.set_float("BonusManager.current_energy_fill", 0f);
        m_current_max_energy_value = NamedValueRegistry.Root.set_float("BonusManager.current_max_energy", 0f);
        m_powers_unlocked = new NamedValueBool[NUM_POWERS];
        m_powers_affordable = new NamedValueBool[NUM_POWERS];
        m_powers_unlock_levels = new NamedValueInt[NUM_POWERS];
        m_powers_sprite_names = new NamedValueString[NUM_POWERS];
        m_powers_activated = new NamedValueBool[NUM_POWERS];
        for (int i = 0; i < NUM_POWERS; i++)
        {
            m_powers_unlocked[i] = NamedValueRegistry.Root.set_bool("Power" + i + ".unlocked", false);
            m_powers_affordable[i] = NamedValueRegistry.Root.set_bool("Power" + i + ".affordable", false);
            m_powers_unlock_levels[i] = NamedValueRegistry.Root.set_int("Power" + i + ".unlock_level", 0);
            m_powers_sprite_names[i] = NamedValueRegistry.Root.set_string("Power" + i + ".sprite_name", string.Empty);
            m_powers_activated[i] = NamedValueRegistry.Root.set_bool("Power" + i + ".activated", false);
        }
        m_power_button_animating = NamedValueRegistry.Root.set_bool("Power.animating", false);

        m_is_incrementing_energy = NamedValueRegistry.Root.set_bool("BonusManager.incrementing_energy", false);

        m_bonus_timer_2x_coins_xp = NamedValueRegistry.Root.set_string("BonusManager.bonus_timer_2x_coins_xp", string.Empty);
        m_bonus_timer_5x_coins_xp = NamedValueRegistry.Root.set_string("BonusManager.bonus_timer_5x_coins_xp", string.Empty);
        m_bonus_timer_2x_energy = NamedValueRegistry.Root.set_string("BonusManager.bonus_timer_2x_energy", string.Empty);
        m_bonus_timer_gem_boost = NamedValueRegistry.Root.set_string("BonusManager.bonus_timer_gem_boost", string.Empty);
        m_bonus_timer_fast_claw = NamedValueRegistry.Root.set_string("BonusManager.bonus_timer_fast_claw", string.Empty);
        m_bonus_timer_2x_coins_xp_active = NamedValueRegistry.Root.set_bool("BonusManager.2x_coins_xp_active", false);
        m_bonus_timer_5x_coins_xp_active = NamedValueRegistry.Root.set_bool("BonusManager.5x_coins_xp_active", false);
        m_bonus_timer_2x_energy_active = NamedValueRegistry.Root.set_bool("BonusManager.2x_energy_active", false);
        m_bonus_timer_gem_boost_active = NamedValueRegistry.Root.set_bool("BonusManager.gem_boost_active", false);
        m_bonus_timer_fast_claw_active = NamedValueRegistry.Root.set_bool("BonusManager.fast_claw_active", false);

        //register with Callbacks
        CallbackRegistry.register_callback("BonusManager.power_pressed", on_power_pressed);

        //setup all the bonuses
        //setup the activation booleans
        m_powers_active = new bool[(int)(BonusTypes.SIZE - BonusTypes.Bomb)];
        for (int i = 0; i < m_powers_active.Length; i++)
        {
            if (m_powers_active[i])
            {
                m_powers_active[i] = false;
            }
        }

        //Get our powers
        if (GameBase.get_scene_number_static() == 0)
        {
            m_power_bonus_parent = m_arcade_powers_parent;
            m_tradein_bonus_parent = m_arcade_trade_in_parent;
        }
        else
        {
            m_power_bonus_parent = m_space_powers_parent;
            m_tradein_bonus_parent = m_space_trade_in_parent;
        }

        if (m_power_bonus_parent)
        {
            m_power_bonuses = m_power_bonus_parent.GetComponentsInChildren<BonusItem>(true);
        }
        else
        {
            m_power_bonuses = new BonusItem[0];
        }

        if (m_tradein_bonus_parent)
        {
            m_tradein_bonuses = m_tradein_bonus_parent.GetComponentsInChildren<BonusItem>(true);
        }
        else
        {
            m_tradein_bonuses = new BonusItem[0];
        }

        //sort our power bonus array
        Array.Sort(m_power_bonuses, delegate (BonusItem b1, BonusItem b2)
        {
            if (b1.get_level_unlocked() < b2.get_level_unlocked())
            {
                return -1;
            }
            else if (b1.get_level_unlocked() == b2.get_level_unlocked())
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        );

        //init our powers
        foreach (BonusItem bonus in m_power_bonuses)
        {
            int associated_collection_id = -1;
            if (bonus)
            {
                //find corresponding collection set id
                foreach (CollectionSet cs in csm.get_collection_sets())
                {
                    if (bonus.get_bonus_type() == cs.get_associated_bonus_type())
                    {
                        associated_collection_id = cs.get_identifier();
                        break;
                    }
                }

                bonus.init(associated_collection_id, this);

                if (bonus.get_bonus_type() != BonusTypes.None && bonus.get_bonus_type() != BonusTypes.SIZE)
                {
                    m_powers_active[(int)bonus.get_bonus_type()] = true;
                }
            }

        }

        //init our power trade ins
        foreach (BonusItem bonus in m_tradein_bonuses)
        {
            int associated_collection_id = -1;
            if (bonus)
            {
                //find corresponding collection set id
                foreach (CollectionSet cs in csm.get_collection_sets())
                {
                    if (bonus.get_bonus_type() == cs.get_associated_bonus_type())
                    {
                        associated_collection_id = cs.get_identifier();
                        break;
                    }
                }

                bonus.init(associated_collection_id, this);

                if (bonus.get_bonus_type() != BonusTypes.None && bonus.get_bonus_type() != BonusTypes.SIZE)
                {
                    m_powers_active[(int)bonus.get_bonus_type()] = true;

                    if (bonus.get_bonus_type() == BonusTypes.GenericRewards && bonus is BonusItemWithGenericReward)
                    {
                        BonusItemWithGenericReward bonus_with_rewards = bonus as BonusItemWithGenericReward;
                        bonus_with_rewards.setup_reward_types();
                    }
                }
            }
        }

        //init our special bonuses
        foreach (BonusItem bonus in m_special_bonuses)
        {
            int associated_collection_id = -1;
            if (bonus)
            {
                bonus.init(associated_collection_id, this);

                if (bonus.get_bonus_type() != BonusTypes.None && bonus.get_bonus_type() != BonusTypes.SIZE)
                {
                    m_powers_active[(int)bonus.get_bonus_type()] = true;
                }
            }

        }

        //setup other variables needed for the bonus manager
        m_player = player;
        m_prize_claw_manager = prize_claw_manager;

        //Setup our bonus logic
        m_bonus_logic = new bonus_logic_delegate[(int)(BonusTypes.SIZE - BonusTypes.Bomb)];
        init_bonus(BonusTypes.Bomb, bomb_bonus_logic, null, false);
        init_bonus(BonusTypes.TractorBeam, tractor_beam_bonus_logic, null, false);
        init_bonus(BonusTypes.StrongClaw, strong_claw_bonus_logic, strong_claw_bonus_init, false);
        init_bonus(BonusTypes.TossPrize, toss_a_prize_bonus_logic, toss_a_prize_bonus_init, false);
        init_bonus(BonusTypes.LaserSight, laser_sight_bonus_logic, laser_sight_bonus_init, false);
        init_bonus(BonusTypes.AntiGravity, anti_gravity_bonus_logic, anti_gravity_bonus_init, false);
        init_bonus(BonusTypes.PhaseOut, phase_out_bonus_logic, phase_out_bonus_init, false);
        init_bonus(BonusTypes.BlackHole, black_hole_bonus_logic, null, false);
        init_bonus(BonusTypes.MagnetClaw, magnet_claw_bonus_logic, magnet_claw_bonus_init, false);
        init_bonus(BonusTypes.StickyClaw, null, null, false);
        init_bonus(BonusTypes.Volcano, null, null, false);
        init_bonus(BonusTypes.Incinerate, null, null, false);

        //Special Bonus Items
        init_bonus(BonusTypes.SpecialItemBlue, special_item_blue_logic, null, true);
        init_bonus(BonusTypes.SpecialItemRed, special_item_red_logic, null, true);
        init_bonus(BonusTypes.SpecialItemPurple, special_item_purple_logic, null, true);
        init_bonus(BonusTypes.SpecialItemGreen, special_item_green_logic, null, true);
        init_bonus(BonusTypes.SpecialItemWhite, special_item_white_logic, null, true);
        init_bonus(BonusTypes.X2MoneyAndXP, x2_money_and_xp_logic, null, true);
        init_bonus(BonusTypes.X5MoneyAndXP, x5_money_and_xp_logic, null, true);
        init_bonus(BonusTypes.X2Energy, x2_energy_logic, null, true);
        init_bonus(BonusTypes.GemBoost, gem_boost_logic, null, true);


        //debug
        if (m_power_bonuses.Length <= 0)
        {
            Debug.LogError("m_power_bonuses.Length: " + m_power_bonuses.Length);
        }
        if (m_tradein_bonuses.Length <= 0)
        {
            Debug.LogError("m_tradein_bonuses.Length: " + m_tradein_bonuses.Length);
        }
        if (m_special_bonuses.Length <= 0)
        {
            Debug.LogError("m_special_bonuses.Length: " + m_special_bonuses.Length);
        }

        //setup named Values for powers here after they're initialized
        for (int i = 0; i < NUM_POWERS; i++)
        {
            m_powers_sprite_names[i].set_value(m_power_bonuses[i].NGUISpriteName);
        }
    }

    private void init_bonus(BonusTypes bonus_type, bonus_logic_delegate bonus_logic_function, bonus_logic_delegate bonus_init_function, bool always_init)
    {
        if (always_init || m_powers_active[(int)bonus_type])
        {
            m_bonus_logic[(int)bonus_type] = bonus_logic_function;
            m_powers_active[(int)bonus_type] = false;

            if (bonus_init_function != null)
            {
                bonus_init_function();
            }
        }
    }


    #endregion

    //find the bonus item in the special, power and tradein arrays that has the given type
    public BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type)
    {
        //search the special bonuses
        for (int i = m_special_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_special_bonuses[i] && m_special_bonuses[i].get_bonus_type() == bonus_type)
            {
                return m_special_bonuses[i];
            }
        }

        //search the powers
        for (int i = m_power_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_power_bonuses[i] && m_power_bonuses[i].get_bonus_type() == bonus_type)
            {
                return m_power_bonuses[i];
            }
        }

        //search the trade ins
        for (int i = m_tradein_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_tradein_bonuses[i] && m_tradein_bonuses[i].get_bonus_type() == bonus_type)
            {
                return m_tradein_bonuses[i];
            }
        }

        //didn't find it, return null
        return null;
    }

    //returns bonus found in the specified array, 0 = special, 1 = power, 2 = tradein
    private BonusItem get_bonus_by_bonus_type(BonusTypes bonus_type, int which_array)
    {
        //search the special bonuses
        if (which_array == 0)
        {
            for (int i = m_special_bonuses.Length - 1; i >= 0; i--)
            {
                if (m_special_bonuses[i] && m_special_bonuses[i].get_bonus_type() == bonus_type)
                {
                    return m_special_bonuses[i];
                }
            }
        }//search the powers
        else if (which_array == 1)
        {
            for (int i = m_power_bonuses.Length - 1; i >= 0; i--)
            {
                if (m_power_bonuses[i] && m_power_bonuses[i].get_bonus_type() == bonus_type)
                {
                    return m_power_bonuses[i];
                }
            }
        }//search the trade ins
        else if (which_array == 2)
        {
            for (int i = m_tradein_bonuses.Length - 1; i >= 0; i--)
            {
                if (m_tradein_bonuses[i] && m_tradein_bonuses[i].get_bonus_type() == bonus_type)
                {
                    return m_tradein_bonuses[i];
                }
            }
        }

        //didn't find it, return null
        return null;
    }

    public int find_collection_set_id_for_bonus_type(BonusTypes bonus_type)
    {
        BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);
        if (bonus_item)
        {
            return bonus_item.get_associated_collection_id();
        }
        else
        {
            return -1;
        }
    }

    public BonusItem get_bonus_by_collection_set_id(int collection_set_id)
    {
        for (int i = m_special_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_special_bonuses[i] && m_special_bonuses[i].get_associated_collection_id() == collection_set_id)
            {
                return m_special_bonuses[i];
            }
        }
        for (int i = m_power_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_power_bonuses[i] && m_power_bonuses[i].get_associated_collection_id() == collection_set_id)
            {
                return m_power_bonuses[i];
            }
        }
        for (int i = m_tradein_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_tradein_bonuses[i] && m_tradein_bonuses[i].get_associated_collection_id() == collection_set_id)
            {
                return m_tradein_bonuses[i];
            }
        }
        return null;
    }

    public BonusTypes find_bonus_type_for_collection_set_id(int collection_set_id)
    {
        BonusItem bonus_item = get_bonus_by_collection_set_id(collection_set_id);
        if (bonus_item)
        {
            return bonus_item.get_bonus_type();
        }
        else
        {
            return BonusTypes.None;
        }
    }

    public void update(GameClawz game_clawz, GameUIManager game_ui_manager)
    {
        m_highest_unlocked_power = 0;
        for (int i = m_power_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_power_bonuses[i] && m_power_bonuses[i].set_button_enabled(m_power_bonuses[i].get_bonus_cost() <= CurrentEnergy, m_player.get_current_level()))
            {
                m_highest_unlocked_power++;
                m_power_unlocked = true;
                m_powers_unlocked[i].set_value(true);
            }
        }

        for (int i = m_tradein_bonuses.Length - 1; i >= 0; i--)
        {
            if (m_tradein_bonuses[i])
            {
                m_tradein_bonuses[i].set_button_enabled(m_tradein_bonuses[i].get_bonus_cost() <= CurrentEnergy, m_player.get_current_level());
            }
        }

        if (m_bomb_in_scene)
        {
            m_bomb_in_scene.update();
            if (m_bomb_in_scene.did_explode())
            {
                StartCoroutine(activate_cover_collider(2f));
                Destroy(m_bomb_in_scene.gameObject);
                deactivate_power(BonusTypes.Bomb);
            }
        }

        m_energy_timer += Time.deltaTime;
        if (m_energy_timer > get_energy_regen_time())
        {
            m_energy_timer -= get_energy_regen_time();

            if (CurrentEnergy < CurrentMaxEnergy)
            {
                CurrentEnergy++;
                if (m_changing_energy)
                {
                    StartCoroutine(change_energy(CurrentEnergy));
                }
                else
                {
                    m_current_display_energy = (float)(CurrentEnergy);
                }
            }
        }

        //update the timers
        if (m_special_item_fast_claw_timer > 0f)
        {
            m_special_item_fast_claw_timer -= GameClawz.get_in_game_delta_time();
            if (! m_bonus_timer_fast_claw_active.get_value())
            {
                m_bonus_timer_fast_claw_active.set_value(true);
            }
            m_bonus_timer_fast_claw.set_value(string.Format("{0:00}:{1:00}", (int)m_special_item_fast_claw_timer / 60, Math.Min(m_special_item_fast_claw_timer % 60, 59)));
            if (m_special_item_fast_claw_timer <= 0f && m_prize_claw_manager)
            {
                m_prize_claw_manager.set_fast_claw_factor(1f);
            }
        }
        else
        {
            if (m_bonus_timer_fast_claw_active.get_value())
            {
                m_bonus_timer_fast_claw_active.set_value(false);
            }
        }

        if (m_power_unlocked && !m_power_unlocked_used)
        {
            m_power_unlocked_timer -= GameClawz.get_in_game_delta_time();

            if (m_power_unlocked_timer < 0f)
            {
                //show help tip to use powers
                game_ui_manager.display_help_message(HelpTipManager.HelpItemTypes.POWERS);
                m_power_unlocked_used = true;
            }
        }

        //update the timer
        if (m_x2_money_and_xp_timer > 0f)
        {
            if (! m_bonus_timer_2x_coins_xp_active.get_value())
            {
                m_bonus_timer_2x_coins_xp_active.set_value(true);
            }
            m_bonus_timer_2x_coins_xp.set_value(string.Format("{0:00}:{1:00}", (int)(m_x2_money_and_xp_timer / 60), Math.Min(m_x2_money_and_xp_timer % 60, 59)));
            m_x2_money_and_xp_timer -= GameClawz.get_in_game_delta_time();
            if (m_x2_money_and_xp_timer < 0f)
            {
                //set the bonus.to deactive
                m_x2_money_and_xp_active = false;
                m_money_and_xp_multiplier -= 2;
            }
        }
        else
        {
            if (m_bonus_timer_2x_coins_xp_active.get_value())
            {
                m_bonus_timer_2x_coins_xp_active.set_value(false);
            }
        }

        //decrement the x5 timer
        if (m_x5_money_and_xp_timer > 0f)
        {
            if (! m_bonus_timer_5x_coins_xp_active.get_value())
            {
                m_bonus_timer_5x_coins_xp_active.set_value(true);
            }
            m_bonus_timer_5x_coins_xp.set_value(string.Format("{0:00}:{1:00}", (int)m_x5_money_and_xp_timer / 60, Math.Min(m_x5_money_and_xp_timer % 60, 59)));
            m_x5_money_and_xp_timer -= GameClawz.get_in_game_delta_time();
            if (m_x5_money_and_xp_timer < 0f)
            {
                //set the bonus.to deactive
                m_x5_money_and_xp_active = false;
                m_money_and_xp_multiplier -= 5;
            }
        }
        else
        {
            if (m_bonus_timer_5x_coins_xp_active.get_value())
            {
                m_bonus_timer_5x_coins_xp_active.set_value(false);
            }
        }

        //update the timer
        if (m_gem_boost_timer > 0f)
        {
            if (!m_bonus_timer_gem_boost_active.get_value())
            {
                m_bonus_timer_gem_boost_active.set_value(true);
            }
            m_bonus_timer_gem_boost.set_value(string.Format("{0:00}:{1:00}", (int)m_gem_boost_timer / 60, Math.Min(m_gem_boost_timer % 60, 59)));
            m_gem_boost_timer -= GameClawz.get_in_game_delta_time();
            if (m_gem_boost_timer < 0f)
            {
                //set it to deactive
                m_gem_boost_timer = 0f;
                m_gem_boost_active = false;
            }
        }
        else
        {
            if (m_bonus_timer_gem_boost_active.get_value())
            {
                m_bonus_timer_gem_boost_active.set_value(false);
            }
        }

        //update the timer
        if (m_x2_energy_active)
        {
            m_x2_energy_timer -= Time.deltaTime;
            if (! m_bonus_timer_2x_energy_active.get_value())
            {
                m_bonus_timer_2x_energy_active.set_value(true);
            }
            m_bonus_timer_2x_energy.set_value(string.Format("{0:00}:{1:00}", (int)(m_x2_energy_timer / 60), Math.Min(m_x2_energy_timer % 60, 59)));
            if (m_x2_energy_timer < 0f)
            {
                m_x2_energy_timer = 0f;
                m_x2_energy_active = false;
            }
        }
        else
        {
            if (m_bonus_timer_2x_energy_active.get_value())
            {
                m_bonus_timer_2x_energy_active.set_value(false);
            }
        }

    }

    public void save_instance_data(int scene)
    {
        SaveSystem.set_int("BonusManager::power_unlocked_used", m_power_unlocked_used ? 1 : 0);

        SaveSystem.set_int("BonusManager::scene_" + scene + "::current_mana", CurrentEnergy);
        SaveSystem.set_int("BonusManager::scene_" + scene + "::maximum_mana", CurrentMaxEnergy);

        foreach (BonusItem bonus in m_power_bonuses)
        {
            bonus.save_instance_data(scene);
        }

        for (int i = 0; i < m_number_of_items_in_queue.Length; i++)
        {
            SaveSystem.set_int("BonusManager::scene_" + scene + "::num_items[" + i + "]", m_number_of_items_in_queue[i]);
        }

        SaveSystem.set_float("BonusManager::scene_" + scene + "::x2_money_and_xp_timer", m_x2_money_and_xp_timer);
        SaveSystem.set_float("BonusManager::scene_" + scene + "::x5_money_and_xp_timer", m_x5_money_and_xp_timer);
        SaveSystem.set_float("BonusManager::scene_" + scene + "::x2_mana_timer", m_x2_energy_timer);
        SaveSystem.set_float("BonusManager::scene_" + scene + "::gem_boost_timer", m_gem_boost_timer);

        SaveSystem.set_int("BonusManager::scene_" + scene + "::mana_to_spend", m_energy_to_spend);
    }

    public void load_instance_data(int scene)
    {
        m_power_unlocked_used = (SaveSystem.get_int("BonusManager::power_unlocked_used", 0) != 0);
        CurrentEnergy = SaveSystem.get_int("BonusManager::scene_" + scene + "::current_mana", m_starting_energy);
        m_energy_to_spend = SaveSystem.get_int("BonusManager::scene_" + scene + "::mana_to_spend", m_energy_to_spend);
        if (m_energy_to_spend > 0)
        {
            increment_energy(m_energy_to_spend);
        }
        //just to be safe, reset energy to spend 
        m_energy_to_spend = 0;

        CurrentMaxEnergy = Mathf.Max(SaveSystem.get_int("BonusManager::scene_" + scene + "::maximum_mana", CurrentMaxEnergy), CurrentMaxEnergy);

        m_current_display_energy = (float)CurrentEnergy;

        foreach (BonusItem bonus in m_power_bonuses)
        {
            bonus.load_instance_data(scene);
            if (bonus.get_bonus_cost() <= CurrentEnergy && m_player.get_current_level() >= bonus.get_level_unlocked())
            {
                m_highest_unlocked_power++;
            }
        }

        for (int i = 0; i < NUM_POWERS; i++)
        {
            m_powers_unlock_levels[i].set_value(m_power_bonuses[i].get_level_unlocked());
        }

        for (int i = 0; i < m_number_of_items_in_queue.Length; i++)
        {
            m_number_of_items_in_queue[i] = SaveSystem.get_int("BonusManager::scene_" + scene + "::num_items[" + i + "]", 0);
            for (int j = 0; j < m_number_of_items_in_queue[i]; j++)
            {
                StartCoroutine(spawn_item_when_able((ItemBase.ItemType)i, false));
            }
        }

        //load the timers
        GameUIManager game_ui_manager = GameUIManager.get_instance();

        m_x2_money_and_xp_timer = SaveSystem.get_float("BonusManager::scene_" + scene + "::x2_money_and_xp_timer", 0f);
        if (m_x2_money_and_xp_timer > 0f)
        {
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x2_money_and_xp_timer, "x2 Coin/EXP");
            }
            m_money_and_xp_multiplier += 2;
            m_x2_money_and_xp_active = true;
        }

        m_x5_money_and_xp_timer = SaveSystem.get_float("BonusManager::scene_" + scene + "::x5_money_and_xp_timer", 0f);
        if (m_x5_money_and_xp_timer > 0f)
        {
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x5_money_and_xp_timer, "x5 Coin/EXP");
            }
            m_money_and_xp_multiplier += 5;
            m_x5_money_and_xp_active = true;
        }

        m_x2_energy_timer = Mathf.Max(SaveSystem.get_float("BonusManager::scene_" + scene + "::x2_mana_timer", 0f), 0f);
        if (m_x2_energy_timer > 0f)
        {
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x2_energy_timer, DOUBLE_ENERGY_REGEN_TIMER_TEXT);
            }
            m_x2_energy_active = true;
        }

        m_gem_boost_timer = Mathf.Max(SaveSystem.get_float("BonusManager::scene_" + scene + "::gem_boost_timer", 0f), 0f);
        if (m_gem_boost_timer > 0f)
        {
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_gem_boost_timer, "Gem Boost");
            }
            m_gem_boost_active = true;
        }
    }

    public void register_bonus_used_handler(BonusCallback cb)
    {
        m_bonus_used += cb;
    }
    public void unregister_bonus_used_handler(BonusCallback cb)
    {
        m_bonus_used -= cb;
    }

    private Dictionary<BonusTypes, System.Action<int>> m_on_bonus_used_event = new Dictionary<BonusTypes, System.Action<int>>();
    public void register_on_bonus_used_event(System.Action<int> bonus_used_action, BonusTypes bonus_type)
    {
        System.Action<int> action_for_bonus_type = null;
        if (m_on_bonus_used_event.TryGetValue(bonus_type, out action_for_bonus_type))
        {
            action_for_bonus_type += bonus_used_action;
            m_on_bonus_used_event[bonus_type] = action_for_bonus_type;
        }
        else
        {
            action_for_bonus_type += bonus_used_action;
            m_on_bonus_used_event.Add(bonus_type, action_for_bonus_type);
        }
    }

    public void unregister_on_bonus_used_event(System.Action<int> bonus_used_action, BonusTypes bonus_type)
    {
        System.Action<int> action_for_bonus_type = null;
        if (m_on_bonus_used_event.TryGetValue(bonus_type, out action_for_bonus_type))
        {
            action_for_bonus_type -= bonus_used_action;
            m_on_bonus_used_event[bonus_type] = action_for_bonus_type;
        }
    }
   
    public void register_bonus_finished_using_handler(BonusCallback cb)
    {
        m_bonus_finished_using += cb;
    }
    public void unregister_bonus_finished_using_handler(BonusCallback cb)
    {
        m_bonus_finished_using -= cb;
    }

    public bool activate_bonus(GameObject game_object)
    {
        BonusItem bonus_item = game_object.GetComponent<BonusItem>();
        if (bonus_item)
        {
            return activate_bonus(bonus_item.get_bonus_type(), false);
        }
        else
        {
            Debug.LogError("Trying to called activate_bonus with an object that doesn't have component BonusItem!");
            return false;
        }
    }

    public bool activate_bonus(BonusTypes bonus_type, bool check_can_activate_power, int index = 0)
    {
        SoundManager sound_mgr = SoundManager.get_instance();

        if (check_can_activate_power)
        {
            if (!m_can_activate_power || (m_prize_claw_manager && !m_prize_claw_manager.can_activate_power()))
            {
                return false;
            }
        }

        BonusItem bonus_item = get_bonus_by_bonus_type(bonus_type);

        if (bonus_item == null)
        {
            //something is wrong
#if UNITY_EDITOR
            Debug.LogError("Bonus with type " + bonus_type + " is null!");
#endif
            return false;
        }

        if (!m_player)
        {
            //something is wrong
#if UNITY_EDITOR
            Debug.LogError("Player is null!");
#endif
            return false;
        }

        //if the player does not have enough energy, tell him we don't have enough
        if (bonus_item.get_bonus_cost() > CurrentEnergy)
        {
            Debug.Log("Can't afford power. Bonus Cost = " + bonus_item.get_bonus_cost() + "Player's coins = " + m_player.CurrentCurrency);
            if (sound_mgr)
            {
                sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_NO_ENERGY);
            }
            return false;
        }

        if (m_bonus_logic != null)
        {
            if (bonus_type != BonusTypes.SIZE && bonus_type != BonusTypes.None)
            {
                if (m_bonus_logic[(int)bonus_type] != null)
                {
                    //this bonus is active already
                    if (m_powers_active[(int)bonus_type])
                    {
                        return false;
                    }

                    if (!try_spend_energy(bonus_item.get_bonus_cost()))
                    {
                        Debug.LogError("failed spending energy!");
                    }

                    //call the delegate sent down by the powerup
                    m_bonus_logic[(int)bonus_type]();

                    //raise the event, since the bonus was activated successfully
                    if (m_bonus_used != null)
                    {
                        m_bonus_used(bonus_type);
                    }
                }
            }
        }
        return true;
    }

    public void on_power_pressed(int index, GameObject game_object)
    {
        BonusTypes bonus_type = m_power_bonuses[index].get_bonus_type();
        bool success = activate_bonus(bonus_type, true, index);

        if (success)
        {
            activate_power_pressed_animation(index);
        }
    }

    private void activate_power_pressed_animation(int index)
    {
        m_powers_activated[index].set_value(true);
        m_activation_animation_is_playing = true;
        StartCoroutine(animate_power_button());
    }

    private void deactivate_power_pressed_animation()
    {
        m_activation_animation_is_playing = false;
        for (int i = 0; i < NUM_POWERS; i++)
        {
            m_powers_activated[i].set_value(false);
        }
        m_power_button_animating.set_value(false);
        StopCoroutine(animate_power_button());
    }

    IEnumerator animate_power_button()
    {
        float timer = 0f;
        float animation_frequency_timer = 0f;
        while (m_activation_animation_is_playing)
        {
            animation_frequency_timer += Time.deltaTime;
            timer += Time.deltaTime;
            if (timer > m_activation_animation_duration)
            {
                timer = 0f;
                animation_frequency_timer = 0f;
                deactivate_power_pressed_animation();
                yield break;
            }
            else
            {
                if (animation_frequency_timer > ACTIVATION_ANIMATION_FREQUENCY)
                {
                    animation_frequency_timer = 0f;
                    m_power_button_animating.set_value(! m_power_button_animating.get_value());
                }
            }
            yield return new WaitForFixedUpdate();
        }
        m_power_button_animating.set_value(false);
        yield break;
    }

    private void start_or_continue_incrementing_energy()
    {
        m_energy_increment_animation_duration += ENERGY_ANIMATION_DURATION;
        if (!m_is_incrementing_energy.get_value())
        {
            m_is_incrementing_energy.set_value(true);
            StartCoroutine(animate_incrementing_energy());
        }
    }

    IEnumerator animate_incrementing_energy()
    {
        if (m_is_incrementing_energy.get_value())
        {
            while (m_energy_increment_animation_duration > 0f)
            {
                m_energy_increment_animation_duration -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            m_is_incrementing_energy.set_value(false);
        }
    }

    public void activate_bonus_with_rewards(int currency_amount, int consumable_amount, float xp_amount, int energy_amount, int max_energy_amount, int max_consumable_amount, ItemBase.ItemType spawn_item_type, bool affected_by_doubling, bool can_callback)
    {
        m_player.change_current_bonus_currency(currency_amount, affected_by_doubling, can_callback, "PrizelineReward");
        m_player.increment_current_consumable(consumable_amount, false, "Prizeline");
        m_player.gain_xp(xp_amount, affected_by_doubling);
        increment_energy(energy_amount, "GameActivity");
        increment_energy_maximum(max_energy_amount);
        m_player.increment_max_consumable_limit(max_consumable_amount);

        if (spawn_item_type != ItemBase.ItemType.ITEM_NONE)
        {
            StartCoroutine(spawn_item_when_able(spawn_item_type, true));
        }
    }

    private IEnumerator spawn_item_when_able(ItemBase.ItemType spawn_item_type, bool increment_counter)
    {
        GameUIManager game_ui_manager = GameUIManager.get_instance();

        if (increment_counter)
        {
            m_number_of_items_in_queue[(int)spawn_item_type]++;
        }

        if (game_ui_manager)
        {
            while (!can_spawn_or_grab_item() || !game_ui_manager.IsMainScreenActive)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Spawner spawner = Spawner.get_instance();

        if (spawner)
        {
            spawner.spawn_random_item_of_type(spawn_item_type);
        }

        m_number_of_items_in_queue[(int)spawn_item_type]--;
    }

    public bool can_spawn_or_grab_item()
    {
        if (m_powers_active[(int)BonusTypes.PhaseOut] || m_powers_active[(int)BonusTypes.BlackHole])
        {
            return false;
        }
        return true;
    }

    IEnumerator delayed_deactivate_power(BonusTypes power_type, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        deactivate_power(power_type);
        yield break;
    }

    private void deactivate_power(BonusTypes power_type)
    {
        m_powers_active[(int)power_type] = false;

        if (m_bonus_finished_using != null)
        {
            m_bonus_finished_using(power_type);
        }
    }

    public bool is_joystick_disabled()
    {
        return (m_powers_active[(int)BonusTypes.TractorBeam] || m_powers_active[(int)BonusTypes.TossPrize]);
    }

    public bool try_spend_energy(int energy_cost)
    {
        if (energy_cost <= CurrentEnergy)
        {
            m_energy_to_spend += energy_cost;
            CurrentEnergy -= energy_cost;
            StartCoroutine(change_energy(CurrentEnergy));
            return true;
        }

        return false;
    }
    public void increment_energy(int energy, string source = "GameActivity")
    {
        CurrentEnergy += Mathf.Max(energy, 0);
        if (on_energy_gained_event != null)
        {
            on_energy_gained_event(energy, source);
        }
        StartCoroutine(change_energy(CurrentEnergy));
    }

    public void increment_energy_maximum(int max_increment)
    {
        CurrentMaxEnergy += Mathf.Max(max_increment, 0);
    }

    public int get_current_display_energy()
    {
        return Mathf.FloorToInt(m_current_display_energy);
    }

    public int get_max_display_energy()
    {
        return CurrentMaxEnergy;
    }

    public void set_joystick_energy_regen_time(float duration_seconds)
    {
        m_joystick_energy_regen_time = duration_seconds;
    }

    IEnumerator change_energy(int target_val)
    {
        m_energy_target_val = target_val;

        //the only one to proceed furhter is the first to call it while the coroutine is still running,
        //the rest can exit
        if (m_changing_energy)
        {
            yield break;
        }

        m_changing_energy = true;

        //get a hold of the ui manager object
        GameUIManager game_ui_manager = GameUIManager.get_instance();

        float delta = 0f;
        while (true)
        {
            //get a delta between how many bars we need to fill w/ energy vs the target
            delta = m_energy_target_val - m_current_display_energy;
            //if its decrementing, for display purposes, I wanted to round the decrements off
            if (Mathf.Sign(delta) < 0f && Mathf.FloorToInt(m_current_display_energy) == m_energy_target_val)
            {
                break;
            }
            //if its incrementing, for display purposes, I wanted to round the increments off
            else if (Mathf.Sign(delta) > 0f && Mathf.CeilToInt(m_current_display_energy) == m_energy_target_val)
            {
                break;
            }

            //incremement or decrement the value being shown so that the energy bar fills/unfills
            m_current_display_energy += Mathf.Sign(delta) * Mathf.Min(m_change_energy_delta_value * Mathf.Abs(delta), Mathf.Abs(delta));
            yield return new WaitForEndOfFrame();
        }

        m_current_display_energy = m_energy_target_val;

        m_changing_energy = false;
    }

    public IEnumerator activate_cover_collider(float time)
    {
        GameObject cover = GameObject.Find("TopBack");
        GameObject cover_left = GameObject.Find("TopLeft");
        GameObject cover_top = GameObject.Find("Top");

        cover.GetComponent<Collider>().enabled = true;
        cover_left.GetComponent<Collider>().enabled = true;
        cover_top.GetComponent<Collider>().enabled = true;

        yield return new WaitForSeconds(time);

        cover.GetComponent<Collider>().enabled = false;
        cover_left.GetComponent<Collider>().enabled = false;
        cover_top.GetComponent<Collider>().enabled = false;
    }


    private void bomb_bonus_logic()
    {
        m_power_unlocked_used = true;

        //find prefab from bonus item
        BonusItemWithPrefab bonus_item_with_prefab = (BonusItemWithPrefab)get_bonus_by_bonus_type(BonusTypes.Bomb, 1);
        if (bonus_item_with_prefab)
        {
            GameObject instantiated_prefab = bonus_item_with_prefab.instantiate_first_object();
            
            if (instantiated_prefab)
            {

                BonusBomb bonus_bomb_object = instantiated_prefab.GetComponent<BonusBomb>();
                if (bonus_bomb_object)
                {
                    if (m_prize_claw_manager)
                    {
                        PrizeClaw claw = m_prize_claw_manager.get_current_prize_claw();
                        if (claw)
                        {
                            decrement_energy_to_spend(BonusTypes.Bomb);
                            m_powers_active[(int)BonusTypes.Bomb] = true;
                            Singleton<CentralMetricsHandler>.Instance.track_power_usage("Bomb");
                            bonus_bomb_object.transform.position = claw.get_grab_position().position;
                            Vector3 temp = bonus_bomb_object.transform.position;
                            temp.y -= (claw.get_drop_distance() * 0.9f);
                            bonus_bomb_object.init(temp);
                            m_bomb_in_scene = bonus_bomb_object;
                        }
                    }
                    SoundManager sound_mgr = SoundManager.get_instance();
                    if (sound_mgr)
                    {
                        sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_BOMB_POWER);
                    }

                    System.Action<int> action_for_bonus_type = null;
                    if (m_on_bonus_used_event.TryGetValue(BonusTypes.Bomb, out action_for_bonus_type) && action_for_bonus_type != null)
                    {
                        action_for_bonus_type(1);
                    }
                }
                else
                {
                    Destroy(instantiated_prefab);
                }
            }
        }
    }

    private void strong_claw_bonus_init()
    {
        BonusItemWithFloatModifier bonus_item_with_modifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.StrongClaw, 1);

        m_strong_claw_fx = bonus_item_with_modifier.GetComponentInChildren<ParticleEmitter>();
        if (m_prize_claw_manager)
        {
            m_strong_claw_fx.transform.parent = m_prize_claw_manager.get_claw_parent_transform();
            m_strong_claw_fx.transform.localPosition = Vector3.zero;
        }
    }

    private void strong_claw_bonus_logic()
    {
        //make sure its the strong claw
        m_power_unlocked_used = true;

        if (m_prize_claw_manager)
        {
            BonusItemWithFloatModifier bonus_item_with_modifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.StrongClaw, 1);
            if (bonus_item_with_modifier)
            {
                m_powers_active[(int)BonusTypes.StrongClaw] = true;
                Singleton<CentralMetricsHandler>.Instance.track_power_usage("StrongClaw");
                m_prize_claw_manager.activate_strong_claw();
                MessageManager.display_message_static(MessageManager.MessageTypes.STRONG_CLAW);
            }
            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_IRON_GRIP_POWER);
            }
            if (m_strong_claw_fx)
            {
                m_strong_claw_fx.emit = true;
            }
            m_prize_claw_manager.register_claw_event_handler(decrement_strong_claw_energy, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
        }//end of if m_prize_claw_manager != null
    }

    private void decrement_strong_claw_energy()
    {
        decrement_energy_to_spend(BonusTypes.StrongClaw);
        m_prize_claw_manager.unregister_claw_event_handler(decrement_strong_claw_energy, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
    }

    public void disable_strong_claw_bonus()
    {
        if (m_strong_claw_fx)
        {
            m_strong_claw_fx.emit = false;
        }

        //register the callback after its collected
        ItemBase.on_item_acquired_event += strong_claw_item_collected_listener;
    }

    private void strong_claw_item_collected_listener(ItemBase item)
    {
        ItemBase.on_item_acquired_event -= strong_claw_item_collected_listener;

        if (GameBase.m_is_quitting_to_main)
        {
            delayed_deactivate_power(BonusTypes.StrongClaw, 0.5f);
        }
        else
        {
            StartCoroutine(delayed_deactivate_power(BonusTypes.StrongClaw, 0.5f));
        }
    }

    private void tractor_beam_bonus_logic()
    {
        //setup variables
        m_powers_active[(int)BonusTypes.TractorBeam] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("TractorBeam");
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.set_grab_allowed(false);
            m_prize_claw_manager.enable_tractor_beam(true);
            m_prize_claw_manager.register_claw_event_handler(disable_without_using_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_LOWERING); // if the player presses the button again after already activating the power
            m_prize_claw_manager.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
            m_prize_claw_manager.register_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
        }

        StartCoroutine(wait_for_input_coroutine(tractor_beam_bonus_coroutine, MessageManager.MessageTypes.FLICK));
    }

    private void disable_without_using_tractor_beam_bonus()
    {
        m_turn_off_flick_prize = true;
        m_powers_active[(int)BonusTypes.TractorBeam] = false;
        int energy_to_return = decrement_energy_to_spend(BonusTypes.TractorBeam);
        increment_energy(energy_to_return);
        unregister_tractor_beam_bonus();
    }

    private void disable_tractor_beam_bonus()
    {
        m_prize_claw_manager.enable_tractor_beam(false);
        deactivate_power(BonusTypes.TractorBeam);
        unregister_tractor_beam_bonus();
    }
    
    private void unregister_tractor_beam_bonus()
    {
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.set_grab_allowed(true);
            m_prize_claw_manager.unregister_claw_event_handler(disable_without_using_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
            m_prize_claw_manager.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
            m_prize_claw_manager.unregister_claw_event_handler(disable_tractor_beam_bonus, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
        }        
    }

    private void phase_out_bonus_init()
    {
        BonusItemWithFloatModifier bonus_item_with_modifier = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.PhaseOut, 1);

        if (bonus_item_with_modifier)
        {
            m_phase_out_length = bonus_item_with_modifier.get_first_float();
            m_phase_out_particle_emitter = bonus_item_with_modifier.GetComponentInChildren<ParticleEmitter>();
        }
    }
    
    private void phase_out_bonus_logic()
    {
        m_powers_active[(int)BonusTypes.PhaseOut] = true;
        m_powers_active[(int)BonusTypes.BlackHole] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("PhaseOut");
        GameClawz game_clawz = (GameClawz)GameClawz.get_instance();
        if (game_clawz)
        {
            game_clawz.set_spawning_paused(true);
        }
        
        if (m_phase_out_particle_emitter)
        {
            m_phase_out_particle_emitter.emit = true;
        }
        decrement_energy_to_spend(BonusTypes.PhaseOut);

        StartCoroutine(phase_out_bonus_coroutine());
    }

    IEnumerator phase_out_bonus_coroutine()
    {
        m_can_activate_power = false;
        yield return new WaitForSeconds(2f);

        Spawner spawner = Spawner.get_instance();
        if (spawner)
        {
            spawner.destroy_all(true);
        }

        if (m_phase_out_particle_emitter)
        {
            m_phase_out_particle_emitter.emit = false;
        }

        m_can_activate_power = true;
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager)
        {
            game_ui_manager.add_timer(get_phase_out_time_remaining, "Phase Out");
        }
        m_phase_out_counter = m_phase_out_length;

        while (m_phase_out_counter > 0)
        {
            yield return new WaitForFixedUpdate();
            m_phase_out_counter -= GameClawz.get_in_game_delta_time();
        }

        yield return new WaitForSeconds(0.5f);

        phase_out_bonus_reset();
        yield break;
    }

    private float get_phase_out_time_remaining()
    {
        return m_phase_out_counter;
    }

    private void phase_out_bonus_reset()
    {
        GameClawz game_clawz = (GameClawz)GameClawz.get_instance();
        if (game_clawz)
        {
            game_clawz.set_spawning_paused(false);
            game_clawz.fill_world(m_player, CollectionSetManager.get_instance());
        }
        m_powers_active[(int)BonusTypes.BlackHole] = false;
        deactivate_power(BonusTypes.PhaseOut);
    }

    private void black_hole_bonus_logic()
    {
        decrement_energy_to_spend(BonusTypes.BlackHole);
        m_powers_active[(int)BonusTypes.BlackHole] = true;
        m_powers_active[(int)BonusTypes.PhaseOut] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("BlackHole");
        StartCoroutine(black_hole_bonus_coroutine((GameClawz)(GameClawz.get_instance()), Spawner.get_instance()));
    }

    IEnumerator black_hole_bonus_coroutine(GameClawz game_clawz, Spawner spawner)
    {
        float black_hole_duration = 1f;
        GameObject black_hole_mesh = null;
        m_can_activate_power = false;
        if (game_clawz && spawner)
        {
            game_clawz.set_spawning_paused(true);
            spawner.set_all_objects_interactive(false);

            List<ItemBase> puzzle_pieces = spawner.get_objects_by_type(ItemBase.ItemType.ITEM_PUZZLE);
            for (int i = puzzle_pieces.Count - 1; i >= 0; i--)
            {
                if (puzzle_pieces[i])
                {
                    puzzle_pieces[i].transform.position += Vector3.up * 200f;
                    puzzle_pieces[i].transform.parent = null;
                }
            }

            BonusItemWithFloatModifier bonus_item_with_float = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.BlackHole, 1);
            if (bonus_item_with_float)
            {
                black_hole_duration = bonus_item_with_float.get_first_float();
                foreach (Transform child in bonus_item_with_float.transform)
                {
                    if (child.name.Contains("Mesh"))
                    {
                        black_hole_mesh = child.gameObject;
                    }
                }

                if (black_hole_mesh)
                {
                    black_hole_mesh.gameObject.SetActive(true);
                    black_hole_mesh.transform.parent = spawner.transform;
                    float timer = 0f;
                    while (timer < 1f)
                    {
                        black_hole_mesh.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4f, timer);
                        black_hole_mesh.transform.Rotate(0f, 4f, 0f);
                        yield return new WaitForEndOfFrame();
                        timer += GameClawz.get_in_game_delta_time() * 2f;
                    }
                }
            }

            float inverse_duration = 1f / black_hole_duration;
            float time = 0f;
            while (time < 1f)
            {
                spawner.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.0001f, time);
                spawner.transform.Rotate(0f, 4f, 0f);
                yield return new WaitForEndOfFrame();
                time += GameClawz.get_in_game_delta_time() * inverse_duration;
            }

            if (black_hole_mesh)
            {
                black_hole_mesh.gameObject.SetActive(false);
            }

            spawner.destroy_all(true, true, true);
            spawner.transform.localRotation = Quaternion.identity;
            spawner.transform.localScale = Vector3.one;
            foreach (ItemBase puzzle_piece in puzzle_pieces)
            {
                puzzle_piece.transform.parent = spawner.transform;    
            }

            spawner.reset_instantiated_objects();
            if (black_hole_mesh)
            {
                black_hole_mesh.transform.parent = bonus_item_with_float.transform;
            }

            while (spawner.get_reset_instantiated_objects_running())
            {
                yield return new WaitForEndOfFrame();
            }

            spawner.set_all_objects_redeemable(true);
            game_clawz.set_spawning_paused(false);
            game_clawz.fill_world(m_player, CollectionSetManager.get_instance());
        }
        m_powers_active[(int)BonusTypes.PhaseOut] = false;
        deactivate_power(BonusTypes.BlackHole);
        m_can_activate_power = true;
        yield break;
    }

    private void toss_a_prize_bonus_logic()
    {
        m_power_unlocked_used = true;
        m_powers_active[(int)BonusTypes.TossPrize] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("FlickAPrize");
        StartCoroutine(wait_for_input_coroutine(toss_a_prize_coroutine, MessageManager.MessageTypes.FLICK));
    }

    private void toss_a_prize_bonus_init()
    {
        BonusItemWithGameObject bonus_with_prefab = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.TossPrize);
        if (bonus_with_prefab)
        {
            m_toss_a_prize_destination = bonus_with_prefab.get_first_game_object().transform;
        }
    }

    private void laser_sight_bonus_init()
    {
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.register_claw_event_handler(disable_laser_sight, PrizeClawManager.ClawEventEnum.CLAW_LOWERING);
        }
        BonusItemWithGameObject bonus_with_prefab = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.LaserSight, 1);
        if (bonus_with_prefab)
        {
            GameObject prefab = bonus_with_prefab.get_first_game_object();
            if (prefab)
            {
                m_laser = prefab.GetComponent<Laser>();
                if (m_laser)
                {
                    m_laser.init();
                    disable_laser_sight();
                }
            }
        }
    }

    private void laser_sight_bonus_logic()
    {
        m_power_unlocked_used = true;
        if (m_laser)
        {
            m_laser.set_laser_enabled(true);
        }
        m_powers_active[(int)BonusTypes.LaserSight] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("Laser");
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_LASER_POWER);
        }
    }

    private void disable_laser_sight()
    {
        if (m_powers_active[(int)BonusTypes.LaserSight])
        {
            if (m_laser)
            {
                m_laser.set_laser_enabled(false);
            }
            deactivate_power(BonusTypes.LaserSight);
        }
    }

    private void magnet_claw_bonus_init()
    {
        BonusItem bonus_with_prefab = get_bonus_by_bonus_type(BonusTypes.MagnetClaw, 1);
        m_magnet_claw_fx = bonus_with_prefab.GetComponentInChildren<ParticleEmitter>();
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.register_claw_event_handler(disable_magnet_claw_returned, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
            m_prize_claw_manager.register_claw_event_handler(disable_magnet_claw_dropped, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
            m_prize_claw_manager.register_claw_event_handler(magnet_claw_attach_tagged_items, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);

            if (m_magnet_claw_fx)
            {
                m_magnet_claw_fx.transform.parent = m_prize_claw_manager.get_claw_parent_transform();
                m_magnet_claw_fx.transform.localPosition = Vector3.zero;
            }
        }
        disable_magnet_claw_dropped();
    }

    private void magnet_claw_bonus_logic()
    {
        m_power_unlocked_used = true;
        MessageManager.display_message_static(MessageManager.MessageTypes.MAGNET_CLAW);
        m_powers_active[(int)BonusTypes.MagnetClaw] = true;
        Singleton<CentralMetricsHandler>.Instance.track_power_usage("MagnetClaw");
        BonusItemWithGameObject bonus_with_prefab = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.MagnetClaw, 1);
        if (bonus_with_prefab && bonus_with_prefab.get_first_game_object())
        {
            bonus_with_prefab.get_first_game_object().SetActive(true);
        }
        if (m_magnet_claw_fx)
        {
            m_magnet_claw_fx.emit = true;
        }
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MAGNET_POWER);
        }
    }

    private void disable_magnet_claw_returned()
    {
        disable_magnet_claw(1.5f, true);
    }

    private void disable_magnet_claw_dropped()
    {
        disable_magnet_claw(0.75f, false);
    }

    private void disable_magnet_claw(float time_before_resize, bool deactivate)
    {
        if (!m_powers_active[(int)BonusTypes.MagnetClaw])
        {
            return;
        }

        if (deactivate)
        {
            if (m_magnet_claw_fx)
            {
                m_magnet_claw_fx.emit = false;
            }

            deactivate_power(BonusTypes.MagnetClaw);
            BonusItemWithGameObject bonus_with_prefab = (BonusItemWithGameObject)get_bonus_by_bonus_type(BonusTypes.MagnetClaw, 1);
            if (bonus_with_prefab && bonus_with_prefab.get_first_game_object())
            {
                bonus_with_prefab.get_first_game_object().SetActive(false);
            }
        }

        for (int i = 0; i <= MAGNET_MAX_PICKUPS && i < m_magnet_claw_tagged_items.Count; i++)
        {
            turn_off_magnet_claw_on_object(m_magnet_claw_tagged_items[i].m_magnet_item, time_before_resize);
        }

        m_magnet_claw_tagged_items.Clear();
    }

    private void turn_off_magnet_claw_on_object(ItemBase item, float time_before_resize)
    {
        if (item)
        {
            item.transform.parent = Spawner.get_instance().transform;

            item.GetComponent<Rigidbody>().velocity = Vector3.zero;
            item.GetComponent<Rigidbody>().useGravity = true;
            item.GetComponent<Rigidbody>().angularDrag = 0f;
            item.GetComponent<Rigidbody>().drag = 0f;
            item.set_magnet_pull(false);
            item.cancel_resize();
            item.reset_collision(time_before_resize);
        }
    }

    public bool is_magnet_claw_enabled()
    {
        return m_powers_active[(int)BonusTypes.MagnetClaw];
    }

    private void anti_gravity_bonus_init()
    {
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.register_claw_event_handler(anti_gravity_bonus_change_weight, PrizeClawManager.ClawEventEnum.CLAW_GRABBED);
            m_prize_claw_manager.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
            m_prize_claw_manager.register_claw_event_handler(anti_gravity_bonus_reset_weight, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
        }
    }

    private void anti_gravity_bonus_logic()
    {
        m_powers_active[(int)BonusTypes.AntiGravity] = true;
    }

    private void anti_gravity_bonus_change_weight()
    {
        if (m_powers_active[(int)BonusTypes.AntiGravity])
        {
            PrizeClaw current_claw = m_prize_claw_manager.get_current_prize_claw();
            if (current_claw)
            {
                m_stored_item = current_claw.get_held_item();

                if (m_stored_item)
                {
                    m_stored_item_weight = m_stored_item.get_item_weight();
                    ItemBase.ItemWeight new_item_weight = (ItemBase.ItemWeight)(Mathf.Max((int)m_stored_item_weight - 1, 0));
                    m_stored_item.set_item_weight(new_item_weight);
                }
            }
        }
    }

    private void anti_gravity_bonus_reset_weight()
    {
        if (m_powers_active[(int)BonusTypes.AntiGravity])
        {
            deactivate_power(BonusTypes.AntiGravity);
            if (m_stored_item)
            {
                m_stored_item.set_item_weight(m_stored_item_weight);
                m_stored_item = null;
            }
        }
    }

    private void special_item_blue_logic()
    {
        //increase the mana gain * 25% by default if gem boost is true
        float extra_bonus = 1f;
        if (m_gem_boost_active)
        {
            extra_bonus = get_extra_bonus_energy_multiplier();
        }
        increment_energy((int)(m_special_item_num_extra_energy * extra_bonus));
   

        //toast
        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_COLLECTED);
        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_ENERGY);

        m_powers_active[(int)BonusTypes.SpecialItemBlue] = false;
    }

    private void special_item_green_logic()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_COLLECTED);
        MessageManager.display_message_static(MessageManager.MessageTypes.ITEM_SHOWER);

        m_powers_active[(int)BonusTypes.SpecialItemGreen] = false;

        StartCoroutine(special_item_green_coroutine());
    }

    IEnumerator special_item_green_coroutine()
    {
        Spawner spawner = Spawner.get_instance();
        CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();

        //add more items if gem boost is active
        int boost_amount = 0;
        if (m_gem_boost_active)
        {
            boost_amount = m_green_gem_bonus_amount_to_spawn;
        }

        //chances are defined by test values as follow: chance to spawn coins 50 and chance to spawn gem 25, remainder is any other object
        if (spawner)
        {
            for (int i = 0; i < m_special_item_num_coin_shower + boost_amount; i++)
            {
                int rand = UnityEngine.Random.Range(0, 100);

                if (rand < m_special_item_chance_to_spawn_coin)//chance to spawn coin
                {
                    spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_COIN);
                }
                else if (rand - m_special_item_chance_to_spawn_coin < m_special_item_chance_to_spawn_gem)
                {
                    spawner.spawn_random_item_of_type(ItemBase.ItemType.ITEM_SPECIAL_ITEM);
                }
                else if (collection_set_manager)
                {
                    collection_set_manager.create_random_prize(false, false);
                }

                yield return new WaitForSeconds(m_special_item_time_between_spawns);
            }//end of for
        }//end of spawner is not null
    }

    private void special_item_red_logic()
    {
        //increase the xp gain * 25% by default if gem boost is true
        float extra_bonus = 1f;
        if (m_gem_boost_active)
        {
            extra_bonus = get_extra_bonus_xp_multiplier();
        }
        Player player = Player.get_instance();
        if (player)
        {
            player.gain_xp(m_special_item_extra_xp * extra_bonus, false);
        }

        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_COLLECTED);
        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_XP);

        m_powers_active[(int)BonusTypes.SpecialItemRed] = false;
    }

    private void special_item_purple_logic()
    {
        int gem_boost_add = 0;
        //add +1 if gem boost is true
        if (m_gem_boost_active)
        {
            gem_boost_add = m_purple_gem_extra_bonus_grabs;
        }

        Player player = Player.get_instance();
        if (player)
        {
            player.increment_current_consumable(m_special_item_bonus_grabs + gem_boost_add, false, "Gem");
        }

        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_COLLECTED);
        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_GRABS);

        m_powers_active[(int)BonusTypes.SpecialItemPurple] = false;
    }

    private void special_item_white_logic()
    {
        //bonus time add on clock if gem boost is true
        float extra_time = 0f;
        if (m_gem_boost_active)
        {
            extra_time = m_white_gem_extra_bonus_time;
        }

        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_COLLECTED);
        MessageManager.display_message_static(MessageManager.MessageTypes.FAST_CLAW);

        m_special_item_fast_claw_timer += m_special_item_fast_claw_duration + extra_time;
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.set_fast_claw_factor(m_special_item_fast_claw_factor);
        }

        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager)
        {
            game_ui_manager.add_timer(get_fast_claw_timer, "Fast Claw");
        }
    }

    public float get_fast_claw_timer()
    {
        return m_special_item_fast_claw_timer;
    }

    //gem boost activation
    public void gem_boost_logic()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.GEM_BOOST);
        m_gem_boost_timer += m_gem_boost_duration;

        GameUIManager game_ui_manager = GameUIManager.get_instance();
        if (game_ui_manager)
        {
            game_ui_manager.add_timer(get_gem_boost_timer, "Gem Boost");
        }

        m_gem_boost_active = true;
    }

    public float get_gem_boost_timer()
    {
        return m_gem_boost_timer;
    }

    private float get_extra_bonus_energy_multiplier()
    {
        return (m_blue_gem_extra_energy_percentage / 100.0f) + 1;
    }

    private float get_extra_bonus_xp_multiplier()
    {
        return (m_red_gem_extra_xp_percentage / 100.0f) + 1;
    }

    private void x2_money_and_xp_logic()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_REWARDED_COINS_XP);

        m_x2_money_and_xp_timer += m_x2_money_and_xp_duration;

        if (!m_x2_money_and_xp_active)
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x2_money_and_xp_timer, "x2 Coin/EXP");
            }
            m_money_and_xp_multiplier += 2;
        }

        m_x2_money_and_xp_active = true;
    }

    private void x5_money_and_xp_logic()
    {
        MessageManager.display_message_static(MessageManager.MessageTypes.BONUS_REWARDED_COINS_XP);

        m_x5_money_and_xp_timer += m_x5_money_and_xp_duration;

        if (!m_x5_money_and_xp_active)
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x5_money_and_xp_timer, "x5 Coin/EXP");
            }
            m_money_and_xp_multiplier += 5;
        }

        m_x5_money_and_xp_active = true;
    }

    public int get_money_and_xp_multiplier()
    {
        return Mathf.Max(m_money_and_xp_multiplier, 1);
    }

    public float get_x2_money_and_xp_timer()
    {
        return m_x2_money_and_xp_timer;
    }

    public float get_x5_money_and_xp_timer()
    {
        return m_x5_money_and_xp_timer;
    }

    private void x2_energy_logic()
    {
        m_x2_energy_timer += m_x2_energy_duration;

        if (!m_x2_energy_active)
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager)
            {
                game_ui_manager.add_timer(get_x2_energy_timer, DOUBLE_ENERGY_REGEN_TIMER_TEXT);
            }
        }

        m_x2_energy_active = true;
    }

    public float get_x2_energy_timer()
    {
        return m_x2_energy_timer;
    }

    public float get_energy_regen_time()
    {
        return (m_x2_energy_active ? 0.5f : 1f) * m_joystick_energy_regen_time;
    }

    public int decrement_energy_to_spend(BonusTypes bonus_type)
    {
        int return_value = 0;
        BonusItem bomb_bonus = get_bonus_by_bonus_type(bonus_type);
        if (bomb_bonus)
        {
            return_value = bomb_bonus.get_bonus_cost();
            m_energy_to_spend -= return_value;
        }
        return return_value;
    }

    public void register_magnet_claw_hit(ItemBase item)
    {
        if (m_powers_active[(int)BonusTypes.MagnetClaw])
        {
            decrement_energy_to_spend(BonusTypes.MagnetClaw);

            MagnetSortableReference magnet_ref = new MagnetSortableReference(item);

            m_magnet_claw_tagged_items.Add(magnet_ref);
        }
    }

    private void magnet_claw_attach_tagged_items()
    {
        if (m_powers_active[(int)BonusTypes.MagnetClaw] && m_prize_claw_manager)
        {
            Vector3 grab_position = m_prize_claw_manager.get_grab_position();
            foreach (MagnetSortableReference magnet_ref in m_magnet_claw_tagged_items)
            {
                magnet_ref.calc_distance(grab_position);
            }

            //sort whats inside by the closest distance
            m_magnet_claw_tagged_items.Sort();

            PrizeClaw claw = m_prize_claw_manager.get_current_prize_claw();
            if (claw)
            {
                claw.get_held_item().set_collected_at_top(false);
                for (int i = 0; i <= MAGNET_MAX_PICKUPS && i < m_magnet_claw_tagged_items.Count; i++)
                {
                    //remember that we've already captured and added the main item in the list
                    if (claw.get_held_item() != m_magnet_claw_tagged_items[i].m_magnet_item)
                    {
                        m_prize_claw_manager.register_held_item(m_magnet_claw_tagged_items[i].m_magnet_item, false);
                        m_magnet_claw_tagged_items[i].m_magnet_item.GetComponent<Rigidbody>().useGravity = false;
                        m_magnet_claw_tagged_items[i].m_magnet_item.GetComponent<Rigidbody>().drag = 10f;
                        m_magnet_claw_tagged_items[i].m_magnet_item.GetComponent<Rigidbody>().angularDrag = 10f;
                        m_magnet_claw_tagged_items[i].m_magnet_item.halve_collision();
                        m_magnet_claw_tagged_items[i].m_magnet_item.magneto_to_this(claw.get_held_item().gameObject);
                    }
                }
            }
        }
    }

    delegate IEnumerator WaitForInputCoroutineDelegate(GameObject target);

    IEnumerator wait_for_input_coroutine(WaitForInputCoroutineDelegate wait_for_input_coroutine_delegate, MessageManager.MessageTypes message_type_to_display_constantly)
    {
        GameObject raycast_target = null;
        bool waiting_for_target = true;
        GameUIManager game_ui_manager = GameUIManager.get_instance();
        float time = WAIT_FOR_INPUT_DISPLAY_INTERVAL;
        m_can_activate_power = false;
        while (waiting_for_target && !m_turn_off_flick_prize)
        {
            if (time >= WAIT_FOR_INPUT_DISPLAY_INTERVAL)
            {
                MessageManager.display_message_static(message_type_to_display_constantly);
                time = 0f;
            }
            if (!game_ui_manager || (game_ui_manager && game_ui_manager.is_main_panel_active()))
            { 
                if (m_prize_claw_manager.can_activate_power() && InputHelper.get_touch_count() > 0 && InputHelper.get_touch_phase(0) == TouchPhase.Began)
                {
                    Ray ray = InputHelper.get_screen_point_to_ray();
                    RaycastHit raycast_hit;

                    if (Physics.Raycast(ray, out raycast_hit, float.PositiveInfinity, 1))
                    {
                        raycast_target = raycast_hit.collider.gameObject;
                        decrement_energy_to_spend(BonusTypes.TossPrize);
                        waiting_for_target = false;
                        break;
                    }
                }
            }
            yield return new WaitForFixedUpdate();
            time += Time.fixedDeltaTime;
        }
        if (m_turn_off_flick_prize)
        {
            m_can_activate_power = true;
            m_turn_off_flick_prize = false;
        }
        else if (wait_for_input_coroutine_delegate != null)
        {
            StartCoroutine(wait_for_input_coroutine_delegate(raycast_target));
        }
        yield break;
    }

    IEnumerator toss_a_prize_coroutine(GameObject prize_to_toss)
    {
        //disable up, down, and steering
        //move the in game prize in a parabola trajectory
        m_can_activate_power = true;
        //play a sound when the power is used
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr != null)
        {
            sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_FLING_POWER);
        }

        //move to the basket area
        if (prize_to_toss != null)
        {
            ItemBase item_base = prize_to_toss.GetComponent<ItemBase>();
            if (item_base != null)
            {
                Singleton<CentralMetricsHandler>.Instance.track_item_collection(item_base.name.Replace("(Clone)", string.Empty), item_base, "Flick", item_base.get_collection_name());
            }
            if (prize_to_toss.GetComponent<Rigidbody>() != null)
            {
                prize_to_toss.GetComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                deactivate_power(BonusTypes.TossPrize);
                yield break;
            }
            Vector3 start_position = prize_to_toss.transform.position;
            float height_diff = m_toss_a_prize_destination.position.y - start_position.y;
            for (float cur_time = 0f; cur_time <= TOSS_A_PRIZE_DURATION; cur_time += Time.deltaTime)
            {
                if (prize_to_toss == null)
                {
                    break;
                }
                float scaled_time = cur_time / TOSS_A_PRIZE_DURATION;
                float additional_height = calc_tragectory(scaled_time, 0f, TOSS_A_PRIZE_HEIGHT, height_diff);
                Vector3 temp = Vector3.Lerp(start_position, m_toss_a_prize_destination.position, scaled_time);
                prize_to_toss.transform.position = temp + (Vector3.up * additional_height);

                yield return new WaitForEndOfFrame();
            }
            if (prize_to_toss)
            {
                prize_to_toss.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
        deactivate_power(BonusTypes.TossPrize);
        yield break;
    }

    private float calc_tragectory(float time_over_duration, float start, float max, float end)
    {
        //figure out the first side a = (ut - start)/end but ut needs to be 0 <= ut <= 1 and we don't want end - start to equal 0
        //figure out the piecewise that determines which point is high and which is low
        //figure out for the current side
        //figure out x
        float a = 0f, b = 0f, h = 0f, low = 0f, high = 0f, x = 0f, y = 0f, z = 0f;

        float ut = time_over_duration * 2f;

        if (ut < 1f)
        {
            b = 0f;
            h = start;
            high = max;
            x = 0.75f * 1f;
            y = 0f;
        }
        else
        {
            b = 1f;
            h = max;
            high = end;
            x = 0f;
            y = -0.75f * 1f;
        }
        a = ut - b;
        z = (x - (high - h));
        x = (-y - (high - h));
        return ((1 - a) * h + a * high + a * (1 - a) * ((z * (1 - a)) + (x * (a))));
    }

    public void tractor_beam_bonus_claw_in_position()
    {
        m_tractor_beam_claw_in_position = true;
    }

    public IEnumerator tractor_beam_bonus_coroutine(GameObject target)
    {
        if (target)
        {
            m_tractor_beam_target = target.GetComponent<ItemBase>();

            decrement_energy_to_spend(BonusTypes.TractorBeam);

            m_tractor_beam_claw_in_position = false;
            BonusItemWithFloatModifier tractor_bonus_item = (BonusItemWithFloatModifier)get_bonus_by_bonus_type(BonusTypes.TractorBeam, 1);

            if (tractor_bonus_item && m_prize_claw_manager)
            {
                m_prize_claw_manager.go_to_position(target.transform.position, tractor_beam_bonus_claw_in_position);
                if (target.GetComponent<Rigidbody>() != null)
                {
                    target.GetComponent<Rigidbody>().isKinematic = false;
                }
                else
                {
                    m_prize_claw_manager.return_to_basket();
                    m_tractor_beam_target = null;
                    m_can_activate_power = true;
                    yield break;
                }

                while (!m_tractor_beam_claw_in_position)
                {
                    yield return new WaitForFixedUpdate();
                }

                yield return new WaitForSeconds(0.75f);

                target.GetComponent<Rigidbody>().isKinematic = true;

                float time_multiplier = 0.5f;
                Vector3 start_pos = target.transform.position;
                Vector3 end_pos = m_prize_claw_manager.get_grab_position();

                ParticleEmitter beam_fx = tractor_bonus_item.GetComponentInChildren<ParticleEmitter>();
                if (beam_fx)
                {
                    beam_fx.transform.position = end_pos;
                    beam_fx.emit = true;
                }

                for (float percent = 0f; percent < 1f; percent += Time.fixedDeltaTime * time_multiplier)
                {
                    target.transform.position = Vector3.Lerp(start_pos, end_pos, percent);
                    yield return new WaitForFixedUpdate();
                }

                target.GetComponent<Rigidbody>().isKinematic = false;

                if (beam_fx)
                {
                    beam_fx.emit = false;
                }
            }

            ItemBase item_base = target.GetComponent<ItemBase>();

            PrizeClaw current_claw = m_prize_claw_manager.get_current_prize_claw();
            m_prize_claw_manager.set_force_grab();
            if (item_base && current_claw)
            {
                current_claw.attach_object(item_base);
                current_claw.select_grab_item(false);
                item_base.start_grabbed_coroutines(current_claw.get_grab_position(), 0.4f);
            }

            m_prize_claw_manager.return_to_basket();

            m_tractor_beam_target = null;
        }
        m_can_activate_power = true;
        yield break;
    }

    public ItemBase get_tractor_beam_target()
    {
        return m_tractor_beam_target;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void debug_force_zero_energy()
    {
        try_spend_energy(CurrentEnergy);
    }

    public void debug_activate_x2_coins_xp_bonus()
    {
        x2_money_and_xp_logic();
    }

    public void debug_activate_x5_coins_xp_bonus()
    {
        x5_money_and_xp_logic();
    }

    public void debug_activate_x2_energy_bonus()
    {
        x2_energy_logic();
    }

    public void debug_activate_gem_boost_bonus()
    {
        gem_boost_logic();
    }

    public void debug_activate_fast_claw_bonus()
    {
        special_item_white_logic();
    }

    private static BonusManager s_instance = null;
}
