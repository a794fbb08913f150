using System;
using System.Collections;
using UnityEngine;

using SimpleJSON;

public class NotificationDay : Notification
{
	[Serializable]
	private class NotificationVariationData {
		public bool m_does_reward_coins = false;
		public string m_alert_body = String.Empty;
	}

	private const string GAME_NAME = "Prize Claw";

	private const string REWARD_COINS_RESOURCE_NAME = "Coins";

	private const string PARAM_FIRE_TIME = "FireTime";
	private const string PARAM_REWARDS_COINS = "rewards_coins";

	private const int COIN_REWARD_AMOUNT = 500;

	private static readonly TimeSpan TIME_WITHIN_WHICH_TO_REWARD_COINS = TimeSpan.FromMinutes(60);

	[SerializeField] private bool m_should_fire_regardless_of_regen = false;

	[SerializeField] private int m_num_days_from_now = 1;

	[SerializeField] private NotificationVariationData[] m_random_alert_variations = null;
	private int m_selected_alert_variation_index = 0;

	[SerializeField] private string m_metric_id = "Day";

	public override string Name { get { return "Day Notification"; } }
	public override string ChannelId { get { return "game_notifications"; } }
	public override string ChannelTitle { get { return "Game Notifications"; } }
	public override DateTime FireTime { get { return DateTime.Now.AddDays(m_num_days_from_now); } }
	public override string AlertTypeId { get { return Name; } }
	public override string AlertActionText { get { return "Play!"; } }
	public override string AlertBodyText { get { return m_random_alert_variations[m_selected_alert_variation_index].m_alert_body; } }
	public override string AlertTitleText { get { return GAME_NAME; } }
	public override string TickerText { get { return AlertBodyText; } }
	public override string IconName { get { return "default_notification_icon"; } }

	public override Hashtable CustomData { 
		get { 
			Hashtable hashtable = new Hashtable();
			hashtable.Add(PARAM_FIRE_TIME, FireTime.ToString("o"));
			hashtable.Add(PARAM_REWARDS_COINS, m_random_alert_variations[m_selected_alert_variation_index].m_does_reward_coins);
			return hashtable;
		}
	}

	public override bool Schedulable {
		get {
			bool contains_scene_that_can_regen = false;
			bool space_machine_unlocked = SaveSystem.get_int("machine_two_unlocked") != 0;

			for (int i = 0; i < (space_machine_unlocked ? 2 : 1); ++i)
			{
				int max_consumables = SaveSystem.get_int("scene" + i + "::max_consumables", 20);
				int current_consumables = SaveSystem.get_int("scene" + i + "::m_current_consumable_count", 0);
				int num_consumables_away_from_max = max_consumables - current_consumables;

				if (num_consumables_away_from_max > 0)
				{
					contains_scene_that_can_regen = true;
					break;
				}
			}

			return m_should_fire_regardless_of_regen || !contains_scene_that_can_regen;
		} 
	}

	public override string MetricId { get { return m_metric_id; } }

	private void Awake()
	{
		randomize_alert_variation();

		SessionManager.OnApplicationResumeEvent += on_application_resume_listener;
	}

	private void on_application_resume_listener(bool new_session)
	{
		randomize_alert_variation();
	}

	private void randomize_alert_variation()
	{
		m_selected_alert_variation_index = m_random_alert_variations.get_random_index(String.Empty);
	}

	public override void process_notification(Hashtable custom_data) {

		if (custom_data == null) {
			return;
		}

		bool rewards_coins = false;
		if (custom_data[PARAM_REWARDS_COINS] is bool) {
			rewards_coins = (bool) custom_data[PARAM_REWARDS_COINS];
		}
		else
		{
#if UNITY_ANDROID && !UNITY_EDITOR
			if (custom_data.ContainsKey(PARAM_REWARDS_COINS) && custom_data[PARAM_REWARDS_COINS] != null)
			{
                var jsonNode = SimpleJSON.JSON.Parse(custom_data[PARAM_REWARDS_COINS] as string);
				if (jsonNode.IsBoolean) {
					rewards_coins = jsonNode.AsBool;
				}
			}
#endif
		}

		string fire_time_param = custom_data[PARAM_FIRE_TIME] as string;
		if (String.IsNullOrEmpty(fire_time_param)) {
			return;
		}

		DateTime local_fire_time;
		if (!DateTime.TryParse(fire_time_param, out local_fire_time)) {
			return;
		}

		TimeSpan time_elapsed_since_fire_time = DateTime.Now - local_fire_time;
		if (time_elapsed_since_fire_time <= TIME_WITHIN_WHICH_TO_REWARD_COINS) {

			if (rewards_coins) {

				int bonus_currency = SaveSystem.get_int("Player::bonus_currency", -1);
				if (bonus_currency >= 0) {
					SaveSystem.set_int("Player::bonus_currency", bonus_currency + COIN_REWARD_AMOUNT);

					CentralMetricsHandler.Instance.on_currency_earned_listener(COIN_REWARD_AMOUNT, "LocalNotification");
				}

			}

		}

		CentralMetricsHandler.Instance.on_notification_pressed_listener(MetricId);

	}
}
