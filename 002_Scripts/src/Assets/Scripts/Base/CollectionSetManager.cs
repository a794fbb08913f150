/*
 * Owns the scene's collection sets, found among this object's children, and turns random, named or
 * rarity-based requests into prize objects through the spawner, while also tracking the trade-in
 * ranks set up in the inspector. init must run first: it sorts and numbers the sets, then migrates
 * old saved data when the stored version is older. post_init then subscribes to each set's tier
 * changes. A tier increase raises on_prize_line_collected_event, shows a one-time help tip and
 * starts a coroutine that queues the completion message and opens the prize screen. Counts come in
 * through increment_prize, and save and load pass through to each set.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class CollectionSetManager : MonoBehaviour
{
	/// <summary>
	/// One inspector-configured trade-in rank: a display name, how many trade-ins it spans, and a
	/// roll delta (1 by default) returned by get_rank_roll_delta.
	/// </summary>
	[Serializable]
	public class TradeInRank
	{
		public string m_rank_name;
		public int m_num_trade_in_tiers;
		public float m_roll_delta = 1f;
	}

	[SerializeField] private TradeInRank[] m_trade_in_ranks;
	private CollectionSet[] m_collection_sets;
	private Spawner m_spawner_ref;
	/// <summary>
	/// Cumulative thresholds for compute_rarity_type: each entry is the exclusive upper bound for a
	/// roll of 0 to 99, so each of the five rarities gets a band of 20.
	/// </summary>
	private static int[] m_prize_percent_chance = new int[]{20, 40, 60, 80, 100};
	/// <summary>
	/// -1 means not yet computed; get_trade_in_rank_cap fills in the sum and caches it on its first
	/// call.
	/// </summary>
	private int m_trade_in_rank_cap = -1;
	/// <summary>
	/// Set once the spend-prize-line help tip has been shown, and persisted so the tip does not
	/// come back after a reload.
	/// </summary>
	private bool m_has_displayed_prize_line_collected_help;
	/// <summary>
	/// Set by the first increment_prize call, and persisted like the flag above.
	/// </summary>
	private bool m_has_displayed_prize_menu_help;
	private int m_last_prize_collected_id;
	/// <summary>
	/// Compared in init with the version stored for each scene; raising it makes
	/// patch_instance_data run once for every save that holds a lower value.
	/// </summary>
	private const float s_collection_set_version = 1f;

	/// <summary>
	/// Set by the first instance to wake; any later instance only logs an error and does not
	/// replace it.
	/// </summary>
	private static CollectionSetManager s_instance = null;
	
	public static event Action<Prize, int> on_prize_collected_event = null;
	public static event Action<string, int> on_prize_line_collected_event = null;

	private NamedValueBool m_tutorial_arrow_active;

	public enum RarityTypes
	{
		VERY_COMMON = 0,
		COMMON,
		UNCOMMON,
		RARE,
		VERY_RARE,
		SIZE
	}
	
	// Use this for initialization
	void Awake() 
	{
		if(s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one CollectionSetManager in scene!");
		}
	}

	public static CollectionSetManager get_instance()
	{
		return s_instance;
	}

	public void init(Spawner spawner, GameBase game_base)
	{
		m_spawner_ref = spawner;

		// Unity dev says use GetComponentsInChildren to make sure it works if we nest this under another object
		m_collection_sets = gameObject.GetComponentsInChildren<CollectionSet>(true);

		// Sort by name so that the Prize line order doesn't change depending on GetComponentsInChildren call.
		// This is absolutely necessary for patching saved data! Do not remove this without verifying patch_instance_data.
		Array.Sort(m_collection_sets, delegate(CollectionSet cset1, CollectionSet cset2) {
			return cset1.name.CompareTo(cset2.name);
		});

		// Each set receives its position in the name-sorted order, so renaming a set can change
		// the index it is given.
		for(int i = 0; i < m_collection_sets.Length; ++i)
		{
			if(m_collection_sets[i] != null)
			{
				m_collection_sets[i].init(i);
			}
		}

		// Without a GameBase, no version check or migration takes place.
		if(game_base != null)
		{
			// A save that never stored a version reads 0, so it counts as older and gets patched.
			// The new version is written before patching, so the patch runs only once per scene.
			float current_scene_version = SaveSystem.get_float("s_" + game_base.get_scene_number() + "::CSM_Version", 0f);

			if(current_scene_version != s_collection_set_version)
			{
				SaveSystem.set_float("s_" + game_base.get_scene_number() + "::CSM_Version", s_collection_set_version);

				if(current_scene_version < s_collection_set_version)
				{
					patch_instance_data(game_base.get_scene_number());
				}
			}
		}
	}

	/// <summary>
	/// Must follow init, because it walks the sets that init collected. Calling it twice would
	/// subscribe the handler twice.
	/// </summary>
	public void post_init()
	{
		foreach(CollectionSet collectionSet in m_collection_sets)
		{
			if(collectionSet != null)
			{
				collectionSet.on_tier_value_changed_event += on_prize_line_collected;
			}
		}
	}

	/// <summary>
	/// Tier drops (a tier_delta of 0 or less) are ignored. For a rise, listeners get the line name
	/// and the new tier. The help tip appears once the tier is above zero, and is marked as shown
	/// only if the UI manager exists. The completion message is then queued through the coroutine.
	/// </summary>
	void on_prize_line_collected(int set_idx, string prizeline_name, int new_tier, int tier_delta)
	{
		if(tier_delta > 0)
		{
			if(on_prize_line_collected_event != null)
			{
				on_prize_line_collected_event(prizeline_name, new_tier);
			}

			if(!m_has_displayed_prize_line_collected_help && new_tier > 0)
			{
				GameUIManager gameUIManager = GameUIManager.get_instance();
				if (gameUIManager != null)
				{
					gameUIManager.display_help_message(HelpTipManager.HelpItemTypes.SPEND_PRIZELINE);
					m_has_displayed_prize_line_collected_help = true;

				}
				else
				{
					Debug.LogWarning("Tried to display help for spending a prize line but could not get GameUIManager reference!");
				}
			}

			StartCoroutine(display_message_after_wait(MessageManager.MessageTypes.COLLECTION_COMPLETE,set_idx));
		}
	}

	/// <summary>
	/// Returns the internal array itself, so callers see the sorted order and any change they make
	/// to it.
	/// </summary>
	public CollectionSet[] get_collection_sets()
	{
		return m_collection_sets;
	}

	/// <summary>
	/// Rolls an integer from 0 to 99 and returns the first rarity whose threshold is above it. For
	/// example, a roll of 45 passes 20 and 40 and stops at 60, giving UNCOMMON.
	/// </summary>
	public static RarityTypes compute_rarity_type()
	{
		int rand_value = UnityEngine.Random.Range(0,100);
		for(int i = 0; i < (int)RarityTypes.SIZE; ++i)
		{
			if(rand_value < m_prize_percent_chance[i])
			{
				return (RarityTypes)i;
			}
		}

		return RarityTypes.VERY_COMMON;
	}
	
	/// <summary>
	/// Picks a random unlocked set (a light one only when asked), then lets that set choose the
	/// prize. Returns null when there is no spawner or no set matches.
	/// </summary>
	public GameObject create_random_prize(bool use_limit, bool choose_light_items)
	{
		if(m_spawner_ref == null)
		{
			Debug.LogError("No spawner reference in CollectionSetManager!");
			return null;
		}

		CollectionSet collection_set = find_random_collection_set(choose_light_items);

		if(collection_set == null)
		{
			return null;
		}
		else
		{
			return m_spawner_ref.spawn_prize(collection_set.find_random_prize(), use_limit);
		}
	}
	
	/// <summary>
	/// Same set choice as create_random_prize without the light filter, but the set is asked for a
	/// prize of the given rarity and the spawn always uses the limit.
	/// </summary>
	public GameObject create_random_prize_of_rarity(RarityTypes rarity)
	{
		if(m_spawner_ref == null)
		{
			Debug.LogError("No spawner reference in CollectionSetManager!");
			return null;
		}

		CollectionSet collection_set = find_random_collection_set(false);
		
		if(collection_set == null)
		{
			return null;
		}
		
		return m_spawner_ref.spawn_prize(collection_set.find_prize_with_rarity(rarity), true);	
	}

	public GameObject create_prize_with_name(string prize_name)
	{
		if(m_spawner_ref == null)
		{
			Debug.LogError("No spawner reference in CollectionSetManager!");
			return null;
		}

		// Searches the sets and their prizes from the end backwards. When two prizes share a name,
		// the one in the highest-indexed set (and last within that set) is spawned.
		for(int i = m_collection_sets.Length - 1; i >= 0; --i)
		{
			if(m_collection_sets[i] == null)
			{
				continue;
			}

			Prize[] prize_list = m_collection_sets[i].get_prizes();

			for(int j = prize_list.Length - 1; j >= 0; --j)
			{
				// Unity's implicit bool check skips empty or destroyed prize slots.
				if(!prize_list[j])
				{
					continue;
				}

				if(prize_list[j].get_name() == prize_name)
				{
					return m_spawner_ref.spawn_prize(prize_list[j], true);
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Unlike create_random_prize_of_rarity, returns null without calling the spawner when the set
	/// has no prize of that rarity.
	/// </summary>
	public GameObject create_prize_with_collection_id_and_prize_rarity(int collection_id, RarityTypes rarity)
	{
		if(m_spawner_ref == null)
		{
			Debug.LogError("No spawner reference in CollectionSetManager!");
			return null;
		}

		CollectionSet collection_set = find_collection_script_with_id(collection_id);

		if(collection_set == null)
		{
			return null;
		}

		Prize prize = collection_set.find_prize_with_rarity(rarity);

		if(prize)
		{
			return m_spawner_ref.spawn_prize(prize, true);
		}

		return null;
	}

	/// <summary>
	/// Keeps the unlocked sets (and only the light ones when light_only is true), then takes a
	/// random entry from the filtered array.
	/// </summary>
	private CollectionSet find_random_collection_set(bool light_only)
	{
		return m_collection_sets.Where(x => x.is_collection_set_unlocked() && 
		                               (!light_only || x.is_light())).ToArray().get_random_entry();
	}

	/// <summary>
	/// Rejects out-of-range ids, then looks the set up by the identifier it reports rather than by
	/// array position.
	/// </summary>
	public CollectionSet find_collection_set(int collection_set_id)
	{
		if (!collection_set_id.within(0, m_collection_sets.Length))
			return null;

		return find_collection_script_with_id(collection_set_id);
	}

	public CollectionSet find_collection_set(CollectionSet collection_set)
	{
		return m_collection_sets.FirstOrDefault(x => x.is_same_collection_set(collection_set));
	}

	/// <summary>
	/// Returns 0 when no set has that id, which looks the same as a set at tier 0.
	/// </summary>
	public int find_collection_set_tier(int collection_set_id)
	{
		CollectionSet collection_set = find_collection_set(collection_set_id);
		
		if(collection_set)
		{
			int tier = collection_set.current_tier();
			return tier;
		}

		return 0;
	}

	/// <summary>
	/// Walks the ranks, subtracting each rank's tier count from total_trade_ins until the remainder
	/// fits inside a rank, then returns that rank's index with the remainder as rank_level and the
	/// rank's size as rank_max. With tier counts of 3 and 5, four trade-ins give index 1, level 1,
	/// max 5. Ten trade-ins overrun every rank and give the last rank as full, with level 5 and max
	/// 5. A null or empty rank array gives -1 for all three.
	/// </summary>
	public int setup_tier_rank_and_get_index(int total_trade_ins, out int rank_level, out int rank_max)
	{
		if (m_trade_in_ranks == null)
		{
			rank_level = -1;
			rank_max = -1;
			return -1;
		}

		int previous_rank_max = 1;
		for (int i = 0; i < m_trade_in_ranks.Length; ++i)
		{
			previous_rank_max = m_trade_in_ranks[i].m_num_trade_in_tiers;
			
			if (total_trade_ins < previous_rank_max)
			{
				rank_level = total_trade_ins;
				rank_max = previous_rank_max;
				return i;
			}
			
			total_trade_ins -= previous_rank_max;
		}
		
		if (m_trade_in_ranks.Length > 0)
		{
			previous_rank_max = m_trade_in_ranks[m_trade_in_ranks.Length - 1].m_num_trade_in_tiers;
			rank_level = previous_rank_max;
			rank_max = previous_rank_max;
			return m_trade_in_ranks.Length - 1;
		}
		
		rank_level = -1;
		rank_max = -1;
		return -1;
	}

	/// <summary>
	/// Sums the tier counts of every non-null rank once and caches the result, so later changes to
	/// the ranks are not reflected. Tier counts of 3 and 5 give 8.
	/// </summary>
	public int get_trade_in_rank_cap()
	{
		if (m_trade_in_rank_cap == -1)
		{
			m_trade_in_rank_cap = 0;

			for (int i = m_trade_in_ranks.Length - 1; i >= 0; --i)
			{
				if (m_trade_in_ranks[i] != null)
				{
					m_trade_in_rank_cap += m_trade_in_ranks[i].m_num_trade_in_tiers;
				}
			}
		}

		return m_trade_in_rank_cap;
	}

	/// <summary>
	/// Uses Length - 1 as the upper bound, one lower than get_rank_name and get_rank_roll_delta
	/// use, so one fewer index qualifies for advancing.
	/// </summary>
	bool can_advance_rank(int rank_index)
	{
		return (m_trade_in_ranks != null && rank_index.within(0, m_trade_in_ranks.Length - 1));
	}

	/// <summary>
	/// On success, rank_index goes up by one and rank_max is the new rank's tier count. Otherwise
	/// rank_index is unchanged and rank_max reports the current rank's count.
	/// </summary>
	public bool try_advancing_rank(ref int rank_index, out int rank_max)
	{
		if (can_advance_rank(rank_index))
		{
			rank_index += 1;
			rank_max = m_trade_in_ranks[rank_index].m_num_trade_in_tiers;
			return true;
		}

		rank_max = m_trade_in_ranks[rank_index].m_num_trade_in_tiers;
		return false;
	}

	/// <summary>
	/// Returns null when the ranks are missing or the index is out of range.
	/// </summary>
	public string get_rank_name(int rank_index)
	{
		return (m_trade_in_ranks != null && rank_index.within(0, m_trade_in_ranks.Length)) ? m_trade_in_ranks[rank_index].m_rank_name : null;
	}

	/// <summary>
	/// Falls back to 1 when the ranks are missing or the index is out of range.
	/// </summary>
	public float get_rank_roll_delta(int rank_index)
	{
		return (m_trade_in_ranks != null && rank_index.within(0, m_trade_in_ranks.Length)) ? m_trade_in_ranks[rank_index].m_roll_delta : 1f; 
	}

	/// <summary>
	/// The first call switches on the prize-menu tutorial arrow, even if the collection id then
	/// turns out not to exist. The set's counter is increased before listeners are told, and the
	/// prize they receive is the set's prize of that rarity.
	/// </summary>
	public void increment_prize(int collection_id, RarityTypes prize_rarity, int amount)
	{
		if(!m_has_displayed_prize_menu_help)
		{
			PrizeScreenUI.set_menu_tutorial_arrow_active(true);
			m_has_displayed_prize_menu_help = true;
		}

		if(m_collection_sets.Length <= 0)
		{
			Debug.LogError("No collection sets set up!");
			return;
		}

		CollectionSet collection_set = find_collection_script_with_id(collection_id);
		
		if(collection_set != null)
		{
			// Recorded only for ids that resolve to a set; get_last_collection_set_id reports it.
			m_last_prize_collected_id = collection_id;
			collection_set.increment_prize_collected(prize_rarity, amount);
			Prize prize = collection_set.find_prize_with_rarity(prize_rarity);

			if(on_prize_collected_event != null)
			{
				on_prize_collected_event(prize, amount);
			}
		}
		else
		{
			Debug.LogWarning("increment_prize() collection type not found " + collection_id);
		}
	}

	private void patch_instance_data(int scene_number)
	{
		for(int i = 0; i < m_collection_sets.Length; ++i)
		{
			if(m_collection_sets[i] != null)
			{
				m_collection_sets[i].patch_instance_data(scene_number);
			}
		}
	}

	public void save_instance_data(int scene_number)
	{
		for(int i = m_collection_sets.Length - 1; i >= 0; --i)
		{
			if(m_collection_sets[i] != null)
			{
				m_collection_sets[i].save_instance_data(scene_number, this);
			}
		}

		// Keyed by scene number, while the menu help flag below uses one key for every scene, so
		// seeing the menu tip in one scene marks it as seen in all of them.
		SaveSystem.set_int("scene" + scene_number + "::m_has_displayed_prize_line_collected_help", m_has_displayed_prize_line_collected_help ? 1 : 0);
		SaveSystem.set_int("scene::m_has_displayed_prize_menu_help", m_has_displayed_prize_menu_help ? 1 : 0);
	}

	/// <summary>
	/// Reads the same keys that save_instance_data writes; a missing flag reads as 0, meaning not
	/// yet shown.
	/// </summary>
	public void load_instance_data(int scene_number)
	{
		for(int i = m_collection_sets.Length - 1; i >= 0; --i)
		{
			if(m_collection_sets[i] != null)
			{
				m_collection_sets[i].load_instance_data(scene_number, this);
			}
		}

		m_has_displayed_prize_line_collected_help = SaveSystem.get_int("scene" + scene_number + "::m_has_displayed_prize_line_collected_help", 0) != 0;
		m_has_displayed_prize_menu_help = SaveSystem.get_int("scene::m_has_displayed_prize_menu_help", 0) != 0;
	}

	/// <summary>
	/// Matches on the identifier each set reports, not on array position, and gives null when no
	/// set has it.
	/// </summary>
	public CollectionSet find_collection_script_with_id(int collection_id)
	{
		return m_collection_sets.FirstOrDefault(x => x.get_identifier() == collection_id);
	}
	
	public int get_last_collection_set_id()
	{
		return m_last_prize_collected_id;
	}

	/// <summary>
	/// Does nothing if no UI manager exists. Otherwise it waits 2.1 seconds, then waits for the
	/// message counter to reach zero before showing the completion message and playing the sound.
	/// It then waits for the counter to empty again and for the main panel to be active. Finally it
	/// turns on the set's trade-in pulse and opens the prize screen on that set.
	/// </summary>
	IEnumerator display_message_after_wait(MessageManager.MessageTypes msgID, int set_idx)
	{
		GameUIManager gui_mgr = GameUIManager.get_instance();
		if(gui_mgr != null)
		{
			yield return new WaitForSeconds(2.1f);

			while (MessageManager.Instance.get_message_counter() > 0)
			{
				yield return new WaitForFixedUpdate();
			}

			MessageManager.display_message_static(msgID);
			if (SoundManager.get_instance())
				SoundManager.get_instance().play_sound(SoundItem.SoundEnum.SOUND_COLLECTION_SET_COMPLETE);

			// If there are multiple prize lines completed, we want to queue up the message panels one after another
			while (MessageManager.Instance.get_message_counter() > 0)
			{
				yield return new WaitForFixedUpdate();
			}

			// Wait until the main panel is open, before opening our complete SET from our list.
			while (!gui_mgr.is_main_panel_active())
			{
				yield return new WaitForFixedUpdate();
			}

			if (gui_mgr != null)
			{
				// set_idx is the identifier the set passed with its tier event, so it is looked up
				// through the range-checked find_collection_set.
				CollectionSet cs = find_collection_set(set_idx);
				if (cs != null)
				{
					cs.TradeInPulseActive = true;
				}
				gui_mgr.set_prize_screen_active(true, find_collection_set(set_idx));
			}
		}
	}
}
