/*
 * Keeps one registry of the Achievement components under this object and passes load, save and
 * quit calls on to each of them. load_instance_data must run first because it fills the array, and
 * until then the other two calls do nothing.
 */
using UnityEngine;

public class AchievementSystem: MonoBehaviour {
	private static AchievementSystem s_instance = null;
	
	public static AchievementSystem Instance {
		get { return s_instance; }
	}
	
	private Achievement[] m_achievements;
	
	private void Awake() {
		
		// A second instance only logs an error; Instance keeps pointing at the first one.
		if (!s_instance) {
			s_instance = this;
		}
		else {
			Debug.LogError("More than one Achievement System in scene!");

		}
	}
	
	public void save_instance_data(string key_prefix = null) {
		if(key_prefix == null) {
			key_prefix = string.Empty;
		}
		
		if (m_achievements != null) {
			for (int i=0; i<m_achievements.Length; ++i) {
				m_achievements[i].save_instance_data(key_prefix);
			}
		}
	}

	public void quit_to_main()
	{
		if (m_achievements != null)
		{
			for (int i=0; i<m_achievements.Length; ++i)
			{
				m_achievements[i].on_application_quit();
			}
		}
	}
	
	public void load_instance_data(string key_prefix = null) {
		if(key_prefix == null) {
			key_prefix = string.Empty;
		}
		
		// Achievements, including inactive children, are gathered only under this platform
		// condition; on any other platform the array is never filled here.
		if (Platforms.IsAmazon && !Platforms.IsAmazonUnlocked) {
			m_achievements = GetComponentsInChildren<Achievement> (true);
			if (m_achievements != null) {
				for (int i=0; i<m_achievements.Length; ++i) {
					m_achievements[i].load_instance_data(key_prefix);
				}
			}
		}
	}
}
