/// <summary>
/// A reward granted by an incentivized ad (rewarded video or offerwall), as AdSystem.OnRewardGrantedEvent hands it on.
/// </summary>
public struct RewardInfo
{
	public string m_provider_name;
	public string m_placement_alias;
	public string m_placement_id;
	public int m_reward_amount;
}
