/*
 * Keeps one scene-wide instance that holds the chosen puzzle frame, publishes its prefab through a
 * named value for the current scene slot, and saves and loads the chosen index per scene. init
 * must run before set_frame, because it creates the two named values that set_frame writes into.
 * set_frame works as a toggle: picking the index that is already active clears the frame.
 * Listeners of on_puzzle_frame_changed_event are notified after every set_frame call.
 */
using UnityEngine;
using System;

public class PuzzleFrameManager : MonoBehaviour
{
	[SerializeField] private ResourceID[]          m_puzzle_frame_resource_ids;
	private GameObject[]                           m_current_puzzle_frames;
	
	//Puzzle frame in level (not the one for the screen)
	private int                                    m_current_scene_number;
	private NamedValueObject                       m_current_space_puzzle_frame;
	/// <summary>
	/// A value of -1 means no frame is selected. This one index is shared by both scene slots.
	/// </summary>
	private int                                    m_current_puzzle_frame_index = -1;
	/// <summary>
	/// Slot 0 is published as the arcade frame and slot 1 as the space frame.
	/// m_current_scene_number picks the slot.
	/// </summary>
	private NamedValueObject[]                     m_current_puzzle_frame = new NamedValueObject[2];

	public static event System.Action on_puzzle_frame_changed_event;
	
	public static PuzzleFrameManager get_instance()
	{
		return s_instance;
	}

	private void Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
		} 
		else 
		{
			Debug.LogError("More than one PuzzleFrameManager in scene!");
		}
	}

	public void init(int current_scene_number)
	{
		m_current_puzzle_frame[0] = NamedValueRegistry.Root.set_object("PuzzleFrameManager.CurrentArcadeFrame", (GameObject)null);
		m_current_puzzle_frame[1] = NamedValueRegistry.Root.set_object("PuzzleFrameManager.CurrentSpaceFrame", (GameObject)null);

		//ArcadeMode and SpaceMode scene build indexes are 0 and 2 which don't work with out 0 base indexing, so converting to 0 and 1
		m_current_scene_number = Math.Max(0, Math.Min(current_scene_number, 1));
	}

	public void set_frame(int frame_id)
	{
		// An id that fails this range check leaves the frame and the index unchanged, but the
		// event below still fires.
		if(MathHelper.within(frame_id, 0, m_puzzle_frame_resource_ids.Length))
		{
			if(m_current_puzzle_frame_index == frame_id)
			{
				m_current_puzzle_frame_index = -1;
				m_current_puzzle_frame[m_current_scene_number].set_value((GameObject)null);
			}
			else
			{
				m_current_puzzle_frame_index = frame_id;
				m_current_puzzle_frame[m_current_scene_number].set_value(ResourceManager.load_prefab(m_puzzle_frame_resource_ids[frame_id]));
			}
		}

		if(on_puzzle_frame_changed_event != null)
		{
			on_puzzle_frame_changed_event();
		}
	}

	public int get_current_puzzle_frame_idx()
	{
		return m_current_puzzle_frame_index;
	}
	
	public void save_instance_data(int scene)
	{
		SaveSystem.set_int("PuzzleFrameManager::scene_" + scene + "::current_frame", m_current_puzzle_frame_index);
	}

	public void load_instance_data(int scene)
	{
		// If no value is saved, the current index is used as the default. Because set_frame
		// toggles, loading an index equal to the current one clears the frame instead of keeping
		// it.
		int saved_puzzle_frame_index = SaveSystem.get_int("PuzzleFrameManager::scene_" + scene + "::current_frame", m_current_puzzle_frame_index);
		set_frame(saved_puzzle_frame_index);
	}

	private static PuzzleFrameManager   s_instance            = null;
}
