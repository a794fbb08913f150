using UnityEngine;

/// <summary>
/// Abstract base class for Achievements that are unlocked by making a certain number of steps.
/// </summary>
public abstract class CounterAchievement: Achievement
{
	[SerializeField]
	protected int m_target_progress = 1;
	
	/// <summary>
	/// Number of times the Achievement is required to be completed.
	/// </summary>
	public int TargetProgress
	{
		get { return m_target_progress; }
	}
	
	protected int m_current_progress = 0;
	
	/// <summary>
	/// Gets the number of times this Achievement has been completed so far.
	/// </summary>
	public int CurrentProgress
	{
		get { return m_current_progress; }
	}
	
	/// <summary>
	/// Clamps progress to 0..m_target_progress. Example: target 5, current 4, amount 3 gives 5 and
	/// completes; amount -10 gives 0.
	/// </summary>
	protected void update_counter_progress(int amount)
	{
		m_current_progress = Mathf.Min(m_target_progress, m_current_progress + amount);
		m_current_progress = Mathf.Max(0, m_current_progress);
		
		// Zero is always achieved even if m_target_progress is zero.
		m_achieved = m_current_progress == m_target_progress || m_target_progress < 1;
		
		// m_achieved is recomputed on every call, so on_complete runs on every update that lands
		// on the target, not only the first.
		if (m_achieved)
		{
			on_complete();
		}
	}
	
	public override void save_instance_data(string key_prefix = null) {
		if(key_prefix == null) {
			key_prefix = string.Empty;
		}
		// Keys are key_prefix + m_name + suffix. Two achievements with the same name and prefix
		// share, and overwrite, the same saved values.
		SaveSystem.set_int(key_prefix + m_name + "_current_progress", m_current_progress);
		SaveSystem.set_int(key_prefix + m_name + "_achieved", m_achieved ? 1 : 0);
	}

	public override void load_instance_data(string key_prefix = null) {
		if(key_prefix == null) {
			key_prefix = string.Empty;
		}
		m_current_progress = SaveSystem.get_int(key_prefix + m_name + "_current_progress", 0);
		m_achieved = SaveSystem.get_int(key_prefix + m_name + "_achieved", 0) == 1 ? true : false;
		
		// Subscription happens after loading so that subclasses can skip it when the saved state
		// is already achieved.
		init();
	}
}
