/*
 * Counts completed missions. While the achievement is not yet achieved, it adds a handler to the
 * mission system's end delegate, and it removes that handler on completion or quit.
 */
using UnityEngine;

/// <summary>
/// Achievement subclass that tracks how often the player has completed a mission.
/// </summary>
public class MissionCompleteAchievement: CounterAchievement
{
	protected override void init()
	{
		if (!m_achieved)
		{
			MissionSystemBase mission_system = MissionSystemBase.get_instance();
			if (mission_system)
			{
				mission_system.m_mission_ended_delegate += update_counter_progress;
			}
		}
	}
	
	protected override void on_complete()
	{
		MissionSystemBase mission_system = MissionSystemBase.get_instance();
		if (mission_system)
		{
			mission_system.m_mission_ended_delegate -= update_counter_progress;
		}
	}

	public override void on_application_quit()
	{
		MissionSystemBase mission_system = MissionSystemBase.get_instance();
		if (mission_system)
		{
			mission_system.m_mission_ended_delegate -= update_counter_progress;
		}
	}

	/// <summary>
	/// Adapts the parameterless mission-ended delegate to the counter by adding one per mission, so
	/// a target of 5 completes on the fifth call.
	/// </summary>
	private void update_counter_progress()
	{
		update_counter_progress(1);
	}
}
