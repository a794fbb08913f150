/// <summary>
/// Contract for a metrics backend adapter: setup, event tracking, user ID and sampling threshold.
/// </summary>
public interface IMetricsAdapter
{
	string AdapterName { get; }

	void init(string advertising_id, bool new_player, bool test_mode);
	void track_event(MetricEventData event_data);
	bool can_send_event();
	void set_user_id(string user_id);
	void set_random_sampling_threshold(int threshold);
}
