/*
 * Drives the game's UI from one scene instance: init loads the HUD, sets up the shop, prize, help
 * and out-of-consumables screens and registers button callbacks by name, then update must run each
 * frame to poll the back and menu keys, tick timers and pass regen progress to the joystick.
 * Screens open and close through cached ResourceLoaders, and help, prize and puzzle changes also
 * hide or restore the ad banner. Ad state is kept in three flags, restored from the save by
 * load_instance_data and turned off for good by set_ads_disabled. Free grab and coin buttons log a
 * metric, then open rewarded video or an offerwall when online.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Prime31;
using Galnerel.MainUI;

public class GameUIManager : MonoBehaviour
{
	// Enums
	public enum PanelChange
	{
		/// <summary>
		/// Members take consecutive values from 0 in declared order, so reordering or inserting one
		/// changes the value of every member after it.
		/// </summary>
		PANEL_MAIN = 0,
		PANEL_PRIZE,
		PANEL_SHOP,
		PANEL_HELP,
		PANEL_QUIT_TO_MAIN,
		PANEL_SUB_MISSION_MENU,
		PANEL_OPTIONS,
		PANEL_SUB_MENU,
		PANEL_ALL_NOT_SUB, // newly added to signify all screens but the sub screen
		PANEL_SUB, // newly added to single only the sub screen
		PANEL_ALL,
		PANEL_PUZZLE,
		PANEL_SIZE
	}

	// Serializable classes
	[Serializable]
	private class AndroidRemoveAdsDescription 
	{
		public MPTKAspectRatio aspect_ratio = MPTKAspectRatio.AspectOthers;
		public float upward_move_delta;
	}

	// Serialized fields
	[SerializeField] private ResourceID m_hud_top_resource_id;
	[SerializeField] private ResourceID m_hud_bottom_resource_id;
	[SerializeField] private ResourceID m_switch_machines_confirmation_resource_id;
	[SerializeField] private ResourceID m_options_menu_resource_id;
	[SerializeField] private ResourceID m_help_screen_resource_id;
	[SerializeField] private ResourceID m_prize_screen_resource_id;
	[SerializeField] private TimerSystem m_timer_system;
	[SerializeField] private GameObject m_darkened_background;

	// Private fields
	private bool m_free_grabs_alert_flag = false;
	private bool m_in_options = false;
	private const string ARCADE_BACKGROUND_ABC_TEST_STRING = "ab_test_arcade_background_index";
	private bool m_ads_moved;
	/// <summary>
	/// Set by the first Awake only; get_instance returns null until an Awake has run.
	/// </summary>
	private static GameUIManager s_instance = null;
	/// <summary>
	/// Multicast handlers run by return_from_pause; init adds set_can_show_external_ads for good,
	/// while show_out_of_consumables_screen_after_pause adds a handler that removes itself after
	/// one run.
	/// </summary>
	public Action m_return_from_pause_action;
	private int m_switching_coroutines_active = 0;
	private bool m_mission_info_screen_was_active = true;
	private const float DELAY_BEFORE_CONSIDER_MAIN_ACTIVE = 0.5f;
	private const int NUMBER_OF_BLINKS = 10;
	/// <summary>
	/// Seconds per consumable; starts at 60, is replaced by the game's value in init and is the
	/// divisor of update's progress.
	/// </summary>
	private float m_online_regen_time_per_consumable = 60.0f;
	private TextMesh m_current_grab_counter_text_mesh;
	private bool m_blink_counter_coroutine_running;
	private bool m_ads_permanently_removed;
	private bool m_ads_removed;
	/// <summary>
	/// Keeps no-internet tips from stacking; cleared when that tip is dismissed or on
	/// return_from_pause.
	/// </summary>
	private bool m_no_internet_showing;
	/// <summary>
	/// Each loader is looked up from its resource id on first use and then cached; while a lookup
	/// returns null it is retried on the next call.
	/// </summary>
	private ResourceLoader m_switch_machines_confirmation_loader;
	private ResourceLoader m_options_menu_loader;
	private ResourceLoader m_help_screen_loader;
	private ResourceLoader m_prize_screen_loader;

	/// <summary>
	/// Whether the banner is meant to be up; set by delayed_enable_ads, cleared by disable_ads and
	/// by set_ads_disabled unless the shop is open.
	/// </summary>
	private bool m_ads_banner_showing;

	/// <summary>
	/// Tab that the next shop button press opens; set by set_shop_panel_to_go_to and reset to IAP
	/// after each press.
	/// </summary>
	private ShopScreen.ShopTab m_shop_panel_to_go_to = ShopScreen.ShopTab.IAP;

	// Public properties
	public bool IsMainScreenActive	{ get { return !ResourceLoader.IsScreenActive; } }

	// Public methods
	public static GameUIManager get_instance()
	{
		return s_instance;
	}

	// Unity messages
	private void Awake()
	{
		// A second instance only logs an error: s_instance keeps pointing at the first, and the
		// second object stays alive.
		if( !s_instance )
		{
			s_instance = this;
		}
		else
		{
			Debug.LogError("More than one GameUIManager in scene!");
		}
	}

	// Initialize
	public void init( GameBase game, Player player, LevelManager level_manager, PuzzleManager puzzle_manager )
	{
		// The HUD top and bottom are loaded up front; a missing id or loader is skipped without
		// error.
		if( m_hud_top_resource_id != null )
		{
			ResourceLoader hud_top_loader = ResourceLoader.get_loader_from_id( m_hud_top_resource_id );
			if( hud_top_loader != null )
			{
				hud_top_loader.load();
			}
		}
		if( m_hud_bottom_resource_id != null )
		{
			ResourceLoader hud_bottom_loader = ResourceLoader.get_loader_from_id( m_hud_bottom_resource_id );
			if( hud_bottom_loader != null )
			{
				hud_bottom_loader.load();
			}
		}

		if( game != null )
		{
			// Cached because update divides by it every frame.
			m_online_regen_time_per_consumable = game.get_online_time_per_consumable();
		}
		else
		{
			Debug.LogError("Null GameBase passed to GameUIManager::init()!");
		}

		if( player != null )
		{
			// Keeps the free-grabs alert in step with the consumable count after every change.
			player.on_consumables_changed_event += on_consumables_changed_listener;
		}

		ShopScreen.Instance.init( this, level_manager, player );
		ShopScreenUI.init_static_ui();
		PrizesScreen.Instance.init();
		PrizeScreenUI.init();

		FreeGrabsAlert.init();

		HelpTipManager.Instance.init();

		OutOfConsumablesScreen.Instance.init();
	
		// Handlers are found by these string names, so renaming one breaks any caller using the
		// old string; each handler takes an int index and the pressing GameObject.
		CallbackRegistry.register_callback("GameUIManager.open_help_screen", on_help_screen_button_pressed );
		CallbackRegistry.register_callback("GameUIManager.open_shop_screen", on_shop_screen_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.open_options_screen", on_options_menu_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.open_prize_screen", on_prize_screen_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.change_machine", on_change_machine_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.change_machine_cancel", on_change_machine_cancel_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.free_grabs", on_free_grabs_button_pressed);
		CallbackRegistry.register_callback("GameUIManager.free_coins", on_free_coins_button_pressed);

		// apply ad removed to stuff its needed
		if( m_ads_removed )
		{
			// m_ads_removed can only be true here if load_instance_data or a remove-ads path has
			// already run before init.
			set_ads_disabled();
		}

		// A failed interstitial falls back to the out-of-consumables screen.
		AdSystem.OnInterstitialFailedEvent += on_interstitial_failed_listener;

		// After each pause the banner permission is reapplied from m_ads_removed.
		m_return_from_pause_action += set_can_show_external_ads;

		AdSystemForPrizeClaw.set_can_show_banners( !m_ads_removed );
		AdSystemForPrizeClaw.show_banner();

		refresh_free_grabs_alert();

		// If IAP is not ready yet, the remove-ads check waits for its initialised event; when IAP
		// is already ready here, init does not call product_list_received.
		if( !IAPManager.Instance.ReadyForPurchases )
		{
			IAPManager.on_initialized_event += product_list_received;
		}
		
	}


	// Setting up remove ads button
	private void product_list_received()
	{
		// Unsubscribes first so each subscription triggers at most one run.
		IAPManager.on_initialized_event -= product_list_received;

		// A missing remove_ads offer, or one without entitlements, leaves the ad flags untouched.
		IAPOffer offer = IAPManager.Instance.get_offer_by_name( "remove_ads" );
		if( offer == null ) 
		{ 
			return; 
		} 

		if( offer.has_entitlements() )
		{
			// Find entitlement
			foreach( IAPOfferAction action in offer.OfferActions )
			{
				IAPOfferActionEntitlement entitlement_action = action as IAPOfferActionEntitlement;

				// The first entitlement action whose can_purchase() is false turns ads off for
				// good and ends the scan; set_ads_disabled also saves that state, so
				// load_instance_data sees it on the next start.
				if( entitlement_action != null && entitlement_action.can_purchase() == false )
				{
					set_ads_disabled();
					m_ads_removed = true;
					m_ads_permanently_removed = true;
					return;
				}
			}
		}
	}


	// Called every frame
	public void update( Player player, BonusManager bonus_mgr, GameBase game, JoystickManager joystick_manager )
	{
		// Check for back button presses
		if( UnityEngine.Input.GetKeyDown( KeyCode.Escape) ||
			UnityEngine.Input.GetKeyDown(KeyCode.Menu) )
		{
			// Escape (the Android back key) and Menu both route here on the frame they go down.
			hardware_button_pressed();
		}

		if( m_timer_system )
		{
			m_timer_system.update();
		}

		// Performance sampling runs only while no overlay screen is up.
		if( is_main_panel_active() )
		{
			PerformanceMonitor.update();
		}

		if( joystick_manager && game )
		{
			// With 15 s on the consumable timer and 60 s per consumable, progress is 1 - 15/60 =
			// 0.75; a timer of 0 gives 1 and a timer of 60 gives 0.
			float current_progress = 1.0f - game.get_consumable_timer() / m_online_regen_time_per_consumable;

			joystick_manager.set_current_consumable_timer( current_progress );
		}
	}

	// Destroy gameobjects
	private void destroy_gameobjects_in_array( GameObject[] gameobject_array, GameObject[] objects_to_keep )
	{
		// Null or already destroyed entries fail Unity's bool check and are skipped; a null
		// objects_to_keep keeps nothing.
		for( int i = 0; i < gameobject_array.Length; i++ )
		{
			// Make sure its not being used somewhere
			if( gameobject_array[i] && !is_object_in_array( gameobject_array[i], objects_to_keep ) )
			{
				Destroy( gameobject_array[i] );
			}
		}
	}

	// Checks if object is in array
	private bool is_object_in_array( GameObject game_object, GameObject[] game_object_array )
	{
		// A null array counts as not containing the object.
		if( game_object_array != null )
		{
			for( int i = 0; i < game_object_array.Length; i++ )
			{
				if( game_object_array[i] == game_object )
				{
					return true;
				}
			}
		}

		return false;
	}



	/// <summary>
	/// Both overloads do nothing when no TimerSystem is assigned; this one passes a fixed time, the
	/// other a GetTimeDelegate.
	/// </summary>
	public void add_timer( float time, string title )
	{
		if (m_timer_system)
		{
			m_timer_system.add_timer(time, title);
		}
	}

	public void add_timer(TimerSystem.GetTimeDelegate get_time_delegate, string title)
	{
		if (m_timer_system)
		{
			m_timer_system.add_timer(get_time_delegate, title);
		}
	}

	public IEnumerator wait_until_main_panel_is_active()
	{
		// Checks once per frame at end of frame; yield it from a coroutine to wait until no
		// overlay screen is active.
		while( is_main_panel_active() == false )
		{
			yield return new WaitForEndOfFrame();	
		}
	}

	public void turn_off_darkened_background()
	{
		// Only deactivates when active in the hierarchy, so calls after the first do nothing.
		if( m_darkened_background && m_darkened_background.activeInHierarchy ) 
		{ 
			m_darkened_background.SetActive(false); 
		}
	}

	// Getters
	public PrizesScreen get_prizes_screen() 
	{
		return PrizesScreen.Instance; 
	}

	public bool is_mission_screen_up()
	{
		// True if either the mission info panel or the mission complete panel reports itself up.
		return MissionInfoScreen.Instance.is_panel_up() || MissionCompleteScreen.Instance.is_panel_up();
	}

	public bool is_main_panel_active()
	{
		return IsMainScreenActive;
	}

	public bool is_options_panel_active()
	{
		return m_in_options;
	}

	// Setters
	public void set_options_panel_active(bool options_active)
	{
		// The flag is set before any loading, so is_options_panel_active reads true even when the
		// loader is missing; the options panel leaves ads alone.
		m_in_options = options_active;

		if( m_options_menu_loader == null )
		{
			m_options_menu_loader = ResourceLoader.get_loader_from_id( m_options_menu_resource_id );
		}

		if( options_active )
		{
			if( m_options_menu_loader != null )
			{
				m_options_menu_loader.load();
			}
		}
		else
		{
			if( m_options_menu_loader != null )
			{
				m_options_menu_loader.unload();
			}
		}
	}

	// Set the help panel active
	public void set_help_panel_active( bool active )
	{
		// Opening clears the banner flag and hides the banner; closing queues delayed_enable_ads
		// and, when the loader exists, also shows the banner at once.
		if( active )
		{
			disable_ads();
		}            
		else 
		{
			enable_ads();
		}

		if( m_help_screen_loader == null )
		{
			m_help_screen_loader = ResourceLoader.get_loader_from_id( m_help_screen_resource_id );
		}

		if( active )
		{
			if( m_help_screen_loader != null )
			{
				AdSystemForPrizeClaw.hide_banner();
				m_help_screen_loader.load();
			}
		}
		else
		{
			if( m_help_screen_loader != null )
			{
				AdSystemForPrizeClaw.show_banner();
				m_help_screen_loader.unload();
			}
		}
	}

	// Set the prize panel active
	public void set_prize_screen_active( bool active, CollectionSet target_collection = null )
	{
		// Returns early when the prize screen is already in the requested state, unless a target
		// collection asks for a scroll; a missing loader also returns without touching ads.
		if( ( PrizesScreen.Instance.is_active_screen() == active ) && ( target_collection == null ) ) 
		{ 
			return;
		}

		if( m_prize_screen_loader == null )
		{
			m_prize_screen_loader = ResourceLoader.get_loader_from_id( m_prize_screen_resource_id );

			if( m_prize_screen_loader == null )
			{
				return;
			}
		}

		if( active )
		{
			disable_ads();
			AdSystemForPrizeClaw.hide_banner();
			// load() returns the screen object, whose PrizeScreenUI is switched to the Prizes tab
			// on every open.
			PrizeScreenUI screen_ui = m_prize_screen_loader.load().GetComponent<PrizeScreenUI>();

			// Set the Collections Screen as the active screen
			screen_ui.set_current_tab( PrizeScreenUI.TabType.Prizes);

			if( ( target_collection != null ) && ( screen_ui != null ) )
			{
				// The scroll is handed to GameHelper.wait_to_call rather than run at once.
				GameHelper.wait_to_call(this, () => { screen_ui.scroll_to_collection(target_collection); });
			}
		}
		else
		{
			// enable_ads starts first, but its check runs at end of frame, after the unload below,
			// so it sees the screen already closed.
			enable_ads();
			m_prize_screen_loader.unload();
		}
	}

	// Set the puzzle screen active
	public void set_puzzle_screen_active( bool active, int puzzle_index = -1 )
	{
		// == binds tighter than &&, so this reads Instance != null && (IsPuzzleScreenActive ==
		// active): with no PrizeScreenUI instance it never returns early, and a puzzle_index of 0
		// or more always forces the load.
		if( ( ( PrizeScreenUI.Instance != null ) && ( PrizeScreenUI.Instance.IsPuzzleScreenActive ) == active ) && ( puzzle_index == -1 ) ) 
		{ 
			return; 
		}

		if( m_prize_screen_loader == null )
		{
			m_prize_screen_loader = ResourceLoader.get_loader_from_id( m_prize_screen_resource_id );
			if( m_prize_screen_loader == null )
			{
				return;
			}
		}

		if( active )
		{
			// Unlike the prize screen, hide_banner is not called directly; disable_ads hides the
			// banner unless ads are removed.
			disable_ads();

			PrizeScreenUI screen_ui = m_prize_screen_loader.load().GetComponent<PrizeScreenUI>();

			// Set the Puzzle Screen as the active screen
			screen_ui.set_current_tab( PrizeScreenUI.TabType.Puzzles);

			if( (puzzle_index >= 0) && ( screen_ui != null ) )
			{
				// Only a non-negative index selects a puzzle; the default -1 skips selection.
				screen_ui.set_current_puzzle( puzzle_index );
			}
		}
		else
		{
			enable_ads();
			m_prize_screen_loader.unload();
		}
	}
		
	// Displays the help message during any state
	public void display_help_message( HelpTipManager.HelpItemTypes help_item_type )
	{
		// Defaults to a 2 second delay before the tip appears.
		display_help_message( help_item_type,  2.0f );
	}

	// Displays the help message during any state with a timer
	public void display_help_message( HelpTipManager.HelpItemTypes help_item_type, float time )
	{
		if( HelpTipManager.Instance != null )
		{
			// Nothing happens when HelpTipManager has no instance.
			StartCoroutine( display_help_message_coroutine( help_item_type, time ) );
		}
		else
		{
		}
	}

	// Displays the help message
	private IEnumerator display_help_message_coroutine( HelpTipManager.HelpItemTypes help_item_type, float time )
	{
		// HelpTipManager.Instance is read after the wait, not captured before it.
		yield return new WaitForSeconds( time );

		HelpTipManager.Instance.bring_in_help_tip( help_item_type );
	}
	
	// Enables the view of the ads
	public void enable_ads()
	{
		StartCoroutine( delayed_enable_ads() );
	}

	public IEnumerator delayed_enable_ads()
	{
		yield return new WaitForEndOfFrame();
		
		// Skips when ads are removed and no overlay is up, or when the banner is already flagged
		// as showing; with ads removed and an overlay up, it still sets the flag but shows
		// nothing.
		if( ( m_ads_removed && this.IsMainScreenActive ) || m_ads_banner_showing )
		{
			yield break;
		}

		m_ads_banner_showing = true;

		if( ! m_ads_removed ) 
		{ 
			AdSystemForPrizeClaw.show_banner(); 
		}
	}

	// Disables the view of the ads
	public void disable_ads()
	{
		// The flag is cleared even when ads are removed, so a later enable_ads can set it again.
		m_ads_banner_showing = false;

		if( ! m_ads_removed ) 
		{ 
			AdSystemForPrizeClaw.hide_banner(); 
		}
	}

	// Disables all ads
	public void set_ads_disabled()
	{
		// Set in a save to make sure ads restart
		SaveSystem.set_int( "ADS_DISABLED_PURCHASED", 1 );

		// The saved flag and the permanent flag are set on every call; everything after the
		// m_ads_moved check runs only on the first call per instance.
		m_ads_permanently_removed = true;

		if( m_ads_moved ) 
		{ 
			return; 
		}
	
		m_ads_removed = true;

		// While the shop is open, m_ads_banner_showing is left as it is.
		if( !is_shop_open() )
		{
			m_ads_banner_showing = false;
		}
		
		// Pass to various systems disabling ads
		AdSystemForPrizeClaw.disable_ads();
	
		m_ads_moved = true;
	}

	public bool are_ads_permanently_removed()
	{
		return m_ads_permanently_removed;
	}

	public void save_instance_data( int scene )
	{
		// Only the shop and prize screens persist per-scene data; the ad state is saved by
		// set_ads_disabled instead.
		ShopScreen.Instance.save_instance_data( scene );
		PrizesScreen.Instance.save_instance_data( scene );
	}
	
	public void load_instance_data( int scene )
	{
		// Reads the flag written by set_ads_disabled, where 0 or absent means ads stay on;
		// m_ads_removed mirrors it, so a saved purchase hides ads without waiting for IAP.
		m_ads_permanently_removed = ( SaveSystem.get_int( "ADS_DISABLED_PURCHASED", 0 ) != 0 );

		m_ads_removed = m_ads_permanently_removed;

		if( !m_ads_removed )
		{
			AdSystemForPrizeClaw.show_banner();
		}

		// ShopScreen receives the ad state, so this must come after the save read above.
		ShopScreen.Instance.load_instance_data( scene, m_ads_removed );
		PrizesScreen.Instance.load_instance_data( scene );
	}
	
	public void return_from_pause()
	{
		if( m_return_from_pause_action != null )
		{
			m_return_from_pause_action();
		}

		m_no_internet_showing = false;
	}

	private void set_can_show_external_ads()
	{
		AdSystemForPrizeClaw.set_can_show_banners( !m_ads_removed );
	}

	public void show_out_of_consumables_screen_after_pause()
	{
		// One-shot: the handler below removes itself before showing the screen, so each call shows
		// the screen on one return only.
		m_return_from_pause_action += show_out_of_consumables_screen_return_from_pause;
	}

	private void show_out_of_consumables_screen_return_from_pause()
	{
		m_return_from_pause_action -= show_out_of_consumables_screen_return_from_pause;
		
		show_out_of_consumables_screen();
	}

	public void quit_to_main() 
	{ 
		// Hides the banner and shuts down the shop; no other screen is closed here.
		AdSystemForPrizeClaw.hide_banner(); 
		ShopScreen.Instance.uninit();
	}

	public void show_out_of_consumables_screen()
	{
		// Never shown while the shop is active.
		if( !ShopScreen.Instance.IsActive )
		{
			OutOfConsumablesScreen.Instance.display();
		}
	}

	private void on_interstitial_failed_listener( string provider, string placement )
	{
		show_out_of_consumables_screen();
	}

	private void on_consumables_changed_listener()
	{
		refresh_free_grabs_alert();
	}

	private void refresh_free_grabs_alert()
	{
		Player player = Player.get_instance();
		if( player == null ) 
		{ 
			return; 
		}

		int current_grab_amount = player.CurrentConsumables;

		// The two thresholds give hysteresis: with a highlight threshold of 5 and a deactivate
		// threshold of 10, 4 grabs turn the alert on, 7 leaves it as it is, and 11 turns it off so
		// it can come back later. The flag keeps activate from repeating, while deactivate runs on
		// each call above the upper threshold.
		if( current_grab_amount > ABVariables.FREE_GRABS_HIGHLIGHT_DEACTIVATE_THRESHOLD.Value )
		{
			FreeGrabsAlert.deactivate();
			m_free_grabs_alert_flag = false;
		}
		else if( current_grab_amount < ABVariables.FREE_GRABS_HIGHLIGHT_THRESHOLD.Value && !m_free_grabs_alert_flag )
		{
			FreeGrabsAlert.activate();
			m_free_grabs_alert_flag = true;
		}
	}

	private void on_free_grabs_button_pressed( int placement_index, GameObject game_object ) 
	{ 
		IncentivizedRewards.Placement placement = IncentivizedRewards.Placement.Invalid;
		try
		{
			// Casting an int to an enum does not check range, so an index with no named member
			// appears as its number in the event strings.
			placement = (IncentivizedRewards.Placement)placement_index;
		}
		catch( Exception )
		{
		}
		// The press is logged, and the alert cleared, before the connectivity check, so offline
		// presses still count.
		Singleton<CentralMetricsHandler>.Instance.track_event( new MetricEventData( 
				"ButtonPressed",
				"UI",
				new Dictionary<string, string> 
				{ 
					{ "ButtonName" , "FreeGrabs_" + placement.ToString() }
				}),
			MetricsLevel.Vital ); 

		FreeGrabsAlert.deactivate();

		if( NetworkStateManager.is_connected() == false )
		{
			display_no_internet_connection_message();
			return;
		}
		Singleton<CentralMetricsHandler>.Instance.refresh_global_game_data();

		SessionManager.start_new_session_on_resume = false;

		// Build event data
		var event_data = new Dictionary<string, string>();
		var player = Player.get_instance();
		if( player != null )
		{
			event_data["CurrentGrabs"] = player.CurrentConsumables.ToString();
		}

		event_data["ButtonName"] = placement.ToString();
		event_data["HighlightActive"] = m_free_grabs_alert_flag.ToString();


		// The A/B flag chooses between a rewarded video worth INCENTIVIZED_REWARD_AMOUNT grabs and
		// the generic offerwall; both receive the same event data.
		if( ABVariables.FREE_GRABS_REWARDED_VIDEO_ENABLED.Value )
		{
			IncentivizedRewards.show_incentivized( "free_grabs", IncentivizedRewards.REWARD_TYPE.Grabs, ABVariables.INCENTIVIZED_REWARD_AMOUNT.Value, event_data );
		}
		else
		{
			IncentivizedRewards.show_offerwall( "offer_wall", event_data );
		}
	}

	private void on_free_coins_button_pressed( int placement_index, GameObject game_object ) 
	{ 
		IncentivizedRewards.Placement placement = IncentivizedRewards.Placement.Invalid;
		try
		{
			placement = (IncentivizedRewards.Placement)placement_index;
		}
		catch( Exception )
		{
		}
		Singleton<CentralMetricsHandler>.Instance.track_event( new MetricEventData( 
				"ButtonPressed",
				"UI",
				new Dictionary<string, string> 
				{ 
					{ "ButtonName" , "FreeCoins_" + placement.ToString() }
				}),
			MetricsLevel.Vital ); 

		if( NetworkStateManager.is_connected() == false )
		{
			display_no_internet_connection_message();
			return;
		}
		Singleton<CentralMetricsHandler>.Instance.refresh_global_game_data();

		SessionManager.start_new_session_on_resume = false;

		// Only NotEnoughCurrency and Menu map to named offerwalls; any other placement keeps the
		// invalid placement string.
		string offerwall_placement = "invalid";
		switch( placement )
		{
		case IncentivizedRewards.Placement.NotEnoughCurrency:
			offerwall_placement = "not_enough_coins_offer_wall";
			break;
		case IncentivizedRewards.Placement.Menu:
			offerwall_placement = "menu_coins_offer_wall";
			break;
		}

		IncentivizedRewards.show_offerwall( offerwall_placement );
	}

	public void display_no_internet_connection_message()
	{
		// Guarded so that repeated calls show a single tip, with no delay; the dismissal listener
		// clears the guard.
		if( !m_no_internet_showing )
		{
			m_no_internet_showing = true;
			display_help_message( HelpTipManager.HelpItemTypes.NO_INTERNET, 0);
			HelpTipManager.s_help_tip_dismissed_event += internet_connection_pop_up_closed;
		}
	}

	// On the press of the back hardware button on android
	public void hardware_button_pressed()
	{
		// Open screens get the back press first; only when none handles it does the machine-switch
		// confirmation toggle.
		if( ResourceLoader.try_handle_hardware_back_button_pressed() )
		{
			return;
		}

		ask_to_switch_machines();
	}

	// Check to see if the store is currently open
	public bool is_shop_open()
	{
		return ShopScreen.Instance.IsActive;
	}


	public void set_shop_panel_to_go_to( ShopItem.UnlockType unlock_type )
	{
		// Background unlocks map to the Frames tab and machine frame unlocks to Machines; anything
		// else falls back to IAP.
		switch ( unlock_type )
		{
			case ShopItem.UnlockType.UNLOCK_BACKGROUND:
				m_shop_panel_to_go_to = ShopScreen.ShopTab.Frames;
				break;
			case ShopItem.UnlockType.UNLOCK_CLAW:
				m_shop_panel_to_go_to = ShopScreen.ShopTab.Claws;
				break;
			case ShopItem.UnlockType.UNLOCK_JOYSTICK:
				m_shop_panel_to_go_to = ShopScreen.ShopTab.Joysticks;
				break;
			case ShopItem.UnlockType.UNLOCK_MACHINE_FRAMES:
				m_shop_panel_to_go_to = ShopScreen.ShopTab.Machines;
				break;
			default:
				m_shop_panel_to_go_to = ShopScreen.ShopTab.IAP;
				break;
		}
	}

	public void check_for_internet_connection()
	{
		// Uses Unity's reachability check, whereas the free reward buttons use
		// NetworkStateManager.
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			display_no_internet_connection_message();
		}
	}



	// Call back functions
	// Internet tip callback function
	private void internet_connection_pop_up_closed( HelpTipManager.HelpItemTypes help_tip_type )
	{
		// Dismissals of other tip types are ignored; the listener removes itself only on a
		// NO_INTERNET dismissal.
		if( help_tip_type == HelpTipManager.HelpItemTypes.NO_INTERNET )
		{
			m_no_internet_showing = false;
			HelpTipManager.s_help_tip_dismissed_event -= internet_connection_pop_up_closed;
		}
	}

	private void on_help_screen_button_pressed( int index, GameObject game_object )
	{
		set_help_panel_active( true );
	}

	private void on_shop_screen_button_pressed( int index, GameObject game_object )
	{
		// The stored tab is used once and then reset, so set_shop_panel_to_go_to must be called
		// right before the press it should affect.
		ShopScreenUI.set_menu_tutorial_arrow_active( false );
		ShopScreen.Instance.show_shop_screen( m_shop_panel_to_go_to );
		
		// Reset to default
		m_shop_panel_to_go_to = ShopScreen.ShopTab.IAP;

		disable_ads();
	}

	private void on_options_menu_button_pressed( int index, GameObject game_object )
	{
		set_options_panel_active( true );
	}

	private void on_prize_screen_button_pressed( int index, GameObject game_object )
	{
		PrizeScreenUI.set_menu_tutorial_arrow_active( false );
		set_prize_screen_active( true );
	}

	// Change machines
	private void on_change_machine_button_pressed( int index, GameObject game_object )
	{
		ask_to_switch_machines();
	}

	public void ask_to_switch_machines()
	{
		if( m_switch_machines_confirmation_loader == null )
		{
			m_switch_machines_confirmation_loader = ResourceLoader.get_loader_from_id( m_switch_machines_confirmation_resource_id );
		}

		if( m_switch_machines_confirmation_loader != null )
		{
			// Acts as a toggle: the change-machine callback, the cancel callback and the back
			// button all close the confirmation if it is open and open it if it is closed.
			if (m_switch_machines_confirmation_loader.IsActive)
			{
				m_switch_machines_confirmation_loader.unload();
			}
			else
			{
				m_switch_machines_confirmation_loader.load();
			} 
		}
	}

	private void on_change_machine_cancel_button_pressed( int index, GameObject game_object )
	{
		ask_to_switch_machines();
	}

	void OnDestroy()
	{
		// Removing a handler that was never added has no effect in C#, so this is harmless when
		// IAP was already ready at init.
		IAPManager.on_initialized_event -= product_list_received;
	}
}
