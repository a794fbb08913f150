using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This class handles the dropping and collecting of puzzle pieces to open bonus items around the world.
/// </summary>
public class PuzzleManager : MonoBehaviour
{

    /// <summary>
    /// A serializable class used to define data for each puzzle root
    /// </summary>
    [Serializable]
    public class PuzzleRootDefinition
    {
        public GameObject puzzle_root = null;                                    // The root object containing all the puzzle pieces
        public ResourceID m_puzzle_widget_resource_id;                           // the resource id of the puzzle widget
        /// <summary>
        /// Must be unique among roots, because lookups return the first match and save keys embed
        /// this value.
        /// </summary>
        public int index = -1;                                                                  // An index identifier for this puzzle root
        /// <summary>
        /// The spawnable list can hold an index more than once, since allow_spawn appends without
        /// checking.
        /// </summary>
        [NonSerialized]
        public List<Integer> spawnable_puzzle_piece_indices;                                    // A list containing the indices of pieces that may drop
        [NonSerialized]
        public System.Collections.BitArray has_puzzle_pieces = null;                            // A BitArray to track which pieces have been collected
        /// <summary>
        /// Sorted by piece index in init, so bit j of has_puzzle_pieces and entry j here describe
        /// the same piece.
        /// </summary>
        [NonSerialized]
        public PuzzlePiece[] puzzle_pieces = null;                                              // A sorted array of all piece objects
        [NonSerialized]
        public BonusItemWithGenericReward tiered_reward_item = null;                            // An optional reward object that is activated upon puzzle completion
        [NonSerialized]
        public int times_puzzle_completed = 0;                                                  // Number of times the puzzle has been completed
        [NonSerialized]
        public int show_times_completed = 0;                                                    // The number of times this puzzle has been 'completed' from a display perspective
        [NonSerialized]
        public int current_puzzle_rank = -1;                                                    // The rank (or tier) of the current puzzle version
        [NonSerialized]
        public bool visibility_toggle_active = false;                                           // A bool to track whether the visibilty toggle is turned on for display on the GUI
        public string puzzle_name = String.Empty;
    }


    /// <summary>
    /// A primitive wrapper class of int that simply gives it a valid call to Equals
    /// </summary>
    public class Integer
    {
        public int Int; // the wrapped int instance

        public Integer(int new_int)
        {
            Int = new_int;
        }

        /// <summary>
        /// List&lt;Integer&gt;.Contains compares with Equals, so two wrappers holding the same int
        /// match. force_spawnable_on_special_spawn_puzzle_pieces relies on this to avoid duplicate
        /// entries.
        /// </summary>
        public override bool Equals(object obj)
        {
            return ((Integer)obj).Int == Int;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    
    
    private const float PIECE_DROP_DURATION = 5;                            // The amount of time it takes a spawned puzzle piece to drop onto the floor
    /// <summary>
    /// Multiplying elapsed seconds by this gives the 0..1 drop parameter. 1 / 5 = 0.2, so 2.5
    /// seconds in gives t = 0.5.
    /// </summary>
    private const float INVERSE_PIECE_DROP_DURATION = 1.0f / PIECE_DROP_DURATION;   // The inverse of the drop duration
    private const float PIECE_DROP_START_SPIRAL_RADIUS = 1.0f;              // The size of the initial spiralling radius
    private const float PIECE_DROP_WINDING_NUMBER = 5.0f;                   // The 'number of windings' on the downward spiral
    private const float TIME_BEFORE_PUZZLE_RESETS = 10;                     // Amount of time the puzzle remains displayed after it is completed

    [SerializeField]
    private PuzzleRootDefinition[] m_puzzle_roots = null;                   // An array of defintions containing link data for puzzle roots, used from within the editor
    [SerializeField]
    private Collider m_floor_collider = null;                               // The collider onto which the puzzle pieces drop
    private Spawner m_spawner;                                              // Reference to the spawner object that is in charge of spawning these pieces

    private bool m_has_collected_first_piece = false;                       // Member var to track whether or not the player has collected a puzzle piece yet
    private int m_current_puzzle_index = 0;                                 // The index of the most recently collected / most recently spawned puzzle

    private PuzzleRootDefinition m_ranking_up_puzzle_root;                  // This member is set when a puzzle is complete in order to remove the puzzle after displaying it for the player.
    [SerializeField]
    private float m_shake_magnitude = 1f;                                   // magnitude to shake camera when puzzle is completed;
    private int m_number_of_pieces_collecting = 0;                          // this guy tells us how many puzzle pieces are currently collecting 
    [SerializeField]
    private float m_puzzle_offscreen_displacement = 1.25f;                  // how far will our puzzles shift up

    // states state is used to notify GUI of data relevant to puzzle screen;
    private NamedValueBool m_visibility_toggle_state;                     // boolean to track whether pieces are visible or not
    private NamedValueBool m_switch_puzzles_active;                       // boolean to track whether // switch puzzles// toggle is active
    private NamedValueInt m_current_num_completed;                        // track how many times the currently displayed puzzle has been completed 
    private NamedValueObject m_current_puzzle_display_object;             // contains a reference to the puzzle which is currently being driven by the GUI

    // events
    public static event Action<string, int> on_puzzle_completed_event;
    private Dictionary<int, Action<int>> m_on_puzzle_complete_event = new Dictionary<int, Action<int>>();     // delegates notified per puzzle index when that puzzle is completed

    // singleton
    static private PuzzleManager s_instance = null;   // singleton pattern

    //==================================================================================
    //=========================  STANDARD MANAGER CLASS SUPPORT ========================
    //==================================================================================

    /// <summary>
    /// Unity's Awake hook
    /// </summary>
    void Awake()
    {
        // A second manager only logs an error, and get_instance keeps returning the first one.
        if (!s_instance)
        {
            s_instance = this;
        }
        else
        {
            Debug.LogError("More than one PuzzleManager in scene!");
        }
    }

    public static PuzzleManager get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Called by scene controllers on start, this method sets up the puzzle pieces for this scene
    /// </summary>
    /// <param name="spawner"> the spawner in charge of spawning the pieces </param>
    /// <param name="game"> the current game </param>
    public void init(Spawner spawner, GameClawz game)
    {
        if (!spawner)
        {
            Debug.LogError("Spawner is invalid!");
        }

        if (!game)
        {
            Debug.LogError("Game is invalid!");
        }

        if (m_puzzle_roots.Length == 0)
        {
            Debug.LogError("Puzzle root not setup for scene!");
        }

        m_spawner = spawner;
        
        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            // At this point, all puzzle roots MUST be valid
            if (!m_puzzle_roots[i].puzzle_root)
            {
                Debug.LogError("Puzzle root #" + i + " not set up!");
                // Returning here leaves this root and all later ones without pieces, and skips the
                // GUI values and callbacks set up below.
                return;
            }

            // Get the puzzle pieces components from the root object
            m_puzzle_roots[i].puzzle_pieces = m_puzzle_roots[i].puzzle_root.GetComponentsInChildren<PuzzlePiece>(true);

            // Create a bit array to keep track of which pieces are collected, and which ones can spawn
            m_puzzle_roots[i].has_puzzle_pieces = new System.Collections.BitArray(m_puzzle_roots[i].puzzle_pieces.Length);
            // Starts empty, so nothing can spawn until load_instance_data or allow_spawn fills it.
            // The bit array starts all false, meaning nothing is collected.
            m_puzzle_roots[i].spawnable_puzzle_piece_indices = new List<Integer>();
            
            // Make sure the puzzle pieces are sorted by index, then init them
            Array.Sort(m_puzzle_roots[i].puzzle_pieces, PuzzlePiece.get_index_comparer());
            // After the sort, array position j is the identifier passed to init. Bit j of
            // has_puzzle_pieces and the spawnable list entries all refer to that position.
            for (int j = 0; j < m_puzzle_roots[i].puzzle_pieces.Length; j++)
            {
                m_puzzle_roots[i].puzzle_pieces[j].init(j, game);
            }
            
            // Get the reward item component from the root object, and initialize it
            m_puzzle_roots[i].tiered_reward_item = m_puzzle_roots[i].puzzle_root.GetComponent<BonusItemWithGenericReward>();
            if (m_puzzle_roots[i].tiered_reward_item)
            {
                m_puzzle_roots[i].tiered_reward_item.init(-1, BonusManager.get_instance());
            }
        }


        // set up the data for display on the gui
        m_visibility_toggle_state = NamedValueRegistry.Root.set_bool("PuzzleScreen.visibility_toggle_active");
        m_switch_puzzles_active = NamedValueRegistry.Root.set_bool("PuzzleScreen.switch_puzzles_active");
        m_current_num_completed = NamedValueRegistry.Root.set_int("PuzzleScreen.current_num_completed");
        m_current_puzzle_display_object = NamedValueRegistry.Root.set_object("PuzzleScreen.current_puzzle");


        // callbacks
        CallbackRegistry.register_callback("PuzzleManager.switch_puzzle", on_switch_puzzle_button_pressed);
        CallbackRegistry.register_callback("PuzzleManager.toggle_visibility", on_toggle_puzzle_pieces_button_pressed);


        // the started flag needs to be processed after the save status is loaded
        game.register_update_version_delegate(update_version); 

    }

    /// <summary>
    /// allows entities to register themselves to be notified when puzzle piece(s) are collected
    /// </summary>
    /// <param name="puzzle_completion_action"> Delegate to be registered </param>
    /// <param name="puzzle_index"> the index to register against </param>
    public void register_on_puzzle_complete_event(Action<int> puzzle_completion_action, int puzzle_index)
    {
        Action<int> current_action;
        // Delegates are multicast, so registering the same one twice makes it fire twice per
        // completion.
        if (m_on_puzzle_complete_event.TryGetValue(puzzle_index, out current_action))
        {
            current_action += puzzle_completion_action;
            m_on_puzzle_complete_event[puzzle_index] = current_action;
        }
        else    // None registered, add this as the first property to be notified
        {
            // Combining onto a null delegate yields the new delegate alone.
            current_action += puzzle_completion_action;
            m_on_puzzle_complete_event.Add(puzzle_index, current_action);
        }
    }

    /// <summary>
    /// Unregisters a delegate from the map
    /// </summary>
    /// <param name="puzzle_completion_action"> Delegate to be unregistered </param>
    /// <param name="puzzle_index"> the index to register against </param>
    public void unregister_on_puzzle_complete_event(Action<int> puzzle_completion_action, int puzzle_index)
    {
        Action<int> current_action;
        if (m_on_puzzle_complete_event.TryGetValue(puzzle_index, out current_action))
        {
            // Removing the last delegate stores null under the key rather than deleting it. That
            // is why the invoke site checks for null.
            current_action -= puzzle_completion_action;
            m_on_puzzle_complete_event[puzzle_index] = current_action;
        }
    }

    /// <summary>
    /// Called on new game start, this method determines whether the player has collected a puzzle piece in this session
    /// </summary>
    /// <returns>True if the player has collection a puzzle piece in this session, false otherwise</returns>
    public bool has_collected_first_piece()
    {
        return m_has_collected_first_piece;
    }

    /// <summary>
    /// Sets whether or not the player has colllected a puzzle piece this session
    /// </summary>
    /// <param name="new_val">True if the player has collected, false otherwise</param>
    public void set_has_collected_first_piece(bool new_val)
    {
        m_has_collected_first_piece = true;
    }

    /// <summary>
    /// Called each frame to update all puzzle pieces
    /// </summary>
    public void update()
    {
        // iterate through all puzzle roots until we have found all collecting puzzles
        int pieces_collecting_count = 0;
        foreach (PuzzleRootDefinition puzzle_root in m_puzzle_roots)
        {
            foreach (PuzzlePiece puzzle_piece in puzzle_root.puzzle_pieces)
            {
                // Each piece is given the count from the previous frame. The total is rebuilt here
                // and stored only after all roots are walked, so every piece in one frame sees the
                // same value.
                if (puzzle_piece.update(m_number_of_pieces_collecting) == PuzzlePiece.PuzzlePieceState.COLLECTING)
                {
                    pieces_collecting_count++;
                }
            }
        }
        m_number_of_pieces_collecting = pieces_collecting_count;
    }
    
    //==================================================================================
    //================================= PIECE RELATED ==================================
    //==================================================================================


    /// <summary>
    /// in some cases we want to spawn specific puzzle pieces via callbacks
    /// </summary>
    /// <param name="index"> the global index of the piece to spawn </param>
    /// <param name="puzzle_idx"> the index of the puzzle the piece belongs to </param>
    public GameObject spawn_specific_puzzle_piece(int index, int puzzle_idx)
    {
        if (m_spawner)
        {
            PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

            if (puzzle_root != null)
            {
                // Unlike spawn_puzzle_piece, this neither checks nor removes the spawnable list
                // entry. The same piece can still be drawn at random later.
                if (MathHelper.within(index, 0, puzzle_root.puzzle_pieces.Length))
                {
                    // Spawn the piece with the limit flag set to false, since this is a user triggered spawn, not one from being in the query box
                    GameObject conjured_piece = m_spawner.spawn_puzzle_piece(puzzle_root.puzzle_pieces[index], false);

                    // if the piece spawned OK, play the fx for it
                    if (conjured_piece)
                    {
                        StartCoroutine(puzzle_piece_spawn_fx_coroutine(conjured_piece));
                    }

                    return conjured_piece;
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Called in many cases to ask the spawner for a puzzle piece to spawn at a current location
    /// </summary>
    /// <returns>The game object containing the puzzle piece</returns>
    public GameObject spawn_puzzle_piece(bool uses_limit)
    {
        if (m_spawner)
        {
            PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(m_current_puzzle_index);

            if (puzzle_root != null)
            {
                // Integer Random.Range excludes the upper bound, so 4 spawnable entries give a
                // draw of 0..3.
                if (puzzle_root.spawnable_puzzle_piece_indices.Count > 0)
                {
                    // get a random index into the puzzle_root s spawnable list
                    int spawnable_index = UnityEngine.Random.Range(0, puzzle_root.spawnable_puzzle_piece_indices.Count);

                    // Spawn the piece, passing on whether the limit applies
                    GameObject conjured_piece = m_spawner.spawn_puzzle_piece(puzzle_root.puzzle_pieces[puzzle_root.spawnable_puzzle_piece_indices[spawnable_index].Int], uses_limit);

                    // if the piece spawned OK, remvoe the entry from the list and play the fx for it
                    if (conjured_piece)
                    {
                        // The entry is removed only after a successful spawn, so a failed spawn
                        // leaves the piece drawable next time.
                        puzzle_root.spawnable_puzzle_piece_indices.RemoveAt(spawnable_index);
                        StartCoroutine(puzzle_piece_spawn_fx_coroutine(conjured_piece));

                        return conjured_piece;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Coroutine called to 'drop' the puzzle piece object it is passed onto the floor collider
    /// </summary>
    /// <param name="piece_obj"> The object to drop onto the floor </param>
    /// <returns></returns>
    private IEnumerator puzzle_piece_spawn_fx_coroutine(GameObject piece_obj)
    {
        if (piece_obj.GetComponent<Rigidbody>() == null)
        {
            piece_obj.AddComponent<Rigidbody>();
        }

        // Kinematic so gravity and collisions don't fight the spiral's position writes. It is
        // handed back to physics at the end of the coroutine.
        piece_obj.GetComponent<Rigidbody>().isKinematic = true;

        // While the main panel is inactive, the piece hangs kinematic at its spawn point. With no
        // GameUIManager the wait is skipped.
        GameUIManager game_ui_manager = GameUIManager.get_instance();

        // wait until main gui is active
        while(game_ui_manager && !game_ui_manager.is_main_panel_active()) {
            yield return new WaitForEndOfFrame();
        }

        SoundManager sound_manager = SoundManager.get_instance();
        if (sound_manager)
        {
            sound_manager.play_sound(SoundItem.SoundEnum.SOUND_PUZZLE_FALL);
        }
        
        // The timestamp is taken after the GUI wait, so the 5 second drop starts only once the
        // main panel is up.
        float start_timestamp = Time.time;
        // This is the gap between the piece's lowest point and the floor's top surface. For
        // example, a piece bottom at y 3.0 over a floor top at 0.5 gives 2.5, and lowering the
        // centre by 2.5 rests the piece on the floor. A negative gap moves the piece up instead.
        float drop_distance = piece_obj.GetComponent<Collider>().bounds.min.y - m_floor_collider.bounds.max.y;
        Vector3 start_center = piece_obj.transform.position;
        Vector3 destination = start_center;
        destination.y -= drop_distance;

        BonusManager bonus_manager = BonusManager.get_instance();
        ItemBase puzzle_item = piece_obj.GetComponent<ItemBase>();

        // The loop ends when the piece is destroyed, the drop time is over, there is no
        // BonusManager, or the tractor beam has taken this piece. After that the spiral no longer
        // writes its position.
        float t_param = (Time.time - start_timestamp) * INVERSE_PIECE_DROP_DURATION ;

        // piece_obj == null means the puzzle spawned under the claw
        while (piece_obj && t_param < 1.0f && bonus_manager && (bonus_manager.get_tractor_beam_target() != puzzle_item))
        {
            // Magic spiralling behaviour that moves the puzzle piece down while it spirals
            float spiral_radius = t_param - 1.0f;
            // The radius shrinks quadratically from PIECE_DROP_START_SPIRAL_RADIUS to zero, which
            // is (t - 1)² × radius. With radius 1, t = 0 gives 1.0, t = 0.5 gives 0.25 and t = 1
            // gives 0, so the piece reaches the centre line without a sideways jump.
            spiral_radius *= PIECE_DROP_START_SPIRAL_RADIUS * spiral_radius;
            // Five windings over t 0..1 means theta runs from 0 to 10π. That is one full turn
            // every 0.2 of the drop, or one per second with the 5 second duration.
            float theta = Mathf.PI * 2 * PIECE_DROP_WINDING_NUMBER * t_param;
            Vector3 center = Vector3.Lerp(start_center, destination, t_param);

            piece_obj.transform.position = new Vector3(spiral_radius * Mathf.Sin(theta) + center.x,
                                                       center.y,
                                                       spiral_radius * Mathf.Cos(theta) + center.z);

            yield return new WaitForEndOfFrame();
            t_param = (Time.time - start_timestamp) * INVERSE_PIECE_DROP_DURATION;
        }

        // same issue as above, if the object spawned under the claw, we wont want to reset the position
        if (piece_obj)
        {
            // Snaps to the exact landing point, since the last frame usually stops short of t = 1.
            // This is skipped when the beam holds the piece or there is no BonusManager, which
            // leaves the piece where the spiral stopped.
            if (bonus_manager && (bonus_manager.get_tractor_beam_target() != puzzle_item))
            {
                piece_obj.transform.position = destination;
            }
            piece_obj.GetComponent<Rigidbody>().isKinematic = false;
        }
    }
    
    /// <summary>
    /// Gets the total number of collected pieces between all puzzles
    /// </summary>
    /// <returns>Returns the total number of collected pieces over all puzzles</returns>
    public int get_total_num_pieces_collected()
    {
        int total_num = 0;
        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            total_num += get_num_pieces_collected(m_puzzle_roots[i].index);
        }
        return total_num;
    }

    /// <summary>
    /// Gets the number of pieces that the player has collected for a particular puzzle root
    /// </summary>
    /// <returns> the number of puzzle pieces collected </returns>
    public int get_num_pieces_collected(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

        // pluck out the correct one
        if (puzzle_root != null)
        {
            int num_pieces_collected = 0;
            foreach (bool has_piece in puzzle_root.has_puzzle_pieces)
            {
                if (has_piece)
                {
                    num_pieces_collected++;
                }
            }
            return num_pieces_collected;
        }

        return 0;
    }

    /// <summary>
    /// Gets the total number of pieces for a puzzle
    /// </summary>
    /// <returns> the total number of puzzle pieces </returns>
    public int get_total_num_pieces(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

        // pluck out the correct one
        if (puzzle_root != null)
        {
            return puzzle_root.puzzle_pieces.Length;
        }

        // Returns -1 for an unknown index while get_num_pieces_collected returns 0, so the two
        // never compare equal for a missing root.
        return -1;
    }

    //==================================================================================
    //========================== INSTANCE DATA SAVE / LOAD =============================
    //==================================================================================

    /// <summary>
    /// Called before the machine saves it's instance data, this method stores the correct save data in the SaveSystem
    /// </summary>
    /// <param name="scene_number">The integer scene number of the current scene</param>
    public void save_instance_data(int scene_number)
    {
        // if we complete a puzzle but have not exited the area, revert back to spawnable
        clean_up_puzzle_after_rank_up(m_ranking_up_puzzle_root);

        // loop over all puzzles, saving their spawnable and has_piece arrays into a new scheme
        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            int puzzle_index = m_puzzle_roots[i].index;

            // special case here, need to build a bit array from the spawnable indices list
            System.Collections.BitArray spawnable_flags = new System.Collections.BitArray(m_puzzle_roots[i].has_puzzle_pieces.Count);

            // iterate through the spawnable_indices list, setting those flags to true
            foreach (Integer spawnable in m_puzzle_roots[i].spawnable_puzzle_piece_indices)
            {
                // Every spawnable index must be below the piece count or this indexer throws.
                // Duplicate list entries just set the same bit again.
                spawnable_flags[spawnable.Int] = true;
            }

            // new scheme
            string has_pieces_string = "PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::has_puzzle_pieces-p";
            // This key layout is shared with load_instance_data, update_puzzle_version and
            // fix_puzzle_one_clear_error. Changing it orphans existing saves.
            string spawnable_flags_string = "PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::is_spawnable-p";

            UnityHelper.save_bitarray_with_prefix(has_pieces_string, m_puzzle_roots[i].has_puzzle_pieces);
            UnityHelper.save_bitarray_with_prefix(spawnable_flags_string, spawnable_flags);

            // now save the other params
            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::times_completed", m_puzzle_roots[i].times_puzzle_completed);
            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::rank", m_puzzle_roots[i].current_puzzle_rank);

            // track times collected, take this from the function
            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::pcs_collected", get_num_pieces_collected(puzzle_index));
            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::ppc", m_puzzle_roots[i].puzzle_pieces.Length);
        }

        // save total puzzles in scene and current puzzle index
        SaveSystem.set_int("PzlMgr::s_" + scene_number + "::cur_pzl", m_current_puzzle_index);
        // Stored under a key without the scene number, so the flag is shared by all scenes.
        SaveSystem.set_int("PuzzleManager::has_collected_puzzle_piece", m_has_collected_first_piece ? 1 : 0);
    }

    /// <summary>
    /// Called after the map / machine / enemy m_has_been_started etc. flag has been set, method loads save data from the new scheme
    /// </summary>
    /// <param name="scene_number"> The scene to be loaded </param>
    public void load_instance_data(int scene_number)
    {
        int puzzles_in_save = SaveSystem.get_int("s_" + scene_number + "::PM::puzzles");
        // Runs before the per-root reads, so a single-puzzle save is already moved under root 0's
        // per-puzzle keys.
        update_puzzle_version(puzzles_in_save, scene_number);

        // loop over all puzzles, loading their spawnable and has_piece arrays from the new scheme
        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            int puzzle_index = m_puzzle_roots[i].index;
            // Falls back to the current piece count when no count was saved. The loop below
            // indexes puzzle_pieces up to this saved count, so it must not exceed the pieces now
            // under the root.
            int get_ppc_from_save = SaveSystem.get_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::ppc", m_puzzle_roots[i].puzzle_pieces.Length);

            // new scheme
            string has_pieces_string = "PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::has_puzzle_pieces-p";
            string spawnable_flags_string = "PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::is_spawnable-p";

            // On very first init of the scene, this defaults to all false (not collected), true (spawnable)
            m_puzzle_roots[i].has_puzzle_pieces = UnityHelper.load_bitarray_with_prefix(
                                                    has_pieces_string, 
                                                    get_ppc_from_save);


            // Missing spawnable bits default to true, so a scene with no save makes every piece a
            // candidate, subject to the rank rule below.
            System.Collections.BitArray spawnable_flags = UnityHelper.load_bitarray_with_prefix(
                                                            spawnable_flags_string, 
                                                            get_ppc_from_save,
                                                            true);

            // now load the other params
            m_puzzle_roots[i].current_puzzle_rank = SaveSystem.get_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::rank", m_puzzle_roots[i].current_puzzle_rank);
            m_puzzle_roots[i].times_puzzle_completed = SaveSystem.get_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_index + "::times_completed", m_puzzle_roots[i].times_puzzle_completed);
            // The display count is set equal to the saved count on load.
            m_puzzle_roots[i].show_times_completed = m_puzzle_roots[i].times_puzzle_completed;

            for (int j = 0; j < get_ppc_from_save; j++)
            {
                // pieces that don't spawn normally only become spawnable once the puzzle has a rank
                if (spawnable_flags[j])
                {
                    // current_puzzle_rank starts at -1 and only rises on completion. Pieces
                    // flagged does_not_spawn_normally therefore join the list only after the
                    // puzzle has ranked up at least once.
                    if (m_puzzle_roots[i].current_puzzle_rank > -1 || !m_puzzle_roots[i].puzzle_pieces[j].get_item_base().does_not_spawn_normally()) {
                        m_puzzle_roots[i].spawnable_puzzle_piece_indices.Add(new Integer(j));
                    }
                }

                if (m_puzzle_roots[i].has_puzzle_pieces[j])
                {
                    m_puzzle_roots[i].puzzle_pieces[j].set_collected(true);
                }
            }

            // if we loaded a puzzle with all pieces collected (the edge case where we are reloading a scene AFTER
            // grabbing the last piece, and it hasn't yet unloaded due to the 10 second delay), we need to fire off this function
            // so that we collect the rewards for completing the puzzle
            if (get_num_pieces_collected(puzzle_index) == get_total_num_pieces(puzzle_index))
            {
                // Rewards a puzzle that was saved fully collected. A root with zero pieces also
                // satisfies 0 == 0 and takes this path on every load.
                MessageManager.display_message_static(MessageManager.MessageTypes.PUZZLE_COMPLETE);
                StartCoroutine(increment_puzzle_tier_after_delay(m_puzzle_roots[i].index));
            }
            else if (m_puzzle_roots[i].spawnable_puzzle_piece_indices.Count == 0 && !m_spawner.is_puzzle_piece_in_scene(scene_number))
            {
                // nothing is spawnable and no piece is in the scene, so make every uncollected piece spawnable again
                for (int k = 0; k < m_puzzle_roots[i].puzzle_pieces.Length; k++)
                {
                    // This refill skips the rank rule above, so special pieces become spawnable
                    // here even before the first rank-up. It also uses m_spawner, so init must
                    // have run first.
                    if (!m_puzzle_roots[i].has_puzzle_pieces[k])
                    {
                        m_puzzle_roots[i].spawnable_puzzle_piece_indices.Add(new Integer(k));
                    }
                }
            }
        }


        // Defaults to the first root, so at least one root must be defined.
        m_current_puzzle_index = SaveSystem.get_int("PzlMgr::s_" + scene_number + "::cur_pzl", m_puzzle_roots[0].index);
        m_has_collected_first_piece = (SaveSystem.get_int("PuzzleManager::has_collected_puzzle_piece", 0) == 0) ? false : true;


        // if a puzzle was fully collected before we exited the level, don't show a weird pop up jump, just move to that puzzle
        switch_to_puzzle(m_current_puzzle_index);

        
        fix_puzzle_one_clear_error(scene_number);


        // set switch puzzles off if we havent complete any, so the player is focused on puzzle one
        if (m_puzzle_roots[0].times_puzzle_completed == 0)
        {
            // Switching stays off until the first root has been completed once.
            m_switch_puzzles_active.set_value(false);
        }
        else
        {
            m_switch_puzzles_active.set_value(true);
        }
    }

    /// <summary>
    /// Why are we messing with puzzle 1? well this is the longest running game in the history of mankind, and there was a long running bug
    /// in FAN version that we need to support.
    ///
    /// If the user loaded a map after we released FAN, in which they hadnt yet collected any puzzle pieces, but HAD collected at least one of the pieces
    /// in the dumping ground FAN map, we would assume that they haven't completed the first puzzle, failing to mark it as completed, 
    /// rank 0.
    ///
    /// The bug at this point has been fixed for some time, but we can correct simple saves here.
    /// </summary>
    /// <param name="scene_number"> the scene being loaded </param>
    private void fix_puzzle_one_clear_error(int scene_number)
    {
        // if we thought there was a problem, modify the data a little, but don't pop up the ranking up stuff, we are bein'
        // real quiet like cause we need to touch the piece data deep in the heart of the save system,
        // since a bonus was already granted in the whole history of the players experience with our game

        if (m_puzzle_roots[0].times_puzzle_completed == 0)
        {
            // Treats the first puzzle as completed once if another puzzle is showing or the second
            // root has collected pieces. This reads m_puzzle_roots[1], so this path expects at
            // least two roots.
            if (m_current_puzzle_index != m_puzzle_roots[0].index || get_num_pieces_collected(m_puzzle_roots[1].index) > 0)
            {
                PuzzleRootDefinition puzzle_root = m_puzzle_roots[0];

                // set the save flags, and the core data of puzzle 1 to have 1 ranking completed
                puzzle_root.times_puzzle_completed = 1;
                // Needs a tiered reward item on the first root. The rank is clamped to the last
                // tier, so from -1 this gives 0.
                puzzle_root.current_puzzle_rank = Mathf.Min(puzzle_root.current_puzzle_rank + 1, m_puzzle_roots[0].tiered_reward_item.get_num_trade_in_tiers()-1);

                // Written to the save directly. Unlike increment_puzzle_tier_after_delay, no bonus
                // is activated and no completion listener is notified.
                SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_root.index + "::times_completed", puzzle_root.times_puzzle_completed);
                SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + puzzle_root.index + "::rank", puzzle_root.current_puzzle_rank);

                // Resets every piece of the first root to uncollected and spawnable.
                clean_up_puzzle_after_rank_up(puzzle_root);
            }
        }
    }

    /// <summary>
    /// forces uncollected pieces that don't spawn normally onto the spawnable list
    /// </summary>
    /// <param name="scene_number"> the scene index </param>
    /// <param name="index_in_array"> the position of the puzzle root in the array </param>
    private void force_spawnable_on_special_spawn_puzzle_pieces(int scene_number, int index_in_array)
    {
        for (int i = 0; i < m_puzzle_roots[index_in_array].puzzle_pieces.Length; i++)
        {
            if (!m_puzzle_roots[index_in_array].has_puzzle_pieces[i])
            {
                if (m_puzzle_roots[index_in_array].puzzle_pieces[i].get_item_base().does_not_spawn_normally())
                {
                    // Contains goes through Integer.Equals, so an index already listed is not
                    // added again.
                    if (!m_puzzle_roots[index_in_array].spawnable_puzzle_piece_indices.Contains(new Integer(i)))
                    {
                        m_puzzle_roots[index_in_array].spawnable_puzzle_piece_indices.Add(new Integer(i));
                    }
                }
            }
        }
    }

    /// <summary>
    /// called at startup to handle saves v 1.0 to 1.1
    /// </summary>
    private void update_puzzle_version(int saved_number_of_puzzles, int scene_number)
    { 
        // Only saves recording exactly one puzzle take this path. The old values are read into
        // locals first, then the old keys are deleted, then everything is rewritten under root 0's
        // keys.
        if (saved_number_of_puzzles == 1)
        {
            // number of puzzles
            SaveSystem.set_int("s_" + scene_number + "::PM::puzzles", m_puzzle_roots.Length);

            // get count of puzzle pieces in the first puzzle
            int puzzle_pieces_count = SaveSystem.get_int("scene_" + scene_number + "::puzzle_piece_count", m_puzzle_roots[0].puzzle_pieces.Length);

            System.Collections.BitArray has_puzzle_pieces = UnityHelper.load_bitarray_with_prefix("has_puzzle_pieces_" + scene_number + "-p", puzzle_pieces_count);
            System.Collections.BitArray is_spawnable = UnityHelper.load_bitarray_with_prefix("is_spawnable_" + scene_number + "-p", puzzle_pieces_count, true);

            int current_rank = SaveSystem.get_int("PuzzleManager::scene_" + scene_number + "::current_puzzle_rank", m_puzzle_roots[0].current_puzzle_rank);
            int times_completed = SaveSystem.get_int("PuzzleManager::scene_" + scene_number + "::times_puzzle_completed", m_puzzle_roots[0].times_puzzle_completed);

            // The old values are already held in locals above, so deleting before writing loses
            // nothing.
            SaveSystem.delete_key("scene_" + scene_number + "::puzzle_piece_count");
            UnityHelper.delete_bitarray_with_prefix("has_puzzle_pieces_" + scene_number + "-p", puzzle_pieces_count);
            UnityHelper.delete_bitarray_with_prefix("is_spawnable_" + scene_number + "-p", puzzle_pieces_count);

            SaveSystem.delete_key("PuzzleManager::scene_" + scene_number + "::current_puzzle_rank");
            SaveSystem.delete_key("PuzzleManager::scene_" + scene_number + "::times_puzzle_completed");

            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + m_puzzle_roots[0].index + "::ppc", puzzle_pieces_count);
            UnityHelper.save_bitarray_with_prefix("PzlMgr::s_" + scene_number + "::pzl" + m_puzzle_roots[0].index + "::has_puzzle_pieces-p", has_puzzle_pieces);
            UnityHelper.save_bitarray_with_prefix("PzlMgr::s_" + scene_number + "::pzl" + m_puzzle_roots[0].index + "::is_spawnable-p", is_spawnable);

            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + m_puzzle_roots[0].index + "::rank", current_rank);
            SaveSystem.set_int("PzlMgr::s_" + scene_number + "::pzl" + m_puzzle_roots[0].index + "::times_completed", times_completed);
        }
    }

    /// <summary>
    /// called when the save version changes, repairs puzzle data from older saves
    /// </summary>
    private void update_version(float from_version, float to_version)
    {
        // Saves from version 1.40 on skip the repair below.
        if (from_version < 1.40f)
        {

            // we need to 'repair' saves which were created prior to 1.40, this is broadly due to bit array sizes being incorrect on initial setup

            // grab bits from has_puzzle_pieces, and if the new array size is larger, default these to true
            System.Collections.BitArray new_has_pieces = new System.Collections.BitArray(m_puzzle_roots[0].puzzle_pieces.Length);

            // number of pieces collected in the first puzzle
            int has_collected_zero = get_num_pieces_collected(0);

            // new flags default to collected only if pieces were collected and the first puzzle was never completed
            bool has_not_completed_first_puzzle = (has_collected_zero != 0) && (m_puzzle_roots[0].times_puzzle_completed <= 0);

            // Example with 16 saved bits and 18 pieces now: bits 0..15 are copied. Bits 16 and 17
            // become collected if the player had some of the first puzzle but never completed it.
            // Otherwise they stay uncollected and are made spawnable.
            for (int i = 0; i < m_puzzle_roots[0].puzzle_pieces.Length; i++)
            {
                if (i < m_puzzle_roots[0].has_puzzle_pieces.Length)
                {
                    new_has_pieces[i] = m_puzzle_roots[0].has_puzzle_pieces[i];
                }
                else // this flag doesn't exist and we should default it to true if this is a known bug
                {
                    new_has_pieces[i] = has_not_completed_first_puzzle;
                    if (!has_not_completed_first_puzzle)
                    {
                        m_puzzle_roots[0].spawnable_puzzle_piece_indices.Add(new Integer(i));
                    }
                    else
                    {
                        m_puzzle_roots[0].puzzle_pieces[i].set_collected(true);
                    }
                }
            }

            // Replaced as a whole, so has_puzzle_pieces.Length matches puzzle_pieces.Length
            // afterwards.
            m_puzzle_roots[0].has_puzzle_pieces = new_has_pieces;  
        }
        else if (from_version < 1.30f) // HOTFIX.. FOR NOW
        {
            // fix for a 1.3.0 bug where the is_spawnable flags are not retaining thier data
            bool two_machines_unlocked = SaveSystem.get_int("machine_two_unlocked") != 0;

            GameBase game = GameBase.get_instance();
            Spawner spawner = Spawner.get_instance();

            for (int i = 0; i <= (two_machines_unlocked ? 1 : 0); i++)
            {
                int ppc = SaveSystem.get_int("PzlMgr::s_" + i + "::pzl0::ppc", 18);
                int count = Mathf.CeilToInt(ppc / 32.0f);

                if (count <= 0)
                {
                    Debug.LogError("puzzle piece flags are borked in scene " + i + "! count calculation became " + count);
                    count = 1;
                }

                int[] sspn_data = new int[count];

                for (int j = 0; j < sspn_data.Length; j++)
                {
                    sspn_data[j] = SaveSystem.get_int("is_spawnable_" + i + "-p" + j, -1);
                }

                // if none of the flags are set, we believe the thing went weird
                System.Collections.BitArray flags = new System.Collections.BitArray(sspn_data);
                bool has_collected_zero = SaveSystem.get_int("PzlMgr::s_" + i + "::pzl0::pcs_collected", 0) == 0;
                bool foo = true;

                for (int k = 0; k < ppc && foo; k++)
                {
                    foo = !flags[k];
                }

                bool comp = (spawner == null || !spawner.is_puzzle_piece_in_scene(i));

                if (has_collected_zero && foo && comp)
                {
                    for (int k = 0; k < sspn_data.Length; k++)
                    {
                        SaveSystem.set_int("is_spawnable_" + i + "-p" + k, -1);
                    }

                    if (game != null && game.get_scene_number() == i)
                    {
                        for (int k = 0; k < m_puzzle_roots[0].puzzle_pieces.Length; k++)
                        {
                            allow_spawn(k, 0);
                        }
                    }
                }
            }
        }
    }

    //==================================================================================
    //====================================== LOGIC =====================================
    //==================================================================================
    /// <summary>
    /// Allows a puzzle piece index to spawn (defaults to no spawning unless this is called)
    /// </summary>
    /// <param name="identifier">The index of the puzzle piece</param>
    public void allow_spawn(int identifier, int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);
        // An unknown puzzle_idx gives a null root and is ignored.
        allow_spawn(identifier, puzzle_root);
    }

    /// <summary>
    /// Allows a puzzle piece index to spawn (defaults to no spawning unless this is called)
    /// </summary>
    /// <param name="identifier"> the index of the puzzle piece </param>
    /// <param name="root"> the apropos puzzle root containing the piece </param>
    private void allow_spawn(int identifier, PuzzleRootDefinition root)
    {
        if (root != null)
        {
            // Add this identifier to the list of spawnable puzzle pieces
            root.spawnable_puzzle_piece_indices.Add(new Integer(identifier));
            // Adds without checking for an existing entry. A piece listed twice is twice as likely
            // to come up in spawn_puzzle_piece's random draw.
            root.has_puzzle_pieces[identifier] = false;
        }
    }

    /// <summary>
    /// Defines behaviour that occurs if puzzle is completed whilst player was within a map
    /// </summary>
    /// <param name="puzzle_idx">the int index of the puzzle which was just completed</param>
    /// <returns>WaitForSeconds object instructing coroutine manager when to try again</returns>
    private IEnumerator increment_puzzle_tier_after_delay(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);
        if (puzzle_root != null)
        {
            // Increment the number of times we've completed this puzzle
            puzzle_root.times_puzzle_completed++;

            // Increment the tier (better reward) of the tiered reward (if we have one)
            if (puzzle_root.tiered_reward_item)
            {
                // Clamped to the last tier. With 3 tiers the rank goes -1 → 0 → 1 → 2 and then
                // stays at 2.
                puzzle_root.current_puzzle_rank = Mathf.Min(puzzle_root.current_puzzle_rank + 1, puzzle_root.tiered_reward_item.get_num_trade_in_tiers() - 1);
                puzzle_root.tiered_reward_item.activate_bonus(puzzle_root.current_puzzle_rank);
            }

            // Notify all entities that registered for this puzzle index, that a puzzle has been completed
            Action<int> current_action;
            if (m_on_puzzle_complete_event.TryGetValue(puzzle_idx, out current_action))
            {
                if(current_action != null) {
                    current_action(1);
                }
            }

            // notify listeners of the updated completion count
            if (on_puzzle_completed_event != null)
            {
                on_puzzle_completed_event(puzzle_root.puzzle_name, puzzle_root.times_puzzle_completed);
            }

            // Called so that we can reset the puzzle after a certain amount of time has elapsed
            m_ranking_up_puzzle_root = puzzle_root;

            // During this wait m_ranking_up_puzzle_root is set, so any save_instance_data call
            // resets the puzzle before writing. A save in this window stores the raised completion
            // count and rank, but no collected pieces.
            yield return new WaitForSeconds(TIME_BEFORE_PUZZLE_RESETS);

            // display messages if it has a bonus attached
            if (puzzle_root.tiered_reward_item)
            {
                puzzle_root.tiered_reward_item.display_bonus_message(puzzle_root.current_puzzle_rank);
            }

            // Advances the GUI to the next root in array order before the finished puzzle is
            // reset.
            switch_puzzles();

            // Ensure that all puzzle pieces are no longer collected, or currently stored / queued for either / both of the roots
            clean_up_puzzle_after_rank_up(m_ranking_up_puzzle_root);

            // Cleared after the reset so later saves no longer reset this puzzle.
            m_ranking_up_puzzle_root = null;

            // show help tip for the first time a puzzle has been completed
            if (puzzle_root.times_puzzle_completed == 1)
            {
                GameUIManager ui_manager = GameUIManager.get_instance();
                if (ui_manager)
                {
                    ui_manager.display_help_message(HelpTipManager.HelpItemTypes.PUZZLE_COMPLETE);
                }

                // The help tip and switch toggle follow only the first completion of this root.
                // The toggle depends on the first root alone.
                if (m_puzzle_roots[0].times_puzzle_completed == 0)
                {
                    m_switch_puzzles_active.set_value(false);
                }
                else
                {
                    m_switch_puzzles_active.set_value(true);
                }
            }

            // save the instance data prior to unloading, since there is a tiny chance the scene will not be saved otherwise
            GameBase game = GameBase.get_instance();
            if (game)
            {
                // Saved after the reset, so the stored state is the emptied puzzle with the new
                // completion count and rank.
                save_instance_data(game.get_scene_number());
            }
        }
    }

    /// <summary>
    /// Puzzle pieces can have been collected at different ranks of the puzzle, so
    /// we have to clear them all and reset the allow spawn bit array
    /// 
    /// You may also compelte a puzzle, have it overlapping the screen due to it not being fully ranked yet, 
    /// and have been ranking up on an entity, 1 piece away from ranking the puzzle, then moving back to the 
    /// open machine (pretty crazy), so we need to clean those addl. elements
    /// </summary>
    /// <param name="puzzle_root"> cleans up the spawnable / has_collected flags </param>
    private void clean_up_puzzle_after_rank_up(PuzzleRootDefinition puzzle_root)
    {
        if (puzzle_root != null)
        {
            puzzle_root.show_times_completed = puzzle_root.times_puzzle_completed;
            for (int i = 0; i < puzzle_root.puzzle_pieces.Length; i++)
            {
                // Reset the limit flag
                puzzle_root.puzzle_pieces[i].set_collected(false);
                // Appends to the spawnable list without clearing it first, so entries already
                // present stay alongside the new ones.
                allow_spawn(i, puzzle_root);
            }
        }
    }

    /// <summary>
    /// Called with before trying to call spawn_puzzle_item, if this returns false, there are no puzzle pieces to spawn in this puzzle
    /// </summary>
    /// <returns>True if the current puzzle has indicies which have had their bit flag flipped</returns>
    public bool can_spawn_puzzle_piece(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

        if (puzzle_root != null)
        {
            return puzzle_root.spawnable_puzzle_piece_indices.Count > 0;
        }

        return false;
    }

    /// <summary>
    /// Called by the query box when such a puzzle piece is collected, this method ensures that the manager is recording pieces correctly
    /// </summary>
    public void puzzle_piece_collected(int identifier, int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

        if (puzzle_root != null)
        {
            // identifier must be a valid position in puzzle_pieces.
            puzzle_root.puzzle_pieces[identifier].collect();
            puzzle_root.has_puzzle_pieces[identifier] = true;

            GameBase game_base = GameBase.get_instance();
            if (game_base != null)
            {
                // Saved before the completion check, so the collected bit is stored even if the
                // scene unloads during the 10 second completion delay.
                save_instance_data(game_base.get_scene_number());
            }

            // if this was the last piece...
            if (get_num_pieces_collected(puzzle_root.index) == get_total_num_pieces(puzzle_root.index))
            {
                StartCoroutine(increment_puzzle_tier_after_delay(puzzle_root.index));
            }


            GameUIManager ui_manager = GameUIManager.get_instance();
            if (ui_manager)
            {
                ui_manager.set_puzzle_screen_active(true, puzzle_idx);
            }

            // additionally, if this isnt the puzzle currently displayed on the GUI, shift the axis
            if (m_current_puzzle_index != puzzle_root.index)
            {
                // The collecting root moves to y 0 at its own x and z. The others are raised by
                // m_puzzle_offscreen_displacement (1.25 by default), so only the collecting puzzle
                // is in view.
                Vector3 local_position = new Vector3(puzzle_root.puzzle_root.transform.localPosition.x, 0, puzzle_root.puzzle_root.transform.localPosition.z);

                for (int i = 0; i < m_puzzle_roots.Length; i++)
                {
                    if (m_puzzle_roots[i].index == puzzle_root.index)
                    {
                        m_puzzle_roots[i].puzzle_root.transform.localPosition = local_position;
                    }
                    else
                    {
                        m_puzzle_roots[i].puzzle_root.transform.localPosition = local_position + (Vector3.up * m_puzzle_offscreen_displacement);
                    }
                }

                StartCoroutine(wait_to_reset_puzzles());
            }
        }
    }

    public IEnumerator wait_to_reset_puzzles()
    {
        // Waits 11 seconds, one past TIME_BEFORE_PUZZLE_RESETS. When collecting completes a
        // puzzle, this runs after increment_puzzle_tier_after_delay has switched puzzles, so
        // m_current_puzzle_index already names the newly shown root.
        yield return new WaitForSeconds(TIME_BEFORE_PUZZLE_RESETS + 1);

        // All roots are placed at the first root's x and z, and only the current one sits at y 0.
        Vector3 local_position = new Vector3(m_puzzle_roots[0].puzzle_root.transform.localPosition.x, 0, m_puzzle_roots[0].puzzle_root.transform.localPosition.z);

        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            if (m_puzzle_roots[i].index != m_current_puzzle_index)
            {
                m_puzzle_roots[i].puzzle_root.transform.localPosition = local_position + (Vector3.up * m_puzzle_offscreen_displacement);
            }
            else
            {
                m_puzzle_roots[i].puzzle_root.transform.localPosition = local_position;
            }
        }
    }

    /// <summary>
    /// Called by the puzzle progress GUI bar item during its init, this method returns the current number of times the puzzle has been completed
    /// </summary>
    /// <returns>The integer number of times the puzzle has been completed</returns>
    public int get_times_puzzle_completed(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);
        if (puzzle_root != null)
        {
            // Returns the display count, which lags times_puzzle_completed until the
            // post-completion reset.
            return puzzle_root.show_times_completed;
        }
        return 0;
    }

    /// <summary>
    /// called by gui messaging, to reference in the carousel
    /// </summary>
    /// <param name="position_idx"> the position in the puzzle root array </param>
    /// <returns></returns>
    public int get_times_puzzle_completed_by_position_in_array(int position_idx)
    {
        // Takes a position in m_puzzle_roots, not a puzzle index.
        if (position_idx.within(0, m_puzzle_roots.Length))
        {
           
            return m_puzzle_roots[position_idx].show_times_completed;
        }

        return 0; 
    }

    /// <summary>
    /// Called by the Spawner when it wants to shake the sequoias during puzzle completion
    /// </summary>
    /// <returns>The float distance magnitude of the shake</returns>
    public float get_shake_magnitude()
    {
        return m_shake_magnitude;
    }

    /// <summary>
    /// Returns a puzzle root with a given index
    /// </summary>
    /// <param name="puzzle_idx"> int index </param>
    /// <returns>The puzzle root for that index, or null if it doesn't exist</returns>
    public PuzzleRootDefinition get_puzzle_root_with_index(int puzzle_idx)
    {
        // Linear search that returns the first match. Roots left at the default index of -1 all
        // answer to -1.
        foreach(PuzzleRootDefinition puzzle_root in m_puzzle_roots)
        {
            if (puzzle_root.index == puzzle_idx)
            {
                return puzzle_root;
            }
        }

        return null;
    }

    /// <summary>
    /// Callback for when the client pressed switch puzzles
    /// </summary>
    /// <param name="index">the button that was pressed, unused for now</param>
    /// <param name="game_object">the game object that was pressed, unused for now</param>
    public void on_switch_puzzle_button_pressed(int index, GameObject game_object)
    {
        switch_puzzles();
    }

    /// <summary>
    /// Function called to either switch puzzles when user presses
    /// </summary>
    public void switch_puzzles()
    {
        bool switch_to_next = false;

        for (int i = 0; i < m_puzzle_roots.Length; i++)
        {
            // Cycles in array order. With roots indexed 0, 1, 2 and 2 showing, no later root
            // exists and the fallback below wraps to 0. The index check skips later roots that
            // share the current index.
            if (switch_to_next && m_puzzle_roots[i].index != m_current_puzzle_index)
            {
                switch_to_puzzle(m_puzzle_roots[i].index);
                return;
            }
            else if (m_puzzle_roots[i].index == m_current_puzzle_index)
            {
                switch_to_next = true;
            }
        }

        // if we didn't 'return' above, we should be on the last tier, set it to zero
        switch_to_puzzle(m_puzzle_roots[0].index);
    }

    /// <summary>
    /// Sets up the puzzle manager to be showing the puzzle with the passed index
    /// </summary>
    /// <param name="puzzle_idx"> int index of the puzzle </param>
    public void switch_to_puzzle(int puzzle_idx)
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(puzzle_idx);

        if (puzzle_root != null)
        {
            // sets up a displayed index and a time completed for the displaying GUI widget, we run this function at other times to update saved state / prevent weird pop in behaviour
            m_current_puzzle_index = puzzle_root.index;

            // show the puzzle widget with this definition, which has a unique id
            m_current_puzzle_display_object.set_value(ResourceManager.load_prefab(puzzle_root.m_puzzle_widget_resource_id));
            // Publishes times_puzzle_completed, not the lagging show_times_completed.
            m_current_num_completed.set_value(puzzle_root.times_puzzle_completed);
            m_visibility_toggle_state.set_value(puzzle_root.visibility_toggle_active);
        }
    }

    /// <summary>
    /// DEBUG ONLY: force resolves the current puzzle
    /// </summary>
    public void resolve_current_puzzle()
    {
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(m_current_puzzle_index);

        if (puzzle_root != null)
        {
            for (int i = 0; i < puzzle_root.puzzle_pieces.Length; i++)
            {
                if (!puzzle_root.has_puzzle_pieces[i])
                {
                    puzzle_root.puzzle_pieces[i].collect();
                    puzzle_root.has_puzzle_pieces[i] = true;
                }
            }

            GameBase game_base = GameBase.get_instance();
            if (game_base != null)
            {
                save_instance_data(game_base.get_scene_number());
            }

            StartCoroutine(increment_puzzle_tier_after_delay(puzzle_root.index));
            // Started alongside the tier coroutine, so the roots are repositioned after the 11
            // second wait.
            StartCoroutine(wait_to_reset_puzzles());
        }
    }

    /// <summary>
    /// connected to the 'toggle puzzle visibility' button in the puzzle info area, the 3D puzzle display can be toggled on/off some var for tracking it in gui sys
    /// </summary>
    /// <param name="index">the button that was pressed, unused</param>
    /// <param name="game_object">the game object that was pressed, unused</param>
    private void on_toggle_puzzle_pieces_button_pressed(int index, GameObject game_object)
    {
        // The toggle is stored per root, and switch_to_puzzle republishes the stored value
        // whenever the displayed root changes.
        PuzzleRootDefinition puzzle_root = get_puzzle_root_with_index(m_current_puzzle_index);

        if (puzzle_root != null)
        {
            // fliperoo
            puzzle_root.visibility_toggle_active = !puzzle_root.visibility_toggle_active;

            // set up the bool for the GUI go ahead and toggle to turn the switch off when activated, back on when deactivated etc
            m_visibility_toggle_state.set_value(puzzle_root.visibility_toggle_active);
        }
    }

}
