/*
 * Drives one machine scene: it gathers the scene's manager singletons, initializes them in a fixed
 * order, loads their saved state, ticks them every frame, and saves them on pause, on quit or when
 * returning to the main screen. Start looks each manager up, logs any that are missing and skips
 * calls on those, then runs the inits, load_instance, the UI and message setup and the post_init
 * steps. Saved data is keyed by m_scene_number, and m_has_loaded_data keeps save_instance from
 * writing before load_instance has run. Callbacks registered by name let UI rotate the camera or
 * leave for the main screen through the Loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Key for every per-scene save and load; it is also passed to the game and puzzle frame setup.
    /// </summary>
    [SerializeField] private int m_scene_number = 0;  

    /// <summary>
    /// Seconds of in-game time after m_start_time before a hint shows, if the claw has not yet
    /// moved (or, below, grabbed).
    /// </summary>
    [SerializeField] private float m_time_before_moved_help = 30.0f;
    [SerializeField] private float m_time_before_grab_help  = 45.0f;

    private GameClawz           m_game = null;
    private Player              m_player = null;
    private LevelManager        m_level_manager = null;
    private BonusManager        m_bonus_manager = null;
    private PuzzleManager       m_puzzle_manager = null;
    private MissionSystemBase   m_mission_manager = null;
    private PrizeClawManager    m_prize_claw_manager = null;
    private CollectionSetManager
                                m_collection_set_manager = null;
    private GameUIManager       m_game_ui_manager = null;
    private ToastManager        m_toast_manager = null;
    private SoundManager        m_sound_manager = null;
    private FXManager           m_fx_manager = null;
    private Spawner             m_spawner = null;
    private JoystickManager     m_joystick_manager = null;
    private MachineFrameManager m_machine_frame_manager = null;
    private PuzzleFrameManager  m_puzzle_frame_manager = null;
    private AchievementSystem   m_achievement_system = null;
    /// <summary>
    /// In-game time when Start filled the world; the hint delays count from here.
    /// </summary>
    private float               m_start_time = 0.0f;

    /// <summary>
    /// Set once a return to the main screen has begun, so later calls to quit_to_main do nothing.
    /// </summary>
    private bool                m_quitting_to_main = false;
    /// <summary>
    /// False until load_instance completes; save_instance returns early while it is false.
    /// </summary>
    private bool                m_has_loaded_data = false;

    private GameClawz.CameraState
                                m_rotated_state = GameClawz.CameraState.NORMAL;

    /// <summary>
    /// Registry entry that mirrors m_rotated_state as an int under Main.camera_rotation.
    /// </summary>
    private NamedValueInt       m_current_camera_state = null;

    /// <summary>
    /// Read from the save under UUID:: in load_instance and written back in save_instance.
    /// </summary>
    public static string        m_user_id = string.Empty;


    /// <summary>
    /// SaveSystem is initialized here, in Awake, so it is ready before Start below loads data.
    /// </summary>
    void Awake()
    {
        m_game = GetComponent<GameClawz>();
        if(!m_game)
        {
            Debug.LogError("Game Script needs to be on same object as Main!");
        }

        SaveSystem.initialize();
    }

    // Use this for initialization
    void Start()
    {
        lock_iphone_keyboard();

        // Lookups happen in Start because managers set their instances in their own Awake, as
        // MachineFrameManager does, and Unity runs every Awake in the scene before any Start.
        m_player = Player.get_instance();
        m_spawner = Spawner.get_instance();
        m_fx_manager = FXManager.get_instance();
        m_bonus_manager = BonusManager.get_instance();
        m_level_manager = LevelManager.get_instance();
        m_sound_manager = SoundManager.get_instance();
        m_puzzle_manager = PuzzleManager.get_instance();
        m_game_ui_manager = GameUIManager.get_instance();
        m_toast_manager = ToastManager.get_instance();
        m_mission_manager = MissionSystemBase.get_instance();
        m_prize_claw_manager = PrizeClawManager.get_instance();
        m_collection_set_manager = CollectionSetManager.get_instance();
        m_joystick_manager = JoystickManager.get_instance();
        m_machine_frame_manager = MachineFrameManager.get_instance();
        m_puzzle_frame_manager = PuzzleFrameManager.get_instance();
        m_achievement_system = AchievementSystem.Instance;

        // quit_to_main sets this static to true, and a static keeps its value across scene loads,
        // so it is cleared again here.
        GameBase.m_is_quitting_to_main = false;

        if (!m_player)
        {
            Debug.LogError("Player not in scene!");
        }

        if (!m_level_manager)
        {
            Debug.LogError("LevelManager not in scene!");
        }

        if (!m_game_ui_manager)
        {
            Debug.LogError("Game_UI_Manager not in scene!");
        }

        if(!m_toast_manager)
        {
            Debug.LogError("ToastManager not in scene!");
        }

        if(!m_collection_set_manager)
        {
            Debug.LogError("Collection Set Manager not in scene!");
        }

        if(!m_puzzle_manager)
        {
            Debug.LogError("Puzzle Manager not in scene!");
        }

        if(!m_bonus_manager)
        {
            Debug.LogError("Bonus Manager not in scene!");
        }

        if(!m_mission_manager)
        {
            Debug.LogError("Mission Manager not in scene!");
        }

        if(!m_spawner)
        {
            Debug.LogError("Spawner not in scene!");
        }

        if(!m_sound_manager)
        {
            Debug.LogError("SoundManager not in scene!");
        }

        if(!m_prize_claw_manager)
        {
            Debug.LogError("PrizeClawManager not in scene!");
        }

        if(!m_fx_manager)
        {
            Debug.LogError("FXManager not in scene!");
        }
        
        if(!m_joystick_manager)
        {
            Debug.LogError("JoystickManager not in the scene");
        }

        if(! m_machine_frame_manager)
        {
            Debug.LogError("MachineFrameManager is not in the scene");
        }

        if(! m_puzzle_frame_manager)
        {
            Debug.LogError("PuzzleFrameManager is not in the scene");
        }

        if(! m_achievement_system)
        {
            Debug.LogError("Achievement system is not in the scene");
        }

        // Order matters: the game is set up before the player, which reads consumable limits from
        // it, and the spawner, collection and puzzle managers receive the spawner and game they
        // use.
        if (m_sound_manager)
        {
            m_sound_manager.init();
        }

        if (m_game)
        {         
            m_game.init(m_scene_number, m_spawner, m_player, 
                m_prize_claw_manager, m_joystick_manager);            
        }

        if(m_player)
        {
            m_player.init(m_level_manager, m_game.get_consumable_limit(), 
                m_game.get_consumable_start());         
        }

        if(m_prize_claw_manager)
        {
            m_prize_claw_manager.init(m_player, m_game_ui_manager);         
        }

        if(m_collection_set_manager)
        {
            m_collection_set_manager.init(m_spawner, m_game);
        }
        
        if(m_puzzle_manager)
        {
            m_puzzle_manager.init(m_spawner, m_game);
        }

        if(m_puzzle_frame_manager != null)
        {
            m_puzzle_frame_manager.init(m_scene_number);
        }

        if (m_spawner)
        {
            m_spawner.init();
            if (m_game && m_game.get_number_of_runs() == 0)
            {
                // the reason this is done here is that the spawner loader will cause errors if no save data is given
                m_spawner.check_and_delete_files();
            }
        }

        if (m_fx_manager)
        {
            m_fx_manager.init();
        }

        if (m_bonus_manager)
        {
            m_bonus_manager.init(m_collection_set_manager, m_player, m_prize_claw_manager);          
        }

        if (m_mission_manager)
        {
            m_mission_manager.init();
        }

        if (m_joystick_manager)
        {
            m_joystick_manager.init(m_game_ui_manager);
        }

        if (m_machine_frame_manager)
        {
            m_machine_frame_manager.init();
        }

        if (m_level_manager)
        {
            m_level_manager.init();
        }

        // Saved state is loaded after every manager above has run init and before the UI and toast
        // managers are initialized; MachineFrameManager's load needs its init to have run.
        load_instance();

        Singleton<CentralMetricsHandler>.Instance.set_player_instance(m_player);

        AdSystemForPrizeClaw.set_player_level_changed_event(m_player);

        if (m_game_ui_manager)
        {
            m_game_ui_manager.init(m_game, m_player, m_level_manager, m_puzzle_manager);
        }

        if(m_toast_manager)
        {
            m_toast_manager.init(m_player);
        }

        // message manager should go after any that registers to an event via MessageManager.add_message_listener
        MonoBehaviourSingleton<MessageManager>.Instance.init();

        // do post_init()s after everything is loaded
        if(m_collection_set_manager)
        {
            m_collection_set_manager.post_init();
        }
        

        if(m_mission_manager)
        {
            m_mission_manager.post_init();
        }

        // game must be put before spawn for first time load
        if(m_game)
        {
            // Versioning is checked before post_init and fill_world run.
            m_game.check_versioning();
            m_game.post_init(m_spawner);
            m_game.fill_world(m_player, m_collection_set_manager);      

            // A run count of 0 marks a first launch: the next midnight is stored as two int halves
            // in PlayerPrefs and days_in_a_row starts at 0.
            if (m_game.get_number_of_runs() == 0)
            {
                // setup new midnight if this is the first time the user has played
                TimeHelper.TimeStruct tmidnight = TimeHelper.get_midnight_tomorrow();
                PlayerPrefs.SetInt("midnight_top", tmidnight.top_half);
                PlayerPrefs.SetInt("midnight_bot", tmidnight.bottom_half);
                PlayerPrefs.SetInt("days_in_a_row", 0);
            }
            m_start_time = GameClawz.get_in_game_time();
        }

        // Both callbacks receive an int and the sending GameObject.
        CallbackRegistry.register_callback("Main.rotate_camera", new CallbackRegistryDelegate(on_rotate_pressed));
        CallbackRegistry.register_callback("Main.change_machine", new CallbackRegistryDelegate(on_change_machine_pressed));

        // Publishes the starting state, NORMAL by default, and keeps the entry so later rotations
        // can update it.
        m_current_camera_state = NamedValueRegistry.Root.set_int("Main.camera_rotation", (int)m_rotated_state);
        
        PerformanceMonitor.end_load_timer();

        // A first launch is logged as its own event; otherwise the scene number is cast to the
        // load event enum.
        if(m_game.get_number_of_runs() == 0)
        {
            PerformanceMonitor.log_load_time(PerformanceMonitor.SceneChangeEvents.FIRST_TIME_LOAD);
        }
        else
        {
            PerformanceMonitor.log_load_time((PerformanceMonitor.SceneChangeEvents)m_scene_number);
        }
        

        Debug.Log("----- Main init finished -----");
    }

    // Update is called once per frame
    void Update()
    {
        // InputHelper's pre and post updates bracket all per-frame work in this method.
        InputHelper.pre_update();

        if (m_game)
        {
            m_game.update(m_player, m_puzzle_manager, m_collection_set_manager, m_bonus_manager, m_game_ui_manager);

            if(m_prize_claw_manager)
            {
                // Each hint shows at most once because its flag is set right after display.
                // Example: with m_start_time 12 and the default 30 s, the moving hint appears on
                // the first frame after in-game time passes 42 if the claw never moved.
                if(! m_prize_claw_manager.has_moved_once() && 
                    GameClawz.get_in_game_time() > m_start_time + m_time_before_moved_help)
                {
                    m_game_ui_manager.display_help_message(HelpTipManager.HelpItemTypes.MOVING);
                    m_prize_claw_manager.set_moved_once();
                }

                if(! m_prize_claw_manager.has_grabbed_once() &&
                    GameClawz.get_in_game_time() > m_start_time + m_time_before_grab_help)
                {
                    m_game_ui_manager.display_help_message(HelpTipManager.HelpItemTypes.GRABBING);
                    m_prize_claw_manager.set_grabbed_once();
                }
            }
        }

        if (m_bonus_manager)
        {
            m_bonus_manager.update(m_game, m_game_ui_manager);
        }

        if (m_puzzle_manager)
        {
            m_puzzle_manager.update();
        }

        if (m_game_ui_manager)
        {
            m_game_ui_manager.update(m_player, m_bonus_manager, m_game, m_joystick_manager);
        }

        if (m_fx_manager)
        {
            m_fx_manager.update();
        }

        InputHelper.post_update();
    }

    /// <summary>
    /// save_instance itself skips the write if loading never finished.
    /// </summary>
    private void OnApplicationQuit()
    {
        save_instance();
        PerformanceMonitor.log_average_fps();
    }

    /// <summary>
    /// Pausing saves and closes the options panel; resuming either reloads through the loading
    /// screen when consumables must regenerate or returns the UI from pause.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {            
            save_instance();

            // quitting options while it's paused could cause issues (visible colors changing on GUI
            if( m_game_ui_manager && m_game_ui_manager.is_options_panel_active())
            {
                m_game_ui_manager.set_options_panel_active(false);
            }
            PerformanceMonitor.log_average_fps();

        }
        else
        {            
            if (m_player && m_game_ui_manager)
            {
                // reload loading screen if we need to refresh consumables or clear scene (flushing textures)
                if(GameBase.check_regen_consumables(m_scene_number))
                {
                    // Passing false stores Main::coming_from_machine as 0.
                    quit_to_main(false);
                }
                else
                {
                   m_game_ui_manager.return_from_pause();
                }
            }
        }
    }

    /// <summary>
    /// Saves, lets the UI, achievement and mission systems wrap up, sets the global quitting flag,
    /// writes the next scene to load into PlayerPrefs and starts loading the Loading scene
    /// asynchronously; the guard flag makes repeated calls during the load do nothing.
    /// </summary>
    public void quit_to_main(bool coming_from_machine=true)
    {
        if (!m_quitting_to_main)
        {
            // if player hits the menu button multiple times (potentially due to the sceneload causing hiccups, do not spam)            
            save_instance();

            if (m_game_ui_manager)
            {
                m_game_ui_manager.quit_to_main(); // view which toasts we should keep (before save)
            }
            if(m_achievement_system)
            {
                m_achievement_system.quit_to_main();
            }
            if (m_mission_manager)
            {
                m_mission_manager.quit_to_main();
            }
            
            GameBase.m_is_quitting_to_main = true;

            // Stored as 1 or 0 before the Loading scene starts loading.
            PlayerPrefs.SetInt("Main::coming_from_machine",coming_from_machine ? 1 : 0);
            PlayerPrefs.SetString("LoadingScreen::SceneToLoad", "Clawz_MainScreen");

            PerformanceMonitor.start_load_timer();
            SceneManager.LoadSceneAsync("Loading");
            m_quitting_to_main = true;
        }
    }

    /// <summary>
    /// The machine index and sender are ignored; changing machine goes through the main screen.
    /// </summary>
    private void on_change_machine_pressed(int index, GameObject game_object)
    {
        quit_to_main(true);
    }

    /// <summary>
    /// Writes the scene markers and user id, has each present manager save under this scene's
    /// number, saves metrics, and calls SaveSystem.save_game_state last, after every value is set.
    /// </summary>
    public void save_instance()
    {
        // if we haven't loaded yet, don't save.  Particularly the gradient caused an issue when reloading because 
        // we hadn't loaded the idle, but lowkeys.  If clicking play before load finished, invalid gradient may be saved
        if (! m_has_loaded_data)
        {
            return;
        }

        // The scene number is stored under both LstScn and Main::last_machine_played.
        Player.set_log_off_time(m_scene_number);
        SaveSystem.set_int("LstScn", m_scene_number);

        SaveSystem.set_int("Main::last_machine_played", m_scene_number);

        SaveSystem.set_string("UUID::",m_user_id);

        if (m_player)
        {
            m_player.save_instance_data(m_scene_number);
        }
        if (m_mission_manager)
        {
            m_mission_manager.save_instance_data(m_scene_number);
        }
        if (m_collection_set_manager)
        {
            m_collection_set_manager.save_instance_data(m_scene_number);
        }
        if (m_puzzle_manager)
        {
            m_puzzle_manager.save_instance_data(m_scene_number);
        }
        if (m_spawner)
        {
            m_spawner.save_instance_data(m_scene_number);
        }
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.save_instance_data(m_scene_number);
        }
        if (m_joystick_manager)
        {
            m_joystick_manager.save_instance_data(m_scene_number);
        }
        if (m_machine_frame_manager)
        {
            m_machine_frame_manager.save_instance_data(m_scene_number);
        }
        if (m_puzzle_frame_manager)
        {
            m_puzzle_frame_manager.save_instance_data(m_scene_number);
        }
        if (m_bonus_manager)
        {
            m_bonus_manager.save_instance_data(m_scene_number);
        }
        if (m_game_ui_manager)
        {
            m_game_ui_manager.save_instance_data(m_scene_number);
        }
        if (m_game)
        {
            m_game.save_instance_data(m_scene_number);
        }

        if (m_sound_manager)
        {
            m_sound_manager.save_instance_data();
        }

        if(m_achievement_system)
        {
            // The achievement system takes a string prefix, for example scene3::, instead of the
            // number.
            m_achievement_system.save_instance_data("scene" + m_scene_number + "::");
        }

        Singleton<CentralMetricsHandler>.Instance.save_data();
        SaveSystem.save_game_state();
    }

    /// <summary>
    /// The spawner also receives the game's run count, so m_game must exist by then.
    /// </summary>
    public void load_instance()
    {
        m_user_id = SaveSystem.get_string("UUID::",string.Empty);
        if (m_player)
        {
            m_player.load_instance_data(m_bonus_manager, m_game, m_scene_number);
        }
        if (m_collection_set_manager)
        {
            m_collection_set_manager.load_instance_data(m_scene_number);
        }
        if (m_puzzle_manager)
        {
            m_puzzle_manager.load_instance_data(m_scene_number);
        }
        if (m_prize_claw_manager)
        {
            m_prize_claw_manager.load_instance_data(m_scene_number);
        }
        if (m_joystick_manager)
        {
            m_joystick_manager.load_instance_data(m_scene_number);
        }
        if (m_machine_frame_manager)
        {
            m_machine_frame_manager.load_instance_data(m_scene_number);
        }
        if (m_puzzle_frame_manager)
        {
            m_puzzle_frame_manager.load_instance_data(m_scene_number);
        }
        if (m_bonus_manager)
        {
            m_bonus_manager.load_instance_data(m_scene_number);
        }
        if (m_game)
        {
            m_game.load_instance_data(m_scene_number);
        }
        if (m_game_ui_manager)
        {
            m_game_ui_manager.load_instance_data(m_scene_number);
        }
        if (m_sound_manager)
        {
            m_sound_manager.load_instance_data();
        }
        if (m_spawner)
        {
            m_spawner.load_instance_data(m_scene_number, m_game.get_number_of_runs());
        }
        if (m_mission_manager)
        {
            m_mission_manager.load_instance_data(m_scene_number);
        }
        if (m_achievement_system)
        {
            m_achievement_system.load_instance_data("scene" + m_scene_number + "::");
        }

        // Set only at the end, so any save that runs before this point writes nothing.
        m_has_loaded_data = true;
    }

    /// <summary>
    /// Turns off autorotation to all four orientations.
    /// </summary>
    private void lock_iphone_keyboard()
    {
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToLandscapeLeft = false;
    }

    /// <summary>
    /// A positive direction steps to the previous camera state, and zero or negative steps to the
    /// next one; the state and the registry entry change only when the step yields a different
    /// state and the game's rotate_camera returns true.
    /// </summary>
    private void on_rotate_pressed(int rotation_direction, GameObject game_object)
    {
        GameClawz.CameraState new_rotation_state = rotation_direction>0 ?
                EnumExtensions.get_prev(m_rotated_state, false) : EnumExtensions.get_next(m_rotated_state, false);

        if(new_rotation_state != m_rotated_state && m_game.rotate_camera(new_rotation_state))
        {
            m_rotated_state = new_rotation_state;

            m_current_camera_state.set_value((int)m_rotated_state);
        }
    }

    public int get_scene_number()
    {
        return m_scene_number;
    }
}
