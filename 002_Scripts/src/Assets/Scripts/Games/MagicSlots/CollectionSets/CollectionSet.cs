/*
 * A Unity component that groups its child Prize components into one collection set and tracks how
 * many complete sets the player holds (the tier). It also handles trading a tier in for a bonus
 * level and rank progress. init gathers and sorts the prizes and must run first, because tier,
 * lookup, trade-in and save methods all read m_prizes. trade_in_tier removes one of each prize,
 * activates the associated bonus, advances the trade-in level and rank, and then starts a
 * coroutine that animates the displayed rank percentage toward its new value. Saving and loading
 * key the state per scene under "CS" plus the identifier, and loading first migrates version-0
 * keys that were stored under the set's name.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Enumerating a set yields one entry per rarity value, from 0 through VERY_RARE, each being the
/// first prize of that rarity or null.
/// </summary>
public class CollectionSet : MonoBehaviour, IEnumerable, ISortable {
  /// <summary>
  /// tier_delta is the new tier minus the previous cached tier, so 3 falling to 2 reports -1.
  /// </summary>
  public delegate void TierValueChangedDelegate(int identifier, string tier_name, int new_tier, int tier_delta);

  /// <summary>
  /// Static, so one subscriber hears trade-ins from every set.
  /// </summary>
  public delegate void TierTradedInDelegate(string prizeline_name, int new_tier, int times_traded_in);

  public delegate void IntValueChangedHandler(int new_value);

  /// <summary>
  /// trade_in_tier passes these as rank index, level within the rank, and the rank's maximum level.
  /// </summary>
  public delegate void Int3ValueChangedHandler(int new_value, int new_value2, int new_value3);

  public const int COLLECTION_SIZE = 5;

  #region Collection Set Parameters

  [SerializeField] private string m_name                  = "Default Collection Set name";
  [SerializeField] private BonusItem m_associated_bonus;
  [SerializeField] private Transform         m_prize_screen_arrangement_prefab;
  [SerializeField] private bool              m_is_light_set;
  [SerializeField] private int               m_display_priority;
  [SerializeField] private ResourceID        m_prize_screen_arrangement_resource_id      = null;
  [SerializeField] private ResourceID        m_prize_screen_trade_in_reward_info_resource_id      = null;
  /// <summary>
  /// Used only by the version-0 save migration as the old key name, when non-empty.
  /// </summary>
  [SerializeField] private string            m_fix_name                  = string.Empty;
  /// <summary>
  /// Key passed to ABVariables to read this set's unlock level in init.
  /// </summary>
  [SerializeField] private string            m_variable_name             = string.Empty;
  public bool                                m_enable_rank_texture       = true;

  #endregion

  #region State Variables

  /// <summary>
  /// Null until init; afterwards sorted by ascending rarity, so index 0 holds the lowest rarity.
  /// </summary>
  private Prize[] m_prizes;

  /// <summary>
  /// Stays -1 until init and forms the internal save name, e.g. id 3 gives "CS3".
  /// </summary>
  private int m_identifier                 = -1;
  /// <summary>
  /// Last value from calc_current_tier; only refresh_tier updates it, and current_tier and
  /// trade_in_tier read it.
  /// </summary>
  private int m_cached_tier                = 0;
  private int m_trade_in_bonus_level       = 0;
  private int m_current_rank_index         = 0;
  /// <summary>
  /// Counts trade-ins within the current rank; m_current_rank_max is the count that fills the rank.
  /// </summary>
  private int m_current_rank_level         = 0;
  private int m_current_rank_max           = 0;
  /// <summary>
  /// Stays -1 unless init reads a value, and -1 lets any player level count as unlocked.
  /// </summary>
  private int m_level_unlocked             = -1;

  /// <summary>
  /// Capped at the manager's trade-in rank cap when saved and when loaded.
  /// </summary>
  public int NumTimesTradedIn { get; private set; }

  public bool TradeInPulseActive { get; set; }

  // SAVE BLOCK
  private const int COLLECTION_SET_SAVE_VERSION = 1;

  #endregion

  public string DisplayName {
    get {
      return this.m_name;
    }
  }

	public string UniqueID {
		get {
			return this.m_identifier.ToString();
		}
	}

  public int SortWeight
  {
    get
    {
      // Locked sets add 100, so priority 5 weighs 5 when unlocked and 105 when locked.
      return this.m_display_priority + ( is_collection_set_unlocked() ? 0 : 100 );
    }
  }

  /// <summary>
  /// The true percent of the current rank, which the displayed percent below animates toward.
  /// </summary>
  private float m_current_trade_in_percent         = 0.0f;
  private float m_current_trade_in_display_percent = 0.0f;
  /// <summary>
  /// Set while update_display_percent_coroutine runs; clearing it makes a running loop exit at its
  /// next step.
  /// </summary>
  private bool m_update_display_percent_lock       = false;
  /// <summary>
  /// When true, the display first rolls up to 100 and then restarts at 0 in the new rank.
  /// </summary>
  private bool m_check_for_new_target              = false;
  private float m_update_target                    = 0.0f;

  private string m_current_display_trade_in_rank                 = "";
  public event System.Action on_trade_in_rank_updated_event;

  public event TierValueChangedDelegate on_tier_value_changed_event;
  public static event TierTradedInDelegate on_tier_traded_in_event;
  private event IntValueChangedHandler m_trade_in_level_changed;
  private event Int3ValueChangedHandler m_trade_in_rank_changed;

  public void init(int id) {
    m_identifier    = id;

    m_prizes = this.gameObject.GetComponentsInChildren<Prize>(true);
    // Orders prizes by rarity so index lookups follow the same order.
    Array.Sort( m_prizes, (Prize p1, Prize p2) => p1.get_rarity_type().CompareTo(p2.get_rarity_type()) );

    for (int i = 0; i < m_prizes.Length; ++i) {
      if ( m_prizes[i] ) {
        m_prizes[i].init(this);
      }
    }
    // The unlock level is read only when the lowest-rarity prize exists and has an item.
    if ( m_prizes.Length > 0 && m_prizes[0] && m_prizes[0].get_item() ) {
      m_level_unlocked = ABVariables.get_prizeline_level_unlocked( m_variable_name );
    }
  }

  public Transform get_prize_screen_arrangement_copy() {
    if ( m_prize_screen_arrangement_prefab == null ) {
      UnityEngine.Debug.LogError("Attempted to produce a copy of a null prefab reference!");
      return null;
    }
    // Each call creates a new instance.
    return Instantiate(m_prize_screen_arrangement_prefab);
  }

  public bool is_light() {
    return m_is_light_set;
  }

  public string get_name() {
    return this.m_name;
  }

  public string get_internal_name() {
    return ("CS" + m_identifier);
  }

  public int get_identifier() {
    return m_identifier;
  }

  public BonusItem get_associated_bonus() {
    return m_associated_bonus;
  }

  public BonusManager.BonusTypes get_associated_bonus_type() {
    if (m_associated_bonus == null) {
      UnityEngine.Debug.LogError("Bonus Type for Collection Type was not set properly!");
    }

    return m_associated_bonus.get_bonus_type();
  }

  public Prize[] get_prizes() {
    return m_prizes;
  }

  /// <summary>
  /// Walks rarity values as integers starting at -1, so the first MoveNext lands on 0 and the last
  /// true result is VERY_RARE.
  /// </summary>
  private class RarityEnumerator : IEnumerator {
    private CollectionSet m_set_instance;
    private CollectionSetManager.RarityTypes m_current_rarity = (CollectionSetManager.RarityTypes) (-1);
    public RarityEnumerator(CollectionSet set_instance) {
      m_set_instance = set_instance;
    }

    public bool MoveNext() {
      this.m_current_rarity = (CollectionSetManager.RarityTypes) ((int) m_current_rarity + 1);
      return ( (int) m_current_rarity <= (int) CollectionSetManager.RarityTypes.VERY_RARE );
    }

    public void Reset() {
      this.m_current_rarity = (CollectionSetManager.RarityTypes) (-1);
    }

    public object Current {
      get {
        return m_set_instance.find_prize_with_rarity(m_current_rarity);
      }
    }
  }

  /// <summary>
  /// GetEnumerator hands out and resets this one instance, so all callers share its position.
  /// </summary>
  private RarityEnumerator m_rarity_enumerator_instance;

  public void register_trade_in_level_changed_handler(IntValueChangedHandler cb) {
    this.m_trade_in_level_changed += cb;
  }

  public void unregister_trade_in_level_changed_handler(IntValueChangedHandler cb) {
    this.m_trade_in_level_changed -= cb;
  }

  public void register_trade_in_rank_changed_handler( Int3ValueChangedHandler cb ) {
    this.m_trade_in_rank_changed += cb;
  }

  public int current_tier() {
    return m_cached_tier;
  }

  public int current_trade_in_level() {
    return m_trade_in_bonus_level;
  }

  /// <summary>
  /// Listeners hear only real changes, with the delta computed before the cache is overwritten.
  /// </summary>
  public void refresh_tier() {
    int tier = calc_current_tier();
    if (m_cached_tier != tier) {
      int tier_delta = tier - m_cached_tier;
      m_cached_tier = tier;

      if (on_tier_value_changed_event != null) {
        on_tier_value_changed_event( m_identifier, m_name, tier, tier_delta );
      }
    }
  }

  /// <summary>
  /// The tier is the lowest collected count among non-null prizes, i.e. the number of complete
  /// sets; counts 4,2,3,2,5 give 2.
  /// </summary>
  private int calc_current_tier() {
    if (m_prizes.Length <= 0) {
      Debug.LogError("No prizes in collection set!");
      return 0;
    }

    int tier = Int32.MaxValue;
    foreach (Prize prize in m_prizes) {
      if ( ! prize ) {
        continue;
      }

      if (prize.get_num_collected() < tier) {
        tier = prize.get_num_collected();
      }
    }

    // This happens if enumerating the prizes is not usable
    // In this case, the code will always return 0
    if (tier == Int32.MaxValue) {
      return 0;
    }

    return tier;
  }

  /// <summary>
  /// Only the first prize of the matching rarity is incremented, and the cached tier is unchanged
  /// until refresh_tier runs.
  /// </summary>
  public void increment_prize_collected( CollectionSetManager.RarityTypes prize_rarity, int amount ) {
    foreach (Prize prize in m_prizes) {
      if (prize.get_rarity_type() == prize_rarity) {
        prize.increment_num_collected(amount);
        return;
      }
    }

    Debug.LogError("increment_prize_collected Prize not found: " + this.get_name() + "::" + prize_rarity);
  }

  public Prize find_random_prize() {
    // Rolls a rarity, then returns the first prize with that rarity, or null when none matches.
    CollectionSetManager.RarityTypes rarity_type = CollectionSetManager.compute_rarity_type();

    foreach( Prize prize in m_prizes ) {
      if ( ! prize ) {
        continue;
      } else if ( prize.get_rarity_type() == rarity_type ) {
        return prize;
      }
    }

    return null;
  }

  public void trade_in_tier() {
    // Checks the cached tier, so refresh_tier must have run after prizes were collected.
    if ( current_tier() <= 0 ) {
      return;
    }
    this.decrement_tier();

    if ( m_associated_bonus ) {
      // The bonus fires at the level held before this trade-in raises it.
      m_associated_bonus.activate_bonus(m_trade_in_bonus_level);
    }
    NumTimesTradedIn++;
    if ( on_tier_traded_in_event != null ) {
      on_tier_traded_in_event( this.m_name, this.current_tier(), NumTimesTradedIn );
    }

    const int MAX_DELTA = 1;
    // Level rises by one but stops below the bonus's tier count; with 4 tiers, level 2 becomes 3
    // and level 3 stays 3.
    int new_trade_in_level = Mathf.Min( m_trade_in_bonus_level + MAX_DELTA, this.get_max_trade_in_level() - 1 );
    // The handler hears the new level before it is stored.
    if ( m_trade_in_bonus_level != new_trade_in_level && m_trade_in_level_changed != null ) {
      m_trade_in_level_changed(new_trade_in_level);
    }
    set_current_trade_in_level(new_trade_in_level);

    // With level 4 of max 5, the new level is 5, which equals max, so an advance to the next rank
    // is attempted.
    int new_rank_level = Mathf.Min( m_current_rank_level + MAX_DELTA, m_current_rank_max );
    if ( new_rank_level == m_current_rank_max ) {
      CollectionSetManager cset_mgr = CollectionSetManager.get_instance();
      // The manager may move the index and always assigns the out max; on success the level
      // restarts at 0.
      if ( cset_mgr && cset_mgr.try_advancing_rank(ref m_current_rank_index, out m_current_rank_max) ) {
        new_rank_level = 0;
        if ( m_trade_in_rank_changed != null ) {
          m_current_rank_level = new_rank_level;
          m_trade_in_rank_changed( 
            m_current_rank_index, 
            new_rank_level, 
            m_current_rank_max  
          );
        }
      }
    }

    // After an advance with listeners the stored level is already 0, so they are not told twice;
    // otherwise the else branch stores it.
    if ( new_rank_level != m_current_rank_level && m_trade_in_rank_changed != null ) {
      m_current_rank_level = new_rank_level;
      m_trade_in_rank_changed( 
        m_current_rank_index, 
        new_rank_level, 
        m_current_rank_max  
      );
    } else {
      m_current_rank_level = new_rank_level;
    }

    // Level 2 of max 5 gives 40 percent.
    m_current_trade_in_percent = ( (float) m_current_rank_level / (float) m_current_rank_max ) * 100.0f;
    // A coroutine already running for this set is adjusted through the lock instead of animating
    // in parallel.
    StartCoroutine( update_display_percent_coroutine() );
  }

  public string get_trade_in_rank() {
    return m_current_display_trade_in_rank;
  }

  public string get_trade_in_rank_display_string() {
    return m_current_display_trade_in_rank + " (" + get_trade_in_display_percentage() + "%)";
  }

  /// <summary>
  /// Jumps the display straight to the true percent and clears the lock so a running animation
  /// stops, then refreshes the rank name and roll speed.
  /// </summary>
  public void update_display_percentage() {
    m_update_display_percent_lock = false;
    m_current_trade_in_display_percent = m_current_trade_in_percent;
    
    CollectionSetManager cset_mgr = CollectionSetManager.get_instance();
    if ( cset_mgr ) {
      m_roll_delta = cset_mgr.get_rank_roll_delta( m_current_rank_index );
      m_current_display_trade_in_rank = cset_mgr.get_rank_name( m_current_rank_index );

    }
    if ( on_trade_in_rank_updated_event != null ) {
      on_trade_in_rank_updated_event();
    }
  }

  private string get_trade_in_display_percentage() {
    // Pads to two digits, so 7.9 shows "07" and 100 shows "100".
    return ( Mathf.FloorToInt( m_current_trade_in_display_percent ).ToString("00") );
  }

  public int get_trade_in_percentage() {
    return Mathf.FloorToInt( m_current_trade_in_display_percent );
  }

  public ResourceID get_display_prize_arrangement() {
    return m_prize_screen_arrangement_resource_id;
  }

  public ResourceID get_display_trade_in_reward() {
    return m_prize_screen_trade_in_reward_info_resource_id;
  }

  /// <summary>
  /// Percent per second that the displayed value rises, taken from the manager for the current
  /// rank.
  /// </summary>
  private float m_roll_delta = 0.0f;
  private IEnumerator update_display_percent_coroutine() {
    // On a second call during an animation, a lower new percent (as after a rank reset) lowers the
    // running target; otherwise the rollover flag is set.
    if ( this.m_update_display_percent_lock ) {
      if ( m_update_target > m_current_trade_in_percent ) {
        m_update_target = m_current_trade_in_percent;
      } else {
        m_check_for_new_target = true;
      }
      yield break;
    }

    m_update_display_percent_lock = true;
    CollectionSetManager cset_mgr = CollectionSetManager.get_instance();
    if ( cset_mgr ) {
      // A percent at or below 0.5 means the rank just reset, so display 80 rolls to 100 and then
      // restarts from 0 toward the new percent.
      m_check_for_new_target = ( m_current_trade_in_percent <= 0.5f );
      m_update_target = ( m_check_for_new_target ) ? 100.0f : m_current_trade_in_percent;
      while ( m_current_trade_in_display_percent < m_update_target ) {
        if ( ! m_update_display_percent_lock ) 
        {
          yield break;
        }
        
        // Scaling by frame time keeps speed steady; a delta of 50 over 0.02 seconds adds 1
        // percent.
        m_current_trade_in_display_percent += ( m_roll_delta * Time.deltaTime );
        // At 100 the display switches to the new rank's name and speed and restarts from 0.
        if ( m_check_for_new_target && m_current_trade_in_display_percent >= 100.0f ) {
          m_current_display_trade_in_rank = cset_mgr.get_rank_name( m_current_rank_index );
          m_roll_delta = cset_mgr.get_rank_roll_delta( m_current_rank_index );

          m_update_target = m_current_trade_in_percent;
          m_current_trade_in_display_percent = 0.0f;
          m_check_for_new_target = false;
        }

        if ( on_trade_in_rank_updated_event != null ) {
          on_trade_in_rank_updated_event();
        }
        // Advances one step per rendered frame.
        yield return new WaitForEndOfFrame();
      }

      m_check_for_new_target = false;
      // The last step can overshoot, so the display snaps to the exact percent.
      m_current_trade_in_display_percent = m_current_trade_in_percent;
      m_current_display_trade_in_rank = cset_mgr.get_rank_name( m_current_rank_index );
      m_roll_delta = cset_mgr.get_rank_roll_delta( m_current_rank_index );
    }

    if ( on_trade_in_rank_updated_event != null ) {
      on_trade_in_rank_updated_event();
    }

    // Releases the lock so the next trade-in can start a fresh animation.
    m_update_display_percent_lock = false;
  }

  /// <summary>
  /// Returns the bonus's trade-in tier count, or 0 with a warning when no bonus is set.
  /// </summary>
  public int get_max_trade_in_level() {
    if ( m_associated_bonus ) {
      return m_associated_bonus.get_num_trade_in_tiers();
    }
    Debug.LogWarning("No associated bonus to get tier from for collection set " + m_name);
    return 0;
  }

  /// <summary>
  /// Keeps the bonus item's trade-in tier in step with this set.
  /// </summary>
  private void set_current_trade_in_level(int new_level) {
    this.m_trade_in_bonus_level = new_level;

    if (m_associated_bonus) {
      m_associated_bonus.set_current_trade_in_tier(new_level);
    }
  }

  /// <summary>
  /// Taking one from every non-null prize lowers the minimum count, and so the tier, by one.
  /// </summary>
  private void decrement_tier() {
    if ( current_tier() <= 0 ) {
      return;
    }
    foreach (Prize prize in m_prizes) {
      if ( ! prize ) {
        continue;
      }

      prize.decrement_num_collected(1);
    }
  }


  /// <summary>
  /// First non-null prize of the given rarity; the rarity enumerator's Current comes from here.
  /// </summary>
  public Prize find_prize_with_rarity(CollectionSetManager.RarityTypes rarity_type) {
    foreach (Prize prize in m_prizes) {
      if ( ! prize ) {
        continue;
      }

      if (prize.get_rarity_type() == rarity_type) {
        return prize;
      }
    }

    return null;
  }

  /// <summary>
  /// Forwards only to the prizes; the set's own migration is the two-argument overload.
  /// </summary>
  public void patch_instance_data(int scene_number) {
    for (int i = 0; i < m_prizes.Length; ++i) {
      if (m_prizes[i]) {
        m_prizes[i].patch_instance_data(scene_number);
      }
    }
  }

  public void save_instance_data(int scene_number, CollectionSetManager collection_set_mgr) {
    for (int i = 0; i < m_prizes.Length; ++i) {
      if (m_prizes[i]) {
        m_prizes[i].save_instance_data(scene_number);
      }
    }

    // For scene 2 and id 3 the key is "scene2::CS3::m_trade_in_bonus_level".
    SaveSystem.set_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_trade_in_bonus_level", m_trade_in_bonus_level);
    SaveSystem.set_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_num_times_traded_in", Mathf.Min( NumTimesTradedIn, collection_set_mgr.get_trade_in_rank_cap() ) );
  }

  /// <summary>
  /// Prizes load first so refresh_tier can rebuild the cached tier from their counts; missing keys
  /// keep the in-memory values.
  /// </summary>
  public void load_instance_data(int scene_number, CollectionSetManager collection_set_mgr) {
    for (int i = 0; i < m_prizes.Length; ++i) {
      if (m_prizes[i]) {
        m_prizes[i].load_instance_data(scene_number);
      }
    }

    int version = SaveSystem.get_int("COLLECTION_SET_SAVE_VERSION", 0);
    // Older saves, or a missing version key read as 0, are migrated first so the reads below find
    // values under the internal name.
    if (version < COLLECTION_SET_SAVE_VERSION) {
      patch_instance_data(version, scene_number);
    }

    set_current_trade_in_level(SaveSystem.get_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_trade_in_bonus_level", m_trade_in_bonus_level));
    NumTimesTradedIn = Mathf.Min( SaveSystem.get_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_num_times_traded_in", NumTimesTradedIn), collection_set_mgr.get_trade_in_rank_cap() );
    this.refresh_tier();

    if ( collection_set_mgr ) {
      // Rank index, level and max are rebuilt from the trade-in count rather than read from the
      // save.
      m_current_rank_index = collection_set_mgr.setup_tier_rank_and_get_index( NumTimesTradedIn, out m_current_rank_level, out m_current_rank_max);
      m_current_trade_in_percent = ( (float) m_current_rank_level / (float) m_current_rank_max ) * 100.0f;
      update_display_percentage();
    } else {
      Debug.LogWarning("Collection Set " + m_name + " got null CollectionSetManager");
    }
  }

  /// <summary>
  /// Moves version-0 values from keys built from the set's name to keys built from its internal
  /// name, and deletes the old keys.
  /// </summary>
  public void patch_instance_data(int from_version, int scene_number) {
    if (from_version == 0) {  // resource names changed in version 0->1
      string collection_set_name = m_fix_name.Length > 0 ? m_fix_name : this.get_name();

      // Migration runs only when the old level key exists, so sets without old saves are left
      // alone.
      if (SaveSystem.has_key("scene" + scene_number + "::" + collection_set_name + "::m_trade_in_bonus_level")) {
        set_current_trade_in_level(SaveSystem.get_int("scene" + scene_number + "::" + collection_set_name + "::m_trade_in_bonus_level", m_trade_in_bonus_level));
        NumTimesTradedIn = SaveSystem.get_int("scene" + scene_number + "::" + collection_set_name + "::m_num_times_traded_in", NumTimesTradedIn);

        SaveSystem.delete_key("scene" + scene_number + "::" + collection_set_name + "::m_trade_in_bonus_level");
        SaveSystem.delete_key("scene" + scene_number + "::" + collection_set_name + "::m_num_times_traded_in");

        SaveSystem.set_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_trade_in_bonus_level", m_trade_in_bonus_level);
        SaveSystem.set_int("scene" + scene_number + "::" + this.get_internal_name() + "::m_num_times_traded_in", NumTimesTradedIn);
      }
    }
  }

  public GameObject get_prize_game_object_by_index(int prize_index) {
    Prize item = get_prize_script_by_index(prize_index);

    if (item) {
      return item.gameObject;
    }

    return null;
  }

  public Prize get_prize_script_by_index(int prize_index) {
    // Invalid index, return null
    if (!MathHelper.within(prize_index, 0, m_prizes.Length)) {
      return null;
    }

    // Return prize script
    return m_prizes[prize_index];
  }

  public GameObject get_prize_game_object_by_name(string name) {
    Prize item = get_prize_script_by_name(name);

    if (item) {
      return item.gameObject;
    }

    return null;
  }

  /// <summary>
  /// Returns the first prize whose name matches exactly, or null.
  /// </summary>
  public Prize get_prize_script_by_name(string name) {
    foreach (Prize prize in m_prizes) {
      if (prize.get_name() == name) {
        return prize;
      }
    }

    return null;
  }

  /// <summary>
  /// With no player instance the set counts as unlocked; an unlock level of -1 is met at any player
  /// level.
  /// </summary>
  public bool is_collection_set_unlocked() {
    Player player = Player.get_instance();

    if( player ) {
      return player.get_current_level() >= m_level_unlocked;
    }

    return true;
  }

  public int get_collection_set_unlock_level() {
    return this.m_level_unlocked;
  }

  /// <summary>
  /// Two sets match only when they share the same non-null arrangement prefab reference.
  /// </summary>
  public bool is_same_collection_set(CollectionSet other) {
    return m_prize_screen_arrangement_prefab != null && m_prize_screen_arrangement_prefab == other.m_prize_screen_arrangement_prefab;
  }

  public IEnumerator GetEnumerator() {
    if (m_rarity_enumerator_instance == null) {
      m_rarity_enumerator_instance = new RarityEnumerator(this);
    } else {
      m_rarity_enumerator_instance.Reset();
    }

    return m_rarity_enumerator_instance;
  }
}
