using UnityEngine;
using System;

// Missions that have the mission indicator on the map should derive from this class 
// instead of MissionBase so we can have the same callback regardless of the mission type 
// or avoid duplicating code in each mission or each mission having to aggreggate 

/// <summary>
/// A mission subtype that incorporates an activity object that should display the mission indicator.
/// Keep these as subtypes of Mission Base, rather than as components of Activity prefabs, so that
/// saved progress can retained if moving just a mission between lists or reordering the list without
/// the activity type chaning. For creating mission types that don't conceptually have a corresponding
/// activity, subtype Mission Base directly.
/// </summary>
public abstract class MissionWithIndicator : MissionBase
{
	/// <summary>
	/// Shown while the mission runs and hidden on end or skip.
	/// </summary>
	[HideInInspector][SerializeField]
	protected MissionIndicator m_mission_indicator;

	// Start a mission (and resume)
	protected override bool start_or_resume_mission(Action end_mission_callback, Action update_mission_callback)
	{
		base.start_or_resume_mission(end_mission_callback, update_mission_callback);

		if (m_mission_indicator)
		{
			// enable the mission indicator 
			m_mission_indicator.enable();
		}
		else
		{
			// A missing indicator is logged but does not stop the start.
			Debug.LogError("m_mission_indicator is null in mission " + m_mission_id);
		}
		// Always false; derived missions ignore this and return their own result.
		return false;
	}

	// called to skip the mission (for debug stuff) 
	public override void skip_mission()
	{
		// disable the mission indicator 
		if (m_mission_indicator)
		{
			m_mission_indicator.disable();
		}
	}
	
	// end the mission
	protected override void end_mission()
	{
		// disable the mission indicator 
		if (m_mission_indicator != null)
		{
			// Hidden before the base end, so the indicator is already off when the end callback
			// and completion event run.
			m_mission_indicator.disable();
		}

		base.end_mission();
	}
}
