/*
 * Adds migration of older MissionManager save data to the mission system. update_version stamps
 * version 1 first, so the migration runs once. When the legacy version key exists, it deletes the
 * legacy keys for scenes 0 and 1. If the legacy scene-0 mission id reached 6, the tutorial list at
 * index 0 is disabled.
 */
using UnityEngine;

public class MissionSystemPrizeClaw : MissionSystemBase
{
	private const int PREVIOUS_NON_TUTORIAL_MISSION_START_INDEX = 6;

	private const int TUTORIAL_MISSION_LIST_INDEX = 0;

	public static MissionSystemPrizeClaw get_instance_prize_claw()
	{
		return MissionSystemBase.get_instance() as MissionSystemPrizeClaw;
	}

	protected override void update_version(float old_version)
	{
		SaveSystem.set_float("Mission::version", 1f);
		if (!SaveSystem.has_key("MissionManager::INSTANCE_DATA_VERSION"))
		{
			return;
		}
		SaveSystem.delete_key("MissionManager::INSTANCE_DATA_VERSION");
		SaveSystem.delete_key("MissionManager::global_mission_id");
		UnityHelper.delete_bitarray_with_prefix("MissionManager::global_completion_status_");
		if (SaveSystem.get_int("MissionManager::scene_0::normal_mission_id", 0) >= 6)
		{
			if (m_mission_loop[0].is_tutorial_mission_list())
			{
				m_mission_loop[0].disable_list();
			}
			// Mathf.Abs(scene - 1) maps scene 0 to 1 and scene 1 to 0. There, list 0's index is
			// saved as int.MaxValue, past the end of any list.
			SaveSystem.set_int("GML_" + Mathf.Abs(GameBase.get_scene_number_static() - 1) + "_" + 0 + "::idx", 2147483647);
		}
		for (int i = 0; i < 2; i++)
		{
			SaveSystem.delete_key("MissionManager::scene_" + i + "::normal_mission_id");
			SaveSystem.delete_key("MissionManager::scene_" + i + "::prerequisite_mission");
			SaveSystem.delete_key("MissionManager::scene_" + i + "::num_times_missions_reset");
			UnityHelper.delete_bitarray_with_prefix("MissionManager::scene_" + i + "::normal_completion_status_");
			UnityHelper.delete_bitarray_with_prefix("MissionManager::scene_" + i + "::prereq_completion_status_");
		}
	}
}
