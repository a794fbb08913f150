/*
 * Keeps every item in the claw machine in a linked list and hands each item the node that holds
 * it, so removing it needs no search. New items come from spawn, which reuses a pooled coin or gem
 * of the same prefab when one waits, or else instantiates the prefab and records which prefab the
 * clone came from; that record decides what can be pooled and which name the layout file stores.
 * Counts and walks first drop entries whose objects Unity has destroyed. A scene's layout is
 * written as tab-separated text behind a version line and read back by matching each record's type
 * and identifiers against every prefab the machine knows. init has to run before spawning, since
 * it sorts the coins and puts empty arrays in place of missing ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Spawns the items of the claw machine (coins, prizes, special items or gems, puzzle pieces) under its own transform,
/// keeps the list of the items in the machine, pools the coins and gems it takes back, and saves the machine's layout
/// to a file per scene under Application.persistentDataPath, which a new start loads back.
/// The GameObject of the Spawner carries the tag "Spawner": items check their parent's tag to know they are in the machine.
/// </summary>
public class Spawner : MonoBehaviour
{
    /// <summary>
    /// One item of the machine's first layout: its prefab, where it lies and how it is turned, local to the Spawner.
    /// </summary>
    [Serializable]
    public class LayoutItem
    {
        public ItemBase prefab;
        public Vector3 position;
        /// <summary>
        /// Euler angles in degrees; load_initial_layout turns them into a local rotation.
        /// </summary>
        public Vector3 rotation;
    }

    /// <summary>
    /// A layout file is named prefix, scene number, extension, e.g. spawner_layout_s3.txt for scene
    /// 3; check_and_delete_files matches the same prefix and extension.
    /// </summary>
    private const string LAYOUT_FILE_PREFIX = "spawner_layout_s";
    private const string LAYOUT_FILE_EXTENSION = ".txt";
    /// <summary>
    /// Written as the first line of every layout file; read_layout_file refuses a file whose first
    /// line differs, so a new record format needs a new value here.
    /// </summary>
    private const string LAYOUT_FILE_VERSION = "1";

    [SerializeField] private ItemBase[] m_coins;                        // coin prefabs, their item identifier is their value
    [SerializeField] private GameObject[] m_special_items;              // special item (gem) prefabs, each with an ItemBase and a BonusItem
    [SerializeField] private LayoutItem[] m_initial_layout;             // what lies in the machine on the very first start
    [SerializeField] private Transform m_spawn_point;                   // the centre of the area new items drop from (else the Spawner)
    /// <summary>
    /// With the default (1, 0, 1), items drop within 1 either way on x and z and at exactly the
    /// spawn point's height.
    /// </summary>
    [SerializeField] private Vector3 m_spawn_area = new Vector3(1.0f, 0.0f, 1.0f);   // half extents of that area
    /// <summary>
    /// Counts the items of every type together; the per-type limits below apply on top of this one.
    /// </summary>
    [SerializeField] private int m_max_number_of_spawns = 40;
    [SerializeField] private int m_max_prizes = 10;
    [SerializeField] private int m_max_special_items = 2;
    [SerializeField] private int m_max_puzzle_pieces = 1;
    [SerializeField] private float m_time_to_turn_on_collision = 0.5f;
    /// <summary>
    /// Delay between two items in reset_instantiated_objects: 40 items at 0.05 s take about 2 s in
    /// all.
    /// </summary>
    [SerializeField] private float m_time_between_reset_objects = 0.05f;

    private static Spawner s_instance = null;

    /// <summary>
    /// Items in spawn order; each item also holds its own node of this list, set in spawn and
    /// cleared by remove_object_from_list.
    /// </summary>
    private LinkedList<ItemBase> m_spawned_objects = new LinkedList<ItemBase>();
    /// <summary>
    /// The prefab each clone came from. Only items in this map can go back to a pool;
    /// return_to_pool destroys any other.
    /// </summary>
    private Dictionary<ItemBase, ItemBase> m_prefab_of_item = new Dictionary<ItemBase, ItemBase>();
    /// <summary>
    /// Prefabs spawned through spawn_from_prefab, kept so that find_prefab can match saved items
    /// made from them.
    /// </summary>
    private List<ItemBase> m_known_prefabs = new List<ItemBase>();
    /// <summary>
    /// Inactive items waiting to be reused, coins and special items apart; take_from_pool hands out
    /// only one whose recorded prefab is the requested one.
    /// </summary>
    private List<ItemBase> m_coin_pool = new List<ItemBase>();
    private List<ItemBase> m_gem_pool = new List<ItemBase>();
    private bool m_reset_instantiated_objects_running = false;
    /// <summary>
    /// Scene whose layout load_instance_data last put in the machine, -1 before that;
    /// is_puzzle_piece_in_scene counts live items for this scene instead of reading its file.
    /// </summary>
    private int m_layout_scene = -1;

    void Awake()
    {
        // A second Spawner leaves the first as the instance and only logs an error.
        if (s_instance == null || s_instance == this)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one Spawner in scene!");
        }
    }

    void OnDestroy()
    {
        // The casts skip Unity's overloaded ==, so the check compares references alone.
        if ((object)s_instance == (object)this)
        {
            s_instance = null;
        }
    }

    public static Spawner get_instance()
    {
        return s_instance;
    }

    public void init()
    {
        // Only the bookkeeping is cleared; items already in the scene are neither destroyed nor
        // pooled.
        m_spawned_objects.Clear();
        m_prefab_of_item.Clear();
        m_known_prefabs.Clear();
        m_coin_pool.Clear();
        m_gem_pool.Clear();
        m_layout_scene = -1;

        if (m_coins == null || m_coins.Length == 0)
        {
            Debug.LogError("No coins set up in the Spawner!");
            // Empty arrays replace missing ones, so the later loops over coins, special items and
            // the first layout need no null tests.
            m_coins = new ItemBase[0];
        }
        else
        {
            // The game expects the coins sorted by value.
            Array.Sort(m_coins, delegate(ItemBase coin1, ItemBase coin2) {
                // Ascending by item identifier, e.g. identifiers 10, 1, 5 end as 1, 5, 10.
                return coin1.get_item_identifier().CompareTo(coin2.get_item_identifier());
            });
        }

        if (m_special_items == null)
        {
            m_special_items = new GameObject[0];
        }

        if (m_initial_layout == null)
        {
            m_initial_layout = new LayoutItem[0];
        }
    }

    //==================================================================================
    //================================ COUNTS AND LIMITS ===============================
    //==================================================================================

    public ItemBase[] get_coin_array()
    {
        // The array itself, not a copy, in the order init sorted it.
        return m_coins;
    }

    public GameObject[] get_special_items()
    {
        return m_special_items;
    }

    public int get_number_of_spawns()
    {
        remove_destroyed_objects();
        return m_spawned_objects.Count;
    }

    public int get_max_number_of_spawns()
    {
        return m_max_number_of_spawns;
    }

    public bool can_spawn_prize()
    {
        return can_spawn_with_limit(ItemBase.ItemType.ITEM_PRIZE, m_max_prizes);
    }

    public bool can_spawn_special_item()
    {
        return can_spawn_with_limit(ItemBase.ItemType.ITEM_SPECIAL_ITEM, m_max_special_items);
    }

    public bool can_spawn_puzzle_piece()
    {
        return can_spawn_with_limit(ItemBase.ItemType.ITEM_PUZZLE, m_max_puzzle_pieces);
    }

    private bool can_spawn_coin()
    {
        // Coins have no limit of their own, only the total for the machine.
        return get_number_of_spawns() < m_max_number_of_spawns;
    }

    private bool can_spawn_with_limit(ItemBase.ItemType item_type, int limit)
    {
        // With 40 items in the machine nothing fits, whatever its type; with 12 items of which 10
        // are prizes, another prize is refused under the default limit of 10.
        return get_number_of_spawns() < m_max_number_of_spawns && count_objects_of_type(item_type) < limit;
    }

    /// <summary>
    /// The truth test skips destroyed items, so the count holds even when no cleanup ran first.
    /// </summary>
    private int count_objects_of_type(ItemBase.ItemType item_type)
    {
        int count = 0;
        foreach (ItemBase item in m_spawned_objects)
        {
            if (item && item.get_item_type() == item_type)
            {
                count++;
            }
        }
        return count;
    }

    public List<ItemBase> get_objects_by_type(ItemBase.ItemType item_type)
    {
        // Cleanup first, since the loop calls a method on each item without testing it.
        remove_destroyed_objects();

        List<ItemBase> objects = new List<ItemBase>();
        foreach (ItemBase item in m_spawned_objects)
        {
            if (item.get_item_type() == item_type)
            {
                objects.Add(item);
            }
        }
        return objects;
    }

    /// <summary>
    /// Whether a puzzle piece lies in the machine of that scene: the items in the machine once its layout is loaded, else its saved layout.
    /// </summary>
    public bool is_puzzle_piece_in_scene(int scene)
    {
        // After init resets m_layout_scene to -1, every scene is answered from its saved file
        // until a layout is loaded.
        if (scene == m_layout_scene)
        {
            return count_objects_of_type(ItemBase.ItemType.ITEM_PUZZLE) > 0;
        }

        // A missing or unreadable file counts as no puzzle piece.
        List<LayoutRecord> records = read_layout_file(scene);
        if (records != null)
        {
            foreach (LayoutRecord record in records)
            {
                if (record.item_type == ItemBase.ItemType.ITEM_PUZZLE)
                {
                    return true;
                }
            }
        }
        return false;
    }

    //==================================================================================
    //==================================== SPAWNING ====================================
    //==================================================================================

    public GameObject spawn_coin(int value, bool use_limit)
    {
        if (use_limit && !can_spawn_coin())
        {
            return null;
        }

        // The first coin whose identifier equals the value is spawned; an unknown value logs an
        // error and spawns nothing.
        foreach (ItemBase coin in m_coins)
        {
            if (coin && coin.get_item_identifier() == value)
            {
                return spawn_at_drop_point(coin);
            }
        }

        Debug.LogError("No coin of value " + value + " in the Spawner!");
        return null;
    }

    public GameObject spawn_prize(Prize prize, bool use_limit)
    {
        if (!prize)
        {
            Debug.LogError("spawn_prize called without a prize!");
            return null;
        }

        if (use_limit && !can_spawn_prize())
        {
            return null;
        }

        return spawn_at_drop_point(prize.get_item());
    }

    public GameObject spawn_prize(int collection_id, CollectionSetManager.RarityTypes rarity, bool use_limit = true)
    {
        CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
        if (!collection_set_manager)
        {
            Debug.LogError("spawn_prize needs a CollectionSetManager in the scene!");
            return null;
        }

        CollectionSet collection_set = collection_set_manager.find_collection_script_with_id(collection_id);
        if (!collection_set)
        {
            Debug.LogWarning("spawn_prize: no collection set " + collection_id);
            return null;
        }

        Prize prize = collection_set.find_prize_with_rarity(rarity);
        if (!prize)
        {
            Debug.LogWarning("spawn_prize: no prize of rarity " + rarity + " in collection set " + collection_id);
            return null;
        }

        return spawn_prize(prize, use_limit);
    }

    /// <summary>
    /// Spawns the special item at that index of the special items, or a random one that the player's level allows when the index is negative.
    /// </summary>
    public GameObject spawn_special_item(int index, bool use_limit = false)
    {
        if (use_limit && !can_spawn_special_item())
        {
            return null;
        }

        ItemBase prefab = null;
        // A negative index draws among the special items that spawn normally, weighted by level
        // and chance; an index past the end or on an empty slot leaves prefab null, which logs a
        // warning below.
        if (index < 0)
        {
            List<ItemBase> candidates = new List<ItemBase>();
            foreach (GameObject special_item in m_special_items)
            {
                ItemBase item = special_item ? special_item.GetComponent<ItemBase>() : null;
                if (item && !item.does_not_spawn_normally())
                {
                    candidates.Add(item);
                }
            }
            prefab = choose_weighted_by_level(candidates);
        }
        else if (index < m_special_items.Length && m_special_items[index])
        {
            prefab = m_special_items[index].GetComponent<ItemBase>();
        }

        if (!prefab)
        {
            Debug.LogWarning("spawn_special_item: no special item to spawn for index " + index);
            return null;
        }

        return spawn_at_drop_point(prefab);
    }

    public GameObject spawn_puzzle_piece(PuzzlePiece puzzle_piece, bool uses_limit)
    {
        if (!puzzle_piece)
        {
            Debug.LogError("spawn_puzzle_piece called without a puzzle piece!");
            return null;
        }

        if (uses_limit && !can_spawn_puzzle_piece())
        {
            return null;
        }

        return spawn_at_drop_point(puzzle_piece.get_item_base());
    }

    /// <summary>
    /// No limit is checked here; the prefab is remembered so that a saved layout can find it again.
    /// </summary>
    public GameObject spawn_from_prefab(ItemBase prefab)
    {
        if (prefab && !m_known_prefabs.Contains(prefab))
        {
            m_known_prefabs.Add(prefab);
        }
        return spawn_at_drop_point(prefab);
    }

    /// <summary>
    /// Spawns a random item of that type, outside the limits (rewards and powers).
    /// </summary>
    public GameObject spawn_random_item_of_type(ItemBase.ItemType item_type)
    {
        // Coins use the same level and chance draw as special items, and the chosen coin is then
        // spawned by its value; prizes and puzzle pieces are left to their managers.
        switch (item_type)
        {
            case ItemBase.ItemType.ITEM_COIN:
            {
                ItemBase coin = choose_weighted_by_level(new List<ItemBase>(m_coins));
                return coin ? spawn_coin(coin.get_item_identifier(), false) : null;
            }
            case ItemBase.ItemType.ITEM_PRIZE:
            {
                CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
                return collection_set_manager ? collection_set_manager.create_random_prize(false, false) : null;
            }
            case ItemBase.ItemType.ITEM_PUZZLE:
            {
                PuzzleManager puzzle_manager = PuzzleManager.get_instance();
                return puzzle_manager ? puzzle_manager.spawn_puzzle_piece(false) : null;
            }
            case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                return spawn_special_item(-1, false);
            default:
                Debug.LogWarning("spawn_random_item_of_type: cannot spawn items of type " + item_type);
                return null;
        }
    }

    // An item the player's level unlocks, drawn with the weight of its percent chance.
    private ItemBase choose_weighted_by_level(List<ItemBase> items)
    {
        Player player = Player.get_instance();
        // Without a player every item counts as unlocked, since no level is above int.MaxValue.
        int level = player ? player.get_current_level() : int.MaxValue;

        int total_weight = 0;
        foreach (ItemBase item in items)
        {
            if (item && level >= item.get_level_unlocked())
            {
                // Negative chances count as 0.
                total_weight += Mathf.Max(item.get_percent_chance(), 0);
            }
        }

        // When no unlocked item has a positive chance, the first unlocked item is returned, and
        // null when none is unlocked.
        if (total_weight <= 0)
        {
            foreach (ItemBase item in items)
            {
                if (item && level >= item.get_level_unlocked())
                {
                    return item;
                }
            }
            return null;
        }

        // Range(0, total) never returns total, so the draw lands on an item. Example: unlocked
        // chances 50, 30, 20 give 100; a draw of 65 passes the first (65 − 50 = 15), then 15 < 30
        // picks the second.
        int random_number = UnityEngine.Random.Range(0, total_weight);
        foreach (ItemBase item in items)
        {
            if (item && level >= item.get_level_unlocked())
            {
                int weight = Mathf.Max(item.get_percent_chance(), 0);
                if (random_number < weight)
                {
                    return item;
                }
                random_number -= weight;
            }
        }
        return null;
    }

    private GameObject spawn_at_drop_point(ItemBase prefab)
    {
        if (!prefab)
        {
            Debug.LogError("Spawner asked to spawn a missing prefab!");
            return null;
        }

        // A random turn about the vertical axis, applied on top of the prefab's own rotation.
        Quaternion rotation = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f) * prefab.transform.rotation;
        return spawn(prefab, get_drop_position(), rotation);
    }

    private Vector3 get_drop_position()
    {
        Vector3 center = m_spawn_point ? m_spawn_point.position : transform.position;
        return center + new Vector3(
            UnityEngine.Random.Range(-m_spawn_area.x, m_spawn_area.x),
            UnityEngine.Random.Range(-m_spawn_area.y, m_spawn_area.y),
            UnityEngine.Random.Range(-m_spawn_area.z, m_spawn_area.z));
    }

    // Puts an item of that prefab (from the pools when there is one) at that place in the world, in the machine.
    private GameObject spawn(ItemBase prefab, Vector3 position, Quaternion rotation)
    {
        // A pooled item keeps its entry in m_prefab_of_item, so only new clones are recorded
        // below.
        ItemBase item = take_from_pool(prefab);
        if (!item)
        {
            GameObject clone = (GameObject)Instantiate(prefab.gameObject, position, rotation);
            item = clone.GetComponent<ItemBase>();
            if (!item)
            {
                Debug.LogError("Prefab " + prefab.name + " has no ItemBase!");
                Destroy(clone);
                return null;
            }
            m_prefab_of_item[item] = prefab;
        }

        // Position and rotation are set again because a pooled item still has the ones it had when
        // it was put away.
        item.transform.parent = transform;
        item.transform.position = position;
        item.transform.rotation = rotation;
        item.gameObject.SetActive(true);
        set_physics_enabled(item, true);
        item.set_can_be_redeemed(true);

        // The item is appended and given its node, which remove_object_from_list uses to unlink it
        // without a search.
        item.init(m_spawned_objects.AddLast(item), m_time_to_turn_on_collision);
        return item.gameObject;
    }

    private ItemBase take_from_pool(ItemBase prefab)
    {
        // Only coins and special items are pooled; every other type always gets a new clone.
        List<ItemBase> pool = prefab.get_item_type() == ItemBase.ItemType.ITEM_COIN ? m_coin_pool
                            : prefab.get_item_type() == ItemBase.ItemType.ITEM_SPECIAL_ITEM ? m_gem_pool
                            : null;
        if (pool == null)
        {
            return null;
        }

        // Walks backwards so RemoveAt does not shift entries still to be visited; destroyed
        // entries are dropped along the way.
        for (int i = pool.Count - 1; i >= 0; --i)
        {
            ItemBase pooled = pool[i];
            if (!pooled)
            {
                pool.RemoveAt(i);
                continue;
            }

            ItemBase pooled_prefab;
            if (m_prefab_of_item.TryGetValue(pooled, out pooled_prefab) && pooled_prefab == prefab)
            {
                pool.RemoveAt(i);
                return pooled;
            }
        }
        return null;
    }

    //==================================================================================
    //=============================== REMOVING AND POOLS ===============================
    //==================================================================================

    public void remove_object_from_list(ItemBase item)
    {
        // The (object) test stops only a true null, so a destroyed item is still unlinked.
        if ((object)item == null)
        {
            return;
        }

        LinkedListNode<ItemBase> node = item.get_node_reference();
        // The item's node is used only if it belongs to this list; otherwise a linear Remove by
        // value runs, which does nothing if the item is absent.
        if (node != null && node.List == m_spawned_objects)
        {
            m_spawned_objects.Remove(node);
        }
        else
        {
            m_spawned_objects.Remove(item);
        }
        item.set_reference(null);
    }

    public void return_coin_to_pool(ItemBase item, bool remove_from_list)
    {
        return_to_pool(item, m_coin_pool, remove_from_list);
    }

    public void return_gem_to_pool(ItemBase item, bool remove_from_list)
    {
        return_to_pool(item, m_gem_pool, remove_from_list);
    }

    private void return_to_pool(ItemBase item, List<ItemBase> pool, bool remove_from_list)
    {
        if (!item)
        {
            return;
        }

        if (remove_from_list)
        {
            remove_object_from_list(item);
        }

        if (!m_prefab_of_item.ContainsKey(item))
        {
            // Not one of ours: nothing to reuse it as.
            destroy_object(item, false);
            return;
        }

        // Put away inactive under the Spawner, with magnet pull off and scale and collision reset,
        // so take_from_pool can hand it out as new; spawn turns its physics back on.
        item.gameObject.SetActive(false);
        item.transform.parent = transform;
        item.set_magnet_pull(false);
        item.reset_scale_and_collision_immediate();

        Rigidbody body = item.GetComponent<Rigidbody>();
        if (body)
        {
            body.velocity = Vector3.zero;
        }

        // An item returned twice is pooled only once.
        if (!pool.Contains(item))
        {
            pool.Add(item);
        }
    }

    public void destroy_object(ItemBase item, bool remove_from_list)
    {
        // A destroyed item still loses its list entry and prefab record; only the Destroy call
        // needs a live object.
        if ((object)item == null)
        {
            return;
        }

        if (remove_from_list)
        {
            remove_object_from_list(item);
        }

        m_prefab_of_item.Remove(item);
        if (item)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Takes out of the machine every item of the types asked for: coins and special items go back to their pools, prizes and puzzle pieces are destroyed.
    /// </summary>
    public void destroy_all(bool coins, bool special_items = false, bool prizes = false, bool puzzle_pieces = false)
    {
        remove_destroyed_objects();

        // Works on a copy, because pooling or destroying an item removes it from m_spawned_objects
        // during the loop.
        List<ItemBase> items = new List<ItemBase>(m_spawned_objects);
        foreach (ItemBase item in items)
        {
            // Items of any other type stay in the machine.
            switch (item.get_item_type())
            {
                case ItemBase.ItemType.ITEM_COIN:
                    if (coins)
                    {
                        return_coin_to_pool(item, true);
                    }
                    break;
                case ItemBase.ItemType.ITEM_SPECIAL_ITEM:
                    if (special_items)
                    {
                        return_gem_to_pool(item, true);
                    }
                    break;
                case ItemBase.ItemType.ITEM_PRIZE:
                    if (prizes)
                    {
                        destroy_object(item, true);
                    }
                    break;
                case ItemBase.ItemType.ITEM_PUZZLE:
                    if (puzzle_pieces)
                    {
                        destroy_object(item, true);
                    }
                    break;
            }
        }
    }

    private void remove_destroyed_objects()
    {
        // A manual walk that reads next before removing, since removing from a LinkedList inside
        // foreach throws.
        LinkedListNode<ItemBase> node = m_spawned_objects.First;
        while (node != null)
        {
            LinkedListNode<ItemBase> next = node.Next;
            if (!node.Value)
            {
                m_prefab_of_item.Remove(node.Value);
                m_spawned_objects.Remove(node);
            }
            node = next;
        }
    }

    //==================================================================================
    //========================== MOVING THE ITEMS IN THE MACHINE =======================
    //==================================================================================

    /// <summary>
    /// Drops an item that left the machine (or got stuck) again from the spawn area.
    /// </summary>
    public void reset_object_position(ItemBase item)
    {
        if (!item)
        {
            return;
        }

        // Only the position is redrawn; the rotation stays and the velocity is zeroed below.
        item.transform.parent = transform;
        item.transform.position = get_drop_position();

        Rigidbody body = item.GetComponent<Rigidbody>();
        if (body)
        {
            body.velocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Turns the physics, the colliders and the redeeming of every item in the machine on or off.
    /// </summary>
    public void set_all_objects_interactive(bool interactive)
    {
        remove_destroyed_objects();
        foreach (ItemBase item in m_spawned_objects)
        {
            set_physics_enabled(item, interactive);
            item.set_can_be_redeemed(interactive);
            // Magnet pull is turned off only when interactivity goes off; turning it on leaves the
            // pull as it is.
            if (!interactive)
            {
                item.set_magnet_pull(false);
            }
        }
    }

    public void set_all_objects_redeemable(bool redeemable)
    {
        remove_destroyed_objects();
        foreach (ItemBase item in m_spawned_objects)
        {
            item.set_can_be_redeemed(redeemable);
        }
    }

    private void set_physics_enabled(ItemBase item, bool physics_enabled)
    {
        Rigidbody body = item.GetComponent<Rigidbody>();
        if (body)
        {
            // A kinematic body takes no forces; every collider in the children, inactive ones too,
            // is switched with it.
            body.isKinematic = !physics_enabled;
            body.velocity = Vector3.zero;
        }

        foreach (Collider item_collider in item.GetComponentsInChildren<Collider>(true))
        {
            item_collider.enabled = physics_enabled;
        }
    }

    /// <summary>
    /// Drops every item in the machine again from the spawn area, one after another, with its physics on.
    /// </summary>
    public void reset_instantiated_objects()
    {
        // A call made while a reset is running is ignored; the flag clears after the last item.
        if (!m_reset_instantiated_objects_running)
        {
            m_reset_instantiated_objects_running = true;
            StartCoroutine(reset_instantiated_objects_coroutine());
        }
    }

    public bool get_reset_instantiated_objects_running()
    {
        return m_reset_instantiated_objects_running;
    }

    private IEnumerator reset_instantiated_objects_coroutine()
    {
        remove_destroyed_objects();
        // A copy, because the list can change between the yields below.
        List<ItemBase> items = new List<ItemBase>(m_spawned_objects);
        foreach (ItemBase item in items)
        {
            if (!item)
            {
                continue;
            }

            reset_object_position(item);
            item.transform.rotation = Quaternion.Euler(0.0f, UnityEngine.Random.Range(0.0f, 360.0f), 0.0f);
            set_physics_enabled(item, true);

            yield return new WaitForSeconds(m_time_between_reset_objects);
        }
        m_reset_instantiated_objects_running = false;
    }

    /// <summary>
    /// Pushes the items in the machine within the radius away from the position, the harder the closer; lift moves the centre of the push down, so items fly up.
    /// </summary>
    public void cause_explosion_to_spawned_objects(float force, Vector3 position, float radius, float lift)
    {
        remove_destroyed_objects();

        // Example: with lift 1 the centre sits 1 below the position, so an item level with it and
        // 1 away sideways is pushed along (1, 1, 0), at 45 degrees upwards.
        Vector3 push_center = position - Vector3.up * lift;
        foreach (ItemBase item in m_spawned_objects)
        {
            Rigidbody body = item.GetComponent<Rigidbody>();
            // Kinematic or inactive items are skipped, so a machine made non-interactive is not
            // pushed.
            if (!body || body.isKinematic || !item.gameObject.activeInHierarchy)
            {
                continue;
            }

            // The radius is measured from the position itself, not from the lowered centre.
            float distance = (item.transform.position - position).magnitude;
            if (distance > radius)
            {
                continue;
            }

            Vector3 direction = item.transform.position - push_center;
            direction = direction.sqrMagnitude > 0.0f ? direction.normalized : Vector3.up;
            // Linear falloff from full force at the position to none at the radius: radius 4 and
            // distance 1 give 0.75. A radius of 0 reaches only items exactly at the position, at
            // full force.
            float falloff = radius > 0.0f ? 1.0f - distance / radius : 1.0f;
            body.AddForce(direction * force * falloff);
        }
    }

    //==================================================================================
    //==================================== LAYOUT ======================================
    //==================================================================================

    private class LayoutRecord
    {
        /// <summary>
        /// One saved line of the layout file, with its fields in file order.
        /// </summary>
        public ItemBase.ItemType item_type;
        public int collection_id;
        public int item_id;
        public string prefab_name;
        public Vector3 position;
        public Quaternion rotation;
    }

    public void load_initial_layout()
    {
        foreach (LayoutItem layout_item in m_initial_layout)
        {
            if (layout_item == null || !layout_item.prefab)
            {
                continue;
            }

            // Spawned at the Spawner, then placed in local space, because the first layout is
            // given relative to the Spawner.
            GameObject spawned = spawn(layout_item.prefab, transform.position, transform.rotation);
            if (spawned)
            {
                spawned.transform.localPosition = layout_item.position;
                spawned.transform.localRotation = Quaternion.Euler(layout_item.rotation);
            }
        }
    }

    /// <summary>
    /// On the very first start, deletes the layouts a former install may have left.
    /// </summary>
    public void check_and_delete_files()
    {
        string folder = Application.persistentDataPath;
        if (!Directory.Exists(folder))
        {
            return;
        }

        foreach (string path in Directory.GetFiles(folder, LAYOUT_FILE_PREFIX + "*" + LAYOUT_FILE_EXTENSION))
        {
            // A file that cannot be deleted is logged and skipped; the rest are still tried.
            try
            {
                File.Delete(path);
            }
            catch (IOException e)
            {
                Debug.LogWarning("Spawner: could not delete " + Path.GetFileName(path) + ": " + e.Message);
            }
        }
    }

    public void save_instance_data(int scene)
    {
        remove_destroyed_objects();

        List<string> lines = new List<string>();
        lines.Add(LAYOUT_FILE_VERSION);
        foreach (ItemBase item in m_spawned_objects)
        {
            ItemBase prefab;
            // The name of the prefab the item came from, else the item's own name.
            string prefab_name = m_prefab_of_item.TryGetValue(item, out prefab) && prefab ? prefab.name : item.name;
            Vector3 position = item.transform.position;
            Quaternion rotation = item.transform.rotation;

            // Eleven tab-separated fields: type number, collection id, item id, escaped prefab
            // name, world position x y z, rotation x y z w. Escaping keeps a tab in a name from
            // splitting the line; invariant culture keeps a decimal comma out of the numbers.
            lines.Add(string.Join("\t", new string[] {
                ((int)item.get_item_type()).ToString(CultureInfo.InvariantCulture),
                item.get_collection_identifier().ToString(CultureInfo.InvariantCulture),
                item.get_item_identifier().ToString(CultureInfo.InvariantCulture),
                Uri.EscapeDataString(prefab_name),
                float_to_string(position.x), float_to_string(position.y), float_to_string(position.z),
                float_to_string(rotation.x), float_to_string(rotation.y), float_to_string(rotation.z), float_to_string(rotation.w)
            }));
        }

        try
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(get_layout_file_path(scene), lines);
        }
        catch (IOException e)
        {
            Debug.LogError("Spawner: could not save the layout of scene " + scene + ": " + e.Message);
        }
    }

    /// <summary>
    /// Fills the machine with its saved layout, or with its first layout on the very first start or when none was saved.
    /// </summary>
    public void load_instance_data(int scene, int number_of_runs)
    {
        // A run count of 0 or less skips the file and loads the first layout.
        List<LayoutRecord> records = number_of_runs > 0 ? read_layout_file(scene) : null;

        if (records == null)
        {
            load_initial_layout();
        }
        else
        {
            foreach (LayoutRecord record in records)
            {
                // A record with no matching prefab is logged and skipped; the others still load.
                ItemBase prefab = find_prefab(record);
                if (prefab)
                {
                    // The saved world position and rotation; spawn puts the item back under the
                    // Spawner.
                    spawn(prefab, record.position, record.rotation);
                }
                else
                {
                    Debug.LogWarning("Spawner: no prefab for the saved item " + record.prefab_name + " (" + record.item_type + ", " + record.collection_id + ", " + record.item_id + ")");
                }
            }
        }

        m_layout_scene = scene;
    }

    private static string get_layout_file_path(int scene)
    {
        return Path.Combine(Application.persistentDataPath, LAYOUT_FILE_PREFIX + scene + LAYOUT_FILE_EXTENSION);
    }

    // The saved layout of that scene, or null when there is none or it cannot be read.
    private static List<LayoutRecord> read_layout_file(int scene)
    {
        string path = get_layout_file_path(scene);
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            string[] lines = File.ReadAllLines(path);
            // An empty file or a different version line falls back to the first layout.
            if (lines.Length == 0 || lines[0] != LAYOUT_FILE_VERSION)
            {
                Debug.LogWarning("Spawner: the saved layout of scene " + scene + " has an unknown version, the first layout is used");
                return null;
            }

            List<LayoutRecord> records = new List<LayoutRecord>();
            for (int i = 1; i < lines.Length; ++i)
            {
                // Blank lines, such as a trailing one, are skipped.
                if (lines[i].Length == 0)
                {
                    continue;
                }

                string[] parts = lines[i].Split('\t');
                // A line with the wrong number of fields makes the whole file count as unreadable,
                // not just that line.
                if (parts.Length != 11)
                {
                    throw new FormatException("line " + (i + 1) + " has " + parts.Length + " fields");
                }

                LayoutRecord record = new LayoutRecord();
                record.item_type = (ItemBase.ItemType)int.Parse(parts[0], CultureInfo.InvariantCulture);
                record.collection_id = int.Parse(parts[1], CultureInfo.InvariantCulture);
                record.item_id = int.Parse(parts[2], CultureInfo.InvariantCulture);
                record.prefab_name = Uri.UnescapeDataString(parts[3]);
                record.position = new Vector3(string_to_float(parts[4]), string_to_float(parts[5]), string_to_float(parts[6]));
                record.rotation = new Quaternion(string_to_float(parts[7]), string_to_float(parts[8]), string_to_float(parts[9]), string_to_float(parts[10]));
                records.Add(record);
            }
            return records;
        }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is IOException)
        {
            Debug.LogWarning("Spawner: the saved layout of scene " + scene + " is unreadable, the first layout is used: " + e.Message);
            return null;
        }
    }

    // The prefab of a saved item: one of the same type and identifiers among the prefabs this machine knows, by preference of the same name.
    private ItemBase find_prefab(LayoutRecord record)
    {
        ItemBase same_identifiers = null;
        // A prefab named like the record wins at once; otherwise the first one with the same type
        // and identifiers is used, and null when none matches.
        foreach (ItemBase prefab in get_known_prefabs(record.item_type, record.collection_id))
        {
            if (prefab && prefab.is_correct_item(record.item_type, record.collection_id, record.item_id))
            {
                if (prefab.name == record.prefab_name)
                {
                    return prefab;
                }
                if (!same_identifiers)
                {
                    same_identifiers = prefab;
                }
            }
        }
        return same_identifiers;
    }

    /// <summary>
    /// Yields coins, special items, first-layout prefabs and remembered prefabs for every record,
    /// then the prizes of the set with that collection id or the pieces of the puzzle root at that
    /// index; it can yield nulls, which find_prefab skips.
    /// </summary>
    private IEnumerable<ItemBase> get_known_prefabs(ItemBase.ItemType item_type, int collection_id)
    {
        foreach (ItemBase coin in m_coins)
        {
            yield return coin;
        }

        foreach (GameObject special_item in m_special_items)
        {
            if (special_item)
            {
                yield return special_item.GetComponent<ItemBase>();
            }
        }

        foreach (LayoutItem layout_item in m_initial_layout)
        {
            if (layout_item != null)
            {
                yield return layout_item.prefab;
            }
        }

        foreach (ItemBase prefab in m_known_prefabs)
        {
            yield return prefab;
        }

        if (item_type == ItemBase.ItemType.ITEM_PRIZE)
        {
            CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
            CollectionSet[] collection_sets = collection_set_manager ? collection_set_manager.get_collection_sets() : null;
            if (collection_sets != null)
            {
                foreach (CollectionSet collection_set in collection_sets)
                {
                    if (collection_set && collection_set.get_identifier() == collection_id)
                    {
                        foreach (Prize prize in collection_set.get_prizes())
                        {
                            if (prize)
                            {
                                yield return prize.get_item();
                            }
                        }
                    }
                }
            }
        }
        else if (item_type == ItemBase.ItemType.ITEM_PUZZLE)
        {
            PuzzleManager puzzle_manager = PuzzleManager.get_instance();
            PuzzleManager.PuzzleRootDefinition puzzle_root = puzzle_manager ? puzzle_manager.get_puzzle_root_with_index(collection_id) : null;
            if (puzzle_root != null && puzzle_root.puzzle_pieces != null)
            {
                foreach (PuzzlePiece puzzle_piece in puzzle_root.puzzle_pieces)
                {
                    if (puzzle_piece)
                    {
                        yield return puzzle_piece.get_item_base();
                    }
                }
            }
        }
    }

    private static string float_to_string(float value)
    {
        // The "R" format round-trips the float, so a saved position reads back to the same value.
        return value.ToString("R", CultureInfo.InvariantCulture);
    }

    private static float string_to_float(string text)
    {
        return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
