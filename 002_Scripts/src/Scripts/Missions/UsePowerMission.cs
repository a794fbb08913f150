using UnityEngine;

/// <summary>
/// A mission which requires using a certain powerup (bonus) 
/// </summary>
public class UsePowerMission : MissionWithIndicator
{
	/// <summary>
	/// One use of this power completes the mission, whatever m_completion_amount is.
	/// </summary>
	[HideInInspector][SerializeField]
	private BonusManager.BonusTypes m_power_to_use = BonusManager.BonusTypes.None;

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(System.Action end_mission_callback, System.Action update_mission_callback)
	{
		// important base call (do this here first) 
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		// register for the power to be used 
		BonusManager bonus_manager = BonusManager.get_instance();
		if (bonus_manager)
		{
			bonus_manager.register_bonus_finished_using_handler(on_bonus_used);
			return true;
		}
		// Without a BonusManager no handler is registered and the start fails.
		return false;
	}

	/// bonus manager callbacks 
	// when a power is used check to see if it's ours 
	public void on_bonus_used(BonusManager.BonusTypes bonus_type)
	{
		// check to see if it's the power we are looking for 
		if (bonus_type == m_power_to_use)
		{
			// it is our power so we should be done with the mission now 
			// important that we set this here so we don't have to wait 
			// until the next update call to increment the mission
			m_current_amount = m_completion_amount;
			update_mission_callback();
			remove_mission_callbacks();
			end_mission();
		}
	}

	// called to remove mission callbacks 
	public override void remove_mission_callbacks()
	{
		// unregister to the event 
		BonusManager bonus_manager = BonusManager.get_instance();
		if (bonus_manager)
		{
			// Looked up again here, so nothing is unregistered if the manager is gone.
			bonus_manager.unregister_bonus_finished_using_handler(on_bonus_used);
		}
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		// The handler is removed before the base hides the indicator.
		remove_mission_callbacks();
		base.skip_mission();
	}
}
