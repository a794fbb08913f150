/*
 * Converts single-finger drags into a tilt target and a normalized move direction for the joystick
 * model, and tracks which joystick asset is selected. init picks the arcade or space set by scene
 * number, publishes registry values, selects the default and subscribes to screen events. update
 * accumulates drag, tests it against a squared dead zone, passes a direction or a centre request
 * to JoystickParent, and then feeds it m_timer to slerp toward the new target. Selection is saved
 * per scene as an index where -1 means the default, and the rank getters turn 1-based ranks into
 * table values.
 */
using UnityEngine;

public class JoystickManager : MonoBehaviour 
{
    static JoystickManager s_instance = null;

	const float TOUCH_DRAG_DEAD_ZONE = 10f;

	const string ANDROID_OPT1_KOREAN = "LGE LG-SU370";
	const string ANDROID_OPT1_AMERICAN = "LGE LG-P500h";

	[SerializeField] Joystick m_default_arcade_joystick = null;
	[SerializeField] Joystick[] m_unlockable_arcade_joysticks = null;
	[SerializeField] Joystick m_default_space_joystick = null;
	[SerializeField] Joystick[] m_unlockable_space_joysticks = null;

	[SerializeField] float[] m_accuracy_rank_values = null;
	[SerializeField] float[] m_xp_increase_rank_values = null;
	[SerializeField] float[] m_energy_regen_rank_values = null;

	Joystick m_default_joystick = null;
	Joystick[] m_unlockable_joysticks = null;

	/// <summary>
	/// Squared form of TOUCH_DRAG_DEAD_ZONE (10 * 10 = 100), so update can compare against
	/// sqrMagnitude without a square root; Start may lower it to 0.
	/// </summary>
	float m_touch_drag_dead_zone_sqr = 100f;

	Joystick m_current_joystick = null;
	[SerializeField] float m_max_angle_of_rotation = 30f;

	float m_timer = 1f;                                             // used for Slerp, acts as the interpolated variable; set to a value >= 1 to ensure that update is not called on initialization
	[SerializeField] float m_time_step = 3f;                        // the slerp step in seconds

	/// <summary>
	/// -1 means the default joystick is active; any other value is an index into
	/// m_unlockable_joysticks.
	/// </summary>
	int m_current_joystick_index = -1;

	Vector2 m_delta_position = Vector2.zero;

	NamedValueObject m_joystick_object = null;
	NamedValueFloat m_regen_timer = null;

	public static event System.Action on_joystick_changed_event;

	public void Awake()
	{
		if(!s_instance)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one JoystickManager in scene!");
		}
	}	
	
	public void Start()
	{

 		// On the two device models named in the constants the dead zone becomes 0, so any non-zero
 		// drag reorients the joystick.
 		if(SystemInfo.deviceModel == ANDROID_OPT1_KOREAN ||
		   SystemInfo.deviceModel == ANDROID_OPT1_AMERICAN)
		{
			m_touch_drag_dead_zone_sqr = 0f;
		}
	}

	public static JoystickManager get_instance()
	{
		return s_instance;
	}

	public void init(GameUIManager game_ui_manager)
	{
        // Scene 0 uses the arcade joystick set and every other scene number uses the space set;
        // toggle_joystick reads these fields, so this must come first.
        if( GameBase.get_scene_number_static()==0)
        {
            m_default_joystick          = m_default_arcade_joystick;
		    m_unlockable_joysticks      = m_unlockable_arcade_joysticks;
        }
        else
        {
            m_default_joystick          = m_default_space_joystick;
		    m_unlockable_joysticks      = m_unlockable_space_joysticks;
        }
		m_joystick_object = NamedValueRegistry.Root.set_object("JoystickManager.current_joystick", null);
		m_regen_timer = NamedValueRegistry.Root.set_float("JoystickManager.current_regen_time", 0.0f);
		
		// Load default joystick.
		toggle_joystick(m_default_joystick);

		// LISTENERS.
		ResourceLoader.on_screen_loaded_event += on_screen_loaded_listener;
		ResourceLoader.on_screen_unloaded_event += on_screen_unloaded_listener;
	}
	
	void OnDestroy()
	{
		ResourceLoader.on_screen_loaded_event -= on_screen_loaded_listener;
		ResourceLoader.on_screen_unloaded_event -= on_screen_unloaded_listener;
	}

	void on_screen_loaded_listener()
	{
		center_joystick();
	}
	
	void on_screen_unloaded_listener()
	{
		center_joystick();
	}
	
	public void update(bool accepting_input)
	{
		// While m_timer is below 1 a slerp is in progress; with m_time_step at 3 it reaches 1 in
		// about a third of a second, and Quaternion.Slerp clamps a last step past 1. This runs
		// even when input is refused, so a started motion still finishes.
		if(m_timer < 1f)
		{
			m_timer += m_time_step * Time.deltaTime;
			if(m_current_joystick)
			{
				JoystickParent.Instance.update(m_timer);
			}
		}

		if(accepting_input && InputHelper.get_touch_count() > 0)
		{
			// The delta is added before the phase check and discarded on Began, so the sum only
			// covers movement after the touch started.
			m_delta_position += InputHelper.get_touch_delta_position(0);
			if(InputHelper.get_touch_phase(0) == TouchPhase.Began)
			{
				m_delta_position = Vector2.zero;
			}
			else if(InputHelper.get_touch_phase(0) == TouchPhase.Moved)
			{
				// Compares the total drag since Began, not this frame's delta. Example: (6, 8)
				// gives 100, which is not above the default 100, so the joystick centres; (9, 8)
				// gives 145 and reorients toward about (0.75, 0.66). Stationary frames change
				// nothing.
				if(Mathf.Abs(m_delta_position.sqrMagnitude) > m_touch_drag_dead_zone_sqr)
				{
					Vector2 normalized_delta_position = m_delta_position;
					normalized_delta_position.Normalize();
					reorient_joystick(normalized_delta_position.x, normalized_delta_position.y);
				}
				else
				{
					center_joystick();
				}
			}
			else if(InputHelper.get_touch_phase(0) == TouchPhase.Ended)
			{
				center_joystick();
			}
		}
	}
	
	public Vector2 get_move_direction()
	{
		if(m_current_joystick)
		{
			return JoystickParent.Instance.get_move_direction();
		}
		else
		{
			return new Vector2(0, 0);
		}
	}
	
	public void toggle_joystick(int index)
	{
		if(m_unlockable_joysticks != null && m_unlockable_joysticks.Length == 0)
		{
			return;
		}
		
		// Reselecting the current index does nothing, so no re-init or change event happens.
		if(m_current_joystick_index == index)
		{
			return;
		}
		
		// A valid index with a non-null entry becomes current; a null entry leaves the selection
		// unchanged.
		if(MathHelper.within(index, 0, m_unlockable_joysticks.Length))
		{
			if(m_unlockable_joysticks[index])
			{
				if(m_current_joystick_index == index)
				{
					m_current_joystick_index = -1;
					toggle_joystick(m_default_joystick);
				}
				else
				{
					m_current_joystick_index = index;
					toggle_joystick(m_unlockable_joysticks[index]);
				}
			}
		}
		else if(m_current_joystick != null && m_current_joystick_index != -1)
		{
			// An out-of-range index, such as a saved -1, drops back to the default only while an
			// unlockable joystick is active.
			m_current_joystick_index = -1;
			toggle_joystick(m_default_joystick);
		}
	}
	
	void toggle_joystick(Joystick joystick)
	{
		if(joystick == null)
		{
			return;
		}
		
		m_current_joystick = joystick;
		// Publishes the joystick object under the registry name set in init, then raises
		// on_joystick_changed_event before calling the new joystick's init, so listeners run
		// first.
		m_joystick_object.set_value(m_current_joystick.JoystickObject);
		
		if(on_joystick_changed_event != null)
		{
			on_joystick_changed_event();
		}
		
		m_current_joystick.init();
	}
	
	public int get_current_joystick_idx()
	{
		return m_current_joystick_index;
	}
	
	public Joystick get_current_joystick()
	{
		return m_current_joystick;
	}
	
	public void set_current_consumable_timer(float normalized_position)
	{
		m_regen_timer.set_value(normalized_position);
	}
	
	// Save and Load.
	public void save_instance_data(int scene)
	{
		SaveSystem.set_int("JoystickwManager::scene_" + scene + "::current_joystick", m_current_joystick_index);
	}

	public void load_instance_data(int scene)
	{
		// The current index is the fallback, so when nothing is saved toggle_joystick sees the
		// same index and does nothing.
		int current_joystick_index 				= SaveSystem.get_int("JoystickwManager::scene_" + scene + "::current_joystick", m_current_joystick_index);
		toggle_joystick(current_joystick_index);
	}
	
	void reorient_joystick(float delta_x, float delta_y)
	{
		if(m_current_joystick)
		{
			JoystickParent.Instance.reorient_joystick(delta_x, delta_y, m_max_angle_of_rotation);
			// Resetting m_timer to 0 makes update replay the slerp from the current rotation
			// toward the new target.
			m_timer = 0.0f;
		}
	}
	
	public void center_joystick()
	{
		if(m_current_joystick)
		{
			JoystickParent.Instance.center_joystick();
			m_timer = 0.0f;
		}
	}
	
	// Accessors and mutators.
	public float get_current_joystick_accuracy()
	{
		if(m_current_joystick)
		{
			return get_accuracy_rank_value(m_current_joystick.get_accuracy_rank());
		}
		else
		{
			return 1.0f;
		}
	}

	public Joystick get_unlockable_joystick(int index)
	{
		if(index == -1)
		{
			return m_default_joystick;
		}

		if(m_unlockable_joysticks.Length == 0)
		{
			Debug.Log("Unlockable joysticks is empty.");
			return null;
		}

		if(index >= m_unlockable_joysticks.Length)
		{
			Debug.LogError("Index is larger than unlockable joysticks.");
			return null;
		}

		return m_unlockable_joysticks[index];
	}

	public float get_accuracy_rank_value(int rank)
	{
		if(m_accuracy_rank_values.Length == 0)
		{
			Debug.Log("Accuracy rank values not set up.");
			return 0.0f;
		}
		
		// Ranks are 1-based: rank 1 reads element 0. An empty table or an out-of-range rank
		// returns 0.
		int index = rank - 1;
		if(!MathHelper.within(index, 0, m_accuracy_rank_values.Length))
		{
			Debug.Log("Accuracy rank out of bounds at index " + index);
			return 0.0f;
		}
		
		return m_accuracy_rank_values[index];
	}

	public float get_xp_increase_rank_value(int rank)
	{
		if(m_xp_increase_rank_values.Length == 0)
		{
			Debug.Log("XP increase rank values not set up.");
			return 0.0f;
		}

		int index = rank - 1;
		if(!MathHelper.within(index, 0, m_xp_increase_rank_values.Length))
		{
			Debug.Log("XP Increase rank out of bounds at index " + index);
			return 0.0f;
		}

		// Entries are percentages turned into a multiplier: 25 gives 1 + 25 / 100 = 1.25. A
		// negative entry yields a neutral 1.0, unlike the 0 returned for a missing or out-of-range
		// entry.
		float value = m_xp_increase_rank_values[index];
		if(value < 0.0f)
		{
			Debug.Log("XP increase value for rank " + rank + " is negative.");
			return 1.0f;
		}

		float percentage = (1.0f + (value / 100.0f));
		return percentage;
	}
	
	public float get_energy_regen_rank_value(int rank)
	{
		if(m_energy_regen_rank_values.Length == 0)
		{
			Debug.Log("Energy regen rank values not set up.");
			return 0.0f;
		}
		
		int index = rank - 1;
		if(!MathHelper.within(index, 0, m_energy_regen_rank_values.Length))
		{
			Debug.Log("Energy regen rank out of bounds at index " + index);
			return 0.0f;
		}
		
		return m_energy_regen_rank_values[index];
	}
}
