using UnityEngine;

/// <summary>
/// The object the ad adapters send their callbacks to (by name, with SendMessage); each message is handed on to AdSystem.
/// The "track_" messages only record metric events. It also times out shows that wait too long and passes the
/// application's pause and quit on to the adapters. AdSystem.initialize makes it.
/// </summary>
public class AdSystemCallbackHandler : MonoBehaviour
{
	void Update()
	{
		AdSystem.update_busy_timeout();
	}

	void OnApplicationPause(bool paused)
	{
		AdSystem.on_application_pause(paused);
	}

	void OnApplicationQuit()
	{
		AdSystem.on_application_quit();
	}

	#region Incentivized
	void incentivized_displayed_listener(string identifier)
	{
		AdSystem.on_displayed(AdSystem.AdKind.Incentivized, identifier);
	}

	void track_incentivized_displayed_listener(string identifier)
	{
		AdSystem.track_identifier(AdSystem.AdKind.Incentivized, "Displayed", identifier);
	}

	void incentivized_dismissed_listener(string identifier)
	{
		AdSystem.on_dismissed(AdSystem.AdKind.Incentivized, identifier);
	}

	void track_incentivized_dismissed_listener(string identifier)
	{
		AdSystem.track_identifier(AdSystem.AdKind.Incentivized, "Dismissed", identifier);
	}

	void incentivized_failed_to_load_listener(string identifier)
	{
		AdSystem.on_failed_to_load(AdSystem.AdKind.Incentivized, identifier);
	}

	void track_incentivized_failed_to_load_listener(string identifier)
	{
		AdSystem.track_identifier(AdSystem.AdKind.Incentivized, "FailedToLoad", identifier);
	}

	void incentivized_delayed_listener(string identifier)
	{
		AdSystem.on_reward_delayed(identifier);
	}

	void track_incentivized_reward_earned_listener(string reward_json)
	{
		AdSystem.track_table(AdSystem.AdKind.Incentivized, "RewardEarned", reward_json);
	}

	void incentivized_reward_granted_listener(string reward_json)
	{
		AdSystem.on_reward_granted(reward_json);
	}

	void track_incentivized_reward_granted_listener(string reward_json)
	{
		AdSystem.track_table(AdSystem.AdKind.Incentivized, "RewardGranted", reward_json);
	}

	void incentivized_reward_failed_to_grant_listener(string reward_json)
	{
		AdSystem.on_reward_failed_to_grant(reward_json);
	}

	void track_incentivized_reward_failed_to_grant_listener(string reward_json)
	{
		AdSystem.track_table(AdSystem.AdKind.Incentivized, "RewardFailedToGrant", reward_json);
	}
	#endregion
}
