/*
 * Met when the player's current level is at least m_level_prerequisite; a missing player logs an
 * error and fails.
 */
using UnityEngine;

public class LevelPrerequisite : MissionPrerequisite
{
	[SerializeField]
	private int m_level_prerequisite;

	public override bool is_prerequisite_met()
	{
		Player player = Player.get_instance();
		if ((bool)player)
		{
			return m_level_prerequisite <= player.get_current_level();
		}
		UnityEngine.Debug.LogError("Player is not hooked up properly");
		return false;
	}

	/// <summary>
	/// Ascending comparison by required level for sorting; a null sorts before any non-null
	/// prerequisite.
	/// </summary>
	public static int compare_level_prerequisites(LevelPrerequisite a, LevelPrerequisite b)
	{
		if (a == null)
		{
			if (b == null)
			{
				return 0;
			}
			return -1;
		}
		if (b == null)
		{
			return 1;
		}
		if (a.m_level_prerequisite < b.m_level_prerequisite)
		{
			return -1;
		}
		if (a.m_level_prerequisite > b.m_level_prerequisite)
		{
			return 1;
		}
		return 0;
	}
}
