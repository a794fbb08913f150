/// <summary>
/// Contract for interstitial ads: cache and show by placement, plus lifecycle hooks.
/// </summary>
public interface IInterstitial
{
	void show(string placement_alias, string placement_id);
	void cache(string placement_alias, string placement_id);
	bool has_cached(string placement_id);
	void on_pause();
	void on_unpause();
	void on_quit();
}
