using UnityEngine;
#pragma warning disable 618 // Unity 4.2 deprecations

/// <summary>
/// Actualized achievement instance.
/// </summary>
public abstract class Achievement : MonoBehaviour
{
	[SerializeField]
	protected string m_name = string.Empty;

	[SerializeField]
	protected string m_game_circle_id = string.Empty;
	
	[SerializeField]
	protected string m_locked_description = string.Empty;
	
	[SerializeField]
	protected string m_unlocked_description = string.Empty;

	/// <summary>
	/// Not serialized. Subclasses set it at runtime, and CounterAchievement persists it through the
	/// save system.
	/// </summary>
	protected bool m_achieved = false;
	
	/// <summary>
	/// Gets the name of the achievement
	/// </summary>
	public string Name
	{
		get { return m_name; }
	}
	
	/// <summary>
	/// Gets the Amazon GameCircle ID for this Achievement or an empty string for Android.
	/// </summary>
	public string AchievementID
	{
		// Non-empty only on Amazon builds where Platforms.IsAmazonUnlocked is false. Every other
		// case returns an empty string even when m_game_circle_id is set.
		get { return (Platforms.IsAmazon && !Platforms.IsAmazonUnlocked) ? m_game_circle_id : string.Empty; }
	}
	
	/// <summary>
	/// Gets the description that should be displayed for locked Achievements.
	/// </summary>
	public string LockedDescription
	{
		get { return m_locked_description; }
	}
	
	/// <summary>
	/// Gets the description that should be displayed for the completed Achievement.
	/// </summary>
	public string UnlockedDescription
	{
		get { return m_unlocked_description; }
	}

	/// <summary>
	/// Read-only from outside. Subclasses decide when the target has been reached.
	/// </summary>
	public bool Achieved
	{
		get { return m_achieved; }
	}

	/// <summary>
	/// Performs any instantiation or initialization that's needed prior to tracking the achievement.
	/// </summary>
	protected abstract void init();
	
	/// <summary>
	/// Performs any necessary finalization after the achievement is completed.
	/// </summary>
	protected abstract void on_complete();

	/// <summary>
	/// Saves all the instance data for all Achievements.
	/// </summary>
	public abstract void save_instance_data(string key_prefix = null);
	
	/// <summary>
	/// Loads the Achievement instances from a previous save.
	/// </summary>
	public abstract void load_instance_data(string key_prefix = null);

	/// <summary>
	/// Called by AchievementSystem.quit_to_main
	/// </summary>
	public abstract void on_application_quit();
}
