/*
 * Drives eight legacy particle emitters, one per FXTypes value, taken from serialized GameObjects.
 * init must run first: it builds parallel arrays, indexed by enum value, that hold each emitter,
 * its default emission range and a time-to-live countdown. activate_fx moves an emitter into place
 * and starts it, with optional overrides. update is not a Unity message, so a caller must invoke
 * it each frame; it switches off timed emitters when their countdown ends. The clone variants
 * instantiate a copy of the effect object and leave it outside that timing.
 */
using UnityEngine;

public class FXManager : MonoBehaviour 
{

	/// <summary>
	/// The numeric values double as array indices, so values 0 to 7 must match their slots in init,
	/// and NUM_FX_TYPES sizes the arrays. FX_NONE has no slot.
	/// </summary>
	public enum FXTypes
	{
		FX_NONE				= -1,
		FX_PUZZLE			=  0,
		FX_LEVEL_UP			=  1,
		FX_COIN_COLLECTED	=  2,
		FX_ITEM_COLLECTED	=  3,
		FX_SPECIAL_ITEM		=  4,
		FX_EXPLOSION		=  5,
		FX_HEAVY_PICKUP		=  6,
		FX_VERY_HEAVY_PICKUP=  7,
		
		NUM_FX_TYPES		=  8
	};

	[SerializeField] private GameObject m_puzzle_fx;
	[SerializeField] private GameObject m_level_fx;
	[SerializeField] private GameObject m_item_collected_fx;
	[SerializeField] private GameObject m_coin_collected_fx;
	[SerializeField] private GameObject m_special_item_fx;
	[SerializeField] private GameObject m_explosion_fx;	
	[SerializeField] private GameObject m_heavy_pickup_fx;	
	[SerializeField] private GameObject m_very_heavy_pickup_fx;		

	[SerializeField] private Transform m_center_position;
	[SerializeField] private Transform m_item_collected_position;

	/// <summary>
	/// All the arrays below share this indexing and stay null until init runs.
	/// </summary>
	private ParticleEmitter[]	m_fx_array;

	private float[]		m_default_min_emission;
	private float[]		m_default_max_emission;

	/// <summary>
	/// Seconds left before update stops emission; only slots with m_uses_time_to_live set count
	/// down.
	/// </summary>
	private float[]		m_time_to_live;
	private bool[]		m_uses_time_to_live;

	private static FXManager s_instance = null;

	/// <summary>
	/// A duplicate logs an error and does not replace the first instance.
	/// </summary>
	public void Awake()
	{
		if (s_instance)
		{
			Debug.LogError("More than one SoundManager in scene");
		}
		else
		{
			s_instance = this;
		}
	}
	public static FXManager get_instance()
	{
		return s_instance;
	}
	
	/// <summary>
	/// Every serialized effect object must carry a ParticleEmitter, because its default emission
	/// values are read directly from it.
	/// </summary>
	public void init()
	{
		int max_size = (int) FXTypes.NUM_FX_TYPES;
		m_fx_array = new ParticleEmitter[max_size];

		m_time_to_live = new float[max_size];
		m_uses_time_to_live = new bool[max_size];

		m_default_min_emission = new float[max_size];
		m_default_max_emission = new float[max_size];

		if (m_fx_array.Length > 0)
		{
			int count = 0;
			m_fx_array[count] = m_puzzle_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			// Puzzle and special item slots are not timed, so update never switches them off.
			m_uses_time_to_live[count] = false;
			
			// The default emission range is captured only here, and enable_fx restores it whenever
			// a call passes no override.
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;

			// Slots are filled by enum value, not in order, so a new type needs both an enum entry
			// and a block here.
			count = (int)FXTypes.FX_SPECIAL_ITEM;
			m_fx_array[count] = m_special_item_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = false;
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
			
			count = (int)FXTypes.FX_LEVEL_UP;
			m_fx_array[count] = m_level_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
			
			count = (int)FXTypes.FX_COIN_COLLECTED;
			m_fx_array[count] = m_coin_collected_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;			

			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;

			count = (int)FXTypes.FX_ITEM_COLLECTED;
			m_fx_array[count] = m_item_collected_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;						
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
			
			count = (int)FXTypes.FX_EXPLOSION;
			m_fx_array[count] = m_explosion_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;						
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
			
			count = (int)FXTypes.FX_HEAVY_PICKUP;
			m_fx_array[count] = m_heavy_pickup_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;						
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
			
			count = (int)FXTypes.FX_VERY_HEAVY_PICKUP;
			m_fx_array[count] = m_very_heavy_pickup_fx.GetComponent<ParticleEmitter>();
			m_time_to_live[count] = 0;
			m_uses_time_to_live[count] = true;						
			
			m_default_min_emission[count] = m_fx_array[count].minEmission;
			m_default_max_emission[count] = m_fx_array[count].maxEmission;
		}
		else
		{
			Debug.LogError("Unable to cache Particle Emitters");
		}
	}
	
	/// <summary>
	/// Returns the minimum captured by init, or logs an error and returns 0 when the index fails
	/// the range check, as FX_NONE does.
	/// </summary>
	public float get_default_min_emission(FXTypes fx_type)
	{
		int index = (int)fx_type;
		if (
			MathHelper.within(
				index,
			 	0,
				m_default_min_emission.Length
			)
		)
		{
			return m_default_min_emission[index];
		}
		Debug.LogError("Default min Emission out of bounds");
		return 0;
	}
	
	public float get_default_max_emission(FXTypes fx_type)
	{
		int index = (int)fx_type;
		if (
				MathHelper.within(
					index,
				 	0,
					m_default_max_emission.Length
				)
			)
		{
			return m_default_max_emission[index];
		}
		Debug.LogError("Default max Emission out of bounds");
		return 0;
	}
	
	/// <summary>
	/// Subtracts the frame time from each timed slot, turns emission off at zero and clamps the
	/// timer there. For example, 0.5 seconds at 0.02 seconds per frame stops emitting after 25
	/// calls.
	/// </summary>
	public void update()
	{
		float dt = Time.deltaTime;

		// A mismatch is only logged, and the loop still runs.
		if (m_time_to_live.Length != m_uses_time_to_live.Length)
		{
			Debug.LogError("Time to live arrays are out of sync");	
		}
		
		for(int i = 0; i < m_time_to_live.Length; ++i)
		{
			if (m_uses_time_to_live[i])
			{
				m_time_to_live[i] -= dt;
				if (m_time_to_live[i] <= 0)
				{
					m_time_to_live[i] = 0;
					m_fx_array[i].emit = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the shared effect object to the fixed anchor for its type and starts it. Only level
	/// up, item collected and coin collected have anchors; any other type logs an error and is
	/// placed at the origin.
	/// </summary>
	public void activate_fx(
		FXTypes fx_type, 
		float time_to_live = 0,
		float override_min_emission = 0,
		float override_max_emission = 0
	)
	{
		Vector3 pos = find_position(fx_type);
		GameObject obj = get_fx_with_type(fx_type);
		if (obj)
		{
			obj.transform.position = pos;
		}
		enable_fx(
			fx_type, 
			true, 
			time_to_live,
			override_min_emission,
			override_max_emission);
	}	
	
	public void activate_fx(
		FXTypes fx_type, 
		Vector3 position,
		float time_to_live = 0,
		float override_min_emission = 0,
		float override_max_emission = 0
	)
	{
		GameObject obj = get_fx_with_type(fx_type);
		if (obj)
		{
			obj.transform.position = position;
		}
		enable_fx(
			fx_type, 
			true, 
			time_to_live,
			override_min_emission,
			override_max_emission);
	}


	/// <summary>
	/// The copy keeps the prefab's emission settings, gets no countdown, and is never destroyed by
	/// this class.
	/// </summary>
	public void clone_and_activate_fx(
		FXTypes fx_type, 
		Vector3 position
	    )
	{
		GameObject fx_obj = get_fx_with_type(fx_type);
		GameObject fx_obj_clone = (GameObject)GameObject.Instantiate(fx_obj);
		if (fx_obj_clone)
		{
			fx_obj_clone.transform.position = position;
		}
		enable_fx_clone(fx_obj_clone, true);
	}
	
	/// <summary>
	/// Parents a copy under the given transform so it follows that object. The position writes
	/// leave the copy at the parent's world position.
	/// </summary>
	public void activate_fx(
		FXTypes fx_type, 
		Transform attach_to_object
	    )
	{
		GameObject fx_obj = get_fx_with_type(fx_type);
		GameObject fx_obj_clone = (GameObject)GameObject.Instantiate(fx_obj);
		if (fx_obj_clone)
		{
			fx_obj_clone.transform.parent = attach_to_object;
			fx_obj_clone.transform.localPosition = new Vector3(0,0,0);
			fx_obj_clone.transform.position = new Vector3(0,0,0);
			fx_obj_clone.transform.position = attach_to_object.transform.position;
		}

		enable_fx_clone(fx_obj_clone, true);
	}
	
	/// <summary>
	/// An override of zero or less means the default is used: the countdown falls back to the
	/// emitter's maxEnergy, and emission falls back to the range captured in init. For example,
	/// activate_fx(FX_EXPLOSION, 2) stops after 2 seconds, while a later call with no time to live
	/// uses maxEnergy.
	/// </summary>
	private void enable_fx(
		FXTypes fx_type, 
		bool on_off = true, 
		float override_time_to_live = 0,
		float override_min_emission = 0,
		float override_max_emission = 0
	)
	{
		int fx_index = (int) fx_type;
		// FX_NONE fails this check, so the call does nothing.
		if (MathHelper.within(fx_index,0, m_fx_array.Length))
		{
			m_fx_array[fx_index].enabled = on_off;
			m_fx_array[fx_index].emit = on_off;

			if (on_off)
			{
				if (override_time_to_live > 0)
				{
					m_time_to_live[fx_index] = override_time_to_live;
				}
				else
				{
					m_time_to_live[fx_index] = m_fx_array[fx_index].maxEnergy;
				}
					
				if (override_min_emission > 0)
				{
					m_fx_array[fx_index].minEmission = override_min_emission;
				}
				else
				{
					m_fx_array[fx_index].minEmission = m_default_min_emission[fx_index];
				}
					
				if (override_max_emission > 0)
				{
					m_fx_array[fx_index].maxEmission = override_max_emission;
				}
				else
				{
					m_fx_array[fx_index].maxEmission = m_default_max_emission[fx_index];
				}
			}
			else
			{
				// Clearing the countdown means update just keeps the slot at zero.
				m_time_to_live[fx_index] = 0;
			}
		}
	}
	
	private void enable_fx_clone(
		GameObject fx_obj_clone, 
		bool on_off = true
	    )
	{
		ParticleEmitter emitter = 
			fx_obj_clone.GetComponent<ParticleEmitter>();

		if (emitter)
		{
			emitter.enabled = on_off;
			emitter.emit = on_off;
		}
	}
	
	private Vector3 find_position(FXTypes fx_type)
	{
		switch(fx_type)
		{
		case (FXTypes.FX_LEVEL_UP):
			return m_center_position.position;
		case (FXTypes.FX_ITEM_COLLECTED):
			return  m_item_collected_position.position;
		case (FXTypes.FX_COIN_COLLECTED):
			return  m_item_collected_position.position;
		}
		Debug.LogError("Unhandle find position");
		return new Vector3(0,0,0);
	}

	/// <summary>
	/// Maps each type to its serialized object. FX_NONE and NUM_FX_TYPES get null, and the
	/// position-based activate_fx overloads then skip moving the object.
	/// </summary>
	private GameObject get_fx_with_type(FXTypes fx_type)
	{
		switch(fx_type)
		{
		case (FXTypes.FX_PUZZLE): 				return m_puzzle_fx;		
		case (FXTypes.FX_LEVEL_UP): 			return m_level_fx;		
		case (FXTypes.FX_COIN_COLLECTED): 		return m_coin_collected_fx;		
		case (FXTypes.FX_ITEM_COLLECTED): 		return m_item_collected_fx;		
		case (FXTypes.FX_SPECIAL_ITEM): 		return m_special_item_fx;		
		case (FXTypes.FX_EXPLOSION): 			return m_explosion_fx;		
		case (FXTypes.FX_HEAVY_PICKUP): 		return m_heavy_pickup_fx;		
		case (FXTypes.FX_VERY_HEAVY_PICKUP): 	return m_very_heavy_pickup_fx;		
		}
		return null;
	}
}
