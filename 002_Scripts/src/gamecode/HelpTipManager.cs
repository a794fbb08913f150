/*
 * Shows one help tip at a time. init builds the type-to-text map and registers a named text value
 * and a dismiss callback. bring_in_help_tip creates or reactivates the tip object and publishes
 * the tip's text through that named value, and both dismiss methods lead into cleanup. Display and
 * dismissal raise static events carrying a dictionary with the tip's type, and dismissal also
 * raises an event carrying the enum value. The current tip type is the state shared between
 * showing and dismissing. init must run before any tip is shown, since the map and the named value
 * are created only there.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HelpTipManager : MonoBehaviourSingleton<HelpTipManager>
{
	[SerializeField]
	private ResourceID m_tip_prefab;
	
	/// <summary>
	/// NONE and SIZE have no text in the map, so asking for either one hides the tip object.
	/// </summary>
	public enum HelpItemTypes
	{
		NONE = -1,
		MOVING = 0,
		GRABBING,
		SPEND_PRIZELINE,
		OPEN_MENU,
		POWERS,
		FLICK,
		PRIZE_TRADING,
		NAVIGATE_PRIZE_SCREEN,
		OPEN_PRIZE_SCREEN,
		STRONG_CLAW,
		MAGNET_CLAW,
		TOO_CLOSE,
		OPEN_HELP,
		PHASE_OUT,
		TRACTOR_BEAM,
		BLACK_HOLE,
		NO_INTERNET,
		PUZZLE_COMPLETE,
		FIRST_RANK_UP,
		JOYSTICK,
		PUZZLE_FRAME,
		MACHINE_THEMES,
		
		SIZE
	}
	
	/// <summary>
	/// Subscribers receive a dictionary with a single "Type" entry, built by
	/// generate_additional_data.
	/// </summary>
	public static event System.Action<Dictionary<string, string> > on_tip_displayed_event = null;
	public static event System.Action<Dictionary<string, string> > on_tip_dismissed_event = null;
	
	/// <summary>
	/// These texts become the map values in init; a type needs an entry there, or bring_in_help_tip
	/// hides the tip instead of showing it.
	/// </summary>
	private string m_text_moving = "Remember, drag across the screen to move the claw around.";
	private string m_text_grabbing = "To Grab Items, use the Grab Button!";
	private string m_text_open_menu = "Use the Menu Button to Access the Prize Screen!";
	private string m_text_spend_prizeline = "You Completed a Prizeline! Trade it in for a Bonus!";
	private string m_text_powers = "Your claw has Powers! Tap the icons on the right to use them!";
	private string m_text_flick = "Use the Flick Power then Tap an Item! Your prize will go to the Chute!";
	private string m_text_prize_trading = "You've completed a Prizeline! Trade it in for a Bonus!";
	private string m_text_navigate_prize_screen = "This is the Puzzle! Use the tab to see your Prizes!";
	private string m_text_open_prize_screen = "Return to the Prize Screen by using the Prize Button in the Menu.";
	private string m_text_strong_claw = "Get a Better Grip on Prizes by Using Strong Claw!";
	private string m_text_magnet_claw = "Use the Magnet to grab lots of Prizes at one time!";
	private string m_text_too_close = "You're too close to the Basket!";
	private string m_text_open_help = "Use the Help option in the Menu to master the game!";
	private string m_text_first_rank_up = "You Ranked up this Prizeline! Trade in more!";
	private string m_text_puzzle_complete = "You Completed the Puzzle! Use the Button to Switch Puzzles!";
	private string m_text_joystick = "Joysticks improve the accuracy of your grabs!";
	private string m_text_puzzle_frame = "Buy a new Puzzle Frame to give your puzzle a facelift!";
	private string m_text_machine_themes = "Change the look of the machine with a new Machine Theme!";
	private string m_text_phase_out = "Use the Phase Out power to vaporize the coins!";
	private string m_text_tractor_beam = "Use the Tractor Beam to abduct any Prize!";
	private string m_text_black_hole = "Sick of the Prizes in play? Use the Black Hole!";
	private string m_text_no_internet = "Unable to connect. Are you connected to the Internet?";
	
	private HelpItemTypes m_current_tip_type = HelpItemTypes.NONE;
	private NamedValueString m_current_tip_text = null;
	
	private Dictionary< HelpItemTypes, string > m_types_to_text;
	
	private GameObject m_current_tip_obj = null;
	
	private bool m_is_initialized = false;
	
	/// <summary>
	/// Cleared in init, so handlers attached before the first init are dropped.
	/// </summary>
	public static System.Action<HelpItemTypes> s_help_tip_dismissed_event = null;
	
	public HelpTipManager() { }
	
		
	void Start()
	{
		Instance = this;
	}
	
	public void init()
	{
		// The guard makes repeated init calls harmless; without it the second round of Add calls
		// would throw ArgumentException on duplicate keys.
		if( m_is_initialized )
		{
			return;
		}
		
		m_is_initialized = true;
		
		s_help_tip_dismissed_event = null;
		
		m_types_to_text = new Dictionary< HelpItemTypes, string >();
		m_types_to_text.Add( HelpItemTypes.MOVING, m_text_moving );
		m_types_to_text.Add( HelpItemTypes.GRABBING, m_text_grabbing );
		m_types_to_text.Add( HelpItemTypes.SPEND_PRIZELINE, m_text_spend_prizeline );
		m_types_to_text.Add( HelpItemTypes.OPEN_MENU, m_text_open_menu );
		m_types_to_text.Add( HelpItemTypes.POWERS, m_text_powers );
		m_types_to_text.Add( HelpItemTypes.FLICK, m_text_flick );
		m_types_to_text.Add( HelpItemTypes.PRIZE_TRADING, m_text_prize_trading );
		m_types_to_text.Add( HelpItemTypes.NAVIGATE_PRIZE_SCREEN, m_text_navigate_prize_screen );
		m_types_to_text.Add( HelpItemTypes.OPEN_PRIZE_SCREEN, m_text_open_prize_screen );
		m_types_to_text.Add( HelpItemTypes.STRONG_CLAW, m_text_strong_claw );
		m_types_to_text.Add( HelpItemTypes.MAGNET_CLAW, m_text_magnet_claw );
		m_types_to_text.Add( HelpItemTypes.TOO_CLOSE, m_text_too_close );
		m_types_to_text.Add( HelpItemTypes.OPEN_HELP, m_text_open_help );
		m_types_to_text.Add( HelpItemTypes.PHASE_OUT, m_text_phase_out );
		m_types_to_text.Add( HelpItemTypes.TRACTOR_BEAM, m_text_tractor_beam );
		m_types_to_text.Add( HelpItemTypes.BLACK_HOLE, m_text_black_hole );
		m_types_to_text.Add( HelpItemTypes.NO_INTERNET, m_text_no_internet );
		m_types_to_text.Add( HelpItemTypes.PUZZLE_COMPLETE, m_text_puzzle_complete );
		m_types_to_text.Add( HelpItemTypes.FIRST_RANK_UP, m_text_first_rank_up );
		m_types_to_text.Add( HelpItemTypes.JOYSTICK, m_text_joystick );
		m_types_to_text.Add( HelpItemTypes.PUZZLE_FRAME, m_text_puzzle_frame );
		m_types_to_text.Add( HelpItemTypes.MACHINE_THEMES, m_text_machine_themes );
		
		// Tip text is handed out through the "Tips.tip_text" named value instead of being set on
		// the object directly; bring_in_help_tip updates it through this reference.
		m_current_tip_text = NamedValueRegistry.Root.set_string( "Tips.tip_text", string.Empty );
		
		// Dismissal can also come through the callback registry by name; its handler ignores both
		// arguments.
		CallbackRegistry.register_callback( "Tips.dismiss_help_tip", dismiss_current_tip );
	}
	
	public void bring_in_help_tip( HelpItemTypes help_item_type )
	{
		// The tip object is created once under this manager's transform and is then reused by
		// toggling it active.
		if(m_current_tip_obj == null)
		{
			m_current_tip_obj = ResourceManager.create(m_tip_prefab, gameObject.transform);
		}
		else
		{
			m_current_tip_obj.SetActive(true);
		}
		
		m_current_tip_type = help_item_type;
		
		// A type with no text in the map, such as NONE or SIZE, throws KeyNotFoundException; the
		// object is hidden and no display event fires, but m_current_tip_type keeps the requested
		// value.
		try
		{
			m_current_tip_text.set_value(m_types_to_text[m_current_tip_type]);
		}
		catch( KeyNotFoundException )
		{
			m_current_tip_obj.SetActive(false);
			return;
		}
		
		if(m_current_tip_type == HelpItemTypes.NONE || m_current_tip_type == HelpItemTypes.SIZE)
		{
			m_current_tip_obj.SetActive(false);
			return;
		}
		
		// The event fires only after the text and type are set, so listeners see the new tip type
		// in the data.
		if(on_tip_displayed_event != null)
		{
			on_tip_displayed_event(generate_additional_data());
		}
	}
	
	public void dismiss_help_tip()
	{
		cleanup();
	}
	
	public void dismiss_current_tip(int index, GameObject gameObject)
	{
		cleanup();
	}
	
	private Dictionary< string, string > generate_additional_data()
	{
		Dictionary<string, string> additional_data = new Dictionary<string, string>();
		// The enum name is lowercased and prefixed, so OPEN_MENU gives "tip_open_menu".
		additional_data.Add("Type", "tip_" + m_current_tip_type.ToString().ToLower());
		return additional_data;
	}
	
	private void cleanup()
	{
		// Both events fire before the type resets to NONE; in the reverse order, listeners would
		// receive NONE and "tip_none".
		if(s_help_tip_dismissed_event != null)
		{
			s_help_tip_dismissed_event(m_current_tip_type);
		}
		
		if(on_tip_dismissed_event != null)
		{
			on_tip_dismissed_event(generate_additional_data());
		}
		
		m_current_tip_obj.SetActive(false);
		m_current_tip_type = HelpItemTypes.NONE;
	}
}
