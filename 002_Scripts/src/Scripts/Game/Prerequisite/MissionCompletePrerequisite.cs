/*
 * Passes exactly when the assigned mission reports itself complete; an unassigned mission always
 * fails.
 */
using UnityEngine;

public class MissionCompletePrerequisite : PrerequisiteBase
{
	[SerializeField] Mission m_mission;

	public override bool meets_requirement ()
	{
		if (m_mission) {
			return m_mission.is_mission_complete ();
		}
		
		return false;
	}
}
