//----------------------------------------------
// Handles the fade in out messages that appear
//
//
//----------------------------------------------
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviourSingleton<MessageManager>
{
    /// <summary>
    /// COUNT has no entry in m_positions_to_transforms, so wait_to_display throws away a message
    /// set to that slot.
    /// </summary>
    public enum MessagePositions
    {
        TOP = 0,
        CENTER,
        BOTTOM_LEFT,
        COUNT
    }

    public enum MessageTypes
    {
        // NOTE: none is must be negative one to indicate that it wasn't found
        NONE = -1,
        BONUS_COINS,
        BONUS_ENERGY,
        BONUS_GRABS,
        BONUS_XP,
        COLLECTION_COMPLETE,
        BONUS_REWARDED_COINS_XP,
        FAST_CLAW,
        FLICK,
        GEM_BOOST,
        GEM_COLLECTED,
        ITEM_SHOWER,
        LASER,
        MAGNET_CLAW,
        MAX_ENERGY_UP,
        NEW_CLAW,
        NEW_JOYSTICK,
        NEW_MACHINE,
        NEW_MISSION,
        NEW_PUZZLE_FRAME,
        OUT_OF_GRABS,
        PHASE_OUT,
        PRIZE_COLLECTED,
        PUZZLE_COMPLETE,
        PUZZLE_PIECE_COLLECTED,
        SPACE_MACHINE_UNLOCKED,
        STRONG_CLAW,
        TRACTOR_BEAM,
        SIZE
    }

    [SerializeField] private Transform m_top_position;
    [SerializeField] private Transform m_center_position;
    [SerializeField] private Transform m_bottom_left_position;

    [SerializeField] private ResourceID m_message_bonus_coins;
    [SerializeField] private ResourceID m_message_bonus_energy;
    [SerializeField] private ResourceID m_message_bonus_grabs;
    [SerializeField] private ResourceID m_message_bonus_xp;
    [SerializeField] private ResourceID m_message_collection_complete;
    [SerializeField] private ResourceID m_message_bonus_rewarded_coins_xp;
    [SerializeField] private ResourceID m_message_fast_claw;
    [SerializeField] private ResourceID m_message_flick;
    [SerializeField] private ResourceID m_message_gem_boost;
    [SerializeField] private ResourceID m_message_gem_collected;
    [SerializeField] private ResourceID m_message_item_shower;
    [SerializeField] private ResourceID m_message_magnet_claw;
    [SerializeField] private ResourceID m_message_max_energy_up;
    [SerializeField] private ResourceID m_message_new_claw;
    [SerializeField] private ResourceID m_message_new_joystick;
    [SerializeField] private ResourceID m_message_new_machine;
    [SerializeField] private ResourceID m_message_new_mission;
    [SerializeField] private ResourceID m_message_new_puzzle_frame;
    [SerializeField] private ResourceID m_message_out_of_grabs;
    [SerializeField] private ResourceID m_message_prize_collected;
    [SerializeField] private ResourceID m_message_puzzle_complete;
    [SerializeField] private ResourceID m_message_puzzle_piece_collected;
    [SerializeField] private ResourceID m_message_space_machine_unlocked;
    [SerializeField] private ResourceID m_message_strong_claw;

    /// <summary>
    /// Counts messages that have been requested but not yet finished. display_message raises it;
    /// each failed setup in wait_to_display lowers it, and so does MessageItem when a message is
    /// destroyed.
    /// </summary>
    private int m_messages_showing = 0;
    private static MessageManager s_instance = null;
    /// <summary>
    /// A shared named value registered as "flyoffs.message_text". wait_to_display writes it only
    /// when text is given, so a call with null text leaves the previous text in place.
    /// </summary>
    private NamedValueString m_flyoff_message_text;

    private Dictionary<MessageTypes, ResourceID> m_types_to_resources;
    private Dictionary<MessagePositions, Transform> m_positions_to_transforms;

	private void Awake()
    {
        MonoBehaviourSingleton<MessageManager>.Instance = this;
    }

    public static MessageManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Must run before any message is displayed, because it registers the shared text value and
    /// builds both lookup maps. Before that the maps are null, every lookup in wait_to_display
    /// throws into its catch, and each message is dropped with its counter step undone.
    /// </summary>
    public void init()
    {
        m_flyoff_message_text = NamedValueRegistry.Root.set_string("flyoffs.message_text", string.Empty);

        // LASER, PHASE_OUT and TRACTOR_BEAM have no entry here, so requests for them end at the
        // catch in wait_to_display without showing anything.
        m_types_to_resources = new Dictionary<MessageTypes, ResourceID>()
        {
            { MessageTypes.BONUS_COINS, m_message_bonus_coins },
            { MessageTypes.BONUS_ENERGY, m_message_bonus_energy },
            { MessageTypes.BONUS_GRABS, m_message_bonus_grabs },
            { MessageTypes.BONUS_XP, m_message_bonus_xp },
            { MessageTypes.COLLECTION_COMPLETE, m_message_collection_complete },
            { MessageTypes.BONUS_REWARDED_COINS_XP, m_message_bonus_rewarded_coins_xp },
            { MessageTypes.FAST_CLAW, m_message_fast_claw },
            { MessageTypes.FLICK, m_message_flick },
            { MessageTypes.GEM_BOOST, m_message_gem_boost },
            { MessageTypes.GEM_COLLECTED, m_message_gem_collected },
            { MessageTypes.ITEM_SHOWER, m_message_item_shower },
            { MessageTypes.MAGNET_CLAW, m_message_magnet_claw },
            { MessageTypes.MAX_ENERGY_UP, m_message_max_energy_up },
            { MessageTypes.NEW_CLAW, m_message_new_claw },
            { MessageTypes.NEW_JOYSTICK, m_message_new_joystick },
            { MessageTypes.NEW_MACHINE, m_message_new_machine },
            { MessageTypes.NEW_MISSION, m_message_new_mission },
            { MessageTypes.NEW_PUZZLE_FRAME, m_message_new_puzzle_frame },
            { MessageTypes.OUT_OF_GRABS, m_message_out_of_grabs },
            { MessageTypes.PRIZE_COLLECTED, m_message_prize_collected },
            { MessageTypes.PUZZLE_COMPLETE, m_message_puzzle_complete },
            { MessageTypes.PUZZLE_PIECE_COLLECTED, m_message_puzzle_piece_collected },
            { MessageTypes.SPACE_MACHINE_UNLOCKED, m_message_space_machine_unlocked },
            { MessageTypes.STRONG_CLAW, m_message_strong_claw }
        };

        m_positions_to_transforms = new Dictionary<MessagePositions, Transform>()
        {
            { MessagePositions.TOP, m_top_position },
            { MessagePositions.CENTER, m_center_position },
            { MessagePositions.BOTTOM_LEFT, m_bottom_left_position }
        };
    }

    //----------------------------------
    // used as a static call to a specific resource message
    // see MessageManager::MessageTypes for the resource string definitions
    public static void display_message_static(MessageTypes message_type)
    {
        MonoBehaviourSingleton<MessageManager>.Instance.display_message(message_type, null);
    }

    public static void display_message_static( MessageTypes message_type, string message_text)
    {
        MonoBehaviourSingleton<MessageManager>.Instance.display_message(message_type, message_text);
    }

    /// <summary>
    /// Both static overloads come through here. The two sentinels are rejected before the counter
    /// is raised. Every other type raises the counter at once and hands off to a coroutine on this
    /// manager, which lowers it again if setup fails.
    /// </summary>
    public void display_message(MessageTypes message_type, string message_text)
    {
        if(message_type == MessageTypes.NONE || message_type == MessageTypes.SIZE)
        {
            return;
        }

        inc_message_counter();
        StartCoroutine(wait_to_display(message_type, message_text));
    }

    /// <summary>
    /// The steps run in a fixed order: look up the prefab, create it inactive under this manager,
    /// find its slot and wait until the slot is empty. Then parent and reset it, wait for the main
    /// panel if needed, and finally activate it, start its lifetime and enable its scale tween.
    /// </summary>
    private IEnumerator wait_to_display(MessageTypes message_type, string message_text)
    {
        // grab the associated resource
        ResourceID message_resource = null;
        try
        {
            // A missing key or an uninitialised map throws here, and the catch undoes the counter
            // raise from display_message.
            message_resource = m_types_to_resources[message_type];
        }
        catch(System.Exception)
        {
            dec_message_counter();
            yield break;
        }

        // grab and create the message
        GameObject message_holder = ResourceManager.create(message_resource, gameObject.transform, false);
        // If creation returns null, the result is the same as for a missing resource: the counter
        // is lowered and nothing shows.
        if(message_holder == null)
        {
            dec_message_counter();
            yield break;
        }

        MessageItem message_item = message_holder.GetComponent<MessageItem>();
        // Saves the world rotation the object had when created under this manager; it is reapplied
        // after reparenting.
        Quaternion copied_rotation = message_holder.transform.rotation;

        if(message_text != null)
        {
            m_flyoff_message_text.set_value(message_text);
        }

        // The message is kept inactive while it waits for its slot, so it neither renders nor
        // updates in the meantime.
        message_holder.SetActive(false);

        // now attach the message to its proper place
        Transform position_transform = null;
        try
        {
            // The slot comes from the prefab's MessageItem. A prefab without one, or an unmapped
            // position such as COUNT, throws into the catch, which also destroys the created
            // object.
            position_transform = m_positions_to_transforms[message_item.get_message_position()];
        }
        catch(System.Exception)
        {
            // record that this message was set up incorrectly
            dec_message_counter();

            // kill the loaded in prefab!
            Destroy(message_holder);

            yield break;
        }

        // Messages in the same slot show one at a time: a new one checks each frame until the
        // previous one has destroyed itself and left the slot empty.
        while(position_transform.childCount > 0)
        {
            // wait for all other messages to clean themselves up
            yield return new WaitForEndOfFrame();
        }

        // Unity objects compare equal to null once destroyed, so this catches a holder destroyed
        // during the wait.
        if(message_holder == null)
        {
            yield break;
        }

        // at last, actually attach to our transform
        message_holder.transform.parent = position_transform;
        GameHelper.reset_locals(message_holder.transform);

        // make sure rotation is same as originally set in prefab
        message_holder.transform.rotation = copied_rotation;

        // A message bound to the main panel waits when that panel is inactive: first a quarter
        // second, then GameUIManager's own wait coroutine. If there is no GameUIManager, it skips
        // the wait.
        if (!message_item.can_pop_up_outside_main())
        {
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            if (game_ui_manager != null && !game_ui_manager.is_main_panel_active())
            {
                yield return new WaitForSeconds(0.25f);
                yield return StartCoroutine(game_ui_manager.wait_until_main_panel_is_active());
            }
        }

        if (message_holder == null)
        {
            yield break;
        }

        // now activate
        message_holder.SetActive(true);
        // First the object is activated. Then init starts the lifetime timer and sets the render
        // queue, and then the first TweenScale in the prefab hierarchy is enabled.
        message_item.init();

        TweenScale tween_scale = message_holder.GetComponentInChildren<TweenScale>();
        tween_scale.enabled = true;
    }

    /// <summary>
    /// These methods are public so MessageItem can lower the count when a message is destroyed.
    /// get_message_counter reports how many messages are queued or showing.
    /// </summary>
    public void inc_message_counter() { m_messages_showing++; }
    public void dec_message_counter() { m_messages_showing--; }
    public int get_message_counter() { return m_messages_showing; }
}
