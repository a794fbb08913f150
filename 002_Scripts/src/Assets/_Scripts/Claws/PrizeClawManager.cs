/*
 * Runs one claw-machine crane: it moves the carriage in X/Z from joystick input inside two corner
 * transforms, lowers the claw on a grab request, raises it, and uses a weighted random test to
 * decide whether the held item falls and at what point. update() is a per-frame state machine over
 * MovementEnum, while coroutines, Invoke and registered event callbacks also rewrite m_moving
 * between frames, so a state change can come from outside the switch. Listeners subscribe per
 * ClawEventEnum slot; the manager subscribes its own handlers to the drop and return events to
 * clear the pickup flag and release whatever hangs in the object container. Claw swaps instantiate
 * unlockable prefabs under m_claw_parent and carry over the held item. The per-scene claw choice
 * and the grab counters persist through SaveSystem. init must run before update or event
 * registration, because it allocates the callback array and creates the container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrizeClawManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance only logs an error and leaves this reference
    /// unchanged.
    /// </summary>
    private static PrizeClawManager s_instance = null;

    // Editor Variables
    [SerializeField]
    PrizeClaw m_machine_default_claw;
    [SerializeField]
    PrizeClaw[] m_unlockable_prize_claws;
    [SerializeField]
    RopeDraw m_rope;

    /// <summary>
    /// The claw instance currently in use; it is either the default claw or a clone of an
    /// unlockable prefab.
    /// </summary>
    PrizeClaw m_current_claw = null;
    /// <summary>
    /// Index into m_unlockable_prize_claws of the active claw; -1 means the default machine claw.
    /// </summary>
    int m_current_claw_idx = -1;
    
    [SerializeField]
    float m_chance_to_grab_closest_prize = 0.70f;
    [SerializeField]
    ShopItem m_cheapest_grabs_item_in_shop;
    [SerializeField]
    Transform m_far_right;
    [SerializeField]
    Transform m_near_left;
    [SerializeField]
    Transform m_over_basket;
    [SerializeField]
    Transform m_check_minus_one_zone;
    [SerializeField]
    Transform m_claw_parent;
    [SerializeField]
    int m_max_grab_misses_in_a_row = 3;
    /// <summary>
    /// Incremented on each failed grab test and reset to 0 on any success, forced or rolled.
    /// </summary>
    int m_num_missed_grabs_cumulative = 0;

    [SerializeField]
    float[] m_first_grabs_modifiers;
    [SerializeField]
    float[] m_strength_rank_values;
    [SerializeField]
    float[] m_coin_increase_rank_values;

    // Types
    public delegate void ClawCallback();

    /// <summary>
    /// CLAW_SIZE is not an event; it is the count used to size m_claw_dropped_events, and
    /// registration rejects it.
    /// </summary>
    public enum ClawEventEnum
    {
        CLAW_LOWERING,
        CLAW_GRABBED,
        CLAW_DROPPED_ITEM,
        CLAW_ITEM_SHAKE,
        CLAW_RETURNED,
        CLAW_SWITCH_REQUEST,
        CLAW_SWITCH,
        CLAW_SIZE
    }

    /// <summary>
    /// States of the update() machine; MOVE_STOPPED, MOVE_WAITING and MOVE_CANNOT_GRAB have no case
    /// there, so the carriage holds still until a coroutine or callback changes the state.
    /// </summary>
    private enum MovementEnum
    {
        MOVE_NONE,
        MOVE_MOVING,
        MOVE_RAISE,
        MOVE_DOWN,
        MOVE_CANNOT_GRAB,
        MOVE_WAITING,
        MOVE_WAITING_FOR_GRAB,
        MOVE_WAITING_FOR_DROP,
        MOVE_MOVING_TO_BASKET,
        MOVE_MOVING_TO_SPOT,
        MOVE_STOPPED,
        MOVE_PAUSED,
        MOVE_CLAW_CHANGE_UP,
        MOVE_CLAW_CHANGE_DOWN
    }

    // local variables
    private MovementEnum m_moving = MovementEnum.MOVE_NONE;
    /// <summary>
    /// State saved by pause_movement and restored by unpause_movement; MOVE_NONE means nothing is
    /// saved. switch_claw also writes it during a claw change.
    /// </summary>
    private MovementEnum m_paused_movement = MovementEnum.MOVE_NONE;
    /// <summary>
    /// Sentinel meaning no claw has been requested yet; it is distinct from -1, which selects the
    /// default claw.
    /// </summary>
    private const int NO_CLAW_INDEX = int.MaxValue;
    int m_selected_claw = NO_CLAW_INDEX;
    /// <summary>
    /// Height the carriage rises above its current Y before the claw mesh is swapped, then it
    /// descends back to m_start_y_value.
    /// </summary>
    private const float CLAW_CHANGE_OFFSET = 1.0f;
    private const string IAP_PANEL_NAME = "ShopPanelIAP";
    /// <summary>
    /// Rest height captured in init; it is the raise target after a grab and the descent target
    /// after a claw change.
    /// </summary>
    private float m_start_y_value = 0.0f;
    /// <summary>
    /// Shared Y target for every vertical state: lowering, raising and both claw-change phases.
    /// </summary>
    private float m_target_y_value = 0.0f;
    /// <summary>
    /// Counters for achievements; the m_start_* values are snapshots taken in load_instance_data so
    /// the has_*_this_game checks can tell new activity apart from saved totals.
    /// </summary>
    private int m_times_moved_claw = 0;
    private int m_start_times_moved = 0;
    private int m_times_grabbed = 0;
    private int m_start_times_grabbed = 0;
    /// <summary>
    /// Index of the next entry in m_first_grabs_modifiers; it is persisted and defaults to the
    /// saved grab count.
    /// </summary>
    private int m_modified_grab_count = 0;
    /// <summary>
    /// Gate for register_held_item: set when grab is pressed or forced, and cleared by the
    /// CLAW_DROPPED_ITEM and CLAW_RETURNED handlers.
    /// </summary>
    private bool m_can_pickup = false;
    /// <summary>
    /// Ensures the too-close help tip appears only once; the flag is persisted.
    /// </summary>
    private bool m_displayed_grabbed_message = false;
    /// <summary>
    /// Grab presses made while over the basket since the last real grab; the third one shows the
    /// help tip.
    /// </summary>
    private int m_number_of_grabs_over_basket = 0;
    /// <summary>
    /// Multiplies every horizontal speed and divides the successful-grab lowering time.
    /// </summary>
    private float m_fast_claw_factor = 1.0f;

    private Player m_player = null;
    private bool m_can_grab = true;
    /// <summary>
    /// One multicast delegate per ClawEventEnum slot; it stays null until init, so registrations
    /// made before init are silently ignored.
    /// </summary>
    private ClawCallback[] m_claw_dropped_events = null;
    /// <summary>
    /// Created in init at the claw's grab point under m_claw_parent; grabbed items are parented
    /// here, and rotating it makes them swing.
    /// </summary>
    private GameObject m_object_container = null;
    /// <summary>
    /// Indexed by the ItemBase.ItemWeight value of the held item; an index past the end gives
    /// weight 0.
    /// </summary>
    private float[] m_item_weights = null;

    // Clamp Claw Position
    private Vector3 m_go_to_position = Vector3.zero;
    private ClawCallback m_go_to_position_callback;

    private bool m_is_using_ufo = false;
    /// <summary>
    /// Fixed world Y for the UFO mesh; update copies only the claw's X and Z onto it.
    /// </summary>
    private const float UFO_MESH_FILTER_POSITION_Y = 1.47318f;
    private MeshFilter m_ufo_mesh_filter = null;
    /// <summary>
    /// Turned on when a grab lowers the claw and off when the raise reaches the top.
    /// </summary>
    private ParticleEmitter m_ufo_tractor_beam_effect = null;

    // speed of claw
    private Vector3 m_claw_local_position_offset = Vector3.zero;

    private const float VERTICAL_SPEED = 1.0f;
    /// <summary>
    /// Used to turn a vertical distance into seconds (distance times inverse speed).
    /// </summary>
    private const float VERTICAL_SPEED_INVERSE = 1.0f;
    private const float MOVE_SPEED = 0.32f;
    private const float RETURN_SPEED = 0.5f;
    /// <summary>
    /// These start at the normal speeds and switch to the testing speeds while weak-grab testing is
    /// on.
    /// </summary>
    private float m_current_move_speed = MOVE_SPEED;
    private float m_current_return_speed = RETURN_SPEED;
    private const float SECONDS_PER_SHAKE = 0.25f;
    /// <summary>
    /// Reciprocal of SECONDS_PER_SHAKE; it scales the slerp step in dangle_object_coroutine.
    /// </summary>
    private const float SECONDS_PER_SHAKE_INVERSE = 4.0f;
    /// <summary>
    /// Maximum tilt of the object container, in degrees, on the X and Z axes.
    /// </summary>
    private const float MAX_ANGLE_OF_ROTATION = 30.0f;
    /// <summary>
    /// Compared against squared distances, so arrival happens within about 0.0316 units; it is also
    /// the lower clamp of time_mod in dangle_held_object.
    /// </summary>
    private const float DESTINATION_MOVE_TOLERANCE = 0.001f;
    private const float DROP_MIN_DISTANCE_FROM_END_POINTS = 0.1f;  // extra drops and such won't take the claw below these points

    private const float LERP_FACTOR_FROM_OVER_TO_NEAR = 0.90f;  // used to make sure the claw won't ever get hung up on the basket
        // the basket is semi square, but closer to a rectangle
        // only lerping to about the middle does create issues though (claw would always be a little too close)
        // lerping to 90% (close to a X/Z corner) fixes this problem

    // Grab testing variables (based on "Analysis of Grab Frequencies" document)
    private const float HOW_LONG_TO_WAIT_FOR_ATTACH = 0.25f; // used in tutorial.cs
    private JoystickManager m_joystick_manager;
    /// <summary>
    /// World Y at which a lift-phase failure drops the item.
    /// </summary>
    float m_lift_fail_drop_height = 0.0f;
    /// <summary>
    /// Squared horizontal distance from m_near_left at which a return-phase failure drops the item.
    /// </summary>
    float m_return_fail_drop_distance_sq = 0.0f;
    private const float BASKET_DISTANCE_DROP_MULTIPLIER = 0.67f;
    /// <summary>
    /// Squared so it can be compared with sqrMagnitude without a square root: 0.67 squared is
    /// 0.4489.
    /// </summary>
    private const float BASKET_DISTANCE_DROP_MULTIPLIER_SQ = BASKET_DISTANCE_DROP_MULTIPLIER * BASKET_DISTANCE_DROP_MULTIPLIER;
    private const float MIN_BASKET_DISTANCE_DROP = 0.45f;
    /// <summary>
    /// 0.45 squared is 0.2025; a failed light grab closer than this to m_near_left drops at the top
    /// instead of during the return.
    /// </summary>
    private const float MIN_BASKET_DISTANCE_DROP_SQ = MIN_BASKET_DISTANCE_DROP * MIN_BASKET_DISTANCE_DROP;
    /// <summary>
    /// Thresholds on the fall ratio (excess test weight divided by item weight), checked from
    /// largest to smallest: at least 0.5 drops right away, above 0.4 during the lift, above 0.2 at
    /// the top, and anything less during the return.
    /// </summary>
    private const float DROP_IMMEDIATELY_THRESHOLD = 0.5f;
    private const float DROP_DURING_LIFT_THRESHOLD = 0.4f;
    private const float DROP_AT_TOP_THRESHOLD = 0.2f;
    private bool m_drop_during_lift = false;
    private bool m_drop_at_top = false;
    private bool m_drop_during_return = false;
    /// <summary>
    /// Base time given to attach_and_lower_object after a successful grab, before it is divided by
    /// m_fast_claw_factor.
    /// </summary>
    private const float SUCCESSFUL_GRAB_ITEM_LOWERING_TIME = 2.0f;

    private const float MIN_INSTABILITY = 0.05f;
    private const float MAX_INSTABILITY = 0.75f;
        // max < 1 because don't want all of the grabs for a given object to look the same
    private const float INSTABILITY_FOR_BARELY_SUCCESSFUL_GRAB = 0.63750005f;
    /// <summary>
    /// Equals 1 / (MAX_INSTABILITY - MIN_INSTABILITY) = 1 / 0.7, mapping instability 0.05 to 0.75
    /// onto 0 to 1.
    /// </summary>
    private const float INSTABILITY_NORMALIZER = 1.4285715f;

    private const int GRAB_FAILED_EVENT_VALUE = 0;
    private const int GRAB_SUCCEEDED_EVENT_VALUE = 1;

    /// <summary>
    /// Forces the next grab to succeed; it is cleared in wait_to_drop_prize, which also disables
    /// the bonus.
    /// </summary>
    private bool m_strong_claw_active = false;
    /// <summary>
    /// While true, every grab test is skipped and treated as a success.
    /// </summary>
    private bool m_tractor_beam_active = false;

    // For strength testing
    private const float CHEAT_MOVE_SPEED = 0.4f;
    private const float CHEAT_RETURN_SPEED = 1.2f;
    /// <summary>
    /// Counts time spent paused at the top during weak-grab testing; after WEAK_GRAB_TEST_DURATION
    /// the claw returns.
    /// </summary>
    private float m_weak_grab_testing_stall_timer = 0.0f;
    private const float WEAK_GRAB_TEST_DURATION = 3.0f;
    /// <summary>
    /// When on, raising always ends paused at the top and every grab counts as a success.
    /// </summary>
    private bool m_use_weak_grab_points_only = false;

    /// <summary>
    /// Registered in init as false and then updated every frame from handle_movement, and on a grab
    /// press, through set_grab_enabled.
    /// </summary>
    NamedValueBool m_grabs_enabled;

    /// <summary>
    /// Raised by switch_claw with the requested index whenever the selection actually changes.
    /// </summary>
    public static event System.Action<int> on_claw_change_activated_event;

    [SerializeField]
    private GrabAlgorithmSimulation m_grab_algorithm_simulation = new GrabAlgorithmSimulation();

    [System.Serializable]
    private class GrabAlgorithmSimulation //For testing the grab algorithm (based on analysis document)
    {
        [SerializeField]
        private bool m_run_grab_simulation_tests = false;

        [SerializeField]
        private int m_number_of_simulations = 1000000;

        [SerializeField]
        private bool m_use_time_for_random_seed = true;
        [SerializeField]
        private int m_custom_seed = 777;
        [SerializeField]
        private ItemBase.ItemWeight m_item_weight_class = ItemBase.ItemWeight.LIGHT;
        [SerializeField]
        private bool m_use_custom_weight = false;    //ignores above enum if true (used for maxes/mins)
        [SerializeField]
        private float m_custom_item_weight = 1000.0f;

        [SerializeField]
        private float m_claw_strength = 1000.0f;
        [SerializeField]
        private float m_joystick_accuracy = 1.0f;
        [SerializeField]
        private float m_custom_grab_modifier = 1.0f;    //always 0 for standard, initial grab modifier values run forever (infinite grabs) if set to a value < 0

        [SerializeField]
        private bool m_use_standard_first_grab_session_modifier_array = false;
    }

    /// <summary>
    /// If a second manager exists, the first one keeps the singleton slot.
    /// </summary>
    public void Awake()
    {
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one PrizeClawManager in scene!");
        }
    }

    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static PrizeClawManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// On low-end devices the claw's rigidbody and collider are removed, and the claw and rope are
    /// reparented under this transform so they follow it rigidly; otherwise the claw and each rope
    /// segment are made non-kinematic so physics moves them.
    /// </summary>
    public void Start()
    {
        ScalabilityManager.DeviceCategories device_category = ScalabilityManager.get_current_device_category_static();
        if (device_category == ScalabilityManager.DeviceCategories.DEVICE_LOW)
        {
            Destroy(m_claw_parent.GetComponent<Rigidbody>());
            Destroy(m_claw_parent.GetComponent<Collider>());
            m_claw_parent.parent = transform;
            m_rope.transform.parent = transform;
        }
        else
        {
            m_claw_parent.GetComponent<Rigidbody>().isKinematic = false;
            foreach (Transform child in m_rope.transform)
            {
                child.GetComponent<Rigidbody>().isKinematic = false;
            }
        }
    }

    // functions
    public void init(Player player, GameUIManager game_ui_manager)
    {
        m_claw_dropped_events = new ClawCallback[(int)ClawEventEnum.CLAW_SIZE];

        m_current_claw = m_machine_default_claw;
        
        if (!m_current_claw)
        {
            Debug.LogError("No Claw hooked up to manager!");
            return;
        }
        else
        {
            if (!m_claw_parent)
            {
                m_claw_parent = transform;
            }
            // Captured from the default claw so that unlockable claws can be positioned relative
            // to the same local spot.
            m_claw_local_position_offset = m_current_claw.transform.localPosition;

            if (m_rope)
            {
                m_rope.init();
            }
        }

        // create container to hold debris
        m_object_container = new GameObject();
        m_object_container.name = "object_container";
        m_object_container.transform.parent = m_claw_parent;
        // Placed at the grab point so that rotating the container swings held items around the
        // point where the claw holds them.
        m_object_container.transform.position = m_current_claw.get_grab_position().position;
        m_object_container.transform.localRotation = Quaternion.identity;
        m_object_container.transform.localScale = Vector3.one;

        m_player = player;
        if (!m_player)
        {
            Debug.LogError("Player null in Prize Claw!");
        }

        if (!m_far_right)
        {
            Debug.LogError("Far Right Boundary corner in PrizeClaw not set up!");
        }
        if (!m_near_left)
        {
            Debug.LogError("Near Left Boundary corner in PrizeClaw not set up!");
        }
        if (!m_over_basket)
        {
            Debug.LogError("Over Basket location in PrizeClaw not set up!");
        }

        // The carriage's Y at init is taken as the rest height for every later raise and claw
        // change.
        m_start_y_value = transform.position.y;
        // register movement pausing for screen change/loading screens
        ResourceLoader.on_screen_loaded_event += on_screen_loaded_listener;
        ResourceLoader.on_screen_unloaded_event += on_screen_unloaded_listener;

        //if the claw is dropped or returned, we need to allow the player
        //to start picking up another item, so we do this when the events fire
        register_claw_event_handler(reset_can_pickup, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
        register_claw_event_handler(reset_can_pickup, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
        // This handler releases the container's children back to the world and schedules
        // allow_movement one second later.
        register_claw_event_handler(drop_possibly_held_items, PrizeClawManager.ClawEventEnum.CLAW_DROPPED_ITEM);
        register_claw_event_handler(drop_possibly_held_items, PrizeClawManager.ClawEventEnum.CLAW_RETURNED);
        m_joystick_manager = JoystickManager.get_instance();
        // The shared flag starts false; handle_movement updates it every frame.
        m_grabs_enabled = NamedValueRegistry.Root.set_bool("PrizeClawManager.grabs_enabled", false);
        // The external drop-claw callback goes straight to on_grab_pressed, which ignores both
        // arguments.
        CallbackRegistry.register_callback("PrizeClawManager.drop_claw", on_grab_pressed);

        return;
    }

    /// <summary>
    /// Removes the handlers from ResourceLoader's static events so they are no longer called on a
    /// destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        ResourceLoader.on_screen_loaded_event -= on_screen_loaded_listener;
        ResourceLoader.on_screen_unloaded_event -= on_screen_unloaded_listener;
    }

    /// <summary>
    /// Any screen load stores the current motion and freezes the crane.
    /// </summary>
    private void on_screen_loaded_listener()
    {
        pause_movement();
    }

    /// <summary>
    /// Motion resumes only when the main screen is showing; otherwise the crane stays paused.
    /// </summary>
    private void on_screen_unloaded_listener()
    {
        GameUIManager game_ui = GameUIManager.get_instance();
        if (game_ui.IsMainScreenActive)
        {
            unpause_movement();
        }
    }

    public void init_item_weights(float[] item_weights)
    {
        // Stores the caller's array reference, so later changes the caller makes to that array
        // affect the weight lookup in do_fall_check.
        m_item_weights = item_weights;
    }

    protected float[] get_item_weights()
    {
        return m_item_weights;
    }

    protected float[] get_first_session_grab_modifiers()
    {
        return m_first_grabs_modifiers;
    }

    /// <summary>
    /// Records a requested claw. A repeat of the current request is ignored. If the crane is paused
    /// in the middle of a claw change, the swap happens right away: the carriage is placed one
    /// offset above rest, and the saved state becomes CLAW_CHANGE_DOWN so it descends when
    /// unpaused. Otherwise the swap waits until check_for_claw_switch sees the request.
    /// </summary>
    public void switch_claw(int index)
    {
        if (m_selected_claw == index)
        {
            return;
        }

        m_selected_claw = index;
        activate_event(PrizeClawManager.ClawEventEnum.CLAW_SWITCH_REQUEST);

        if (m_paused_movement == MovementEnum.MOVE_CLAW_CHANGE_DOWN || m_paused_movement == MovementEnum.MOVE_CLAW_CHANGE_UP)
        {
            m_paused_movement = MovementEnum.MOVE_CLAW_CHANGE_DOWN;
            Vector3 new_pos = transform.position;
            new_pos.y = m_start_y_value + CLAW_CHANGE_OFFSET;
            transform.position = new_pos;
            m_target_y_value = m_start_y_value;
            change_to_new_claw();
        }

        if (on_claw_change_activated_event != null)
        {
            on_claw_change_activated_event(index);
        }

        return;
    }

    /// <summary>
    /// Called from update only while idle or moving and with the main panel active; it starts the
    /// rise that precedes a swap.
    /// </summary>
    void check_for_claw_switch()
    {
        if (!claw_change_is_valid())
        {
            return;
        }

        m_moving = MovementEnum.MOVE_CLAW_CHANGE_UP;
        m_target_y_value = transform.position.y + CLAW_CHANGE_OFFSET;
    }

    public int get_current_selected_claw()
    {
        return m_selected_claw;
    }

    private bool claw_change_is_valid()
    {
        // Valid only after a real request has been made and when it differs from the active claw;
        // -1 is valid while an unlockable claw is active.
        return m_selected_claw != NO_CLAW_INDEX && m_selected_claw != m_current_claw_idx;
    }

    private void change_to_new_claw()
    {
        toggle_claw(m_selected_claw);
    }

    /// <summary>
    /// Swaps the active claw. An in-range index with a prefab either reverts to the default claw,
    /// when it matches the active one, or instantiates that prefab. An index outside the range,
    /// such as -1, always reverts to the default claw. An in-range slot that is null leaves the
    /// claw as it is. The held item, container position and rope attachment follow the new claw,
    /// and per-scene instance data is saved from the old claw and loaded into the new one.
    /// </summary>
    public void toggle_claw(int index)
    {
        // An empty prefab array makes this a no-op; a null array passes this check.
        if(m_unlockable_prize_claws != null && m_unlockable_prize_claws.Length == 0)
            return;

        // Captured before any destroy so the new claw can take over the item.
        ItemBase old_held_item = m_current_claw.get_held_item();

        // The UFO claw's pieces are torn down first and the rope is turned back on, whatever the
        // new index is.
        if (m_is_using_ufo)
        {
            Destroy(m_current_claw.gameObject);
            Destroy(m_ufo_mesh_filter.gameObject);
            m_ufo_mesh_filter = null;
            m_ufo_tractor_beam_effect = null;
            m_rope.set_rope_enabled(true);
            m_is_using_ufo = false;
        }

        GameBase game = GameBase.get_instance();
        if (game && m_current_claw)
        {
            m_current_claw.save_instance_data(game.get_scene_number());
        }

        if (MathHelper.within(index, 0, m_unlockable_prize_claws.Length))
        {
            if (m_unlockable_prize_claws[index])
            {
                // Choosing the active unlockable claw again toggles back to the default claw and
                // sets both indexes to -1.
                if (m_current_claw_idx == index)
                {
                    Destroy(m_current_claw.gameObject);
                    m_current_claw = m_machine_default_claw;
                    m_current_claw.gameObject.SetActive(true);
                    m_current_claw_idx = -1;
                    m_selected_claw = -1;
                }
                else
                {
                    // The default claw is only hidden so it can be reused; unlockable instances
                    // are clones, so they are destroyed.
                    if (m_current_claw_idx == -1)
                    {
                        m_current_claw.gameObject.SetActive(false);
                    }
                    else
                    {
                        Destroy(m_current_claw.gameObject);
                    }

                    PrizeClaw new_claw = (PrizeClaw)Instantiate(m_unlockable_prize_claws[index]);

                    // ufo claw - trying direct hard-code
                    if (new_claw.get_rope_attachment_point() == null)
                    {
                        Vector3 local_pos = new_claw.transform.localPosition + m_claw_local_position_offset;
                        Vector3 local_scale = new_claw.transform.localScale;

                        // The UFO keeps the default claw's local height instead of adding the
                        // prefab's own Y.
                        local_pos.y = m_claw_local_position_offset.y;

                        new_claw.transform.parent = m_claw_parent;
                        new_claw.transform.localPosition = local_pos;
                        new_claw.transform.localScale = local_scale;

                        m_ufo_mesh_filter = new_claw.GetComponentInChildren<MeshFilter>();
                        if (m_ufo_mesh_filter)
                        {
                            m_ufo_tractor_beam_effect = m_ufo_mesh_filter.GetComponentInChildren<ParticleEmitter>();
                        }
                        else
                        {
                            Debug.LogWarning("Could not find UFO claw mesh filter!");
                        }

                        m_rope.set_rope_enabled(false);
                        m_is_using_ufo = true;
                    }
                    else
                    {
                        // Reparenting keeps the world transform, so the prefab's local values are
                        // read first and reapplied afterward, which makes them relative to
                        // m_claw_parent.
                        Quaternion local_rot = new_claw.transform.localRotation;
                        Vector3 local_pos = new_claw.transform.localPosition + m_claw_local_position_offset;
                        Vector3 local_scale = new_claw.transform.localScale;

                        new_claw.transform.parent = m_claw_parent;
                        new_claw.transform.localRotation = local_rot;
                        new_claw.transform.localPosition = local_pos;
                        new_claw.transform.localScale = local_scale;
                    }

                    m_current_claw = new_claw;
                    m_current_claw_idx = index;
                    m_selected_claw = index;
                }
            }
        }
        else
        {
            if (m_current_claw && m_current_claw != m_machine_default_claw)
            {
                Destroy(m_current_claw.gameObject);
            }
            m_current_claw = m_machine_default_claw;
            m_current_claw.gameObject.SetActive(true);
            m_current_claw_idx = -1;
            m_selected_claw = -1;
        }

        // Moves the dangle pivot to the new claw's grab point.
        m_object_container.transform.position = m_current_claw.get_grab_position().position;

        // Set held object on claw
        if (old_held_item)
        {
            m_current_claw.set_held_item(old_held_item);
            m_current_claw.play_animation("close");
        }

        // For a UFO claw the attachment point is null.
        m_rope.reset_attachment_point(m_current_claw.get_rope_attachment_point());
        // Load instance data
        if (game)
        {
            m_current_claw.load_instance_data(game.get_scene_number());
        }
           
        // A swap made while waiting for the release animation clears any saved state; if a
        // non-main panel is open, the crane pauses there with the claw open.
        if(m_moving == MovementEnum.MOVE_WAITING_FOR_DROP)
        {
            m_paused_movement = MovementEnum.MOVE_NONE;
        
            GameUIManager game_ui = GameUIManager.get_instance();
            if(game_ui && !game_ui.is_main_panel_active())
            {
                m_moving = MovementEnum.MOVE_PAUSED;
                m_current_claw.play_animation("open");    
            }    
        }
        else if(m_paused_movement == MovementEnum.MOVE_WAITING_FOR_GRAB) //should be some kind of hack fix
        {
            m_current_claw.play_animation("close");
        }
    }

    public int get_current_claw_idx()
    {
        return m_current_claw_idx;
    }

    // public and shared
    public void update(Vector2 move_direction, BonusManager bonus_manager )
    {
        switch (m_moving)
        {
            case (MovementEnum.MOVE_NONE):
            case (MovementEnum.MOVE_MOVING):
            {
                handle_movement(move_direction, bonus_manager);
                GameUIManager game_ui_manager = GameUIManager.get_instance();
                if (game_ui_manager && game_ui_manager.is_main_panel_active())
                {
                    // Claw swaps start only from idle or moving and only while the main panel is
                    // active, so a request made behind another panel waits.
                    check_for_claw_switch();
                }
                break;
            }
            case (MovementEnum.MOVE_MOVING_TO_BASKET):
            {
                handle_move_to_basket();
                break;
            }
            case (MovementEnum.MOVE_MOVING_TO_SPOT):
            {
                handle_move_to_spot();
                break;
            }
            case (MovementEnum.MOVE_DOWN):
            {
                // Descends at one unit per second until it reaches the target;
                // set_target_y_position and register_held_item can move that target upward while
                // the claw is on its way down.
                if (transform.position.y > m_target_y_value)
                {
                    transform.Translate(0.0f, -VERTICAL_SPEED * Time.deltaTime, 0.0f);
                }
                else
                {
                    // Item selection starts when the claw bottoms out, and the crane then waits
                    // for the close animation before rising.
                    StartCoroutine(m_current_claw.delayed_select_grab_item(true));
                    m_moving = MovementEnum.MOVE_WAITING_FOR_GRAB;
                    m_current_claw.play_animation("close");
                }
                break;
            }
            case (MovementEnum.MOVE_RAISE):
            {
                if (transform.position.y < m_target_y_value)
                {
                    transform.Translate(0.0f, VERTICAL_SPEED * Time.deltaTime, 0.0f);
                    // Set by do_fall_check for a failure; the item drops the first frame the
                    // carriage passes m_lift_fail_drop_height.
                    if (m_drop_during_lift)
                    {
                        if (transform.position.y >= m_lift_fail_drop_height)
                        {
                            drop_item_due_to_failure();
                            m_drop_during_lift = false;
                        }
                    }
                }
                else
                {
                    if (m_ufo_tractor_beam_effect)
                    {
                        m_ufo_tractor_beam_effect.emit = false;
                    }

                    ItemBase held_item = m_current_claw.get_held_item();

                    // The branches at the top are checked in order: testing pause, a pending drop
                    // at the top, an item still held that is not collected at the top (return to
                    // the basket after RETURN_SPEED seconds), and otherwise immediate collection
                    // at the top followed by the idle state.
                    if (m_use_weak_grab_points_only)
                    {
                        m_moving = MovementEnum.MOVE_PAUSED;
                    }
                    else if (m_drop_at_top == true)
                    {
                        drop_item_due_to_failure();
                        m_drop_at_top = false;
                    }
                    else if (held_item && !(held_item.is_collected_at_top()))
                    {
                        if (!m_current_claw.get_did_dropped_prize())
                        {
                            m_moving = MovementEnum.MOVE_STOPPED;
                            StartCoroutine(wait_for_return(RETURN_SPEED));
                        }
                    }
                    else
                    {
                        // Items collected at the top are resolved here without travelling to the
                        // basket, and CLAW_RETURNED fires so the pickup gate and container are
                        // reset.
                        if (held_item && !m_current_claw.get_did_dropped_prize())
                        {
                            m_current_claw.increase_grab_successes(held_item, true);
                            m_current_claw.reset_tagged_item_list();
                            held_item.set_can_be_redeemed(true);
                            held_item.resolve_object();

                            FXManager fx_mgr = FXManager.get_instance();
                            if (fx_mgr)
                            {
                                fx_mgr.activate_fx(FXManager.FXTypes.FX_COIN_COLLECTED, held_item.transform.position, 0.5f, 0.0f, 0.0f);
                            }

                            activate_event(ClawEventEnum.CLAW_RETURNED);
                            m_current_claw.play_animation("open");
                        }
                        m_moving = MovementEnum.MOVE_NONE;
                    }
                }
                break;
            }
            case (MovementEnum.MOVE_WAITING_FOR_GRAB):
            {
                if (m_current_claw.done_waiting_for_animation("close"))
                {
                    FXManager fx_mgr = FXManager.get_instance();
                    // A close that caught nothing still gets a coin attached, so every grab that
                    // completes its close goes through the fall check with a held item.
                    if (m_current_claw && !m_current_claw.is_holding_something())
                    {
                        spawn_coin_and_attach_to_claw();
                    }

                    if (fx_mgr != null && m_current_claw != null)
                    {
                        ItemBase held_item = m_current_claw.get_held_item();

                        if (held_item != null)
                        {
                            if (held_item.get_item_weight() == ItemBase.ItemWeight.HEAVY)
                            {
                                fx_mgr.activate_fx(FXManager.FXTypes.FX_HEAVY_PICKUP, m_current_claw.get_grab_position().position, 1.0f, 0.0f, 0.0f);
                            }
                            else if (held_item.get_item_weight() == ItemBase.ItemWeight.VERY_HEAVY)
                            {
                                fx_mgr.activate_fx(FXManager.FXTypes.FX_VERY_HEAVY_PICKUP, m_current_claw.get_grab_position().position, 1.0f, 0.0f, 0.0f);
                            }
                        }
                    }
                    // raise_claw runs the fall check, so CLAW_GRABBED listeners run after the
                    // outcome has been decided.
                    raise_claw();
                    activate_event(ClawEventEnum.CLAW_GRABBED);
                }
                break;
            }
            case (MovementEnum.MOVE_WAITING_FOR_DROP):
            {
                // Either open animation finishing ends the release and gives control back to the
                // player.
                if (m_current_claw.done_waiting_for_animation("open") || m_current_claw.done_waiting_for_animation("open_full"))
                {
                    m_moving = MovementEnum.MOVE_NONE;
                }
                break;
            }
            case (MovementEnum.MOVE_PAUSED):
            {
                // Outside weak-grab testing, a paused crane does nothing here; it waits for
                // unpause_movement or allow_movement.
                if (m_use_weak_grab_points_only)
                {
                    m_weak_grab_testing_stall_timer += Time.deltaTime;
                    if(m_weak_grab_testing_stall_timer >= WEAK_GRAB_TEST_DURATION)
                    {
                        m_weak_grab_testing_stall_timer = 0.0f;
                        m_moving = MovementEnum.MOVE_STOPPED;
                        StartCoroutine(wait_for_return(RETURN_SPEED));
                    }
                }
                break;
            }
            case (MovementEnum.MOVE_CLAW_CHANGE_UP):
            {
                // While the selection equals the active claw, the rise holds in place.
                if (m_selected_claw == m_current_claw_idx)
                {
                    break;
                }
                if (transform.position.y < m_target_y_value)
                {
                    transform.Translate(0.0f, VERTICAL_SPEED * Time.deltaTime, 0.0f);
                }
                else
                {
                    // The swap happens at the top of the rise, then the carriage descends back to
                    // rest and fires CLAW_SWITCH on arrival.
                    change_to_new_claw();
                    m_target_y_value = m_start_y_value;
                    m_moving = MovementEnum.MOVE_CLAW_CHANGE_DOWN;
                }
                break;
            }
            case (MovementEnum.MOVE_CLAW_CHANGE_DOWN):
            {
                if (transform.position.y > m_target_y_value)
                {
                    transform.Translate(0.0f, -VERTICAL_SPEED * Time.deltaTime, 0.0f);
                }
                else
                {
                    m_moving = MovementEnum.MOVE_NONE;
                    activate_event(PrizeClawManager.ClawEventEnum.CLAW_SWITCH);
                }
                break;
            }
        }
        // handle ufo claw movement (light beam pulley) - set mesh independent of claw
        if (m_ufo_mesh_filter)
        {
            m_ufo_mesh_filter.transform.position = new Vector3(m_current_claw.transform.position.x, UFO_MESH_FILTER_POSITION_Y, m_current_claw.transform.position.z);
        }
        // The rope is updated on every frame, whatever the state.
        if (m_rope)
        {
            m_rope.update();
        }
    }

    /// <summary>
    /// Creates a coin using the first coin-value index, parents it to the container at the grab
    /// point, attaches it to the claw, and records it as a failed grab for metrics. A spawned
    /// object without ItemBase is destroyed.
    /// </summary>
    private void spawn_coin_and_attach_to_claw()
    {
        Spawner spawner = Spawner.get_instance();
        GameClawz game = (GameClawz)GameBase.get_instance();
        if (spawner != null && game != null)
        {
            GameObject spawned_coin = spawner.spawn_coin(game.get_coin_value_from_index(0), false);
            ItemBase item = spawned_coin.GetComponent<ItemBase>();
            if (item != null)
            {
                item.transform.position = m_current_claw.get_grab_position().position;
                item.transform.parent = m_object_container.transform;
                m_current_claw.attach_chosen_object(item, true);
                track_grab_event(false, item);
            }
            else
            {
                Destroy(spawned_coin);
            }
        }
    }

    /// <summary>
    /// Moves toward the point 90% of the way from m_over_basket to m_near_left, clamped to the
    /// bounds. Each frame it first checks for a pending return-trip drop. When it arrives, it waits
    /// 0.4 seconds and then releases the prize.
    /// </summary>
    private void handle_move_to_basket()
    {
        if (m_drop_during_return)
        {
            Vector3 diff = m_near_left.position - transform.position;
            diff.y = 0.0f;
            if (diff.sqrMagnitude <= m_return_fail_drop_distance_sq)
            {
                drop_item_due_to_failure();
                // Processing continues after this drop, but the crane then sits in a state update
                // ignores, until allow_movement (scheduled one second later by the drop handler)
                // sets it back to idle where it stopped.
                m_moving = MovementEnum.MOVE_CANNOT_GRAB;
                m_drop_during_return = false;
            }
        }

        Vector3 target_relative_pos = get_return_target_vector();

        // Compared as a squared distance; see DESTINATION_MOVE_TOLERANCE.
        if (target_relative_pos.sqrMagnitude <= DESTINATION_MOVE_TOLERANCE)
        {
            m_moving = MovementEnum.MOVE_WAITING;
            StartCoroutine(wait_to_drop_prize(0.4f));
        }
        else
        {
            target_relative_pos.Normalize();
            float speed = m_current_return_speed * m_fast_claw_factor * Time.deltaTime;
            Vector3 temp = Vector3.zero;
            temp.y = transform.position.y;
            temp.x = Mathf.Clamp(transform.position.x + target_relative_pos.x * speed, m_near_left.position.x, m_far_right.position.x);
            temp.z = Mathf.Clamp(transform.position.z + target_relative_pos.z * speed, m_near_left.position.z, m_far_right.position.z);
            transform.position = temp;
        }
    }

    /// <summary>
    /// Releases the prize at the basket, fires CLAW_RETURNED (which resets the pickup gate and
    /// releases the container), stops the crane sound, and uses up a strong-claw bonus if one is
    /// active.
    /// </summary>
    private IEnumerator wait_to_drop_prize(float time)
    {
        yield return new WaitForSeconds(time);
        m_current_claw.play_drop_prize(true);
        activate_event(ClawEventEnum.CLAW_RETURNED);

        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
        }

        if (m_strong_claw_active == true)
        {
            m_strong_claw_active = false;
            BonusManager bm = BonusManager.get_instance();
            if (bm)
            {
                bm.disable_strong_claw_bonus();
            }
        }

        // Control returns to the player once the open animation finishes in update.
        m_moving = MovementEnum.MOVE_WAITING_FOR_DROP;
    }

    /// <summary>
    /// Moves toward m_go_to_position without clamping. On arrival the callback is responsible for
    /// changing m_moving; without one the crane goes idle. A callback that leaves the state
    /// unchanged is called again on the next frame.
    /// </summary>
    private void handle_move_to_spot()
    {
        Vector3 move_to_target = m_go_to_position - transform.position;
        move_to_target.y = 0.0f;
        if (move_to_target.sqrMagnitude <= DESTINATION_MOVE_TOLERANCE)
        {
            if (m_go_to_position_callback != null)
            {
                m_go_to_position_callback();
            }
            else
            {
                m_moving = MovementEnum.MOVE_NONE;
            }

            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
        else
        {
            move_to_target.Normalize();
            float speed = m_current_move_speed * m_fast_claw_factor * Time.deltaTime;
            Vector3 temp = Vector3.zero;
            temp.y = transform.position.y;
            temp.x = transform.position.x + move_to_target.x * speed;
            temp.z = transform.position.z + move_to_target.z * speed;
            transform.position = temp;
        }
    }

    /// <summary>
    /// Refreshes the grab-enabled flag every frame and moves the carriage from input, counting one
    /// move each time it goes from idle to moving.
    /// </summary>
    private void handle_movement(Vector2 move_direction, BonusManager bonus_manager)
    {
        bool can_grab = m_can_grab;
        if (bonus_manager)
        {
            if (!bonus_manager.can_spawn_or_grab_item())
            {
                can_grab = false;
            }
        }

        // Over the basket region (X and Z both at or below m_over_basket), grabbing is shown as
        // disabled no matter what can_grab says.
        set_grab_enabled(transform.position.x > m_over_basket.position.x || transform.position.z > m_over_basket.position.z
            ? can_grab
            : false);

        // This dead zone compares squared length, so input has to exceed a magnitude of about
        // 0.707; (0.5, 0.5) gives 0.5 and does not move the claw.
        if (move_direction.sqrMagnitude > 0.5f)
        {
            if (m_moving == MovementEnum.MOVE_NONE)
            {
                m_moving = MovementEnum.MOVE_MOVING;
                ++m_times_moved_claw;
                SoundManager sound_mgr = SoundManager.get_instance();
                if (sound_mgr)
                {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
                }
            }

            float speed = m_current_move_speed * m_fast_claw_factor * Time.deltaTime;
            Vector3 temp = Vector3.zero;
            temp.y = transform.position.y;
            temp.x = Mathf.Clamp(transform.position.x + move_direction.x * speed, m_near_left.position.x, m_far_right.position.x);
            // Joystick Y drives world Z.
            temp.z = Mathf.Clamp(transform.position.z + move_direction.y * speed, m_near_left.position.z, m_far_right.position.z);
            transform.position = temp;
        }
        else if (m_moving == MovementEnum.MOVE_MOVING)
        {
            m_moving = MovementEnum.MOVE_NONE;
            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
    }

    /// <summary>
    /// Delegates are combined, so registering the same handler twice makes it run twice per event.
    /// </summary>
    public void register_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event)
    {
        if (m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE)
        {
            m_claw_dropped_events[((int)claw_event)] += cb;
        }
    }

    public void unregister_claw_event_handler(ClawCallback cb, ClawEventEnum claw_event)
    {
        if (m_claw_dropped_events != null && claw_event != ClawEventEnum.CLAW_SIZE)
        {
            m_claw_dropped_events[((int)claw_event)] -= cb;
        }   
    }

    public void set_grab_allowed(bool can_grab)
    {
        m_can_grab = can_grab;
    }

    /// <summary>
    /// Accepted only while idle or moving. m_can_pickup is set even when the grab is refused. Each
    /// accepted grab costs one consumable, lowers the claw by the claw's drop distance, and resets
    /// the over-basket press count. Refused presses play the out-of-grabs sound, and after three
    /// presses over the basket the too-close tip is shown once.
    /// </summary>
    public void on_grab_pressed(int index, GameObject game_object)
    {
        if (m_moving != MovementEnum.MOVE_MOVING && m_moving != MovementEnum.MOVE_NONE)
        {
            return;
        }

        SoundManager sound_mgr = SoundManager.get_instance();

        m_can_pickup = true;

        if (m_can_grab && m_player)
        {
            if (m_player.has_consumables())
            {
                if (transform.position.x > m_over_basket.position.x || transform.position.z > m_over_basket.position.z)
                {
                    // for grab consumable indicator
                    m_player.decrement_current_consumable(1);

                    // The lowering target is measured down from the rest height, not from the
                    // current Y.
                    m_target_y_value = m_start_y_value - m_current_claw.get_drop_distance();
                    m_moving = MovementEnum.MOVE_DOWN;
                    set_grab_enabled(false);
                    activate_event(ClawEventEnum.CLAW_LOWERING);
                    m_number_of_grabs_over_basket = 0;
                    m_times_grabbed++;

                    if (m_ufo_tractor_beam_effect)
                    {
                        m_ufo_tractor_beam_effect.emit = true;
                    }

                    if (sound_mgr)
                    {
                        sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_CLAW_DROP, false);
                    }
                }
                else
                {
                    if (m_displayed_grabbed_message == false)
                    {
                        m_number_of_grabs_over_basket++;
                        if (m_number_of_grabs_over_basket >= 3)
                        {
                            GameUIManager game_ui_manager = GameUIManager.get_instance();
                            if (game_ui_manager)
                            {
                                game_ui_manager.display_help_message(HelpTipManager.HelpItemTypes.TOO_CLOSE);
                            }
                            m_displayed_grabbed_message = true;
                        }
                    }

                    if (sound_mgr)
                    {
                        sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
                    }
                }
            }
            else
            {
                if (sound_mgr)
                {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_OUT_OF_GRABS, false);
                }

                GameUIManager game_ui_manager = GameUIManager.get_instance();
                // The out-of-consumables screen is skipped while the player is waiting for a popup
                // or interstitial.
                if (game_ui_manager && !m_player.is_waiting_for_popup_or_interstitial())
                {
                    game_ui_manager.show_out_of_consumables_screen();
                }
            }
        }
    }

    void reset_can_pickup()
    {
        m_can_pickup = false;
    }

    /// <summary>
    /// Starts the rise to the rest height. The fall check runs at the moment the rise begins, so
    /// the drop point and dangle settings are fixed before the claw leaves the bottom.
    /// </summary>
    void raise_claw()
    {
        m_target_y_value = m_start_y_value;
        m_moving = MovementEnum.MOVE_RAISE;

        //if the claw has an object attached
        if (m_current_claw && m_current_claw.is_holding_something())
        {
            do_fall_check();
        }
    }

    /// <summary>
    /// Zero or negative time returns immediately. Otherwise it waits, then polls each physics step
    /// while the crane is paused, so a pause cannot be skipped by the return starting.
    /// </summary>
    IEnumerator wait_for_return(float time)
    {
        if (time > 0.0f)
        {
            yield return new WaitForSeconds(time);
            while (m_moving == MovementEnum.MOVE_PAUSED)
            {
                yield return new WaitForFixedUpdate();
            }
        }

        return_to_basket();
    }

    /// <summary>
    /// The crane sound plays only when something is held; an empty claw returns silently.
    /// </summary>
    public void return_to_basket()
    {
        m_moving = MovementEnum.MOVE_MOVING_TO_BASKET;
        if (m_current_claw && m_current_claw.is_holding_something())
        {
            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
            }
        }
    }

    /// <summary>
    /// Decides whether the held item stays on and, if not, where it falls. Items collected at the
    /// top, an active strong claw or tractor beam, reaching the miss limit, and weak-grab testing
    /// all skip the roll and succeed. Otherwise the weight, strength, joystick accuracy and
    /// modifier are rolled, and the ratio picks a failure phase and the lowering time. Example:
    /// weight 10, strength 4, accuracy 1, modifier 1, roll 7: 7 - 4 = 3, ratio 0.3, so the item
    /// drops at the top with instability min(0.6375 + 0.225, 0.75) = 0.75.
    /// </summary>
    void do_fall_check()
    {
        if (m_current_claw == null)
        {
            return;
        }

        ItemBase held_item = m_current_claw.get_held_item();
        if (held_item == null)
        {
            return;
        }

        float time_to_lower_item = SUCCESSFUL_GRAB_ITEM_LOWERING_TIME / m_fast_claw_factor;

        if (held_item.is_collected_at_top())
        {
            dangle_held_object(true, MIN_INSTABILITY, time_to_lower_item);
            track_grab_event(true, held_item);
            return;
        }

        if (m_strong_claw_active || m_tractor_beam_active ||
            m_num_missed_grabs_cumulative >= m_max_grab_misses_in_a_row ||
            m_use_weak_grab_points_only == true)
        {
            dangle_held_object(true, MIN_INSTABILITY, time_to_lower_item);
            m_num_missed_grabs_cumulative = 0;
            track_grab_event(true, held_item);
            return;
        }

        float grab_modifier = 1.0f;
        // Only rolled grabs use up a first-grab modifier; forced successes return above without
        // advancing the index.
        if (MathHelper.within(m_modified_grab_count, 0, m_first_grabs_modifiers.Length))
        {
            grab_modifier = m_first_grabs_modifiers[m_modified_grab_count];
            ++m_modified_grab_count;
        }

        uint item_weight = (uint)held_item.get_item_weight();
        float item_weight_value = 0.0f;
        if (item_weight < m_item_weights.Length)
        {
            item_weight_value = m_item_weights[item_weight];
        }

        float did_item_fall_value = perform_grab_test(item_weight_value, get_strength_rank_value(m_current_claw.get_strength_rank()), m_joystick_manager.get_current_joystick_accuracy(), grab_modifier);
        // The excess expressed as a fraction of the item's weight; with a random roll below the
        // weight and non-negative power it is below 1, and it is zero or less on success.
        float did_item_fall_ratio = did_item_fall_value / item_weight_value;

        // check instability (need this down here due to ratio
        float instability = INSTABILITY_FOR_BARELY_SUCCESSFUL_GRAB + (did_item_fall_ratio * MAX_INSTABILITY);

        bool item_successfully_grabbed = (did_item_fall_value <= 0.0f);
        if (!item_successfully_grabbed)
        {
            m_num_missed_grabs_cumulative++;

            if (did_item_fall_ratio >= DROP_IMMEDIATELY_THRESHOLD)
            {
                m_drop_during_lift = true;
                // For a ratio of 0.5 or more the item falls 0.1 above the pickup height, and the
                // lowering time is set to the same 0.1 seconds it takes to rise that far.
                m_lift_fail_drop_height = transform.position.y + DROP_MIN_DISTANCE_FROM_END_POINTS;
                time_to_lower_item = DROP_MIN_DISTANCE_FROM_END_POINTS;
            }
            else if (did_item_fall_ratio > DROP_DURING_LIFT_THRESHOLD)
            {
                m_drop_during_lift = true;
                // For a ratio between 0.4 and 0.5 the drop height is random, at least 0.1 from
                // both the bottom and the top of the lift, and the lowering time is the rise time
                // to that height.
                m_lift_fail_drop_height = UnityEngine.Random.Range(transform.position.y + DROP_MIN_DISTANCE_FROM_END_POINTS, m_start_y_value - DROP_MIN_DISTANCE_FROM_END_POINTS);
                time_to_lower_item = (m_lift_fail_drop_height - transform.position.y) * VERTICAL_SPEED_INVERSE;
            }
            else if (did_item_fall_ratio > DROP_AT_TOP_THRESHOLD)
            {
                m_drop_at_top = true;
                time_to_lower_item = (get_rise_distance()) * VERTICAL_SPEED_INVERSE;
            }
            else
            {
                // For a ratio of 0.2 or less: if the claw is more than 0.45 from m_near_left, the
                // item falls on the way back. Example: a distance of 1 gives trigger distance
                // squared 0.4489, so it triggers within 0.67 of m_near_left; drop_distance =
                // sqrt(1 - 0.4489) ≈ 0.742, which adds 0.742 / (0.32 × factor) seconds to the rise
                // time.
                Vector3 temp = m_near_left.position - transform.position;
                temp.y = 0.0f;
                float overall_sqr_distance = temp.sqrMagnitude;
                if (overall_sqr_distance > MIN_BASKET_DISTANCE_DROP_SQ)
                {
                    m_drop_during_return = true;
                    m_return_fail_drop_distance_sq = overall_sqr_distance * BASKET_DISTANCE_DROP_MULTIPLIER_SQ;
                    float drop_distance = Mathf.Sqrt(overall_sqr_distance - m_return_fail_drop_distance_sq);
                    time_to_lower_item = (get_rise_distance()) * VERTICAL_SPEED_INVERSE + drop_distance / (MOVE_SPEED * m_fast_claw_factor);
                }
                else
                {
                    m_drop_at_top = true;
                    time_to_lower_item = (get_rise_distance()) * VERTICAL_SPEED_INVERSE;
                }
            }
            instability = Mathf.Min(instability, MAX_INSTABILITY);  // if missed grab, but within tolerance, don't make this unstable
        }
        else
        {
            instability = Mathf.Max(instability, MIN_INSTABILITY);
            m_num_missed_grabs_cumulative = 0;
        }

        // Metrics are recorded before the dangle starts, for rolled grabs as well as forced ones.
        track_grab_event(item_successfully_grabbed, held_item);

        UnityEngine.Assertions.Assert.IsTrue(instability >= MIN_INSTABILITY);
        UnityEngine.Assertions.Assert.IsTrue(instability <= MAX_INSTABILITY);
        dangle_held_object(item_successfully_grabbed, instability, time_to_lower_item);
    }

    /// <summary>
    /// Strips "(Clone)" from the item, claw and joystick names. An item-collection entry is
    /// recorded only on success; the claw result is recorded every time.
    /// </summary>
    private void track_grab_event(bool grab_successful, ItemBase grabbed_item)
    {
        string item_name = grabbed_item.name.Replace("(Clone)", string.Empty);
        if (grab_successful == true)
        {
            CentralMetricsHandler.Instance.track_item_collection(item_name, grabbed_item, "Claw", grabbed_item.get_collection_name());
        }
        CentralMetricsHandler.Instance.track_claw_results(m_current_claw.name.Replace("(Clone)", string.Empty), m_joystick_manager.get_current_joystick().transform.parent.name.Replace("(Clone)", string.Empty),
                                                            item_name, grabbed_item, grab_successful);
    }

    /// <summary>
    /// Rolls a test weight uniformly between 0 and the item weight and subtracts the claw's power
    /// from it. Example: with a negative modifier, power = roll - 0.2 × weight, so the result is
    /// exactly 0.2 × weight and the ratio is 0.2, which is not above DROP_AT_TOP_THRESHOLD and
    /// therefore takes the return-trip branch. A modifier of 0 gives power 0, which fails for any
    /// roll above 0.
    /// </summary>
    private float perform_grab_test(float item_weight, float claw_strength, float joystick_accuracy, float grab_modifier)
    {
        //FROM ANALYSIS DOCUMENT IN UASSETS FOR REFERENCE
        float generated_test_weight = UnityEngine.Random.Range(0.0f, item_weight);
        float claw_power = claw_strength * joystick_accuracy;

        if (grab_modifier < 0.0f)   //flag for failure
        {
            claw_power = generated_test_weight - (item_weight * DROP_AT_TOP_THRESHOLD);
        }
        else
        {
            claw_power *= grab_modifier;
        }

        return generated_test_weight - claw_power;    //if 0 or less, item is dropped / not stable enough
    }

    /// <summary>
    /// Fires CLAW_DROPPED_ITEM, whose handlers clear the pickup gate, release the container's
    /// children and schedule allow_movement.
    /// </summary>
    private void drop_item_due_to_failure()
    {
        m_current_claw.play_drop_prize(false);
        activate_event(ClawEventEnum.CLAW_DROPPED_ITEM);

        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
        }
    }

    /// <summary>
    /// Starts the swing and passes a timing scale to the item. On success, instability is mapped
    /// onto 0 to 1, clamped and square-rooted: 0.5625 maps to about 0.732, giving about 0.856; 0.05
    /// is clamped to 0.001, giving about 0.032. A failure always uses 1.
    /// </summary>
    private void dangle_held_object(bool grab_succeeded, float instability, float time_to_lower_item)
    {
        ItemBase held_item = m_current_claw.get_held_item();
        if (held_item)
        {
            StartCoroutine(dangle_object_coroutine(instability));

            float time_mod = 1.0f;
            if (grab_succeeded == true)
            {
                time_mod = (instability - MIN_INSTABILITY) * INSTABILITY_NORMALIZER;
                time_mod = Mathf.Clamp(time_mod, DESTINATION_MOVE_TOLERANCE, 1.0f);  // if time mod is 0 that means insta-drop
                time_mod = Mathf.Sqrt(time_mod);
            }

            held_item.attach_and_lower_object(time_mod, time_to_lower_item); // the higher the instability the faster it should drop (regardless of weight class)
        }
    }

    /// <summary>
    /// Stays set until the next release at the basket in wait_to_drop_prize.
    /// </summary>
    public void activate_strong_claw()
    {
        m_strong_claw_active = true;
    }

    public void enable_tractor_beam(bool enabled)
    {
        m_tractor_beam_active = enabled;
    }

    /// <summary>
    /// Writes the shared registry flag that other code reads to decide whether grabbing is offered.
    /// </summary>
    void set_grab_enabled(bool enabled)
    {
        m_grabs_enabled.set_value(enabled);
    }

    // set true if the joystick was released and joystick manager forced a grab
    public void set_force_grab()
    {
        // Opens the pickup gate and closes the claw animation without changing m_moving, so the
        // lowering sequence does not start from here.
        m_can_pickup = true;
        m_current_claw.play_animation("close");
    }

    public Vector3 get_grab_position()
    {
        // Falls back to the manager's own position when there is no claw or the claw has no grab
        // transform.
        return (m_current_claw && m_current_claw.get_grab_position()) ? m_current_claw.get_grab_position().position : transform.position;
    }

    public Transform get_claw_parent_transform()
    {
        return m_claw_parent;
    }

    public Vector3 get_return_target_vector()
    {
        // Horizontal offset only, because Y is zeroed; the 0.9 lerp places the target near the
        // m_near_left corner.
        Vector3 target = Vector3.Lerp(m_over_basket.position, m_near_left.position, LERP_FACTOR_FROM_OVER_TO_NEAR) - transform.position;
        target.y = 0.0f;
        return target;
    }

    public float get_rise_distance()
    {
        // Positive while the claw is below its rest height; do_fall_check multiplies it by
        // VERTICAL_SPEED_INVERSE to get seconds of rise remaining.
        return (m_start_y_value - transform.position.y);
    }

    public PrizeClaw get_current_prize_claw()
    {
        return m_current_claw;
    }

    public bool can_activate_power()
    {
        // Powers can be used only while the crane is idle or moving and no strong claw is already
        // pending.
        return !m_strong_claw_active && (m_moving == MovementEnum.MOVE_MOVING || m_moving == MovementEnum.MOVE_NONE);
    }

    void activate_event(ClawEventEnum event_type)
    {
        // Does nothing before init or when a slot has no handlers; a multicast delegate runs its
        // handlers in the order they were registered.
        if (m_claw_dropped_events != null && m_claw_dropped_events[(int)event_type] != null)
        {
            m_claw_dropped_events[(int)event_type]();
        }
    }

    public void set_target_y_position(float extra_drop_amount)
    {
        // Can only raise the stop height: Max keeps the existing target unless the new one is
        // higher. Example: at Y 2 with target 0 and extra 0.5, the target becomes 1.5; at Y 0.3 it
        // stays 0.
        m_target_y_value = Mathf.Max(m_target_y_value, transform.position.y - extra_drop_amount);
    }

    /// <summary>
    /// Accepted only while the pickup gate is open. reset_target_y stops the descent 0.1 below the
    /// current height. Parenting to the container happens after a delay, and the return value tells
    /// the caller whether the item was taken.
    /// </summary>
    public bool register_held_item(ItemBase item, bool reset_target_y)
	{
		if (m_can_pickup == true)
		{
            if (reset_target_y == true)
            {
                m_target_y_value = transform.position.y - DROP_MIN_DISTANCE_FROM_END_POINTS;
            }
			
			StartCoroutine(wait_for_attach(item));
			return true;
		}
		return false;
	}

	/// <summary>
	/// The item can be destroyed during the delay; Unity's null check on item skips the reparent in
	/// that case.
	/// </summary>
	private IEnumerator wait_for_attach(ItemBase item)
	{
		yield return new WaitForSeconds(HOW_LONG_TO_WAIT_FOR_ATTACH);

        if (item)
        {
            item.transform.parent = m_object_container.transform;
        }
    }

    public float get_how_long_to_wait_for_attach()
    {
        return HOW_LONG_TO_WAIT_FOR_ATTACH;
    }

    /// <summary>
    /// Swings the container to a random tilt on each pass, flipping the direction whenever it
    /// points the same way as the previous one so consecutive swings alternate. The step size grows
    /// with instability: at 0.75 each swing takes about 1 / ((0.5625 + 0.25) × 4) ≈ 0.31 seconds,
    /// and at 0.05 about 0.87 seconds. The held item is checked only between swings, and the
    /// rotation resets once nothing is held.
    /// </summary>
    private IEnumerator dangle_object_coroutine(float instability)
    {
        Quaternion start_rotation = Quaternion.identity;
        Quaternion final_rotation = Quaternion.identity;

        Vector2 last_forward = Vector2.right;

        while (m_current_claw.get_held_item())
        {
            Vector2 rand = UnityEngine.Random.insideUnitCircle;
            if (Vector2.Dot(rand, last_forward) > 0.0f)
            {
                rand = -rand;
            }
            last_forward = rand;

            start_rotation = m_object_container.transform.localRotation;
            final_rotation = Quaternion.Euler(rand.y * MAX_ANGLE_OF_ROTATION, 0.0f, -rand.x * MAX_ANGLE_OF_ROTATION);

            for (float time = 0.0f; time <= 1.0f; time += Time.fixedDeltaTime * ((instability * MAX_INSTABILITY) + 0.25f) * SECONDS_PER_SHAKE_INVERSE)
            {
                m_object_container.transform.localRotation = Quaternion.Slerp(start_rotation, final_rotation, time);
                yield return new WaitForFixedUpdate();
            }
        }
        m_object_container.transform.localRotation = Quaternion.identity;
        yield break;
    }

    /// <summary>
    /// Ignored when already paused, so a second pause cannot overwrite the saved state, and also
    /// ignored when idle, so an idle crane is never marked as paused.
    /// </summary>
    public void pause_movement()
    {
        if (m_paused_movement == MovementEnum.MOVE_NONE && m_moving != MovementEnum.MOVE_NONE)
        {
            m_paused_movement = m_moving;
            m_moving = MovementEnum.MOVE_PAUSED;
            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
            }
        }
    }

    /// <summary>
    /// Schedules allow_movement one second later by method name, then hands every container child
    /// back to the spawner (when one exists) with physics enabled and its scale reset.
    /// </summary>
    private void drop_possibly_held_items()
    {
        Invoke("allow_movement", 1.0f);
        if (m_object_container && m_object_container.transform.childCount > 0)
        {
            // The loop goes backward because reparenting removes each child from the container and
            // shifts the indexes of the ones after it.
            for (int i = m_object_container.transform.childCount - 1; i >= 0; --i)
            {
                Transform child = m_object_container.transform.GetChild(i);
                Spawner spawner = Spawner.get_instance();
                if(spawner)
                {
                    child.gameObject.transform.parent = spawner.transform;
                }
                child.gameObject.GetComponent<Rigidbody>().isKinematic = false;
                ItemBase item = child.GetComponent<ItemBase>();
                if (item)
                {
                    item.reset_scale();
                }
            }
        }
    }

    /// <summary>
    /// Ends the frozen state left after a return-trip drop. A paused crane is resumed first, and if
    /// it resumes into MOVE_CANNOT_GRAB it becomes idle as well.
    /// </summary>
    private void allow_movement()
    {
        if (m_moving == MovementEnum.MOVE_CANNOT_GRAB)
        {
            m_moving = MovementEnum.MOVE_NONE;
        }
        else if (m_moving == MovementEnum.MOVE_PAUSED)
        {
            unpause_movement();
            if (m_moving == MovementEnum.MOVE_CANNOT_GRAB)
            {
                m_moving = MovementEnum.MOVE_NONE;
            }
        }
    }

    /// <summary>
    /// Restores the saved state, and restarts the looping crane sound if the crane resumes into an
    /// automatic trip.
    /// </summary>
    public void unpause_movement()
    {
        if (m_moving == MovementEnum.MOVE_PAUSED)
        {
            m_moving = m_paused_movement;
            m_paused_movement = MovementEnum.MOVE_NONE;
        }

        if (m_moving == MovementEnum.MOVE_MOVING_TO_BASKET || m_moving == MovementEnum.MOVE_MOVING_TO_SPOT)
        {
            SoundManager sound_mgr = SoundManager.get_instance();
            if (sound_mgr)
            {
                sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE, true);
            }
        }
    }

    public void set_fast_claw_factor(float factor)
    {
        // Example: 2 doubles the horizontal speeds and halves the successful-grab lowering time;
        // the vertical speed does not change.
        m_fast_claw_factor = factor;
    }

    // achievements
    public float get_chance_to_grab_closest_item()
    {
        return m_chance_to_grab_closest_prize;
    }

    public bool has_grabbed_this_game()
    {
        // Compares against the snapshot taken at load, so grabs restored from the save do not
        // count as this game.
        return m_times_grabbed != m_start_times_grabbed;
    }

    public bool has_grabbed_once()
    {
        return m_times_grabbed > 0;
    }

    public bool has_moved_this_game()
    {
        return m_times_moved_claw != m_start_times_moved;
    }

    public bool has_moved_once()
    {
        return m_times_moved_claw > 0;
    }

    public void set_grabbed_once()   //achievements set this when cheating
    {
        m_times_grabbed++;
    }

    /// <summary>
    /// The total includes grabs restored from the save.
    /// </summary>
    public int get_times_grabbed()
    {
        return m_times_grabbed;
    }

    public void set_moved_once()   //achievements set this when cheating
    {
        ++m_times_moved_claw;
    }

    /// <summary>
    /// Stops the crane sound and starts an unclamped trip that handle_move_to_spot drives; the
    /// callback replaces any earlier one.
    /// </summary>
    public void go_to_position(Vector3 position, ClawCallback callback)
    {
        SoundManager sound_mgr = SoundManager.get_instance();
        if (sound_mgr)
        {
            sound_mgr.stop_sound(SoundItem.SoundEnum.SOUND_MOVE_CRANE);
        }
        m_go_to_position_callback = callback;
        m_go_to_position = position;
        m_moving = MovementEnum.MOVE_MOVING_TO_SPOT;
    }

    /// <summary>
    /// The claw choice is stored per scene, while the counters and the tip flag are shared across
    /// scenes; the active claw also saves its own data.
    /// </summary>
    public void save_instance_data(int scene)
    {
        SaveSystem.set_int("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx);

        SaveSystem.set_int("PrizeClawManager::times_moved", m_times_moved_claw);
        SaveSystem.set_int("PrizeClawManager::times_grabbed", m_times_grabbed);
        SaveSystem.set_int("PrizeClawManager::modified_grab_count", m_modified_grab_count);
        SaveSystem.set_int("PrizeClawManager::displayed_grabbed_message", m_displayed_grabbed_message ? 1 : 0);

        m_current_claw.save_instance_data(scene);
    }

    public void load_instance_data(int scene)
    {
        // The current index is the default for the claw choice, so a scene with no saved entry
        // keeps whatever claw is active.
        int claw = SaveSystem.get_int("PrizeClawManager::scene_" + scene + "::current_claw", m_current_claw_idx); 
        m_times_moved_claw = SaveSystem.get_int("PrizeClawManager::times_moved", 0);
        m_times_grabbed = SaveSystem.get_int("PrizeClawManager::times_grabbed", 0);
        // With no saved value, the modifier index resumes at the saved grab count.
        m_modified_grab_count = SaveSystem.get_int("PrizeClawManager::modified_grab_count", m_times_grabbed);
        m_displayed_grabbed_message = SaveSystem.get_int("PrizeClawManager::displayed_grabbed_message", 0) != 0;
        m_start_times_moved = m_times_moved_claw;
        m_start_times_grabbed = m_times_grabbed;

        // toggle_claw both applies the choice and moves the held item, saving the old claw's data
        // before it loads the new claw's.
        toggle_claw(claw);
    }

    public PrizeClaw get_prize_claw(int index)
    {
        if(index >= m_unlockable_prize_claws.Length)
        {
            Debug.LogError("Claw index out of range!");
            return null;
        }
        // -1 returns the default claw.
        if(index == -1)
        {
            return m_machine_default_claw;
        }
        return m_unlockable_prize_claws[index];
    }

    public int get_unlockable_claw_count()
    {
        if(m_unlockable_prize_claws == null)
        {
            return 0;
        }
        return m_unlockable_prize_claws.Length;
    }

    public float get_strength_rank_value(int rank)
    {
        if (m_strength_rank_values.Length == 0)
        {
            Debug.LogError("Strength rank values not set up!");
            return 0.0f;
        }

        // Ranks are 1-based: rank 1 reads index 0. An unset table or an out-of-range rank returns
        // 0 strength, and perform_grab_test treats that as zero claw power.
        int rank_index = rank - 1;
        if (rank_index < 0 || rank_index >= m_strength_rank_values.Length)
        {
            Debug.LogError("Strength rank out of bounds at index: " + rank_index);
            return 0.0f;
        }

        return m_strength_rank_values[rank_index];
    }

    /// <summary>
    /// Returns the neutral multiplier 1.0 when no claw is active.
    /// </summary>
    public float get_current_coin_increase_rank_value()
    {
        if (m_current_claw != null)
        {
            return get_coin_increase_rank_value(m_current_claw.get_coin_increase_rank());
        }
        else
        {
            return 1.0f;
        }
    }

    /// <summary>
    /// Converts the percentage stored for a rank into a multiplier: a value of 25 gives 1.25. A
    /// missing table, a bad rank or a negative value logs an error and returns the neutral 1.0.
    /// </summary>
    public float get_coin_increase_rank_value(int rank)
    {
        if (m_coin_increase_rank_values.Length == 0)
        {
            Debug.LogError("Coin Increase rank values not set up!");
            return 1.0f;
        }

        int rank_index = rank - 1;
        if (rank_index < 0 || rank_index >= m_coin_increase_rank_values.Length)
        {
            Debug.LogError("Coin Increase rank out of bounds at index: " + rank_index);
            return 1.0f;
        }

        float value = m_coin_increase_rank_values[rank_index];

        if (value < 0.0f)
        {
            Debug.LogError("Coin increase value for rank " + rank + " is negative.");
            return 1.0f;
        }
        float ret = 1.0f + (value / 100.0f);

        return ret;
    }

    /// <summary>
    /// Flips testing mode and swaps in the matching move and return speeds.
    /// </summary>
    public void toggle_weak_grab_point_testing()
    {
        m_use_weak_grab_points_only = !m_use_weak_grab_points_only;
        if (m_use_weak_grab_points_only == true)
        {
            Debug.LogWarning("WEAK GRAB POINT TESTING ENABLED");
            m_current_move_speed = CHEAT_MOVE_SPEED;
            m_current_return_speed = CHEAT_RETURN_SPEED;
        }
        else
        {
            Debug.LogWarning("WEAK GRAB POINT TESTING DISABLED");
            m_current_move_speed = MOVE_SPEED;
            m_current_return_speed = RETURN_SPEED;
        }
    }

    public bool is_weak_grab_point_testing_enabled()
    {
        return m_use_weak_grab_points_only;
    }
}
