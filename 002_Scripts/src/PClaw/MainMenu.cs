using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Engagement;

/// <summary>
/// Responsible for initializing the main menu
/// </summary>
public class MainMenu : MonoBehaviour
{
	// Loading scene
	private const string SCENE_LOADING_NAME = @"Loading";

	// Names of scenes
	private const string SCENE_MACHINE_ONE_NAME = @"Clawz_Bedroom";
	private const string SCENE_MACHINE_TWO_NAME = @"Clawz_Spaceland";
	
	// Machine names
	private const string MACHINE_TITLE_ARCADE = @"ARCADE";
	private const string MACHINE_TITLE_SPACE = @"SPACE";

	// Locales
	private const string OFFLINE_REGEN_FULL_TEXT = @"OFFLINE GRAB REGEN ALREADY FULL";
	private const string NO_REGENERATION_TEXT = @"NO OFFLINE GRABS REGENERATED YET";

	// Buffer time is a 12-hour window
	private const int BUFFER_HOURS = 12;
	
	// Machine ids
	private const uint ARCADE_SCENE_ID = 0;
	private const uint SPACE_SCENE_ID = 1;
	private const uint TOTAL_SCENES = 2;

	// variable declarations
	private int[] m_current_grabs = new int[TOTAL_SCENES];      // the current avaialbe grabs (out of max regen)
	private int[] m_max_grab_regen = new int[TOTAL_SCENES];     // max amount allowed to regen for each machine
	private int[] m_pending_grab_regeneration = new int[TOTAL_SCENES];	// Grabs not yet awarded to player
	private int[] m_potential_grab_regeneration = new int[TOTAL_SCENES]; // Grabs awarded if doubled


	[Serializable]
	private class PuzzleDescription
	{
		public int m_scene_id;
		public int m_puzzle_id;
		public int m_total_pieces;
	}


	[SerializeField]
	private PuzzleDescription[] m_puzzle_descriptions;

	// Resource IDs
	[SerializeField]
	private ResourceID m_welcome_back_screen_resource_id;

	[SerializeField]
	private ResourceID m_machine_purchase_confirmation_resource_id;

	[SerializeField]
	private ResourceID m_quit_game_confirmation_resource_id;


	// NamedValue references
	private uint m_current_machine_panel = 0;					// arcade, space

	private NamedValueString m_regen_limit_title;
	private NamedValueInt m_regen_limit;						// space machine (index = 1), arcade machine otherwise
	private NamedValueBool m_input_allowed;

	private NamedValueInt m_machine_one_regen;
	private NamedValueInt m_machine_one_double_regen;
	private NamedValueString m_machine_one_offline_time;
	private NamedValueString m_machine_one_regen_text;
	private NamedValueBool m_machine_one_double_regen_available;
	private NamedValueBool m_machine_one_double_regen_succeeded;

	private NamedValueInt m_machine_two_regen;
	private NamedValueInt m_machine_two_double_regen;
	private NamedValueString m_machine_two_offline_time;
	private NamedValueString m_machine_two_regen_text;
	private NamedValueBool m_machine_two_double_regen_available;
	private NamedValueBool m_machine_two_double_regen_succeeded;

	private NamedValueBool m_second_machine_locked;

	private bool m_loading_started = false;						// Loading scene started so the process shouldn't be repeated
	private bool m_quitting_popup = false;							// The quit screen is up

	private bool m_space_machine_unlocked = true;

	private string m_last_placement_shown = String.Empty;

	private Coroutine m_delayed_game_start_coroutine = null;

	private ResourceLoader m_quit_game_confirmation_loader = null;
	private ResourceLoader m_machine_purchase_confirmation_loader = null;


	private void Awake()
	{
		// Make sure to initialize save system
		SaveSystem.initialize();
	}
	
	// Use this for initialization
	private void Start()
	{
		DebugMenuDisplay.Instance.add_current_state("Scene", "MachineSelect");

		ResourceLoader loader = ResourceLoader.get_loader_from_id(m_welcome_back_screen_resource_id);

		if (loader != null)
		{
			loader.load(true);
		}
		
		// Initialize the values for the max amount a player can regen and what their grab counts are for each machine
		for (uint machine_count = 0; machine_count < TOTAL_SCENES; machine_count++)
		{
			m_current_grabs[machine_count] = 0;
			m_max_grab_regen[machine_count] = 0;
			m_pending_grab_regeneration[machine_count] = 0;
			m_potential_grab_regeneration[machine_count] = 0;
		}

		// Initialize regen limit to machine_1, because we will toggle between machines 1 and 2 and need to update the limit on switch.
		m_regen_limit_title = NamedValueRegistry.Root.set_string("MainMenu.regen_limit_title", string.Empty);
		m_regen_limit = NamedValueRegistry.Root.set_int("MainMenu.regen_limit", 0);

		m_input_allowed = NamedValueRegistry.Root.set_bool("MainMenu.input_allowed", false);

		m_second_machine_locked = NamedValueRegistry.Root.set_bool("MainMenu.machine_1.locked", false);

		// Variable assignment for MACHINE ONE
		m_machine_one_regen = NamedValueRegistry.Root.set_int("MainMenu.machine_0.regen_amount", 0);
		m_machine_one_double_regen = NamedValueRegistry.Root.set_int("MainMenu.machine_0.regen_double_amount", 0);
		m_machine_one_offline_time = NamedValueRegistry.Root.set_string("MainMenu.machine_0.offline_time", string.Empty);
		m_machine_one_regen_text = NamedValueRegistry.Root.set_string("MainMenu.machine_0.regen_text", string.Empty);
		m_machine_one_double_regen_available = NamedValueRegistry.Root.set_bool("MainMenu.machine_0.double_regen_available", false);
		m_machine_one_double_regen_succeeded = NamedValueRegistry.Root.set_bool("MainMenu.machine_0.double_regen_succeeded", false);

		// Variable assignment for MACHINE TWO
		m_machine_two_regen = NamedValueRegistry.Root.set_int("MainMenu.machine_1.regen_amount", 0);
		m_machine_two_double_regen = NamedValueRegistry.Root.set_int("MainMenu.machine_1.regen_double_amount", 0);
		m_machine_two_offline_time = NamedValueRegistry.Root.set_string("MainMenu.machine_1.offline_time", string.Empty);
		m_machine_two_regen_text = NamedValueRegistry.Root.set_string("MainMenu.machine_1.regen_text", string.Empty);
		m_machine_two_double_regen_available = NamedValueRegistry.Root.set_bool("MainMenu.machine_1.double_regen_available", false);
		m_machine_two_double_regen_succeeded = NamedValueRegistry.Root.set_bool("MainMenu.machine_1.double_regen_succeeded", false);

		NamedValueRegistry.Root.set_int("MainMenu.machine_1.unlock_level", ABVariables.SPACE_MACHINE_UNLOCK_LEVEL.Value);

		CallbackRegistry.register_callback("MainMenu.load_machine", on_load_machine);
		CallbackRegistry.register_callback("MainMenu.change_machine", on_select_machine_pressed);
		CallbackRegistry.register_callback("MainMenu.quit_game", on_quit_game_pressed);
		CallbackRegistry.register_callback("MainMenu.dismiss_quit_game", on_dismiss_quit_game_pressed);
		CallbackRegistry.register_callback("MainMenu.show_incent_video", on_show_incent_video_pressed);
		CallbackRegistry.register_callback("MainMenu.purchase_machine", on_purchase_machine_pressed);
		CallbackRegistry.register_callback("MainMenu.dismiss_purchase_confirmation", on_dismiss_purchase_confirmation_pressed);

		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
		Screen.autorotateToLandscapeLeft = false;

		// This must run before init, because init and its helpers loop over one or two machines
		// depending on m_space_machine_unlocked.
		set_space_machine_lock(SaveSystem.get_int("machine_two_unlocked", 0) == 0, false);

		// This will cause the machine select to show up
		init(true, false);

		PerformanceMonitor.end_load_timer();
		PerformanceMonitor.log_load_time(PerformanceMonitor.SceneChangeEvents.MACHINE_TO_MAIN);

		Debug.Log(@"----- Main Menu init finished -----");
	}


	// Function simply initializes data to be displayed 
	private void init(bool check_regen_grabs, bool came_from_pause)
	{
		if (check_regen_grabs)
		{
			calculate_and_display_offline_time();
		}

		setup_text_meshes();
		calculate_and_display_grabs();

		// Read and then cleared at once, so the flag only affects this init.
		int comingFromMachine = PlayerPrefs.GetInt("Main::coming_from_machine", 0);

		PlayerPrefs.SetInt("Main::coming_from_machine", 0);

		// The daily bonus is only checked on a fresh entry or when regeneration is due. The
		// coming-from-machine flag was cleared just above, so only the first init after returning
		// from a machine sees it as nonzero.
		if (comingFromMachine == 0 || (check_regen_grabs && GameBase.check_regen_consumables(0)))
		{
			// If the player is gone for more than 12 hours, they lose their daily bonus streak
			int days_in_a_row;
			bool has_logged_on_core_days_in_a_row = process_logon_update(out days_in_a_row);
			
			MonoBehaviourSingleton<DailyBonusManager>.Instance.init(days_in_a_row);

			// Update daily bonus system, if there exists a bonus to give
			if (has_logged_on_core_days_in_a_row)
			{
				DailyBonusItem dailyBonusItem = MonoBehaviourSingleton<DailyBonusManager>.Instance.get_daily_bonus_item();

				if (dailyBonusItem != null && dailyBonusItem.get_bonus_type() == DailyBonusManager.DailyBonusType.Grabs)
				{
					// Update the players grabs. Currency is updated when the player hits play.
					int grabAmount = dailyBonusItem.get_amount();

					// The daily bonus is added to pending grabs, and twice that to the doubled
					// offer, so the welcome-back screen can show and double it with the offline
					// regeneration.
					m_pending_grab_regeneration[0] += grabAmount;
					m_potential_grab_regeneration[0] += grabAmount * 2;

					m_machine_one_regen.set_value(m_pending_grab_regeneration[0]);
					m_machine_one_double_regen.set_value(m_potential_grab_regeneration[0]);

					// The space machine gets the same bonus only while it is unlocked.
					if (m_space_machine_unlocked)
					{
						m_pending_grab_regeneration[1] += grabAmount;
						m_potential_grab_regeneration[1] += grabAmount * 2;

						m_machine_two_regen.set_value(m_pending_grab_regeneration[1]);
						m_machine_two_double_regen.set_value(m_potential_grab_regeneration[1]);
					}
				}

				MonoBehaviourSingleton<DailyBonusManager>.Instance.give_daily_bonus(m_space_machine_unlocked);
			}
		}

		set_input_allowed(true);

		if (check_regen_grabs)
		{
			turn_off_arcade_layouts();
			turn_off_space_layouts();

			if (m_pending_grab_regeneration[0] > 0)
			{
				m_machine_one_double_regen_available.set_value(true);

				// Input is blocked for 5 seconds while the double offer is shown, so the offer
				// cannot be skipped by an immediate tap.
				set_input_allowed(false);
								
				GameHelper.wait_to_call(this,
				                        delegate() {
					set_input_allowed(true);
				},
				                        5.0f);
			}
			else
			{
				int max_regen_size = SaveSystem.get_int("scene" + ARCADE_SCENE_ID + "::max_consumables", 20);
				m_machine_one_regen_text.set_value(m_current_grabs[ARCADE_SCENE_ID] >= max_regen_size
				                                   ? OFFLINE_REGEN_FULL_TEXT
				                                   : NO_REGENERATION_TEXT);
			}

			if (m_space_machine_unlocked)
			{
				if (m_pending_grab_regeneration[1] > 0)
				{
					m_machine_two_double_regen_available.set_value(true);

					set_input_allowed(false);
										
					GameHelper.wait_to_call(this,
					                        delegate() {
						set_input_allowed(true);
					},
					                        5.0f);
				}
				else
				{
					int max_regen_size = SaveSystem.get_int("scene" + SPACE_SCENE_ID + "::max_consumables", 20);
					m_machine_two_regen_text.set_value(m_current_grabs[SPACE_SCENE_ID] >= max_regen_size
					                                   ? OFFLINE_REGEN_FULL_TEXT
					                                   : NO_REGENERATION_TEXT);
				}
			}
		}

		if (!came_from_pause)
		{
			// A fresh launch schedules the game-launch interstitial. Coming back from a machine
			// shows the switch-machines placement instead.
			if (comingFromMachine == 0)
			{
				AppsFlyer.track_event("SessionStart", SessionManager.num_sessions_played);

				if (NetworkStateManager.is_connected())
				{
					// The coroutine field is never reset to null, even after it is stopped, so
					// this MainMenu instance starts the launch interstitial at most once.
					if (m_delayed_game_start_coroutine == null)
					{
						m_delayed_game_start_coroutine = StartCoroutine(delayed_game_launch_interstitial());
					}
				}
				else
				{
					// While offline, the launch interstitial waits for a connection. If any other
					// interstitial or rewarded ad shows first, the listeners below cancel it.
					NetworkStateManager.add_connected_event(on_connection_change_listener);
					AdSystem.OnInterstitialDisplayedEvent += on_interstitial_displayed_listener;
					AdSystem.OnIncentivizedDisplayedEvent += on_incentivized_displayed_listener;
				}
			}
			else
			{
				AdSystemForPrizeClaw.show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.SwitchMachines);
			}
		}
		
		// Banners are hidden on every init, including resume, and further banners are disabled.
		hide_banner_ads();

		IAPManager.on_purchase_successful_event += on_purchase_successful_listener;
		IAPManager.on_purchase_failed_event += on_purchase_failed_listener;

		// Only the machine on the current panel gets its pending grabs moved into its current
		// count. The other machine keeps its pending value.
		award_pending_grabs();
	}

	private void on_connection_change_listener(bool is_connected)
	{
		if (!is_connected)
		{
			return;
		}

		NetworkStateManager.remove_connected_event(on_connection_change_listener);

		if (m_delayed_game_start_coroutine == null)
		{
			m_delayed_game_start_coroutine = StartCoroutine(delayed_game_launch_interstitial());
		}
	}

	private void on_interstitial_displayed_listener(string provider, string placement)
	{
		NetworkStateManager.remove_connected_event(on_connection_change_listener);
		AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
		AdSystem.OnIncentivizedDisplayedEvent -= on_incentivized_displayed_listener;

		if (m_delayed_game_start_coroutine != null)
		{
			StopCoroutine(m_delayed_game_start_coroutine);
		}
	}

	private void on_incentivized_displayed_listener(string provider, string placement)
	{
		NetworkStateManager.remove_connected_event(on_connection_change_listener);
		AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
		AdSystem.OnIncentivizedDisplayedEvent -= on_incentivized_displayed_listener;

		if (m_delayed_game_start_coroutine != null)
		{
			StopCoroutine(m_delayed_game_start_coroutine);
		}
	}

	private IEnumerator delayed_game_launch_interstitial()
	{
		// This 2 second delay is the window in which another ad can cancel the launch
		// interstitial.
		yield return new WaitForSeconds(2.0f);
		
		AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
		AdSystem.OnIncentivizedDisplayedEvent -= on_incentivized_displayed_listener;
		AdSystemForPrizeClaw.show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.GameLaunch);
	}


	private void turn_off_arcade_layouts()
	{
		// Make sure the other component is turned off
		m_machine_one_double_regen_available.set_value(false);
		m_machine_one_double_regen_succeeded.set_value(false);
	}

	private void turn_off_space_layouts()
	{
		// Make sure the other component is turned off
		m_machine_two_double_regen_available.set_value(false);
		m_machine_two_double_regen_succeeded.set_value(false);
	}

	private void set_input_allowed(bool is_input_allowed)
	{
		m_input_allowed.set_value(is_input_allowed);
	}


	void Update()
	{
		// Android back/ simulate via esc
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			ask_to_quit();
		}
	}

	void OnDestroy()
	{			
		NetworkStateManager.remove_connected_event(on_connection_change_listener);
		AdSystem.OnInterstitialDisplayedEvent -= on_interstitial_displayed_listener;
		AdSystem.OnIncentivizedDisplayedEvent -= on_incentivized_displayed_listener;
	}

	/// <summary>
	/// Resets data when the application is un-paused
	/// 
	/// Called by the default mono behavior
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			// ensure that the banner is re-hidden
			hide_banner_ads();

			// Make sure that if the game was set to quit but the app was not done unloading when we unpaused we don't try to unload again.
			if (m_quit_game_confirmation_loader != null)
			{
				// A quit confirmation still loaded at the moment of resume is closed here.
				m_quit_game_confirmation_loader.unload();
			}
				
			if (GameBase.check_regen_consumables(0))
			{
				// Passing true for came_from_pause skips the session event and launch interstitial
				// on resume.
				init(true, true);
			}
		}
		else
		{
			reset_after_pause(pause);
		}
	}

	// When an exit is requested via the Android/ in game back button, we should quit if we don't have a pause or unpause ad to show, or the ad to show isn't loaded
	private void on_quit_game_pressed(int index, GameObject game_object)
	{
		// The quit interstitial is shown when one can be shown. Otherwise the application quits
		// immediately.
		if (AdSystemForPrizeClaw.can_show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.GameQuit))
		{
			AdSystemForPrizeClaw.show_interstitial(AdSystemForPrizeClaw.InterstitialPlacements.GameQuit);
		}
		else
		{
			Application.Quit();
		}
	}

	// Close out the ad menu
	private void on_dismiss_quit_game_pressed(int index, GameObject game_object)
	{
		if (m_quit_game_confirmation_loader != null)
		{
			m_quit_game_confirmation_loader.unload();
		}
	}


	// Toggles between the arcade and space machine panels
	private void on_select_machine_pressed(int index, GameObject game_object)
	{	
        // Only the panel index changes here. The limit text is refreshed later, when the layout
        // calls on_switch_machine_finished.
        if (m_current_machine_panel == ARCADE_SCENE_ID)
        {
			m_current_machine_panel = SPACE_SCENE_ID;
        }
        else
        {
			m_current_machine_panel = ARCADE_SCENE_ID;			
        }
	}

	// When the main layout is updated, it will call this so we can update the regen_max number
	public void on_switch_machine_finished()
	{
		update_regen_max_text();
	}


	// Tell main layout any text that needs to be displayed
	private void setup_text_meshes()
	{
		// Arcade
		NamedValueRegistry.Root.set_int("MainMenu.machine_0.level", SaveSystem.get_int("scene" + ARCADE_SCENE_ID + "::m_current_level", 1));

		// Space
		NamedValueRegistry.Root.set_int("MainMenu.machine_1.level", SaveSystem.get_int("scene" + SPACE_SCENE_ID + "::m_current_level", 1));

		foreach (PuzzleDescription puzzle_description in m_puzzle_descriptions)
		{
			string puzzle_text_string = string.Format("MainMenu.machine_{0}.puzzle{1}.",
			                                          puzzle_description.m_scene_id,
			                                          puzzle_description.m_puzzle_id);

			int num_collected = SaveSystem.get_int("PzlMgr::s_" + puzzle_description.m_scene_id +
			                                       "::pzl" + puzzle_description.m_puzzle_id + "::pcs_collected", -1);
			// -1 means no per-puzzle entry exists. Only the puzzle whose id matches its scene id
			// falls back to the scene-wide piece count. Any other puzzle counts as zero.
			if (num_collected < 0)
			{
				if (puzzle_description.m_puzzle_id == puzzle_description.m_scene_id)
				{
					num_collected = SaveSystem.get_int("scene_" + puzzle_description.m_scene_id + "::puzzle_pieces_collected", 0);
				}
				else
				{
					num_collected = 0;
				}
			}
				
			NamedValueRegistry.Root.set_int(puzzle_text_string + "num_collected", num_collected);
			NamedValueRegistry.Root.set_int(puzzle_text_string + "total_pieces", puzzle_description.m_total_pieces);
			
			// Load how many times each puzzle was completed
			NamedValueRegistry.Root.set_int(puzzle_text_string + "times_completed",
			                                SaveSystem.get_int("PzlMgr::s_" + puzzle_description.m_scene_id +
			                                                   "::pzl" + puzzle_description.m_puzzle_id + "::times_completed", 0));
		}

		setup_regen_text();
	}
	
	// Load the level associated with the component that called it.
	// If you need to load a machine without knowing it, associate index with scene name (at top of script)
	private void on_load_machine(int machine_index, GameObject game_object)
	{
		// Any index of zero or below loads the arcade scene, and anything higher loads the space
		// scene.
		string scene_name = machine_index <= ARCADE_SCENE_ID ? SCENE_MACHINE_ONE_NAME : SCENE_MACHINE_TWO_NAME;
		
		// m_loading_started is set in load_loading_screen, so a second tap while loading does
		// nothing.
		if (!m_loading_started)
		{
			// The second machine is head over head, so check for locked state
			if (machine_index <= ARCADE_SCENE_ID || m_space_machine_unlocked)
			{
				// Tell the loading screen what scene to load
				set_scene_to_load(scene_name);
				
				// Load the loading screen
				load_loading_screen();
				
				// No longer need the main menu in memory
				unload_main_menu();
			}
		}
	}

	// Hook the method in the inpsector and call it to load the first machine
	public void load_scene_one()
	{
		if (!m_loading_started)
		{			
			// Tell the loading screen what scene to load
			set_scene_to_load(SCENE_MACHINE_ONE_NAME);
			
			// Load the loading screen
			load_loading_screen();
			
			// No longer need the main menu in memory
			unload_main_menu();
		}
	}


	// Hook the method in the inspector and call it to load the second machine
	public void load_scene_two()
	{
		if (!m_loading_started && m_space_machine_unlocked)
		{
			// Tell the loading screen what scene to load
			set_scene_to_load(SCENE_MACHINE_TWO_NAME);
			
			// Load the loading screen
			load_loading_screen();
			
			// No longer need the main menu in memory
			unload_main_menu();
		}
	}

	// Unload out anything used in the main menu here
	private void unload_main_menu()
	{
		// Detaches the purchase and reward handlers before the scene changes, so they do not run
		// on a menu that is being replaced.
		IAPManager.on_purchase_successful_event -= on_purchase_successful_listener;
		IAPManager.on_purchase_failed_event -= on_purchase_failed_listener;
		AdSystem.OnRewardGrantedEvent -= incentivized_reward_listener;
	}


	// If the player taps the locked machine, show the dialog to unlock it
	private void on_purchase_machine_pressed(int index, GameObject game_object)
	{
		// load in the confirmation screen
		if (m_machine_purchase_confirmation_loader == null)
		{
			m_machine_purchase_confirmation_loader = ResourceLoader.get_loader_from_id(m_machine_purchase_confirmation_resource_id);
		}

		// If the ab variable to show the confirmation prompt is turned on, show confirmation first, then purchase.
		if (ABVariables.SPACE_PURCHASE_BUTTON_PROMPT_ENABLED.Value && !m_machine_purchase_confirmation_loader.is_active())
		{
			// With the prompt enabled, the first tap opens the confirmation. A tap while it is
			// open, or any tap with the prompt disabled, goes on to the purchase.
			m_machine_purchase_confirmation_loader.load(true);
		}
		else
		{
			m_machine_purchase_confirmation_loader.unload();
			try_purchase_second_machine();
		}
	}

	// If the player chooses to dismiss the purchase, kill the prompt
	private void on_dismiss_purchase_confirmation_pressed(int index, GameObject game_object)
	{
		dismiss_space_machine_purchase_popup();
	}


	public void dismiss_space_machine_purchase_popup()
	{
		if (m_machine_purchase_confirmation_loader != null)
		{
			m_machine_purchase_confirmation_loader.unload();
		}
	}


	// if the player chooses to confirm their purchase
	public void try_purchase_second_machine()
	{
		// We've already confirmed their purchase, so kill the confirmation screen before launching the iap
		dismiss_space_machine_purchase_popup();
				
		// Send off purchase flow
		IAPOffer offer = IAPManager.Instance.get_offer_by_name("space");
		
		if (offer == null)
		{
			return;
		}

		CentralMetricsHandler.Instance.refresh_global_game_data();

		offer.purchase(null, null);
	}


	// Determines what the player gets and unlocks them the space.
	private void on_purchase_successful_listener(IAPOffer offer)
	{
		Dictionary<string, int> consumable_info = offer.consumable_info;
		
		int item_quantity = 0;
			
		// Coins are checked first. An offer listing both Coins and Grabs only applies the coins.
		if (consumable_info.TryGetValue("Coins", out item_quantity))
		{
			increment_player_coins(item_quantity);
		}
		else if (consumable_info.TryGetValue("Grabs", out item_quantity))
		{
			increment_premium_grabs(item_quantity);
		}
		
		if (offer.has_entitlements())
		{
			Dictionary<string, List<string>> entitlement_info = offer.entitlement_info;
			
			List<string> unlockable_machines = null;
			// A machine entitlement is checked before NoAds. When both keys are present, only the
			// machine branch runs.
			if (entitlement_info.TryGetValue("Machine", out unlockable_machines))
			{
				// if the offer contains an unlock for the space machine
				if (unlockable_machines.Contains("Space"))
				{
					// Passing true also sets the space machine's current grabs to the starting
					// amount.
					set_space_machine_lock(false, true);
				}
			}
			else if (entitlement_info.ContainsKey("NoAds"))
			{
				SaveSystem.set_int("ADS_DISABLED_PURCHASED", 1);
			}
		}

		CentralMetricsHandler.Instance.refresh_global_game_data();
	}

	private void on_purchase_failed_listener(string error)
	{
		CentralMetricsHandler.Instance.refresh_global_game_data();
	}

	private void increment_player_coins(int amount)
	{
		int currentBonusCurrency = SaveSystem.get_int("Player::bonus_currency", 0);
		
		SaveSystem.set_int("Player::bonus_currency", currentBonusCurrency + amount);
		
		CentralMetricsHandler.Instance.on_currency_earned_listener(amount, "IAP");
	}
	
	private void increment_premium_grabs(int amount)
	{
		// Premium grabs go to the last scene played, added to both its current and premium counts.
		int scene_id = SaveSystem.get_int("LstScn", 0);

		int currentRegenConsumables = SaveSystem.get_int("scene" + scene_id + "::m_current_consumable_count", 0);
		int currentPremiumConsumables = SaveSystem.get_int("scene" + scene_id + "::m_premium_consumable_count", 0);

		SaveSystem.set_int("scene" + scene_id + "::m_current_consumable_count", currentRegenConsumables + amount);
		SaveSystem.set_int("scene" + scene_id + "::m_premium_consumable_count", currentPremiumConsumables + amount);

		CentralMetricsHandler.Instance.on_grabs_gained_listener(amount, "IAP");
	}

	// locks or unlocks the second machine
	// used by the iap listeners, but can be called anywhere
	public void set_space_machine_lock(bool is_locked, bool first_time_unlocked)
	{
		SaveSystem.set_int("machine_two_unlocked", is_locked ? 0 : 1);

		m_space_machine_unlocked = !is_locked;
		
		m_second_machine_locked.set_value(is_locked);

		if (first_time_unlocked)
		{
			// Only index 1 (space) is seeded. The saved flag stores 0 for locked and 1 for
			// unlocked.
			m_current_grabs[1] = ABVariables.STARTING_GRAB_AMOUNT.Value;
		}
	}


	// Set up the name of the scene to load that is read by the loading screen
	// MAKE SURE ALL CALLS TO THIS SCREEN GO THROUGH A PUBLIC FUNCTION THAT DOESN'T USE NAMEDVALUES!  THEY WILL RETURN NULL, AND ON THIS END WILL NOT EXIST YET!!!!
	private void set_scene_to_load(string scene)
	{
		// Set the scene name we want to load in, the loading screen will read it
		PlayerPrefs.SetString("LoadingScreen::SceneToLoad", scene);
	}

	/// <summary>
	/// Load the loading screen
	/// </summary>
	private void load_loading_screen()
	{
		// Set before the async load starts, so every load entry point ignores repeat calls from
		// then on.
		m_loading_started = true;

		SceneManager.LoadSceneAsync(SCENE_LOADING_NAME);	
	}

	// Process the login
	private bool process_logon_update(out int days_in_a_row)
	{
		TimeHelper.TimeStruct threshold = new TimeHelper.TimeStruct();

		TimeHelper.TimeStruct midnight_tomorrow = TimeHelper.get_midnight_tomorrow();

		days_in_a_row = 0;

		threshold.top_half = PlayerPrefs.GetInt("midnight_top", 0);
		threshold.bottom_half = PlayerPrefs.GetInt("midnight_bot", 0);

		/// Note: No one has logged on yet, we would be presenting this in tutorial anyway.
		if (threshold.bottom_half == 0 && threshold.top_half == 0)
		{
			PlayerPrefs.SetInt("midnight_top", midnight_tomorrow.top_half);
			PlayerPrefs.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			PlayerPrefs.SetInt("days_in_a_row", 0);

			// Increment the number of days we've played the game
			process_days_since_first_log_on();

			return false;
		}

		// difference in time between midnight on the day they last logged on and now.
		int logon_difference = TimeHelper.get_time_difference_in_seconds(threshold);

		// Replaced buffer limits (+&- TimeHelper.SECONDS_IN_DAY) with edge limits as there was a buffer overlap that could cause problems.
		if (logon_difference >= 0 && logon_difference <= MathHelper.hours_to_seconds(BUFFER_HOURS * 3))
		{
			// increment the number of days we have logged in
			days_in_a_row = PlayerPrefs.GetInt("days_in_a_row", 0) + 1;

			// The streak continues only when 0 to 36 hours (BUFFER_HOURS * 3) have passed since
			// the stored midnight. The new threshold is then the next midnight, so one logon per
			// day advances the count by one.
			PlayerPrefs.SetInt("midnight_top", midnight_tomorrow.top_half);
			PlayerPrefs.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			PlayerPrefs.SetInt("days_in_a_row", days_in_a_row);

			// Increment the number of days we've played the game
			process_days_since_first_log_on();

			return true;
		}
		else if (logon_difference > MathHelper.hours_to_seconds(BUFFER_HOURS))
		{
			// This is reached only past the 36 hour window, because the branch above already
			// covers 0 to 36 hours. The streak resets to zero and the threshold moves to the next
			// midnight.
			PlayerPrefs.SetInt("midnight_top", midnight_tomorrow.top_half);
			PlayerPrefs.SetInt("midnight_bot", midnight_tomorrow.bottom_half);
			PlayerPrefs.SetInt("days_in_a_row", 0);

			// Increment the number of days we've played the game
			process_days_since_first_log_on();
		}

		// A negative difference, meaning now is before the stored midnight, leaves the saved
		// threshold and streak unchanged. days_in_a_row stays 0 here.
		return false;
	}


	// Process any unique logoff problems
	public static void process_first_log_on()
	{
		process_days_since_first_log_on();
	}

	// Since we've canceled updated the version of /CORE that has this scene, I need to update for this version of /SCENES
	// To make it work
	private static void process_days_since_first_log_on()
	{
		// Read in the first logon date
		TimeHelper.TimeStruct threshold = new TimeHelper.TimeStruct();

		threshold.top_half = PlayerPrefs.GetInt("first_top", 0);
		threshold.bottom_half = PlayerPrefs.GetInt("first_bot", 0);

		// Assign the GUI version once if it hasn't been chosen yet
		int numTimesPlayed = SaveSystem.get_int("GUIVer", -1);
		if (numTimesPlayed < 0)
		{
			// Range(0, 100) returns 0 to 99, and only 51 to 99 pass "> 50", so version 1 is picked
			// for 49 of the 100 values. The choice is saved once and kept afterwards.
			numTimesPlayed = (UnityEngine.Random.Range(0, 100) > 50) ? 1 : 0;
			SaveSystem.set_int("GUIVer", numTimesPlayed);
		}

		// If this is the first time we're logging in on the game
		if (threshold.top_half == 0 && threshold.bottom_half == 0)
		{
			TimeHelper.TimeStruct midnight_tomorrow = TimeHelper.get_current_time_struct();

			PlayerPrefs.SetInt("first_top", midnight_tomorrow.top_half);
			PlayerPrefs.SetInt("first_bot", midnight_tomorrow.bottom_half);
		}
	}
	
	
	public void ask_to_quit()
	{
		// Note:  Cover cases for non standard user interactions
		if (m_machine_purchase_confirmation_loader.is_active())
		{
			dismiss_space_machine_purchase_popup();
			return;
		}
		
		// Attempt to hide the daily bonus manager.  If the daily bonus manager is already closed down, we can proceed with showing the quit screen.
		if (MonoBehaviourSingleton<DailyBonusManager>.Instance.hide_daily_bonus_manager())
		{
			return;
		}

		// Load the quit game resource loader
		if (m_quit_game_confirmation_loader == null)
		{
			m_quit_game_confirmation_loader = ResourceLoader.get_loader_from_id(m_quit_game_confirmation_resource_id);
		}

		if (m_quit_game_confirmation_loader != null)
		{
			// If the popup is already showing, we tapped the back button or escape key again
			if (m_quit_game_confirmation_loader.IsActive)
			{
				// Close the popup
				m_quit_game_confirmation_loader.unload();

				// We're no longer quitting
				m_quitting_popup = false;
			}
			else
			{
				m_quit_game_confirmation_loader.load(true);
			}
		}
		else
		{
			Debug.LogError("Could not find panel manager!");
		}
	}

	// Ensure that the band aid solution fixes the machine issue
	private void reset_after_pause(bool pause)
	{
		if (pause)
		{	
			// On pause, the logoff time is recorded only for unlocked machines. That time is what
			// the offline regeneration and offline display are measured from on return.
			for (int machine_count = 0; machine_count < (m_space_machine_unlocked ? 2 : 1); machine_count++)
			{
				Player.set_log_off_time(machine_count);
			}
		}
		else
		{
			calculate_and_display_grabs();
		}
	}

	/// <summary>
	/// Calculates how long the player has been offline for each machine and displays it
	/// </summary>
	private void calculate_and_display_offline_time()
	{
		for (int machine_index = 0; machine_index < TOTAL_SCENES; machine_index++)
		{
			TimeHelper.TimeStruct threshold = new TimeHelper.TimeStruct();
			
			TimeHelper.TimeStruct current_time = TimeHelper.get_current_time_struct();
			
			threshold.top_half = PlayerPrefs.GetInt("scene" + machine_index + "::last_logoff_top", 0);
			threshold.bottom_half = PlayerPrefs.GetInt("scene" + machine_index + "::last_logoff_bot", 0);

			// If the player is new, we need to init the threshold
			if (threshold.top_half == 0 && threshold.bottom_half == 0)
			{
				threshold = current_time;
			}

			// Convert the time difference to something that makes sense for the player to read
			float total_seconds_off = TimeHelper.get_time_difference_in_seconds(threshold);
			
			// Splits the offline seconds into parts for display. For example, 93784 s gives 1 day,
			// 7384 s left over (2 hours), and 184 s past the hour (3 minutes), shown as "1D 2H
			// 3M". Any part that is zero is left out.
			int days_off = (int)(total_seconds_off / 86400.0f);
			int hours_off = (int)((total_seconds_off % 86400.0f) / 60 / 60);
			int minutes_off = (int)((total_seconds_off % (60 * 60)) / 60);
			
			string time_offline = string.Empty;
			time_offline +=  days_off > 0 ? days_off.ToString() + "D " : string.Empty;
			time_offline += hours_off > 0 ? hours_off.ToString() + "H " : string.Empty;
			time_offline += minutes_off > 0 ? minutes_off.ToString() + "M" : string.Empty;
			
			if (string.IsNullOrEmpty(time_offline))
			{
				// Anything under one minute, including a first run where the threshold was set to
				// now, is shown as one minute instead of an empty string.
				time_offline = "1M";
			}
			
			if (machine_index == ARCADE_SCENE_ID)
			{
				m_machine_one_offline_time.set_value(time_offline);
			}
			else if (machine_index == SPACE_SCENE_ID)
			{
				m_machine_two_offline_time.set_value(time_offline);
			}
		}
	}


	/// <summary>
	/// Calculates the total grabs that can be earned through a session per machine,
	/// and actually calculates the amount of grabs earned (and increments the current grab counter
	/// to the correct value).
	/// </summary>
	private void calculate_and_display_grabs()
	{
		int regen_earned;

		for (int machine = 0; machine < (m_space_machine_unlocked ? 2 : 1); machine++)
		{
			int amount_earned = GameBase.regen_consumables(null, machine, out regen_earned);
			// A negative result is clamped to zero before the regenerated part is split off.
			amount_earned = Mathf.Max(amount_earned, 0);

			// Pending grows with +=, so each call, such as each resume, adds to grabs not yet
			// awarded instead of replacing them.
			m_pending_grab_regeneration[machine] += regen_earned;

			if (machine == 0)
			{
				m_machine_one_regen.set_value(m_pending_grab_regeneration[machine]);
			}
			else
			{
				m_machine_two_regen.set_value(m_pending_grab_regeneration[machine]);
			}

			// The current count leaves out what was just regenerated. That part is held as pending
			// until award_pending_grabs adds it back.
			m_current_grabs[machine] = amount_earned - regen_earned;
		}

		// The doubled offer is only refreshed when something is pending. Otherwise the value from
		// an earlier call stays.
		if (m_pending_grab_regeneration[0] > 0)
		{
			m_potential_grab_regeneration[0] = m_pending_grab_regeneration[0] * 2;
			m_machine_one_double_regen.set_value(m_potential_grab_regeneration[0]);
		}
		
		if (m_space_machine_unlocked && m_pending_grab_regeneration[1] > 0)
		{
			m_potential_grab_regeneration[1] = m_pending_grab_regeneration[1] * 2;
			m_machine_two_double_regen.set_value(m_potential_grab_regeneration[1]);
		}
	}

	/// <summary>
	/// Updates the maximum limit of grabs you can regenerate (dependent on the selected machine)
	/// </summary>
	private void update_regen_max_text()
	{
		// Determine which machine is being displayed
		if (m_current_machine_panel == ARCADE_SCENE_ID)
		{
			m_regen_limit_title.set_value(MACHINE_TITLE_ARCADE);
			m_regen_limit.set_value(m_max_grab_regen[0]);
		}
		else if (m_current_machine_panel == SPACE_SCENE_ID)
		{
			m_regen_limit_title.set_value(MACHINE_TITLE_SPACE);
			m_regen_limit.set_value(m_max_grab_regen[1]);
		}
	}

	/// <summary>
	/// Setup our regeneration text that describes how quickly grabs are
	/// generated offline and online
	/// </summary>
	private void setup_regen_text()
	{
		NamedValueRegistry.Root.set_string("MainMenu.online_regen_rate", compose_regen_display_string(true));
		NamedValueRegistry.Root.set_string("MainMenu.offline_regen_rate", compose_regen_display_string(false));

		// setup_text_meshes calls this during init, before grabs are calculated, so the limits are
		// loaded before any display uses them.
		m_max_grab_regen[0] = SaveSystem.get_int("scene" + 0 + "::max_consumables",
		                                         ABVariables.STARTING_GRAB_LIMIT.Value);
		
		m_max_grab_regen[1] = SaveSystem.get_int("scene" + 1 + "::max_consumables",
		                                         ABVariables.STARTING_GRAB_LIMIT.Value);

		update_regen_max_text();
	}

	/// <summary>
	/// Calculate the display text for the given online or offline regeneration rate
	/// in the most readable format possible.
	/// </summary>
	private string compose_regen_display_string(bool isOnline)
	{
		// The online or offline regeneration rate represented in seconds.
		float regeneration_rate = 0;

		string response = string.Empty;
		GameBase.TimeUnits rate_units = GameBase.TimeUnits.second;

		if (isOnline)
		{
			response += "On";

			rate_units = GameBase.get_online_time_unit();
			regeneration_rate = ABVariables.ONLINE_REGEN_RATE.Value;
		}
		else
		{
			response += "Off";

			rate_units = GameBase.get_offline_time_unit();
			regeneration_rate = ABVariables.OFFLINE_REGEN_RATE.Value;
		}


		// Scale down the regeneration so they are in a readable format (seconds -> minutes, minutes -> hours etc.).
		while (regeneration_rate > 60.0f)
		{
			// Divides by 60 and steps to the next TimeUnits value while the rate is over 60, but
			// never goes past hours. This relies on the enum running from seconds through hours in
			// order. For example, 7200 seconds becomes 120 minutes, then 2 hours.
			if (GameBase.TimeUnits.hour <= rate_units)
			{
				break;
			}

			regeneration_rate /= 60.0f;
			rate_units++;
		}

		// Round down the regeneration rate so in cases where it was given as 59.999 -> 59 rather than 60.
		regeneration_rate = Mathf.Floor(regeneration_rate);

		// The unit name comes from the enum name. The "s" suffix is added only when the floored
		// rate is over one, so a result of 2 hours reads "Online: 1 grab every 2 hours".
		response += "line: 1 grab every " + regeneration_rate + " " + rate_units + (regeneration_rate > 1.0f ? "s" : string.Empty);

		return response;
	}


	// Make sure you don't lose out on any unrecivied grabs!
	private void award_pending_grabs()
	{
		int currentAvaialableGrabs = m_current_grabs[m_current_machine_panel];
		int availableGrabsAfterRegen = currentAvaialableGrabs + m_pending_grab_regeneration[m_current_machine_panel];

		m_pending_grab_regeneration[m_current_machine_panel] = 0;
		m_current_grabs[m_current_machine_panel] = availableGrabsAfterRegen;
	}

	private void hide_banner_ads()
	{
		AdSystemForPrizeClaw.hide_banner();
		AdSystemForPrizeClaw.set_can_show_banners(false);
	}

	private void on_show_incent_video_pressed(int index, GameObject game_object)
	{
		m_last_placement_shown = (index <= ARCADE_SCENE_ID) ? "ArcadeDouble" : "SpaceDouble";
		show_video(m_last_placement_shown);

		// Removing the handler before adding it keeps a single subscription however many times the
		// button is pressed.
		AdSystem.OnRewardGrantedEvent -= incentivized_reward_listener;
		AdSystem.OnRewardGrantedEvent += incentivized_reward_listener;
	}

	public void show_video(string placement)
	{
		if (NetworkStateManager.is_connected())
		{
			// Add session count information here as well
			CentralMetricsHandler.Instance.refresh_global_game_data();

			// This is a method of showing an ad that needs to bypass the session count system
			SessionManager.start_new_session_on_resume = false;

			Dictionary<string, string> session_data = new Dictionary<string, string>();

			Player player = Player.get_instance();

			if (player != null)
			{
				session_data["CurrentGrabs"] = player.CurrentConsumables.ToString();
			}

			session_data["Button"] = placement;
			
			// A placement containing "Arcade" maps to machine 0. Any other placement maps to
			// machine 1.
			int machine_index = placement.Contains("Arcade") ? 0 : 1;

			// The potential value is twice the pending grabs, so halving it passes the pending
			// amount as the reward. The machine index selects arcade (0) or space (1).
			IncentivizedRewards.show_incentivized("welcome_back",
			                                      IncentivizedRewards.REWARD_TYPE.Grabs,
			                                      (m_potential_grab_regeneration[machine_index]) / 2,
			                                      session_data,
			                                      (IncentivizedRewards.MACHINE_TYPE) machine_index);
		}
	}


	private void incentivized_reward_listener(ref RewardInfo info)
	{
		if (m_last_placement_shown.Equals("ArcadeDouble"))
		{
			// For the arcade, the layouts are cleared and then both flags are set true to show the
			// doubled result.
			turn_off_arcade_layouts();

			// Make sure we display that they clicked the button
			m_machine_one_double_regen_available.set_value(true);
			m_machine_one_double_regen_succeeded.set_value(true);
		}
		else if (m_last_placement_shown.Equals("SpaceDouble"))
		{
			turn_off_space_layouts();
	
			// Make sure to clear out the other machine when we unlock them
			m_machine_two_double_regen_available.set_value(false);
			m_machine_two_double_regen_succeeded.set_value(false);
		}

		set_input_allowed(true);
		m_last_placement_shown = string.Empty;

		// The handler removes itself after one reward, so later rewards from other placements do
		// not reach it.
		AdSystem.OnRewardGrantedEvent -= incentivized_reward_listener;
	}
}
