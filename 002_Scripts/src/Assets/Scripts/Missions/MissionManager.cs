/*
 * Runs the mission sequence for a scene: it collects global, normal and prerequisite missions from
 * the hierarchy, keeps one current mission and at most one paused one, and moves on when the
 * current one completes. Completion flows from a mission's state-change event into
 * handle_mission_change, which ends the mission and shows the complete screen; that screen's OK
 * press calls handle_mission_complete_screen_resume, which starts the next mission and then pays
 * the reward. Prerequisite missions interrupt the current one when their conditions hold, or wait
 * in a queue. init fills the arrays that load_instance_data reads, and post_init compares against
 * the version that load read. Completion and current-mission state go through SaveSystem per
 * scene, except global mission state, whose keys are shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour {
  public const int PUZZLE_MISSION_IDENTIFIER = 2;

  private const int INSTANCE_DATA_VERSION = 2;

  [SerializeField] private float m_time_between_prereq_checks = 20.0f;
  [SerializeField] private GameObject m_normal_mission_parent;
  [SerializeField] private GameObject m_prerequisite_mission_parent;
  [SerializeField] private Mission m_first_non_tutorial_mission;

  private Mission[] m_global_missions;
  private Mission[] m_missions;
  private Mission[] m_prerequisite_missions;
  /// <summary>
  /// Prerequisites before this index are all complete, so check_prereqs_coroutine starts its scan
  /// here.
  /// </summary>
  private int m_first_prerequisite_index;
  private Mission m_current_mission;
  private Mission m_paused_mission;
  private bool m_waiting_for_complete_screen_to_finish;
  /// <summary>
  /// One bit per prerequisite mission, by its index in m_prerequisite_missions; a set bit stops
  /// interrupt_mission from starting that mission again.
  /// </summary>
  private BitArray m_prerequisite_completion_status;
  /// <summary>
  /// The number of pulsate coroutines alive; a value above 1 tells older ones to stop and newer
  /// ones to wait.
  /// </summary>
  private int m_start_pulsating_coroutine_instances;
  /// <summary>
  /// Raised by each new pulsate coroutine, so a waiting coroutine can see that a newer one has
  /// replaced it.
  /// </summary>
  private int m_pulsate_generation;
  private bool m_pulsating;
  private int m_num_times_missions_reset;
  private int m_num_missions_complete;
  /// <summary>
  /// The highest identifier among normal missions; the normal completion bit array has this many
  /// plus one bits.
  /// </summary>
  private int m_max_identifier;
  /// <summary>
  /// Prerequisite missions that could not interrupt right away; start_next_mission takes from this
  /// queue before anything else.
  /// </summary>
  private Queue<Mission> m_queued_missions = new Queue<Mission>();
  /// <summary>
  /// Starts true and is set back to true by handle_mission_change(Mission, bool). The OK handler
  /// clears it, so a second OK press is ignored until the next mission has been started and
  /// refreshed.
  /// </summary>
  private bool m_mission_complete_screen_resume_handled = true;
  /// <summary>
  /// Set while the complete screen is pending, so the periodic check does not start completion a
  /// second time.
  /// </summary>
  private bool m_waiting_to_show_screen;
  /// <summary>
  /// Stays 0 when no version key is stored, which post_init treats as a changed version.
  /// </summary>
  private int m_loaded_instance_data_version;

  private Action<int> on_mission_complete_event;

  private static MissionManager s_instance = null;
  /// <summary>
  /// The first instance becomes the singleton; a later one only logs an error and does not replace
  /// it.
  /// </summary>
  public void Awake() {
    if (s_instance == null) {
      s_instance = this;
    } else {
      Debug.LogError("More than one MissionManager in scene!");
    }
  }

  public static MissionManager get_instance() {
    return (s_instance);
  }

  /// <summary>
  /// Arrays are sorted by GameObject name before init is called on them, so a normal mission's
  /// index is its place in name order, not in the hierarchy. Global and prerequisite missions get
  /// -1 as their index, plus their own global or prerequisite index. The periodic status check
  /// starts at the end.
  /// </summary>
  public void init() {
    GameObject globals_obj = GameObject.Find("GlobalMissions");
    if (globals_obj != null) {
      m_global_missions = globals_obj.GetComponentsInChildren<Mission>();
    }
    m_missions = m_normal_mission_parent.GetComponentsInChildren<Mission>();
    m_prerequisite_missions = m_prerequisite_mission_parent.GetComponentsInChildren<Mission>();

    if (m_missions.Length == 0) {
      Debug.LogWarning("There are no missions on this arcade!");
    }

    // Only normal missions count toward m_max_identifier; global identifiers are checked against
    // the global array's length instead.
    for (int i = 0; i < m_missions.Length; i++) {
      if (m_missions[i].get_mission_identifier() > m_max_identifier) {
        m_max_identifier = m_missions[i].get_mission_identifier();
      }
    }
    init_missions_array(m_global_missions);
    init_missions_array(m_missions);
    init_missions_array(m_prerequisite_missions);
    m_prerequisite_completion_status = new BitArray(m_prerequisite_missions.Length);
    if (m_global_missions != null) {
      for (int i = 0; i < m_global_missions.Length; i++) {
        m_global_missions[i].init(-1);
        m_global_missions[i].set_global_mission_index(i);
      }
    }
    for (int i = 0; i < m_missions.Length; i++) {
      m_missions[i].init(i);
    }
    for (int i = 0; i < m_prerequisite_missions.Length; i++) {
      m_prerequisite_missions[i].init(-1);
      m_prerequisite_missions[i].set_prerequisite_mission_index(i);
    }

    MissionCompleteScreen mission_complete_screen = GameUIManager.get_instance().get_mission_complete_screen();
    if (mission_complete_screen != null) {
      mission_complete_screen.register_ok_pressed_handler(new MissionCompleteScreen.MissionScreenCallback(this.handle_mission_complete_screen_resume));
    } else {
      Debug.LogWarning("Mission manager tried to register a handler in mission complete screen but got invalid reference!");
    }

    StartCoroutine(check_missions_status_coroutine());
  }

  public void post_init() {
    if (m_loaded_instance_data_version != INSTANCE_DATA_VERSION) {
      version_changed(m_loaded_instance_data_version, INSTANCE_DATA_VERSION);
    }
  }

  private void init_missions_array(Mission[] missions_array) {
    if (missions_array == null) {
      return;
    }
    Array.Sort(missions_array,
        delegate(Mission a, Mission b) { return a.name.CompareTo(b.name); });
  }

  /// <summary>
  /// Does nothing without a current mission. An unfinished mission starts now if it may pop up
  /// outside the game, and otherwise once the main panel is active. A finished one is skipped over
  /// by start_next_mission.
  /// </summary>
  public void start(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen) {
    if (m_current_mission) {
      if (m_current_mission.get_progress() < 1.0f) {
        if (m_current_mission.can_pop_up_outside_of_game()) {
          start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
        } else {
          StartCoroutine(bring_up_mission_screen_when_in_main_panel(restart, is_interrupting_mission, should_bring_up_mission_screen));
        }
      } else {
        start_next_mission();
      }
    }
  }

  /// <summary>
  /// Only a fresh start is logged to metrics. The handler is registered after start, and
  /// handle_mission_change is then called directly, so the HUD is filled at once and a mission that
  /// is already at full progress completes.
  /// </summary>
  private void start_and_display_new_mission_if_applicable(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen) {
    if (!restart) {
      Player player = Player.get_instance();
      if (player != null) {
        MetricsManager.log_event("Started", "Progression", "Missions", m_current_mission.get_descriptive_name(), null, player.get_current_level().ToString());
      }
    }
    m_current_mission.start(restart);
    if (should_bring_up_mission_screen) {
      bring_up_mission_screen();
    }
    m_current_mission.register_state_change_handler(new Mission.MissionStateChangeHandler(this.handle_mission_change));
    handle_mission_change(m_current_mission, is_interrupting_mission);
  }

  public void check_prereqs() {
    StartCoroutine(check_prereqs_coroutine());
  }

  /// <summary>
  /// Waits for the end of the frame first. When several prerequisites qualify in one pass, the
  /// first interrupts the current mission; the rest reach interrupt_mission with a mission already
  /// paused, so they are queued.
  /// </summary>
  private IEnumerator check_prereqs_coroutine() {
    yield return new WaitForEndOfFrame();
    if (!m_current_mission.is_not_interruptable()) {
      for (int i = m_first_prerequisite_index; i < m_prerequisite_missions.Length; i++) {
        if (m_prerequisite_missions[i] != m_current_mission && !m_prerequisite_missions[i].is_mission_complete() && m_prerequisite_missions[i].meets_prerequisites()) {
          interrupt_mission(m_prerequisite_missions[i]);
        }
      }
    }
  }

  /// <summary>
  /// Fallback for completions that no state-change event handled; it holds back while a complete
  /// screen is pending or any mission screen is up.
  /// </summary>
  private void check_mission_complete() {
    if (m_current_mission && m_current_mission.is_mission_complete()
        && !m_waiting_to_show_screen) {
      GameUIManager game_ui_manager = GameUIManager.get_instance();
      if (game_ui_manager && !game_ui_manager.is_mission_screen_up()) {
        handle_mission_change();
      }
    }
  }

  /// <summary>
  /// Repeats every m_time_between_prereq_checks seconds (20 by default) for as long as the
  /// GameObject exists; the first check comes after one full wait.
  /// </summary>
  private IEnumerator check_missions_status_coroutine() {
    while (this.gameObject) {
      yield return new WaitForSeconds(m_time_between_prereq_checks);
      check_mission_complete();
      check_prereqs();
    }
  }

  private IEnumerator bring_up_mission_screen_when_in_main_panel(bool restart, bool is_interrupting_mission, bool should_bring_up_mission_screen) {
    GameUIManager gui_mgr = GameUIManager.get_instance();
    if (gui_mgr) {
      yield return StartCoroutine(gui_mgr.wait_until_main_panel_is_active());
    }
    start_and_display_new_mission_if_applicable(restart, is_interrupting_mission, should_bring_up_mission_screen);
  }

  /// <summary>
  /// Only restores the paused mission as current, with its bar at its saved progress; the caller
  /// must start it again, as start_next_mission does with start(true, ...).
  /// </summary>
  public void resume_mission() {
    m_current_mission = m_paused_mission;
    set_mission_bar_values(m_current_mission.get_progress());
    m_paused_mission = null;
    start_pulsating_tutorial_object();
    GameUIManager game_ui_manager = GameUIManager.get_instance();
    if (game_ui_manager) {
      game_ui_manager.turn_off_darkened_background();
    }
  }

  public Mission get_current_mission() {
    return (m_current_mission);
  }

  public void refresh_mission_hud(bool should_animate) {
    if (m_current_mission) {
      MissionHUD hud = GameUIManager.get_instance().get_mission_hud();
      if (hud != null) {
        hud.set_text(m_current_mission.get_short_description(), m_current_mission.get_progress_text(), should_animate);
      }
    }
  }

  public void refresh_mission_info_screen() {
    if (m_current_mission) {
      MissionInfoScreen mission_info_screen = GameUIManager.get_instance().get_mission_info_screen();
      if (mission_info_screen != null) {
        mission_info_screen.set_text(m_current_mission.get_description(), m_current_mission.get_progress_text());
        mission_info_screen.set_reward(m_current_mission.get_reward());
      }
    }
  }

  /// <summary>
  /// A prerequisite already marked done in the bit array is ignored. An interruption needs an
  /// interruptable current mission, no pending complete screen and no paused mission; otherwise the
  /// mission is queued once, since Contains stops duplicates.
  /// </summary>
  private void interrupt_mission(Mission mission) {
    if (m_prerequisite_completion_status[mission.get_prerequisite_mission_index()]) {
      return;
    }
    if (!m_current_mission.is_not_interruptable() && !m_waiting_for_complete_screen_to_finish && m_paused_mission == null) {
      MessageManager.display_message_static(MessageManager.MessageTypes.MSG_NEW_MISSION_INTERRUPTED);
      m_paused_mission = m_current_mission;
      // The paused mission stops reporting to the manager, so its state changes cannot complete
      // the interrupting mission.
      m_paused_mission.unregister_state_change_handler(new Mission.MissionStateChangeHandler(this.handle_mission_change));
      m_paused_mission.pause();
      mission.init(m_current_mission.get_index()); // Set prior mission to new one
      m_current_mission = mission;
      show_arrow(false);
      // Starts as an interruption (the HUD animates) and without the info screen; the
      // MSG_NEW_MISSION_INTERRUPTED message is shown instead.
      start(false, true, false);
    } else {
      if (!m_queued_missions.Contains(mission)) {
        m_queued_missions.Enqueue(mission);
      }
    }
  }

  /// <summary>
  /// The wait flag is held only while waiting for the main panel with no arrow menus open. The
  /// reward shown comes from m_current_mission as it is when the screen opens, not when the
  /// coroutine started.
  /// </summary>
  public IEnumerator bring_up_mission_complete_screen(Mission next_mission) {
    GameUIManager game_ui_manager = GameUIManager.get_instance();
    if (game_ui_manager) {
      m_waiting_to_show_screen = true;
      yield return StartCoroutine(game_ui_manager.wait_until_main_panel_is_active_and_no_arrow_menus());
      m_waiting_to_show_screen = false;
      MissionCompleteScreen mission_complete_screen = game_ui_manager.get_mission_complete_screen();
      if (mission_complete_screen != null && m_current_mission != null) {
        mission_complete_screen.bring_in(m_current_mission.get_reward(), next_mission);
      } else {
        Debug.LogWarning("Mission manager tried to bring in mission complete screen but got invalid reference!");
      }
    }
  }

  public void bring_up_mission_screen() {
    GameUIManager game_ui_manager = GameUIManager.get_instance();
    if (game_ui_manager) {
      MissionInfoScreen mission_info_screen = game_ui_manager.get_mission_info_screen();
      if (mission_info_screen != null) {
        mission_info_screen.bring_in();
      } else {
        Debug.LogWarning("Mission manager tried to bring in mission info screen but got invalid reference!");
      }
    }
  }

  /// <summary>
  /// The completed mission is captured before start_next_mission replaces m_current_mission; its
  /// reward, the completion count and the metrics event come after the next mission has started.
  /// </summary>
  public void handle_mission_complete_screen_resume() {
    if (!m_mission_complete_screen_resume_handled) {
      return;
    }
    m_waiting_for_complete_screen_to_finish = false;
    m_mission_complete_screen_resume_handled = false;
    Mission completed_mission = m_current_mission;
    start_next_mission();
    if (completed_mission != null) {
      completed_mission.give_reward();
      m_num_missions_complete = m_num_missions_complete + 1;
      MetricsManager.log_event("Completed", "Progression", "Missions", completed_mission.get_descriptive_name(), null, Player.get_instance().get_current_level().ToString());
    }
  }

  /// <summary>
  /// Precedence is queued prerequisite, then the paused mission, then the first open global
  /// mission, then the first open normal mission. When all normal missions are done, the
  /// non-tutorial missions are reset and the sequence restarts at m_first_non_tutorial_mission.
  /// Listeners get the value 1 after any of these branches.
  /// </summary>
  private void start_next_mission() {
    if (m_queued_missions.Count > 0) {
      // The queued mission takes over the finished mission's index, just as interrupt_mission
      // does.
      int prior_mission_index = m_current_mission.get_index();
      m_current_mission = m_queued_missions.Dequeue();
      m_current_mission.init(prior_mission_index);
      set_mission_bar_values(0);
      start(false, true, true);
    } else if (m_paused_mission) {
      resume_mission();
      start(true, false, false);
    } else {
      m_current_mission = find_first_not_started_mission_in_array(m_global_missions);
      if (m_current_mission == null) {
        m_current_mission = find_first_not_started_mission_in_array(m_missions);
      }
      if (m_current_mission == null) {
        reset_non_tutorial_missions();
        m_current_mission = m_first_non_tutorial_mission;
      }
      set_mission_bar_values(0);
      start(false, false, true);
    }

    if (on_mission_complete_event != null) {
      on_mission_complete_event.Invoke(1);
    }
  }

  private Mission find_first_not_started_mission_in_array(Mission[] missions) {
    if (missions != null) {
      for (int i = 0; i < missions.Length; i++) {
        // A mission qualifies only if it still exists, has status NOT_STARTED and is unlocked; the
        // search follows the name-sorted order set in init.
        if (missions[i] && missions[i].get_status() == Mission.MissionStatus.NOT_STARTED && missions[i].is_unlocked()) {
          return (missions[i]);
        }
      }
    }
    return (null);
  }

  /// <summary>
  /// Follows the same precedence as start_next_mission but changes nothing. At the end of the list
  /// it returns m_first_non_tutorial_mission without resetting, so the complete screen can show the
  /// mission that will come next.
  /// </summary>
  private Mission peek_next_mission() {
    if (m_queued_missions.Count > 0) {
      return m_queued_missions.Peek();
    } else if (m_paused_mission) {
      return m_paused_mission;
    } else {
      Mission mission = find_first_not_started_mission_in_array(m_global_missions);
      if (mission != null) {
        return mission;
      }
      mission = find_first_not_started_mission_in_array(m_missions);
      if (mission == null) {
        return m_first_non_tutorial_mission;
      }
      return mission;
    }
  }

  private void set_mission_bar_values(float bar_value) {
    GameUIManager game_ui_manager = GameUIManager.get_instance();
    if (game_ui_manager) {
      MissionInfoScreen mission_info_screen = game_ui_manager.get_mission_info_screen();
      if (mission_info_screen != null) {
        mission_info_screen.reset_bar(bar_value);
      } else {
        Debug.LogWarning("Mission manager tried to reset mission info screen bar but got invalid reference!");
      }
      MissionHUD mission_HUD = game_ui_manager.get_mission_hud();
      if (mission_HUD != null) {
        mission_HUD.reset_bar(bar_value);
      } else {
        Debug.LogWarning("Mission manager tried to reset mission HUD bar but got invalid reference!");
      }
    }
  }

  /// <summary>
  /// The wait flag is set before the delay, so the periodic check cannot start completion again
  /// during it.
  /// </summary>
  private IEnumerator bring_up_mission_complete_screen_after_seconds_coroutine(Mission next_mission, float wait_time) {
    m_waiting_to_show_screen = true;
    yield return new WaitForSeconds(wait_time);
    StartCoroutine(bring_up_mission_complete_screen(next_mission));
  }

  private void handle_mission_change(Mission mission) {
    handle_mission_change(mission, false);
  }

  /// <summary>
  /// Events are dropped while a complete screen is pending, for any mission other than the current
  /// one, and for null. Reaching full progress moves on to completion.
  /// </summary>
  public void handle_mission_change(Mission mission, bool is_interrupting_mission) {
    if (m_waiting_for_complete_screen_to_finish) {
      return;
    }
    if (mission != m_current_mission) {
      return;
    }
    if (mission == null) {
      return;
    }
    m_mission_complete_screen_resume_handled = true;
    refresh_mission_hud(is_interrupting_mission);
    refresh_mission_info_screen();

    if (m_current_mission.get_progress() >= 1.0f) {
      handle_mission_change();
    }
  }

  /// <summary>
  /// Completion: the arrow is shown for the completing state, prerequisite bookkeeping is updated,
  /// and the mission ends and is unhooked. The complete screen then opens with a preview of the
  /// next mission. m_waiting_for_complete_screen_to_finish stays set until the OK handler clears
  /// it.
  /// </summary>
  private void handle_mission_change() {
    show_arrow(true);
    // Only when the current mission is the prerequisite at the scan start does the start move on
    // past consecutive completed prerequisites, e.g. from 0 to 2 when 0 and 1 are complete and 2
    // is not.
    if (m_current_mission.is_prerequisite_mission_with_index(m_first_prerequisite_index)) {
      while (m_first_prerequisite_index < m_prerequisite_missions.Length) {
        if (!m_prerequisite_missions[m_first_prerequisite_index].is_mission_complete()) {
          break;
        }
        m_first_prerequisite_index++;
      }
    }
    m_waiting_for_complete_screen_to_finish = true;
    if (m_current_mission.is_prerequisite_mission()) {
      set_prerequisite_mission_complete(m_current_mission.get_prerequisite_mission_index());
    }
    m_current_mission.end();
    GameUIManager game_ui_manager = GameUIManager.get_instance();
    if (game_ui_manager) {
      game_ui_manager.stop_mission_pulsating();
    }
    m_current_mission.unregister_state_change_handler(
        new Mission.MissionStateChangeHandler(this.handle_mission_change));
    float wait_time = m_current_mission.get_wait_to_pop_up_next_after_finished();
    if (wait_time > 0) {
      StartCoroutine(bring_up_mission_complete_screen_after_seconds_coroutine(peek_next_mission(), wait_time));
    } else {
      StartCoroutine(bring_up_mission_complete_screen(peek_next_mission()));
    }
  }
  private void set_prerequisite_mission_complete(int index) {
    m_prerequisite_completion_status[index] = true;
  }

  /// <summary>
  /// Searches from the end, so when two missions share an identifier, the one later in name order
  /// is returned.
  /// </summary>
  private Mission get_mission_with_identifier_in_array(Mission[] missions, int id) {
    if (missions != null) {
      for (int i = missions.Length - 1; i >= 0; i--) {
        if (missions[i] && missions[i].get_mission_identifier() == id) {
          return (missions[i]);
        }
      }
    }
    return (null);
  }

  /// <summary>
  /// A completion still waiting for the OK press is finished first, so the saved current mission is
  /// the next one and the reward is paid.
  /// </summary>
  public void save_instance_data(int scene) {
    // Finish off any missions that were completing when we left.
    if (m_waiting_for_complete_screen_to_finish) {
      handle_mission_complete_screen_resume();
    }

    BitArray global_completion_status = null;
    // Sized by the largest identifier, e.g. identifiers 0..5 give six bits, whatever the number of
    // missions.
    BitArray normal_completion_status = new BitArray(m_max_identifier + 1);

    if (m_global_missions != null) {
      // The global bit array has one bit per global mission but is indexed by identifier, so a
      // global identifier must be smaller than the number of global missions to be saved.
      global_completion_status = new BitArray(m_global_missions.Length);
      foreach (Mission mission in m_global_missions) {
        if (mission && mission.is_mission_complete()) {
          int id = mission.get_mission_identifier();
          if (MathHelper.within(id, 0, global_completion_status.Length)) {
            global_completion_status[id] = true;
          } else {
            Debug.LogError("Completion state of mission " + mission.name + " cannot be saved because its ID (" + id + ") is out of bounds!");
          }
        }
      }
    }

    foreach (Mission mission in m_missions) {
      if (mission && mission.is_mission_complete()) {
        int id = mission.get_mission_identifier();
        if (MathHelper.within(id, 0, normal_completion_status.Length)) {
          normal_completion_status[id] = true;
        } else {
          Debug.LogError("Completion state of mission " + mission.name + " cannot be saved because its ID (" + id + ") is out of bounds!");
        }
      }
    }

    if (m_current_mission) {
      int global_mission_id = -1;
      int normal_mission_id = -1;
      // With a paused mission, the paused one is saved as the normal mission and its own data is
      // written too; a global mission is recorded only if it is the one that interrupted.
      if (m_paused_mission) {
        normal_mission_id = m_paused_mission.get_mission_identifier();
        m_paused_mission.save_instance_data(scene);
        if (m_current_mission.is_global_mission()) {
          global_mission_id = m_current_mission.get_mission_identifier();
        }
      } else {
        if (m_current_mission.is_global_mission()) {
          global_mission_id = m_current_mission.get_mission_identifier();
        } else {
          normal_mission_id = m_current_mission.get_mission_identifier();
        }
      }
      // This key has no scene in it, so every scene reads and writes the same current global
      // mission.
      SaveSystem.SetInt("MissionManager::global_mission_id", global_mission_id);
      SaveSystem.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", normal_mission_id);
      SaveSystem.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", m_current_mission.get_prerequisite_mission_index());
      m_current_mission.save_instance_data(scene);
    } else {
      SaveSystem.SetInt("MissionManager::global_mission_id", -1);
      SaveSystem.SetInt("MissionManager::scene_" + scene + "::normal_mission_id", -1);
      SaveSystem.SetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);
    }

    UnityHelper.save_bitarray_with_prefix("MissionManager::global_completion_status_", global_completion_status);
    UnityHelper.save_bitarray_with_prefix("MissionManager::scene_" + scene + "::normal_completion_status_", normal_completion_status);
    UnityHelper.save_bitarray_with_prefix("MissionManager::scene_" + scene + "::prereq_completion_status_", m_prerequisite_completion_status);
    SaveSystem.SetInt("MissionManager::scene_" + scene + "::num_times_missions_reset", m_num_times_missions_reset);
  }

  /// <summary>
  /// init must have filled the mission arrays first. When the version key is absent the version
  /// reads as 0, and the global id defaults to 0, not -1.
  /// </summary>
  public void load_instance_data(int scene) {
    m_loaded_instance_data_version = SaveSystem.GetInt("MissionManager::INSTANCE_DATA_VERSION", 0);

    // Get mission IDs
    int global_mission_id = SaveSystem.GetInt("MissionManager::global_mission_id", 0);
    // When the newer key is absent, the id comes from two older keys: e.g. current_mission 3 plus
    // current_mission_complete 1 gives 4. With neither stored it is -1.
    int normal_mission_id = SaveSystem.GetInt("MissionManager::scene_" + scene + "::normal_mission_id", SaveSystem.GetInt("MissionManager::scene_" + scene + "::current_mission", -1) + SaveSystem.GetInt("MissionManager::scene_" + scene + "::current_mission_complete", 0));

    // For version 0 data, every normal mission whose identifier is below the loaded id is marked
    // complete, e.g. id 4 completes identifiers 0 to 3.
    if (m_loaded_instance_data_version == 0) {
      // We used to assign missions an identifier based on their order in the hierarchy.
      // We now assign ids to be more clear about linear missions, allow flexibility within them.
      foreach (Mission mission in m_missions) {
        if (mission && mission.get_mission_identifier() < normal_mission_id) {
          mission.set_status(Mission.MissionStatus.COMPLETE);
        }
      }
    }

    int prerequisite_mission = SaveSystem.GetInt("MissionManager::scene_" + scene + "::prerequisite_mission", -1);

    BitArray normal_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::scene_" + scene + "::normal_completion_status_", m_max_identifier + 1);
    m_prerequisite_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::scene_" + scene + "::prereq_completion_status_", m_prerequisite_missions.Length);
    if (m_global_missions != null) {
      BitArray global_completion_status = UnityHelper.load_bitarray_with_prefix("MissionManager::global_completion_status_", m_global_missions.Length);
      foreach (Mission mission in m_global_missions) {
        if (mission) {
          int mission_id = mission.get_mission_identifier();
          if (MathHelper.within(mission_id, 0, global_completion_status.Length)) {
            if (global_completion_status[mission_id]) {
              mission.set_status(Mission.MissionStatus.COMPLETE);
            }
          } else {
            Debug.LogWarning("Completion state of mission " + mission.name + " cannot be loaded because its ID (" + mission_id + ") is out of bounds!");
          }
        }
      }
    }

    foreach (Mission mission in m_missions) {
      if (mission) {
        int mission_id = mission.get_mission_identifier();
        if (MathHelper.within(mission_id, 0, normal_completion_status.Length)) {
          if (normal_completion_status[mission_id]) {
            mission.set_status(Mission.MissionStatus.COMPLETE);
          }
        } else {
          Debug.LogWarning("Completion state of mission " + mission.name + " cannot be loaded because its ID (" + mission_id + ") is out of bounds!");
        }
      }
    }

    for (int i = 0; i < m_prerequisite_missions.Length; i++) {
      Mission mission = m_prerequisite_missions[i];
      if (mission) {
        // Prerequisite completion is kept by array index, not identifier; indices failing this
        // range check are logged and left as they are.
        if (MathHelper.within(i, 0, 128)) {
          if (m_prerequisite_completion_status[i]) {
            mission.set_status(Mission.MissionStatus.COMPLETE);
          }
        } else {
          Debug.LogWarning("Completion state of prereq mission " + mission.name + " cannot be loaded because its index (" + i + ") is out of bounds!");
        }
      }
    }

    Mission current_global_mission = null;
    if (global_mission_id >= 0) {
      current_global_mission = get_mission_with_identifier_in_array(m_global_missions, global_mission_id);
    }
    // If the saved id matches nothing, the first open mission is used. If none is open, the
    // non-tutorial missions are reset (which also saves) and the search runs once more.
    Mission current_normal_mission = get_mission_with_identifier_in_array(m_missions, normal_mission_id);
    if (current_normal_mission == null) {
      current_normal_mission = find_first_not_started_mission_in_array(m_missions);
      if (current_normal_mission == null) {
        reset_non_tutorial_missions();
        current_normal_mission = find_first_not_started_mission_in_array(m_missions);
        if (current_normal_mission == null) {
          Debug.LogWarning("Could not obtain a mission to load as current!");
        }
      }
    }
    // With no saved prerequisite, a saved global mission becomes current and pauses the normal
    // one. A saved prerequisite becomes current and pauses the normal mission, or the global one
    // if there is no normal mission. An index out of range falls back to the paused mission as
    // current, with the global one paused.
    if (prerequisite_mission == -1) {
      if (current_global_mission == null) {
        m_current_mission = current_normal_mission;
      } else {
        m_paused_mission = current_normal_mission;
        m_current_mission = current_global_mission;
      }
    } else {
      m_paused_mission = (current_normal_mission == null ? current_global_mission : current_normal_mission);
      if (MathHelper.within(prerequisite_mission, 0, m_prerequisite_missions.Length)) {
        m_current_mission = m_prerequisite_missions[prerequisite_mission];
      } else {
        Debug.LogError("prerequisite_mission = " + prerequisite_mission + ", m_prerequisite_missions.Length = " + m_prerequisite_missions.Length);
        m_current_mission = m_paused_mission;
        m_paused_mission = current_global_mission;
      }
    }

    if (m_paused_mission) {
      m_paused_mission.load_instance_data(scene);
    }
    if (m_current_mission) {
      m_current_mission.load_instance_data(scene);
      // A current mission that loads as complete is moved past at once, without the complete
      // screen.
      if (m_current_mission.is_mission_complete()) {
        start_next_mission();
      }
    } else {
      Debug.LogError("Ended load with null mission!");
    }

    m_num_times_missions_reset = SaveSystem.GetInt("MissionManager::scene_" + scene + "::num_times_missions_reset", m_num_times_missions_reset);
  }

  /// <summary>
  /// A prerequisite mission whose conditions no longer hold gives way to the paused mission.
  /// Writing the new version stops this from running on the next load.
  /// </summary>
  private void version_changed(int from_version, int to_version) {
    if (m_current_mission.is_prerequisite_mission() && !m_current_mission.meets_prerequisites()) {
      resume_mission();
    }
    SaveSystem.SetInt("MissionManager::INSTANCE_DATA_VERSION", to_version);
  }

  // Called when we get to the last normal mission and have no unfinished missions left.
  private void reset_non_tutorial_missions() {
    // Without a configured first non-tutorial mission, the first normal mission in name order is
    // used, so every normal mission is reset.
    if (m_first_non_tutorial_mission == null) {
      Debug.LogError("Attempting to restart missions but no reference to first non-tutorial mission exists!");
      if (m_missions != null && m_missions.Length > 0) {
        m_first_non_tutorial_mission = m_missions[0];
      } else {
        Debug.LogError("Cannot recover from this!");
      }
    }
    bool found_first_mission = false;
    // Missions before the first non-tutorial one keep their status; it and every mission after it
    // in name order are reset.
    for (int i = 0; i < m_missions.Length; i++) {
      if (m_missions[i] == m_first_non_tutorial_mission) {
        found_first_mission = true;
      }
      if (m_missions[i] && found_first_mission) {
        m_missions[i].reset();
      }
    }
    if (!found_first_mission) {
      Debug.LogError("Could not find first non-tutorial mission in normal missions list!");
    }
    // The reset count is raised and everything is saved at once for the current scene.
    m_num_times_missions_reset++;
    GameBase game_base = GameBase.get_instance();
    if (game_base) {
      save_instance_data(game_base.get_scene_number());
    } else {
      Debug.LogError("Could not get GameBase!");
    }
  }

  /// <summary>
  /// When completing, pulsing stops first. The arrow shows only if the mission has one and
  /// completing equals its show-on-complete flag (the negated XOR): a false flag shows it at start,
  /// a true flag shows it on completion.
  /// </summary>
  public void show_arrow(bool completing) {
    if (m_current_mission) {
      if (completing) {
        not_showing_tutorial();
      }
      MainSubHUDManager.Arrows mission_arrow = m_current_mission.get_tutorial_arrow();
      if (mission_arrow != MainSubHUDManager.Arrows.NONE && !(completing ^ m_current_mission.get_tutorial_arrow_show_on_complete())) {
        GameUIManager.get_instance().get_main_sub_hud_manager().show_menu(mission_arrow);
        start_pulsating_tutorial_object();
      }
    }
  }

  public void not_showing_tutorial() {
    stop_pulsating_tutorial_object();
  }

  /// <summary>
  /// Runs only when the mission has an object to pulse; m_pulsating is what later stops the loop.
  /// </summary>
  private void start_pulsating_tutorial_object() {
    GameObject pulsate_object = m_current_mission.get_tutorial_arrow_pulsate_object();
    if (pulsate_object) {
      m_pulsating = true;
      StartCoroutine("start_pulsating_tutorial_object_coroutine");
    }
  }

  private void stop_pulsating_tutorial_object() {
    m_pulsating = false;
  }

  /// <summary>
  /// A new coroutine waits while an older one runs. A waiting one that is no longer the newest
  /// generation exits, and a running one breaks off and restores the scale, which lets the newest
  /// start from the base scale. Each half cycle grows or shrinks the object between 1.0 and 1.2
  /// times its base scale over about 0.4 s, e.g. 20 fixed steps of 0.02 s. Clearing m_pulsating
  /// takes effect only after a full up-and-down cycle.
  /// </summary>
  private IEnumerator start_pulsating_tutorial_object_coroutine() {
    m_start_pulsating_coroutine_instances++;
    int generation = ++m_pulsate_generation;
    while (m_start_pulsating_coroutine_instances > 1) {
      if (generation != m_pulsate_generation) {
        m_start_pulsating_coroutine_instances--;
        yield break;
      }
      yield return new WaitForFixedUpdate();
    }
    float m_scale_over_time_duration = 0.4f;
    GameObject pBtn = m_current_mission.get_tutorial_arrow_pulsate_object();
    Vector3 pulsating_base_scale = pBtn.transform.localScale;
    bool break_from_pulsating_loop = false;
    if (m_pulsating) {
      pBtn.transform.localScale = pulsating_base_scale;
      while (m_pulsating) {
        {
          float t = 0f;
          while (t < 1f) {
            // Cancel this if a new coroutine has been started!
            if (m_start_pulsating_coroutine_instances > 1) {
              break_from_pulsating_loop = true;
              break;
            }
            yield return new WaitForFixedUpdate();
            pBtn.transform.localScale = Vector3.Lerp(pulsating_base_scale, pulsating_base_scale * 1.2f, t);
            t += Time.fixedDeltaTime / (m_scale_over_time_duration);
          }
        }
        {
          float t = 0f;
          while (t < 1f) {
            // Cancel this if a new coroutine has been started!
            if (m_start_pulsating_coroutine_instances > 1) {
              break_from_pulsating_loop = true;
              break;
            }
            yield return new WaitForFixedUpdate();
            pBtn.transform.localScale = Vector3.Lerp(pulsating_base_scale * 1.2f, pulsating_base_scale, t);
            t += Time.fixedDeltaTime / (m_scale_over_time_duration);
          }
        }
        if (break_from_pulsating_loop) {
          break;
        }
      }
      // The base scale is restored before the counter drops, so a waiting newer coroutine reads
      // the unscaled size.
      pBtn.transform.localScale = pulsating_base_scale;
    }
    m_start_pulsating_coroutine_instances--;
  }

  public void force_mission_complete()//for testing
  {
    // Pushes the current mission to full progress.
    if (m_current_mission) {
      m_current_mission.set_progress(1.0f);
    }
  }

  /// <summary>
  /// Listeners are called from start_next_mission with the value 1 each time a next mission is
  /// chosen.
  /// </summary>
  public void register_on_mission_complete_event(Action<int> missions_completed_action) {
    on_mission_complete_event += missions_completed_action;
  }

  public void unregister_on_mission_complete_event(Action<int> missions_completed_action) {
    on_mission_complete_event -= missions_completed_action;
  }

}
