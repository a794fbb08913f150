/*
 * Base for mission prerequisite components: init stores the owning mission, and subclasses decide
 * is_prerequisite_met.
 */
using UnityEngine;

public abstract class MissionPrerequisite : MonoBehaviour
{
	protected MissionBase mission;

	public virtual void init(MissionBase mission_ref)
	{
		mission = mission_ref;
	}

	public abstract bool is_prerequisite_met();
}
