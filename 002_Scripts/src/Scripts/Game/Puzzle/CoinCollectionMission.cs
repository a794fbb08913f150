/*
 * Counts the bonus currency the player gains while the mission is active and completes when the
 * total reaches m_amount_of_coin. start subscribes to the Player's bonus currency callback, pause
 * unsubscribes, and the running total is saved per scene.
 */
using UnityEngine;

public class CoinCollectionMission : Mission
{
	private int                       m_num_coins_collected = 0;
	[SerializeField] private int      m_amount_of_coin      = 10;

	public override void init (int mission_id)
	{
		base.init (mission_id);
	}

	// Called when mission begins
	public override void start (bool restart)
	{
		base.start (restart);

		// Only a fresh start zeroes the count; a restart keeps the existing value.
		if (!restart)
		{
			m_num_coins_collected = 0;
		}

		Player globe = Player.get_instance();
		if (globe)
		{
			globe.register_bonus_currency_gained_callback(coin_collected_handler);
		}
	}
	
	// Pauses mission
	public override void pause ()
	{
		base.pause();

		Player globe = Player.get_instance();
		if (globe)
		{
			globe.unregister_bonus_currency_gained_callback(coin_collected_handler);
		}
	}

	// Get progress (# coins collected)
	public override string get_progress_text ()
	{
		return m_num_coins_collected + "/" + m_amount_of_coin;
	}

	public void coin_collected_handler(int amount_gained)
	{
		m_num_coins_collected += amount_gained;
		set_progress((float)m_num_coins_collected/(float)m_amount_of_coin);
		if (get_progress() >= 1.0f)
		{
			// Delays the state change call by one second, using Invoke with the method name.
			// Example: with a target of 10, gains of 4 and 7 give progress 1.1 and trigger the
			// call.
			Invoke("call_state_change_handler", 1.0f);
		}
	}
	
	// Get name of mission for menu display
	public override string get_descriptive_name ()
	{
		return "CurrencyCollection";
	}

	public override void save_instance_data (int scene)
	{
		base.save_instance_data(scene);
		
		SaveSystem.SetInt(make_player_prefs_prefix(scene) + "num_coins_collected", m_num_coins_collected);
	}

	public override void load_instance_data (int scene)
	{
		// Load previous instance data
		base.load_instance_data(scene);
		// A missing key keeps the current count. The result is clamped to the range 0 to
		// m_amount_of_coin, so a saved 13 with a target of 10 loads as 10.
		m_num_coins_collected = (int)Mathf.Clamp(SaveSystem.GetInt(make_player_prefs_prefix(scene) + "num_coins_collected", m_num_coins_collected), 0, m_amount_of_coin);
	}
}
