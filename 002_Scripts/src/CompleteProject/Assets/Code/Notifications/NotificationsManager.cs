using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

// Schedules the local notifications (the Notification components in the loaded scenes) on the device when the game
// pauses or quits, and cancels them when the player is back. When the player opened the game from one, that
// notification's process_notification gets its data (at once, or when a scene that has it is loaded). The player
// can turn notifications off (options screen); the choice is kept in PlayerPrefs.
// Made on first use (or found in the scene) on a GameObject that lives across scene loads.
public class NotificationsManager : MonoBehaviour
{
	private const string NOTIFICATIONS_ENABLED_KEY = "NotificationsManager::notifications_enabled";

	// added to each notification's custom data to find it again when the player opens the game from it
	private const string PARAM_ALERT_TYPE_ID = "NotificationsManager::alert_type_id";
	private const string PARAM_METRIC_ID = "NotificationsManager::metric_id";

	private static NotificationsManager s_instance = null;

	private Hashtable m_opened_notification_data = null;

	public static NotificationsManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				NotificationsManager manager = FindObjectOfType<NotificationsManager>();
				if (manager == null)
				{
					manager = new GameObject("NotificationsManager").AddComponent<NotificationsManager>();
				}
				s_instance = manager;
			}
			return s_instance;
		}
	}

	public bool NotificationsEnabled
	{
		get { return PlayerPrefs.GetInt(NOTIFICATIONS_ENABLED_KEY, 1) != 0; }
		set
		{
			PlayerPrefs.SetInt(NOTIFICATIONS_ENABLED_KEY, value ? 1 : 0);
			PlayerPrefs.Save();
			if (!value)
			{
				LocalNotifications.cancel_all();
			}
		}
	}

	private void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		SceneManager.sceneLoaded += on_scene_loaded;
		on_player_back();
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			SceneManager.sceneLoaded -= on_scene_loaded;
			s_instance = null;
		}
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			schedule_notifications();
		}
		else
		{
			on_player_back();
		}
	}

	private void OnApplicationQuit()
	{
		schedule_notifications();
	}

	private void on_scene_loaded(Scene scene, LoadSceneMode mode)
	{
		process_opened_notification();
	}

	private void on_player_back()
	{
		LocalNotifications.cancel_all();

		LocalNotification opened_notification = LocalNotifications.take_opened_notification();
		if (opened_notification != null && opened_notification.user_info != null)
		{
			m_opened_notification_data = opened_notification.user_info;
		}
		process_opened_notification();
	}

	private void schedule_notifications()
	{
		LocalNotifications.cancel_all();
		if (!NotificationsEnabled)
		{
			return;
		}

		DateTime now = DateTime.Now;
		foreach (Notification notification in FindObjectsOfType<Notification>())
		{
			if (!notification.enabled || !notification.Schedulable)
			{
				continue;
			}

			DateTime fire_time = notification.FireTime;
			if (fire_time <= now || fire_time == DateTime.MaxValue)
			{
				continue;
			}

			Hashtable custom_data = notification.CustomData ?? new Hashtable();
			custom_data[PARAM_ALERT_TYPE_ID] = notification.AlertTypeId;
			custom_data[PARAM_METRIC_ID] = notification.MetricId;

			LocalNotifications.schedule(new LocalNotification {
				channel_id = notification.ChannelId,
				channel_title = notification.ChannelTitle,
				title = notification.AlertTitleText,
				body = notification.AlertBodyText,
				ticker = notification.TickerText,
				action = notification.AlertActionText,
				icon = notification.IconName,
				fire_time = fire_time,
				user_info = custom_data
			});
		}
	}

	private void process_opened_notification()
	{
		if (m_opened_notification_data == null)
		{
			return;
		}

		Notification notification = find_notification(m_opened_notification_data[PARAM_ALERT_TYPE_ID] as string, m_opened_notification_data[PARAM_METRIC_ID] as string);
		if (notification == null)
		{
			return;
		}

		Hashtable custom_data = m_opened_notification_data;
		m_opened_notification_data = null;
		notification.process_notification(custom_data);
	}

	// the one of that alert type and metric id, else the first of that alert type
	private static Notification find_notification(string alert_type_id, string metric_id)
	{
		Notification found = null;
		foreach (Notification notification in FindObjectsOfType<Notification>())
		{
			if (notification.AlertTypeId != alert_type_id)
			{
				continue;
			}
			if (notification.MetricId == metric_id)
			{
				return notification;
			}
			if (found == null)
			{
				found = notification;
			}
		}
		return found;
	}
}
