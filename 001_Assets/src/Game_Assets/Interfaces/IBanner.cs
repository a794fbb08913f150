/// <summary>
/// Contract for a banner ad: enable with refresh and position, toggle visibility.
/// </summary>
public interface IBanner
{
	bool enable(int refresh_frequency_in_sec, AdSystemBannerPosition position, string params_in);
	void disable();
	void show();
	void hide();
	void next();
}
