using UnityEngine;

/// <summary>
/// Item collection that must be finished within m_time_limit seconds of the first progress, or the
/// counts reset.
/// </summary>
public class ItemCollectionWithTimelimitMission : ItemCollectionMission
{
	[SerializeField] float m_time_limit         = 20f;

	private bool           m_has_started_collecting;
	private float          m_collection_time_left;
	private float          m_collection_end_timestamp;

	public override void init (int mission_id)
	{
		base.init (mission_id);
	}
	
	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);
		// Registered after the base handler so it can read progress after the item is counted. It
		// relies on the handlers running in that order.
		ItemBase.register_item_acquired_handler (post_item_acquired_handler);
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause ();
		ItemBase.unregister_item_acquired_handler (post_item_acquired_handler);
	}

	// Get a brief progress description including the time left or the time limit
	public override string get_short_description ()
	{
		if (m_has_started_collecting) {
			return base.get_short_description () + " in " + Mathf.CeilToInt (m_collection_time_left) + "s";
		}
		return base.get_short_description () + " in " + m_time_limit + "s";
	}
	
	// Inherited from monobehaviour
	void Update ()
	{
		bool reset = false;
		if (m_has_started_collecting && get_status() == MissionStatus.INCOMPLETE) {
			 // Stored each frame so the short description can show the remaining seconds.
			 m_collection_time_left = m_collection_end_timestamp - GameClawz.get_in_game_time ();
			 
			 if (GameClawz.get_in_game_time () > m_collection_end_timestamp) {
			 	// On timeout the counters, progress and timer are all cleared, so the next item
			 	// starts a new timer.
			 	reset = true;
			 } else { //otherwise this call is redundant because the reset call will handle this call
				// Notifies listeners every frame while the timer runs, so the countdown stays
				// current.
				call_state_change_handler();
			 }
		}
		
		if (reset) {
			reset_instance_data();
			call_state_change_handler ();
		}
	}
	
	// Reset all instance data
	void reset_instance_data ()
	{
		for (int i = 0; i < m_num_collected.Length; ++i) {
			m_num_collected [i] = 0;
		}
		
		refresh_progress ();
		
		m_has_started_collecting = false;
	}
	
	void post_item_acquired_handler (ItemBase dummy)
	{
		//If the player has not started  collecting and there is some progress and
		//the timer has not already been set.
		if (!m_has_started_collecting && get_progress () > 0.0f) {
			m_collection_end_timestamp = GameClawz.get_in_game_time () + m_time_limit;
			m_has_started_collecting = true;
		}
	}
	
	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		return "TimedCollection";
	}
	
	public override void load_instance_data (int scene)
	{
		// Clears the counters and the timer flag before loading. Saved progress above zero marks
		// the timer as running.
		reset_instance_data ();
		base.load_instance_data (scene);
		if (get_progress () > 0.0f) {
			m_has_started_collecting = true;
		}
	}
}
