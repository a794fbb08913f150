/*
 * Each item is a collectible in the claw machine: a coin, prize, puzzle piece or special item that
 * is grabbed, lowered into the claw, pulled by a magnet and finally redeemed. Trigger callbacks
 * drive the item's life. Contact with the claw attaches it. Contact with the prize box calls
 * resolve_object, which grants XP and rewards, fires the collection events and hands the object
 * back to the Spawner. Several coroutines work on the shared transform. Their flags keep
 * overlapping scale, unstick and collision timers from fighting each other, and init must run
 * first so the grab offsets and original scale exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemBase : MonoBehaviour {
    public enum ItemType {
        ITEM_NONE,
        ITEM_COIN,
        ITEM_PRIZE,
        ITEM_PUZZLE,
        ITEM_SPECIAL_ITEM,
        ITEM_SIZE
    }

    public enum ItemWeight {
        VERY_LIGHT,
        LIGHT,
        MEDIUM,
        HEAVY,
        VERY_HEAVY,

        ITEM_WEIGHT_SIZE
    }

    public static event Action<ItemBase> on_item_acquired_event = null;
    /// <summary>
    /// One multicast delegate per item type. It receives the amount collected, which is the coin
    /// bonus for coins and 1 for prizes and puzzles.
    /// </summary>
    private static Dictionary<ItemType, Action<int>> s_on_item_collected_event = new Dictionary<ItemType, Action<int>>();

    [SerializeField] private bool m_collected_at_top;

    [SerializeField] private int m_collection_identifier = -1;
    [SerializeField] private int m_item_identifier = -1;
    [SerializeField] private int m_xp_value = 1;

    [SerializeField] private ItemType m_item_type;

    [SerializeField] private ItemWeight m_item_weight = ItemWeight.LIGHT;

    [SerializeField] private int m_percent_chance = 100;

    [SerializeField] private bool m_does_not_spawn_normally;

    private Vector3 m_weak_grab_displacement = Vector3.zero;
    private Vector3 m_strong_grab_displacement = Vector3.zero;
    private Quaternion m_initial_rotation = Quaternion.Euler(-90, 200, 0);
    private readonly Quaternion INITIAL_ITEM_ROTATION = Quaternion.Euler(90, 20, 0);

    [SerializeField] private int m_level_unlocked;

    private Transform m_weak_grab_transform;
    private Transform m_strong_grab_transform;

    /// <summary>
    /// The node that holds this item in a linked list, kept so the owner can find and remove it
    /// without searching.
    /// </summary>
    private LinkedListNode<ItemBase> m_nodes;

    /// <summary>
    /// When false, OnTriggerEnter ignores every contact, including the prize box. It only becomes
    /// true through turn_on_collision_after.
    /// </summary>
    private bool m_colliding_with_claw = false;
    private bool m_is_being_magnet_pulled = false;

    private float m_time_spent_in_prize_stuck_detector = 0.0f;
    private const float TIME_BEFORE_GETTING_RID_OF_COLLISION = 5.0f;

    /// <summary>
    /// Makes resolve_object one-shot. Once it has run, a pooled item stays unredeemable until
    /// set_can_be_redeemed(true) is called.
    /// </summary>
    private bool m_can_be_redeemed = true;

    private Vector3 m_original_scale = Vector3.one;
    private bool m_collision_halved = false;
    private bool m_scale_over_time_running = false;
    /// <summary>
    /// Set when scale_over_time is called while a scale is already running. The running loop then
    /// restarts from the current scale toward the new target instead of starting a second loop.
    /// </summary>
    private bool m_scale_over_time_reset = false;
    private bool m_scaling_canceled = false;
    private float m_scale_over_time_duration_inverse = 1.0f;
    private Vector3 m_scale_over_time_end = Vector3.one;

    private const float UNSTICK_INTERPOLATE_TIME = 1.0f;
    private bool m_in_unstick_coroutine = false;

    private const float ATTACHMENT_DURATION_SECONDS = 0.2f;
    private const float ATTACHMENT_TIME_MULTIPLIER = 5.0f;
    private const float MINIMUM_LOWERING_TIME = 0.1f;

    private bool m_does_scale_when_grabbed = true;

    /// <summary>
    /// Adding to a null delegate yields the handler itself, so the first registration for a type
    /// needs no special case.
    /// </summary>
    public static void register_on_item_collected_event(Action<int> item_collected_action, ItemType item_type) {
        Action<int> action;
        if (s_on_item_collected_event.TryGetValue(item_type, out action)) {
            action += item_collected_action;
            s_on_item_collected_event[item_type] = action;
        } else {
            action += item_collected_action;
            s_on_item_collected_event.Add(item_type, action);
        }
    }

    /// <summary>
    /// Removing the last handler stores null under the key, which activate_achievement_event checks
    /// before invoking.
    /// </summary>
    public static void unregister_on_item_collected_event(Action<int> item_collected_action, ItemType item_type) {
        Action<int> action;
        if (s_on_item_collected_event.TryGetValue(item_type, out action)) {
            action -= item_collected_action;
            s_on_item_collected_event[item_type] = action;
        }
    }

    /// <summary>
    /// Call this before grabbing or attaching. It records the grab offsets and original scale that
    /// later coroutines rely on.
    /// </summary>
    public void init(LinkedListNode<ItemBase> nref, float time_to_turn_on_collision) {
        m_nodes = nref;

        var got_weak_and_strong = false;

        // A child whose name contains "weak" marks the weak grab point. Only that match sets
        // got_weak_and_strong, so without a "weak" child both grab points fall back to the root.
        foreach (Transform child_transform in transform) {
            var lowered_name = child_transform.name.ToLower();
            if (lowered_name.Contains("weak")) {
                m_weak_grab_transform = child_transform;
                got_weak_and_strong = true;
            } else if (lowered_name.Contains("strong")) {
                m_strong_grab_transform = child_transform;
            }
        }

        if (!got_weak_and_strong) {
            m_weak_grab_transform = transform;
            m_strong_grab_transform = transform;
        }

        var z_axis = Vector3.forward;
        var strong_to_weak = m_weak_grab_transform.localPosition - m_strong_grab_transform.localPosition;
        // If the weak point lies behind the strong point along local z, the alternate rotation is
        // used. For example, weak at (0,0,-1) and strong at (0,0,1) give strong_to_weak (0,0,-2),
        // a dot product of -2, so the switch happens.
        if (Vector3.Dot(z_axis, strong_to_weak) < 0.0f) {
            m_initial_rotation = INITIAL_ITEM_ROTATION;
        }

        var original_rotation = transform.localRotation;
        // The item is rotated to its held orientation so the offsets are measured as they will be
        // in the claw. The original rotation is restored right after.
        transform.localRotation = m_initial_rotation;

        m_weak_grab_displacement = transform.position - m_weak_grab_transform.position;
        m_strong_grab_displacement = transform.position - m_strong_grab_transform.position;

        transform.localRotation = original_rotation;

        m_original_scale = transform.localScale;

        StartCoroutine(turn_on_collision_after(time_to_turn_on_collision));
    }

    /// <summary>
    /// Matches on type, collection and item id. The two-argument overload below ignores the
    /// collection id.
    /// </summary>
    public bool is_correct_item(ItemBase other_item) {
        return (m_item_type == other_item.get_item_type()
            && m_collection_identifier == other_item.get_collection_identifier()
            && m_item_identifier == other_item.get_item_identifier()
            );
    }

    public bool is_correct_item(ItemType item_type, int item_id) {
        return (m_item_type == item_type
               && m_item_identifier == item_id
               );
    }

    public bool is_correct_item(ItemType item_type, int collection_id, int item_id) {
        return (m_item_type == item_type
                && m_collection_identifier == collection_id
                && m_item_identifier == item_id
                );
    }

    public LinkedListNode<ItemBase> get_node_reference() {
        return m_nodes;
    }

    public ItemType get_item_type() {
        return m_item_type;
    }

    public int get_collection_identifier() {
        return m_collection_identifier;
    }

    public int get_item_identifier() {
        return m_item_identifier;
    }

    public int get_level_unlocked() {
        return m_level_unlocked;
    }

    public int get_xp_value() {
        return m_xp_value;
    }

    public int get_percent_chance() {
        return m_percent_chance;
    }

    public ItemWeight get_item_weight() {
        return m_item_weight;
    }

    public bool does_not_spawn_normally() {
        return m_does_not_spawn_normally;
    }

    public void set_item_weight(ItemWeight new_weight) {
        m_item_weight = new_weight;
    }


    public Vector3 get_weak_grab_position() {
        return m_weak_grab_displacement;
    }

    public Vector3 get_strong_grab_position() {
        return m_strong_grab_displacement;
    }

    public void set_reference(LinkedListNode<ItemBase> nref) {
        m_nodes = nref;
    }

    public void OnTriggerEnter(Collider other) {
        if (!m_colliding_with_claw) {
            return;
        }

        // A magnet hit counts only while the item sits under a Spawner-tagged parent, or under any
        // parent not named "object_container", and only when the magnet bonus is on.
        if (other.tag == "MagnetHitBox") {
            if (transform.parent.CompareTag("Spawner") || transform.parent.name != "object_container") {
                BonusManager bonus_mgr = BonusManager.get_instance();
                if (bonus_mgr && bonus_mgr.is_magnet_claw_enabled()) {
                    bonus_mgr.register_magnet_claw_hit(this);
                }
            }

        } else if (other.tag == "Claw") {
            PrizeClaw prize_claw_component = other.GetComponent<PrizeClaw>();
            GameUIManager game_ui_manager = GameUIManager.get_instance();
            // Attaching only happens while the main screen is active, so trigger contacts behind
            // other UI do not grab items.
            if (game_ui_manager != null && game_ui_manager.IsMainScreenActive) {
                prize_claw_component.attach_object(this);
            }

        } else if (other.tag == "PrizeBox") {
            resolve_object();

        } else if (other.tag == "PrizeStuckDetector") {
            // Entering the detector restarts the stuck timer that OnTriggerStay accumulates.
            m_time_spent_in_prize_stuck_detector = 0.0f;

        } else {
            // Any other trigger sends the item back through the Spawner and re-arms claw collision
            // one in-game second later.
            Spawner ss = Spawner.get_instance();
            ss.reset_object_position(this);
            StartCoroutine(turn_on_collision_after(1.0f));
        }
    }

    /// <summary>
    /// An inactive object cannot run coroutines, so the scale snaps back and all scaling flags are
    /// cleared directly.
    /// </summary>
    public void reset_scale() {
        if (gameObject.activeInHierarchy) {
            StartCoroutine(scale_over_time(m_original_scale, 0.75f));
        } else {
            m_scale_over_time_reset = false;
            m_scaling_canceled = false;
            m_scale_over_time_running = false;
            transform.localScale = m_original_scale;
        }
    }

    public void halve_collision() {
        if (!m_collision_halved) {
            m_collision_halved = true;
            // Scales to an absolute 0.75 rather than a fraction of m_original_scale. The flag
            // keeps repeated calls from restarting it.
            StartCoroutine(scale_over_time(Vector3.one * 0.75f, (MINIMUM_LOWERING_TIME)));
        }
    }

    public void reset_collision(float time_before_collision_reset) {
        if (m_collision_halved) {
            if (gameObject.activeInHierarchy) {
                StartCoroutine(reset_collision_coroutine(time_before_collision_reset));
            } else {
                transform.localScale = m_original_scale;
                m_collision_halved = false;
            }
        }
    }

    public void reset_scale_and_collision_immediate() {
        m_scale_over_time_reset = false;
        m_scaling_canceled = false;
        m_scale_over_time_running = false;
        m_collision_halved = false;

        transform.localScale = m_original_scale;
    }

    /// <summary>
    /// Only sets a flag. The running scale loop notices it at the next fixed step, stops, and
    /// clears both flags.
    /// </summary>
    public void cancel_resize() {
        if (m_scale_over_time_running) {
            m_scaling_canceled = true;
        }
    }

    private IEnumerator reset_collision_coroutine(float time_before_collision_reset) {
        yield return new WaitForSeconds(time_before_collision_reset);
        if (gameObject) {
            StartCoroutine(scale_over_time(m_original_scale, 0.75f));
            m_collision_halved = false;
        }
    }

    public void magneto_to_this(GameObject source_object) {
        StartCoroutine(push_towards_this_point(source_object));
    }

    /// <summary>
    /// Every call overwrites the shared target and speed, even when another loop is already
    /// running. For example, with a duration of 0.75 and fixedDeltaTime of 0.02, t grows by about
    /// 0.0267 per step, so the loop takes about 38 fixed steps.
    /// </summary>
    private IEnumerator scale_over_time(Vector3 end, float duration) {
        m_scale_over_time_duration_inverse = (1.0f / duration);
        m_scale_over_time_end = end;

        if (m_scale_over_time_running) {
            m_scale_over_time_reset = true;
        } else {
            m_scale_over_time_running = true;

            var start = transform.localScale;
            for (float t = 0.0f; t < 1.0f; ) {
                yield return new WaitForFixedUpdate();

                if (m_scaling_canceled) {
                    break;
                }

                // A restart keeps the loop alive and interpolates from wherever the scale is now.
                if (m_scale_over_time_reset) {
                    m_scale_over_time_reset = false;
                    start = transform.localScale;
                    t = 0.0f;
                }

                transform.localScale = Vector3.Lerp(start, m_scale_over_time_end, t);
                t += (Time.fixedDeltaTime * m_scale_over_time_duration_inverse);
            }

            m_scaling_canceled = false;
            m_scale_over_time_running = false;
        }
    }

    public void OnTriggerStay(Collider other) {
        if (other.tag == "PrizeBox") {
            resolve_object();

        } else if (other.tag == "PrizeStuckDetector") {
            // Time inside the detector builds up every frame. Past 5 seconds the unstick coroutine
            // is started on each further frame, and m_in_unstick_coroutine keeps only one running.
            m_time_spent_in_prize_stuck_detector += Time.deltaTime;
            if (m_time_spent_in_prize_stuck_detector > TIME_BEFORE_GETTING_RID_OF_COLLISION) {
                StartCoroutine(unstick_and_resolve_prize(UNSTICK_INTERPOLATE_TIME));
            }
        } else if (other.name == "ItemCatcher") {
            Spawner s = Spawner.get_instance();
            s.reset_object_position(this);
            StartCoroutine(turn_on_collision_after(1.0f));
        }
    }

    private IEnumerator unstick_and_resolve_prize(float time_before_resolve) {
        if (m_in_unstick_coroutine) {
            yield break;
        }

        GameClawz game_clawz = (GameClawz)GameBase.get_instance();
        // Without a prize box to move toward, the item is redeemed on the spot.
        if (!game_clawz || !game_clawz.get_prize_box_transform()) {
            resolve_object();
            yield break;
        }

        m_in_unstick_coroutine = true;

        var rigid_body = GetComponent<Rigidbody>();
        // Making the body kinematic stops physics from fighting the position lerp toward the box.
        rigid_body.isKinematic = true;

        var start_pos = transform.position;
        var end_pos = game_clawz.get_prize_box_transform().position;
        var time_inverse_multiplier = 1.0f / time_before_resolve;

        // t advances by deltaTime over the given time, so a value of 1.0 moves the item to the box
        // position in about one second. The coroutine only moves the item and does not redeem it
        // itself.
        for (float t = 0; t < 1.0f;) {
            if (gameObject) {
                gameObject.transform.position = Vector3.Lerp(start_pos, end_pos, t);
            }
            yield return new WaitForEndOfFrame();
            t += Time.deltaTime * time_inverse_multiplier;
        }

        m_in_unstick_coroutine = false;
    }

    public void resolve_object() {
        if (!m_can_be_redeemed) {
            return;
        }

        m_can_be_redeemed = false;

        JoystickManager joystick_mgr = JoystickManager.get_instance();
        var xp = 0;
        if (joystick_mgr) {
            // XP is the item's base value scaled by the joystick's XP rank, rounded up. For
            // example, a value of 2 with a multiplier of 1.25 gives CeilToInt(2.5) = 3. Without a
            // JoystickManager no XP is granted.
            xp = Mathf.CeilToInt(m_xp_value * joystick_mgr.get_xp_increase_rank_value(joystick_mgr.get_current_joystick().get_xp_increase_rank()));
        }

        Player local_player = Player.get_instance();
        if (local_player != null) {
            local_player.gain_xp(xp, true, "GameActivity");
        }

        SoundManager sound_mgr = SoundManager.get_instance();
        FXManager fx_mgr = FXManager.get_instance();
        switch (m_item_type) {
            case ItemType.ITEM_COIN:
            {
                if (local_player) {
                    var bonus_amount = 0;
                    PrizeClawManager prize_mgr = PrizeClawManager.get_instance();
                    if (prize_mgr) {
                        // For coins the item identifier is the base coin amount. For example, 5
                        // with a rank multiplier of 1.5 gives 8. Without a PrizeClawManager the
                        // player is still credited, but with 0.
                        bonus_amount = Mathf.CeilToInt(m_item_identifier * prize_mgr.get_current_coin_increase_rank_value());
                        activate_achievement_event(ItemType.ITEM_COIN, bonus_amount);
                    }

                    local_player.change_current_bonus_currency(bonus_amount, true, true, "ItemCollection", string.Empty);
                }
                
                if (sound_mgr) {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_COIN_COLLECTED, false);
                }
                if (fx_mgr) {
                    var particle_multiplier = 1.5f;
                    fx_mgr.activate_fx(FXManager.FXTypes.FX_COIN_COLLECTED, particle_multiplier, 0.0f, 0.0f);
                }
                break;
            }
            case ItemType.ITEM_PRIZE:
                MessageManager.display_message_static(MessageManager.MessageTypes.PRIZE_COLLECTED);
                if (sound_mgr) {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_PRIZE_COLLECTED, false);
                }
                if (fx_mgr) {
                    fx_mgr.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, 0.0f, 0.0f, 0.0f);
                }

                CollectionSetManager collection_mgr = CollectionSetManager.get_instance();
                if (collection_mgr) {
                    // For prizes the item identifier is cast to a rarity value.
                    collection_mgr.increment_prize(m_collection_identifier, (CollectionSetManager.RarityTypes)m_item_identifier, 1);
                }

                activate_achievement_event(ItemType.ITEM_PRIZE, 1);
                break;

            case ItemType.ITEM_PUZZLE:
                PuzzleManager puzzle_mgr = PuzzleManager.get_instance();
                if (puzzle_mgr) {
                    puzzle_mgr.puzzle_piece_collected(m_item_identifier, m_collection_identifier);
                }

                if (sound_mgr) {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_PUZZLE_COLLECTED, false);
                }

                if (fx_mgr) {
                    var min_emission_multiplier = fx_mgr.get_default_min_emission(FXManager.FXTypes.FX_ITEM_COLLECTED);
                    var max_emission_multiplier = fx_mgr.get_default_max_emission(FXManager.FXTypes.FX_ITEM_COLLECTED);

                    // Puzzle pieces use ten times the default emission range and twice the
                    // particles of the plain item effect.
                    min_emission_multiplier *= 10.0f;
                    max_emission_multiplier *= 10.0f;

                    var particles_multiplier = 2.0f;

                    fx_mgr.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, particles_multiplier, min_emission_multiplier, max_emission_multiplier);
                }

                activate_achievement_event(ItemType.ITEM_PUZZLE, 1);
                break;

            case ItemType.ITEM_SPECIAL_ITEM:
                BonusManager bonus_mgr = BonusManager.get_instance();
                if (bonus_mgr) {
                    bonus_mgr.activate_bonus(gameObject);
                }

                if (sound_mgr) {
                    sound_mgr.play_sound(SoundItem.SoundEnum.SOUND_SPECIAL_ITEM_COLLECTED, false);
                }

                if (fx_mgr) {
                    fx_mgr.activate_fx(FXManager.FXTypes.FX_ITEM_COLLECTED, 0.0f, 0.0f, 0.0f);
                }

                break;
        }

        // Order matters here. The item leaves the spawner list, then listeners see it, then it is
        // pooled or destroyed, so handlers still get a live object.
        Spawner ss = Spawner.get_instance();
        if (ss != null) {
            ss.remove_object_from_list(this);
        }

        if (on_item_acquired_event != null) {
            on_item_acquired_event.Invoke(this);
        }

        if (ss != null) {
            if (m_item_type == ItemType.ITEM_COIN) {
                ss.return_coin_to_pool(this, false);
            } else if (m_item_type == ItemType.ITEM_SPECIAL_ITEM) {
                ss.return_gem_to_pool(this, false);
            } else {
                ss.destroy_object(this, false);
            }
        }
    }

    private void activate_achievement_event(ItemType item_type, int amount) {
        Action<int> action;
        if (s_on_item_collected_event.TryGetValue(item_type, out action) && action != null) {
            action.Invoke(amount);
        }
    }

    /// <summary>
    /// The rotation toward the held orientation and the optional shrink to 0.9 run at the same
    /// time.
    /// </summary>
    public void start_grabbed_coroutines(Transform grab_position_transform, float time_duration_of_scale) {
        StartCoroutine(lerp_to_claw(grab_position_transform));

        if (m_does_scale_when_grabbed) {
            StartCoroutine(scale_over_time(Vector3.one * 0.9f, time_duration_of_scale));
        }
    }

    private IEnumerator lerp_to_claw(Transform grab_position_transform) {
        PrizeClawManager prize_claw_mgr = PrizeClawManager.get_instance();
        if (prize_claw_mgr) {
            yield return new WaitForSeconds(prize_claw_mgr.get_how_long_to_wait_for_attach());
        }

        var start_rotation = transform.localRotation;

        // t grows by raw fixedDeltaTime, so the slerp takes about one second after the wait. It
        // stops early once the item is back under a Spawner-tagged parent.
        for (float t = 0.0f; t <= 1.0f; ) {
            if (transform.parent.CompareTag("Spawner")) {
                break;
            }

            transform.localRotation = Quaternion.Slerp(start_rotation, m_initial_rotation, Mathf.Clamp(t, 0.0f, 1.0f));

            yield return new WaitForFixedUpdate();
            t += Time.fixedDeltaTime;
        }
    }

    private IEnumerator push_towards_this_point(GameObject source_object) {
        m_is_being_magnet_pulled = true;
        var rigid_body = GetComponent<Rigidbody>();
        while (m_is_being_magnet_pulled) {
            // The pull continues until set_magnet_pull(false) is called or the source is
            // destroyed.
            if (!source_object || !transform) {
                break;
            }

            var push_direction = source_object.transform.position - transform.position;
            // The force grows with distance. An item 2 units away is pushed with a magnitude of
            // 15.
            rigid_body.AddForce(push_direction * 7.5f);
            yield return new WaitForFixedUpdate();
        }
    }

    public void set_magnet_pull(bool pull_on) {
        m_is_being_magnet_pulled = pull_on;
    }

    public bool is_collected_at_top() {
        return m_collected_at_top;
    }

    public void set_collected_at_top(bool collected) {
        m_collected_at_top = collected;
    }

    public void set_can_be_redeemed(bool can_be_redeemed) {
        m_can_be_redeemed = can_be_redeemed;
    }

    public void turn_off_collision_with_claw() {
        if (gameObject.activeInHierarchy) {
            m_colliding_with_claw = false;
            // Claw contact is re-enabled after 2.5 in-game seconds.
            StartCoroutine(turn_on_collision_after(2.5f));
        }
    }

    private IEnumerator turn_on_collision_after(float time) {
        GameClawz game_clawz = (GameClawz)GameBase.get_instance();
        // Without a GameClawz the coroutine has no yield, so the flag is set at once inside
        // StartCoroutine.
        if (game_clawz) {
            yield return StartCoroutine(game_clawz.wait_for_in_game_seconds(time));
        }
        m_colliding_with_claw = true;
    }

    public void attach_and_lower_object(float normalized_amount, float lowering_duration) {
        StartCoroutine(attach_to_claw_and_lower_over_time(normalized_amount, lowering_duration));
    }

    private IEnumerator attach_to_claw_and_lower_over_time(float normalized_amount, float lowering_duration) {
        var strong_grab_position = get_strong_grab_position();
        var start_position = transform.localPosition;

        var weak_grab_point_testing = false;
        PrizeClawManager prize_claw_manager = PrizeClawManager.get_instance();
        if (prize_claw_manager) {
            weak_grab_point_testing = prize_claw_manager.is_weak_grab_point_testing_enabled();
        }

        var end_position = Vector3.zero;
        if (weak_grab_point_testing) {
            end_position = get_weak_grab_position();
        } else {
            end_position = strong_grab_position;
        }

        // A multiplier of 5 means this phase lasts 0.2 seconds, which equals
        // ATTACHMENT_DURATION_SECONDS.
        for (float normalized_duration = 0.0f; normalized_duration <= 1.0f; ) {
            if (transform.parent.CompareTag("Spawner")) {
                break;
            }
            transform.localPosition = Vector3.Lerp(start_position, end_position, normalized_duration);

            yield return new WaitForFixedUpdate();
            normalized_duration += Time.fixedDeltaTime * ATTACHMENT_TIME_MULTIPLIER;
        }

        if (!weak_grab_point_testing) {
            start_position = transform.localPosition;
            // normalized_amount blends the resting point from the strong grab offset at 0 to the
            // weak grab offset at 1.
            end_position = Vector3.Lerp(strong_grab_position, get_weak_grab_position(), normalized_amount);

            // The attach phase has already used 0.2 seconds, so that is taken off the remaining
            // time. For example, 1.0 leaves 0.8 and a multiplier of 1.25, while 0.25 would leave
            // 0.05 and is raised to the 0.1 floor.
            lowering_duration -= ATTACHMENT_DURATION_SECONDS;
            lowering_duration = Mathf.Max(lowering_duration, MINIMUM_LOWERING_TIME);

            var lowering_time_multiplier = 1.0f / lowering_duration;

            for (float normalized_duration = 0.0f; normalized_duration <= 1.0f; ) {
                if (transform.parent.CompareTag("Spawner")) {
                    break;
                }

                transform.localPosition = Vector3.Lerp(start_position, end_position, normalized_duration);

                yield return new WaitForFixedUpdate();

                normalized_duration += Time.fixedDeltaTime * lowering_time_multiplier;
            }
        }
    }

    /// <summary>
    /// Returns an empty string for coins, special items, or when the lookup fails.
    /// </summary>
    public string get_collection_name() {
        var return_name = string.Empty;

        if (m_item_type == ItemType.ITEM_PRIZE) {
            CollectionSetManager collection_mgr = CollectionSetManager.get_instance();
            if (collection_mgr != null) {
                CollectionSet collection_script = collection_mgr.find_collection_script_with_id(m_collection_identifier);
                if (collection_script != null) {
                    return_name = collection_script.get_name();
                }
            }
        } else if (m_item_type == ItemType.ITEM_PUZZLE) {
            PuzzleManager puzzle_mgr = PuzzleManager.get_instance();
            if (puzzle_mgr != null) {
                PuzzleManager.PuzzleRootDefinition puzzle_root = puzzle_mgr.get_puzzle_root_with_index(m_collection_identifier);
                if (puzzle_root != null) {
                    return_name = puzzle_root.puzzle_name;
                }
            }
        }

        return return_name;
    }
}
