/*
 * Runs one claw-machine scene: each frame, update turns joystick input to match the camera angle
 * and passes it to the prize claw manager. It also moves the tutorial tips along, refills the
 * machine after enough pickups, rolls for puzzle pieces, advances a pausable in-game clock and
 * animates camera shake. init must run before update, since it builds the weight and camera
 * arrays, and post_init builds the coin tables that create_coin reads. Refills run as a coroutine
 * that spawns queued mission items, scripted prizes, special items or weighted coins until the
 * spawner is full. Camera rotation swings a pivot by 90 degrees under a lock, and the prize index
 * and puzzle timer are saved per scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameClawz : GameBase
{
    /// <summary>
    /// Inspector-editable weights for the four item classes; init copies them into the five-slot
    /// m_item_weights array.
    /// </summary>
    [System.Serializable]
    public class ItemWeightDefinitions
    {
        public float light_weight = 1150.0f;
        public float medium_weight = 1350.0f;
        public float heavy_weight = 1800.0f;
        public float very_heavy_weight = 2600.0f;
    }

    [SerializeField] private int m_total_grabs_for_first_session = 50;
    [SerializeField] protected ItemWeightDefinitions m_item_weight_definitions;
    [SerializeField] private int m_prize_grabs_between_fill_worlds = 5;
    [SerializeField] private float m_fill_time_delta = 0.25f;
    [SerializeField] private JoystickManager m_joystick_manager;
    [SerializeField] private Camera[] m_cameras;
    [SerializeField] private float m_shake_half_life = 1.0f;
    [SerializeField] private float m_shake_period = 0.1f;
    [SerializeField] private GameObject m_camera_rotation_point;
    [SerializeField] private ForceDeactivate m_camera_rotation_left_object;
    [SerializeField] private ForceDeactivate m_camera_rotation_right_object;
    [SerializeField] private ForceDeactivate m_camera_rotation_left_text_object;
    [SerializeField] private ForceDeactivate m_camera_rotation_right_text_object;
    [SerializeField] private Transform m_prize_box_transform;
    [SerializeField] private float m_time_between_puzzle_spawn_checks = 480.0f;
    [SerializeField] private int m_percent_chance_to_spawn_puzzle_piece = 20;
    [SerializeField] private float m_time_for_first_between_puzzle_spawn_checks = 300.0f;
    [SerializeField] private int m_percent_chance_for_first_to_spawn_puzzle_piece = 30;
    [SerializeField] private bool m_wait_for_puzzle_spawning = false;
    [SerializeField] private ItemBase[] m_list_of_prizes_to_spawn;

    /// <summary>
    /// Next entry of m_list_of_prizes_to_spawn to hand out; it only grows, and it is saved and
    /// loaded per scene.
    /// </summary>
    private int m_current_index_of_prize_to_spawn = 0;
    /// <summary>
    /// Seconds since the last puzzle-piece roll; it keeps running while menus are open and is saved
    /// per scene.
    /// </summary>
    private float m_puzzle_spawn_timer = 0.0f;
    /// <summary>
    /// Parallel arrays filled by post_init, one slot per coin from the spawner's coin array: value
    /// identifier, spawn weight and unlock level.
    /// </summary>
    private int[] m_coin_values;
    private int[] m_coin_spawn_weights;
    private int[] m_coin_level_unlocked;
    private float[] m_item_weights;
    private Spawner m_spawner;
    /// <summary>
    /// Per-second decay factor for shake magnitude; init replaces this default with
    /// 0.5^(1/m_shake_half_life).
    /// </summary>
    private float m_shake_exp_base = 0.5f;
    /// <summary>
    /// Rest positions taken in init; shake targets are offsets around them, and a finished shake
    /// snaps the camera back to them.
    /// </summary>
    private Vector3[] m_cached_camera_positions;
    private Vector3[] m_camera_shake_targets;
    private Vector3[] m_camera_shake_velocity;
    private bool[] m_camera_is_shaking;
    private float[] m_shake_magnitude;
    private float[] m_shake_start_time;
    private const float SHAKE_EPSILON = 0.001f;
    /// <summary>
    /// Items requested for missions; a fill spawns at most one of them, and an item leaves the
    /// queue only after it has spawned.
    /// </summary>
    private Queue<MissionSpecificItem> m_mission_specific_items_to_spawn = new Queue<MissionSpecificItem>();
    private PrizeClawManager m_prize_claw_manager;
    /// <summary>
    /// Counts items acquired through the static item event; update starts a refill once it reaches
    /// m_prize_grabs_between_fill_worlds.
    /// </summary>
    private int m_fill_world_prize_count = 0;
    private bool m_rotating_camera = false;
    /// <summary>
    /// Which way the machine view faces; LEFT and RIGHT also change how joystick axes map onto claw
    /// movement.
    /// </summary>
    public enum CameraState { RIGHT, NORMAL, LEFT }
    private CameraState m_camera_target_state = CameraState.NORMAL;
    /// <summary>
    /// Static so that other code can read the clock and rotation flag without an instance; every
    /// instance writes the same values.
    /// </summary>
    private static float s_in_game_time = 0;
    private static float s_in_game_delta_time = 0;
    private static bool s_is_cam_rotating = false;
    private bool m_spawning_paused = false;

    // NamedValue variables.
    private bool m_rotate_camera_lock = false;
    private bool m_fill_world_coroutine_running = false;
    private int m_number_of_fills = 0;
    private NamedValueBool m_camera_is_rotating;
    private NamedValueBool m_how_to_move_tip_active;
    private NamedValueBool m_how_to_grab_tip_active;

    /// <summary>
    /// A pending mission spawn: a collection id plus an item type, of which only prize and special
    /// item types can spawn.
    /// </summary>
    public class MissionSpecificItem
    {
        public ItemBase.ItemType item_type;
        public int collection_id = -1;

        public MissionSpecificItem(int id, ItemBase.ItemType type)
        {
            collection_id = id;
            item_type = type;
        }
    }

    public void init(
        int scene_number,
        Spawner spawner,
        Player player,
        PrizeClawManager prize_claw_manager,
        JoystickManager joystick_manager)
    {
        // Base setup runs first, because m_number_of_runs below is read right after it.
        base.init(scene_number);

        m_joystick_manager = joystick_manager;
        m_prize_claw_manager = prize_claw_manager;

        m_spawner = spawner;

        // Set up item weights.
        m_item_weights = new float[5];
        m_item_weights[0] = m_item_weight_definitions.light_weight;
        m_item_weights[1] = m_item_weight_definitions.light_weight;
        m_item_weights[2] = m_item_weight_definitions.medium_weight;
        m_item_weights[3] = m_item_weight_definitions.heavy_weight;
        m_item_weights[4] = m_item_weight_definitions.very_heavy_weight;

        if (m_number_of_runs == 0)
        {
            MainMenu.process_first_log_on();
        }
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.init_item_weights(m_item_weights);
        }

        // The event handler only increments m_fill_world_prize_count, which drives the refill
        // check in update.
        ItemBase.on_item_acquired_event += on_item_acquired_listener;

        if (m_cameras != null)
        {
            // All shake arrays share the camera count, so one index selects one camera across
            // every array.
            m_cached_camera_positions = new Vector3[m_cameras.Length];
            m_camera_shake_targets = new Vector3[m_cameras.Length];
            m_camera_shake_velocity = new Vector3[m_cameras.Length];
            m_camera_is_shaking = new bool[m_cameras.Length];
            m_shake_magnitude = new float[m_cameras.Length];
            m_shake_start_time = new float[m_cameras.Length];
            // Example: with a half-life of 1 s the base is 0.5, so after 2 s a shake keeps 0.25 of
            // its magnitude; with a half-life of 2 s the base is about 0.707.
            m_shake_exp_base = Mathf.Pow(0.5f, 1.0f / m_shake_half_life);

            for (int i = 0; i < m_cameras.Length; ++i)
            {
                if (m_cameras[i])
                {
                    m_cached_camera_positions[i] = m_cameras[i].transform.position;
                    m_camera_shake_targets[i] = m_cameras[i].transform.position;
                    m_camera_shake_velocity[i] = Vector3.zero;
                    m_camera_is_shaking[i] = false;
                    m_shake_magnitude[i] = 0.0f;
                    m_shake_start_time[i] = 0.0f;
                }
                else
                {
                    Debug.LogError("Camera " + i + " not set up correctly in GameClawz!");
                }
            }
        }
        else
        {
            Debug.LogError("Cameras not set up correctly in GameClawz!");
        }

        if (m_camera_rotation_point)
        {
            // Parenting this object under the pivot makes it turn along with the camera when
            // rotate_camera spins the pivot.
            this.transform.parent = m_camera_rotation_point.transform;
        }

        // These registry bools let other code watch rotation and tutorial-tip state by name.
        m_camera_is_rotating = NamedValueRegistry.Root.set_bool("GameClawz.machine_camera_rotating", false);
        m_how_to_move_tip_active = NamedValueRegistry.Root.set_bool("GameClawz.how_to_move_tip_active", false);
        m_how_to_grab_tip_active = NamedValueRegistry.Root.set_bool("GameClawz.how_to_grab_tip_active", false);

        // This reads the prize claw manager, so init expects one to have been passed in.
        activate_how_to_move_tip();
    }

    /// <summary>
    /// Builds the coin tables that create_coin and get_coin_value_from_index read; if the spawner
    /// is null the tables stay unset and create_coin returns null.
    /// </summary>
    public void post_init(Spawner spawner)
    {
        // Set up coin weight distribution.
        if (spawner)
        {
            ItemBase[] coin_array = spawner.get_coin_array();

            m_coin_values = new int[coin_array.Length];
            m_coin_spawn_weights = new int[coin_array.Length];
            m_coin_level_unlocked = new int[coin_array.Length];

            for (int coin_index = 0; coin_index < coin_array.Length; ++coin_index)
            {
                m_coin_values[coin_index] = coin_array[coin_index].get_item_identifier();
                m_coin_spawn_weights[coin_index] = coin_array[coin_index].get_percent_chance();
                m_coin_level_unlocked[coin_index] = coin_array[coin_index].get_level_unlocked();
            }
        }
    }

    /// <summary>
    /// The move tip only appears on a game where the claw has neither moved nor grabbed yet.
    /// </summary>
    private void activate_how_to_move_tip()
    {
        if (!m_prize_claw_manager.has_grabbed_this_game() && !m_prize_claw_manager.has_moved_this_game())
        {
            m_how_to_move_tip_active.set_value(true);
        }
    }

    private void deactivate_how_to_move_and_grab_animation()
    {
        m_how_to_move_tip_active.set_value(false);
        m_how_to_grab_tip_active.set_value(false);
    }

    public void update(
        Player player,
        PuzzleManager puzzle_manager,
        CollectionSetManager collection_set_manager,
        BonusManager bonus_manager,
        GameUIManager game_ui_mgr)
    {
        // Stays true when there is no UI manager, so the joystick is then always active.
        bool active_flag = true;

        base.update(player);

        // Update joystick.
        if (m_joystick_manager)
        {
            if (game_ui_mgr)
            {
                // The joystick is disabled while another panel is showing, while the camera
                // rotates or while a bonus turns it off.
                active_flag = game_ui_mgr.is_main_panel_active() && !m_rotating_camera && !bonus_manager.is_joystick_disabled();
            }

            m_joystick_manager.update(active_flag);
            if (m_prize_claw_manager)
            {
                var joystick_direction = m_joystick_manager.get_move_direction();
                // The view has turned 90 degrees, so the stick is rotated to keep moves relative
                // to the screen; in LEFT, pushing right (1,0) becomes (0,-1).
                if (m_camera_target_state == CameraState.LEFT)
                {
                    float temp = joystick_direction.x;
                    joystick_direction.x = joystick_direction.y;
                    joystick_direction.y = -temp;
                }
                else if (m_camera_target_state == CameraState.RIGHT)
                {
                    // In RIGHT the rotation goes the other way: pushing right (1,0) becomes (0,1).
                    float temp = joystick_direction.x;
                    joystick_direction.x = -joystick_direction.y;
                    joystick_direction.y = temp;
                }

                m_prize_claw_manager.update(joystick_direction, bonus_manager);
            }

            // The tips advance in order: once the claw moves, the move tip gives way to the grab
            // tip, and the first grab clears both.
            if (m_how_to_move_tip_active.get_value() && m_prize_claw_manager.has_moved_this_game())
            {
                m_how_to_move_tip_active.set_value(false);
                m_how_to_grab_tip_active.set_value(true);
            }
            else if (m_how_to_grab_tip_active.get_value() && m_prize_claw_manager.has_grabbed_this_game())
            {
                deactivate_how_to_move_and_grab_animation();
            }
        }

        // Fill up space if player is fast enough.
        if (m_fill_world_prize_count >= m_prize_grabs_between_fill_worlds)
        {
            // The counter resets even when a refill is already running and fill_world ignores this
            // call, so those pickups go uncounted.
            fill_world(Player.get_instance(), collection_set_manager);
            m_fill_world_prize_count = 0;
        }

        // Spawn puzzle pieces.
        m_puzzle_spawn_timer += Time.deltaTime;

        float time_between_spawn_checks = m_time_between_puzzle_spawn_checks;
        int percent_chance_to_spawn = m_percent_chance_to_spawn_puzzle_piece;

        // First puzzle piece spawns faster!
        if (puzzle_manager.get_times_puzzle_completed_by_position_in_array(0) == 0)
        {
            time_between_spawn_checks = m_time_for_first_between_puzzle_spawn_checks;
            percent_chance_to_spawn = m_percent_chance_for_first_to_spawn_puzzle_piece;
        }

        if (m_puzzle_spawn_timer > time_between_spawn_checks)
        {
            // The timer resets at every check, so a failed roll means waiting a full interval for
            // the next one.
            m_puzzle_spawn_timer = 0.0f;

            // With m_wait_for_puzzle_spawning set, rolls only happen once a piece of puzzle 0 has
            // been collected.
            if (!m_wait_for_puzzle_spawning || puzzle_manager.get_num_pieces_collected(0) > 0)
            {
                // The integer Random.Range gives 0 to 99, so a chance of 20 succeeds on 20 of 100
                // values.
                if (Random.Range(0, 100) < percent_chance_to_spawn)
                {
                    create_puzzle_piece(puzzle_manager);
                }
            }
        }

        // Update in-game time.
        if (game_ui_mgr && game_ui_mgr.is_main_panel_active())
        {
            s_in_game_delta_time = Time.deltaTime;
            s_in_game_time += s_in_game_delta_time;
        }
        else
        {
            s_in_game_delta_time = 0;
        }

        // Update camera shake.
        for (int i = 0; i < m_cameras.Length; ++i)
        {
            if (m_camera_is_shaking[i])
            {
                if (m_shake_magnitude[i] > SHAKE_EPSILON)
                {
                    // When we reach the target, get a new target.
                    if (m_camera_shake_targets[i] == m_cameras[i].transform.position)
                    {
                        // Decay is applied for the time since the last retarget; with a base of
                        // 0.5 and 0.2 s elapsed, a magnitude of 1.0 becomes about 0.87.
                        m_shake_magnitude[i] *= Mathf.Pow(m_shake_exp_base, Time.time - m_shake_start_time[i]);
                        m_shake_start_time[i] = Time.time;

                        // Get new target.
                        m_camera_shake_targets[i] = m_cached_camera_positions[i] + Random.insideUnitSphere * m_shake_magnitude[i];
                    }

                    // Move towards target.
                    m_cameras[i].transform.position = Vector3.SmoothDamp(
                        m_cameras[i].transform.position, m_camera_shake_targets[i],
                        ref m_camera_shake_velocity[i], m_shake_period);
                }
                else
                {
                    // Reset to no shake.
                    m_cameras[i].transform.position = m_cached_camera_positions[i];
                    m_camera_shake_targets[i] = m_cached_camera_positions[i];
                    m_camera_shake_velocity[i] = Vector3.zero;
                    m_camera_is_shaking[i] = false;
                    m_shake_magnitude[i] = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// Returns true once a rotation coroutine starts, and false when there is no pivot or a
    /// rotation or disable_rotate_camera holds the lock.
    /// </summary>
    public bool rotate_camera(CameraState camera_target_state)
    {
        if (m_camera_rotation_point)
        {
            Quaternion final_destination = Quaternion.identity;
            if (!m_rotate_camera_lock)
            {
                switch (camera_target_state)
                {
                    // NORMAL leaves m_camera_target_state alone until the coroutine ends, so the
                    // turned joystick mapping lasts through the swing back.
                    case CameraState.NORMAL:
                        set_active_camera_rotation_objects(false);
                        final_destination = Quaternion.Euler(Vector3.zero);
                        break;
                    case CameraState.LEFT:
                        // LEFT and RIGHT set the state at once, so the joystick mapping changes
                        // when the swing starts; the pivot turns 90 degrees either way around Y.
                        final_destination = Quaternion.Euler(new Vector3(0, 90f, 0));
                        set_active_camera_rotation_objects(false);
                        m_camera_target_state = camera_target_state;
                        break;
                    case CameraState.RIGHT:
                        final_destination = Quaternion.Euler(new Vector3(0, -90f, 0));
                        set_active_camera_rotation_objects(false);
                        m_camera_target_state = camera_target_state;
                        break;
                    default:
                        final_destination = Quaternion.Euler(Vector3.zero);
                        break;
                }
                // StartCoroutine runs the coroutine up to its first yield before returning, so the
                // lock is already set and a second call in the same frame fails.
                StartCoroutine(rotate_camera_coroutine(final_destination, camera_target_state, 1));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Slerps the pivot from its current local rotation to the target over about slerp_time seconds
    /// of fixed steps, then snaps it exactly, restores the controls and clears the lock.
    /// </summary>
    private IEnumerator rotate_camera_coroutine(Quaternion final_destination, CameraState camera_target_state, float slerp_time)
    {
        if (!m_rotate_camera_lock)
        {
            s_is_cam_rotating = true;
            m_camera_is_rotating.set_value(true);
            m_rotate_camera_lock = true;
            Quaternion start_location = m_camera_rotation_point.transform.localRotation;
            float t = 0;
            while (t < 1)
            {
                yield return new WaitForFixedUpdate();
                m_camera_rotation_point.transform.localRotation = Quaternion.Slerp(start_location, final_destination, t);
                // With slerp_time 1 and a 0.02 s fixed step this takes about 50 steps; the last
                // step may land short of t = 1, which the snap below covers.
                t += Time.fixedDeltaTime / slerp_time;
            }
            m_camera_rotation_point.transform.localRotation = final_destination;
            m_camera_target_state = camera_target_state;
            // This turns the joystick and grabbing back on, which the case branches in
            // rotate_camera turned off.
            set_active_camera_rotation_objects(true);
            enable_rotate_camera();
            s_is_cam_rotating = false;
            m_camera_is_rotating.set_value(false);
            yield break;
        }
    }

    /// <summary>
    /// ForceDeactivate.stay_disabled is set to the opposite of the visibility, so a hidden arrow is
    /// marked to stay disabled.
    /// </summary>
    private void view_rotate_arrow(ForceDeactivate obj, bool on_flag)
    {
        if (obj)
        {
            obj.stay_disabled = !on_flag;
            obj.gameObject.SetActive(on_flag);
        }
    }
    /// <summary>
    /// Shows the arrows that make sense from the current view: facing LEFT hides the left arrows,
    /// facing RIGHT hides the right ones. It clears the rotation lock even when there is no UI
    /// manager.
    /// </summary>
    public void enable_rotate_camera()
    {
        GameUIManager game_ui_mgr = GameUIManager.get_instance();

        if (game_ui_mgr)
        {
            switch (m_camera_target_state)
            {
                case CameraState.NORMAL:
                    view_rotate_arrow(m_camera_rotation_right_object, true);
                    view_rotate_arrow(m_camera_rotation_right_text_object, true);
                    view_rotate_arrow(m_camera_rotation_left_object, true);
                    view_rotate_arrow(m_camera_rotation_left_text_object, true);
                    break;
                case CameraState.LEFT:
                    view_rotate_arrow(m_camera_rotation_right_object, true);
                    view_rotate_arrow(m_camera_rotation_right_text_object, true);
                    view_rotate_arrow(m_camera_rotation_left_object, false);
                    view_rotate_arrow(m_camera_rotation_left_text_object, false);
                    break;
                case CameraState.RIGHT:
                    view_rotate_arrow(m_camera_rotation_right_object, false);
                    view_rotate_arrow(m_camera_rotation_right_text_object, false);
                    view_rotate_arrow(m_camera_rotation_left_object, true);
                    view_rotate_arrow(m_camera_rotation_left_text_object, true);
                    break;
                default:
                    break;
            }
        }
        m_rotate_camera_lock = false;
    }

    /// <summary>
    /// Blocks rotation and hides every arrow until enable_rotate_camera runs.
    /// </summary>
    public void disable_rotate_camera()
    {
        m_rotate_camera_lock = true;
        view_rotate_arrow(m_camera_rotation_right_object, false);
        view_rotate_arrow(m_camera_rotation_right_text_object, false);
        view_rotate_arrow(m_camera_rotation_left_object, false);
        view_rotate_arrow(m_camera_rotation_left_text_object, false);
    }

    /// <summary>
    /// Passing false blocks the joystick (through m_rotating_camera) and claw grabs together; true
    /// allows both again.
    /// </summary>
    void set_active_camera_rotation_objects(bool set_active)
    {
        m_rotating_camera = !set_active;
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.set_grab_allowed(set_active);
        }        
    }

    /// <summary>
    /// These hide same-named GameBase members and return the statics that update maintains.
    /// </summary>
    public new static float get_in_game_time()
    {
        return s_in_game_time;
    }
    public new static float get_in_game_delta_time()
    {
        return s_in_game_delta_time;
    }

    public new static bool is_camera_rotating()
    {
        return s_is_cam_rotating;
    }

    public Transform get_prize_box_transform()
    {
        return m_prize_box_transform;
    }

    /// <summary>
    /// Waits in in-game time, so menu time is not counted; started at 10 s with how_long 3, it
    /// finishes on the first end of frame once the clock reaches 13.
    /// </summary>
    public IEnumerator wait_for_in_game_seconds(float how_long)
    {
        float end_timestamp = s_in_game_time + how_long;
        while (s_in_game_time < end_timestamp)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Shakes only while the prize screen reports its puzzle screen active; calls at any other time
    /// do nothing, without logging.
    /// </summary>
    public void shake_camera(int index, float magnitude)
    {
        if (PrizeScreenUI.Instance != null && PrizeScreenUI.Instance.IsPuzzleScreenActive)
        {
            if (MathHelper.within(index, 0, m_cameras.Length))
            {
                if (magnitude > 0.0f)
                {
                    // A new call replaces the current magnitude instead of adding to it, and
                    // restarts the decay timing.
                    m_camera_is_shaking[index] = true;
                    m_shake_magnitude[index] = magnitude;
                    m_shake_start_time[index] = Time.time;
                }
                else
                {
                    Debug.LogError("shake_camera called with non-positive magnitude " + magnitude);
                }
            }
            else
            {
                Debug.LogError("shake_camera called with invalid index (" + index + "/" + m_cameras.Length + ")");
            }
        }
    }
    /// <summary>
    /// Only one refill runs at a time; calls made during a refill are dropped.
    /// </summary>
    public void fill_world(Player player, CollectionSetManager collection_set_manager)
    {
        if (!m_fill_world_coroutine_running)
        {
            StartCoroutine(fill_world_coroutine(player, collection_set_manager));
        }
    }

    private IEnumerator fill_world_coroutine(Player player, CollectionSetManager collection_set_manager)
    {
        m_fill_world_coroutine_running = true;
        bool spawned_once_from_list = false;
        if (m_spawner)
        {
            // The loop ends only when the spawner is full, and it waits m_fill_time_delta between
            // passes even when paused or when nothing could spawn.
            while (m_spawner.get_number_of_spawns() < m_spawner.get_max_number_of_spawns())
            {
                if (!m_spawning_paused)
                {
                    // At most one queued mission item is tried per refill; after that attempt
                    // every pass spawns a random object.
                    if (m_mission_specific_items_to_spawn.Count > 0 && spawned_once_from_list == false)
                    {
                        create_mission_specific_object();
                        spawned_once_from_list = true;
                    }
                    else
                    {
                        create_random_object(player, collection_set_manager);
                    }
                }
                yield return new WaitForSeconds(m_fill_time_delta);
            }

        }
        // The fill count marks the first fill of the first run, which changes how
        // create_random_object asks for prizes.
        m_number_of_fills++;

        m_fill_world_coroutine_running = false;
    }

    public void set_spawning_paused(bool paused)
    {
        m_spawning_paused = paused;
    }

    /// <summary>
    /// Tries a prize first, then a special item, then a coin. Scripted prizes come out in list
    /// order before random ones, and it returns null when a prize slot is free but neither source
    /// applies.
    /// </summary>
    private GameObject create_random_object(
        Player player,
        CollectionSetManager collection_set_manager)
    {
        if (!m_spawner)
        {
            Debug.LogError("Spawner not hooked up in GameClawz!");
            return null;
        }

        // Spawn prizes.
        if (m_spawner.can_spawn_prize())
        {
            // NOTE: Before it was assumed that only the first prize machine would use this list.
            if (m_current_index_of_prize_to_spawn < m_list_of_prizes_to_spawn.Length)
            {
                // The index moves forward even if the spawn fails, so each listed prize is offered
                // once.
                return m_spawner.spawn_from_prefab(m_list_of_prizes_to_spawn[m_current_index_of_prize_to_spawn++]);
            }
            else if (collection_set_manager)
            {
                // Spawn prizes even if we do not have an empty slot.
                return collection_set_manager.create_random_prize(true, m_number_of_runs == 0 && m_number_of_fills == 0);
            }
        }
        else if (m_spawner.can_spawn_special_item())
        {
            return m_spawner.spawn_special_item(-1, true);
        }
        else
        {
            GameObject coin = create_coin(player, true);
            return coin;
        }

        return null;
    }

    /// <summary>
    /// Looks at the head of the queue and removes it only after a spawn succeeds, so an item that
    /// cannot spawn now stays first for a later fill.
    /// </summary>
    private GameObject create_mission_specific_object()
    {
        if (!m_spawner)
        {
            Debug.LogError("Spawner not hooked up in GameClawz!");
            return null;
        }

        GameObject mission_specific_item = null;

        if (m_mission_specific_items_to_spawn.Count > 0)
        {
            MissionSpecificItem item = m_mission_specific_items_to_spawn.Peek();
            if (item != null)
            {
                // Spawn prizes.
                if (item.item_type == ItemBase.ItemType.ITEM_PRIZE && m_spawner.can_spawn_prize())
                {
                    // The integer Random.Range gives 0 to 4, so the rarity is picked evenly from
                    // the first five RarityTypes values.
                    mission_specific_item = m_spawner.spawn_prize(item.collection_id, (CollectionSetManager.RarityTypes)Random.Range(0, 5), true);
                }
                else if (item.item_type == ItemBase.ItemType.ITEM_SPECIAL_ITEM && m_spawner.can_spawn_special_item()) // Spawn Special Items
                {
                    mission_specific_item = m_spawner.spawn_special_item(-1, true);
                }
            }
        }

        if (mission_specific_item != null)
        {
            m_mission_specific_items_to_spawn.Dequeue();
        }

        return mission_specific_item;
    }

    private void create_puzzle_piece(PuzzleManager puzzle_manager)
    {
        if (m_spawner && m_spawner.can_spawn_puzzle_piece() && puzzle_manager)
        {
            puzzle_manager.spawn_puzzle_piece(true);
        }
    }

    /// <summary>
    /// Picks a coin by weight among the coins the player's level has unlocked, using the tables
    /// that post_init built; it returns null without a player, spawner or tables.
    /// </summary>
    public GameObject create_coin(
        Player player,
        bool use_limit)
    {
        if (player && m_spawner && m_coin_spawn_weights != null && m_coin_spawn_weights.Length > 0)
        {
            // NOTE: We assume the coins in the array are sorted by value and that there are no duplicates!
            int total_weight = 0;
            int current_level = player.get_current_level();

            // Locked coins add nothing to the total and are skipped in the pick below, so they can
            // never be chosen.
            for (int coin_index = 0; coin_index < m_coin_spawn_weights.Length; ++coin_index)
            {
                // cannot spawn items of this level
                if (current_level >= m_coin_level_unlocked[coin_index])
                    total_weight += m_coin_spawn_weights[coin_index];
            }

            int random_number = Random.Range(0, total_weight);

            // Example: weights 50, 30 and 20, all unlocked, with a roll of 60: 60 > 50 leaves 10,
            // and 10 is not > 30, so coin 1 is chosen.
            int coin_type = 0;
            for (; coin_type < m_coin_spawn_weights.Length; ++coin_type)
            {
                // cannot spawn items of this level
                if (current_level >= m_coin_level_unlocked[coin_type])
                {
                    if (random_number > m_coin_spawn_weights[coin_type])
                        random_number -= m_coin_spawn_weights[coin_type];
                    else
                        break;
                }
            }

            // If no coin is unlocked the total is 0, the loop runs off the end, and this check
            // returns null.
            if (coin_type < m_coin_values.Length)
            {
                return m_spawner.spawn_coin(m_coin_values[coin_type], use_limit);
            }
        }
        return null;
    }

    /// <summary>
    /// Maps a coin index to its value identifier, or returns -1 when the index is out of range for
    /// the coin tables.
    /// </summary>
    public int get_coin_value_from_index(int index)
    {
        if (!MathHelper.within(index, 0, m_coin_values.Length))
        {
            return -1;
        }
        return m_coin_values[index];
    }

    /// <summary>
    /// Runs only once, guarded by the saved flag: it shows the unlock message and gives scene 1 its
    /// starting grab count from ABVariables.
    /// </summary>
    public void activate_second_machine()
    {
        if (SaveSystem.get_int("machine_two_unlocked", 0) == 0)
        {
            MessageManager.display_message_static(MessageManager.MessageTypes.SPACE_MACHINE_UNLOCKED);
            SaveSystem.set_int("machine_two_unlocked", 1);

            SaveSystem.set_int("scene1::m_current_consumable_count", ABVariables.STARTING_GRAB_AMOUNT.Value);
        }
    }
    public bool is_second_machine_unlocked()
    {
        return SaveSystem.get_int("machine_two_unlocked", 0) != 0;
    }

    private void on_item_acquired_listener(ItemBase item_collected)
    {
        m_fill_world_prize_count++;
    }

    public void save_instance_data(int scene)
    {
        // Keys include the scene number, so each machine keeps its own prize index and puzzle
        // timer.
        SaveSystem.set_int("GameClaws_" + scene + "::current_index_of_prize_to_spawn", m_current_index_of_prize_to_spawn);
        SaveSystem.set_float("GameClaws_" + scene + "::m_puzzle_spawn_timer", m_puzzle_spawn_timer);        
    }

    public void load_instance_data(int scene)
    {
        // A missing key keeps the current index, and a negative saved value is raised to 0.
        m_current_index_of_prize_to_spawn = Mathf.Max(SaveSystem.get_int("GameClaws_" + scene +"::current_index_of_prize_to_spawn", m_current_index_of_prize_to_spawn), 0);
        m_puzzle_spawn_timer = SaveSystem.get_float("GameClaws_" + scene +"::m_puzzle_spawn_timer", 0.0f);        
    }

    /// <summary>
    /// After the base migration, a player already at level 50 or higher gets the second machine;
    /// activate_second_machine's saved flag stops it from running twice.
    /// </summary>
    protected override void update_version(float from_version, float to_version)
    {
        base.update_version(from_version, to_version);

        Player player = Player.get_instance();
        if (player && player.get_current_level() >= 50)
        {
            activate_second_machine();
        }
    }

    public void add_item_to_mission_specific_items_queue(int collection_id, ItemBase.ItemType type)
    {
        m_mission_specific_items_to_spawn.Enqueue(new MissionSpecificItem(collection_id, type));
    }

    public void clear_mission_specific_items_queue()
    {
        m_mission_specific_items_to_spawn.Clear();
    }

    /// <summary>
    /// A session counts as first while total grabs stay below m_total_grabs_for_first_session (50
    /// by default); without a manager the saved grab count is used instead.
    /// </summary>
    public override bool is_first_session()
    {
        if (m_prize_claw_manager)
        {
            return m_prize_claw_manager.get_times_grabbed() < m_total_grabs_for_first_session;
        }

        return SaveSystem.get_int("PrizeClawManager::times_grabbed", 0) < m_total_grabs_for_first_session;
    }

    /// <summary>
    /// Static helper that returns "UnknownMachine" when the current instance is missing;
    /// get_instance is cast to GameClawz.
    /// </summary>
    public static string get_machine_name()
    {
        string machine_name = "UnknownMachine";

        GameClawz game_clawz = (GameClawz)get_instance();
        if (game_clawz)
        {
            machine_name = game_clawz.get_machine_name_internal();
        }

        return machine_name;
    }

    /// <summary>
    /// Scene 0 is "ArcadeMachine" and scene 1 is "SpaceMachine"; any other scene number logs an
    /// error.
    /// </summary>
    private string get_machine_name_internal()
    {
        int scene_number = get_scene_number();
        if (scene_number ==0)
        {
            return "ArcadeMachine";
        }
        else if (scene_number == 1)
        {
            return "SpaceMachine";
        }

        Debug.LogError("Unknown scene number: " + scene_number);
        return "UnknownMachine";
    }
}
