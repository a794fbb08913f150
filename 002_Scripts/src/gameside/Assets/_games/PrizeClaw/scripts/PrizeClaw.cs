/*
 * Runs one claw's grab cycle. Items touching the claw are tagged into a three-slot list, the one
 * nearest the claw's horizontal position is picked and attached, and play_drop_prize later lets it
 * go and plays the opening animation. Grab attempts and successes are counted for each item
 * weight, with the last array slot as a running total, and are saved through SaveSystem under keys
 * built from the scene number and m_identifier. The held and tagged state is shared by these
 * methods and is cleared by a delayed coroutine after each drop. PrizeClawManager is asked to
 * register each held item and is given a target height when something is tagged.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrizeClaw : MonoBehaviour
{
	// This handles the UI and logic between sending the Robot Claw a command...and the Robot claw actually opening or closing
	
	private const int MINIMUM_NUM_GRAB_ATTEMPTS = 8;

	// BEGIN: Animation Things
	[SerializeField] private UnityEngine.Transform m_grab_position;
	[SerializeField] private UnityEngine.Transform m_rope_attachment_point;

	[SerializeField] private Animation m_animation;

	/// <summary>
	/// Set by attach_chosen_object or set_held_item and cleared only by the reset_held_object
	/// coroutine, so it stays non-null for the delay after a drop.
	/// </summary>
	private ItemBase m_held_object = null; // the object we want to grab
	/// <summary>
	/// True from a drop until the next successful attach; read through get_did_dropped_prize.
	/// </summary>
	private bool m_dropped_item = false;

	/// <summary>
	/// Counts every attached item, whether or not the grab is valid for stats, and is saved per
	/// scene and claw.
	/// </summary>
	private int m_grab_count = 0;

	// END: Animation Things
	// BEGIN: Movement-Related Variables

	// Cable Info
	[SerializeField] private float m_drop_distance = 0.75f;
	[SerializeField] private float m_drop_rate = 1.0f;
	[SerializeField] private float m_raise_rate = 0.75f;
	
	// END: Movement-Related Variables

	#region
	const int NUMBER_OF_SUCCESSFUL_GRABS = 3;
	const float AMOUNT_TO_DROP_AFTER_GRAB = 0.1f;
	[SerializeField]
	int m_identifier = 0; // both claw prefabs cannot have the same ID

	// Time to wait before checking collisions with claw
	const float PRIZE_COLLIDER_CHECK_DURATION = 0.1f;
	
	#region Stats
	
	[SerializeField]
	int m_strength_rank = 1;
	
	[SerializeField]
	int m_coin_increase_rank = 1;
	
	[SerializeField]
	int m_stability_rank = 1;
	
	[SerializeField]
	Stat m_strength = new Stat();
	
	[SerializeField]
	Stat m_coin_increase = new Stat();
	
	[SerializeField]
	Stat m_stability = new Stat();
	
	public UnityEngine.Animation get_animation()
	{
		return m_animation;
	}
	
	public void play_animation(string anim_name)
	{
		// A clip only plays when the component has more than one clip, so a claw with a single
		// clip or none skips every call without a message.
		if (m_animation && m_animation.GetClipCount() > 1)
		{
			m_animation.Play(anim_name);
		}
	}

	#endregion
	
	public void play_drop_prize(bool collection_drop)
	{
		// Releasing moves the item under the Spawner when one exists, turns physics back on with
		// zero velocity so it falls from rest, and makes it redeemable again.
		if (m_held_object)
		{
			Spawner spawner = Spawner.get_instance();
			if(spawner != null)
				m_held_object.gameObject.transform.parent = spawner.transform;
			
			m_held_object.GetComponent<Rigidbody>().isKinematic = false;
			m_held_object.GetComponent<Rigidbody>().velocity = Vector3.zero;
			m_held_object.set_can_be_redeemed(true);
			// A success is counted only for a collection drop whose grab was valid for stats; in
			// every other case the flag is set back to true. Example: a grab with valid_for_stats
			// false clears m_keep_stats, its collection drop adds no success, and that same drop
			// restores the flag.
			if (collection_drop && m_keep_stats)
			{
				m_grab_successes[(int)WeightDefs.W5_total]++;
				int weight = (int)m_held_object.get_item_weight();
				if (MathHelper.within(weight, (int)WeightDefs.W0_very_light, (int)WeightDefs.W5_total))
				{
					m_grab_successes[weight]++;
				}
			}
			else
			{				
				m_keep_stats = true;
			}
			
			// The held reference and tagged slots are cleared 0.75 seconds later, not now, so
			// is_holding_something still reports true during that time.
			StartCoroutine(reset_held_object(.75f));
			m_dropped_item = true; // something was dropped (used for drop box opening or closing)
		}
		
		if (collection_drop)
		{
			play_animation("open");
		}
		else
		{
			// A non-collection drop first shuts the claw and only opens it fully after
			// m_time_to_open_after_drop, which is 0.5 seconds.
			StartCoroutine(wait_to_open_fully());
		}
	}
	
	private IEnumerator wait_to_open_fully()
	{
		play_animation("shut");
		yield return new WaitForSeconds(m_time_to_open_after_drop);
		play_animation("open_full");
	}
	
	public bool is_holding_something()
	{
		return m_held_object != null;
	}
	
	public void set_held_item(ItemBase item)
	{
		m_held_object = item;
	}
	
	public void attach_object(ItemBase item)
	{
		// The item goes into the first empty slot of three; when all slots are full it is ignored.
		// Duplicates are not checked, so one item can fill more than one slot.
		for (int i = 0; i < m_tagged_item_list.Length; ++i)
		{
			if (!m_tagged_item_list[i])
			{
				PrizeClawManager mgr = PrizeClawManager.get_instance();
				if (mgr)
				{
					mgr.set_target_y_position(0.1f);
				}
				
				m_tagged_item_list[i] = item;
				break;
			}
		}
	}
	
	/// <summary>
	/// The short wait lets collisions tag items before the nearest one is picked.
	/// </summary>
	public IEnumerator delayed_select_grab_item(bool valid_for_stats)
	{
		yield return new WaitForSeconds(PRIZE_COLLIDER_CHECK_DURATION);
		select_grab_item(valid_for_stats);
	}
	
	public void select_grab_item(bool valid_for_stats)
	{
		// Distance is measured only in the horizontal plane (x and z) as a squared length, so item
		// height does not matter. An item 10000 units or more away is never picked, because its
		// squared distance reaches the starting minimum. On a tie the earlier slot wins.
		Vector2 xy = new Vector2 (transform.position.x, transform.position.z);
		
		float min_distance = 100000000.0f;
		ItemBase min_item = null;
		int num_items = 0;
		foreach (ItemBase item in m_tagged_item_list)
		{
			if (item)
			{
				++num_items;
				Vector2 item_xy = new Vector2 (item.transform.position.x, item.transform.position.z);
				float dist = (item_xy - xy).sqrMagnitude;
				if (dist < min_distance)
				{
					min_distance = dist;
					min_item = item;
				}
			}
		}
		if (min_item)
		{
			attach_chosen_object (min_item, valid_for_stats);
		}
	}

	public void attach_chosen_object(ItemBase item, bool valid_for_stats)
	{
		// Nothing happens while an item is already held. If a PrizeClawManager exists and refuses
		// the registration, the attach is dropped; with no manager the attach goes ahead
		// unregistered.
		if (!m_held_object)
		{
			PrizeClawManager mgr = PrizeClawManager.get_instance();
			if (mgr)
			{
				if (mgr.register_held_item(item, true))
				{
					item.set_can_be_redeemed(false);
				}
				else
				{
					return;
				}
			}
			
			increase_grab_successes(item, valid_for_stats);
			m_dropped_item = false;
			m_held_object = item;
			// Making the body kinematic stops physics from acting on it while the grabbed
			// coroutines carry it to the grab position over 0.4 seconds.
			item.GetComponent<Rigidbody>().isKinematic = true;
			
			m_held_object.start_grabbed_coroutines(get_grab_position(), 0.4f);
		}
	}

	public void increase_grab_successes(ItemBase item, bool valid_for_stats)
	{
		// This method records attempts, not successes. A valid grab adds one to the total slot and
		// one to the slot for the item's weight. An invalid grab clears m_keep_stats, so its later
		// drop is not counted as a success.
		m_grab_count++;
		if (valid_for_stats)
		{
			m_grab_attempts[(int)WeightDefs.W5_total]++;
			int weight = (int)item.get_item_weight();
			if (MathHelper.within(weight, (int)WeightDefs.W0_very_light, (int)WeightDefs.W5_total))
			{
				m_grab_attempts[weight]++;
			}
		}
		else
		{
			m_keep_stats = false;
		}
	}
	
	public bool done_waiting_for_animation(string animation_string)
	{
		// With fewer than two clips nothing is ever played, so the wait counts as already
		// finished. Otherwise a clip is finished once its normalized time reaches 1, and it is
		// then stopped.
		if (!m_animation || m_animation.GetClipCount() < 2)
		{
			return true;
		}
		
		if (m_animation[animation_string].normalizedTime >= 1.0f)
		{
			m_animation.Stop(animation_string);
			return true;
		}
		return false;
	}

	private IEnumerator reset_held_object (float delay) 
	{
		yield return new WaitForSeconds(delay);
		if (m_held_object) 
		{
			m_held_object.reset_scale();
		}
		m_held_object = null;
		// Make sure we reset the array so you can't "grab it again" actually
		for (int i = 0; i < m_tagged_item_list.Length; i++) 
		{
			m_tagged_item_list [i] = null;
		}
	}
	
	public void reset_tagged_item_list()
	{
		StartCoroutine(reset_held_object(.75f));
	}
	
	#endregion

	/// <summary>
	/// returns a transform for the grab animation to target. The blob grabber animation needs to know where it's targeting
	/// </summary>
	/// <returns></returns>
	public Transform get_grab_position()
	{
		return m_grab_position;
	}

	public float get_drop_distance()
	{
		return m_drop_distance;
	}
	
	public float get_drop_rate()
	{
		return m_drop_rate;
	}
	
	public float get_raise_rate()
	{
		return m_raise_rate;
	}

	public bool get_did_dropped_prize()
	{
		return m_dropped_item;
	}
	
	public Transform get_rope_attachment_point()
	{
		return m_rope_attachment_point;
	}


	public void save_instance_data(int scene_number)
	{
		// Example key: scene 2 and identifier 1 give "S2::PC1::grab_cnt".
		SaveSystem.set_int("S" + scene_number + "::" + "PC" + m_identifier + "::" + "grab_cnt", m_grab_count);
		send_grab_stats(scene_number);
	}
	
	public void load_instance_data(int scene_number)
	{
		// The current in-memory count is the fallback when nothing has been saved.
		m_grab_count = SaveSystem.get_int("S" + scene_number + "::" + "PC" + m_identifier + "::" + "grab_cnt", m_grab_count);
		init_grab_stats(scene_number);
	}

	public ItemBase get_held_item()
	{
		return m_held_object;
	}

	/// <summary>
	/// One counter for each weight from very light to very heavy, plus a sixth slot at W5_total
	/// that holds the sum over all weights.
	/// </summary>
	private int[] m_grab_attempts = new int[(int)WeightDefs.W5_total + 1];
	private int[] m_grab_successes = new int[(int)WeightDefs.W5_total + 1];
	private bool m_keep_stats = true;
	
	public void init_grab_stats(int scene)
	{
		for(int i = 0; i < (int)WeightDefs.W5_total + 1; ++i)
		{
			m_grab_attempts[i] = SaveSystem.get_int("S"+scene+"::"+"PC" + m_identifier + "::" + "atmpt" + i, 0);
			m_grab_successes[i] = SaveSystem.get_int("S"+scene+"::"+"PC" + m_identifier + "::" + "success" + i, 0);
		}
	}
	
	public void send_grab_stats(int scene)
	{
		for (int i = 0; i < (int)WeightDefs.W5_total + 1; ++i)
		{
			// Example: a bucket with 8 attempts and 3 successes is saved as 0 and 0, so the stored
			// counts start again after each window of at least eight attempts.
			if (m_grab_attempts[i] >= MINIMUM_NUM_GRAB_ATTEMPTS)
			{
				m_grab_attempts[i] = 0;
				m_grab_successes[i] = 0;
			}
			SaveSystem.set_int("S"+scene+"::"+"PC" + m_identifier + "::" + "atmpt" + i, m_grab_attempts[i]);
			SaveSystem.set_int("S"+scene+"::"+"PC" + m_identifier + "::" + "success" + i, m_grab_successes[i]);
		}
	}
	
	public int get_strength_rank()
	{
		return m_strength.Rank;
	}
	
	public int get_coin_increase_rank()
	{
		return m_coin_increase.Rank;
	}
	
	public int get_stability_rank()
	{
		return m_stability.Rank;
	}
	
	private float m_time_to_open_after_drop = 0.5f;
	private ItemBase[] m_tagged_item_list = new ItemBase[3];

	[System.Serializable]
	public struct Stat
	{
		public string Name;
		public int Rank;
		public string SpriteName;
	}
	
	public enum StatType
	{
		CoinIncrease = 0,
		Stability,
		Strength
	}
	
	public Stat get_stat_info(int stat_index)
	{
		// The index is cast to StatType: 0 is coin increase, 1 is stability and 2 is strength. Any
		// other value returns a default Stat with rank 0 and null strings.
		switch ((StatType)stat_index)
		{
			case StatType.Strength:
			{
				return m_strength;
			}
			
			case StatType.CoinIncrease:
			{
				return m_coin_increase;
			}
			
			case StatType.Stability:
			{
				return m_stability;
			}
		}
		
		return new Stat();
	}

	#region trophy
	
	/// <summary>
	/// W5_total is not a weight class but the index of the total slot, which is why the stat arrays
	/// have W5_total + 1 entries.
	/// </summary>
	enum WeightDefs
	{
		W0_very_light,
		W1_light,
		W2_medium,
		W3_heavy,
		W4_very_heavy,
		W5_total
	}


	#endregion
}
