/*
 * Schedules a reminder for the moment one machine's consumables will have refilled to their
 * maximum. FireTime reads the machine's max and current counts from SaveSystem, multiplies the
 * shortfall by the per-consumable offline rate and adds a short delay. Schedulable turns the
 * reminder off when the machine is already full, or when it is the Space machine and that machine
 * is still locked. The body text is chosen from the serialized variations on Awake and again on
 * every application resume, with "{0}" replaced by the max count. Pressing the notification only
 * records a metric.
 */
using System;
using System.Collections;
using UnityEngine;

public class NotificationMaxRegen : Notification {

	/// <summary>
	/// The integer value of each member is the scene index used in the SaveSystem keys, so Bedroom
	/// reads the "scene0::" keys and Space reads the "scene1::" keys.
	/// </summary>
	private enum MachineType
	{
		Bedroom,
		Space,
	}

	[SerializeField] private MachineType m_machine_type = MachineType.Bedroom;

	[SerializeField] private string[] m_random_alert_body_text = null;
	private string m_selected_alert_body_text = string.Empty;
	

	private const string GAME_NAME = "Prize Claw";
	private const string NOTIFICATION_NAME = "Max Regen";
	private const string NOTIFICATION_ALERT_ACTION_TEXT = "Play!";

	private const string PARAM_FIRE_TIME = "FireTime";

	private const int ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME = 5;

	public override string Name { get { return NOTIFICATION_NAME; } }
	public override string ChannelId { get { return "game_notifications"; } }
	public override string ChannelTitle { get { return "Game Notifications"; } }
	/// <summary>
	/// Example: with max 20 and current 14, the shortfall is 6; at a rate of 30 seconds per
	/// consumable that gives 180 seconds, plus 5, so the reminder fires 185 seconds from now.
	/// FloorToInt drops any fractional second before the delay is added.
	/// </summary>
	public override DateTime FireTime { 
		get { 
			int machine_index = (int) m_machine_type;
			int max_consumables = SaveSystem.get_int("scene" + machine_index + "::max_consumables", 20);
			int current_consumables = SaveSystem.get_int("scene" + machine_index + "::m_current_consumable_count", 0);
			int num_consumables_away_from_max = max_consumables - current_consumables;
			// A full or over-full machine yields DateTime.MaxValue rather than a time in the near
			// future; Schedulable reports false for the same counts.
			if (num_consumables_away_from_max <= 0) {
				return DateTime.MaxValue;
			}

			int offline_regen_time_delta = Mathf.FloorToInt(num_consumables_away_from_max * GameBase.calculate_offline_consumable_rate_in_seconds(machine_index));
			return DateTime.Now.AddSeconds(offline_regen_time_delta + ADDITIONAL_SECONDS_TO_DELAY_FIRE_TIME);
		} 
	}
	public override string AlertTypeId { get { return Name; } }
	public override string AlertActionText { get { return NOTIFICATION_ALERT_ACTION_TEXT; } }
	public override string AlertBodyText { get { return m_selected_alert_body_text; } }
	public override string AlertTitleText { get { return GAME_NAME; } }
	public override string TickerText { get { return AlertBodyText; } }
	public override string IconName { get { return "default_notification_icon"; } }

	public override Hashtable CustomData { 
		get { 
			Hashtable hashtable = new Hashtable();
			// The "o" round-trip format keeps the full local time and offset in the payload.
			hashtable.Add(PARAM_FIRE_TIME, FireTime.ToString("o"));
			return hashtable;
		} 
	}

	public override bool Schedulable { 
		get { 
			// The Space machine only counts once its unlock flag is nonzero.
			if (m_machine_type == MachineType.Space && SaveSystem.get_int("machine_two_unlocked") == 0) {
				return false;
			}

			int max_consumables = SaveSystem.get_int("scene" + ((int) m_machine_type) + "::max_consumables", 20);
			int current_consumables = SaveSystem.get_int("scene" + ((int) m_machine_type) + "::m_current_consumable_count", 0);
			int num_consumables_away_from_max = max_consumables - current_consumables;
			return num_consumables_away_from_max > 0; 
		} 
	}

	public override string MetricId { get { return "MaxRegen"; } }

	private void Awake()
	{
		randomize_alert_variation();

		// The method is subscribed directly because its optional bool parameter matches the bool
		// that the resume event passes.
		SessionManager.OnApplicationResumeEvent += randomize_alert_variation;
	}

	private void randomize_alert_variation(bool unused = false)
	{
		int max_consumables = SaveSystem.get_int("scene" + ((int) m_machine_type) + "::max_consumables", 20);
		// The current max is substituted when the text is picked, so a later change to the max
		// only shows up after the next resume.
		m_selected_alert_body_text = m_random_alert_body_text.get_random_entry().Replace( "{0}", max_consumables.ToString() );
	}

	public override void process_notification(Hashtable custom_data) {

		// Unlike the day notification, this one grants no reward and ignores custom_data.
		CentralMetricsHandler.Instance.on_notification_pressed_listener(MetricId);

	}
}
