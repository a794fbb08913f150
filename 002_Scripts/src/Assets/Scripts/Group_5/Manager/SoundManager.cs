using UnityEngine;

public class SoundItem : MonoBehaviour 
{	
	/// <summary>
	/// Values are used as array indices in SoundManager: they must run contiguously from 0, with
	/// SOUNDS_SIZE last as the count.
	/// </summary>
	public enum SoundEnum
	{
		// ----- Backgrounds... ----- // 
		SOUND_NONE = -1,
		
		SOUND_ARCADE_BACKGROUND     = 0,		
		SOUND_SPACE_BACKGROUND      = 1,
		
		SOUND_MAGNET_POWER          = 2,		
		SOUND_BOMB_POWER            = 3,		
		SOUND_IRON_GRIP_POWER       = 4,		
		SOUND_FLING_POWER           = 5,		
		SOUND_LASER_POWER           = 6,		
		SOUND_GRAVITY_POWER         = 7,		
		SOUND_MULTI_CLAW_POWER      = 8,		
		SOUND_SUPERNOVA_POWER       = 9,
		
		SOUND_SPECIAL_ITEM_FALL     = 10,		
		SOUND_PRIZE_FALL            = 11,		
		SOUND_PUZZLE_FALL           = 12,		
		SOUND_COIN_FALL             = 13,
		
		SOUND_SPECIAL_ITEM_COLLECTED= 14,		
		SOUND_PRIZE_COLLECTED       = 15,		
		SOUND_PUZZLE_COLLECTED      = 16,		
		SOUND_COIN_COLLECTED        = 17,
		
		SOUND_MOVE_CRANE            = 18,		
		SOUND_CLAW_DROP             = 19,
		
		SOUND_PURCHASE_SOUND        = 20,
		
		SOUND_LEVEL_UP              = 21,
		SOUND_MISSION_COMPLETE      = 22,
		SOUND_OK                    = 23,
		SOUND_CANCEL                = 24,
		
		SOUND_POWER_USED            = 25,
		
		SOUND_TRADE_IN_COLLECTION   = 26,
		
		SOUND_OUT_OF_GRABS          = 27,
		SOUND_GRAB_REGENERATED      = 28,
		
		SOUND_NO_ENERGY             = 29,
		
		SOUND_COLLECTION_SET_COMPLETE = 30,
		
		SOUNDS_SIZE
	}
	
	// ----- Variables ----- //
	// --------------------- //
	[SerializeField]
	private AudioClip   m_sound_file;					// The sound.

	[SerializeField]
	private SoundEnum   m_sound_play_event = SoundEnum.SOUND_NONE;	// the event that this sound is mapped to.
	
	// ----- Methods ----- //
	// ------------------- //
	/**
	 * Returns sound play event that this sound maps to.
	 **/
	public SoundEnum get_play_event()
	{
		return m_sound_play_event;
	}
	
	/**
	 * Returns sound file for this item.
	 **/
	public AudioClip get_sound_file()
	{
		return m_sound_file;
	}
	
}	// End of SoundItem Class

public class SoundManager : MonoBehaviour 
{
	// ----- Singleton ----- //
	private static SoundManager s_instance = null;
	
	// ----- Public Variables ----- //
	// ---------------------------- //
	[SerializeField]
	private AudioSource m_audio_source;
	[SerializeField]
	private AudioSource m_looping_audio_source;
	[SerializeField]
	private AudioSource m_music_source;			// The audio source used for background music to sounds.
	
	// ----- Private Variables ----- //
	// ----------------------------- //
	private SoundItem[] m_sound_array;		// Sounds we have pre-loaded.
	private bool        m_sound_enabled = true;
	private bool        m_music_enabled = true;
	
	/// <summary>
	/// Uses the same bit layout as save_instance_data; 5 means sound and music both on.
	/// </summary>
	private int         m_sound_status = 5;			// Like Initial sound status 
	
	// ----- Methods ----- //
	// ------------------- //
	public void Awake ()
	{
		// A second instance logs an error but the first stays registered.
		if( !s_instance )
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one SoundManager in scene");
		}
	}	// End of function Awake()
	
	public static SoundManager get_instance ()
	{
		return s_instance;
	}	// End of function get_instance()
	
	public void init()
	{
		// Unmapped events leave null slots. If two items share an event, the last one found wins.
		m_sound_array = new SoundItem[ (int)SoundItem.SoundEnum.SOUNDS_SIZE ];
		SoundItem[] sounds = gameObject.GetComponentsInChildren<SoundItem>();
		foreach( SoundItem item in sounds )
		{
			if( item.get_play_event() != SoundItem.SoundEnum.SOUND_NONE &&
			    item.get_play_event() != SoundItem.SoundEnum.SOUNDS_SIZE )
			{
				m_sound_array[(int)item.get_play_event() ] = item;
			}
		}
	}	// End of function init()
	
	public void play_sound( SoundItem.SoundEnum play_event, bool looping = false )
	{
		// Check if sound is enabled.
		if( !m_sound_enabled ) return;

		// init must have run first; play_sound does not check for a null m_sound_array.
		if( m_sound_array.Length == 0 || play_event == SoundItem.SoundEnum.SOUND_NONE ||
		    play_event == SoundItem.SoundEnum.SOUNDS_SIZE )
			return;
		
		// ----- Get the correct audio clip file for this item first. ----- //
		SoundItem item = m_sound_array[ (int)play_event ];
			
		
		// If we are not looping this sound then we just want to and play it.
		if( ! looping )
		{
			// Unity's implicit bool check skips a missing source, an unmapped slot or a missing
			// clip.
			if( m_audio_source && item && item.get_sound_file() )
			{
				m_audio_source.PlayOneShot( item.get_sound_file() );
			}
		}
		else		// Else we are looping we we want to hand this off to the correct audio source.
		{
			// Just set properties for the looping audio source.
			if( m_looping_audio_source && item && item.get_sound_file() )
			{
				// Just in case something is already looping and hasn't stopped yet.
				if( m_looping_audio_source.isPlaying )
				{
					// Only one looping sound plays at a time; a new looping request replaces the
					// current one.
					m_looping_audio_source.Stop();
				}
				
				// Set the audio source to the correct clip first.
				m_looping_audio_source.clip = item.get_sound_file();
				m_looping_audio_source.Play();	// The clip will be set to loop in the editor.
			}
		}
		
	}	// End of function play_sound()
	
	
	public void stop_sound( SoundItem.SoundEnum play_event )
	{
		// Check if sound is enabled.
		if (m_sound_enabled == false || m_sound_array == null || m_looping_audio_source == null || m_looping_audio_source.isPlaying == false)
		{
			return;
		}
		
		int event_index = (int)play_event;
		if( MathHelper.within( event_index, 0, m_sound_array.Length ) )
		{
			// Get the correct audio clip file for this item first
			SoundItem item = m_sound_array[ event_index ];
			
			// Stops the loop only if its clip is the one mapped to this event, so stopping another
			// event leaves it playing.
			if( m_looping_audio_source && item && m_looping_audio_source.clip == item.get_sound_file() )
			{
				m_looping_audio_source.Stop();
			}
		}
	}	// End of function stop_sound()
	
	public void toggle_sound()
	{
		m_sound_enabled = !m_sound_enabled;
		
		// Turning sound off stops the loop; turning it back on does not restart it.
		if( !m_sound_enabled )
		{
			if( m_looping_audio_source && m_looping_audio_source.isPlaying )
			{
				m_looping_audio_source.Stop();
			}
		}
	}	// End of function toggle_sound()
	
	public bool is_sound_on()
	{
		return m_sound_enabled;
	}	// End of function is_sound_on()
	
	public void toggle_music()
	{
		m_music_enabled = !m_music_enabled;
		if( m_music_source )
		{
			if ( m_music_enabled )
			{
				m_music_source.Play();
			}
			else
			{
				m_music_source.Stop();
			}
		}
		
	}	// End of function toggle_music()
	
	public bool is_music_on()
	{
		return m_music_enabled;
		
	}	// End of function is_music_on()
	
	public void save_instance_data ()
	{
		// Save sound & music enabled
		int store = (m_music_enabled ? 1 << 2 : 0) + (m_sound_enabled ? 1 : 0);
		PlayerPrefs.SetInt("SoundManager::sound_and_music_enabled", store);
	}	// End of function save_instance_data()
	
	public void load_instance_data ()
	{
		// Defaults to 5, both on, when nothing has been saved.
		int injest = PlayerPrefs.GetInt("SoundManager::sound_and_music_enabled", 5);	// Initial sound status 
		m_sound_enabled = ((injest & 1) == 0) ? false : true;
		m_music_enabled = ((injest & 4) == 0) ? false : true;
		
		if( m_music_enabled && m_music_source )
		{
			m_music_source.Play();
		}
	}	// End of function load_instance_data()
	
	
	// Stores current sound status
	void save_status()
	{
		// Same encoding as save_instance_data, kept in memory rather than in PlayerPrefs.
		m_sound_status = (m_music_enabled ? 1 << 2 : 0) + (m_sound_enabled ? 1 : 0);
	}
	
	// Loads stored sound status
	void load_status()
	{
		m_sound_enabled = ((m_sound_status & 1) == 0) ? false : true;
		m_music_enabled = ((m_sound_status & 4) == 0) ? false : true;
	}
	
	// Disables m_sound_enabled & m_music_enabled
	public void pause_sounds()
	{
		// Only flags change; no audio source is stopped here or restarted on unpause. A second
		// pause before unpause saves the already cleared flags, so unpause then leaves both off.
		save_status();
		
		m_sound_enabled = false;
		m_music_enabled = false;
	}
	
	// Loads m_sound_enabled & m_music_enabled back
	public void unpause_sounds()
	{
		load_status();
	}
	
}	// End of SoundManager Class
